namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Füllwert eines Records, dargestellt als Makro = "Wert".
/// </summary>
public class FillDefinition : IRecordPart
{
    public string Macro { get; set; } = "";
    public int Length { get; set; }
    public bool VariableLength { get; set; }
    public string Value { get; set; } = "";
    public string Type { get; set; } = "";

    /// <summary>
    /// Example: macro FILL with value 0 prints as FILL = "0".
    /// </summary>
    public override string ToString() =>
        Macro + " = \"" + Value + "\"";
}
