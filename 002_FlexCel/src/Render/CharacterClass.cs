/*
 * Draws a shape's WordArt-style text so that its lines are stretched to fill the shape's
 * rectangle. The text comes from the gtextUNICODE option or, failing that, gtextRTF. The font and
 * its decorations come from the gtext font, size and style options. AppendLabel measures every
 * line with that font, scales the drawing surface so the measured block matches WebSocketFunc,
 * then draws each line centered, with MockLog's ReplaceMode2 and IsDayExcluded calls bracketing
 * all of that work.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CharacterClass: MemberRefTable
	{
        public CharacterClass(MailTarget MainWindowBusy, ExcelFile MessageCount, TShapeProperties OptionalValue, UntypedExpr DECREASING, TUIRectangle Attendees, TUIRectangle StrokeShape, double Importer, TClippingStyle NonceContext, bool LChevron, bool SecretType) : base(MainWindowBusy, MessageCount, OptionalValue, DECREASING, Attendees, StrokeShape, Importer, NonceContext, LChevron, SecretType)
        {
        }
        
        	
		/// <summary>
		/// Returns the Unicode text option if present, else the RTF one, else an empty string. An
		/// empty string also comes back when the shape has no options at all.
		/// </summary>
		internal static string Cascade(TShapeProperties IsInterface)
		{
            if (IsInterface.ShapeOptions == null) return string.Empty;
            string gtextUNICODE = IsInterface.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);

            if (gtextUNICODE != null) return gtextUNICODE;

            string gtextRTF = IsInterface.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);

            if (gtextRTF != null) return gtextRTF;

            return string.Empty;
		}


        /// <summary>
        /// Without shape options this returns Arial 10 and a default-constructed decoration.
        /// Otherwise the size defaults to 36 and the name to Arial. Separate bits of the single
        /// gtextFStrikethrough option are read: bit 5 sets bold, bit 4 italic, bit 3 single
        /// underline and bit 0 single strikeout.
        /// </summary>
        internal static TUIFont TestSetByName(TShapeProperties AutoScroll, out TUITextDecoration InReceive)
		{
            if (AutoScroll.ShapeOptions == null)
            {
                InReceive = new TUITextDecoration();
                return TUIFont.Create("Arial", 10);
            }

            double size = AutoScroll.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string fontName = AutoScroll.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
			TUIFontStyle fs = TUIFontStyle.Regular;

            if (AutoScroll.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) fs |= TUIFontStyle.Bold;
            if (AutoScroll.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) fs |= TUIFontStyle.Italic;
            TUIUnderline u = TUIUnderline.None;
            if (AutoScroll.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) u = TUIUnderline.Single;
            TUIStrikeout s = TUIStrikeout.None;
            if (AutoScroll.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) s = TUIStrikeout.Single;
            InReceive = new TUITextDecoration(u, s);
            return ExcelFont.CreateFont(fontName, size, fs);
		}

		internal void AppendLabel()
		{
            // Line feeds are dropped and carriage returns split lines, so "AB\r\nC\r\n" becomes
            // "AB\rC\r" and then {"AB", "C", ""}.
            string text = Cascade(MemorySet).Replace("\n", string.Empty);
            string[] lines = text.Split('\r');
            if (lines == null || lines.Length == 0) return;

            // A trailing empty piece left by a final line break is not counted, so the example
            // above draws 2 lines; text of just "\r" gives Len 0 and nothing is drawn.
            int Len = (lines[lines.Length - 1].Length == 0) ? lines.Length - 1 : lines.Length;
            if (Len <= 0) return;

            TUITextDecoration du;
            using (TUIFont df = TestSetByName(MemorySet, out du))
            using (TUIPen linePen = OpenNextPage())
			{
				// Paired with IsDayExcluded in the finally block, so that call also runs on the
				// early return below.
				MockLog.ReplaceMode2();
				try
				{
					double lineSpace = MockLog.AddUsing(df);

                    TUISize[] sizes = new TUISize[Len];
                    sizes[0] = (MockLog.ResolveBase(new HomeView((TRichString)lines[0], TFlxReadingOrder.Context),df, null));
                	// Only the first line loses lineSpace. Drawing starts posy at lineSpace, so
                	// the first line's vertical offset comes out as lineSpace + (height -
                	// lineSpace), which is its full measured height.
                	sizes[0].Height -= lineSpace;

                    TUISize all = sizes[0];
					for (int i = 1; i < Len; i++)
                    {
                        sizes[i] = (MockLog.ResolveBase(new HomeView((TRichString)lines[i], TFlxReadingOrder.Context), df, null));
						if (sizes[i].Width > all.Width) all.Width = sizes[i].Width;
                        all.Height += sizes[i].Height;
					}

                    // A zero or negative size would make the scale factors below infinite, zero or
                    // negative, so nothing is drawn in that case.
                    if (all.Width <= 0 || all.Height <= 0 || WebSocketFunc.Width <= 0 || WebSocketFunc.Height <= 0) return;

                    // The x and y scales are independent, so the text is stretched rather than
                    // kept at its aspect ratio: a 100x50 block in a 200x150 rectangle gives sx 2
                    // and sy 3.
                    double sx = WebSocketFunc.Width / all.Width;
                    double sy = WebSocketFunc.Height / all.Height;
					MockLog.GetHandler(sx, sy);

                    // Coordinates are divided by the scale because they apply after GetHandler has
                    // scaled the surface; with Left 20 and sx 2 the block starts at 10.
                    using (TUIBrush textBrush = ReadBinary(MockLog, Conflict, new TUIRectangle(WebSocketFunc.Left / sx, WebSocketFunc.Top / sy, all.Width, all.Height), MemorySet, CraPortTextBox, EscapeChar, false, FubuMode.Attachment))
					{
						double posy = lineSpace;
                        for (int i = 0; i < Len; i++)
						{
                            posy += sizes[i].Height;
                            // Centers each line within the widest one: a 60-wide line in a
                            // 100-wide block starts 20 in.
                            double px = (all.Width - sizes[i].Width) / 2;
							
							double actualX = WebSocketFunc.Left / sx + px;
							
                            MockLog.FindType(new HomeView((TRichString)lines[i], TFlxReadingOrder.Context), df, du, linePen, textBrush, ref actualX, WebSocketFunc.Top / sy + posy, false, sizes[i].Width, null);
						}
					}
				} 
				finally
				{
					MockLog.IsDayExcluded();
				}
			}
		}
	}
}
