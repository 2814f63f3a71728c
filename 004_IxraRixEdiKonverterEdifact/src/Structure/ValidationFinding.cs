/*
 * Carries one finding's severity, location path and message text.
 */
namespace IxraRix.EdiKonverter.Edifact.Structure;

public sealed record ValidationFinding(FindingSeverity Severity, string Path, string Message)
{
    public override string ToString() => $"[{Severity}] {Path}: {Message}";
}
