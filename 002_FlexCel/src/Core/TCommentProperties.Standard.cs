namespace FlexCel.Core
{
	public partial class TCommentProperties : TImageProperties
	{
		#region Standard comments

		/// <summary>
		/// The box Excel makes for a new comment of a cell: right of the cell, starting one row above it, two
		/// columns wide and four rows high. It moves with the cells but keeps its size.
		/// </summary>
		public static TCommentProperties CreateStandard(int row, int col, ExcelFile workbook)
		{
			int row1 = row > 1 ? row - 1 : row;
			int col1 = col + 1;
			TClientAnchor anchor = new TClientAnchor(TFlxAnchorType.MoveAndDontResize, row1, 40, col1, 60, row1 + 4, 40, col1 + 2, 60);
			return new TCommentProperties(anchor);
		}
		#endregion
	}
}
