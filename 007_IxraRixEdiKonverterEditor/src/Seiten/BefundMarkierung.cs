/*
 * Paints a translucent red band with a darker bottom line behind each visible editor line whose
 * document line number was handed to Setze. Setze replaces the whole set and invalidates the
 * background layer, which makes AvalonEdit call Draw again. Draw returns at once when nothing is
 * marked or the visual lines are not valid.
 */
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows;
using System.Windows.Media;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>
/// Rote Zeilenhintergründe hinter den Zeilennummern, die ein Prüfbefund nennt.
/// </summary>
internal sealed class BefundMarkierung : IBackgroundRenderer
{
    /// <summary>
    /// Both are frozen once, so every draw call and every instance shares them.
    /// </summary>
    private static readonly Brush Flaeche = Eingefroren(new SolidColorBrush(Color.FromArgb(56, 224, 64, 64)));
    private static readonly Pen Linie = Eingefroren(new Pen(new SolidColorBrush(Color.FromRgb(224, 64, 64)), 1.5));

    private HashSet<int> _zeilen = [];

    public KnownLayer Layer => KnownLayer.Background;

    public void Setze(TextView ansicht, IEnumerable<int> zeilen)
    {
        _zeilen = zeilen.ToHashSet();
        ansicht.InvalidateLayer(Layer);
    }

    public void Draw(TextView textView, DrawingContext drawingContext)
    {
        if (_zeilen.Count == 0 || !textView.VisualLinesValid) return;
        foreach (var linie in textView.VisualLines)
        {
            if (!_zeilen.Contains(linie.FirstDocumentLine.LineNumber)) continue;
            // VisualTop is measured from the top of the document, so subtracting the scroll offset
            // gives the position inside the view.
            var y = linie.VisualTop - textView.ScrollOffset.Y;
            var flaeche = new Rect(0, y, Math.Max(textView.ActualWidth, 1), linie.Height);
            drawingContext.DrawRectangle(Flaeche, null, flaeche);
            drawingContext.DrawLine(Linie, new Point(0, flaeche.Bottom - 1), new Point(flaeche.Right, flaeche.Bottom - 1));
        }
    }

    private static T Eingefroren<T>(T objekt) where T : Freezable
    {
        objekt.Freeze();
        return objekt;
    }
}
