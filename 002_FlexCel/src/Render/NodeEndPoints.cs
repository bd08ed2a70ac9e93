using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Places the objects drawn one at a time (ExcelFile.RenderObject and RenderObjectAsSVG), which have no cells around them:
	/// every object goes in the rectangle of the image, with its size scaled by the zoom.
	/// </summary>
	internal class NodeEndPoints : IObjectPositionProvider
	{
		private readonly TUIRectangle FixedRect;

		public NodeEndPoints(TUIRectangle rect, double zoom)
		{
			// Only the size is scaled: (10, 20, 100, 50) at zoom 2 gives (10, 20, 200, 100).
			FixedRect = zoom == 1 ? rect : new TUIRectangle(rect.X, rect.Y, rect.Width * zoom, rect.Height * zoom);
		}

		/// <summary>
		/// The rectangle of the image, whatever the anchor.
		/// </summary>
		public TUIRectangle GetObjectRect(TXlsCellRange range, TUIRectangle rect, TClientAnchor anchor)
		{
			return FixedRect;
		}

		/// <summary>
		/// No cell is drawn with a lone object, so the cell of a comment is never on the image and gets no pointer.
		/// </summary>
		public TPointF? GetCellPoint(TXlsCellRange range, TUIRectangle rect, int row, int col)
		{
			return null;
		}

		/// <summary>
		/// No neighbour cells are drawn, so text takes no room from them: the rectangles stay as they are.
		/// </summary>
		public void ExtendOverEmptyCells(int col, int row, TSpannedCells spannedCells, TAlignSide alignment, ref TUIRectangle cellRect, ref TUIRectangle textRect)
		{
		}
	}
}
