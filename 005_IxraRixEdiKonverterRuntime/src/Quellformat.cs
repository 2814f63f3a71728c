using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>Wie eine Quelldatei in Sätze und Felder zu zerlegen ist.</summary>
public sealed class Quellformat
{
    public string Satztrenner { get; init; } = "";
    public string Gruppentrenner { get; init; } = "";
    public string Feldtrenner { get; init; } = "";
    public char Dezimalzeichen { get; init; } = '.';
    public char? Freigabe { get; init; }
    public int Uebersprungen { get; init; }
    public IReadOnlyList<int> FesteBreiten { get; init; } = [];

    public bool HatFesteSatzlaenge => FesteBreiten.Count > 0;
    public bool HatGruppen => Gruppentrenner.Length > 0;

    public IReadOnlyList<string> Trennzeichen =>
        new[] { Feldtrenner, Gruppentrenner, Satztrenner }.Where(t => t.Length > 0).ToList();

    public static Quellformat Lies(SourceDefinition quelle, GlobalSettings global, ref string eingabe)
    {
        // UNA kommt nur dann, wenn die Quelle EDIFACT ist – sonst kann es ein Nutzkopf sein.
        if (quelle.GroupDelimiter.Length > 0 && eingabe.Length >= 9 && eingabe.StartsWith("UNA", StringComparison.Ordinal))
        {
            // An UNA header is exactly nine characters. Feldtrenner and Gruppentrenner come from
            // positions 3 and 4, and position 7 is not read. For "UNA:+.? '" that gives ':', '+',
            // '.', '?' and the apostrophe.
            var una = eingabe[..9];
            // The header is cut off the caller's input, so it is never read as a record.
            eingabe = eingabe[9..];
            // On this path the definition's delimiters, fixed widths and skip count are not used.
            return new Quellformat
            {
                Feldtrenner = una[3].ToString(),
                Gruppentrenner = una[4].ToString(),
                Dezimalzeichen = una[5],
                Freigabe = una[6] == ' ' ? null : una[6],
                Satztrenner = una[8].ToString()
            };
        }
        return new Quellformat
        {
            Satztrenner = quelle.RecordDelimiter,
            Gruppentrenner = quelle.GroupDelimiter,
            Feldtrenner = quelle.FieldDelimiter,
            // Bleibt ein Gruppentrenner stehen, fehlte das UNA – dann gilt das übliche Freigabezeichen.
            Freigabe = quelle.GroupDelimiter.Length > 0 ? '?' : null,
            Dezimalzeichen = global.SourceDecimalCharacter[0],
            FesteBreiten = quelle.FixedLength ? [.. quelle.Fields.Select(f => f.Length)] : [],
            Uebersprungen = quelle.SkipRecords
        };
    }

    public IEnumerable<Quellsatz> Saetze(string eingabe)
    {
        // Bei Gruppentrennern ohne Zeilenende im Satztrenner sind Zeilenumbrüche bloße Formatierung
        if (HatGruppen && Satztrenner.IndexOfAny(['\r', '\n']) < 0)
            eingabe = eingabe.Replace("\r", "").Replace("\n", "");
        IEnumerable<string> saetze = Satztrenner switch
        {
            // ohne Satztrenner ist jede Zeile ein Satz
            "" => eingabe.Replace("\r\n", "\n").Split('\n'),
            // CRLF ist ein Trennzeichen – sonst bliebe auf jedem Satz ein CR stehen
            "\r\n" => eingabe.Replace("\r\n", "\n").Split('\n'),
            _ => Zerlege(eingabe, Satztrenner)
        };
        // übersprungene Sätze zählen nicht mit
        int uebergangen = 0, nummer = 0;
        foreach (var rohsatz in saetze)
        {
            var satz = HatGruppen ? rohsatz.TrimStart('\r', '\n') : rohsatz;
            if (satz.Length == 0) continue;
            // Bei Gruppentrennern ist ein Satz aus Leerraum oder Dateiende-Zeichen kein Segment.
            if (HatGruppen && satz.AsSpan().Trim(" \t\u001A").IsEmpty)
                continue;
            // Skipping happens after empty and blank records are dropped, so those never count
            // toward Uebersprungen.
            if (uebergangen < Uebersprungen)
            {
                uebergangen++;
                continue;
            }
            var quellsatz = new Quellsatz(satz, this);
            ++nummer;
            // Ein Gruppentrenner ist die Zusage, dass die Datei in Segmente zerfällt.
            if (HatGruppen && !IstSegmentkennung(quellsatz.Kennung))
                throw new InvalidOperationException(string.Format(Texte.Q_KeinSegment, nummer, Anfang(satz), Sichtbar(Satztrenner)));
            yield return quellsatz;
        }
    }

    // Segmentkennung: ein bis drei Großbuchstaben oder Ziffern, sonst nichts.
    private static bool IstSegmentkennung(string kennung) =>
        kennung.Length is >= 1 and <= 3 && kennung.All(c => char.IsAsciiLetterUpper(c) || char.IsAsciiDigit(c));

    private static string Anfang(string text) => Sichtbar(text.Length > 40 ? text[..40] + " …" : text);
    private static string Sichtbar(string text) => text.Replace("\r", "<CR>").Replace("\n", "<LF>");

    /// <summary>
    /// Splits at trenner, but the character after a release character never starts a separator.
    /// Release characters stay in the parts for Entwerte. n separators always give n+1 parts, so
    /// empty text yields one empty part. "a?'b'c" split at "'" gives "a?'b" and "c".
    /// </summary>
    internal List<string> Zerlege(string text, string trenner)
    {
        if (trenner.Length == 0) return [text];
        if (Freigabe is not { } f) return [.. text.Split(trenner)];
        var teile = new List<string>();
        var anfang = 0;
        for (var i = 0; i < text.Length; i++)
        {
            // das freigegebene Zeichen trennt nicht
            if (text[i] == f)
                i++;
            else if (string.CompareOrdinal(text, i, trenner, 0, trenner.Length) == 0)
            {
                teile.Add(text.Substring(anfang, i - anfang));
                i += trenner.Length - 1;
                anfang = i + 1;
            }
        }
        teile.Add(text[anfang..]);
        return teile;
    }

    internal string Entwerte(string text)
    {
        if (Freigabe is not { } f || text.IndexOf(f) < 0) return text;
        var ergebnis = new StringBuilder(text.Length);
        for (var i = 0; i < text.Length; i++)
        {
            // A release character at the very end has nothing to release and is kept.
            if (text[i] == f && i + 1 < text.Length) i++;
            ergebnis.Append(text[i]);
        }
        return ergebnis.ToString();
    }
}
