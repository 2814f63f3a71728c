/*
 * Checks a converter definition's temporary tables and how the run statements use them, and
 * reports each problem by adding a Diagnose to definition.Diagnostics rather than returning or
 * throwing. Pruefe runs three passes in a fixed order. The first looks for field names that clash
 * with target fields, source fields or earlier tables. The second checks the tables named by
 * INSERT, SQL-LINK and WHILE NEXT in each section from Laufnamen.Teile, tracking which WHILE NEXT
 * loops enclose a statement. The third checks where CHANGE TARGET appears, how often, and the file
 * name it gives. The passes share only the diagnostics list.
 */
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Die Zwischentabellen einer Definition und ihre Verwendung in den
/// Anweisungen.
/// </summary>
internal static class Zwischentabellen
{
    /// <summary>
    /// Prueft die Tabellen und ihre Felder, die Tabellen, die <c>INSERT</c>,
    /// <c>SQL-LINK</c> und <c>WHILE NEXT</c> verlangen, und den Wechsel der
    /// Zieldatei.
    /// </summary>
    public static void Pruefe(KonverterDefinition definition)
    {
        PruefeTabellen(definition);
        PruefeAnweisungen(definition);
        PruefeZieldateiwechsel(definition);
    }

    private static void PruefeTabellen(KonverterDefinition definition)
    {
        Diagnosen diagnosen = definition.Diagnostics;
        // Maps each short field name, compared case-insensitively, to a text naming where it was
        // first defined. Target fields are added before source fields and TryAdd keeps the first
        // entry, so a name present in both is attributed to the target.
        Dictionary<string, string> feldQuelle = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (FieldDefinition feld in definition.Target.Records.SelectMany(s => s.Fields))
        {
            feldQuelle.TryAdd(Laufnamen.Kurz(feld.Name), Texte.Tab_FeldAusTarget);
        }
        foreach (FieldDefinition feld in definition.Source.Fields)
        {
            feldQuelle.TryAdd(Laufnamen.Kurz(feld.Name), Texte.Tab_FeldAusSource);
        }
        foreach (TempTableDefinition tabelle in definition.Source.TempTables)
        {
            // A table without fields is reported, but checking goes on with the other tables.
            if (tabelle.Fields.Count == 0)
            {
                diagnosen.Add(new Diagnose(tabelle.Zeile, string.Format(Texte.Tab_OhneFelder, tabelle.Name)));
            }
            foreach (FieldDefinition feld in tabelle.Fields)
            {
                string name = Laufnamen.Kurz(feld.Name);
                // On a clash the field is not recorded again, so a third use of a name still
                // points to the first owner. A name repeated within one table clashes with that
                // same table's entry.
                if (feldQuelle.TryGetValue(name, out string? frueher))
                {
                    diagnosen.Add(new Diagnose(tabelle.Zeile,
                        string.Format(Texte.Tab_FeldVergeben, name, tabelle.Name, frueher)));
                }
                else
                {
                    // Recorded only after the clash check, so later tables are compared against
                    // this table's fields.
                    feldQuelle[name] = string.Format(Texte.Tab_FeldDerTabelle, tabelle.Name);
                }
            }
        }
    }

    /// <summary>
    /// Die Tabellen der Anweisungen: jede muss bekannt sein und darf nicht
    /// innerhalb eines <c>WHILE NEXT</c> ueber dieselbe Tabelle verwendet werden.
    /// </summary>
    private static void PruefeAnweisungen(KonverterDefinition definition)
    {
        foreach ((string sektion, RunDefinition gestarteter) in Laufnamen.Teile(definition))
        {
            // The list of open tables starts empty for each section and holds the tables of the
            // enclosing WHILE NEXT loops.
            Durchlaufe(definition, sektion, gestarteter.Nodes, []);
        }
    }
    private static void Durchlaufe(KonverterDefinition definition, string sektion, IEnumerable<IRunNode> anweisungen,
        List<string> offen)
    {
        foreach (IRunNode anweisung in anweisungen)
        {
            switch (anweisung)
            {
                case InsertNode { } befuellt:
                    PruefeTabelle(definition, sektion, befuellt.Table, befuellt.Zeile, "INSERT");
                    // Filling a table while a WHILE NEXT over it is still running is reported,
                    // with the name compared case-insensitively.
                    if (offen.Contains(befuellt.Table, StringComparer.OrdinalIgnoreCase))
                    {
                        definition.Diagnostics.Add(new Diagnose(befuellt.Zeile,
                            string.Format(Texte.Tab_InsertInWhile, sektion, befuellt.Table)));
                    }
                    break;
                case SqlLinkNode { } verbunden:
                    PruefeTabelle(definition, sektion, verbunden.Table, verbunden.Zeile, "SQL-LINK");
                    if (offen.Contains(verbunden.Table, StringComparer.OrdinalIgnoreCase))
                    {
                        definition.Diagnostics.Add(new Diagnose(verbunden.Zeile,
                            string.Format(Texte.Tab_SqlLinkInWhile, sektion, verbunden.Table)));
                    }
                    break;
                case WhileNode { } geht:
                    // A WHILE without a table skips the lookup, but its body is still walked.
                    if (geht.Table.Length > 0)
                    {
                        PruefeTabelle(definition, sektion, geht.Table, geht.Zeile, "WHILE NEXT");
                        if (offen.Contains(geht.Table, StringComparer.OrdinalIgnoreCase))
                        {
                            definition.Diagnostics.Add(new Diagnose(geht.Zeile,
                                string.Format(Texte.Tab_WhileInWhile, sektion, geht.Table)));
                        }
                    }
                    // A new list is built for the body, so statements after the loop don't see its
                    // table. For example, WHILE NEXT A containing WHILE NEXT B gives the inner
                    // body [A, B].
                    Durchlaufe(definition, sektion, geht.Body, [.. offen, geht.Table]);
                    break;
                case IfNode { } bedingt:
                    // Both branches of an IF get the same open tables, and a FOR adds none; node
                    // kinds not listed here are not descended into.
                    Durchlaufe(definition, sektion, bedingt.TrueBranch, offen);
                    Durchlaufe(definition, sektion, bedingt.FalseBranch, offen);
                    break;
                case ForNode { } schleife:
                    Durchlaufe(definition, sektion, schleife.Body, offen);
                    break;
            }
        }
    }

    private static void PruefeTabelle(KonverterDefinition definition, string sektion, string name, int zeile,
        string befehl)
    {
        // A name that the source's TempTable lookup cannot resolve is reported together with the
        // command that used it.
        if (definition.Source.TempTable(name) is null)
        {
            definition.Diagnostics.Add(new Diagnose(zeile,
                string.Format(Texte.Tab_Fehlt, sektion, befehl, name)));
        }
    }

    /// <summary>
    /// Die Zieldatei wird mit <c>CHANGE TARGET</c> im <c>END</c>-Abschnitt
    /// umgeschaltet, und zwar nur dort, nur einmal und nicht in einer Schleife.
    /// </summary>
    private static void PruefeZieldateiwechsel(KonverterDefinition definition)
    {
        Diagnosen diagnosen = definition.Diagnostics;
        // Every CHANGE TARGET that Laufnamen.Alle yields for a section other than END is an error.
        foreach ((string sektion, RunDefinition gestarteter) in Laufnamen.Teile(definition)
                     .Where(t => t.Item1 != "END"))
        {
            foreach (ChangeTargetNode wechsel in Laufnamen.Alle(gestarteter.Nodes).OfType<ChangeTargetNode>())
            {
                diagnosen.Add(new Diagnose(wechsel.Zeile, string.Format(Texte.Tab_ChangeNurEnd, sektion)));
            }
        }
        List<ChangeTargetNode> imEnd =
            Laufnamen.Alle(definition.End.Nodes).OfType<ChangeTargetNode>().ToList();
        // The first CHANGE TARGET in END is accepted; each later one is reported.
        foreach (ChangeTargetNode wechsel in imEnd.Skip(1))
        {
            diagnosen.Add(new Diagnose(wechsel.Zeile, Texte.Tab_ChangeMehrfach));
        }
        // The walk starts outside any loop, so only statements nested in a WHILE or FOR are
        // yielded.
        foreach (ChangeTargetNode wechsel in InSchleife(definition.End.Nodes, false))
        {
            diagnosen.Add(new Diagnose(wechsel.Zeile, Texte.Tab_ChangeInSchleife));
        }
        foreach (ChangeTargetNode wechsel in imEnd)
        {
            // Only text literals can be checked for a file name; any other value is skipped.
            if (!DslValue.IstText(wechsel.Value))
            {
                continue;
            }

            string ziel = wechsel.Value;
            // Drops the first and last character, the delimiters of the text, so a name that is
            // blank once trimmed is reported as missing.
            string name = ziel.Substring(1, ziel.Length - 2);
            if (name.Trim().Length == 0)
            {
                diagnosen.Add(new Diagnose(wechsel.Zeile, Texte.Tab_ChangeOhneName));
            }
            // Each placeholder in the name that Ausgabename does not recognize gets its own
            // diagnostic.
            foreach (string platzhalter in Ausgabename.UnbekanntePlatzhalter(name))
            {
                diagnosen.Add(new Diagnose(wechsel.Zeile, string.Format(Texte.Tab_Platzhalter, platzhalter)));
            }
        }
    }

    /// <summary>
    /// Yields the CHANGE TARGET nodes that sit inside a loop. The flag turns true on entering a
    /// WHILE or FOR body and stays true below it, while IF passes it on unchanged to both branches.
    /// </summary>
    private static IEnumerable<ChangeTargetNode> InSchleife(IEnumerable<IRunNode> anweisungen, bool schleife)
    {
        foreach (IRunNode anweisung in anweisungen)
        {
            switch (anweisung)
            {
                case ChangeTargetNode { } wechsel:
                    if (schleife)
                    {
                        yield return wechsel;
                    }
                    break;
                case WhileNode { } geht:
                    foreach (ChangeTargetNode wechsel in InSchleife(geht.Body, true))
                    {
                        yield return wechsel;
                    }
                    break;
                case ForNode { } wiederholt:
                    foreach (ChangeTargetNode wechsel in InSchleife(wiederholt.Body, true))
                    {
                        yield return wechsel;
                    }
                    break;
                case IfNode { } bedingt:
                    foreach (ChangeTargetNode wechsel in InSchleife(bedingt.TrueBranch.Concat(bedingt.FalseBranch), schleife))
                    {
                        yield return wechsel;
                    }
                    break;
            }
        }
    }

}
