/*
 * Turns a pasted or file-loaded record description into a DSL block for a chosen EDIFACT directory
 * edition, message type and direction, and shows it in a highlighted preview. Choosing an edition
 * loads its directory on a background task and then fills the message-type list. ZeigeHinweis then
 * decides whether generating is allowed. Each selection change after loading goes through Verwirf,
 * so a block made for an earlier choice cannot be taken over. Erzeugen_Click fills Definition and
 * enables the take-over button, and that button sets DialogResult only while Definition is
 * non-empty.
 */
using System.IO;
using System.Windows;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact.Directories;
using IxraRix.EdiKonverter.Editor.Seiten;
using IxraRix.EdiKonverter.Runtime;
using IxraRix.EdiKonverter.Runtime.Vorschlag;
using Wpf.Ui.Controls;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Erzeugt aus einer standardnahen Inhouse-Satzbeschreibung den DSL-Block und zeigt ihn zur Prüfung.
/// </summary>
public partial class SatzbeschreibungFenster : Window
{
    private const string Bestellung = "ORDERS";

    /// <summary>
    /// Directory for the selected edition. It is null before the first load, while a load runs and
    /// after a failed one, and ZeigeHinweis and Erzeugen_Click both treat null as not ready.
    /// </summary>
    private EdifactDirectory? _verzeichnis;

    /// <summary>
    /// These are resource keys, not colors: Melde binds them by reference, so the status text
    /// follows theme changes.
    /// </summary>
    private const string Fehlerfarbe = "SystemFillColorCriticalBrush";
    private const string Warnfarbe = "SystemFillColorCautionBrush";
    private const string Erfolgsfarbe = "SystemFillColorSuccessBrush";

    /// <summary>
    /// Falls back to Verzeichnisse.Vorgabe when nothing, or something other than a
    /// Verzeichnisausgabe, is selected.
    /// </summary>
    public string GewaehlteAusgabe =>
        (Verzeichnis.SelectedItem as Verzeichnisausgabe)?.Ausgabe ?? Verzeichnisse.Vorgabe;

    /// <summary>Der erzeugte Block; nur gültig, wenn der Dialog mit «Übernehmen» geschlossen wurde.</summary>
    public string Definition { get; private set; } = "";

    public SatzbeschreibungFenster()
    {
        InitializeComponent();
        Beschreibung.Text = Standardvorlage.Fuer(Bestellung);
        Vorschau.SyntaxHighlighting = DslHervorhebung.Laden();

        Verzeichnis.ItemsSource = Verzeichnisse.Verfuegbar;
        // Prefers the default edition, else the first available one; with an empty list nothing is
        // selected, and only the missing-directory hint is shown.
        Verzeichnis.SelectedItem = Verzeichnisse.Verfuegbar.FirstOrDefault(v => v.Ausgabe == Verzeichnisse.Vorgabe)
            ?? Verzeichnisse.Verfuegbar.FirstOrDefault();
        if (Verzeichnis.SelectedItem is null)
        {
            ZeigeHinweis();
        }
    }

    /// <summary>
    /// Only a selected ComboBoxItem whose Tag is exactly "Outbound" counts as outbound; no
    /// selection or any other tag means inbound.
    /// </summary>
    private bool IstOutbound => (Richtung.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Tag as string == "Outbound";

    /// <summary>
    /// The await hands control back to the UI thread, so the user can pick another edition before
    /// this load finishes.
    /// </summary>
    private async void Verzeichnis_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (Verzeichnis.SelectedItem is not Verzeichnisausgabe ausgabe)
        {
            return;
        }

        // Keeps the previous message type across editions: if "INVOIC" was chosen and the new
        // edition defines it, it stays selected; otherwise ORDERS, then the first entry.
        var bisher = (Nachrichtentyp.SelectedItem as MessageDefinition)?.Id ?? Bestellung;
        // Cleared before awaiting, so the hint shows the loading state and Erzeugen_Click refuses
        // to work against the old directory.
        _verzeichnis = null;
        Nachrichtentyp.ItemsSource = null;
        Verwirf();
        ZeigeHinweis();

        EdifactDirectory directory;
        try
        {
            // Parsing runs off the UI thread; the four caught exception types end up in the hint
            // bar, and any other exception is not caught here.
            directory = await Task.Run(() => Verzeichnisse.Fuer(ausgabe.Ausgabe));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException or FormatException)
        {
            // After a failure _verzeichnis stays null and the type list empty, so generating stays
            // disabled.
            Hinweis.Severity = InfoBarSeverity.Error;
            Hinweis.Title = string.Format(Texte.Satz_VerzeichnisNichtGeladen, ausgabe.Anzeige);
            Hinweis.Message = ex.Message;
            return;
        }

        // Zwischendurch gewechselt: dieser Lauf ist überholt.
        if (!ReferenceEquals(Verzeichnis.SelectedItem, ausgabe))
        {
            return;
        }

        _verzeichnis = directory;
        // Ordinal sorting by id keeps the list order independent of the current culture.
        var messages = directory.Messages.Values.OrderBy(m => m.Id, StringComparer.Ordinal).ToList();
        Nachrichtentyp.ItemsSource = messages;
        Nachrichtentyp.SelectedItem = messages.FirstOrDefault(m => m.Id == bisher)
            ?? messages.FirstOrDefault(m => m.Id == Bestellung)
            ?? messages.FirstOrDefault();
        ZeigeHinweis();
    }

    private void Auswahl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // The handler serves more than one selector; only a change of message type may swap the
        // template text.
        if (ReferenceEquals(sender, Nachrichtentyp) && Nachrichtentyp.SelectedItem is MessageDefinition art)
        {
            // Die Standardvorlage folgt der Wahl – aber nur, wenn die Beschreibung unverändert die
            // Vorlage ist: ein begonnener, eigener Text wird nie überschrieben.
            var vorlage = Standardvorlage.Fuer(art.Id);
            if (vorlage is not null && Standardvorlage.IstVorlage(Beschreibung.Text))
            {
                Beschreibung.Text = vorlage;
            }
        }

        // Skips the reset while the window is still being built.
        if (!IsLoaded)
        {
            return;
        }
        Verwirf();
        ZeigeHinweis();
    }

    /// <summary>
    /// Steht schon ein Ergebnis, wird der alte Block ungefragt ungültig.
    /// </summary>
    private void Verwirf()
    {
        // Uebernehmen_Click checks for an empty Definition, so clearing it prevents closing with a
        // stale block.
        Definition = "";
        Vorschau.Text = "";
        UebernehmenKnopf.IsEnabled = false;
        Statuszeile.Text = "";
    }

    /// <summary>Erklärt, was fehlt, bevor erzeugt werden kann.</summary>
    private void ZeigeHinweis()
    {
        var verzeichnis = Verzeichnis.SelectedItem as Verzeichnisausgabe;
        var art = Nachrichtentyp.SelectedItem as MessageDefinition;
        // Disabled first; only the final branch turns it back on, which requires a selected
        // edition, a loaded directory, a chosen type and a known Nachrichtenart.
        ErzeugenKnopf.IsEnabled = false;
        Hinweis.Message = "";

        if (verzeichnis is null)
        {
            Hinweis.Severity = InfoBarSeverity.Error;
            Hinweis.Title = Texte.Satz_KeinVerzeichnis;
            Hinweis.Message = Texte.Satz_KeinVerzeichnisText;
            return;
        }

        if (_verzeichnis is null)
        {
            Hinweis.Severity = InfoBarSeverity.Informational;
            Hinweis.Title = string.Format(Texte.Satz_WirdGeladen, verzeichnis.Anzeige);
            return;
        }

        if (art is null)
        {
            Hinweis.Severity = InfoBarSeverity.Warning;
            Hinweis.Title = Texte.Satz_ArtWaehlen;
            return;
        }

        var titel = $"{art.Id} – {art.Name} ({verzeichnis.Anzeige})";
        // Types the directory defines but that have no generator get a warning listing the
        // supported ids.
        if (Nachrichtenart.Fuer(art.Id) is null)
        {
            Hinweis.Severity = InfoBarSeverity.Warning;
            Hinweis.Title = titel;
            Hinweis.Message = string.Format(Texte.Satz_KeinVorschlag, art.Id,
                string.Join(", ", Nachrichtenart.Alle.Select(a => a.Id)));
            return;
        }

        Hinweis.Severity = InfoBarSeverity.Informational;
        Hinweis.Title = titel;
        Hinweis.Message = IstOutbound ? Texte.Satz_Outbound : Texte.Satz_Inbound;
        ErzeugenKnopf.IsEnabled = true;
    }

    private void DateiWaehlen_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Title = Texte.Satz_DialogTitel };
        if (dialog.ShowDialog(this) != true)
        {
            return;
        }

        try
        {
            // Reads the file with automatic charset detection; unless its text equals a template,
            // later type changes leave it untouched.
            Beschreibung.Text = Dateizeichen.Lies(dialog.FileName, Dateizeichensatz.Automatisch);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            Melde(string.Format(Texte.Satz_NichtLesbar, dialog.FileName, ex.Message), Fehlerfarbe);
        }
    }

    private void Erzeugen_Click(object sender, RoutedEventArgs e)
    {
        // Repeats the conditions from ZeigeHinweis, so the method does nothing without a loaded
        // directory, a selected type and a supported Nachrichtenart.
        if (_verzeichnis is null || Nachrichtentyp.SelectedItem is not MessageDefinition art || Nachrichtenart.Fuer(art.Id) is not { } nachrichtenart)
        {
            return;
        }

        Vorschlagsergebnis ergebnis;
        try
        {
            // Direction selects the generator: outbound maps the inhouse description to EDIFACT,
            // inbound the reverse, both against the same loaded directory.
            ergebnis = IstOutbound
                ? InhouseNachEdifact.Erzeuge(nachrichtenart, Beschreibung.Text, _verzeichnis)
                : EdifactNachInhouse.Erzeuge(nachrichtenart, Beschreibung.Text, _verzeichnis);
        }
        catch (Exception ex) when (ex is InvalidOperationException or IOException or FormatException)
        {
            // A failed run leaves the take-over button off and shows the message in the critical
            // color.
            UebernehmenKnopf.IsEnabled = false;
            Melde(ex.Message, Fehlerfarbe);
            return;
        }
        Definition = ergebnis.Definition;
        Vorschau.Text = ergebnis.Definition;
        UebernehmenKnopf.IsEnabled = true;

        // Builds the summary from the filled count out of the total, the number of recognized
        // records, and each record as its id with a localized role in parentheses.
        var erkannt = string.Format(Texte.Satz_Erkannt, ergebnis.Gefuellt, ergebnis.Gesamt, ergebnis.Saetze.Count,
            string.Join(", ", ergebnis.Saetze.Select(s => $"{s.Kennung} ({Rolle(s.Rolle)})")));
        if (ergebnis.Offen.Count > 0)
        {
            erkannt += string.Format(Texte.Satz_NichtErkannt, string.Join(", ", ergebnis.Offen));
        }
        // Any unresolved entries append their list and switch the line to the caution color;
        // otherwise it uses the success color.
        Melde(erkannt, ergebnis.Offen.Count > 0 ? Warnfarbe : Erfolgsfarbe);
    }

    private void Uebernehmen_Click(object sender, RoutedEventArgs e)
    {
        // With nothing generated, or after Verwirf, the dialog stays open.
        if (Definition.Length > 0)
        {
            DialogResult = true;
        }
    }

    private void Abbrechen_Click(object sender, RoutedEventArgs e) => DialogResult = false;

    /// <summary>
    /// Roles without a text of their own fall back to the enum name.
    /// </summary>
    private static string Rolle(Satzrolle rolle) => rolle switch
    {
        Satzrolle.Kopf => Texte.Rolle_Kopf,
        Satzrolle.Kopftext => Texte.Rolle_Kopftext,
        Satzrolle.Position => Texte.Rolle_Position,
        Satzrolle.Positionstext => Texte.Rolle_Positionstext,
        Satzrolle.Ende => Texte.Rolle_Ende,
        _ => rolle.ToString()
    };

    private void Melde(string text, string farbe)
    {
        Statuszeile.Text = text;
        // The foreground keeps a dynamic reference to the brush key instead of a fixed brush.
        Statuszeile.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, farbe);
    }
}
