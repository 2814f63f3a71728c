namespace IxraRix.EdiKonverter.Edifact;

/// <summary>Der Datenstrom ist nicht nach der EDIFACT-Syntax aufgebaut.</summary>
[Serializable]
public class EdifactFormatException(string message, int position) : Exception(string.Format(Texte.Leser_Position, message, position))
{ 
    /// <summary>Die Zeichenposition, an der ein Problem entdeckt wurde.</summary>
    public int Position
    {
        // Zero-based index into the text passed to EdifactReader.Read.
        get;
    } = position;
}
