/*
 * Runs one conversion per language and checks that the message and the log use that language for
 * the result and the run origin.
 */
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Tests.Unbeaufsichtigt;

/// <summary>Die Spracheinstellung gilt für Meldung und Protokoll eines Laufs.</summary>
[Collection("Umgebungsvariable")]
public class SpracheTests : Laufplatz
{
    [Theory]
    [InlineData(Sprache.Englisch, "converted to", "Successful", "Command line")]
    [InlineData(Sprache.Deutsch, "gewandelt nach", "Erfolgreich", "Kommandozeile")]
    public void LaufMeldetUndProtokolliertInDerGewaehltenSprache(string sprache, string meldung, string wert, string herkunft)
    {
        var id = Konfiguration().Id;
        Datei(Path.Combine("ein", "a.csv"), "ABC;Schraube\n");
        try
        {
            Sprache.Setze(sprache);
            var ergebnis = Fuehre(id);

            Assert.Contains(meldung, ergebnis.Meldung);
            var log = File.ReadAllText(Assert.Single(Logs()));
            Assert.Contains(wert, log);
            Assert.Contains(herkunft, log);
        }
        finally
        {
            // Restores German, because the other tests assert German messages.
            Sprache.Setze(Sprache.Deutsch);
        }
    }
}
