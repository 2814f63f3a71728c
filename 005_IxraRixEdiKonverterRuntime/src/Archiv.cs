using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Bewahrt das Original einer Eingabedatei in einem Archivordner auf und räumt
/// alte Sicherungen auf.
///
/// Das Archiv hält eine Kopie der Eingabe vor dem Lauf, und der Aufräumlauf legt
/// fest, wie lange sie bleibt.
/// </summary>
public static class Archiv
{
    /// <summary>
    /// Ordnername, wenn die Konfiguration keinen angibt: neben der Eingabedatei.
    /// </summary>
    public const string StandardOrdner = "Archiv";

    /// <summary>
    /// Der Archivordner für eine Eingabe: der konfigurierte, relativ zur Eingabe
    /// aufgelöst, sonst <see cref="StandardOrdner"/> neben der Eingabedatei.
    /// </summary>
    public static string Ordner(string eingabe, string archivordner)
    {
        // A relative input path resolves against the current directory first.
        var ordner = Path.GetDirectoryName(Path.GetFullPath(eingabe))!;

        // An absolute archive folder is used as given. A relative one is resolved against the
        // input's folder: "..\alt" for an input in "D:\in" gives "D:\alt".
        return string.IsNullOrWhiteSpace(archivordner)
            ? Path.Combine(ordner, StandardOrdner)
            : Path.GetFullPath(archivordner, ordner);
    }

    /// <summary>
    /// Verschiebt <paramref name="eingabe"/> in den Archivordner.
    ///
    /// Eine gleichnamige Archivdatei wird nicht ersetzt: der Zeitstempel trägt den
    /// Lauf bis auf die Sekunde, der Zähler nach ihm kommt nur hinzu, wenn es in
    /// derselben Sekunde schon eine Sicherung gibt.
    /// </summary>
    /// <returns>Der Pfad der archivierten Datei.</returns>
    public static string Archiviere(string eingabe, string archivordner, DateTime jetzt)
    {
        var ordner = Ordner(eingabe, archivordner);
        Directory.CreateDirectory(ordner);

        var name = Path.GetFileNameWithoutExtension(eingabe);
        var endung = Path.GetExtension(eingabe);
        // Invariant culture keeps the stamp as plain digits on every machine, and
        // DateienDerEingabe and Zielname depend on that. Input "a.xml" becomes
        // "a_yyyyMMdd_HHmmss.xml".
        var stempel = jetzt.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);

        var ziel = Path.Combine(ordner, $"{name}_{stempel}{endung}");
        // The first backup of a second has no counter. The next ones get _2, _3 and so on.
        for (var laufend = 2; File.Exists(ziel); laufend++)
        {
            ziel = Path.Combine(ordner, $"{name}_{stempel}_{laufend}{endung}");
        }

        // A move, not a copy: after this the input no longer exists at its old path.
        File.Move(eingabe, ziel);

        // Ab hier zählt die Zeit der Archivierung, nicht die der Eingabedatei.
        File.SetLastWriteTime(ziel, jetzt);

        return ziel;
    }

    /// <summary>Die Sicherungen einer Eingabedatei, die neueste zuerst.</summary>
    public static IReadOnlyList<ArchivEintrag> Dateien(string eingabe, string archivordner)
    {
        var ordner = Ordner(eingabe, archivordner);
        // A missing archive folder means no backups, not an error.
        if (!Directory.Exists(ordner))
        {
            return [];
        }

        // Ties on write time are broken by name, descending. Within one second, "a_…_2.xml" then
        // comes before "a_….xml".
        return DateienDerEingabe(ordner, eingabe)
            .Select(pfad => new FileInfo(pfad))
            .Select(info => new ArchivEintrag(info.FullName, info.LastWriteTime, info.Length))
            .OrderByDescending(e => e.Archiviert)
            .ThenByDescending(e => e.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Schreibt eine archivierte Datei an die Stelle der Eingabe zurück; fehlende
    /// Ordner werden angelegt.
    /// </summary>
    /// <returns>Der Pfad, an den die Datei geschrieben wurde.</returns>
    public static string Wiederherstellen(string archivdatei, string eingabe, bool ueberschreiben)
    {
        var ziel = Zielname(archivdatei, eingabe);

        var ordner = Path.GetDirectoryName(Path.GetFullPath(ziel));
        // GetDirectoryName returns null for a root path, so there is nothing to create.
        if (!string.IsNullOrEmpty(ordner))
        {
            Directory.CreateDirectory(ordner);
        }

        // The archive file stays where it is. Without ueberschreiben, an existing target makes
        // File.Copy throw an IOException.
        File.Copy(archivdatei, ziel, ueberschreiben);
        return ziel;
    }

    /// <summary>
    /// Der Name, unter dem die archivierte Datei als Eingabe wieder greifbar wird.
    ///
    /// <para>Ist die Eingabe kein Muster, kehrt die Datei unter ihrem Namen zurück.
    /// Sonst wird der Zeitstempel der Archivierung vom Namen der Archivdatei
    /// entfernt und die Datei im Ordner der Eingabe abgelegt.</para>
    /// </summary>
    public static string Zielname(string archivdatei, string eingabe)
    {
        // A fixed input name is restored to exactly that path, whatever the archive file is
        // called.
        if (!Eingabename.IstMuster(eingabe))
        {
            return eingabe;
        }

        // Only a stamp at the end of the name is removed, with or without a counter.
        // "a_yyyyMMdd_HHmmss_2.xml" becomes "a.xml".
        var ohneStempel = new Regex(@"_\d{8}_\d{6}(?:_\d+)?$").Replace(
            Path.GetFileNameWithoutExtension(archivdatei), "");

        // The extension comes from the archive file, the folder from the input.
        return Path.Combine(
            Path.GetDirectoryName(Path.GetFullPath(eingabe)) ?? "",
            ohneStempel + Path.GetExtension(archivdatei));
    }

    /// <summary>
    /// Löscht Sicherungen, die älter als <paramref name="tage"/> sind, und gibt an,
    /// was der Löschschutz zurückgehalten hat.
    ///
    /// 0 oder weniger Tage räumen nichts auf.
    /// </summary>
    public static Aufraeumergebnis RaeumeAuf(string eingabe, string archivordner, int tage, DateTime jetzt,
        string basisordner, bool ausserhalbErlaubt, Action<string>? vorDemLoeschenAusserhalb = null)
    {
        var ordner = Ordner(eingabe, archivordner);
        if (tage <= 0 || !Directory.Exists(ordner))
        {
            return new Aufraeumergebnis([], []);
        }

        // With tage 30, a file is deleted only if it was written strictly earlier than jetzt minus
        // 30 days. A file exactly at the limit stays.
        var grenze = jetzt.AddDays(-tage);

        // The candidate list is built in full before the first delete, so deleting does not
        // disturb the enumeration.
        var geloescht = new List<string>();
        var geschuetzt = new List<string>();

        // Nur die Sicherungen dieser Eingabe: im selben Ordner liegen auch die
        // Dateien anderer Konfigurationen.
        foreach (var datei in DateienDerEingabe(ordner, eingabe)
                     .Where(datei => File.GetLastWriteTime(datei) < grenze)
                     .ToList())
        {
            if (!Loeschschutz.IstImBasisordner(datei, basisordner))
            {
                // Ausserhalb der Basis nur mit ausdrücklicher Erlaubnis gelöscht.
                if (!ausserhalbErlaubt)
                {
                    // A protected file is reported, not deleted.
                    geschuetzt.Add(datei);
                    continue;
                }

                if (vorDemLoeschenAusserhalb != null)
                {
                    // If the callback throws, this file is kept and the loop ends. Files deleted
                    // before it stay deleted, but no result is returned.
                    vorDemLoeschenAusserhalb(datei);
                }
            }

            File.Delete(datei);
            geloescht.Add(datei);
        }

        return new Aufraeumergebnis(geloescht, geschuetzt);
    }

    /// <summary>Die Sicherungen dieser Eingabe, alle Zeitstempel zusammen.</summary>
    private static IEnumerable<string> DateienDerEingabe(string ordner, string eingabe)
    {
        var name = Path.GetFileNameWithoutExtension(eingabe);
        var endung = Path.GetExtension(eingabe);
        // The wildcard alone is too loose. For input "a.xml" it also matches "a_b.xml" or the
        // backups of an input "a_b.xml". The regex accepts only the exact stamp format, ignoring
        // case.
        var muster = new Regex(
            $"^{Eingabename.AlsAusdruck(name)}_\\d{{8}}_\\d{{6}}(?:_\\d+)?{Eingabename.AlsAusdruck(endung)}$",
            RegexOptions.IgnoreCase);

        return Directory.EnumerateFiles(ordner, name + "_*" + endung)
            .Where(pfad => muster.IsMatch(Path.GetFileName(pfad)));
    }
}

/// <summary>Eine Sicherungsdatei.</summary>
public sealed record ArchivEintrag(string Pfad, DateTime Archiviert, long Groesse)
{
    /// <summary>Der Dateiname allein.</summary>
    public string Name => Path.GetFileName(Pfad);
}

/// <summary>
/// Was der Aufräumlauf gelöscht und was er wegen des Löschschutzes stehen gelassen hat.
/// </summary>
public sealed record Aufraeumergebnis(
    IReadOnlyList<string> Geloescht,
    IReadOnlyList<string> Geschuetzt);
