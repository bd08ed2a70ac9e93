/*
 * Turns a tag into a cell reference string written to the evaluation context. One or three
 * arguments name a named range, whose top-left cell is stored per sheet and can be made absolute
 * in row or column. Two arguments give a row and column offset from the cell being filled.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class FubuMode : Endpoint
    {
		private readonly int RowDelta = 0;
		private readonly int ColDelta = 0;

		/// <summary>
		/// Indexed by NameSheetIndex, with SheetCount + 1 slots; null in offset mode, which is how
		/// CtorNullStore tells the two modes apart.
		/// </summary>
		private readonly TCellAddress[] RangeRefs;	
		private readonly string RangeName = String.Empty;

		private readonly bool AbsRow = false;
		private readonly bool AbsCol = false;
		
		internal FubuMode(ExcelFile xls, TOneCellValue value, string qualifier, List<TRichString> args)
			: base (qualifier, TValueType.Ref, - 1)
		{

			if (args.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, qualifier);
			if (args.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, qualifier);


			if (args.Count == 1 || args.Count == 3)
			{
				RangeName = FlexCel.Core.ReturnSym.SendPlotPoints(args[0]);
				RangeRefs = new TCellAddress[xls.SheetCount + 1];
				bool found = false;
				// Every matching name is stored, so one name defined on several sheets fills
				// several slots; a later match for the same slot overwrites an earlier one.
				for (int i = 1; i <= xls.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = xls.GetNamedRange(i);
					if (String.Equals(RangeName, nr.Name, StringComparison.OrdinalIgnoreCase))
					{
						RangeRefs[nr.NameSheetIndex] = new TCellAddress(xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						found = true;
					}
				}
				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);

				if (args.Count == 3)
				{
					// Each flag must equal the true or false formula token after trimming,
					// ignoring case; anything else throws.
					string v1 = FlexCel.Core.ReturnSym.SendPlotPoints(args[1]).Trim();
					if (String.Equals(v1, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						AbsRow = true;
					}
					else if (!String.Equals(v1, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, v1, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					v1 = FlexCel.Core.ReturnSym.SendPlotPoints(args[2]).Trim();
					if (String.Equals(v1, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						AbsCol = true;
					}
					else if (!String.Equals(v1, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, v1, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
				}

				
			}
			if (args.Count == 2)
			{
				double dRows;
				if (!StatsStorage.AppendTo(FlexCel.Core.ReturnSym.SendPlotPoints(args[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out dRows))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.ReturnSym.SendPlotPoints(args[0]));
				
				// Floor rounds toward negative infinity, so 2.7 gives 2 and -1.5 gives -2.
				RowDelta = (int)Math.Floor(dRows);

				double dCols;
				if (!StatsStorage.AppendTo(FlexCel.Core.ReturnSym.SendPlotPoints(args[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out dCols))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.ReturnSym.SendPlotPoints(args[1]));


				ColDelta = (int)Math.Floor(dCols);
			}
		}

		protected override void CtorNullStore(int row, int col, int rowShift, int colShift, FieldGetter fiCtx)
		{
			fiCtx.Function = CurrentStatus;
			TCellAddress cr;
			if (RangeRefs == null)
			{
				// Example: row 4, rowShift 2, RowDelta -1 gives row 4 + 2 - 1 + 1 = 6.
				cr = new TCellAddress(row + rowShift + RowDelta + 1, col + colShift + ColDelta + 1);
			}
			else
			{
				TCellAddress baseRef = RangeRefs[fiCtx.ModeImpl.ActiveSheet];
				// Falls back to slot 0 when the active sheet has no entry of its own, and throws
				// if that slot is empty too.
				if (baseRef == null) baseRef = RangeRefs[0];
				if (baseRef == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName); 

				string sheet = String.Empty;
				// The sheet is written only when it differs from the current sheet, ignoring case,
				// so same-sheet references stay unqualified.
				if (!String.Equals(baseRef.Sheet, fiCtx.ModeImpl.SheetName, StringComparison.OrdinalIgnoreCase)) sheet = baseRef.Sheet;

				// An absolute row or column ignores the shift, so it keeps pointing at the range's
				// own cell as rows or columns move.
				int rowOffset = AbsRow ? 0 : rowShift;
				int colOffset = AbsCol ? 0 : colShift;
				cr = new TCellAddress(sheet, rowOffset + baseRef.Row, colOffset + baseRef.Col, AbsRow, AbsCol);
			}

			fiCtx.SatFactor = cr.CellRef;
		}
	}
}
