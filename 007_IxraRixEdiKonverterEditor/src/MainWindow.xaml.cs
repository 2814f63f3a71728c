using System;
using System.Windows;
using System.Windows.Threading;
using Wpf.Ui;
using Wpf.Ui.Controls;
using Wpf.Ui.Appearance;

using IxraRix.EdiKonverter.Editor.Seiten;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Hüllt nur die Navigation ein, verarbeitet nichts.
/// </summary>
public partial class MainWindow : FluentWindow
{
    /// <summary>
    /// Set in the constructor; until then Hinweis does nothing and Instanz is null.
    /// </summary>
    private static MainWindow? _instanz;

    /// <summary>Das Hauptfenster; ohne Fenster keine Meldung.</summary>
    public static MainWindow? Instanz => _instanz;

    /// <summary>
    /// Ob das Fenster gerade dem Farbschema von Windows folgt.
    /// </summary>
    private bool _folgtSystem;

    /// <summary>
    /// Shared by all messages; each new Hinweis restarts it.
    /// </summary>
    private readonly DispatcherTimer _ausblenden = new() { Interval = TimeSpan.FromSeconds(6) };

    public MainWindow()
    {
        InitializeComponent();
        _instanz = this;

        Navigation.SetPageProviderService(App.Seiten);

        // Der Hinweis ist nur ein Hinweis: er räumt sich selbst, zugleich schließt die Schaltfläche ihn.
        _ausblenden.Tick += (_, _) => { Hinweisleiste.IsOpen = false; _ausblenden.Stop(); };

        // Theme and first page are set only once the window has loaded; the partner page comes
        // first.
        Loaded += (_, _) =>
        {
            SetzeFarbschema(App.Vorlieben.Farbschema);
            Navigation.Navigate(typeof(PartnerSeite));
        };
    }

    /// <summary>
    /// Meldung im einzigen Hinweisfeld, überschreibend.
    /// Meldungen außer Fehlern räumen sich nach einigen Sekunden wieder; <paramref name="permanent"/> behält sie stehen,
    /// <paramref name="ausklingend"/> räumt auch einen Fehler. Schließen schafft sie sofort aus dem Weg.
    /// </summary>
    public static void Hinweis(string titel, string text = "", InfoBarSeverity art = InfoBarSeverity.Success,
        bool permanent = false, bool ausklingend = false)
    {
        if (_instanz is not { } fenster)
        {
            return;
        }
        // Stopping first keeps the timeout of an earlier message from closing this one early.
        fenster._ausblenden.Stop();
        fenster.Hinweisleiste.Title = titel;
        fenster.Hinweisleiste.Message = text;
        fenster.Hinweisleiste.Severity = art;
        fenster.Hinweisleiste.IsOpen = true;
        // Errors stay open until the user closes them, unless they are to fade out.
        if (!permanent && (art != InfoBarSeverity.Error || ausklingend))
        {
            fenster._ausblenden.Start();
        }
    }

    /// <summary>Eine Ja/Nein-Frage an den Benutzer.</summary>
    public static bool Frage(string text, Window? besitzer = null) =>
        System.Windows.MessageBox.Show(besitzer ?? Application.Current.MainWindow, text, Texte.Produktname,
            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes;

    public void SetzeFarbschema(string modus)
    {
        // Leaving a previous system watch active would let Windows override a fixed choice made
        // now.
        if (_folgtSystem)
        {
            SystemThemeWatcher.UnWatch(this);
            _folgtSystem = false;
        }

        if (modus == "System")
        {
            var system = ApplicationThemeManager.GetSystemTheme();
            // Besides Dark, the system themes from HC2 through CapturedMotion count as dark; all
            // others get light.
            bool dunkel = system is SystemTheme.Dark or (>= SystemTheme.HC2 and <= SystemTheme.CapturedMotion);
            ApplicationThemeManager.Apply(dunkel ? ApplicationTheme.Dark : ApplicationTheme.Light, WindowBackdropType.Mica);
            // Keeps following later Windows theme changes; _folgtSystem records this so the next
            // call can end it.
            SystemThemeWatcher.Watch(this, WindowBackdropType.Mica, true);
            _folgtSystem = true;
        }
        else
        {
            // Every mode other than "Dunkel", unknown values included, becomes light.
            ApplicationThemeManager.Apply(
                modus == "Dunkel" ? ApplicationTheme.Dark : ApplicationTheme.Light,
                WindowBackdropType.Mica);
        }
    }

    /// <summary>
    /// Ungespeicherte Änderungen am Konverter gehen nicht mit dem Fenster verloren: vor dem
    /// Schließen wird gefragt.
    /// </summary>
    private void Fenster_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Closing is cancelled whenever the converter page does not agree to it.
        if (!App.Seiten.Hole<KonverterSeite>().FrageSpeichern())
        {
            e.Cancel = true;
        }
    }
}
