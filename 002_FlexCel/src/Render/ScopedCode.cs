/*
 * Hands back one fixed rectangle, worked out once in the constructor, from the OperatorInfo
 * callbacks, and ignores every argument they receive.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ScopedCode : OperatorInfo
    {
        readonly TUIRectangle Bounds;
        public ScopedCode(TUIRectangle aBounds, double aZoom)
        {
            if (aZoom == 1)
                Bounds = aBounds;
            else
            {
                // Only the size is scaled and the origin stays put, so zoom 2 turns (10, 20, 30,
                // 40) into (10, 20, 60, 80).
                Bounds = new TUIRectangle(aBounds.X, aBounds.Y, aBounds.Width * aZoom, aBounds.Height * aZoom);
            }
        }

        public TUIRectangle OnToolAdded(TXlsCellRange range, TUIRectangle cellRect, TClientAnchor anchor)
        {
            return Bounds;
        }

        /// <summary>
        /// The empty body leaves both ref rectangles exactly as the caller passed them.
        /// </summary>
        public void KeyDown1(int row, int col, SettingChange setting, MessageHeader header, ref TUIRectangle firstRect, ref TUIRectangle secondRect)
        {
        }
    }
}
