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

/// <summary>Die Pinsel des Farbschemas; <see cref="Theme"/> tauscht sie alle aus.</summary>
public class ThemesDictionary : ResourceDictionary
{
    // Schlüssel, hell, dunkel.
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

    /// <summary>Hell gibt die hellen Pinsel, alles andere die dunklen.</summary>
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

/// <summary>Die Stile der Ersatz-Steuerelemente, in den Farben von <see cref="ThemesDictionary"/>.</summary>
public class ControlsDictionary : ResourceDictionary
{
    public ControlsDictionary()
    {
        var knopf = new Style(typeof(Controls.Button));
        knopf.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, Controls.Button.SymbolUndInhalt));
        foreach (var (art, flaeche) in new[] { (ControlAppearance.Primary, "AccentFillColorDefaultBrush"), (ControlAppearance.Danger, "SystemFillColorCriticalBrush") })
        {
            var ausloeser = new Trigger { Property = Controls.Button.AppearanceProperty, Value = art };
            ausloeser.Setters.Add(new Setter(Control.BackgroundProperty, new DynamicResourceExtension(flaeche)));
            ausloeser.Setters.Add(new Setter(Control.ForegroundProperty, new DynamicResourceExtension("TextOnAccentFillColorPrimaryBrush")));
            knopf.Triggers.Add(ausloeser);
        }
        Add(typeof(Controls.Button), knopf);

        var karte = new Style(typeof(Card));
        karte.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("CardBackgroundFillColorDefaultBrush")));
        karte.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("CardStrokeColorDefaultBrush")));
        karte.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1)));
        karte.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(8)));
        karte.Setters.Add(new Setter(Border.PaddingProperty, new Thickness(16)));
        Add(typeof(Card), karte);

        var aktion = new Style(typeof(CardAction));
        aktion.Setters.Add(new Setter(Control.BackgroundProperty, new DynamicResourceExtension("CardBackgroundFillColorDefaultBrush")));
        aktion.Setters.Add(new Setter(Control.BorderBrushProperty, new DynamicResourceExtension("CardStrokeColorDefaultBrush")));
        aktion.Setters.Add(new Setter(Control.ForegroundProperty, new DynamicResourceExtension("TextFillColorPrimaryBrush")));
        aktion.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(12)));
        aktion.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
        Add(typeof(CardAction), aktion);
    }
}
