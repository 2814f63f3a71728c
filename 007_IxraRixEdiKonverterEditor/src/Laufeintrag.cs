using System;
using System.IO;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>Eine Zeile des Protokolls: <see cref="Laufprotokoll"/> plus Anzeigedaten.</summary>
public sealed record Laufeintrag(Laufprotokoll Lauf)
{
    /// <summary>Zeitpunkt (Beginn des Laufs).</summary>
    public DateTime Zeit => Lauf.Beginn;

    /// <summary>Zu Grunde liegende Konfiguration.</summary>
    public int KonfigId => Lauf.KonfigurationId;

    /// <summary>Partner-Kürzel.</summary>
    public string Partner => Lauf.Partner;

    /// <summary>Konverter-Kürzel.</summary>
    public string Konverter => Lauf.Konverter;

    /// <summary>Wodurch der Lauf entstanden ist.</summary>
    public string Herkunft => Rueckgabewerte.HerkunftText(Lauf.Herkunft);

    /// <summary>Rückmeldung als Wert.</summary>
    public Rueckgabewert Wert => (Rueckgabewert)Lauf.Rueckgabewert;

    /// <summary>Originaltext der Rückmeldung.</summary>
    public string Meldung => Lauf.Meldung;

    /// <summary>Wahr, wenn der Lauf erfolgreich war.</summary>
    public bool Erfolgreich => Wert is Rueckgabewert.Erfolgreich or Rueckgabewert.ErfolgreichMitWarnungen;

    /// <summary>Rückmeldung als Kurzform: Zahl – Text.</summary>
    public string Ergebnis => $"{(int)Wert} – {Rueckgabewerte.Text(Wert)}";

    /// <summary>Anzahl Quell-/Zielsätze; leer, wenn nicht ermittelt.</summary>
    public string Saetze => Lauf.Quellsaetze != 0 || Lauf.Zielsaetze != 0
        ? $"{Lauf.Quellsaetze} → {Lauf.Zielsaetze}" : "";

    /// <summary>Tatsächlich erzeugte Datei.</summary>
    public string Ausgabedatei => Lauf.Ausgabedatei;

    /// <summary>Dateiname der archivierten Eingabe.</summary>
    public string ArchivName => Path.GetFileName(Lauf.Archivdatei);

    /// <summary>Laufzeit.</summary>
    public string Dauer => Lauf.Dauer.TotalSeconds < 1
        ? $"{Lauf.Dauer.TotalMilliseconds:0} ms"
        : $"{Lauf.Dauer.TotalSeconds:0.0} s";

    /// <summary>Erste Zeile der Rückmeldung.</summary>
    public string Kurz => Meldung.Split('\n')[0].Trim();
}
