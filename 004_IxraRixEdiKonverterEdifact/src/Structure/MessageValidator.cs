/*
 * Checks message structures and envelope segments against EDIFACT directories and collects
 * findings, each with a severity and a location path. Validate walks the node tree of a message,
 * while ValidateEnvelope covers segments standing outside UNH–UNT. Both route each segment through
 * ValidateSegment, which picks the message directory or, for service segments, the optional
 * service directory. From there ValidateAgainst checks elements, ValidateComposite and
 * ValidateSimple narrow down to single values, and ValidateValue applies the representation check
 * and the code list. Unknown or ill-formed content gives Error findings, while code list misses
 * and unknown service segments give Hint findings.
 */
using System.Text.RegularExpressions;

using IxraRix.EdiKonverter.Edifact.Directories;

namespace IxraRix.EdiKonverter.Edifact.Structure;

/// <summary>
/// Stellt einen <see cref="MessageStructure"/> gegen das Vorschriftenverzeichnis seiner Version.
/// Liefert eine Liste von <see cref="ValidationFinding"/>.
/// </summary>
public class MessageValidator
{
    /// <summary>
    /// Directory for ordinary segments; its Release appears in findings about unknown segments.
    /// </summary>
    private readonly EdifactDirectory _directory;

    /// <summary>
    /// Das Verzeichnis der Dienstsegmente — steht hier nichts, werden sie nicht geprüft.
    /// </summary>
    private readonly EdifactDirectory? _service;

    public MessageValidator(EdifactDirectory directory, EdifactDirectory? serviceDirectory = null)
    {
        _directory = directory;
        _service = serviceDirectory;
    }

    /// <summary>
    /// The path starts as the message type, e.g. INVOIC, so segments are located as INVOIC/NAD or
    /// INVOIC/SG2#1/NAD.
    /// </summary>
    public List<ValidationFinding> Validate(MessageStructure structure)
    {
        var findings = new List<ValidationFinding>();
        Walk(structure.Children, structure.MessageType, findings);
        return findings;
    }

    /// <summary>
    /// Prüft die Umschlagsegmente, die außerhalb einer Nachricht stehen;
    /// <see cref="Validate"/> übergeht sie mit Absicht.
    /// Ohne Umschlagsverzeichnis ist die Prüfung stumm.
    /// </summary>
    public List<ValidationFinding> ValidateEnvelope(EdifactDocument document)
    {
        var findings = new List<ValidationFinding>();
        if (_service is null)
        {
            return findings;
        }

        // Counts per tag give each envelope segment its own path: the first UNB gets the envelope
        // prefix plus /UNB, and the second gets /UNB#2.
        var counts = new Dictionary<string, int>(StringComparer.Ordinal);
        var nachrichtOffen = false;

        foreach (var segment in document.Segments)
        {
            switch (segment.Tag)
            {
                // UNH and UNT themselves are skipped here as well; they lie inside the message
                // lists and are reached through Validate.
                case "UNH":
                    nachrichtOffen = true;     // Nachricht offen: übergehen, wie Validate es tut
                    continue;
                case "UNT":
                    nachrichtOffen = false;
                    continue;
            }

            if (nachrichtOffen)
            {
                continue;
            }

            var vorher = counts.TryGetValue(segment.Tag, out var n) ? n : 0;
            counts[segment.Tag] = ++vorher;
            var vorkommen = vorher == 1 ? Texte.Pfad_Umschlag + "/" + segment.Tag : $"{Texte.Pfad_Umschlag}/{segment.Tag}#{vorher}";
            // This Ort has no tag, so its text is just the path string built above.
            ValidateSegment(segment, new Ort(vorkommen), findings);
        }

        return findings;
    }

    private void Walk(IEnumerable<StructureNode> nodes, string path, List<ValidationFinding> findings)
    {
        foreach (var node in nodes)
        {
            switch (node)
            {
                case SegmentNode segment:
                    ValidateSegment(segment.Segment, new Ort(path, segment.Tag), findings);
                    break;

                case GroupNode group:
                    Walk(group.Children, $"{path}/{group.GroupId}#{group.Occurrence}", findings);
                    break;
            }
        }
    }

    /// <summary>
    /// The service-segment decision comes first, so such a segment never reaches the message
    /// directory lookup.
    /// </summary>
    private void ValidateSegment(EdifactSegment segment, Ort path, List<ValidationFinding> findings)
    {
        if (EdifactDirectory.IsServiceSegment(segment.Tag))
        {
            ValidateServiceSegment(segment, path, findings);
            return;
        }

        var definition = _directory.Segment(segment.Tag);
        if (definition is null)
        {
            // An unknown ordinary segment is an Error, whereas an unknown service segment is only
            // a Hint; in both cases its elements go unchecked.
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_SegmentUnbekannt, segment.Tag, _directory.Release)));
            return;
        }

        ValidateAgainst(_directory, definition, segment, path, findings);
    }

    /// <summary>
    /// Prüft ein Dienstsegment gegen das Verzeichnis der Dienstsegmente. Ohne dieses Verzeichnis
    /// bleibt es ungeprüft; fehlt das Segment darin, gibt es nur einen Hinweis.
    /// </summary>
    private void ValidateServiceSegment(EdifactSegment segment, Ort path, List<ValidationFinding> findings)
    {
        if (_service is null)
        {
            return;
        }

        var definition = _service.Segment(segment.Tag);
        if (definition is null)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Hint, path.ToString(),
                string.Format(Texte.Pruefung_DienstsegmentUnbekannt, segment.Tag, _service.Release)));
            return;
        }

        ValidateAgainst(_service, definition, segment, path, findings);
    }

    private void ValidateAgainst(
        EdifactDirectory directory,
        SegmentDefinition definition,
        EdifactSegment segment,
        Ort path,
        List<ValidationFinding> findings)
    {
        // Surplus elements are only counted: the loop below runs over the definition's entries, so
        // elements past them are never examined.
        if (segment.Elements.Count > definition.Entries.Count)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_ZuVieleElemente, segment.Elements.Count, definition.Entries.Count)));
        }

        // Entries are paired with elements by list index, not by SegmentEntry.Position, so the
        // definition must be in element order. Locations come out as, e.g., INVOIC/SG2#1/NAD[3].
        for (var i = 0; i < definition.Entries.Count; i++)
        {
            var entry = definition.Entries[i];
            var element = segment[i];
            var position = path.MitElement(i + 1);

            // An empty element ends the checks for that position: an optional one passes silently,
            // and a mandatory one gives one Error.
            if (element.IsEmpty)
            {
                if (entry.Mandatory)
                {
                    findings.Add(new ValidationFinding(FindingSeverity.Error, position.ToString(),
                        string.Format(Texte.Pruefung_PflichtelementFehlt, entry.ElementId)));
                }

                continue;
            }

            if (entry.IsComposite)
            {
                ValidateComposite(directory, element, entry.ElementId, position, findings);
            }
            else
            {
                ValidateSimple(directory, element, entry.ElementId, position, findings);
            }
        }
    }

    private void ValidateComposite(
        EdifactDirectory directory,
        EdifactElement element,
        string compositeId,
        Ort path,
        List<ValidationFinding> findings)
    {
        // An unknown composite stops every component check for this element.
        var composite = directory.Composite(compositeId);
        if (composite is null)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_KompositUnbekannt, compositeId)));
            return;
        }

        if (element.Components.Count > composite.Entries.Count)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_ZuVieleBestandteile, element.Components.Count, compositeId, composite.Entries.Count)));
        }

        // Nennt der Bestandteil 3055 einen fremden Herausgeber, wird nicht gegen die Codeliste geprüft.
        var fremderHerausgeber = FremderHerausgeber(composite, element);

        // Components are matched by index, just as elements are. MitBestandteil keeps the element
        // number, giving locations such as NAD[3].2.
        for (var i = 0; i < composite.Entries.Count; i++)
        {
            var entry = composite.Entries[i];
            var value = element[i];
            var position = path.MitBestandteil(i + 1);

            if (value.Length == 0)
            {
                if (entry.Mandatory)
                {
                    findings.Add(new ValidationFinding(FindingSeverity.Error, position.ToString(),
                        string.Format(Texte.Pruefung_PflichtbestandteilFehlt, entry.ElementId)));
                }

                continue;
            }

            // Each component passes its own Format, so its representation check always runs. The
            // foreign-agency flag only suppresses the code list lookup.
            ValidateValue(directory, value, entry.ElementId, entry.Format, position, findings, fremderHerausgeber);
        }
    }

    /// <summary>
    /// Only the first 3055 component in the definition decides. A value of 9 gives true, which
    /// skips code lists for every component of this element; a value of 6 or an empty value gives
    /// false. A composite without 3055 is never foreign.
    /// </summary>
    private static bool FremderHerausgeber(CompositeDefinition composite, EdifactElement element)
    {
        for (var i = 0; i < composite.Entries.Count; i++)
        {
            if (composite.Entries[i].ElementId != "3055")
            {
                continue;
            }

            var value = element[i];
            // Jeder angegebene Herausgeber außer Code 6 gilt als fremd.
            return value.Length > 0 && value != "6";
        }

        return false;
    }

    private void ValidateSimple(EdifactDirectory directory, EdifactElement element, string elementId, Ort path, List<ValidationFinding> findings)
    {
        // Extra components raise an Error, but only the first component is checked further.
        if (element.Components.Count > 1)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_EinfachMitBestandteilen, elementId, element.Components.Count)));
        }

        // The format comes from the element definition. Without a definition it is null, so only
        // the code list check runs.
        ValidateValue(directory, element[0], elementId, directory.Element(elementId)?.Format, path, findings, eigeneCodeliste: false);
    }

    private void ValidateValue(
        EdifactDirectory directory,
        string value,
        string elementId,
        EdifactFormat? format,
        Ort path,
        List<ValidationFinding> findings,
        bool eigeneCodeliste = false)
    {
        // The format check and the code list check are independent, so one value can yield both an
        // Error and a Hint.
        if (format is not null)
        {
            ValidateFormat(value, elementId, format, path, findings);
        }

        // Ist das Kennzeichen gesetzt, wird nicht gegen die Codeliste geprüft.
        var codeList = eigeneCodeliste ? null : directory.CodeList(elementId);
        // Allows also accepts a value whose part after its last colon is a listed code. A value
        // like 12E passes through EancomCode even when it is absent from the list, while 1234E
        // does not.
        if (codeList is not null && !codeList.Allows(value) && !EancomCode.IsMatch(value))
        {
            findings.Add(new ValidationFinding(FindingSeverity.Hint, path.ToString(),
                string.Format(Texte.Pruefung_NichtInCodeliste, value, elementId, codeList.Name)));
        }
    }

    /// <summary>
    /// Ein Code aus bis zu drei Ziffern mit angehängtem <c>E</c> gilt auch ohne Eintrag in der Codeliste.
    /// </summary>
    private static readonly Regex EancomCode = new("^\\d{1,3}E$", RegexOptions.Compiled);

    private static void ValidateFormat(string value, string elementId, EdifactFormat format, Ort path, List<ValidationFinding> findings)
    {
        // Im numerischen Satz zählen Vorzeichen und Dezimalzeichen nicht zur Länge.
        var zaehlbar = ZaehlbareLaenge(value, format);
        // Because of the else, the two length errors exclude each other. For a fixed numeric
        // length of 3, the value 1234 reports only too long, 12 reports the fixed-length mismatch,
        // and -12,5 counts as 3 and passes.
        if (zaehlbar > format.MaxLength)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_ZuLang, elementId, zaehlbar, format, format.MaxLength)));
        }
        else if (!format.VariableLength && zaehlbar != format.MaxLength)
        {
            findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                string.Format(Texte.Pruefung_FesteLaenge, elementId, format.MaxLength, zaehlbar)));
        }

        // The character set check runs whatever the length result was. Sets other than numeric and
        // alphabetic get no character check here.
        switch (format.CharacterSet)
        {
            case EdifactCharacterSet.Numeric when !IstNumerisch(value):
                findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                    string.Format(Texte.Pruefung_Numerisch, elementId, format, value)));
                break;

            // Im alphabetischen Satz sind Ziffern nicht zulässig.
            case EdifactCharacterSet.Alphabetic when value.Any(char.IsDigit):
                findings.Add(new ValidationFinding(FindingSeverity.Error, path.ToString(),
                    string.Format(Texte.Pruefung_Alphabetisch, elementId, format, value)));
                break;
        }
    }

    /// <summary>
    /// Die Länge, die das Format zählt: im numerischen Satz ohne Vorzeichen und Dezimalzeichen.
    /// </summary>
    private static int ZaehlbareLaenge(string value, EdifactFormat format) => format.CharacterSet switch
    {
        EdifactCharacterSet.Numeric => value.Count(c => c is not ('+' or ',' or '-' or '.')),
        _ => value.Length,
    };

    private static bool IstNumerisch(string value)
    {
        // Accepts an optional leading sign, at most one comma or point anywhere, and at least one
        // digit. So -12,50 and .5 pass, while 1-2, 1,2.5 and a lone + fail. char.IsDigit also
        // accepts non-ASCII decimal digits.
        var digits = 0;
        var decimals = 0;
        for (var index = 0; index < value.Length; index++)
        {
            var c = value[index];
            if (char.IsDigit(c))
            {
                digits++;
                continue;
            }

            if (c is '+' or '-')
            {
                if (index != 0)
                {
                    return false;
                }

                continue;
            }

            // Komma oder Punkt als Dezimalzeichen, höchstens eines.
            if (c is ',' or '.')
            {
                if (++decimals > 1)
                {
                    return false;
                }

                continue;
            }

            return false;
        }

        return digits > 0;
    }

    /// <summary>
    /// Wo ein Befund aufgetreten ist: Pfad, Segment, Element und Bestandteil.
    /// </summary>
    private readonly record struct Ort(string Basis, string? Tag = null, int Element = 0, int Bestandteil = 0)
    {
        /// <summary>
        /// Each with-expression copies the struct and sets one field, so one segment location
        /// serves as the base for all its elements and components.
        /// </summary>
        public Ort MitElement(int element) => this with { Element = element };

        public Ort MitBestandteil(int bestandteil) => this with { Bestandteil = bestandteil };

        public override string ToString()
        {
            // A zero Element or Bestandteil means that level is absent, so numbering starts at 1:
            // NAD with element 3 and component 2 prints NAD[3].2.
            var text = Tag is null ? Basis : Basis + "/" + Tag;
            if (Element > 0)
            {
                text += $"[{Element}]";
            }

            return Bestandteil > 0 ? $"{text}.{Bestandteil}" : text;
        }
    }
}
