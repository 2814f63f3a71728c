namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>A simple data element with its name, representation and change indicator.</summary>
    public sealed class ElementDefinition
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        /// <summary>
        /// Never null when loaded, since elements with an unreadable representation are skipped.
        /// </summary>
        public EdifactFormat Format { get; set; }

        /// <summary>Change indicator of the directory.</summary>
        public string ChangeIndicator { get; set; } = "";

        public override string ToString() => $"{Id}: {Format}";
    }
}
