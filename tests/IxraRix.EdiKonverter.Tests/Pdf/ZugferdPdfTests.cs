/*
 * Checks ZugferdPdf.Erzeuge, which wraps a CII invoice as a PDF with a rendered page, the XML as
 * embedded file and XMP metadata, and Rechnungsdaten.Lies, which reads that XML into header,
 * lines, allowances and charges. The PDFs are opened again with PdfPig to read page text,
 * attachments and XMP. A single invoice builder serves all tests, with the profile ID and the root
 * element name as its only variable parts, so the wrong-root and profile cases reuse the same
 * body.
 */
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using IxraRix.EdiKonverter.Pdf;
using UglyToad.PdfPig;

namespace IxraRix.EdiKonverter.Tests.Pdf;

public class ZugferdPdfTests
{
    /// <summary>
    /// Default profile for Rechnung; the theory below expects it to map to the conformance level
    /// XRECHNUNG.
    /// </summary>
    private const string XRechnung = "urn:cen.eu:en16931:2017#compliant#urn:xeinkauf.de:kosit:xrechnung_3.0";

    /// <summary>Eine CII-Rechnung mit zwei Positionen, Zu- und Abschlägen und Lieferscheinbezügen.</summary>
    private static byte[] Rechnung(string profil = XRechnung, string wurzel = "CrossIndustryInvoice") => Encoding.UTF8.GetBytes($"""
        <?xml version="1.0" encoding="UTF-8"?>
        <rsm:{wurzel} xmlns:rsm="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100"
            xmlns:ram="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100"
            xmlns:udt="urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100">
          <rsm:ExchangedDocumentContext><ram:GuidelineSpecifiedDocumentContextParameter><ram:ID>{profil}</ram:ID></ram:GuidelineSpecifiedDocumentContextParameter></rsm:ExchangedDocumentContext>
          <rsm:ExchangedDocument><ram:ID>RE-2026-0042</ram:ID><ram:TypeCode>380</ram:TypeCode>
            <ram:IssueDateTime><udt:DateTimeString format="102">20260315</udt:DateTimeString></ram:IssueDateTime></rsm:ExchangedDocument>
          <rsm:SupplyChainTradeTransaction>
            <ram:IncludedSupplyChainTradeLineItem>
              <ram:AssociatedDocumentLineDocument><ram:LineID>1</ram:LineID></ram:AssociatedDocumentLineDocument>
              <ram:SpecifiedTradeProduct><ram:SellerAssignedID>A-100</ram:SellerAssignedID><ram:Name>Schrauben M8</ram:Name></ram:SpecifiedTradeProduct>
              <ram:SpecifiedLineTradeAgreement>
                <ram:GrossPriceProductTradePrice><ram:ChargeAmount>2.5000</ram:ChargeAmount>
                  <ram:AppliedTradeAllowanceCharge><ram:ChargeIndicator><udt:Indicator>false</udt:Indicator></ram:ChargeIndicator><ram:ActualAmount>0.25</ram:ActualAmount></ram:AppliedTradeAllowanceCharge></ram:GrossPriceProductTradePrice>
                <ram:NetPriceProductTradePrice><ram:ChargeAmount>2.25</ram:ChargeAmount></ram:NetPriceProductTradePrice></ram:SpecifiedLineTradeAgreement>
              <ram:SpecifiedLineTradeDelivery><ram:BilledQuantity unitCode="C62">400</ram:BilledQuantity></ram:SpecifiedLineTradeDelivery>
              <ram:SpecifiedLineTradeSettlement><ram:ApplicableTradeTax><ram:RateApplicablePercent>19</ram:RateApplicablePercent></ram:ApplicableTradeTax>
                <ram:SpecifiedTradeAllowanceCharge><ram:ChargeIndicator><udt:Indicator>false</udt:Indicator></ram:ChargeIndicator>
                  <ram:CalculationPercent>10</ram:CalculationPercent><ram:ActualAmount>100.00</ram:ActualAmount><ram:ReasonCode>95</ram:ReasonCode></ram:SpecifiedTradeAllowanceCharge>
                <ram:SpecifiedTradeSettlementLineMonetarySummation><ram:LineTotalAmount>800.00</ram:LineTotalAmount></ram:SpecifiedTradeSettlementLineMonetarySummation></ram:SpecifiedLineTradeSettlement>
            </ram:IncludedSupplyChainTradeLineItem>
            <ram:IncludedSupplyChainTradeLineItem>
              <ram:AssociatedDocumentLineDocument><ram:LineID>2</ram:LineID></ram:AssociatedDocumentLineDocument>
              <ram:SpecifiedTradeProduct><ram:Name>Montage</ram:Name></ram:SpecifiedTradeProduct>
              <ram:SpecifiedLineTradeAgreement><ram:NetPriceProductTradePrice><ram:ChargeAmount>75.00</ram:ChargeAmount></ram:NetPriceProductTradePrice></ram:SpecifiedLineTradeAgreement>
              <ram:SpecifiedLineTradeDelivery><ram:BilledQuantity unitCode="HUR">2</ram:BilledQuantity></ram:SpecifiedLineTradeDelivery>
              <ram:SpecifiedLineTradeSettlement><ram:ApplicableTradeTax><ram:RateApplicablePercent>19</ram:RateApplicablePercent></ram:ApplicableTradeTax>
                <ram:SpecifiedTradeSettlementLineMonetarySummation><ram:LineTotalAmount>150.00</ram:LineTotalAmount></ram:SpecifiedTradeSettlementLineMonetarySummation></ram:SpecifiedLineTradeSettlement>
            </ram:IncludedSupplyChainTradeLineItem>
            <ram:ApplicableHeaderTradeAgreement>
              <ram:BuyerReference>04011000-12345-34</ram:BuyerReference>
              <ram:SellerTradeParty><ram:GlobalID schemeID="0088">4012345000009</ram:GlobalID><ram:Name>Muster Metall GmbH</ram:Name>
                <ram:PostalTradeAddress><ram:PostcodeCode>70173</ram:PostcodeCode><ram:LineOne>Werkstraße 1</ram:LineOne><ram:CityName>Stuttgart</ram:CityName><ram:CountryID>DE</ram:CountryID></ram:PostalTradeAddress>
                <ram:SpecifiedTaxRegistration><ram:ID schemeID="VA">DE123456789</ram:ID></ram:SpecifiedTaxRegistration></ram:SellerTradeParty>
              <ram:BuyerTradeParty><ram:Name>Bau AG</ram:Name>
                <ram:PostalTradeAddress><ram:PostcodeCode>80331</ram:PostcodeCode><ram:LineOne>Marktplatz 5</ram:LineOne><ram:CityName>München</ram:CityName><ram:CountryID>DE</ram:CountryID></ram:PostalTradeAddress></ram:BuyerTradeParty>
              <ram:BuyerOrderReferencedDocument><ram:IssuerAssignedID>B-7788</ram:IssuerAssignedID></ram:BuyerOrderReferencedDocument>
              <ram:AdditionalReferencedDocument><ram:IssuerAssignedID>LS-2</ram:IssuerAssignedID><ram:TypeCode>916</ram:TypeCode><ram:Name>Lieferschein</ram:Name></ram:AdditionalReferencedDocument>
              <ram:AdditionalReferencedDocument><ram:IssuerAssignedID>LS-1</ram:IssuerAssignedID><ram:TypeCode>916</ram:TypeCode><ram:Name>lieferschein</ram:Name></ram:AdditionalReferencedDocument>
              <ram:AdditionalReferencedDocument><ram:IssuerAssignedID>ZN-9</ram:IssuerAssignedID><ram:TypeCode>916</ram:TypeCode><ram:Name>Zeichnung</ram:Name></ram:AdditionalReferencedDocument>
            </ram:ApplicableHeaderTradeAgreement>
            <ram:ApplicableHeaderTradeDelivery>
              <ram:ActualDeliverySupplyChainEvent><ram:OccurrenceDateTime><udt:DateTimeString format="102">20260310</udt:DateTimeString></ram:OccurrenceDateTime></ram:ActualDeliverySupplyChainEvent>
              <ram:DeliveryNoteReferencedDocument><ram:IssuerAssignedID>LS-1</ram:IssuerAssignedID></ram:DeliveryNoteReferencedDocument>
            </ram:ApplicableHeaderTradeDelivery>
            <ram:ApplicableHeaderTradeSettlement>
              <ram:InvoiceCurrencyCode>EUR</ram:InvoiceCurrencyCode>
              <ram:SpecifiedTradeSettlementPaymentMeans><ram:TypeCode>58</ram:TypeCode>
                <ram:PayeePartyCreditorFinancialAccount><ram:IBANID>DE02120300000000202051</ram:IBANID></ram:PayeePartyCreditorFinancialAccount></ram:SpecifiedTradeSettlementPaymentMeans>
              <ram:ApplicableTradeTax><ram:CalculatedAmount>189.86</ram:CalculatedAmount><ram:TypeCode>VAT</ram:TypeCode><ram:BasisAmount>999.24</ram:BasisAmount><ram:RateApplicablePercent>19</ram:RateApplicablePercent></ram:ApplicableTradeTax>
              <ram:SpecifiedTradeAllowanceCharge><ram:ChargeIndicator><udt:Indicator>TRUE</udt:Indicator></ram:ChargeIndicator>
                <ram:ActualAmount>49.24</ram:ActualAmount><ram:ReasonCode>FC</ram:ReasonCode>
                <ram:CategoryTradeTax><ram:RateApplicablePercent>19</ram:RateApplicablePercent></ram:CategoryTradeTax></ram:SpecifiedTradeAllowanceCharge>
              <ram:SpecifiedTradePaymentTerms><ram:Description>Zahlbar innerhalb von 30 Tagen ohne Abzug.</ram:Description>
                <ram:DueDateDateTime><udt:DateTimeString format="102">20260414</udt:DateTimeString></ram:DueDateDateTime></ram:SpecifiedTradePaymentTerms>
              <ram:SpecifiedTradeSettlementHeaderMonetarySummation><ram:LineTotalAmount>950.00</ram:LineTotalAmount><ram:ChargeTotalAmount>49.24</ram:ChargeTotalAmount>
                <ram:TaxBasisTotalAmount>999.24</ram:TaxBasisTotalAmount><ram:TaxTotalAmount currencyID="EUR">189.86</ram:TaxTotalAmount>
                <ram:GrandTotalAmount>1189.10</ram:GrandTotalAmount><ram:DuePayableAmount>1189.10</ram:DuePayableAmount></ram:SpecifiedTradeSettlementHeaderMonetarySummation>
            </ram:ApplicableHeaderTradeSettlement>
          </rsm:SupplyChainTradeTransaction>
        </rsm:{wurzel}>
        """);

    /// <summary>Runs <paramref name="aktion"/> under a German UI culture, which the page formats with.</summary>
    private static T Deutsch<T>(Func<T> aktion)
    {
        CultureInfo vorher = CultureInfo.CurrentUICulture;
        // Only the UI culture is switched, and the finally block restores the previous one, so an
        // exception from aktion cannot leave the thread in German for later tests.
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
        try { return aktion(); }
        finally { CultureInfo.CurrentUICulture = vorher; }
    }

    /// <summary>
    /// Pages are joined with newlines so assertions can search the whole document's text at once.
    /// </summary>
    private static string Text(PdfDocument pdf) => string.Join("\n", pdf.GetPages().Select(s => s.Text));

    private static XDocument Xmp(PdfDocument pdf)
    {
        // TryGetXmpMetadata fails when the PDF has no XMP stream, and the assertion turns that
        // into a test failure instead of a null document.
        Assert.True(pdf.TryGetXmpMetadata(out var xmp));
        return xmp.GetXDocument();
    }

    /// <summary>
    /// Matches on local name only, so the XMP namespace prefixes do not matter; returns null when
    /// no element has that name, which the sample test relies on.
    /// </summary>
    private static string? XmpWert(XDocument xmp, string name)
        => xmp.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;

    [Fact]
    public void Erzeuge_SchreibtPdfA3MitSeiteAnhangUndMetadaten()
    {
        byte[] xml = Rechnung();
        // Counting existing work folders first lets the final check see only whether this call
        // left one behind, regardless of leftovers from earlier runs.
        int ordnerVorher = Directory.GetDirectories(Path.GetTempPath(), "IxraRixZugferd-*").Length;

        // The German UI culture makes the page print the grand total as "1.189,10 EUR".
        byte[] ergebnis = Deutsch(() => ZugferdPdf.Erzeuge(xml, new DateTime(2026, 3, 15, 9, 30, 0)));

        using PdfDocument pdf = PdfDocument.Open(ergebnis);
        string text = Text(pdf);
        Assert.Contains("RE-2026-0042", text);
        Assert.Contains("Gesamtbetrag", text);
        Assert.Contains("1.189,10 EUR", text);
        // The header charge with reason code FC and a 19 % category rate appears as a freight line
        // with its tax rate.
        Assert.Contains("Fracht (USt. 19 %)", text);

        Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out var anhaenge));
        var anhang = Assert.Single(anhaenge);
        Assert.Equal(ZugferdPdf.Anhangname, anhang.FileSpecification);
        // The attachment is the exact input byte array, not re-serialized XML.
        Assert.Equal(xml, anhang.Bytes.ToArray());

        XDocument xmp = Xmp(pdf);
        Assert.Equal("XRECHNUNG", XmpWert(xmp, "ConformanceLevel"));
        Assert.Equal(ZugferdPdf.Anhangname, XmpWert(xmp, "DocumentFileName"));
        // pdfaid part 3 with conformance B declares the file as PDF/A-3b, the PDF/A part that
        // allows arbitrary embedded files.
        Assert.Equal("3", XmpWert(xmp, "part"));
        Assert.Equal("B", XmpWert(xmp, "conformance"));
        Assert.Equal("Rechnung RE-2026-0042", xmp.Descendants().First(e => e.Name.LocalName == "title").Value);

        // Der Arbeitsordner je Aufruf wird wieder entfernt.
        Assert.Equal(ordnerVorher, Directory.GetDirectories(Path.GetTempPath(), "IxraRixZugferd-*").Length);
    }

    [Fact]
    public void Erzeuge_MusterOhneAnhangMitWasserzeichen()
    {
        // With muster: true the invoice is still rendered, but nothing is embedded and the XMP
        // carries no ZUGFeRD conformance level.
        byte[] ergebnis = Deutsch(() => ZugferdPdf.Erzeuge(Rechnung(), muster: true));

        using PdfDocument pdf = PdfDocument.Open(ergebnis);
        string text = Text(pdf);
        Assert.Contains("MUSTER", text);
        Assert.Contains("Muster ohne eingebettete Rechnungsdaten", text);
        // TryGetEmbeddedFiles reports false when there are no files at all, rather than an empty
        // list.
        Assert.False(pdf.Advanced.TryGetEmbeddedFiles(out _));
        Assert.Null(XmpWert(Xmp(pdf), "ConformanceLevel"));
    }

    [Fact]
    public void Erzeuge_KeinCii_WirdNichtUmhuellt()
    {
        var fehler = Assert.Throws<InvalidOperationException>(() => ZugferdPdf.Erzeuge(Rechnung(wurzel: "Invoice")));
        Assert.Contains("„Invoice“", fehler.Message);
        // The wrong root is reported by its own message, not wrapped around another exception.
        Assert.Null(fehler.InnerException);
    }

    [Fact]
    public void Lies_LiestKopfPositionenUndZuabschlaege()
    {
        Rechnungsdaten daten = Rechnungsdaten.Lies(Rechnung());

        // Both dates are read from format-102 strings (CCYYMMDD) into DateOnly; the delivery date
        // is not asserted.
        Assert.Equal(new DateOnly(2026, 3, 15), daten.Datum);
        Assert.Equal(new DateOnly(2026, 4, 14), daten.Faellig);
        // Lieferscheine: der aus der Lieferung zuerst, dann die 916er namens „Lieferschein“, ohne Doppel.
        Assert.Equal(["LS-1", "LS-2"], daten.Lieferscheine);
        Assert.Equal("DE123456789", daten.Verkaeufer.UstId);
        // The buyer has no GlobalID, and the missing value reads as an empty string, not null.
        Assert.Equal("", daten.Kaeufer.Gln);
        // Steht die Steuernummer (FC) vor der USt-IdNr. (VA), gilt trotzdem die USt-IdNr.
        string steuernummerZuerst = Encoding.UTF8.GetString(Rechnung()).Replace("<ram:SpecifiedTaxRegistration>",
            "<ram:SpecifiedTaxRegistration><ram:ID schemeID=\"FC\">201/113/40209</ram:ID></ram:SpecifiedTaxRegistration><ram:SpecifiedTaxRegistration>");
        Assert.Equal("DE123456789", Rechnungsdaten.Lies(Encoding.UTF8.GetBytes(steuernummerZuerst)).Verkaeufer.UstId);

        Rechnungsposition p = daten.Positionen[0];
        // Preisnachlass is the allowance inside the gross price: 2.5 − 0.25 gives the net price
        // 2.25.
        Assert.Equal((400m, "C62", 2.25m, 2.5m, 0.25m), (p.Menge, p.Einheit, p.Preis, p.Bruttopreis, p.Preisnachlass));
        // The line allowance has no CategoryTradeTax, so its last value is 0, whereas the header
        // charge below carries 19 from its category.
        Assert.Equal(new Zuabschlag(false, 100m, 10m, "95", 0m), Assert.Single(p.Zuabschlaege));
        // Assert.Same shows Belegbezug.Keiner is one shared instance; the line has no order
        // reference of its own even though the header carries one.
        Assert.Same(Belegbezug.Keiner, p.Bestellung);

        // "TRUE" in any case is a charge; without CalculationPercent the percentage stays null.
        Assert.Equal(new Zuabschlag(true, 49.24m, null, "FC", 19m), Assert.Single(daten.Zuabschlaege));
        Assert.Equal((999.24m, 189.86m, 1189.10m), (daten.Steuerbasis, daten.Steuersumme, daten.Gesamtbetrag));
    }

    /// <summary>
    /// The empty profile and the bare EN 16931 ID both fall back to "EN 16931", and basicwl maps to
    /// "BASIC WL", not to BASIC, although it contains "basic".
    /// </summary>
    [Theory]
    [InlineData(XRechnung, "XRECHNUNG")]
    [InlineData("urn:cen.eu:en16931:2017#conformant#urn:factur-x.eu:1p0:extended", "EXTENDED")]
    [InlineData("urn:factur-x.eu:1p0:basicwl", "BASIC WL")]
    [InlineData("urn:cen.eu:en16931:2017#compliant#urn:factur-x.eu:1p0:basic", "BASIC")]
    [InlineData("urn:factur-x.eu:1p0:minimum", "MINIMUM")]
    [InlineData("urn:cen.eu:en16931:2017", "EN 16931")]
    [InlineData("", "EN 16931")]
    public void Lies_ProfilUndKonformitaetsstufe(string profil, string stufe)
    {
        Rechnungsdaten daten = Rechnungsdaten.Lies(Rechnung(profil));

        // Profil is stored as read, including the empty string.
        Assert.Equal(profil, daten.Profil);
        Assert.Equal("RE-2026-0042", daten.Nummer);
        Assert.Equal(stufe, ZugferdPdf.Konformitaetsstufe(daten.Profil));
    }

    [Fact]
    public void Lies_AndereWurzelOderKaputtesXml_Fehler()
    {
        var keinCii = Assert.Throws<InvalidOperationException>(() => Rechnungsdaten.Lies(Rechnung(wurzel: "Invoice")));
        Assert.Contains("CrossIndustryInvoice", keinCii.Message);
        // Truncated XML also surfaces as InvalidOperationException, and Assert.Throws demands that
        // exact type, so the parser's own exception does not reach the caller.
        Assert.Throws<InvalidOperationException>(() => Rechnungsdaten.Lies(Encoding.UTF8.GetBytes("<rsm:CrossIndustryInvoice")));
    }
}
