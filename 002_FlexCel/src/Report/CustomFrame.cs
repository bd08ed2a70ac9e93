/*
 * Deletes a block of cells whose bounds come from the current context, and then moves the counters
 * in the supplied NameVariables back by the deleted size. ConvertLambda gets the bounds from
 * WriteStream and passes them to PutBlockImpl, which picks the delete mode and range from DataUri.
 * It then calls DeleteRange on the workbook.
 */
using FlexCel.Core;

namespace FlexCel.Report 
{
	internal class CustomFrame: OneSettings
	{
		internal CustomFrame(TOneCellValue parent, ExitCode code):
			base(parent, code)
		{}

		internal override void ConvertLambda(ExcelFile xls, LevelsEffect ctx, NameVariables id)
        {
            int row,col,row2,col2;
            WriteStream(ctx, out row, out col, out row2, out col2);
            TFlxInsertMode mode;
            TXlsCellRange range;
            PutBlockImpl(row, col, row2, col2, out mode, out range);

            // A null range means DataUri matched none of the four shift modes, so nothing is
            // deleted.
            if (range == null) return;

            // If either sheet bound is zero or less, the overload without sheet numbers is used;
            // otherwise sheets ElementName through AllOperations are passed.
            if (ElementName <= 0 || AllOperations <= 0) xls.DeleteRange(range, mode);
            else xls.DeleteRange(ElementName, AllOperations, range, mode);

            // The counters below are left alone when the active sheet lies outside that sheet
            // span.
            if (ElementName > 0 && AllOperations > 0 && (ElementName > xls.ActiveSheet || AllOperations < xls.ActiveSheet)) return;

            if (id != null)
            {
                if (DataUri == TFlxInsertMode.ShiftRangeDown || DataUri == TFlxInsertMode.ShiftRowDown)
                {
                    id.TestHexData(-range.RowCount, LabelToken + ctx.SourcePathVar, LabelToken + ctx.SourcePathVar + range.ColCount, ctx.SourcePathVar);
                    // Deleting rows pulls later content up, so deleting 3 rows subtracts 3 from
                    // Locker.
                    id.Locker += -range.RowCount;
                }
                else if (DataUri == TFlxInsertMode.ShiftColRight || DataUri == TFlxInsertMode.ShiftRangeRight)
                {
                    id.LoggerNameTest(-range.ColCount, KeyUpdates + ctx.IntResult, KeyUpdates + ctx.IntResult + range.RowCount, ctx.IntResult);
                    id.InitProvided += -range.ColCount;
                }
            }
        }

		private void PutBlockImpl(int row1, int col1, int row2, int col2, 
			out TFlxInsertMode newMode, out TXlsCellRange newRange)
		{
			newMode = DataUri;
			newRange = null;

			switch (DataUri)
			{ 
				case TFlxInsertMode.ShiftRowDown: 
					newMode = TFlxInsertMode.ShiftRangeDown;
					// A whole-row mode becomes a range delete spanning columns 1 to Max_Columns +
					// 1, so the full row width goes.
					newRange = new TXlsCellRange(row1, 1, row2, FlxConsts.Max_Columns + 1);
					break;

				case TFlxInsertMode.ShiftColRight: 
					newMode = TFlxInsertMode.ShiftRangeRight;
					newRange = new TXlsCellRange(1, col1, FlxConsts.Max_Rows + 1, col2);
					break;

				case TFlxInsertMode.ShiftRangeDown: case TFlxInsertMode.ShiftRangeRight:
					newRange = new TXlsCellRange(row1, col1, row2, col2);
					break;
			}
		}	
	}
}
