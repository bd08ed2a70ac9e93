/*
 * Places the cells of a nested report, taken from a CloudQueue, into a destination workbook.
 * VerifyReplace calls Run for a fresh copy of the nested result and finds its range again, or the
 * whole active sheet when the name is empty. It opens room according to CreatedForm, copies column
 * or row formatting through GetBlendOp and finally copies the cells. The two right-shifting modes
 * work on columns, and every other mode on rows.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class UsageVector : TimeOfDay
    {
        CloudQueue ConferenceCode;
		bool HeaderAlign;
		bool InternalHttp;

        internal UsageVector(CloudQueue NumberToTake, int Negate, int Counter1, bool SignReturnTo, bool ActionName)
			: base(NumberToTake.ThisParam, Negate, Counter1, Negate, Counter1)
		{
            ConferenceCode = NumberToTake;
		    InternalHttp = SignReturnTo;
		    HeaderAlign = ActionName;
		}

		internal override void VerifyReplace(ExcelFile Layouts, TTemplateShift Matching, LogOnModel NodeValue)
		{
			ExcelFile Artist = ConferenceCode.Run();
			TXlsNamedRange r = Artist.GetNamedRange(ConferenceCode.Detector, -1);
            r = CloudQueue.TestQuantize(ConferenceCode.Detector, Artist, r);
			if (r == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, ConferenceCode.Detector);
			if (r.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, ConferenceCode.Detector);

			Artist.ActiveSheet = r.SheetIndex;
			if (CreatedForm == TFlxInsertMode.ShiftColRight ||
				CreatedForm == TFlxInsertMode.ShiftRangeRight)
			{
			    // The inserted area is one column narrower than the nested range, so columns 3 to
			    // 6 insert 3 columns and a one-column range inserts none. ShiftColRight stretches
			    // the area to full height so that whole columns move.
			    TXlsCellRange DiskManager = new TXlsCellRange(r.Top, r.Left, r.Bottom, r.Right - 1);
				if (CreatedForm == TFlxInsertMode.ShiftColRight)
				{ //Update the whole col.
					DiskManager.Top = 1;
					DiskManager.Bottom = FlxConsts.Max_Rows + 1;
				}
				
				//Insert
				if (r.Left <= r.Right && r.Left < r.Right) 
				{

				    // Destination is the element's row and column plus the template offsets;
				    // ShiftColRight starts at row 1 because whole columns are inserted.
				    int insertRow = this.RangeValidator + Matching.TheFubuRequest;
					if (CreatedForm == TFlxInsertMode.ShiftColRight) insertRow = 1;
					
					Layouts.InsertAndCopyRange(DiskManager, insertRow, CachedFiles + Matching.Endregion, 1, CreatedForm, TRangeCopyMode.None);

					if (ConferenceCode.DecrementRole != null)
					{
						// The nested LogOnModel is told about the inserted columns, and its Writer
						// count grows by the same number.
						ConferenceCode.DecrementRole.OnActivated(DiskManager.ColCount, RangeValidator + Matching.TheFubuRequest, RangeValidator + Matching.TheFubuRequest + DiskManager.RowCount - 1, Matching.TheFubuRequest);
						ConferenceCode.DecrementRole.Writer += DiskManager.ColCount;
					}
				}

				//Update widths
				GetBlendOp(Layouts, Matching, Artist, r);

				//Add values
				if (r.Left <= r.Right)
				{
					Layouts.InsertAndCopyRange(r, RangeValidator +Matching.TheFubuRequest, CachedFiles + Matching.Endregion, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, Artist, Artist.ActiveSheet);
				}
			}
			else
			{
				// Mirrors the column branch: the area is one row shorter than the range, and
				// ShiftRowDown widens it to all columns and starts at column 1.
				TXlsCellRange DiskManager = new TXlsCellRange(r.Top, r.Left, r.Bottom - 1, r.Right); //We will update from row1 col1 to row2 col2 in the table.
				if (CreatedForm == TFlxInsertMode.ShiftRowDown)
				{
					DiskManager.Left = 1;
					DiskManager.Right = FlxConsts.Max_Columns + 1;
				}
				
				//Insert
				if (r.Top <= r.Bottom && r.Top < r.Bottom) 
				{

				    int insertCol = CachedFiles + Matching.Endregion;
					if (CreatedForm == TFlxInsertMode.ShiftRowDown)insertCol = 1;

					Layouts.InsertAndCopyRange(DiskManager, RangeValidator+Matching.TheFubuRequest, insertCol, 1, CreatedForm, TRangeCopyMode.None);

					if (ConferenceCode.DecrementRole != null)
					{
						ConferenceCode.DecrementRole.CreateMargin(DiskManager.RowCount, CachedFiles + Matching.Endregion, CachedFiles + Matching.Endregion + DiskManager.ColCount - 1, Matching.Endregion);
						ConferenceCode.DecrementRole.LazyGrid += DiskManager.RowCount;
					}

				}

				//Update widths
				GetBlendOp(Layouts, Matching, Artist, r);
				
				//Add values
				if (r.Top <= r.Bottom && r.Left <= r.Right && r.Top > 0 && r.Left > 0)
				{
					Layouts.InsertAndCopyRange(r, RangeValidator+Matching.TheFubuRequest, CachedFiles+Matching.Endregion, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, Artist, Artist.ActiveSheet);
				}
			}
		}

		private void GetBlendOp(ExcelFile MinimumValue, TTemplateShift OrderDate, ExcelFile Artist, TXlsCellRange PurgeStorage)
		{
			// Column formats are copied under HeaderAlign or when a ShiftColRight range is not
			// full height. Row heights, options, formats and keep-together flags are copied under
			// InternalHttp or when a ShiftRowDown range is not full width; empty nested rows are
			// skipped.
			if (HeaderAlign || CreatedForm == TFlxInsertMode.ShiftColRight && (PurgeStorage.Top > 1 || PurgeStorage.Bottom < FlxConsts.Max_Rows + 1))
			{
				MinimumValue.CopyColFormats(Artist, Artist.ActiveSheet, PurgeStorage.Left, CachedFiles + OrderDate.Endregion, PurgeStorage.ColCount);
			}

			if (InternalHttp || CreatedForm == TFlxInsertMode.ShiftRowDown && (PurgeStorage.Left > 1 || PurgeStorage.Right < FlxConsts.Max_Columns + 1))
			{
				// The last row is included.
				for (int i = PurgeStorage.Top; i <= PurgeStorage.Bottom; i++)
				{
					if (!Artist.IsEmptyRow(i))
					{
						// Example: nested top row 4, row 6, RangeValidator 10 and TheFubuRequest 2
						// give destination row 6-4+10+2 = 14.
						int destRow = i - PurgeStorage.Top + RangeValidator + OrderDate.TheFubuRequest;
						MinimumValue.SetRowHeight(destRow, Artist.GetRowHeight(i));
						MinimumValue.SetRowOptions(destRow, Artist.GetRowOptions(i));
						int fmtRow = Artist.GetRowFormat(i);
						if (fmtRow >=0)
						{
							TFlxFormat fmt = Artist.GetFormat(fmtRow);
							fmt.LinkedStyle.AutomaticChoose = false;
							MinimumValue.SetRowFormat(destRow, MinimumValue.AddFormat(fmt));
						}
						// Keep-together links a row with the next one, so the last sheet row is
						// skipped.
						if (destRow + 1 <= FlxConsts.Max_Rows) MinimumValue.KeepRowsTogether(destRow, destRow + 1, Artist.GetKeepRowsTogether(i), true);
					}
				}
			}
		}
	}
}
