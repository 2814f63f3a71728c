/*
 * Copies sample partners, converters and configurations from a SQLite sample database into a
 * target store, adding only what the target lacks. The file overload reads from a temporary copy
 * and passes it to the store overload. The store overload handles partners first, then converters,
 * then configurations. That order matters: the partner pass builds a map from source partner IDs
 * to target IDs, and the configuration pass uses that map. The result lists what was added and
 * what was skipped.
 */
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Repository;

/// <summary>
/// Die Beispielkonfigurationen liegen in einer eigenen Datenbank und werden
/// auf Wunsch in den Speicher übernommen.
/// </summary>
public static class Beispiele
{
    public const string Ordnername = "Beispiele";
    public const string Dateiname = "Beispiele.db";

    /// <summary>
    /// For example, basisordner "C:\App" yields "C:\App\Beispiele\Beispiele.db".
    /// </summary>
    public static string Pfad(string basisordner) =>
        Path.Combine(basisordner, Ordnername, Dateiname);

    /// <summary>
    /// Übernimmt die Beispiele, soweit sie im Ziel noch nicht vorhanden sind.
    /// Was im Ziel schon steht, bleibt unverändert.
    /// </summary>
    public static Beispieluebernahme Uebernimm(string beispieldatei, IKonfigurationsSpeicher ziel)
    {
        if (!File.Exists(beispieldatei))
        {
            throw new FileNotFoundException(string.Format(Texte.BeispieldateiFehlt, beispieldatei), beispieldatei);
        }

        // Gelesen wird aus einer Kopie, die Beispieldatei selbst bleibt unberührt.
        var schnappschuss = Path.Combine(Path.GetTempPath(), $"IxraRixBeispiele-{Guid.NewGuid():N}.db");
        try
        {
            // Copying without overwrite relies on the GUID-based name being unused; the finally
            // block deletes the copy whether reading succeeds or throws.
            File.Copy(beispieldatei, schnappschuss);
            return Uebernimm(new SqliteKonfigurationsSpeicher(schnappschuss), ziel);
        }
        finally
        {
            // An IOException while deleting is swallowed so it cannot replace the transfer result
            // or the original exception.
            try
            {
                File.Delete(schnappschuss);
            }
            catch (IOException)
            {
                // Im Temp-Ordner; das räumt Windows auf.
            }
        }
    }

    public static Beispieluebernahme Uebernimm(IKonfigurationsSpeicher quelle, IKonfigurationsSpeicher ziel)
    {
        var partner = new List<string>();
        var konverter = new List<string>();
        var konfigurationen = new List<string>();
        var vorhanden = new List<string>();

        // Partners are matched by GLN with case-sensitive ordinal comparison.
        var vorhandeneGlns = ziel.AllePartner().ToDictionary(p => p.Gln, StringComparer.Ordinal);
        // Maps every source partner Id to a target Id, whether the partner was newly created or
        // already present.
        var partnerIds = new Dictionary<int, int>();

        foreach (var p in quelle.AllePartner())
        {
            if (!vorhandeneGlns.TryGetValue(p.Gln, out var zielPartner))
            {
                zielPartner = ziel.SpeicherePartner(new Partner { Firmenname = p.Firmenname, Gln = p.Gln });
                // Registering the new partner makes a later source partner with the same GLN reuse
                // it instead of creating a duplicate.
                vorhandeneGlns[p.Gln] = zielPartner;
                partner.Add(zielPartner.ToString());
            }

            // Partners already in the target are mapped silently and are not reported in the
            // skipped list.
            partnerIds[p.Id] = zielPartner.Id;
        }

        // Converter names compare case-insensitively, so "Orders" and "ORDERS" count as the same
        // converter.
        var vorhandeneKonverter = ziel.AlleKonverter().Select(k => k.Name)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        foreach (var k in quelle.AlleKonverter())
        {
            if (vorhandeneKonverter.Contains(k.Name))
            {
                vorhanden.Add(string.Format(Texte.Beispiel_Konverter, k.Name));
                continue;
            }

            ziel.SpeichereKonverter(new Konverter { Name = k.Name, Definition = k.Definition, Verzeichnis = k.Verzeichnis });
            // Adding the name also skips and reports later source converters with the same name.
            vorhandeneKonverter.Add(k.Name);
            konverter.Add(k.Name);
        }

        // A configuration is identified by converter name plus input file, case-insensitively.
        var vorhandeneKonfigurationen = ziel.AlleKonfigurationen().Select(Schluessel)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        foreach (var k in quelle.AlleKonfigurationen())
        {
            var bezeichnung = k.KonverterName + ": " + k.Eingabedatei;

            if (vorhandeneKonfigurationen.Contains(Schluessel(k)))
            {
                vorhanden.Add(string.Format(Texte.Beispiel_Konfiguration, bezeichnung));
                continue;
            }

            // Ohne zugeordneten Partner im Ziel wird die Konfiguration nicht übernommen.
            if (!partnerIds.TryGetValue(k.PartnerId, out var partnerId))
            {
                // Configurations whose partner is missing from the partner map are reported as
                // skipped, the same as existing ones.
                vorhanden.Add(string.Format(Texte.Beispiel_Konfiguration, bezeichnung));
                continue;
            }

            // All fields are copied except the Id, and PartnerId is remapped to the target's
            // partner; the Id returned by the target appears in the report.
            var neu = ziel.SpeichereKonfiguration(new Konfiguration
            {
                Richtung = k.Richtung,
                PartnerId = partnerId,
                AbsenderGln = k.AbsenderGln,
                Eingabedatei = k.Eingabedatei,
                EingabeZeichensatz = k.EingabeZeichensatz,
                AusgabeZeichensatz = k.AusgabeZeichensatz,
                Ausgabeart = k.Ausgabeart,
                Ausgabedatei = k.Ausgabedatei,
                KonverterName = k.KonverterName,
                Archivieren = k.Archivieren,
                Archivordner = k.Archivordner,
                ArchivTage = k.ArchivTage,
                Logordner = k.Logordner,
                LogTage = k.LogTage,
                Benachrichtigung = k.Benachrichtigung,
                Empfaenger = k.Empfaenger,
            });

            vorhandeneKonfigurationen.Add(Schluessel(k));
            konfigurationen.Add($"#{neu.Id} {bezeichnung}");
        }

        return new Beispieluebernahme(partner, konverter, konfigurationen, vorhanden);
    }

    /// <summary>
    /// For example, "Orders" and "in\a.edi" give "Orders|in\a.edi".
    /// </summary>
    private static string Schluessel(Konfiguration k) => k.KonverterName + "|" + k.Eingabedatei;
}

/// <summary>
/// Nichts ignores Vorhanden, so it is true when nothing was added, even if entries were skipped.
/// </summary>
public sealed record Beispieluebernahme(
    IReadOnlyList<string> Partner,
    IReadOnlyList<string> Konverter,
    IReadOnlyList<string> Konfigurationen,
    IReadOnlyList<string> Vorhanden)
{
    /// <summary>Ob gar nichts übertragen wurde - der Aufrufer sagt das dann.</summary>
    public bool Nichts => Partner.Count == 0 && Konverter.Count == 0 && Konfigurationen.Count == 0;
}
