/*
 * Builds a new GlobalSettings from the GLOBAL section, one line at a time in the order Durchlaufe
 * returns them. CONST and TEMPLATE lines add entries to Defines. Other lines are key=value
 * directives, and CHAR-LIST.name keys go to CharSets. Values are decoded against the settings
 * built so far, so a constant can only be used by lines that come after its CONST line. A problem
 * line is reported to the optional diagnostics list and skipped; nothing is thrown, so with no
 * diagnostics list such lines are silently ignored.
 */
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Turns the GLOBAL section of a definition file into directives, constants and templates.</summary>
public class GlobalInterpreter
{
    public GlobalSettings Interpret( DslSection section, Diagnosen? diagnostics = null )
    {
        var settings = new GlobalSettings();

        foreach( var line in section.Durchlaufe(diagnostics) )
        {
            // Beginnt requires whitespace or end of line after the word, so "CONSTANTE=1" falls
            // through to the directive branch and is reported there as unrecognized.
            if( Beginnt( line, "CONST" ) )
                InterpretConst( line.Substring( "CONST".Length ).Trim(), settings, diagnostics );
            else if( Beginnt( line, "TEMPLATE" ) )
                InterpretTemplate( line.Substring( "TEMPLATE".Length ).Trim(), settings, diagnostics );
            else
            {
                // A directive key is everything before the first '='. A line without '=' has no
                // value and is reported as unrecognized.
                int eq  = line.IndexOf( '=' );
                var key = ( eq < 0 ? line : line.Substring( 0, eq ) ).Trim();
                if( eq < 0 )
                    diagnostics?.Add( string.Format( Texte.B_NichtErkannt, "GLOBAL" , line ) );
                else
                {
                    // Decoded before the key is checked, so quotes, X"..." hex and constants
                    // defined earlier are already resolved for every directive below.
                    var value = DslValue.Decode( line.Substring( eq + 1 ), settings );
                    const string Zeichenliste = "CHAR-LIST.";
                    // The name after the prefix becomes the CharSets key. The raw value is kept
                    // only trimmed, with quotes, and without hex or constant decoding: CHAR-LIST.d
                    // = "09" stores "09" including the quote characters. A repeated name
                    // overwrites the earlier entry.
                    if( key.StartsWith( Zeichenliste, System.StringComparison.OrdinalIgnoreCase ) )
                        settings.CharSets[ key.Substring( Zeichenliste.Length ) ] = line.Substring( eq + 1 ).Trim();    //trimmed, quotes kept
                    else
                        switch( key.ToUpperInvariant() )
                        {
                            // Each mark takes the decoded value, and a later line with the same
                            // key replaces an earlier one.
                            case "SOURCE-DECIMAL-MARK": settings.SourceComma   = value;    break;
                            case "TARGET-DECIMAL-MARK": settings.TargetComma   = value;    break;
                            case "DECIMAL-MARK"       : settings.Comma         = value;    break;
                            case "VALIDATE":
                                // The value is matched trimmed and case-insensitively. An unknown
                                // word is reported and leaves the previous Validate setting
                                // unchanged.
                                switch( value.Trim().ToUpperInvariant() )
                                {
                                    case "OFF" or "NO"    : settings.Validate = Verzeichnispruefungsart.Aus; break;
                                    case "ON"  or "YES"   : settings.Validate = Verzeichnispruefungsart.Melden; break;
                                    case "STRICT"         : settings.Validate = Verzeichnispruefungsart.Streng; break;
                                    default               : diagnostics?.Add( string.Format( Texte.G_Validate, value.Trim() ) ); break;
                                }
                                break;
                            default                   : diagnostics?.Add( string.Format( Texte.B_NichtErkannt, "GLOBAL" , line ) ); break;
                        }
                }
            }
        }

        return settings;
    }

    /// <summary>"CONST x=..." exactly, not "CONSTANTE ..." and not "TEMPLATErrors ..."</summary>
    private static bool Beginnt( string zeile, string wort ) =>
        zeile.StartsWith( wort, System.StringComparison.OrdinalIgnoreCase )
        && ( zeile.Length == wort.Length || char.IsWhiteSpace( zeile[ wort.Length ] ) );

    // CONST ~~laufende_nummer = "0000"
    private static void InterpretConst( string inhalt, GlobalSettings settings, Diagnosen? diagnostics )
    {
        // The name ends at the first '=', and everything after it, trimmed, is the value.
        int eq = inhalt.IndexOf( '=' );
        if( eq < 0 )
        {
            diagnostics?.Add( string.Format( Texte.G_ConstOhneWert, inhalt ) );
            return;
        }

        string name = inhalt.Substring( 0, eq ).Trim();
        string wert = inhalt.Substring( eq + 1 ).Trim();
        if( !PruefeName( name, "CONST", diagnostics ) ) return;
        // A value that IstVorbelegt reports as a system constant is rejected and nothing is
        // stored.
        if( Systemkonstanten.IstVorbelegt( wert ) )
        {   //a reference to a system constant is not accepted as value
            diagnostics?.Add( string.Format( Texte.G_Verweis, name, wert ) );
            return;
        }

        // A repeated name overwrites the earlier define. Because decoding uses the current
        // settings, CONST ~~b = ~~a takes the value ~~a already holds, if ~~a was defined on an
        // earlier line.
        settings.Defines[ name ] = new DefineEntry { Name = name, Value = DslValue.Decode( wert, settings ) };
    }

    // TEMPLATE ~~name FIELD.NAME.TYPELEN[(DEC)][.ATTRIBUTE][=DEFAULT]
    private static void InterpretTemplate( string inhalt, GlobalSettings settings, Diagnosen? diagnostics )
    {
        // The name ends at the first space character (a tab does not count). With no space the
        // field text is empty, which fails IsFieldLine below.
        int space    = inhalt.IndexOf( ' ' );
        string name  = ( space < 0 ? inhalt : inhalt.Substring( 0, space ) );
        string field = ( space < 0 ? "" : inhalt.Substring( space + 1 ).Trim() );

        if( !PruefeName( name, "TEMPLATE", diagnostics ) ) return;
        if( !FieldSpecParser.IsFieldLine( field ) )
        {
            diagnostics?.Add( string.Format( Texte.G_TemplateOhneFeld, name ) );
            return;
        }

        // A parse error is reported with a "GLOBAL: " prefix and the template is not stored.
        try
        {
            var template = FieldSpecParser.Parse( field, settings );
            // Stored in the same Defines table as constants, with the field default (or "" if
            // there is none) as its value.
            settings.Defines[ name ] = new DefineEntry
            {
                Name = name, Template = template, Value = template.DefaultValue ?? ""
            };
        }
        catch( DslSyntaxException ex )
        {
            diagnostics?.Add( "GLOBAL: " + ex.Message );
        }
    }

    /// <summary>Name must start with '~~', be longer than that and not be a system constant.</summary>
    private static bool PruefeName( string name, string befehl, Diagnosen? diagnostics )
    {
        // "~~" by itself is too short, and a name without the leading tildes is refused.
        if( !name.StartsWith( "~~", System.StringComparison.Ordinal ) || name.Length == 2 )
        {
            diagnostics?.Add( string.Format( Texte.G_NameOhneTilde, befehl, name ) );
            return false;
        }
        if( Systemkonstanten.IstVorbelegt( name ) )
        {
            diagnostics?.Add( string.Format( Texte.G_Vorbelegt, name, befehl ) );
            return false;
        }
        return true;
    }
}
