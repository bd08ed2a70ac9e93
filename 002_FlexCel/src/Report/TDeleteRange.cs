/*
 * Deletes a range named by a cell value, either on the current sheet or across a span of sheets,
 * and reports the removed rows or columns to the band tracker. The inherited GetCoords maps the
 * stored range to output coordinates. GetDeleteRange turns the insert mode into the range actually
 * deleted and the shift to use. Execute then deletes, and updates the tracker only when the
 * deletion touched the sheet being filled.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TDeleteRange: TRangeAction
	{
		internal TDeleteRange(TOneCellValue cellValue, TBandType kind, int orderRow, int orderCol) : base(cellValue, kind, orderRow, orderCol)
		{
		}

		internal override void Execute(FlexCel.Core.ExcelFile xls, TWaitingCoords iteratedPaths, TBand tracker)
		{
			int rowStart;
			int colStart;
			int rowEnd;
			int colEnd;
			this.GetCoords(iteratedPaths, out rowStart, out colStart, out rowEnd, out colEnd);

			TFlxInsertMode deleteShift;
			TXlsCellRange cr2;
			GetDeleteRange(rowStart, colStart, rowEnd, colEnd, out deleteShift, out cr2);

			// Insert modes other than the six handled below leave cr2 null, so nothing is deleted
			// and the tracker is not changed.
			if (cr2 == null) return;

			if (this.Sheet1 > 0 && this.Sheet2 > 0)
			{
				xls.DeleteRange(this.Sheet1, this.Sheet2, cr2, deleteShift);
			}
			else
			{
				xls.DeleteRange(cr2, deleteShift);
			}

			// The tracker is updated when no sheet span was resolved, or when the active sheet
			// lies within Sheet1..Sheet2; deleting on other sheets does not move this band's
			// cells.
			if (this.Sheet1 <= 0 || this.Sheet2 <= 0 || this.Sheet1 <= xls.ActiveSheet && this.Sheet2 >= xls.ActiveSheet)
			{
				if (tracker != null)
				{
					if (this.GetInsertMode == TFlxInsertMode.ShiftRangeDown || this.GetInsertMode == TFlxInsertMode.ShiftRowDown)
					{
						checked
						{
							tracker.AddInsertedRows(0 - cr2.RowCount, this.FCol + iteratedPaths.ColOffset, (this.FCol + iteratedPaths.ColOffset) + cr2.ColCount - 1, iteratedPaths.ColOffset);
						}
						// Rows were removed, so the count is negative, as in TDeleteRow.
						tracker.StateExecuting += (0 - cr2.RowCount);
					}
					else if (this.GetInsertMode == TFlxInsertMode.ShiftColRight || this.GetInsertMode == TFlxInsertMode.ShiftRangeRight)
					{
						checked
						{
							tracker.AddInsertedCols(0 - cr2.ColCount, this.FRow + iteratedPaths.RowOffset, (this.FRow + iteratedPaths.RowOffset) + cr2.RowCount - 1, iteratedPaths.RowOffset);
						}
						tracker.Unprivileged += (0 - cr2.ColCount);
					}
				}
			}
		}

		private void GetDeleteRange(int rowRangeStart, int colRangeStart, int rowRangeEnd, int colRangeEnd, out TFlxInsertMode deleteShift, out TXlsCellRange deleteRange)
		{
			deleteShift = this.GetInsertMode;
			deleteRange = null;
			switch (this.GetInsertMode)
			{
				case TFlxInsertMode.ShiftRowDown:
					deleteShift = TFlxInsertMode.ShiftRangeDown;
					// Whole-row mode spans every column. For example, rows 5..7 become range (5,
					// 1, 7, Max_Columns+1), deleted with ShiftRangeDown.
					deleteRange = new TXlsCellRange(rowRangeStart, 1, rowRangeEnd, FlxConsts.Max_Columns + 1);
					break;
				case TFlxInsertMode.ShiftColRight:
					deleteShift = TFlxInsertMode.ShiftRangeRight;
					deleteRange = new TXlsCellRange(1, colRangeStart, FlxConsts.Max_Rows + 1, colRangeEnd);
					break;
				case TFlxInsertMode.NoneDown:
				case TFlxInsertMode.NoneRight:
				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					deleteRange = new TXlsCellRange(rowRangeStart, colRangeStart, rowRangeEnd, colRangeEnd);
					break;
				default:
					break;
			}
		}
	}
}
