using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Versendet eine Mail über Microsoft Graph mit dem App‑only‑Anmeldeverfahren
/// (client_credentials): die Anwendung trägt ihre Zugangsdaten, ohne dass ein
/// Benutzer angemeldet wäre, und erhält ein Token der Art Anwendung.
///
/// Vorbereitet wird die Erlaubnis Mail.Send als Anwendung. Die Anwendung sollte
/// nach den Empfehlungen auf ein bestimmtes Postfach beschränkt werden
/// (Application access policy); der Absender ist das Postfach, das versendet.
/// Dazu genügt ein Client‑Geheimnis; ein Zertifikat (client_assertion) ist
/// sicherer, wird hier aber nicht verlangt.
/// </summary>
public sealed class GraphMailversand : IMailversand
{
    /// <summary>
    /// The tenant ID is escaped into the path, so its characters cannot change the token address.
    /// </summary>
    private const string Anmeldung = "https://login.microsoftonline.com/{0}/oauth2/v2.0/token";
    private const string Bereich = "https://graph.microsoft.com/.default";
    private const string Versand = "https://graph.microsoft.com/v1.0/users/{0}/sendMail";

    // Eine geteilte HTTP‑Verbindung für alle Anfragen dieses Prozesses, nicht eine
    // neue je Anfrage; ein eigener Client kann übergeben werden.
    public static readonly TimeSpan Wartezeit = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Used when no client is passed to the constructor. Its 30-second timeout appears in the
    /// timeout message.
    /// </summary>
    private static readonly HttpClient Gemeinsam = new() { Timeout = Wartezeit };
    private readonly HttpClient _http;

    public GraphMailversand(HttpClient? http = null)
    {
        _http = http ?? Gemeinsam;
    }

    /// <summary>
    /// Each call fetches a new token first. Tokens are not reused between mails.
    /// </summary>
    public void Sende(GlobaleKonfiguration einstellungen, Mail mail)
    {
        string token = HoleToken(einstellungen);

        var nachricht = new
        {
            message = new
            {
                subject = mail.Betreff,
                body = new { contentType = "Text", content = mail.Text },
                toRecipients = mail.Empfaenger
                    .Select(a => new { emailAddress = new { address = a } }),
            },
            saveToSentItems = false,
        };
        // Property names are serialized exactly as written, and Graph expects these names.
        // saveToSentItems false keeps no copy in the sender's Sent Items.
        string koerper = JsonSerializer.Serialize(nachricht);

        using var anfrage = new HttpRequestMessage(HttpMethod.Post,
            string.Format(Versand, Uri.EscapeDataString(mail.Absender)));
        anfrage.Content = new StringContent(koerper, Encoding.UTF8, "application/json");
        anfrage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        (HttpStatusCode status, string antwort) = Schicke(anfrage);
        // Graph antwortet mit 202 Accepted, wenn der Versand angenommen wurde.
        if (status != HttpStatusCode.OK && status != HttpStatusCode.Accepted)
        {
            (string code, string grund) = GraphFehler(antwort);
            // Trim drops the trailing space when Graph sends no error code, leaving only the
            // number, e.g. "403". An empty message falls back to the status name.
            throw new MailversandException(string.Format(Texte.G_VersandAbgelehnt,
                $"{(int)status} {code}".Trim(),
                grund.Length > 0 ? grund : status.ToString()));
        }
    }

    private string HoleToken(GlobaleKonfiguration einstellungen)
    {
        using var anfrage = new HttpRequestMessage(HttpMethod.Post,
            string.Format(Anmeldung, Uri.EscapeDataString(einstellungen.GraphTenantId.Trim())));
        anfrage.Content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials",
            ["client_id"] = einstellungen.GraphClientId.Trim(),
            ["client_secret"] = einstellungen.GraphClientSecret,
            ["scope"] = Bereich,
        });

        (HttpStatusCode status, string antwort) = Schicke(anfrage);
        using JsonDocument? doc = Lies(antwort);
        // A 200 status alone is not enough. The body must also hold a non-empty access_token
        // string.
        if (status == HttpStatusCode.OK
            && doc?.RootElement.TryGetProperty("access_token", out var token) == true
            && token.GetString() is { Length: > 0 } wert)
        {
            return wert;
        }

        // The identity platform puts its reason in error_description. If that is missing, the
        // generic no-token text is used.
        string grund = doc?.RootElement.TryGetProperty("error_description", out var fehler) == true
            ? fehler.GetString() ?? "" : "";
        // Angezeigt wird nur die erste Zeile des Grundes.
        grund = grund.Split('\n', 2)[0].Trim();
        throw new MailversandException(grund.Length > 0
            ? string.Format(Texte.G_AnmeldungAbgelehnt, grund)
            : Texte.G_KeinToken);
    }

    // Netzwerkfehler und Zeitüberschreitungen werden als MailversandException
    // gemeldet. Antwortet Graph mit einem Statuscode, wird der zurückgegeben.
    private (HttpStatusCode Status, string Antwort) Schicke(HttpRequestMessage anfrage)
    {
        try
        {
            using HttpResponseMessage antwort = _http.Send(anfrage);
            // The body is read fully even for error statuses, so the caller can parse the error
            // JSON.
            using var lesen = new StreamReader(antwort.Content.ReadAsStream());
            return (antwort.StatusCode, lesen.ReadToEnd());
        }
        catch (HttpRequestException e)
        {
            throw new MailversandException(string.Format(Texte.G_NichtErreichbar, e.Message), e);
        }
        catch (TaskCanceledException e)
        {
            // HttpClient reports its timeout as a cancellation. The seconds come from the client
            // actually used and are truncated, e.g. 30.
            throw new MailversandException(
                string.Format(Texte.G_Zeitueberschreitung, (int)_http.Timeout.TotalSeconds), e);
        }
    }

    /// <summary>
    /// Returns two empty strings when the body is not JSON or has no "error" object.
    /// </summary>
    private static (string Code, string Grund) GraphFehler(string antwort)
    {
        using JsonDocument? doc = Lies(antwort);
        if (doc?.RootElement is { ValueKind: JsonValueKind.Object } wurzel
            && wurzel.TryGetProperty("error", out JsonElement fehler)
            && fehler.ValueKind == JsonValueKind.Object)
        {
            string Text(string name) =>
                fehler.TryGetProperty(name, out JsonElement e) ? e.GetString() ?? "" : "";
            return (Text("code"), Text("message"));
        }
        return ("", "");
    }

    private static JsonDocument? Lies(string antwort)
    {
        try
        {
            // An empty or malformed body yields null instead of an exception, so building an error
            // message cannot fail over a non-JSON reply.
            return antwort.Length > 0 ? JsonDocument.Parse(antwort) : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
