/*
 * Inserts a named range from another workbook into the output sheet at the current position.
 * DelayAction gets that workbook from the TriggerType, finds the range by name and makes it the
 * source's active sheet. It then inserts empty space one row or one column short of the range
 * size. Next, LoadAssemblies copies column and row formatting. Finally, the whole range is copied
 * over the new space without further insertion. When the TriggerType has a PanoramaTile, the tile
 * is grown by the inserted amount.
 */
namespace FlexCel.Report
{
	internal class Immortal : JsonScanner
	{
        [Core.Borrower]
		private readonly TriggerType NoDataMarker;
		/// <summary>
		/// When set, LoadAssemblies always copies column formats.
		/// </summary>
		private readonly bool AtLineStart;
		/// <summary>
		/// When set, LoadAssemblies always copies row heights, options, formats and keep-together
		/// settings.
		/// </summary>
		private readonly bool ProviderPrompt;

		internal Immortal(TriggerType AppInfo, int AddressLine1, int Deselect, bool LockStatistics, bool IsNonVariant)
			: base(AppInfo.UpdateMillis, AddressLine1, Deselect, AddressLine1, Deselect)
		{
			NoDataMarker = AppInfo;
			ProviderPrompt = LockStatistics;
			AtLineStart = IsNonVariant;
		}

		internal override void DelayAction(Core.ExcelFile ModFlags, CopyState CodeString, PanoramaTile HardwareId)
		{
            Core.ExcelFile TestFile = NoDataMarker.Run();

			Core.TXlsNamedRange CopyRange = TestFile.GetNamedRange(NoDataMarker.ActualSize, -1);
			// ValidateHex may replace the range found by name. A null result from it raises
			// ErrCantFindNamedRange.
			CopyRange = TriggerType.ValidateHex(NoDataMarker.ActualSize, TestFile, CopyRange);

			if (CopyRange == null) Core.FlxMessages.ThrowException(Core.FlxErr.ErrCantFindNamedRange, NoDataMarker.ActualSize);
			// A name whose SheetIndex is below 1 raises ErrInvalidName. The source workbook's
			// active sheet is switched to the name's sheet, because both the format copy and the
			// content copy read from SourceFile.ActiveSheet.
			if (CopyRange.SheetIndex < 1)  Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidName, NoDataMarker.ActualSize);
			TestFile.ActiveSheet = CopyRange.SheetIndex;

			if (SummaryEvents == Core.TFlxInsertMode.ShiftColRight || SummaryEvents == Core.TFlxInsertMode.ShiftRangeRight)
			{
                // The insert is one column narrower than the source. For a 3-column source, 2
                // columns are inserted, and the final NoneRight copy covers those 2 plus the
                // destination column.
                Core.TXlsCellRange AssignExpr = new Core.TXlsCellRange(CopyRange.Top, CopyRange.Left, CopyRange.Bottom, CopyRange.Right -1);
                if (SummaryEvents == Core.TFlxInsertMode.ShiftColRight)
                {
                    // In whole-column mode the inserted block spans every row, so whole columns
                    // shift.
                    AssignExpr.Top = 1;
                    AssignExpr.Bottom = Core.FlxConsts.Max_Rows + 1;
                }

				if (CopyRange.Left <= CopyRange.Right && CopyRange.Left < CopyRange.Right) //If we copy just 1 col, it wil be left, right, so nothing is done.
				{
					int AssignInitCount = ContentToShow + CodeString.CommitCountEnv;
					// Whole-column mode inserts starting at row 1 instead of the current output
					// row.
					if (SummaryEvents == Core.TFlxInsertMode.ShiftColRight) AssignInitCount = 1;

					ModFlags.InsertAndCopyRange(AssignExpr, AssignInitCount, IsInt64 + CodeString.MyVidoop, 1, SummaryEvents, Core.TRangeCopyMode.None);
					// The tile grows by the inserted column count over the rows of the inserted
					// block.
					if (NoDataMarker.EmptyObjects != null) 
					{
						NoDataMarker.EmptyObjects.CloneContext(AssignExpr.ColCount, ContentToShow + CodeString.CommitCountEnv, ContentToShow + CodeString.CommitCountEnv + AssignExpr.RowCount - 1, CodeString.CommitCountEnv);
						NoDataMarker.EmptyObjects.EmptyObject = NoDataMarker.EmptyObjects.EmptyObject + AssignExpr.ColCount; 
					}
				} 

                LoadAssemblies(ModFlags, CodeString, TestFile, CopyRange);
                
				// NoneRight writes over the prepared space without inserting again. It copies all
				// contents and objects from the source sheet, so even a single-column range, which
				// inserted nothing, is still copied.
				if (CopyRange.Left <= CopyRange.Right) ModFlags.InsertAndCopyRange((Core.TXlsCellRange) CopyRange, ContentToShow + CodeString.CommitCountEnv, IsInt64 + CodeString.MyVidoop, 1, Core.TFlxInsertMode.NoneRight, Core.TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, TestFile, TestFile.ActiveSheet);
	        }
			else
			{
                // The row-wise case mirrors the column case: a 4-row source inserts 3 rows, and
                // the final NoneDown copy fills those plus the destination row.
                Core.TXlsCellRange AssignExpr = new Core.TXlsCellRange(CopyRange.Top, CopyRange.Left, CopyRange.Bottom -1, CopyRange.Right);
                if (SummaryEvents == Core.TFlxInsertMode.ShiftRowDown)
                {
                    AssignExpr.Left = 1;
                    AssignExpr.Right = Core.FlxConsts.Max_Columns + 1;
                }

				if (CopyRange.Top <= CopyRange.Bottom && CopyRange.Top < CopyRange.Bottom) //If we copy just 1 row, it wil be top, bottom, so nothing is done.
				{
					int AssignInitCount = IsInt64 + CodeString.MyVidoop;
					// Whole-row mode inserts starting at column 1 instead of the current output
					// column.
					if (SummaryEvents == Core.TFlxInsertMode.ShiftRowDown) AssignInitCount = 1;

					ModFlags.InsertAndCopyRange(AssignExpr, ContentToShow + CodeString.CommitCountEnv, AssignInitCount, 1, SummaryEvents, Core.TRangeCopyMode.None);
					if (NoDataMarker.EmptyObjects != null)
					{
						// The tile grows by the inserted row count over the columns of the
						// inserted block.
						NoDataMarker.EmptyObjects.Locate(AssignExpr.RowCount, IsInt64 + CodeString.MyVidoop, IsInt64 + CodeString.MyVidoop + AssignExpr.ColCount - 1, CodeString.MyVidoop);
						NoDataMarker.EmptyObjects.SameAccess = NoDataMarker.EmptyObjects.SameAccess + AssignExpr.RowCount;
					}
				}
	
				LoadAssemblies(ModFlags, CodeString, TestFile, CopyRange);

				// Unlike the column branch, this copy also requires the range to start at row 1
				// and column 1 or later.
				if (CopyRange.Top <= CopyRange.Bottom && CopyRange.Left <= CopyRange.Right && CopyRange.Top > 0 && CopyRange.Left > 0)
				{
					ModFlags.InsertAndCopyRange((Core.TXlsCellRange) CopyRange, ContentToShow + CodeString.CommitCountEnv, IsInt64 + CodeString.MyVidoop, 1, Core.TFlxInsertMode.NoneDown, Core.TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, TestFile, TestFile.ActiveSheet);
				}
			}
		}

		/// <summary>
		/// Column formats are copied when the flag is set, or in whole-column mode when the source
		/// does not cover every row. Row settings are copied in the same way for whole-row mode and
		/// partial column coverage.
		/// </summary>
		private void LoadAssemblies(Core.ExcelFile TestFile, CopyState NewRangeStop, Core.ExcelFile SourceFile, Core.TXlsCellRange CopyRange)
		{
			if (AtLineStart || (SummaryEvents == Core.TFlxInsertMode.ShiftColRight && (CopyRange.Top > 1 || CopyRange.Bottom < Core.FlxConsts.Max_Rows + 1)))
                TestFile.CopyColFormats(SourceFile, SourceFile.ActiveSheet, CopyRange.Left, IsInt64 + NewRangeStop.MyVidoop, CopyRange.ColCount);

			if (ProviderPrompt || (SummaryEvents == Core.TFlxInsertMode.ShiftRowDown && (CopyRange.Left > 1 || CopyRange.Right < Core.FlxConsts.Max_Columns + 1)))
			for (int tr = CopyRange.Top; tr <= CopyRange.Bottom; tr++)
			{
				// Empty source rows are skipped, so their destination rows keep their current
				// height, options and format.
				if (SourceFile.IsEmptyRow(tr)) continue;
				// Rows map by offset from the range top. Source rows 5 to 7, with ContentToShow 10
				// and CommitCountEnv 0, land on rows 10 to 12.
				int row = tr - CopyRange.Top + ContentToShow + NewRangeStop.CommitCountEnv;
				TestFile.SetRowHeight(row, SourceFile.GetRowHeight(tr));
				TestFile.SetRowOptions(row, SourceFile.GetRowOptions(tr));
				int fmt = SourceFile.GetRowFormat(tr);
				if (fmt >= 0) 
				{
					// create a copy of the format, there may be issues otherwise. 
					Core.TFlxFormat f = SourceFile.GetFormat(fmt);
					// Automatic style choice is turned off on the fetched format before it is
					// added to the output workbook.
					f.LinkedStyle.AutomaticChoose = false;
					TestFile.SetRowFormat(row, TestFile.AddFormat(f));
				}
				// The last sheet row has no following row to pair with, so the keep-together call
				// is skipped there.
				if (row + 1 <= Core.FlxConsts.Max_Rows)
				{
					TestFile.KeepRowsTogether(row, row + 1, SourceFile.GetKeepRowsTogether(tr), true);
				}
			}
		}

	}
}
