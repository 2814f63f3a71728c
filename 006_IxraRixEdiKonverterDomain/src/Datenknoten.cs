using System.Text.Json;
using System.Xml;
using System.Xml.Linq;

namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Knoten eines Datenbaums aus JSON oder XML: entweder ein Wert oder eine Folge benannter Kinder.
/// Attribute heißen @name, der Text eines Elements mit Kindern oder Attributen #text.
/// </summary>
public class Datenknoten
{
    public List<(string Name, Datenknoten Knoten)> Kinder { get; } = [];

    /// <summary>Als Liste zu schreiben, auch wenn es nur ein Element gibt.</summary>
    public bool AlsListe { get; init; }

    /// <summary>Der Wert des Knotens; null bei einem Knoten mit Kindern.</summary>
    public string? Text { get; init; }

    public string Wert => Text ?? "";

    public bool IstWert => Text != null;

    /// <summary>Die Kinder mit diesem Namen (ohne Unterschied der Groß- und Kleinschreibung).</summary>
    public IEnumerable<Datenknoten> Mit(string name) =>
        Kinder.Where(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase)).Select(k => k.Knoten);

    /// <summary>Die Namen der Kinder, für Meldungen.</summary>
    public string Kindnamen => string.Join(", ", Kinder.Select(k => k.Name).Distinct());

    public static Datenknoten AusJson(string inhalt)
    {
        if (string.IsNullOrWhiteSpace(inhalt))
            throw new InvalidOperationException(Texte.JsonLeer);
        try
        {
            using var dokument = JsonDocument.Parse(inhalt);
            return AusJson(dokument.RootElement, false);
        }
        catch (JsonException ex)
        {
            throw new InvalidOperationException(string.Format(Texte.JsonNichtLesbar, ex.Message), ex);
        }
    }

    private static Datenknoten AusJson(JsonElement element, bool alsListe)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var knoten = new Datenknoten { AlsListe = alsListe };
                foreach (var feld in element.EnumerateObject())
                    Fuege(knoten, feld.Name, feld.Value);
                return knoten;
            case JsonValueKind.Array:
                // Eine Liste auf oberster Ebene: ihre Einträge heißen "item".
                var liste = new Datenknoten();
                Fuege(liste, "item", element);
                return liste;
            case JsonValueKind.String:
                return new Datenknoten { Text = element.GetString(), AlsListe = alsListe };
            case JsonValueKind.Null:
                return new Datenknoten { Text = "", AlsListe = alsListe };
            default:
                return new Datenknoten { Text = element.GetRawText(), AlsListe = alsListe };
        }
    }

    private static void Fuege(Datenknoten eltern, string name, JsonElement wert)
    {
        // Eine Liste wird zu mehreren Kindern gleichen Namens.
        if (wert.ValueKind == JsonValueKind.Array)
            foreach (var eintrag in wert.EnumerateArray())
                eltern.Kinder.Add((name, AusJson(eintrag, true)));
        else
            eltern.Kinder.Add((name, AusJson(wert, false)));
    }

    public static Datenknoten AusXml(string inhalt)
    {
        if (string.IsNullOrWhiteSpace(inhalt))
            throw new InvalidOperationException(Texte.XmlLeer);
        XDocument dokument;
        try
        {
            dokument = XDocument.Parse(inhalt);
        }
        catch (XmlException ex)
        {
            throw new InvalidOperationException(string.Format(Texte.XmlNichtLesbar, ex.Message), ex);
        }
        var wurzel = new Datenknoten();
        wurzel.Kinder.Add((dokument.Root!.Name.LocalName, AusXml(dokument.Root)));
        return wurzel;
    }

    private static Datenknoten AusXml(XElement element)
    {
        var attribute = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        // Ein Element nur mit Text ist ein Wert.
        if (!element.HasElements && attribute.Count == 0)
            return new Datenknoten { Text = element.Value };
        var knoten = new Datenknoten();
        foreach (var a in attribute)
            knoten.Kinder.Add(("@" + a.Name.LocalName, new Datenknoten { Text = a.Value }));
        foreach (var teil in element.Nodes())
        {
            if (teil is XElement kind)
                knoten.Kinder.Add((kind.Name.LocalName, AusXml(kind)));
            else if (teil is XText text && !string.IsNullOrWhiteSpace(text.Value))
                knoten.Kinder.Add((Weg.TextSchritt, new Datenknoten { Text = text.Value }));
        }
        return knoten;
    }
}
