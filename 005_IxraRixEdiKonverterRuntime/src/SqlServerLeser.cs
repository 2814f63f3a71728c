/*
 * Runs one parameterised query against SQL Server and returns its rows as plain values, refusing
 * anything that changes data. Lies wraps Abfrage and turns driver, cast, argument and overflow
 * errors into an InvalidOperationException that names the table. Abfrage gets its connection
 * string from Verbindungstext, binds the values through Parameter, converts each field through
 * Wert and finally rolls back its transaction. It rejects a result over the row limit, a second
 * result set and any positive count of affected rows.
 */
using System.Data;
using System.Globalization;
using IxraRix.EdiKonverter.Repository;
using Microsoft.Data.SqlClient;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Eine Anfrage an die SQL-LINK-Verbindung: die Tabelle, der Anfragetext, die Werte der Parameter.
/// </summary>
public sealed record SqlAnfrage(string Tabelle, string Text, IReadOnlyList<object> Parameter);

/// <summary>
/// Das Ergebnis einer Anfrage: so viele Spalten breit wie die Anfrage, eine Zeile je Datensatz.
/// </summary>
public sealed record SqlErgebnis(int Spalten, IReadOnlyList<object?[]> Zeilen);

/// <summary>
/// Der SQL-Leser auf eine SQL-Server-Verbindung.
/// </summary>
public sealed class SqlServerLeser(string verbindung, string kennwort) : ISqlLeser
{
    /// <summary>
    /// Die Wartezeit auf eine Anfrage, in Sekunden.
    /// </summary>
    public const int Zeitlimit = 60;

    /// <summary>
    /// Die höchste Zahl der Datensätze.
    /// </summary>
    public const int HoechstensZeilen = 100_000;

    public SqlErgebnis Lies(SqlAnfrage anfrage)
    {
        try
        {
            return Abfrage(anfrage);
        }
        catch (Exception fehler) when (fehler is SqlException or InvalidCastException or ArgumentException or OverflowException)
        {
            throw new InvalidOperationException(string.Format(Texte.L_SqlFehler, anfrage.Tabelle, fehler.Message), fehler);
        }
    }

    private SqlErgebnis Abfrage(SqlAnfrage anfrage)
    {
        using var verbindung = new SqlConnection(Verbindungstext(anfrage.Tabelle));
        verbindung.Open();
        // The transaction exists only to be rolled back, so whatever the query text may have
        // changed is discarded.
        using var versuch = verbindung.BeginTransaction(IsolationLevel.ReadCommitted);
        using var befehl = verbindung.CreateCommand();
        befehl.Transaction = versuch;
        befehl.CommandType = CommandType.Text;
        befehl.CommandText = anfrage.Text;
        befehl.CommandTimeout = Zeitlimit;
        // Names follow position: the third value becomes @p2, so the query text must use these
        // names.
        for (var stelle = 0; stelle < anfrage.Parameter.Count; stelle++)
            befehl.Parameters.Add(Parameter($"@p{stelle}", anfrage.Parameter[stelle]));
        var zeilen = new List<object?[]>();
        int spalten, veraendert;
        using (var leser = befehl.ExecuteReader())
        {
            spalten = leser.FieldCount;
            while (leser.Read())
            {
                // Checked before adding, so exactly 100,000 rows pass and reading the 100,001st
                // throws.
                if (zeilen.Count == HoechstensZeilen)
                    throw new InvalidOperationException(string.Format(Texte.L_SqlZuVieleZeilen, anfrage.Tabelle, HoechstensZeilen));
                var zeile = new object?[spalten];
                for (var spalte = 0; spalte < spalten; spalte++) zeile[spalte] = Wert(leser, spalte);
                zeilen.Add(zeile);
            }
            // A further result set means more than one statement, which is treated as not
            // read-only.
            if (leser.NextResult()) throw new InvalidOperationException(string.Format(Texte.L_SqlNichtNurLesen, anfrage.Tabelle));
            // RecordsAffected is read after Close, once the reader has consumed every statement.
            leser.Close();
            veraendert = leser.RecordsAffected;
        }
        versuch.Rollback();
        // A plain SELECT reports -1, so only a positive count means data was changed; the rollback
        // above has already undone it.
        if (veraendert > 0) throw new InvalidOperationException(string.Format(Texte.L_SqlNichtNurLesen, anfrage.Tabelle));
        return new SqlErgebnis(spalten, zeilen);
    }

    /// <summary>
    /// Die Verbindungszeichenfolge, mit entschlüsseltem Kennwort, nur lesend.
    /// </summary>
    /// <remarks>
    /// Der Anwendungsname ist nur der Vorgabewert; einen, den die Definition mitgibt, lässt die
    /// Anwendung unangetastet.
    /// </remarks>
    private string Verbindungstext(string tabelle)
    {
        var baustein = new SqlConnectionStringBuilder(verbindung);
        // An empty key keeps whatever password the connection string holds; a key that does not
        // decrypt (null) throws, naming the table.
        if (kennwort.Length > 0)
            baustein.Password = Kennwortschutz.Entschluessele(kennwort, Kennwortschutz.SqlZusatz)
                ?? throw new InvalidOperationException(string.Format(Texte.L_SqlKennwort, tabelle));
        baustein.ApplicationIntent = ApplicationIntent.ReadOnly;
        // Replaced only when empty or still one of the driver's two default names.
        if (string.IsNullOrEmpty(baustein.ApplicationName)
            || baustein.ApplicationName is "Framework Microsoft SqlClient Data Provider" or "Core Microsoft SqlClient Data Provider")
            baustein.ApplicationName = "IxraRix.EdiKonverter SQL-LINK";
        return baustein.ConnectionString;
    }

    /// <summary>
    /// Integers are widened so that int and long both bind as BigInt; every other value is turned
    /// into text of at most 4000 characters.
    /// </summary>
    private static SqlParameter Parameter(string name, object wert) => wert switch
    {
        long roh => new(name, SqlDbType.BigInt) { Value = roh },
        int roh => new(name, SqlDbType.BigInt) { Value = (long)roh },
        decimal roh => new(name, SqlDbType.Decimal) { Value = roh },
        _ => new(name, SqlDbType.NVarChar, 4000) { Value = RunExecutor.Text(wert) },
    };

    /// <summary>
    /// Der Wert eines Feldes für das Ergebnis.
    /// </summary>
    private static object? Wert(SqlDataReader leser, int spalte)
    {
        // NULL becomes an empty string, so callers cannot tell it from an empty text.
        if (leser.IsDBNull(spalte)) return "";
        var wert = leser.GetValue(spalte);
        // The SQL type name separates date columns, which give eight digits (yyyyMMdd), from other
        // DateTime columns, which give fourteen.
        var art = leser.GetDataTypeName(spalte).ToLowerInvariant();
        // Whole numbers come back as long and floating values as decimal, so callers only see
        // string, long or decimal.
        return wert switch
        {
            string text => text,
            bool eintrag => eintrag ? "1" : "0",
            byte or short or int or long => Convert.ToInt64(wert, CultureInfo.InvariantCulture),
            decimal roh => roh,
            float or double => Convert.ToDecimal(wert, CultureInfo.InvariantCulture),
            DateTime roh => art == "date"
                ? roh.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                : roh.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
            DateTimeOffset roh => roh.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
            TimeSpan roh => roh.ToString("hhmmss", CultureInfo.InvariantCulture),
            byte[] roh => Convert.ToHexString(roh),
            Guid roh => roh.ToString().ToUpperInvariant(),
            _ => Convert.ToString(wert, CultureInfo.InvariantCulture) ?? "",
        };
    }
}
