/*
 * Builds the text of a rule file that maps an inbound EANCOM message onto inhouse records, and
 * returns it wrapped in a Vorschlagsergebnis. Erzeuge creates a Vorschlagsplan, and every writer
 * below reads its records, fields and segment places from that plan while appending to one shared
 * StringBuilder. Schreibe emits the sections in a fixed order: header comment, global templates,
 * target records, source record, then the run section. The run section is itself emitted as
 * ordered IF S-SEG blocks for head, transition, positions, amounts and closing. Those blocks
 * coordinate through the working fields declared in RECORD.TEMP, chiefly TMP-KOPF, TMP-POS-OFFEN
 * and TMP-ZAEHLER, which decide when the head and position records are written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using IxraRix.EdiKonverter.Edifact.Directories;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Vorschlagsregelwerk Inbound: EANCOM-Nachricht zur internen Ausgabenstruktur (Inhouse).
/// </summary>
public static class EdifactNachInhouse
{
    /// <summary>
    /// Standardverzeichnis, wenn keines uebergeben wird.
    /// </summary>
    public const string Verzeichnis = "01B";

    /// <summary>
    /// Erzeugt aus einem Nachrichtenmodell und einem Inhouse die komplette Vorschlagsantwort.
    /// </summary>
    public static Vorschlagsergebnis Erzeuge(
        Nachrichtenart art,
        string beschreibung,
        EdifactDirectory? verzeichnis = null)
    {
        // Without an explicit directory, the one returned for the constant Verzeichnis is used, so
        // the plan always has a directory to derive places from.
        var plan = new Vorschlagsplan(art, beschreibung, verzeichnis ?? Verzeichnisse.Fuer(Verzeichnis));
        // Schreibe must produce the complete text before Ergebnis receives it, because the plan
        // both drives the writing and packages the result.
        return plan.Ergebnis(Schreibe(plan));
    }

    /// <summary>
    /// Schreibt die Regeldatei.
    /// </summary>
    private static string Schreibe(Vorschlagsplan plan)
    {
        // Every helper appends to this single builder, so the order of the calls below is exactly
        // the order of the sections in the generated file.
        var text = new StringBuilder();
        // The layout's separator character becomes the fixed value of the TRENNER template, so
        // every target record written by the rules uses that separator.
        var feldtrenner = plan.Layout.Feldtrenner.ToString();

        Kopfkommentar(text, plan);
        text.AppendLine("::GLOBAL-CONF");
        text.AppendLine(":  DECIMAL-MARK = \".\"");
        text.AppendLine(Texte.EI_Satzart);
        // The three templates defined here are referenced by name in every RECORD block that
        // Zielsaetze writes, so their names must stay in step with it.
        text.AppendLine(":  TEMPLATE ~~SATZART    FIELD.SATZART.X6.TRIM");
        text.AppendLine(":  TEMPLATE ~~TRENNER    FIELD.TRENNER.X1.TRIM  = \"" + feldtrenner + "\"");
        text.AppendLine(":  TEMPLATE ~~ZEILENENDE FIELD.ZEILENENDE.X2.TRIM = X\"0D0A\"");
        text.AppendLine();

        // Target records, including RECORD.TEMP, are declared before the run section that assigns
        // and writes them.
        Zielsaetze(text, plan);
        Quellsatz(text);
        Lauf(text, plan);

        return text.ToString();
    }

    /// <summary>
    /// Schreibt den Kopfkommentar der Regeldatei.
    /// </summary>
    private static void Kopfkommentar(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine("*---------------------------------------------------------------------------");
        text.AppendLine($"* Inbound: EANCOM {plan.Art.Id} ({plan.Art.Name}) -> Inhouse");
        text.AppendLine("*");
        // Mehrzeilig.Zeilen writes the formatted text as comment lines, with plan.Ausgabe filled
        // into the first placeholder of the header text.
        Mehrzeilig.Zeilen(text, string.Format(Texte.EI_Kopf, plan.Ausgabe));
        text.AppendLine("*");
        // The UNS snippet is filled in only when the message structure has a UNS segment;
        // otherwise the placeholder receives an empty string.
        Mehrzeilig.Zeilen(text, string.Format(Texte.EI_Ablauf, plan.Aufbau.HatUns ? Texte.EI_OderUns : ""));
        text.AppendLine("*---------------------------------------------------------------------------");
    }

    /// <summary>
    /// Definiert die Ziel-Saetze in der Form, die der Inhouse vorgibt.
    /// </summary>
    private static void Zielsaetze(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine("::TARGET-CONF");

        // Each planned record gets its own RECORD block: SATZART, a separator, then each field
        // followed by a separator, closed by ZEILENENDE; a record with two fields yields SATZART,
        // TRENNER, F1, TRENNER, F2, TRENNER, ZEILENENDE.
        foreach (var satz in plan.Saetze)
        {
            text.AppendLine();
            text.AppendLine($": RECORD.{satz.Name}");
            // The record's Kennung is the fixed value written into the SATZART column, which
            // identifies the record kind in the output.
            text.AppendLine($":    ~~SATZART                          = \"{satz.Kennung}\"");
            text.AppendLine(":    ~~TRENNER");
            foreach (var (feld, spalte, bedeutung) in satz.Felder)
            {
                // The comment line above each field states where its value comes from, or why it
                // has none, as decided by Kommentar.
                text.AppendLine($"*    {Kommentar(plan, feld, spalte, bedeutung)}");
                // The field's format is derived from the field's origin in the plan, not from its
                // meaning in this message.
                text.AppendLine($":    FIELD.{feld}.{Feldbedeutung.Feldform(plan.Ursprung(feld))}");
                text.AppendLine(":    ~~TRENNER");
            }
            text.AppendLine(":    ~~ZEILENENDE");
        }

        text.AppendLine();
        text.AppendLine(Texte.EI_Stand);
        // RECORD.TEMP is never written; it only holds working values for the run section: the
        // current qualifier, the last NAD qualifier, the IMD language, the DTM format code, the
        // CNT value, two flags and the LIN counter.
        text.AppendLine(": RECORD.TEMP");
        text.AppendLine(":    FIELD.TMP-QUAL.X3.TRIM");
        text.AppendLine(":    FIELD.TMP-NAD.X3.TRIM");
        text.AppendLine(":    FIELD.TMP-SPRACHE.X3.TRIM");
        text.AppendLine(":    FIELD.TMP-FORMAT.X3.TRIM");
        text.AppendLine(":    FIELD.TMP-CNT.Z6.TRIM");
        text.AppendLine(":    FIELD.TMP-KOPF.N1");
        text.AppendLine(":    FIELD.TMP-POS-OFFEN.N1");
        text.AppendLine(":    FIELD.TMP-ZAEHLER.Z6.TRIM");
        // TMP-RFF-POS is declared only when a position delivery date is planned; Lieferschein uses
        // it only when this holds and the position delivery note number is planned as well.
        if (plan.Hat(Bedeutung.LieferdatumPosition))
        {
            text.AppendLine(":    FIELD.TMP-RFF-POS.X3.TRIM");
        }

        text.AppendLine();
    }

    /// <summary>
    /// Erzeugt den Kommentar hinter einer Feldzeile.
    /// </summary>
    private static string Kommentar(Vorschlagsplan plan, string feld, string spalte, Bedeutung bedeutung)
    {
        // The plan's indexer yields the recognised segment place for this meaning, or null when no
        // place was found.
        var stelle = plan[bedeutung];
        if (stelle is not null)
        {
            return string.Format(Texte.EI_Aus, spalte, stelle.Beschreibung, stelle.Kurz);
        }

        // Without a place, the comment distinguishes a field for which the plan has no place in
        // this message type, naming the message id, from one that was simply not recognised.
        return plan.OhnePlatz(feld)
            ? string.Format(Texte.EI_NichtVorgesehen, spalte, plan.Art.Id)
            : string.Format(Texte.EI_NichtErkannt, spalte);
    }

    /// <summary>
    /// Der Quellsatz: jedes EDIFACT-Segment, erkannt an seinem Segmentnamen.
    /// </summary>
    private static void Quellsatz(StringBuilder text)
    {
        // Source records carry no record id: each EDIFACT segment becomes one S-SATZ, and its
        // first three characters in S-SEG are the tag that every run rule tests.
        text.AppendLine("::SOURCE-CONF");
        text.AppendLine(Texte.EI_Una);
        text.AppendLine(":  FORMAT = EDIFACT");
        text.AppendLine(":  NO-RECORD-ID");
        text.AppendLine(":  RECORD.S-SATZ");
        text.AppendLine(":     FIELD.S-SEG.X3");
        text.AppendLine();
    }

    /// <summary>
    /// Laufabschnitt – die verschachtelten Pruefungen fuer Kopf, Position, Merk-Felder und Abschluss.
    /// Die Reihenfolge folgt der EANCOM-Nachrichtenstruktur.
    /// </summary>
    private static void Lauf(StringBuilder text, Vorschlagsplan plan)
    {
        // The order of these calls is the order of the rule blocks; Uebergang comes before
        // Positionssegmente so its LIN block, which writes the pending record, stands ahead of the
        // LIN block that fills new position fields.
        text.AppendLine("::RUN-CONF");
        Kopfsegmente(text, plan);
        Uebergang(text, plan);
        Positionssegmente(text, plan);
        Betraege(text, plan);
        Abschluss(text, plan);
    }

    /// <summary>
    /// BGM, DTM, RFF (per Qualifier oder in die UStId-Felder der jeweiligen Partei), NAD, CUX, TOD, FTX.
    /// </summary>
    private static void Kopfsegmente(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine();
        text.AppendLine(Texte.EIL_Kopf);

        // Einer returns the first mapped field for a head-level BGM; when there is none, no BGM
        // block is written.
        var bgm = Einer(plan, Ebene.Kopf, "BGM");
        if (bgm is not null)
        {
            Zuweisung(text, "BGM", bgm, "BGM+*+VALUE");
        }

        // Alle yields one field per head DTM place, keeping the first field when several share a
        // place.
        var datumsstellen = Alle(plan, Ebene.Kopf, "DTM");
        if (datumsstellen.Count > 0)
        {
            text.AppendLine();
            text.AppendLine(": IF S-SEG = \"DTM\"");
            // When a position delivery note number is planned, head DTM rules apply only while
            // TMP-KOPF is 0, that is, before the head record is written, so DTM segments inside
            // the position groups leave the head fields alone.
            if (plan.Hat(Bedeutung.LieferscheinnummerPosition))
            {
                text.AppendLine(": AND TMP-KOPF = 0");
            }

            // The qualifier is read once into TMP-QUAL and then compared against each place's
            // qualifier in turn.
            text.AppendLine(":    TMP-QUAL                           = DTM+VALUE");
            foreach (var (feld, stelle) in datumsstellen)
            {
                var code = stelle.Qualifier;
                text.AppendLine($"*    {stelle.Beschreibung}");
                text.AppendLine($":    IF TMP-QUAL = \"{code}\"");
                // The format code of the date is kept in TMP-FORMAT so that the following check
                // can shorten values according to it.
                text.AppendLine($":       TMP-FORMAT                      = DTM+{code}:*:VALUE");
                // The alignment width 32 after seven spaces of indent, like 29 after ten, places
                // every equals sign in the same column, since 7 + 32 = 10 + 29 = 39.
                text.AppendLine($":       {feld,-32} = DTM+{code}:VALUE");
                Mehrzeilig.Zeilen(text, Texte.EIL_Format203);
                text.AppendLine(":       IF TMP-FORMAT = \"203\"");
                text.AppendLine(":       OR TMP-FORMAT = \"718\"");
                // For format 203 or 718 only the first eight characters are kept; a 12-character
                // value, for example, is cut to its first 8.
                text.AppendLine($":          {feld,-29} = SUBSTRING (1,8,{feld})");
                text.AppendLine(":       END-IF");
                // Inbound date conversion is looked up from the field's origin; a null result
                // leaves the value as read and cut, with no FORMAT-DATE line.
                var format = Feldbedeutung.Datumsformat(plan.Ursprung(feld), outbound: false);
                if (format is not null)
                {
                    text.AppendLine($":       {feld,-32} = FORMAT-DATE ({feld}, \"{format}\")");
                }

                text.AppendLine(":    END-IF");
            }

            text.AppendLine(": END-IF");
        }

        // Only head RFF places whose meaning has a mapped field remain, each carried with its
        // field, meaning and place.
        var referenzen = plan.Stellen(Ebene.Kopf, "RFF")
            .Where(s => plan.Feld(s.Item1) is not null)
            .Select(s => (Feld: plan.Feld(s.Item1)!, Bedeutung: s.Item1, Stelle: s.Item2))
            .ToList();

        var aufKopfpositionGeprueft = new HashSet<string>();

        // Only places outside any group are used, and HashSet.Add returns false for a repeated
        // short code, so the first reference per Kurz wins; ToList runs this side-effecting filter
        // exactly once.
        var gekoppelt = referenzen
            .Where(r => r.Stelle.Gruppe.Length == 0 && aufKopfpositionGeprueft.Add(r.Stelle.Kurz))
            .Select(r => (r.Feld, r.Stelle.Qualifier, Referenz: $"RFF+{r.Stelle.Qualifier}:VALUE", r.Stelle.Beschreibung))
            .ToList();

        // VAT-ID meanings tied to a party are assigned separately from RFF+VA, depending on which
        // party's NAD came last; a reference may appear in both lists.
        var rollengebunden = referenzen
            .Where(r => Feldbedeutung.IstUStId(r.Bedeutung) && Feldbedeutung.Partei(r.Bedeutung) is not null)
            .Select(r => (r.Feld, Partei: Feldbedeutung.Partei(r.Bedeutung)!, r.Stelle.Beschreibung))
            .ToList();

        // The last NAD qualifier is remembered in TMP-NAD only when a party-bound VAT-ID needs it,
        // and this block is emitted ahead of the RFF block that reads it.
        if (rollengebunden.Count > 0)
        {
            text.AppendLine();
            text.AppendLine(Texte.EIL_Partei);
            text.AppendLine(": IF S-SEG = \"NAD\"");
            text.AppendLine(":    TMP-NAD                            = NAD+VALUE");
            text.AppendLine(": END-IF");
        }

        if (gekoppelt.Count > 0 || rollengebunden.Count > 0)
        {
            text.AppendLine();
            text.AppendLine(": IF S-SEG = \"RFF\"");
            // The same TMP-KOPF = 0 restriction as for DTM keeps the position-level RFF blocks
            // written by Lieferschein from overwriting head references.
            if (plan.Hat(Bedeutung.LieferscheinnummerPosition))
            {
                text.AppendLine(": AND TMP-KOPF = 0");
            }

            text.AppendLine(":    TMP-QUAL                           = RFF+VALUE");
            foreach (var (feld, code, referenz, beschreibung) in gekoppelt)
            {
                text.AppendLine($"*    {beschreibung}");
                text.AppendLine($":    IF TMP-QUAL = \"{code}\"");
                text.AppendLine($":       {feld,-32} = {referenz}");
                text.AppendLine(":    END-IF");
            }

            if (rollengebunden.Count > 0)
            {
                // Party-bound assignments all sit under qualifier VA and are chosen by comparing
                // TMP-NAD with each meaning's party.
                text.AppendLine(":    IF TMP-QUAL = \"VA\"");
                foreach (var (feld, partei, beschreibung) in rollengebunden)
                {
                    text.AppendLine($"*       {beschreibung}");
                    text.AppendLine($":       IF TMP-NAD = \"{partei}\"");
                    text.AppendLine($":          {feld,-29} = RFF+VA:VALUE");
                    text.AppendLine(":       END-IF");
                }

                text.AppendLine(":    END-IF");
            }

            text.AppendLine(": END-IF");
        }

        // Each NAD reference inserts the placeholders from Adressteil before VALUE, so a street
        // field becomes NAD+{Qualifier}+*+*+*+VALUE and a field with no address part becomes
        // NAD+{Qualifier}+VALUE.
        var namen = plan.Stellen(Ebene.Kopf, "NAD")
            .Where(s => plan.Feld(s.Item1) is not null)
            .Select(s => (Feld: plan.Feld(s.Item1)!, s.Item2.Qualifier, Referenz: $"NAD+{s.Item2.Qualifier}+{Adressteil(s.Item1)}VALUE", s.Item2.Beschreibung))
            .ToList();
        if (namen.Count > 0)
        {
            // Qualifiziert groups by qualifier, so several address parts of the same party share
            // one IF TMP-QUAL block.
            Qualifiziert(text, "NAD", namen, leer: true);
        }

        var waehrung = Einer(plan, Ebene.Kopf, "CUX");
        if (waehrung is not null)
        {
            // The currency field is read from the CUX+2 pattern on every CUX segment, whatever its
            // other qualifiers.
            Zuweisung(text, "CUX", waehrung, "CUX+2:VALUE");
        }

        var lieferbedingung = Einer(plan, Ebene.Kopf, "TOD");
        if (lieferbedingung is not null)
        {
            text.AppendLine();
            text.AppendLine(": IF S-SEG = \"TOD\"");
            // The same field is assigned twice, first from the TOD element and then from its
            // fourth component, in that order.
            text.AppendLine($":    {lieferbedingung,-32} = TOD+*+*+VALUE");
            text.AppendLine($":    {lieferbedingung,-32} = TOD+*+*+:::VALUE");
            text.AppendLine(": END-IF");
        }

        // Head and position FTX places are merged into one block; Alle's deduplication runs per
        // level, so a place can appear once from each.
        var texte = Alle(plan, Ebene.Kopf, "FTX").Concat(Alle(plan, Ebene.Position, "FTX")).ToList();
        if (texte.Count == 0)
        {
            return;
        }

        text.AppendLine();
        text.AppendLine(Texte.EIL_Texte);
        // leer is false because the blank line and heading have just been written above the block.
        Qualifiziert(text, "FTX", texte.Select(t => (t.Item1, t.Item2.Qualifier, "FTX+*+++VALUE", t.Item2.Beschreibung)).ToList(), leer: false);
    }

    /// <summary>
    /// Schreibt bei LIN (und, falls die Nachricht ein UNS hat, bei UNS) den offenen Kopf- bzw. Positionssatz weg.
    /// </summary>
    private static void Uebergang(StringBuilder text, Vorschlagsplan plan)
    {
        // The UNS flag controls both the heading text and the extra OR S-SEG = "UNS" condition.
        var mitUns = plan.Aufbau.HatUns;

        text.AppendLine();
        text.AppendLine(mitUns ? Texte.EIL_UebergangUns : Texte.EIL_Uebergang);
        text.AppendLine(": IF S-SEG = \"LIN\"");
        if (mitUns)
        {
            text.AppendLine(": OR S-SEG = \"UNS\"");
        }

        // The head record is written once per message: TMP-KOPF stays 0 until the first LIN or
        // UNS, is set to 1 here and is reset to 0 by the closing block at UNT.
        text.AppendLine(":    IF TMP-KOPF = 0");
        SchreibeSatz(text, plan, Satzrolle.Kopf, Satzrolle.Kopftext, "      ");
        text.AppendLine(":       TMP-KOPF                        = 1");
        text.AppendLine(":    END-IF");
        // A position is written only when the next LIN (or UNS) arrives, because TMP-POS-OFFEN is
        // set by the LIN block in Positionssegmente after its fields start filling.
        text.AppendLine(":    IF TMP-POS-OFFEN = 1");
        SchreibeSatz(text, plan, Satzrolle.Position, Satzrolle.Positionstext, "      ");
        text.AppendLine(":       TMP-POS-OFFEN                   = 0");
        text.AppendLine(":    END-IF");
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Schreibt einen Satz der Vorlage, gefolgt vom zugehoerigen Textsatz sofern einer vorhanden ist
    /// und der erste Textwert nicht leer ist.
    /// </summary>
    private static void SchreibeSatz(StringBuilder text, Vorschlagsplan plan, Satzrolle rolle, Satzrolle textrolle, string einzug)
    {
        // If the plan has no record for the role, nothing is written, not even the matching text
        // record.
        var satz = plan.Satz(rolle);
        if (satz is null)
        {
            return;
        }

        text.AppendLine($": {einzug}WRITE {satz.Name}");

        var textsatz = plan.Satz(textrolle);
        if (textsatz is null || textsatz.Felder.Count == 0)
        {
            return;
        }

        // The text record is written only when its first field is non-empty; a Kopftext with
        // fields T1 and T2 yields IF T1 NOT = EMPTY.
        var erstesFeld = textsatz.Felder[0].Item1;
        text.AppendLine($": {einzug}IF {erstesFeld} NOT = EMPTY");
        text.AppendLine($": {einzug}   WRITE {textsatz.Name}");
        text.AppendLine($": {einzug}END-IF");
    }

    /// <summary>
    /// LIN, Artikelnummer und Artikeltext, Menge, Preis und Steuer.
    /// </summary>
    private static void Positionssegmente(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine();
        text.AppendLine(Texte.EIL_Positionen);
        text.AppendLine(": IF S-SEG = \"LIN\"");
        var positionsnummer = plan.Feld(Bedeutung.Positionsnummer);
        // A LIN assignment is written only when the meaning both has a mapped field and is
        // recognised in the plan.
        if (positionsnummer is not null && plan.Hat(Bedeutung.Positionsnummer))
        {
            text.AppendLine($":    {positionsnummer,-32} = LIN+VALUE");
        }

        var gtin = plan.Feld(Bedeutung.Gtin);
        if (gtin is not null && plan.Hat(Bedeutung.Gtin))
        {
            text.AppendLine($":    {gtin,-32} = LIN+*+*+VALUE");
        }

        // Each LIN marks a position as pending and adds one to TMP-ZAEHLER, which the closing
        // block compares with CNT and copies into the summary field.
        text.AppendLine(":    TMP-POS-OFFEN                      = 1");
        text.AppendLine(":    INC (TMP-ZAEHLER)");
        text.AppendLine(": END-IF");

        var artikelnummer = Einer(plan, Ebene.Position, "PIA");
        if (artikelnummer is not null)
        {
            Zuweisung(text, "PIA", artikelnummer, "PIA+*+VALUE");
        }

        var artikelbeschreibung = Einer(plan, Ebene.Position, "IMD");
        if (artikelbeschreibung is not null)
        {
            text.AppendLine();
            text.AppendLine(": IF S-SEG = \"IMD\"");
            // The language is reset to EMPTY before each read so that a language from an earlier
            // IMD cannot carry over; the description is taken only for DE or no language.
            if (plan.Aufbau.ImdMitSprache)
            {
                text.AppendLine(":    TMP-SPRACHE                        = EMPTY");
                text.AppendLine(":    TMP-SPRACHE                        = IMD+*+*+:::*::VALUE");
                text.AppendLine(":    IF TMP-SPRACHE = \"DE\"");
                text.AppendLine(":    OR TMP-SPRACHE = EMPTY");
                text.AppendLine($":       {artikelbeschreibung,-32} = IMD+*+*+:::VALUE");
                text.AppendLine(":    END-IF");
            }
            else
            {
                text.AppendLine($":    {artikelbeschreibung,-32} = IMD+*+*+:::VALUE");
            }

            text.AppendLine(": END-IF");
        }

        // Alle drops the unit meaning, so this block appears only when another QTY field is
        // planned; the unit is then added inside the same qualifier check.
        if (Alle(plan, Ebene.Position, "QTY").Count > 0)
        {
            // Only the quantity qualifier of the message type is handled; QTY segments with other
            // qualifiers assign nothing.
            var mengencode = plan.Art.Mengenqualifier;
            text.AppendLine();
            text.AppendLine(": IF S-SEG = \"QTY\"");
            text.AppendLine(":    TMP-QUAL                           = QTY+VALUE");
            text.AppendLine($"*    {plan.Art.Mengenbeschreibung}");
            text.AppendLine($":    IF TMP-QUAL = \"{mengencode}\"");
            var menge = plan.Feld(Bedeutung.Menge);
            if (menge is not null && plan.Hat(Bedeutung.Menge))
            {
                text.AppendLine($":       {menge,-32} = QTY+{mengencode}:VALUE");
            }

            var einheit = plan.Feld(Bedeutung.Einheit);
            if (einheit is not null && plan.Hat(Bedeutung.Einheit))
            {
                text.AppendLine($":       {einheit,-32} = QTY+{mengencode}:*:VALUE");
            }

            text.AppendLine(":    END-IF");
            text.AppendLine(": END-IF");
        }

        var preis = Einer(plan, Ebene.Position, "PRI");
        if (preis is not null)
        {
            // Price and tax each use one fixed qualifier and pattern and always start with a blank
            // line, since leer defaults to true.
            Qualifiziert(text, "PRI", new List<(string, string, string, string)>
            {
                (preis, "AAA", "PRI+AAA:VALUE", Texte.S_Preis),
            });
        }

        var steuer = Einer(plan, Ebene.Position, "TAX");
        if (steuer is not null)
        {
            Qualifiziert(text, "TAX", new List<(string, string, string, string)>
            {
                (steuer, "7", "TAX+7+*+++:::VALUE", Texte.S_Steuersatz),
            });
        }

        // Lieferschein comes last so that its position-level RFF and DTM blocks, limited to
        // TMP-KOPF = 1, follow the head blocks.
        Lieferschein(text, plan);
    }

    /// <summary>
    /// In DESADV sitzt die Lieferscheinnummer nicht im Kopf, sondern in der Positionsgruppe,
    /// die fuer jede LIN-Zeile wiederholt wird. Der Merker gehoert deshalb nur zu dieser Gruppe.
    /// </summary>
    private static void Lieferschein(StringBuilder text, Vorschlagsplan plan)
    {
        // Both conditions must hold: the meaning is planned and it has a mapped field; otherwise
        // no position reference rules are written.
        if (!plan.Hat(Bedeutung.LieferscheinnummerPosition) || plan.Feld(Bedeutung.LieferscheinnummerPosition) is null)
        {
            return;
        }

        var nummer = plan.Feld(Bedeutung.LieferscheinnummerPosition);
        // The delivery date is handled only when it is planned; a null date also skips TMP-RFF-POS
        // and its reset.
        var datum = plan.Hat(Bedeutung.LieferdatumPosition) ? plan.Feld(Bedeutung.LieferdatumPosition) : null;

        text.AppendLine();
        text.AppendLine(Texte.EIL_LieferscheinPosition);
        text.AppendLine(": IF S-SEG = \"RFF\"");
        // TMP-KOPF = 1 holds only after the head record has been written, so this block sees just
        // the RFF segments inside the positions.
        text.AppendLine(": AND TMP-KOPF = 1");
        text.AppendLine(":    TMP-QUAL                           = RFF+VALUE");
        if (datum is not null)
        {
            // Remembering the qualifier of the last RFF lets the following DTM rule tell whether
            // the date belongs to a DQ reference.
            text.AppendLine(":    TMP-RFF-POS                        = TMP-QUAL");
        }

        text.AppendLine($"*    {Texte.S_LieferscheinPosition}");
        text.AppendLine(":    IF TMP-QUAL = \"DQ\"");
        text.AppendLine($":       {nummer,-32} = RFF+DQ:VALUE");
        text.AppendLine(":    END-IF");
        text.AppendLine(": END-IF");
        if (datum is null)
        {
            return;
        }

        text.AppendLine();
        text.AppendLine(": IF S-SEG = \"DTM\"");
        text.AppendLine(": AND TMP-KOPF = 1");
        // DTM 171 is taken only directly after a DQ reference, so dates of other references in the
        // group are ignored.
        text.AppendLine(": AND TMP-RFF-POS = \"DQ\"");
        text.AppendLine(":    TMP-QUAL                           = DTM+VALUE");
        text.AppendLine($"*    {Texte.S_LieferdatumPosition}");
        text.AppendLine(":    IF TMP-QUAL = \"171\"");
        text.AppendLine(":       TMP-FORMAT                      = DTM+171:*:VALUE");
        text.AppendLine($":       {datum,-32} = DTM+171:VALUE");
        Mehrzeilig.Zeilen(text, Texte.EIL_Format203);
        text.AppendLine(":       IF TMP-FORMAT = \"203\"");
        text.AppendLine(":       OR TMP-FORMAT = \"718\"");
        text.AppendLine($":          {datum,-29} = SUBSTRING (1,8,{datum})");
        text.AppendLine(":       END-IF");
        // The same conversion lookup as for head dates decides whether a FORMAT-DATE line follows.
        var format = Feldbedeutung.Datumsformat(plan.Ursprung(datum), outbound: false);
        if (format is not null)
        {
            text.AppendLine($":       {datum,-32} = FORMAT-DATE ({datum}, \"{format}\")");
        }

        text.AppendLine(":    END-IF");
        text.AppendLine(": END-IF");
        text.AppendLine();
        // Clearing TMP-RFF-POS at LIN, UNS and UNT stops a DQ reference from one position binding
        // a DTM in the next.
        text.AppendLine(": IF S-SEG = \"LIN\"");
        text.AppendLine(": OR S-SEG = \"UNS\"");
        text.AppendLine(": OR S-SEG = \"UNT\"");
        text.AppendLine(":    TMP-RFF-POS                        = EMPTY");
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Positions- und Abschluss-MOA in einem gemeinsamen qualifizierten Block.
    /// </summary>
    private static void Betraege(StringBuilder text, Vorschlagsplan plan)
    {
        // Position and closing MOA places share one block; Qualifiziert merges equal qualifiers
        // from both levels into one IF and comments each field inside it.
        var betraege = Alle(plan, Ebene.Position, "MOA").Concat(Alle(plan, Ebene.Abschluss, "MOA")).ToList();
        if (betraege.Count > 0)
        {
            Qualifiziert(text, "MOA", betraege
                .Select(b => (b.Item1, b.Item2.Qualifier, $"MOA+{b.Item2.Qualifier}:VALUE", b.Item2.Beschreibung))
                .ToList(), leer: true);
        }
    }

    /// <summary>
    /// CNT-Pruefung, letzte offene Position, Summenzaehler und Zaehlerbeginn des neuen Teils.
    /// </summary>
    private static void Abschluss(StringBuilder text, Vorschlagsplan plan)
    {
        text.AppendLine();
        text.AppendLine(Texte.EIL_Abschluss);

        text.AppendLine(": IF S-SEG = \"CNT\"");
        // The count from CNT+2 is kept only to be compared with the LIN counter at UNT.
        text.AppendLine(":    TMP-CNT                            = CNT+2:VALUE");
        text.AppendLine(": END-IF");
        text.AppendLine();

        text.AppendLine(": IF S-SEG = \"UNT\"");
        text.AppendLine(Texte.EIL_LetztePosition);
        // At UNT no further LIN follows, so the last pending position is written here.
        text.AppendLine(":    IF TMP-POS-OFFEN = 1");
        SchreibeSatz(text, plan, Satzrolle.Position, Satzrolle.Positionstext, "      ");
        text.AppendLine(":       TMP-POS-OFFEN                   = 0");
        text.AppendLine(":    END-IF");
        var summenzaehler = plan.Feld(Bedeutung.AnzahlPositionen);
        // The summary field receives the number of LIN segments counted in this message.
        if (summenzaehler is not null && plan.Hat(Bedeutung.AnzahlPositionen))
        {
            text.AppendLine($":    {summenzaehler,-32} = TMP-ZAEHLER");
        }

        // A mismatch between the CNT value and the counted LINs only adds the warning text;
        // processing continues.
        text.AppendLine(":    IF TMP-CNT NOT = TMP-ZAEHLER");
        text.AppendLine(Texte.EIL_CntWarnung);
        text.AppendLine(":    END-IF");

        // The closing record, when the plan has one, is written after the last position.
        var schluss = plan.Satz(Satzrolle.Ende);
        if (schluss is not null)
        {
            text.AppendLine($":    WRITE {schluss.Name}");
        }

        text.AppendLine(Texte.EIL_Neu);
        // Resetting the flag and counter lets the next message in the same interchange write its
        // own head and count from zero.
        text.AppendLine(":    TMP-KOPF                           = 0");
        text.AppendLine(":    TMP-ZAEHLER                        = 0");
        text.AppendLine(": END-IF");
    }

    // -----------------------------------------------------------------------
    // Hilfsfunktionen
    // -----------------------------------------------------------------------

    /// <summary>
    /// Alle Vorschlagsfelder, die zu diesem Segment zaehlen, je Stelle das erste.
    /// </summary>
    private static List<(string, Stelle)> Alle(Vorschlagsplan plan, Ebene ebene, string segment) =>
        plan.Stellen(ebene, segment)
            .Where(s => s.Item1 != Bedeutung.Einheit)
            .Select(s => (Feld: plan.Feld(s.Item1), Stelle: s.Item2))
            .Where(s => s.Feld is not null)
            .GroupBy(s => s.Stelle.Kurz)
            .Select(g => g.First())
            .Select(s => (s.Feld!, s.Stelle))
            .ToList();

    /// <summary>
    /// Das erste vorgesehene Feld für einen Segmenttyp.
    /// </summary>
    private static string? Einer(Vorschlagsplan plan, Ebene ebene, string segment) =>
        Alle(plan, ebene, segment).Select(s => s.Item1).FirstOrDefault();

    /// <summary>
    /// Schreibt eine unbedingte Zuweisung, gekapselt in eine Segmentbedingung.
    /// </summary>
    private static void Zuweisung(StringBuilder text, string segment, string feld, string muster)
    {
        text.AppendLine();
        text.AppendLine($": IF S-SEG = \"{segment}\"");
        // The field name is padded to 32 characters so that the assignment lines up with the other
        // generated lines.
        text.AppendLine($":    {feld,-32} = {muster}");
        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Schreibt einen qualifizierten Block: Pruefung des Qualifiers, dann je Qualifier eine Zuweisung.
    /// </summary>
    private static void Qualifiziert(StringBuilder text, string segment, List<(string Feld, string Qualifier, string Referenz, string Beschreibung)> zweige, bool leer = true)
    {
        // leer adds a blank line before the block; callers that write their own heading pass
        // false.
        if (leer)
        {
            text.AppendLine();
        }

        text.AppendLine($": IF S-SEG = \"{segment}\"");
        text.AppendLine($":    TMP-QUAL                           = {segment}+VALUE");
        // GroupBy keeps the order in which qualifiers first appear, so the blocks follow the order
        // of the input list.
        foreach (var gruppe in zweige.GroupBy(z => z.Qualifier))
        {
            // Ein einzelner Zweig traegt seinen Kommentar vor der Pruefung, mehrere je Zuweisung.
            var einzeln = gruppe.Count() == 1;
            if (einzeln)
            {
                text.AppendLine($"*    {gruppe.First().Beschreibung}");
            }

            // Each distinct qualifier gets exactly one IF, and all fields sharing it are assigned
            // inside that IF in list order.
            text.AppendLine($":    IF TMP-QUAL = \"{gruppe.Key}\"");
            foreach (var (feld, _, referenz, beschreibung) in gruppe)
            {
                if (!einzeln)
                {
                    text.AppendLine($"*       {beschreibung}");
                }

                text.AppendLine($":       {feld,-32} = {referenz}");
            }

            text.AppendLine(":    END-IF");
        }

        text.AppendLine(": END-IF");
    }

    /// <summary>
    /// Die Platzhalter vor dem gemappten Adressteil einer NAD-Zuweisung.
    /// </summary>
    private static string Adressteil(Bedeutung bedeutung) => Feldbedeutung.Teil(bedeutung) switch
    {
        global::IxraRix.EdiKonverter.Runtime.Vorschlag.Adressteil.Name => "*+*+",
        global::IxraRix.EdiKonverter.Runtime.Vorschlag.Adressteil.Strasse => "*+*+*+",
        global::IxraRix.EdiKonverter.Runtime.Vorschlag.Adressteil.Ort => "*+*+*+*+",
        global::IxraRix.EdiKonverter.Runtime.Vorschlag.Adressteil.Plz => "*+*+*+*+*+*+",
        global::IxraRix.EdiKonverter.Runtime.Vorschlag.Adressteil.Land => "*+*+*+*+*+*+*+",
        _ => "",
    };
}
