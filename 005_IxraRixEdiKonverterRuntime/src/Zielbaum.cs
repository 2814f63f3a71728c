using System.Linq;
using System.Text.Json;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Der Ausgabebaum: Werte über Zielwege eingesetzt, am Ende als Text.
/// </summary>
public sealed class Zielbaum
{
    private readonly IxraRix.EdiKonverter.Domain.Datenformat _format;
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, string> _namensraeume;
    private readonly IxraRix.EdiKonverter.Domain.Datenknoten _wurzel = new();

    /// <summary>Der Ausgabebaum im gewünschten Format, mit den Namensräumen für die XML-Ausgabe.</summary>
    public Zielbaum(IxraRix.EdiKonverter.Domain.Datenformat format,
        System.Collections.Generic.IReadOnlyDictionary<string, string>? namensraeume = null)
    {
        _format = format;
        _namensraeume = namensraeume ?? new System.Collections.Generic.Dictionary<string, string>();
    }

    /// <summary>Anzahl der eingesetzten Sätze</summary>
    public int Eintraege { get; private set; }

    /// <summary>
    /// Die Einsätze eines Satzes: der Satzweg legt den Ankerknoten an, jeder Zielweg wird darunter
    /// eingesetzt; ein Zielweg mit führendem '/' gilt ab der Wurzel.
    /// </summary>
    public void Schreibe(string satzweg, System.Collections.Generic.IEnumerable<(string Ziel, string Wert)> werte)
    {
        var anker = HaengeAn(satzweg);
        // Every call is counted, even one whose values are all skipped.
        Eintraege++;
        foreach (var (ziel, wert) in werte)
        {
            // Leading slashes are dropped and empty or blank segments removed, so "/a..b" gives
            // the steps a and b.
            var schritte = Schritte(ziel);
            // Targets without steps, such as "" or "/", are skipped.
            if (schritte.Count == 0)
                continue;
            // A target with a leading '/' is set from the root instead of the new anchor.
            Setze(ziel.StartsWith('/') ? _wurzel : anker, schritte, wert);
        }
    }

    /// <summary>
    /// Legt zum Satzweg einen neuen Ankerknoten an; vorhandene Zwischenknoten werden wiederverwendet,
    /// fehlende angelegt. '[]' am Ende des Satzwegs markiert den Anker als Listeneintrag.
    /// </summary>
    private Datenknoten HaengeAn(string satzweg)
    {
        var schritte = Schritte(satzweg);
        if (schritte.Count == 0)
            return _wurzel;
        var name = schritte[schritte.Count - 1];
        // '[]' counts only on the last step; in earlier steps it stays part of the name.
        var proZeile = name.EndsWith("[]", System.StringComparison.Ordinal);
        if (proZeile)
            name = name[..^2];

        var eltern = _wurzel;
        // Intermediate steps reuse the last non-value child of that name, ignoring case, but the
        // anchor is always new. Two records on "kopf.pos[]" share one "kopf" and get two "pos".
        foreach (var schritt in schritte[..^1])
            eltern = Letztes(eltern, schritt) ?? Neu(eltern, schritt);
        var anker = new Datenknoten { AlsListe = proZeile };
        eltern.Kinder.Add((name, anker));
        return anker;
    }

    /// <summary>
    /// Geht die Zwischenschritte entlang und setzt den Wert am letzten Schritt ein; ein vorhandener
    /// Wert gleichen Namens wird ersetzt.
    /// </summary>
    private static void Setze(Datenknoten start, System.Collections.Generic.List<string> schritte, string wert)
    {
        var knoten = start;
        for (var i = 0; i < schritte.Count - 1; i++)
        {
            // Only the step right before a final '#text' or '@name' may turn an existing value
            // into an element. So "betrag" = "5" followed by "betrag.@w" keeps 5 as '#text'.
            var letzterWertKnoten = i == schritte.Count - 2 && IstTextOderAttribut(schritte[^1]);
            if (Letztes(knoten, schritte[i]) is { } vorhanden)
                knoten = vorhanden;
            else if (letzterWertKnoten && AlsElement(knoten, schritte[i]) is { } umgewandelt)
                knoten = umgewandelt;
            else
                knoten = Neu(knoten, schritte[i]);
        }

        var name = schritte[^1];
        // When the last step has no value of that name but there is an element whose children are
        // all text or attributes, the value goes into that element's '#text'. For example,
        // "betrag.@w" followed by "betrag" fills the element's text. An element with no children
        // qualifies too.
        if (!IstTextOderAttribut(name)
            && knoten.Kinder.FindIndex(k => k.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase)
                && k.Knoten.IstWert) < 0
            && Letztes(knoten, name) is { } letztes
            && letztes.Kinder.All(k => IstTextOderAttribut(k.Name)))
        {
            knoten = letztes;
            name = "#text";
        }

        // Only a value of the same name, ignoring case, is replaced; elements of that name stay.
        var gleich = knoten.Kinder.FindIndex(k => k.Name.Equals(name,
            System.StringComparison.OrdinalIgnoreCase) && k.Knoten.IstWert);
        if (gleich >= 0)
            knoten.Kinder[gleich] = (name, new Datenknoten { Text = wert });
        else
            knoten.Kinder.Add((name, new Datenknoten { Text = wert }));
    }

    /// <summary>Ist das ein Textknoten '#text' oder ein Attribut '@name'?</summary>
    private static bool IstTextOderAttribut(string name)
        => name.StartsWith('@') || name == "#text";

    /// <summary>
    /// Ein vorhandener Wert-Knoten wird zum Elementknoten: der alte Wert wandert als '#text' hinein.
    /// </summary>
    private static Datenknoten? AlsElement(Datenknoten eltern, string name)
    {
        var gleich = eltern.Kinder.FindLastIndex(k => k.Name.Equals(name,
            System.StringComparison.OrdinalIgnoreCase) && k.Knoten.IstWert);
        if (gleich < 0)
            return null;
        var umgewandelt = new Datenknoten();
        // The old value node itself moves in, so its text is kept.
        umgewandelt.Kinder.Add(("#text", eltern.Kinder[gleich].Knoten));
        eltern.Kinder[gleich] = (eltern.Kinder[gleich].Name, umgewandelt);
        return umgewandelt;
    }

    /// <summary>Letztes Kind gleichen Namens, das kein Wert ist</summary>
    private static Datenknoten? Letztes(Datenknoten eltern, string name)
        => eltern.Kinder.LastOrDefault(k => k.Name.Equals(name,
               System.StringComparison.OrdinalIgnoreCase) && !k.Knoten.IstWert).Knoten;

    /// <summary>Neues Kind</summary>
    private static Datenknoten Neu(Datenknoten eltern, string name)
    {
        var neu = new Datenknoten();
        eltern.Kinder.Add((name, neu));
        return neu;
    }

    /// <summary>Wegtext in die Folge der Namen zerlegt</summary>
    private static System.Collections.Generic.List<string> Schritte(string weg)
        => weg.TrimStart('/').Split('.', System.StringSplitOptions.RemoveEmptyEntries
                | System.StringSplitOptions.TrimEntries).ToList();

    /// <summary>
    /// Der Baum als Text — XML beim Format XML, sonst JSON.
    /// </summary>
    public string AlsText() => _format == IxraRix.EdiKonverter.Domain.Datenformat.Xml ? AlsXml() : AlsJson();

    private string AlsJson()
    {
        using var puffer = new System.IO.MemoryStream();
        // Relaxed escaping leaves non-ASCII text such as umlauts unescaped.
        using (var schreiber = new Utf8JsonWriter(puffer,
            new JsonWriterOptions { Indented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            SchreibeObjekt(schreiber, _wurzel);
        // The writer is disposed above, so its buffer is flushed before the stream is read.
        return System.Text.Encoding.UTF8.GetString(puffer.ToArray());
    }

    /// <summary>
    /// Schreibt einen Knoten als JSON-Objekt. Kommt ein Name mehrfach vor oder ist der Knoten als
    /// Liste markiert, wird eine Liste geschrieben, sonst ein einzelnes Feld.
    /// </summary>
    private static void SchreibeObjekt(Utf8JsonWriter schreiber, IxraRix.EdiKonverter.Domain.Datenknoten knoten)
    {
        schreiber.WriteStartObject();
        // JSON groups children by exact name, whereas lookups while building ignore case. So "Pos"
        // and "pos" become separate properties.
        foreach (var name in knoten.Kinder.Select(k => k.Name).Distinct(System.StringComparer.Ordinal))
        {
            var gleiche = knoten.Kinder.Where(k => k.Name == name).Select(k => k.Knoten).ToList();
            schreiber.WritePropertyName(name);
            // gleiche always has at least one entry, since the name was taken from the children.
            if (gleiche.Count > 1 || gleiche[0].AlsListe)
            {
                schreiber.WriteStartArray();
                foreach (var element in gleiche)
                    SchreibeWert(schreiber, element);
                schreiber.WriteEndArray();
            }
            else
                SchreibeWert(schreiber, gleiche[0]);
        }
        schreiber.WriteEndObject();
    }

    /// <summary>Ein Knoten als Wert: ein Wertknoten als Text, sonst als Objekt</summary>
    private static void SchreibeWert(Utf8JsonWriter schreiber, IxraRix.EdiKonverter.Domain.Datenknoten knoten)
    {
        if (knoten.IstWert)
            schreiber.WriteStringValue(knoten.Wert);
        else
            SchreibeObjekt(schreiber, knoten);
    }

    private string AlsXml()
    {
        // A single non-value root child becomes the document element; anything else is wrapped in
        // "daten".
        var wurzelElement = _wurzel.Kinder.Count == 1 && !_wurzel.Kinder[0].Knoten.IstWert
            ? Element(_wurzel.Kinder[0].Name, _wurzel.Kinder[0].Knoten)
            : Element("daten", _wurzel);
        // Namespaces are declared only on the document element, and the empty prefix becomes the
        // default 'xmlns'.
        foreach (var (präfix, raum) in _namensraeume)
            wurzelElement.SetAttributeValue(präfix.Length == 0
                    ? (System.Xml.Linq.XName)"xmlns"
                    : System.Xml.Linq.XNamespace.Xmlns + präfix,
                raum);
        // The declaration is written by hand because a writer over a StringBuilder would declare
        // utf-16.
        var text = new System.Text.StringBuilder(
            $"<?xml version=\"1.0\" encoding=\"utf-8\"?>{System.Environment.NewLine}");
        using (var schreiber = System.Xml.XmlWriter.Create(text, new System.Xml.XmlWriterSettings
        {
            Indent = true,
            OmitXmlDeclaration = true,
        }))
        {
            wurzelElement.Save(schreiber);
        }
        return text.ToString();
    }

    private System.Xml.Linq.XElement Element(string name, Datenknoten knoten)
    {
        var element = new System.Xml.Linq.XElement(XmlName(name, false));
        if (knoten.IstWert)
        {
            element.Value = knoten.Wert;
            return element;
        }
        foreach (var (kindName, kind) in knoten.Kinder)
        {
            // '@' and '#text' are treated specially only for value nodes; otherwise they become
            // child elements.
            if (kindName.StartsWith('@') && kind.IstWert)
                element.SetAttributeValue(XmlName(kindName[1..], attribut: true), kind.Wert);
            else if (kindName == "#text" && kind.IstWert)
                element.Add(new System.Xml.Linq.XText(kind.Wert));
            else
                element.Add(Element(kindName, kind));
        }
        return element;
    }

    private System.Xml.Linq.XName XmlName(string name, bool attribut)
    {
        var trenner = name.IndexOf(':');
        if (trenner < 0)
        {
            var lokal = System.Xml.XmlConvert.EncodeLocalName(name) ?? name;
            // Unprefixed attributes never take the default namespace, following the XML rules.
            if (attribut || !_namensraeume.TryGetValue("", out var standard))
                return lokal;
            return System.Xml.Linq.XNamespace.Get(standard) + lokal;
        }
        var präfix = name[..trenner];
        var lokaleName = System.Xml.XmlConvert.EncodeLocalName(name[(trenner + 1)..]) ?? name;
        // The 'xml' prefix maps to the reserved XML namespace and needs no declaration.
        if (präfix == "xml")
            return System.Xml.Linq.XNamespace.Xml + lokaleName;
        // An unknown prefix stays in the local name with its colon encoded, so "x:a" becomes
        // "x_x003A_a".
        if (!_namensraeume.TryGetValue(präfix, out var raum))
            return System.Xml.XmlConvert.EncodeLocalName(name) ?? name;
        return System.Xml.Linq.XNamespace.Get(raum) + lokaleName;
    }
}
