using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// FlexCelHtmlExport writes the active sheet of a workbook as a whole HTML page: the CSS of its formats in the head,
	/// its cells as a table in the body.
	/// </summary>
	public class HtmlExportTests
	{
		[Fact]
		public void ExportWritesAPageWithTheCellsAndTheirFormats()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The changed default is added as a format of its own; A1's class in the page is then
			// flx1, while cells without a format get flx0.
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "Item");
			xls.SetCellValue(2, 2, 7.0);

			// A random name in the temp folder; the finally deletes it even when an assertion
			// fails.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".htm");
			try
			{
				new FlexCelHtmlExport(xls, true).Export(path, null, null);
				string html = File.ReadAllText(path);
				Assert.StartsWith("<!DOCTYPE html>", html);
				Assert.Contains(".flx1 {", html);
				Assert.Contains("font-weight:bold", html);
				// The text may come inside a span or not; the pattern takes both.
				Assert.Matches("<td class='flx1'>(<span[^>]*>)?Item(</span>)?</td>", html);
				Assert.Matches(">7(</span>)?</td>", html);
				Assert.EndsWith("</html>", html.TrimEnd());
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void APrintAreaOfWholeColumnsLimitsTheExport()
		{
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			NPOI.SS.UserModel.IRow row = wb.CreateSheet("Data").CreateRow(0);
			row.CreateCell(0).SetCellValue("outside");
			row.CreateCell(1).SetCellValue("inside");
			// "$B:$B" is the whole of column B: B1 is inside the print area, A1 outside.
			wb.SetPrintArea(0, "$B:$B");
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			Assert.Contains("inside", html.ToString());
			Assert.DoesNotContain("outside", html.ToString());
		}

		[Fact]
		public void AMergedRangePastTheUsedColumnsWidensTheTable()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Title");
			// A1:C1 is merged though only A1 has a value, so the table needs three columns.
			xls.MergeCells(1, 1, 1, 3);

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			Assert.Contains("<col class='flx0' span='3'", html.ToString());
			Assert.Contains("colspan = '3'", html.ToString());
		}

		[Fact]
		public void AChartPastTheUsedCellsIsWrittenAsAnImage()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 3; r++) xls.SetCellValue(r, 1, r * 10);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			// The chart's anchor lies outside the used cells A1:A3; its image must still be
			// written.
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 6, 0);
			xls.AddChart(props, TChartType.Pie, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$3", null, null, null, null, null, null, 0, 0, 0));

			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			// EmbedImages puts the PNG into the page as a data URI instead of a file beside it.
			export.EmbedImages = true;
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			Assert.Matches("<img src='data:image/png;base64,[^']+'", html.ToString());
		}

		[Fact]
		public void AChartSheetIsWrittenAsAnImageOfItsLandscapePage()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 10);
			xls.AddChartSheet(2, TChartType.Bar, new ChartStyle(2), false, true, false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$1", null, null, null, null, null, null, 0, 0, 0));
			xls.ActiveSheet = 2;
			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			export.EmbedImages = true;
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			// 792pt by 612pt is 11 by 8.5 inches at 72 points an inch: a letter page turned on its
			// side.
			Assert.Matches("<img src='data:image/png;base64,[^']+'[^>]*width:792pt;height:612pt;", html.ToString());
		}

		[Fact]
		public void Html32WritesTheCellFontAsTags()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			fmt.Font.Underline = TFlxUnderline.Single;
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "Item");

			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			export.HtmlVersion = THtmlVersion.Html_32;
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			// Html 3.2 gets the font as tags inside the cell, bold outside underline.
			Assert.Contains("><b><u>Item</u></b></td>", html.ToString());
		}

		[Fact]
		public void TheColourOfARichTextRunIsWritten()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFont red = xls.GetDefaultFont;
			red.Color = TExcelColor.FromArgb(255, 0, 0);
			// The run starts at index 1 (0 the first), so "a" keeps the cell font and "b" is red.
			xls.SetCellValue(1, 1, new TRichString("ab", new[] { new TRTFRun(1, xls.AddFont(red)) }, xls));

			foreach (THtmlVersion version in new[] { THtmlVersion.Html_5, THtmlVersion.Html_32 })
			{
				FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
				export.HtmlVersion = version;
				StringWriter html = new StringWriter();
				export.Export(html, null, null, null);
				// Html 5 writes the colour as a span style, Html 3.2 as a font tag; the pattern
				// takes either.
				Assert.Matches(">a<(span style='color:#FF0000;'|font color='#FF0000')>b</", html.ToString());
			}
		}

		[Fact]
		public void TextThatDoesNotWrapKeepsItsSpacesAndDropsItsBreaks()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "  a  b\nc");
			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// Leading spaces become &#160; pairs, the middle pair a space then &#160; so that HTML
			// does not fold them into one, and the line break is dropped, joining "b" and "c".
			Assert.Contains(">&#160;&#160;a &#160;bc<", html.ToString());
		}

		[Fact]
		public void Html32EncodesTheFontFamilyInTheTableStyle()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Item");
			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			export.HtmlVersion = THtmlVersion.Html_32;
			// The family holds single quotes, and the table's style attribute is itself in single
			// quotes, so they are written as &#39;.
			export.HtmlFont += (sender, e) => e.FontFamily = "'My Font',serif";
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			Assert.Contains("style='border-collapse:collapse;font-family:&#39;My Font&#39;,serif;", html.ToString());
		}

		[Fact]
		public void TheRowsUnderAMergedRangeWriteNoCellsItCovers()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "a");
			// "z" in C3 makes the table three rows by three columns, so the merged B1:C2 lies
			// inside it.
			xls.SetCellValue(3, 3, "z");
			xls.MergeCells(1, 2, 2, 3);

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// Row 1: A1 and the merged B1:C2; row 2: only A2.
			Assert.Matches(">a</td>\\s*<td class = 'flx0' colspan = '2' rowspan ='2'></td>\\s*</tr>\\s*<tr[^>]*>\\s*<td class = 'flx0'></td>\\s*</tr>", html.ToString());
		}

		[Fact]
		public void RightAlignedTextSpillsLeftOnlyUpToAMergedRange()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.HAlignment = THFlxAlignment.right;
			xls.SetCellFormat(1, 4, xls.AddFormat(fmt));
			xls.SetCellValue(1, 4, "A rather long right aligned text that spills");
			xls.SetCellValue(2, 1, "x");
			xls.MergeCells(1, 2, 2, 2);

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// D1 spills into the empty C1 and stops at the merged B1:B2, which keeps its own cell.
			Assert.Contains("rowspan ='2'", html.ToString());
			Assert.Contains("<td class='flx1' colspan = '2'>", html.ToString());
		}

		[Fact]
		public void ALinkToACellOfItsOwnSheetJumpsToThatCell()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Go");
			xls.AddHyperLink(new TXlsCellRange(1, 1, 1, 1), new THyperLink(THyperLinkType.CurrentWorkbook, "", "", null, "C3"));
			xls.SetCellValue(3, 3, "There");

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// The anchor id is the sheet name upper-cased and the cell, so link and target match
			// within one page.
			Assert.Contains("<a href=\"#FLXCELL_SHEET1-C3\"", html.ToString());
			Assert.Contains("<a id=\"FLXCELL_SHEET1-C3\"></a>There", html.ToString());
		}

		[Fact]
		public void MhtmlKeepsItsImagesInsideTheArchive()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 10);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 6, 0);
			xls.AddChart(props, TChartType.Pie, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1", null, null, null, null, null, null, 0, 0, 0));

			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			try
			{
				FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
				export.HtmlFileFormat = THtmlFileFormat.MHtml;
				// MHtml keeps the chart's PNG as a part of the .mht itself: the folder must hold
				// that one file only.
				export.Export(Path.Combine(dir, "book.mht"), null, null);
				Assert.Contains("Content-Type: image/png", File.ReadAllText(Path.Combine(dir, "book.mht")));
				Assert.Single(Directory.GetFiles(dir));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void XhtmlWithALinkTooltipIsWellFormedXml()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Go");
			// The & in the address and the quotes in the hint must be escaped for the page to load
			// as XML.
			THyperLink link = new THyperLink(THyperLinkType.URL, "http://example.com/?a=1&b=2", "", null, null);
			link.Hint = "Tip \"here\"";
			xls.AddHyperLink(new TXlsCellRange(1, 1, 1, 1), link);

			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			export.HtmlVersion = THtmlVersion.XHTML_10;
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// No resolver and the DTD ignored, so loading does not try to fetch the doctype's DTD.
			doc.XmlResolver = null;
			using (System.Xml.XmlReader r = System.Xml.XmlReader.Create(new StringReader(html.ToString()), new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore }))
				doc.Load(r);
			// The parsed title equals the hint as typed, so it was escaped and not changed.
			Assert.Equal("Tip \"here\"", doc.GetElementsByTagName("a")[0].Attributes["title"].Value);
		}

		[Fact]
		public void Html32GivesACellOfAnXlsxFileWithNoFillNoBlackBackground()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			wb.CreateSheet("a").CreateRow(0).CreateCell(0).SetCellValue("x");
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));

			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			export.HtmlVersion = THtmlVersion.Html_32;
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			// A1 of an NPOI xlsx has no fill, so the cell must come with no background: a plain
			// "<td >".
			Assert.Contains("<td >x</td>", html.ToString());
		}

		[Fact]
		public void APartialExportWritesTheCssOfEachClassPrefix()
		{
			XlsFile one = new XlsFile(1, TExcelFileFormat.v2019, true);
			one.SetCellValue(1, 1, "a");
			XlsFile two = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = two.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			two.SetCellFormat(1, 1, two.AddFormat(fmt));
			two.SetCellValue(1, 1, "b");

			TPartialExportState state = new TPartialExportState();
			new FlexCelHtmlExport(one, true).PartialExportAdd(state, null, null);
			// ClassPrefix keeps the classes of the second book apart from the flx classes of the
			// first, both going into one state.
			new FlexCelHtmlExport(two, true) { ClassPrefix = "two" }.PartialExportAdd(state, null, null);
			StringWriter head = new StringWriter(), body = new StringWriter();
			state.SaveRelevantHeaders(head);
			state.SaveBody(body, 1, null);
			// Takes the class the exporter gave "b" and checks that the headers hold a bold rule
			// for it.
			string cls = System.Text.RegularExpressions.Regex.Match(body.ToString(), "<td class='(two[0-9]+)'>(<span[^>]*>)?b<").Groups[1].Value;
			Assert.Matches("\\." + cls + " \\{[^}]*font-weight:bold", head.ToString());
		}

		[Fact]
		public void TheCssCanGoToAFileOfItsOwnThatThePageLinks()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Style = TFlxFontStyles.Bold;
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "Item");

			StringWriter html = new StringWriter(), css = new StringWriter();
			// With a CSS writer and its file name, the page links the file and writes no style
			// block of its own.
			new FlexCelHtmlExport(xls, true).Export(html, null, null, css, "book.css", null);
			Assert.Contains("<link href='book.css'", html.ToString());
			Assert.DoesNotContain("<style", html.ToString());
			Assert.Matches("\\.flx1 \\{[^}]*font-weight:bold", css.ToString());
		}

		[Fact]
		public void AMergedRangeCrossingThePrintAreaKeepsItsPartInside()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("a");
			sheet.CreateRow(0).CreateCell(0).SetCellValue("x");
			sheet.GetRow(0).CreateCell(2).SetCellValue("c");
			// NPOI's range takes first row, last row, first column and last column, from 0: this
			// is A1:B2.
			sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 1, 0, 1));
			wb.SetPrintArea(0, "$B$1:$C$2");
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// B1:B2, the part of A1:B2 inside B1:C2, is one cell of two rows before C1.
			Assert.Matches("rowspan ='2'></td>\\s*<td class='flx0'>c</td>", html.ToString());
		}

		[Fact]
		public void AMergedRangeWhoseFirstColumnOrRowIsHiddenIsWritten()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.HAlignment = THFlxAlignment.center;
			xls.SetCellFormat(1, 1, 3, 3, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "wide");
			xls.MergeCells(1, 1, 1, 3);
			xls.SetCellValue(2, 2, "tall");
			// Merges B2:C4; with row 2 hidden, B3:C4 are the two rows left.
			xls.MergeCells(2, 2, 4, 3);
			// Hiding column A and row 2 hides the first cell of each merged range.
			xls.SetColHidden(1, true);
			xls.SetRowHidden(2, true);

			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// Each row keeps its two columns B:C: the merged cells were dropped with their hidden first cell.
			Assert.Matches("colspan = '2' rowspan ='1'>wide</td>", html.ToString());
			Assert.Matches("colspan = '2' rowspan ='2'>tall</td>", html.ToString());
		}

		[Fact]
		public void AnImageLinkWithATitleKeepsItApartFromTheStyle()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 10);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 6, 0);
			xls.AddChart(props, TChartType.Pie, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1", null, null, null, null, null, null, 0, 0, 0));

			FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
			export.EmbedImages = true;
			// The handler gives every image a link with a title; the title must be an attribute of
			// its own, before the style.
			export.GetImageInformation += (s, e) => { e.HyperLink = "http://example.com/"; e.HyperLinkTitle = "Tip"; };
			StringWriter html = new StringWriter();
			export.Export(html, null, null, null);
			Assert.Contains("<a href=\"http://example.com/\" title=\"Tip\" style=", html.ToString());
		}

		[Fact]
		public void AllVisibleSheetsGoToOnePageWithTheSelectorAndLinksBetweenThem()
		{
			XlsFile xls = new XlsFile(3, TExcelFileFormat.v2019, true);
			for (int sheet = 1; sheet <= 3; sheet++)
			{
				xls.ActiveSheet = sheet;
				xls.SetCellValue(2, 2, "cell" + sheet);
			}
			xls.ActiveSheet = 1;
			xls.SetCellValue(1, 1, "Go");
			xls.AddHyperLink(new TXlsCellRange(1, 1, 1, 1), new THyperLink(THyperLinkType.CurrentWorkbook, "", "", null, "Sheet3!B2"));
			xls.ActiveSheet = 2;
			// Sheet 2 is hidden, so only sheets 1 and 3 are written: two main tables and no
			// "cell2".
			xls.SheetVisible = TXlsSheetVisible.Hidden;
			xls.ActiveSheet = 1;

			StringWriter html = new StringWriter();
			// The selector on the left lists the written sheets; the current one is plain text,
			// the others link to their anchors.
			new FlexCelHtmlExport(xls, true).ExportAllVisibleSheets(html, null, null, new TSheetSelector(TSheetSelectorPosition.Left), null);
			string page = html.ToString();
			Assert.Contains("table.flxsheetsel td.flxsheetsel_current {", page);
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(page, "<table class='flxmain_table'").Count);
			Assert.Matches("<td class='flxsheetsel_side'>\\s*<table class='flxsheetsel'>\\s*<tr><td class='flxsheetsel_current'>Sheet1</td></tr>\\s*<tr><td><a href=\"#flxsheet_Sheet3\">Sheet3</a></td></tr>", page);
			Assert.Contains("<a id=\"flxsheet_Sheet3\"></a>", page);
			Assert.DoesNotContain("cell2", page);
			// The link from Sheet1 to Sheet3!B2 points at the cell's anchor in the same page.
			Assert.Contains("<a href=\"#FLXCELL_SHEET3-B2\"", page);
			Assert.Contains("<a id=\"FLXCELL_SHEET3-B2\"></a>cell3", page);
			// The export leaves the active sheet as it was.
			Assert.Equal(1, xls.ActiveSheet);
		}

		[Fact]
		public void ACellWithAPatternGetsItsBackgroundBesideACellWithNoFillOfTheSameColour()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.FillPattern = new TFlxFillPattern { Pattern = TFlxPatternStyle.None, FgColor = Colors.Red, BgColor = Colors.Yellow };
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "none");
			// Same colours as A1, so only the pattern tells the two formats apart; yellow is
			// #FFFF00.
			fmt.FillPattern = new TFlxFillPattern { Pattern = TFlxPatternStyle.Gray50, FgColor = Colors.Red, BgColor = Colors.Yellow };
			xls.SetCellFormat(1, 2, xls.AddFormat(fmt));
			xls.SetCellValue(1, 2, "gray");
			StringWriter html = new StringWriter();
			new FlexCelHtmlExport(xls, true).Export(html, null, null, null);
			// A pattern is painted with its background colour; no fill paints nothing, so the two cells cannot share a rule.
			Assert.Contains("background-color:#FFFF00;", html.ToString());
		}
	}
}
