using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Arrays in formulas recalculated by XlsFile: array formulas of one cell and of a range, and arrays inside
	/// ordinary formulas.
	/// </summary>
	public class ArrayFormulaTests
	{
		/// <summary>Evaluates each formula ("{=...}" as an array formula of one cell) in a sheet whose A1:A5 hold 1..5
		/// and B1:B5 10..50.</summary>
		private static object[] Calc(params string[] formulas)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 5; r++) { xls.SetCellValue(r, 1, (double)r); xls.SetCellValue(r, 2, r * 10.0); }
			for (int i = 0; i < formulas.Length; i++)
				xls.SetCellValue(10 + i, 4, formulas[i][0] == '{' ? new TFormula(formulas[i], null, new TFormulaSpan(1, 1, true)) : new TFormula(formulas[i]));
			xls.Recalc();
			object[] results = new object[formulas.Length];
			for (int i = 0; i < formulas.Length; i++) results[i] = ((TFormula)xls.GetCellValue(10 + i, 4)).Result;
			return results;
		}

		[Fact]
		public void AnIfWithoutAFalseBranchGivesItsArrayToAFunctionThatTakesAReference()
		{
			// IF(A1:A5>2,B1:B5) is {FALSE;FALSE;30;40;50}: INDEX, MATCH and ROWS read it as that array.
			Assert.Equal(new object[] { 40.0, 4.0, 5.0 },
				Calc("{=INDEX(IF(A1:A5>2,B1:B5),4)}", "{=MATCH(40,IF(A1:A5>2,B1:B5),0)}", "{=ROWS(IF(A1:A5>2,B1:B5))}"));
		}

		[Fact]
		public void AFunctionOfOneNumberTakenAsAnArrayGivesOneResultPerItem()
		{
			// Serials 101..105 are Tuesday..Saturday (3..7); WEEKDAY with its one argument works item by item.
			Assert.Equal(new object[] { 25.0, 25.0 }, Calc("{=SUM(WEEKDAY(A1:A5+100))}", "=SUMPRODUCT(WEEKDAY(A1:A5+100))"));
		}

		[Fact]
		public void AggregatesPercentilesOverAnArrayLeaveItsErrorsOutWhenTheOptionSaysSo()
		{
			// A1:A5/(A1:A5>3) is {#DIV/0!;...;4;5}: option 6 leaves the errors out; PERCENTILE itself stops at one.
			Assert.Equal(new object[] { 5.0, 4.5, TFlxFormulaErrorValue.ErrDiv0 }, Calc("{=AGGREGATE(16,6,A1:A5/(A1:A5>3),1)}",
				"{=AGGREGATE(18,6,A1:A5/(A1:A5>3),0.5)}", "{=PERCENTILE(A1:A5/(A1:A5>3),1)}"));
		}

		[Fact]
		public void RowAndColumnWithoutAReferenceInAnArrayOfCellsGiveTheRowsAndColumnsOfTheArray()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(3, 2, new TFormula("{=ROW()*10+COLUMN()}", null, new TFormulaSpan(2, 2, true)));
			xls.Recalc();
			Assert.Equal(new object[] { 32.0, 33.0, 42.0, 43.0 }, new object[] { ((TFormula)xls.GetCellValue(3, 2)).Result,
				((TFormula)xls.GetCellValue(3, 3)).Result, ((TFormula)xls.GetCellValue(4, 2)).Result, ((TFormula)xls.GetCellValue(4, 3)).Result });
		}

		[Fact]
		public void ToColOfARangeReadsItsCellsRowByRowOrColumnByColumn()
		{
			Assert.Equal(new object[] { 10.0, 2.0 }, Calc("=INDEX(TOCOL(A1:B5),2)", "=INDEX(TOCOL(A1:B5,,TRUE),2)"));
		}

		[Fact]
		public void TakeOrDropLeavingNothingIsAnEmptyArrayError()
		{
			// Excel's TAKE and DROP: an empty result is #CALC!.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrCalc, TFlxFormulaErrorValue.ErrCalc }, Calc("=TAKE(A1:A5,0)", "=DROP(A1:B5,,2)"));
		}

		[Fact]
		public void TheVarianceOfAComputedArrayLeavesOutItsLogicals()
		{
			// IF(A1:A5>2,B1:B5) is {FALSE;FALSE;30;40;50}: the logicals are left out.
			Assert.Equal(100.0, Calc("{=VAR(IF(A1:A5>2,B1:B5))}")[0]);
		}

		[Fact]
		public void FrequencyCountsAComputedArray()
		{
			// {FALSE;FALSE;30;40;50} into the bins 35 and 45: 1, 1, 1.
			Assert.Equal(3.0, Calc("{=SUM(FREQUENCY(IF(A1:A5>2,B1:B5),{35,45}))}")[0]);
		}

		[Fact]
		public void UniqueKeepsANumberAndALogicalApartEvenWhenTheyHashAlike()
		{
			// 0 and FALSE are two values for UNIQUE, as in Excel, although both hash as 0.
			Assert.Equal(new object[] { 2.0, false }, Calc("=ROWS(UNIQUE({0;FALSE}))", "=INDEX(UNIQUE({0;FALSE}),2)"));
		}

		[Fact]
		public void SwitchAndIfsOverAnArrayKeepTheErrorOfAnItem()
		{
			// 1/{1,0,1} is {1;#DIV/0!;1}: its second item gives #DIV/0!, as SWITCH and IFS of that one value do.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrDiv0, TFlxFormulaErrorValue.ErrDiv0 },
				Calc("=INDEX(SWITCH(1/{1,0,1},1,\"one\",\"other\"),2)", "=INDEX(IFS(1/{1,0,1}>0,\"yes\",TRUE,\"no\"),2)"));
		}

		[Fact]
		public void TheDefaultOfSwitchIsAReferenceAsItsMatchedResultsAre()
		{
			// No case matches 2, so SWITCH gives its default B1:B3: SUM adds it, OFFSET moves it to B2:B4.
			Assert.Equal(new object[] { 60.0, 90.0 }, Calc("=SUM(SWITCH(2,1,A1:A3,B1:B3))", "=SUM(OFFSET(SWITCH(2,1,A1:A3,B1:B3),1,0))"));
		}

		[Fact]
		public void AWrapCountAsLongAsTheVectorOrLongerMakesOneLinePaddedToThatCount()
		{
			// A1:A3 is a column: WRAPROWS lays it out as a row, WRAPCOLS lays the row {1,2,3} out as a column.
			Assert.Equal(new object[] { 3.0, 3.0, 0.0 },
				Calc("=COLUMNS(WRAPROWS(A1:A3,3))", "=ROWS(WRAPCOLS({1,2,3},3))", "=INDEX(WRAPROWS(A1:A3,5,0),1,5)"));
		}
	}
}
