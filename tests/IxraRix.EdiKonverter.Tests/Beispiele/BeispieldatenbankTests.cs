/*
 * Checks the shipped example database from start to finish. The test copies the example folder
 * into a fresh temporary directory and imports it into a new SQLite store. It then runs every
 * stored configuration with a licence that grants all modules. Last, it inspects three of the
 * output files: an inhouse file, an INVOIC interchange and a ZUGFeRD PDF. `_basis` is the one
 * piece of shared state: the import, each run and every output path resolve under it, and Dispose
 * deletes it.
 */
using System.Xml.Linq;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact;
using IxraRix.EdiKonverter.Edifact.Directories;
using IxraRix.EdiKonverter.Edifact.Structure;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;
using UglyToad.PdfPig;

// Nicht "….Beispiele": der Namensraum verdeckte sonst die Klasse Repository.Beispiele.
namespace IxraRix.EdiKonverter.Tests.Beispieldaten;

/// <summary>
/// Die mitgelieferte Beispieldatenbank (Beispiele/Beispiele.db mit ihren Eingaben), wie die
/// Einstellungsseite sie übernimmt; danach läuft jede Konfiguration auf ihrer Beispieleingabe.
/// </summary>
public class BeispieldatenbankTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so each run gets its
    /// own folder and never sees outputs from an earlier run.
    /// </summary>
    private readonly string _basis = Directory.CreateTempSubdirectory("IxraRixBeispiele-").FullName;

    public void Dispose() => Directory.Delete(_basis, recursive: true);

    [Fact]
    public void Uebernommene_Beispiele_laufen_auf_ihren_Eingaben()
    {
        // The examples are read from beside the test assembly, so they must be present in the
        // output folder. Copying them means the runs write into the temporary tree and leave the
        // shipped files untouched.
        var mitgeliefert = Path.Combine(AppContext.BaseDirectory, Beispiele.Ordnername);
        Directory.CreateDirectory(Path.Combine(_basis, Beispiele.Ordnername));
        foreach (var datei in Directory.GetFiles(mitgeliefert))
            File.Copy(datei, Path.Combine(_basis, Beispiele.Ordnername, Path.GetFileName(datei)));
        // The database path lies in a folder that was just created, so the import starts with no
        // existing file.
        var speicher = new SqliteKonfigurationsSpeicher(Path.Combine(_basis, "IxraRix.EdiKonverter.db"));

        var uebernahme = Beispiele.Uebernimm(Beispiele.Pfad(_basis), speicher);

        // Two partners, three converters and three configurations are the counts the shipped
        // database must yield.
        Assert.Equal((2, 3, 3), (uebernahme.Partner.Count, uebernahme.Konverter.Count, uebernahme.Konfigurationen.Count));
        var bis = DateTime.Today.AddYears(1);
        // Every module is valid until a year from today on this machine, so no configuration fails
        // on licensing.
        var lizenz = new Lizenzstatus(true, "", Environment.MachineName, bis)
        {
            Module = new Dictionary<Lizenzmodul, DateTime>
            {
                [Lizenzmodul.Edifact] = bis, [Lizenzmodul.JsonXml] = bis, [Lizenzmodul.Zugferd] = bis,
            },
            Stichtag = DateTime.Today,
        };
        foreach (var konfiguration in speicher.AlleKonfigurationen())
        {
            // With `basisordner` set to the temporary folder, relative paths in the configurations
            // resolve there, which is where `Ausgabe` looks. The result's message becomes the
            // failure text.
            var ergebnis = new Konverteraufruf(speicher, basisordner: _basis) { Lizenz = lizenz }.Fuehre(konfiguration.Id);
            Assert.True(ergebnis.Wert == Rueckgabewert.Erfolgreich, ergebnis.Meldung);
        }

        // ORDERS -> Inhouse: Kopf mit Bestellnummer und Datum, zwei Positionen, Endsatz.
        var inhouse = File.ReadAllLines(Ausgabe("ORDERS_0001.txt"));
        // The first `;`-separated field of each line is the record kind: one header, two items,
        // one end record.
        Assert.Equal(["K", "P", "P", "E"], inhouse.Select(z => z.Split(';')[0]));
        Assert.StartsWith("K;B-4711;15.03.2026;20.03.2026;4000001000005;", inhouse[0]);

        // Inhouse -> INVOIC: prüft gegen D.01B ohne Befund.
        var dokument = new EdifactReader().Read(File.ReadAllText(Ausgabe("INVOIC_0001.edi")));
        var verzeichnis = Verzeichnisse.Fuer("01B");
        // `Assert.Single` also proves the interchange holds exactly one message.
        var nachricht = Assert.Single(new MessageStructureBuilder(verzeichnis).BuildAll(dokument));
        var pruefer = new MessageValidator(verzeichnis, Verzeichnisse.Dienst);
        Assert.Equal("INVOIC", nachricht.MessageType);
        Assert.Empty(nachricht.Findings);
        // Both the message check and the envelope check must report nothing.
        Assert.Empty(pruefer.Validate(nachricht).Concat(pruefer.ValidateEnvelope(dokument)));
        Assert.Empty(EnvelopeNumbering.Check(dokument));

        // XML -> CII nach Vorlage, als ZUGFeRD-PDF mit der Rechnung im Anhang.
        using var pdf = PdfDocument.Open(File.ReadAllBytes(Ausgabe("Rechnung_RE-2026-0043_01.pdf")));
        Assert.Contains("RE-2026-0043", string.Concat(pdf.GetPages().Select(s => s.Text)));
        // The PDF must carry exactly one embedded file, which is parsed as UTF-8 XML.
        Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out var anhaenge));
        var cii = XDocument.Parse(System.Text.Encoding.UTF8.GetString(Assert.Single(anhaenge).Bytes.ToArray()));
        Assert.Equal("CrossIndustryInvoice", cii.Root!.Name.LocalName);
        Assert.Equal(2, cii.Descendants().Count(e => e.Name.LocalName == "IncludedSupplyChainTradeLineItem"));
        // Both GlobalID values are compared in document order, one per line item.
        Assert.Equal(["4012345000009", "4000002000004"], cii.Descendants().Where(e => e.Name.LocalName == "GlobalID").Select(e => e.Value));
    }

    private string Ausgabe(string name) => Path.Combine(_basis, "Ausgabe", name);
}
