/*
 * Base for deferred actions that work on a range given by a cell value. The value is evaluated to
 * text and looked up as a named range, first on the active sheet and then as a global name. If no
 * name matches, the text is parsed as a one- or two-part cell reference. The resolved corners,
 * sheet span and absolute flags are kept in fields, and GetCoords maps them to output coordinates.
 * A RangeValue kept here is owned by the action and disposed with it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class TRangeAction : TDeferredAction, IDisposable
	{
		[FlexCel.Core.Borrower]
		protected TOneCellValue RangeValue;

		protected int Row2;
		
		protected int Col2;
		/// <summary>
		/// -1 means the active sheet; otherwise these are sheet indices, and TDeleteRange passes
		/// them to DeleteRange as the sheet span.
		/// </summary>
		protected int Sheet1;
		protected int Sheet2;

		protected bool Row1Absolute;
		protected bool Col1Absolute;
		protected bool Row2Absolute;
		protected bool Col2Absolute;

		internal TRangeAction(TOneCellValue cellValue, TBandType kind, int orderRow, int orderCol) : base(kind, 0, 0, orderRow, orderCol)
		{
			if (cellValue != null)
			{
				// A cell value holding a single constant entry is resolved once, here; any other
				// value is kept and resolved again on each run in GetCoords.
				if (cellValue.Count == 1 && cellValue[0].ValueType == TValueType.Const)
				{
					ResolveRange(cellValue);
				}
				else
				{
					this.RangeValue = cellValue;
				}
			}
		}

		protected void ResolveRange(TOneCellValue cellValue)
		{
			TReportValue state = new TReportValue();
			state.Xls = cellValue.Xls;
			cellValue.Evaluate(this.RowPos - 1, this.ColPos - 1, 0, 0, state);

			TXlsNamedRange nr = state.Xls.GetNamedRange(FlexCel.Core.ReactiveList.ValueToText(state.Value), -1, state.Xls.ActiveSheet);
			if (nr == null)
			{
				nr = state.Xls.GetNamedRange(FlexCel.Core.ReactiveList.ValueToText(state.Value), -1, 0);
			}

			if (nr != null)
			{
				this.FRow = nr.Top;
				this.FCol = nr.Left;
				this.Row2 = nr.Bottom;
				this.Col2 = nr.Right;
				// A named range on the active sheet leaves Sheet1 and Sheet2 at -1. Corners that
				// come from names are never treated as absolute.
				if (nr.SheetIndex != state.Xls.ActiveSheet)
				{
					Sheet1 = nr.SheetIndex;
					Sheet2 = nr.SheetIndex;
				}
				else
				{
					Sheet1 = -1;
					Sheet2 = -1;
				}
				Row1Absolute = false;
				Col1Absolute = false;
				Row2Absolute = false;
				Col2Absolute = false;
				return;
			}

			string[] refPart = FlexCel.Core.ReactiveList.ValueToText(state.Value).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
			// The text must split into one or two parts at the range separator, or ErrInvalidRef
			// is thrown. With one part, for example "B3", c is not replaced below, so both corners
			// become B3.
			if (refPart == null || refPart.Length != 2 && refPart.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FlexCel.Core.ReactiveList.ValueToText(state.Value));

			TCellAddress c = new TCellAddress(refPart[0]);
			if (c.Sheet == null || c.Sheet.Length == 0)
			{
				Sheet1 = -1;
			}
			else
			{
				Sheet1 = cellValue.Xls.GetSheetIndex(c.Sheet);
			}

			this.FRow = c.Row;
			this.FCol = c.Col;
			// Absolute parts are not moved by the shifts applied in GetCoords.
			Row1Absolute = c.RowAbsolute;
			Col1Absolute = c.ColAbsolute;
			if (refPart.Length > 1) c = new TCellAddress(refPart[1]);

			if (c.Sheet == null || c.Sheet.Length == 0)
			{
				Sheet2 = Sheet1;
			}
			else
			{
				Sheet2 = cellValue.Xls.GetSheetIndex(c.Sheet);
			}

			this.Row2 = c.Row;
			this.Col2 = c.Col;
			Row2Absolute = c.RowAbsolute;
			Col2Absolute = c.ColAbsolute;
		}

		protected void GetCoords(TWaitingCoords iteratedPaths, out int rowStart, out int colStart, out int rowEnd, out int colEnd)
		{
			if (RangeValue != null)
			{
				ResolveRange(RangeValue);
			}

			rowStart = FRow;
			if (!Row1Absolute)
			{
				rowStart += iteratedPaths.RowOffset;
				// Example: FRow 5, RowOffset 3 and RowsInMaster 6 give 8, which is past 6, so
				// adding InternalRows 4 gives 12. With RowsInMaster 10 the result stays 8.
				if (rowStart > iteratedPaths.RowsInMaster)
				{
					rowStart += iteratedPaths.InternalRows;
				}
			}

			rowEnd = this.Row2;
			if (!Row2Absolute)
			{
				rowEnd += iteratedPaths.RowOffset;
				if (rowEnd > iteratedPaths.RowsInMaster)
				{
					rowEnd += iteratedPaths.InternalRows;
				}
			}

			colStart = FCol;
			if (!Col1Absolute)
			{
				colStart += iteratedPaths.ColOffset;
				if (colStart > iteratedPaths.ColumnsInMaster)
				{
					colStart += iteratedPaths.InternalColumns;
				}
			}

			colEnd = this.Col2;
			if (!Col2Absolute)
			{
				colEnd += iteratedPaths.ColOffset;
				if (colEnd > iteratedPaths.ColumnsInMaster)
				{
					colEnd += iteratedPaths.InternalColumns;
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (RangeValue != null)
				{
					RangeValue.Dispose();
				}
				RangeValue = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
