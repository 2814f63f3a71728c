/*
 * Lists, edits, saves, deletes and runs converter configurations on one WPF page. The left list is
 * rebuilt from the store, filtered by partner and search text, and selecting an entry loads that
 * configuration into the form through ZeigeKonfig, which keeps the shown object in _konfig. Saving
 * checks the form, builds a fresh Konfiguration from the controls, writes it and then reloads both
 * list and form from the store, so the form always shows stored values after a save. While code
 * itself sets controls, the flags _lade and _zeige keep selection and checkbox handlers from
 * reloading the form or asking the operator. Running a configuration saves it first, runs the
 * converter on a background task and reports its return value as a notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Win32;
using Wpf.Ui.Controls;
using TextBlock = System.Windows.Controls.TextBlock;

namespace IxraRix.EdiKonverter.Editor.Seiten;

public partial class KonfigurationSeite : Page
{
    /// <summary>
    /// All reads and writes of this page go through this store, taken once when the page is built;
    /// the static BildeEintrag uses App.Speicher directly because it has no instance.
    /// </summary>
    private readonly IKonfigurationsSpeicher _speicher = App.Speicher;

    // Was im Fenster gerade bearbeitet wird.
    private Konfiguration? _konfig;

    // Filter und Listenauswahl bauen die Ansicht neu auf; in diesen Zeiten soll
    // nicht jedes Auswahlereignis noch einmal aus der Liste laden.
    private bool _lade;

    // Beim Einblenden einer gespeicherten Konfiguration wird deren Freigabe an den Schalter
    // gelegt – das darf nicht als Antrag der Bediener gelten.
    private bool _zeige;

    /// <summary>
    /// The enum lists are filled before ZeigeKonfig can select values in them, and
    /// LadeAuswahllisten runs before LadeListe because the list reads the partner filter that it
    /// fills.
    /// </summary>
    public KonfigurationSeite()
    {
        InitializeComponent();
        KonfigRichtung.ItemsSource = Enum.GetValues<Richtung>();
        KonfigZeichensatz.ItemsSource = Enum.GetValues<Dateizeichensatz>();
        KonfigAusgabeZeichensatz.ItemsSource = Enum.GetValues<Dateizeichensatz>();
        KonfigAusgabeart.ItemsSource = Enum.GetValues<Ausgabeart>();
        KonfigBenachrichtigung.ItemsSource = Enum.GetValues<Benachrichtigungsart>();
        LadeAuswahllisten();
        LadeListe();
        ZeigeKonfig(null);
    }

    /// <summary>
    /// The selection lists and the configuration list are reloaded on every Loaded event, so
    /// partners, converters and runs changed elsewhere show up when the page is shown again.
    /// </summary>
    private void Seite_Loaded(object sender, RoutedEventArgs e)
    {
        Seitenscroll.SchalteAb(this);
        LadeAuswahllisten();
        LadeListe();
    }

    /// <summary>Wählt die Konfiguration und zeigt sie.</summary>
    public void Zeige(int id)
    {
        // Index 0 is the "all partners" entry, and the search is cleared, so the requested
        // configuration is not hidden by a filter before LadeListe tries to select it.
        PartnerFilter.SelectedIndex = 0;
        Suche.Text = "";
        // LadeListe only marks the entry under _lade without loading it, so the form is filled by
        // the explicit ZeigeKonfig call that follows.
        LadeListe(id);
        ZeigeKonfig(_speicher.LadeKonfiguration(id));
        Reiter.SelectedIndex = 0;
    }

    /// <summary>Neue Konfiguration für den gewählten Partner anlegen.</summary>
    public void Neu(int partnerId)
    {
        LadeAuswahllisten();
        LadeListe();
        // Id is left unset here; ZeigeKonfig shows the "new configuration" title and hides the
        // command line when Id is 0.
        ZeigeKonfig(new Konfiguration { Richtung = Richtung.Inbound, PartnerId = partnerId });
        Reiter.SelectedIndex = 0;
    }

    private void LadeAuswahllisten()
    {
        // Replacing ItemsSource drops the current choice, so the converter name chosen before is
        // set again and stays selected if that name is still in the new list.
        var konverterVorher = KonfigKonverter.SelectedItem;
        KonfigKonverter.ItemsSource = _speicher.AlleKonverter().Select(k => k.Name).ToList();
        KonfigKonverter.SelectedItem = konverterVorher;
        var partner = _speicher.AllePartner();
        // The partner and the filter are remembered by Id, not by object, so they are found again
        // in the freshly loaded partner list.
        var gewaehlterPartner = (KonfigPartner.SelectedItem as Partner)?.Id;
        var filter = (PartnerFilter.SelectedItem as PartnerWahl)?.Id;
        // While the lists are replaced, Filter_Changed sees _lade and does not rebuild the
        // configuration list for each intermediate selection.
        _lade = true;
        KonfigPartner.ItemsSource = partner;
        KonfigPartner.SelectedItem = partner.FirstOrDefault(p => p.Id == gewaehlterPartner);
        // The first entry has a null Id and means all partners; if the filtered partner no longer
        // exists, the filter falls back to it, e.g. a filter on deleted partner 7 becomes "all".
        var filterwahl = new List<PartnerWahl> { new(null, Texte.Konfig_AllePartner) };
        filterwahl.AddRange(partner.Select(p => new PartnerWahl(p.Id, p.Firmenname)));
        PartnerFilter.ItemsSource = filterwahl;
        PartnerFilter.SelectedItem = filterwahl.FirstOrDefault(w => w.Id == filter) ?? filterwahl[0];
        _lade = false;
    }

    private void Filter_Changed(object sender, EventArgs e)
    {
        // Events raised while InitializeComponent is still running, or while LadeAuswahllisten
        // sets the filter, are ignored.
        if (_lade || !IsInitialized)
        {
            return;
        }
        // Passing the shown Id keeps the current configuration selected if it is still visible
        // under the new filter.
        LadeListe(_konfig?.Id);
    }

    private void LadeListe(int? auswahl = null)
    {
        // Without an explicit choice the shown configuration stays selected; a new configuration
        // with Id 0 matches no entry, so nothing is selected.
        auswahl ??= _konfig?.Id;
        // Partners are looked up by Id for each entry; ToDictionary throws if two partners share
        // an Id.
        var partner = _speicher.AllePartner().ToDictionary(p => p.Id);
        var filter = (PartnerFilter.SelectedItem as PartnerWahl)?.Id;
        var suche = Suche.Text.Trim();
        // Entries are built for every configuration before filtering so the empty message can tell
        // "none at all" from "none matching"; each entry costs one call to the store for its last
        // run.
        var alle = _speicher.AlleKonfigurationen()
            .Select(k => BildeEintrag(k, partner))
            .ToList();
        // A null filter shows all partners; the search is a case-insensitive substring match on
        // Suchtext, e.g. "inb" matches an entry whose Richtung is Inbound.
        var zeige = alle.Where(e => filter is null || e.PartnerId == filter)
            .Where(e => suche.Length == 0 || e.Suchtext.Contains(suche, StringComparison.OrdinalIgnoreCase))
            .ToList();
        // Setting the selection under _lade keeps Liste_SelectionChanged from reloading the form
        // from the store, which would overwrite edits not yet saved.
        _lade = true;
        Liste.ItemsSource = zeige;
        Liste.SelectedItem = zeige.FirstOrDefault(e => e.Id == auswahl);
        _lade = false;
        // The empty text is blank when entries are visible, the "no configuration yet" text when
        // the store has none, and the "no hits" text when only the filter or search hides them.
        ListeLeer.Text = zeige.Count > 0 ? ""
            : alle.Count == 0 ? Texte.Partner_NochKeineKonfiguration
            : Texte.Konfig_KeineTreffer;
        ListeLeer.Visibility = zeige.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    private static Eintrag BildeEintrag(Konfiguration k, IReadOnlyDictionary<int, Partner> partner)
    {
        // A configuration whose partner is not in the dictionary is listed with "?" as its name.
        var name = partner.TryGetValue(k.PartnerId, out var p) ? p.Firmenname : "?";
        // Runs are requested with a limit of 1 and the first one is taken as the last run, or null
        // when the configuration has none.
        var letzter = App.Speicher.Laeufe(k.Id, 1).Select(l => new Laufeintrag(l)).FirstOrDefault();
        // The status line starts with the counter and gets the time, a check mark or cross and the
        // return value text of the last run appended when there is one.
        var stand = string.Format(Texte.Partner_Zaehler, k.Zaehler);
        if (letzter is not null)
        {
            stand += string.Format(Texte.Partner_Zuletzt,
                letzter.Zeit, letzter.Erfolgreich ? "✓" : "✗", Rueckgabewerte.Text(letzter.Wert));
        }
        // Suchtext holds "#" plus the Id, the partner name, direction, converter and both file
        // paths, so typing "#12" finds configuration 12 (and also "#120", as the match is a
        // substring).
        return new Eintrag(
            Id: k.Id,
            PartnerId: k.PartnerId,
            Titel: $"#{k.Id}  ·  {name}",
            Unterzeile: $"{k.Richtung}  ·  {k.KonverterName}",
            Stand: stand,
            Farbe: Farbe(letzter),
            Suchtext: $"#{k.Id} {name} {k.Richtung} {k.KonverterName} {k.Eingabedatei} {k.Ausgabedatei}");
    }

    /// <summary>Farbe des letzten Laufs.</summary>
    internal static Brush? Farbe(Laufeintrag? letzter) =>
        Application.Current.TryFindResource(letzter?.Wert switch
        {
            Rueckgabewert.Erfolgreich => "SystemFillColorSuccessBrush",
            Rueckgabewert.EingabedateiFehlt => "SystemFillColorCautionBrush",
            null => "TextFillColorDisabledBrush",
            _ => "SystemFillColorCriticalBrush",
        }) as Brush ?? Brushes.Gray;

    private void Liste_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selections made by code while the list is rebuilt must not load from the store.
        if (_lade)
        {
            return;
        }
        // Clearing the selection leaves the form as it is; only a chosen entry replaces it with
        // the stored configuration.
        if (Liste.SelectedItem is Eintrag gewaehlt)
        {
            ZeigeKonfig(_speicher.LadeKonfiguration(gewaehlt.Id));
        }
    }

    private void KonfigNeu_Click(object sender, RoutedEventArgs e)
    {
        // The new configuration gets the partner of the filter; with "all partners" the filter Id
        // is null and the first partner in the store is used, and with no partners at all an error
        // is shown.
        var partner = (PartnerFilter.SelectedItem as PartnerWahl)?.Id
            ?? _speicher.AllePartner().FirstOrDefault()?.Id;
        if (partner is not { } id)
        {
            Fehler(Texte.Konfig_ErstPartner);
            return;
        }
        // The list selection is cleared under _lade so the list no longer marks the old
        // configuration while the form shows the new one, and no load is triggered.
        _lade = true;
        Liste.SelectedItem = null;
        _lade = false;
        Neu(id);
    }

    private void ZeigeKonfig(Konfiguration? konfig)
    {
        // _konfig is set first because the preview methods called at the end read it.
        _konfig = konfig;
        Formular.Visibility = konfig is null ? Visibility.Collapsed : Visibility.Visible;
        NichtsGewaehlt.Visibility = konfig is null ? Visibility.Visible : Visibility.Collapsed;
        if (konfig is null)
        {
            return;
        }
        // Id 0 marks an unsaved configuration and gets the "new" title instead of a number.
        KonfigTitel.Text = konfig.Id == 0
            ? Texte.Partner_NeueKonfiguration
            : string.Format(Texte.Partner_KonfigurationNr, konfig.Id);
        _lade = true;
        // The partner is found by Id in the combo box list; if it is not there, the selection
        // becomes null and saving will ask for a partner.
        KonfigPartner.SelectedItem = (KonfigPartner.ItemsSource as IEnumerable<Partner>)
            ?.FirstOrDefault(p => p.Id == konfig.PartnerId);
        _lade = false;
        KonfigRichtung.SelectedItem = konfig.Richtung;
        KonfigKonverter.SelectedItem = konfig.KonverterName;
        KonfigAbsenderGln.Text = konfig.AbsenderGln;
        KonfigArchivieren.IsChecked = konfig.Archivieren;
        KonfigArchivordner.Text = konfig.Archivordner;
        KonfigArchivTage.Text = konfig.ArchivTage.ToString();
        // _zeige tells the Checked handler that this value comes from the stored configuration, so
        // no release question is asked.
        _zeige = true;
        KonfigArchivLoeschenAusserhalb.IsChecked = konfig.ArchivLoeschenAusserhalb;
        _zeige = false;
        ArchivFreigabeHinweis.Text = Freigabetext(konfig);
        KonfigLogordner.Text = konfig.Logordner;
        KonfigLogTage.Text = konfig.LogTage.ToString();
        ZeigeLogordnerHinweis();
        KonfigEingabe.Text = konfig.Eingabedatei;
        KonfigZeichensatz.SelectedItem = konfig.EingabeZeichensatz;
        KonfigAusgabeZeichensatz.SelectedItem = konfig.AusgabeZeichensatz;
        KonfigAusgabeart.SelectedItem = konfig.Ausgabeart;
        KonfigBenachrichtigung.SelectedItem = konfig.Benachrichtigung;
        KonfigEmpfaenger.Text = konfig.Empfaenger;
        ZeigeBenachrichtigungHinweis();
        KonfigAusgabe.Text = konfig.Ausgabedatei;
        KonfigZaehler.Text = konfig.Zaehler.ToString();
        // Only a saved configuration has an Id to pass on the command line, so the call line is
        // hidden for new ones.
        KonfigAufruf.Text = konfig.Id > 0 ? $"IxraRix.EdiKonverter.App.exe {konfig.Id}" : "";
        AufrufZeile.Visibility = konfig.Id > 0 ? Visibility.Visible : Visibility.Collapsed;
        // The previews are refreshed explicitly because TextChanged does not fire when the text
        // stays the same, and the output preview also depends on _konfig.Zaehler, which changes
        // without any text change.
        ZeigeUntertitel();
        ZeigeEingabevorschau();
        ZeigeVorschau();
    }

    private void ZeigeUntertitel()
    {
        // Empty parts are dropped before joining, so with no partner chosen only the direction is
        // shown, without a leading separator.
        var teile = new[]
        {
            (KonfigPartner.SelectedItem as Partner)?.ToString(),
            KonfigRichtung.SelectedItem?.ToString(),
        };
        KonfigUntertitel.Text = string.Join("  ·  ", teile.Where(t => !string.IsNullOrEmpty(t)));
    }

    private void KonfigPartner_SelectionChanged(object sender, SelectionChangedEventArgs e) => ZeigeUntertitel();

    private void KonfigRichtung_SelectionChanged(object sender, SelectionChangedEventArgs e) => ZeigeUntertitel();

    // Aufruf liegt im Textfeld, zum Kopieren in die geplante Aufgabe, den Batch-Job oder
    // den Kommandozeilenbefehl.
    private void AufrufKopieren_Click(object sender, RoutedEventArgs e)
    {
        // New configurations have an empty call text, so there is nothing to copy.
        if (KonfigAufruf.Text.Length == 0)
        {
            return;
        }
        Clipboard.SetText(KonfigAufruf.Text);
        MainWindow.Hinweis(Texte.Konfig_AufrufKopiert, KonfigAufruf.Text, InfoBarSeverity.Success);
    }

    private void KonfigSpeichern_Click(object sender, RoutedEventArgs e) => SpeichereKonfig();

    /// <summary>
    /// Returns the Id of the stored configuration, or null when there is nothing to save, a check
    /// fails or the store refuses; stumm suppresses the success notice for callers that save before
    /// another action.
    /// </summary>
    private int? SpeichereKonfig(bool stumm = false)
    {
        if (_konfig is null)
        {
            return null;
        }
        // On a missing partner or converter the first tab is shown so the operator sees the empty
        // field.
        if (KonfigPartner.SelectedItem is not Partner partner)
        {
            Fehler(Texte.Konfig_BittePartner);
            Reiter.SelectedIndex = 0;
            return null;
        }
        if (KonfigKonverter.SelectedItem is not string konverter)
        {
            Fehler(Texte.Partner_BitteKonverter);
            Reiter.SelectedIndex = 0;
            return null;
        }
        // An empty field means 0 days and a non-number is refused with tab 2 shown, e.g. "" gives
        // 0, "30" gives 30 and "abc" gives an error; int.TryParse also accepts negative numbers.
        var archivTageText = KonfigArchivTage.Text.Trim();
        var archivTage = 0;
        if (archivTageText.Length > 0 && !int.TryParse(archivTageText, out archivTage))
        {
            Fehler(Texte.Partner_ArchivTageZahl);
            Reiter.SelectedIndex = 2;
            return null;
        }
        var logTageText = KonfigLogTage.Text.Trim();
        var logTage = 0;
        if (logTageText.Length > 0 && !int.TryParse(logTageText, out logTage))
        {
            Fehler(Texte.Partner_LogTageZahl);
            Reiter.SelectedIndex = 2;
            return null;
        }
        // A new object is built from the controls with the Id of the shown configuration; the
        // counter is not read from the form, since it is written only through SetzeZaehler.
        var konfig = new Konfiguration
        {
            Id = _konfig.Id,
            Archivieren = KonfigArchivieren.IsChecked == true,
            Archivordner = KonfigArchivordner.Text.Trim(),
            ArchivTage = archivTage,
            ArchivLoeschenAusserhalb = KonfigArchivLoeschenAusserhalb.IsChecked == true,
            Logordner = KonfigLogordner.Text.Trim(),
            LogTage = logTage,
            Benachrichtigung = KonfigBenachrichtigung.SelectedItem is Benachrichtigungsart ba ? ba : default,
            Empfaenger = KonfigEmpfaenger.Text.Trim(),
            Richtung = KonfigRichtung.SelectedItem is Richtung richtung ? richtung : Richtung.Inbound,
            PartnerId = partner.Id,
            KonverterName = konverter,
            AbsenderGln = KonfigAbsenderGln.Text.Trim(),
            Eingabedatei = KonfigEingabe.Text.Trim(),
            Ausgabedatei = KonfigAusgabe.Text.Trim(),
            EingabeZeichensatz = KonfigZeichensatz.SelectedItem is Dateizeichensatz z ? z : default,
            AusgabeZeichensatz = KonfigAusgabeZeichensatz.SelectedItem is Dateizeichensatz a2 ? a2 : Dateizeichensatz.Latin1,
            Ausgabeart = KonfigAusgabeart.SelectedItem is Ausgabeart art ? art : default,
        };
        // The store reports refused saves as InvalidOperationException, whose message is shown as
        // an error; other exceptions are not caught here.
        try
        {
            _speicher.SpeichereKonfiguration(konfig);
        }
        catch (InvalidOperationException ex)
        {
            Fehler(ex.Message);
            return null;
        }
        // After the call, konfig.Id is used to reload list and form, so for a new configuration
        // the store must have given the object its Id by then.
        LadeListe(konfig.Id);
        ZeigeKonfig(_speicher.LadeKonfiguration(konfig.Id));
        if (!stumm)
        {
            MainWindow.Hinweis(string.Format(Texte.Partner_KonfigurationGespeichert, konfig.Id));
        }
        return konfig.Id;
    }

    private void KonfigLoeschen_Click(object sender, RoutedEventArgs e)
    {
        var konfig = _konfig;
        // Id 0 or less means the configuration was never stored.
        if (konfig is null || konfig.Id <= 0)
        {
            // Neue, noch nicht gespeicherte Konfiguration: nichts in der Datenbank, nur das Formular räumen.
            ZeigeKonfig(null);
            return;
        }
        if (!Frage(string.Format(Texte.Partner_KonfigurationLoeschenFrage, konfig.Id)))
        {
            return;
        }
        // After deleting, _konfig is null, so LadeListe selects nothing.
        _speicher.LoescheKonfiguration(konfig.Id);
        ZeigeKonfig(null);
        LadeListe();
        MainWindow.Hinweis(string.Format(Texte.Partner_KonfigurationGeloescht, konfig.Id));
    }

    private void Archiv_Click(object sender, RoutedEventArgs e)
    {
        // The archive dialog works on the stored configuration, so unsaved edits are saved
        // silently first, and a failed save stops here.
        if (SpeichereKonfig(stumm: true) is not { } id)
        {
            return;
        }
        new ArchivFenster(id) { Owner = Window.GetWindow(this) }.ShowDialog();
        // Im Archiv kann die Liste bearbeitet worden sein.
        LadeListe(id);
    }

    private async void Run_Click(object sender, RoutedEventArgs e)
    {
        // Only a successful save leads to a run, so the run always uses what the form shows.
        if (SpeichereKonfig(stumm: true) is { } id)
        {
            await FuehreAus(id);
        }
    }

    /// <summary>
    /// Called from elsewhere with an Id; when a different configuration is shown, its form is not
    /// saved and the stored state of the requested one is run.
    /// </summary>
    public async Task Starte(int id)
    {
        // Die gezeigte Konfiguration zuerst festschreiben, sonst läuft die alte.
        if (_konfig?.Id == id && SpeichereKonfig(stumm: true) is null)
        {
            return;
        }
        await FuehreAus(id);
    }

    private async Task FuehreAus(int id)
    {
        // The converter page is asked to save its own pending edits first; a false answer cancels
        // the run.
        if (!App.Seiten.Hole<KonverterSeite>().FrageSpeichern())
        {
            return;
        }
        // The run button is disabled during the run so the same run cannot be started twice, and
        // the "running" notice stays until it is replaced.
        RunButton.IsEnabled = false;
        MainWindow.Hinweis(string.Format(Texte.Partner_Laeuft, id), "", InfoBarSeverity.Informational, permanent: true);
        Laufergebnis ergebnis;
        try
        {
            // The converter runs on a thread pool task so the window stays responsive; the licence
            // is checked anew for every run, and an exception from the run is passed on by await
            // after the finally block enables the button again.
            ergebnis = await Task.Run(() =>
                new Konverteraufruf(_speicher, null, "Editor", App.Basisordner) { Lizenz = Lizenz.Pruefe(App.Lizenzdatei) }.Fuehre(id));
        }
        finally
        {
            RunButton.IsEnabled = true;
        }
        // A run changes the last run and possibly the counter, so the list is rebuilt, and the
        // form is reloaded only if the same configuration is still shown.
        LadeListe();
        if (_konfig?.Id == id)
        {
            ZeigeKonfig(_speicher.LadeKonfiguration(id));
        }
        // Success gives a green notice, a missing input file a warning and every other value an
        // error; only the success notice is not permanent.
        MainWindow.Hinweis(
            string.Format(Texte.Partner_Rueckgabewert, id, (int)ergebnis.Wert, Rueckgabewerte.Text(ergebnis.Wert)),
            ergebnis.Meldung,
            ergebnis.Wert switch
            {
                Rueckgabewert.Erfolgreich => InfoBarSeverity.Success,
                Rueckgabewert.EingabedateiFehlt => InfoBarSeverity.Warning,
                _ => InfoBarSeverity.Error,
            },
            permanent: ergebnis.Wert != Rueckgabewert.Erfolgreich);
    }

    private void KonfigAbsenderGln_TextChanged(object sender, TextChangedEventArgs e) =>
        Glnhinweis.Zeige(KonfigAbsenderGln.Text, AbsenderGlnHinweis);

    private void ZaehlerSetzen_Click(object sender, RoutedEventArgs e)
    {
        // The counter can only be set for a stored configuration.
        var konfig = _konfig;
        if (konfig is null || konfig.Id <= 0)
        {
            return;
        }
        if (!int.TryParse(KonfigZaehler.Text.Trim(), out var zaehler))
        {
            Fehler(Texte.Partner_ZaehlerZahl);
            return;
        }
        // The question shows the value to be stored and the next number, e.g. 41 and 42.
        if (!Frage(string.Format(Texte.Partner_ZaehlerFrage, konfig.Id, zaehler, zaehler + 1)))
        {
            return;
        }
        try
        {
            _speicher.SetzeZaehler(konfig.Id, zaehler);
        }
        catch (InvalidOperationException ex)
        {
            Fehler(ex.Message);
            return;
        }
        LadeListe(konfig.Id);
        // Only _konfig and the counter field are refreshed, not the whole form, so other unsaved
        // edits stay; ZeigeVorschau then uses the new counter plus one.
        _konfig = _speicher.LadeKonfiguration(konfig.Id);
        KonfigZaehler.Text = zaehler.ToString();
        ZeigeVorschau();
        MainWindow.Hinweis(string.Format(Texte.Partner_ZaehlerGesetzt, konfig.Id, zaehler));
    }

    private void KonfigEingabe_TextChanged(object sender, TextChangedEventArgs e) => ZeigeEingabevorschau();

    private void KonfigAusgabe_TextChanged(object sender, TextChangedEventArgs e) => ZeigeVorschau();

    private void KonfigAusgabeart_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only the ZUGFeRD PDF output type has a hint; every other choice clears it.
        if (KonfigAusgabeart.SelectedItem is not Ausgabeart.ZugferdPdf)
        {
            AusgabeartHinweis.Text = "";
            return;
        }
        var fehlt = Lizenz.Pruefe(App.Lizenzdatei).Fehlt(Lizenzmodul.Zugferd);
        // An empty result from Fehlt means the Zugferd module is licensed.
        AusgabeartHinweis.Text = fehlt.Length == 0
            ? Texte.Konfig_ZugferdHinweis
            : Texte.Konfig_ZugferdHinweis + Environment.NewLine + string.Format(Texte.Konfig_ZugferdNichtLizenziert, fehlt);
    }

    /// <summary>
    /// Only the automatic and UTF-8 output character sets have a hint; the others show none.
    /// </summary>
    private void KonfigAusgabeZeichensatz_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
        AusgabeZeichensatzHinweis.Text = KonfigAusgabeZeichensatz.SelectedItem switch
        {
            Dateizeichensatz.Automatisch => Texte.Partner_AutomatischHinweis,
            Dateizeichensatz.Utf8 => Texte.Partner_Utf8Hinweis,
            _ => "",
        };

    private void KonfigEingabeWaehlen_Click(object sender, RoutedEventArgs e)
    {
        // CheckFileExists is off so a file that does not exist yet can be chosen as input.
        var dialog = new OpenFileDialog
        {
            Title = Texte.Partner_EingabedateiTitel,
            CheckFileExists = false,
        };
        if (dialog.ShowDialog(Window.GetWindow(this)) == true)
        {
            KonfigEingabe.Text = dialog.FileName;
        }
    }

    private void KonfigAusgabeWaehlen_Click(object sender, RoutedEventArgs e)
    {
        // OverwritePrompt is off because choosing the output path writes nothing.
        var dialog = new SaveFileDialog
        {
            Title = Texte.Partner_AusgabedateiTitel,
            OverwritePrompt = false,
        };
        if (dialog.ShowDialog(Window.GetWindow(this)) == true)
        {
            KonfigAusgabe.Text = dialog.FileName;
        }
    }

    private void ZeigeEingabevorschau()
    {
        // The input path is resolved against the base folder; an empty field or no shown
        // configuration clears the preview.
        var muster = Basispfad.Aufloesen(KonfigEingabe.Text.Trim(), App.Basisordner);
        if (_konfig is null || muster.Length == 0)
        {
            KonfigEingabeVorschau.Text = "";
            return;
        }
        // A name that Eingabename.Pruefe rejects is shown in the critical colour with its error
        // text.
        var fehler = Eingabename.Pruefe(muster);
        if (fehler is not null)
        {
            KonfigEingabeVorschau.SetResourceReference(TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
            KonfigEingabeVorschau.Text = fehler;
            return;
        }
        KonfigEingabeVorschau.SetResourceReference(TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
        // A plain file name is checked for existence; only a missing file gets a text.
        if (!Eingabename.IstMuster(muster))
        {
            KonfigEingabeVorschau.Text = File.Exists(muster) ? "" : Texte.Partner_DateiFehlt;
            return;
        }
        IReadOnlyList<string> treffer;
        try
        {
            // Listing the matching files can fail on folder access or on the path itself; those
            // errors are shown as "folder not readable" instead of being thrown.
            treffer = Eingabedateien.Passende(muster);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException)
        {
            KonfigEingabeVorschau.Text = string.Format(Texte.Partner_OrdnerNichtLesbar, ex.Message);
            return;
        }
        // No match, one match or several matches get different texts; the file named is the first
        // entry of treffer, e.g. three hits name treffer[0] and the count 3.
        var beschreibung = treffer.Count switch
        {
            0 => Texte.Partner_MusterKeine,
            1 => string.Format(Texte.Partner_MusterNaechste, Path.GetFileName(treffer[0])),
            _ => string.Format(Texte.Partner_MusterNaechsteVon, Path.GetFileName(treffer[0]), treffer.Count),
        };
        // With archiving off, the preview is shown in the caution colour and a note is appended.
        if (KonfigArchivieren.IsChecked != true)
        {
            KonfigEingabeVorschau.SetResourceReference(TextBlock.ForegroundProperty, "SystemFillColorCautionBrush");
            beschreibung += Texte.Partner_OhneArchivieren;
        }
        KonfigEingabeVorschau.Text = beschreibung;
    }

    private void ZeigeVorschau()
    {
        // The output pattern is resolved against the base folder like the input path.
        var muster = Basispfad.Aufloesen(KonfigAusgabe.Text.Trim(), App.Basisordner);
        if (_konfig is null || muster.Length == 0)
        {
            KonfigVorschau.Text = "";
            return;
        }
        // Unknown placeholders are listed in the critical colour, and no file name is built from
        // them.
        var unbekannt = Ausgabename.UnbekanntePlatzhalter(muster);
        if (unbekannt.Count > 0)
        {
            KonfigVorschau.SetResourceReference(TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
            KonfigVorschau.Text = string.Format(Texte.Partner_UnbekanntePlatzhalter, string.Join(", ", unbekannt));
            return;
        }
        KonfigVorschau.SetResourceReference(TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
        // A pattern with a counter shows the name for the next counter value, e.g. Zaehler 41
        // gives the name for 42; without a counter, 0 is passed, and the current time is used in
        // both cases.
        KonfigVorschau.Text = Ausgabename.HatZaehler(muster)
            ? string.Format(Texte.Partner_NaechsteDatei, Ausgabename.Bilde(muster, _konfig.Zaehler + 1, DateTime.Now))
            : string.Format(Texte.Partner_Datei, Ausgabename.Bilde(muster, 0, DateTime.Now));
    }

    /// <summary>
    /// The archiving choice changes the input preview, so it is rebuilt on every click.
    /// </summary>
    private void KonfigArchivieren_Click(object sender, RoutedEventArgs e) => ZeigeEingabevorschau();

    private void KonfigArchivordnerWaehlen_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog { Title = Texte.Partner_ArchivordnerTitel };
        if (dialog.ShowDialog(Window.GetWindow(this)) == true)
        {
            KonfigArchivordner.Text = dialog.FolderName;
        }
    }

    private void KonfigArchivLoeschenAusserhalb_Checked(object sender, RoutedEventArgs e)
    {
        // Values set by ZeigeKonfig are not an operator request and get no question.
        if (_zeige)
        {
            return;
        }
        // Ausschalten genügt ohne Rückfrage; freigeben muss der Bediener bestätigen.
        if (!Frage(string.Format(Texte.Partner_FreigabeFrage, App.Basisordner)))
        {
            // A declined question turns the release off again.
            KonfigArchivLoeschenAusserhalb.IsChecked = false;
        }
    }

    private string Freigabetext(Konfiguration konfig)
    {
        // A new configuration has no deletion log; otherwise up to 500 log entries are read and
        // the first one that grants or withdraws the release is taken.
        var letzte = konfig.Id == 0
            ? null
            : _speicher.Loeschungen(konfig.Id, 500).FirstOrDefault(e => e.Aktion is "Freigabe erteilt" or "Freigabe entzogen");
        // With such an entry, its action, time and user are shown; without one, the text names the
        // base folder the release concerns.
        return letzte is not null
            ? string.Format(Texte.Partner_FreigabeStand, letzte.AktionText, letzte.Zeit, letzte.Benutzer)
            : string.Format(Texte.Partner_OhneFreigabe, App.Basisordner);
    }

    private void KonfigLogordner_TextChanged(object sender, TextChangedEventArgs e) => ZeigeLogordnerHinweis();

    /// <summary>
    /// Zeigt, wohin das Lauflog geschrieben wird.
    /// </summary>
    private void ZeigeLogordnerHinweis()
    {
        string ordner;
        try
        {
            // Lauflog.Ordner gives the folder the run log goes to for the entered path; a path it
            // cannot use throws and is shown as "no path" in the critical colour.
            ordner = Lauflog.Ordner(Basispfad.Aufloesen(KonfigLogordner.Text, App.Basisordner), App.Basisordner);
        }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException)
        {
            LogordnerHinweis.SetResourceReference(TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
            LogordnerHinweis.Text = Texte.Partner_KeinPfad;
            return;
        }
        // A log folder inside the base folder is shown normally, one outside it in the caution
        // colour.
        if (Loeschschutz.IstImBasisordner(ordner, App.Basisordner))
        {
            LogordnerHinweis.SetResourceReference(TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
            LogordnerHinweis.Text = string.Format(Texte.Partner_Logs, ordner);
        }
        else
        {
            LogordnerHinweis.SetResourceReference(TextBlock.ForegroundProperty, "SystemFillColorCautionBrush");
            LogordnerHinweis.Text = string.Format(Texte.Partner_LogsAusserhalb, ordner);
        }
    }

    private void KonfigLogordnerWaehlen_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog { Title = Texte.Partner_LogordnerTitel };
        if (dialog.ShowDialog(Window.GetWindow(this)) == true)
        {
            KonfigLogordner.Text = dialog.FolderName;
        }
    }

    private void KonfigBenachrichtigung_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
        ZeigeBenachrichtigungHinweis();

    private void ZeigeBenachrichtigungHinweis()
    {
        // With nothing selected the default applies. "Aus" disables the recipient field.
        var art = KonfigBenachrichtigung.SelectedItem is Benachrichtigungsart a ? a : default;
        // The recipient field is disabled whenever notifications are off.
        KonfigEmpfaenger.IsEnabled = art != Benachrichtigungsart.Aus;
        if (art == Benachrichtigungsart.Aus)
        {
            BenachrichtigungHinweis.Text = "";
            return;
        }
        // The global configuration is read on every call to check whether mail sending is set up;
        // if not, the hint warns in the caution colour whatever the chosen type.
        var eingerichtet = _speicher.LadeGlobaleKonfiguration().VersandEingerichtet;
        BenachrichtigungHinweis.SetResourceReference(TextBlock.ForegroundProperty,
            eingerichtet ? "TextFillColorSecondaryBrush" : "SystemFillColorCautionBrush");
        // When sending is set up, "Immer" gets its own text and every other type that is not "Aus"
        // gets the error-only text.
        BenachrichtigungHinweis.Text = !eingerichtet
            ? Texte.Partner_SmtpFehlt
            : art == Benachrichtigungsart.Immer
                ? Texte.Partner_BenachrichtigungImmer
                : Texte.Partner_BenachrichtigungFehler;
    }

    /// <summary>
    /// Every refused action is shown as an error notice under the same title, with the reason as
    /// text.
    /// </summary>
    private static void Fehler(string text) => MainWindow.Hinweis(Texte.Partner_NichtMoeglich, text, InfoBarSeverity.Error);

    /// <summary>
    /// The question is shown with this page's window as owner.
    /// </summary>
    private bool Frage(string text) => MainWindow.Frage(text, Window.GetWindow(this));

    /// <summary>
    /// Ein Eintrag der Konfigurationsliste.
    /// </summary>
    /// <remarks>
    /// Der Suchtext ist neben den Anzeigefeldern aufgenommen, damit die Liste durchsucht werden
    /// kann.
    /// </remarks>
    public sealed record Eintrag(
        int Id,
        int PartnerId,
        string Titel,
        string Unterzeile,
        string Stand,
        Brush? Farbe,
        string Suchtext)
    {
        /// <summary>
        /// Gives title and subline as one plain line of text.
        /// </summary>
        public override string ToString() => $"{Titel}, {Unterzeile}";
    }

    /// <summary>
    /// Eintrag im Auswahlfeld der Partner; eine leere Kennung steht für „Alle“.
    /// </summary>
    private sealed record PartnerWahl(int? Id, string Name)
    {
        /// <summary>
        /// The partner name is the text of the entry.
        /// </summary>
        public override string ToString() => Name;
    }
}
