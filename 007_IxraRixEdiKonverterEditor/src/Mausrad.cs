using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxraRix.EdiKonverter.Editor;

/// Leitet das Mausrad an einem ScrollViewer selbst weiter: Solange ein innerer
/// ScrollViewer unter dem Mauszeiger in Drehrichtung noch rollen kann, behält er das Rad;
/// sonst rollt der äußere ScrollViewer.
public static class Mausrad
{
    /// <summary>
    /// Default false; the handler is attached only to a ScrollViewer.
    /// </summary>
    public static readonly DependencyProperty LeiteWeiterProperty =
        DependencyProperty.RegisterAttached("LeiteWeiter", typeof(bool), typeof(Mausrad),
            new PropertyMetadata(false, Geaendert));

    // Eine Radrast (120) verschiebt um 40 Pixel.
    private const double Teiler = 3;

    public static bool GetLeiteWeiter(DependencyObject element) => (bool)element.GetValue(LeiteWeiterProperty);
    public static void SetLeiteWeiter(DependencyObject element, bool wert) => element.SetValue(LeiteWeiterProperty, wert);

    private static void Geaendert(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        if (element is not ScrollViewer blatt)
        {
            return;
        }
        // Removing first keeps setting true repeatedly from attaching the handler twice.
        blatt.PreviewMouseWheel -= Blaettere;
        if ((bool)e.NewValue)
        {
            blatt.PreviewMouseWheel += Blaettere;
        }
    }

    private static void Blaettere(object sender, MouseWheelEventArgs e)
    {
        var aussen = (ScrollViewer)sender;

        // Ein innerer ScrollViewer zwischen Mauszeiger und äußerem Blatt behält das Rad,
        // solange er in dieser Richtung selbst noch rollen kann.
        for (DependencyObject? teil = e.OriginalSource as DependencyObject; teil is not null && teil != aussen; teil = Eltern(teil))
        {
            if (teil is ScrollViewer innen && KannBlaettern(innen, e.Delta))
            {
                return;
            }
        }

        // Sonst rollt das äußere Blatt, sofern es etwas zu rollen gibt.
        if (aussen.ScrollableHeight <= 0)
        {
            return;
        }
        aussen.ScrollToVerticalOffset(aussen.VerticalOffset - e.Delta / Teiler);
        // Marking it handled keeps inner viewers from scrolling the same detent too.
        e.Handled = true;
    }

    private static bool KannBlaettern(ScrollViewer blatt, int delta)
    {
        if (blatt.ScrollableHeight <= 0)
        {
            return false;
        }

        // Positive delta means wheel up, which needs room above the current offset.
        return delta > 0
            ? blatt.VerticalOffset > 0
            : blatt.VerticalOffset < blatt.ScrollableHeight;
    }

    /// <summary>
    /// Document content such as a Run is not a Visual, so its parent comes from the logical tree.
    /// </summary>
    private static DependencyObject? Eltern(DependencyObject teil) =>
        teil is Visual
            ? VisualTreeHelper.GetParent(teil)
            : LogicalTreeHelper.GetParent(teil);
}
