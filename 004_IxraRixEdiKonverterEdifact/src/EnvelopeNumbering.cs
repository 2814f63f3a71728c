using System.Globalization;

namespace IxraRix.EdiKonverter.Edifact;

/// <summary>Berechnet die Zählfelder der Umschläge neu und prüft, ob ein Nachrichtenstrom unversehrt übermittelt wurde.</summary>
public static class EnvelopeNumbering
{
    /// <summary>Setzt jede Segmentsumme eines UNT und die Nachrichtenanzahl eines UNZ mit den Anzahlen des Stroms gleich.</summary>
    public static void Recount(EdifactDocument document)
    {
        foreach (var (unh, unt, segments) in Messages(document))
        {
            // The count includes UNH and UNT themselves, e.g. UNH as segment 3 and UNT as segment
            // 10 gives 8.
            unt.SetValue(0, 0, segments.ToString(CultureInfo.InvariantCulture));
            // The reference in UNT is copied from the first element of its UNH.
            unt.SetValue(1, 0, unh.Value(0, 0));
        }

        var unb = document.FirstOrDefaultByTag("UNB");
        var unz = document.FirstOrDefaultByTag("UNZ");

        // Without UNZ there is nothing further to recount. Only the first UNB and UNZ in the
        // stream are used.
        if (unz == null)
            return;

        unz.SetValue(0, 0, CountForUnz(document).ToString(CultureInfo.InvariantCulture));

        if (unb != null)
            unz.SetValue(1, 0, unb.Value(4, 0));
    }

    /// <summary>Listet die Unstimmigkeiten der Zählfelder auf. Eine leere Liste bedeutet, dass der Strom unversehrt ist.</summary>
    public static List<string> Check(EdifactDocument document)
    {
        var problems = new List<string>();

        foreach (var (unh, unt, segments) in Messages(document))
        {
            var reference = unh.Value(0, 0);

            // This is a string comparison, so "08" against a count of 8 is reported as a mismatch.
            if (unt.Value(0, 0) != segments.ToString(CultureInfo.InvariantCulture))
                problems.Add(string.Format(Texte.Umschlag_UntZahl, reference, Quote(unt.Value(0, 0)), segments));

            if (unt.Value(1, 0) != reference)
                problems.Add(string.Format(Texte.Umschlag_UntVerweis, reference, Quote(unt.Value(1, 0)), Quote(reference)));
        }

        var unb = document.FirstOrDefaultByTag("UNB");
        var unz = document.FirstOrDefaultByTag("UNZ");

        if (unz == null)
        {
            // A missing UNZ counts as a problem only when a UNB opens the stream.
            if (unb != null)
                problems.Add(Texte.Umschlag_UnzFehlt);

            return problems;
        }

        var count = CountForUnz(document);

        if (unz.Value(0, 0) != count.ToString(CultureInfo.InvariantCulture))
            problems.Add(string.Format(Texte.Umschlag_UnzZahl, Quote(unz.Value(0, 0)), count));

        if (unb != null && unz.Value(1, 0) != unb.Value(4, 0))
            problems.Add(string.Format(Texte.Umschlag_UnzVerweis, Quote(unz.Value(1, 0)), Quote(unb.Value(4, 0))));

        return problems;
    }

    /// <summary>Im UNZ steht die Anzahl der Nachrichten, im Bündelfall die Anzahl der Bündel.</summary>
    private static int CountForUnz(EdifactDocument document)
    {
        var groups = document.ByTag("UNG").Count();

        // With groups present UNZ counts UNG segments, e.g. 2 UNG around 5 UNH gives 2. Otherwise
        // all UNH are counted.
        return groups > 0 ? groups : document.ByTag("UNH").Count();
    }

    /// <summary>Jede Nachricht vom UNH bis zu seinem UNT, als Paar aus beiden Segmenten und ihrer Segmentzahl.</summary>
    private static IEnumerable<(EdifactSegment Unh, EdifactSegment Unt, int Segments)> Messages(EdifactDocument document)
    {
        for (var u = 0; u < document.Segments.Count; u++)
        {
            if (document.Segments[u].Tag != "UNH")
                continue;

            for (var t = u + 1; t < document.Segments.Count; t++)
            {
                if (document.Segments[t].Tag != "UNT")
                    continue;

                // t - u + 1 counts both ends, e.g. u = 2 and t = 9 gives 8.
                yield return (document.Segments[u], document.Segments[t], t - u + 1);

                // The search goes on after this UNT. A UNH with no later UNT yields nothing, and a
                // second UNH before the UNT is counted inside the first message.
                u = t;

                break;
            }
        }
    }

    private static string Quote(string value)
        => value.Length == 0 ? "nichts" : "'" + value + "'";
}
