using IxraRix.EdiKonverter.Edifact.Directories;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Der im Verzeichnis abgelegte Nachrichtenaufbau (MessageDefinition):
/// oberste Ebene, Positionsgruppe (LIN) und Versandgruppe (CPS). Nachrichten
/// ohne Positionsgruppe haben keine Positionsebene; der Kopf reicht dort bis
/// zum Ende der Nachricht.
/// </summary>
public sealed class Nachrichtenaufbau
{
    private readonly List<MessageEntry> _oben;
    private readonly List<MessageEntry> _position;
    private readonly List<MessageEntry> _versand;
    private readonly MessageDefinition _nachricht;
    private readonly int _positionsgruppe;

    public Nachrichtenaufbau(EdifactDirectory verzeichnis, string nachricht)
    {
        _nachricht = verzeichnis.Message(nachricht)
            ?? throw new InvalidOperationException(string.Format(
                Texte.NA_Unbekannt, Verzeichnisse.Ausgabe(verzeichnis), nachricht));
        _oben = _nachricht.Entries;
        // Empty when the message has no LIN group, so every search on the position level returns
        // -1.
        _position = Positionsgruppe(_oben) ?? [];
        _versand = Versandgruppe(_oben);
        // Index of the top-level group that is the LIN group or encloses it. It is -1 when there
        // is none, and the header then runs to the end of the message.
        _positionsgruppe = _oben.FindIndex(e => e.IsGroup && EnthaeltPositionen(e.Tag));
        // SRV, sofern das Verzeichnis den Code in 7143 zulässt oder EN dort
        // nicht kennt; sonst EN.
        Gtinart = verzeichnis.AllowsCode("7143", "SRV") || !verzeichnis.AllowsCode("7143", "EN")
            ? "SRV"
            : "EN";
        System.Collections.Generic.List<SegmentEntry>? imd = verzeichnis.Segment("IMD")?.Entries;
        // Defaults to true when the directory has no IMD or describes fewer than two elements.
        ImdMitMerkmal = imd == null || imd.Count <= 1 || imd[1].IsComposite;
        // Also true when the third element is not a composite the directory knows.
        ImdMitSprache = imd == null || imd.Count <= 2
            || verzeichnis.Composite(imd[2].ElementId) is not { } komposit
            || komposit.Entries.Any(e => e.ElementId == "3453");
    }

    /// <summary>Ob die Nachricht auf oberster Ebene ein UNS-Segment kennt.</summary>
    public bool HatUns => _oben.Any(e => e.Tag == "UNS");

    /// <summary>Die Gtinart des Verbands: SRV oder EN.</summary>
    public string Gtinart { get; }

    /// <summary>True, wenn das zweite IMD-Element zusammengesetzt ist oder
    /// das Verzeichnis das Segment nicht näher beschreibt.</summary>
    public bool ImdMitMerkmal { get; }

    /// <summary>True, wenn die dritte IMD-Komponente das Datenelement 3453
    /// enthält oder das Verzeichnis sie nicht näher beschreibt.</summary>
    public bool ImdMitSprache { get; }

    /// <summary>Position des Segments bzw. der von ihm eröffneten Gruppe auf
    /// der Ebene; -1, wenn der Inhalt darin keinen Platz hat.</summary>
    public int Ordnung(Ebene ebene, string segment)
    {
        return ebene switch
        {
            Ebene.Kopf => Suche(_oben, segment, 0, KopfEnde),
            Ebene.Versand => Suche(_versand, segment, 0, _versand.Count),
            Ebene.Position => Suche(_position, segment, 0, _position.Count),
            _ => Suche(_oben, segment, AbschlussAnfang, _oben.Count),
        };
    }

    /// <summary>True, wenn die Nachricht einen Platz für den Inhalt hat.</summary>
    public bool Hat(Stelle stelle) => Ordnung(stelle.Ebene, stelle.Ordnungssegment) >= 0;

    /// <summary>
    /// Header entries are those before the group that holds the positions.
    /// </summary>
    private int KopfEnde => _positionsgruppe < 0 ? _oben.Count : _positionsgruppe;

    private int AbschlussAnfang
    {
        get
        {
            int uns = _oben.FindIndex(e => e.Tag == "UNS");
            // Without UNS, the closing part starts one past the position group. Without a position
            // group this is Count + 1, so the closing level finds nothing. For example, UNS at
            // index 12 starts the search at 13.
            return uns < 0 ? KopfEnde + 1 : uns + 1;
        }
    }

    /// <summary>Erster Eintrag ab von, der das Segment trägt oder die Gruppe
    /// mit diesem Eröffnungssegment; -1, wenn es bis bis nicht vorkommt.</summary>
    private int Suche(List<MessageEntry> eintraege, string segment, int von, int bis)
    {
        // Math.Min keeps a bound past the end of the list in range.
        for (int i = von; i < Math.Min(bis, eintraege.Count); i++)
        {
            MessageEntry eintrag = eintraege[i];
            if (eintrag.Tag == segment)
            {
                return i;
            }

            // A group is matched only by its first segment. Segments further inside it are not
            // found on this level.
            if (eintrag.IsGroup && _nachricht.Group(eintrag.Tag)?.Entries.FirstOrDefault()?.Tag == segment)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>Die Versandgruppe: die mit CPS eröffnete Gruppe, flach
    /// ausgebreitet.</summary>
    private List<MessageEntry> Versandgruppe(List<MessageEntry> eintraege)
    {
        foreach (MessageEntry eintrag in eintraege.Where(e => e.IsGroup))
        {
            SegmentGroup? gruppe = _nachricht.Group(eintrag.Tag);
            if (gruppe?.Entries.FirstOrDefault()?.Tag == "CPS")
            {
                // Only the first CPS group counts. The indices returned for this level refer to
                // its flattened list.
                return Flach(gruppe.Entries);
            }
        }

        return [];
    }

    private List<MessageEntry> Flach(List<MessageEntry> eintraege)
    {
        List<MessageEntry> ergebnis = [];
        foreach (MessageEntry eintrag in eintraege)
        {
            ergebnis.Add(eintrag);
            // The LIN group stays a single entry, so its segments do not become part of the
            // dispatch level.
            if (eintrag.IsGroup && _nachricht.Group(eintrag.Tag) is { } gruppe
                && gruppe.Entries.FirstOrDefault()?.Tag != "LIN")
            {
                ergebnis.AddRange(Flach(gruppe.Entries));
            }
        }

        return ergebnis;
    }

    /// <summary>Die Einträge der mit LIN eröffneten Gruppe, auch wenn sie
    /// in einer anderen Gruppe steckt.</summary>
    private List<MessageEntry>? Positionsgruppe(List<MessageEntry> eintraege)
    {
        foreach (MessageEntry eintrag in eintraege.Where(e => e.IsGroup))
        {
            SegmentGroup? gruppe = _nachricht.Group(eintrag.Tag);
            if (gruppe == null)
            {
                continue;
            }

            if (gruppe.Entries.FirstOrDefault()?.Tag == "LIN")
            {
                return gruppe.Entries;
            }

            // Depth-first: the first LIN group in directory order wins, however deeply it is
            // nested.
            if (Positionsgruppe(gruppe.Entries) is { } weiter)
            {
                return weiter;
            }
        }

        return null;
    }

    /// <summary>Ob die Gruppe die Positionsgruppe ist oder sie enthält.</summary>
    private bool EnthaeltPositionen(string gruppenId)
    {
        SegmentGroup? gruppe = _nachricht.Group(gruppenId);
        if (gruppe == null)
        {
            return false;
        }

        return gruppe.Entries.FirstOrDefault()?.Tag == "LIN"
            || gruppe.Entries.Any(e => e.IsGroup && EnthaeltPositionen(e.Tag));
    }
}
