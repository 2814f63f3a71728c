/*
 * Runs the command-line entry Program.Main against a per-test base folder set through the shared
 * environment variable, and checks exit codes, log file, run records and output. Richte builds the
 * database where Einstellungen looks by default, with a partner, the CSV converter, an outbound
 * configuration and an input file. Without a license file Main ends with 13; the successful
 * conversion goes through Konverteraufruf with an injected valid Lizenzstatus instead. The class
 * shares its collection with EinstellungenTests because both change the process environment and
 * Main writes to the console.
 */
using IxraRix.EdiKonverter.App;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Runtime;

/// <summary>Der Runner über seinen eigenen Einstieg, mit einem Basisordner je Test.</summary>
[Collection("Umgebungsvariable")]
public class RunnerTests : IDisposable
{
    /// <summary>
    /// Semicolon-separated input: ART takes the first field, NAME the second via GET_VALUE (2), and
    /// both are written as a record of 3 and 10 characters. AblaufTests reuses it.
    /// </summary>
    internal const string Definition = """
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  RECORD-DELIMITER = X"0A"
        :  FIELD-DELIMITER = ";"
        :  RECORD.S-SATZ
        :     FIELD.S-ART.X3
        ::TARGET-CONF
        :  RECORD.ZEILE
        :     FIELD.ART.X3
        :     FIELD.NAME.X10
        ::RUN-CONF
        :  ART = S-ART
        :  NAME = GET_VALUE (2)
        :  WRITE ZEILE
        """;

    private readonly string _basis = Directory.CreateTempSubdirectory("IxraRixRunner-").FullName;

    public void Dispose() => Directory.Delete(_basis, recursive: true);

    /// <summary>
    /// Joins the base folder with all given parts.
    /// </summary>
    private string Pfad(params string[] teile) => Path.Combine([_basis, .. teile]);

    /// <summary>Speicher mit Partner, Konverter und Konfiguration, dazu eine Eingabedatei.</summary>
    private (SqliteKonfigurationsSpeicher Speicher, int Id) Richte()
    {
        Directory.CreateDirectory(Pfad("data"));
        Directory.CreateDirectory(Pfad("ein"));
        File.WriteAllText(Pfad("ein", "auftrag.csv"), "A01;Apfel\nB02;Birne\n");
        // data/IxraRix.EdiKonverter.db under the base folder is the default database path, so Main
        // opens this store.
        var speicher = new SqliteKonfigurationsSpeicher(Pfad("data", "IxraRix.EdiKonverter.db"));
        var global = speicher.LadeGlobaleKonfiguration();
        // Fixes the language of the messages Main writes.
        global.Sprache = Sprache.Deutsch;
        speicher.SpeichereGlobaleKonfiguration(global);
        var partner = speicher.SpeicherePartner(new Partner { Firmenname = "Muster GmbH", Gln = "4012345000009" });
        speicher.SpeichereKonverter(new Konverter { Name = "CSV", Definition = Definition });
        var konfiguration = speicher.SpeichereKonfiguration(new Konfiguration
        {
            PartnerId = partner.Id, KonverterName = "CSV", Richtung = Richtung.Outbound,
            Eingabedatei = Path.Combine("ein", "*.csv"), Ausgabedatei = Path.Combine("aus", "bestellung.txt"),
        });
        return (speicher, konfiguration.Id);
    }

    /// <summary>
    /// Sends stdout and stderr into one writer and points the base folder variable at _basis,
    /// restoring all three in finally even if Main throws.
    /// </summary>
    private (int Code, string Text) Starte(params string[] argumente)
    {
        var alt = Environment.GetEnvironmentVariable(Einstellungen.BasisordnerVariable);
        var (aus, fehler) = (Console.Out, Console.Error);
        var text = new StringWriter();
        try
        {
            Environment.SetEnvironmentVariable(Einstellungen.BasisordnerVariable, _basis);
            Console.SetOut(text);
            Console.SetError(text);
            return (Program.Main(argumente), text.ToString());
        }
        finally
        {
            Console.SetOut(aus);
            Console.SetError(fehler);
            Environment.SetEnvironmentVariable(Einstellungen.BasisordnerVariable, alt);
        }
    }

    [Fact]
    public void Ohne_Lizenz_endet_der_Lauf_mit_13_samt_Log_und_Laufeintrag()
    {
        var (speicher, id) = Richte();

        var (code, text) = Starte(id.ToString());

        Assert.Equal((int)Rueckgabewert.Lizenzfehler, code);
        Assert.Contains(Path.Combine("Lizenz", Lizenz.Dateiname), text);
        // Even the refused run writes a .LOG file under temp and a run record with Herkunft
        // Kommandozeile and code 13, and no output folder is created.
        Assert.Single(Directory.GetFiles(Pfad("temp"), "*.LOG"));
        var lauf = Assert.Single(speicher.Laeufe(id));
        Assert.Equal(("Kommandozeile", 13), (lauf.Herkunft, lauf.Rueckgabewert));
        Assert.False(Directory.Exists(Pfad("aus")));
    }

    [Fact]
    public void Ohne_oder_mit_nicht_numerischer_Id_ist_der_Aufruf_falsch()
    {
        // A missing or non-numeric Id gives 1.
        Assert.Equal(1, Starte().Code);
        Assert.Equal(1, Starte("zwei").Code);
    }

    [Fact]
    public void Kaputte_Einstellungsdatei_gibt_9()
    {
        File.WriteAllText(Pfad(Einstellungen.Dateiname), "{ \"Datenbank\": ");
        // A truncated settings file gives 9.
        Assert.Equal(9, Starte("1").Code);
    }

    [Fact]
    public void Unbekannte_Konfiguration_gibt_2()
    {
        var (speicher, id) = Richte();
        // An unknown configuration Id gives 2 and is still recorded as a run.
        Assert.Equal(2, Starte((id + 1).ToString()).Code);
        Assert.Equal(2, Assert.Single(speicher.Laeufe()).Rueckgabewert);
    }

    [Fact]
    public void Mit_gueltiger_Lizenz_wandelt_der_Lauf_die_Eingabe()
    {
        var (speicher, id) = Richte();

        // Sets Lizenz directly with Stichtag at the current UTC day, so no license file is needed.
        var ergebnis = new Konverteraufruf(speicher, basisordner: _basis)
        {
            Lizenz = new Lizenzstatus(true, "") { Stichtag = DateTime.UtcNow.Date },
        }.Fuehre(id);

        Assert.Equal(Rueckgabewert.Erfolgreich, ergebnis.Wert);
        // Each record is ART padded to 3 and NAME padded to 10, with no separator or line break
        // between records.
        Assert.Equal("A01Apfel     B02Birne     ", File.ReadAllText(Pfad("aus", "bestellung.txt")));
    }
}
