using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// Cell formats as a user sets them through XlsFile, read back after xls and xlsx saves.
	/// </summary>
	public class StyleTests
	{
		private static XlsFile SaveAndOpen(XlsFile xls, TFileFormats format)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, format);
				ms.Position = 0;
				XlsFile result = new XlsFile(true);
				result.Open(ms);
				return result;
			}
		}

		[Fact]
		public void AThemeColorOfAnXlsFileIsReadBack()
		{
			// The xls loader reads the theme color of a cell format extension before the file counts as open.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Color = TExcelColor.FromTheme(TThemeColor.Accent2, -0.25);
			xls.SetCellValue(1, 1, "x", xls.AddFormat(fmt));
			TExcelColor back = SaveAndOpen(xls, TFileFormats.Xls).GetCellVisibleFormatDef(1, 1).Font.Color;
			Assert.Equal(TThemeColor.Accent2, back.Theme);
			Assert.Equal(-0.25, back.Tint, 3);
		}

		[Fact]
		public void TheCommaAndCurrencyStylesOfANewWorkbookTakeTheirOwnFormats()
		{
			// "Comma [0]" is number format 41, "Currency [0]" 42 (the one with the currency sign).
			using (MemoryStream ms = new MemoryStream())
			{
				new XlsFile(1, TExcelFileFormat.v2019, true).Save(ms, TFileFormats.Xlsx);
				NPOI.XSSF.Model.StylesTable styles = new NPOI.XSSF.UserModel.XSSFWorkbook(new MemoryStream(ms.ToArray())).GetStylesSource();
				Assert.DoesNotContain("$", styles.GetNumberFormatAt(41));
				Assert.Contains("$", styles.GetNumberFormatAt(42));
			}
		}

		[Fact]
		public void AGradientFillOfAnXlsFileIsReadBackAsAGradient()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.FillPattern.Pattern = TFlxPatternStyle.Gradient;
			fmt.FillPattern.Gradient = new TExcelLinearGradient(new[] { new TGradientStop(0, TExcelColor.FromArgb(0xFF, 0, 0)), new TGradientStop(1, TExcelColor.FromArgb(0, 0, 0xFF)) }, 45);
			xls.SetCellValue(1, 1, "x", xls.AddFormat(fmt));
			TFlxFillPattern back = SaveAndOpen(xls, TFileFormats.Xls).GetCellVisibleFormatDef(1, 1).FillPattern;
			Assert.Equal(TFlxPatternStyle.Gradient, back.Pattern);
			Assert.Equal(45, ((TExcelLinearGradient)back.Gradient).RotationAngle);
		}

		private static XlsFile WithRowAndColumnFormats(out int rowXf, out int colXf)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.AddFormat(new TFlxFormat { Format = "0.000" }); // so that the formats below have numbers another workbook lacks
			TFlxFormat big = xls.GetDefaultFormat;
			big.Font.Size20 = 400;
			TFlxFormat italic = xls.GetDefaultFormat;
			italic.Font.Style = TFlxFontStyles.Italic;
			rowXf = xls.AddFormat(big);
			colXf = xls.AddFormat(italic);
			xls.SetRowFormat(2, rowXf);
			xls.SetRowHeight(2, 800);
			xls.SetColFormat(3, colXf);
			xls.SetColWidth(3, 5000);
			xls.SetCellValue(2, 1, 1.0);
			return xls;
		}

		[Fact]
		public void ASheetCopiedFromAnotherWorkbookKeepsItsRowAndColumnFormats()
		{
			XlsFile source = WithRowAndColumnFormats(out _, out _);
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.InsertAndCopySheets(1, 1, 1, source);
			xls.ActiveSheet = 1;
			Assert.Equal(400, xls.GetFormat(xls.GetRowFormat(2)).Font.Size20);
			Assert.Equal(TFlxFontStyles.Italic, xls.GetFormat(xls.GetColFormat(3)).Font.Style);
		}

		[Fact]
		public void ACellCopiedFromAnotherWorkbookKeepsAColorOfItsPalette()
		{
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			wb.GetCustomPalette().SetColorAtIndex(10, 0x12, 0x34, 0x56); // the red of the standard palette
			NPOI.SS.UserModel.ICellStyle style = wb.CreateCellStyle();
			style.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
			style.FillForegroundColor = 10;
			wb.CreateSheet("S").CreateRow(0).CreateCell(0).CellStyle = style;
			XlsFile source = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				source.Open(ms);
			}
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.InsertAndCopyRange(new TXlsCellRange(1, 1, 1, 1), 1, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.All, source, 1);
			Assert.Equal(unchecked((int)0xFF123456), xls.GetCellVisibleFormatDef(1, 1).FillPattern.FgColor.ToColor(xls).ToArgb());
		}
	}
}
