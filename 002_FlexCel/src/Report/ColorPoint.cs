/*
 * Merges a cell range when the report writes the tag's cell. If RangeName is a template named
 * range (looked up for the active sheet, then with sheet 0), the corners are fixed at
 * construction. Otherwise RangeName becomes an expression that PercentEncode evaluates, trying the
 * result as a name and then as a cell reference. The corner fields are rewritten by each
 * evaluation and shifted by the offsets before merging.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ColorPoint: OAuthStrings
	{
		#region Variables
		private int FirstRow = 0;
		private int FirstCol = 0;
		private int LastRow = 0;
		private int LastCol = 0;
		readonly TOneCellValue RangeValue;
        #endregion Variables
		#region Ctor
		internal ColorPoint(ExcelFile Workbook, MouseHover Hover, PanoramaTile Tile, FlexCelReport FlxReport, string TagText, TOneCellValue CellValue, string RangeName):
			base(TagText, TValueType.MergeRange, -1)
		{
			if (!LoadNamedRange(Workbook, RangeName))
			{
				int Index = -1;
				RangeValue = AtomController.TestEndArray(RangeName, Workbook, Hover, Index, Tile, FlxReport);
			}
		}
        #endregion Ctor
        #region Private Methods
		private bool LoadNamedRange(ExcelFile Workbook, string RangeName)
		{
			TXlsNamedRange NamedRange = Workbook.GetNamedRange(RangeName, -1, Workbook.ActiveSheet);
			if (NamedRange == null)
				NamedRange = Workbook.GetNamedRange(RangeName, -1, 0);
			


			if (NamedRange != null)
			{
				FirstRow = NamedRange.Top;
				FirstCol = NamedRange.Left;
				LastRow = NamedRange.Bottom;
				LastCol = NamedRange.Right;
				return true;
			}
			return false;
		}
		#endregion Private Methods
		#region Overrides
		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Data)
		{
			if (RangeValue != null)
			{
				MvxStoreSetup Payload = new();
				// The expression is evaluated with zero offsets; only the merge below adds them.
				RangeValue.GetFakeEvents(Row, Col, 0, 0, Payload);
				string SName = FileInfoHelper.TestOneTwo(Payload.VarianceMask);


				if (Data.Chunks != null && !LoadNamedRange(Data.Chunks, SName))
				{
					// The text is split on the formula range separator. One part sets both corners
					// to the same address, two parts give the first and last corner, and any other
					// count raises an invalid reference error.
					string[] SplittedNames = SName.Split(new char[]{TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep)});
					if (SplittedNames == null || (SplittedNames.Length != 2 && SplittedNames.Length != 1))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRef, SName);

					TCellAddress CellAddress = new TCellAddress(SplittedNames[0]);
					FirstRow = CellAddress.Row;
					FirstCol = CellAddress.Col;
					if (SplittedNames.Length > 1) 
						CellAddress = new TCellAddress(SplittedNames[1]);
					LastRow = CellAddress.Row;
					LastCol = CellAddress.Col;
				}
			}

			if (Data.Chunks != null)
				Data.Chunks.MergeCells(FirstRow + RowOffset, FirstCol + ColOffset, LastRow + RowOffset, LastCol + ColOffset);

			
			base.PercentEncode(Row, Col, RowOffset, ColOffset, Data);
		}
		#endregion

    }
}
