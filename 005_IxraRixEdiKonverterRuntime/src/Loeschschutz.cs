using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;
using System;
using System.IO;

/// <summary>
/// Die letzte Hürde vor dem Löschen. Aufgeräumt werden nur Pfade, die unter dem
/// Basisordner des Laufs liegen – ein falsch gesetzter <c>Logordner</c> kann nichts
/// außerhalb wegräumen.
/// </summary>
public static class Loeschschutz
{
    /// <summary>
    /// Both sides get a trailing separator, so "C:\Basis2" is not inside "C:\Basis". The base
    /// folder itself counts as inside.
    /// </summary>
    public static bool IstImBasisordner(string pfad, string basisordner) =>
        MitTrenner(Path.GetFullPath(pfad)).StartsWith(MitTrenner(Path.GetFullPath(basisordner)), StringComparison.OrdinalIgnoreCase);

    private static string MitTrenner(string pfad) =>
        Path.EndsInDirectorySeparator(pfad) ? pfad : pfad + Path.DirectorySeparatorChar;
};
