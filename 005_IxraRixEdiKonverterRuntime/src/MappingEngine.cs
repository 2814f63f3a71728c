using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Edifact;
using IxraRix.EdiKonverter.Pdf;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Converts a source document into a target document by interpreting a
/// <see cref="KonverterDefinition"/>.
/// </summary>
/// <remarks>
/// The source may be a file of fixed-length or delimited records, an EDIFACT
/// interchange, or a tree (XML or JSON) whose values are addressed by a path. The
/// target may be a file of records, a tree, or a PDF template. The source's
/// <c>FORMAT</c> decides how the input is read. The target's <c>FORMAT</c>
/// decides how the output is written.
/// <para>
/// <see cref="Convert"/> returns the converted document only. <see cref="Wandle"/>
/// also returns the messages and counts of the run.
/// </para>
/// </remarks>
public class MappingEngine
{
    private readonly KonverterDefinition _def;
    private RunExecutor? _executor;

    /// <summary>Non-fatal notices raised during the last <see cref="Convert"/>.</summary>
    public IReadOnlyList<string> Warnungen => _executor?.Warnungen ?? new List<string>();

    /// <summary>
    /// <c>ERROR</c> messages: the mapping wanted to give up on a record, so that
    /// record did not reach the target. Reported separately from <see cref="Warnungen"/>
    /// so a run that declined some rows can be told apart from one that saw odd ones.
    /// </summary>
    public IReadOnlyList<string> Anwenderfehler => _executor?.Anwenderfehler ?? new List<string>();

    /// <summary>
    /// How often every <c>IF</c> in the mapping decided each way during the last
    /// <see cref="Convert"/>. A branch with a count of zero was never taken.
    /// </summary>
    public IReadOnlyList<IfAuswertung> IfStatistik =>
        new[] { _def.Start, _def.Run, _def.End }
            .SelectMany(teil => AlleIfs(teil.Nodes))
            .Select(Auswertung)
            .ToList();

    private IfAuswertung Auswertung(IfNode wenn)
    {
        // An IF that was never reached, or any IF before the first run, counts (0, 0).
        var zaehlung = _executor is not null && _executor.IfZaehler.TryGetValue(wenn, out var zaehler)
            ? zaehler
            : (0, 0);
        return new IfAuswertung(wenn.Sektion, wenn.Zeile, wenn.Condition.Raw, zaehlung.Item1, zaehlung.Item2);
    }

    /// <summary>
    /// Every <c>IF</c>, wherever it stands: in the sequence itself and inside the
    /// branch, loop or pass of another <c>IF</c>, <c>WHILE</c> or <c>FOR</c>.
    /// </summary>
    private static IEnumerable<IfNode> AlleIfs(IEnumerable<IRunNode> nodes)
    {
        foreach (var knoten in nodes)
        {
            switch (knoten)
            {
                case IfNode wenn:
                    yield return wenn;
                    // Depth-first: an IF comes before those in its true branch, and those before
                    // the ones in its false branch. IfStatistik lists START, then RUN, then END.
                    foreach (var innen in AlleIfs(wenn.TrueBranch).Concat(AlleIfs(wenn.FalseBranch)))
                    {
                        yield return innen;
                    }
                    break;
                case WhileNode solange:
                    foreach (var innen in AlleIfs(solange.Body))
                    {
                        yield return innen;
                    }
                    break;
                case ForNode schleife:
                    foreach (var innen in AlleIfs(schleife.Body))
                    {
                        yield return innen;
                    }
                    break;
            }
        }
    }

    /// <summary>Where the steps of a run are recorded, or <c>null</c> when they are not.</summary>
    public Ablaufrekorder? Rekorder { get; set; }

    /// <summary>
    /// The clock the run reads. Set it and a mapping is reproducible; left
    /// <c>null</c>, the system clock is read.
    /// </summary>
    public Func<DateTime>? Jetzt { get; set; }

    /// <summary>
    /// The way a mapping reads from its SQL tables. When it is not set and the
    /// mapping has a connection string of its own, a SQL Server reader is built from that.
    /// </summary>
    public ISqlLeser? SqlLeser { get; set; }

    public MappingEngine(KonverterDefinition def)
    {
        _def = def;
    }

    /// <summary>
    /// Adds warnings and errors to those of the last run. Does nothing before the
    /// first run.
    /// </summary>
    public void Melde(IEnumerable<string> warnungen, IEnumerable<string> fehler)
    {
        _executor?.Warnungen.AddRange(warnungen);
        _executor?.Anwenderfehler.AddRange(fehler);
    }

    /// <summary>
    /// Converts the given input string according to the configured rule,
    /// returning the full target output as one text.
    /// </summary>
    public string Convert(string input)
    {
        // The messages of this run stay readable through Warnungen and Anwenderfehler until the
        // next run.
        return Wandle(input).Ausgabe;
    }

    /// <summary>
    /// Converts the given input string according to the configured rule and
    /// hands back the document together with what the run wanted to tell
    /// someone about: what it was turned into, and what was said while doing it.
    /// </summary>
    public Wandlung Wandle(string input)
    {
        var segments = new List<Segment>();
        // Lies takes the input by ref, so the tree below is built from the input as Lies left it.
        // Reading the tree first would use the unchanged text.
        var quelle = Quellformat.Lies(_def.Source, _def.Global, ref input);
        Quellsatz? aktuell = null;
        // For a tree source the record loop never sets aktuell, so the field, group and record
        // lambdas below yield "" there. Values come only through Wegwert.
        Baumquelle? baum = _def.Source.Format == Datenformat.Getrennt ? null : new Baumquelle(_def.Source, input);
        Datenknoten? aktuellerKnoten = null;
        // The lambdas capture the locals aktuell and aktuellerKnoten, not their values, so each
        // call reads whichever record the loop is on at that moment.
        var executor = new RunExecutor(
            n => aktuell?.Feld(n) ?? "",
            _def.Global,
            Jetzt)
            {
                GruppenFeld = (gruppe, feld) => aktuell?.Feld(gruppe, feld) ?? "",
                Satz = () => aktuell?.Text ?? "",
                Trennzeichen = quelle.Trennzeichen,
                Freigabezeichen = quelle.Freigabe,
                QuellDezimalzeichen = quelle.Dezimalzeichen,
                Wegwert = baum is null ? null : weg => baum.Lies(weg, aktuellerKnoten),
                // An explicit SqlLeser, else the mapping's own connection string.
                SqlLeser = SqlLeser ?? (_def.Link.SqlVerbindung.Length > 0
                    ? new SqlServerLeser(_def.Link.SqlVerbindung, _def.Link.SqlKennwort)
                    : null),
            };
        // Stored before anything runs, so Warnungen, Anwenderfehler, IfStatistik and Melde refer
        // to this run even if it throws partway.
        _executor = executor;
        executor.Vorbelegung = Laufwert;
        // Seeding happens before START, so START already sees every target field at its starting
        // value and every declared variable as "".
        SeedDefaults(executor);
        executor.LegeTabellenAn(_def.Source.TempTables);
        if (Rekorder is not null)
        {
            // Called after seeding and table setup, so the fields handed to the recorder already
            // hold their starting values.
            Rekorder.Beginne(executor.Felder());
            executor.Rekorder = Rekorder;
        }

        bool baumziel = _def.Target.Format == Datenformat.Xml || _def.Target.Format == Datenformat.Json;
        var zielbaum = baumziel ? new Zielbaum(_def.Target.Format, _def.Target.Namensraeume) : null;
        // A PDF target without a template gets neither a template run nor a tree, so its records
        // are written as segments.
        Vorlagenlauf? vorlagenlauf = _def.Target.Format == Datenformat.Layout && _def.Target.Vorlage is { } vorlage
            ? new Vorlagenlauf(vorlage, _def.Global)
            : null;
        // The additional target the mapping switched to, if any; what is written
        // after the switch goes there instead of to the main output.
        string? zusatzName = null;
        var zusatzSegmente = new List<Segment>();
        Zielbaum? zusatzBaum = null;
        // For a tree target each switch starts a fresh extra tree, and what the previous one held
        // is dropped. Segments go on collecting in one list under the latest name.
        executor.OnChangeTarget = (name) =>
        {
            zusatzName = name;
            if (zielbaum is not null)
            {
                zusatzBaum = new Zielbaum(_def.Target.Format, _def.Target.Namensraeume);
            }
        };
        executor.OnWriteSegment = (write) =>
        {
            var definition = FindRecord(write.SegmentName);
            var ziel = zusatzName is null ? zielbaum : zusatzBaum;
            if (vorlagenlauf is not null)
            {
                // The template is filled once, at the end, but the values of this
                // record are taken now.
                var (roh, gefuellt) = Vorlagenwerte(definition, executor);
                vorlagenlauf.Merke(definition.Name, roh, gefuellt);
                Rekorder?.Geschrieben($"→ {definition.Name}");
            }
            else if (ziel is not null)
            {
                ziel.Schreibe(definition.Zielweg, Baumwerte(definition, executor));
                Rekorder?.Geschrieben($"→ {definition.Name}");
            }
            else
            {
                var segment = BuildSegment(definition, executor);
                (zusatzName is null ? segments : zusatzSegmente).Add(segment);
                Rekorder?.Geschrieben(segment.ToString());
            }
            // With NoInit the fields keep their values, so the next write of this record starts
            // from them.
            if (!write.NoInit)
            {
                ResetRecord(definition, executor);
            }
        };

        Rekorder?.Sektion("START");
        executor.Execute(_def.Start);

        Rekorder?.Sektion("RUN");
        var kennung = _def.Source.RecordIdField;
        // The number of source records read.
        var zaehler = 0;
        var feldnamen = _def.Source.FixedLength ? _def.Source.Fields.Select(f => f.Name).ToList() : null;
        // A tree source sets no source variables; the mapping reaches values by path relative to
        // aktuellerKnoten.
        if (baum is not null)
        {
            // Every record element of the tree is one source record.
            foreach (var satz in baum.Saetze)
            {
                aktuellerKnoten = satz;
                zaehler++;
                Rekorder?.Quellsatz(satz.ToString() ?? $"Knoten {zaehler}");
                executor.Execute(_def.Run);
            }
            // Cleared so that path reads in END have no current record.
            aktuellerKnoten = null;
        }
        else
        foreach (var satz in quelle.Saetze(input))
        {
            aktuell = satz;
            zaehler++;
            Rekorder?.Quellsatz(satz.Text);
            // Only fixed-length sources name their fields. The first name takes Feld(1), so Feld
            // is 1-based: three names take fields 1 to 3.
            if (feldnamen is not null)
            {
                // The source fields take the record's fields by position.
                for (int i = 0; i < feldnamen.Count; i++)
                {
                    executor.SetVar(feldnamen[i], satz.Feld(i + 1));
                }
            }
            else if (kennung is not null)
            {
                // A delimited source sets only the record id variable; other fields are read
                // through the lambdas above.
                executor.SetVar(kennung, satz.Kennung);
            }

            executor.Execute(_def.Run);
        }

        // END runs with no current record, so source field reads there give "".
        aktuell = null;

        Rekorder?.Sektion("END");
        executor.Execute(_def.End);

        if (vorlagenlauf is not null)
        {
            // The values of every record by field name, merged into one set for the fill.
            var roh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var gefuellt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Repeated records went out at the end of each row; seeding them here
            // would fill the same places again with whatever served last.
            foreach (var definition in _def.Target.Records.Where(r => !_def.Target.Vorlage!.Wiederholsaetze.Contains(r.Name)))
            {
                var (r, f) = Vorlagenwerte(definition, executor);
                foreach (var (name, wert) in r) roh[name] = wert;
                foreach (var (name, wert) in f) gefuellt[name] = wert;
            }
            // A template run returns here: any extra target is not reported, and Zielsaetze is the
            // template's own count.
            return new Wandlung(vorlagenlauf.Fuelle(roh, gefuellt, executor.QuellDezimalzeichen), executor.Warnungen, executor.Anwenderfehler) { Quellsaetze = zaehler, Zielsaetze = vorlagenlauf.Eintraege };
        }

        // After a switch, a tree target reports the extra tree's text. Otherwise the extra
        // segments are joined in write order.
        var zusatz = zusatzName is null ? null
            : zusatzBaum is not null ? new Zusatzausgabe(zusatzName, zusatzBaum.AlsText(), zusatzBaum.Eintraege)
            : new Zusatzausgabe(zusatzName, string.Concat(zusatzSegmente.Select(s => s.ToString())), zusatzSegmente.Count);

        if (zielbaum is not null)
        {
            // Zielsaetze counts both outputs: 3 main entries plus 2 extra ones give 5.
            return new Wandlung(zielbaum.AlsText(), executor.Warnungen, executor.Anwenderfehler) { Quellsaetze = zaehler, Zielsaetze = zielbaum.Eintraege + (zusatz?.Zielsaetze ?? 0), Zusatz = zusatz };
        }
        return new Wandlung(string.Concat(segments.Select(s => s.ToString())), executor.Warnungen, executor.Anwenderfehler) { Quellsaetze = zaehler, Zielsaetze = segments.Count + (zusatz?.Zielsaetze ?? 0), Zusatz = zusatz };
    }

    private RecordDefinition FindRecord(string name)
    {
        // Built once; of several records with the same name the first one wins.
        if (_saetze is null)
        {
            _saetze = new Dictionary<string, RecordDefinition>(StringComparer.OrdinalIgnoreCase);
            foreach (var record in _def.Target.Records)
            {
                _saetze.TryAdd(record.Name, record);
            }
        }
        // Writing a record name the target does not define stops the run.
        return _saetze.TryGetValue(name, out var gefunden)
            ? gefunden
            : throw new InvalidOperationException(string.Format(Texte.M_WriteUnbekannt, name));
    }

    private Dictionary<string, RecordDefinition>? _saetze;

    private void SeedDefaults(RunExecutor exec)
    {
        foreach (var record in _def.Target.Records)
        {
            ResetRecord(record, exec);
        }

        foreach (var name in _def.Variablen)
        {
            exec.SetVar(name, "");
        }
    }

    /// <summary>
    /// Sets every field of one record back to its starting value: the default
    /// value for a template target, the initial value otherwise.
    /// </summary>
    private void ResetRecord(RecordDefinition record, RunExecutor exec)
    {
        bool vorlage = _def.Target.Format == Datenformat.Layout;
        foreach (var field in record.Fields)
        {
            // A null DefaultValue becomes "". Both starting values pass through Laufwert, so
            // system constants such as ~~PARTNER-GLN resolve at each reset, not once per run.
            exec.SetVar(field.Name, Laufwert(vorlage ? field.DefaultValue ?? "" : field.InitialValue));
        }
    }

    /// <summary>
    /// The two name→value sets of a template fill: one holds each field's current
    /// value as the mapping left it, the other that same value formatted by the
    /// target record's own field definition. A blank value stays empty.
    /// </summary>
    private (Dictionary<string, string> Roh, Dictionary<string, string> Gefuellt) Vorlagenwerte(RecordDefinition definition, RunExecutor exec)
    {
        var roh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var gefuellt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var feld in definition.Fields)
        {
            string wert = RunExecutor.Text(exec.GetVar(feld.Name));
            roh[feld.Name] = wert;
            // A value that is only whitespace skips the formatter, and its filled entry is "".
            gefuellt[feld.Name] = wert.Trim().Length == 0 ? "" : FieldFormatter.Format(AlsVariabel(feld), wert, _def.Global.DecimalCharacter, definition.Name, exec.QuellDezimalzeichen);
        }
        return (roh, gefuellt);
    }

    /// <summary>
    /// A default that is a system constant — <c>~~PARTNER-GLN</c>, <c>~~ABSENDER-GLN</c> —
    /// takes the value of the run when the record is reset, not when the mapping was
    /// loaded; resolved then, the way expression strings are.
    /// </summary>
    private string Laufwert(string wert)
        => Systemkonstanten.IstVorbelegt(wert) && _def.Global.TryGetConstantZurLaufzeit(wert, out var aufgeloest) ? aufgeloest : wert;

    /// <summary>
    /// The value of every field that has a target path, in definition order, each
    /// followed by the fixed attributes of that field's element.
    /// </summary>
    private IEnumerable<(string Weg, string Wert)> Baumwerte(RecordDefinition definition, RunExecutor exec)
    {
        foreach (var feld in definition.Fields.Where(f => f.Zielweg.Length > 0))
        {
            string inhalt = RunExecutor.Text(exec.GetVar(feld.Name));
            // The emptiness test formats with the field's own attribute. A skipped OnlyIfFilled field
            // writes neither its element nor its fixed attributes.
            if (feld.Attribute == FieldAttribute.OnlyIfFilled && Formatiert(feld).Length == 0)
            {
                continue;   // no value on the tree the rule does not keep
            }
            // The value written is formatted as Variable, not with the field's own attribute.
            yield return (feld.Zielweg, Formatiert(AlsVariabel(feld)));
            // Fixed attributes land on the field's element as `@`-prefixed entries.
            string weg = feld.Zielweg == "#text" ? "" : feld.Zielweg.EndsWith(".#text", StringComparison.Ordinal) ? feld.Zielweg[..^".#text".Length] : feld.Zielweg;
            // A path "Kopf.Datum.#text" with attribute "art" yields "Kopf.Datum.@art". A bare
            // "#text" yields "@art" on the record's own element.
            foreach (var (attribut, wert) in feld.FesteAttribute)
            {
                yield return (weg.Length == 0 ? "@" + attribut : weg + ".@" + attribut, wert);
            }

            string Formatiert(FieldDefinition form)
                => FieldFormatter.Format(form, inhalt, _def.Global.DecimalCharacter, definition.Name, exec.QuellDezimalzeichen);
        }
    }

    /// <summary>
    /// A copy of the field definition with the <c>Variable</c> attribute, so that
    /// <see cref="FieldFormatter"/> formats a value regardless of the field's own attribute.
    /// </summary>
    private static FieldDefinition AlsVariabel(FieldDefinition feld) => new()
    {
        Name = feld.Name,
        Type = feld.Type,
        Length = feld.Length,
        Decimals = feld.Decimals,
        Attribute = FieldAttribute.Variable,
        DefaultValue = feld.DefaultValue,
        Zielweg = feld.Zielweg,
    };

    private Segment BuildSegment(RecordDefinition definition, RunExecutor exec)
    {
        var segment = new Segment(definition.Name);

        // Parts are written in definition order, fills and fields interleaved.
        foreach (var part in definition.Parts)
        {
            switch (part)
            {
                case FillDefinition fill:
                    // A fill is written as its literal, with system constants resolved.
                    segment.Add(Laufwert(fill.Value));
                    break;
                // Unlike tree output, record output formats each field with its own attribute.
                case FieldDefinition field:
                    segment.Add(FieldFormatter.Format(field, RunExecutor.Text(exec.GetVar(field.Name)), _def.Global.DecimalCharacter, definition.Name, exec.QuellDezimalzeichen));
                    break;
            }
        }

        return segment;
    }
}
