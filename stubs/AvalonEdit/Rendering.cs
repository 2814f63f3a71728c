// Stand-in for AvalonEdit's rendering (ICSharpCode.AvalonEdit.Rendering): TextView with its visual
// lines, scroll offset and background renderers. The text lives in a WPF TextBox; a layer behind it
// draws the background renderers and, with a highlighting definition, the coloured text.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit.Rendering;

public enum KnownLayer { Background }

/// <summary>Draws in a layer of the text view, in its coordinates.</summary>
public interface IBackgroundRenderer
{
    KnownLayer Layer { get; }
    void Draw(TextView textView, DrawingContext drawingContext);
}

/// <summary>A visible document line; <see cref="VisualTop"/> counts from the top of the document.</summary>
public sealed class VisualLine(DocumentLine zeile, double oben, double hoehe)
{
    public DocumentLine FirstDocumentLine { get; } = zeile;
    public double VisualTop { get; } = oben;
    public double Height { get; internal set; } = hoehe;
}

/// <summary>The text view: the input box and the layer behind it.</summary>
public sealed class TextView : Decorator
{
    private readonly Ebene _ebene;
    private bool _wartet;
    private IHighlightingDefinition? _hervorhebung;

    internal TextView(TextDocument dokument)
    {
        Document = dokument;
        Eingabe = new TextBox
        {
            AcceptsReturn = true, AcceptsTab = true, Background = Brushes.Transparent, BorderThickness = new Thickness(0),
            Padding = new Thickness(0), FocusVisualStyle = null, IsReadOnlyCaretVisible = true, IsInactiveSelectionHighlightEnabled = true,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };
        Eingabe.SetBinding(TextBoxBase.CaretBrushProperty, Schriftfarbe());
        SetzeSchriftfarbe();
        // The input box is arranged first, the layer drawn beneath it.
        _ebene = new Ebene(this) { IsHitTestVisible = false };
        Panel.SetZIndex(_ebene, -1);
        Child = new Grid { Children = { Eingabe, _ebene } };
        ((ObservableCollection<IBackgroundRenderer>)BackgroundRenderers).CollectionChanged += (_, _) => _ebene.InvalidateVisual();
        Eingabe.TextChanged += (_, _) => NachLayout();
        Eingabe.SizeChanged += (_, _) => NachLayout();
        Eingabe.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((_, e) =>
        {
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                ScrollOffsetChanged?.Invoke(this, EventArgs.Empty);
            NachLayout();
        }));
    }

    /// <summary>The input box; its text follows the document and the other way round.</summary>
    internal TextBox Eingabe { get; }

    /// <summary>While the document carries a change over into the input box.</summary>
    internal bool Spiegelt { get; set; }

    internal TextArea? TextArea { get; set; }

    public TextDocument Document { get; }

    public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new ObservableCollection<IBackgroundRenderer>();

    public event EventHandler? VisualLinesChanged;

    public event EventHandler? ScrollOffsetChanged;

    public Vector ScrollOffset => new(Eingabe.HorizontalOffset, Eingabe.VerticalOffset);

    public double DefaultLineHeight => Eingabe.FontFamily.LineSpacing * Eingabe.FontSize;

    public bool VisualLinesValid => Eingabe.IsLoaded && Eingabe.IsArrangeValid;

    /// <summary>The visible lines; a wrapped line is one, as high as its parts.</summary>
    public ReadOnlyCollection<VisualLine> VisualLines
    {
        get
        {
            var zeilen = new List<VisualLine>();
            var erste = Eingabe.GetFirstVisibleLineIndex();
            for (var i = Math.Max(erste, 0); erste >= 0 && i <= Eingabe.GetLastVisibleLineIndex(); i++)
            {
                var stelle = Eingabe.GetCharacterIndexFromLineIndex(i);
                if (stelle < 0 || stelle > Document.TextLength || Eingabe.GetRectFromCharacterIndex(stelle) is not { IsEmpty: false } rechteck)
                    continue;
                var oben = Eingabe.TranslatePoint(rechteck.TopLeft, this).Y + ScrollOffset.Y;
                var zeile = Document.GetLineByOffset(stelle);
                if (zeilen.Count > 0 && zeilen[^1].FirstDocumentLine.LineNumber == zeile.LineNumber)
                    zeilen[^1].Height = oben + rechteck.Height - zeilen[^1].VisualTop;
                else
                    zeilen.Add(new VisualLine(zeile, oben, rechteck.Height));
            }
            return zeilen.AsReadOnly();
        }
    }

    internal IHighlightingDefinition? Hervorhebung
    {
        get => _hervorhebung;
        set
        {
            _hervorhebung = value;
            SetzeSchriftfarbe();
            _ebene.InvalidateVisual();
        }
    }

    public void InvalidateLayer(KnownLayer knownLayer) => _ebene.InvalidateVisual();

    /// <summary>Top of the line; outside the visible part estimated from the line height.</summary>
    public double GetVisualTopByDocumentLine(int line)
    {
        var sichtbar = VisualLines;
        if (sichtbar.FirstOrDefault(z => z.FirstDocumentLine.LineNumber == line) is { } zeile)
            return zeile.VisualTop;
        return sichtbar.Count > 0
            ? sichtbar[0].VisualTop + (line - sichtbar[0].FirstDocumentLine.LineNumber) * DefaultLineHeight
            : (line - 1) * DefaultLineHeight;
    }

    public VisualLine? GetVisualLineFromVisualTop(double visualTop)
        => VisualLines.FirstOrDefault(z => visualTop >= z.VisualTop && visualTop < z.VisualTop + z.Height);

    public object? GetService(Type serviceType)
        => serviceType == typeof(TextArea) ? TextArea : serviceType == typeof(TextDocument) ? Document : null;

    private Binding Schriftfarbe() => new() { Path = new PropertyPath(TextElement.ForegroundProperty), Source = this };

    /// <summary>With highlighting the layer draws the text, the input box only caret and selection.</summary>
    private void SetzeSchriftfarbe()
    {
        if (_hervorhebung is null)
            Eingabe.SetBinding(Control.ForegroundProperty, Schriftfarbe());
        else
            Eingabe.Foreground = Brushes.Transparent;
    }

    /// <summary>Redraw once the input box has laid out its lines anew.</summary>
    private void NachLayout()
    {
        if (_wartet)
            return;
        _wartet = true;
        EventHandler? einmal = null;
        einmal = (_, _) =>
        {
            Eingabe.LayoutUpdated -= einmal;
            _wartet = false;
            _ebene.InvalidateVisual();
            VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        };
        Eingabe.LayoutUpdated += einmal;
    }

    private sealed class Ebene(TextView ansicht) : FrameworkElement
    {
        protected override void OnRender(DrawingContext dc)
        {
            if (!ansicht.VisualLinesValid)
                return;
            dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
            foreach (var zeichner in ansicht.BackgroundRenderers)
                zeichner.Draw(ansicht, dc);
            if (ansicht._hervorhebung is Hervorhebungsdefinition definition)
                ZeichneText(dc, definition);
            dc.Pop();
        }

        /// <summary>Each visible screen line in pieces of one colour, each piece where the input box shows
        /// its first character (tabs stay gaps).</summary>
        private void ZeichneText(DrawingContext dc, Hervorhebungsdefinition definition)
        {
            var feld = ansicht.Eingabe;
            var schrift = new Typeface(feld.FontFamily, feld.FontStyle, feld.FontWeight, feld.FontStretch);
            var standard = TextElement.GetForeground(ansicht);
            var text = ansicht.Document.Text;
            DocumentLine? zeile = null;
            Farbe?[] farben = [];
            for (var i = Math.Max(feld.GetFirstVisibleLineIndex(), 0); i <= feld.GetLastVisibleLineIndex(); i++)
            {
                var anfang = feld.GetCharacterIndexFromLineIndex(i);
                if (anfang < 0 || anfang > text.Length)
                    continue;
                if (ansicht.Document.GetLineByOffset(anfang) is var neu && neu.LineNumber != zeile?.LineNumber)
                    (zeile, farben) = (neu, definition.Faerbe(text.Substring(neu.Offset, neu.Length)));
                var ende = zeile!.Offset + zeile.Length;
                if (i < feld.LineCount - 1)
                    ende = Math.Min(feld.GetCharacterIndexFromLineIndex(i + 1), ende);
                for (var von = anfang; von < ende; )
                {
                    var farbe = farben[von - zeile.Offset];
                    var bis = von;
                    while (bis < ende && text[bis] != '\t' && farben[bis - zeile.Offset] == farbe)
                        bis++;
                    if (bis > von && feld.GetRectFromCharacterIndex(von) is { IsEmpty: false } stelle)
                    {
                        var stueck = new FormattedText(text[von..bis], CultureInfo.CurrentCulture, FlowDirection.LeftToRight, schrift,
                            feld.FontSize, farbe?.Vordergrund ?? standard, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                        if (farbe?.Gewicht is { } gewicht)
                            stueck.SetFontWeight(gewicht);
                        if (farbe?.Stil is { } stil)
                            stueck.SetFontStyle(stil);
                        dc.DrawText(stueck, feld.TranslatePoint(stelle.TopLeft, this));
                    }
                    von = Math.Max(bis, von + 1);
                }
            }
        }
    }
}
