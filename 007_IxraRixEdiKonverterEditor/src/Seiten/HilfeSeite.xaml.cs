/*
 * Shows the help page: the version, three document viewers filled from Markdown companion files,
 * and, once loaded, the licence state. Lies picks the English file for an English UI, falls back
 * to the German one, then to a placeholder heading. LiesDatei looks next to the executable first,
 * then among the application's Docs resources. Link clicks are handed to the shell.
 */
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;

using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Editor.Seiten;

public partial class HilfeSeite : Page
{
	public HilfeSeite()
	{
		InitializeComponent();

		var version = typeof(App).Assembly.GetName().Version;
		// ToString(3) gives major.minor.build; with no version the fixed fallback is shown.
		Versionszeile.Text = string.Format(Texte.Hilfe_Versionszeile, version?.ToString(3) ?? "1.0.0");

		Handbuch.Document = MarkdownDokument.Baue(Lies("BENUTZERHANDBUCH.md", "USER-MANUAL.md"));
		Lizenzbedingungen.Document = MarkdownDokument.Baue(Lies("LICENSE.md", "LICENSE.en.md"));
		Drittanbieter.Document = MarkdownDokument.Baue(Lies("THIRD-PARTY-NOTICES.md", "THIRD-PARTY-NOTICES.en.md"));

		Loaded += (_, _) =>
		{
			// The licence file is checked each time the page raises Loaded.
			Seitenscroll.SchalteAb(this);
			var status = Lizenz.Pruefe(App.Lizenzdatei);
			Lizenzstand.Text = string.Format(
				Texte.Hilfe_Lizenzstand, status.Gueltig ? status.ToString() : status.Grund);
		};
	}

	/// <summary>
	/// For example, with an English UI and USER-MANUAL.md absent in both places,
	/// BENUTZERHANDBUCH.md is used; if that is absent too, a placeholder titled with the German
	/// name appears.
	/// </summary>
	private static string Lies(string deutsch, string englisch)
		=> (Sprache.IstEnglisch ? LiesDatei(englisch) : null)
			?? LiesDatei(deutsch)
			?? NichtGeladen(deutsch);

	/// <summary>Platzhalter für eine Datei, die sich weder im Installationsordner noch im
	/// Programm findet.</summary>
	private static string NichtGeladen(string dateiname)
		=> "# " + dateiname + "\n\n" + Texte.Hilfe_NichtGeladen;

	/// <summary>Liest eine Begleitdatei – zuerst neben der Anwendung, sonst aus dem
	/// Programm selbst. <c>null</c>, wenn sie in keinem von beiden steht.</summary>
	private static string? LiesDatei(string dateiname)
	{
		try
		{
			var neben = Path.Combine(AppContext.BaseDirectory, dateiname);
			if (File.Exists(neben))
				return File.ReadAllText(neben);
		}
		catch (Exception e) when (e is IOException or UnauthorizedAccessException)
		{
		}

		try
		{
			// A missing resource ends in either a null stream or the IOException catch, and both
			// lead to null.
			using var stream = Application.GetResourceStream(
				new Uri("pack://application:,,,/Docs/" + dateiname))?.Stream;
			if (stream is not null)
			{
				using var lesen = new StreamReader(stream);
				return lesen.ReadToEnd();
			}
		}
		catch (IOException)
		{
		}

		return null;
	}

	private void Verweis_RequestNavigate(object sender, RequestNavigateEventArgs e)
	{
		try
		{
			// UseShellExecute lets the system open the link with its registered handler, such as a
			// mail program for a mail link.
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
		}
		catch (Exception ex) when (ex is Win32Exception or InvalidOperationException)
		{
			// Kein Mail-Programm eingerichtet: wenigstens einen Hinweis zeigen.
			_ = MessageBox.Show(Application.Current.MainWindow, Texte.Hilfe_KeinMailprogramm,
				Texte.Hilfe_LizenzErwerben, MessageBoxButton.OK, MessageBoxImage.Information);
		}
		// Marking the event handled keeps the page's navigation from also following the link.
		e.Handled = true;
	}

	private void DokumenteOeffnen_Click(object sender, RoutedEventArgs e)
	{
		// Öffnet den Programmordner mit seinen Begleitdateien.
		Process.Start(new ProcessStartInfo(AppContext.BaseDirectory) { UseShellExecute = true });
	}
}
