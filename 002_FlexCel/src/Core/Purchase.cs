/*
 * Carries a workbook, several integers and flags for later use, with Poly2Idx caching the
 * workbook's 1904 date setting.
 */
#pragma warning disable 1591

namespace FlexCel.Core
{
	#region RelInfo
	internal class Purchase
	{
	    [Borrower] internal ExcelFile Thickness;
		internal int StatusUtil;
		internal int AllowContinue;
		internal int TypeForwarder;
		internal int PartitionAt;
		internal int Utf8NoPreamble;
		internal int Packed;
		internal int NoSpecInt;
		internal int TypeConverters;
		internal bool ProductFormula;
		internal bool Thens;
        [Borrower] internal BirthDate QueueNotFound;
		internal int AuthSvc;
		internal bool Poly2Idx;

		internal Purchase(ExcelFile Workbook, int FxInt, int FRw, int LiRw, int FxEx, int FLastCol, int Last0Col, int Last5Col, bool IsExcel)
		{
			Thickness = Workbook;
			StatusUtil = FxInt;
			AllowContinue = FRw;
			TypeForwarder = LiRw;
			PartitionAt = FxEx;
			Utf8NoPreamble = FLastCol;
			Packed = Last0Col;
			NoSpecInt = Last5Col;
			TypeConverters = 0;
			ProductFormula = IsExcel;
			// False for a null workbook; StackAnalysis refreshes it when the workbook is swapped
			// and needs a non-null workbook.
			Poly2Idx = Workbook != null && Workbook.OptionsDates1904;
		}

		internal Purchase TestParseDates()
		{
			// MemberwiseClone is shallow, so the copy shares the same ExcelFile and BirthDate
			// objects.
			return (Purchase)MemberwiseClone();
		}

		internal void WriteUInt16(TUnsupportedFormulaErrorType Errors, string S)
		{
			// Reports are dropped when no workbook is attached.
			if (Thickness != null) Thickness.ExampleWith(Errors, S);
		}

		internal void StackAnalysis(ExcelFile Workbook)
		{
			Thickness = Workbook;
			Poly2Idx = Workbook.OptionsDates1904;
		}
	}
	#endregion
}
