/*
 * These tests recalculate formulas in XlsFile and compare each result with what the function's
 * definition gives. Most tests go through Calc, which builds a new en-US workbook, fills column B,
 * writes the formula in D1, recalculates and returns the cached result. A few tests build their
 * own workbook so that cells can hold rich text.
 */
using System.Globalization;
using System.Threading;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>Text, date and information functions recalculated by XlsFile, checked against their definitions.</summary>
	public class TextAndDateFunctionTests
	{
		/// <summary>Evaluates formula in D1 of a new en-US workbook whose B column holds the given values ("=..." are formulas).</summary>
		private static object Calc(string formula, bool dates1904 = false, params string[] column)
		{
			CultureInfo saved = Thread.CurrentThread.CurrentCulture;
			// Parsing of number and date literals follows the current culture, so Calc fixes
			// en-US. The finally block restores the caller's culture even when a formula throws.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			try
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				xls.OptionsDates1904 = dates1904;
				for (int i = 0; i < column.Length; i++)
					xls.SetCellValue(i + 1, 2, column[i].StartsWith("=") ? new TFormula(column[i]) : (object)column[i]);
				xls.SetCellValue(1, 4, new TFormula(formula));
				// Result holds a value only after Recalc. Without this call, D1 would have no
				// computed value.
				xls.Recalc();
				return ((TFormula)xls.GetCellValue(1, 4)).Result;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void CodeReadsTheAnsiCodePageThatCharWrites()
		{
			// Under Mono the system's code page is UTF-8, where ÿ begins with byte 195 and € with 226.
			Assert.Equal(255.0, Calc("=CODE(CHAR(255))"));
			// The euro sign maps to 128 in the ANSI code page, the same page CHAR writes to.
			Assert.Equal(128.0, Calc("=CODE(\"€\")"));
		}

		[Fact]
		public void TimeCarriesSecondsIntoMinutesAndMinutesIntoHours()
		{
			// Sixty seconds carry into one minute, making 60 minutes, which carry into one hour:
			// 1/24.
			Assert.Equal(1 / 24.0, (double)Calc("=TIME(0,59,60)"), 12);
			// The carry reaches 24:00, and TIME keeps only the fraction of a day, so the result is
			// 0.
			Assert.Equal(0.0, Calc("=TIME(23,59,60)"));
		}

		[Fact]
		public void TextFormatsASerialInTheWorkbooksDateSystem()
		{
			// In the 1904 date system, serial 0 is 1 January 1904.
			Assert.Equal("1904-01-01", Calc("=TEXT(0,\"yyyy-mm-dd\")", true));
			Assert.Equal("2020-01-01", Calc("=TEXT(DATE(2020,1,1),\"yyyy-mm-dd\")", true));
		}

		[Fact]
		public void ACellOfRichTextIsItsTextToLookupsCriteriaAndIsText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TRichString("abc", new TRTFRun[] { new TRTFRun(0, 0), new TRTFRun(1, 1) }, xls));
			// The VLOOKUP with "ABC" finds "abc", so the match ignores case.
			string[] f = { "=COUNTIF(A1:A2,\"abc\")", "=VLOOKUP(\"ABC\",A1:A2,1,FALSE)", "=ISTEXT(A1)" };
			for (int i = 0; i < f.Length; i++) xls.SetCellValue(i + 1, 2, new TFormula(f[i]));
			xls.Recalc();
			Assert.Equal(new object[] { 1.0, "abc", true }, new[] { ((TFormula)xls.GetCellValue(1, 2)).Result, ((TFormula)xls.GetCellValue(2, 2)).Result, ((TFormula)xls.GetCellValue(3, 2)).Result });
		}

		[Fact]
		public void AnApproximateLookupFindsACellOfRichText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 2; r++) xls.SetCellValue(r, 1, new TRichString(r == 1 ? "abc" : "def", new TRTFRun[] { new TRTFRun(0, 0), new TRTFRun(1, 1) }, xls));
			// "dzz" sorts after "def", so the approximate match stops at row 2.
			xls.SetCellValue(1, 2, new TFormula("=MATCH(\"dzz\",A1:A2)"));
			xls.Recalc();
			Assert.Equal(2.0, ((TFormula)xls.GetCellValue(1, 2)).Result);
		}

		[Fact]
		public void TextJoinIgnoresTheEmptyTextOfACellInARange()
		{
			// B2 holds a formula whose result is the empty string.
			Assert.Equal("a,b", Calc("=TEXTJOIN(\",\",TRUE,B1:B3)", false, "a", "=\"\"", "b"));
			Assert.Equal("a,,b", Calc("=TEXTJOIN(\",\",FALSE,B1:B3)", false, "a", "=\"\"", "b"));
		}

		[Fact]
		public void TextJoinAndConcatJoinTheAreasOfAUnionInTheirOrder()
		{
			// The areas are read in the order they are written, B2:B3 first and then B1. The empty
			// second argument is passed over.
			Assert.Equal("b-c-a", Calc("=TEXTJOIN(\"-\",,(B2:B3,B1))", false, "a", "b", "c"));
			Assert.Equal("ca", Calc("=CONCAT((B3,B1))", false, "a", "b", "c"));
		}

		[Fact]
		public void TextJoinOverTheAreasOfAnIntersectionAddsNoDelimiterAtAnEnd()
		{
			// The intersection leaves B1 and B3, so "b" is skipped with no delimiter left for it.
			Assert.Equal("a-c", Calc("=TEXTJOIN(\"-\",FALSE,((B1,B3) B1:B3))", false, "a", "b", "c"));
		}

		[Fact]
		public void WeekdayGivesSundayAsANumberThatSumAdds()
		{
			// 45298 is Sunday 2024-01-07: 7 with return type 2, 6 with type 3; 45299 is the Monday after.
			Assert.Equal(8.0, Calc("=SUM(WEEKDAY({45298,45299},2))"));
			Assert.Equal(6.0, Calc("=SUM(WEEKDAY({45298,45299},3))"));
		}

		[Fact]
		public void DatedifMovesAnEndDayTheMonthLacksOn()
		{
			// "md" puts May 31 into April, "yd" Feb 29 2020 into 2019: both rolled over, not #NUM!.
			Assert.Equal(16.0, Calc("=DATEDIF(DATE(2020,4,15),DATE(2020,5,31),\"MD\")"));
			Assert.Equal(365.0, Calc("=DATEDIF(DATE(2018,3,1),DATE(2020,2,29),\"YD\")"));
		}

		[Fact]
		public void SecondRoundsAFractionOfASecond()
		{
			Assert.Equal(46.0, Calc("=SECOND(\"12:30:45.6\")"));
			Assert.Equal(45.0, Calc("=SECOND(\"12:30:45.4\")"));
		}

		[Fact]
		public void Days360DatedifAndIsoWeekNumGiveNumbersThatSumAddsFromAnArray()
		{
			// Each array element gives 60 days, which sum to 120.
			Assert.Equal(120.0, Calc("=SUM(IF({TRUE,TRUE},DAYS360(DATE(2024,1,1),DATE(2024,3,1))))"));
			Assert.Equal(4.0, Calc("=SUM(IF({TRUE,TRUE},DATEDIF(DATE(2018,3,1),DATE(2020,3,1),\"Y\")))"));
			// 45298 is in ISO week 1, so the two elements sum to 2.
			Assert.Equal(2.0, Calc("=SUM(IF({TRUE,TRUE},ISOWEEKNUM(45298)))"));
		}

		[Fact]
		public void FindUnicodeArabicAndNumberValueGiveNumbersThatCountAndSumTakeFromAnArray()
		{
			// ARABIC("") and NUMBERVALUE("") both give 0, a number that COUNT counts.
			Assert.Equal(4.0, Calc("=COUNT(CHOOSE({1,2,3,4},FIND(\"b\",\"abc\"),UNICODE(\"A\"),ARABIC(\"\"),NUMBERVALUE(\"\")))"));
			// FIND gives 2 and UNICODE gives 65, which sum to 67.
			Assert.Equal(67.0, Calc("=SUM(CHOOSE({1,2},FIND(\"b\",\"abc\"),UNICODE(\"A\")))"));
		}

		[Fact]
		public void TypeNAndCellGiveNumbersThatSumAddsFromAnArray()
		{
			// TYPE gives 2 for text, N(TRUE) gives 1, and the three results sum to 4.
			Assert.Equal(4.0, Calc("=SUM(CHOOSE({1,2,3},TYPE(\"a\"),N(TRUE),CELL(\"protect\",B1)))"));
		}

		[Fact]
		public void WorkdaysAndIsoWeeksReachTheLastDayOfYear9999()
		{
			Assert.Equal(23.0, Calc("=NETWORKDAYS(DATE(9999,12,1),DATE(9999,12,31))"));
			// Serial 2958465 is 31 December 9999, the 22nd workday after 1 December. One more
			// workday would pass it, which gives #NUM!.
			Assert.Equal(2958465.0, Calc("=WORKDAY(DATE(9999,12,1),22)"));
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, Calc("=WORKDAY(DATE(9999,12,31),1)"));
			Assert.Equal(52.0, Calc("=ISOWEEKNUM(DATE(9999,12,31))"));
		}

		[Fact]
		public void TextBeforeAndAfterCountingFromTheEndCutAtTheWholeDelimiter()
		{
			Assert.Equal("a--b", Calc("=TEXTBEFORE(\"a--b--c\",\"--\",-1)"));
			Assert.Equal("c", Calc("=TEXTAFTER(\"a--b--c\",\"--\",-1)"));
		}

		[Fact]
		public void TextSplitIgnoringEmptyValuesAddsNoColumnOrRowForAdjacentDelimiters()
		{
			// "a,," gives "a" and two empty values. The empty values are ignored, which leaves one
			// column.
			Assert.Equal(1.0, Calc("=COLUMNS(TEXTSPLIT(\"a,,\",\",\",,TRUE))"));
			Assert.Equal(1.0, Calc("=ROWS(TEXTSPLIT(\"a;,\",\",\",\";\",TRUE))"));
			Assert.Equal("b", Calc("=INDEX(TEXTSPLIT(\"a;,b\",\",\",\";\",TRUE),2,1)"));
			// When every value is empty, nothing remains, and the result is a calculation error.
			Assert.Equal(TFlxFormulaErrorValue.ErrCalc, Calc("=TEXTSPLIT(\",,\",\",\",,TRUE)"));
		}

		[Fact]
		public void ReptOfMoreThan32767CharactersIsAValueError()
		{
			// Repeating "abc" 11000 times gives 33000 characters, which is past the 32767 limit.
			Assert.Equal(TFlxFormulaErrorValue.ErrValue, Calc("=LEN(REPT(\"abc\",11000))"));
			Assert.Equal(32767.0, Calc("=LEN(REPT(\"a\",32767))"));
		}

		[Fact]
		public void TextJoinKeepingEmptyValuesPutsADelimiterBeforeEveryValueAfterTheFirst()
		{
			// An empty first value is still joined, so the delimiter comes first.
			Assert.Equal("-a", Calc("=TEXTJOIN(\"-\",FALSE,\"\",\"a\")"));
			// The array of delimiters is used in turn: "-" and then "+".
			Assert.Equal("-a+b", Calc("=TEXTJOIN({\"-\",\"+\"},FALSE,\"\",\"a\",\"b\")"));
		}
	}
}
