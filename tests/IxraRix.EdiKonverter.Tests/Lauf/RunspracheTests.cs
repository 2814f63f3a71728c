using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Lauf;

/// <summary>Die Anweisungen und Funktionen von START, RUN und END, durch den Probelauf.</summary>
public class RunspracheTests
{
    /// <summary>Kopf und Positionen als CSV; die Positionen gehen über eine Tabelle erst am Ende hinaus.</summary>
    internal const string Kopf = """
        ::GLOBAL-CONF
        :  CONST ~~KUNDE = "K1"
        :  TEMPLATE ~~NL FIELD.NL.X1 = X"0A"
        :  CHAR-LIST.UMLAUTE = "Ä","Ö"
        :  CHAR-LIST.ERSATZ = "AE","OE"
        :  CHAR-LIST.LEER = " "
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  RECORD-DELIMITER = X"0A"
        :  FIELD-DELIMITER = ";"
        :  RECORD.S
        :     FIELD.S-ART.X1
        :  TEMP-TABLE.POSTEN
        :     FIELD.P-NAME.X10
        :     FIELD.P-MENGE.N3
        ::TARGET-CONF
        :  RECORD.KOPF
        :     FIELD.GLN.X13
        :     FIELD.PZ.X1
        :     FIELD.TEXT.X20.TRIM
        :     ~~NL
        :  RECORD.POS
        :     FIELD.NR.N2
        :     FIELD.NAME.X5
        :     FIELD.LAENGE.N2
        :     FIELD.KURZ.X3
        :     ~~NL
        :  RECORD.SUMME
        :     FIELD.ANZAHL.N3
        :     FIELD.GESAMT.N4
        :     FIELD.DATUM.X10
        :     FIELD.ZEIT.X5
        :     FIELD.KENNUNG.X12.TRIM
        :     ~~NL
        """;

    private const string Definition = Kopf + """

        ::START-CONF
        :  ANZAHL = 100
        ::RUN-CONF
        :  IF S-ART = "K"
        :     GLN = GET_VALUE (2)
        :     BASIS = SUBSTRING (1, 12, GLN)
        :     PZ = CHECK_DIGIT (BASIS)
        :     TEXT = GET_VALUE (3)
        :     TEXT = TRANSLATE UMLAUTE TO ERSATZ
        :     TEXT = REMOVE LEER
        :     WRITE KOPF
        :  ELSE
        :     P-NAME = GET_VALUE (2)
        :     P-MENGE = GET_VALUE (3)
        :     IF P-MENGE > 0
        :     AND P-NAME <> "Birne"
        :     OR P-NAME = "Kiwi"
        :        INSERT POSTEN
        :     ELSE
        :        WARNING ("{P-NAME} ohne Menge")
        :     END-IF
        :  END-IF
        ::END-CONF
        :  WHILE NEXT POSTEN
        :     INC (NR)
        :     NAME = P-NAME
        :     LAENGE = LEN (P-NAME)
        :     KURZ = SUBSTRING (2, 3, P-NAME)
        :     GESAMT = CALCULATE (GESAMT + P-MENGE) * 2
        :     WRITE POS
        :  END-WHILE
        :  FOR (I = 1; I <= 3; I++)
        :     INC (ANZAHL, 5)
        :  END-FOR
        :  HEUTE = DATE (CCYYMMDD)
        :  DATUM = FORMAT-DATE (HEUTE, "DD.MM.CCYY")
        :  ZEIT = TIME ("HH:MM")
        :  KENNUNG = CONCAT ~~KUNDE "-" NR "/" I
        :  WRITE SUMME
        :  CHANGE TARGET-FILE = "rest_{NR}.txt"
        :  WRITE POS
        :  ERROR ("{NR} Positionen")
        """;

    [Fact]
    public void Anweisungen_und_Funktionen_in_einem_Lauf()
    {
        var ergebnis = Probelauf.Fuehre(Definition, "K;4012345000009;Äpfel Öl\nP;Apfel;3\nP;Birne;12\nP;Kiwi;0\n",
            jetzt: new DateTime(2024, 3, 5, 14, 7, 9));

        Assert.Null(ergebnis.Fehler);
        Assert.Empty(ergebnis.Befunde);
        Assert.Equal("""
            40123450000099AEpfelOEl
            01Apfel05ppf
            02Kiwi 04iwi
            115  06005.03.202414:07K1-02/4

            """.ReplaceLineEndings("\n"), ergebnis.Ausgabe);
    }
}
