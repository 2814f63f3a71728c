/*
 * Tests EDIFACT message checking against the D.01B and service directories. A sample ORDERS
 * interchange is read, built into a segment-group tree, validated per segment and at envelope
 * level, and its UNT count is checked. Pruefe runs that chain in a fixed order and returns three
 * separate result kinds: findings stored on the built message, validator findings, and count
 * mismatches. Other tests cover code-list lookup, directory fallback for an unknown release, and
 * loader errors for a missing folder or file.
 */
using IxraRix.EdiKonverter.Edifact;
using IxraRix.EdiKonverter.Edifact.Directories;
using IxraRix.EdiKonverter.Edifact.Structure;

namespace IxraRix.EdiKonverter.Tests.Edifact;

/// <summary>Prüfung gegen die mitgelieferten Verzeichnisse D.01B und S3 (Directories im Programmordner).</summary>
public class NachrichtenpruefungTests
{
    /// <summary>
    /// UNA declares ? as release, so PO?+4711 is one element value containing a plus. UNT+13
    /// matches the thirteen segments from UNH to UNT inclusive.
    /// </summary>
    private const string Bestellung =
        "UNA:+.? '" +
        "UNB+UNOC:3+4012345000016:14+4098765000018:14+240115:1030+REF0001'" +
        "UNH+1+ORDERS:D:01B:UN:EAN010'" +
        "BGM+220+PO?+4711+9'" +
        "DTM+137:20240115:102'" +
        "DTM+2:20240120:102'" +
        "NAD+BY+4012345000016::9'" +
        "NAD+SU+4098765000018::9'" +
        "CUX+2:EUR:9'" +
        "LIN+1++4000862141404:SRV'" +
        "QTY+21:10:PCE'" +
        "PRI+AAA:12.50'" +
        "UNS+S'" +
        "CNT+2:1'" +
        "UNT+13+1'" +
        "UNZ+1+REF0001'";

    /// <summary>
    /// Assert.Single fails the test unless the text yields exactly one message. The validator gets
    /// both the 01B and the service directory. Envelope findings are appended after the message
    /// findings in one list.
    /// </summary>
    private static (MessageStructure Nachricht, List<ValidationFinding> Befunde, List<string> Zaehlung) Pruefe(string text)
    {
        var dokument = new EdifactReader().Read(text);
        var verzeichnis = Verzeichnisse.Fuer("01B");
        var nachricht = Assert.Single(new MessageStructureBuilder(verzeichnis).BuildAll(dokument));
        var pruefer = new MessageValidator(verzeichnis, Verzeichnisse.Dienst);
        return (nachricht, [.. pruefer.Validate(nachricht), .. pruefer.ValidateEnvelope(dokument)], EnvelopeNumbering.Check(dokument));
    }

    [Fact]
    public void Gueltige_Bestellung_ergibt_keinen_Befund()
    {
        var (nachricht, befunde, zaehlung) = Pruefe(Bestellung);

        Assert.Equal(("ORDERS", "1"), (nachricht.MessageType, nachricht.Reference));
        Assert.Empty(nachricht.Findings);
        Assert.Empty(befunde);
        Assert.Empty(zaehlung);
        // The expected top-level groups are two NAD groups (SG2), CUX (SG7) and one line item
        // (SG28). PRI sits in a nested SG32 that only AllGroups reaches.
        Assert.Equal(new[] { "SG2", "SG2", "SG7", "SG28" }, nachricht.Children.OfType<GroupNode>().Select(g => g.GroupId));
        Assert.Equal("PRI", Assert.Single(nachricht.AllGroups("SG32")).Children[0].Tag);
    }

    [Fact]
    public void Fehlerhafte_Bestellung_ergibt_Befunde()
    {
        var kaputt = Bestellung
            .Replace("BGM+220+PO?+4711+9'", "")          // Pflichtsegment fehlt, UNT zählt falsch
            .Replace("240115:1030", "24011:1030")        // n6 mit fünf Stellen
            .Replace("LIN+1+", "LIN+1234567+")           // an..6 zu lang
            .Replace("QTY+21:", "QTY+999:");             // nicht in Codeliste 6063

        var (nachricht, befunde, zaehlung) = Pruefe(kaputt);

        Assert.Contains(nachricht.Findings, f => f.Contains("BGM"));
        // The missing BGM shows up only in nachricht.Findings, so befunde holds exactly three
        // entries. In these paths, #1 counts the group occurrence, [n] is the element position in
        // the segment and .n the component within it, so QTY[1].1 is the qualifier.
        Assert.Contains(befunde, b => b is { Severity: FindingSeverity.Error, Path: "ORDERS/SG28#1/LIN[1]" } && b.Message.Contains("1082"));
        Assert.Contains(befunde, b => b is { Severity: FindingSeverity.Error, Path: "Umschlag/UNB[4].1" } && b.Message.Contains("0017"));
        // A code outside its list is only a Hint, while the two format violations are Errors.
        Assert.Contains(befunde, b => b is { Severity: FindingSeverity.Hint, Path: "ORDERS/SG28#1/QTY[1].1" } && b.Message.Contains("999"));
        Assert.Equal(3, befunde.Count);
        // With BGM removed the message has twelve segments, and the single count finding quotes
        // the declared '13'.
        Assert.Contains("'13'", Assert.Single(zaehlung));
    }

    [Fact]
    public void Nachricht_ohne_UNT_vor_der_naechsten_wird_gemeldet()
    {
        // Copies UNH through UNT of the first message as a second message with reference 2.
        // Putting it in place of the first UNT leaves message 1 unterminated, directly followed by
        // UNH+2.
        var zweite = Bestellung[Bestellung.IndexOf("UNH")..Bestellung.IndexOf("UNZ")]
            .Replace("UNH+1+", "UNH+2+").Replace("UNT+13+1'", "UNT+13+2'");
        var text = Bestellung.Replace("UNT+13+1'", zweite);

        var nachrichten = new MessageStructureBuilder(Verzeichnisse.Fuer("01B")).BuildAll(new EdifactReader().Read(text));

        Assert.Equal(["1", "2"], nachrichten.Select(n => n.Reference));
        // The missing UNT is reported on the message it should have closed, and the following
        // message still builds without findings.
        Assert.Contains(nachrichten[0].Findings, f => f.Contains("UNT"));
        Assert.Empty(nachrichten[1].Findings);
    }

    [Fact]
    public void Codeliste_nimmt_Code_hinter_dem_letzten_Doppelpunkt_und_kein_leeres_Feld()
    {
        var d = Verzeichnisse.Fuer("01B");

        // Only the part after the last colon is checked, and it is trimmed. 'ZZZ:9' and ' 9 '
        // therefore pass, while '9:' leaves an empty code that fails.
        Assert.True(d.AllowsCode("3055", "ZZZ:9"));
        Assert.True(d.AllowsCode("3055", " 9 "));
        Assert.False(d.AllowsCode("3055", "9:"));
        Assert.False(d.AllowsCode("3055", ""));
        Assert.True(d.AllowsCode("6345", ""));   // ohne Codeliste gilt jeder Wert
    }

    [Fact]
    public void Verzeichnisse_liegen_bei_und_unbekannte_Ausgabe_nimmt_die_Vorgabe()
    {
        Assert.Contains(new Verzeichnisausgabe("01B", "EANCOM 2002 – D.01B"), Verzeichnisse.Verfuegbar);
        // An unknown release returns the very same directory instance as 01B.
        var d = Verzeichnisse.Fuer("99Z");
        Assert.Same(Verzeichnisse.Fuer("01B"), d);
        Assert.Equal(4, d.Messages.Count);
        var liste = d.CodeList("1001");
        // Besides its named values, a code list carries the element format (an..3) and its usage
        // flag (C).
        Assert.Equal(("Order", "an..3", "C"), (liste.Value("220")!.Name, liste.Format!.ToString(), liste.Usage));
        Assert.True(Verzeichnisse.Dienst.AllowsCode("0001", "UNOC"));
    }

    [Fact]
    public void Fehlender_Ordner_und_fehlende_Datei_werden_gemeldet()
    {
        // A random folder name ensures the directory does not exist for the first Load.
        var ordner = Path.Combine(Path.GetTempPath(), "edifact-" + Guid.NewGuid().ToString("N"));
        var laden = new UntdidCsvLoader();
        Assert.Throws<DirectoryNotFoundException>(() => laden.Load(ordner));
        Directory.CreateDirectory(ordner);
        try
        {
            // Once the folder exists, the failure becomes a FileNotFoundException whose message
            // names EDMD.d01b.csv.
            Assert.Contains("EDMD.d01b.csv", Assert.Throws<FileNotFoundException>(() => laden.Load(ordner)).Message);
        }
        finally
        {
            // The finally block removes the temp folder even when an assertion above fails.
            Directory.Delete(ordner, true);
        }
    }
}
