using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace IxraRix.EdiKonverter.Edifact {
    /// <summary>
    /// Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Die Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // mittels eines Tools wie ResGen oder Visual Studio.
    // Um einen Namen hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie dann ResGen
    // mit der /str Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [GeneratedCode("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [DebuggerNonUserCode()]
    [CompilerGenerated()]
    internal class Texte {
        
        private static ResourceManager resourceMan;
        
        private static CultureInfo resourceCulture;
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal Texte() {
        }
        
        /// <summary>
        /// Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("IxraRix.EdiKonverter.Edifact.Texte", typeof(Texte).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        /// Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CodeList_Text {
            get {
                return ResourceManager.GetString("CodeList_Text", resourceCulture);
            }
        }
        
        internal static string DirectoryModel_Text {
            get {
                return ResourceManager.GetString("DirectoryModel_Text", resourceCulture);
            }
        }
        
        internal static string Format_Unbekannt {
            get {
                return ResourceManager.GetString("Format_Unbekannt", resourceCulture);
            }
        }
        
        internal static string Lesehinweis {
            get {
                return ResourceManager.GetString("Lesehinweis", resourceCulture);
            }
        }
        
        internal static string Leser_EndeNachFreigabe {
            get {
                return ResourceManager.GetString("Leser_EndeNachFreigabe", resourceCulture);
            }
        }
        
        internal static string Leser_OhneSegmentende {
            get {
                return ResourceManager.GetString("Leser_OhneSegmentende", resourceCulture);
            }
        }
        
        internal static string Leser_Position {
            get {
                return ResourceManager.GetString("Leser_Position", resourceCulture);
            }
        }
        
        internal static string Leser_SegmentOhneKennung {
            get {
                return ResourceManager.GetString("Leser_SegmentOhneKennung", resourceCulture);
            }
        }
        
        internal static string Muster_Beliebig {
            get {
                return ResourceManager.GetString("Muster_Beliebig", resourceCulture);
            }
        }
        
        internal static string Muster_KeineTeile {
            get {
                return ResourceManager.GetString("Muster_KeineTeile", resourceCulture);
            }
        }
        
        internal static string Muster_NichtInCodeliste {
            get {
                return ResourceManager.GetString("Muster_NichtInCodeliste", resourceCulture);
            }
        }
        
        internal static string Muster_Pflicht {
            get {
                return ResourceManager.GetString("Muster_Pflicht", resourceCulture);
            }
        }
        
        internal static string Muster_Segment {
            get {
                return ResourceManager.GetString("Muster_Segment", resourceCulture);
            }
        }
        
        internal static string Muster_SegmentUnbekannt {
            get {
                return ResourceManager.GetString("Muster_SegmentUnbekannt", resourceCulture);
            }
        }
        
        internal static string Muster_StelleNichtVorgesehen {
            get {
                return ResourceManager.GetString("Muster_StelleNichtVorgesehen", resourceCulture);
            }
        }
        
        internal static string Muster_TeilNichtVorgesehen {
            get {
                return ResourceManager.GetString("Muster_TeilNichtVorgesehen", resourceCulture);
            }
        }
        
        internal static string Pfad_Umschlag {
            get {
                return ResourceManager.GetString("Pfad_Umschlag", resourceCulture);
            }
        }
        
        internal static string Pruefung_Alphabetisch {
            get {
                return ResourceManager.GetString("Pruefung_Alphabetisch", resourceCulture);
            }
        }
        
        internal static string Pruefung_DienstsegmentUnbekannt {
            get {
                return ResourceManager.GetString("Pruefung_DienstsegmentUnbekannt", resourceCulture);
            }
        }
        
        internal static string Pruefung_EinfachMitBestandteilen {
            get {
                return ResourceManager.GetString("Pruefung_EinfachMitBestandteilen", resourceCulture);
            }
        }
        
        internal static string Pruefung_FesteLaenge {
            get {
                return ResourceManager.GetString("Pruefung_FesteLaenge", resourceCulture);
            }
        }
        
        internal static string Pruefung_KompositUnbekannt {
            get {
                return ResourceManager.GetString("Pruefung_KompositUnbekannt", resourceCulture);
            }
        }
        
        internal static string Pruefung_NichtInCodeliste {
            get {
                return ResourceManager.GetString("Pruefung_NichtInCodeliste", resourceCulture);
            }
        }
        
        internal static string Pruefung_Numerisch {
            get {
                return ResourceManager.GetString("Pruefung_Numerisch", resourceCulture);
            }
        }
        
        internal static string Pruefung_PflichtbestandteilFehlt {
            get {
                return ResourceManager.GetString("Pruefung_PflichtbestandteilFehlt", resourceCulture);
            }
        }
        
        internal static string Pruefung_PflichtelementFehlt {
            get {
                return ResourceManager.GetString("Pruefung_PflichtelementFehlt", resourceCulture);
            }
        }
        
        internal static string Pruefung_SegmentUnbekannt {
            get {
                return ResourceManager.GetString("Pruefung_SegmentUnbekannt", resourceCulture);
            }
        }
        
        internal static string Pruefung_ZuLang {
            get {
                return ResourceManager.GetString("Pruefung_ZuLang", resourceCulture);
            }
        }
        
        internal static string Pruefung_ZuVieleBestandteile {
            get {
                return ResourceManager.GetString("Pruefung_ZuVieleBestandteile", resourceCulture);
            }
        }
        
        internal static string Pruefung_ZuVieleElemente {
            get {
                return ResourceManager.GetString("Pruefung_ZuVieleElemente", resourceCulture);
            }
        }
        
        internal static string Struktur_ArtFehlt {
            get {
                return ResourceManager.GetString("Struktur_ArtFehlt", resourceCulture);
            }
        }
        
        internal static string Struktur_GruppeFehlt {
            get {
                return ResourceManager.GetString("Struktur_GruppeFehlt", resourceCulture);
            }
        }
        
        internal static string Struktur_NichtZuzuordnen {
            get {
                return ResourceManager.GetString("Struktur_NichtZuzuordnen", resourceCulture);
            }
        }
        
        internal static string Struktur_PflichtFehlt {
            get {
                return ResourceManager.GetString("Struktur_PflichtFehlt", resourceCulture);
            }
        }
        
        internal static string Struktur_Text {
            get {
                return ResourceManager.GetString("Struktur_Text", resourceCulture);
            }
        }
        
        internal static string Umschlag_UntVerweis {
            get {
                return ResourceManager.GetString("Umschlag_UntVerweis", resourceCulture);
            }
        }
        
        internal static string Umschlag_UntZahl {
            get {
                return ResourceManager.GetString("Umschlag_UntZahl", resourceCulture);
            }
        }
        
        internal static string Umschlag_UnzFehlt {
            get {
                return ResourceManager.GetString("Umschlag_UnzFehlt", resourceCulture);
            }
        }
        
        internal static string Umschlag_UnzVerweis {
            get {
                return ResourceManager.GetString("Umschlag_UnzVerweis", resourceCulture);
            }
        }
        
        internal static string Umschlag_UnzZahl {
            get {
                return ResourceManager.GetString("Umschlag_UnzZahl", resourceCulture);
            }
        }
        
        internal static string Una_SechsZeichen {
            get {
                return ResourceManager.GetString("Una_SechsZeichen", resourceCulture);
            }
        }
        
        internal static string Verzeichnis_DateiFehlt {
            get {
                return ResourceManager.GetString("Verzeichnis_DateiFehlt", resourceCulture);
            }
        }
        
        internal static string Verzeichnis_Fehlt {
            get {
                return ResourceManager.GetString("Verzeichnis_Fehlt", resourceCulture);
            }
        }
        
        internal static string Verzeichnis_Text {
            get {
                return ResourceManager.GetString("Verzeichnis_Text", resourceCulture);
            }
        }
    }
}
