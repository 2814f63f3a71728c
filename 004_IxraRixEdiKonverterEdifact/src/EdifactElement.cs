namespace IxraRix.EdiKonverter.Edifact;

/// <summary>Ein Datenelement, bestehend aus ein oder mehr Komponenten.</summary>
public sealed class EdifactElement
{
    public EdifactElement()
    {
    }

    /// <summary>
    /// An element with no components is written as nothing between two element separators.
    /// </summary>
    public EdifactElement(params string[] components)
        => Components.AddRange(components);

    /// <summary>Die Komponenten des Datenelements.</summary>
    public List<string> Components { get; } = new();

    /// <summary>True, wenn alle Komponenten leer sind.</summary>
    public bool IsEmpty => Components.All(string.IsNullOrEmpty);

    /// <summary>
    /// Die Komponente an der gegebenen Position. Eine nicht vorhandene Position liefert die leere Komponente.
    ///
    /// EDIFACT lässt leere Komponenten am Ende eines Datenelements weg; so muss nicht jeder Zugriff die Anzahl prüfen.
    /// </summary>
    public string this[int index]
        => index < 0 || index >= Components.Count ? "" : Components[index];

    /// <summary>Setzt die Komponenten in der üblichen Schreibweise aneinander, z. B. "13:TA".</summary>
    public override string ToString()
        => string.Join(':', Components);
}

/// <summary>Ein EDIFACT-Segment mit Kennung und Datenelementen.</summary>
public sealed class EdifactSegment
{
    public EdifactSegment()
    {
    }

    public EdifactSegment(string tag)
        => Tag = tag;

    /// <summary>Die Segmentkennung, z. B. "UNH" oder "NAD".</summary>
    public string Tag { get; set; } = "";

    /// <summary>
    /// Index 0 is the first element after the tag. The indexer returns a new empty element for a
    /// missing position, so writing into that element leaves the segment unchanged. Use SetValue
    /// for writes.
    /// </summary>
    public List<EdifactElement> Elements { get; } = new();

    /// <summary>
    /// Das Datenelement an der gegebenen Position. Fehlt es in der Nachricht, gibt es ein leeres Datenelement zurück,
    /// damit Programme <c>segment[2]</c> lesen können, ohne jedes Vorkommen prüfen zu müssen.
    /// </summary>
    public EdifactElement this[int index]
        => index < 0 || index >= Elements.Count ? new EdifactElement() : Elements[index];

    /// <summary>Die Komponente aus einem Datenelement an der gegebenen Position. Fehlt sie, wird "" geliefert.</summary>
    public string Value(int element, int component = 0)
        => this[element][component];

    /// <summary>Fügt ein Datenelement mit den gegebenen Komponenten an.</summary>
    public EdifactSegment Add(params string[] components)
    {
        Elements.Add(new EdifactElement(components));

        // Returns the segment itself so calls can be chained, e.g. new
        // EdifactSegment("BGM").Add("220").Add("4711").
        return this;
    }

    /// <summary>Setzt eine Komponente auch dann, wenn vorher leere Datenelemente und Komponenten angelegt werden müssen.</summary>
    public void SetValue(int element, int component, string value)
    {
        // Pads with component-less elements. On an empty segment, SetValue(2, 1, "X") yields
        // elements [], [] and ["", "X"], which are written as "TAG+++:X".
        while (Elements.Count <= element)
            Elements.Add(new EdifactElement());

        var components = Elements[element].Components;

        while (components.Count <= component)
            components.Add("");

        components[component] = value;
    }

    /// <summary>Setzt Kennung und Datenelemente in der üblichen Schreibweise aneinander, z. B. "NAD+SU+4399990009993::9".</summary>
    public override string ToString()
        => Elements.Count == 0 ? Tag : Tag + "+" + string.Join('+', Elements);
}
