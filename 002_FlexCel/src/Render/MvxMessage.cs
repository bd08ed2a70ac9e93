/*
 * Writes text runs as "tspan" elements. Each CreateListener call opens the element, passes the run
 * to the draw callback with a style and a vertical position, then closes it, so anything the
 * callback writes to the same writer ends up inside. The constructor fixes a default style, a
 * default height and a starting position. CONCAT is the only state that changes: each call hands
 * the callback the new position and the previous one, then keeps the new one, so calls must come
 * in drawing order.
 */
using System;
using System.Collections.Concurrent;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{	
	internal class MvxMessage: DatabaseInfo
	{
		private readonly XmlWriter ResolvedEvents;

		private readonly TUIInfo OriginalValue;
		private readonly TUIFont SplitSeparator;
		private readonly TUITextDecoration LabelPoint;
		private readonly TUIPen TransactionEnd;
		private readonly TUIBrush StepSize;
		private readonly TFlxReadingOrder HeightSpinner;
		private double CONCAT;
		private readonly double STRINGTABLE;
		/// <summary>
		/// Draw callback; its two doubles are the run's new position followed by the previous one.
		/// </summary>
		private readonly Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> CommaArray;
		private readonly Func<TUIFont, double> GitExeName;

		public MvxMessage(XmlWriter resolvedEvents, TUIInfo originalValue, double previousValue, TUIFont lastSelectedFont, TUITextDecoration lastDecoration, TUIPen foregroundPen, TUIBrush backgroundBrush, TFlxReadingOrder readingOrder, double height, Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> draw, Func<TUIFont, double> getFontAscent)
		{
			ResolvedEvents = resolvedEvents;
			OriginalValue = originalValue;
			// Baseline of the previous run, so the next run is placed relative to the last one
			// drawn.
			CONCAT = previousValue;
			SplitSeparator = lastSelectedFont;
			LabelPoint = lastDecoration;
			TransactionEnd = foregroundPen;
			StepSize = backgroundBrush;
			HeightSpinner = readingOrder;
			STRINGTABLE = height;
			CommaArray = draw;
			GitExeName = getFontAscent;
		}
		
		
		public void CreateListener(string text, TFlxFont font)
		{
			ResolvedEvents.WriteStartElement("tspan");

			// A run with no font reuses the stored style and goes back to the stored height from
			// the baseline where the previous run ended.
			if (font == null)
			{
				CommaArray(text, SplitSeparator, LabelPoint, TransactionEnd, StepSize, HeightSpinner, STRINGTABLE, CONCAT);
				CONCAT = STRINGTABLE;
			}
			else
			{
				TUIFont uiFont = OriginalValue.GetUIFont(font);
				TUITextDecoration uiDecoration = OriginalValue.GetUITextDecoration(font);
				// The brush is built from the run's own font color and is disposed as soon as the
				// callback returns.
				using (TUIBrush foreBrush = TUISolidBrush.Create(this.OriginalValue.GetUIColor(font.Color)))
				{
					// For example, GetY 12 with a font ascent of 9 gives 3.
					double newy = OriginalValue.GetY(uiFont, font.Style) - GitExeName(uiFont);

					CommaArray(text, uiFont, uiDecoration, TransactionEnd, foreBrush, HeightSpinner, newy, CONCAT);
					CONCAT = newy;
				}
			}

			ResolvedEvents.WriteEndElement();
		}
	}
}
