namespace IxraRix.EdiKonverter.Editor {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Texte {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texte() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxraRix.EdiKonverter.Wpf.Texte", typeof(Texte).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string A_Abbruch {
            get {
                return ResourceManager.GetString("A_Abbruch", resourceCulture);
            }
        }
        
        public static string A_AbbruchText {
            get {
                return ResourceManager.GetString("A_AbbruchText", resourceCulture);
            }
        }
        
        public static string A_AblaufTitel {
            get {
                return ResourceManager.GetString("A_AblaufTitel", resourceCulture);
            }
        }
        
        public static string A_Aendert {
            get {
                return ResourceManager.GetString("A_Aendert", resourceCulture);
            }
        }
        
        public static string A_Anfang {
            get {
                return ResourceManager.GetString("A_Anfang", resourceCulture);
            }
        }
        
        public static string A_AnfangTooltip {
            get {
                return ResourceManager.GetString("A_AnfangTooltip", resourceCulture);
            }
        }
        
        public static string A_Aufgezeichnet {
            get {
                return ResourceManager.GetString("A_Aufgezeichnet", resourceCulture);
            }
        }
        
        public static string A_AufgezeichnetTitel {
            get {
                return ResourceManager.GetString("A_AufgezeichnetTitel", resourceCulture);
            }
        }
        
        public static string A_AusgabeTitel {
            get {
                return ResourceManager.GetString("A_AusgabeTitel", resourceCulture);
            }
        }
        
        public static string A_BeobachtungAufheben {
            get {
                return ResourceManager.GetString("A_BeobachtungAufheben", resourceCulture);
            }
        }
        
        public static string A_BisFehler {
            get {
                return ResourceManager.GetString("A_BisFehler", resourceCulture);
            }
        }
        
        public static string A_DanachKeiner {
            get {
                return ResourceManager.GetString("A_DanachKeiner", resourceCulture);
            }
        }
        
        public static string A_DavorKeiner {
            get {
                return ResourceManager.GetString("A_DavorKeiner", resourceCulture);
            }
        }
        
        public static string A_DefinitionGeaendert {
            get {
                return ResourceManager.GetString("A_DefinitionGeaendert", resourceCulture);
            }
        }
        
        public static string A_Ende {
            get {
                return ResourceManager.GetString("A_Ende", resourceCulture);
            }
        }
        
        public static string A_EndeTooltip {
            get {
                return ResourceManager.GetString("A_EndeTooltip", resourceCulture);
            }
        }
        
        public static string A_FeldBeobachten {
            get {
                return ResourceManager.GetString("A_FeldBeobachten", resourceCulture);
            }
        }
        
        public static string A_Felder {
            get {
                return ResourceManager.GetString("A_Felder", resourceCulture);
            }
        }
        
        public static string A_FeldFilter {
            get {
                return ResourceManager.GetString("A_FeldFilter", resourceCulture);
            }
        }
        
        public static string A_FeldHalten {
            get {
                return ResourceManager.GetString("A_FeldHalten", resourceCulture);
            }
        }
        
        public static string A_Gekuerzt {
            get {
                return ResourceManager.GetString("A_Gekuerzt", resourceCulture);
            }
        }
        
        public static string A_GekuerztText {
            get {
                return ResourceManager.GetString("A_GekuerztText", resourceCulture);
            }
        }
        
        public static string A_HaltepunkteLoeschen {
            get {
                return ResourceManager.GetString("A_HaltepunkteLoeschen", resourceCulture);
            }
        }
        
        public static string A_HaltepunkteLoeschenTooltip {
            get {
                return ResourceManager.GetString("A_HaltepunkteLoeschenTooltip", resourceCulture);
            }
        }
        
        public static string A_HaltWeiter {
            get {
                return ResourceManager.GetString("A_HaltWeiter", resourceCulture);
            }
        }
        
        public static string A_HaltWeiterTooltip {
            get {
                return ResourceManager.GetString("A_HaltWeiterTooltip", resourceCulture);
            }
        }
        
        public static string A_HaltZurueck {
            get {
                return ResourceManager.GetString("A_HaltZurueck", resourceCulture);
            }
        }
        
        public static string A_HaltZurueckTooltip {
            get {
                return ResourceManager.GetString("A_HaltZurueckTooltip", resourceCulture);
            }
        }
        
        public static string A_KeineHaltepunkte {
            get {
                return ResourceManager.GetString("A_KeineHaltepunkte", resourceCulture);
            }
        }
        
        public static string A_KeineHaltepunkteText {
            get {
                return ResourceManager.GetString("A_KeineHaltepunkteText", resourceCulture);
            }
        }
        
        public static string A_KeineSchritte {
            get {
                return ResourceManager.GetString("A_KeineSchritte", resourceCulture);
            }
        }
        
        public static string A_KeinFrueherer {
            get {
                return ResourceManager.GetString("A_KeinFrueherer", resourceCulture);
            }
        }
        
        public static string A_KeinWeiterer {
            get {
                return ResourceManager.GetString("A_KeinWeiterer", resourceCulture);
            }
        }
        
        public static string A_NichtLesbar {
            get {
                return ResourceManager.GetString("A_NichtLesbar", resourceCulture);
            }
        }
        
        public static string A_NichtMoeglich {
            get {
                return ResourceManager.GetString("A_NichtMoeglich", resourceCulture);
            }
        }
        
        public static string A_QuellsatzTitel {
            get {
                return ResourceManager.GetString("A_QuellsatzTitel", resourceCulture);
            }
        }
        
        public static string A_Satz {
            get {
                return ResourceManager.GetString("A_Satz", resourceCulture);
            }
        }
        
        public static string A_SatzWeiter {
            get {
                return ResourceManager.GetString("A_SatzWeiter", resourceCulture);
            }
        }
        
        public static string A_SatzWeiterTooltip {
            get {
                return ResourceManager.GetString("A_SatzWeiterTooltip", resourceCulture);
            }
        }
        
        public static string A_SatzZurueck {
            get {
                return ResourceManager.GetString("A_SatzZurueck", resourceCulture);
            }
        }
        
        public static string A_SatzZurueckTooltip {
            get {
                return ResourceManager.GetString("A_SatzZurueckTooltip", resourceCulture);
            }
        }
        
        public static string A_Schritt {
            get {
                return ResourceManager.GetString("A_Schritt", resourceCulture);
            }
        }
        
        public static string A_UnbekanntesFeld {
            get {
                return ResourceManager.GetString("A_UnbekanntesFeld", resourceCulture);
            }
        }
        
        public static string A_UnbekanntesFeldText {
            get {
                return ResourceManager.GetString("A_UnbekanntesFeldText", resourceCulture);
            }
        }
        
        public static string A_UnbekanntInBedingung {
            get {
                return ResourceManager.GetString("A_UnbekanntInBedingung", resourceCulture);
            }
        }
        
        public static string A_Weiter {
            get {
                return ResourceManager.GetString("A_Weiter", resourceCulture);
            }
        }
        
        public static string A_WeiterTooltip {
            get {
                return ResourceManager.GetString("A_WeiterTooltip", resourceCulture);
            }
        }
        
        public static string A_Zeile {
            get {
                return ResourceManager.GetString("A_Zeile", resourceCulture);
            }
        }
        
        public static string A_ZeileKurz {
            get {
                return ResourceManager.GetString("A_ZeileKurz", resourceCulture);
            }
        }
        
        public static string A_Zurueck {
            get {
                return ResourceManager.GetString("A_Zurueck", resourceCulture);
            }
        }
        
        public static string A_ZurueckTooltip {
            get {
                return ResourceManager.GetString("A_ZurueckTooltip", resourceCulture);
            }
        }
        
        public static string App_DatenbankAktualisiert {
            get {
                return ResourceManager.GetString("App_DatenbankAktualisiert", resourceCulture);
            }
        }
        
        public static string App_DatenbankAktualisiertText {
            get {
                return ResourceManager.GetString("App_DatenbankAktualisiertText", resourceCulture);
            }
        }
        
        public static string App_DatenbankNichtOffen {
            get {
                return ResourceManager.GetString("App_DatenbankNichtOffen", resourceCulture);
            }
        }
        
        public static string App_Ursache {
            get {
                return ResourceManager.GetString("App_Ursache", resourceCulture);
            }
        }
        
        public static string Archiv_AlsTestdateiVerwenden {
            get {
                return ResourceManager.GetString("Archiv_AlsTestdateiVerwenden", resourceCulture);
            }
        }
        
        public static string Archiv_Archiviert {
            get {
                return ResourceManager.GetString("Archiv_Archiviert", resourceCulture);
            }
        }
        
        public static string Archiv_Aufbewahrt {
            get {
                return ResourceManager.GetString("Archiv_Aufbewahrt", resourceCulture);
            }
        }
        
        public static string Archiv_Ausgeschaltet {
            get {
                return ResourceManager.GetString("Archiv_Ausgeschaltet", resourceCulture);
            }
        }
        
        public static string Archiv_EditorNichtOffen {
            get {
                return ResourceManager.GetString("Archiv_EditorNichtOffen", resourceCulture);
            }
        }
        
        public static string Archiv_EingabedateiBearbeiten {
            get {
                return ResourceManager.GetString("Archiv_EingabedateiBearbeiten", resourceCulture);
            }
        }
        
        public static string Archiv_FuerDieseKonfigurationLiegt {
            get {
                return ResourceManager.GetString("Archiv_FuerDieseKonfigurationLiegt", resourceCulture);
            }
        }
        
        public static string Archiv_Groesse {
            get {
                return ResourceManager.GetString("Archiv_Groesse", resourceCulture);
            }
        }
        
        public static string Archiv_ImExplorerZeigen {
            get {
                return ResourceManager.GetString("Archiv_ImExplorerZeigen", resourceCulture);
            }
        }
        
        public static string Archiv_KonfigurationFehlt {
            get {
                return ResourceManager.GetString("Archiv_KonfigurationFehlt", resourceCulture);
            }
        }
        
        public static string Archiv_Kopf {
            get {
                return ResourceManager.GetString("Archiv_Kopf", resourceCulture);
            }
        }
        
        public static string Archiv_KopiertDieDateiZurueck {
            get {
                return ResourceManager.GetString("Archiv_KopiertDieDateiZurueck", resourceCulture);
            }
        }
        
        public static string Archiv_Lauf {
            get {
                return ResourceManager.GetString("Archiv_Lauf", resourceCulture);
            }
        }
        
        public static string Archiv_IxraRixEDIKonverterArchiv {
            get {
                return ResourceManager.GetString("Archiv_IxraRixEDIKonverterArchiv", resourceCulture);
            }
        }
        
        public static string Archiv_NeuLaden {
            get {
                return ResourceManager.GetString("Archiv_NeuLaden", resourceCulture);
            }
        }
        
        public static string Archiv_NichtLesbar {
            get {
                return ResourceManager.GetString("Archiv_NichtLesbar", resourceCulture);
            }
        }
        
        public static string Archiv_NichtWiederhergestellt {
            get {
                return ResourceManager.GetString("Archiv_NichtWiederhergestellt", resourceCulture);
            }
        }
        
        public static string Archiv_OeffnetDenKonverterDieser {
            get {
                return ResourceManager.GetString("Archiv_OeffnetDenKonverterDieser", resourceCulture);
            }
        }
        
        public static string Archiv_OeffnetDieWiederhergestellteEingabedatei {
            get {
                return ResourceManager.GetString("Archiv_OeffnetDieWiederhergestellteEingabedatei", resourceCulture);
            }
        }
        
        public static string Archiv_OrdnerFehlt {
            get {
                return ResourceManager.GetString("Archiv_OrdnerFehlt", resourceCulture);
            }
        }
        
        public static string Archiv_Saetze {
            get {
                return ResourceManager.GetString("Archiv_Saetze", resourceCulture);
            }
        }
        
        public static string Archiv_Ueberschreiben {
            get {
                return ResourceManager.GetString("Archiv_Ueberschreiben", resourceCulture);
            }
        }
        
        public static string Archiv_Unbegrenzt {
            get {
                return ResourceManager.GetString("Archiv_Unbegrenzt", resourceCulture);
            }
        }
        
        public static string Archiv_Unterzeile {
            get {
                return ResourceManager.GetString("Archiv_Unterzeile", resourceCulture);
            }
        }
        
        public static string Archiv_Wiederhergestellt {
            get {
                return ResourceManager.GetString("Archiv_Wiederhergestellt", resourceCulture);
            }
        }
        
        public static string Archiv_Wiederherstellen {
            get {
                return ResourceManager.GetString("Archiv_Wiederherstellen", resourceCulture);
            }
        }
        
        public static string Datum_Minuten {
            get {
                return ResourceManager.GetString("Datum_Minuten", resourceCulture);
            }
        }
        
        public static string Datum_Sekunden {
            get {
                return ResourceManager.GetString("Datum_Sekunden", resourceCulture);
            }
        }
        
        public static string Dsl_AbsenderGln {
            get {
                return ResourceManager.GetString("Dsl_AbsenderGln", resourceCulture);
            }
        }
        
        public static string Dsl_AND {
            get {
                return ResourceManager.GetString("Dsl_AND", resourceCulture);
            }
        }
        
        public static string Dsl_CALCULATE {
            get {
                return ResourceManager.GetString("Dsl_CALCULATE", resourceCulture);
            }
        }
        
        public static string Dsl_CHANGE_TARGET_FILE {
            get {
                return ResourceManager.GetString("Dsl_CHANGE_TARGET_FILE", resourceCulture);
            }
        }
        
        public static string Dsl_CHAR_LIST {
            get {
                return ResourceManager.GetString("Dsl_CHAR_LIST", resourceCulture);
            }
        }
        
        public static string Dsl_CHECK_DIGIT {
            get {
                return ResourceManager.GetString("Dsl_CHECK_DIGIT", resourceCulture);
            }
        }
        
        public static string Dsl_CONCAT {
            get {
                return ResourceManager.GetString("Dsl_CONCAT", resourceCulture);
            }
        }
        
        public static string Dsl_CONST {
            get {
                return ResourceManager.GetString("Dsl_CONST", resourceCulture);
            }
        }
        
        public static string Dsl_DATE {
            get {
                return ResourceManager.GetString("Dsl_DATE", resourceCulture);
            }
        }
        
        public static string Dsl_DECIMAL_MARK {
            get {
                return ResourceManager.GetString("Dsl_DECIMAL_MARK", resourceCulture);
            }
        }
        
        public static string Dsl_ELSE {
            get {
                return ResourceManager.GetString("Dsl_ELSE", resourceCulture);
            }
        }
        
        public static string Dsl_EMPTY {
            get {
                return ResourceManager.GetString("Dsl_EMPTY", resourceCulture);
            }
        }
        
        public static string Dsl_END_FOR {
            get {
                return ResourceManager.GetString("Dsl_END_FOR", resourceCulture);
            }
        }
        
        public static string Dsl_END_IF {
            get {
                return ResourceManager.GetString("Dsl_END_IF", resourceCulture);
            }
        }
        
        public static string Dsl_END_NODE {
            get {
                return ResourceManager.GetString("Dsl_END_NODE", resourceCulture);
            }
        }
        
        public static string Dsl_END_WHILE {
            get {
                return ResourceManager.GetString("Dsl_END_WHILE", resourceCulture);
            }
        }
        
        public static string Dsl_ERROR {
            get {
                return ResourceManager.GetString("Dsl_ERROR", resourceCulture);
            }
        }
        
        public static string Dsl_FeldDefinition {
            get {
                return ResourceManager.GetString("Dsl_FeldDefinition", resourceCulture);
            }
        }
        
        public static string Dsl_FIELD {
            get {
                return ResourceManager.GetString("Dsl_FIELD", resourceCulture);
            }
        }
        
        public static string Dsl_FIELD_DELIMITER {
            get {
                return ResourceManager.GetString("Dsl_FIELD_DELIMITER", resourceCulture);
            }
        }
        
        public static string Dsl_FIX {
            get {
                return ResourceManager.GetString("Dsl_FIX", resourceCulture);
            }
        }
        
        public static string Dsl_FOR {
            get {
                return ResourceManager.GetString("Dsl_FOR", resourceCulture);
            }
        }
        
        public static string Dsl_FORMAT {
            get {
                return ResourceManager.GetString("Dsl_FORMAT", resourceCulture);
            }
        }
        
        public static string Dsl_FORMAT_DATE {
            get {
                return ResourceManager.GetString("Dsl_FORMAT_DATE", resourceCulture);
            }
        }
        
        public static string Dsl_GET_VALUE {
            get {
                return ResourceManager.GetString("Dsl_GET_VALUE", resourceCulture);
            }
        }
        
        public static string Dsl_GROUP_DELIMITER {
            get {
                return ResourceManager.GetString("Dsl_GROUP_DELIMITER", resourceCulture);
            }
        }
        
        public static string Dsl_IF {
            get {
                return ResourceManager.GetString("Dsl_IF", resourceCulture);
            }
        }
        
        public static string Dsl_INC {
            get {
                return ResourceManager.GetString("Dsl_INC", resourceCulture);
            }
        }
        
        public static string Dsl_INSERT {
            get {
                return ResourceManager.GetString("Dsl_INSERT", resourceCulture);
            }
        }
        
        public static string Dsl_KonstanteDefinition {
            get {
                return ResourceManager.GetString("Dsl_KonstanteDefinition", resourceCulture);
            }
        }
        
        public static string Dsl_LEN {
            get {
                return ResourceManager.GetString("Dsl_LEN", resourceCulture);
            }
        }
        
        public static string Dsl_NAMESPACE {
            get {
                return ResourceManager.GetString("Dsl_NAMESPACE", resourceCulture);
            }
        }
        
        public static string Dsl_NO_RECORD_ID {
            get {
                return ResourceManager.GetString("Dsl_NO_RECORD_ID", resourceCulture);
            }
        }
        
        public static string Dsl_NODE {
            get {
                return ResourceManager.GetString("Dsl_NODE", resourceCulture);
            }
        }
        
        public static string Dsl_NOT {
            get {
                return ResourceManager.GetString("Dsl_NOT", resourceCulture);
            }
        }
        
        public static string Dsl_OR {
            get {
                return ResourceManager.GetString("Dsl_OR", resourceCulture);
            }
        }
        
        public static string Dsl_PartnerGln {
            get {
                return ResourceManager.GetString("Dsl_PartnerGln", resourceCulture);
            }
        }
        
        public static string Dsl_PartnerName {
            get {
                return ResourceManager.GetString("Dsl_PartnerName", resourceCulture);
            }
        }
        
        public static string Dsl_PATH {
            get {
                return ResourceManager.GetString("Dsl_PATH", resourceCulture);
            }
        }
        
        public static string Dsl_RECORD {
            get {
                return ResourceManager.GetString("Dsl_RECORD", resourceCulture);
            }
        }
        
        public static string Dsl_RECORD_DELIMITER {
            get {
                return ResourceManager.GetString("Dsl_RECORD_DELIMITER", resourceCulture);
            }
        }
        
        public static string Dsl_REMOVE {
            get {
                return ResourceManager.GetString("Dsl_REMOVE", resourceCulture);
            }
        }
        
        public static string Dsl_SatzDefinition {
            get {
                return ResourceManager.GetString("Dsl_SatzDefinition", resourceCulture);
            }
        }
        
        public static string Dsl_SOURCE_DECIMAL_MARK {
            get {
                return ResourceManager.GetString("Dsl_SOURCE_DECIMAL_MARK", resourceCulture);
            }
        }
        
        public static string Dsl_SQL_CONNECTION {
            get {
                return ResourceManager.GetString("Dsl_SQL_CONNECTION", resourceCulture);
            }
        }
        
        public static string Dsl_SQL_LINK {
            get {
                return ResourceManager.GetString("Dsl_SQL_LINK", resourceCulture);
            }
        }
        
        public static string Dsl_SQL_PASSWORD {
            get {
                return ResourceManager.GetString("Dsl_SQL_PASSWORD", resourceCulture);
            }
        }
        
        public static string Dsl_SUBSTRING {
            get {
                return ResourceManager.GetString("Dsl_SUBSTRING", resourceCulture);
            }
        }
        
        public static string Dsl_TabelleDefinition {
            get {
                return ResourceManager.GetString("Dsl_TabelleDefinition", resourceCulture);
            }
        }
        
        public static string Dsl_TARGET_DECIMAL_MARK {
            get {
                return ResourceManager.GetString("Dsl_TARGET_DECIMAL_MARK", resourceCulture);
            }
        }
        
        public static string Dsl_TEMP_TABLE {
            get {
                return ResourceManager.GetString("Dsl_TEMP_TABLE", resourceCulture);
            }
        }
        
        public static string Dsl_TEMPLATE {
            get {
                return ResourceManager.GetString("Dsl_TEMPLATE", resourceCulture);
            }
        }
        
        public static string Dsl_TIME {
            get {
                return ResourceManager.GetString("Dsl_TIME", resourceCulture);
            }
        }
        
        public static string Dsl_TRANSLATE {
            get {
                return ResourceManager.GetString("Dsl_TRANSLATE", resourceCulture);
            }
        }
        
        public static string Dsl_VALUE {
            get {
                return ResourceManager.GetString("Dsl_VALUE", resourceCulture);
            }
        }
        
        public static string Dsl_WARNING {
            get {
                return ResourceManager.GetString("Dsl_WARNING", resourceCulture);
            }
        }
        
        public static string Dsl_WHILE_NEXT {
            get {
                return ResourceManager.GetString("Dsl_WHILE_NEXT", resourceCulture);
            }
        }
        
        public static string Dsl_WRITE {
            get {
                return ResourceManager.GetString("Dsl_WRITE", resourceCulture);
            }
        }
        
        public static string Dsl_WRITE_NO_INIT {
            get {
                return ResourceManager.GetString("Dsl_WRITE_NO_INIT", resourceCulture);
            }
        }
        
        public static string Dsl_ZeichenlisteDefinition {
            get {
                return ResourceManager.GetString("Dsl_ZeichenlisteDefinition", resourceCulture);
            }
        }
        
        public static string DslArt_Anweisung {
            get {
                return ResourceManager.GetString("DslArt_Anweisung", resourceCulture);
            }
        }
        
        public static string DslArt_Bedingung {
            get {
                return ResourceManager.GetString("DslArt_Bedingung", resourceCulture);
            }
        }
        
        public static string DslArt_Deklaration {
            get {
                return ResourceManager.GetString("DslArt_Deklaration", resourceCulture);
            }
        }
        
        public static string DslArt_Feld {
            get {
                return ResourceManager.GetString("DslArt_Feld", resourceCulture);
            }
        }
        
        public static string DslArt_Konstante {
            get {
                return ResourceManager.GetString("DslArt_Konstante", resourceCulture);
            }
        }
        
        public static string DslArt_Satz {
            get {
                return ResourceManager.GetString("DslArt_Satz", resourceCulture);
            }
        }
        
        public static string DslArt_Tabelle {
            get {
                return ResourceManager.GetString("DslArt_Tabelle", resourceCulture);
            }
        }
        
        public static string DslArt_Vorbelegt {
            get {
                return ResourceManager.GetString("DslArt_Vorbelegt", resourceCulture);
            }
        }
        
        public static string DslArt_Zeichenliste {
            get {
                return ResourceManager.GetString("DslArt_Zeichenliste", resourceCulture);
            }
        }
        
        public static string DslArt_Zuweisung {
            get {
                return ResourceManager.GetString("DslArt_Zuweisung", resourceCulture);
            }
        }
        
        public static string Einstellungen_Absenderadresse {
            get {
                return ResourceManager.GetString("Einstellungen_Absenderadresse", resourceCulture);
            }
        }
        
        public static string Einstellungen_Beispiele {
            get {
                return ResourceManager.GetString("Einstellungen_Beispiele", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleFrage {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleFrage", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleNichtUebernommen {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleNichtUebernommen", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleUebernehmen {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleUebernehmen", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleUebernehmenTitel {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleUebernehmenTitel", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleUebernommen {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleUebernommen", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleVorhanden {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleVorhanden", resourceCulture);
            }
        }
        
        public static string Einstellungen_BeispieleVorhandenText {
            get {
                return ResourceManager.GetString("Einstellungen_BeispieleVorhandenText", resourceCulture);
            }
        }
        
        public static string Einstellungen_Darstellung {
            get {
                return ResourceManager.GetString("Einstellungen_Darstellung", resourceCulture);
            }
        }
        
        public static string Einstellungen_Datenbank {
            get {
                return ResourceManager.GetString("Einstellungen_Datenbank", resourceCulture);
            }
        }
        
        public static string Einstellungen_DieMitgeliefertenBeispielePartner {
            get {
                return ResourceManager.GetString("Einstellungen_DieMitgeliefertenBeispielePartner", resourceCulture);
            }
        }
        
        public static string Einstellungen_Dunkel {
            get {
                return ResourceManager.GetString("Einstellungen_Dunkel", resourceCulture);
            }
        }
        
        public static string Einstellungen_EditorUndKonverterTeilen {
            get {
                return ResourceManager.GetString("Einstellungen_EditorUndKonverterTeilen", resourceCulture);
            }
        }
        
        public static string Einstellungen_EineLizenzdateiAusDem {
            get {
                return ResourceManager.GetString("Einstellungen_EineLizenzdateiAusDem", resourceCulture);
            }
        }
        
        public static string Einstellungen_FarbschemaNichtGespeichert {
            get {
                return ResourceManager.GetString("Einstellungen_FarbschemaNichtGespeichert", resourceCulture);
            }
        }
        
        public static string Einstellungen_FehlendeBeispieleDieserProgrammfas {
            get {
                return ResourceManager.GetString("Einstellungen_FehlendeBeispieleDieserProgrammfas", resourceCulture);
            }
        }
        
        public static string Einstellungen_GanzeZahl {
            get {
                return ResourceManager.GetString("Einstellungen_GanzeZahl", resourceCulture);
            }
        }
        
        public static string Einstellungen_Geloescht {
            get {
                return ResourceManager.GetString("Einstellungen_Geloescht", resourceCulture);
            }
        }
        
        public static string Einstellungen_Gespeichert {
            get {
                return ResourceManager.GetString("Einstellungen_Gespeichert", resourceCulture);
            }
        }
        
        public static string Einstellungen_GiltFuerAlleKonfigurationen {
            get {
                return ResourceManager.GetString("Einstellungen_GiltFuerAlleKonfigurationen", resourceCulture);
            }
        }
        
        public static string Einstellungen_GlobaleKonfiguration {
            get {
                return ResourceManager.GetString("Einstellungen_GlobaleKonfiguration", resourceCulture);
            }
        }
        
        public static string Einstellungen_GraphClient {
            get {
                return ResourceManager.GetString("Einstellungen_GraphClient", resourceCulture);
            }
        }
        
        public static string Einstellungen_GraphHinweis {
            get {
                return ResourceManager.GetString("Einstellungen_GraphHinweis", resourceCulture);
            }
        }
        
        public static string Einstellungen_GraphSecret {
            get {
                return ResourceManager.GetString("Einstellungen_GraphSecret", resourceCulture);
            }
        }
        
        public static string Einstellungen_GraphTenant {
            get {
                return ResourceManager.GetString("Einstellungen_GraphTenant", resourceCulture);
            }
        }
        
        public static string Einstellungen_Hell {
            get {
                return ResourceManager.GetString("Einstellungen_Hell", resourceCulture);
            }
        }
        
        public static string Einstellungen_LaufprotokollLoeschenNachTagen {
            get {
                return ResourceManager.GetString("Einstellungen_LaufprotokollLoeschenNachTagen", resourceCulture);
            }
        }
        
        public static string Einstellungen_Lizenz {
            get {
                return ResourceManager.GetString("Einstellungen_Lizenz", resourceCulture);
            }
        }
        
        public static string Einstellungen_LizenzEingespielt {
            get {
                return ResourceManager.GetString("Einstellungen_LizenzEingespielt", resourceCulture);
            }
        }
        
        public static string Einstellungen_LizenzGueltig {
            get {
                return ResourceManager.GetString("Einstellungen_LizenzGueltig", resourceCulture);
            }
        }
        
        public static string Einstellungen_LizenzModule {
            get {
                return ResourceManager.GetString("Einstellungen_LizenzModule", resourceCulture);
            }
        }
        
        public static string Einstellungen_LizenzNichtEingespielt {
            get {
                return ResourceManager.GetString("Einstellungen_LizenzNichtEingespielt", resourceCulture);
            }
        }
        
        public static string Einstellungen_Neustart {
            get {
                return ResourceManager.GetString("Einstellungen_Neustart", resourceCulture);
            }
        }
        
        public static string Einstellungen_NichtGespeichert {
            get {
                return ResourceManager.GetString("Einstellungen_NichtGespeichert", resourceCulture);
            }
        }
        
        public static string Einstellungen_NichtVorhanden {
            get {
                return ResourceManager.GetString("Einstellungen_NichtVorhanden", resourceCulture);
            }
        }
        
        public static string Einstellungen_PortZahl {
            get {
                return ResourceManager.GetString("Einstellungen_PortZahl", resourceCulture);
            }
        }
        
        public static string Einstellungen_ProtokollNie {
            get {
                return ResourceManager.GetString("Einstellungen_ProtokollNie", resourceCulture);
            }
        }
        
        public static string Einstellungen_ProtokollTage {
            get {
                return ResourceManager.GetString("Einstellungen_ProtokollTage", resourceCulture);
            }
        }
        
        public static string Einstellungen_Rechnername {
            get {
                return ResourceManager.GetString("Einstellungen_Rechnername", resourceCulture);
            }
        }
        
        public static string Einstellungen_Smtp {
            get {
                return ResourceManager.GetString("Einstellungen_Smtp", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpBenutzer {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpBenutzer", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpHinweis {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpHinweis", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpKennwort {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpKennwort", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpKennwortGespeichert {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpKennwortGespeichert", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpPort {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpPort", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpServer {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpServer", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpUnvollstaendig {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpUnvollstaendig", resourceCulture);
            }
        }
        
        public static string Einstellungen_SmtpVerschluesselung {
            get {
                return ResourceManager.GetString("Einstellungen_SmtpVerschluesselung", resourceCulture);
            }
        }
        
        public static string Einstellungen_Speichern {
            get {
                return ResourceManager.GetString("Einstellungen_Speichern", resourceCulture);
            }
        }
        
        public static string Einstellungen_Sprache {
            get {
                return ResourceManager.GetString("Einstellungen_Sprache", resourceCulture);
            }
        }
        
        public static string Einstellungen_SpracheGespeichert {
            get {
                return ResourceManager.GetString("Einstellungen_SpracheGespeichert", resourceCulture);
            }
        }
        
        public static string Einstellungen_SpracheHinweis {
            get {
                return ResourceManager.GetString("Einstellungen_SpracheHinweis", resourceCulture);
            }
        }
        
        public static string Einstellungen_TabAllgemein {
            get {
                return ResourceManager.GetString("Einstellungen_TabAllgemein", resourceCulture);
            }
        }
        
        public static string Einstellungen_TabDaten {
            get {
                return ResourceManager.GetString("Einstellungen_TabDaten", resourceCulture);
            }
        }
        
        public static string Einstellungen_TeilKonfigurationen {
            get {
                return ResourceManager.GetString("Einstellungen_TeilKonfigurationen", resourceCulture);
            }
        }
        
        public static string Einstellungen_TeilKonverter {
            get {
                return ResourceManager.GetString("Einstellungen_TeilKonverter", resourceCulture);
            }
        }
        
        public static string Einstellungen_TeilPartner {
            get {
                return ResourceManager.GetString("Einstellungen_TeilPartner", resourceCulture);
            }
        }
        
        public static string Einstellungen_Testmail {
            get {
                return ResourceManager.GetString("Einstellungen_Testmail", resourceCulture);
            }
        }
        
        public static string Einstellungen_TestmailAn {
            get {
                return ResourceManager.GetString("Einstellungen_TestmailAn", resourceCulture);
            }
        }
        
        public static string Einstellungen_TestmailBetreff {
            get {
                return ResourceManager.GetString("Einstellungen_TestmailBetreff", resourceCulture);
            }
        }
        
        public static string Einstellungen_TestmailGesendet {
            get {
                return ResourceManager.GetString("Einstellungen_TestmailGesendet", resourceCulture);
            }
        }
        
        public static string Einstellungen_TestmailNichtGesendet {
            get {
                return ResourceManager.GetString("Einstellungen_TestmailNichtGesendet", resourceCulture);
            }
        }
        
        public static string Einstellungen_TestmailText {
            get {
                return ResourceManager.GetString("Einstellungen_TestmailText", resourceCulture);
            }
        }
        
        public static string Einstellungen_TestmailTooltip {
            get {
                return ResourceManager.GetString("Einstellungen_TestmailTooltip", resourceCulture);
            }
        }
        
        public static string Einstellungen_Ueber {
            get {
                return ResourceManager.GetString("Einstellungen_Ueber", resourceCulture);
            }
        }
        
        public static string Einstellungen_VersandGraph {
            get {
                return ResourceManager.GetString("Einstellungen_VersandGraph", resourceCulture);
            }
        }
        
        public static string Einstellungen_VersandSmtp {
            get {
                return ResourceManager.GetString("Einstellungen_VersandSmtp", resourceCulture);
            }
        }
        
        public static string Einstellungen_Version {
            get {
                return ResourceManager.GetString("Einstellungen_Version", resourceCulture);
            }
        }
        
        public static string Einstellungen_WegGraph {
            get {
                return ResourceManager.GetString("Einstellungen_WegGraph", resourceCulture);
            }
        }
        
        public static string Einstellungen_WieWindows {
            get {
                return ResourceManager.GetString("Einstellungen_WieWindows", resourceCulture);
            }
        }
        
        public static string Einzahl_Konverter {
            get {
                return ResourceManager.GetString("Einzahl_Konverter", resourceCulture);
            }
        }
        
        public static string Einzahl_Partner {
            get {
                return ResourceManager.GetString("Einzahl_Partner", resourceCulture);
            }
        }
        
        public static string Enum_Ausgabeart_Datei {
            get {
                return ResourceManager.GetString("Enum_Ausgabeart_Datei", resourceCulture);
            }
        }
        
        public static string Enum_Ausgabeart_ZugferdPdf {
            get {
                return ResourceManager.GetString("Enum_Ausgabeart_ZugferdPdf", resourceCulture);
            }
        }
        
        public static string Enum_Benachrichtigungsart_Aus {
            get {
                return ResourceManager.GetString("Enum_Benachrichtigungsart_Aus", resourceCulture);
            }
        }
        
        public static string Enum_Benachrichtigungsart_Fehler {
            get {
                return ResourceManager.GetString("Enum_Benachrichtigungsart_Fehler", resourceCulture);
            }
        }
        
        public static string Enum_Benachrichtigungsart_Immer {
            get {
                return ResourceManager.GetString("Enum_Benachrichtigungsart_Immer", resourceCulture);
            }
        }
        
        public static string Enum_Dateizeichensatz_Automatisch {
            get {
                return ResourceManager.GetString("Enum_Dateizeichensatz_Automatisch", resourceCulture);
            }
        }
        
        public static string Enum_Dateizeichensatz_Latin1 {
            get {
                return ResourceManager.GetString("Enum_Dateizeichensatz_Latin1", resourceCulture);
            }
        }
        
        public static string Enum_Dateizeichensatz_Utf8 {
            get {
                return ResourceManager.GetString("Enum_Dateizeichensatz_Utf8", resourceCulture);
            }
        }
        
        public static string H_NichtGespeichert {
            get {
                return ResourceManager.GetString("H_NichtGespeichert", resourceCulture);
            }
        }
        
        public static string Haupt_Einstellungen {
            get {
                return ResourceManager.GetString("Haupt_Einstellungen", resourceCulture);
            }
        }
        
        public static string Haupt_HilfeUndLizenz {
            get {
                return ResourceManager.GetString("Haupt_HilfeUndLizenz", resourceCulture);
            }
        }
        
        public static string Haupt_Konfigurationen {
            get {
                return ResourceManager.GetString("Haupt_Konfigurationen", resourceCulture);
            }
        }
        
        public static string Haupt_Konverter {
            get {
                return ResourceManager.GetString("Haupt_Konverter", resourceCulture);
            }
        }
        
        public static string Haupt_Partner {
            get {
                return ResourceManager.GetString("Haupt_Partner", resourceCulture);
            }
        }
        
        public static string Haupt_Verlauf {
            get {
                return ResourceManager.GetString("Haupt_Verlauf", resourceCulture);
            }
        }
        
        public static string Hilfe_2026WelrirelJalnomexIT {
            get {
                return ResourceManager.GetString("Hilfe_2026WelrirelJalnomexIT", resourceCulture);
            }
        }
        
        public static string Hilfe_DokumenteOeffnen {
            get {
                return ResourceManager.GetString("Hilfe_DokumenteOeffnen", resourceCulture);
            }
        }
        
        public static string Hilfe_DrittanbieterKomponenten {
            get {
                return ResourceManager.GetString("Hilfe_DrittanbieterKomponenten", resourceCulture);
            }
        }
        
        public static string Hilfe_Handbuch {
            get {
                return ResourceManager.GetString("Hilfe_Handbuch", resourceCulture);
            }
        }
        
        public static string Hilfe_KeinMailprogramm {
            get {
                return ResourceManager.GetString("Hilfe_KeinMailprogramm", resourceCulture);
            }
        }
        
        public static string Hilfe_Lizenzbedingungen {
            get {
                return ResourceManager.GetString("Hilfe_Lizenzbedingungen", resourceCulture);
            }
        }
        
        public static string Hilfe_LizenzErwerben {
            get {
                return ResourceManager.GetString("Hilfe_LizenzErwerben", resourceCulture);
            }
        }
        
        public static string Hilfe_LizenzpflichtigeSoftware {
            get {
                return ResourceManager.GetString("Hilfe_LizenzpflichtigeSoftware", resourceCulture);
            }
        }
        
        public static string Hilfe_Lizenzstand {
            get {
                return ResourceManager.GetString("Hilfe_Lizenzstand", resourceCulture);
            }
        }
        
        public static string Hilfe_NichtGeladen {
            get {
                return ResourceManager.GetString("Hilfe_NichtGeladen", resourceCulture);
            }
        }
        
        public static string Hilfe_OeffnetDenProgrammordnerMit {
            get {
                return ResourceManager.GetString("Hilfe_OeffnetDenProgrammordnerMit", resourceCulture);
            }
        }
        
        public static string Hilfe_Versionszeile {
            get {
                return ResourceManager.GetString("Hilfe_Versionszeile", resourceCulture);
            }
        }
        
        public static string Hilfe_VerwendeteKomponenten {
            get {
                return ResourceManager.GetString("Hilfe_VerwendeteKomponenten", resourceCulture);
            }
        }
        
        public static string HP_BedingungHilfe {
            get {
                return ResourceManager.GetString("HP_BedingungHilfe", resourceCulture);
            }
        }
        
        public static string HP_BedingungTitel {
            get {
                return ResourceManager.GetString("HP_BedingungTitel", resourceCulture);
            }
        }
        
        public static string HP_Erklaerung {
            get {
                return ResourceManager.GetString("HP_Erklaerung", resourceCulture);
            }
        }
        
        public static string HP_Punkt {
            get {
                return ResourceManager.GetString("HP_Punkt", resourceCulture);
            }
        }
        
        public static string HP_PunktWenn {
            get {
                return ResourceManager.GetString("HP_PunktWenn", resourceCulture);
            }
        }
        
        public static string K_AbweichungTitel {
            get {
                return ResourceManager.GetString("K_AbweichungTitel", resourceCulture);
            }
        }
        
        public static string K_AenderungenSpeichern {
            get {
                return ResourceManager.GetString("K_AenderungenSpeichern", resourceCulture);
            }
        }
        
        public static string K_AlleErsetzen {
            get {
                return ResourceManager.GetString("K_AlleErsetzen", resourceCulture);
            }
        }
        
        public static string K_AllePruefen {
            get {
                return ResourceManager.GetString("K_AllePruefen", resourceCulture);
            }
        }
        
        public static string K_AlsTestMerkenTooltip {
            get {
                return ResourceManager.GetString("K_AlsTestMerkenTooltip", resourceCulture);
            }
        }
        
        public static string K_AnzahlBefunde {
            get {
                return ResourceManager.GetString("K_AnzahlBefunde", resourceCulture);
            }
        }
        
        public static string K_Ausgabe {
            get {
                return ResourceManager.GetString("K_Ausgabe", resourceCulture);
            }
        }
        
        public static string K_AusgabeAnfang {
            get {
                return ResourceManager.GetString("K_AusgabeAnfang", resourceCulture);
            }
        }
        
        public static string K_AusgabeEnde {
            get {
                return ResourceManager.GetString("K_AusgabeEnde", resourceCulture);
            }
        }
        
        public static string K_AusgabeGekuerzt {
            get {
                return ResourceManager.GetString("K_AusgabeGekuerzt", resourceCulture);
            }
        }
        
        public static string K_Befunde {
            get {
                return ResourceManager.GetString("K_Befunde", resourceCulture);
            }
        }
        
        public static string K_BefundeAnzahl {
            get {
                return ResourceManager.GetString("K_BefundeAnzahl", resourceCulture);
            }
        }
        
        public static string K_BefundzeilenRot {
            get {
                return ResourceManager.GetString("K_BefundzeilenRot", resourceCulture);
            }
        }
        
        public static string K_BeispielLaden {
            get {
                return ResourceManager.GetString("K_BeispielLaden", resourceCulture);
            }
        }
        
        public static string K_BeispielLadenTooltip {
            get {
                return ResourceManager.GetString("K_BeispielLadenTooltip", resourceCulture);
            }
        }
        
        public static string K_BeispielTitel {
            get {
                return ResourceManager.GetString("K_BeispielTitel", resourceCulture);
            }
        }
        
        public static string K_DefinitionHatBefunde {
            get {
                return ResourceManager.GetString("K_DefinitionHatBefunde", resourceCulture);
            }
        }
        
        public static string K_DoppelklickSetztEin {
            get {
                return ResourceManager.GetString("K_DoppelklickSetztEin", resourceCulture);
            }
        }
        
        public static string K_DoppelklickZeile {
            get {
                return ResourceManager.GetString("K_DoppelklickZeile", resourceCulture);
            }
        }
        
        public static string K_EingabedateiTestlauf {
            get {
                return ResourceManager.GetString("K_EingabedateiTestlauf", resourceCulture);
            }
        }
        
        public static string K_EntwurfErgaenzen {
            get {
                return ResourceManager.GetString("K_EntwurfErgaenzen", resourceCulture);
            }
        }
        
        public static string K_EntwurfErzeugt {
            get {
                return ResourceManager.GetString("K_EntwurfErzeugt", resourceCulture);
            }
        }
        
        public static string K_Ergebnis {
            get {
                return ResourceManager.GetString("K_Ergebnis", resourceCulture);
            }
        }
        
        public static string K_ErrorKopf {
            get {
                return ResourceManager.GetString("K_ErrorKopf", resourceCulture);
            }
        }
        
        public static string K_Ersatzhinweis {
            get {
                return ResourceManager.GetString("K_Ersatzhinweis", resourceCulture);
            }
        }
        
        public static string K_Ersetzen {
            get {
                return ResourceManager.GetString("K_Ersetzen", resourceCulture);
            }
        }
        
        public static string K_Ersetzt {
            get {
                return ResourceManager.GetString("K_Ersetzt", resourceCulture);
            }
        }
        
        public static string K_ErsetztRueckgaengig {
            get {
                return ResourceManager.GetString("K_ErsetztRueckgaengig", resourceCulture);
            }
        }
        
        public static string K_ErwartungUebernehmenTooltip {
            get {
                return ResourceManager.GetString("K_ErwartungUebernehmenTooltip", resourceCulture);
            }
        }
        
        public static string K_Geloescht {
            get {
                return ResourceManager.GetString("K_Geloescht", resourceCulture);
            }
        }
        
        public static string K_Gespeichert {
            get {
                return ResourceManager.GetString("K_Gespeichert", resourceCulture);
            }
        }
        
        public static string K_GespeichertMitBefunden {
            get {
                return ResourceManager.GetString("K_GespeichertMitBefunden", resourceCulture);
            }
        }
        
        public static string K_InDerDatei {
            get {
                return ResourceManager.GetString("K_InDerDatei", resourceCulture);
            }
        }
        
        public static string K_InDerTestdatei {
            get {
                return ResourceManager.GetString("K_InDerTestdatei", resourceCulture);
            }
        }
        
        public static string K_KeineBefunde {
            get {
                return ResourceManager.GetString("K_KeineBefunde", resourceCulture);
            }
        }
        
        public static string K_KeinKonverter {
            get {
                return ResourceManager.GetString("K_KeinKonverter", resourceCulture);
            }
        }
        
        public static string K_KeinTreffer {
            get {
                return ResourceManager.GetString("K_KeinTreffer", resourceCulture);
            }
        }
        
        public static string K_KommtNichtVor {
            get {
                return ResourceManager.GetString("K_KommtNichtVor", resourceCulture);
            }
        }
        
        public static string K_Konverter {
            get {
                return ResourceManager.GetString("K_Konverter", resourceCulture);
            }
        }
        
        public static string K_KonverterName {
            get {
                return ResourceManager.GetString("K_KonverterName", resourceCulture);
            }
        }
        
        public static string K_LiestHier {
            get {
                return ResourceManager.GetString("K_LiestHier", resourceCulture);
            }
        }
        
        public static string K_LoeschenFrage {
            get {
                return ResourceManager.GetString("K_LoeschenFrage", resourceCulture);
            }
        }
        
        public static string K_MitNachsatz {
            get {
                return ResourceManager.GetString("K_MitNachsatz", resourceCulture);
            }
        }
        
        public static string K_MitNachsatzTooltip {
            get {
                return ResourceManager.GetString("K_MitNachsatzTooltip", resourceCulture);
            }
        }
        
        public static string K_MusterEingefuegt {
            get {
                return ResourceManager.GetString("K_MusterEingefuegt", resourceCulture);
            }
        }
        
        public static string K_MusterEingefuegtText {
            get {
                return ResourceManager.GetString("K_MusterEingefuegtText", resourceCulture);
            }
        }
        
        public static string K_MusterEinsetzen {
            get {
                return ResourceManager.GetString("K_MusterEinsetzen", resourceCulture);
            }
        }
        
        public static string K_MusterEinsetzenTooltip {
            get {
                return ResourceManager.GetString("K_MusterEinsetzenTooltip", resourceCulture);
            }
        }
        
        public static string K_Neu {
            get {
                return ResourceManager.GetString("K_Neu", resourceCulture);
            }
        }
        
        public static string K_NeuerKonverter {
            get {
                return ResourceManager.GetString("K_NeuerKonverter", resourceCulture);
            }
        }
        
        public static string K_NichtGeloescht {
            get {
                return ResourceManager.GetString("K_NichtGeloescht", resourceCulture);
            }
        }
        
        public static string K_NichtGespeichert {
            get {
                return ResourceManager.GetString("K_NichtGespeichert", resourceCulture);
            }
        }
        
        public static string K_NichtLesbar {
            get {
                return ResourceManager.GetString("K_NichtLesbar", resourceCulture);
            }
        }
        
        public static string K_NichtsGefunden {
            get {
                return ResourceManager.GetString("K_NichtsGefunden", resourceCulture);
            }
        }
        
        public static string K_NichtsGeschrieben {
            get {
                return ResourceManager.GetString("K_NichtsGeschrieben", resourceCulture);
            }
        }
        
        public static string K_NichtWeiterOben {
            get {
                return ResourceManager.GetString("K_NichtWeiterOben", resourceCulture);
            }
        }
        
        public static string K_NichtWeiterUnten {
            get {
                return ResourceManager.GetString("K_NichtWeiterUnten", resourceCulture);
            }
        }
        
        public static string K_OhneNamen {
            get {
                return ResourceManager.GetString("K_OhneNamen", resourceCulture);
            }
        }
        
        public static string K_Partner {
            get {
                return ResourceManager.GetString("K_Partner", resourceCulture);
            }
        }
        
        public static string K_Position {
            get {
                return ResourceManager.GetString("K_Position", resourceCulture);
            }
        }
        
        public static string K_SchreibmarkeCsv {
            get {
                return ResourceManager.GetString("K_SchreibmarkeCsv", resourceCulture);
            }
        }
        
        public static string K_SchreibmarkeEdifact {
            get {
                return ResourceManager.GetString("K_SchreibmarkeEdifact", resourceCulture);
            }
        }
        
        public static string K_Segmentkennung {
            get {
                return ResourceManager.GetString("K_Segmentkennung", resourceCulture);
            }
        }
        
        public static string K_Speichern {
            get {
                return ResourceManager.GetString("K_Speichern", resourceCulture);
            }
        }
        
        public static string K_SuchmusterUngueltig {
            get {
                return ResourceManager.GetString("K_SuchmusterUngueltig", resourceCulture);
            }
        }
        
        public static string K_Test {
            get {
                return ResourceManager.GetString("K_Test", resourceCulture);
            }
        }
        
        public static string K_TestlaufAnwenderfehler {
            get {
                return ResourceManager.GetString("K_TestlaufAnwenderfehler", resourceCulture);
            }
        }
        
        public static string K_TestlaufErfolgreich {
            get {
                return ResourceManager.GetString("K_TestlaufErfolgreich", resourceCulture);
            }
        }
        
        public static string K_TestlaufNichtMoeglich {
            get {
                return ResourceManager.GetString("K_TestlaufNichtMoeglich", resourceCulture);
            }
        }
        
        public static string K_TestlaufTitel {
            get {
                return ResourceManager.GetString("K_TestlaufTitel", resourceCulture);
            }
        }
        
        public static string K_TestlaufWandlungsfehler {
            get {
                return ResourceManager.GetString("K_TestlaufWandlungsfehler", resourceCulture);
            }
        }
        
        public static string K_TestlaufWarnungen {
            get {
                return ResourceManager.GetString("K_TestlaufWarnungen", resourceCulture);
            }
        }
        
        public static string K_TestLoeschen {
            get {
                return ResourceManager.GetString("K_TestLoeschen", resourceCulture);
            }
        }
        
        public static string K_TestLoeschenTooltip {
            get {
                return ResourceManager.GetString("K_TestLoeschenTooltip", resourceCulture);
            }
        }
        
        public static string K_TestsPruefen {
            get {
                return ResourceManager.GetString("K_TestsPruefen", resourceCulture);
            }
        }
        
        public static string K_TestsPruefenTooltip {
            get {
                return ResourceManager.GetString("K_TestsPruefenTooltip", resourceCulture);
            }
        }
        
        public static string K_TestsTitel {
            get {
                return ResourceManager.GetString("K_TestsTitel", resourceCulture);
            }
        }
        
        public static string K_VerzeichnisAusgabe {
            get {
                return ResourceManager.GetString("K_VerzeichnisAusgabe", resourceCulture);
            }
        }
        
        public static string K_VerzeichnisAutomatisch {
            get {
                return ResourceManager.GetString("K_VerzeichnisAutomatisch", resourceCulture);
            }
        }
        
        public static string K_VerzeichnisFuss {
            get {
                return ResourceManager.GetString("K_VerzeichnisFuss", resourceCulture);
            }
        }
        
        public static string K_VerzeichnisNichtGeladen {
            get {
                return ResourceManager.GetString("K_VerzeichnisNichtGeladen", resourceCulture);
            }
        }
        
        public static string K_VollstaendigVerstanden {
            get {
                return ResourceManager.GetString("K_VollstaendigVerstanden", resourceCulture);
            }
        }
        
        public static string K_VorschlagEingesetzt {
            get {
                return ResourceManager.GetString("K_VorschlagEingesetzt", resourceCulture);
            }
        }
        
        public static string K_VorschlagEingesetztText {
            get {
                return ResourceManager.GetString("K_VorschlagEingesetztText", resourceCulture);
            }
        }
        
        public static string K_Wandlungsfehler {
            get {
                return ResourceManager.GetString("K_Wandlungsfehler", resourceCulture);
            }
        }
        
        public static string K_WeitereZieldatei {
            get {
                return ResourceManager.GetString("K_WeitereZieldatei", resourceCulture);
            }
        }
        
        public static string K_ZeichenErzeugt {
            get {
                return ResourceManager.GetString("K_ZeichenErzeugt", resourceCulture);
            }
        }
        
        public static string K_ZuerstEingabedatei {
            get {
                return ResourceManager.GetString("K_ZuerstEingabedatei", resourceCulture);
            }
        }
        
        public static string K_ZugferdVorschauKeinTestlauf {
            get {
                return ResourceManager.GetString("K_ZugferdVorschauKeinTestlauf", resourceCulture);
            }
        }
        
        public static string K_ZugferdVorschauMuster {
            get {
                return ResourceManager.GetString("K_ZugferdVorschauMuster", resourceCulture);
            }
        }
        
        public static string K_ZugferdVorschauNichtMoeglich {
            get {
                return ResourceManager.GetString("K_ZugferdVorschauNichtMoeglich", resourceCulture);
            }
        }
        
        public static string Konfig_AllePartner {
            get {
                return ResourceManager.GetString("Konfig_AllePartner", resourceCulture);
            }
        }
        
        public static string Konfig_Allgemein {
            get {
                return ResourceManager.GetString("Konfig_Allgemein", resourceCulture);
            }
        }
        
        public static string Konfig_ArchivUndLog {
            get {
                return ResourceManager.GetString("Konfig_ArchivUndLog", resourceCulture);
            }
        }
        
        public static string Konfig_AufrufKopieren {
            get {
                return ResourceManager.GetString("Konfig_AufrufKopieren", resourceCulture);
            }
        }
        
        public static string Konfig_AufrufKopiert {
            get {
                return ResourceManager.GetString("Konfig_AufrufKopiert", resourceCulture);
            }
        }
        
        public static string Konfig_Ausgabeart {
            get {
                return ResourceManager.GetString("Konfig_Ausgabeart", resourceCulture);
            }
        }
        
        public static string Konfig_BittePartner {
            get {
                return ResourceManager.GetString("Konfig_BittePartner", resourceCulture);
            }
        }
        
        public static string Konfig_Dateien {
            get {
                return ResourceManager.GetString("Konfig_Dateien", resourceCulture);
            }
        }
        
        public static string Konfig_EMail {
            get {
                return ResourceManager.GetString("Konfig_EMail", resourceCulture);
            }
        }
        
        public static string Konfig_ErstPartner {
            get {
                return ResourceManager.GetString("Konfig_ErstPartner", resourceCulture);
            }
        }
        
        public static string Konfig_KeineTreffer {
            get {
                return ResourceManager.GetString("Konfig_KeineTreffer", resourceCulture);
            }
        }
        
        public static string Konfig_LetzterLauf {
            get {
                return ResourceManager.GetString("Konfig_LetzterLauf", resourceCulture);
            }
        }
        
        public static string Konfig_NichtsGewaehlt {
            get {
                return ResourceManager.GetString("Konfig_NichtsGewaehlt", resourceCulture);
            }
        }
        
        public static string Konfig_NochKeinLauf {
            get {
                return ResourceManager.GetString("Konfig_NochKeinLauf", resourceCulture);
            }
        }
        
        public static string Konfig_ZugferdHinweis {
            get {
                return ResourceManager.GetString("Konfig_ZugferdHinweis", resourceCulture);
            }
        }
        
        public static string Konfig_ZugferdNichtLizenziert {
            get {
                return ResourceManager.GetString("Konfig_ZugferdNichtLizenziert", resourceCulture);
            }
        }
        
        public static string Konverter_Ablauf {
            get {
                return ResourceManager.GetString("Konverter_Ablauf", resourceCulture);
            }
        }
        
        public static string Konverter_AbsenderGLN {
            get {
                return ResourceManager.GetString("Konverter_AbsenderGLN", resourceCulture);
            }
        }
        
        public static string Konverter_AktuellenTrefferErsetzenUnd {
            get {
                return ResourceManager.GetString("Konverter_AktuellenTrefferErsetzenUnd", resourceCulture);
            }
        }
        
        public static string Konverter_Alle {
            get {
                return ResourceManager.GetString("Konverter_Alle", resourceCulture);
            }
        }
        
        public static string Konverter_AlleHaltepunkteEntfernenIn {
            get {
                return ResourceManager.GetString("Konverter_AlleHaltepunkteEntfernenIn", resourceCulture);
            }
        }
        
        public static string Konverter_AlleTestsDiesesKonverters {
            get {
                return ResourceManager.GetString("Konverter_AlleTestsDiesesKonverters", resourceCulture);
            }
        }
        
        public static string Konverter_AlleTrefferErsetzenEin {
            get {
                return ResourceManager.GetString("Konverter_AlleTrefferErsetzenEin", resourceCulture);
            }
        }
        
        public static string Konverter_AlsTestMerken {
            get {
                return ResourceManager.GetString("Konverter_AlsTestMerken", resourceCulture);
            }
        }
        
        public static string Konverter_AuchPruefenWasDahinter {
            get {
                return ResourceManager.GetString("Konverter_AuchPruefenWasDahinter", resourceCulture);
            }
        }
        
        public static string Konverter_AusgabeBisHier {
            get {
                return ResourceManager.GetString("Konverter_AusgabeBisHier", resourceCulture);
            }
        }
        
        public static string Konverter_AusSatzbeschreibung {
            get {
                return ResourceManager.GetString("Konverter_AusSatzbeschreibung", resourceCulture);
            }
        }
        
        public static string Konverter_Befunde {
            get {
                return ResourceManager.GetString("Konverter_Befunde", resourceCulture);
            }
        }
        
        public static string Konverter_BeiAenderungAnhaltenF5 {
            get {
                return ResourceManager.GetString("Konverter_BeiAenderungAnhaltenF5", resourceCulture);
            }
        }
        
        public static string Konverter_Beispieldatei {
            get {
                return ResourceManager.GetString("Konverter_Beispieldatei", resourceCulture);
            }
        }
        
        public static string Konverter_BeobachtenImmerOben {
            get {
                return ResourceManager.GetString("Konverter_BeobachtenImmerOben", resourceCulture);
            }
        }
        
        public static string Konverter_DasJetzigeErgebnisDes {
            get {
                return ResourceManager.GetString("Konverter_DasJetzigeErgebnisDes", resourceCulture);
            }
        }
        
        public static string Konverter_DenGewaehltenTestLoeschen {
            get {
                return ResourceManager.GetString("Konverter_DenGewaehltenTestLoeschen", resourceCulture);
            }
        }
        
        public static string Konverter_DenTestlaufSchrittFuer {
            get {
                return ResourceManager.GetString("Konverter_DenTestlaufSchrittFuer", resourceCulture);
            }
        }
        
        public static string Konverter_DieEingabedateiAusDem {
            get {
                return ResourceManager.GetString("Konverter_DieEingabedateiAusDem", resourceCulture);
            }
        }
        
        public static string Konverter_DieEingabedateiAusDem2 {
            get {
                return ResourceManager.GetString("Konverter_DieEingabedateiAusDem2", resourceCulture);
            }
        }
        
        public static string Konverter_DieRegressionstestsAllerKonverter {
            get {
                return ResourceManager.GetString("Konverter_DieRegressionstestsAllerKonverter", resourceCulture);
            }
        }
        
        public static string Konverter_DieSchreibmarkeAufDen {
            get {
                return ResourceManager.GetString("Konverter_DieSchreibmarkeAufDen", resourceCulture);
            }
        }
        
        public static string Konverter_DoppelklickSpringtZurZeile {
            get {
                return ResourceManager.GetString("Konverter_DoppelklickSpringtZurZeile", resourceCulture);
            }
        }
        
        public static string Konverter_Einfuegen {
            get {
                return ResourceManager.GetString("Konverter_Einfuegen", resourceCulture);
            }
        }
        
        public static string Konverter_EingabedateiFuerDenTestlauf {
            get {
                return ResourceManager.GetString("Konverter_EingabedateiFuerDenTestlauf", resourceCulture);
            }
        }
        
        public static string Konverter_EingabedateiWaehlen {
            get {
                return ResourceManager.GetString("Konverter_EingabedateiWaehlen", resourceCulture);
            }
        }
        
        public static string Konverter_EinSchrittWeiterF10 {
            get {
                return ResourceManager.GetString("Konverter_EinSchrittWeiterF10", resourceCulture);
            }
        }
        
        public static string Konverter_EinSchrittZurueckUmschalt {
            get {
                return ResourceManager.GetString("Konverter_EinSchrittZurueckUmschalt", resourceCulture);
            }
        }
        
        public static string Konverter_EinTestHaeltEine {
            get {
                return ResourceManager.GetString("Konverter_EinTestHaeltEine", resourceCulture);
            }
        }
        
        public static string Konverter_Ersetzen {
            get {
                return ResourceManager.GetString("Konverter_Ersetzen", resourceCulture);
            }
        }
        
        public static string Konverter_ErsetzenDurchBeiRegulaerem {
            get {
                return ResourceManager.GetString("Konverter_ErsetzenDurchBeiRegulaerem", resourceCulture);
            }
        }
        
        public static string Konverter_ErwartungUebernehmen {
            get {
                return ResourceManager.GetString("Konverter_ErwartungUebernehmen", resourceCulture);
            }
        }
        
        public static string Konverter_ErzeugtEinenEntwurfAus {
            get {
                return ResourceManager.GetString("Konverter_ErzeugtEinenEntwurfAus", resourceCulture);
            }
        }
        
        public static string Konverter_Feld {
            get {
                return ResourceManager.GetString("Konverter_Feld", resourceCulture);
            }
        }
        
        public static string Konverter_FeldSuchen {
            get {
                return ResourceManager.GetString("Konverter_FeldSuchen", resourceCulture);
            }
        }
        
        public static string Konverter_GanzesWort {
            get {
                return ResourceManager.GetString("Konverter_GanzesWort", resourceCulture);
            }
        }
        
        public static string Konverter_GrossKlein {
            get {
                return ResourceManager.GetString("Konverter_GrossKlein", resourceCulture);
            }
        }
        
        public static string Konverter_HaengtDieKurzenCodes {
            get {
                return ResourceManager.GetString("Konverter_HaengtDieKurzenCodes", resourceCulture);
            }
        }
        
        public static string Konverter_Halt {
            get {
                return ResourceManager.GetString("Konverter_Halt", resourceCulture);
            }
        }
        
        public static string Konverter_Halt2 {
            get {
                return ResourceManager.GetString("Konverter_Halt2", resourceCulture);
            }
        }
        
        public static string Konverter_KeineFelderMehrBeobachten {
            get {
                return ResourceManager.GetString("Konverter_KeineFelderMehrBeobachten", resourceCulture);
            }
        }
        
        public static string Konverter_Loeschen {
            get {
                return ResourceManager.GetString("Konverter_Loeschen", resourceCulture);
            }
        }
        
        public static string Konverter_NaechsterTrefferF3 {
            get {
                return ResourceManager.GetString("Konverter_NaechsterTrefferF3", resourceCulture);
            }
        }
        
        public static string Konverter_NameDesKonverters {
            get {
                return ResourceManager.GetString("Konverter_NameDesKonverters", resourceCulture);
            }
        }
        
        public static string Konverter_NeuerKonverter {
            get {
                return ResourceManager.GetString("Konverter_NeuerKonverter", resourceCulture);
            }
        }
        
        public static string Konverter_NochKeinAblaufAblauf {
            get {
                return ResourceManager.GetString("Konverter_NochKeinAblaufAblauf", resourceCulture);
            }
        }
        
        public static string Konverter_NurDieFelderZeigen {
            get {
                return ResourceManager.GetString("Konverter_NurDieFelderZeigen", resourceCulture);
            }
        }
        
        public static string Konverter_NurGeaenderte {
            get {
                return ResourceManager.GetString("Konverter_NurGeaenderte", resourceCulture);
            }
        }
        
        public static string Konverter_PartnerFuerPARTNERGLN {
            get {
                return ResourceManager.GetString("Konverter_PartnerFuerPARTNERGLN", resourceCulture);
            }
        }
        
        public static string Konverter_Pruefen {
            get {
                return ResourceManager.GetString("Konverter_Pruefen", resourceCulture);
            }
        }
        
        public static string Konverter_Quellsatz {
            get {
                return ResourceManager.GetString("Konverter_Quellsatz", resourceCulture);
            }
        }
        
        public static string Konverter_RegulaererAusdruck {
            get {
                return ResourceManager.GetString("Konverter_RegulaererAusdruck", resourceCulture);
            }
        }
        
        public static string Konverter_Satz {
            get {
                return ResourceManager.GetString("Konverter_Satz", resourceCulture);
            }
        }
        
        public static string Konverter_Satz2 {
            get {
                return ResourceManager.GetString("Konverter_Satz2", resourceCulture);
            }
        }
        
        public static string Konverter_SchliessenEsc {
            get {
                return ResourceManager.GetString("Konverter_SchliessenEsc", resourceCulture);
            }
        }
        
        public static string Konverter_SegmenteUmbrechen {
            get {
                return ResourceManager.GetString("Konverter_SegmenteUmbrechen", resourceCulture);
            }
        }
        
        public static string Konverter_SetztDasMusterAn {
            get {
                return ResourceManager.GetString("Konverter_SetztDasMusterAn", resourceCulture);
            }
        }
        
        public static string Konverter_Stichtag {
            get {
                return ResourceManager.GetString("Konverter_Stichtag", resourceCulture);
            }
        }
        
        public static string Konverter_StrgFSuchtStrg {
            get {
                return ResourceManager.GetString("Konverter_StrgFSuchtStrg", resourceCulture);
            }
        }
        
        public static string Konverter_Testlauf {
            get {
                return ResourceManager.GetString("Konverter_Testlauf", resourceCulture);
            }
        }
        
        public static string Konverter_Tests {
            get {
                return ResourceManager.GetString("Konverter_Tests", resourceCulture);
            }
        }
        
        public static string Konverter_UNEDIFACTVerzeichnisFuer {
            get {
                return ResourceManager.GetString("Konverter_UNEDIFACTVerzeichnisFuer", resourceCulture);
            }
        }
        
        public static string Konverter_VorherigerTrefferUmschaltF3 {
            get {
                return ResourceManager.GetString("Konverter_VorherigerTrefferUmschaltF3", resourceCulture);
            }
        }
        
        public static string Konverter_WeiterBisZumNaechsten {
            get {
                return ResourceManager.GetString("Konverter_WeiterBisZumNaechsten", resourceCulture);
            }
        }
        
        public static string Konverter_Wert {
            get {
                return ResourceManager.GetString("Konverter_Wert", resourceCulture);
            }
        }
        
        public static string Konverter_WertFuerABSENDERGLN {
            get {
                return ResourceManager.GetString("Konverter_WertFuerABSENDERGLN", resourceCulture);
            }
        }
        
        public static string Konverter_ZugferdVorschau {
            get {
                return ResourceManager.GetString("Konverter_ZugferdVorschau", resourceCulture);
            }
        }
        
        public static string Konverter_ZugferdVorschauTipp {
            get {
                return ResourceManager.GetString("Konverter_ZugferdVorschauTipp", resourceCulture);
            }
        }
        
        public static string Konverter_ZumAnfangDerAusgabe {
            get {
                return ResourceManager.GetString("Konverter_ZumAnfangDerAusgabe", resourceCulture);
            }
        }
        
        public static string Konverter_ZumBeginnDesNaechsten {
            get {
                return ResourceManager.GetString("Konverter_ZumBeginnDesNaechsten", resourceCulture);
            }
        }
        
        public static string Konverter_ZumBeginnDesVorigen {
            get {
                return ResourceManager.GetString("Konverter_ZumBeginnDesVorigen", resourceCulture);
            }
        }
        
        public static string Konverter_ZumEndeDerAusgabe {
            get {
                return ResourceManager.GetString("Konverter_ZumEndeDerAusgabe", resourceCulture);
            }
        }
        
        public static string Konverter_ZumErstenSchrittPos1 {
            get {
                return ResourceManager.GetString("Konverter_ZumErstenSchrittPos1", resourceCulture);
            }
        }
        
        public static string Konverter_ZumLetztenSchrittEnde {
            get {
                return ResourceManager.GetString("Konverter_ZumLetztenSchrittEnde", resourceCulture);
            }
        }
        
        public static string Konverter_ZurueckBisZumVorigen {
            get {
                return ResourceManager.GetString("Konverter_ZurueckBisZumVorigen", resourceCulture);
            }
        }
        
        public static string Lizenz_Beenden {
            get {
                return ResourceManager.GetString("Lizenz_Beenden", resourceCulture);
            }
        }
        
        public static string Lizenz_DerIxraRixEDIKonverter {
            get {
                return ResourceManager.GetString("Lizenz_DerIxraRixEDIKonverter", resourceCulture);
            }
        }
        
        public static string Lizenz_DialogTitel {
            get {
                return ResourceManager.GetString("Lizenz_DialogTitel", resourceCulture);
            }
        }
        
        public static string Lizenz_Erwartet {
            get {
                return ResourceManager.GetString("Lizenz_Erwartet", resourceCulture);
            }
        }
        
        public static string Lizenz_Filter {
            get {
                return ResourceManager.GetString("Lizenz_Filter", resourceCulture);
            }
        }
        
        public static string Lizenz_FuerDieLizenzanfrageWird {
            get {
                return ResourceManager.GetString("Lizenz_FuerDieLizenzanfrageWird", resourceCulture);
            }
        }
        
        public static string Lizenz_Kopieren {
            get {
                return ResourceManager.GetString("Lizenz_Kopieren", resourceCulture);
            }
        }
        
        public static string Lizenz_IxraRixEDIKonverterLizenz {
            get {
                return ResourceManager.GetString("Lizenz_IxraRixEDIKonverterLizenz", resourceCulture);
            }
        }
        
        public static string Lizenz_LizenzdateiEinspielen {
            get {
                return ResourceManager.GetString("Lizenz_LizenzdateiEinspielen", resourceCulture);
            }
        }
        
        public static string Lizenz_LizenzErforderlich {
            get {
                return ResourceManager.GetString("Lizenz_LizenzErforderlich", resourceCulture);
            }
        }
        
        public static string N_ArchivierteEingabedatei {
            get {
                return ResourceManager.GetString("N_ArchivierteEingabedatei", resourceCulture);
            }
        }
        
        public static string N_BisFehler {
            get {
                return ResourceManager.GetString("N_BisFehler", resourceCulture);
            }
        }
        
        public static string N_BisFehlerText {
            get {
                return ResourceManager.GetString("N_BisFehlerText", resourceCulture);
            }
        }
        
        public static string N_DateiFehlt {
            get {
                return ResourceManager.GetString("N_DateiFehlt", resourceCulture);
            }
        }
        
        public static string N_Eingabedatei {
            get {
                return ResourceManager.GetString("N_Eingabedatei", resourceCulture);
            }
        }
        
        public static string N_KonverterFehlt {
            get {
                return ResourceManager.GetString("N_KonverterFehlt", resourceCulture);
            }
        }
        
        public static string N_LaeuftDurch {
            get {
                return ResourceManager.GetString("N_LaeuftDurch", resourceCulture);
            }
        }
        
        public static string N_LaeuftDurchText {
            get {
                return ResourceManager.GetString("N_LaeuftDurchText", resourceCulture);
            }
        }
        
        public static string N_Nachgestellt {
            get {
                return ResourceManager.GetString("N_Nachgestellt", resourceCulture);
            }
        }
        
        public static string N_NachgestelltText {
            get {
                return ResourceManager.GetString("N_NachgestelltText", resourceCulture);
            }
        }
        
        public static string N_NichtNachstellbar {
            get {
                return ResourceManager.GetString("N_NichtNachstellbar", resourceCulture);
            }
        }
        
        public static string N_OhneKonfiguration {
            get {
                return ResourceManager.GetString("N_OhneKonfiguration", resourceCulture);
            }
        }
        
        public static string Partner_13Ziffern {
            get {
                return ResourceManager.GetString("Partner_13Ziffern", resourceCulture);
            }
        }
        
        public static string Partner_AbsenderGLNABSENDERGLN {
            get {
                return ResourceManager.GetString("Partner_AbsenderGLNABSENDERGLN", resourceCulture);
            }
        }
        
        public static string Partner_Archiv {
            get {
                return ResourceManager.GetString("Partner_Archiv", resourceCulture);
            }
        }
        
        public static string Partner_ArchivdateienAuchAusserhalbDes {
            get {
                return ResourceManager.GetString("Partner_ArchivdateienAuchAusserhalbDes", resourceCulture);
            }
        }
        
        public static string Partner_ArchivierteEingabedateienAnsehenWiederhe {
            get {
                return ResourceManager.GetString("Partner_ArchivierteEingabedateienAnsehenWiederhe", resourceCulture);
            }
        }
        
        public static string Partner_Archivordner {
            get {
                return ResourceManager.GetString("Partner_Archivordner", resourceCulture);
            }
        }
        
        public static string Partner_ArchivordnerTitel {
            get {
                return ResourceManager.GetString("Partner_ArchivordnerTitel", resourceCulture);
            }
        }
        
        public static string Partner_ArchivTageZahl {
            get {
                return ResourceManager.GetString("Partner_ArchivTageZahl", resourceCulture);
            }
        }
        
        public static string Partner_AufrufVonAussenAufgabenplanung {
            get {
                return ResourceManager.GetString("Partner_AufrufVonAussenAufgabenplanung", resourceCulture);
            }
        }
        
        public static string Partner_Ausgabedatei {
            get {
                return ResourceManager.GetString("Partner_Ausgabedatei", resourceCulture);
            }
        }
        
        public static string Partner_AusgabedateiTitel {
            get {
                return ResourceManager.GetString("Partner_AusgabedateiTitel", resourceCulture);
            }
        }
        
        public static string Partner_AutomatischErkenntUTF8 {
            get {
                return ResourceManager.GetString("Partner_AutomatischErkenntUTF8", resourceCulture);
            }
        }
        
        public static string Partner_AutomatischHinweis {
            get {
                return ResourceManager.GetString("Partner_AutomatischHinweis", resourceCulture);
            }
        }
        
        public static string Partner_Benachrichtigung {
            get {
                return ResourceManager.GetString("Partner_Benachrichtigung", resourceCulture);
            }
        }
        
        public static string Partner_BenachrichtigungFehler {
            get {
                return ResourceManager.GetString("Partner_BenachrichtigungFehler", resourceCulture);
            }
        }
        
        public static string Partner_BenachrichtigungImmer {
            get {
                return ResourceManager.GetString("Partner_BenachrichtigungImmer", resourceCulture);
            }
        }
        
        public static string Partner_BenachrichtigungWann {
            get {
                return ResourceManager.GetString("Partner_BenachrichtigungWann", resourceCulture);
            }
        }
        
        public static string Partner_BitteKonverter {
            get {
                return ResourceManager.GetString("Partner_BitteKonverter", resourceCulture);
            }
        }
        
        public static string Partner_Datei {
            get {
                return ResourceManager.GetString("Partner_Datei", resourceCulture);
            }
        }
        
        public static string Partner_DateiFehlt {
            get {
                return ResourceManager.GetString("Partner_DateiFehlt", resourceCulture);
            }
        }
        
        public static string Partner_DateiWaehlen {
            get {
                return ResourceManager.GetString("Partner_DateiWaehlen", resourceCulture);
            }
        }
        
        public static string Partner_EinFesterPfadOder {
            get {
                return ResourceManager.GetString("Partner_EinFesterPfadOder", resourceCulture);
            }
        }
        
        public static string Partner_Eingabedatei {
            get {
                return ResourceManager.GetString("Partner_Eingabedatei", resourceCulture);
            }
        }
        
        public static string Partner_EingabedateiNachErfolgreicherVerarbeitun {
            get {
                return ResourceManager.GetString("Partner_EingabedateiNachErfolgreicherVerarbeitun", resourceCulture);
            }
        }
        
        public static string Partner_EingabedateiTitel {
            get {
                return ResourceManager.GetString("Partner_EingabedateiTitel", resourceCulture);
            }
        }
        
        public static string Partner_Empfaenger {
            get {
                return ResourceManager.GetString("Partner_Empfaenger", resourceCulture);
            }
        }
        
        public static string Partner_EmpfaengerBeispiel {
            get {
                return ResourceManager.GetString("Partner_EmpfaengerBeispiel", resourceCulture);
            }
        }
        
        public static string Partner_ErstSpeichern {
            get {
                return ResourceManager.GetString("Partner_ErstSpeichern", resourceCulture);
            }
        }
        
        public static string Partner_Firmenname {
            get {
                return ResourceManager.GetString("Partner_Firmenname", resourceCulture);
            }
        }
        
        public static string Partner_FreigabeFrage {
            get {
                return ResourceManager.GetString("Partner_FreigabeFrage", resourceCulture);
            }
        }
        
        public static string Partner_FreigabeStand {
            get {
                return ResourceManager.GetString("Partner_FreigabeStand", resourceCulture);
            }
        }
        
        public static string Partner_Geloescht {
            get {
                return ResourceManager.GetString("Partner_Geloescht", resourceCulture);
            }
        }
        
        public static string Partner_Gespeichert {
            get {
                return ResourceManager.GetString("Partner_Gespeichert", resourceCulture);
            }
        }
        
        public static string Partner_GLN {
            get {
                return ResourceManager.GetString("Partner_GLN", resourceCulture);
            }
        }
        
        public static string Partner_GlnGueltig {
            get {
                return ResourceManager.GetString("Partner_GlnGueltig", resourceCulture);
            }
        }
        
        public static string Partner_GlnPruefziffer {
            get {
                return ResourceManager.GetString("Partner_GlnPruefziffer", resourceCulture);
            }
        }
        
        public static string Partner_GlnUngueltig {
            get {
                return ResourceManager.GetString("Partner_GlnUngueltig", resourceCulture);
            }
        }
        
        public static string Partner_KeinPartner {
            get {
                return ResourceManager.GetString("Partner_KeinPartner", resourceCulture);
            }
        }
        
        public static string Partner_KeinPfad {
            get {
                return ResourceManager.GetString("Partner_KeinPfad", resourceCulture);
            }
        }
        
        public static string Partner_Konfigurationen {
            get {
                return ResourceManager.GetString("Partner_Konfigurationen", resourceCulture);
            }
        }
        
        public static string Partner_KonfigurationGeloescht {
            get {
                return ResourceManager.GetString("Partner_KonfigurationGeloescht", resourceCulture);
            }
        }
        
        public static string Partner_KonfigurationGespeichert {
            get {
                return ResourceManager.GetString("Partner_KonfigurationGespeichert", resourceCulture);
            }
        }
        
        public static string Partner_KonfigurationLoeschenFrage {
            get {
                return ResourceManager.GetString("Partner_KonfigurationLoeschenFrage", resourceCulture);
            }
        }
        
        public static string Partner_KonfigurationNr {
            get {
                return ResourceManager.GetString("Partner_KonfigurationNr", resourceCulture);
            }
        }
        
        public static string Partner_Laeuft {
            get {
                return ResourceManager.GetString("Partner_Laeuft", resourceCulture);
            }
        }
        
        public static string Partner_Latin1SchreibtJedes {
            get {
                return ResourceManager.GetString("Partner_Latin1SchreibtJedes", resourceCulture);
            }
        }
        
        public static string Partner_LeerArchivNebenDer {
            get {
                return ResourceManager.GetString("Partner_LeerArchivNebenDer", resourceCulture);
            }
        }
        
        public static string Partner_LeerTempImBasisverzeichnis {
            get {
                return ResourceManager.GetString("Partner_LeerTempImBasisverzeichnis", resourceCulture);
            }
        }
        
        public static string Partner_LeerWennNichtGebraucht {
            get {
                return ResourceManager.GetString("Partner_LeerWennNichtGebraucht", resourceCulture);
            }
        }
        
        public static string Partner_LoeschenFrage {
            get {
                return ResourceManager.GetString("Partner_LoeschenFrage", resourceCulture);
            }
        }
        
        public static string Partner_Log {
            get {
                return ResourceManager.GetString("Partner_Log", resourceCulture);
            }
        }
        
        public static string Partner_Logordner {
            get {
                return ResourceManager.GetString("Partner_Logordner", resourceCulture);
            }
        }
        
        public static string Partner_LogordnerTitel {
            get {
                return ResourceManager.GetString("Partner_LogordnerTitel", resourceCulture);
            }
        }
        
        public static string Partner_Logs {
            get {
                return ResourceManager.GetString("Partner_Logs", resourceCulture);
            }
        }
        
        public static string Partner_LogsAusserhalb {
            get {
                return ResourceManager.GetString("Partner_LogsAusserhalb", resourceCulture);
            }
        }
        
        public static string Partner_LogTageZahl {
            get {
                return ResourceManager.GetString("Partner_LogTageZahl", resourceCulture);
            }
        }
        
        public static string Partner_MusterKeine {
            get {
                return ResourceManager.GetString("Partner_MusterKeine", resourceCulture);
            }
        }
        
        public static string Partner_MusterNaechste {
            get {
                return ResourceManager.GetString("Partner_MusterNaechste", resourceCulture);
            }
        }
        
        public static string Partner_MusterNaechsteVon {
            get {
                return ResourceManager.GetString("Partner_MusterNaechsteVon", resourceCulture);
            }
        }
        
        public static string Partner_NaechsteDatei {
            get {
                return ResourceManager.GetString("Partner_NaechsteDatei", resourceCulture);
            }
        }
        
        public static string Partner_NeueKonfiguration {
            get {
                return ResourceManager.GetString("Partner_NeueKonfiguration", resourceCulture);
            }
        }
        
        public static string Partner_NeuerPartner {
            get {
                return ResourceManager.GetString("Partner_NeuerPartner", resourceCulture);
            }
        }
        
        public static string Partner_NichtMoeglich {
            get {
                return ResourceManager.GetString("Partner_NichtMoeglich", resourceCulture);
            }
        }
        
        public static string Partner_NochKeineKonfiguration {
            get {
                return ResourceManager.GetString("Partner_NochKeineKonfiguration", resourceCulture);
            }
        }
        
        public static string Partner_OhneArchivieren {
            get {
                return ResourceManager.GetString("Partner_OhneArchivieren", resourceCulture);
            }
        }
        
        public static string Partner_OhneFreigabe {
            get {
                return ResourceManager.GetString("Partner_OhneFreigabe", resourceCulture);
            }
        }
        
        public static string Partner_OrdnerNichtLesbar {
            get {
                return ResourceManager.GetString("Partner_OrdnerNichtLesbar", resourceCulture);
            }
        }
        
        public static string Partner_OrdnerWaehlen {
            get {
                return ResourceManager.GetString("Partner_OrdnerWaehlen", resourceCulture);
            }
        }
        
        public static string Partner_Rueckgabewert {
            get {
                return ResourceManager.GetString("Partner_Rueckgabewert", resourceCulture);
            }
        }
        
        public static string Partner_Run {
            get {
                return ResourceManager.GetString("Partner_Run", resourceCulture);
            }
        }
        
        public static string Partner_Setzen {
            get {
                return ResourceManager.GetString("Partner_Setzen", resourceCulture);
            }
        }
        
        public static string Partner_SmtpFehlt {
            get {
                return ResourceManager.GetString("Partner_SmtpFehlt", resourceCulture);
            }
        }
        
        public static string Partner_SpeichertDieKonfigurationUnd {
            get {
                return ResourceManager.GetString("Partner_SpeichertDieKonfigurationUnd", resourceCulture);
            }
        }
        
        public static string Partner_Suchen {
            get {
                return ResourceManager.GetString("Partner_Suchen", resourceCulture);
            }
        }
        
        public static string Partner_Tage0Immer {
            get {
                return ResourceManager.GetString("Partner_Tage0Immer", resourceCulture);
            }
        }
        
        public static string Partner_UnbekanntePlatzhalter {
            get {
                return ResourceManager.GetString("Partner_UnbekanntePlatzhalter", resourceCulture);
            }
        }
        
        public static string Partner_Utf8Hinweis {
            get {
                return ResourceManager.GetString("Partner_Utf8Hinweis", resourceCulture);
            }
        }
        
        public static string Partner_Zaehler {
            get {
                return ResourceManager.GetString("Partner_Zaehler", resourceCulture);
            }
        }
        
        public static string Partner_ZaehlerFrage {
            get {
                return ResourceManager.GetString("Partner_ZaehlerFrage", resourceCulture);
            }
        }
        
        public static string Partner_ZaehlerGesetzt {
            get {
                return ResourceManager.GetString("Partner_ZaehlerGesetzt", resourceCulture);
            }
        }
        
        public static string Partner_ZaehlerZahl {
            get {
                return ResourceManager.GetString("Partner_ZaehlerZahl", resourceCulture);
            }
        }
        
        public static string Partner_ZaehlerZuletztVergeben {
            get {
                return ResourceManager.GetString("Partner_ZaehlerZuletztVergeben", resourceCulture);
            }
        }
        
        public static string Partner_ZeichensatzDerAusgabe {
            get {
                return ResourceManager.GetString("Partner_ZeichensatzDerAusgabe", resourceCulture);
            }
        }
        
        public static string Partner_ZeichensatzDerEingabe {
            get {
                return ResourceManager.GetString("Partner_ZeichensatzDerEingabe", resourceCulture);
            }
        }
        
        public static string Partner_ZuerstKonfigurationen {
            get {
                return ResourceManager.GetString("Partner_ZuerstKonfigurationen", resourceCulture);
            }
        }
        
        public static string Partner_Zuletzt {
            get {
                return ResourceManager.GetString("Partner_Zuletzt", resourceCulture);
            }
        }
        
        public static string Produktname {
            get {
                return ResourceManager.GetString("Produktname", resourceCulture);
            }
        }
        
        public static string Regression_Abweichend {
            get {
                return ResourceManager.GetString("Regression_Abweichend", resourceCulture);
            }
        }
        
        public static string Regression_AlleBestanden {
            get {
                return ResourceManager.GetString("Regression_AlleBestanden", resourceCulture);
            }
        }
        
        public static string Regression_AlleKonverterPruefen {
            get {
                return ResourceManager.GetString("Regression_AlleKonverterPruefen", resourceCulture);
            }
        }
        
        public static string Regression_Bestanden {
            get {
                return ResourceManager.GetString("Regression_Bestanden", resourceCulture);
            }
        }
        
        public static string Regression_DenKonverterDesGewaehlten {
            get {
                return ResourceManager.GetString("Regression_DenKonverterDesGewaehlten", resourceCulture);
            }
        }
        
        public static string Regression_EinerOhneTests {
            get {
                return ResourceManager.GetString("Regression_EinerOhneTests", resourceCulture);
            }
        }
        
        public static string Regression_Ergebnis {
            get {
                return ResourceManager.GetString("Regression_Ergebnis", resourceCulture);
            }
        }
        
        public static string Regression_ErneutPruefen {
            get {
                return ResourceManager.GetString("Regression_ErneutPruefen", resourceCulture);
            }
        }
        
        public static string Regression_Gescheitert {
            get {
                return ResourceManager.GetString("Regression_Gescheitert", resourceCulture);
            }
        }
        
        public static string Regression_JederRegressionstestWirdMit {
            get {
                return ResourceManager.GetString("Regression_JederRegressionstestWirdMit", resourceCulture);
            }
        }
        
        public static string Regression_KeineTests {
            get {
                return ResourceManager.GetString("Regression_KeineTests", resourceCulture);
            }
        }
        
        public static string Regression_KonverterOeffnen {
            get {
                return ResourceManager.GetString("Regression_KonverterOeffnen", resourceCulture);
            }
        }
        
        public static string Regression_IxraRixEDIKonverterAlle {
            get {
                return ResourceManager.GetString("Regression_IxraRixEDIKonverterAlle", resourceCulture);
            }
        }
        
        public static string Regression_MehrereOhneTests {
            get {
                return ResourceManager.GetString("Regression_MehrereOhneTests", resourceCulture);
            }
        }
        
        public static string Regression_Pruefe {
            get {
                return ResourceManager.GetString("Regression_Pruefe", resourceCulture);
            }
        }
        
        public static string Regression_Schliessen {
            get {
                return ResourceManager.GetString("Regression_Schliessen", resourceCulture);
            }
        }
        
        public static string Regression_Test {
            get {
                return ResourceManager.GetString("Regression_Test", resourceCulture);
            }
        }
        
        public static string Rolle_Ende {
            get {
                return ResourceManager.GetString("Rolle_Ende", resourceCulture);
            }
        }
        
        public static string Rolle_Kopf {
            get {
                return ResourceManager.GetString("Rolle_Kopf", resourceCulture);
            }
        }
        
        public static string Rolle_Kopftext {
            get {
                return ResourceManager.GetString("Rolle_Kopftext", resourceCulture);
            }
        }
        
        public static string Rolle_Position {
            get {
                return ResourceManager.GetString("Rolle_Position", resourceCulture);
            }
        }
        
        public static string Rolle_Positionstext {
            get {
                return ResourceManager.GetString("Rolle_Positionstext", resourceCulture);
            }
        }
        
        public static string Satz_ArtWaehlen {
            get {
                return ResourceManager.GetString("Satz_ArtWaehlen", resourceCulture);
            }
        }
        
        public static string Satz_DialogTitel {
            get {
                return ResourceManager.GetString("Satz_DialogTitel", resourceCulture);
            }
        }
        
        public static string Satz_Erkannt {
            get {
                return ResourceManager.GetString("Satz_Erkannt", resourceCulture);
            }
        }
        
        public static string Satz_Inbound {
            get {
                return ResourceManager.GetString("Satz_Inbound", resourceCulture);
            }
        }
        
        public static string Satz_KeinVerzeichnis {
            get {
                return ResourceManager.GetString("Satz_KeinVerzeichnis", resourceCulture);
            }
        }
        
        public static string Satz_KeinVerzeichnisText {
            get {
                return ResourceManager.GetString("Satz_KeinVerzeichnisText", resourceCulture);
            }
        }
        
        public static string Satz_KeinVorschlag {
            get {
                return ResourceManager.GetString("Satz_KeinVorschlag", resourceCulture);
            }
        }
        
        public static string Satz_NichtErkannt {
            get {
                return ResourceManager.GetString("Satz_NichtErkannt", resourceCulture);
            }
        }
        
        public static string Satz_NichtLesbar {
            get {
                return ResourceManager.GetString("Satz_NichtLesbar", resourceCulture);
            }
        }
        
        public static string Satz_Outbound {
            get {
                return ResourceManager.GetString("Satz_Outbound", resourceCulture);
            }
        }
        
        public static string Satz_VerzeichnisNichtGeladen {
            get {
                return ResourceManager.GetString("Satz_VerzeichnisNichtGeladen", resourceCulture);
            }
        }
        
        public static string Satz_WirdGeladen {
            get {
                return ResourceManager.GetString("Satz_WirdGeladen", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_Abbrechen {
            get {
                return ResourceManager.GetString("Satzbeschreibung_Abbrechen", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_AlsNeuenKonverterUebernehmen {
            get {
                return ResourceManager.GetString("Satzbeschreibung_AlsNeuenKonverterUebernehmen", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_BeschreibenSieIhrInhouse {
            get {
                return ResourceManager.GetString("Satzbeschreibung_BeschreibenSieIhrInhouse", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_DateiWaehlen {
            get {
                return ResourceManager.GetString("Satzbeschreibung_DateiWaehlen", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_DieNachrichtenartenDesGewaehlte {
            get {
                return ResourceManager.GetString("Satzbeschreibung_DieNachrichtenartenDesGewaehlte", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_Directory {
            get {
                return ResourceManager.GetString("Satzbeschreibung_Directory", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_Inbound {
            get {
                return ResourceManager.GetString("Satzbeschreibung_Inbound", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_KonverterAusEinerSatzbeschreibu {
            get {
                return ResourceManager.GetString("Satzbeschreibung_KonverterAusEinerSatzbeschreibu", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_IxraRixEDIKonverterKonverter {
            get {
                return ResourceManager.GetString("Satzbeschreibung_IxraRixEDIKonverterKonverter", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_LiestDieEDIFACTNachricht {
            get {
                return ResourceManager.GetString("Satzbeschreibung_LiestDieEDIFACTNachricht", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_LiestDieInhouseDatei {
            get {
                return ResourceManager.GetString("Satzbeschreibung_LiestDieInhouseDatei", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_LiestEineBeschreibungAus {
            get {
                return ResourceManager.GetString("Satzbeschreibung_LiestEineBeschreibungAus", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_Nachrichtentyp {
            get {
                return ResourceManager.GetString("Satzbeschreibung_Nachrichtentyp", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_OeffnetDenEntwurfIm {
            get {
                return ResourceManager.GetString("Satzbeschreibung_OeffnetDenEntwurfIm", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_Outbound {
            get {
                return ResourceManager.GetString("Satzbeschreibung_Outbound", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_Richtung {
            get {
                return ResourceManager.GetString("Satzbeschreibung_Richtung", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_SatzbeschreibungErsteSpalteDie {
            get {
                return ResourceManager.GetString("Satzbeschreibung_SatzbeschreibungErsteSpalteDie", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_UNEDIFACTVerzeichnisGegen {
            get {
                return ResourceManager.GetString("Satzbeschreibung_UNEDIFACTVerzeichnisGegen", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_VerzeichnisWirdGeladen {
            get {
                return ResourceManager.GetString("Satzbeschreibung_VerzeichnisWirdGeladen", resourceCulture);
            }
        }
        
        public static string Satzbeschreibung_VorschlagErzeugen {
            get {
                return ResourceManager.GetString("Satzbeschreibung_VorschlagErzeugen", resourceCulture);
            }
        }
        
        public static string T_Abweichend {
            get {
                return ResourceManager.GetString("T_Abweichend", resourceCulture);
            }
        }
        
        public static string T_AbweichendText {
            get {
                return ResourceManager.GetString("T_AbweichendText", resourceCulture);
            }
        }
        
        public static string T_Abweichung {
            get {
                return ResourceManager.GetString("T_Abweichung", resourceCulture);
            }
        }
        
        public static string T_AbweichungIn {
            get {
                return ResourceManager.GetString("T_AbweichungIn", resourceCulture);
            }
        }
        
        public static string T_AlleBestanden {
            get {
                return ResourceManager.GetString("T_AlleBestanden", resourceCulture);
            }
        }
        
        public static string T_AlleBestandenText {
            get {
                return ResourceManager.GetString("T_AlleBestandenText", resourceCulture);
            }
        }
        
        public static string T_Angelegt {
            get {
                return ResourceManager.GetString("T_Angelegt", resourceCulture);
            }
        }
        
        public static string T_Bestanden {
            get {
                return ResourceManager.GetString("T_Bestanden", resourceCulture);
            }
        }
        
        public static string T_DetailAbsender {
            get {
                return ResourceManager.GetString("T_DetailAbsender", resourceCulture);
            }
        }
        
        public static string T_DetailErwartet {
            get {
                return ResourceManager.GetString("T_DetailErwartet", resourceCulture);
            }
        }
        
        public static string T_DetailErwartetSeit {
            get {
                return ResourceManager.GetString("T_DetailErwartetSeit", resourceCulture);
            }
        }
        
        public static string T_DetailJetzt {
            get {
                return ResourceManager.GetString("T_DetailJetzt", resourceCulture);
            }
        }
        
        public static string T_DetailPartner {
            get {
                return ResourceManager.GetString("T_DetailPartner", resourceCulture);
            }
        }
        
        public static string T_DetailStichtag {
            get {
                return ResourceManager.GetString("T_DetailStichtag", resourceCulture);
            }
        }
        
        public static string T_DetailTest {
            get {
                return ResourceManager.GetString("T_DetailTest", resourceCulture);
            }
        }
        
        public static string T_Ergebnis {
            get {
                return ResourceManager.GetString("T_Ergebnis", resourceCulture);
            }
        }
        
        public static string T_Erwartet {
            get {
                return ResourceManager.GetString("T_Erwartet", resourceCulture);
            }
        }
        
        public static string T_ErwartetFehler {
            get {
                return ResourceManager.GetString("T_ErwartetFehler", resourceCulture);
            }
        }
        
        public static string T_ErwartetZeichen {
            get {
                return ResourceManager.GetString("T_ErwartetZeichen", resourceCulture);
            }
        }
        
        public static string T_ErwartungUebernehmen {
            get {
                return ResourceManager.GetString("T_ErwartungUebernehmen", resourceCulture);
            }
        }
        
        public static string T_Jetzt {
            get {
                return ResourceManager.GetString("T_Jetzt", resourceCulture);
            }
        }
        
        public static string T_KeineTests {
            get {
                return ResourceManager.GetString("T_KeineTests", resourceCulture);
            }
        }
        
        public static string T_KeineTestsText {
            get {
                return ResourceManager.GetString("T_KeineTestsText", resourceCulture);
            }
        }
        
        public static string T_KeinTestAngelegt {
            get {
                return ResourceManager.GetString("T_KeinTestAngelegt", resourceCulture);
            }
        }
        
        public static string T_Loeschen {
            get {
                return ResourceManager.GetString("T_Loeschen", resourceCulture);
            }
        }
        
        public static string T_LoeschenFrage {
            get {
                return ResourceManager.GetString("T_LoeschenFrage", resourceCulture);
            }
        }
        
        public static string T_NichtGeprueft {
            get {
                return ResourceManager.GetString("T_NichtGeprueft", resourceCulture);
            }
        }
        
        public static string T_NichtUebernommen {
            get {
                return ResourceManager.GetString("T_NichtUebernommen", resourceCulture);
            }
        }
        
        public static string T_NochKeine {
            get {
                return ResourceManager.GetString("T_NochKeine", resourceCulture);
            }
        }
        
        public static string T_NochNichtGeprueft {
            get {
                return ResourceManager.GetString("T_NochNichtGeprueft", resourceCulture);
            }
        }
        
        public static string T_NurGespeicherte {
            get {
                return ResourceManager.GetString("T_NurGespeicherte", resourceCulture);
            }
        }
        
        public static string T_NurGespeichertes {
            get {
                return ResourceManager.GetString("T_NurGespeichertes", resourceCulture);
            }
        }
        
        public static string T_SieheBefunde {
            get {
                return ResourceManager.GetString("T_SieheBefunde", resourceCulture);
            }
        }
        
        public static string T_Stand {
            get {
                return ResourceManager.GetString("T_Stand", resourceCulture);
            }
        }
        
        public static string T_StandNichtGeprueft {
            get {
                return ResourceManager.GetString("T_StandNichtGeprueft", resourceCulture);
            }
        }
        
        public static string T_UebernehmenFrage {
            get {
                return ResourceManager.GetString("T_UebernehmenFrage", resourceCulture);
            }
        }
        
        public static string T_Uebernommen {
            get {
                return ResourceManager.GetString("T_Uebernommen", resourceCulture);
            }
        }
        
        public static string T_Ungespeichert {
            get {
                return ResourceManager.GetString("T_Ungespeichert", resourceCulture);
            }
        }
        
        public static string T_ZuerstSpeichern {
            get {
                return ResourceManager.GetString("T_ZuerstSpeichern", resourceCulture);
            }
        }
        
        public static string T_ZuerstSpeichernText {
            get {
                return ResourceManager.GetString("T_ZuerstSpeichernText", resourceCulture);
            }
        }
        
        public static string Verlauf_Aktualisieren {
            get {
                return ResourceManager.GetString("Verlauf_Aktualisieren", resourceCulture);
            }
        }
        
        public static string Verlauf_ArchiviertAls {
            get {
                return ResourceManager.GetString("Verlauf_ArchiviertAls", resourceCulture);
            }
        }
        
        public static string Verlauf_DasProtokollAllerLaeufe {
            get {
                return ResourceManager.GetString("Verlauf_DasProtokollAllerLaeufe", resourceCulture);
            }
        }
        
        public static string Verlauf_DateiFehlt {
            get {
                return ResourceManager.GetString("Verlauf_DateiFehlt", resourceCulture);
            }
        }
        
        public static string Verlauf_Dauer {
            get {
                return ResourceManager.GetString("Verlauf_Dauer", resourceCulture);
            }
        }
        
        public static string Verlauf_DenGewaehltenLaufIm {
            get {
                return ResourceManager.GetString("Verlauf_DenGewaehltenLaufIm", resourceCulture);
            }
        }
        
        public static string Verlauf_Herkunft {
            get {
                return ResourceManager.GetString("Verlauf_Herkunft", resourceCulture);
            }
        }
        
        public static string Verlauf_ImAblaufNachstellen {
            get {
                return ResourceManager.GetString("Verlauf_ImAblaufNachstellen", resourceCulture);
            }
        }
        
        public static string Verlauf_Konfiguration {
            get {
                return ResourceManager.GetString("Verlauf_Konfiguration", resourceCulture);
            }
        }
        
        public static string Verlauf_Meldung {
            get {
                return ResourceManager.GetString("Verlauf_Meldung", resourceCulture);
            }
        }
        
        public static string Verlauf_MeldungAnzeigen {
            get {
                return ResourceManager.GetString("Verlauf_MeldungAnzeigen", resourceCulture);
            }
        }
        
        public static string Verlauf_MeldungTitel {
            get {
                return ResourceManager.GetString("Verlauf_MeldungTitel", resourceCulture);
            }
        }
        
        public static string Verlauf_Saetze {
            get {
                return ResourceManager.GetString("Verlauf_Saetze", resourceCulture);
            }
        }
        
        public static string Verlauf_Zeit {
            get {
                return ResourceManager.GetString("Verlauf_Zeit", resourceCulture);
            }
        }
    }
}
