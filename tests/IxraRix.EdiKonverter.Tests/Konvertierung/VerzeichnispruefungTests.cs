/*
 * Checks how the VALIDATE setting decides the effect of directory findings in generated or read
 * EDIFACT on a run. The ORDERS definition takes the order number, quantity qualifier and quantity
 * from one CSV line. Each test varies a single input value and inspects the Rueckgabewert, the
 * message text and whether an output file appeared.
 */
using System.Text;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Konvertierung;

public class VerzeichnispruefungTests : Konvertierungslauf
{
    /// <summary>Eine Bestellung nach D.01B; Menge und Mengenqualifier kommen aus der Eingabe.</summary>
    private static string Bestellung(string pruefung) => $$"""
        ::GLOBAL-CONF
        :  TEMPLATE ~~TEXT FIELD.TEXT.X99.TRIM
        :  VALIDATE = {{pruefung}}
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  FIELD-DELIMITER = ";"
        :  FIELD.S-ART.X3
        ::TARGET-CONF
        :  RECORD.KOPF
        :     ~~TEXT = "UNA:+.? 'UNB+UNOC:3+4012345000009:14+4000000000000:14+240115:1030+1'UNH+1+ORDERS:D:01B:UN:EAN010'"
        :     ~~TEXT = "BGM+220+"
        :     FIELD.NR.X35.TRIM
        :     ~~TEXT = "+9'DTM+137:20240115:102'NAD+BY+4012345000009::9'NAD+SU+4000000000000::9'"
        :  RECORD.POS
        :     ~~TEXT = "LIN+1++4000862141404:SRV'QTY+"
        :     FIELD.QUALIFIER.X4.TRIM
        :     ~~TEXT = ":"
        :     FIELD.MENGE.N15.TRIM
        :     ~~TEXT = "'UNS+S'UNT+9+1'UNZ+1+1'"
        ::RUN-CONF
        :  NR = GET_VALUE (2)
        :  WRITE KOPF
        :  QUALIFIER = GET_VALUE (3)
        :  MENGE = GET_VALUE (4)
        :  WRITE POS
        """;

    [Fact]
    public void Gueltige_Ausgabe_wird_ohne_Befund_geschrieben()
    {
        var (ergebnis, ausgabe) = Fuehre(Bestellung("STRICT"), Encoding.ASCII.GetBytes("KOP;4711;21;5"));

        Assert.Equal(Rueckgabewert.Erfolgreich, ergebnis.Wert);
        Assert.Contains("QTY+21:5'", Encoding.ASCII.GetString(ausgabe!));
    }

    /// <summary>
    /// The four-character qualifier 2100 breaks the length rule. ON finishes with warnings, STRICT
    /// stops without an output file, and OFF neither checks it nor names 6063 in the message.
    /// </summary>
    [Theory]
    [InlineData("ON", "2100", Rueckgabewert.ErfolgreichMitWarnungen)]
    [InlineData("STRICT", "2100", Rueckgabewert.Anwenderfehler)]
    [InlineData("OFF", "2100", Rueckgabewert.Erfolgreich)]
    // Ein Code außerhalb der Codeliste ist nur ein Hinweis und bleibt auch streng geprüft eine Warnung.
    [InlineData("STRICT", "999", Rueckgabewert.ErfolgreichMitWarnungen)]
    public void Befund_in_der_Ausgabe_warnt_oder_haelt_den_Lauf_an(string pruefung, string qualifier, Rueckgabewert wert)
    {
        // 6063 ist an..3.
        var (ergebnis, ausgabe) = Fuehre(Bestellung(pruefung), Encoding.ASCII.GetBytes($"KOP;4711;{qualifier};5"));

        Assert.Equal(wert, ergebnis.Wert);
        // In these cases, only Anwenderfehler suppresses the output file.
        Assert.Equal(wert != Rueckgabewert.Anwenderfehler, ausgabe is not null);
        Assert.Equal(pruefung != "OFF", ergebnis.Meldung.Contains("6063"));
    }

    [Fact]
    public void Mit_Gruppentrenner_wird_die_Eingabe_geprueft()
    {
        // Switches on strict validation for the EDIFACT-source definition by inserting a
        // GLOBAL-CONF block before SOURCE-CONF.
        var definition = InhouseEdifactTests.Edifact.Replace("::SOURCE-CONF", "::GLOBAL-CONF\n:  VALIDATE = STRICT\n::SOURCE-CONF");

        var (ergebnis, ausgabe) = Fuehre(definition, Encoding.ASCII.GetBytes(InhouseEdifactTests.Bestellung));

        // Die Eingabe zählt acht Segmente, ihr UNT nennt sieben.
        Assert.Equal(Rueckgabewert.Anwenderfehler, ergebnis.Wert);
        // Here the finding comes from the input, yet the run still stops before any output file is
        // written.
        Assert.Null(ausgabe);
        Assert.Contains("UNT", ergebnis.Meldung);
    }
}
