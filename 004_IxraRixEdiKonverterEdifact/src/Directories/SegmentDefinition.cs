namespace IxraRix.EdiKonverter.Edifact.Directories;

public sealed class SegmentEntry
{
    /// <summary>
    /// The validator ignores this number and matches entries by list order, so Entries must be
    /// sorted by position.
    /// </summary>
    public required int Position { get; init; }

    /// <summary>
    /// Kennung eines einfachen Elements (<c>0020</c>) oder eines Kompositdatenelements
    /// (<c>C106</c>, <c>S001</c>, <c>S012</c>).
    /// </summary>
    public required string ElementId { get; init; }
    public required string Status { get; init; }
    public required int MaxOccurs { get; init; }

    /// <summary>
    /// Decided by the first letter alone, C or S in either case. An empty id counts as simple.
    /// </summary>
    public bool IsComposite => ElementId.Length > 0
        && char.ToUpperInvariant(ElementId[0]) is 'C' or 'S';

    public bool Mandatory => Status.Equals("M", StringComparison.OrdinalIgnoreCase);

    public override string ToString() => $"{Position:000} {ElementId} {Status}{MaxOccurs}";
}

public sealed class SegmentDefinition
{
    public required string Tag { get; init; }
    public string Name { get; set; } = "";
    public List<SegmentEntry> Entries { get; } = [];

    public override string ToString() => Tag + " – " + Name;
}

public sealed class CompositeEntry
{
    /// <summary>
    /// As with segment entries, the validator uses list order, not this number.
    /// </summary>
    public required int Position { get; init; }
    public required string ElementId { get; init; }
    public required string Status { get; init; }
    /// <summary>
    /// Always applied to a present component value; unlike simple elements, components cannot skip
    /// the format check.
    /// </summary>
    public required EdifactFormat Format { get; init; }

    public bool Mandatory => Status.Equals("M", StringComparison.OrdinalIgnoreCase);

    public override string ToString() => $"{Position:000} {ElementId} {Status} {Format}";
}

public sealed class CompositeDefinition
{
    public required string Id { get; init; }
    public string Name { get; set; } = "";
    public List<CompositeEntry> Entries { get; } = [];

    public override string ToString() => Id + " – " + Name;
}

public sealed class ElementDefinition
{
    public required string Id { get; init; }
    public string Name { get; set; } = "";
    /// <summary>
    /// Used for simple elements. An element id with no definition leaves the value without a format
    /// check.
    /// </summary>
    public required EdifactFormat Format { get; init; }
    public string ChangeIndicator { get; set; } = "";

    public override string ToString() => $"{Id} {Format} – {Name}";
}
