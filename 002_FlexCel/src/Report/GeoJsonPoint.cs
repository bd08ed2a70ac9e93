/*
 * Builds a node whose content is taken from another cell, named by a reference that may carry a
 * sheet prefix. Parse temporarily switches the active sheet to read that cell and always restores
 * it afterwards. While the referenced cell's text is parsed, a shared depth counter is raised so
 * that cells referring back to each other hit the recursion limit. Evaluation and AddFolder both
 * defer to the parsed content.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class GeoJsonPoint: NodeList
	{
		private readonly TOneCellValue value;
		
		internal GeoJsonPoint(string value, TOneCellValue condition, TOneCellValue isNull, int level): base(value, TValueType.Equal, level)
		{
			// Only the third argument is kept. Parse passes the parsed content of the referenced
			// cell there.
			this.value = isNull;
		}

		internal static GeoJsonPoint Parse(ExcelFile xls, RegExNode exNode, int level, CorpubPublish format, FlexCelReport report, string value, TOneCellValue condition, TRichString cell, int isNull)
		{
            string formula = cell.ToString();
			int currentSheet = xls.ActiveSheet;
			try
			{
				string sheetSeparator = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				// Text before the first sheet separator is treated as a sheet name and made
				// active; the remainder is parsed as the cell address.
				int i = formula.IndexOf(sheetSeparator, StringComparison.Ordinal);
				if (i >= 0)
				{
					xls.ActiveSheetByName = formula.Substring(0, i);
                    formula = formula.Substring(i + 1);
				}

				TCellAddress addr = new TCellAddress(formula);

                exNode.Reserved3++;
				// The circular-reference error names the target as the upper-cased sheet name, the
				// separator and the cell reference.
				if (exNode.Reserved3 > report.ExpressionRecursionLimit)
				{
					string name = xls.SheetName.ToUpperInvariant() + sheetSeparator + addr.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, name);
				}


                GeoJsonPoint res = new GeoJsonPoint(value, condition, MvxAppStart.GetStartOffset(xls.GetCellValue(addr.Row, addr.Col), xls, exNode, level, format, report), isNull);

				exNode.Reserved3--;
				return res;
			}
			finally
			{
				// Restores the original active sheet even when parsing or the recursion check
				// throws.
				xls.ActiveSheet = currentSheet;
			}
		}

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (value != null)value.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		protected override void MarkAsChanged(int row, int column, int level, int resultType2, IndexedNode runnersChilden)
		{
            runnersChilden.FindDuration = MultiPolygon;
			value.ToProper(row, column, level, resultType2, runnersChilden);
		}

		/// <summary>
		/// Returns the cell content parsed in Parse, whatever the arguments.
		/// </summary>
		internal override TOneCellValue AddFolder(int parent, int wv, int resultType, int debuglevel, NewTypeContext context, int expRecursionLevel)
		{
			return value;
		}
	}
}
