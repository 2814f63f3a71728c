/*
 * Tests how file character sets are detected, decoded and written, both in full runs and through
 * Dateizeichen directly. Erkenne picks UTF-8 from a byte-order mark or from content that decodes
 * as UTF-8, falls back to Latin1, and throws on a UTF-16 mark. Wandle decodes with the chosen
 * encoding as given. Ausgabebytes encodes the output text and sets the encoding in an existing XML
 * declaration.
 */
using System.Text;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Konvertierung;

public class ZeichensatzTests : Konvertierungslauf
{
    private const string CsvNachXml = """
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  FIELD-DELIMITER = ";"
        :  FIELD.S-ART.X3
        ::TARGET-CONF
        :  FORMAT = XML
        :  RECORD.KUNDE -> Kunde
        :     FIELD.NAME.X20 -> Name
        ::RUN-CONF
        :  NAME = GET_VALUE (2)
        :  WRITE KUNDE
        """;

    [Theory]
    [InlineData(Dateizeichensatz.Automatisch, "ISO-8859-1")]
    [InlineData(Dateizeichensatz.Utf8, "utf-8")]
    public void Latin1_Eingabe_erkannt_und_Ausgabe_im_gewaehlten_Zeichensatz(Dateizeichensatz aus, string kopf)
    {
        // The bytes are Latin1 and the input setting stays Automatisch, so ü must be detected.
        // With Automatisch output, the result follows the detected Latin1 and the header says
        // ISO-8859-1. With Utf8 it says utf-8 and the bytes are UTF-8.
        var (ergebnis, ausgabe) = Fuehre(CsvNachXml, Encoding.Latin1.GetBytes("KUN;Müller\n"), aus: aus);

        Assert.Equal(Rueckgabewert.Erfolgreich, ergebnis.Wert);
        var kodierung = aus == Dateizeichensatz.Utf8 ? Encoding.UTF8 : Encoding.Latin1;
        Assert.Equal(kodierung.GetBytes($"""<?xml version="1.0" encoding="{kopf}"?>{Environment.NewLine}<Kunde>{Environment.NewLine}  <Name>Müller</Name>{Environment.NewLine}</Kunde>"""), ausgabe);
    }

    [Fact]
    public void Utf16_Datei_wird_abgewiesen()
    {
        // Encoding.Unicode writes a little-endian UTF-16 mark and text. The run must end as a
        // conversion error that names the input file and writes nothing.
        var (ergebnis, ausgabe) = Fuehre(CsvNachXml, Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("KUN;Müller")).ToArray());

        Assert.Equal(Rueckgabewert.Wandlungsfehler, ergebnis.Wert);
        Assert.Contains("eingabe.txt", ergebnis.Meldung);
        Assert.Null(ausgabe);
    }

    [Fact]
    public void Erkennung_nach_Marke_und_Inhalt()
    {
        var utf8 = Encoding.UTF8.GetBytes("Müller");
        // EF BB BF is the UTF-8 byte-order mark. 'M' followed by a lone FC is not valid UTF-8 and
        // falls back to Latin1. FE FF is the big-endian UTF-16 mark and throws.
        Assert.Equal(Dateizeichensatz.Utf8, Dateizeichen.Erkenne([0xEF, 0xBB, 0xBF, (byte)'a']));
        Assert.Equal(Dateizeichensatz.Utf8, Dateizeichen.Erkenne(utf8));
        Assert.Equal(Dateizeichensatz.Latin1, Dateizeichen.Erkenne([(byte)'M', 0xFC]));
        Assert.Throws<InvalidOperationException>(() => Dateizeichen.Erkenne([0xFE, 0xFF, 0, (byte)'a']));
        // Decoding drops the byte-order mark from the text.
        Assert.Equal("a", Dateizeichen.Wandle([0xEF, 0xBB, 0xBF, (byte)'a'], Dateizeichensatz.Automatisch));
        // Die gewählte Kodierung gilt ohne Blick auf den Inhalt; ungültiges UTF-8 ist dann ein Fehler.
        Assert.Equal("MÃ¼ller", Dateizeichen.Wandle(utf8, Dateizeichensatz.Latin1));
        Assert.Throws<InvalidOperationException>(() => Dateizeichen.Wandle([(byte)'M', 0xFC], Dateizeichensatz.Utf8));
    }

    [Fact]
    public void Ausgabe_schreibt_den_Xml_Kopf_um_und_weist_Zeichen_ausserhalb_Latin1_ab()
    {
        // Other attributes and their quoting stay unchanged, and only the encoding value is
        // replaced. A declaration without encoding gets ISO-8859-1 added for Latin1.
        Assert.Equal("<?xml version='1.0' encoding=\"utf-8\"?><a/>",
            Encoding.UTF8.GetString(Dateizeichen.Ausgabebytes("<?xml version='1.0' encoding='latin1'?><a/>", Dateizeichensatz.Utf8)));
        Assert.Equal("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><a/>",
            Encoding.Latin1.GetString(Dateizeichen.Ausgabebytes("<?xml version=\"1.0\"?><a/>", Dateizeichensatz.Latin1)));
        // Automatisch folgt der Eingabe; ohne xml-Kopf bleibt der Text, wie er ist.
        Assert.Equal(Encoding.UTF8.GetBytes("ü"), Dateizeichen.Ausgabebytes("ü", Dateizeichensatz.Automatisch, Dateizeichensatz.Utf8));
        // The euro sign has no Latin1 byte, so encoding throws instead of substituting a
        // character.
        Assert.Throws<InvalidOperationException>(() => Dateizeichen.Ausgabebytes("5 €", Dateizeichensatz.Latin1));
    }
}
