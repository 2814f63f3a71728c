/*
 * Shows up to 500 stored runs from App.Speicher as Laufeintrag items, reloading when the page
 * loads and when refresh is clicked. A double-click or the menu shows the selected run's message,
 * with an information or warning icon depending on success. The replay button and menu are enabled
 * only when KonverterSeite.NachstellbareDatei finds a file for the selected run. Replay navigates
 * to the converter page and passes it that run.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxraRix.EdiKonverter.Domain;
using Wpf.Ui.Controls;
using Button = Wpf.Ui.Controls.Button;
using MessageBox = System.Windows.MessageBox;

namespace IxraRix.EdiKonverter.Editor.Seiten;

public partial class VerlaufSeite : Page
{
    public VerlaufSeite()
    {
        InitializeComponent();
        Loaded += (_, _) => Lade();
    }

    private void Lade()
    {
        // ToList fixes the list as a snapshot until the next reload.
        Liste.ItemsSource = App.Speicher.Laeufe(null, 500).Select(l => new Laufeintrag(l)).ToList();
    }

    private void Aktualisieren_Click(object sender, RoutedEventArgs e) => Lade();

    private void Liste_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) => ZeigeMeldung();

    private void Meldung_Click(object sender, RoutedEventArgs e) => ZeigeMeldung();

    private void ZeigeMeldung()
    {
        // Nothing happens when no run is selected.
        if (Liste.SelectedItem is Laufeintrag eintrag)
            MessageBox.Show(Application.Current.MainWindow,
                eintrag.Meldung,
                string.Format(Texte.Verlauf_MeldungTitel, eintrag.KonfigId, eintrag.Ergebnis),
                MessageBoxButton.OK,
                eintrag.Erfolgreich ? MessageBoxImage.Information : MessageBoxImage.Warning);
    }

    private void Liste_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var mitDatei = Liste.SelectedItem is Laufeintrag eintrag
            && KonverterSeite.NachstellbareDatei(eintrag.Lauf) is not null;
        NachstellenKnopf.IsEnabled = mitDatei;
        NachstellenMenue.IsEnabled = mitDatei;
        // The missing-file tip appears only when a run is selected but has no replayable file.
        NachstellenKnopf.ToolTip = mitDatei || Liste.SelectedItem is null ? NachstellenTipp : Texte.Verlauf_DateiFehlt;
    }

    private static string NachstellenTipp => Texte.Verlauf_DenGewaehltenLaufIm;

    private void Nachstellen_Click(object sender, RoutedEventArgs e)
    {
        if (Liste.SelectedItem is not Laufeintrag eintrag)
            return;

        var konverter = App.Seiten.Hole<KonverterSeite>();
        // If MainWindow.Instanz is null, navigation is skipped, but the run is still passed on.
        MainWindow.Instanz?.Navigation.Navigate(typeof(KonverterSeite));
        konverter.StelleLaufNach(eintrag.Lauf);
    }
}
