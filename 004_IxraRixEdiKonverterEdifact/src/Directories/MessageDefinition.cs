namespace IxraRix.EdiKonverter.Edifact.Directories;

/// <summary>
/// Ein Eintrag einer Nachrichtenart oder einer Segmentgruppe.
/// Der Form <c>SGn</c> wird eine Segmentgruppe, jeder andere Tag verweist auf ein Segment.
/// </summary>
public sealed class MessageEntry
{
    public required string Tag { get; init; }

    /// <summary>
    /// <c>M</c> = Mußausfüller, <c>C</c> = Bedingt, <c>O</c> = Kann.
    /// </summary>
    public required string Status { get; init; }

    /// <summary>
    /// Upper bound on consecutive occurrences during structure building; 0 or less means the entry
    /// never matches.
    /// </summary>
    public required int MaxOccurs { get; init; }

    /// <summary>
    /// Only an uppercase "SG" followed by a digit marks a group, although the later group lookup by
    /// id ignores case.
    /// </summary>
    public bool IsGroup => Tag.StartsWith("SG", StringComparison.Ordinal)
        && Tag.Length > 2
        && char.IsDigit(Tag[2]);

    /// <summary>
    /// Only status M is mandatory; C and O are treated alike.
    /// </summary>
    public bool Mandatory => Status.Equals("M", StringComparison.OrdinalIgnoreCase);

    public override string ToString() => $"{Tag} {Status}{MaxOccurs}";
}

public sealed class SegmentGroup
{
    public required string Id { get; init; }
    public string Label { get; set; } = "";
    public List<MessageEntry> Entries { get; } = [];

    public override string ToString() => string.Format(Texte.DirectoryModel_Text, Id, Entries.Count);
}

public sealed class MessageDefinition
{
    public required string Id { get; init; }
    public string Version { get; set; } = "";
    public string Release { get; set; } = "";
    public string Agency { get; set; } = "";
    public string Name { get; set; } = "";

    /// <summary>
    /// Die Segmentfolge der Nachrichtenart — Kopfsegmente, Gruppen, Fußsegment.
    /// </summary>
    public List<MessageEntry> Entries { get; } = [];

    public Dictionary<string, SegmentGroup> Groups { get; } = new(StringComparer.OrdinalIgnoreCase);

    public SegmentGroup? Group(string id) => Groups.TryGetValue(id, out var group) ? group : null;

    public override string ToString() => $"{Id}:{Version}:{Release}:{Agency} – {Name}";
}
