/*
 * Scans a converter definition's START, RUN and END statements for assignments that read a value
 * by numeric position through GET_VALUE, and records a diagnostic for each one. Nested IF, WHILE
 * and FOR bodies are walked recursively. The walk carries down the segment set by an enclosing IF
 * that compares the record-id field with a single text. When the access fills the whole
 * expression, a group-1 read is reported as reading the segment id, and higher groups get a
 * segment-qualified pattern from Muster as a replacement.
 */
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

/// Der Parser blendet Segmentkennung und Gruppenebene aus (GET_VALUE(1,1)), der Editor
/// führt sie bewusst auf (LTX.VALUE).
public static class Positionszugriffe
{
    public static void Pruefe( KonverterDefinition definition )
    {
        // Unterschieden wird an Gruppen- und Segmentgrenzen; ohne sie gibt es nur Sätze.
        if ( definition.Source.GroupDelimiter.Length == 0 )
            return;

        var kennung = definition.Source.RecordIdField;

        // Each section starts with no known segment, so a segment from one section never reaches
        // another.
        Durchlaufe( definition.Start.Nodes, null, "START", kennung, definition.Diagnostics );
        Durchlaufe( definition.Run.Nodes, null, "RUN", kennung, definition.Diagnostics );
        Durchlaufe( definition.End.Nodes, null, "END", kennung, definition.Diagnostics );
    }

    /// <summary>
    /// Worked example: Muster("LTX", 3, 2) adds one "+*" for group 3 and one "*:" for field 2,
    /// giving "LTX+*+*:VALUE". Groups up to 2 and fields up to 1 add nothing, so Muster("LTX", 2,
    /// 1) is "LTX+VALUE".
    /// </summary>
    public static string Muster( string segment, int gruppe, int feld )
        => segment + string.Concat( Enumerable.Repeat( "+*", Math.Max( 0, gruppe - 2 ) ) )
            + "+" + string.Concat( Enumerable.Repeat( "*:", Math.Max( 0, feld - 1 ) ) ) + "VALUE";

    private static void Durchlaufe( List<IRunNode> anweisungen, string? segment, string sektion, string kennung, Diagnosen befunde )
    {
        foreach ( var anweisung in anweisungen )
        {
            switch ( anweisung )
            {
                case IfNode falls:
                    // Only the true branch gets the condition's segment, since the comparison
                    // holds only there. The false branch keeps the outer segment.
                    Durchlaufe( falls.TrueBranch, Segment( falls.Condition, kennung ) ?? segment, sektion, kennung, befunde );
                    Durchlaufe( falls.FalseBranch, segment, sektion, kennung, befunde );
                    break;
                case WhileNode solange:
                    Durchlaufe( solange.Body, segment, sektion, kennung, befunde );
                    break;
                case ForNode fuer:
                    Durchlaufe( fuer.Body, segment, sektion, kennung, befunde );
                    break;
                case AssignmentNode zuweisung:
                    Pruefe( zuweisung, segment, sektion, kennung, befunde );
                    break;
            }
        }
    }

    private static void Pruefe( AssignmentNode zuweisung, string? segment, string sektion, string kennung, Diagnosen befunde )
    {
        var ausdruck = zuweisung.Expression.Raw;

        // Quick filter before the stricter match. The lookbehind skips names that merely end in
        // GET_VALUE, such as MY_GET_VALUE(.
        if ( !Zugriff.IsMatch( ausdruck ) )
            return;

        var treffer = GanzerZugriff.Match( ausdruck );
        if ( !treffer.Success )
        {
            // GET_VALUE als Teilstück eines Ausdrucks: hier bliebe die Zahl stehen, und die
            // Fassung wäre dennoch scheinbar bereinigt.
            befunde.Add( new Diagnose(
                zuweisung.Zeile,
                string.Format( Texte.P_GetValueVerschachtelt, sektion )
            ) );
            return;
        }

        var hatGruppe = treffer.Groups["gruppe"].Success;
        // The one-argument form GET_VALUE(n) counts as group n, field 1. So GET_VALUE(1) lands in
        // the segment-id case below, while GET_VALUE(3,2) gives group 3, field 2.
        var gruppe = int.Parse( hatGruppe ? treffer.Groups["gruppe"].Value : treffer.Groups["feld"].Value );
        var feld = hatGruppe ? int.Parse( treffer.Groups["feld"].Value ) : 1;

        if ( gruppe == 1 )
        {
            // Group 1 is the segment id itself. The suggestion swaps the whole expression for the
            // record-id field name.
            befunde.Add( new Diagnose(
                zuweisung.Zeile,
                string.Format( Texte.P_Segmentkennung, sektion, ausdruck, kennung )
            )
            {
                Vorschlag = kennung is null ? null : new Ersetzung( ausdruck, kennung )
            } );
            return;
        }

        var hinweis = string.Format( Texte.P_ZaehltStellen, sektion, ausdruck ) + " ";

        // With no segment known from an enclosing IF, the pattern uses the placeholder "XXX" and
        // no replacement is offered.
        if ( segment is null )
        {
            befunde.Add( new Diagnose(
                zuweisung.Zeile,
                hinweis + string.Format( Texte.P_StattdessenOhneSegment, Muster( "XXX", gruppe, feld ) )
            ) );
            return;
        }

        var muster = Muster( segment, gruppe, feld );
        befunde.Add( new Diagnose(
            zuweisung.Zeile,
            hinweis + string.Format( Texte.P_Stattdessen, muster )
        )
        {
            Vorschlag = new Ersetzung( ausdruck, muster )
        } );
    }

    /// Das Segment, das der Segmentvergleich der Bedingung belegt (IF(SEGMENT = "LTX")) —
    /// nur wenn eindeutig eine Kennung vorliegt.
    private static string? Segment( ConditionNode bedingung, string? kennung )
    {
        if ( kennung is null )
            return null;

        // Keeps only parsed equality terms with a text on the right whose left side names the id
        // field. Values are trimmed and upper-cased, so "ltx" and "LTX " merge into one. Two
        // different values, such as "LTX" and "NAD", yield null.
        var vergleiche = bedingung.Terms
            .Where( t => t is { IsUnparsed: false, Operator: "=", RightIsText: true } && IstKennung( t.Left, kennung ) )
            .Select( t => t.Right.Trim().ToUpperInvariant() )
            .Distinct()
            .ToList();

        return vergleiche.Count == 1 ? vergleiche[0] : null;
    }

    private static bool IstKennung( string feld, string kennung )
    {
        // Only the part after the last dot is compared, so "REC.SEGMENT" matches an id field named
        // "SEGMENT".
        var letztes = feld.LastIndexOf( '.' );
        return ( letztes >= 0 ? feld[( letztes + 1 )..] : feld ).Equals( kennung, StringComparison.OrdinalIgnoreCase );
    }

    /// Nur ein Zugriff, der den gesamten Ausdruck einnimmt, wird durch das Muster ersetzt.
    private static readonly Regex GanzerZugriff = new(
        @"^GET_VALUE\s*\(\s*(?:(?<gruppe>\d+)\s*,\s*)?(?<feld>\d+)\s*\)$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled
    );

    private static readonly Regex Zugriff = new(
        @"(?<![A-Za-z0-9_\-])GET_VALUE\s*\(",
        RegexOptions.IgnoreCase | RegexOptions.Compiled
    );
}
