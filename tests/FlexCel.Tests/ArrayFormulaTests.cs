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
	}
}
