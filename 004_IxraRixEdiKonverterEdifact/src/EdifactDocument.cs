namespace IxraRix.EdiKonverter.Edifact;

/// <summary>Ein EDIFACT-Datenstrom. Vollständig verlustfrei auf <see cref="EdifactSegment"/> abgebildet.</summary>
public sealed class EdifactDocument
{
    /// <summary>Die Service-String-Anleitung (UNA).</summary>
    public ServiceStringAdvice Advice { get; set; } = ServiceStringAdvice.Default;

    /// <summary>True, wenn eine UNA am Beginn des Datenstroms steht.</summary>
    public bool HasUnaSegment { get; set; }

    /// <summary>Der Zeilenumbruch zwischen den Segmenten. Leer, wenn die Segmente ohne Zeilenumbruch aufeinander folgen.</summary>
    public string SegmentSeparator { get; set; } = "";

    /// <summary>True, wenn zwischen dem letzten Segment und dem Datenstromende ein Separator steht.</summary>
    public bool TrailingSeparator { get; set; }

    /// <summary>
    /// UNA is never stored here as a segment. It lives only in Advice and HasUnaSegment, so the
    /// first entry is the first segment after UNA and its line break.
    /// </summary>
    public List<EdifactSegment> Segments { get; } = new();

    /// <summary>Alle Segmente mit der gegebenen Kennung.</summary>
    public IEnumerable<EdifactSegment> ByTag(string tag) => Segments.Where(s => string.Equals(s.Tag, tag, StringComparison.Ordinal));

    /// <summary>Das erste Segment mit der gegebenen Kennung, ansonsten null.</summary>
    public EdifactSegment? FirstOrDefaultByTag(string tag) => Segments.FirstOrDefault(s => string.Equals(s.Tag, tag, StringComparison.Ordinal));
}
