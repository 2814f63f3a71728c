/*
 * Tests how Einstellungen.Lade finds the base folder and the database and license paths: from an
 * environment variable, from a settings file in the base folder, or from the parent of the program
 * folder. It also checks that Kennwortschutz round-trips passwords, behaving differently on
 * Windows and elsewhere. The variable belongs to the whole process, so the class joins a
 * collection with parallelization disabled and restores the old value in finally.
 */
using System.Text.Json;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Tests.Repository;

/// <summary>
/// RunnerTests joins this same collection by name and also sets the base folder variable, so
/// neither class can overwrite the other's process environment while running.
/// </summary>
[CollectionDefinition(nameof(Umgebungsvariable), DisableParallelization = true)]
public class Umgebungsvariable;

[Collection(nameof(Umgebungsvariable))]
public class EinstellungenTests : Tempordner
{
    [Fact]
    public void Basisordner_aus_Variable_sonst_ueber_dem_Programm()
    {
        // Kept so the finally block can put back whatever the process had, including null.
        var alt = Environment.GetEnvironmentVariable(Einstellungen.BasisordnerVariable);
        try
        {
            // The surrounding spaces show that Lade trims the variable: the expected base folder
            // is Ordner without them.
            Environment.SetEnvironmentVariable(Einstellungen.BasisordnerVariable, " " + Ordner + " ");
            var e = Einstellungen.Lade();
            Assert.Equal((Ordner, Path.Combine(Ordner, "data", "IxraRix.EdiKonverter.db"), Path.Combine(Ordner, "Lizenz", "license.dat")),
                (e.Basisordner, e.Datenbank, e.Lizenzdatei));
            // With the variable cleared, Lade falls back to the parent of the program folder.
            // BaseDirectory ends with a separator, so without the trim GetDirectoryName would
            // return the program folder itself.
            Environment.SetEnvironmentVariable(Einstellungen.BasisordnerVariable, null);
            Assert.Equal(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)), Einstellungen.Lade().Basisordner);
        }
        finally
        {
            Environment.SetEnvironmentVariable(Einstellungen.BasisordnerVariable, alt);
        }
    }

    [Fact]
    public void Datei_gibt_Pfade_relativ_zum_Basisordner()
    {
        var lizenz = Pfad("woanders");
        // The file's Basisordner entry is ignored. The relative Datenbank is combined with the
        // base folder, and the absolute Lizenzordner is used as is with license.dat appended.
        File.WriteAllText(Pfad(Einstellungen.Dateiname),
            JsonSerializer.Serialize(new { Datenbank = Path.Combine("db", "x.db"), Lizenzordner = lizenz, Basisordner = "/nie" }));
        var e = Einstellungen.Lade(Ordner);
        Assert.Equal((Ordner, Pfad(Path.Combine("db", "x.db")), Path.Combine(lizenz, "license.dat")), (e.Basisordner, e.Datenbank, e.Lizenzdatei));

        // Truncated JSON must surface as a JsonException, not fall back to defaults.
        File.WriteAllText(Pfad(Einstellungen.Dateiname), "{ \"Datenbank\": ");
        Assert.ThrowsAny<JsonException>(() => Einstellungen.Lade(Ordner));
    }

    [Fact]
    public void Kennwortschutz_Klartext_ausserhalb_Windows()
    {
        var geschuetzt = Kennwortschutz.Verschluessele("geheim");
        Assert.Equal("geheim", Kennwortschutz.Entschluessele(geschuetzt));
        Assert.Equal("", Kennwortschutz.Verschluessele(""));
        // Text without the protection prefix comes back unchanged, so plaintext passwords that are
        // already stored stay readable.
        Assert.Equal("klar", Kennwortschutz.Entschluessele("klar"));
        if (OperatingSystem.IsWindows())
        {
            Assert.StartsWith(Kennwortschutz.Vorzeichen, geschuetzt);
            // Decrypting with SqlZusatz as the additional value fails and yields null, so a
            // protected value only opens with the value it was created with.
            Assert.Null(Kennwortschutz.Entschluessele(geschuetzt, Kennwortschutz.SqlZusatz));
        }
        else
        {
            // Außerhalb von Windows bleibt das Kennwort Klartext, ein DPAPI-Wert ist unlesbar.
            Assert.Equal("geheim", geschuetzt);
            Assert.Null(Kennwortschutz.Entschluessele("dpapi:AAAA"));
        }
    }
}
