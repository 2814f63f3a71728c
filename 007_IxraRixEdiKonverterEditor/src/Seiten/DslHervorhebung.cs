/*
 * Produces AvalonEdit syntax highlighting for the DSL. It fills an XSHD template with colours from
 * a light or dark palette and parses that text with the same loader used for XSHD files. Laden()
 * picks the palette from the current application theme, while Laden(bool) lets the caller choose.
 * Woerter turns each keyword list into one delimited alternation. Every regex passes through E
 * before it is placed in the XML.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Wpf.Ui.Appearance;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>
/// Die DSL-Hervorhebung, als Muster statt Wörterbuch.
/// </summary>
internal static class DslHervorhebung
{
    private static readonly string[] Befehle =
    [
        "IF", "ELSE", "END-IF", "AND", "OR", "NOT", "EMPTY",
        "WRITE", "NO-INIT", "INC", "GET_VALUE", "VALUE", "CONCAT", "CALCULATE",
        "DATE", "TIME", "CHECK_DIGIT", "SUBSTRING", "LEN", "FORMAT-DATE", "TRANSLATE",
        "REMOVE", "TO", "WARNING", "ERROR", "CONST", "TEMPLATE", "INSERT",
        "WHILE", "NEXT", "END-WHILE", "FOR", "END-FOR", "CHANGE", "TARGET-FILE", "TEMP-TABLE", "SQL-LINK"
    ];

    private static readonly string[] Eintraege =
    [
        "TARGET-DECIMAL-MARK", "SOURCE-DECIMAL-MARK", "DECIMAL-MARK",
        "RECORD-DELIMITER", "FIELD-DELIMITER", "GROUP-DELIMITER", "NO-RECORD-ID",
        "FORMAT", "RECORD-PATH", "SKIP-RECORDS", "FIXED-LENGTH", "VALIDATE",
        "NAMESPACE", "PATH", "NODE", "END-NODE"
        , "FIX", "LAYOUT", "SQL-CONNECTION", "SQL-PASSWORD"
    ];

    private sealed record Palette(string Kommentar, string Sektion, string Text, string Hex,
        string Zahl, string Befehl, string Eintrag, string Schablone,
        string Systemkonstante, string Deklaration);

    private static readonly Palette Hell = new(
        Kommentar: "#3F7F3F", Sektion: "#9B3FA0", Text: "#A3501E", Hex: "#B8430F",
        Zahl: "#6F42C1", Befehl: "#0B63B8", Eintrag: "#0E7C72", Schablone: "#8A6A10",
        Systemkonstante: "#B0287A", Deklaration: "#0E7C72");

    private static readonly Palette Dunkel = new(
        Kommentar: "#7FBF6F", Sektion: "#D59BE3", Text: "#E8A878", Hex: "#F0B070",
        Zahl: "#B9A0F5", Befehl: "#6CB6FF", Eintrag: "#52D1BF", Schablone: "#E3C06E",
        Systemkonstante: "#F48FCB", Deklaration: "#52D1BF");

    /// <summary>
    /// High contrast counts as dark, so it gets the lighter foreground colours.
    /// </summary>
    public static bool IstDunkel(ApplicationTheme thema)
        => thema is ApplicationTheme.Dark or ApplicationTheme.HighContrast;

    /// <summary>
    /// Die Definition läuft als XSHD-Text über denselben Lader wie eine Datei.
    /// </summary>
    public static IHighlightingDefinition Laden()
        => Laden(IstDunkel(ApplicationThemeManager.GetAppTheme()));

    /// <summary>
    /// The reader lives only until Load returns. HighlightingManager.Instance is passed so the
    /// definition can resolve references to other registered definitions.
    /// </summary>
    public static IHighlightingDefinition Laden(bool dunkel)
    {
        using var leser = XmlReader.Create(new StringReader(Xshd(dunkel ? Dunkel : Hell)));
        return HighlightingLoader.Load(leser, HighlightingManager.Instance);
    }

    /// <summary>
    /// A word matches only when it is not preceded by a letter, digit, underscore, hyphen, tilde or
    /// dot, and not followed by a letter, digit, underscore or hyphen. So the IF inside END-IF and
    /// the VALUE in ~~VALUE or GET_VALUE stay unmarked. Sorting longest first tries FORMAT-DATE
    /// before its prefix FORMAT.
    /// </summary>
    private static string Woerter(IEnumerable<string> woerter)
        => "(?<![A-Za-z0-9_\\-~.])(?:"
           + string.Join("|", woerter.OrderByDescending(w => w.Length).Select(Regex.Escape))
           + ")(?![A-Za-z0-9_\\-])";

    /// <summary>
    /// Escapes XML special characters so a regex can stand as element text. For example, the
    /// lookbehind (?&lt;! becomes (?&amp;lt;! and is read back unchanged by the XML reader.
    /// </summary>
    private static string E(string regex) => System.Security.SecurityElement.Escape(regex);

    /// <summary>
    /// Returns the raw XSHD text for a theme without loading it.
    /// </summary>
    internal static string Xshd(bool dunkel) => Xshd(dunkel ? Dunkel : Hell);

    private static string Xshd(Palette p)
    {
        var konstanten = Woerter(Systemkonstanten.Alle);
        // The $$ raw string keeps the single braces in the regexes literal; only doubled braces
        // interpolate. With ignoreCase set, the keyword lists match in any letter case. The
        // comment span has no End, so it runs to the end of the line. Declarations colour FIELD.,
        // RECORD. or CHAR-LIST. together with the following name, dots and parentheses included.
        // Numbers use the same delimiters as keywords, so the digits in a name such as ABC12 are
        // not coloured, while 3,50 and 3.50 are coloured as a whole.
        return $$"""
<SyntaxDefinition name="IxraRix-DSL" xmlns="http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008">
  <Color name="Kommentar"       foreground="{{p.Kommentar}}" fontStyle="italic" />
  <Color name="Sektion"         foreground="{{p.Sektion}}" fontWeight="bold" />
  <Color name="Text"            foreground="{{p.Text}}" />
  <Color name="Hex"             foreground="{{p.Hex}}" fontWeight="bold" />
  <Color name="Zahl"            foreground="{{p.Zahl}}" />
  <Color name="Befehl"          foreground="{{p.Befehl}}" fontWeight="bold" />
  <Color name="Eintrag"         foreground="{{p.Eintrag}}" fontWeight="bold" />
  <Color name="Schablone"       foreground="{{p.Schablone}}" />
  <Color name="Systemkonstante" foreground="{{p.Systemkonstante}}" fontWeight="bold" />
  <Color name="Deklaration"     foreground="{{p.Deklaration}}" />
  <RuleSet ignoreCase="true">
    <Span color="Kommentar">
      <Begin>{{E("^\\s*\\*")}}</Begin>
    </Span>
    <!-- Ein Span, keine Regel: Regeln gelten nur bis zum nächsten Span-Anfang,
         und das Anführungszeichen von X"0D0A" wäre schon einer. -->
    <Span color="Hex" multiline="false">
      <Begin>{{E("(?<![A-Za-z0-9_\\-])[Xx]\"")}}</Begin>
      <End>"</End>
    </Span>
    <Span color="Text" multiline="false">
      <Begin>"</Begin>
      <End>"</End>
      <!-- Platzhalter in WARNING und ERROR: Feld, Satz.Feld oder ~~Konstante in geschweiften Klammern.
           Keine Klammern in diesem Kommentar: Er steht in einem interpolierten String. -->
      <RuleSet>
        <Rule color="Systemkonstante">{{E("\\{(?:~~)?[A-Za-z0-9_\\-]+(?:\\.[A-Za-z0-9_\\-]+)?\\}")}}</Rule>
      </RuleSet>
    </Span>
    <!-- Nur am Zeilenanfang: ::DE oder ::VALUE in einem Muster ist keine Sektion. -->
    <Rule color="Sektion">{{E("^\\s*::[A-Za-z\\-]+")}}</Rule>
    <!-- Platzhalter im Text einer Ausgabevorlage, wie oben in Anführungszeichen. -->
    <Rule color="Systemkonstante">{{E("\\{(?:~~)?[A-Za-z0-9_\\-]+(?:\\.[A-Za-z0-9_\\-]+)?\\}")}}</Rule>
    <Rule color="Systemkonstante">{{E(konstanten)}}</Rule>
    <Rule color="Schablone">{{E("~~[A-Za-z0-9_\\-]+")}}</Rule>
    <Rule color="Deklaration">{{E("\\b(?:FIELD|RECORD|CHAR-LIST)\\.[A-Za-z0-9_\\-.()]+")}}</Rule>
    <Rule color="Eintrag">{{E(Woerter(Eintraege))}}</Rule>
    <Rule color="Befehl">{{E(Woerter(Befehle))}}</Rule>
    <Rule color="Zahl">{{E("(?<![A-Za-z0-9_\\-~.])\\d+(?:[.,]\\d+)?(?![A-Za-z0-9_\\-])")}}</Rule>
  </RuleSet>
</SyntaxDefinition>
""";
    }
}
