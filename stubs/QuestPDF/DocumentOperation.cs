// Stand-in for QuestPDF's DocumentOperation (QuestPDF.Fluent): loads a PDF file, embeds a file as
// associated file (PDF/A-3), extends the XMP metadata and saves, all through PDFsharp.
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace QuestPDF.Fluent;

public sealed class DocumentOperation
{
    /// <summary>
    /// Only Alternative is defined in this stub. QuestPDF's attachment relationship enum has
    /// further values, such as Data and Source.
    /// </summary>
    public enum DocumentAttachmentRelationship { Alternative }

    public sealed class DocumentAttachment
    {
        /// <summary>Key in the document's name tree of embedded files; the file name when null.</summary>
        public string? Key { get; set; }
        public string FilePath { get; set; } = "";
        /// <summary>File name shown to the reader; the name of <see cref="FilePath"/> when null.</summary>
        public string? AttachmentName { get; set; }
        public string? MimeType { get; set; }
        public string? Description { get; set; }
        public DocumentAttachmentRelationship? Relationship { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    private readonly PdfDocument pdf;
    private readonly string? geaendert;
    private string xmp;

    private DocumentOperation(PdfDocument pdf, string? geaendert, string xmp)
    {
        this.pdf = pdf;
        this.geaendert = geaendert;
        this.xmp = xmp;
    }

    public static DocumentOperation LoadFile(string filePath)
    {
        Pdfdatei.Schriften();
        // PDFsharp stamps the modification date on opening for change; the file's own date is kept
        // so that it still matches the XMP metadata.
        string geaendert = PdfReader.Open(filePath, PdfDocumentOpenMode.Import).Info.Elements.GetString("/ModDate");
        PdfDocument pdf = PdfReader.Open(filePath, PdfDocumentOpenMode.Modify);
        PdfDictionary? metadaten = pdf.Internals.Catalog.Elements.GetDictionary("/Metadata");
        return new DocumentOperation(pdf, geaendert.Length > 0 ? geaendert : null,
            metadaten?.Stream is { } strom ? Encoding.UTF8.GetString(strom.UnfilteredValue) : Pdfdatei.Huelle(""));
    }

    public DocumentOperation AddAttachment(DocumentAttachment attachment)
    {
        byte[] inhalt = File.ReadAllBytes(attachment.FilePath);
        string name = attachment.AttachmentName ?? Path.GetFileName(attachment.FilePath);

        var angaben = new PdfDictionary(pdf);
        angaben.Elements.SetInteger("/Size", inhalt.Length);
        if (attachment.CreationDate is { } erstellt) angaben.Elements.SetString("/CreationDate", Pdfdatei.Datum(erstellt));
        if (attachment.ModificationDate is { } geaendert) angaben.Elements.SetString("/ModDate", Pdfdatei.Datum(geaendert));
        var datei = new PdfDictionary(pdf);
        datei.CreateStream(inhalt);
        datei.Elements.SetName("/Type", "/EmbeddedFile");
        if (attachment.MimeType != null) datei.Elements.SetName("/Subtype", "/" + attachment.MimeType);
        datei.Elements["/Params"] = angaben;
        pdf.Internals.AddObject(datei);

        var verweis = new PdfDictionary(pdf);
        verweis.Elements.SetReference("/F", datei);
        verweis.Elements.SetReference("/UF", datei);
        var spezifikation = new PdfDictionary(pdf);
        spezifikation.Elements.SetName("/Type", "/Filespec");
        spezifikation.Elements.SetString("/F", name);
        spezifikation.Elements.SetString("/UF", name);
        if (attachment.Description != null) spezifikation.Elements.SetString("/Desc", attachment.Description);
        if (attachment.Relationship is { } beziehung) spezifikation.Elements.SetName("/AFRelationship", "/" + beziehung);
        spezifikation.Elements["/EF"] = verweis;
        pdf.Internals.AddObject(spezifikation);

        // Names tree /EmbeddedFiles (a single sorted leaf) and the catalog's associated files /AF.
        PdfDictionary katalog = pdf.Internals.Catalog;
        PdfDictionary namen = katalog.Elements.GetDictionary("/Names") ?? Neu(katalog, "/Names", new PdfDictionary(pdf));
        PdfDictionary dateien = namen.Elements.GetDictionary("/EmbeddedFiles") ?? Neu(namen, "/EmbeddedFiles", new PdfDictionary(pdf));
        PdfArray liste = dateien.Elements.GetArray("/Names") ?? Neu(dateien, "/Names", new PdfArray(pdf));
        string schluessel = attachment.Key ?? name;
        int stelle = 0;
        while (stelle < liste.Elements.Count && string.CompareOrdinal(liste.Elements.GetString(stelle), schluessel) < 0) stelle += 2;
        liste.Elements.Insert(stelle, new PdfString(schluessel));
        liste.Elements.Insert(stelle + 1, spezifikation.Reference!);
        (katalog.Elements.GetArray("/AF") ?? Neu(katalog, "/AF", new PdfArray(pdf))).Elements.Add(spezifikation.Reference!);
        return this;
    }

    /// <summary>Adds XMP descriptions (rdf:Description elements) to the document's metadata.</summary>
    public DocumentOperation ExtendMetadata(string metadata)
    {
        xmp = xmp.Insert(xmp.LastIndexOf("</rdf:RDF>", StringComparison.Ordinal), metadata + "\n");
        return this;
    }

    public void Save(string filePath)
    {
        if (geaendert != null) pdf.Info.Elements.SetString("/ModDate", geaendert);
        File.WriteAllBytes(filePath, Pdfdatei.Speichere(pdf, _ => xmp));
    }

    private static T Neu<T>(PdfDictionary besitzer, string schluessel, T wert) where T : PdfItem
    {
        besitzer.Elements[schluessel] = wert;
        return wert;
    }
}
