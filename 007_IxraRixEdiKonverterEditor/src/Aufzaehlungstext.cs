using System;
using System.Globalization;
using System.Windows.Data;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Zeigt ein Aufzählungswort aus den Texten, nicht seinen englischen Namen.
/// Fehlt der Text, bleibt der Name stehen.
/// </summary>
public sealed class Aufzaehlungstext : IValueConverter
{
    /// <summary>Der Text zu einem Wert, etwa <c>Enum_Dateizeichensatz_Utf8</c> für UTF-8.</summary>
    public static string Text(Enum wert) =>
        Texte.ResourceManager.GetString($"Enum_{wert.GetType().Name}_{wert}", Texte.Culture) ?? wert.ToString();

    /// <summary>
    /// Values that are not enums pass through unchanged.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is Enum e ? Text(e) : value;

    /// <summary>
    /// One-way only: a two-way binding through this converter throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
