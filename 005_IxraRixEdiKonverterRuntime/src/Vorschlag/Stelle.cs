/*
 * Records where a meaning sits; Kurz renders segment plus qualifier, like "QTY+47", and
 * Ordnungssegment prefers the group segment.
 */
namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>Wo eine Bedeutung steht.</summary>
public sealed record Stelle(Ebene Ebene, string Segment, string Qualifier,
    string Beschreibung, string Gruppe = "")
{
    public string Kurz => Qualifier.Length > 0 ? $"{Segment}+{Qualifier}" : Segment;

    public string Ordnungssegment => Gruppe.Length > 0 ? Gruppe : Segment;
}
