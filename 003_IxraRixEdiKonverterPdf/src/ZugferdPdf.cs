/*
 * Turns invoice XML bytes into a PDF in one of two ways. In sample mode, the page is rendered
 * straight to bytes. Otherwise the page is rendered as PDF/A-3B into a private temp folder, and
 * the unchanged XML bytes are attached to it. XMP metadata is then added, carrying a conformance
 * level derived from the invoice profile, and the result is saved and read back. The temp folder
 * is unique per call and is removed afterwards.
 */
using System.Globalization;
using System.Xml;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace IxraRix.EdiKonverter.Pdf;

/// <summary>
/// Gestaltet XRechnung- oder ZUGFeRD-XML zu einem ZUGFeRD-PDF (PDF/A-3B) mit der
/// unveränderten XML als Anhang oder zu einer Muster-PDF.
/// </summary>
public static class ZugferdPdf
{
    /// <summary>
    /// The same name is used for the attachment and for fx:DocumentFileName in the metadata, so the
    /// two always match.
    /// </summary>
    public const string Anhangname = "factur-x.xml";

    /// <summary>
    /// Runs once before the first use of the class, so the QuestPDF settings are in place before
    /// any document is generated.
    /// </summary>
    static ZugferdPdf()
    {
        QuestPDF.Settings.License = LicenseType.Professional;
        // With this off, QuestPDF does not load fonts installed on the machine, so output does not
        // depend on the host.
        QuestPDF.Settings.UseSystemFonts = false;
    }

    public static byte[] Erzeuge(byte[] xml, DateTime? jetzt = null, bool muster = false)
    {
        // Reading happens outside the try block, so exceptions thrown here reach the caller
        // unwrapped.
        var daten = Rechnungsdaten.Lies(xml);
        // Passing jetzt fixes the timestamps in metadata and attachment dates, which gives
        // reproducible output.
        var zeit = jetzt ?? DateTime.Now;

        if (muster)
        {
            // The sample path writes no temp files and attaches no XML.
            return Seite(daten, zeit, muster: true).GeneratePdf();
        }

        // A new GUID in "N" format (32 hex digits, no dashes) gives each call its own folder, so
        // parallel calls never share files.
        var arbeitsordner = Path.Combine(
            Path.GetTempPath(),
            "IxraRixZugferd-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(arbeitsordner);

        try
        {
            var grunddatei = Path.Combine(arbeitsordner, "rechnung.pdf");
            var anhang = Path.Combine(arbeitsordner, Anhangname);
            var ausgabe = Path.Combine(arbeitsordner, "zugferd.pdf");
            // The caller's bytes are written as they are, so the attachment is exactly the input
            // rather than a re-serialised copy.
            File.WriteAllBytes(anhang, xml);

            Seite(daten, zeit, muster: false).GeneratePdf(grunddatei);
            // The page is first saved to disk because the attachment and metadata steps load the
            // rendered file and save to a separate output path.
            DocumentOperation.LoadFile(grunddatei)
                .AddAttachment(new DocumentOperation.DocumentAttachment
                {
                    Key = "factur-x",
                    FilePath = anhang,
                    AttachmentName = Anhangname,
                    MimeType = "text/xml",
                    Description = "Factur-X / ZUGFeRD",
                    Relationship = DocumentOperation.DocumentAttachmentRelationship.Alternative,
                    CreationDate = zeit,
                    ModificationDate = zeit,
                })
                .ExtendMetadata(Metadaten(Konformitaetsstufe(daten.Profil)))
                .Save(ausgabe);

            // The output is read before the finally block deletes the folder.
            return File.ReadAllBytes(ausgabe);
        }
        catch (Exception ex) when (ex is not InvalidOperationException)
        {
            // InvalidOperationException passes through as it is. Any other exception is wrapped,
            // with its message formatted into the Z_PdfFehler text, so callers only need to catch
            // one exception type.
            throw new InvalidOperationException(
                String.Format(Texte.Z_PdfFehler, ex.Message), ex);
        }
        finally
        {
            // An IOException during cleanup is ignored, so a leftover folder neither hides the
            // result nor replaces the original exception.
            try { Directory.Delete(arbeitsordner, recursive: true); }
            catch (IOException) { }
        }
    }

    private static Document Seite(Rechnungsdaten daten, DateTime zeit, bool muster) =>
        Document.Create(dokument => Rechnungsseite.Gestalte(dokument, daten, muster))
            .WithMetadata(new DocumentMetadata
            {
                Title = $"{Rechnungsseite.Titel(daten)} {daten.Nummer}",
                Author = daten.Verkaeufer.Name,
                Subject = $"{Rechnungsseite.Titel(daten)} {daten.Nummer}",
                Creator = "IxraRix.EDI.Konverter",
                Language = Sprache(),
                CreationDate = zeit,
                ModifiedDate = zeit,
            })
            .WithSettings(new DocumentSettings
            {
                PDFA_Conformance = PDFA_Conformance.PDFA_3B,
            });

    /// <summary>
    /// The order of checks matters. "basicwl" must be tested before "basic", because every profile
    /// containing "basicwl" also contains "basic". For example, "urn:…:basicwl" yields "BASIC WL"
    /// and not "BASIC". A profile matching none of the checks yields "EN 16931".
    /// </summary>
    internal static string Konformitaetsstufe(string profil)
    {
        if (profil.Contains("xrechnung", StringComparison.OrdinalIgnoreCase))
            return "XRECHNUNG";
        if (profil.Contains("extended", StringComparison.OrdinalIgnoreCase))
            return "EXTENDED";
        if (profil.Contains("basicwl", StringComparison.OrdinalIgnoreCase))
            return "BASIC WL";
        if (profil.Contains("basic", StringComparison.OrdinalIgnoreCase))
            return "BASIC";
        if (profil.Contains("minimum", StringComparison.OrdinalIgnoreCase))
            return "MINIMUM";
        return "EN 16931";
    }

    private static string Sprache()
    {
        var kultur = CultureInfo.CurrentUICulture;
        // An empty name means the invariant culture, which has no language tag, so "de-DE" is used
        // instead.
        if (kultur.Name.Length == 0)
            return "de-DE";
        // A neutral culture is widened to a specific one, so the metadata always carries a
        // region-qualified tag. For example, "de" becomes "de-DE".
        return kultur.IsNeutralCulture
            ? CultureInfo.CreateSpecificCulture(kultur.Name).Name
            : kultur.Name;
    }

    /// <summary>
    /// The $$ raw string keeps single braces literal and interpolates only {{…}}. The first block
    /// sets the Factur-X values. The second declares those four fx properties as a PDF/A extension
    /// schema.
    /// </summary>
    private static string Metadaten(string stufe) =>
        $$"""
        <rdf:Description xmlns:fx="urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#" rdf:about="">
          <fx:ConformanceLevel>{{stufe}}</fx:ConformanceLevel>
          <fx:DocumentType>INVOICE</fx:DocumentType>
          <fx:DocumentFileName>{{Anhangname}}</fx:DocumentFileName>
          <fx:Version>1.0</fx:Version>
        </rdf:Description>
        <rdf:Description xmlns:pdfaExtension="http://www.aiim.org/pdfa/ns/extension/"
                         xmlns:pdfaProperty="http://www.aiim.org/pdfa/ns/property#"
                         xmlns:pdfaSchema="http://www.aiim.org/pdfa/ns/schema#"
                         rdf:about="">
          <pdfaExtension:schemas>
            <rdf:Bag>
              <rdf:li rdf:parseType="Resource">
                <pdfaSchema:schema>Factur-X PDFA Extension Schema</pdfaSchema:schema>
                <pdfaSchema:namespaceURI>urn:factur-x:pdfa:CrossIndustryDocument:invoice:1p0#</pdfaSchema:namespaceURI>
                <pdfaSchema:prefix>fx</pdfaSchema:prefix>
                <pdfaSchema:property>
                  <rdf:Seq>
                    <rdf:li rdf:parseType="Resource">
                      <pdfaProperty:name>DocumentFileName</pdfaProperty:name>
                      <pdfaProperty:valueType>Text</pdfaProperty:valueType>
                      <pdfaProperty:category>external</pdfaProperty:category>
                      <pdfaProperty:description>name of the embedded XML invoice file</pdfaProperty:description>
                    </rdf:li>
                    <rdf:li rdf:parseType="Resource">
                      <pdfaProperty:name>DocumentType</pdfaProperty:name>
                      <pdfaProperty:valueType>Text</pdfaProperty:valueType>
                      <pdfaProperty:category>external</pdfaProperty:category>
                      <pdfaProperty:description>INVOICE</pdfaProperty:description>
                    </rdf:li>
                    <rdf:li rdf:parseType="Resource">
                      <pdfaProperty:name>Version</pdfaProperty:name>
                      <pdfaProperty:valueType>Text</pdfaProperty:valueType>
                      <pdfaProperty:category>external</pdfaProperty:category>
                      <pdfaProperty:description>The actual version of the Factur-X XML schema</pdfaProperty:description>
                    </rdf:li>
                    <rdf:li rdf:parseType="Resource">
                      <pdfaProperty:name>ConformanceLevel</pdfaProperty:name>
                      <pdfaProperty:valueType>Text</pdfaProperty:valueType>
                      <pdfaProperty:category>external</pdfaProperty:category>
                      <pdfaProperty:description>The conformance level of the embedded Factur-X data</pdfaProperty:description>
                    </rdf:li>
                  </rdf:Seq>
                </pdfaSchema:property>
              </rdf:li>
            </rdf:Bag>
          </pdfaExtension:schemas>
        </rdf:Description>
        """;
}
