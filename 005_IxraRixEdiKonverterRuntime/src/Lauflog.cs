using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Das Protokoll im <c>Logordner</c>: pro Lauf eine Datei, die sagt, was gelaufen ist und
/// wie es ausging – dazu jede <c>IF</c>-Bedingung mit der Zahl ihrer wahren und falschen
/// Auswertungen. Dazu der Aufräumer, der den Ordner klein hält.
/// </summary>
public static class Lauflog
{
    public const string StandardOrdner = "temp";
    public const string Endung = ".LOG";

    /// Der Logordner; lässt <c>Logordner</c> ihn offen, liegt er im <c>Basisordner</c>.
    public static string Ordner(string logordner, string basisordner)
    {
        // The base is made absolute first so that a relative Logordner resolves against it, not
        // the current directory; an absolute Logordner is taken as it stands.
        var basis = Path.GetFullPath(basisordner);
        return string.IsNullOrWhiteSpace(logordner)
            ? Path.Combine(basis, StandardOrdner)
            : Path.GetFullPath(logordner.Trim(), basis);
    }

    /// <summary>
    /// Der Protokollname folgt der Ausgabedatei, wenn diese einen Zähler (<c>#</c>) benutzt.
    /// Sonst kommt ein Zeitstempel dazu, das Protokoll überschreibt das letzte nicht.
    /// </summary>
    public static string Pfad(Konfiguration konfiguration, string? ausgabe, string basisordner, DateTime jetzt)
    {
        var ordner = Ordner(konfiguration.Logordner, basisordner);

        // With a counter the output name already differs per run, so the log takes its stem and
        // only swaps the extension for .LOG.
        if (Ausgabename.HatZaehler(konfiguration.Ausgabedatei) && ausgabe is not null)
            return Path.Combine(ordner, Path.GetFileNameWithoutExtension(ausgabe) + Endung);

        // With a counter but no output written, the input name serves instead; wildcards are
        // stripped because the input may be a pattern.
        var stamm = Ausgabename.HatZaehler(konfiguration.Ausgabedatei)
            ? Path.GetFileNameWithoutExtension(konfiguration.Eingabedatei).Replace("*", "").Replace("?", "")
            : Path.GetFileNameWithoutExtension(ausgabe ?? Ausgabename.Bilde(konfiguration.Ausgabedatei, 0, jetzt, ""));
        // Stripping can leave nothing, e.g. for an input of "*.txt"; then a fixed stem is used.
        if (stamm.Length == 0) stamm = "LAUF";

        // Invariant culture keeps the stamp sortable by name. It resolves only to seconds, so two
        // runs in the same second get the same name.
        var zeitstempel = jetzt.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
        var pfad = Path.Combine(ordner, $"{stamm}_{zeitstempel}{Endung}");
        // A taken name gets a suffix counting up from 2: stem_stamp.LOG, then stem_stamp_2.LOG,
        // stem_stamp_3.LOG.
        for (var wiederholung = 2; File.Exists(pfad); wiederholung++)
            pfad = Path.Combine(ordner, $"{stamm}_{zeitstempel}_{wiederholung}{Endung}");
        return pfad;
    }

    /// Inhalt des Protokolls: die Angaben zum Lauf, dann eine Zeile pro Warnung, pro Fehler
    /// und pro <c>IF</c>-Bedingung mit ihren Auswertungen.
    public static string Text(Laufprotokoll protokoll, IReadOnlyList<string> warnungen,
                              IReadOnlyList<string> fehler, IReadOnlyList<IfAuswertung> ifs)
    {
        var text = new StringBuilder();
        text.AppendLine(Texte.Log_Titel);
        text.AppendLine(new string('=', 72));
        Angabe(text, Texte.Log_Beginn, protokoll.Beginn.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        // Always three decimals with a point, e.g. 1.5 seconds gives "1.500 s".
        Angabe(text, Texte.Log_Dauer, protokoll.Dauer.TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " s");
        Angabe(text, Texte.Log_Herkunft, Rueckgabewerte.HerkunftText(protokoll.Herkunft));
        Angabe(text, Texte.Log_Konfiguration, $"#{protokoll.KonfigurationId}");
        Angabe(text, Texte.Log_Partner, protokoll.Partner);
        Angabe(text, Texte.Log_Konverter, protokoll.Konverter);
        Angabe(text, Texte.Log_Eingabedatei, protokoll.Eingabedatei);
        Angabe(text, Texte.Log_Ausgabedatei,
            protokoll.Ausgabedatei.Length > 0 ? protokoll.Ausgabedatei : Texte.Log_NichtGeschrieben);
        if (protokoll.Archivdatei.Length > 0)
            Angabe(text, Texte.Log_Archivdatei, protokoll.Archivdatei);
        Angabe(text, Texte.Log_Saetze, string.Format(Texte.Log_SaetzeWert, protokoll.Quellsaetze, protokoll.Zielsaetze));
        Angabe(text, Texte.Log_Rueckgabewert,
            $"{protokoll.Rueckgabewert} – {Rueckgabewerte.Text((Rueckgabewert)protokoll.Rueckgabewert)}");

        Abschnitt(text, Texte.Log_Meldung);
        text.AppendLine(protokoll.Meldung);

        // The header shows the count even when zero; the list then prints a single "none" line.
        Abschnitt(text, $"WARNING ({warnungen.Count})");
        Liste(text, warnungen);

        Abschnitt(text, $"ERROR ({fehler.Count})");
        Liste(text, fehler);

        Abschnitt(text, string.Format(Texte.Log_IfStatistik, ifs.Count));
        if (ifs.Count == 0)
            text.AppendLine("  " + Texte.Log_Keine);
        else
        {
            // Widths match the data rows below: section left-aligned in 7, line in 5, true and
            // false right-aligned in 7.
            text.AppendLine($"  {Texte.Log_Sektion,-7} {Texte.Log_Zeile,5} {Texte.Log_Wahr,7} {Texte.Log_Falsch,7}  {Texte.Log_Bedingung}");
            foreach (var auswertung in ifs)
                text.AppendLine($"  {auswertung.Sektion,-7} {auswertung.Zeile,5} {auswertung.Wahr,7} {auswertung.Falsch,7}  IF {auswertung.Bedingung}");
        }

        return text.ToString();
    }

    public static void Schreibe(string pfad, string text)
    {
        // The log folder may not exist on the first run.
        Directory.CreateDirectory(Path.GetDirectoryName(pfad)!);
        // UTF8Encoding(true) writes a byte order mark at the start of the file.
        File.WriteAllText(pfad, text, new UTF8Encoding(true));
    }

    /// <summary>
    /// Entfernt Protokolle, die älter sind als <paramref name="tage"/> Tage. Gelöscht wird
    /// nur im Basisordner – liegt der Ordner außerhalb, bleiben die Kandidaten stehen und
    /// werden gemeldet. <paramref name="tage"/> von 0 schaltet den Aufräumer ab.
    /// </summary>
    public static Aufraeumergebnis RaeumeAuf(string ordner, int tage, DateTime jetzt, string basisordner)
    {
        // Negative days disable cleanup just like zero; a missing folder yields an empty result
        // instead of an exception.
        if (tage <= 0 || !Directory.Exists(ordner))
            return new Aufraeumergebnis([], []);

        // File.GetLastWriteTime returns local time, so jetzt must be local too. With 30 days, only
        // files last written before jetzt minus 30 days qualify.
        var grenze = jetzt.AddDays(-tage);
        // On Windows "*.LOG" also matches longer extensions such as ".LOGX", so the exact
        // extension is checked again, ignoring case.
        var kandidaten = Directory.EnumerateFiles(ordner, "*" + Endung)
            .Where(datei => Path.GetExtension(datei).Equals(Endung, StringComparison.OrdinalIgnoreCase))
            .Where(datei => File.GetLastWriteTime(datei) < grenze)
            .ToList();

        // Candidates are collected first so that, outside the base folder, they can be reported
        // without being deleted.
        var nichtImBasisordner = !Loeschschutz.IstImBasisordner(ordner, basisordner);
        if (nichtImBasisordner)
            return new Aufraeumergebnis([], kandidaten);

        foreach (var datei in kandidaten)
            File.Delete(datei);

        return new Aufraeumergebnis(kandidaten, []);
    }

    /// <summary>
    /// Name and colon are padded to 16 characters; a longer name is not cut and pushes the value to
    /// the right.
    /// </summary>
    private static void Angabe(StringBuilder text, string name, string wert) =>
        text.AppendLine($"{name + ":",-16}{wert}");

    private static void Abschnitt(StringBuilder text, string titel)
    {
        text.AppendLine();
        text.AppendLine(titel);
        // The underline is exactly as long as the title.
        text.AppendLine(new string('-', titel.Length));
    }

    private static void Liste(StringBuilder text, IReadOnlyList<string> zeilen)
    {
        if (zeilen.Count == 0)
            text.AppendLine("  " + Texte.Log_Keine);
        foreach (var zeile in zeilen)
            text.AppendLine("  " + zeile);
    }
}
