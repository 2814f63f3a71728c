/*
 * Four enumerations with no explicit values, so each member's number is its zero-based position;
 * adding, removing or reordering members shifts every later number wherever these values are
 * stored or compared as integers.
 */
namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Kopf is 0, so default(Satzrolle) and any unassigned field of this type read as Kopf; Ende is 11.
/// </summary>
public enum Satzrolle
{
    Kopf,
    Kopftext,
    Kopfrabatt,
    Kopfzuschlag,
    Sendung,
    Packstueck,
    Position,
    Positionstext,
    Positionsrabatt,
    Positionszuschlag,
    Steuerzeile,
    Ende
}

public enum Bedeutung
{
    /// <summary>
    /// Unbekannt being first makes it what default(Bedeutung) and a cast of 0 produce.
    /// </summary>
    Unbekannt,
    Belegnummer,
    Bestellnummer,
    Belegdatum,
    Bestelldatum,
    Lieferdatum,
    Versanddatum,
    GlnKaeufer,
    GlnLieferanschrift,
    GlnLieferant,
    GlnRechnungsempfaenger,
    NameLieferanschrift,
    StrasseLieferanschrift,
    OrtLieferanschrift,
    PlzLieferanschrift,
    LandLieferanschrift,
    Waehrung,
    Kopftext,
    Positionsnummer,
    Gtin,
    Artikelnummer,
    Menge,
    Einheit,
    Artikelbezeichnung,
    Positionstext,
    Preis,
    Positionsbetrag,
    Steuersatz,
    AnzahlPositionen,
    Warenwert,
    Steuerbetrag,
    Rechnungsbetrag,
    AnzahlPackstuecke,
    SendungBrutto,
    SendungNetto,
    PackstueckNummer,
    Sscc,
    Bruttogewicht,
    Nettogewicht,
    Losnummer,
    Mindesthaltbarkeit,
    Lieferscheinnummer,
    LieferscheinnummerPosition,
    LieferdatumPosition,
    UStIdKaeufer,
    UStIdLieferanschrift,
    UStIdLieferant,
    UStIdRechnungsempfaenger,
    NameKaeufer,
    StrasseKaeufer,
    PlzKaeufer,
    OrtKaeufer,
    LandKaeufer,
    NameLieferant,
    StrasseLieferant,
    PlzLieferant,
    OrtLieferant,
    LandLieferant,
    NameRechnungsempfaenger,
    StrasseRechnungsempfaenger,
    PlzRechnungsempfaenger,
    OrtRechnungsempfaenger,
    LandRechnungsempfaenger,
    SteuersatzVorgabe,
    Steuerbasis,
    SteuerzeileSatz,
    SteuerzeileBasis,
    SteuerzeileBetrag,
    RabattProzent,
    RabattBetrag,
    KopfrabattProzent,
    KopfrabattBetrag,
    PositionsrabattProzent,
    PositionsrabattBetrag,
    ZuschlagProzent,
    ZuschlagBetrag,
    KopfzuschlagProzent,
    KopfzuschlagBetrag,
    PositionszuschlagProzent,
    PositionszuschlagBetrag,
    Lieferbedingung
}

/// <summary>
/// Name is 0, so an unset Adressteil reads as Name.
/// </summary>
public enum Adressteil
{
    Name,
    Strasse,
    Ort,
    Plz,
    Land
}

/// <summary>
/// Converting to Satzrolle needs an explicit cast and matches by number, not name: Ebene.Position
/// is 2, which is Satzrolle.Kopfrabatt.
/// </summary>
public enum Ebene
{
    Kopf,
    Versand,
    Position,
    Abschluss
}
