/*
 * Lets the user find, create, save and delete trading partners, and lists the configurations that
 * belong to the selected partner. The constructor fills the list and shows the first stored
 * partner. Each selection change then goes through ZeigePartner, which sets _partner, the form
 * fields and the button states, and reloads the configuration rows. While a list reload sets
 * SelectedItem from code, _lade is true, so the selection handler does not show a partner at that
 * moment. Clicking a configuration row, or creating a configuration, hands over to the shared
 * KonfigurationSeite and navigates to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Controls;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Editor.Seiten;

public partial class PartnerSeite : Page
{
    private readonly IKonfigurationsSpeicher _speicher = App.Speicher;
    private Partner? _partner;
    /// <summary>
    /// True only while LadePartnerListe replaces ItemsSource and SelectedItem.
    /// </summary>
    private bool _lade;

    public PartnerSeite()
    {
        InitializeComponent();

        var partner = _speicher.AllePartner().FirstOrDefault();
        LadePartnerListe(partner?.Id);
        ZeigePartner(partner);
    }

    private void Seite_Loaded(object sender, RoutedEventArgs e)
    {
        Seitenscroll.SchalteAb(this);
        LadeKonfigZeilen();
    }

    // ------------------------------------------------------------ Partner

    private void LadePartnerListe(int? auswahl = null)
    {
        // An empty search matches every partner. Otherwise the company name is compared without
        // regard to case, and the GLN is compared exactly.
        var suche = PartnerSuche.Text.Trim();
        var liste = _speicher.AllePartner()
            .Where(p => suche.Length == 0
                        || p.Firmenname.Contains(suche, StringComparison.OrdinalIgnoreCase)
                        || p.Gln.Contains(suche, StringComparison.Ordinal))
            .ToList();

        _lade = true;
        PartnerListe.ItemsSource = liste;
        // Selects the partner with the given id. Nothing is selected when the id is null or that
        // partner is filtered out.
        PartnerListe.SelectedItem = liste.FirstOrDefault(p => p.Id == auswahl);
        _lade = false;
    }

    private void PartnerSuche_TextChanged(object sender, TextChangedEventArgs e)
    {
        LadePartnerListe(_partner?.Id);
    }

    private void PartnerListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A selection set by a list reload is ignored, and so is a cleared selection.
        if (!_lade && PartnerListe.SelectedItem is Partner partner)
        {
            ZeigePartner(partner);
        }
    }

    private void ZeigePartner(Partner? partner)
    {
        _partner = partner;
        PartnerFirma.Text = partner?.Firmenname ?? "";
        PartnerGln.Text = partner?.Gln ?? "";
        // A partner with Id 0 exists only in the form and has not been saved yet.
        PartnerTitel.Text = partner == null ? Texte.Partner_KeinPartner
            : partner.Id == 0 ? Texte.Partner_NeuerPartner
            : partner.Firmenname;
        PartnerKarte.IsEnabled = partner != null;
        // Configurations need a stored partner id, so the button is off for a new or missing
        // partner.
        KonfigNeuButton.IsEnabled = partner is { Id: > 0 };
        LadeKonfigZeilen();
    }

    private void PartnerNeu_Click(object sender, RoutedEventArgs e)
    {
        LadePartnerListe();
        ZeigePartner(new Partner());
        PartnerFirma.Focus();
    }

    private void PartnerSpeichern_Click(object sender, RoutedEventArgs e)
    {
        // Whether the partner is new is decided before saving. After a successful save, the list
        // reselects inhalt.Id.
        var neu = _partner is not { Id: > 0 };
        var inhalt = new Partner
        {
            Id = _partner?.Id ?? 0,
            Firmenname = PartnerFirma.Text.Trim(),
            Gln = PartnerGln.Text.Trim()
        };

        try
        {
            _speicher.SpeicherePartner(inhalt);
        }
        catch (InvalidOperationException ausnahme)
        {
            Fehler(ausnahme.Message);
            return;
        }

        LadePartnerListe(inhalt.Id);
        // A new partner goes through ZeigePartner, so its title, buttons and configuration rows
        // are refreshed. An existing partner only updates _partner and the title.
        if (neu)
        {
            ZeigePartner(inhalt);
        }
        else
        {
            _partner = inhalt;
            PartnerTitel.Text = inhalt.Firmenname;
        }

        MainWindow.Hinweis(string.Format(Texte.Partner_Gespeichert, inhalt.Firmenname));
    }

    private void PartnerLoeschen_Click(object sender, RoutedEventArgs e)
    {
        // With no partner, or one that has never been saved, there is nothing to delete, so the
        // form is simply cleared.
        if (_partner is not { Id: > 0 } partner)
        {
            ZeigePartner(null);
            return;
        }

        if (!Frage(string.Format(Texte.Partner_LoeschenFrage, partner)))
        {
            return;
        }

        try
        {
            _speicher.LoeschePartner(partner.Id);
        }
        catch (InvalidOperationException ausnahme)
        {
            // The store's message is followed by a hint to remove the partner's configurations
            // first.
            Fehler(ausnahme.Message + Texte.Partner_ZuerstKonfigurationen);
            return;
        }

        LadePartnerListe();
        ZeigePartner(null);
        MainWindow.Hinweis(string.Format(Texte.Partner_Geloescht, partner.Firmenname));
    }

    private void PartnerGln_TextChanged(object sender, TextChangedEventArgs e)
    {
        Glnhinweis.Zeige(PartnerGln.Text, GlnHinweis);
    }

    // ------------------------------------------------------------ Konfig-Zeilen

    private void LadeKonfigZeilen()
    {
        // Without a saved partner the list is emptied. The message is blank when no partner is
        // selected, and asks the user to save first when the partner is new.
        if (_partner is not { Id: > 0 } partner)
        {
            KonfigZeilen.ItemsSource = null;
            KeineKonfigurationen.Text = _partner == null ? "" : Texte.Partner_ErstSpeichern;
            KeineKonfigurationen.Visibility = Visibility.Visible;
            return;
        }

        var zeilen = _speicher.AlleKonfigurationen()
            .Where(k => k.PartnerId == partner.Id)
            .Select(Zeile)
            .ToList();

        KonfigZeilen.ItemsSource = zeilen;
        KeineKonfigurationen.Text = zeilen.Count == 0 ? Texte.Partner_NochKeineKonfiguration : "";
        KeineKonfigurationen.Visibility = zeilen.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private static KonfigZeile Zeile(Konfiguration k)
    {
        // At most one run is requested. If there are none, the text says no run has happened yet;
        // otherwise it shows the run's time with ✓ for success or ✗ for failure.
        var letzter = App.Speicher.Laeufe(k.Id, 1).Select(l => new Laufeintrag(l)).FirstOrDefault();
        var stand = letzter == null
            ? Texte.Konfig_NochKeinLauf
            : string.Format(Texte.Konfig_LetzterLauf, letzter.Zeit, letzter.Erfolgreich ? "✓" : "✗");

        return new KonfigZeile(
            k.Id,
            $"#{k.Id}",
            k.Richtung.ToString(),
            k.KonverterName,
            k.Eingabedatei + "  →  " + k.Ausgabedatei,
            stand,
            KonfigurationSeite.Farbe(letzter));
    }

    private void Zeile_Click(object sender, RoutedEventArgs e)
    {
        // The row's Tag carries the configuration id.
        if (sender is FrameworkElement { Tag: int id })
        {
            App.Seiten.Hole<KonfigurationSeite>().Zeige(id);
            MainWindow.Instanz?.Navigation.Navigate(typeof(KonfigurationSeite));
        }
    }

    private void KonfigNeu_Click(object sender, RoutedEventArgs e)
    {
        if (_partner is not { Id: > 0 } partner)
        {
            return;
        }

        App.Seiten.Hole<KonfigurationSeite>().Neu(partner.Id);
        MainWindow.Instanz?.Navigation.Navigate(typeof(KonfigurationSeite));
    }

    private async void ZeileRun_Click(object sender, RoutedEventArgs e)
    {
        // Marks the routed click as handled, so handlers further up the element tree don't also
        // receive it.
        e.Handled = true;
        if (sender is not FrameworkElement { Tag: int id } knopf)
        {
            return;
        }

        // The button stays disabled while the run is awaited and is enabled again in finally, even
        // if Starte throws. The rows are reloaded only after a run that did not throw.
        knopf.IsEnabled = false;
        try
        {
            await App.Seiten.Hole<KonfigurationSeite>().Starte(id);
        }
        finally
        {
            knopf.IsEnabled = true;
        }

        LadeKonfigZeilen();
    }

    private static void Fehler(string text)
    {
        MainWindow.Hinweis(Texte.Partner_NichtMoeglich, text, InfoBarSeverity.Error);
    }

    private bool Frage(string text)
    {
        return MainWindow.Frage(text, Window.GetWindow(this));
    }

    /// <summary>Eine Zeile in der Liste der Konfigurationen eines Partners.</summary>
    public sealed record KonfigZeile(
        int Id,
        string Nummer,
        string Richtung,
        string Konverter,
        string Muster,
        string Stand,
        Brush Farbe)
    {
        public override string ToString()
        {
            return $"{Nummer} {Richtung} {Konverter}, {Stand}";
        }
    }
}
