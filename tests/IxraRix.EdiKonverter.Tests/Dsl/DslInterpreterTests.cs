/*
 * Runs DSL text through DslInterpreter.Interpret and checks the resulting definition: each
 * section, the syntax tree of the RUN and END blocks, and the diagnostics with their DSL line
 * numbers and suggestions. Some tests call the helpers directly: FieldSpecParser for field lines,
 * DslValue for literals, SqlAbfrage for SQL-LINK queries and Datumsformat for FORMAT-DATE.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Tests.Dsl;

public class DslInterpreterTests
{
    /// <summary>
    /// Counting from 1 at the `*` comment line, the template root `&lt;Bestellung` is the DSL's
    /// 23rd line and `IF S-SEG = "LIN"` its 39th; the assertions below expect exactly these
    /// numbers.
    /// </summary>
    private const string Bestellung = """
        * Bestellung EDIFACT -> XML nach Vorlage
        ::GLOBAL-CONF
        :  CONST ~~LAND = "DE"
        :  TEMPLATE ~~TRENNER FIELD.TRENNER.X1 = ";"
        :  CHAR-LIST.EDIFACT-ZEICHEN = "+",":"
        :  DECIMAL-MARK = ","
        :  VALIDATE = STRICT
        ::SOURCE-CONF
        :  FORMAT = EDIFACT
        :  RECORD.S-SATZ
        :     FIELD.S-SEG.X3
        :  TEMP-TABLE.ARTIKEL
        :     FIELD.ART-NAME.X35.TRIM
        ::TARGET-CONF
        :  FORMAT = LAYOUT
        :  RECORD.KOPF
        :     FIELD.NR.X10.TRIM
        :     FIELD.DATUM.X10
        :  RECORD.POS
        :     FIELD.EAN.X13.LEFT
        ::LAYOUT-CONF
        * Die Vorlage
        <Bestellung xmlns:layout="urn:ixrarix:edikonverter:layout" nr="{NR}" datum="{DATUM}">
          <Pos layout:for-each="POS" layout:if="EAN NOT EMPTY"><Ean>{EAN}</Ean><Land>{~~LAND}</Land></Pos>
        </Bestellung>
        ::LINK-CONF
        :  SQL-CONNECTION = "Server=db;Database=edi"
        :  SQL-PASSWORD = "dpapi:AAAA"
        ::START-CONF
        :  ZAEHLER = 0
        ::RUN-CONF
        :  IF S-SEG = "BGM"
        :     NR = BGM+*+VALUE
        :  END-IF
        :  IF S-SEG = "DTM"
        :     DATUM = DTM+*:VALUE
        :     DATUM = FORMAT-DATE (DATUM, "DD.MM.CCYY")
        :  END-IF
        :  IF S-SEG = "LIN"
        :     EAN = LIN+*+*:VALUE
        :     SQL-LINK ARTIKEL = "SELECT Name FROM Artikel WHERE Ean = {EAN}"
        :     WHILE NEXT ARTIKEL
        :        INC (ZAEHLER)
        :     END-WHILE
        :     WRITE POS
        :  END-IF
        ::END-CONF
        :  FOR (I = 1; I <= 2; I++)
        :     INC (ZAEHLER, 2)
        :  END-FOR
        :  WARNING ("{ZAEHLER} Artikel")
        :  WRITE KOPF
        :  CHANGE TARGET-FILE = "bestellung_{DATUM}.xml"
        """;

    [Fact]
    public void DefinitionMitAllenAbschnitten_WirdZurKonverterdefinition()
    {
        var definition = new DslInterpreter().Interpret(Bestellung);

        Assert.Empty(definition.Diagnostics);
        Assert.True(definition.Global.TryGetConstant("~~LAND", out var land) && land == "DE");
        Assert.Equal(";", definition.Global.Defines["~~TRENNER"].Template!.DefaultValue);
        Assert.Equal(Verzeichnispruefungsart.Streng, definition.Global.Validate);
        Assert.Equal(",", definition.Global.DecimalCharacter);

        Assert.Equal(Datenformat.Getrennt, definition.Source.Format);
        // An EDIFACT source is held as a delimited format. The apostrophe is its record delimiter,
        // the colon its field delimiter and the plus its group delimiter.
        Assert.Equal(("'", ":", "+"), (definition.Source.RecordDelimiter, definition.Source.FieldDelimiter, definition.Source.GroupDelimiter));
        Assert.Equal("S-SEG", definition.Source.RecordIdField);
        // The lookup with lowercase "artikel" still finds the table declared as ARTIKEL.
        Assert.Equal("ART-NAME", definition.Source.TempTable("artikel")!.Fields.Single().Name);

        Assert.Equal(Datenformat.Layout, definition.Target.Format);
        Assert.Equal(FieldAttribute.LeftAligned, definition.Target.Find("POS")!.Fields.Single().Attribute);
        Assert.Contains("POS", definition.Target.Vorlage!.Wiederholsaetze);
        // The template root keeps its line number within the whole DSL text, not within the LAYOUT
        // section.
        Assert.Equal(23, definition.Target.Vorlage.Wurzel.Zeile);

        Assert.Equal("Server=db;Database=edi", definition.Link.SqlVerbindung);
        Assert.IsType<AssignmentNode>(Assert.Single(definition.Start.Nodes));
        Assert.Equal(3, definition.Run.Nodes.OfType<IfNode>().Count());
        var lin = definition.Run.Nodes.OfType<IfNode>().Last();
        Assert.Equal(39, lin.Zeile);
        // `INC` sits inside the WhileNode, so the IF branch holds just these four nodes.
        Assert.Equal(new[] { typeof(AssignmentNode), typeof(SqlLinkNode), typeof(WhileNode), typeof(WriteNode) },
            lin.TrueBranch.Select(n => n.GetType()));
        // The WARNING call becomes a CallNode, and the `INC` inside the loop belongs to the
        // ForNode.
        Assert.Equal(new[] { typeof(ForNode), typeof(CallNode), typeof(WriteNode), typeof(ChangeTargetNode) },
            definition.End.Nodes.Select(n => n.GetType()));

        Assert.Equal(new[] { "I", "ZAEHLER" }, definition.Variablen.Order());
    }

    [Fact]
    public void Syntaxfehler_MeldetSichMitZeile_UndLaeuftWeiter()
    {
        // RECHTS on the DSL's 3rd line is an unknown attribute, so the NR field is dropped. The
        // 5th line lacks the leading colon. Interpretation carries on, so NAME still lands in
        // KOPF.
        var definition = new DslInterpreter().Interpret("""
            ::TARGET-CONF
            :  RECORD.KOPF
            :     FIELD.NR.X10.RECHTS
            :     FIELD.NAME.X35
            FIELD.OHNE.DOPPELPUNKT
            """);

        Assert.Equal(new[] { 3, 5 }, definition.Diagnostics.Select(d => d.Zeile));
        Assert.Contains("RECHTS", definition.Diagnostics[0].Text);
        Assert.StartsWith("TARGET:", definition.Diagnostics[1].Text);
        Assert.Equal("NAME", definition.Target.Find("KOPF")!.Fields.Single().Name);

        // Without the X type letter, "10" is not a valid length, and the message quotes the whole
        // line.
        var fehler = Assert.Throws<DslSyntaxException>(() => FieldSpecParser.Parse("FIELD.NR.10"));
        Assert.Contains("FIELD.NR.10", fehler.Message);
    }

    [Fact]
    public void StellenzugriffImSegment_BekommtMusterAlsVorschlag()
    {
        // GET_VALUE on the 9th DSL line sits inside `IF SEGMENT = "LTX"`, so the suggestion names
        // LTX. The call on the 11th line has no known segment, so it gets only message text with
        // XXX in place of the tag.
        var definition = new DslInterpreter().Interpret("""
            ::SOURCE-CONF
            :  FORMAT = EDIFACT
            :  FIELD.SEGMENT.X3
            ::TARGET-CONF
            :  RECORD.TEXT
            :     FIELD.TEXT.X70
            ::RUN-CONF
            :  IF SEGMENT = "LTX"
            :     TEXT = GET_VALUE (3, 2)
            :  END-IF
            :  TEXT = GET_VALUE (4)
            """);

        Assert.Equal(2, definition.Diagnostics.Count);
        var mitSegment = definition.Diagnostics[0];
        Assert.Equal(9, mitSegment.Zeile);
        Assert.Equal(new Ersetzung("GET_VALUE (3, 2)", "LTX+*+*:VALUE"), mitSegment.Vorschlag);
        Assert.Equal(11, definition.Diagnostics[1].Zeile);
        Assert.Null(definition.Diagnostics[1].Vorschlag);
        Assert.Contains("XXX+*+*+VALUE", definition.Diagnostics[1].Text);
    }

    [Fact]
    public void Pruefungen_MeldenUnbekannteNamenTabellenUndFormen()
    {
        // Counting from `::SOURCE-CONF` as the first line, SQL-LINK is the 5th line, ERROR the
        // 6th, `X = 1.5` the 7th and CHANGE TARGET-FILE the 8th. The SQL-LINK line yields three
        // findings: no SQL-CONNECTION, the unknown placeholder NR and the undeclared table
        // ARTIKEL.
        var definition = new DslInterpreter().Interpret("""
            ::SOURCE-CONF
            :  FORMAT = CSV
            :  FIELD.A.X3
            ::RUN-CONF
            :  SQL-LINK ARTIKEL = "SELECT Name FROM Artikel WHERE Nr = {NR}"
            :  ERROR ("Satz {B} fehlt")
            :  X = 1.5
            :  CHANGE TARGET-FILE = "a.txt"
            """);

        // In der Reihenfolge der Pruefungen: Meldungsvariablen, SQL-Verweise, Tabellen, Zuweisungsformen.
        Assert.Equal(new[] { 6, 5, 5, 5, 8, 7 }, definition.Diagnostics.Select(d => d.Zeile));
        // `\b` requires B to appear as a whole word in the ERROR finding.
        Assert.Matches(@"^RUN: ERROR .*\bB\b", definition.Diagnostics[0].Text);
        Assert.Contains("SQL-CONNECTION", definition.Diagnostics[1].Text);
        Assert.Contains("NR", definition.Diagnostics[2].Text);
        Assert.Contains("ARTIKEL", definition.Diagnostics[3].Text);
        Assert.Contains("1.5", definition.Diagnostics[5].Text);
    }

    /// <summary>
    /// Both a missing attribute and `F` mean Fixed. The lowercase `left` shows that attribute
    /// keywords ignore case.
    /// </summary>
    [Theory]
    [InlineData("FIELD.NR.X10", FieldAttribute.Fixed)]
    [InlineData("FIELD.NR.X10.F", FieldAttribute.Fixed)]
    [InlineData("FIELD.NR.X10.TRIM", FieldAttribute.Variable)]
    [InlineData("FIELD.NR.X10.TRIM-END", FieldAttribute.TrailingTruncation)]
    [InlineData("FIELD.NR.X10.left", FieldAttribute.LeftAligned)]
    [InlineData("FIELD.NR.X10.IF-CHANGED", FieldAttribute.OnlyIfFilled)]
    public void Feldattribute(string zeile, FieldAttribute attribut) =>
        Assert.Equal(attribut, FieldSpecParser.Parse(zeile).Attribute);

    [Fact]
    public void Feldzeile_TypLaengeNachkommaUndVorgabe()
    {
        var global = new GlobalSettings();
        global.Defines["~~NULL"] = new DefineEntry { Name = "~~NULL", Value = "0.00" };

        // The lowercase type `n7(2)` gives type N, length 7 and 2 decimals. The default `~~NULL`
        // is replaced by its define value "0.00".
        var feld = FieldSpecParser.Parse("FIELD.PREIS.n7(2).TRIM = ~~NULL", global);

        Assert.Equal(("PREIS", "N", 7, 2, "0.00"), (feld.Name, feld.Type, feld.Length, feld.Decimals, feld.DefaultValue));
        // A quoted default keeps its dots and equals sign instead of being split at them.
        Assert.Equal("a.b=c", FieldSpecParser.Parse("FIELD.X.X9 = \"a.b=c\"").DefaultValue);
    }

    [Fact]
    public void Werte_TextHexUndKonstante()
    {
        var global = new GlobalSettings();
        global.Defines["~~LAND"] = new DefineEntry { Name = "~~LAND", Value = "DE" };

        // Outer whitespace and the outer quotes go, and an inner quote stays. `X"0D0A"` gives CR
        // LF. The odd-length `X"0D0"` and the unknown constant `~~ORT` come back unchanged.
        Assert.Equal("a\"b", DslValue.Decode(" \"a\"b\" "));
        Assert.Equal("\r\n", DslValue.Decode("X\"0D0A\""));
        Assert.Equal("X\"0D0\"", DslValue.Decode("X\"0D0\""));
        Assert.Equal("DE", DslValue.Decode("~~LAND", global));
        Assert.Equal("~~ORT", DslValue.Decode("~~ORT", global));
    }

    [Fact]
    public void SqlLink_NurEineLesendeAbfrageMitPlatzhaltern()
    {
        // The placeholders become @p0 and @p1 in order of appearance. The semicolon inside the
        // quoted literal is allowed.
        var gut = SqlAbfrage.Zerlege("SELECT Name FROM Artikel WHERE Ean = {EAN} AND Land = {~~LAND} AND Text = 'a;b'");
        Assert.Null(gut.Befund);
        Assert.Equal("SELECT Name FROM Artikel WHERE Ean = @p0 AND Land = @p1 AND Text = 'a;b'", gut.Text);
        Assert.Equal(new[] { "EAN", "~~LAND" }, gut.Platzhalter);

        // Each query below must be rejected: a second statement, a non-SELECT, SELECT INTO, a
        // placeholder inside quotes, or an SQL comment.
        Assert.NotNull(SqlAbfrage.Zerlege("SELECT 1; SELECT 2").Befund);
        Assert.NotNull(SqlAbfrage.Zerlege("UPDATE Artikel SET Name = 'x'").Befund);
        Assert.Contains("INTO", SqlAbfrage.Zerlege("SELECT * INTO Kopie FROM Artikel").Befund);
        Assert.NotNull(SqlAbfrage.Zerlege("SELECT Name FROM Artikel WHERE Ean = '{EAN}'").Befund);
        Assert.NotNull(SqlAbfrage.Zerlege("SELECT Name FROM Artikel -- Rest").Befund);
    }

    [Fact]
    public void FormatDate_WandeltZwischenFormaten()
    {
        // With two arguments the `eingabe` group does not match. With three, a nested call that
        // contains a comma is still captured whole as `wert`.
        var zwei = Datumsformat.Aufruf.Match("FORMAT-DATE (DATUM, \"DD.MM.CCYY\")");
        Assert.Equal(("DATUM", false, "DD.MM.CCYY"), (zwei.Groups["wert"].Value, zwei.Groups["eingabe"].Success, zwei.Groups["ausgabe"].Value));
        var drei = Datumsformat.Aufruf.Match("FORMAT-DATE (GET_VALUE (2, 1), \"DDMMCCYY\", \"102\")");
        Assert.Equal(("GET_VALUE (2, 1)", "DDMMCCYY", "102"), (drei.Groups["wert"].Value, drei.Groups["eingabe"].Value, drei.Groups["ausgabe"].Value));

        // With an empty input format, "20241224" is still read. With DDMMYY, the two-digit year 24
        // comes out as 2024.
        Assert.Equal("24.12.2024", Datumsformat.Wandle("20241224", "", "DD.MM.CCYY"));
        Assert.Equal("20241224", Datumsformat.Wandle("241224", "DDMMYY", "102"));
        // Blank input gives an empty string, while the impossible date 31 February throws.
        Assert.Equal("", Datumsformat.Wandle(" ", "", "DD.MM.CCYY"));
        Assert.Throws<InvalidOperationException>(() => Datumsformat.Wandle("20240231", "", "DD.MM.CCYY"));
        Assert.False(Datumsformat.IstGueltig("DD.MM"));
        Assert.False(Datumsformat.IstGueltig("DD.MM.CCYY HH"));
    }

    [Fact]
    public void FormatDate_FalscheFormIstEinBefund()
    {
        // The DSL's 5th line separates the arguments with a semicolon, and the 6th uses a format
        // with unknown letters. Both are reported as FORMAT-DATE findings in RUN.
        var definition = new DslInterpreter().Interpret("""
            ::TARGET-CONF
            :  RECORD.KOPF
            :     FIELD.DATUM.X10
            ::RUN-CONF
            :  DATUM = FORMAT-DATE (DATUM; "DD.MM.CCYY")
            :  DATUM = FORMAT-DATE (DATUM, "TT.MM.JJJJ")
            """);

        Assert.Equal(new[] { 5, 6 }, definition.Diagnostics.Select(d => d.Zeile));
        Assert.All(definition.Diagnostics, d => Assert.StartsWith("RUN: FORMAT-DATE", d.Text));
    }
}
