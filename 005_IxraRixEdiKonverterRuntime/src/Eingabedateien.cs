using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Ein Name der Eingabedatei ist ein Name der Datei selbst oder ein Muster wie <c>*.edi</c>.
/// </summary>
public static class Eingabedateien
{
    /// <summary>
    /// Die Dateien, die auf <paramref name="pfad"/> passen, nach der letzten Änderung
    /// geordnet, die älteste zuerst. Gibt es keine passende Datei, ist die Liste leer.
    /// </summary>
    public static IReadOnlyList<string> Passende(string pfad)
    {
        // A null or blank path gives an empty list, not an exception.
        var muster = pfad?.Trim() ?? "";
        if (muster.Length == 0)
            return Array.Empty<string>();

        if (!Eingabename.IstMuster(muster))
            return File.Exists(muster) ? new[] { muster } : Array.Empty<string>();

        // A pattern needs a directory: a bare "*.edi" has none and matches nothing.
        var verzeichnis = Path.GetDirectoryName(muster) ?? "";
        if (verzeichnis.Length == 0 || !Directory.Exists(verzeichnis))
            return Array.Empty<string>();

        // Only the top directory is searched; for equal times, the name decides
        // case-insensitively, so the order is fixed.
        return Directory.EnumerateFiles(verzeichnis)
            .Where(datei => Eingabename.Passt(datei, muster))
            .OrderBy(File.GetLastWriteTimeUtc)
            .ThenBy(datei => datei, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>Die erste passende Datei in der Reihenfolge von <see cref="Passende"/>.</summary>
    public static string? Waehle(string pfad) => Passende(pfad).FirstOrDefault();
}
