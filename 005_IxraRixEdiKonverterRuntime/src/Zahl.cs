namespace IxraRix.EdiKonverter.Runtime;

/// <summary>Zahlenfelder mit wählbarem Dezimalzeichen</summary>
internal static class Zahl
{
    /// <summary>
    /// Liest eine Zahl aus einer Datei des Quellformats
    /// </summary>
    /// <remarks>
    /// Gelesen wird mit der neutralen Kultur; Tausendertrennzeichen werden nicht angenommen.
    /// </remarks>
    public static bool Lies(string text, char dezimalzeichen, out decimal zahl)
        => decimal.TryParse(Normalisiere(text ?? "", dezimalzeichen), Form,
               System.Globalization.CultureInfo.InvariantCulture, out zahl);

    /// <summary>Der Zahlentext auf die neutrale Form: Punkt als Dezimalzeichen</summary>
    public static string Normalisiere(string text, char dezimalzeichen)
    {
        // Text stays unchanged when the separator is a point, is absent, or a point also occurs.
        // For example, "1.234,5" with ',' is parsed as written.
        if (dezimalzeichen == '.' || text.IndexOf(dezimalzeichen) < 0
         || text.Contains('.'))
            return text;

        var neutral = text.Replace(dezimalzeichen, '.');
        // The swap is kept only if it parses: "1,2,3" with ',' becomes "1.2.3", which fails, so
        // the original text goes on.
        return decimal.TryParse(neutral, Form,
                   System.Globalization.CultureInfo.InvariantCulture, out _)
            ? neutral
            : text;
    }

    private const System.Globalization.NumberStyles Form =
        System.Globalization.NumberStyles.AllowLeadingWhite
        | System.Globalization.NumberStyles.AllowTrailingWhite
        | System.Globalization.NumberStyles.AllowLeadingSign
        | System.Globalization.NumberStyles.AllowDecimalPoint;
}
