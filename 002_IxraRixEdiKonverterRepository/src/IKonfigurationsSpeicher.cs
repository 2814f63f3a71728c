/*
 * Declares the storage contract for partners, converters with their breakpoints and regression
 * tests, configurations with per-configuration counters, run and deletion logs, and the global
 * configuration, plus the license module enum.
 */
using System;
using System.Collections.Generic;
using IxraRix.EdiKonverter.Domain;

namespace IxraRix.EdiKonverter.Repository;

public interface IKonfigurationsSpeicher
{
    Partner SpeicherePartner(Partner partner);
    Partner LadePartner(int id);
    IReadOnlyList<Partner> AllePartner();
    void LoeschePartner(int id);

    // ===== Konverter =====
    Konverter SpeichereKonverter(Konverter konverter);
    /// <summary>
    /// Unlike LadePartner, converters are looked up by name and the return type allows null, so
    /// callers must handle a missing entry.
    /// </summary>
    Konverter? LadeKonverter(string name);
    IReadOnlyList<Konverter> AlleKonverter();
    void LoescheKonverter(string name);
    void SpeichereHaltepunkte(int konverterId, string haltepunkte);

    // ===== Regressionstests: Paare je Konverter (Eingabe, erwartete Ausgabe) =====
    IReadOnlyList<Regressionstest> Regressionstests(string? konverterName = null);
    Regressionstest SpeichereRegressionstest(Regressionstest test);
    void LoescheRegressionstest(int id);

    Konfiguration SpeichereKonfiguration(Konfiguration konfiguration);
    Konfiguration? LadeKonfiguration(int id);
    IReadOnlyList<Konfiguration> AlleKonfigurationen();
    void LoescheKonfiguration(int id);
    /// <summary>
    /// Both counter methods are keyed by configuration id: NaechsterZaehler returns an int, and
    /// SetzeZaehler assigns a value explicitly.
    /// </summary>
    int NaechsterZaehler(int konfigurationsId);
    void SetzeZaehler(int konfigurationsId, int wert);

    // ===== Protokolle =====
    Laufprotokoll SchreibeLauf(Laufprotokoll lauf);
    /// <summary>
    /// Both log queries default to a null configuration id and a limit of 500 entries.
    /// </summary>
    IReadOnlyList<Laufprotokoll> Laeufe(int? konfigurationsId = null, int anzahl = 500);
    int LoescheLaeufeVor(DateTime grenze);
    Loescheintrag SchreibeLoeschung(Loescheintrag eintrag);
    IReadOnlyList<Loescheintrag> Loeschungen(int? konfigurationsId = null, int anzahl = 500);

    GlobaleKonfiguration LadeGlobaleKonfiguration();
    void SpeichereGlobaleKonfiguration(GlobaleKonfiguration konfiguration);
}

public enum Lizenzmodul { Edifact, JsonXml, Zugferd }
