namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Vorbereitung einer weiteren Ausgabedatei, an die noch keine Quelldaten angeschlossen sind.
/// </summary>
public record Zusatzausgabe(string Name, string Ausgabe, int Zielsaetze);
