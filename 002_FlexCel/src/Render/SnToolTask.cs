/*
 * Holds one rectangle, fixed at construction, which GetRect returns whatever it is passed;
 * PreTextCommand leaves both ref rectangles unchanged.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class SnToolTask : CommandA
    {
        private TUIRectangle FlexMode;

        public SnToolTask(TUIRectangle previousCutRect, double StretchVertFactor)
        {
            if (StretchVertFactor == 1)
            {
                FlexMode = previousCutRect;
                return;
            }
            // Scales only the size and keeps the origin: a 100 by 40 rectangle with factor 1.5
            // becomes 150 by 60.
            FlexMode = new TUIRectangle(previousCutRect.X, previousCutRect.Y, previousCutRect.Width * StretchVertFactor, previousCutRect.Height * StretchVertFactor);
        }

        public TUIRectangle GetRect(TXlsCellRange range, TUIRectangle rect, TClientAnchor anchor)
        {
            return FlexMode;
        }

        public void PreTextCommand(int rowsH, int colsW, DTOObject cmd, TabGlyphRun glyphs, ref TUIRectangle cutRect, ref TUIRectangle lastLineRect)
        {
            //Do nothing
        }
    }
}
