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
    private readonly Spalte spalte;

    internal ColumnDescriptor(Spalte spalte) => this.spalte = spalte;

    public IContainer Item() => ContainerExtensions.Neu(spalte.Eintraege);
}

public sealed class RowDescriptor
{
    private readonly Reihe reihe;

    internal RowDescriptor(Reihe reihe) => this.reihe = reihe;

    public IContainer RelativeItem(float anteil = 1) => Neu(anteil, false);
    public IContainer ConstantItem(float breite, Unit einheit = Unit.Point) => Neu(Masse.Punkte(breite, einheit), true);

    private Behaelter Neu(double wert, bool fest)
    {
        var eintrag = new Behaelter();
        reihe.Eintraege.Add((eintrag, wert, fest));
        return eintrag;
    }
}

public sealed class TableColumnsDefinitionDescriptor
{
    private readonly List<(double Wert, bool Fest)> spalten;

    internal TableColumnsDefinitionDescriptor(List<(double Wert, bool Fest)> spalten) => this.spalten = spalten;

    public void ConstantColumn(float breite, Unit einheit = Unit.Point) => spalten.Add((Masse.Punkte(breite, einheit), true));
    public void RelativeColumn(float anteil = 1) => spalten.Add((anteil, false));
}

public sealed class TableCellDescriptor
{
    private readonly List<Behaelter> zellen;

    internal TableCellDescriptor(List<Behaelter> zellen) => this.zellen = zellen;

    public IContainer Cell() => ContainerExtensions.Neu(zellen);
}

public sealed class TableDescriptor
{
    private readonly Tabelle tabelle;

    internal TableDescriptor(Tabelle tabelle) => this.tabelle = tabelle;

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new(tabelle.Spalten));
    public void Header(Action<TableCellDescriptor> handler) => handler(new(tabelle.Kopfzellen));

    public IContainer Cell() => ContainerExtensions.Neu(tabelle.Zellen);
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
    private readonly Textblock block;

    internal TextDescriptor(Textblock block) => this.block = block;

    public void DefaultTextStyle(Func<TextStyle, TextStyle> stil) => block.Vorgabe = stil(new TextStyle());
    public TextSpanDescriptor Span(string? text) => Neu(new TextSpanDescriptor(_ => text ?? ""));
    public TextSpanDescriptor CurrentPageNumber() => Neu(new TextSpanDescriptor(k => k.Seite.ToString()));
    public TextSpanDescriptor TotalPages() => Neu(new TextSpanDescriptor(k => k.Seiten.ToString()));

    private TextSpanDescriptor Neu(TextSpanDescriptor spanne)
    {
        block.Spannen.Add(spanne);
        return spanne;
    }
}

public static class ContainerExtensions
{
    internal static Behaelter Neu(List<Behaelter> liste)
    {
        liste.Add(new Behaelter());
        return liste[^1];
    }

    /// <summary>
    /// A second call on the same container silently replaces its child in this stub. QuestPDF
    /// throws a DocumentComposeException when a single-child container is given another child.
    /// </summary>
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

    public static void Column(this IContainer c, Action<ColumnDescriptor> handler) => handler(new(Setze(c, new Spalte())));
    public static void Row(this IContainer c, Action<RowDescriptor> handler) => handler(new(Setze(c, new Reihe())));
    public static void Table(this IContainer c, Action<TableDescriptor> handler) => handler(new(Setze(c, new Tabelle())));
    public static void Text(this IContainer c, Action<TextDescriptor> handler) => handler(new(Setze(c, new Textblock())));

    public static TextBlockDescriptor Text(this IContainer c, string? text)
    {
        var spanne = new TextBlockDescriptor(text ?? "");
        Setze(c, new Textblock()).Spannen.Add(spanne);
        return spanne;
    }
}
