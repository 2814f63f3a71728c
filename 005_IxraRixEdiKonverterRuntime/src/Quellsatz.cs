/*
 * Splits one source record into groups and then fields, using the delimiters, release character
 * and fixed widths of the Quellformat it is given. A fixed-width record is cut by position into a
 * single group. Any other record is split at the group delimiter, if there is one, then at the
 * field delimiter, and release characters are removed last. The accessors take 1-based positions
 * and return an empty string for any position out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>Ein Quellsatz, zerlegt nach Segmenten und Feldern.</summary>
public sealed class Quellsatz
{
    public Quellsatz(string text, Quellformat format)
    {
        Text = text;
        _hatGruppen = format.HatGruppen;
        // Feste Satzlänge: an den Feldbreiten schneiden statt am Trenner; der ganze Satz ist eine Gruppe.
        if (format.HatFesteSatzlaenge)
        {
            _gruppen = [text];
            _felder = [NachStellen(text, format.FesteBreiten)];
            return;
        }
        List<string> teile = !_hatGruppen ? [text] : format.Zerlege(text, format.Gruppentrenner);
        _gruppen = [.. teile.Select(format.Entwerte)];
        // Fields are split from the raw group text before Entwerte runs, so a released field
        // delimiter inside a group still does not separate fields.
        _felder = [.. teile.Select(g => format.Zerlege(g, format.Feldtrenner).Select(format.Entwerte).ToList())];
    }

    private static List<string> NachStellen(string text, IReadOnlyList<int> breiten)
    {
        var felder = new List<string>(breiten.Count);
        var an = 0;
        foreach (var breite in breiten)
        {
            // Once the text is used up, or for a width of zero or less, the field is empty, so the
            // list always has one entry per width.
            if (an >= text.Length || breite <= 0) { felder.Add(""); continue; }
            var laenge = Math.Min(breite, text.Length - an);
            felder.Add(text.Substring(an, laenge).TrimEnd());
            an += breite;
        }
        return felder;
    }

    public string Text { get; }

    private readonly bool _hatGruppen;
    private readonly List<string> _gruppen;
    private readonly List<List<string>> _felder;

    public string Kennung => _felder[0].Count > 0 ? _felder[0][0] : "";

    public string Feld(int n) => _hatGruppen ? Wert(_gruppen, n) : Wert(_felder[0], n);
    public string Feld(int gruppe, int feld) => gruppe < 1 || gruppe > _felder.Count ? "" : Wert(_felder[gruppe - 1], feld);

    private static string Wert(IReadOnlyList<string> liste, int n) => n < 1 || n > liste.Count ? "" : liste[n - 1];
}
