using System.Collections.Generic;
using System.Linq;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// The code list of a data element as read from a code list listing.
    /// </summary>
    public sealed class CodeList
    {
        public string ElementId { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";

        /// <summary>Representation from the "Repr:" line of the block, e.g. an..3.</summary>
        public EdifactFormat Format { get; set; }

        /// <summary>Usage of the element, e.g. "B" for [B].</summary>
        public string Usage { get; set; } = "";

        public Dictionary<string, CodeValue> Values { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Whether a value stands in the code list — as it is or as the part behind its
        /// last colon.
        /// </summary>
        public bool Allows(string code)
        {
            // Null, empty and blank codes are never allowed, and surrounding blanks are trimmed.
            if (string.IsNullOrWhiteSpace(code)) return false;
            var trimmed = code.Trim();
            // A direct key hit needs one lookup; the suffix test scans every key. "ZZZ:9" and
            // "A:B:9" pass when "9" is a code, but "9:" does not.
            return Values.ContainsKey(trimmed) || Values.Keys.Any(
                    k => trimmed.Length > k.Length
                         && trimmed[^(k.Length + 1)] == ':'
                         && string.Equals(trimmed[^k.Length..], k,
                             System.StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A code value with its name and description.</summary>
    public sealed class CodeValue
    {
        public string Code { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
    }
}
