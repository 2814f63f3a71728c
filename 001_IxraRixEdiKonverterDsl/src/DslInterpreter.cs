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

    private static readonly string[] Abschnitte = ["GLOBAL", "SOURCE", "TARGET", "LAYOUT", "LINK", "START", "RUN", "END"];

    public KonverterDefinition Interpret( string definitionstext )
    {
        var definition = new KonverterDefinition();
        var diagnostics = definition.Diagnostics;
        var script = Zerlege( definitionstext, diagnostics );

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

    /// <summary>
    /// Splits the text into its sections. Lines before the first header may only be comments or
    /// blank; an unknown section is reported at its header and its lines are not read.
    /// </summary>
    private static DslScript Zerlege( string text, Diagnosen diagnostics )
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
                var name = kopf.Groups[ "name" ].Value;
                section = script.GetOrAdd( name );
                if ( !Abschnitte.Contains( name, StringComparer.OrdinalIgnoreCase ) )
                {
                    diagnostics.Zeile = i + 1;
                    diagnostics.Add( string.Format( Texte.D_AbschnittUnbekannt, zeile.Trim(), string.Join( ", ", Abschnitte ) ) );
                }
                continue;
            }
            if ( section != null )
                section.Rohzeilen.Add( ( zeile, i + 1 ) );
            else if ( zeile.Trim().Length > 0 && !zeile.TrimStart().StartsWith( '*' ) )
            {
                diagnostics.Zeile = i + 1;
                diagnostics.Add( string.Format( Texte.D_OhneAbschnitt, zeile.Trim() ) );
            }
        }
        return script;
    }
}
