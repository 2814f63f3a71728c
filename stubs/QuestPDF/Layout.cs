// Stand-in for QuestPDF's layout engine: the elements behind the fluent calls IxraRix.EdiKonverter.Pdf
// makes (containers, padding, borders, alignment, width, rotation, text, columns, rows, tables),
// measured and drawn with PDFsharp. Content splits into blocks that the page layout stacks top to
// bottom, breaking pages between blocks.
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace QuestPDF.Layout;

/// <summary>What measuring and drawing share: the graphics, the page default style, page numbers.</summary>
internal sealed class Kontext(XGraphics g, TextStyle stil)
{
    private readonly Dictionary<(string, double, bool), XFont> schriften = new();

    public XGraphics G { get; set; } = g;
    public TextStyle Stil { get; set; } = stil;
    public int Seite { get; set; }
    public int Seiten { get; set; }

    public XFont Schrift(TextStyle s)
    {
        var (familie, groesse, fett) = (s.Familie ?? "Default", (double)(s.Groesse ?? 12), s.Fett ?? false);
        if (!schriften.TryGetValue((familie, groesse, fett), out XFont? schrift))
            schriften[(familie, groesse, fett)] = schrift = new XFont(familie, groesse, fett ? XFontStyleEx.Bold : XFontStyleEx.Regular);
        return schrift;
    }
}

/// <summary>An unbreakable slice of content; <see cref="Kopf"/> goes above it when it opens a page.</summary>
internal sealed record Block(double Hoehe, Action<Kontext, double> Zeichne, IReadOnlyList<Block>? Kopf = null);

internal abstract class Element
{
    /// <summary>Natural width (at most <paramref name="breite"/>) and height.</summary>
    public abstract (double Breite, double Hoehe) Miss(Kontext k, double breite);

    public abstract void Zeichne(Kontext k, double x, double y, double breite, double hoehe);

    /// <summary>Blocks for the page layout; an element that cannot break is one block.</summary>
    public virtual IEnumerable<Block> Teile(Kontext k, double x, double breite) => EinBlock(k, x, breite);

    protected IEnumerable<Block> EinBlock(Kontext k, double x, double breite)
    {
        double h = Miss(k, breite).Hoehe;
        return [new Block(h, (kk, y) => Zeichne(kk, x, y, breite, h))];
    }
}

/// <summary>A slot holding one child; decorators are slots that act on their child.</summary>
internal class Behaelter : Element, IContainer
{
    public Element? Kind { get; set; }

    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
        => Kind?.Miss(k, breite) ?? (0, 0);

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
        => Kind?.Zeichne(k, x, y, breite, hoehe);

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite)
        => Kind?.Teile(k, x, breite) ?? [];
}

internal sealed class Polster(double links, double oben, double rechts, double unten) : Behaelter
{
    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
    {
        var (b, h) = base.Miss(k, Math.Max(0, breite - links - rechts));
        return (b + links + rechts, h + oben + unten);
    }

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
        => base.Zeichne(k, x + links, y + oben, breite - links - rechts, hoehe - oben - unten);

    /// <summary>The top padding also opens every further page the child runs onto.</summary>
    public override IEnumerable<Block> Teile(Kontext k, double x, double breite)
    {
        var abstand = new Block(oben, (_, _) => { });
        if (oben > 0) yield return abstand;
        foreach (Block b in base.Teile(k, x + links, Math.Max(0, breite - links - rechts)))
            yield return oben > 0 ? b with { Kopf = [abstand, .. b.Kopf ?? []] } : b;
        if (unten > 0) yield return new Block(unten, (_, _) => { });
    }
}

/// <summary>Lines drawn on the edges of the child's box; they take no space.</summary>
internal sealed class Rahmen : Behaelter
{
    public double Oben { get; set; }
    public double Unten { get; set; }
    public Color Farbe { get; set; } = "#000000";

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        base.Zeichne(k, x, y, breite, hoehe);
        if (Oben > 0) k.G.DrawLine(new XPen(Farbe.AlsXColor(), Oben), x, y + Oben / 2, x + breite, y + Oben / 2);
        if (Unten > 0) k.G.DrawLine(new XPen(Farbe.AlsXColor(), Unten), x, y + hoehe - Unten / 2, x + breite, y + hoehe - Unten / 2);
    }

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite) => EinBlock(k, x, breite);
}

/// <summary>Places the child at its natural size: horizontally 0 centre, 1 right; vertically 0 middle.</summary>
internal sealed class Ausrichtung(int? waagerecht, int? senkrecht) : Behaelter
{
    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        var (b, h) = base.Miss(k, breite);
        double bb = waagerecht is null ? breite : b, hh = senkrecht is null ? hoehe : h;
        base.Zeichne(k, x + Versatz(waagerecht, breite, b), y + Versatz(senkrecht, hoehe, h), bb, hh);
    }

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite)
    {
        if (senkrecht is not null) return EinBlock(k, x, breite);
        double b = waagerecht is null ? breite : base.Miss(k, breite).Breite;
        return base.Teile(k, x + Versatz(waagerecht, breite, b), b);
    }

    private static double Versatz(int? art, double platz, double groesse)
        => art is null ? 0 : (platz - groesse) * (art.Value + 1) / 2;
}

internal sealed class Breite(double wert) : Behaelter
{
    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
        => (Math.Min(wert, breite), base.Miss(k, Math.Min(wert, breite)).Hoehe);

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
        => base.Zeichne(k, x, y, Math.Min(wert, breite), hoehe);

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite)
        => base.Teile(k, x, Math.Min(wert, breite));
}

/// <summary>Turns the child about the centre of its box; positive angles turn clockwise.</summary>
internal sealed class Drehung(double winkel) : Behaelter
{
    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        XGraphicsState zustand = k.G.Save();
        k.G.RotateAtTransform(winkel, new XPoint(x + breite / 2, y + hoehe / 2));
        base.Zeichne(k, x, y, breite, hoehe);
        k.G.Restore(zustand);
    }

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite) => EinBlock(k, x, breite);
}

internal sealed class Spalte : Element
{
    public List<Behaelter> Eintraege { get; } = new();

    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
    {
        var massen = Eintraege.Select(e => e.Miss(k, breite)).ToList();
        return (massen.Select(m => m.Breite).DefaultIfEmpty().Max(), massen.Sum(m => m.Hoehe));
    }

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        foreach (Behaelter e in Eintraege)
        {
            double h = e.Miss(k, breite).Hoehe;
            e.Zeichne(k, x, y, breite, h);
            y += h;
        }
    }

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite)
        => Eintraege.SelectMany(e => e.Teile(k, x, breite));
}

/// <summary>Items side by side: fixed widths first, the rest shared by weight.</summary>
internal sealed class Reihe : Element
{
    public List<(Behaelter Inhalt, double Wert, bool Fest)> Eintraege { get; } = new();

    private double[] Breiten(double breite) => Aufteilung(Eintraege.Select(e => (e.Wert, e.Fest)).ToList(), breite);

    internal static double[] Aufteilung(List<(double Wert, bool Fest)> teile, double breite)
    {
        double rest = Math.Max(0, breite - teile.Where(t => t.Fest).Sum(t => t.Wert));
        double gewicht = teile.Where(t => !t.Fest).Sum(t => t.Wert);
        return teile.Select(t => t.Fest ? t.Wert : gewicht > 0 ? rest * t.Wert / gewicht : 0).ToArray();
    }

    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
    {
        double[] b = Breiten(breite);
        return (breite, Eintraege.Select((e, i) => e.Inhalt.Miss(k, b[i]).Hoehe).DefaultIfEmpty().Max());
    }

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        double[] b = Breiten(breite);
        for (int i = 0; i < Eintraege.Count; x += b[i], i++)
            Eintraege[i].Inhalt.Zeichne(k, x, y, b[i], hoehe);
    }
}

/// <summary>Cells fill the columns left to right; each table row is one block, header rows repeat.</summary>
internal sealed class Tabelle : Element
{
    public List<(double Wert, bool Fest)> Spalten { get; } = new();
    public List<Behaelter> Kopfzellen { get; } = new();
    public List<Behaelter> Zellen { get; } = new();

    private IEnumerable<Behaelter[]> Zeilen(List<Behaelter> zellen) => zellen.Chunk(Math.Max(1, Spalten.Count));

    private static double Hoehe(Kontext k, Behaelter[] zeile, double[] b)
        => zeile.Select((z, i) => z.Miss(k, b[i]).Hoehe).DefaultIfEmpty().Max();

    private static void ZeichneZeile(Kontext k, Behaelter[] zeile, double[] b, double x, double y, double h)
    {
        for (int i = 0; i < zeile.Length; x += b[i], i++)
            zeile[i].Zeichne(k, x, y, b[i], h);
    }

    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
    {
        double[] b = Reihe.Aufteilung(Spalten, breite);
        return (breite, Zeilen(Kopfzellen).Concat(Zeilen(Zellen)).Sum(z => Hoehe(k, z, b)));
    }

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        foreach (Block b in Teile(k, x, breite))
        {
            b.Zeichne(k, y);
            y += b.Hoehe;
        }
    }

    public override IEnumerable<Block> Teile(Kontext k, double x, double breite)
    {
        double[] b = Reihe.Aufteilung(Spalten, breite);
        Block Zeile(Behaelter[] z, IReadOnlyList<Block>? kopf)
        {
            double h = Hoehe(k, z, b);
            return new Block(h, (kk, y) => ZeichneZeile(kk, z, b, x, y, h), kopf);
        }
        List<Block> kopf = Zeilen(Kopfzellen).Select(z => Zeile(z, null)).ToList();
        return kopf.Concat(Zeilen(Zellen).Select(z => Zeile(z, kopf)));
    }
}

/// <summary>Spans of styled text, wrapped at spaces to the width given.</summary>
internal sealed class Textblock : Element
{
    private sealed record Stueck(string Text, XFont Schrift, XColor Farbe, double Breite);

    private sealed record Textzeile(List<Stueck> Stuecke, double Breite, double Hoehe, double Oberlaenge);

    public List<TextSpanDescriptor> Spannen { get; } = new();
    public TextStyle Vorgabe { get; set; } = new();

    private List<Textzeile> Umbrich(Kontext k, double breite)
    {
        var zeilen = new List<Textzeile>();
        var zeile = new List<Stueck>();
        double b = 0;
        XFont schrift = k.Schrift(Vorgabe.Ueber(k.Stil));

        void Schliesse()
        {
            while (zeile.Count > 0 && string.IsNullOrWhiteSpace(zeile[^1].Text)) zeile.RemoveAt(zeile.Count - 1);
            var schriften = zeile.Count > 0 ? zeile.Select(s => s.Schrift).ToList() : [schrift];
            zeilen.Add(new Textzeile(zeile, zeile.Sum(s => s.Breite), schriften.Max(s => s.GetHeight()),
                schriften.Max(s => s.Size * s.Metrics.Ascent / s.Metrics.UnitsPerEm)));
            zeile = new List<Stueck>();
            b = 0;
        }

        foreach (TextSpanDescriptor spanne in Spannen)
        {
            TextStyle stil = spanne.Stil.Ueber(Vorgabe).Ueber(k.Stil);
            schrift = k.Schrift(stil);
            XColor farbe = (stil.Farbe ?? "#000000").AlsXColor();
            foreach (Match m in Regex.Matches(spanne.Inhalt(k), @"\n|[^\S\n]+|\S+"))
            {
                if (m.Value == "\n")
                {
                    Schliesse();
                    continue;
                }
                bool leer = string.IsNullOrWhiteSpace(m.Value);
                double w = k.G.MeasureString(m.Value, schrift).Width;
                if (!leer && b + w > breite && zeile.Any(s => !string.IsNullOrWhiteSpace(s.Text)))
                {
                    Schliesse();
                }
                if (leer && zeile.Count == 0 && zeilen.Count > 0)
                {
                    continue;
                }
                zeile.Add(new Stueck(m.Value, schrift, farbe, w));
                b += w;
            }
        }
        Schliesse();
        return zeilen;
    }

    public override (double Breite, double Hoehe) Miss(Kontext k, double breite)
    {
        var zeilen = Umbrich(k, breite);
        return (Math.Min(breite, zeilen.Max(z => z.Breite)), zeilen.Sum(z => z.Hoehe));
    }

    public override void Zeichne(Kontext k, double x, double y, double breite, double hoehe)
    {
        foreach (Textzeile zeile in Umbrich(k, breite))
        {
            double links = x;
            foreach (Stueck s in zeile.Stuecke)
            {
                k.G.DrawString(s.Text, s.Schrift, new XSolidBrush(s.Farbe), links, y + zeile.Oberlaenge, XStringFormats.BaseLineLeft);
                links += s.Breite;
            }
            y += zeile.Hoehe;
        }
    }
}
