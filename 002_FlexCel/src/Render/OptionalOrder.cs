/*
 * Draws successive pieces of one text line, each in its own font, onto a canvas at a shared Y
 * position. The constructor fixes the position, zoom, colour lookup and default font. Each
 * TryReduce call then draws one piece and advances X through the ref argument, so pieces must be
 * passed in reading order.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class OptionalOrder:FakeController
    {
        private ExcelFile Workbook;
        private IFlxGraphics Canvas;
        private ArraySeq FontCache;
        private double Zoom;
        private TUITextDecoration FontDecoration;
        /// <summary>
        /// X is the drawing position, which DrawString moves forward after each call.
        /// </summary>
        private double X;
        private double StringWidth;
        private double Y;
        private double FirstLineStart;
        private TTextAndUnicodeInfo ParentText;
        private double LineDescent;
        private double FontScale;
        private TUIFont DefaultFont;
        private TUIBrush DefaultBrush;
        private Func<TExcelColor, TUIColor> GetColor;

        public OptionalOrder(ExcelFile file, IFlxGraphics graphics, ArraySeq fontCache, double zoom, TUITextDecoration fontDecoration, double x, double stringWidth, double y, double firstLineStart, TTextAndUnicodeInfo parentText, double lineDescent, double fontScale, TUIFont defaultFont, TUIBrush defaultBrush, Func<TExcelColor, TUIColor> getColor)
        {
            this.Workbook = file;
            Canvas = graphics;
            FontCache = fontCache;
            Zoom = zoom;
            FontDecoration = fontDecoration;
            X = x;
            StringWidth = stringWidth;
            Y = y;
            FirstLineStart = firstLineStart;
            ParentText = parentText;
            LineDescent = lineDescent;
            FontScale = fontScale;
            DefaultFont = defaultFont;
            DefaultBrush = defaultBrush;
            GetColor = getColor;
        }

        public void TryReduce(string text, TFlxFont f)
        {
            TTextAndUnicodeInfo str = new TTextAndUnicodeInfo(text, ParentText.DefinedReadingOrder());

            // A null font draws with the default font and brush.
            if (f == null)
            {
                Canvas.DrawString(str, DefaultFont, FontDecoration, DefaultBrush, ref X, Y + FirstLineStart - (LineDescent - Canvas.FontDescent(DefaultFont)), true, StringWidth, null);
                return;
            }
            
            Protects cs = new Protects(f.Style);
            // The font size combines Zoom, FontScale and the style's EventCalls factor.
            TUIFont font = FontCache.CtorNullStore(f, Zoom * cs.EventCalls * FontScale);
            TUITextDecoration textDecoration = ExcelFont.ConvertTextDecoration(f);

            // Print-in-black-and-white overrides the run colour, and the brush is disposed once
            // the run is drawn.
            using (TUIBrush br = TUISolidBrush.Create(Workbook.PrintBlackAndWhite ? Colors.Black : GetColor(f.Color)))
            {
                // Subtracting the line's descent minus this font's descent places runs of
                // different fonts consistently. For example, a line descent of 4 and a font
                // descent of 3 move this run up by 1.
                Canvas.DrawString(str, font, textDecoration, br, ref X, Y + cs.GetNodeAt(Canvas, font) - (LineDescent - Canvas.FontDescent(font)), true, StringWidth, null);
            }
        }
    }
}
