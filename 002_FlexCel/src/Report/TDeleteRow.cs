/*
 * Removes one row of cells over a span of columns in the output sheet and records the removal in
 * the band tracker. It is the row-for-column mirror of TDeleteColumn: it uses the same offset
 * mapping and the same clamping to sheet limits.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TDeleteRow : TDeferredAction
	{
		internal int LastCol;

		private readonly bool WholeRow;

		internal TDeleteRow(int row, int firstCol, int lastCol, int orderCol) : base(TBandType.RowRange, row, firstCol, row, orderCol)
		{
			LastCol = lastCol;
			// True when the span starts at column 1 or earlier and reaches MaxColCount; Execute
			// then always deletes columns 1 through MaxColCount.
			WholeRow = firstCol <= 1 && !(lastCol < FlxConsts.MaxColCount);
		}

		internal override void Execute(FlexCel.Core.ExcelFile xls, TWaitingCoords iteratedPaths, TBand tracker)
		{
			int startRow = FRow;
			startRow += iteratedPaths.RowOffset;
			// Offsets past the RowsInMaster row also take InternalRows; the same rule applies to columns
			// past ColumnsInMaster.
			if (startRow > iteratedPaths.RowsInMaster)
			{
				startRow += iteratedPaths.InternalRows;
			}

			int startCol = FCol;
			startCol += iteratedPaths.ColOffset;
			if (startCol > iteratedPaths.ColumnsInMaster)
			{
				startCol += iteratedPaths.InternalColumns;
			}

			int endCol = LastCol;
			endCol += iteratedPaths.ColOffset;
			if (endCol > iteratedPaths.ColumnsInMaster)
			{
				endCol += iteratedPaths.InternalColumns;
			}

			if (WholeRow || startCol < 1)
			{
				startCol = 1;
			}

			if (WholeRow || endCol > FlxConsts.MaxColCount)
			{
				endCol = FlxConsts.MaxColCount;
			}

			xls.DeleteRange(new TXlsCellRange(startRow, startCol, startRow, endCol), TFlxInsertMode.ShiftRangeDown);
			// The tracker gets the unshifted template columns plus ColOffset only.
			tracker.AddInsertedRows(-1, FCol + iteratedPaths.ColOffset, LastCol + iteratedPaths.ColOffset, iteratedPaths.ColOffset);

			// One row was removed, so the executing state drops by one, matching TDeleteRange,
			// which subtracts RowCount.
			tracker.StateExecuting--;
		}
	}
}
