/*
 * Draws a shape's text-effect text as lines stretched to fill the shape's rectangle. EndingDailyAt
 * reads the text, preferring the Unicode option over the RTF one. SetUri builds the font and the
 * underline and strikeout decoration from the same options. LoadDialogRoot splits and measures the
 * lines, scales the drawing so the block matches StandAlone, and draws each line centered.
 * ReadComment sits in a finally block, so it runs after InitCollection even if measuring or
 * drawing throws.
 */
using System;
using System.IO;
using FlexCel.Core;


namespace FlexCel.Render
{
    internal class CallbackPair : Histogram
    {
		public CallbackPair(EmittedLinkTo AcceptLanguage, ExcelFile FormattingType, TShapeProperties LastFinished, FileTarget IsString, TUIRectangle Protected, double IsPassive, TClippingStyle ModulePath) : base(AcceptLanguage, FormattingType, LastFinished, IsString, Protected, IsPassive, ModulePath)
        {
		}

        /// <summary>
        /// Returns an empty string, not null, when the shape has no options or neither text option
        /// is set.
        /// </summary>
        internal static string EndingDailyAt(TShapeProperties GitRepoRoot)
        {
            if (GitRepoRoot.ShapeOptions == null) return string.Empty;

            string Txt = GitRepoRoot.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null); 
            if (Txt != null) return Txt;

            Txt = GitRepoRoot.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (Txt != null) return Txt;

            return string.Empty;
        }

        /// <summary>
        /// With no options it returns Arial at size 10 and no decoration; otherwise the size
        /// defaults to 36 and the font name to Arial.
        /// </summary>
        internal static TUIFont SetUri(TShapeProperties ApprovedScope, out TUITextDecoration LastExtent)
        {
            if (ApprovedScope.ShapeOptions == null)
            {
                LastExtent = new TUITextDecoration();
                return TUIFont.Create("Arial", 10);
            }

            double TextSz = ApprovedScope.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string FontName = ApprovedScope.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
            TUIFontStyle FontStyle = TUIFontStyle.Regular;
            // A single flags option holds all four styles as separate bits: bit 5 bold, bit 4
            // italic, bit 3 underline and bit 0 strikeout.
            if (ApprovedScope.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) FontStyle |= TUIFontStyle.Bold;
            if (ApprovedScope.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) FontStyle |= TUIFontStyle.Italic;

            TUIUnderline Underline = TUIUnderline.None;
            if (ApprovedScope.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) Underline = TUIUnderline.Single;
            TUIStrikeout Strikeout = TUIStrikeout.None;
            if (ApprovedScope.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) Strikeout = TUIStrikeout.Single;
            LastExtent = new TUITextDecoration(Underline, Strikeout);

            return ExcelFont.CreateFont(FontName, TextSz, FontStyle);
        }

        internal void LoadDialogRoot()
        {
            string txt = EndingDailyAt(TestModelXml);

            if (txt == null)
            {
                return;
            }

            // Only \r splits lines: "AB\r\nC\r\n" becomes "AB\rC\r", which splits into "AB", "C"
            // and a trailing empty entry, giving LineCount 2.
            txt = txt.Replace("\n", string.Empty);

            string[] lines = txt.Split(new[] { '\r' });

            if (lines == null || lines.Length == 0)
            {
                return;
            }

            int LineCount = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length; //Removing last line since it is a terminator or an empty string.
            if (LineCount <= 0)
            {
                return;
            }


            TUITextDecoration Decoration;
            using (TUIFont F = SetUri(TestModelXml, out Decoration))
            using (TUIPen Pen = PauseForEvent())
            {
                FirstPrimitive.InitCollection();
                try
                {
                    double Linespacing = FirstPrimitive.GetLoggerFor(F);

                    TUISize[] sizes = new TUISize[LineCount];
                    sizes[0] = FirstPrimitive.SetArguments(new LocalMinima((TRichString)lines[0], TFlxReadingOrder.Context), F, null);
                    // The first height loses the line spacing here, and y starts at that spacing
                    // below, so the first line still lands at its full measured height while the
                    // block height leaves it out.
                    sizes[0].Height -= Linespacing;
                    TUISize maxSz = sizes[0];

                    for (int i = 1; i < LineCount; i++)
                    {
                        sizes[i] = FirstPrimitive.SetArguments(new LocalMinima((TRichString)lines[i], TFlxReadingOrder.Context), F, null);
                        if (sizes[i].Width > maxSz.Width) maxSz.Width = sizes[i].Width;
                        maxSz.Height += sizes[i].Height;
                    }

                    if (maxSz.Width <= 0 || maxSz.Height <= 0 || StandAlone.Width <= 0 || StandAlone.Height <= 0)
                    {
                        return;
                    }

                    // The x and y factors are separate, so the text fills StandAlone without
                    // keeping its aspect ratio: a 200 by 40 rectangle and a 50 by 20 block give sx
                    // 4 and sy 2.
                    double sx = StandAlone.Width / maxSz.Width;
                    double sy = StandAlone.Height / maxSz.Height;

                    FirstPrimitive.FetchPage(sx, sy);

                    double y = Linespacing;
                    // Coordinates are divided by sx and sy, the factors given to FetchPage, so
                    // layout happens in unscaled measurement units; the brush gets the block's
                    // rectangle in those same units.
                    using (TUIBrush Brush = Histogram.Substitute13(FirstPrimitive, NextSibling, new TUIRectangle(StandAlone.Left / sx, StandAlone.Top / sy, maxSz.Width, maxSz.Height), TestModelXml, PreviousPoint, ExclusiveOr, false, CV_real.CopyIdMismatch))
                    {
                        for (int i = 0; i < LineCount; i++)
                        {
                            y += sizes[i].Height;
                            double x = (maxSz.Width - sizes[i].Width) / 2;
                            double ax = StandAlone.Left / sx + x;
                            FirstPrimitive.EndOfWord6(new LocalMinima((TRichString)lines[i], TFlxReadingOrder.Context), F, Decoration, Pen, Brush, ref ax, StandAlone.Top / sy + y, false, sizes[i].Width, null);
                        }						
                    }
                }
                finally
                {
                    FirstPrimitive.ReadComment();
                }
            }
        }
    }
}
