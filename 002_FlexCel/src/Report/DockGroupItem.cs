/*
 * Deletes a block of cells from the workbook and then shifts the offsets kept in OutputCount to
 * match. ParseBoolean gets the block's corners from SaveCompleted. GenerateArgs then turns
 * ILRanges into a range-based delete mode and a concrete range. ParseBoolean deletes that range on
 * the active sheet or on a span of sheets. It corrects OutputCount only when the active sheet was
 * part of the deletion.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.Report
{
    internal class DockGroupItem : WagePerson
    {
		#region Internal Methods
		internal DockGroupItem(TOneCellValue PhysicalPath, BecomeUnknown JobKey)
            : base(PhysicalPath, JobKey)
        {}

		internal override void ParseBoolean(ExcelFile IdHack, Validate IsExecuting, TRelationshipList OutputCount)
		{

			int _TopLeft_Row,_TopLeft_Col,_BottomRight_Row,_BottomRight_Col;
			SaveCompleted(IsExecuting,out _TopLeft_Row,out _TopLeft_Col,out _BottomRight_Row,out _BottomRight_Col);

			TFlxInsertMode _InsertMode;
			TXlsCellRange _Range;
			GenerateArgs(_TopLeft_Row,_TopLeft_Col,_BottomRight_Row,_BottomRight_Col,out _InsertMode, out _Range);

			// NoneDown, NoneRight and unknown modes leave _Range null, so nothing is deleted and
			// no offsets move.
			if (_Range == null) return;

			// Zero or negative sheet bounds mean only the active sheet is touched; otherwise the
			// overload is given the sheet span CodeEditor to LocalMarkD.
			if (CodeEditor <= 0 || LocalMarkD <= 0) IdHack.DeleteRange(_Range, _InsertMode);
			else IdHack.DeleteRange(CodeEditor, LocalMarkD, _Range, _InsertMode);

			// When a sheet span was given and the active sheet falls outside it, later rows and
			// columns on this sheet did not move, so OutputCount is left alone.
			if (CodeEditor > 0 && LocalMarkD > 0
				&& (CodeEditor > IdHack.ActiveSheet || LocalMarkD < IdHack.ActiveSheet)) return; //not in the same sheet we are working in.
			if (OutputCount == null) return;

			if (ILRanges == TFlxInsertMode.ShiftRangeDown || ILRanges == TFlxInsertMode.ShiftRowDown)
			{
				// Content after the range moved up by its row count: deleting rows 5 to 7 gives
				// RowCount 3, so -3 is applied and Pending drops by 3.
				OutputCount.PrintDecimal(- _Range.RowCount , CloseCount + IsExecuting.Filter1, CloseCount + IsExecuting.Filter1 + _Range.ColCount, IsExecuting.Filter1);                               
				OutputCount.Pending += - _Range.RowCount;
			}
			else if (ILRanges == TFlxInsertMode.ShiftColRight || ILRanges == TFlxInsertMode.ShiftRangeRight )
			{
				OutputCount.NoRulesTest(- _Range.ColCount, BuildingEngine + IsExecuting.DotNet4List, BuildingEngine + IsExecuting.DotNet4List + _Range.RowCount, IsExecuting.DotNet4List);
				OutputCount.MultipleStatus -= _Range.ColCount;
			}
		}

		private void GenerateArgs(int MapValue, int IsForwarder, int SeatName, int TableEndpoint, out TFlxInsertMode HttpResponse, out TXlsCellRange TextLength)
		{
			HttpResponse = ILRanges;
			TextLength = null;
			switch (ILRanges)
			{
				case TFlxInsertMode.NoneDown:
				case TFlxInsertMode.NoneRight:
					break;			
					
				case TFlxInsertMode.ShiftRowDown:
					// Whole rows become a range spanning columns 1 to Max_Columns+1, so one
					// range-shift delete covers the full row.
					HttpResponse = TFlxInsertMode.ShiftRangeDown;
					TextLength = new TXlsCellRange(MapValue, 1, SeatName, FlxConsts.Max_Columns+ 1);
					break;
				case TFlxInsertMode.ShiftColRight:
					HttpResponse = TFlxInsertMode.ShiftRangeRight;
					// Whole columns become a range spanning rows 1 to Max_Rows+1 in the same way.
					TextLength = new TXlsCellRange(1, IsForwarder, FlxConsts.Max_Rows+ 1, TableEndpoint);
					break;
				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					TextLength = new TXlsCellRange(MapValue, IsForwarder, SeatName, TableEndpoint);
					break;
				default:
					break;
			}

		}
		#endregion

    }
}
