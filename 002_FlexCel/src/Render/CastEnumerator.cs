/*
 * Holds one rectangle, scaled in size by a zoom factor when constructed, and returns that same
 * rectangle from GetListeners whatever range or anchor is passed.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CastEnumerator:Event1
	{
		private readonly TUIRectangle RangeRect;

		public CastEnumerator(TUIRectangle Rect, double zoom)
		{
			// Only width and height are scaled: with zoom 2, a 10 by 5 rectangle at (3,4) becomes
			// 20 by 10, still at (3,4).
			if (zoom == 1)  RangeRect = Rect;
			else RangeRect = new TUIRectangle(Rect.X, Rect.Y, Rect.Width * zoom, Rect.Height * zoom);
		}

		public TUIRectangle GetListeners(TXlsCellRange range, TUIRectangle l, TClientAnchor WrapTextAt)
		{
			return RangeRect;
		}

		public void WithinCircle(int StartCol, int StartRow, MvxBindingMode LeftLim, OneRowTable TopLim, ref TUIRectangle RightLim, ref TUIRectangle BottomLim)
		{
		}
	}
}
