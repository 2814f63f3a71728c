/*
 * Imports a sample configuration database into an existing store with Beispiele.Uebernimm and
 * checks that only missing partners, converters and configurations are added, with partners
 * matched by GLN and converters by name regardless of case. A second import into the same store
 * adds nothing.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Tests.Repository;

public class BeispieleTests : Tempordner
{
    [Fact]
    public void Uebernimm_nur_was_im_Ziel_fehlt()
    {
        var quelle = new SqliteKonfigurationsSpeicher(Pfad("Beispiele.db"));
        var fremd = quelle.SpeicherePartner(new Partner { Firmenname = "Fremd", Gln = "4000001000005" });
        var gleich = quelle.SpeicherePartner(new Partner { Firmenname = "Muster", Gln = "4012345000009" });
        quelle.SpeichereKonverter(new Konverter { Name = "INVOIC", Definition = "neu", Verzeichnis = "01B" });
        quelle.SpeichereKonverter(new Konverter { Name = "Orders", Definition = "beispiel" });
        quelle.SpeichereKonfiguration(new Konfiguration { PartnerId = gleich.Id, KonverterName = "INVOIC", Eingabedatei = "ein/*.edi", Ausgabedatei = "aus/#.xml", Zaehler = 9 });
        quelle.SpeichereKonfiguration(new Konfiguration { PartnerId = fremd.Id, KonverterName = "Orders", Eingabedatei = "ein/o.csv", Ausgabedatei = "aus/o.edi" });

        var ziel = new SqliteKonfigurationsSpeicher(Pfad("Ziel.db"));
        ziel.SpeicherePartner(new Partner { Firmenname = "Platzhalter", Gln = "4000002000004" });
        var vorhanden = ziel.SpeicherePartner(new Partner { Firmenname = "Muster GmbH", Gln = "4012345000009" });
        ziel.SpeichereKonverter(new Konverter { Name = "orders", Definition = "eigen" });

        var ergebnis = Beispiele.Uebernimm(Pfad("Beispiele.db"), ziel);

        // The partner with a GLN already in the target counts as present despite its different
        // company name, so only the partner with an unknown GLN is added.
        Assert.Equal("Fremd (4000001000005)", Assert.Single(ergebnis.Partner));
        Assert.Equal(["INVOIC"], ergebnis.Konverter);
        Assert.Equal(2, ergebnis.Konfigurationen.Count);
        Assert.Single(ergebnis.Vorhanden);
        // "Orders" matches the target's "orders", so the target keeps its own definition, and
        // LadeKonverter finds it under either spelling.
        Assert.Equal("eigen", ziel.LadeKonverter("Orders")!.Definition);
        Assert.Equal("01B", ziel.LadeKonverter("INVOIC")!.Verzeichnis);
        var invoic = ziel.AlleKonfigurationen().Single(k => k.KonverterName == "INVOIC");
        // The imported configuration points to the target's existing partner id, not to the source
        // id, and its counter starts over at 0 instead of keeping 9.
        Assert.Equal((vorhanden.Id, 0), (invoic.PartnerId, invoic.Zaehler));
        Assert.Equal("Muster GmbH", ziel.LadePartner(invoic.PartnerId).Firmenname);

        // Running the import again finds everything present, configurations included.
        Assert.True(Beispiele.Uebernimm(Pfad("Beispiele.db"), ziel).Nichts);
        Assert.Equal(Pfad(Path.Combine("Beispiele", "Beispiele.db")), Beispiele.Pfad(Ordner));
        Assert.Throws<FileNotFoundException>(() => Beispiele.Uebernimm(Pfad("fehlt.db"), ziel));
    }
}
