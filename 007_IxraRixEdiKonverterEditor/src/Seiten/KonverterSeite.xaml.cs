/*
 * Hosts the converter editor page: a list of stored converters, an AvalonEdit editor for the
 * definition language, and a lower tab area with findings, sample records, test-run output, a
 * recorded step-by-step trace and regression tests. Switching converters goes through
 * FrageSpeichern and ZeigeKonverter, which reset the editor, directory choice, breakpoints and
 * test state. While they do so, the _lade flag keeps the change handlers from marking the
 * converter as edited. Checks, test runs, traced runs, sample records and pattern values all hand
 * the current editor text and the test file's contents to Probelauf. Breakpoints, watched fields
 * and field halts are stored as JSON per saved converter through _speicher, separately from the
 * definition.
 */
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact;
using IxraRix.EdiKonverter.Edifact.Directories;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Search;
using Wpf.Ui.Appearance;
using InfoBarSeverity = Wpf.Ui.Controls.InfoBarSeverity;
using UiButton = Wpf.Ui.Controls.Button;

namespace IxraRix.EdiKonverter.Editor.Seiten;

public partial class KonverterSeite : Page
{
    /// <summary>
    /// Static routed commands; the constructor binds both to their handlers, and both share the
    /// KannErsetzen guard.
    /// </summary>
    public static readonly RoutedUICommand Ersetzen = new(Texte.K_Ersetzen, nameof(Ersetzen), typeof(KonverterSeite));

    public static readonly RoutedUICommand AlleErsetzen = new(Texte.K_AlleErsetzen, nameof(AlleErsetzen), typeof(KonverterSeite));

    /// <summary>Segmentenden, hinter denen in der Datei selbst kein Zeilenumbruch steht.</summary>
    private static readonly Regex SegmentendeOhneUmbruch = new(@"(?<!\?)'(?!\r?\n)", RegexOptions.Compiled);

    /// <summary>
    /// First entry of the directory list. Verzeichnisauswahl falls back to it, and GeltendeAusgabe
    /// then uses the edition read from the test file instead.
    /// </summary>
    private static readonly Verzeichnisausgabe Automatisch = new("", Texte.K_VerzeichnisAutomatisch);

    /// <summary>Ein Lesezugriff auf ein EDIFACT-Segment mit VALUE in der Definition.</summary>
    private static readonly Regex MusterImText = new(@"\b[A-Za-z0-9]{3}\+(?:\S*?[^A-Za-z0-9_\-])?VALUE(?:[^A-Za-z0-9_\-\s]\S*)?", RegexOptions.IgnoreCase);

    /// <summary>Ein Segmentkürzel in Anführungszeichen.</summary>
    private static readonly Regex SegmentImText = new(@"""(?<tag>[A-Za-z0-9]{3})""");

    /// <summary>
    /// Multiline, so any line of the definition can match. Erklaerung shows tooltips only when some
    /// line starts with ":" followed by FORMAT = and an optionally quoted EDIFACT.
    /// </summary>
    private static readonly Regex EdifactQuelle = new(@"^\s*:\s*FORMAT\s*=\s*""?EDIFACT", RegexOptions.IgnoreCase | RegexOptions.Multiline);

    /// <summary>
    /// Example: "UNH+1+INVOIC:D:96A:UN" skips the reference "1", matches the message type and
    /// ":D:", and captures "96A" as the edition. Testdatei uses only the first match.
    /// </summary>
    private static readonly Regex Nachrichtenversion = new(@"UNH\+[^+']*\+[A-Z0-9]+:D:(?<ausgabe>\d\d[A-Z])", RegexOptions.IgnoreCase);

    /// <summary>
    /// The current-line marker and the breakpoint margin; RichteAblaufEin attaches both to the
    /// editor.
    /// </summary>
    private readonly AblaufMarkierung _ablaufMarkierung = new();
    private readonly Haltepunktrand _haltepunkte = new();
    /// <summary>
    /// The last recorded trace. It stays null until StarteAblauf succeeds, and every
    /// step-navigation path returns early while it is null.
    /// </summary>
    private Ablauf? _ablauf;
    /// <summary>
    /// The licence hint from the last trace; when it is non-empty, ZeigeSchritt cuts the shown
    /// output at _ablaufAusschnitt and appends this text.
    /// </summary>
    private string _ablaufFehlt = "";
    private int? _ablaufAusschnitt;
    /// <summary>
    /// The editor text at recording time; ZeigeSchritt compares it with the current text to say
    /// that the trace no longer matches the definition.
    /// </summary>
    private string _ablaufDefinition = "";
    /// <summary>
    /// Index of the selected trace step, where -1 means none; only AblaufSchritte_SelectionChanged
    /// and StarteAblauf assign it.
    /// </summary>
    private int _schritt = -1;
    /// <summary>
    /// Set while StelleHaltepunkteHer rebuilds the margin, so that MerkeHaltepunkte does not write
    /// a half-restored state back to the store.
    /// </summary>
    private bool _stelleHaltepunkteHer;
    /// <summary>
    /// Watched fields, pinned at the top of the field list, and fields whose change stops
    /// GeheZumHalt. Both are compared case-insensitively and persisted by MerkeHaltepunkte.
    /// </summary>
    private readonly HashSet<string> _beobachtet = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _feldHalte = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Every field name that appears in the initial values or is changed by any step of the trace;
    /// GeheZumHalt warns about condition fields missing from this set.
    /// </summary>
    private HashSet<string> _bekannteFelder = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Layout thresholds for the header bar in device-independent units; Kopfleiste_SizeChanged and
    /// SetzeKompakt compare the width left for the name against NameMindestens.
    /// </summary>
    private const double NameMindestens = 250;
    private const double VerzeichnisBreit = 240;
    private const double VerzeichnisSchmal = 190;
    /// <summary>
    /// _knoepfeBeschriftet holds the button panel's width as last measured with labels, and is only
    /// updated while the bar is not compact.
    /// </summary>
    private bool _kompakt;
    private double _knoepfeBeschriftet;
    /// <summary>
    /// The original content of each header button, kept while compact mode shows icons only, so
    /// that it can be restored.
    /// </summary>
    private readonly Dictionary<UiButton, object?> _beschriftungen = new();
    /// <summary>
    /// Test results keyed by test Id, only for tests checked in this session; switching converters
    /// clears them through SetzeTestsZurueck.
    /// </summary>
    private readonly Dictionary<int, Testergebnis> _testergebnisse = new();
    private readonly IKonfigurationsSpeicher _speicher = App.Speicher;
    /// <summary>
    /// The starting definition that KonverterNeu_Click loads into a new converter. As a raw string
    /// literal, it has the indentation of the closing quotes removed from every line.
    /// </summary>
    private const string Vorlage = """
        ::GLOBAL-CONF
        :  TARGET-DECIMAL-MARK = "."
        :  TEMPLATE ~~SEG-END FIELD.SEG-ENDE.X1.TRIM = X"27"
        :  TEMPLATE ~~FILL-10 FIELD.FILL.X10.TRIM

        ::TARGET-CONF
        : RECORD.SEG-BGM
        :    ~~FILL-10                          = "BGM+380+"
        :    FIELD.BGM-NR.X35.TRIM
        :    ~~SEG-END

        ::SOURCE-CONF
        : RECORD-DELIMITER = X"0D0A"
        : FIELD-DELIMITER  = ";"
        : NO-RECORD-ID
        : RECORD.SOURCE-RECORD
        :    FIELD.SOURCE-DATA.X50

        ::RUN-CONF
        : IF SOURCE-DATA = "BGM"
        :    BGM-NR                             = GET_VALUE (2)
        :    WRITE SEG-BGM
        : END-IF
        """;

    /// <summary>
    /// Null means no converter is open, and the editor is then read-only. A converter with Id 0 has
    /// not been stored yet, which the delete, breakpoint and regression code check.
    /// </summary>
    private Konverter? _konverter;
    /// <summary>
    /// The unsaved-changes flag; AktualisiereKopf shows it as a dot after the name, and
    /// FrageSpeichern asks only when it is set.
    /// </summary>
    private bool _geaendert;
    /// <summary>
    /// Set while code itself fills controls, so that the resulting SelectionChanged and TextChanged
    /// events are not taken as user edits or user choices.
    /// </summary>
    private bool _lade;
    private readonly BefundMarkierung _markierung = new();
    /// <summary>
    /// _testausgabe is the displayed output, possibly cut for licence reasons. _testergebnis is the
    /// raw output that the ZUGFeRD preview uses. _testkopf holds the error and warning sections
    /// shown above the output.
    /// </summary>
    private string? _testausgabe;
    private string? _testergebnis;
    private string _testergebnisEingabe = "";
    private string _testkopf = "";
    /// <summary>
    /// Editor offset of the word start where the suggestion list was last dismissed, or -1;
    /// VorschlagBeimTippen does not reopen the list automatically at that word.
    /// </summary>
    private int _abgelehntAb = -1;
    private CompletionWindow? _vorschlaege;
    private SearchPanel? _suche;
    /// <summary>
    /// Cached sample records of the test file; null forces LadeBeispiel to run again when the
    /// sample tab is shown.
    /// </summary>
    private Beispieldatei? _beispiel;
    private string _beispielEingabe = "";
    /// <summary>
    /// Cache for Testdatei: the content is read again only when the path or the file's last write
    /// time differs from these values.
    /// </summary>
    private string? _testdateiPfad;
    private DateTime _testdateiStand;
    private string _testdateiInhalt = "";
    /// <summary>
    /// One tooltip instance reused for every hover explanation; it opens at the mouse position.
    /// </summary>
    private readonly ToolTip _erklaerung = new()
    {
        Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse,
    };

    /// <summary>
    /// The order below matters: the controls exist only after InitializeComponent, and the editor
    /// renderers must be registered before the first converter is shown.
    /// </summary>
    public KonverterSeite()
    {
        InitializeComponent();

        Editor.SyntaxHighlighting = DslHervorhebung.Laden();
        // Dispatcher.Invoke runs the highlighting reload on the page's own thread, whichever
        // thread raises the theme event.
        ApplicationThemeManager.Changed += (thema, _) =>
            Dispatcher.Invoke(() => Editor.SyntaxHighlighting = DslHervorhebung.Laden(DslHervorhebung.IstDunkel(thema)));
        Editor.MouseHover += Editor_MouseHover;
        Editor.MouseHoverStopped += (_, _) => _erklaerung.IsOpen = false;

        Verzeichnisse.Vorladen();
        // The directory choices are the Automatisch entry followed by every available directory
        // edition.
        KonverterVerzeichnis.ItemsSource = new[] { Automatisch }
            .Concat(Verzeichnisse.Verfuegbar).ToList();

        // Moving the caret in the sample view refreshes the pattern preview, and a double-click
        // inserts that pattern into the definition.
        Beispiel.TextArea.Caret.PositionChanged += (_, _) => ZeigeMustervorschlag();
        Beispiel.MouseDoubleClick += (_, _) => FuegeMusterEin();
        UntererBereich.SelectionChanged += (_, e) =>
        {
            // SelectionChanged bubbles up from nested selectors inside the tabs, so only a change
            // raised by the tab control itself counts. The sample records are loaded lazily, the
            // first time their tab is opened.
            if (ReferenceEquals(e.OriginalSource, UntererBereich) && UntererBereich.SelectedItem == BeispielTab && _beispiel == null)
                LadeBeispiel();
        };

        // TextEntered fires after the character is in the document, so the word start and the list
        // filter see it.
        Editor.TextArea.TextEntered += (_, e) => VorschlagBeimTippen(e.Text);

        // Ein Zeichen, das kein Wortzeichen ist, schließt die noch offene Vorschlagsliste.
        Editor.TextArea.TextEntering += (_, e) =>
        {
            if (_vorschlaege != null && e.Text.Length > 0 && !DslBefehle.IstWortzeichen(e.Text[0])) _vorschlaege.Close();
        };

        // DSL-Befunde unter der betreffenden Zeile markieren.
        Editor.TextArea.TextView.BackgroundRenderers.Add(_markierung);
        RichteAblaufEin();

        // Suche und Ersetzen öffnen sich als Leiste im Editor.
        _suche = SearchPanel.Install(Editor);
        // Ctrl+H below opens the bar with the replace field focused; these bindings perform the
        // actual replacing.
        CommandBindings.Add(new CommandBinding(Ersetzen, ErsetzeEinen, KannErsetzen));
        CommandBindings.Add(new CommandBinding(AlleErsetzen, ErsetzeAlle, KannErsetzen));

        Editor.TextArea.Caret.PositionChanged += (_, _) =>
            PositionText.Text = string.Format(Texte.K_Position, Editor.TextArea.Caret.Line, Editor.TextArea.Caret.Column);

        Editor.TextArea.PreviewKeyDown += (_, e) =>
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
            var taste = e.Key == Key.System ? e.SystemKey : e.Key;

            // STRG+ALT+Pfeil hoch/runter springt zum vorigen oder nächsten gleichen Wort.
            if (System.Windows.Input.Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt)
                && (taste is Key.Up or Key.Down))
            {
                e.Handled = true;
                SpringeZumGleichenWort(taste == Key.Down);
                return;
            }

            // On a read-only editor, for example when no converter is open, only the word jump
            // above still works.
            if (Editor.IsReadOnly) return;

            // Alt+B must be read from SystemKey because Alt turns it into a system key; && binds
            // tighter than ||, so each pair of conditions is tested on its own.
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.B
                || System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Space)
            {
                e.Handled = true;
                ZeigeVorschlaege(false);
                return;
            }

            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.H)
            {
                e.Handled = true;
                OeffneErsetzen();
            }
        };

        // Start with an empty page: no converter selected, editor read-only.
        LadeKonverterListe();
        ZeigeKonverter(null);

        // Loaded can fire again whenever the page is shown, so the partner list is refreshed each
        // time, and LadeTestPartner keeps the selection by Id.
        Loaded += (_, _) =>
        {
            SchalteSeitenScrollAb();
            LadeTestPartner();
        };
    }

    /// <summary>Schaltet das Rollen der umgebenden Seite ab.</summary>
    private void SchalteSeitenScrollAb() => Seitenscroll.SchalteAb(this);

    /// <summary>Der Eintrag der Verzeichnisliste zur gespeicherten Ausgabe, sonst Automatisch.</summary>
    private Verzeichnisausgabe Verzeichnisauswahl(string? ausgabe)
        => KonverterVerzeichnis.Items.Cast<Verzeichnisausgabe>().FirstOrDefault(v => v.Ausgabe.Length > 0 && v.Ausgabe.Equals(ausgabe, StringComparison.OrdinalIgnoreCase))
            ?? Automatisch;

    /// <summary>Ein anderes Verzeichnis ist eine Änderung am Konverter.</summary>
    private void KonverterVerzeichnis_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // ZeigeKonverter sets the selection under _lade; only a choice made by the user marks the
        // converter as changed.
        if (_lade || _konverter == null) return;
        _geaendert = true;
        AktualisiereKopf();
    }

    /// <summary>Die gewählte Verzeichnisausgabe; bei Automatisch die aus der Testdatei.</summary>
    private string? GeltendeAusgabe(string? ausgabeAusTestdatei)
    {
        var gewaehlt = (KonverterVerzeichnis.SelectedItem as Verzeichnisausgabe)?.Ausgabe;
        // The Automatisch entry has no edition of its own, so the edition found in the test file's
        // UNH is used.
        return string.IsNullOrEmpty(gewaehlt) ? ausgabeAusTestdatei : gewaehlt;
    }

    /// <summary>Ein Hinweis, wenn das Verzeichnis zur Ausgabe nicht vorhanden ist.</summary>
    private static string Ersatzhinweis(string ausgabe)
        => Verzeichnisse.IstVorhanden(ausgabe) ? "" : string.Format(Texte.K_Ersatzhinweis, ausgabe.ToUpperInvariant());

    /// <summary>Öffnet die Vorschläge beim Tippen eines Wortzeichens, außer an einem Wort, an dem die Liste eben geschlossen wurde.</summary>
    private void VorschlagBeimTippen(string text)
    {
        // Only one typed word character opens the list; longer inserted text and separators are
        // ignored.
        if (Editor.IsReadOnly || text.Length != 1 || !DslBefehle.IstWortzeichen(text[0])) return;

        if (_vorschlaege is { } offen)
        {
            // With the list already open, the check is deferred at Background priority so that it
            // runs after the pending input work on the dispatcher.
            Dispatcher.BeginInvoke(() => DslBefehle.Pruefe(offen, Editor.TextArea), DispatcherPriority.Background);
            return;
        }

        // Example: the list was dismissed at a word starting at offset 100, so further letters of
        // that word leave it closed until the caret starts a new word.
        if (DslBefehle.Wortanfang(Editor.TextArea) != _abgelehntAb)
            ZeigeVorschlaege(automatisch: true);
    }

    /// <summary>Zeigt die Vorschläge; gibt es keine, unterbleibt das Fenster.</summary>
    private void ZeigeVorschlaege(bool automatisch)
    {
        // An earlier window is closed first; its Closed handler still sees itself in _vorschlaege
        // and clears the field before the new window is stored.
        _vorschlaege?.Close();
        if (DslBefehle.Zeige(Editor.TextArea, automatisch) is not { } fenster) return;

        _vorschlaege = fenster;
        _abgelehntAb = -1;
        var anfang = fenster.StartOffset;

        fenster.Closed += (_, _) =>
        {
            // A later window may already be stored; only the window's own entry is cleared.
            if (ReferenceEquals(_vorschlaege, fenster)) _vorschlaege = null;

            // Ohne Auswahl geschlossen: an diesem Wort öffnet sich die Liste nicht erneut von selbst.
            if (Editor.TextArea.Caret.Offset > anfang && DslBefehle.Wortanfang(Editor.TextArea) == anfang)
                _abgelehntAb = anfang;
        };
    }

    /// <summary>Das Ersetzenfeld der Suchleiste.</summary>
    private TextBox? ErsetzenFeld
        => _suche?.Template?.FindName("ErsetzenText", _suche) as TextBox;

    /// <summary>Öffnet die Suchleiste zum Ersetzen; eine einzeilige Markierung wird zum Suchmuster.</summary>
    private void OeffneErsetzen()
    {
        // Only a single-line selection becomes the search pattern; a selection spanning lines
        // leaves the previous pattern.
        if (Editor.SelectionLength > 0 && !Editor.SelectedText.Contains('\n'))
            _suche!.SearchPattern = Editor.SelectedText;

        _suche!.Open();
        // Focusing is deferred at Input priority so that it runs after Open has taken effect and
        // the replace field can be found in the panel's template.
        Dispatcher.BeginInvoke(() =>
        {
            ErsetzenFeld?.Focus();
            ErsetzenFeld?.SelectAll();
        }, DispatcherPriority.Input);
    }

    /// <summary>Springt zum nächsten oder vorigen Vorkommen der Markierung oder des Worts am Cursor.</summary>
    private void SpringeZumGleichenWort(bool vorwaerts)
    {
        var text = Editor.Document.Text;

        int beginn, laenge;
        // A single-line selection is searched as it stands; otherwise the word around the caret is
        // used.
        if (Editor.SelectionLength > 0 && !Editor.SelectedText.Contains('\n'))
        {
            beginn = Editor.SelectionStart;
            laenge = Editor.SelectionLength;
        }
        else
        {
            // Example: caret at offset 11 inside "abc" at offsets 10–12; beginn is 10, the scan
            // stops at 13, and laenge is 3.
            beginn = DslBefehle.Wortanfang(Editor.TextArea);
            var ende = Editor.CaretOffset;
            while (ende < text.Length && DslBefehle.IstWortzeichen(text[ende])) ende++;
            laenge = ende - beginn;
        }
        // No selection and no word characters at the caret means there is nothing to search for.
        if (laenge == 0) return;

        var wort = text.Substring(beginn, laenge);
        // A boundary is the start or end of the text, or any place where a word character does not
        // meet another word character.
        bool Grenze(int stelle) => stelle <= 0 || stelle >= text.Length || !DslBefehle.IstWortzeichen(text[stelle - 1]) || !DslBefehle.IstWortzeichen(text[stelle]);

        // Ein ganzes Wort wird nur als ganzes Wort gesucht.
        var wortgrenze = wort.All(DslBefehle.IstWortzeichen) && Grenze(beginn) && Grenze(beginn + laenge);

        var alle = new List<int>();
        // Searching again from t + 1 also finds overlapping occurrences; the comparison ignores
        // case.
        for (var t = text.IndexOf(wort, StringComparison.OrdinalIgnoreCase); t >= 0; t = text.IndexOf(wort, t + 1, StringComparison.OrdinalIgnoreCase))
            if (!wortgrenze || (Grenze(t) && Grenze(t + laenge))) alle.Add(t);

        // Strict comparisons skip the occurrence at beginn itself. There is no wrap-around: past
        // the last match, -1 leads to the hint.
        var ziel = vorwaerts ? alle.FirstOrDefault(t => t > beginn, -1) : alle.LastOrDefault(t => t < beginn, -1);
        if (ziel < 0)
        {
            MainWindow.Hinweis(Texte.K_NichtsGefunden,
                string.Format(vorwaerts ? Texte.K_NichtWeiterUnten : Texte.K_NichtWeiterOben, wort), InfoBarSeverity.Informational);
            return;
        }
        Editor.Select(ziel, laenge);
        Editor.TextArea.Caret.BringCaretToView();
    }

    /// <summary>
    /// Replacing needs an open, editable converter and a non-empty search pattern.
    /// </summary>
    private void KannErsetzen(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = _konverter != null && !Editor.IsReadOnly && !string.IsNullOrEmpty(_suche!.SearchPattern);

    /// <summary>Baut aus Muster und Schaltern der Suchleiste die Suchstrategie.</summary>
    private ISearchStrategy? Suchstrategie()
    {
        try
        {
            // The second argument means "ignore case", hence the negation. An invalid pattern,
            // such as a broken regular expression, throws SearchPatternException, which is
            // reported, and the null result stops the command.
            return SearchStrategyFactory.Create(_suche!.SearchPattern, !_suche.MatchCase, _suche.WholeWords,
                _suche.UseRegex ? SearchMode.RegEx : SearchMode.Normal);
        }
        catch (SearchPatternException ex)
        {
            MainWindow.Hinweis(Texte.K_SuchmusterUngueltig, ex.Message, InfoBarSeverity.Error);
            return null;
        }
    }

    private void ErsetzeEinen(object sender, ExecutedRoutedEventArgs e)
    {
        if (Suchstrategie() is not { } strategie) return;

        // Steht unter dem Cursor schon ein Fund, wird er ersetzt; dann springt die Suche zum nächsten.
        if (Editor.SelectionLength > 0 && strategie.FindNext(Editor.Document, Editor.SelectionStart, Editor.SelectionLength) is { } treffer
            && treffer.Offset == Editor.SelectionStart && treffer.Length == Editor.SelectionLength)
        {
            Editor.Document.Replace(treffer, treffer.ReplaceWith(ErsetzenFeld?.Text ?? ""));
        }
        _suche!.FindNext();
    }

    private void ErsetzeAlle(object sender, ExecutedRoutedEventArgs e)
    {
        if (Suchstrategie() is not { } strategie) return;

        // All matches are collected before any edit, because each replacement shifts the offsets
        // that follow it.
        var treffer = strategie.FindAll(Editor.Document, 0, Editor.Document.TextLength).ToList();
        if (treffer.Count == 0)
        {
            MainWindow.Hinweis(Texte.K_NichtsGefunden, string.Format(Texte.K_KommtNichtVor, _suche!.SearchPattern), InfoBarSeverity.Informational);
            return;
        }

        var ersetzung = ErsetzenFeld?.Text ?? "";
        Editor.Document.BeginUpdate();
        try
        {
            // Von hinten: Andere Versätze bleiben dabei gültig.
            foreach (var fund in treffer.AsEnumerable().Reverse())
                Editor.Document.Replace(fund, fund.ReplaceWith(ersetzung));
        }
        finally
        {
            Editor.Document.EndUpdate(); // Ein Rückgängig für den ganzen Austausch
        }
        // The message reports how many matches were replaced and that a single undo reverts them
        // all.
        MainWindow.Hinweis(string.Format(Texte.K_Ersetzt, treffer.Count), Texte.K_ErsetztRueckgaengig, InfoBarSeverity.Success);
    }

    private void LadeTestPartner()
    {
        // The previous selection is kept by Id; if that partner is gone, the first one is chosen,
        // and an empty list leaves nothing selected.
        var gewaehlt = (TestPartner.SelectedItem as Partner)?.Id;
        var partner = _speicher.AllePartner();
        TestPartner.ItemsSource = partner;
        TestPartner.SelectedItem = partner.FirstOrDefault(p => p.Id == gewaehlt) ?? partner.FirstOrDefault();
    }

    private void LadeKonverterListe()
    {
        // Replacing ItemsSource can raise SelectionChanged; without _lade this would ask to save
        // and load a converter.
        _lade = true;
        KonverterListe.ItemsSource = _speicher.AlleKonverter();
        _lade = false;
    }

    private void WaehleKonverter(string? name)
    {
        _lade = true;
        // A null name or an unknown name clears the list selection.
        KonverterListe.SelectedItem = KonverterListe.Items.OfType<Konverter>()
            .FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase));
        _lade = false;
    }

    private void ZeigeKonverter(Konverter? konverter)
    {
        // _konverter must be set first: SetzeTestsZurueck and AktualisiereKopf below read it.
        _konverter = konverter;
        // Setting the name, text and directory raises change events; _lade keeps them from marking
        // the converter as changed.
        _lade = true;
        KonverterName.Text = konverter?.Name ?? "";
        Editor.Text = konverter?.Definition ?? "";
        KonverterVerzeichnis.SelectedItem = Verzeichnisauswahl(konverter?.Verzeichnis);
        _lade = false;
        // Runs after Editor.Text is set, because FindeZeile matches stored breakpoints against the
        // new lines.
        StelleHaltepunkteHer(konverter);

        SetzeTestsZurueck();
        KonverterVerzeichnis.IsEnabled = konverter != null;
        // An opened converter starts out unchanged, whatever the events above did.
        _geaendert = false;
        KonverterName.IsEnabled = konverter != null;
        Editor.IsReadOnly = konverter == null;
        // Clears the findings list, the line markers and the findings tab counter.
        ZeigeBefunde([]);
        _testausgabe = null;
        _testergebnis = null;
        _testkopf = "";
        TestAusgabe.Text = "";
        AktualisiereKopf();
    }

    private void KonverterListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_lade) return;

        // The new name is read before FrageSpeichern, since saving reloads the list and changes
        // its selection.
        var name = (KonverterListe.SelectedItem as Konverter)?.Name;

        if (!FrageSpeichern())
        {
            // Cancelling, or a failed save, keeps the current converter, so the list selection is
            // put back on it.
            WaehleKonverter(_konverter?.Name); // Ungespeicherte Änderungen bleiben: Auswahl zurücknehmen
            return;
        }
        // The converter is loaded fresh from the store, and the list is reselected afterwards
        // because saving may have rebuilt it.
        ZeigeKonverter(name == null ? null : _speicher.LadeKonverter(name));
        WaehleKonverter(name);
    }

    private void KonverterNeu_Click(object sender, RoutedEventArgs e)
    {
        if (!FrageSpeichern()) return;

        // The new converter is not in the list yet, so the selection is cleared.
        WaehleKonverter(null);
        ZeigeKonverter(new Konverter { Definition = Vorlage });
        // Set after ZeigeKonverter, which resets the flag, so that the new converter counts as
        // unsaved.
        _geaendert = true;
        AktualisiereKopf();
        KonverterName.Focus();
    }

    private void AusSatzbeschreibung_Click(object sender, RoutedEventArgs e)
    {
        if (!FrageSpeichern()) return;

        var fenster = new SatzbeschreibungFenster { Owner = Window.GetWindow(this) };
        if (fenster.ShowDialog() != true) return;

        // Der Entwurf ist ein neuer, noch ungespeicherter Konverter; der Name wird bewusst vergeben.
        WaehleKonverter(null);
        ZeigeKonverter(new Konverter { Definition = fenster.Definition, Verzeichnis = fenster.GewaehlteAusgabe });
        // Sample records were cut for the previous definition; clearing them makes the sample tab
        // load them again.
        _beispiel = null;
        _geaendert = true;
        AktualisiereKopf();
        KonverterName.Focus();
        MainWindow.Hinweis(Texte.K_EntwurfErzeugt, Texte.K_EntwurfErgaenzen, InfoBarSeverity.Informational);
    }

    private void KonverterSpeichern_Click(object sender, RoutedEventArgs e) => SpeichereKonverter();

    private bool SpeichereKonverter()
    {
        // With no converter there is nothing to save, and true lets FrageSpeichern continue.
        if (_konverter == null) return true;

        // Plain-text passwords in the editor are replaced before the text is read, so the stored
        // definition carries the replaced text.
        VerschluesseleSqlKennwort();
        // A separate object is saved; _konverter is replaced only after the store accepts it, so a
        // failed save changes nothing on the page.
        var gelesen = new Konverter
        {
            Id = _konverter.Id,
            Name = KonverterName.Text.Trim(),
            Definition = Editor.Text,
            Verzeichnis = (KonverterVerzeichnis.SelectedItem as Verzeichnisausgabe)?.Ausgabe ?? "",
        };
        try
        {
            _speicher.SpeichereKonverter(gelesen);
        }
        catch (InvalidOperationException ex)
        {
            MainWindow.Hinweis(Texte.K_NichtGespeichert, ex.Message, InfoBarSeverity.Error);
            return false;
        }

        // Die Haltepunkte werden getrennt gespeichert: den bisherigen Stand übernehmen.
        gelesen.Haltepunkte = _konverter.Haltepunkte;
        _konverter = gelesen;
        _geaendert = false;
        MerkeHaltepunkte(); // Ein neuer Konverter hat erst jetzt eine Id

        // A converter saved for the first time may now have an Id, which LadeTests needs to list
        // its tests.
        LadeTests();
        LadeKonverterListe();
        WaehleKonverter(gelesen.Name);
        // The definition is saved even with findings; they are shown and marked, and the message
        // turns into a warning.
        var befunde = Probelauf.Pruefe(gelesen.Definition);
        ZeigeBefunde(befunde);
        if (befunde.Count == 0)
            MainWindow.Hinweis(string.Format(Texte.K_Gespeichert, gelesen.Name), "", InfoBarSeverity.Success);
        else
            MainWindow.Hinweis(string.Format(Texte.K_GespeichertMitBefunden, gelesen.Name, befunde.Count),
                Texte.K_BefundzeilenRot, InfoBarSeverity.Warning);
        AktualisiereKopf();
        return true;
    }

    /// <summary>Ersetzt Kennwörter im Klartext in der Definition durch ihre verschlüsselte Form.</summary>
    private void VerschluesseleSqlKennwort()
    {
        // Returns the places to replace in the current text; when there are none, the document is
        // left untouched.
        var verschluesselungen = SqlKennwort.Verschluesselungen(Editor.Text);
        if (verschluesselungen.Count == 0) return;

        // BeginUpdate and EndUpdate bundle all replacements into one document update.
        Editor.Document.BeginUpdate();
        try
        {
            foreach (var textersetzung in verschluesselungen)
                Editor.Document.Replace(textersetzung.Stelle, textersetzung.Laenge, textersetzung.Neu);
        }
        finally
        {
            Editor.Document.EndUpdate();
        }
    }

    private void KonverterLoeschen_Click(object sender, RoutedEventArgs e)
    {
        if (_konverter == null) return;
        // A stored converter is deleted only after confirmation; an unsaved one is simply dropped
        // without asking.
        if (_konverter.Id != 0)
        {
            if (!MainWindow.Frage(string.Format(Texte.K_LoeschenFrage, _konverter.Name))) return;
            try
            {
                _speicher.LoescheKonverter(_konverter.Name);
            }
            catch (InvalidOperationException ex)
            {
                MainWindow.Hinweis(Texte.K_NichtGeloescht, ex.Message, InfoBarSeverity.Error);
                return;
            }
            MainWindow.Hinweis(string.Format(Texte.K_Geloescht, _konverter.Name), "", InfoBarSeverity.Success);
        }
        // Afterwards the page is empty again, and the list is rebuilt without the deleted entry.
        ZeigeKonverter(null);
        LadeKonverterListe();
    }

    private void KonverterName_TextChanged(object sender, TextChangedEventArgs e) => MerkeAenderung();

    private void Editor_TextChanged(object sender, EventArgs e)
    {
        MerkeAenderung();

        // Eine geänderte Definition macht das letzte Testergebnis und die Befundmarkierung ungültig.
        _testergebnis = null;
        // While ZeigeKonverter is loading text, the markers are left alone because it sets its own
        // findings right after.
        if (!_lade) _markierung.Setze(Editor.TextArea.TextView, []);
    }

    /// <summary>Merkt sich, dass am Konverter Ungespeichertes steht, und spiegelt es im Kopf – aber nur bei einem vorhandenen Konverter.</summary>
    private void MerkeAenderung()
    {
        // Changes during loading, or with no converter open, are not user edits.
        if (_lade || _konverter == null) return;
        _geaendert = true;
        AktualisiereKopf();
    }

    /// <summary>Fragt vor einem Wechsel, ob Ungespeichertes gesichert wird – ja, nein und abbrechen; true = weitermachen.</summary>
    public bool FrageSpeichern()
    {
        // Nothing unsaved means the caller may go ahead without asking.
        if (!_geaendert || _konverter == null) return true;

        // The message names the converter as typed in the name box, or uses a placeholder when the
        // box is empty.
        var ergebnis = System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow,
            string.Format(Texte.K_AenderungenSpeichern,
                KonverterName.Text.Trim().Length > 0 ? KonverterName.Text.Trim() : Texte.K_OhneNamen),
            Texte.Produktname, System.Windows.MessageBoxButton.YesNoCancel,
            System.Windows.MessageBoxImage.Question);

        if (ergebnis == System.Windows.MessageBoxResult.Cancel) return false;
        // Yes saves first; if saving fails, false keeps the user on the current converter.
        if (ergebnis == System.Windows.MessageBoxResult.Yes) return SpeichereKonverter();

        // No discards only the flag; the caller then replaces the editor contents.
        _geaendert = false;
        AktualisiereKopf();
        return true;
    }

    private void AktualisiereKopf()
        => KopfText.Text = _konverter == null
            ? Texte.K_KeinKonverter
            : (_konverter.Name.Length > 0 ? _konverter.Name : Texte.K_NeuerKonverter) + (_geaendert ? "  ●" : "");

    private void Pruefen_Click(object sender, RoutedEventArgs e)
    {
        if (_konverter == null) return;

        // Checks the current editor text, including unsaved changes, without running it.
        var befunde = Probelauf.Pruefe(Editor.Text);
        ZeigeBefunde(befunde);
        // The findings tab is shown even without findings; ZeigeBefunde switches to it only when
        // there are some.
        UntererBereich.SelectedItem = BefundeTab;

        if (befunde.Count == 0)
            MainWindow.Hinweis(Texte.K_KeineBefunde, Texte.K_VollstaendigVerstanden, InfoBarSeverity.Success);
        else
            MainWindow.Hinweis(string.Format(Texte.K_AnzahlBefunde, befunde.Count), Texte.K_DoppelklickZeile, InfoBarSeverity.Warning);
    }

    private void ZeigeBefunde(IReadOnlyList<Diagnose> befunde)
    {
        BefundListe.ItemsSource = befunde;
        // The tab header carries the count once there are findings.
        BefundeTab.Header = befunde.Count == 0 ? Texte.K_Befunde : string.Format(Texte.K_BefundeAnzahl, befunde.Count);
        // Findings without a line number (Zeile ≤ 0) stay in the list but get no marker.
        _markierung.Setze(Editor.TextArea.TextView, befunde.Where(b => b.Zeile > 0).Select(b => b.Zeile));

        if (befunde.Count > 0) UntererBereich.SelectedItem = BefundeTab;
    }

    private void BefundListe_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Findings without a line cannot be jumped to, so double-clicking them does nothing.
        if (BefundListe.SelectedItem is not Diagnose befund || befund.Zeile <= 0) return;

        // Hat der Befund einen Ersatzvorschlag, wird er in der Zeile eingesetzt.
        if (befund.Vorschlag is { } vorschlag && !Editor.IsReadOnly && SetzeEin(befund.Zeile, vorschlag))
        {
            ZeigeBefunde(Probelauf.Pruefe(Editor.Text));
            MainWindow.Hinweis(Texte.K_VorschlagEingesetzt,
                string.Format(Texte.K_VorschlagEingesetztText, vorschlag.Alt, vorschlag.Neu), InfoBarSeverity.Success);
            return;
        }
        // Otherwise the double-click just selects the finding's line.
        GeheZuZeile(befund.Zeile);
    }

    /// <summary>Ersetzt das erste Vorkommen des kaputten Bezeichners in der Befundzeile; false, wenn die Zeile es nicht mehr enthält.</summary>
    private bool SetzeEin(int zeile, Ersetzung vorschlag)
    {
        // The text may have become shorter since the check ran, so the finding's line can lie past
        // the end.
        if (zeile > Editor.Document.LineCount) return false;

        var position = Editor.Document.GetLineByNumber(zeile);
        // Ordinal comparison, first occurrence only; a line that no longer contains the old text
        // is left as it is.
        var stelle = Editor.Document.GetText(position).IndexOf(vorschlag.Alt, StringComparison.Ordinal);
        if (stelle < 0) return false;

        // Example: the line starts at offset 120 and the old text is at position 7 within it, so
        // the replacement starts at offset 127.
        Editor.Document.Replace(position.Offset + stelle, vorschlag.Alt.Length, vorschlag.Neu);
        GeheZuZeile(zeile);
        return true;
    }

    /// <summary>Öffnet den Konverter mit der angegebenen Testdatei im Beispielreiter.</summary>
    public bool ZeigeTestdatei(string konverterName, string pfad)
    {
        // The converter is switched only when a different one is asked for (case-insensitive), and
        // cancelling the save question stops the call.
        if (!string.Equals(_konverter?.Name, konverterName, StringComparison.OrdinalIgnoreCase))
        {
            if (!FrageSpeichern()) return false;
            ZeigeKonverter(_speicher.LadeKonverter(konverterName));
            WaehleKonverter(konverterName);
        }
        TestEingabe.Text = pfad;
        // Clearing the cache makes LadeBeispiel read the new file rather than keep older records.
        _beispiel = null;
        UntererBereich.SelectedItem = BeispielTab;
        LadeBeispiel();
        return true;
    }

    // ---------------- Beispielsätze ----------------

    private void BeispielLaden_Click(object sender, RoutedEventArgs e) => LadeBeispiel();

    private void MitNachsatz_Click(object sender, RoutedEventArgs e) => ZeigeMustervorschlag();

    private void MusterEinfuegen_Click(object sender, RoutedEventArgs e) => FuegeMusterEin();

    /// <summary>Liest die Testdatei und zeigt ihre Sätze als Rohdaten.</summary>
    private void LadeBeispiel()
    {
        // Testdatei returns null content when the file is missing or unreadable.
        var eingabe = Testdatei().eingabe;
        if (eingabe == null)
        {
            _beispiel = null;
            Beispiel.Text = "";
            MusterVorschau.Text = Texte.K_ZuerstEingabedatei;
            return;
        }

        // Die Eingabe, der diese Rohdaten entstammen, für die Werteprobe der Muster.
        _beispielEingabe = eingabe;
        // The definition decides how the input is split into records and whether it is treated as
        // EDIFACT.
        _beispiel = Probelauf.Beispielsaetze(Editor.Text, eingabe, 5000);
        Beispiel.Text = string.Join("\n", _beispiel.Saetze);
        // The preview starts with a hint suited to the kind of input until the caret lands on a
        // value.
        MusterVorschau.Text = _beispiel.Edifact ? Texte.K_SchreibmarkeEdifact : Texte.K_SchreibmarkeCsv;
    }

    /// <summary>Der Mustervorschlag zur Cursorstelle in den Beispielsätzen.</summary>
    private Mustervorschlag? AktuellerMustervorschlag()
    {
        // No records, or a caret on a line past the last record, such as a trailing empty line,
        // gives no suggestion.
        if (_beispiel == null || Beispiel.TextArea.Caret.Line > _beispiel.Saetze.Count) return null;

        // Caret lines and columns are 1-based; the record list and Mustererzeugung use 0-based
        // positions.
        var zeile = _beispiel.Saetze[Beispiel.TextArea.Caret.Line - 1];
        var spalte = Beispiel.TextArea.Caret.Column - 1;

        // Non-EDIFACT records get a GET_VALUE pattern built from the field separator.
        if (!_beispiel.Edifact)
            return Mustererzeugung.GetValue(zeile, spalte, _beispiel.Feldtrenner);

        // Ein nicht ladbares Verzeichnis schadet dem Vorschlag nicht, es gibt nur keine Benennungen.
        EdifactDirectory? verzeichnis = null, dienst = null;
        try
        {
            verzeichnis = Verzeichnisse.Fuer(GeltendeAusgabe(Testdatei().ausgabe));
            dienst = Verzeichnisse.Dienst;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException or FormatException) { }

        // Only the first character of each separator string is passed on; the MitNachsatz box
        // decides the last argument.
        return Mustererzeugung.Erzeuge(zeile, spalte, _beispiel.Gruppentrenner[0], _beispiel.Feldtrenner[0], _beispiel.Freigabe, verzeichnis, dienst, MitNachsatz.IsChecked == true);
    }

    /// <summary>Zeigt das Muster zur Cursorstelle und die Werte, die es in der Datei trifft.</summary>
    private void ZeigeMustervorschlag()
    {
        if (_beispiel == null) return;
        // With the caret outside any value, EDIFACT input shows a hint and other input shows
        // nothing.
        if (AktuellerMustervorschlag() is not { } vorschlag)
        {
            MusterVorschau.Text = _beispiel.Edifact ? Texte.K_Segmentkennung : "";
            return;
        }

        var text = string.Format(Texte.K_LiestHier, vorschlag.Muster, vorschlag.Wert);
        if (_beispiel.Edifact)
        {
            // At most 4 values are collected from the same input the records came from, and they
            // are listed only when there are at least two.
            var werte = Probelauf.Musterwerte(Editor.Text, _beispielEingabe, vorschlag.Muster, 4);
            if (werte.Count > 1) text += string.Format(Texte.K_InDerDatei, string.Join("  |  ", werte));
        }
        MusterVorschau.Text = text;
    }

    /// <summary>Setzt das Muster zur Cursorstelle in die Definition am Cursor, ersetzt dort markierten Text.</summary>
    private void FuegeMusterEin()
    {
        // Needs an editable converter and a pattern at the sample caret; otherwise the call does
        // nothing.
        if (_konverter == null || Editor.IsReadOnly || AktuellerMustervorschlag() is not { } vorschlag) return;

        // Replaces the current selection; with nothing selected, the pattern is inserted at the
        // caret.
        Editor.Document.Replace(Editor.SelectionStart, Editor.SelectionLength, vorschlag.Muster);
        Editor.Focus();
        MainWindow.Hinweis(Texte.K_MusterEingefuegt, string.Format(Texte.K_MusterEingefuegtText, vorschlag.Muster, vorschlag.Wert), InfoBarSeverity.Success);
    }

    /// <summary>Hält der Zeiger einen Musterzugriff oder ein EDIFACT-Segment an, erklärt ein Tooltip die Stelle.</summary>
    private void Editor_MouseHover(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // Null when the pointer is not over text.
        if (Editor.GetPositionFromPoint(e.GetPosition(Editor)) is not { } position) return;
        var zeile = Editor.Document.GetText(Editor.Document.GetLineByNumber(position.Line));
        // The editor column is 1-based; Erklaerung works on 0-based positions in the line.
        if (Erklaerung(zeile, position.Column - 1) is not { } text) return;

        _erklaerung.Content = ErklaerungsText(text);
        _erklaerung.PlacementTarget = Editor;
        _erklaerung.IsOpen = true;
        // Marks the hover as handled once this page shows its own tooltip.
        e.Handled = true;
    }

    /// <summary>Der Tooltip mit dem Lesehinweis hervorgehoben, der Rest schlicht.</summary>
    private static TextBlock ErklaerungsText(string erklaerung)
    {
        // Monospaced text wrapped at a fixed maximum width keeps pattern explanations aligned.
        var text = new TextBlock
        {
            FontFamily = new System.Windows.Media.FontFamily("Cascadia Mono, Consolas"),
            FontSize = 12,
            TextWrapping = System.Windows.TextWrapping.Wrap,
            MaxWidth = 680,
        };
        // The highlight colour depends on whether the current theme is dark.
        var farbe = new System.Windows.Media.SolidColorBrush(
            DslHervorhebung.IstDunkel(ApplicationThemeManager.GetAppTheme())
                ? System.Windows.Media.Color.FromRgb(0xF0, 0xB0, 0x70)
                : System.Windows.Media.Color.FromRgb(0xB8, 0x43, 0x0F));
        var hinweis = Musterbeschreibung.Lesehinweis;
        // Splitting at the hint and adding it back before every part but the first restores each
        // occurrence in bold. Example: "A·h·B·h·C" gives A, bold h, B, bold h, C.
        var teile = erklaerung.Split(hinweis);
        for (var i = 0; i < teile.Length; i++)
        {
            if (i > 0)
                text.Inlines.Add(new System.Windows.Documents.Run(hinweis)
                {
                    Foreground = farbe,
                    FontWeight = System.Windows.FontWeights.Bold,
                });
            text.Inlines.Add(new System.Windows.Documents.Run(teile[i]));
        }
        return text;
    }

    /// <summary>Die Erklärung zu einem EDIFACT-Muster oder Segmentkürzel am Zeigerort, samt dem verwendeten Verzeichnis.</summary>
    private string? Erklaerung(string zeile, int spalte)
    {
        // Explanations exist only for definitions that contain the EDIFACT format line.
        if (!EdifactQuelle.IsMatch(Editor.Text)) return null;

        // A pattern match at the pointer wins; segment tags are looked at only when no pattern
        // covers the column.
        var muster = MusterImText.Matches(zeile).FirstOrDefault(m => Enthaelt(m, spalte));
        var segment = muster == null ? SegmentImText.Matches(zeile).FirstOrDefault(m => Enthaelt(m, spalte)) : null;
        if (muster == null && segment == null) return null;

        // The test file supplies both the input for the sample values and the edition that is used
        // under Automatisch.
        var (eingabe, ausgabe) = Testdatei();
        EdifactDirectory? verzeichnis = null, dienst = null;
        try
        {
            verzeichnis = Verzeichnisse.Fuer(GeltendeAusgabe(ausgabe));
            dienst = Verzeichnisse.Dienst;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException or FormatException)
        {
            // A directory that cannot be loaded turns into an explanatory text instead of no
            // tooltip, so the reason becomes visible.
            return string.Format(Texte.K_VerzeichnisNichtGeladen, ex.Message);
        }

        var text = new StringBuilder();
        if (muster != null)
        {
            text.Append(Musterbeschreibung.Erklaere(muster.Value, verzeichnis, dienst));
            if (eingabe != null)
            {
                // With a readable test file, up to 3 values that the pattern reads in it, or a
                // note that nothing was found.
                var werte = Probelauf.Musterwerte(Editor.Text, eingabe, muster.Value, 3);
                text.AppendLine().AppendLine()
                    .Append(werte.Count == 0 ? Texte.K_KeinTreffer
                        : string.Format(Texte.K_InDerTestdatei, string.Join("   |   ", werte)));
            }
        }
        else
        {
            var segmenterklaerung = Musterbeschreibung.Segment(segment!.Groups["tag"].Value, verzeichnis, dienst);
            // A tag that Musterbeschreibung.Segment does not know gives no tooltip at all.
            if (segmenterklaerung == null) return null;
            text.Append(segmenterklaerung);
        }
        text.AppendLine().AppendLine()
            .Append(string.Format(Texte.K_VerzeichnisFuss, verzeichnis.Release, Ersatzhinweis(GeltendeAusgabe(ausgabe)!)));
        return text.ToString();
    }

    /// <summary>
    /// The end is inclusive: for a match at index 4 of length 3, columns 4 to 7 count, so a pointer
    /// right behind the match still hits it.
    /// </summary>
    internal static bool Enthaelt(Match m, int spalte) => spalte >= m.Index && spalte <= m.Index + m.Length;

    /// <summary>Der Inhalt der Testdatei und die Verzeichnisausgabe aus ihrem UNH.</summary>
    private (string? eingabe, string ausgabe) Testdatei()
    {
        var pfad = TestEingabe.Text;
        // A missing file gives no content and the default edition.
        if (!File.Exists(pfad)) return (null, Verzeichnisse.Vorgabe);

        // Der Inhalt wird erst neu gelesen, wenn sich Pfad oder Änderungszeit ändern.
        try
        {
            // Example: the same path with an unchanged write time returns the cached text without
            // reading the file.
            var stand = File.GetLastWriteTime(pfad);
            if (pfad != _testdateiPfad || stand != _testdateiStand)
            {
                _testdateiInhalt = Dateizeichen.Lies(pfad, Dateizeichensatz.Automatisch);
                _testdateiPfad = pfad;
                _testdateiStand = stand;
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { return (null, Verzeichnisse.Vorgabe); }

        // Without a UNH whose version matches the pattern, the default edition applies.
        var nachricht = Nachrichtenversion.Match(_testdateiInhalt);
        return (_testdateiInhalt, nachricht.Success ? nachricht.Groups["ausgabe"].Value : Verzeichnisse.Vorgabe);
    }

    private void GeheZuZeile(int zeile)
    {
        // Out-of-range lines are ignored; a valid line is fully selected and scrolled into view.
        if (zeile < 1 || zeile > Editor.Document.LineCount) return;

        var position = Editor.Document.GetLineByNumber(zeile);
        Editor.Focus();
        Editor.Select(position.Offset, position.Length);
        Editor.ScrollToLine(zeile);
    }

    private void Testlauf_Click(object sender, RoutedEventArgs e)
    {
        if (_konverter == null) return;

        // Without an existing test file, the file dialog opens, and cancelling it ends the test
        // run.
        if (!File.Exists(TestEingabe.Text) && !WaehleTestEingabe()) return;

        string eingabe;
        try
        {
            // The file is read fresh here, not taken from the Testdatei cache.
            eingabe = Dateizeichen.Lies(TestEingabe.Text, Dateizeichensatz.Automatisch);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            MainWindow.Hinweis(Texte.K_NichtLesbar, $"'{TestEingabe.Text}': {ex.Message}", InfoBarSeverity.Error);
            return;
        }

        // Wie beim Speichern: Kennwörter stehen nur verschlüsselt in der Definition.
        VerschluesseleSqlKennwort();

        // The run uses the selected partner and the sender GLN typed in the box.
        var ergebnis = Probelauf.Fuehre(Editor.Text, eingabe, TestPartner.SelectedItem as Partner, TestAbsenderGln.Text);
        // A definition with findings is not run; the findings are shown instead.
        if (ergebnis.Befunde.Count > 0)
        {
            ZeigeBefunde(ergebnis.Befunde);
            MainWindow.Hinweis(Texte.K_TestlaufNichtMoeglich, Texte.K_DefinitionHatBefunde, InfoBarSeverity.Warning);
            return;
        }
        ZeigeBefunde([]);

        UntererBereich.SelectedItem = TestlaufTab;

        // A conversion error clears the stored output and header, so that the ZUGFeRD preview and
        // the segment toggle find nothing from an earlier run.
        if (ergebnis.Fehler != null)
        {
            _testausgabe = null;
            _testergebnis = null;
            _testkopf = "";
            TestAusgabe.Text = Texte.K_Wandlungsfehler + Environment.NewLine + ergebnis.Fehler;
            MainWindow.Hinweis(Texte.K_TestlaufWandlungsfehler, ergebnis.Fehler, InfoBarSeverity.Error);
            return;
        }

        var text = new StringBuilder();
        if (ergebnis.Anwenderfehler.Count > 0) Abschnitt(text, Texte.K_ErrorKopf, ergebnis.Anwenderfehler);
        if (ergebnis.Warnungen.Count > 0) Abschnitt(text, "WARNING:", ergebnis.Warnungen);
        // A header appears only when there are errors, warnings or an extra target file, and it
        // ends with the output label.
        _testkopf = text.Length > 0 || ergebnis.Zusatz != null ? text + Texte.K_Ausgabe + Environment.NewLine : "";
        // _testausgabe is the text to show ("" when there is no output); _testergebnis keeps the
        // raw output, possibly null, for the preview.
        _testausgabe = ergebnis.Ausgabe ?? "";
        _testergebnis = ergebnis.Ausgabe;
        _testergebnisEingabe = TestEingabe.Text;
        // A second target file, if any, is appended under its own heading.
        if (ergebnis.Zusatz is { } zusatz)
            _testausgabe += Environment.NewLine + Environment.NewLine + string.Format(Texte.K_WeitereZieldatei, zusatz.Name) + Environment.NewLine + zusatz.Ausgabe;

        // The character count is taken before any licence cut, so the message reports the full
        // output size.
        var zeichen = _testausgabe.Length;
        // The licence check sees the definition, the input and both outputs. A non-empty result
        // cuts the display at Lizenzbedarf.Ausschnitt and appends a notice.
        var fehltLizenz = Lizenzbedarf.FehltImProbelauf(Lizenz.Pruefe(App.Lizenzdatei),
            Editor.Text, new[] { eingabe, ergebnis.Ausgabe, ergebnis.Zusatz?.Ausgabe });
        if (fehltLizenz.Length > 0)
            _testausgabe = _testausgabe.Substring(0, Lizenzbedarf.Ausschnitt(_testausgabe)).TrimEnd() + Environment.NewLine + string.Format(Texte.K_AusgabeGekuerzt, fehltLizenz);

        ZeigeTestausgabe();

        // Messages come by severity: user errors first, then warnings, then success.
        if (ergebnis.Anwenderfehler.Count > 0)
        {
            MainWindow.Hinweis(string.Format(Texte.K_TestlaufAnwenderfehler, ergebnis.Anwenderfehler.Count), Texte.K_NichtsGeschrieben, InfoBarSeverity.Error);
            return;
        }
        if (ergebnis.Warnungen.Count > 0)
        {
            MainWindow.Hinweis(string.Format(Texte.K_TestlaufWarnungen, ergebnis.Warnungen.Count), string.Format(Texte.K_ZeichenErzeugt, zeichen), InfoBarSeverity.Warning);
            return;
        }
        MainWindow.Hinweis(Texte.K_TestlaufErfolgreich, string.Format(Texte.K_ZeichenErzeugt, zeichen), InfoBarSeverity.Success);
    }

    /// <summary>
    /// Zeigt die Ausgabe des letzten Testlaufs als Muster-PDF: mit Wasserzeichen, ohne angehängte Rechnung.
    /// </summary>
    private void ZugferdVorschau_Click(object sender, RoutedEventArgs e)
    {
        // The preview is made from the output as produced, before any licence cut.
        if (string.IsNullOrEmpty(_testergebnis))
        {
            MainWindow.Hinweis(Texte.K_ZugferdVorschauNichtMoeglich, Texte.K_ZugferdVorschauKeinTestlauf, InfoBarSeverity.Warning);
            return;
        }
        // The system temp folder holds the preview files.
        var ordner = Path.GetTempPath();
        // Previews of earlier clicks go first; one still open in a viewer stays.
        RaeumeVorschauenAuf(ordner);
        try
        {
            // The output is encoded as UTF-8 and handed to the PDF builder in sample mode.
            var pdf = Pdf.ZugferdPdf.Erzeuge(Encoding.UTF8.GetBytes(_testergebnis), muster: true);
            // The name matches the "ZUGFeRD-*.pdf" pattern that RaeumeVorschauenAuf deletes, so
            // this file goes away on a later click.
            var datei = Path.Combine(ordner, $"ZUGFeRD-{DateTime.Now:yyyyMMdd-HHmmss}.pdf");
            File.WriteAllBytes(datei, pdf);
            // UseShellExecute opens the file with its associated viewer; when no viewer can be
            // started, the resulting Win32Exception is caught below.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(datei) { UseShellExecute = true });
            MainWindow.Hinweis(Texte.Konverter_ZugferdVorschau, Texte.K_ZugferdVorschauMuster, InfoBarSeverity.Informational);
        }
        catch (Exception ex) when (ex is InvalidOperationException or IOException or UnauthorizedAccessException
                                       or System.ComponentModel.Win32Exception)
        {
            MainWindow.Hinweis(Texte.K_ZugferdVorschauNichtMoeglich, ex.Message, InfoBarSeverity.Error);
        }
    }

    /// <summary>Löscht die Vorschau-PDFs in einem Ordner; gesperrte Dateien bleiben liegen.</summary>
    private static void RaeumeVorschauenAuf(string ordner)
    {
        // Only files matching the preview name pattern are deleted; files that cannot be deleted,
        // for example because a viewer holds them, are skipped.
        foreach (var datei in Directory.GetFiles(ordner, "ZUGFeRD-*.pdf"))
        {
            try
            {
                File.Delete(datei);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// Example: heading "WARNING:" followed by each line indented by two spaces, then one empty
    /// line.
    /// </summary>
    private static void Abschnitt(StringBuilder text, string ueberschrift, IEnumerable<string> zeilen)
    {
        text.AppendLine(ueberschrift);
        foreach (var zeile in zeilen) text.AppendLine("  " + zeile);
        text.AppendLine();
    }

    private void ZeigeTestausgabe()
    {
        if (_testausgabe == null) return;
        // Puts a line break after every apostrophe not preceded by a question mark. Example:
        // "UNH+1'BGM+380'" becomes "UNH+1'" and "BGM+380'" on separate lines. The header is added
        // unchanged.
        TestAusgabe.Text = _testkopf + (SegmenteUmbrechen.IsChecked == true
            ? Regex.Replace(_testausgabe, @"(?<!\?)'", "'" + Environment.NewLine)
            : _testausgabe);
    }

    private void SegmenteUmbrechen_Click(object sender, RoutedEventArgs e) => ZeigeTestausgabe();

    private void TestAusgabeAnfang_Click(object sender, RoutedEventArgs e)
    {
        // Moving the caret alone does not scroll, so both steps are needed.
        TestAusgabe.CaretIndex = 0;
        TestAusgabe.ScrollToHome();
    }

    private void TestAusgabeEnde_Click(object sender, RoutedEventArgs e)
    {
        TestAusgabe.CaretIndex = TestAusgabe.Text.Length;
        TestAusgabe.ScrollToEnd();
    }

    private void TestEingabeWaehlen_Click(object sender, RoutedEventArgs e) => WaehleTestEingabe();

    private bool WaehleTestEingabe()
    {
        var dialog = new OpenFileDialog { Title = Texte.K_EingabedateiTestlauf };
        // Returns false when the dialog is cancelled, which callers use to stop.
        if (dialog.ShowDialog(Window.GetWindow(this)) != true) return false;
        TestEingabe.Text = dialog.FileName;
        _beispiel = null; // Eine neue Eingabe, neue Rohdaten
        // The records are reloaded only when their tab is visible; otherwise the null cache makes
        // the tab load them when it is opened.
        if (UntererBereich.SelectedItem == BeispielTab) LadeBeispiel();
        return true;
    }

    // ---------------- Ablauf ----------------

    private void RichteAblaufEin()
    {
        Editor.TextArea.TextView.BackgroundRenderers.Add(_ablaufMarkierung);
        // Index 0 places the breakpoint margin in front of the other left margins.
        Editor.TextArea.LeftMargins.Insert(0, _haltepunkte);
        // Every toggle in the margin is persisted at once through MerkeHaltepunkte.
        _haltepunkte.Geaendert += MerkeHaltepunkte;
        // handledEventsToo is true, so function keys that the editor has already handled still
        // reach Ablauftasten.
        AddHandler(PreviewKeyDownEvent, new KeyEventHandler(Ablauftasten), true);
    }

    /// <summary>F9 schaltet einen Haltepunkt, F5 geht zum nächsten Halt, F10 einen Schritt, F11 zum nächsten Satz; mit UMSCH jeweils rückwärts.</summary>
    private void Ablauftasten(object sender, KeyEventArgs e)
    {
        var taste = e.Key == Key.System ? e.SystemKey : e.Key;
        // HasFlag reports Shift even when other modifiers are held as well.
        var rueckwaerts = System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
        var imEditor = Editor.TextArea.IsKeyboardFocusWithin;

        switch (taste)
        {
            case Key.F9:
                // In the editor, F9 toggles the caret line. Elsewhere it toggles the line of the
                // selected step, and without such a line the key is left unhandled.
                if (imEditor)
                    _haltepunkte.Umschalten(Editor.TextArea.Caret.Line);
                else if (_ablauf != null && _schritt >= 0 && _ablauf.Schritte[_schritt].Zeile > 0)
                    _haltepunkte.Umschalten(_ablauf.Schritte[_schritt].Zeile);
                else
                    return;
                break;
            // F5 works in the editor too, and it brings the trace tab to the front.
            case Key.F5:
                if (_ablauf == null) return;
                UntererBereich.SelectedItem = AblaufTab;
                GeheZumHalt(!rueckwaerts);
                break;
            case Key.F10:
                // F10 and F11 step through the trace only while the focus is outside the editor.
                if (_ablauf == null || imEditor) return;
                Gehe(rueckwaerts ? _schritt - 1 : _schritt + 1);
                break;
            case Key.F11:
                if (_ablauf == null || imEditor) return;
                GeheZumSatz(!rueckwaerts);
                break;
            default:
                return;
        }
        // Only keys acted on above are marked handled; every other path has returned already.
        e.Handled = true;
    }

    private void Ablauf_Click(object sender, RoutedEventArgs e) => StarteAblauf();

    /// <summary>Führt die Definition auf der Testdatei aus und zeichnet jeden Schritt auf.</summary>
    private bool StarteAblauf(Dateizeichensatz zeichensatz = default)
    {
        // The default charset is used unless StelleLaufNach passes the one from a run's
        // configuration.
        if (_konverter == null) return false;

        // As in the test run, a missing file leads to the dialog, and cancelling it stops the
        // trace.
        if (!File.Exists(TestEingabe.Text) && !WaehleTestEingabe()) return false;

        string eingabe;
        try
        {
            eingabe = Dateizeichen.Lies(TestEingabe.Text, zeichensatz);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            MainWindow.Hinweis(Texte.A_NichtLesbar, $"'{TestEingabe.Text}': {ex.Message}", InfoBarSeverity.Error);
            return false;
        }

        // The recording is capped at Ablaufrekorder.StandardHoechstens steps; beyond that, the
        // trace reports itself as cut.
        var (ergebnis, ablauf) = Probelauf.FuehreMitAblauf(Editor.Text, eingabe, TestPartner.SelectedItem as Partner, TestAbsenderGln.Text, Ablaufrekorder.StandardHoechstens);
        // Findings, or no trace at all, mean there is nothing to step through.
        if (ergebnis.Befunde.Count > 0 || ablauf == null)
        {
            ZeigeBefunde(ergebnis.Befunde);
            MainWindow.Hinweis(Texte.A_NichtMoeglich, Texte.K_DefinitionHatBefunde, InfoBarSeverity.Warning);
            return false;
        }
        ZeigeBefunde([]);

        _ablauf = ablauf;
        _ablaufDefinition = Editor.Text;
        // The complete output up to the last step is what the licence check and the cut length are
        // based on.
        var ausgabe = string.Join(Environment.NewLine, ablauf.Ausgabe(ablauf.Schritte.Count - 1));
        _ablaufFehlt = Lizenzbedarf.FehltImProbelauf(Lizenz.Pruefe(App.Lizenzdatei), Editor.Text, new[] { eingabe, ausgabe, ergebnis.Zusatz?.Ausgabe });
        _ablaufAusschnitt = _ablaufFehlt.Length > 0 ? Lizenzbedarf.Ausschnitt(ausgabe) : null;
        // Collects every field that has a value at the start or is changed by any step, for the
        // unknown-field warnings in GeheZumHalt.
        _bekannteFelder = new HashSet<string>(
            ablauf.Anfangswerte.Keys.Concat(ablauf.Schritte.SelectMany(s => s.Geaendert.Select(g => g.Item1))),
            StringComparer.OrdinalIgnoreCase);
        // Reset before the list is rebuilt; the new list's selection events then set the step
        // again.
        _schritt = -1;
        // Steps that start a source record are shown semibold.
        AblaufSchritte.ItemsSource = ablauf.Schritte
            .Select((s, i) => new AblaufEintrag(i, Zeilentext(s), s.Art == Schrittart.Satz ? FontWeights.SemiBold : FontWeights.Normal))
            .ToList();

        UntererBereich.SelectedItem = AblaufTab;
        // The lower area is made at least 380 high so that the trace panes are usable.
        if (UntereZeile.ActualHeight < 380) UntereZeile.Height = new GridLength(380);

        if (ablauf.Schritte.Count == 0)
        {
            AblaufStand.Text = Texte.A_KeineSchritte;
            return true;
        }

        // Searching forward from -1 finds the first halt at or after step 0.
        var ersterHalt = ablauf.NaechsterHalt(-1, Halte(), true);
        // With an error the last step is shown, otherwise the first halt, otherwise step 0.
        // Example: no error and a first halt at step 12 selects 12.
        Gehe(ablauf.Fehler != null ? ablauf.Schritte.Count - 1 : ersterHalt >= 0 ? ersterHalt : 0);

        var aufgezeichnet = string.Format(Texte.A_Aufgezeichnet, ablauf.Schritte.Count, ablauf.Quellsaetze.Count);
        // A cut trace warns first; otherwise an error is reported, or the step and record counts.
        if (ablauf.Abgeschnitten)
            MainWindow.Hinweis(Texte.A_Gekuerzt, string.Format(Texte.A_GekuerztText, ablauf.Hoechstens), InfoBarSeverity.Warning);
        else if (ablauf.Fehler != null)
            MainWindow.Hinweis(Texte.A_BisFehler, ablauf.Fehler, InfoBarSeverity.Error);
        else
            MainWindow.Hinweis(Texte.A_AufgezeichnetTitel, aufgezeichnet, InfoBarSeverity.Success);
        return true;
    }

    private static string Zeilentext(Ablaufschritt s)
    {
        // Record steps get no line label; other steps show theirs only when they have one.
        var zeile = s.Art == Schrittart.Satz ? "" : s.Zeile > 0 ? string.Format(Texte.A_ZeileKurz, s.Zeile) : "";
        var ergebnis = s.Ergebnis == null ? "" : "  → " + s.Ergebnis;
        var abbruch = s.Fehler == null ? "" : Texte.A_Abbruch;
        // The number is right-aligned in 6 columns, and the section and line label are
        // left-aligned in 5 and 7, so that the rows line up.
        return $"{s.Nummer,6} {s.Sektion,-5} {zeile,-7} {s.Anweisung}{ergebnis}{abbruch}";
    }

    private void Gehe(int index)
    {
        if (_ablauf == null || _ablauf.Schritte.Count == 0) return;

        // Any index is clamped to the existing steps: -1 becomes 0, and int.MaxValue becomes the
        // last step.
        index = Math.Clamp(index, 0, _ablauf.Schritte.Count - 1);
        // Setting SelectedIndex raises AblaufSchritte_SelectionChanged, which updates _schritt and
        // the display; Gehe does not set _schritt itself.
        AblaufSchritte.SelectedIndex = index;
        AblaufSchritte.ScrollIntoView(AblaufSchritte.SelectedItem);
    }

    private void AblaufSchritte_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection (-1), for example while the list is rebuilt, is ignored.
        if (_ablauf == null || AblaufSchritte.SelectedIndex < 0) return;
        _schritt = AblaufSchritte.SelectedIndex;
        ZeigeSchritt();
    }

    private void AblaufAnfang_Click(object sender, RoutedEventArgs e) => Gehe(0);

    private void AblaufZurueck_Click(object sender, RoutedEventArgs e) => Gehe(_schritt - 1);

    private void AblaufWeiter_Click(object sender, RoutedEventArgs e) => Gehe(_schritt + 1);

    /// <summary>
    /// int.MaxValue is clamped by Gehe to the last step.
    /// </summary>
    private void AblaufEnde_Click(object sender, RoutedEventArgs e) => Gehe(int.MaxValue);

    private void AblaufSatzWeiter_Click(object sender, RoutedEventArgs e) => GeheZumSatz(true);

    private void AblaufHaltWeiter_Click(object sender, RoutedEventArgs e) => GeheZumHalt(true);

    private void AblaufHaltZurueck_Click(object sender, RoutedEventArgs e) => GeheZumHalt(false);

    private void HaltepunkteLoeschen_Click(object sender, RoutedEventArgs e)
    {
        // Clears the margin's breakpoints and the field halts; MerkeHaltepunkte then stores the
        // result, and ZeigeSchritt removes the halt markers from the display.
        _haltepunkte.Leeren(true);
        _feldHalte.Clear();
        MerkeHaltepunkte();
        ZeigeSchritt();
    }

    /// <summary>Die Haltepunkte an Zeilen und die Felder, deren Änderung hält.</summary>
    private Haltepunkte Halte()
    {
        // Combines margin breakpoints, each with an optional condition, and the fields whose
        // change should stop the trace.
        var halte = new Haltepunkte();
        foreach (var (zeile, bedingung) in _haltepunkte.Punkte)
            halte.Zeilen[zeile] = bedingung;
        halte.Felder.UnionWith(_feldHalte);
        return halte;
    }

    private void GeheZumHalt(bool vorwaerts)
    {
        if (_ablauf == null) return;

        var halte = Halte();
        // With no breakpoint and no field halt at all, a hint explains this instead of searching.
        if (halte.Leer)
        {
            MainWindow.Hinweis(Texte.A_KeineHaltepunkte, Texte.A_KeineHaltepunkteText, InfoBarSeverity.Informational);
            return;
        }

        // Felder in Haltebedingungen, die im ganzen Ablauf nicht vorkommen.
        var unbekannt = halte.Zeilen.Values
            .Where(b => b != null)
            .SelectMany(b => b!.Felder)
            .Where(f => !_bekannteFelder.Contains(f.Substring(f.LastIndexOf('.') + 1)))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // Searches from the current step in the chosen direction; -1 means there is no further
        // halt.
        var ziel = _ablauf.NaechsterHalt(_schritt, halte, vorwaerts);
        if (ziel < 0)
        {
            // When no halt is found, unknown condition fields are added to the message and turn it
            // into a warning.
            MainWindow.Hinweis(vorwaerts ? Texte.A_KeinWeiterer : Texte.A_KeinFrueherer,
                (vorwaerts ? Texte.A_DanachKeiner : Texte.A_DavorKeiner)
                    + (unbekannt.Count > 0 ? string.Format(Texte.A_UnbekanntInBedingung, string.Join(", ", unbekannt)) : ""),
                unbekannt.Count > 0 ? InfoBarSeverity.Warning : InfoBarSeverity.Informational);
            return;
        }
        // Unknown fields produce a warning but do not stop the jump.
        if (unbekannt.Count > 0)
            MainWindow.Hinweis(Texte.A_UnbekanntesFeld, string.Format(Texte.A_UnbekanntesFeldText, string.Join(", ", unbekannt)), InfoBarSeverity.Warning);
        Gehe(ziel);
    }

    private AblaufFeld? GewaehltesFeld => AblaufFelder.SelectedItem as AblaufFeld;

    private void AblaufFelder_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        // With no field selected, marking the event handled keeps the context menu from opening.
        if (GewaehltesFeld is not { } feld)
        {
            e.Handled = true;
            return;
        }
        FeldBeobachten.IsChecked = _beobachtet.Contains(feld.Feld);
        FeldHalten.IsChecked = _feldHalte.Contains(feld.Feld);
    }

    private void FeldBeobachten_Click(object sender, RoutedEventArgs e)
    {
        if (GewaehltesFeld is not { } feld) return;
        // Remove returns false when the field was not watched, and then it is added, so one click
        // toggles.
        if (!_beobachtet.Remove(feld.Feld)) _beobachtet.Add(feld.Feld);
        MerkeHaltepunkte();
        ZeigeFelder();
    }

    private void FeldHalten_Click(object sender, RoutedEventArgs e)
    {
        if (GewaehltesFeld is not { } feld) return;
        if (!_feldHalte.Remove(feld.Feld)) _feldHalte.Add(feld.Feld);
        MerkeHaltepunkte();
        // ZeigeSchritt rather than ZeigeFelder, because the status line also depends on the held
        // fields.
        ZeigeSchritt();
    }

    private void BeobachtungAufheben_Click(object sender, RoutedEventArgs e)
    {
        _beobachtet.Clear();
        MerkeHaltepunkte();
        ZeigeFelder();
    }

    private void AblaufSatzZurueck_Click(object sender, RoutedEventArgs e) => GeheZumSatz(false);

    /// <summary>Springt zum Beginn des nächsten oder vorigen Quellsatzes.</summary>
    private void GeheZumSatz(bool vorwaerts)
    {
        // Needs a selected step to move from.
        if (_ablauf == null || _schritt < 0) return;

        var schritte = _ablauf.Schritte;
        if (vorwaerts)
        {
            // The next record start after the current step; if there is none, the last step is
            // chosen.
            var naechster = schritte.FindIndex(_schritt + 1, s => s.Art == Schrittart.Satz);
            Gehe(naechster >= 0 ? naechster : schritte.Count - 1);
            return;
        }
        // Backwards finds the record containing the current step and then the one before it.
        // Example: records start at steps 0, 10 and 20, so from step 25 it goes to 10.
        var dieser = schritte.FindLastIndex(_schritt, s => s.Art == Schrittart.Satz);
        // If the current record starts at step 0 or no record start was found, the jump goes to
        // step 0.
        var voriger = dieser > 0 ? schritte.FindLastIndex(dieser - 1, s => s.Art == Schrittart.Satz) : -1;
        Gehe(voriger >= 0 ? voriger : 0);
    }

    private void ZeigeSchritt()
    {
        // Also guards against a stale index left from an earlier, longer trace.
        if (_ablauf == null || _schritt < 0 || _schritt >= _ablauf.Schritte.Count) return;

        var schritt = _ablauf.Schritte[_schritt];
        var stand = string.Format(Texte.A_Schritt, schritt.Nummer, _ablauf.Schritte.Count, schritt.Sektion);
        if (schritt.Satz > 0) stand += string.Format(Texte.A_Satz, schritt.Satz);
        if (schritt.Zeile > 0) stand += string.Format(Texte.A_Zeile, schritt.Zeile);
        if (schritt.Ergebnis != null) stand += "   ·   " + schritt.Ergebnis;
        if (schritt.Fehler != null) stand += string.Format(Texte.A_AbbruchText, schritt.Fehler);
        // The held fields are passed to GeaenderteFelder, and the names it returns are listed in
        // the status line.
        if (_ablauf.GeaenderteFelder(_schritt, _feldHalte) is { Count: > 0 } felder)
            stand += string.Format(Texte.A_Aendert, string.Join(", ", felder));
        // The definition was edited after recording; the trace is not rerun, and only a note is
        // added.
        if (!string.Equals(Editor.Text, _ablaufDefinition, StringComparison.Ordinal))
            stand += Texte.A_DefinitionGeaendert;
        AblaufStand.Text = stand;

        AblaufQuellsatz.Text = _ablauf.Quellsatz(schritt);

        var ausgabe = string.Join(Environment.NewLine, _ablauf.Ausgabe(_schritt));
        // With a licence cut, the output shown at this step is cut at the same length as the full
        // output.
        if (_ablaufAusschnitt is { } ausschnitt && ausgabe.Length > ausschnitt)
            ausgabe = ausgabe.Substring(0, ausschnitt).TrimEnd() + Environment.NewLine + string.Format(Texte.K_AusgabeGekuerzt, _ablaufFehlt);
        AblaufAusgabe.Text = ausgabe;
        AblaufAusgabe.ScrollToEnd();

        ZeigeFelder();
        // Steps without a line pass 0; MarkiereZeile hands it to the marker but does not scroll.
        MarkiereZeile(schritt.Zeile);
    }

    private void AblaufFilter_Changed(object sender, RoutedEventArgs e) => ZeigeFelder();

    /// <summary>Die Feldinhalte nach dem aktuellen Schritt; beobachtete Felder stehen oben und immer in der Liste.</summary>
    private void ZeigeFelder()
    {
        if (_ablauf == null || _schritt < 0) return;

        var schritt = _ablauf.Schritte[_schritt];
        // Fields changed by this very step are shown bold and in the accent colour.
        var geaendert = schritt.Geaendert.Select(g => g.Item1).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var filter = FeldFilter.Text.Trim();
        var nurGeaenderte = NurGeaenderte.IsChecked == true;
        // Theme brushes are looked up by resource key, with fixed colours if they are missing.
        var normal = Pinsel("TextFillColorPrimaryBrush", Brushes.Black);
        var hervor = Pinsel("AccentTextFillColorPrimaryBrush", Brushes.SteelBlue);

        // Watched fields always appear. Other fields must pass the "only changed" box and the name
        // filter; && binds tighter than ||. Watched fields come first, then by name, with ★ for
        // watched and ● for held fields.
        AblaufFelder.ItemsSource = _ablauf.Zustand(_schritt)
            .Where(f => _beobachtet.Contains(f.Key)
                || (!nurGeaenderte || geaendert.Contains(f.Key)) && (filter.Length == 0 || f.Key.Contains(filter, StringComparison.OrdinalIgnoreCase)))
            .OrderBy(f => _beobachtet.Contains(f.Key) ? 0 : 1)
            .ThenBy(f => f.Key, StringComparer.OrdinalIgnoreCase)
            .Select(f => new AblaufFeld(f.Key, f.Value,
                geaendert.Contains(f.Key) ? FontWeights.SemiBold : FontWeights.Normal,
                geaendert.Contains(f.Key) ? hervor : normal,
                (_beobachtet.Contains(f.Key) ? "★" : "") + (_feldHalte.Contains(f.Key) ? "●" : "")))
            .ToList();
    }

    private void MarkiereZeile(int zeile)
    {
        // Passes the line to the marker first, then scrolls only when the line exists.
        _ablaufMarkierung.Setze(Editor.TextArea.TextView, zeile);
        if (zeile < 1 || zeile > Editor.Document.LineCount) return;
        Editor.ScrollToLine(zeile);
    }

    private Brush Pinsel(string schluessel, Brush ersatz) => TryFindResource(schluessel) as Brush ?? ersatz;

    /// <summary>Speichert Haltepunkte, beobachtete Felder und Feldhalte beim gespeicherten Konverter.</summary>
    private void MerkeHaltepunkte()
    {
        // Nothing is stored while restoring, or for a converter without an Id, because the store
        // keys the data by Id.
        if (_stelleHaltepunkteHer || _konverter is not { Id: > 0 } konverter) return;

        // Each breakpoint keeps the trimmed text of its line, so that FindeZeile can find it again
        // after lines move.
        var stand = new Debuggerstand(
            _haltepunkte.Punkte.OrderBy(p => p.Key)
                .Select(p => new GemerkterHalt(p.Key, Zeilentext(p.Key), p.Value?.Text))
                .ToList(),
            _beobachtet.Order(StringComparer.OrdinalIgnoreCase).ToList(),
            _feldHalte.Order(StringComparer.OrdinalIgnoreCase).ToList());
        // A completely empty state is stored as an empty string rather than as JSON.
        var json = stand.Halte.Count + stand.Beobachtet.Count + stand.BeiAenderung.Count == 0 ? "" : JsonSerializer.Serialize(stand);
        // An unchanged state causes no write.
        if (json == konverter.Haltepunkte) return;

        try
        {
            _speicher.SpeichereHaltepunkte(konverter.Id, json);
            // The cached value is updated only after the store accepts it; a failure leaves a
            // warning and keeps the old value.
            konverter.Haltepunkte = json;
        }
        catch (Exception ex) when (ex is InvalidOperationException or SqliteException)
        {
            MainWindow.Hinweis(Texte.H_NichtGespeichert, ex.Message, InfoBarSeverity.Warning);
        }
    }

    /// <summary>Stellt den gemerkten Stand wieder her; ein Haltepunkt folgt dem Text seiner Zeile, wenn diese sich verschoben hat.</summary>
    private void StelleHaltepunkteHer(Konverter? konverter)
    {
        // The flag is reset in finally, so the early returns below also clear it.
        _stelleHaltepunkteHer = true;
        try
        {
            _haltepunkte.Leeren(false);
            _beobachtet.Clear();
            _feldHalte.Clear();

            var gemerkt = konverter?.Haltepunkte;
            // A converter without stored data, or no converter, simply ends up with everything
            // empty.
            if (string.IsNullOrEmpty(gemerkt)) return;

            Debuggerstand? stand;
            try
            {
                // Unreadable JSON is ignored, and the converter starts with no breakpoints.
                stand = JsonSerializer.Deserialize<Debuggerstand>(gemerkt);
            }
            catch (JsonException)
            {
                return;
            }
            if (stand == null) return;

            // Missing lists in the JSON deserialise as null, hence the empty fallbacks.
            foreach (var halt in stand.Halte ?? [])
            {
                // A breakpoint whose line text no longer exists anywhere is dropped.
                var zeile = FindeZeile(halt.Zeile, halt.Text);
                if (zeile < 1) continue;
                // The condition is parsed again from its text; the parse error output is
                // discarded.
                var bedingung = string.IsNullOrEmpty(halt.Bedingung) ? null : Haltebedingung.Lies(halt.Bedingung, out _);
                _haltepunkte.SetzeBedingung(zeile, bedingung, false);
            }
            _beobachtet.UnionWith(stand.Beobachtet ?? []);
            _feldHalte.UnionWith(stand.BeiAenderung ?? []);
        }
        finally
        {
            _stelleHaltepunkteHer = false;
        }
    }

    private string Zeilentext(int zeile)
    {
        // Out-of-range lines give an empty text, which FindeZeile treats as no match.
        if (zeile < 1 || zeile > Editor.Document.LineCount) return "";
        return Editor.Document.GetText(Editor.Document.GetLineByNumber(zeile)).Trim();
    }

    /// <summary>Die Zeile mit diesem Text, bei mehreren die nächste zur gemerkten Nummer; -1, wenn es keine gibt.</summary>
    private int FindeZeile(int zeile, string text)
    {
        // A line with unchanged text at its old number is kept as it is.
        if (Zeilentext(zeile) == text.Trim()) return zeile;
        // A breakpoint stored on an empty line cannot be found by text once it has moved.
        if (text.Trim().Length == 0) return -1;

        var gefunden = -1;
        for (var i = 1; i <= Editor.Document.LineCount; i++)
        {
            if (Zeilentext(i) == text.Trim() && (gefunden < 0 || Math.Abs(i - zeile) < Math.Abs(gefunden - zeile)))
                gefunden = i;
        }
        return gefunden;
    }

    // ---------------- Kopfleiste ----------------

    private void Kopfleiste_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The buttons are measured only while labelled, because in compact mode they are narrower.
        if (!_kompakt) _knoepfeBeschriftet = Kopfknoepfe.ActualWidth;
        // Example: a 1200-wide bar, 600 for the buttons, 240 for the directory and a margin of 8
        // leaves 352, which is at least 250, so the bar is not compact. Both states use the
        // labelled width and the wide directory width.
        var fuerNamen = Kopfleiste.ActualWidth - _knoepfeBeschriftet - VerzeichnisBreit - KonverterVerzeichnis.Margin.Left;
        SetzeKompakt(fuerNamen < NameMindestens);
    }

    /// <summary>Bei wenig Platz zeigen die Kopfknöpfe nur ihr Symbol; die Beschriftung wandert in den Tooltip.</summary>
    private void SetzeKompakt(bool kompakt)
    {
        // Nothing happens unless the mode actually changes, so the saved labels are not
        // overwritten with null.
        if (kompakt == _kompakt) return;
        _kompakt = kompakt;

        foreach (var knopf in Kopfknoepfe.Children.OfType<UiButton>())
        {
            if (kompakt)
            {
                // The label is saved before being removed, so that it can be put back later.
                _beschriftungen[knopf] = knopf.Content;
                knopf.Content = null;
                // A button that already has a tooltip keeps it; the tag marks tooltips that were
                // built from the label.
                if (knopf.ToolTip == null)
                {
                    knopf.ToolTip = _beschriftungen[knopf];
                    knopf.Tag = "TippAusBeschriftung";
                }
            }
            else if (_beschriftungen.TryGetValue(knopf, out var beschriftung))
            {
                knopf.Content = beschriftung;
                // Only tooltips built from the label are removed again; tooltips set elsewhere
                // stay.
                if (Equals(knopf.Tag, "TippAusBeschriftung"))
                {
                    knopf.ToolTip = null;
                    knopf.Tag = null;
                }
            }
        }
        // The directory box also shrinks in compact mode.
        KonverterVerzeichnis.Width = kompakt ? VerzeichnisSchmal : VerzeichnisBreit;
    }

    // ---------------- Lauf nachstellen ----------------

    /// <summary>Die Eingabedatei eines Laufs, die noch vorhanden ist: zuerst die archivierte.</summary>
    public static string? NachstellbareDatei(Laufprotokoll lauf)
        => new[] { lauf.Archivdatei, lauf.Eingabedatei }.FirstOrDefault(d => d.Length > 0 && File.Exists(d));

    /// <summary>Stellt einen protokollierten Lauf im Ablauf nach, mit dessen Konverter, Eingabe und Konfiguration.</summary>
    public bool StelleLaufNach(Laufprotokoll lauf)
    {
        // The archived copy is preferred over the original input file, as long as one of them
        // still exists.
        var datei = NachstellbareDatei(lauf);
        if (datei == null)
        {
            MainWindow.Hinweis(Texte.N_NichtNachstellbar, Texte.N_DateiFehlt, InfoBarSeverity.Warning);
            return false;
        }
        // The run's converter must still exist in the store.
        if (_speicher.LadeKonverter(lauf.Konverter) == null)
        {
            MainWindow.Hinweis(Texte.N_NichtNachstellbar, string.Format(Texte.N_KonverterFehlt, lauf.Konverter), InfoBarSeverity.Warning);
            return false;
        }

        // As elsewhere, the converter is switched only when it differs, after the usual save
        // question.
        if (!string.Equals(_konverter?.Name, lauf.Konverter, StringComparison.OrdinalIgnoreCase))
        {
            if (!FrageSpeichern()) return false;
            ZeigeKonverter(_speicher.LadeKonverter(lauf.Konverter));
            WaehleKonverter(lauf.Konverter);
        }

        // Without a stored configuration, the default charset is used and the current partner and
        // sender stay as they are.
        var konfiguration = _speicher.LadeKonfiguration(lauf.KonfigurationId);
        var zeichensatz = konfiguration?.EingabeZeichensatz ?? default(Dateizeichensatz);
        if (konfiguration != null)
        {
            LadeTestPartner();
            // The partner is matched by Id and ends up unselected if it no longer exists.
            TestPartner.SelectedItem = TestPartner.Items.Cast<Partner>().FirstOrDefault(p => p.Id == konfiguration.PartnerId);
            TestAbsenderGln.Text = konfiguration.AbsenderGln;
        }
        TestEingabe.Text = datei;
        // New input means cached sample records are out of date.
        _beispiel = null;

        // The trace runs with the configured charset; if it cannot start, the call reports
        // failure.
        if (!StarteAblauf(zeichensatz) || _ablauf == null) return false;

        var quelle = string.Equals(datei, lauf.Archivdatei, StringComparison.OrdinalIgnoreCase) ? Texte.N_ArchivierteEingabedatei : Texte.N_Eingabedatei;
        var ohneKonfiguration = konfiguration == null ? Texte.N_OhneKonfiguration : "";
        // A trace error is reported as an error. Otherwise a run that ended with a non-zero return
        // code gets a warning with the first line of its message, and a run without a
        // configuration gets a warning too.
        if (_ablauf.Fehler != null)
            MainWindow.Hinweis(string.Format(Texte.N_BisFehler, lauf.Beginn),
                string.Format(Texte.N_BisFehlerText, _ablauf.Fehler, quelle, ohneKonfiguration), InfoBarSeverity.Error);
        else if (lauf.Rueckgabewert != 0)
            MainWindow.Hinweis(string.Format(Texte.N_LaeuftDurch, lauf.Beginn),
                string.Format(Texte.N_LaeuftDurchText, lauf.Rueckgabewert, ErsteZeile(lauf.Meldung), ohneKonfiguration), InfoBarSeverity.Warning);
        else
            MainWindow.Hinweis(string.Format(Texte.N_Nachgestellt, lauf.Beginn),
                string.Format(Texte.N_NachgestelltText, _ablauf.Schritte.Count, quelle, ohneKonfiguration),
                konfiguration == null ? InfoBarSeverity.Warning : InfoBarSeverity.Success);
        return true;
    }

    /// <summary>Die erste nichtleere Zeile, auf 200 Zeichen gekürzt.</summary>
    private static string ErsteZeile(string text)
    {
        // CRLF is normalised first, so that every line is split cleanly and trimmed.
        var zeile = text.Replace("\r\n", "\n").Split('\n').FirstOrDefault(z => z.Trim().Length > 0)?.Trim() ?? "";
        // Example: a 250-character line becomes its first 200 characters followed by " …".
        return zeile.Length <= 200 ? zeile : zeile.Substring(0, 200) + " …";
    }

    // ---------------- Regressionstests ----------------

    private void LadeTests(int? waehle = null)
    {
        // Only stored converters (Id > 0) have tests; any other converter gets an empty list.
        IReadOnlyList<Regressionstest> tests = _konverter is { Id: > 0 } konverter
            ? _speicher.Regressionstests(konverter.Name)
            : Array.Empty<Regressionstest>();
        var gruen = Pinsel("SystemFillColorSuccessBrush", Brushes.ForestGreen);
        var rot = Pinsel("SystemFillColorCriticalBrush", Brushes.Firebrick);

        // Checked tests get green or red; unchecked tests also use the green brush, with no result
        // attached.
        TestListe.ItemsSource = tests
            .Select(t => _testergebnisse.TryGetValue(t.Id, out var ergebnis)
                ? new TestZeile(t, ergebnis, ergebnis.Bestanden ? gruen : rot)
                : new TestZeile(t, null, gruen))
            .ToList();
        // Reselects the given test by Id after the rows are rebuilt.
        if (waehle is { } id)
            TestListe.SelectedItem = TestListe.Items.Cast<TestZeile>().FirstOrDefault(z => z.Test.Id == id);

        // Only results belonging to tests in the list are counted.
        var geprueft = _testergebnisse.Count(e => tests.Any(t => t.Id == e.Key));
        var bestanden = _testergebnisse.Count(e => e.Value.Bestanden && tests.Any(t => t.Id == e.Key));
        // The status names the reason for an empty list, the number of tests not checked yet, or
        // passed and failed counts, plus any tests still unchecked.
        TestsStand.Text = tests.Count == 0
            ? (_konverter is { Id: > 0 } ? Texte.T_NochKeine : Texte.T_NurGespeicherte)
            : geprueft == 0
                ? string.Format(Texte.T_NichtGeprueft, tests.Count)
                : string.Format(Texte.T_Stand, tests.Count, bestanden, geprueft - bestanden)
                    + (geprueft < tests.Count ? string.Format(Texte.T_StandNichtGeprueft, tests.Count - geprueft) : "");
        ZeigeTestDetails();
    }

    private void SetzeTestsZurueck()
    {
        _testergebnisse.Clear();
        // With no results, LadeTests shows every test as not checked.
        LadeTests();
    }

    /// <summary>Legt die aktuelle Testdatei mit der jetzigen Ausgabe als Erwartung als Regressionstest an.</summary>
    private void AlsTestMerken_Click(object sender, RoutedEventArgs e)
    {
        if (_konverter == null) return;
        // Only a stored converter without pending changes can get a test, so the expectation fits
        // the definition in the store.
        if (_konverter.Id == 0 || _geaendert)
        {
            MainWindow.Hinweis(Texte.T_ZuerstSpeichern, Texte.T_ZuerstSpeichernText, InfoBarSeverity.Warning);
            return;
        }
        if (!File.Exists(TestEingabe.Text) && !WaehleTestEingabe()) return;

        string eingabe;
        try
        {
            eingabe = Dateizeichen.Lies(TestEingabe.Text, Dateizeichensatz.Automatisch);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            MainWindow.Hinweis(Texte.A_NichtLesbar, $"'{TestEingabe.Text}': {ex.Message}", InfoBarSeverity.Error);
            return;
        }

        // Example: if "in.edi" exists, the new test is named "in.edi (2)", then "in.edi (3)", and
        // so on.
        var vorhanden = _speicher.Regressionstests(_konverter.Name).Select(t => t.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var name = Path.GetFileName(TestEingabe.Text);
        for (var nummer = 2; vorhanden.Contains(name); nummer++)
            name = $"{Path.GetFileName(TestEingabe.Text)} ({nummer})";

        Regressionstest test;
        try
        {
            // The expected output is produced from the current definition, the input, the partner
            // and the sender, and stamped with the current time.
            test = Regressionspruefung.Lege(_konverter.Name, name, Editor.Text, eingabe,
                TestPartner.SelectedItem as Partner, TestAbsenderGln.Text, DateTime.Now);
            _speicher.SpeichereRegressionstest(test);
        }
        catch (InvalidOperationException ex)
        {
            MainWindow.Hinweis(Texte.T_KeinTestAngelegt, ex.Message, InfoBarSeverity.Error);
            return;
        }

        // The new test is checked at once, so it shows up with a result.
        _testergebnisse[test.Id] = Regressionspruefung.Pruefe(test, Editor.Text);
        UntererBereich.SelectedItem = TestsTab;
        LadeTests(test.Id);
        // An expectation that starts with "Wandlungsfehler: " is announced as an expected
        // conversion error; any other expectation is announced with its length.
        var erwartet = test.Erwartet.StartsWith("Wandlungsfehler: ", StringComparison.Ordinal)
            ? Texte.T_ErwartetFehler
            : string.Format(Texte.T_ErwartetZeichen, test.Erwartet.Length);
        MainWindow.Hinweis(string.Format(Texte.T_Angelegt, test.Name), erwartet, InfoBarSeverity.Success);
    }

    private void TestsPruefen_Click(object sender, RoutedEventArgs e)
    {
        // Tests exist only for stored converters.
        if (_konverter is not { Id: > 0 }) return;

        var tests = _speicher.Regressionstests(_konverter.Name);
        if (tests.Count == 0)
        {
            MainWindow.Hinweis(Texte.T_KeineTests, Texte.T_KeineTestsText, InfoBarSeverity.Informational);
            return;
        }

        // The selected test stays selected; without a selection, the first failing test is chosen.
        var gewaehlt = (TestListe.SelectedItem as TestZeile)?.Test.Id;
        _testergebnisse.Clear();
        foreach (var test in tests)
            _testergebnisse[test.Id] = Regressionspruefung.Pruefe(test, Editor.Text);

        UntererBereich.SelectedItem = TestsTab;
        LadeTests(gewaehlt ?? _testergebnisse.Values.FirstOrDefault(r => !r.Bestanden)?.Test.Id);

        var abweichend = _testergebnisse.Values.Count(r => !r.Bestanden);
        var ungespeichert = _geaendert ? Texte.T_Ungespeichert : "";
        if (abweichend == 0)
        {
            MainWindow.Hinweis(string.Format(Texte.T_AlleBestanden, tests.Count), string.Format(Texte.T_AlleBestandenText, ungespeichert), InfoBarSeverity.Success);
            return;
        }
        MainWindow.Hinweis(string.Format(Texte.T_Abweichend, abweichend, tests.Count), string.Format(Texte.T_AbweichendText, ungespeichert), InfoBarSeverity.Error);
    }

    /// <summary>Übernimmt die jetzige Ausgabe eines abweichenden Tests als neue Erwartung.</summary>
    private void ErwartungUebernehmen_Click(object sender, RoutedEventArgs e)
    {
        // Only a selected test whose result deviates can have its expectation replaced.
        if (TestListe.SelectedItem is not TestZeile { Ergebnis: { Ausgang: Testausgang.Abweichend } ergebnis } zeile) return;

        // With unsaved changes the current output would not come from the stored definition, so
        // taking it over is refused.
        if (_geaendert)
        {
            MainWindow.Hinweis(Texte.T_ZuerstSpeichern, Texte.T_NurGespeichertes, InfoBarSeverity.Warning);
            return;
        }
        if (System.Windows.MessageBox.Show(Window.GetWindow(this),
                string.Format(Texte.T_UebernehmenFrage, zeile.Test.Name, ergebnis.Abweichung),
                Texte.T_ErwartungUebernehmen, System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
            return;

        // The current output becomes the expectation, with the current time as its new date.
        zeile.Test.Erwartet = ergebnis.Jetzt;
        zeile.Test.Festgelegt = DateTime.Now;
        try
        {
            _speicher.SpeichereRegressionstest(zeile.Test);
        }
        catch (InvalidOperationException ex)
        {
            MainWindow.Hinweis(Texte.T_NichtUebernommen, ex.Message, InfoBarSeverity.Error);
            return;
        }

        // A new check after taking over turns the row green.
        _testergebnisse[zeile.Test.Id] = Regressionspruefung.Pruefe(zeile.Test, Editor.Text);
        LadeTests(zeile.Test.Id);
        MainWindow.Hinweis(string.Format(Texte.T_Uebernommen, zeile.Test.Name), "", InfoBarSeverity.Success);
    }

    private void TestLoeschen_Click(object sender, RoutedEventArgs e)
    {
        if (TestListe.SelectedItem is not TestZeile zeile) return;

        if (System.Windows.MessageBox.Show(Window.GetWindow(this),
                string.Format(Texte.T_LoeschenFrage, zeile.Test.Name), Texte.T_Loeschen,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
            return;

        _speicher.LoescheRegressionstest(zeile.Test.Id);
        // The deleted test's result is dropped as well, so the counts leave it out.
        _testergebnisse.Remove(zeile.Test.Id);
        LadeTests();
    }

    private void TestListe_SelectionChanged(object sender, SelectionChangedEventArgs e) => ZeigeTestDetails();

    private void ZeigeTestDetails()
    {
        var zeile = TestListe.SelectedItem as TestZeile;
        // Delete needs a selected row; taking over needs a deviating result.
        TestLoeschenKnopf.IsEnabled = zeile != null;
        ErwartungKnopf.IsEnabled = zeile?.Ergebnis is { Ausgang: Testausgang.Abweichend };
        if (zeile == null)
        {
            TestDetails.Text = "";
            return;
        }

        var test = zeile.Test;
        var text = new StringBuilder();
        text.AppendLine(string.Format(Texte.T_DetailTest, test.Name));
        text.AppendLine(string.Format(Texte.T_DetailPartner, test.PartnerGln.Length > 0 ? test.PartnerName + " (" + test.PartnerGln + ")" : "–"));
        text.AppendLine(string.Format(Texte.T_DetailAbsender, test.AbsenderGln.Length > 0 ? test.AbsenderGln : "–"));
        text.AppendLine(string.Format(Texte.T_DetailStichtag, test.Stichtag));
        text.AppendLine(string.Format(Texte.T_DetailErwartetSeit, test.Festgelegt, test.Eingabe.Length));
        text.AppendLine();

        var ergebnis = zeile.Ergebnis;
        // The text shown depends on the result: not yet checked, passed, stopped by findings,
        // deviating at a numbered unit, or any other deviation.
        if (ergebnis == null)
        {
            text.AppendLine(Texte.T_NochNichtGeprueft);
            text.AppendLine();
            text.AppendLine(Texte.T_Erwartet);
            text.AppendLine(Umbrochen(test.Erwartet));
        }
        else if (ergebnis.Bestanden)
        {
            text.AppendLine(Texte.T_Bestanden);
            text.AppendLine();
            text.AppendLine(Texte.T_Ergebnis);
            text.AppendLine(Umbrochen(test.Erwartet));
        }
        else if (ergebnis.Ausgang == Testausgang.Befunde)
        {
            text.AppendLine("! " + ergebnis.Grund + Texte.T_SieheBefunde);
        }
        else if (ergebnis.Abweichung is { Nummer: > 0 } abweichung)
        {
            text.AppendLine(string.Format(Texte.T_AbweichungIn, abweichung.Einheit, abweichung.Nummer));
            text.AppendLine(string.Format(Texte.T_DetailErwartet, abweichung.Erwartet));
            text.AppendLine(string.Format(Texte.T_DetailJetzt, abweichung.Jetzt));
            text.AppendLine();
            text.AppendLine(Texte.T_Erwartet);
            text.AppendLine(Umbrochen(test.Erwartet));
            text.AppendLine();
            text.AppendLine(Texte.T_Jetzt);
            text.AppendLine(Umbrochen(ergebnis.Jetzt));
        }
        else
        {
            text.AppendLine(string.Format(Texte.T_Abweichung, ergebnis.Abweichung));
            text.AppendLine();
            text.AppendLine(Texte.T_Erwartet);
            text.AppendLine(Umbrochen(test.Erwartet));
            text.AppendLine();
            text.AppendLine(Texte.T_Jetzt);
            text.AppendLine(Umbrochen(ergebnis.Jetzt));
        }
        TestDetails.Text = text.ToString();
    }

    /// <summary>Bricht lange EDIFACT-Zeilen an den Segmentenden um; anderer Text bleibt, wie er ist.</summary>
    private static string Umbrochen(string text)
    {
        // Only text with a line longer than 200 characters that contains an apostrophe is broken;
        // other text is returned unchanged.
        if (!text.Replace("\r\n", "\n").Split('\n').Any(z => z.Length > 200 && z.Contains('\'')))
            return text;
        return SegmentendeOhneUmbruch.Replace(text, "'" + Environment.NewLine);
    }

    /// <summary>
    /// Opens a modal window for checking tests.
    /// </summary>
    private void AllePruefen_Click(object sender, RoutedEventArgs e)
        => new RegressionFenster { Owner = Window.GetWindow(this) }.ShowDialog();

    /// <summary>Öffnet den Konverter im Testreiter und prüft alle seine Tests.</summary>
    public bool ZeigeTests(string konverterName)
    {
        // Switching works as in ZeigeTestdatei; cancelling the save question returns false.
        if (!string.Equals(_konverter?.Name, konverterName, StringComparison.OrdinalIgnoreCase))
        {
            if (!FrageSpeichern()) return false;
            ZeigeKonverter(_speicher.LadeKonverter(konverterName));
            WaehleKonverter(konverterName);
        }
        UntererBereich.SelectedItem = TestsTab;
        if (UntereZeile.ActualHeight < 380) UntereZeile.Height = new GridLength(380);
        // Calls the check handler directly; it ignores its sender and its arguments.
        TestsPruefen_Click(this, new RoutedEventArgs());
        return true;
    }

    /// <summary>
    /// The JSON shape that MerkeHaltepunkte writes and StelleHaltepunkteHer reads: each breakpoint
    /// with its line, trimmed line text and optional condition text, then the watched and held
    /// fields.
    /// </summary>
    private sealed record GemerkterHalt(int Zeile, string Text, string? Bedingung);

    private sealed record Debuggerstand(List<GemerkterHalt> Halte, List<string> Beobachtet, List<string> BeiAenderung);
}
