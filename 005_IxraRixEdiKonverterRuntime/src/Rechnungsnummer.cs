/*
 * Extracts the invoice number from a converter output text. After a leading BOM and whitespace are
 * stripped, text starting with '<' is parsed as XML, and the ID under ExchangedDocument of a
 * CrossIndustryInvoice root is taken. Any other text that Lizenzbedarf.IstEdifact accepts is read
 * segment by segment, and the BGM number of each INVOIC message is collected. Each result is
 * either a number with an empty reason or null with a reason text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using IxraRix.EdiKonverter.Edifact;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Rechnungsnummer einer Ausgabedatei: bei CII die ID des ExchangedDocument, bei EDIFACT
/// die BGM-Dokumentnummer der INVOIC-Nachrichten.
/// </summary>
public static class Rechnungsnummer
{
    /// <summary>
    /// Rechnungsnummer der Datei; im Fehlerfall keine, dafür der Grund.
    /// </summary>
    public static (string? Nummer, string Grund) Aus(string ausgabe)
    {
        var text = ausgabe.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
        if (text.StartsWith('<'))
            return AusCii(text);
        return Lizenzbedarf.IstEdifact(text) ? AusInvoic(text) : (null, Texte.R_KeineRechnung);
    }

    private static (string? Nummer, string Grund) AusCii(string xml)
    {
        XElement? document;
        try { document = XDocument.Parse(xml).Root; }
        catch (XmlException) { return (null, Texte.R_KeineRechnung); }
        if (document?.Name.LocalName != "CrossIndustryInvoice")
            return (null, Texte.R_KeineRechnung);
        var kennung = document.Elements().FirstOrDefault(e => e.Name.LocalName == "ExchangedDocument")
            ?.Elements().FirstOrDefault(e => e.Name.LocalName == "ID")?.Value.Trim() ?? "";
        return kennung.Length > 0 ? (kennung, "") : (null, Texte.R_OhneNummer);
    }

    private static (string? Nummer, string Grund) AusInvoic(string edifact)
    {
        EdifactDocument document;
        try { document = new EdifactReader().Read(edifact); }
        catch (EdifactFormatException) { return (null, Texte.R_KeineRechnung); }
        var nummern = new List<string>();
        // Each UNH sets this flag by checking whether its value (1,0) is INVOIC, ignoring case,
        // and the first BGM after it clears the flag. As a result, only one BGM per INVOIC message
        // counts.
        var innerhalb = false;
        foreach (var segment in document.Segments)
            switch (segment.Tag)
            {
                case "UNH": innerhalb = segment.Value(1, 0).Equals("INVOIC", StringComparison.OrdinalIgnoreCase); break;
                case "BGM":
                    if (innerhalb) { nummern.Add(segment.Value(1, 0).Trim()); innerhalb = false; }
                    break;
            }
        if (nummern.Count == 0) return (null, Texte.R_KeineRechnung);
        if (nummern.Any(n => n.Length == 0)) return (null, Texte.R_OhneNummer);
        // Messages that repeat the same number still yield that number. For example, the numbers
        // A1, A1, B2 give two distinct values and the Mehrere reason, which lists at most three of
        // them.
        var eindeutig = nummern.Distinct(StringComparer.Ordinal).ToList();
        return eindeutig.Count == 1
            ? (eindeutig[0], "")
            : (null, string.Format(Texte.R_Mehrere, eindeutig.Count, string.Join(", ", eindeutig.Take(3))));
    }
}
