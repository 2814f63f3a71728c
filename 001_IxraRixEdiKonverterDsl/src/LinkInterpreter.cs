using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Der DSL-Interpreter für den Abschnitt <c>LINK</c> einer Definition: er
/// liest die SQL-Verbindung und das zugehörige Kennwort.
/// </summary>
public class LinkInterpreter
{
    /// <summary>
    /// Vorzeichen eines verschlüsselt hinterlegten Kennworts; ohne es gilt das
    /// Kennwort als Klartext.
    /// </summary>
    public const string VerschluesseltVorzeichen = "dpapi:";

    public LinkDefinition Interpret(DslSection? section, Diagnosen? diagnostics = null)
    {
        var link = new LinkDefinition();
        if (section == null)
            return link;
        // Each entry is either an SQL line or reported as unrecognized; without diagnostics,
        // nothing is reported but values are still stored.
        foreach (var eintrag in section.Durchlaufe(diagnostics))
            if (SqlEintrag.Match(eintrag) is { Success: true } sql)
                LiesSqlEintrag(sql, link, diagnostics);
            else
                diagnostics?.Add(string.Format(Texte.B_NichtErkannt, "LINK", eintrag));
        // This is checked after all entries, so their order does not matter.
        if (link.SqlKennwort.Length > 0 && link.SqlVerbindung.Length == 0)
            diagnostics?.Add(Texte.Link_KennwortOhneVerbindung);
        return link;
    }

    /// <summary>
    /// Die SQL-Zeile der LINKS-Liste: Art vor dem Gleichheitszeichen, der Wert
    /// als Text danach.
    /// </summary>
    internal static readonly Regex SqlEintrag = new(
        @"^SQL-(?<art>CONNECTION|PASSWORD)\b\s*(?:=\s*(?<wert>.*?))?\s*$",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// \b rejects names like SQL-CONNECTIONX. The "=" and value are optional, so a bare
    /// "SQL-PASSWORD" reaches the text check with an empty value.
    /// </summary>
    private static void LiesSqlEintrag(
        Match eintrag, LinkDefinition link, Diagnosen? diagnostics)
    {
        var art = eintrag.Groups["art"].Value.ToUpperInvariant();
        var wert = eintrag.Groups["wert"].Value;
        if (!DslValue.IstText(wert))
        {
            diagnostics?.Add(string.Format(Texte.Link_SqlForm, art));
            return;
        }
        // Ohne Anführungszeichen, am Rand getrimmt.
        var wertText = wert[1..^1].Trim();
        if (art == "CONNECTION")
        {
            // A repeated entry is reported, and the later value wins.
            if (link.SqlVerbindung.Length > 0)
                diagnostics?.Add(Texte.Link_SqlDoppelt);
            if (wertText.Length == 0)
                diagnostics?.Add(Texte.Link_SqlVerbindungLeer);
            // Ein Kennwort im Verbindungstext wird gemeldet.
            if (wertText.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(teil => teil.Split('=', 2)[0].Trim())
                .Any(s => s.Equals("Password", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("Pwd", StringComparison.OrdinalIgnoreCase)))
                diagnostics?.Add(Texte.Link_SqlKennwortImText);
            link.SqlVerbindung = wertText;
            return;
        }
        if (link.SqlKennwort.Length > 0)
            diagnostics?.Add(Texte.Link_SqlKennwortDoppelt);
        // An empty password is not reported as plaintext. The prefix check is case-sensitive.
        if (wertText.Length > 0 && !wertText.StartsWith(VerschluesseltVorzeichen,
            StringComparison.Ordinal))
            diagnostics?.Add(Texte.Link_SqlKennwortKlartext);
        link.SqlKennwort = wertText;
    }
}
