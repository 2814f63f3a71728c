using System;
using System.IO;
using System.Windows;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Der Start des Editors: Einstellungen, Speicher, Sprache, Vorlieben, Lizenz, dann das Hauptfenster.
/// Hält, was die Seiten lesen.
/// </summary>
public partial class App : Application
{
    /// <summary>Liefert die Seiten der Navigation, jede nur einmal.</summary>
    public static Seitenanbieter Seiten { get; } = new();

    public static IKonfigurationsSpeicher Speicher { get; private set; } = null!;

    public static string Basisordner { get; private set; } = "";

    public static string Datenbank { get; private set; } = "";

    public static string Lizenzdatei { get; private set; } = "";

    public static Editorvorlieben Vorlieben { get; private set; } = new();

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // Until the main window exists, closing a message box or the licence window must not end
        // the program.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;

        var einstellungen = Einstellungen.Lade();
        Basisordner = einstellungen.Basisordner;
        Datenbank = einstellungen.Datenbank;
        Lizenzdatei = einstellungen.Lizenzdatei;

        // The pages read the store in their field initialisers, so it is open before any page exists.
        SqliteKonfigurationsSpeicher speicher;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Datenbank)!);
            speicher = new SqliteKonfigurationsSpeicher(Datenbank);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException
                                       or Microsoft.Data.Sqlite.SqliteException)
        {
            MessageBox.Show(string.Format(Texte.App_DatenbankNichtOffen, Datenbank) + Environment.NewLine + Environment.NewLine
                + string.Format(Texte.App_Ursache, ex.Message), Texte.Produktname, MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown(1);
            return;
        }
        Speicher = speicher;

        // Die Sprache gilt ab dem ersten Fenster; eine Änderung wirkt erst nach einem Neustart.
        Sprache.Setze(Speicher.LadeGlobaleKonfiguration().Sprache);
        Vorlieben = Editorvorlieben.Lade();

        // An older database was migrated; its backup is named once.
        if (speicher.Sicherung is not null)
        {
            MessageBox.Show(string.Format(Texte.App_DatenbankAktualisiertText, speicher.Sicherung), Texte.App_DatenbankAktualisiert,
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // Without a valid licence the licence window comes first; "Beenden" ends the program.
        if (!Lizenz.Pruefe(Lizenzdatei).Gueltig && new LizenzFenster().ShowDialog() != true)
        {
            Shutdown();
            return;
        }

        MainWindow = new MainWindow();
        // Closing the main window ends the program; the restart after a language change relies on it.
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        MainWindow.Show();
    }
}
