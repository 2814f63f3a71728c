namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Die Zielseite einer Definition: Ausgabeformat, Vorlage, Records und Namensräume.
/// </summary>
public class TargetDefinition
{
    private readonly List<RecordDefinition> _records = [];

    /// <summary>
    /// In welchem Format geschrieben wird.
    /// </summary>
    public Datenformat Format { get; set; } = Datenformat.Getrennt;

    public int Formatzeile { get; set; }

    /// <summary>
    /// Die Ausgabevorlage, falls eine angegeben ist.
    /// </summary>
    public Ausgabevorlage? Vorlage { get; set; }

    /// <summary>
    /// The name match ignores case. With duplicate names the first record wins, and null means no
    /// record has the name.
    /// </summary>
    public RecordDefinition? Find(string name) =>
        _records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// This returns the live list, so adding or removing through it changes the definition.
    /// </summary>
    public List<RecordDefinition> Records => _records;

    /// <summary>Die Namensräume der Ausgabe.</summary>
    public Dictionary<string, string> Namensraeume { get; } = new(StringComparer.Ordinal);
}
