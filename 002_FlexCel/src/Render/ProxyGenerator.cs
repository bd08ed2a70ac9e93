/*
 * Holds one rectangle, built once from the given rectangle and zoom, and returns it for every
 * rectangle query whatever range, cell rectangle or anchor is passed; the point query always
 * yields null and the adjustment method leaves both ref rectangles untouched.
 */
namespace FlexCel.Render
{
    internal class ProxyGenerator : Conference
    {
        private readonly FlexCel.Core.TUIRectangle FixedRect;
        public ProxyGenerator(FlexCel.Core.TUIRectangle rect, double zoom)
        {
            if (zoom == 1)
            {
                FixedRect = rect;
                return;
            }

            // Only the size scales while the origin stays put, so a 10×20 rectangle at zoom 2
            // becomes 20×40 at the same X and Y.
            FixedRect = new FlexCel.Core.TUIRectangle(rect.X, rect.Y, rect.Width * zoom, rect.Height * zoom);
        }
        public FlexCel.Core.TUIRectangle FileDelete(FlexCel.Core.TXlsCellRange cellRange, FlexCel.Core.TUIRectangle cellRect, FlexCel.Core.TClientAnchor anchor)
        {
            return FixedRect;
        }

        public FlexCel.Core.TPointF? ValidateUrl(FlexCel.Core.TXlsCellRange cellRange, FlexCel.Core.TUIRectangle cellRect, int firstIndex, int secondIndex)
        {
            return null;
        }

        public void MinLength(int firstIndex, int secondIndex, WithClause clause, MatchResult result, ref FlexCel.Core.TUIRectangle rect, ref FlexCel.Core.TUIRectangle otherRect)
        {
        }
    }
}
