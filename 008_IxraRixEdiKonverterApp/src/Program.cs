/*
 * Runs one stored configuration from the command line and turns its outcome into the exit code.
 * Main checks the argument, opens the settings and SQLite store, sets the language, then passes
 * the id to a Konverteraufruf carrying the licence check. Each early failure goes through Ende.
 */
using System.Data.Common;
using System.Text.Json;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.App;

/// <summary>
/// Der Runner: führt eine gespeicherte Konfiguration unbeaufsichtigt aus, etwa aus der
/// Aufgabenplanung (<c>IxraRix.EdiKonverter.App &lt;Konfigurations-Id&gt;</c>). Der
/// <see cref="Rueckgabewert"/> des Laufs ist der Exit-Code.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Only a single integer argument passes; "12" runs configuration 12, while none, two, or
        // "abc" end with FalscherAufruf.
        if (args.Length != 1 || !int.TryParse(args[0], out var id))
        {
            return Ende(Rueckgabewert.FalscherAufruf, "IxraRix.EdiKonverter.App <Konfigurations-Id>");
        }

        Einstellungen einstellungen;
        SqliteKonfigurationsSpeicher speicher;
        try
        {
            // Basisordner aus IXRARIX_EDIKONVERTER_HOME, sonst der Ordner über dem Programm.
            einstellungen = Einstellungen.Lade();
            // The database folder is created first so the store can create its file there.
            Directory.CreateDirectory(Path.GetDirectoryName(einstellungen.Datenbank)!);
            speicher = new SqliteKonfigurationsSpeicher(einstellungen.Datenbank);
            Sprache.Setze(speicher.LadeGlobaleKonfiguration().Sprache);
        }
        catch (Exception ex)
            when (ex is JsonException or IOException or UnauthorizedAccessException
                or InvalidOperationException or DbException)
        {
            return Ende(Rueckgabewert.Einstellungsfehler, ex.Message);
        }

        var aufruf = new Konverteraufruf(speicher, basisordner: einstellungen.Basisordner)
        {
            Lizenz = Lizenz.Pruefe(einstellungen.Lizenzdatei),
        };
        try
        {
            var ergebnis = aufruf.Fuehre(id);
            Console.WriteLine(ergebnis.Meldung);
            return (int)ergebnis.Wert;
        }
        catch (DbException ex)
        {
            // Database errors during the run get the same code as a failed setup.
            return Ende(Rueckgabewert.Einstellungsfehler, ex.Message);
        }
    }

    private static int Ende(Rueckgabewert wert, string meldung)
    {
        // Writes "code text: message" to standard error.
        Console.Error.WriteLine($"{wert.Text()}: {meldung}");
        return (int)wert;
    }
}
