using System.Text;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Edifact.Directories;

namespace IxraRix.EdiKonverter.Edifact;

/// <summary>
/// Erzeugt aus einem Segment-Satz und einer Cursor-Stelle den passenden Mustervorschlag.
///
/// Die Stelle unter dem Cursor wird zu <c>VALUE</c>. Vorangehende Bestandteile bleiben nur dann
/// mit ihrem Rohwert stehen, wenn das Verzeichnis für sie eine Codeliste führt und der Wert darin
/// steht oder codeartig ist; sonst stehen sie als <c>*</c>. Leere Bestandteile bleiben leer.
/// </summary>
public static class Mustererzeugung
{
    /// <summary>Ein Bestandteil des Satzes: wo er steht, roh und um die Freigabezeichen bereinigt.</summary>
    private sealed record Teil(int Anfang, int Ende, string Roh, string Wert);

    private static readonly Regex Codeartig = new("^[A-Za-z0-9]{1,3}$", RegexOptions.Compiled);

    /// <summary>
    /// Der Mustervorschlag zur Cursor-Stelle <paramref name="stelle"/>.
    /// </summary>
    /// <returns>
    /// <c>null</c>, wenn die Stelle in keinem Bestandteil hinter der Segmentkennung liegt.
    /// </returns>
    public static Mustervorschlag? Erzeuge(string segment, int stelle, char gruppentrenner, char feldtrenner, char? freigabe,
        EdifactDirectory? verzeichnis = null, EdifactDirectory? dienst = null, bool mitNachsatz = false)
    {
        var gruppen = Zerlege(segment, gruppentrenner, feldtrenner, freigabe);
        var (gruppenIndex, feldIndex) = Finde(gruppen, stelle);
        // -1 means no part matched; 0 is the segment tag, so a cursor on the tag also gives no
        // suggestion.
        if (gruppenIndex <= 0) return null;                             // keine Stelle im Bestand

        // Die zum Satz gehörende Verzeichnisquelle ergibt sich aus der Segmentkennung.
        var kennung = gruppen[0][0].Wert.Trim().ToUpperInvariant();
        // Service segments use the service directory. Without a directory, every filled preceding
        // part becomes *.
        var quelle = EdifactDirectory.IsServiceSegment(kennung) ? dienst : verzeichnis;
        var definition = quelle?.Segment(kennung);

        // Rohwert nur, wo eine Codeliste den Wert zulässt oder der Wert codeartig ist; sonst `*`.
        string Spur(Teil teil, int gruppe, int feld)
        {
            if (teil.Roh.Length == 0) return "";
            string? bestandteil = ElementId(definition, quelle, gruppe, feld);
            // ElementId returns null when quelle is null, so quelle is set here.
            bool bearbeitbar = bestandteil != null && quelle!.CodeList(bestandteil) is { } cl && (cl.Allows(teil.Wert) || Codeartig.IsMatch(teil.Roh));
            return bearbeitbar ? teil.Roh : "*";
        }

        var muster = new StringBuilder(gruppen[0][0].Roh);
        for (int g = 1; g < gruppenIndex; g++)
        {
            var spur = Spur(gruppen[g][0], g, 0);
            // Only a group's first field is judged. If it keeps its raw value, any filled later
            // fields collapse to one *, so ABC:12 becomes ABC:* with ':' as field separator.
            muster.Append(gruppentrenner).Append(spur != "*" && gruppen[g].Skip(1).Any(t => t.Roh.Length > 0)
                ? spur + feldtrenner + "*" : spur);
        }
        muster.Append(gruppentrenner);
        for (int f = 0; f < feldIndex; f++)
            muster.Append(Spur(gruppen[gruppenIndex][f], gruppenIndex, f)).Append(feldtrenner);
        // Groups after the cursor group are never written.
        muster.Append("VALUE");

        // Trailing empties and * are dropped, so A, empty, * leaves only A.
        if (mitNachsatz)
        {
            // Nachfolgende Bestandteile: codeartige Werte bleiben, andere werden `*`, leere bleiben leer;
            // leere Bestandteile und `*` am Ende entfallen.
            var rest = gruppen[gruppenIndex].Skip(feldIndex + 1).Select(t => t.Roh.Length == 0 ? "" : Codeartig.IsMatch(t.Roh) ? t.Roh : "*").ToList();
            while (rest.Count > 0 && rest[^1] is "" or "*") rest.RemoveAt(rest.Count - 1);
            if (rest.Count > 0) muster.Append(feldtrenner).Append(string.Join(feldtrenner, rest));
        }
        return new Mustervorschlag(muster.ToString(), gruppen[gruppenIndex][feldIndex].Wert);
    }

    /// <summary>
    /// Der Vorschlag ohne Segment-Struktur: <c>GET_VALUE (n)</c> für das Feld, in dem die Cursor-Stelle liegt.
    /// </summary>
    public static Mustervorschlag? GetValue(string satz, int stelle, string feldtrenner)
    {
        if (feldtrenner.Length == 0) return new Mustervorschlag("GET_VALUE (1)", satz);
        var felder = satz.Split(feldtrenner);
        int anfang = 0;
        for (int f = 0; f < felder.Length; f++)
        {
            int ende = anfang + felder[f].Length;
            // The end is inclusive, so a cursor on a separator belongs to the field before it. In
            // A+BC+D split at +, position 3 gives GET_VALUE (2) and BC.
            if (stelle >= anfang && stelle <= ende) return new Mustervorschlag($"GET_VALUE ({f + 1})", felder[f]);
            anfang = ende + feldtrenner.Length;
        }
        return null;
    }

    /// <summary>Zerlegt das Segment in Gruppen und Felder – an der Gruppentrennung und an der Feldtrennung.</summary>
    private static List<List<Teil>> Zerlege(string segment, char gruppentrenner, char feldtrenner, char? freigabe)
    {
        var gruppen = new List<List<Teil>> { new() };
        int anfang = 0;

        void Schliesse(int ende)
        {
            string roh = segment[anfang..ende];
            gruppen[^1].Add(new Teil(anfang, ende, roh, Entwerte(roh, freigabe)));
            anfang = ende + 1;
        }

        for (int i = 0; i < segment.Length; i++)
        {
            char c = segment[i];
            // The release character and the character after it are skipped, so an escaped
            // separator never splits a part.
            if (freigabe is { } r && c == r) { i++; continue; }     // das nachfolgende Zeichen gehört zum Text
            if (c == feldtrenner) Schliesse(i);
            else if (c == gruppentrenner) { Schliesse(i); gruppen.Add(new List<Teil>()); }
        }
        // Always closes a last part, so every group holds at least one entry and a trailing
        // separator yields an empty part.
        Schliesse(segment.Length);
        return gruppen;
    }

    /// <summary>In welcher Gruppe und welchem Feld die Stelle liegt; <c>gruppe &lt; 0</c> heißt: nirgends.</summary>
    private static (int gruppe, int feld) Finde(List<List<Teil>> gruppen, int stelle)
    {
        for (int g = 0; g < gruppen.Count; g++)
            for (int f = 0; f < gruppen[g].Count; f++)
                if (stelle >= gruppen[g][f].Anfang && stelle <= gruppen[g][f].Ende) return (g, f);
        return (-1, -1);
    }

    /// <summary>
    /// Kennung des Elements, das laut Segmentdefinition an Gruppe und Feld steht.
    /// </summary>
    private static string? ElementId(SegmentDefinition? definition, EdifactDirectory? quelle, int gruppe, int feld)
    {
        if (definition == null || quelle == null) return null;
        var eintraege = definition.Entries.OrderBy(e => e.Position).ToList();
        // Group 0 is the tag, so group g maps to the g-th entry by position.
        if (gruppe - 1 >= eintraege.Count) return null;
        var eintrag = eintraege[gruppe - 1];
        if (!eintrag.IsComposite) return feld == 0 ? eintrag.ElementId : null;

        var komponenten = quelle.Composite(eintrag.ElementId)?.Entries.OrderBy(e => e.Position).ToList();
        return komponenten != null && feld < komponenten.Count ? komponenten[feld].ElementId : null;
    }

    private static string Entwerte(string text, char? freigabe)
    {
        if (freigabe is not { } r || text.IndexOf(r) < 0) return text;
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            // The release character is dropped and the next one is kept. One at the very end
            // stays, so a?+b gives a+b.
            if (text[i] == r && i + 1 < text.Length) i++;
            sb.Append(text[i]);
        }
        return sb.ToString();
    }
}
