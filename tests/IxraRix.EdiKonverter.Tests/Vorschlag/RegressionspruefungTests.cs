/*
 * Records regression tests the way the editor does and replays them against a definition. Lege
 * converts the sample input and keeps the expected output, the SQLite store saves it and reads it
 * back, and Pruefe converts again and compares. ErsteAbweichung compares two outputs line by line,
 * or segment by segment for EDIFACT, and reports the first difference with its number. A
 * definition with findings blocks both recording and comparing.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Vorschlag;

public sealed class RegressionspruefungTests : IDisposable
{
    private const string Definition = """
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  RECORD-DELIMITER = X"0A"
        :  FIELD-DELIMITER = ";"
        :  RECORD.S-SATZ
        :     FIELD.S-ART.X3
        ::TARGET-CONF
        :  RECORD.ZEILE
        :     FIELD.ART.X3
        :     FIELD.NAME.X6
        :     FIELD.TAG.X8
        :     FIELD.ENDE.X1 = X"0A"
        ::RUN-CONF
        :  ART = S-ART
        :  NAME = GET_VALUE (2)
        :  TAG = DATE (CCYYMMDD)
        :  IF NAME = EMPTY
        :     WARNING ("Satz {ART} ohne Namen")
        :  END-IF
        :  WRITE ZEILE
        """;

    private readonly string _ordner = Directory.CreateTempSubdirectory("IxraRixRegression-").FullName;

    public void Dispose() => Directory.Delete(_ordner, recursive: true);

    /// <summary>Wie der Editor: Konverter gespeichert, Test gelegt und gespeichert, dann aus dem Speicher gelesen.</summary>
    private Regressionstest LegeUndLies()
    {
        var speicher = new SqliteKonfigurationsSpeicher(Path.Combine(_ordner, "konfiguration.db"));
        speicher.SpeichereKonverter(new Konverter { Name = "CSV", Definition = Definition });
        // Lege converts at the given time. The stored Stichtag keeps whole seconds only, so the
        // 250 ms are dropped.
        var test = Regressionspruefung.Lege("CSV", "Zwei Sätze", Definition, "A01;Apfel\nB02;\n",
            new Partner { Gln = "4000001000005", Firmenname = "Kunde" }, null, new DateTime(2024, 2, 1, 10, 30, 15, 250));
        speicher.SpeichereRegressionstest(test);
        return Assert.Single(speicher.Regressionstests("CSV"));
    }

    [Fact]
    public void Gelegter_Test_ist_spaeter_gleich()
    {
        var test = LegeUndLies();

        Assert.Equal("WARNING: Satz B02 ohne Namen\nA01Apfel 20240201\nB02      20240201\n", test.Erwartet);
        Assert.Equal(new DateTime(2024, 2, 1, 10, 30, 15), test.Stichtag);
        // DATE gilt am Stichtag des Tests, nicht am Tag der Prüfung.
        var ergebnis = Regressionspruefung.Pruefe(test, Definition);
        Assert.Equal(Testausgang.Gleich, ergebnis.Ausgang);
        Assert.True(ergebnis.Bestanden);
    }

    [Fact]
    public void Abweichung_nennt_die_erste_Zeile()
    {
        var test = LegeUndLies();
        var ergebnis = Regressionspruefung.Pruefe(test, Definition.Replace("NAME.X6", "NAME.X5"));

        Assert.Equal(Testausgang.Abweichend, ergebnis.Ausgang);
        Assert.Equal(new Abweichung("Zeile", 2, "A01Apfel 20240201", "A01Apfel20240201"), ergebnis.Abweichung);
        // Ein Wandlungsfehler ersetzt den ganzen Befund; die fehlenden Zeilen zählen mit.
        var fehler = Regressionspruefung.Pruefe(test, Definition.Replace("WRITE ZEILE", "WRITE ZEILX"));
        Assert.Equal(1, fehler.Abweichung!.Nummer);
        Assert.StartsWith("Wandlungsfehler: ", fehler.Jetzt);
        // One line against two: the missing second line appears as (fehlt).
        Assert.Equal(new Abweichung("Zeile", 2, "b", "(fehlt)"), Regressionspruefung.ErsteAbweichung("a\nb", "a"));
    }

    [Fact]
    public void Edifact_wird_je_Segment_verglichen()
    {
        // The UNA string sets ? as the release character, so ?' inside UNH does not end the
        // segment. The segments are UNA, UNB and UNH, and the third is the one that differs.
        var lang = "UNA:+.? 'UNB+" + new string('x', 200) + "'UNH+1?'+";
        var abweichung = Regressionspruefung.ErsteAbweichung(lang + "A'UNT+2+1'", lang + "B'UNT+2+1'");

        Assert.Equal(new Abweichung("Segment", 3, "UNH+1?'+A'", "UNH+1?'+B'"), abweichung);
        // CR LF and LF count as equal, and number 0 means no difference.
        Assert.Equal(0, Regressionspruefung.ErsteAbweichung("a\r\nb", "a\nb").Nummer);
    }

    [Fact]
    public void Befunde_verhindern_Test_und_Vergleich()
    {
        var test = LegeUndLies();
        // The RECHTS suffix produces findings, so no comparison takes place, the result has no
        // Abweichung but a reason, and Lege throws.
        var falsch = Definition.Replace("TAG.X8", "TAG.X8.RECHTS");

        var ergebnis = Regressionspruefung.Pruefe(test, falsch);
        Assert.Equal(Testausgang.Befunde, ergebnis.Ausgang);
        Assert.Null(ergebnis.Abweichung);
        Assert.False(string.IsNullOrEmpty(ergebnis.Grund));
        Assert.Throws<InvalidOperationException>(() =>
            Regressionspruefung.Lege("CSV", "T", falsch, "A01;x\n", null, null, DateTime.Now));
    }
}
