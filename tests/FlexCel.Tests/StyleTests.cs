/*
 * Sets cell, row, column and conditional formats through XlsFile, then checks them after saving
 * and reopening, mostly as xls, or after copying from another workbook. SaveAndOpen writes a
 * workbook to memory and opens the bytes in a new XlsFile. NPOI builds source files FlexCel then
 * opens, and reads saved xlsx styles apart from FlexCel. One test edits styles.xml inside the zip
 * to put a gradient into a differential format.
 */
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
				// Rewinds so Open reads the saved bytes from the start.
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
			// Accent2 darkened by a tint of -0.25; the tint read back is compared to 3 decimals.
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
				// NPOI reads the styles of the saved xlsx, so the number formats are checked by
				// id, apart from FlexCel's reader.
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
			// Two stops, red at 0 and blue at 1, at 45 degrees; after the xls round trip only the
			// pattern and the angle are checked.
			fmt.FillPattern.Gradient = new TExcelLinearGradient(new[] { new TGradientStop(0, TExcelColor.FromArgb(0xFF, 0, 0)), new TGradientStop(1, TExcelColor.FromArgb(0, 0, 0xFF)) }, 45);
			xls.SetCellValue(1, 1, "x", xls.AddFormat(fmt));
			TFlxFillPattern back = SaveAndOpen(xls, TFileFormats.Xls).GetCellVisibleFormatDef(1, 1).FillPattern;
			Assert.Equal(TFlxPatternStyle.Gradient, back.Pattern);
			Assert.Equal(45, ((TExcelLinearGradient)back.Gradient).RotationAngle);
		}

		[Fact]
		public void AGradientFillOfADifferentialFormatIsReadBackFromXls()
		{
			// The differential format of a conditional format, filled with a gradient in an xlsx file, is saved in an xls
			// DXF record; read back it had a solid pattern, which dropped the gradient's stops and left an empty solid fill.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("S");
			sheet.CreateRow(0).CreateCell(0).SetCellValue(5);
			NPOI.SS.UserModel.IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule("A1>0");
			// A red pattern fill gives the rule a fill element in the dxfs section of styles.xml,
			// which the edit below replaces.
			rule.CreatePatternFormatting().FillBackgroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1") }, rule);
			MemoryStream ms = new MemoryStream();
			// The second argument keeps ms open, so the zip below can edit the same bytes.
			wb.Write(ms, true);
			// Update mode with leaveOpen true edits the package in place and leaves ms readable
			// for XlsFile afterwards.
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				string xml;
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/styles.xml").Open())) xml = r.ReadToEnd();
				// The entry is deleted and created again, so the edited text replaces it whole.
				zip.GetEntry("xl/styles.xml").Delete();
				// Finds the first fill after "<dxfs". Everything from it to its "</fill>" (7
				// characters) is swapped for a 90-degree red-to-blue gradient.
				int fill = xml.IndexOf("<fill>", xml.IndexOf("<dxfs"));
				xml = xml.Substring(0, fill) + "<fill><gradientFill degree=\"90\"><stop position=\"0\"><color rgb=\"FFFF0000\"/></stop>"
					+ "<stop position=\"1\"><color rgb=\"FF0000FF\"/></stop></gradientFill></fill>" + xml.Substring(xml.IndexOf("</fill>", fill) + 7);
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/styles.xml").Open())) w.Write(xml);
			}
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			using (MemoryStream xlsx = new MemoryStream())
			{
				// A round trip through xls, then saved as xlsx, so the differential fill can be
				// read back as text.
				SaveAndOpen(xls, TFileFormats.Xls).Save(xlsx, TFileFormats.Xlsx);
				using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(new MemoryStream(xlsx.ToArray())))
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/styles.xml").Open()))
				{
					string styles = r.ReadToEnd();
					// The search starts at "<dxfs", so a gradient among the cell fills cannot
					// satisfy it.
					Assert.Contains("<gradientFill degree=\"90\"><stop position=\"0\"><color rgb=\"FFFF0000\" />", styles.Substring(styles.IndexOf("<dxfs")));
				}
			}
		}

		private static XlsFile WithRowAndColumnFormats(out int rowXf, out int colXf)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.AddFormat(new TFlxFormat { Format = "0.000" }); // so that the formats below have numbers another workbook lacks
			TFlxFormat big = xls.GetDefaultFormat;
			// 400 twentieths of a point is a 20-point font; the row gets this format and the
			// column an italic one.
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
			// Copies sheet 1 of source into the new workbook at sheet 1. The extra format in
			// source makes the format numbers differ, so the asserts read the formats through this
			// workbook's own indexes.
			xls.InsertAndCopySheets(1, 1, 1, source);
			// Makes the copied sheet the one GetRowFormat and GetColFormat read.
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
			// Copies source cell A1 of sheet 1 into A1 of this workbook with every part of the
			// cell.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 1, 1, 1), 1, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.All, source, 1);
			// The fill must come out as 0x123456 from the source palette, with full alpha, even
			// though this workbook's palette was never changed.
			Assert.Equal(unchecked((int)0xFF123456), xls.GetCellVisibleFormatDef(1, 1).FillPattern.FgColor.ToColor(xls).ToArgb());
		}
	}
}
