/*
 * Runs saved configurations unattended through Konverteraufruf and checks each outcome of a run:
 * the written output, the counter, the archive and its cleanup, log files, run records and the run
 * lock. The clock is fixed at Jetzt, so file names built from date and time can be predicted.
 * Rechnung converts one CSV record into an invoice layout for the ZUGFeRD PDF case. The theory
 * maps every failure case to its numeric code and requires exactly one run record. It also
 * requires one log file, except when no configuration exists or the temp path is blocked.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Data.Sqlite;

namespace IxraRix.EdiKonverter.Tests.Unbeaufsichtigt;

/// <summary>Der unbeaufsichtigte Lauf einer gespeicherten Konfiguration, Ausgang für Ausgang.</summary>
public class KonverteraufrufTests : Laufplatz
{
    /// <summary>
    /// NR comes from the first CSV field and KAEUFER from the second. The {RECHNUNG} placeholder in
    /// the output name later carries the NR value.
    /// </summary>
    private const string Rechnung = """
        ::SOURCE-CONF
        :  FORMAT = CSV
        :  RECORD-DELIMITER = X"0A"
        :  FIELD-DELIMITER = ";"
        :  RECORD.S-SATZ
        :     FIELD.S-NR.X20
        ::TARGET-CONF
        :  FORMAT = LAYOUT
        :  RECORD.KOPF
        :     FIELD.NR.X20.TRIM
        :     FIELD.KAEUFER.X35.TRIM
        ::LAYOUT-CONF
        <rsm:CrossIndustryInvoice xmlns:layout="urn:ixrarix:edikonverter:layout"
            xmlns:rsm="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100"
            xmlns:ram="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100">
          <rsm:ExchangedDocument><ram:ID>{NR}</ram:ID><ram:TypeCode>380</ram:TypeCode></rsm:ExchangedDocument>
          <rsm:SupplyChainTradeTransaction>
            <ram:ApplicableHeaderTradeAgreement><ram:BuyerTradeParty><ram:Name>{KAEUFER}</ram:Name></ram:BuyerTradeParty></ram:ApplicableHeaderTradeAgreement>
            <ram:ApplicableHeaderTradeSettlement><ram:InvoiceCurrencyCode>EUR</ram:InvoiceCurrencyCode></ram:ApplicableHeaderTradeSettlement>
          </rsm:SupplyChainTradeTransaction>
        </rsm:CrossIndustryInvoice>
        ::RUN-CONF
        :  NR = S-NR
        :  KAEUFER = GET_VALUE (2)
        """;

    [Fact]
    public void Lauf_schreibt_mit_Zaehler_archiviert_protokolliert_und_raeumt_auf()
    {
        var konfiguration = Konfiguration(setze: k =>
        {
            // ### pads the counter to three digits, and {DATUM} and {ZEIT} take the date and time
            // of Jetzt.
            k.Ausgabedatei = Path.Combine("aus", "best_###_{DATUM}_{ZEIT}.txt");
            (k.Archivieren, k.ArchivTage, k.LogTage) = (true, 30, 30);
        });
        // Counter 4 makes 5 the next number, but best_005… already exists. The run therefore
        // writes 006, leaves the old file untouched, and the next counter afterwards is 7.
        Speicher.SetzeZaehler(konfiguration.Id, 4);
        Datei("aus/best_005_20260504_103000.txt", "alt");
        // Of the two inputs, only auftrag.csv is converted and archived; zweiter.csv stays and is
        // counted in the message as "1 weitere".
        Datei("ein/auftrag.csv", "A01;Apfel\nB02;Birne\n", Jetzt.AddHours(-2));
        Datei("ein/zweiter.csv", "C03;Kirsche\n", Jetzt.AddHours(-1));
        // With ArchivTage 30 the 40-day-old archive of auftrag is removed, while a file of the
        // same age with another base name stays.
        var altesArchiv = Datei("ein/Archiv/auftrag_20260301_080000.csv", "x", Jetzt.AddDays(-40));
        var fremdesArchiv = Datei("ein/Archiv/anders_20260301_080000.csv", "x", Jetzt.AddDays(-40));
        // This log is 31 days old, which exceeds LogTage 30, so it is deleted. The run record from
        // 91 days back is also removed, leaving only the new record.
        var altesLog = Datei("temp/alt.LOG", "x", Jetzt.AddDays(-31));
        Speicher.SchreibeLauf(new Laufprotokoll { KonfigurationId = konfiguration.Id, Beginn = Jetzt.AddDays(-91) });

        var ergebnis = Fuehre(konfiguration.Id);

        Assert.Equal(Rueckgabewert.Erfolgreich, ergebnis.Wert);
        var ausgabe = Pfad("aus", "best_006_20260504_103000.txt");
        Assert.Equal("A01Apfel     B02Birne     ", File.ReadAllText(ausgabe));
        Assert.Equal("alt", File.ReadAllText(Pfad("aus", "best_005_20260504_103000.txt")));
        // No temporary file remains in the output folder.
        Assert.Empty(Directory.GetFiles(Pfad("aus"), "*.tmp"));
        Assert.Equal(7, Speicher.NaechsterZaehler(konfiguration.Id));

        var archiviert = Pfad("ein", "Archiv", "auftrag_20260504_103000.csv");
        Assert.True(File.Exists(archiviert));
        Assert.False(File.Exists(Pfad("ein", "auftrag.csv")));
        Assert.True(File.Exists(Pfad("ein", "zweiter.csv")));
        Assert.False(File.Exists(altesArchiv));
        Assert.True(File.Exists(fremdesArchiv));
        Assert.Contains("1 weitere", ergebnis.Meldung);

        Assert.False(File.Exists(altesLog));
        var log = Assert.Single(Logs());
        // The log takes the output file's base name with the extension LOG, and its path appears
        // in the run message.
        Assert.Equal("best_006_20260504_103000.LOG", Path.GetFileName(log));
        Assert.Contains(ausgabe, File.ReadAllText(log));
        Assert.Contains(log, ergebnis.Meldung);

        var lauf = Assert.Single(Speicher.Laeufe());
        Assert.Equal((0, ausgabe, archiviert, 2, Jetzt), (lauf.Rueckgabewert, lauf.Ausgabedatei, lauf.Archivdatei, lauf.Zielsaetze, lauf.Beginn));
        // Deleting the old archive inside the base folder writes no deletion entry, unlike the
        // outside-folder case below.
        Assert.Empty(Speicher.Loeschungen(konfiguration.Id));
        // The lock folder is empty again once the run ends.
        Assert.Empty(Directory.GetFiles(Laufsperre.Ordner(Basis)));
    }

    [Fact]
    public void Rechnungsnummer_benennt_das_ZUGFeRD_PDF_und_ueberschreibt_nichts()
    {
        var konfiguration = Konfiguration(Rechnung, k =>
        {
            // The slash in R/77 becomes an underscore, so the file is RE_R_77.pdf.
            k.Ausgabedatei = Path.Combine("aus", "RE_{RECHNUNG}.pdf");
            (k.Ausgabeart, k.Archivieren) = (Ausgabeart.ZugferdPdf, true);
        });
        Datei("ein/r1.csv", "R/77;Bau AG\n");

        var ergebnis = Fuehre(konfiguration.Id);

        Assert.True(ergebnis.Wert == Rueckgabewert.Erfolgreich, ergebnis.Meldung);
        var pdf = File.ReadAllBytes(Pfad("aus", "RE_R_77.pdf"));
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        // Latin1 maps every byte to one character, so the name of the embedded attachment can be
        // searched in the binary.
        Assert.Contains(IxraRix.EdiKonverter.Pdf.ZugferdPdf.Anhangname, System.Text.Encoding.Latin1.GetString(pdf));

        // The same invoice number would produce the same name, so the run ends with
        // AusgabedateiVorhanden. It leaves r2.csv in place and the first PDF byte for byte
        // unchanged.
        Datei("ein/r2.csv", "R/77;Andere AG\n");
        Assert.Equal(Rueckgabewert.AusgabedateiVorhanden, Fuehre(konfiguration.Id).Wert);
        Assert.True(File.Exists(Pfad("ein", "r2.csv")));
        Assert.Equal(pdf, File.ReadAllBytes(Pfad("aus", "RE_R_77.pdf")));

        // A licence with JsonXml but without Zugferd refuses PDF output.
        var ohneZugferd = Fuehre(konfiguration.Id, Lizenz(Lizenzmodul.JsonXml));
        Assert.Equal(Rueckgabewert.Lizenzfehler, ohneZugferd.Wert);
        Assert.Contains("ZUGFeRD", ohneZugferd.Meldung);
    }

    [Fact]
    public void Archiv_ausserhalb_der_Basis_wird_nur_mit_Freigabe_geleert_und_protokolliert()
    {
        var aussen = Directory.CreateTempSubdirectory("IxraRixAussen-").FullName;
        try
        {
            var konfiguration = Konfiguration(setze: k =>
            {
                k.Ausgabedatei = Path.Combine("aus", "b#.txt");
                (k.Archivieren, k.Archivordner, k.ArchivTage) = (true, aussen, 10);
            });
            var alt = Path.Combine(aussen, "auftrag_20260101_000000.csv");
            File.WriteAllText(alt, "x");
            // 11 days old, which is past ArchivTage 10.
            File.SetLastWriteTime(alt, Jetzt.AddDays(-11));
            Datei("ein/auftrag.csv", "A01;Apfel\n");

            // Without ArchivLoeschenAusserhalb the old file outside the base folder survives and
            // the message gives the reason. Archiving itself still takes place.
            var geschuetzt = Fuehre(konfiguration.Id);

            Assert.Equal(Rueckgabewert.Erfolgreich, geschuetzt.Wert);
            Assert.True(File.Exists(alt));
            Assert.True(File.Exists(Path.Combine(aussen, "auftrag_20260504_103000.csv")));
            Assert.Contains("außerhalb des Basisordners", geschuetzt.Meldung);

            konfiguration.ArchivLoeschenAusserhalb = true;
            Speicher.SpeichereKonfiguration(konfiguration);
            Datei("ein/auftrag.csv", "B02;Birne\n");

            Assert.Equal(Rueckgabewert.Erfolgreich, Fuehre(konfiguration.Id).Wert);
            Assert.False(File.Exists(alt));
            // The second archive of auftrag.csv at the same fixed time gets the suffix _2 instead
            // of overwriting the first.
            Assert.True(File.Exists(Path.Combine(aussen, "auftrag_20260504_103000_2.csv")));
            // Deletions outside the base folder are recorded with action, path and time.
            var geloescht = Speicher.Loeschungen(konfiguration.Id).First();
            Assert.Equal((Loescheintrag.Geloescht, alt, Jetzt), (geloescht.Aktion, geloescht.Pfad, geloescht.Zeit));
        }
        finally
        {
            Directory.Delete(aussen, recursive: true);
        }
    }

    [Fact]
    public async Task Zweiter_Lauf_wartet_auf_die_Sperre_und_endet_sonst_mit_14()
    {
        var konfiguration = Konfiguration();
        Datei("ein/auftrag.csv", "A01;Apfel\n");
        // Der erste Lauf hält die Schlüssel, die jeder Lauf dieser Konfiguration nimmt.
        var erster = Laufsperre.Warte(Basis, Laufsperre.Schluessel(konfiguration.MitBasis(Basis)), TimeSpan.Zero)!;

        var uhr = System.Diagnostics.Stopwatch.StartNew();
        // With a 400 ms wait the run gives up after at least that long with LaeuftBereits. It
        // creates no output folder but still records code 14.
        var abgebrochen = Fuehre(konfiguration.Id, wartezeit: TimeSpan.FromMilliseconds(400));
        Assert.True(uhr.ElapsedMilliseconds >= 400);
        Assert.Equal(Rueckgabewert.LaeuftBereits, abgebrochen.Wert);
        Assert.False(Directory.Exists(Pfad("aus")));
        Assert.Equal(14, Speicher.Laeufe().First().Rueckgabewert);

        // The lock is released after 1200 ms, inside the 5 s default wait of Fuehre, so this run
        // waits, succeeds and says so in its message.
        var freigabe = Task.Delay(1200).ContinueWith(_ => erster.Dispose());
        var gewartet = Fuehre(konfiguration.Id);
        await freigabe;

        Assert.Equal(Rueckgabewert.Erfolgreich, gewartet.Wert);
        Assert.Contains("gewartet", gewartet.Meldung);
        Assert.True(File.Exists(Pfad("aus", "bestellung.txt")));
        Assert.Empty(Directory.GetFiles(Laufsperre.Ordner(Basis)));
    }

    [Theory]
    [InlineData("unbekannt", 2)]
    [InlineData("ohne Konverter", 3)]
    [InlineData("kaputte Definition", 4)]
    [InlineData("ohne Eingabe", 5)]
    [InlineData("Ausgabe vorhanden", 6)]
    [InlineData("keine Rechnung", 7)]
    [InlineData("Ausgabeordner ist Datei", 8)]
    [InlineData("Sperrordner ist Datei", 8)]
    [InlineData("ERROR", 10)]
    [InlineData("WARNING", 11)]
    [InlineData("Archivordner ist Datei", 12)]
    [InlineData("ohne Lizenz", 13)]
    [InlineData("EDIFACT ohne Modul", 13)]
    public void Jeder_Ausgang_hat_seinen_Code_sein_Log_und_seinen_Laufeintrag(string fall, int code)
    {
        // Three cases change the definition: a broken target-only definition, and an ERROR or
        // WARNING statement appended to Csv. ERROR ends with 10 and writes no output, while
        // WARNING ends with 11 and still writes output.
        var definition = fall switch
        {
            "kaputte Definition" => "::TARGET-CONF\n:  RECORD.ZEILE\n:     FIELD.ART.3",
            "ERROR" => Csv + "\n:  ERROR (\"Artikel fehlt\")",
            "WARNING" => Csv + "\n:  WARNING (\"Artikel alt\")",
            _ => Csv,
        };
        var konfiguration = Konfiguration(definition, k =>
        {
            if (fall == "keine Rechnung") k.Ausgabedatei = Path.Combine("aus", "{RECHNUNG}.txt");
            if (fall == "Archivordner ist Datei") (k.Archivieren, k.Archivordner) = (true, Pfad("ein", "Archiv"));
        });
        Datei("ein/auftrag.csv", fall == "EDIFACT ohne Modul" ? "UNB;+UNOC:3+1\n" : "A01;Apfel\n");
        if (fall == "ohne Eingabe") File.Delete(Pfad("ein", "auftrag.csv"));
        if (fall == "Ausgabe vorhanden") Datei("aus/bestellung.txt", "alt");
        // Each of these cases puts a file where a folder is expected. In the temp case no log can
        // be written, and the message says so.
        if (fall is "Ausgabeordner ist Datei") Datei("aus", "kein Ordner");
        if (fall is "Archivordner ist Datei") Datei("ein/Archiv", "kein Ordner");
        if (fall is "Sperrordner ist Datei") Datei("temp", "kein Ordner");
        if (fall == "ohne Konverter")
        {
            // Ein Konverter, den ein anderer Prozess am Speicher vorbei entfernt hat.
            using var verbindung = new SqliteConnection($"Data Source={Pfad("data", "IxraRix.EdiKonverter.db")};Pooling=False;Foreign Keys=False");
            verbindung.Open();
            using var befehl = new SqliteCommand("DELETE FROM Konverter WHERE Name = $name", verbindung);
            befehl.Parameters.AddWithValue("$name", konfiguration.KonverterName);
            Assert.Equal(1, befehl.ExecuteNonQuery());
        }
        // Lizenz() without modules is valid but lacks Edifact, so the UNB input ends with 13, as a
        // missing licence does.
        var lizenz = fall switch
        {
            "ohne Lizenz" => new Lizenzstatus(false, "Keine Lizenzdatei."),
            "EDIFACT ohne Modul" => Lizenz(),
            _ => Voll,
        };

        // Id+1 names no saved configuration, which gives code 2.
        var ergebnis = Fuehre(fall == "unbekannt" ? konfiguration.Id + 1 : konfiguration.Id, lizenz);

        Assert.True(code == (int)ergebnis.Wert, ergebnis.Meldung);
        Assert.Equal(code, Assert.Single(Speicher.Laeufe()).Rueckgabewert);
        // Ohne Konfiguration gibt es weder Logordner noch Log; ist der Logordner eine Datei, sagt es die Meldung.
        Assert.Equal(fall is "unbekannt" or "Sperrordner ist Datei" ? 0 : 1, Logs().Length);
        // Output exists only when an earlier file stays unchanged, or for WARNING and the blocked
        // archive, where the conversion is still written.
        var geschrieben = File.Exists(Pfad("aus", "bestellung.txt"))
            ? File.ReadAllText(Pfad("aus", "bestellung.txt")) : null;
        Assert.Equal(fall switch
        {
            "Ausgabe vorhanden" => "alt",
            "WARNING" or "Archivordner ist Datei" => "A01Apfel     ",
            _ => null,
        }, geschrieben);
        if (fall == "Sperrordner ist Datei") Assert.Contains("nicht geschrieben", ergebnis.Meldung);
        if (fall == "ohne Lizenz") Assert.Contains("Keine Lizenzdatei.", ergebnis.Meldung);
        if (fall == "WARNING") Assert.Contains("Artikel alt", ergebnis.Meldung);
    }
}
