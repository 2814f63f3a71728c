/*
 * Turns an XML output template into a tree of template elements and reports problems through the
 * diagnostics sink. Interpret drops every line before the first one starting with '<' and parses
 * the rest as XML with line info. It then hands the root to a reader that walks the elements
 * recursively. The reader separates control attributes in the layout namespace from ordinary ones
 * and splits text into literal parts and {field} placeholders, recording each field use with its
 * element. Only after the tree is built and every loop's record name is in Wiederholsaetze does
 * PruefeFelder check those uses against the target's records.
 */
using System.Xml;
using System.Xml.Linq;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Die Ausgabevorlage ist gewöhnliches XML, geschrieben wie HTML: Steuerung
/// unter <c>:layout</c>-Attributen und in gemischtem Inhalt, überall sonst
/// Fleisch. Dadurch liegen Platzhalter <i>innerhalb</i> von Werten
/// (<c>href="{href}"</c>) und <i>rechts von ihrem Element</i>
/// (<c>&lt;em&gt;{t}&lt;/em&gt;</c>) nah an der Steuerung, die sie füllt --
/// beides in einer flachen Zeilenliste nicht darstellbar.
///
/// Der Interpreter baut daraus einen Baum von Vorlagenelementen.
/// </summary>
public static class LayoutInterpreter
{
    /// <summary>
    /// Steuerungsnamensraum. Das Wurzelelement trägt ihn als Präfix-Erklärung;
    /// Attribute in diesem Namensraum steuern das Element, das sie trägt.
    /// </summary>
    private static readonly XNamespace Steuerung = "urn:ixrarix:edikonverter:layout";

    /// <summary>Die Zeilenliste als XML lesbar: ohne den Dateikopf.</summary>
    public static Ausgabevorlage? Interpret(
        DslSection? section, TargetDefinition target, GlobalSettings global, Diagnosen diagnostics)
    {
        // Leading lines are skipped until one starts with '<' after whitespace. Each kept line
        // keeps its source line number, so XML line n maps to zeilen[n-1].
        List<(string Text, int Zeile)> zeilen = (section?.Rohzeilen ?? [])
            .SkipWhile(z => !z.Text.TrimStart().StartsWith('<')).ToList();

        if (zeilen.Count == 0)
        {
            diagnostics.Zeile = section?.Rohzeilen.FirstOrDefault().Zeile ?? 0;
            diagnostics.Add(Texte.L_Leer);
            return null;
        }

        XDocument dokument;
        try
        {
            // Joining with "\n" keeps XML line n equal to the n-th kept line, which the local
            // Zeile mapping relies on. SetLineInfo is required because Element casts each node to
            // IXmlLineInfo.
            dokument = XDocument.Parse(
                string.Join("\n", zeilen.Select(z => z.Text)),
                LoadOptions.SetLineInfo);
        }
        catch (XmlException fehler)
        {
            diagnostics.Zeile = Zeile(fehler.LineNumber);
            diagnostics.Add(string.Format(Texte.L_KeinXml, fehler.Message));
            return null;
        }

        // The reader gets the line mapping so every element carries a source line; aeussere null
        // marks the root as having no enclosing loop.
        var leser = new Leser(target, global, diagnostics, Zeile);
        var wurzel = leser.Element(dokument.Root!, aeussere: null);

        // A loop on the root is reported, but the tree is still built and returned.
        if (wurzel.FuerJeden != null)
        {
            diagnostics.Zeile = wurzel.Zeile;
            diagnostics.Add(Texte.L_WurzelSchleife);
        }

        var vorlage = new Ausgabevorlage { Wurzel = wurzel };
        // All loop record names must be gathered before PruefeFelder, because its checks treat a
        // field's record differently depending on whether any loop repeats it.
        foreach (var schleife in vorlage.Schleifen())
            vorlage.Wiederholsaetze.Add(schleife.FuerJeden!);

        leser.PruefeFelder(vorlage);
        return vorlage;
        // Any XML line outside 1..zeilen.Count maps to the first kept line's number.
        int Zeile(int xmlZeile) => 0 < xmlZeile && xmlZeile <= zeilen.Count
            ? zeilen[xmlZeile - 1].Zeile : zeilen[0].Zeile;
    }

    /// <summary>
    /// Liest eine Vorlage, meldet Fehler der Steuerung am Fundort und sammelt
    /// die verwendeten Felder, die am Ende gegen die Sätze des Ziels geprüft
    /// werden.
    /// </summary>
    private sealed class Leser(
        TargetDefinition target, GlobalSettings global, Diagnosen diagnostics, Func<int, int> zeile)
    {
        /// <summary>Eine Verweisung unverrückt am Fundort melden.</summary>
        private void Melde(int zeile, string text)
        {
            diagnostics.Zeile = zeile;
            diagnostics.Add(text);
        }

        /// <summary>
        /// Ein XML-Element wird zu einem Vorlagenelement; seine Kinder erhalten
        /// die nächste sie umgebende Schleife.
        /// </summary>
        public Vorlagenelement Element(XElement xml, Vorlagenelement? aeussere)
        {
            // The element's line is its XML line translated to the source line.
            var element = new Vorlagenelement { Name = xml.Name, Zeile = zeile(((IXmlLineInfo)xml).LineNumber) };

            foreach (var attribut in xml.Attributes())
            {
                // Nur die Deklaration des Steuerungsnamensraums vergeht; jedes
                // andere Attribut bleibt, wo es steht.
                if (attribut.IsNamespaceDeclaration && attribut.Value == Steuerung.NamespaceName)
                    continue;

                // Control attributes only set properties and are not copied to the output. Other
                // attributes keep their name, and their value is parsed as template text, so
                // placeholders work inside values.
                if (attribut.Name.Namespace == Steuerung)
                    Steuere(element, attribut);
                else
                    element.Attribute.Add((attribut.Name, Text(attribut.Value, element)));
            }

            // Attributes are processed first, so FuerJeden is already known here. AeussereSchleife
            // is the nearest enclosing loop and never the element itself.
            element.AeussereSchleife = aeussere;
            // Children see this element as their loop if it has for-each, otherwise the inherited
            // one. In <ul for-each="A"><li>, li.AeussereSchleife is ul.
            var aus = element.FuerJeden != null ? element : aeussere;

            foreach (var knoten in xml.Nodes())
            {
                switch (knoten)
                {
                    case XElement kind:
                        element.Inhalt.Add(Element(kind, aus));
                        break;
                    case XText text:
                        // Text nodes, including pure whitespace, become template text. Their
                        // placeholders are attributed to this element, so its loop decides whether
                        // they can be reached.
                        element.Inhalt.Add(Text(text.Value, element));
                        break;
                    // Kommentare und Verarbeitungsanweisungen vergehen.
                }
            }
            return element;
        }

        private void Steuere(Vorlagenelement element, XAttribute attribut)
        {
            // The value is trimmed, but the attribute name is matched exactly, so "For-Each" lands
            // in the default case.
            string wert = attribut.Value.Trim();
            switch (attribut.Name.LocalName)
            {
                case "for-each":
                {
                    // An unknown record is reported, yet the raw value is still used as the loop
                    // name so later checks can continue. A known record is stored in its declared
                    // spelling.
                    if (target.Find(wert) == null)
                        Melde(element.Zeile, string.Format(Texte.L_SatzUnbekannt, wert));
                    element.FuerJeden = target.Find(wert)?.Name ?? wert;
                    break;
                }
                case "where":
                    element.Wo = Bedingung(wert, element);
                    break;
                case "if":
                    element.Wenn = Bedingung(wert, element);
                    break;
                case "distinct":
                {
                    // The field is stored in short form and recorded as used, so an unknown name
                    // is reported at the end.
                    element.Verschieden = Laufnamen.Kurz(wert);
                    Verwendet.Add((element, element.Verschieden));
                    break;
                }
                case "keep-empty":
                {
                    // Only lowercase "true" and "false" are accepted; any other value is reported
                    // and treated as false.
                    if (wert != "true" && wert != "false")
                        Melde(element.Zeile, string.Format(Texte.L_KeepEmpty, wert));
                    element.LeerBehalten = wert == "true";
                    break;
                }
                default:
                    Melde(element.Zeile, string.Format(Texte.L_AttributUnbekannt, attribut.Name.LocalName));
                    break;
            }
        }

        private ConditionNode? Bedingung(string text, Vorlagenelement element)
        {
            // Single quotes become double quotes, so string literals can sit inside a
            // double-quoted XML attribute.
            var bedingung = RunInterpreter.LiesBedingung(text.Replace('\'', '"'));
            // An empty or partly unparsed condition yields null, so the element gets no condition
            // and none of its fields are recorded.
            if (bedingung.Terms.Count == 0 || bedingung.Terms.Any(t => t.IsUnparsed))
            {
                Melde(element.Zeile, string.Format(Texte.L_BedingungUngueltig, text));
                return null;
            }
            // Jedes Glied, das weder leer, EMPTY noch eine Zahl ist, ist eine
            // Konstante oder ein Feld: Konstanten werden sofort geprüft, Felder
            // am Ende.
            foreach (var term in bedingung.Terms)
                foreach (var ausdruck in new[] { term.Left, term.RightIsText ? "" : term.Right })
                {
                    // A text literal on the right side is replaced by "" and skipped here. Numbers
                    // are parsed with the invariant culture and NumberStyles.Number, so "1,000.5"
                    // counts as a number.
                    if (ausdruck.Length == 0 || ausdruck.Equals("EMPTY", StringComparison.OrdinalIgnoreCase)
                        || decimal.TryParse(ausdruck, System.Globalization.NumberStyles.Number,
                            System.Globalization.CultureInfo.InvariantCulture, out _))
                        continue;
                    if (ausdruck.StartsWith("~~", StringComparison.Ordinal))
                        PruefeKonstante(ausdruck, element);
                    else
                        Verwendet.Add((element, Laufnamen.Kurz(ausdruck)));
                }
            return bedingung;
        }

        /// <summary>
        /// Meldet eine Konstante, die weder global gesetzt noch vorbelegt ist.
        /// </summary>
        private void PruefeKonstante(string name, Vorlagenelement element)
        {
            // A constant counts as known if it is set globally or predefined.
            if (!global.TryGetConstant(name, out _) && !Systemkonstanten.IstVorbelegt(name))
                Melde(element.Zeile, string.Format(Texte.L_KonstanteUnbekannt, name));
        }

        /// <summary>
        /// Splits text into literal parts (field null) and placeholder parts (empty text). For
        /// example, "a {{b}} {x} c" gives ("a {b} ", null), ("", x), (" c", null).
        /// </summary>
        private Vorlagentext Text(string text, Vorlagenelement element)
        {
            var vorlagentext = new Vorlagentext();
            var festerText = new System.Text.StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                // Verdoppelte geschweifte Klammer ist Klammer, nie Platzhalter.
                if ((c == '{' || c == '}') && i + 1 < text.Length && text[i + 1] == c)
                {
                    festerText.Append(c);
                    i++;
                    continue;
                }
                if (c != '{')
                {
                    festerText.Append(c);
                    continue;
                }
                // An unclosed brace is reported, the rest of the text is kept literally, and
                // scanning stops.
                var schluss = text.IndexOf('}', i + 1);
                if (schluss < 0)
                {
                    Melde(element.Zeile, string.Format(Texte.L_KlammerOffen, text.Trim()));
                    festerText.Append(text[i..]);
                    break;
                }
                var feld = text[(i + 1)..schluss].Trim();
                // Only letters, digits and "-._~" are allowed. An invalid placeholder such as "{a
                // b}" is reported and kept verbatim as literal text.
                if (feld.Length == 0 || feld.Any(c => !char.IsLetterOrDigit(c) && "-._~".IndexOf(c) < 0))
                {
                    Melde(element.Zeile, string.Format(Texte.L_PlatzhalterUngueltig, text[i..(schluss + 1)]));
                    festerText.Append(text[i..(schluss + 1)]);
                    i = schluss;
                    continue;
                }
                // Pending literal text is flushed first, so parts stay in source order.
                if (festerText.Length > 0)
                {
                    vorlagentext.Teile.Add((festerText.ToString(), null));
                    festerText.Clear();
                }
                // Constants are checked at once and stored unshortened; they never enter
                // Verwendet.
                if (feld.StartsWith("~~", StringComparison.Ordinal))
                {
                    PruefeKonstante(feld, element);
                    vorlagentext.Teile.Add(("", feld));
                }
                else
                {
                    vorlagentext.Teile.Add(("", Laufnamen.Kurz(feld)));
                    Verwendet.Add((element, Laufnamen.Kurz(feld)));
                }
                i = schluss;
            }
            if (festerText.Length > 0)
                vorlagentext.Teile.Add((festerText.ToString(), null));
            return vorlagentext;
        }

        /// <summary>
        /// Every field use with the element it belongs to. It may hold duplicates, which
        /// PruefeFelder removes.
        /// </summary>
        private readonly List<(Vorlagenelement Wo, string Feld)> Verwendet = [];

        public void PruefeFelder(Ausgabevorlage vorlage)
        {
            // Maps each field name, case-insensitively, to the first record in target.Records
            // declaring it. A name shared by several records resolves to that first record.
            var satzVon = target.Records
                .SelectMany(r => r.Fields.Select(f => (Feld: f.Name, Satz: r.Name)))
                .GroupBy(f => f.Feld, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().Satz, StringComparer.OrdinalIgnoreCase);

            // Eine where-Bedingung braucht eine äußere Schleife und vergleicht nur
            // Felder der eigenen oder der äußeren Schleife.
            foreach (var schleife in vorlage.Schleifen())
            {
                // A where on a loop without an enclosing loop is reported.
                if (schleife.Wo != null && schleife.AeussereSchleife == null)
                    Melde(schleife.Zeile, string.Format(Texte.L_WoOhneAussen, schleife.FuerJeden));

                // Only condition terms that name known fields are checked. A term whose record is
                // repeated but belongs neither to this loop nor to the immediate outer loop is
                // reported.
                if (schleife?.Wo is { } bedingung && schleife.AeussereSchleife is { } aussen)
                    foreach (var glied in bedingung.Terms.SelectMany(t =>
                        new[] { t.Left, t.RightIsText ? "" : t.Right }).Select(Laufnamen.Kurz)
                        .Where(satzVon.ContainsKey))
                        if (satzVon[glied] is var benannt && vorlage.Wiederholsaetze.Contains(benannt)
                            && !benannt.Equals(schleife.FuerJeden, StringComparison.OrdinalIgnoreCase)
                            && !benannt.Equals(aussen.FuerJeden, StringComparison.OrdinalIgnoreCase))
                            Melde(schleife.Zeile, string.Format(Texte.L_WoZuWeit,
                                glied, schleife.FuerJeden!, aussen.FuerJeden!));

                // distinct nennt ein Feld des wiederholten Satzes.
                if (schleife.Verschieden is { } feld && satzVon.TryGetValue(feld, out var satz)
                    && !satz.Equals(schleife.FuerJeden, StringComparison.OrdinalIgnoreCase))
                    Melde(schleife.Zeile, string.Format(Texte.L_DistinctFremd, feld, schleife.FuerJeden!));
            }

            // where und distinct wirken nur an einem Element mit for-each.
            foreach (var element in vorlage.Wurzel.UndNachfahren()
                .Where(e => e.FuerJeden == null && (e.Wo != null || e.Verschieden != null)))
                Melde(element.Zeile, Texte.L_OhneForEach);

            // Uses are deduplicated per element and case-insensitive field, so each pair is
            // reported at most once.
            foreach (var (wo, feld) in Verwendet.DistinctBy(v => (v.Wo, v.Feld.ToUpperInvariant())))
            {
                if (!satzVon.TryGetValue(feld, out var satz))
                {
                    // A name found in no record is reported, and the scope check is skipped.
                    Melde(wo.Zeile, string.Format(Texte.L_FeldUnbekannt, feld));
                    continue;
                }
                // Felder nicht wiederholter Sätze sind überall erreichbar, die
                // übrigen nur innerhalb einer Schleife über ihren Satz.
                if (!vorlage.Wiederholsaetze.Contains(satz))
                    continue;
                // Collects the loop records from the element itself (if it loops) outward along
                // AeussereSchleife. Using a field of B inside loop A nested in loop B gives [A, B]
                // and passes; inside loop A alone it is reported.
                var schleifen = new List<string>();
                for (var n = (wo.FuerJeden != null ? wo : wo.AeussereSchleife)!; n != null;
                    n = n.AeussereSchleife!)
                    schleifen.Add(n.FuerJeden!);
                // The record must be among the enclosing loops, compared case-insensitively.
                if (!schleifen.Contains(satz, StringComparer.OrdinalIgnoreCase))
                    Melde(wo.Zeile, string.Format(Texte.L_FeldAusserhalb, feld, satz));
            }
        }
    }
}
