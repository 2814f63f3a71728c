/*
 * Tests the domain helpers. These cover building a node tree from JSON or XML and reading it
 * through `Weg` paths, expanding placeholders in output file names, and resolving paths against a
 * base folder.
 */
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Tests.Domain;

public class DatenknotenTests
{
    [Fact]
    public void JsonWirdZumBaum_ListenWerdenGleichnamigeKinder()
    {
        // The `pos` array becomes two children that share the name `pos`. `pos[2]` therefore picks
        // the second item, counted from 1, and `Finde` returns both.
        var wurzel = Datenknoten.AusJson("""{"kopf":{"nr":"A1","menge":5,"pos":[{"ean":"1"},{"ean":"2"}]}}""");

        Assert.Equal("A1", Weg.Lies("/kopf.nr")!.Wert(wurzel));
        Assert.Equal("5", Weg.Lies("/kopf.menge")!.Wert(wurzel));
        Assert.Equal("2", Weg.Lies("/kopf.pos[2].ean")!.Wert(wurzel));
        Assert.Equal(2, Weg.Lies("/kopf.pos")!.Finde(wurzel).Count);
    }

    [Fact]
    public void XmlWirdZumBaum_AttributeUndTextOhnePraefix()
    {
        // The `r:` prefix is dropped from the names. The attribute is read with `@` and the
        // element text with `#text`.
        var wurzel = Datenknoten.AusXml("""
            <r:Rechnung xmlns:r="urn:x"><r:Nr>42</r:Nr><r:Betrag waehrung="EUR">9.50</r:Betrag></r:Rechnung>
            """);

        Assert.Equal("42", Weg.Lies("/Rechnung.Nr")!.Wert(wurzel));
        Assert.Equal("EUR", Weg.Lies("/Rechnung.Betrag.@waehrung")!.Wert(wurzel));
        Assert.Equal("9.50", Weg.Lies("/Rechnung.Betrag.#text")!.Wert(wurzel));
        Assert.Equal("Rechnung", wurzel.Kindnamen);
    }

    [Theory]
    [InlineData("{ kaputt")]
    [InlineData("   ")]
    public void UnlesbaresJsonMeldetSich(string inhalt) =>
        Assert.Throws<InvalidOperationException>(() => Datenknoten.AusJson(inhalt));

    [Fact]
    public void UnlesbaresXmlMeldetSich() =>
        Assert.Throws<InvalidOperationException>(() => Datenknoten.AusXml("<a><b></a>"));
}

public class AusgabenameTests
{
    /// <summary>
    /// The fixed time makes `{DATUM}` expand to 20260304 and `{ZEIT}` to 050607.
    /// </summary>
    private static readonly DateTime Jetzt = new(2026, 3, 4, 5, 6, 7);

    [Fact]
    public void PlatzhalterWerdenEingesetzt()
    {
        // `####` pads the counter 42 to 0042. The slash inside the invoice number "RE-1/2" becomes
        // an underscore, but the directory slash in the pattern stays.
        Assert.Equal("out/R_0042_20260304_050607_RE-1_2.xml",
            Ausgabename.Bilde("out/R_####_{DATUM}_{ZEIT}_{RECHNUNG}.xml", 42, Jetzt, "RE-1/2"));
        Assert.True(Ausgabename.HatZaehler("a#.txt"));
        Assert.False(Ausgabename.HatZaehler("a.txt"));
        // Placeholder names match regardless of case.
        Assert.True(Ausgabename.HatRechnungsnummer("{rechnung}.pdf"));
    }

    [Fact]
    public void UnbekanntePlatzhalterWerdenGenannt() =>
        Assert.Equal(new[] { "{KUNDE}" }, Ausgabename.UnbekanntePlatzhalter("{DATUM}_{KUNDE}_#.txt"));
}

public class BasispfadTests
{
    [Fact]
    public void RelativeGehenUnterDenBasisordner_AbsoluteUndLeereBleiben()
    {
        var basis = Path.GetTempPath();
        // A relative path is combined with the base. An absolute path ignores the base, and an
        // empty path stays empty.
        Assert.Equal(Path.Combine(basis, "in", "a.txt"), Basispfad.Aufloesen(Path.Combine("in", "a.txt"), basis));
        var absolut = Path.Combine(basis, "x.txt");
        Assert.Equal(absolut, Basispfad.Aufloesen(absolut, "/anders"));
        Assert.Equal("", Basispfad.Aufloesen("", basis));
    }

    [Fact]
    public void EinNichtVollstaendigerBasisordnerWirdNurVorangestellt() =>
        Assert.Equal(Path.Combine(@"C:\Basis", "in.txt"), Basispfad.Aufloesen("in.txt", @"C:\Basis"));
}
