namespace IxraRix.EdiKonverter.Edifact.Structure
{
    /// <summary>How serious a finding is.</summary>
    public enum FindingSeverity
    {
        /// <summary>
        /// Declared first, so Error is the default value, 0.
        /// </summary>
        Error,
        Hint
    }
}
