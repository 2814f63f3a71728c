namespace IxraRix.EdiKonverter.Runtime;

using IxraRix.EdiKonverter.Domain;

/// <summary>Der Versand einer Mail – die Runtime bekommt ihn übergeben.</summary>
public interface IMailversand
{
  /// <summary>
  /// The global configuration is passed with every mail on each call.
  /// </summary>
  void Sende(GlobaleKonfiguration einstellungen, Mail mail);
}
