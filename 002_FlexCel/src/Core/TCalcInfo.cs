/*
 * Carries one evaluation's context: the workbook, the calculating cell's sheet, row and column
 * with offsets, extra values, a status, a flag and Dates1904 taken from the workbook.
 */
namespace FlexCel.Core
{
	internal class TCalcInfo
	{
		#region Internal fields
		[Borrower]
		internal ExcelFile Xls;
		internal int SheetIndex;
		internal int Row;
		internal int Col;
		internal int ExtraInfo1;
		internal int ExtraInfo2;
		internal int RowOffset;
		internal int ColOffset;
		internal int Status;
		internal bool Flag;
		[Borrower]
		internal ParamModel Model;
		internal int Tag;
		internal bool Dates1904;
		#endregion

		#region Construction
		internal TCalcInfo(ExcelFile xls, int sheetIndex, int row, int col, int extraInfo1, int extraInfo2, int rowOffset, int colOffset, bool flag)
		{
			Xls = xls;
			SheetIndex = sheetIndex;
			Row = row;
			Col = col;
			ExtraInfo1 = extraInfo1;
			ExtraInfo2 = extraInfo2;
			RowOffset = rowOffset;
			ColOffset = colOffset;
			Status = 0;
			Flag = flag;
			// A null xls leaves Dates1904 false; Relocate reads it again whenever Xls changes.
			Dates1904 = xls != null && xls.OptionsDates1904;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// MemberwiseClone is shallow: Xls and Model stay shared with the original.
		/// </summary>
		internal TCalcInfo Copy()
		{
			return (TCalcInfo)this.MemberwiseClone();
		}
		
		/// <summary>
		/// Nothing is reported when Xls is null.
		/// </summary>
		internal void ReportUnsupported(TUnsupportedFormulaErrorType errorType, string funcName)
		{
			if (Xls!=null) Xls.GetTileBounds(errorType, funcName);
		}

		internal void Relocate(ExcelFile xls)
		{
			Xls = xls;
			Dates1904 = xls != null && xls.OptionsDates1904;
		}

		#endregion
	}

}
