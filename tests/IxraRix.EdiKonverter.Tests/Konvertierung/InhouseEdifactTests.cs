/*
 * Tests conversions between flat in-house records and EDIFACT text, and the field formatter on its
 * own. Fixed-length and CSV sources become segments concatenated from TEXT templates and formatted
 * fields. The EDIFACT source is read segment by segment with patterns such as BGM+*+VALUE. The
 * theory cases pin down how field type, length, decimals and attributes turn a value into output.
 * Other cases expect too-long or negative numbers and non-segment input to stop the run without
 * output.
 */
using IxraRix.EdiKonverter.Dsl;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Konvertierung;

public class InhouseEdifactTests
{
    /// <summary>
    /// The source record is cut as X3, X8 and X6. The target has no separators of its own, so each
    /// segment is the TEXT value, the field and the ENDE template's fixed value joined together.
    /// </summary>
    private const string Festlaenge = """
        ::GLOBAL-CONF
        :  TEMPLATE ~~TEXT FIELD.TEXT.X40.TRIM
        :  TEMPLATE ~~ENDE FIELD.ENDE.X1.TRIM = X"27"
        ::SOURCE-CONF
        :  FIXED-LENGTH
        :  RECORD.S-SATZ
        :     FIELD.S-ART.X3
        :     FIELD.S-NR.X8
        :     FIELD.S-MENGE.X6
        ::TARGET-CONF
        :  RECORD.BGM
        :     ~~TEXT = "BGM+220+"
        :     FIELD.NR.X35.TRIM
        :     ~~ENDE
        :  RECORD.QTY
        :     ~~TEXT = "QTY+21:"
        :     FIELD.MENGE.Z10(2).TRIM
        :     ~~ENDE
        ::RUN-CONF
        :  IF S-ART = "KOP"
        :     NR = S-NR
        :     WRITE BGM
        :  END-IF
        :  IF S-ART = "POS"
        :     MENGE = S-MENGE
        :     WRITE QTY
        :  END-IF
        """;

    [Fact]
    public void Feste_Satzlaenge_nach_Edifact()
    {
        // 'POS        12.50' splits into POS, eight blanks and 12.50. TRIM on Z10(2) drops the
        // trailing zero, giving 12.5. The last line is shorter than the 17-character record, yet
        // it still yields QTY+21:3.
        var ergebnis = Probelauf.Fuehre(Festlaenge, "KOP4711    \nPOS        12.50\nPOS        3\n");
        Assert.Empty(ergebnis.Befunde);
        Assert.Null(ergebnis.Fehler);
        Assert.Equal("BGM+220+4711'QTY+21:12.5'QTY+21:3'", ergebnis.Ausgabe);
    }

    /// <summary>
    /// SKIP-RECORDS drops the header line, and the comma decimal mark lets 2,5 be read as 2.5.
    /// GET_VALUE counts fields from 1, so GET_VALUE (2) is the column after the record type.
    /// </summary>
    private const string Csv = """
        ::GLOBAL-CONF
        :  TEMPLATE ~~TEXT FIELD.TEXT.X40.TRIM
        :  TEMPLATE ~~ENDE FIELD.ENDE.X1.TRIM = X"27"
        :  SOURCE-DECIMAL-MARK = ","
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  RECORD-DELIMITER = X"0D0A"
        :  FIELD-DELIMITER = ";"
        :  SKIP-RECORDS = 1
        :  RECORD.S-SATZ
        :     FIELD.S-ART.X3
        ::TARGET-CONF
        :  RECORD.LIN
        :     ~~TEXT = "LIN+"
        :     FIELD.POS.N6.TRIM
        :     ~~TEXT = "++"
        :     FIELD.EAN.X14.TRIM
        :     ~~TEXT = ":SRV'QTY+21:"
        :     FIELD.MENGE.Z15(3).TRIM
        :     ~~ENDE
        ::RUN-CONF
        :  IF S-ART = "POS"
        :     POS = GET_VALUE (2)
        :     EAN = GET_VALUE (3)
        :     MENGE = GET_VALUE (4)
        :     WRITE LIN
        :  END-IF
        """;

    [Fact]
    public void Csv_nach_Edifact()
    {
        // The KOP row has only two fields, but no IF branch uses it, so only the two POS rows
        // write LIN.
        var ergebnis = Probelauf.Fuehre(Csv, "Art;Nr;EAN;Menge\r\nPOS;1;4012345000009;2,5\r\nKOP;x\r\nPOS;2;4000000000000;10\r\n");
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler);
        Assert.Equal("LIN+1++4012345000009:SRV'QTY+21:2.5'LIN+2++4000000000000:SRV'QTY+21:10'", ergebnis.Ausgabe);
    }

    /// <summary>
    /// Each IF tests the current segment's tag. Patterns match literals and * element by element
    /// and take the value at VALUE. The trailing colon in LIN+*+*+VALUE: keeps only the first
    /// component, so SRV is left out of EAN.
    /// </summary>
    internal const string Edifact = """
        ::SOURCE-CONF
        :  FORMAT = EDIFACT
        :  FIELD.SEGMENT.X3
        ::TARGET-CONF
        :  RECORD.KOPF
        :     FIELD.K-ART.X3 = "K"
        :     FIELD.NR.X10
        :     FIELD.NAME.U14
        :     FIELD.DATUM.X10
        :  RECORD.POS
        :     FIELD.P-ART.X3 = "P"
        :     FIELD.EAN.X14
        :     FIELD.MENGE.N7(2)
        :     FIELD.PREIS.-9(2)
        ::RUN-CONF
        :  IF SEGMENT = "BGM"
        :     NR = BGM+*+VALUE
        :  END-IF
        :  IF SEGMENT = "DTM"
        :     DATUM = DTM+137:VALUE
        :     DATUM = FORMAT-DATE (DATUM, "DD.MM.CCYY")
        :  END-IF
        :  IF SEGMENT = "NAD"
        :     NAME = NAD+BY+*+*+VALUE
        :     WRITE KOPF
        :  END-IF
        :  IF SEGMENT = "LIN"
        :     EAN = LIN+*+*+VALUE:
        :  END-IF
        :  IF SEGMENT = "QTY"
        :     MENGE = QTY+21:VALUE
        :  END-IF
        :  IF SEGMENT = "PRI"
        :     PREIS = PRI+AAA:VALUE
        :     WRITE POS
        :  END-IF
        """;

    /// <summary>
    /// M?'ller and Stra?:e carry a released apostrophe and colon that must survive as data. UNT+7
    /// is one short of the eight segments from UNH to UNT, which only matters when validation is
    /// switched on.
    /// </summary>
    internal const string Bestellung = "UNA:+,? 'UNB+UNOC:3+4012345000009:14+4000000000000:14+240101:1200+1'\n"
            + "UNH+1+ORDERS:D:01B:UN:EAN010'BGM+220+B?+4711+9'DTM+137:20240131:102'NAD+BY+4012345000009::9++M?'ller Stra?:e'\n"
            + "LIN+1++4012345000009:SRV'QTY+21:2,5'PRI+AAA:-3,75'UNT+7+1'UNZ+1+1'";

    [Fact]
    public void Edifact_nach_Inhouse()
    {
        // Das UNA setzt das Komma als Dezimalzeichen und ? als Freigabe.
        var ergebnis = Probelauf.Fuehre(Edifact, Bestellung);
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler);
        // K is padded to X3, B+4711 to X10, the name is upper-cased to U14 and the date
        // reformatted. In the POS record, N7(2) turns 2,5 into 0000250, and -9(2) right-aligns
        // -3.75 in nine places. The two records follow each other without a separator.
        Assert.Equal("K  B+4711    M'LLER STRA:E 31.01.2024"
            + "P  4012345000009 0000250    -3.75", ergebnis.Ausgabe);
    }

    /// <summary>
    /// N6(2) rounds 12.345 to 12.35 and drops the point, giving 001235. F pads an empty value with
    /// zeros. S always puts a sign before zero padding. -8(2) right-aligns with an explicit plus. Z
    /// shows a sign only for the negative case, LEFT aligns it left, and TRIM cuts 12.00 to 12.
    /// Non-numeric text in N4 passes through unpadded. With IF-CHANGED, the cases expect empty
    /// output for 000 on N4 and for ' A' against the default A.
    /// </summary>
    [Theory]
    [InlineData("X6", "ab", "ab    ")]
    [InlineData("U6.TRIM", " ab ", "AB")]
    [InlineData("X6.TRIM-END", " ab ", " ab")]
    [InlineData("N6(2)", "12.345", "001235")]
    [InlineData("F4", "", "0000")]
    [InlineData("S5", "-12", "-0012")]
    [InlineData("S5", "12", "+0012")]
    [InlineData("-8(2)", "3.5", "   +3.50")]
    [InlineData("Z8(2)", "-3.5", "   -3.50")]
    [InlineData("Z8(2).LEFT", "3.5", "3.50    ")]
    [InlineData("Z8(2).TRIM", "12.00", "12")]
    [InlineData("N4", "abc", "abc")]
    [InlineData("N4.IF-CHANGED", "000", "")]
    [InlineData("X4.IF-CHANGED = \"A\"", " A", "")]
    public void Feldarten_und_Attribute(string form, string wert, string erwartet) =>
        Assert.Equal(erwartet, FieldFormatter.Format(FieldSpecParser.Parse("FIELD.F." + form), wert));

    [Fact]
    public void Dezimalzeichen_von_Quelle_und_Ziel()
    {
        // The third argument sets the output decimal mark, and quellDezimalzeichen the mark read
        // in the input. 3,5 read with a comma therefore becomes 3.50.
        var feld = FieldSpecParser.Parse("FIELD.F.Z8(2)");
        Assert.Equal("   -3,50", FieldFormatter.Format(feld, "-3.5", ","));
        Assert.Equal("    3.50", FieldFormatter.Format(feld, "3,5", ".", quellDezimalzeichen: ','));
    }

    [Theory]
    [InlineData("N3", "1234", "F.N3")]
    [InlineData("N3", "-1", "-1")]
    public void Zu_lang_oder_negativ_bricht_den_Lauf_ab(string form, string wert, string genannt)
    {
        var definition = $"""
            ::TARGET-CONF
            :  RECORD.R
            :     FIELD.F.{form}
            ::RUN-CONF
            :  F = "{wert}"
            :  WRITE R
            """;
        // 1234 needs four digits, so the error names the field as F.N3. N has no sign, so for -1
        // the error quotes the value itself.
        var ergebnis = Probelauf.Fuehre(definition, "x");
        Assert.Null(ergebnis.Ausgabe);
        Assert.Contains(genannt, ergebnis.Fehler);
    }

    [Fact]
    public void Edifactquelle_mit_Nicht_Segment_bricht_ab_und_Muster_ohne_Treffer_laesst_den_Wert()
    {
        // A line that is not a segment aborts the EDIFACT read with an error instead of being
        // skipped.
        Assert.Contains("kein Segment", Probelauf.Fuehre(Edifact, "BGM+220+1'\nkein Segment'").Fehler);
        // Ohne UNA gelten ' + : und ? als Freigabe. Das zweite BGM passt nicht auf BGM+*+VALUE und lässt NR stehen.
        var ergebnis = Probelauf.Fuehre(Edifact, "BGM+220+1?'2'BGM+220'NAD+BY+1'");
        // The released apostrophe makes NR 1'2. NAD then writes KOPF padded to its full 3+10+14+10
        // = 37 characters.
        Assert.Equal("K  1'2".PadRight(37), ergebnis.Ausgabe);
        // Three matching BGM segments give only two values, because the repeated 1 appears once in
        // the expected list.
        Assert.Equal(["4711", "1"], Probelauf.Musterwerte(Edifact, "BGM+220+4711'BGM+220+1'BGM+220+1'", "BGM+*+VALUE"));
    }
}
