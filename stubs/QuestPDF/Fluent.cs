// Stand-in for QuestPDF's fluent API (QuestPDF.Fluent): the descriptors and container extensions
// IxraRix.EdiKonverter.Pdf calls, each building an element of QuestPDF.Layout.
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using QuestPDF.Layout;

namespace QuestPDF.Fluent;

public sealed class PageDescriptor
{
    internal PageSize Groesse { get; private set; } = PageSizes.A4;
    internal double Waagerecht { get; private set; }
    internal double Senkrecht { get; private set; }
    internal TextStyle Stil { get; private set; } = new();
    internal Behaelter Kopf { get; } = new();
    internal Behaelter Inhalt { get; } = new();
    internal Behaelter Fuss { get; } = new();
    internal Behaelter Hintergrund { get; } = new();

    public void Size(PageSize groesse) => Groesse = groesse;
    public void MarginHorizontal(float wert, Unit einheit = Unit.Point) => Waagerecht = Masse.Punkte(wert, einheit);
    public void MarginVertical(float wert, Unit einheit = Unit.Point) => Senkrecht = Masse.Punkte(wert, einheit);
    public void DefaultTextStyle(Func<TextStyle, TextStyle> stil) => Stil = stil(new TextStyle());
    public IContainer Header() => Kopf;
    public IContainer Content() => Inhalt;
    public IContainer Footer() => Fuss;
    public IContainer Background() => Hintergrund;
}

public sealed class ColumnDescriptor
{
    internal Spalte Spalte { get; } = new();

    public IContainer Item()
    {
        var eintrag = new Behaelter();
        Spalte.Eintraege.Add(eintrag);
        return eintrag;
    }
}

public sealed class RowDescriptor
{
    internal Reihe Reihe { get; } = new();

    public IContainer RelativeItem(float anteil = 1) => Neu(anteil, false);
    public IContainer ConstantItem(float breite, Unit einheit = Unit.Point) => Neu(Masse.Punkte(breite, einheit), true);

    private Behaelter Neu(double wert, bool fest)
    {
        var eintrag = new Behaelter();
        Reihe.Eintraege.Add((eintrag, wert, fest));
        return eintrag;
    }
}

public sealed class TableColumnsDefinitionDescriptor
{
    internal List<(double Wert, bool Fest)> Spalten { get; } = new();

    public void ConstantColumn(float breite, Unit einheit = Unit.Point) => Spalten.Add((Masse.Punkte(breite, einheit), true));
    public void RelativeColumn(float anteil = 1) => Spalten.Add((anteil, false));
}

public sealed class TableCellDescriptor
{
    internal List<Behaelter> Zellen { get; } = new();

    public IContainer Cell()
    {
        var zelle = new Behaelter();
        Zellen.Add(zelle);
        return zelle;
    }
}

public sealed class TableDescriptor
{
    internal Tabelle Tabelle { get; } = new();

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
    {
        var spalten = new TableColumnsDefinitionDescriptor();
        handler(spalten);
        Tabelle.Spalten.AddRange(spalten.Spalten);
    }

    public void Header(Action<TableCellDescriptor> handler)
    {
        var kopf = new TableCellDescriptor();
        handler(kopf);
        Tabelle.Kopfzellen.AddRange(kopf.Zellen);
    }

    public IContainer Cell()
    {
        var zelle = new Behaelter();
        Tabelle.Zellen.Add(zelle);
        return zelle;
    }
}

public class TextSpanDescriptor
{
    internal TextStyle Stil { get; private set; } = new();
    internal Func<Kontext, string> Inhalt { get; }

    internal TextSpanDescriptor(Func<Kontext, string> inhalt) => Inhalt = inhalt;

    public TextSpanDescriptor Bold() => Mit(Stil.Bold());
    public TextSpanDescriptor FontSize(float groesse) => Mit(Stil.FontSize(groesse));
    public TextSpanDescriptor FontColor(Color farbe) => Mit(Stil.FontColor(farbe));

    private TextSpanDescriptor Mit(TextStyle stil)
    {
        Stil = stil;
        return this;
    }
}

/// <summary>A text of one span, as <c>Text(string)</c> returns it.</summary>
public sealed class TextBlockDescriptor : TextSpanDescriptor
{
    internal TextBlockDescriptor(string text) : base(_ => text) { }
}

public sealed class TextDescriptor
{
    internal Textblock Block { get; } = new();

    public void DefaultTextStyle(Func<TextStyle, TextStyle> stil) => Block.Vorgabe = stil(new TextStyle());
    public TextSpanDescriptor Span(string? text) => Neu(new TextSpanDescriptor(_ => text ?? ""));
    public TextSpanDescriptor CurrentPageNumber() => Neu(new TextSpanDescriptor(k => k.Seite.ToString()));
    public TextSpanDescriptor TotalPages() => Neu(new TextSpanDescriptor(k => k.Seiten.ToString()));

    private TextSpanDescriptor Neu(TextSpanDescriptor spanne)
    {
        Block.Spannen.Add(spanne);
        return spanne;
    }
}

public static class ContainerExtensions
{
    private static T Setze<T>(IContainer container, T element) where T : Element
    {
        ((Behaelter)container).Kind = element;
        return element;
    }

    public static IContainer PaddingTop(this IContainer c, float wert, Unit einheit = Unit.Point) => Setze(c, new Polster(0, Masse.Punkte(wert, einheit), 0, 0));
    public static IContainer PaddingBottom(this IContainer c, float wert, Unit einheit = Unit.Point) => Setze(c, new Polster(0, 0, 0, Masse.Punkte(wert, einheit)));
    public static IContainer PaddingRight(this IContainer c, float wert, Unit einheit = Unit.Point) => Setze(c, new Polster(0, 0, Masse.Punkte(wert, einheit), 0));

    public static IContainer PaddingVertical(this IContainer c, float wert, Unit einheit = Unit.Point)
        => Setze(c, new Polster(0, Masse.Punkte(wert, einheit), 0, Masse.Punkte(wert, einheit)));

    public static IContainer BorderTop(this IContainer c, float wert, Unit einheit = Unit.Point) => Setze(c, new Rahmen { Oben = Masse.Punkte(wert, einheit) });
    public static IContainer BorderBottom(this IContainer c, float wert, Unit einheit = Unit.Point) => Setze(c, new Rahmen { Unten = Masse.Punkte(wert, einheit) });

    /// <summary>Colours the border this container is; elsewhere it adds a border without lines.</summary>
    public static IContainer BorderColor(this IContainer c, Color farbe)
    {
        Rahmen rahmen = c as Rahmen ?? Setze(c, new Rahmen());
        rahmen.Farbe = farbe;
        return rahmen;
    }

    public static IContainer AlignCenter(this IContainer c) => Setze(c, new Ausrichtung(0, null));
    public static IContainer AlignRight(this IContainer c) => Setze(c, new Ausrichtung(1, null));
    public static IContainer AlignMiddle(this IContainer c) => Setze(c, new Ausrichtung(null, 0));
    public static IContainer Width(this IContainer c, float wert, Unit einheit = Unit.Point) => Setze(c, new Breite(Masse.Punkte(wert, einheit)));
    public static IContainer Rotate(this IContainer c, float winkel) => Setze(c, new Drehung(winkel));

    public static void Element(this IContainer c, Action<IContainer> handler) => handler(Setze(c, new Behaelter()));

    public static void Column(this IContainer c, Action<ColumnDescriptor> handler)
    {
        var spalte = new ColumnDescriptor();
        handler(spalte);
        Setze(c, spalte.Spalte);
    }

    public static void Row(this IContainer c, Action<RowDescriptor> handler)
    {
        var reihe = new RowDescriptor();
        handler(reihe);
        Setze(c, reihe.Reihe);
    }

    public static void Table(this IContainer c, Action<TableDescriptor> handler)
    {
        var tabelle = new TableDescriptor();
        handler(tabelle);
        Setze(c, tabelle.Tabelle);
    }

    public static TextBlockDescriptor Text(this IContainer c, string? text)
    {
        var spanne = new TextBlockDescriptor(text ?? "");
        Setze(c, new Textblock()).Spannen.Add(spanne);
        return spanne;
    }

    public static void Text(this IContainer c, Action<TextDescriptor> handler)
    {
        var text = new TextDescriptor();
        handler(text);
        Setze(c, text.Block);
    }
}
