using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Controls;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Jede Seite legt unter dem NavigationView-Host eigene <c>ScrollViewer</c> an; der geerbte
/// Host-Scroller mit seiner dynamischen Scrollbar bleibt darüber, scrollt aber nichts mehr –
/// ein toter Balken am rechten Rand wäre die Folge.
/// </summary>
internal static class Seitenscroll
{
    /// <summary>
    /// Sucht den nächsten <c>NavigationViewContentPresenter</c> über der Seite und schaltet
    /// dessen dynamischen Scroller ab.
    /// </summary>
    public static void SchalteAb(DependencyObject seite)
    {
        // Walks up from the page and stops at the first presenter. If there is no host, nothing
        // changes.
        for (var vorfahr = seite; vorfahr is not null; vorfahr = VisualTreeHelper.GetParent(vorfahr))
        {
            if (vorfahr is NavigationViewContentPresenter host)
            {
                // SetCurrentValue keeps any binding or style on the property in place.
                host.SetCurrentValue(NavigationViewContentPresenter.IsDynamicScrollViewerEnabledProperty, false);
                return;
            }
        }
    }
}
