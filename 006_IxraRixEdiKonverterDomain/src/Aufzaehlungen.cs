namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Richtung eines Austauschs.
/// </summary>
public enum Richtung { Inbound, Outbound }

/// <summary>
/// Versandart
/// </summary>
public enum Versandart { Smtp, Graph }

/// <summary>
/// Ausgabeart
/// </summary>
public enum Ausgabeart { Datei, ZugferdPdf }

/// <summary>
/// Automatisch is the zero value, so an unset Dateizeichensatz means Automatisch.
/// </summary>
public enum Dateizeichensatz { Automatisch, Latin1, Utf8 }

/// <summary>
/// Benachrichtigungsart
/// </summary>
public enum Benachrichtigungsart { Aus, Immer, Fehler }

public enum Verzeichnispruefungsart { Aus, Melden, Streng }

public interface IRunNode
{
    int Zeile { get; set; }
}

// Die Attribute eines Feldes und ihre Endungen in der Definition.
public enum FieldAttribute
{
    Fixed,                 // ohne Endung
    OnlyIfFilled,          // .IF-CHANGED
    TrailingTruncation,    // .TRIM-END
    Variable,              // .TRIM
    LeftAligned,           // .LEFT
}

/// <summary>
/// Getrennt comes first, so it is both default(Datenformat) and TargetDefinition's starting Format.
/// Reordering the members changes both.
/// </summary>
public enum Datenformat { Getrennt, Json, Xml, Layout }
