/*
 * Deletes a block of cells from the workbook and then shifts the report's pending source positions
 * to match. CacheMidpoints gets the block's bounds from TestPushTwice and lets WithMessage turn
 * the configured mode into a delete mode and range. It deletes that range and, when the active
 * sheet is affected, moves sourceFile rows or columns back by the deleted count.
 */
namespace FlexCel.Report
{
	#region Web
	internal class WebParameter:FactoryHelper
	{
		internal WebParameter(TOneCellValue selectedNodes, BenchEngine addressFamily):base(selectedNodes, addressFamily)
		{}

		internal override void CacheMidpoints(Core.ExcelFile xls, ErrorCodeProc destinationUri, SourceFile sourceFile)
		{
			int top1,left1,bottom1,right1;
			TestPushTwice(destinationUri, out top1,out left1,out bottom1,out right1);

			Core.TFlxInsertMode deleteMode;
			Core.TXlsCellRange deletedRange;
			WithMessage(top1,left1,bottom1,right1, out deleteMode, out deletedRange);
			
			// Modes other than the four handled in WithMessage build no range, so nothing is
			// deleted or shifted.
			if (deletedRange == null) return;

			// A non-positive value in either sheet bound selects the overload without sheet
			// numbers.
			if (Rsched <= 0 || EnumeratorType <= 0) xls.DeleteRange(deletedRange, deleteMode);
			else xls.DeleteRange(Rsched, EnumeratorType, deletedRange, deleteMode);
			
			// Positions shift only when no sheet bounds are set or the bounds include the active
			// sheet.
			if (Rsched <= 0 || EnumeratorType <= 0 || Rsched <= xls.ActiveSheet && EnumeratorType >= xls.ActiveSheet)
			{
				if (sourceFile != null)
				{
					if (IsBsonSymbol == Core.TFlxInsertMode.ShiftRangeDown || IsBsonSymbol == Core.TFlxInsertMode.ShiftRowDown)
					{
						sourceFile.HandleInclude(-deletedRange.RowCount, Finallyblock + destinationUri.ServiceUri, Finallyblock + destinationUri.ServiceUri + deletedRange.ColCount, destinationUri.ServiceUri);
						// Deleting 3 rows, for example, adds -3 here.
						sourceFile.LoopSym += -deletedRange.RowCount;
					}
					else if (IsBsonSymbol == Core.TFlxInsertMode.ShiftColRight || IsBsonSymbol == Core.TFlxInsertMode.ShiftRangeRight)
					{
						sourceFile.ReadForward(-deletedRange.ColCount, MarshalInfo + destinationUri.ExecutingJobs, MarshalInfo + destinationUri.ExecutingJobs + deletedRange.RowCount, destinationUri.ExecutingJobs);
						sourceFile.Scanners += -deletedRange.ColCount;
					}
				}
			}
		}

		private void WithMessage(int top1, int left1, int bottom1, int right1, out Core.TFlxInsertMode deleteMode, out Core.TXlsCellRange deletedRange)
		{
			deleteMode = IsBsonSymbol;
			deletedRange = null;
			switch (IsBsonSymbol)
			{
				case Core.TFlxInsertMode.ShiftRowDown:
					// Whole-row deletion becomes a downward range shift spanning every column.
					deleteMode = Core.TFlxInsertMode.ShiftRangeDown;
					deletedRange = new Core.TXlsCellRange(top1, 1, bottom1, Core.FlxConsts.Max_Columns + 1);
					break;

				case Core.TFlxInsertMode.ShiftColRight:
					deleteMode = Core.TFlxInsertMode.ShiftRangeRight;
					deletedRange = new Core.TXlsCellRange(1, left1, Core.FlxConsts.Max_Rows + 1, right1);
					break;
						
				case Core.TFlxInsertMode.ShiftRangeDown:
				case Core.TFlxInsertMode.ShiftRangeRight:
					deletedRange = new Core.TXlsCellRange(top1, left1, bottom1, right1);
					break;
			}
		}
	}
    #endregion
}
