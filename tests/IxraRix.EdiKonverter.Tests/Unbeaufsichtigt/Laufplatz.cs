using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Unbeaufsichtigt;

/// <summary>
/// Ein Basisordner je Test mit echtem Speicher (Partner, Konverter, Konfigurationen) und den Läufen
/// durch <see cref="Konverteraufruf"/>; die Lizenz baut der Test selbst.
/// </summary>
public abstract class Laufplatz : IDisposable
{
    /// <summary>CSV mit Artikel und Name nach fester Länge.</summary>
    protected const string Csv = Runtime.RunnerTests.Definition;

    /// <summary>Der Beginn jedes Laufs.</summary>
    protected static readonly DateTime Jetzt = new(2026, 5, 4, 10, 30, 0);

    /// <summary>Gültig mit allen Modulen.</summary>
    protected static readonly Lizenzstatus Voll = Lizenz(Lizenzmodul.Edifact, Lizenzmodul.JsonXml, Lizenzmodul.Zugferd);

    protected readonly string Basis = Directory.CreateTempSubdirectory("IxraRixLauf-").FullName;
    protected readonly SqliteKonfigurationsSpeicher Speicher;
    private readonly int _partner;

    protected Laufplatz()
    {
        // Die Meldungen deutsch, was andere Tests auch mit Sprache.Setze umstellen.
        System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("de");
        Directory.CreateDirectory(Pfad("data"));
        Speicher = new SqliteKonfigurationsSpeicher(Pfad("data", "IxraRix.EdiKonverter.db"));
        _partner = Speicher.SpeicherePartner(new Partner { Firmenname = "Muster GmbH", Gln = "4012345000009" }).Id;
    }

    public void Dispose() => Directory.Delete(Basis, recursive: true);

    protected static Lizenzstatus Lizenz(params Lizenzmodul[] module) => new(true, "", "TEST", new DateTime(2027, 12, 31))
    {
        Stichtag = Jetzt.Date,
        Module = module.ToDictionary(m => m, _ => new DateTime(2027, 12, 31)),
    };

    protected string Pfad(params string[] teile) => Path.Combine([Basis, .. teile]);

    /// <summary>Schreibt eine Datei unter dem Basisordner, ihr Ordner wird angelegt.</summary>
    protected string Datei(string relativ, string text, DateTime? geaendert = null)
    {
        var pfad = Pfad(relativ);
        Directory.CreateDirectory(Path.GetDirectoryName(pfad)!);
        File.WriteAllText(pfad, text);
        if (geaendert is { } zeit) File.SetLastWriteTime(pfad, zeit);
        return pfad;
    }

    /// <summary>
    /// Konverter und Konfiguration: Eingabe <c>ein/*.csv</c>, Ausgabe <c>aus/bestellung.txt</c>,
    /// beide relativ zum Basisordner.
    /// </summary>
    protected Konfiguration Konfiguration(string definition = Csv, Action<Konfiguration>? setze = null)
    {
        var name = "K" + Speicher.AlleKonverter().Count;
        Speicher.SpeichereKonverter(new Konverter { Name = name, Definition = definition });
        var konfiguration = new Konfiguration
        {
            PartnerId = _partner, KonverterName = name, Richtung = Richtung.Outbound,
            Eingabedatei = Path.Combine("ein", "*.csv"), Ausgabedatei = Path.Combine("aus", "bestellung.txt"),
        };
        setze?.Invoke(konfiguration);
        return Speicher.SpeichereKonfiguration(konfiguration);
    }

    protected Laufergebnis Fuehre(int id, Lizenzstatus? lizenz = null, IMailversand? versand = null,
        TimeSpan? wartezeit = null) =>
        new Konverteraufruf(Speicher, () => Jetzt, basisordner: Basis)
        {
            Lizenz = lizenz ?? Voll,
            Mailversand = versand ?? new Mailweiche(),
            Wartezeit = wartezeit ?? TimeSpan.FromSeconds(5),
        }.Fuehre(id);

    /// <summary>Die Protokolldateien des Laufs im Standardordner.</summary>
    protected string[] Logs() => Directory.Exists(Pfad("temp")) ? Directory.GetFiles(Pfad("temp"), "*.LOG") : [];
}
