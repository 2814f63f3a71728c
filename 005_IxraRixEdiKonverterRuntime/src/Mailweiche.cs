using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Wählt je Versand den Transport nach der Einstellung: Microsoft Graph oder SMTP.
/// </summary>
public sealed class Mailweiche : IMailversand
{
    private readonly IMailversand _smtp = new SmtpMailversand();
    /// <summary>
    /// Both transports are created once per Mailweiche and reused for every send.
    /// </summary>
    private readonly IMailversand _graph = new GraphMailversand(null);

    public void Sende(GlobaleKonfiguration einstellungen, Mail mail)
    {
        // Every Versandart other than Graph goes through SMTP.
        var ziel = einstellungen.Versandart == Versandart.Graph ? _graph : _smtp;
        ziel.Sende(einstellungen, mail);
    }
}
