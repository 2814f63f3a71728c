using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Eine Bedingung, die außerhalb eines Laufs gegen vorgegebene Feldwerte getestet
/// werden kann.
/// </summary>
public sealed class Haltebedingung
{
    // Im deutschen Sprachraum ist das Komma das Dezimalzeichen.
    private const char Dezimalzeichen = ',';

    private readonly ConditionNode _bedingung;

    private Haltebedingung(string text, ConditionNode bedingung)
    {
        Text = text;
        _bedingung = bedingung;
    }

    /// <summary>Der Text, aus dem die Bedingung entstanden ist.</summary>
    public string Text { get; }

    /// <summary>
    /// Die von der Bedingung angesprochenen Felder. Aus ihnen sind die Testwerte
    /// vorzubelegen, ohne dass der Anwender die Feldnamen nachschlagen muss.
    /// </summary>
    public IReadOnlyList<string> Felder
    {
        get
        {
            // Both operands count unless the right side is literal text. Names are deduplicated
            // case-insensitively, and the first spelling is kept.
            var felder = new List<string>();
            // Nur ein Auftreten je Namen.
            felder.AddRange(_bedingung.Terms
                .SelectMany(t => t.RightIsText ? new[] { t.Left } : new[] { t.Left, t.Right })
                .Where(IstFeldname)
                .Distinct(StringComparer.OrdinalIgnoreCase));
            return felder;
        }
    }

    /// <summary>
    /// Liest die Bedingung und meldet das erste Hindernis in <paramref name="fehler"/>.
    /// </summary>
    public static Haltebedingung? Lies(string text, out string? fehler)
    {
        fehler = null;
        // The trimmed text is what Text later returns.
        text = text.Trim();
        if (text.Length == 0)
        {
            fehler = Texte.H_Leer;
            return null;
        }
        ConditionNode knoten = RunInterpreter.LiesBedingung(text);

        // Ein nicht verstandener Vergleich oder einer ohne linken Operanden wird
        // als Fehler gemeldet.
        ConditionTerm? unverstanden = knoten.Terms.FirstOrDefault(t => t.IsUnparsed || t.Left.Length == 0);
        if (unverstanden is not null)
        {
            fehler = string.Format(Texte.H_NichtVerstanden, unverstanden.Raw);
            return null;
        }
        return new Haltebedingung(text, knoten);
    }

    /// <summary>
    /// Wertet die Bedingung nach dem Muster des Laufs aus, nur dass der Wert jedes
    /// Feldes aus <paramref name="felder"/> kommt statt aus seinem Satz.
    /// </summary>
    public bool Trifft(IReadOnlyDictionary<string, string> felder)
    {
        // Terms combine strictly left to right with no precedence. "A OR B AND C" means "(A OR B)
        // AND C". Any connector other than OR acts as AND.
        bool ergebnis = Trifft(_bedingung.Terms[0], felder);
        foreach (ConditionTerm t in _bedingung.Terms.Skip(1))
        {
            bool naechster = Trifft(t, felder);
            ergebnis = t.Connector.Equals("OR", StringComparison.OrdinalIgnoreCase)
                ? ergebnis || naechster
                : ergebnis && naechster;
        }
        return ergebnis;
    }

    public override string ToString() => Text;

    // --------------------------------------------------------------------

    private static bool Trifft(ConditionTerm term, IReadOnlyDictionary<string, string> felder)
    {
        string links = Wert(term.Left, felder);

        // Vergleich mit EMPTY: ein Wert aus Leerzeichen gilt als leer.
        if (!term.RightIsText
            && string.Equals(term.Right, "EMPTY", StringComparison.OrdinalIgnoreCase)
            && (term.Operator == "=" || term.Operator == "<>"))
        {
            // Only spaces are trimmed, so a tab still counts as content.
            bool leer = links.Trim(' ').Length == 0;
            return term.Operator == "=" ? leer : !leer;
        }

        string rechts = term.RightIsText ? term.Right : Wert(term.Right, felder);

        switch (term.Operator)
        {
            case "=": return Gleich(links, rechts, term.RightIsText);
            case "<>": return !Gleich(links, rechts, term.RightIsText);
            // A side that is not a number counts as 0, so "abc" < "1" is true.
            case "<": return Zahl(links) < Zahl(rechts);
            case ">": return Zahl(links) > Zahl(rechts);
            case "<=": return Zahl(links) <= Zahl(rechts);
            case ">=": return Zahl(links) >= Zahl(rechts);
            default: return false;
        }
    }

    /// <summary>Der Wert eines Operanden für den Test: Text, Sonderwörter, Feld, Zahl.</summary>
    private static string Wert(string operand, IReadOnlyDictionary<string, string> felder)
    {
        if (operand.Equals("EMPTY", StringComparison.OrdinalIgnoreCase))
        {
            return "";
        }
        if (DslValue.IstText(operand))
        {
            // Drops the first and last character, the delimiters that mark the operand as text.
            return operand[1..^1];
        }
        // A name missing from the values stands for its own text, so a numeric operand like "5"
        // stays "5".
        return felder.TryGetValue(Schluessel(operand), out string? wert) ? wert ?? "" : operand;
    }

    /// <summary>
    /// Vergleich für = und &lt;&gt;: Zahlen werden dezimal verglichen, alles Übrige
    /// zeichengetreu.
    /// </summary>
    private static bool Gleich(string links, string rechts, bool rechtsIstText)
    {
        // Against literal text the comparison is always exact. Otherwise, if both sides read as
        // numbers, "1,0" equals "1".
        if (!rechtsIstText && Runtime.Zahl.Lies(links, Dezimalzeichen, out decimal l)
            && Runtime.Zahl.Lies(rechts, Dezimalzeichen, out decimal r))
        {
            return l == r;
        }
        return string.Equals(links, rechts, StringComparison.Ordinal);
    }

    /// <summary>Ist der Wert eine Zahl, sonst <c>0</c>.</summary>
    private static decimal Zahl(string text) => Runtime.Zahl.Lies(text, Dezimalzeichen, out decimal wert) ? wert : 0m;

    /// <summary>
    /// Ein Operand, der weder leer, EMPTY, Sonderwert, Text noch Zahl ist, gilt als Feldname.
    /// </summary>
    private static bool IstFeldname(string operand) =>
        operand.Length > 0
        && !operand.Equals("EMPTY", StringComparison.OrdinalIgnoreCase)
        && !operand.StartsWith("~~", StringComparison.Ordinal)
        && !DslValue.IstText(operand)
        && !Runtime.Zahl.Lies(operand, Dezimalzeichen, out _);

    /// <summary>Der Schlüssel, unter dem der Satz das Feld führt (Teil nach dem letzten Punkt).</summary>
    private static string Schluessel(string name)
    {
        int punkt = name.LastIndexOf('.');
        // "A.B.C" gives "C". A dot at the start or end keeps the whole name, e.g. ".x" stays ".x".
        return punkt > 0 && punkt < name.Length - 1 ? name[(punkt + 1)..] : name;
    }
}
