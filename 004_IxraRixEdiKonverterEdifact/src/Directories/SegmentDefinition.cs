namespace IxraRix.EdiKonverter.Edifact.Directories;

/// <summary>
/// A data element or composite data element in a segment with its requirement
/// and maximum count.
/// </summary>
public sealed class SegmentEntry
{
    /// <summary>
    /// The validator ignores this number and matches entries by list order, so Entries must be
    /// sorted by position.
    /// Read with the count parser, so a blank or unreadable position becomes 1, not 0.
    /// </summary>
    public required int Position { get; init; }

    /// <summary>
    /// Kennung eines einfachen Elements (<c>0020</c>) oder eines Kompositdatenelements
    /// (<c>C106</c>, <c>S001</c>, <c>S012</c>).
    /// </summary>
    public required string ElementId { get; init; }
    public required string Status { get; init; }
    /// <summary>
    /// As in message entries, a blank or unreadable count defaults to 1.
    /// </summary>
    public int MaxOccurs { get; init; } = 1;

    /// <summary>
    /// Decided by the first letter alone, C or S in either case. An empty id counts as simple.
    /// </summary>
    public bool IsComposite => ElementId.Length > 0
        && char.ToUpperInvariant(ElementId[0]) is 'C' or 'S';

    public bool Mandatory => Status.Equals("M", StringComparison.OrdinalIgnoreCase);

    public override string ToString() => $"{Position:000} {ElementId} {Status}{MaxOccurs}";
}

/// <summary>A segment with its data elements and composite data elements in sequence.</summary>
public sealed class SegmentDefinition
{
    public required string Tag { get; init; }
    public string Name { get; set; } = "";
    public List<SegmentEntry> Entries { get; } = [];

    public override string ToString() => Tag + " – " + Name;
}

/// <summary>
/// A component of a composite; it carries a representation instead of a maximum count.
/// </summary>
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
    /// Never null when built by the loader, which drops components whose representation fails
    /// to parse.
    /// </summary>
    public required EdifactFormat Format { get; init; }

    public bool Mandatory => Status.Equals("M", StringComparison.OrdinalIgnoreCase);

    public override string ToString() => $"{Position:000} {ElementId} {Status} {Format}";
}

/// <summary>A composite data element with its components in sequence.</summary>
public sealed class CompositeDefinition
{
    public required string Id { get; init; }
    public string Name { get; set; } = "";
    public List<CompositeEntry> Entries { get; } = [];

    public override string ToString() => Id + " – " + Name;
}

/// <summary>A simple data element with its name, representation and change indicator.</summary>
public sealed class ElementDefinition
{
    public required string Id { get; init; }
    public string Name { get; set; } = "";
    /// <summary>
    /// Used for simple elements. An element id with no definition leaves the value without a format
    /// check.
    /// Never null when loaded, since elements with an unreadable representation are skipped.
    /// </summary>
    public required EdifactFormat Format { get; init; }
    /// <summary>Change indicator of the directory.</summary>
    public string ChangeIndicator { get; set; } = "";

    public override string ToString() => $"{Id} {Format} – {Name}";
}
