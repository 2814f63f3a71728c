using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// The CII invoice document reduced to what the PDF displays.
/// </summary>
/// <remarks>
///     CII is namespaced, but every element is found here by its local name only; a missing
///     element reads as empty. Numbers and dates are parsed with the invariant culture; a value
///     that will not parse is empty, not an error.
/// </remarks>
public sealed class Rechnungsdaten
{
    /// <summary>The sender's invoice number.</summary>
    public string Nummer { get; init; } = "";
    /// <summary>The document type code (380 = invoice).</summary>
    public string Art { get; init; } = "";
    /// <summary>The document date.</summary>
    public System.DateOnly? Datum { get; init; }
    /// <summary>The delivery date.</summary>
    public System.DateOnly? Lieferdatum { get; init; }
    /// <summary>The due date.</summary>
    public System.DateOnly? Faellig { get; init; }
    /// <summary>The referenced order number (empty when absent).</summary>
    public string Bestellnummer { get; init; } = "";
    /// <summary>The referenced delivery‑note numbers, deduplicated.</summary>
    public IReadOnlyList<string> Lieferscheine { get; init; } = [];
    /// <summary>The buyer reference (Leitweg‑ID).</summary>
    public string Kaeuferreferenz { get; init; } = "";
    /// <summary>The invoice currency.</summary>
    public string Waehrung { get; init; } = "";
    /// <summary>The payment terms, free‑text.</summary>
    public string Zahlungsbedingung { get; init; } = "";
    /// <summary>The creditor's IBAN.</summary>
    public string Iban { get; init; } = "";
    /// <summary>The creditor's BIC.</summary>
    public string Bic { get; init; } = "";
    /// <summary>The guideline (profile) id.</summary>
    public string Profil { get; init; } = "";
    /// <summary>
    ///     The number of the preceding invoice this one refers to. Empty when there is none.
    /// </summary>
    public string Bezug { get; init; } = "";
    /// <summary>The issue date of the preceding invoice.</summary>
    public System.DateOnly? Bezugsdatum { get; init; }
    /// <summary>The seller.</summary>
    public required Partei Verkaeufer { get; init; }
    /// <summary>The buyer.</summary>
    public required Partei Kaeufer { get; init; }
    /// <summary>The items, in document order.</summary>
    public IReadOnlyList<Rechnungsposition> Positionen { get; init; } = [];
    /// <summary>The tax breakdown, in document order.</summary>
    public IReadOnlyList<Steuerzeile> Steuern { get; init; } = [];
    /// <summary>The sum of the line totals.</summary>
    public decimal Positionssumme { get; init; }
    /// <summary>Document‑level additional charges and deductions, in document order.</summary>
    public IReadOnlyList<Zuabschlag> Zuabschlaege { get; init; } = [];
    /// <summary>The basis on which the tax is calculated.</summary>
    public decimal Steuerbasis { get; init; }
    /// <summary>The tax total.</summary>
    public decimal Steuersumme { get; init; }
    /// <summary>The gross total.</summary>
    public decimal Gesamtbetrag { get; init; }
    /// <summary>The amount actually to be paid.</summary>
    public decimal Zahlbetrag { get; init; }

    /// <summary>Reads CII XML bytes.</summary>
    /// <param name="xml">The CII XML bytes.</param>
    /// <exception cref="System.InvalidOperationException"/>
    public static Rechnungsdaten Lies(byte[] xml)
    {
        XDocument document;
        // Only malformed XML is turned into InvalidOperationException; other exceptions from
        // loading pass through unchanged.
        try { document = XDocument.Load(new MemoryStream(xml)); }
        catch (XmlException ex) { throw new System.InvalidOperationException(string.Format(Texte.Z_XmlNichtLesbar, ex.Message)); }

        XElement? root = document.Root;
        // Only the local name is checked, so a root of that name passes in any namespace.
        if (root == null || root.Name.LocalName != "CrossIndustryInvoice")
            throw new System.InvalidOperationException(
                string.Format(Texte.Z_KeinCii, root?.Name.LocalName ?? ""));

        // Kind accepts a null parent, so a document without a transaction still builds. Every
        // value below it reads as empty, zero or null, and the lists stay empty.
        XElement? transaction = Kind(root, "SupplyChainTradeTransaction");
        XElement? agreement = Kind(transaction, "ApplicableHeaderTradeAgreement");
        XElement? settlement = Kind(transaction, "ApplicableHeaderTradeSettlement");
        XElement? means = Kind(settlement, "SpecifiedTradeSettlementPaymentMeans");
        XElement? terms = Kind(settlement, "SpecifiedTradePaymentTerms");
        // Without the monetary summation every total reads as 0, which cannot be told apart from a
        // real zero amount.
        XElement? monetary = Kind(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation");
        // Only the first InvoiceReferencedDocument is read, and both Bezug and Bezugsdatum come
        // from that same one.
        XElement? bezug = Kind(settlement, "InvoiceReferencedDocument");
        return new Rechnungsdaten
        {
            Profil = Text(root, "ExchangedDocumentContext", "GuidelineSpecifiedDocumentContextParameter", "ID"),
            Bezug = Text(bezug, "IssuerAssignedID"),
            Bezugsdatum = LiesDatum(Kind(bezug, "FormattedIssueDateTime")),
            Nummer = Text(root, "ExchangedDocument", "ID"),
            Art = Text(root, "ExchangedDocument", "TypeCode"),
            Datum = LiesDatum(Kind(root, "ExchangedDocument", "IssueDateTime")),
            Lieferdatum = LiesDatum(
                Kind(transaction, "ApplicableHeaderTradeDelivery",
                    "ActualDeliverySupplyChainEvent", "OccurrenceDateTime")),
            Faellig = LiesDatum(Kind(terms, "DueDateDateTime")),
            Bestellnummer = Text(agreement, "BuyerOrderReferencedDocument", "IssuerAssignedID"),
            // The standard place in the delivery, then additional references of type 916
            // named "Lieferschein". First appearance, in document order.
            Lieferscheine = new[]
                {
                    Text(transaction, "ApplicableHeaderTradeDelivery",
                        "DeliveryNoteReferencedDocument", "IssuerAssignedID"),
                }
                .Concat(Kinder(agreement, "AdditionalReferencedDocument")
                    .Where(d => Text(d, "TypeCode") == "916"
                        && Text(d, "Name").Equals("Lieferschein",
                            StringComparison.OrdinalIgnoreCase))
                    .Select(d => Text(d, "IssuerAssignedID")))
                .Where(n => n.Length > 0)
                .Distinct()
                .ToList(),
            Kaeuferreferenz = Text(agreement, "BuyerReference"),
            Waehrung = Text(settlement, "InvoiceCurrencyCode"),
            Zahlungsbedingung = Text(terms, "Description"),
            Iban = Text(means, "PayeePartyCreditorFinancialAccount", "IBANID"),
            Bic = Text(means, "PayeeSpecifiedCreditorFinancialInstitution", "BICID"),
            Verkaeufer = Partei(Kind(agreement, "SellerTradeParty")),
            Kaeufer = Partei(Kind(agreement, "BuyerTradeParty")),
            Positionen = Kinder(transaction, "IncludedSupplyChainTradeLineItem")
                .Select(Position).ToList(),
            Steuern = Kinder(settlement, "ApplicableTradeTax").Select(s => new Steuerzeile(
                Zahl(Text(s, "RateApplicablePercent")),
                Zahl(Text(s, "BasisAmount")),
                Zahl(Text(s, "CalculatedAmount")))).ToList(),
            Positionssumme = Zahl(Text(monetary, "LineTotalAmount")),
            // Document‑level allowances (BG-20) and charges (BG-21).
            Zuabschlaege = Kinder(settlement, "SpecifiedTradeAllowanceCharge")
                .Select(LiesZuabschlag).ToList(),
            Steuerbasis = Zahl(Text(monetary, "TaxBasisTotalAmount")),
            Steuersumme = Zahl(Text(monetary, "TaxTotalAmount")),
            Gesamtbetrag = Zahl(Text(monetary, "GrandTotalAmount")),
            Zahlbetrag = Zahl(Text(monetary, "DuePayableAmount")),
        };
    }

    /// <summary>
    /// A missing party or address never yields null; each field reads as empty. This keeps the
    /// required Verkaeufer and Kaeufer always set.
    /// </summary>
    private static Partei Partei(XElement? partei)
    {
        XElement? anschrift = Kind(partei, "PostalTradeAddress");
        return new Partei(
            Text(partei, "Name"),
            Text(anschrift, "LineOne"),
            Text(anschrift, "PostcodeCode"),
            Text(anschrift, "CityName"),
            Text(anschrift, "CountryID"),
            Kinder(partei, "SpecifiedTaxRegistration")
                .Select(r => Kind(r, "ID"))
                .FirstOrDefault(id => id?.Attribute("schemeID")?.Value.Trim() == "VA")?.Value.Trim()
                ?? Text(partei, "SpecifiedTaxRegistration", "ID"),
            Text(partei, "GlobalID"));
    }

    private static Rechnungsposition Position(XElement position)
    {
        XElement? artikel = Kind(position, "SpecifiedTradeProduct");
        // Quantity and unit both come from BilledQuantity. Without it the quantity is 0 and the
        // unit is empty. NumberStyles.Number allows surrounding whitespace, so the untrimmed Value
        // still parses.
        XElement? menge = Kind(position, "SpecifiedLineTradeDelivery", "BilledQuantity");
        // Only the line's first ApplicableTradeTax supplies the rate. All of the line's allowances
        // and charges are read, in document order.
        XElement? settlement = Kind(position, "SpecifiedLineTradeSettlement");
        // The gross price and its allowance come from here, while the net price is read
        // separately. Only the first allowance on the gross price is taken.
        XElement? price = Kind(position, "SpecifiedLineTradeAgreement", "GrossPriceProductTradePrice");
        return new Rechnungsposition(
            Text(position, "AssociatedDocumentLineDocument", "LineID"),
            Text(artikel, "Name"),
            Text(artikel, "SellerAssignedID"),
            Text(artikel, "GlobalID"),
            Zahl(menge?.Value ?? ""),
            menge?.Attribute("unitCode")?.Value ?? "",
            Zahl(Text(position, "SpecifiedLineTradeAgreement",
                "NetPriceProductTradePrice", "ChargeAmount")),
            Zahl(Text(settlement, "ApplicableTradeTax", "RateApplicablePercent")),
            Zahl(Text(settlement, "SpecifiedTradeSettlementLineMonetarySummation", "LineTotalAmount")),
            Zahl(Text(price, "ChargeAmount")),
            Zahl(Text(price, "AppliedTradeAllowanceCharge", "ActualAmount")),
            Kinder(settlement, "SpecifiedTradeAllowanceCharge").Select(LiesZuabschlag).ToList(),
            LiesBezug(Kind(position, "SpecifiedLineTradeAgreement", "BuyerOrderReferencedDocument")),
            LiesBezug(Kind(position, "SpecifiedLineTradeDelivery", "DeliveryNoteReferencedDocument")));
    }

    /// <summary>
    /// A missing reference element gives Belegbezug.Keiner. An element that is present but has no
    /// children gives an empty number and line and a null date instead.
    /// </summary>
    private static Belegbezug LiesBezug(XElement? beleg)
        => beleg == null
            ? Belegbezug.Keiner
            : new(Text(beleg, "IssuerAssignedID"), Text(beleg, "LineID"),
                LiesDatum(Kind(beleg, "FormattedIssueDateTime")));

    /// <summary>
    ///     One BG-20/21 block. <c>ChargeIndicator</c> says which: true, a charge; otherwise a
    ///     discount.
    /// </summary>
    private static Zuabschlag LiesZuabschlag(XElement element)
    {
        // An absent percentage stays null, so the PDF can tell "no percentage" apart from zero. A
        // percentage that is present but will not parse still becomes 0 through Zahl.
        string prozentText = Text(element, "CalculationPercent");
        string grund = Text(element, "Reason");
        // Only the text "true", in any letter case, marks a charge. An absent indicator or any
        // other text yields a deduction.
        bool zuschlag = Text(element, "ChargeIndicator", "Indicator")
            .Equals("true", StringComparison.OrdinalIgnoreCase);
        return new Zuabschlag(
            Zuschlag: zuschlag,
            Betrag: Zahl(Text(element, "ActualAmount")),
            Prozent: prozentText.Length > 0 ? Zahl(prozentText) : null,
            // The free‑text reason when given; otherwise the coded one.
            Grund: grund.Length > 0 ? grund : Text(element, "ReasonCode"),
            Steuersatz: Zahl(Text(element, "CategoryTradeTax", "RateApplicablePercent")));
    }

    /// <summary>
    ///     The first child with this local name, whatever its namespace is. A missing element
    ///     results in <c>null</c> that <see cref="Text"/> then reads as empty.
    /// </summary>
    private static XElement? Kind(XElement? element, params string[] weg)
    {
        // Each step takes the first matching child only, so any later elements of the same name
        // are ignored. Once a step misses, the element stays null for the rest of the path. With
        // no names given, the element itself is returned.
        foreach (string name in weg)
            element = element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        return element;
    }

    /// <summary>
    /// A missing parent gives an empty sequence, so the item, tax and allowance lists come out
    /// empty instead of failing.
    /// </summary>
    private static IEnumerable<XElement> Kinder(XElement? element, string name)
        => element?.Elements().Where(e => e.Name.LocalName == name) ?? [];

    /// <summary>
    /// Value joins the text of all descendants. A path ending at an element that has child elements
    /// therefore gives their texts run together, then trimmed.
    /// </summary>
    private static string Text(XElement? element, params string[] weg)
        => Kind(element, weg)?.Value.Trim() ?? "";

    /// <summary>
    ///     A decimal in invariant number syntax; anything that will not parse (or is absent)
    ///     is <c>0</c>, not an error.
    /// </summary>
    private static decimal Zahl(string text)
        => decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal wert)
            ? wert
            : 0;

    /// <summary>A <c>format="102"</c> date; <c>null</c> when absent or it will not parse.</summary>
    private static System.DateOnly? LiesDatum(XElement? zeitpunkt)
        => System.DateOnly.TryParseExact(Text(zeitpunkt, "DateTimeString"), "yyyyMMdd",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out System.DateOnly datum)
            ? datum
            : null;
}
