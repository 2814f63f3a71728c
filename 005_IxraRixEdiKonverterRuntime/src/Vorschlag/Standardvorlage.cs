/*
 * Holds six fixed inhouse layout templates, a German and an English variant for each of the three
 * message kinds, ORDERS, DESADV and INVOIC. Fuer picks one by message name, ignoring case, and
 * uses the customer language from Domain.Sprache.IstEnglisch unless a language is passed in. It
 * returns null for any other name. IstVorlage lets callers tell whether a text is empty or still
 * matches one of the six templates.
 */
namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Die Standardvorlagen der drei Nachrichtenarten in
/// inhouse.Layout.txt-Syntax.
/// </summary>
public static class Standardvorlage
{
  /// <summary>
  /// Each line describes one record: the record code comes first, then the field descriptions.
  /// Every entry ends in a semicolon. Because this is a raw string literal, the indentation up to
  /// the closing quotes is stripped, so each line starts directly with its code.
  /// </summary>
  public const string Orders =
    """
    K;Bestellnummer;Bestelldatum;Lieferdatum;Käufer;Warenempfänger;Name;Strasse;PLZ;Ort;Land;
    P;Positionsnummer;GTIN;Artikelnummer;Artikelbezeichnung;Menge;Einheit;
    E;Anzahl Positionen;
    """;

  /// <summary>
  /// The SSCC and P lines repeat, so the template shows two pallets: the first with two positions
  /// and the second with one.
  /// </summary>
  public const string Desadv =
    """
    K;Bestellnummer;Lieferscheinnummer;Bestelldatum;Lieferdatum;Käufer;Warenempfänger;Name;Strasse;PLZ;Ort;Land;
    S;Anzahl Paletten;Sendungsgewicht Brutto;Sendungsgewicht Netto;
    SSCC;LfdNr der Palette;Nummer der Versandeinheit (NVE oder SSCC);Bruttogewicht;Nettogewicht;
    P;Positionsnummer;GTIN;Artikelnummer;Artikelbezeichnung;Liefermenge;Einheit;Losnummer;Mindesthaltbarkeitsdatum;
    P;Positionsnummer;GTIN;Artikelnummer;Artikelbezeichnung;Liefermenge;Einheit;Losnummer;Mindesthaltbarkeitsdatum;
    SSCC;LfdNr der Palette;Nummer der Versandeinheit (NVE oder SSCC);Bruttogewicht;Nettogewicht;
    P;Positionsnummer;GTIN;Artikelnummer;Artikelbezeichnung;Liefermenge;Einheit;Losnummer;Mindesthaltbarkeitsdatum;
    """;

  /// <summary>
  /// Each P line is followed by a PR line, and TAX appears twice. The same description can occur
  /// more than once within one line, for example MwST three times in K.
  /// </summary>
  public const string Invoic =
    """
    K;Rechnungsnummer;Bestellnummer;Lieferscheinnummer;Bestelldatum;Lieferdatum;Käufer;MwST;Warenempfänger;MwST;Name;Strasse;PLZ;Ort;Land;Lieferant;MwST;Name;Strasse;PLZ;Ort;Land;Währung;Steuersatz;
    KR;Rabatt in %;Wert;
    P;Positionsnummer;GTIN;Artikelnummer;Artikelbezeichnung;Menge;Verrechnungseinheit;Preis;Netto Wert;Steuersatz;Lieferscheinnummer;Lieferdatum;
    PR;Rabatt in %;Wert;
    P;Positionsnummer;GTIN;Artikelnummer;Artikelbezeichnung;Menge;Verrechnungseinheit;Preis;Netto Wert;Steuersatz;Lieferscheinnummer;Lieferdatum;
    PR;Rabatt in %;Wert;
    TAX;Basis Steuerwert;Steuerwert;Prozentsatz;
    TAX;Basis Steuerwert;Steuerwert;Prozentsatz;
    SUM;Brutto Wert;Netto Wert;Basis Steuerwert;Steuer;
    """;

  /// <summary>
  /// The English variants keep the German record codes and the same number and order of fields.
  /// Only the descriptions are translated.
  /// </summary>
  public const string OrdersEnglisch =
    """
    K;OrderNumber;OrderDate;DeliveryDate;Buyer;ShipTo;Name;Street;Postcode;City;Country;
    P;LineNumber;GTIN;ArticleNumber;ArticleDescription;Quantity;Unit;
    E;NumberOfLines;
    """;

  public const string DesadvEnglisch =
    """
    K;OrderNumber;DeliveryNoteNumber;OrderDate;DeliveryDate;Buyer;ShipTo;Name;Street;Postcode;City;Country;
    S;NumberOfPallets;ShipmentGrossWeight;ShipmentNetWeight;
    SSCC;PalletNumber;SSCC;GrossWeight;NetWeight;
    P;LineNumber;GTIN;ArticleNumber;ArticleDescription;DeliveredQuantity;Unit;LotNumber;BestBeforeDate;
    P;LineNumber;GTIN;ArticleNumber;ArticleDescription;DeliveredQuantity;Unit;LotNumber;BestBeforeDate;
    SSCC;PalletNumber;SSCC;GrossWeight;NetWeight;
    P;LineNumber;GTIN;ArticleNumber;ArticleDescription;DeliveredQuantity;Unit;LotNumber;BestBeforeDate;
    """;

  public const string InvoicEnglisch =
    """
    K;InvoiceNumber;OrderNumber;DeliveryNoteNumber;OrderDate;DeliveryDate;Buyer;VATID;ShipTo;VATID;Name;Street;Postcode;City;Country;Supplier;VATID;Name;Street;Postcode;City;Country;Currency;TaxRate;
    KR;Discount %;DiscountAmount;
    P;LineNumber;GTIN;ArticleNumber;ArticleDescription;Quantity;Unit;Price;NetValue;TaxRate;DeliveryNoteNumber;DeliveryDate;
    PR;Discount %;DiscountAmount;
    P;LineNumber;GTIN;ArticleNumber;ArticleDescription;Quantity;Unit;Price;NetValue;TaxRate;DeliveryNoteNumber;DeliveryDate;
    PR;Discount %;DiscountAmount;
    TAX;TaxBase;TaxAmount;TaxRate;
    TAX;TaxBase;TaxAmount;TaxRate;
    SUM;GrossAmount;NetValue;TaxBase;TaxAmount;
    """;

  /// <summary>Die Standardvorlage einer Nachrichtenart in der Sprache des
  /// Kunden – oder nicht zu haben.</summary>
  public static string? Fuer(string nachricht) =>
    Fuer(nachricht, Domain.Sprache.IstEnglisch);

  /// <param name="englisch">Die Sprache des Kunden.</param>
  public static string? Fuer(string nachricht, bool englisch) =>
    nachricht.ToUpperInvariant() switch
    {
      "ORDERS" => englisch ? OrdersEnglisch : Orders,
      "DESADV" => englisch ? DesadvEnglisch : Desadv,
      "INVOIC" => englisch ? InvoicEnglisch : Invoic,
      _ => null
    };

  /// <summary>Ob der Text leer oder eine der Standardvorlagen ist.</summary>
  public static bool IstVorlage(string text)
  {
    var bereinigt = Bereinige(text);

    // Text that is empty after cleanup counts as a template, so "  \r\n" gives true. The
    // comparison is exact and case-sensitive, so a single edited field gives false.
    return bereinigt.Length == 0
      || (new[] { Orders, Desadv, Invoic, OrdersEnglisch, DesadvEnglisch,
                  InvoicEnglisch }).Any(v =>
        bereinigt == Bereinige(v));
  }

  /// <summary>
  /// A raw literal's line breaks follow the source file. Turning "\r\n" into "\n" lets
  /// Windows-saved text still match. Trim only removes outer whitespace, so a change inside a line
  /// still counts as a difference.
  /// </summary>
  private static string Bereinige(string text) =>
    text.Replace("\r\n", "\n").Trim();
}
