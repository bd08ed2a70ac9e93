/*
 * Inserts a named range from an included workbook at the step's position. DeleteStreams runs the
 * PoiInfo to get that workbook and activates the range's sheet. For a right or down mode it opens
 * space one column or row short of the range's width or height, copies column or row formats
 * through TestHourShift, and then copies the whole range over the target without further shifting.
 * The PoiInfo band, when present, grows by the inserted amount.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Represents an Insert XLS step.
	/// </summary>
	internal class TheVarExpr: BsonDocument
	{
		[Borrower]
		private readonly PoiInfo FPoiInfo;
		private readonly bool FCopyColFormats;
		private readonly bool FCopyRowFormats;

		/// <summary>
		/// Creates a new Insert XLS step.
		/// </summary>
		/// <param name="data">Workbook with the data to insert.</param>
		/// <param name="row">Row where the data will be inserted.</param>
		/// <param name="col">Column where the data will be inserted.</param>
        /// <param name="copyRowFormats">Indicates whether row formats will be copied or not.</param>
        /// <param name="copyColFormats">Indicates whether column formats will be copied or not.</param>
        internal TheVarExpr(PoiInfo data, int row, int col, bool copyRowFormats, bool copyColFormats)
            :
            base(data.AppliesTo, row, col, row, col)
		{
			FPoiInfo = data;
            FCopyRowFormats = copyRowFormats;
            FCopyColFormats = copyColFormats;
        }

		internal override void DeleteStreams(ExcelFile workbook, BadJob1 counters, SeatUnassigned row)
		{
			
			ExcelFile xlsData;
			xlsData = FPoiInfo.Run();

			TXlsNamedRange nrData = xlsData.GetNamedRange(FPoiInfo.ActiveDocument, -1);
            // An empty name stands for the whole active sheet of the included workbook.
            nrData = PoiInfo.GenerateSecret(FPoiInfo.ActiveDocument, xlsData, nrData);
			if (nrData == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FPoiInfo.ActiveDocument);
			if (nrData.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, FPoiInfo.ActiveDocument);
			xlsData.ActiveSheet = nrData.SheetIndex;


			if (DateTime1 == TFlxInsertMode.ShiftColRight || DateTime1 == TFlxInsertMode.ShiftRangeRight)
			{
				// The range's last column is left out of the insert; for example, columns 2..6
				// insert 4 columns, and all 5 are copied later at the target column.
				TXlsCellRange used = new TXlsCellRange(nrData.Top, nrData.Left, nrData.Bottom, nrData.Right - 1);

				if (DateTime1 == TFlxInsertMode.ShiftColRight)
				{
					// Whole-column mode inserts entire columns, so the rows span 1 to Max_Rows + 1
					// and the insert starts at row 1.
					used.Top = 1; 
					used.Bottom = FlxConsts.Max_Rows + 1;
				}

				// Only a range wider than one column opens new columns; a single column is copied
				// into place without inserting.
				if (nrData.Left <= nrData.Right && nrData.Left < nrData.Right)
				{
					int toWs = Booking + counters.SomeLocalTime;
					if (DateTime1 == TFlxInsertMode.ShiftColRight) toWs = 1;

					workbook.InsertAndCopyRange(used,  toWs, Hometown + counters.EventDeleted, 1, DateTime1, TRangeCopyMode.None);
					if (FPoiInfo.VnodeState != null)
					{
						FPoiInfo.VnodeState.IsInRole(used.ColCount, Booking + counters.SomeLocalTime, Booking  + counters.SomeLocalTime + used.RowCount - 1, counters.SomeLocalTime);
						FPoiInfo.VnodeState.Unaligned += used.ColCount;
					}
				}

				TestHourShift(workbook, counters, xlsData, nrData);

				// NoneRight copies the cells, including objects, without moving anything already
				// there.
				if (nrData.Left <= nrData.Right)
						workbook.InsertAndCopyRange(nrData, Booking + counters.SomeLocalTime, Hometown + counters.EventDeleted, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, xlsData, xlsData.ActiveSheet);
			}
			else
			{
				TXlsCellRange aux;
				// The same scheme applies downward: rows 3..7 insert 4 rows at the target row, and
				// the 5 source rows are then copied from that row.
				aux = new TXlsCellRange(nrData.Top, nrData.Left, nrData.Bottom - 1, nrData.Right);
				if (DateTime1 == TFlxInsertMode.ShiftRowDown)
				{
					aux.Left = 1; 
					aux.Right = FlxConsts.Max_Columns + 1;
				}

				if (nrData.Top <= nrData.Bottom && nrData.Top < nrData.Bottom)
				{
					int toCs = Hometown + counters.EventDeleted;
					if (DateTime1 == TFlxInsertMode.ShiftRowDown) toCs = 1;

					workbook.InsertAndCopyRange(aux, Booking + counters.SomeLocalTime, toCs, 1, DateTime1, TRangeCopyMode.None);
					if (FPoiInfo.VnodeState != null)
					{
						FPoiInfo.VnodeState.CreateOutput(aux.RowCount, Hometown + counters.EventDeleted, Hometown + counters.EventDeleted + aux.ColCount - 1, counters.EventDeleted);
						FPoiInfo.VnodeState.StartOver += aux.RowCount;
					}
				}

				TestHourShift(workbook, counters, xlsData, nrData);

				// The final copy needs a non-empty range with a positive top and left.
				if (nrData.Top <= nrData.Bottom && nrData.Left <= nrData.Right && nrData.Top > 0 && nrData.Left > 0)
					workbook.InsertAndCopyRange(nrData, Booking + counters.SomeLocalTime, Hometown + counters.EventDeleted, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, xlsData, xlsData.ActiveSheet);
			}

		}

        /// <summary>
        /// Copies column formats for the range's columns to the target column when asked, or when
        /// whole-column mode was used with a range not spanning all rows. Row heights, options and
        /// formats are copied the same way for each non-empty row.
        /// </summary>
        private void TestHourShift(ExcelFile wb, BadJob1 counters, ExcelFile dataWb, TXlsCellRange useRange)
        {
            if (FCopyColFormats || (DateTime1 == TFlxInsertMode.ShiftColRight && (useRange.Top > 1 || useRange.Bottom < FlxConsts.Max_Rows + 1)))
                wb.CopyColFormats(dataWb, dataWb.ActiveSheet, useRange.Left, Hometown + counters.EventDeleted, useRange.ColCount);

            if (FCopyRowFormats || (DateTime1 == TFlxInsertMode.ShiftRowDown && (useRange.Left > 1 || useRange.Right < FlxConsts.Max_Columns + 1)))
            {
                // Bottom included, so the last source row gets its height and format copied too.
                for (int i = useRange.Top; i <= useRange.Bottom; i++)
                {
                    if (!dataWb.IsEmptyRow(i))
                    {
                        // Rows map one to one from the range top: source row 5 of a range starting
                        // at 3, with Booking 10 and SomeLocalTime 2, lands on row 14.
                        int toRow = i - useRange.Top + Booking + counters.SomeLocalTime;
                        wb.SetRowHeight(toRow, dataWb.GetRowHeight(i));
                        wb.SetRowOptions(toRow, dataWb.GetRowOptions(i));
                        int fmt = dataWb.GetRowFormat(i);
                        if (fmt >= 0)
                        {
                            TFlxFormat rowFmt = dataWb.GetFormat(fmt);
                            // The copied format is marked non-automatic before it is added to the
                            // destination workbook.
                            rowFmt.LinkedStyle.AutomaticChoose = false;
                            wb.SetRowFormat(toRow, wb.AddFormat(rowFmt));
                        }
                        // Keep-together pairs a row with the next one, so it is skipped on the
                        // last sheet row.
                        if (toRow + 1 <= FlxConsts.Max_Rows)
                            wb.KeepRowsTogether(toRow, toRow + 1, dataWb.GetKeepRowsTogether(i), true);
                    }
                }
            }
        }
    }
}
