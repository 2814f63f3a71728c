using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>
/// Bedeutungssuche fuer Feldnamen: ordnet einem Feld- oder Spaltennamen
/// ueber ein deutsches und ein englisches Woerterbuch seine Bedeutung zu.
/// </summary>
public static partial class Feldbedeutung
{
    /// <remarks>
    /// Ein Eintrag je Bedeutung, die Woerter innerhalb sind gegeneinander
    /// austauschbar. Ein Wort trifft als ganzer Feldname; ansonsten trifft es
    /// als Teil eines zusammengesetzten Namens, wobei laengere Woerter vor
    /// kuerzeren gepruefen werden und Woerter aus <see cref="NurGanz"/> nur
    /// als ganzer Name zaehlen.
    /// </remarks>
    private static readonly (Bedeutung Bedeutung, string[] Woerter)[] Deutsch;

    private static readonly (Bedeutung Bedeutung, string[] Woerter)[] Englisch;

    /// <summary>
    /// Beide Sprachen zusammen, Deutsch vor Englisch. Die Fassung wird aus den
    /// zwei Listen gefuegt: Aenderungen gehen nur in die Sprachlisten.
    /// </summary>
    private static readonly (Bedeutung Bedeutung, string[] Woerter)[] Woerterbuch;

    /// <summary>
    /// Woerter, die nur als ganzer Feldname zaehlen, weil sie sonst als
    /// Wortteile in fremden Feldnamen stuenden.
    /// </summary>
    private static readonly HashSet<string> NurGanz;

    /// <summary>
    /// Anschriftenteil und Parteikreis je Anschriftenbedeutung
    /// (<see cref="Teil"/>, <see cref="Partei"/>, <see cref="Anschrift"/>).
    /// </summary>
    private static readonly (Bedeutung Feld, Adressteil Teil, string Partei)[] Anschriften;

    /// <summary>
    /// GLN- und Steuernummerbedeutung je Parteikreis (<see cref="IstUStId"/>,
    /// <see cref="IstGln"/>, <see cref="UStId"/>).
    /// </summary>
    private static readonly (Bedeutung Gln, Bedeutung UStId, string Partei)[] Parteien;

    /// <summary>Die am staerksten zutreffende Bedeutung zu einem Feldnamen.</summary>
    public static Bedeutung Erkenne(string spaltenname)
    {
        // Dictionary words are stored in this simplified form, so "Bestell-Datum" and
        // "BESTELLDATUM" both become "bestelldatum". A null name throws here, from Trim.
        var name = Vereinfache(spaltenname);
        // Names made only of spaces or punctuation simplify to an empty string and are reported as
        // unknown before any lookup.
        if (name.Length == 0)
            return Bedeutung.Unbekannt;

        // First pass: a name equal to a whole word is matched here, and this is the only way words
        // in NurGanz can match at all. Entries are scanned in Woerterbuch order, so a word listed
        // under two meanings resolves to the earlier one, German before English.
        foreach (var (bedeutung, woerter) in Woerterbuch)
            if (woerter.Any(w => name == w))
                return bedeutung;

        // Second pass: every word not in NurGanz is tried as a substring, longest first, so the
        // most specific word wins. For "rabattbetragnetto", "rabattbetrag" (12 letters) is tested
        // before "rabatt" (6) and "netto" (5), giving RabattBetrag. OrderByDescending is a stable
        // sort, so words of equal length keep dictionary order. In "preisnetto", "preis" and
        // "netto" both have 5 letters, and Preis wins because it stands before Nettogewicht in
        // Deutsch. The flattened, sorted list is rebuilt on every call.
        foreach (var (bedeutung, wort) in
                 Woerterbuch.SelectMany(e => e.Woerter.Select(w => (e.Bedeutung, wort: w)))
                            .Where(e => !NurGanz.Contains(e.wort))
                            .OrderByDescending(e => e.wort.Length))
            if (name.Contains(wort, StringComparison.Ordinal))
                return bedeutung;

        return Bedeutung.Unbekannt;
    }

    /// <summary>
    /// Feldnamen klein geschrieben auf Buchstaben und Ziffern zusammengezogen,
    /// Umlaute und &#223; ausgeschrieben (&quot;Preis je Einheit&quot; wird
    /// &quot;preisjeeinheit&quot;).
    /// </summary>
    public static string Vereinfache(string name)
    {
        var sb = new StringBuilder();
        // Lower-casing invariantly before the switch lets upper-case umlauts reach the umlaut
        // cases and makes the result independent of the current culture.
        var klein = name.Trim().ToLowerInvariant();
        foreach (var c in klein)
        {
            switch (c)
            {
                case 'ä':
                    sb.Append("ae");
                    break;
                case 'ö':
                    sb.Append("oe");
                    break;
                case 'ü':
                    sb.Append("ue");
                    break;
                case 'ß':
                    sb.Append("ss");
                    break;
                default:
                    // Every other character that is not a letter or digit is dropped, so spaces,
                    // dots, hyphens and underscores vanish: "Pos.-Nr." becomes "posnr". Other
                    // accented letters are kept as they are, not spelled out.
                    if (char.IsLetterOrDigit(c))
                        sb.Append(c);
                    break;
            }
        }

        // The result may be empty; Erkenne checks for that.
        return sb.ToString();
    }

    /// <summary>
    /// Der Anschriftenteil einer Bedeutung (<c>null</c>, wenn sie ihn nicht
    /// hat).
    /// </summary>
    public static Adressteil? Teil(Bedeutung bedeutung)
        => Anschriften.Where(a => a.Feld == bedeutung).Select(a => (Adressteil?)a.Teil).FirstOrDefault();

    /// <summary>
    /// Der Parteikreis einer Bedeutung (<c>null</c>, wenn sie keinen hat):
    /// <c>BY</c>, <c>SU</c>, <c>DP</c> oder <c>IV</c>.
    /// </summary>
    public static string? Partei(Bedeutung bedeutung)
        => Anschriften.Where(a => a.Feld == bedeutung).Select(a => a.Partei)
                      .Concat(Parteien.Where(p => p.Gln == bedeutung || p.UStId == bedeutung).Select(p => p.Partei))
                      .FirstOrDefault();

    /// <summary>Ob die Bedeutung die USt-/Steuernummer einer Partei ist.</summary>
    public static bool IstUStId(Bedeutung bedeutung)
        => Parteien.Any(p => p.UStId == bedeutung);

    /// <summary>Ob die Bedeutung die GLN einer Partei ist.</summary>
    public static bool IstGln(Bedeutung bedeutung)
        => Parteien.Any(p => p.Gln == bedeutung);

    /// <summary>Die Bedeutung einer Anschriftenangabe aus Teil und Rolle.</summary>
    public static Bedeutung Anschrift(Adressteil teil, string partei)
        => Anschriften.First(a => a.Teil == teil && a.Partei == partei).Feld;

    /// <summary>Die Bedeutung der Steuernummer einer Rolle.</summary>
    public static Bedeutung UStId(string partei)
        => Parteien.First(p => p.Partei == partei).UStId;

    /// <summary>Der Rollenname zum Parteikreis.</summary>
    public static string ParteiText(string partei) => partei switch
    {
        "BY" => Texte.V_ParteiBY,   // Kaeufer
        "SU" => Texte.V_ParteiSU,   // Lieferant
        "IV" => Texte.V_ParteiIV,   // Rechnungsempfaenger
        _    => Texte.V_ParteiDP,   // Lieferanschrift
    };

    /// <summary>
    /// Ob die Bedeutung zum Positionsteil gehoert (je Zeile wiederholt).
    /// </summary>
    public static bool GehoertZurPosition(Bedeutung bedeutung) => bedeutung is
        Bedeutung.Positionsnummer or Bedeutung.Gtin or Bedeutung.Artikelnummer or Bedeutung.Menge or Bedeutung.Einheit
        or Bedeutung.Artikelbezeichnung or Bedeutung.Positionstext or Bedeutung.Preis or Bedeutung.Positionsbetrag
        or Bedeutung.Steuersatz or Bedeutung.Losnummer or Bedeutung.Mindesthaltbarkeit
        or Bedeutung.LieferscheinnummerPosition or Bedeutung.LieferdatumPosition;

    /// <summary>
    /// Ob die Bedeutung einen Positionssatz kennzeichnet (GTIN,
    /// Artikelnummer, Menge, Einheit, Bezeichnung).
    /// </summary>
    public static bool KennzeichnetPosition(Bedeutung bedeutung) => bedeutung is
        Bedeutung.Gtin or Bedeutung.Artikelnummer or Bedeutung.Menge or Bedeutung.Einheit or Bedeutung.Artikelbezeichnung;

    /// <summary>Ob die Bedeutung einen Rabatt benennt.</summary>
    public static bool IstRabatt(Bedeutung bedeutung) => bedeutung is
        Bedeutung.RabattProzent or Bedeutung.RabattBetrag;

    /// <summary>Ob die Bedeutung einen Zuschlag benennt.</summary>
    public static bool IstZuschlag(Bedeutung bedeutung) => bedeutung is
        Bedeutung.ZuschlagProzent or Bedeutung.ZuschlagBetrag;

    /// <summary>
    /// Ob die Bedeutung zur Sendungssummierung gehoert (Anzahl Packstuecke,
    /// Sendungsgewichte).
    /// </summary>
    public static bool GehoertZurSendung(Bedeutung bedeutung) => bedeutung is
        Bedeutung.AnzahlPackstuecke or Bedeutung.SendungBrutto or Bedeutung.SendungNetto;

    /// <summary>
    /// Ob die Bedeutung zum Packstueck gehoert.
    /// </summary>
    public static bool GehoertZumPackstueck(Bedeutung bedeutung) => bedeutung is
        Bedeutung.PackstueckNummer or Bedeutung.Sscc or Bedeutung.Bruttogewicht or Bedeutung.Nettogewicht;

    /// <summary>
    /// Ob die Bedeutung zum Abschluss gehoert (je Dokument).
    /// </summary>
    public static bool GehoertZumAbschluss(Bedeutung bedeutung) => bedeutung is
        Bedeutung.AnzahlPositionen or Bedeutung.Warenwert or Bedeutung.Steuerbetrag or Bedeutung.Rechnungsbetrag
        or Bedeutung.Steuerbasis;

    /// <summary>
    /// Das Datumsformat einer Datumsbedeutung (<c>null</c>, wenn sie dafuer
    /// kein Format hat), je Richtung.
    /// </summary>
    public static string? Datumsformat(Bedeutung bedeutung, bool outbound)
        => bedeutung is Bedeutung.Bestelldatum or Bedeutung.Lieferdatum
                            or Bedeutung.Mindesthaltbarkeit or Bedeutung.LieferdatumPosition
            ? outbound ? "DDMMCCYY" : "DD.MM.CCYY"
            : null;

    /// <summary>
    /// Die vorgeschlagene Feldform der Bedeutung.
    /// </summary>
    public static string? Feldform(Bedeutung bedeutung)
    {
        // Date meanings get one form for both directions, whereas Datumsformat differs by
        // direction. Belegdatum and Versanddatum get N8 and have no Datumsformat.
        switch (bedeutung)
        {
            case Bedeutung.Bestelldatum:
            case Bedeutung.Lieferdatum:
            case Bedeutung.Mindesthaltbarkeit:
            case Bedeutung.LieferdatumPosition:
                return "X10.TRIM";
            case Bedeutung.Sscc:
                return "X20.TRIM";
            case Bedeutung.AnzahlPackstuecke:
            case Bedeutung.PackstueckNummer:
                return "Z6.TRIM";
            case Bedeutung.SendungBrutto:
            case Bedeutung.SendungNetto:
            case Bedeutung.Bruttogewicht:
            case Bedeutung.Nettogewicht:
                return "Z15(3).TRIM";   // Summen und Gewichte
            case Bedeutung.Belegdatum:
            case Bedeutung.Versanddatum:
                return "N8";
            // The four party GLNs share N13 with Gtin below.
            case Bedeutung.GlnKaeufer:
            case Bedeutung.GlnLieferanschrift:
            case Bedeutung.GlnLieferant:
            case Bedeutung.GlnRechnungsempfaenger:
                return "N13";
        }

        // Postcode and country forms apply to all four parties through Anschriften rather than
        // through separate cases, so new address rows there get these forms without any change
        // here.
        if (Teil(bedeutung) == Adressteil.Plz)
            return "X9.TRIM";
        if (Teil(bedeutung) == Adressteil.Land)
            return "X3.TRIM";

        switch (bedeutung)
        {
            case Bedeutung.Gtin:
                return "N13";
            case Bedeutung.Positionsnummer:
            case Bedeutung.AnzahlPositionen:
                return "Z6.TRIM";
            case Bedeutung.Menge:
                return "Z15(3).TRIM";
            case Bedeutung.Waehrung:
            case Bedeutung.Einheit:
                return "X3.TRIM";
            case Bedeutung.Preis:
                return "Z15(4).TRIM";
            case Bedeutung.Positionsbetrag:
            case Bedeutung.Warenwert:
            case Bedeutung.Steuerbetrag:
            case Bedeutung.Rechnungsbetrag:
            case Bedeutung.Steuerbasis:
            case Bedeutung.SteuerzeileBasis:
            case Bedeutung.SteuerzeileBetrag:
            case Bedeutung.RabattBetrag:
            case Bedeutung.KopfrabattBetrag:
            case Bedeutung.PositionsrabattBetrag:
            case Bedeutung.ZuschlagBetrag:
            case Bedeutung.KopfzuschlagBetrag:
            case Bedeutung.PositionszuschlagBetrag:
                return "Z18(2).TRIM";   // Betraege
            case Bedeutung.Steuersatz:
            case Bedeutung.SteuersatzVorgabe:
            case Bedeutung.SteuerzeileSatz:
            case Bedeutung.RabattProzent:
            case Bedeutung.KopfrabattProzent:
            case Bedeutung.PositionsrabattProzent:
            case Bedeutung.ZuschlagProzent:
            case Bedeutung.KopfzuschlagProzent:
            case Bedeutung.PositionszuschlagProzent:
                return "Z6(2).TRIM";   // Prozentwerte
            case Bedeutung.Kopftext:
            case Bedeutung.Artikelbezeichnung:
            case Bedeutung.Positionstext:
            case Bedeutung.Lieferbedingung:
                return "X70.TRIM";   // Texte
            // Everything not listed falls back to X35.TRIM, including Unbekannt and the name,
            // street and city meanings of every party, so this method never returns null.
            default:
                return "X35.TRIM";
        }
    }

    /// <summary>Der Anzeigename einer Bedeutung aus den Texten (sonst ihr Bezeichner).</summary>
    public static string Name(Bedeutung bedeutung)
        => Texte.ResourceManager.GetString("FB_" + bedeutung, Texte.Culture) ?? bedeutung.ToString();

    /// <summary>Alle Woerter einer Bedeutung aus beiden Sprachen.</summary>
    public static IReadOnlyList<string> Schluesselwoerter(Bedeutung bedeutung)
        => Woerterbuch.Where(e => e.Bedeutung == bedeutung).SelectMany(e => e.Woerter).ToList();

    /// <summary>Die Woerter einer Bedeutung in einer Sprache.</summary>
    public static IReadOnlyList<string> Schluesselwoerter(Bedeutung bedeutung, bool englisch)
        => (englisch ? Englisch : Deutsch).Where(e => e.Bedeutung == bedeutung).SelectMany(e => e.Woerter).ToList();

    /// <summary>Alle Bedeutungen ausser <see cref="Bedeutung.Unbekannt"/>.</summary>
    public static IReadOnlyList<Bedeutung> Bekannte
        => [.. Enum.GetValues<Bedeutung>().Where(b => b != Bedeutung.Unbekannt)];
}
