using System.Globalization;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Die Formen eines Wertes, und der Platzhalter <c>VALUE</c> in ihnen.
/// </summary>
public static class Zuweisungsformen
{
    /// <summary>
    /// Der Wert als Aufruf, aus einer andern Folge:
    /// 
    /// <code>GET_VALUE(7)</code>
    /// <code>GET_VALUE(710, 805)</code>
    /// </summary>
    public static readonly Regex GetValue = new Regex(@"^GET_VALUE\s*\(\s*(?:(?<gruppe>\d+)\s*,\s*)?(?<no>\d+)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Der Wert als <c>CONCAT</c> mit seinen Teilen.
    /// </summary>
    public static readonly Regex Concat = new Regex(@"^CONCAT(?:\s+|(?=\())(?<teile>.+)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Das <c>CALCULATE</c> mit seinem Ausdruck.
    /// </summary>
    public static readonly Regex Calculate = new Regex(@"^CALCULATE(?:\s+|(?=\())(?<ausdruck>.+)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>Das <c>DATE</c> mit seinem Format.</summary>
    public static readonly Regex Datum = new Regex(@"^DATE\s*\(\s*(?<format>[A-Za-z]*)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Das <c>TIME</c> mit seinem Format.
    /// </summary>
    public static readonly Regex Zeit = new Regex(@"^TIME\s*\(\s*(?<format>[^)]*?)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>Die Pruefziffer zum Wert.</summary>
    public static readonly Regex Pruefziffer = new Regex(@"^CHECK_DIGIT\s*\(\s*(?<wert>[^)]+?)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>Die Laenge des Wertes.</summary>
    public static readonly Regex Laenge = new Regex(@"^LEN\s*\(\s*(?<wert>.+?)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>Das <c>SUBSTRING</c> mit Anfang und Laenge.</summary>
    public static readonly Regex Teilstueck = new Regex(
        @"^SUBSTRING\s*\(\s*(?<start>\d+)\s*,\s*(?<laenge>\d+)\s*,\s*(?<wert>.+?)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>Das <c>TRANSLATE</c>.</summary>
    public static readonly Regex Umsetzung = new Regex(
        @"^TRANSLATE\s+(?<quelle>[A-Za-z0-9_\-]+)\s+TO\s+(?<ziel>[A-Za-z0-9_\-]+)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>Das <c>REMOVE</c>.</summary>
    public static readonly Regex Entfernen = new Regex(@"^REMOVE\s+(?<quelle>[A-Za-z0-9_\-]+)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Der Platzhalter <c>VALUE</c> als Satzteil, vorne und hinten von
    /// anderen Zeichen als Buchstaben, Ziffern, <c>_</c> und <c>-</c> begrenzt.
    /// </summary>
    public static readonly Regex Muster = new Regex(@"^(?<muster>.*[^A-Za-z0-9_\-])VALUE(?<rest>[^A-Za-z0-9_\-].*)?$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Only membership matters, since any match accepts the expression. Muster needs at least one
    /// delimiter character before VALUE, so a bare VALUE is handled as a name instead.
    /// </summary>
    private static readonly Regex[] Feste =
    {
        GetValue, Concat, Calculate, Datum, Zeit, Pruefziffer, Laenge, Teilstueck, Umsetzung, Entfernen, Muster
    };
    /// <summary>
    /// A minus counts as arithmetic only with whitespace on both sides, because names may contain
    /// '-'. So "A-B" is a name and "A - B" is reported as a calculation.
    /// </summary>
    private static readonly Regex Rechenzeichen = new Regex(
        @"[A-Za-z0-9_)""]\s*[+*/]\s*\S|\S\s+-\s+\S", RegexOptions.Compiled);
    /// <summary>
    /// Ob sich die Ausdruecke der Zuweisungen verstehen lassen.
    /// 
    /// <para>Zuweisungen auf Zeilen, zu denen schon ein Befund vorliegt, werden
    /// uebergangen.</para>
    /// </summary>
    internal static void Pruefe(KonverterDefinition definition)
    {
        HashSet<string> bekannt = Laufnamen.Bekannte(definition);
        // This snapshot is taken once. Findings added below do not suppress later assignments on
        // the same line.
        HashSet<int> gezeigt = definition.Diagnostics.Select(d => d.Zeile).ToHashSet();
        // Path expressions are accepted only when the source is not EDIFACT, which alone has a
        // group delimiter.
        bool baum = definition.Source.GroupDelimiter.Length == 0;
        foreach ((string sektion, RunDefinition gestarteter) in Laufnamen.Teile(definition))
        {
            foreach (AssignmentNode zuweisung in Laufnamen.Alle(gestarteter.Nodes).OfType<AssignmentNode>())
            {
                if (gezeigt.Contains(zuweisung.Zeile))
                {
                    continue;
                }
                string ausdruck = zuweisung.Expression.Raw.Trim();
                string? befund = Befund(definition, bekannt, baum, ausdruck);
                if (befund is not null)
                {
                    definition.Diagnostics.Add(new Diagnose(zuweisung.Zeile,
                        string.Format(Texte.Z_Zuweisung, sektion, zuweisung.Target, zuweisung.Expression.Raw.Trim(), befund)));
                }
            }
        }
    }

    private static string? Befund(KonverterDefinition definition, HashSet<string> bekannt, bool baum,
        string ausdruck)
    {
        // Whitespace-only text is empty after trimming and is reported as a missing value.
        if (ausdruck.Length == 0)
        {
            return Texte.Z_WertFehlt;
        }

        // The accepted forms come first, so the checks below only explain why nothing matched. A
        // signed integer such as "-5" passes here. "&&" binds tighter than "||", so the path test
        // runs only when baum is set.
        if (DslValue.IstText(ausdruck) || DslValue.TryDecodeHex(ausdruck, out _)
            || ausdruck.Equals("EMPTY", StringComparison.OrdinalIgnoreCase)
            || long.TryParse(ausdruck, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
            || Datumsformat.Aufruf.IsMatch(ausdruck) || Feste.Any(form => form.IsMatch(ausdruck))
            || baum && Weg.SiehtAusWieWeg(ausdruck))
        {
            return null;
        }

        if (ausdruck.StartsWith("~~", StringComparison.Ordinal))
        {
            return definition.Global.TryGetConstant(ausdruck, out _) || Systemkonstanten.IstVorbelegt(ausdruck)
                ? null
                : Texte.Z_KonstanteFehlt;
        }

        if (IstName(ausdruck))
        {
            return bekannt.Contains(Laufnamen.Kurz(ausdruck)) ? null : Texte.Z_NameFehlt;
        }

        // Integers were accepted above, so this is reached only by numbers with a fraction or
        // group separators, such as "1.5" or "1,000".
        if (decimal.TryParse(ausdruck, NumberStyles.Number, CultureInfo.InvariantCulture, out _))
        {
            return string.Format(Texte.Z_Dezimalzahl, ausdruck);
        }

        if (Rechenzeichen.IsMatch(ausdruck))
        {
            return string.Format(Texte.Z_Rechnen, ausdruck);
        }

        return Texte.Z_FormUnbekannt;
    }
    /// <summary>
    /// Indexing the first character is safe because Befund returns earlier on an empty expression.
    /// A name must start with a letter or '_', and may contain '-', '.' and '_'.
    /// </summary>
    private static bool IstName(string ausdruck)
    {
        return (char.IsLetter(ausdruck[0]) || ausdruck[0] == '_')
               && ausdruck.All(c => char.IsLetterOrDigit(c) || c is '-' or '.' or '_');
    }
}
