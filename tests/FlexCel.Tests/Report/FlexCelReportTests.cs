/*
 * Runs FlexCelReport over templates built in code and checks the cells, rows, columns, pictures,
 * links and charts that a run leaves. Band names go into the xlsx workbook part through WithName,
 * and the file is opened again before the run. RunOn creates a report, lets the test set values,
 * tables, expressions and events on it, runs it on the workbook and disposes it. The filled
 * workbook is then read back directly, or after a save and reopen.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests.Report
{
	/// <summary>
	/// FlexCelReport fills a template: a title value and a band of items named __Items__ over A3:B3.
	/// </summary>
	[Collection("GlobalSettings")]
	public class FlexCelReportTests
	{
		/// <summary>
		/// The template is made with XlsFile and saved as xlsx; the band's name goes into the workbook part, and the
		/// file is opened again, so its name is read as from a file made by Excel.
		/// </summary>
		private static XlsFile Template()
		{
			// One sheet: the title in A1, the band's two fields in row 3 and "Total" in row 4.
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "<#Title>");
			xls.SetCellValue(3, 1, "<#Items.Name>");
			xls.SetCellValue(3, 2, "<#Items.Price>");
			xls.SetCellValue(4, 1, "Total");
			var result = new XlsFile(true);
			// The name __Items__ covers row 3, so each record of Items fills one copy of A3:B3.
			result.Open(WithName(xls, "__Items__", "Sheet1!$A$3:$B$3"));
			return result;
		}

		/// <summary>
		/// The workbook saved as xlsx with names (name, range, name, range...) added to its workbook part.
		/// </summary>
		private static MemoryStream WithName(XlsFile xls, params string[] names)
		{
			// names is read in pairs of name and range, so it must hold an even count. With no
			// names, an empty definedNames element is still written.
			string defs = "";
			for (int i = 0; i < names.Length; i += 2) defs += "<definedName name=\"" + names[i] + "\">" + names[i + 1] + "</definedName>";
			var ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xlsx);
			// leaveOpen is true so that ms stays usable; disposing the archive writes the changed
			// parts back into ms.
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Update, true))
			{
				ZipArchiveEntry part = zip.GetEntry("xl/workbook.xml");
				string xml;
				using (var r = new StreamReader(part.Open())) xml = r.ReadToEnd();
				// The part is deleted and created again so that it holds exactly the rewritten
				// xml.
				part.Delete();
				using (var w = new StreamWriter(zip.CreateEntry("xl/workbook.xml").Open()))
					w.Write(xml.Replace("</sheets>", "</sheets><definedNames>" + defs + "</definedNames>"));
			}
			// Open reads from the stream's position, and Save and the zip update left it past the
			// data.
			ms.Position = 0;
			return ms;
		}

		private static void AssertFilled(XlsFile xls)
		{
			// Two records fill rows 3 and 4, so the band grows by one row and "Total" moves from
			// row 4 to row 5.
			Assert.Equal("Prices", xls.GetCellValue(1, 1));
			Assert.Equal("Apple", xls.GetCellValue(3, 1));
			Assert.Equal(1.5, xls.GetCellValue(3, 2));
			Assert.Equal("Pear", xls.GetCellValue(4, 1));
			Assert.Equal(2.25, xls.GetCellValue(4, 2));
			Assert.Equal("Total", xls.GetCellValue(5, 1));
		}

		[Fact]
		public void TemplateNameIsReadFromXlsx()
		{
			TXlsNamedRange name = Template().GetNamedRange("__Items__", 0);
			// Sheet1!$A$3:$B$3 reads as sheet 1, top row 3, left column 1, bottom row 3, right
			// column 2.
			Assert.Equal(new[] { 1, 3, 1, 3, 2 }, new[] { name.SheetIndex, name.Top, name.Left, name.Bottom, name.Right });
		}

		[Fact]
		public void RunFillsValuesAndDataTableRows()
		{
			var table = new DataTable("Items");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Price", typeof(double));
			table.Rows.Add("Apple", 1.5);
			table.Rows.Add("Pear", 2.25);
			XlsFile xls = Template();
			using (var report = new FlexCelReport())
			{
				report.SetValue("Title", "Prices");
				report.AddTable("Items", table);
				report.Run(xls);
			}
			AssertFilled(xls);
		}

		[Fact]
		public void RunFillsRowsOfAListOfObjects()
		{
			var items = new List<Item> { new Item { Name = "Apple", Price = 1.5 }, new Item { Name = "Pear", Price = 2.25 } };
			XlsFile xls = Template();
			using (var report = new FlexCelReport())
			{
				report.SetValue("Title", "Prices");
				report.AddTable("Items", new ListTable<Item>("Items", items), true);
				report.Run(xls);
			}
			AssertFilled(xls);
		}

		[Fact]
		public void FieldOutsideABandIsAnErrorOfItsCell()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(3, 1, "<#Items.Name>");
			using (var report = new FlexCelReport())
			{
				report.AddTable("Items", new DataTable("Items"));
				// The field in A3 lies in no band, and the error's message names its cell.
				FlexCelCoreException e = Assert.ThrowsAny<FlexCelCoreException>(() => report.Run(xls));
				Assert.Contains("Sheet1!A3", e.Message);
			}
		}

		/// <summary>
		/// The report is disposed before xls is returned, so calls chained on the result, such as
		/// Recalc, act on the filled workbook.
		/// </summary>
		private static XlsFile RunOn(XlsFile xls, System.Action<FlexCelReport> setup)
		{
			using (var report = new FlexCelReport())
			{
				setup(report);
				report.Run(xls);
			}
			return xls;
		}

		[Fact]
		public void TheCallersActiveSheetIsActiveAgainAfterARun()
		{
			var xls = new XlsFile(2, TExcelFileFormat.v2019, true);
			xls.ActiveSheet = 2;
			// The tag sits on sheet 2, which is not active when the run starts.
			xls.SetCellValue(1, 1, "<#sheet visible(hide)>");
			xls.ActiveSheet = 1;
			RunOn(xls, r => { });
			Assert.Equal(1, xls.ActiveSheet);
			// The run hid the last sheet, which it filled last: it is not the active one, so the workbook saves.
			xls.Save(new MemoryStream(), TFileFormats.Xlsx);
		}

		[Fact]
		public void ExpressionSetFromCodeIsReadWithoutAConfigSheet()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "<#Twice>");
			// The expression is read as <#N>*2, and 21 * 2 gives the number 42.0.
			RunOn(xls, r => { r.SetValue("N", 21); r.SetExpression("Twice", "<#evaluate(<#N>*2)>"); });
			Assert.Equal(42.0, xls.GetCellValue(1, 1));
		}

		[Fact]
		public void AnEvaluateCountBelowZeroIsAnError()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// A count of -1 makes the run throw, with "loop-count" in the message.
			xls.SetCellValue(1, 1, "<#evaluate(1;-1)>");
			FlexCelCoreException e = Assert.ThrowsAny<FlexCelCoreException>(() => RunOn(xls, r => { }));
			Assert.Contains("loop-count", e.Message);
		}

		[Fact]
		public void LookupFindsATextKeyTypedInTheTemplate()
		{
			var table = new DataTable("Items");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Price", typeof(double));
			table.Rows.Add("Apple", 1.5);
			table.Rows.Add("Pear", 2.25);
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The key is typed as quoted text: the row whose Name is "Pear" gives its Price, 2.25.
			xls.SetCellValue(1, 1, "<#lookup(Items;Name;\"Pear\";Price)>");
			RunOn(xls, r => r.AddTable("Items", table));
			Assert.Equal(2.25, xls.GetCellValue(1, 1));
		}

		[Fact]
		public void IncludeFillsTheRowsOfTheIncludedRange()
		{
			var inc = new XlsFile(1, TExcelFileFormat.v2019, true);
			inc.SetCellValue(1, 1, "x");
			inc.SetCellValue(2, 1, "<#Y>");
			// The included file has "x" in A1 and the tag <#Y> in A2 under the name Block, which
			// covers two rows.
			byte[] data = WithName(inc, "Block", "Sheet1!$A$1:$B$2").ToArray();
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "<#include(inc.xlsx;Block;__)>");
			xls.SetCellValue(2, 1, "after");
			// The handler gives these bytes for any include, so "inc.xlsx" is never read from
			// disk. The two block rows take rows 1 and 2, and "after" moves from row 2 to row 3.
			RunOn(xls, r => { r.SetValue("Y", "y"); r.GetInclude += (s, e) => e.IncludeData = data; });
			Assert.Equal(new object[] { "x", "y", "after" }, new[] { xls.GetCellValue(1, 1), xls.GetCellValue(2, 1), xls.GetCellValue(3, 1) });
		}

		[Fact]
		public void IncludeWithRowsCopiesTheHeightOfEveryRowOfTheBlock()
		{
			var inc = new XlsFile(1, TExcelFileFormat.v2019, true);
			inc.SetCellValue(1, 1, "x");
			inc.SetCellValue(2, 1, "y");
			inc.SetRowHeight(1, 500);
			inc.SetRowHeight(2, 800);
			byte[] data = WithName(inc, "Block", "Sheet1!$A$1:$A$2").ToArray();
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// With R the block's rows are inserted at row 2, and their heights 500 and 800 go to
			// rows 2 and 3.
			xls.SetCellValue(2, 1, "<#include(inc.xlsx;Block;__;;R)>");
			RunOn(xls, r => r.GetInclude += (s, e) => e.IncludeData = data);
			Assert.Equal(new[] { 500, 800 }, new[] { xls.GetRowHeight(2), xls.GetRowHeight(3) });
		}

		[Fact]
		public void IncludeWithColumnsInAColumnBandSizesTheColumnOfEveryRecord()
		{
			var inc = new XlsFile(1, TExcelFileFormat.v2019, true);
			inc.SetCellValue(1, 1, "x");
			inc.SetColWidth(1, 4000);
			byte[] data = WithName(inc, "Block", "Sheet1!$A$1:$A$1").ToArray();
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The column band II_Items_II over B1:B2 repeats column B once per record. With C,
			// both B and C take the block column's width of 4000.
			t.SetCellValue(1, 2, "<#include(inc.xlsx;Block;II_;;C)>");
			t.SetCellValue(2, 2, "<#Items.Name>");
			var xls = new XlsFile(true);
			xls.Open(WithName(t, "II_Items_II", "Sheet1!$B$1:$B$2"));
			var items = new List<Item> { new Item { Name = "Apple" }, new Item { Name = "Pear" } };
			RunOn(xls, r => { r.AddTable("Items", new ListTable<Item>("Items", items), true); r.GetInclude += (s, e) => e.IncludeData = data; });
			Assert.Equal(new[] { 4000, 4000 }, new[] { xls.GetColWidth(2), xls.GetColWidth(3) });
		}

		[Fact]
		public void DbValuePastTheLastColumnGivesTheDefault()
		{
			var table = new DataTable("Items");
			table.Columns.Add("Name", typeof(string));
			table.Rows.Add("Apple");
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The table has only column 0, so reading column 1 gives the default "none".
			xls.SetCellValue(1, 1, "<#dbvalue(Items;0;1;none)>");
			RunOn(xls, r => r.AddTable("Items", table));
			Assert.Equal("none", xls.GetCellValue(1, 1));
		}

		private static DataTable Names(string name, string column, params string[] values)
		{
			var table = new DataTable(name);
			table.Columns.Add(column, typeof(string));
			foreach (string v in values) table.Rows.Add(v);
			return table;
		}

		/// <summary>
		/// A band __U__ over A1:B1 (<#U.column> and the given second cell) on a table U that the config sheet makes
		/// with source (JOIN or UNION of tables A and B); "end" below it. Returns A1:B3.
		/// </summary>
		private static string RunConfigTable(string source, string column, string second, DataTable a, DataTable b)
		{
			// Sheet 2 is named <#Config> and becomes the config sheet. Its row 10 defines the
			// table U (in A10) with its source (in B10).
			var t = new XlsFile(2, TExcelFileFormat.v2019, true);
			t.ActiveSheet = 2;
			t.SheetName = "<#Config>";
			t.SetCellValue(10, 1, "U");
			t.SetCellValue(10, 2, source);
			t.ActiveSheet = 1;
			t.SetCellValue(1, 1, "<#U." + column + ">");
			t.SetCellValue(1, 2, second);
			t.SetCellValue(2, 1, "end");
			var xls = new XlsFile(true);
			xls.Open(WithName(t, "__U__", "Sheet1!$A$1:$B$1"));
			RunOn(xls, r => { r.AddTable("A", a); r.AddTable("B", b); });
			// GetCellValue reads the active sheet, so sheet 1 is selected before the rows are
			// read.
			xls.ActiveSheet = 1;
			// Rows 1 to 3 read as "A|B", joined by commas; an empty cell adds nothing, so a row
			// with only "x" in A reads as "x|".
			return string.Join(",", new[] { 1, 2, 3 }.Select(row => xls.GetCellValue(row, 1) + "|" + xls.GetCellValue(row, 2)));
		}

		[Fact]
		public void AUnionWhoseFirstTableIsEmptyListsEveryRowOfTheOthers()
		{
			// A is empty and B holds x and y, so the band fills rows 1 and 2 and "end" moves to
			// row 3.
			Assert.Equal("x|,y|,end|", RunConfigTable("UNION(A;B)", "Name", null, Names("A", "Name"), Names("B", "Name", "x", "y")));
		}

		[Fact]
		public void AUnionWithAnEmptyTableBetweenTwoOthersListsEveryRowOfThem()
		{
			// B is empty, so only A's "x" is listed, once for each of the two places where A
			// appears.
			Assert.Equal("x|,x|,end|", RunConfigTable("UNION(A;B;A)", "Name", null, Names("A", "Name", "x"), Names("B", "Name")));
		}

		[Fact]
		public void DbValueReadsEachRowOfTheShorterTableOfAJoin()
		{
			// A has one record and B two: on the second record A's cursor is at its end, and A has no row 1.
			Assert.Equal("x|p,y|p,end|", RunConfigTable("JOIN(A;B)", "Other", "<#dbvalue(U;0;0)>", Names("A", "Name", "p"), Names("B", "Other", "x", "y")));
			// Row 1 of column 0 lies past A's only record, so the cell stays empty on both
			// records.
			Assert.Equal("x|,y|,end|", RunConfigTable("JOIN(A;B)", "Other", "<#dbvalue(U;1;0)>", Names("A", "Name", "p"), Names("B", "Other", "x", "y")));
		}

		[Fact]
		public void AnAverageLeavesEmptyValuesOutOfTheCount()
		{
			var table = new DataTable("Items");
			table.Columns.Add("Price", typeof(double));
			table.Rows.Add(2.0);
			// The DBNull row is left out of both the sum and the count: (2 + 4) / 2 = 3, not 6 / 3
			// = 2.
			table.Rows.Add(System.DBNull.Value);
			table.Rows.Add(4.0);
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "<#aggregate(avg;Items.Price)>");
			RunOn(xls, r => r.AddTable("Items", table));
			Assert.Equal(3.0, xls.GetCellValue(1, 1));
		}

		[Fact]
		public void BandEndingInNInsertsNoRows()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(3, 1, "<#Items.Name>");
			t.SetCellValue(5, 1, "Total");
			var xls = new XlsFile(true);
			// With the N ending no rows are inserted, so the two records write rows 3 and 4 of the
			// sheet as they stand and "Total" stays in row 5.
			xls.Open(WithName(t, "__Items__N", "Sheet1!$A$3:$A$3"));
			var items = new List<Item> { new Item { Name = "Apple" }, new Item { Name = "Pear" } };
			RunOn(xls, r => r.AddTable("Items", new ListTable<Item>("Items", items), true));
			Assert.Equal(new object[] { "Apple", "Pear", "Total" }, new[] { xls.GetCellValue(3, 1), xls.GetCellValue(4, 1), xls.GetCellValue(5, 1) });
		}

		[Fact]
		public void ATotalTakingTheRowAfterAnXBandGrowsAndThatRowIsDeleted()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(3, 1, "<#Items.Name>");
			t.SetCellValue(3, 2, "<#Items.Price>");
			// This range covers the band row and the empty row after it.
			t.SetCellFromString(5, 2, "=SUM(B3:B4)");
			t.SetCellFromString(5, 3, "=SUM(B3:B3)"); // the band alone: rows inserted after its last row leave it
			var xls = new XlsFile(true);
			xls.Open(WithName(t, "__Items__X", "Sheet1!$A$3:$B$3"));
			var items = new List<Item> { new Item { Name = "Apple", Price = 1.5 }, new Item { Name = "Pear", Price = 2.25 } };
			// Recalc is needed for the formula's Result to hold the sum.
			RunOn(xls, r => r.AddTable("Items", new ListTable<Item>("Items", items), true)).Recalc();
			var total = (TFormula)xls.GetCellValue(5, 2);
			// The total stays on row 5 as =SUM(B3:B4) and sums 1.5 + 2.25 = 3.75, while the range
			// over the band row alone keeps its text.
			Assert.Equal(new object[] { "=SUM(B3:B4)", 3.75, "=SUM(B3:B3)" }, new[] { total.Text, total.Result, ((TFormula)xls.GetCellValue(5, 3)).Text });
		}

		[Fact]
		public void AColumnRangeBandCrossingARowBandMovesTheCellsOfEveryRecord()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(1, 2, "<#C.Name>");
			t.SetCellValue(2, 1, "<#R.Name>");
			t.SetCellValue(2, 2, "<#C.Price>");
			t.SetCellFromString(2, 3, "=B2*2");
			var xls = new XlsFile(true);
			// __R__ is a row band over A2:C2, and II_C_II a column band over B1:B2 that crosses it
			// in B2.
			xls.Open(WithName(t, "__R__", "Sheet1!$A$2:$C$2", "II_C_II", "Sheet1!$B$1:$B$2"));
			var items = new List<Item> { new Item { Name = "A", Price = 1 }, new Item { Name = "B", Price = 2 } };
			RunOn(xls, r => { r.AddTable("R", new ListTable<Item>("R", items), true); r.AddTable("C", new ListTable<Item>("C", items), true); });
			// R's second record is on row 3, where column C gets C's second Price, 2. The formula
			// from C2 moves to D3 and refers to B3.
			Assert.Equal(new object[] { 2.0, "=B3*2" }, new[] { xls.GetCellValue(3, 3), (xls.GetCellValue(3, 4) as TFormula)?.Text });
		}

		[Fact]
		public void AColumnBandCrossingARowBandWritesItsFooterRowAfterTheLastRecordOnly()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(2, 1, "<#R.Name>");
			t.SetCellValue(3, 2, "<#C.Name>");
			var xls = new XlsFile(true);
			// The column band reaches row 3, below the row band, so B3 is a footer row for the
			// column records.
			xls.Open(WithName(t, "__R__", "Sheet1!$A$2:$C$2", "II_C_II", "Sheet1!$B$2:$B$3"));
			var items = new List<Item> { new Item { Name = "A" }, new Item { Name = "B" } };
			RunOn(xls, r => { r.AddTable("R", new ListTable<Item>("R", items), true); r.AddTable("C", new ListTable<Item>("C", items), true); });
			// Row 3 holds R's second record and no footer; the footer row, with "A" and "B" in B
			// and C, comes after it on row 4.
			Assert.Equal(new object[] { null, "A", "B" }, new[] { xls.GetCellValue(3, 2), xls.GetCellValue(4, 2), xls.GetCellValue(4, 3) });
		}

		[Fact]
		public void HyperlinkWithTagsInABandGivesOneFilledLinkPerRecord()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(3, 1, "<#Items.Name>");
			// The link's address holds a tag, filled for each record like the cell's text.
			t.AddHyperLink(new TXlsCellRange(3, 1, 3, 1), new THyperLink(THyperLinkType.URL, "http://x/<#Items.Name>", "", "", ""));
			var xls = new XlsFile(true);
			xls.Open(WithName(t, "__Items__", "Sheet1!$A$3:$A$3"));
			var items = new List<Item> { new Item { Name = "Apple" }, new Item { Name = "Pear" } };
			RunOn(xls, r => r.AddTable("Items", new ListTable<Item>("Items", items), true));
			var links = new List<string>();
			for (int i = 1; i <= xls.HyperLinkCount; i++) links.Add(xls.GetHyperLinkCellRange(i).Top + " " + xls.GetHyperLink(i).Text);
			// The links are sorted so that the assertion does not depend on the order in which
			// they are stored.
			links.Sort();
			Assert.Equal(new[] { "3 http://x/Apple", "4 http://x/Pear" }, links);
		}

		[Fact]
		public void EmptyQuotedArgumentIsAnEmptyText()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// N is 2, so the if gives the empty quoted text, and the cell is left with no value.
			xls.SetCellValue(1, 1, "<#if(<#N> > 1;\"\";\"small\")>");
			RunOn(xls, r => r.SetValue("N", 2));
			Assert.Null(xls.GetCellValue(1, 1));
		}

		[Theory]
		[InlineData("__Items__")]
		[InlineData("__Items__N")]
		public void ANamedPictureInABandIsFilledOncePerRecord(string band)
		{
			byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			// The anchor runs from column 1, row 2 to column 2, row 2 counted from 0, which is
			// B3:C3, inside the band row A3:C3.
			wb.CreateSheet("Sheet1").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 500, 100, 1, 2, 2, 2), wb.AddPicture(png, NPOI.SS.UserModel.PictureType.PNG));
			var t = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms); ms.Position = 0; t.Open(ms); }
			// Naming the picture with a tag makes each record replace it with the image in its
			// Photo field.
			t.SetObjectProperty(1, null, TShapeOption.wzName, "<#Items.Photo>");
			t.SetCellValue(3, 1, "<#Items.Name>");
			var xls = new XlsFile(true);
			xls.Open(WithName(t, band, "Sheet1!$A$3:$C$3"));
			byte[] photo;
			using (var bmp = new System.Drawing.Bitmap(3, 2))
			using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); photo = ms.ToArray(); }
			var table = new DataTable("Items");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Photo", typeof(byte[]));
			foreach (string name in new[] { "A", "B", "C" }) table.Rows.Add(name, photo);
			RunOn(xls, r => r.AddTable("Items", table));
			// One picture per record, both for a band that inserts rows and for one ending in N.
			Assert.Equal(3, xls.ObjectCount);
			for (int i = 1; i <= 3; i++)
			{
				TXlsImgType type = TXlsImgType.Unknown;
				using (var image = new MemoryStream())
				{
					xls.GetImage(i, null, ref type, image, true);
					// A width of 3 shows that each picture holds the 3 by 2 photo and not the
					// template's picture.
					Assert.Equal(3, new System.Drawing.Bitmap(image).Width);
				}
			}
		}

		[Fact]
		public void AJpegWithNoResolutionIsSizedByItsPixels()
		{
			var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			// The anchor starts and ends in column 1, row 0 counted from 0, which is cell B1.
			wb.CreateSheet("Sheet1").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 500, 100, 1, 0, 1, 0), wb.AddPicture(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), NPOI.SS.UserModel.PictureType.PNG));
			var xls = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms); ms.Position = 0; xls.Open(ms); }
			xls.SetObjectProperty(1, null, TShapeOption.wzName, "<#Photo><#imgsize(100;0)>");
			byte[] jpeg; // System.Drawing writes a JFIF density with no unit, which libgdiplus reads as 0 dpi
			using (var bmp = new System.Drawing.Bitmap(60, 90))
			using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg); jpeg = ms.ToArray(); }
			RunOn(xls, r => r.SetValue("Photo", jpeg));
			double height = 0, width = 0;
			// CalcImageCoords fills height and width through its ref arguments.
			xls.GetObjectProperties(1, true).Anchor.CalcImageCoords(ref height, ref width, xls);
			// With imgsize(100;0), the 60 by 90 jpeg ends 60 wide and 90 high.
			Assert.Equal("60x90", System.Math.Round(width) + "x" + System.Math.Round(height));
		}

		[Fact]
		public void AnImageSizeWithADotDecimalIsReadOnAFrenchMachine()
		{
			var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			wb.CreateSheet("Sheet1").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 500, 100, 1, 0, 1, 0), wb.AddPicture(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), NPOI.SS.UserModel.PictureType.PNG));
			var xls = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms); ms.Position = 0; xls.Open(ms); }
			xls.SetObjectProperty(1, null, TShapeOption.wzName, "<#Photo><#imgsize(100;0.5)>");
			byte[] png;
			using (var bmp = new System.Drawing.Bitmap(60, 90))
			using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); png = ms.ToArray(); }
			// The run is made in the fr-FR culture, where the decimal separator is a comma; 0.5
			// with a dot is still read, and the 60 by 90 image keeps those sizes.
			FlexCel.Tests.CultureTests.InCulture("fr-FR", () => RunOn(xls, r => r.SetValue("Photo", png)));
			double height = 0, width = 0;
			xls.GetObjectProperties(1, true).Anchor.CalcImageCoords(ref height, ref width, xls);
			Assert.Equal("60x90", System.Math.Round(width) + "x" + System.Math.Round(height));
		}

		[Fact]
		public void AnImageFittedInItsRowKeepsItsSizeAndFillsTheRow()
		{
			var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			wb.CreateSheet("Sheet1").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 500, 100, 1, 1, 1, 1), wb.AddPicture(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), NPOI.SS.UserModel.PictureType.PNG));
			var xls = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms); ms.Position = 0; xls.Open(ms); }
			xls.SetObjectProperty(1, null, TShapeOption.wzName, "<#Photo><#imgfit(InRow)>");
			double before = 0, height = 0, width = 0;
			// The image's height before the run is measured for comparison.
			xls.GetObjectProperties(1, true).Anchor.CalcImageCoords(ref before, ref width, xls);
			byte[] png;
			using (var bmp = new System.Drawing.Bitmap(40, 20))
			using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); png = ms.ToArray(); }
			RunOn(xls, r => r.SetValue("Photo", png));
			xls.GetObjectProperties(1, true).Anchor.CalcImageCoords(ref height, ref width, xls);
			Assert.Equal(System.Math.Round(before), System.Math.Round(height));
			// Row 2, the anchor's row counted from 1, is checked against that same height, after
			// its height is divided by 15.
			Assert.Equal(System.Math.Round(before), System.Math.Round(xls.GetRowHeight(2) / 15.0));
		}

		[Fact]
		public void AnImageWhoseFitChangesNoRowKeepsItsAnchor()
		{
			var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			// The anchor runs from column 0, row 0 to column 3, row 4 counted from 0.
			wb.CreateSheet("Sheet1").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 0, 0, 0, 0, 3, 4), wb.AddPicture(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), NPOI.SS.UserModel.PictureType.PNG));
			var xls = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms); ms.Position = 0; xls.Open(ms); }
			xls.SetObjectProperty(1, null, TShapeOption.wzName, "<#Photo><#imgfit(DontGrow;DontGrow)>");
			RunOn(xls, r => r.SetValue("Photo", System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==")));
			TClientAnchor a = xls.GetObjectProperties(1, true).Anchor;
			// Read back counting from 1, the anchor still ends at row 5 and column 4 with no
			// offsets, "5/0 4/0".
			Assert.Equal("5/0 4/0", a.Row2 + "/" + a.Dy2 + " " + a.Col2 + "/" + a.Dx2);
		}

		[Fact]
		public void AnImageCentredInASmallerCellStartsInTheCellsAboveAndLeft()
		{
			var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			// Column 1, row 9 counted from 0 is cell B10.
			wb.CreateSheet("Sheet1").CreateDrawingPatriarch().CreatePicture(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 500, 100, 1, 9, 1, 9), wb.AddPicture(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), NPOI.SS.UserModel.PictureType.PNG));
			var xls = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms); ms.Position = 0; xls.Open(ms); }
			xls.SetObjectProperty(1, null, TShapeOption.wzName, "<#Photo><#imgsize(100;0)><#imgpos(center;center)>");
			byte[] png;
			using (var bmp = new System.Drawing.Bitmap(200, 90))
			using (var ms = new MemoryStream()) { bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); png = ms.ToArray(); }
			RunOn(xls, r => r.SetValue("Photo", png));
			TClientAnchor a = xls.GetObjectProperties(1, true).Anchor;
			// Centred in B10, the 200 by 90 image is larger than the cell. It starts in a row
			// above 10 or a column left of 2, with offsets that are not negative.
			Assert.True(a.Row1 < 10 && a.Col1 < 2 && a.Dy1 >= 0 && a.Dx1 >= 0, a.Row1 + "/" + a.Dy1 + " " + a.Col1 + "/" + a.Dx1);
		}

		[Fact]
		public void TagsInThePageHeaderAndFooterAreFilled()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			THeaderAndFooter hf = xls.GetPageHeaderAndFooter();
			hf.DefaultHeader = "&L<#N> head";
			hf.DefaultFooter = "&CPage <#N>";
			xls.SetPageHeaderAndFooter(hf);
			RunOn(xls, r => r.SetValue("N", 7));
			// &L and &C start the header's left and center sections; the tags in them are filled
			// with N = 7.
			Assert.Equal("&L7 head|&CPage 7", xls.PageHeader + "|" + xls.PageFooter);
		}

		[Fact]
		public void AnExcelTableUsedAsABandGrowsWithItsRecords()
		{
			var wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			var sheet = (NPOI.XSSF.UserModel.XSSFSheet)wb.CreateSheet("Sheet1");
			sheet.CreateRow(0).CreateCell(0).SetCellValue("Name");
			sheet.CreateRow(1).CreateCell(0).SetCellValue("<#Items.Name>");
			var ct = sheet.CreateTable().GetCTTable();
			ct.name = ct.displayName = "__Items__";
			// The table covers A1:A3: the "Name" header, the band row and one more row.
			ct.@ref = "A1:A3";
			ct.tableColumns = new NPOI.OpenXmlFormats.Spreadsheet.CT_TableColumns { count = 1, tableColumn = new List<NPOI.OpenXmlFormats.Spreadsheet.CT_TableColumn> { new NPOI.OpenXmlFormats.Spreadsheet.CT_TableColumn { id = 1, name = "Name" } } };
			var xls = new XlsFile(true);
			using (var ms = new MemoryStream()) { wb.Write(ms, true); ms.Position = 0; xls.Open(ms); }
			var items = new List<Item> { new Item { Name = "A" }, new Item { Name = "B" }, new Item { Name = "C" } };
			RunOn(xls, r => { r.UseExcelTablesAsBands = true; r.AddTable("Items", new ListTable<Item>("Items", items), true); });
			Assert.Equal("C", xls.GetCellValue(4, 1));
			// With UseExcelTablesAsBands, the three records end in rows 2 to 4, and the table's
			// range ends at A4.
			Assert.Equal(new TXlsCellRange(1, 1, 4, 1), xls.GetTable(1).Range);
		}

		[Fact]
		public void DeleteColumnDeletesTheColumnOfItsCell()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "a");
			// The tag in C1 deletes column C, so "d" moves from D1 to C1 and B1 stays empty.
			xls.SetCellValue(1, 3, "<#delete col>");
			xls.SetCellValue(1, 4, "d");
			RunOn(xls, r => { });
			Assert.Equal(new object[] { "a", null, "d" }, new[] { xls.GetCellValue(1, 1), xls.GetCellValue(1, 2), xls.GetCellValue(1, 3) });
		}

		[Fact]
		public void AutofitTagsFitTheirRowAndColumnOnly()
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat wrap = xls.GetDefaultFormat;
			wrap.WrapText = true;
			// The default row height and column width are read before the run, to be compared
			// afterwards.
			int xf = xls.AddFormat(wrap), height = xls.GetRowHeight(1), width = xls.GetColWidth(1);
			xls.SetCellValue(1, 1, "<#Long>", xf);
			// This tag fits row 1 only. Row 2 also holds the wrapped text but keeps its height.
			xls.SetCellValue(1, 3, "<#row height(autofit)>");
			xls.SetCellValue(2, 1, "<#Long>", xf);
			xls.SetCellValue(2, 2, "<#Long>");
			// This tag fits column 2 only. Columns 1 and 3 keep their width.
			xls.SetCellValue(3, 2, "<#column width(autofit)>");
			RunOn(xls, r => r.SetValue("Long", "a text long enough to take several lines of a narrow column"));
			Assert.True(xls.GetRowHeight(1) > 2 * height && xls.GetColWidth(2) > 2 * width);
			Assert.Equal(new[] { height, width, width }, new[] { xls.GetRowHeight(2), xls.GetColWidth(1), xls.GetColWidth(3) });
		}

		/// <summary>
		/// A template with a bar chart over C2:I12 (or on a second sheet, a chart sheet) whose userShapes part holds a
		/// text box with text (xml-escaped), and the names given (see <see cref="WithName"/>).
		/// </summary>
		internal static XlsFile WithChartTextBox(string text, bool chartSheet, params string[] names)
		{
			var xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			// Rows 2 to 12 and columns 3 to 9 make up the range C2:I12.
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 9, 0);
			(chartSheet ? xls.AddChartSheet(2, TChartType.Bar, new ChartStyle(2), false, true, false) : xls.AddChart(props, TChartType.Bar, new ChartStyle(2), false)).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$3", null, null, null, null, null, null, 0, 0, 0));
			MemoryStream ms = WithName(xls, names);
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Update, true))
			{
				System.Func<string, string> read = n => { using (var r = new StreamReader(zip.GetEntry(n).Open())) return r.ReadToEnd(); };
				// Any entry with the same name is deleted before the new one is written, so each
				// part holds only the given xml.
				System.Action<string, string> write = (n, x) => { zip.GetEntry(n)?.Delete(); using (var w = new StreamWriter(zip.CreateEntry(n).Open())) w.Write(x); };
				// The chart part gets a userShapes reference, rIdU, which the rels file written
				// next points at drawing9.xml.
				write("xl/charts/chart1.xml", read("xl/charts/chart1.xml").Replace("</c:chartSpace>", "<c:userShapes r:id=\"rIdU\"/></c:chartSpace>"));
				write("xl/charts/_rels/chart1.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rIdU\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartUserShapes\" Target=\"../drawings/drawing9.xml\"/></Relationships>");
				write("xl/drawings/drawing9.xml", "<c:userShapes xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:cdr=\"http://schemas.openxmlformats.org/drawingml/2006/chartDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><cdr:relSizeAnchor><cdr:from><cdr:x>0.1</cdr:x><cdr:y>0.1</cdr:y></cdr:from><cdr:to><cdr:x>0.4</cdr:x><cdr:y>0.3</cdr:y></cdr:to><cdr:sp><cdr:nvSpPr><cdr:cNvPr id=\"2\" name=\"TextBox 1\"/><cdr:cNvSpPr txBox=\"1\"/></cdr:nvSpPr><cdr:spPr><a:prstGeom prst=\"rect\"/></cdr:spPr><cdr:txBody><a:bodyPr/><a:p><a:r><a:t>" + text + "</a:t></a:r></a:p></cdr:txBody></cdr:sp></cdr:relSizeAnchor></c:userShapes>");
				// Without an override naming its content type, the new drawing part would have no
				// type in the package.
				write("[Content_Types].xml", read("[Content_Types].xml").Replace("</Types>", "<Override PartName=\"/xl/drawings/drawing9.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml\"/></Types>"));
			}
			ms.Position = 0;
			var template = new XlsFile(true);
			template.Open(ms);
			return template;
		}

		[Fact]
		public void ATagInATextBoxOfAnXlsxChartIsFilled()
		{
			// The tag is xml-escaped so that the text box holds the literal text <#Title>.
			XlsFile template = RunOn(WithChartTextBox("&lt;#Title&gt;", false), r => r.SetValue("Title", "Prices"));
			Assert.Equal(1, template.ObjectCount);
			Assert.Equal("Prices", template.GetChart(1, null).GetObjectProperties(1, true).Text.ToString().Trim());
		}

		[Fact]
		public void AnXlsxChartWithATextBoxIsCopiedWithItsBand()
		{
			var items = new List<Item> { new Item { Name = "Apple" }, new Item { Name = "Pear" } };
			// The band __Items__ covers whole rows 2 to 12, which contain the chart, so each
			// record copies the chart. The workbook is saved and opened again, so the text boxes
			// are read from the written file.
			XlsFile xls = RunOn(WithChartTextBox("&lt;#Items.Name&gt;", false, "__Items__", "Sheet1!$2:$12"), r => r.AddTable("Items", new ListTable<Item>("Items", items), true));
			var ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xlsx);
			ms.Position = 0;
			xls.Open(ms);
			Assert.Equal(new[] { "Apple", "Pear" }, new[] { 1, 2 }.Select(i => xls.GetChart(i, null).GetObjectProperties(1, true).Text.ToString().Trim()));
		}

		[Fact]
		public void ANameStartingWithThreeUnderscoresIsNoBand()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(3, 1, "<#Items.Name>");
			t.SetCellValue(5, 1, "Total");
			var xls = new XlsFile(true);
			// ___Note starts with three underscores, so it is no band. Only __Items__ inserts a
			// row, and "Total" moves from row 5 to row 6.
			xls.Open(WithName(t, "__Items__", "Sheet1!$A$3:$A$3", "___Note", "Sheet1!$A$5"));
			var items = new List<Item> { new Item { Name = "Apple" }, new Item { Name = "Pear" } };
			RunOn(xls, r => r.AddTable("Items", new ListTable<Item>("Items", items), true));
			Assert.Equal(new object[] { "Apple", "Pear", "Total" }, new[] { xls.GetCellValue(3, 1), xls.GetCellValue(4, 1), xls.GetCellValue(6, 1) });
		}

		[Fact]
		public void TheTextAfterAFieldOfAMissingDataSetReadsTheFieldsOfItsBand()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			// Missing is no table of the report, so the text after the semicolon is used. Its
			// <#Items.Name> is filled from the band's record.
			t.SetCellValue(3, 1, "<#Missing.Name;<#Items.Name>>");
			var xls = new XlsFile(true);
			xls.Open(WithName(t, "__Items__", "Sheet1!$A$3:$A$3"));
			var items = new List<Item> { new Item { Name = "Apple" }, new Item { Name = "Pear" } };
			RunOn(xls, r => r.AddTable("Items", new ListTable<Item>("Items", items), true));
			Assert.Equal(new object[] { "Apple", "Pear" }, new[] { xls.GetCellValue(3, 1), xls.GetCellValue(4, 1) });
		}

		[Fact]
		public void AnArrayItemMayBeARefToAName()
		{
			var t = new XlsFile(1, TExcelFileFormat.v2019, true);
			t.SetCellValue(1, 1, "<#array(<#ref(Target)>;1)>");
			var xls = new XlsFile(true);
			xls.Open(WithName(t, "Target", "Sheet1!$B$3"));
			RunOn(xls, r => { });
			// Target names Sheet1!$B$3, so the array holds the reference B3 and the number 1.
			Assert.Equal("{B3,1}", xls.GetCellValue(1, 1));
		}
	}
}
