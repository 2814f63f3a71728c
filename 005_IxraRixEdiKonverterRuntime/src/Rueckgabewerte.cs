using System.Resources;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Übersetzt die internen Rückgabewert-Konstanten in den Text der jeweiligen
/// Sitzungs-Kultur aus den Quelltextressourcen. Fehlt eine Übersetzung, bleibt die
/// Konstante selbst als Text.
/// </summary>
public static class Rueckgabewerte
{
    /// <summary>
    /// The resource key is "RW_" plus the member name, so renaming a Rueckgabewert member loses its
    /// translation and shows the bare name.
    /// </summary>
    public static string Text(this Rueckgabewert wert) =>
        Texte.ResourceManager.GetString($"RW_{wert}", Texte.Culture) ?? wert.ToString();

    /// <summary>Übersetzt eine Herkunftsangabe; fehlt eine Übersetzung, bleibt die Angabe selbst als Text.</summary>
    public static string HerkunftText(string herkunft) =>
        Texte.ResourceManager.GetString($"HK_{herkunft}", Texte.Culture) ?? herkunft;
}
