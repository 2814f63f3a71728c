namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Befund des Lesers zu einer Zeile der Definition, wahlweise mit einem Ersetzungsvorschlag.
/// </summary>
public sealed record Diagnose(int Zeile, string Text)
{
    /// <summary>Vorgeschlagene Ersetzung in der Zeile, oder null.</summary>
    public Ersetzung? Vorschlag { get; init; }

    public override string ToString() => string.Format(Texte.ZeileMitText, Zeile, Text);
}
