using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Runtime;

/// <param name="Ausgabe">Der erzeugte Text: XML oder EDIFACT.</param>
/// <param name="Warnungen">
/// Alles, was der Lauf unter <c>AnwenderfehlerAnzeigen</c> unterdrückt<br/>
/// hat, in der Form <c>Zeile N: Anwenderfehler “x”: Grund</c>.
/// </param>
/// <param name="Anwenderfehler">
/// Die gemeldeten Anwenderfehler, je in der Form<br/>
/// <c>Zeile N: Anwenderfehler “x”: Grund</c>.
/// </param>
/// <param name="Quellsaetze">Wieviele Datensätze die Vorlage erkannt hat.</param>
/// <param name="Zielsaetze">Wieviele Sätze die Ausgabe hernach trägt.</param>
/// <param name="Zusatz">
/// Die Zusatzausgabe der Zuordnungsvorlage, wenn die Laufzeitvorgabe<br/>
/// <c>Ausgabedatei</c> eine gesetzt hat – sonst <c>null</c>.
/// </param>
public record Wandlung(
    string Ausgabe,
    IReadOnlyList<string> Warnungen,
    IReadOnlyList<string> Anwenderfehler)
{
    /// <summary>
    /// Both counts can only be set in an object initializer and stay 0 when left out. As record
    /// members they also take part in equality.
    /// </summary>
    public int Quellsaetze { get; init; }
    public int Zielsaetze { get; init; }
    public Zusatzausgabe? Zusatz { get; init; }
}
