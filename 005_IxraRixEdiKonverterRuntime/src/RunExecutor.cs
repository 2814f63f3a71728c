/*
 * Runs a parsed run's node tree against one message and leaves its results in variables, work
 * tables, warning and error lists, and the callbacks for WRITE and target changes. A caller builds
 * it with a field reader, sets the optional hooks (paths, groups, segment text, SQL reader,
 * output), calls LegeTabellenAn before any statement that names a table, then calls Execute. Every
 * statement reads and writes one shared variable dictionary whose keys are shortened by
 * Schluessel, so dotted names and bare names share a slot. Assignment expressions are classified
 * once per exact text by Erkenne and cached, then evaluated against the current variables on each
 * execution.
 */
using System.Globalization;
using System.Text;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
///     Executes a DSL run against one EDIFACT message: branches/loops run the
///     node tree, assignments store values in variables, WRITE nodes are
///     handed to the owner for output.
/// </summary>
public class RunExecutor
{
    /// <summary>
    /// Reads a source field by number; used for field references that carry no group number.
    /// </summary>
    private readonly Func<int, string> _getField;
    private readonly GlobalSettings _global;
    private readonly Func<DateTime> _now;
    /// <summary>
    /// Parsed character sets by name, filled on first use from _global.CharSets and kept for the
    /// executor's lifetime.
    /// </summary>
    private readonly Dictionary<string, CharacterSet> _zeichensaetze = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Keys are always the Schluessel form, compared case-insensitively, so "SEG.FELD", "feld" and
    /// "FELD" all address one variable.
    /// </summary>
    private readonly Dictionary<string, object?> _vars = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Each row is an array in the field order of its definition; INSERT, WHILE and SQL-LINK all
    /// rely on that column order.
    /// </summary>
    private readonly Dictionary<string, (TempTableDefinition Definition, List<object?[]> Rows)> _tabellen = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The clock is injectable so date and time expressions give repeatable output; without one the
    /// local time is used.
    /// </summary>
    public RunExecutor(Func<int, string> getField, GlobalSettings? global = null, Func<DateTime>? now = null)
    {
        _getField = getField;
        _global = global ?? new GlobalSettings();
        _now = now ?? (() => DateTime.Now);
    }

    /// <summary>Wandelt den Anfangswert jeder Tabellenspalte, bevor er gesetzt wird.</summary>
    public Func<string, string> Vorbelegung { get; set; } = wert => wert;

    /// <summary>The message's declared delimiters.</summary>
    public IReadOnlyList<string> Trennzeichen { get; set; } = [];

    /// <summary>
    ///     Dezimalzeichen, mit dem Zahlen der Quellnachricht gelesen werden. Der
    ///     Vorgabewert ist der Punkt.
    /// </summary>
    public char QuellDezimalzeichen { get; set; } = '.';

    /// <summary>Freigabezeichen of the delimiter set in effect.</summary>
    public char? Freigabezeichen { get; set; }

    /// <summary>
    ///     Provides the field of a named group: group number, field number;
    ///     null when absent.
    /// </summary>
    public Func<int, int, string?>? GruppenFeld { get; set; }

    /// <summary>
    ///     Provides the value at a path; null when the message lacks it.
    /// </summary>
    public Func<string, string?>? Wegwert { get; set; }

    /// <summary>Warnungen issued with WARNING.</summary>
    public List<string> Warnungen { get; } = [];

    /// <summary>Fehlermeldungen issued with ERROR.</summary>
    public List<string> Anwenderfehler { get; } = [];

    /// <summary>Trefferzahlen jeder IF-Anweisung im Ablauf (wahr, falsch).</summary>
    public Dictionary<IfNode, (int True, int False)> IfZaehler { get; } = [];

    /// <summary>
    ///     Höchstzahl der Durchläufe einer FOR-Schleife; reaching it aborts the
    ///     run — the loop cannot end.
    /// </summary>
    public const int HoechstensDurchlaeufe = 100000;

    /// <summary>
    /// Cache from raw expression text to its classification; ordinal keys mean texts differing only
    /// in case are classified separately.
    /// </summary>
    private readonly Dictionary<string, Ausdruck> _ausdruecke = new(StringComparer.Ordinal);
    /// <summary>
    /// Becomes true only after a successful target change and is never cleared here, so a second
    /// change on the same executor throws.
    /// </summary>
    private bool _zielGewechselt;

    /// <summary>Called per WRITE statement.</summary>
    public Action<WriteNode>? OnWriteSegment { get; set; }

    /// <summary>Protocol hook; null outside a documented run.</summary>
    public Ablaufrekorder? Rekorder { get; set; }

    /// <summary>
    ///     Called per target change with the name of the new target.
    /// </summary>
    public Action<string>? OnChangeTarget { get; set; }

    /// <summary>Belegt die Tabellen des Laufs vor.</summary>
    public void LegeTabellenAn(IEnumerable<TempTableDefinition> tabellen)
    {
        // A table declared again replaces the earlier one with no rows; each field variable then
        // gets its initial value, and fields of different tables with the same shortened name
        // share one variable.
        foreach (var tabelle in tabellen)
        {
            _tabellen[tabelle.Name] = (tabelle, []);
            SetzeZurueck(tabelle);
        }
    }

    /// <summary>Anzahl der Zeilen einer Arbeitstabelle; 0 unbekannt.</summary>
    public int Zeilen(string tabelle)
        => _tabellen.TryGetValue(tabelle, out var inhalt) ? inhalt.Rows.Count : 0;

    /// <summary>
    /// Formats numbers with the invariant culture, so decimal 3.5 becomes "3.5" whatever the
    /// current culture is; null becomes "".
    /// </summary>
    public static string Text(object? wert)
        => wert switch
        {
            null => "",
            string text => text,
            IFormattable formatierbar => formatierbar.ToString(null, CultureInfo.InvariantCulture),
            _ => wert.ToString() ?? ""
        };

    public void SetVar(string name, object? value)
    {
        // The recorder sees the shortened key, not the name as written.
        var schluessel = Schluessel(name);
        _vars[schluessel] = value;
        Rekorder?.Gesetzt(schluessel, value);
    }

    /// <summary>
    /// Snapshot of every variable as text; later changes do not affect the returned dictionary.
    /// </summary>
    public IReadOnlyDictionary<string, string> Felder()
        => _vars.ToDictionary(v => v.Key, v => Text(v.Value), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns null both for an unknown name and for a stored null; HasVar tells them apart.
    /// </summary>
    public object? GetVar(string name)
        => _vars.TryGetValue(Schluessel(name), out var wert) ? wert : null;

    public bool HasVar(string name) => _vars.ContainsKey(Schluessel(name));

    /// <summary>
    /// Keeps the text after the last dot unless the dot is the first or last character: "A.B.C"
    /// gives "C", ".X" and "X." stay as written.
    /// </summary>
    private static string Schluessel(string name)
    {
        var punkt = name.LastIndexOf('.');
        return punkt <= 0 || punkt >= name.Length - 1 ? name : name[(punkt + 1)..];
    }

    public void Execute(RunDefinition run) => ExecuteNodes(run.Nodes);

    /// <summary>
    /// Runs nodes in order; IF, WHILE and FOR are left out of the first recorder call because they
    /// record themselves together with their outcome. A node type with no case does nothing.
    /// </summary>
    private void ExecuteNodes(List<IRunNode> nodes)
    {
        foreach (var node in nodes)
        {
            if (node is not (IfNode or WhileNode or ForNode))
            {
                Rekorder?.Anweisung(node, null);
            }

            switch (node)
            {
                case AssignmentNode zuweisung:
                    ExecuteAssignment(zuweisung);
                    break;
                case WriteNode schreiben:
                    OnWriteSegment?.Invoke(schreiben);
                    break;
                case IncreaseNode erhoehen:
                    // A missing or non-numeric value counts as 0, and the sum is stored as
                    // decimal: a variable holding "7" increased by 1 becomes 8.
                    SetVar(erhoehen.Variable, ToNumber(GetVar(erhoehen.Variable)) + (decimal)erhoehen.Amount);
                    break;
                case InsertNode einfuegen:
                    Einfuegen(einfuegen);
                    break;
                case SqlLinkNode abfrage:
                    VerknuepfeSql(abfrage);
                    break;
                case WhileNode solange:
                    Durchlaufe(solange);
                    break;
                case ForNode schleife:
                    Durchlaufe(schleife);
                    break;
                case ChangeTargetNode wechsel:
                    WechsleZiel(wechsel);
                    break;
                case IfNode wenn:
                    // The recorder receives the outcome label before the chosen branch runs.
                    var wahr = Evaluate(wenn.Condition);
                    Rekorder?.Anweisung(wenn, wahr ? Texte.L_Wahr : Texte.L_Falsch);
                    // A node not yet counted starts at (0, 0).
                    var (treffer, fehl) = IfZaehler.GetValueOrDefault(wenn);
                    IfZaehler[wenn] = wahr ? (treffer + 1, fehl) : (treffer, fehl + 1);
                    ExecuteNodes(wahr ? wenn.TrueBranch : wenn.FalseBranch);
                    break;
                // WARNING and ERROR only collect their text and the run continues; any other call
                // throws.
                case CallNode aufruf when aufruf.Name.Equals("WARNING", StringComparison.OrdinalIgnoreCase):
                    Warnungen.Add(Protokolltext(aufruf));
                    break;
                case CallNode aufruf when aufruf.Name.Equals("ERROR", StringComparison.OrdinalIgnoreCase):
                    Anwenderfehler.Add(Protokolltext(aufruf));
                    break;
                case CallNode aufruf:
                    throw new NotSupportedException(string.Format(Texte.L_NochNichtAusgefuehrt, aufruf.Raw));
                case UnknownNode unbekannt:
                    throw new NotSupportedException(string.Format(Texte.L_Unverstanden, unbekannt.Raw));
            }
        }
    }

    /// <summary>
    /// Resets the shared variables, not the stored rows, so a reset is visible everywhere those
    /// names are read.
    /// </summary>
    private void SetzeZurueck(TempTableDefinition tabelle)
    {
        foreach (var feld in tabelle.Fields)
        {
            SetVar(feld.Name, Vorbelegung(feld.InitialValue));
        }
    }

    /// <summary>
    /// Throws for a table that LegeTabellenAn did not declare.
    /// </summary>
    private (TempTableDefinition Definition, List<object?[]> Rows) Tabelle(string name)
        => _tabellen.TryGetValue(name, out var inhalt)
            ? inhalt
            : throw new InvalidOperationException(string.Format(Texte.L_TabelleFehlt, name));

    /// <summary>
    /// Stores the current variable values as they are (numbers stay numbers) in the definition's
    /// field order.
    /// </summary>
    private void Einfuegen(InsertNode einfuegen)
    {
        var (definition, zeilen) = Tabelle(einfuegen.Table);
        zeilen.Add(definition.Fields.Select(feld => GetVar(feld.Name)).ToArray());
        // Unless NO-INIT is given, the fields are reset afterwards, so the next row starts from the
        // initial values.
        if (!einfuegen.NoInit)
        {
            // With NO-INIT the current values stay, so the next row starts from this row's values.
            SetzeZurueck(definition);
        }
    }

    /// <summary>
    /// The row count is taken once before the loop, so rows appended by the body are not visited;
    /// each pass loads one row into the field variables and then runs the body.
    /// </summary>
    private void Durchlaufe(WhileNode solange)
    {
        var (definition, zeilen) = Tabelle(solange.Table);
        var anzahl = zeilen.Count;
        if (anzahl == 0)
        {
            Rekorder?.Anweisung(solange, Texte.L_KeineZeilen);
        }

        for (var zeile = 0; zeile < anzahl; zeile++)
        {
            Rekorder?.Anweisung(solange, $"Zeile {zeile + 1} von {anzahl}");
            for (var spalte = 0; spalte < definition.Fields.Count; spalte++)
            {
                // A null column becomes "", so the field variable exists and reads as empty text.
                SetVar(definition.Fields[spalte].Name, zeilen[zeile][spalte] ?? "");
            }

            ExecuteNodes(solange.Body);
        }
    }

    /// <summary>Besorgt für SQL-LINK die Zeilen; der Aufrufer öffnet die Datenbank.</summary>
    public ISqlLeser? SqlLeser { get; set; }

    /// <summary>
    /// Checks the query text first, then requires a reader; the result must have exactly as many
    /// columns as the table has fields before it replaces the table's rows.
    /// </summary>
    private void VerknuepfeSql(SqlLinkNode abfrage)
    {
        var (definition, zeilen) = Tabelle(abfrage.Table);
        var zerlegung = SqlAbfrage.Zerlege(abfrage.Abfrage);
        if (zerlegung.Befund is { } befund)
        {
            throw new InvalidOperationException(
                string.Format(Texte.L_SqlUnzulaessig, abfrage.Table, befund));
        }

        if (SqlLeser is null)
        {
            throw new InvalidOperationException(
                string.Format(Texte.L_SqlOhneVerbindung, abfrage.Table));
        }

        // Parameter values follow the order of the placeholders found in the query.
        var parameter = zerlegung.Platzhalter.Select(Parameterwert).ToList<object>();
        var ergebnis = SqlLeser.Lies(new SqlAnfrage(abfrage.Table, zerlegung.Text, parameter));
        if (ergebnis.Spalten != definition.Fields.Count)
        {
            throw new InvalidOperationException(
                string.Format(Texte.L_SqlSpalten, abfrage.Table, ergebnis.Spalten, definition.Fields.Count));
        }

        // All earlier rows, including inserted ones, are discarded before the result rows are
        // added.
        zeilen.Clear();
        zeilen.AddRange(ergebnis.Zeilen);
        Rekorder?.Ergebnis(string.Format(Texte.L_SqlZeilen, zeilen.Count));
    }

    /// <summary>
    /// Constants starting with "~~" come from the global settings, "" when absent; numeric
    /// variables are passed as numbers, anything else (an unknown name included) as text.
    /// </summary>
    private object Parameterwert(string name)
    {
        if (name.StartsWith("~~", StringComparison.Ordinal))
        {
            return _global.TryGetConstantZurLaufzeit(name, out var inhalt) ? inhalt : "";
        }

        var wert = GetVar(name);
        return wert is long or int or decimal ? wert : Text(wert);
    }

    /// <summary>
    /// The start value is set once, the condition is checked before every pass, and the step is
    /// resolved again after each pass, so a variable step may change during the loop. Start 1,
    /// condition on the variable &lt;= 3, step 1: passes with 1, 2 and 3, then 4 fails and "Ende"
    /// is recorded.
    /// </summary>
    private void Durchlaufe(ForNode schleife)
    {
        SetVar(schleife.Variable, ToNumber(Resolve(schleife.Start)));
        for (var durchlaeufe = 0; Evaluate(schleife.Condition); durchlaeufe++)
        {
            Rekorder?.Anweisung(schleife, schleife.Variable + " = " + Text(GetVar(schleife.Variable)));
            // The check comes after recording and before the body, so exactly
            // HoechstensDurchlaeufe passes run and the next true condition throws.
            if (durchlaeufe == HoechstensDurchlaeufe)
            {
                throw new InvalidOperationException(
                    string.Format(Texte.L_EndlosFor, schleife.Raw, schleife.Zeile, HoechstensDurchlaeufe));
            }
            ExecuteNodes(schleife.Body);
            var schritt = ToNumber(Resolve(schleife.Schritt));
            SetVar(schleife.Variable, ToNumber(GetVar(schleife.Variable)) + (schleife.Abwaerts ? -schritt : schritt));
        }

        Rekorder?.Anweisung(schleife, "Ende");
    }

    /// <summary>
    /// Allowed once per executor; an unquoted value is resolved and made file-safe, a quoted one is
    /// kept as written.
    /// </summary>
    private void WechsleZiel(ChangeTargetNode wechsel)
    {
        if (_zielGewechselt)
        {
            throw new InvalidOperationException(Texte.L_ChangeZweimal);
        }

        var name = Resolve(wechsel.Value);
        // Anführungszeichen markieren den wörtlichen Text: dann bleibt der Name, wie geschrieben.
        if (!wechsel.Value.TrimStart().StartsWith('"'))
        {
            name = Ausgabename.Dateisicher(name);
        }

        // A name that is blank after conversion throws before the flag is set, so a later change
        // may still follow.
        if (name.Trim().Length == 0)
        {
            throw new InvalidOperationException(string.Format(Texte.L_ChangeKeinName, wechsel.Value));
        }

        // The flag is set before the handler runs, so an exception from the handler still blocks a
        // second change.
        _zielGewechselt = true;
        OnChangeTarget?.Invoke(name.Trim());
    }

    /// <summary>
    /// A missing path value leaves the target as it was, set earlier or still unset.
    /// </summary>
    private void LiesWeg(string ziel, string weg)
    {
        if (Wegwert?.Invoke(weg) is { } wert)
        {
            SetVar(ziel, wert);
        }
    }

    /// <summary>
    /// Compares shortened keys case-insensitively: "X.ABC" and "abc" count as the same name.
    /// </summary>
    private static bool Gleichnamig(string a, string b)
        => Schluessel(a).Equals(Schluessel(b), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Supplies the raw segment text for pattern reads; without it the pattern reads from "".
    /// </summary>
    public Func<string>? Satz { get; set; }
    private static readonly System.Text.RegularExpressions.Regex GetField = Zuweisungsformen.GetValue;

    private static readonly System.Text.RegularExpressions.Regex Concat = Zuweisungsformen.Concat;

    private static readonly System.Text.RegularExpressions.Regex Calculate = Zuweisungsformen.Calculate;

    private static readonly System.Text.RegularExpressions.Regex DateCall = Zuweisungsformen.Datum;

    private static readonly System.Text.RegularExpressions.Regex CheckDigit = Zuweisungsformen.Pruefziffer;
    private static readonly System.Text.RegularExpressions.Regex Len = Zuweisungsformen.Laenge;
    private static readonly System.Text.RegularExpressions.Regex Translate = Zuweisungsformen.Umsetzung;
    private static readonly System.Text.RegularExpressions.Regex Remove = Zuweisungsformen.Entfernen;
    private static readonly System.Text.RegularExpressions.Regex TimeCall = Zuweisungsformen.Zeit;

    internal static readonly System.Text.RegularExpressions.Regex Substring = Zuweisungsformen.Teilstueck;

    /// <summary>
    /// Cheap pre-test for a dot or an opening bracket before the fuller path check at the first
    /// path branch.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex WegAusdruck = new(@"[.\[]", System.Text.RegularExpressions.RegexOptions.Compiled);

    /// <summary>Einordnung einer Ausdrucksform, einmal je Ausdruckstext erkannt.</summary>
    private sealed record Ausdruck(Ausdrucksform Form, System.Text.RegularExpressions.Match? Treffer = null, object? Wert = null);

    /// <summary>
    /// Rest means none of the fixed forms matched; such expressions are resolved at each execution
    /// against variables, patterns and paths.
    /// </summary>
    private enum Ausdrucksform { Quellfeld, Fest, Konstante, Verkettung, Rechnung, Datum, Datumsumstellung, Zeit, Pruefziffer, Laenge, Umsetzung, Entfernen, Teilstueck, Rest }

    /// <summary>
    /// Forms are tried in a fixed order and the first match wins, so a source-field reference beats
    /// quoted text and an integer literal beats the function forms. Classification depends only on
    /// the text, which is why it can be cached; everything that depends on variables is evaluated
    /// later.
    /// </summary>
    private Ausdruck Erkenne(string expr)
    {
        if (_ausdruecke.TryGetValue(expr, out var zwischengespeichert))
        {
            return zwischengespeichert;
        }

        Ausdruck erkannt;
        if (GetField.Match(expr) is { Success: true } treffer)
        {
            erkannt = new Ausdruck(Ausdrucksform.Quellfeld, treffer);
        }
        else if (DslValue.IstText(expr))
        {
            // Only the surrounding quotes are removed: "AB" in quotes stores AB.
            erkannt = new Ausdruck(Ausdrucksform.Fest, Wert: expr[1..^1]);
        }
        else if (DslValue.TryDecodeHex(expr, out var hexWert))
        {
            erkannt = new Ausdruck(Ausdrucksform.Fest, Wert: hexWert);
        }
        else if (expr.Equals("EMPTY", StringComparison.OrdinalIgnoreCase))
        {
            erkannt = new Ausdruck(Ausdrucksform.Fest, Wert: "");
        }
        else if (expr.StartsWith("~~", StringComparison.Ordinal))
        {
            erkannt = new Ausdruck(Ausdrucksform.Konstante);
        }
        else if (long.TryParse(expr, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ziffern))
        {
            // Integer literals are stored as long, so "007" stores 7 and reads back as "7".
            erkannt = new Ausdruck(Ausdrucksform.Fest, Wert: ziffern);
        }
        else if (Concat.Match(expr) is { Success: true } verkettung)
        {
            // The parts come from DslValue.ConcatTeile, or from the raw group when that returns
            // null, and are split on whitespace outside quotes; each part is resolved when the
            // assignment runs.
            erkannt = new Ausdruck(Ausdrucksform.Verkettung, Wert: Zerlege(DslValue.ConcatTeile(verkettung.Groups["teile"].Value)
                                                                          ?? verkettung.Groups["teile"].Value).ToList());
        }
        else if (Calculate.Match(expr) is { Success: true } rechnung)
        {
            // Tokens are prepared once here; the raw text is passed on only for error messages.
            erkannt = new Ausdruck(Ausdrucksform.Rechnung, rechnung, Tokenisiere(rechnung.Groups["ausdruck"].Value));
        }
        else if (DateCall.Match(expr) is { Success: true } datum)
        {
            erkannt = new Ausdruck(Ausdrucksform.Datum, datum);
        }
        else if (Datumsformat.Aufruf.Match(expr) is { Success: true } umstellung)
        {
            erkannt = new Ausdruck(Ausdrucksform.Datumsumstellung, umstellung);
        }
        else if (TimeCall.Match(expr) is { Success: true } zeit)
        {
            erkannt = new Ausdruck(Ausdrucksform.Zeit, zeit);
        }
        else if (CheckDigit.Match(expr) is { Success: true } pruefziffer)
        {
            erkannt = new Ausdruck(Ausdrucksform.Pruefziffer, pruefziffer);
        }
        else if (Len.Match(expr) is { Success: true } laenge)
        {
            erkannt = new Ausdruck(Ausdrucksform.Laenge, laenge);
        }
        else if (Translate.Match(expr) is { Success: true } umsetzung)
        {
            erkannt = new Ausdruck(Ausdrucksform.Umsetzung, umsetzung);
        }
        else if (Remove.Match(expr) is { Success: true } entfernen)
        {
            erkannt = new Ausdruck(Ausdrucksform.Entfernen, entfernen);
        }
        else if (Substring.Match(expr) is { Success: true } teilstueck)
        {
            erkannt = new Ausdruck(Ausdrucksform.Teilstueck, teilstueck);
        }
        else
        {
            erkannt = new Ausdruck(Ausdrucksform.Rest);
        }

        _ausdruecke[expr] = erkannt;
        return erkannt;
    }

    /// <summary>
    /// Dispatches on the cached form; each branch stores its result and returns, and only Rest, or
    /// a "~~" constant that is not defined, goes on to the path, variable and pattern steps.
    /// </summary>
    private void ExecuteAssignment(AssignmentNode zuweisung)
    {
        var ausdruck = zuweisung.Expression.Raw;
        var form = Erkenne(ausdruck);
        var treffer = form.Treffer;
        if (form.Form == Ausdrucksform.Quellfeld)
        {
            SetVar(zuweisung.Target, Quellfeld(treffer!));
            return;
        }

        if (form.Form == Ausdrucksform.Fest)
        {
            SetVar(zuweisung.Target, form.Wert);
            return;
        }

        // An undefined constant is not an error here; it falls through to the later steps and
        // throws at the end if none of them applies.
        if (form.Form == Ausdrucksform.Konstante && _global.TryGetConstantZurLaufzeit(ausdruck, out var wert))
        {
            SetVar(zuweisung.Target, wert);
            return;
        }

        if (form.Form == Ausdrucksform.Verkettung)
        {
            SetVar(zuweisung.Target, Verkette((List<string>)form.Wert!));
            return;
        }

        if (form.Form == Ausdrucksform.Rechnung)
        {
            SetVar(zuweisung.Target, Rechne(treffer!.Groups["ausdruck"].Value, (List<string>)form.Wert!));
            return;
        }

        if (form.Form == Ausdrucksform.Datum)
        {
            SetVar(zuweisung.Target, Tagesdatum(treffer!.Groups["format"].Value));
            return;
        }

        if (form.Form == Ausdrucksform.Datumsumstellung)
        {
            SetVar(zuweisung.Target, Datumsformat.Wandle(Teilwert(treffer!.Groups["wert"].Value),
                treffer.Groups["eingabe"].Value, treffer.Groups["ausgabe"].Value));
            return;
        }

        if (form.Form == Ausdrucksform.Zeit)
        {
            SetVar(zuweisung.Target, Tageszeit(treffer!.Groups["format"].Value));
            return;
        }

        // Non-digits are dropped before the check digit is computed: "40-12 345" becomes
        // "4012345"; no digits at all stores "".
        if (form.Form == Ausdrucksform.Pruefziffer)
        {
            var ziffern = new string(Resolve(treffer!.Groups["wert"].Value).Where(char.IsDigit).ToArray());
            SetVar(zuweisung.Target, ziffern.Length == 0 ? "" : Gln.Pruefziffer(ziffern).ToString(CultureInfo.InvariantCulture));
            return;
        }

        if (form.Form == Ausdrucksform.Laenge)
        {
            // Stores the length as an int, so later arithmetic and comparisons treat it as a
            // number.
            SetVar(zuweisung.Target, Teilwert(treffer!.Groups["wert"].Value).Length);
            return;
        }

        // The converted value is the target's own current value; the expression supplies only the
        // source and target character set names.
        if (form.Form == Ausdrucksform.Umsetzung)
        {
            SetVar(zuweisung.Target, Konvertiere(Text(GetVar(zuweisung.Target)),
                treffer!.Groups["quelle"].Value, treffer.Groups["ziel"].Value));
            return;
        }

        if (form.Form == Ausdrucksform.Entfernen)
        {
            // Passing no target set to the converter is what distinguishes removal from
            // conversion.
            SetVar(zuweisung.Target, Konvertiere(Text(GetVar(zuweisung.Target)), treffer!.Groups["quelle"].Value, null));
            return;
        }

        if (form.Form == Ausdrucksform.Teilstueck)
        {
            var start = int.Parse(treffer!.Groups["start"].Value, CultureInfo.InvariantCulture);
            var laenge = int.Parse(treffer.Groups["laenge"].Value, CultureInfo.InvariantCulture);
            // Start and length are decimal digits matched by the pattern, and the value may be a
            // source field or anything Resolve accepts.
            SetVar(zuweisung.Target, Teilstueck(Teilwert(treffer.Groups["wert"].Value), start, laenge, ausdruck));
            return;
        }

        // Runs before the variable lookup, so a path-shaped expression reads from the message even
        // when a variable with its shortened name exists.
        if (Wegwert is not null && WegAusdruck.IsMatch(ausdruck) && Weg.SiehtAusWieWeg(ausdruck))
        {
            LiesWeg(zuweisung.Target, ausdruck);
            return;
        }

        // With a path reader, copying a variable onto its own shortened name is skipped, so the
        // expression can still be read by pattern or path.
        if (HasVar(ausdruck) && !(Wegwert is not null && Gleichnamig(ausdruck, zuweisung.Target)))
        {
            SetVar(zuweisung.Target, GetVar(ausdruck));
            return;
        }

        // A matched pattern always ends the assignment; a failed read leaves the target unchanged.
        var zeichengenau = Muster.Aufruf.Match(ausdruck);
        if (zeichengenau is { Success: true })
        {
            if (Muster.Lies(Satz?.Invoke() ?? "", zeichengenau.Groups["muster"].Value,
                    zeichengenau.Groups["rest"].Value, Trennzeichen, Freigabezeichen, out var wert1))
            {
                SetVar(zuweisung.Target, wert1);
            }

            return;
        }

        // Second path check without the dot or bracket requirement, reached only after variables
        // and patterns did not apply.
        if (Wegwert is not null && Weg.SiehtAusWieWeg(ausdruck))
        {
            LiesWeg(zuweisung.Target, ausdruck);
            return;
        }

        // Anything still unrecognised stops the run.
        throw new NotSupportedException(string.Format(Texte.L_AusdruckNichtAusgewertet, zuweisung.Target, ausdruck));
    }

    /// <summary>
    /// Start is 1-based and below 1 throws; a start past the end gives "", and the length is
    /// clamped: "ABCDEF", start 3, length 10 gives "CDEF".
    /// </summary>
    private static string Teilstueck(string text, int start, int laenge, string ausdruck)
    {
        if (start < 1)
        {
            throw new InvalidOperationException(string.Format(Texte.L_SubstringStart, start, ausdruck));
        }

        return start > text.Length ? "" : text.Substring(start - 1, Math.Min(laenge, text.Length - start + 1));
    }

    /// <summary>
    /// A source-field reference is read from the message; anything else goes through Resolve.
    /// </summary>
    private string Teilwert(string ausdruck)
    {
        return GetField.Match(ausdruck) is { Success: true } treffer ? Quellfeld(treffer) : Resolve(ausdruck);
    }

    /// <summary>
    /// With a group number the group reader is used, giving "" when no reader is set or it returns
    /// null; otherwise the plain field reader.
    /// </summary>
    private string Quellfeld(System.Text.RegularExpressions.Match treffer)
    {
        var no = int.Parse(treffer.Groups["no"].Value, CultureInfo.InvariantCulture);
        return treffer.Groups["gruppe"].Success
            ? GruppenFeld?.Invoke(int.Parse(treffer.Groups["gruppe"].Value, CultureInfo.InvariantCulture), no) ?? ""
            : _getField(no);
    }

    /// <summary>
    /// Parts are joined without separators, so spaces must come from quoted parts.
    /// </summary>
    private string Verkette(List<string> teile)
    {
        var ergebnis = new StringBuilder();
        foreach (var wert in teile)
        {
            ergebnis.Append(Resolve(wert));
        }

        return ergebnis.ToString();
    }

    /// <summary>
    /// Splits on whitespace outside double quotes and keeps the quotes: a quoted "A B" followed by
    /// X gives the quoted "A B" and X. Runs of whitespace give no empty parts.
    /// </summary>
    private static IEnumerable<string> Zerlege(string zeile)
    {
        var teil = new StringBuilder();
        var inText = false;
        foreach (var zeichen in zeile)
        {
            if (zeichen == '"')
            {
                inText = !inText;
                teil.Append(zeichen);
            }
            else if (char.IsWhiteSpace(zeichen) && !inText)
            {
                if (teil.Length > 0)
                {
                    yield return teil.ToString();
                    teil.Clear();
                }
            }
            else
            {
                teil.Append(zeichen);
            }
        }

        if (teil.Length > 0)
        {
            yield return teil.ToString();
        }
    }

    /// <summary>
    /// The format name is compared case-insensitively and an empty one means yyyyMMdd; two of the
    /// names give the time of day, not a date.
    /// </summary>
    private string Tagesdatum(string format)
    {
        var jetzt = _now();
        return format.ToUpperInvariant() switch
        {
            "CCYYMMDD" or "YYYYMMDD" or "" => jetzt.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
            "YYMMDD" => jetzt.ToString("yyMMdd", CultureInfo.InvariantCulture),
            "DDMMYY" => jetzt.ToString("ddMMyy", CultureInfo.InvariantCulture),
            "HHMM" => jetzt.ToString("HHmm", CultureInfo.InvariantCulture),
            "HHMMSS" => jetzt.ToString("HHmmss", CultureInfo.InvariantCulture),
            _ => throw new NotSupportedException(string.Format(Texte.L_Datumsformat, format))
        };
    }

    /// <summary>Tageszeit nach einer Maske, HH MM SS frei kombiniert.</summary>
    private string Tageszeit(string format)
    {
        // The mask may arrive quoted; the quotes are removed first, and an empty mask means
        // HHMMSS.
        var jetzt = _now();
        format = DslValue.OhneAnfuehrungszeichen(format);
        if (format.Length == 0)
        {
            format = "HHMMSS";
        }

        // HH, MM and SS are replaced in that order; here MM means minutes, so "HH:MM" gives hour
        // and minute separated by a colon.
        return format.Replace("HH", jetzt.ToString("HH", CultureInfo.InvariantCulture))
            .Replace("MM", jetzt.ToString("mm", CultureInfo.InvariantCulture))
            .Replace("SS", jetzt.ToString("ss", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Quoted parts get their placeholders filled through Platzhalterwert, other parts are
    /// resolved; parts are joined without separators, and an empty result becomes a default text
    /// naming the call.
    /// </summary>
    private string Protokolltext(CallNode aufruf)
    {
        var text = new StringBuilder();
        foreach (var teil in Zerlege(aufruf.Arguments))
        {
            text.Append(DslValue.IstText(teil)
                ? Meldungstext.Ersetze(teil[1..^1], Platzhalterwert)
                : Resolve(teil));
        }

        var inhalt = text.ToString().Trim();
        return inhalt.Length > 0 ? inhalt : string.Format(Texte.L_OhneText, aufruf.Name.ToUpperInvariant());
    }

    /// <summary>
    /// Unknown constants and unknown variables both become "".
    /// </summary>
    private string Platzhalterwert(string name)
    {
        if (name.StartsWith("~~", StringComparison.Ordinal))
        {
            return _global.TryGetConstantZurLaufzeit(name, out var wert) ? wert : "";
        }

        return HasVar(name) ? Text(GetVar(name)) : "";
    }

    /// <summary>
    /// Without a target set the converter gets null, which the removal form relies on.
    /// </summary>
    private string Konvertiere(string wert, string quelle, string? ziel)
        => CharacterConverter.Convert(wert, Zeichensatz(quelle), ziel is null ? null : Zeichensatz(ziel));

    private CharacterSet Zeichensatz(string name)
    {
        if (_zeichensaetze.TryGetValue(name, out var satz))
        {
            return satz;
        }

        // A character set name not declared in the global settings stops the run.
        if (!_global.CharSets.TryGetValue(name, out var zeichen))
        {
            throw new NotSupportedException(string.Format(Texte.L_CharListFehlt, name));
        }

        satz = CharacterSet.Parse(name, zeichen);
        _zeichensaetze[name] = satz;
        return satz;
    }

    /// <summary>
    /// Recursive descent: Summe handles + and -, Produkt * and /, and Faktor numbers, variables and
    /// brackets, all left-associative. "2 + 3 * 4" gives 14 and "(2 + 3) * 4" gives 20; tokens left
    /// over afterwards throw.
    /// </summary>
    private decimal Rechne(string ausdruck, List<string> tokens)
    {
        var stelle = 0;
        var ergebnis = Summe(tokens, ref stelle, ausdruck);
        if (stelle != tokens.Count)
        {
            throw new NotSupportedException(string.Format(Texte.L_CalcRest, ausdruck, tokens[stelle]));
        }

        return ergebnis;
    }

    /// <summary>
    /// Splits only on whitespace, so operators need spaces around them; brackets are peeled off
    /// token ends: "(A" gives "(", "A" and "B))" gives "B", ")", ")".
    /// </summary>
    private static List<string> Tokenisiere(string ausdruck)
    {
        var tokens = new List<string>();
        foreach (var rohToken in ausdruck.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries))
        {
            var token = rohToken;
            while (token.StartsWith('('))
            {
                tokens.Add("(");
                token = token[1..];
            }

            var schliessend = 0;
            while (token.EndsWith(')'))
            {
                schliessend++;
                token = token[..^1];
            }

            if (token.Length > 0)
            {
                tokens.Add(token);
            }

            for (var klammer = 0; klammer < schliessend; klammer++)
            {
                tokens.Add(")");
            }
        }

        return tokens;
    }

    private decimal Summe(List<string> tokens, ref int stelle, string ausdruck)
    {
        var wert = Produkt(tokens, ref stelle, ausdruck);
        // The position is shared by reference, so each level continues where the inner level
        // stopped.
        while (stelle < tokens.Count && tokens[stelle] is "+" or "-")
        {
            var operation = tokens[stelle++];
            var rechter = Produkt(tokens, ref stelle, ausdruck);
            wert = operation == "+" ? wert + rechter : wert - rechter;
        }

        return wert;
    }

    private decimal Produkt(List<string> tokens, ref int stelle, string ausdruck)
    {
        var wert = Faktor(tokens, ref stelle, ausdruck);
        while (stelle < tokens.Count && tokens[stelle] is "*" or "/")
        {
            var operation = tokens[stelle++];
            var rechter = Faktor(tokens, ref stelle, ausdruck);
            if (operation == "*")
            {
                wert *= rechter;
            }
            else
            {
                // Division by zero throws with its own message instead of the runtime's exception.
                if (rechter == decimal.Zero)
                {
                    throw new InvalidOperationException(string.Format(Texte.L_CalcNull, ausdruck));
                }

                wert /= rechter;
            }
        }

        return wert;
    }

    private decimal Faktor(List<string> tokens, ref int stelle, string ausdruck)
    {
        // An expression that ends where an operand is expected, such as "2 +", throws here.
        if (stelle >= tokens.Count)
        {
            throw new NotSupportedException(string.Format(Texte.L_CalcAbbruch, ausdruck));
        }

        var token = tokens[stelle++];
        if (token == "(")
        {
            var wert = Summe(tokens, ref stelle, ausdruck);
            if (stelle >= tokens.Count || tokens[stelle] != ")")
            {
                throw new NotSupportedException(string.Format(Texte.L_CalcKlammer, ausdruck));
            }

            stelle++;
            return wert;
        }

        // Literal numbers are tried before variables, so a variable named like a number is never
        // read here.
        if (decimal.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out var zahl))
        {
            return zahl;
        }

        if (HasVar(token))
        {
            // A variable whose value is not a number counts as 0.
            return ToNumber(GetVar(token));
        }

        throw new NotSupportedException(string.Format(Texte.L_CalcToken, ausdruck, token));
    }

    /// <summary>
    /// Public entry for evaluating a condition outside a run.
    /// </summary>
    public bool Pruefe(ConditionNode bedingung) => Evaluate(bedingung);

    /// <summary>
    /// Terms are combined strictly left to right with no precedence: A OR B AND C means (A OR B)
    /// AND C. Every term is evaluated, and any connector other than OR acts as AND.
    /// </summary>
    private bool Evaluate(ConditionNode condition)
    {
        if (condition.Terms.Count == 0)
        {
            throw new NotSupportedException(string.Format(Texte.L_BedingungLeer, condition.Raw));
        }

        var result = Evaluate(condition.Terms[0]);
        foreach (var term in condition.Terms.Skip(1))
        {
            var value = Evaluate(term);
            result = term.Connector.Equals("OR", StringComparison.OrdinalIgnoreCase)
                ? result || value
                : result && value;
        }

        return result;
    }

    private bool Evaluate(ConditionTerm term)
    {
        if (term.IsUnparsed)
        {
            throw new NotSupportedException(string.Format(Texte.L_BedingungUnverstanden, term.Raw));
        }

        // The EMPTY test trims only spaces, so a value of three spaces counts as empty.
        var links = Resolve(term.Left);
        // EMPTY appears with = and <> comparing the left operand for emptiness.
        if (!term.RightIsText && string.Equals(term.Right, "EMPTY", StringComparison.OrdinalIgnoreCase) &&
            term.Operator is "=" or "<>")
        {
            var leer = links.Trim(' ').Length == 0;
            return term.Operator == "=" ? leer : !leer;
        }

        // A quoted right operand is compared literally and never resolved as a name.
        var rechts = term.RightIsText ? term.Right : Resolve(term.Right);
        return term.Operator switch
        {
            "=" => Gleich(links, rechts, term.RightIsText),
            "<>" => !Gleich(links, rechts, term.RightIsText),
            "<" => ToNumber(links) < ToNumber(rechts),
            ">" => ToNumber(links) > ToNumber(rechts),
            "<=" => ToNumber(links) <= ToNumber(rechts),
            ">=" => ToNumber(links) >= ToNumber(rechts),
            _ => throw new NotSupportedException(string.Format(Texte.L_Vergleich, term.Raw))
        };
    }

    /// <summary>
    /// Tried in order: EMPTY, quoted text, variable, "~~" constant; anything else is returned as
    /// written, so an unknown name compares as its own spelling.
    /// </summary>
    private string Resolve(string operand)
    {
        if (operand.Equals("EMPTY", StringComparison.OrdinalIgnoreCase))
        {
            return "";
        }

        if (DslValue.IstText(operand))
        {
            return operand[1..^1];
        }

        if (HasVar(operand))
        {
            return Text(GetVar(operand));
        }

        if (operand.StartsWith("~~", StringComparison.Ordinal) &&
            _global.TryGetConstantZurLaufzeit(operand, out var constant))
        {
            return constant;
        }

        return operand;
    }

    /// <summary>
    /// Compares as numbers when the right side is not quoted text and both sides parse with the
    /// source decimal character, so "1.50" equals "1.5"; otherwise exact ordinal text.
    /// </summary>
    private bool Gleich(string links, string rechts, bool rechtsIstText)
    {
        if (!rechtsIstText && Zahl.Lies(links, QuellDezimalzeichen, out var zahlLinks)
            && Zahl.Lies(rechts, QuellDezimalzeichen, out var zahlRechts))
        {
            return zahlLinks == zahlRechts;
        }

        return string.Equals(links, rechts, StringComparison.Ordinal);
    }

    /// <summary>
    /// Stored numbers are taken as they are; null and text that does not parse as a number become
    /// 0.
    /// </summary>
    private decimal ToNumber(object? value)
        => value switch
        {
            decimal d => d,
            long l => l,
            int i => i,
            null => decimal.Zero,
            _ => Zahl.Lies(Text(value), QuellDezimalzeichen, out var ergebnis) ? ergebnis : decimal.Zero
        };
}
