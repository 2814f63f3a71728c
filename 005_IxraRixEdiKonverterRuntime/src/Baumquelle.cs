using System;
using System.Collections.Generic;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Eine hierarchische Eingabe: ihre Sätze und die Werte, die darin hängen.
/// </summary>
public sealed class Baumquelle
{
    private readonly Datenknoten _wurzel;

    /// <summary>Die Sätze der Eingabe; mehr als einer, wenn der Pfad darauf zeigt.</summary>
    public IReadOnlyList<Datenknoten> Saetze { get; }

    public Baumquelle(SourceDefinition quelle, string inhalt)
    {
        // Only JSON and XML can be read as a tree; any other format throws here.
        _wurzel = quelle.Format switch
        {
            Datenformat.Json => Datenknoten.AusJson(inhalt),
            Datenformat.Xml => Datenknoten.AusXml(inhalt),
            _ => throw new InvalidOperationException(Texte.BQ_NurBaum),
        };

        // Ohne Pfad ist die Wurzel der einzige Satz. Mit Pfad ist jeder dort
        // gefundene Knoten ein Satz.
        if (quelle.RecordPath.Length == 0)
        {
            Saetze = new[] { _wurzel };
            return;
        }

        // A record path that cannot be read is an error, not an empty input.
        var weg = Weg.Lies(quelle.RecordPath)
                  ?? throw new InvalidOperationException(string.Format(Texte.BQ_KeinWeg, quelle.RecordPath));

        Saetze = weg.Finde(_wurzel, null);
        // A path that matches nothing throws, and the message lists the root's child names to help
        // correct the path.
        if (Saetze.Count == 0)
        {
            throw new InvalidOperationException(
                string.Format(Texte.BQ_NichtsGefunden, quelle.RecordPath, _wurzel.Kindnamen));
        }
    }

    /// <summary>
    /// Der Wert, den der Ausdruck meint, gelesen aus der Wurzel oder dem Satz.
    /// Null, wenn der Ausdruck kein gültiger Weg ist.
    /// </summary>
    public string? Lies(string ausdruck, Datenknoten? satz)
    {
        // The expression is parsed again on every call. An unreadable expression gives null rather
        // than throwing.
        var weg = Weg.Lies(ausdruck);
        return weg?.Wert(_wurzel, satz);
    }
}
