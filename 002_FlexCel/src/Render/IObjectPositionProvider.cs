using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// What the sheet render model offers to the code that places objects and text over the cells:
	/// the rectangle of an anchored object, the point of a comment, and the room that a cell's text
	/// can take from its neighbours. TRenderEngine implements it; TSheetObjectRenderer and the text drawing use it.
	/// </summary>
	internal interface IObjectPositionProvider
	{
		/// <summary>
		/// The rectangle in points of an object anchored at anchor, with the page range range drawn in rect.
		/// </summary>
		TUIRectangle GetObjectRect(TXlsCellRange range, TUIRectangle rect, TClientAnchor anchor);

		/// <summary>
		/// The point in points of cell (row, col) with the page range range drawn in rect, or null when it is not on the page.
		/// </summary>
		TPointF? GetCellPoint(TXlsCellRange range, TUIRectangle rect, int row, int col);

		/// <summary>
		/// Grows cellRect and textRect over the empty neighbours of cell (row, col) that its text can spill into.
		/// </summary>
		void ExtendOverEmptyCells(int col, int row, TSpannedCells spannedCells, TAlignSide alignment, ref TUIRectangle cellRect, ref TUIRectangle textRect);
	}
}
