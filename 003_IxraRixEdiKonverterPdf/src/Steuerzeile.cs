namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Zusammenfassung der Umsatzsteuer pro anwendbarem Satz
/// (MwSt-Satz, Basis, MwSt-Wert).
/// </summary>
public sealed record Steuerzeile(decimal Satz, decimal Basis, decimal Betrag);
