namespace IxraRix.EdiKonverter.Edifact.Directories;

public sealed class CodeValue
{
    public required string Code { get; init; }
    public required string Name { get; init; }
    public string Description { get; set; } = "";

    public override string ToString() => Code + " – " + Name;
}

public sealed class CodeList
{
    public required string ElementId { get; init; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public string Usage { get; set; } = "";

    /// <summary>
    /// Das Format des Elements, wenn es bei der Codeliste angegeben ist.
    /// </summary>
    public EdifactFormat? Format { get; set; }
    /// <summary>
    /// Keys compare ignoring case, so Allows("abc") matches a stored "ABC".
    /// </summary>
    public Dictionary<string, CodeValue> Values { get; } = new(StringComparer.OrdinalIgnoreCase);

    public bool Allows(string code) => Values.ContainsKey(code);

    /// <summary>
    /// Returns null for a code not in the list.
    /// </summary>
    public CodeValue? Value(string code) => Values.TryGetValue(code, out var value) ? value : null;

    public override string ToString() => string.Format(Texte.CodeList_Text, ElementId, Name, Values.Count);
}
