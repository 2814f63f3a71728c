using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Domain
{
    /// <summary>Regeln für den Namen der einzulesenden Datei.</summary>
    public static class Eingabename
    {
        static readonly char[] Platzhalter = { '*', '?' };

        /// <summary>Ein Muster statt eines konkreten Namens.</summary>
        public static bool IstMuster(string pfad) =>
            Path.GetFileName(pfad?.Trim() ?? "").IndexOfAny(Platzhalter) >= 0;

        /// <summary>Prüft den eingegebenen Namen. <see langword="null"/> heißt: in Ordnung.</summary>
        public static string? Pruefe(string? pfad)
        {
            string eingabe = pfad?.Trim() ?? "";
            if (eingabe.Length == 0)
                return Texte.EingabedateiFehlt;
            string? ordner = Path.GetDirectoryName(eingabe);
            // Wildcards are allowed only in the file name part, so this check runs before the
            // pattern test.
            if ((ordner ?? "").IndexOfAny(Platzhalter) >= 0)
                return string.Format(Texte.PlatzhalterImOrdner, eingabe);
            if (!IstMuster(eingabe))
                return null;
            // A pattern needs a folder to search in: "*.edi" on its own is rejected, while
            // "C:\in\*.edi" passes.
            if ((ordner ?? "").Length == 0)
                return string.Format(Texte.MusterOhneOrdner, eingabe);
            return null;
        }

        /// <summary>Ob der Dateiname zu dem Muster passt; verglichen werden nur die Dateinamen, ohne
        /// Unterschied von Groß- und Kleinschreibung.</summary>
        public static bool Passt(string dateiname, string muster) =>
            Regex.IsMatch(Path.GetFileName(dateiname),
                "^" + AlsAusdruck(Path.GetFileName(muster.Trim())) + "$",
                RegexOptions.IgnoreCase);

        /// <summary>
        /// Each * becomes .*, each ? becomes a single character, and everything else is escaped;
        /// "A?.*" gives "A.\..*".
        /// </summary>
        public static string AlsAusdruck(string namensteil) => string.Concat(namensteil.Select(c => c switch
        {
            '*' => ".*",
            '?' => ".",
            _ => Regex.Escape(c.ToString()),
        }));
    }
}
