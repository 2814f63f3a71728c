/*
 * Converts a representation such as an..35 into a character set, a variable-length flag and a
 * maximum length, and writes it back in the same notation. Parse throws FormatException wherever
 * TryParse returns false.
 */
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// A representation such as the directories show it — <c>n13</c>, <c>an..70</c>, <c>a3</c>:
    /// character set, fixed or variable length, maximum length.
    /// </summary>
    public sealed class EdifactFormat
    {
        /// <summary>
        /// Matching is anchored and ignores case. For example, AN..35 gives set AN, a variable
        /// group and length 35, while an..x or a 3 with a blank fail.
        /// </summary>
        private static readonly Regex Pattern = new(
            @"^(?<set>an|a|n)(?<variable>\.\.)?(?<length>\d+)$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public required EdifactCharacterSet CharacterSet { get; init; }
        public required bool VariableLength { get; init; }
        public required int MaxLength { get; init; }
        public static EdifactFormat Parse(string raw) =>
            TryParse(raw, out var format)
                ? format
                : throw new System.FormatException(string.Format(Texte.Format_Unbekannt, raw));

        public static bool TryParse(string raw, out EdifactFormat format)
        {
            // Outer blanks are removed before matching, but raw itself must not be null.
            var match = Pattern.Match(raw.Trim());
            if (!match.Success)
            {
                format = null;
                return false;
            }

            format = new EdifactFormat
            {
                CharacterSet = match.Groups["set"].Value.ToLowerInvariant() switch
                {
                    "a" => EdifactCharacterSet.Alphabetic,
                    "n" => EdifactCharacterSet.Numeric,
                    _ => EdifactCharacterSet.AlphaNumeric
                },
                VariableLength = match.Groups["variable"].Success,
                MaxLength = int.Parse(match.Groups["length"].Value)
            };
            return true;
        }

        public override string ToString()
        {
            var set = CharacterSet switch
            {
                EdifactCharacterSet.Alphabetic => "a",
                EdifactCharacterSet.Numeric => "n",
                _ => "an"
            };
            // For example, AlphaNumeric with variable length and maximum 35 gives an..35, so
            // parsing AN..35 and printing it yields lower case.
            return $"{set}{(VariableLength ? ".." : "")}{MaxLength}";
        }
    }
}
