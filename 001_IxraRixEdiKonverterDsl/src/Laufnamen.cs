/*
 * Collects the names a conversion definition works with, compared case-insensitively and by their
 * part after the last dot. Bekannte gathers the short names of target record fields, source fields
 * and temp-table fields. It adds assignment targets, increased variables and named loop variables
 * from START, RUN and END, reaching nested statements through Alle. Variablen removes the field
 * names from that set, leaving names that only statements introduce.
 */
using System.Collections.Generic;
using System.Linq;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>Names used in the fields and in the START, RUN and END parts.</summary>
internal static class Laufnamen
{
    public static HashSet<string> Bekannte( KonverterDefinition definition )
    {
        var known = new HashSet<string>( System.StringComparer.OrdinalIgnoreCase );
        foreach( var field in definition.Target.Records.SelectMany( satz => satz.Fields )
                              .Concat( definition.Source.Fields )
                              .Concat( definition.Source.TempTables.SelectMany( tabelle => tabelle.Fields ) ) )
            known.Add( Kurz( field.Name ) );

        // Alle flattens nested IF, WHILE and FOR bodies, so assignments inside branches and loops
        // count too.
        foreach( var node in Teile( definition ).SelectMany( teil => Alle( teil.Inhalt.Nodes ) ) )
            switch( node )
            {
                case AssignmentNode zuweisung:  known.Add( Kurz( zuweisung.Target ) );   break;
                case IncreaseNode erhoehung:    known.Add( Kurz( erhoehung.Variable ) ); break;
                // A FOR without a loop variable adds nothing.
                case ForNode fuer when fuer.Variable.Length > 0:
                                        known.Add( Kurz( fuer.Variable ) ); break;
            }
        return known;
    }

    public static HashSet<string> Variablen( KonverterDefinition definition )
    {
        // A name that is both a field and an assignment target is removed here too: with field
        // MENGE, assigning SATZ.MENGE leaves nothing, while ZAEHLER stays.
        var variables = Bekannte( definition );
        foreach( var feld in definition.Target.Records.SelectMany( satz => satz.Fields )
                             .Concat( definition.Source.Fields )
                             .Concat( definition.Source.TempTables.SelectMany( tabelle => tabelle.Fields ) ) )
            variables.Remove( Kurz( feld.Name ) );
        return variables;
    }

    /// <summary>All parts: START, RUN and END in order.</summary>
    public static IReadOnlyList<(string Name, RunDefinition Inhalt)> Teile( KonverterDefinition definition ) =>
        new[] { ( "START", definition.Start ), ( "RUN", definition.Run ), ( "END", definition.End ) };

    /// <summary>Field name without prefix (<c>X.Y</c> -> <c>Y</c>).</summary>
    public static string Kurz( string name )
    {
        // The dot must lie strictly inside the name: "A.B.C" gives "C", but ".C" and "C." are
        // returned unchanged.
        int dot = name.LastIndexOf( '.' );
        return dot > 0 && dot < name.Length - 1 ? name.Substring( dot + 1 ) : name;
    }

    /// <summary>
    /// Depth-first and lazy: each statement is yielded before its nested ones, and an IF yields its
    /// true branch before its false branch.
    /// </summary>
    public static IEnumerable< IRunNode > Alle( IEnumerable< IRunNode > anweisungen )
    {
        foreach( var anweisung in anweisungen )
        {
            yield return anweisung;
            var koerper = anweisung switch
            {
                IfNode   wenn   => wenn.TrueBranch.Concat( wenn.FalseBranch ),
                WhileNode  solange => solange.Body,
                ForNode fuer => fuer.Body,
                _ => System.Array.Empty<IRunNode>()
            };
            foreach( var innen in Alle( koerper ) ) yield return innen;
        }
    }
}
