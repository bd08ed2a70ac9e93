/*
 * Applies an include at one cell. It runs the included template into a new workbook and reads the
 * target range from it. It opens space in the output sheet, copies formats and then copies the
 * whole range in. The template's Processes mode picks the direction: ShiftColRight and
 * ShiftRangeRight work in columns, and every other mode works in rows. The inserted space is one
 * column or row smaller than the range, because the tag's own column or row already exists and
 * receives the final copy.
 */
#region Using directives

using System;
using FlexCel.Core;

#endregion

namespace FlexCel.Report {
#region StartHost
	/// <summary>
	/// Deal with Insert/Range commands on the template.
	/// </summary>
	internal class StartHost: DoubleParser //This class holds all the information for a $Insert Command.
	{
        private ReturnOrigin templateObj;
        private bool copyColFormats;
        private bool copyRowFormats;

        internal StartHost(ReturnOrigin templateObj, int row, int col, bool copyRowFormats, bool copyColFormats)
        : base(templateObj.Processes, row, col, row, col)
		{
            this.templateObj = templateObj;
            this.copyRowFormats = copyRowFormats;
            this.copyColFormats = copyColFormats;
		}

        /// <summary>
        /// Run is called on every invocation, so each insert copies from a freshly filled workbook.
        /// </summary>
        internal override void RemoveSection(ExcelFile xls, JoinCondition offsets, LastfmBase loop)
		{
			ExcelFile xls1 = templateObj.Run();

            TXlsNamedRange mainRange = xls1.GetNamedRange(templateObj.AuthorAge, -1);
            mainRange = ReturnOrigin.DoOneTimeSetUp(templateObj.AuthorAge, xls1, mainRange);
            if (mainRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, templateObj.AuthorAge);
            if (mainRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, templateObj.AuthorAge);
            xls1.ActiveSheet = mainRange.SheetIndex;

            if (VerticalOffset == TFlxInsertMode.ShiftColRight || VerticalOffset == TFlxInsertMode.ShiftRangeRight)
            {
                // A range one column narrower than the template. Example: Left 2 and Right 4
                // inserts columns 2 to 3, which is 2 columns, and then the final copy writes all 3
                // columns.
                TXlsCellRange whatToInsert = new TXlsCellRange(mainRange.Top, mainRange.Left, mainRange.Bottom, mainRange.Right - 1);
                if (VerticalOffset == TFlxInsertMode.ShiftColRight)
                {
                    //Only insert whole columns, no need to copy formats.
                    whatToInsert.Top = 1;
                    whatToInsert.Bottom = FlxConsts.Max_Rows + 1;
                }
                // Insertion happens only when the range spans more than one column; a single
                // column needs no new space.
                if (mainRange.Left <= mainRange.Right && mainRange.Left < mainRange.Right) //the first column is actually the template, just to copy the formats.
                {
                    int r = this.CodeSize + offsets.Users;
                    if (VerticalOffset == TFlxInsertMode.ShiftColRight) r = 1;
                    xls.InsertAndCopyRange(whatToInsert, r, this.IsSecondary + offsets.ServerLock, 1, VerticalOffset, TRangeCopyMode.None);

                    if (templateObj.ANSIBStr != null)
                    {
                        // The included template's loop is told about the inserted columns through
                        // Input7, and its UIntLogTable count grows by the same number.
                        templateObj.ANSIBStr.Input7(whatToInsert.ColCount, CodeSize + offsets.Users, CodeSize + offsets.Users + whatToInsert.RowCount - 1, offsets.Users);
                        templateObj.ANSIBStr.UIntLogTable += whatToInsert.ColCount;
                    }
                }
                CopyFormats(xls, offsets, xls1, mainRange);

                if (mainRange.Left <= mainRange.Right)
                {
                    // NoneRight writes over the space just opened without shifting any further.
                    xls.InsertAndCopyRange (mainRange, CodeSize + offsets.Users, IsSecondary + offsets.ServerLock, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, xls1, xls1.ActiveSheet);
                }

            }
			else
            {
                // The row case mirrors the column case: the range is one row shorter, and rows are
                // inserted only when Top is less than Bottom.
                TXlsCellRange whatToInsert = new TXlsCellRange(mainRange.Top, mainRange.Left, mainRange.Bottom - 1, mainRange.Right);
                if (VerticalOffset == TFlxInsertMode.ShiftRowDown)
                {
                    //Only insert whole rows, no need to copy formats.
                    whatToInsert.Left = 1;
                    whatToInsert.Right = FlxConsts.Max_Columns + 1;
                }
                if (mainRange.Top <= mainRange.Bottom && mainRange.Top < mainRange.Bottom) 
                {
                    int r = IsSecondary + offsets.ServerLock;
                    if (VerticalOffset == TFlxInsertMode.ShiftRowDown) r = 1;
                    xls.InsertAndCopyRange(whatToInsert, CodeSize + offsets.Users, r, 1, VerticalOffset, TRangeCopyMode.None);

                    if (templateObj.ANSIBStr != null)
                    {
                        templateObj.ANSIBStr.IsPrimType(whatToInsert.RowCount, IsSecondary + offsets.ServerLock, IsSecondary + offsets.ServerLock + whatToInsert.ColCount - 1, offsets.ServerLock);
                        templateObj.ANSIBStr.StringEmpty += whatToInsert.RowCount;
                    }
                }
                CopyFormats(xls, offsets, xls1, mainRange);

                // The final copy also requires positive Top and Left, which the column branch does
                // not check.
                if (mainRange.Top <= mainRange.Bottom && mainRange.Left <= mainRange.Right && mainRange.Top > 0 && mainRange.Left > 0)
                {
                    xls.InsertAndCopyRange(mainRange, CodeSize + offsets.Users, IsSecondary + offsets.ServerLock, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, xls1, xls1.ActiveSheet);
                }
            }
		}

        /// <summary>
        /// Column formats are copied when copyColFormats is set, or in ShiftColRight mode when the
        /// range does not span every row. The same rule applies to rows. Each non-empty template
        /// row i goes to output row i - Top + CodeSize + Users. Example: Top 3, CodeSize 10 and
        /// Users 2 send row 3 to row 12.
        /// </summary>
        private void CopyFormats(ExcelFile xls, JoinCondition offsets, ExcelFile mainWorkbook, TXlsCellRange ToInsert) //This code can be called after the insert or anywhere, as we are only copying cell formats and not values.
        {
            if (copyColFormats || VerticalOffset == TFlxInsertMode.ShiftColRight && (ToInsert.Top > 1 || ToInsert.Bottom < FlxConsts.Max_Rows + 1))
            {
                xls.CopyColFormats(mainWorkbook, mainWorkbook.ActiveSheet, ToInsert.Left, IsSecondary + offsets.ServerLock, ToInsert.ColCount);
            }

            if (copyRowFormats || VerticalOffset == TFlxInsertMode.ShiftRowDown && (ToInsert.Left > 1 || ToInsert.Right < FlxConsts.Max_Columns + 1))
            {
                // The last template row is included here.
                for (int i = ToInsert.Top; i <= ToInsert.Bottom; i++)
                {
                    if (!mainWorkbook.IsEmptyRow(i))
                    {
                        int newR = i - ToInsert.Top + CodeSize + offsets.Users;
                        xls.SetRowHeight(newR, mainWorkbook.GetRowHeight(i));
                        xls.SetRowOptions(newR, mainWorkbook.GetRowOptions(i));
                        int f = mainWorkbook.GetRowFormat(i);
                        if (f >= 0)
                        {
                            TFlxFormat format = mainWorkbook.GetFormat(f);
                            // The row format is added to the target file as a new format, with
                            // AutomaticChoose cleared on its linked style.
                            format.LinkedStyle.AutomaticChoose = false;
                            xls.SetRowFormat(newR, xls.AddFormat(format));
                        }
                        // Skipped on the last sheet row, because there is no following row to pair
                        // with it.
                        if (newR + 1 <= FlxConsts.Max_Rows) xls.KeepRowsTogether(newR, newR + 1, mainWorkbook.GetKeepRowsTogether(i), true);
                    }
                }
            }
        }
        
	}

	#endregion
}
