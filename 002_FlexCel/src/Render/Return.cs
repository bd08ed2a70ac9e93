using FlexCel.Core;
using System;
using System.IO;
using System.Drawing;
using System.Xml;


namespace FlexCel.Render
{
	/// <summary>
	/// Writes runs of text as SVG tspan elements, using the font, decoration and color of each run.
	/// </summary>
	internal class Return: FakeController
	{
		private readonly XmlWriter writer;
		private readonly TUIInfo uiInfo;
		private readonly TUIFont font;
		private readonly TUITextDecoration decoration;
		private readonly TUIPen pen;
		private readonly TUIBrush brush;
		private readonly TFlxReadingOrder readingOrder;
		private double lastOffset;
		private readonly double baseOffset;
		private readonly Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> writeSpan;
		private readonly Func<TUIFont, double> fontDescent;


		public Return(XmlWriter textElement, TUIInfo info, double xPos, TUIFont uiFont, TUITextDecoration textDecoration, TUIPen uiPen, TUIBrush uiBrush, TFlxReadingOrder order, double yPos, Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> spanWriter, Func<TUIFont, double> descent)
		{
			writer = textElement;
			uiInfo = info;
			lastOffset = xPos;
			font = uiFont;
			decoration = textDecoration;
			pen = uiPen;
			brush = uiBrush;
			readingOrder = order;
			baseOffset = yPos;
			writeSpan = spanWriter;
			fontDescent = descent;
		}


		/// <summary>
		/// Writes a tspan element for a run of text.
		/// </summary>
		/// <param name="text">The text of the run.</param>
		/// <param name="format">Font for this run. Might be null if the text uses the default font.</param>
		public void TryReduce(string text, TFlxFont format)
		{
			// The tspan is opened here and closed after the run is written, so writeSpan only adds
			// attributes and text inside it.
			writer.WriteStartElement("tspan");

			if (format == null) 
			{
				// A run without its own font reuses every setting of the whole text element, and
				// goes back to the base line from where the last run ended.
				writeSpan(text, font, decoration, pen, brush, readingOrder, baseOffset, lastOffset);
				lastOffset = baseOffset;
			}
			else
			{
				var runFont = uiInfo.GetUIFont(format);
				var runDecoration = uiInfo.GetUITextDecoration(format);
				using var runBrush = TUISolidBrush.Create(uiInfo.GetUIColor(format.Color));
				// Vertical offset of this run is its style position minus the descent of its own
				// font, so a larger or superscript run sits apart from the others.
				double offset = uiInfo.GetY(runFont, format.Style) - fontDescent(runFont);
				// The previous run's offset is passed along with the new one, so the span can be
				// written relative to where the last run ended.
				writeSpan(text, runFont, runDecoration, pen, runBrush, readingOrder, offset, lastOffset);
				// A run with its own font moves lastOffset to its offset; a default-font run
				// moves it back to the base line.
				lastOffset = offset;
			}
			writer.WriteEndElement();
		}
	}
}
