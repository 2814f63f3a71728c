// Stand-in for AvalonEdit's editing layer (ICSharpCode.AvalonEdit.Editing): TextArea with its caret,
// left margins (AbstractMargin, line numbers) and the TextEntering/TextEntered events, keeping the
// text view's TextBox and the TextDocument in step.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing;

/// <summary>The input area: margins on the left, the text view on the right, bars such as the search above.</summary>
public class TextArea : UserControl
{
    private readonly StackPanel _raender = new() { Orientation = Orientation.Horizontal, ClipToBounds = true };
    private bool _abgewiesen;

    /// <summary>
    /// The constructor is internal and takes the TextDocument here, whereas AvalonEdit's TextArea
    /// offers a public parameterless constructor.
    /// </summary>
    internal TextArea(TextDocument dokument)
    {
        TextView = new TextView(dokument) { TextArea = this };
        Caret = new Caret(TextView);
        Focusable = true;
        IsTabStop = false;
        Grid.SetColumn(TextView, 1);
        Grid.SetColumnSpan(Leisten, 2);
        Content = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition() },
            Children = { _raender, TextView, Leisten },
        };
        LeftMargins.CollectionChanged += (_, _) =>
        {
            foreach (var alt in _raender.Children.OfType<AbstractMargin>().Except(LeftMargins.OfType<AbstractMargin>()).ToList())
                alt.TextView = null;
            _raender.Children.Clear();
            foreach (var rand in LeftMargins)
            {
                _raender.Children.Add(rand);
                if (rand is AbstractMargin abstrakt)
                    abstrakt.TextView = TextView;
            }
        };

        var feld = TextView.Eingabe;
        dokument.Geaendert += (stelle, entfernt, neu) =>
        {
            if (!TextView.Spiegelt)
                Spiegle(stelle, entfernt, neu);
        };
        dokument.Klammer += auf =>
        {
            if (auf)
                feld.BeginChange();
            else
                feld.EndChange();
        };
        // What is typed into the box goes into the document as the smallest replacement.
        feld.TextChanged += (_, _) =>
        {
            var (alt, neu) = (dokument.Text, feld.Text);
            if (TextView.Spiegelt || alt == neu)
                return;
            var vorne = 0;
            while (vorne < alt.Length && vorne < neu.Length && alt[vorne] == neu[vorne])
                vorne++;
            var hinten = 0;
            while (hinten < alt.Length - vorne && hinten < neu.Length - vorne && alt[^(hinten + 1)] == neu[^(hinten + 1)])
                hinten++;
            TextView.Spiegelt = true;
            try { dokument.Replace(vorne, alt.Length - vorne - hinten, neu.Substring(vorne, neu.Length - vorne - hinten)); }
            finally { TextView.Spiegelt = false; }
        };
        AddHandler(PreviewTextInputEvent, new TextCompositionEventHandler((_, e) =>
        {
            _abgewiesen = false;
            if (Eingebbar(e))
            {
                TextEntering?.Invoke(this, e);
                _abgewiesen = e.Handled;
            }
        }));
        // After the box has inserted the text (and marked the input handled).
        feld.AddHandler(TextInputEvent, new TextCompositionEventHandler((_, e) =>
        {
            if (!_abgewiesen && Eingebbar(e))
                TextEntered?.Invoke(this, e);
        }), true);
    }

    /// <summary>
    /// This stub only reads the document, which the constructor fixes for good; AvalonEdit's
    /// TextArea lets Document be set to another TextDocument.
    /// </summary>
    public TextDocument Document => TextView.Document;

    public Caret Caret { get; }

    public TextView TextView { get; }

    /// <summary>The margins left of the text view, from left to right.</summary>
    public ObservableCollection<UIElement> LeftMargins { get; } = [];

    /// <summary>Before typed text is inserted; Handled drops it.</summary>
    public event TextCompositionEventHandler? TextEntering;

    /// <summary>After typed text was inserted.</summary>
    public event TextCompositionEventHandler? TextEntered;

    /// <summary>The area over margins and text, for bars such as the search.</summary>
    internal Grid Leisten { get; } = new();

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);
        if (ReferenceEquals(e.NewFocus, this))
            TextView.Eingabe.Focus();
    }

    private bool Eingebbar(TextCompositionEventArgs e) => !TextView.Eingabe.IsReadOnly && e.Text.Length > 0 && !char.IsControl(e.Text[0]);

    /// <summary>Carries a document change into the box; selection and caret move with the text.</summary>
    private void Spiegle(int stelle, int entfernt, string neu)
    {
        var feld = TextView.Eingabe;
        int Verschiebe(int p) => p <= stelle ? p : p >= stelle + entfernt ? p - entfernt + neu.Length : stelle + neu.Length;
        var (anfang, ende) = (Verschiebe(feld.SelectionStart), Verschiebe(feld.SelectionStart + feld.SelectionLength));
        TextView.Spiegelt = true;
        try
        {
            if (stelle == 0 && entfernt == feld.Text.Length)
                feld.Text = neu;
            else
            {
                feld.Select(stelle, entfernt);
                feld.SelectedText = neu;
            }
            feld.Select(anfang, ende - anfang);
        }
        finally { TextView.Spiegelt = false; }
        Caret.Melde();
    }
}

/// <summary>The caret: the input box's, in the document's line and column.</summary>
public sealed class Caret
{
    private readonly TextView _ansicht;
    private int _gemeldet;

    internal Caret(TextView ansicht)
    {
        _ansicht = ansicht;
        // Reported only once the document has taken the input too.
        ansicht.Eingabe.SelectionChanged += (_, _) =>
        {
            if (!ansicht.Spiegelt)
                ansicht.Dispatcher.BeginInvoke(Melde, DispatcherPriority.Send);
        };
    }

    public event EventHandler? PositionChanged;

    public int Offset
    {
        get => Math.Min(_ansicht.Eingabe.CaretIndex, _ansicht.Document.TextLength);
        set => _ansicht.Eingabe.CaretIndex = value;
    }

    /// <summary>From 1.</summary>
    public int Line => _ansicht.Document.GetLineByOffset(Offset).LineNumber;

    /// <summary>From 1.</summary>
    public int Column => Offset - _ansicht.Document.GetLineByOffset(Offset).Offset + 1;

    public void BringCaretToView()
    {
        var feld = _ansicht.Eingabe;
        feld.ScrollToLine(Math.Max(0, feld.GetLineIndexFromCharacterIndex(Offset)));
        var rechteck = feld.GetRectFromCharacterIndex(Offset);
        if (!rechteck.IsEmpty && (rechteck.Left < 0 || rechteck.Right > feld.ViewportWidth))
            feld.ScrollToHorizontalOffset(Math.Max(0, feld.HorizontalOffset + rechteck.Left - feld.ViewportWidth / 2));
    }

    internal void Melde()
    {
        if (Offset != _gemeldet)
        {
            _gemeldet = Offset;
            PositionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

/// <summary>A margin left of the text view; it learns which view it is attached to.</summary>
public abstract class AbstractMargin : FrameworkElement
{
    private TextView? _ansicht;

    public TextView? TextView
    {
        get => _ansicht;
        internal set
        {
            if (ReferenceEquals(_ansicht, value))
                return;
            var alt = _ansicht;
            _ansicht = value;
            OnTextViewChanged(alt, value);
        }
    }

    public TextDocument? Document => _ansicht?.Document;

    protected virtual void OnTextViewChanged(TextView? oldTextView, TextView? newTextView)
    {
    }
}

/// <summary>The line numbers (TextEditor.ShowLineNumbers).</summary>
internal sealed class LineNumberMargin : AbstractMargin
{
    protected override void OnTextViewChanged(TextView? oldTextView, TextView? newTextView)
    {
        if (oldTextView is not null)
        {
            oldTextView.VisualLinesChanged -= Neu;
            oldTextView.ScrollOffsetChanged -= Neu;
        }
        if (newTextView is not null)
        {
            newTextView.VisualLinesChanged += Neu;
            newTextView.ScrollOffsetChanged += Neu;
        }
        Neu(null, EventArgs.Empty);
    }

    protected override Size MeasureOverride(Size availableSize)
        => new(Ziffern("0").WidthIncludingTrailingWhitespace * (Document?.LineCount ?? 1).ToString(CultureInfo.InvariantCulture).Length + 14, 0);

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (TextView is not { VisualLinesValid: true } ansicht)
            return;
        drawingContext.PushOpacity(0.55);
        foreach (var zeile in ansicht.VisualLines)
        {
            var nummer = Ziffern(zeile.FirstDocumentLine.LineNumber.ToString(CultureInfo.InvariantCulture));
            drawingContext.DrawText(nummer, new Point(RenderSize.Width - 8 - nummer.Width, zeile.VisualTop - ansicht.ScrollOffset.Y));
        }
        drawingContext.Pop();
    }

    private FormattedText Ziffern(string text) => new(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
        new Typeface(TextElement.GetFontFamily(this), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
        TextElement.GetFontSize(this), TextElement.GetForeground(this), VisualTreeHelper.GetDpi(this).PixelsPerDip);

    private void Neu(object? sender, EventArgs e)
    {
        InvalidateMeasure();
        InvalidateVisual();
    }
}
