using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Repository;

/// <summary>
/// Was die Lizenzdatei seiner Maschine einräumt.
/// </summary>
public sealed record Lizenzstatus(
    bool Gueltig,
    string Grund,
    string Maschine = "",
    DateTime? GueltigBis = null)
{
    /// <summary>
    /// Die freigeschalteten Module mit ihrem Ablauf.
    /// </summary>
    public IReadOnlyDictionary<Lizenzmodul, DateTime> Module { get; init; } =
        new Dictionary<Lizenzmodul, DateTime>();

    /// <summary>Der Tag, gegen den der Ablauf der Module geprüft wird.</summary>
    public DateTime Stichtag { get; init; }

    /// <summary>
    /// True only when Fehlt is empty, so an invalid licence covers no module at all.
    /// </summary>
    public bool Umfasst(Lizenzmodul modul) => Fehlt(modul).Length == 0;

    /// <summary>
    /// Was fehlt, für die Meldung an den Kunden. Leer, wenn das Modul zum
    /// <see cref="Stichtag"/> freigeschaltet ist.
    /// </summary>
    public string Fehlt(Lizenzmodul modul)
    {
        if (!Gueltig)
        {
            // Every module reports the same licence-level reason.
            return Grund;
        }

        if (!Module.TryGetValue(modul, out var gueltigBis))
        {
            return string.Format(Texte.Lizenz_ModulFehlt, Lizenz.Anzeigename(modul));
        }

        // Only dates are compared, so a module stays valid through its whole expiry day. Example:
        // expiry at 00:00 and Stichtag at 18:00 on the same day still counts as valid.
        return Stichtag.Date <= gueltigBis.Date
            ? ""
            : string.Format(Texte.Lizenz_ModulAbgelaufen, Lizenz.Anzeigename(modul), gueltigBis);
    }

    /// <summary>
    /// Freigeschaltete Module je mit seinem Ablauf, für die Langform.
    /// </summary>
    public string Modultext => Module.Count == 0
        ? Texte.Lizenz_NurBasis
        : string.Join(", ", Module
            .OrderBy(m => m.Key)
            .Select(m => string.Format(Stichtag.Date <= m.Value.Date
                    ? Texte.Lizenz_ModulBis
                    : Texte.Lizenz_ModulAbgelaufenBis,
                Lizenz.Anzeigename(m.Key),
                m.Value)));

    /// <summary>
    /// Voller Lizenz-Text. Bei gültiger Lizenz: Ablaufdatum, Rechnername und
    /// Modulliste; sonst die Meldung aus <see cref="Grund"/>.
    /// </summary>
    public override string ToString()
    {
        if (!Gueltig)
        {
            return Grund;
        }

        // If GueltigBis is null, string.Format inserts an empty string for it.
        return string.Format(Texte.Lizenz_GueltigBis, GueltigBis, Maschine) + "; " + Modultext;
    }
}
