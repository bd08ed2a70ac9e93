/*
 * Deletes the cells a band covers from the workbook and, when the active sheet is affected,
 * updates the given bounds for the removed rows or columns. TestTryCatch gets the band's corners
 * from AppendPrintTo, lets Invariants turn the inherited Values mode into a range and delete mode,
 * deletes on one sheet or a span of sheets, then adjusts bounds.
 */
using System.Drawing.Imaging;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using System.Drawing.Drawing2D;


namespace FlexCel.Report
{
	internal class MainPage : CecilLoader
    {
       #region Constructor
       internal MainPage(TOneCellValue cellValue, TimeReporter reporter): base(cellValue, reporter)
       {
       }
       #endregion
       #region Methods
       internal override void TestTryCatch(ExcelFile xls, InsertMessage band, MockRealm bounds)
        {
            int firstRow;
            int firstCol;
            int lastRow;
            int lastCol;

            AppendPrintTo(band, out firstRow, out firstCol, out lastRow, out lastCol);

            TFlxInsertMode insertMode;
            TXlsCellRange range;

            Invariants(firstRow, firstCol, lastRow, lastCol, out insertMode, out range);
            // Any mode other than the four shift modes leaves range null, so nothing is deleted.
            if (range == null) return;

            // A non-positive Sequence or ProjectImports means no sheet span, so the overload
            // without sheet numbers is used; otherwise sheets Sequence through ProjectImports are
            // cleared.
            if (Sequence <= 0 || ProjectImports <= 0)
			{
				xls.DeleteRange(range, insertMode);
			}
			else
			{
				xls.DeleteRange(Sequence, ProjectImports, range, insertMode);
			}

            // Since && binds tighter than ||, bounds change when there is no sheet span or the
            // active sheet lies inside it.
            if (Sequence <= 0 || ProjectImports <= 0 || Sequence <= xls.ActiveSheet && ProjectImports >= xls.ActiveSheet)
			{
                if (bounds!=null)
					if (Values == TFlxInsertMode.ShiftRangeDown || Values == TFlxInsertMode.ShiftRowDown)
					{
						// The row count is passed negated, so deleting 3 rows passes -3 and lowers
						// FrameFunc by 3.
						bounds.SetupDocuments(-range.RowCount, EndLine + band.ForceOneLine, EndLine + band.ForceOneLine + range.ColCount, band.ForceOneLine);
						bounds.FrameFunc += -range.RowCount;
					} 
					else if (Values == TFlxInsertMode.ShiftColRight || Values == TFlxInsertMode.ShiftRangeRight)
					{
						bounds.Inflate(-range.ColCount, HasMethods + band.Ambiguous, HasMethods + band.Ambiguous + range.RowCount, band.Ambiguous);
						bounds.BodyRole += -range.ColCount;
					}
			}
        }

        private void Invariants(int firstRow, int firstCol, int lastRow, int lastCol, out TFlxInsertMode insertMode, out TXlsCellRange range)
        {
            // insertMode keeps Values unless a whole-row or whole-column mode is rewritten below.
            insertMode = Values;
            range = null;

            switch (Values)
            {
                case TFlxInsertMode.ShiftRowDown:
                    insertMode = TFlxInsertMode.ShiftRangeDown;
                    // Whole rows become a range over columns 1 to Max_Columns + 1, deleted with
                    // ShiftRangeDown.
                    range = new TXlsCellRange(firstRow, 1, lastRow, FlxConsts.Max_Columns + 1);
                    break;

                case TFlxInsertMode.ShiftColRight:
                    insertMode = TFlxInsertMode.ShiftRangeRight;
                    range = new TXlsCellRange(1, firstCol, FlxConsts.Max_Rows + 1, lastCol);
                    break;

                case TFlxInsertMode.ShiftRangeDown:
                case TFlxInsertMode.ShiftRangeRight:
                    range = new TXlsCellRange(firstRow, firstCol, lastRow, lastCol);
                    break;
            }
        }
        #endregion
    }
}
