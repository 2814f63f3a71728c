using System.Text.RegularExpressions;
using IxraRix.EdiKonverter.Domain;
using IxraRix.EdiKonverter.Dsl;

namespace IxraRix.EdiKonverter.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using IxraRix.EdiKonverter.Repository;

/// <summary>
/// Welches Lizenzmodul eine Konfiguration benutzt.
/// </summary>
public static class Lizenzbedarf
{
    /// <summary>Die ersten Zeilen der Eingabe, mit denen ein Probelauf das Format entscheidet.</summary>
    public const int Probezeilen = 20;

    /// <summary>
    /// Höchstens so viel Eingabe nimmt ein Probelauf. Ein unstrukturiertes EDIFACT ohne
    /// Zeilenenden liegt sonst als eine Zeile am Stück vor – zweitausend Zeichen genügen,
    /// um die Kennung und die ersten Segmente zu zeigen, eine ganze Datei nicht.
    /// </summary>
    public const int Probezeichen = 2000;

    /// <summary>
    /// UNA is followed by six service characters. Singleline lets '.' match line breaks among them.
    /// UNH counts only at the start or after an apostrophe or line break.
    /// </summary>
    static readonly Regex EdifactInhalt = new(
        @"\A[\s\uFEFF]*(UNA.{6}\s*)?UNB\+|(\A|['\r\n])\s*UNH\+[^+'\r\n]*\+[A-Z]{6}:",
        RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Erkennt EDIFACT am Inhalt: der Text beginnt mit <c>UNB</c>, gegebenenfalls nach
    /// <c>UNA</c>, oder enthält ein <c>UNH</c>-Segment mit Nachrichtentyp.
    /// </summary>
    public static bool IstEdifact(string? text) => text is not null && EdifactInhalt.IsMatch(text);

    /// <summary>
    /// Der Lizenzmangel, sobald einer der Texte EDIFACT enthält; sonst leer.
    /// </summary>
    public static string FehltNachInhalt(Lizenzstatus lizenz, params string[] texte) =>
        texte.Any(IstEdifact) ? lizenz.Fehlt(Lizenzmodul.Edifact) : "";

    /// <summary>
    /// Was einer Konfiguration fehlt: der Grund einer ungültigen Lizenz oder der Mangel des
    /// ersten benötigten Moduls, das die Lizenz nicht enthält.
    /// </summary>
    public static string Fehlt(Lizenzstatus lizenz, KonverterDefinition definition, Ausgabeart ausgabeart)
    {
        // An invalid licence reports its own reason before any module is checked.
        if (!lizenz.Gueltig) return lizenz.Grund;

        // Only the first missing module is reported, in the order Fuer lists them; empty if none
        // is missing.
        return Fuer(definition, ausgabeart)
            .Select(lizenz.Fehlt)
            .FirstOrDefault(grund => grund.Length > 0) ?? "";
    }

    /// <summary>
    /// Was ein Probelauf braucht: erst nach der Definition, dann nach dem Inhalt der Texte.
    /// </summary>
    public static string FehltImProbelauf(Lizenzstatus lizenz, string definitionstext, params string[] texte)
    {
        // As a preview the Zugferd module is never required: the preview is judged as file output.
        var fehlt = Fehlt(lizenz, new DslInterpreter().Interpret(definitionstext), Ausgabeart.Datei);
        return fehlt.Length > 0 ? fehlt : FehltNachInhalt(lizenz, texte);
    }

    /// <summary>
    /// Wie viel vom Text ein Probelauf nimmt: die ersten Zeilen, jedoch nie mehr als
    /// <see cref="Probezeichen"/> und nie mehr als die Hälfte des Texts.
    /// </summary>
    public static int Ausschnitt(string text)
    {
        var edifact = IstEdifact(text);
        // Example: a 10000-character text gives 2000, a 1000-character text gives 500.
        var grenze = Math.Min(Probezeichen, text.Length / 2);
        var gefunden = 0;
        var zeilen = 0;
        for (var zeichen = 0; zeichen < grenze; zeichen++)
            if (text[zeichen] == '\n'
                || edifact && text[zeichen] == '\'' && (zeichen == 0 || text[zeichen - 1] != '?'))
            {
                // Points just past the terminator, so the cut keeps it.
                gefunden = zeichen + 1;
                if (++zeilen >= Probezeilen) break;
            }

        // Without any line end in range the cut falls at the limit; an empty text gives 0.
        return gefunden > 0 ? gefunden : grenze;
    }

    public static IReadOnlyList<Lizenzmodul> Fuer(KonverterDefinition definition, Ausgabeart ausgabeart)
    {
        var zugferd = ausgabeart == Ausgabeart.ZugferdPdf;
        var module = new List<Lizenzmodul>();

        var baumeingabe = definition.Source.Format != Datenformat.Getrennt;
        // A JSON, XML or LAYOUT target needs the JsonXml module; a delimited target (EDIFACT is
        // one, recognised by its content in FehltNachInhalt) does not.
        var baumausgabe = definition.Target.Format != Datenformat.Getrennt;
        // This order decides which missing module Fehlt reports first. A group delimiter marks an
        // EDIFACT source.
        if (definition.Source.GroupDelimiter.Length > 0) module.Add(Lizenzmodul.Edifact);
        if (baumeingabe || baumausgabe) module.Add(Lizenzmodul.JsonXml);
        if (zugferd) module.Add(Lizenzmodul.Zugferd);
        return module;
    }
}
