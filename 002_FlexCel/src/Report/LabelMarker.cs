/*
 * Deletes a cell block, whole rows or whole columns from the workbook, on the active sheet or
 * across a span of sheets. It then passes the negative row or column count to the running command
 * and lowers that command's counters by the same amount.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal class LabelMarker: CommitInfo
	{
		internal LabelMarker(TOneCellValue op, ComposedCast type):base(op, type)
		{
		}

		internal override void ColumnName16(ExcelFile xls, NLogApiMerger options, Driver command)
		{
			int firstRow;
			int firstCol;
			int lastRow;
			int lastCol;
			PeekOrDefault(options, out firstRow, out firstCol, out lastRow, out lastCol);

			TFlxInsertMode i1;
			TXlsCellRange r;
			GetDeleteRange(firstRow, firstCol, lastRow, lastCol, out i1, out r);
			// Insert modes other than the four shift kinds give a null range, so nothing is
			// deleted.
			if (r == null) return;

			// A sheet span is used only when both bounds are positive; otherwise the overload that
			// takes no sheets is called.
			if (this.ItemProperty > 0 && this.IsDebuggable > 0)
				xls.DeleteRange(this.ItemProperty, this.IsDebuggable, r, i1);
			else
				xls.DeleteRange(r, i1);

			// Command bookkeeping is skipped when a sheet span is set and the active sheet falls
			// outside it. For example, deleting rows 5 to 7 in ShiftRowDown mode makes a
			// full-width range of r.RowCount rows, and ResultMessage drops by that count.
			if (!(this.ItemProperty > 0 && this.IsDebuggable > 0 && (this.ItemProperty > xls.ActiveSheet || this.IsDebuggable < xls.ActiveSheet))
				&& command != null && (this.AsBsonSymbol == TFlxInsertMode.ShiftRangeDown || this.AsBsonSymbol == TFlxInsertMode.ShiftRowDown))
			{
				command.GetSnapshot(-r.RowCount, this.ServiceClient + options.Worker, this.ServiceClient + options.Worker + r.ColCount, options.Worker);
				command.ResultMessage -= r.RowCount;
			}

			if (!(this.ItemProperty > 0 && this.IsDebuggable > 0 && (this.ItemProperty > xls.ActiveSheet || this.IsDebuggable < xls.ActiveSheet))
				&& command != null && (this.AsBsonSymbol == TFlxInsertMode.ShiftColRight || this.AsBsonSymbol == TFlxInsertMode.ShiftRangeRight))
			{
				command.DocumentBody(-r.ColCount, this.CommitSequence + options.Expand, this.CommitSequence + options.Expand + r.RowCount, options.Expand);
				command.PrimitiveType -= r.ColCount;
			}

		}

		/// <summary>
		/// Whole-row and whole-column modes become range shifts over a block that reaches one past
		/// the sheet's last column or row. Only the out mode changes; AsBsonSymbol keeps the
		/// original mode, which the caller checks.
		/// </summary>
		private void GetDeleteRange(int firstRow, int firstCol, int lastRow, int lastCol, out TFlxInsertMode originalMode, out TXlsCellRange range)
		{
			originalMode = this.AsBsonSymbol;

			switch(this.AsBsonSymbol)
			{
				case TFlxInsertMode.ShiftRowDown:
					originalMode = TFlxInsertMode.ShiftRangeDown;
					range = new TXlsCellRange(firstRow, 1, lastRow, FlxConsts.Max_Columns + 1);
					break;
				case TFlxInsertMode.ShiftColRight:
					originalMode = TFlxInsertMode.ShiftRangeRight;
					range = new TXlsCellRange(1, firstCol, FlxConsts.Max_Rows + 1, lastCol);
					break;
				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					range = new TXlsCellRange(firstRow, firstCol, lastRow, lastCol);
					break;
				default:
					range = null;
					break;
			}
		}
	}
}
