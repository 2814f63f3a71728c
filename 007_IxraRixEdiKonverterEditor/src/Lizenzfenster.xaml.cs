/*
 * Installs a license file. The window shows the machine name, the expected license path and the
 * reason from the current license check. Einspielen hands a chosen file to Lizenz.Einspielen: a
 * valid result closes the dialog with true, otherwise the new reason is shown and the window stays
 * open. Beenden closes with false, and Kopieren copies the machine name to the clipboard.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using IxraRix.EdiKonverter.Repository;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Die Lizenz einspielen.
/// </summary>
public partial class LizenzFenster : Window
{
    public LizenzFenster()
    {
        InitializeComponent();
        Maschine.Text = Environment.MachineName;
        Pfad.Text = string.Format(Texte.Lizenz_Erwartet, App.Lizenzdatei);
        Grund.Text = Lizenz.Pruefe(App.Lizenzdatei).Grund;
    }

    private void Einspielen_Click(object sender, RoutedEventArgs e)
    {
        var auswahl = new OpenFileDialog
        {
            Title = Texte.Lizenz_DialogTitel,
            Filter = Texte.Lizenz_Filter,
        };
        if (auswahl.ShowDialog(this) != true)
        {
            return;
        }

        Lizenzstatus status = Lizenz.Einspielen(auswahl.FileName, App.Lizenzdatei);
        if (status.Gueltig)
        {
            DialogResult = true;
            return;
        }
        Grund.Text = status.Grund;
    }

    private void Beenden_Click(object sender, RoutedEventArgs e) => DialogResult = false;

    private void Kopieren_Click(object sender, RoutedEventArgs e) => Clipboard.SetText(Environment.MachineName);
}
