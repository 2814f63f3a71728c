namespace IxraRix.EdiKonverter.Editor;

using System.Windows.Media;

/// Eine Zeile im Umsetzungs- und Abdeckungsstatus.
internal sealed record Pruefzeile(string Konverter, string Test, string Zeichen, string Text, Brush Farbe);
