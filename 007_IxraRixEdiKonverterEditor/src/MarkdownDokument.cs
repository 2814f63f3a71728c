/*
 * Turns a Markdown string into a WPF FlowDocument, one line at a time. Baue keeps a few pieces of
 * state: the lines of the current paragraph, its indent, a list flag, a code-fence toggle and the
 * pending table rows. SchliesseAbsatz and SchliesseTabelle turn that state into blocks and clear
 * it. Tabelle and Zellen build tables, Absatz builds each paragraph, and Auszeichnungen splits
 * paragraph text into bold, code and link runs. Colours are resource references to theme brushes,
 * so they follow the light or dark theme.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxraRix.EdiKonverter.Editor;

/// Einfache Markdown-Darstellung ohne externe Bibliothek: Überschriften, Absätze,
/// Aufzählungen, Code, Links und Tabellen. Was hier nicht steht, bleibt als
/// Markdown-Text lesbar.
public static class MarkdownDokument
{
    /// <summary>
    /// Matches a trimmed row made only of pipes, dashes, colons and whitespace, such as
    /// "|---|:--:|", which is the header separator of a table.
    /// </summary>
    private static readonly Regex Trennzeile = new(@"^\|[\s\-:|]+\|$", RegexOptions.Compiled);

    // Fließtext folgt dem Designsystem-Hell/Dunkel wie die übrige Oberfläche.
    private const string Text = "TextFillColorPrimaryBrush";
    private const string Gedaempft = "TextFillColorSecondaryBrush";
    private const string Akzent = "AccentTextFillColorPrimaryBrush";
    private const string Linie = "ControlStrokeColorDefaultBrush";
    /// <summary>
    /// U+2028 marks a hard break inside collected paragraph text. It survives string.Join with
    /// spaces, and Absatz splits on it again to insert a LineBreak.
    /// </summary>
    private const string HarterUmbruch = "\u2028";

    public static FlowDocument Baue(string markdown)
    {
        var dokument = new FlowDocument
        {
            // Wpf.Ui-Schrift und -Größe greifen nicht auf Inline-Textelemente durch.
            FontFamily = new FontFamily("Segoe UI"),
            FontSize = 13,
            Background = Brushes.Transparent,
            PagePadding = new Thickness(24, 18, 24, 24),
            LineHeight = 19,
            TextAlignment = TextAlignment.Left,
            // Schmale Lesespalte, nicht über die volle Breite dehnen.
            MaxPageWidth = 1000,
            ColumnWidth = double.PositiveInfinity,
        };
        // A resource reference rather than a fixed brush, so the foreground changes when the theme
        // switches.
        dokument.SetResourceReference(FlowDocument.ForegroundProperty, Text);

        var absatz = new List<string>();
        double einzug = 0;
        var aufzaehlung = false;
        var code = false;
        var tabelle = new List<string>();

        void SchliesseTabelle()
        {
            if (tabelle.Count == 0) return;
            dokument.Blocks.Add(Tabelle(tabelle));
            tabelle.Clear();
        }

        // Joins the collected lines with spaces into one paragraph. List items get a bottom margin
        // of 6 instead of 10. Indent and list flag are reset so the next block starts unindented.
        void SchliesseAbsatz()
        {
            if (absatz.Count == 0) return;
            dokument.Blocks.Add(Absatz(string.Join(" ", absatz), 13, FontWeights.Normal, Text,
                new Thickness(einzug, 0, 0, aufzaehlung ? 6 : 10)));
            absatz.Clear();
            einzug = 0;
            aufzaehlung = false;
        }

        // Only CRLF is normalised, so a lone CR stays part of the line.
        foreach (var zeile in markdown.Replace("\r\n", "\n").Split('\n'))
        {
            // Any line that does not start with a pipe ends a pending table before it is handled.
            if (code || !zeile.TrimStart().StartsWith('|')) SchliesseTabelle();
            // The fence only toggles code mode, so any language tag after the backticks is
            // dropped. The open paragraph is closed first so it does not absorb code.
            if (zeile.TrimStart().StartsWith("```", StringComparison.Ordinal))
            {
                SchliesseAbsatz();
                code = !code;
                continue;
            }
            if (code)
            {
                // Each code line becomes its own paragraph, and blank lines give empty paragraphs.
                // With unveraendert set, leading spaces survive and only trailing ones are
                // removed.
                var block = Absatz(zeile.TrimEnd(), 11.5, FontWeights.Normal, Gedaempft,
                    new Thickness(16, 0, 0, 2), unveraendert: true);
                block.FontFamily = new FontFamily("Cascadia Mono, Consolas");
                dokument.Blocks.Add(block);
                continue;
            }
            // Zwei Leerzeichen am Zeilenende erzeugen in Markdown einen harten Umbruch
            // innerhalb des Absatzes.
            var harterUmbruch = zeile.EndsWith("  ", StringComparison.Ordinal) && zeile.Trim().Length > 0;
            // The hard-break test above uses the raw line, because TrimEnd here removes the two
            // trailing spaces.
            var text = zeile.TrimEnd();
            if (string.IsNullOrWhiteSpace(text))
            {
                SchliesseAbsatz();
                continue;
            }
            // A rule is drawn as a 1-pixel rectangle, because a FlowDocument has no line block of
            // its own.
            if (text.Trim() == "---")
            {
                SchliesseAbsatz();
                var linie = new System.Windows.Shapes.Rectangle
                {
                    Height = 1,
                    Margin = new Thickness(0, 6, 0, 14),
                };
                linie.SetResourceReference(System.Windows.Shapes.Shape.FillProperty, Linie);
                dokument.Blocks.Add(new BlockUIContainer(linie));
                continue;
            }
            // Headings are recognised only at column zero, since text is not trimmed at the start.
            if (text.StartsWith("### ", StringComparison.Ordinal))
            {
                SchliesseAbsatz();
                dokument.Blocks.Add(Absatz(text[4..], 14, FontWeights.SemiBold, Text, new Thickness(0, 12, 0, 6)));
            }
            else if (text.StartsWith("## ", StringComparison.Ordinal))
            {
                SchliesseAbsatz();
                dokument.Blocks.Add(Absatz(text[3..], 16, FontWeights.SemiBold, Akzent, new Thickness(0, 18, 0, 8)));
            }
            else if (text.StartsWith("# ", StringComparison.Ordinal))
            {
                SchliesseAbsatz();
                dokument.Blocks.Add(Absatz(text[2..], 21, FontWeights.Bold, Text, new Thickness(0, 0, 0, 10)));
            }
            else if (text.StartsWith(">", StringComparison.Ordinal))
            {
                SchliesseAbsatz();
                // TrimStart('>') removes every leading '>', so nested quotes show as one level.
                // Each quote line is its own paragraph and is not merged with the next.
                var block = Absatz(text.TrimStart('>').Trim(), 12, FontWeights.Normal, Gedaempft,
                    new Thickness(16, 0, 0, 4));
                block.FontStyle = FontStyles.Italic;
                dokument.Blocks.Add(block);
            }
            else if (text.TrimStart().StartsWith('|'))
            {
                // Tabellenzeilen sammeln; der Block wird geschrieben, sobald keine Tabellenzeile mehr folgt.
                SchliesseAbsatz();
                // Rows are stored trimmed so that the anchors of Trennzeile can match.
                tabelle.Add(text.Trim());
            }
            else if (Regex.IsMatch(text, @"^\s*[-*]\s+") || Regex.IsMatch(text, @"^\s*[a-z]\)\s+"))
            {
                SchliesseAbsatz();
                // Die Markdown-Einrückung geht in 2er-Schritten; pro Schritt ein weiterer Einzug.
                var stufe = (text.Length - text.TrimStart().Length) / 2;
                einzug = 16 + stufe * 18;
                aufzaehlung = true;
                absatz.Add(Regex.Replace(text.TrimStart(), @"^[-*]\s+", "• ")
                    + (harterUmbruch ? HarterUmbruch : ""));
            }
            else
            {
                // Ein neu beginnender, eingerückter Absatz bleibt eingerückt.
                if (absatz.Count == 0 && zeile.Length - zeile.TrimStart().Length >= 2)
                    einzug = 16 + ((zeile.Length - zeile.TrimStart().Length) / 2 - 1) * 18;
                // The indent is set only when a paragraph starts, e.g. 2 spaces give 16 and 4
                // spaces give 34. A later unmarked line is appended to the open paragraph or list
                // item and keeps its indent.
                absatz.Add(text.Trim() + (harterUmbruch ? HarterUmbruch : ""));
            }
        }
        SchliesseAbsatz();
        SchliesseTabelle();
        return dokument;
    }

    /// Tabelle: Zeilen vor der Trennzeile bilden den Kopf, Zellen brechen um,
    /// die Spaltenbreite folgt dem längsten Inhalt.
    private static Table Tabelle(List<string> zeilen)
    {
        // Without a separator row, FindIndex returns -1. Then no row counts as a header, and the
        // Where filter removes nothing.
        var trenner = zeilen.FindIndex(z => Trennzeile.IsMatch(z));
        var daten = zeilen.Select((z, i) => (zellen: Zellen(z), kopf: i < trenner))
            .Where((_, i) => i != trenner)
            .ToList();
        // Rows with fewer cells are filled up with empty cells below, so every row has the same
        // number of columns.
        var spalten = daten.Max(r => r.zellen.Length);

        var tabelle = new Table
        {
            Margin = new Thickness(0, 4, 0, 14),
            // Kein Abstand zwischen Zellen, die Innenabstände der Zellen bleiben.
            CellSpacing = 0,
        };
        for (var s = 0; s < spalten; s++)
        {
            var laenge = daten.Max(r => s < r.zellen.Length ? r.zellen[s].Length : 0);
            // The star width grows with the longest cell: 0 characters give 1*, 20 give 2*, and 60
            // or more give 4*. So no column gets more than four times the share of an empty one.
            tabelle.Columns.Add(new TableColumn { Width = new GridLength(1 + Math.Min(laenge, 60) / 20.0, GridUnitType.Star) });
        }
        var gruppe = new TableRowGroup();
        tabelle.RowGroups.Add(gruppe);
        foreach (var (zellen, kopf) in daten)
        {
            var zeile = new TableRow();
            for (var s = 0; s < spalten; s++)
            {
                var inhalt = s < zellen.Length ? zellen[s] : "";
                var absatz = Absatz(inhalt, 12.5, kopf ? FontWeights.SemiBold : FontWeights.Normal, Text, new Thickness(0));
                absatz.LineHeight = 17;
                // Header rows get a thicker bottom border, 1.5 instead of 1, to set them off from
                // the data.
                var zelle = new TableCell(absatz) { Padding = new Thickness(6, 4, 10, 4), BorderThickness = new Thickness(0, 0, 0, kopf ? 1.5 : 1) };
                zelle.SetResourceReference(TableCell.BorderBrushProperty, Linie);
                zeile.Cells.Add(zelle);
            }
            gruppe.Rows.Add(zeile);
        }
        return tabelle;
    }

    /// <summary>
    /// Strips one leading and one trailing pipe, then splits: "| a | b |" gives ["a", "b"].
    /// </summary>
    private static string[] Zellen(string zeile)
    {
        var text = zeile.Trim();
        if (text.StartsWith('|')) text = text[1..];
        if (text.EndsWith('|')) text = text[..^1];
        return text.Split('|').Select(z => z.Trim()).ToArray();
    }

    /// Absatz mit vereinfachter Auszeichnung: `code`, **fett**, Links, Zeilenumbrüche im Absatz.
    private static Paragraph Absatz(string inhalt, double groesse, FontWeight gewicht, string farbe,
        Thickness abstand, bool unveraendert = false)
    {
        var absatz = new Paragraph { FontSize = groesse, FontWeight = gewicht, Margin = abstand };
        absatz.SetResourceReference(System.Windows.Documents.TextElement.ForegroundProperty, farbe);
        // Each part after the first starts a new line within the same paragraph.
        var teile = inhalt.Split(HarterUmbruch);
        for (var i = 0; i < teile.Length; i++)
        {
            if (i > 0) absatz.Inlines.Add(new LineBreak());
            // Code lines skip Trim so their indentation stays, and other parts are trimmed around
            // the break.
            Auszeichnungen(absatz, unveraendert ? teile[i] : teile[i].Trim(), groesse);
        }
        return absatz;
    }

    private static void Auszeichnungen(Paragraph absatz, string inhalt, double groesse, bool fett = false)
    {
        // Because the pattern is a capturing group, Regex.Split keeps the matched tokens, so
        // markup pieces alternate with plain text. Bold cannot contain "*", code cannot contain a
        // backtick, and links must be "<http...>" in angle brackets.
        foreach (var teil in Regex.Split(inhalt, @"(\*\*[^*]+\*\*|`[^`]+`|<https?://[^>]+>)"))
        {
            // Two adjacent tokens, or a token at either end, leave empty strings between them.
            if (string.IsNullOrEmpty(teil)) continue;
            if (teil.StartsWith("**", StringComparison.Ordinal) && teil.EndsWith("**", StringComparison.Ordinal) && teil.Length > 4)
            {
                // The inner text cannot contain "**", so the recursion goes one level deep. It
                // passes fett so that plain and code runs inside bold become SemiBold.
                Auszeichnungen(absatz, teil[2..^2], groesse, true);
            }
            else if (teil.StartsWith('`') && teil.EndsWith('`') && teil.Length > 2)
            {
                var code = new Run(teil[1..^1]) { FontFamily = new FontFamily("Cascadia Mono, Consolas"), FontSize = groesse - 0.5 };
                if (fett) code.FontWeight = FontWeights.SemiBold;
                code.SetResourceReference(System.Windows.Documents.TextElement.ForegroundProperty, Akzent);
                absatz.Inlines.Add(code);
            }
            else if (teil.StartsWith("<http", StringComparison.Ordinal) && teil.EndsWith('>'))
            {
                var ziel = teil[1..^1];
                // The link text is the address itself, without the angle brackets.
                var link = new Hyperlink(new Run(ziel)) { NavigateUri = new Uri(ziel) };
                // A Hyperlink does not navigate by itself in this setting. The handler opens the
                // address through the shell, which starts the default browser, and marks the event
                // as handled.
                link.RequestNavigate += (_, e) =>
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri)
                        { UseShellExecute = true });
                    e.Handled = true;
                };
                absatz.Inlines.Add(link);
            }
            else
            {
                var lauf = new Run(teil);
                if (fett) lauf.FontWeight = FontWeights.SemiBold;
                absatz.Inlines.Add(lauf);
            }
        }
    }
}
