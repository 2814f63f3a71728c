namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Einzelne Rechnungsposition mit Pflicht- und optionalen Angaben.
/// </summary>
/// <param name="Nr">Positionsnummer (fortlaufend ab 1).</param>
/// <param name="Name">Artikelbezeichnung / Beschreibung.</param>
/// <param name="Artikelnummer">Verkäufer-Artikelnummer (optional).</param>
/// <param name="Gtin">GTIN / EAN (optional).</param>
/// <param name="Menge">Rechnungsmenge.</param>
/// <param name="Einheit">UN/ECE Rec.20 (UBL) bzw. UNECE code (EDIFACT).</param>
/// <param name="Preis">Einheitspreis.</param>
/// <param name="Steuersatz">Steuersatz in % (0–100).</param>
/// <param name="Betrag">Zeilenbetrag (netto).</param>
/// <param name="Bruttopreis">
/// Opt.: Einheitspreis brutto (inkl. Zuschläge/abzüglich Abschläge).
/// </param>
/// <param name="Preisnachlass">Opt.: Preisnachlass je Einheit.</param>
/// <param name="Zuabschlaege">Opt.: Zu- und Abschläge der Position.</param>
/// <param name="Bestellung">Opt.: Bezug auf Bestellung.</param>
/// <param name="Lieferschein">Opt.: Bezug auf Lieferschein.</param>
public sealed record Rechnungsposition(
    string Nr,
    string Name,
    string? Artikelnummer,
    string? Gtin,
    decimal Menge,
    string Einheit,
    decimal Preis,
    decimal Steuersatz,
    decimal Betrag,
    decimal Bruttopreis = 0m,
    decimal Preisnachlass = 0m,
    IReadOnlyList<Zuabschlag>? Zuabschlaege = null,
    Belegbezug? Bestellung = null,
    Belegbezug? Lieferschein = null)
{
    /// <summary>Zu- und Abschläge der Position.</summary>
    public IReadOnlyList<Zuabschlag> Zuabschlaege { get; } = Zuabschlaege ?? [];

    /// <summary>Bezug auf Bestellung.</summary>
    public Belegbezug Bestellung { get; } = Bestellung ?? Belegbezug.Keiner;

    /// <summary>Bezug auf Lieferschein.</summary>
    public Belegbezug Lieferschein { get; } = Lieferschein ?? Belegbezug.Keiner;
}
