using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Das Kennwort der SQL-LINK-Tabelle, in der Oberfläche.
/// </summary>
public static class SqlKennwort
{
    /// <summary>
    /// Der Kennwort-Eintrag der Definition.
    /// </summary>
    private static readonly Regex Eintrag = new(
        "^(?<vor>[ \\t]*:[ \\t]*SQL-PASSWORD[ \\t]*=[ \\t]*\")(?<wert>[^\"\\r\\n]*)\"[ \\t]*\\r?$",
        RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

    /// <summary>
    /// Die Stellen, an denen der Klartext der Definition durch das verschlüsselte Kennwort ersetzt wird,
    /// von hinten nach vorn.
    /// </summary>
    public static IReadOnlyList<Textersetzung> Verschluesselungen(string definition) =>
        Eintrag.Matches(definition)
            .Select(treffer => treffer.Groups["wert"])
            .Where(wert => wert.Value.Length > 0 && !wert.Value.StartsWith("dpapi:", StringComparison.Ordinal))
            .Select(wert => new Textersetzung(wert.Index, wert.Length,
                Kennwortschutz.Verschluessele(wert.Value, Kennwortschutz.SqlZusatz)))
            .Where(ersetzung => ersetzung.Neu.StartsWith("dpapi:", StringComparison.Ordinal))
            .OrderByDescending(ersetzung => ersetzung.Stelle)
            .ToList();

    /// <summary>
    /// Die Definition, ihr Klartext-Kennwort jeweils durch das verschlüsselte ersetzt.
    /// </summary>
    public static string Verschluessele(string definition)
    {
        // Replacements come back from the last position to the first, so each Remove and Insert
        // leaves the offsets of the earlier ones valid. Empty values and values already starting
        // with "dpapi:" are skipped, so a second run changes nothing. A value whose encryption
        // lacks that prefix stays as plain text.
        foreach (var ersetzung in Verschluesselungen(definition))
            definition = definition.Remove(ersetzung.Stelle, ersetzung.Laenge).Insert(ersetzung.Stelle, ersetzung.Neu);
        return definition;
    }
}

/// <summary>
/// Die Ersetzung eines älteren Textes durch einen neuen.
/// </summary>
public sealed record Textersetzung(int Stelle, int Laenge, string Neu);
