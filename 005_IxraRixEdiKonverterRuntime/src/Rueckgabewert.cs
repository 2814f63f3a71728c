namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Die Rückgabewerte des Konverters.
/// </summary>
public enum Rueckgabewert
{
  /// <summary>
  /// The values are explicit, so reordering members keeps each code. New members need the next free
  /// number.
  /// </summary>
  Erfolgreich = 0,

  /// <summary>Falscher Aufruf – keine Konfigurationsdatei angegeben.</summary>
  FalscherAufruf = 1,

  /// <summary>Die angegebene Konfigurationsdatei konnte nicht gefunden werden.</summary>
  KonfigurationNichtGefunden = 2,

  /// <summary>Der angegebene Konverter konnte nicht gefunden werden.</summary>
  KonverterNichtGefunden = 3,

  /// <summary>In der Definitionsdatei wurden Fehler erkannt.</summary>
  FehlerInDefinition = 4,

  /// <summary>Eine Eingabedatei konnte nicht gefunden werden.</summary>
  EingabedateiFehlt = 5,

  /// <summary>Die Ausgabedatei ist vorhanden und wird nicht überschrieben.</summary>
  AusgabedateiVorhanden = 6,

  /// <summary>Während des Wandelns kam es zu einem Fehler.</summary>
  Wandlungsfehler = 7,

  Dateifehler = 8,

  /// <summary>Es ist ein Fehler in der Konfigurationsdatei aufgetreten.</summary>
  Einstellungsfehler = 9,

  Anwenderfehler = 10,

  /// <summary>
  /// A run that succeeded with warnings returns 11, not 0. A success check that only tests for 0
  /// treats it as failure.
  /// </summary>
  ErfolgreichMitWarnungen = 11,

  /// <summary>Sichern der Ausgabe-/Eingabedatei ist fehl gelaufen.</summary>
  Archivfehler = 12,

  /// <summary>Die Lizenz reicht nicht für den Umfang, in dem der Konverter läuft.</summary>
  Lizenzfehler = 13,

  /// <summary>Der Konverter läuft bereits – er wird nicht ein zweites Mal angestoßen.</summary>
  LaeuftBereits = 14
}
