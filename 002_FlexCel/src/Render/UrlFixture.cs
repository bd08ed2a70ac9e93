/*
 * Draws a shape's stored text scaled to fill the shape's area. The text comes from the shape
 * options, with the Unicode entry preferred over the RTF one, and the font comes from the size,
 * face and style options. AddTool splits the text into lines and measures them through Threads. It
 * then works out separate horizontal and vertical zoom factors so the block fits Slice, and draws
 * each line centered. All measuring and drawing sits between a SwitchMode6 call and a
 * GetForeground call.
 */
using System;
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class UrlFixture: OrMatcher
    {
        public UrlFixture(ScaleFactor scale, ExcelFile workbook, TShapeProperties shapeProps, DbUtil util, TUIRectangle coords, double zoom, TClippingStyle clipping)
            : base(scale, workbook, shapeProps, util, coords, zoom, clipping)
        {
        }

        /// <summary>
        /// Returns the Unicode text option if present, otherwise the RTF text option, otherwise an
        /// empty string; a shape without options also yields an empty string, so callers never get
        /// null.
        /// </summary>
        internal static string NoContinuation(TShapeProperties shapeProps)
        {
            if (shapeProps.ShapeOptions == null) return string.Empty;
            string ret = shapeProps.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (ret != null) return ret;
            ret = shapeProps.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (ret != null) return ret;
            return string.Empty;
        }

        /// <summary>
        /// Without options the font falls back to Arial 10 with no decoration; with options the
        /// size defaults to 36 and the face to Arial. The same style option is read with selectors
        /// 5, 4, 3 and 0 to decide bold, italic, single underline and single strikeout.
        /// </summary>
        internal static TUIFont OnCopy(TShapeProperties shapeProps, out TUITextDecoration decoration)
        {
            if (shapeProps.ShapeOptions == null)
            {
                decoration = new TUITextDecoration();
                return TUIFont.Create("Arial", 10);
            }

            double size = shapeProps.ShapeOptions.As1616(TShapeOption.gtextSize, 36.0);
            string font = shapeProps.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

            TUIFontStyle style = TUIFontStyle.Regular;
            if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5))
                style |= TUIFontStyle.Bold;
            if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4))
                style |= TUIFontStyle.Italic;

            TUIUnderline underline = TUIUnderline.None;
            if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) underline = TUIUnderline.Single;

            TUIStrikeout strikeout = TUIStrikeout.None;
            if (shapeProps.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) strikeout = TUIStrikeout.Single;

            decoration = new TUITextDecoration(underline, strikeout);
            return ExcelFont.CreateFont(font, size, style);
        }

        internal void AddTool()
        {
            string text = NoContinuation(GenDelimeters);
            if (text == null) return;
            // Line feeds are dropped, so a carriage return alone separates lines, and CR LF and a
            // lone CR both break a line. Empty text splits into one empty token, which the length
            // check below turns into an early return.
            text = text.Replace("\n", string.Empty);

            string[] tokens = text.Split('\r');
            if (tokens == null || tokens.Length == 0) return;

            // A trailing carriage return leaves an empty last token that is not drawn; for
            // example, A CR B CR gives three tokens but len 2.
            int len = tokens[tokens.Length - 1].Length == 0 ? tokens.Length - 1 : tokens.Length;
            if (len <= 0) return;

            TUITextDecoration d;
            using (TUIFont font = OnCopy(GenDelimeters, out d))
            using (TUIPen pen = IsCompatible())
            {
                Threads.SwitchMode6();
                try
                {
                    double lineSpacing = Threads.FindHandle(font);

                    TUISize[] sizes = new TUISize[len];
                    for (int i = 0; i < len; i++)
                    {
                        sizes[i] = Threads.RotateImageCCW(new TRichTextMetricsFlags(tokens[i], TFlxReadingOrder.Context), font, null);
                        // Only the first line loses one line spacing from its height. The drawing
                        // loop starts cy at lineSpacing, so the first line still gets its full
                        // measured height.
                        if (i == 0)
                            sizes[0].Height -= lineSpacing;
                    }
                    TUISize tsize = sizes[0];

                    // The block is as wide as its widest line and as tall as the adjusted heights
                    // added up; two lines of height 20 with spacing 4 make it 36 high.
                    for (int i = 1; i < len; i++)
                    {
                        if (sizes[i].Width > tsize.Width) tsize.Width = sizes[i].Width;
                        tsize.Height += sizes[i].Height;
                    }

                    // A zero or negative size on either side would give a zero or infinite zoom,
                    // so nothing is drawn.
                    if (tsize.Width <= 0 || tsize.Height <= 0 || Slice.Width <= 0 || Slice.Height <= 0) return;
                    // X and Y are scaled independently, so the text stretches to fill Slice
                    // instead of keeping its proportions; a 100-wide block in a 200-wide slice
                    // gets zoomX 2.
                    double zoomX = Slice.Width / tsize.Width;
                    double zoomY = Slice.Height / tsize.Height;

                    Threads.ParseDateTime(zoomX, zoomY);

                    // The slice origin is divided by the zoom factors, so the brush rectangle and
                    // the line positions are in the block's own unzoomed units.
                    using (TUIBrush brush = GoToFile1(Threads, PutRequest, new TUIRectangle(Slice.Left / zoomX, Slice.Top / zoomY, tsize.Width, tsize.Height), GenDelimeters, MaxResults, ShardRouter, false, WhenFooFilter.ConstantPtr))
                    {
                        // cy adds each line's height before that line is drawn; with heights 20
                        // and 20 and spacing 4 the lines sit at 20 and 40 below the top.
                        double cy = lineSpacing;
                        for (int i = 0; i < len; i++)
                        {
                            cy += sizes[i].Height;
                            // Each line is centered within the block, so widths 100 and 60 give
                            // the second line an offset of 20.
                            double cx = (tsize.Width - sizes[i].Width) / 2;
                            double x = Slice.Left / zoomX + cx;
                            Threads.OperatorNN(new TRichTextMetricsFlags(tokens[i], TFlxReadingOrder.Context), font, d, pen, brush, ref x, Slice.Top / zoomY + cy, false, sizes[i].Width, null);
                        }
                        return;
                    }
                }
                finally
                {
                    // This runs on every exit, including the early return for empty sizes, so each
                    // SwitchMode6 call is matched.
                    Threads.GetForeground();
                }
            }
        }

    }

}
