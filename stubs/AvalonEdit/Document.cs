// Stand-in for AvalonEdit's document model (ICSharpCode.AvalonEdit.Document): TextDocument with its
// lines, offsets, Replace and anchors that follow the text across changes.
namespace ICSharpCode.AvalonEdit.Document;

public interface ISegment
{
    int Offset { get; }
    int Length { get; }
}

public interface ITextSource
{
    string Text { get; }
}

internal sealed record Abschnitt(int Offset, int Length) : ISegment;

/// <summary>A line of the document, without its line break.</summary>
public sealed class DocumentLine(int lineNumber, int offset, int length) : ISegment
{
    /// <summary>From 1.</summary>
    public int LineNumber { get; } = lineNumber;
    public int Offset { get; } = offset;
    public int Length { get; } = length;
}

public enum AnchorMovementType
{
    /// <summary>Text inserted right at the anchor goes behind it.</summary>
    BeforeInsertion,
    /// <summary>Text inserted right at the anchor goes before it.</summary>
    AfterInsertion,
}

/// <summary>A place in the document that moves with the text.</summary>
public sealed class TextAnchor(TextDocument dokument, int offset)
{
    public int Offset { get; internal set; } = offset;
    /// <summary>The text at the place was deleted (only without <see cref="SurviveDeletion"/>).</summary>
    public bool IsDeleted { get; internal set; }
    public AnchorMovementType MovementType { get; set; }
    /// <summary>An anchor in deleted text stays at the start of the deletion instead of expiring.</summary>
    public bool SurviveDeletion { get; set; }
    public int Line => dokument.GetLineByOffset(Offset).LineNumber;
}

/// <summary>The editor's text, addressable by line; line breaks are \r\n, \n and \r.</summary>
public sealed class TextDocument : ITextSource
{
    private string _text = "";
    private List<int>? _anfaenge;
    private readonly List<TextAnchor> _anker = [];
    private int _klammer;

    /// <summary>After each change: offset, removed length, inserted text.</summary>
    internal event Action<int, int, string>? Geaendert;

    /// <summary>On opening (true) and closing (false) the outermost BeginUpdate/EndUpdate.</summary>
    internal event Action<bool>? Klammer;

    public string Text { get => _text; set => Replace(0, _text.Length, value ?? ""); }

    public int TextLength => _text.Length;

    public int LineCount => Anfaenge.Count;

    private List<int> Anfaenge
    {
        get
        {
            if (_anfaenge is null)
            {
                _anfaenge = [0];
                for (var i = 0; i < _text.Length; i++)
                    if (_text[i] == '\n' || (_text[i] == '\r' && (i + 1 == _text.Length || _text[i + 1] != '\n')))
                        _anfaenge.Add(i + 1);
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
            throw new ArgumentOutOfRangeException(nameof(number), number, $"1 … {LineCount}");
        var anfang = Anfaenge[number - 1];
        var ende = number < LineCount ? Anfaenge[number] : _text.Length;
        // Less the line break: \r\n counts two, \n or \r one.
        if (number < LineCount)
            ende -= ende - 2 >= anfang && _text[ende - 1] == '\n' && _text[ende - 2] == '\r' ? 2 : 1;
        return new DocumentLine(number, anfang, ende - anfang);
    }

    public DocumentLine GetLineByOffset(int offset)
    {
        if (offset < 0 || offset > _text.Length)
            throw new ArgumentOutOfRangeException(nameof(offset), offset, $"0 … {_text.Length}");
        var index = Anfaenge.BinarySearch(offset);
        return GetLineByNumber((index < 0 ? ~index - 1 : index) + 1);
    }

    public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);

    public void Replace(int offset, int length, string text)
    {
        if (offset < 0 || length < 0 || offset + length > _text.Length)
            throw new ArgumentOutOfRangeException(nameof(offset), $"{offset}+{length} > {_text.Length}");
        text ??= "";
        _text = string.Concat(_text.AsSpan(0, offset), text, _text.AsSpan(offset + length));
        _anfaenge = null;
        foreach (var anker in _anker)
        {
            var stelle = anker.Offset;
            if (stelle < offset)
                continue;
            if (stelle < offset + length)
            {
                anker.IsDeleted = !anker.SurviveDeletion;
                stelle = offset;
            }
            else
                stelle -= length;
            if (stelle > offset || anker.MovementType == AnchorMovementType.AfterInsertion)
                stelle += text.Length;
            anker.Offset = stelle;
        }
        _anker.RemoveAll(a => a.IsDeleted);
        Geaendert?.Invoke(offset, length, text);
    }

    /// <summary>Brackets changes that are undone as one.</summary>
    public void BeginUpdate()
    {
        if (_klammer++ == 0)
            Klammer?.Invoke(true);
    }

    public void EndUpdate()
    {
        if (_klammer == 0)
            throw new InvalidOperationException("EndUpdate without BeginUpdate");
        if (--_klammer == 0)
            Klammer?.Invoke(false);
    }

    public TextAnchor CreateAnchor(int offset)
    {
        if (offset < 0 || offset > _text.Length)
            throw new ArgumentOutOfRangeException(nameof(offset));
        var anker = new TextAnchor(this, offset);
        _anker.Add(anker);
        return anker;
    }
}
