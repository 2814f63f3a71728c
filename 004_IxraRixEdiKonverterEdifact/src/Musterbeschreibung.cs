/*
 * Explains a segment pattern such as NAD+SU+VALUE::9 line by line against an EdifactDirectory.
 * Erklaere marks the first standalone VALUE and splits the pattern on plain + and :, not on any
 * advice. It then looks up the segment and walks the pattern positions against the definition's
 * entries sorted by Position. Each value goes to Beschreibe, which resolves the name, the
 * placeholder hint, the wildcard or a code-list lookup. Segment lists a definition's entries with
 * their mandatory flag. Both go through Quelle, so service segments need the service directory.
 */
using System.Text;
using System.Text.RegularExpressions;

using IxraRix.EdiKonverter.Edifact.Directories;

namespace IxraRix.EdiKonverter.Edifact;

/// <summary>
/// Beschreibt ein Segmentmuster in Worten, Stelle für Stelle, mit den Angaben eines Verzeichnisses.
/// </summary>
public static class Musterbeschreibung
{
    // Steht für eine Wertstelle, nachdem sie im Muster ersetzt wurde.
    private const char Wertstelle = '\u0001';

    // VALUE als eigenes Wort, in beliebiger Schreibweise, kennzeichnet eine Wertstelle.
    private static readonly Regex Wert = new(@"(?<![A-Za-z0-9_\-])VALUE(?![A-Za-z0-9_\-])", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>Der Hinweis, der bei einer Wertstelle ausgegeben wird.</summary>
    public static string Lesehinweis => Texte.Lesehinweis;

    /// <summary>Beschreibt ein Muster. Dienstsegmente werden im Dienstverzeichnis nachgeschlagen.</summary>
    public static string Erklaere(string muster, EdifactDirectory verzeichnis, EdifactDirectory? dienst = null)
    {
        var sb = new StringBuilder(muster).AppendLine();

        // Die Wertstelle wird vor dem Trennen ersetzt.
        var elemente = Wert.Replace(muster, Wertstelle.ToString(), 1).Split('+', StringSplitOptions.None);

        // Trimmed and upper-cased, so a pattern starting with " nad" finds NAD.
        var kennung = elemente[0].Trim().ToUpperInvariant();

        var herkunft = Quelle(kennung, verzeichnis, dienst);

        var definition = herkunft?.Segment(kennung);

        // Also reached for a service segment when no service directory was passed, since Quelle
        // then yields null.
        if (definition == null)
            return sb.Append(string.Format(Texte.Muster_SegmentUnbekannt, kennung, verzeichnis.Release)).ToString();

        sb.AppendLine(string.Format(Texte.Muster_Segment, kennung, definition.Name));

        var vorgesehen = definition.Entries.OrderBy(entry => entry.Position).ToList();

        // Index 0 is the tag, so pattern position s pairs with sorted entry s-1; for
        // NAD+SU+VALUE::9, s=1 is [SU] and s=2 is [marker, "", 9].
        for (var s = 1; s < elemente.Length; s++)
        {
            var teile = elemente[s].Split(':', StringSplitOptions.None);

            // Leere Datenelemente werden übergangen.
            if (teile.All(teil => teil.Length == 0))
                continue;

            if (s > vorgesehen.Count)
            {
                sb.AppendLine("  " + string.Format(Texte.Muster_StelleNichtVorgesehen, s));

                continue;
            }

            var entry = vorgesehen[s - 1];

            // A simple element describes only its first part; any further parts are flagged rather
            // than described.
            if (!entry.IsComposite)
            {
                sb.AppendLine($"  {s}. {Beschreibe(entry.ElementId, teile[0], herkunft)}");

                // Ein einfaches Datenelement hat keine Komponenten.
                if (teile.Length > 1)
                    sb.AppendLine("     " + Texte.Muster_KeineTeile);
            }
            else
            {
                var komposit = herkunft?.Composite(entry.ElementId);

                // An unknown composite leaves this list empty, so each non-empty component is then
                // reported as not provided.
                var erwartet = komposit?.Entries.OrderBy(teil => teil.Position).ToList() ?? new List<CompositeEntry>();

                sb.AppendLine($"  {s}. {entry.ElementId} {komposit?.Name}".TrimEnd());

                // Empty components are skipped but still advance c, so in VALUE::9 the 9 is
                // checked as the third component.
                for (var c = 0; c < teile.Length; c++)
                {
                    if (teile[c].Length == 0)
                        continue;

                    sb.AppendLine(c < erwartet.Count ? $"       {c + 1}. {Beschreibe(erwartet[c].ElementId, teile[c], herkunft)}" : "       " + string.Format(Texte.Muster_TeilNichtVorgesehen, c + 1));
                }
            }
        }

        return sb.ToString().TrimEnd();
    }

    /// <summary>Beschreibt ein einzelnes Segment mit den Merkmalen des Verzeichnisses.</summary>
    public static string? Segment(string kennung, EdifactDirectory verzeichnis, EdifactDirectory? dienst = null)
    {
        kennung = kennung.Trim().ToUpperInvariant();

        var herkunft = Quelle(kennung, verzeichnis, dienst);

        var definition = herkunft?.Segment(kennung);

        if (definition == null)
            return null;

        var sb = new StringBuilder(string.Format(Texte.Muster_Segment, kennung, definition.Name)).AppendLine();

        var position = 0;

        foreach (var entry in definition.Entries.OrderBy(teil => teil.Position))
        {
            // Numbering counts entries in sorted order and does not print the Position values
            // themselves.
            position++;
            var name = entry.IsComposite ? herkunft.Composite(entry.ElementId)?.Name : herkunft.Element(entry.ElementId)?.Name;

            sb.AppendLine($"  {position}. {entry.ElementId} {name}{(entry.Mandatory ? "  " + Texte.Muster_Pflicht : "")}");
        }

        return sb.ToString().TrimEnd();
    }

    // Dienstsegmente werden im Dienstverzeichnis nachgeschlagen.
    private static EdifactDirectory? Quelle(string kennung, EdifactDirectory verzeichnis, EdifactDirectory? dienst)
        => EdifactDirectory.IsServiceSegment(kennung) ? dienst : verzeichnis;

    private static string Beschreibe(string elementId, string inhalt, EdifactDirectory quelle)
    {
        // An element missing from the directory leaves just its ID, as TrimEnd removes the
        // trailing space.
        var name = (elementId + " " + quelle.Element(elementId)?.Name).TrimEnd();

        if (inhalt.Contains(Wertstelle))
            return name + "   " + Lesehinweis;

        if (inhalt == "*")
            return string.Format(Texte.Muster_Beliebig, name);

        var liste = quelle.CodeList(elementId);

        var code = liste?.Value(inhalt);

        // Without a code list the raw value is shown as is; with one, an unknown value gets the
        // not-in-list message.
        if (code == null)
            return liste == null ? name + " = " + inhalt : string.Format(Texte.Muster_NichtInCodeliste, name, inhalt);

        return $"{name} = {inhalt} ({code.Name})";
    }
}

/// <summary>
/// Ein Muster mit seinem Wert.
/// </summary>
public sealed record Mustervorschlag(string Muster, string Wert);
