/*
 * Reports broken SQL-LINK references: every SQL-LINK node in every run part of the definition is
 * checked for a configured connection and for placeholders naming something known, and each
 * finding becomes a diagnostic on that node's line. Placeholders come from SqlAbfrage.Zerlege;
 * other problems in the query are not examined here.
 */
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Die Prüfungen der SQL-Verweise: eine Verbindung muss angegeben sein, und jeder Platzhalter muss etwas Bekanntes nennen.</summary>
internal static class SqlVerweise
{
    /// <summary>Jeder SQL-Platzhalter muss einen bekannten Namen im Lauf oder eine Konstante nennen.</summary>
    public static void Pruefe(KonverterDefinition definition)
    {
        HashSet<string> bekannte = Laufnamen.Bekannte(definition);

        foreach ((string bereich, RunDefinition run) in Laufnamen.Teile(definition))
        {
            foreach (SqlLinkNode abfrage in Laufnamen.Alle(run.Nodes).OfType<SqlLinkNode>())
            {
                // The connection test sits inside the node loop, so a missing connection is
                // reported once per SQL-LINK node.
                if (definition.Link.SqlVerbindung.Length == 0)
                {
                    definition.Diagnostics.Add(new Domain.Diagnose(abfrage.Zeile, string.Format(Texte.Sql_OhneVerbindung, bereich, abfrage.Table)));
                }

                // Names are deduplicated ignoring case, so {a} and {A} give at most one
                // diagnostic, although Zerlege made two parameters.
                foreach (string platzhalter in SqlAbfrage.Zerlege(abfrage.Abfrage).Platzhalter.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    // Ein `~~name`-Platzhalter zieht eine Konstante.
                    bool konstante = platzhalter.StartsWith("~~", StringComparison.Ordinal);
                    // A constant passes if it is defined globally or preset by the system; any
                    // other name passes only if its short form is among the known run names.
                    if (konstante ? !definition.Global.TryGetConstant(platzhalter, out _) && !Systemkonstanten.IstVorbelegt(platzhalter)
                                  : !bekannte.Contains(Laufnamen.Kurz(platzhalter)))
                    {
                        definition.Diagnostics.Add(new Domain.Diagnose(abfrage.Zeile, string.Format(
                            konstante ? Texte.M_KonstanteFehlt : Texte.M_NameFehlt,
                            bereich, "SQL-LINK", platzhalter)));
                    }
                }
            }
        }
    }
}
