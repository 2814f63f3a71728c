using System;
using System.Collections.Generic;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Eine ausgehende E-Mail.
///
/// Vom Transport gelöst: <c>IMailversand</c> legt das Wie fest, diese Nachricht nur
/// das Was -- Absender, Empfänger, Betreff, Text.
/// </summary>
public sealed record Mail(
    string Absender,
    IReadOnlyList<string> Empfaenger,
    string Betreff,
    string Text
);

/// <summary>Etwas ist beim Verschicken gescheitert; <see cref="Exception.InnerException"/> nennt den Grund.</summary>
public sealed class MailversandException : Exception
{
    /// <summary>
    /// Benachrichtigung counts this type as a send failure, so a transport that wraps its error in
    /// it produces a message instead of stopping the run.
    /// </summary>
    public MailversandException(string message, Exception? innerException = null) : base(message, innerException)
    {
    }
}
