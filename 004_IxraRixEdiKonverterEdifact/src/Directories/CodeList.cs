namespace IxraRix.EdiKonverter.Edifact.Directories;

/// <summary>A code value with its name and description.</summary>
public sealed class CodeValue
{
    public required string Code { get; init; }
    public required string Name { get; init; }
    public string Description { get; set; } = "";

    public override string ToString() => Code + " – " + Name;
}

/// <summary>
/// The code list of a data element as read from a code list listing.
/// </summary>
public sealed class CodeList
{
    public required string ElementId { get; init; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    /// <summary>Usage of the element, e.g. "B" for [B].</summary>
    public string Usage { get; set; } = "";

    /// <summary>
    /// Das Format des Elements, wenn es bei der Codeliste angegeben ist.
    /// Representation from the "Repr:" line of the block, e.g. an..3.
    /// </summary>
    public EdifactFormat? Format { get; set; }
    /// <summary>
    /// Keys compare ignoring case, so Allows("abc") matches a stored "ABC".
    /// </summary>
    public Dictionary<string, CodeValue> Values { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Whether a value stands in the code list — as it is or as the part behind its
    /// last colon.
    /// </summary>
    public bool Allows(string code)
    {
        // Null, empty and blank codes are never allowed, and surrounding blanks are trimmed.
        if (string.IsNullOrWhiteSpace(code)) return false;
        var trimmed = code.Trim();
        // A direct key hit needs one lookup; the suffix test scans every key. "ZZZ:9" and
        // "A:B:9" pass when "9" is a code, but "9:" does not.
        return Values.ContainsKey(trimmed) || Values.Keys.Any(
                k => trimmed.Length > k.Length
                     && trimmed[^(k.Length + 1)] == ':'
                     && string.Equals(trimmed[^k.Length..], k,
                         System.StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns null for a code not in the list.
    /// </summary>
    public CodeValue? Value(string code) => Values.TryGetValue(code, out var value) ? value : null;

    public override string ToString() => string.Format(Texte.CodeList_Text, ElementId, Name, Values.Count);
}
