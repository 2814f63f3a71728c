/*
 * Reads the lines of a template's TARGET section one at a time and builds a target definition
 * holding records, fields, fixed values, field-template instances, namespaces and the output
 * format. Interpret splits an optional "->" target path off each line, expands $-shortcuts
 * declared by PATH lines, and prefixes relative paths with the innermost open NODE path. Problems
 * go to the optional diagnostics collector and the line is skipped instead of aborting. Per call
 * it keeps the current record, the shortcut table, the node stack and a counter for FIX lines.
 * When every line has been read, the format that was set last decides whether the layout check or
 * the tree check runs.
 */
using System.Text.RegularExpressions;

using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Liest den TARGET-Abschnitt einer Schablone in eine Zieldefinition.
/// </summary>
public class TargetInterpreter
{
    /// <summary>
    /// Matches FORMAT = LAYOUT, with or without quotes around LAYOUT, followed by an optional
    /// quoted name that ends up in the "name" group.
    /// </summary>
    private static readonly Regex LayoutForm = new(@"^FORMAT\s*=\s*""?LAYOUT""?(?:\s+""(?<name>[^""]+)"")?\s*$",
        RegexOptions.IgnoreCase);

    /// <summary>
    /// PATH name = path: the name starts with a letter or underscore, and the path must be a single
    /// token with no whitespace.
    /// </summary>
    private static readonly Regex KurzwegForm = new(@"^PATH\s+(?<name>[A-Za-z_][A-Za-z0-9_\-]*)\s*=\s*(?<weg>\S+)\s*$",
        RegexOptions.IgnoreCase);

    /// <summary>
    /// Splits a path that starts with $name into the name and the remainder; because '.' is not a
    /// name character, "$kopf.nr" gives name "kopf" and rest ".nr".
    /// </summary>
    private static readonly Regex KurzwegAnfang = new(@"^\$(?<name>[A-Za-z_][A-Za-z0-9_\-]*)(?<rest>.*)$");

    private static readonly Regex FesteAttributeAmEnde = new(@"^(?<weg>.*?)(?<attribute>(?:\[\s*@[^\]=\s]+\s*=\s*""[^""]*""\s*\])+)$");

    /// <summary>
    /// Picks each single name/value pair out of the trailing attribute run that
    /// FesteAttributeAmEnde captured.
    /// </summary>
    private static readonly Regex FestesAttribut = new(@"\[\s*@(?<name>[^\]=\s]+)\s*=\s*""(?<wert>[^""]*)""\s*\]");

    /// <summary>
    /// Outside brackets the FIX path stops at whitespace, '=' or '[', while bracketed parts may
    /// hold anything except ']'; the value is the rest of the line after the first '=' outside
    /// brackets.
    /// </summary>
    private static readonly Regex FestForm = new(@"^FIX\s+(?<weg>(?:[^=\s\[]|\[[^\]]*\])+)\s*=\s*(?<wert>.+)$",
        RegexOptions.IgnoreCase);

    /// <summary>
    /// Without a prefix the match declares the default namespace, which is stored under the
    /// empty-string key.
    /// </summary>
    private static readonly Regex Namensraum =
        new(@"^NAMESPACE(?:\s+(?<praefix>[A-Za-z_][A-Za-z0-9_\-]*))?\s*=\s*""(?<uri>[^""]+)""\s*$",
            RegexOptions.IgnoreCase);

    /// <summary>
    /// The order of the checks below matters: a LAYOUT format line and SQL entries are caught
    /// first, FIX is handled on the whole line, and only then is the arrow split off for every
    /// other keyword.
    /// </summary>
    public TargetDefinition Interpret(DslSection section, GlobalSettings global, Diagnosen? diagnostics = null)
    {
        // Delimited output is the default until a FORMAT line changes it, and a later FORMAT line
        // overwrites an earlier one.
        TargetDefinition target = new() { Format = Datenformat.Getrennt };
        RecordDefinition? current = null;
        // Shortcut names are compared without regard to case and stay valid across records, unlike
        // the node stack, which is cleared at every RECORD line.
        Dictionary<string, string> kurzwege = new(StringComparer.OrdinalIgnoreCase);
        // Each entry is already joined with the node that encloses it, so Peek returns the
        // complete current prefix.
        Stack<string> knoten = [];
        // Increments on every FIX line, including invalid ones, so a rejected FIX line leaves a
        // gap in the FIX#n names.
        int nummer = 0;

        // Merker für die Baumschreibweise: das springt erst im Vorlagenziel ins Auge
        int baumschreibweise = 0;

        foreach (string zeile in section.Durchlaufe(diagnostics))
        {
            if (baumschreibweise == 0 && (Schluesselwort(zeile, "FIX") || Schluesselwort(zeile, "PATH")
                                          || Schluesselwort(zeile, "NODE")))
            {
                // Holds the line of the first FIX, PATH or NODE line; without diagnostics it is -1
                // so that it still counts as set.
                baumschreibweise = diagnostics?.Zeile ?? -1;
            }

            // A FORMAT line that names LAYOUT is caught here, before the generic FORMAT branch
            // further down.
            Match layout = LayoutForm.Match(zeile);
            if (layout.Success)
            {
                target.Format = Datenformat.Layout;
                // Later layout warnings are reported at this line; without diagnostics it stays 0.
                target.Formatzeile = diagnostics?.Zeile ?? 0;
                if (layout.Groups["name"].Success)
                {
                    // The template name is only reported and is not stored in the target.
                    diagnostics?.Add(string.Format(Texte.L_VorlageVerweis,
                        layout.Groups["name"].Value.Trim()));
                }

                continue;
            }

            // SQL-Einträge gehören in den Link-Abschnitt
            Match sql = LinkInterpreter.SqlEintrag.Match(zeile);
            // SQL entries are reported with their kind in upper case and otherwise ignored.
            if (sql.Success)
            {
                diagnostics?.Add(string.Format(Texte.T_SqlNachLink, sql.Groups["art"].Value.ToUpperInvariant()));
                continue;
            }

            // FIX runs before TrennePfeil, so a "->" in a FIX value stays part of that value.
            if (Schluesselwort(zeile, "FIX"))
            {
                FieldDefinition? fest = LiesFest(zeile, global, kurzwege, knoten, ++nummer, diagnostics);
                if (fest is not null)
                {
                    // A FIX line that comes before any RECORD line is dropped with a message.
                    if (current is null)
                        diagnostics?.Add(string.Format(Texte.T_OhneRecord, zeile));
                    else
                    {
                        // Fields lists only fields, while Parts keeps fields and template
                        // instances together in the order they were read.
                        current.Fields.Add(fest);
                        current.Parts.Add(fest);
                    }
                }

                continue;
            }

            (string inhalt, string weg) = TrennePfeil(zeile);
            // An arrow path can start with a shortcut; an unknown $name is reported and left as
            // written.
            weg = Kurzweg(weg, kurzwege, diagnostics);
            if (weg.Length > 0 && !Weg.SiehtAusWieWeg(weg))
            {
                // A rejected arrow path is cleared, and the line is then handled as if it had no
                // arrow.
                diagnostics?.Add(string.Format(Texte.T_PfeilKeinWeg, weg));
                weg = "";
            }

            if (weg.Length > 0)
                if (Schluesselwort(inhalt, "PATH") 
                    || Schluesselwort(inhalt, "NODE") 
                    || Schluesselwort(inhalt, "END-NODE"))
                {
                    // An arrow on PATH, NODE or END-NODE is reported, but the keyword is still
                    // processed with the arrow ignored.
                    diagnostics?.Add(string.Format(Texte.T_PfeilNichtErlaubt, zeile));
                }

            // PATH definiert nur einen Kurzweg
            if (Schluesselwort(inhalt, "PATH"))
            {
                // Gets the line without its arrow part.
                LiesKurzweg(inhalt, kurzwege, diagnostics);
                continue;
            }

            // NODE öffnet einen Element-Pfad, der bis zum END-NODE für die Record- und Feldpfade gilt
            if (Schluesselwort(inhalt, "NODE"))
            {
                // Schluesselwort has already made sure the line is at least four characters long,
                // so cutting off "NODE" cannot go out of range; the node path itself may use a
                // shortcut.
                string node = Kurzweg(inhalt[4..].Trim(), kurzwege, diagnostics);
                // A node must be a plain element path with no selection, attribute or #text step;
                // a relative node is joined onto the enclosing one before it is pushed.
                if (current is null)
                    diagnostics?.Add(string.Format(Texte.T_OhneRecord, inhalt));
                else if (!Weg.SiehtAusWieWeg(node) || node.Contains('[') || node.Contains('@') ||
                         node.Contains("#text"))
                    diagnostics?.Add(string.Format(Texte.T_KnotenKeinWeg, node));
                else
                    knoten.Push(ImKnoten(knoten, node));

                continue;
            }

            if (Schluesselwort(inhalt, "END-NODE"))
            {
                // An END-NODE with no open NODE is reported rather than thrown.
                if (!knoten.TryPop(out _))
                    diagnostics?.Add(Texte.T_EndNodeOhneNode);
                continue;
            }

            if (inhalt.StartsWith("RECORD.", StringComparison.OrdinalIgnoreCase))
            {
                // Nodes still open from the previous record are reported under that record's name
                // and closed before the new record starts.
                if (knoten.Count > 0)
                    diagnostics?.Add(string.Format(Texte.T_NodeOffen, current?.Name));
                knoten.Clear();
                try
                {
                    current = ParseRecord(inhalt);
                    // The record keeps the arrow path exactly as written; it is not joined with
                    // any node, because the stack has just been cleared.
                    current.Zielweg = weg;
                    target.Records.Add(current);
                }
                catch (DslSyntaxException ex)
                {
                    diagnostics?.Add("TARGET: " + ex.Message);
                    // After a bad RECORD line, current becomes a fresh record that is not added to
                    // the target, so the fields that follow attach to it and never reach the
                    // output.
                    current = new();
                }

                continue;
            }

            if (FieldSpecParser.IsFieldLine(inhalt))
            {
                FieldDefinition field;
                try
                {
                    // A field that cannot be parsed is reported and skipped, and the current
                    // record stays unchanged.
                    field = FieldSpecParser.Parse(inhalt, global);
                }
                catch (DslSyntaxException ex)
                {
                    diagnostics?.Add("TARGET: " + ex.Message);
                    continue;
                }

                if (current is null)
                    diagnostics?.Add(string.Format(Texte.T_FeldOhneRecord, inhalt));
                else
                {
                    // Pfade, die mit "/" beginnen, gelten ab der Wurzel
                    field.Zielweg = Feldweg(weg, knoten, field.FesteAttribute, diagnostics);

                    current.Fields.Add(field);
                    current.Parts.Add(field);
                }

                continue;
            }

            // Instanz eines Feld-Templates
            if (inhalt.StartsWith("~~", StringComparison.Ordinal))
            {
                FillDefinition? macro = ParseMacroInstance(inhalt, global, diagnostics);
                if (macro is not null)
                {
                    // Template instances go only into Parts, so the per-field checks never see
                    // them.
                    if (current is null)
                        diagnostics?.Add(string.Format(Texte.T_KonstanteOhneRecord, inhalt));
                    else
                        current.Parts.Add(macro);
                }

                continue;
            }

            if (inhalt.StartsWith("NAMESPACE", StringComparison.OrdinalIgnoreCase))
            {
                // Gets the whole line rather than the part before the arrow.
                LiesNamensraum(zeile, target, diagnostics);
                continue;
            }

            if (inhalt.StartsWith("FORMAT", StringComparison.OrdinalIgnoreCase) && inhalt.Contains('='))
            {
                // Strips the quotes and compares in upper case, so format = "json" selects JSON;
                // CSV, TEXT and EDIFACT all mean delimited output.
                string wert = inhalt[(inhalt.IndexOf('=') + 1)..].Trim().Trim('"').ToUpperInvariant();
                switch (wert)
                {
                    case "JSON":
                        target.Format = Datenformat.Json;
                        break;
                    case "XML":
                        target.Format = Datenformat.Xml;
                        break;
                    case "CSV":
                    case "TEXT":
                    case "EDIFACT":
                        target.Format = Datenformat.Getrennt;
                        break;
                    default:
                        // An unknown format value is reported and the previous format stays in
                        // place.
                        diagnostics?.Add(string.Format(Texte.T_Format, wert));
                        break;
                }
            }
            else
            {
                // Any line that no branch recognises lands here.
                diagnostics?.Add(string.Format(Texte.B_NichtErkannt, "TARGET", inhalt));
            }
        }

        // Nodes still open at the end of the section are reported under the last record's name.
        if (knoten.Count > 0)
            diagnostics?.Add(string.Format(Texte.T_NodeOffen, current?.Name));

        // Delimited, JSON and XML targets all go through the tree check, which treats delimited
        // output separately.
        if (target.Format == Datenformat.Layout)
            PruefeVorlagenziel(target, baumschreibweise, diagnostics);
        else
            PruefeBaumziel(target, diagnostics);
        return target;
    }

    /// <summary>
    /// Meldet Baumschreibweise, Namensräume, Pfeile und Konstanten, die ein Vorlagenziel nicht auswertet.
    /// </summary>
    private static void PruefeVorlagenziel(TargetDefinition target, int baumschreibweise, Diagnosen? diagnostics)
    {
        // The method only produces messages, so without a collector there is nothing to do.
        if (diagnostics is null)
            return;

        void Melde(int zeile, string text)
        {
            // Setting Zeile makes the message point at the stored line instead of the last line
            // read.
            diagnostics.Zeile = zeile;
            diagnostics.Add(text);
        }

        if (baumschreibweise != 0)
            Melde(baumschreibweise, Texte.T_LayoutBaumschreibweise);

        if (target.Namensraeume.Count > 0)
            Melde(target.Formatzeile, Texte.T_LayoutNamensraum);

        foreach (RecordDefinition record in target.Records)
        {
            if (record.Zielweg.Length > 0)
                Melde(target.Formatzeile, string.Format(Texte.T_LayoutPfeil, record.Name));

            foreach (FieldDefinition field in record.Fields.Where(f => f.Zielweg.Length > 0))
                Melde(target.Formatzeile, string.Format(Texte.T_LayoutPfeil, field.Name));

            foreach (FillDefinition macro in record.Parts.OfType<FillDefinition>())
                Melde(target.Formatzeile, string.Format(Texte.T_LayoutKonstante, macro.Macro, record.Name));
        }
    }

    /// <summary>
    /// The keyword has to be followed by whitespace or the end of the line: "NODE a" and "node"
    /// match, "NODEX" does not, and "END-NODE" never counts as NODE.
    /// </summary>
    private static bool Schluesselwort(string zeile, string wort)
    {
        return zeile.StartsWith(wort, StringComparison.OrdinalIgnoreCase)
               && (zeile.Length == wort.Length || char.IsWhiteSpace(zeile[wort.Length]));
    }

    /// <summary>
    /// The path may start with a shortcut defined earlier, and it must be absolute with no
    /// selection, attribute or #text; for a repeated name the first definition stays and the repeat
    /// is reported.
    /// </summary>
    private static void LiesKurzweg(string zeile, Dictionary<string, string> kurzwege, Diagnosen? diagnostics)
    {
        Match match = KurzwegForm.Match(zeile);
        if (!match.Success)
        {
            diagnostics?.Add(string.Format(Texte.T_PathUngueltig, zeile));
            return;
        }

        string name = match.Groups["name"].Value;
        string weg = Kurzweg(match.Groups["weg"].Value, kurzwege, diagnostics);
        if (!weg.StartsWith('/') || !Weg.SiehtAusWieWeg(weg) || weg.Contains('[') || weg.Contains('@') ||
            weg.Contains("#text"))
        {
            diagnostics?.Add(string.Format(Texte.T_PathUngueltig, zeile));
            return;
        }

        if (!kurzwege.TryAdd(name, weg))
            diagnostics?.Add(string.Format(Texte.T_PathDoppelt, name));
    }

    /// <summary>
    /// Expands only a leading $name: with kopf defined as /a.b, "$kopf.c" becomes "/a.b.c". Stored
    /// shortcuts are already expanded, so a single pass is enough.
    /// </summary>
    private static string Kurzweg(string weg, Dictionary<string, string> kurzwege, Diagnosen? diagnostics)
    {
        Match match = KurzwegAnfang.Match(weg);
        if (!match.Success)
            return weg;

        if (kurzwege.TryGetValue(match.Groups["name"].Value, out string? ziel))
            return ziel + match.Groups["rest"].Value;

        diagnostics?.Add(string.Format(Texte.T_PathUnbekannt, match.Groups["name"].Value));
        return weg;
    }

    /// <summary>
    /// Joins with '.': node "/a.b" and path "c" give "/a.b.c". Absolute and empty paths, and any
    /// path when no node is open, stay unchanged.
    /// </summary>
    private static string ImKnoten(Stack<string> knoten, string weg)
    {
        if (!weg.StartsWith('/') && weg.Length != 0 && knoten.Count != 0)
            return knoten.Peek() + "." + weg;
        return weg;
    }

    /// <summary>
    /// Adds the stripped attributes to the list passed in, which is the field's own list; the
    /// element check looks at the path before any node prefix is added.
    /// </summary>
    private static string Feldweg(string weg, Stack<string> knoten, List<(string, string)> attribute,
        Diagnosen? diagnostics)
    {
        Match match = FesteAttributeAmEnde.Match(weg);
        if (match.Success)
        {
            weg = match.Groups["weg"].Value;
            foreach (Match attribut in FestesAttribut.Matches(match.Groups["attribute"].Value))
                attribute.Add((attribut.Groups["name"].Value, attribut.Groups["wert"].Value));

            // Fixed attributes need an element to sit on, so a path that ends in #text or in an
            // @attribute step is reported.
            if (weg.EndsWith("#text", StringComparison.Ordinal) || weg.Split('.')[^1].StartsWith('@'))
                diagnostics?.Add(string.Format(Texte.T_FestesAttributAmElement, weg));
        }

        return ImKnoten(knoten, weg);
    }

    /// <summary>
    /// Liest <c>FIX weg = Wert</c>: einen festen Wert, den der Konverter nicht aus der Quelle liest.
    /// </summary>
    private static FieldDefinition? LiesFest(string zeile, GlobalSettings global, Dictionary<string, string> kurzwege,
        Stack<string> knoten, int nummer, Diagnosen? diagnostics)
    {
        Match match = FestForm.Match(zeile);
        // When the line does not match, the path stays empty so that no shortcut lookup runs.
        string weg = match.Success ? Kurzweg(match.Groups["weg"].Value, kurzwege, diagnostics) : "";
        if (!match.Success || !Weg.SiehtAusWieWeg(weg))
        {
            diagnostics?.Add(string.Format(Texte.T_FixUngueltig, zeile));
            return null;
        }

        string wert = DslValue.Decode(match.Groups["wert"].Value, global);
        // A fixed value becomes a type X field of length 0 whose default value is the decoded
        // text.
        FieldDefinition field = new() { Name = $"FIX#{nummer}", Type = "X", Length = 0, DefaultValue = wert };
        field.Zielweg = Feldweg(weg, knoten, field.FesteAttribute, diagnostics);
        return field;
    }

    /// <summary>
    /// Splits at the first "-&gt;": "RECORD.K -&gt; /a" gives ("RECORD.K", "/a"); a line without an
    /// arrow gives an empty path.
    /// </summary>
    private static (string, string) TrennePfeil(string zeile)
    {
        int pfeil = zeile.IndexOf("->", StringComparison.Ordinal);
        if (pfeil >= 0)
            return (zeile[..pfeil].TrimEnd(), zeile[(pfeil + 2)..].Trim());
        return (zeile, "");
    }

    private static void LiesNamensraum(string zeile, TargetDefinition target, Diagnosen? diagnostics)
    {
        Match match = Namensraum.Match(zeile.Trim());
        if (!match.Success)
        {
            diagnostics?.Add(string.Format(Texte.T_NamensraumUngueltig, zeile.Trim()));
            return;
        }

        string praefix = match.Groups["praefix"].Value;
        // The reserved prefixes xml and xmlns are refused, whatever their case.
        if (praefix.Equals("xml", StringComparison.OrdinalIgnoreCase) ||
            praefix.Equals("xmlns", StringComparison.OrdinalIgnoreCase))
        {
            diagnostics?.Add(string.Format(Texte.T_NamensraumReserviert, praefix));
            return;
        }

        // For a duplicate prefix, or a second default namespace, the first URI stays and the
        // repeat is reported.
        if (!target.Namensraeume.TryAdd(praefix, match.Groups["uri"].Value))
        {
            diagnostics?.Add(praefix.Length == 0
                ? Texte.T_NamensraumStandardDoppelt
                : string.Format(Texte.T_NamensraumDoppelt, praefix));
        }
    }

    /// <summary>
    /// Prüft die Zielwege eines Baumziels; Namensräume gibt es nur bei XML.
    /// </summary>
    private static void PruefeBaumziel(TargetDefinition target, Diagnosen? diagnostics)
    {
        if (target.Format != Datenformat.Xml && target.Namensraeume.Count > 0)
            diagnostics?.Add(Texte.T_NamensraumOhneXml);

        foreach (RecordDefinition record in target.Records)
        {
            // The step checks also run for delimited targets, and each fixed attribute is checked
            // as "@name" so that its prefix has to be declared too.
            PruefeSchritte(target, record.Zielweg, true, diagnostics);
            foreach (FieldDefinition field in record.Fields)
            {
                PruefeSchritte(target, field.Zielweg, false, diagnostics);
                foreach ((string name, _) in field.FesteAttribute)
                    PruefeSchritte(target, "@" + name, false, diagnostics);
            }
        }

        // Delimited output ignores arrows, so every record or field that has one is reported and
        // the JSON/XML rules are skipped.
        if (target.Format == Datenformat.Getrennt)
        {
            foreach (RecordDefinition record in target.Records.Where(r => r.Zielweg.Length > 0))
                diagnostics?.Add(string.Format(Texte.T_SatzPfeilOhneBaum, record.Name));

            foreach (FieldDefinition field in target.Records.SelectMany(r => r.Fields).Where(f => f.Zielweg.Length > 0))
                diagnostics?.Add(string.Format(Texte.T_FeldPfeilOhneBaum, field.Name));
            return;
        }

        // Only names the format in the messages below.
        string art = target.Format == Datenformat.Json ? "JSON" : "XML";
        // JSON and XML need an arrow on every record and field, and template instances are not
        // supported there.
        foreach (RecordDefinition record in target.Records)
        {
            if (record.Zielweg.Length == 0)
                diagnostics?.Add(string.Format(Texte.T_SatzBrauchtPfeil, record.Name, art));

            foreach (FieldDefinition field in record.Fields.Where(f => f.Zielweg.Length == 0))
                diagnostics?.Add(string.Format(Texte.T_FeldBrauchtPfeil, field.Name, art, field));

            foreach (FillDefinition macro in record.Parts.OfType<FillDefinition>())
                diagnostics?.Add(string.Format(Texte.T_KonstanteBaum, macro.Macro, record.Name, art));
        }
    }

    private static void PruefeSchritte(TargetDefinition target, string weg, bool istSatz, Diagnosen? diagnostics)
    {
        if (weg.Length == 0)
            return;

        // Leading slashes are dropped and the rest is split on '.', with each step trimmed.
        string[] schritte = weg.TrimStart('/').Split('.', StringSplitOptions.TrimEntries);
        for (int i = 0; i < schritte.Length; i++)
        {
            // #text is allowed only as the last step of a field path and never in a record path.
            if (schritte[i] == "#text" && (istSatz || i < schritte.Length - 1))
                diagnostics?.Add(string.Format(Texte.T_TextNurAmEnde, weg));

            // Only a record path may end in a list step, and only with a trailing "[]":
            // "/a.posten[]" passes, while "/a.posten[1]" or a field "a[]" is reported.
            bool liste = istSatz && i == schritte.Length - 1 && schritte[i].EndsWith("[]", StringComparison.Ordinal);
            if (schritte[i].Contains('[') && (!liste || schritte[i].IndexOf('[') != schritte[i].Length - 2))
                diagnostics?.Add(string.Format(Texte.T_AuswahlImZiel, weg));
        }

        if (target.Format != Datenformat.Xml)
            return;

        // In XML, the prefix before ':' in an element or attribute step must be declared, except
        // for the built-in xml prefix.
        foreach (string schritt in schritte)
        {
            string name = schritt.TrimStart('@');
            int doppelpunkt = name.IndexOf(':');
            if (doppelpunkt >= 0)
            {
                string praefix = name[..doppelpunkt];
                if (praefix != "xml" && !target.Namensraeume.ContainsKey(praefix))
                    diagnostics?.Add(string.Format(Texte.T_PraefixUnbekannt, praefix, weg));
            }
        }
    }

    private static RecordDefinition ParseRecord(string line)
    {
        // Needs exactly one dot: "RECORD.Kopf" gives the name "Kopf", "RECORD.a.b" throws, and
        // "RECORD." gives an empty name.
        string[] teile = line.Split('.', StringSplitOptions.TrimEntries);
        if (teile.Length != 2)
            throw new DslSyntaxException(string.Format(Texte.T_SatzUngueltig, line));
        return new RecordDefinition { Name = teile[1] };
    }

    private static FillDefinition? ParseMacroInstance(string line, GlobalSettings global, Diagnosen? diagnostics)
    {
        int gleich = line.IndexOf('=');
        // The name is everything before the first '=', trimmed, with the leading "~~" kept, and
        // that is the key used to look it up in Defines.
        string name = (gleich < 0 ? line : line[..gleich]).Trim();
        if (!global.Defines.TryGetValue(name, out DefineEntry? define))
        {
            diagnostics?.Add(string.Format(Texte.T_KeinTemplate, name));
            return null;
        }

        if (!define.IsFieldTemplate)
        {
            diagnostics?.Add(string.Format(Texte.T_KonstanteStattFeld, name));
            return null;
        }

        // Without '=' the define's own value is used; otherwise the text after '=' is decoded.
        // Type and lengths always come from the template.
        string wert = gleich < 0 ? define.Value : DslValue.Decode(line[(gleich + 1)..], global);
        return new FillDefinition
        {
            Macro = name,
            Value = wert,
            Type = define.Template.Type,
            Length = define.Template.Length,
            VariableLength = define.Template.VariableLength
        };
    }
}
