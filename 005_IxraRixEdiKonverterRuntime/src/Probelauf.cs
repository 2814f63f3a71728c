using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Der Probelauf aus dem Editor: Definition und Beispieldatei gehen hinein, und
/// Diagnosen samt Ausgabe kommen heraus - ohne dass es den Lauf gibt, für den die
/// Definition geschrieben ist.
/// </summary>
public static class Probelauf
{
    /// <summary>
    /// Die statische Prüfung allein - sie tastet keine Quelle an und kommt daher auch
    /// ohne eine Beispieldatei aus, die <see cref="Fuehre"/> braucht.
    /// </summary>
    public static IReadOnlyList<Diagnose> Pruefe(string definition)
    {
        // Only interprets; nothing is read or converted.
        return new DslInterpreter().Interpret(definition).Diagnostics;
    }

    /// <summary>
    /// Die Sätze der Beispieldatei, wie der Leser des Laufs sie liefert, mit
    /// Zeilenumbrüchen als Leerzeichen und höchstens <paramref name="hoechstens"/> an der Zahl.
    ///
    /// <para>
    /// Nicht die Datei selbst ist der Maßstab, sondern das, was der Leser daraus
    /// macht.
    /// </para>
    /// </summary>
    public static Beispieldatei Beispielsaetze(string definitionstext, string eingabe, int hoechstens = 5000)
    {
        var definition = new DslInterpreter().Interpret(definitionstext);
        // eingabe is passed by reference, so the records are split from whatever Lies leaves in
        // it.
        var format = Quellformat.Lies(definition.Source, definition.Global, ref eingabe);

        // The cap applies before line breaks are replaced; a CRLF pair turns into two spaces.
        return new(format.Saetze(eingabe).Take(hoechstens)
                        .Select(s => s.Text.Replace('\r', ' ').Replace('\n', ' '))
                        .ToList(),
                   format.HatGruppen, format.Gruppentrenner, format.Feldtrenner, format.Freigabe, format.Trennzeichen);
    }

    /// <summary>
    /// Die Werte, die ein Lesemuster aus der Beispieldatei bezeichnet - derselbe
    /// Leser wie im Lauf, mit den Trennzeichen aus der Definition. Damit sieht der
    /// Anwender noch beim Schreiben der Abbildung, was ein Zeigen fassen wird. Jeder
    /// Wert kommt einmal vor, in der Reihenfolge der Sätze, und höchstens
    /// <paramref name="hoechstens"/> an der Zahl.
    /// </summary>
    public static IReadOnlyList<string> Musterwerte(string definitionstext, string eingabe, string muster, int hoechstens = 3)
    {
        var aufruf = Muster.Aufruf.Match(muster.Trim());
        // A text that is not a read call yields no values, and the definition is then not
        // interpreted at all.
        if (aufruf is not { Success: true })
        {
            return [];
        }

        var definition = new DslInterpreter().Interpret(definitionstext);
        var format = Quellformat.Lies(definition.Source, definition.Global, ref eingabe);

        List<string> werte = [];
        foreach (var satz in format.Saetze(eingabe))
        {
            if (Muster.Lies(satz.Text, aufruf.Groups["muster"].Value, aufruf.Groups["rest"].Value,
                            format.Trennzeichen, format.Freigabe, out var wert) && !werte.Contains(wert))
            {
                werte.Add(wert);
                // The limit is checked only after adding, so a limit of zero or less still returns
                // the first value found.
                if (werte.Count >= hoechstens)
                {
                    break;
                }
            }
        }

        return werte;
    }

    /// <summary>
    /// Führt die Definition auf einer Muster-Eingabe aus. Fehler des Laufs - ein
    /// unbekannter Wert, ein Schalter, der auf nichts trifft - kommen als Ergebnis
    /// zurück, nicht als Ausnahme; den Editor geht der Fehler dieses einzelnen Laufs
    /// nichts an.
    /// </summary>
    /// <param name="partner">Der Partner, aus dem die Systemkonstanten des Laufs
    /// entstehen.</param>
    /// <param name="absenderGln">Die GLN des Absenders, die mit dem Partner in die
    /// Systemkonstanten eingeht.</param>
    /// <param name="jetzt">Der Zeitpunkt, der für <c>Now</c> gilt.</param>
    public static Probeergebnis Fuehre(string definitionstext, string eingabe, Partner? partner = null,
                                       string? absenderGln = null, DateTime? jetzt = null)
    {
        var definition = new DslInterpreter().Interpret(definitionstext);
        // Any diagnostic at all prevents the run. Ausgabe and Fehler stay null, and Erfolgreich is
        // false because of Befunde.
        if (definition.Diagnostics.Count > 0)
        {
            return new(definition.Diagnostics, Ausgabe: null, Fehler: null);
        }

        foreach (var (schluessel, wert) in Systemkonstanten.Fuer(partner, absenderGln))
        {
            // Overwrites entries of the same name already in the definition's system values.
            definition.Global.Systemwerte[schluessel] = wert;
        }

        try
        {
            var engine = new MappingEngine(definition);
            // Null leaves the engine's own clock; a fixed time keeps Now identical across test
            // runs.
            engine.Jetzt = jetzt is { } zeit ? () => zeit : null;

            var wandlung = engine.Wandle(eingabe);
            return new Probeergebnis([], wandlung.Ausgabe, Fehler: null)
            {
                Warnungen = wandlung.Warnungen,
                Anwenderfehler = wandlung.Anwenderfehler,
                Zusatz = wandlung.Zusatz,
            };
        }
        catch (Exception e) when (e is InvalidOperationException or NotSupportedException)
        {
            return new(Befunde: [], Ausgabe: null, Fehler: e.Message);
        }
    }

    /// <summary>
    /// Der Lauf mit dem, was er getan hat - für den Vergleich im Editor, der zu einer
    /// Zeile zeigt, was an ihr hängt. <paramref name="hoechstens"/> deckelt die Zahl
    /// der Einträge, damit ein Probelauf an einer großen Eingabe den Editor nicht
    /// einfrieren lässt.
    /// </summary>
    public static (Probeergebnis, Ablauf?) FuehreMitAblauf(string definitionstext, string eingabe,
                                                           Partner? partner = null, string? absenderGln = null,
                                                           int hoechstens = Ablaufrekorder.StandardHoechstens)
    {
        var definition = new DslInterpreter().Interpret(definitionstext);
        if (definition.Diagnostics.Count > 0)
        {
            return (new(definition.Diagnostics, Ausgabe: null, Fehler: null), null);
        }

        foreach (var (schluessel, wert) in Systemkonstanten.Fuer(partner, absenderGln))
        {
            definition.Global.Systemwerte[schluessel] = wert;
        }

        // Created before the try so the catch can record the abort in the same trace.
        var rekorder = new Ablaufrekorder(hoechstens);
        try
        {
            var wandlung = new MappingEngine(definition) { Rekorder = rekorder }.Wandle(eingabe);
            var ergebnis = new Probeergebnis([], wandlung.Ausgabe, Fehler: null)
            {
                Warnungen = wandlung.Warnungen,
                Anwenderfehler = wandlung.Anwenderfehler,
                Zusatz = wandlung.Zusatz,
            };
            return (ergebnis, rekorder.Ablauf);
        }
        catch (Exception e) when (e is InvalidOperationException or NotSupportedException)
        {
            // The trace is still returned, ending with the reason the run stopped.
            rekorder.Abbruch(e.Message);
            return (new(Befunde: [], Ausgabe: null, Fehler: e.Message), rekorder.Ablauf);
        }
    }
}

/// <summary>
/// Das Ergebnis eines Probelaufs: die Befunde der Prüfung, die Ausgabe oder der
/// Fehler des Laufs samt dessen Warnungen und Anwenderfehlern.
/// </summary>
public record Probeergebnis(IReadOnlyList<Diagnose> Befunde, string? Ausgabe, string? Fehler)
{
    public IReadOnlyList<string> Warnungen { get; init; } = [];

    public IReadOnlyList<string> Anwenderfehler { get; init; } = [];

    public Zusatzausgabe? Zusatz { get; init; }

    /// <summary>
    /// Output that comes with user errors still counts as failed; warnings do not affect success.
    /// </summary>
    public bool Erfolgreich => Befunde.Count == 0 && Fehler == null && Anwenderfehler.Count == 0;
}

/// <summary>
/// Die Beispieldatei in der Form, in der das Muster sie zu lesen hat, mit den
/// Trennzeichen und der Freigabe des Quellformats.
/// </summary>
public sealed record Beispieldatei(IReadOnlyList<string> Saetze, bool Edifact, string? Gruppentrenner,
                                   string Feldtrenner, char? Freigabe, IReadOnlyList<string> Trennzeichen);
