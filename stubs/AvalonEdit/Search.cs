// Stand-in for AvalonEdit's search (ICSharpCode.AvalonEdit.Search): search strategies over a text
// (plain or regular expression, case, whole words), the search panel laid over a text editor and its
// commands. The panel looks as the application's style templates it; its search box is named
// PART_searchTextBox.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Search;

public enum SearchMode { Normal, RegEx }

/// <summary>A hit; <see cref="ReplaceWith"/> fills in groups ($1 …) for regular expressions.</summary>
public interface ISearchResult : ISegment
{
    string ReplaceWith(string replacement);
}

public interface ISearchStrategy
{
    /// <summary>All hits lying wholly in the range, in text order.</summary>
    IEnumerable<ISearchResult> FindAll(ITextSource document, int offset, int length);

    ISearchResult? FindNext(ITextSource document, int offset, int length);
}

/// <summary>The search pattern is no valid regular expression.</summary>
public class SearchPatternException(string message, Exception innerException) : Exception(message, innerException);

public static class SearchStrategyFactory
{
    public static ISearchStrategy Create(string searchPattern, bool ignoreCase, bool matchWholeWords, SearchMode mode)
    {
        var muster = mode == SearchMode.RegEx ? searchPattern : Regex.Escape(searchPattern);
        if (matchWholeWords)
            muster = $@"\b(?:{muster})\b";
        try
        {
            return new Suche(new Regex(muster, RegexOptions.Multiline | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None)), mode == SearchMode.RegEx);
        }
        catch (ArgumentException ex)
        {
            throw new SearchPatternException(ex.Message, ex);
        }
    }

    private sealed class Suche(Regex muster, bool mitGruppen) : ISearchStrategy
    {
        public IEnumerable<ISearchResult> FindAll(ITextSource document, int offset, int length)
        {
            for (var m = muster.Match(document.Text, offset); m.Success && m.Index + m.Length <= offset + length; m = m.NextMatch())
                if (m.Length > 0)
                    yield return new Fund(m, mitGruppen);
        }

        public ISearchResult? FindNext(ITextSource document, int offset, int length) => FindAll(document, offset, length).FirstOrDefault();
    }

    private sealed class Fund(Match treffer, bool mitGruppen) : ISearchResult
    {
        public int Offset => treffer.Index;
        public int Length => treffer.Length;
        public string ReplaceWith(string replacement) => mitGruppen ? treffer.Result(replacement) : replacement;
    }
}

public static class SearchCommands
{
    public static readonly RoutedCommand FindNext = new(nameof(FindNext), typeof(SearchPanel), [new KeyGesture(Key.F3)]);
    public static readonly RoutedCommand FindPrevious = new(nameof(FindPrevious), typeof(SearchPanel), [new KeyGesture(Key.F3, ModifierKeys.Shift)]);
    public static readonly RoutedCommand CloseSearchPanel = new(nameof(CloseSearchPanel), typeof(SearchPanel), [new KeyGesture(Key.Escape)]);
}

/// <summary>The search bar at the top right over the text: Ctrl+F opens it (a one-line selection becomes
/// the pattern), F3 and Shift+F3 go to the next and previous hit, Esc closes it.</summary>
public class SearchPanel : Control
{
    public static readonly DependencyProperty SearchPatternProperty = Eigenschaft(nameof(SearchPattern), "");
    public static readonly DependencyProperty MatchCaseProperty = Eigenschaft(nameof(MatchCase), false);
    public static readonly DependencyProperty WholeWordsProperty = Eigenschaft(nameof(WholeWords), false);
    public static readonly DependencyProperty UseRegexProperty = Eigenschaft(nameof(UseRegex), false);

    private readonly TextArea _flaeche;

    private SearchPanel(TextArea flaeche)
    {
        _flaeche = flaeche;
        Visibility = Visibility.Collapsed;
        HorizontalAlignment = HorizontalAlignment.Right;
        VerticalAlignment = VerticalAlignment.Top;
        Margin = new Thickness(0, 4, 24, 0);
    }

    public string SearchPattern { get => (string)GetValue(SearchPatternProperty); set => SetValue(SearchPatternProperty, value); }
    public bool MatchCase { get => (bool)GetValue(MatchCaseProperty); set => SetValue(MatchCaseProperty, value); }
    public bool WholeWords { get => (bool)GetValue(WholeWordsProperty); set => SetValue(WholeWordsProperty, value); }
    public bool UseRegex { get => (bool)GetValue(UseRegexProperty); set => SetValue(UseRegexProperty, value); }
    public bool IsClosed => Visibility != Visibility.Visible;

    /// <summary>Lays the (closed) search bar over the editor's text.</summary>
    public static SearchPanel Install(TextEditor editor)
    {
        var flaeche = editor.TextArea;
        var leiste = new SearchPanel(flaeche);
        flaeche.Leisten.Children.Add(leiste);
        flaeche.CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, (_, _) =>
        {
            if (editor.SelectionLength > 0 && !editor.SelectedText.Contains('\n'))
                leiste.SearchPattern = editor.SelectedText;
            leiste.Open();
        }));
        flaeche.CommandBindings.Add(new CommandBinding(SearchCommands.FindNext, (_, _) => leiste.FindNext()));
        flaeche.CommandBindings.Add(new CommandBinding(SearchCommands.FindPrevious, (_, _) => leiste.FindPrevious()));
        flaeche.CommandBindings.Add(new CommandBinding(SearchCommands.CloseSearchPanel, (_, _) => leiste.Close(), (_, e) => e.CanExecute = !leiste.IsClosed));
        return leiste;
    }

    /// <summary>Shows the bar and puts the focus into its search box.</summary>
    public void Open()
    {
        Visibility = Visibility.Visible;
        Dispatcher.BeginInvoke(() =>
        {
            if (Template?.FindName("PART_searchTextBox", this) is TextBox feld)
            {
                feld.Focus();
                feld.SelectAll();
            }
        }, DispatcherPriority.Input);
    }

    public void Close()
    {
        Visibility = Visibility.Collapsed;
        _flaeche.TextView.Eingabe.Focus();
    }

    /// <summary>Selects the next hit after the selection, from the start again at the end.</summary>
    public void FindNext() => Springe(true);

    /// <summary>Selects the previous hit before the selection, from the end again at the start.</summary>
    public void FindPrevious() => Springe(false);

    private static DependencyProperty Eigenschaft(string name, object vorgabe) => DependencyProperty.Register(name, vorgabe.GetType(),
        typeof(SearchPanel), new FrameworkPropertyMetadata(vorgabe, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    private void Springe(bool vorwaerts)
    {
        List<ISearchResult> funde;
        try
        {
            funde = string.IsNullOrEmpty(SearchPattern) ? [] : SearchStrategyFactory.Create(SearchPattern, !MatchCase, WholeWords,
                UseRegex ? SearchMode.RegEx : SearchMode.Normal).FindAll(_flaeche.Document, 0, _flaeche.Document.TextLength).ToList();
        }
        catch (SearchPatternException)
        {
            return;
        }
        if (funde.Count == 0)
            return;
        var feld = _flaeche.TextView.Eingabe;
        var fund = vorwaerts
            ? funde.FirstOrDefault(f => f.Offset >= feld.SelectionStart + feld.SelectionLength) ?? funde[0]
            : funde.LastOrDefault(f => f.Offset < feld.SelectionStart) ?? funde[^1];
        feld.Select(fund.Offset, fund.Length);
        _flaeche.Caret.BringCaretToView();
    }
}
