// Stand-in for AvalonEdit's syntax highlighting (ICSharpCode.AvalonEdit.Highlighting and .Xshd):
// reads an XSHD definition (named colours, rule sets of rules and spans) and colours a line with it.
// Spans end at the end of their line.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition? GetDefinition(string name);
    }

    /// <summary>The known definitions; this stand-in brings none.</summary>
    public sealed class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        public static HighlightingManager Instance { get; } = new();

        /// <summary>
        /// In this stub every name gives null, while AvalonEdit's manager also returns its built-in
        /// definitions, such as the one for C# or XML.
        /// </summary>
        public IHighlightingDefinition? GetDefinition(string name) => null;
    }

    internal sealed record Farbe(Brush? Vordergrund, FontWeight? Gewicht, FontStyle? Stil);

    internal sealed record Regel(Regex Muster, Farbe? Farbe);

    internal sealed record Spanne(Regex Muster, Regex? Ende, Farbe? Farbe, Regelsatz? Innen);

    /// <summary>Rules and spans in their order: where two begin at the same place, the first wins.</summary>
    internal sealed class Regelsatz
    {
        public List<object> Elemente { get; } = [];

        public void Faerbe(string zeile, int von, int bis, Farbe?[] farben)
        {
            for (var stelle = von; stelle < bis; )
            {
                Match? treffer = null;
                object? wer = null;
                foreach (var element in Elemente)
                {
                    var m = (element is Regel regel ? regel.Muster : ((Spanne)element).Muster).Match(zeile, stelle);
                    if (m.Success && m.Index < bis && (treffer is null || m.Index < treffer.Index))
                        (treffer, wer) = (m, element);
                }
                if (treffer is null)
                    return;
                var ende = Math.Min(treffer.Index + treffer.Length, bis);
                if (wer is Spanne spanne)
                {
                    var innenEnde = bis;
                    var schluss = spanne.Ende?.Match(zeile, ende);
                    (innenEnde, ende) = schluss is { Success: true } && schluss.Index < bis ? (schluss.Index, Math.Min(schluss.Index + schluss.Length, bis)) : (bis, bis);
                    Array.Fill(farben, spanne.Farbe, treffer.Index, ende - treffer.Index);
                    spanne.Innen?.Faerbe(zeile, treffer.Index + treffer.Length, innenEnde, farben);
                }
                else
                    Array.Fill(farben, ((Regel)wer!).Farbe, treffer.Index, ende - treffer.Index);
                stelle = Math.Max(ende, treffer.Index + 1);
            }
        }
    }

    internal sealed class Hervorhebungsdefinition(string name, Regelsatz regeln) : IHighlightingDefinition
    {
        public string Name => name;

        /// <summary>The colour of each character of the line; null is the editor's text colour.</summary>
        public Farbe?[] Faerbe(string zeile)
        {
            var farben = new Farbe?[zeile.Length];
            regeln.Faerbe(zeile, 0, zeile.Length, farben);
            return farben;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    /// <summary>Reads an XSHD definition (SyntaxDefinition with Color, RuleSet, Span, Rule).</summary>
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var wurzel = XDocument.Load(reader).Root ?? throw new XmlException("XSHD without root");
            var ns = wurzel.Name.Namespace;
            var farben = wurzel.Elements(ns + "Color").ToDictionary(f => (string?)f.Attribute("name") ?? "", f => new Farbe(
                f.Attribute("foreground") is { } vorne ? (Brush)new BrushConverter().ConvertFromInvariantString(vorne.Value)! : null,
                f.Attribute("fontWeight") is { } gewicht ? (FontWeight)new FontWeightConverter().ConvertFromInvariantString(gewicht.Value)! : null,
                f.Attribute("fontStyle") is { } stil ? (FontStyle)new FontStyleConverter().ConvertFromInvariantString(stil.Value)! : null));
            foreach (var pinsel in farben.Values.Select(f => f.Vordergrund))
                pinsel?.Freeze();
            var haupt = wurzel.Element(ns + "RuleSet") ?? throw new XmlException("XSHD without RuleSet");
            return new Hervorhebungsdefinition((string?)wurzel.Attribute("name") ?? "", Regelsatz(haupt, farben, false));
        }

        private static Regelsatz Regelsatz(XElement element, Dictionary<string, Farbe> farben, bool grossKleinEgal)
        {
            var ns = element.Name.Namespace;
            grossKleinEgal = (bool?)element.Attribute("ignoreCase") ?? grossKleinEgal;
            Regex Muster(string text) => new(text, RegexOptions.CultureInvariant | (grossKleinEgal ? RegexOptions.IgnoreCase : RegexOptions.None));
            // A colour name with no matching Color element gives null here, so the text stays
            // uncoloured; AvalonEdit's loader reports such a reference as an invalid definition
            // instead.
            Farbe? FarbeVon(XElement e) => (string?)e.Attribute("color") is { } name ? farben.GetValueOrDefault(name) : null;
            var satz = new Regelsatz();
            // Only Rule and Span children are read, and any other child, such as Keywords or
            // Import, is skipped without an error; AvalonEdit's loader turns Keywords into
            // highlighting rules.
            foreach (var kind in element.Elements())
            {
                if (kind.Name == ns + "Rule")
                    satz.Elemente.Add(new Regel(Muster(kind.Value), FarbeVon(kind)));
                else if (kind.Name == ns + "Span")
                    satz.Elemente.Add(new Spanne(Muster(kind.Element(ns + "Begin")?.Value ?? ""),
                        kind.Element(ns + "End") is { } ende ? Muster(ende.Value) : null, FarbeVon(kind),
                        kind.Element(ns + "RuleSet") is { } innen ? Regelsatz(innen, farben, grossKleinEgal) : null));
            }
            return satz;
        }
    }
}
