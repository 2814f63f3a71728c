using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using Microsoft.Data.Sqlite;

namespace IxraRix.EdiKonverter.Tests.Repository;

public class SchemaTests : Tempordner
{
    private static object Sql(string datei, string sql)
    {
        // Pooling=False releases the file when the connection is disposed, so bytes can be
        // compared and the temp folder deleted afterwards.
        using var v = new SqliteConnection($"Data Source={datei};Pooling=False");
        v.Open();
        using var b = v.CreateCommand();
        b.CommandText = sql;
        // For a script that returns no rows ExecuteScalar yields null; the ! only silences the
        // nullable warning.
        return b.ExecuteScalar()!;
    }

    [Fact]
    public void Neue_Datei_bekommt_Version_3_ohne_Sicherung()
    {
        var speicher = new SqliteKonfigurationsSpeicher(Pfad("neu.db"));
        Assert.Null(speicher.Sicherung);
        // user_version is read back as a 64-bit integer, hence 3L.
        Assert.Equal(3L, Sql(Pfad("neu.db"), "PRAGMA user_version"));
        Assert.Null(new SqliteKonfigurationsSpeicher(Pfad("neu.db")).Sicherung);
        // Only the database file exists: no backup was written for a new file.
        Assert.Single(Directory.GetFiles(Ordner));
    }

    [Fact]
    public void Alte_Datei_wird_gesichert_und_umgestellt()
    {
        var datei = Pfad("alt.db");
        // Stand der Version 1: ohne die nachgerüsteten Spalten und ohne die späteren Tabellen.
        Sql(datei, """
            CREATE TABLE Partner (Id INTEGER PRIMARY KEY AUTOINCREMENT, Firmenname TEXT NOT NULL, Gln TEXT NOT NULL UNIQUE);
            CREATE TABLE Konverter (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL UNIQUE COLLATE NOCASE, Definition TEXT NOT NULL);
            CREATE TABLE Konfiguration (Id INTEGER PRIMARY KEY AUTOINCREMENT, Richtung TEXT NOT NULL, PartnerId INTEGER NOT NULL REFERENCES Partner (Id),
                Eingabedatei TEXT NOT NULL, Ausgabedatei TEXT NOT NULL, KonverterName TEXT NOT NULL REFERENCES Konverter (Name) ON UPDATE CASCADE);
            CREATE TABLE Lauf (Id INTEGER PRIMARY KEY AUTOINCREMENT, KonfigurationId INTEGER NOT NULL, Beginn TEXT NOT NULL, DauerMs INTEGER NOT NULL,
                Herkunft TEXT NOT NULL, Rueckgabewert INTEGER NOT NULL, Partner TEXT NOT NULL, Konverter TEXT NOT NULL, Eingabedatei TEXT NOT NULL,
                Ausgabedatei TEXT NOT NULL, Quellsaetze INTEGER NOT NULL, Zielsaetze INTEGER NOT NULL, Meldung TEXT NOT NULL);
            INSERT INTO Partner (Firmenname, Gln) VALUES ('Muster', '4012345000009');
            INSERT INTO Konverter (Name, Definition) VALUES ('Alt', '::RUN-CONF' || char(10) || ': X = JOIN(A, B)' || char(10) || '::TARGET-CONF' || char(10) || ': RECORD.KOPF.1' || char(10));
            INSERT INTO Konfiguration (Richtung, PartnerId, Eingabedatei, Ausgabedatei, KonverterName) VALUES ('Inbound', 1, 'ein.txt', 'aus.txt', 'Alt');
            PRAGMA user_version = 1;
            """);
        // Original bytes, kept to compare with the backup.
        var vorher = File.ReadAllBytes(datei);

        var speicher = new SqliteKonfigurationsSpeicher(datei);

        Assert.NotNull(speicher.Sicherung);
        // Backup name: the original base name, ".vor-Schema3-", an 8-digit and a 6-digit time
        // stamp, then ".db".
        Assert.Matches(@"alt\.vor-Schema3-\d{8}-\d{6}\.db$", speicher.Sicherung);
        Assert.Equal(vorher, File.ReadAllBytes(speicher.Sicherung));
        Assert.Equal(3L, Sql(datei, "PRAGMA user_version"));
        // "alt" finds "Alt" because the Name column collates NOCASE.
        var konverter = speicher.LadeKonverter("alt")!;
        // The migration turns JOIN into CONCAT and drops the trailing ".1" from the record
        // reference; char(10) in the script makes the expected "\n" match.
        Assert.Equal("::RUN-CONF\n: X = CONCAT(A, B)\n::TARGET-CONF\n: RECORD.KOPF\n", konverter.Definition);
        Assert.Equal("", konverter.Haltepunkte);
        var k = speicher.LadeKonfiguration(1)!;
        // Columns added by the migration take defaults: automatic input charset, Latin1 output, no
        // notification, file output, counter 0.
        Assert.Equal((Richtung.Inbound, Dateizeichensatz.Automatisch, Dateizeichensatz.Latin1, Benachrichtigungsart.Aus, Ausgabeart.Datei, 0),
            (k.Richtung, k.EingabeZeichensatz, k.AusgabeZeichensatz, k.Benachrichtigung, k.Ausgabeart, k.Zaehler));
        // The counter starts at 0, so the first NaechsterZaehler yields 1.
        Assert.Equal(1, speicher.NaechsterZaehler(1));
        // Writing a run with Archivdatei and a regression test only works if the migration added
        // the later columns and tables.
        speicher.SchreibeLauf(new Laufprotokoll { KonfigurationId = 1, Archivdatei = "a" });
        speicher.SpeichereRegressionstest(new Regressionstest { KonverterName = "Alt", Name = "T" });
        // A file already at version 3 is not backed up again.
        Assert.Null(new SqliteKonfigurationsSpeicher(datei).Sicherung);
    }

    [Fact]
    public void Neuere_Datei_wird_abgelehnt()
    {
        var datei = Pfad("neuer.db");
        // Version 4 is above the version the store handles.
        Sql(datei, "CREATE TABLE Zukunft (Id INTEGER); PRAGMA user_version = 4;");
        var vorher = File.ReadAllBytes(datei);
        Assert.Throws<InvalidOperationException>(() => new SqliteKonfigurationsSpeicher(datei));
        // The refused file is unchanged and no backup sits next to it.
        Assert.Equal(vorher, File.ReadAllBytes(datei));
        Assert.Single(Directory.GetFiles(Ordner));
    }
}
