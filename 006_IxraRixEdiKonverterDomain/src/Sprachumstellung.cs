using System.Text;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Domain;

// Die Sprachumstellung: in der neuen Sprache heißen die Befehle anders als in der alten:
//
//   CONVERT X TO EMPTY  → REMOVE X     (Listennamen bleiben erhalten)
//   CONVERT             → TRANSLATE
//   JOIN                → CONCAT
//   CHECK_SUM           → CHECK_DIGIT
//   X.V / X.T / X.L / X.N → X.TRIM / X.TRIM-END / X.LEFT / X.IF-CHANGED
//   DEFINE ~~NAME wert  → CONST ~~NAME = wert bzw. TEMPLATE ~~NAME wert
//   COMMA / CHAR-SET.   → die mit Bindestrich: DECIMAL-MARK / CHAR-LIST.
//   GROUP-DELIMITER = ' → setzt FORMAT = EDIFACT davor (im SOURCE-Block, wenn dort noch
//                         kein FORMAT steht)
//   ALTERNATE.…         → entfällt
public static class Sprachumstellung
{
    /// <summary>
    /// Stellt eine alte Definition auf die neue Sprache um.
    /// </summary>
    public static string Stelle(string definition)
    {
        var sb = new StringBuilder(definition.Length);
        var sektion = "";
        // Splitting on '\n' leaves any '\r' on each line; it is peeled off into ende and put back
        // after rewriting, so CRLF and LF files keep their line endings.
        var zeilen = definition.Split('\n');
        for (var i = 0; i < zeilen.Length; i++)
        {
            var zeile = zeilen[i];
            var ende = zeile.EndsWith('\r') ? "\r" : "";
            var inhalt = ende.Length > 0 ? zeile[..^1] : zeile;
            // The last piece gets no separator, so a trailing newline stays exactly as it was (an
            // empty last piece), and a missing one is not added.
            var trenner = i < zeilen.Length - 1 ? "\n" : "";
            // Eine Zeile ::NAME-… leitet einen Abschnitt ein.
            var kopf = Sektion.Match(inhalt);
            // The header line itself starts with "::", which Anweisung rejects, so it is copied
            // unchanged. It only switches the section for the lines that follow.
            if (kopf.Success) sektion = kopf.Groups["name"].Value.ToUpperInvariant();
            var anweisung = Anweisung.Match(inhalt);
            if (!anweisung.Success)
            {
                // Lines without a single leading colon are not statements and are copied with
                // their original '\r'.
                sb.Append(zeile).Append(trenner);
                continue;
            }
            var vor = anweisung.Groups["vor"].Value;
            var rest = anweisung.Groups["rest"].Value;
            // ALTERNATE.-Anweisungen gibt es nicht mehr; sie fallen weg.
            if (Alternate.IsMatch(rest)) continue;
            // Ein Gruppentrenner im SOURCE-Block verlangt FORMAT = EDIFACT, sofern die Definition
            // dort noch kein FORMAT angibt.
            if (sektion == "SOURCE" && Gruppentrenner.IsMatch(rest) && !HatFormat(zeilen))
                sb.Append(vor).Append("FORMAT = EDIFACT").Append(ende).Append('\n');
            sb.Append(vor).Append(Umgestellt(rest)).Append(ende).Append(trenner);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Der Source-Block hat einen FORMAT-Parameter? Steht er irgendwo im Block, auch unter dem
    /// Group-Delimiter, spart man das Voranstellen.
    /// </summary>
    private static bool HatFormat(string[] zeilen)
    {
        var sektion = "";
        foreach (var z in zeilen)
        {
            var k = Sektion.Match(z);
            if (k.Success) sektion = k.Groups["name"].Value.ToUpperInvariant();
            else if (sektion == "SOURCE")
            {
                var a = Anweisung.Match(z);
                if (a.Success && Format.IsMatch(a.Groups["rest"].Value)) return true;
            }
        }
        return false;
    }

    private static string Umgestellt(string anweisung)
    {
        // DEFINE gibt es nicht mehr: ein Wert, der mit FIELD. beginnt, wird zu TEMPLATE,
        // jeder andere zu CONST.
        var def = Define.Match(anweisung);
        if (def.Success)
        {
            var name = def.Groups["name"].Value;
            var wert = def.Groups["wert"].Value.Trim();
            // Example: DEFINE ~~A FIELD.X.A5 becomes TEMPLATE ~~A FIELD.X.A5, and DEFINE ~~B 12
            // becomes CONST ~~B = 12. An empty value gives "CONST ~~B = ".
            anweisung = wert.StartsWith("FIELD.", StringComparison.OrdinalIgnoreCase)
                ? "TEMPLATE " + name + " " + wert
                : "CONST " + name + " = " + wert;
        }
        // This is anchored at the statement start and needs a following '='. Example: TARGET-COMMA
        // = , becomes TARGET-DECIMAL-MARK = ,.
        anweisung = Komma.Replace(anweisung, m => m.Groups["art"].Value + "DECIMAL-MARK");
        anweisung = Zeichensatz.Replace(anweisung, "CHAR-LIST.");
        // Die Ersetzung läuft nur außerhalb der Anführungszeichen.
        var teile = anweisung.Split('"');
        for (var t = 0; t < teile.Length; t += 2)
        {
            var s = teile[t];
            // CONVERT X TO EMPTY → REMOVE X.
            s = Entfernen.Replace(s, m => "REMOVE " + m.Groups["liste"].Value);
            // Jedes übrige CONVERT wird zu TRANSLATE; Namen wie EMAIL-CONVERT oder
            // CONVERT-MAIL bleiben unberührt.
            s = Umsetzen.Replace(s, "TRANSLATE");
            s = Verketten.Replace(s, "CONCAT");
            s = Pruefziffer.Replace(s, "CHECK_DIGIT");
            // The lookup is case-insensitive because the pattern can capture a lowercase v.
            // Example: FIELD.KUNDE.N7(2).L becomes FIELD.KUNDE.N7(2).LEFT.
            s = Attribut.Replace(s, m => m.Groups["feld"].Value + "." + Attribute[m.Groups["attribut"].Value]);
            teile[t] = s;
        }
        return string.Join('"', teile);
    }

    private const RegexOptions Optionen = RegexOptions.IgnoreCase | RegexOptions.Compiled;
    /// <summary>
    /// The (?!:) keeps section headers starting with "::" from counting as statements.
    /// </summary>
    private static readonly Regex Anweisung = new(@"^(?<vor>\s*:(?!:)\s*)(?<rest>.*)$", Optionen);
    private static readonly Regex Sektion = new(@"^\s*::(?<name>[A-Za-z]+)-", Optionen);
    private static readonly Regex Define = new(@"^DEFINE\s+(?<name>~~\S+)\s*(?<wert>.*)$", Optionen);
    private static readonly Regex Komma = new(@"^(?<art>SOURCE-|TARGET-)?COMMA(?=\s*=)", Optionen);
    private static readonly Regex Zeichensatz = new(@"^CHAR-SET\.", Optionen);
    private static readonly Regex Alternate = new(@"^ALTERNATE\.", Optionen);
    private static readonly Regex Gruppentrenner = new(@"^GROUP-DELIMITER(?=\s*=)", Optionen);
    private static readonly Regex Format = new(@"^FORMAT\s*=", Optionen);
    // Vor und nach dem Schlüsselwort darf kein Namenszeichen (\w oder -) stehen: sonst träfe
    // es auch EMAIL-CONVERT oder CONVERT-MAIL.
    private static readonly Regex Entfernen = new(@"(?<![\w-])CONVERT\s+(?<liste>[A-Za-z0-9_\-]+)\s+TO\s+EMPTY(?![\w-])", Optionen);
    private static readonly Regex Umsetzen = new(@"(?<![\w-])CONVERT(?![\w-])", Optionen);
    private static readonly Regex Verketten = new(@"(?<![\w-])JOIN(?![\w-])", Optionen);
    private static readonly Regex Pruefziffer = new(@"(?<![\w-])CHECK_SUM(?![\w-])", Optionen);
    private static readonly Regex Attribut = new(@"(?<feld>FIELD\.[A-Za-z0-9_\-]+\.(?:[A-Za-z]|-)\d+(?:\(\d+\))?)\.(?<attribut>[VTLN])(?![\w-])", Optionen);
    private static readonly Dictionary<string, string> Attribute = new(StringComparer.OrdinalIgnoreCase)
    {
        ["V"] = "TRIM", ["T"] = "TRIM-END", ["L"] = "LEFT", ["N"] = "IF-CHANGED",
    };
}
