using System;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Runtime;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>Eine Zeile des Archivfensters: die Sicherung und ihr letzter Lauf.</summary>
/// <remarks>
/// Datei ist ein Feld, keine Eigenschaft: das Raster bildet seine Spalten aus den Eigenschaften.
/// </remarks>
public sealed class ArchivZeile(ArchivEintrag datei, Laufprotokoll? lauf)
{
    public readonly ArchivEintrag Datei = datei;

    private readonly Laufeintrag? _lauf = lauf is null ? null : new Laufeintrag(lauf);

    public string Name => Datei.Name;

    public DateTime Archiviert => Datei.Archiviert;

    public long Groesse => Datei.Groesse;

    /// <summary>Zeit und Ergebnis des letzten Laufs; leer, wenn keiner verzeichnet ist.</summary>
    public string Lauf => _lauf is null ? "" : $"{_lauf.Zeit:g}  ·  {_lauf.Ergebnis}";

    public string Saetze => _lauf?.Saetze ?? "";
}
