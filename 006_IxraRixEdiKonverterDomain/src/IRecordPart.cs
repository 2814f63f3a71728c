namespace IxraRix.EdiKonverter.Domain;

/// <summary>
/// Ein Teil eines Satzes: ein Feld oder ein Füllbereich.
/// </summary>
public interface IRecordPart
{
}
