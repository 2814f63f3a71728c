/*
 * Turns the lines of one DSL section into a tree of run nodes, reporting malformed lines to an
 * optional diagnostics collector while still returning a best-effort tree. Interpret walks the
 * lines and keeps a stack of node lists, so block keywords (IF/ELSE/END-IF, WHILE/END-WHILE,
 * FOR/END-FOR) push or pop the list that later lines are added to. Other lines go to
 * ParseStatement, which tries a fixed sequence of regex forms. Conditions for IF and FOR headers
 * are split into terms by ParseCondition, AppendTerms and ParseTerm, and OR/AND lines extend the
 * condition of the IF directly before them. Line numbers are read from the diagnostics object as
 * each node is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Dsl;

public class RunInterpreter
{
    /// <summary>
    /// True when the line starts with the keyword (ignoring case) and the keyword is either the
    /// whole line or followed by whitespace, so "WHILE NEXT X" matches "WHILE" but "FORMAT = 1"
    /// does not match "FOR".
    /// </summary>
    private static bool IstWort(string zeile, string wort) =>
        zeile.StartsWith(wort, StringComparison.OrdinalIgnoreCase)
        && (zeile.Length == wort.Length || char.IsWhiteSpace(zeile[wort.Length]));

    /// <summary>
    /// A null section yields an empty RunDefinition. With null diagnostics, errors are dropped and
    /// every node's Zeile falls back to 0.
    /// </summary>
    public RunDefinition Interpret(DslSection? section, string sectionName = "RUN", Diagnosen? diagnostics = null)
    {
        var run = new RunDefinition();
        if (section == null) return run;

        // The top of the stack is the list that receives new nodes. The bottom is run.Nodes and is
        // never popped, so stack.Count - 1 is the number of blocks still open.
        var stack = new Stack<List<IRunNode>>();
        stack.Push(run.Nodes);
        // Holds the IF whose condition OR/AND lines may extend. It is cleared after any line that
        // does not set behalten, so a continuation attaches only when it directly follows the IF
        // or another continuation.
        IfNode? letzteBedingung = null;
        foreach (var line in section.Durchlaufe(diagnostics))
        {
            var behalten = false;
            if (line.StartsWith("IF ", StringComparison.OrdinalIgnoreCase))
            {
                var node = new IfNode
                {
                    Condition = ParseCondition(line[3..]),
                    Zeile = diagnostics?.Zeile ?? 0,
                    Sektion = sectionName
                };
                stack.Peek().Add(node);
                // The IF's TrueBranch receives the following lines until ELSE or END-IF.
                stack.Push(node.TrueBranch);
                letzteBedingung = node;
                behalten = true;
            }
            else if (line.StartsWith("OR ", StringComparison.OrdinalIgnoreCase) ||
                     line.StartsWith("AND ", StringComparison.OrdinalIgnoreCase))
            {
                // The connector is the first word upper-cased. For example, "or B = 2" gives "OR",
                // and line[connector.Length..] leaves " B = 2" as the term text.
                var connector = line[..line.IndexOf(' ')].ToUpperInvariant();
                if (letzteBedingung == null)
                {
                    diagnostics?.Add(string.Format(Texte.R_OhneIf, sectionName, connector, line));
                    // An orphan continuation is kept as an UnknownNode so the line still appears
                    // in the tree. The continue skips the reset below, but letzteBedingung is
                    // already null here.
                    stack.Peek().Add(new UnknownNode { Raw = line, Zeile = diagnostics?.Zeile ?? 0 });
                    continue;
                }
                AppendTerms(letzteBedingung.Condition, line[connector.Length..], connector);
                behalten = true;
            }
            else if (line.Equals("ELSE", StringComparison.OrdinalIgnoreCase))
            {
                // ELSE is accepted only when the node last added to the enclosing list is an
                // IfNode. The Count check runs first because Parent needs at least two levels.
                if (stack.Count < 2 || Parent(stack).LastOrDefault() is not IfNode node)
                {
                    diagnostics?.Add(string.Format(Texte.R_ElseOhneIf, sectionName));
                    continue;
                }
                // Replacing the top instead of pushing keeps the depth unchanged, so one END-IF
                // closes the whole IF/ELSE block.
                stack.Pop();
                stack.Push(node.FalseBranch);
            }
            else if (line.StartsWith("END-IF", StringComparison.OrdinalIgnoreCase))
            {
                // A stack holding only run.Nodes is reported; otherwise the innermost list is
                // popped.
                if (stack.Count < 2)
                    diagnostics?.Add(string.Format(Texte.R_EndIfOhneIf, sectionName));
                else
                    stack.Pop();
            }
            else if (IstWort(line, "WHILE"))
            {
                var node = new WhileNode { Zeile = diagnostics?.Zeile ?? 0 };
                var m = While.Match(line);
                // A WHILE that does not match "WHILE NEXT table" is still added and opened with an
                // empty Table, so its END-WHILE pairs normally.
                if (m is { Success: true })
                    node.Table = m.Groups["tabelle"].Value;
                else
                    diagnostics?.Add(string.Format(Texte.R_While, sectionName, line));
                stack.Peek().Add(node);
                stack.Push(node.Body);
            }
            else if (line.Equals("END-WHILE", StringComparison.OrdinalIgnoreCase))
            {
                // Besides the parent's last node being a WhileNode, the current list must be that
                // node's own Body (reference comparison). Without this, an END-WHILE inside an IF
                // nested in the loop would pop the IF branch.
                if (stack.Count < 2 || Parent(stack).LastOrDefault() is not WhileNode node || node.Body != stack.Peek())
                    diagnostics?.Add(string.Format(Texte.R_EndWhileOhneWhile, sectionName));
                else
                    stack.Pop();
            }
            else if (IstWort(line, "FOR") || line.StartsWith("FOR(", StringComparison.OrdinalIgnoreCase))
            {
                // LiesFor returns a node even when the header fails to parse, so the body is still
                // opened and END-FOR can match it.
                var node = LiesFor(line, sectionName, diagnostics);
                node.Zeile = diagnostics?.Zeile ?? 0;
                stack.Peek().Add(node);
                stack.Push(node.Body);
            }
            else if (line.Equals("END-FOR", StringComparison.OrdinalIgnoreCase))
            {
                if (stack.Count < 2 || Parent(stack).LastOrDefault() is not ForNode node || node.Body != stack.Peek())
                    diagnostics?.Add(string.Format(Texte.R_EndForOhneFor, sectionName));
                else
                    stack.Pop();
            }
            else
            {
                var statement = ParseStatement(line, sectionName, diagnostics);
                // Nodes that ParseStatement builds without a line number, such as WriteNode and
                // IncreaseNode, get the current line here.
                if (statement.Zeile == 0) statement.Zeile = diagnostics?.Zeile ?? 0;
                stack.Peek().Add(statement);
            }
            if (!behalten)
                letzteBedingung = null;
        }
        // Example: an IF and a WHILE left open leave three lists on the stack, which is reported
        // as 2 unclosed blocks. The nodes collected so far are still returned.
        if (stack.Count > 1)
            diagnostics?.Add(string.Format(Texte.R_NichtGeschlossen, sectionName, stack.Count - 1));
        return run;
    }

    /// <summary>
    /// Accepts "WRITE(name)" or "WRITE name", with any trailing text captured as rest. WRITE must
    /// be followed by whitespace or '(', so "WRITEX = 1" falls through to the assignment form.
    /// </summary>
    private static readonly Regex Write = new(@"^WRITE(?:\s*\(\s*(?<name>[^\s)]+)\s*\)|\s+(?<name>[^\s(]+))\s*(?<rest>.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// "INC(COUNT)" has no amount, which ParseStatement turns into 1; "INC(COUNT, -2)" gives -2.
    /// </summary>
    private static readonly Regex Increase = new(@"^INC\s*\(\s*(?<var>[^,)]+?)\s*(?:,\s*(?<amount>-?\d+)\s*)?\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Case-sensitive pattern whose target may start with '~' and contain '.' and '-'. The
    /// expression is everything after the first '='.
    /// </summary>
    private static readonly Regex Assignment = new(@"^(?<target>[A-Za-z_~][A-Za-z0-9_\-.]*)\s*=\s*(?<expr>.*)$", RegexOptions.Compiled);
    private static readonly Regex Call = new(@"^(?<name>[A-Za-z_][A-Za-z0-9_\-]*)\s*\((?<args>.*)\)$", RegexOptions.Compiled);
    private static readonly HashSet<string> Meldungen = new(StringComparer.OrdinalIgnoreCase) { "WARNING", "ERROR" };
    private static readonly Regex While = new(@"^WHILE\s+NEXT\s+(?<tabelle>[A-Za-z][A-Za-z0-9_\-]*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// "FOR(I = 1; I &lt;= 10; I += 2)" gives var I, start 1, condition "I &lt;= 10" and step "I +=
    /// 2". None of the three parts may contain ';'.
    /// </summary>
    private static readonly Regex For = new(@"^FOR\s*\(\s*(?<var>[A-Za-z_][A-Za-z0-9_\-]*)\s*=\s*(?<start>[^;]+?)\s*;\s*(?<bedingung>[^;]+?)\s*;\s*(?<schritt>[^;]+?)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// "++" and "--" carry no wert, while "+=" and "-=" require a non-space value.
    /// </summary>
    private static readonly Regex ForSchritt = new(@"^(?<var>[A-Za-z_][A-Za-z0-9_\-]*)\s*(?:(?<op>\+\+|--)|(?<op>\+=|-=)\s*(?<wert>\S+))$", RegexOptions.Compiled);
    private static readonly Regex Insert = new(@"^INSERT\s+(?<tabelle>[A-Za-z][A-Za-z0-9_\-]*)(?:\s+(?<noinit>NO-INIT))?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex Change = new(@"^CHANGE\s+TARGET-FILE\s*=\s*(?<wert>\S.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// The query must be in double quotes and cannot contain a double quote itself.
    /// </summary>
    private static readonly Regex SqlLink = new(@"^SQL-LINK\s+(?<tabelle>[A-Za-z][A-Za-z0-9_\-]*)\s*=\s*""(?<sql>[^""]*)""\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private static IxraRix.EdiKonverter.Domain.ForNode LiesFor(string line, string sectionName, Diagnosen? diagnostics)
    {
        var node = new ForNode();
        var m = For.Match(line);
        if (m is not { Success: true })
        {
            diagnostics?.Add(string.Format(Texte.R_For, sectionName, line));
            return node;
        }
        node.Variable = m.Groups["var"].Value;
        node.Start = m.Groups["start"].Value.Trim();
        // Raw keeps the text between the first '(' and the last ')', for example "I = 1; I <= 10;
        // I += 2".
        node.Raw = line[(line.IndexOf('(') + 1)..line.LastIndexOf(')')].Trim();
        node.Condition = ParseCondition(m.Groups["bedingung"].Value);
        // ParseCondition never fails, so unparsed terms are reported here instead.
        if (node.Condition.Terms.Any(t => t.IsUnparsed))
            diagnostics?.Add(string.Format(Texte.R_ForBedingung, sectionName, node.Condition.Raw));

        var schritt = m.Groups["schritt"].Value;
        var sm = ForSchritt.Match(schritt);
        if (sm is not { Success: true })
        {
            diagnostics?.Add(string.Format(Texte.R_ForSchritt, sectionName, node.Variable, schritt));
            return node;
        }
        // A step on a different variable is reported, but the step is still applied to the node.
        if (!sm.Groups["var"].Value.Equals(node.Variable, StringComparison.OrdinalIgnoreCase))
            diagnostics?.Add(string.Format(Texte.R_ForSchrittVariable, sectionName, sm.Groups["var"].Value, node.Variable, schritt));
        var op = sm.Groups["op"].Value;
        // "I -= 3" gives Abwaerts true and Schritt "3"; "I++" gives Abwaerts false and Schritt
        // "1". Schritt stays an unparsed string.
        node.Abwaerts = op is "--" or "-=";
        node.Schritt = sm.Groups["wert"].Success ? sm.Groups["wert"].Value : "1";
        return node;
    }

    /// <summary>
    /// Returns the list one below the top by popping and pushing the top back. Callers must ensure
    /// stack.Count &gt;= 2, because otherwise Peek on the empty stack throws.
    /// </summary>
    private static List<IRunNode> Parent(Stack<List<IRunNode>> stack)
    {
        var current = stack.Pop();
        var parent = stack.Peek();
        stack.Push(current);
        return parent;
    }

    /// <summary>
    /// The order of tries matters: keyword forms come first, then INC before the generic call form,
    /// then assignment, then WARNING/ERROR calls. A line matching none of them is reported and kept
    /// as an UnknownNode.
    /// </summary>
    private static IRunNode ParseStatement(string line, string sectionName, Diagnosen? diagnostics)
    {
        var write = Write.Match(line);
        if (write.Success)
        {
            var rest = write.Groups["rest"].Value.Trim();
            // Only "NO-INIT" may follow the segment name; other trailing text is reported and
            // ignored.
            var noInit = rest.Equals("NO-INIT", StringComparison.OrdinalIgnoreCase);
            if (rest.Length > 0 && !noInit)
                diagnostics?.Add(string.Format(Texte.R_WriteZusatz, sectionName, rest));
            return new WriteNode { SegmentName = write.Groups["name"].Value.Trim(), NoInit = noInit };
        }
        // IstWort selects the keyword and the strict regex then checks the full form. This way a
        // malformed INSERT gets the specific R_Insert message instead of the generic one.
        if (IstWort(line, "INSERT"))
        {
            var m = Insert.Match(line);
            if (m is not { Success: true })
            {
                diagnostics?.Add(string.Format(Texte.R_Insert, sectionName, line));
                return new UnknownNode { Raw = line };
            }
            return new InsertNode { Table = m.Groups["tabelle"].Value, NoInit = m.Groups["noinit"].Success, Zeile = diagnostics?.Zeile ?? 0 };
        }
        if (IstWort(line, "SQL-LINK"))
        {
            var m = SqlLink.Match(line);
            if (m is not { Success: true })
            {
                diagnostics?.Add(string.Format(Texte.R_SqlLink, sectionName, line));
                return new UnknownNode { Raw = line };
            }
            var abfrage = m.Groups["sql"].Value.Trim();
            // SqlAbfrage.Zerlege is used only for its Befund. A non-null finding is reported, but
            // the node still keeps the query text.
            var befund = SqlAbfrage.Zerlege(abfrage).Befund;
            if (befund != null)
                diagnostics?.Add(string.Format(Texte.R_SqlLinkAbfrage, sectionName, befund));
            return new SqlLinkNode { Table = m.Groups["tabelle"].Value, Abfrage = abfrage, Zeile = diagnostics?.Zeile ?? 0 };
        }
        if (IstWort(line, "CHANGE"))
        {
            var m = Change.Match(line);
            if (m is not { Success: true })
            {
                diagnostics?.Add(string.Format(Texte.R_Change, sectionName, line));
                return new UnknownNode { Raw = line };
            }
            return new ChangeTargetNode { Value = m.Groups["wert"].Value.Trim(), Zeile = diagnostics?.Zeile ?? 0 };
        }
        var increase = Increase.Match(line);
        if (increase.Success)
        {
            return new IncreaseNode
            {
                Variable = increase.Groups["var"].Value.Trim(),
                Amount = increase.Groups["amount"].Success ? int.Parse(increase.Groups["amount"].Value) : 1
            };
        }
        var assignment = Assignment.Match(line);
        if (assignment.Success)
        {
            var ausdruck = assignment.Groups["expr"].Value.Trim();
            // The else-if chain is keyed on the leading function, so at most one of the SUBSTRING,
            // LEN or FORMAT-DATE messages is raised. For example, "SUBSTRING(0, 3, NAME)" is
            // reported because start must be at least 1. The CONCAT and unknown-function checks
            // run only when no head matched or its form was valid.
            if (SubstringAufruf.IsMatch(ausdruck) && !IstGueltigerSubstring(ausdruck))
                diagnostics?.Add(string.Format(Texte.R_Substring, sectionName, ausdruck));
            else if (LenAufruf.IsMatch(ausdruck) && !LenForm.IsMatch(ausdruck))
                diagnostics?.Add(string.Format(Texte.R_Len, sectionName, ausdruck));
            else if (Datumsformat.Name.IsMatch(ausdruck) && !IstGueltigesDatumsformat(ausdruck))
                diagnostics?.Add(string.Format(Texte.R_FormatDate, sectionName, ausdruck));
            else
            {
                var concat = ConcatAufruf.Match(ausdruck);
                // A CONCAT whose parts DslValue.ConcatTeile returns as null or empty is reported.
                if (concat.Success && DslValue.ConcatTeile(concat.Groups["teile"].Value) is not { Length: > 0 })
                    diagnostics?.Add(string.Format(Texte.R_Concat, sectionName, ausdruck));
                var funktion = Funktionsaufruf.Match(ausdruck);
                // "X = FOO(1)" reports FOO together with the allowed names. CONCAT calls and
                // expressions matching Zuweisungsformen.Calculate are exempt.
                if (funktion.Success
                    && !Funktionen.Contains(funktion.Groups["name"].Value, StringComparer.OrdinalIgnoreCase)
                    && !ConcatAufruf.IsMatch(ausdruck)
                    && !Zuweisungsformen.Calculate.IsMatch(ausdruck))
                    diagnostics?.Add(string.Format(Texte.R_FunktionUnbekannt, sectionName, funktion.Groups["name"].Value, string.Join(", ", Funktionen), ausdruck));
            }
            // The assignment node is built even when a check above reported a problem.
            return new AssignmentNode
            {
                Target = assignment.Groups["target"].Value.Trim(),
                Expression = new ExpressionNode { Raw = assignment.Groups["expr"].Value.Trim() },
                Zeile = diagnostics?.Zeile ?? 0
            };
        }
        // Any other name(args) form, such as "FOO(1)", falls through to B_NichtErkannt.
        var call = Call.Match(line);
        if (call.Success && Meldungen.Contains(call.Groups["name"].Value.Trim()))
            return new CallNode
            {
                Name = call.Groups["name"].Value.Trim(),
                Arguments = call.Groups["args"].Value.Trim(),
                Raw = line,
                Zeile = diagnostics?.Zeile ?? 0
            };
        diagnostics?.Add(string.Format(Texte.B_NichtErkannt, sectionName, line));
        return new UnknownNode { Raw = line };
    }

    /// <summary>
    /// Public entry to the same condition parser used for IF and FOR headers.
    /// </summary>
    public static IxraRix.EdiKonverter.Domain.ConditionNode LiesBedingung(string text) => ParseCondition(text);

    // Bedingungen können mit OR und AND kombiniert werden (NOT = wird als Teil der Bedingung erhalten)
    private static IxraRix.EdiKonverter.Domain.ConditionNode ParseCondition(string text)
    {
        // Raw keeps the whole trimmed text. The empty connector gives the first term Connector "".
        var condition = new IxraRix.EdiKonverter.Domain.ConditionNode { Raw = text.Trim() };
        AppendTerms(condition, text, "");
        return condition;
    }

    private static readonly Regex Connectors = new(@"\s+(AND|OR)\s+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private static void AppendTerms(IxraRix.EdiKonverter.Domain.ConditionNode condition, string text, string connector)
    {
        // Raw grows only for continuations: "IF A = 1" followed by "OR B = 2" makes Raw "A = 1 OR
        // B = 2".
        if (condition.Terms.Count > 0)
            condition.Raw += " " + connector + " " + text.Trim();
        // Because the pattern captures the connector, Split returns alternating terms and
        // connectors. "A = 1 and B = 2" gives ["A = 1", "and", "B = 2"], so terms sit at even
        // indices and each term's connector at i - 1.
        var parts = Connectors.Split(text.Trim());
        for (var i = 0; i < parts.Length; i += 2)
        {
            var term = ParseTerm(parts[i]);
            // Connectors are upper-cased, so "and" is stored as "AND".
            term.Connector = i == 0 ? connector : parts[i - 1].ToUpperInvariant();
            condition.Terms.Add(term);
        }
    }

    /// <summary>
    /// The NOT forms are tried before the operator scan. Otherwise "X NOT = 'A'" would split at '='
    /// with Left "X NOT".
    /// </summary>
    private static readonly Regex NotEqual = new(@"^(?<left>.+?)\s+NOT\s*=\s*(?<right>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// "X NOT EMPTY" becomes X &lt;&gt; EMPTY; RightIsText is left at its default here.
    /// </summary>
    private static readonly Regex NotEmpty = new(@"^(?<left>.+?)\s+NOT\s+EMPTY$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex Funktionsaufruf = new(@"^(?<name>[A-Za-z_][A-Za-z0-9_\-]*)\s*\(", RegexOptions.Compiled);
    // CONCAT mit Klammer `CONCAT(...)` oder ohne Klammer `CONCAT 'A' 'B'`
    private static readonly Regex ConcatAufruf = new(@"^CONCAT(?:\s+|(?=\())(?<teile>.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Names accepted by the unknown-function check, compared case-insensitively.
    /// </summary>
    private static readonly string[] Funktionen = ["GET_VALUE", "DATE", "TIME", "CHECK_DIGIT", "LEN", "SUBSTRING", "FORMAT-DATE"];
    private static readonly Regex SubstringAufruf = new(@"^SUBSTRING\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex SubstringForm = new(@"^SUBSTRING\s*\(\s*(?<start>\d{1,9})\s*,\s*(?<laenge>\d{1,9})\s*,\s*(?<wert>.+?)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// The lookahead rejects identifier characters after LEN, so an expression such as "LENGTH" is
    /// not treated as a LEN call.
    /// </summary>
    private static readonly Regex LenAufruf = new(@"^LEN(?![A-Za-z0-9_\-])", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex LenForm = new(@"^LEN\s*\(\s*.+?\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    // SUBSTRING(begin, laenge, wert) mit Beginn ab 1
    private static bool IstGueltigerSubstring(string ausdruck)
    {
        var m = SubstringForm.Match(ausdruck);
        // Start is limited to 1 to 9 digits, so int.Parse fits an int; a start of 0 is rejected.
        return m is { Success: true } && int.Parse(m.Groups["start"].Value) >= 1;
    }

    // FORMAT-DATE(WERT, "AUSGABE") bzw. FORMAT-DATE(WERT, "EINGABE", "AUSGABE")
    private static bool IstGueltigesDatumsformat(string ausdruck)
    {
        var m = Datumsformat.Aufruf.Match(ausdruck);
        // The output format is always checked, and the input format only when the three-argument
        // form supplies it.
        return m is { Success: true } && Datumsformat.IstGueltig(m.Groups["ausgabe"].Value)
            && (!m.Groups["eingabe"].Success || Datumsformat.IstGueltig(m.Groups["eingabe"].Value));
    }

    /// <summary>
    /// Never returns null. A term without a recognised operator is flagged IsUnparsed and keeps its
    /// Raw text.
    /// </summary>
    private static IxraRix.EdiKonverter.Domain.ConditionTerm ParseTerm(string raw)
    {
        var text = raw.Trim();
        var term = new IxraRix.EdiKonverter.Domain.ConditionTerm { Raw = text };

        var ne = NotEqual.Match(text);
        if (ne.Success)
        {
            term.Left = ne.Groups["left"].Value.Trim();
            term.Operator = "<>";
            term.Right = Unquote(ne.Groups["right"].Value);
            term.RightIsText = IstText(ne.Groups["right"].Value);
            return term;
        }
        var ne2 = NotEmpty.Match(text);
        if (ne2.Success)
        {
            term.Left = ne2.Groups["left"].Value.Trim();
            term.Operator = "<>";
            term.Right = "EMPTY";
            return term;
        }
        // Two-character operators are tried before their one-character prefixes. "I <= 10" finds
        // "<=" at index 2, giving Left "I" and Right "10"; trying "=" first would give Left "I <".
        // "!=" is stored as "<>".
        foreach (var op in new[] { "<>", ">=", "<=", "!=", "=", "<", ">" })
        {
            var i = text.IndexOf(op, StringComparison.Ordinal);
            // i > 0 requires a non-empty left side; an operator at position 0 is skipped and the
            // next one is tried.
            if (i > 0)
            {
                term.Left = text[..i].Trim();
                term.Operator = op == "!=" ? "<>" : op;
                term.Right = Unquote(text[(i + op.Length)..]);
                term.RightIsText = IstText(text[(i + op.Length)..]);
                return term;
            }
        }
        term.IsUnparsed = true;
        return term;
    }

    /// <summary>
    /// Both helpers trim first. IstText inspects the right side before its quotes are removed.
    /// </summary>
    private static bool IstText(string raw) => DslValue.IstText(raw.Trim());
    private static string Unquote(string raw) => DslValue.OhneAnfuehrungszeichen(raw.Trim());
}
