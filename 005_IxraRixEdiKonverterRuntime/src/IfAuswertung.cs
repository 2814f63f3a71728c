/*
 * Holds one IF condition's section, line and text, with how often it evaluated true and false, for
 * the IF table in Lauflog.Text.
 */
namespace IxraRix.EdiKonverter.Runtime;

public sealed record IfAuswertung(string Sektion, int Zeile, string Bedingung, int Wahr, int Falsch);
