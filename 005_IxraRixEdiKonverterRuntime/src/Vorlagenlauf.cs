using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Der zweite Durchlauf der XML-Bildung. Jeden gelesenen,<br/>
/// formatierten und gewerteten Satz kann er sich <b>merken</b>, und bildet<br/>
/// dann die XML <b>nach der Vorlage</b>: der Kopf einmal, die Schleife für<br/>
/// jeden Satz des verlangten Typs, darin der Knoten einmal – und an der<br/>
/// Stelle des Platzhalters der Wert des benannten Feldes.
/// </summary>
public sealed class Vorlagenlauf
{
    private readonly Ausgabevorlage _vorlage;
    private readonly GlobalSettings _global;
    private readonly List<Vorlagenlauf.Eintrag> _eintraege;
    /// <summary>
    /// The key is a loop element and its outer record, or null when the loop has no outer loop; the
    /// value is the inner records in read order.
    /// </summary>
    private readonly Dictionary<(Vorlagenelement, Vorlagenlauf.Eintrag?), List<Vorlagenlauf.Eintrag>> _zuordnung;

    private IReadOnlyDictionary<string, string> _einzelRoh;

    private IReadOnlyDictionary<string, string> _einzelForm;

    private char _quellDezimalzeichen;

    public Vorlagenlauf(Ausgabevorlage vorlage, GlobalSettings @global)
    {
        _vorlage = vorlage;
        _global = @global;
        _eintraege = [];
        _zuordnung = [];
        _einzelRoh = new Dictionary<string, string>();
        _einzelForm = new Dictionary<string, string>();
        _quellDezimalzeichen = '.';
    }

    /// <summary>Wieviele Datensätze sich der Lauf gemerkt hat.</summary>
    public int Eintraege => _eintraege.Count;

    /// <summary>
    /// Merkt sich einen gelesenen, formatierten und gewerteten Datensatz.
    /// </summary>
    public void Merke(string satz, IReadOnlyDictionary<string, string> roh, IReadOnlyDictionary<string, string> form)
        => _eintraege.Add(new Eintrag(satz, _eintraege.Count, _eintraege.Count(e => e.Satz.Equals(satz, StringComparison.OrdinalIgnoreCase)) + 1, roh, form));

    /// <param name="einzelRoh">
    /// Die Felder, die an keiner Schleife hängen, aber dennoch in einer<br/>
    /// Bedingung stehen dürfen (<c>Wenn IstGesamtpreis = 0</c>).
    /// </param>
    /// <param name="einzelForm">Dasselbe, mit der Endform.</param>
    public string Fuelle(IReadOnlyDictionary<string, string> einzelRoh, IReadOnlyDictionary<string, string> einzelForm, char quellDezimalzeichen)
    {
        // These are stored before Ordne, so Wo conditions can already see the single fields.
        _einzelRoh = einzelRoh;
        _einzelForm = einzelForm;
        _quellDezimalzeichen = quellDezimalzeichen;

        // Every loop must be assigned before Baue runs, because Auswahl only reads _zuordnung.
        foreach (var schleife in _vorlage.Schleifen())
            Ordne(schleife);

        // The root comes back null when its condition fails or it ends up empty, so an empty root
        // of the same name keeps the output well-formed XML.
        var wurzel = Baue(_vorlage.Wurzel, new List<Vorlagenlauf.Eintrag>()) ?? new XElement(_vorlage.Wurzel.Name);

        // The declaration is written here because an XmlWriter over a StringBuilder would declare
        // utf-16; the writer's own declaration is turned off.
        var ausgabe = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine);

        var einstellungen = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
        // Disposing the writer flushes it into the builder, so ToString must come after the using
        // block.
        using (var writer = XmlWriter.Create(ausgabe, einstellungen))
            wurzel.Save(writer);

        return ausgabe.ToString();
    }

    /// <summary>
    /// Ordnet jeden Satz der Schleife seinem äusseren Satz zu. Ist kein<br/>
    /// äusserer Satz angegeben, gehören alle Sätze der Schleife zusammen.
    /// </summary>
    private void Ordne(Vorlagenelement schleife)
    {
        var innere = _eintraege.Where(e => Gleich(e.Satz, schleife.FuerJeden)).ToList();

        var aussen = schleife.AeussereSchleife;
        if (aussen == null)
        {
            // Kein äusserer Satz angegeben: gehören alle innerhalb zu jedem.
            _zuordnung[(schleife, null)] = innere;
            return;
        }

        // Alle Einträge des äusseren Satzes.
        var ausseren = _eintraege.Where(e => Gleich(e.Satz, aussen.FuerJeden)).ToList();

        // Jedem äusseren Eintrag eine eigene, zunächst leere Liste zuordnen,
        // damit auch ein äusserer Eintrag ohne innere vorkommt.
        foreach (var eintrag in ausseren)
            _zuordnung[(schleife, eintrag)] = new List<Vorlagenlauf.Eintrag>();

        // Jeden inneren Datensatz genau einem äusseren zuordnen: über die
        // Wo-Bedingung, die beide Sätze sieht, sonst dem letzten äusseren
        // Satz vor ihm.
        foreach (var eintrag in innere)
        {
            if (schleife.Wo is { } wo)
            {
                var passende = ausseren
                    .Where(a => Pruefe(wo, new[] { eintrag, a }))
                    .ToList();

                // Exactly one outer record must match; with zero or several the whole run fails,
                // and the message shows the count.
                if (passende.Count != 1)
                {
                    var fehler = passende.Count == 0 ? Texte.V_WoKeiner : Texte.V_WoMehrere;
                    throw new InvalidOperationException(string.Format(fehler,
                        eintrag.Satz, eintrag.Nummer, aussen.FuerJeden, wo.Raw, Auszug(eintrag), passende.Count));
                }

                // The key exists because every outer record got its list above.
                _zuordnung[(schleife, passende[0])].Add(eintrag);
            }
            else
            {
                // Folge is the read position, so this is the nearest outer record read before it;
                // an inner record read before any outer one is an error.
                var vorher = ausseren.LastOrDefault(a => a.Folge < eintrag.Folge);
                if (vorher == null)
                    throw new InvalidOperationException(string.Format(Texte.V_OhneAeusseren,
                        eintrag.Satz, eintrag.Nummer, aussen.FuerJeden, Auszug(eintrag)));

                _zuordnung[(schleife, vorher)].Add(eintrag);
            }
        }
    }

    /// <summary>Die ersten drei nicht leeren Felder eines Datensatzes, zur Meldung.</summary>
    private static string Auszug(Vorlagenlauf.Eintrag eintrag)
        => string.Join(", ", eintrag.Form.Where(w => w.Value.Length > 0).Take(3).Select(w => $"{w.Key} = {w.Value}"));

    /// <summary>
    /// Baut je einen Knoten. <paramref name="kontext"/> sind die Datensätze,<br/>
    /// in deren Schleife dieser Knoten steht – von innen nach aussen. Findet<br/>
    /// ein Platzhalter kein Feld, wird er leer eingesetzt. Ein Knoten ohne<br/>
    /// Inhalt fällt weg, ausser er soll leer behalten werden.
    /// </summary>
    private XElement? Baue(Vorlagenelement element, List<Vorlagenlauf.Eintrag> kontext)
    {
        // Der Knoten erscheint nur, wenn seine Bedingung zutrifft.
        if (element.Wenn is { } bedingung && !Pruefe(bedingung, kontext))
            return null;

        var ergebnis = new XElement(element.Name);

        foreach (var (name, text) in element.Attribute)
        {
            var wert = Fuelle(text, kontext);
            // An attribute with placeholders that comes out empty is left off; a fixed attribute
            // is set even when empty.
            if (wert.Length > 0 || !text.HatPlatzhalter)
                ergebnis.SetAttributeValue(name, wert);
        }

        // Besteht der Inhalt nur aus Text, wird er getrimmt; reiner Leerraum
        // zwischen Unterknoten fällt weg.
        var nurText = element.Inhalt.All(i => i is Vorlagentext);

        foreach (var inhalt in element.Inhalt)
        {
            switch (inhalt)
            {
                case Vorlagenelement schleife when schleife.FuerJeden != null:
                {
                    foreach (var eintrag in Auswahl(schleife, kontext))
                    {
                        // Each loop pass gets its own list with its record first, so its fields
                        // shadow those of the outer records in Wert.
                        var umgebend = new List<Vorlagenlauf.Eintrag>(capacity: 1 + kontext.Count) { eintrag, };
                        umgebend.AddRange(kontext);
                        if (Baue(schleife, umgebend) is { } knoten) ergebnis.Add(knoten);
                    }

                    break;
                }

                case Vorlagenelement unterelement:
                    if (Baue(unterelement, kontext) is { } unterknoten) ergebnis.Add(unterknoten);
                    break;

                // Whitespace-only text is always dropped, even when the node holds only text.
                case Vorlagentext text when text.NurLeerraum:
                    break;

                case Vorlagentext text:
                {
                    var wert = nurText ? Fuelle(text, kontext).Trim() : Fuelle(text, kontext);
                    if (wert.Length > 0) ergebnis.Add(new XText(wert));
                    break;
                }
            }
        }

        // Attributes do not count as content, so a node with only attributes is dropped unless
        // LeerBehalten is set.
        if (!ergebnis.HasElements && string.IsNullOrWhiteSpace(ergebnis.Value) && !element.LeerBehalten)
            return null;

        return ergebnis;
    }

    /// <summary>
    /// Die Datensätze, die eine Schleife ausmachen: die dem äusseren Satz aus<br/>
    /// <paramref name="kontext"/> zugeordneten, oder alle, wenn kein äusserer<br/>
    /// Satz angegeben ist.
    /// </summary>
    private IEnumerable<Vorlagenlauf.Eintrag> Auswahl(Vorlagenelement schleife, List<Vorlagenlauf.Eintrag> kontext)
    {
        var aussen = schleife.AeussereSchleife;
        // First throws unless the outer loop's record is in the context, so a loop with an outer
        // loop must sit inside that loop's node.
        var eintrag = aussen != null
            ? kontext.First(e => Gleich(e.Satz, aussen.FuerJeden))
            : null;

        var ausgewaehlt = _zuordnung.TryGetValue((schleife, eintrag), out var zugeordnet) ? zugeordnet : [];

        // Nur der erste Datensatz je Wert des Feldes; ohne Wert fällt er weg.
        if (schleife.Verschieden is not { } feld)
            return ausgewaehlt;

        var gesehen = new HashSet<string>(StringComparer.Ordinal);
        // The filter fills gesehen lazily, so the result may be enumerated only once. Values are
        // compared ordinally, so "A" and "a" count as two values.
        return ausgewaehlt.Where(e => e.Form.TryGetValue(feld, out var wert) && wert.Length > 0 && gesehen.Add(wert));
    }

    /// <summary>
    /// Der Text einer Vorlage mit seinen eingesetzten Werten.
    /// </summary>
    private string Fuelle(Vorlagentext text, List<Vorlagenlauf.Eintrag> kontext)
    {
        var ergebnis = new StringBuilder();

        foreach (var (name, platz) in text.Teile)
        {
            if (platz == null)
            {
                ergebnis.Append(name);
                continue;
            }

            ergebnis.Append(Wert(platz, kontext));
        }

        return ergebnis.ToString();
    }

    /// <summary>
    /// Der Wert eines Platzhalters: eine Konstante, sonst das Feld aus den<br/>
    /// Datensätzen von innen nach aussen, dann aus den Einzelfeldern.<br/>
    /// Findet sich nichts, ist der Wert leer.
    /// </summary>
    private string Wert(string feld, List<Vorlagenlauf.Eintrag> kontext)
    {
        // An unknown constant yields empty and never falls back to a field of the same name.
        if (feld.StartsWith("~~", StringComparison.Ordinal))
            return _global.TryGetConstantZurLaufzeit(feld, out var konstante) ? konstante : "";

        // The context runs innermost first, so the innermost record carrying the field wins.
        foreach (var eintrag in kontext)
        {
            if (eintrag.Form.TryGetValue(feld, out var wert))
                return wert;
        }

        // Kein Datensatz der umgebenden Schleifen trägt das Feld: dann das
        // Einzelfeld.
        return _einzelForm.TryGetValue(feld, out var einzel) ? einzel : "";
    }

    /// <summary>
    /// Prüft eine Bedingung. Zuerst werden die Einzelfelder gesetzt, dann die<br/>
    /// Felder der Datensätze aus <paramref name="kontext"/> von aussen nach<br/>
    /// innen, so dass die des innersten Satzes gelten.
    /// </summary>
    private bool Pruefe(ConditionNode bedingung, IEnumerable<Vorlagenlauf.Eintrag> kontext)
    {
        // A fresh executor for each check keeps variables from an earlier check from leaking in.
        // Conditions see raw values, while placeholders get the formatted ones.
        var executor = new RunExecutor(_ => "", _global, null) { QuellDezimalzeichen = _quellDezimalzeichen };

        // Single fields are set first, so a record field with the same name replaces them.
        foreach (var (name, roh) in _einzelRoh)
        {
            executor.SetVar(name, roh);
        }

        foreach (var eintrag in kontext.Reverse())
            foreach (var (name, roh) in eintrag.Roh)
            {
                executor.SetVar(name, roh);
            }

        return executor.Pruefe(bedingung);
    }

    /// <summary>
    /// Record type names match case-insensitively throughout.
    /// </summary>
    private static bool Gleich(string a, string b) => a.Equals(b, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Folge is the zero-based position among all records. Nummer counts from 1 among records of
    /// the same type: for A, B, a it gives 1, 1, 2.
    /// </summary>
    private sealed record Eintrag(
        string Satz,
        int Folge,
        int Nummer,
        IReadOnlyDictionary<string, string> Roh,
        IReadOnlyDictionary<string, string> Form);
}
