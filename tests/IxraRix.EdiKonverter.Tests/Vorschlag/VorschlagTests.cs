/*
 * Checks that proposals built from the standard templates convert sample data in both directions:
 * EDIFACT messages into the semicolon inhouse format, and inhouse files into EDIFACT interchanges.
 * Each case builds a proposal and interprets its DSL definition. It then runs the definition
 * through Probelauf with the fixed Stichtag and compares the output character for character with
 * Erwartet. Erwartet's keys are the message type plus "<" for inbound or ">" for outbound. The
 * samples share the buyer, delivery address and article constants, so changing one of them means
 * changing every expected string that contains it.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;
using IxraRix.EdiKonverter.Runtime;
using IxraRix.EdiKonverter.Runtime.Vorschlag;

namespace IxraRix.EdiKonverter.Tests.Vorschlag;

public class VorschlagTests
{
    /// <summary>
    /// Passed as the current time to every run. In the outbound outputs it appears as the UNB date
    /// 240201:1000 and the control reference 2402011000, and for ORDRSP, DESADV and INVOIC as
    /// DTM+137:20240201.
    /// </summary>
    private static readonly DateTime Stichtag = new(2024, 2, 1, 10, 0, 0);

    /// <summary>Ein Austausch mit einer Nachricht; UNT zählt die Segmente selbst.</summary>
    private static string Edi(string kennung, params string[] rumpf)
    {
        // UNH leads the list, so the header is counted together with the body entries.
        List<string> segmente = ["UNH+1+" + kennung, .. rumpf];
        // Count + 1 adds UNT itself. An entry holding several segments joined by apostrophes, such
        // as Artikel, counts as one entry.
        segmente.Add($"UNT+{segmente.Count + 1}+1");
        // Sender 4000001000005 and recipient 4000002000002 are the reverse of the outbound
        // Umschlag.
        return "UNA:+.? 'UNB+UNOC:3+4000001000005:14+4000002000002:14+240115:1200+1'"
            + string.Concat(segmente.Select(s => s + "'")) + "UNZ+1+1'";
    }

    private const string Kaeufer = "NAD+BY+4000001000005::9";
    private const string Lieferanschrift = "NAD+DP+4000003000009::9++Lager Nord+Hafenstr. 1+Hamburg++20457+DE";
    /// <summary>
    /// Three segments in one constant: the inner apostrophes are written here, and Edi appends the
    /// last one.
    /// </summary>
    private const string Artikel = "LIN+1++4012345000016:SRV'PIA+1+A-100:SA'IMD+F++:::Apfelsaft";

    /// <summary>Die Beispielnachrichten der Eingangsrichtung, gültig nach D.01B.</summary>
    private static readonly Dictionary<string, string> Nachrichten = new()
    {
        ["ORDERS"] = Edi("ORDERS:D:01B:UN:EAN010", "BGM+220+B4711+9", "DTM+137:20240115:102", "DTM+2:20240120:102",
            Kaeufer, Lieferanschrift, Artikel, "QTY+21:12:PCE", "UNS+S", "CNT+2:1"),
        ["ORDRSP"] = Edi("ORDRSP:D:01B:UN", "BGM+231+R4711+29", "DTM+137:20240116:102", "DTM+2:20240120:102",
            "RFF+ON:B4711", "DTM+171:20240115:102", Kaeufer, Lieferanschrift, Artikel, "QTY+113:10:PCE", "UNS+S", "CNT+2:1"),
        ["DESADV"] = Edi("DESADV:D:01B:UN:EAN007", "BGM+351+L0815+9", "DTM+137:20240118:102", "DTM+17:20240120:102",
            "RFF+ON:B4711", "DTM+171:20240115:102", Kaeufer, Lieferanschrift, "CPS+1", "PAC+1++201", "CPS+2+1",
            "PAC+1++201", "PCI+33E", "GIN+BJ+340123450000000017", Artikel, "QTY+12:12:PCE", "PCI+36E",
            "GIN+BX+CH42", "DTM+361:20250101:102", "CNT+2:1"),
        ["INVOIC"] = Edi("INVOIC:D:01B:UN:EAN011", "BGM+380+R2024001+9", "DTM+137:20240120:102", "DTM+35:20240118:102",
            "RFF+ON:B4711", "DTM+171:20240115:102", "RFF+DQ:L0815", Kaeufer, "RFF+VA:DE111111111", Lieferanschrift,
            "NAD+SU+4000002000002::9++Muster GmbH+Werkweg 2+Berlin++10115+DE", "RFF+VA:DE222222222", "CUX+2:EUR:4",
            Artikel, "QTY+47:12:PCE", "MOA+203:24.00", "PRI+AAA:2.00", "RFF+DQ:L0815", "DTM+171:20240118:102",
            "TAX+7+VAT+++:::19+S", "UNS+S", "CNT+2:1", "MOA+79:24.00", "MOA+125:24.00", "MOA+124:4.56", "MOA+77:28.56",
            "TAX+7+VAT+++:::19+S", "MOA+124:4.56"),
    };

    /// <summary>
    /// The second position contains a plus sign and apostrophes, which the outbound run must escape
    /// with ?, giving A?+200 and Birnen ?'saft?' in the expected interchanges. The E trailer holds
    /// the position count, 2.
    /// </summary>
    private const string Bestellung = """
        K;B4711;15012024;20012024;4000001000005;4000003000009;Lager Nord;Hafenstr. 1;20457;Hamburg;DE
        P;1;4012345000016;A-100;Apfelsaft;12;PCE
        P;2;4012345000023;A+200;Birnen 'saft';6;PCE
        E;2
        """;

    /// <summary>Die Inhouse-Dateien der Ausgangsrichtung, Spalten in der Folge der Vorlage, Daten als TTMMJJJJ.</summary>
    private static readonly Dictionary<string, string> Inhousedateien = new()
    {
        ["ORDERS"] = Bestellung,
        ["ORDRSP"] = Bestellung,
        ["DESADV"] = """
            K;B4711;L0815;15012024;20012024;4000001000005;4000003000009;Lager Nord;Hafenstr. 1;20457;Hamburg;DE
            S;1;120.5;100
            SSCC;1;340123450000000017;120.5;100
            P;1;4012345000016;A-100;Apfelsaft;12;PCE;CH42;01012025
            """,
        ["INVOIC"] = """
            K;R2024001;B4711;L0815;15012024;18012024;4000001000005;DE111111111;4000003000009;;Lager Nord;Hafenstr. 1;20457;Hamburg;DE;4000002000002;DE222222222;Muster GmbH;Werkweg 2;10115;Berlin;DE;EUR;19
            KR;2;0.48
            P;1;4012345000016;A-100;Apfelsaft;12;PCE;2;24;19;L0815;18012024
            PR;5;1.2
            TAX;22.8;4.33;19
            SUM;27.13;22.8;22.8;4.33
            """,
    };

    /// <summary>
    /// Expected outbound envelope: the own GLN is the sender and the partner GLN the recipient,
    /// with date and reference taken from Stichtag.
    /// </summary>
    private const string Umschlag = "UNA:+.? 'UNB+UNOC:3+4000002000002:14+4000001000005:14+240201:1000+2402011000'";
    private const string Kopf = "NAD+BY+4000001000005::9'NAD+DP+4000003000009::9++Lager Nord+Hafenstr. 1+Hamburg++20457+DE'";
    /// <summary>
    /// Every inhouse field written inbound ends with a semicolon, so each line ends in ";" before
    /// CRLF.
    /// </summary>
    private const string Inhousekopf = "4000001000005;4000003000009;Lager Nord;Hafenstr. 1;20457;Hamburg;DE;";

    /// <summary>
    /// Inbound dates become dd.MM.yyyy, e.g. DTM+137:20240115:102 gives 15.01.2024. SUM takes MOA
    /// 77, 79, 125 and 124 in that order, giving 28.56;24;24;4.56. Outbound decimals lose trailing
    /// zeros (MOA+203:24, PRI+AAA:2). KR;2;0.48 becomes ALC, PCD+1:2 and MOA+204:0.48 at header
    /// level, and PR;5;1.2 becomes the same group under the line. UNT counts from UNH to UNT:
    /// ORDERS has 17, namely UNH, BGM, two DTM, two NAD, four segments for each of two positions,
    /// UNS, CNT and UNT.
    /// </summary>
    private static readonly Dictionary<string, string> Erwartet = new()
    {
        ["ORDERS<"] = $"K;B4711;15.01.2024;20.01.2024;{Inhousekopf}\r\nP;1;4012345000016;A-100;Apfelsaft;12;PCE;\r\nE;1;\r\n",
        ["ORDRSP<"] = $"K;B4711;15.01.2024;20.01.2024;{Inhousekopf}\r\nP;1;4012345000016;A-100;Apfelsaft;10;PCE;\r\nE;1;\r\n",
        ["DESADV<"] = $"K;B4711;L0815;15.01.2024;20.01.2024;{Inhousekopf}\r\nP;1;4012345000016;A-100;Apfelsaft;12;PCE;;;\r\n",
        ["INVOIC<"] = "K;R2024001;B4711;L0815;15.01.2024;18.01.2024;4000001000005;DE111111111;4000003000009;;Lager Nord;"
            + "Hafenstr. 1;20457;Hamburg;DE;4000002000002;DE222222222;Muster GmbH;Werkweg 2;10115;Berlin;DE;EUR;0;\r\n"
            + "P;1;4012345000016;A-100;Apfelsaft;12;PCE;2;24;19;L0815;18.01.2024;\r\nSUM;28.56;24;24;4.56;\r\n",
        ["ORDERS>"] = Umschlag + "UNH+1+ORDERS:D:01B:UN:EAN010'BGM+220+B4711+9'DTM+137:20240115:102'DTM+2:20240120:102'" + Kopf
            + "LIN+1++4012345000016:SRV'PIA+1+A-100:SA::91'IMD+F++:::Apfelsaft'QTY+21:12:PCE'"
            + "LIN+2++4012345000023:SRV'PIA+1+A?+200:SA::91'IMD+F++:::Birnen ?'saft?''QTY+21:6:PCE'"
            + "UNS+S'CNT+2:2'UNT+17+1'UNZ+1+2402011000'",
        ["ORDRSP>"] = Umschlag + "UNH+1+ORDRSP:D:01B:UN'DTM+137:20240201:102'DTM+2:20240120:102'RFF+ON:B4711'DTM+171:20240115:102'" + Kopf
            + "LIN+1+5+4012345000016:SRV'PIA+1+A-100:SA::91'IMD+F++:::Apfelsaft'QTY+113:12:PCE'"
            + "LIN+2+5+4012345000023:SRV'PIA+1+A?+200:SA::91'IMD+F++:::Birnen ?'saft?''QTY+113:6:PCE'"
            + "UNS+S'CNT+2:2'UNT+18+1'UNZ+1+2402011000'",
        ["DESADV>"] = Umschlag + "UNH+1+DESADV:D:01B:UN:EAN007'BGM+351+L0815+9'DTM+137:20240201:102'DTM+17:20240120:102'"
            + "RFF+ON:B4711'DTM+171:20240115:102'" + Kopf
            + "CPS+1'PAC+1++201'MEA+PD+AAB+KGM:120.5'MEA+PD+AAA+KGM:100'CPS+2+1'PAC+1++201'MEA+PD+AAB+KGM:120.5'"
            + "MEA+PD+AAA+KGM:100'PCI+33E'GIN+BJ+340123450000000017'LIN+1++4012345000016:SRV'PIA+1+A-100:SA::91'"
            + "IMD+F++:::Apfelsaft'QTY+12:12:PCE'PCI+36E'DTM+361:20250101:102'GIN+BX+CH42'CNT+2:1'UNT+27+1'UNZ+1+2402011000'",
        ["INVOIC>"] = Umschlag + "UNH+1+INVOIC:D:01B:UN:EAN011'BGM+380+R2024001+9'DTM+137:20240201:102'DTM+35:20240118:102'"
            + "RFF+DQ:L0815'RFF+ON:B4711'DTM+171:20240115:102'NAD+BY+4000001000005::9'RFF+VA:DE111111111'"
            + "NAD+DP+4000003000009::9++Lager Nord+Hafenstr. 1+Hamburg++20457+DE'"
            + "NAD+SU+4000002000002::9++Muster GmbH+Werkweg 2+Berlin++10115+DE'RFF+VA:DE222222222'CUX+2:EUR:4'"
            + "ALC+A+++1+DI'PCD+1:2'MOA+204:0.48'LIN+1++4012345000016:SRV'PIA+1+A-100:SA::91'IMD+F++:::Apfelsaft'"
            + "QTY+47:12:PCE'MOA+203:24'PRI+AAA:2'RFF+DQ:L0815'DTM+171:20240118:102'TAX+7+VAT+++:::19'"
            + "ALC+A+++1+DI'PCD+1:5'MOA+204:1.2'UNS+S'CNT+2:1'MOA+77:27.13'MOA+79:22.8'MOA+124:4.33'MOA+125:22.8'"
            + "TAX+7+VAT+++:::19'MOA+125:22.8'MOA+124:4.33'UNT+38+1'UNZ+1+2402011000'",
    };

    /// <summary>
    /// Every message type runs once per direction. ORDRSP falls back to the ORDERS template.
    /// </summary>
    [Theory]
    [InlineData("ORDERS", false)]
    [InlineData("ORDERS", true)]
    [InlineData("INVOIC", false)]
    [InlineData("INVOIC", true)]
    [InlineData("DESADV", false)]
    [InlineData("DESADV", true)]
    [InlineData("ORDRSP", false)]
    [InlineData("ORDRSP", true)]
    public void Vorschlag_aus_der_Standardvorlage_wandelt_ein_Beispiel(string id, bool outbound)
    {
        var art = Nachrichtenart.Fuer(id)!;
        // ORDRSP hat keine eigene Standardvorlage; der Editor behält dann die der Bestellung.
        var vorlage = Standardvorlage.Fuer(id, englisch: false) ?? Standardvorlage.Orders;
        // Both generators take the same message type and template and differ only in direction.
        var vorschlag = outbound ? InhouseNachEdifact.Erzeuge(art, vorlage) : EdifactNachInhouse.Erzeuge(art, vorlage);

        // The interpreted form is kept for the directory check at the end.
        var definition = new DslInterpreter().Interpret(vorschlag.Definition);
        // The definition must interpret without any diagnostic before it is run at all.
        Assert.Empty(definition.Diagnostics);

        // Raw string literals have no trailing newline and keep the source file's line endings, so
        // the inhouse text is normalized to CRLF and closed with one more CRLF.
        var eingabe = outbound ? Inhousedateien[id].ReplaceLineEndings("\r\n") + "\r\n" : Nachrichten[id];
        // Only outbound runs get a partner and the own GLN 4000002000002, which become the
        // recipient and sender seen in Umschlag.
        var ergebnis = outbound
            ? Probelauf.Fuehre(vorschlag.Definition, eingabe, new Partner { Gln = "4000001000005" }, "4000002000002", Stichtag)
            : Probelauf.Fuehre(vorschlag.Definition, eingabe, jetzt: Stichtag);
        // Fehler is the assertion message, so a failed run reports its reason.
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler);
        // A successful run with warnings still fails the test.
        Assert.Empty(ergebnis.Warnungen);
        // The comparison is exact, including CRLF line ends and trailing semicolons.
        Assert.Equal(Erwartet[id + (outbound ? ">" : "<")], ergebnis.Ausgabe);

        // Die Prüfung am Verzeichnis, wie der Lauf sie macht (VALIDATE = "ON"). Ohne eigene Vorlage
        // fehlt ORDRSP die Spalte für die eigene Belegnummer und damit das BGM.
        if (outbound && Standardvorlage.Fuer(id, englisch: false) is not null)
        {
            // The generated interchange is checked against the inhouse input it came from.
            var pruefung = Verzeichnispruefung.Pruefe(definition, "", eingabe, ergebnis.Ausgabe!);
            // Warnings and errors are joined, so either kind fails the test.
            Assert.Empty(pruefung.Warnungen.Concat(pruefung.Fehler));
        }
    }

    [Fact]
    public void Vorschlag_ohne_Ziel_fuer_Spalte_oder_Kopfrabatt_bleibt_gueltig()
    {
        // DESADV hat keine Rabatte; "Telefonnummer" enthält das kurze Wort "me" (Mengeneinheit).
        var vorlage = Standardvorlage.Desadv.Replace("Land;\n", "Land;Telefonnummer;\nKR;Rabatt;Rabattbetrag;\n");
        // The edited template adds a K column and a KR discount line that the DESADV proposal has
        // no target for.
        var vorschlag = InhouseNachEdifact.Erzeuge(Nachrichtenart.Fuer("DESADV")!, vorlage);

        // Columns without a target must not make the definition invalid.
        Assert.Empty(new DslInterpreter().Interpret(vorschlag.Definition).Diagnostics);
        // Such columns are listed in Offen as record type and column name.
        Assert.Contains("K: Telefonnummer", vorschlag.Offen);
    }

    [Fact]
    public void Textsatz_unter_der_Position_wird_Positionstext()
    {
        // "Hinweis" ist unbekannt und wird im Textsatz unter P zum Text der ersten Position.
        var vorlage = Standardvorlage.Orders.Replace("Einheit;\n", "Einheit;\nPT;Hinweis;\n");
        // The text record PT follows the position line P in the template.
        var vorschlag = InhouseNachEdifact.Erzeuge(Nachrichtenart.Fuer("ORDERS")!, vorlage);
        // Only the first position line ends in 12;PCE, so only that position receives the text
        // record.
        var eingabe = Bestellung.Replace("12;PCE\n", "12;PCE\nPT;Kühl lagern\n").ReplaceLineEndings("\r\n") + "\r\n";

        var ergebnis = Probelauf.Fuehre(vorschlag.Definition, eingabe, new Partner { Gln = "4000001000005" }, "4000002000002", Stichtag);
        Assert.True(ergebnis.Erfolgreich, ergebnis.Fehler);
        // FTX+LIN must follow the first position's QTY and come before LIN+2.
        Assert.Contains("QTY+21:12:PCE'FTX+LIN+++Kühl lagern'LIN+2", ergebnis.Ausgabe);
        // Splitting at apostrophes and counting FTX segments shows that the text is not repeated
        // for the second position.
        Assert.Single(ergebnis.Ausgabe!.Split('\'').Where(s => s.StartsWith("FTX")));
    }
}
