using System.Security.Cryptography;
using System.Text;

namespace IxraRix.EdiKonverter.Repository;

/// <summary>
/// Verschlüsselt Kennwörter mit der Windows-Data-Protection-API (DPAPI).
/// Verschlüsselte Werte tragen das <see cref="Vorzeichen"/>.
/// </summary>
public static class Kennwortschutz
{
    public const string Vorzeichen = "dpapi:";

    private static readonly byte[] Zusatz = Encoding.UTF8.GetBytes("IxraRix.EdiKonverter.Smtp");

    /// <summary>
    /// Different entropy from the mail one. A value protected with one cannot be unprotected with
    /// the other, and Entschluessele returns null.
    /// </summary>
    public static readonly byte[] SqlZusatz = Encoding.UTF8.GetBytes("IxraRix.EdiKonverter.SqlLink");

    /// <summary>
    /// Ein leeres Kennwort bleibt leer. Außerhalb von Windows kommt das
    /// Kennwort unverändert zurück.
    /// </summary>
    public static string Verschluessele(string kennwort) => Verschluessele(kennwort, Zusatz);

    public static string Verschluessele(string kennwort, byte[] zusatz)
    {
        // These values come back without the prefix, so Entschluessele returns them unchanged.
        if (kennwort.Length == 0 || !OperatingSystem.IsWindows())
        {
            return kennwort;
        }

        // LocalMachine: jedes Benutzerkonto dieses Rechners kann den Wert entschlüsseln.
        var blob = ProtectedData.Protect(Encoding.UTF8.GetBytes(kennwort), zusatz, DataProtectionScope.LocalMachine);
        return Vorzeichen + Convert.ToBase64String(blob);
    }

    /// <summary>
    /// Ein Wert ohne <see cref="Vorzeichen"/> kommt unverändert zurück.
    /// <c>null</c>, wenn sich der Wert nicht entschlüsseln lässt.
    /// </summary>
    public static string? Entschluessele(string gespeichert) => Entschluessele(gespeichert, Zusatz);

    public static string? Entschluessele(string gespeichert, byte[] zusatz)
    {
        // The prefix check is case-sensitive. Every other value counts as plain text.
        if (!gespeichert.StartsWith(Vorzeichen, StringComparison.Ordinal))
        {
            return gespeichert;
        }

        if (!OperatingSystem.IsWindows())
        {
            // A protected value cannot be read outside Windows.
            return null;
        }

        try
        {
            var blob = Convert.FromBase64String(gespeichert[Vorzeichen.Length..]);
            var bytes = ProtectedData.Unprotect(blob, zusatz, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(bytes);
        }
        catch (Exception ex) when (ex is CryptographicException or FormatException)
        {
            return null;
        }
    }
}
