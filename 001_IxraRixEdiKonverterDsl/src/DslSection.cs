using System.Collections.Generic;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>One section of a definition file (<c>::NAME-CONF</c>) with its lines.</summary>
public class DslSection
{
    public string Name { get; init; } = "";

    /// <summary>
    /// Every line after the header up to the next header, unchanged, with its line number in the
    /// file (from 1). The LAYOUT section is read from here, because its XML is no statement list.
    /// </summary>
    public List<(string Text, int Zeile)> Rohzeilen { get; } = [];

    /// <summary>
    /// The statements of the section: the text after the single ':' of a line, trimmed. Blank
    /// lines, comment lines ('*') and empty statements are skipped; any other line is reported as
    /// not recognised. Before each statement the line number is set on the diagnostics, so the
    /// interpreters report at the line they are reading.
    /// </summary>
    public IEnumerable<string> Durchlaufe( Diagnosen? diagnostics )
    {
        foreach ( var ( text, zeile ) in Rohzeilen )
        {
            var inhalt = text.Trim();
            if ( inhalt.Length == 0 || inhalt.StartsWith( '*' ) ) continue;
            if ( diagnostics != null ) diagnostics.Zeile = zeile;
            if ( !inhalt.StartsWith( ':' ) )
            {
                diagnostics?.Add( string.Format( Texte.B_NichtErkannt, Name.ToUpperInvariant(), inhalt ) );
                continue;
            }
            var anweisung = inhalt.Substring( 1 ).Trim();
            if ( anweisung.Length > 0 ) yield return anweisung;
        }
    }
}
