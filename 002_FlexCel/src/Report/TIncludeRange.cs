/*
 * Copies a named range from the workbook returned by FSource.Run into the report at this action's
 * position. When the range is longer than one row or column in the insert direction, blank space
 * one row or column shorter than the range is inserted first. Together with the row or column
 * already at the target, that space then matches the range, and FSource.BaseValue is told how much
 * was inserted. DoResolveName then copies column formats and row settings. Last, the whole range
 * is pasted with a None mode, so nothing more is inserted.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TIncludeRange: TDeferredAction
	{
		[FlexCel.Core.Borrower]
		private readonly MimeTypeList FSource;

		private readonly bool FCopyColFormats;
		private readonly bool FCopyRowFormats;

		internal TIncludeRange(MimeTypeList source, int row, int col, bool copyRowFormats, bool copyColFormats) : base(source.DefinedName, row, col, row, col)
		{
			FSource = source;
			FCopyRowFormats = copyRowFormats;
			FCopyColFormats = copyColFormats;
		}

		internal override void Execute(FlexCel.Core.ExcelFile xls, TWaitingCoords iteratedPaths, TBand tracker)
		{
			var clipboard     = FSource.Run();
			TXlsNamedRange range = clipboard.GetNamedRange(FSource.StreamName, -1);
			range = MimeTypeList.GetServices(FSource.StreamName, clipboard, range);

			// GetServices may replace the range found by name; a missing range, or one whose
			// SheetIndex is below 1, stops the include with an exception.
			if (range == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FSource.StreamName);
			if (range.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, FSource.StreamName);
			clipboard.ActiveSheet = range.SheetIndex;

			if (GetInsertMode == TFlxInsertMode.ShiftColRight || GetInsertMode == TFlxInsertMode.ShiftRangeRight)
			{
				// Right - 1 makes the inserted block one column narrower than the range; for
				// example, source columns 3..5 insert 2 columns.
				var cutrange = new TXlsCellRange(range.Top, range.Left, range.Bottom, range.Right - 1);

				if (GetInsertMode == TFlxInsertMode.ShiftColRight)
				{
					cutrange.Top = 1;
					// Whole-column insertion spans rows 1..Max_Rows+1 and uses destination row 1.
					cutrange.Bottom = FlxConsts.Max_Rows + 1;
				}

				// The condition reduces to Left < Right, so a one-column range inserts nothing.
				if (range.Left <= range.Right && range.Left < range.Right)
				{
					int dest = FRow + iteratedPaths.RowOffset;
					if (GetInsertMode == TFlxInsertMode.ShiftColRight)
					{
						dest = 1;
					}

					xls.InsertAndCopyRange(cutrange, dest, FCol + iteratedPaths.ColOffset, 1, GetInsertMode, TRangeCopyMode.None);
					if (FSource.BaseValue != null)
					{
						FSource.BaseValue.AddInsertedCols(cutrange.ColCount, FRow + iteratedPaths.RowOffset, FRow + iteratedPaths.RowOffset + cutrange.RowCount - 1, iteratedPaths.RowOffset);
						FSource.BaseValue.Unprivileged += cutrange.ColCount;
					}
				}

				DoResolveName(xls, iteratedPaths, clipboard, range);

				if (range.Left <= range.Right)
				{
					xls.InsertAndCopyRange(range, FRow + iteratedPaths.RowOffset, FCol + iteratedPaths.ColOffset, 1,
						TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, clipboard, clipboard.ActiveSheet);
					return;
				}
			}
			else
			{
				var cutrange = new TXlsCellRange(range.Top, range.Left, range.Bottom - 1, range.Right);
				if (GetInsertMode == TFlxInsertMode.ShiftRowDown)
				{
					cutrange.Left = 1;
					cutrange.Right = FlxConsts.Max_Columns + 1;
				}

				if (range.Top <= range.Bottom && range.Top < range.Bottom)
				{
					int dest = FCol + iteratedPaths.ColOffset;
					if (GetInsertMode == TFlxInsertMode.ShiftRowDown)
					{
						dest = 1;
					}

					xls.InsertAndCopyRange(cutrange, FRow + iteratedPaths.RowOffset, dest, 1, GetInsertMode, TRangeCopyMode.None);
					if (FSource.BaseValue != null)
					{
						FSource.BaseValue.AddInsertedRows(cutrange.RowCount, FCol + iteratedPaths.ColOffset, FCol + iteratedPaths.ColOffset + cutrange.ColCount - 1, iteratedPaths.ColOffset);
						FSource.BaseValue.StateExecuting += cutrange.RowCount;
					}
				}

				DoResolveName(xls, iteratedPaths, clipboard, range);

				if (range.Top <= range.Bottom && range.Left <= range.Right && range.Top > 0 && range.Left > 0)
				{
					xls.InsertAndCopyRange(range, FRow + iteratedPaths.RowOffset, FCol + iteratedPaths.ColOffset, 1,
						TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, clipboard, clipboard.ActiveSheet);
					return;
				}
			}
		}

		private void DoResolveName(ExcelFile xls, TWaitingCoords iteratedPaths, ExcelFile clipboard, TXlsCellRange range)
		{
			// Column formats are copied when requested, or when whole columns were inserted but
			// the source range does not cover every row.
			if (FCopyColFormats || GetInsertMode == TFlxInsertMode.ShiftColRight && (range.Top > 1 || range.Bottom < FlxConsts.Max_Rows + 1))
			{
				xls.CopyColFormats(clipboard, clipboard.ActiveSheet, range.Left, FCol + iteratedPaths.ColOffset, range.ColCount);
			}

			if (FCopyRowFormats || GetInsertMode == TFlxInsertMode.ShiftRowDown && (range.Left > 1 || range.Right < FlxConsts.Max_Columns + 1))
			{
				// Empty source rows are skipped, so the target rows keep their existing height,
				// options and format.
				for (int r = range.Top; r <= range.Bottom; r++)
				{
					if (!clipboard.IsEmptyRow(r))
					{
						// Maps a source row to the output: with range.Top 10, FRow 4 and RowOffset
						// 2, source row 12 lands on row 8.
						int r2 = r - range.Top + FRow + iteratedPaths.RowOffset;
						xls.SetRowHeight(r2, clipboard.GetRowHeight(r));
						xls.SetRowOptions(r2, clipboard.GetRowOptions(r));
						int rowFormat = clipboard.GetRowFormat(r);
						if (rowFormat >= 0)
						{
							TFlxFormat f = clipboard.GetFormat(rowFormat);
							f.LinkedStyle.AutomaticChoose = false;
							xls.SetRowFormat(r2, xls.AddFormat(f));
						}

						// Keep-together links row r2 with r2+1, so it is skipped when r2 is the
						// last row, Max_Rows.
						if (r2 + 1 <= FlxConsts.Max_Rows)
						{
							xls.KeepRowsTogether(r2, r2 + 1, clipboard.GetKeepRowsTogether(r), true);
						}
					}
				}
			}
		}
	}
}
