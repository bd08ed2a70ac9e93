/*
 * Removes one column of cells over a span of rows in the output sheet, then tells the band tracker
 * that one column is gone. Template row and column numbers are first mapped to the output sheet by
 * adding the iteration offsets, plus the internal rows or columns when they fall past the master
 * area.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Column counterpart of TDeleteRow: deletes one column over a row span, shifting cells left.
	/// </summary>
	internal class TDeleteColumn: TDeferredAction
	{
		internal int LastRow;

		private readonly bool WholeColumn;

		internal TDeleteColumn(int col, int firstRow, int lastRow, int orderRow) : base(TBandType.ColumnRange, firstRow, col, orderRow, col)
		{
			LastRow = lastRow;
			// True when the span starts at row 1 or earlier and reaches MaxRowCount; Execute then
			// ignores the offsets and deletes rows 1 through MaxRowCount.
			WholeColumn = firstRow <= 1 && !(lastRow < FlxConsts.MaxRowCount);
		}

		internal override void Execute(FlexCel.Core.ExcelFile xls, TWaitingCoords iteratedPaths, TBand tracker)
		{
			int startRow = FRow;
			startRow += iteratedPaths.RowOffset;
			if (startRow > iteratedPaths.RowsInMaster)
			{
				startRow += iteratedPaths.InternalRows;
			}

			int endRow = LastRow;
			endRow += iteratedPaths.RowOffset;
			if (endRow > iteratedPaths.RowsInMaster)
			{
				endRow += iteratedPaths.InternalRows;
			}

			int startCol = FCol;
			startCol += iteratedPaths.ColOffset;
			if (startCol > iteratedPaths.ColumnsInMaster)
			{
				startCol += iteratedPaths.InternalColumns;
			}

			if (WholeColumn || startRow < 1)
			{
				startRow = 1;
			}

			if (WholeColumn || endRow > FlxConsts.MaxRowCount)
			{
				endRow = FlxConsts.MaxRowCount;
			}

			xls.DeleteRange(new TXlsCellRange(startRow, startCol, endRow, startCol), TFlxInsertMode.ShiftRangeRight);
			// The tracker gets the template rows shifted by RowOffset only, without InternalRows,
			// and a count of -1.
			tracker.AddInsertedCols(-1, FRow + iteratedPaths.RowOffset, LastRow + iteratedPaths.RowOffset, iteratedPaths.RowOffset);

			tracker.Unprivileged--;
		}
	}
}
