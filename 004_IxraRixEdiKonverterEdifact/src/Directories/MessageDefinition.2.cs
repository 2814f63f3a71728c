using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// A message type such as INVOIC together with version, release, controlling
    /// agency and its structure of segments and segment groups.
    /// </summary>
    public sealed class MessageDefinition
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Version { get; set; } = "";
        public string Release { get; set; } = "";
        public string Agency { get; set; } = "";
        /// <summary>
        /// Top-level entries in file order; the entries of segment groups are held in Groups, not
        /// here.
        /// </summary>
        public List<MessageEntry> Entries { get; } = new();

        public Dictionary<string, SegmentGroup> Groups { get; } =
            new(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The release is shown after "D.", so a release of "01B" reads "D.01B".
        /// </summary>
        public override string ToString() => $"{Id} – {Name} (D.{Release}, {Agency})";
    }
}
