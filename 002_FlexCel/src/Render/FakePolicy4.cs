/*
 * Draws a shape's text stretched to fill the Forwarders rectangle. GetThreeArgs takes the text
 * from the shape options, and TestAsGuid builds the font and the underline and strikeout
 * decoration from them. BeginAbortCopy splits the text into lines and measures each one with that
 * font. It then scales the graphics so the measured block exactly covers Forwarders and draws each
 * line centered horizontally. The transform is saved before scaling and reset in a finally block,
 * so it is restored even on the early return inside the try.
 */
using System;
using FlexCel.Core;

#nullable disable warnings

namespace FlexCel.Render
{
    #region FlexCelPolicy
    internal class FakePolicy4 : CsvColumn
    {
        #region Constructors
        public FakePolicy4(IFlxGraphics gdiCorrectionMode,
            ExcelFile excelFile,
            TShapeProperties shape,
            BirthDate anchors,
            TUIRectangle bounds,
            TUIRectangle clippingBounds,
            double width,
            TClippingStyle clippingStyle,
            bool autoAnchor,
            bool antiAliasText,
            bool structureAlwaysVisible)
            : base(
                gdiCorrectionMode, excelFile, shape, anchors, bounds, clippingBounds, width, clippingStyle, autoAnchor, antiAliasText, structureAlwaysVisible)
        {
        }
        #endregion Constructors

        #region Static methods
        internal static string GetThreeArgs(TShapeProperties Octoface)
        {
            // Prefers the gtextUNICODE text and falls back to gtextRTF. It returns an empty
            // string, never null, when there are no options or when both values are missing.
            if (Octoface.ShapeOptions == null) return string.Empty;
            string unicodeText = Octoface.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (unicodeText != null) return unicodeText;
            string gtextRTF = Octoface.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (gtextRTF != null) return gtextRTF;
            return string.Empty;
        }

        internal static TUIFont TestAsGuid(TShapeProperties JobInstance, out TUITextDecoration TextContent)
        {
            // Without options the font is Arial 10 with default decoration; otherwise the size
            // defaults to 36 and the name to Arial.
            if (JobInstance.ShapeOptions == null)
            {
                TextContent = new TUITextDecoration();
                return TUIFont.Create("Arial", 10);
            }

            double size = JobInstance.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string fontName = JobInstance.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
            TUIFontStyle style = TUIFontStyle.Regular;
            // The same gtextFStrikethrough option is read with arguments 5, 4, 3 and 0 to choose
            // bold, italic, underline and strikeout.
            if (JobInstance.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) style |= TUIFontStyle.Bold;
            if (JobInstance.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) style |= TUIFontStyle.Italic;

            TUIUnderline underline =
                JobInstance.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3) ?
                TUIUnderline.Single : TUIUnderline.None;

            TUIStrikeout strikeout =
                JobInstance.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0) ?
                TUIStrikeout.Single : TUIStrikeout.None;
            TextContent = new TUITextDecoration(underline, strikeout);
            return ExcelFont.CreateFont(fontName, size, style);
        }

        #endregion Static methods

        #region Internal
        internal void BeginAbortCopy()
        {
            string unicodeText = GetThreeArgs(AcceptLanguage);
            if (unicodeText == null) return;
            // Only carriage returns separate lines; line feeds are removed first, so "A\r\nB" and
            // "A\rB" both give two lines.
            unicodeText = unicodeText.Replace("\n", string.Empty);

            string[] lines = unicodeText.Split('\r');
            if (lines == null || lines.Length == 0) return;
            // A trailing empty piece from a final carriage return is dropped: "AB\rCD\r" splits
            // into three pieces but draws two lines. Empty text gives one empty piece, so lastLine
            // is 0 and nothing is drawn.
            int lastLine = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
            if (lastLine <= 0) return;

            using TUIFont font = TestAsGuid(AcceptLanguage, out TUITextDecoration td);
            using TUIPen linePen = TryCombine();
            StateLocked.SaveTransform();
            try
            {
                double vSpace = StateLocked.FontLinespacing(font);
                TUISize[] textSizes = new TUISize[lastLine];
                textSizes[0] = StateLocked.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(lines[0], TFlxReadingOrder.Context), font, null);
                // The first line's height leaves out one line spacing; because textTop starts at
                // vSpace below, the first line's y is still its full measured height.
                textSizes[0].Height -= vSpace;

                TUISize totalTextSize = textSizes[0];
                for (int i = 1; i < lastLine; i++)
                {
                    textSizes[i] = StateLocked.MeasureStringEmptyHasHeight(new TTextAndUnicodeInfo(lines[i], TFlxReadingOrder.Context), font, null);
                    if (textSizes[i].Width > totalTextSize.Width) totalTextSize.Width = textSizes[i].Width;
                    totalTextSize.Height += textSizes[i].Height;
                }

                if (totalTextSize.Width <= 0 || totalTextSize.Height <= 0 || Forwarders.Width <= 0 || Forwarders.Height <= 0)
                    return;

                // These factors map the text block onto the bounds. Bounds 200 wide and text 100
                // wide give scalex 2, so positions are divided by the factor before drawing and
                // land back in place after the Scale transform.
                double scalex = Forwarders.Width / totalTextSize.Width;
                double scaley = Forwarders.Height / totalTextSize.Height;
                StateLocked.Scale(scalex, scaley);
                using TUIBrush brush = IsVarArg(StateLocked, RegisterMap, new TUIRectangle(Forwarders.Left / scalex, Forwarders.Top / scaley, totalTextSize.Width, totalTextSize.Height), AcceptLanguage,
                    PrettyBody, UiDispatcher, false, MyModel.UlOffset);
                {
                    double textTop = vSpace;
                    for (int i = 0; i < lastLine; i++)
                    {
                        textTop += textSizes[i].Height;
                        // Centers shorter lines: a 60-wide line in a 100-wide block starts 20
                        // units to the right.
                        double extraOffset = (totalTextSize.Width - textSizes[i].Width) / 2;
                        double left = Forwarders.Left / scalex + extraOffset;
                        StateLocked.DrawString(new TTextAndUnicodeInfo(lines[i], TFlxReadingOrder.Context), font, td, linePen, brush,
                            ref left, Forwarders.Top / scaley + textTop, false, textSizes[i].Width);
                    }
                }
            }
            finally
            {
                StateLocked.ResetTransform();
            }

        }
        #endregion Internal
    } 
    #endregion FlexCelPolicy
}
