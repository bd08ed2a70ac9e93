/*
 * Supplies one fixed rectangle, scaled at most once at construction, as the answer to every
 * rectangle query and ignores the query arguments. The point query yields null, and the remaining
 * callback leaves its ref rectangles unchanged.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Uses a specific rectangle for its vertex and doesn't support rotation.
    /// </summary>
    internal class Type1Point2 : GotoOrigin
    {
        private readonly TUIRectangle ItemOwner;

        public Type1Point2(TUIRectangle LoadedScripts, double MetaWriteRole)
        {
            // A factor of exactly 1 keeps the rectangle as passed. Any other factor scales only
            // width and height, so a rectangle at 10,20 of size 100x50 with factor 2 stays at
            // 10,20 and becomes 200x100.
            if (MetaWriteRole == 1)
            {
                ItemOwner = LoadedScripts;
            }
            else
            {
                ItemOwner = new TUIRectangle(LoadedScripts.X, LoadedScripts.Y, LoadedScripts.Width * MetaWriteRole, LoadedScripts.Height * MetaWriteRole);
            }
        }

        public TUIRectangle TestFormatJ(TXlsCellRange vendorHost, TUIRectangle max, TClientAnchor PlaygroundUrl)
        {
            return ItemOwner;
        }

        public TPointF? PathForView(TXlsCellRange Timing, TUIRectangle VideoLoad, int Controller, int Requirement)
        {
            return null;
        }

        public void Base64Member(int Arr, int Addresses, FakeModule Scripts, GrandChild PreparedStatement, ref TUIRectangle Environ, ref TUIRectangle Dynamic)
        {
        }
    }
}
