namespace IxraRix.EdiKonverter.Edifact;

/// <summary>
/// Die SERVICE-STRING-ADVICE.
///
/// Die Trenn- und Freigabezeichen eines Austauschs bestimmt das Dienstsegment
/// <c>UNA</c>. Das Codieren darf also niemals mit fest eingebauten Zeichen arbeiten:
/// Die meisten Austausche verwenden zwar <c>: + . ? ' </c>, aber der Standard bindet das nicht.
///
/// Die Reihenfolge im <c>UNA</c> ist: Bestandteiltrenner, Feldtrenner, Dezimalzeichen,
/// Freigabezeichen, reserviert, Satzende.
/// </summary>
public sealed class ServiceStringAdvice
{
    /// <summary>Die maßgebliche Belegung ohne ein <c>UNA</c>-Dienstsegment.</summary>
    public static ServiceStringAdvice Default => new();

    /// <summary>Bildet die Belegung aus den 6 UNA-Zeichen. Die Länge muss 6 sein.</summary>
    public static ServiceStringAdvice FromUna(ReadOnlySpan<char> six)
    {
        // Exactly six characters, in the UNA order given above; any other length throws.
        if (six.Length != 6) throw new ArgumentException(Texte.Una_SechsZeichen, nameof(six));
        return new ServiceStringAdvice
        {
            ComponentSeparator = six[0],
            ElementSeparator = six[1],
            DecimalMark = six[2],
            ReleaseCharacter = six[3],
            Reserved = six[4],
            SegmentTerminator = six[5]
        };
    }

    /// <summary>
    /// These defaults apply when no UNA is present; Default builds a new instance on each call.
    /// </summary>
    public char ComponentSeparator { get; init; } = ':';
    public char ElementSeparator { get; init; } = '+';
    public char DecimalMark { get; init; } = '.';
    public char ReleaseCharacter { get; init; } = '?';
    public char Reserved { get; init; } = ' ';
    public char SegmentTerminator { get; init; } = '\'';

    /// <summary>Die sechs Einzelzeichen in der Reihenfolge des <c>UNA</c>-Dienstsegments.</summary>
    public override string ToString()
        => string.Create(6, this, static (chars, a) =>
        {
            // Same order as FromUna reads, so FromUna(ToString()) rebuilds an equal set of
            // characters.
            chars[0] = a.ComponentSeparator;
            chars[1] = a.ElementSeparator;
            chars[2] = a.DecimalMark;
            chars[3] = a.ReleaseCharacter;
            chars[4] = a.Reserved;
            chars[5] = a.SegmentTerminator;
        });

    /// <summary>Muss dieses Zeichen in Daten freigegeben werden?</summary>
    public bool MustBeReleased(char c)
        => c == ComponentSeparator || c == ElementSeparator || c == ReleaseCharacter || c == SegmentTerminator;
}
