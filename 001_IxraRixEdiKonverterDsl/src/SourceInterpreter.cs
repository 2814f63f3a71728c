using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Interpretiert den SOURCE-Abschnitt.</summary>
/// <remarks>
/// Das Datenformat ist mehrstufig. <c>FORMAT</c> sagt nur, wie die <b>Datei</b> aufgebaut ist – Zeilen oder Baum. Wie diese
/// <b>Sätze</b>, <b>Felder</b> und <b>Wiederholungen</b> abgegrenzt sind, legen die Trenner fest.
/// </remarks>
public class SourceInterpreter
{
    /// <summary>Die Form <c>TEMP-TABLE.name</c>; die Form <c>TEMP-TABLE.</c> ohne Name ist kein Treffer.</summary>
    private static readonly Regex TempTableZeile = new Regex(@"^TEMP-TABLE\.(?<name>[A-Za-z][A-Za-z0-9_\-]*)$", RegexOptions.IgnoreCase);

    /// <summary>
    /// Lines are read in order, and a later key overwrites an earlier one. The cross-checks run
    /// only after the last line, so where a setting appears in the section does not matter to them.
    /// With no diagnostics, every finding is dropped and the parts that were read are still
    /// returned.
    /// </summary>
    public SourceDefinition Interpret(DslSection section, GlobalSettings global, Diagnosen? diagnostics = null)
    {
        SourceDefinition source = new SourceDefinition();
        // CSV, TEXT and EDIFACT all become Datenformat.Getrennt, so this flag is the only place
        // EDIFACT is remembered for filling its delimiters afterwards.
        bool edifact = false;

        // The table that the following field lines belong to; null means the source itself.
        TempTableDefinition? tabelle = null;

        foreach (string zeile in section.Durchlaufe(diagnostics))
        {
            // Die Zuordnung hat eine eigene Form und wird erkannt, bevor die Parameterform `schl=wert` überhaupt zuständig ist.
            if (zeile.StartsWith("TEMP-TABLE", StringComparison.OrdinalIgnoreCase))
            {
                // A malformed or duplicate TEMP-TABLE line returns null, so the fields after it go
                // to the source's own fields.
                tabelle = TempTable(zeile, source, diagnostics);
                continue;
            }

            if (zeile.Equals("NO-RECORD-ID", StringComparison.OrdinalIgnoreCase))
            {
                source.NoRecordId = true;
                continue;
            }

            // `FIXED-LENGTH` schaltet um, wie ein Satz zerlegt wird: alle Felder liegen lückenlos hintereinander, jedes mit
            // seiner festen Breite.
            if (zeile.Equals("FIXED-LENGTH", StringComparison.OrdinalIgnoreCase))
            {
                source.FixedLength = true;
                continue;
            }

            // `RECORD.` nennt den Satz; folgende Felder gehören wieder zur Quelle selbst und zu keiner temporären Tabelle.
            if (zeile.StartsWith("RECORD.", StringComparison.OrdinalIgnoreCase))
            {
                source.RecordName = zeile.Substring("RECORD.".Length).Trim();
                tabelle = null;
                continue;
            }

            // This is checked before the `=` split, so a line accepted as a field is never read as
            // a parameter.
            if (FieldSpecParser.IsFieldLine(zeile))
            {
                // Ein Syntaxfehler wird gemeldet, statt den Durchlauf hier abzubrechen.
                try
                {
                    (tabelle?.Fields ?? source.Fields).Add(FieldSpecParser.Parse(zeile, global));
                }
                catch (DslSyntaxException ex)
                {
                    diagnostics?.Add($"SOURCE: {ex.Message}");
                }
                continue;
            }

            // Only the first `=` splits; "X=a=b" gives key "X" and value "a=b".
            int gleich = zeile.IndexOf('=');
            if (gleich < 0)
            {
                diagnostics?.Add(string.Format(Texte.B_NichtErkannt, "SOURCE", zeile));
                continue;
            }

            string schluessel = zeile.Substring(0, gleich).Trim();
            // The value itself is not trimmed here, so whatever Decode returns, including a space,
            // can become a delimiter. Keys that need a word trim it themselves.
            string wert = DslValue.Decode(zeile.Substring(gleich + 1), global);

            switch (schluessel.ToUpperInvariant())
            {
                case "FORMAT":
                    switch (wert.Trim().ToUpperInvariant())
                    {
                        case "JSON": source.Format = Datenformat.Json; break;
                        case "XML": source.Format = Datenformat.Xml; break;
                        case "CSV":
                        case "TEXT":
                        case "EDIFACT":
                            source.Format = Datenformat.Getrennt;
                            if (wert.Trim().ToUpperInvariant() == "EDIFACT") { edifact = true; }
                            break;
                        default:
                            diagnostics?.Add(string.Format(Texte.S_Format, wert.Trim()));
                            break;
                    }
                    break;

                case "RECORD-PATH":
                    source.RecordPath = wert.Trim();
                    break;

                case "SKIP-RECORDS":
                    // A negative or non-numeric count is reported and leaves the previous value in
                    // place.
                    if (int.TryParse(wert.Trim(), out int ueberspringen) && ueberspringen >= 0)
                    {
                        source.SkipRecords = ueberspringen;
                    }
                    else
                    {
                        diagnostics?.Add(string.Format(Texte.S_SkipRecords, wert.Trim()));
                    }
                    break;

                case "RECORD-DELIMITER":
                    source.RecordDelimiter = wert;
                    break;

                case "FIELD-DELIMITER":
                    source.FieldDelimiter = wert;
                    break;

                case "GROUP-DELIMITER":
                    source.GroupDelimiter = wert;
                    break;

                default:
                    // Unknown keys are kept under their original spelling; the same key again
                    // overwrites the earlier value.
                    source.Settings[schluessel] = wert;
                    break;
            }
        }

        // Edifact runs first so the next check sees the filled group delimiter; FIXED-LENGTH with
        // EDIFACT is then reported.
        Edifact(source, edifact, diagnostics);
        PruefeFesteSatzlaenge(source, diagnostics);
        PruefeBaumformat(source, diagnostics);
        return source;
    }

    private static TempTableDefinition? TempTable(string zeile, SourceDefinition source, Diagnosen? diagnostics)
    {
        Match treffer = TempTableZeile.Match(zeile);
        if (!treffer.Success)
        {
            diagnostics?.Add(string.Format(Texte.S_TempTableForm, zeile));
            return null;
        }
        string name = treffer.Groups["name"].Value;

        // A second table with the same name is refused, and its fields fall to the source.
        if (source.TempTable(name) is not null)
        {
            diagnostics?.Add(string.Format(Texte.S_TempTableDoppelt, name));
            return null;
        }

        // Without diagnostics the line number is 0.
        TempTableDefinition tabelle = new TempTableDefinition { Name = name, Zeile = diagnostics?.Zeile ?? 0 };
        source.TempTables.Add(tabelle);
        return tabelle;
    }

    /// <summary>Die Begrenzer, die EDIFACT strukturell braucht, ergänzen, was die Zeilen nicht mitgeliefert haben.</summary>
    private static void Edifact(SourceDefinition source, bool edifact, Diagnosen? diagnostics)
    {
        if (!edifact)
        {
            // Den Gruppenbegrenzer braucht nur EDIFACT; wer ihn in einem anderen Format setzt, bekommt eine Meldung.
            if (source.GroupDelimiter.Length > 0)
            {
                diagnostics?.Add(Texte.S_GroupDelimiter);
            }
            return;
        }
        // Only empty delimiters are filled; a delimiter written in the section stays.
        if (source.RecordDelimiter.Length == 0) { source.RecordDelimiter = "'"; }
        if (source.FieldDelimiter.Length == 0) { source.FieldDelimiter = ":"; }
        if (source.GroupDelimiter.Length == 0) { source.GroupDelimiter = "+"; }
    }

    /// <summary>Ein fester Satz trennt nichts und führt keine Gruppen.</summary>
    private static void PruefeFesteSatzlaenge(SourceDefinition source, Diagnosen? diagnostics)
    {
        if (!source.FixedLength) { return; }
        // A field delimiter together with a group delimiter is reported once, by the group check
        // below.
        if (source.FieldDelimiter.Length > 0 && source.GroupDelimiter.Length == 0)
        {
            diagnostics?.Add(Texte.S_FixedDelimiter);
        }
        if (source.GroupDelimiter.Length > 0)
        {
            diagnostics?.Add(Texte.S_FixedEdifact);
        }
        if (source.Fields.Count == 0)
        {
            diagnostics?.Add(Texte.S_FixedOhneFelder);
        }
        // Only the source's own fields are checked here; fields of temporary tables are not.
        foreach (FieldDefinition feld in source.Fields.Where(f => f.Length <= 0))
        {
            diagnostics?.Add(string.Format(Texte.S_FixedOhneGroesse, feld.Name));
        }
    }

    /// <summary>Baum und Zeilen sind verschiedene Arten, eine Datei aufzubauen, und die Schalter der anderen melden laut.</summary>
    private static void PruefeBaumformat(SourceDefinition source, Diagnosen? diagnostics)
    {
        if (source.Format == Datenformat.Getrennt)
        {
            if (source.RecordPath.Length > 0)
            {
                diagnostics?.Add(Texte.S_RecordPathNurBaum);
            }
            return;
        }
        // Every format that is not Getrennt or Json is named XML.
        string name = source.Format == Datenformat.Json ? "JSON" : "XML";
        if (source.FixedLength)
        {
            diagnostics?.Add(string.Format(Texte.S_FixedBaum, name));
        }
        // RECORD-DELIMITER is not in this list, so tree formats may set it without a finding.
        foreach ((string schluessel, string belegt) in new[]
        {
            ("FIELD-DELIMITER", source.FieldDelimiter),
            ("GROUP-DELIMITER", source.GroupDelimiter)
        }.Where(e => e.Item2.Length > 0))
        {
            diagnostics?.Add(string.Format(Texte.S_TrennerBaum, schluessel, name));
        }
        // An empty RECORD-PATH is not checked.
        if (source.RecordPath.Length > 0 && !Weg.SiehtAusWieWeg(source.RecordPath))
        {
            diagnostics?.Add(string.Format(Texte.S_RecordPathKeinWeg, source.RecordPath));
        }
    }
}
