using System.Xml.Linq;

namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Die Vorlage eines LAYOUT-Ziels: ein XML-Baum mit Schleifen, Bedingungen und Platzhaltern.
/// </summary>
public class Ausgabevorlage
{
    public Vorlagenelement Wurzel { get; init; } = new();

    /// <summary>Die Sätze, die in einer Schleife der Vorlage wiederholt werden.</summary>
    public HashSet<string> Wiederholsaetze { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Alle Elemente mit einer Schleife, in Dokumentreihenfolge.</summary>
    public IEnumerable<Vorlagenelement> Schleifen() => Wurzel.UndNachfahren().Where(e => e.FuerJeden != null);
}

/// <summary>
/// Ein Element der Vorlage.
/// </summary>
public class Vorlagenelement
{
    public XName Name { get; init; } = "element";
    public int Zeile { get; init; }
    public List<(XName Name, Vorlagentext Text)> Attribute { get; } = [];

    /// <summary>Kindelemente (<see cref="Vorlagenelement"/>) und Texte (<see cref="Vorlagentext"/>) in ihrer Reihenfolge.</summary>
    public List<object> Inhalt { get; } = [];

    public Vorlagenelement? AeussereSchleife { get; set; }
    public string? FuerJeden { get; set; }
    public ConditionNode? Wo { get; set; }
    public ConditionNode? Wenn { get; set; }
    public string? Verschieden { get; set; }
    public bool LeerBehalten { get; set; }

    /// <summary>Das Element selbst und alle Elemente darunter.</summary>
    public IEnumerable<Vorlagenelement> UndNachfahren()
    {
        yield return this;
        foreach (var kind in Inhalt.OfType<Vorlagenelement>())
            foreach (var e in kind.UndNachfahren())
                yield return e;
    }
}

/// <summary>
/// Ein Text der Vorlage aus festen Teilen und Platzhaltern (Text leer, Platzhalter gesetzt).
/// </summary>
public class Vorlagentext
{
    public List<(string Text, string? Platzhalter)> Teile { get; } = [];

    public bool HatPlatzhalter => Teile.Any(t => t.Platzhalter != null);

    public bool NurLeerraum => Teile.All(t => t.Platzhalter == null && string.IsNullOrWhiteSpace(t.Text));
}
