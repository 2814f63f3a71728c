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

/// <summary>A window's backdrop; WPF draws it as ApplicationBackgroundBrush.</summary>
public enum WindowBackdropType { None, Mica }

/// <summary>A window in the theme's colours.</summary>
public class FluentWindow : Window
{
    public FluentWindow()
    {
        SetResourceReference(BackgroundProperty, "ApplicationBackgroundBrush");
        SetResourceReference(ForegroundProperty, "TextFillColorPrimaryBrush");
    }
}

public enum ControlAppearance { Secondary, Primary, Danger }

/// <summary>A button with an appearance (colour, see ControlsDictionary) and an icon before its content.</summary>
public class Button : System.Windows.Controls.Button
{
    public static readonly DependencyProperty AppearanceProperty = DependencyProperty.Register(
        nameof(Appearance), typeof(ControlAppearance), typeof(Button), new PropertyMetadata(ControlAppearance.Secondary));

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(object), typeof(Button), new PropertyMetadata(null));

    /// <summary>Icon and content side by side; without content the icon stands alone.</summary>
    internal static readonly DataTemplate SymbolUndInhalt = BaueVorlage();

    public ControlAppearance Appearance { get => (ControlAppearance)GetValue(AppearanceProperty); set => SetValue(AppearanceProperty, value); }

    public object? Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }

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

/// <summary>The icons the editor shows, as characters of the Windows symbol font.</summary>
public enum SymbolRegular { Save24 = 0xE74E, CheckmarkCircle24 = 0xE930, Play24 = 0xE768, Bug24 = 0xEBE8, FolderOpen24 = 0xE838 }

/// <summary><c>{ui:SymbolIcon Save24}</c>: the icon as a text block in the symbol font.</summary>
[MarkupExtensionReturnType(typeof(TextBlock))]
public class SymbolIconExtension(SymbolRegular symbol) : MarkupExtension
{
    internal static readonly FontFamily Symbolschrift = new("Segoe Fluent Icons, Segoe MDL2 Assets");

    [ConstructorArgument("symbol")]
    public SymbolRegular Symbol { get; set; } = symbol;

    public override object ProvideValue(IServiceProvider serviceProvider) => new TextBlock
    {
        Text = ((char)Symbol).ToString(),
        FontFamily = Symbolschrift,
        FontSize = 16,
        Margin = new Thickness(0, 0, 6, 0),
        VerticalAlignment = VerticalAlignment.Center,
    };
}

/// <summary>A text box that shows its <see cref="PlaceholderText"/> while empty.</summary>
public class TextBox : System.Windows.Controls.TextBox
{
    private readonly Platzhalter _platzhalter;
    private string _platzhaltertext = "";

    public TextBox()
    {
        _platzhalter = new Platzhalter(this, () => PlaceholderText, () => Text.Length == 0);
        TextChanged += (_, _) => _platzhalter.InvalidateVisual();
    }

    public string PlaceholderText { get => _platzhaltertext; set { _platzhaltertext = value ?? ""; _platzhalter.InvalidateVisual(); } }
}

/// <summary>A password box (WPF's) that shows its <see cref="PlaceholderText"/> while empty.</summary>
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

    public string Password { get => _feld.Password; set => _feld.Password = value; }

    public string PlaceholderText { get => _platzhaltertext; set { _platzhaltertext = value ?? ""; _platzhalter.InvalidateVisual(); } }
}

/// <summary>Draws an empty input field's placeholder text in grey over it.</summary>
internal sealed class Platzhalter : Adorner
{
    private readonly Control _feld;
    private readonly Func<string> _text;
    private readonly Func<bool> _leer;

    public Platzhalter(Control feld, Func<string> text, Func<bool> leer) : base(feld)
    {
        (_feld, _text, _leer) = (feld, text, leer);
        IsHitTestVisible = false;
        feld.Loaded += (_, _) =>
        {
            if (AdornerLayer.GetAdornerLayer(feld) is { } schicht && schicht.GetAdorners(feld)?.Contains(this) != true)
                schicht.Add(this);
        };
        feld.Unloaded += (_, _) => AdornerLayer.GetAdornerLayer(feld)?.Remove(this);
        // An adorner layer draws over hidden fields too.
        feld.IsVisibleChanged += (_, _) => Visibility = feld.IsVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (_text() is not { Length: > 0 } text || !_leer())
            return;
        var pinsel = _feld.TryFindResource("TextFillColorDisabledBrush") as Brush ?? Brushes.Gray;
        var schrift = new FormattedText(text, CultureInfo.CurrentUICulture, _feld.FlowDirection,
            new Typeface(_feld.FontFamily, _feld.FontStyle, _feld.FontWeight, _feld.FontStretch), _feld.FontSize, pinsel,
            VisualTreeHelper.GetDpi(this).PixelsPerDip)
        { MaxTextWidth = Math.Max(1, _feld.ActualWidth - 8), MaxLineCount = 1, Trimming = TextTrimming.CharacterEllipsis };
        drawingContext.DrawText(schrift, new Point(_feld.BorderThickness.Left + _feld.Padding.Left + 3, Math.Max(0, (_feld.ActualHeight - schrift.Height) / 2)));
    }
}

/// <summary>A card: a framed, filled area (look in ControlsDictionary).</summary>
public class Card : Border;

/// <summary>A clickable card (look in ControlsDictionary).</summary>
public class CardAction : System.Windows.Controls.Button;

public enum InfoBarSeverity { Informational, Success, Warning, Error }

/// <summary>A message bar: icon and colour by <see cref="Severity"/>, title, message and, if
/// <see cref="IsClosable"/>, a close button. Visible only while <see cref="IsOpen"/>.</summary>
public class InfoBar : UserControl
{
    private readonly TextBlock _symbol = new() { FontFamily = SymbolIconExtension.Symbolschrift, FontSize = 16, Margin = new Thickness(0, 1, 10, 0) };
    private readonly TextBlock _titel = new() { FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 8, 0), TextWrapping = TextWrapping.Wrap };
    private readonly TextBlock _meldung = new() { TextWrapping = TextWrapping.Wrap };
    private readonly System.Windows.Controls.Button _schliessen = new() { Content = "\u2715", Padding = new Thickness(6, 0, 6, 0), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
    private InfoBarSeverity _art;
    private bool _offen, _schliessbar = true;

    public InfoBar()
    {
        BorderThickness = new Thickness(1);
        Padding = new Thickness(12, 8, 12, 8);
        SetResourceReference(BackgroundProperty, "CardBackgroundFillColorDefaultBrush");
        DockPanel.SetDock(_symbol, Dock.Left);
        DockPanel.SetDock(_schliessen, Dock.Right);
        Content = new DockPanel { Children = { _symbol, _schliessen, new WrapPanel { Children = { _titel, _meldung } } } };
        _schliessen.Click += (_, _) => IsOpen = false;
        Zeige();
    }

    public string Title { get => _titel.Text; set => _titel.Text = value; }

    public string Message { get => _meldung.Text; set { _meldung.Text = value; Zeige(); } }

    public InfoBarSeverity Severity { get => _art; set { _art = value; Zeige(); } }

    public bool IsOpen { get => _offen; set { _offen = value; Zeige(); } }

    public bool IsClosable { get => _schliessbar; set { _schliessbar = value; Zeige(); } }

    private void Zeige()
    {
        Visibility = _offen ? Visibility.Visible : Visibility.Collapsed;
        _meldung.Visibility = string.IsNullOrEmpty(_meldung.Text) ? Visibility.Collapsed : Visibility.Visible;
        _schliessen.Visibility = _schliessbar ? Visibility.Visible : Visibility.Collapsed;
        var (zeichen, farbe) = _art switch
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
