namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>An entry of a message type or of one of its segment groups.</summary>
    public sealed class MessageEntry
    {
        public string Tag { get; set; } = "";
        public string Status { get; set; } = "";
        /// <summary>
        /// 1 is also what the loader's ParseCount gives for a blank or unreadable count.
        /// </summary>
        public int MaxOccurs { get; set; } = 1;
    }
}
