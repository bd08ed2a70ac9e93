/*
 * Checks XlsFile against NPOI as a second reader and writer: a workbook built on one side is saved
 * to a memory stream and opened by the other. The tests then assert on sheet lists, styles, data
 * validations, document properties, formulas, row and column settings and conditional formats.
 * SheetList reads the Workbook stream of a saved xls directly to check sheet offsets. SavedAsXls
 * saves as xls, reopens the XlsFile itself from those bytes and returns NPOI's view of the same
 * bytes. Several tests rewrite a part inside a saved xlsx zip before opening it, to build input
 * that neither writer makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

// Under Mono, test classes that first build NPOI's XSSFWorkbook at the same time now and then fail with "Method has
// zero rva" (a loader race): the tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlexCel.Tests
{
	/// <summary>
	/// Files that XlsFile writes, opened by another reader (NPOI).
	/// </summary>
	public class OtherReaderTests
	{
		/// <summary>
		/// The sheet list of an xls file: for each BOUNDSHEET record, the sheet's kind (its second option byte) and the
		/// id of the record at the stream position it gives (a BOF, 0x0809, when the position is right).
		/// </summary>
		private static List<int[]> SheetList(XlsFile xls)
		{
			byte[] data;
			using (MemoryStream ms = new MemoryStream())
			{
				// The workbook is saved as xls and its Workbook stream is taken out of the
				// compound file through NPOI, so the BIFF records can be walked byte by byte.
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				using (Stream wb = new NPOI.POIFS.FileSystem.POIFSFileSystem(ms).CreateDocumentInputStream("Workbook"))
				using (MemoryStream copy = new MemoryStream())
				{
					wb.CopyTo(copy);
					data = copy.ToArray();
				}
			}
			List<int[]> result = new List<int[]>();
			// Each record is a 2-byte id, a 2-byte body length and the body, so the next record
			// starts 4 + length bytes on. For example, a record of length 18 at pos 100 moves pos
			// to 122. The loop stops once fewer than 4 bytes remain.
			for (int pos = 0; pos + 4 <= data.Length; pos += 4 + BitConverter.ToUInt16(data, pos + 2))
			{
				if (BitConverter.ToUInt16(data, pos) != 0x85) continue;
				// The body starts at pos + 4 with a 4-byte stream position, so the option bytes
				// are at pos + 8 and pos + 9. The 2 bytes read at that stream position give the id
				// of the record found there.
				int sheetPos = BitConverter.ToInt32(data, pos + 4);
				result.Add(new int[] { data[pos + 9], BitConverter.ToUInt16(data, sheetPos) });
			}
			return result;
		}

		[Fact]
		public void EachSheetOfAnXlsFileStartsWhereTheSheetListSays()
		{
			// Forty numbered rows and one row with its own height give the sheet records that the
			// writer must measure before it writes the sheet list.
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			for (int row = 1; row <= 40; row++) xls.SetCellValue(row, 1, row);
			xls.SetRowHeight(50, 600);
			// A single sheet whose offset is off by even one byte would show a different id here.
			foreach (int[] sheet in SheetList(xls)) Assert.Equal(0x0809, sheet[1]);
		}

		[Fact]
		public void AChartSheetIsAChartInTheSheetListOfAnXlsFile()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The chart sheet is added as sheet 2, so the list holds the worksheet first with kind
			// 0 and then the chart with kind 2.
			xls.AddChartSheet(2, TChartType.Bar, new ChartStyle(2), false, true, false);
			List<int[]> sheets = SheetList(xls);
			Assert.Equal(0, sheets[0][0]);
			Assert.Equal(2, sheets[1][0]);
		}

		[Fact]
		public void AChangedDefaultFormatKeepsItsBordersAndFillInAnotherXlsxReader()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Borders.SetAllBorders(TFlxBorderStyle.Thin, TExcelColor.FromArgb(255, 0, 0));
			fmt.FillPattern = new TFlxFillPattern { Pattern = TFlxPatternStyle.Solid, FgColor = TExcelColor.FromArgb(255, 255, 0), BgColor = TExcelColor.Automatic };
			// AddFormat returns the index of the changed default format, and A1 is written with
			// it. NPOI then reads that cell as row 0, cell 0.
			xls.SetCellValue(1, 1, "x", xls.AddFormat(fmt));
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				ms.Position = 0;
				ICellStyle style = new XSSFWorkbook(ms).GetSheetAt(0).GetRow(0).GetCell(0).CellStyle;
				Assert.Equal(BorderStyle.Thin, style.BorderLeft);
				Assert.Equal(BorderStyle.Thin, style.BorderBottom);
				Assert.Equal(FillPattern.SolidForeground, style.FillPattern);
			}
		}

		[Fact]
		public void ANewSheetIsNotFitToPageAndKeepsPageBreaksAndOutlineSymbols()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The flag is checked in XlsFile first, and then the flags NPOI reads from the saved
			// file are checked, so both the model default and the written records are covered.
			Assert.False(xls.PrintToFit);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				ISheet sheet = new HSSFWorkbook(ms).GetSheetAt(0);
				Assert.False(sheet.FitToPage);
				Assert.True(sheet.Autobreaks);
				Assert.True(sheet.DisplayGuts);
				Assert.True(sheet.RowSumsBelow);
			}
		}

		[Fact]
		public void AnXlsChartSheetMadeInMemoryOpensInAnotherReaderAndInXlsFile()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 10.0);
			xls.AddChartSheet(2, TChartType.Bar, new ChartStyle(2), false, true, false);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				// NPOI reads a copy of the bytes, and XlsFile then reads ms itself from position
				// 0.
				HSSFWorkbook other = new HSSFWorkbook(new MemoryStream(ms.ToArray()));
				Assert.Equal(2, other.NumberOfSheets);

				XlsFile back = new XlsFile(true);
				back.Open(ms);
				back.ActiveSheet = 2;
				Assert.Equal(TSheetType.Chart, back.SheetType);
				using (MemoryStream again = new MemoryStream())
				{
					back.Save(again, TFileFormats.Xls);
					// Saving the reopened file gives the same length as the first save, so reading
					// and writing the chart sheet neither drops nor adds bytes.
					Assert.Equal(ms.Length, again.Length);
				}
			}
		}
	

		[Fact]
		public void DataValidationsOfAnXlsxFileAreSavedAsXls()
		{
			// The sheet writes a DVAL record and one DV record per rule after its hyperlinks, and measures them, so the next sheet
			// still starts where the sheet list says.
			XSSFWorkbook wb = new XSSFWorkbook();
			// The second sheet exists so that a wrong size for the first sheet's validation
			// records would move the offset that the sheet list gives for it.
			ISheet sheet = wb.CreateSheet("Data");
			wb.CreateSheet("Next");
			IDataValidationHelper helper = sheet.GetDataValidationHelper();
			// CellRangeAddressList takes first row, last row, first column and last column, all
			// 0-based: rows 0 to 2 of column 1 are B1:B3. The integer rule below covers rows 1 to
			// 4 of column 3, which is D2:D5.
			IDataValidation list = helper.CreateValidation(helper.CreateExplicitListConstraint(new[] { "Yes", "No" }), new NPOI.SS.Util.CellRangeAddressList(0, 2, 1, 1));
			list.CreateErrorBox("Bad", "Pick one");
			sheet.AddValidationData(list);
			sheet.AddValidationData(helper.CreateValidation(helper.CreateNumericConstraint(ValidationType.INTEGER, OperatorType.BETWEEN, "1", "10"), new NPOI.SS.Util.CellRangeAddressList(1, 4, 3, 3)));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			// The sheet offsets are checked before the validations are read back, because a
			// misplaced sheet would make the NPOI read fail rather than show a wrong rule.
			foreach (int[] s in SheetList(xls)) Assert.Equal(0x0809, s[1]);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				List<IDataValidation> back = new HSSFWorkbook(ms).GetSheetAt(0).GetDataValidations();
				Assert.Equal(2, back.Count);
				Assert.Equal(new[] { "Yes", "No" }, back[0].ValidationConstraint.ExplicitListValues);
				Assert.Equal("Bad", back[0].ErrorBoxTitle);
				Assert.Equal("B1:B3", back[0].Regions.CellRangeAddresses[0].FormatAsString());
				Assert.Equal("10", back[1].ValidationConstraint.Formula2);
			}
		}
	

		[Fact]
		public void AValidationOfManyRangesIsSplitIntoDvRecordsOfAtMost432Ranges()
		{
			XSSFWorkbook wb = new XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("Data");
			NPOI.SS.Util.CellRangeAddressList cells = new NPOI.SS.Util.CellRangeAddressList();
			// Makes 433 one-cell ranges at rows 0, 2, 4 and so on up to 864 in column A, one range
			// more than a single record is expected to hold.
			for (int i = 0; i < 433; i++) cells.AddCellRangeAddress(2 * i, 0, 2 * i, 0);
			IDataValidationHelper helper = sheet.GetDataValidationHelper();
			sheet.AddValidationData(helper.CreateValidation(helper.CreateExplicitListConstraint(new[] { "a" }), cells));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				List<IDataValidation> back = new HSSFWorkbook(ms).GetSheetAt(0).GetDataValidations();
				Assert.Equal(new[] { 432, 1 }, back.ConvertAll(v => v.Regions.CountRanges()).ToArray());
				// The last range, with i = 432, is 0-based row 864 and lands alone in the second
				// record as A865.
				Assert.Equal("A865", back[1].Regions.CellRangeAddresses[0].FormatAsString());
			}
		}

		private static HSSFWorkbook SavedAsXls(XlsFile xls)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				// Reopening the XlsFile from the saved bytes means later GetProperty calls read
				// what was written, not what was set in memory. NPOI reads ms from position 0 on
				// its own.
				xls.Open(new MemoryStream(ms.ToArray()));
				return new HSSFWorkbook(ms);
			}
		}

		[Fact]
		public void DocumentPropertiesSetOnAWorkbookAreSavedInItsXlsFile()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetProperty(TPropertyId.Author, "Ann");
			// The title is non-ASCII text, so it is checked both through NPOI's summary
			// information and through the reopened XlsFile.
			xls.SetProperty(TPropertyId.Title, "Zoë Ωmega");
			HSSFWorkbook back = SavedAsXls(xls);
			Assert.Equal("Ann", back.SummaryInformation.Author);
			Assert.Equal("Zoë Ωmega", back.SummaryInformation.Title);
			Assert.Equal("Zoë Ωmega", xls.GetProperty(TPropertyId.Title));
		}

		[Fact]
		public void AnXlsFileOfAnotherWriterKeepsItsCustomPropertiesWhenItsPropertiesAreSet()
		{
			HSSFWorkbook npoi = new HSSFWorkbook();
			npoi.CreateSheet("S");
			// NPOI makes the summary streams here, with a custom property that XlsFile has no
			// setter call for in this test.
			npoi.CreateInformationProperties();
			npoi.SummaryInformation.Author = "Bob";
			NPOI.HPSF.CustomProperties custom = new NPOI.HPSF.CustomProperties();
			custom.Put("Kept", "yes");
			npoi.DocumentSummaryInformation.CustomProperties = custom;
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				npoi.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			Assert.Equal("Bob", xls.GetProperty(TPropertyId.Author));
			// Setting one property makes XlsFile write the document summary again, and the custom
			// property must come through that rewrite.
			xls.SetProperty(TPropertyId.Company, "Acme");
			HSSFWorkbook back = SavedAsXls(xls);
			Assert.Equal("Acme", back.DocumentSummaryInformation.Company);
			Assert.Equal("yes", back.DocumentSummaryInformation.CustomProperties["Kept"]);
			Assert.Equal("Bob", xls.GetProperty(TPropertyId.Author));
		}

		[Fact]
		public void NetworkdaysIntlIsSavedAsAFutureFunction()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TFormula("=NETWORKDAYS.INTL(DATE(2026,1,1),DATE(2026,1,31),1)"));
			// The same workbook is saved once per format. Each format is read by its own NPOI
			// reader, and both readers must show the function with its _xlfn prefix.
			foreach (TFileFormats format in new[] { TFileFormats.Xls, TFileFormats.Xlsx })
			{
				using (MemoryStream ms = new MemoryStream())
				{
					xls.Save(ms, format);
					ms.Position = 0;
					IWorkbook back = format == TFileFormats.Xls ? (IWorkbook)new HSSFWorkbook(ms) : new XSSFWorkbook(ms);
					Assert.Equal("_xlfn.NETWORKDAYS.INTL(DATE(2026,1,1),DATE(2026,1,31),1)", back.GetSheetAt(0).GetRow(0).GetCell(0).CellFormula);
				}
			}
		}

		[Fact]
		public void CustomPropertiesOfAnXlsxFileAreSavedInItsXlsFile()
		{
			XSSFWorkbook npoi = new XSSFWorkbook();
			npoi.CreateSheet("S");
			npoi.GetProperties().CustomProperties.AddProperty("Ωmega", "Zoë");
			// One string property with a non-ASCII name and one integer property, so both value
			// types are carried from xlsx to xls.
			npoi.GetProperties().CustomProperties.AddProperty("Count", 42);
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				npoi.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			NPOI.HPSF.CustomProperties back = SavedAsXls(xls).DocumentSummaryInformation.CustomProperties;
			Assert.Equal("Zoë", back["Ωmega"]);
			Assert.Equal(42, back["Count"]);
		}

		[Fact]
		public void TheHyperlinkBaseOfAnXlsxFileIsSavedInItsXlsFile()
		{
			XSSFWorkbook npoi = new XSSFWorkbook();
			npoi.CreateSheet("S");
			npoi.GetProperties().ExtendedProperties.GetUnderlyingProperties().HyperlinkBase = "http://example.com/Zoë/";
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				npoi.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			// Only the reopened XlsFile is checked, so the returned NPOI workbook is not used.
			SavedAsXls(xls);
			Assert.Equal("http://example.com/Zoë/", xls.GetProperty(TPropertyId.LinksBase));
		}

		[Fact]
		public void TheVersionPropertyIsSavedInAnXlsFile()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetProperty(TPropertyId.Version, "786432");
			SavedAsXls(xls);
			// Convert.ToString lets the comparison pass whatever object type GetProperty returns
			// for this property.
			Assert.Equal("786432", Convert.ToString(xls.GetProperty(TPropertyId.Version)));
		}

		[Fact]
		public void PropertiesSetOnAnXlsFileWithoutSummaryStreamsAreSaved()
		{
			// No CreateInformationProperties call is made here, unlike the custom-property test,
			// so XlsFile has to make both summary streams itself when saving.
			HSSFWorkbook npoi = new HSSFWorkbook();
			npoi.CreateSheet("S");
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				npoi.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			xls.SetProperty(TPropertyId.Author, "Ann");
			xls.SetProperty(TPropertyId.Company, "Acme");
			HSSFWorkbook back = SavedAsXls(xls);
			// The null-conditional reads let a missing stream fail as an unequal value instead of
			// throwing.
			Assert.Equal("Ann", back.SummaryInformation?.Author);
			Assert.Equal("Acme", back.DocumentSummaryInformation?.Company);
		}

		[Fact]
		public void AnXlsColumnWidthWithoutTheCustomBitIsSavedToXlsx()
		{
			// LibreOffice and NPOI write COLINFO with a width but without fUserSet.
			HSSFWorkbook npoi = new HSSFWorkbook();
			npoi.CreateSheet("S").SetColumnWidth(0, 4355);
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				npoi.Write(ms);
				byte[] data = ms.ToArray();
				// FindColInfo searches the raw bytes of the whole compound file. The patch is made
				// before XlsFile opens the bytes.
				int at = FindColInfo(data);
				// 0xFD clears bit 1 of the low byte and keeps every other bit.
				data[at + 12] &= 0xFD; // the options word of COLINFO: fUserSet off
				xls.Open(new MemoryStream(data));
			}
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				ms.Position = 0;
				xls.Open(ms);
			}
			// Column 1 here is 1-based, so it is column A, the one NPOI set through its 0-based
			// index 0. The check runs after an xlsx save and reopen.
			Assert.Equal(4355, xls.GetColWidth(1));
		}

		[Fact]
		public void AConditionalFormatWhoseDxfIdIsNotInTheFileIsReadWithoutAFormat()
		{
			// LibreOffice writes dxfId="0" and no dxfs when a rule applies one of its automatic styles.
			XSSFWorkbook npoi = new XSSFWorkbook();
			ISheet sheet = npoi.CreateSheet("S");
			sheet.CreateRow(0).CreateCell(0).SetCellValue(7);
			IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "5");
			rule.CreatePatternFormatting().FillBackgroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1") }, rule);
			MemoryStream ms = new MemoryStream();
			// The true argument to Write keeps ms open, so the zip can be opened on it again in
			// update mode.
			npoi.Write(ms, true);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("xl/styles.xml");
				string xml;
				using (StreamReader r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
				entry.Delete();
				// Removing the whole dxfs element leaves the rule pointing at a dxfId that names
				// nothing in the file.
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/styles.xml").Open())) w.Write(System.Text.RegularExpressions.Regex.Replace(xml, "<dxfs.*</dxfs>", ""));
			}
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			TConditionalCellIsRule read = (TConditionalCellIsRule)xls.GetConditionalFormat(1).Rules[0];
			Assert.False(read.FormatDef.ApplyFill.BgColor);
			// A1 holds 7, which is greater than 5, so the rule applies, yet the visible format
			// still gets no fill pattern.
			Assert.Equal(TFlxPatternStyle.None, xls.ConditionallyModifyFormat(xls.GetCellVisibleFormatDef(1, 1), 1, 1).FillPattern.Pattern);
		}

		[Theory]
		[InlineData("xl/sharedStrings.xml")]
		[InlineData("xl/worksheets/sheet1.xml")]
		public void AStringCellOfAnXlsxWithoutItsSharedStringIsAnInvalidFile(string part)
		{
			XlsFile made = new XlsFile(1, TExcelFileFormat.v2019, true);
			made.SetCellValue(1, 1, "text");
			MemoryStream ms = new MemoryStream();
			made.Save(ms, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				// No shared strings at all, or a cell naming string -1.
				System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry(part);
				string xml;
				using (StreamReader r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
				entry.Delete();
				// For the shared-strings case the part is only deleted. For the sheet case the
				// part is written back with its string index changed from 0 to -1.
				if (part.Contains("sheet1")) using (StreamWriter w = new StreamWriter(zip.CreateEntry(part).Open())) w.Write(xml.Replace("<v>0</v>", "<v>-1</v>"));
			}
			// Both cases must end in the same invalid-file error code rather than some other
			// exception or a silently blank cell.
			FlexCelXlsAdapterException e = Assert.Throws<FlexCelXlsAdapterException>(() => new XlsFile(true).Open(new MemoryStream(ms.ToArray())));
			Assert.Equal(XlsErr.ErrExcelInvalid, e.ErrorCode);
		}

		[Fact]
		public void RowsWithoutARecordAreHiddenWhenTheSheetHidesRowsByDefault()
		{
			// Excel's "hide every unused row" writes zeroHeight="1" and a record for each row still shown.
			XlsFile made = new XlsFile(1, TExcelFileFormat.v2019, true);
			made.SetCellValue(2, 1, 1);
			MemoryStream ms = new MemoryStream();
			made.Save(ms, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("xl/worksheets/sheet1.xml");
				string xml;
				using (StreamReader r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
				entry.Delete();
				// The attribute is added in front of the existing ones, and the cell's row 2 is
				// written as a row record, so it must stay visible.
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open())) w.Write(xml.Replace("<sheetFormatPr ", "<sheetFormatPr zeroHeight=\"1\" "));
			}
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			// Row 5 has no record, so it reads as hidden and its height with the true argument is
			// 0. The plain height call still gives 300, the same as the shown row 2.
			Assert.Equal(new object[] { true, 0, false, 300, 300 }, new object[] { xls.GetRowHidden(5), xls.GetRowHeight(5, true), xls.GetRowHidden(2), xls.GetRowHeight(2, true), xls.GetRowHeight(5) });
			// Unhiding a row that had no record of its own must take effect.
			xls.SetRowHidden(5, false);
			Assert.False(xls.GetRowHidden(5));
		}

		[Fact]
		public void AnXlsxCellHoldingASpillErrorIsRead()
		{
			// Excel writes a blocked dynamic array's cached value as #SPILL!.
			XlsFile made = new XlsFile(1, TExcelFileFormat.v2019, true);
			made.SetCellValue(1, 1, TFlxFormulaErrorValue.ErrNA);
			MemoryStream ms = new MemoryStream();
			made.Save(ms, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("xl/worksheets/sheet1.xml");
				string xml;
				using (StreamReader r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
				entry.Delete();
				// The #N/A cell is saved first, and its cached text is then swapped, so the reader
				// sees an error value it would not otherwise be given.
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open())) w.Write(xml.Replace("<v>#N/A</v>", "<v>#SPILL!</v>"));
			}
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			Assert.Equal(TFlxFormulaErrorValue.ErrSpill, xls.GetCellValue(1, 1));
		}

		[Fact]
		public void TwoConditionalFormatsOfAnXlsFileKeepTheirOwnSolidFills()
		{
			HSSFWorkbook npoi = new HSSFWorkbook();
			ISheet sheet = npoi.CreateSheet("S");
			sheet.CreateRow(0).CreateCell(0).SetCellValue(7);
			ISheetConditionalFormatting cf = sheet.SheetConditionalFormatting;
			IConditionalFormattingRule red = cf.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "9");
			red.CreatePatternFormatting().FillBackgroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
			red.PatternFormatting.FillPattern = FillPattern.SolidForeground;
			IConditionalFormattingRule green = cf.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "5");
			green.CreatePatternFormatting().FillBackgroundColor = NPOI.HSSF.Util.HSSFColor.BrightGreen.Index;
			green.PatternFormatting.FillPattern = FillPattern.SolidForeground;
			// Red is listed first, so reading the file must not let the first rule's fill stand in
			// for the second rule's fill.
			cf.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1") }, red, green);
			MemoryStream ms = new MemoryStream();
			npoi.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			// Only the green rule holds for 7; both fills are solid and differ in their (visible) background.
			Assert.Equal(0x00FF00, xls.ConditionallyModifyFormat(xls.GetCellVisibleFormatDef(1, 1), 1, 1).FillPattern.FgColor.ToColor(xls).ToArgb() & 0xFFFFFF);
		}

		/// <summary>
		/// Returns the offset of the first byte run with id 0x7D and a 12-byte length, whose bytes
		/// 8 and 9 hold 0x03 and 0x11. These are 4355 (0x1103) in little-endian order, the width
		/// set by the caller.
		/// </summary>
		private static int FindColInfo(byte[] data)
		{
			for (int i = 0; ; i++)
				if (data[i] == 0x7D && data[i + 1] == 0 && data[i + 2] == 12 && data[i + 3] == 0 && data[i + 8] == 0x03 && data[i + 9] == 0x11) return i;
		}
	}
}
