namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Die vom Programm selber gelieferten Konstanten: der Partner aus der Partnertabelle
/// und der Absender aus der Aufrufzeile.
/// </summary>
public static class Systemkonstanten
{
    public const string PartnerGln = "~~PARTNER-GLN";
    public const string PartnerName = "~~PARTNER-NAME";
    public const string AbsenderGln = "~~ABSENDER-GLN";
    public static IReadOnlyList<string> Alle { get; } =
        [PartnerGln, PartnerName, AbsenderGln];

    /// <summary>
    /// The check ignores case, so ~~partner-gln also counts as preset.
    /// </summary>
    public static bool IstVorbelegt(string name) => Alle.Contains(name, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Die Werte der Konstanten für einen Partner und einen Absender; was nicht angegeben ist,
    /// fehlt im Ergebnis.
    /// </summary>
    public static Dictionary<string, string> Fuer(Partner? partner, string? absenderGln = null)
    {
        // This dictionary compares keys exactly, unlike IstVorbelegt, so lookups must use the
        // constants' own spelling.
        var w = new Dictionary<string, string>();
        if (partner is not null)
        {
            w[PartnerGln] = partner.Gln;
            w[PartnerName] = partner.Firmenname;
        }
        // A blank or whitespace-only sender is left out entirely. Otherwise it is stored trimmed.
        if (!string.IsNullOrWhiteSpace(absenderGln)) w[AbsenderGln] = absenderGln.Trim();
        return w;
    }

    /// <summary>
    /// Only the sender constant gets its own message. Every other name gets NurMitPartner, with the
    /// name upper-cased.
    /// </summary>
    public static string OhneWert(string name) => name switch
    {
        _ when string.Equals(name, AbsenderGln, StringComparison.OrdinalIgnoreCase)
            => string.Format(Texte.AbsenderGlnFehlt, AbsenderGln),
        _ => string.Format(Texte.NurMitPartner, name.ToUpperInvariant()),
    };
}
