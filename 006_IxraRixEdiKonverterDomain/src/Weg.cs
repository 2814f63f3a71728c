using System.Text.Json;

namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Weg in einen Datenbaum: Schritte durch Punkte getrennt, mit führendem / ab der Wurzel,
/// sonst ab dem aktuellen Satz. Ein Schritt darf Auswahlen tragen – [n] wählt den n-ten Treffer,
/// [feld="wert"] die Treffer mit diesem Feldwert; #text liefert den Text eines Elements.
/// </summary>
public sealed class Weg
{
    private readonly List<Schritt> _schritte;
    public const string TextSchritt = "#text";

    private const string NameMuster = @"@?(?:[A-Za-z_][A-Za-z0-9_\-]*:)?[A-Za-z_][A-Za-z0-9_\-]*";

    // Der ganze Weg: Schritte aus einem Namen (mit optionalem @ und Präfix) und beliebig vielen Auswahlen.
    private static readonly System.Text.RegularExpressions.Regex Form = new(
        "^/?(?<schritt>" + TextSchritt + "|" + NameMuster + @"(\[[^\]]*\])*)(\.(?<schritt>" + TextSchritt + "|" + NameMuster + @"(\[[^\]]*\])*))*$",
        System.Text.RegularExpressions.RegexOptions.Compiled);
    // Die Auswahl eines Schritts: eine Stelle ab 1 oder ein Feld mit einem Wert in Anführungszeichen.
    private static readonly System.Text.RegularExpressions.Regex Auswahl = new(
        @"\[\s*(?:(?<stelle>\d+)|(?<feld>@?(?:[A-Za-z_][A-Za-z0-9_\-]*:)?[A-Za-z_][A-Za-z0-9_\-]*)\s*=\s*""(?<wert>[^""]*)"")\s*\]",
        System.Text.RegularExpressions.RegexOptions.Compiled);
    // Der Name eines Schritts ohne Auswahl.
    private static readonly System.Text.RegularExpressions.Regex Name = new(
        @"^(?<name>#text|@?(?:[A-Za-z_][A-Za-z0-9_\-]*:)?[A-Za-z_][A-Za-z0-9_\-]*)",
        System.Text.RegularExpressions.RegexOptions.Compiled);

    public bool VonDerWurzel { get; }
    public string Text { get; }

    private Weg(string text, bool vonDerWurzel, List<Schritt> schritte) =>
        (Text, VonDerWurzel, _schritte) = (text, vonDerWurzel, schritte);

    /// <summary>
    /// Ob der Ausdruck die Form eines Wegs hat.
    /// </summary>
    public static bool SiehtAusWieWeg(string ausdruck) =>
        ausdruck.Length > 0 && Form.IsMatch(ausdruck.Trim());

    /// <summary>
    /// Liest einen Weg, oder null, wenn der Ausdruck keiner ist. Namensraumpräfixe fallen dabei weg.
    /// </summary>
    public static Weg? Lies(string ausdruck)
    {
        // The trimmed text is what gets matched and stored, so surrounding spaces affect neither
        // Text nor VonDerWurzel.
        var text = ausdruck.Trim();
        var m = Form.Match(text);
        if (!m.Success) return null;
        var schritte = new List<Schritt>();
        foreach (System.Text.RegularExpressions.Capture c in m.Groups["schritt"].Captures)
        {
            // Each capture of the schritt group is one step. Example: /a:Kopf.Pos[2].#text gives
            // Kopf, then Pos at position 2, then #text.
            var kern = Name.Match(c.Value).Groups["name"].Value;
            var name = OhnePraefix(kern);
            // Only the first bracket of a step is read. A bracket that is neither a number nor
            // field="value" leaves the step without a selection.
            var auswahl = Auswahl.Match(c.Value);
            schritte.Add(auswahl.Success
                ? new Schritt(name,
                    auswahl.Groups["stelle"].Success
                        ? int.Parse(auswahl.Groups["stelle"].Value, System.Globalization.CultureInfo.InvariantCulture) : null,
                    auswahl.Groups["feld"].Success ? OhnePraefix(auswahl.Groups["feld"].Value) : null,
                    auswahl.Groups["wert"].Success ? auswahl.Groups["wert"].Value : null)
                : new Schritt(name, null, null, null));
        }
        return new Weg(text, text.StartsWith('/'), schritte);
    }

    /// <summary>
    /// Der Name ohne Namensraumpräfix; ein führendes @ bleibt erhalten.
    /// </summary>
    public static string OhnePraefix(string name)
    {
        // Example: @x:id becomes @id and ns:Pos becomes Pos. A name without a colon is returned
        // unchanged.
        var doppelpunkt = name.IndexOf(':');
        return doppelpunkt < 0 ? name
            : (name.StartsWith('@') ? "@" : "") + name[(doppelpunkt + 1)..];
    }

    /// <summary>
    /// Alle Knoten unter dem Weg: ab der Wurzel, wenn der Weg mit / beginnt, sonst ab dem Satz
    /// (oder der Wurzel, wenn kein Satz angegeben ist).
    /// </summary>
    public IReadOnlyList<Datenknoten> Finde(Datenknoten wurzel, Datenknoten? satz = null)
    {
        // A relative path starts at the current record, or at the root when no record is given.
        var erg = new List<Datenknoten> { !VonDerWurzel ? satz ?? wurzel : wurzel };
        foreach (var s in _schritte)
        {
            var naechste = new List<Datenknoten>();
            foreach (var k in erg)
                naechste.AddRange(s.Name == TextSchritt ? Elementtext(k) : Waehle(k.Mit(s.Name).ToList(), s));
            // As soon as one step finds nothing, the result is empty and later steps are not
            // tried.
            if (naechste.Count == 0) return Array.Empty<Datenknoten>();
            erg = naechste;
        }
        return erg;
    }

    /// <summary>
    /// Der Wert des ersten Treffers unter dem Weg, oder null, wenn es keinen gibt oder er kein Wert ist.
    /// </summary>
    public string? Wert(Datenknoten wurzel, Datenknoten? satz = null)
    {
        var erg = Finde(wurzel, satz);
        // Only the first hit counts. A hit that is not a value node gives null, just as having no
        // hit does.
        return erg.Count > 0 && erg[0].IstWert ? erg[0].Wert : null;
    }

    private static IEnumerable<Datenknoten> Elementtext(Datenknoten knoten)
    {
        var text = knoten.Mit(TextSchritt).ToList();
        // Explicit #text children come first. Otherwise a value node stands for its own text, and
        // any other node yields nothing.
        return text.Count > 0 ? text : knoten.IstWert ? new[] { knoten } : Array.Empty<Datenknoten>();
    }

    private static IEnumerable<Datenknoten> Waehle(List<Datenknoten> treffer, Schritt schritt)
    {
        if (schritt.Stelle is int stelle)
            return stelle >= 1 && stelle <= treffer.Count ? new[] { treffer[stelle - 1] } : Array.Empty<Datenknoten>();
        return schritt.Feld is null ? treffer
            : treffer.Where(k => k.Mit(schritt.Feld).Any(w => w.IstWert && string.Equals(w.Wert, schritt.Wert, StringComparison.Ordinal)));
    }

    public override string ToString() => Text;

    private sealed record Schritt(string Name, int? Stelle, string? Feld, string? Wert);
}
