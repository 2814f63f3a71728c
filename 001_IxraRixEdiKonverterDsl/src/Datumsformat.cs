using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Die Funktion <c>FORMAT-DATE</c>: ein Datum aus einem Format in ein anderes.
///
/// <code>FORMAT-DATE (wert, "DD.MM.CCYY")</code>
/// <code>FORMAT-DATE (wert, "DDMMCCYY", "102")</code>
///
/// Ohne Eingabeformat ist der Wert ein Datum im EDIFACT-Format 102 (<c>CCYYMMDD</c>).
/// Formate setzen sich aus <c>CCYY</c> (oder <c>YYYY</c>), <c>YY</c>, <c>MM</c> und <c>DD</c>
/// mit beliebigen Trennzeichen zusammen; <c>102</c> steht für <c>CCYYMMDD</c>.
/// </summary>
public static class Datumsformat
{
    /// <summary>Jeder Ausdruck, der <c>FORMAT-DATE</c> aufruft, ob richtig geschrieben oder nicht.</summary>
    public static readonly Regex Name = new(@"^FORMAT-DATE(?![A-Za-z0-9_\-])",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// Der vollständige Aufruf. Der Wert reicht bis vor die Formate, darf also selbst Kommas
    /// enthalten (<c>GET_VALUE (2, 1)</c>); die Formate stehen in Anführungszeichen.
    /// </summary>
    public static readonly Regex Aufruf = new(
        @"^FORMAT-DATE\s*\(\s*(?<wert>.+?)\s*,\s*(?:""(?<eingabe>[^""]*)""\s*,\s*)?""(?<ausgabe>[^""]*)""\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>EDIFACT-Datumsformate (Code 2379) und ihre Schreibweise.</summary>
    private static readonly Dictionary<string, string> Codes = new() { [ "102" ] = "CCYYMMDD" };

    private const string Standard = "CCYYMMDD";

    /// <summary>Ob das Format genau einen Tag, einen Monat und ein Jahr nennt.</summary>
    public static bool IstGueltig( string format ) => Muster( format ) != null;

    /// <summary>
    /// Der Wert aus dem Eingabeformat (leer: 102) ins Ausgabeformat. Ein leerer Wert bleibt leer.
    /// </summary>
    /// <exception cref="NotSupportedException">Ein Format ist ungültig.</exception>
    /// <exception cref="InvalidOperationException">Der Wert ist kein Datum im Eingabeformat.</exception>
    public static string Wandle( string wert, string eingabe, string ausgabe )
    {
        var von = Muster( eingabe.Length == 0 ? Standard : eingabe )
            ?? throw new NotSupportedException( string.Format( Texte.FD_Format, eingabe ) );
        var nach = Muster( ausgabe )
            ?? throw new NotSupportedException( string.Format( Texte.FD_Format, ausgabe ) );
        var text = wert.Trim();
        if ( text.Length == 0 ) return "";
        if ( !DateTime.TryParseExact( text, von, CultureInfo.InvariantCulture, DateTimeStyles.None, out var datum ) )
            throw new InvalidOperationException( string.Format( Texte.FD_KeinDatum, text, eingabe.Length == 0 ? "102" : eingabe ) );
        return datum.ToString( nach, CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// Das Format als .NET-Datumsmuster, oder <c>null</c>, wenn es nicht genau je einmal Tag,
    /// Monat und Jahr enthält oder andere Buchstaben oder Ziffern.
    /// </summary>
    private static string? Muster( string format )
    {
        var text = format.Trim().ToUpperInvariant();
        if ( Codes.TryGetValue( text, out var code ) ) text = code;
        var muster = new StringBuilder();
        int tag = 0, monat = 0, jahr = 0;
        for ( int i = 0; i < text.Length; )
        {
            if ( text.AsSpan( i ).StartsWith( "CCYY" ) || text.AsSpan( i ).StartsWith( "YYYY" ) )
            { muster.Append( "yyyy" ); jahr++; i += 4; }
            else if ( text.AsSpan( i ).StartsWith( "YY" ) ) { muster.Append( "yy" ); jahr++; i += 2; }
            else if ( text.AsSpan( i ).StartsWith( "MM" ) ) { muster.Append( "MM" ); monat++; i += 2; }
            else if ( text.AsSpan( i ).StartsWith( "DD" ) ) { muster.Append( "dd" ); tag++; i += 2; }
            else if ( char.IsLetterOrDigit( text[ i ] ) ) return null;
            else { muster.Append( '\\' ).Append( text[ i ] ); i++; }
        }
        return tag == 1 && monat == 1 && jahr == 1 ? muster.ToString() : null;
    }
}
