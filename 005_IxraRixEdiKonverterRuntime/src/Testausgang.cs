/*
 * Lists the three possible outcomes of a test: Gleich, Abweichend, Befunde.
 */
namespace IxraRix.EdiKonverter.Runtime;

public enum Testausgang
{
  Gleich,
  Abweichend,
  Befunde
}
