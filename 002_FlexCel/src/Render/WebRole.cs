/*
 * Answers every rectangle request with one rectangle fixed at construction, with only its size
 * scaled by the zoom.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class WebRole: SendOverHttp
	{
        private readonly TUIRectangle FixedRect;
        /// <summary>Creates a new instance of the <see cref="WebRole"/></summary>
        public WebRole(TUIRectangle rect, double zoom)
        {
            if (zoom == 1)
            {
                FixedRect = rect;
                return;
            }

            // Position is kept and size scaled, so width 10 and height 20 at zoom 2 give 20 by 40.
            FixedRect = new TUIRectangle(rect.X, rect.Y, rect.Width * zoom, rect.Height * zoom);
        }

        #region ISendOverHttp Members

        public TUIRectangle FatalFormat(TXlsCellRange cellRange, TUIRectangle defaultRect, TClientAnchor anchor)
        {
            // The cell range, default rectangle and anchor are all ignored.
            return FixedRect;
        }

        public void GetFilledData(int firstIndex, int secondIndex, OpenInput input, UnionEnitity entity, ref TUIRectangle firstRect, ref TUIRectangle secondRect)
        {
        }

        #endregion
    }
}
