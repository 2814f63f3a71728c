using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// A segment group of a message type with its entries.
    /// </summary>
    public sealed class SegmentGroup
    {
        public string Id { get; set; } = "";
        /// <summary>
        /// Taken from the name column of the last row read for this group.
        /// </summary>
        public string Label { get; set; } = "";
        public List<MessageEntry> Entries { get; } = new();
    }
}
