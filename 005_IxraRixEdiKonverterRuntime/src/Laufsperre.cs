using System.Text;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

/// <summary>
/// Die Sperre eines Laufs: mehrere Schlüssel, der Lauf hält sie alle für die Zeit, in der
/// geschrieben wird. Wer wartet, wartet erst auf alle gleichzeitig – hält er schon einen,
/// entsteht zwischen ihnen nirgends eine Reihenfolge, also auch kein Ring.
/// </summary>
public sealed class Laufsperre : IDisposable
{
    public const string Unterordner = "Sperren";
    static readonly TimeSpan Takt = TimeSpan.FromMilliseconds(200);
    readonly List<FileStream> _dateien;

    private Laufsperre(List<FileStream> dateien, TimeSpan gewartet)
    {
        _dateien = dateien;
        Gewartet = gewartet;
    }

    /// Wie lange der Lauf auf die Sperre gewartet hat – fürs Protokoll.
    public TimeSpan Gewartet { get; }

    /// <summary>
    /// Always the default log folder, never the configured one, so every run under the same base
    /// folder finds the same locks.
    /// </summary>
    public static string Ordner(string basisordner) =>
        Path.Combine(Lauflog.Ordner("", basisordner), Unterordner);

    /// <summary>
    /// Was der Lauf gegen einen anderen sperren muss: die Konfiguration selbst und deren
    /// Eingabedatei. Zwei Läufe derselben Konfiguration schrieben sonst in dieselbe
    /// <c>.DAT</c>, <c>.TMP</c> und <c>.LOG</c>; zwei Läufe mit derselben Eingabedatei gegen
    /// verschiedene Konfigurationen liefen ungeordnet gegeneinander.
    /// </summary>
    public static IReadOnlyList<string> Schluessel(Konfiguration konfiguration)
    {
        // Full path in upper case makes different spellings of the same file give the same key.
        // The hash keeps the name short and valid; 16 hex digits are the first 8 bytes.
        var eingabe = Path.GetFullPath(konfiguration.Eingabedatei).ToUpperInvariant();
        return
        [
            $"Konfiguration_{konfiguration.Id}",
            "Eingabe_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(eingabe))).Substring(0, 16),
        ];
    }

    /// <summary>
    /// Wartet, bis alle Schlüssel auf einmal frei sind. Wer zu lange wartet, bekommt keine
    /// Sperre – der Lauf scheitert, ohne das Geschehene zu ändern.
    /// </summary>
    public static Laufsperre? Warte(string basisordner, IReadOnlyList<string> schluessel, TimeSpan hoechstens)
    {
        var ordner = Ordner(basisordner);
        Directory.CreateDirectory(ordner);
        // At least one attempt is made, even with a zero limit. After that it retries every 200 ms
        // until the limit has passed.
        var uhr = Stopwatch.StartNew();
        while (true)
        {
            var dateien = Versuche(ordner, schluessel);
            if (dateien is not null) return new Laufsperre(dateien, uhr.Elapsed);
            if (uhr.Elapsed >= hoechstens) return null;
            Thread.Sleep(Takt);
        }
    }

    private static List<FileStream>? Versuche(string ordner, IReadOnlyList<string> schluessel)
    {
        var gehalten = new List<FileStream>();
        try
        {
            // FileShare.None makes a second open fail with IOException while the file is held.
            // DeleteOnClose removes the file once the last handle closes.
            foreach (var name in schluessel)
                gehalten.Add(new FileStream(Path.Combine(ordner, name + ".lock"), FileMode.OpenOrCreate,
                    FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose));
            return gehalten;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // Keys already taken are released, so a waiting run never holds one key while waiting
            // for another.
            foreach (var datei in gehalten) datei.Dispose();
            return null;
        }
    }

    public void Dispose()
    {
        foreach (var datei in _dateien) datei.Dispose();
    }
}
