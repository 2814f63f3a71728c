// Stand-in for QuestPDF's settings and value types (QuestPDF, QuestPDF.Infrastructure,
// QuestPDF.Helpers): only what IxraRix.EdiKonverter.Pdf uses.
using System.Globalization;
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    /// <summary>Global switches.</summary>
    public static class Settings
    {
        /// <summary>Licence tier the caller declares; the stand-in only keeps it.</summary>
        public static LicenseType? License { get; set; }

        /// <summary>
        /// True: a font family is first looked for among the machine's fonts (file
        /// "&lt;Family&gt;-Regular.ttf" / "-Bold.ttf"). False: always the bundled fallback (DejaVu Sans).
        /// </summary>
        public static bool UseSystemFonts { get; set; } = true;
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType { Professional }

    public enum PDFA_Conformance { PDFA_3B }

    public enum Unit { Point, Millimetre }

    /// <summary>Colour given as "#RRGGBB".</summary>
    public readonly record struct Color(string Hex)
    {
        public static implicit operator Color(string hex) => new(hex);

        internal PdfSharp.Drawing.XColor AlsXColor()
        {
            int wert = int.Parse(Hex.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return PdfSharp.Drawing.XColor.FromArgb((wert >> 16) & 0xFF, (wert >> 8) & 0xFF, wert & 0xFF);
        }
    }

    public sealed class DocumentMetadata
    {
        public string? Title { get; set; }
        public string? Author { get; set; }
        public string? Subject { get; set; }
        public string? Creator { get; set; }
        public string? Language { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset ModifiedDate { get; set; } = DateTimeOffset.Now;
    }

    public sealed class DocumentSettings
    {
        /// <summary>Null: a plain PDF; otherwise the PDF/A level written into the XMP metadata.</summary>
        public PDFA_Conformance? PDFA_Conformance { get; set; }
    }

    /// <summary>Text style; unset values come from the enclosing default style.</summary>
    public sealed record TextStyle
    {
        internal string? Familie { get; init; }
        internal float? Groesse { get; init; }
        internal Color? Farbe { get; init; }
        internal bool? Fett { get; init; }

        public TextStyle FontFamily(params string[] familien) => this with { Familie = familien.FirstOrDefault() };
        public TextStyle FontSize(float groesse) => this with { Groesse = groesse };
        public TextStyle FontColor(Color farbe) => this with { Farbe = farbe };
        internal TextStyle Bold() => this with { Fett = true };

        /// <summary>This style with the gaps filled from <paramref name="basis"/>.</summary>
        internal TextStyle Ueber(TextStyle basis) => new()
        {
            Familie = Familie ?? basis.Familie,
            Groesse = Groesse ?? basis.Groesse,
            Farbe = Farbe ?? basis.Farbe,
            Fett = Fett ?? basis.Fett,
        };
    }

    public interface IContainer { }

    public interface IDocumentContainer
    {
        void Page(Action<Fluent.PageDescriptor> handler);
    }

    internal static class Masse
    {
        internal static double Punkte(float wert, Unit einheit)
            => einheit == Unit.Millimetre ? wert * 72 / 25.4 : wert;
    }
}

namespace QuestPDF.Helpers
{
    public sealed record PageSize(float Width, float Height);

    public static class PageSizes
    {
        public static PageSize A4 { get; } = new(595.28f, 841.89f);
    }

    public static class Colors
    {
        public sealed record Palette(Color Darken1, Color Lighten3);

        // Material design palette values.
        public static Palette Grey { get; } = new("#757575", "#EEEEEE");
        public static Palette Red { get; } = new("#E53935", "#EF9A9A");
    }
}
