/*
 * Draws breakpoint markers in an editor margin and ties each one to a document line through a text
 * anchor, so inserts move points and deletions drop them. Left clicks toggle a point through
 * Umschalten. Right clicks open a popup where a condition is typed, parsed by Haltebedingung.Lies
 * and stored through SetzeBedingung. Each change ends in InvalidateVisual; the reporting variants
 * also raise Geaendert, while the quiet ones let a caller sync points without a change notice.
 * Punkte is the single read path, used by rendering, the tooltip and the popup, and it prunes
 * deleted anchors and collapses duplicates per line.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

using IxraRix.EdiKonverter.Runtime;

using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;

namespace IxraRix.EdiKonverter.Editor.Seiten;

/// <summary>Rand des Skripteditors, der Haltepunkte – optional mit Bedingung – anzeigt und
/// per Klick setzt oder entfernt.</summary>
internal sealed class Haltepunktrand : AbstractMargin
{
	/// <summary>
	/// The margin asks for this width in MeasureOverride, and markers are centred at x = 8, half of
	/// it.
	/// </summary>
	private const double Breite = 16d;

	/// <summary>
	/// Freezing makes the brush or pen read-only, so the static instances can be shared by every
	/// margin without being changed.
	/// </summary>
	private static T Eingefroren<T>(T objekt) where T : Freezable
	{
		objekt.Freeze();
		return objekt;
	}

	private static string Erklaerung => Texte.HP_Erklaerung;
	private static readonly Brush Punkt = Eingefroren(
		new SolidColorBrush(Color.FromRgb(0xD1, 0x34, 0x38)));
	private static readonly Pen Rand = Eingefroren(
		new Pen(new SolidColorBrush(Color.FromRgb(0xA4, 0x26, 0x2C)), 1));
	/// <summary>
	/// This is the white stroke for the plus sign drawn inside a conditional marker.
	/// </summary>
	private static readonly Pen Kreuz = Eingefroren(new Pen(Brushes.White, 1.6));

	/// <summary>Ruft der Rand auf, wenn sich die Haltepunkte geändert haben – <b>nicht</b>, wenn
	/// auf Veranlassung des Editors still abgeglichen wird.</summary>
	public event Action? Geaendert;

	/// <summary>Ein Haltepunkt. Der Anker verfolgt die Zeile über Einfügungen und Löschungen
	/// hinweg.</summary>
	private sealed class Haltepunkt(TextAnchor anker)
	{
		public TextAnchor Anker { get; } = anker;

		public Haltebedingung? Bedingung { get; set; }
	}

	/// <summary>
	/// Entries whose anchor was deleted stay here until Punkte prunes them, and several entries on
	/// one line are tolerated and collapsed there.
	/// </summary>
	private readonly List<Haltepunkt> _punkte = [];
	/// <summary>
	/// This holds the condition popup that is currently open, if any; its Closed handler clears it
	/// only while it still refers to that popup.
	/// </summary>
	private Popup? _eingabe;

	public Haltepunktrand()
	{
		Cursor = Cursors.Hand;
		ToolTip = Erklaerung;
		// The text is recomputed each time the tooltip opens, so it describes the point under the
		// mouse at that moment.
		ToolTipOpening += (_, _) => ToolTip = Tipp();
	}

	/// <summary>
	/// A fresh set is built from a new Punkte snapshot on each call.
	/// </summary>
	public IReadOnlySet<int> Zeilen => Punkte.Keys.ToHashSet();

	public IReadOnlyDictionary<int, Haltebedingung?> Punkte
	{
		get
		{
			// Reading prunes the list, so points whose text was deleted disappear here for good.
			_punkte.RemoveAll(p => p.Anker.IsDeleted);
			var punkte = new Dictionary<int, Haltebedingung?>();
			foreach (var p in _punkte)
				// Doppelte Einträge auf einer Zeile zählen nur einmal.
				punkte.TryAdd(p.Anker.Line, p.Bedingung);
			return punkte;
		}
	}

	/// <summary>Setzt an <paramref name="zeile"/> einen Haltepunkt oder entfernt ihn – der zweite
	/// Klick auf denselben Punkt hebt das Setzen auf.</summary>
	public void Umschalten(int zeile)
	{
		// A missing document or an out-of-range line, such as 0 or LineCount + 1, does nothing and
		// raises no event.
		if (Document is null || zeile < 1 || zeile > Document.LineCount)
			return;

		// Removing the live entries on the line is the "off" case, which drops any condition too;
		// only when nothing was removed is a new unconditional point added.
		if (_punkte.RemoveAll(p => !p.Anker.IsDeleted && p.Anker.Line == zeile) == 0)
			_punkte.Add(new Haltepunkt(NeuerAnker(zeile)));

		NeuZeichnenUndMelden();
	}

	/// <summary>Setzt die Haltebedingung der Zeile – <c>null</c> setzt einen unbedingten
	/// Haltepunkt –, und legt ihn an, wenn er noch fehlt.</summary>
	public void SetzeBedingung(int zeile, Haltebedingung? bedingung, bool melden = true)
	{
		if (Document is null || zeile < 1 || zeile > Document.LineCount)
			return;

		// This reuses the first live entry on the line, the same one Punkte reports for it.
		var punkt = _punkte.FirstOrDefault(p => !p.Anker.IsDeleted && p.Anker.Line == zeile);
		if (punkt is null)
		{
			punkt = new Haltepunkt(NeuerAnker(zeile));
			_punkte.Add(punkt);
		}
		punkt.Bedingung = bedingung;

		// With melden false the change is only redrawn and Geaendert is not raised.
		if (melden)
			NeuZeichnenUndMelden();
		else
			InvalidateVisual();
	}

	/// <summary>Entfernt alle Haltepunkte.</summary>
	public void Leeren(bool melden = true)
	{
		_punkte.Clear();
		if (melden)
			NeuZeichnenUndMelden();
		else
			InvalidateVisual();
	}

	/// <summary>
	/// Only the fixed width is requested; a height of 0 leaves the height to the arranging
	/// container.
	/// </summary>
	protected override Size MeasureOverride(Size availableSize) => new(Breite, 0);

	protected override void OnRender(DrawingContext drawingContext)
	{
		var flaeche = new Rect(RenderSize);
		// The transparent fill makes the whole margin hit-testable, so clicks between markers
		// still reach the mouse handlers.
		drawingContext.DrawRectangle(Brushes.Transparent, null, flaeche);

		// Visual lines are read only while valid; a later VisualLinesChanged triggers NeuZeichnen
		// and another pass.
		if (TextView is not { VisualLinesValid: true } ansicht)
			return;

		var punkte = Punkte;
		if (punkte.Count == 0)
			return;

		foreach (VisualLine zeile in ansicht.VisualLines)
			if (punkte.TryGetValue(zeile.FirstDocumentLine.LineNumber, out var bedingung))
			{
				// VisualTop is in document coordinates, so the scroll offset is subtracted; for
				// example, VisualTop 300, height 20 and scroll 250 give y = 60.
				var mitte = new Point(8,
					zeile.VisualTop - ansicht.ScrollOffset.Y + zeile.Height / 2);
				drawingContext.DrawEllipse(Punkt, Rand, mitte, 5.5, 5.5);
				if (bedingung is not null) // die Bedingung kennzeichnet ein Kreuz im Punkt
				{
					drawingContext.DrawLine(Kreuz,
						new Point(mitte.X - 3, mitte.Y), new Point(mitte.X + 3, mitte.Y));
					drawingContext.DrawLine(Kreuz,
						new Point(mitte.X, mitte.Y - 3), new Point(mitte.X, mitte.Y + 3));
				}
			}
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		// A click below the last visual line yields null and toggles nothing, but the event is
		// still marked handled.
		if (ZeileUnter(e) is { } zeile)
			Umschalten(zeile);
		e.Handled = true;
	}

	/// <summary>Der Rechtsklick fragt nach der Bedingung des Punkts – auch, wenn noch gar keiner
	/// liegt.</summary>
	protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
	{
		base.OnMouseRightButtonUp(e);
		if (ZeileUnter(e) is { } zeile)
			FrageBedingung(zeile);
		e.Handled = true;
	}

	/// <summary>Öffnet an der Zeile ein Eingabefeld für die Bedingung des Punkts; eine schon
	/// offene Eingabe schließt sich dabei. Enter übernimmt die Bedingung, Escape bricht ab.</summary>
	public void FrageBedingung(int zeile)
	{
		if (Document is null || zeile < 1 || zeile > Document.LineCount || TextView is not { } ansicht)
			return;

		// Only one condition popup is shown at a time, so an earlier one is closed before the new
		// one is built.
		_eingabe?.SetCurrentValue(Popup.IsOpenProperty, false);

		// The field is prefilled with the existing condition, or left empty when there is no point
		// or only an unconditional one.
		var aktuell = Punkte.TryGetValue(zeile, out var b) ? b?.Text ?? "" : "";

		var feld = new TextBox
		{
			Text = aktuell,
			MinWidth = 420,
			FontFamily = new FontFamily("Cascadia Mono, Consolas"),
		};
		var fehler = new TextBlock
		{
			TextWrapping = TextWrapping.Wrap,
			MaxWidth = 420,
			Visibility = Visibility.Collapsed,
		};
		// Resource references follow the current theme's brushes instead of fixed colours.
		fehler.SetResourceReference(TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
		var hilfe = new TextBlock
		{
			Text = Texte.HP_BedingungHilfe,
			TextWrapping = TextWrapping.Wrap,
			MaxWidth = 420,
			Margin = new Thickness(0, 6, 0, 0),
			Opacity = 0.75,
		};

		const double polsterung = 12;
		var kopf = new TextBlock
		{
			Text = string.Format(Texte.HP_BedingungTitel, zeile),
			FontWeight = FontWeights.SemiBold,
			Margin = new Thickness(0, 0, 0, 6),
		};
		var inhalt = new StackPanel { Children = { kopf, feld, fehler, hilfe } };
		var karte = new Border
		{
			BorderThickness = new Thickness(1),
			CornerRadius = new CornerRadius(6),
			Padding = new Thickness(polsterung),
			Child = inhalt,
		};
		karte.SetResourceReference(Border.BackgroundProperty, "ApplicationBackgroundBrush");
		karte.SetResourceReference(Border.BorderBrushProperty, "ControlStrokeColorDefaultBrush");
		karte.SetResourceReference(TextElement.ForegroundProperty, "TextFillColorPrimaryBrush");

		// The same scroll correction as in OnRender is applied, then one line height plus 2 is
		// added so the popup sits just below the line.
		var y = ansicht.GetVisualTopByDocumentLine(zeile) - ansicht.ScrollOffset.Y;
		var eingabe = new Popup
		{
			Child = karte,
			// Die Eingabe erscheint rechts neben diesem Rand, unter der Zeile.
			PlacementTarget = this,
			Placement = PlacementMode.Right,
			HorizontalOffset = 20,
			VerticalOffset = y + ansicht.DefaultLineHeight + 2,
			StaysOpen = false,
			AllowsTransparency = true,
		};

		feld.KeyDown += (_, e) =>
		{
			switch (e.Key)
			{
				case Key.Escape:
					eingabe.IsOpen = false;
					e.Handled = true;
					break;

				case Key.Enter:
					e.Handled = true;
					// Blank input stores an unconditional point, creating one if none existed.
					if (feld.Text.Trim().Length == 0)
					{
						SetzeBedingung(zeile, null);
						eingabe.IsOpen = false;
						break;
					}

					// When parsing fails, Lies returns null with a message, and the popup stays
					// open showing it so the text can be corrected.
					var bedingung = Haltebedingung.Lies(feld.Text, out var meldung);
					if (bedingung is null)
					{
						fehler.Text = meldung;
						fehler.Visibility = Visibility.Visible;
						break;
					}

					SetzeBedingung(zeile, bedingung);
					eingabe.IsOpen = false;
					break;
			}
		};

		// The guard keeps a replaced popup from clearing the newer reference; focus returns to the
		// editor's text area either way.
		eingabe.Closed += (_, _) =>
		{
			if (ReferenceEquals(_eingabe, eingabe))
				_eingabe = null;
			(TextView?.GetService(typeof(TextArea)) as TextArea)?.Focus();
		};

		// Because StaysOpen is false, a click outside also closes the popup and runs Closed.
		_eingabe = eingabe;
		eingabe.IsOpen = true;
		feld.Focus();
		feld.SelectAll();
	}

	/// <summary>
	/// The redraw handlers move from the old view to the new one, so scrolling and relayout repaint
	/// this margin without keeping the old view subscribed.
	/// </summary>
	protected override void OnTextViewChanged(TextView? oldTextView, TextView? newTextView)
	{
		if (oldTextView is not null)
		{
			oldTextView.VisualLinesChanged -= NeuZeichnen;
			oldTextView.ScrollOffsetChanged -= NeuZeichnen;
		}

		base.OnTextViewChanged(oldTextView, newTextView);

		if (newTextView is not null)
		{
			newTextView.VisualLinesChanged += NeuZeichnen;
			newTextView.ScrollOffsetChanged += NeuZeichnen;
		}

		InvalidateVisual();
	}

	private int? ZeileUnter(MouseEventArgs e)
	{
		if (TextView is not { VisualLinesValid: true } ansicht)
			return null;

		// Adding the scroll offset turns the mouse position into document visual coordinates, the
		// inverse of OnRender's mapping.
		var y = e.GetPosition(ansicht).Y + ansicht.ScrollOffset.Y;
		return ansicht.GetVisualLineFromVisualTop(y)?.FirstDocumentLine.LineNumber;
	}

	private string Tipp()
	{
		if (TextView is not { VisualLinesValid: true } ansicht)
			return Erklaerung;

		var y = Mouse.GetPosition(ansicht).Y + ansicht.ScrollOffset.Y;
		if (ansicht.GetVisualLineFromVisualTop(y)?.FirstDocumentLine.LineNumber is { } zeile
			&& Punkte.TryGetValue(zeile, out var bedingung))
			return bedingung is null
				? string.Format(Texte.HP_Punkt, zeile)
				: string.Format(Texte.HP_PunktWenn, zeile, bedingung.Text);

		return Erklaerung;
	}

	private TextAnchor NeuerAnker(int zeile)
	{
		// The anchor sits at the line's start offset; Document is non-null here because every
		// caller checks it first.
		var anker = Document!.CreateAnchor(Document.GetLineByNumber(zeile).Offset);
		anker.MovementType = AnchorMovementType.AfterInsertion; // die Zeile folgt ihrem Text
		// Deleting the anchored text marks the anchor deleted, and Punkte then drops the point.
		anker.SurviveDeletion = false;
		return anker;
	}

	private void NeuZeichnenUndMelden()
	{
		InvalidateVisual();
		Geaendert?.Invoke();
	}

	private void NeuZeichnen(object? sender, EventArgs e) => InvalidateVisual();
}
