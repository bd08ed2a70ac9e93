/*
 * Draws a shape's text art by stretching its text to fill the shape rectangle. OpenAsync picks the
 * text, preferring the Unicode option over the RTF one. ReplaceTrigger builds the font and
 * decoration from the shape options. DeleteIndex measures every line, scales the canvas so the
 * whole text block matches the rectangle, and draws each line centred.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class MethodEntry : BytesFormatter
	{
		public MethodEntry(CommentBug canvas, ExcelFile xls, TShapeProperties shape, RouteBuilder routeBuilder, TUIRectangle shapeRect, double scale, TClippingStyle clippingStyle) :
			base(canvas, xls, shape, routeBuilder, shapeRect, scale, clippingStyle)
		{
		}

		internal static string OpenAsync(TShapeProperties shp)
		{
			// Returns an empty string, never null, when there is no option set or neither text
			// option is present.
			if (shp.ShapeOptions == null) return string.Empty;

			string unicodeText = shp.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
			if (unicodeText != null) return unicodeText;

			string rtfText = shp.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
			if (rtfText != null) return rtfText;
			
			return string.Empty;
		}

        internal static TUIFont ReplaceTrigger(TShapeProperties shp, out TUITextDecoration decoration)
        {
            if (shp.ShapeOptions == null)
            {
                decoration = new TUITextDecoration();
                return TUIFont.Create("Arial", 10);
            }

            double fontSize = shp.ShapeOptions.As1616(TShapeOption.gtextSize, 36d);
            string fontName = shp.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

            TUIFontStyle style = TUIFontStyle.Regular;            
            // Style flags are single bits of one option: bit 5 sets bold, bit 4 italic, bit 3
            // underline and bit 0 strikeout.
            if (shp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
            if (shp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;

            TUIUnderline underline = TUIUnderline.None;
            if (shp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) underline = TUIUnderline.Single;

            TUIStrikeout strikeout =  TUIStrikeout.None;
            if (shp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) strikeout = TUIStrikeout.Single;

            decoration = new TUITextDecoration(underline, strikeout);

            return ExcelFont.CreateFont(fontName, fontSize, style);            
        }
		
        internal void DeleteIndex()
		{
			string richText = OpenAsync(this.CodeWScopeCode);
			if (richText == null) return;
			// Line feeds are removed and the text is split on carriage returns. "A\r\nB\r\n"
			// becomes ["A","B",""], and the trailing empty entry is not counted, giving 2 lines.
			richText = richText.Replace("\n",string.Empty);
			string[] lines = richText.Split('\r'); //we do not want the \n now.

			if (lines == null || lines.Length == 0) return; //this cannot happen.
			int realLines = lines[lines.Length - 1].Length == 0 ? lines.Length - 1: lines.Length;

			if (realLines <= 0) return;


			TUITextDecoration fd;
			using (TUIFont f = ReplaceTrigger(this.CodeWScopeCode, out fd))
			using (TUIPen pen = ScriptExecutor())
			{
				// Paired with BeforeSelf in the finally block, so that call still runs when
				// measuring or drawing throws or returns early.
				Sharded.AssertValid();
				try
				{
					double offset = this.Sharded.EndOfWord7(f);

					TUISize[] sizes = new TUISize[realLines];
					sizes[0] = this.Sharded.StartWebHost(new ProfilingLevel(lines[0], TFlxReadingOrder.Context), f, null);
					// The offset is taken off only the first line's height, and added back as the
					// starting y below.
					sizes[0].Height -= offset;
					TUISize size = sizes[0];
					for (int i = 1; i < realLines; i++)
					{
						sizes[i] = this.Sharded.StartWebHost(new ProfilingLevel(lines[i], TFlxReadingOrder.Context), f, null);
						if (sizes[i].Width > size.Width) size.Width = sizes[i].Width;
						size.Height += sizes[i].Height;
					}
					if (size.Width <= 0 || size.Height <= 0 || this.RecordsCount.Width <= 0 || this.RecordsCount.Height <= 0) return;

					// The scale factors map the text block onto the rectangle. A 200-wide
					// rectangle and 50-wide text give scaleX 4, so positions are divided by the
					// scale to stay in place once the canvas is scaled.
					double scaleX = this.RecordsCount.Width / size.Width;
					double scaleY = this.RecordsCount.Height / size.Height;

                    this.Sharded.EndOfWord5(scaleX, scaleY);

					using (TUIBrush br = NotTest(this.Sharded, this.NotHandled, new TUIRectangle(this.RecordsCount.Left/scaleX, this.RecordsCount.Top/scaleY, size.Width, size.Height), this.CodeWScopeCode, Macros, GenerationId, false, NestedSource.NewParameter))
					{
						double y = offset;
						for (int i = 0; i < realLines; i++)
						{
							y += sizes[i].Height;
							// Each line is centred within the widest line's width.
							double x = (size.Width - sizes[i].Width) / 2;
							double dx = this.RecordsCount.Left / scaleX + x;
							this.Sharded.RunAll(new ProfilingLevel(lines[i], TFlxReadingOrder.Context), f, fd, pen, br, ref dx, this.RecordsCount.Top / scaleY + y, false, sizes[i].Width, null);
						}
					}
				}
				finally
				{
					this.Sharded.BeforeSelf();
				}
			}
		}
	}
}
