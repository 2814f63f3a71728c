using System;
using System.Text;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Decoding of raw values in the definition: <c>"text"</c>, <c>X"48656C6C6F"</c>, <c>~~name</c>.</summary>
public static class DslValue
{
    /// <summary>Trimmed raw value decoded; empty fields and unknown constants yield the raw value.</summary>
    public static string Decode( string raw, GlobalSettings? global = null )
    {
        string text = raw.Trim();
        if ( text.Length == 0 ) return "";

        // Hex is tried first. X"41" starts with X, so it never counts as quoted text.
        if ( TryDecodeHex( text, out string hex ) ) return hex;
        // Exactly one quote is removed at each end. Inner quotes stay and there is no escaping, so
        // "a"b" yields a"b.
        if ( IstText( text ) ) return text.Substring( 1, text.Length - 1 - 1 );

        // Only names starting with "~~" are looked up. Without settings, or for an unknown name,
        // the name itself is returned.
        if ( text.StartsWith( "~~", StringComparison.Ordinal )
             && global?.TryGetConstant( text, out string? value ) == true )
            return value;

        return text;
    }

    /// <summary>Value is a direct text within quotation marks.</summary>
    public static bool IstText( string text ) =>
        text.Length >= 2 && text[ 0 ] == '"' && text[ text.Length - 1 ] == '"';

    /// <summary>Text within quotation marks without them; otherwise unchanged.</summary>
    public static string OhneAnfuehrungszeichen( string text ) =>
        IstText( text ) ? text.Substring( 1, text.Length - 1 - 1 ) : text;

    /// <summary>
    /// Parts specification in parentheses: "(A B)" yields the content without the outer parentheses.
    /// No parentheses or text after the closing one&#58; the text unchanged; unclosed&#58; <c>null</c>.
    /// </summary>
    public static string? ConcatTeile( string teile )
    {
        var text = teile.Trim();
        if ( !text.StartsWith( '(' ) ) return text;

        bool inText = false;
        // tiefe is the nesting depth. Parentheses inside quoted text are not counted, so ("(" B)
        // yields "(" B.
        int tiefe = 0;
        for ( int i = 0; i < text.Length; i++ )
        {
            switch ( text[ i ] )
            {
                case '"': inText = !inText; break;
                case '(' when !inText: tiefe++; break;
                case ')' when !inText:
                    // The first return to depth 0 decides. "(A)(B)" closes at index 2, not at the
                    // end, so it is returned unchanged.
                    if ( --tiefe == 0 )
                        return i == text.Length - 1
                            ? text.Substring( 1, text.Length - 1 - 1 ).Trim()
                            : text;     //text after the closing parenthesis: unchanged
                    break;
            }
        }
        return null;   //unclosed parentheses
    }

    /// <summary>X"4142" is decoded to the characters with these hex codes.</summary>
    public static bool TryDecodeHex( string raw, out string value )
    {
        // value stays "" on every failed path.
        value = "";
        var text = raw.Trim();
        if ( text.Length < 3 || ( text[ 0 ] != 'X' && text[ 0 ] != 'x' )
             || text[ 1 ] != '"' || text[ text.Length - 1 ] != '"' ) return false;

        // Drops X" and the closing quote: X"4142" gives 4142, which decodes to "AB".
        var hex = text.Substring( 2, text.Length - 3 );
        // An empty or odd-length digit string is rejected rather than padded.
        if ( hex.Length == 0 || hex.Length % 2 != 0 ) return false;

        var builder = new StringBuilder( hex.Length / 2 );
        for ( int i = 0; i < hex.Length; i += 2 )
        {
            if ( !byte.TryParse( hex.AsSpan( i, 2 ),
                                 System.Globalization.NumberStyles.HexNumber,
                                 System.Globalization.CultureInfo.InvariantCulture,
                                 out byte byteValue ) ) return false;
            // Each byte becomes one char with code 0–255 and no text encoding is applied, so X"C4"
            // yields the single char U+00C4.
            builder.Append( (char)byteValue );
        }
        value = builder.ToString();
        return true;
    }
}
