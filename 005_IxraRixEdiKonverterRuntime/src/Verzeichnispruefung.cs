using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact;
using IxraRix.EdiKonverter.Edifact.Directories;
using IxraRix.EdiKonverter.Edifact.Structure;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Die Prüfung der Quelle oder des Ziels am EDIFACT-Verzeichnis.
/// </summary>
public static class Verzeichnispruefung
{
    /// <summary>
    /// Die Fehler und Warnungen der Prüfung.
    /// </summary>
    public sealed record Ergebnis(IReadOnlyList<string> Fehler, IReadOnlyList<string> Warnungen)
    {
        /// <summary>
        /// Shared empty result for the cases that check nothing.
        /// </summary>
        public static readonly Ergebnis Ohne = new([], []);
    }

    /// <summary>
    /// Prüft die Eingabe oder die Ausgabe am EDIFACT-Verzeichnis.
    /// </summary>
    /// <param name="verzeichnis">Das Verzeichnis; leer, wenn es dem UNH entnommen wird.</param>
    public static Ergebnis Pruefe(KonverterDefinition definition, string verzeichnis, string eingabe, string ausgabe)
    {
        if (definition.Global.Validate is Verzeichnispruefungsart.Aus) return Ergebnis.Ohne;
        // Only one side is checked: the input when the source has a group delimiter, otherwise the
        // output.
        var quelleGerichtet = definition.Source.GroupDelimiter.Length > 0;
        var text = quelleGerichtet ? eingabe : ausgabe;
        var seite = quelleGerichtet ? Texte.V_Eingabe : Texte.V_Ausgabe;
        // Blank text yields no findings, even when the mode demands errors.
        if (text.Trim().Length == 0) return Ergebnis.Ohne;
        var fehler = new List<string>();
        var warnung = new List<string>();
        try
        {
            var dokument = new EdifactReader().Read(text);
            // A directory passed in wins, then the one the first UNH names, then 01B.
            var vorgabe = verzeichnis.Length > 0 ? verzeichnis : AusDemUnh(dokument) ?? "01B";
            var edifactVerzeichnis = Verzeichnisse.Fuer(vorgabe);
            var nachrichten = new MessageStructureBuilder(edifactVerzeichnis).BuildAll(dokument);
            // A text without any message is itself reported.
            if (nachrichten.Count == 0) Melde(string.Format(Texte.V_KeinUnh, seite), definition.Global.Validate, fehler, warnung);
            foreach (var nachricht in nachrichten)
            {
                foreach (var befund in nachricht.Findings) Melde($"{seite}: {befund}", definition.Global.Validate, fehler, warnung);
                foreach (var befund in new MessageValidator(edifactVerzeichnis, Verzeichnisse.Dienst).Validate(nachricht))
                    Ordne(befund, seite, definition.Global.Validate, fehler, warnung);
            }
            // The envelope and its numbering are checked once per document, after all messages.
            foreach (var befund in new MessageValidator(edifactVerzeichnis, Verzeichnisse.Dienst).ValidateEnvelope(dokument))
                Ordne(befund, seite, definition.Global.Validate, fehler, warnung);
            foreach (var befund in EnvelopeNumbering.Check(dokument))
                Melde($"{seite}: {befund}", definition.Global.Validate, fehler, warnung);
        }
        catch (Exception fehler2) when (fehler2 is EdifactFormatException or InvalidOperationException or FormatException or ArgumentException)
        {
            // An unreadable text becomes a single report, and findings collected before the
            // exception are kept.
            Melde(string.Format(Texte.V_NichtLesbar, seite, fehler2.Message), definition.Global.Validate, fehler, warnung);
        }
        return new Ergebnis(fehler, warnung);
    }

    /// <summary>
    /// Eine Meldung nach der Art der Prüfung: als Fehler, wenn die Prüfung Fehler verlangt, sonst als Warnung.
    /// </summary>
    private static void Melde(string meldung, Verzeichnispruefungsart art, List<string> fehler, List<string> warnungen)
    {
        if (art is Verzeichnispruefungsart.Streng) fehler.Add(meldung); else warnungen.Add(meldung);
    }

    /// <summary>
    /// Ein Befund der Prüfung: als Fehler nur, wenn er selbst ein Fehler ist und die Prüfung Fehler verlangt.
    /// </summary>
    private static void Ordne(ValidationFinding befund, string seite, Verzeichnispruefungsart art, List<string> fehler, List<string> warnungen)
    {
        var meldung = $"{seite}: {befund.Message}";
        // Unlike Melde, a validator finding below Error stays a warning even in error mode.
        if (art is Verzeichnispruefungsart.Streng && befund.Severity is FindingSeverity.Error) fehler.Add(meldung); else warnungen.Add(meldung);
    }

    /// <summary>
    /// Das Verzeichnis, das der erste UNH nennt.
    /// </summary>
    private static string? AusDemUnh(EdifactDocument dokument)
    {
        var unh = dokument.Segments.FirstOrDefault(s => s.Tag == "UNH");
        if (unh is null || unh.Elements.Count < 2) return null;
        var folge = unh.Elements[1];
        // This is the third component of the second element, so UNH+1+ORDERS:D:01B:UN gives 01B.
        if (folge.Components.Count < 3 || folge.Components[2].Length == 0) return null;
        return folge.Components[2];
    }
}
