namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Geschäftspartei (Verkäufer, Käufer, Rechnungsadressat, Zustellung).
/// GLN ist optional.
/// </summary>
public sealed record Partei(
    string Name,
    string? Strasse,
    string? Plz,
    string? Ort,
    string? Land,
    string? UstId,
    string? Gln);
