namespace IxraRix.EdiKonverter.Repository {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Texte {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texte() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxraRix.EdiKonverter.Repository.Texte", typeof(Texte).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ArchivNebenEingabe {
            get {
                return ResourceManager.GetString("ArchivNebenEingabe", resourceCulture);
            }
        }
        
        internal static string Beispiel_Konfiguration {
            get {
                return ResourceManager.GetString("Beispiel_Konfiguration", resourceCulture);
            }
        }
        
        internal static string Beispiel_Konverter {
            get {
                return ResourceManager.GetString("Beispiel_Konverter", resourceCulture);
            }
        }
        
        internal static string BeispieldateiFehlt {
            get {
                return ResourceManager.GetString("BeispieldateiFehlt", resourceCulture);
            }
        }
        
        internal static string Graph_Client {
            get {
                return ResourceManager.GetString("Graph_Client", resourceCulture);
            }
        }
        
        internal static string Graph_Tenant {
            get {
                return ResourceManager.GetString("Graph_Tenant", resourceCulture);
            }
        }
        
        internal static string Konfiguration_AbsenderGln {
            get {
                return ResourceManager.GetString("Konfiguration_AbsenderGln", resourceCulture);
            }
        }
        
        internal static string Konfiguration_ArchivTage {
            get {
                return ResourceManager.GetString("Konfiguration_ArchivTage", resourceCulture);
            }
        }
        
        internal static string Konfiguration_DateienFehlen {
            get {
                return ResourceManager.GetString("Konfiguration_DateienFehlen", resourceCulture);
            }
        }
        
        internal static string Konfiguration_EmpfaengerFehlen {
            get {
                return ResourceManager.GetString("Konfiguration_EmpfaengerFehlen", resourceCulture);
            }
        }
        
        internal static string Konfiguration_EmpfaengerUngueltig {
            get {
                return ResourceManager.GetString("Konfiguration_EmpfaengerUngueltig", resourceCulture);
            }
        }
        
        internal static string Konfiguration_IdFehlt {
            get {
                return ResourceManager.GetString("Konfiguration_IdFehlt", resourceCulture);
            }
        }
        
        internal static string Konfiguration_KonverterFehlt {
            get {
                return ResourceManager.GetString("Konfiguration_KonverterFehlt", resourceCulture);
            }
        }
        
        internal static string Konfiguration_LogTage {
            get {
                return ResourceManager.GetString("Konfiguration_LogTage", resourceCulture);
            }
        }
        
        internal static string Konfiguration_Platzhalter {
            get {
                return ResourceManager.GetString("Konfiguration_Platzhalter", resourceCulture);
            }
        }
        
        internal static string Konfiguration_VerweisFehlt {
            get {
                return ResourceManager.GetString("Konfiguration_VerweisFehlt", resourceCulture);
            }
        }
        
        internal static string Konverter_Fehlt {
            get {
                return ResourceManager.GetString("Konverter_Fehlt", resourceCulture);
            }
        }
        
        internal static string Konverter_IdFehlt {
            get {
                return ResourceManager.GetString("Konverter_IdFehlt", resourceCulture);
            }
        }
        
        internal static string Konverter_InGebrauch {
            get {
                return ResourceManager.GetString("Konverter_InGebrauch", resourceCulture);
            }
        }
        
        internal static string Konverter_NameFehlt {
            get {
                return ResourceManager.GetString("Konverter_NameFehlt", resourceCulture);
            }
        }
        
        internal static string Konverter_NameVergeben {
            get {
                return ResourceManager.GetString("Konverter_NameVergeben", resourceCulture);
            }
        }
        
        internal static string Konverter_Verzeichnis {
            get {
                return ResourceManager.GetString("Konverter_Verzeichnis", resourceCulture);
            }
        }
        
        internal static string Laufprotokoll_NichtGeschrieben {
            get {
                return ResourceManager.GetString("Laufprotokoll_NichtGeschrieben", resourceCulture);
            }
        }
        
        internal static string Lizenz_Abgelaufen {
            get {
                return ResourceManager.GetString("Lizenz_Abgelaufen", resourceCulture);
            }
        }
        
        internal static string Lizenz_Ablaufdatum {
            get {
                return ResourceManager.GetString("Lizenz_Ablaufdatum", resourceCulture);
            }
        }
        
        internal static string Lizenz_AndererRechner {
            get {
                return ResourceManager.GetString("Lizenz_AndererRechner", resourceCulture);
            }
        }
        
        internal static string Lizenz_FalschesProdukt {
            get {
                return ResourceManager.GetString("Lizenz_FalschesProdukt", resourceCulture);
            }
        }
        
        internal static string Lizenz_Format {
            get {
                return ResourceManager.GetString("Lizenz_Format", resourceCulture);
            }
        }
        
        internal static string Lizenz_GueltigBis {
            get {
                return ResourceManager.GetString("Lizenz_GueltigBis", resourceCulture);
            }
        }
        
        internal static string Lizenz_KeineDatei {
            get {
                return ResourceManager.GetString("Lizenz_KeineDatei", resourceCulture);
            }
        }
        
        internal static string Lizenz_ModulAbgelaufen {
            get {
                return ResourceManager.GetString("Lizenz_ModulAbgelaufen", resourceCulture);
            }
        }
        
        internal static string Lizenz_ModulAbgelaufenBis {
            get {
                return ResourceManager.GetString("Lizenz_ModulAbgelaufenBis", resourceCulture);
            }
        }
        
        internal static string Lizenz_ModulBis {
            get {
                return ResourceManager.GetString("Lizenz_ModulBis", resourceCulture);
            }
        }
        
        internal static string Lizenz_Module {
            get {
                return ResourceManager.GetString("Lizenz_Module", resourceCulture);
            }
        }
        
        internal static string Lizenz_ModulFehlt {
            get {
                return ResourceManager.GetString("Lizenz_ModulFehlt", resourceCulture);
            }
        }
        
        internal static string Lizenz_NichtKopiert {
            get {
                return ResourceManager.GetString("Lizenz_NichtKopiert", resourceCulture);
            }
        }
        
        internal static string Lizenz_NichtLesbar {
            get {
                return ResourceManager.GetString("Lizenz_NichtLesbar", resourceCulture);
            }
        }
        
        internal static string Lizenz_NurBasis {
            get {
                return ResourceManager.GetString("Lizenz_NurBasis", resourceCulture);
            }
        }
        
        internal static string Lizenz_Scheduler {
            get {
                return ResourceManager.GetString("Lizenz_Scheduler", resourceCulture);
            }
        }
        
        internal static string Lizenz_SignaturBeschaedigt {
            get {
                return ResourceManager.GetString("Lizenz_SignaturBeschaedigt", resourceCulture);
            }
        }
        
        internal static string Lizenz_SignaturUngueltig {
            get {
                return ResourceManager.GetString("Lizenz_SignaturUngueltig", resourceCulture);
            }
        }
        
        internal static string Loeschprotokoll_NichtGeschrieben {
            get {
                return ResourceManager.GetString("Loeschprotokoll_NichtGeschrieben", resourceCulture);
            }
        }
        
        internal static string Partner_FirmennameFehlt {
            get {
                return ResourceManager.GetString("Partner_FirmennameFehlt", resourceCulture);
            }
        }
        
        internal static string Partner_GlnUngueltig {
            get {
                return ResourceManager.GetString("Partner_GlnUngueltig", resourceCulture);
            }
        }
        
        internal static string Partner_GlnVergeben {
            get {
                return ResourceManager.GetString("Partner_GlnVergeben", resourceCulture);
            }
        }
        
        internal static string Partner_IdFehlt {
            get {
                return ResourceManager.GetString("Partner_IdFehlt", resourceCulture);
            }
        }
        
        internal static string Partner_InGebrauch {
            get {
                return ResourceManager.GetString("Partner_InGebrauch", resourceCulture);
            }
        }
        
        internal static string ProtokollTage {
            get {
                return ResourceManager.GetString("ProtokollTage", resourceCulture);
            }
        }
        
        internal static string Schema_ZuNeu {
            get {
                return ResourceManager.GetString("Schema_ZuNeu", resourceCulture);
            }
        }
        
        internal static string Smtp_Absender {
            get {
                return ResourceManager.GetString("Smtp_Absender", resourceCulture);
            }
        }
        
        internal static string Smtp_Port {
            get {
                return ResourceManager.GetString("Smtp_Port", resourceCulture);
            }
        }
        
        internal static string SpracheUnbekannt {
            get {
                return ResourceManager.GetString("SpracheUnbekannt", resourceCulture);
            }
        }
        
        internal static string Test_IdFehlt {
            get {
                return ResourceManager.GetString("Test_IdFehlt", resourceCulture);
            }
        }
        
        internal static string Test_KonverterNichtGespeichert {
            get {
                return ResourceManager.GetString("Test_KonverterNichtGespeichert", resourceCulture);
            }
        }
        
        internal static string Test_NameFehlt {
            get {
                return ResourceManager.GetString("Test_NameFehlt", resourceCulture);
            }
        }
        
        internal static string Versandart_Unbekannt {
            get {
                return ResourceManager.GetString("Versandart_Unbekannt", resourceCulture);
            }
        }
        
        internal static string Zaehler_Negativ {
            get {
                return ResourceManager.GetString("Zaehler_Negativ", resourceCulture);
            }
        }
    }
}
