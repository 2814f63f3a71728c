using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Je Zeichensatz-Eintrag: etwas einzelnes (ein Text in Zeichen, der hexadezimal
/// angegebene Code aus dem X"hh"-Hinweis oder ein einzelnes Zeichen in Anführungszeichen)
/// oder ein Bereich "zwischen" zweier Codes. Der Hinweis X"12" steht also für ein Zeichen,
/// jeder Bereich für so viele Zeichen, wie die Grenzen hergeben.
/// </summary>
public sealed class CharacterSetItem
{
    public string Text { get; init; } = "";

    public bool IsRange { get; init; }

    public char From { get; init; }

    public char To { get; init; }

    /// <summary>
    /// A text item yields its characters one by one; a range yields every code from From to To,
    /// both ends included.
    /// </summary>
    public IEnumerable<char> Characters()
    {
        if (!IsRange)
        {
            foreach (var c in Text)
                yield return c;
            yield break;
        }

        for (var c = From; c <= To; c++)
            yield return c;
    }

    public override string ToString() =>
        IsRange ? $"X\"{(int)From:X2}\" - X\"{(int)To:X2}\""
        : $"\"{Text}\"";
}

/// <summary>Ein benannter Zeichensatz mit seinen Einträgen.</summary>
public sealed class CharacterSet
{
    /// <summary>Der Name aus der DSL.</summary>
    public string Name { get; init; } = "";

    public List<CharacterSetItem> Items { get; } = new();

    /// <summary>
    /// Requires at least one pair of hex digits and an even count, so X"4" or X"" does not match
    /// here and ends up rejected.
    /// </summary>
    private static readonly Regex Hex =
        new(@"^X""(?<ziffern>(?:[0-9A-Fa-f]{2})+)""$", RegexOptions.Compiled);

    private static readonly Regex Text =
        new(@"^""(?<text>.*)""$", RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Each bound is exactly two hex digits or exactly one quoted character, and the two kinds may
    /// be mixed, e.g. X"41" - "Z".
    /// </summary>
    private static readonly Regex Range = new(
        @"^(?:X""(?<vonHex>[0-9A-Fa-f]{2})""|""(?<vonText>.)"")\s*-\s*(?:X""(?<bisHex>[0-9A-Fa-f]{2})""|""(?<bisText>.)"")$",
        RegexOptions.Compiled);

    public IEnumerable<char> Characters() => Items.SelectMany(i => i.Characters());

    /// <summary>
    /// Zerlegt einen durch Komma getrennten Wert aus einer Zeichenkette: Anführungszeichen
    /// schützen einen Eintrag, sodass er selbst ein Komma enthalten darf.
    /// </summary>
    public static CharacterSet Parse(string name, string raw)
    {
        var set = new CharacterSet { Name = name };
        // Empty parts from doubled or trailing commas are skipped after trimming.
        foreach (var eintrag in Teile(raw))
        {
            var einzel = eintrag.Trim();
            if (einzel.Length == 0)
                continue;
            set.Items.Add(Eintrag(name, einzel));
        }
        return set;
    }

    private static CharacterSetItem Eintrag(string name, string eintrag)
    {
        // The range must be tried before plain text: the text pattern would otherwise take "A" -
        // "Z" as the single text A" - "Z.
        var bereich = Range.Match(eintrag);
        if (bereich.Success)
        {
            var anfang = Grenze(bereich, "vonHex", "vonText");
            var ende = Grenze(bereich, "bisHex", "bisText");
            // Equal bounds are allowed and give one character; only reversed bounds are rejected.
            if (ende < anfang)
                throw new NotSupportedException(string.Format(Texte.C_Rueckwaerts, name, eintrag));
            return new CharacterSetItem { IsRange = true, From = anfang, To = ende };
        }

        var hex = Hex.Match(eintrag);
        if (hex.Success)
        {
            // Der hexadezimale Code spricht Zeichen für Zeichen; eine Kette wie
            // X"222B" steht für das Zeichenpaar, nicht für ein einziges Zeichen.
            var ziffern = hex.Groups["ziffern"].Value;
            var chars = new StringBuilder();
            for (var i = 0; i < ziffern.Length; i += 2)
                chars.Append(Code(ziffern.Substring(i, 2)));
            return new CharacterSetItem { Text = chars.ToString() };
        }

        var text = Text.Match(eintrag);
        if (text.Success)
            return new CharacterSetItem { Text = text.Groups["text"].Value };

        // Anything else, such as an unquoted word, is rejected and names the set and the entry.
        throw new NotSupportedException(string.Format(Texte.C_KeinEintrag, name, eintrag));
    }

    private static char Grenze(Match bereich, string hex, string text) =>
        bereich.Groups[hex].Success
            ? Code(bereich.Groups[hex].Value)
            : bereich.Groups[text].Value[0];

    /// <summary>
    /// Two hex digits give codes 0 to 255 only.
    /// </summary>
    private static char Code(string hex) =>
        (char)int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

    /// <summary>
    /// Quote characters stay in the part so the patterns in Eintrag still see them; input without a
    /// comma yields exactly one part.
    /// </summary>
    private static IEnumerable<string> Teile(string raw)
    {
        var teil = new StringBuilder();
        var inText = false;
        foreach (var c in raw)
        {
            if (c == '"')
                inText = !inText;

            // "a,b", X"41" splits into "a,b" and X"41": the comma inside the quotes does not
            // separate.
            if (c == ',' && !inText)
            {
                yield return teil.ToString();
                teil.Clear();
                continue;
            }

            teil.Append(c);
        }
        yield return teil.ToString();
    }
}

/// <summary>
/// Wandelt einen Text von einem Zeichensatz in den anderen: jedes Zeichen, das im
/// ersten vorkommt, wird durch das Zeichen an der gleichen Stelle des zweiten ersetzt.
/// </summary>
public static class CharacterConverter
{
    /// <summary>
    /// An empty value returns before the table is built, so mismatched sets are not reported for
    /// it.
    /// </summary>
    public static string Convert(string value, CharacterSet source, CharacterSet? target)
    {
        if (value.Length == 0)
            return value;

        // The table is built anew on every call.
        var umsetzung = Umsetzung(source, target);

        // Zeichen, die aus mehreren bestehen, gehen vor den einzelnen; dreimal gilt
        // vor zweimal. Sonst setzte ein zweimal gegebener Code nicht zwei, sondern
        // je eines in sein Zeichen.
        var mehrere = umsetzung.Where(p => p.Key.Length > 1).OrderByDescending(p => p.Key.Length).ToList();
        var einzeln = umsetzung.Where(p => p.Key.Length == 1).ToDictionary(p => p.Key[0], p => p.Value);

        var ziel = new StringBuilder(value.Length);
        for (var stelle = 0; stelle < value.Length; stelle++)
        {
            // Keys are sorted longest first, so the longest key matching at this position wins:
            // with keys "ab" and "abc", the input "abcd" replaces "abc".
            var paar = mehrere.FirstOrDefault(p =>
                string.CompareOrdinal(value, stelle, p.Key, 0, p.Key.Length) == 0
                && stelle + p.Key.Length <= value.Length);
            // The default pair means that no multi-character key matched here.
            if (!paar.Equals(default(KeyValuePair<string, string>)))
            {
                ziel.Append(paar.Value);
                // One less than the key length, because the loop adds one more.
                stelle += paar.Key.Length - 1;
                continue;
            }

            // Characters outside the source set are copied unchanged.
            ziel.Append(einzeln.TryGetValue(value[stelle], out var neu) ? neu : value[stelle]);
        }
        return ziel.ToString();
    }

    private static Dictionary<string, string> Umsetzung(CharacterSet source, CharacterSet? target)
    {
        // Keys are compared ordinally, and a later entry overwrites an earlier one with the same
        // key.
        var paare = new Dictionary<string, string>(StringComparer.Ordinal);

        // Ohne Ziel entfällt jedes Zeichen des Quellsatzes.
        if (target is null)
        {
            foreach (var key in Quellen(source))
                paare[key] = "";
            return paare;
        }

        // Besteht das Ziel nur aus einem Eintrag ohne Bereich, wird jedes Zeichen des
        // Quellsatzes durch dessen Text ersetzt.
        if (target.Items.Count == 1 && !target.Items[0].IsRange)
        {
            foreach (var key in Quellen(source))
                paare[key] = target.Items[0].Text;
            return paare;
        }

        // Sonst müssen beide Sätze gleich viele Einträge haben.
        if (target.Items.Count != source.Items.Count)
            throw new NotSupportedException(string.Format(
                Texte.C_Anzahl, source.Name, target.Name, source.Items.Count, target.Items.Count));

        for (var i = 0; i < source.Items.Count; i++)
        {
            var von = source.Items[i];
            var nach = target.Items[i];
            // Ranges map position by position and must have the same width: X"41" - X"43" to X"61"
            // - X"63" maps A to a, B to b and C to c.
            if (von.IsRange && nach.IsRange)
            {
                var quellen = von.Characters().ToList();
                var ziele = nach.Characters().ToList();
                if (quellen.Count != ziele.Count)
                    throw new NotSupportedException(string.Format(
                        Texte.C_Bereich, source.Name, target.Name, von, quellen.Count, nach, ziele.Count));
                for (var k = 0; k < quellen.Count; k++)
                    paare[quellen[k].ToString()] = ziele[k].ToString();
                continue;
            }

            // Each character of the range maps to the whole text of the target item.
            if (von.IsRange)
            {
                foreach (var c in von.Characters())
                    paare[c.ToString()] = nach.Text;
                continue;
            }

            if (nach.IsRange)
                throw new NotSupportedException(string.Format(
                    Texte.C_BereichZuEintrag, source.Name, target.Name, von, nach));

            // A multi-character text stays one key and is replaced only as a whole.
            paare[von.Text] = nach.Text;
        }
        return paare;
    }

    /// <summary>
    /// A range yields each character as its own key; a text item yields its whole text as one key.
    /// </summary>
    private static IEnumerable<string> Quellen(CharacterSet source)
    {
        foreach (var eintrag in source.Items)
        {
            if (!eintrag.IsRange)
            {
                yield return eintrag.Text;
                continue;
            }
            for (var c = eintrag.From; c <= eintrag.To; c++)
                yield return c.ToString();
        }
    }
}
