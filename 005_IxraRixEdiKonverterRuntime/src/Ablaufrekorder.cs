using System.Collections.Generic;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Schreibt beim Testlauf mit, was der Konverter mit dem Satz gemacht hat.
///
/// Ein Schritt je Anweisung: was sie tat, woraus das Ergebnis folgte und welche
/// Felder sie veränderten. Solange <see cref="Beginne"/> nicht aufgerufen wurde,
/// schreiben die Anweisungen nichts mit.
/// </summary>
public sealed class Ablaufrekorder
{
    /// <summary>
    /// Wie viele Schritte er höchstens hält; danach gilt der Ablauf als abgeschnitten.
    /// </summary>
    public const int StandardHoechstens = 200_000;

    /// <summary>
    /// Upper bound on the number of steps. Steps are numbered from 1, so with 200000 the step
    /// numbered 200000 is the last one kept.
    /// </summary>
    private readonly int _hoechstens;
    private int _satz;
    private Ablaufschritt? _offen;
    private string _sektion = "";

    public Ablaufrekorder(int hoechstens = StandardHoechstens)
    {
        _hoechstens = hoechstens;
    }

    /// <summary>Der geschriebene Ablauf; vor dem Testlauf leer.</summary>
    public Ablauf? Ablauf { get; private set; }

    /// <summary>True seit dem Beginn des Ablaufs -- solange die Grenze nicht erreicht ist.</summary>
    private bool Zeichnet => Ablauf is { Abgeschnitten: false };

    /// <summary>
    /// Starts a new Ablauf on every call, with the limit from the constructor. Until the first
    /// call, every recording method returns without effect.
    /// </summary>
    internal void Beginne(IReadOnlyDictionary<string, string> anfangswerte)
    {
        Ablauf = new Ablauf(anfangswerte, _hoechstens);
    }

    /// <summary>Beginnt eine neue Sektion; die Satzzählung fängt neu an.</summary>
    internal void Sektion(string name)
    {
        _sektion = name;
        _satz = 0;
    }

    /// <summary>Hält einen gelesenen Quellsatz fest und öffnet einen Schritt für ihn.</summary>
    internal void Quellsatz(string text)
    {
        if (Ablauf == null)
        {
            return;
        }

        // Source records are still collected after the step limit is reached. Only the step is
        // dropped, in Oeffne.
        Ablauf.Quellsaetze.Add(text);
        // The record number is the position among all source records of the Ablauf, not only those
        // of the current section. The third text recorded gives "Satz 3".
        _satz = Ablauf.Quellsaetze.Count;
        Oeffne(Schrittart.Satz, 0, $"Satz {_satz}: {text}", null);
    }

    internal void Anweisung(IRunNode anweisung, string? ergebnis = null)
    {
        Oeffne(Art(anweisung), anweisung.Zeile, Text(anweisung), ergebnis);
    }

    /// <summary>
    /// Das Ergebnis der offenen Anweisung, das erst nach ihrem Lauf feststeht: etwa
    /// bei einer Bedingung oder dem Ende eines <c>WHILE</c>.
    /// </summary>
    internal void Ergebnis(string ergebnis)
    {
        // Before Beginne and after truncation there is no open step to attach to, so the result is
        // dropped.
        if (Zeichnet && _offen != null)
        {
            _offen.Ergebnis = ergebnis;
        }
    }

    internal void Gesetzt(string feld, object? wert)
    {
        if (Zeichnet && _offen != null)
        {
            _offen.Geaendert.Add((feld, RunExecutor.Text(wert)));
        }
    }

    internal void Geschrieben(string text)
    {
        if (Zeichnet && _offen != null)
        {
            _offen.Geschrieben.Add(text);
        }
    }

    public void Abbruch(string grund)
    {
        // The error is stored even after truncation, so a truncated Ablauf still shows why the run
        // stopped.
        if (Ablauf == null)
        {
            return;
        }

        Ablauf.Fehler = grund;
        if (_offen != null)
        {
            _offen.Fehler = grund;
        }
    }

    private void Oeffne(Schrittart art, int zeile, string text, string? ergebnis)
    {
        if (Ablauf == null || Ablauf.Abgeschnitten)
        {
            return;
        }

        // On reaching the limit, the step is not added and _offen is cleared. Later results and
        // field changes then cannot attach to the last kept step.
        if (Ablauf.Schritte.Count >= _hoechstens)
        {
            Ablauf.Abgeschnitten = true;
            _offen = null;
            return;
        }

        _offen = new Ablaufschritt(Ablauf.Schritte.Count + 1, _sektion, _satz, zeile, art, text)
        {
            Ergebnis = ergebnis,
        };
        Ablauf.Schritte.Add(_offen);
    }

    private static Schrittart Art(IRunNode anweisung)
    {
        // Several node types share a step kind: While and For are both Schleife, and Insert and
        // SqlLink are both Einfuegen.
        return anweisung switch
        {
            AssignmentNode => Schrittart.Zuweisung,
            IfNode => Schrittart.Bedingung,
            WriteNode => Schrittart.Schreiben,
            IncreaseNode => Schrittart.Erhoehen,
            WhileNode => Schrittart.Schleife,
            ForNode => Schrittart.Schleife,
            InsertNode => Schrittart.Einfuegen,
            SqlLinkNode => Schrittart.Einfuegen,
            ChangeTargetNode => Schrittart.Zielwechsel,
            CallNode => Schrittart.Meldung,
            _ => Schrittart.Sonstiges,
        };
    }

    private static string Text(IRunNode anweisung)
    {
        // An increase by 1 reads "INC (x)"; an increase by 5 reads "INC (x, 5)".
        return anweisung switch
        {
            IfNode bedingung => "IF " + bedingung.Condition.Raw,
            IncreaseNode erhoehung => erhoehung.Amount == 1
                ? "INC (" + erhoehung.Variable + ")"
                : $"INC ({erhoehung.Variable}, {erhoehung.Amount})",
            _ => anweisung.ToString() ?? "",
        };
    }
}
