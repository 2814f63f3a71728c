/*
 * Runs SQL-LINK against a file-based SQLite database: each test builds the database in its own
 * temporary folder, writes a definition whose SQL-CONNECTION points at that file, and hands
 * MappingEngine a SqliteLeser. The RUN section refills the temp table ARTIKEL from the query for
 * every input record and writes one POS record per returned row.
 */
using IxraRix.EdiKonverter.Dsl;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Data.Sqlite;
using SqlLeser;

namespace IxraRix.EdiKonverter.Tests.Lauf;

/// <summary>SQL-LINK über den SQLite-Leser, der dem Lauf anstelle des SQL Servers gegeben wird.</summary>
public class SqlLinkTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh folder that Dispose
    /// removes.
    /// </summary>
    private readonly string _ordner = Directory.CreateTempSubdirectory("IxraRixSql-").FullName;

    public void Dispose()
    {
        // Pooled SQLite connections can keep the database file open; clearing the pools first lets
        // the folder be deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_ordner, recursive: true);
    }

    /// <summary>Die Artikeldatenbank und die Definition, deren SQL-CONNECTION auf sie zeigt.</summary>
    private string Definition(string abfrage)
    {
        // The table is created if missing and then emptied, so the four inserted rows are its only
        // contents whenever a definition is built.
        var datei = Path.Combine(_ordner, "artikel.db");
        using (var datenbank = new SqliteConnection($"Data Source={datei}"))
        {
            datenbank.Open();
            using var befehl = datenbank.CreateCommand();
            befehl.CommandText = """
                CREATE TABLE IF NOT EXISTS Artikel (Ean TEXT, Name TEXT, Preis REAL, Bestand INTEGER);
                DELETE FROM Artikel;
                INSERT INTO Artikel VALUES ('111', 'Apfel', 2.5, 10), ('111', 'Apfelsaft', NULL, 50),
                                           ('111', 'Apfelmus', 1.25, 3), ('222', 'Birne', 3, 20);
                """;
            befehl.ExecuteNonQuery();
        }
        // With $$ only double braces interpolate, so the file path is inserted while {S-EAN},
        // {MENGE} and {~~SPERRE} stay in the query as placeholders filled for each record.
        return $$"""
            ::GLOBAL-CONF
            :  CONST ~~SPERRE = "Apfelmus"
            :  TEMPLATE ~~NL FIELD.NL.X1 = X"0A"
            ::SOURCE-CONF
            :  FORMAT = CSV
            :  RECORD-DELIMITER = X"0A"
            :  FIELD-DELIMITER = ";"
            :  RECORD.S
            :     FIELD.S-EAN.X3
            :  TEMP-TABLE.ARTIKEL
            :     FIELD.A-NAME.X10
            :     FIELD.A-PREIS.X6
            ::TARGET-CONF
            :  RECORD.POS
            :     FIELD.EAN.X3
            :     FIELD.NAME.X10
            :     FIELD.PREIS.Z6(2)
            :     ~~NL
            ::LINK-CONF
            :  SQL-CONNECTION = "Data Source={{datei}}"
            ::RUN-CONF
            :  MENGE = GET_VALUE (2)
            :  MENGE = CALCULATE MENGE * 1
            :  SQL-LINK ARTIKEL = "{{abfrage}}"
            :  WHILE NEXT ARTIKEL
            :     EAN = S-EAN
            :     NAME = A-NAME
            :     PREIS = A-PREIS
            :     WRITE POS
            :  END-WHILE
            """;
    }

    private static Wandlung Wandle(string text, string eingabe)
    {
        var definition = new DslInterpreter().Interpret(text);
        // Checking for no diagnostics first keeps a faulty definition from showing up as a wrong
        // output or a misleading exception.
        Assert.Empty(definition.Diagnostics);
        // So reicht der Aufrufer dem Lauf seinen Leser; ohne ihn baute die Engine den SQL-Server-Leser.
        var engine = new MappingEngine(definition) { SqlLeser = new SqliteLeser(definition.Link.SqlVerbindung) };
        return engine.Wandle(eingabe);
    }

    [Fact]
    public void Abfrage_mit_Parametern_fuellt_die_Tabelle_fuer_WHILE_NEXT_je_Satz_neu()
    {
        // For "111;1" all three 111 rows have Bestand of at least 1, and ~~SPERRE removes
        // Apfelmus; PREIS as Z6(2) turns 2.5 into "  2.50".
        var wandlung = Wandle(Definition("SELECT Name, Preis FROM Artikel WHERE Ean = {S-EAN} AND Bestand >= {MENGE} AND Name <> {~~SPERRE} ORDER BY Name"),
            "111;1\n333;1\n222;20\n");

        // 111 ohne den gesperrten Apfelmus: zwei Artikel, NULL als leerer Preis; 333 findet nichts, und
        // die Zeilen von 111 sind ersetzt, nicht noch einmal durchlaufen; 222 mit Bestand genau 20.
        Assert.Equal("111Apfel       2.50\n111Apfelsaft   0.00\n222Birne       3.00\n", wandlung.Ausgabe);
    }

    [Fact]
    public void Abfrage_mit_anderer_Spaltenzahl_als_die_Tabelle_bricht_ab()
    {
        // engine.Wandle throws here, so the column mismatch surfaces as an exception rather than
        // in an error field of a result.
        var fehler = Assert.Throws<InvalidOperationException>(() =>
            Wandle(Definition("SELECT Name FROM Artikel WHERE Ean = {S-EAN}"), "111;1\n"));

        Assert.Equal("SQL-LINK ARTIKEL: die Abfrage liefert 1 Spalten, die Tabelle hat 2 Felder.", fehler.Message);
    }
}
