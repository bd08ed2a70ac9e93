using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Formula text as a user writes it in a cell and reads it back, in memory and after an xlsx or xls save.
	/// </summary>
	public class FormulaTextTests
	{
		/// <summary>
		/// Saves into memory and opens the bytes in a new XlsFile, so a test reads only what the
		/// chosen format kept.
		/// </summary>
		private static XlsFile SaveAndOpen(XlsFile xls, TFileFormats format)
		{
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, format);
			// Rewinds, since writing leaves the stream at its end and Open must start at the first
			// byte.
			ms.Position = 0;
			XlsFile result = new XlsFile(true);
			result.Open(ms);
			return result;
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void AnIntersectionWithAnAbsoluteReferenceOnItsRightIsRead(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(2, 2, 7.0);
			// The space is the intersection operator: $A$1:$B$2 and $B$2:$C$3 share only B2, so
			// the sum is the 7 put there.
			xls.SetCellValue(1, 5, new TFormula("=SUM($A$1:$B$2 $B$2:$C$3)"));
			XlsFile back = SaveAndOpen(xls, format);
			back.Recalc();
			TFormula formula = (TFormula)back.GetCellValue(1, 5);
			Assert.Equal("=SUM($A$1:$B$2 $B$2:$C$3)", formula.Text);
			Assert.Equal(7.0, formula.Result);
		}

		[Fact]
		public void ACallWithAnErrorWhereItTakesARangeIsWrittenAsTheError()
		{
			// Which arguments must be ranges is told by their place in the call (0 the first): COUNTIF's range is the
			// first, SUMIFS's ranges the first and then every other one from the second. The place on the formula's stack
			// was given instead, and SUMIFS took its criteria for ranges.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TFormula("=1+COUNTIF(#N/A,1)"));
			xls.SetCellValue(2, 1, new TFormula("=SUMIFS(A5:A6,#N/A,1)"));
			xls.SetCellValue(3, 1, new TFormula("=SUMIFS(A5:A6,B5:B6,#N/A)"));
			// COUNTIF's range is place 0, so the error makes the whole call #N/A and only "1+"
			// remains.
			Assert.Equal("=1+#N/A", ((TFormula)xls.GetCellValue(1, 1)).Text);
			Assert.Equal("=#N/A", ((TFormula)xls.GetCellValue(2, 1)).Text);
			// Here #N/A is SUMIFS's first criteria, place 2 and no range, so the call stays as
			// typed.
			Assert.Equal("=SUMIFS(A5:A6,B5:B6,#N/A)", ((TFormula)xls.GetCellValue(3, 1)).Text);
		}

		[Fact]
		public void ARangeWhoseFirstCornerIsOutsideTheSheetIsNoReference()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// Rows count from 1: row 0 in "0:3" or "A0" is no cell, and the formula is refused.
			Assert.ThrowsAny<FlexCelException>(() => xls.SetCellValue(1, 1, new TFormula("=SUM(0:3)")));
			Assert.ThrowsAny<FlexCelException>(() => xls.SetCellValue(1, 1, new TFormula("=SUM(Sheet1!A0:B3)")));
		}

		[Fact]
		public void ASheetNamedLikeAnR1C1ReferenceIsQuoted()
		{
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 2;
			xls.SheetName = "R1C1";
			xls.ActiveSheet = 3;
			xls.SheetName = "C";
			xls.ActiveSheet = 1;
			xls.SetCellValue(1, 1, new TFormula("='R1C1'!A1+'C'!B2"));
			// Unquoted, "R1C1" and "C" could read as R1C1-style references, so the text after an
			// xlsx save must keep the quotes.
			Assert.Equal("='R1C1'!A1+'C'!B2", ((TFormula)SaveAndOpen(xls, TFileFormats.Xlsx).GetCellValue(1, 1)).Text);
		}

		[Fact]
		public void ANameDefinedAsRefErrorKeepsIt()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Sheet1");
			NPOI.SS.UserModel.IName name = wb.CreateName();
			name.NameName = "Broken";
			name.RefersToFormula = "#REF!";
			sheet.CreateRow(0).CreateCell(0).SetCellFormula("Broken");
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			ms.Position = 0;
			XlsFile xls = new XlsFile(true);
			xls.Open(ms);
			Assert.Equal("#REF!", xls.GetNamedRange(1).RangeFormula);
			XlsFile back = SaveAndOpen(xls, TFileFormats.Xls);
			back.Recalc();
			Assert.Equal("#REF!", back.GetNamedRange(1).RangeFormula);
			// A1 holds only the name, so after the xls round trip it evaluates to the name's
			// error.
			Assert.Equal(TFlxFormulaErrorValue.ErrRef, ((TFormula)back.GetCellValue(1, 1)).Result);
		}

		[Fact]
		public void ANameOfThisBookNamedWithItsBookNumberIsWrittenUnquoted()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			wb.CreateSheet("Sheet1").CreateRow(0).CreateCell(0).SetCellValue(5);
			NPOI.SS.UserModel.IName profit = wb.CreateName();
			profit.NameName = "Profit";
			profit.RefersToFormula = "Sheet1!$A$1";
			NPOI.SS.UserModel.IName bottom = wb.CreateName();
			bottom.NameName = "BottomLine";
			// "[0]" names this workbook, so BottomLine points at Profit of the same book.
			bottom.RefersToFormula = "[0]!Profit";
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			Assert.Equal("[0]!Profit", xls.GetNamedRange("BottomLine", 0).RangeFormula);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void AUnionIsReadWhereAnArrayIsExpected(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 2.0);
			xls.SetCellValue(1, 2, 5.0);
			// An array formula of one cell; (A1,B1) is a union where SUM expects an array: 2+5=7.
			xls.SetCellValue(3, 1, new TFormula("{=SUM((A1,B1))}", null, new TFormulaSpan(1, 1, true)));
			// MODE of 2, 5 and 5 is 5, the most frequent value.
			xls.SetCellValue(4, 1, new TFormula("=MODE((A1,B1,B1))"));
			XlsFile back = SaveAndOpen(xls, format);
			back.Recalc();
			Assert.Equal("{=SUM((A1,B1))}", ((TFormula)back.GetCellValue(3, 1)).Text);
			Assert.Equal(7.0, ((TFormula)back.GetCellValue(3, 1)).Result);
			Assert.Equal(5.0, ((TFormula)back.GetCellValue(4, 1)).Result);
		}
	}
}
