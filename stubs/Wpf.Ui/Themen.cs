// Stand-in for WPF-UI's resource dictionaries (Wpf.Ui.ThemesDictionary, Wpf.Ui.ControlsDictionary)
// and its XAML namespace: the theme brushes the editor looks up by key, light or dark, and the
// styles of the stand-in controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui")]
[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]
[assembly: XmlnsPrefix("http://schemas.lepo.co/wpfui/2022/xaml", "ui")]

namespace Wpf.Ui;

/// <summary>The theme's brushes; setting <see cref="Theme"/> replaces them all.</summary>
public class ThemesDictionary : ResourceDictionary
{
    /// <summary>
    /// This stub defines only these fifteen brushes, while the library's theme dictionaries hold
    /// many more resources, so a key missing from this table finds nothing here.
    /// </summary>
    private static readonly (string Schluessel, string Hell, string Dunkel)[] Farben =
    [
        ("ApplicationBackgroundBrush", "#F3F3F3", "#202020"),
        ("TextFillColorPrimaryBrush", "#1B1B1B", "#FFFFFF"),
        ("TextFillColorSecondaryBrush", "#5D5D5D", "#C8C8C8"),
        ("TextFillColorDisabledBrush", "#A0A0A0", "#787878"),
        ("ControlFillColorDefaultBrush", "#FBFBFB", "#2D2D2D"),
        ("ControlStrokeColorDefaultBrush", "#D8D8D8", "#454545"),
        ("CardBackgroundFillColorDefaultBrush", "#FFFFFF", "#2B2B2B"),
        ("CardBackgroundFillColorSecondaryBrush", "#F6F6F6", "#262626"),
        ("CardStrokeColorDefaultBrush", "#E3E3E3", "#3A3A3A"),
        ("SystemFillColorSuccessBrush", "#0F7B0F", "#6CCB5F"),
        ("SystemFillColorCautionBrush", "#9D5D00", "#FCE100"),
        ("SystemFillColorCriticalBrush", "#C42B1C", "#FF99A4"),
        ("AccentFillColorDefaultBrush", "#005FB8", "#60CDFF"),
        ("AccentTextFillColorPrimaryBrush", "#003E92", "#99EBFF"),
        ("TextOnAccentFillColorPrimaryBrush", "#FFFFFF", "#000000"),
    ];

    private ApplicationTheme _theme;

    public ThemesDictionary() => Theme = ApplicationTheme.Light;

    /// <summary>Light gives the light brushes, any other theme the dark ones.</summary>
    public ApplicationTheme Theme
    {
        get => _theme;
        set
        {
            _theme = value;
            foreach (var (schluessel, hell, dunkel) in Farben)
            {
                var pinsel = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value == ApplicationTheme.Light ? hell : dunkel));
                pinsel.Freeze();
                this[schluessel] = pinsel;
            }
        }
    }
}

/// <summary>Implicit styles of the stand-in controls, in the brushes of <see cref="ThemesDictionary"/>.</summary>
public class ControlsDictionary : ResourceDictionary
{
    /// <summary>
    /// Here only Button, Card and CardAction get an implicit style, while the library's
    /// ControlsDictionary styles its whole control set.
    /// </summary>
    public ControlsDictionary()
    {
        var knopf = Stil(typeof(Controls.Button), (ContentControl.ContentTemplateProperty, Controls.Button.SymbolUndInhalt));
        foreach (var (art, flaeche) in new[] { (ControlAppearance.Primary, "AccentFillColorDefaultBrush"), (ControlAppearance.Danger, "SystemFillColorCriticalBrush") })
        {
            var ausloeser = new Trigger { Property = Controls.Button.AppearanceProperty, Value = art };
            ausloeser.Setters.Add(new Setter(Control.BackgroundProperty, new DynamicResourceExtension(flaeche)));
            ausloeser.Setters.Add(new Setter(Control.ForegroundProperty, new DynamicResourceExtension("TextOnAccentFillColorPrimaryBrush")));
            knopf.Triggers.Add(ausloeser);
        }
        Stil(typeof(Card), (Border.BackgroundProperty, new DynamicResourceExtension("CardBackgroundFillColorDefaultBrush")),
            (Border.BorderBrushProperty, new DynamicResourceExtension("CardStrokeColorDefaultBrush")),
            (Border.BorderThicknessProperty, new Thickness(1)), (Border.CornerRadiusProperty, new CornerRadius(8)), (Border.PaddingProperty, new Thickness(16)));
        Stil(typeof(CardAction), (Control.BackgroundProperty, new DynamicResourceExtension("CardBackgroundFillColorDefaultBrush")),
            (Control.BorderBrushProperty, new DynamicResourceExtension("CardStrokeColorDefaultBrush")),
            (Control.ForegroundProperty, new DynamicResourceExtension("TextFillColorPrimaryBrush")),
            (Control.PaddingProperty, new Thickness(12)), (Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
    }

    private Style Stil(Type typ, params (DependencyProperty Eigenschaft, object Wert)[] werte)
    {
        var stil = new Style(typ);
        foreach (var (eigenschaft, wert) in werte)
            stil.Setters.Add(new Setter(eigenschaft, wert));
        Add(typ, stil);
        return stil;
    }
}
