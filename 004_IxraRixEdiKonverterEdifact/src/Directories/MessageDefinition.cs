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
    /// 1 is also what the loader's ParseCount gives for a blank or unreadable count.
    /// </summary>
    public int MaxOccurs { get; init; } = 1;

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

/// <summary>
/// A segment group of a message type with its entries.
/// </summary>
public sealed class SegmentGroup
{
    public required string Id { get; init; }
    /// <summary>
    /// Taken from the name column of the last row read for this group.
    /// </summary>
    public string Label { get; set; } = "";
    public List<MessageEntry> Entries { get; } = [];

    public override string ToString() => string.Format(Texte.DirectoryModel_Text, Id, Entries.Count);
}

/// <summary>
/// A message type such as INVOIC together with version, release, controlling
/// agency and its structure of segments and segment groups.
/// </summary>
public sealed class MessageDefinition
{
    public required string Id { get; init; }
    public string Version { get; set; } = "";
    public string Release { get; set; } = "";
    public string Agency { get; set; } = "";
    public string Name { get; set; } = "";

    /// <summary>
    /// Die Segmentfolge der Nachrichtenart — Kopfsegmente, Gruppen, Fußsegment.
    /// Top-level entries in file order; the entries of segment groups are held in Groups, not
    /// here.
    /// </summary>
    public List<MessageEntry> Entries { get; } = [];

    public Dictionary<string, SegmentGroup> Groups { get; } = new(StringComparer.OrdinalIgnoreCase);

    public SegmentGroup? Group(string id) => Groups.TryGetValue(id, out var group) ? group : null;

    public override string ToString() => $"{Id}:{Version}:{Release}:{Agency} – {Name}";
}
