using System.Globalization;
using System.Resources;

namespace IxraRix.EdiKonverter.Runtime;

[System.CodeDom.Compiler.GeneratedCode("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
internal class Texte
{
    private static ResourceManager? resourceMan;
    private static CultureInfo? resourceCulture;

    internal Texte()
    {
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan is null)
                resourceMan = new ResourceManager("IxraRix.EdiKonverter.Runtime.Texte", typeof(Texte).Assembly);
            return resourceMan;
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static CultureInfo? Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }

    internal static string A_Anwenderfehler => ResourceManager.GetString("A_Anwenderfehler", resourceCulture)!;

    internal static string A_ArchivGeloescht => ResourceManager.GetString("A_ArchivGeloescht", resourceCulture)!;

    internal static string A_ArchivGeschuetzt => ResourceManager.GetString("A_ArchivGeschuetzt", resourceCulture)!;

    internal static string A_ArchivNichtAufgeraeumt => ResourceManager.GetString("A_ArchivNichtAufgeraeumt", resourceCulture)!;

    internal static string A_Archiviert => ResourceManager.GetString("A_Archiviert", resourceCulture)!;

    internal static string A_AusgabeVorhanden => ResourceManager.GetString("A_AusgabeVorhanden", resourceCulture)!;

    internal static string A_ChangeKeinName => ResourceManager.GetString("A_ChangeKeinName", resourceCulture)!;

    internal static string A_DateiNichtLesbar => ResourceManager.GetString("A_DateiNichtLesbar", resourceCulture)!;

    internal static string A_EingabeKeinPfad => ResourceManager.GetString("A_EingabeKeinPfad", resourceCulture)!;

    internal static string A_EingabeNichtLesbar => ResourceManager.GetString("A_EingabeNichtLesbar", resourceCulture)!;

    internal static string A_EingabedateiFehlt => ResourceManager.GetString("A_EingabedateiFehlt", resourceCulture)!;

    internal static string A_Gewandelt => ResourceManager.GetString("A_Gewandelt", resourceCulture)!;

    internal static string A_Gewartet => ResourceManager.GetString("A_Gewartet", resourceCulture)!;

    internal static string A_KeineDateiZumMuster => ResourceManager.GetString("A_KeineDateiZumMuster", resourceCulture)!;

    internal static string A_KeineFreieAusgabe => ResourceManager.GetString("A_KeineFreieAusgabe", resourceCulture)!;

    internal static string A_KeineFreieZusatz => ResourceManager.GetString("A_KeineFreieZusatz", resourceCulture)!;

    internal static string A_KonfigurationFehlt => ResourceManager.GetString("A_KonfigurationFehlt", resourceCulture)!;

    internal static string A_KonverterFehler => ResourceManager.GetString("A_KonverterFehler", resourceCulture)!;

    internal static string A_KonverterFehlt => ResourceManager.GetString("A_KonverterFehlt", resourceCulture)!;

    internal static string A_KonverterSyntax => ResourceManager.GetString("A_KonverterSyntax", resourceCulture)!;

    internal static string A_LaeuftBereits => ResourceManager.GetString("A_LaeuftBereits", resourceCulture)!;

    internal static string A_Log => ResourceManager.GetString("A_Log", resourceCulture)!;

    internal static string A_LogNichtGeschrieben => ResourceManager.GetString("A_LogNichtGeschrieben", resourceCulture)!;

    internal static string A_LogsGeloescht => ResourceManager.GetString("A_LogsGeloescht", resourceCulture)!;

    internal static string A_LogsGeschuetzt => ResourceManager.GetString("A_LogsGeschuetzt", resourceCulture)!;

    internal static string A_LogsNichtAufgeraeumt => ResourceManager.GetString("A_LogsNichtAufgeraeumt", resourceCulture)!;

    internal static string A_NichtArchiviert => ResourceManager.GetString("A_NichtArchiviert", resourceCulture)!;

    internal static string A_NichtSchreibbar => ResourceManager.GetString("A_NichtSchreibbar", resourceCulture)!;

    internal static string A_ProtokollNichtGeschrieben => ResourceManager.GetString("A_ProtokollNichtGeschrieben", resourceCulture)!;

    internal static string A_Rechnungsnummer => ResourceManager.GetString("A_Rechnungsnummer", resourceCulture)!;

    internal static string A_SperrordnerNichtBeschreibbar => ResourceManager.GetString("A_SperrordnerNichtBeschreibbar", resourceCulture)!;

    internal static string A_Warnungen => ResourceManager.GetString("A_Warnungen", resourceCulture)!;

    internal static string A_WeitereWarten => ResourceManager.GetString("A_WeitereWarten", resourceCulture)!;

    internal static string A_WeitereZieldatei => ResourceManager.GetString("A_WeitereZieldatei", resourceCulture)!;

    internal static string A_ZusatzVorhanden => ResourceManager.GetString("A_ZusatzVorhanden", resourceCulture)!;

    internal static string Art_Desadv => ResourceManager.GetString("Art_Desadv", resourceCulture)!;

    internal static string Art_DesadvLieferdatum => ResourceManager.GetString("Art_DesadvLieferdatum", resourceCulture)!;

    internal static string Art_DesadvMenge => ResourceManager.GetString("Art_DesadvMenge", resourceCulture)!;

    internal static string Art_Invoic => ResourceManager.GetString("Art_Invoic", resourceCulture)!;

    internal static string Art_InvoicLieferdatum => ResourceManager.GetString("Art_InvoicLieferdatum", resourceCulture)!;

    internal static string Art_InvoicMenge => ResourceManager.GetString("Art_InvoicMenge", resourceCulture)!;

    internal static string Art_Liefertermin => ResourceManager.GetString("Art_Liefertermin", resourceCulture)!;

    internal static string Art_Orders => ResourceManager.GetString("Art_Orders", resourceCulture)!;

    internal static string Art_OrdersMenge => ResourceManager.GetString("Art_OrdersMenge", resourceCulture)!;

    internal static string Art_Ordrsp => ResourceManager.GetString("Art_Ordrsp", resourceCulture)!;

    internal static string Art_OrdrspMenge => ResourceManager.GetString("Art_OrdrspMenge", resourceCulture)!;

    internal static string BQ_KeinWeg => ResourceManager.GetString("BQ_KeinWeg", resourceCulture)!;

    internal static string BQ_NichtsGefunden => ResourceManager.GetString("BQ_NichtsGefunden", resourceCulture)!;

    internal static string BQ_NurBaum => ResourceManager.GetString("BQ_NurBaum", resourceCulture)!;

    internal static string B_Ausgabedatei => ResourceManager.GetString("B_Ausgabedatei", resourceCulture)!;

    internal static string B_Beginn => ResourceManager.GetString("B_Beginn", resourceCulture)!;

    internal static string B_BetreffErfolg => ResourceManager.GetString("B_BetreffErfolg", resourceCulture)!;

    internal static string B_BetreffFehler => ResourceManager.GetString("B_BetreffFehler", resourceCulture)!;

    internal static string B_Eingabedatei => ResourceManager.GetString("B_Eingabedatei", resourceCulture)!;

    internal static string B_Gesendet => ResourceManager.GetString("B_Gesendet", resourceCulture)!;

    internal static string B_Konfiguration => ResourceManager.GetString("B_Konfiguration", resourceCulture)!;

    internal static string B_NichtEingerichtet => ResourceManager.GetString("B_NichtEingerichtet", resourceCulture)!;

    internal static string B_NichtGesendet => ResourceManager.GetString("B_NichtGesendet", resourceCulture)!;

    internal static string B_Partner => ResourceManager.GetString("B_Partner", resourceCulture)!;

    internal static string B_Rechner => ResourceManager.GetString("B_Rechner", resourceCulture)!;

    internal static string B_Rueckgabewert => ResourceManager.GetString("B_Rueckgabewert", resourceCulture)!;

    internal static string C_Anzahl => ResourceManager.GetString("C_Anzahl", resourceCulture)!;

    internal static string C_Bereich => ResourceManager.GetString("C_Bereich", resourceCulture)!;

    internal static string C_BereichZuEintrag => ResourceManager.GetString("C_BereichZuEintrag", resourceCulture)!;

    internal static string C_KeinEintrag => ResourceManager.GetString("C_KeinEintrag", resourceCulture)!;

    internal static string C_Rueckwaerts => ResourceManager.GetString("C_Rueckwaerts", resourceCulture)!;

    internal static string EIL_Abschluss => ResourceManager.GetString("EIL_Abschluss", resourceCulture)!;

    internal static string EIL_CntWarnung => ResourceManager.GetString("EIL_CntWarnung", resourceCulture)!;

    internal static string EIL_Format203 => ResourceManager.GetString("EIL_Format203", resourceCulture)!;

    internal static string EIL_Kopf => ResourceManager.GetString("EIL_Kopf", resourceCulture)!;

    internal static string EIL_LetztePosition => ResourceManager.GetString("EIL_LetztePosition", resourceCulture)!;

    internal static string EIL_LieferscheinPosition => ResourceManager.GetString("EIL_LieferscheinPosition", resourceCulture)!;

    internal static string EIL_Neu => ResourceManager.GetString("EIL_Neu", resourceCulture)!;

    internal static string EIL_Partei => ResourceManager.GetString("EIL_Partei", resourceCulture)!;

    internal static string EIL_Positionen => ResourceManager.GetString("EIL_Positionen", resourceCulture)!;

    internal static string EIL_Texte => ResourceManager.GetString("EIL_Texte", resourceCulture)!;

    internal static string EIL_Uebergang => ResourceManager.GetString("EIL_Uebergang", resourceCulture)!;

    internal static string EIL_UebergangUns => ResourceManager.GetString("EIL_UebergangUns", resourceCulture)!;

    internal static string EI_Ablauf => ResourceManager.GetString("EI_Ablauf", resourceCulture)!;

    internal static string EI_Aus => ResourceManager.GetString("EI_Aus", resourceCulture)!;

    internal static string EI_Kopf => ResourceManager.GetString("EI_Kopf", resourceCulture)!;

    internal static string EI_NichtErkannt => ResourceManager.GetString("EI_NichtErkannt", resourceCulture)!;

    internal static string EI_NichtVorgesehen => ResourceManager.GetString("EI_NichtVorgesehen", resourceCulture)!;

    internal static string EI_OderUns => ResourceManager.GetString("EI_OderUns", resourceCulture)!;

    internal static string EI_Satzart => ResourceManager.GetString("EI_Satzart", resourceCulture)!;

    internal static string EI_Stand => ResourceManager.GetString("EI_Stand", resourceCulture)!;

    internal static string EI_Una => ResourceManager.GetString("EI_Una", resourceCulture)!;

    internal static string FF_Negativ => ResourceManager.GetString("FF_Negativ", resourceCulture)!;

    internal static string FF_ZuLang => ResourceManager.GetString("FF_ZuLang", resourceCulture)!;

    internal static string G_AnmeldungAbgelehnt => ResourceManager.GetString("G_AnmeldungAbgelehnt", resourceCulture)!;

    internal static string G_KeinToken => ResourceManager.GetString("G_KeinToken", resourceCulture)!;

    internal static string G_NichtErreichbar => ResourceManager.GetString("G_NichtErreichbar", resourceCulture)!;

    internal static string G_VersandAbgelehnt => ResourceManager.GetString("G_VersandAbgelehnt", resourceCulture)!;

    internal static string G_Zeitueberschreitung => ResourceManager.GetString("G_Zeitueberschreitung", resourceCulture)!;

    internal static string H_Leer => ResourceManager.GetString("H_Leer", resourceCulture)!;

    internal static string H_NichtVerstanden => ResourceManager.GetString("H_NichtVerstanden", resourceCulture)!;

    internal static string IEL_Abschliessen => ResourceManager.GetString("IEL_Abschliessen", resourceCulture)!;

    internal static string IEL_Abschluss => ResourceManager.GetString("IEL_Abschluss", resourceCulture)!;

    internal static string IEL_DateiendeOffen => ResourceManager.GetString("IEL_DateiendeOffen", resourceCulture)!;

    internal static string IEL_Durchgezaehlt => ResourceManager.GetString("IEL_Durchgezaehlt", resourceCulture)!;

    internal static string IEL_Endsatz => ResourceManager.GetString("IEL_Endsatz", resourceCulture)!;

    internal static string IEL_EndsatzWarnung => ResourceManager.GetString("IEL_EndsatzWarnung", resourceCulture)!;

    internal static string IEL_GrundCps => ResourceManager.GetString("IEL_GrundCps", resourceCulture)!;

    internal static string IEL_GrundNichtErkannt => ResourceManager.GetString("IEL_GrundNichtErkannt", resourceCulture)!;

    internal static string IEL_GrundNichtVorgesehen => ResourceManager.GetString("IEL_GrundNichtVorgesehen", resourceCulture)!;

    internal static string IEL_Kopf => ResourceManager.GetString("IEL_Kopf", resourceCulture)!;

    internal static string IEL_Kopftext => ResourceManager.GetString("IEL_Kopftext", resourceCulture)!;

    internal static string IEL_LieferdatumOhneLieferschein => ResourceManager.GetString("IEL_LieferdatumOhneLieferschein", resourceCulture)!;

    internal static string IEL_NoInit => ResourceManager.GetString("IEL_NoInit", resourceCulture)!;

    internal static string IEL_Offene => ResourceManager.GetString("IEL_Offene", resourceCulture)!;

    internal static string IEL_OhneEndsatz => ResourceManager.GetString("IEL_OhneEndsatz", resourceCulture)!;

    internal static string IEL_OhneEndsatzFehler => ResourceManager.GetString("IEL_OhneEndsatzFehler", resourceCulture)!;

    internal static string IEL_Packstueck => ResourceManager.GetString("IEL_Packstueck", resourceCulture)!;

    internal static string IEL_Position => ResourceManager.GetString("IEL_Position", resourceCulture)!;

    internal static string IEL_Positionstext => ResourceManager.GetString("IEL_Positionstext", resourceCulture)!;

    internal static string IEL_RabattKopf => ResourceManager.GetString("IEL_RabattKopf", resourceCulture)!;

    internal static string IEL_RabattPos => ResourceManager.GetString("IEL_RabattPos", resourceCulture)!;

    internal static string IEL_Referenz => ResourceManager.GetString("IEL_Referenz", resourceCulture)!;

    internal static string IEL_Sendung => ResourceManager.GetString("IEL_Sendung", resourceCulture)!;

    internal static string IEL_Spalte => ResourceManager.GetString("IEL_Spalte", resourceCulture)!;

    internal static string IEL_SpalteBelegt => ResourceManager.GetString("IEL_SpalteBelegt", resourceCulture)!;

    internal static string IEL_SteuerAusKopf => ResourceManager.GetString("IEL_SteuerAusKopf", resourceCulture)!;

    internal static string IEL_SteuerVorgabe => ResourceManager.GetString("IEL_SteuerVorgabe", resourceCulture)!;

    internal static string IEL_Steuerzeile => ResourceManager.GetString("IEL_Steuerzeile", resourceCulture)!;

    internal static string IEL_Stufe => ResourceManager.GetString("IEL_Stufe", resourceCulture)!;

    internal static string IEL_Tagesdatum => ResourceManager.GetString("IEL_Tagesdatum", resourceCulture)!;

    internal static string IEL_Umschlag => ResourceManager.GetString("IEL_Umschlag", resourceCulture)!;

    internal static string IEL_UmschlagSchliessen => ResourceManager.GetString("IEL_UmschlagSchliessen", resourceCulture)!;

    internal static string IEL_UnhNr => ResourceManager.GetString("IEL_UnhNr", resourceCulture)!;

    internal static string IEL_UntZaehlt => ResourceManager.GetString("IEL_UntZaehlt", resourceCulture)!;

    internal static string IEL_ZuschlagKopf => ResourceManager.GetString("IEL_ZuschlagKopf", resourceCulture)!;

    internal static string IEL_ZuschlagPos => ResourceManager.GetString("IEL_ZuschlagPos", resourceCulture)!;

    internal static string IE_Ablauf => ResourceManager.GetString("IE_Ablauf", resourceCulture)!;

    internal static string IE_ErsteSpalte => ResourceManager.GetString("IE_ErsteSpalte", resourceCulture)!;

    internal static string IE_Freigabe => ResourceManager.GetString("IE_Freigabe", resourceCulture)!;

    internal static string IE_Gln => ResourceManager.GetString("IE_Gln", resourceCulture)!;

    internal static string IE_KeineStelle => ResourceManager.GetString("IE_KeineStelle", resourceCulture)!;

    internal static string IE_Kennzeichen => ResourceManager.GetString("IE_Kennzeichen", resourceCulture)!;

    internal static string IE_Kopf => ResourceManager.GetString("IE_Kopf", resourceCulture)!;

    internal static string IE_Steuerzeilen => ResourceManager.GetString("IE_Steuerzeilen", resourceCulture)!;

    internal static string IE_Trennzeichen => ResourceManager.GetString("IE_Trennzeichen", resourceCulture)!;

    internal static string IE_Validate => ResourceManager.GetString("IE_Validate", resourceCulture)!;

    internal static string IL_Doppelt => ResourceManager.GetString("IL_Doppelt", resourceCulture)!;

    internal static string IL_Leer => ResourceManager.GetString("IL_Leer", resourceCulture)!;

    internal static string IL_OhneSatzart => ResourceManager.GetString("IL_OhneSatzart", resourceCulture)!;

    internal static string L_AusdruckNichtAusgewertet => ResourceManager.GetString("L_AusdruckNichtAusgewertet", resourceCulture)!;

    internal static string L_BedingungLeer => ResourceManager.GetString("L_BedingungLeer", resourceCulture)!;

    internal static string L_BedingungUnverstanden => ResourceManager.GetString("L_BedingungUnverstanden", resourceCulture)!;

    internal static string L_CalcAbbruch => ResourceManager.GetString("L_CalcAbbruch", resourceCulture)!;

    internal static string L_CalcKlammer => ResourceManager.GetString("L_CalcKlammer", resourceCulture)!;

    internal static string L_CalcNull => ResourceManager.GetString("L_CalcNull", resourceCulture)!;

    internal static string L_CalcRest => ResourceManager.GetString("L_CalcRest", resourceCulture)!;

    internal static string L_CalcToken => ResourceManager.GetString("L_CalcToken", resourceCulture)!;

    internal static string L_ChangeKeinName => ResourceManager.GetString("L_ChangeKeinName", resourceCulture)!;

    internal static string L_ChangeZweimal => ResourceManager.GetString("L_ChangeZweimal", resourceCulture)!;

    internal static string L_CharListFehlt => ResourceManager.GetString("L_CharListFehlt", resourceCulture)!;

    internal static string L_Datumsformat => ResourceManager.GetString("L_Datumsformat", resourceCulture)!;

    internal static string L_EndlosFor => ResourceManager.GetString("L_EndlosFor", resourceCulture)!;

    internal static string L_Falsch => ResourceManager.GetString("L_Falsch", resourceCulture)!;

    internal static string L_KeineZeilen => ResourceManager.GetString("L_KeineZeilen", resourceCulture)!;

    internal static string L_NochNichtAusgefuehrt => ResourceManager.GetString("L_NochNichtAusgefuehrt", resourceCulture)!;

    internal static string L_OhneText => ResourceManager.GetString("L_OhneText", resourceCulture)!;

    internal static string L_SqlFehler => ResourceManager.GetString("L_SqlFehler", resourceCulture)!;

    internal static string L_SqlKennwort => ResourceManager.GetString("L_SqlKennwort", resourceCulture)!;

    internal static string L_SqlNichtNurLesen => ResourceManager.GetString("L_SqlNichtNurLesen", resourceCulture)!;

    internal static string L_SqlOhneVerbindung => ResourceManager.GetString("L_SqlOhneVerbindung", resourceCulture)!;

    internal static string L_SqlSpalten => ResourceManager.GetString("L_SqlSpalten", resourceCulture)!;

    internal static string L_SqlUnzulaessig => ResourceManager.GetString("L_SqlUnzulaessig", resourceCulture)!;

    internal static string L_SqlZeilen => ResourceManager.GetString("L_SqlZeilen", resourceCulture)!;

    internal static string L_SqlZuVieleZeilen => ResourceManager.GetString("L_SqlZuVieleZeilen", resourceCulture)!;

    internal static string L_SubstringStart => ResourceManager.GetString("L_SubstringStart", resourceCulture)!;

    internal static string L_TabelleFehlt => ResourceManager.GetString("L_TabelleFehlt", resourceCulture)!;

    internal static string L_Unverstanden => ResourceManager.GetString("L_Unverstanden", resourceCulture)!;

    internal static string L_Vergleich => ResourceManager.GetString("L_Vergleich", resourceCulture)!;

    internal static string L_Wahr => ResourceManager.GetString("L_Wahr", resourceCulture)!;

    internal static string Log_Archivdatei => ResourceManager.GetString("Log_Archivdatei", resourceCulture)!;

    internal static string Log_Ausgabedatei => ResourceManager.GetString("Log_Ausgabedatei", resourceCulture)!;

    internal static string Log_Bedingung => ResourceManager.GetString("Log_Bedingung", resourceCulture)!;

    internal static string Log_Beginn => ResourceManager.GetString("Log_Beginn", resourceCulture)!;

    internal static string Log_Dauer => ResourceManager.GetString("Log_Dauer", resourceCulture)!;

    internal static string Log_Eingabedatei => ResourceManager.GetString("Log_Eingabedatei", resourceCulture)!;

    internal static string Log_Falsch => ResourceManager.GetString("Log_Falsch", resourceCulture)!;

    internal static string Log_Herkunft => ResourceManager.GetString("Log_Herkunft", resourceCulture)!;

    internal static string Log_IfStatistik => ResourceManager.GetString("Log_IfStatistik", resourceCulture)!;

    internal static string Log_Keine => ResourceManager.GetString("Log_Keine", resourceCulture)!;

    internal static string Log_Konfiguration => ResourceManager.GetString("Log_Konfiguration", resourceCulture)!;

    internal static string Log_Konverter => ResourceManager.GetString("Log_Konverter", resourceCulture)!;

    internal static string Log_Meldung => ResourceManager.GetString("Log_Meldung", resourceCulture)!;

    internal static string Log_NichtGeschrieben => ResourceManager.GetString("Log_NichtGeschrieben", resourceCulture)!;

    internal static string Log_Partner => ResourceManager.GetString("Log_Partner", resourceCulture)!;

    internal static string Log_Rueckgabewert => ResourceManager.GetString("Log_Rueckgabewert", resourceCulture)!;

    internal static string Log_Saetze => ResourceManager.GetString("Log_Saetze", resourceCulture)!;

    internal static string Log_SaetzeWert => ResourceManager.GetString("Log_SaetzeWert", resourceCulture)!;

    internal static string Log_Sektion => ResourceManager.GetString("Log_Sektion", resourceCulture)!;

    internal static string Log_Titel => ResourceManager.GetString("Log_Titel", resourceCulture)!;

    internal static string Log_Wahr => ResourceManager.GetString("Log_Wahr", resourceCulture)!;

    internal static string Log_Zeile => ResourceManager.GetString("Log_Zeile", resourceCulture)!;

    internal static string M_WriteUnbekannt => ResourceManager.GetString("M_WriteUnbekannt", resourceCulture)!;

    internal static string NA_Unbekannt => ResourceManager.GetString("NA_Unbekannt", resourceCulture)!;

    internal static string Q_KeinSegment => ResourceManager.GetString("Q_KeinSegment", resourceCulture)!;

    internal static string R_KeineRechnung => ResourceManager.GetString("R_KeineRechnung", resourceCulture)!;

    internal static string R_Mehrere => ResourceManager.GetString("R_Mehrere", resourceCulture)!;

    internal static string R_OhneNummer => ResourceManager.GetString("R_OhneNummer", resourceCulture)!;

    internal static string SEG_Alc => ResourceManager.GetString("SEG_Alc", resourceCulture)!;

    internal static string SEG_AlcZuschlag => ResourceManager.GetString("SEG_AlcZuschlag", resourceCulture)!;

    internal static string SEG_AlcZuschlagHinweis => ResourceManager.GetString("SEG_AlcZuschlagHinweis", resourceCulture)!;

    internal static string SEG_Anschrift => ResourceManager.GetString("SEG_Anschrift", resourceCulture)!;

    internal static string SEG_BelegOffen => ResourceManager.GetString("SEG_BelegOffen", resourceCulture)!;

    internal static string SEG_Bgm => ResourceManager.GetString("SEG_Bgm", resourceCulture)!;

    internal static string SEG_Cnt => ResourceManager.GetString("SEG_Cnt", resourceCulture)!;

    internal static string SEG_Cps => ResourceManager.GetString("SEG_Cps", resourceCulture)!;

    internal static string SEG_CpsPal => ResourceManager.GetString("SEG_CpsPal", resourceCulture)!;

    internal static string SEG_Cux => ResourceManager.GetString("SEG_Cux", resourceCulture)!;

    internal static string SEG_Dtm137 => ResourceManager.GetString("SEG_Dtm137", resourceCulture)!;

    internal static string SEG_Dtm361 => ResourceManager.GetString("SEG_Dtm361", resourceCulture)!;

    internal static string SEG_Format102 => ResourceManager.GetString("SEG_Format102", resourceCulture)!;

    internal static string SEG_FtxAci => ResourceManager.GetString("SEG_FtxAci", resourceCulture)!;

    internal static string SEG_FtxLin => ResourceManager.GetString("SEG_FtxLin", resourceCulture)!;

    internal static string SEG_GinCharge => ResourceManager.GetString("SEG_GinCharge", resourceCulture)!;

    internal static string SEG_GinSscc => ResourceManager.GetString("SEG_GinSscc", resourceCulture)!;

    internal static string SEG_Imd => ResourceManager.GetString("SEG_Imd", resourceCulture)!;

    internal static string SEG_Lin => ResourceManager.GetString("SEG_Lin", resourceCulture)!;

    internal static string SEG_MeaPalAaa => ResourceManager.GetString("SEG_MeaPalAaa", resourceCulture)!;

    internal static string SEG_MeaPalAab => ResourceManager.GetString("SEG_MeaPalAab", resourceCulture)!;

    internal static string SEG_MeaSendAaa => ResourceManager.GetString("SEG_MeaSendAaa", resourceCulture)!;

    internal static string SEG_MeaSendAab => ResourceManager.GetString("SEG_MeaSendAab", resourceCulture)!;

    internal static string SEG_Moa124Summe => ResourceManager.GetString("SEG_Moa124Summe", resourceCulture)!;

    internal static string SEG_Moa125Summe => ResourceManager.GetString("SEG_Moa125Summe", resourceCulture)!;

    internal static string SEG_Moa203 => ResourceManager.GetString("SEG_Moa203", resourceCulture)!;

    internal static string SEG_Moa204 => ResourceManager.GetString("SEG_Moa204", resourceCulture)!;

    internal static string SEG_Moa23 => ResourceManager.GetString("SEG_Moa23", resourceCulture)!;

    internal static string SEG_NadGln => ResourceManager.GetString("SEG_NadGln", resourceCulture)!;

    internal static string SEG_PacPal => ResourceManager.GetString("SEG_PacPal", resourceCulture)!;

    internal static string SEG_PacSend => ResourceManager.GetString("SEG_PacSend", resourceCulture)!;

    internal static string SEG_Pcd => ResourceManager.GetString("SEG_Pcd", resourceCulture)!;

    internal static string SEG_PcdZuschlag => ResourceManager.GetString("SEG_PcdZuschlag", resourceCulture)!;

    internal static string SEG_PciPos => ResourceManager.GetString("SEG_PciPos", resourceCulture)!;

    internal static string SEG_PciSscc => ResourceManager.GetString("SEG_PciSscc", resourceCulture)!;

    internal static string SEG_Pia => ResourceManager.GetString("SEG_Pia", resourceCulture)!;

    internal static string SEG_Pri => ResourceManager.GetString("SEG_Pri", resourceCulture)!;

    internal static string SEG_Qty => ResourceManager.GetString("SEG_Qty", resourceCulture)!;

    internal static string SEG_QtyMe => ResourceManager.GetString("SEG_QtyMe", resourceCulture)!;

    internal static string SEG_QtyMeHinweis => ResourceManager.GetString("SEG_QtyMeHinweis", resourceCulture)!;

    internal static string SEG_RabattKopf => ResourceManager.GetString("SEG_RabattKopf", resourceCulture)!;

    internal static string SEG_RabattPos => ResourceManager.GetString("SEG_RabattPos", resourceCulture)!;

    internal static string SEG_RffVa => ResourceManager.GetString("SEG_RffVa", resourceCulture)!;

    internal static string SEG_Stand => ResourceManager.GetString("SEG_Stand", resourceCulture)!;

    internal static string SEG_Tax => ResourceManager.GetString("SEG_Tax", resourceCulture)!;

    internal static string SEG_TaxSumme => ResourceManager.GetString("SEG_TaxSumme", resourceCulture)!;

    internal static string SEG_Tod => ResourceManager.GetString("SEG_Tod", resourceCulture)!;

    internal static string SEG_Una => ResourceManager.GetString("SEG_Una", resourceCulture)!;

    internal static string SEG_Unb => ResourceManager.GetString("SEG_Unb", resourceCulture)!;

    internal static string SEG_Unh => ResourceManager.GetString("SEG_Unh", resourceCulture)!;

    internal static string SEG_Uns => ResourceManager.GetString("SEG_Uns", resourceCulture)!;

    internal static string SEG_Unt => ResourceManager.GetString("SEG_Unt", resourceCulture)!;

    internal static string SEG_UntAnzahl => ResourceManager.GetString("SEG_UntAnzahl", resourceCulture)!;

    internal static string SEG_Unz => ResourceManager.GetString("SEG_Unz", resourceCulture)!;

    internal static string SEG_ZuschlagKopf => ResourceManager.GetString("SEG_ZuschlagKopf", resourceCulture)!;

    internal static string SEG_ZuschlagPos => ResourceManager.GetString("SEG_ZuschlagPos", resourceCulture)!;

    internal static string S_AnzahlPackstuecke => ResourceManager.GetString("S_AnzahlPackstuecke", resourceCulture)!;

    internal static string S_AnzahlPositionen => ResourceManager.GetString("S_AnzahlPositionen", resourceCulture)!;

    internal static string S_Artikelbezeichnung => ResourceManager.GetString("S_Artikelbezeichnung", resourceCulture)!;

    internal static string S_Artikelnummer => ResourceManager.GetString("S_Artikelnummer", resourceCulture)!;

    internal static string S_Beleg => ResourceManager.GetString("S_Beleg", resourceCulture)!;

    internal static string S_Belegdatum => ResourceManager.GetString("S_Belegdatum", resourceCulture)!;

    internal static string S_Bestellbezug => ResourceManager.GetString("S_Bestellbezug", resourceCulture)!;

    internal static string S_Bestelldatum => ResourceManager.GetString("S_Bestelldatum", resourceCulture)!;

    internal static string S_Bruttogewicht => ResourceManager.GetString("S_Bruttogewicht", resourceCulture)!;

    internal static string S_GlnBY => ResourceManager.GetString("S_GlnBY", resourceCulture)!;

    internal static string S_GlnDP => ResourceManager.GetString("S_GlnDP", resourceCulture)!;

    internal static string S_GlnIV => ResourceManager.GetString("S_GlnIV", resourceCulture)!;

    internal static string S_GlnSU => ResourceManager.GetString("S_GlnSU", resourceCulture)!;

    internal static string S_Gtin => ResourceManager.GetString("S_Gtin", resourceCulture)!;

    internal static string S_KopfrabattBetrag => ResourceManager.GetString("S_KopfrabattBetrag", resourceCulture)!;

    internal static string S_KopfrabattProzent => ResourceManager.GetString("S_KopfrabattProzent", resourceCulture)!;

    internal static string S_Kopftext => ResourceManager.GetString("S_Kopftext", resourceCulture)!;

    internal static string S_KopfzuschlagBetrag => ResourceManager.GetString("S_KopfzuschlagBetrag", resourceCulture)!;

    internal static string S_KopfzuschlagProzent => ResourceManager.GetString("S_KopfzuschlagProzent", resourceCulture)!;

    internal static string S_Lieferbedingung => ResourceManager.GetString("S_Lieferbedingung", resourceCulture)!;

    internal static string S_LieferdatumPosition => ResourceManager.GetString("S_LieferdatumPosition", resourceCulture)!;

    internal static string S_LieferscheinPosition => ResourceManager.GetString("S_LieferscheinPosition", resourceCulture)!;

    internal static string S_Lieferscheinnummer => ResourceManager.GetString("S_Lieferscheinnummer", resourceCulture)!;

    internal static string S_Losnummer => ResourceManager.GetString("S_Losnummer", resourceCulture)!;

    internal static string S_Mengeneinheit => ResourceManager.GetString("S_Mengeneinheit", resourceCulture)!;

    internal static string S_Mindesthaltbarkeit => ResourceManager.GetString("S_Mindesthaltbarkeit", resourceCulture)!;

    internal static string S_Nettogewicht => ResourceManager.GetString("S_Nettogewicht", resourceCulture)!;

    internal static string S_Positionsbetrag => ResourceManager.GetString("S_Positionsbetrag", resourceCulture)!;

    internal static string S_Positionsnummer => ResourceManager.GetString("S_Positionsnummer", resourceCulture)!;

    internal static string S_PositionsrabattBetrag => ResourceManager.GetString("S_PositionsrabattBetrag", resourceCulture)!;

    internal static string S_PositionsrabattProzent => ResourceManager.GetString("S_PositionsrabattProzent", resourceCulture)!;

    internal static string S_Positionstext => ResourceManager.GetString("S_Positionstext", resourceCulture)!;

    internal static string S_PositionszuschlagBetrag => ResourceManager.GetString("S_PositionszuschlagBetrag", resourceCulture)!;

    internal static string S_PositionszuschlagProzent => ResourceManager.GetString("S_PositionszuschlagProzent", resourceCulture)!;

    internal static string S_Preis => ResourceManager.GetString("S_Preis", resourceCulture)!;

    internal static string S_Rechnungsbetrag => ResourceManager.GetString("S_Rechnungsbetrag", resourceCulture)!;

    internal static string S_SendungBrutto => ResourceManager.GetString("S_SendungBrutto", resourceCulture)!;

    internal static string S_SendungNetto => ResourceManager.GetString("S_SendungNetto", resourceCulture)!;

    internal static string S_Sscc => ResourceManager.GetString("S_Sscc", resourceCulture)!;

    internal static string S_Steuerbasis => ResourceManager.GetString("S_Steuerbasis", resourceCulture)!;

    internal static string S_Steuerbetrag => ResourceManager.GetString("S_Steuerbetrag", resourceCulture)!;

    internal static string S_Steuersatz => ResourceManager.GetString("S_Steuersatz", resourceCulture)!;

    internal static string S_SteuerzeileBasis => ResourceManager.GetString("S_SteuerzeileBasis", resourceCulture)!;

    internal static string S_SteuerzeileBetrag => ResourceManager.GetString("S_SteuerzeileBetrag", resourceCulture)!;

    internal static string S_SteuerzeileSatz => ResourceManager.GetString("S_SteuerzeileSatz", resourceCulture)!;

    internal static string S_Versanddatum => ResourceManager.GetString("S_Versanddatum", resourceCulture)!;

    internal static string S_Waehrung => ResourceManager.GetString("S_Waehrung", resourceCulture)!;

    internal static string S_Warenwert => ResourceManager.GetString("S_Warenwert", resourceCulture)!;

    internal static string T_Abweichung => ResourceManager.GetString("T_Abweichung", resourceCulture)!;

    internal static string T_Befunde => ResourceManager.GetString("T_Befunde", resourceCulture)!;

    internal static string T_BefundeFestlegen => ResourceManager.GetString("T_BefundeFestlegen", resourceCulture)!;

    internal static string T_Fehlt => ResourceManager.GetString("T_Fehlt", resourceCulture)!;

    internal static string T_Segment => ResourceManager.GetString("T_Segment", resourceCulture)!;

    internal static string T_WeitereZieldatei => ResourceManager.GetString("T_WeitereZieldatei", resourceCulture)!;

    internal static string T_Zeile => ResourceManager.GetString("T_Zeile", resourceCulture)!;

    internal static string T_Zeilenenden => ResourceManager.GetString("T_Zeilenenden", resourceCulture)!;

    internal static string V_Ausgabe => ResourceManager.GetString("V_Ausgabe", resourceCulture)!;

    internal static string V_Eingabe => ResourceManager.GetString("V_Eingabe", resourceCulture)!;

    internal static string V_KeinUnh => ResourceManager.GetString("V_KeinUnh", resourceCulture)!;

    internal static string V_NichtLesbar => ResourceManager.GetString("V_NichtLesbar", resourceCulture)!;

    internal static string V_OhneAeusseren => ResourceManager.GetString("V_OhneAeusseren", resourceCulture)!;

    internal static string V_ParteiBY => ResourceManager.GetString("V_ParteiBY", resourceCulture)!;

    internal static string V_ParteiDP => ResourceManager.GetString("V_ParteiDP", resourceCulture)!;

    internal static string V_ParteiIV => ResourceManager.GetString("V_ParteiIV", resourceCulture)!;

    internal static string V_ParteiSU => ResourceManager.GetString("V_ParteiSU", resourceCulture)!;

    internal static string V_TeilLand => ResourceManager.GetString("V_TeilLand", resourceCulture)!;

    internal static string V_TeilName => ResourceManager.GetString("V_TeilName", resourceCulture)!;

    internal static string V_TeilOrt => ResourceManager.GetString("V_TeilOrt", resourceCulture)!;

    internal static string V_TeilPlz => ResourceManager.GetString("V_TeilPlz", resourceCulture)!;

    internal static string V_TeilStrasse => ResourceManager.GetString("V_TeilStrasse", resourceCulture)!;

    internal static string V_UStId => ResourceManager.GetString("V_UStId", resourceCulture)!;

    internal static string V_WoKeiner => ResourceManager.GetString("V_WoKeiner", resourceCulture)!;

    internal static string V_WoMehrere => ResourceManager.GetString("V_WoMehrere", resourceCulture)!;

    internal static string Z_DieEingabedatei => ResourceManager.GetString("Z_DieEingabedatei", resourceCulture)!;

    internal static string Z_NichtLatin1 => ResourceManager.GetString("Z_NichtLatin1", resourceCulture)!;

    internal static string Z_Utf16 => ResourceManager.GetString("Z_Utf16", resourceCulture)!;

    internal static string Z_Utf8 => ResourceManager.GetString("Z_Utf8", resourceCulture)!;
}
