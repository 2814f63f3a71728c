using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Runtime;

/// <summary>
/// Eine Mail je Ausgang des Laufs, entlang einer Konfiguration.
/// </summary>
public static class Benachrichtigung
{
    public static bool IstFaellig(Benachrichtigungsart art, Laufergebnis ergebnis)
    {
        // Fehlt die Eingabedatei, wird nichts gemeldet.
        if (ergebnis.Wert == Rueckgabewert.EingabedateiFehlt)
        {
            return false;
        }

        // Any other notification setting sends nothing.
        return art switch
        {
            Benachrichtigungsart.Fehler => !ergebnis.Erfolgreich,
            Benachrichtigungsart.Immer => true,
            _ => false,
        };
    }

    public static Mail Bilde(GlobaleKonfiguration einstellungen, Konfiguration konfiguration, Laufprotokoll protokoll, Laufergebnis ergebnis)
    {
        var betreff = string.Format(
            ergebnis.Erfolgreich ? Texte.B_BetreffErfolg : Texte.B_BetreffFehler,
            konfiguration.Id, konfiguration.KonverterName, Rueckgabewerte.Text(ergebnis.Wert));

        // The machine name tells recipients which host ran the conversion.
        var text = new StringBuilder()
            .AppendLine(string.Format(Texte.B_Konfiguration, konfiguration))
            .AppendLine(string.Format(Texte.B_Partner, protokoll.Partner))
            .AppendLine(string.Format(Texte.B_Rechner, Environment.MachineName))
            .AppendLine(string.Format(Texte.B_Beginn, protokoll.Beginn))
            .AppendLine(string.Format(Texte.B_Rueckgabewert, (int)ergebnis.Wert, Rueckgabewerte.Text(ergebnis.Wert)))
            .AppendLine(string.Format(Texte.B_Eingabedatei, protokoll.Eingabedatei))
            .AppendLine(string.Format(Texte.B_Ausgabedatei, protokoll.Ausgabedatei))
            .AppendLine()
            .AppendLine(ergebnis.Meldung)
            .ToString();

        // Sender and recipients come from different settings: the sender from the global ones, the
        // recipients from the configuration, split from one string.
        return new Mail(
            einstellungen.Absenderadresse.Trim(),
            Mailadressen.Zerlege(konfiguration.Empfaenger),
            betreff,
            text);
    }

    /// <summary>
    /// Sendet den Bericht, wenn die Richtlinie der Konfiguration ihn verlangt, und
    /// gibt zurück, was geschehen ist oder warum es nicht ging.
    ///
    /// Ein gescheiterter Versand ändert den Rückgabewert des Laufs nicht -- die
    /// Verarbeitung ist schon entschieden.
    /// </summary>
    public static string Versende(IMailversand versand, GlobaleKonfiguration einstellungen, Konfiguration konfiguration, Laufprotokoll protokoll, Laufergebnis ergebnis)
    {
        if (!IstFaellig(konfiguration.Benachrichtigung, ergebnis))
        {
            // An empty string means there is nothing to report.
            return "";
        }

        // Without a configured transport, no send is attempted; the message says so instead.
        if (!einstellungen.VersandEingerichtet)
        {
            return string.Format(Texte.B_NichtEingerichtet, konfiguration.Empfaenger);
        }

        try
        {
            // Bilde runs inside the try, so an unreadable address found while building the mail is
            // caught as well.
            versand.Sende(einstellungen, Bilde(einstellungen, konfiguration, protokoll, ergebnis));
            return string.Format(Texte.B_Gesendet, konfiguration.Empfaenger);
        }
        catch (Exception ex) when (IstVersandfehler(ex))
        {
            // Exceptions not listed in IstVersandfehler are not caught here and propagate to the
            // caller.
            return string.Format(Texte.B_NichtGesendet, konfiguration.Empfaenger, Grund(ex));
        }
    }

    public static bool IstVersandfehler(Exception ex)
    {
        return ex is SmtpException
            or MailversandException
            or InvalidOperationException
            or FormatException           // Adresse, die nicht zu zerlegen ist
            or IOException;
    }

    /// <summary>Bei einer <c>SmtpException</c> steht der eigentliche Grund oft in der inneren Ausnahme.</summary>
    public static string Grund(Exception ex)
    {
        // Only one level is unwrapped. The result reads "outer message (inner message)".
        return ex is SmtpException { InnerException: { } tiefer }
            ? $"{ex.Message} ({tiefer.Message})"
            : ex.Message;
    }
}
