/*
 * Generates the text of a transformation definition that converts an inhouse delimited file, with
 * its record type in the first column, into an EANCOM interchange. Erzeuge builds a
 * Vorschlagsplan, and Schreibe appends the header comment and the GLOBAL, SOURCE, TARGET, START,
 * RUN and END sections to one StringBuilder in that order. Lauf, Zielsegmente and Ende each build
 * a Ziele from the plan, which maps every target field name to the first meaning and position that
 * fills it. Hat, Von and Ordnung on that map decide which records, statements and segments appear
 * and in what order. The generated RUN code keeps the flags TMP-KOPF-OFFEN, TMP-POS-OFFEN and
 * TMP-BELEG-OFFEN, so header, line and summary segments are written only when a later record, the
 * end record or the end of file closes them.
 */
using System.Text;
using IxraRix.EdiKonverter.Edifact.Directories;
using static IxraRix.EdiKonverter.Runtime.Vorschlag.Satzrolle;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Schreibt aus einem <see cref="Vorschlagsplan"/> eine Transformationsdefinition
/// vom Inhouse-Format nach EANCOM. Hinweise zu den Spalten erscheinen als Kommentare.
/// </summary>
public static class InhouseNachEdifact
{
    /// <summary>Das Verzeichnis, wenn keines übergeben wird.</summary>
    public const string Verzeichnis = "01B";

    /// <summary>Die feste Zeile der Austauschsyntax.</summary>
    private const string Una = "UNA:+.? '";

    /// <summary>
    /// Indentation units for nested generated statements. Setze subtracts the indentation length
    /// from its padding width, so deeper lines still align their "=".
    /// </summary>
    private const string Ein1 = "   ";
    private const string Ein2 = "      ";

    /// <summary>
    /// A quoted empty literal, passed to Feld as the preset for numeric target fields: tax rate,
    /// percentages, amounts and weights.
    /// </summary>
    private const string Leer = "\"\"";

    /// <summary>
    /// Erzeugt den Dateitext der Transformationsdefinition.
    /// </summary>
    public static Vorschlagsergebnis Erzeuge(
        Nachrichtenart art,
        string beschreibung,
        EdifactDirectory? verzeichnis = null)
    {
        // Without an explicit directory, the one named by the Verzeichnis constant is looked up.
        var plan = new Vorschlagsplan(art, beschreibung, verzeichnis ?? Verzeichnisse.Fuer(Verzeichnis));
        // The plan is complete before Schreibe reads it; Ergebnis pairs the finished text with the
        // plan's result data.
        return plan.Ergebnis(Schreibe(plan));
    }

    /// <summary>
    /// Baut den Text der Definition aus Kopf, GLOBAL, SOURCE, TARGET, START, RUN
    /// und END zusammen.
    /// </summary>
    private static string Schreibe(Vorschlagsplan plan)
    {
        var text = new StringBuilder();
        // Each helper only appends, so the call order here is the order of the sections in the
        // file.
        Kopfkommentar(text, plan);
        Global(text, plan);
        Quelle(text, plan);
        Zielsegmente(text, plan);
        Start(text);
        Lauf(text, plan);
        Ende(text, plan);
        return text.ToString();
    }

    /// <summary>
    /// Der Kommentarkopf mit Nachrichtenart, Ausgabe und Ablauf.
    /// </summary>
    private static void Kopfkommentar(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine("*---------------------------------------------------------------------------");
        text.AppendLine($"* Outbound: Inhouse -> EANCOM {plan.Art.Id} ({plan.Art.Name})");
        text.AppendLine("*");
        Mehrzeilig.Zeilen(text, string.Format(Texte.IE_Kopf, plan.Ausgabe));
        text.AppendLine("*");
        Mehrzeilig.Zeilen(text, Texte.IE_Ablauf);
        text.AppendLine("*");
        text.AppendLine(Texte.IE_Gln);
        // The extra note is added only when the message type has no Kennzeichen entry for the
        // chosen output. It is formatted with the type id and the output.
        if (!plan.Art.Kennzeichen.ContainsKey(plan.Ausgabe))
        {
            text.AppendLine("*");
            Mehrzeilig.Zeilen(text, string.Format(Texte.IE_Kennzeichen, plan.Art.Id, plan.Ausgabe));
        }
        text.AppendLine("*---------------------------------------------------------------------------");
    }

    /// <summary>
    /// Die globalen Einstellungen: Dezimalzeichen, Prüfung, Zeichenlisten und Vorlagen.
    /// </summary>
    private static void Global(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine("::GLOBAL-CONF");
        text.AppendLine(":  DECIMAL-MARK = \".\"");
        Mehrzeilig.Zeilen(text, Texte.IE_Validate);
        text.AppendLine(":  VALIDATE = \"ON\"");
        text.AppendLine(Texte.IE_Freigabe);
        // The two lists pair up by position: each inhouse separator maps to the same character
        // preceded by '?'. TRANSLATE in Zuweisungen uses them on free-text fields.
        text.AppendLine(":  CHAR-LIST.INHOUSE-ZEICHEN = \"?\", \"'\", \"+\", \":\"");
        text.AppendLine(":  CHAR-LIST.EDIFACT-ZEICHEN = \"??\", \"?'\", \"?+\", \"?:\"");
        Mehrzeilig.Zeilen(text, Texte.IE_Trennzeichen);
        // The UNA field takes the fixed Una constant. The SEG-UNA record in TARGET consists of
        // this template only.
        text.AppendLine($":  TEMPLATE ~~UNA        FIELD.UNA.X9          = \"{Una}\"");
        text.AppendLine(":  TEMPLATE ~~SEG-END    FIELD.SEG-ENDE.X1.TRIM   = X\"27\"");
        text.AppendLine(":  TEMPLATE ~~TEXT       FIELD.TEXT.X40.TRIM");
        // The template holds "+" and the message identifier for the output. SEG-UNH places it
        // after UNH-NR, giving UNH+<nr>+<identifier>.
        text.AppendLine($":  TEMPLATE ~~NACHRICHT  FIELD.NACHRICHT.X30.TRIM = \"+{plan.Art.Nachrichtenkennung(plan.Ausgabe)}\"");
        text.AppendLine();
    }

    /// <summary>
    /// Die Quelle: Satz- und Feldtrenner, die Satzart in der ersten Spalte und
    /// gegebenenfalls die Tabelle der Steuerzeilen.
    /// </summary>
    private static void Quelle(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine("::SOURCE-CONF");
        text.AppendLine(":  RECORD-DELIMITER = X\"0D0A\"");
        // The field delimiter comes from the plan's layout. The record delimiter is fixed.
        text.AppendLine($":  FIELD-DELIMITER  = \"{plan.Layout.Feldtrenner}\"");
        text.AppendLine(":  RECORD.S-SATZ");
        text.AppendLine(Texte.IE_ErsteSpalte);
        // S-ART is the first column, and every RUN block compares against it. For this reason
        // Zuweisungen reads inhouse values from column 2 onward.
        text.AppendLine(":     FIELD.S-ART.X6");
        // The temporary table exists only when the plan has a tax-line record. Steuerzeilenblock
        // inserts into it, and Steuerzeilen reads it back per message through TS-NR.
        if (plan.Satz(Steuerzeile) != null)
        {
            text.AppendLine(Texte.IE_Steuerzeilen);
            text.AppendLine(":  TEMP-TABLE.STEUERZEILEN");
            text.AppendLine(":     FIELD.TS-NR.Z6.TRIM");
            text.AppendLine(":     FIELD.TS-SATZ.Z6(2).TRIM");
            text.AppendLine(":     FIELD.TS-BASIS.Z18(2).TRIM");
            text.AppendLine(":     FIELD.TS-BETRAG.Z18(2).TRIM");
        }
        text.AppendLine();
    }

    /// <summary>
    /// Der Name des Zielfelds, das ein Inhouse-Feld an seiner Stelle füllt.
    /// </summary>
    private static string Zielfeld(Bedeutung bedeutung, Stelle stelle) => stelle.Segment switch
    {
        // Kopfebene
        "BGM" => "BGM-NR",
        "DTM" when bedeutung is Bedeutung.Mindesthaltbarkeit => "DTM-361",
        "DTM" when bedeutung is Bedeutung.LieferdatumPosition => "DTM-171-POS",
        "DTM" => "DTM-" + stelle.Qualifier,
        "RFF" when bedeutung is Bedeutung.LieferscheinnummerPosition => "RFF-DQ-POS",
        "RFF" when Feldbedeutung.IstUStId(bedeutung) => "NAD-" + Feldbedeutung.Partei(bedeutung) + "-UST",
        "RFF" => "RFF-" + stelle.Qualifier + "-NR",
        "NAD" => Feldbedeutung.Teil(bedeutung) is { } teil
            ? $"NAD-{stelle.Qualifier}-{teil.ToString().ToUpperInvariant()}"
            : $"NAD-{stelle.Qualifier}-GLN",
        "CUX" => "CUX-WAEHRUNG",
        "FTX" => stelle.Ebene == Ebene.Kopf ? "FTX-KOPF-TEXT" : "FTX-POS-TEXT",
        // Positionsebene
        "LIN" when bedeutung is Bedeutung.Gtin => "LIN-GTIN",
        "LIN" => "LIN-POSNR",
        "PIA" => "PIA-ARTNR",
        "IMD" => "IMD-TEXT",
        "QTY" when bedeutung is Bedeutung.Einheit => "QTY-EINHEIT",
        "QTY" => "QTY-MENGE",
        "TAX" when bedeutung is Bedeutung.SteuerzeileSatz => "TS-SATZ",
        "TAX" => "TAX-SATZ",
        "MOA" when bedeutung is Bedeutung.KopfrabattBetrag => "MOA-204-KOPF",
        "MOA" when bedeutung is Bedeutung.PositionsrabattBetrag => "MOA-204-POS",
        "MOA" when bedeutung is Bedeutung.KopfzuschlagBetrag => "MOA-23-KOPF",
        "MOA" when bedeutung is Bedeutung.PositionszuschlagBetrag => "MOA-23-POS",
        "MOA" when bedeutung is Bedeutung.SteuerzeileBasis => "TS-BASIS",
        "MOA" when bedeutung is Bedeutung.SteuerzeileBetrag => "TS-BETRAG",
        "MOA" => "MOA-" + stelle.Qualifier,
        "PRI" => "PRI-PREIS",
        "PCD" when bedeutung is Bedeutung.KopfrabattProzent => "PCD-KOPF",
        "PCD" when bedeutung is Bedeutung.KopfzuschlagProzent => "PCD-2-KOPF",
        "PCD" when bedeutung is Bedeutung.PositionszuschlagProzent => "PCD-2-POS",
        "PCD" => "PCD-POS",
        // Versandebene
        "MEA" when bedeutung is Bedeutung.SendungBrutto => "MEA-SEND-AAB",
        "MEA" when bedeutung is Bedeutung.SendungNetto => "MEA-SEND-AAA",
        "MEA" when bedeutung is Bedeutung.Bruttogewicht => "MEA-PAL-AAB",
        "MEA" when bedeutung is Bedeutung.Nettogewicht => "MEA-PAL-AAA",
        "GIN" when bedeutung is Bedeutung.Sscc => "GIN-SSCC",
        "GIN" => "GIN-CHARGE",
        // Abschluss
        "TOD" => "TOD-BEDINGUNG",
        "CNT" => "TMP-ANZAHL-SOLL",
        "PAC" => "PAC-SEND-ANZAHL",
        _ => throw new InvalidOperationException(string.Format(Texte.IE_KeineStelle, stelle.Kurz)),
    };

    /// <summary>
    /// Ob der Wert Freitext ist, dessen Trennzeichen für EDIFACT maskiert werden.
    /// </summary>
    private static bool Konvertieren(Bedeutung bedeutung) => bedeutung is
        Bedeutung.Belegnummer or Bedeutung.Bestellnummer or Bedeutung.Kopftext
        or Bedeutung.Artikelnummer or Bedeutung.Artikelbezeichnung
        or Bedeutung.Positionstext or Bedeutung.Losnummer
        or Bedeutung.Lieferscheinnummer or Bedeutung.LieferscheinnummerPosition
        or Bedeutung.Lieferbedingung
        || Feldbedeutung.Teil(bedeutung) is Adressteil.Name or Adressteil.Strasse
            or Adressteil.Ort or Adressteil.Land
        || Feldbedeutung.IstUStId(bedeutung);

    /// <summary>
    /// Der Startblock: Umschlag mit Datum, Zeit und Referenz.
    /// </summary>
    private static void Start(StringBuilder text)
    {
        // The interchange reference UNB-REF is built by concatenating the run date and time. Ende
        // copies it into UNZ-REF.
        text.AppendLine("::START-CONF");
        text.AppendLine(Texte.IEL_Umschlag);
        Setze(text, Ein1, "UNB-DATUM", "DATE (YYMMDD)");
        Setze(text, Ein1, "UNB-ZEIT", "TIME (HHMM)");
        text.AppendLine(Texte.IEL_Referenz);
        Setze(text, Ein1, "UNB-REF", "CONCAT UNB-DATUM UNB-ZEIT");
        // UNA and UNB are written with Tue rather than Schreibe, so they do not raise UNT-ANZAHL,
        // which counts only segments inside a message.
        Tue(text, Ein1, "WRITE SEG-UNA");
        text.AppendLine(Texte.IEL_NoInit);
        Tue(text, Ein1, "WRITE SEG-UNB NO-INIT");
        text.AppendLine();
    }

    /// <summary>
    /// Der Hauptlauf: Block für Block, je Inhouse-Satz genau einer.
    /// </summary>
    private static void Lauf(StringBuilder text, Vorschlagsplan plan)
    {
        // One Ziele serves every block of the RUN section, so all blocks agree on which target
        // fields exist.
        var ziele = new Ziele(plan);

        text.AppendLine("::RUN-CONF");
        // Schliessen is emitted first. For a record whose identifier it lists, the closing
        // statements therefore come before that record's own block overwrites the fields.
        Schliessen(text, ziele);
        Kopfblock(text, ziele);
        Textblock(text, ziele, Kopftext);
        Rabattblock(text, ziele, Kopfrabatt);
        Rabattblock(text, ziele, Kopfzuschlag);
        Sendungsblock(text, ziele);
        Packstueckblock(text, ziele);
        Positionsblock(text, ziele);
        Textblock(text, ziele, Positionstext);
        Rabattblock(text, ziele, Positionsrabatt);
        Rabattblock(text, ziele, Positionszuschlag);
        Steuerzeilenblock(text, ziele);
        Endblock(text, ziele);
    }

    /// <summary>
    /// Kommt ein Satz einer folgenden Ebene, werden zuerst der offene Kopf und die
    /// offene Position abgeschlossen.
    /// </summary>
    private static void Schliessen(StringBuilder text, Ziele ziele)
    {
        // These are the roles that follow the header and the line item. Header text, line text and
        // line discount or surcharge records are not included, so they do not close anything.
        // Absent roles give null and are dropped. Distinct keeps roles that share an identifier
        // from producing duplicate conditions.
        var kennungen = new[]
        {
            ziele.Kennung(Kopfrabatt), ziele.Kennung(Kopfzuschlag), ziele.Kennung(Sendung),
            ziele.Kennung(Packstueck), ziele.Kennung(Position),
            ziele.Kennung(Steuerzeile), ziele.Kennung(Satzrolle.Ende),
        }.Where(k => k != null).Distinct().ToList();
        // Without any following role there is no record that could close a document early, so no
        // block is written.
        if (kennungen.Count == 0)
            return;
        text.AppendLine();
        Mehrzeilig.Zeilen(text, Texte.IEL_Offene);
        // The first identifier opens the IF and the rest are chained with OR. For example,
        // identifiers "200" and "900" give IF S-ART = "200" and then OR S-ART = "900".
        for (var i = 0; i < kennungen.Count; i++)
            text.AppendLine($": {(i == 0 ? "IF" : "OR")} S-ART = \"{kennungen[i]}\"");
        // The header is closed before the line. Each part checks its own flag, so the header
        // segments come out once per document and the line segments once per line.
        Kopfabschluss(text, ziele, Ein1);
        Positionsabschluss(text, ziele, Ein1);
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Schließt den offenen Kopf: Texte, Referenzen, Parteien, Währung, Lieferbedingung
    /// und – bei Versandstufe – das CPS-Segment in der Reihenfolge des Aufbaus.
    /// </summary>
    private static void Kopfabschluss(StringBuilder text, Ziele ziele, string einzug)
    {
        Tue(text, einzug, "IF TMP-KOPF-OFFEN = 1");
        var innen = einzug + Ein1;
        // Segments are collected as deferred writers with their layout order and sorted before
        // anything is written. The output therefore follows the message structure from Aufbau, not
        // the order of collection.
        var segmente = new List<(int Ordnung, Action Schreibe)>();
        foreach (var (feld, _) in ziele.Von(Ebene.Kopf, "FTX"))
            segmente.Add((ziele.Ordnung(Ebene.Kopf, "FTX"),
                () => SchreibeWennGefuellt(text, innen, feld, "SEG-FTX-ACI")));
        // Only references without a group are written here.
        foreach (var (feld, stelle) in
            ziele.Von(Ebene.Kopf, "RFF").Where(z => z.Stelle.Gruppe.Length == 0))
            segmente.Add((ziele.Ordnung(Ebene.Kopf, "RFF"), () =>
            {
                Tue(text, innen, $"IF {feld} NOT = EMPTY");
                Schreibe(text, innen + Ein1, "SEG-" + feld);
                // The order-date DTM sits inside the reference's IF. It is written only when the
                // order number (qualifier ON) is filled, and only if a column fills DTM-171.
                if (stelle.Qualifier == "ON" && ziele.Hat("DTM-171"))
                    SchreibeWennGefuellt(text, innen + Ein1, "DTM-171", "SEG-DTM-171");
                Tue(text, innen, "END-IF");
            }));
        // Several fields of one party (GLN, name, street and so on) share a qualifier, so Distinct
        // gives one NAD per party. NAD is always written; its RFF+VA is written only when the VAT
        // id is filled.
        foreach (var qualifier in ziele.Von(Ebene.Kopf, "NAD").Select(z => z.Stelle.Qualifier).Distinct())
            segmente.Add((ziele.Ordnung(Ebene.Kopf, "NAD"), () =>
            {
                Schreibe(text, innen, "SEG-NAD-" + qualifier);
                if (ziele.Hat("NAD-" + qualifier + "-UST"))
                    SchreibeWennGefuellt(text, innen, "NAD-" + qualifier + "-UST", "SEG-RFF-VA-" + qualifier);
            }));
        foreach (var (feld, _) in ziele.Von(Ebene.Kopf, "CUX"))
            segmente.Add((ziele.Ordnung(Ebene.Kopf, "CUX"),
                () => SchreibeWennGefuellt(text, innen, feld, "SEG-CUX")));
        foreach (var (feld, _) in ziele.Von(Ebene.Kopf, "TOD"))
            segmente.Add((ziele.Ordnung(Ebene.Kopf, "TOD"),
                () => SchreibeWennGefuellt(text, innen, feld, "SEG-TOD")));
        // int.MaxValue sorts CPS after every other header segment.
        if (ziele.Plan.Art.Versandstufe)
            segmente.Add((int.MaxValue, () => Schreibe(text, innen, "SEG-CPS")));
        // OrderBy is stable, so writers with equal order keep the order they were added in. For
        // example, two RFF fields keep Von's ordinal name order.
        foreach (var s in segmente.OrderBy(s => s.Ordnung))
            s.Schreibe();
        Setze(text, innen, "TMP-KOPF-OFFEN", "0");
        Tue(text, einzug, "END-IF");
    }

    /// <summary>
    /// Schließt die offene Warenposition: zählt sie, schreibt LIN und die belegten
    /// Positionssegmente in der Reihenfolge des Aufbaus.
    /// </summary>
    private static void Positionsabschluss(StringBuilder text, Ziele ziele, string einzug)
    {
        // Without a line-item record no position is ever opened, so no closing code and no
        // TMP-POS-OFFEN are generated.
        if (ziele.Satz(Position) == null)
            return;
        Tue(text, einzug, "IF TMP-POS-OFFEN = 1");
        var innen = einzug + Ein1;
        // CNT-ANZAHL counts closed lines. CNT writes it, and Abschlusssegmente compares it with
        // TMP-ANZAHL-SOLL.
        Tue(text, innen, "INC (CNT-ANZAHL)");
        // Ohne eigene Positionsnummer wird die Position durchgezählt.
        if (!ziele.Hat("LIN-POSNR"))
        {
            // The counter value just raised becomes the line number. Consecutive closed lines
            // therefore get consecutive numbers.
            text.AppendLine(string.Format(Texte.IEL_Durchgezaehlt, innen));
            Setze(text, innen, "LIN-POSNR", "CNT-ANZAHL");
        }
        // LIN is always written and sorts by its own layout order. The other entries join the list
        // only if their target field exists.
        var positionsfelder = new List<(int Ordnung, Action Schreibe)>
        {
            (ziele.Ordnung(Ebene.Position, "LIN"), () => Schreibe(text, innen, "SEG-LIN")),
        };
        // For each simple line segment, the tuple holds the segment for ordering, the target field
        // and the record name. Each one added is written only when its field is filled at run
        // time.
        foreach (var (segment, feld, satz) in new[]
        {
            ("PIA", "PIA-ARTNR", "SEG-PIA"),
            ("IMD", "IMD-TEXT", "SEG-IMD"),
            ("FTX", "FTX-POS-TEXT", "SEG-FTX-LIN"),
            ("MOA", "MOA-203", "SEG-MOA-203"),
            ("PRI", "PRI-PREIS", "SEG-PRI"),
        })
            if (ziele.Hat(feld))
                positionsfelder.Add((ziele.Ordnung(Ebene.Position, segment),
                    () => SchreibeWennGefuellt(text, innen, feld, satz)));
        // QTY is added only when a quantity column exists. Mengensegment picks the variant with or
        // without unit.
        if (ziele.Hat("QTY-MENGE"))
            positionsfelder.Add((ziele.Ordnung(Ebene.Position, "QTY"), () => Mengensegment(text, ziele, innen)));
        // The delivery-note date is written only under a filled delivery-note number. A date
        // without a number takes the ELSE branch and emits the statement held in
        // IEL_LieferdatumOhneLieferschein.
        if (ziele.Hat("RFF-DQ-POS"))
            positionsfelder.Add((ziele.Ordnung(Ebene.Position, "RFF"), () =>
            {
                Tue(text, innen, "IF RFF-DQ-POS NOT = EMPTY");
                Schreibe(text, innen + Ein1, "SEG-RFF-DQ-POS");
                if (ziele.Hat("DTM-171-POS"))
                    SchreibeWennGefuellt(text, innen + Ein1, "DTM-171-POS", "SEG-DTM-171-POS");
                if (ziele.Hat("DTM-171-POS"))
                {
                    Tue(text, innen, "ELSE");
                    Tue(text, innen + Ein1, "IF DTM-171-POS NOT = EMPTY");
                    Tue(text, innen + Ein2, Texte.IEL_LieferdatumOhneLieferschein);
                    Tue(text, innen + Ein1, "END-IF");
                }
                Tue(text, innen, "END-IF");
            }));
        // Steuersatz: ohne eigenen Wert gilt die Vorgabe aus dem Kopf.
        if (ziele.Hat("TAX-SATZ"))
            positionsfelder.Add((ziele.Ordnung(Ebene.Position, "TAX"), () =>
            {
                // When the header carries a default rate, an empty line rate takes
                // TMP-STEUER-VORGABE before TAX is tested. Zuweisungen fills that field from the
                // header record.
                if (HatSteuerVorgabe(ziele))
                {
                    text.AppendLine(string.Format(Texte.IEL_SteuerAusKopf, innen));
                    Tue(text, innen, "IF TAX-SATZ = EMPTY");
                    Setze(text, innen + Ein1, "TAX-SATZ", "TMP-STEUER-VORGABE");
                    Tue(text, innen, "END-IF");
                }
                SchreibeWennGefuellt(text, innen, "TAX-SATZ", "SEG-TAX");
            }));
        // Discount and surcharge share the ALC order. The stable sort keeps the discount before
        // the surcharge.
        if (ziele.Hat("PCD-POS") || ziele.Hat("MOA-204-POS"))
            positionsfelder.Add((ziele.Ordnung(Ebene.Position, "ALC"),
                () => Rabatt(text, ziele, innen, "POS")));
        if (ziele.Hat("PCD-2-POS") || ziele.Hat("MOA-23-POS"))
            positionsfelder.Add((ziele.Ordnung(Ebene.Position, "ALC"),
                () => Rabatt(text, ziele, innen, "POS", zuschlag: true)));
        if (ziele.Hat("DTM-361") || ziele.Hat("GIN-CHARGE"))
            positionsfelder.Add((ziele.Ordnung(Ebene.Position, "PCI"),
                () => Kennzeichnung(text, ziele, innen)));
        foreach (var f in positionsfelder.OrderBy(f => f.Ordnung))
            f.Schreibe();
        // Clearing the flag lets the next line record open a new position.
        Setze(text, innen, "TMP-POS-OFFEN", "0");
        Tue(text, einzug, "END-IF");
    }

    /// <summary>
    /// Schreibt ALC mit PCD und MOA, sobald Prozentsatz oder Betrag eines Rabatts
    /// bzw. Zuschlags gefüllt ist.
    /// </summary>
    private static void Rabatt(StringBuilder text, Ziele ziele, string einzug, string ebene, bool zuschlag = false)
    {
        // Nachlassfelder supplies the names. For example, ebene "POS" without surcharge gives
        // SEG-ALC-POS, PCD-POS and MOA-204-POS.
        var (alc, prozent, betrag) = Nachlassfelder(ebene, zuschlag);
        // Only the fields that some column fills are tested. With neither, nothing is emitted.
        var felder = new[] { prozent, betrag }.Where(ziele.Hat).ToList();
        if (felder.Count == 0)
            return;
        // The chained IF/OR writes ALC when either value is filled, while each child segment
        // checks its own field. With both present this gives IF PCD-POS NOT = EMPTY and then OR
        // MOA-204-POS NOT = EMPTY.
        for (var i = 0; i < felder.Count; i++)
            Tue(text, einzug, (i == 0 ? "IF" : "OR") + $" {felder[i]} NOT = EMPTY");
        Schreibe(text, einzug + Ein1, alc);
        foreach (var feld in felder)
            SchreibeWennGefuellt(text, einzug + Ein1, feld, "SEG-" + feld);
        Tue(text, einzug, "END-IF");
    }

    /// <summary>
    /// PCI mit Mindesthaltbarkeitsdatum und Charge, sobald eines davon gefüllt ist.
    /// </summary>
    private static void Kennzeichnung(StringBuilder text, Ziele ziele, string einzug)
    {
        // The only caller adds this writer when at least one of the two fields exists, so the list
        // is never empty and the IF line is always opened.
        var felder = new[] { "DTM-361", "GIN-CHARGE" }.Where(ziele.Hat).ToList();
        for (var i = 0; i < felder.Count; i++)
            Tue(text, einzug, (i == 0 ? "IF" : "OR") + $" {felder[i]} NOT = EMPTY");
        Schreibe(text, einzug + Ein1, "SEG-PCI-POS");
        if (ziele.Hat("DTM-361"))
            SchreibeWennGefuellt(text, einzug + Ein1, "DTM-361", "SEG-DTM-361");
        if (ziele.Hat("GIN-CHARGE"))
            SchreibeWennGefuellt(text, einzug + Ein1, "GIN-CHARGE", "SEG-GIN-CHARGE");
        Tue(text, einzug, "END-IF");
    }

    /// <summary>
    /// Das Mengensegment – mit gefüllter Mengeneinheit in der Variante mit Einheit,
    /// sonst ohne.
    /// </summary>
    private static void Mengensegment(StringBuilder text, Ziele ziele, string einzug)
    {
        // Without a unit column the plain QTY is written through Schreibe, which also counts it.
        if (!ziele.Hat("QTY-EINHEIT"))
        {
            Schreibe(text, einzug, "SEG-QTY");
            return;
        }
        // The unit variant is chosen at run time. Exactly one of the two WRITEs runs, so a single
        // INC after END-IF counts it.
        Tue(text, einzug, "IF QTY-EINHEIT NOT = EMPTY");
        Tue(text, einzug + Ein1, "WRITE SEG-QTY-ME");
        Tue(text, einzug, "ELSE");
        Tue(text, einzug + Ein1, "WRITE SEG-QTY");
        Tue(text, einzug, "END-IF");
        Tue(text, einzug, "INC (UNT-ANZAHL)");
    }

    /// <summary>
    /// Der Kopfsatz beginnt eine Nachricht: ohne Endsatz schließt er zuvor den offenen
    /// Beleg ab, dann schreibt er UNH, BGM und die Datumsangaben des Kopfs.
    /// </summary>
    private static void Kopfblock(StringBuilder text, Ziele ziele)
    {
        var satz = ziele.Satz(Kopf);
        if (satz == null)
            return;
        text.AppendLine();
        text.AppendLine(Texte.IEL_Kopf);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        // Without an end record, only the next header shows that the previous document is
        // complete. Abschluss closes it, and its TMP-BELEG-OFFEN guard makes the first header skip
        // this step.
        if (ziele.Satz(Satzrolle.Ende) == null)
        {
            text.AppendLine(Texte.IEL_Abschliessen);
            Abschluss(text, ziele, Ein1);
            text.AppendLine();
        }
        // Fields are assigned after the previous document is closed, so its segments still carry
        // the old values.
        Zuweisungen(text, ziele, satz, Ein1);
        text.AppendLine();
        // UNH-NR numbers the messages and is reused by UNT-NR and TS-NR. UNZ-ANZAHL counts the
        // messages for UNZ.
        Tue(text, Ein1, "INC (UNH-NR)");
        Tue(text, Ein1, "INC (UNZ-ANZAHL)");
        text.AppendLine(Texte.IEL_UnhNr);
        // UNH is written with Tue, then counted separately, so UNT-ANZAHL includes UNH.
        Tue(text, Ein1, "WRITE SEG-UNH NO-INIT");
        Tue(text, Ein1, "INC (UNT-ANZAHL)");
        if (ziele.Hat("BGM-NR"))
            Schreibe(text, Ein1, "SEG-BGM");
        // OhneBelegdatum applies the same test as TARGET, so SEG-DTM-137 is defined whenever it is
        // written here.
        if (OhneBelegdatum(ziele))
        {
            text.AppendLine(Texte.IEL_Tagesdatum);
            Setze(text, Ein1, "DTM-137", "DATE (CCYYMMDD)");
            Schreibe(text, Ein1, "SEG-DTM-137");
        }
        foreach (var (feld, stelle) in ziele.Von(Ebene.Kopf, "DTM").Where(d => d.Stelle.Gruppe.Length == 0))
        {
            SchreibeWennGefuellt(text, Ein1, feld, "SEG-" + feld);
        }
        // Kopf und Beleg sind nun offen.
        Setze(text, Ein1, "TMP-KOPF-OFFEN", "1");
        Setze(text, Ein1, "TMP-BELEG-OFFEN", "1");
        // Der Packstückzähler beginnt je Beleg neu.
        if (ziele.Satz(Packstueck) != null)
            Setze(text, Ein1, "TMP-CPS-NR", "1");
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Header discount or surcharge records write their ALC group at once. Line variants only
    /// assign fields, and Positionsabschluss writes them when the line closes.
    /// </summary>
    private static void Rabattblock(StringBuilder text, Ziele ziele, Satzrolle rolle)
    {
        var satz = ziele.Satz(rolle);
        if (satz == null)
            return;
        // For example, Positionszuschlag gives kopf false and zuschlag true, which selects
        // IEL_ZuschlagPos.
        var kopf = rolle is Kopfrabatt or Kopfzuschlag;
        var zuschlag = rolle is Kopfzuschlag or Positionszuschlag;
        text.AppendLine();
        text.AppendLine(kopf ? zuschlag ? Texte.IEL_ZuschlagKopf : Texte.IEL_RabattKopf :
            zuschlag ? Texte.IEL_ZuschlagPos : Texte.IEL_RabattPos);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        Zuweisungen(text, ziele, satz, Ein1);
        if (kopf)
            Rabatt(text, ziele, Ein1, "KOPF", zuschlag);
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// A tax-line record assigns TS-SATZ, TS-BASIS and TS-BETRAG through Zuweisungen. It then
    /// stores them in the table tagged with the current message number.
    /// </summary>
    private static void Steuerzeilenblock(StringBuilder text, Ziele ziele)
    {
        var satz = ziele.Satz(Steuerzeile);
        if (satz == null)
            return;
        text.AppendLine();
        text.AppendLine(Texte.IEL_Steuerzeile);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        Zuweisungen(text, ziele, satz, Ein1);
        // The tag lets Steuerzeilen pick only the rows of the message being closed, even though
        // the table is never emptied here.
        Setze(text, Ein1, "TS-NR", "UNH-NR");
        Tue(text, Ein1, "INSERT STEUERZEILEN");
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Der Sendungssatz: PAC der Sendung mit Brutto- und Nettogewicht.
    /// </summary>
    private static void Sendungsblock(StringBuilder text, Ziele ziele)
    {
        // Shipment segments are written immediately, not deferred like the line item. Each weight
        // is written only if a column fills it and the value is present.
        var satz = ziele.Satz(Sendung);
        if (satz == null)
            return;
        text.AppendLine();
        text.AppendLine(Texte.IEL_Sendung);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        Zuweisungen(text, ziele, satz, Ein1);
        Schreibe(text, Ein1, "SEG-PAC-SEND");
        foreach (var feld in new[] { "MEA-SEND-AAB", "MEA-SEND-AAA" }.Where(ziele.Hat))
            SchreibeWennGefuellt(text, Ein1, feld, "SEG-" + feld);
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Der Packstücksatz: CPS, PAC, die Gewichte und die SSCC.
    /// </summary>
    private static void Packstueckblock(StringBuilder text, Ziele ziele)
    {
        var satz = ziele.Satz(Packstueck);
        if (satz == null)
            return;
        text.AppendLine();
        text.AppendLine(Texte.IEL_Packstueck);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        Zuweisungen(text, ziele, satz, Ein1);
        text.AppendLine(Texte.IEL_Stufe);
        // The counter is raised before CPS-NR is set, so numbering continues from the value
        // Kopfblock set.
        Tue(text, Ein1, "INC (TMP-CPS-NR)");
        Setze(text, Ein1, "CPS-NR", "TMP-CPS-NR");
        Schreibe(text, Ein1, "SEG-CPS-PAL");
        Schreibe(text, Ein1, "SEG-PAC-PAL");
        foreach (var feld in new[] { "MEA-PAL-AAB", "MEA-PAL-AAA" }.Where(ziele.Hat))
            SchreibeWennGefuellt(text, Ein1, feld, "SEG-" + feld);
        if (ziele.Hat("GIN-SSCC"))
        {
            // PCI und GIN nur mit angegebener SSCC.
            Tue(text, Ein1, "IF GIN-SSCC NOT = EMPTY");
            Schreibe(text, Ein2, "SEG-PCI-SSCC");
            Schreibe(text, Ein2, "SEG-GIN-SSCC");
            Tue(text, Ein1, "END-IF");
        }
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Der Positionssatz übernimmt seine Felder und öffnet die Position; geschrieben
    /// wird sie erst beim Abschluss.
    /// </summary>
    private static void Positionsblock(StringBuilder text, Ziele ziele)
    {
        // Fields are only assigned here. Segments follow in Positionsabschluss, triggered by the
        // next record of a following level, a new header or the end.
        var satz = ziele.Satz(Position);
        if (satz == null)
            return;
        text.AppendLine();
        Mehrzeilig.Zeilen(text, Texte.IEL_Position);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        // These assignments overwrite the previous line's fields. That is why the Schliessen block
        // must have written that line first.
        Zuweisungen(text, ziele, satz, Ein1);
        Setze(text, Ein1, "TMP-POS-OFFEN", "1");
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Ein Textsatz – Kopf- oder Positionstext.
    /// </summary>
    private static void Textblock(StringBuilder text, Ziele ziele, Satzrolle rolle)
    {
        var satz = ziele.Satz(rolle);
        // A text record without columns gives no block, since it would assign nothing.
        if (satz == null || satz.Felder.Count == 0)
            return;
        var kurz = rolle == Kopftext ? Texte.IEL_Kopftext : Texte.IEL_Positionstext;
        text.AppendLine();
        // The label is padded with dashes to a fixed width. For example, a 10-character label is
        // followed by 62 dashes.
        text.AppendLine($"*  {kurz} {new string('-', 72 - kurz.Length)}");
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        Zuweisungen(text, ziele, satz, Ein1);
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Header and line are already closed by Schliessen, because the end record's identifier is in
    /// its list. Here only the summary segments follow.
    /// </summary>
    private static void Endblock(StringBuilder text, Ziele ziele)
    {
        var satz = ziele.Satz(Satzrolle.Ende);
        if (satz == null)
            return;
        text.AppendLine();
        text.AppendLine(Texte.IEL_Abschluss);
        text.AppendLine($": IF S-ART = \"{satz.Kennung}\"");
        Zuweisungen(text, ziele, satz, Ein1);
        Abschlusssegmente(text, ziele, Ein1);
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Schließt einen offenen Beleg vollständig ab: Kopf, Position und Abschlusssegmente.
    /// </summary>
    private static void Abschluss(StringBuilder text, Ziele ziele, string einzug)
    {
        // The guard makes closing a no-op when no document is open, as for the first header or
        // after an end record.
        Tue(text, einzug, "IF TMP-BELEG-OFFEN = 1");
        Kopfabschluss(text, ziele, einzug + Ein1);
        Positionsabschluss(text, ziele, einzug + Ein1);
        Abschlusssegmente(text, ziele, einzug + Ein1);
        Tue(text, einzug, "END-IF");
    }

    /// <summary>
    /// Der Summenabschnitt: UNS, die Prüfung der Soll-Anzahl, CNT, die Summenbeträge,
    /// die Steuersummen und UNT.
    /// </summary>
    private static void Abschlusssegmente(StringBuilder text, Ziele ziele, string einzug)
    {
        // UNS appears only if the layout of the message type has it.
        if (ziele.Plan.Aufbau.HatUns)
            Schreibe(text, einzug, "SEG-UNS");
        // TMP-ANZAHL-SOLL exists when a column maps to CNT, which Zielfeld redirects to this
        // field. The expected count is then checked against the closed lines.
        if (ziele.Hat("TMP-ANZAHL-SOLL"))
        {
            text.AppendLine(string.Format(Texte.IEL_Endsatz, einzug));
            Tue(text, einzug, "IF TMP-ANZAHL-SOLL NOT = CNT-ANZAHL");
            Tue(text, einzug + Ein1, Texte.IEL_EndsatzWarnung);
            Tue(text, einzug, "END-IF");
        }
        // CNT is always written, with its position in the layout order.
        var segmente = new List<(int Ordnung, Action Schreibe)> { (ziele.Ordnung(Ebene.Abschluss, "CNT"), () => Schreibe(text, einzug, "SEG-CNT")) };
        // Summary amounts share one order value, so they are pre-sorted numerically by qualifier
        // and the stable sort keeps that. For example, 79 comes before 125, which an ordinal sort
        // would reverse. Every qualifier must parse as an integer.
        foreach (var (feld, stelle) in
            ziele.Von(Ebene.Abschluss, "MOA").Where(z => z.Stelle.Gruppe.Length == 0).OrderBy(z => int.Parse(z.Stelle.Qualifier)))
            segmente.Add((ziele.Ordnung(Ebene.Abschluss, "MOA"), () => SchreibeWennGefuellt(text, einzug, feld, "SEG-" + feld)));
        // The tax summary loop is added only if tax-line records exist, at the TAX position of the
        // layout.
        if (ziele.Satz(Steuerzeile) != null)
            segmente.Add((ziele.Ordnung(Ebene.Abschluss, "TAX"), () => Steuerzeilen(text, einzug)));
        foreach (var s in segmente.OrderBy(s => s.Ordnung))
            s.Schreibe();
        // UNT wiederholt die Nachrichtenreferenz aus UNH.
        Setze(text, einzug, "UNT-NR", "UNH-NR");
        text.AppendLine(string.Format(Texte.IEL_UntZaehlt, einzug));
        Tue(text, einzug, "WRITE SEG-UNT");
        // The cleared flag stops Abschluss and the END check from handling this document again.
        Setze(text, einzug, "TMP-BELEG-OFFEN", "0");
    }

    /// <summary>
    /// Das Segment je Steuerzeile mit den <c>TAXS-*</c>-Feldern der Steuersumme.
    /// </summary>
    private static void Steuerzeilen(StringBuilder text, string einzug)
    {
        // All stored rows are scanned, but only those of the current message are copied into the
        // TAXS fields and written. The two amounts are written only when filled.
        Tue(text, einzug, "WHILE NEXT STEUERZEILEN");
        Tue(text, einzug + Ein1, "IF TS-NR = UNH-NR");
        var innen = einzug + Ein2;
        Setze(text, innen, "TAXS-SATZ", "TS-SATZ");
        Setze(text, innen, "TAXS-BASIS", "TS-BASIS");
        Setze(text, innen, "TAXS-BETRAG", "TS-BETRAG");
        Schreibe(text, innen, "SEG-TAX-SUMME");
        SchreibeWennGefuellt(text, innen, "TAXS-BASIS", "SEG-MOA-125-SUMME");
        SchreibeWennGefuellt(text, innen, "TAXS-BETRAG", "SEG-MOA-124-SUMME");
        Tue(text, einzug + Ein1, "END-IF");
        Tue(text, einzug, "END-WHILE");
    }

    /// <summary>
    /// Der Endblock: prüft den offenen Beleg bzw. schließt ihn am Dateiende ab und
    /// schreibt UNZ.
    /// </summary>
    private static void Ende(StringBuilder text, Vorschlagsplan plan)
    {
        // The END section builds its own Ziele, independent of the RUN section.
        var ziele = new Ziele(plan);
        text.AppendLine();
        text.AppendLine("::END-CONF");
        var endsatz = ziele.Satz(Satzrolle.Ende);
        // With an end record, a document still open at file end means its end record was missing,
        // and the error statement from Texte runs. Without one, the file end is what closes the
        // last document.
        if (endsatz != null)
        {
            text.AppendLine(string.Format(Texte.IEL_OhneEndsatz, endsatz.Kennung));
            Tue(text, Ein1, "IF TMP-BELEG-OFFEN = 1");
            Tue(text, Ein2, Texte.IEL_OhneEndsatzFehler);
            Tue(text, Ein1, "END-IF");
        }
        else
        {
            text.AppendLine(Texte.IEL_DateiendeOffen);
            Abschluss(text, ziele, Ein1);
        }
        text.AppendLine();
        text.AppendLine(Texte.IEL_UmschlagSchliessen);
        // UNZ reuses the reference built in the START section.
        Setze(text, Ein1, "UNZ-REF", "UNB-REF");
        Tue(text, Ein1, "WRITE SEG-UNZ");
    }

    /// <summary>
    /// Weist die Spalten eines Inhouse-Satzes ihren Zielfeldern zu; nicht zuordenbare
    /// oder schon belegte Spalten erscheinen als Kommentar.
    /// </summary>
    private static void Zuweisungen(StringBuilder text, Ziele ziele, Vorschlagssatz satz, string einzug)
    {
        var plan = ziele.Plan;
        for (var i = 0; i < satz.Felder.Count; i++)
        {
            var (schluessel, titel, bedeutung) = satz.Felder[i];
            // Column 1 holds the record type, so field index 0 is read with GET_VALUE (2).
            var spalte = i + 2;
            // The default tax rate goes into a work field rather than a segment field, and only
            // when HatSteuerVorgabe holds, which also requires a line tax column.
            if (bedeutung == Bedeutung.SteuersatzVorgabe && HatSteuerVorgabe(ziele))
            {
                text.AppendLine(string.Format(Texte.IEL_SteuerVorgabe, einzug, titel));
                Setze(text, einzug, "TMP-STEUER-VORGABE", $"GET_VALUE ({spalte})");
                continue;
            }
            // A null position means the meaning has no place in this message type. The column is
            // then written only as a comment with a reason.
            var stelle = plan[bedeutung];
            if (stelle == null)
            {
                // A package number at shipping level gets the CPS reason, since CPS numbers come
                // from TMP-CPS-NR. Otherwise the column is reported as not intended in this type
                // if the plan knows it has no place, or else as not recognized.
                var grund = bedeutung == Bedeutung.PackstueckNummer && plan.Art.Versandstufe
                    ? Texte.IEL_GrundCps
                    : plan.OhnePlatz(schluessel)
                        ? string.Format(Texte.IEL_GrundNichtVorgesehen, plan.Art.Id)
                        : Texte.IEL_GrundNichtErkannt;
                text.AppendLine(string.Format(Texte.IEL_Spalte, einzug, spalte, titel, grund));
                continue;
            }
            var ziel = Zielfeld(bedeutung, stelle);
            // Only the first column, in record order, that fills a target field assigns it. For
            // example, if two records both map a column to BGM-NR, the later one becomes a comment
            // naming the first column.
            if (ErsteSpalte(plan, ziel) is { } erste && (erste.Kennung != satz.Kennung || erste.Spalte != spalte))
            {
                text.AppendLine(string.Format(Texte.IEL_SpalteBelegt, einzug, spalte, titel, erste.Spalte));
                continue;
            }
            text.AppendLine($"* {einzug}{titel} -> {stelle.Kurz}, {stelle.Beschreibung}");
            // With a date format, FORMAT-DATE converts the value to format 102, which matches the
            // ":102" written by the DTM target records.
            var format = Feldbedeutung.Datumsformat(bedeutung, true);
            Setze(text, einzug, ziel, format != null
                ? $"FORMAT-DATE (GET_VALUE ({spalte}), \"{format}\", \"102\")"
                : $"GET_VALUE ({spalte})");
            // The translation runs on the assigned value and escapes separators in free text
            // before the segment is built.
            if (Konvertieren(bedeutung))
                Setze(text, einzug, ziel, "TRANSLATE INHOUSE-ZEICHEN TO EDIFACT-ZEICHEN");
            // The unit variant of QTY reads its own copy of the quantity.
            if (ziel == "QTY-MENGE" && ziele.Hat("QTY-EINHEIT"))
                Setze(text, einzug, "QTY-MENGE-ME", "QTY-MENGE");
        }
    }

    /// <summary>
    /// Der erste Satz und die erste Spalte, die das Zielfeld füllen.
    /// </summary>
    private static (string Kennung, int Spalte)? ErsteSpalte(Vorschlagsplan plan, string ziel)
    {
        // The scan follows the same record and field order as the Ziele constructor, so both agree
        // on which column fills a target field first.
        foreach (var satz in plan.Saetze)
        {
            for (var i = 0; i < satz.Felder.Count; i++)
            {
                var bedeutung = satz.Felder[i].Item3;
                var stelle = plan[bedeutung];
                if (stelle != null && Zielfeld(bedeutung, stelle) == ziel)
                    return (satz.Kennung, i + 2);
            }
        }
        return null;
    }

    /// <summary>
    /// Every segment inside a message goes through here, which keeps UNT-ANZAHL equal to the number
    /// of segments written.
    /// </summary>
    private static void Schreibe(StringBuilder text, string einzug, string satz)
    {
        Tue(text, einzug, "WRITE " + satz);
        Tue(text, einzug, "INC (UNT-ANZAHL)");
    }

    /// <summary>
    /// The segment is written and counted only when its field is filled at run time.
    /// </summary>
    private static void SchreibeWennGefuellt(StringBuilder text, string einzug, string feld, string satz)
    {
        Tue(text, einzug, "IF " + feld + " NOT = EMPTY");
        Schreibe(text, einzug + Ein1, satz);
        Tue(text, einzug, "END-IF");
    }

    private static void Tue(StringBuilder text, string einzug, string anweisung)
        => text.AppendLine($": {einzug}{anweisung}");

    /// <summary>
    /// The name is padded to 34 minus the indentation, with at least 1, so "=" stays in the same
    /// column. For example, with Ein1 the name is padded to 31 characters; longer names are not
    /// cut.
    /// </summary>
    private static void Setze(StringBuilder text, string einzug, string feld, string wert)
        => text.AppendLine($": {einzug}{feld.PadRight(Math.Max(1, 34 - einzug.Length))} = {wert}");

    /// <summary>
    /// Der TARGET-Teil: je EDIFACT-Segment ein Satz aus Konstanten und Feldern,
    /// zuletzt der Zwischenspeicher.
    /// </summary>
    private static void Zielsegmente(StringBuilder text, Vorschlagsplan plan)
    {
        // TARGET records are defined under the same Ziele conditions that the RUN section uses to
        // write them.
        var ziele = new Ziele(plan);
        var art = plan.Art;
        text.AppendLine("::TARGET-CONF");
        Satz(text, "SEG-UNA", Texte.SEG_Una);
        Zeile(text, "~~UNA", null);
        Satz(text, "SEG-UNB", Texte.SEG_Unb);
        Konstante(text, "UNB+UNOC:3+");
        Zeile(text, "~~TEXT", "~~ABSENDER-GLN");
        Konstante(text, ":14+");
        Zeile(text, "~~TEXT", "~~PARTNER-GLN");
        Konstante(text, ":14+");
        Feld(text, "UNB-DATUM", "X6.TRIM");
        Konstante(text, ":");
        Feld(text, "UNB-ZEIT", "X4.TRIM");
        Konstante(text, "+");
        Feld(text, "UNB-REF", "X14.TRIM");
        Segmentende(text);
        // UNH mit der Nachrichtenkennung aus der Vorlage.
        Satz(text, "SEG-UNH", string.Format(Texte.SEG_Unh, art.Id, plan.Ausgabe));
        Konstante(text, "UNH+");
        Feld(text, "UNH-NR", "Z6.TRIM");
        Zeile(text, "~~NACHRICHT");
        Segmentende(text);
        // BGM is defined only when a column fills the document number, matching the test in
        // Kopfblock.
        if (ziele.Hat("BGM-NR"))
        {
            Satz(text, "SEG-BGM", string.Format(Texte.SEG_Bgm, art.Name, art.Dokumentcode, art.Funktion));
            Konstante(text, "BGM+" + art.Dokumentcode + "+");
            Feld(text, "BGM-NR", "X35.TRIM");
            Konstante(text, "+" + art.Funktion);
            Segmentende(text);
        }
        // DTM im Format 102.
        foreach (var (feld, stelle) in ziele.Von(Ebene.Kopf, "DTM"))
        {
            Satz(text, "SEG-" + feld, string.Format(Texte.SEG_Format102, stelle.Beschreibung));
            // Each date segment has the form DTM+<qualifier>:<value>:102. For example, qualifier
            // 137 gives DTM+137:<DTM-137>:102.
            Konstante(text, "DTM+" + stelle.Qualifier + ":");
            Feld(text, feld, "X8.TRIM");
            Konstante(text, ":102");
            Segmentende(text);
        }
        if (OhneBelegdatum(ziele))
        {
            Satz(text, "SEG-DTM-137", Texte.SEG_Dtm137);
            Konstante(text, "DTM+137:");
            Feld(text, "DTM-137", "X8.TRIM");
            Konstante(text, ":102");
            Segmentende(text);
        }
        foreach (var (feld, stelle) in
            ziele.Von(Ebene.Kopf, "RFF").Where(z => z.Stelle.Gruppe.Length == 0))
        {
            Satz(text, "SEG-" + feld, stelle.Beschreibung);
            Konstante(text, "RFF+" + stelle.Qualifier + ":");
            Feld(text, feld, "X35.TRIM");
            Segmentende(text);
        }
        foreach (var (feld, _) in ziele.Von(Ebene.Kopf, "FTX"))
        {
            Satz(text, "SEG-FTX-ACI", Texte.SEG_FtxAci);
            Konstante(text, "FTX+ACI+++");
            Feld(text, feld, "X70.TRIM");
            Segmentende(text);
        }
        // NAD je belegter Partei mit GLN und den Teilen der Anschrift.
        foreach (var gruppe in ziele.Von(Ebene.Kopf, "NAD").GroupBy(z => z.Stelle.Qualifier))
        {
            var qualifier = gruppe.Key;
            var felder = gruppe.Select(a => a.Feld).ToHashSet();
            // Without a GLN, the party identification is left out and the record is described as
            // an address.
            var hatGln = felder.Contains("NAD-" + qualifier + "-GLN");
            Satz(text, "SEG-NAD-" + qualifier, hatGln
                ? string.Format(Texte.SEG_NadGln, gruppe.First(a => a.Feld == "NAD-" + qualifier + "-GLN").Stelle.Beschreibung)
                : string.Format(Texte.SEG_Anschrift, qualifier));
            Konstante(text, "NAD+" + qualifier + "+");
            if (hatGln)
            {
                Feld(text, $"NAD-{qualifier}-GLN", "X13.TRIM");
                Konstante(text, "::9");
            }
            // Each part is preceded by its own separators in fixed NAD order.
            var abschnitte = new[]
            {
                (Name: "NAME", Auffuellung: "++", Form: "X35.TRIM"),
                (Name: "STRASSE", Auffuellung: "+", Form: "X35.TRIM"),
                (Name: "ORT", Auffuellung: "+", Form: "X35.TRIM"),
                (Name: "PLZ", Auffuellung: "++", Form: "X9.TRIM"),
                (Name: "LAND", Auffuellung: "+", Form: "X3.TRIM"),
            };
            // Parts after the last one present are left out, so no trailing separators appear. A
            // gap before it still writes its separator. For example, GLN and city only give
            // NAD+BY+<gln>::9+++<ort>. With no parts, letzter is -1 and the loop is skipped.
            var letzter = Array.FindLastIndex(abschnitte,
                t => felder.Contains("NAD-" + qualifier + "-" + t.Name));
            for (var i = 0; i <= letzter; i++)
            {
                Konstante(text, abschnitte[i].Auffuellung);
                if (felder.Contains("NAD-" + qualifier + "-" + abschnitte[i].Name))
                    Feld(text, $"NAD-{qualifier}-{abschnitte[i].Name}", abschnitte[i].Form);
            }
            Segmentende(text);
            // USt-IdNr der Partei als RFF+VA.
            if (ziele.Hat("NAD-" + qualifier + "-UST"))
            {
                Satz(text, "SEG-RFF-VA-" + qualifier, string.Format(Texte.SEG_RffVa, Feldbedeutung.ParteiText(qualifier)));
                Konstante(text, "RFF+VA:");
                Feld(text, "NAD-" + qualifier + "-UST", "X35.TRIM");
                Segmentende(text);
            }
        }
        // Discount comes before surcharge, and neither appears unless one of its fields exists.
        Rabattsegmente(text, ziele, "KOPF", Texte.SEG_RabattKopf);
        Rabattsegmente(text, ziele, "KOPF", Texte.SEG_ZuschlagKopf, zuschlag: true);
        foreach (var (feld, _) in ziele.Von(Ebene.Kopf, "CUX"))
        {
            Satz(text, "SEG-CUX", Texte.SEG_Cux);
            Konstante(text, "CUX+2:");
            Feld(text, feld, "X3.TRIM");
            // The currency qualifier comes from the message type.
            Konstante(text, ":" + art.Waehrungsqualifier);
            Segmentende(text);
        }
        foreach (var (feld, stelle) in ziele.Von(Ebene.Kopf, "TOD"))
        {
            Satz(text, "SEG-TOD", Texte.SEG_Tod);
            Konstante(text, "TOD+" + stelle.Qualifier + "++:::");
            Feld(text, feld, "X70.TRIM");
            Segmentende(text);
        }
        // Bei Versandstufe CPS einmal je Nachricht, dazu Sendung und Packstücke.
        if (art.Versandstufe)
        {
            Satz(text, "SEG-CPS", Texte.SEG_Cps);
            Konstante(text, "CPS+1");
            Segmentende(text);
            Versandsegmente(text, ziele);
        }
        if (ziele.Satz(Position) != null)
            Positionssegmente(text, ziele);
        // Der Summenabschnitt.
        if (plan.Aufbau.HatUns)
        {
            Satz(text, "SEG-UNS", Texte.SEG_Uns);
            Konstante(text, "UNS+S");
            Segmentende(text);
        }
        // These records match the group-less summary amounts written in Abschlusssegmente.
        foreach (var (feld, stelle) in
            ziele.Von(Ebene.Abschluss, "MOA").Where(z => z.Stelle.Gruppe.Length == 0))
        {
            Satz(text, "SEG-" + feld, stelle.Beschreibung);
            Konstante(text, "MOA+" + stelle.Qualifier + ":");
            Feld(text, feld, "Z18(2).TRIM");
            Segmentende(text);
        }
        // The summary records use the TAXS fields that Steuerzeilen fills from the temporary
        // table.
        if (ziele.Satz(Steuerzeile) != null)
        {
            // Die Steuersumme: TAX mit Satz, MOA 125 mit Basis, MOA 124 mit Betrag.
            Satz(text, "SEG-TAX-SUMME", Texte.SEG_TaxSumme);
            Konstante(text, "TAX+7+VAT+++:::");
            Feld(text, "TAXS-SATZ", "Z6(2).TRIM", Leer);
            Segmentende(text);
            Satz(text, "SEG-MOA-125-SUMME", Texte.SEG_Moa125Summe);
            Konstante(text, "MOA+125:");
            Feld(text, "TAXS-BASIS", "Z18(2).TRIM", Leer);
            Segmentende(text);
            Satz(text, "SEG-MOA-124-SUMME", Texte.SEG_Moa124Summe);
            Konstante(text, "MOA+124:");
            Feld(text, "TAXS-BETRAG", "Z18(2).TRIM", Leer);
            Segmentende(text);
        }
        // CNT and UNT are always defined, because Abschlusssegmente always writes them.
        Satz(text, "SEG-CNT", Texte.SEG_Cnt);
        Konstante(text, "CNT+2:");
        Feld(text, "CNT-ANZAHL", "Z6.TRIM");
        Segmentende(text);
        Satz(text, "SEG-UNT", Texte.SEG_Unt);
        Mehrzeilig.Zeilen(text, Texte.SEG_UntAnzahl);
        Konstante(text, "UNT+");
        Feld(text, "UNT-ANZAHL", "Z6.TRIM", "1");
        Konstante(text, "+");
        Feld(text, "UNT-NR", "Z6.TRIM");
        Segmentende(text);
        Satz(text, "SEG-UNZ", Texte.SEG_Unz);
        Konstante(text, "UNZ+");
        Feld(text, "UNZ-ANZAHL", "Z6.TRIM");
        Konstante(text, "+");
        Feld(text, "UNZ-REF", "X14.TRIM");
        Segmentende(text);
        // Der Zwischenspeicher der Laufsteuerung.
        Zwischenspeicher(text, ziele);
    }

    private static void Positionssegmente(StringBuilder text, Ziele ziele)
    {
        var art = ziele.Plan.Art;
        Satz(text, "SEG-LIN", Texte.SEG_Lin);
        Konstante(text, "LIN+");
        // The line number comes from a column or from the running counter that Positionsabschluss
        // copies in.
        Feld(text, "LIN-POSNR", "Z6.TRIM");
        // With a GTIN the action code and GTIN type follow. Without one, the action code alone is
        // added if the type has one; for example, action "1" gives LIN+<nr>+1.
        if (ziele.Hat("LIN-GTIN"))
        {
            Konstante(text, "+" + art.Positionsaktion + "+");
            Feld(text, "LIN-GTIN", "X14.TRIM");
            Konstante(text, ":" + ziele.Plan.Aufbau.Gtinart);
        }
        else if (art.Positionsaktion.Length > 0)
        {
            Konstante(text, "+" + art.Positionsaktion);
        }

        Segmentende(text);
        if (ziele.Hat("PIA-ARTNR"))
        {
            Satz(text, "SEG-PIA", Texte.SEG_Pia);
            Konstante(text, "PIA+1+");
            Feld(text, "PIA-ARTNR", "X35.TRIM");
            Konstante(text, ":SA::91");
            Segmentende(text);
        }
        if (ziele.Hat("IMD-TEXT"))
        {
            Satz(text, "SEG-IMD", Texte.SEG_Imd);
            Konstante(text, "IMD+F++:::");
            Feld(text, "IMD-TEXT", "X70.TRIM");
            Segmentende(text);
        }
        if (ziele.Hat("QTY-MENGE"))
        {
            // Both QTY variants share the type's quantity qualifier. The unit variant reads
            // QTY-MENGE-ME, the copy made in Zuweisungen.
            var qualifier = art.Mengenqualifier;
            Satz(text, "SEG-QTY", string.Format(Texte.SEG_Qty, art.Mengenbeschreibung, qualifier));
            Konstante(text, "QTY+" + qualifier + ":");
            Feld(text, "QTY-MENGE", "Z15(3).TRIM");
            Segmentende(text);
            // Die Variante mit Mengeneinheit.
            if (ziele.Hat("QTY-EINHEIT"))
            {
                Satz(text, "SEG-QTY-ME", string.Format(Texte.SEG_QtyMe, art.Mengenbeschreibung));
                Mehrzeilig.Zeilen(text, Texte.SEG_QtyMeHinweis);
                Konstante(text, "QTY+" + qualifier + ":");
                Feld(text, "QTY-MENGE-ME", "Z15(3).TRIM");
                Konstante(text, ":");
                Feld(text, "QTY-EINHEIT", "X3.TRIM");
                Segmentende(text);
            }
        }
        if (ziele.Hat("FTX-POS-TEXT"))
        {
            Satz(text, "SEG-FTX-LIN", Texte.SEG_FtxLin);
            Konstante(text, "FTX+LIN+++");
            Feld(text, "FTX-POS-TEXT", "X70.TRIM");
            Segmentende(text);
        }
        if (ziele.Hat("MOA-203"))
        {
            Satz(text, "SEG-MOA-203", Texte.SEG_Moa203);
            Konstante(text, "MOA+203:");
            Feld(text, "MOA-203", "Z18(2).TRIM");
            Segmentende(text);
        }
        if (ziele.Hat("PRI-PREIS"))
        {
            Satz(text, "SEG-PRI", Texte.SEG_Pri);
            Konstante(text, "PRI+AAA:");
            Feld(text, "PRI-PREIS", "Z15(4).TRIM");
            Segmentende(text);
        }
        if (ziele.Hat("RFF-DQ-POS"))
        {
            Satz(text, "SEG-RFF-DQ-POS", Texte.S_LieferscheinPosition);
            Konstante(text, "RFF+DQ:");
            Feld(text, "RFF-DQ-POS", "X35.TRIM");
            Segmentende(text);
            // The position delivery date is defined only together with the delivery-note number,
            // matching the nesting in Positionsabschluss.
            if (ziele.Hat("DTM-171-POS"))
            {
                Satz(text, "SEG-DTM-171-POS", string.Format(Texte.SEG_Format102, Texte.S_LieferdatumPosition));
                Konstante(text, "DTM+171:");
                Feld(text, "DTM-171-POS", "X8.TRIM");
                Konstante(text, ":102");
                Segmentende(text);
            }
        }
        if (ziele.Hat("TAX-SATZ"))
        {
            Satz(text, "SEG-TAX", Texte.SEG_Tax);
            Konstante(text, "TAX+7+VAT+++:::");
            Feld(text, "TAX-SATZ", "Z6(2).TRIM", Leer);
            Segmentende(text);
        }
        Rabattsegmente(text, ziele, "POS", Texte.SEG_RabattPos);
        Rabattsegmente(text, ziele, "POS", Texte.SEG_ZuschlagPos, zuschlag: true);
        // PCI is defined when either the best-before date or the batch exists, and each child
        // record only for its own field.
        if (ziele.Hat("DTM-361") || ziele.Hat("GIN-CHARGE"))
        {
            Satz(text, "SEG-PCI-POS", Texte.SEG_PciPos);
            Konstante(text, "PCI+36E");
            Segmentende(text);
            if (ziele.Hat("DTM-361"))
            {
                Satz(text, "SEG-DTM-361", Texte.SEG_Dtm361);
                Konstante(text, "DTM+361:");
                Feld(text, "DTM-361", "X8.TRIM");
                Konstante(text, ":102");
                Segmentende(text);
            }
            if (ziele.Hat("GIN-CHARGE"))
            {
                Satz(text, "SEG-GIN-CHARGE", Texte.SEG_GinCharge);
                Konstante(text, "GIN+BX+");
                Feld(text, "GIN-CHARGE", "X35.TRIM");
                Segmentende(text);
            }
        }
    }

    /// <summary>
    /// Die Segmente der Sendung und der Packstücke.
    /// </summary>
    private static void Versandsegmente(StringBuilder text, Ziele ziele)
    {
        // The shipment PAC is defined only with a shipment record. The package records below
        // require a package record.
        if (ziele.Satz(Sendung) != null)
        {
            Satz(text, "SEG-PAC-SEND", Texte.SEG_PacSend);
            Konstante(text, "PAC+");
            Feld(text, "PAC-SEND-ANZAHL", "Z6.TRIM");
            Konstante(text, "++201");
            Segmentende(text);
            Gewicht(text, ziele, "MEA-SEND-AAB", Texte.SEG_MeaSendAab);
            Gewicht(text, ziele, "MEA-SEND-AAA", Texte.SEG_MeaSendAaa);
        }
        if (ziele.Satz(Packstueck) == null)
            return;
        Satz(text, "SEG-CPS-PAL", Texte.SEG_CpsPal);
        Konstante(text, "CPS+");
        Feld(text, "CPS-NR", "Z6.TRIM");
        Konstante(text, "+1");
        Segmentende(text);
        Satz(text, "SEG-PAC-PAL", Texte.SEG_PacPal);
        Konstante(text, "PAC+1++201");
        Segmentende(text);
        Gewicht(text, ziele, "MEA-PAL-AAB", Texte.SEG_MeaPalAab);
        Gewicht(text, ziele, "MEA-PAL-AAA", Texte.SEG_MeaPalAaa);
        // PCI and GIN for the SSCC are defined only when a column fills the SSCC.
        if (ziele.Hat("GIN-SSCC"))
        {
            Satz(text, "SEG-PCI-SSCC", Texte.SEG_PciSscc);
            Konstante(text, "PCI+33E");
            Segmentende(text);
            Satz(text, "SEG-GIN-SSCC", Texte.SEG_GinSscc);
            Konstante(text, "GIN+BJ+");
            Feld(text, "GIN-SSCC", "X20.TRIM");
            Segmentende(text);
        }
    }

    /// <summary>
    /// Die Namen des ALC-Satzes und der Felder für Prozentsatz und Betrag je Ebene.
    /// </summary>
    private static (string Alc, string Prozent, string Betrag) Nachlassfelder(string ebene, bool zuschlag) => zuschlag
        ? ("SEG-ALC-C-" + ebene, "PCD-2-" + ebene, "MOA-23-" + ebene)
        : ("SEG-ALC-" + ebene, "PCD-" + ebene, "MOA-204-" + ebene);

    /// <summary>
    /// Die Sätze ALC, PCD und MOA eines Rabatts bzw. Zuschlags.
    /// </summary>
    /// <param name="text">Der Quelltext.</param>
    /// <param name="ebene">Die Ebene, <c>KOPF</c> oder <c>POS</c>.</param>
    /// <param name="zweck">Der Zweck für die Kommentare der Sätze.</param>
    /// <param name="zuschlag">Schreibt einen Zuschlag statt eines Rabatts.</param>
    private static void Rabattsegmente(StringBuilder text, Ziele ziele, string ebene, string zweck, bool zuschlag = false)
    {
        // For example, a header surcharge gives SEG-ALC-C-KOPF, PCD-2-KOPF and MOA-23-KOPF.
        var (alc, prozent, betrag) = Nachlassfelder(ebene, zuschlag);
        // With neither a percentage nor an amount column, no ALC group is defined. This matches
        // Rabatt, which then writes nothing.
        if (!ziele.Hat(prozent) && !ziele.Hat(betrag))
            return;
        Satz(text, alc, string.Format(zuschlag ? Texte.SEG_AlcZuschlag : Texte.SEG_Alc, zweck));
        if (zuschlag)
            Mehrzeilig.Zeilen(text, Texte.SEG_AlcZuschlagHinweis);
        Konstante(text, zuschlag ? "ALC+C+++1+ABK" : "ALC+A+++1+DI");
        Segmentende(text);
        if (ziele.Hat(prozent))
        {
            Satz(text, "SEG-" + prozent, string.Format(zuschlag ? Texte.SEG_PcdZuschlag : Texte.SEG_Pcd, zweck));
            Konstante(text, zuschlag ? "PCD+2:" : "PCD+1:");
            Feld(text, prozent, "Z6(2).TRIM", Leer);
            Segmentende(text);
        }
        if (ziele.Hat(betrag))
        {
            Satz(text, "SEG-" + betrag, string.Format(zuschlag ? Texte.SEG_Moa23 : Texte.SEG_Moa204, zweck));
            Konstante(text, zuschlag ? "MOA+23:" : "MOA+204:");
            Feld(text, betrag, "Z18(2).TRIM", Leer);
            Segmentende(text);
        }
    }

    /// <summary>
    /// Ob ein Belegdatum fehlt, das der Aufbau vorsieht – dann gilt das Tagesdatum.
    /// </summary>
    private static bool OhneBelegdatum(Ziele ziele)
        => ziele.Plan.Art.Bestellbezug && !ziele.Hat("DTM-137") && !(ziele.Ordnung(Ebene.Kopf, "DTM") < 0);

    /// <summary>
    /// Ob der Kopfsatz einen Vorgabe-Steuersatz für die Positionen führt.
    /// </summary>
    private static bool HatSteuerVorgabe(Ziele ziele)
    {
        // Both must hold: a line tax column to receive the default, and a column with that meaning
        // in the header record.
        if (!ziele.Hat("TAX-SATZ"))
            return false;
        var kopf = ziele.Satz(Kopf);
        return kopf != null && kopf.Felder.Any(f => f.Item3 == Bedeutung.SteuersatzVorgabe);
    }

    /// <summary>MEA mit Gewicht in Kilogramm; ohne Zielfeld entfällt der Satz.</summary>
    private static void Gewicht(StringBuilder text, Ziele ziele, string feld, string zweck)
    {
        if (!ziele.Hat(feld))
            return;
        Satz(text, "SEG-" + feld, zweck);
        // The last three characters of the field name are the measure qualifier. For example,
        // MEA-PAL-AAB gives MEA+PD+AAB+KGM:.
        Konstante(text, "MEA+PD+" + feld[^3..] + "+KGM:");
        Feld(text, feld, "Z15(3).TRIM", Leer);
        Segmentende(text);
    }

    private static void Zwischenspeicher(StringBuilder text, Ziele ziele)
    {
        text.AppendLine();
        text.AppendLine(Texte.SEG_Stand);
        text.AppendLine(": RECORD.TEMP");
        Mehrzeilig.Zeilen(text, Texte.SEG_BelegOffen);
        // Each flag is a single digit, set to 1 when a level opens and to 0 when it closes.
        Feld(text, "TMP-KOPF-OFFEN", "N1");
        Feld(text, "TMP-POS-OFFEN", "N1");
        Feld(text, "TMP-BELEG-OFFEN", "N1");
        // Optional work fields are declared under the same conditions under which RUN code uses
        // them.
        if (ziele.Hat("TMP-ANZAHL-SOLL"))
            Feld(text, "TMP-ANZAHL-SOLL", "Z6.TRIM");
        if (HatSteuerVorgabe(ziele))
            Feld(text, "TMP-STEUER-VORGABE", "Z6(2).TRIM", Leer);
        if (ziele.Satz(Packstueck) != null)
            Feld(text, "TMP-CPS-NR", "Z6.TRIM");
        text.AppendLine();
    }

    private static void Satz(StringBuilder text, string name, string zweck)
    {
        text.AppendLine();
        text.AppendLine($"*  {zweck}");
        text.AppendLine($": RECORD.{name}");
    }

    /// <summary>
    /// The name and format are joined. For example, CNT-ANZAHL with Z6.TRIM gives
    /// FIELD.CNT-ANZAHL.Z6.TRIM, with an optional "= preset".
    /// </summary>
    private static void Feld(StringBuilder text, string name, string form, string? vorbelegung = null)
        => Zeile(text, "FIELD." + name + "." + form, vorbelegung);

    /// <summary>
    /// A constant is the ~~TEXT template with the value in quotes.
    /// </summary>
    private static void Konstante(StringBuilder text, string wert) => Zeile(text, "~~TEXT", "\"" + wert + "\"");

    private static void Segmentende(StringBuilder text) => Zeile(text, "~~SEG-END");

    /// <summary>
    /// Without a value only the entry is written. With one, the entry is left-aligned to 34
    /// characters before " = ".
    /// </summary>
    private static void Zeile(StringBuilder text, string eintrag, string? wert = null)
        => text.AppendLine(wert == null ? ":    " + eintrag : $":    {eintrag,-34} = {wert}");

    /// <summary>Die Zielfelder des Plans mit Bedeutung und Stelle.</summary>
    private sealed class Ziele
    {
        /// <summary>Bedeutung und Stelle je Zielfeldname; die erste Zuordnung gilt.</summary>
        private readonly Dictionary<string, (Bedeutung Bedeutung, Stelle Stelle)> _ziele = new();

        /// <summary>
        /// All fields of all records are visited in plan order. TryAdd keeps the first meaning for
        /// a target field, matching ErsteSpalte. Meanings without a position are skipped.
        /// </summary>
        public Ziele(Vorschlagsplan plan)
        {
            Plan = plan;
            foreach (var (_, _, bedeutung) in plan.Saetze.SelectMany(s => s.Felder))
            {
                var stelle = plan[bedeutung];
                if (stelle != null)
                    _ziele.TryAdd(Zielfeld(bedeutung, stelle), (bedeutung, stelle));
            }
        }

        public Vorschlagsplan Plan { get; }

        public bool Hat(string zielfeld) => _ziele.ContainsKey(zielfeld);

        public bool Hat(Bedeutung bedeutung) => _ziele.Values.Any(z => z.Bedeutung == bedeutung);

        /// <summary>
        /// Entries are sorted ordinally by field name, so the output does not depend on dictionary
        /// order. For example, RFF-CT-NR comes before RFF-ON-NR.
        /// </summary>
        public IEnumerable<(string Feld, Stelle Stelle)> Von(Ebene ebene, string segment)
            => _ziele.Where(z => z.Value.Stelle.Ebene == ebene && z.Value.Stelle.Segment == segment)
                .Select(z => (z.Key, z.Value.Stelle)).OrderBy(z => z.Key, StringComparer.Ordinal);

        public Vorschlagssatz? Satz(Satzrolle rolle) => Plan.Satz(rolle);

        /// <summary>
        /// Null when the plan has no record for the role. Schliessen filters these out.
        /// </summary>
        public string? Kennung(Satzrolle rolle) => Satz(rolle)?.Kennung;

        /// <summary>Die Reihenfolge des Segments im Aufbau – je nach Nachrichtenart.</summary>
        public int Ordnung(Ebene ebene, string segment) => Plan.Aufbau.Ordnung(ebene, segment);

    }
}
