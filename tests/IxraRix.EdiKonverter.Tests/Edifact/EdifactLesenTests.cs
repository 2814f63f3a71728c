/*
 * Tests EdifactReader.Read. One test checks that the separators declared by UNA and the release
 * character are applied. The other checks that a broken stream throws an EdifactFormatException
 * naming the character position.
 */
using IxraRix.EdiKonverter.Edifact;

namespace IxraRix.EdiKonverter.Tests.Edifact;

public class EdifactLesenTests
{
    [Fact]
    public void Liest_Austausch_mit_Una_und_Freigabezeichen()
    {
        // Die UNA legt '*' als Feldtrenner fest; '?' gibt Trenner und sich selbst frei.
        var d = new EdifactReader().Read(
            "UNA:*.? '\nUNB*UNOC:3*SENDER*EMPFAENGER*240115:1030*7'\nUNH*1*ORDERS:D:01B:UN'\nFTX*AAI***Preis?*Menge?: 5?? Stueck'\n");

        Assert.True(d.HasUnaSegment);
        Assert.Equal(('*', "\n", true), (d.Advice.ElementSeparator, d.SegmentSeparator, d.TrailingSeparator));
        Assert.Equal(new[] { "UNB", "UNH", "FTX" }, d.Segments.Select(s => s.Tag));
        Assert.Equal(("ORDERS", "01B"), (d.Segments[1].Value(1), d.Segments[1].Value(1, 2)));
        // Indices count elements after the tag from 0, so the FTX element 3 is the one after two
        // empty elements. The sequences `?*`, `?:` and `??` give `*`, `:` and `?`.
        Assert.Equal("Preis*Menge: 5? Stueck", d.Segments[2].Value(3));
    }

    /// <summary>
    /// Positions are zero-based character offsets. The second apostrophe in "UNH+1''" is at 6, and
    /// for the two cut-off streams the position equals the text length.
    /// </summary>
    [Theory]
    [InlineData("UNH+1?", 6)]      // Freigabezeichen ohne folgendes Zeichen
    [InlineData("UNH+1''", 6)]     // Segmentende ohne Kennung
    [InlineData("UNH+1'BGM", 9)]   // letztes Segment ohne Segmentende
    public void Fehlerhafter_Strom_nennt_die_Stelle(string text, int stelle)
    {
        var fehler = Assert.Throws<EdifactFormatException>(() => new EdifactReader().Read(text));
        Assert.Equal(stelle, fehler.Position);
        Assert.Contains(stelle.ToString(), fehler.Message);
    }
}
