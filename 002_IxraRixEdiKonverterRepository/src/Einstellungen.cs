using System.Text.Json;

namespace IxraRix.EdiKonverter.Repository;

/// <summary>
/// Wo IxraRix.EdiKonverter seine Daten hat.
///
/// Die Pfade zur Datenbank und zum Lizenzordner stehen in
/// <see cref="Dateiname"/> im Basisordner. Fehlt die Datei, gelten die
/// Vorgaben <c>data\IxraRix.EdiKonverter.db</c> und <c>Lizenz</c>. Relative
/// Pfade gelten relativ zum Basisordner.
/// </summary>
public class Einstellungen
{
    public const string Dateiname = "IxraRix.EdiKonverter.json";

    /// <summary>
    /// Umgebungsvariable, die den Basisordner vorgibt. Ist sie nicht gesetzt,
    /// gilt der Ordner über dem Programmordner.
    /// </summary>
    public const string BasisordnerVariable = "IXRARIX_EDIKONVERTER_HOME";

    public static Einstellungen Lade(string? basisordner = null)
    {
        // The base is made absolute first, because the paths below are resolved against it. A
        // relative argument depends on the current working directory.
        basisordner = Path.GetFullPath(basisordner ?? BestimmeBasisordner());

        var datei = Path.Combine(basisordner, Dateiname);

        Einstellungen? gelesen = null;
        if (File.Exists(datei))
        {
            // A file containing only "null" yields null, and the defaults apply. Malformed JSON
            // throws. Properties missing from the file keep their initializer values.
            gelesen = JsonSerializer.Deserialize<Einstellungen>(File.ReadAllText(datei));
        }

        var ergebnis = gelesen ?? new Einstellungen();
        // Set after reading, so a Basisordner in the file never takes effect.
        ergebnis.Basisordner = basisordner;
        // Absolute paths stay as given. Example: "data\x.db" with base C:\G becomes
        // C:\G\data\x.db.
        ergebnis.Datenbank = Path.GetFullPath(ergebnis.Datenbank, basisordner);
        ergebnis.Lizenzordner = Path.GetFullPath(ergebnis.Lizenzordner, basisordner);
        return ergebnis;
    }

    public static string BestimmeBasisordner()
    {
        var vorgabe = Environment.GetEnvironmentVariable(BasisordnerVariable);
        if (string.IsNullOrWhiteSpace(vorgabe))
        {
            // Eine Ebene über dem Programmordner.
            return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, ".."));
        }

        // A relative value in the variable resolves against the current working directory.
        return Path.GetFullPath(vorgabe.Trim());
    }

    public string Basisordner { get; private set; } = "";

    /// <summary>
    /// Relativ zu <see cref="Basisordner"/>, wenn nicht absolut angegeben.
    /// </summary>
    public string Datenbank { get; set; } = Path.Combine("data", "IxraRix.EdiKonverter.db");

    public string Lizenzordner { get; set; } = "Lizenz";

    public string Lizenzdatei => Path.Combine(Lizenzordner, "license.dat");
}
