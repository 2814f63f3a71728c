using System.Windows.Media;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>Eine Zeile in der Liste der Regressionstests.</summary>
internal sealed record TestZeile(Regressionstest Test, Testergebnis? Ergebnis, Brush Farbe)
{
    /// <summary>
    /// Shows no symbol without a result, ✓ when the test passed, ! when it failed with findings,
    /// and ✗ for any other failure.
    /// </summary>
    public string Zeichen => Ergebnis switch
    {
        null => "",
        { Bestanden: true } => "✓",
        { Ausgang: Testausgang.Befunde } => "!",
        _ => "✗"
    };

    public string Name => Test.Name;

    /// <summary>
    /// An empty partner name is shown as a dash.
    /// </summary>
    public string Partner => Test.PartnerName.Length > 0 ? Test.PartnerName : "–";

    public string Stichtag => Test.Stichtag.ToString(Texte.Datum_Minuten);
}
