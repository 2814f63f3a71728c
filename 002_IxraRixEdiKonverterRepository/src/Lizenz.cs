/*
 * Checks license texts for the interface modules and returns a Lizenzstatus. A file or editor text
 * may be Base64-wrapped; it is unwrapped, split at '|' into four or five fields, and checked for
 * product, date, modules and an RSA signature. Only a correctly signed license is then checked
 * against the machine name and expiry date. The public methods supply the machine name, today's
 * UTC date and the built-in key to internal overloads that take these as parameters. Einspielen
 * runs the same check before copying a file to its target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxraRix.EdiKonverter.Repository
{
    /// <summary>
    /// Lizenzen der lizenzpflichtigen IxraRix-Schnittstellenmodule: EDIFACT, JSON/XML, ZUGFeRD/X-Rechnungen.
    /// </summary>
    /// <remarks>
    /// Gegengeprüft wird die Signatur mit dem öffentlichen <see cref="OeffentlicherSchluessel"/>.
    /// Die internen Überladungen nehmen Maschine, Datum und Schlüssel als Parameter entgegen.
    /// </remarks>
    public static class Lizenz
    {
        public const string Dateiname = "license.dat";
        /// <summary>
        /// Must equal the first field exactly and is also the start of the signed text. Changing it
        /// makes every existing license fail.
        /// </summary>
        public const string Produkt = "IxraRix.EdiKonverter";

        /// <summary>
        /// Öffentlicher Schlüssel zur Prüfung der Signatur.
        /// </summary>
        private const string OeffentlicherSchluessel = """
            -----BEGIN PUBLIC KEY-----
            MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAvHjMYGMLBKO9n46Xl2/L
            LTq/d2nYUWDs1qABVQxewxv4MFUB2MVBtJRz4Xs/Ft6YKpcsFGbX2OfCZmHY+qz4
            kdPBzXZSJbg6YFHEZ5x7P63VYBwRzmS74uGUyTcgHFl4kRzvAGtjHsIlZBj6CbkR
            wr2LCGqCKq7Ga8MBG7uIPDfI3aPlTZlM7wFdclOWaHwYdAIHKMfFxF3hPOrFb6ZG
            8uWIEdOesMF94fP/bRQfIgTdSEk3oGSN1Fl3me/Oq5fwE04ugCjIMlBxouxVGyZT
            7B/9Gqsrezvf4LlLVk7H3cIKGOuzn0mKGLB/8cGwdL8pfPtVud+NL3I6TZZcNVXp
            cQIDAQAB
            -----END PUBLIC KEY-----
            """;

        /// <summary>
        /// Kennung des Moduls in der Modulangabe der Lizenzdatei.
        /// </summary>
        public static string Kennung(Lizenzmodul modul) => modul switch
        {
            Lizenzmodul.Edifact => "EDIFACT",
            Lizenzmodul.JsonXml => "JSONXML",
            Lizenzmodul.Zugferd => "ZUGFERD",
            _ => throw new ArgumentOutOfRangeException(nameof(modul)),
        };

        /// <summary>
        /// Anzeigename des Moduls.
        /// </summary>
        public static string Anzeigename(Lizenzmodul modul) => modul switch
        {
            Lizenzmodul.Edifact => "EDIFACT",
            Lizenzmodul.JsonXml => "JSON/XML",
            Lizenzmodul.Zugferd => "ZUGFeRD",
            _ => modul.ToString(),
        };

        /// <summary>
        /// Prüft die Lizenzdatei unter dem angegebenen Pfad.
        /// </summary>
        public static Lizenzstatus Pruefe(string pfad) =>
            Pruefe(pfad, Environment.MachineName, DateTime.UtcNow.Date, OeffentlicherSchluessel);

        /// <summary>Prüft eine aus dem Editor eingegebene Lizenz.</summary>
        public static Lizenzstatus PruefeText(string lizenz) =>
            PruefeText(lizenz, Environment.MachineName, DateTime.UtcNow.Date, OeffentlicherSchluessel);

        /// <summary>
        /// Prüft eine Lizenzdatei und kopiert sie bei Gültigkeit an das Ziel.
        /// </summary>
        public static Lizenzstatus Einspielen(string quelle, string ziel) =>
            Einspielen(quelle, ziel, Environment.MachineName, DateTime.UtcNow.Date, OeffentlicherSchluessel);

        /// <summary>
        /// A missing or unreadable file gives an invalid status with only a message. Otherwise the
        /// whole file content goes to PruefeText.
        /// </summary>
        internal static Lizenzstatus Pruefe(string pfad, string maschine, DateTime heute,
            string schluessel)
        {
            if (!File.Exists(pfad))
                return new Lizenzstatus(false,
                    string.Format(Texte.Lizenz_KeineDatei, pfad));

            string inhalt;
            try
            {
                inhalt = File.ReadAllText(pfad);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                return new Lizenzstatus(false, string.Format(Texte.Lizenz_NichtLesbar, ex.Message));
            }

            return PruefeText(inhalt, maschine, heute, schluessel);
        }

        internal static Lizenzstatus PruefeText(string lizenz, string maschine, DateTime heute,
            string schluessel)
        {
            // Trimming first removes a trailing newline from a file, which would otherwise break
            // Base64 decoding or end up in the signature field. For example,
            // "IxraRix.EdiKonverter|PC1|2027-03-31|EDIFACT:2027-03-31|c2ln" splits into five
            // fields.
            var felder = Entpacke(lizenz.Trim()).Split('|');
            // Three fields get their own message, checked before the general field-count check.
            if (felder.Length == 3)
                return new Lizenzstatus(false, Texte.Lizenz_Scheduler);

            // Fünf Felder: Produkt|Rechner|Gültigkeit|Module|Signatur. Vier: alt, ohne Module (dann
            // gilt EDIFACT und JSON/XML).
            // Die Signatur liegt immer am Ende.
            if (felder.Length is not (4 or 5))
                return new Lizenzstatus(false, Texte.Lizenz_Format);
            // An ordinal, case-sensitive comparison.
            if (felder[0] != Produkt)
                return new Lizenzstatus(false, string.Format(Texte.Lizenz_FalschesProdukt, felder[0]));

            var mitModulen = felder.Length == 5;
            var (maschineAngabe, datumText) = (felder[1], felder[2]);
            // With four fields the signature is field 3; with five it is field 4.
            var signatur = felder[^1];

            // The format must match exactly: "2027-3-31" fails to parse.
            if (!DateTime.TryParseExact(datumText, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var gueltigBis))
                return new Lizenzstatus(false, string.Format(Texte.Lizenz_Ablaufdatum, datumText));

            // Only the overall date is checked against today in this method. Per-module dates are
            // just passed on in the status.
            Dictionary<Lizenzmodul, DateTime> module;
            if (!mitModulen)
                // Altdateien ohne Modulangabe: gelten für EDIFACT und JSON/XML wie bisher.
                module = new Dictionary<Lizenzmodul, DateTime>
                {
                    [Lizenzmodul.Edifact] = gueltigBis,
                    [Lizenzmodul.JsonXml] = gueltigBis,
                };
            else if (LiesModule(felder[3]) is { } liste)
                module = liste;
            else
                return new Lizenzstatus(false, string.Format(Texte.Lizenz_Module, felder[3]));

            byte[] sig;
            try
            {
                // Signature text that is not valid Base64 is rejected before any cryptography
                // runs.
                sig = Convert.FromBase64String(signatur);
            }
            catch (FormatException)
            {
                return new Lizenzstatus(false, Texte.Lizenz_SignaturBeschaedigt);
            }

            // Signiert sind Produkt, Rechner, Gültigkeit und – falls vorhanden – die Module.
            var haerte = Encoding.UTF8.GetBytes(
                $"{Produkt}|{maschineAngabe}|{gueltigBis.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}" +
                (mitModulen ? "|" + felder[3] : ""));

            // The signed bytes are rebuilt from the constant product name, the machine field, the
            // reformatted date (identical to the field after the exact parse) and, with five
            // fields, the raw module field. Any change to the module text, even spacing, breaks
            // the signature.
            bool signiert;
            try
            {
                // A key that cannot be imported or a failing verification throws
                // CryptographicException and counts as unsigned. Verification uses SHA-256 with
                // PKCS#1 v1.5 padding.
                using var rsa = RSA.Create();
                rsa.ImportFromPem(schluessel);
                signiert = rsa.VerifyData(haerte, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (CryptographicException)
            {
                signiert = false;
            }

            // The order of checks is signature, then machine, then expiry. From this point on,
            // every status carries the machine and date from the file.
            if (!signiert)
                return new Lizenzstatus(false, Texte.Lizenz_SignaturUngueltig, maschineAngabe, gueltigBis);
            // "pc1" matches "PC1", because case is ignored.
            if (!string.Equals(maschineAngabe, maschine, StringComparison.OrdinalIgnoreCase))
                return new Lizenzstatus(false,
                    string.Format(Texte.Lizenz_AndererRechner, maschineAngabe, maschine),
                    maschineAngabe, gueltigBis);
            // The last day is still valid. With an end date of 2027-03-31, that day passes and
            // 2027-04-01 is expired.
            if (heute.Date > gueltigBis.Date)
                return new Lizenzstatus(false,
                    string.Format(Texte.Lizenz_Abgelaufen, gueltigBis), maschineAngabe, gueltigBis);

            // Only a successful check sets Module and Stichtag.
            return new Lizenzstatus(true, "", maschineAngabe, gueltigBis)
            {
                Module = module,
                Stichtag = heute.Date,
            };
        }

        /// <summary>Liest eine Modulangabe wie <c>EDIFACT:2027-03-31,JSONXML:2027-03-31</c>.</summary>
        private static Dictionary<Lizenzmodul, DateTime>? LiesModule(string liste)
        {
            // Empty entries are skipped, so an empty module field yields an empty dictionary
            // rather than null. If a name appears twice, the later date wins.
            var module = new Dictionary<Lizenzmodul, DateTime>();
            foreach (var eintrag in liste.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // "EDIFACT:2027-03-31" splits into two parts. A missing or extra colon, or a bad
                // date, returns null and rejects the whole license.
                var teile = eintrag.Split(':');
                if (teile.Length != 2 || !DateTime.TryParseExact(teile[1], "yyyy-MM-dd", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out var bis))
                    return null;
                // Bekannte Module übernehmen. Ein unbekannter Name ist kein Fehler der Datei: Sie nennt nur
                // Module, die es bei diesem Aufbau noch nicht gibt.
                foreach (var bekannt in Enum.GetValues<Lizenzmodul>())
                    if (Kennung(bekannt).Equals(teile[0], StringComparison.OrdinalIgnoreCase))
                        module[bekannt] = bis;
            }
            return module;
        }

        internal static Lizenzstatus Einspielen(string quelle, string ziel, string maschine,
            DateTime heute, string schluessel)
        {
            // Uses the same machine, date and key as the check. An invalid status is returned
            // unchanged, and nothing is copied.
            var status = Pruefe(quelle, maschine, heute, schluessel);
            if (!status.Gueltig)
                return status;

            try
            {
                // Creates the target's directory, including any missing parent folders.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ziel))!);
                // Full paths are compared case-insensitively, so no copy happens when source and
                // target are the same file. An existing target is overwritten.
                if (!string.Equals(Path.GetFullPath(quelle), Path.GetFullPath(ziel), StringComparison.OrdinalIgnoreCase))
                    File.Copy(quelle, ziel, overwrite: true);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // A failed copy keeps the machine and date from the successful check but marks the
                // status invalid.
                return new Lizenzstatus(false,
                    string.Format(Texte.Lizenz_NichtKopiert, ziel, ex.Message),
                    status.Maschine, status.GueltigBis);
            }

            return status;
        }

        /// <summary>
        /// Entpackt einen Base64-kodierten Lizenztext. Ein bereits lesbarer Lizenztext bleibt
        /// wie er ist.
        /// </summary>
        private static string Entpacke(string lizenz)
        {
            // A readable license contains '|', which is not a Base64 character. Decoding it
            // throws, and the text stays as it is.
            try
            {
                var entpackt = Encoding.UTF8.GetString(Convert.FromBase64String(lizenz));
                // Decoded text is only accepted if it contains the field separator. Otherwise the
                // input is returned unchanged.
                if (entpackt.Contains('|'))
                    return entpackt;
            }
            catch (FormatException)
            {
            }
            return lizenz;
        }
    }
}
