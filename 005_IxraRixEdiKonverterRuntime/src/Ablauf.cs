namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Was ein Testlauf getan hat, Schritt für Schritt, wie ihn der
/// <see cref="Ablaufrekorder"/> mitschreibt: die Quellsätze, die Anweisungen und
/// die Feldwerte, mit denen der Lauf begann.
/// </summary>
public sealed class Ablauf
{
    public Ablauf(IReadOnlyDictionary<string, string> anfangswerte, int hoechstens)
    {
        Anfangswerte = anfangswerte;
        Hoechstens = hoechstens;
    }

    /// <summary>Die Feldwerte vor dem ersten Schritt.</summary>
    public IReadOnlyDictionary<string, string> Anfangswerte { get; }

    /// <summary>Wie viele Schritte der Ablauf höchstens hält.</summary>
    public int Hoechstens { get; }

    public List<Ablaufschritt> Schritte { get; } = [];

    /// <summary>Die gelesenen Quellsätze; Satz 1 steht an der Stelle 0.</summary>
    public List<string> Quellsaetze { get; } = [];

    /// <summary>Der Grund, aus dem der Lauf abbrach; <c>null</c>, wenn er durchlief.</summary>
    public string? Fehler { get; set; }

    /// <summary>Die Grenze wurde erreicht, spätere Schritte fehlen.</summary>
    public bool Abgeschnitten { get; set; }

    /// <summary>Die Ausgabe bis einschließlich des Schritts; vor dem ersten Schritt leer.</summary>
    public IEnumerable<string> Ausgabe(int schritt) =>
        Schritte.Take(schritt + 1).SelectMany(s => s.Geschrieben);

    /// <summary>Der Quellsatz, in dem der Schritt lief; in START und vor dem ersten Satz leer.</summary>
    public string Quellsatz(Ablaufschritt schritt) =>
        schritt.Satz > 0 && schritt.Satz <= Quellsaetze.Count ? Quellsaetze[schritt.Satz - 1] : "";

    /// <summary>Die Feldwerte nach dem Schritt; mit -1 die Anfangswerte.</summary>
    public IEnumerable<KeyValuePair<string, string>> Zustand(int schritt) => Werte(schritt);

    /// <summary>Welche der <paramref name="felder"/> der Schritt verändert hat.</summary>
    public IReadOnlyList<string> GeaenderteFelder(int schritt, ISet<string> felder)
    {
        if (schritt < 0 || schritt >= Schritte.Count || felder.Count == 0)
        {
            return [];
        }

        // The halted fields come from the field list, so they are compared without case.
        return Schritte[schritt].Geaendert
            .Select(g => g.Item1)
            .Where(f => felder.Contains(f, StringComparer.OrdinalIgnoreCase))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Der nächste Schritt nach (oder vor) <paramref name="schritt"/>, an dem der Lauf hält:
    /// eine Zeile mit Haltepunkt, deren Bedingung mit den Werten vor dem Schritt zutrifft, oder
    /// ein Schritt, der ein gehaltenes Feld verändert. -1, wenn keiner folgt.
    /// </summary>
    public int NaechsterHalt(int schritt, Haltepunkte halte, bool vorwaerts)
    {
        if (halte.Leer)
        {
            return -1;
        }

        for (var i = vorwaerts ? schritt + 1 : schritt - 1; i >= 0 && i < Schritte.Count; i += vorwaerts ? 1 : -1)
        {
            var s = Schritte[i];
            // A source record step has no line of the definition.
            if (s.Art != Schrittart.Satz && s.Zeile > 0 && halte.Zeilen.TryGetValue(s.Zeile, out var bedingung)
                && (bedingung == null || bedingung.Trifft(Werte(i - 1))))
            {
                return i;
            }

            if (GeaenderteFelder(i, halte.Felder).Count > 0)
            {
                return i;
            }
        }

        return -1;
    }

    private Dictionary<string, string> Werte(int schritt)
    {
        var werte = new Dictionary<string, string>(Anfangswerte, StringComparer.OrdinalIgnoreCase);
        foreach (var s in Schritte.Take(schritt + 1))
        {
            foreach (var (feld, wert) in s.Geaendert)
            {
                werte[feld] = wert;
            }
        }

        return werte;
    }
}

/// <summary>
/// Ein Schritt des <see cref="Ablauf"/>s: ein gelesener Satz oder eine Anweisung mit
/// ihrem Ergebnis, den veränderten Feldern und dem Geschriebenen.
/// </summary>
public sealed class Ablaufschritt(int nummer, string sektion, int satz, int zeile, Schrittart art, string anweisung)
{
    /// <summary>Die laufende Nummer, ab 1.</summary>
    public int Nummer { get; } = nummer;

    /// <summary>START, RUN oder END.</summary>
    public string Sektion { get; } = sektion;

    /// <summary>Die Nummer des Quellsatzes; 0 vor dem ersten.</summary>
    public int Satz { get; } = satz;

    /// <summary>Die Zeile der Definition; 0 für einen Quellsatz.</summary>
    public int Zeile { get; } = zeile;

    public Schrittart Art { get; } = art;

    /// <summary>Der Text der Anweisung oder des Satzes.</summary>
    public string Anweisung { get; } = anweisung;

    public string? Ergebnis { get; set; }

    public string? Fehler { get; set; }

    /// <summary>Die veränderten Felder mit ihrem neuen Wert.</summary>
    public List<(string, string)> Geaendert { get; } = [];

    /// <summary>Was der Schritt in die Ausgabe schrieb.</summary>
    public List<string> Geschrieben { get; } = [];
}

/// <summary>
/// Wo ein <see cref="Ablauf"/> hält: an Zeilen der Definition, gegebenenfalls nur unter
/// einer <see cref="Haltebedingung"/>, und an Schritten, die eines der Felder verändern.
/// </summary>
public sealed class Haltepunkte
{
    /// <summary>Zeile der Definition und ihre Bedingung; <c>null</c> hält immer.</summary>
    public Dictionary<int, Haltebedingung?> Zeilen { get; } = [];

    public HashSet<string> Felder { get; } = new(StringComparer.OrdinalIgnoreCase);

    public bool Leer => Zeilen.Count == 0 && Felder.Count == 0;
}
