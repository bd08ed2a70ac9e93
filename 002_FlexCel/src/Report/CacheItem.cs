/*
 * Builds a value from the contents of another cell, named by an address with an optional sheet
 * prefix, and returns that parsed value unchanged at every evaluation. While IListInsert parses
 * the cell, it switches the active sheet and raises CurPtr.OutIdx as a nesting counter; afterwards
 * it restores the sheet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region CacheItem

	internal class CacheItem: MarshalInfo
	{
		readonly TOneCellValue Formula;

		internal CacheItem(string source, TOneCellValue sourceBarValue, TOneCellValue formula, int tagPos):
			base(source, TValueType.Equal, tagPos)
		{
			this.Formula = formula;
		}

		internal static CacheItem IListInsert(ExcelFile Workbook, FileActions CurPtr, int ptg, ConstantCast VariableCast, FlexCelReport report, string source, TOneCellValue sourceBarValue, TRichString fieldstr, int tagPos)
		{
			string fieldStr = fieldstr.ToString();
			int initSheet = Workbook.ActiveSheet;
			try
			{
				string externalName = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int refptg = fieldStr.IndexOf(externalName, StringComparison.Ordinal);
				if (refptg >= 0)
				{
					// Text before the external-reference token names the sheet, and the address
					// starts one character after the token.
					Workbook.ActiveSheetByName = fieldStr.Substring(0, refptg);
					fieldStr = fieldStr.Substring(refptg + 1);
				}
			
				TCellAddress cellAddress = new TCellAddress(fieldStr);

				// Past ExpressionRecursionLimit nested lookups the chain is treated as circular,
				// and the error names the upper-cased sheet and the cell.
				CurPtr.OutIdx++;
				if (CurPtr.OutIdx > report.ExpressionRecursionLimit)
				{
					string cell = Workbook.SheetName.ToUpperInvariant() + externalName + cellAddress.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, cell);
				}

				CacheItem ret = new CacheItem(source, sourceBarValue, Js1Exception.Schedule(Workbook.GetCellValue(cellAddress.Row, cellAddress.Col), Workbook, CurPtr, ptg, VariableCast, report), 
					tagPos);
				CurPtr.OutIdx--;
				return ret;
			}
			finally
			{
				// Done in finally, so a thrown error never leaves the workbook on the referenced
				// sheet.
				Workbook.ActiveSheet = initSheet;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (Formula != null) Formula.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void TraceTest(int row, int col, int rowOffset, int colOffset, CaseStatement state)
		{
			state.TakeWhile = Event3;
			Formula.LoadModules(row, col, rowOffset, colOffset, state);
		}


		/// <summary>
		/// Returns the same stored Formula for every position.
		/// </summary>
		internal override TOneCellValue OnClicked(int row, int col, int rowOffset, int colOffset, GuyWithService debug, int value)
		{
			return Formula;
		}
	}

	#endregion

}
