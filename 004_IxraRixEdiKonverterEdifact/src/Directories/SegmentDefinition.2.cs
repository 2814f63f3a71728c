using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>A segment with its data elements and composite data elements in sequence.</summary>
    public sealed class SegmentDefinition
    {
        public string Tag { get; set; } = "";
        public string Name { get; set; } = "";
        public List<SegmentEntry> Entries { get; } = new();

        public override string ToString() => $"{Tag}: {Name}";
    }

    /// <summary>
    /// A data element or composite data element in a segment with its requirement
    /// and maximum count.
    /// </summary>
    public sealed class SegmentEntry
    {
        /// <summary>
        /// Read with the count parser, so a blank or unreadable position becomes 1, not 0.
        /// </summary>
        public int Position { get; set; }
        public string ElementId { get; set; } = "";
        public string Status { get; set; } = "";
        /// <summary>
        /// As in message entries, a blank or unreadable count defaults to 1.
        /// </summary>
        public int MaxOccurs { get; set; } = 1;
    }
}
