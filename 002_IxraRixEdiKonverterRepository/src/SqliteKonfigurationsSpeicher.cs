/*
 * Keeps partners, converters, file configurations, regression tests, run and deletion logs and
 * global settings in one SQLite file, opening a fresh unpooled connection through Oeffne for each
 * operation. The constructor builds the connection string and migrates the file first. It reads
 * user_version and looks for the expected columns. Only when something is behind does it take a
 * write lock, back up a file that already has tables, create tables, add columns and rewrite
 * stored converter definitions. After that, public methods validate their input and then go
 * through Schreibe, which turns SQLite constraint errors into a caller-supplied message, or Lies,
 * which copies all rows into a list before the connection closes. Inserts learn their new Id from
 * last_insert_rowid on the same connection, updates report a missing row through Aendere, and
 * timestamps travel as invariant text in one fixed format.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;
using Microsoft.Data.Sqlite;

namespace IxraRix.EdiKonverter.Repository;

/// <summary>
/// Konfigurationsspeicher als eine SQLite-Datei: Partner, Konverter und
/// Konfigurationen als eigene Tabellen mit Fremdschlüsseln. Tabellen und
/// Spalten heißen wie die Klassen und Eigenschaften.
/// </summary>
/// <remarks>
/// Gegenüber einem Verzeichnis aus JSON-Dateien erzwingt die Datenbank die
/// Zusammengehörigkeit – es bleiben keine verwaisten Konfigurationen hinter
/// gelöschten Partnern. Jeder Zugriff öffnet eine eigene Verbindung ohne
/// Pool, sodass Änderungen anderer Prozesse sofort sichtbar sind.
/// </remarks>
public class SqliteKonfigurationsSpeicher : IKonfigurationsSpeicher
{
    /// <summary>
    /// Schemaversion der Datenbank. Eine ältere Datei wird beim Öffnen mit
    /// Sicherungskopie hochgezogen, eine neuere lehnt der Speicher ab.
    /// </summary>
    public const int SchemaVersion = 3;

    /// <summary>
    /// Fehlende Spalten einer aus einer älteren Version übernommenen Datenbank:
    /// Tabelle, Spalte, Anlagebefehl mit Vorgabewert.
    /// </summary>
    private static readonly (string Tabelle, string Spalte, string Art)[] Nachruestungen =
    [
        ("Konfiguration", "Zaehler", "INTEGER NOT NULL DEFAULT 0"),
        ("Konfiguration", "AbsenderGln", "TEXT NOT NULL DEFAULT ''"),
        ("Konfiguration", "Archivieren", "INTEGER NOT NULL DEFAULT 0"),
        ("Konfiguration", "Archivordner", "TEXT NOT NULL DEFAULT ''"),
        ("Konfiguration", "ArchivTage", "INTEGER NOT NULL DEFAULT 0"),
        ("Konfiguration", "Logordner", "TEXT NOT NULL DEFAULT ''"),
        ("Konfiguration", "LogTage", "INTEGER NOT NULL DEFAULT 0"),
        ("Konfiguration", "ArchivLoeschenAusserhalb", "INTEGER NOT NULL DEFAULT 0"),
        ("Konfiguration", "EingabeZeichensatz", "TEXT NOT NULL DEFAULT 'Automatisch'"),
        ("Konfiguration", "AusgabeZeichensatz", "TEXT NOT NULL DEFAULT 'Latin1'"),
        ("Konfiguration", "Benachrichtigung", "TEXT NOT NULL DEFAULT 'Aus'"),
        ("Konfiguration", "Empfaenger", "TEXT NOT NULL DEFAULT ''"),
        ("Konfiguration", "Ausgabeart", "TEXT NOT NULL DEFAULT 'Datei'"),
        ("Konverter", "Verzeichnis", "TEXT NOT NULL DEFAULT ''"),
        ("Konverter", "Haltepunkte", "TEXT NOT NULL DEFAULT ''"),
        ("Lauf", "Archivdatei", "TEXT NOT NULL DEFAULT ''"),

    ];

    /// <summary>
    /// SQLite-Fehlercode einer verletzten Einschränkung (SQLITE_CONSTRAINT):
    /// Fremdschlüssel, Eindeutigkeit, Prüfbedingung.
    /// </summary>
    private const int Einschraenkung = 19;

    /// <summary>
    /// CREATE ... IF NOT EXISTS lets the whole script run against an existing file: missing tables
    /// and indexes appear and existing ones stay as they are, which is why columns added later must
    /// also be listed in Nachruestungen. ON UPDATE CASCADE on the KonverterName columns rewrites
    /// the name in configurations and tests when a converter is renamed. The plain references on
    /// PartnerId and on Konfiguration.KonverterName make deleting a partner or converter still in
    /// use fail.
    /// </summary>
    private const string Schema = """
        CREATE TABLE IF NOT EXISTS Partner (
            Id          INTEGER PRIMARY KEY AUTOINCREMENT,
            Firmenname  TEXT NOT NULL,
            Gln         TEXT NOT NULL UNIQUE
        );

        CREATE TABLE IF NOT EXISTS Konverter (
            Id          INTEGER PRIMARY KEY AUTOINCREMENT,
            Name        TEXT NOT NULL UNIQUE COLLATE NOCASE,
            Definition  TEXT NOT NULL,
            Verzeichnis TEXT NOT NULL DEFAULT ''
        );

        CREATE TABLE IF NOT EXISTS Konfiguration (
            Id              INTEGER PRIMARY KEY AUTOINCREMENT,
            Richtung        TEXT NOT NULL CHECK (Richtung IN ('Inbound', 'Outbound')),
            PartnerId       INTEGER NOT NULL REFERENCES Partner (Id),
            Eingabedatei    TEXT NOT NULL,
            Ausgabedatei    TEXT NOT NULL,
            KonverterName   TEXT NOT NULL REFERENCES Konverter (Name) ON UPDATE CASCADE,
            Zaehler         INTEGER NOT NULL DEFAULT 0,
            AbsenderGln     TEXT NOT NULL DEFAULT '',
            Archivieren     INTEGER NOT NULL DEFAULT 0,
            Archivordner    TEXT NOT NULL DEFAULT '',
            ArchivTage      INTEGER NOT NULL DEFAULT 0,
            Logordner       TEXT NOT NULL DEFAULT '',
            LogTage         INTEGER NOT NULL DEFAULT 0,
            ArchivLoeschenAusserhalb INTEGER NOT NULL DEFAULT 0,
            EingabeZeichensatz TEXT NOT NULL DEFAULT 'Automatisch',
            AusgabeZeichensatz TEXT NOT NULL DEFAULT 'Latin1',
            Benachrichtigung TEXT NOT NULL DEFAULT 'Aus',
            Empfaenger      TEXT NOT NULL DEFAULT '',
            Ausgabeart      TEXT NOT NULL DEFAULT 'Datei'
        );

        -- Ohne Fremdschlüssel: Das Protokoll überdauert eine gelöschte
        -- Konfiguration und hält auch Läufe mit unbekannter ID fest.
        CREATE TABLE IF NOT EXISTS Lauf (
            Id              INTEGER PRIMARY KEY AUTOINCREMENT,
            KonfigurationId INTEGER NOT NULL,
            Beginn          TEXT NOT NULL,
            DauerMs         INTEGER NOT NULL,
            Herkunft        TEXT NOT NULL,
            Rueckgabewert   INTEGER NOT NULL,
            Partner         TEXT NOT NULL,
            Konverter       TEXT NOT NULL,
            Eingabedatei    TEXT NOT NULL,
            Ausgabedatei    TEXT NOT NULL,
            Quellsaetze     INTEGER NOT NULL,
            Zielsaetze      INTEGER NOT NULL,
            Meldung         TEXT NOT NULL,
            Archivdatei     TEXT NOT NULL DEFAULT ''
        );

        CREATE INDEX IF NOT EXISTS Lauf_Konfiguration ON Lauf (KonfigurationId, Id);
        CREATE INDEX IF NOT EXISTS Lauf_Beginn ON Lauf (Beginn);

        -- Löschprotokoll: Freigaben zum Löschen außerhalb des Basisverzeichnisses
        -- und jede Datei, die dort gelöscht wurde. Ohne Fremdschlüssel wie das
        -- Laufprotokoll – es überdauert eine gelöschte Konfiguration.
        CREATE TABLE IF NOT EXISTS Loeschung (
            Id              INTEGER PRIMARY KEY AUTOINCREMENT,
            Zeit            TEXT NOT NULL,
            KonfigurationId INTEGER NOT NULL,
            Aktion          TEXT NOT NULL,
            Pfad            TEXT NOT NULL,
            Benutzer        TEXT NOT NULL
        );

        CREATE INDEX IF NOT EXISTS Loeschung_Konfiguration ON Loeschung (KonfigurationId, Id);

        -- Globale Konfiguration: je Einstellung eine Zeile. Fehlt eine, gilt
        -- ihre Vorgabe.
        CREATE TABLE IF NOT EXISTS Einstellung (
            Schluessel  TEXT PRIMARY KEY,
            Wert        TEXT NOT NULL
        );

        -- Regressionstests: je Konverter Eingaben mit dem Ergebnis, das er dafür
        -- liefern soll. Sie gehören zum Konverter: Wird er umbenannt, ziehen sie
        -- mit, wird er gelöscht, gehen sie mit.
        CREATE TABLE IF NOT EXISTS Regressionstest (
            Id              INTEGER PRIMARY KEY AUTOINCREMENT,
            KonverterName   TEXT NOT NULL REFERENCES Konverter (Name) ON UPDATE CASCADE ON DELETE CASCADE,
            Name            TEXT NOT NULL,
            Eingabe         TEXT NOT NULL,
            Erwartet        TEXT NOT NULL,
            PartnerGln      TEXT NOT NULL DEFAULT '',
            PartnerName     TEXT NOT NULL DEFAULT '',
            AbsenderGln     TEXT NOT NULL DEFAULT '',
            Stichtag        TEXT NOT NULL,
            Festgelegt      TEXT NOT NULL
        );

        CREATE INDEX IF NOT EXISTS Regressionstest_Konverter ON Regressionstest (KonverterName, Id);
        """;

    /// <summary>
    /// The column order here fixes the reader indices in LiesRegressionstest: Id is index 0,
    /// Stichtag 8, Festgelegt 9. Both SELECTs in Regressionstests use this list.
    /// </summary>
    private const string RegressionstestSpalten =
        "Id, KonverterName, Name, Eingabe, Erwartet, PartnerGln, PartnerName, AbsenderGln, Stichtag, Festgelegt";

    /// <summary>
    /// Schlüssel der globalen Konfiguration in der Tabelle Einstellung.
    /// </summary>
    private const string SchluesselProtokollTage = "ProtokollTage";
    private const string SchluesselSprache = "Sprache";
    private const string SchluesselSmtpServer = "SmtpServer";
    private const string SchluesselSmtpPort = "SmtpPort";
    private const string SchluesselSmtpVerschluesselung = "SmtpVerschluesselung";
    private const string SchluesselSmtpBenutzer = "SmtpBenutzer";
    /// <summary>
    /// This key and SchluesselGraphClientSecret hold values that pass through
    /// Kennwortschutz.Verschluessele on saving and Kennwortschutz.Entschluessele on loading. The
    /// other keys hold plain text.
    /// </summary>
    private const string SchluesselSmtpKennwort = "SmtpKennwort";
    private const string SchluesselAbsenderadresse = "Absenderadresse";
    private const string SchluesselVersandart = "Versandart";
    private const string SchluesselGraphTenantId = "GraphTenantId";
    private const string SchluesselGraphClientId = "GraphClientId";
    private const string SchluesselGraphClientSecret = "GraphClientSecret";

    /// <summary>Zeitstempel in der Datenbank: fest, sortierbar, verlustfrei.</summary>
    private const string Zeitformat = "yyyy-MM-dd HH:mm:ss.fff";

    /// <summary>
    /// Only the connection string is kept; each operation builds its own SqliteConnection from it
    /// through Oeffne and disposes it at the end.
    /// </summary>
    private readonly string _verbindung;

    private const string KonfigurationAbfrage = "SELECT Id, Richtung, PartnerId, Eingabedatei, Ausgabedatei, KonverterName, Zaehler, AbsenderGln,\r\n       Archivieren, Archivordner, ArchivTage, Logordner, LogTage, ArchivLoeschenAusserhalb,\r\n       EingabeZeichensatz, AusgabeZeichensatz, Benachrichtigung, Empfaenger, Ausgabeart\r\nFROM Konfiguration";

    /// <summary>
    /// Shared by SpeichereKonfiguration, which logs a changed deletion permission, and
    /// SchreibeLoeschung; its parameter names match those built by LoeschungWerte.
    /// </summary>
    private const string LoeschungEinfuegen = "INSERT INTO Loeschung (Zeit, KonfigurationId, Aktion, Pfad, Benutzer)\r\nVALUES ($zeit, $konfig, $aktion, $pfad, $benutzer)";
    public SqliteKonfigurationsSpeicher(string datei)
    {
        // ForeignKeys = true switches on foreign key enforcement for every connection opened with
        // this string, which the REFERENCES clauses in the schema depend on. Pooling = false makes
        // each Oeffne open the file anew.
        _verbindung = new SqliteConnectionStringBuilder
        {
            DataSource = datei,
            ForeignKeys = true,
            Pooling = false,
        }.ToString();
        // Migration runs inside the constructor, so an instance that was constructed works against
        // the current schema. A file with a newer version makes construction fail with the
        // exception from PruefeNichtNeuer.
        Migriere(datei);
    }

    /// <summary>
    /// Pfad der Sicherungskopie, die vor dieser Inbetriebnahme angelegt wurde
    /// – <see langword="null"/>, wenn nichts zu sichern war.
    /// </summary>
    public string Sicherung { get; private set; }
    /// <summary>
    /// Bringt die Datenbank auf den aktuellen Schemastand. Neue Spalten
    /// bekommen ihren Vorgabewert; enthält die Datenbank schon Daten, wird
    /// zuvor eine Sicherungskopie angelegt – ein vorhandener Inhalt geht nie
    /// verloren.
    /// </summary>
    private void Migriere(string datei)
    {
        using var verbindung = Oeffne();
        // The first check runs outside any transaction, so the common case of an already current
        // file needs neither a write lock nor a backup.
        int version = LiesVersion(Befehl(verbindung, "PRAGMA user_version"));
        PruefeNichtNeuer(version);

        // Fertig hochgezogen: Ein Blick genügt – kein Schreiben, keine
        // Sicherungskopie bei jedem Start. Ein ADD COLUMN ist wiederholbar.
        if (version == SchemaVersion && !EtwasFehlt(verbindung)) { return; }

        // deferred: false starts an immediate transaction that takes the write lock at once; a
        // second process migrating the same file waits here.
        using var transaktion = verbindung.BeginTransaction(deferred: false);
        // The version is read again under the lock, because another process may have migrated the
        // file between the first check and this point.
        version = LiesVersion(Befehl(transaktion, "PRAGMA user_version"));
        PruefeNichtNeuer(version);
        // If that other process finished everything, committing here just ends the empty
        // transaction and nothing is copied or changed.
        if (version == SchemaVersion && !EtwasFehlt(verbindung, transaktion)) { transaktion.Commit(); return; }
    
        // Counts user tables and ignores SQLite's internal sqlite_ ones. A freshly created, empty
        // file gives 0 and gets no backup.
        bool hatInhalt = Convert.ToInt32(
            Befehl(transaktion,
                "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'").ExecuteScalar()) > 0;
        // The copy is taken while the immediate transaction holds the write lock and before any
        // schema statement runs, so it holds the content from before this migration.
        if (hatInhalt) { Sicherung = Sichere(datei); }

        // One command runs the whole script; the CREATE statements are executed in order inside
        // the transaction.
        Befehl(transaktion, Schema).ExecuteNonQuery();
        foreach ((string tabelle, string spalte, string art) in Nachruestungen)
        {
            // RuesteNach adds a column only where HatSpalte does not find it, so tables just
            // created from Schema, which already have every column, get no ALTER.
            RuesteNach(transaktion, spalte, art, tabelle);
        }

        // Definition conversions apply only to converters carried over from an older file. The
        // checks run in order, so a file at version 1 goes through Sprachumstellung.Stelle and
        // then Satzindexumstellung.Stelle, while a file at version 2 goes only through the second.
        if (hatInhalt && version < 2)
        {
            StelleDefinitionenUm(transaktion, Sprachumstellung.Stelle);
        }

        if (hatInhalt && version < 3)
        {
            StelleDefinitionenUm(transaktion, Satzindexumstellung.Stelle);
        }

        Befehl(transaktion, $"PRAGMA user_version = {SchemaVersion}").ExecuteNonQuery();
        transaktion.Commit();
    }

    private static int LiesVersion(SqliteCommand befehl)
        => Convert.ToInt32(befehl.ExecuteScalar());

    /// <summary>
    /// Schreibt gespeicherte Definitionen mit einer Umstellung auf den neuen
    /// Schemastand. Unveränderte Definitionen werden nicht geschrieben.
    /// </summary>
    private static void StelleDefinitionenUm(SqliteTransaction transaktion, Func<string, string> umstellung)
    {
        // All rows are read into this list first, and the using block closes the reader before any
        // UPDATE runs in the same transaction.
        var konvertern = new List<(long Id, string Definition)>();
        using (var leser = Befehl(transaktion, "SELECT Id, Definition FROM Konverter").ExecuteReader())
        {
            while (leser.Read()) { konvertern.Add((leser.GetInt64(0), leser.GetString(1))); }
        }

        foreach ((long id, string definition) in konvertern)
        {
            string neu = umstellung(definition);
            // Comparing the old and new text skips the write when the conversion returns the
            // definition unchanged.
            if (neu != definition) { Befehl(transaktion, "UPDATE Konverter SET Definition = $definition WHERE Id = $id", ("$definition", neu), ("$id", id)).ExecuteNonQuery(); }
        }
    }

    private static void PruefeNichtNeuer(int version)
    {
        // A version equal to or below SchemaVersion passes. For example, a file at 4 against
        // SchemaVersion 3 throws with both numbers in the message before anything is written.
        if (version > SchemaVersion)
        {
            throw new InvalidOperationException(
                string.Format(Texte.Schema_ZuNeu, version, SchemaVersion));
        }
    }

    /// <summary>
    /// Kopiert die Datenbank vor einer Aktualisierung des Schemas – der Inhalt
    /// soll nicht verloren gehen.
    /// </summary>
    /// <returns>Der Pfad der Sicherung (fortlaufende Nummer bei Bedarf).</returns>
    private static string Sichere(string datei)
    {
        string vollerPfad = Path.GetFullPath(datei);
        string ordner = Path.GetDirectoryName(vollerPfad);
        string endung = Path.GetExtension(vollerPfad);
        // The stem adds ".vor-Schema", the target version and the local time to the second. A file
        // konfig.db therefore gets the pattern konfig.vor-Schema3-yyyyMMdd-HHmmss.db.
        string stamm = $"{Path.GetFileNameWithoutExtension(vollerPfad)}.vor-Schema{SchemaVersion}-{DateTime.Now:yyyyMMdd-HHmmss}";
        string ziel = Path.Combine(ordner, stamm + endung);
        // If that name exists, for example after two migrations in the same second, a counter
        // starting at 2 goes before the extension: stem-2, then stem-3, until a free name is
        // found.
        for (int nummer = 2; File.Exists(ziel); nummer++)
        {
            ziel = Path.Combine(ordner, $"{stamm}-{nummer}{endung}");
        }

        // The share flags let this stream open the file while the migration's own SQLite
        // connection still holds it. CreateNew on the target refuses to overwrite an existing
        // file.
        using (var quelle = new FileStream(vollerPfad, FileMode.Open, FileAccess.Read,
            FileShare.Read | FileShare.Write | FileShare.Delete))
        using (var kopie = new FileStream(ziel, FileMode.CreateNew, FileAccess.Write, FileShare.None))
        {
            quelle.CopyTo(kopie);
        }

        // The path is returned so the caller can store it in Sicherung.
        return ziel;
    }

    /// <summary>
    /// Fehlt mindestens eine Spalte einer Nachrüstung? Angesehen wird die
    /// Datei selbst, nicht der Versionsstand.
    /// </summary>
    private static bool EtwasFehlt(SqliteConnection verbindung,
        SqliteTransaction transaktion = null)
        => Nachruestungen.Any(n => !HatSpalte(verbindung, transaktion, n.Tabelle, n.Spalte));

    private static bool HatSpalte(SqliteConnection verbindung,
        SqliteTransaction transaktion, string tabelle, string spalte)
    {
        SqliteCommand befehl = Befehl(verbindung,
            $"SELECT COUNT(*) FROM pragma_table_info('{tabelle}') WHERE name = $spalte",
            ("$spalte", spalte));
        // Microsoft.Data.Sqlite will not run a command whose Transaction is unset while its
        // connection has one open. This assignment covers both callers: EtwasFehlt before the
        // transaction, with null, and inside it.
        befehl.Transaction = transaktion;
        return Convert.ToInt32(befehl.ExecuteScalar()) > 0;
    }

    private static void RuesteNach(SqliteTransaction transaktion,
        string spalte, string art, string tabelle = "Konfiguration")
    {
        // Checking first makes the call repeatable, since ALTER TABLE ADD COLUMN for a column that
        // exists would fail.
        if (!HatSpalte(transaktion.Connection, transaktion, tabelle, spalte))
        {
            // SQLite only adds a NOT NULL column with a default value, which each Nachruestungen
            // entry supplies; existing rows take that default.
            Befehl(transaktion,
                $"ALTER TABLE {tabelle} ADD COLUMN {spalte} {art}").ExecuteNonQuery();
        }
    }

    private static SqliteCommand Befehl(
        SqliteTransaction transaktion, string sql,
        params (string Name, object Wert)[] werte)
    {
        // Delegates to the connection overload and then attaches the transaction, for the reason
        // given in HatSpalte.
        SqliteCommand befehl = Befehl(transaktion.Connection, sql, werte);
        befehl.Transaction = transaktion;
        return befehl;
    }

    /// <summary>
    /// Both checks run before a connection is opened, so a blank company name or invalid GLN never
    /// reaches the database. Id 0 means new, and any other Id updates that row.
    /// </summary>
    public Partner SpeicherePartner(Partner partner)
    {
        if (string.IsNullOrWhiteSpace(partner.Firmenname))
        {
            throw new InvalidOperationException(Texte.Partner_FirmennameFehlt);
        }

        if (!Gln.IstGueltig(partner.Gln))
        {
            throw new InvalidOperationException(string.Format(Texte.Partner_GlnUngueltig, partner.Gln));
        }

        // A constraint error in this write, such as a second partner with the same GLN under the
        // UNIQUE column, becomes Partner_GlnVergeben.
        return Schreibe(string.Format(Texte.Partner_GlnVergeben, partner.Gln), verbindung =>
        {
            if (partner.Id == 0)
            {
                // The new Id is written back into the passed object, which is also the return
                // value.
                partner.Id = FuegeEin(
                    verbindung,
                    "INSERT INTO Partner (Firmenname, Gln) VALUES ($firma, $gln)",
                    ("$firma", partner.Firmenname), ("$gln", partner.Gln));
            }
            else
            {
                // An Id without a matching row updates nothing, and Aendere then throws
                // Partner_IdFehlt.
                Aendere(verbindung, string.Format(Texte.Partner_IdFehlt, partner.Id),
                    "UPDATE Partner SET Firmenname = $firma, Gln = $gln WHERE Id = $id",
                    ("$firma", partner.Firmenname), ("$gln", partner.Gln), ("$id", partner.Id));
            }

            return partner;
        });
    }

    /// <summary>
    /// Id is the primary key, so at most one row matches; SingleOrDefault gives null when none
    /// does.
    /// </summary>
    public Partner LadePartner(int id)
        => Lies("SELECT Id, Firmenname, Gln FROM Partner WHERE Id = $id", LiesPartner, ("$id", id)).SingleOrDefault();

    public IReadOnlyList<Partner> AllePartner()
        => Lies("SELECT Id, Firmenname, Gln FROM Partner ORDER BY Firmenname", LiesPartner);

    /// <summary>
    /// Deleting a partner that a configuration still references breaks the foreign key, and
    /// Schreibe turns that into Partner_InGebrauch. An unknown Id deletes nothing and throws
    /// nothing.
    /// </summary>
    public void LoeschePartner(int id)
    {
        Schreibe<int>(string.Format(Texte.Partner_InGebrauch, id), verbindung =>
            Befehl(verbindung, "DELETE FROM Partner WHERE Id = $id", ("$id", id)).ExecuteNonQuery());
    }

    /// <summary>
    /// The indices follow the column order of the two Partner SELECTs above.
    /// </summary>
    private static Partner LiesPartner(SqliteDataReader r) => new()
    {
        Id = r.GetInt32(0),
        Firmenname = r.GetString(1),
        Gln = r.GetString(2),
    };

    /// <summary>
    /// Validation and normalisation happen before any connection is opened. Id 0 inserts and any
    /// other Id updates, in the same way as for partners.
    /// </summary>
    public Konverter SpeichereKonverter(Konverter konverter)
    {
        if (string.IsNullOrWhiteSpace(konverter.Name))
        {
            throw new InvalidOperationException(Texte.Konverter_NameFehlt);
        }

        // Verzeichnis is normalised on the object itself before the check, so the caller keeps the
        // stored form; " 12a " becomes "12A".
        konverter.Verzeichnis = konverter.Verzeichnis.Trim().ToUpperInvariant();
        // Only the empty string or exactly two digits followed by one letter pass: "12A" is
        // accepted, while "1A" and "123A" are rejected.
        if (!Regex.IsMatch(konverter.Verzeichnis, @"^(\d{2}[A-Z])?$"))
        {
            throw new InvalidOperationException(
                string.Format(Texte.Konverter_Verzeichnis, konverter.Verzeichnis));
        }

        // Name is UNIQUE with COLLATE NOCASE, so "Abc" collides with a stored "abc" and the
        // constraint error becomes Konverter_NameVergeben. A changed Name on update cascades to
        // configurations and regression tests.
        return Schreibe(string.Format(Texte.Konverter_NameVergeben, konverter.Name), verbindung =>
        {
            if (konverter.Id == 0)
            {
                konverter.Id = FuegeEin(
                    verbindung,
                    "INSERT INTO Konverter (Name, Definition, Verzeichnis) VALUES ($name, $def, $verzeichnis)",
                    ("$name", konverter.Name), ("$def", konverter.Definition),
                    ("$verzeichnis", konverter.Verzeichnis));
            }
            else
            {
                Aendere(verbindung, string.Format(Texte.Konverter_IdFehlt, konverter.Id),
                    "UPDATE Konverter SET Name = $name, Definition = $def, Verzeichnis = $verzeichnis WHERE Id = $id",
                    ("$name", konverter.Name), ("$def", konverter.Definition),
                    ("$verzeichnis", konverter.Verzeichnis), ("$id", konverter.Id));
            }

            return konverter;
        });
    }

    /// <summary>
    /// The comparison takes the column's NOCASE collation, so the lookup ignores letter case.
    /// </summary>
    public Konverter LadeKonverter(string name)
        => Lies("SELECT Id, Name, Definition, Verzeichnis, Haltepunkte FROM Konverter WHERE Name = $name", LiesKonverter, ("$name", name)).SingleOrDefault();

    public IReadOnlyList<Konverter> AlleKonverter()
        => Lies("SELECT Id, Name, Definition, Verzeichnis, Haltepunkte FROM Konverter ORDER BY Name", LiesKonverter);

    /// <summary>
    /// Only the Haltepunkte column changes. An unknown Id updates no row and, unlike the Aendere
    /// path, raises no error.
    /// </summary>
    public void SpeichereHaltepunkte(int konverterId, string haltepunkte)
        => Schreibe("", verbindung =>
            Befehl(verbindung, "UPDATE Konverter SET Haltepunkte = $haltepunkte WHERE Id = $id",
                ("$haltepunkte", haltepunkte), ("$id", konverterId)).ExecuteNonQuery());

    /// <summary>
    /// Regression tests of the converter are deleted with it through ON DELETE CASCADE. A
    /// configuration still naming it blocks the delete, and Schreibe reports Konverter_InGebrauch.
    /// </summary>
    public void LoescheKonverter(string name)
    {
        Schreibe<int>(string.Format(Texte.Konverter_InGebrauch, name), verbindung =>
        {
            SqliteCommand befehl = verbindung.CreateCommand();
            befehl.CommandText = "DELETE FROM Konverter WHERE Name = $name";
            befehl.Parameters.AddWithValue("$name", name);
            return befehl.ExecuteNonQuery();
        });
    }

    /// <summary>
    /// Haltepunkte at index 4 exists in every migrated file because Nachruestungen adds it with an
    /// empty default.
    /// </summary>
    private static Konverter LiesKonverter(SqliteDataReader r) => new()
    {
        Id = r.GetInt32(0),
        Name = r.GetString(1),
        Definition = r.GetString(2),
        Verzeichnis = r.GetString(3),
        Haltepunkte = r.GetString(4),
    };

    /// <summary>
    /// Without a name, all tests come back grouped by converter name, ignoring case, and ordered by
    /// Id within each group. With a name, only that converter's tests come back, matched ignoring
    /// case.
    /// </summary>
    public IReadOnlyList<Regressionstest> Regressionstests(string konverterName = null)
        => konverterName == null
            ? Lies($"SELECT {RegressionstestSpalten} FROM Regressionstest ORDER BY KonverterName COLLATE NOCASE, Id", LiesRegressionstest)
            : Lies($"SELECT {RegressionstestSpalten} FROM Regressionstest WHERE KonverterName = $name COLLATE NOCASE ORDER BY Id",
                LiesRegressionstest, ("$name", konverterName));

    /// <summary>
    /// The converter is looked up on its own connection before the write, so an unknown name gives
    /// Test_KonverterNichtGespeichert. Konverter_Fehlt covers a foreign key error that still arises
    /// in the write itself.
    /// </summary>
    public Regressionstest SpeichereRegressionstest(Regressionstest test)
    {
        if (string.IsNullOrWhiteSpace(test.Name))
        {
            throw new InvalidOperationException(Texte.Test_NameFehlt);
        }

        if (LadeKonverter(test.KonverterName) == null)
        {
            throw new InvalidOperationException(string.Format(Texte.Test_KonverterNichtGespeichert, test.KonverterName));
        }

        // Both statements share this array, with $id kept last so the insert can leave it off.
        // Name is stored trimmed, and both timestamps are stored as text in Zeitformat.
        var werte = new (string Name, object Wert)[]
        {
            ("$konverter", test.KonverterName), ("$name", test.Name.Trim()),
            ("$eingabe", test.Eingabe), ("$erwartet", test.Erwartet),
            ("$partnerGln", test.PartnerGln), ("$partnerName", test.PartnerName),
            ("$absenderGln", test.AbsenderGln),
            ("$stichtag", test.Stichtag.ToString(Zeitformat, CultureInfo.InvariantCulture)),
            ("$festgelegt", test.Festgelegt.ToString(Zeitformat, CultureInfo.InvariantCulture)),
            ("$id", test.Id),
        };

        return Schreibe(string.Format(Texte.Konverter_Fehlt, test.KonverterName), verbindung =>
        {
            if (test.Id == 0)
            {
                // The range [..^1] passes every value except the final $id, which the INSERT has
                // no place for; the new Id comes from FuegeEin and is written into the test.
                test.Id = FuegeEin(
                    verbindung,
                    """
                    INSERT INTO Regressionstest (KonverterName, Name, Eingabe, Erwartet, PartnerGln, PartnerName, AbsenderGln, Stichtag, Festgelegt)
                    VALUES ($konverter, $name, $eingabe, $erwartet, $partnerGln, $partnerName, $absenderGln, $stichtag, $festgelegt)
                    """,
                    werte[..^1]);
            }
            else
            {
                // An update may also move the test to another KonverterName. A name without a
                // converter fails the foreign key and is reported as Konverter_Fehlt.
                Aendere(verbindung, string.Format(Texte.Test_IdFehlt, test.Id),
                    """
                    UPDATE Regressionstest SET KonverterName = $konverter, Name = $name, Eingabe = $eingabe,
                        Erwartet = $erwartet, PartnerGln = $partnerGln, PartnerName = $partnerName,
                        AbsenderGln = $absenderGln, Stichtag = $stichtag, Festgelegt = $festgelegt
                    WHERE Id = $id
                    """,
                    werte);
            }

            return test;
        });
    }

    /// <summary>
    /// No foreign key points at Regressionstest, so this delete breaks no constraint; an unknown Id
    /// deletes nothing.
    /// </summary>
    public void LoescheRegressionstest(int id)
        => Schreibe("", verbindung =>
            Befehl(verbindung, "DELETE FROM Regressionstest WHERE Id = $id", ("$id", id)).ExecuteNonQuery());

    /// <summary>
    /// ParseExact needs exactly the Zeitformat that SpeichereRegressionstest writes, so both
    /// columns must keep that form.
    /// </summary>
    private static Regressionstest LiesRegressionstest(SqliteDataReader r) => new()
    {
        Id = r.GetInt32(0),
        KonverterName = r.GetString(1),
        Name = r.GetString(2),
        Eingabe = r.GetString(3),
        Erwartet = r.GetString(4),
        PartnerGln = r.GetString(5),
        PartnerName = r.GetString(6),
        AbsenderGln = r.GetString(7),
        Stichtag = DateTime.ParseExact(r.GetString(8), Zeitformat, CultureInfo.InvariantCulture),
        Festgelegt = DateTime.ParseExact(r.GetString(9), Zeitformat, CultureInfo.InvariantCulture),
    };

    /// <summary>
    /// The checks run in a fixed order and the first failing one throws. Several of them normalise
    /// the object in place by trimming AbsenderGln, Archivordner and Logordner and rewriting
    /// Empfaenger, so the caller's object can change even when a later check fails.
    /// </summary>
    public Konfiguration SpeichereKonfiguration(Konfiguration k)
    {
        // Partner and converter are loaded through their own connections before the write; the
        // foreign keys catch one that vanishes in between.
        if (LadePartner(k.PartnerId) == null)
        {
            throw new InvalidOperationException(string.Format(Texte.Partner_IdFehlt, k.PartnerId));
        }

        if (LadeKonverter(k.KonverterName) == null)
        {
            throw new InvalidOperationException(string.Format(Texte.Konfiguration_KonverterFehlt, k.KonverterName));
        }

        if (string.IsNullOrWhiteSpace(k.Eingabedatei) || string.IsNullOrWhiteSpace(k.Ausgabedatei))
        {
            throw new InvalidOperationException(Texte.Konfiguration_DateienFehlen);
        }

        // The name checks below look at the result of MitBasis, while the values written to the
        // database are those of k itself.
        Konfiguration aufgeloest = k.MitBasis(@"C:\Basis");

        // Pruefe gives null for an acceptable input name and otherwise the message that is thrown.
        string eingabefehl = Eingabename.Pruefe(aufgeloest.Eingabedatei);
        if (eingabefehl != null)
        {
            throw new InvalidOperationException(eingabefehl);
        }

        IReadOnlyList<string> unbekannt = Ausgabename.UnbekanntePlatzhalter(aufgeloest.Ausgabedatei);
        if (unbekannt.Count > 0)
        {
            throw new InvalidOperationException(
                string.Format(Texte.Konfiguration_Platzhalter, string.Join(", ", unbekannt)));
        }

        // The range check runs for every save, but only the insert stores Zaehler. An update
        // leaves the stored counter alone, so it changes afterwards only through NaechsterZaehler
        // and SetzeZaehler.
        if (k.Zaehler < 0)
        {
            throw new InvalidOperationException(Texte.Zaehler_Negativ);
        }

        k.AbsenderGln = k.AbsenderGln.Trim();
        // An empty sender GLN is allowed and stored as empty text; a non-empty one must pass
        // Gln.IstGueltig.
        if (k.AbsenderGln.Length > 0 && !Gln.IstGueltig(k.AbsenderGln))
        {
            throw new InvalidOperationException(
                string.Format(Texte.Konfiguration_AbsenderGln, k.AbsenderGln));
        }

        // The bounds are inclusive: 0 through Konfiguration.MaxArchivTage pass, while -1 or one
        // above the maximum throws. LogTage below follows the same rule with its own maximum.
        if (k.ArchivTage is < 0 or > Konfiguration.MaxArchivTage)
        {
            throw new InvalidOperationException(
                string.Format(Texte.Konfiguration_ArchivTage, Konfiguration.MaxArchivTage));
        }

        k.Archivordner = k.Archivordner.Trim();
        if (k.LogTage is < 0 or > Konfiguration.MaxLogTage)
        {
            throw new InvalidOperationException(
                string.Format(Texte.Konfiguration_LogTage, Konfiguration.MaxLogTage));
        }

        k.Logordner = k.Logordner.Trim();

        // Zerlege splits the recipient text into addresses and Ungueltige lists the invalid ones;
        // a null list counts as no errors.
        IReadOnlyList<string> empfaenger = Mailadressen.Zerlege(k.Empfaenger);
        IReadOnlyList<string> fehlerhaft = Mailadressen.Ungueltige(k.Empfaenger);
        if (fehlerhaft != null && fehlerhaft.Count > 0)
        {
            throw new InvalidOperationException(string.Format(
                Texte.Konfiguration_EmpfaengerUngueltig, string.Join(", ", fehlerhaft)));
        }

        // Any notification setting other than Aus needs at least one address.
        if (k.Benachrichtigung != Benachrichtigungsart.Aus && empfaenger.Count == 0)
        {
            throw new InvalidOperationException(Texte.Konfiguration_EmpfaengerFehlen);
        }

        // The stored text is the list from Zerlege joined with "; ", which is also what
        // LiesKonfiguration later returns.
        k.Empfaenger = string.Join("; ", empfaenger);

        // Booleans go in as 1 or 0 and enums as their names, which matches what LiesKonfiguration
        // reads back.
        var werte = new (string Name, object Wert)[]
        {
            ("$richtung", k.Richtung.ToString()), ("$partner", k.PartnerId),
            ("$ein", k.Eingabedatei), ("$aus", k.Ausgabedatei),
            ("$konverter", k.KonverterName), ("$absender", k.AbsenderGln),
            ("$archivieren", k.Archivieren ? 1 : 0), ("$archivordner", k.Archivordner),
            ("$archivtage", k.ArchivTage), ("$logordner", k.Logordner),
            ("$logtage", k.LogTage), ("$loeschenausserhalb", k.ArchivLoeschenAusserhalb ? 1 : 0),
            ("$zeichensatz", k.EingabeZeichensatz.ToString()),
            ("$auszeichensatz", k.AusgabeZeichensatz.ToString()),
            ("$benachrichtigung", k.Benachrichtigung.ToString()),
            ("$empfaenger", k.Empfaenger),
            ("$ausgabeart", k.Ausgabeart.ToString()),
        };

        // Die Freigabe zum Löschen außerhalb des Basisverzeichnisses ist die
        // gefährlichste Einstellung; jede Änderung wird protokolliert.
        bool vorherFreigegeben = k.Id != 0 && LadeKonfiguration(k.Id)?.ArchivLoeschenAusserhalb == true;

        // The constraint message is formatted with k itself, so it shows whatever k's ToString
        // produces.
        return Schreibe(string.Format(Texte.Konfiguration_VerweisFehlt, k), verbindung =>
        {
            if (k.Id == 0)
            {
                // The insert adds $zaehler to the shared values, so a new configuration starts at
                // the caller's Zaehler.
                k.Id = FuegeEin(
                    verbindung,
                    """
                    INSERT INTO Konfiguration (Richtung, PartnerId, Eingabedatei, Ausgabedatei, KonverterName, Zaehler,
                                           AbsenderGln, Archivieren, Archivordner, ArchivTage,
                                           Logordner, LogTage, ArchivLoeschenAusserhalb,
                                           EingabeZeichensatz, AusgabeZeichensatz, Benachrichtigung, Empfaenger,
                                           Ausgabeart)
                    VALUES ($richtung, $partner, $ein, $aus, $konverter, $zaehler,
                            $absender, $archivieren, $archivordner, $archivtage,
                            $logordner, $logtage, $loeschenausserhalb,
                            $zeichensatz, $auszeichensatz, $benachrichtigung, $empfaenger, $ausgabeart)
                    """,
                    [.. werte, ("$zaehler", k.Zaehler)]);
            }
            else
            {
                // The update adds $id instead and leaves Zaehler out of the SET list.
                Aendere(verbindung, string.Format(Texte.Konfiguration_IdFehlt, k.Id),
                    """
                    UPDATE Konfiguration
                    SET Richtung = $richtung, PartnerId = $partner, Eingabedatei = $ein,
                        Ausgabedatei = $aus, KonverterName = $konverter, AbsenderGln = $absender,
                        Archivieren = $archivieren, Archivordner = $archivordner, ArchivTage = $archivtage,
                        Logordner = $logordner, LogTage = $logtage, ArchivLoeschenAusserhalb = $loeschenausserhalb,
                        EingabeZeichensatz = $zeichensatz, AusgabeZeichensatz = $auszeichensatz,
                        Benachrichtigung = $benachrichtigung, Empfaenger = $empfaenger, Ausgabeart = $ausgabeart
                    WHERE Id = $id
                    """,
                    [.. werte, ("$id", k.Id)]);
            }

            // A log row is written only when the permission differs from the value read before the
            // write. A new configuration logs only when it is saved with the permission on, and an
            // existing one logs when the permission is switched on or off. Saving with the setting
            // unchanged adds nothing to Loeschung.
            if (k.ArchivLoeschenAusserhalb != vorherFreigegeben)
            {
                // The log row goes through the same connection right after the insert or update,
                // so a new configuration is logged with its fresh Id. With no archive folder set,
                // the path recorded is Texte.ArchivNebenEingabe.
                FuegeEin(verbindung, LoeschungEinfuegen,
                    LoeschungWerte(new Loescheintrag
                    {
                        Zeit = DateTime.Now,
                        KonfigurationId = k.Id,
                        Aktion = k.ArchivLoeschenAusserhalb
                            ? Loescheintrag.FreigabeErteilt : Loescheintrag.FreigabeEntzogen,
                        Pfad = k.Archivordner.Length > 0
                            ? k.Archivordner : Texte.ArchivNebenEingabe,
                        Benutzer = Loescheintrag.AktuellerBenutzer,
                    }));
            }

            return k;
        });
    }

    public Konfiguration LadeKonfiguration(int id)
        => Lies(
            """
            SELECT Id, Richtung, PartnerId, Eingabedatei, Ausgabedatei, KonverterName, Zaehler, AbsenderGln,
                   Archivieren, Archivordner, ArchivTage, Logordner, LogTage, ArchivLoeschenAusserhalb,
                   EingabeZeichensatz, AusgabeZeichensatz, Benachrichtigung, Empfaenger, Ausgabeart
            FROM Konfiguration WHERE Id = $id
            """, LiesKonfiguration, ("$id", id)).SingleOrDefault();

    public IReadOnlyList<Konfiguration> AlleKonfigurationen()
        => Lies(
            """
            SELECT Id, Richtung, PartnerId, Eingabedatei, Ausgabedatei, KonverterName, Zaehler, AbsenderGln,
                   Archivieren, Archivordner, ArchivTage, Logordner, LogTage, ArchivLoeschenAusserhalb,
                   EingabeZeichensatz, AusgabeZeichensatz, Benachrichtigung, Empfaenger, Ausgabeart
            FROM Konfiguration ORDER BY Id
            """, LiesKonfiguration);

    /// <summary>
    /// No foreign key points at Konfiguration, so deleting it breaks no constraint. Runs and
    /// deletion log entries with that Id stay in their tables.
    /// </summary>
    public void LoescheKonfiguration(int id)
        => Schreibe("", verbindung =>
            Befehl(verbindung, "DELETE FROM Konfiguration WHERE Id = $id", ("$id", id)).ExecuteNonQuery());

    public int NaechsterZaehler(int konfigurationsId)
    {
        using SqliteConnection verbindung = Oeffne();

        // Ein Befehl zählt hoch und gibt den neuen Stand zurück – da liest kein anderer Prozess dazwischen.
        object wert = Befehl(verbindung,
            "UPDATE Konfiguration SET Zaehler = Zaehler + 1 WHERE Id = $id RETURNING Zaehler",
            ("$id", konfigurationsId)).ExecuteScalar();

        // RETURNING yields no row when no configuration has the Id; ExecuteScalar then gives null
        // and the method throws. Otherwise the counter moves up by one inside the single
        // statement: a stored 41 becomes 42, and 42 is returned.
        return wert != null
            ? Convert.ToInt32(wert)
            : throw new InvalidOperationException(
                string.Format(Texte.Konfiguration_IdFehlt, konfigurationsId));
    }

    public void SetzeZaehler(int konfigurationsId, int wert)
    {
        // Zero is allowed, so the next NaechsterZaehler after SetzeZaehler(id, 0) returns 1.
        if (wert < 0)
        {
            throw new InvalidOperationException(Texte.Zaehler_Negativ);
        }

        using SqliteConnection verbindung = Oeffne();
        // A missing configuration updates no row, and Aendere throws Konfiguration_IdFehlt.
        Aendere(verbindung, string.Format(Texte.Konfiguration_IdFehlt, konfigurationsId),
            "UPDATE Konfiguration SET Zaehler = $wert WHERE Id = $id",
            ("$wert", wert), ("$id", konfigurationsId));
    }

    /// <summary>
    /// Richtung is parsed strictly, and the column's CHECK admits only Inbound and Outbound. The
    /// other enums use TryParse and fall back to the column defaults: an unreadable Ausgabeart
    /// becomes Datei, and an unreadable EingabeZeichensatz becomes Automatisch.
    /// </summary>
    private static Konfiguration LiesKonfiguration(SqliteDataReader r) => new()
    {
        Id = r.GetInt32(0),
        Richtung = Enum.Parse<Richtung>(r.GetString(1)),
        PartnerId = r.GetInt32(2),
        Eingabedatei = r.GetString(3),
        Ausgabedatei = r.GetString(4),
        KonverterName = r.GetString(5),
        Zaehler = r.GetInt32(6),
        AbsenderGln = r.GetString(7),
        Archivieren = r.GetInt32(8) != 0,
        Archivordner = r.GetString(9),
        ArchivTage = r.GetInt32(10),
        Logordner = r.GetString(11),
        LogTage = r.GetInt32(12),
        ArchivLoeschenAusserhalb = r.GetInt32(13) != 0,
        EingabeZeichensatz = Enum.TryParse(r.GetString(14), out Dateizeichensatz eingabe)
            ? eingabe : Dateizeichensatz.Automatisch,
        AusgabeZeichensatz = Enum.TryParse(r.GetString(15), out Dateizeichensatz ausgabe)
            ? ausgabe : Dateizeichensatz.Latin1,
        Benachrichtigung = Enum.TryParse(r.GetString(16), out Benachrichtigungsart regel)
            ? regel : Benachrichtigungsart.Aus,
        Empfaenger = r.GetString(17),
        Ausgabeart = Enum.TryParse(r.GetString(18), out Ausgabeart art) ? art : Ausgabeart.Datei,
    };

    /// <summary>
    /// Beginn keeps milliseconds, and finer parts are dropped by Zeitformat. The cast to long cuts
    /// Dauer to whole milliseconds, so 1.9 ms is stored as 1.
    /// </summary>
    public Laufprotokoll SchreibeLauf(Laufprotokoll lauf)
    {
        // Lauf has no foreign keys, so a run for an unknown configuration Id is stored as well.
        return Schreibe(Texte.Laufprotokoll_NichtGeschrieben, verbindung =>
        {
            lauf.Id = FuegeEin(verbindung,
                """
                INSERT INTO Lauf (KonfigurationId, Beginn, DauerMs, Herkunft, Rueckgabewert, Partner, Konverter,
                                  Eingabedatei, Ausgabedatei, Quellsaetze, Zielsaetze, Meldung, Archivdatei)
                VALUES ($konfig, $beginn, $dauer, $herkunft, $wert, $partner, $konverter,
                        $ein, $aus, $quelle, $ziel, $meldung, $archiv)
                """, ("$konfig", lauf.KonfigurationId),
                ("$beginn", lauf.Beginn.ToString(Zeitformat, CultureInfo.InvariantCulture)),
                ("$dauer", (long)lauf.Dauer.TotalMilliseconds),
                ("$herkunft", lauf.Herkunft), ("$wert", lauf.Rueckgabewert),
                ("$partner", lauf.Partner), ("$konverter", lauf.Konverter),
                ("$ein", lauf.Eingabedatei), ("$aus", lauf.Ausgabedatei),
                ("$quelle", lauf.Quellsaetze), ("$ziel", lauf.Zielsaetze),
                ("$meldung", lauf.Meldung), ("$archiv", lauf.Archivdatei));
            return lauf;
        });
    }

    /// <summary>
    /// Runs come back newest first by Id, at most anzahl rows (500 by default). The index on
    /// (KonfigurationId, Id) serves the filtered form.
    /// </summary>
    public IReadOnlyList<Laufprotokoll> Laeufe(int? konfigurationsId = null, int anzahl = 500)
        => konfigurationsId is int id
            ? Lies("""
                SELECT Id, KonfigurationId, Beginn, DauerMs, Herkunft, Rueckgabewert, Partner, Konverter,
                       Eingabedatei, Ausgabedatei, Quellsaetze, Zielsaetze, Meldung, Archivdatei
                FROM Lauf WHERE KonfigurationId = $id ORDER BY Id DESC LIMIT $anzahl
                """, LiesLauf, ("$id", id), ("$anzahl", anzahl))
            : Lies("""
                SELECT Id, KonfigurationId, Beginn, DauerMs, Herkunft, Rueckgabewert, Partner, Konverter,
                       Eingabedatei, Ausgabedatei, Quellsaetze, Zielsaetze, Meldung, Archivdatei
                FROM Lauf ORDER BY Id DESC LIMIT $anzahl
                """, LiesLauf, ("$anzahl", anzahl));

    /// <summary>
    /// Beginn is compared as text. With zero-padded year, month, day and time in that order, text
    /// order equals time order, so every run that began before grenze is removed and the count of
    /// removed rows is returned.
    /// </summary>
    public int LoescheLaeufeVor(DateTime grenze)
    {
        using SqliteConnection verbindung = Oeffne();
        return Befehl(verbindung, "DELETE FROM Lauf WHERE Beginn < $grenze",
            ("$grenze", grenze.ToString(Zeitformat, CultureInfo.InvariantCulture))).ExecuteNonQuery();
    }

    /// <summary>
    /// The tuple names match the parameters in LoeschungEinfuegen, and Zeit is formatted like all
    /// other timestamps.
    /// </summary>
    private static (string Name, object Wert)[] LoeschungWerte(Loescheintrag eintrag)
        => [ ("$zeit", eintrag.Zeit.ToString(Zeitformat, CultureInfo.InvariantCulture)),
             ("$konfig", eintrag.KonfigurationId), ("$aktion", eintrag.Aktion),
             ("$pfad", eintrag.Pfad), ("$benutzer", eintrag.Benutzer) ];

    /// <summary>
    /// An empty Benutzer is filled on the object itself with Loescheintrag.AktuellerBenutzer before
    /// the insert, so the returned entry shows the stored user.
    /// </summary>
    public Loescheintrag SchreibeLoeschung(Loescheintrag eintrag)
        => Schreibe(Texte.Loeschprotokoll_NichtGeschrieben, verbindung =>
        {
            if (eintrag.Benutzer.Length == 0)
            {
                eintrag.Benutzer = Loescheintrag.AktuellerBenutzer;
            }

            eintrag.Id = FuegeEin(verbindung, LoeschungEinfuegen, LoeschungWerte(eintrag));
            return eintrag;
        });

    /// <summary>
    /// Entries come back newest first, at most anzahl rows; the index on (KonfigurationId, Id)
    /// serves the filtered query.
    /// </summary>
    public IReadOnlyList<Loescheintrag> Loeschungen(int? konfigurationsId = null, int anzahl = 500)
        => konfigurationsId is int id
            ? Lies("SELECT Id, Zeit, KonfigurationId, Aktion, Pfad, Benutzer FROM Loeschung WHERE KonfigurationId = $id ORDER BY Id DESC LIMIT $anzahl",
                LiesLoeschung, ("$id", id), ("$anzahl", anzahl))
            : Lies("SELECT Id, Zeit, KonfigurationId, Aktion, Pfad, Benutzer FROM Loeschung ORDER BY Id DESC LIMIT $anzahl",
                LiesLoeschung, ("$anzahl", anzahl));

    /// <summary>
    /// Zeit must be in Zeitformat, as written through LoeschungWerte.
    /// </summary>
    private static Loescheintrag LiesLoeschung(SqliteDataReader r) => new()
    {
        Id = r.GetInt32(0),
        Zeit = DateTime.ParseExact(r.GetString(1), Zeitformat, CultureInfo.InvariantCulture),
        KonfigurationId = r.GetInt32(2),
        Aktion = r.GetString(3),
        Pfad = r.GetString(4),
        Benutzer = r.GetString(5),
    };

    /// <summary>
    /// Starts from the defaults of GlobaleKonfiguration and overwrites a value only when its key
    /// exists and reads correctly. Each lookup through EinstellungAus opens its own connection.
    /// </summary>
    public GlobaleKonfiguration LadeGlobaleKonfiguration()
    {
        var allgemein = new GlobaleKonfiguration();

        // NumberStyles.None accepts digits only: "30" gives 30, while "-5", " 30" or "+30" fail
        // and the default stays.
        if (int.TryParse(EinstellungAus(SchluesselProtokollTage),
            NumberStyles.None, CultureInfo.InvariantCulture, out int tage))
        {
            allgemein.ProtokollTage = tage;
        }

        string? sprache = EinstellungAus(SchluesselSprache);
        // An unknown stored language is ignored and the default language remains.
        if (sprache is not null && Sprache.IstGueltig(sprache))
        {
            allgemein.Sprache = sprache;
        }

        allgemein.SmtpServer = EinstellungAus(SchluesselSmtpServer) ?? "";
        if (int.TryParse(EinstellungAus(SchluesselSmtpPort),
            NumberStyles.None, CultureInfo.InvariantCulture, out int port))
        {
            allgemein.SmtpPort = port;
        }

        // Any stored text other than "0" counts as switched on, and a missing key keeps the
        // default.
        if (EinstellungAus(SchluesselSmtpVerschluesselung) is string tls)
        {
            allgemein.SmtpVerschluesselung = tls != "0";
        }

        allgemein.SmtpBenutzer = EinstellungAus(SchluesselSmtpBenutzer) ?? "";
        // A null result from Entschluessele becomes an empty password rather than null.
        allgemein.SmtpKennwort = Kennwortschutz.Entschluessele(EinstellungAus(SchluesselSmtpKennwort) ?? "") ?? "";
        allgemein.Absenderadresse = EinstellungAus(SchluesselAbsenderadresse) ?? "";
        // IsDefined also rejects numeric text that TryParse accepts but that names no member of
        // Versandart.
        if (Enum.TryParse(EinstellungAus(SchluesselVersandart), out Versandart artDerAbsendung) && Enum.IsDefined(artDerAbsendung))
        {
            allgemein.Versandart = artDerAbsendung;
        }

        allgemein.GraphTenantId = EinstellungAus(SchluesselGraphTenantId) ?? "";
        allgemein.GraphClientId = EinstellungAus(SchluesselGraphClientId) ?? "";
        allgemein.GraphClientSecret = Kennwortschutz.Entschluessele(EinstellungAus(SchluesselGraphClientSecret) ?? "") ?? "";

        return allgemein;
    }
    /// <summary>
    /// Every check runs before the connection is opened, so an invalid value leaves all stored
    /// settings untouched.
    /// </summary>
    public void SpeichereGlobaleKonfiguration(GlobaleKonfiguration konfiguration)
    {
        if (konfiguration.ProtokollTage is < 0 or > GlobaleKonfiguration.MaxProtokollTage)
        {
            throw new InvalidOperationException(string.Format(Texte.ProtokollTage, GlobaleKonfiguration.MaxProtokollTage));
        }

        if (!Sprache.IstGueltig(konfiguration.Sprache))
        {
            throw new InvalidOperationException(
                string.Format(Texte.SpracheUnbekannt, konfiguration.Sprache));
        }

        // Valid ports are 1 through 65535 inclusive.
        if (konfiguration.SmtpPort is < 1 or > 65535)
        {
            throw new InvalidOperationException(Texte.Smtp_Port);
        }

        // Trimming happens on the passed object and before the checks, so addresses and names are
        // checked and stored without surrounding spaces.
        konfiguration.SmtpServer = konfiguration.SmtpServer.Trim();
        konfiguration.SmtpBenutzer = konfiguration.SmtpBenutzer.Trim();
        konfiguration.Absenderadresse = konfiguration.Absenderadresse.Trim();
        if (konfiguration.Absenderadresse.Length > 0
            && !Mailadressen.IstGueltig(konfiguration.Absenderadresse))
        {
            throw new InvalidOperationException(string.Format(
                Texte.Smtp_Absender, konfiguration.Absenderadresse));
        }

        if (!Enum.IsDefined(konfiguration.Versandart))
        {
            throw new InvalidOperationException(
                string.Format(Texte.Versandart_Unbekannt, konfiguration.Versandart));
        }

        konfiguration.GraphTenantId = konfiguration.GraphTenantId.Trim();
        konfiguration.GraphClientId = konfiguration.GraphClientId.Trim();
        konfiguration.GraphClientSecret = konfiguration.GraphClientSecret.Trim();
        // A tenant, when given, must start with a letter or digit and may continue with letters,
        // digits, dots and hyphens.
        if (konfiguration.GraphTenantId.Length > 0
            && !Regex.IsMatch(konfiguration.GraphTenantId, @"^[A-Za-z0-9][A-Za-z0-9.-]*$"))
        {
            throw new InvalidOperationException(
                string.Format(Texte.Graph_Tenant, konfiguration.GraphTenantId));
        }

        // A client ID, when given, must parse as a GUID.
        if (konfiguration.GraphClientId.Length > 0
            && !Guid.TryParse(konfiguration.GraphClientId, out _))
        {
            throw new InvalidOperationException(
                string.Format(Texte.Graph_Client, konfiguration.GraphClientId));
        }

        CultureInfo feste = CultureInfo.InvariantCulture;
        using SqliteConnection verbindung = Oeffne();
        using SqliteTransaction transaktion = verbindung.BeginTransaction();
        // All twelve keys are written on each save inside one transaction, so either the whole set
        // changes or none of it does.
        foreach ((string schluessel, string wert) eintrag in new[]
        {
            (SchluesselProtokollTage, konfiguration.ProtokollTage.ToString(feste)),
            (SchluesselSprache, konfiguration.Sprache ?? ""),
            (SchluesselSmtpServer, konfiguration.SmtpServer),
            (SchluesselSmtpPort, konfiguration.SmtpPort.ToString(feste)),
            (SchluesselSmtpVerschluesselung, konfiguration.SmtpVerschluesselung ? "1" : "0"),
            (SchluesselSmtpBenutzer, konfiguration.SmtpBenutzer),
            (SchluesselSmtpKennwort, Kennwortschutz.Verschluessele(konfiguration.SmtpKennwort)),
            (SchluesselAbsenderadresse, konfiguration.Absenderadresse),
            (SchluesselVersandart, konfiguration.Versandart.ToString()),
            (SchluesselGraphTenantId, konfiguration.GraphTenantId),
            (SchluesselGraphClientId, konfiguration.GraphClientId),
            (SchluesselGraphClientSecret, Kennwortschutz.Verschluessele(konfiguration.GraphClientSecret)),
        })
        {
            // The upsert inserts a missing key and overwrites the value of an existing one.
            Befehl(transaktion,
                """
                INSERT INTO Einstellung (Schluessel, Wert) VALUES ($schluessel, $wert)
                ON CONFLICT (Schluessel) DO UPDATE SET Wert = excluded.Wert
                """, ("$schluessel", eintrag.schluessel), ("$wert", eintrag.wert)).ExecuteNonQuery();
        }

        transaktion.Commit();
    }

    /// <summary>
    /// Dauer comes back from whole milliseconds, and Beginn must be in Zeitformat.
    /// </summary>
    private static Laufprotokoll LiesLauf(SqliteDataReader r) => new()
    {
        Id = r.GetInt32(0),
        KonfigurationId = r.GetInt32(1),
        Beginn = DateTime.ParseExact(r.GetString(2), Zeitformat, CultureInfo.InvariantCulture),
        Dauer = TimeSpan.FromMilliseconds(r.GetInt64(3)),
        Herkunft = r.GetString(4),
        Rueckgabewert = r.GetInt32(5),
        Partner = r.GetString(6),
        Konverter = r.GetString(7),
        Eingabedatei = r.GetString(8),
        Ausgabedatei = r.GetString(9),
        Quellsaetze = r.GetInt32(10),
        Zielsaetze = r.GetInt32(11),
        Meldung = r.GetString(12),
        Archivdatei = r.GetString(13),
    };

    /// <summary>
    /// Öffnet eine eigene Verbindung für einen Vorgang.
    /// </summary>
    private SqliteConnection Oeffne()
    {
        // The caller owns the opened connection and must dispose it.
        var verbindung = new SqliteConnection(_verbindung);
        verbindung.Open();
        return verbindung;
    }

    /// <summary>
    /// Ein Wert der Einstellungstabelle – <see langword="null"/>, wenn die
    /// Datenbank den Schlüssel nicht kennt.
    /// </summary>
    private string EinstellungAus(string schluessel)
        => Lies("SELECT Wert FROM Einstellung WHERE Schluessel = $schluessel",
                r => r.GetString(0), ("$schluessel", schluessel))
            .SingleOrDefault();

    private static SqliteCommand Befehl(
        SqliteConnection verbindung, string sql, params (string Name, object Wert)[] werte)
    {
        // Each tuple becomes a named parameter through AddWithValue, so values enter as parameters
        // and not as SQL text.
        SqliteCommand befehl = verbindung.CreateCommand();
        befehl.CommandText = sql;
        foreach ((string name, object wert) in werte)
        {
            befehl.Parameters.AddWithValue(name, wert);
        }

        return befehl;
    }

    /// <summary>Fügt eine Zeile ein und liefert ihre neue Nummer (rowid ist die Id).</summary>
    private static int FuegeEin(
        SqliteConnection verbindung, string sql, params (string Name, object Wert)[] werte)
    {
        // last_insert_rowid belongs to the connection, so reading it right after on the same
        // connection gives this insert's row. With Id as INTEGER PRIMARY KEY, that rowid is the
        // Id.
        Befehl(verbindung, sql, werte).ExecuteNonQuery();
        return Convert.ToInt32(Befehl(verbindung, "SELECT last_insert_rowid()").ExecuteScalar());
    }

    private static void Aendere(SqliteConnection verbindung, string fehltMeldung, string sql,
        params (string Name, object Wert)[] werte)
    {
        // Zero affected rows means no row had the given Id, which is reported with the caller's
        // message.
        if (Befehl(verbindung, sql, werte).ExecuteNonQuery() == 0)
        {
            throw new InvalidOperationException(fehltMeldung);
        }
    }

    /// <summary>
    /// Eine verletzte Einschränkung (Fremdschlüssel, Eindeutigkeit) wird in die
    /// übergebene Meldung übersetzt – alle anderen Fehler kommen unverändert
    /// heraus.
    /// </summary>
    private T Schreibe<T>(string regelMeldung, Func<SqliteConnection, T> zugriff)
    {
        using SqliteConnection verbindung = Oeffne();
        // The when filter leaves SQLite errors with codes other than 19, and all other exceptions,
        // unchanged; the connection is disposed in both cases.
        try
        {
            return zugriff(verbindung);
        }
        catch (SqliteException fehler) when (fehler.SqliteErrorCode == Einschraenkung)
        {
            throw new InvalidOperationException(regelMeldung, fehler);
        }
    }

    private List<T> Lies<T>(string sql, Func<SqliteDataReader, T> lies, params (string Name, object Wert)[] werte)
    {
        using SqliteConnection verbindung = Oeffne();
        using SqliteDataReader leser = Befehl(verbindung, sql, werte).ExecuteReader();
        // Rows are copied into the list while reader and connection are still open, so the caller
        // gets a finished list, or an empty one when nothing matches.
        var liste = new List<T>();
        while (leser.Read())
        {
            liste.Add(lies(leser));
        }

        return liste;
    }
}
