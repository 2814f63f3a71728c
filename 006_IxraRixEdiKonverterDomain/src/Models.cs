/*
 * Holds the persisted settings and log records, the parsed form of a converter definition, and
 * small static helpers used around them. Konfiguration.MitBasis hands out a copy whose four paths
 * go through Basispfad.Aufloesen, while the stored object keeps the paths as typed. The parsed
 * definition collects sections, Start/Run/End node lists, variables and reader diagnostics.
 * Satzindexumstellung rewrites definition text before it is used further. Sprache shares one piece
 * of state: the UI culture captured when the class initializes, which Setze later overrides for
 * the whole process.
 */
using System.Globalization;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace IxraRix.EdiKonverter.Domain;

public class Konfiguration
{
    public int Id { get; set; }
    public int PartnerId { get; set; }
    public Richtung Richtung { get; set; }
    public string AbsenderGln { get; set; } = "";
    public string Eingabedatei { get; set; } = "";
    public Dateizeichensatz EingabeZeichensatz { get; set; }
    public string Ausgabedatei { get; set; } = "";
    public Dateizeichensatz AusgabeZeichensatz { get; set; } = Dateizeichensatz.Latin1;
    public Ausgabeart Ausgabeart { get; set; }
    public int Zaehler { get; set; }
    public string Archivordner { get; set; } = "";
    public bool Archivieren { get; set; }
    public int ArchivTage { get; set; }
    public bool ArchivLoeschenAusserhalb { get; set; }
    public string Logordner { get; set; } = "";
    public int LogTage { get; set; }
    public Benachrichtigungsart Benachrichtigung { get; set; }
    public string Empfaenger { get; set; } = "";
    public string KonverterName { get; set; } = "";

    public const int MaxArchivTage = 3650;
    public const int MaxLogTage = 3650;

    /// <summary>
    /// Texte.Konfiguration_Text receives Id, Richtung and KonverterName as format arguments 0, 1
    /// and 2.
    /// </summary>
    public override string ToString() => string.Format(Texte.Konfiguration_Text, Id, Richtung, KonverterName);

    /// <summary>Kopie mit den Pfaden vom Programmstandort her gerechnet; gespeichert werden sie, wie sie
    /// eingegeben wurden.</summary>
    public Konfiguration MitBasis(string? basisordner)
    {
        // MemberwiseClone gives a shallow copy, which is enough here because every property is a
        // value type or an immutable string. Only the four path properties are replaced, so the
        // returned copy can be used for a run without changing the stored entry.
        var kopie = (Konfiguration)MemberwiseClone();
        kopie.Eingabedatei = Basispfad.Aufloesen(Eingabedatei, basisordner);
        kopie.Ausgabedatei = Basispfad.Aufloesen(Ausgabedatei, basisordner);
        kopie.Archivordner = Basispfad.Aufloesen(Archivordner, basisordner);
        kopie.Logordner = Basispfad.Aufloesen(Logordner, basisordner);
        return kopie;
    }
}

public class Partner
{
    public int Id { get; set; }
    public string Gln { get; set; } = "";
    public string Firmenname { get; set; } = "";

    /// <summary>
    /// Produces the form "Firmenname (GLN)", with both parts shown as stored, including empty ones.
    /// </summary>
    public override string ToString() => Firmenname + " (" + Gln + ")";
}

public class Loescheintrag
{
    /// <summary>
    /// Aktion stores these fixed German keys, not display text. AktionText maps them to localized
    /// wording, so stored entries keep reading correctly after the UI language changes.
    /// </summary>
    public const string FreigabeErteilt = "Freigabe erteilt";
    public const string FreigabeEntzogen = "Freigabe entzogen";
    public const string Geloescht = "Gelöscht";

    public int Id { get; set; }
    public DateTime Zeit { get; set; }
    public string Aktion { get; set; } = "";
    public string Pfad { get; set; } = "";
    public string Benutzer { get; set; } = "";
    public int KonfigurationId { get; set; }

    public static string AktuellerBenutzer =>
        Environment.UserDomainName + "\\" + Environment.UserName;

    /// <summary>
    /// Any value other than the three known keys is shown as stored rather than rejected.
    /// </summary>
    public string AktionText => Aktion switch
    {
        FreigabeErteilt => Texte.Aktion_FreigabeErteilt,
        FreigabeEntzogen => Texte.Aktion_FreigabeEntzogen,
        Geloescht => Texte.Aktion_Geloescht,
        _ => Aktion,
    };

    /// <summary>
    /// Example line: "05.03.2024 14:07:09  &lt;localized action&gt;  C:\in\a.edi  (EXAMPLE\jdoe)",
    /// with two spaces between the parts.
    /// </summary>
    public override string ToString() => $"{Zeit:dd.MM.yyyy HH:mm:ss}  {AktionText}  {Pfad}  ({Benutzer})";
}

public class Laufprotokoll
{
    public int Id { get; set; }
    public DateTime Beginn { get; set; }
    public int KonfigurationId { get; set; }
    public string Herkunft { get; set; } = "";
    public string Partner { get; set; } = "";
    public string Konverter { get; set; } = "";
    public string Eingabedatei { get; set; } = "";
    public string Ausgabedatei { get; set; } = "";
    public string Archivdatei { get; set; } = "";
    public int Quellsaetze { get; set; }
    public int Zielsaetze { get; set; }
    public TimeSpan Dauer { get; set; }
    public int Rueckgabewert { get; set; }
    public string Meldung { get; set; } = "";
}

public class Konverter
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Definition { get; set; } = "";
    public string Verzeichnis { get; set; } = "";
    public string Haltepunkte { get; set; } = "";

    public override string ToString() => Name;
}

public class Regressionstest
{
    public int Id { get; set; }
    public string KonverterName { get; set; } = "";
    public string Name { get; set; } = "";
    public string Eingabe { get; set; } = "";
    public string Erwartet { get; set; } = "";
    public string PartnerGln { get; set; } = "";
    public string PartnerName { get; set; } = "";
    public string AbsenderGln { get; set; } = "";

    /// <summary>Rechnerisch neu angelegt und nicht abgespeichert.</summary>
    public Partner? Partner => PartnerGln.Length == 0 ? null : new() { Gln = PartnerGln, Firmenname = PartnerName };

    public DateTime Stichtag { get; set; }
    public DateTime Festgelegt { get; set; }
    public override string ToString() => Name;
}

public class GlobaleKonfiguration
{
    public const int StandardProtokollTage = 90;
    public const int MaxProtokollTage = 3650;

    public const int StandardSmtpPort = 587;

    public Versandart Versandart { get; set; }
    public string SmtpServer { get; set; } = "";
    public int SmtpPort { get; set; } = StandardSmtpPort;
    public bool SmtpVerschluesselung { get; set; } = true;
    public string SmtpBenutzer { get; set; } = "";
    public string SmtpKennwort { get; set; } = "";
    public string Absenderadresse { get; set; } = "";

    public string GraphTenantId { get; set; } = "";
    public string GraphClientId { get; set; } = "";
    public string GraphClientSecret { get; set; } = "";

    /// <summary>
    /// The sender address is required in both modes. For Graph, tenant and client id must be
    /// non-blank after trimming, while the secret is only checked for length, so a whitespace-only
    /// secret passes. Any other Versandart needs only a non-blank SMTP server; port, user and
    /// password are not checked.
    /// </summary>
    public bool VersandEingerichtet =>
        Absenderadresse.Trim().Length > 0 && (Versandart == Versandart.Graph
            ? GraphTenantId.Trim().Length > 0 && GraphClientId.Trim().Length > 0 && GraphClientSecret.Length > 0
            : SmtpServer.Trim().Length > 0);

    /// <summary>Leer, wenn die Sprache aus Windows kommt, sonst eine Kultur wie „de" oder „en".</summary>
    public string Sprache { get; set; } = "";

    /// <summary>
    /// Starts at 90 until a loaded setting overwrites it.
    /// </summary>
    public int ProtokollTage { get; set; } = StandardProtokollTage;
}

/// <summary>Programmsteuerung und Datensätze einer <c>.edi</c>-Datei.</summary>
public class KonverterDefinition
{
    public GlobalSettings Global { get; set; } = new();
    public TargetDefinition Target { get; set; } = new();
    public SourceDefinition Source { get; set; } = new();
    public LinkDefinition Link { get; set; } = new();

    public RunDefinition Start { get; set; } = new();
    public RunDefinition Run { get; set; } = new();
    public RunDefinition End { get; set; } = new();
    /// <summary>
    /// Variable names are compared case-insensitively, so "Zaehler" and "ZAEHLER" count as one
    /// entry.
    /// </summary>
    public HashSet<string> Variablen { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Hinweise des Lesers zur Definition.</summary>
    public Diagnosen Diagnostics { get; } = new();
}

public class LinkDefinition
{
    public string SqlVerbindung { get; set; } = "";
    public string SqlKennwort { get; set; } = "";
}

public class SourceDefinition
{
    public string RecordPath { get; set; } = "";
    public string RecordDelimiter { get; set; } = "";
    public string FieldDelimiter { get; set; } = "";
    public string GroupDelimiter { get; set; } = "";
    public string RecordName { get; set; } = "";
    public Datenformat Format { get; set; }
    public bool NoRecordId { get; set; }
    public bool FixedLength { get; set; }

    public int SkipRecords { get; set; }
    public List<FieldDefinition> Fields { get; } = new();
    public Dictionary<string, string> Settings { get; } = new();
    public List<TempTableDefinition> TempTables { get; } = new();

    /// <summary>
    /// The record id is taken to be the first declared field; with no fields there is none and null
    /// is returned.
    /// </summary>
    public string? RecordIdField => Fields.Count > 0 ? Fields[0].Name : null;

    /// <summary>
    /// Linear search, case-insensitive; if two tables share a name, the first one in list order is
    /// returned.
    /// </summary>
    public TempTableDefinition? TempTable(string name)
    {
        foreach (var table in TempTables)
            if (table.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                return table;
        return null;
    }
}

public class TempTableDefinition
{
    public string Name { get; set; } = "";
    public int Zeile { get; set; }
    public List<FieldDefinition> Fields { get; } = new();
}

public class GlobalSettings
{
    public string SourceComma { get; set; } = "";
    public string TargetComma { get; set; } = "";
    public string Comma { get; set; } = "";
    public Verzeichnispruefungsart Validate { get; set; }
    public Dictionary<string, DefineEntry> Defines { get; } = new();
    public Dictionary<string, string> CharSets { get; } = new();
    public Dictionary<string, string> Systemwerte { get; } = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Fallback chain TargetComma, then Comma, then ".". Example: TargetComma "" and Comma ","
    /// gives ",". SourceDecimalCharacter below works the same way, starting from SourceComma.
    /// </summary>
    public string DecimalCharacter => !string.IsNullOrEmpty(TargetComma) ? TargetComma : (!string.IsNullOrEmpty(Comma) ? Comma : ".");
    public string SourceDecimalCharacter => !string.IsNullOrEmpty(SourceComma) ? SourceComma : (!string.IsNullOrEmpty(Comma) ? Comma : ".");

    /// <summary>
    /// A Define that is a field template is skipped, so the lookup falls through to Systemwerte.
    /// Defines uses the default case-sensitive comparer, while Systemwerte ignores case. On a miss,
    /// value is set to "" and false is returned.
    /// </summary>
    public bool TryGetConstant(string name, out string value)
    {
        if (Defines.TryGetValue(name, out var entry) && !entry.IsFieldTemplate)
        {
            value = entry.Value;
            return true;
        }
        if (Systemwerte.TryGetValue(name, out var wert))
        {
            value = wert;
            return true;
        }
        value = "";
        return false;
    }

    /// <summary>
    /// Differs from TryGetConstant only on a miss. When Systemkonstanten.IstVorbelegt accepts the
    /// name, the call throws InvalidOperationException with the Systemkonstanten.OhneWert text
    /// instead of returning false.
    /// </summary>
    public bool TryGetConstantZurLaufzeit(string name, out string value)
    {
        if (TryGetConstant(name, out value))
            return true;
        if (Systemkonstanten.IstVorbelegt(name))
            throw new InvalidOperationException(Systemkonstanten.OhneWert(name));
        return false;
    }

}

public sealed record Ersetzung(string Alt, string Neu);

public class DefineEntry
{
    public string Name { get; set; } = "";
    public string Value { get; set; } = "";
    public FieldDefinition? Template { get; set; }
    public bool IsFieldTemplate => Template != null;
    /// <summary>
    /// A field template prints as "Name -&gt; template" and a constant as "Name = Value".
    /// </summary>
    public override string ToString() => IsFieldTemplate ? $"{Name} -> {Template}" : $"{Name} = {Value}";
}

/// <summary>
/// Die Diagnosen des Lesers, jede mit ihrer Zeile.
/// </summary>
public class Diagnosen : List<Diagnose>
{
    /// <summary>Die Zeile, in der der Leser gerade steht.</summary>
    public int Zeile { get; set; }

    /// <summary>
    /// Stamps the entry with the current Zeile, so the reader must update Zeile before adding text
    /// for a new line.
    /// </summary>
    public void Add(string text) => Add(new Diagnose(Zeile, text));
}

public class ConditionNode
{
    public List<ConditionTerm> Terms { get; } = new();
    public string Raw { get; set; } = "";
}

public class ForNode : IRunNode
{
    public string Variable { get; set; } = "";
    public string Start { get; set; } = "";
    public ConditionNode Condition { get; set; } = new();
    /// <summary>
    /// The step is kept as text and defaults to "1"; the direction is carried separately by
    /// Abwaerts.
    /// </summary>
    public string Schritt { get; set; } = "1";
    public bool Abwaerts { get; set; }
    public string Raw { get; set; } = "";
    public List<IRunNode> Body { get; } = new();
    public int Zeile { get; set; }

    public override string ToString() => "FOR (" + Raw + ")";
}

/// <summary>
/// Removes a trailing numeric index from record lines inside the TARGET section, for example
/// ":RECORD.KOPF.2" becomes ":RECORD.KOPF". All other lines and all line endings are copied
/// unchanged.
/// </summary>
public static class Satzindexumstellung
{
    const RegexOptions Optionen = RegexOptions.IgnoreCase | RegexOptions.Compiled;
    /// <summary>
    /// Matches a section header such as "::TARGET-"; only the letters before the dash become the
    /// section name.
    /// </summary>
    static readonly Regex Sektion = new(@"^\s*::(?<name>[A-Za-z]+)-", Optionen);

    /// <summary>
    /// (?!:) keeps "::" header lines out. Only a dot followed by digits at the very end is removed,
    /// and trailing whitespace is kept in the group "nach". The match ignores case.
    /// </summary>
    static readonly Regex SatzMitIndex = new(@"^(?<satz>\s*:(?!:)\s*RECORD\.[A-Za-z0-9_\-]+)\.\d+(?<nach>\s*)$", Optionen);

    public static string Stelle(string definition)
    {
        // Capacity is the input length because the rewrite only ever removes characters.
        var ausgabe = new StringBuilder(definition.Length);
        string sektion = "";
        var zeilen = definition.Split('\n');
        for (int i = 0; i < zeilen.Length; i++)
        {
            var zeile = zeilen[i];
            // With CRLF input, splitting on '\n' leaves '\r' at the end of each line. The '\r' is
            // set aside so the regex's "$" sees the bare text, then appended again.
            string ende = zeile.EndsWith('\r') ? "\r" : "";
            string text = ende.Length > 0 ? zeile[..^1] : zeile;
            var kopf = Sektion.Match(text);
            // The section stays in force for every following line until the next header, and the
            // header line itself is checked under its new section.
            if (kopf.Success)
                sektion = kopf.Groups["name"].Value.ToUpperInvariant();
            if (sektion == "TARGET")
            {
                var ziel = SatzMitIndex.Match(text);
                if (ziel.Success)
                    zeile = ziel.Groups["satz"].Value + ziel.Groups["nach"].Value + ende;
            }
            ausgabe.Append(zeile);
            // A '\n' is added after every part except the last, which rebuilds the original line
            // breaks, including a trailing one that leaves an empty last part.
            if (i < zeilen.Length - 1)
                ausgabe.Append('\n');
        }
        return ausgabe.ToString();
    }
}

/// <summary>
/// Eine benannte Ausgabeeinheit aus den Schablonen.
/// </summary>
public class Segment(string name)
{
    public string Name { get; } = name;
    /// <summary>
    /// Parts are concatenated in the order they were added.
    /// </summary>
    readonly List<string> _teile = new();

    public void Add(string value) => _teile.Add(value);

    public override string ToString() => string.Concat(_teile);
}

public class RunDefinition
{
    public List<IRunNode> Nodes { get; } = new();
}

public class IfNode : IRunNode
{
    public ConditionNode Condition { get; set; } = new();
    public List<IRunNode> TrueBranch { get; } = new();
    public List<IRunNode> FalseBranch { get; } = new();
    public int Zeile { get; set; }

    public string Sektion { get; set; } = "";
}

public class WhileNode : IRunNode
{
    public string Table { get; set; } = "";
    public List<IRunNode> Body { get; } = new();
    public int Zeile { get; set; }

    public override string ToString() => "WHILE NEXT " + Table;
}

public class InsertNode : IRunNode
{
    public string Table { get; set; } = "";

    public bool NoInit { get; set; }
    public int Zeile { get; set; }

    public override string ToString() => "INSERT " + Table + (NoInit ? " NO-INIT" : "");
}

public class SqlLinkNode : IRunNode
{
    public string Table { get; set; } = "";
    public string Abfrage { get; set; } = "";
    public int Zeile { get; set; }

    public override string ToString() => $"SQL-LINK {Table} = \"{Abfrage}\"";
}

public class ChangeTargetNode : IRunNode
{
    public string Value { get; set; } = "";
    public int Zeile { get; set; }

    public override string ToString() => "CHANGE TARGET-FILE = " + Value;
}

public class AssignmentNode : IRunNode
{
    public string Target { get; set; } = "";
    public ExpressionNode Expression { get; set; } = new();
    public int Zeile { get; set; }

    public override string ToString() => Target + " = " + Expression.Raw;
}

public class WriteNode : IRunNode
{
    public string SegmentName { get; set; } = "";

    public bool NoInit { get; set; }
    public int Zeile { get; set; }

    public override string ToString() => "WRITE " + SegmentName + (NoInit ? " NO-INIT" : "");
}

public class IncreaseNode : IRunNode
{
    public string Variable { get; set; } = "";
    /// <summary>
    /// Increments by 1 unless the parser sets another amount.
    /// </summary>
    public int Amount { get; set; } = 1;
    public int Zeile { get; set; }

    public override string ToString() => $"INC ({Variable}, {Amount})";
}

public class ConditionTerm
{
    public string Connector { get; set; } = "";
    public string Left { get; set; } = "";
    public string Operator { get; set; } = "";
    public string Right { get; set; } = "";
    public bool RightIsText { get; set; }
    public string Raw { get; set; } = "";
    public bool IsUnparsed { get; set; }

    public override string ToString()
    {
        // Unparsed terms print their Raw text. Otherwise the parts are joined and trimmed, so an
        // empty Connector leaves no leading space: "", "A", "=", "1" gives "A = 1". Quotes are not
        // added back for text operands.
        return IsUnparsed ? Raw : $"{Connector} {Left} {Operator} {Right}".Trim();
    }
}

public class UnknownNode : IRunNode
{
    public string Raw { get; set; } = "";
    public int Zeile { get; set; }

    public override string ToString() => Raw;
}

public class CallNode : IRunNode
{
    public string Name { get; set; } = "";
    public string Arguments { get; set; } = "";
    public string Raw { get; set; } = "";
    public int Zeile { get; set; }

    public override string ToString() => Raw;
}

public class ExpressionNode
{
    public string Raw { get; set; } = "";

    public override string ToString() => Raw;
}

public static class Mailadressen
{
    public static IReadOnlyList<string> Zerlege(string? liste) =>
        (liste ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    public static bool IstGueltig(string? adresse) =>
        !string.IsNullOrWhiteSpace(adresse)
        && MailAddress.TryCreate(adresse.Trim(), out var mail)
        && mail.Address == adresse.Trim()
        && mail.Host.Contains('.');

    /// <summary>
    /// Returns the entries exactly as Zerlege split them, so messages can show the offending text
    /// as it was typed.
    /// </summary>
    public static IReadOnlyList<string> Ungueltige(string? liste) =>
        Zerlege(liste).Where(adresse => !IstGueltig(adresse)).ToList();
}

public static class Meldungstext
{
    /// <summary>
    /// Matches "{~~name}", "{name}" or "{name.part}"; the group "name" holds the text between the
    /// braces, without the braces.
    /// </summary>
    public static readonly Regex Platzhalter = new(@"\{(?<name>~~[A-Za-z0-9_\-]+|[A-Za-z0-9_\-]+(?:\.[A-Za-z0-9_\-]+)?)\}", RegexOptions.Compiled);
    /// <summary>
    /// A literal is a double-quoted run with no quote inside; escaped quotes are not recognized.
    /// </summary>
    static readonly Regex Literal = new("\"[^\"]*\"", RegexOptions.Compiled);

    /// <summary>Die Namen der Platzhalter, die in den Textliteralen der Argumente stehen.</summary>
    public static IEnumerable<string> Namen(string argumente) =>
        Literal.Matches(argumente)
            .SelectMany(literal => Platzhalter.Matches(literal.Value))
            .Select(platzhalter => platzhalter.Groups["name"].Value);

    /// <summary>
    /// Each placeholder, braces included, is replaced by whatever the callback returns for its
    /// inner name.
    /// </summary>
    public static string Ersetze(string text, Func<string, string> wert) =>
        Platzhalter.Replace(text, platzhalter => wert(platzhalter.Groups["name"].Value));
}

public static class Gln
{
    /// <summary>
    /// A GLN needs exactly 13 ASCII digits, and the last digit must equal the check digit computed
    /// from the first 12. Null or other lengths give false.
    /// </summary>
    public static bool IstGueltig(string? gln) =>
        gln is { Length: 13 } && gln.All(char.IsAsciiDigit) && gln[12] - '0' == Pruefziffer(gln.Substring(0, 12));

    /// <summary>
    /// Weights run from the right: the rightmost digit gets 3, then 1, 3 and so on. For
    /// "123456789012" the weighted sum is 92, so the result is (10-2)%10 = 8, and "1234567890128"
    /// is valid. The outer %10 turns a sum that is a multiple of 10 into 0 instead of 10.
    /// </summary>
    public static int Pruefziffer(string ziffern)
    {
        int summe = 0;
        for (int i = 0; i < ziffern.Length; i++)
        {
            int gewicht = (ziffern.Length - 1 - i) % 2 == 0 ? 3 : 1;
            summe += (ziffern[i] - '0') * gewicht;
        }
        return (10 - summe % 10) % 10;
    }
}

public static class Sprache
{
    /// <summary>
    /// The empty value makes Bestimme fall back to the captured Windows UI language.
    /// </summary>
    public const string Windows = "";
    public const string Deutsch = "de";
    public const string Englisch = "en";

    /// <summary>Die Sprache von Windows, bevor das Programm sie umstellt.</summary>
    static readonly CultureInfo Anzeigesprache = CultureInfo.CurrentUICulture;

    /// <summary>
    /// Only null, "", "de" and "en" are accepted, compared exactly with case.
    /// </summary>
    public static bool IstGueltig(string? einstellung) =>
        string.IsNullOrEmpty(einstellung) || einstellung == Deutsch || einstellung == Englisch;

    /// <summary>
    /// An explicit "de" or "en" wins. Any other value follows the UI language captured at class
    /// initialization: German when its two-letter code is "de", English otherwise. For example, a
    /// French Windows gives "en".
    /// </summary>
    public static string Bestimme(string? einstellung)
    {
        if (einstellung == Deutsch || einstellung == Englisch)
            return einstellung;
        return Anzeigesprache.TwoLetterISOLanguageName == Deutsch ? Deutsch : Englisch;
    }

    /// <summary>
    /// Sets the default for threads created later as well as the calling thread. The captured
    /// Anzeigesprache is not affected, so Bestimme still sees the original Windows language
    /// afterwards.
    /// </summary>
    public static void Setze(string? einstellung)
    {
        var kultur = CultureInfo.GetCultureInfo(Bestimme(einstellung));
        CultureInfo.DefaultThreadCurrentUICulture = kultur;
        CultureInfo.CurrentUICulture = kultur;
    }

    /// <summary>
    /// Reads the current thread's culture, so it reflects Setze only on threads that took over the
    /// new culture.
    /// </summary>
    public static bool IstEnglisch => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Englisch;
}
