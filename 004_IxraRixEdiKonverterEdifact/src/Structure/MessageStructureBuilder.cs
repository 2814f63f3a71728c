/*
 * Splits a parsed EDIFACT document into messages running from UNH to UNT. It then arranges each
 * message's segments into a tree of segment and group nodes that follows the message definition in
 * the directory. Messages feeds segment lists to Build, which wraps each list in a forward-only
 * SegmentStream and lets the recursive Fill consume matching segments entry by entry, with
 * TriggerTag deciding when a group opens. Matching is greedy and never backtracks. Problems become
 * text findings on the MessageStructure, and segments that cannot be placed are appended flat at
 * the end so none are lost.
 */
using IxraRix.EdiKonverter.Edifact.Directories;

namespace IxraRix.EdiKonverter.Edifact.Structure;

/// <summary>
/// Ordnet eine <see cref="EdifactDocument"/> gegen das Vorschriftenverzeichnis seiner Version.
/// </summary>
public class MessageStructureBuilder
{
    private readonly EdifactDirectory _directory;

    public MessageStructureBuilder(EdifactDirectory directory)
    {
        _directory = directory;
    }

    /// <summary>
    /// Baut alle Nachrichten der Datei — von <c>UNH</c> bis <c>UNT</c>.
    /// </summary>
    public List<MessageStructure> BuildAll(EdifactDocument document) =>
        Messages(document).Select(Build).ToList();

    /// <summary>
    /// Only the first UNH is read: its value at index 1 becomes the message type that selects the
    /// definition, and its value at index 0 the reference. Without a UNH both stay empty.
    /// </summary>
    public MessageStructure Build(IReadOnlyList<EdifactSegment> segments)
    {
        var unh = segments.FirstOrDefault(s => s.Tag == "UNH");
        var type = unh?.Value(1) ?? "";

        var structure = new MessageStructure
        {
            MessageType = type,
            Reference = unh?.Value(0) ?? "",
        };

        var definition = _directory.Message(type);
        // An unknown message type still yields a structure: one finding plus every segment as a
        // flat node in input order.
        if (definition is null)
        {
            structure.Findings.Add(string.Format(Texte.Struktur_ArtFehlt, type, _directory.Release));
            foreach (var s in segments)
            {
                structure.Children.Add(new SegmentNode { Segment = s });
            }

            return structure;
        }

        var stream = new SegmentStream(segments);
        Fill(definition, definition.Entries, stream, structure.Children, structure.Findings, type);

        // Whatever Fill left unconsumed is reported and appended flat. Position is read after
        // Take, so it is 1-based: the segment at index 4 is reported as position 5.
        while (!stream.AtEnd)
        {
            var segment = stream.Take();
            structure.Findings.Add(string.Format(Texte.Struktur_NichtZuzuordnen, type, segment.Tag, stream.Position));
            structure.Children.Add(new SegmentNode { Segment = segment });
        }

        return structure;
    }

    /// <summary>
    /// Arbeitet Einträge gegen den Strom ab.
    /// Gruppen werden erkannt, indem ihr führendes Segment im Strom sichtbar wird;
    /// einfache Segmente, indem ihr Tag der aktuelle ist.
    /// </summary>
    private void Fill(
        MessageDefinition definition,
        List<MessageEntry> entries,
        SegmentStream stream,
        List<StructureNode> container,
        List<string> findings,
        string path)
    {
        // Each entry is tried once, in definition order, and a passed entry is never revisited. A
        // segment that matches no entry at its turn is left for Build to report. Each entry takes
        // up to MaxOccurs consecutive occurrences and stops at the first mismatch or at the end of
        // the stream.
        foreach (var entry in entries)
        {
            var occurrence = 0;
            for (; occurrence < entry.MaxOccurs && !stream.AtEnd; occurrence++)
            {
                if (entry.IsGroup)
                {
                    var group = definition.Group(entry.Tag);
                    if (group is null)
                    {
                        // A group that is referenced but not defined stops this entry with a
                        // finding. Since no occurrence was counted, a mandatory group also gets
                        // the missing-entry finding below.
                        findings.Add(string.Format(Texte.Struktur_GruppeFehlt, path, entry.Tag));
                        break;
                    }

                    var trigger = TriggerTag(definition, group);
                    // A group with no entries has no trigger and so never opens.
                    if (trigger is null || stream.CurrentTag != trigger)
                    {
                        break;
                    }

                    var node = new GroupNode { GroupId = entry.Tag, Occurrence = occurrence + 1 };
                    // The nested path adds the group id and the 1-based occurrence, e.g.
                    // INVOIC/SG2#1 and then INVOIC/SG2#2. The recursive call shares the same
                    // stream, so the group consumes its segments before the outer loop tries the
                    // next occurrence.
                    Fill(definition, group.Entries, stream, node.Children, findings, $"{path}/{entry.Tag}#{occurrence + 1}");
                    container.Add(node);
                }
                else
                {
                    if (stream.CurrentTag != entry.Tag)
                    {
                        break;
                    }

                    container.Add(new SegmentNode { Segment = stream.Take() });
                }
            }

            // Only the absence of any occurrence is reported; having fewer occurrences than
            // MaxOccurs raises nothing.
            if (occurrence == 0 && entry.Mandatory)
            {
                findings.Add(string.Format(Texte.Struktur_PflichtFehlt, path, entry.Tag));
            }
        }
    }

    /// <summary>
    /// Das am weitesten vorn stehende Segment, das eine Gruppe öffnen kann.
    /// </summary>
    private static string? TriggerTag(MessageDefinition definition, SegmentGroup group)
    {
        // Descends through leading groups: if a group starts with SG3 and SG3 starts with NAD,
        // then NAD opens both. An empty group or an undefined inner group yields null.
        var first = group.Entries.FirstOrDefault();
        if (first is null)
        {
            return null;
        }

        if (!first.IsGroup)
        {
            return first.Tag;
        }

        var inner = definition.Group(first.Tag);
        return inner is null ? null : TriggerTag(definition, inner);
    }

    /// <summary>
    /// Zerlegt die Datei an ihren Umschlägen in Nachrichten, ohne sie am Strom abzulesen —
    /// das übernimmt <see cref="Build"/>.
    /// </summary>
    private static IEnumerable<List<EdifactSegment>> Messages(EdifactDocument document)
    {
        // Null means no message is open, so segments before the first UNH, after a UNT, and a UNT
        // without a UNH are dropped. A new UNH closes a still-open message that has no UNT, and an
        // unterminated last message is still yielded at the end.
        List<EdifactSegment>? current = null;

        foreach (var segment in document.Segments)
        {
            if (segment.Tag == "UNH")
            {
                if (current is { Count: > 0 })
                {
                    yield return current;
                }

                current = [];
            }

            current?.Add(segment);

            if (segment.Tag == "UNT" && current is not null)
            {
                yield return current;
                current = null;
            }
        }

        if (current is { Count: > 0 })
        {
            yield return current;
        }
    }

    /// <summary>
    /// Die Segmentfolge einer Nachricht als Strom, der nur nach vorn gelesen wird.
    /// </summary>
    private sealed class SegmentStream(IReadOnlyList<EdifactSegment> segments)
    {
        /// <summary>
        /// Index of the next unread segment. It only grows, so the stream cannot be rewound. Take
        /// does no bounds check, which is why callers test AtEnd or CurrentTag first.
        /// </summary>
        private int _index;

        public bool AtEnd => _index >= segments.Count;

        public string? CurrentTag => AtEnd ? null : segments[_index].Tag;

        public int Position => _index;

        public EdifactSegment Take() => segments[_index++];
    }
}
