namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// Which characters a data element may carry.
    /// </summary>
    public enum EdifactCharacterSet
    {
        /// <summary>
        /// Only "a" maps here; "an" maps to AlphaNumeric.
        /// </summary>
        Alphabetic,
        Numeric,
        AlphaNumeric
    }
}
