/*
 * Drives the Probelauf entry points the way the editor calls them: checking a definition, running
 * it on an EDIFACT order with a partner, sampling records and pattern values, stepping through a
 * recorded trace with breakpoints, cutting the output by license, and comparing LF with CRLF
 * input. The shared definition writes one PARTEI record per NAD segment from the role qualifier,
 * the party GLN and the partner GLN behind ~~PARTNER-GLN.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Lauf;

/// <summary>Prüfen, Testlauf, Ablauf mit Haltepunkten, Beispielsätze und Musterwerte, wie der Editor sie ruft.</summary>
public class ProbelaufTests
{
    private const string Definition = """
        ::GLOBAL-CONF
        :  TEMPLATE ~~NL FIELD.NL.X1 = X"0A"
        ::SOURCE-CONF
        :  FORMAT = EDIFACT
        :  RECORD.S
        :     FIELD.S-SEG.X3
        ::TARGET-CONF
        :  RECORD.PARTEI
        :     FIELD.ROLLE.X2
        :     FIELD.GLN.X13
        :     FIELD.AN.X13
        :     ~~NL
        ::RUN-CONF
        :  IF S-SEG = "NAD"
        :     ROLLE = NAD+VALUE
        :     GLN = NAD+*+VALUE
        :     AN = ~~PARTNER-GLN
        :     WRITE PARTEI
        :  END-IF
        """;

    /// <summary>
    /// The UNA sets ':' as component separator, '+' as element separator and '?' as release
    /// character, so "?+" inside the FTX text is an escaped plus; the CRLFs fall between segments.
    /// The three NAD segments (BY, SU, BY) give three records.
    /// </summary>
    private const string Eingabe = "UNA:+.? 'UNB+UNOC:3+4000001000005:14+4012345000009:14+240305:1407+1'\r\n"
        + "UNH+1+ORDERS:D:01B:UN:EAN010'\r\nNAD+BY+4012345000009::9'\r\nFTX+AAI+++Preis ?+ Steuer'"
        + "NAD+SU+4000001000005::9'NAD+BY+4012345000009::9'UNT+6+1'UNZ+1+1'";

    /// <summary>
    /// Supplies the GLN that ~~PARTNER-GLN resolves to, which fills the last 13 characters of every
    /// record.
    /// </summary>
    private static readonly Partner Partner = new() { Firmenname = "Muster GmbH", Gln = "4099999000001" };

    [Fact]
    public void Pruefen_und_Testlauf()
    {
        // Eine unbekannte Konstante ist ein Befund mit ihrer Zeile; der Testlauf liefert dann nur die Befunde.
        var fehlerhaft = Definition.Replace("~~PARTNER-GLN", "~~UNBEKANNT");
        var befund = Assert.Single(Probelauf.Pruefe(fehlerhaft));
        Assert.Equal(17, befund.Zeile);
        var ohne = Probelauf.Fuehre(fehlerhaft, Eingabe, Partner);
        Assert.Equal((1, null, false), (ohne.Befunde.Count, ohne.Ausgabe, ohne.Erfolgreich));

        var ergebnis = Probelauf.Fuehre(Definition, Eingabe, Partner);

        Assert.True(ergebnis.Erfolgreich);
        // Each record is ROLLE (X2), GLN (X13) and AN (X13) followed by a newline; the SU segment,
        // for example, yields "SU", then "4000001000005", then the partner GLN.
        Assert.Equal("BY40123450000094099999000001\nSU40000010000054099999000001\nBY40123450000094099999000001\n", ergebnis.Ausgabe);
    }

    [Fact]
    public void Beispielsaetze_und_Musterwerte_lesen_wie_der_Lauf()
    {
        var beispiel = Probelauf.Beispielsaetze(Definition, Eingabe, hoechstens: 3);

        // Das UNA legt die Trennzeichen fest und ist selbst kein Satz; Zeilenumbrüche sind bloße Form.
        Assert.Equal(["UNB+UNOC:3+4000001000005:14+4012345000009:14+240305:1407+1", "UNH+1+ORDERS:D:01B:UN:EAN010",
            "NAD+BY+4012345000009::9"], beispiel.Saetze);
        Assert.Equal((true, "+", ":", (char?)'?'), (beispiel.Edifact, beispiel.Gruppentrenner, beispiel.Feldtrenner, beispiel.Freigabe));

        // Values come in order of first appearance, and the GLN repeated by the third NAD appears
        // only once.
        Assert.Equal(["4012345000009", "4000001000005"], Probelauf.Musterwerte(Definition, Eingabe, "NAD+*+VALUE"));
        Assert.Equal(["4012345000009"], Probelauf.Musterwerte(Definition, Eingabe, " NAD+*+VALUE ", hoechstens: 1));
        // The release character is removed, so "?+" comes back as a plain plus.
        Assert.Equal(["Preis + Steuer"], Probelauf.Musterwerte(Definition, Eingabe, "FTX+AAI+++VALUE"));
        Assert.Empty(Probelauf.Musterwerte(Definition, Eingabe, "GLN"));
    }

    [Fact]
    public void Ablauf_haelt_unter_Bedingungen_und_endet_mit_dem_Abbruch()
    {
        var abbrechend = Definition + "\n::END-CONF\n:  ANZAHL = CALCULATE 1 / 0";

        var (ergebnis, ablauf) = Probelauf.FuehreMitAblauf(abbrechend, Eingabe, Partner);

        Assert.Equal((null, "CALC 1 / 0: Division durch null."), (ergebnis.Ausgabe, ergebnis.Fehler));
        Assert.Equal(ergebnis.Fehler, ablauf!.Fehler);
        Assert.Equal(("END", 21, ergebnis.Fehler), (ablauf.Schritte[^1].Sektion, ablauf.Schritte[^1].Zeile, ablauf.Schritte[^1].Fehler));
        // Ausgabe(i) gives the records written up to step i, so the last step still sees three
        // records although the run's own Ausgabe is null.
        Assert.Equal(3, ablauf.Ausgabe(ablauf.Schritte.Count - 1).Count());

        // Zeile 16 (GLN) nur, wenn das Segment NAD ist und die Rolle nicht BY: beim Lieferanten.
        var halte = new Haltepunkte();
        halte.Zeilen[16] = Haltebedingung.Lies("S-SEG = \"NAD\" AND ROLLE <> \"BY\"", out var fehler);
        var halt = ablauf.NaechsterHalt(-1, halte, vorwaerts: true);
        Assert.Equal((null, "NAD+SU+4000001000005::9"), (fehler, ablauf.Quellsatz(ablauf.Schritte[halt])));
        Assert.Equal(-1, ablauf.NaechsterHalt(halt, halte, vorwaerts: true));
        Assert.Equal(["S-SEG", "ROLLE"], halte.Zeilen[16]!.Felder);
        Assert.Null(Haltebedingung.Lies("ROLLE", out fehler));
        Assert.Contains("ROLLE", fehler);

        // Die Grenze schneidet die Schritte ab, den Grund des Abbruchs behält der Ablauf.
        var (_, kurz) = Probelauf.FuehreMitAblauf(abbrechend, Eingabe, Partner, hoechstens: 4);
        Assert.Equal((true, 4, ergebnis.Fehler), (kurz!.Abgeschnitten, kurz.Schritte.Count, kurz.Fehler));
    }

    [Fact]
    public void Ohne_Lizenzmodul_zeigt_der_Probelauf_nur_einen_Ausschnitt()
    {
        var ergebnis = Probelauf.Fuehre(Definition, Eingabe, Partner);
        var ausgabe = ergebnis.Ausgabe!;
        // A cut-off date of today and no module dates model a license without EDIFACT; mitEdifact
        // is a copy via with that adds only the EDIFACT module.
        var ohneModul = new Lizenzstatus(true, "") { Stichtag = DateTime.Today };
        var mitEdifact = ohneModul with { Module = new Dictionary<Lizenzmodul, DateTime> { [Lizenzmodul.Edifact] = DateTime.Today } };

        // So kürzt der Editor: geprüft werden Definition, Eingabe und Ausgabe.
        var fehlt = Lizenzbedarf.FehltImProbelauf(ohneModul, Definition, Eingabe, ausgabe);
        Assert.Contains("EDIFACT", fehlt);
        // Ausschnitt returns a length into the output; for this output it ends right after the
        // first record and its newline.
        Assert.Equal("BY40123450000094099999000001\n", ausgabe[..Lizenzbedarf.Ausschnitt(ausgabe)]);
        Assert.Equal("", Lizenzbedarf.FehltImProbelauf(mitEdifact, Definition, Eingabe, ausgabe));
    }

    [Fact]
    public void Zeilenende_CRLF_gibt_dieselbe_Ausgabe_wie_LF()
    {
        const string definition = """
            ::SOURCE-CONF
            :  FORMAT = CSV
            :  FIELD-DELIMITER = ";"
            :  RECORD.S
            :     FIELD.S-ART.X3
            ::TARGET-CONF
            :  RECORD.KOPF
            :     FIELD.ART.X2
            :     FIELD.NR.X10
            :     FIELD.NAME.X20
            ::RUN-CONF
            :  IF S-ART = "KOP"
            :     ART = "HK"
            :     NR = GET_VALUE (2)
            :     NAME = GET_VALUE (3)
            :     WRITE KOPF
            :  END-IF
            """;
        const string eingabe = "KOP;B-1001;Kunde Alpha\nPOS;ART-7;12\nPOS;ART-9;3\n";

        var lf = Probelauf.Fuehre(definition, eingabe, Partner);
        var crlf = Probelauf.Fuehre(definition, eingabe.Replace("\n", "\r\n"), Partner);

        Assert.StartsWith("HKB-1001    Kunde Alpha         ", lf.Ausgabe);
        // The CR before each LF is not left in the last field, so the padded name and the whole
        // output match the LF run.
        Assert.Equal(lf.Ausgabe, crlf.Ausgabe);
    }
}
