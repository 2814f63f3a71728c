/*
 * Provides code completion for the converter's DSL in an AvalonEdit text area. Zeige finds the
 * word before the caret and merges the fixed command list with names declared in the current
 * document text, then opens a themed CompletionWindow. Pruefe can then close that window once
 * nothing matches or the typed word already equals the only remaining entry. Each BefehlsVorschlag
 * renders its list row and tooltip, inserts its template and places the caret where the template's
 * '|' marker was.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>
/// Vervollständigung für DSL-Befehle.
/// </summary>
internal static class DslBefehle
{
	/// <summary>
	/// Declaration patterns that are scanned over the whole document. Each pattern captures a
	/// "name" group, and some also capture a "rest" group that is shown in the description. The
	/// lookbehind on FIELD skips a FIELD that follows "TEMPLATE ~~name", so that field is not
	/// offered as a field of its own. The TEMPLATE line is picked up by the third pattern instead,
	/// with "FIELD.…" in its rest.
	/// </summary>
	private static readonly (Regex Regex, string Art, string Beschreibung)[] Deklarationen =
	[
		(new Regex(@"(?<!TEMPLATE\s+~~[A-Za-z0-9_\-]+\s+)\bFIELD\.(?<name>[A-Za-z0-9_\-]+)(?<rest>\.[^\s=]*)?",
			RegexOptions.IgnoreCase), Texte.DslArt_Feld, Texte.Dsl_FeldDefinition),
		(new Regex(@"\bRECORD\.(?<name>[A-Za-z0-9_\-]+)",
			RegexOptions.IgnoreCase), Texte.DslArt_Satz, Texte.Dsl_SatzDefinition),
		(new Regex(@"\b(?:CONST|TEMPLATE)\s+(?<name>~~[A-Za-z0-9_\-]+)(?<rest>[^\r\n]*)",
			RegexOptions.IgnoreCase), Texte.DslArt_Konstante, Texte.Dsl_KonstanteDefinition),
		(new Regex(@"\bCHAR-LIST\.(?<name>[A-Za-z0-9_\-]+)",
			RegexOptions.IgnoreCase), Texte.DslArt_Zeichenliste, Texte.Dsl_ZeichenlisteDefinition),
		(new Regex(@"\bTEMP-TABLE\.(?<name>[A-Za-z0-9_\-]+)",
			RegexOptions.IgnoreCase), Texte.DslArt_Tabelle, Texte.Dsl_TabelleDefinition)
	];

	/// <summary>
	/// Each entry holds a display name, an insertion template, a category and a description. In the
	/// template, '|' marks where the caret goes and is removed before insertion. Templates without
	/// '|', such as "END-IF", leave the caret at the end of the inserted text.
	/// </summary>
	public static IReadOnlyList<BefehlsVorschlag> Alle { get; } =
	[
		new("CONST", "CONST ~~| = ", "GLOBAL", Texte.Dsl_CONST),
		new("TEMPLATE", "TEMPLATE ~~| FIELD.", "GLOBAL", Texte.Dsl_TEMPLATE),
		new("CHAR-LIST", "CHAR-LIST.|", "GLOBAL", Texte.Dsl_CHAR_LIST),
		new("TARGET-DECIMAL-MARK", "TARGET-DECIMAL-MARK = \"|\"", "GLOBAL", Texte.Dsl_TARGET_DECIMAL_MARK),
		new("SOURCE-DECIMAL-MARK", "SOURCE-DECIMAL-MARK = \"|\"", "GLOBAL", Texte.Dsl_SOURCE_DECIMAL_MARK),
		new("DECIMAL-MARK", "DECIMAL-MARK = \"|\"", "GLOBAL", Texte.Dsl_DECIMAL_MARK),
		new("FORMAT", "FORMAT = |", "SOURCE", Texte.Dsl_FORMAT),
		new("RECORD-DELIMITER", "RECORD-DELIMITER = X\"0D0A\"", "SOURCE", Texte.Dsl_RECORD_DELIMITER),
		new("FIELD-DELIMITER", "FIELD-DELIMITER = \"|\"", "SOURCE", Texte.Dsl_FIELD_DELIMITER),
		new("GROUP-DELIMITER", "GROUP-DELIMITER = \"+\"", "SOURCE", Texte.Dsl_GROUP_DELIMITER),
		new("NO-RECORD-ID", "NO-RECORD-ID", "SOURCE", Texte.Dsl_NO_RECORD_ID),
		new("TEMP-TABLE", "TEMP-TABLE.|", "SOURCE", Texte.Dsl_TEMP_TABLE),
		new("NAMESPACE", "NAMESPACE | = \"\"", "TARGET", Texte.Dsl_NAMESPACE),
		new("PATH", "PATH | = /", "TARGET", Texte.Dsl_PATH),
		new("NODE", "NODE |", "TARGET", Texte.Dsl_NODE),
		new("END-NODE", "END-NODE", "TARGET", Texte.Dsl_END_NODE),
		new("FIX", "FIX | = \"\"", "TARGET", Texte.Dsl_FIX),
		new("SQL-CONNECTION", "SQL-CONNECTION = \"Server=|;Database=;TrustServerCertificate=True\"", "LINK",
			Texte.Dsl_SQL_CONNECTION),
		new("SQL-PASSWORD", "SQL-PASSWORD = \"|\"", "LINK", Texte.Dsl_SQL_PASSWORD),

		new("RECORD", "RECORD.|", Texte.DslArt_Deklaration, Texte.Dsl_RECORD),
		new("FIELD", "FIELD.|", Texte.DslArt_Deklaration, Texte.Dsl_FIELD),

		new("GET_VALUE", "GET_VALUE (|)", Texte.DslArt_Zuweisung, Texte.Dsl_GET_VALUE),
		new("VALUE", "VALUE", Texte.DslArt_Zuweisung, Texte.Dsl_VALUE),
		new("CONCAT", "CONCAT |", Texte.DslArt_Zuweisung, Texte.Dsl_CONCAT),
		new("CALCULATE", "CALCULATE |", Texte.DslArt_Zuweisung, Texte.Dsl_CALCULATE),
		new("DATE", "DATE (|)", Texte.DslArt_Zuweisung, Texte.Dsl_DATE),
		new("TIME", "TIME (|)", Texte.DslArt_Zuweisung, Texte.Dsl_TIME),
		new("SUBSTRING", "SUBSTRING (|, , )", Texte.DslArt_Zuweisung, Texte.Dsl_SUBSTRING),
		new("FORMAT-DATE", "FORMAT-DATE (|, \"DD.MM.CCYY\")", Texte.DslArt_Zuweisung, Texte.Dsl_FORMAT_DATE),
		new("LEN", "LEN (|)", Texte.DslArt_Zuweisung, Texte.Dsl_LEN),
		new("CHECK_DIGIT", "CHECK_DIGIT (|)", Texte.DslArt_Zuweisung, Texte.Dsl_CHECK_DIGIT),
		new("TRANSLATE", "TRANSLATE | TO ", Texte.DslArt_Zuweisung, Texte.Dsl_TRANSLATE),
		new("REMOVE", "REMOVE |", Texte.DslArt_Zuweisung, Texte.Dsl_REMOVE),
		new("EMPTY", "EMPTY", Texte.DslArt_Zuweisung, Texte.Dsl_EMPTY),

		new("WRITE", "WRITE |", Texte.DslArt_Anweisung, Texte.Dsl_WRITE),
		new("WRITE … NO-INIT", "WRITE | NO-INIT", Texte.DslArt_Anweisung, Texte.Dsl_WRITE_NO_INIT),
		new("INC", "INC (|)", Texte.DslArt_Anweisung, Texte.Dsl_INC),
		new("IF", "IF |", Texte.DslArt_Anweisung, Texte.Dsl_IF),
		new("ELSE", "ELSE", Texte.DslArt_Anweisung, Texte.Dsl_ELSE),
		new("END-IF", "END-IF", Texte.DslArt_Anweisung, Texte.Dsl_END_IF),
		new("INSERT", "INSERT |", Texte.DslArt_Anweisung, Texte.Dsl_INSERT),
		new("WHILE NEXT", "WHILE NEXT |", Texte.DslArt_Anweisung, Texte.Dsl_WHILE_NEXT),
		new("END-WHILE", "END-WHILE", Texte.DslArt_Anweisung, Texte.Dsl_END_WHILE),
		new("FOR", "FOR (I = 0; I < |; I++)", Texte.DslArt_Anweisung, Texte.Dsl_FOR),
		new("END-FOR", "END-FOR", Texte.DslArt_Anweisung, Texte.Dsl_END_FOR),
		new("SQL-LINK", "SQL-LINK | = \"SELECT \"", Texte.DslArt_Anweisung, Texte.Dsl_SQL_LINK),
		new("CHANGE TARGET-FILE", "CHANGE TARGET-FILE = \"|\"", Texte.DslArt_Anweisung, Texte.Dsl_CHANGE_TARGET_FILE),

		new("AND", "AND |", Texte.DslArt_Bedingung, Texte.Dsl_AND),
		new("OR", "OR |", Texte.DslArt_Bedingung, Texte.Dsl_OR),
		new("NOT", "NOT |", Texte.DslArt_Bedingung, Texte.Dsl_NOT),

		new("WARNING", "WARNING (\"|\")", Texte.DslArt_Anweisung, Texte.Dsl_WARNING),
		new("ERROR", "ERROR (\"|\")", Texte.DslArt_Anweisung, Texte.Dsl_ERROR),

		new("~~PARTNER-GLN", "~~PARTNER-GLN", Texte.DslArt_Vorbelegt, Texte.Dsl_PartnerGln),
		new("~~PARTNER-NAME", "~~PARTNER-NAME", Texte.DslArt_Vorbelegt, Texte.Dsl_PartnerName),
		new("~~ABSENDER-GLN", "~~ABSENDER-GLN", Texte.DslArt_Vorbelegt, Texte.Dsl_AbsenderGln)
	];

	/// <summary>
	/// '-', '_' and '~' count as word characters, so "END-IF" and "~~PARTNER-GLN" are each read as
	/// a single word.
	/// </summary>
	public static bool IstWortzeichen(char c) => char.IsLetterOrDigit(c) || c is '-' or '_' or '~';

	public static int Wortanfang(TextArea textArea)
	{
		var dokument = textArea.Document;
		var offset = textArea.Caret.Offset;
		// Walks backwards from the caret while the previous character is a word character. For
		// example, with the caret after "  END-I", the result is the offset of 'E'.
		for (; offset > 0 && IstWortzeichen(dokument.GetCharAt(offset - 1)); offset--) ;
		return offset;
	}

	/// <summary>
	/// Decides whether automatic suggestions make sense at the word start "anfang". It returns
	/// false in three cases: the line text before the word begins with '*' after leading
	/// whitespace, an odd number of '"' precedes the word (so it sits inside a quoted string), or
	/// the word directly follows a '.', as in "FIELD.".
	/// </summary>
	public static bool PasstFuerVorschlaege(TextArea textArea, int anfang)
	{
		var dokument = textArea.Document;
		var zeile = dokument.GetLineByOffset(anfang);
		var davor = dokument.GetText(zeile.Offset, anfang - zeile.Offset);
		if (davor.TrimStart().StartsWith('*')) return false;

		if (davor.Count(c => c == '"') % 2 == 1) return false;

		return anfang == 0 || dokument.GetCharAt(anfang - 1) != '.';
	}

	public static CompletionWindow? Zeige(TextArea textArea, bool automatisch)
	{
		var dokument = textArea.Document;
		var anfang = Wortanfang(textArea);
		// The prefix typed so far, from the word start up to the caret. It is empty when the caret
		// does not follow a word character.
		var angefangen = dokument.GetText(anfang, textArea.Caret.Offset - anfang);

		// The fixed entries come first, so DistinctBy keeps the built-in entry when a declared
		// name equals a command name, ignoring case.
		var vorschlaege = Alle
			.Concat(AusDerDefinition(dokument.Text, anfang, textArea.Caret.Offset))
			.DistinctBy(v => v.Text, StringComparer.OrdinalIgnoreCase)
			.ToList();

		// Automatic opening requires a prefix of at least two characters or one starting with
		// "~~", a suitable position, and at least one entry containing the prefix. A manual
		// request skips all three checks.
		if (automatisch)
		{
			var sinnvoll = (angefangen.Length >= 2 || angefangen.StartsWith("~~", StringComparison.Ordinal)) &&
			               PasstFuerVorschlaege(textArea, anfang) &&
			               vorschlaege.Any(v => v.Text.Contains(angefangen, StringComparison.OrdinalIgnoreCase));
			if (!sinnvoll) return null;
		}

		// StartOffset at the word start makes completion replace the already typed prefix.
		var fenster = new CompletionWindow(textArea)
		{
			Width = 520,
			MaxHeight = 380,
			StartOffset = anfang,
			CloseWhenCaretAtBeginning = true,
			CloseAutomatically = true,
		};
		// Resource references instead of fixed brushes, so the window follows later theme changes.
		fenster.SetResourceReference(Control.BackgroundProperty, "ApplicationBackgroundBrush");
		fenster.SetResourceReference(Control.ForegroundProperty, "TextFillColorPrimaryBrush");
		fenster.SetResourceReference(Control.BorderBrushProperty, "ControlStrokeColorDefaultBrush");
		fenster.CompletionList.SetResourceReference(Control.BackgroundProperty, "ApplicationBackgroundBrush");
		fenster.CompletionList.SetResourceReference(Control.ForegroundProperty, "TextFillColorPrimaryBrush");

		foreach (var vorschlag in vorschlaege)
			fenster.CompletionList.CompletionData.Add(vorschlag);

		fenster.Show();
		// Preselects the closest match for the typed prefix; this is done after Show.
		if (angefangen.Length > 0)
			fenster.CompletionList.SelectItem(angefangen);
		return fenster;
	}

	/// <summary>
	/// Closes the window when no entry is left, or when exactly one entry is left and its Text
	/// equals the typed text ignoring case. For example, after typing "END-IF" with only END-IF
	/// listed, the window closes instead of offering what is already there.
	/// </summary>
	public static void Pruefe(CompletionWindow fenster, TextArea textArea)
	{
		var liste = fenster.CompletionList;
		// Does nothing while the list box does not exist yet, or when the caret has moved in front
		// of the start offset, where the substring length would be negative.
		if (liste.ListBox == null || textArea.Caret.Offset < fenster.StartOffset) return;

		var angefangen = textArea.Document.GetText(fenster.StartOffset, textArea.Caret.Offset - fenster.StartOffset);
		if (liste.ListBox.Items.Count == 0 ||
		    (liste.ListBox.Items.Count == 1 && (liste.SelectedItem?.Text.Equals(angefangen, StringComparison.OrdinalIgnoreCase) ?? false)))
			fenster.Close();
	}

	/// <summary>
	/// Lazily yields one suggestion per declaration match across all patterns, each time over the
	/// full text. Matches whose name touches or overlaps the word being typed are skipped, so an
	/// unfinished word does not suggest itself. For example, for "CONST ~~AB" with the caret at its
	/// end, "~~AB" starts at the word start and is left out.
	/// </summary>
	private static IEnumerable<BefehlsVorschlag> AusDerDefinition(string text, int wortAnfang, int wortEnde)
	{
		foreach (var (regex, art, beschreibung) in Deklarationen)
		foreach (Match treffer in regex.Matches(text))
		{
			var name = treffer.Groups["name"];

			if (name.Index <= wortEnde && name.Index + name.Length >= wortAnfang) continue;

			var rest = treffer.Groups["rest"].Value.Trim();
			// The rest is appended to the description when present. For CONST ~~X = "5", the
			// description becomes "<description>: ~~X = "5"".
			yield return new BefehlsVorschlag(name.Value, name.Value, art,
				rest.Length > 0 ? $"{beschreibung}: {name.Value} {rest}" : beschreibung);
		}
	}
}

/// <summary>
/// One completion entry. Its Text is used for matching and preselection, while the template with
/// the marker removed is what gets inserted.
/// </summary>
internal sealed class BefehlsVorschlag : ICompletionData
{
	private const char Marke = '|';
	private static readonly FontFamily Festbreite = new("Cascadia Mono, Consolas");

	private readonly string _text;
	private readonly int _marke;

	public BefehlsVorschlag(string name, string einfuegen, string art, string beschreibung)
	{
		Text = name;
		Art = art;
		Beschreibung = beschreibung;
		_text = einfuegen.Replace(Marke.ToString(), "");
		// Index of the first '|' in the original template, or -1 when there is none. It equals the
		// caret position in the stripped text because no marker precedes it.
		_marke = einfuegen.IndexOf(Marke);
	}

	public string Text { get; }

	private string Art { get; }

	private string Beschreibung { get; }

	/// <summary>
	/// Builds new controls on every read. The category block is docked right and added before the
	/// name, so the name, as the last child, fills the remaining width.
	/// </summary>
	public object Content
	{
		get
		{
			var zeile = new DockPanel();
			var hinweis = new TextBlock
			{
				Text = Art,
				FontSize = 11,
				Opacity = 0.6,
				Margin = new Thickness(12, 0, 0, 0),
				VerticalAlignment = VerticalAlignment.Center
			};
			DockPanel.SetDock(hinweis, Dock.Right);
			zeile.Children.Add(hinweis);
			zeile.Children.Add(new TextBlock
			{
				Text = Text,
				FontFamily = Festbreite,
				FontWeight = FontWeights.SemiBold,
				FontSize = 13
			});
			return new StackPanel
			{
				Margin = new Thickness(2, 3, 2, 4),
				MaxWidth = 470,
				Children =
				{
					zeile,
					new TextBlock
					{
						Text = Beschreibung,
						FontSize = 12,
						Opacity = 0.75,
						TextWrapping = TextWrapping.Wrap,
						Margin = new Thickness(0, 1, 0, 0)
					}
				}
			};
		}
	}

	/// <summary>
	/// Tooltip content that shows the exact text to be inserted above the description.
	/// </summary>
	public object Description => new StackPanel
	{
		MaxWidth = 420,
		Children =
		{
			new TextBlock { Text = _text, FontFamily = Festbreite, FontWeight = FontWeights.SemiBold },
			new TextBlock { Text = Beschreibung, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) }
		}
	};

	public ImageSource? Image => null;

	public double Priority => 0;

	/// <summary>
	/// Reads the segment offset before Replace, then sets the caret relative to it. For "GET_VALUE
	/// (|)", _text is "GET_VALUE ()" and _marke is 11, which puts the caret between the
	/// parentheses.
	/// </summary>
	public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
	{
		var anfang = completionSegment.Offset;
		textArea.Document.Replace(completionSegment, _text);
		textArea.Caret.Offset = anfang + (_marke >= 0 ? _marke : _text.Length);
	}
}
