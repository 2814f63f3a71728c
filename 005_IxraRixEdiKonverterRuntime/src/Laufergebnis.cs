namespace IxraRix.EdiKonverter.Runtime;

/// <summary>Das Ergebnis eines Prüfungslaufes: ein Rückgabewert und eine Meldung.</summary>
public record Laufergebnis(Rueckgabewert Wert, string Meldung)
{
    /// <summary>
    /// A run that finished with warnings still counts as successful.
    /// </summary>
    public bool Erfolgreich => Wert is Rueckgabewert.Erfolgreich or Rueckgabewert.ErfolgreichMitWarnungen;
}
