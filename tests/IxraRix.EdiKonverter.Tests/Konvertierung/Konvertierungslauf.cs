/*
 * Base for tests that run a stored converter end to end through Konverteraufruf. Each instance
 * creates its own temp folder, and Dispose deletes it with all contents. Fuehre writes the input
 * file, stores a partner, a converter and a configuration in a SQLite store under data, and runs
 * that configuration with a license covering every module. It returns the run result and the
 * output bytes, or null when no output file exists.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Konvertierung;

/// <summary>Ein Lauf über Konverteraufruf: eigener Basisordner mit Speicher, Eingabedatei und voller Lizenz.</summary>
public abstract class Konvertierungslauf : IDisposable
{
    private readonly string _basis = Directory.CreateTempSubdirectory("IxraRixKonv-").FullName;

    public void Dispose() => Directory.Delete(_basis, recursive: true);

    /// <summary>
    /// The input file is placed at ein/eingabe.txt so it matches the configured *.txt pattern.
    /// Output is expected at aus/ausgabe.txt under the same base folder.
    /// </summary>
    protected (Laufergebnis Ergebnis, byte[]? Ausgabe) Fuehre(string definition, byte[] eingabe,
        Dateizeichensatz ein = Dateizeichensatz.Automatisch, Dateizeichensatz aus = Dateizeichensatz.Latin1)
    {
        Directory.CreateDirectory(Path.Combine(_basis, "data"));
        Directory.CreateDirectory(Path.Combine(_basis, "ein"));
        File.WriteAllBytes(Path.Combine(_basis, "ein", "eingabe.txt"), eingabe);
        var speicher = new SqliteKonfigurationsSpeicher(Path.Combine(_basis, "data", "IxraRix.EdiKonverter.db"));
        var partner = speicher.SpeicherePartner(new Partner { Firmenname = "Muster GmbH", Gln = "4012345000009" });
        speicher.SpeichereKonverter(new Konverter { Name = "K", Definition = definition });
        var konfiguration = speicher.SpeichereKonfiguration(new Konfiguration
        {
            PartnerId = partner.Id, KonverterName = "K", Richtung = Richtung.Outbound,
            Eingabedatei = Path.Combine("ein", "*.txt"), Ausgabedatei = Path.Combine("aus", "ausgabe.txt"),
            EingabeZeichensatz = ein, AusgabeZeichensatz = aus,
        });
        var ergebnis = new Konverteraufruf(speicher, basisordner: _basis)
        {
            Lizenz = new Lizenzstatus(true, "")
            {
                Module = Enum.GetValues<Lizenzmodul>().ToDictionary(m => m, _ => DateTime.MaxValue.Date),
                Stichtag = DateTime.UtcNow.Date,
            },
        }.Fuehre(konfiguration.Id);
        var ausgabe = Path.Combine(_basis, "aus", "ausgabe.txt");
        // Tests read a null here as proof that the run wrote no output file.
        return (ergebnis, File.Exists(ausgabe) ? File.ReadAllBytes(ausgabe) : null);
    }
}
