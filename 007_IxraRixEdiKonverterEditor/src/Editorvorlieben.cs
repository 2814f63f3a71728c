using System;
using System.IO;
using System.Text.Json;

namespace IxraRix.EdiKonverter.Editor;

/// <summary>
/// Persönliche Vorlieben — Farbschema (System / Hell / Dunkel). Liegt unter Roaming-AppData:
/// sie reisen mit, wohin das Profil reist, und jeder trägt sein eigenes Schema.
/// </summary>
public sealed class Editorvorlieben
{
    /// <summary>
    /// Per-user path under roaming AppData, so each profile keeps its own file.
    /// </summary>
    public static string Pfad { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IxraRix.EdiKonverter", "Editor.json");

    /// <summary>
    /// SetzeFarbschema treats "System" and "Dunkel" specially; any other value is applied as light.
    /// </summary>
    public string Farbschema { get; set; } = "System";

    public static Editorvorlieben Lade()
    {
        try
        {
            // A file holding JSON null also yields the defaults.
            return File.Exists(Pfad)
                ? JsonSerializer.Deserialize<Editorvorlieben>(File.ReadAllText(Pfad)) ?? new Editorvorlieben()
                : new Editorvorlieben();
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            // Zerstörte Einstellungen dürfen nicht am Starten hindern.
            return new Editorvorlieben();
        }
    }

    /// <returns>Wortlaut des Fehlers, oder <c>null</c>.</returns>
    public string? Speichere()
    {
        try
        {
            // On a fresh profile the folder does not exist yet; CreateDirectory does nothing if it
            // does.
            Directory.CreateDirectory(Path.GetDirectoryName(Pfad)!);
            File.WriteAllText(Pfad, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
            return null;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // The error is returned, not thrown, so a failed save never ends the program.
            return e.Message;
        }
    }
}
