/*
 * Draws WordArt text stretched to fill the shape bounds. WriteConstant and Cancel2 read the text
 * and the font from the shape options. GetFieldSetter splits the text into lines and measures
 * them. It then scales the graphics so the block of lines fills LockErr exactly, and draws each
 * line centered horizontally.
 */
namespace FlexCel.Render
{
	using System.Drawing.Drawing2D;
	using System;
    using FlexCel.Core;

	#region UlongParser
    /// <summary>
	/// The Shape param value refers to the a WordArt shape.
	/// It will draw the text that represents the WordArt, instead of using a simple rectangle to represent its boundaries.
	/// </summary>
    internal class UlongParser : BlackBranch
    {
        #region Constructors
		public UlongParser(IFlxGraphics g,
            ExcelFile workbook, TShapeProperties shape, ToDoLU text, TUIRectangle rect, TUIRectangle clipRect, double zoom, TClippingStyle clipping, bool aliased, bool mustWrite, bool mustFlush):
            base(g, workbook, shape, text, rect, clipRect, zoom, clipping, aliased, mustWrite, mustFlush)
		{
        }
        #endregion

        #region Functions

        /// <summary>
        /// Prefers gtextUNICODE, then gtextRTF. Returns an empty string, never null, when neither
        /// is set or there are no options.
        /// </summary>
        internal static string WriteConstant(TShapeProperties sp)
        {
            if (sp.ShapeOptions == null) return string.Empty;

            string s = sp.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (s != null) return s;

            s = sp.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (s != null) return s;

            return string.Empty;
        }

        /// <summary>
        /// With no options, returns Arial 10 and a default decoration. Otherwise the size defaults
        /// to 36 and the name to Arial.
        /// </summary>
        internal static TUIFont Cancel2(TShapeProperties sp, out TUITextDecoration gtextDecoration)
        {
            if (sp.ShapeOptions == null)
            {
                gtextDecoration = new TUITextDecoration();
                return TUIFont.Create("Arial",10);
            }
            double fontSize = sp.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string fontName = sp.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial"); 

            TUIFontStyle fs = TUIFontStyle.Regular;
            // Bits of the same option set the style: bit 5 is bold, bit 4 italic, bit 3 single
            // underline and bit 0 single strikeout.
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) fs |= TUIFontStyle.Bold;
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) fs |= TUIFontStyle.Italic;

            TUIUnderline unds = TUIUnderline.None;
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) unds = TUIUnderline.Single;

            TUIStrikeout ss = TUIStrikeout.None;
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) ss = TUIStrikeout.Single;

            gtextDecoration = new TUITextDecoration(unds, ss);
            return ExcelFont.CreateFont(fontName, fontSize, fs);
        }

        internal void GetFieldSetter()
        {
            string s = UlongParser.WriteConstant(SizeOf);
            if (s == null) return;
            // Line feeds are removed and lines are split on carriage returns. For example,
            // "A\r\nB\r\n" becomes ["A","B",""].
            s = s.Replace("\n", "");
            string[] lines = s.Split(new char[] {'\r'});
            if (lines == null || lines.Length == 0) return;

            // A trailing empty piece from a final return is not counted, so that example draws 2
            // lines. An empty text gives [""] and l = 0, so nothing is drawn.
            int l = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;

            if (l <= 0) return;

            TUITextDecoration td;
			using (TUIFont f = UlongParser.Cancel2(SizeOf, out td))
			using (TUIPen pen = GetTypedList())
			{
                // The transform is saved before Scale and restored in finally. This holds even on
                // the early return and if drawing throws.
                VoiceName.SaveTransform();
                try
                {
                    double fc  = VoiceName.FontLinespacing(f);
                    TUISize[] lineSizes = new TUISize[l];

                    lineSizes[0] = VoiceName.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(lines[0], TFlxReadingOrder.Context), f,  null);
                    // Only the first line's height loses one line spacing. The drawing loop adds
                    // it back through h's starting value.
                    lineSizes[0].Height -= fc;

                    TUISize ls = lineSizes[0];

                    for (int i = 1; i < l; i++)
                    {
                        lineSizes[i] = VoiceName.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(lines[i], TFlxReadingOrder.Context), f,  null);
                        if (lineSizes[i].Width > ls.Width) ls.Width = lineSizes[i].Width;
                        ls.Height += lineSizes[i].Height;
                    }

                    // Zero sizes would make the scale factors infinite or meaningless, so nothing
                    // is drawn.
                    if (ls.Width <= 0 || ls.Height <= 0 || LockErr.Width <= 0 || LockErr.Height <= 0) return;

                    // Stretches the text to the bounds independently on each axis. For example, a
                    // LockErr width of 200 and a text width of 100 give zx = 2.
                    double zx =  LockErr.Width / ls.Width;
                    double zy =  LockErr.Height / ls.Height;

                    VoiceName.Scale(zx, zy);

                    // The brush rectangle is given in pre-scale units because the scale transform
                    // is already active.
                    using (TUIBrush b = BlackBranch.IsMaxima(VoiceName, TestModel, new TUIRectangle(LockErr.Left / zx, LockErr.Top / zy, ls.Width, ls.Height), SizeOf, NotifyChange, Notebooks, false, EmitContext.EmptyObjects))
                    {
                        // Each line's y is the running height up to that line's bottom. The first
                        // line gets fc + (H0 − fc) = H0.
                        double h = fc;
                        for (int i = 0; i < l; i++)
                        {
                            h += lineSizes[i].Height;
                            // Centers each line in the widest line's width. A 60-wide line in a
                            // 100-wide block is offset by 20.
                            double px = (ls.Width - lineSizes[i].Width) / 2;
                            double x = (LockErr.Left / zx) + px;
                            VoiceName.DrawString(new TTextAndUnicodeInfo(lines[i], TFlxReadingOrder.Context), f, td, pen, b, ref x, (LockErr.Top / zy) + h, 
                                false, lineSizes[i].Width, null);
                        }
                    }
                }
                finally
                {
                    VoiceName.ResetTransform();
                }
			}
        }
        #endregion

    }
	#endregion
}
