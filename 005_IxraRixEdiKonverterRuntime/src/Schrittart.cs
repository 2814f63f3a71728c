namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// There are no explicit values, so the order sets the numbers and Satz is the default.
/// </summary>
public enum Schrittart
{
  Satz,                   // ^ und ^^
  Zuweisung,              // INPUT1[1..3] = "SU";
  Bedingung,
  Schreiben,
  Erhoehen,
  Schleife,
  Einfuegen,              // INSERT
  Zielwechsel,            // CHANGE TARGET-FILE
  Meldung,                // WARNING, ERROR
  Sonstiges
}
