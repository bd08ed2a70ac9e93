/*
 * Deletes a range from the workbook for a report command. GetFreeMem turns the rectangle from
 * DrawShape into the range and shift mode for ExcelFile.DeleteRange, with whole-row and
 * whole-column modes becoming full-width or full-height ranges. The delete covers one range, or
 * the sheets from Variant11 to Multiline when both are positive. When the active sheet is
 * affected, the PullOperation is told how many rows or columns disappeared.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    /// <summary>
    /// Holds the information for a DeleteRange command.
    /// </summary>
    internal class PdbFileHeader : ExplainRequest
    {
        #region Ctor
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="range">Range to delete</param>
        /// <param name="shift">Direction to shift.</param>
        /// <param name="display">Visibility of the usermark after deleting the range.</param>
        /// <param name="ident">Deletion identification number.</param>
        internal PdbFileHeader(TOneCellValue range, CorDebugClass shift, int display, int ident)
            : base(range, shift, display, ident)
        {
        }
        #endregion



        #region Public Methods


        internal override void GetPermissions(FlexCel.Core.ExcelFile xls, VariableSlot State, PullOperation resize)
        {
			int r1, c1, r2, c2;
			DrawShape(State, out r1, out c1, out r2, out c2);

			FlexCel.Core.TFlxInsertMode insertMode;
			FlexCel.Core.TXlsCellRange outRange;
            GetFreeMem(r1, c1, r2, c2, out insertMode, out outRange);
	
			// A null range means the shift mode is none of the four handled ones, so nothing is
			// deleted.
			if (outRange == null) return;

			// A zero or negative sheet bound selects the single-range overload; otherwise the
			// range is deleted on sheets Variant11 through Multiline.
			if (Variant11 <= 0 || Multiline <= 0)
			{
				xls.DeleteRange(outRange, insertMode);
			}
			else
			{
				xls.DeleteRange(Variant11, Multiline, outRange, insertMode);
			}

			// Adjusts positions only when the active sheet was affected: either the single-range
			// overload ran, or the active sheet lies in the range, as with sheets 2 to 4 and
			// active sheet 3.
			if (Variant11 <= 0 || Multiline <= 0 || (Variant11 <= xls.ActiveSheet && Multiline >= xls.ActiveSheet))
			{
				if (resize != null)
				{
                    if (insertMode == TFlxInsertMode.ShiftRangeDown || insertMode == TFlxInsertMode.ShiftRowDown)
					{
						checked
						{
							// NewAlpha receives the negative row count and the column span that
							// starts at SetType plus ScrollExtent. For a range of 3 rows and 2
							// columns starting at column offset 5, that is -3 over columns 5 to 6,
							// and Subscription then drops by 3.
							resize.NewAlpha(-outRange.RowCount, SetType + State.ScrollExtent, SetType + State.ScrollExtent + outRange.ColCount - 1, State.ScrollExtent);
						}
						resize.Subscription = resize.Subscription + checked(-outRange.RowCount);
					}
					else if (insertMode == TFlxInsertMode.ShiftColRight || insertMode == TFlxInsertMode.ShiftRangeRight)
					{
						checked
						{
							// The column case mirrors the row case: the negative column count plus
							// the row span starting at TextBox plus ScrollViewer, after which
							// Exclamation drops by the same count.
							resize.MultipleTags(-outRange.ColCount, TextBox + State.ScrollViewer, TextBox + State.ScrollViewer + outRange.RowCount - 1, State.ScrollViewer);
						}
						resize.Exclamation = resize.Exclamation + checked(-outRange.ColCount);
					}
				}
			}
        }
		

		/// <summary>
		/// Whole-row and whole-column modes become range shifts over entire rows or columns. With
		/// r1=4 and r2=6, a row delete covers rows 4 to 6 across columns 1 to Max_Columns+1. Range
		/// modes keep the rectangle as given, and any other mode leaves outRange null.
		/// </summary>
		private void GetFreeMem(int r1, int c1, int r2, int c2, out FlexCel.Core.TFlxInsertMode insertMode, out FlexCel.Core.TXlsCellRange outRange)
		{
            insertMode = FontFamily;
            outRange = null;
			switch (FontFamily)
			{
                case TFlxInsertMode.ShiftRowDown:
                    insertMode = TFlxInsertMode.ShiftRangeDown;
                    outRange = new TXlsCellRange(r1, 1, r2, checked(FlxConsts.Max_Columns + 1)); 
					break;

                case TFlxInsertMode.ShiftColRight:
                    insertMode = TFlxInsertMode.ShiftRangeRight;
                    outRange = new TXlsCellRange(1, c1, checked(FlxConsts.Max_Rows + 1), c2); 
					break;

                case TFlxInsertMode.ShiftRangeDown:
                    outRange = new TXlsCellRange(r1, c1, r2, c2); 
					break;

                case TFlxInsertMode.ShiftRangeRight:
                    outRange = new TXlsCellRange(r1, c1, r2, c2); 
					break;
			}

		}

        #endregion
	}
}
