/*
 * Highlights one line of an AvalonEdit text view by drawing a translucent yellow rectangle with a
 * darker border on the background layer, behind the text. Setze picks the 1-based line and asks
 * the view to redraw that layer, and the view then calls Draw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Controls;
using ICSharpCode.AvalonEdit.Rendering;

namespace IxraRix.EdiKonverter.Editor.Seiten;

internal sealed class AblaufMarkierung : IBackgroundRenderer
{
    /// <summary>
    /// The brushes are frozen because they are static and shared by every instance; a frozen
    /// Freezable can't be changed and can be used on any thread.
    /// </summary>
    private static readonly Brush Flaeche =
        Eingefroren(new SolidColorBrush(System.Windows.Media.Color.FromArgb(85, 242, 198, 46)));

    private static readonly Pen Rand =
        Eingefroren(new Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(224, 168, 0)), 1));

    private int _zeile;

    public KnownLayer Layer => KnownLayer.Background;

    public void Setze(TextView ansicht, int zeile)
    {
        _zeile = zeile;
        ansicht.InvalidateLayer(Layer);
    }

    public void Draw(TextView textView, DrawingContext drawingContext)
    {
        // A value below 1 switches the highlight off. Draw also returns early while the view's
        // visual lines are not valid, because their positions can't be read then.
        if (_zeile < 1 || !textView.VisualLinesValid)
        {
            return;
        }

        foreach (var zeile in textView.VisualLines)
        {
            if (zeile.FirstDocumentLine.LineNumber != _zeile)
            {
                continue;
            }

            // VisualTop is measured from the top of the document, so the scroll offset is
            // subtracted. For example, a line at 300 with the view scrolled to 250 is drawn at 50.
            var oben = zeile.VisualTop - textView.ScrollOffset.Y;
            drawingContext.DrawRectangle(Flaeche, Rand,
                new Rect(0, oben, Math.Max(textView.ActualWidth, 1), zeile.Height));
        }
    }

    private static T Eingefroren<T>(T objekt) where T : Freezable
    {
        objekt.Freeze();
        return objekt;
    }
}
