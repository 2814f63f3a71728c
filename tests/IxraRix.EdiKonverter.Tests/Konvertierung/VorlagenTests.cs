/*
 * Tests LAYOUT output, where records written in RUN-CONF fill the XML template under LAYOUT-CONF.
 * {FIELD} placeholders take field values, and layout:for-each repeats an element per written
 * record. layout:where and layout:distinct select or deduplicate records, layout:if can drop an
 * element, and the layout namespace declaration is absent from the output. Error cases expect a
 * failed run without output when a where condition finds no outer record or several, or when an
 * inner record comes before every outer one.
 */
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Konvertierung;

public class VorlagenTests
{
    /// <summary>
    /// The CONST ~~WAEHRUNG also works inside placeholders. {{{~~WAEHRUNG}}} yields a literal
    /// brace, the value and a closing brace, which gives ({EUR}). The TXT for-each nests inside the
    /// POS for-each, and its where condition compares TXT-POS with the enclosing record's POS-NR.
    /// </summary>
    private const string Rechnung = """
        ::GLOBAL-CONF
        :  CONST ~~WAEHRUNG = "EUR"
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  FIELD-DELIMITER = ";"
        :  RECORD.S-SATZ
        :     FIELD.S-ART.X3
        ::TARGET-CONF
        :  FORMAT = LAYOUT
        :  RECORD.KOPF
        :     FIELD.RE-NR.X20
        :     FIELD.HINWEIS.X40
        :  RECORD.POS
        :     FIELD.POS-NR.N3
        :     FIELD.ARTIKEL.X35
        :     FIELD.SATZ.Z5(2)
        :  RECORD.TXT
        :     FIELD.TXT-POS.N3
        :     FIELD.TEXT.X40
        ::LAYOUT-CONF
        <rsm:CrossIndustryInvoice xmlns:rsm="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100" xmlns:ram="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100" xmlns:layout="urn:ixrarix:edikonverter:layout">
          <rsm:ExchangedDocument>
            <ram:ID>{RE-NR}</ram:ID>
            <ram:IncludedNote layout:if="HINWEIS NOT EMPTY"><ram:Content>{HINWEIS}</ram:Content></ram:IncludedNote>
          </rsm:ExchangedDocument>
          <rsm:SupplyChainTradeTransaction>
            <ram:IncludedSupplyChainTradeLineItem layout:for-each="POS">
              <ram:AssociatedDocumentLineDocument>
                <ram:LineID>{POS-NR}</ram:LineID>
                <ram:IncludedNote layout:for-each="TXT" layout:where="TXT-POS = POS-NR"><ram:Content>{TEXT}</ram:Content></ram:IncludedNote>
              </ram:AssociatedDocumentLineDocument>
              <ram:SpecifiedTradeProduct><ram:Name>{ARTIKEL} ({{{~~WAEHRUNG}}})</ram:Name></ram:SpecifiedTradeProduct>
            </ram:IncludedSupplyChainTradeLineItem>
            <ram:ApplicableHeaderTradeSettlement>
              <ram:InvoiceCurrencyCode>{~~WAEHRUNG}</ram:InvoiceCurrencyCode>
              <ram:ApplicableTradeTax layout:for-each="POS" layout:distinct="SATZ"><ram:RateApplicablePercent>{SATZ}</ram:RateApplicablePercent></ram:ApplicableTradeTax>
              <ram:SpecifiedTradeAllowanceCharge layout:keep-empty="true" />
              <ram:SpecifiedTradePaymentTerms />
            </ram:ApplicableHeaderTradeSettlement>
          </rsm:SupplyChainTradeTransaction>
        </rsm:CrossIndustryInvoice>
        ::RUN-CONF
        :  IF S-ART = "KOP"
        :     RE-NR = GET_VALUE (2)
        :     HINWEIS = GET_VALUE (3)
        :     WRITE KOPF NO-INIT
        :  END-IF
        :  IF S-ART = "POS"
        :     POS-NR = GET_VALUE (2)
        :     ARTIKEL = GET_VALUE (3)
        :     SATZ = GET_VALUE (4)
        :     WRITE POS
        :  END-IF
        :  IF S-ART = "TXT"
        :     TXT-POS = GET_VALUE (2)
        :     TEXT = GET_VALUE (3)
        :     WRITE TXT
        :  END-IF
        """;

    [Fact]
    public void Vorlage_nach_Cii()
    {
        const string eingabe = "KOP;RE-1;\nPOS;1;Apfel;19\nPOS;2;Birne;7\nPOS;3;Kiwi;19\nTXT;1;frisch\nTXT;3;reif\nTXT;1;rot\n";
        var ergebnis = Probelauf.Fuehre(Rechnung, eingabe);
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler + string.Join("\n", ergebnis.Befunde.Select(b => b.Text)));
        // Ohne HINWEIS fällt die Notiz weg (if), die Texte finden ihre Position über where, je Steuersatz
        // eine Zeile (distinct), das leere Element bleibt nur mit keep-empty, {{ }} ist die Klammer selbst.
        Assert.Equal("""
            <?xml version="1.0" encoding="utf-8"?>
            <rsm:CrossIndustryInvoice xmlns:rsm="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100" xmlns:ram="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100">
              <rsm:ExchangedDocument>
                <ram:ID>RE-1</ram:ID>
              </rsm:ExchangedDocument>
              <rsm:SupplyChainTradeTransaction>
                <ram:IncludedSupplyChainTradeLineItem>
                  <ram:AssociatedDocumentLineDocument>
                    <ram:LineID>1</ram:LineID>
                    <ram:IncludedNote>
                      <ram:Content>frisch</ram:Content>
                    </ram:IncludedNote>
                    <ram:IncludedNote>
                      <ram:Content>rot</ram:Content>
                    </ram:IncludedNote>
                  </ram:AssociatedDocumentLineDocument>
                  <ram:SpecifiedTradeProduct>
                    <ram:Name>Apfel ({EUR})</ram:Name>
                  </ram:SpecifiedTradeProduct>
                </ram:IncludedSupplyChainTradeLineItem>
                <ram:IncludedSupplyChainTradeLineItem>
                  <ram:AssociatedDocumentLineDocument>
                    <ram:LineID>2</ram:LineID>
                  </ram:AssociatedDocumentLineDocument>
                  <ram:SpecifiedTradeProduct>
                    <ram:Name>Birne ({EUR})</ram:Name>
                  </ram:SpecifiedTradeProduct>
                </ram:IncludedSupplyChainTradeLineItem>
                <ram:IncludedSupplyChainTradeLineItem>
                  <ram:AssociatedDocumentLineDocument>
                    <ram:LineID>3</ram:LineID>
                    <ram:IncludedNote>
                      <ram:Content>reif</ram:Content>
                    </ram:IncludedNote>
                  </ram:AssociatedDocumentLineDocument>
                  <ram:SpecifiedTradeProduct>
                    <ram:Name>Kiwi ({EUR})</ram:Name>
                  </ram:SpecifiedTradeProduct>
                </ram:IncludedSupplyChainTradeLineItem>
                <ram:ApplicableHeaderTradeSettlement>
                  <ram:InvoiceCurrencyCode>EUR</ram:InvoiceCurrencyCode>
                  <ram:ApplicableTradeTax>
                    <ram:RateApplicablePercent>19</ram:RateApplicablePercent>
                  </ram:ApplicableTradeTax>
                  <ram:ApplicableTradeTax>
                    <ram:RateApplicablePercent>7</ram:RateApplicablePercent>
                  </ram:ApplicableTradeTax>
                  <ram:SpecifiedTradeAllowanceCharge />
                </ram:ApplicableHeaderTradeSettlement>
              </rsm:SupplyChainTradeTransaction>
            </rsm:CrossIndustryInvoice>
            """, ergebnis.Ausgabe!.ReplaceLineEndings("\n"));
    }

    [Theory]
    [InlineData("POS;1;Apfel;19\nTXT;4;fehlt\n")]
    [InlineData("POS;1;Apfel;19\nPOS;1;Birne;7\nTXT;1;x\n")]
    public void Where_braucht_genau_einen_aeusseren_Satz(string eingabe)
    {
        // In the first case TXT-POS 4 matches no POS. In the second, two POS records share POS-NR
        // 1, so TXT 1 matches both. Either way the error quotes the where condition.
        var ergebnis = Probelauf.Fuehre(Rechnung, eingabe);
        Assert.Null(ergebnis.Ausgabe);
        Assert.Contains("TXT-POS = POS-NR", ergebnis.Fehler);
    }

    [Fact]
    public void Ohne_where_gehoert_ein_innerer_Satz_zum_letzten_aeusseren_davor()
    {
        // Without where, TXT records attach to positions only by their order in the input.
        var ohneWhere = Rechnung.Replace(" layout:where=\"TXT-POS = POS-NR\"", "");
        // Text b follows POS 2 and lands in Birne's line, even though its TXT-POS is 1.
        Assert.Contains("<ram:Content>b</ram:Content>\n        </ram:IncludedNote>\n      </ram:AssociatedDocumentLineDocument>\n      <ram:SpecifiedTradeProduct>\n        <ram:Name>Birne",
            Probelauf.Fuehre(ohneWhere, "POS;1;Apfel;7\nTXT;1;a\nPOS;2;Birne;7\nTXT;1;b\n").Ausgabe!.ReplaceLineEndings("\n"));
        // Ein innerer Satz vor dem ersten äußeren gehört zu keinem.
        Assert.Contains("TEXT = x", Probelauf.Fuehre(ohneWhere, "TXT;1;x\nPOS;1;Apfel;19\n").Fehler);
    }
}
