using System.Globalization;
using System.Resources;

namespace IxraRix.EdiKonverter.Domain;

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
                resourceMan = new ResourceManager("IxraRix.EdiKonverter.Domain.Texte", typeof(Texte).Assembly);
            return resourceMan;
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static CultureInfo? Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }

    internal static string AbsenderGlnFehlt => ResourceManager.GetString("AbsenderGlnFehlt", resourceCulture)!;

    internal static string Aktion_FreigabeEntzogen => ResourceManager.GetString("Aktion_FreigabeEntzogen", resourceCulture)!;

    internal static string Aktion_FreigabeErteilt => ResourceManager.GetString("Aktion_FreigabeErteilt", resourceCulture)!;

    internal static string Aktion_Geloescht => ResourceManager.GetString("Aktion_Geloescht", resourceCulture)!;

    internal static string EingabedateiFehlt => ResourceManager.GetString("EingabedateiFehlt", resourceCulture)!;

    internal static string JsonLeer => ResourceManager.GetString("JsonLeer", resourceCulture)!;

    internal static string JsonNichtLesbar => ResourceManager.GetString("JsonNichtLesbar", resourceCulture)!;

    internal static string Konfiguration_Text => ResourceManager.GetString("Konfiguration_Text", resourceCulture)!;

    internal static string MusterOhneOrdner => ResourceManager.GetString("MusterOhneOrdner", resourceCulture)!;

    internal static string NurMitPartner => ResourceManager.GetString("NurMitPartner", resourceCulture)!;

    internal static string PlatzhalterImOrdner => ResourceManager.GetString("PlatzhalterImOrdner", resourceCulture)!;

    internal static string XmlLeer => ResourceManager.GetString("XmlLeer", resourceCulture)!;

    internal static string XmlNichtLesbar => ResourceManager.GetString("XmlNichtLesbar", resourceCulture)!;

    internal static string ZeileMitText => ResourceManager.GetString("ZeileMitText", resourceCulture)!;
}
