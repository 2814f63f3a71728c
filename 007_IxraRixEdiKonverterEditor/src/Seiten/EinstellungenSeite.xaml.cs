/*
 * Code-behind for a WPF page that shows and edits the program-wide settings: colour scheme,
 * language, log retention, mail sending, sample data and licence. The constructor fills every
 * control from `App` state, and the `Checked` handlers ignore that initial filling through their
 * `IsLoaded` guard. Each save handler reloads the stored global configuration from `App.Speicher`,
 * changes only its own fields, saves and then redraws its section. Failures are reported through
 * `MainWindow.Hinweis` instead of being thrown. `LiesSmtp` is shared by saving the mail settings
 * and sending a test mail, so both see the same values from the form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using Wpf.Ui.Controls;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>
/// Einstellungen: Die <em>globalen</em> Einstellungen – Farbschema, Sprache, Protokoll, Versand, Datenbank und Lizenz.
/// Bewusst nicht die Einstellungen einer einzelnen Konfiguration: Farbschema und Datenbank sind von der
/// Oberfläche, Protokolldauer gilt für alle Konfigurationen.
/// </summary>
public partial class EinstellungenSeite : Page
{
    /// <summary>
    /// Runs before the page is loaded, so the `IsChecked` assignments below raise `Checked` events
    /// that the handlers skip because `IsLoaded` is still false.
    /// </summary>
    public EinstellungenSeite()
    {
        InitializeComponent();

        DatenbankPfad.Text = App.Datenbank;
        Version.Text = string.Format(Texte.Einstellungen_Version, typeof(App).Assembly.GetName().Version);

        // Die Beispiele leben im Wurzelordner neben dem Programm.
        string beispiele = Beispiele.Pfad(App.Basisordner);
        // When the sample file is missing, the path is shown inside the "not present" text and the
        // button below is disabled, so `BeispieleUebernehmen_Click` is only reachable while the
        // file exists.
        BeispielePfad.Text = File.Exists(beispiele)
            ? beispiele
            : string.Format(Texte.Einstellungen_NichtVorhanden, beispiele);
        BeispieleKnopf.IsEnabled = File.Exists(beispiele);

        // Loaded once here and used both for the logging and mail sections and for preselecting
        // the language.
        var konfiguration = App.Speicher.LadeGlobaleKonfiguration();
        ZeigeGlobaleKonfiguration(konfiguration);
        ZeigeSmtp(konfiguration);
        ZeigeLizenz(Lizenz.Pruefe(App.Lizenzdatei));

        // Any stored value other than "Hell" or "Dunkel", including an empty or unknown one,
        // selects the system option.
        RadioButton auswahl = App.Vorlieben.Farbschema switch
        {
            "Hell" => ThemaHell,
            "Dunkel" => ThemaDunkel,
            _ => ThemaSystem,
        };
        auswahl.IsChecked = true;

        // Likewise, only "de" and "en" map to a language button; anything else selects the Windows
        // default.
        RadioButton sprache = konfiguration.Sprache switch
        {
            "de" => SpracheDeutsch,
            "en" => SpracheEnglisch,
            _ => SpracheWindows,
        };
        sprache.IsChecked = true;
    }

    private void Seite_Loaded(object sender, RoutedEventArgs e) => Seitenscroll.SchalteAb(this);

    /// <summary>
    /// Die Sprache wirkt erst nach einem Neustart – den bietet die Oberfläche nach dem Speichern an.
    /// </summary>
    private void Sprache_Checked(object sender, RoutedEventArgs e)
    {
        // Skips the event raised while the constructor preselects a button, and any sender whose
        // `Tag` is not a string.
        if (!IsLoaded || sender is not RadioButton { Tag: string sprache })
        {
            return;
        }

        // Loads a fresh copy so that settings saved elsewhere on this page since construction are
        // not overwritten with older values.
        GlobaleKonfiguration konfiguration = App.Speicher.LadeGlobaleKonfiguration();
        // Re-checking the language already stored neither saves nor asks about a restart.
        if (konfiguration.Sprache == sprache)
        {
            return;
        }

        konfiguration.Sprache = sprache;
        try
        {
            App.Speicher.SpeichereGlobaleKonfiguration(konfiguration);
        }
        catch (InvalidOperationException ex)
        {
            // On a failed save the method returns before the restart question, so the program is
            // never restarted with the old language.
            MainWindow.Hinweis(Texte.Einstellungen_NichtGespeichert, ex.Message, InfoBarSeverity.Error);
            return;
        }

        if (MainWindow.Frage(Texte.Einstellungen_Neustart))
        {
            // Fenster schließen und, wenn es wirklich zu ist, neu starten.
            Window fenster = Application.Current.MainWindow;
            fenster.Close();
            // `IsVisible` still true means the close was cancelled; then no second instance is
            // started. If `Environment.ProcessPath` is null, the window closes without a restart.
            if (!fenster.IsVisible)
            {
                string? programm = Environment.ProcessPath;
                if (programm is not null)
                {
                    Process.Start(new ProcessStartInfo(programm) { UseShellExecute = true });
                }
            }
        }
        else
        {
            MainWindow.Hinweis(Texte.Einstellungen_SpracheGespeichert, Texte.Einstellungen_SpracheHinweis);
        }
    }

    /// <summary>
    /// Farbschema sofort umschalten und in den Vorlieben merken.
    /// </summary>
    private void Thema_Checked(object sender, RoutedEventArgs e)
    {
        if (!IsLoaded || sender is not RadioButton { Tag: string farbschema })
        {
            return;
        }

        // Applied to the running window first, so the new scheme is visible even if persisting it
        // below fails.
        MainWindow.Instanz?.SetzeFarbschema(farbschema);

        App.Vorlieben.Farbschema = farbschema;
        // `Speichere` returns an error text or null; a failure only warns, and the scheme stays
        // active for this session.
        string? fehler = App.Vorlieben.Speichere();
        if (fehler is not null)
        {
            MainWindow.Hinweis(Texte.Einstellungen_FarbschemaNichtGespeichert, $"{Editorvorlieben.Pfad}: {fehler}", InfoBarSeverity.Warning);
        }
    }

    /// <summary>
    /// Opens Explorer with the database file selected; the path is quoted so spaces in it keep it
    /// one argument.
    /// </summary>
    private void ImExplorer_Click(object sender, RoutedEventArgs e)
        => Process.Start("explorer.exe", $"/select,\"{App.Datenbank}\"");

    private void ZeigeLizenz(Lizenzstatus status)
    {
        // A valid licence gives two lines, validity with machine and then modules; an invalid one
        // gives a cross followed by the reason.
        LizenzStatus.Text = status.Gueltig
            ? $"{string.Format(Texte.Einstellungen_LizenzGueltig, status.GueltigBis, status.Maschine)}{Environment.NewLine}{string.Format(Texte.Einstellungen_LizenzModule, status.Modultext)}"
            : $"✗ {status.Grund}";
        // A resource reference rather than a fixed brush, so the colour follows a later switch of
        // the colour scheme.
        LizenzStatus.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty,
            status.Gueltig ? "SystemFillColorSuccessBrush" : "SystemFillColorCriticalBrush");
        LizenzPfad.Text = string.Format(Texte.Einstellungen_Rechnername, App.Lizenzdatei, Environment.MachineName);
    }

    /// <summary>
    /// Die vom Verkäufer ausgestellte Lizenzdatei einspielen.
    /// </summary>
    private void LizenzEinspielen_Click(object sender, RoutedEventArgs e)
    {
        OpenFileDialog dialog = new()
        {
            Title = Texte.Lizenz_DialogTitel,
            Filter = Texte.Lizenz_Filter,
        };
        if (dialog.ShowDialog(Window.GetWindow(this)) != true)
        {
            return;
        }

        // Only a valid result updates the displayed status; on failure the previously shown
        // licence stays on screen.
        Lizenzstatus ergebnis = Lizenz.Einspielen(dialog.FileName, App.Lizenzdatei);
        if (!ergebnis.Gueltig)
        {
            MainWindow.Hinweis(Texte.Einstellungen_LizenzNichtEingespielt, ergebnis.Grund, InfoBarSeverity.Error);
            return;
        }

        ZeigeLizenz(ergebnis);
        MainWindow.Hinweis(Texte.Einstellungen_LizenzEingespielt, ergebnis.ToString());
    }

    private void ZeigeGlobaleKonfiguration(GlobaleKonfiguration konfiguration)
    {
        ProtokollTage.Text = konfiguration.ProtokollTage.ToString();
        // Zero gets its own "never" wording; any other value is inserted as the day count.
        ProtokollHinweis.Text = konfiguration.ProtokollTage == 0
            ? Texte.Einstellungen_ProtokollNie
            : string.Format(Texte.Einstellungen_ProtokollTage, konfiguration.ProtokollTage);
    }

    /// <summary>
    /// Übernimmt die mitgelieferten Beispiele – Partner, Konverter und Konfigurationen – in den Speicher.
    /// </summary>
    private void BeispieleUebernehmen_Click(object sender, RoutedEventArgs e)
    {
        // Anything other than an explicit Yes cancels without touching the store.
        if (System.Windows.MessageBox.Show(Window.GetWindow(this),
            Texte.Einstellungen_BeispieleFrage,
            Texte.Einstellungen_BeispieleUebernehmenTitel,
            System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
        {
            return;
        }

        Beispieluebernahme uebernommen;
        try
        {
            uebernommen = Beispiele.Uebernimm(Beispiele.Pfad(App.Basisordner), App.Speicher);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException or SqliteException)
        {
            // Only file, access, SQLite and invalid-operation errors are reported here; other
            // exceptions are not caught.
            MainWindow.Hinweis(Texte.Einstellungen_BeispieleNichtUebernommen, ex.Message, InfoBarSeverity.Error);
            return;
        }

        // When nothing was taken over, an informational notice is shown instead of a success
        // message.
        if (uebernommen.Nichts)
        {
            MainWindow.Hinweis(Texte.Einstellungen_BeispieleVorhanden, Texte.Einstellungen_BeispieleVorhandenText, InfoBarSeverity.Informational);
            return;
        }

        // Only non-empty categories produce a part; for example, two partners and one converter
        // give two parts joined by the dot separator.
        var teile = new List<string>();
        if (uebernommen.Partner.Count > 0)
        {
            teile.Add(string.Format(Texte.Einstellungen_TeilPartner, string.Join(", ", uebernommen.Partner)));
        }

        if (uebernommen.Konverter.Count > 0)
        {
            teile.Add(string.Format(Texte.Einstellungen_TeilKonverter, string.Join(", ", uebernommen.Konverter)));
        }

        if (uebernommen.Konfigurationen.Count > 0)
        {
            teile.Add(string.Format(Texte.Einstellungen_TeilKonfigurationen, string.Join(", ", uebernommen.Konfigurationen)));
        }

        MainWindow.Hinweis(Texte.Einstellungen_BeispieleUebernommen, string.Join("   ·   ", teile));
    }

    private void GlobaleKonfigurationSpeichern_Click(object sender, RoutedEventArgs e)
    {
        // Anything that is not a whole number is rejected before loading; a negative number passes
        // this check, is saved, and skips the cleanup below.
        if (!int.TryParse(ProtokollTage.Text.Trim(), out int tage))
        {
            MainWindow.Hinweis(Texte.Einstellungen_NichtGespeichert, Texte.Einstellungen_GanzeZahl, InfoBarSeverity.Error);
            return;
        }

        GlobaleKonfiguration konfiguration = App.Speicher.LadeGlobaleKonfiguration();
        konfiguration.ProtokollTage = tage;
        try
        {
            App.Speicher.SpeichereGlobaleKonfiguration(konfiguration);
        }
        catch (InvalidOperationException ex)
        {
            MainWindow.Hinweis(Texte.Einstellungen_NichtGespeichert, ex.Message, InfoBarSeverity.Error);
            return;
        }

        // Wer eine kürzere Dauer wählt, will den Platz freimachen – deshalb gleich aufräumen.
        int geloescht = tage > 0 ? App.Speicher.LoescheLaeufeVor(DateTime.Now.AddDays(-tage)) : 0;

        ZeigeGlobaleKonfiguration(konfiguration);
        // The detail names the deleted run count only when it is above zero; with zero days or
        // nothing older than the cutoff it stays empty.
        MainWindow.Hinweis(Texte.Einstellungen_Gespeichert,
            geloescht > 0 ? string.Format(Texte.Einstellungen_Geloescht, geloescht) : "");
    }

    private void ZeigeSmtp(GlobaleKonfiguration konfiguration)
    {
        (konfiguration.Versandart == Versandart.Graph ? VersandGraph : VersandSmtp).IsChecked = true;
        // Called explicitly because setting a radio button that is already checked raises no
        // `Checked` event, and the panels would otherwise keep their old visibility.
        ZeigeVersandart();
        SmtpServer.Text = konfiguration.SmtpServer;
        SmtpPort.Text = konfiguration.SmtpPort.ToString();
        SmtpVerschluesselung.IsChecked = konfiguration.SmtpVerschluesselung;
        SmtpBenutzer.Text = konfiguration.SmtpBenutzer;
        GraphTenantId.Text = konfiguration.GraphTenantId;
        GraphClientId.Text = konfiguration.GraphClientId;
        Absenderadresse.Text = konfiguration.Absenderadresse;

        // Die Kennwörter kehren nie in die Oberfläche zurück – nur ob sie gespeichert sind.
        SmtpKennwort.Password = "";
        // The placeholder only signals that a password exists; an empty box on save therefore
        // means "keep", as `LiesSmtp` relies on.
        SmtpKennwort.PlaceholderText = konfiguration.SmtpKennwort.Length > 0 ? Texte.Einstellungen_SmtpKennwortGespeichert : "";
        GraphClientSecret.Password = "";
        GraphClientSecret.PlaceholderText = konfiguration.GraphClientSecret.Length > 0 ? Texte.Einstellungen_SmtpKennwortGespeichert : "";
    }

    /// <summary>Die gewählte Versandart; ohne Wahl von Graph gilt SMTP.</summary>
    private Versandart GewaehlteVersandart => VersandGraph.IsChecked == true ? Versandart.Graph : Versandart.Smtp;

    private void Versandart_Checked(object sender, RoutedEventArgs e) => ZeigeVersandart();

    /// <summary>Die Reihe der Gegenstelle, die nicht angesprochen wird, bleibt ausgeblendet.</summary>
    private void ZeigeVersandart()
    {
        // Exactly one of the two field groups is visible at any time.
        bool graph = GewaehlteVersandart == Versandart.Graph;
        GraphFelder.Visibility = graph ? Visibility.Visible : Visibility.Collapsed;
        SmtpFelder.Visibility = graph ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Liest die Versandeinstellungen aus der Oberfläche; <c>null</c>, wenn der SMTP-Port keine Zahl ist.</summary>
    private GlobaleKonfiguration? LiesSmtp()
    {
        // Starts from the stored configuration so that stored passwords and unrelated fields such
        // as language and log days survive.
        GlobaleKonfiguration konfiguration = App.Speicher.LadeGlobaleKonfiguration();
        // An unparsable port is only an error when SMTP is selected; with Graph selected, for
        // example "abc" in the field, the stored port is kept and no message appears.
        if (int.TryParse(SmtpPort.Text.Trim(), out int port))
        {
            konfiguration.SmtpPort = port;
        }
        else if (GewaehlteVersandart == Versandart.Smtp)
        {
            MainWindow.Hinweis(Texte.Einstellungen_NichtGespeichert, Texte.Einstellungen_PortZahl, InfoBarSeverity.Error);
            return null;
        }

        konfiguration.Versandart = GewaehlteVersandart;
        konfiguration.SmtpServer = SmtpServer.Text.Trim();
        konfiguration.SmtpVerschluesselung = SmtpVerschluesselung.IsChecked == true;
        konfiguration.SmtpBenutzer = SmtpBenutzer.Text.Trim();
        konfiguration.GraphTenantId = GraphTenantId.Text.Trim();
        konfiguration.GraphClientId = GraphClientId.Text.Trim();
        konfiguration.Absenderadresse = Absenderadresse.Text.Trim();

        // Leer gelassene Kennwörter bleiben wie sie sind – nur Eingetragenes wird übernommen.
        if (SmtpKennwort.Password.Length > 0)
        {
            konfiguration.SmtpKennwort = SmtpKennwort.Password;
        }

        // Runs after the password is taken over, so even a newly typed password is discarded when
        // the user field is empty.
        if (konfiguration.SmtpBenutzer.Length == 0)
        {
            // Ohne Benutzer wird auch nicht erst angemeldet, also auch kein Kennwort behalten.
            konfiguration.SmtpKennwort = "";
        }

        // The Graph secret follows the same keep-unless-entered rule, independent of the SMTP
        // user.
        if (GraphClientSecret.Password.Length > 0)
        {
            konfiguration.GraphClientSecret = GraphClientSecret.Password;
        }

        return konfiguration;
    }

    private void SmtpSpeichern_Click(object sender, RoutedEventArgs e)
    {
        // A null result has already been reported to the user by `LiesSmtp`.
        GlobaleKonfiguration? konfiguration = LiesSmtp();
        if (konfiguration is null)
        {
            return;
        }

        try
        {
            App.Speicher.SpeichereGlobaleKonfiguration(konfiguration);
        }
        catch (InvalidOperationException ex)
        {
            MainWindow.Hinweis(Texte.Einstellungen_NichtGespeichert, ex.Message, InfoBarSeverity.Error);
            return;
        }

        // Redrawing clears both password boxes and switches their placeholders to "stored" where a
        // value now exists.
        ZeigeSmtp(konfiguration);
        MainWindow.Hinweis(Texte.Einstellungen_Gespeichert, "");
    }

    /// <summary>
    /// Sendet eine Testmail an die Absenderadresse – über dieselbe Mailweiche wie die Zustellungen.
    /// </summary>
    private async void Testmail_Click(object sender, RoutedEventArgs e)
    {
        // Uses the values currently in the form without saving them, so settings can be tested
        // before they are stored.
        GlobaleKonfiguration? einstellungen = LiesSmtp();
        if (einstellungen is null)
        {
            return;
        }

        // When sending is configured but the sender address is invalid, the address itself is
        // shown as the detail; otherwise the "incomplete" text is shown.
        if (!einstellungen.VersandEingerichtet || !Mailadressen.IstGueltig(einstellungen.Absenderadresse))
        {
            MainWindow.Hinweis(Texte.Einstellungen_TestmailNichtGesendet,
                einstellungen.VersandEingerichtet ? einstellungen.Absenderadresse : Texte.Einstellungen_SmtpUnvollstaendig,
                InfoBarSeverity.Error);
            return;
        }

        // The route text in the mail body is either the Graph tenant or server and port, for
        // example "host:587".
        string weg = einstellungen.Versandart == Versandart.Graph
            ? string.Format(Texte.Einstellungen_WegGraph, einstellungen.GraphTenantId)
            : $"{einstellungen.SmtpServer}:{einstellungen.SmtpPort}";
        // Sender and only recipient are the same address, so a successful test arrives in the
        // configured mailbox.
        var mail = new Mail(
            einstellungen.Absenderadresse,
            new[] { einstellungen.Absenderadresse },
            Texte.Einstellungen_TestmailBetreff,
            string.Format(Texte.Einstellungen_TestmailText, Environment.MachineName, weg));

        // Disabled for the duration of the send so the test cannot be started twice at once; the
        // `finally` block re-enables it on every exit path.
        TestmailKnopf.IsEnabled = false;
        try
        {
            // The synchronous send runs on a worker thread so the UI stays responsive; after the
            // await the code continues on the UI thread, where the notices and the button can be
            // updated.
            await System.Threading.Tasks.Task.Run(() => new Mailweiche().Sende(einstellungen, mail));
            MainWindow.Hinweis(Texte.Einstellungen_TestmailGesendet,
                string.Format(Texte.Einstellungen_TestmailAn, einstellungen.Absenderadresse));
        }
        catch (Exception ex) when (Benachrichtigung.IstVersandfehler(ex))
        {
            MainWindow.Hinweis(Texte.Einstellungen_TestmailNichtGesendet, Benachrichtigung.Grund(ex),
                InfoBarSeverity.Error, ausklingend: true);
        }
        finally
        {
            TestmailKnopf.IsEnabled = true;
        }
    }
}
