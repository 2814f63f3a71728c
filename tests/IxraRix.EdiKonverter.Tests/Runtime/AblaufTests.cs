using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Tests.Runtime;

public class AblaufTests
{
    [Fact]
    public void Probelauf_zeichnet_den_Ablauf_auf_und_haelt_an_Zeilen_und_Feldern()
    {
        var (ergebnis, ablauf) = Probelauf.FuehreMitAblauf(RunnerTests.Definition, "A01;Apfel\nB02;Birne\n");

        Assert.True(ergebnis.Erfolgreich);
        // Je Satz: der Satz selbst, zwei Zuweisungen (Zeilen 12, 13) und WRITE (Zeile 14).
        Assert.Equal(["A01;Apfel", "B02;Birne"], ablauf!.Quellsaetze);
        Assert.Equal([0, 12, 13, 14, 0, 12, 13, 14], ablauf.Schritte.Select(s => s.Zeile));
        Assert.Equal("B02;Birne", ablauf.Quellsatz(ablauf.Schritte[6]));
        Assert.Empty(ablauf.Ausgabe(2));
        Assert.Equal(["A01Apfel     ", "B02Birne     "], ablauf.Ausgabe(7));
        Assert.Equal("Apfel", ablauf.Zustand(2).Single(f => f.Key == "NAME").Value);

        var feld = new Haltepunkte();
        feld.Felder.Add("name");
        // NAME ändern die Zuweisung und das WRITE, das die Felder zurücksetzt.
        Assert.Equal((2, 3, 7), (ablauf.NaechsterHalt(-1, feld, true), ablauf.NaechsterHalt(2, feld, true), ablauf.NaechsterHalt(8, feld, false)));

        // Die Bedingung gilt mit den Werten vor der Zeile: erst beim zweiten Satz ist ART = "B02".
        var zeile = new Haltepunkte();
        zeile.Zeilen[14] = Haltebedingung.Lies("ART = \"B02\"", out _);
        Assert.Equal((7, -1), (ablauf.NaechsterHalt(-1, zeile, true), ablauf.NaechsterHalt(7, zeile, true)));
    }
}
