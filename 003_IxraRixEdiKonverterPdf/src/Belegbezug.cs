namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Referenz auf einen Vorgangsbeleg (Bestellung, Lieferschein).
/// </summary>
/// <param name="Nummer">Belegnummer (z. B. "BSt-26-0012").</param>
/// <param name="Position">Positionsnummer im Beleg, falls kommuniziert.</param>
/// <param name="Datum">Belegdatum.</param>
public sealed record Belegbezug(string Nummer, string? Position, DateOnly? Datum)
{
    /// <summary>Kein Belegbezug vorhanden.</summary>
    public static readonly Belegbezug Keiner = new("", "", null);
}
