using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Das strenge Lesen eines Satzes nach einem Textmuster.
///
/// <para>
/// Gelesen wird nur ein Satz, der mit <c>vor</c> beginnt. Die Sterne darin stehen
/// für beliebige Zeichen. Genommen wird der Abschnitt, der darauf folgt, und hinter
/// ihm muss <c>nach</c> stehen.
/// </para>
///
/// <para>
/// Ein Satz, der nicht passt, ist unbrauchbar: Das Feld, das gesucht würde, kann an
/// einer anderen Stelle stehen oder fehlen und wäre dann ein anderes als das
/// gemeinte - still.
/// </para>
/// </summary>
public static class Muster
{
    /// <summary>
    /// Dasselbe Sprachstück wie im Übersetzer: <see cref="IxraRix.EdiKonverter.Dsl.Zuweisungsformen.Muster"/>.
    /// </summary>
    public static readonly Regex Aufruf = Zuweisungsformen.Muster;

    public static bool Lies(string satz, string vor, string nach, IReadOnlyList<string> trennzeichen,
                            char? freigabe, out string wert)
    {
        wert = "";

        // The separators are joined into one string, so "+", ":" and "'" give the key "+:'"; the
        // same separators in another order are a separate cache entry.
        var treffer = Ausdruck(vor, nach, string.Concat(trennzeichen), freigabe).Match(satz);
        if (!treffer.Success)
        {
            return false;
        }

        var roh = treffer.Groups["wert"].Value;
        // Each release character and the character after it become just that character. With '?'
        // as the release, "A?+B" becomes "A+B". Singleline lets a released line break count too.
        wert = freigabe is { } zeichen
            ? Regex.Replace(roh, Zeichen(zeichen) + "(.)", "$1", RegexOptions.Singleline)
            : roh;

        return true;
    }

    private static readonly ConcurrentDictionary<(string vor, string nach, string trennzeichen, char? freigabe), Regex>
        Ausdruecke = [];

    /// <summary>
    /// <c>wert</c> ist der erste Abschnitt, der <c>vor</c> folgt: kein Trennzeichen
    /// steht darin. Mit Freigabe darf ein freigegebenes Zeichen darin stehen - dann
    /// endet der Abschnitt nur an einem nicht freigegebenen Trennzeichen.
    /// </summary>
    private static Regex Ausdruck(string vor, string nach, string trennzeichen, char? freigabe)
    {
        return Ausdruecke.GetOrAdd((vor, nach, trennzeichen, freigabe), static schluessel =>
        {
            var klasse = string.Concat(schluessel.trennzeichen.Distinct().Select(Zeichen));
            // The value ends at the first separator that is not released, so nach must stand right
            // there. With no separators, the value may run to the end, backing off only as far as
            // nach needs.
            var wert = klasse.Length == 0 ? "(?<wert>.*)"
                     : schluessel.freigabe is { } zeichen
                       ? $"(?<wert>(?:{Zeichen(zeichen)}.|[^{klasse}{Zeichen(zeichen)}])*)"
                       : $"(?<wert>[^{klasse}]*)";

            // Anchored at the start of the record only; any text after nach is ignored.
            return new Regex("^" + Platzhalter(schluessel.vor, schluessel.freigabe) + wert +
                             Platzhalter(schluessel.nach, schluessel.freigabe), RegexOptions.Singleline);
        });
    }

    /// <summary>
    /// Nicht als Muster übernommen, sondern den Stellen nach zerlegt, die es nennt:
    /// was zwischen den Sternen steht, ist wörtlich zu lesen, die Sterne selbst sind
    /// der bewegliche Bereich.
    /// </summary>
    private static string Platzhalter(string muster, char? freigabe)
    {
        var bereich = freigabe is { } zeichen
                          ? $"(?:{Zeichen(zeichen)}.|[^{Zeichen(zeichen)}])*?"
                          : ".*?";

        // Literal parts are escaped and each star becomes a lazy gap. "NAD+*+" gives NAD\+, a gap,
        // then \+. There is no way to write a literal star.
        return string.Join(bereich, muster.Split('*').Select(Regex.Escape));
    }

    /// <summary>Im Muster als Schreibung angegeben, damit auch der Zeilenumbruch geht.</summary>
    private static string Zeichen(char c)
    {
        return $"\\u{(int)c:X4}";
    }
}
