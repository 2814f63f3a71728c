using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxraRix.EdiKonverter.Edifact.Directories
{
    /// <summary>
    /// Eine mitgelieferte Verzeichnisausgabe mit ihrer Anzeige.
    /// </summary>
    public sealed record Verzeichnisausgabe(string Ausgabe, string Anzeige)
    {
        public override string ToString() => Anzeige;
    }

    /// <summary>
    /// Die mitgelieferten Verzeichnisse: Sie liegen neben der Anwendung im Ordner
    /// <c>Directories</c>, jede Ausgabe im eigenen Unterordner <c>D&lt;Ausgabe&gt;</c>,
    /// das Dienstverzeichnis im Unterordner <c>S3</c>.
    /// </summary>
    public static class Verzeichnisse
    {
        /// <summary>D.01B — die Vorgabeausgabe.</summary>
        public const string Vorgabe = "01B";

        /// <summary>
        /// Resolved against the application's base directory. It must stay above Verfuegbar,
        /// because static initialisers run in textual order and Ermittle reads it.
        /// </summary>
        private static readonly string Wurzel = Path.Combine(AppContext.BaseDirectory, "Directories");

        /// <summary>
        /// Matches folder names such as "D01B" or "d96a"; the release is then stored upper case.
        /// </summary>
        private static readonly Regex Ordnername = new(@"^D(?<ausgabe>\d{2}[A-Z])$",
            RegexOptions.IgnoreCase);

        /// <summary>Die mitgelieferten Ausgaben, älteste zuerst.</summary>
        public static IReadOnlyList<Verzeichnisausgabe> Verfuegbar { get; } = Ermittle();

        /// <summary>
        /// Runs once at type initialisation, so later folders are not seen. A missing root gives an
        /// empty list, and Fuer then always falls back to the default.
        /// </summary>
        private static List<Verzeichnisausgabe> Ermittle()
        {
            if (!Directory.Exists(Wurzel)) return new();
            return Directory.EnumerateDirectories(Wurzel)
                .Select(ordner => Ordnername.Match(Path.GetFileName(ordner)))
                .Where(treffer => treffer.Success)
                .Select(treffer => treffer.Groups["ausgabe"].Value.ToUpperInvariant())
                .OrderBy(Jahr)
                .ThenBy(ausgabe => ausgabe[2])      // je Jahr A vor B
                .Select(ausgabe => new Verzeichnisausgabe(ausgabe, Anzeige(ausgabe))).ToList();
        }

        /// <summary>Das Erscheinungsjahr aus den ersten beiden Ziffern der Ausgabe.</summary>
        private static int Jahr(string ausgabe)
        {
            // Two digits below 90 fall in the 2000s: "01B" gives 2001, "96A" gives 1996.
            var jahr = int.Parse(ausgabe[..2]);
            return jahr < 90 ? 2000 + jahr : 1900 + jahr;
        }

        /// <summary>
        /// Die Ausgabe in der Schreibweise, mit der sie zitiert wird: <c>EANCOM 1997 – D.96A</c>,
        /// <c>EANCOM 2002 – D.01B</c>.
        /// </summary>
        public static string Anzeige(string ausgabe) => ausgabe.ToUpperInvariant() switch
        {
            "96A" => "EANCOM 1997 – D.96A",
            Vorgabe => "EANCOM 2002 – D.01B",
            _ => $"D.{ausgabe.ToUpperInvariant()}"
        };

        /// <summary>Die Ausgabe eines Verzeichnisses — ohne Release D.01B.</summary>
        public static string Ausgabe(EdifactDirectory verzeichnis)
        {
            // Strips the leading "D": "D96A" gives "96A", and an empty release gives the default
            // "01B".
            var nummer = verzeichnis.Release.TrimStart('D', 'd');
            return nummer.Length > 0 ? nummer.ToUpperInvariant() : Vorgabe;
        }

        /// <summary>Ob ein mitgeliefertes Verzeichnis zur Ausgabe vorliegt.</summary>
        public static bool IstVorhanden(string ausgabe) =>
            Verfuegbar.Any(v => v.Ausgabe.Equals(ausgabe, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Die Vorgabe D.01B und das Dienstverzeichnis im Hintergrund vorab einlesen.
        /// </summary>
        public static Task Vorladen() => Task.Run(() =>
        {
            // A failed Lazy keeps its exception, so a later access to S3 throws the same error
            // again.
            try { Fuer(Vorgabe); _ = S3.Value; }
            catch (Exception) { }                 // Fehler zeigen sich beim späteren Zugriff
        });

        /// <summary>
        /// Das Verzeichnis einer Ausgabe — einmal eingelesen, danach gehalten.
        /// Bei einer unbekannten oder fehlenden Ausgabe das Vorgabe-Verzeichnis.
        /// </summary>
        public static EdifactDirectory Fuer(string ausgabe)
        {
            // An unknown or null release falls back to the default and is never cached under its
            // own name.
            var name = IstVorhanden(ausgabe) ? ausgabe.ToUpperInvariant() : Vorgabe;
            // The Lazy makes the loader run once per release even when threads race in GetOrAdd;
            // the folder is "D01B" and the file release "d01b".
            return Geladen.GetOrAdd(name, _ => new Lazy<EdifactDirectory>(
                () => new UntdidCsvLoader().Load(Path.Combine(Wurzel, "D" + name), "d" + name.ToLowerInvariant())))
                .Value;
        }

        /// <summary>
        /// Das Dienstverzeichnis s3 der Syntax aus dem Unterordner <c>S3</c>.
        /// </summary>
        public static EdifactDirectory Dienst => S3.Value;

        private static readonly ConcurrentDictionary<string, Lazy<EdifactDirectory>> Geladen =
            new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Loaded on first use through Dienst or Vorladen; "s3" must match file names such as
        /// EDSD.s3.csv.
        /// </summary>
        private static readonly Lazy<EdifactDirectory> S3 = new(() =>
            new UntdidCsvLoader().LoadService(Path.Combine(Wurzel, "S3"), "s3"));
    }
}
