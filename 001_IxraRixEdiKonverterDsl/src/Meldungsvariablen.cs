using System.Collections.Generic;
using System.Linq;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Prüft einmalig beim Laden der Definition, ob jede WARNING-/ERROR-Anweisung
/// ihre Meldungsvariablen zur Laufzeit auflösen kann. Gemeldet wird ein Name,
/// der in keinem Rufkreis angelegt ist, und eine Konstante, die weder gesetzt
/// noch vorbelegt ist.
/// </summary>
internal static class Meldungsvariablen
{
    public static void Pruefe(KonverterDefinition definition)
    {
        // Die in irgendeinem Rufkreis angelegten Namen, in Kurzform.
        var bekannt = Laufnamen.Bekannte(definition);

        // Only calls named WARNING or ERROR, in any case, are checked. Each report carries the
        // caller and the call's own line.
        foreach (var (aufrufender, lauf) in Laufnamen.Teile(definition))
            foreach (var aufruf in Alle(lauf.Nodes).OfType<CallNode>()
                .Where(aufruf => aufruf.Name.Equals("WARNING", StringComparison.OrdinalIgnoreCase)
                    || aufruf.Name.Equals("ERROR", StringComparison.OrdinalIgnoreCase)))
                foreach (var ausdruck in Meldungstext.Namen(aufruf.Arguments)
                    .Distinct(StringComparer.OrdinalIgnoreCase))
                    // Eine Konstante gilt als bekannt, wenn sie gesetzt oder
                    // vorbelegt ist.
                    if (ausdruck.StartsWith("~~", StringComparison.Ordinal)
                        ? (!definition.Global.TryGetConstant(ausdruck, out _)
                            && !Systemkonstanten.IstVorbelegt(ausdruck))
                        : !bekannt.Contains(Kurz(ausdruck)))
                        definition.Diagnostics.Add(new Diagnose(aufruf.Zeile,
                            string.Format(
                                ausdruck.StartsWith("~~", StringComparison.Ordinal)
                                    ? Texte.M_KonstanteFehlt : Texte.M_NameFehlt, aufrufender,
                                aufruf.Name.ToUpperInvariant(), ausdruck)));
    }

    private static string Kurz(string name) => Laufnamen.Kurz(name);

    private static IEnumerable<IRunNode> Alle(IEnumerable<IRunNode> anweisungen)
        => Laufnamen.Alle(anweisungen);
}
