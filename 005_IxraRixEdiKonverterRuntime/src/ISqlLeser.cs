namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Die Abfragen der Wandlung.
/// </summary>
public interface ISqlLeser
{
  /// <summary>
  /// Each call takes one request and returns its result.
  /// </summary>
  SqlErgebnis Lies(SqlAnfrage anfrage);
}
