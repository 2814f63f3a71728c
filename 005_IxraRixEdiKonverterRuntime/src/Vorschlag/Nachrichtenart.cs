/*
 * Maps each field meaning of the converter to the EDIFACT position it occupies in one message
 * kind, returned as a Stelle with level, segment, qualifier, description and optional group
 * segment. Four fixed kinds (ORDERS, INVOIC, DESADV, ORDRSP) are built as static instances and
 * listed in Alle, where Fuer finds one by id. Stelle first tries address parts and VAT ids, which
 * depend on a party taken from the meaning. It then falls to a switch over the remaining meanings,
 * whose results the kind's flags Bestellbezug, Preise, Versandstufe and Rechnungsbetraege switch
 * on or off. Name and the quantity and delivery-date descriptions are looked up in the Texte
 * resources by key on each access, so they follow Texte.Culture.
 */
namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Beschreibt eine EDIFACT-Nachrichtenart des Konverters. Daraus ergibt
/// sich, an welcher Stelle jede Bedeutung steht.
/// </summary>
public sealed class Nachrichtenart
{
    /// <summary>EDIFACT-Nachrichtentyp, etwa ORDERS.</summary>
    public required string Id { get; init; }

    /// <summary>Angezeigter Name aus den Texten.</summary>
    public string Name => Text(NameText);

    /// <summary>
    /// Resource key for Name, not the name itself; Text looks it up and falls back to the key when
    /// no entry exists.
    /// </summary>
    public required string NameText { get; init; }

    /// <summary>Dokumentcode im BGM.</summary>
    public required string Dokumentcode { get; init; }

    /// <summary>Qualifier der Menge im QTY.</summary>
    public required string Mengenqualifier { get; init; }

    /// <summary>
    /// Resolved from MengenText and used as the description of the QTY stelle for Menge.
    /// </summary>
    public string Mengenbeschreibung => Text(MengenText);

    public required string MengenText { get; init; }

    /// <summary>Qualifier des Lieferdatums.</summary>
    public required string Lieferdatumqualifier { get; init; }

    /// <summary>
    /// Resolved from LieferdatumText and used for the head DTM carrying Lieferdatumqualifier.
    /// </summary>
    public string Lieferdatumbeschreibung => Text(LieferdatumText);

    public required string LieferdatumText { get; init; }

    /// <summary>Nachrichtenfunktion, ORDRSP nutzt 29.</summary>
    public string Funktion { get; init; } = "9";

    /// <summary>Die Bestellung wird über RFF+ON bezogen; ORDERS hat keinen Bezug.</summary>
    public bool Bestellbezug { get; init; } = true;

    /// <summary>Preise, Rabatte und Zuschläge kommen vor; DESADV hat keine.</summary>
    public bool Preise { get; init; } = true;

    /// <summary>Versandangaben wie Packstücke und SSCC, nur bei DESADV.</summary>
    public bool Versandstufe { get; init; }

    /// <summary>
    /// Enables the invoice-only positions: delivery note number and date per item, tax base and tax
    /// lines, and tax and invoice totals; only Invoic sets it.
    /// </summary>
    public bool Rechnungsbetraege { get; init; }

    /// <summary>Leer, wo der Vorgang keine Währung nennt.</summary>
    public string Waehrungsqualifier { get; init; } = "9";

    /// <summary>Aktion je Position; nur ORDRSP nennt eine.</summary>
    public string Positionsaktion { get; init; } = "";

    /// <summary>Kennzeichen je Ausgabe unter ihrer Kennung.</summary>
    public IReadOnlyDictionary<string, string> Kennzeichen { get; init; } =
        new Dictionary<string, string>();

    /// <summary>
    /// Builds the message identifier for an edition, adding the kind's code only when Kennzeichen
    /// has an exact key for it; e.g. Orders with "96A" gives "ORDERS:D:96A:UN:EAN008", while
    /// Ordrsp, which has no codes, gives "ORDRSP:D:96A:UN".
    /// </summary>
    public string Nachrichtenkennung(string ausgabe) =>
        Kennzeichen.TryGetValue(ausgabe, out var kennzeichen)
            ? $"{Id}:D:{ausgabe}:UN:{kennzeichen}"
            : $"{Id}:D:{ausgabe}:UN";

    /// <summary>Die Stelle, an der die Bedeutung steht, oder keine.</summary>
    public Stelle? Stelle(Bedeutung bedeutung)
    {
        // Address parts are resolved before anything else; when Feldbedeutung yields a part but no
        // party, Adresse returns null and the meaning still goes on to the VAT check and the
        // switch.
        if (Feldbedeutung.Teil(bedeutung) is { } teil
            && Adresse(teil, Feldbedeutung.Partei(bedeutung)) is { } adresse)
            return adresse;
        // A VAT id meaning without a party likewise falls through instead of returning early.
        if (Feldbedeutung.IstUStId(bedeutung)
            && UStId(Feldbedeutung.Partei(bedeutung)) is { } ustId)
            return ustId;

        // A null result from a conditional case means the meaning has no position in this kind:
        // Preise gates prices, discounts, surcharges, tax rate and goods value, Rechnungsbetraege
        // gates the invoice amounts, and Versandstufe gates the packing data. The optional fifth
        // argument names the segment heading the group, which Stelle.Ordnungssegment uses instead
        // of the segment.
        switch (bedeutung)
        {
            case Bedeutung.Belegnummer:
                return Beleg;

            // Der Code 351 steht für die Lieferscheinnummer selbst.
            case Bedeutung.Lieferscheinnummer:
                // For Desadv, whose code is 351, this yields the BGM stelle; every other built-in
                // kind gets RFF+DQ in the head.
                return Dokumentcode == "351"
                    ? Beleg
                    : new(Ebene.Kopf, "RFF", "DQ", Texte.S_Lieferscheinnummer);

            case Bedeutung.LieferscheinnummerPosition:
                return Rechnungsbetraege ? new(Ebene.Position, "RFF", "DQ",
                    Texte.S_LieferscheinPosition) : null;
            case Bedeutung.LieferdatumPosition:
                return Rechnungsbetraege ? new(Ebene.Position, "DTM", "171",
                    Texte.S_LieferdatumPosition, "RFF") : null;

            case Bedeutung.Bestellnummer:
                // Without an order reference (Orders), the document's own BGM number is the order
                // number; the other kinds read it from RFF+ON.
                return Bestellbezug
                    ? new(Ebene.Kopf, "RFF", "ON", Texte.S_Bestellbezug)
                    : Beleg;

            case Bedeutung.Belegdatum:
                return new(Ebene.Kopf, "DTM", "137", Texte.S_Belegdatum);
            case Bedeutung.Bestelldatum:
                // With a reference, the order date is DTM+171 within the RFF group; for Orders it
                // coincides with the document date DTM+137.
                return Bestellbezug
                    ? new(Ebene.Kopf, "DTM", "171", Texte.S_Bestelldatum, "RFF")
                    : new(Ebene.Kopf, "DTM", "137", Texte.S_Belegdatum);
            case Bedeutung.Lieferdatum:
                return new(Ebene.Kopf, "DTM", Lieferdatumqualifier,
                    Lieferdatumbeschreibung);
            case Bedeutung.Versanddatum:
                return Versandstufe ? new(Ebene.Kopf, "DTM", "11",
                    Texte.S_Versanddatum) : null;

            case Bedeutung.GlnKaeufer:
                return new(Ebene.Kopf, "NAD", "BY", Texte.S_GlnBY);
            case Bedeutung.GlnLieferanschrift:
                return new(Ebene.Kopf, "NAD", "DP", Texte.S_GlnDP);
            case Bedeutung.GlnLieferant:
                return new(Ebene.Kopf, "NAD", "SU", Texte.S_GlnSU);
            case Bedeutung.GlnRechnungsempfaenger:
                return new(Ebene.Kopf, "NAD", "IV", Texte.S_GlnIV);

            case Bedeutung.Waehrung:
                // Only the emptiness of Waehrungsqualifier matters here, so Desadv gets no
                // currency; the CUX qualifier of the stelle is 2 for every other kind.
                return Waehrungsqualifier.Length > 0
                    ? new(Ebene.Kopf, "CUX", "2", Texte.S_Waehrung) : null;
            case Bedeutung.Kopftext:
                return new(Ebene.Kopf, "FTX", "ACI", Texte.S_Kopftext);

            case Bedeutung.Positionsnummer:
                // Position number and GTIN both sit in LIN with an empty qualifier and differ only
                // in description, so Kurz shows plain "LIN" for both.
                return new(Ebene.Position, "LIN", "", Texte.S_Positionsnummer);
            case Bedeutung.Gtin:
                return new(Ebene.Position, "LIN", "", Texte.S_Gtin);
            case Bedeutung.Artikelnummer:
                return new(Ebene.Position, "PIA", "1", Texte.S_Artikelnummer);
            case Bedeutung.Artikelbezeichnung:
                return new(Ebene.Position, "IMD", "", Texte.S_Artikelbezeichnung);
            case Bedeutung.Menge:
                // Menge and Einheit share the kind's QTY qualifier, e.g. QTY+47 for Invoic and
                // QTY+113 for Ordrsp.
                return new(Ebene.Position, "QTY", Mengenqualifier,
                    Mengenbeschreibung);
            case Bedeutung.Einheit:
                return new(Ebene.Position, "QTY", Mengenqualifier,
                    Texte.S_Mengeneinheit);
            case Bedeutung.Positionstext:
                return new(Ebene.Position, "FTX", "LIN", Texte.S_Positionstext);
            case Bedeutung.Preis:
                return Preise ? new(Ebene.Position, "PRI", "AAA",
                    Texte.S_Preis) : null;
            case Bedeutung.Positionsbetrag:
                return new(Ebene.Position, "MOA", "203", Texte.S_Positionsbetrag);

            case Bedeutung.Steuersatz:
                return Preise ? new(Ebene.Position, "TAX", "7",
                    Texte.S_Steuersatz) : null;

            case Bedeutung.KopfrabattProzent:
                return Preise ? new(Ebene.Kopf, "PCD", "1",
                    Texte.S_KopfrabattProzent, "ALC") : null;
            case Bedeutung.KopfrabattBetrag:
                return Preise ? new(Ebene.Kopf, "MOA", "204",
                    Texte.S_KopfrabattBetrag, "ALC") : null;
            case Bedeutung.PositionsrabattProzent:
                return Preise ? new(Ebene.Position, "PCD", "1",
                    Texte.S_PositionsrabattProzent, "ALC") : null;
            case Bedeutung.PositionsrabattBetrag:
                return Preise ? new(Ebene.Position, "MOA", "204",
                    Texte.S_PositionsrabattBetrag, "ALC") : null;
            case Bedeutung.KopfzuschlagProzent:
                return Preise ? new(Ebene.Kopf, "PCD", "2",
                    Texte.S_KopfzuschlagProzent, "ALC") : null;
            case Bedeutung.KopfzuschlagBetrag:
                return Preise ? new(Ebene.Kopf, "MOA", "23",
                    Texte.S_KopfzuschlagBetrag, "ALC") : null;
            case Bedeutung.PositionszuschlagProzent:
                return Preise ? new(Ebene.Position, "PCD", "2",
                    Texte.S_PositionszuschlagProzent, "ALC") : null;
            case Bedeutung.PositionszuschlagBetrag:
                return Preise ? new(Ebene.Position, "MOA", "23",
                    Texte.S_PositionszuschlagBetrag, "ALC") : null;

            case Bedeutung.Lieferbedingung:
                return new(Ebene.Kopf, "TOD", "6", Texte.S_Lieferbedingung);

            case Bedeutung.Steuerbasis:
                return Rechnungsbetraege ? new(Ebene.Abschluss, "MOA", "125",
                    Texte.S_Steuerbasis) : null;
            case Bedeutung.SteuerzeileSatz:
                return Rechnungsbetraege ? new(Ebene.Abschluss, "TAX", "7",
                    Texte.S_SteuerzeileSatz) : null;
            case Bedeutung.SteuerzeileBasis:
                // Tax line base and amount use the same MOA codes as the totals but carry TAX as
                // their group segment, whereas the totals have none.
                return Rechnungsbetraege ? new(Ebene.Abschluss, "MOA", "125",
                    Texte.S_SteuerzeileBasis, "TAX") : null;
            case Bedeutung.SteuerzeileBetrag:
                return Rechnungsbetraege ? new(Ebene.Abschluss, "MOA", "124",
                    Texte.S_SteuerzeileBetrag, "TAX") : null;
            case Bedeutung.AnzahlPositionen:
                return new(Ebene.Abschluss, "CNT", "2", Texte.S_AnzahlPositionen);
            case Bedeutung.Warenwert:
                return Preise ? new(Ebene.Abschluss, "MOA", "79",
                    Texte.S_Warenwert) : null;
            case Bedeutung.Steuerbetrag:
                return Rechnungsbetraege ? new(Ebene.Abschluss, "MOA", "124",
                    Texte.S_Steuerbetrag) : null;
            case Bedeutung.Rechnungsbetrag:
                return Rechnungsbetraege ? new(Ebene.Abschluss, "MOA", "77",
                    Texte.S_Rechnungsbetrag) : null;

            case Bedeutung.AnzahlPackstuecke:
                // Packing data is placed on the Versand level, while batch number and best-before
                // date below are at position level despite also requiring Versandstufe.
                return Versandstufe ? new(Ebene.Versand, "PAC", "",
                    Texte.S_AnzahlPackstuecke) : null;
            case Bedeutung.SendungBrutto:
                return Versandstufe ? new(Ebene.Versand, "MEA", "AAB",
                    Texte.S_SendungBrutto, "PAC") : null;
            case Bedeutung.SendungNetto:
                return Versandstufe ? new(Ebene.Versand, "MEA", "AAA",
                    Texte.S_SendungNetto, "PAC") : null;
            case Bedeutung.Sscc:
                return Versandstufe ? new(Ebene.Versand, "GIN", "BJ",
                    Texte.S_Sscc, "PCI") : null;
            case Bedeutung.Bruttogewicht:
                return Versandstufe ? new(Ebene.Versand, "MEA", "AAB",
                    Texte.S_Bruttogewicht, "PAC") : null;
            case Bedeutung.Nettogewicht:
                return Versandstufe ? new(Ebene.Versand, "MEA", "AAA",
                    Texte.S_Nettogewicht, "PAC") : null;
            case Bedeutung.Losnummer:
                return Versandstufe ? new(Ebene.Position, "GIN", "BX",
                    Texte.S_Losnummer, "PCI") : null;
            case Bedeutung.Mindesthaltbarkeit:
                return Versandstufe ? new(Ebene.Position, "DTM", "361",
                    Texte.S_Mindesthaltbarkeit, "PCI") : null;
        }

        // Reached by meanings the switch does not list, including address and VAT id meanings
        // whose party is null.
        return null;
    }

    /// <summary>
    /// Built anew on each access: BGM with the document code as qualifier, e.g. BGM+220 for Orders,
    /// described by S_Beleg formatted with the localized Name.
    /// </summary>
    private Stelle Beleg => new(Ebene.Kopf, "BGM", Dokumentcode,
        string.Format(Texte.S_Beleg, Name));

    /// <summary>
    /// Head-level NAD stelle whose qualifier is the party code itself; the description joins the
    /// part text and the party text with a space.
    /// </summary>
    private static Stelle? Adresse(Adressteil teil, string? partei)
    {
        if (partei is null) return null;
        return new(Ebene.Kopf, "NAD", partei,
            $"{Teiltext(teil)} {Feldbedeutung.ParteiText(partei)}");
    }

    /// <summary>
    /// Any part other than the four named maps to the country text.
    /// </summary>
    private static string Teiltext(Adressteil teil) => teil switch
    {
        Adressteil.Name => Texte.V_TeilName,
        Adressteil.Strasse => Texte.V_TeilStrasse,
        Adressteil.Plz => Texte.V_TeilPlz,
        Adressteil.Ort => Texte.V_TeilOrt,
        _ => Texte.V_TeilLand
    };

    /// <summary>
    /// The VAT id is RFF+VA in the head, grouped under the party's NAD.
    /// </summary>
    private static Stelle? UStId(string? partei)
    {
        if (partei is null) return null;
        return new(Ebene.Kopf, "RFF", "VA",
            string.Format(Texte.V_UStId, Feldbedeutung.ParteiText(partei)), "NAD");
    }

    /// <summary>
    /// Looks the key up under Texte.Culture; a missing entry yields the key itself instead of null.
    /// </summary>
    private static string Text(string? schluessel) =>
        Texte.ResourceManager.GetString(schluessel!, Texte.Culture) ?? schluessel!;

    public override string ToString() => $"{Id} ({Name})";

    /// <summary>
    /// No order reference, so order number and order date resolve to BGM and DTM+137; codes exist
    /// for editions 96A and 01B only.
    /// </summary>
    public static readonly Nachrichtenart Orders = new()
    {
        Id = "ORDERS",
        NameText = nameof(Texte.Art_Orders),
        Dokumentcode = "220",
        Mengenqualifier = "21",
        MengenText = nameof(Texte.Art_OrdersMenge),
        Lieferdatumqualifier = "2",
        LieferdatumText = nameof(Texte.Art_Liefertermin),
        Bestellbezug = false,
        Kennzeichen = new Dictionary<string, string>
        {
            ["96A"] = "EAN008",
            ["01B"] = "EAN010"
        }
    };

    /// <summary>
    /// The only kind with invoice amounts; its Waehrungsqualifier is 4 instead of the default 9.
    /// </summary>
    public static readonly Nachrichtenart Invoic = new()
    {
        Id = "INVOIC",
        NameText = nameof(Texte.Art_Invoic),
        Dokumentcode = "380",
        Mengenqualifier = "47",
        MengenText = nameof(Texte.Art_InvoicMenge),
        Lieferdatumqualifier = "35",
        LieferdatumText = nameof(Texte.Art_InvoicLieferdatum),
        Rechnungsbetraege = true,
        Waehrungsqualifier = "4",
        Kennzeichen = new Dictionary<string, string>
        {
            ["96A"] = "EAN008",
            ["01B"] = "EAN011"
        }
    };

    /// <summary>
    /// Document code 351 makes the delivery note number the BGM number; no prices and an empty
    /// Waehrungsqualifier drop all price, discount and currency positions.
    /// </summary>
    public static readonly Nachrichtenart Desadv = new()
    {
        Id = "DESADV",
        NameText = nameof(Texte.Art_Desadv),
        Dokumentcode = "351",
        Mengenqualifier = "12",
        MengenText = nameof(Texte.Art_DesadvMenge),
        Lieferdatumqualifier = "17",
        LieferdatumText = nameof(Texte.Art_DesadvLieferdatum),
        Versandstufe = true,
        Preise = false,
        Waehrungsqualifier = "",
        Kennzeichen = new Dictionary<string, string>
        {
            ["96A"] = "EAN005",
            ["01B"] = "EAN007"
        }
    };

    /// <summary>
    /// Keeps the defaults for Bestellbezug, Preise and currency; with an empty Kennzeichen its
    /// message identifier never has a fifth part.
    /// </summary>
    public static readonly Nachrichtenart Ordrsp = new()
    {
        Id = "ORDRSP",
        NameText = nameof(Texte.Art_Ordrsp),
        Dokumentcode = "231",
        Funktion = "29",
        Positionsaktion = "5",
        Mengenqualifier = "113",
        MengenText = nameof(Texte.Art_OrdrspMenge),
        Lieferdatumqualifier = "2",
        LieferdatumText = nameof(Texte.Art_Liefertermin)
    };

    /// <summary>
    /// Fixed order in which Fuer searches; the ids are distinct, so the first match is the only
    /// one.
    /// </summary>
    public static IReadOnlyList<Nachrichtenart> Alle { get; } =
        [Orders, Invoic, Desadv, Ordrsp];

    /// <summary>
    /// Case-insensitive id lookup, e.g. "desadv" finds Desadv; an unknown id yields null.
    /// </summary>
    public static Nachrichtenart? Fuer(string id) =>
        Alle.FirstOrDefault(a => a.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
}
