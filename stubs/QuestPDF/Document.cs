// Stand-in for QuestPDF's Document (QuestPDF.Fluent): lays out the pages the caller describes and
// writes them as PDF through PDFsharp, with XMP metadata and, for PDF/A-3B, the sRGB output intent.
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using QuestPDF.Infrastructure;
using QuestPDF.Layout;

namespace QuestPDF.Fluent;

public sealed class Document : IDocumentContainer
{
    private readonly List<PageDescriptor> seiten = new();
    private DocumentMetadata metadaten = new();
    private DocumentSettings einstellungen = new();

    private Document() { }

    public static Document Create(Action<IDocumentContainer> handler)
    {
        var dokument = new Document();
        handler(dokument);
        return dokument;
    }

    public void Page(Action<PageDescriptor> handler)
    {
        var seite = new PageDescriptor();
        handler(seite);
        seiten.Add(seite);
    }

    public Document WithMetadata(DocumentMetadata metadata)
    {
        metadaten = metadata;
        return this;
    }

    public Document WithSettings(DocumentSettings settings)
    {
        einstellungen = settings;
        return this;
    }

    public void GeneratePdf(string filePath) => File.WriteAllBytes(filePath, GeneratePdf());

    public byte[] GeneratePdf()
    {
        Pdfdatei.Schriften();
        var pdf = new PdfDocument();
        foreach (var (schluessel, wert) in new[]
        {
            ("/Title", metadaten.Title), ("/Author", metadaten.Author), ("/Subject", metadaten.Subject),
            ("/Creator", metadaten.Creator), ("/CreationDate", Pdfdatei.Datum(metadaten.CreationDate)),
            ("/ModDate", Pdfdatei.Datum(metadaten.ModifiedDate)),
        })
        {
            if (wert != null) pdf.Info.Elements.SetString(schluessel, wert);
        }
        if (metadaten.Language != null) pdf.Language = metadaten.Language;

        XGraphics mess = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point,
            XPageDirection.Downwards, pdf.RenderEvents);
        var plaene = seiten.Select(s => Plane(s, new Kontext(mess, s.Stil))).ToList();
        int gesamt = plaene.Sum(p => p.Seiten.Count), nummer = 0;
        foreach (var (s, k, kopf, fuss, seitenbloecke) in plaene)
        {
            double breite = s.Groesse.Width - 2 * s.Waagerecht;
            foreach (var bloecke in seitenbloecke)
            {
                PdfPage seite = pdf.AddPage();
                seite.Width = XUnit.FromPoint(s.Groesse.Width);
                seite.Height = XUnit.FromPoint(s.Groesse.Height);
                using XGraphics g = XGraphics.FromPdfPage(seite);
                k.G = g;
                k.Seite = ++nummer;
                k.Seiten = gesamt;
                s.Hintergrund.Zeichne(k, 0, 0, s.Groesse.Width, s.Groesse.Height);
                s.Kopf.Zeichne(k, s.Waagerecht, s.Senkrecht, breite, kopf);
                foreach (var (block, y) in bloecke) block.Zeichne(k, y);
                s.Fuss.Zeichne(k, s.Waagerecht, s.Groesse.Height - s.Senkrecht - fuss, breite, fuss);
            }
        }

        // Any non-null conformance gets the sRGB output intent, but the XMP carries pdfaid part
        // and conformance entries only for PDFA_3B. QuestPDF marks the file with whichever PDF/A
        // level was chosen.
        if (einstellungen.PDFA_Conformance != null) Pdfdatei.Ausgabeabsicht(pdf);
        return Pdfdatei.Speichere(pdf, produzent => Pdfdatei.Huelle(
            Pdfdatei.Beschreibung(metadaten, produzent, einstellungen.PDFA_Conformance)));
    }

    /// <summary>Stacks the content blocks page by page between header and footer.</summary>
    private static (PageDescriptor S, Kontext K, double Kopf, double Fuss, List<List<(Block, double)>> Seiten) Plane(PageDescriptor s, Kontext k)
    {
        double breite = s.Groesse.Width - 2 * s.Waagerecht;
        double kopf = s.Kopf.Miss(k, breite).Hoehe, fuss = s.Fuss.Miss(k, breite).Hoehe;
        double oben = s.Senkrecht + kopf, platz = s.Groesse.Height - 2 * s.Senkrecht - kopf - fuss, belegt = 0;
        var seiten = new List<List<(Block, double)>> { new() };
        foreach (Block block in s.Inhalt.Teile(k, s.Waagerecht, breite))
        {
            if (belegt > 0 && belegt + block.Hoehe > platz + 0.01)
            {
                seiten.Add(new());
                belegt = 0;
                foreach (Block wiederholt in block.Kopf ?? [])
                {
                    seiten[^1].Add((wiederholt, oben + belegt));
                    belegt += wiederholt.Hoehe;
                }
            }
            seiten[^1].Add((block, oben + belegt));
            belegt += block.Hoehe;
        }
        return (s, k, kopf, fuss, seiten);
    }
}

/// <summary>PDF file details shared by <see cref="Document"/> and <see cref="DocumentOperation"/>.</summary>
internal static class Pdfdatei
{
    private static readonly object Sperre = new();

    /// <summary>PDFsharp on Linux has no font source of its own; this resolver is installed once.</summary>
    internal static void Schriften()
    {
        lock (Sperre)
        {
            GlobalFontSettings.FontResolver ??= new Schriftwahl();
        }
    }

    private sealed class Schriftwahl : IFontResolver
    {
        private const string Fonts = "/usr/share/fonts", DejaVu = "/usr/share/fonts/truetype/dejavu";

        public FontResolverInfo ResolveTypeface(string familie, bool fett, bool kursiv)
        {
            string? datei = QuestPDF.Settings.UseSystemFonts && Directory.Exists(Fonts)
                ? Directory.EnumerateFiles(Fonts, familie.Replace(" ", "") + (fett ? "-Bold.ttf" : "-Regular.ttf"),
                    SearchOption.AllDirectories).FirstOrDefault()
                : null;
            return new FontResolverInfo(datei ?? Path.Combine(DejaVu, fett ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"));
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
    }

    internal static string Datum(DateTimeOffset zeit)
        => $"D:{zeit:yyyyMMddHHmmss}{(zeit.Offset < TimeSpan.Zero ? '-' : '+')}{zeit.Offset:hh}'{zeit.Offset:mm}'";

    internal static string Huelle(string beschreibungen) => $"""
        <?xpacket begin="{'\uFEFF'}" id="W5M0MpCehiHzreSzNTczkc9d"?>
        <x:xmpmeta xmlns:x="adobe:ns:meta/">
        <rdf:RDF xmlns:rdf="http://www.w3.org/1999/02/22-rdf-syntax-ns#">
        {beschreibungen}
        </rdf:RDF>
        </x:xmpmeta>
        <?xpacket end="w"?>
        """;

    /// <summary>The document information as XMP (it must match the Info dictionary), with the PDF/A id.</summary>
    internal static string Beschreibung(DocumentMetadata m, string produzent, PDFA_Conformance? stufe)
    {
        string Feld(string? wert, string name, string art = "")
            => wert == null ? "" : art.Length == 0 ? $"<{name}>{SecurityElement.Escape(wert)}</{name}>\n"
                : $"<{name}><rdf:{art}><rdf:li{(art == "Alt" ? " xml:lang=\"x-default\"" : "")}>{SecurityElement.Escape(wert)}</rdf:li></rdf:{art}></{name}>\n";
        return "<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\""
            + " xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\n"
            + Feld("application/pdf", "dc:format") + Feld(m.Title, "dc:title", "Alt") + Feld(m.Author, "dc:creator", "Seq")
            + Feld(m.Subject, "dc:description", "Alt") + Feld(m.Creator, "xmp:CreatorTool")
            + Feld(m.CreationDate.ToString("yyyy-MM-ddTHH:mm:sszzz"), "xmp:CreateDate")
            + Feld(m.ModifiedDate.ToString("yyyy-MM-ddTHH:mm:sszzz"), "xmp:ModifyDate") + Feld(produzent, "pdf:Producer")
            + (stufe == PDFA_Conformance.PDFA_3B ? Feld("3", "pdfaid:part") + Feld("B", "pdfaid:conformance") : "")
            + "</rdf:Description>";
    }

    /// <summary>PDF/A needs an output intent naming the colour space the page colours mean (sRGB).</summary>
    internal static void Ausgabeabsicht(PdfDocument pdf)
    {
        using Stream icc = typeof(PdfDocument).Assembly.GetManifestResourceStream("PdfSharp.Resources.sRGB2014.icc")!;
        var profil = new PdfDictionary(pdf);
        using (var puffer = new MemoryStream())
        {
            icc.CopyTo(puffer);
            profil.CreateStream(puffer.ToArray());
        }
        profil.Elements.SetInteger("/N", 3);
        pdf.Internals.AddObject(profil);
        var absicht = new PdfDictionary(pdf);
        absicht.Elements.SetName("/Type", "/OutputIntent");
        absicht.Elements.SetName("/S", "/GTS_PDFA1");
        absicht.Elements.SetString("/OutputConditionIdentifier", "sRGB IEC61966-2.1");
        absicht.Elements.SetString("/Info", "sRGB IEC61966-2.1");
        absicht.Elements.SetReference("/DestOutputProfile", profil);
        pdf.Internals.AddObject(absicht);
        var liste = new PdfArray(pdf);
        liste.Elements.Add(absicht.Reference!);
        pdf.Internals.Catalog.Elements["/OutputIntents"] = liste;
    }

    /// <summary>
    /// Saves through PDFsharp, which always writes XMP of its own, then replaces that metadata
    /// stream with <paramref name="xmp"/> in an incremental update appended to the file.
    /// </summary>
    internal static byte[] Speichere(PdfDocument pdf, Func<string, string> xmp)
    {
        var aus = new MemoryStream();
        pdf.Save(aus, false);
        aus.Seek(0, SeekOrigin.End);
        string datei = Encoding.Latin1.GetString(aus.GetBuffer(), 0, (int)aus.Length);
        Match trailer = Regex.Matches(datei, @"trailer\s*(<<.*?>>).*?startxref\s*(\d+)", RegexOptions.Singleline)[^1];
        int nummer = pdf.Internals.Catalog.Elements.GetReference("/Metadata")!.ObjectNumber;
        byte[] inhalt = Encoding.UTF8.GetBytes(xmp(pdf.Info.Producer));

        void Schreibe(string text) => aus.Write(Encoding.Latin1.GetBytes(text));
        // The file gains a second revision. The metadata object is rewritten under its old object
        // number, and the new xref section links back to the old one through /Prev. The first
        // revision still holds PDFsharp's own XMP, whereas QuestPDF writes its output in a single
        // revision.
        Schreibe("\n");
        long objekt = aus.Length;
        Schreibe($"{nummer} 0 obj\n<</Type/Metadata/Subtype/XML/Length {inhalt.Length}>>\nstream\n");
        aus.Write(inhalt);
        Schreibe("\nendstream\nendobj\n");
        long verweise = aus.Length;
        Schreibe($"xref\n{nummer} 1\n{objekt:D10} 00000 n \ntrailer\n{trailer.Groups[1].Value[..^2]}/Prev {trailer.Groups[2].Value}>>\n"
            + $"startxref\n{verweise}\n%%EOF\n");
        return aus.ToArray();
    }
}
