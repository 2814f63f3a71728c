/*
 * Tests license checking of a pipe-separated record (product, machine, expiry, optional module
 * list) followed by a Base64 RSA SHA-256 PKCS#1 signature as the last field. Tests sign with their
 * own key pair and pass its public key and a fixed Heute into the internal overloads, so expiry
 * results never depend on the clock. The public overloads use the product key and therefore reject
 * these licenses. The older four-field Base64 form and Einspielen, which copies a file only when
 * it checks out, are covered too.
 */
using System.Security.Cryptography;
using System.Text;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Tests.Repository;

/// <summary>
/// Die Lizenzen hier signiert ein eigenes Schlüsselpaar des Tests; geprüft wird über die internen
/// Überladungen mit seinem öffentlichen Schlüssel.
/// </summary>
public class LizenzTests : Tempordner
{
    /// <summary>
    /// Created once for the class; only its PEM public key is handed to Lizenz.
    /// </summary>
    private static readonly RSA Schluessel = RSA.Create(2048);
    private static readonly string Oeffentlich = Schluessel.ExportSubjectPublicKeyInfoPem();
    private static readonly DateTime Heute = new(2026, 5, 4);

    /// <summary>
    /// The signature covers the UTF-8 bytes of everything before the final "|".
    /// </summary>
    private static string Signiert(string daten) => daten + "|" + Convert.ToBase64String(
        Schluessel.SignData(Encoding.UTF8.GetBytes(daten), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

    /// <summary>
    /// The machine is passed in lower case while most licenses name it in upper case, so the
    /// machine comparison ignores case.
    /// </summary>
    private static Lizenzstatus Pruefe(string text, DateTime? heute = null) =>
        Lizenz.PruefeText(text, "rechner1", heute ?? Heute, Oeffentlich);

    [Fact]
    public void Gueltige_Lizenz_mit_Modulen()
    {
        // UNBEKANNT is dropped from Module. ZUGFERD stays in Module but expired the day before
        // Heute, so Umfasst is false and Fehlt names it. JSONXML is absent altogether. Fehlt
        // returns "" only for a covered module.
        var s = Pruefe(Signiert("IxraRix.EdiKonverter|RECHNER1|2026-12-31|EDIFACT:2026-12-31,ZUGFERD:2026-05-03,UNBEKANNT:2030-01-01"));
        Assert.True(s.Gueltig, s.Grund);
        Assert.Equal((new DateTime(2026, 12, 31), Heute), (s.GueltigBis, s.Stichtag));
        Assert.Equal([Lizenzmodul.Edifact, Lizenzmodul.Zugferd], s.Module.Keys.Order());
        Assert.Equal("", s.Fehlt(Lizenzmodul.Edifact));
        Assert.Contains("JSON/XML", s.Fehlt(Lizenzmodul.JsonXml));
        Assert.Contains("ZUGFeRD", s.Fehlt(Lizenzmodul.Zugferd));
        Assert.False(s.Umfasst(Lizenzmodul.Zugferd));
        Assert.Contains("RECHNER1", s.ToString());
        // A license expiring on Heute itself still counts, so expiry is inclusive. An empty module
        // field is accepted, but a module entry without a date invalidates the whole license.
        Assert.True(Pruefe(Signiert("IxraRix.EdiKonverter|rechner1|2026-05-04|")).Gueltig);
        Assert.False(Pruefe(Signiert("IxraRix.EdiKonverter|rechner1|2026-05-04|EDIFACT")).Gueltig);
    }

    [Fact]
    public void Abgelehnt_mit_Grund_fuer_jedes_Modul()
    {
        // The signature is genuine but the machine differs: the reason names the licensed machine,
        // Fehlt repeats that reason for any module, and Module stays empty.
        var text = Signiert("IxraRix.EdiKonverter|ANDERER|2026-12-31|EDIFACT:2026-12-31");
        var s = Pruefe(text);
        Assert.False(s.Gueltig);
        Assert.Contains("ANDERER", s.Grund);
        Assert.Equal(s.Grund, s.Fehlt(Lizenzmodul.Edifact));
        Assert.Empty(s.Module);

        var abgelaufen = Signiert("IxraRix.EdiKonverter|rechner1|2026-05-03|EDIFACT:2027-01-01");
        Assert.False(Pruefe(abgelaufen).Gueltig);
        // The same license passes once Stichtag equals its expiry day.
        Assert.True(Pruefe(abgelaufen, new DateTime(2026, 5, 3)).Gueltig);

        // Editing the machine after signing breaks the signature, yet Maschine is still read from
        // the text, so even a rejected status shows it.
        var gefaelscht = Pruefe(text.Replace("ANDERER", "RECHNER1"));
        Assert.False(gefaelscht.Gueltig);
        Assert.Equal("RECHNER1", gefaelscht.Maschine);
        // Also rejected: a damaged signature tail, a product name in different case, a text with
        // no signature, and six unrelated fields.
        Assert.False(Pruefe(Signiert("IxraRix.EdiKonverter|rechner1|2026-12-31|EDIFACT:2026-12-31")[..^8] + "AAAAAAA=").Gueltig);
        Assert.False(Pruefe(Signiert("ixrarix.edikonverter|rechner1|2026-12-31|")).Gueltig);
        Assert.False(Pruefe("IxraRix.EdiKonverter|rechner1|2026-12-31").Gueltig);
        Assert.False(Pruefe("a|b|c|d|e|f").Gueltig);
    }

    [Fact]
    public void Alte_Form_mit_vier_Feldern_und_Base64()
    {
        // Old form: the whole signed text is Base64-encoded, has only four fields with no module
        // list, and a trailing CRLF is tolerated.
        var s = Pruefe(Convert.ToBase64String(Encoding.UTF8.GetBytes(Signiert("IxraRix.EdiKonverter|rechner1|2026-12-31"))) + "\r\n");
        Assert.True(s.Gueltig, s.Grund);
        // The old form grants Edifact and JsonXml but not Zugferd.
        Assert.Equal("", s.Fehlt(Lizenzmodul.Edifact) + s.Fehlt(Lizenzmodul.JsonXml));
        Assert.NotEqual("", s.Fehlt(Lizenzmodul.Zugferd));
    }

    [Fact]
    public void Eigener_Schluessel_gilt_nicht_fuer_das_Produkt()
    {
        // Without a key argument the product's public key applies, so a test-signed license fails
        // even for this machine and a far expiry.
        var text = Signiert($"IxraRix.EdiKonverter|{Environment.MachineName}|2999-12-31|EDIFACT:2999-12-31");
        Assert.False(Lizenz.PruefeText(text).Gueltig);
        // A missing file gives an invalid status instead of an exception.
        Assert.False(Lizenz.Pruefe(Pfad("fehlt.dat")).Gueltig);
    }

    [Fact]
    public void Einspielen_kopiert_nur_gueltige_Datei()
    {
        // The Lizenz subfolder does not exist yet; only a successful Einspielen creates it along
        // with the file.
        var ziel = Pfad(Path.Combine("Lizenz", Lizenz.Dateiname));
        File.WriteAllText(Pfad("falsch.dat"), Signiert("IxraRix.EdiKonverter|anderer|2026-12-31|"));
        // A valid signature for another machine is refused, and nothing is copied.
        Assert.False(Lizenz.Einspielen(Pfad("falsch.dat"), ziel, "rechner1", Heute, Oeffentlich).Gueltig);
        Assert.False(File.Exists(ziel));

        File.WriteAllText(Pfad("gut.dat"), Signiert("IxraRix.EdiKonverter|rechner1|2026-12-31|JSONXML:2026-12-31"));
        Assert.True(Lizenz.Einspielen(Pfad("gut.dat"), ziel, "rechner1", Heute, Oeffentlich).Gueltig);
        // The accepted file is copied with identical content.
        Assert.Equal(File.ReadAllText(Pfad("gut.dat")), File.ReadAllText(ziel));
        Assert.True(Lizenz.Pruefe(ziel, "RECHNER1", Heute, Oeffentlich).Umfasst(Lizenzmodul.JsonXml));
    }
}
