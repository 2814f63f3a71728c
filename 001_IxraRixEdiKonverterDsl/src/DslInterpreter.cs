using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// <summary>
/// Reads a whole definition file into a <see cref="KonverterDefinition"/>: each section goes to its
/// interpreter, then the checks across sections run. Findings are collected in
/// <see cref="KonverterDefinition.Diagnostics"/>; a definition with findings must not run.
/// </summary>
public class DslInterpreter
{
    /// <summary>Section header <c>::NAME-CONF</c>, read as the store's rewriters read it.</summary>
    private static readonly Regex Kopf = new(@"^\s*::(?<name>[A-Za-z]+)-", RegexOptions.Compiled);

    public KonverterDefinition Interpret( string definitionstext )
    {
        var definition = new KonverterDefinition();
        var diagnostics = definition.Diagnostics;
        var script = Zerlege( definitionstext );

        // GLOBAL comes first: its constants and templates are used by SOURCE and TARGET.
        definition.Global = new GlobalInterpreter().Interpret( Abschnitt( script, "GLOBAL" ), diagnostics );
        definition.Source = new SourceInterpreter().Interpret( Abschnitt( script, "SOURCE" ), definition.Global, diagnostics );
        definition.Target = new TargetInterpreter().Interpret( Abschnitt( script, "TARGET" ), definition.Global, diagnostics );
        if ( definition.Target.Format == Datenformat.Layout )
            definition.Target.Vorlage = LayoutInterpreter.Interpret( script.Find( "LAYOUT" ), definition.Target, definition.Global, diagnostics );
        definition.Link  = new LinkInterpreter().Interpret( script.Find( "LINK" ), diagnostics );
        definition.Start = new RunInterpreter().Interpret( script.Find( "START" ), "START", diagnostics );
        definition.Run   = new RunInterpreter().Interpret( script.Find( "RUN" ), "RUN", diagnostics );
        definition.End   = new RunInterpreter().Interpret( script.Find( "END" ), "END", diagnostics );

        Meldungsvariablen.Pruefe( definition );
        SqlVerweise.Pruefe( definition );
        Zwischentabellen.Pruefe( definition );
        Positionszugriffe.Pruefe( definition );
        // Last, because it passes over assignments on lines that already have a finding.
        Zuweisungsformen.Pruefe( definition );

        definition.Variablen.UnionWith( Laufnamen.Variablen( definition ) );
        return definition;
    }

    /// <summary>A missing section is read as an empty one.</summary>
    private static DslSection Abschnitt( DslScript script, string name ) =>
        script.Find( name ) ?? new DslSection { Name = name };

    /// <summary>Splits the text into its sections; lines before the first header are not read.</summary>
    private static DslScript Zerlege( string text )
    {
        var script = new DslScript();
        DslSection? section = null;
        var zeilen = text.Split( '\n' );
        for ( int i = 0; i < zeilen.Length; i++ )
        {
            var zeile = zeilen[ i ].TrimEnd( '\r' );
            var kopf = Kopf.Match( zeile );
            if ( kopf.Success )
            {
                section = script.GetOrAdd( kopf.Groups[ "name" ].Value );
                continue;
            }
            section?.Rohzeilen.Add( ( zeile, i + 1 ) );
        }
        return script;
    }
}
