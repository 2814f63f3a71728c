using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Die Probe gegen festgelegte Befunde – das Verfahren von <see cref="Probelauf"/>, vom Anwender
/// mit eigenen Eingaben.
/// </summary>
public static class Regressionspruefung
{
    // Platzhalter für eine Zeile, die auf einer Seite fehlt.
    private static string Fehlt => Texte.T_Fehlt;

    /// <summary>
    /// Splits after every apostrophe not preceded by '?'. The lookbehind keeps the apostrophe at
    /// the end of its segment.
    /// </summary>
    private static readonly Regex Segmentende = new("(?<=(?<!\\?)')", RegexOptions.Compiled);

    /// <summary>Einen neuen Test festlegen: die rohe Eingabe und ihren Befund für diese Definition.</summary>
    public static Regressionstest Lege(string konverterName, string name, string definition, string eingabe,
        Partner? partner, string? absenderGln, DateTime jetzt)
    {
        // Stichtag ohne Sekundenbruchteile.
        var stichtag = new DateTime(jetzt.Year, jetzt.Month, jetzt.Day, jetzt.Hour, jetzt.Minute, jetzt.Second, jetzt.Kind);
        var test = new Regressionstest
        {
            KonverterName = konverterName,
            Name = name,
            Eingabe = eingabe,
            PartnerGln = partner?.Gln ?? "",
            PartnerName = partner?.Firmenname ?? "",
            AbsenderGln = absenderGln?.Trim() ?? "",
            Stichtag = stichtag,
            Festgelegt = jetzt
        };
        // Runs with the truncated Stichtag stored in the test, the same value every later Pruefe
        // uses. Findings throw, so no test is created without an expected text.
        test.Erwartet = Wandle(test, definition)
                        ?? throw new InvalidOperationException(Texte.T_BefundeFestlegen);
        return test;
    }

    /// <summary>
    /// Wandelt die gespeicherte Eingabe erneut und vergleicht die Befunde – die Datei wird nie
    /// verbraucht, sie bleibt der Nachweis und die Grundlage der nächsten Probe.
    /// </summary>
    public static Testergebnis Pruefe(Regressionstest test, string definition)
    {
        // null means the probe has findings, and then nothing is compared.
        var aktuell = Wandle(test, definition);
        return aktuell is null
            ? new Testergebnis(test, Testausgang.Befunde, "", null, Texte.T_Befunde)
            : string.Equals(aktuell, test.Erwartet, StringComparison.Ordinal)
                ? new Testergebnis(test, Testausgang.Gleich, aktuell, null, null)
                : new Testergebnis(test, Testausgang.Abweichend, aktuell, ErsteAbweichung(test.Erwartet, aktuell), null);
    }

    /// <summary>
    /// Befund einer Probe als Text, wie ihn die Regressionstests vergleichen: Fehler, Warnungen,
    /// Ausgabe und gegebenenfalls die weitere Zieldatei; null, wenn die Probe Befunde hat.
    /// </summary>
    public static string? Ergebnistext(Probeergebnis ergebnis)
    {
        if (ergebnis.Befunde.Count > 0) return null;
        // A conversion error replaces the whole report.
        if (ergebnis.Fehler is { } fehler) return "Wandlungsfehler: " + fehler;
        // Fehler vor Warnungen, danach die Ausgabe.
        var bericht = new StringBuilder();
        foreach (var zeile in ergebnis.Anwenderfehler) bericht.Append("ERROR: ").Append(zeile).Append('\n');
        foreach (var zeile in ergebnis.Warnungen) bericht.Append("WARNING: ").Append(zeile).Append('\n');
        bericht.Append(ergebnis.Ausgabe);
        if (ergebnis.Zusatz is { } zusatz)
            bericht.Append("\n\n").Append(Texte.T_WeitereZieldatei).Append(" \"").Append(zusatz.Name).Append("\":\n")
                .Append(zusatz.Ausgabe);
        return bericht.ToString();
    }

    /// <summary>Die erste Zeile (Segment bei EDIFACT), in der Erwartung und Befund auseinandergehen.</summary>
    public static Abweichung ErsteAbweichung(string erwartet, string jetzt)
    {
        var (einheit, alt) = Einheiten(erwartet);
        var (_, neu) = Einheiten(jetzt);
        for (var i = 0; i < Math.Max(alt.Count, neu.Count); i++)
        {
            // A side that runs out of units shows the missing-line placeholder, so added or
            // dropped lines are reported too.
            var vorher = i < alt.Count ? alt[i] : Fehlt;
            var nachher = i < neu.Count ? neu[i] : Fehlt;
            if (!string.Equals(vorher, nachher, StringComparison.Ordinal))
                return new Abweichung(einheit, i + 1, vorher, nachher);
        }
        // If the texts differ yet every unit matches, only CRLF against LF can be left after
        // Einheiten. Nummer 0 makes ToString print just the unit text.
        return new Abweichung(Texte.T_Zeilenenden, 0, "", "");
    }

    private static string? Wandle(Regressionstest test, string definition) =>
        Ergebnistext(Probelauf.Fuehre(definition, test.Eingabe, test.Partner,
            test.AbsenderGln.Length == 0 ? null : test.AbsenderGln, test.Stichtag));

    /// <summary>
    /// Segment mode applies only when some line is over 200 characters and holds an apostrophe.
    /// Each side decides on its own, and the expected side's unit is the one reported.
    /// </summary>
    private static (string Einheit, List<string> Linien) Einheiten(string text) =>
        text.Replace("\r\n", "\n").Split('\n') is var zeilen && zeilen.Any(z => z.Length > 200 && z.Contains('\''))
            ? (Texte.T_Segment, [.. zeilen.SelectMany(z => Segmentende.Split(z)).Where(t => t.Length > 0)])
            : (Texte.T_Zeile, [.. zeilen]);
}

/// <summary>Wo Erwartung und Befund auseinandergehen – Segment (falls EDIFACT) und Zeile.</summary>
public sealed record Abweichung(string Einheit, int Nummer, string Erwartet, string Jetzt)
{
    public override string ToString() => Nummer == 0 ? Einheit
        : string.Format(Texte.T_Abweichung, Einheit, Nummer, Erwartet, Jetzt);
}

/// <summary>Ergebnis einer Regressionsprobe.</summary>
public sealed record Testergebnis(
    Regressionstest Test, Testausgang Ausgang, string Jetzt, Abweichung? Abweichung, string? Grund)
{
    public bool Bestanden => Ausgang == Testausgang.Gleich;
}
