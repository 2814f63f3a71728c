using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// The EDIFACT directories as loaded by <see cref="UntdidCsvLoader"/>.
    /// <see cref="IsServiceSegment"/> checks whether a tag is a service segment.
    /// </summary>
    public sealed class EdifactDirectory
    {
        public string Release { get; set; } = "";
        /// <summary>
        /// All five tables ignore case, so "invoic" and "INVOIC" find the same entry; a later load
        /// under the same key replaces the earlier one.
        /// </summary>
        public Dictionary<string, MessageDefinition> Messages { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, SegmentDefinition> Segments { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, CompositeDefinition> Composites { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, ElementDefinition> Elements { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, CodeList> CodeLists { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The service segments: UNA–UNZ, UGH/UGT and UNO–UNP.
        /// </summary>
        public static readonly System.Collections.Generic.IReadOnlySet<string> ServiceSegments =
            new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
            {
                "UNA", "UNB", "UNG", "UNE", "UNH", "UNS", "UNT", "UNZ", "UGH", "UGT", "UNO", "UNP"
            };

        /// <summary>
        /// Returns null when the element has no code list; the other lookups below also return null
        /// for an unknown key.
        /// </summary>
        public CodeList CodeList(string elementId) =>
            CodeLists.TryGetValue(elementId, out var list) ? list : null;

        /// <summary>
        /// Whether a value lies in the code list of an element. If the element has no code list,
        /// there is nothing to check.
        /// </summary>
        public bool AllowsCode(string elementId, string code)
        {
            var list = CodeList(elementId);
            // A null list means no code list is loaded, so any value passes; a blank code fails
            // only when a list exists.
            return list == null || list.Allows(code);
        }

        /// <summary>
        /// The comparison is ordinal, so tags must be upper case: "unh" does not count as a service
        /// segment.
        /// </summary>
        public static bool IsServiceSegment(string tag) => ServiceSegments.Contains(tag);

        public MessageDefinition Message(string id) =>
            Messages.TryGetValue(id, out var message) ? message : null;

        public SegmentDefinition Segment(string tag) =>
            Segments.TryGetValue(tag, out var segment) ? segment : null;

        public CompositeDefinition Composite(string id) =>
            Composites.TryGetValue(id, out var composite) ? composite : null;

        public ElementDefinition Element(string id) =>
            Elements.TryGetValue(id, out var element) ? element : null;

        public override string ToString() =>
            string.Format(Texte.Verzeichnis_Text, Release, Messages.Count, Segments.Count, Composites.Count,
                Elements.Count, CodeLists.Count);
    }
}
