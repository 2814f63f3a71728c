using System.Globalization;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Die Feldarten der Formatierungssprache und ihre Ausgabe:
/// <c>X</c> und <c>U</c> sind Textfelder (<c>U</c> in Großbuchstaben), <c>F</c> und <c>N</c>
/// ganze nicht negative Zahlen, <c>S</c> ganze Zahl mit Vorzeichen, <c>-</c> und <c>Z</c>
/// Dezimalzahl. S und - schreiben immer ein Vorzeichen, Z nur das Minus. Textfelder werden
/// rechts mit Leerzeichen aufgefüllt, Ziffernfelder links mit Nullen, Dezimalfelder links
/// mit Leerzeichen.
/// </summary>
public static class FieldFormatter
{
    /// <summary>
    /// No thousands separators or exponents are allowed, and the invariant culture expects '.',
    /// which is why the value is normalised first.
    /// </summary>
    private const NumberStyles Zahlform =
        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

    /// <summary>
    /// <paramref name="decimalCharacter"/> ist der Trenner im Ergebnis (das Komma der DSL);
    /// <paramref name="quellDezimalzeichen"/> der im Wert der Eingabedatei.
    /// </summary>
    public static string Format(
        FieldDefinition field,
        string wert,
        string decimalCharacter = ".",
        string? record = null,
        char quellDezimalzeichen = '.')
    {
        // An empty type counts as X; lower-case letters are accepted.
        var typ = field.Type.Length > 0 ? char.ToUpperInvariant(field.Type[0]) : 'X';

        // Stecken im Wert Leerzeichen oder fehlt er, ist er bei den Zahlenarten Null,
        // nicht ungültig; ein Textfeld bleibt unberührt.
        var zahlenart = typ is 'F' or 'N' or 'S' or '-' or 'Z';
        if (zahlenart)
            wert = Zahl.Normalisiere(wert, quellDezimalzeichen);
        if (zahlenart && wert.Trim().Length == 0)
            wert = "0";

        // Bei Zahlfeldern wird der Initialwert als Zahl verglichen: "000" gilt wie "0".
        if (field.Attribute == FieldAttribute.OnlyIfFilled && IstInitialzustand(field, wert))
            return "";

        return typ switch
        {
            'F' or 'N' => Ziffernfeld(field, wert, mitVorzeichen: false, record),
            'S' => Ziffernfeld(field, wert, mitVorzeichen: true, record),
            '-' or 'Z' => Kommafeld(field, wert, typ, decimalCharacter, record),
            _ => Textfeld(field, wert, typ, record)
        };
    }

    private static string Textfeld(FieldDefinition field, string wert, char typ, string? record)
    {
        var text = Beschnitten(field, typ == 'U' ? wert.ToUpperInvariant() : wert);
        Pruefe(field, wert, text.Length, record);

        // With trim attributes there is no padding, so the result can be shorter than Length.
        return field.Attribute is FieldAttribute.TrailingTruncation or FieldAttribute.Variable
            ? text
            : Fest(field, text, rechtsbuendig: false);
    }

    private static string Beschnitten(FieldDefinition field, string text) =>
        field.Attribute switch
        {
            FieldAttribute.TrailingTruncation => text.TrimEnd(' '),
            FieldAttribute.Variable => text.Trim(),
            _ => text
        };

    private static string Ziffernfeld(FieldDefinition field, string wert, bool mitVorzeichen, string? record)
    {
        if (!decimal.TryParse(wert, Zahlform, CultureInfo.InvariantCulture, out var zahl))
            return Unverstanden(field, wert, record);

        // The value is rounded half away from zero and the decimal point dropped: 12.345 in F with
        // Length 7 and Decimals 2 gives "0001235".
        var (ganz, dez, negativ) = Zerlege(zahl, field.Decimals);
        // -0.004 with two decimals rounds to zero and is not rejected.
        if (negativ && !mitVorzeichen)
            throw new InvalidOperationException(string.Format(Texte.FF_Negativ, Ort(field, record), wert, field));

        var ziffern = ganz + dez;
        var vorzeichen = mitVorzeichen ? (negativ ? "-" : "+") : "";
        // The sign takes one position: -12 in S with Length 6 gives "-00012".
        var stellen = mitVorzeichen ? field.Length - 1 : field.Length;
        Pruefe(field, wert, ziffern.Length + vorzeichen.Length, record);

        if (field.Attribute is FieldAttribute.TrailingTruncation or FieldAttribute.Variable)
            return vorzeichen + ziffern;

        // PadRight puts zeros on the right and so changes the number; Math.Max keeps Length 0 in S
        // from going negative.
        return vorzeichen + (field.Attribute == FieldAttribute.LeftAligned
            ? ziffern.PadRight(Math.Max(0, stellen), '0')
            : ziffern.PadLeft(Math.Max(0, stellen), '0'));
    }

    private static string Kommafeld(FieldDefinition field, string wert, char typ, string decimalCharacter, string? record)
    {
        if (!decimal.TryParse(wert, Zahlform, CultureInfo.InvariantCulture, out var zahl))
            return Unverstanden(field, wert, record);

        var (ganz, dez, negativ) = Zerlege(zahl, field.Decimals);
        // With Variable, 12.50 becomes 12.5; if all decimals are zero, the separator is left
        // out.
        if (field.Attribute == FieldAttribute.Variable)
            dez = dez.TrimEnd('0');

        var vorzeichen = negativ ? "-" : typ == '-' ? "+" : "";
        var text = dez.Length > 0 ? vorzeichen + ganz + decimalCharacter + dez : vorzeichen + ganz;
        Pruefe(field, wert, text.Length, record);

        return field.Attribute switch
        {
            FieldAttribute.TrailingTruncation or FieldAttribute.Variable => text,
            _ => Fest(field, text, rechtsbuendig: true)
        };
    }

    private static (string Ganz, string Dezimal, bool Negativ) Zerlege(decimal zahl, int stellen)
    {
        // Invariant "F" formatting always uses '.', which the split relies on.
        var gerundet = Math.Round(zahl, stellen, MidpointRounding.AwayFromZero);
        var teile = Math.Abs(gerundet)
            .ToString("F" + stellen.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)
            .Split('.');
        return (teile[0], teile.Length > 1 ? teile[1] : "", gerundet < 0);
    }

    private static string Fest(FieldDefinition field, string text, bool rechtsbuendig)
    {
        // A length of zero or less means there is no fixed width.
        if (field.Length <= 0)
            return text;

        // LeftAligned also aligns decimal fields to the left.
        return rechtsbuendig && field.Attribute != FieldAttribute.LeftAligned
            ? text.PadLeft(field.Length, ' ')
            : text.PadRight(field.Length, ' ');
    }

    private static string Unverstanden(FieldDefinition field, string wert, string? record)
    {
        // Keine Zahl: der Wert geht wie ein Textfeld durch, jedoch ohne Auffüllen.
        var text = Beschnitten(field, wert);
        Pruefe(field, wert, text.Length, record);
        return text;
    }

    private static void Pruefe(FieldDefinition field, string wert, int stellen, string? record)
    {
        // Values are never cut: anything longer than Length throws and names the record and the
        // field.
        if (field.Length > 0 && stellen > field.Length)
            throw new InvalidOperationException(string.Format(
                Texte.FF_ZuLang, Ort(field, record), wert, stellen, field, field.Length));
    }

    /// <summary>
    /// Trifft zu, wenn der Wert dem Initialwert des Felds gleicht: als Text ohne Ränder
    /// oder, bei Zahlfeldern, als Zahl.
    /// </summary>
    private static bool IstInitialzustand(FieldDefinition field, string wert)
    {
        var initial = field.InitialValue;
        if (wert.Trim() == initial.Trim())
            return true;

        // The numeric comparison applies only to numeric fields, so in text fields "000" and "0"
        // differ.
        return field.IsNumeric
            && decimal.TryParse(wert, Zahlform, CultureInfo.InvariantCulture, out var zahl)
            && decimal.TryParse(initial, Zahlform, CultureInfo.InvariantCulture, out var initialZahl)
            && zahl == initialZahl;
    }

    private static string Ort(FieldDefinition field, string? record) =>
        record is null ? field.Name : $"{record}.{field.Name}";
}
