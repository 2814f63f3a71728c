namespace IxraRix.EdiKonverter.Pdf;

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

/// <summary>
///   Eine stark typisierte Ressourcenklasse zum Suchen lokalisierter Zeichenfolgen usw.
/// </summary>
// Von der StronglyTypedResourceBuilder-Klasse
// -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
// Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
// mit der Option /str erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
[GeneratedCode("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
[DebuggerNonUserCode()]
internal class Texte
{

    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Texte()
    {
    }

    /// <summary>
    ///   Gibt die cachte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
        get
        {
            if ((resourceMan == null))
            {
                ResourceManager temp = new ResourceManager("IxraRix.EdiKonverter.Pdf.Texte", typeof(Texte).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

    /// <summary>
    ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
    ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    internal static string Einheit_C62
    {
        get
        {
            return ResourceManager.GetString("Einheit_C62", resourceCulture);
        }
    }

    internal static string Einheit_DAY
    {
        get
        {
            return ResourceManager.GetString("Einheit_DAY", resourceCulture);
        }
    }

    internal static string Einheit_GRM
    {
        get
        {
            return ResourceManager.GetString("Einheit_GRM", resourceCulture);
        }
    }

    internal static string Einheit_H87
    {
        get
        {
            return ResourceManager.GetString("Einheit_H87", resourceCulture);
        }
    }

    internal static string Einheit_HUR
    {
        get
        {
            return ResourceManager.GetString("Einheit_HUR", resourceCulture);
        }
    }

    internal static string Einheit_KGM
    {
        get
        {
            return ResourceManager.GetString("Einheit_KGM", resourceCulture);
        }
    }

    internal static string Einheit_LTR
    {
        get
        {
            return ResourceManager.GetString("Einheit_LTR", resourceCulture);
        }
    }

    internal static string Einheit_MTK
    {
        get
        {
            return ResourceManager.GetString("Einheit_MTK", resourceCulture);
        }
    }

    internal static string Einheit_MTQ
    {
        get
        {
            return ResourceManager.GetString("Einheit_MTQ", resourceCulture);
        }
    }

    internal static string Einheit_MTR
    {
        get
        {
            return ResourceManager.GetString("Einheit_MTR", resourceCulture);
        }
    }

    internal static string Einheit_PR
    {
        get
        {
            return ResourceManager.GetString("Einheit_PR", resourceCulture);
        }
    }

    internal static string Einheit_SET
    {
        get
        {
            return ResourceManager.GetString("Einheit_SET", resourceCulture);
        }
    }

    internal static string Einheit_TNE
    {
        get
        {
            return ResourceManager.GetString("Einheit_TNE", resourceCulture);
        }
    }

    internal static string Einheit_XPP
    {
        get
        {
            return ResourceManager.GetString("Einheit_XPP", resourceCulture);
        }
    }

    internal static string Grund_95
    {
        get
        {
            return ResourceManager.GetString("Grund_95", resourceCulture);
        }
    }

    internal static string Grund_FC
    {
        get
        {
            return ResourceManager.GetString("Grund_FC", resourceCulture);
        }
    }

    internal static string Grund_PC
    {
        get
        {
            return ResourceManager.GetString("Grund_PC", resourceCulture);
        }
    }

    internal static string R_Artikel
    {
        get
        {
            return ResourceManager.GetString("R_Artikel", resourceCulture);
        }
    }

    internal static string R_ArtNr
    {
        get
        {
            return ResourceManager.GetString("R_ArtNr", resourceCulture);
        }
    }

    internal static string R_Bank
    {
        get
        {
            return ResourceManager.GetString("R_Bank", resourceCulture);
        }
    }

    internal static string R_BankMitBic
    {
        get
        {
            return ResourceManager.GetString("R_BankMitBic", resourceCulture);
        }
    }

    internal static string R_BelegPosition
    {
        get
        {
            return ResourceManager.GetString("R_BelegPosition", resourceCulture);
        }
    }

    internal static string R_BelegVom
    {
        get
        {
            return ResourceManager.GetString("R_BelegVom", resourceCulture);
        }
    }

    internal static string R_Bestellung
    {
        get
        {
            return ResourceManager.GetString("R_Bestellung", resourceCulture);
        }
    }

    internal static string R_Betrag
    {
        get
        {
            return ResourceManager.GetString("R_Betrag", resourceCulture);
        }
    }

    internal static string R_Bezug
    {
        get
        {
            return ResourceManager.GetString("R_Bezug", resourceCulture);
        }
    }

    internal static string R_Bezugsdatum
    {
        get
        {
            return ResourceManager.GetString("R_Bezugsdatum", resourceCulture);
        }
    }

    internal static string R_Datum
    {
        get
        {
            return ResourceManager.GetString("R_Datum", resourceCulture);
        }
    }

    internal static string R_Faellig
    {
        get
        {
            return ResourceManager.GetString("R_Faellig", resourceCulture);
        }
    }

    internal static string R_Gesamt
    {
        get
        {
            return ResourceManager.GetString("R_Gesamt", resourceCulture);
        }
    }

    internal static string R_Gln
    {
        get
        {
            return ResourceManager.GetString("R_Gln", resourceCulture);
        }
    }

    internal static string R_Gtin
    {
        get
        {
            return ResourceManager.GetString("R_Gtin", resourceCulture);
        }
    }

    internal static string R_Gutschrift
    {
        get
        {
            return ResourceManager.GetString("R_Gutschrift", resourceCulture);
        }
    }

    internal static string R_Hinweis
    {
        get
        {
            return ResourceManager.GetString("R_Hinweis", resourceCulture);
        }
    }

    internal static string R_Lieferdatum
    {
        get
        {
            return ResourceManager.GetString("R_Lieferdatum", resourceCulture);
        }
    }

    internal static string R_Lieferschein
    {
        get
        {
            return ResourceManager.GetString("R_Lieferschein", resourceCulture);
        }
    }

    internal static string R_Listenpreis
    {
        get
        {
            return ResourceManager.GetString("R_Listenpreis", resourceCulture);
        }
    }

    internal static string R_Menge
    {
        get
        {
            return ResourceManager.GetString("R_Menge", resourceCulture);
        }
    }

    internal static string R_Muster
    {
        get
        {
            return ResourceManager.GetString("R_Muster", resourceCulture);
        }
    }

    internal static string R_MusterHinweis
    {
        get
        {
            return ResourceManager.GetString("R_MusterHinweis", resourceCulture);
        }
    }

    internal static string R_Nachlass
    {
        get
        {
            return ResourceManager.GetString("R_Nachlass", resourceCulture);
        }
    }

    internal static string R_Nummer
    {
        get
        {
            return ResourceManager.GetString("R_Nummer", resourceCulture);
        }
    }

    internal static string R_Pos
    {
        get
        {
            return ResourceManager.GetString("R_Pos", resourceCulture);
        }
    }

    internal static string R_Positionssumme
    {
        get
        {
            return ResourceManager.GetString("R_Positionssumme", resourceCulture);
        }
    }

    internal static string R_Preis
    {
        get
        {
            return ResourceManager.GetString("R_Preis", resourceCulture);
        }
    }

    internal static string R_Rechnung
    {
        get
        {
            return ResourceManager.GetString("R_Rechnung", resourceCulture);
        }
    }

    internal static string R_Rechnungskorrektur
    {
        get
        {
            return ResourceManager.GetString("R_Rechnungskorrektur", resourceCulture);
        }
    }

    internal static string R_Referenz
    {
        get
        {
            return ResourceManager.GetString("R_Referenz", resourceCulture);
        }
    }

    internal static string R_Seite
    {
        get
        {
            return ResourceManager.GetString("R_Seite", resourceCulture);
        }
    }

    internal static string R_Steuer
    {
        get
        {
            return ResourceManager.GetString("R_Steuer", resourceCulture);
        }
    }

    internal static string R_Steuerbasis
    {
        get
        {
            return ResourceManager.GetString("R_Steuerbasis", resourceCulture);
        }
    }

    internal static string R_Ust
    {
        get
        {
            return ResourceManager.GetString("R_Ust", resourceCulture);
        }
    }

    internal static string R_UstId
    {
        get
        {
            return ResourceManager.GetString("R_UstId", resourceCulture);
        }
    }

    internal static string R_Zahlbetrag
    {
        get
        {
            return ResourceManager.GetString("R_Zahlbetrag", resourceCulture);
        }
    }

    internal static string R_ZuabschlagMitSatz
    {
        get
        {
            return ResourceManager.GetString("R_ZuabschlagMitSatz", resourceCulture);
        }
    }

    internal static string R_Zuschlag
    {
        get
        {
            return ResourceManager.GetString("R_Zuschlag", resourceCulture);
        }
    }

    internal static string Z_KeinCii
    {
        get
        {
            return ResourceManager.GetString("Z_KeinCii", resourceCulture);
        }
    }

    internal static string Z_PdfFehler
    {
        get
        {
            return ResourceManager.GetString("Z_PdfFehler", resourceCulture);
        }
    }

    internal static string Z_XmlNichtLesbar
    {
        get
        {
            return ResourceManager.GetString("Z_XmlNichtLesbar", resourceCulture);
        }
    }
}
