using System;
using System.Collections.Generic;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Definition file split into its sections (<c>::NAME-CONF</c>).</summary>
public class DslScript
{
    /// <summary>
    /// Section names are compared case-insensitively, so "::global-CONF" and "::GLOBAL-CONF" are the
    /// same section.
    /// </summary>
    public Dictionary<string, DslSection> Sections { get; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Section by name; is created if missing.</summary>
    public DslSection GetOrAdd( string name )
    {
        // If the name differs only in casing, the existing section is returned and its Name keeps
        // the first spelling.
        if( !Sections.TryGetValue( name, out DslSection? section ) )
        {
            section = new DslSection { Name = name };
            Sections[ name ] = section;
        }

        return section;
    }

    /// <summary>Section by name, <see langword="null"/> if missing.</summary>
    public DslSection? Find( string name ) =>
        Sections.TryGetValue( name, out DslSection? section ) ? section : null;
}
