// Stand-in for WPF-UI's controls (Wpf.Ui.Controls): FluentWindow, Button with Appearance and Icon,
// SymbolIcon, TextBox and PasswordBox with PlaceholderText, Card, CardAction and InfoBar, each a
// WPF control of the same kind drawn in the brushes of ThemesDictionary.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

/// <summary>Hintergrund eines Fensters; WPF zeichnet ihn als ApplicationBackgroundBrush.</summary>
public enum WindowBackdropType
{
    None,
    Mica,
}

/// <summary>Ein Fenster in den Farben des Schemas.</summary>
public class FluentWindow : Window
{
    public FluentWindow()
    {
        SetResourceReference(BackgroundProperty, "ApplicationBackgroundBrush");
        SetResourceReference(ForegroundProperty, "TextFillColorPrimaryBrush");
    }
}

public enum ControlAppearance
{
    Secondary,
    Primary,
    Danger,
}

/// <summary>Eine Schaltfläche mit Erscheinung (Farbe) und Symbol vor dem Inhalt.</summary>
public class Button : System.Windows.Controls.Button
{
    public static readonly DependencyProperty AppearanceProperty = DependencyProperty.Register(
        nameof(Appearance), typeof(ControlAppearance), typeof(Button), new PropertyMetadata(ControlAppearance.Secondary));

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(object), typeof(Button), new PropertyMetadata(null));

    /// <summary>Symbol und Inhalt nebeneinander; ohne Inhalt bleibt das Symbol allein.</summary>
    internal static readonly DataTemplate SymbolUndInhalt = BaueVorlage();

    public ControlAppearance Appearance
    {
        get => (ControlAppearance)GetValue(AppearanceProperty);
        set => SetValue(AppearanceProperty, value);
    }

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    private static DataTemplate BaueVorlage()
    {
        var reihe = new FrameworkElementFactory(typeof(StackPanel));
        reihe.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
        var symbol = new FrameworkElementFactory(typeof(ContentPresenter));
        symbol.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Icon)) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Button), 1) });
        var inhalt = new FrameworkElementFactory(typeof(ContentPresenter));
        inhalt.SetBinding(ContentPresenter.ContentProperty, new Binding());
        inhalt.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        reihe.AppendChild(symbol);
        reihe.AppendChild(inhalt);
        var vorlage = new DataTemplate { VisualTree = reihe };
        vorlage.Seal();
        return vorlage;
    }
}

/// <summary>Die Symbole, die der Editor zeigt, als Zeichen der Windows-Symbolschrift.</summary>
public enum SymbolRegular
{
    Save24 = 0xE74E,
    CheckmarkCircle24 = 0xE930,
    Play24 = 0xE768,
    Bug24 = 0xEBE8,
    FolderOpen24 = 0xE838,
}

/// <summary><c>{ui:SymbolIcon Save24}</c>: das Symbol als Textblock in der Symbolschrift.</summary>
[MarkupExtensionReturnType(typeof(TextBlock))]
public class SymbolIconExtension : MarkupExtension
{
    private static readonly FontFamily Symbolschrift = new("Segoe Fluent Icons, Segoe MDL2 Assets");

    public SymbolIconExtension()
    {
    }

    public SymbolIconExtension(SymbolRegular symbol) => Symbol = symbol;

    [ConstructorArgument("symbol")]
    public SymbolRegular Symbol { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => new TextBlock
    {
        Text = ((char)Symbol).ToString(),
        FontFamily = Symbolschrift,
        FontSize = 16,
        Margin = new Thickness(0, 0, 6, 0),
        VerticalAlignment = VerticalAlignment.Center,
    };
}

/// <summary>Ein Textfeld, das leer seinen <see cref="PlaceholderText"/> zeigt.</summary>
public class TextBox : System.Windows.Controls.TextBox
{
    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
        nameof(PlaceholderText), typeof(string), typeof(TextBox),
        new PropertyMetadata("", (d, _) => ((TextBox)d)._platzhalter.InvalidateVisual()));

    private readonly Platzhalter _platzhalter;

    public TextBox()
    {
        _platzhalter = new Platzhalter(this, () => PlaceholderText, () => Text.Length == 0);
        TextChanged += (_, _) => _platzhalter.InvalidateVisual();
    }

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }
}

/// <summary>Ein Kennwortfeld (WPF-PasswordBox), das leer seinen <see cref="PlaceholderText"/> zeigt.</summary>
public class PasswordBox : UserControl
{
    private readonly System.Windows.Controls.PasswordBox _feld = new();
    private readonly Platzhalter _platzhalter;
    private string _platzhaltertext = "";

    public PasswordBox()
    {
        Content = _feld;
        _platzhalter = new Platzhalter(_feld, () => PlaceholderText, () => _feld.Password.Length == 0);
        _feld.PasswordChanged += (_, _) => _platzhalter.InvalidateVisual();
    }

    public string Password
    {
        get => _feld.Password;
        set => _feld.Password = value;
    }

    public string PlaceholderText
    {
        get => _platzhaltertext;
        set
        {
            _platzhaltertext = value ?? "";
            _platzhalter.InvalidateVisual();
        }
    }
}

/// <summary>Zeichnet über ein leeres Eingabefeld grau dessen Platzhaltertext.</summary>
internal sealed class Platzhalter : Adorner
{
    private readonly Control _feld;
    private readonly Func<string> _text;
    private readonly Func<bool> _leer;

    public Platzhalter(Control feld, Func<string> text, Func<bool> leer) : base(feld)
    {
        _feld = feld;
        _text = text;
        _leer = leer;
        IsHitTestVisible = false;
        feld.Loaded += (_, _) =>
        {
            if (AdornerLayer.GetAdornerLayer(feld) is { } schicht && schicht.GetAdorners(feld)?.Contains(this) != true)
            {
                schicht.Add(this);
            }
        };
        feld.Unloaded += (_, _) => AdornerLayer.GetAdornerLayer(feld)?.Remove(this);
        // Eine Schicht zeichnet auch über ausgeblendete Felder.
        feld.IsVisibleChanged += (_, _) => Visibility = feld.IsVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var text = _text();
        if (text.Length == 0 || !_leer())
        {
            return;
        }
        var pinsel = _feld.TryFindResource("TextFillColorDisabledBrush") as Brush ?? Brushes.Gray;
        var schrift = new FormattedText(text, CultureInfo.CurrentUICulture, _feld.FlowDirection,
            new Typeface(_feld.FontFamily, _feld.FontStyle, _feld.FontWeight, _feld.FontStretch), _feld.FontSize, pinsel,
            VisualTreeHelper.GetDpi(this).PixelsPerDip)
        { MaxTextWidth = Math.Max(1, _feld.ActualWidth - 8), MaxLineCount = 1, Trimming = TextTrimming.CharacterEllipsis };
        var links = _feld.BorderThickness.Left + _feld.Padding.Left + 3;
        drawingContext.DrawText(schrift, new Point(links, Math.Max(0, (_feld.ActualHeight - schrift.Height) / 2)));
    }
}

/// <summary>Eine Karte: ein gerahmter, gefüllter Bereich.</summary>
public class Card : Border
{
}

/// <summary>Eine anklickbare Karte.</summary>
public class CardAction : System.Windows.Controls.Button
{
}

public enum InfoBarSeverity
{
    Informational,
    Success,
    Warning,
    Error,
}

/// <summary>Ein Hinweisfeld: Symbol und Farbe nach <see cref="Severity"/>, Titel, Meldung und, wenn
/// <see cref="IsClosable"/>, eine Schließen-Schaltfläche. Sichtbar nur, solange <see cref="IsOpen"/>.</summary>
public class InfoBar : UserControl
{
    public static readonly DependencyProperty TitleProperty = Eigenschaft(nameof(Title), "");
    public static readonly DependencyProperty MessageProperty = Eigenschaft(nameof(Message), "");
    public static readonly DependencyProperty SeverityProperty = Eigenschaft(nameof(Severity), InfoBarSeverity.Informational);
    public static readonly DependencyProperty IsOpenProperty = Eigenschaft(nameof(IsOpen), false);
    public static readonly DependencyProperty IsClosableProperty = Eigenschaft(nameof(IsClosable), true);

    private static readonly FontFamily Symbolschrift = new("Segoe Fluent Icons, Segoe MDL2 Assets");

    private readonly TextBlock _symbol = new() { FontFamily = Symbolschrift, FontSize = 16, Margin = new Thickness(0, 1, 10, 0) };
    private readonly TextBlock _titel = new() { FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 8, 0), TextWrapping = TextWrapping.Wrap };
    private readonly TextBlock _meldung = new() { TextWrapping = TextWrapping.Wrap };
    private readonly System.Windows.Controls.Button _schliessen = new() { Content = "\u2715", Padding = new Thickness(6, 0, 6, 0), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };

    public InfoBar()
    {
        BorderThickness = new Thickness(1);
        Padding = new Thickness(12, 8, 12, 8);
        SetResourceReference(BackgroundProperty, "CardBackgroundFillColorDefaultBrush");
        var zeile = new DockPanel();
        DockPanel.SetDock(_symbol, Dock.Left);
        DockPanel.SetDock(_schliessen, Dock.Right);
        zeile.Children.Add(_symbol);
        zeile.Children.Add(_schliessen);
        zeile.Children.Add(new WrapPanel { Children = { _titel, _meldung } });
        Content = zeile;
        _schliessen.Click += (_, _) => IsOpen = false;
        Zeige();
    }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

    public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }

    public InfoBarSeverity Severity { get => (InfoBarSeverity)GetValue(SeverityProperty); set => SetValue(SeverityProperty, value); }

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

    public bool IsClosable { get => (bool)GetValue(IsClosableProperty); set => SetValue(IsClosableProperty, value); }

    private static DependencyProperty Eigenschaft(string name, object vorgabe) => DependencyProperty.Register(
        name, vorgabe.GetType(), typeof(InfoBar), new PropertyMetadata(vorgabe, (d, _) => ((InfoBar)d).Zeige()));

    private void Zeige()
    {
        Visibility = IsOpen ? Visibility.Visible : Visibility.Collapsed;
        _titel.Text = Title;
        _meldung.Text = Message;
        _meldung.Visibility = string.IsNullOrEmpty(Message) ? Visibility.Collapsed : Visibility.Visible;
        _schliessen.Visibility = IsClosable ? Visibility.Visible : Visibility.Collapsed;
        var (zeichen, farbe) = Severity switch
        {
            InfoBarSeverity.Success => ('\uE930', "SystemFillColorSuccessBrush"),
            InfoBarSeverity.Warning => ('\uE7BA', "SystemFillColorCautionBrush"),
            InfoBarSeverity.Error => ('\uEA39', "SystemFillColorCriticalBrush"),
            _ => ('\uE946', "AccentFillColorDefaultBrush"),
        };
        _symbol.Text = zeichen.ToString();
        _symbol.SetResourceReference(TextBlock.ForegroundProperty, farbe);
        SetResourceReference(BorderBrushProperty, farbe);
    }
}
