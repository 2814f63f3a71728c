using System;
using System.Collections.Generic;
using System.Linq;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

/// <summary>Ein Satz des Inhouse-Layouts: seine Satzart und die Namen seiner Spalten in der Reihenfolge der Datei.</summary>
public sealed record Inhousesatz(string Kennung, IReadOnlyList<string> Spalten);

/// <summary>
///     Das Layout einer Inhousedatei: je Satz die Namen seiner Spalten samt Feldtrenner.
/// </summary>
public sealed class Inhouselayout
{
    /// <summary>Erwartete Feldtrenner; der erste, der in allen Zeilen vorkommt, setzt sich durch.</summary>
    private static readonly char[] Trenner = { ';', '\t', '|', ',' };

    private Inhouselayout(char feldtrenner, IReadOnlyList<Inhousesatz> saetze)
    {
        Feldtrenner = feldtrenner;
        Saetze = saetze;
    }

    /// <summary>Der Feldtrenner der Datei.</summary>
    public char Feldtrenner { get; }

    /// <summary>Die Sätze in der Reihenfolge ihres ersten Auftretens.</summary>
    public IReadOnlyList<Inhousesatz> Saetze { get; }

    /// <summary>Liest die Layout-Datei; Leerzeilen und „*"-Zeilen werden übersprungen.</summary>
    public static Inhouselayout Lies(string text)
    {
        List<string> zeilen = text
            .Replace("\r\n", "\n")
            .Split('\n')
            .Select(z => z.Trim())
            .Where(z => z.Length > 0 && !z.StartsWith('*'))
            .ToList();
        if (zeilen.Count == 0) throw new InvalidOperationException(Texte.IL_Leer);

        // The first delimiter in this order found on every line wins; if a single line lacks all
        // of them, ';' is used.
        char feldtrenner = Trenner.FirstOrDefault(t => zeilen.All(z => z.Contains(t)), ';');

        List<Inhousesatz> saetze = new();
        foreach (string zeile in zeilen)
        {
            List<string> felder = zeile.Split(feldtrenner).Select(t => t.Trim()).ToList();
            // Split always returns at least one element, so index 0 exists.
            string kennung = felder[0];
            if (kennung.Length == 0) throw new InvalidOperationException(string.Format(Texte.IL_OhneSatzart, zeile));
            // Empty fields are dropped, so "A;;B;" yields columns A and B.
            List<string> spalten = felder.Skip(1).Where(t => t.Length > 0).ToList();

            // Record types match case-insensitively, so "kopf" repeats "KOPF". A repeat must list
            // the same columns in the same order and spelling; otherwise it throws, and an exact
            // repeat is skipped.
            Inhousesatz? vorhanden = saetze.FirstOrDefault(s => s.Kennung.Equals(kennung, StringComparison.OrdinalIgnoreCase));
            if (vorhanden is not null)
            {
                if (!vorhanden.Spalten.SequenceEqual(spalten))
                    throw new InvalidOperationException(string.Format(Texte.IL_Doppelt, kennung));
                continue;
            }

            saetze.Add(new Inhousesatz(kennung, spalten));
        }

        return new Inhouselayout(feldtrenner, saetze);
    }
}
