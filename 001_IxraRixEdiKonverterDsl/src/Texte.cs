using System.Globalization;
using System.Resources;

namespace IxraRix.EdiKonverter.Dsl;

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
                resourceMan = new ResourceManager("IxraRix.EdiKonverter.Dsl.Texte", typeof(Texte).Assembly);
            return resourceMan;
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static CultureInfo? Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }

    internal static string B_NichtErkannt => ResourceManager.GetString("B_NichtErkannt", resourceCulture)!;

    internal static string FD_Format => ResourceManager.GetString("FD_Format", resourceCulture)!;

    internal static string FD_KeinDatum => ResourceManager.GetString("FD_KeinDatum", resourceCulture)!;

    internal static string F_Attribut => ResourceManager.GetString("F_Attribut", resourceCulture)!;

    internal static string F_Typ => ResourceManager.GetString("F_Typ", resourceCulture)!;

    internal static string F_Ungueltig => ResourceManager.GetString("F_Ungueltig", resourceCulture)!;

    internal static string G_ConstOhneWert => ResourceManager.GetString("G_ConstOhneWert", resourceCulture)!;

    internal static string G_NameOhneTilde => ResourceManager.GetString("G_NameOhneTilde", resourceCulture)!;

    internal static string G_TemplateOhneFeld => ResourceManager.GetString("G_TemplateOhneFeld", resourceCulture)!;

    internal static string G_Validate => ResourceManager.GetString("G_Validate", resourceCulture)!;

    internal static string G_Verweis => ResourceManager.GetString("G_Verweis", resourceCulture)!;

    internal static string G_Vorbelegt => ResourceManager.GetString("G_Vorbelegt", resourceCulture)!;

    internal static string L_AttributUnbekannt => ResourceManager.GetString("L_AttributUnbekannt", resourceCulture)!;

    internal static string L_BedingungUngueltig => ResourceManager.GetString("L_BedingungUngueltig", resourceCulture)!;

    internal static string L_DistinctFremd => ResourceManager.GetString("L_DistinctFremd", resourceCulture)!;

    internal static string L_FeldAusserhalb => ResourceManager.GetString("L_FeldAusserhalb", resourceCulture)!;

    internal static string L_FeldUnbekannt => ResourceManager.GetString("L_FeldUnbekannt", resourceCulture)!;

    internal static string L_KeepEmpty => ResourceManager.GetString("L_KeepEmpty", resourceCulture)!;

    internal static string L_KeinXml => ResourceManager.GetString("L_KeinXml", resourceCulture)!;

    internal static string L_KlammerOffen => ResourceManager.GetString("L_KlammerOffen", resourceCulture)!;

    internal static string L_KonstanteUnbekannt => ResourceManager.GetString("L_KonstanteUnbekannt", resourceCulture)!;

    internal static string L_Leer => ResourceManager.GetString("L_Leer", resourceCulture)!;

    internal static string L_OhneForEach => ResourceManager.GetString("L_OhneForEach", resourceCulture)!;

    internal static string L_PlatzhalterUngueltig => ResourceManager.GetString("L_PlatzhalterUngueltig", resourceCulture)!;

    internal static string L_SatzUnbekannt => ResourceManager.GetString("L_SatzUnbekannt", resourceCulture)!;

    internal static string L_VorlageVerweis => ResourceManager.GetString("L_VorlageVerweis", resourceCulture)!;

    internal static string L_WoOhneAussen => ResourceManager.GetString("L_WoOhneAussen", resourceCulture)!;

    internal static string L_WoZuWeit => ResourceManager.GetString("L_WoZuWeit", resourceCulture)!;

    internal static string L_WurzelSchleife => ResourceManager.GetString("L_WurzelSchleife", resourceCulture)!;

    internal static string Link_KennwortOhneVerbindung => ResourceManager.GetString("Link_KennwortOhneVerbindung", resourceCulture)!;

    internal static string Link_SqlDoppelt => ResourceManager.GetString("Link_SqlDoppelt", resourceCulture)!;

    internal static string Link_SqlForm => ResourceManager.GetString("Link_SqlForm", resourceCulture)!;

    internal static string Link_SqlKennwortDoppelt => ResourceManager.GetString("Link_SqlKennwortDoppelt", resourceCulture)!;

    internal static string Link_SqlKennwortImText => ResourceManager.GetString("Link_SqlKennwortImText", resourceCulture)!;

    internal static string Link_SqlKennwortKlartext => ResourceManager.GetString("Link_SqlKennwortKlartext", resourceCulture)!;

    internal static string Link_SqlVerbindungLeer => ResourceManager.GetString("Link_SqlVerbindungLeer", resourceCulture)!;

    internal static string M_KonstanteFehlt => ResourceManager.GetString("M_KonstanteFehlt", resourceCulture)!;

    internal static string M_NameFehlt => ResourceManager.GetString("M_NameFehlt", resourceCulture)!;

    internal static string P_GetValueVerschachtelt => ResourceManager.GetString("P_GetValueVerschachtelt", resourceCulture)!;

    internal static string P_Segmentkennung => ResourceManager.GetString("P_Segmentkennung", resourceCulture)!;

    internal static string P_Stattdessen => ResourceManager.GetString("P_Stattdessen", resourceCulture)!;

    internal static string P_StattdessenOhneSegment => ResourceManager.GetString("P_StattdessenOhneSegment", resourceCulture)!;

    internal static string P_ZaehltStellen => ResourceManager.GetString("P_ZaehltStellen", resourceCulture)!;

    internal static string R_Change => ResourceManager.GetString("R_Change", resourceCulture)!;

    internal static string R_Concat => ResourceManager.GetString("R_Concat", resourceCulture)!;

    internal static string R_ElseOhneIf => ResourceManager.GetString("R_ElseOhneIf", resourceCulture)!;

    internal static string R_EndForOhneFor => ResourceManager.GetString("R_EndForOhneFor", resourceCulture)!;

    internal static string R_EndIfOhneIf => ResourceManager.GetString("R_EndIfOhneIf", resourceCulture)!;

    internal static string R_EndWhileOhneWhile => ResourceManager.GetString("R_EndWhileOhneWhile", resourceCulture)!;

    internal static string R_For => ResourceManager.GetString("R_For", resourceCulture)!;

    internal static string R_ForBedingung => ResourceManager.GetString("R_ForBedingung", resourceCulture)!;

    internal static string R_ForSchritt => ResourceManager.GetString("R_ForSchritt", resourceCulture)!;

    internal static string R_ForSchrittVariable => ResourceManager.GetString("R_ForSchrittVariable", resourceCulture)!;

    internal static string R_FormatDate => ResourceManager.GetString("R_FormatDate", resourceCulture)!;

    internal static string R_FunktionUnbekannt => ResourceManager.GetString("R_FunktionUnbekannt", resourceCulture)!;

    internal static string R_Insert => ResourceManager.GetString("R_Insert", resourceCulture)!;

    internal static string R_Len => ResourceManager.GetString("R_Len", resourceCulture)!;

    internal static string R_NichtGeschlossen => ResourceManager.GetString("R_NichtGeschlossen", resourceCulture)!;

    internal static string R_OhneIf => ResourceManager.GetString("R_OhneIf", resourceCulture)!;

    internal static string R_SqlLink => ResourceManager.GetString("R_SqlLink", resourceCulture)!;

    internal static string R_SqlLinkAbfrage => ResourceManager.GetString("R_SqlLinkAbfrage", resourceCulture)!;

    internal static string R_Substring => ResourceManager.GetString("R_Substring", resourceCulture)!;

    internal static string R_While => ResourceManager.GetString("R_While", resourceCulture)!;

    internal static string R_WriteZusatz => ResourceManager.GetString("R_WriteZusatz", resourceCulture)!;

    internal static string S_FixedBaum => ResourceManager.GetString("S_FixedBaum", resourceCulture)!;

    internal static string S_FixedDelimiter => ResourceManager.GetString("S_FixedDelimiter", resourceCulture)!;

    internal static string S_FixedEdifact => ResourceManager.GetString("S_FixedEdifact", resourceCulture)!;

    internal static string S_FixedOhneFelder => ResourceManager.GetString("S_FixedOhneFelder", resourceCulture)!;

    internal static string S_FixedOhneGroesse => ResourceManager.GetString("S_FixedOhneGroesse", resourceCulture)!;

    internal static string S_Format => ResourceManager.GetString("S_Format", resourceCulture)!;

    internal static string S_GroupDelimiter => ResourceManager.GetString("S_GroupDelimiter", resourceCulture)!;

    internal static string S_RecordPathKeinWeg => ResourceManager.GetString("S_RecordPathKeinWeg", resourceCulture)!;

    internal static string S_RecordPathNurBaum => ResourceManager.GetString("S_RecordPathNurBaum", resourceCulture)!;

    internal static string S_SkipRecords => ResourceManager.GetString("S_SkipRecords", resourceCulture)!;

    internal static string S_TempTableDoppelt => ResourceManager.GetString("S_TempTableDoppelt", resourceCulture)!;

    internal static string S_TempTableForm => ResourceManager.GetString("S_TempTableForm", resourceCulture)!;

    internal static string S_TrennerBaum => ResourceManager.GetString("S_TrennerBaum", resourceCulture)!;

    internal static string Sql_KlammerOffen => ResourceManager.GetString("Sql_KlammerOffen", resourceCulture)!;

    internal static string Sql_Kommentar => ResourceManager.GetString("Sql_Kommentar", resourceCulture)!;

    internal static string Sql_NurSelect => ResourceManager.GetString("Sql_NurSelect", resourceCulture)!;

    internal static string Sql_OhneVerbindung => ResourceManager.GetString("Sql_OhneVerbindung", resourceCulture)!;

    internal static string Sql_PlatzhalterForm => ResourceManager.GetString("Sql_PlatzhalterForm", resourceCulture)!;

    internal static string Sql_PlatzhalterImText => ResourceManager.GetString("Sql_PlatzhalterImText", resourceCulture)!;

    internal static string Sql_Semikolon => ResourceManager.GetString("Sql_Semikolon", resourceCulture)!;

    internal static string Sql_TextOffen => ResourceManager.GetString("Sql_TextOffen", resourceCulture)!;

    internal static string Sql_Variable => ResourceManager.GetString("Sql_Variable", resourceCulture)!;

    internal static string Sql_VerbotenesWort => ResourceManager.GetString("Sql_VerbotenesWort", resourceCulture)!;

    internal static string T_AuswahlImZiel => ResourceManager.GetString("T_AuswahlImZiel", resourceCulture)!;

    internal static string T_EndNodeOhneNode => ResourceManager.GetString("T_EndNodeOhneNode", resourceCulture)!;

    internal static string T_FeldBrauchtPfeil => ResourceManager.GetString("T_FeldBrauchtPfeil", resourceCulture)!;

    internal static string T_FeldOhneRecord => ResourceManager.GetString("T_FeldOhneRecord", resourceCulture)!;

    internal static string T_FeldPfeilOhneBaum => ResourceManager.GetString("T_FeldPfeilOhneBaum", resourceCulture)!;

    internal static string T_FestesAttributAmElement => ResourceManager.GetString("T_FestesAttributAmElement", resourceCulture)!;

    internal static string T_FixUngueltig => ResourceManager.GetString("T_FixUngueltig", resourceCulture)!;

    internal static string T_Format => ResourceManager.GetString("T_Format", resourceCulture)!;

    internal static string T_KeinTemplate => ResourceManager.GetString("T_KeinTemplate", resourceCulture)!;

    internal static string T_KnotenKeinWeg => ResourceManager.GetString("T_KnotenKeinWeg", resourceCulture)!;

    internal static string T_KonstanteBaum => ResourceManager.GetString("T_KonstanteBaum", resourceCulture)!;

    internal static string T_KonstanteOhneRecord => ResourceManager.GetString("T_KonstanteOhneRecord", resourceCulture)!;

    internal static string T_KonstanteStattFeld => ResourceManager.GetString("T_KonstanteStattFeld", resourceCulture)!;

    internal static string T_LayoutBaumschreibweise => ResourceManager.GetString("T_LayoutBaumschreibweise", resourceCulture)!;

    internal static string T_LayoutKonstante => ResourceManager.GetString("T_LayoutKonstante", resourceCulture)!;

    internal static string T_LayoutNamensraum => ResourceManager.GetString("T_LayoutNamensraum", resourceCulture)!;

    internal static string T_LayoutPfeil => ResourceManager.GetString("T_LayoutPfeil", resourceCulture)!;

    internal static string T_NamensraumDoppelt => ResourceManager.GetString("T_NamensraumDoppelt", resourceCulture)!;

    internal static string T_NamensraumOhneXml => ResourceManager.GetString("T_NamensraumOhneXml", resourceCulture)!;

    internal static string T_NamensraumReserviert => ResourceManager.GetString("T_NamensraumReserviert", resourceCulture)!;

    internal static string T_NamensraumStandardDoppelt => ResourceManager.GetString("T_NamensraumStandardDoppelt", resourceCulture)!;

    internal static string T_NamensraumUngueltig => ResourceManager.GetString("T_NamensraumUngueltig", resourceCulture)!;

    internal static string T_NodeOffen => ResourceManager.GetString("T_NodeOffen", resourceCulture)!;

    internal static string T_OhneRecord => ResourceManager.GetString("T_OhneRecord", resourceCulture)!;

    internal static string T_PathDoppelt => ResourceManager.GetString("T_PathDoppelt", resourceCulture)!;

    internal static string T_PathUnbekannt => ResourceManager.GetString("T_PathUnbekannt", resourceCulture)!;

    internal static string T_PathUngueltig => ResourceManager.GetString("T_PathUngueltig", resourceCulture)!;

    internal static string T_PfeilKeinWeg => ResourceManager.GetString("T_PfeilKeinWeg", resourceCulture)!;

    internal static string T_PfeilNichtErlaubt => ResourceManager.GetString("T_PfeilNichtErlaubt", resourceCulture)!;

    internal static string T_PraefixUnbekannt => ResourceManager.GetString("T_PraefixUnbekannt", resourceCulture)!;

    internal static string T_SatzBrauchtPfeil => ResourceManager.GetString("T_SatzBrauchtPfeil", resourceCulture)!;

    internal static string T_SatzPfeilOhneBaum => ResourceManager.GetString("T_SatzPfeilOhneBaum", resourceCulture)!;

    internal static string T_SatzUngueltig => ResourceManager.GetString("T_SatzUngueltig", resourceCulture)!;

    internal static string T_SqlNachLink => ResourceManager.GetString("T_SqlNachLink", resourceCulture)!;

    internal static string T_TextNurAmEnde => ResourceManager.GetString("T_TextNurAmEnde", resourceCulture)!;

    internal static string Tab_ChangeInSchleife => ResourceManager.GetString("Tab_ChangeInSchleife", resourceCulture)!;

    internal static string Tab_ChangeMehrfach => ResourceManager.GetString("Tab_ChangeMehrfach", resourceCulture)!;

    internal static string Tab_ChangeNurEnd => ResourceManager.GetString("Tab_ChangeNurEnd", resourceCulture)!;

    internal static string Tab_ChangeOhneName => ResourceManager.GetString("Tab_ChangeOhneName", resourceCulture)!;

    internal static string Tab_Fehlt => ResourceManager.GetString("Tab_Fehlt", resourceCulture)!;

    internal static string Tab_FeldAusSource => ResourceManager.GetString("Tab_FeldAusSource", resourceCulture)!;

    internal static string Tab_FeldAusTarget => ResourceManager.GetString("Tab_FeldAusTarget", resourceCulture)!;

    internal static string Tab_FeldDerTabelle => ResourceManager.GetString("Tab_FeldDerTabelle", resourceCulture)!;

    internal static string Tab_FeldVergeben => ResourceManager.GetString("Tab_FeldVergeben", resourceCulture)!;

    internal static string Tab_InsertInWhile => ResourceManager.GetString("Tab_InsertInWhile", resourceCulture)!;

    internal static string Tab_OhneFelder => ResourceManager.GetString("Tab_OhneFelder", resourceCulture)!;

    internal static string Tab_Platzhalter => ResourceManager.GetString("Tab_Platzhalter", resourceCulture)!;

    internal static string Tab_SqlLinkInWhile => ResourceManager.GetString("Tab_SqlLinkInWhile", resourceCulture)!;

    internal static string Tab_WhileInWhile => ResourceManager.GetString("Tab_WhileInWhile", resourceCulture)!;

    internal static string Z_Dezimalzahl => ResourceManager.GetString("Z_Dezimalzahl", resourceCulture)!;

    internal static string Z_FormUnbekannt => ResourceManager.GetString("Z_FormUnbekannt", resourceCulture)!;

    internal static string Z_KonstanteFehlt => ResourceManager.GetString("Z_KonstanteFehlt", resourceCulture)!;

    internal static string Z_NameFehlt => ResourceManager.GetString("Z_NameFehlt", resourceCulture)!;

    internal static string Z_Rechnen => ResourceManager.GetString("Z_Rechnen", resourceCulture)!;

    internal static string Z_WertFehlt => ResourceManager.GetString("Z_WertFehlt", resourceCulture)!;

    internal static string Z_Zuweisung => ResourceManager.GetString("Z_Zuweisung", resourceCulture)!;
}
