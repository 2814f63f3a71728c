using System.Text;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Runtime;

public static class Dateizeichen
{
    private static readonly byte[] Utf8Marke = [0xEF, 0xBB, 0xBF];

    /// <summary>
    /// Written files never start with a byte order mark.
    /// </summary>
    private static readonly UTF8Encoding Utf8OhneMarke = new(encoderShouldEmitUTF8Identifier: false);

    public static string Lies(string pfad, Domain.Dateizeichensatz wahl) =>
        Lies(pfad, wahl, out _);

    /// <summary>
    /// Liest eine Datei und liefert, wie die Bytes ausgewertet wurden.
    /// Ein Fehler nennt diese Datei.
    /// </summary>
    public static string Lies(string pfad, Domain.Dateizeichensatz wahl, out Domain.Dateizeichensatz galt) =>
        Wandle(File.ReadAllBytes(pfad), wahl, out galt, herkunft: pfad);

    public static string Wandle(byte[] inhalt, Domain.Dateizeichensatz wahl, string herkunft = null!) =>
        Wandle(inhalt, wahl, out _, herkunft);

    /// <summary>
    /// Wertet Bytes als Text. Bei der Voreinstellung (Automatisch) entscheidet der Inhalt, ob
    /// er als LATIN1 oder als UTF8 gilt; ungültiges UTF-8 ist ein Fehler.
    /// </summary>
    public static string Wandle(byte[] inhalt, Domain.Dateizeichensatz wahl, out Domain.Dateizeichensatz galt, string herkunft = null!)
    {
        herkunft ??= Texte.Z_DieEingabedatei;
        // Any choice other than Automatisch is used as given, without looking at the content.
        galt = wahl == Domain.Dateizeichensatz.Automatisch
            ? Erkenne(inhalt, herkunft)
            : wahl;

        // Latin-1 decoding never fails, because every byte maps to one character.
        if (galt == Domain.Dateizeichensatz.Latin1)
            return Encoding.Latin1.GetString(inhalt);

        // An explicit UTF8 choice also drops a leading mark and fails on invalid bytes.
        if (!IstGueltigesUtf8(inhalt, out var text))
            throw new InvalidOperationException(string.Format(Texte.Z_Utf8, herkunft));

        return text;
    }

    /// <summary>
    /// Eine UTF-8-Markierung entscheidet für UTF-8, eine UTF-16-Markierung ist ein Fehler.
    /// Sonst werden die Bytes 1:1 als LATIN1 ausgewertet, es sei denn, sie enthalten
    /// Zeichen über 0x7F und sind gültiges UTF-8.
    /// </summary>
    public static Domain.Dateizeichensatz Erkenne(byte[] inhalt, string herkunft = null!)
    {
        herkunft ??= Texte.Z_DieEingabedatei;
        if (inhalt.AsSpan().StartsWith(Utf8Marke))
            return Domain.Dateizeichensatz.Utf8;

        // Both byte orders of the UTF-16 mark are rejected.
        if (inhalt.Length >= 2 && ((inhalt[0] == 0xFF && inhalt[1] == 0xFE) || (inhalt[0] == 0xFE && inhalt[1] == 0xFF)))
            throw new InvalidOperationException(string.Format(Texte.Z_Utf16, herkunft));

        // Ohne ein Zeichen über 0x7F ist die Unterscheidung ohne Belang.
        var hatZeichenOber7F = false;
        foreach (var b in inhalt)
            if (b > 0x7F) { hatZeichenOber7F = true; break; }

        // Pure ASCII is reported as Latin1; both decodings give the same text.
        if (!hatZeichenOber7F)
            return Domain.Dateizeichensatz.Latin1;

        // Bytes above 0x7F that are not valid UTF-8 fall back to Latin1 instead of failing; a lone
        // 0xE4 is such a case.
        return IstGueltigesUtf8(inhalt, out _)
            ? Domain.Dateizeichensatz.Utf8
            : Domain.Dateizeichensatz.Latin1;
    }

    private static bool IstGueltigesUtf8(byte[] inhalt, out string text)
    {
        // Throwing on invalid bytes makes bad input fail instead of turning into replacement
        // characters.
        var utf8 = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);
        // The mark is removed so it does not show up as U+FEFF at the start of the text.
        var rest = inhalt.AsSpan().StartsWith(Utf8Marke) ? inhalt.AsSpan(Utf8Marke.Length) : inhalt.AsSpan();
        try
        {
            text = utf8.GetString(rest);
            return true;
        }
        catch (DecoderFallbackException)
        {
            text = "";
            return false;
        }
    }

    /// <summary>
    /// Bringt einen erzeugten Text auf die Bytes der Zieldatei: LATIN1 als ISO 8859-1,
    /// UTF8 als UTF-8 ohne Markierung; steht im Ergebnis kein Zeichen über 0x7F, weicht
    /// es nicht von ASCII ab, und beide Wege liefern dieselben Bytes.
    /// </summary>
    public static byte[] Ausgabebytes(
        string ausgabe,
        Domain.Dateizeichensatz wahl = Domain.Dateizeichensatz.Latin1,
        Domain.Dateizeichensatz wieDieEingabe = Domain.Dateizeichensatz.Latin1)
    {
        // Automatisch on output follows the encoding found for the input.
        var gilt = wahl == Domain.Dateizeichensatz.Automatisch ? wieDieEingabe : wahl;
        // The header is rewritten before encoding so the declared and the actual encoding agree.
        ausgabe = MitXmlZeichensatz(ausgabe, gilt);

        if (gilt == Domain.Dateizeichensatz.Utf8)
            return Utf8OhneMarke.GetBytes(ausgabe);

        // Checked in advance because Encoding.Latin1 would otherwise put '?' in place of such
        // characters without an error.
        foreach (var c in ausgabe)
            if (c > 0xFF)
                throw new InvalidOperationException(string.Format(Texte.Z_NichtLatin1, c, (int)c));

        return Encoding.Latin1.GetBytes(ausgabe);
    }

    /// <summary>
    /// Stellt die Kennung im xml-Kopf auf die Zieldatei um; fehlt die Kennung, wird sie
    /// ergänzt.
    /// </summary>
    private static string MitXmlZeichensatz(string ausgabe, Domain.Dateizeichensatz gilt)
    {
        // Only output that begins exactly with "<?xml" is changed; leading whitespace leaves it as
        // it is.
        if (!ausgabe.StartsWith("<?xml", StringComparison.Ordinal))
            return ausgabe;

        var ende = ausgabe.IndexOf("?>", StringComparison.Ordinal);
        if (ende < 0)
            return ausgabe;

        var name = gilt == Domain.Dateizeichensatz.Utf8 ? "utf-8" : "ISO-8859-1";
        var kopf = ausgabe.Substring(0, ende);
        // The backreference requires the same quote kind on both sides, and the search stays
        // inside the header.
        var encoding = Regex.Match(kopf, @"encoding\s*=\s*([""'])[^""']*\1");

        var neu = encoding.Success
            ? kopf.Substring(0, encoding.Index) + $"encoding=\"{name}\"" + kopf.Substring(encoding.Index + encoding.Length)
            : kopf.TrimEnd() + $" encoding=\"{name}\"";

        return neu + ausgabe.Substring(ende);
    }
}
