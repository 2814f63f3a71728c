namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

using IxraRix.EdiKonverter.Domain;

/// <summary>
/// Das Ergebnis des Vorschlags einer inhouse.Layout.txt aus dem
/// Nachrichtenverzeichnis und einer Inhouse-Datenbeschreibung.
/// </summary>
public sealed record Vorschlagsergebnis(
  string Definition,                 // das eigentliche Vorschlag-Dokument, fertig formatiert
  IReadOnlyList<Vorschlagssatz> Saetze,
  IReadOnlyList<string> Offen        // die Felder, die ohne Bedeutung bleiben
)
{
  /// <summary>
  /// This counts fields with a meaning other than Unbekannt. For example, 18 filled fields out of a
  /// Gesamt of 24 leaves 6 open.
  /// </summary>
  public int Gefuellt => Saetze.SelectMany(s => s.Felder).Count(f => f.Item3 != Bedeutung.Unbekannt);
  public int Gesamt   => Saetze.Sum(s => s.Felder.Count);
}

public sealed record Vorschlagssatz(
  string Kennung,                                          // K, P, S, TAX, ...
  string Name,
  Satzrolle Rolle,
  IReadOnlyList<(string Inhouse, string Beschreibung, Bedeutung Bedeutung)> Felder
            // Inhouse-Feldname | Beschreibung | Bedeutung
);
