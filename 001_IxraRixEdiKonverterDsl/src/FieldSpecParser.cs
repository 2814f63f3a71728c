/*
 * Turns one field line into a FieldDefinition. Text after the first '=' is decoded as the default
 * value, resolving constants from the given GlobalSettings. The rest is split on dots into three
 * or four parts: part three must match the type, length and decimals pattern, and part four, if
 * present, must be a key of the attribute table. Any malformed part throws DslSyntaxException,
 * quoting the trimmed line.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Parser for a field line: <c>FIELD.NAME.TYPELEN[(DEC)][.ATTRIBUTE][=DEFAULT]</c></summary>
public static class FieldSpecParser
{
    /// <summary>
    /// Anchored: one letter or '-' followed by digits, with optional decimals in parentheses. For
    /// example "N10(2)" gives type N, length 10 and decimals 2, while "-5" gives type "-".
    /// </summary>
    private static readonly Regex TypeSpec = new Regex( @"^(?<typ>[A-Za-z]|-)(?<len>\d+)(?:\((?<dec>\d+)\))?$",
        RegexOptions.Compiled );

    /// <summary>
    /// Keys are matched case-insensitively, so "trim-end" also selects TrailingTruncation.
    /// </summary>
    private static readonly Dictionary<string, FieldAttribute> Attributes = new( StringComparer.OrdinalIgnoreCase )
    {
        [ "F" ]          = FieldAttribute.Fixed,
        [ "TRIM" ]       = FieldAttribute.Variable,
        [ "TRIM-END" ]   = FieldAttribute.TrailingTruncation,
        [ "LEFT" ]       = FieldAttribute.LeftAligned,
        [ "IF-CHANGED" ] = FieldAttribute.OnlyIfFilled
    };

    /// <summary>True if the line starts with the word <c>FIELD.</c> (which is case-insensitive).</summary>
    public static bool IsFieldLine( string line ) =>
        line.StartsWith( "FIELD.", StringComparison.OrdinalIgnoreCase );

    /// <exception cref="DslSyntaxException">Malformed field line.</exception>
    public static FieldDefinition Parse( string line, GlobalSettings? global = null )
    {
        string spec = line;
        string? defaultValue = null;
        // Only the first '=' splits the line, so the default keeps any later '=': with =\"a=b\"
        // the default is a=b.
        int eq = spec.IndexOf( '=' );
        if ( eq >= 0 )
        {
            defaultValue = DslValue.Decode( spec.Substring( eq + 1 ), global );
            spec         = spec.Substring( 0, eq );
        }

        // TrimEntries allows spaces around the dots. The first part (the FIELD word) is not read
        // here.
        var teile = spec.Trim().Split( '.', StringSplitOptions.TrimEntries );
        if ( teile.Length < 3 || teile.Length > 4 )
            throw new DslSyntaxException( string.Format( Texte.F_Ungueltig, line.Trim() ) );

        FieldAttribute attribut = FieldAttribute.Fixed;
        // Without a fourth part the attribute stays Fixed.
        if ( teile.Length == 4 && !Attributes.TryGetValue( teile[ 3 ], out attribut ) )
            throw new DslSyntaxException( string.Format( Texte.F_Attribut, teile[ 3 ], line.Trim() ) );

        var match = TypeSpec.Match( teile[ 2 ] );
        if ( !match.Success )
            throw new DslSyntaxException( string.Format( Texte.F_Typ, teile[ 2 ], line.Trim() ) );

        // The type letter is upper-cased, so "c5" yields type "C". Without a decimals group,
        // Decimals is 0.
        return new FieldDefinition
        {
            Name     = teile[ 1 ],
            Type     = match.Groups[ "typ" ].Value.ToUpperInvariant(),
            Length   = int.Parse( match.Groups[ "len" ].Value ),
            Decimals = match.Groups[ "dec" ].Success ? int.Parse( match.Groups[ "dec" ].Value ) : 0,
            Attribute = attribut,
            DefaultValue = defaultValue
        };
    }
}

/// <summary>Invalid DSL specification in a definition file.</summary>
public class DslSyntaxException : Exception
{
    public DslSyntaxException( string message ) : base( message ) { }
}
