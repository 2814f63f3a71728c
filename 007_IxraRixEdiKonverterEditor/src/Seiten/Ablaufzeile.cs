using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>
/// Ein Eintrag der zeilenweisen Darstellung.
/// </summary>
internal sealed record AblaufEintrag(int Index, string Text, FontWeight Gewicht);

/// <summary>
/// Ein Feld innerhalb einer EDIFACT-Zeile: der Wert und das Trennzeichen, mit
/// dem es endet.
/// </summary>
internal sealed record AblaufFeld(
    string Feld,
    string Wert,
    FontWeight Gewicht,
    Brush Farbe,
    string Zeichen);
