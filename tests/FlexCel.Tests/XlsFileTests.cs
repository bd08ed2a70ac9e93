/*
 * Builds workbooks in memory, changes them through XlsFile, and checks the result either directly
 * or after a save and reopen through the SaveAndOpen helper. Some inputs are made with NPOI, so
 * that the reader sees files it did not write itself, and some outputs are checked by reading the
 * raw xlsx package with ZipArchive and XDocument or the xls file with NPOI. Formula behaviour is
 * mostly tested through Calc, which puts each formula from D5 down in a fresh sheet whose A1 holds
 * TRUE and A2 holds 3, so a later formula can name the results of earlier ones. WithPicture and
 * WithChart build the shared fixtures for the picture and chart tests. Tests that depend on the
 * thread culture set it and put the saved culture back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// XlsFile: a new workbook takes values and formulas, saves as xlsx and xls, and reads them back; the add-in
	/// functions that XlsFile registers recalculate.
	/// </summary>
	public class XlsFileTests
	{
		/// <summary>
		/// Round trip through memory: saves in the given format and opens the bytes in a new
		/// workbook, so each assertion on the result reads what the writer stored and not the
		/// objects of the source workbook.
		/// </summary>
		private static XlsFile SaveAndOpen(XlsFile xls, TFileFormats format)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, format);
				// Save leaves the stream positioned at its end; without rewinding, Open would
				// start reading after the last byte.
				ms.Position = 0;
				XlsFile result = new XlsFile(true);
				result.Open(ms);
				return result;
			}
		}

		[Fact]
		public void ADefaultColumnWidthOf255CharactersIsKeptInAnXlsFile()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// 255 * 256 is 65280, the width of 255 characters in units of 1/256 of a character, so
			// the test sits on the largest whole-character width and checks that the xls writer
			// keeps it.
			xls.DefaultColWidth = 255 * 256;
			Assert.Equal(255 * 256, SaveAndOpen(xls, TFileFormats.Xls).DefaultColWidth);
		}

		[Fact]
		public void RunsAtOrPastTheEndOfARichStringAreDropped()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFont[] fonts = { new TFlxFont(), new TFlxFont { Name = "Verdana", Size20 = 200 } };
			// The string "abc" has three characters, so the run starting at 9 lies past its end;
			// only the run at 1 is expected to survive the xlsx save, while the comment's single
			// run at 0 must survive the xls save.
			xls.SetCellValue(1, 1, new TRichString("abc", new[] { new TRTFRun(1, 1), new TRTFRun(9, 0) }, fonts));
			xls.SetComment(1, 1, new TRichString("abc", new[] { new TRTFRun(0, 1) }, fonts), "me", null);
			Assert.Equal(1, SaveAndOpen(xls, TFileFormats.Xlsx).GetStringFromCell(1, 1).RTFRunCount);
			Assert.Equal(1, SaveAndOpen(xls, TFileFormats.Xls).GetComment(1, 1).RTFRunCount);
		}

		[Fact]
		public void ACommentKeepsTheFontsOfItsOwnRichStringInXlsx()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFont[] fonts = { new TFlxFont(), new TFlxFont { Name = "Verdana", Size20 = 200 } };
			// The fonts come from the array passed to TRichString, not from the workbook, so the
			// last run's font index has to be resolved against the comment's own font list when
			// the xlsx is written.
			xls.SetComment(1, 1, new TRichString("abc", new[] { new TRTFRun(1, 1) }, fonts), "me", null);
			TRichString note = SaveAndOpen(xls, TFileFormats.Xlsx).GetComment(1, 1);
			Assert.Equal("Verdana", note.GetFont(note.RTFRun(note.RTFRunCount - 1).FontIndex).Name);
		}

		[Fact]
		public void ACommentWithMoreRunsThanARecordHoldsIsSavedAsXls()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			int bold = xls.AddFont(new TFlxFont { Name = "Arial", Size20 = 240, Style = TFlxFontStyles.Bold });
			TRTFRun[] runs = new TRTFRun[1100];
			// Run i starts at character 2i + 1 and alternates between the bold font (even i) and
			// font 0 (odd i); 1100 runs cannot fit in one record, so the writer has to split them.
			for (int i = 0; i < runs.Length; i++) runs[i] = new TRTFRun { FirstChar = 2 * i + 1, FontIndex = i % 2 == 0 ? bold : 0 };
			// 2205 characters leave room for every run: the last run (i = 1099) starts at 2199,
			// still inside the text.
			xls.SetComment(2, 2, new TRichString(new string('n', 2205), runs, xls), "me", null);
			XlsFile result = SaveAndOpen(xls, TFileFormats.Xls);
			TRichString note = result.GetComment(2, 2);
			Assert.Equal(2205, note.Value.Length);
			// The run at 2197 is run i = 1098, an even index, so it must be the added bold font;
			// finding it after reopening shows that runs near the end of the list were not dropped
			// or shifted when split.
			TRTFRun last = Enumerable.Range(0, note.RTFRunCount).Select(note.RTFRun).Single(r => r.FirstChar == 2197);
			Assert.Equal(TFlxFontStyles.Bold, result.GetFont(last.FontIndex).Style);
		}

		[Fact]
		public void AnXlsWithEveryRowFilledOpensQuickly()
		{
			// The compound document reader walked a stream's sector chain from its start at each read.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// 65536 rows is the xls row limit, and two cells per row give a stream long enough to
			// span many sectors of the compound file.
			for (int r = 1; r <= 65536; r++) { xls.SetCellValue(r, 1, r); xls.SetCellValue(r, 2, -r); }
			using (MemoryStream ms = new MemoryStream())
			{
				// The save time is taken with the same data on the same machine, so it serves as
				// the yardstick for the open time.
				System.Diagnostics.Stopwatch saving = System.Diagnostics.Stopwatch.StartNew();
				xls.Save(ms, TFileFormats.Xls);
				saving.Stop();
				ms.Position = 0;
				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
				XlsFile result = new XlsFile(true);
				result.Open(ms);
				watch.Stop();
				// Reading the last cell of the last row confirms that the whole stream was read
				// before the time is judged.
				Assert.Equal(-65536.0, result.GetCellValue(65536, 2));
				// Measured against the save of the same file, so that the machine's speed does not count.
				Assert.True(watch.ElapsedMilliseconds < 5 * saving.ElapsedMilliseconds + 500, watch.ElapsedMilliseconds + " ms to open, " + saving.ElapsedMilliseconds + " ms to save");
			}
		}

		[Fact]
		public void ManyNotesAreAddedInTimeGrowingWithTheirNumber()
		{
			// Each new note's object record was looked for in the drawing's whole list of them.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			System.Diagnostics.Stopwatch adding = System.Diagnostics.Stopwatch.StartNew();
			// 30000 notes, one per row, make any per-note search of all earlier notes grow with
			// the square of their number, which the bound below would catch.
			for (int r = 1; r <= 30000; r++) xls.SetComment(r, 1, "n");
			adding.Stop();
			System.Diagnostics.Stopwatch saving = System.Diagnostics.Stopwatch.StartNew();
			xls.Save(new MemoryStream(), TFileFormats.Xls);
			saving.Stop();
			// Adding is allowed five times the save time plus 500 ms; the fixed 500 keeps very
			// short saves from making the bound too tight.
			Assert.True(adding.ElapsedMilliseconds < 5 * saving.ElapsedMilliseconds + 500, adding.ElapsedMilliseconds + " ms to add, " + saving.ElapsedMilliseconds + " ms to save");
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void ValuesAndFormulasSurviveSaveAndOpen(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1234.5);
			// The default format is taken as a value to change; AddFormat returns the index of the
			// new format, which SetCellValue then applies to A2.
			TFlxFormat bold = xls.GetDefaultFormat;
			bold.Font.Style = TFlxFontStyles.Bold;
			bold.Format = "0.00%";
			xls.SetCellValue(2, 1, "text", xls.AddFormat(bold));
			xls.SetCellValue(3, 1, new TFormula("=A1*2"));
			// Row 4 is left empty on purpose so that the read-back file can be checked to contain
			// no cell there.
			xls.SetCellValue(5, 3, -7.0);

			XlsFile back = SaveAndOpen(xls, format);
			// Recalc is needed after opening so that the formula's result is computed from A1 in
			// the file that was read: 1234.5 * 2 gives 2469.
			back.Recalc();

			Assert.Equal(1234.5, back.GetCellValue(1, 1));
			Assert.Equal("text", back.GetCellValue(2, 1).ToString());
			TFormula formula = Assert.IsType<TFormula>(back.GetCellValue(3, 1));
			Assert.Equal("=A1*2", formula.Text);
			Assert.Equal(2469.0, formula.Result);
			Assert.Equal(-7.0, back.GetCellValue(5, 3));
			Assert.Null(back.GetCellValue(4, 1));
			TFlxFormat read = back.GetCellVisibleFormatDef(2, 1);
			Assert.True((read.Font.Style & TFlxFontStyles.Bold) != 0);
			Assert.Equal("0.00%", read.Format);
			// A1 was written with no format, so its font must not have picked up the bold style
			// that was added for A2.
			Assert.Equal(TFlxFontStyles.None, back.GetCellVisibleFormatDef(1, 1).Font.Style & TFlxFontStyles.Bold);
		}

		[Fact]
		public void CellFormatsOfAnXlsxFileNameStyleFormatsThatExist()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat bold = xls.GetDefaultFormat;
			bold.Font.Style = TFlxFontStyles.Bold;
			xls.SetCellValue(1, 1, "x", xls.AddFormat(bold));
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				ms.Position = 0;
				// The xlsx package is a zip, so the styles part can be read straight from the
				// saved bytes to check what the writer put there.
				using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms))
				using (Stream styles = zip.GetEntry("xl/styles.xml").Open())
				{
					System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(styles);
					System.Xml.Linq.XNamespace ns = doc.Root.Name.Namespace;
					// Each cell format's xfId indexes the list of style formats, so its valid
					// range is 0 to that list's count minus one; an index past the end would name
					// a style that does not exist.
					int styleCount = doc.Root.Element(ns + "cellStyleXfs").Elements(ns + "xf").Count();
					foreach (System.Xml.Linq.XElement xf in doc.Root.Element(ns + "cellXfs").Elements(ns + "xf"))
					{
						Assert.InRange((int)xf.Attribute("xfId"), 0, styleCount - 1);
					}
				}
			}
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void CommentsAndMergedCellsSurviveSaveAndOpen(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// Merges rows 2 to 3 over columns 1 to 3, that is A2:C3.
			xls.MergeCells(2, 1, 3, 3);
			xls.SetComment(1, 2, "a note");

			XlsFile back = SaveAndOpen(xls, format);

			// B3 is inside the merge, not its top-left cell, so the bounds returned must be those
			// of the whole merged block.
			TXlsCellRange merged = back.CellMergedBounds(3, 2);
			Assert.Equal(new[] { 2, 1, 3, 3 }, new[] { merged.Top, merged.Left, merged.Bottom, merged.Right });
			Assert.Equal("a note", back.GetComment(1, 2).ToString());
			// A1 has no note; the test expects an empty string rather than a null from GetComment.
			Assert.Equal("", back.GetComment(1, 1).ToString());
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void AnAutoFilterStaysOnItsSheetAndASecondOneReplacesIt(TFileFormats format)
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 1;
			// Both calls put the filter on row 10, first over columns 1 to 3 and then 1 to 4; the
			// second must replace the first, so only one name is kept.
			xls.SetAutoFilter(10, 1, 3);
			xls.SetAutoFilter(10, 1, 4);
			Assert.Equal(1, xls.NamedRangeCount);

			XlsFile back = SaveAndOpen(xls, format);
			Assert.Equal(1, back.NamedRangeCount);
			// The filter's name is local to sheet 1 and keeps the range of the second call,
			// A10:D10.
			TXlsNamedRange filter = back.GetNamedRange(1);
			Assert.Equal(1, filter.NameSheetIndex);
			Assert.Equal("Sheet1!$A$10:$D$10", filter.RangeFormula);
		}

		[Fact]
		public void TextBeyondLatin1IsSavedAsXlsAndReadBack()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "price € 漢字");
			Assert.Equal("price € 漢字", SaveAndOpen(xls, TFileFormats.Xls).GetCellValue(1, 1).ToString());
		}

		[Fact]
		public void ANewWorkbookKnowsItsFormatAndItsOtherSheetsTakeItsDefaultRowHeight()
		{
			// A workbook of two sheets is made so that the default row height is checked on a
			// sheet other than the first one.
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2013, true);
			Assert.Equal(TExcelFileFormat.v2013, xls.ExcelFileFormat);
			xls.ActiveSheet = 2;
			Assert.Equal(300, xls.DefaultRowHeight);
		}

		[Fact]
		public void ARenamedSheetIsFoundByItsNewName()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 5.0);
			xls.ActiveSheet = 2;
			// The formula on sheet 2 names Sheet1 before the rename, so the rename must rewrite
			// its text as well as change how the sheet is found.
			xls.SetCellValue(1, 1, new TFormula("=Sheet1!A1*2"));
			xls.ActiveSheet = 1;
			xls.SheetName = "Data";
			xls.ActiveSheet = 2;
			xls.SetCellValue(2, 1, new TFormula("=Data!A1*3"));
			xls.Recalc();

			// After the rename the old name must find nothing (-1) and the new one the first
			// sheet.
			Assert.Equal(1, xls.GetSheetIndex("Data", false));
			Assert.Equal(-1, xls.GetSheetIndex("Sheet1", false));
			Assert.Equal("=Data!A1*2", ((TFormula)xls.GetCellValue(1, 1)).Text);
			// Both formulas read the 5 in Data!A1: 5 * 2 is 10 and 5 * 3 is 15.
			Assert.Equal(10.0, ((TFormula)xls.GetCellValue(1, 1)).Result);
			Assert.Equal(15.0, ((TFormula)xls.GetCellValue(2, 1)).Result);
		}

		[Fact]
		public void ARangeOfAnotherSheetIsCopiedWithoutMovingTheCellsBelow()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 2;
			TFlxFormat bold = xls.GetDefaultFormat;
			bold.Font.Style = TFlxFontStyles.Bold;
			xls.SetCellValue(1, 1, 5.0, xls.AddFormat(bold));
			xls.SetCellValue(1, 2, new TFormula("=A1*2"));
			xls.ActiveSheet = 1;
			xls.SetCellValue(4, 1, "below");
			// Copies A1:B1 of sheet 2 to row 3, column 1 of sheet 1 once; NoneDown means nothing
			// is shifted, so the text in row 4 must stay where it is.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 1, 1, 2), 3, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.All, xls, 2);
			xls.Recalc();

			Assert.Equal(5.0, xls.GetCellValue(3, 1));
			Assert.Equal(TFlxFontStyles.Bold, xls.GetCellVisibleFormatDef(3, 1).Font.Style & TFlxFontStyles.Bold);
			// The formula keeps its relative reference as a copy does: from B1 naming A1 it lands
			// in B3 naming A3, which holds the copied 5, so the result is 10.
			Assert.Equal("=A3*2", ((TFormula)xls.GetCellValue(3, 2)).Text);
			Assert.Equal(10.0, ((TFormula)xls.GetCellValue(3, 2)).Result);
			Assert.Equal("below", xls.GetCellValue(4, 1));
		}

		[Fact]
		public void ARangeOfAnotherWorkbookIsCopiedWithItsFormats()
		{
			XlsFile source = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = source.GetDefaultFormat;
			fmt.Format = "0.000";
			source.SetCellValue(2, 1, 1.5, source.AddFormat(fmt));
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "moved");
			// ShiftRangeDown inserts room for the copied cell, so the "moved" text in A1 ends in
			// A2 and A1 takes the source workbook's 1.5.
			xls.InsertAndCopyRange(new TXlsCellRange(2, 1, 2, 1), 1, 1, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.All, source, 1);

			Assert.Equal(1.5, xls.GetCellValue(1, 1));
			// The format belongs to the source workbook, so the copy must add an equal format to
			// this workbook for the number format to read as 0.000.
			Assert.Equal("0.000", xls.GetCellVisibleFormatDef(1, 1).Format);
			Assert.Equal("moved", xls.GetCellValue(2, 1));
		}

		[Fact]
		public void ASheetCopiedInItsWorkbookHasTheSourceCellsRowsColumnsAndMerges()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 5.0);
			xls.SetCellValue(2, 1, new TFormula("=A1*3"));
			xls.SetColWidth(1, 5000);
			xls.SetRowHeight(1, 600);
			xls.MergeCells(4, 1, 4, 3);
			// Copies sheet 1 once and puts the copy at position 2, the place the assertions below
			// read.
			xls.InsertAndCopySheets(1, 2, 1);
			// The 7 goes into the original sheet after the copy, so the copy must keep 5 and its
			// formula must still name its own A1: 5 * 3 gives 15, not 21.
			xls.SetCellValue(1, 1, 7.0);
			xls.Recalc();

			xls.ActiveSheet = 2;
			Assert.Equal(5.0, xls.GetCellValue(1, 1));
			Assert.Equal(15.0, ((TFormula)xls.GetCellValue(2, 1)).Result);
			Assert.Equal(5000, xls.GetColWidth(1));
			Assert.Equal(600, xls.GetRowHeight(1));
			// The merge A4:C4 is copied too; asking from B4, inside it, must give the merge's
			// right edge, column 3.
			Assert.Equal(3, xls.CellMergedBounds(4, 2).Right);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void ASheetCopiedInItsWorkbookKeepsItsComments(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetComment(1, 2, "a note");
			xls.InsertAndCopySheets(1, 2, 1);
			xls.ActiveSheet = 2;
			// The note in the copy is changed after copying, so the original and the copy must not
			// share one note object.
			xls.SetComment(1, 2, "changed");

			XlsFile back = SaveAndOpen(xls, format);
			back.ActiveSheet = 1;
			Assert.Equal("a note", back.GetComment(1, 2).ToString());
			back.ActiveSheet = 2;
			Assert.Equal("changed", back.GetComment(1, 2).ToString());
			// ObjectCount is read on sheet 2, the copy, which holds just its own note.
			Assert.Equal(1, back.ObjectCount);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void ASheetCopiedFromAnotherWorkbookKeepsItsPictures(TFileFormats format)
		{
			// The bytes decoded here are handed to NPOI as a PNG picture and later compared by
			// length with the image read back.
			byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			// NPOI anchors count rows and columns from 0, so the picture's top row 2 is row 3 in
			// XlsFile's 1-based numbering, as the assertion below expects.
			wb.CreateSheet("Data").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), wb.AddPicture(png, NPOI.SS.UserModel.PictureType.PNG));
			XlsFile source = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				source.Open(ms);
			}

			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The source workbook is the NPOI file, so the picture, its image data and its anchor
			// all have to be carried into a workbook that has no picture yet.
			xls.InsertAndCopySheets(1, 2, 1, source);
			XlsFile back = SaveAndOpen(xls, format);
			back.ActiveSheet = 2;
			Assert.Equal(1, back.ObjectCount);
			Assert.Equal(3, back.GetObjectProperties(1, null, false).Anchor.Row1);
			TXlsImgType type = TXlsImgType.Unknown;
			using (MemoryStream image = new MemoryStream())
			{
				back.GetImage(1, null, ref type, image, true);
				Assert.Equal(png.Length, image.Length);
			}
		}

		[Fact]
		public void SheetZeroOfAnotherWorkbookIsRefusedAsASourceToCopy()
		{
			XlsFile source = new XlsFile(1, TExcelFileFormat.v2019, true);
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);

			// The copy from another workbook must throw for sheet 0 and leave this workbook with
			// its single sheet, so a failed copy does not add a sheet.
			Assert.Throws<FlexCelCoreException>(() => xls.InsertAndCopySheets(0, 2, 1, source));
			Assert.Equal(1, xls.SheetCount);
		}

		[Fact]
		public void ASheetCopiedInItsWorkbookKeepsItsDataValidations()
		{
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Data");
			NPOI.HSSF.UserModel.HSSFDataValidationHelper helper = new NPOI.HSSF.UserModel.HSSFDataValidationHelper((NPOI.HSSF.UserModel.HSSFSheet)sheet);
			// The NPOI rule covers zero-based rows 1 to 3 of column 1, which is B2:B4, and checks
			// for a whole number between 1 and the value in C1.
			sheet.AddValidationData(helper.CreateValidation(helper.CreateintConstraint(NPOI.SS.UserModel.OperatorType.BETWEEN, "=1", "=$C$1"), new NPOI.SS.Util.CellRangeAddressList(1, 3, 1, 1)));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				xls.Open(ms);
			}
			// The copy is made inside the same workbook, then saved as xlsx so the copied sheet's
			// XML can be searched for the rule.
			xls.InsertAndCopySheets(1, 2, 1);

			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				ms.Position = 0;
				using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms))
				using (StreamReader copy = new StreamReader(zip.GetEntry("xl/worksheets/sheet2.xml").Open()))
				{
					string xml = copy.ReadToEnd();
					// In the XML, formulas are written without their leading equals sign, which is
					// why the expected text has 1 and $C$1 rather than =1 and =$C$1.
					Assert.Contains("sqref=\"B2:B4\"><formula1>1</formula1><formula2>$C$1</formula2>", xml);
				}
			}
		}

		[Fact]
		public void AReferenceToADeletedSheetIsSavedAsRefErrorInXlsx()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TFormula("=SUM(Sheet2!A1:B3)+1"));
			xls.ActiveSheet = 2;
			// With sheet 2 active, DeleteSheet removes the sheet that the formula on the first
			// sheet names.
			xls.DeleteSheet(1);
			XlsFile back = SaveAndOpen(xls, TFileFormats.Xlsx);
			// Inserting a whole row above A1 (Max_Columns + 1 marks all columns) shifts the
			// formula to A2 and makes it be written again, so the check reads the text after both
			// the save and the shift.
			back.InsertAndCopyRange(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 1, 1, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			Assert.Equal("=SUM(#REF!)+1", ((TFormula)back.GetCellValue(2, 1)).Text);
		}

		[Fact]
		public void AValidationOfAnXlsxFileFollowsInsertedRows()
		{
			// The rule is read from xlsx (formula text); two rows inserted at row 3 move it from B5:B6 and grow its list.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Data");
			NPOI.SS.UserModel.IDataValidationHelper helper = sheet.GetDataValidationHelper();
			// The rule's cells are zero-based rows 4 to 5 of column 1, which is B5:B6, and its
			// list is D1:D3.
			sheet.AddValidationData(helper.CreateValidation(helper.CreateFormulaListConstraint("$D$1:$D$3"), new NPOI.SS.Util.CellRangeAddressList(4, 5, 1, 1)));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				// ToArray works on a closed MemoryStream as well, so opening a copy of the bytes
				// does not depend on whether Write left the stream open.
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			// Rows 3 and 4 are inserted over all columns: B5:B6 moves to B7:B8, and since the
			// insertion falls inside D1:D3 the list grows by two rows to D1:D5.
			xls.InsertAndCopyRange(new TXlsCellRange(3, 1, 4, FlxConsts.Max_Columns + 1), 3, 1, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				NPOI.SS.UserModel.IDataValidation back = new NPOI.HSSF.UserModel.HSSFWorkbook(ms).GetSheetAt(0).GetDataValidations()[0];
				Assert.Equal("B7:B8", back.Regions.CellRangeAddresses[0].FormatAsString());
				Assert.Equal("$D$1:$D$5", back.ValidationConstraint.Formula1);
			}
		}

		[Fact]
		public void AValidationLosesTheDeletedColumnItsRelativeReferencesName()
		{
			// The formula keeps its references as offsets from D7: B7 is deleted (#REF!), B7:C7 loses B.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Data");
			NPOI.SS.UserModel.IDataValidationHelper helper = sheet.GetDataValidationHelper();
			// The rule covers zero-based rows 6 to 7 of column 3, which is D7:D8.
			sheet.AddValidationData(helper.CreateValidation(helper.CreateCustomConstraint("SUM(B7:C7)>B7"), new NPOI.SS.Util.CellRangeAddressList(6, 7, 3, 3)));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			// The range spans every row of column B (Max_Rows + 1 marks all rows), and
			// ShiftRangeRight moves the cells to its right one column left: C becomes B, so B7:C7
			// keeps its C part as B7:B7 and the lone B7 turns to #REF!.
			xls.DeleteRange(new TXlsCellRange(1, 2, FlxConsts.Max_Rows + 1, 2), TFlxInsertMode.ShiftRangeRight);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				NPOI.SS.UserModel.IDataValidation back = new NPOI.XSSF.UserModel.XSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0).GetDataValidations()[0];
				Assert.Equal("SUM(B7:B7)>#REF!", back.ValidationConstraint.Formula1);
			}
		}

		[Fact]
		public void AValidationFollowsTheCellsItsRelativeReferencesNameWhenTheyMove()
		{
			// B1:B20 goes to H1 (B7 with it), then the rule's cells D7:D8 go to J20: the rule still tests H7 and H7:H8.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Data");
			NPOI.SS.UserModel.IDataValidationHelper helper = sheet.GetDataValidationHelper();
			sheet.AddValidationData(helper.CreateValidation(helper.CreateCustomConstraint("SUM(B7:B8)>B7"), new NPOI.SS.Util.CellRangeAddressList(6, 7, 3, 3)));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			// Moves B1:B20 to H1, with references updated (the last argument); B7, named by the
			// rule, is now H7.
			xls.MoveRange(new TXlsCellRange(1, 2, 20, 2), 1, 8, TFlxInsertMode.NoneDown, true);
			// Moves the rule's own cells D7:D8 to J20; the rule's references must not shift with
			// its cells, so they still name H7 and H7:H8.
			xls.MoveRange(new TXlsCellRange(7, 4, 8, 4), 20, 10, TFlxInsertMode.NoneDown, true);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				NPOI.SS.UserModel.IDataValidation back = new NPOI.XSSF.UserModel.XSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0).GetDataValidations()[0];
				Assert.Equal("SUM(H7:H8)>H7", back.ValidationConstraint.Formula1);
			}
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void ASheetCopiedFromAnotherWorkbookKeepsItsText(TFileFormats format)
		{
			XlsFile source = new XlsFile(1, TExcelFileFormat.v2019, true);
			source.SetCellValue(1, 1, "text");
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The text is stored in the source workbook's string list, so the copy has to carry
			// the string itself into this workbook, as seen after saving in each format.
			xls.InsertAndCopySheets(1, 2, 1, source);

			XlsFile back = SaveAndOpen(xls, format);
			back.ActiveSheet = 2;
			Assert.Equal("text", back.GetCellValue(1, 1).ToString());
		}

		[Fact]
		public void ATableCopiedWithItsSheetTakesANewName()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSheet sheet = (NPOI.XSSF.UserModel.XSSFSheet)wb.CreateSheet("Data");
			for (int r = 0; r < 3; r++)
			{
				NPOI.SS.UserModel.IRow row = sheet.CreateRow(r);
				row.CreateCell(0).SetCellValue(r == 0 ? "h1" : "a");
				row.CreateCell(1).SetCellValue(r == 0 ? "h2" : "b");
			}
			NPOI.XSSF.UserModel.XSSFTable table = sheet.CreateTable();
			table.SetCellReferences(new NPOI.SS.Util.AreaReference(new NPOI.SS.Util.CellReference(0, 0), new NPOI.SS.Util.CellReference(2, 1), NPOI.SS.SpreadsheetVersion.EXCEL2007));
			table.CreateColumn("h1");
			table.CreateColumn("h2");
			table.Name = "Table1";
			table.DisplayName = "Table1";
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				// The true argument keeps the stream open after Write, which the Position reset
				// and Open below need.
				wb.Write(ms, true);
				ms.Position = 0;
				xls.Open(ms);
			}
			// Copying the sheet in the same workbook would give two tables of one name, so the
			// copy's table must take a new name; Table1 becomes Table2.
			xls.InsertAndCopySheets(1, 2, 1);

			XlsFile back = SaveAndOpen(xls, TFileFormats.Xlsx);
			back.ActiveSheet = 2;
			Assert.Equal(1, back.TableCountInSheet);
			Assert.Equal("Table2", back.GetTable(1).Name);
			// The renamed table keeps its range A1:B3, the three rows and two columns filled
			// above.
			Assert.Equal("A1:B3", back.GetTable(1).Range.CellRef);
		}

		[Fact]
		public void AChartSheetCopiedInItsWorkbookKeepsItsChart()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The chart sheet is added as sheet 2 with one series reading Sheet1!A1:A3; the copy
			// below goes to position 3.
			ExcelChart chart = xls.AddChartSheet(2, TChartType.Bar, new ChartStyle(2), false, true, false);
			chart.AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$3", null, null, null, null, null, null, 0, 0, 0));
			xls.InsertAndCopySheets(2, 3, 1);

			xls.ActiveSheet = 3;
			// Sheet 3 must be a chart sheet and its series must still read the same cells, since
			// Sheet1 was not copied or moved.
			Assert.Equal(TSheetType.Chart, xls.SheetType);
			Assert.Equal("=Sheet1!$A$1:$A$3", xls.GetChart(1, null).GetSeries(1, true, false, false).DataDefinition);
		}

		[Fact]
		public void AnXlsxChartSheetCopiedKeepsTheTextBoxOnItsChart()
		{
			// The workbook comes from a helper in another test class that gives a chart sheet with
			// a text box; sheet 2 is copied to position 3.
			XlsFile xls = Report.FlexCelReportTests.WithChartTextBox("Note", true);
			xls.InsertAndCopySheets(2, 3, 1);
			xls.ActiveSheet = 3;
			Assert.Equal("Note", xls.GetChart(1, null).GetObjectProperties(1, true).Text.ToString().Trim());
		}

		[Fact]
		public void AnAutoFilterCopiedWithItsSheetIsSavedAsXlsWithItsArrows()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The filter spans columns 1 and 2, which is why two drawing objects are expected on
			// the copied sheet.
			xls.SetAutoFilter(1, 1, 2);
			xls.InsertAndCopySheets(1, 2, 1);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				NPOI.HSSF.UserModel.HSSFSheet copy = (NPOI.HSSF.UserModel.HSSFSheet)new NPOI.HSSF.UserModel.HSSFWorkbook(ms).GetSheetAt(1);
				// The copied sheet, read by NPOI, must hold a record with id 0x9D among its
				// records.
				Assert.Contains(copy.Sheet.Records, r => r is NPOI.HSSF.Record.Record rec && rec.Sid == 0x9D);
				Assert.Equal(2, ((NPOI.HSSF.UserModel.HSSFPatriarch)copy.DrawingPatriarch).Children.Count);
			}
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void ASheetCopiedInItsWorkbookKeepsItsHyperlinks(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The link covers B2:C2, so after the copy and round trip its range must still end at
			// column 3.
			xls.AddHyperLink(new TXlsCellRange(2, 2, 2, 3), new THyperLink(THyperLinkType.URL, "http://example.com/", null, null, null));
			xls.InsertAndCopySheets(1, 2, 1);

			XlsFile back = SaveAndOpen(xls, format);
			back.ActiveSheet = 2;
			Assert.Equal(1, back.HyperLinkCount);
			Assert.Equal("http://example.com/", back.GetHyperLink(1).Text);
			Assert.Equal(3, back.GetHyperLinkCellRange(1).Right);
		}

		[Fact]
		public void ALinkToTheParentFolderSavedAsXlsReadsBack()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The link target is the relative path ..\ with no file name, which the xls writer and
			// reader must carry unchanged.
			xls.AddHyperLink(new TXlsCellRange(1, 1, 1, 1), new THyperLink(THyperLinkType.LocalFile, @"..\", null, null, null));

			XlsFile back = SaveAndOpen(xls, TFileFormats.Xls);
			Assert.Equal(@"..\", back.GetHyperLink(1).Text);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void ASheetCopiedFromAnotherWorkbookKeepsItsConditionalFormats(TFileFormats format)
		{
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Data");
			// NPOI builds a cell-value rule (greater than 1) with a font format; the range A1:A4
			// is added below.
			NPOI.SS.UserModel.IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule(NPOI.SS.UserModel.ComparisonOperator.GreaterThan, "1");
			rule.CreateFontFormatting().SetFontStyle(false, true);
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1:A4") }, rule);
			XlsFile source = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				source.Open(ms);
			}

			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.InsertAndCopySheets(1, 2, 1, source);
			XlsFile back = SaveAndOpen(xls, format);
			back.ActiveSheet = 2;
			Assert.Equal(1, back.ConditionalFormatCount);
			// Ranges[0].Bottom is 4, the last row of A1:A4, so the copied format keeps its range.
			Assert.Equal(4, back.GetConditionalFormat(1).Ranges[0].Bottom);
		}

		[Fact]
		public void ASheetCopiedFromAnotherWorkbookKeepsItsCellFormats()
		{
			XlsFile source = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat percent = source.GetDefaultFormat;
			percent.Font.Style = TFlxFontStyles.Bold;
			percent.Format = "0.0%";
			source.SetCellValue(1, 1, 0.5, source.AddFormat(percent));
			source.SetCellValue(2, 1, new TFormula("=A1*3"));

			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.InsertAndCopySheets(1, 2, 1, source);
			xls.ActiveSheet = 2;
			xls.Recalc();

			// The en-US culture fixes the decimal separator, so 0.5 in the 0.0% format reads as
			// 50.0%.
			CultureTests.InCulture("en-US", () => Assert.Equal("50.0%", xls.GetStringFromCell(1, 1).ToString()));
			Assert.True((xls.GetCellVisibleFormatDef(1, 1).Font.Style & TFlxFontStyles.Bold) != 0);
			// The formula still names the copy's own A1: 0.5 * 3 is 1.5.
			Assert.Equal(1.5, ((TFormula)xls.GetCellValue(2, 1)).Result);
		}

		[Fact]
		public void SheetsCopiedFromAnotherWorkbookReferToEachOthersCopies()
		{
			XlsFile source = new XlsFile(3, TExcelFileFormat.v2019, true);
			source.ActiveSheet = 2; source.SheetName = "LISTE"; source.SetCellValue(1, 1, 10.0);
			source.ActiveSheet = 3; source.SheetName = "Fiyat";
			// Sheet 3 (Fiyat) reads sheet 2 (LISTE), and sheet 2 reads sheet 3 back, so the two
			// copies must be linked to each other and not to the source workbook.
			source.SetCellValue(1, 1, new TFormula("=LISTE!A1*2"));
			source.ActiveSheet = 2; source.SetCellValue(1, 2, new TFormula("=Fiyat!A1+1"));
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			// Copies sheets 2 and 3 together into position 2; the copies are sheets 2 and 3 of
			// this workbook.
			xls.InsertAndCopySheets(new[] { 2, 3 }, 2, source);
			xls.Recalc();
			Assert.Equal("=Fiyat!A1+1", ((TFormula)xls.GetCellValue(2, 1, 2)).Text);
			// GetCellValue(2, 1, 2) reads sheet 2, B1: Fiyat!A1 is LISTE!A1 * 2 = 20, plus 1 gives
			// 21.
			Assert.Equal(21.0, ((TFormula)xls.GetCellValue(2, 1, 2)).Result);
			Assert.Equal("=LISTE!A1*2", ((TFormula)xls.GetCellValue(3, 1, 1)).Text);
		}

		[Fact]
		public void AChartCopiedWithItsSheetFromAnotherWorkbookPointsAtTheCopiedSheets()
		{
			XlsFile source = new XlsFile(3, TExcelFileFormat.v2019, true);
			source.ActiveSheet = 3; source.SheetName = "Other";
			source.ActiveSheet = 2; source.SheetName = "Data";
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 6, 0);
			// The chart on Data takes its values from Other and its categories from Data, so both
			// sheet names have to be mapped to the copies.
			source.AddChart(props, TChartType.Line, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Other!$A$1:$A$3", "=Data!$A$1:$A$3", null, null, null, null, null, 0, 0, 0));
			// A chart sheet is added at position 4, reading Data; it is copied along with sheets 2
			// and 3.
			source.AddChartSheet(4, TChartType.Bar, new ChartStyle(2), false, true, false).AddSeries(new ChartSeries("\"S2\"", "=Data!$A$1:$A$3", null, null, null, null, null, null, 0, 0, 0));
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// Sheets 2, 3 and 4 of the source become sheets 1, 2 and 3 here, before the workbook's
			// own sheet.
			xls.InsertAndCopySheets(new[] { 2, 3, 4 }, 1, source);
			xls.ActiveSheet = 1;
			ChartSeries series = xls.GetChart(1, null).GetSeries(1, true, false, false);
			Assert.Equal("=Other!$A$1:$A$3", series.DataDefinition);
			Assert.Equal("=Data!$A$1:$A$3", series.CategoriesDefinition);
			xls.ActiveSheet = 3;
			Assert.Equal("=Data!$A$1:$A$3", xls.GetChart(1, null).GetSeries(1, true, false, false).DataDefinition);
		}

		[Fact]
		public void AValidationOfAnXlsxSheetCopiedWithoutTheSheetItNamesRefersToNoSheet()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Data");
			wb.CreateSheet("Other");
			NPOI.SS.UserModel.IDataValidationHelper helper = sheet.GetDataValidationHelper();
			// The rule names sheet Other, which is not copied below, so no sheet of the target
			// workbook can be named in its place.
			sheet.AddValidationData(helper.CreateValidation(helper.CreateFormulaListConstraint("Other!$A$1:$A$3"), new NPOI.SS.Util.CellRangeAddressList(0, 0, 1, 1)));
			XlsFile source = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				source.Open(new MemoryStream(ms.ToArray()));
			}
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.InsertAndCopySheets(1, 2, 1, source);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				// The reference has no sheet to name, so its sheet part reads #REF! while the cell
				// part stays $A$1:$A$3.
				Assert.Equal("#REF!$A$1:$A$3", new NPOI.HSSF.UserModel.HSSFWorkbook(ms).GetSheetAt(1).GetDataValidations()[0].ValidationConstraint.Formula1);
			}
		}

		[Fact]
		public void MovedCellsTakeTheFormulasThatReferToThemAlong()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			// A1:A5 hold 1 to 5; C1 and C2 name cells in A1:A3 and the fixed $A$5, and sheet 2
			// names Sheet1!A3.
			for (int i = 1; i <= 5; i++) xls.SetCellValue(i, 1, (double)i);
			xls.SetCellValue(1, 3, new TFormula("=A2*10"));
			xls.SetCellValue(2, 3, new TFormula("=SUM(A1:A3)+$A$5"));
			// The five-argument form writes sheet 2, A1; the last argument -1 is the format index.
			xls.SetCellValue(2, 1, 1, new TFormula("=Sheet1!A3"), -1);
			// A1:A3 moves to F10:F12 with references updated, so every reference into it follows
			// the cells, on this sheet and on sheet 2.
			xls.MoveRange(new TXlsCellRange(1, 1, 3, 1), 10, 6, TFlxInsertMode.NoneDown, true);
			Assert.Equal("=F11*10", ((TFormula)xls.GetCellValue(1, 3)).Text);
			Assert.Equal("=SUM(F10:F12)+$A$5", ((TFormula)xls.GetCellValue(2, 3)).Text);
			Assert.Equal("=Sheet1!F12", ((TFormula)xls.GetCellValue(2, 1, 1)).Text);
			xls.Recalc();
			// F10:F12 hold 1, 2 and 3, and $A$5 still holds 5, since it was outside the move: 6 +
			// 5 gives 11.
			Assert.Equal(11.0, ((TFormula)xls.GetCellValue(2, 3)).Result);
		}

		[Fact]
		public void CopiedWholeRowsTakeTheirHeightFormatAndHiddenState()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetRowHeight(5, 700);
			xls.SetRowHidden(6, true);
			TFlxFormat bold = xls.GetDefaultFormat;
			bold.Font.Style = TFlxFontStyles.Bold;
			xls.SetRowFormat(5, xls.AddFormat(bold));
			// Copies rows 5 and 6 over all columns to row 10, shifting rows down: row 10 takes row
			// 5's height and format, row 11 takes row 6's hidden state.
			xls.InsertAndCopyRange(new TXlsCellRange(5, 1, 6, FlxConsts.Max_Columns + 1), 10, 1, 1, TFlxInsertMode.ShiftRowDown, TRangeCopyMode.All);
			Assert.Equal(700, xls.GetRowHeight(10));
			Assert.True(xls.GetRowHidden(11));
			Assert.Equal(TFlxFontStyles.Bold, xls.GetFormat(xls.GetRowFormat(10)).Font.Style & TFlxFontStyles.Bold);
		}

		[Fact]
		public void FindAndReplaceLookInsideFormulas()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "B2 text");
			xls.SetCellValue(3, 1, new TFormula("=B2*2"));
			// The search starts after A1, so the text in A1 is passed over and the match must come
			// from the formula in A3.
			Assert.Equal("A3", xls.Find("B2", null, new TCellAddress(1, 1), true, true, true, false).CellRef);
			// Two replacements: the text in A1 and the reference in the formula in A3.
			Assert.Equal(2, xls.Replace("B2", "C4", null, true, true, false, null));
			Assert.Equal("=C4*2", ((TFormula)xls.GetCellValue(3, 1)).Text);
		}

		[Fact]
		public void ReplaceInFormulasWritesNoTextOverOneCellOfAnArrayFormula()
		{
			// The search passed on the formula's text, so the replace no longer saw a formula over two cells and wrote
			// "{=A1:A2*3}" as text into its first cell.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1.0);
			xls.SetCellValue(2, 1, 2.0);
			// TFormulaSpan(2, 1, true) makes the formula one array formula over B1:B2.
			xls.SetCellValue(1, 2, new TFormula("{=A1:A2*2}", null, new TFormulaSpan(2, 1, true)));
			xls.Replace("*2", "*3", null, true, true, false, null);
			// After the replace, B1 must still hold a formula rather than text.
			Assert.IsType<TFormula>(xls.GetCellValue(1, 2));
		}

		[Fact]
		public void ACaseSensitiveReplaceOfTheWholeTextOfABooleanReplacesTheCell()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, true);
			// Exactly one replacement is expected, made on the boolean cell, which then holds the
			// text yes.
			Assert.Equal(1, xls.Replace("True", "yes", null, false, false, false, null));
			Assert.Equal("yes", xls.GetCellValue(1, 1).ToString());
		}

		[Fact]
		public void ReplacingWithADateLeavesAnArrayFormulaOfADateCellAlone()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat date = xls.GetDefaultFormat;
			date.Format = "yyyy-mm-dd";
			int xf = xls.AddFormat(date);
			// The array formula spans A1:A2 and A2 has the same date format as A1.
			xls.SetCellValue(1, 1, new TFormula("{=B1:B2}", null, new TFormulaSpan(2, 1, true)), xf);
			xls.SetCellFormat(2, 1, xf);

			// The replacement value is a DateTime, not text; the array formula's text must be left
			// as it is.
			xls.Replace("{=B1:B2}", new DateTime(2021, 3, 4), null, true, true, false, null);
			Assert.Equal("{=B1:B2}", ((TFormula)xls.GetCellValue(1, 1)).Text);
		}

		[Fact]
		public void SortMovesWholeRowsIntoOrder()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			double[] keys = { 3, 1, 2, 5, 4 };
			for (int i = 0; i < keys.Length; i++)
			{
				xls.SetCellValue(i + 1, 1, keys[i]);
				xls.SetCellValue(i + 1, 2, "r" + keys[i]);
			}
			// Sorts A1:B5 by rows on column 1, so each key carries its text from column B with it.
			xls.Sort(new TXlsCellRange(1, 1, 5, 2), true, new int[] { 1 }, null, null, TSortFormulaMode.KeepFormulas);
			for (int i = 1; i <= 5; i++)
			{
				Assert.Equal((double)i, xls.GetCellValue(i, 1));
				Assert.Equal("r" + i, xls.GetCellValue(i, 2).ToString());
			}
			// Row 6 was not in the range and must stay empty.
			Assert.Null(xls.GetCellValue(6, 1));
		}

		[Fact]
		public void SortPutsTwoErrorValuesAfterTheOtherValues()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, TFlxFormulaErrorValue.ErrNA);
			xls.SetCellValue(2, 1, TFlxFormulaErrorValue.ErrDiv0);
			xls.SetCellValue(3, 1, 1);
			xls.Sort(new TXlsCellRange(1, 1, 3, 1), true, new int[] { 1 }, null, null, TSortFormulaMode.KeepFormulas);
			Assert.Equal(1.0, xls.GetCellValue(1, 1));
			// The number comes first; #DIV/0! is in row 2, leaving #N/A in row 3.
			Assert.Equal(TFlxFormulaErrorValue.ErrDiv0, xls.GetCellValue(2, 1));
		}

		[Fact]
		public void SortOrdersFormulaCellsByTheirResults()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TFormula("=2+1"));
			xls.SetCellValue(2, 1, new TFormula("=0+1"));
			// The formulas yield 3 and 1, so sorting by result moves =0+1 into row 1.
			xls.Sort(new TXlsCellRange(1, 1, 2, 1), true, new int[] { 1 }, null, null, TSortFormulaMode.KeepFormulas);
			Assert.Equal("=0+1", ((TFormula)xls.GetCellValue(1, 1)).Text);
		}

		[Fact]
		public void SortOfAWholeColumnSortsItsValues()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 2);
			xls.SetCellValue(2, 1, 1);
			// The range covers the whole of column A; only the two used rows take part in the
			// order.
			xls.Sort(new TXlsCellRange(1, 1, FlxConsts.Max_Rows + 1, 1), true, new int[] { 1 }, null, null, TSortFormulaMode.KeepFormulas);
			Assert.Equal(1.0, xls.GetCellValue(1, 1));
		}

		[Fact]
		public void SortOffsetsAFormulaThatRefersToTheNextRowAsACopyDoes()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 2);
			xls.SetCellValue(1, 2, new TFormula("=A2"));
			xls.SetCellValue(2, 1, 1);
			xls.Sort(new TXlsCellRange(1, 1, 2, 2), true, new int[] { 1 }, null, null, TSortFormulaMode.KeepFormulas);
			// B1 named A2, one row below; moved to row 2 it names the row below it, A3, as a copy
			// of the cell would.
			Assert.Equal("=A3", ((TFormula)xls.GetCellValue(2, 2)).Text);
		}

		[Fact]
		public void FindNextAlongARowSkipsAnEmptyCellToTheNextMatch()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "x");
			xls.SetCellValue(1, 3, "x");
			TCellAddress first = xls.Find("x", null, null, false, true, false, true);
			// The second search starts after the first match in A1 and must go past the empty B1
			// to C1.
			Assert.Equal("C1", xls.Find("x", null, first, false, true, false, true).CellRef);
		}

		[Fact]
		public void FindOfTheWholeCellFindsACellOfRichText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(2, 1, new TRichString("abc", new TRTFRun[] { new TRTFRun(0, 0), new TRTFRun(1, 1) }, xls));
			// The null-conditional gives null when nothing is found, so a failed search fails the
			// assertion instead of throwing.
			Assert.Equal("A2", xls.Find("ABC", null, null, true, true, false, true)?.CellRef);
		}

		[Fact]
		public void TextFilesKeepQuotedDelimitersAndFormulaResults()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1.5);
			xls.SetCellValue(1, 2, "a,b");
			xls.SetCellValue(2, 1, new TFormula("=A1*2"));
			using (MemoryStream ms = new MemoryStream())
			{
				// The en-US culture makes 1.5 be written with a dot, which the prefix check below
				// needs.
				CultureTests.InCulture("en-US", () => xls.Save(ms, TFileFormats.Text));
				// The UTF-8 byte order mark is trimmed before the check; a,b holds the delimiter,
				// so it must be written in quotes.
				Assert.StartsWith("1.5,\"a,b\"", System.Text.Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF'));
				ms.Position = 0;
				XlsFile back = new XlsFile(true);
				back.Open(ms, TFileFormats.Text, ',', 1, 1, null, null, System.Text.Encoding.UTF8, true);
				Assert.Equal("a,b", back.GetCellValue(1, 2).ToString());
				// A2 was saved as its computed result, 1.5 * 2 = 3, and reads back as a number.
				Assert.Equal(3.0, back.GetCellValue(2, 1));
			}
		}

		[Fact]
		public void FormulasOpenedFromTextAreCalculatedWhenSaved()
		{
			XlsFile xls = new XlsFile(true);
			// The text file holds 1 and the formula =A1+1, split by a semicolon.
			xls.Open(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("1;=A1+1\n")), TFileFormats.Text, ';', 1, 1, null, null, System.Text.Encoding.UTF8, true);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Text, ';', System.Text.Encoding.UTF8);
				// The save writes the formula's result, 2, so it must be computed even though no
				// Recalc is called after opening.
				Assert.StartsWith("1;2", System.Text.Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF'));
			}
		}

		[Fact]
		public void ATextExportEndsEachLineAtTheLastShownColumn()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "a");
			xls.SetCellValue(1, 4, "d");
			xls.SetCellValue(2, 2, "b");
			xls.SetColHidden(3, true);
			StringWriter sw = new StringWriter();
			// Column C is hidden: the range A1:C2 gives "a," and ",b", D1 being outside it; C1:C2
			// is only the hidden column and gives two empty lines.
			xls.Export(sw, new TXlsCellRange(1, 1, 2, 3), ',', false, "\n");
			xls.Export(sw, new TXlsCellRange(1, 3, 2, 3), ',', false, "\n");
			Assert.Equal("a,\n,b\n\n\n", sw.ToString());
		}

		[Fact]
		public void AFixedWidthExportAlignsANumberThatCutsOffSpilledText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "long text");
			xls.SetCellValue(1, 3, 5.0);
			StringWriter sw = new StringWriter();
			// Each column is 3 characters wide: the text spills over the empty B1 as "long t", and
			// C1 holds 5, so the text is cut there and 5 is right-aligned in its 3 characters.
			xls.Export(sw, new TXlsCellRange(1, 1, 1, 3), 0, new int[] { 3, 3, 3 }, true, true, "\n");
			Assert.Equal("long t  5\n", sw.ToString());
		}

		[Fact]
		public void TheBuiltInShortDateFollowsTheCultureAndATextFileReadsBack()
		{
			System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
			// A German culture makes the day.month.year text be read as a date and shown back with
			// the same pattern.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				XlsFile xls = new XlsFile(true);
				xls.Open(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("31.01.2026\n")), TFileFormats.Text, ';', 1, 1, null, null, System.Text.Encoding.UTF8, true);
				Assert.Equal("31.01.2026", xls.GetStringFromCell(1, 1).ToString());
				using (MemoryStream ms = new MemoryStream())
				{
					xls.Save(ms, TFileFormats.Text, ';', System.Text.Encoding.UTF8);
					ms.Position = 0;
					XlsFile back = new XlsFile(true);
					back.Open(ms, TFileFormats.Text, ';', 1, 1, null, null, System.Text.Encoding.UTF8, true);
					// Saving and reopening the text must give the same cell value, so the date is
					// written in a form the reader parses back.
					Assert.Equal(xls.GetCellValue(1, 1), back.GetCellValue(1, 1));
				}
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void APasswordProtectedFileOpensOnlyWithItsPassword(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "secret");
			// OpenPassword set before saving encrypts the file in either format.
			xls.Protection.OpenPassword = "pw";
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, format);
				ms.Position = 0;
				XlsFile withPassword = new XlsFile(true);
				// The reader needs the password set before Open; without it, Open throws.
				withPassword.Protection.OpenPassword = "pw";
				withPassword.Open(ms);
				Assert.Equal("secret", withPassword.GetCellValue(1, 1).ToString());

				ms.Position = 0;
				XlsFile withoutPassword = new XlsFile(true);
				FlexCelXlsAdapterException e = Assert.Throws<FlexCelXlsAdapterException>(() => withoutPassword.Open(ms));
				// The message holds the error name ErrInvalidPassword.
				Assert.Contains("ErrInvalidPassword", e.Message);
			}
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void AddinFunctionsRecalculateAfterSaveAndOpen(TFileFormats format)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			string[] formulas =
			{
				"=GCD(12,18)", "=LCM(4,6)", "=MROUND(10,3)", "=QUOTIENT(7,2)", "=ISEVEN(4)",
				"=EDATE(DATE(2026,1,31),1)", "=CONVERT(1,\"in\",\"cm\")", "=XNPV(0.1,{-100,110},{45000,45365})",
				"=YEARFRAC(DATE(2026,1,1),DATE(2026,7,1),1)", "=MROUND(10,-3)",
			};
			// Each formula goes to a row of column A, starting at row 1.
			for (int i = 0; i < formulas.Length; i++) xls.SetCellValue(i + 1, 1, new TFormula(formulas[i]));

			XlsFile back = SaveAndOpen(xls, format);
			back.Recalc();
			object[] results = new object[formulas.Length];
			for (int i = 0; i < formulas.Length; i++) results[i] = ((TFormula)back.GetCellValue(i + 1, 1)).Result;

			Assert.Equal(6.0, results[0]);
			Assert.Equal(12.0, results[1]);
			// MROUND(10,3) rounds to the nearest multiple of 3, which is 9.
			Assert.Equal(9.0, results[2]);
			Assert.Equal(3.0, results[3]);
			Assert.Equal(true, results[4]);
			// A month after the 31st lands on the last day of the next month when that month is
			// shorter, here the 28th.
			Assert.Equal(new DateTime(2026, 2, 28).ToOADate(), results[5]);
			Assert.Equal(2.54, (double)results[6], 10);
			// XNPV of -100 and 110 a year later at 10%: 110 / 1.1 = 100, less 100 gives 0.
			Assert.Equal(0.0, (double)results[7], 10);
			// YEARFRAC with basis 1 counts actual days over a 365-day year: 181 days gives
			// 181/365.
			Assert.Equal(181.0 / 365.0, (double)results[8], 10);
			// MROUND with a number and multiple of opposite signs gives #NUM!.
			Assert.Equal(TFlxFormulaErrorValue.ErrNum, results[9]);
		}

		[Fact]
		public void AnAddinFunctionReadsTheFormulaCellsItNamesAsTheyAreCalculatedNow()
		{
			// The add-in formulas come first, so the cells they name are not calculated yet when they run.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TFormula("=ISODD(B1)"));
			xls.SetCellValue(2, 1, new TFormula("=GCD(B1:B2)"));
			xls.SetCellValue(1, 2, new TFormula("=1+2"));
			xls.SetCellValue(2, 2, new TFormula("=3*2"));
			// B1 is 3 and B2 is 6: ISODD(3) is TRUE and GCD(3, 6) is 3.
			xls.Recalc();
			Assert.Equal(new object[] { true, 3.0 }, new object[] { ((TFormula)xls.GetCellValue(1, 1)).Result, ((TFormula)xls.GetCellValue(2, 1)).Result });
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void FormulaResultsAndTextsFollowTheFunctionsDefinitions(TFileFormats format)
		{
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			// A1:A3 hold 1, 2 and 3; B1:B3 hold a, b and c.
			for (int r = 1; r <= 3; r++) { xls.SetCellValue(r, 1, (double)r); xls.SetCellValue(r, 2, ((char)('a' + r - 1)).ToString()); }
			object[][] cases =
			{
				new object[] { "=IFERROR(1/0,\"e\")", "e" }, new object[] { "=XOR(TRUE,FALSE)", true }, // names of future functions in xls
				new object[] { "=CODE(\"A\")", 65.0 }, new object[] { "=TIMEVALUE(\"18:00\")", 0.75 },
				new object[] { "=MOD(-3,2)", 1.0 }, new object[] { "=MOD(5,0)", TFlxFormulaErrorValue.ErrDiv0 },
				new object[] { "=VLOOKUP(2.5,A1:B3,2)", "b" }, new object[] { "=VLOOKUP(9,A:A,1)", 3.0 },
				new object[] { "=XLOOKUP(2,A3:A1,B1:B3)", "b" }, // a lookup range written bottom first
				new object[] { "=SUM(1:1,Sheet1:Sheet3!A2)", 3.0 }, new object[] { "=POWER(0,0)", TFlxFormulaErrorValue.ErrNum },
				new object[] { "=COUNT(ACOSH({0.5,2}))", 1.0 },
				new object[] { "=INDEX(FREQUENCY(A1:A3,2),1)", 2.0 }, new object[] { "=COUNT(TRUE,A1)*AVERAGE(TRUE,3)", 4.0 },
				new object[] { "{=SUM(A1:A3*A1:A3)}", 14.0 }, new object[] { "=DSUM(A1:A3,1,A1:A2)", 2.0 },
				new object[] { "=SUBSTITUTE(\"abc\",\"\",\"X\")", "abc" },
			};
			for (int i = 0; i < cases.Length; i++)
			{
				string text = (string)cases[i][0];
				// A text that starts with { is an array formula, so it gets a span of one cell.
				xls.SetCellValue(5 + i, 4, text[0] == '{' ? new TFormula(text, null, new TFormulaSpan(1, 1, true)) : new TFormula(text));
			}

			XlsFile back = SaveAndOpen(xls, format);
			back.Recalc();
			for (int i = 0; i < cases.Length; i++)
			{
				TFormula formula = Assert.IsType<TFormula>(back.GetCellValue(5 + i, 4));
				// The formula text must come back unchanged, including function names that the xls
				// format has to store differently.
				Assert.Equal(cases[i][0], formula.Text);
				Assert.Equal(cases[i][1], formula.Result);
			}
		}

		/// <summary>Evaluates each formula in a new sheet whose A1:A2 hold TRUE and 3.</summary>
		private static object[] Calc(params string[] formulas)
		{
			// A1 holds TRUE and A2 holds 3, which many formulas below read.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, true); xls.SetCellValue(2, 1, 3.0);
			// The formulas start at D5, so D5 is the first formula, D6 the second, and so on.
			for (int i = 0; i < formulas.Length; i++) xls.SetCellValue(5 + i, 4, new TFormula(formulas[i]));
			xls.Recalc();
			object[] results = new object[formulas.Length];
			for (int i = 0; i < formulas.Length; i++) results[i] = ((TFormula)xls.GetCellValue(5 + i, 4)).Result;
			return results;
		}

		[Fact]
		public void StatisticsTakeLogicalsInRangesAndNumbersTypedAsText()
		{
			// AVERAGEA/STDEVA/VARA count TRUE in a range as 1 (MEDIAN leaves it out); a logical or a number typed as text
			// in the arguments counts; the population deviation of one value is 0.
			Assert.Equal(new object[] { 2.0, 2.0, 2.0, 0.0, TFlxFormulaErrorValue.ErrDiv0, 1.0, 3.0 },
				Calc("=AVERAGEA(A1:A2)", "=VARA(A1:A2)", "=STDEV(1,\"5\",3)", "=STDEVP(5)", "=STDEV(5)", "=MEDIAN(5,\"1\",TRUE)", "=MEDIAN(A1:A2)"));
		}

		[Fact]
		public void RoundUpAndDownGiveTheDecimalTheyRoundTo()
		{
			// 3 * 0.1 is 0.30000000000000004: the rounded digits are divided by a power of ten.
			Assert.Equal(new object[] { 0.3, 0.3, 1.001 }, Calc("=ROUNDDOWN(0.35,1)", "=ROUNDUP(0.21,1)", "=ROUNDUP(1.00001,3)"));
		}

		[Fact]
		public void NotOfAnEmptyCellIsTrue()
		{
			// A1:A3 hold TRUE, 3 and nothing: NOT gives FALSE, FALSE, TRUE, so the sum is 1.
			Assert.Equal(new object[] { true, 1.0 }, Calc("=NOT(B1)", "=SUMPRODUCT(--NOT(A1:A3))"));
		}

		[Fact]
		public void AUnionOfReferencesIsAReference()
		{
			// A union of two references, written in parentheses, must count as a reference for
			// ISREF.
			Assert.Equal(new object[] { true }, Calc("=ISREF((A1,B2))"));
		}

		[Fact]
		public void LargeAndSmallRankTheNumbersOfAllAreasOfAUnion()
		{
			// A2 is 3 and D5 is 10: each area holds one number, the union two.
			Assert.Equal(new object[] { 10.0, 3.0, 10.0 }, Calc("=10", "=LARGE((A2,D5),2)", "=SMALL((A2,D5),2)"));
		}

		[Fact]
		public void RoundAndTruncOfALargeNumberToManyDigitsKeepTheNumber()
		{
			// Scaled by 10^15 the number is past what decimal holds; there is nothing left to round.
			Assert.Equal(new object[] { 1E+14, 1E+14, 1E+30 }, Calc("=ROUND(1E+14,15)", "=TRUNC(1E+14,15)", "=TRUNC(1E+30,2)"));
		}

		[Fact]
		public void AsinhOfALargeNegativeNumberIsMinusTheAsinhOfItsSize()
		{
			// ASINH(-1E+10) = -ln(2E+10), about -23.719, given to 12 decimal places.
			Assert.Equal(-23.7189981105004, (double)Calc("=ASINH(-1E+10)")[0], 12);
		}

		[Fact]
		public void LogsOfZeroOrOfABaseOfZeroOrOneAreErrors()
		{
			// The minus infinity of a log of 0 was a number to COUNT in an array; LOG gave 0 for a base of 0, #NUM! for 1.
			Assert.Equal(new object[] { 1.0, 1.0, TFlxFormulaErrorValue.ErrNum, TFlxFormulaErrorValue.ErrDiv0 },
				Calc("=COUNT(LN({0,1}))", "=COUNT(LOG10({0,1}))", "=LOG(8,0)", "=LOG(8,1)"));
		}

		[Fact]
		public void AtanhOfOneOrMoreIsAnError()
		{
			// Infinity (or NaN) was a number to COUNT in an array.
			Assert.Equal(new object[] { 1.0 }, Calc("=COUNT(ATANH({1,0}))"));
		}

		[Fact]
		public void FisherInvOfALargeNumberIsOne()
		{
			// FISHERINV is the hyperbolic tangent, which at 400 is 1 at double precision.
			Assert.Equal(new object[] { 1.0 }, Calc("=FISHERINV(400)"));
		}

		[Fact]
		public void DdbOfAShortLifeFollowsTheFactor()
		{
			// A factor under the life of 2 takes factor/life of the book value a period (500, then 250 of 1000); a factor
			// over the life writes everything off in the first period.
			Assert.Equal(new object[] { 500.0, 250.0, 0.0 }, Calc("=DDB(1000,100,2,1,1)", "=DDB(1000,100,2,2,1)", "=DDB(1000,100,3,3,4)"));
		}

		[Fact]
		public void SlnAndSydOfAZeroCostWriteOffTheSalvageAsANegativeDepreciation()
		{
			// Cost 0, salvage 100, life 5: SLN is (0 - 100) / 5, SYD of period 1 is (0 - 100) * 5 * 2 / (5 * 6).
			Assert.Equal(new object[] { -20.0, -100.0 / 3 }, Calc("=SLN(0,100,5)", "=SYD(0,100,5,1)"));
		}

		[Fact]
		public void RriOfValuesOfOppositeSignsIsAnErrorInsideAnArray()
		{
			// (-121/100)^(1/2) and ^(1/4) have no real value: each item is #NUM!, which COUNT leaves out.
			Assert.Equal(new object[] { 0.0 }, Calc("=COUNT(RRI({2,4},100,-121))"));
		}

		[Fact]
		public void SortLeavesTheUsedRowsAsTheyWere()
		{
			// The scratch line goes past the used rows; the empty rows it leaves would be saved (dimension A1:A5).
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 2);
			xls.SetCellValue(2, 1, 1);
			xls.Sort(new TXlsCellRange(1, 1, 2, 1), true, new int[] { 1 }, null, null, TSortFormulaMode.KeepFormulas);
			// The used rows must stay at two after the sort.
			Assert.Equal(2, xls.RowCount);
		}

		[Fact]
		public void TheInverseNormalReachesFarIntoTheTail()
		{
			// The starting guess took the log of 1 - p for p below 0.5 (-3.24 here), which 100 Newton steps do not leave.
			Assert.Equal(-14.9333375347885, (double)Calc("=NORMSINV(1E-50)")[0], 10);
		}

		[Fact]
		public void TheInverseChiSquareOfManyDegreesOfFreedomStopsAtTheRoundingOfItsDistribution()
		{
			// The distribution's rounding made it look not monotone next to the root, which gave #NUM!.
			Assert.Equal(193.446846985417, (double)Calc("=CHIINV(0.6171,200)")[0], 9);
		}

		[Fact]
		public void CountBlankTakesOnlyTheEmptyTextOfAFormulaForBlank()
		{
			// D5 is ="7", D6 is ="".
			Assert.Equal(new object[] { "7", "", 1.0 }, Calc("=\"7\"", "=\"\"", "=COUNTBLANK(D5:D6)"));
		}

		[Fact]
		public void PoissonOfAMeanOf100000SumsTheTermsAboveIt()
		{
			// POISSON's cumulative sum at a mean of 100000 must match 0.500841043 to 8 places.
			Assert.Equal(0.500841043, (double)Calc("=POISSON(100000,100000,TRUE)")[0], 8);
		}

		[Fact]
		public void TheHypergeometricOfALargePopulationTakesSampleTimesSuccessesPastTheIntRange()
		{
			// 60000 * 60000 does not fit in an int.
			Assert.Equal(0.00525648216175, (double)Calc("=HYPGEOMDIST(36000,60000,60000,100000)")[0], 12);
		}

		[Fact]
		public void TheStandardErrorOfRegressionNeedsSpreadInTheXsOnly()
		{
			// Equal ys lie on a flat line (error 0); equal xs leave the slope undefined.
			Assert.Equal(new object[] { 0.0, TFlxFormulaErrorValue.ErrDiv0 },
				Calc("=STEYX({1,1,1,1},{1,2,3,4})", "=STEYX({1,2,3,4},{5,5,5,5})"));
		}

		[Fact]
		public void TheGeometricMeanOfAnArrayReturnsTheErrorInIt()
		{
			// An error inside the array is the result of GEOMEAN.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrNA }, Calc("=GEOMEAN({1,2,#N/A})"));
		}

		[Fact]
		public void TheHarmonicMeanOfAnArrayWithANumberNotAboveZeroIsANumError()
		{
			// Multiplying by 1 turns {1,-1} into an array result; -1 is not above 0, so HARMEAN
			// gives #NUM!.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrNum }, Calc("=HARMEAN({1,-1}*1,2)"));
		}

		[Fact]
		public void PercentRankOfAUnionTakesTheLowerNeighbourFromTheAreaThatHasOne()
		{
			// D5:D6 hold 5 and 6, nothing below -1; D7:D8 hold -3 and 2. -1 lies 2/5 of the way from rank 0 to 1/3.
			Assert.Equal(new object[] { 5.0, 6.0, -3.0, 2.0, 0.133, 0.133 },
				Calc("=5", "=6", "=-3", "=2", "=PERCENTRANK((D5:D6,D7:D8),-1)", "=PERCENTRANK((D7:D8,D5:D6),-1)"));
		}

		[Fact]
		public void RandomWholeNumbersReachANegativeMinimumAndTakeABoundGivenAsAnArray()
		{
			// 1000 draws from -2 to -1 all being -1 has odds of 2^-1000; a maximum array {5} with a minimum of 5 gives 5.
			Assert.Equal(new object[] { -2.0, 5.0 }, Calc("=MIN(RANDARRAY(1000,1,-2,-1,TRUE))", "=RANDARRAY(1,1,5,{5},TRUE)"));
		}

		[Fact]
		public void PercentRankTruncatesTheRankItInterpolatesNotItsBinaryNoise()
		{
			// 7.75 lies a quarter below 8: 0.7 - 0.025, computed as 0.67499999999999993.
			Assert.Equal(0.675, Calc("=PERCENTRANK({1,2,3,4,5,6,7,8,9,10,11},7.75)")[0]);
		}

		[Fact]
		public void TextTypedInTheArgumentsOfMeansIsAValueErrorAndHarmeanCountsTypedLogicals()
		{
			// A1 holds TRUE, which a reference leaves out.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrValue, TFlxFormulaErrorValue.ErrValue, TFlxFormulaErrorValue.ErrValue, 4.0 / 3, 4.0 },
				Calc("=AVERAGE(1,\"x\")", "=GEOMEAN(2,\"x\")", "=HARMEAN(2,\"x\")", "=HARMEAN(1,\"4\",TRUE)", "=HARMEAN(A1,4)"));
		}

		[Fact]
		public void EqualsAloneMatchesEmptyCellsAndNotEqualsAloneTheTextOfAFormulaToo()
		{
			// D5 is ="" and E5 is empty.
			Assert.Equal(new object[] { "", 1.0, 1.0, 2.0 },
				Calc("=\"\"", "=COUNTIF(D5:E5,\"=\")", "=COUNTIFS(D5:E5,\"<>\")", "=COUNTIF(D5:E5,\"\")"));
		}

		[Fact]
		public void ACriterionTypedAsADateMatchesTheDatesOfTheRange()
		{
			System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
			try
			{
				// A2 holds 3, the serial of 1/3/1900.
				Assert.Equal(new object[] { 1.0, 3.0 }, Calc("=COUNTIF(A1:A2,\"<1/4/1900\")", "=SUMIFS(A1:A2,A1:A2,\"1/3/1900\")"));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void ACriterionTypedAsADateStillMatchesTheSameTextInACell()
		{
			// D5 holds the text; COUNTIF must match it as text, even if the criterion reads as a
			// date.
			Assert.Equal(new object[] { "2026-01-21", 1.0 }, Calc("=\"2026-01-21\"", "=COUNTIF(D5,\"2026-01-21\")"));
		}

		[Fact]
		public void AnErrorAmongTheCellsAConditionalSumTakesIsItsResult()
		{
			// D5 is #N/A; A2 holds 3. COUNTIFS counts the cell.
			TFlxFormulaErrorValue na = TFlxFormulaErrorValue.ErrNA;
			// SUMIF, SUMIFS and AVERAGEIF take the #N/A in D5 as their result; COUNTIFS counts D5
			// as a nonblank cell.
			Assert.Equal(new object[] { na, na, na, na, 1.0 },
				Calc("=NA()", "=SUMIF(A2,\">0\",D5)", "=SUMIFS(D5,A2,\">0\")", "=AVERAGEIF(D5,\"<>\")", "=COUNTIFS(D5,\"<>\")"));
		}

		[Fact]
		public void AConditionalSumOverARowTakesTheCellAfterAGap()
		{
			// A1 holds 1 and C1 holds 5; B1 is empty.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1.0); xls.SetCellValue(1, 3, 5.0);
			// SUMIFS over A1:C1 must reach C1 after the empty B1: 1 + 5 = 6.
			xls.SetCellValue(3, 1, new TFormula("=SUMIFS(A1:C1,A1:C1,\">0\")"));
			xls.SetCellValue(4, 1, new TFormula("=COUNTIFS(A1:C1,\">0\")"));
			xls.Recalc();
			Assert.Equal(6.0, ((TFormula)xls.GetCellValue(3, 1)).Result);
			Assert.Equal(2.0, ((TFormula)xls.GetCellValue(4, 1)).Result);
		}

		[Fact]
		public void AnIntersectionWithAnAreaOverTwoSheetsIsEmptyInEitherOrder()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 7.0);
			// A 3D area across two sheets has no cells in common with one sheet's area, so the
			// intersection is #NULL! in either order.
			xls.SetCellValue(5, 1, new TFormula("=SUM(Sheet1:Sheet2!A1:B2 Sheet1!A1:C3)"));
			xls.SetCellValue(6, 1, new TFormula("=SUM(Sheet1!A1:C3 Sheet1:Sheet2!A1:B2)"));
			xls.Recalc();
			Assert.Equal(TFlxFormulaErrorValue.ErrNull, ((TFormula)xls.GetCellValue(5, 1)).Result);
			Assert.Equal(TFlxFormulaErrorValue.ErrNull, ((TFormula)xls.GetCellValue(6, 1)).Result);
		}

		[Fact]
		public void ALambdaInParenthesesIsCalledWithTheArgumentsGiven()
		{
			// LAMBDA(5) takes no argument and gives 5; LAMBDA(a,a+1) applied to 1 gives 2.
			Assert.Equal(new object[] { 5.0, 2.0 }, Calc("=(LAMBDA(5))()", "=(LAMBDA(a,a+1))(1)"));
		}

		[Fact]
		public void AQuestionMarkBeforeAStarNeedsACharacter()
		{
			// ab?* against ab leaves nothing for ?, so COUNTIF is 0 and MATCH #N/A; a?* matches,
			// with b for ?.
			Assert.Equal(new object[] { "ab", 0.0, TFlxFormulaErrorValue.ErrNA, 1.0 },
				Calc("=\"ab\"", "=COUNTIF(D5,\"ab?*\")", "=MATCH(\"ab?*\",D5,0)", "=COUNTIF(D5,\"a?*\")"));
		}

		[Fact]
		public void AnEscapedQuestionMarkInAPatternIsOneQuestionMarkOfTheText()
		{
			// D5 is a?bc and D6 axbc: ~? takes one character of the text, and only a question mark.
			Assert.Equal(new object[] { "a?bc", "axbc", 1.0, 2.0, 1.0, TFlxFormulaErrorValue.ErrNA, 1.0, 1.0 },
				Calc("=\"a?bc\"", "=\"axbc\"", "=MATCH(\"a~?*bc\",D5:D6,0)", "=SEARCH(\"a~?*bc\",\"xa?bc\")", "=MATCH(\"*~?bc\",D5:D6,0)",
					"=MATCH(\"*abcdef\",D5:D6,0)", "=COUNTIF(D5:D6,\"*a~?bc\")", "=COUNTIF(D5:D6,\"*a~?b?\")"));
		}

		[Fact]
		public void ASortedMatchTakesTheLastOfEqualValuesAfterAnExactMatchOfTheRange()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			double[] values = { 1, 2, 2, 2, 3, 4 };
			for (int r = 0; r < values.Length; r++) xls.SetCellValue(r + 1, 1, values[r]);
			xls.SetCellValue(1, 2, new TFormula("=MATCH(2,A1:A6,0)"));
			xls.SetCellValue(2, 2, new TFormula("=MATCH(2,A1:A6)"));
			xls.SetCellValue(3, 2, new TFormula("=MATCH(2.5,A1:A6,1)"));
			xls.Recalc();
			// 1, 2, 2, 2, 3, 4: the exact MATCH of 2 finds row 2, the sorted one the last 2, row
			// 4, and 2.5 also the last 2.
			Assert.Equal(new object[] { 2.0, 4.0, 4.0 }, new object[] { ((TFormula)xls.GetCellValue(1, 2)).Result, ((TFormula)xls.GetCellValue(2, 2)).Result, ((TFormula)xls.GetCellValue(3, 2)).Result });
		}

		[Fact]
		public void AnExactBinaryXMatchFindsOnlyAnEqualValue()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 4; r++) xls.SetCellValue(r, 1, r);
			xls.SetCellValue(1, 2, new TFormula("=XMATCH(2.5,A1:A4,0,2)"));
			xls.SetCellValue(2, 2, new TFormula("=XMATCH(2,A:A,0,2)"));
			xls.Recalc();
			// A binary exact XMATCH of 2.5 gives #N/A, and of 2 over the whole column gives 2.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrNA, 2.0 }, new object[] { ((TFormula)xls.GetCellValue(1, 2)).Result, ((TFormula)xls.GetCellValue(2, 2)).Result });
		}

		[Fact]
		public void ABinaryXMatchOfAWholeColumnLooksBelowTheEmptyCellsAfterItsValues()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 4; r++) xls.SetCellValue(r, 1, r);
			// C29 makes the sheet's used rows reach past A4, so the search over A:A meets the
			// empty A5:A29.
			xls.SetCellValue(29, 3, 5);
			xls.SetCellValue(1, 2, new TFormula("=XMATCH(3.5,A:A,1,2)"));
			xls.Recalc();
			// The next larger than 3.5 is 4, in row 4.
			Assert.Equal(4.0, ((TFormula)xls.GetCellValue(1, 2)).Result);
		}

		[Fact]
		public void AnXMatchFromTheLastCellMeetsTheEmptyCellsOfAColumnAtItsEnd()
		{
			// As a row does (XMATCH(5,1:1,1,-1) is 16384): the empty cell is the next-larger answer of last resort.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 4; r++) xls.SetCellValue(r, 1, r);
			xls.SetCellValue(1, 2, new TFormula("=XMATCH(5,A1:A10,1,-1)"));
			xls.Recalc();
			// Searching from A10 for a value of 5 or more: A1:A4 hold 1 to 4, so the empty A10 is
			// taken as the answer.
			Assert.Equal(10.0, ((TFormula)xls.GetCellValue(1, 2)).Result);
		}

		[Fact]
		public void AnExactLookupAfterAWildcardOneOfTheRangeFindsItsFirstCell()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			object[] values = { 7.0, "banana", 5.0, "apricot", 8.0, 9.0 };
			for (int r = 0; r < values.Length; r++) xls.SetCellValue(r + 1, 1, values[r]);
			// B1 runs wildcard lookups first; the exact lookups below must then find 7 in row 1.
			xls.SetCellValue(1, 2, new TFormula("=MATCH(\"b*\",A1:A6,0)+XMATCH(\"b*\",A1:A6,2)"));
			xls.SetCellValue(2, 2, new TFormula("=MATCH(7,A1:A6,0)"));
			xls.SetCellValue(3, 2, new TFormula("=XMATCH(7,A1:A6)"));
			xls.Recalc();
			Assert.Equal(new object[] { 1.0, 1.0 }, new object[] { ((TFormula)xls.GetCellValue(2, 2)).Result, ((TFormula)xls.GetCellValue(3, 2)).Result });
		}

		[Fact]
		public void ASortedMatchAfterAnExactMatchPassesOverEmptyCellsAmongEqualValues()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			double[] values = { 1, 2, 2, 0, 2, 3 };
			// The 0 is skipped, so A4 stays empty between the 2s in A2:A3 and A5.
			for (int r = 0; r < values.Length; r++) if (values[r] > 0) xls.SetCellValue(r + 1, 1, values[r]);
			xls.SetCellValue(1, 2, new TFormula("=MATCH(2,A1:A6,0)"));
			xls.SetCellValue(2, 2, new TFormula("=MATCH(2,A1:A6)"));
			xls.Recalc();
			// The sorted MATCH of 2 must pass over the empty A4 to the last 2, in row 5.
			Assert.Equal(5.0, ((TFormula)xls.GetCellValue(2, 2)).Result);
		}

		[Fact]
		public void ASortedMatchAfterAnExactMatchThatReadTheRestOfTheRangeFindsItsLastValue()
		{
			// The sorted MATCH stops reading at 4, the exact one reads on to the end, the last sorted one reads nothing.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 8; r++) xls.SetCellValue(r, 1, r);
			string[] formulas = { "=MATCH(3,A1:A8,1)", "=MATCH(0,A1:A8,0)", "=MATCH(9,A1:A8,1)" };
			for (int r = 0; r < formulas.Length; r++) xls.SetCellValue(r + 1, 2, new TFormula(formulas[r]));
			xls.Recalc();
			// 9 is above every value, so the sorted MATCH gives the last row, 8.
			Assert.Equal(8.0, ((TFormula)xls.GetCellValue(3, 2)).Result);
		}

		[Fact]
		public void LookupOfTwoInOneOverMatchesTakesTheLastMatchSkippingErrors()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(3, 1, 7);
			// A3 holds 7: A:A=7 gives TRUE only in row 3, so 1/... is 1 there and #DIV/0!
			// elsewhere; 2 is not found, and the last value below it is the 1 in row 3.
			xls.SetCellValue(1, 2, new TFormula("=LOOKUP(2,1/(A:A=7),ROW(A:A))"));
			xls.Recalc();
			Assert.Equal(3.0, ((TFormula)xls.GetCellValue(1, 2)).Result);
		}

		[Fact]
		public void SortedVLookupAndHLookupOverAnArraySkipErrorsOnBothSidesOfTheMiddle()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(5, 1, 7);
			// A5 holds 7, so 1/(A1:A10=7) is 1 in the 5th place and #DIV/0! in the others; both
			// lookups must skip the errors and find the 1.
			xls.SetCellValue(1, 2, new TFormula("=VLOOKUP(2,1/(A1:A10=7),1)"));
			xls.SetCellValue(2, 2, new TFormula("=HLOOKUP(2,1/{0,0,0,0,1,0,0,0,0,0},1)"));
			xls.Recalc();
			Assert.Equal(new object[] { 1.0, 1.0 }, new[] { ((TFormula)xls.GetCellValue(1, 2)).Result, ((TFormula)xls.GetCellValue(2, 2)).Result });
		}

		[Fact]
		public void ASortedMatchOrLookupOverAnArrayOfOneElementFindsIt()
		{
			// As over a range of one cell: Excel's LOOKUP(5,{3}) is 3.
			Assert.Equal(new object[] { 1.0, 3.0 }, Calc("=MATCH(5,{3},1)", "=LOOKUP(5,{3})"));
		}

		[Fact]
		public void BaseTakesNumbersBelowTwoToThe53()
		{
			// 2^53 is outside the accepted range; 2^53 - 1 gives the text expected here in base
			// 36.
			Assert.Equal(new object[] { TFlxFormulaErrorValue.ErrNum, "2GOSA7PA2GV" }, Calc("=BASE(2^53,2)", "=BASE(2^53-1,36)"));
		}

		[Fact]
		public void ALeftShiftPastSixtyFourBitsKeepsItsValue()
		{
			// 2^47 shifted left 16 bits is 2^63; a right shift by -17 is a left shift by 17,
			// giving 2^64.
			Assert.Equal(new object[] { 9223372036854775808.0, 18446744073709551616.0 }, Calc("=BITLSHIFT(2^47,16)", "=BITRSHIFT(2^47,-17)"));
		}

		[Fact]
		public void TheBitFunctionsOfArraysGiveNumbersToSum()
		{
			// BITAND({1,3,7},{1,2,4}) gives 1, 2 and 4, summing to 7; BITRSHIFT({8,16},1) gives 4
			// and 8; the array IF gives BITAND(1,3) = 1 twice.
			Assert.Equal(new object[] { 7.0, 8.0, 2.0 }, Calc("=SUM(BITAND({1,3,7},{1,2,4}))", "=MAX(BITRSHIFT({8,16},1))",
				"{=SUM(IF({TRUE,TRUE},BITAND(1,3)))}"));
		}

		[Fact]
		public void AFilterWithNothingToShowKeepsItsCalcErrorThroughAnXls()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// B1 is empty, so nothing passes the filter and the result is #CALC!, which the xls
			// save must keep.
			xls.SetCellValue(1, 1, new TFormula("=FILTER(B1,B1>5)"));
			xls.Recalc();
			Assert.Equal(TFlxFormulaErrorValue.ErrCalc, ((TFormula)SaveAndOpen(xls, TFileFormats.Xls).GetCellValue(1, 1)).Result);
		}

		[Fact]
		public void DecimalOfAnEmptyTextInAnArrayIsANumber()
		{
			// DECIMAL of the empty text and of "1" give two numbers, so COUNT gives 2.
			Assert.Equal(new object[] { 2.0 }, Calc("=COUNT(DECIMAL({\"\",\"1\"},2))"));
		}

		[Fact]
		public void RowsColumnsAreasSheetAndSheetsGiveNumbersThatSumAddsFromAnArray()
		{
			// ROWS(A1:A2) and COLUMNS(A1:B1) are 2 each; AREAS, SHEET and SHEETS are 1 each: 7.
			Assert.Equal(new object[] { 7.0 }, Calc("=SUM(CHOOSE({1,2,3,4,5},ROWS(A1:A2),COLUMNS(A1:B1),AREAS(A1),SHEET(),SHEETS()))"));
		}

		[Fact]
		public void MatchAndXMatchGivePositionsThatSumAddsFromAnArray()
		{
			// 3 is in A2, so MATCH and XMATCH each give 2.
			Assert.Equal(new object[] { 4.0 }, Calc("=SUM(CHOOSE({1,2},MATCH(3,A1:A2,0),XMATCH(3,A1:A2)))"));
		}

		[Fact]
		public void CeilingAndFloorOfZeroGiveANumberThatCountTakesFromAnArray()
		{
			Assert.Equal(new object[] { 7.0 }, Calc("=COUNT(CHOOSE({1,2,3,4,5,6,7},CEILING(2,0),FLOOR(2,0),CEILING.MATH(0),FLOOR.MATH(0),"
				+ "CEILING.PRECISE(0),FLOOR.PRECISE(0),ISO.CEILING(0)))"));
		}

		[Fact]
		public void ZeroDepreciationAndGrowthRateGiveANumberThatCountTakesFromAnArray()
		{
			Assert.Equal(new object[] { 6.0 }, Calc("=COUNT(CHOOSE({1,2,3,4,5,6},DB(0,1,5,1),DDB(0,1,5,1),DDB(10,1,5,2,6),SYD(0,1,5,1),SLN(0,1,5),RRI(1,0,0)))"));
		}

		[Fact]
		public void RankAndPercentRankGiveNumbersThatSumAddsFromAnArray()
		{
			// TRUE in A1 is skipped, so 3 ranks 1 in RANK and RANK.EQ; PERCENTRANK of A2 alone for
			// 3 is 1.
			Assert.Equal(new object[] { 3.0 }, Calc("=SUM(CHOOSE({1,2,3},RANK(3,A1:A2),RANK.EQ(3,A1:A2),PERCENTRANK(A2,3)))"));
		}

		[Fact]
		public void DatabaseCountsAndAnEmptyProductGiveNumbersThatSumAndCountTakeFromAnArray()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Qty"); xls.SetCellValue(2, 1, 2.0); xls.SetCellValue(1, 2, "Qty"); xls.SetCellValue(2, 2, 9.0);
			// Both A1:A2 and B1:B2 have the header Qty; DCOUNT and DCOUNTA each find the row with
			// 2, and DPRODUCT with criteria 9 matches no row.
			xls.SetCellValue(1, 4, new TFormula("=SUM(CHOOSE({1,2},DCOUNT(A1:A2,1,A1:A2),DCOUNTA(A1:A2,1,A1:A2)))"));
			xls.SetCellValue(2, 4, new TFormula("=COUNT(CHOOSE({1,2},DPRODUCT(A1:A2,1,B1:B2),1))"));
			xls.Recalc();
			Assert.Equal(2.0, ((TFormula)xls.GetCellValue(1, 4)).Result);
			Assert.Equal(2.0, ((TFormula)xls.GetCellValue(2, 4)).Result);
		}

		[Fact]
		public void ChooseHandsTheRangeItPicksToTheFunctionAroundIt()
		{
			// CHOOSE(2.9,...) truncates to 2; ROWS(A1:CHOOSE(2,A1,A3)) spans A1:A3, three rows.
			Assert.Equal(new object[] { 3.0, 2.0, 3.0, TFlxFormulaErrorValue.ErrDiv0, 4.0, 3.0 },
				Calc("=SUM(CHOOSE(2,9,A1:A2))", "=COUNTA(CHOOSE(1,A1:A2))", "=CHOOSE(2.9,1,3)", "=CHOOSE(1/0,1,2)", "=SUM(CHOOSE({1,2},1,3))",
				"=ROWS(A1:CHOOSE(2,A1,A3))"));
		}

		[Fact]
		public void ARangeOfSheetsShrinksWhenASheetAtItsEndIsDeleted()
		{
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			// The five-argument form writes sheet, row, column, value and format index: each
			// sheet's A1 holds its own number.
			for (int sheet = 1; sheet <= 3; sheet++) xls.SetCellValue(sheet, 1, 1, (double)sheet, 0);
			xls.SetCellValue(1, 2, 1, new TFormula("=SUM(Sheet1:Sheet3!A1)"), 0);
			// Deletes sheet 3, the end of the formula's range, so the range shrinks to
			// Sheet1:Sheet2 and sums 1 + 2 = 3.
			xls.DeleteSheet(3, 1);
			xls.Recalc();
			TFormula formula = (TFormula)xls.GetCellValue(1, 2, 1);
			Assert.Equal("=SUM(Sheet1:Sheet2!A1)", formula.Text);
			Assert.Equal(3.0, formula.Result);
		}

		[Fact]
		public void R1C1ReferencesKeepWhichPartIsAbsolute()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.FormulaReferenceStyle = TReferenceStyle.R1C1;
			// In T20, R1C[1] is row 1 absolute and one column right (U), so it becomes U$1; C3 is
			// column C absolute.
			xls.SetCellValue(20, 20, new TFormula("=R1C[1]+SUM(C3)"));
			xls.FormulaReferenceStyle = TReferenceStyle.A1;
			Assert.Equal("=U$1+SUM($C:$C)", ((TFormula)xls.GetCellValue(20, 20)).Text);
		}

		[Fact]
		public void AColumnWidthReadFromXlsxIsSavedAgain()
		{
			// A column block read from a file is made to follow the default width; its own width (custom width bit) still wins.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetColWidth(2, 5120);
			// Two round trips, so the width must survive being read from xlsx and written again.
			XlsFile twice = SaveAndOpen(SaveAndOpen(xls, TFileFormats.Xlsx), TFileFormats.Xlsx);
			Assert.Equal(5120, twice.GetColWidth(2));
		}

		[Fact]
		public void AnXlsxFileHasTheWindowsItGives()
		{
			// The sheet views (frozen panes, selected tab) belong to the file's windows, not to the one a new workbook starts with.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// A new workbook saved and reopened must have one window.
			Assert.Equal(1, SaveAndOpen(xls, TFileFormats.Xlsx).WindowCount);
		}

		[Fact]
		public void ARichStringCellIsReadBackWithItsRuns()
		{
			// The runs of a string cell name their fonts in the workbook's font list.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFont bold = xls.GetDefaultFont;
			bold.Style = TFlxFontStyles.Bold;
			// Run 1 starts at 0 in the bold font, run 2 at 4 in font 0: Bold and Plain.
			xls.SetCellValue(1, 1, new TRichString("BoldPlain", new[] { new TRTFRun(0, xls.AddFont(bold)), new TRTFRun(4, 0) }, xls));
			TRichString back = (TRichString)SaveAndOpen(xls, TFileFormats.Xlsx).GetCellValue(1, 1);
			Assert.Equal(2, back.RTFRunCount);
		}

		[Fact]
		public void ARunWithAnRgbColorKeepsItInAnXlsFile()
		{
			// A font that only a run uses has no cell format extension to carry its RGB color: its FONT record
			// names the nearest palette color (red is 10).
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFont red = xls.GetDefaultFont;
			red.Color = TExcelColor.FromArgb(0xFF, 0, 0);
			xls.SetCellValue(1, 1, new TRichString("Red plain", new[] { new TRTFRun(0, xls.AddFont(red)), new TRTFRun(3, 0) }, xls));
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook(ms);
				NPOI.HSSF.UserModel.HSSFRichTextString text = (NPOI.HSSF.UserModel.HSSFRichTextString)wb.GetSheetAt(0).GetRow(0).GetCell(0).RichStringCellValue;
				// NPOI reads the font of the first run; its palette color index must be 10.
				Assert.Equal(10, wb.GetFontAt(text.GetFontOfFormattingRun(0)).Color);
			}
		}

		[Fact]
		public void ARichStringOfAnXlsFileThatTurnsTwoByteInItsSecondContinueRecordKeepsItsRuns()
		{
			// Excel may store each piece of a long shared string 8 or 16 bits wide; a switch to 16 bits in a
			// later CONTINUE record must keep the string's flags (here the runs), not take the previous piece's.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFont bold = xls.GetDefaultFont;
			bold.Style = TFlxFontStyles.Bold;
			xls.SetCellValue(1, 1, new TRichString("abcdef", new[] { new TRTFRun(0, xls.AddFont(bold)), new TRTFRun(4, 0) }, xls));
			MemoryStream saved = new MemoryStream();
			xls.Save(saved, TFileFormats.Xls);
			NPOI.POIFS.FileSystem.POIFSFileSystem fs = new NPOI.POIFS.FileSystem.POIFSFileSystem(new MemoryStream(saved.ToArray()));
			MemoryStream book = new MemoryStream();
			using (Stream s = fs.CreateDocumentInputStream("Workbook")) s.CopyTo(book);
			byte[] data = book.ToArray();
			// Walks the records of the Workbook stream, each a 2-byte id and 2-byte length, to the
			// record with id 0xFC; end is the offset past its body.
			int sst = 0;
			while (BitConverter.ToUInt16(data, sst) != 0xFC) sst += 4 + BitConverter.ToUInt16(data, sst + 2);
			int end = sst + 4 + BitConverter.ToUInt16(data, sst + 2);
			Assert.Equal(0x08, data[sst + 14]); // one string, 8 bits wide, with runs
			byte[] Record(int id, byte[] body) => BitConverter.GetBytes((ushort)id).Concat(BitConverter.GetBytes((ushort)body.Length)).Concat(body).ToArray();
			// The record is rebuilt in three pieces: the first 13 bytes of the body and the
			// characters ab, then cd 8 bits wide, then ef 16 bits wide, followed by the original
			// body after its six characters.
			byte[] pieces = Record(0xFC, data.Skip(sst + 4).Take(13 + 2).ToArray())
				.Concat(Record(0x3C, new byte[] { 0, (byte)'c', (byte)'d' }))
				.Concat(Record(0x3C, new byte[] { 1, (byte)'e', 0, (byte)'f', 0 }.Concat(data.Skip(sst + 4 + 13 + 6).Take(end - sst - 4 - 13 - 6)).ToArray()))
				.ToArray();
			// The Workbook stream is replaced with the edited bytes, then the whole compound file
			// is written again.
			fs.Root.GetEntry("Workbook").Delete();
			fs.CreateDocument(new MemoryStream(data.Take(sst).Concat(pieces).Concat(data.Skip(end)).ToArray()), "Workbook");
			MemoryStream edited = new MemoryStream();
			fs.WriteFileSystem(edited);
			edited.Position = 0;
			XlsFile read = new XlsFile(true);
			read.Open(edited);
			// A save and reopen after reading checks that the runs read from the pieces are
			// written back too.
			TRichString back = Assert.IsType<TRichString>(SaveAndOpen(read, TFileFormats.Xls).GetCellValue(1, 1));
			Assert.Equal("abcdef", back.Value);
			Assert.Equal(2, back.RTFRunCount);
		}

		private static XlsFile WithPicture(int row1, int row2)
		{
			byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			// The picture is in column B and its rows are given 1-based, so 1 is taken off each
			// for NPOI's zero-based anchor.
			wb.CreateSheet("Data").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 0, 0, 1, row1 - 1, 2, row2 - 1), wb.AddPicture(png, NPOI.SS.UserModel.PictureType.PNG));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				xls.Open(ms);
			}
			return xls;
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void APictureBelowInsertedRowsMovesDownAndGoesWithItsDeletedRows(TFileFormats format)
		{
			XlsFile xls = WithPicture(10, 12);
			// The picture covers rows 10 to 12; two rows inserted at 3 move its top to 12.
			xls.InsertAndCopyRange(new TXlsCellRange(3, 1, 4, FlxConsts.Max_Columns + 1), 3, 1, 1, TFlxInsertMode.ShiftRowDown, TRangeCopyMode.None);
			Assert.Equal(12, SaveAndOpen(xls, format).GetObjectProperties(1, null, false).Anchor.Row1);
			// Deleting row 1 moves the picture's top up to 11.
			xls.DeleteRange(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), TFlxInsertMode.ShiftRowDown);
			Assert.Equal(11, xls.GetObjectProperties(1, null, false).Anchor.Row1);
			// Rows 10 to 14 hold the whole picture, so it is deleted with them.
			xls.DeleteRange(new TXlsCellRange(10, 1, 14, FlxConsts.Max_Columns + 1), TFlxInsertMode.ShiftRowDown);
			Assert.Equal(0, SaveAndOpen(xls, format).ObjectCount);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void APictureInsideACopiedRangeIsCopiedWithEachCopy(TFileFormats format)
		{
			XlsFile xls = WithPicture(2, 3);
			TExcelObjectList objects = new TExcelObjectList(true);
			// Rows 1 to 3 are copied twice below row 3: the picture at row 2 gets copies at rows 5
			// and 8.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 1, 3, FlxConsts.Max_Columns + 1), 4, 1, 2, TFlxInsertMode.ShiftRowDown, TRangeCopyMode.All, null, 0, objects);
			XlsFile back = SaveAndOpen(xls, format);
			Assert.Equal(3, back.ObjectCount);
			Assert.Equal(new[] { 2, 5, 8 }, Enumerable.Range(1, 3).Select(i => back.GetObjectProperties(i, null, false).Anchor.Row1).OrderBy(r => r).ToArray());
			Assert.Single(objects.BinaryWrite(2));
		}

		private static XlsFile WithChart()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 4, 0, 12, 0, 9, 0);
			xls.AddChart(props, TChartType.Bar, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$B$2:$B$4", null, null, null, null, null, null, 0, 0, 0));
			return xls;
		}

		[Fact]
		public void AChartSeriesGrowsWithRowsInsertedInsideIt()
		{
			XlsFile xls = WithChart();
			// A row inserted at 3, inside B2:B4, makes the series grow to B2:B5.
			xls.InsertAndCopyRange(new TXlsCellRange(3, 1, 3, FlxConsts.Max_Columns + 1), 3, 1, 1, TFlxInsertMode.ShiftRowDown, TRangeCopyMode.None);
			Assert.Equal("=Sheet1!$B$2:$B$5", xls.GetChart(1, null).GetSeries(1, true, false, false).DataDefinition);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void APictureInsideAMovedRangeMovesWithIt(TFileFormats format)
		{
			XlsFile xls = WithPicture(2, 3);
			// A1:D4 moves to F10, 9 rows down and 5 columns right: the picture at row 2, column 2
			// goes to row 11, column 7.
			xls.MoveRange(new TXlsCellRange(1, 1, 4, 4), 10, 6, TFlxInsertMode.NoneDown, true);
			TClientAnchor anchor = SaveAndOpen(xls, format).GetObjectProperties(1, null, false).Anchor;
			Assert.Equal((11, 7), (anchor.Row1, anchor.Col1));
		}

		[Fact]
		public void AChartSeriesFollowsTheCellsItShowsWhenTheyMove()
		{
			XlsFile xls = WithChart();
			// A1:B5 moves to E1, so the series in B2:B4 goes to F2:F4.
			xls.MoveRange(new TXlsCellRange(1, 1, 5, 2), 1, 5, TFlxInsertMode.NoneDown, true);
			Assert.Equal("=Sheet1!$F$2:$F$4", xls.GetChart(1, null).GetSeries(1, true, false, false).DataDefinition);
		}

		[Fact]
		public void FormulasMovedWithoutTheirReferencesShiftByRowsAndColumns()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 2, new TFormula("=A1*2"));
			xls.SetCellValue(2, 2, new TFormula("=A2*2"));
			xls.SetCellValue(10, 1, new TFormula("=B1"));
			// With false, formulas are moved as copies: B2's =A2*2 lands in E11 as =D11*2, and
			// A10's =B1 is not updated.
			xls.MoveRange(new TXlsCellRange(1, 1, 2, 2), 10, 4, TFlxInsertMode.NoneDown, false);
			Assert.Equal("=D11*2", ((TFormula)xls.GetCellValue(11, 5)).Text);
			Assert.Equal("=B1", ((TFormula)xls.GetCellValue(10, 1)).Text);
		}

		[Fact]
		public void AFormulaOnCellsThatALaterMoveCoversBecomesARefError()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 2, 5.0);
			xls.SetCellValue(1, 4, new TFormula("=A10"));
			xls.MoveRange(new TXlsCellRange(5, 6, 5, 6), 6, 6, TFlxInsertMode.NoneDown, true);
			// B1 is moved onto A10, the cell D1 names, so that reference becomes #REF!.
			xls.MoveRange(new TXlsCellRange(1, 2, 1, 2), 10, 1, TFlxInsertMode.NoneDown, true);
			Assert.Equal("=#REF!", ((TFormula)xls.GetCellValue(1, 4)).Text);
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void APictureInARangeCopiedFromAnotherSheetOrWorkbookArrivesWithIt(TFileFormats format)
		{
			XlsFile source = WithPicture(2, 3);
			// Inserting an empty sheet from a new workbook at position 1 makes the picture's sheet
			// number 2.
			source.InsertAndCopySheets(1, 1, 1, new XlsFile(1, TExcelFileFormat.v2019, true));
			source.ActiveSheet = 1;
			// Copies A1:D4 of sheet 2 to A6 of sheet 1: the picture at row 2 arrives at row 7.
			source.InsertAndCopyRange(new TXlsCellRange(1, 1, 4, 4), 6, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.All, source, 2);
			XlsFile other = new XlsFile(1, TExcelFileFormat.v2019, true);
			other.InsertAndCopyRange(new TXlsCellRange(1, 1, 4, 4), 6, 1, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.All, source, 2);
			Assert.Equal(7, SaveAndOpen(source, format).GetObjectProperties(1, null, false).Anchor.Row1);
			Assert.Equal(7, SaveAndOpen(other, format).GetObjectProperties(1, null, false).Anchor.Row1);
		}

		[Fact]
		public void CellsInsertedIntoPartOfTheRowsLeaveTheRowHeightsInPlace()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(5, 1, 5.0);
			xls.SetRowHeight(5, 700);
			// Only B2:B3 are shifted, so row 5's height and A5's value stay in place.
			xls.InsertAndCopyRange(new TXlsCellRange(2, 2, 3, 2), 2, 2, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			Assert.Equal(700, xls.GetRowHeight(5));
			Assert.Equal(5.0, xls.GetCellValue(5, 1));
		}

		[Fact]
		public void AnAutoFilterKeepsItsRowsWhenAColumnIsInsertedInIt()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			wb.CreateSheet("Data").SetAutoFilter(NPOI.SS.Util.CellRangeAddress.ValueOf("A1:C30"));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			// A column inserted at B, inside A1:C30, widens the filter to A1:D30 without changing
			// its rows.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 2, FlxConsts.Max_Rows + 1, 2), 1, 2, 1, TFlxInsertMode.ShiftColRight, TRangeCopyMode.None);
			Assert.Equal("A1:D30", xls.GetAutoFilterRange().CellRef);
		}

		[Fact]
		public void ReferencesToCellsAMoveOverwritesBecomeRefErrors()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 5, new TFormula("=C2+SUM(C1:C3)+SUM(B1:C3)+A2"));
			xls.MoveRange(new TXlsCellRange(1, 1, 3, 1), 1, 3, TFlxInsertMode.NoneDown, true);
			// A1:A3 moves onto C1:C3: C2 and C1:C3 are overwritten and become #REF!, B1:C3 is only
			// partly covered and stays, and A2 follows to C2.
			Assert.Equal("=#REF!+SUM(#REF!)+SUM(B1:C3)+C2", ((TFormula)xls.GetCellValue(1, 5)).Text);
		}

		[Fact]
		public void DefinedNamesFollowMoveRange()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			wb.CreateSheet("Sheet1");
			NPOI.SS.UserModel.IName moved = wb.CreateName(), over = wb.CreateName();
			moved.NameName = "Moved"; moved.RefersToFormula = "Sheet1!$A$1:$A$3";
			over.NameName = "Over"; over.RefersToFormula = "Sheet1!$C$2";
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				xls.Open(new MemoryStream(ms.ToArray()));
			}
			xls.MoveRange(new TXlsCellRange(1, 1, 3, 1), 1, 3, TFlxInsertMode.NoneDown, true);
			Assert.Equal("Sheet1!$C$1:$C$3", xls.GetNamedRange(1).RangeFormula);
			// Moved follows A1:A3 to C1:C3, and Over's C2 is covered by the move, so it reads
			// #REF!.
			Assert.Equal("Sheet1!#REF!", xls.GetNamedRange(2).RangeFormula);
		}

		[Fact]
		public void TheArrowsOfAnAutoFilterGoWhereMoveRangeTakesIt()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetAutoFilter(1, 1, 3);
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xls);
			ms.Position = 0;
			// Reopening the xls gives the filter its arrow objects, one per column, which the move
			// must take along.
			xls.Open(ms);
			xls.MoveRange(new TXlsCellRange(1, 1, 5, 3), 1, 5, TFlxInsertMode.NoneDown, true);
			Assert.Equal("E1:G1", xls.GetAutoFilterRange().CellRef);
			// A1:C5 moves to E1: the filter becomes E1:G1 and the arrows go to columns 5 to 7.
			Assert.Equal(new[] { 5, 6, 7 }, new[] { 1, 2, 3 }.Select(i => xls.GetObjectProperties(i, true).Anchor.Col1));
		}

		[Fact]
		public void WholeRowsCopiedFromAnotherWorkbookTakeTheirHeightAndFormat()
		{
			XlsFile source = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat italic = source.GetDefaultFormat;
			italic.Font.Style = TFlxFontStyles.Italic;
			source.SetRowHeight(2, 800);
			source.SetRowFormat(3, source.AddFormat(italic));
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// Rows 2 and 3 of the other workbook are copied to rows 10 and 11.
			xls.InsertAndCopyRange(new TXlsCellRange(2, 1, 3, FlxConsts.Max_Columns + 1), 10, 1, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.All, source, 1);
			Assert.Equal(800, xls.GetRowHeight(10));
			Assert.Equal(TFlxFontStyles.Italic, xls.GetFormat(xls.GetRowFormat(11)).Font.Style & TFlxFontStyles.Italic);
		}

		[Fact]
		public void AHyperlinkCopiedFromAnotherSheetReplacesTheOneItLandsOn()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.AddHyperLink(new TXlsCellRange(3, 2, 3, 2), new THyperLink(THyperLinkType.URL, "https://old.example", "", "", ""));
			xls.ActiveSheet = 2;
			xls.AddHyperLink(new TXlsCellRange(2, 1, 2, 1), new THyperLink(THyperLinkType.URL, "https://new.example", "", "", ""));
			xls.ActiveSheet = 1;
			// Sheet 2's A2 link lands on B3, replacing the link already there.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 1, 2, 2), 2, 2, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.All, xls, 2);
			Assert.Equal(1, xls.HyperLinkCount);
			Assert.Equal(("B3", "https://new.example"), (xls.GetHyperLinkCellRange(1).CellRef, xls.GetHyperLink(1).Text));
		}

		[Fact]
		public void AHyperlinkCopiedOverlappingItsSourceReplacesTheOneItLandsOn()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.AddHyperLink(new TXlsCellRange(1, 1, 1, 1), new THyperLink(THyperLinkType.URL, "https://a1.example", "", "", ""));
			xls.AddHyperLink(new TXlsCellRange(2, 1, 2, 1), new THyperLink(THyperLinkType.URL, "https://a2.example", "", "", ""));
			// A1 is copied twice onto A1 and A2, so A2's link is replaced by A1's: two links, both
			// the same.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 1, 1, 1), 1, 1, 2, TFlxInsertMode.NoneDown, TRangeCopyMode.All);
			Assert.Equal(new[] { "https://a1.example", "https://a1.example" }, new[] { xls.GetHyperLink(1).Text, xls.GetHyperLink(2).Text });
			Assert.Equal(2, xls.HyperLinkCount);
		}

		[Fact]
		public void WholeColumnsCopiedFromAnotherSheetTakeTheirWidth()
		{
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 2;
			xls.SetColWidth(3, 5000);
			xls.SetColHidden(4, true);
			xls.ActiveSheet = 1;
			// Columns C and D of sheet 2 go to F and G: F takes the width 5000, G the hidden
			// state.
			xls.InsertAndCopyRange(new TXlsCellRange(1, 3, FlxConsts.Max_Rows + 1, 4), 1, 6, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.All, xls, 2);
			Assert.Equal(5000, xls.GetColWidth(6));
			Assert.True(xls.GetColHidden(7));
		}

		[Theory]
		[InlineData(TFileFormats.Xlsx)]
		[InlineData(TFileFormats.Xls)]
		public void TheFirstTabShownIsKeptApartFromTheActiveSheet(TFileFormats format)
		{
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 2;
			// The first tab shown is set without changing the active sheet, so the two must stay
			// apart after the round trip.
			xls.FirstSheetVisible = 3;
			Assert.Equal(2, xls.ActiveSheetForActiveWindow);
			XlsFile back = SaveAndOpen(xls, format);
			Assert.Equal(2, back.ActiveSheet);
			Assert.Equal(3, back.FirstSheetVisible);
		}

		[Fact]
		public void SaveExternalLinkValuesIsReadFromAndWrittenToTheXlsBookBoolRecord()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// A new workbook starts with this option on.
			Assert.True(xls.OptionsSaveExternalLinkValues);
			xls.OptionsSaveExternalLinkValues = false;
			XlsFile back = SaveAndOpen(xls, TFileFormats.Xls);
			Assert.False(back.OptionsSaveExternalLinkValues);
			back.OptionsSaveExternalLinkValues = true;
			Assert.True(SaveAndOpen(back, TFileFormats.Xls).OptionsSaveExternalLinkValues);
		}

		[Fact]
		public void PageBreaksFollowInsertedAndDeletedRowsAndColumns()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// A horizontal break at row 10 and a vertical one at column 5.
			xls.InsertHPageBreak(10, false);
			xls.InsertVPageBreak(5, false);
			xls.InsertAndCopyRange(new TXlsCellRange(3, 1, 4, FlxConsts.Max_Columns + 1), 3, 1, 1, TFlxInsertMode.ShiftRowDown, TRangeCopyMode.None);
			xls.InsertAndCopyRange(new TXlsCellRange(1, 2, FlxConsts.Max_Rows + 1, 3), 1, 2, 1, TFlxInsertMode.ShiftColRight, TRangeCopyMode.None);
			// Two rows inserted at 3 move the row break to 12, and two columns at B move the
			// column break to 7.
			Assert.True(xls.HasHPageBreak(12));
			Assert.True(xls.HasVPageBreak(7));
			// Deleting rows 1 to 5 moves the row break to 7; one row break is left.
			xls.DeleteRange(new TXlsCellRange(1, 1, 5, FlxConsts.Max_Columns + 1), TFlxInsertMode.ShiftRowDown);
			Assert.True(xls.HasHPageBreak(7));
			Assert.Equal(1, xls.HPageBreakCount);
		}

		[Fact]
		public void VirtualModeJumpsToTheSheetTheHandlerNamesInAnXlsFile()
		{
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			// Writes sheets 1 to 3, each with A1:B2 holding 10 * sheet + 0 to 3, in the order A1,
			// B1, A2, B2; the last argument is the format index.
			for (int i = 0; i < 12; i++) xls.SetCellValue(1 + i / 4, 1 + i % 4 / 2, 1 + i % 2, 10 * (1 + i / 4) + i % 4, -1);
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xls);
			ms.Position = 0;
			XlsFile reader = new XlsFile(true);
			reader.VirtualMode = true;
			string read = "";
			reader.VirtualCellStartReading += (sender, e) => e.NextSheet = "Sheet1";
			// Reading starts at Sheet1; after A1 (10) the handler asks for Sheet3, whose four
			// cells are then read: 30 to 33.
			reader.VirtualCellRead += (sender, e) => { read += e.Cell.Value + " "; if (e.Cell.Row == 1 && e.Cell.Col == 1) e.NextSheet = "Sheet3"; };
			reader.Open(ms);
			Assert.Equal("10 30 31 32 33 ", read);
		}

		[Fact]
		public void IgnoreFormulaTextReadsAFormulaCellWithoutItsText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, new TFormula("=1+2"));
			xls.Recalc();
			// With IgnoreFormulaText, the formula's Text is null while its Result is still read.
			xls.IgnoreFormulaText = true;
			TFormula f = (TFormula)xls.GetCellValue(1, 1);
			Assert.Null(f.Text);
			Assert.Equal(3.0, f.Result);
		}

		[Fact]
		public void TheThemePackageOfAnXlsFileCarriesNoTimeOfSaving()
		{
			// SaveForHashing writes the xls records, whose theme record holds a zip package: its entries' date and time
			// (at 10 in each local header) would make the same content hash differently when saved at another time.
			MemoryStream ms = new MemoryStream();
			new XlsFile(1, TExcelFileFormat.v2019, true).Save(ms, TFileFormats.Xls);
			byte[] b = ms.ToArray();
			// Searches the saved bytes for the zip local header mark; bytes 10 to 13 after it hold
			// the entry's time and date.
			int pk = 0;
			while (!(b[pk] == 0x50 && b[pk + 1] == 0x4B && b[pk + 2] == 3 && b[pk + 3] == 4)) pk++;
			Assert.Equal(new byte[] { 0, 0, 0x21, 0 }, b.Skip(pk + 10).Take(4).ToArray()); // 1980-01-01 00:00
		}

		[Fact]
		public void SetCellFromStringKeepsTextInACellFormattedAsText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat text = xls.GetDefaultFormat;
			text.Format = "@";
			xls.SetCellFormat(1, 1, xls.AddFormat(text));
			// A1 has the text format, so 007 stays text; A2 has none and reads as 7.
			xls.SetCellFromString(1, 1, "007");
			xls.SetCellFromString(2, 1, "007");
			Assert.Equal("007", xls.GetCellValue(1, 1).ToString());
			Assert.Equal(7.0, xls.GetCellValue(2, 1));
		}

		[Fact]
		public void ColumnsCopiedFromAnotherSheetLeaveTheColumnsAtTheSourcePlaceAlone()
		{
			// The source column B has no record: the copy clears the column it lands on (E), not B of this sheet.
			XlsFile xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 2;
			xls.SetColWidth(3, 3000);
			xls.ActiveSheet = 1;
			xls.SetColWidth(2, 5000);
			xls.SetColWidth(5, 7000);
			xls.InsertAndCopyRange(new TXlsCellRange(1, 2, FlxConsts.Max_Rows + 1, 3), 1, 5, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.All, xls, 2);
			// Column B keeps 5000, E is reset to the default since the source has no record, and F
			// takes 3000.
			Assert.Equal(new[] { 5000, xls.DefaultColWidth, 3000 }, new[] { xls.GetColWidth(2), xls.GetColWidth(5), xls.GetColWidth(6) });
		}

		[Fact]
		public void ValidationOfAWholeXlsColumnCoversTheWholeColumn()
		{
			// An xls range to row 65536 stands for the whole column (FlxConsts.KeepXlsFullRanges), as conditional formats and formulas read it.
			var npoi = new NPOI.HSSF.UserModel.HSSFWorkbook();
			var sheet = npoi.CreateSheet("S");
			var helper = sheet.GetDataValidationHelper();
			// The rule covers zero-based rows 0 to 65535 of column 1, B1:B65536.
			sheet.AddValidationData(helper.CreateValidation(helper.CreateExplicitListConstraint(new[] { "a", "b" }), new NPOI.SS.Util.CellRangeAddressList(0, 65535, 1, 1)));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				npoi.Write(ms);
				ms.Position = 0;
				xls.Open(ms);
			}
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Read))
				using (var reader = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
					Assert.Contains("sqref=\"B1:B1048576\"", reader.ReadToEnd());
			}
		}

		[Fact]
		public void AnXlsxAsksEveryExcelToRecalculateWithAlwaysRecalc()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// AlwaysRecalc writes calcId 0, which asks every reader of the file to recalculate.
			xls.RecalcVersion = TRecalcVersion.AlwaysRecalc;
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xlsx);
			using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(ms.ToArray())))
			using (StreamReader r = new StreamReader(zip.GetEntry("xl/workbook.xml").Open()))
				Assert.Contains("<calcPr calcId=\"0\"", r.ReadToEnd());
			xls.RecalcVersion = TRecalcVersion.Never;
			// Saving again with Never must not throw.
			xls.Save(new MemoryStream(), TFileFormats.Xlsx);
		}

		[Fact]
		public void ANewXlsxSaysTheLatestCalculationEngine()
		{
			MemoryStream ms = new MemoryStream();
			// A new xlsx must hold calcId 191029.
			new XlsFile(1, TExcelFileFormat.v2016, true).Save(ms, TFileFormats.Xlsx);
			using (var zip = new System.IO.Compression.ZipArchive(ms))
			using (StreamReader r = new StreamReader(zip.GetEntry("xl/workbook.xml").Open()))
				Assert.Contains("<calcPr calcId=\"191029\"", r.ReadToEnd());
		}

		[Fact]
		public void ChiTestOfActualValuesEqualToTheExpectedOnesIsOne()
		{
			// Actual values equal to the expected ones give a chi-square of 0 and a probability of
			// 1.
			Assert.Equal(new object[] { 1.0 }, Calc("=CHITEST({1,2,3},{1,2,3})"));
		}
	}
}
