/*
 * Holds a composite data element: its id, its name and its ordered components, each with position,
 * element id, status and parsed representation.
 */
using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>A composite data element with its components in sequence.</summary>
    public sealed class CompositeDefinition
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public List<CompositeEntry> Entries { get; } = new();

        public override string ToString() => $"{Id}: {Name}";
    }

    public sealed class CompositeEntry
    {
        /// <summary>
        /// The CSV loader fills this from the cell, and any non-integer cell becomes 1.
        /// </summary>
        public int Position { get; set; }
        public string ElementId { get; set; } = "";
        public string Status { get; set; } = "";
        public EdifactFormat Format { get; set; }
    }
}
