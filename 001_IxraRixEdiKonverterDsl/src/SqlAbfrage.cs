using System.Text;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Eine Abfrage in ihre beiden Hälften: der Wortlaut für die Datenbank und die Platzhalter, die ihre Parameter füllen.</summary>
/// <param name="Befund">Was an der Abfrage nicht stimmt; oder nichts, wenn sie aufgeht.</param>
/// <param name="Text">Der Wortlaut, aber mit <c>@p0</c>... statt der Platzhalter.</param>
/// <param name="Platzhalter">In Reihenfolge, einer für jedes <c>@p</c> im Text.</param>
public sealed record SqlZerlegung(string? Befund, string Text, IReadOnlyList<string> Platzhalter);

/// <summary>Löst die Hälften einer SQL-Abfrage voneinander.</summary>
/// <remarks>
/// Was in Geschweiften steht, wird nicht zum Text, sondern zu <c>@p</c> und einem Parameter. Ein Name mit Punkt reicht eine
/// Ebene tiefer, <c>~~name</c> nennt eine Konstante. Erlaubt ist nur eine einzelne <c>SELECT</c>-Abfrage ohne verbotene Wörter.
/// </remarks>
public static class SqlAbfrage
{
    /// <summary>Welcher Name wie ein Bezeichner aus dem Lauf aussieht.</summary>
    private static readonly Regex Name = new Regex(@"^(?:~~[A-Za-z0-9_\-]+|[A-Za-z0-9_\-]+(?:\.[A-Za-z0-9_\-]+)?)$",
        RegexOptions.Compiled);

    /// <summary>Was eine Abfrage dieses Laufs nie braucht.</summary>
    /// <remarks>
    /// Eine Abfrage darf nur lesen; alles, was den Bestand anfasst, Serveraktionen anstößt oder nach draußen verbindet, wird
    /// abgewiesen.
    /// </remarks>
    public static readonly IReadOnlySet<string> VerboteneWoerter = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "INSERT", "UPDATE", "DELETE", "MERGE", "TRUNCATE", "INTO", "DROP", "ALTER", "CREATE", "WRITETEXT", "UPDATETEXT",
        "BULK", "EXEC", "EXECUTE", "DECLARE", "SET", "BEGIN", "COMMIT", "ROLLBACK", "SAVE", "WAITFOR", "GO", "USE", "GRANT",
        "REVOKE", "DENY", "SHUTDOWN", "KILL", "DBCC", "BACKUP", "RESTORE", "RECONFIGURE", "CHECKPOINT", "ENABLE", "DISABLE",
        "OPENROWSET", "OPENDATASOURCE", "OPENQUERY", "OPENXML"
    };

    /// <summary>
    /// One pass builds the text, the placeholders and the words outside strings and brackets. Only
    /// the first finding is kept, except that a query not starting with SELECT always ends with
    /// that finding.
    /// </summary>
    public static SqlZerlegung Zerlege(string sql)
    {
        StringBuilder text = new StringBuilder();
        List<string> platzhalter = new List<string>();
        List<string> woerter = new List<string>();
        StringBuilder wort = new StringBuilder();
        string? befund = null;

        void Melde(string meldung) { if (befund is null) { befund = meldung; } }
        void WortEnde()
        {
            if (wort.Length == 0) { return; }
            woerter.Add(wort.ToString());
            wort.Clear();
        }

        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];

            // Eine Zeichenkette ist ein Wert; darum wird ihr Inhalt nicht auf Wörter geprüft.
            if (c == '\'')
            {
                WortEnde();
                // A doubled quote stays inside the string: in 'O''Brien' the string ends only at
                // the last quote.
                int ende = Schliessend(sql, i, '\'');
                if (ende < 0)
                {
                    Melde(Texte.Sql_TextOffen);
                    // An unclosed string ends the scan; the rest is kept as text, and no more
                    // words are collected.
                    text.Append(sql, i, sql.Length - i);
                    break;
                }
                string inhalt = sql.Substring(i, ende - i + 1);
                if (Meldungstext.Platzhalter.IsMatch(inhalt))
                {
                    // Ein Platzhalter in einfachen Anführungszeichen würde nicht gebunden, sondern bliebe Text.
                    Melde(Texte.Sql_PlatzhalterImText);
                }
                text.Append(inhalt);
                i = ende + 1;
                continue;
            }

            // Ein Bezeichner in eckigen Klammern wird nicht auf Wörter geprüft.
            if (c == '[')
            {
                WortEnde();
                int ende = Schliessend(sql, i, ']');
                if (ende < 0)
                {
                    Melde(Texte.Sql_KlammerOffen);
                    text.Append(sql, i, sql.Length - i);
                    break;
                }
                text.Append(sql, i, ende - i + 1);
                i = ende + 1;
                continue;
            }

            if (c == '{')
            {
                WortEnde();
                // The name runs to the first `}`. If it is missing or invalid, only the `{` is
                // kept as text, and scanning goes on right after it, so the inner part is checked
                // as ordinary words.
                int ende = sql.IndexOf('}', i + 1);
                string name = ende < 0 ? "" : sql.Substring(i + 1, ende - i - 1).Trim();
                if (ende < 0 || !Name.IsMatch(name))
                {
                    Melde(string.Format(Texte.Sql_PlatzhalterForm, ende < 0 ? sql.Substring(i) : sql.Substring(i, ende + 1 - i)));
                    text.Append('{');
                    i++;
                    continue;
                }

                // Jeder Platzhalter wird ein eigener Parameter, auch wenn derselbe Name mehrfach vorkommt.
                text.Append("@p").Append(platzhalter.Count);
                platzhalter.Add(name);
                i = ende + 1;
                continue;
            }

            if (c == ';')
            {
                // These marks are only reported; the character is still copied, and the scan goes
                // on.
                Melde(Texte.Sql_Semikolon);
            }
            else if ((c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                || (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*'))
            {
                Melde(Texte.Sql_Kommentar);
            }
            else if (c == '@')
            {
                // Any `@` of its own is refused, so every `@` in the result is one of the
                // generated `@p` parameters.
                Melde(Texte.Sql_Variable);
            }
            else if (c == '}')
            {
                Melde(string.Format(Texte.Sql_PlatzhalterForm, "}"));
            }

            // `#`, `$` and `_` belong to a word, so "#tmp" counts as one word.
            if (char.IsLetterOrDigit(c) || c == '#' || c == '$' || c == '_')
            {
                wort.Append(c);
            }
            else
            {
                WortEnde();
            }
            text.Append(c);
            i++;
        }
        WortEnde();

        // Only the first word decides; an empty query also fails here.
        if (woerter.Count == 0 || !woerter[0].Equals("SELECT", StringComparison.OrdinalIgnoreCase))
        {
            befund = Texte.Sql_NurSelect;
        }
        else
        {
            // The first forbidden word in order of appearance is named, and only if no other
            // finding came before.
            string? wort1 = woerter.FirstOrDefault(VerboteneWoerter.Contains);
            if (wort1 is not null && befund is null)
            {
                befund = string.Format(Texte.Sql_VerbotenesWort, wort1.ToUpperInvariant());
            }
        }

        return new SqlZerlegung(befund, text.ToString(), platzhalter);
    }

    /// <summary>Die Stelle des schließenden Zeichens; ein verdoppeltes Zeichen steht für sich selbst (`''`).</summary>
    private static int Schliessend(string sql, int start, char zeichen)
    {
        // In "'a''b'" starting at 0, the doubled quote at 3 is skipped and 5 is returned; -1 means
        // no closing character.
        for (int i = start + 1; i < sql.Length; i++)
        {
            if (sql[i] != zeichen)
            {
                continue;
            }
            if (i + 1 < sql.Length && sql[i + 1] == zeichen)
            {
                i++;
                continue;
            }
            return i;
        }
        return -1;
    }
}
