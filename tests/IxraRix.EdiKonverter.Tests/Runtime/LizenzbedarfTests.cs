/*
 * Tests Lizenzbedarf, which derives the license modules a converter needs from its source and
 * target formats and the output kind, then reports the first missing one or the license's own
 * reason as text. Content checks show that EDIFACT text calls for the Edifact module even in a
 * test run. Mit builds a valid status holding the given modules far into the future.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Runtime;

public class LizenzbedarfTests
{
    /// <summary>
    /// With the defaults (delimited source and target, no group delimiter) no module is needed.
    /// </summary>
    private static KonverterDefinition Definition(Datenformat quelle = Datenformat.Getrennt,
        Datenformat ziel = Datenformat.Getrennt, string gruppentrenner = "") => new()
    {
        Source = new SourceDefinition { Format = quelle, GroupDelimiter = gruppentrenner },
        Target = new TargetDefinition { Format = ziel },
    };

    /// <summary>
    /// Stichtag lies before every module's expiry, so every listed module counts.
    /// </summary>
    private static Lizenzstatus Mit(params Lizenzmodul[] module) => new(true, "")
    {
        Module = module.ToDictionary(m => m, _ => new DateTime(2099, 12, 31)),
        Stichtag = new DateTime(2026, 1, 1),
    };

    [Fact]
    public void Module_nach_Quelle_Ziel_und_Ausgabeart()
    {
        Assert.Empty(Lizenzbedarf.Fuer(Definition(), Ausgabeart.Datei));
        // A non-empty group delimiter on the source calls for Edifact.
        Assert.Equal([Lizenzmodul.Edifact], Lizenzbedarf.Fuer(Definition(gruppentrenner: "+"), Ausgabeart.Datei));
        Assert.Equal([Lizenzmodul.JsonXml], Lizenzbedarf.Fuer(Definition(quelle: Datenformat.Json), Ausgabeart.Datei));
        Assert.Equal([Lizenzmodul.JsonXml], Lizenzbedarf.Fuer(Definition(ziel: Datenformat.Xml), Ausgabeart.Datei));
        // A Layout target needs JsonXml just like XML.
        Assert.Equal([Lizenzmodul.JsonXml], Lizenzbedarf.Fuer(Definition(ziel: Datenformat.Layout), Ausgabeart.Datei));
        // Modules come in the order Edifact, JsonXml, Zugferd; ZUGFeRD PDF output adds Zugferd.
        Assert.Equal([Lizenzmodul.Edifact, Lizenzmodul.JsonXml, Lizenzmodul.Zugferd],
            Lizenzbedarf.Fuer(Definition(ziel: Datenformat.Xml, gruppentrenner: "+"), Ausgabeart.ZugferdPdf));
    }

    [Fact]
    public void Fehlt_meldet_das_erste_fehlende_Modul_und_sonst_den_Grund_der_Lizenz()
    {
        var edifactNachXml = Definition(ziel: Datenformat.Xml, gruppentrenner: "+");

        // Edifact is present, so JsonXml is the first gap named.
        Assert.Contains("JSON/XML", Lizenzbedarf.Fehlt(Mit(Lizenzmodul.Edifact), edifactNachXml, Ausgabeart.Datei));
        Assert.Contains("ZUGFeRD", Lizenzbedarf.Fehlt(Mit(Lizenzmodul.Edifact, Lizenzmodul.JsonXml), edifactNachXml, Ausgabeart.ZugferdPdf));
        Assert.Equal("", Lizenzbedarf.Fehlt(Mit(Lizenzmodul.Edifact, Lizenzmodul.JsonXml), edifactNachXml, Ausgabeart.Datei));
        // Eine ungültige Lizenz nennt ihren eigenen Grund, auch wo kein Modul gebraucht wird.
        Assert.Equal("abgelaufen", Lizenzbedarf.Fehlt(new Lizenzstatus(false, "abgelaufen"), Definition(), Ausgabeart.Datei));
    }

    [Fact]
    public void Edifact_im_Inhalt_braucht_das_Modul_Edifact_auch_im_Probelauf()
    {
        const string definition = "::SOURCE-CONF\n:  FORMAT = CSV\n:  RECORD.S\n:     FIELD.S-ART.X3\n";

        Assert.Equal("", Lizenzbedarf.FehltNachInhalt(Mit(), "A01;Apfel", null!));
        // Text containing an UNA/UNB service segment calls for EDIFACT; plain delimited text needs
        // nothing.
        Assert.Contains("EDIFACT", Lizenzbedarf.FehltNachInhalt(Mit(), "A01", "UNA:+.? 'UNB+UNOC:3+1:14'"));
        // Der Probelauf braucht nie ZUGFeRD; eine Lizenz ohne Module genügt für Text.
        Assert.Equal("", Lizenzbedarf.FehltImProbelauf(Mit(), definition, "A01;Apfel"));
        // A UNH segment in the input of a CSV definition still calls for EDIFACT.
        Assert.Contains("EDIFACT", Lizenzbedarf.FehltImProbelauf(Mit(), definition, "UNH+1+ORDERS:D:01B:UN:EAN010'"));
    }
}
