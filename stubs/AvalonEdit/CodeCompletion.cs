// Stand-in for AvalonEdit's code completion (ICSharpCode.AvalonEdit.CodeCompletion): a completion
// window below the word being typed, its list filtered by the typed text, completing the chosen entry
// on Enter, Tab or a double click.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion;

public interface ICompletionData
{
    /// <summary>What the list filters and selects by.</summary>
    string Text { get; }
    /// <summary>What the list shows.</summary>
    object Content { get; }
    /// <summary>The entry's tooltip.</summary>
    object Description { get; }
    /// <summary>Among equally good entries the higher one is selected.</summary>
    double Priority { get; }
    void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
}

/// <summary>The list of entries; it shows those whose text contains what was typed.</summary>
public class CompletionList : UserControl
{
    public CompletionList()
    {
        ListBox.SetBinding(ForegroundProperty, new Binding(nameof(Foreground)) { Source = this });
        Content = ListBox;
    }

    public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();

    public ListBox ListBox { get; } = new() { Background = null, BorderThickness = new Thickness(0) };

    public ICompletionData? SelectedItem => (ListBox.SelectedItem as ListBoxItem)?.Tag as ICompletionData;

    /// <summary>Keeps the entries containing <paramref name="text"/> and selects the first starting with it
    /// (else the first of all).</summary>
    public void SelectItem(string text)
    {
        var passend = CompletionData.Where(d => d.Text.Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
        ListBox.Items.Clear();
        foreach (var daten in passend)
            ListBox.Items.Add(new ListBoxItem { Content = daten.Content, ToolTip = daten.Description, Tag = daten });
        var beste = passend.Where(d => d.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase)).OrderByDescending(d => d.Priority).FirstOrDefault()
            ?? passend.FirstOrDefault();
        Waehle(beste is null ? -1 : passend.IndexOf(beste));
    }

    internal void Waehle(int index)
    {
        ListBox.SelectedIndex = Math.Clamp(index, -1, ListBox.Items.Count - 1);
        if (ListBox.SelectedItem is { } gewaehlt)
            ListBox.ScrollIntoView(gewaehlt);
    }
}

/// <summary>The completion window below the word start (<see cref="StartOffset"/>). The keys stay with
/// the editor; arrows, page up/down, Enter, Tab and Esc steer the window.</summary>
public class CompletionWindow : UserControl
{
    private readonly Popup _huelle;
    private int _endOffset;
    private bool _offen;

    public CompletionWindow(TextArea textArea)
    {
        TextArea = textArea;
        StartOffset = _endOffset = textArea.Caret.Offset;
        BorderThickness = new Thickness(1);
        Content = CompletionList;
        _huelle = new Popup { Child = this, PlacementTarget = textArea.TextView.Eingabe, Placement = PlacementMode.Bottom, StaysOpen = true };
        CompletionList.ListBox.MouseDoubleClick += (_, _) => Uebernimm();
        // A click into the list hands the focus straight back to the editor.
        CompletionList.ListBox.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler((_, _) => textArea.TextView.Eingabe.Focus()), true);
    }

    public TextArea TextArea { get; }

    public CompletionList CompletionList { get; } = new();

    /// <summary>Start of the word the chosen entry replaces.</summary>
    public int StartOffset { get; set; }

    /// <summary>Closes as soon as the caret leaves the word.</summary>
    public bool CloseAutomatically { get; set; }

    /// <summary>Closes also when the caret goes back to the word start.</summary>
    public bool CloseWhenCaretAtBeginning { get; set; }

    public event EventHandler? Closed;

    public void Show()
    {
        if (_offen)
            return;
        _offen = true;
        _endOffset = Math.Max(_endOffset, TextArea.Caret.Offset);
        Verbinde(true);
        _huelle.PlacementRectangle = TextArea.TextView.Eingabe.GetRectFromCharacterIndex(Math.Min(StartOffset, TextArea.Document.TextLength));
        _huelle.IsOpen = true;
        Filtere();
    }

    public void Close()
    {
        if (!_offen)
            return;
        _offen = false;
        Verbinde(false);
        _huelle.IsOpen = false;
        Closed?.Invoke(this, EventArgs.Empty);
    }

    private void Verbinde(bool an)
    {
        if (an)
        {
            TextArea.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(Tasten));
            TextArea.Caret.PositionChanged += SchreibmarkeBewegt;
            TextArea.Document.Geaendert += DokumentGeaendert;
            TextArea.IsKeyboardFocusWithinChanged += FokusGewechselt;
        }
        else
        {
            TextArea.RemoveHandler(PreviewKeyDownEvent, new KeyEventHandler(Tasten));
            TextArea.Caret.PositionChanged -= SchreibmarkeBewegt;
            TextArea.Document.Geaendert -= DokumentGeaendert;
            TextArea.IsKeyboardFocusWithinChanged -= FokusGewechselt;
        }
    }

    private void Filtere()
        => CompletionList.SelectItem(TextArea.Document.GetText(StartOffset, Math.Max(0, Math.Min(TextArea.Caret.Offset, _endOffset) - StartOffset)));

    private void Uebernimm()
    {
        if (CompletionList.SelectedItem is not { } daten)
            return;
        var abschnitt = new Abschnitt(StartOffset, _endOffset - StartOffset);
        Close();
        daten.Complete(TextArea, abschnitt, EventArgs.Empty);
    }

    private void Tasten(object sender, KeyEventArgs e)
    {
        var liste = CompletionList.ListBox;
        switch (e.Key)
        {
            case Key.Down or Key.Up or Key.PageDown or Key.PageUp:
                CompletionList.Waehle(liste.SelectedIndex + e.Key switch { Key.Down => 1, Key.Up => -1, Key.PageDown => 8, _ => -8 });
                e.Handled = true;
                break;
            case Key.Enter or Key.Tab when CompletionList.SelectedItem is not null:
                e.Handled = true;
                Uebernimm();
                break;
            case Key.Escape:
                e.Handled = true;
                Close();
                break;
        }
    }

    /// <summary>The word's end moves with changes inside the word.</summary>
    private void DokumentGeaendert(int stelle, int entfernt, string neu)
    {
        if (stelle >= StartOffset && stelle <= _endOffset)
            _endOffset = Math.Max(StartOffset, _endOffset + neu.Length - entfernt);
    }

    private void SchreibmarkeBewegt(object? sender, EventArgs e)
    {
        var stelle = TextArea.Caret.Offset;
        if (CloseAutomatically && (stelle < StartOffset || stelle > _endOffset || (stelle == StartOffset && CloseWhenCaretAtBeginning)))
            Close();
        else
            Filtere();
    }

    // A click into the list takes the focus from the editor only briefly.
    private void FokusGewechselt(object sender, DependencyPropertyChangedEventArgs e) => Dispatcher.BeginInvoke(() =>
    {
        if (!TextArea.IsKeyboardFocusWithin && !IsKeyboardFocusWithin)
            Close();
    });
}
