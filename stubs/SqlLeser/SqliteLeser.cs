// Stand-in for SQL Server, the database SQL-LINK reads through SqlServerLeser: an ISqlLeser that
// runs the same parameterised SELECT (@p0, @p1, ...) on a SQLite file, opened read-only.
using System.Globalization;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Data.Sqlite;

namespace SqlLeser;

/// <summary>
/// Der SQL-Leser auf eine SQLite-Datei statt auf einen SQL Server; die Verbindung ist eine
/// SQLite-Verbindungszeichenfolge (<c>Data Source=…</c>).
/// </summary>
public sealed class SqliteLeser(string verbindung) : ISqlLeser
{
    public SqlErgebnis Lies(SqlAnfrage anfrage)
    {
        try
        {
            return Abfrage(anfrage);
        }
        catch (SqliteException fehler)
        {
            // Wie beim SQL Server: Datenbankfehler kommen mit dem Namen der Tabelle zurück.
            throw new InvalidOperationException($"SQL-LINK {anfrage.Tabelle}: {fehler.Message}", fehler);
        }
    }

    private SqlErgebnis Abfrage(SqlAnfrage anfrage)
    {
        // Nur lesend, wie die Verbindung des SQL Servers.
        var baustein = new SqliteConnectionStringBuilder(verbindung) { Mode = SqliteOpenMode.ReadOnly };
        using var datenbank = new SqliteConnection(baustein.ConnectionString);
        datenbank.Open();
        using var befehl = datenbank.CreateCommand();
        befehl.CommandText = anfrage.Text;
        for (var stelle = 0; stelle < anfrage.Parameter.Count; stelle++)
            befehl.Parameters.AddWithValue($"@p{stelle}", anfrage.Parameter[stelle] switch
            {
                int zahl => (long)zahl,
                long or decimal => anfrage.Parameter[stelle],
                var wert => RunExecutor.Text(wert),
            });
        var zeilen = new List<object?[]>();
        using var leser = befehl.ExecuteReader();
        while (leser.Read())
        {
            var zeile = new object?[leser.FieldCount];
            for (var spalte = 0; spalte < leser.FieldCount; spalte++) zeile[spalte] = Wert(leser.GetValue(spalte));
            zeilen.Add(zeile);
        }
        return new SqlErgebnis(leser.FieldCount, zeilen);
    }

    /// <summary>Die Werte in der Form des SQL-Server-Lesers: NULL leer, ganze Zahlen long, Kommazahlen decimal.</summary>
    private static object? Wert(object wert) => wert switch
    {
        DBNull => "",
        long zahl => zahl,
        double zahl => Convert.ToDecimal(zahl, CultureInfo.InvariantCulture),
        byte[] roh => Convert.ToHexString(roh),
        _ => Convert.ToString(wert, CultureInfo.InvariantCulture) ?? "",
    };
}
