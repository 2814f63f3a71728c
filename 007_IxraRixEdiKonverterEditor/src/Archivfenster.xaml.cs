/*
 * Shows the archived input files of one configuration and lets the user preview them, restore one
 * to the input location, open a restored copy in Notepad, hand one to the converter page as a test
 * file, or show it in Explorer. The constructor loads the configuration (combined with the base
 * folder) and the converter definition once, fills the header lines and calls Lade. Lade rebuilds
 * the list from the archive folder and the stored runs, then selects the first entry. Restoring
 * and editing both get the target path from Archiv.Zielname, using the archived path and the
 * configured input file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Runtime;
using IxraRix.EdiKonverter.Editor.Seiten;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Die archivierten Eingabedateien einer Konfiguration: ansehen, wiederherstellen oder
/// als Testdatei an den Konverter geben.
/// </summary>
public partial class ArchivFenster
{
    private readonly Konfiguration _konfig;
    private readonly string? _definition;

    public ArchivFenster(int konfigurationsId)
    {
        InitializeComponent();

        // A missing configuration throws here, so the window cannot exist without one; the message
        // names the requested id.
        _konfig = App.Speicher.LadeKonfiguration(konfigurationsId)
            ?.MitBasis(App.Basisordner)
            ?? throw new InvalidOperationException(string.Format(Texte.Archiv_KonfigurationFehlt, konfigurationsId));

        // This is null when no converter of that name is stored, and ZeigeVorschau then shows the
        // raw file text.
        _definition = App.Speicher.LadeKonverter(_konfig.KonverterName)?.Definition;

        var partner = App.Speicher.LadePartner(_konfig.PartnerId);
        // Archiving switched off gives the "off" text. Otherwise a positive day count is shown,
        // e.g. ArchivTage 30 yields the kept-for text with 30. Zero or less reads as unlimited.
        string aufbewahrung = !_konfig.Archivieren ? Texte.Archiv_Ausgeschaltet
            : _konfig.ArchivTage > 0 ? string.Format(Texte.Archiv_Aufbewahrt, _konfig.ArchivTage) : Texte.Archiv_Unbegrenzt;

        Kopf.Text = string.Format(Texte.Archiv_Kopf, _konfig.Id);
        Unterzeile.Text = string.Format(Texte.Archiv_Unterzeile, partner?.Firmenname, _konfig.KonverterName, _konfig.Eingabedatei);
        Ordnerzeile.Text = $"{Archiv.Ordner(_konfig.Eingabedatei, _konfig.Archivordner)}   ·   {aufbewahrung}";

        Lade();
    }

    /// <summary>
    /// This is null when nothing is selected, and every button handler returns early in that case.
    /// </summary>
    private ArchivZeile? Gewaehlt => Liste.SelectedItem as ArchivZeile;

    // ── Liste ──────────────────────────────────────────────────────────────────

    /// <summary>Die Archivdateien mit ihrem jeweils letzten Lauf auflisten.</summary>
    private void Lade()
    {
        // Protokoll je Archivdatei, neueste zuerst: so steht bei Reimport und Testlauf nicht
        // ein paarmal dieselbe Zeile, sondern einmal der letzte Stand dazu.
        Dictionary<string, Laufprotokoll> laeufe = App.Speicher
            .Laeufe(_konfig.Id, 5000)
            .Where(l => l.Archivdatei.Length > 0)
            .GroupBy(l => l.Archivdatei, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

        // Each archived file is matched to its latest run by looking up its path
        // case-insensitively; a file with no recorded run gets null.
        List<ArchivZeile> eintraege = Archiv.Dateien(_konfig.Eingabedatei, _konfig.Archivordner)
            .Select(d => new ArchivZeile(d, laeufe.GetValueOrDefault(d.Pfad)))
            .ToList();

        Liste.ItemsSource = eintraege;
        // The empty-list placeholder is shown only when no archived file was found.
        Leer.Visibility = eintraege.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        if (eintraege.Count > 0)
        {
            // Selecting the first entry follows every reload, including after the Reload button.
            Liste.SelectedIndex = 0;
        }
        else
        {
            // With no entries, the file name and preview are cleared directly, because nothing is
            // left to select.
            ZeigeVorschau(null);
        }
        AktualisiereKnoepfe();
    }

    private void Liste_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        ZeigeVorschau(Gewaehlt);
        AktualisiereKnoepfe();
    }

    /// <summary>
    /// Was aus der Datei wird: derselbe Zerlegeweg wie im Probelauf. Ohne Konverterdefinition
    /// steht der rohe Text da.
    /// </summary>
    private void ZeigeVorschau(ArchivZeile? zeile)
    {
        Dateiname.Text = zeile?.Datei.Name ?? "";
        if (zeile is null)
        {
            Vorschau.Text = "";
            return;
        }
        try
        {
            // The character set is detected automatically, as with any other input file.
            string text = Dateizeichen.Lies(zeile.Datei.Pfad, Dateizeichensatz.Automatisch);
            // With a definition, the text is split into at most 5000 sample records by the
            // trial-run logic, and these are shown one per line.
            Vorschau.Text = _definition is null
                ? text
                : string.Join("\n", Probelauf.Beispielsaetze(_definition, text, 5000).Saetze);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // Unreadable files show a message in the preview instead of failing; only I/O and
            // access errors are caught.
            Vorschau.Text = string.Format(Texte.Archiv_NichtLesbar, e.Message);
        }
    }

    private void AktualisiereKnoepfe()
    {
        // Restoring and using the file as a test file need only a selection. Editing additionally
        // depends on the restored file existing.
        WiederherstellenKnopf.IsEnabled = Gewaehlt is not null;
        TestdateiKnopf.IsEnabled = Gewaehlt is not null;
        // Bearbeiten geht nur, wenn die Datei am Zielort schon liegt.
        BearbeitenKnopf.IsEnabled = Gewaehlt is { } z
            && File.Exists(Runtime.Archiv.Zielname(z.Datei.Pfad, _konfig.Eingabedatei));
    }

    // ── Knöpfe ─────────────────────────────────────────────────────────────────

    private void Wiederherstellen_Click(object sender, RoutedEventArgs e)
    {
        if (Gewaehlt is not { } zeile)
        {
            return;
        }

        // The restore target is derived from the archived file's path and the configured input
        // file.
        string ziel = Archiv.Zielname(zeile.Datei.Pfad, _konfig.Eingabedatei);
        bool ersetzen = false;
        // An existing target is replaced only after the user answers Yes; any other answer leaves
        // both files untouched.
        if (File.Exists(ziel))
        {
            var r = MessageBox.Show(this, string.Format(Texte.Archiv_Ueberschreiben, ziel),
                Texte.Archiv_Wiederherstellen, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (r != MessageBoxResult.Yes)
            {
                return;
            }
            ersetzen = true;
        }

        try
        {
            // On an I/O or access error the status line reports it and the buttons are not
            // refreshed.
            Archiv.Wiederherstellen(zeile.Datei.Pfad, ziel, ersetzen);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Status(string.Format(Texte.Archiv_NichtWiederhergestellt, ex.Message), fehler: true);
            return;
        }

        Status(string.Format(Texte.Archiv_Wiederhergestellt, zeile.Datei.Name, ziel), fehler: false);
        // After a successful restore the target exists, so the refresh can enable the edit button.
        AktualisiereKnoepfe();
    }

    private void Bearbeiten_Click(object sender, RoutedEventArgs e)
    {
        if (Gewaehlt is not { } zeile)
        {
            return;
        }

        string ziel = Archiv.Zielname(zeile.Datei.Pfad, _konfig.Eingabedatei);
        // The target is checked again because it may have been removed since the buttons were last
        // refreshed.
        if (!File.Exists(ziel))
        {
            return;
        }

        // If Notepad cannot be started, the error goes to the status line in error colour.
        try
        {
            // Die wiederhergestellte Datei im Windows-Editor öffnen.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("notepad.exe", $"\"{ziel}\"") { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Status(string.Format(Texte.Archiv_EditorNichtOffen, ex.Message), fehler: true);
        }
    }

    private void Testdatei_Click(object sender, RoutedEventArgs e)
    {
        if (Gewaehlt is not { } zeile)
        {
            return;
        }
        // The converter page takes the converter name and archived path; on false the archive
        // window stays open.
        if (!App.Seiten.Hole<KonverterSeite>().ZeigeTestdatei(_konfig.KonverterName, zeile.Datei.Pfad))
        {
            return;
        }
        // Die Zuordnung liegt auf der Konverterseite; das Archiv hat seine Aufgabe erfüllt.
        MainWindow.Instanz?.Navigation.Navigate(typeof(KonverterSeite));
        Close();
    }

    private void Explorer_Click(object sender, RoutedEventArgs e)
    {
        string ordner = Archiv.Ordner(_konfig.Eingabedatei, _konfig.Archivordner);
        // With a selection, Explorer opens with that file highlighted. Without one it opens the
        // archive folder if it exists; otherwise a plain status message names the missing folder.
        if (Gewaehlt is { } zeile)
        {
            System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{zeile.Datei.Pfad}\"");
        }
        else if (Directory.Exists(ordner))
        {
            System.Diagnostics.Process.Start("explorer.exe", $"\"{ordner}\"");
        }
        else
        {
            Status(string.Format(Texte.Archiv_OrdnerFehlt, ordner), fehler: false);
        }
    }

    /// <summary>
    /// Reloading rereads files and runs and resets the selection to the first entry.
    /// </summary>
    private void NeuLaden_Click(object sender, RoutedEventArgs e) => Lade();

    private void Status(string text, bool fehler)
    {
        Statuszeile.Text = text;
        // A resource reference rather than a fixed brush lets the colour follow theme changes.
        Statuszeile.SetResourceReference(TextBlock.ForegroundProperty,
            fehler ? "SystemFillColorCriticalBrush" : "SystemFillColorSuccessBrush");
    }
}
