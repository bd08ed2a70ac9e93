/*
 * Merges a range of cells when this cell value is evaluated. The range comes from the tag text. If
 * the text names a named range (looked up first with the active sheet index, then with 0), its
 * bounds are stored once at construction. Otherwise the text is compiled into RangeFormula, which
 * is evaluated again each time. Its result is then resolved as a name, or split into one or two
 * cell addresses. The stored bounds are shifted by the row and column offsets before merging.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Account : ExplicitBlock
	{

	    private int FirstRow, FirstCol, LastRow, LastCol;
	    private TOneCellValue RangeFormula;

	    internal Account(ExcelFile xls, LeafOEM2 globals, MethodSpec dataSources, FlexCelReport report, string tagText, TOneCellValue parentValue, string rangeToMerge)
            : base(tagText, TValueType.MergeRange, -1)
		{
			// When the name resolves, RangeFormula stays null and EmitGetVar merges the fixed
			// bounds. Otherwise the bounds are computed at evaluation time.
			if (TryMerge(xls, rangeToMerge)) return;

			int position = -1;
            RangeFormula = JsonPosition.FromInt64(JsonPosition.GetManagedCopy(xls, new TRichString(rangeToMerge), ref position), xls, globals, position, dataSources, report);
		}

	    /// <summary>
	    /// Copies the named range's Top, Left, Bottom and Right into the bound fields and returns
	    /// true. When no name matches, it returns false and leaves the fields untouched.
	    /// </summary>
	    private bool TryMerge(ExcelFile xls, string rangeToMerge)
		{
			TXlsNamedRange nr = xls.GetNamedRange(rangeToMerge, -1, xls.ActiveSheet);
			if (nr == null) nr = xls.GetNamedRange(rangeToMerge, -1, 0);
			if (nr != null)
			{
				FirstRow = nr.Top;
				FirstCol = nr.Left;
				LastRow = nr.Bottom;
				LastCol = nr.Right;
				return true;
			}

			return false;
		}

		protected override void EmitGetVar(int row, int col, int rowOffset, int colOffset, MyLogger valueLog)
		{
			if (RangeFormula != null)
			{
				MyLogger rangeLog = new MyLogger();
				// The range formula is evaluated with zero offsets so the text names the template
				// range; the offsets are applied only to the merge itself.
				RangeFormula.TestQuery(row, col, 0, 0, rangeLog);
				string rangeToMerge = IntRect.RemoveAt(rangeLog.ObjectType);
				if (valueLog.PointerHover != null && !TryMerge(valueLog.PointerHover, rangeToMerge))
				{
					string[] range = rangeToMerge.Split(new char[]{TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep)});
					if (range == null || (range.Length != 2 && range.Length != 1)) 
						FlxMessages.ThrowException(FlxErr.ErrInvalidRef, rangeToMerge);

					TCellAddress addr = new TCellAddress(range[0]);

					FirstRow = addr.Row;
					FirstCol = addr.Col;

					// With a single address such as B2, addr is not replaced, so the first and
					// last corners are the same cell.
					if (range.Length > 1)
						addr = new TCellAddress(range[1]);

					LastRow = addr.Row;
					LastCol = addr.Col;
				}
			}
			// Merging happens only when the log carries a target workbook; the base evaluation
			// runs afterwards either way.
			if (valueLog.PointerHover != null) valueLog.PointerHover.MergeCells(FirstRow + rowOffset, FirstCol + colOffset,
				LastRow + rowOffset, LastCol + colOffset);

			base.EmitGetVar(row, col, rowOffset, colOffset, valueLog);
		}

	}
}
