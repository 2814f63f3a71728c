using System.Globalization;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Regeln für den Namen der Ausgabedatei: # steht für den Zähler (so viele Stellen, wie # stehen),
/// {DATUM} für das Datum (JJJJMMTT), {ZEIT} für die Uhrzeit (HHMMSS) des Laufbeginns und
/// {RECHNUNG} für die Rechnungsnummer der Ausgabe.
/// </summary>
public static class Ausgabename
{
    private static readonly Regex Zaehler = new("#+");
    private static readonly Regex Platzhalter = new(@"\{([^{}]*)\}");
    private static readonly string[] Bekannte = { "DATUM", "ZEIT", "RECHNUNG" };

    public static bool HatZaehler(string muster) => (muster ?? "").Contains('#');

    public static bool HatRechnungsnummer(string muster) =>
        Platzhalter.Matches(muster ?? "").Any(m => Name(m) == "RECHNUNG");

    /// <summary>Die Platzhalter in geschweiften Klammern, die keiner der bekannten sind.</summary>
    public static IReadOnlyList<string> UnbekanntePlatzhalter(string muster) =>
        Platzhalter.Matches(muster ?? "").Where(m => !Bekannte.Contains(Name(m)))
            .Select(m => m.Value).Distinct().ToList();

    /// <summary>Der Dateiname mit eingesetzten Platzhaltern.</summary>
    public static string Bilde(string muster, int zaehler, DateTime jetzt, string? rechnungsnummer = null)
    {
        var name = Zaehler.Replace(muster ?? "", m => zaehler.ToString(CultureInfo.InvariantCulture).PadLeft(m.Length, '0'));
        return Platzhalter.Replace(name, m => Name(m) switch
        {
            "DATUM" => jetzt.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
            "ZEIT" => jetzt.ToString("HHmmss", CultureInfo.InvariantCulture),
            "RECHNUNG" => Dateisicher(rechnungsnummer ?? ""),
            _ => m.Value,
        });
    }

    /// <summary>Ersetzt Zeichen, die in Dateinamen nicht stehen dürfen, durch _.</summary>
    public static string Dateisicher(string name) =>
        string.Concat((name ?? "").Select(c => Path.GetInvalidFileNameChars().Contains(c) || c is '\\' or '/' or ':' or '*' or '?' or '"' or '<' or '>' or '|' ? '_' : c));

    private static string Name(Match m) => m.Groups[1].Value.Trim().ToUpperInvariant();
}
