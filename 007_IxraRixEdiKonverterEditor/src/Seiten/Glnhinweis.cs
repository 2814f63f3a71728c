/*
 * Shows a hint for a GLN input in a TextBlock. Blank input clears it, input that Gln.IstGueltig
 * accepts gets the success text, exactly twelve ASCII digits get the check digit Gln.Pruefziffer
 * computes, and anything else gets the error text.
 */
using System.Linq;
using System.Windows.Controls;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>
/// Hinweis unter einem GLN-Textfeld: gueltig / ungueltig / welche Pruefziffer.
/// </summary>
internal static class Glnhinweis
{
    public static void Zeige(string eingabe, TextBlock hinweis)
    {
        var wert = eingabe.Trim();
        if (wert.Length == 0)
        {
            hinweis.Text = "";
            return;
        }
        if (Gln.IstGueltig(wert))
        {
            hinweis.Text = Texte.Partner_GlnGueltig;
            // SetResourceReference binds the brush dynamically, so the colour follows theme
            // changes.
            hinweis.SetResourceReference(
                System.Windows.Controls.TextBlock.ForegroundProperty, "SystemFillColorSuccessBrush");
            return;
        }
        // Twelve digits is a GLN without its thirteenth, check digit.
        if (wert.Length == 12 && wert.All(char.IsAsciiDigit))
        {
            hinweis.Text = string.Format(Texte.Partner_GlnPruefziffer, Gln.Pruefziffer(wert));
            hinweis.SetResourceReference(
                System.Windows.Controls.TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
            return;
        }
        hinweis.Text = Texte.Partner_GlnUngueltig;
        hinweis.SetResourceReference(
            System.Windows.Controls.TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
    }
}
