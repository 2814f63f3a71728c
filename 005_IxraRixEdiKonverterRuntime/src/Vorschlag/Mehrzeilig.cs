using System.Text;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Hängt mehrzeiligen Text Zeile für Zeile an; Zeilenenden mit und ohne
/// Wagenrücklauf werden gleich behandelt.
/// </summary>
internal static class Mehrzeilig
{
    /// <summary>
    /// "a\r\nb" appends "a" and "b". A trailing "\n" adds one empty line, and empty input appends a
    /// single empty line.
    /// </summary>
    public static StringBuilder Zeilen(this StringBuilder text, string zeilen)
    {
        foreach (var zeile in zeilen.Split('\n'))
            text.AppendLine(zeile.TrimEnd('\r'));
        return text;
    }
}
