/*
 * Lays out one A4 invoice page with QuestPDF from a single Rechnungsdaten object. Gestalte
 * registers the page and passes header, body and footer to Kopf, Inhalt and Fuss, and Inhalt in
 * turn calls Positionen, Summen and Zahlung. Amounts, sums and tax lines arrive already computed,
 * and the code here only arranges and formats them. Numbers and dates use the current UI culture,
 * and labels come from Texte resources. Optional values are left out entirely when their string is
 * empty or their date is null, and the muster flag adds a watermark and swaps the footer note.
 */
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Gestaltung einer Rechnungsseite: Kopf, Anschriften, Positionen,
/// Summenblock und Zahlung. Eine Seite je Rechnung.
/// </summary>
internal static class Rechnungsseite
{
    /// <summary>Grauton für Linien.</summary>
    private const string Linie = "#BDBDBD";

    /// <summary>
    /// Read on every access, so a culture change between two Gestalte calls affects the later page;
    /// every number and date format here goes through it except Stellen, which needs the invariant
    /// culture.
    /// </summary>
    private static CultureInfo Kultur => CultureInfo.CurrentUICulture;

    /// <summary>
    /// Bezeichnung des Dokuments: <c>Rechnung</c>, <c>Rechnungskorrektur</c>
    /// oder <c>Gutschrift</c>.
    /// </summary>
    public static string Titel(Rechnungsdaten daten)
        => daten.Art switch
        {
            "381" or "389" => Texte.R_Gutschrift,
            "384" => Texte.R_Rechnungskorrektur,
            _ => Texte.R_Rechnung,
        };

    /// <summary>Ergänzt eine Seite um den Inhalt der Rechnung.</summary>
    public static void Gestalte(IDocumentContainer dokument, Rechnungsdaten daten,
        bool muster = false)
    {
        // Each call adds a new page section, so calling Gestalte once per invoice gives one
        // section per invoice; if the positions overflow, the section runs onto further physical
        // pages with header and footer repeated.
        dokument.Page(seite =>
        {
            seite.Size(PageSizes.A4);
            seite.MarginHorizontal(20, Unit.Millimetre);
            seite.MarginVertical(15, Unit.Millimetre);
            seite.DefaultTextStyle(stil => stil.FontFamily("Lato").FontSize(9));

            seite.Header().Element(kopf => Kopf(kopf, daten));

            seite.Content().PaddingVertical(8, Unit.Millimetre)
                .Element(inhalt => Inhalt(inhalt, daten));

            // muster is passed on because the footer prints a sample notice instead of the
            // conformance note.
            seite.Footer().Element(fuss => Fuss(fuss, daten, muster));

            if (muster)
            {
                // The background layer is drawn behind the content, so the large rotated text does
                // not hide the invoice text.
                seite.Background()
                    .AlignCenter().AlignMiddle()
                    .Rotate(-40)
                    .Text(Texte.R_Muster)
                    .Bold().FontSize(110)
                    .FontColor(Colors.Red.Lighten3);
            }
        });
    }

    // --- Kopf -----------------------------------------------------------

    private static void Kopf(IContainer kopf, Rechnungsdaten daten)
    {
        // Seller details fill whatever width remains on the left, while title and key data sit in
        // a fixed 70 mm block on the right.
        kopf.Row(zeile =>
        {
            zeile.RelativeItem().Column(spalte =>
            {
                spalte.Item().Text(daten.Verkaeufer.Name).Bold().FontSize(14);
                spalte.Item().Text(Anschriftzeile(daten.Verkaeufer))
                    .FontColor(Colors.Grey.Darken1);
            });

            zeile.ConstantItem(70, Unit.Millimetre).Column(spalte =>
            {
                spalte.Item().AlignRight().Text(Titel(daten)).Bold().FontSize(18);

                spalte.Item().PaddingTop(4).Table(tabelle =>
                {
                    tabelle.ColumnsDefinition(c =>
                    {
                        c.RelativeColumn();
                        c.RelativeColumn();
                    });

                    // Each Angabe adds two cells or none. An empty Lieferscheine list joins to "",
                    // and a null date formats to "", so those rows drop out.
                    Angabe(tabelle, Texte.R_Nummer, daten.Nummer);
                    Angabe(tabelle, Texte.R_Datum, Datum(daten.Datum));
                    Angabe(tabelle, Texte.R_Lieferdatum, Datum(daten.Lieferdatum));
                    Angabe(tabelle, Texte.R_Bestellung, daten.Bestellnummer);
                    Angabe(tabelle, Texte.R_Lieferschein, string.Join(", ", daten.Lieferscheine));
                    Angabe(tabelle, Texte.R_Referenz, daten.Kaeuferreferenz);
                    Angabe(tabelle, Texte.R_Bezug, daten.Bezug);
                    Angabe(tabelle, Texte.R_Bezugsdatum, Datum(daten.Bezugsdatum));
                });
            });
        });
    }

    private static void Angabe(TableDescriptor tabelle, string name, string wert)
    {
        // Both cells are skipped together; adding only one would shift every following label and
        // value out of their two-column pairing.
        if (wert.Length == 0)
        {
            return;
        }

        tabelle.Cell().AlignRight().PaddingRight(6).Text(name).FontColor(Colors.Grey.Darken1);
        tabelle.Cell().AlignRight().Text(wert);
    }

    // --- Inhalt ---------------------------------------------------------

    private static void Inhalt(IContainer inhalt, Rechnungsdaten daten)
    {
        inhalt.Column(spalte =>
        {
            spalte.Item().Column(anschrift =>
            {
                anschrift.Item().Text(daten.Kaeufer.Name).Bold();
                anschrift.Item().Text(daten.Kaeufer.Strasse);
                // If Land is empty the text would start with "-", which TrimStart removes: Land
                // "", Plz "10115", Ort "Berlin" gives "10115 Berlin", while Land "DE" gives
                // "DE-10115 Berlin".
                anschrift.Item().Text(
                    $"{daten.Kaeufer.Land}-{daten.Kaeufer.Plz} {daten.Kaeufer.Ort}".TrimStart('-'));
                if (daten.Kaeufer.UstId.Length > 0)
                {
                    anschrift.Item().PaddingTop(2)
                        .Text(string.Format(Texte.R_UstId, daten.Kaeufer.UstId))
                        .FontColor(Colors.Grey.Darken1);
                }
            });

            spalte.Item().PaddingTop(10, Unit.Millimetre)
                .Element(e => Positionen(e, daten));

            spalte.Item().PaddingTop(4)
                .AlignRight()
                .Width(95, Unit.Millimetre)
                .Element(e => Summen(e, daten));

            spalte.Item().PaddingTop(8, Unit.Millimetre)
                .Element(e => Zahlung(e, daten));
        });
    }

    private static void Positionen(IContainer container, Rechnungsdaten daten)
    {
        container.Table(tabelle =>
        {
            tabelle.ColumnsDefinition(c =>
            {
                // The fixed columns add up to 96 mm. On A4 with 20 mm side margins (170 mm
                // usable), the relative description column gets about 74 mm.
                c.ConstantColumn(10, Unit.Millimetre);
                c.RelativeColumn();
                c.ConstantColumn(22, Unit.Millimetre);
                c.ConstantColumn(24, Unit.Millimetre);
                c.ConstantColumn(14, Unit.Millimetre);
                c.ConstantColumn(26, Unit.Millimetre);
            });

            // A table header is repeated at the top of each page when the positions table breaks
            // across pages.
            tabelle.Header(kopf =>
            {
                Kopfzelle(kopf.Cell(), Texte.R_Pos, true);
                Kopfzelle(kopf.Cell(), Texte.R_Artikel, true);
                Kopfzelle(kopf.Cell(), Texte.R_Menge);
                Kopfzelle(kopf.Cell(), Texte.R_Preis);
                Kopfzelle(kopf.Cell(), Texte.R_Ust);
                Kopfzelle(kopf.Cell(), Texte.R_Betrag);
            });

            // Each position must add exactly six cells in column order; any other count would
            // shift every later row.
            foreach (Rechnungsposition p in daten.Positionen)
            {
                Zelle(tabelle.Cell()).Text(p.Nr);

                Zelle(tabelle.Cell()).Column(beschreibung =>
                {
                    beschreibung.Item().Text(p.Name);

                    // Empty parts are filtered out before joining, so the separator appears only
                    // between identifiers that are present; a position with only a GTIN shows just
                    // the GTIN text.
                    string nummern = string.Join("  ·  ", new[]
                    {
                        p.Artikelnummer.Length > 0 ? Texte.R_ArtNr + " " + p.Artikelnummer : "",
                        p.Gtin.Length > 0 ? Texte.R_Gtin + " " + p.Gtin : "",
                    }.Where(t => t.Length > 0));
                    if (nummern.Length > 0)
                    {
                        beschreibung.Item().Text(nummern).FontSize(7.5f)
                            .FontColor(Colors.Grey.Darken1);
                    }

                    string bezogen = string.Join("  ·  ", new[]
                    {
                        Bezugstext(Texte.R_Bestellung, p.Bestellung),
                        Bezugstext(Texte.R_Lieferschein, p.Lieferschein),
                    }.Where(t => t.Length > 0));
                    if (bezogen.Length > 0)
                    {
                        beschreibung.Item().Text(bezogen).FontSize(7.5f)
                            .FontColor(Colors.Grey.Darken1);
                    }

                    // The list-price line appears only when there is a discount. Amounts keep at
                    // least two decimals, or more if the value has them: 1.2345 prints with four.
                    if (p.Preisnachlass != 0)
                    {
                        beschreibung.Item().Text(string.Format(
                                Texte.R_Listenpreis,
                                Betrag(p.Bruttopreis, Math.Max(2, Stellen(p.Bruttopreis))),
                                Betrag(p.Preisnachlass, Math.Max(2, Stellen(p.Preisnachlass)))))
                            .FontSize(7.5f)
                            .FontColor(Colors.Grey.Darken1);
                    }

                    // Line-level allowances and charges are listed under the description. The sign
                    // comes from the Zuschlag flag via Vorzeichen, not from the amount.
                    foreach (Zuabschlag z in p.Zuabschlaege)
                    {
                        beschreibung.Item()
                            .Text($"{Grundtext(z)}: {Vorzeichen(z)}{Betrag(z.Betrag)} {daten.Waehrung}")
                            .FontSize(7.5f).FontColor(Colors.Grey.Darken1);
                    }
                });

                Zelle(tabelle.Cell()).AlignRight()
                    .Text(Menge(p.Menge) + " " + Einheit(p.Einheit));
                // The unit price keeps its full precision (0.125 prints with three decimals),
                // while the line total below is rounded to two.
                Zelle(tabelle.Cell()).AlignRight()
                    .Text(Betrag(p.Preis, Math.Max(2, Stellen(p.Preis))));
                // The tax rate goes through Menge, so 19.00 prints as "19 %" and 7.5 as "7.5" in
                // the culture's notation.
                Zelle(tabelle.Cell()).AlignRight().Text(Menge(p.Steuersatz) + " %");
                Zelle(tabelle.Cell()).AlignRight().Text(Betrag(p.Betrag));
            }
        });
    }

    private static void Kopfzelle(IContainer zelle, string text, bool links = false)
    {
        // Only the position and item columns pass links = true; the others align right to match
        // their numeric cells.
        IContainer c = zelle.BorderBottom(1).BorderColor(Colors.Grey.Darken1)
            .PaddingBottom(3);
        (links ? c : c.AlignRight()).Text(text).Bold();
    }

    private static IContainer Zelle(IContainer zelle)
        => zelle.BorderBottom(0.5f).BorderColor(Linie).PaddingVertical(3);

    private static void Summen(IContainer container, Rechnungsdaten daten)
    {
        container.Table(tabelle =>
        {
            tabelle.ColumnsDefinition(c =>
            {
                c.RelativeColumn();
                c.ConstantColumn(30, Unit.Millimetre);
            });

            // Adds a label cell and an amount cell, which fill one row of the two-column table.
            // Bold is applied afterwards through the returned descriptors.
            void Zeile(string name, decimal betrag, bool fett = false)
            {
                TextBlockDescriptor n = tabelle.Cell().PaddingVertical(2).Text(name);
                TextBlockDescriptor b = tabelle.Cell().PaddingVertical(2).AlignRight()
                    .Text(Betrag(betrag) + " " + daten.Waehrung);
                if (fett)
                {
                    n.Bold();
                    b.Bold();
                }
            }

            Zeile(Texte.R_Positionssumme, daten.Positionssumme);

            foreach (Zuabschlag z in daten.Zuabschlaege)
            {
                // Allowances are negated so that the printed sign matches their effect on the
                // total: a 5.00 allowance shows as -5.00, a charge as 5.00.
                Zeile(
                    string.Format(Texte.R_ZuabschlagMitSatz, Grundtext(z), Menge(z.Steuersatz)),
                    z.Zuschlag ? z.Betrag : -z.Betrag);
            }

            // The tax base row is printed only when at least one document-level allowance or
            // charge exists.
            if (daten.Zuabschlaege.Count > 0)
            {
                Zeile(Texte.R_Steuerbasis, daten.Steuerbasis);
            }

            // One row per tax entry, with rate and base in the label and the tax amount in the
            // amount column.
            foreach (Steuerzeile s in daten.Steuern)
            {
                Zeile(
                    string.Format(Texte.R_Steuer, Menge(s.Satz), Betrag(s.Basis)),
                    s.Betrag);
            }

            Zeile(Texte.R_Gesamt, daten.Gesamtbetrag, fett: true);
            // With a total of 119.00 and a payable amount of 100.00, both bold rows appear; when
            // the two are equal, only the total is shown.
            if (daten.Zahlbetrag != daten.Gesamtbetrag)
            {
                Zeile(Texte.R_Zahlbetrag, daten.Zahlbetrag, fett: true);
            }
        });
    }

    private static void Zahlung(IContainer container, Rechnungsdaten daten)
    {
        container.Column(spalte =>
        {
            if (daten.Zahlungsbedingung.Length > 0)
            {
                spalte.Item().Text(daten.Zahlungsbedingung);
            }

            // Faellig is nullable; the pattern match both skips null and unwraps the date.
            if (daten.Faellig is { } faellig)
            {
                spalte.Item().Text(string.Format(Texte.R_Faellig, Datum(faellig)));
            }

            // The bank line appears only when an IBAN is present, and the BIC is added only if it
            // is also given.
            if (daten.Iban.Length > 0)
            {
                spalte.Item().PaddingTop(2)
                    .Text(daten.Bic.Length > 0
                        ? string.Format(Texte.R_BankMitBic, daten.Iban, daten.Bic)
                        : string.Format(Texte.R_Bank, daten.Iban));
            }
        });
    }

    // --- Fuß ------------------------------------------------------------

    private static void Fuss(IContainer fuss, Rechnungsdaten daten, bool muster)
    {
        fuss.BorderTop(0.5f).BorderColor(Linie)
            .PaddingTop(4)
            .Column(spalte =>
            {
                Partei v = daten.Verkaeufer;
                // Empty parts are dropped so that no doubled separators appear, for example for a
                // seller without a GLN.
                IEnumerable<string> teile = new[]
                {
                    v.Name, Anschriftzeile(v),
                    v.UstId.Length > 0 ? string.Format(Texte.R_UstId, v.UstId) : "",
                    v.Gln.Length > 0 ? string.Format(Texte.R_Gln, v.Gln) : "",
                }.Where(t => t.Length > 0);

                spalte.Item().AlignCenter()
                    .Text(string.Join("  ·  ", teile))
                    .FontSize(7.5f).FontColor(Colors.Grey.Darken1);

                // The conformance note includes the value ZugferdPdf.Konformitaetsstufe returns
                // for daten.Profil; sample pages show a fixed notice instead.
                spalte.Item().AlignCenter()
                    .Text(muster ? Texte.R_MusterHinweis
                        : string.Format(Texte.R_Hinweis, ZugferdPdf.Konformitaetsstufe(daten.Profil)))
                    .FontSize(7).FontColor(Colors.Grey.Darken1);

                // The current and total page numbers are filled in by QuestPDF during layout, so
                // the text reads like "Seite 2 / 3" across the document.
                spalte.Item().AlignCenter().Text(text =>
                {
                    text.DefaultTextStyle(stil =>
                        stil.FontSize(7.5f).FontColor(Colors.Grey.Darken1));
                    text.Span(Texte.R_Seite + " ");
                    text.CurrentPageNumber();
                    text.Span(" / ");
                    text.TotalPages();
                });
            });
    }

    // --- Hilfen ---------------------------------------------------------

    /// <summary>Textliche Wiedergabe eines Nachlasses oder Zuschlags.</summary>
    private static string Grundtext(Zuabschlag z)
    {
        // The reason code is looked up as resource key "Grund_" + code, and the raw code is used
        // when no resource exists. An empty code falls back to the generic charge or allowance
        // text, and a percentage is appended, e.g. that text plus " 3 %".
        string grund = z.Grund.Length == 0
            ? ""
            : Texte.ResourceManager.GetString("Grund_" + z.Grund, CultureInfo.CurrentUICulture)
              ?? z.Grund;
        if (grund.Length == 0)
        {
            grund = z.Zuschlag ? Texte.R_Zuschlag : Texte.R_Nachlass;
        }

        return z.Prozent is { } p ? grund + " " + Menge(p) + " %" : grund;
    }

    private static string Vorzeichen(Zuabschlag z) => z.Zuschlag ? "+" : "-";

    /// <summary>
    /// Trim keeps a missing Plz or Ort from leaving a stray space, and the Where drops the part
    /// entirely when both are empty.
    /// </summary>
    private static string Anschriftzeile(Partei p)
        => string.Join(", ", new[] { p.Strasse, (p.Plz + " " + p.Ort).Trim(), p.Land }
            .Where(t => t.Length > 0));

    /// <summary>
    /// "d" is the culture's short date pattern; null yields "" so callers such as Angabe skip the
    /// row.
    /// </summary>
    private static string Datum(DateOnly? datum)
        => datum?.ToString("d", Kultur) ?? "";

    /// <summary>Beleg mit Datum und Position, soweit angegeben.</summary>
    private static string Bezugstext(string was, Belegbezug bezug)
    {
        // Without a document number no reference text is produced at all, even if a date or
        // position is set.
        if (bezug.Nummer.Length == 0)
        {
            return "";
        }

        string text = bezug.Position.Length > 0
            ? string.Format(Texte.R_BelegPosition, was, bezug.Nummer, bezug.Position)
            : was + " " + bezug.Nummer;

        return bezug.Datum is { } datum
            ? string.Format(Texte.R_BelegVom, text, Datum(datum))
            : text;
    }

    /// <summary>
    /// The "N" format adds group separators and rounds to the given number of decimals: 1234.5 with
    /// two decimals gives "1,234.50" in English and "1.234,50" in German.
    /// </summary>
    private static string Betrag(decimal betrag, int stellen = 2)
        => betrag.ToString("N" + stellen, Kultur);

    /// <summary>
    /// Up to four decimals, with trailing zeros dropped: 2.50 gives "2.5" and 1000 gives "1,000" in
    /// English.
    /// </summary>
    private static string Menge(decimal menge)
        => menge.ToString("#,0.####", Kultur);

    /// <summary>Nachkommastellen einer Zahl – zur Wiedergabe der Stückpreise.</summary>
    private static int Stellen(decimal zahl)
    {
        // The invariant culture guarantees '.' as the separator. decimal keeps its scale, so
        // 12.3400 gives "12.3400", trimmed to "12.34", and 5 - 2 - 1 = 2; 5.000 trims to "5." and
        // yields 0.
        string text = zahl.ToString(CultureInfo.InvariantCulture);
        int punkt = text.IndexOf('.');
        return punkt < 0 ? 0 : text.TrimEnd('0').Length - punkt - 1;
    }

    /// <summary>UN/ECE-Mengeneinheitencode, soweit der Code geläufig ist.</summary>
    private static string Einheit(string code)
    {
        // Looks up resource key "Einheit_" + code and falls back to the raw code when the entry is
        // missing or empty.
        string? s = Texte.ResourceManager.GetString("Einheit_" + code, CultureInfo.CurrentUICulture);
        return string.IsNullOrEmpty(s) ? code : s;
    }
}
