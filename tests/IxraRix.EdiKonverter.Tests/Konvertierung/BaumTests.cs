/*
 * Checks tree-to-tree conversions through Probelauf.Fuehre, which takes a definition and an input
 * text and returns success, error text, findings and output. Both definitions select the repeating
 * records with RECORD-PATH. They fill a header record once in START-CONF from absolute paths, then
 * map each record in RUN-CONF with paths relative to it. A third test expects a record path
 * without a match, and unparsable input, to end as conversion errors.
 */
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Konvertierung;

public class BaumTests
{
    /// <summary>
    /// In target paths, a trailing [] makes Position repeat once per WRITE POS, and @ makes an
    /// attribute. b: uses the prefix declared by NAMESPACE b. Inside NODE Menge, #text puts the
    /// value as element text next to the fixed einheit attribute.
    /// </summary>
    private const string JsonNachXml = """
        ::SOURCE-CONF
        :  FORMAT = JSON
        :  RECORD-PATH = /bestellung.positionen
        ::TARGET-CONF
        :  FORMAT = XML
        :  NAMESPACE = "urn:beispiel:bestellung"
        :  NAMESPACE b = "urn:beispiel:basis"
        :  RECORD.KOPF -> Bestellung
        :     FIELD.KUNDE.X20 -> Kunde
        :     FIX @version = "1.0"
        :  RECORD.POS -> Bestellung.Position[]
        :     FIELD.NR.N3 -> @nr
        :     FIELD.EAN.X14 -> b:Ean
        :     NODE Menge
        :        FIELD.MENGE.Z10(3) -> #text
        :        FIX @einheit = "PCE"
        :     END-NODE
        ::START-CONF
        :  KUNDE = /bestellung.kunde.name
        :  WRITE KOPF
        ::RUN-CONF
        :  NR = nr
        :  EAN = artikel.ean
        :  MENGE = menge
        :  WRITE POS
        """;

    [Fact]
    public void Json_nach_Xml()
    {
        const string eingabe = """
            {"bestellung": {"kunde": {"name": "Muster"},
              "positionen": [{"nr": 1, "artikel": {"ean": "4012345000009"}, "menge": 2.5},
                             {"nr": 2, "artikel": {"ean": "4000000000000"}, "menge": "10"}]}}
            """;
        // The first quantity is the JSON number 2.5 and the second the string "10". The expected
        // XML shows both as given, without Z10(3) padding or added decimals.
        var ergebnis = Probelauf.Fuehre(JsonNachXml, eingabe);
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler + string.Join("\n", ergebnis.Befunde.Select(b => b.Text)));
        Assert.Equal("""
            <?xml version="1.0" encoding="utf-8"?>
            <Bestellung version="1.0" xmlns="urn:beispiel:bestellung" xmlns:b="urn:beispiel:basis">
              <Kunde>Muster</Kunde>
              <Position nr="1">
                <b:Ean>4012345000009</b:Ean>
                <Menge einheit="PCE">2.5</Menge>
              </Position>
              <Position nr="2">
                <b:Ean>4000000000000</b:Ean>
                <Menge einheit="PCE">10</Menge>
              </Position>
            </Bestellung>
            """, ergebnis.Ausgabe!.ReplaceLineEndings("\n"));
    }

    private const string XmlNachJson = """
        ::SOURCE-CONF
        :  FORMAT = XML
        :  RECORD-PATH = /Rechnung.Posten
        ::TARGET-CONF
        :  FORMAT = JSON
        :  RECORD.KOPF -> rechnung
        :     FIELD.NR.X10 -> nummer
        :     FIELD.ZWEITER.Z5(2) -> zweiterBetrag
        :     FIELD.RABATT.X10 -> rabatt
        :  RECORD.P -> rechnung.posten[]
        :     FIELD.ART.X1 -> art
        :     FIELD.BETRAG.Z9(2) -> betrag
        :     FIELD.TEXT.X20.IF-CHANGED -> text
        ::START-CONF
        :  NR = /Rechnung.@nr
        :  ZWEITER = /Rechnung.Posten[2].Betrag
        :  RABATT = /Rechnung.Posten[@art="R"].Betrag
        :  WRITE KOPF
        ::RUN-CONF
        :  ART = @art
        :  BETRAG = Betrag
        :  TEXT = Text.#text
        :  WRITE P
        """;

    [Fact]
    public void Xml_nach_Json()
    {
        const string eingabe = """
            <Rechnung nr="R-1" xmlns="urn:x"><Posten art="A"><Betrag>10</Betrag><Text sprache="de">Apfel</Text></Posten>
            <Posten art="R"><Betrag>-1.5</Betrag></Posten></Rechnung>
            """;
        // The input uses the default namespace urn:x, yet the unprefixed paths still match. The
        // Z9(2) values come out as JSON strings exactly as read, for example "-1.5".
        var ergebnis = Probelauf.Fuehre(XmlNachJson, eingabe);
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler + string.Join("\n", ergebnis.Befunde.Select(b => b.Text)));
        Assert.Equal("""
            {
              "rechnung": {
                "nummer": "R-1",
                "zweiterBetrag": "-1.5",
                "rabatt": "-1.5",
                "posten": [
                  {
                    "art": "A",
                    "betrag": "10",
                    "text": "Apfel"
                  },
                  {
                    "art": "R",
                    "betrag": "-1.5"
                  }
                ]
              }
            }
            """, ergebnis.Ausgabe!.ReplaceLineEndings("\n"));
    }

    [Fact]
    public void Satzweg_ohne_Treffer_und_unlesbare_Eingabe_sind_Wandlungsfehler()
    {
        // The record path expects bestellung, but the input only holds auftrag, and the error text
        // must mention auftrag.
        Assert.Contains("auftrag", Probelauf.Fuehre(JsonNachXml, """{"auftrag": {}}""").Fehler);
        // An unclosed root element must produce an error text.
        Assert.NotNull(Probelauf.Fuehre(XmlNachJson, "<Rechnung>").Fehler);
    }
}
