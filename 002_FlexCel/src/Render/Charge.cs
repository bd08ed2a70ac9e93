/*
 * Draws a shape's text stretched to fill the shape's rectangle. NotEncoded reads the string from
 * the shape options, and GetChunkFor builds the font and decoration from those same options.
 * ParseType then splits the text into lines and measures them. It scales the canvas so the whole
 * text block fills Coords, draws each line centered horizontally, and restores the transform
 * afterwards.
 */
#pragma warning disable 1591

using FlexCel.Core;

namespace FlexCel.Render
{
    ///<summary>
    ///Represents text inside an Fpkg.
    ///</summary>
    internal class Charge : TBaseObjectRenderer
    {

        /// <summary>
        /// Do not use.
        /// </summary>
        public Charge(IFlxGraphics graphics, ExcelFile xls, TShapeProperties sp, TShadowPass cvProp, TUIRectangle newNodePosition, TUIRectangle anchor, double backColorLineBehind, TClippingStyle clipBeforeRendering, bool isBlack, bool isDown, bool isLimited)
            : base(graphics, xls, sp, cvProp, newNodePosition, anchor, backColorLineBehind, clipBeforeRendering, isBlack, isDown, isLimited)
        {
        }

        internal static string NotEncoded(TShapeProperties sp)
        {
            // Shapes without options have no text, so the result is an empty string rather than
            // null.
            if (sp.ShapeOptions == null) return string.Empty;

            // The Unicode text option is preferred; the RTF option is only a fallback, and an
            // empty string is returned when neither is set.
            string ret = sp.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (ret != null) return ret;

            ret = sp.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (ret != null) return ret;

            return string.Empty;
        }

        internal static TUIFont GetChunkFor(TShapeProperties sp, out TUITextDecoration dec)
        {
            // Shapes without options get a plain 10-point Arial and a default decoration.
            if (sp.ShapeOptions == null)
            {
                dec = default(TUITextDecoration);
                return TUIFont.Create("Arial", 10);
            }

            // Defaults to 36 points when the option is absent.
            double fontSize = sp.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string fName = sp.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
            TUIFontStyle style = TUIFontStyle.Regular;
            // Bold, italic, underline and strikeout each come from a separate bit (5, 4, 3 and 0)
            // of the same option value.
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;

            TUIUnderline underline = TUIUnderline.None;
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) underline = TUIUnderline.Single;

            TUIStrikeout strikeout = TUIStrikeout.None;
            if (sp.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) strikeout = TUIStrikeout.Single;

            dec = new TUITextDecoration(underline, strikeout);
            return ExcelFont.CreateFont(fName, fontSize, style);
        }

        internal void ParseType()
        {
            string sublines = NotEncoded(ShapeProperties);
            if (sublines == null) return;
            sublines = sublines.Replace("\n", string.Empty);
            string[] textLines = sublines.Split('\r');
            if (textLines == null || textLines.Length == 0) return;
            // Drops the empty element left by a trailing '\r': "A\rB\r" splits into ["A","B",""]
            // and gives a count of 2.
            int textLinesCount = textLines[textLines.Length - 1].Length == 0 ? textLines.Length - 1 : textLines.Length;
            if (textLinesCount <= 0) return;

            TUITextDecoration dec;
            using TUIFont f = GetChunkFor(ShapeProperties, out dec);
            using TUIPen p = Unmap2();
            // The try/finally resets the transform even on the early return below.
            Canvas.SaveTransform();
            try
            {
                double linespacing = Canvas.FontLinespacing(f);

                TUISize[] txtSizes = new TUISize[textLinesCount];

                txtSizes[0] = Canvas.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(textLines[0], TFlxReadingOrder.Context), f, null);
                // Removes the line spacing from the first line; textY starts at linespacing, so
                // the first baseline still lands at that line's full measured height.
                txtSizes[0].Height -= linespacing;
                TUISize txtSize = txtSizes[0];
                for (int i = 1; i < textLinesCount; i++)
                {
                    txtSizes[i] = Canvas.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(textLines[i], TFlxReadingOrder.Context), f, null);
                    if (txtSizes[i].Width > txtSize.Width) txtSize.Width = txtSizes[i].Width;
                    txtSize.Height += txtSizes[i].Height;
                }

                // Prevents division by zero in the scale factors.
                if (txtSize.Width <= 0 || txtSize.Height <= 0 || Coords.Width <= 0 || Coords.Height <= 0) return;

                // For example, a 200-wide shape and 50-wide text give factX = 4, stretching the
                // text to the shape's width.
                double factX = Coords.Width  / txtSize.Width;
                double factY = Coords.Height / txtSize.Height;


                Canvas.Scale(factX, factY);

                using TUIBrush br = BuildWebHost(Canvas, Workbook, new TUIRectangle(Coords.Left / factX, Coords.Top / factY, txtSize.Width, txtSize.Height), 
                    ShapeProperties, ShadowPass, Zoom, false, FlexCel.Core.CodeReader.InputVariables);

                double textY = linespacing;
                for (int i = 0; i < textLinesCount; i++)
                {
                    // Lines stack downward by their cumulative measured heights.
                    textY += txtSizes[i].Height;
                    // Centers each line within the widest one: for widths 100 and 60, the offset
                    // is 20.
                    var horAdj = (txtSize.Width - txtSizes[i].Width) / 2;
                    double textX = Coords.Left / factX + horAdj;
                    Canvas.DrawString(new TTextAndUnicodeInfo(textLines[i], TFlxReadingOrder.Context),
                        f, dec, p, br, ref textX, Coords.Top / factY + textY, false, txtSizes[i].Width, null);
                }
            }
            finally
            {
                Canvas.ResetTransform();
            }
        }

    }
}
