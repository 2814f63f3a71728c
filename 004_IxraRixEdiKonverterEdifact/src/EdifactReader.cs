/*
 * Turns EDIFACT text into an EdifactDocument in one left-to-right pass, character by character. An
 * optional nine-character UNA header sets the delimiters first. The loop then gathers characters
 * into the current component and closes components, elements and segments at the delimiters. It
 * passes each finished element to EndElement, which makes the first one the tag. Line breaks are
 * skipped only right after the UNA header and after each segment terminator, through
 * ReadSeparator, which also records the first such run as the document's separator.
 */
using System.Text;

namespace IxraRix.EdiKonverter.Edifact;

/// <summary>Zerlegt einen EDIFACT-Datenstrom in ein <see cref="EdifactDocument"/>.</summary>
public class EdifactReader
{
    /// <summary>Zerlegt einen EDIFACT-Datenstrom. Vollständig verlustfrei.</summary>
    public EdifactDocument Read(string text)
    {
        var document = new EdifactDocument();

        int position = 0;

        var length = 0;

        // UNA plus its six service characters is nine characters, so shorter text starting with
        // UNA is read as ordinary segment data.
        if (text.Length >= 9 && text.StartsWith("UNA", StringComparison.Ordinal))
        {
            document.HasUnaSegment = true;

            document.Advice = ServiceStringAdvice.FromUna(text.AsSpan(3, 6));

            position = 9;

            length = ReadSeparator(text, position, document);

            position += length;
        }

        var advice = document.Advice;


        var segment = new EdifactSegment();

        var currentComponent = new StringBuilder();

        var elementComponents = new List<string>();

        var hasUnprocessedCharacters = false;

        while (position < text.Length)
        {
            var character = text[position];

            if (character == advice.ReleaseCharacter)
            {
                position++;

                // A release as the last character has nothing to release and throws, with the
                // position equal to the text length.
                if (position >= text.Length)
                    throw new EdifactFormatException(Texte.Leser_EndeNachFreigabe, position);

                // EDIFACT Release character precedes both delimiters and itself (ISO 9735-1, Service string advice).
                currentComponent.Append(text[position]);

                position++;

                hasUnprocessedCharacters = true;

                continue;
            }

            if (character == advice.ComponentSeparator)
            {
                elementComponents.Add(currentComponent.ToString());

                currentComponent.Clear();

                position++;

                hasUnprocessedCharacters = true;

                continue;
            }

            // Example with delimiters : + and ': NAD+SU+4399990009993::9' gives tag NAD, element
            // [SU] and element [4399990009993, "", 9]; empty inner components stay as "" so the
            // writer restores both colons.
            if (character == advice.ElementSeparator)
            {
                elementComponents.Add(currentComponent.ToString());

                currentComponent.Clear();

                EndElement(segment, elementComponents);

                position++;

                hasUnprocessedCharacters = true;

                continue;
            }

            if (character == advice.SegmentTerminator)
            {
                elementComponents.Add(currentComponent.ToString());

                currentComponent.Clear();

                EndElement(segment, elementComponents);

                // A lone terminator yields an empty tag and is rejected here.
                if (segment.Tag.Length == 0)
                    throw new EdifactFormatException(Texte.Leser_SegmentOhneKennung, position);

                document.Segments.Add(segment);

                segment = new EdifactSegment();

                hasUnprocessedCharacters = false;

                position++;

                length = ReadSeparator(text, position, document);

                position += length;

                continue;
            }

            currentComponent.Append(character);

            hasUnprocessedCharacters = true;

            position++;
        }

        // Set when characters or delimiters follow the last terminator, e.g. text ending in NAD+SU
        // without a terminator.
        if (hasUnprocessedCharacters)
            throw new EdifactFormatException(Texte.Leser_OhneSegmentende, position);

        // length still holds the line-break run read after the last terminator (or after UNA when
        // no segment follows), so a non-zero value means the text ended with a separator.
        document.TrailingSeparator = length > 0;

        return document;
    }

    /// <summary>
    /// Liest die Zeilenumbrüche hinter einem Segmentende und liefert ihre Länge.
    /// </summary>
    private static int ReadSeparator(string text, int position, EdifactDocument document)
    {
        var length = 0;

        while (position + length < text.Length && (text[position + length] == '\r' || text[position + length] == '\n'))
            length++;

        // Der erste Zeilenumbruch im Datenstrom gilt als Segmenttrenner des Dokuments.
        if (length > 0 && document.SegmentSeparator.Length == 0)
            document.SegmentSeparator = text[position..(position + length)];

        return length;
    }

    private static void EndElement(EdifactSegment segment, List<string> components)
    {
        // Das erste Datenelement eines Segments ist seine Kennung.
        if (segment.Tag.Length == 0 && segment.Elements.Count == 0)
            segment.Tag = components[0];
        else
        {
            var element = new EdifactElement();

            element.Components.AddRange(components);

            segment.Elements.Add(element);
        }

        components.Clear();
    }
}
