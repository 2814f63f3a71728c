namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

public static class Satzordnung
{
    public static List<Vorschlagssatz> Ordne(Inhouselayout layout)
    {
        List<Vorschlagssatz> ergebnis = [];
        // Shared across all records and case-insensitive, so field names are unique in the whole
        // layout.
        HashSet<string> feldnamen = new(StringComparer.OrdinalIgnoreCase);
        foreach (Inhousesatz satz in layout.Saetze)
        {
            // Meanings stay index-aligned with the columns, and the field loop below relies on
            // that.
            List<Bedeutung> bedeutungen = satz.Spalten.Select(Feldbedeutung.Erkenne).ToList();
            // The role is decided on the raw meanings, before context refines them.
            Satzrolle rolle = Rolle(satz, bedeutungen, layout);
            string prefix = Kurz(satz.Kennung);
            bedeutungen = NachZusammenhang(satz, bedeutungen, rolle);
            // In einem Textsatz wird jede unbekannte oder textartige Spalte
            // zum Text des Kopfes bzw. der Position.
            if (rolle is Satzrolle.Kopftext or Satzrolle.Positionstext)
            {
                // This runs after NachZusammenhang, so the text meaning overrides any refinement
                // of these columns.
                Bedeutung textbedeutung = rolle == Satzrolle.Kopftext ? Bedeutung.Kopftext : Bedeutung.Positionstext;
                bedeutungen = bedeutungen
                    .Select(b => b is Bedeutung.Unbekannt or Bedeutung.Kopftext or Bedeutung.Positionstext
                        ? textbedeutung
                        : b)
                    .ToList();
            }
            List<(string Feldname, string Spaltenname, Bedeutung Bedeutung)> felder = [];
            for (int i = 0; i < satz.Spalten.Count; i++)
            {
                string feldname = Feldname(prefix + "-" + satz.Spalten[i], feldnamen);
                felder.Add((feldname, satz.Spalten[i], bedeutungen[i]));
            }

            ergebnis.Add(new Vorschlagssatz(satz.Kennung, Satzname(rolle, satz.Kennung), rolle, felder));
        }

        return ergebnis;
    }

    /// <summary>Rolle des Satzes, geprüft in fester Reihenfolge.</summary>
    private static Satzrolle Rolle(Inhousesatz satz, List<Bedeutung> bedeutungen, Inhouselayout layout)
    {
        // The checks run in this order. An SSCC column makes a package record whatever else the
        // record holds.
        if (bedeutungen.Any(b => b == Bedeutung.Sscc))
        {
            return Satzrolle.Packstueck;
        }

        // A record with both shipment and position meanings falls through to the later checks.
        if (bedeutungen.Any(Feldbedeutung.GehoertZurSendung) && !bedeutungen.Any(Feldbedeutung.GehoertZurPosition))
        {
            return Satzrolle.Sendung;
        }

        bool kennzeichnetPosition = bedeutungen.Any(Feldbedeutung.KennzeichnetPosition);
        // Der Elternsatz: der Satz mit der längsten Kennung, die der Kennung
        // dieses Satzes vorangeht.
        Inhousesatz? eltern = layout.Saetze
            .Where(s => s != satz && satz.Kennung.StartsWith(s.Kennung, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(s => s.Kennung.Length)
            .FirstOrDefault();
        // Ein Satz, der nur Rabatte oder Zuschläge trägt, ist ein Rabatt-
        // oder Zuschlagsatz.
        bool nurWert = bedeutungen.All(b =>
            Feldbedeutung.IstRabatt(b) || Feldbedeutung.IstZuschlag(b) || b == Bedeutung.Unbekannt);
        // The Any check is needed because All is true for a record without columns.
        if (bedeutungen.Any(b => Feldbedeutung.IstRabatt(b) || Feldbedeutung.IstZuschlag(b))
            && !kennzeichnetPosition && nurWert)
        {
            // Ob er zur Position gehört, entscheidet der Eltern- bzw. der
            // vorangehende Satz.
            Inhousesatz? elternsatz = eltern ?? layout.Saetze.TakeWhile(s => s != satz).LastOrDefault();
            bool elternkennzeichnet =
                elternsatz != null && elternsatz.Spalten.Select(Feldbedeutung.Erkenne)
                    .Any(Feldbedeutung.KennzeichnetPosition);
            // A record that mixes discounts and surcharges is treated as a surcharge.
            if (!bedeutungen.Any(Feldbedeutung.IstZuschlag))
            {
                return elternkennzeichnet ? Satzrolle.Positionsrabatt : Satzrolle.Kopfrabatt;
            }

            return elternkennzeichnet ? Satzrolle.Positionszuschlag : Satzrolle.Kopfzuschlag;
        }

        // Die Steuerzeile vereint Satz und Basis ohne Rechnungsbetrag
        // und ohne Kennzeichner eines Artikels.
        if (bedeutungen.Contains(Bedeutung.Steuerbasis) && bedeutungen.Contains(Bedeutung.Steuersatz)
            && !bedeutungen.Contains(Bedeutung.Rechnungsbetrag) && !kennzeichnetPosition)
        {
            return Satzrolle.Steuerzeile;
        }

        // Ein Satz unter einem Elternsatz ist Text: zur Position, wenn er
        // selbst oder sein Elternsatz zur Position gehört, sonst zum Kopf.
        if (eltern != null)
        {
            return bedeutungen.Any(Feldbedeutung.GehoertZurPosition)
                || eltern.Spalten.Select(Feldbedeutung.Erkenne).Any(Feldbedeutung.GehoertZurPosition)
                ? Satzrolle.Positionstext
                : Satzrolle.Kopftext;
        }

        // Ein Abschluss ohne Artikelkennung ist das Ende der Nachricht, ebenso
        // ein letzter Satz mit der Kennung E.
        if (bedeutungen.Any(Feldbedeutung.GehoertZumAbschluss) && !kennzeichnetPosition
            || (satz.Kennung.Equals("E", StringComparison.OrdinalIgnoreCase) && satz == layout.Saetze[^1]))
        {
            return Satzrolle.Ende;
        }

        return kennzeichnetPosition ? Satzrolle.Position : Satzrolle.Kopf;
    }

    /// <summary>Bedeutung nach Zusammenhang: Anschriftteile und USt-Id im
    /// Kopf gehören zur Partei der zuletzt gesehenen GLN; Rabatt-, Zuschlag-,
    /// Steuer-, End- und Positionssätze bekommen ihre eigenen Bedeutungen.</summary>
    private static List<Bedeutung> NachZusammenhang(
        Inhousesatz satz, List<Bedeutung> bedeutungen, Satzrolle rolle)
    {
        List<Bedeutung> ergebnis = new(bedeutungen.Count);
        string? partei = null;
        for (int i = 0; i < bedeutungen.Count; i++)
        {
            Bedeutung bedeutung = bedeutungen[i];
            // Address parts and VAT IDs bind to the nearest GLN to their left. Those before the
            // first GLN keep their meaning.
            if (Feldbedeutung.IstGln(bedeutung))
            {
                partei = Feldbedeutung.Partei(bedeutung);
            }

            // In a header, a tax rate column named "mwst" after a GLN becomes that party's VAT ID,
            // and any other tax rate there becomes SteuersatzVorgabe. In surcharge records a discount amount
            // counts as the surcharge amount.
            ergebnis.Add(rolle switch
            {
                Satzrolle.Kopf when Feldbedeutung.Teil(bedeutung) is { } teil && partei != null =>
                    Feldbedeutung.Anschrift(teil, partei),
                Satzrolle.Kopf when Feldbedeutung.IstUStId(bedeutung) && partei != null =>
                    Feldbedeutung.UStId(partei),
                Satzrolle.Kopf when bedeutung == Bedeutung.Steuersatz =>
                    partei != null && Feldbedeutung.Vereinfache(satz.Spalten[i]) == "mwst"
                        ? Feldbedeutung.UStId(partei)
                        : Bedeutung.SteuersatzVorgabe,
                Satzrolle.Kopfrabatt when bedeutung == Bedeutung.RabattProzent => Bedeutung.KopfrabattProzent,
                Satzrolle.Kopfrabatt when bedeutung == Bedeutung.RabattBetrag => Bedeutung.KopfrabattBetrag,
                Satzrolle.Positionsrabatt when bedeutung == Bedeutung.RabattProzent => Bedeutung.PositionsrabattProzent,
                Satzrolle.Positionsrabatt when bedeutung == Bedeutung.RabattBetrag => Bedeutung.PositionsrabattBetrag,
                Satzrolle.Kopfzuschlag when bedeutung == Bedeutung.ZuschlagProzent => Bedeutung.KopfzuschlagProzent,
                Satzrolle.Kopfzuschlag when bedeutung == Bedeutung.RabattBetrag || bedeutung == Bedeutung.ZuschlagBetrag => Bedeutung.KopfzuschlagBetrag,
                Satzrolle.Positionszuschlag when bedeutung == Bedeutung.ZuschlagProzent => Bedeutung.PositionszuschlagProzent,
                Satzrolle.Positionszuschlag when bedeutung == Bedeutung.RabattBetrag || bedeutung == Bedeutung.ZuschlagBetrag => Bedeutung.PositionszuschlagBetrag,
                Satzrolle.Steuerzeile when bedeutung == Bedeutung.Steuersatz => Bedeutung.SteuerzeileSatz,
                Satzrolle.Steuerzeile when bedeutung == Bedeutung.Steuerbasis => Bedeutung.SteuerzeileBasis,
                Satzrolle.Steuerzeile when bedeutung == Bedeutung.Steuerbetrag => Bedeutung.SteuerzeileBetrag,
                Satzrolle.Ende when bedeutung == Bedeutung.Positionsbetrag => Bedeutung.Warenwert,
                // Im Positionssatz sind Lieferscheinnummer und Lieferdatum
                // die der Position.
                Satzrolle.Position when bedeutung == Bedeutung.Lieferscheinnummer =>
                    Bedeutung.LieferscheinnummerPosition,
                Satzrolle.Position when bedeutung == Bedeutung.Lieferdatum =>
                    Bedeutung.LieferdatumPosition,
                _ => bedeutung,
            });
        }

        return ergebnis;
    }

    private static string Satzname(Satzrolle rolle, string kennung)
    {
        return rolle switch
        {
            Satzrolle.Kopf => "KOPF",
            Satzrolle.Kopftext => "KOPF-TEXT",
            Satzrolle.Sendung => "SENDUNG",
            Satzrolle.Kopfrabatt => "KOPF-RABATT",
            Satzrolle.Positionsrabatt => "POSITION-RABATT",
            Satzrolle.Kopfzuschlag => "KOPF-ZUSCHLAG",
            Satzrolle.Positionszuschlag => "POSITION-ZUSCHLAG",
            Satzrolle.Steuerzeile => "STEUERZEILE",
            Satzrolle.Packstueck => "PACKSTUECK",
            Satzrolle.Position => "POSITION",
            Satzrolle.Positionstext => "POSITION-TEXT",
            Satzrolle.Ende => "ENDE",
            _ => Kurz(kennung),
        };
    }

    private static string Kurz(string kennung)
    {
        string kurz = new(kennung.Where(char.IsLetterOrDigit).ToArray());
        // Only letters and digits are kept, so "k-1" gives "K1". An identifier with neither
        // becomes "SATZ".
        return kurz.Length > 0 ? kurz.ToUpperInvariant() : "SATZ";
    }

    /// <summary>Feldname "KENNUNG-SPALTE" mit vereinfachter Spalte;
    /// doppelte Namen werden nummeriert.</summary>
    private static string Feldname(string vorschlag, HashSet<string> vergeben)
    {
        // The prefix contains no hyphens, so the first part is the prefix and the rest is the
        // column name, with its own hyphens restored.
        string[] teile = vorschlag.Split('-');
        string feldname = (teile[0] + "-"
            + Feldbedeutung.Vereinfache(string.Join("-", teile.Skip(1)))).ToUpperInvariant();
        if (vergeben.Add(feldname))
        {
            return feldname;
        }

        // Numbering starts at 2, so a second "K1-MENGE" becomes "K1-MENGE-2" and a third
        // "K1-MENGE-3". The numbered names are reserved as well.
        for (int i = 2; ; i++)
        {
            if (vergeben.Add($"{feldname}-{i}"))
            {
                return $"{feldname}-{i}";
            }
        }
    }
}
