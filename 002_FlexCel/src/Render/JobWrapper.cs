using System;
using System.Xml;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 618

namespace FlexCel.Render
{
	///<summary>
	///Writes runs of text as tspan elements, each one with its own font.
	///</summary>
	internal class JobWrapper: XshdElement 
	{
		private readonly XmlWriter Writer;
		private readonly TUIInfo Metrics;
		double LastY;
		readonly TUIFont DefaultFont;
		readonly TUITextDecoration DefaultDecoration;
		readonly TUIPen DefaultPen;
		readonly TUIBrush DefaultBrush;
		readonly TFlxReadingOrder ReadingOrder;
		readonly double DefaultDescent;
		readonly Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> DrawStringAction;
		readonly Func<TUIFont, double> OffsetAdjustment;
		///<summary>
		///Creates a new instance.
		///</summary>
		///<param name="oXmlWriter">XmlWriter where the text will be written.</param>
		///<param name="oUIMetrics">UIMetrics interface used when calculating sizes and positions.</param>
		///<param name="fUIFontHeight">Initial vertical position passed to the drawing function.</param>
		///<param name="oUIFont">Font used when no other font is given.</param>
		///<param name="oUITextDecoration">Text decoration used when no other font is given.</param>
		///<param name="oUIPen">Pen used to draw the text.</param>
		///<param name="oUIBrush">Brush used when no other font is given.</param>
		///<param name="eReadingOrder">Reading order of the text.</param>
		///<param name="fldDefaultDescent">Vertical position used when no other font is given.</param>
		///<param name="fldrawString">LowLevel drawing function used to draw the string.</param>
		///<param name="fOffsetAdjustment">Calculates the vertical adjustment needed for the baseline.</param>
		public JobWrapper(XmlWriter oXmlWriter, TUIInfo oUIMetrics, double fUIFontHeight, TUIFont oUIFont, TUITextDecoration oUITextDecoration, TUIPen oUIPen, TUIBrush oUIBrush, TFlxReadingOrder eReadingOrder,  double fldDefaultDescent,
			Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush , TFlxReadingOrder, double, double>fldrawString, Func<TUIFont, double> fOffsetAdjustment)
		{
			Writer = oXmlWriter;
			Metrics = oUIMetrics;
			LastY = fUIFontHeight;
			DefaultFont = oUIFont;
			DefaultDecoration = oUITextDecoration;
			DefaultPen = oUIPen;
			DefaultBrush = oUIBrush;
			ReadingOrder = eReadingOrder;
			DefaultDescent = fldDefaultDescent;
			DrawStringAction = fldrawString;
			OffsetAdjustment = fOffsetAdjustment;
		}
	
		///<summary>
		///Writes a string inside a tspan element, using the given font.
		///</summary>
		///<param name="s">String to draw.</param>
		///<param name="font">Font to use when writting the text. If this is null, the default font is used.</param>
		public void SetShouldRaise(string s, TFlxFont font)
		{
			// The tspan is opened before drawing and closed after it, so whatever the drawing
			// function writes ends up inside this run's element.
			Writer.WriteStartElement("tspan");

			// A null font means the run uses every default, and goes back to the default descent
			// from the previous run's baseline.
			if (font == null)
			{
				DrawStringAction(s, DefaultFont, DefaultDecoration, DefaultPen, DefaultBrush, ReadingOrder, DefaultDescent, LastY);
				LastY = DefaultDescent;
			}
			else
			{
				TUIFont oUIFont = Metrics.GetUIFont(font);
				TUITextDecoration oUITextDecoration = Metrics.GetUITextDecoration(font);
				// The brush is created per run from the font colour and disposed once the run is
				// drawn, so the drawing function must not keep it.
				using (var oUIBrush = TUISolidBrush.Create(Metrics.GetUIColor(font.Color)))
				{
					double oldHeight = Metrics.GetY(oUIFont, font.Style);

					// The baseline is the font's Y position less the per-font adjustment; for
					// example, a GetY of 10 and an adjustment of 2 draw at 8.
					double fldrawY = oldHeight - OffsetAdjustment(oUIFont);

					// The previous run's baseline is passed alongside the new one so the drawing
					// function can work out the shift between consecutive runs.
					DrawStringAction(s, oUIFont, oUITextDecoration, DefaultPen, oUIBrush, ReadingOrder, fldrawY, LastY);

					LastY = fldrawY;
				}
			}
			Writer.WriteEndElement();
		}
	}
}
