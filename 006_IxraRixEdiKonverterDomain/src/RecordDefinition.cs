namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Record der Zieldefinition: Name, Zielweg, Felder und Bestandteile.
/// </summary>
public class RecordDefinition
{
    /// <summary>
    /// Name des Records.
    /// </summary>
    public string Name { get; set; } = "";

    /// <summary>Der Zielweg des Records.</summary>
    public string Zielweg { get; set; } = "";

    /// <summary>Alle Felder des Records.</summary>
    public List<FieldDefinition> Fields { get; } = [];

    /// <summary>Die Bestandteile des Records in ihrer Reihenfolge.</summary>
    public List<IRecordPart> Parts { get; } = [];

    /// <summary>
    /// Returns only the name, so debugger views and string joins show the record by its name.
    /// </summary>
    public override string ToString() => Name;
}
