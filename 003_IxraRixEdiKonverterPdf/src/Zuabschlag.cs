namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Einzelner Zu- oder Abschlag eines Rechnungsbelegs (Posten oder Rechnungskopf).
/// </summary>
/// <param name="Zuschlag">true = Zuschlag, false = Abschlag.</param>
/// <param name="Betrag">Betrag in Währung der Rechnung.</param>
/// <param name="Prozent">Prozent-Faktor, wenn nicht als Absolutbetrag kommuniziert.</param>
/// <param name="Grund">Klartext-Grund (EDIFACT code 41 bzw. UBL Reason).</param>
/// <param name="Steuersatz">Steuersatz in % (0–100).</param>
public sealed record Zuabschlag(
    bool Zuschlag,
    decimal Betrag,
    decimal? Prozent,
    string? Grund,
    decimal Steuersatz);
