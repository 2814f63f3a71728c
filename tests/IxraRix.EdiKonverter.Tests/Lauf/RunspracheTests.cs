/*
 * Runs one definition with START, RUN and END sections through Probelauf and checks its exact
 * output, then appends single faulty statements to an END section to show each runtime error
 * ending the run. RUN-CONF writes the header from the K line and buffers accepted P lines in
 * POSTEN, which END-CONF replays with WHILE NEXT before writing the totals.
 */
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Lauf;

/// <summary>Die Anweisungen und Funktionen von START, RUN und END, durch den Probelauf.</summary>
public class RunspracheTests
{
    /// <summary>Kopf und Positionen als CSV; die Positionen gehen über eine Tabelle erst am Ende hinaus.</summary>
    private const string Kopf = """
        ::GLOBAL-CONF
        :  CONST ~~KUNDE = "K1"
        :  TEMPLATE ~~NL FIELD.NL.X1 = X"0A"
        :  CHAR-LIST.UMLAUTE = "Ä","Ö"
        :  CHAR-LIST.ERSATZ = "AE","OE"
        :  CHAR-LIST.LEER = " "
        :  CHAR-LIST.ZIFFERN = "0" - "9"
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
        :        WARNING ("{P-NAME} übergangen")
        :     END-IF
        :  END-IF
        ::END-CONF
        :  WHILE NEXT POSTEN
        :     INC (NUMMER)
        :     NR = NUMMER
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
        :  DATEI = CONCAT ~~KUNDE "-" NUMMER "/" I
        :  KENNUNG = DATEI
        :  WRITE SUMME
        :  CHANGE TARGET-FILE = DATEI
        :  NAME = "Ende"
        :  WRITE POS
        :  ERROR ("{NUMMER} Positionen")
        """;

    [Fact]
    public void Anweisungen_und_Funktionen_in_einem_Lauf()
    {
        // The fixed time passed as jetzt makes DATE, FORMAT-DATE and TIME reproducible. Birne
        // fails the AND and is not Kiwi, so it only raises a warning; Kiwi with quantity 0 gets in
        // through the OR, so the condition groups as (A AND B) OR C.
        var ergebnis = Probelauf.Fuehre(Definition, "K;4012345000009;Äpfel Öl\nP;Apfel;3\nP;Birne;12\nP;Kiwi;0\n",
            jetzt: new DateTime(2024, 3, 5, 14, 7, 9));

        Assert.Equal((null, 0), (ergebnis.Fehler, ergebnis.Befunde.Count));
        Assert.Equal("40123450000099AEpfelOEl\n01Apfel05pfe\n02Kiwi 04iwi\n115001205.03.202414:07K1-2/4\n", ergebnis.Ausgabe);
        // The '/' becomes '_' in the extra file's name, and NR, LAENGE and KURZ from earlier POS
        // writes do not carry over into this record.
        Assert.Equal(("K1-2_4", "00Ende 00   \n"), (ergebnis.Zusatz!.Name, ergebnis.Zusatz.Ausgabe));
        Assert.Equal(["Birne übergangen"], ergebnis.Warnungen);
        // ERROR lässt die Ausgabe stehen, der Lauf gilt aber als gescheitert.
        Assert.Equal(["2 Positionen"], ergebnis.Anwenderfehler);
        Assert.False(ergebnis.Erfolgreich);
    }

    /// <summary>
    /// UMLAUTE has two entries while the range "0" - "9" gives ZIFFERN ten; I &gt; 0 never turns
    /// false, so the FOR hits its pass limit.
    /// </summary>
    [Theory]
    [InlineData("CHANGE TARGET-FILE = OHNE", "der Name der Zieldatei ist leer")]
    [InlineData("FOR (I = 1; I > 0; I++)\n:  END-FOR", "endet nicht nach 100000 Durchläufen")]
    [InlineData("TEXT = CALCULATE 4 / 0", "Division durch null")]
    [InlineData("TEXT = CALCULATE 4 + WAS", "'WAS' ist weder Zahl noch Feld")]
    [InlineData("TEXT = CALCULATE (1 + 2", "schließende Klammer fehlt")]
    [InlineData("TEXT = CALCULATE 1 2", "unerwartet '2'")]
    [InlineData("TEXT = CALCULATE 1 +", "endet zu früh")]
    [InlineData("TEXT = DATE (WWW)", "Datumsformat WWW")]
    [InlineData("TEXT = FORMAT-DATE (TEXT, \"DD.MM.CCYY\")", "„abc“ ist kein Datum")]
    [InlineData("TEXT = TRANSLATE FEHLT TO ERSATZ", "Zeichenliste FEHLT")]
    [InlineData("TEXT = TRANSLATE UMLAUTE TO ZIFFERN", "verschieden lang")]
    [InlineData("WRITE NIX", "WRITE NIX")]
    [InlineData("IF TEXT\n:  END-IF", "Bedingung 'TEXT'")]
    [InlineData("TEXT = WAS", "TEXT = WAS")]
    public void Laufzeitfehler_brechen_den_Lauf_mit_ihrer_Meldung_ab(string zeile, string meldung)
    {
        // OHNE is empty for the CHANGE case and TEXT holds "abc", which is no date; with input
        // "K;1" and no RUN section, nothing is written before the failing line.
        var ergebnis = Probelauf.Fuehre(Kopf + "\n::END-CONF\n:  OHNE = \"\"\n:  TEXT = \"abc\"\n:  " + zeile, "K;1\n");

        // Zero findings shows these lines pass the check and fail only while running.
        Assert.Equal((null, 0), (ergebnis.Ausgabe, ergebnis.Befunde.Count));
        Assert.Contains(meldung, ergebnis.Fehler);
    }
}
