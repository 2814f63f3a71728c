// Stand-in for AvalonEdit's TextEditor control (ICSharpCode.AvalonEdit) and its XAML namespace: a
// text editor over a TextDocument, with line numbers, highlighting, selection, scrolling and the
// MouseHover events.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Document")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Editing")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Rendering")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Highlighting")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Search")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.CodeCompletion")]
[assembly: XmlnsPrefix("http://icsharpcode.net/sharpdevelop/avalonedit", "avalonEdit")]

namespace ICSharpCode.AvalonEdit;

/// <summary>Line and column of a place, both from 1.</summary>
public readonly record struct TextViewPosition(int Line, int Column);

/// <summary>The text editor: document, input area and what can be set on them from outside.</summary>
public class TextEditor : UserControl
{
    public static readonly RoutedEvent MouseHoverEvent = EventManager.RegisterRoutedEvent(
        nameof(MouseHover), RoutingStrategy.Bubble, typeof(MouseEventHandler), typeof(TextEditor));

    public static readonly RoutedEvent MouseHoverStoppedEvent = EventManager.RegisterRoutedEvent(
        nameof(MouseHoverStopped), RoutingStrategy.Bubble, typeof(MouseEventHandler), typeof(TextEditor));

    private readonly DispatcherTimer _verweilen = new() { Interval = SystemParameters.MouseHoverTime };
    private Point _verweilOrt;
    private bool _verweilt;
    private LineNumberMargin? _zeilennummern;

    public TextEditor()
    {
        Document = new TextDocument();
        TextArea = new TextArea(Document);
        Content = TextArea;
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        VerticalContentAlignment = VerticalAlignment.Stretch;
        IsTabStop = false;
        Document.Geaendert += (_, _, _) => TextChanged?.Invoke(this, EventArgs.Empty);

        // When the mouse rests a while the editor reports MouseHover, until it moves away.
        _verweilen.Tick += (_, _) =>
        {
            _verweilen.Stop();
            if (!IsMouseOver)
                return;
            _verweilt = true;
            RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount) { RoutedEvent = MouseHoverEvent });
        };
        AddHandler(MouseMoveEvent, new MouseEventHandler((_, e) =>
        {
            var ort = e.GetPosition(this);
            if (_verweilt && Math.Abs(ort.X - _verweilOrt.X) <= SystemParameters.MouseHoverWidth && Math.Abs(ort.Y - _verweilOrt.Y) <= SystemParameters.MouseHoverHeight)
                return;
            BeendeVerweilen();
            _verweilOrt = ort;
            _verweilen.Stop();
            _verweilen.Start();
        }), true);
        MouseLeave += (_, _) =>
        {
            _verweilen.Stop();
            BeendeVerweilen();
        };
    }

    public TextArea TextArea { get; }

    /// <summary>
    /// The document is fixed when the editor is built in this stub. AvalonEdit's
    /// TextEditor.Document can be set to another TextDocument at any time.
    /// </summary>
    public TextDocument Document { get; }

    /// <summary>New text: caret to the start, nothing left to undo.</summary>
    public string Text
    {
        get => Document.Text;
        set
        {
            Document.Text = value;
            Feld.IsUndoEnabled = false;
            Feld.IsUndoEnabled = true;
            CaretOffset = 0;
        }
    }

    public event EventHandler? TextChanged;

    public event MouseEventHandler MouseHover { add => AddHandler(MouseHoverEvent, value); remove => RemoveHandler(MouseHoverEvent, value); }

    public event MouseEventHandler MouseHoverStopped { add => AddHandler(MouseHoverStoppedEvent, value); remove => RemoveHandler(MouseHoverStoppedEvent, value); }

    public bool IsReadOnly { get => Feld.IsReadOnly; set => Feld.IsReadOnly = value; }

    public bool ShowLineNumbers
    {
        get => _zeilennummern is not null;
        set
        {
            // Turning line numbers on adds only a LineNumberMargin here. AvalonEdit also inserts a
            // dotted separator line between the numbers and the text.
            if (value && _zeilennummern is null)
                TextArea.LeftMargins.Add(_zeilennummern = new LineNumberMargin());
            else if (!value && _zeilennummern is not null)
            {
                TextArea.LeftMargins.Remove(_zeilennummern);
                _zeilennummern = null;
            }
        }
    }

    public bool WordWrap
    {
        get => Feld.TextWrapping != TextWrapping.NoWrap;
        set => Feld.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap;
    }

    public ScrollBarVisibility HorizontalScrollBarVisibility { get => Feld.HorizontalScrollBarVisibility; set => Feld.HorizontalScrollBarVisibility = value; }

    public ScrollBarVisibility VerticalScrollBarVisibility { get => Feld.VerticalScrollBarVisibility; set => Feld.VerticalScrollBarVisibility = value; }

    public IHighlightingDefinition? SyntaxHighlighting { get => TextArea.TextView.Hervorhebung; set => TextArea.TextView.Hervorhebung = value; }

    public int SelectionStart { get => Feld.SelectionStart; set => Feld.SelectionStart = value; }

    public int SelectionLength { get => Feld.SelectionLength; set => Feld.SelectionLength = value; }

    public string SelectedText { get => Feld.SelectedText; set => Document.Replace(Feld.SelectionStart, Feld.SelectionLength, value); }

    public int CaretOffset { get => TextArea.Caret.Offset; set => TextArea.Caret.Offset = value; }

    private TextBox Feld => TextArea.TextView.Eingabe;

    public void Select(int start, int length) => Feld.Select(start, length);

    public void ScrollToLine(int line) => Feld.ScrollToLine(Math.Max(0, Feld.GetLineIndexFromCharacterIndex(Document.GetLineByNumber(line).Offset)));

    /// <summary>Line and column of the character under the point (editor coordinates); null beside the text.</summary>
    public TextViewPosition? GetPositionFromPoint(Point point)
    {
        var stelle = Feld.GetCharacterIndexFromPoint(TranslatePoint(point, Feld), false);
        if (stelle < 0 || stelle > Document.TextLength)
            return null;
        var zeile = Document.GetLineByOffset(stelle);
        // The column is the character's distance from the line start plus 1, so the first
        // character of a line gives column 1. AvalonEdit's TextViewPosition also carries a visual
        // column and an end-of-line flag, which this record lacks.
        return new TextViewPosition(zeile.LineNumber, stelle - zeile.Offset + 1);
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);
        if (ReferenceEquals(e.NewFocus, this))
            Feld.Focus();
    }

    private void BeendeVerweilen()
    {
        if (!_verweilt)
            return;
        _verweilt = false;
        RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount) { RoutedEvent = MouseHoverStoppedEvent });
    }
}
