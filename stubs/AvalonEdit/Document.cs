// Stand-in for AvalonEdit's document model (ICSharpCode.AvalonEdit.Document): TextDocument with its
// lines, offsets, Replace and anchors that follow the text across changes.
namespace ICSharpCode.AvalonEdit.Document;

/// <summary>Ein Textabschnitt: Anfang und Länge.</summary>
public interface ISegment
{
    int Offset { get; }

    int Length { get; }
}

/// <summary>Ein Text, in dem gesucht werden kann.</summary>
public interface ITextSource
{
    string Text { get; }
}

internal sealed record Abschnitt(int Offset, int Length) : ISegment;

/// <summary>Eine Zeile des Dokuments, ohne ihren Zeilenumbruch.</summary>
public sealed class DocumentLine : ISegment
{
    internal DocumentLine(int lineNumber, int offset, int length)
    {
        LineNumber = lineNumber;
        Offset = offset;
        Length = length;
    }

    /// <summary>Beginnt bei 1.</summary>
    public int LineNumber { get; }

    public int Offset { get; }

    public int Length { get; }
}

public enum AnchorMovementType
{
    /// <summary>Text, der genau am Anker eingefügt wird, steht hinter dem Anker.</summary>
    BeforeInsertion,

    /// <summary>Text, der genau am Anker eingefügt wird, steht vor dem Anker.</summary>
    AfterInsertion,
}

/// <summary>Eine Stelle im Dokument, die mit dem Text wandert.</summary>
public sealed class TextAnchor
{
    private readonly TextDocument _dokument;

    internal TextAnchor(TextDocument dokument, int offset)
    {
        _dokument = dokument;
        Offset = offset;
    }

    public int Offset { get; internal set; }

    /// <summary>Der Text an der Stelle wurde gelöscht (nur ohne <see cref="SurviveDeletion"/>).</summary>
    public bool IsDeleted { get; internal set; }

    public AnchorMovementType MovementType { get; set; }

    /// <summary>Ein Anker in gelöschtem Text bleibt am Anfang der Löschung stehen, statt zu verfallen.</summary>
    public bool SurviveDeletion { get; set; }

    public int Line => _dokument.GetLineByOffset(Offset).LineNumber;
}

/// <summary>Der Text des Editors, zeilenweise adressierbar.</summary>
public sealed class TextDocument : ITextSource
{
    private string _text = "";
    private List<int>? _anfaenge;
    private readonly List<TextAnchor> _anker = [];
    private int _klammer;

    /// <summary>Nach jeder Änderung: Stelle, entfernte Länge, eingefügter Text.</summary>
    internal event Action<int, int, string>? Geaendert;

    /// <summary>Beim Öffnen (true) und Schließen (false) der äußersten Klammer von BeginUpdate/EndUpdate.</summary>
    internal event Action<bool>? Klammer;

    public string Text
    {
        get => _text;
        set => Replace(0, _text.Length, value ?? "");
    }

    public int TextLength => _text.Length;

    public int LineCount => Anfaenge.Count;

    /// <summary>Zeilenanfänge; Umbrüche sind \r\n, \n und \r.</summary>
    private List<int> Anfaenge
    {
        get
        {
            if (_anfaenge is null)
            {
                _anfaenge = [0];
                for (var i = 0; i < _text.Length; i++)
                {
                    if (_text[i] == '\n' || (_text[i] == '\r' && (i + 1 == _text.Length || _text[i + 1] != '\n')))
                    {
                        _anfaenge.Add(i + 1);
                    }
                }
            }
            return _anfaenge;
        }
    }

    public char GetCharAt(int offset) => _text[offset];

    public string GetText(int offset, int length) => _text.Substring(offset, length);

    public string GetText(ISegment segment) => GetText(segment.Offset, segment.Length);

    public DocumentLine GetLineByNumber(int number)
    {
        if (number < 1 || number > LineCount)
        {
            throw new ArgumentOutOfRangeException(nameof(number), number, $"1 … {LineCount}");
        }
        var anfang = Anfaenge[number - 1];
        var ende = number < LineCount ? Anfaenge[number] : _text.Length;
        // Den Umbruch am Ende abziehen: \r\n zählt zwei, \n oder \r eins.
        if (ende > anfang && number < LineCount)
        {
            ende -= ende - 2 >= anfang && _text[ende - 1] == '\n' && _text[ende - 2] == '\r' ? 2 : 1;
        }
        return new DocumentLine(number, anfang, ende - anfang);
    }

    public DocumentLine GetLineByOffset(int offset)
    {
        if (offset < 0 || offset > _text.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(offset), offset, $"0 … {_text.Length}");
        }
        var index = Anfaenge.BinarySearch(offset);
        return GetLineByNumber((index < 0 ? ~index - 1 : index) + 1);
    }

    public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);

    public void Replace(int offset, int length, string text)
    {
        if (offset < 0 || length < 0 || offset + length > _text.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(offset), $"{offset}+{length} > {_text.Length}");
        }
        text ??= "";
        _text = string.Concat(_text.AsSpan(0, offset), text, _text.AsSpan(offset + length));
        _anfaenge = null;
        foreach (var anker in _anker)
        {
            var stelle = anker.Offset;
            if (stelle < offset)
            {
                continue;
            }
            if (stelle < offset + length)
            {
                if (!anker.SurviveDeletion)
                {
                    anker.IsDeleted = true;
                    continue;
                }
                stelle = offset;
            }
            else
            {
                stelle -= length;
            }
            if (stelle > offset || anker.MovementType == AnchorMovementType.AfterInsertion)
            {
                stelle += text.Length;
            }
            anker.Offset = stelle;
        }
        _anker.RemoveAll(a => a.IsDeleted);
        Geaendert?.Invoke(offset, length, text);
    }

    /// <summary>Klammert Änderungen, die als eine rückgängig gemacht werden.</summary>
    public void BeginUpdate()
    {
        if (_klammer++ == 0)
        {
            Klammer?.Invoke(true);
        }
    }

    public void EndUpdate()
    {
        if (_klammer == 0)
        {
            throw new InvalidOperationException("EndUpdate ohne BeginUpdate");
        }
        if (--_klammer == 0)
        {
            Klammer?.Invoke(false);
        }
    }

    public TextAnchor CreateAnchor(int offset)
    {
        if (offset < 0 || offset > _text.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(offset));
        }
        var anker = new TextAnchor(this, offset);
        _anker.Add(anker);
        return anker;
    }
}
