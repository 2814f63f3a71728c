/*
 * Tests the SQLite configuration store end to end: partners with GLN check and uniqueness,
 * converters with case-insensitive names and rename cascade, configurations with validation and
 * enum storage, the per-configuration counter, regression tests, the run and deletion logs, and
 * global settings. xUnit builds a new instance per test, so the constructor gives every test an
 * empty t.db in its own temp folder. Roh reads raw column values past the store to check how data
 * is stored.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using Microsoft.Data.Sqlite;

namespace IxraRix.EdiKonverter.Tests.Repository;

public class SpeicherTests : Tempordner
{
    /// <summary>
    /// Both GLNs are accepted by the check-digit validation; the tests derive rejected ones by
    /// changing the last digit of Gln1.
    /// </summary>
    private const string Gln1 = "4012345000009";
    private const string Gln2 = "4000001000005";

    private readonly SqliteKonfigurationsSpeicher _speicher;

    public SpeicherTests() => _speicher = new SqliteKonfigurationsSpeicher(Pfad("t.db"));

    private object Roh(string sql)
    {
        // Pooling=False, so no handle stays open on the database after each read.
        using var v = new SqliteConnection($"Data Source={Pfad("t.db")};Pooling=False");
        v.Open();
        using var b = v.CreateCommand();
        b.CommandText = sql;
        return b.ExecuteScalar()!;
    }

    /// <summary>
    /// Builds an unsaved configuration for the first partner and the INVOIC converter, creating
    /// both only when missing. Repeated calls within one test therefore reuse them instead of
    /// hitting uniqueness rules. anpassen runs last, so a test can override any field, including
    /// with invalid values.
    /// </summary>
    private Konfiguration Grundstock(Action<Konfiguration>? anpassen = null)
    {
        var p = _speicher.AllePartner().FirstOrDefault() ?? _speicher.SpeicherePartner(new Partner { Firmenname = "Muster", Gln = Gln1 });
        if (_speicher.LadeKonverter("INVOIC") == null)
            _speicher.SpeichereKonverter(new Konverter { Name = "INVOIC", Definition = "::GLOBAL-CONF" });
        var k = new Konfiguration
        {
            PartnerId = p.Id, KonverterName = "INVOIC", Richtung = Richtung.Outbound,
            Eingabedatei = Path.Combine("ein", "*.edi"), Ausgabedatei = Path.Combine("aus", "R{RECHNUNG}-{DATUM}.xml"),
        };
        anpassen?.Invoke(k);
        return k;
    }

    [Fact]
    public void Partner_mit_Pruefziffer_gespeichert_und_eindeutig()
    {
        var p = _speicher.SpeicherePartner(new Partner { Firmenname = "Muster", Gln = Gln1 });
        Assert.Equal(Gln1, _speicher.LadePartner(p.Id).Gln);
        // Same number as Gln1 except the last digit; the check digit rejects it.
        Assert.Throws<InvalidOperationException>(() => _speicher.SpeicherePartner(new Partner { Firmenname = "X", Gln = "4012345000008" }));
        // A duplicate GLN passes validation but hits the UNIQUE constraint, and the store rethrows
        // the SqliteException as the inner exception of an InvalidOperationException.
        var doppelt = Assert.Throws<InvalidOperationException>(() => _speicher.SpeicherePartner(new Partner { Firmenname = "Y", Gln = Gln1 }));
        Assert.IsType<SqliteException>(doppelt.InnerException);
        p.Firmenname = "Neu";
        // Saving an object that already has an Id updates it, so a single partner remains.
        _speicher.SpeicherePartner(p);
        Assert.Equal("Neu", Assert.Single(_speicher.AllePartner()).Firmenname);
    }

    [Fact]
    public void Konverter_Verzeichnis_Umbenennen_Haltepunkte_Loeschen()
    {
        // Verzeichnis is trimmed and upper-cased, " 01b " becoming "01B", and a name lookup
        // ignores case.
        var k = _speicher.SpeichereKonverter(new Konverter { Name = "Orders", Definition = "D", Verzeichnis = " 01b " });
        Assert.Equal("01B", _speicher.LadeKonverter("ORDERS")!.Verzeichnis);
        // "D01B" is refused as Verzeichnis, and "orders" clashes with "Orders" because name
        // uniqueness ignores case.
        Assert.Throws<InvalidOperationException>(() => _speicher.SpeichereKonverter(new Konverter { Name = "B", Verzeichnis = "D01B" }));
        Assert.Throws<InvalidOperationException>(() => _speicher.SpeichereKonverter(new Konverter { Name = "orders" }));
        // Haltepunkte are saved by converter Id apart from the definition and read back verbatim.
        _speicher.SpeichereHaltepunkte(k.Id, "3,7");
        Assert.Equal("3,7", _speicher.LadeKonverter("Orders")!.Haltepunkte);

        var konf = _speicher.SpeichereKonfiguration(Grundstock(c => c.KonverterName = "Orders"));
        _speicher.SpeichereRegressionstest(new Regressionstest { KonverterName = "Orders", Name = "T1" });
        k.Name = "Bestellung";
        // Renaming the saved converter (same Id) carries the new name into the configuration and
        // the regression test that refer to it.
        _speicher.SpeichereKonverter(k);
        Assert.Equal("Bestellung", _speicher.LadeKonfiguration(konf.Id)!.KonverterName);
        Assert.Equal("Bestellung", Assert.Single(_speicher.Regressionstests()).KonverterName);

        // Deletion is blocked while a configuration uses the converter. Its regression tests do
        // not block it and vanish with it, and the name match ignores case.
        Assert.Throws<InvalidOperationException>(() => _speicher.LoescheKonverter("Bestellung"));
        _speicher.LoescheKonfiguration(konf.Id);
        _speicher.LoescheKonverter("bestellung");
        Assert.Null(_speicher.LadeKonverter("Bestellung"));
        Assert.Empty(_speicher.Regressionstests());
    }

    [Fact]
    public void Konfiguration_speichert_Aufzaehlungen_unter_ihrem_Namen()
    {
        var k = _speicher.SpeichereKonfiguration(Grundstock(c =>
        {
            c.EingabeZeichensatz = Dateizeichensatz.Utf8;
            c.Ausgabeart = Ausgabeart.ZugferdPdf;
            c.Benachrichtigung = Benachrichtigungsart.Fehler;
            // Comma-separated recipients are stored separated by "; ", and AbsenderGln is trimmed.
            c.Empfaenger = "a@muster.de, b@muster.de";
            c.AbsenderGln = " " + Gln2 + " ";
        }));
        // Enums are stored by name, not number; the untouched AusgabeZeichensatz defaults to
        // Latin1.
        Assert.Equal("Outbound|Utf8|Latin1|Fehler|ZugferdPdf",
            Roh("SELECT Richtung || '|' || EingabeZeichensatz || '|' || AusgabeZeichensatz || '|' || Benachrichtigung || '|' || Ausgabeart FROM Konfiguration"));
        var geladen = _speicher.LadeKonfiguration(k.Id)!;
        Assert.Equal((Richtung.Outbound, Dateizeichensatz.Utf8, Ausgabeart.ZugferdPdf, Benachrichtigungsart.Fehler),
            (geladen.Richtung, geladen.EingabeZeichensatz, geladen.Ausgabeart, geladen.Benachrichtigung));
        Assert.Equal("a@muster.de; b@muster.de", geladen.Empfaenger);
        Assert.Equal(Gln2, geladen.AbsenderGln);
        // An unknown Id yields null rather than an exception.
        Assert.Null(_speicher.LadeKonfiguration(k.Id + 1));
    }

    [Fact]
    public void Konfiguration_Pruefungen()
    {
        // Expects the save to throw and, if teil is given, that the message quotes the offending
        // value.
        void Falsch(Action<Konfiguration> a, string? teil = null)
        {
            var ex = Assert.Throws<InvalidOperationException>(() => _speicher.SpeichereKonfiguration(Grundstock(a)));
            if (teil != null) Assert.Contains(teil, ex.Message);
        }
        // A wildcard is rejected in the folder part of the input path.
        Falsch(k => k.Eingabedatei = Path.Combine("ein*", "x.edi"));
        Falsch(k => k.Ausgabedatei = "aus-{NUMMER}-{ZEIT}.txt", "{NUMMER}");
        Falsch(k => k.Ausgabedatei = " ");
        // ArchivTage allows at most 3650 (see the accepted save below), and LogTage may not be
        // negative.
        Falsch(k => k.ArchivTage = 3651);
        Falsch(k => k.LogTage = -1);
        Falsch(k => k.AbsenderGln = "4012345000008", "4012345000008");
        Falsch(k => k.Empfaenger = "a@muster.de; kaputt", "kaputt");
        Falsch(k => k.Benachrichtigung = Benachrichtigungsart.Immer);
        Falsch(k => k.KonverterName = "Unbekannt", "Unbekannt");
        Falsch(k => k.PartnerId = 99);
        // None of the refused saves left a row behind.
        Assert.Empty(_speicher.AlleKonfigurationen());
        // "###" and a lower-case "{datum}" placeholder are accepted, and 3650 archive days is the
        // accepted upper bound.
        _speicher.SpeichereKonfiguration(Grundstock(k => { k.Ausgabedatei = "aus###_{datum}_{ZEIT}.txt"; k.ArchivTage = 3650; }));
        Assert.Single(_speicher.AlleKonfigurationen());
    }

    [Fact]
    public void Zaehler_zaehlt_hoch_und_ueberlebt_Speichern()
    {
        var k = _speicher.SpeichereKonfiguration(Grundstock(c => c.Zaehler = 4));
        // A saved Zaehler of 4 makes the next values 5 and 6.
        Assert.Equal(5, _speicher.NaechsterZaehler(k.Id));
        Assert.Equal(6, _speicher.NaechsterZaehler(k.Id));
        k.Zaehler = 0;
        // Saving the configuration with Zaehler 0 does not reset the stored counter; only
        // SetzeZaehler does, and then the next value is 1.
        _speicher.SpeichereKonfiguration(k);
        Assert.Equal(7, _speicher.NaechsterZaehler(k.Id));
        _speicher.SetzeZaehler(k.Id, 0);
        Assert.Equal(1, _speicher.NaechsterZaehler(k.Id));
        // A negative counter and unknown configuration Ids are refused.
        Assert.Throws<InvalidOperationException>(() => _speicher.SetzeZaehler(k.Id, -1));
        Assert.Throws<InvalidOperationException>(() => _speicher.NaechsterZaehler(k.Id + 1));
        Assert.Throws<InvalidOperationException>(() => _speicher.SetzeZaehler(k.Id + 1, 3));
    }

    [Fact]
    public void Regressionstests_je_Konverter()
    {
        _speicher.SpeichereKonverter(new Konverter { Name = "A" });
        _speicher.SpeichereKonverter(new Konverter { Name = "B" });
        // Carries milliseconds, so the round trip must keep them.
        var stichtag = new DateTime(2025, 3, 1, 12, 30, 0, 250);
        // The name is trimmed to "T1"; saving t again updates it.
        var t = _speicher.SpeichereRegressionstest(new Regressionstest { KonverterName = "B", Name = " T1 ", Eingabe = "e", Erwartet = "x", Stichtag = stichtag });
        _speicher.SpeichereRegressionstest(new Regressionstest { KonverterName = "A", Name = "T2" });
        t.Erwartet = "y";
        _speicher.SpeichereRegressionstest(t);
        // Filtering by converter name ignores case.
        var b = Assert.Single(_speicher.Regressionstests("b"));
        Assert.Equal(("T1", "y", stichtag), (b.Name, b.Erwartet, b.Stichtag));
        // The unfiltered list is ordered by converter name, although B was saved first.
        Assert.Equal(["A", "B"], _speicher.Regressionstests().Select(r => r.KonverterName));
        // An unknown converter and an Id that does not exist are both refused; the latter is not
        // silently inserted.
        Assert.Throws<InvalidOperationException>(() => _speicher.SpeichereRegressionstest(new Regressionstest { KonverterName = "C", Name = "T" }));
        Assert.Throws<InvalidOperationException>(() => _speicher.SpeichereRegressionstest(new Regressionstest { Id = 99, KonverterName = "A", Name = "T" }));
        _speicher.LoescheRegressionstest(t.Id);
        Assert.Empty(_speicher.Regressionstests("B"));
    }

    [Fact]
    public void Laeufe_und_Loeschungen()
    {
        var beginn = new DateTime(2025, 1, 10, 8, 0, 0, 5);
        for (int i = 0; i < 3; i++)
            _speicher.SchreibeLauf(new Laufprotokoll { KonfigurationId = i % 2, Beginn = beginn.AddDays(i), Dauer = TimeSpan.FromMilliseconds(1234), Herkunft = "Editor", Rueckgabewert = 11, Meldung = "m" + i });
        // Runs come newest first, and anzahl caps the count.
        Assert.Equal(["m2", "m1"], _speicher.Laeufe(anzahl: 2).Select(l => l.Meldung));
        var lauf = Assert.Single(_speicher.Laeufe(1));
        // Only run 1 belongs to configuration 1; Beginn keeps its 5 ms and Dauer comes back as
        // 1234 ms.
        Assert.Equal((beginn.AddDays(1), 1234d, 11), (lauf.Beginn, lauf.Dauer.TotalMilliseconds, lauf.Rueckgabewert));
        // Runs 0 and 1 start before the cutoff and are removed, giving a count of 2; run 2 starts
        // exactly at the cutoff and stays.
        Assert.Equal(2, _speicher.LoescheLaeufeVor(beginn.AddDays(2)));
        Assert.Equal("m2", Assert.Single(_speicher.Laeufe()).Meldung);

        _speicher.SchreibeLoeschung(new Loescheintrag { Zeit = beginn, KonfigurationId = 7, Aktion = Loescheintrag.Geloescht, Pfad = "/x" });
        var e = Assert.Single(_speicher.Loeschungen(7));
        // Benutzer was not set and comes back as AktuellerBenutzer; the list is filtered by
        // configuration Id.
        Assert.Equal((beginn, Loescheintrag.AktuellerBenutzer), (e.Zeit, e.Benutzer));
        Assert.Empty(_speicher.Loeschungen(8));
    }

    [Fact]
    public void Freigabe_ausserhalb_wird_protokolliert()
    {
        var k = _speicher.SpeichereKonfiguration(Grundstock(c => c.ArchivLoeschenAusserhalb = true));
        _speicher.SpeichereKonfiguration(k);
        k.ArchivLoeschenAusserhalb = false;
        _speicher.SpeichereKonfiguration(k);
        // Granting logs FreigabeErteilt, saving again unchanged logs nothing, and revoking logs
        // FreigabeEntzogen; the newest entry comes first.
        Assert.Equal([Loescheintrag.FreigabeEntzogen, Loescheintrag.FreigabeErteilt], _speicher.Loeschungen(k.Id).Select(l => l.Aktion));
    }

    [Fact]
    public void Globale_Konfiguration()
    {
        var v = _speicher.LadeGlobaleKonfiguration();
        // Defaults before anything is saved: 90 log days, port 587, encryption on, SMTP.
        Assert.Equal((90, 587, true, Versandart.Smtp), (v.ProtokollTage, v.SmtpPort, v.SmtpVerschluesselung, v.Versandart));
        var g = new GlobaleKonfiguration
        {
            ProtokollTage = 30, Sprache = "en", SmtpServer = " smtp.muster.de ", SmtpPort = 25, SmtpVerschluesselung = false,
            SmtpKennwort = "geheim", Absenderadresse = "edi@muster.de", Versandart = Versandart.Graph,
            GraphTenantId = "muster.onmicrosoft.com", GraphClientId = "6f1c2a1e-0000-4000-8000-000000000001", GraphClientSecret = "s",
        };
        _speicher.SpeichereGlobaleKonfiguration(g);
        var l = _speicher.LadeGlobaleKonfiguration();
        // SmtpServer comes back trimmed, and the password and client secret round-trip.
        Assert.Equal((30, "en", "smtp.muster.de", 25, false, "geheim", Versandart.Graph, "s"),
            (l.ProtokollTage, l.Sprache, l.SmtpServer, l.SmtpPort, l.SmtpVerschluesselung, l.SmtpKennwort, l.Versandart, l.GraphClientSecret));
        // Global settings sit as key and value rows in Einstellung, with the enum stored by name.
        Assert.Equal("Graph", Roh("SELECT Wert FROM Einstellung WHERE Schluessel = 'Versandart'"));

        // Each lambda breaks one rule. The first case reuses the valid g; afterwards g is replaced
        // so one case's bad value does not carry into the next.
        foreach (Action<GlobaleKonfiguration> falsch in new Action<GlobaleKonfiguration>[]
        {
            x => x.SmtpPort = 0, x => x.ProtokollTage = 3651, x => x.Sprache = "fr", x => x.Absenderadresse = "kein",
            x => x.GraphClientId = "abc", x => x.GraphTenantId = "-x", x => x.Versandart = (Versandart)7,
        })
        {
            falsch(g);
            Assert.Throws<InvalidOperationException>(() => _speicher.SpeichereGlobaleKonfiguration(g));
            g = new GlobaleKonfiguration { ProtokollTage = 1 };
        }
        // The refused saves left the stored 30 log days in place.
        Assert.Equal(30, _speicher.LadeGlobaleKonfiguration().ProtokollTage);
    }
}
