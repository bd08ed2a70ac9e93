/*
 * Places an included report's range into a sheet and deletes single-row and single-column cell
 * runs, adjusting each stored position by the offsets that a Joiner carries. Each ObjChain1
 * subclass implements ValidateFloat(xls, deleteInfo, bt). Stored rows gain HasFieldRVA and stored
 * columns gain NoSuchClient. The deleting classes also add Synchronized or Newobj once the shifted
 * row or column passes AppsReadonly or HInstance. After changing the sheet, each ValidateFloat
 * records the inserted or removed rows or columns on a BsonBinaryType, in its Fsync or
 * SourceBundle counter. CurvesEffect sorts ObjChain1 items by row, then by column.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;



namespace FlexCel.Report
    {
    class Joiner
        {
        internal int HasFieldRVA;
        internal int NoSuchClient;
        internal int Synchronized;
        internal int Newobj;
        internal int AppsReadonly;
        internal int HInstance;

        /// <summary>
        /// Stores the arguments as given, in constructor order, with no checks; negative or zero
        /// values pass through unchanged.
        /// </summary>
        internal Joiner(int rowOffset, int colOffset, int insertedRows, int insertedCols, int insertRow, int insertCol)
            {
            HasFieldRVA = rowOffset;
            NoSuchClient = colOffset;
            Synchronized = insertedRows;
            Newobj = insertedCols;
            AppsReadonly = insertRow;
            HInstance = insertCol;
            }
        }
    class CurvesEffect : IComparer<ObjChain1>
        {
        #region IComparer<ObjChain1> Members

        public int Compare(ObjChain1 a, ObjChain1 b)
            {
            // Nulls sort before any item, and two nulls compare equal.
            if (a == null)
                {
                if (b == null) return 0;
                return -1;
                }
            if (b == null) return 1;

            // BaseDeleteTask is the primary key and NewEventStatus breaks ties, so items ordered
            // (3,7), (4,1), (3,5) sort as (3,5), (3,7), (4,1).
            if(a.BaseDeleteTask != b.BaseDeleteTask)
                {
                return a.BaseDeleteTask.CompareTo(b.BaseDeleteTask);
                }

            return a.NewEventStatus.CompareTo(b.NewEventStatus);
            }

        #endregion
        }
    class ClassA : ObjChain1
        {
        [Borrower]
        private readonly MyObject includedReport;
        private readonly bool shiftColumns;
        private readonly bool shiftRows;
        /// <summary>
        /// The same row and column are passed twice to the base, along with the included report's
        /// insert mode.
        /// </summary>
        internal ClassA(MyObject includedReport, int baseDeleteTask, int newEventStatus, bool shiftRows, bool shiftColumns)
            :
            base(includedReport.UnknownSender, baseDeleteTask, newEventStatus, baseDeleteTask, newEventStatus)
            {
            this.includedReport = includedReport;
            this.shiftRows = shiftRows;
            this.shiftColumns = shiftColumns;
            }

        internal override void ValidateFloat(ExcelFile xls, Joiner deleteInfo, BsonBinaryType bt)
            {

			// Run() re-opens the stored bytes and executes the inner report, so every call
			// produces a fresh filled workbook.
			ExcelFile sxls = includedReport.Run();
            TXlsNamedRange range = sxls.GetNamedRange(includedReport.IsWildcard, -1);
            // With an empty name, the fallback covers the whole active sheet from cell (1,1), so a
            // null range only arises when a non-empty name is missing.
            range = MyObject.WithFallback(includedReport.IsWildcard, sxls, range);
            if (range == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, includedReport.IsWildcard);
            if (range.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, includedReport.IsWildcard);
            sxls.ActiveSheet = range.SheetIndex;

            // Only the two right-shifting modes take this branch; every other mode, including
            // ShiftRowDown, takes the row branch below.
            if(this.HasConstant == TFlxInsertMode.ShiftColRight || this.HasConstant == TFlxInsertMode.ShiftRangeRight)
            {
                // The blank area is one column narrower than the range: columns 2..5 give an
                // insert of columns 2..4, three columns.
                TXlsCellRange insertcout = new TXlsCellRange(range.Top, range.Left, range.Bottom, range.Right - 1);
				if(this.HasConstant == TFlxInsertMode.ShiftColRight)
				{
					// For ShiftColRight the insert spans every row, so entire columns move rather
					// than just the range's rows.
					insertcout.Top = 1;
					insertcout.Bottom = FlxConsts.Max_Rows + 1;
				}
				// This reduces to Left < Right, so a single-column range inserts nothing and
				// reports nothing to Threshold.
				if(range.Left <= range.Right && range.Left < range.Right)
                {
                    int baseDeleteTask = this.BaseDeleteTask + deleteInfo.HasFieldRVA;
                    // Whole-column inserts start at row 1 whatever the target row is.
                    if (this.HasConstant == TFlxInsertMode.ShiftColRight) baseDeleteTask = 1;

					xls.InsertAndCopyRange(insertcout, 
                        baseDeleteTask, 
                        this.NewEventStatus + deleteInfo.NoSuchClient, 
                        1, 
                        this.HasConstant, 
						TRangeCopyMode.None);
                    if(includedReport.Threshold != null)
                    {
                        // The nested report's counter is told how many columns were inserted, and
                        // over which rows, so positions it holds can be shifted.
                        includedReport.Threshold.ReadObjectId(insertcout.ColCount, this.BaseDeleteTask + deleteInfo.HasFieldRVA, this.BaseDeleteTask + deleteInfo.HasFieldRVA + insertcout.RowCount - 1, deleteInfo.HasFieldRVA);
                        includedReport.Threshold.Fsync += insertcout.ColCount;
                    }
                }

                // Formats are copied after the blank insert, so they land on the final row and
                // column positions before the content is pasted.
                CopyRowAndColumnFormats(xls, deleteInfo, sxls, range);

                if(range.Left <= range.Right)
                {
                    xls.InsertAndCopyRange(range, this.BaseDeleteTask + deleteInfo.HasFieldRVA, this.NewEventStatus + deleteInfo.NoSuchClient, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, sxls, sxls.ActiveSheet);
                }

            }
            else
            {
                // This mirrors the column case: rows 10..14 give a blank insert of rows 10..13,
                // four rows.
                TXlsCellRange insertcout = new TXlsCellRange(range.Top, range.Left, range.Bottom - 1, range.Right);
				if (this.HasConstant == TFlxInsertMode.ShiftRowDown)
				{
					insertcout.Left = 1;
					insertcout.Right = FlxConsts.Max_Columns + 1;
				}
                if(range.Top <= range.Bottom && range.Top < range.Bottom)
                {
                    int newEventStatus = this.NewEventStatus + deleteInfo.NoSuchClient;
					if (this.HasConstant == TFlxInsertMode.ShiftRowDown) newEventStatus = 1;
						
                    xls.InsertAndCopyRange(insertcout, 
                        this.BaseDeleteTask + deleteInfo.HasFieldRVA, 
                        newEventStatus, 
                        1, 
                        this.HasConstant, 
						TRangeCopyMode.None);
                    if(includedReport.Threshold != null)
                    {
                        includedReport.Threshold.TestPolygon3D(insertcout.RowCount, this.NewEventStatus + deleteInfo.NoSuchClient, this.NewEventStatus + deleteInfo.NoSuchClient + insertcout.ColCount - 1, deleteInfo.NoSuchClient);
                        includedReport.Threshold.SourceBundle += insertcout.RowCount;
                    }
                }

                CopyRowAndColumnFormats(xls, deleteInfo, sxls, range);

                // Unlike the column branch, this paste also needs Top and Left above zero, so a
                // range with row or column 0 is not pasted.
                if(range.Top <= range.Bottom && range.Left <= range.Right && range.Top > 0 && range.Left > 0)
                {
					xls.InsertAndCopyRange(range, this.BaseDeleteTask + deleteInfo.HasFieldRVA, this.NewEventStatus + deleteInfo.NoSuchClient, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, sxls, sxls.ActiveSheet);
                    }
            }
			}

        private void CopyRowAndColumnFormats(ExcelFile xls, Joiner deleteInfo, ExcelFile sxls, TXlsCellRange range)
            {
			// Column formats are copied when the column flag is set, or when a whole-column shift
			// comes from a range that does not itself span every row.
			if (this.shiftColumns || (this.HasConstant == TFlxInsertMode.ShiftColRight && (range.Top > 1 || range.Bottom < FlxConsts.Max_Rows + 1)))
            {
				xls.CopyColFormats(sxls, sxls.ActiveSheet, range.Left, this.NewEventStatus + deleteInfo.NoSuchClient, range.ColCount);
			}

			if (this.shiftRows || (this.HasConstant == TFlxInsertMode.ShiftRowDown && (range.Left > 1 || range.Right < FlxConsts.Max_Columns + 1)))
			{
                // The last row is included, so every row of the pasted range gets its height.
                for (int i = range.Top; i <= range.Bottom; i++)
                {
                    if (!sxls.IsEmptyRow(i))
                    {
						// Source rows map by their distance from range.Top: Top 10, BaseDeleteTask
						// 4 and HasFieldRVA 2 send source row 12 to row 8.
						int row = i - range.Top + this.BaseDeleteTask + deleteInfo.HasFieldRVA;
						xls.SetRowHeight(row, sxls.GetRowHeight(i));
						xls.SetRowOptions(row, sxls.GetRowOptions(i));
						int iFmt = sxls.GetRowFormat(i);
						if (iFmt >= 0)
						{
							TFlxFormat fmt = sxls.GetFormat(iFmt);
							// The automatic-style flag is cleared before the format is added to
							// the target workbook.
							fmt.LinkedStyle.AutomaticChoose = false;
							xls.SetRowFormat(row, xls.AddFormat(fmt));
						}
						// Keep-together links a row to the next one, so it is skipped on the
						// sheet's last row.
						if (row + 1 <= FlxConsts.Max_Rows)
						{
							xls.KeepRowsTogether(row, row + 1, sxls.GetKeepRowsTogether(i), true);
						}
                        }
                    }
                }
            }
        }
    /// <summary>
    /// Deletes one row's cells from a start column to IsExtension, moving the cells below upward.
    /// </summary>
    class WhileStatement : ObjChain1
        {
        internal int IsExtension;
        private readonly bool fullRow;
        internal WhileStatement(int row, int firstCol, int lastCol, int sortColumn)
            :
            base(NativeJob.Rankdir, row, firstCol, row, sortColumn)
            {
            this.IsExtension = lastCol;
            // A run spanning every column is flagged here, so its adjusted bounds are forced back
            // to the full row.
            this.fullRow = firstCol <= 1 && lastCol >= FlxConsts.MaxColCount;
            }

        internal override void ValidateFloat(ExcelFile xls, Joiner deleteInfo, BsonBinaryType bt)
            {
            int row = BaseDeleteTask;
            row += deleteInfo.HasFieldRVA;
            // Rows past the insertion point also move by the inserted count: BaseDeleteTask 10 and
            // HasFieldRVA 3 give 13, and with AppsReadonly 12 and Synchronized 5 the row becomes
            // 18.
            if (row > deleteInfo.AppsReadonly) row += deleteInfo.Synchronized;

            int firstCol = NewEventStatus;
            firstCol += deleteInfo.NoSuchClient;
            if (firstCol > deleteInfo.HInstance) firstCol += deleteInfo.Newobj;

            int lastCol = IsExtension;
            lastCol += deleteInfo.NoSuchClient;
            if (lastCol > deleteInfo.HInstance) lastCol += deleteInfo.Newobj;

            // Clamping keeps the deleted span inside valid columns after the offsets are applied.
            if (fullRow || firstCol < 1) firstCol = 1;
            if (fullRow || lastCol > FlxConsts.MaxColCount) lastCol = FlxConsts.MaxColCount;
            xls.DeleteRange(new TXlsCellRange(row, firstCol, row, lastCol), TFlxInsertMode.ShiftRangeDown);
            // The counter is told of one removed row, using the columns shifted only by
            // NoSuchClient, without the inserted-column adjustment.
            bt.TestPolygon3D(-1, NewEventStatus + deleteInfo.NoSuchClient, IsExtension + deleteInfo.NoSuchClient, deleteInfo.NoSuchClient);
            bt.SourceBundle--;
			}
        }
    /// <summary>
    /// Column version of the row deletion above: removes one column's cells from a start row to
    /// STXBUFFER, moving cells at the right leftward.
    /// </summary>
    class BlendConstant : ObjChain1
        {
        internal int STXBUFFER;
        private readonly bool fullColumn;
        internal BlendConstant(int col, int firstRow, int lastRow, int sortRow)
            :
            base(NativeJob.EventId1, firstRow, col, sortRow, col)
            {
            this.STXBUFFER = lastRow;
            this.fullColumn = firstRow <= 1 && lastRow >= FlxConsts.MaxRowCount;
            }

        internal override void ValidateFloat(ExcelFile xls, Joiner deleteInfo, BsonBinaryType bt)
            {
            int firstRow = BaseDeleteTask;
            firstRow += deleteInfo.HasFieldRVA;
            if (firstRow > deleteInfo.AppsReadonly) firstRow += deleteInfo.Synchronized;

            int lastRow = STXBUFFER;
            lastRow += deleteInfo.HasFieldRVA;
            if (lastRow > deleteInfo.AppsReadonly) lastRow += deleteInfo.Synchronized;

            int col = NewEventStatus;
            col += deleteInfo.NoSuchClient;
            if (col > deleteInfo.HInstance) col += deleteInfo.Newobj;

            if (fullColumn || firstRow < 1) firstRow = 1;
            if (fullColumn || lastRow > FlxConsts.MaxRowCount) lastRow = FlxConsts.MaxRowCount;
            xls.DeleteRange(new TXlsCellRange(firstRow, col, lastRow, col), TFlxInsertMode.ShiftRangeRight);
            // Mirrors the row case: one column removed over rows offset only by HasFieldRVA, and
            // Fsync drops by one.
            bt.ReadObjectId(-1, BaseDeleteTask + deleteInfo.HasFieldRVA, STXBUFFER + deleteInfo.HasFieldRVA, deleteInfo.HasFieldRVA);
            bt.Fsync--;
            }
        }
    }
