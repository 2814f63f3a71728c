namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact.Directories;

/// <summary>Die Stellen in der Nachricht, die die Bedeutungen der Inhouse-Felder einnehmen können.</summary>
internal sealed class Vorschlagsplan
{
  private readonly Dictionary<Bedeutung, Stelle> _stellen = new();
  private readonly Dictionary<string, Bedeutung> _ursprung;

  public Vorschlagsplan(
    Nachrichtenart art,
    string beschreibung,
    EdifactDirectory verzeichnis)
  {
    Art = art;
    Verzeichnis = verzeichnis;
    Layout = Inhouselayout.Lies(beschreibung);
    Aufbau = new Nachrichtenaufbau(verzeichnis, art.Id);

    // The ordered records feed both the placement map and _ursprung before they are cleaned.
    var saetze = Satzordnung.Ordne(Layout);

    // Die Bedeutungen, die tatsächlich in den Sätzen der Inhouse-Datei
    // stehen, nicht die aller Stellen der Nachrichtenart.
    foreach (var bedeutung in saetze
      .SelectMany(s => s.Felder)
      .Select(f => f.Bedeutung)
      .Distinct())
    {
      // This is null when the message type has no place for this meaning.
      var stelle = art.Stelle(bedeutung);

      // Nur Stellen, die der Aufbau der Nachricht hat.
      if (stelle is not null && Aufbau.Hat(stelle))
        _stellen[bedeutung] = stelle;
    }

    // Das Lieferdatum der Position nur mit der Lieferscheinnummer der Position.
    if (!_stellen.ContainsKey(Bedeutung.LieferscheinnummerPosition))
      _stellen.Remove(Bedeutung.LieferdatumPosition);

    // Cleaning must run after _stellen is complete, including the removal of LieferdatumPosition.
    // Bereinigt reads _stellen, so running it earlier would keep meanings that are removed later.
    Saetze = saetze.Select(Bereinigt).ToList();

    // This is built from the uncleaned records, so it keeps each field's original meaning.
    // ToDictionary throws if an Inhouse name occurs twice.
    _ursprung = saetze
      .SelectMany(s => s.Felder)
      .ToDictionary(f => f.Inhouse, f => f.Bedeutung);

    // This reads the cleaned records, so it also lists fields whose meaning was dropped, formatted
    // like "P: Losnummer".
    Offen = Saetze
      .SelectMany(s => s.Felder
        .Where(f => f.Bedeutung == Bedeutung.Unbekannt)
        .Select(f => $"{s.Kennung}: {f.Beschreibung}"))
      .ToList();
  }

  /// <summary>Der vorgegebene Steuersatz braucht keine eigene Stelle, wenn die
  /// Nachrichtenart eine Stelle für den Steuersatz hat.</summary>
  private bool OhneStelle(Bedeutung bedeutung) =>
    bedeutung == Bedeutung.SteuersatzVorgabe
    && Art.Stelle(Bedeutung.Steuersatz) is not null;

  public Nachrichtenart Art { get; }
  public EdifactDirectory Verzeichnis { get; }
  public Inhouselayout Layout { get; }
  public Nachrichtenaufbau Aufbau { get; }
  public List<Vorschlagssatz> Saetze { get; }
  public List<string> Offen { get; }

  public Vorschlagsergebnis Ergebnis(string definition) =>
    new(definition, Saetze, Offen);

  /// <summary>Die Bedeutung, die das Inhouse-Feld in der Beschreibung hatte.</summary>
  public Bedeutung Ursprung(string feld) =>
    _ursprung.GetValueOrDefault(feld);

  /// <summary>Die Stelle einer Bedeutung, wenn die Nachrichtenart sie hat.</summary>
  public Stelle? this[Bedeutung bedeutung] =>
    _stellen.GetValueOrDefault(bedeutung);

  /// <summary>
  /// This is false for SteuersatzVorgabe even when Bereinigt kept that meaning through OhneStelle.
  /// </summary>
  public bool Hat(Bedeutung bedeutung) => _stellen.ContainsKey(bedeutung);

  /// <summary>Ob das Inhouse-Feld eine Bedeutung hatte, für die die Nachricht
  /// keine Stelle hat.</summary>
  public bool OhnePlatz(string feld)
  {
    var bedeutung = Ursprung(feld);
    return bedeutung != Bedeutung.Unbekannt && !_stellen.ContainsKey(bedeutung);
  }

  /// <summary>Das erste Inhouse-Feld mit der Bedeutung – oder keines.</summary>
  public string? Feld(Bedeutung bedeutung) =>
    Saetze
      .SelectMany(s => s.Felder)
      .Where(f => f.Bedeutung == bedeutung)
      .Select(f => f.Inhouse)
      .FirstOrDefault();

  /// <summary>
  /// Ordering by the Bedeutung value gives a stable order, independent of dictionary insertion.
  /// </summary>
  public IEnumerable<(Bedeutung Bedeutung, Stelle Stelle)> Stellen(
    Ebene ebene,
    string segment) =>
    _stellen
      .Where(e => e.Value.Ebene == ebene && e.Value.Segment == segment)
      .Select(e => (e.Key, e.Value))
      .OrderBy(e => e.Key);

  public Vorschlagssatz? Satz(Satzrolle rolle) =>
    Saetze.FirstOrDefault(s => s.Rolle == rolle);

  /// <summary>Ein Inhouse-Feld, das aus dem Nachrichtenverzeichnis nicht besetzt
  /// wird, verliert die Bedeutung und bleibt offen – statt den Vorschlag mit
  /// einer Bedeutung auszuliefern, die die Nachricht nirgends unterbringt.</summary>
  private Vorschlagssatz Bereinigt(Vorschlagssatz s) => s with
  {
    Felder = s.Felder
      .Select(f => _stellen.ContainsKey(f.Bedeutung) || OhneStelle(f.Bedeutung)
        ? f
        : (f.Inhouse, f.Beschreibung, Bedeutung: Bedeutung.Unbekannt))
      .ToList()
  };

  public string Ausgabe => Verzeichnisse.Ausgabe(Verzeichnis);
}
