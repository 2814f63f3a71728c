/*
 * Runs a saved configuration whose notification is set to always and checks the mail that follows
 * each run. The mail goes over SMTP to a netDumbster server on loopback, or over Microsoft Graph
 * through an HttpClient whose handler answers as both the token endpoint and the send endpoint.
 * Benachrichtigend prepares the shared global settings and one input file, and every run goes
 * through Fuehre. Both tests check that a mail that cannot be delivered only adds a note to the
 * run message and leaves the return code as it was.
 */
using System.Net;
using System.Text;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Repository;
using IxraRix.EdiKonverter.Runtime;
using netDumbster.smtp;

namespace IxraRix.EdiKonverter.Tests.Unbeaufsichtigt;

/// <summary>
/// Die Mail nach dem Lauf: per SMTP an einen Testserver auf 127.0.0.1, per Microsoft Graph über
/// einen <see cref="HttpClient"/>, dessen Handler wie der Dienst antwortet.
/// </summary>
public class BenachrichtigungTests : Laufplatz
{
    /// <summary>
    /// Saves the global settings before the configuration is created, so the run reads the sender
    /// and the transport chosen by the caller. The comma-separated recipients later appear joined
    /// with "; " in the message and as two separate To addresses.
    /// </summary>
    private Konfiguration Benachrichtigend(Action<GlobaleKonfiguration> versand)
    {
        var global = Speicher.LadeGlobaleKonfiguration();
        global.Absenderadresse = "edi@muster.de";
        versand(global);
        Speicher.SpeichereGlobaleKonfiguration(global);
        Datei("ein/auftrag.csv", "A01;Apfel\n");
        return Konfiguration(setze: k =>
        {
            // The # takes the counter, so the first run writes b1.txt and the second b2.txt.
            k.Ausgabedatei = Path.Combine("aus", "b#.txt");
            (k.Benachrichtigung, k.Empfaenger) = (Benachrichtigungsart.Immer, "einkauf@kunde.de, edi@kunde.de");
        });
    }

    [Fact]
    public void Smtp_meldet_nach_der_Regel_der_Konfiguration_und_ein_Fehlschlag_bleibt_eine_Notiz()
    {
        // The random port is written into the global settings so that the run connects to this
        // server.
        var server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        var konfiguration = Benachrichtigend(g =>
            (g.SmtpServer, g.SmtpPort, g.SmtpVerschluesselung) = ("127.0.0.1", server.Configuration.Port, false));
        try
        {
            var erfolg = Fuehre(konfiguration.Id);

            Assert.Equal(Rueckgabewert.Erfolgreich, erfolg.Wert);
            Assert.Contains("einkauf@kunde.de; edi@kunde.de", erfolg.Meldung);
            var mail = Assert.Single(server.ReceivedEmail);
            Assert.Equal("edi@muster.de", mail.FromAddress.Address);
            Assert.Equal(["einkauf@kunde.de", "edi@kunde.de"], mail.ToAddresses.Select(a => a.Address));
            var gelesen = Gelesen(mail);
            Assert.Equal($"EDI-Konverter: Konfiguration {konfiguration.Id} (K0) – Erfolgreich", gelesen.Subject);
            Assert.Contains(Pfad("aus", "b1.txt"), gelesen.TextBody);

            // With errors-only notification a successful run sends nothing, so the count stays at
            // 1.
            konfiguration.Benachrichtigung = Benachrichtigungsart.Fehler;
            Speicher.SpeichereKonfiguration(konfiguration);
            Assert.Equal(Rueckgabewert.Erfolgreich, Fuehre(konfiguration.Id).Wert);
            Assert.Equal(1, server.ReceivedEmailCount);

            // A licence failure sends the second mail, whose subject carries the error prefix.
            Assert.Equal(Rueckgabewert.Lizenzfehler, Fuehre(konfiguration.Id, new Lizenzstatus(false, "Keine Lizenz.")).Wert);
            Assert.Equal(2, server.ReceivedEmailCount);
            Assert.Single(server.ReceivedEmail, m => Gelesen(m).Subject.StartsWith("EDI-Konverter FEHLER"));
        }
        finally
        {
            server.Dispose();
        }

        // The server is gone, so sending fails, yet the code stays Lizenzfehler; both the result
        // and the stored run note the unsent mail.
        var ohneServer = Fuehre(konfiguration.Id, new Lizenzstatus(false, "Keine Lizenz."));
        Assert.Equal(Rueckgabewert.Lizenzfehler, ohneServer.Wert);
        Assert.Contains("nicht gesendet", ohneServer.Meldung);
        Assert.Contains("nicht gesendet", Speicher.Laeufe().First().Meldung);
    }

    /// <summary>
    /// netDumbster returns the raw message text, and MimeKit parses it so that Subject and TextBody
    /// come back decoded, including the dash in the subject.
    /// </summary>
    private static MimeKit.MimeMessage Gelesen(SmtpMessage mail) =>
        MimeKit.MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(mail.Data)));

    [Fact]
    public void Graph_holt_ein_Token_und_sendet_und_eine_Ablehnung_bleibt_eine_Notiz()
    {
        var konfiguration = Benachrichtigend(g => (g.Versandart, g.GraphTenantId, g.GraphClientId, g.GraphClientSecret)
            = (Versandart.Graph, "muster.onmicrosoft.com", "6731de76-14a6-49ae-97bc-6eba6914391e", "geheim"));
        var dienst = new Graphdienst();
        var versand = new GraphMailversand(new HttpClient(dienst));

        var erfolg = Fuehre(konfiguration.Id, versand: versand);

        Assert.Equal(Rueckgabewert.Erfolgreich, erfolg.Wert);
        Assert.Contains("einkauf@kunde.de; edi@kunde.de", erfolg.Meldung);
        // The first recorded request is the token request and the second is sendMail, whose path
        // holds the sender with @ encoded as %40.
        var (token, senden) = (dienst.Anfragen[0], dienst.Anfragen[1]);
        Assert.Equal("https://login.microsoftonline.com/muster.onmicrosoft.com/oauth2/v2.0/token", token.Adresse);
        Assert.Contains("grant_type=client_credentials", token.Inhalt);
        Assert.Contains("client_secret=geheim", token.Inhalt);
        Assert.Equal("https://graph.microsoft.com/v1.0/users/edi%40muster.de/sendMail", senden.Adresse);
        Assert.Equal("Bearer tok-1", senden.Anmeldung);
        Assert.Contains("\"toRecipients\":[{\"emailAddress\":{\"address\":\"einkauf@kunde.de\"}}", senden.Inhalt);

        // The handler now answers sendMail with 403. The run still succeeds, and its message
        // carries the Graph error code.
        dienst.Ablehnen = true;
        var abgelehnt = Fuehre(konfiguration.Id, versand: versand);

        Assert.Equal(Rueckgabewert.Erfolgreich, abgelehnt.Wert);
        Assert.Contains("ErrorAccessDenied", abgelehnt.Meldung);
        Assert.True(File.Exists(Pfad("aus", "b2.txt")));
    }

    /// <summary>Antwortet auf Token- und Versandanfragen wie Microsoft Graph.</summary>
    private sealed class Graphdienst : HttpMessageHandler
    {
        /// <summary>
        /// One entry per request, in order: the absolute URI, the Authorization header text (empty
        /// when absent) and the body.
        /// </summary>
        public List<(string Adresse, string Anmeldung, string Inhalt)> Anfragen { get; } = [];

        public bool Ablehnen { get; set; }

        /// <summary>
        /// Chooses the answer by host. The login host issues token tok-1 only when the form body
        /// holds the configured secret and answers 401 otherwise. Any other host answers 403 when
        /// Ablehnen is set or the bearer is not tok-1, and otherwise 202 with an empty body.
        /// </summary>
        protected override HttpResponseMessage Send(HttpRequestMessage anfrage, CancellationToken abbruch)
        {
            var inhalt = anfrage.Content?.ReadAsStringAsync(abbruch).Result ?? "";
            Anfragen.Add((anfrage.RequestUri!.AbsoluteUri, anfrage.Headers.Authorization?.ToString() ?? "", inhalt));
            var (status, antwort) = anfrage.RequestUri.Host switch
            {
                "login.microsoftonline.com" when inhalt.Contains("client_secret=geheim") =>
                    (HttpStatusCode.OK, """{"token_type":"Bearer","expires_in":3599,"access_token":"tok-1"}"""),
                "login.microsoftonline.com" =>
                    (HttpStatusCode.Unauthorized, """{"error":"invalid_client","error_description":"AADSTS7000215: Invalid client secret."}"""),
                _ when Ablehnen || anfrage.Headers.Authorization?.Parameter != "tok-1" =>
                    (HttpStatusCode.Forbidden, """{"error":{"code":"ErrorAccessDenied","message":"Access is denied."}}"""),
                _ => (HttpStatusCode.Accepted, ""),
            };
            return new HttpResponseMessage(status) { Content = new StringContent(antwort, Encoding.UTF8, "application/json") };
        }

        /// <summary>
        /// Overridden as well, so asynchronous HttpClient calls reach the same recording and
        /// answers.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage anfrage, CancellationToken abbruch) =>
            Task.FromResult(Send(anfrage, abbruch));
    }
}
