/*
 * Runs one stored conversion configuration from start to finish and records the run. Fuehre builds
 * the run protocol and calls Wandle, which loads the configuration and takes a per-key run lock.
 * Under that lock WandleGesperrt interprets the definition, checks the licence, converts the first
 * matching input, picks a free output name, writes through temporary files and can archive the
 * input. The private Laufdaten object carries the loaded configuration and engine back to Fuehre.
 * Fuehre then writes the log file, sends the notification and stores the protocol, in that order.
 * The handled failures come back as a Laufergebnis with a Rueckgabewert code instead of an
 * exception.
 */
using System.Diagnostics;
using System.IO;
using IxraRix.EdiKonverter.Dsl;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact;
using IxraRix.EdiKonverter.Pdf;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Der Ablauf eines Laufs: eine Konfiguration laden, wandeln,
/// Ausgabedateien schreiben, ein <see cref="Laufergebnis"/> liefern und
/// das Laufprotokoll fuellen.
/// </summary>
public class Konverteraufruf
{
    /// <summary>
    /// Wartezeit, wenn nichts anderes festgelegt ist: 10 Minuten.
    /// </summary>
    public static readonly TimeSpan StandardWartezeit = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Upper bound on counter draws when searching for a free output name, for the main output and
    /// the extra output alike; after 1000 occupied names the run ends with Dateifehler instead of
    /// looping on.
    /// </summary>
    private const int MaxVersuche = 1000;

    private readonly IKonfigurationsSpeicher _speicher;
    /// <summary>
    /// Clock used only for protokoll.Beginn; output names, log name, archive name and every cleanup
    /// cut-off derive from that one timestamp.
    /// </summary>
    private readonly Func<DateTime> _jetzt;
    /// <summary>
    /// Written unchanged into every protocol as its origin.
    /// </summary>
    private readonly string _herkunft;
    /// <summary>
    /// Absolute folder against which relative configuration paths, the lock folder, the log folder
    /// and the cleanup limits are resolved.
    /// </summary>
    private readonly string _basisordner;

    /// <summary>
    /// Lizenzstand; entscheidet mit <see cref="Lizenzbedarf"/>, ob eine
    /// Konfiguration laufen darf.
    /// </summary>
    public required Lizenzstatus Lizenz { get; init; }

    /// <summary>Wartezeit bei laufendem Vorgaenger.</summary>
    public TimeSpan Wartezeit { get; init; } = StandardWartezeit;

    /// <summary>
    /// Versand der Benachrichtigungen; Vorgabe ist <see cref="Mailweiche"/>.
    /// </summary>
    public IMailversand Mailversand { get; init; } = new Mailweiche();

    public Konverteraufruf(
        IKonfigurationsSpeicher speicher,
        Func<DateTime>? jetzt = null,
        string herkunft = "Kommandozeile",
        string? basisordner = null)
    {
        _speicher = speicher;
        // Without an injected clock, local time is used.
        _jetzt = jetzt ?? (() => DateTime.Now);
        _herkunft = herkunft;
        // Made absolute once here, so every later path built from it and every message naming it
        // shows the full path.
        _basisordner = Path.GetFullPath(
            basisordner ?? Einstellungen.BestimmeBasisordner());
    }

    /// <summary>Faehrt eine Konfiguration; schreibt auch das Protokoll.</summary>
    public Laufergebnis Fuehre(int konfigurationsId)
    {
        // Beginn is taken once at the start and reused as jetzt throughout WandleGesperrt and
        // SchreibeLog.
        var protokoll = new Laufprotokoll
        {
            KonfigurationId = konfigurationsId,
            Beginn = _jetzt(),
            Herkunft = _herkunft,
        };

        // Konfiguration und Engine fuer Benachrichtigung und Logdatei
        // nachfuehren.
        var laufdaten = new Laufdaten();

        // Measures Wandle plus log writing; the log file gets the time before writing, and the
        // stored protocol gets the later value set below.
        var uhr = Stopwatch.StartNew();
        // Wandle returns every handled failure as a result; daten stays partly filled when it
        // stops early.
        var ergebnis = Wandle(konfigurationsId, protokoll, laufdaten);

        // Logdatei wird nach jedem Lauf geschrieben, Erfolg ebenso wie
        // Fehler. Vor der Benachrichtigung, damit die Mail
        // den Pfad nennen kann; ohne ladbare Konfiguration gibt es
        // weder Logordner noch Partner, also auch kein Log.
        if (laufdaten.Konfiguration is { } geladeneKonfiguration)
        {
            // Returns a copy of the result whose message carries the cleanup notes and the log
            // path; Wert is unchanged.
            ergebnis = SchreibeLog(ergebnis, geladeneKonfiguration,
                protokoll, laufdaten, uhr.Elapsed);
        }

        // Overwrites the Dauer set in SchreibeLog so the stored protocol includes the time spent
        // writing the log.
        protokoll.Dauer = uhr.Elapsed;

        // A notification needs a loaded configuration whose Benachrichtigung is not Aus.
        if (laufdaten.Konfiguration is { } konfiguration
            && konfiguration.Benachrichtigung
                != Benachrichtigungsart.Aus)
        {
            ergebnis = Benachrichtige(ergebnis, konfiguration, protokoll);
        }

        // Code and message are copied only now, so the stored protocol contains the log and
        // notification notes.
        protokoll.Rueckgabewert = (int)ergebnis.Wert;
        protokoll.Meldung = ergebnis.Meldung;

        try
        {
            // Storing the protocol and pruning old runs share one try; a failure in either only
            // appends a note.
            _speicher.SchreibeLauf(protokoll);

            // Aufraeumen nach ProtokollTage der globalen Konfiguration,
            // 0 = behalten.
            var tage = _speicher.LadeGlobaleKonfiguration().ProtokollTage;
            // A value of 0 or less keeps all runs. With 30, runs that began more than 30 days
            // before this run's Beginn are deleted.
            if (tage > 0)
            {
                _speicher.LoescheLaeufeVor(
                    protokoll.Beginn.AddDays(-tage));
            }
        }
        catch (Exception ex)
            when (ex is System.Data.Common.DbException or InvalidOperationException or IOException)
        {
            // A storage failure never changes Wert; the caller still gets the conversion's code
            // with the note appended.
            return ergebnis with
            {
                Meldung = ergebnis.Meldung + Environment.NewLine
                    + string.Format(Texte.A_ProtokollNichtGeschrieben, ex.Message),
            };
        }

        return ergebnis;
    }

    /// <summary>
    /// Sends the notification and appends any text it returns. Database or invalid-operation
    /// errors, including those from loading the global configuration, become a not-sent note, so
    /// the run's code stays as it was.
    /// </summary>
    private Laufergebnis Benachrichtige(
        Laufergebnis ergebnis, Konfiguration konfiguration,
        Laufprotokoll protokoll)
    {
        string? nachtrag;
        try
        {
            nachtrag = Benachrichtigung.Versende(
                Mailversand, _speicher.LadeGlobaleKonfiguration(),
                konfiguration, protokoll, ergebnis);
        }
        catch (Exception ex)
            when (ex is System.Data.Common.DbException or InvalidOperationException)
        {
            // Ein Versandfehler aendert das Ergebnis des Laufs nicht.
            nachtrag = string.Format(
                Texte.B_NichtGesendet, konfiguration.Empfaenger, ex.Message);
        }

        // A null or empty return from Versende leaves the result untouched.
        return nachtrag is { Length: > 0 } vermerk
            ? ergebnis with
            {
                Meldung = ergebnis.Meldung + Environment.NewLine + vermerk,
            }
            : ergebnis;
    }

    /// <summary>
    /// Raeumt den Logordner auf und schreibt die Logdatei des Laufs.
    /// </summary>
    private Laufergebnis SchreibeLog(
        Laufergebnis ergebnis, Konfiguration konfiguration,
        Laufprotokoll protokoll, Laufdaten daten, TimeSpan dauer)
    {
        // The same start time decides which old logs are deleted and names the new log file.
        var beginn = protokoll.Beginn;

        // Logordner erst aufraeumen, dann schreiben: die Datei des
        // neuen Laufs ist frisch und trifft die eigene Sperre nicht.
        var meldung = ergebnis.Meldung;
        // A failed cleanup is noted but does not prevent the log from being written afterwards.
        try
        {
            // Resolves the configured log folder against the base folder; the resolved path is
            // also used in the protected-files note.
            var ordner = Lauflog.Ordner(konfiguration.Logordner, _basisordner);
            var aufgeraeumt = Lauflog.RaeumeAuf(
                ordner, konfiguration.LogTage, beginn, _basisordner);
            // Counts of deleted and protected files are reported only when non-zero, each with the
            // configured LogTage.
            if (aufgeraeumt.Geloescht.Count > 0)
            {
                meldung += Environment.NewLine
                    + string.Format(Texte.A_LogsGeloescht,
                        aufgeraeumt.Geloescht.Count,
                        konfiguration.LogTage);
            }

            if (aufgeraeumt.Geschuetzt.Count > 0)
            {
                meldung += Environment.NewLine
                    + string.Format(Texte.A_LogsGeschuetzt,
                        aufgeraeumt.Geschuetzt.Count,
                        konfiguration.LogTage,
                        ordner,
                        _basisordner);
            }
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException
                or ArgumentException or NotSupportedException)
        {
            meldung += Environment.NewLine
                + string.Format(Texte.A_LogsNichtAufgeraeumt, ex.Message);
        }

        // These fields are set before Lauflog.Text so the log shows code, duration and the message
        // with cleanup notes; the log path itself is not in the file.
        protokoll.Dauer = dauer;
        protokoll.Rueckgabewert = (int)ergebnis.Wert;
        protokoll.Meldung = meldung;

        try
        {
            // Ausgabedatei is set only after a successful write, so an empty value means no output
            // existed and null is passed.
            var ausgabe = protokoll.Ausgabedatei.Length > 0
                ? protokoll.Ausgabedatei : null;
            var log = Lauflog.Pfad(konfiguration, ausgabe, _basisordner, beginn);
            // Engine is null when the run stopped before conversion began; empty lists then stand
            // in for warnings, user errors and IF statistics.
            Lauflog.Schreibe(log, Lauflog.Text(protokoll,
                daten.Engine?.Warnungen ?? Array.Empty<string>(),
                daten.Engine?.Anwenderfehler ?? Array.Empty<string>(),
                daten.Engine?.IfStatistik ?? Array.Empty<IfAuswertung>()));
            // The path is appended only after a successful write, which lets the notification name
            // it.
            meldung += Environment.NewLine
                + string.Format(Texte.A_Log, log);
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException
                or ArgumentException or NotSupportedException)
        {
            meldung += Environment.NewLine
                + string.Format(Texte.A_LogNichtGeschrieben, ex.Message);
        }

        return ergebnis with { Meldung = meldung };
    }

    private Laufergebnis Wandle(
        int konfigurationsId, Laufprotokoll protokoll, Laufdaten daten)
    {
        // A missing configuration returns before daten.Konfiguration is set, so Fuehre writes
        // neither log nor notification.
        var roh = _speicher.LadeKonfiguration(konfigurationsId);
        if (roh is null)
        {
            return new Laufergebnis(
                Rueckgabewert.KonfigurationNichtGefunden,
                string.Format(Texte.A_KonfigurationFehlt, konfigurationsId));
        }

        // Relative Pfade gegen den Basisordner aufloesen.
        var konfiguration = roh.MitBasis(_basisordner);
        // From here every outcome, including lock and file errors, gets a log file and a
        // notification.
        daten.Konfiguration = konfiguration;
        var partner = _speicher.LadePartner(konfiguration.PartnerId);
        // An unknown partner leaves the protocol's partner empty.
        protokoll.Partner = partner?.ToString() ?? "";
        protokoll.Konverter = konfiguration.KonverterName;
        protokoll.Eingabedatei = konfiguration.Eingabedatei;

        // Laufsperre je Schluessel; wartet hoechstens Wartezeit auf einen
        // laufenden Vorgaenger.
        Laufsperre? sperre;
        try
        {
            // Warte returns null when the lock could not be taken within Wartezeit.
            sperre = Laufsperre.Warte(_basisordner,
                Laufsperre.Schluessel(konfiguration), Wartezeit);
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException)
        {
            // I/O or access errors concern the lock folder, which the message names.
            return new Laufergebnis(
                Rueckgabewert.Dateifehler,
                string.Format(Texte.A_SperrordnerNichtBeschreibbar,
                    konfiguration, Laufsperre.Ordner(_basisordner), ex.Message));
        }
        catch (Exception ex)
            when (ex is ArgumentException or NotSupportedException)
        {
            // Argument and not-supported errors are reported together with the configured input
            // path.
            return new Laufergebnis(
                Rueckgabewert.Dateifehler,
                string.Format(Texte.A_EingabeKeinPfad,
                    konfiguration, konfiguration.Eingabedatei, ex.Message));
        }

        // Another run held the lock for the whole wait; the message gives the wait in whole
        // seconds, 600 with the default of 10 minutes.
        if (sperre is null)
        {
            return new Laufergebnis(
                Rueckgabewert.LaeuftBereits,
                string.Format(Texte.A_LaeuftBereits, konfiguration,
                    konfiguration.Eingabedatei,
                    (int)Wartezeit.TotalSeconds));
        }

        // The lock is released on every exit from the block, including exceptions thrown by
        // WandleGesperrt.
        using (sperre)
        {
            // A wait under one second adds no note; 75.8 seconds adds a note with 75, since the
            // cast truncates.
            var ergebnis = WandleGesperrt(
                konfiguration, partner, protokoll, daten);

            // Hat der Lauf auf einen Vorgaenger gewartet, steht das in
            // der Meldung.
            return sperre.Gewartet < TimeSpan.FromSeconds(1)
                ? ergebnis
                : ergebnis with
                {
                    Meldung = ergebnis.Meldung + Environment.NewLine
                        + string.Format(Texte.A_Gewartet,
                            (int)sperre.Gewartet.TotalSeconds),
                };
        }
    }

    private Laufergebnis WandleGesperrt(
        Konfiguration konfiguration, Partner? partner,
        Laufprotokoll protokoll, Laufdaten daten)
    {
        // The converter is looked up by the name stored in the configuration.
        var konverter = _speicher.LadeKonverter(konfiguration.KonverterName);
        if (konverter is null)
        {
            return new Laufergebnis(
                Rueckgabewert.KonverterNichtGefunden,
                string.Format(Texte.A_KonverterFehlt, konfiguration,
                    konfiguration.KonverterName));
        }

        KonverterDefinition definition;
        try
        {
            // Syntax errors stop the run before anything is read; other diagnostics are checked
            // next.
            definition = new DslInterpreter().Interpret(konverter.Definition);
        }
        catch (DslSyntaxException ex)
        {
            return new Laufergebnis(
                Rueckgabewert.FehlerInDefinition,
                string.Format(Texte.A_KonverterSyntax, konverter.Name, ex.Message));
        }

        // Each diagnostic is listed on its own line, indented by two spaces.
        if (definition.Diagnostics.Count > 0)
        {
            return new Laufergebnis(
                Rueckgabewert.FehlerInDefinition,
                string.Format(Texte.A_KonverterFehler, konverter.Name)
                    + Environment.NewLine
                    + string.Join(Environment.NewLine,
                        definition.Diagnostics.Select(d => $"  {d}")));
        }

        // Systemwerte aus Partner und Absender-GLN vorbelegen.
        foreach (var (schluessel, wert) in Systemkonstanten.Fuer(partner, konfiguration.AbsenderGln))
        {
            // The indexer overwrites existing keys, so these values win over any entry of the same
            // name already present.
            definition.Global.Systemwerte[schluessel] = wert;
        }

        // Lizenzbedarf vor der Wandlung pruefen.
        var fehlt = Lizenzbedarf.Fehlt(Lizenz, definition, konfiguration.Ausgabeart);
        // A non-empty text names what the licence lacks; null or an empty string lets the run
        // continue.
        if (fehlt is { Length: > 0 })
        {
            return new Laufergebnis(Rueckgabewert.Lizenzfehler, $"{konfiguration}: {fehlt}");
        }

        var ausgabename = konfiguration.Ausgabedatei;

        // Both flags are decided from the output pattern before any file is touched, and they
        // steer the existence checks below.
        var mitZaehler = Ausgabename.HatZaehler(ausgabename);
        var mitRechnungsnummer = Ausgabename.HatRechnungsnummer(ausgabename);
        var jetzt = protokoll.Beginn;
        IReadOnlyList<string> gefunden;
        string? erste;
        try
        {
            // All matching files are found, but only the first is converted; the count is used at
            // the end for the waiting note.
            gefunden = Eingabedateien.Passende(konfiguration.Eingabedatei);
            erste = gefunden.FirstOrDefault();
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException
                or ArgumentException)
        {
            return new Laufergebnis(
                Rueckgabewert.Dateifehler,
                string.Format(Texte.A_EingabeNichtLesbar,
                    konfiguration, konfiguration.Eingabedatei, ex.Message));
        }

        // Nothing found: the message splits a pattern into folder and file name, otherwise it
        // names the plain path.
        if (erste is not { } eingabe)
        {
            return new Laufergebnis(
                Rueckgabewert.EingabedateiFehlt,
                Eingabename.IstMuster(konfiguration.Eingabedatei)
                    ? string.Format(
                        Texte.A_KeineDateiZumMuster,
                        konfiguration,
                        Path.GetDirectoryName(konfiguration.Eingabedatei),
                        Path.GetFileName(konfiguration.Eingabedatei))
                    : string.Format(
                        Texte.A_EingabedateiFehlt,
                        konfiguration, konfiguration.Eingabedatei));
        }

        // The protocol now records the actual file instead of the configured pattern.
        protokoll.Eingabedatei = eingabe;

        // Ohne Zaehler und Rechnungsnummer wird eine vorhandene Zieldatei
        // nicht ueberschrieben.
        if (!mitZaehler && !mitRechnungsnummer
            && File.Exists(Ausgabename.Bilde(ausgabename, 0, jetzt)))
        {
            // Checked before reading the input, so a fixed target name that already exists stops
            // the run without any conversion.
            return new Laufergebnis(
                Rueckgabewert.AusgabedateiVorhanden,
                string.Format(Texte.A_AusgabeVorhanden, konfiguration,
                    Ausgabename.Bilde(ausgabename, 0, jetzt)));
        }

        // Lies liefert den tatsaechlichen Zeichensatz der Eingabe.
        var eingabezeichensatz = Dateizeichensatz.Latin1;
        // The engine goes into daten before reading, so even a failed read or conversion logs its
        // lists.
        var engine = new MappingEngine(definition);
        daten.Engine = engine;
        var text = "";
        Wandlung wandlung;
        try
        {
            // Lies also reports the character set actually read, which later serves when encoding
            // the output.
            text = Dateizeichen.Lies(eingabe, konfiguration.EingabeZeichensatz, out eingabezeichensatz);
            wandlung = engine.Wandle(text);
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException)
        {
            return new Laufergebnis(
                Rueckgabewert.Dateifehler,
                string.Format(Texte.A_DateiNichtLesbar,
                    konfiguration, eingabe, ex.Message));
        }
        catch (Exception ex)
            when (ex is InvalidOperationException or NotSupportedException)
        {
            // Invalid-operation or not-supported errors from reading or converting count as
            // conversion errors, not file errors.
            return new Laufergebnis(
                Rueckgabewert.Wandlungsfehler,
                $"{konfiguration}: {ex.Message}");
        }

        protokoll.Quellsaetze = wandlung.Quellsaetze;
        protokoll.Zielsaetze = wandlung.Zielsaetze;

        // Lizenzbedarf nach dem Inhalt von Eingabe und Ausgaben.
        var nachInhalt = Lizenzbedarf.FehltNachInhalt(Lizenz, new[] { text, wandlung.Ausgabe, wandlung.Zusatz?.Ausgabe });
        // Input text and both outputs are checked; without an extra output a null entry is passed.
        if (nachInhalt is { Length: > 0 })
        {
            return new Laufergebnis(Rueckgabewert.Lizenzfehler, $"{konfiguration}: {nachInhalt}");
        }

        // Befunde der Verzeichnispruefung gehen als Warnungen und Fehler
        // an die Engine.
        var pruefung = Verzeichnispruefung.Pruefe(definition, konverter.Verzeichnis, text, wandlung.Ausgabe);
        // The findings are handed to the engine, whose lists feed the log file.
        engine.Melde(pruefung.Warnungen, pruefung.Fehler);

        // Any user error ends the run before encoding, so no output is written.
        if (wandlung.Anwenderfehler.Count > 0)
        {
            return new Laufergebnis(
                Rueckgabewert.Anwenderfehler,
                string.Format(Texte.A_Anwenderfehler, konfiguration,
                    wandlung.Anwenderfehler.Count)
                + Environment.NewLine
                + Aufzaehlung(wandlung.Anwenderfehler));
        }

        // Encoding runs before a name is chosen, so an encoding failure uses no counter number.
        byte[] bytes;
        byte[]? zusatzbytes = null;
        try
        {
            // For ZugferdPdf the output is encoded as UTF-8 and wrapped in a PDF with the run's start
            // time. The extra output is always written as plain bytes in the configured character
            // set.
            bytes = konfiguration.Ausgabeart == Ausgabeart.ZugferdPdf
                ? ZugferdPdf.Erzeuge(
                    Dateizeichen.Ausgabebytes(wandlung.Ausgabe,
                        Dateizeichensatz.Utf8, Dateizeichensatz.Latin1),
                    protokoll.Beginn)
                : Dateizeichen.Ausgabebytes(wandlung.Ausgabe,
                    konfiguration.AusgabeZeichensatz, eingabezeichensatz);

            if (wandlung.Zusatz is { } zusatz)
            {
                zusatzbytes = Dateizeichen.Ausgabebytes(
                    zusatz.Ausgabe, konfiguration.AusgabeZeichensatz,
                    eingabezeichensatz);
            }
        }
        catch (InvalidOperationException ex)
        {
            return new Laufergebnis(Rueckgabewert.Wandlungsfehler,
                $"{konfiguration}: {ex.Message}");
        }

        string? rechnungsnummer = null;
        if (mitRechnungsnummer)
        {
            // Aus returns the number or null plus a text that explains the failure; that text goes
            // into the message.
            var (gelesen, info) = Rechnungsnummer.Aus(wandlung.Ausgabe);
            if (gelesen is null)
            {
                return new Laufergebnis(
                    Rueckgabewert.Wandlungsfehler,
                    string.Format(Texte.A_Rechnungsnummer, konfiguration, info));
            }
            rechnungsnummer = gelesen;
        }

        // Without a counter this is the final name; counter 0 is only a placeholder.
        var ziel = Ausgabename.Bilde(ausgabename, 0, jetzt, rechnungsnummer);
        var nummer = 0;
        if (mitZaehler)
        {
            // Zaehler ziehen, bis ein freier Name gefunden ist.
            var versuche = 0;
            // Each pass draws a new number from storage. If the names for 7 and 8 exist and the
            // draws give 7, 8 and 9, the third pass settles on 9.
            do
            {
                nummer = _speicher.NaechsterZaehler(konfiguration.Id);
                ziel = Ausgabename.Bilde(ausgabename, nummer, jetzt, rechnungsnummer);
            }
            while (File.Exists(ziel) && ++versuche < MaxVersuche);

            // Still taken after 1000 draws; numbers drawn so far are consumed. A name with an
            // invoice number but no counter is refused when it exists.
            if (File.Exists(ziel))
            {
                return new Laufergebnis(
                    Rueckgabewert.Dateifehler,
                    string.Format(
                        Texte.A_KeineFreieAusgabe,
                        konfiguration, MaxVersuche, ziel));
            }
        }
        else if (mitRechnungsnummer && File.Exists(ziel))
        {
            // zwei Ergebnisse derselben Rechnungsnummer: nichts überschreiben
            return new Laufergebnis(
                Rueckgabewert.AusgabedateiVorhanden,
                string.Format(Texte.A_AusgabeVorhanden, konfiguration, ziel));
        }

        // The extra output's name is settled before any byte is written, so its conflicts stop the
        // run with nothing on disk.
        string? zieldateiZusatz = null;
        if (wandlung.Zusatz is { } zusatzziel)
        {
            var zusatzname = ZusatzName(
                zusatzziel.Name, ziel, mitZaehler, nummer, konfiguration, jetzt, rechnungsnummer);
            if (zusatzname.Fehler is { } fehler)
            {
                return fehler;
            }

            zieldateiZusatz = zusatzname.Name;
        }

        // Erst in Temporaerdateien schreiben, dann umbenennen.
        var zieltemp = ziel + ".tmp";
        // Both temporary names are the final names plus .tmp.
        var zusatztemp = zieldateiZusatz is null ? null : zieldateiZusatz + ".tmp";
        try
        {
            // Creates the target folders of both outputs; OfType skips the missing extra name.
            foreach (var datei in new[] { ziel, zieldateiZusatz }.OfType<string>())
            {
                var ordner = Path.GetDirectoryName(Path.GetFullPath(datei));
                if (!string.IsNullOrEmpty(ordner))
                {
                    Directory.CreateDirectory(ordner);
                }
            }

            // Both temporary files are written before either is renamed, so a write failure leaves
            // no final file.
            File.WriteAllBytes(zieltemp, bytes);
            if (zusatztemp is not null)
            {
                File.WriteAllBytes(zusatztemp, zusatzbytes!);
            }

            // File.Move without overwrite throws IOException if the target appeared meanwhile; the
            // catch below handles that.
            File.Move(zieltemp, ziel);
            if (zusatztemp is not null)
            {
                File.Move(zusatztemp, zieldateiZusatz!);
            }
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException)
        {
            // Temporaerdateien entfernen.
            foreach (var rest in new[] { zieltemp, zusatztemp }.OfType<string>())
            {
                // Removing leftovers is best effort; a failure here is ignored so the original
                // error is reported.
                try { File.Delete(rest); }
                catch (Exception err) when (err is IOException or UnauthorizedAccessException) { }
            }
            // Die Meldung nennt die Datei, die nicht geschrieben wurde.
            var nichtGeschrieben = File.Exists(ziel) ? zieldateiZusatz : ziel;
            // If the main file already exists, the failing step was the extra file, so the message
            // names that one.
            return new Laufergebnis(
                Rueckgabewert.Dateifehler,
                string.Format(Texte.A_NichtSchreibbar, konfiguration, nichtGeschrieben, ex.Message));
        }

        // Set only after success; SchreibeLog treats an empty value as no output.
        protokoll.Ausgabedatei = ziel;

        var meldung = string.Format(
            Texte.A_Gewandelt,
            konfiguration,
            partner,
            eingabe,
            ziel,
            wandlung.Quellsaetze,
            wandlung.Zielsaetze);
        if (zieldateiZusatz is not null)
            meldung += string.Format(Texte.A_WeitereZieldatei, zieldateiZusatz, wandlung.Zusatz!.Zielsaetze);

        // Weitere passende Eingabedateien warten auf den naechsten Lauf.
        var weitere = gefunden.Count - 1;
        // With three matching files, two remain and are named as waiting.
        if (weitere > 0)
        {
            meldung += string.Format(Texte.A_WeitereWarten, weitere);
        }

        // Archiving happens after the output is written; an archive failure returns Archivfehler,
        // but the output stays and the message keeps what was done.
        if (konfiguration.Archivieren)
        {
            string archivdatei;
            try
            {
                // Returns the path of the archived copy, which is stored in the protocol.
                archivdatei = Archiv.Archiviere(
                    eingabe, konfiguration.Archivordner, jetzt);
            }
            catch (Exception ex)
                when (ex is IOException or UnauthorizedAccessException)
            {
                return new Laufergebnis(
                    Rueckgabewert.Archivfehler,
                    meldung + Environment.NewLine
                        + string.Format(Texte.A_NichtArchiviert, ex.Message));
            }

            meldung += string.Format(Texte.A_Archiviert, archivdatei);
            protokoll.Archivdatei = archivdatei;

            // Returns text only; cleanup problems never change the code.
            meldung += RaeumeArchivAuf(
                konfiguration, eingabe, jetzt);
        }

        // Only the conversion's warnings decide between the two success codes; each is listed
        // indented below the count.
        return wandlung.Warnungen.Count == 0
            ? new Laufergebnis(Rueckgabewert.Erfolgreich, meldung)
            : new Laufergebnis(
                Rueckgabewert.ErfolgreichMitWarnungen,
                meldung
                    + string.Format(Texte.A_Warnungen, wandlung.Warnungen.Count)
                    + Environment.NewLine
                    + Aufzaehlung(wandlung.Warnungen));
    }

    /// <summary>
    /// Bildet den Pfad der Zusatzausgabe. Relative Namen liegen neben der
    /// Ausgabedatei; hat nur die Zusatzausgabe einen Zaehler, zieht sie
    /// eigene Nummern.
    /// </summary>
    private (string Name, Laufergebnis? Fehler) ZusatzName(string muster, string ausgabe, bool ausgabeMitZaehler,
        int nummer, Konfiguration konfiguration, DateTime jetzt, string? rechnungsnummer)
    {
        // Relative names are placed in the main output's folder: with /out/a.xml and b.txt the
        // result is /out/b.txt.
        string Pfad(int zaehler)
        {
            var dort = Ausgabename.Bilde(muster, zaehler, jetzt, rechnungsnummer);
            return Path.IsPathRooted(dort)
                ? dort
                : Path.GetFullPath(Path.Combine(
                    Path.GetDirectoryName(Path.GetFullPath(ausgabe)) ?? "", dort));
        }

        try
        {
            // Without a counter of its own, or when the main output has one, the extra output
            // reuses the main number. It conflicts if the file exists or equals the main output,
            // ignoring case.
            if (!Ausgabename.HatZaehler(muster) || ausgabeMitZaehler)
            {
                var dort = Pfad(nummer);
                return File.Exists(dort) || dort.Equals(Path.GetFullPath(ausgabe),
                        StringComparison.OrdinalIgnoreCase)
                        ? (dort, new Laufergebnis(Rueckgabewert.AusgabedateiVorhanden,
                            string.Format(Texte.A_ZusatzVorhanden, konfiguration, dort)))
                    : (dort, null);
            }

            // Only the extra output has a counter: it draws from the same storage counter of the
            // configuration, up to MaxVersuche.
            int versuche = 0;
            string zusatz;
            do
            {
                zusatz = Pfad(_speicher.NaechsterZaehler(konfiguration.Id));
            }
            while (File.Exists(zusatz) && ++versuche < MaxVersuche);

            return File.Exists(zusatz)
                ? (zusatz, new Laufergebnis(Rueckgabewert.Dateifehler,
                    string.Format(Texte.A_KeineFreieZusatz, konfiguration, MaxVersuche, zusatz)))
                : (zusatz, null);
        }
        catch (Exception ex)
            when (ex is ArgumentException or NotSupportedException
                or System.IO.PathTooLongException)
        {
            // A name that cannot be built from the pattern gives an empty path and a Dateifehler.
            return ("", new Laufergebnis(Rueckgabewert.Dateifehler,
                string.Format(Texte.A_ChangeKeinName, konfiguration, muster, ex.Message)));
        }
    }

    /// <summary>
    /// Räumt das Archiv der Konfiguration nach ArchivTage auf und
    /// protokolliert jede Löschung.
    /// </summary>
    private string RaeumeArchivAuf(Konfiguration konfiguration, string eingabe,
        DateTime jetzt)
    {
        try
        {
            // The callback stores one deletion entry per deleted file, with the run's start time
            // and the configuration id.
            var aufgeraeumt = Archiv.RaeumeAuf(
                eingabe, konfiguration.Archivordner, konfiguration.ArchivTage, jetzt,
                _basisordner, konfiguration.ArchivLoeschenAusserhalb,
                datei => _speicher.SchreibeLoeschung(new Loescheintrag
                {
                    Zeit = jetzt,
                    KonfigurationId = konfiguration.Id,
                    Aktion = "Gelöscht",
                    Pfad = datei,
                }));

            // Empty when nothing was deleted or protected, so nothing is appended.
            var ergebnis = "";
            if (aufgeraeumt.Geloescht.Count > 0)
            {
                ergebnis += string.Format(
                    Texte.A_ArchivGeloescht, aufgeraeumt.Geloescht.Count,
                    konfiguration.ArchivTage);
            }

            if (aufgeraeumt.Geschuetzt.Count > 0)
            {
                ergebnis += string.Format(
                    Texte.A_ArchivGeschuetzt, aufgeraeumt.Geschuetzt.Count,
                    konfiguration.ArchivTage, _basisordner);
            }

            return ergebnis;
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException
                or System.Data.Common.DbException or InvalidOperationException)
        {
            // Failures from files or storage become a note; the archive copy already made stays.
            return string.Format(
                Texte.A_ArchivNichtAufgeraeumt, ex.Message);
        }
    }

    /// <summary>Rueckt jede Zeile ein und verbindet sie.</summary>
    private static string Aufzaehlung(IEnumerable<string> zeilen)
        => string.Join(Environment.NewLine,
            zeilen.Select(z => $"  {z}"));

    /// <summary>Was der Lauf fuer Log und Benachrichtigung nachfuehrt.</summary>
    private sealed class Laufdaten
    {
        /// <summary>
        /// Set by Wandle right after loading; null means no log and no notification.
        /// </summary>
        public Konfiguration? Konfiguration { get; set; }

        /// <summary>
        /// Null when the run stopped before conversion began; SchreibeLog then uses empty lists.
        /// </summary>
        public MappingEngine? Engine { get; set; }
    }
}
