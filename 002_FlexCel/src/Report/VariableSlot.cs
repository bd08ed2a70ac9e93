/*
 * Carries the displacement for placing a block: a start row and column, plus increments that
 * WriteMode adds only to positions past the row or column offset.
 */
namespace FlexCel.Report
{
	internal class VariableSlot
	{
		internal int ScrollViewer;
		internal int ScrollExtent;
		internal int NotStarted;
		internal int CharPos;
		internal int TokenizeOnly;
		internal int PopupSupported;

		internal VariableSlot(int startRow, int startCol, int rowIncrement, int colIncrement, int rowOffset, int colOffset)
		{
			this.ScrollViewer = startRow;
			this.ScrollExtent = startCol;
			this.NotStarted = rowIncrement;
			this.CharPos = colIncrement;
			this.TokenizeOnly = rowOffset;
			this.PopupSupported = colOffset;
		}
	}
}
