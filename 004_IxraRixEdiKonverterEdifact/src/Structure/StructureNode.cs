namespace IxraRix.EdiKonverter.Edifact.Structure;

/// <summary>
/// Knoten der Baumansicht einer Nachricht: ein Segment oder eine Gruppenwiederholung.
/// </summary>
public abstract class StructureNode
{
    /// <summary>Segmentkennung bzw. Gruppenkennung (z.B. <c>NAD</c>, <c>SG1</c>).</summary>
    public abstract string Tag { get; }
}

public sealed class SegmentNode : StructureNode
{
    public required EdifactSegment Segment { get; init; }
    /// <summary>
    /// The tag always comes from the wrapped segment.
    /// </summary>
    public override string Tag => Segment.Tag;
    public override string ToString() => Segment.ToString();
}

public sealed class GroupNode : StructureNode
{
    /// <summary>Gruppenkennung aus dem Nachrichtenverzeichnis (z.B. <c>SG1</c>).</summary>
    public required string GroupId { get; init; }

    /// <summary>Wievielte Wiederholung dieser Gruppe im Elternknoten.</summary>
    public required int Occurrence { get; init; }

    /// <summary>
    /// Holds segments and nested group repetitions in message order; the lookups below search only
    /// this level.
    /// </summary>
    public List<StructureNode> Children { get; } = [];

    public override string Tag => GroupId;

    /// <summary>Alle direkten Segmente dieser Gruppenwiederholung mit der gegebenen Kennung in Nachrichtenfolge.</summary>
    public IEnumerable<EdifactSegment> Segments(string tag)
        => Children.OfType<SegmentNode>().Where(n => n.Tag == tag).Select(n => n.Segment);

    /// <summary>
    /// First direct segment with the tag, or null; nested groups are not searched.
    /// </summary>
    public EdifactSegment? Segment(string tag) => Segments(tag).FirstOrDefault();

    /// <summary>Alle direkten Wiederholungen einer verschachtelten Gruppe.</summary>
    public IEnumerable<GroupNode> Groups(string groupId)
        => Children.OfType<GroupNode>().Where(n => n.GroupId == groupId);

    /// <summary>
    /// The count covers direct children only, e.g. SG1#2 (3).
    /// </summary>
    public override string ToString() => $"{GroupId}#{Occurrence} ({Children.Count})";
}

/// <summary>
/// Strukturierte Sicht einer Nachricht aus Segmenten und Gruppenwiederholungen.
/// </summary>
public sealed class MessageStructure
{
    public required string MessageType { get; init; }

    /// <summary>Referenz der Nachricht.</summary>
    public string Reference { get; set; } = "";

    /// <summary>
    /// Direkte Kinder: Segmente und Gruppenwiederholungen. Verschachtelte Gruppen liegen innerhalb der Gruppenknoten.
    /// </summary>
    public List<StructureNode> Children { get; } = [];

    /// <summary>Hinweise, die beim Aufbau der Struktur entstanden sind.</summary>
    public List<string> Findings { get; } = [];

    /// <summary>Direkt in der Nachricht stehende Segmente mit der gegebenen Kennung in Folge.</summary>
    public IEnumerable<EdifactSegment> Segments(string tag)
        => Children.OfType<SegmentNode>().Where(n => n.Tag == tag).Select(n => n.Segment);

    /// <summary>
    /// Top level only; AllGroups or Flat reach nested content.
    /// </summary>
    public EdifactSegment? Segment(string tag) => Segments(tag).FirstOrDefault();

    /// <summary>Alle direkten Wiederholungen einer Gruppe.</summary>
    public IEnumerable<GroupNode> Groups(string groupId)
        => Children.OfType<GroupNode>().Where(n => n.GroupId == groupId);

    /// <summary>Alle Wiederholungen einer (auch verschachtelten) Gruppe in Dokumentfolge.</summary>
    public IEnumerable<GroupNode> AllGroups(string groupId)
        => Alle(Children).OfType<GroupNode>().Where(n => n.GroupId == groupId);

    /// <summary>Alle Knoten in Dokumentfolge (jeder Zweig von oben nach unten).</summary>
    public IEnumerable<StructureNode> Flat() => Alle(Children);

    /// <summary>
    /// Depth-first pre-order: a group is yielded before its descendants. The sequence is lazy, so
    /// changing Children while enumerating makes the list enumerator throw.
    /// </summary>
    private static IEnumerable<StructureNode> Alle(IEnumerable<StructureNode> knoten)
    {
        foreach (var k in knoten)
        {
            yield return k;
            if (k is GroupNode g)
                foreach (var d in Alle(g.Children)) yield return d;
        }
    }

    /// <summary>
    /// The resource text receives type, reference, child count and findings count as arguments 0 to
    /// 3.
    /// </summary>
    public override string ToString() => string.Format(Texte.Struktur_Text, MessageType, Reference, Children.Count, Findings.Count);
}
