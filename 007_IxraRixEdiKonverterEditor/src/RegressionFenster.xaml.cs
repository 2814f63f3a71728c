/*
 * Runs every stored regression test against the current converter definitions and lists the
 * results in this window. Pruefe does the work: it loads converters and tests on a background
 * task, builds one Pruefzeile per result with failures first, and sums up the run in the status
 * line. The check runs on load and again on the Erneut button, and the window stays disabled until
 * it finishes. Choosing a row enables the open button, and opening moves to the converter page and
 * shows that converter's tests.
 */
using System.Windows;
using System.Windows.Controls;
using IxraRix.EdiKonverter.Editor.Seiten;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Data.Sqlite;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Regressionsfenster: zeigt gespeicherte Regressionstests im Überblick und lässt sie wiederholen.
/// </summary>
public partial class RegressionFenster : Window
{
    public RegressionFenster()
    {
        InitializeComponent();
        Loaded += async (_, _) => await Pruefe();
    }

    /// <summary>
    /// Prüft im Hintergrund, ohne die Oberfläche zu blockieren.
    /// </summary>
    private async Task Pruefe()
    {
        // Clearing the list first keeps rows from an earlier run out of view while the new check
        // runs.
        Liste.ItemsSource = null;
        Statuszeile.Text = Texte.Regression_Pruefe;
        // Disabling the window blocks a second overlapping run and any open action until the
        // finally block re-enables it.
        IsEnabled = false;
        // Theme brushes are used when present, with fixed colours as fallback.
        var gruen = TryFindResource("SystemFillColorSuccessBrush") as System.Windows.Media.Brush
            ?? System.Windows.Media.Brushes.ForestGreen;
        var rot = TryFindResource("SystemFillColorCriticalBrush") as System.Windows.Media.Brush
            ?? System.Windows.Media.Brushes.Firebrick;

        try
        {
            // The store is read here on the UI thread and only the local is used inside the task.
            var speicher = App.Speicher;
            var (erg, ohneTests) = await Task.Run(() =>
            {
                var definitionen = speicher.AlleKonverter()
                    .ToDictionary(k => k.Name, k => k.Definition, StringComparer.OrdinalIgnoreCase);
                // A test whose converter name has no definition is checked against an empty
                // string.
                var ergebnisse = speicher.Regressionstests(null)
                    .Select(t => Regressionspruefung.Pruefe(t, definitionen.GetValueOrDefault(t.KonverterName, "")))
                    .ToList();
                var mitTests = ergebnisse.Select(r => r.Test.KonverterName).ToHashSet(StringComparer.OrdinalIgnoreCase);
                // Counts converters that have no test at all, e.g. five converters with tests on
                // three gives 2.
                return (ergebnisse, ohneTests: definitionen.Keys.Count(k => !mitTests.Contains(k)));
            });

            // False sorts before true, so failed tests come first, then by converter name ignoring
            // case.
            Liste.ItemsSource = erg
                .OrderBy(r => r.Bestanden).ThenBy(r => r.Test.KonverterName, StringComparer.OrdinalIgnoreCase)
                .Select(r =>
                {
                    var konverter = r.Test.KonverterName;
                    var name = r.Test.Name;
                    // A Befunde outcome gets "!" and its reason, any other failure gets "✗" and
                    // the deviation.
                    var status = r.Bestanden ? "✓" : r.Ausgang == Testausgang.Befunde ? "!" : "✗";
                    var hinweis = r.Bestanden ? Texte.Regression_Bestanden
                        : r.Ausgang == Testausgang.Befunde ? r.Grund ?? ""
                        : $"{r.Abweichung}";
                    return new Pruefzeile(konverter, name, status, hinweis, r.Bestanden ? gruen : rot);
                })
                .ToList();

            var falsch = erg.Count(r => !r.Bestanden);
            // Zero gives no hint, one uses the singular text, more formats the count in.
            var hinweis = ohneTests == 0 ? ""
                : ohneTests == 1 ? Texte.Regression_EinerOhneTests
                : string.Format(Texte.Regression_MehrereOhneTests, ohneTests);
            Statuszeile.Text = erg.Count == 0
                ? Texte.Regression_KeineTests
                : falsch == 0
                    ? string.Format(Texte.Regression_AlleBestanden, erg.Count, hinweis)
                    : string.Format(Texte.Regression_Abweichend, falsch, erg.Count, hinweis);
            Statuszeile.Foreground = falsch > 0 ? rot : (System.Windows.Media.Brush)FindResource("TextFillColorPrimaryBrush");
        }
        catch (Exception ex) when (ex is InvalidOperationException or SqliteException)
        {
            Statuszeile.Text = string.Format(Texte.Regression_Gescheitert, ex.Message);
        }
        finally
        {
            IsEnabled = true;
        }
    }

    private async void Erneut_Click(object sender, RoutedEventArgs e) => await Pruefe();

    private void Liste_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
        OeffnenKnopf.IsEnabled = Liste.SelectedItem is Pruefzeile;

    private void Liste_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) => Oeffne();

    private void Oeffnen_Click(object sender, RoutedEventArgs e) => Oeffne();

    /// <summary>
    /// Blättert zur Konverterseite und zeigt dort die Tests des gewählten Konverters;
    /// gelingt das, schließt sich das Fenster.
    /// </summary>
    private void Oeffne()
    {
        if (Liste.SelectedItem is not Pruefzeile p) return;
        MainWindow.Instanz?.Navigation.Navigate(typeof(KonverterSeite), null);
        // The window closes only if the converter page reports it could show the tests.
        if (App.Seiten.Hole<KonverterSeite>().ZeigeTests(p.Konverter)) Close();
    }

    private void Schliessen_Click(object sender, RoutedEventArgs e) => Close();
}
