/*
 * Rebuilds EDIFACT text from an EdifactDocument, the inverse of EdifactReader: an optional UNA
 * header, then each segment as tag and elements joined by the advice's delimiters, escaped, closed
 * by the terminator and followed by the document's separator.
 */
using System.Text;

namespace IxraRix.EdiKonverter.Edifact;

/// <summary>Schreibt ein <see cref="EdifactDocument"/> zurück in einen EDIFACT-Datenstrom.</summary>
public class EdifactWriter
{
    /// <summary>Schreibt einen EDIFACT-Datenstrom. Bei vollständigem Lesen wird derselbe Text geliefert.</summary>
    public string Write(EdifactDocument document)
    {
        var advice = document.Advice;

        var sb = new StringBuilder();

        if (document.HasUnaSegment)
        {
            sb.Append("UNA").Append(advice);
            sb.Append(document.SegmentSeparator);
        }

        for (var s = 0; s < document.Segments.Count; s++)
        {
            WriteSegment(sb, document.Segments[s], advice);

            sb.Append(advice.SegmentTerminator);

            // With three segments and no trailing separator, the separator follows only the first
            // two, matching what the reader recorded.
            if (s != document.Segments.Count - 1 || document.TrailingSeparator)
                sb.Append(document.SegmentSeparator);
        }

        return sb.ToString();
    }

    private static void WriteSegment(StringBuilder sb, EdifactSegment segment, ServiceStringAdvice advice)
    {
        Escape(sb, segment.Tag, advice);

        foreach (var element in segment.Elements)
        {
            sb.Append(advice.ElementSeparator);

            for (var c = 0; c < element.Components.Count; c++)
            {
                if (c > 0)
                    sb.Append(advice.ComponentSeparator);

                Escape(sb, element.Components[c], advice);
            }
        }
    }

    /// <summary>
    /// Every character for which MustBeReleased holds gets the release character in front;
    /// EdifactReader drops that prefix again, so component text keeps its characters across a round
    /// trip.
    /// </summary>
    private static void Escape(StringBuilder sb, string value, ServiceStringAdvice advice)
    {
        foreach (var character in value)
        {
            if (advice.MustBeReleased(character))
                sb.Append(advice.ReleaseCharacter);

            sb.Append(character);
        }
    }
}
