namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Pfade, die relativ zum Programmstandort eingegeben wurden.
/// </summary>
public static class Basispfad
{
    /// <summary>
    /// Ein relativer Pfad wird unter dem Basisordner gerechnet; leere und absolute Pfade bleiben.
    /// </summary>
    public static string Aufloesen(string pfad, string? basisordner)
    {
        if (string.IsNullOrWhiteSpace(pfad) || string.IsNullOrWhiteSpace(basisordner) || Path.IsPathRooted(pfad))
            return pfad;
        // Ein Basisordner, der hier nicht vollständig ist (etwa C:\Basis außerhalb von Windows),
        // wird nur vorangestellt.
        return Path.IsPathFullyQualified(basisordner)
            ? Path.GetFullPath(pfad, basisordner)
            : Path.Combine(basisordner, pfad);
    }
}
