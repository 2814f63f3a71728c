using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Versendet über den eingestellten SMTP-Server: Server, Port und SSL nach der
/// Einstellung, Anmeldung nur, wenn ein Benutzer angegeben ist.
/// </summary>
public sealed class SmtpMailversand : IMailversand
{
    /// <summary>Wartezeit je Vorgang; ein nicht antwortender SMTP-Server soll den Lauf nicht aufhalten.</summary>
    public static readonly TimeSpan Wartezeit = TimeSpan.FromSeconds(30);

    public void Sende(GlobaleKonfiguration smtp, Mail mail)
    {
        // The server name is trimmed, since stray spaces would break the host lookup. The timeout
        // is given in milliseconds: 30 s is 30000.
        using var client = new SmtpClient(smtp.SmtpServer.Trim(), smtp.SmtpPort)
        {
            EnableSsl = smtp.SmtpVerschluesselung,
            DeliveryMethod = SmtpDeliveryMethod.Network,
            Timeout = (int)Wartezeit.TotalMilliseconds,
        };

        // Kein Benutzer: ohne Anmeldung.
        if (smtp.SmtpBenutzer.Length > 0)
        {
            // The password is used only together with a user name.
            client.Credentials = new NetworkCredential(smtp.SmtpBenutzer, smtp.SmtpKennwort);
        }

        using var message = new MailMessage
        {
            From = new MailAddress(mail.Absender),
            Subject = mail.Betreff,
            Body = mail.Text,
            BodyEncoding = Encoding.UTF8,
            SubjectEncoding = Encoding.UTF8,
        };
        foreach (var empfaenger in mail.Empfaenger)
        {
            // Each address is parsed on adding; an unreadable one throws FormatException. With no
            // recipients at all, SmtpClient.Send throws InvalidOperationException.
            // Benachrichtigung treats both as a send failure.
            message.To.Add(empfaenger);
        }

        client.Send(message);
    }
}
