namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Feld eines Records.
/// </summary>
public class FieldDefinition : IRecordPart
{
    public string Name { get; set; } = "";
    public string Type { get; set; } = "";
    public string Zielweg { get; set; } = "";

    /// <summary>Stellenanzahl des Feldes.</summary>
    public int Length { get; set; }

    public int Decimals { get; set; }

    public FieldAttribute Attribute { get; set; } = FieldAttribute.Fixed;
    /// <summary>
    /// Derived from Attribute. Only the .TRIM attribute counts as variable length.
    /// </summary>
    public bool VariableLength => Attribute == FieldAttribute.Variable;

    /// <summary>
    /// Vorgabewert des Feldes; ohne ihn gilt <see cref="InitialValue"/>.
    /// </summary>
    public string? DefaultValue { get; set; }

    // Numerische Felder beginnen ohne Vorgabewert mit 0, alle anderen leer.
    public bool IsNumeric => Type is "N" or "F" or "S" or "Z" or "-";
    /// <summary>
    /// Example: a type N field without a default starts as "0", a type A field as "". A default of
    /// "" is kept even for numeric fields, because ?? replaces only null.
    /// </summary>
    public string InitialValue => DefaultValue ?? (IsNumeric ? "0" : "");

    /// <summary>
    /// Fest angegebene Attribute mit ihren Werten.
    /// </summary>
    public List<(string Attribut, string Wert)> FesteAttribute { get; } = [];

    public override string ToString()
    {
        // Example: type N, length 7, two decimals gives N7(2). With no decimals it gives N7.
        var schluessel = Decimals > 0 ? $"{Type}{Length}({Decimals})" : $"{Type}{Length}";
        var attribut = Attribute switch
        {
            FieldAttribute.OnlyIfFilled => ".IF-CHANGED",
            FieldAttribute.TrailingTruncation => ".TRIM-END",
            FieldAttribute.Variable => ".TRIM",
            FieldAttribute.LeftAligned => ".LEFT",
            _ => "",
        };
        // Example: PREIS.N7(2).TRIM, using the new-language ending for the attribute.
        return Name + "." + schluessel + attribut;
    }
}
