/*
 * Builds small workbooks through XlsFile calls, through NPOI, or by rewriting parts of a saved
 * xlsx zip, and checks how they print or save again. PDF output from FlexCelPdfExport is read as
 * ISO-8859-1 text, its streams are inflated by PdfWriterTests.InflateStreams, and its drawing
 * operators are matched with regular expressions. SVG output from FlexCelSVGExport is loaded into
 * an XmlDocument and measured through its attributes with At, while FlexCelImgExport and
 * RenderObject output is checked by pixels and sizes. MakeSheet, PdfContent, SheetWithChartAsSvg,
 * ShapePathsAsSvg, DrawingAsSvg, WithVmlShapes and OpenWithAHeaderPicture each build or export one
 * kind of workbook. Several tests save an xlsx and search its drawing1.xml for the attributes that
 * must survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// The active sheet of a workbook exported as the sheet prints: to PDF, to a PNG image and to SVG.
	/// </summary>
	public class ExportTests
	{
		/// <summary>
		/// A sheet with a formatted number with borders, a text and a formula.
		/// </summary>
		private static XlsFile MakeSheet()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1234.5);
			xls.SetCellValue(2, 1, "Hello cell");
			xls.SetCellValue(3, 1, new TFormula("=A1*2"));
			// This copy of the default format gets the number format and all four thin borders,
			// and AddFormat returns the index applied to A1 and A3. A2 keeps the default format.
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Format = "#,##0.00";
			fmt.Borders.Left.Style = TFlxBorderStyle.Thin;
			fmt.Borders.Right.Style = TFlxBorderStyle.Thin;
			fmt.Borders.Top.Style = TFlxBorderStyle.Thin;
			fmt.Borders.Bottom.Style = TFlxBorderStyle.Thin;
			int xf = xls.AddFormat(fmt);
			xls.SetCellFormat(1, 1, xf);
			xls.SetCellFormat(3, 1, xf);
			// Recalc makes A3 hold 1234.5 × 2 = 2469, which "#,##0.00" shows as "2,469.00".
			xls.Recalc();
			return xls;
		}

		[Fact]
		public void PdfExportWritesOnePageWithTheCellTexts()
		{
			string pdf;
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelPdfExport export = new FlexCelPdfExport(MakeSheet(), true))
			{
				// en-US fixes "," as the group separator and "." as the decimal point, which the
				// expected texts below use.
				CultureTests.InCulture("en-US", () => export.Export(ms));
				// Code page 28591 (ISO-8859-1) maps each byte to one character, so the binary PDF
				// turns into a string one to one.
				pdf = Encoding.GetEncoding(28591).GetString(ms.ToArray());
			}

			Assert.StartsWith("%PDF-", pdf);
			// \b stops "/Pages" from matching, so this counts page objects only: exactly one.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(pdf, @"/Type\s*/Page\b"));
			// Content streams are compressed, so they are inflated before their text operators are
			// searched.
			string content = PdfWriterTests.InflateStreams(pdf);
			Assert.Contains("(1,234.50)", content);
			Assert.Contains("(Hello cell)", content);
			Assert.Contains("(2,469.00)", content);
		}

		private static string PdfContent(XlsFile xls)
		{
			// Unlike the first test, this export runs in the thread's current culture.
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelPdfExport export = new FlexCelPdfExport(xls, true))
			{
				export.Export(ms);
				return PdfWriterTests.InflateStreams(Encoding.GetEncoding(28591).GetString(ms.ToArray()));
			}
		}

		[Fact]
		public void PdfExportUnderlinesAndTurnsCellTextAsTheSheetSays()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			// A1 gets a single underline and B1 a rotation of 90 degrees.
			fmt.Font.Underline = TFlxUnderline.Single;
			xls.SetCellFormat(1, 1, xls.AddFormat(fmt));
			xls.SetCellValue(1, 1, "Under");
			fmt = xls.GetDefaultFormat;
			fmt.Rotation = 90;
			xls.SetCellFormat(1, 2, xls.AddFormat(fmt));
			xls.SetCellValue(1, 2, "Up");
			string content = PdfContent(xls);
			// A line follows the underlined text; text at 90 degrees reads upwards: x turns to -y (y runs down the page).
			Assert.Matches(@"\(Under\) Tj ET Q\s*q [^Q]* m [^Q]* l\s+S Q", content);
			// [^Q]* cannot cross a Q (restore state), so the rotation matrix and the "Up" text
			// must fall in the same saved graphics state.
			Assert.Matches(@"0 -1 1 0 \S+ \S+ cm\s*q [^Q]*\(Up\) Tj", content);
		}

		[Fact]
		public void PdfExportTurnsDistributedCellTextAsTheSheetSays()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Rotation = 90;
			// Distributed alignment with rotation makes the regex below look for "U" drawn on its
			// own, not the whole word.
			fmt.HAlignment = THFlxAlignment.distributed;
			xls.SetCellValue(1, 2, "Up", xls.AddFormat(fmt));
			Assert.Matches(@"0 -1 1 0 \S+ \S+ cm\s*q [^Q]*\(U\) Tj", PdfContent(xls));
		}

		[Fact]
		public void PdfExportCentersASingleWordWithDistributedAlignment()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// Widths are in 1/256 of a character, so this makes column A 40 characters wide,
			// leaving room for the word to move.
			xls.SetColWidth(1, 40 * 256);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.HAlignment = THFlxAlignment.distributed;
			xls.SetCellValue(1, 1, "Spread", xls.AddFormat(fmt));
			fmt.HAlignment = THFlxAlignment.center;
			xls.SetCellValue(2, 1, "Spread", xls.AddFormat(fmt));
			// A lone word under distributed alignment stands where centered alignment puts it.
			var x = System.Text.RegularExpressions.Regex.Matches(PdfContent(xls), @"1 0 0 -1 ([\d.]+) \S+ Tm\s*\(Spread\) Tj");
			Assert.Equal(2, x.Count);
			// The x positions of the two "Spread" texts, A1 first and A2 second, must agree to one
			// decimal place.
			Assert.Equal(double.Parse(x[1].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), double.Parse(x[0].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1);
		}

		[Fact]
		public void PdfExportDrawsTwoLinesUnderADoubleUnderlinedText()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.Font.Underline = TFlxUnderline.Double;
			xls.SetCellValue(1, 1, "Twice", xls.AddFormat(fmt));
			// Two separate stroked line blocks must follow the text, one for each line of the
			// double underline.
			Assert.Matches(@"\(Twice\) Tj ET Q\s*q [^Q]* m [^Q]* l\s+S Q\s*q [^Q]* m [^Q]* l\s+S Q", PdfContent(xls));
		}

		[Fact]
		public void PdfExportWritesTextBeyondWinAnsiWithAnEmbeddedUnicodeFont()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "Привет");
			// This cell holds two П characters split by a line feed, in a cell that does not wrap.
			xls.SetCellValue(2, 1, "П\nП");
			string pdf;
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelPdfExport export = new FlexCelPdfExport(xls, true))
			{
				export.Export(ms);
				pdf = Encoding.GetEncoding(28591).GetString(ms.ToArray());
			}
			// The font must be a Type0 font whose name starts with six capitals and "+", using
			// Identity-H encoding and with a ToUnicode map.
			Assert.Matches(@"/Type0\s*/BaseFont /[A-Z]{6}\+\S+\s*/Encoding\s*/Identity-H[^>]*/ToUnicode", pdf);
			// /FontFile2 shows that the TrueType font program is embedded.
			Assert.Contains("/FontFile2", pdf);
			string content = PdfWriterTests.InflateStreams(pdf);
			// The ToUnicode map gives the characters back: П is U+041F.
			Assert.Contains("<041F>", content);
			// Characters beyond WinAnsi must not fall back to question marks.
			Assert.DoesNotContain("(??????)", content);
			// The line feed of a cell that doesn't wrap draws nothing (not the missing glyph, CID 0).
			Assert.Contains("<00010001>", content);
		}

		[Fact]
		public void PdfExportReportsACharacterTheFontLacks()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// U+FDD0 is a Unicode noncharacter and has no glyph. It appears twice, yet Single
			// below allows only one TPdfGlyphNotInFontError.
			xls.SetCellValue(1, 1, "\uFDD0 \uFDD0");
			var seen = new List<TFlexCelErrorInfo>();
			Action<TFlexCelErrorInfo> listener = e => seen.Add(e);
			// OnError is subscribed through the class, so the listener is removed in finally;
			// otherwise it would keep collecting errors from later exports.
			FlexCelTrace.OnError += listener;
			try { PdfContent(xls); }
			finally { FlexCelTrace.OnError -= listener; }
			Assert.Equal(0xFDD0, Assert.Single(seen.OfType<TPdfGlyphNotInFontError>()).CharCode);
		}

		[Fact]
		public void PdfHeaderPiecesFollowOneAnotherByTheWidthsOfTheFont()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1);
			THeaderAndFooter hf = xls.GetPageHeaderAndFooter();
			// "&L" puts the text in the left section, and "&P" adds the page number right after
			// the ten zeros.
			hf.DefaultHeader = "&L0000000000&P";
			xls.SetPageHeaderAndFooter(hf);
			string pdf;
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelPdfExport export = new FlexCelPdfExport(xls, true))
			{
				export.Export(ms);
				pdf = Encoding.GetEncoding(28591).GetString(ms.ToArray());
			}
			// "0000000000" and the page number "1" are drawn one after the other: the second starts where the
			// PDF viewer ends the first, by the /Widths the file gives its font.
			var m = System.Text.RegularExpressions.Regex.Match(PdfWriterTests.InflateStreams(pdf),
				@"/F(\d+) ([\d.]+) Tf 0 Tr 1 0 0 -1 ([\d.]+) \S+ Tm\s*\(0000000000\) Tj ET Q\s*q 0 0 0 rg BT /F\d+ [\d.]+ Tf 0 Tr 1 0 0 -1 ([\d.]+) ");
			// The regex captures the font resource number and size, the x of the zeros, and the x
			// of the following piece.
			Assert.True(m.Success);
			// Finds the object whose number equals the one in the font resource name, and captures
			// its FirstChar and /Widths array.
			var font = System.Text.RegularExpressions.Regex.Match(pdf, "\n" + m.Groups[1].Value + @" 0 obj\s*<<[^>]*/FirstChar (\d+)[^>]*/Widths \[([^\]]*)\]");
			// /Widths starts at FirstChar, so the width of '0' (code 48) is at index 48 −
			// FirstChar; with FirstChar 32, that is index 16.
			double zero = double.Parse(font.Groups[2].Value.Split(' ')['0' - int.Parse(font.Groups[1].Value)]);
			double size = double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
			double gap = double.Parse(m.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture) - double.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
			// Ten zeros span 10 × width × size / 1000 points. For example, a width of 556 at size
			// 11 gives 61.16 points, the gap the second piece must start at.
			Assert.Equal(10 * zero * size / 1000, gap, 1);
		}

		[Fact]
		public void APathInTheHeaderOfAWorkbookWithNoFilePrintsNothing()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1);
			THeaderAndFooter hf = xls.GetPageHeaderAndFooter();
			// &Z prints the workbook's folder. A workbook never saved has none, and only "]" is
			// expected as a separate text piece after it.
			hf.DefaultHeader = "&L[&Z]";
			xls.SetPageHeaderAndFooter(hf);
			Assert.Contains("(]) Tj", PdfContent(xls));
		}

		[Fact]
		public void APathInTheHeaderPrintsTheFolderOfTheWorkbook()
		{
			// A folder named by a new Guid keeps runs apart. The finally block removes it together
			// with the saved workbook.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
				xls.SetCellValue(1, 1, 1);
				THeaderAndFooter hf = xls.GetPageHeaderAndFooter();
				hf.DefaultHeader = "&L&Z";
				xls.SetPageHeaderAndFooter(hf);
				xls.Save(Path.Combine(dir, "Book.xlsx"));
				// Saving gives the workbook a file name, and &Z then prints its folder ending with
				// the directory separator.
				Assert.Contains("(" + dir + Path.DirectorySeparatorChar + ") Tj", PdfContent(xls));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void APictureOfAnXlsxHeaderIsSavedAsXlsxAgain()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 1);
			// After the picture is added, the workbook is saved as xlsx by XlsFile and reopened,
			// so the picture must also survive the library's own writer.
			OpenWithAHeaderPicture(xls, " style=\"width:60pt;height:30pt\"");
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				ms.Position = 0;
				xls.Open(ms);
			}
			TXlsImgType type = TXlsImgType.Unknown;
			using (MemoryStream img = new MemoryStream())
			{
				// type starts as Unknown and is filled in with the format of the picture that was
				// found.
				xls.GetHeaderOrFooterImage(THeaderAndFooterKind.Default, THeaderAndFooterPos.HeaderCenter, ref type, img);
				Assert.True(img.Length > 0);
			}
			Assert.Equal(TXlsImgType.Png, type);
		}

		[Fact]
		public void AnXlsxHeaderPictureWhoseShapeHasNoStyleIsRead()
		{
			// The header picture's shape "CH" has no style (no size).
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// An empty string leaves the shape without a style attribute.
			OpenWithAHeaderPicture(xls, "");
			TXlsImgType type = TXlsImgType.Unknown;
			using (MemoryStream img = new MemoryStream())
			{
				xls.GetHeaderOrFooterImage(THeaderAndFooterKind.Default, THeaderAndFooterPos.HeaderCenter, ref type, img);
				Assert.True(img.Length > 0);
			}
			Assert.Equal(TXlsImgType.Png, type);
		}

		/// <summary>
		/// Saves the workbook as xlsx with a center header picture added as a spreadsheet program writes it (a VML
		/// drawing of the sheet, whose shape "CH" with the given style attribute shows an image part), and opens it again.
		/// </summary>
		private static void OpenWithAHeaderPicture(XlsFile xls, string shapeStyle)
		{
			THeaderAndFooter hf = xls.GetPageHeaderAndFooter();
			// "&C&G" asks for a picture in the center section of the header.
			hf.DefaultHeader = "&C&G";
			xls.SetPageHeaderAndFooter(hf);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				// leaveOpen true keeps ms usable after the archive is disposed at the end of the
				// using block, which writes the changed zip.
				using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
				{
					System.Action<string, string> put = (name, text) => { using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text); };
					// take reads an entry and deletes it, so the following put adds a single new
					// entry rather than a second one with the same name.
					System.Func<string, string> take = name => { string t; using (StreamReader r = new StreamReader(zip.GetEntry(name).Open())) t = r.ReadToEnd(); zip.GetEntry(name).Delete(); return t; };
					const string rels = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"{0}\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/{1}\" Target=\"{2}\"/></Relationships>";
					// The sheet gets a legacyDrawingHF with relationship id "hf". That
					// relationship points to hf.vml, whose own relationship "img" points to the
					// PNG.
					put("xl/worksheets/sheet1.xml", take("xl/worksheets/sheet1.xml").Replace("</worksheet>", "<legacyDrawingHF r:id=\"hf\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"/></worksheet>"));
					// Default content types are added for the vml and png extensions, so both new
					// parts have a type.
					put("[Content_Types].xml", take("[Content_Types].xml").Replace("</Types>", "<Default Extension=\"vml\" ContentType=\"application/vnd.openxmlformats-officedocument.vmlDrawing\"/><Default Extension=\"png\" ContentType=\"image/png\"/></Types>"));
					put("xl/worksheets/_rels/sheet1.xml.rels", string.Format(rels, "hf", "vmlDrawing", "../drawings/hf.vml"));
					put("xl/drawings/_rels/hf.vml.rels", string.Format(rels, "img", "image", "../media/hf.png"));
					put("xl/drawings/hf.vml", "<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:o=\"urn:schemas-microsoft-com:office:office\"><v:shape id=\"CH\"" + shapeStyle + "><v:imagedata o:relid=\"img\"/></v:shape></xml>");
					// A blank 4×2 bitmap is saved as the PNG part the shape points to.
					using (Bitmap bmp = new Bitmap(4, 2)) using (Stream png = zip.CreateEntry("xl/media/hf.png").Open()) bmp.Save(png, ImageFormat.Png);
				}
				// The archive was disposed just above, so ms now holds the complete zip, read from
				// its start.
				ms.Position = 0;
				xls.Open(ms);
			}
		}

		[Fact]
		public void PdfExportDrawsAChartSheetOnALandscapePage()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, 10);
			// Sheet 2 becomes a bar chart sheet with one series taken from Sheet1!A1.
			xls.AddChartSheet(2, TChartType.Bar, new ChartStyle(2), false, true, false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$1", null, null, null, null, null, null, 0, 0, 0));
			// The export prints the active sheet, so the chart sheet is made active.
			xls.ActiveSheet = 2;
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelPdfExport export = new FlexCelPdfExport(xls, true))
			{
				export.Export(ms);
				// 792 × 612 points is 11 × 8.5 inches, a letter page turned to landscape.
				Assert.Contains("/MediaBox [0 0 792 612]", Encoding.GetEncoding(28591).GetString(ms.ToArray()));
			}
		}

		[Fact]
		public void TextSpillsIntoTheEmptyCellsBesideIt()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "A text longer than its column");
			// "x" in C1 leaves only B1 empty, so the text of A1 can spill over A1:B1.
			xls.SetCellValue(1, 3, "x");
			XmlDocument doc = new XmlDocument();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				ms.Position = 0;
				doc.Load(ms);
			}
			XmlElement text = System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<XmlElement>(doc.GetElementsByTagName("text")), e => e.InnerText.StartsWith("A text"));
			string clip = ((XmlElement)text.ParentNode).GetAttribute("clip-path").Replace("url(#", "").TrimEnd(')');
			// Follows the text's parent to its clip-path reference "url(#id)", then to the
			// clipPath with that id and its first child, the clipping rectangle.
			XmlElement clipRect = (XmlElement)System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<XmlElement>(doc.GetElementsByTagName("clipPath")), e => e.GetAttribute("id") == clip).FirstChild;
			// Column A is some 60 points wide; the text is clipped to A1:B1.
			Assert.True(At(clipRect, "width") > 100);
		}

		[Fact]
		public void TheSvgOfTextCutInsideASurrogatePairIsWellFormed()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// LEFT takes one UTF-16 unit of the emoji, which is only the high half of the
			// surrogate pair, and adds "x". A2 holds the whole emoji.
			xls.SetCellValue(1, 1, new TFormula("=LEFT(\"\U0001F600\",1)&\"x\""));
			xls.SetCellValue(2, 1, "\U0001F600");
			xls.Recalc();
			XmlDocument doc = new XmlDocument();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				ms.Position = 0;
				doc.Load(ms);
			}
			string texts = string.Join("|", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<XmlNode>(doc.GetElementsByTagName("text")), n => n.InnerText));
			// The half pair comes out as a space, and the full emoji stays whole. doc.Load above
			// accepts only well-formed XML.
			Assert.Equal(" x|\U0001F600", texts);
		}

		[Fact]
		public void AWholeSvgDocumentStartsWithItsXmlDeclaration()
		{
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(MakeSheet(), true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				// The XML declaration must be followed straight by the svg element.
				Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"no\"?><svg", Encoding.UTF8.GetString(ms.ToArray()));
			}
		}

		[Fact]
		public void AMergedCellOfARightToLeftSheetCoversItsColumns()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SheetIsRightToLeft = true;
			// Column A is made 20 characters wide, then A1:C1 is merged with "M" in A1.
			xls.SetColWidth(1, 20 * 256);
			xls.SetCellValue(1, 1, "M");
			xls.MergeCells(1, 1, 1, 3);
			XmlDocument doc = new XmlDocument();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				ms.Position = 0;
				doc.Load(ms);
			}
			XmlElement text = System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<XmlElement>(doc.GetElementsByTagName("text")), e => e.InnerText == "M");
			string clip = ((XmlElement)text.ParentNode).GetAttribute("clip-path").Replace("url(#", "").TrimEnd(')');
			XmlElement clipRect = (XmlElement)System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<XmlElement>(doc.GetElementsByTagName("clipPath")), e => e.GetAttribute("id") == clip).FirstChild;
			// Column A, the first of the range, ends at the right margin of the page (the range ended a column's difference short).
			double right = (8.5 - xls.GetPrintMargins().Right) * 72;
			// Worked example: with a right margin of 0.7 inch, the page's right edge is (8.5 −
			// 0.7) × 72 = 561.6 points. The clip's right edge must be within 2 points of it.
			Assert.InRange(At(clipRect, "x") + At(clipRect, "width"), right - 2, right + 2);
		}

		[Fact]
		public void TextSpillsOverAPageBreakAndIsDrawnOnce()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetCellValue(1, 1, "A long text over the break");
			TFlxFormat fmt = xls.GetDefaultFormat;
			fmt.HAlignment = THFlxAlignment.right;
			// B2 is right-aligned, so it is also a text that could be drawn on either page near
			// the break.
			xls.SetCellValue(2, 2, "R", xls.AddFormat(fmt));
			xls.SetCellValue(3, 3, "x");
			// The break after column A puts column A on page 1 and B:C, up to the "x" in C3, on
			// page 2.
			xls.InsertVPageBreak(1);
			string content = PdfContent(xls);
			// Page 1 draws A1, page 2 (B:C) the part of it that spills into B1; the right-aligned B2 is drawn once.
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(content, @"\(A long text over the break\) Tj").Count);
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(content, @"\(R\) Tj"));
		}

		[Fact]
		public void AMergedCellAfterAGradientCellKeepsItsOwnFill()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			TFlxFormat gradient = xls.GetDefaultFormat;
			gradient.FillPattern.Pattern = TFlxPatternStyle.Gradient;
			// A1 gets a linear gradient from green to blue, built from two stops at 0 and 1.
			gradient.FillPattern.Gradient = new TExcelLinearGradient(new[] { new TGradientStop(0, TExcelColor.FromArgb(0, 0xFF, 0)), new TGradientStop(1, TExcelColor.FromArgb(0, 0, 0xFF)) }, 0);
			xls.SetCellValue(1, 1, "g", xls.AddFormat(gradient));
			TFlxFormat red = xls.GetDefaultFormat;
			red.FillPattern.Pattern = TFlxPatternStyle.Solid;
			red.FillPattern.FgColor = TExcelColor.FromArgb(0xFF, 0, 0);
			xls.SetCellValue(1, 2, "m", xls.AddFormat(red));
			// B1 has a solid red fill and is merged over B1:C2, the cell right after the gradient
			// cell.
			xls.MergeCells(1, 2, 2, 3);
			// "1 0 0 rg" sets pure red, and "re f" fills a rectangle within the same saved state.
			Assert.Matches(@"q 1 0 0 rg [^Q]* re f", PdfContent(xls));
		}

		[Fact]
		public void ASolidFillOfAConditionalFormatOfAnXlsxFileIsDrawn()
		{
			// In the dxf a solid fill keeps its color in bgColor.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Sheet1");
			for (int r = 0; r < 2; r++) sheet.CreateRow(r).CreateCell(0).SetCellValue(r);
			// Only A2, which holds 1, is greater than 0, so only A2 takes the red fill.
			NPOI.SS.UserModel.IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule(NPOI.SS.UserModel.ComparisonOperator.GreaterThan, "0");
			rule.CreatePatternFormatting().FillBackgroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1:A2") }, rule);
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				// Writing with leaveOpen true keeps ms open, so it can be rewound and read.
				wb.Write(ms, true);
				ms.Position = 0;
				xls.Open(ms);
			}
			Assert.Matches(@"q 1 0 0 rg [^Q]* re f", PdfContent(xls));
		}

		[Fact]
		public void TheSymbolOfACircledIconTakesAQuarterOfTheCirclesPenWhenThePrintIsScaled()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.SS.UserModel.ISheet sheet = wb.CreateSheet("Sheet1");
			for (int r = 0; r < 3; r++) sheet.CreateRow(r).CreateCell(0).SetCellValue(r);
			// The three circled symbols rule is applied to the values 0, 1 and 2 in A1:A3.
			NPOI.SS.UserModel.IConditionalFormattingRule rule = sheet.SheetConditionalFormatting.CreateConditionalFormattingRule(NPOI.SS.UserModel.IconSet.GYR_3_SYMBOLS_CIRCLE);
			sheet.SheetConditionalFormatting.AddConditionalFormatting(new[] { NPOI.SS.Util.CellRangeAddress.ValueOf("A1:A3") }, rule);
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms, true);
				ms.Position = 0;
				xls.Open(ms);
			}
			// A print scale of 200 doubles the drawing, and the pen ratio must hold at that scale
			// too.
			xls.PrintScale = 200;
			// Each icon is a coloured circle and a white symbol over it, outlined in the circle's colour.
			System.Text.RegularExpressions.MatchCollection pens = System.Text.RegularExpressions.Regex.Matches(PdfContent(xls), @"q ([\d. ]+) rg [\d. ]+ RG ([\d.]+) w");
			// Each match gives a fill color and a line width. A non-white fill is taken as a
			// circle and stores its pen width in circlePen.
			double circlePen = 0;
			int symbols = 0;
			foreach (System.Text.RegularExpressions.Match pen in pens)
			{
				double width = double.Parse(pen.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
				if (pen.Groups[1].Value != "1 1 1") circlePen = width;
				else
				{
					// Each white-filled symbol is compared with the pen of the last circle seen
					// before it, which must be four times wider.
					Assert.Equal(circlePen / 4, width);
					symbols++;
				}
			}
			Assert.Equal(4, symbols);
		}

		[Fact]
		public void ImgExportDrawsThePageOnABitmap()
		{
			using (FlexCelImgExport export = new FlexCelImgExport(MakeSheet(), true))
			{
				TPaperDimensions paper = export.GetRealPageSize();
				int width = (int)Math.Round(paper.Width / 100.0 * export.Resolution);
				// Paper sizes are in hundredths of an inch, so a letter width of 850 at 96 dpi
				// gives 816 pixels.
				int height = (int)Math.Round(paper.Height / 100.0 * export.Resolution);
				byte[] png;
				TImgExportInfo info = null;
				using (Bitmap bmp = new Bitmap(width, height))
				{
					// Setting the bitmap's dpi to the export's resolution makes the page land on
					// exactly the computed pixels.
					bmp.SetResolution((float)export.Resolution, (float)export.Resolution);
					using (Graphics g = Graphics.FromImage(bmp))
					{
						g.Clear(Color.White);
						// info starts as null and is filled by ExportNext, which draws the next
						// page; its TotalPages is checked below.
						export.ExportNext(g, ref info);
					}
					using (MemoryStream ms = new MemoryStream())
					{
						bmp.Save(ms, ImageFormat.Png);
						png = ms.ToArray();
					}
				}

				Assert.Equal(1, info.TotalPages);
				using (Bitmap back = new Bitmap(new MemoryStream(png)))
				{
					Assert.Equal(width, back.Width);
					Assert.Equal(height, back.Height);
					// The top border of A1 lies 0.75 inch (the default top margin) down the page, at the left margin.
					int y0 = (int)(0.7 * export.Resolution), y1 = (int)(1.1 * export.Resolution), x = (int)(0.9 * export.Resolution);
					// At 96 dpi this scans rows 67 to 105 at column 86, looking for the first
					// pixel with a brightness under 0.5, which would be the border line.
					bool dark = false;
					for (int y = y0; y < y1 && !dark; y++) dark = back.GetPixel(x, y).GetBrightness() < 0.5;
					Assert.True(dark);
				}
			}
		}

		[Fact]
		public void ImgExportSavesEachPageAsAnImageFile()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// 60 filled rows are more than one page holds, so two pages are expected.
			for (int row = 1; row <= 60; row++) xls.SetCellValue(row, 1, row);
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			try
			{
				string[] files;
				using (FlexCelImgExport export = new FlexCelImgExport(xls, true)) files = export.SaveAsImage(Path.Combine(dir, "page.png"), TXlsImgType.Png);
				// The file name given is split into a numbered file for each page: page_1.png and
				// page_2.png.
				Assert.Equal(new[] { Path.Combine(dir, "page_1.png"), Path.Combine(dir, "page_2.png") }, files);
				foreach (string file in files)
				{
					// 816 pixels is 8.5 inches at 96 dpi, the width of a letter page.
					using (Bitmap back = new Bitmap(file)) Assert.Equal(816, back.Width);
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void SvgExportWritesTheCellTexts()
		{
			XmlDocument doc = new XmlDocument();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(MakeSheet(), true))
			{
				// en-US fixes the separators in the expected text "1,234.50".
				CultureTests.InCulture("en-US", () => export.SaveAsImage(p => p.FileStream = ms));
				ms.Position = 0;
				doc.Load(ms);
			}

			Assert.Equal("svg", doc.DocumentElement.LocalName);
			string texts = string.Join("|", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<XmlNode>(doc.GetElementsByTagName("text")), n => n.InnerText));
			// The numbers fit their column: they are not replaced by #####, as they were when widths were measured at 96 dpi.
			Assert.Equal("1,234.50|Hello cell|2,469.00", texts);
		}

		/// <summary>
		/// The SVG of a sheet holding 10, 20 and 30 in A1:A3 and a chart of them.
		/// </summary>
		private static XmlDocument SheetWithChartAsSvg(TChartType chartType)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 3; r++) xls.SetCellValue(r, 1, r * 10);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 6, 0);
			// The chart is anchored on the sheet, and its one series reads A1:A3.
			xls.AddChart(props, chartType, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$3", null, null, null, null, null, null, 0, 0, 0));
			XmlDocument doc = new XmlDocument();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				ms.Position = 0;
				doc.Load(ms);
			}
			return doc;
		}

		private static XmlElement[] SeriesShapes(XmlDocument doc, string tag)
		{
			// Elements with fill #4472C4 are taken as the series' bars or slices, which keeps
			// axes, gridlines and the plot area out.
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<XmlElement>(doc.GetElementsByTagName(tag)), e => e.GetAttribute("fill") == "#4472C4"));
		}

		private static double At(XmlElement e, string name)
		{
			// SVG numbers use "." whatever the culture, so attributes are parsed with the
			// invariant culture.
			return double.Parse(e.GetAttribute(name), System.Globalization.CultureInfo.InvariantCulture);
		}

		[Fact]
		public void SvgExportDrawsTheBarsOfAChartInTheSheet()
		{
			XmlDocument doc = SheetWithChartAsSvg(TChartType.Bar);
			XmlElement[] bars = SeriesShapes(doc, "rect");
			Assert.Equal(3, bars.Length);
			// Heights 10:20:30; a bar is a category's width over 2.5 (gap 150%); all stand on the category axis line.
			Assert.Equal(2 * At(bars[0], "height"), At(bars[1], "height"), 2);
			Assert.Equal(3 * At(bars[0], "height"), At(bars[2], "height"), 2);
			// The step between two bars is one category wide, and a 150% gap makes each bar 1 /
			// 2.5 of it: a 50-point category gives a 20-point bar.
			Assert.Equal((At(bars[1], "x") - At(bars[0], "x")) / 2.5, At(bars[0], "width"), 2);
			double bottom = At(bars[2], "y") + At(bars[2], "height");
			// Some horizontal line must run at the bars' bottom y, within 0.01 at both ends.
			Assert.Contains(System.Linq.Enumerable.Cast<XmlElement>(doc.GetElementsByTagName("line")), l => Math.Abs(At(l, "y1") - bottom) < 0.01 && Math.Abs(At(l, "y2") - bottom) < 0.01);
		}

		[Fact]
		public void AnExtraAttributeOfTheSvgOfAnObjectReplacesTheDefaultOfThatName()
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			for (int r = 1; r <= 3; r++) xls.SetCellValue(r, 1, r * 10);
			TShapeProperties props = new TShapeProperties();
			props.ShapeOptions = new TShapeOptionList();
			props.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndResize, 2, 0, 3, 0, 12, 0, 6, 0);
			xls.AddChart(props, TChartType.Bar, new ChartStyle(2), false).AddSeries(new ChartSeries("\"S1\"", "=Sheet1!$A$1:$A$3", null, null, null, null, null, null, 0, 0, 0));
			TPointF offset;
			TUIRectangle area;
			// The extra width attribute "100%" is passed as one of the attributes for the root of
			// the object's SVG.
			string svg = xls.RenderObjectAsSVG(1, 1, xls.GetObjectProperties(1, true), TUIColor.Empty, TSVGExportType.All, null, null, null, new TSVGAttribute[] { new TSVGAttribute("width", "100%") }, null, false, out offset, out area);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(svg);
			// The root must carry the value passed in, not the width the renderer would compute.
			Assert.Equal("100%", doc.DocumentElement.GetAttribute("width"));
		}

		[Fact]
		public void SvgExportDrawsThePieSlicesOfAChartEdgeToEdge()
		{
			// Each slice is the centre, its arc and the centre again: its arc ends where the next slice's starts, round the full turn.
			XmlElement[] slices = SeriesShapes(SheetWithChartAsSvg(TChartType.Pie), "path");
			Assert.Equal(3, slices.Length);
			// Each path's d is split into number tokens on M, C, Z and spaces.
			string[][] points = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(slices, e => e.GetAttribute("d").Split(new[] { 'M', 'C', 'Z', ' ' }, StringSplitOptions.RemoveEmptyEntries)));
			for (int i = 0; i < 3; i++)
			{
				string[] arc = points[i], next = points[(i + 1) % 3];
				// Compares tokens 4 and 5 of the next slice with the tokens six and five places
				// from the end of this slice. (i + 1) % 3 also checks that the last slice meets
				// the first.
				Assert.Equal(next[4] + " " + next[5], arc[arc.Length - 6] + " " + arc[arc.Length - 5]);
			}
		}

		[Fact]
		public void FontWidthsScaleWithTheResolution()
		{
			using (TUIFont font = TUIFont.Create("Arial", 11))
			{
				double at96 = font.GetWidth("1,234.50", 96);
				// A width measured at 96 dpi, times 72/96, must equal the width measured at 72 dpi
				// to three decimals; for example, 64 becomes 48.
				Assert.Equal(at96 * 72 / 96, font.GetWidth("1,234.50", 72), 3);
			}
		}

		/// <summary>
		/// The path data of each path of the SVG export of an xlsx sheet holding one NPOI shape of the given preset.
		/// </summary>
		private static string[] ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes preset, out TShapeType readType, params string[] adjusts)
		{
			// This overload keeps the preset geometry, passing no custom geometry.
			return ShapePathsAsSvg(preset, null, out readType, adjusts);
		}

		private static string[] ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes preset, string custGeom, out TShapeType readType, params string[] adjusts)
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFDrawing d = (NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch();
			// The shape is anchored from column 1, row 1 to column 5, row 4.
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = d.CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			shape.ShapeType = (int)preset;
			NPOI.OpenXmlFormats.Dml.CT_GeomGuideList av = shape.GetCTShape().spPr.prstGeom.avLst;
			av.gd = new List<NPOI.OpenXmlFormats.Dml.CT_GeomGuide>();
			// Each adjust becomes the guide adj1, adj2 and so on, with the formula "val" followed
			// by the adjust.
			for (int i = 0; i < adjusts.Length; i++) av.gd.Add(new NPOI.OpenXmlFormats.Dml.CT_GeomGuide { name = "adj" + (i + 1), fmla = "val " + adjusts[i] });
			// When custGeom is given, the lazy regex replaces the preset geometry element, up to
			// its first closing tag, with that text.
			XmlDocument doc = DrawingAsSvg(wb, custGeom == null ? (Func<string, string>)null : xml => System.Text.RegularExpressions.Regex.Replace(xml, "<a:prstGeom.*?</a:prstGeom>", custGeom), out readType);
			return doc.GetElementsByTagName("path").Cast<XmlElement>().Select(e => e.GetAttribute("d")).ToArray();
		}

		/// <summary>
		/// The SVG export of an NPOI workbook, its drawing XML changed by patch (when given) before it is opened, and the type of its first object.
		/// </summary>
		private static XmlDocument DrawingAsSvg(NPOI.XSSF.UserModel.XSSFWorkbook wb, Func<string, string> patch, out TShapeType readType)
		{
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			if (patch != null)
			{
				byte[] written = ms.ToArray();
				// ms.ToArray still works after Write, and the bytes are copied into a new writable
				// stream, which the zip can open in Update mode.
				ms = new MemoryStream();
				ms.Write(written, 0, written.Length);
				using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
				{
					System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("xl/drawings/drawing1.xml");
					string xml;
					using (StreamReader r = new StreamReader(entry.Open())) xml = r.ReadToEnd();
					// The drawing entry is deleted before the patched text is written, so the zip
					// ends up with a single drawing1.xml.
					entry.Delete();
					using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/drawings/drawing1.xml").Open())) w.Write(patch(xml));
				}
			}
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			// readType is the ShapeType of object 1, read after the workbook has been opened.
			readType = xls.GetObjectProperties(1, true).ShapeType;
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			return doc;
		}

		[Fact]
		public void AShapeWhoseGradientHasTwoStopsVeryCloseTogetherIsDrawn()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			// Red, green at 0.5% and red again: the first pair of stops spans a single step of the colour ramp.
			const string fill = "<a:gradFill><a:gsLst><a:gs pos=\"0\"><a:srgbClr val=\"FF0000\"/></a:gs><a:gs pos=\"500\"><a:srgbClr val=\"00FF00\"/></a:gs>"
				+ "<a:gs pos=\"100000\"><a:srgbClr val=\"FF0000\"/></a:gs></a:gsLst><a:lin ang=\"0\" scaled=\"0\"/></a:gradFill>";
			TShapeType type;
			// The gradient fill is added right after the preset geometry, and every solidFill
			// element is removed, so the gradient is the shape's fill.
			XmlDocument doc = DrawingAsSvg(wb, xml => System.Text.RegularExpressions.Regex.Replace(xml.Replace("</a:prstGeom>", "</a:prstGeom>" + fill), "<a:solidFill>.*?</a:solidFill>", ""), out type);
			Assert.NotEmpty(doc.GetElementsByTagName("path"));
		}

		[Fact]
		public void TheGradientOfAPieIsLaidOverItsBoxAndNotOverTheSlice()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Pie;
			// Red to blue at 0 degrees, unrotated: it must run from the left to the right edge of the shape's box, in user space.
			const string fill = "<a:gradFill><a:gsLst><a:gs pos=\"0\"><a:srgbClr val=\"FF0000\"/></a:gs><a:gs pos=\"100000\"><a:srgbClr val=\"0000FF\"/></a:gs></a:gsLst>"
				+ "<a:lin ang=\"0\" scaled=\"0\"/></a:gradFill>";
			TShapeType type;
			XmlDocument doc = DrawingAsSvg(wb, xml => System.Text.RegularExpressions.Regex.Replace(xml.Replace("</a:prstGeom>", "</a:prstGeom>" + fill), "<a:solidFill>.*?</a:solidFill>", ""), out type);
			XmlElement gradient = (XmlElement)doc.GetElementsByTagName("linearGradient")[0];
			// userSpaceOnUse lays the gradient in page coordinates. An angle of 0 must then run to
			// the right, so x2 is greater than x1.
			Assert.Equal("userSpaceOnUse", gradient.GetAttribute("gradientUnits"));
			Assert.True(double.Parse(gradient.GetAttribute("x2"), System.Globalization.CultureInfo.InvariantCulture) > double.Parse(gradient.GetAttribute("x1"), System.Globalization.CultureInfo.InvariantCulture));
		}

		[Fact]
		public void APictureOfAnXlsxFileIsCroppedAsItsSourceRectangleSays()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			byte[] png;
			using (Bitmap bmp = new Bitmap(40, 10))
			using (MemoryStream ms = new MemoryStream())
			{
				// The left 20 of the 40 pixel columns are red and the rest blue.
				using (Graphics g = Graphics.FromImage(bmp)) { g.Clear(Color.Blue); g.FillRectangle(Brushes.Red, 0, 0, 20, 10); }
				bmp.Save(ms, ImageFormat.Png);
				png = ms.ToArray();
			}
			((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreatePicture(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 3, 3), wb.AddPicture(png, NPOI.SS.UserModel.PictureType.PNG));
			TShapeType type;
			// The right half cut off: only red is left.
			XmlElement image = (XmlElement)DrawingAsSvg(wb, xml => xml.Replace("<a:stretch>", "<a:srcRect r=\"50000\"/><a:stretch>"), out type).GetElementsByTagName("image")[0];
			// The image is embedded as a data URI, and its base64 data starts after the first
			// comma.
			string href = image.GetAttribute("xlink:href");
			// A srcRect r of 50000 cuts 50% from the right, so the rightmost pixel shown must be
			// red.
			using (Bitmap shown = new Bitmap(new MemoryStream(Convert.FromBase64String(href.Substring(href.IndexOf(',') + 1)))))
				Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(shown.Width - 1, 0).ToArgb());
		}

		[Fact]
		public void AnXlsxPresetThatXlsLacksKeepsItsTypeAndIsDrawn()
		{
			// star6 read back as RightTriangle (the shape record keeps 12 bits of the type) and was drawn without its geometry.
			TShapeType type;
			string[] paths = ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes.Star6, out type);
			Assert.Equal(TShapeType.Star6, type);
			// The path's number tokens are paired into points.
			string[] n = paths[0].Split(' ', 'M', 'C', 'L', 'Z').Where(t => t.Length > 0).ToArray();
			// A six-pointed star has 12 corners, so at least 12 distinct points are expected.
			Assert.True(Enumerable.Range(0, n.Length / 2).Select(i => n[2 * i] + " " + n[2 * i + 1]).Distinct().Count() >= 12);
		}

		[Fact]
		public void AnArcOfAnOvalEndsOnTheRayOfItsAngle()
		{
			// A pie from 45 to 135 degrees in a wide box: the arc must end on the 135 degree ray from the center.
			TShapeType type;
			// DrawingML angles are in 60,000ths of a degree, so 2700000 and 8100000 are 45 and 135
			// degrees.
			string path = ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes.Pie, out type, "2700000", "8100000")[0];
			double[] n = path.Split(' ', 'M', 'C', 'L', 'Z').Where(t => t.Length > 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			// The last point is taken as the centre.
			double cx = n[n.Length - 2], cy = n[n.Length - 1];
			// y grows down the page, so a point on the 45-degree ray has y − cy equal to x − cx.
			Assert.Equal(n[1] - cy, n[0] - cx, 1);
			// On the 135-degree ray, y − cy equals cx − x.
			Assert.Equal(n[7] - cy, cx - n[6], 1);
		}

		[Fact]
		public void AFreeformOfAnXlsFileThatBeginsWithAnArcIsDrawnAsThatArc()
		{
			// The arc start was added three times to the empty path, so the Bezier segments took their points one off.
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			NPOI.HSSF.UserModel.HSSFPolygon polygon = ((NPOI.HSSF.UserModel.HSSFPatriarch)wb.CreateSheet("S").CreateDrawingPatriarch()).CreatePolygon(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 8));
			polygon.SetPolygonDrawArea(100, 100);
			// The triangle is (0,0), (100,0), (50,100) in a 100 × 100 drawing area.
			polygon.SetPoints(new int[] { 0, 100, 50 }, new int[] { 0, 0, 100 });
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			byte[] file = ms.ToArray();
			// at finds the only offset where a byte pattern occurs in the written file. Single
			// throws if the pattern is missing or occurs twice.
			Func<byte[], int> at = b => Enumerable.Range(0, file.Length - b.Length + 1).Single(i => file.Skip(i).Take(b.Length).SequenceEqual(b));
			// In place of the triangle, with the same lengths: the box corners, start and end of the upper half of its oval; one arc, then ends.
			byte[] vertices = { 4, 0, 4, 0, 0xF0, 0xFF, 0, 0, 0, 0, 100, 0, 100, 0, 100, 0, 50, 0, 0, 0, 50, 0 };
			// Array.Copy overwrites bytes in place, so the records keep their sizes and offsets.
			Array.Copy(vertices, 0, file, at(new byte[] { 4, 0, 4, 0, 0xF0, 0xFF, 0, 0, 0, 0, 100, 0, 0, 0, 50, 0, 100, 0 }), vertices.Length);
			byte[] segments = new byte[26];
			segments[0] = segments[2] = 10;
			segments[4] = 2;
			segments[6] = 4;
			segments[7] = 0xA4;
			for (int i = 9; i < segments.Length; i += 2) segments[i] = 0x80;
			Array.Copy(segments, 0, file, at(new byte[] { 10, 0, 10, 0, 2, 0, 0, 0x40 }), segments.Length);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(file));
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			// The freeform is expected to be the first path of the SVG.
			string path = ((XmlElement)doc.GetElementsByTagName("path")[0]).GetAttribute("d");
			double[] n = path.Split(' ', 'M', 'C', 'L', 'Z').Where(t => t.Length > 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			// A start point and whole segments; the first quarter ends at the top, halfway between the ends.
			Assert.Equal(0, (n.Length - 2) % 6);
			// n[6] is compared with the point halfway between the start x and the last x.
			Assert.Equal((n[0] + n[n.Length - 2]) / 2, n[6], 1);
			// The start and the end must share a y.
			Assert.Equal(n[1], n[n.Length - 1], 1);
		}

		[Fact]
		public void TheObscuredShadowOfAFreeformOfTwoPartsIsCutOutByBothParts()
		{
			// Two triangles in one freeform of an xls file, with an obscured shadow: the shadow is clipped to the page less the shape.
			NPOI.HSSF.UserModel.HSSFWorkbook wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
			NPOI.HSSF.UserModel.HSSFPolygon polygon = ((NPOI.HSSF.UserModel.HSSFPatriarch)wb.CreateSheet("S").CreateDrawingPatriarch()).CreatePolygon(new NPOI.HSSF.UserModel.HSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 8));
			polygon.SetPolygonDrawArea(100, 100);
			// The first triangle is (0,0), (40,0), (0,40) and the second is (100,100), (60,100),
			// (100,60).
			polygon.SetPoints(new int[] { 0, 40, 0, 100, 60, 100 }, new int[] { 0, 0, 40, 100, 100, 60 });
			polygon.SetFillColor(255, 0, 0);
			polygon.IsNoFill = false;
			// GetOptRecord is not public, so it is called through reflection to reach the shape's
			// option record.
			NPOI.DDF.EscherOptRecord opt = (NPOI.DDF.EscherOptRecord)typeof(NPOI.HSSF.UserModel.HSSFShape).GetMethod("GetOptRecord", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(polygon, null);
			// Move to, two lines, close; the same for the second triangle; end. Neither NPOI's polygon (one part) nor
			// XlsFile.SetObjectProperty (no byte arrays) sets segments, so they go into the option record.
			ushort[] codes = { 0x4000, 0x0002, 0x6001, 0x4000, 0x0002, 0x6001, 0x8000 };
			// The segment array has 7 elements of 2 bytes each, one element per code.
			NPOI.DDF.EscherArrayProperty segments = new NPOI.DDF.EscherArrayProperty(NPOI.DDF.EscherProperties.GEOMETRY__SEGMENTINFO, false, null);
			segments.NumberOfElementsInArray = codes.Length;
			segments.NumberOfElementsInMemory = codes.Length;
			segments.SizeOfElements = 2;
			for (int i = 0; i < codes.Length; i++) segments.SetElement(i, BitConverter.GetBytes(codes[i]));
			opt.SetEscherProperty(segments);
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			// fshadowObscured is set to true through two calls, one with argument 0 and one with
			// 1.
			xls.SetObjectProperty(1, "", TShapeOption.fshadowObscured, 0, true);
			xls.SetObjectProperty(1, "", TShapeOption.fshadowObscured, 1, true);
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			// Exactly one clipPath may use the even-odd clip rule, the one cut out for the
			// obscured shadow.
			XmlElement clip = doc.GetElementsByTagName("clipPath").Cast<XmlElement>().Single(e => e.GetAttribute("clip-rule") == "evenodd");
			string d = ((XmlElement)clip.GetElementsByTagName("path")[0]).GetAttribute("d");
			// The page outline once, then both triangles (an outline before each made them cancel under even-odd).
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(d, "M0,0 "));
			// Splitting on "M" counts the subpaths: three means the page outline plus the two
			// triangles.
			Assert.Equal(3, d.Split('M').Length - 1);
		}

		[Fact]
		public void ACustomGeometryOfAnXlsxShapeIsDrawn()
		{
			TShapeType type;
			string[] paths = ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes.Rectangle, "<a:custGeom><a:pathLst><a:path w=\"100\" h=\"100\"><a:moveTo><a:pt x=\"0\" y=\"100\"/></a:moveTo><a:lnTo><a:pt x=\"50\" y=\"0\"/></a:lnTo><a:lnTo><a:pt x=\"100\" y=\"100\"/></a:lnTo><a:close/></a:path></a:pathLst></a:custGeom>", out type);
			double[] n = paths[0].Split(' ', 'M', 'C', 'L', 'Z').Where(t => t.Length > 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			// A triangle: its apex halfway between its base corners.
			Assert.Equal((n[0] + n[n.Length - 2]) / 2, n[4], 1);
		}

		[Fact]
		public void AGuideNamedTwiceInAGeometryTakesItsLastValue()
		{
			// As gear6's a1: the guide g is 10 for h and 90 after; the second point is at x = g.
			TShapeType type;
			// g is 10 when h is worked out, so h = 10 × 1 / 1 = 10. g then becomes 90, so the
			// points are (10,0), (90,100) and (0,100).
			string[] paths = ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes.Rectangle, "<a:custGeom><a:gdLst><a:gd name=\"g\" fmla=\"val 10\"/><a:gd name=\"h\" fmla=\"*/ g 1 1\"/><a:gd name=\"g\" fmla=\"val 90\"/></a:gdLst><a:pathLst><a:path w=\"100\" h=\"100\"><a:moveTo><a:pt x=\"h\" y=\"0\"/></a:moveTo><a:lnTo><a:pt x=\"g\" y=\"100\"/></a:lnTo><a:lnTo><a:pt x=\"0\" y=\"100\"/></a:lnTo><a:close/></a:path></a:pathLst></a:custGeom>", out type);
			double[] n = paths[0].Split(' ', 'M', 'C', 'L', 'Z').Where(t => t.Length > 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			double left = n[n.Length - 2];
			// Measured from the left edge, the x values are 10 and 90 in path units, so the second
			// lies 9 times as far from the left as the first.
			Assert.Equal(9 * (n[0] - left), n[4] - left, 1);
		}

		/// <summary>
		/// A new workbook saved as xlsx and opened again with a VML drawing holding the given shapes.
		/// </summary>
		private static XlsFile WithVmlShapes(string shapes)
		{
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
				{
					// The sheet and content types entries are read, deleted and written again, so
					// each name stays a single entry.
					System.Action<string, string> put = (name, text) => { using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text); };
					string sheet, types;
					using (StreamReader r = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open())) sheet = r.ReadToEnd();
					using (StreamReader r = new StreamReader(zip.GetEntry("[Content_Types].xml").Open())) types = r.ReadToEnd();
					zip.GetEntry("xl/worksheets/sheet1.xml").Delete();
					zip.GetEntry("[Content_Types].xml").Delete();
					// legacyDrawing with relationship id "v" links the sheet to v.vml through the
					// sheet's new rels part.
					put("xl/worksheets/sheet1.xml", sheet.Replace("</worksheet>", "<legacyDrawing r:id=\"v\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"/></worksheet>"));
					put("[Content_Types].xml", types.Replace("</Types>", "<Default Extension=\"vml\" ContentType=\"application/vnd.openxmlformats-officedocument.vmlDrawing\"/></Types>"));
					put("xl/worksheets/_rels/sheet1.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"v\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing\" Target=\"../drawings/v.vml\"/></Relationships>");
					// The given shapes are wrapped in one xml root that declares the v and x
					// namespaces they use.
					put("xl/drawings/v.vml", "<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">" + shapes + "</xml>");
				}
				ms.Position = 0;
				xls.Open(ms);
			}
			return xls;
		}

		[Fact]
		public void TheTextOfAFormControlOfAnXlsxFileKeepsItsFontSize()
		{
			// VML gives the size of a font in twentieths of a point (300 is 15 points), not as HTML's 1 to 7.
			XlsFile xls = WithVmlShapes("<v:shape style=\"position:absolute\"><v:textbox><div><font face=\"Calibri\" size=\"300\">Press</font></div></v:textbox><x:ClientData ObjectType=\"Button\"><x:Anchor>1, 0, 1, 0, 3, 0, 3, 0</x:Anchor></x:ClientData></v:shape>");
			// ToRichString turns the button's text into a rich string whose runs point at workbook
			// fonts.
			TRichString text = xls.GetObjectProperties(1, true).Text.ToRichString(xls, null);
			Assert.Equal("Press", text.Value);
			// 300 twentieths of a point is 15 points.
			Assert.Equal(300, text.GetFont(text.RTFRun(0).FontIndex).Size20);
		}

		[Fact]
		public void TheTextOfAFormControlKeepsItsFontSizeWhenSavedAsXlsx()
		{
			// The VML writer wrote the size as HTML's 1 to 7 (size='4'), which VML reads as twentieths of a point.
			XlsFile xls = WithVmlShapes("<v:shape style=\"position:absolute\"><v:textbox><div><font face=\"Calibri\" size=\"300\">Press</font></div></v:textbox><x:ClientData ObjectType=\"Button\"><x:Anchor>1, 0, 1, 0, 3, 0, 3, 0</x:Anchor></x:ClientData></v:shape>");
			// The workbook that was read from VML is saved again as xlsx and reopened, and the
			// size must survive XlsFile's own VML writer.
			MemoryStream ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xlsx);
			ms.Position = 0;
			xls.Open(ms);
			TRichString text = xls.GetObjectProperties(1, true).Text.ToRichString(xls, null);
			Assert.Equal(300, text.GetFont(text.RTFRun(0).FontIndex).Size20);
		}

		[Fact]
		public void AScrollBarOfAnXlsxFileKeepsItsValueAndDirection()
		{
			// The scroll bar has value 50, a maximum of 80 and a horizontal direction.
			XlsFile xls = WithVmlShapes("<v:shape><x:ClientData ObjectType=\"Scroll\"><x:Anchor>1, 0, 1, 0, 4, 0, 2, 0</x:Anchor><x:Val>50</x:Val><x:Max>80</x:Max><x:Horiz/></x:ClientData></v:shape>");
			Assert.Equal(50, xls.GetObjectSpinValue(1, null));
			Assert.True(xls.GetObjectSpinProperties(1, null).IsHorizontal);
			// Both properties are read from a single GetObjectSpinProperties result each time.
			Assert.Equal(80, xls.GetObjectSpinProperties(1, null).Max);
		}

		[Fact]
		public void AnEmptyCellInTheInputRangeOfAListBoxKeepsItsRow()
		{
			// The empty cell took no row, so the items below it moved up a row.
			string list = "<v:shape><x:ClientData ObjectType=\"List\"><x:Anchor>{0}, 0, 0, 0, {1}, 0, 8, 0</x:Anchor><x:FmlaRange>${2}$1:${2}$3</x:FmlaRange></x:ClientData></v:shape>";
			// Placeholders {0} and {1} set the anchor columns and {2} the input column. The first
			// list reads A1:A3, where A2 is empty, and the second reads B1:B3.
			XlsFile xls = WithVmlShapes(string.Format(list, 2, 4, "A") + string.Format(list, 4, 6, "B"));
			xls.SetCellValue(1, 1, "One");
			xls.SetCellValue(3, 1, "Three");
			for (int r = 1; r <= 3; r++) xls.SetCellValue(r, 2, "Item" + r);
			XmlDocument doc = new XmlDocument();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				ms.Position = 0;
				doc.Load(ms);
			}
			// Each text is in its cell and in its list box, which is the rightmost.
			Func<string, XmlElement> inList = t => doc.GetElementsByTagName("text").Cast<XmlElement>().Where(e => e.InnerText == t).OrderBy(e => At(e, "x")).Last();
			// Item3 and Three both sit in the third row of their lists, so they must share a y to
			// two decimals.
			Assert.Equal(At(inList("Item3"), "y"), At(inList("Three"), "y"), 2);
		}

		[Fact]
		public void TheTextOfAnXlsxShapeIsPlacedAsItsBodyAndParagraphSay()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFDrawing d = (NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = d.CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 6));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			shape.SetText(new NPOI.XSSF.UserModel.XSSFRichTextString("Mid"));
			shape.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
			shape.TextParagraphs[0].TextAlign = NPOI.XSSF.UserModel.TextAlign.CENTER;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			double[] n = ((XmlElement)doc.GetElementsByTagName("path")[0]).GetAttribute("d").Split(' ', 'M', 'C', 'Z').Where(t => t.Length > 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			// Even tokens are x and odd ones y, which gives the bounding box of the shape's first
			// path.
			double left = n.Where((v, i) => i % 2 == 0).Min(), right = n.Where((v, i) => i % 2 == 0).Max(), top = n.Where((v, i) => i % 2 == 1).Min(), bottom = n.Where((v, i) => i % 2 == 1).Max();
			XmlElement text = doc.GetElementsByTagName("text").Cast<XmlElement>().First(e => e.InnerText == "Mid");
			// Centred both ways: not at the top left corner.
			Assert.True(At(text, "x") > left + (right - left) / 3);
			// The text must start beyond the first third of the shape both ways, which is not
			// where top-left alignment would put it.
			Assert.True(At(text, "y") > top + (bottom - top) / 3);
		}

		[Fact]
		public void TheRunsOfAnXlsxTextBoxKeepTheirFonts()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFTextBox box = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateTextbox(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 6));
			NPOI.XSSF.UserModel.XSSFRichTextString text = new NPOI.XSSF.UserModel.XSSFRichTextString("Big plain");
			NPOI.SS.UserModel.IFont font = wb.CreateFont();
			font.IsBold = true;
			font.FontHeightInPoints = 20;
			font.Underline = NPOI.SS.UserModel.FontUnderlineType.Single;
			// The first three characters, "Big", get a bold, single-underlined 20-point font.
			text.ApplyFont(0, 3, font);
			box.SetText(text);
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			TRichString rich = xls.GetObjectProperties(1, true).Text.ToRichString(xls, null);
			TFlxFont big = xls.GetFont(rich.RTFRun(0).FontIndex);
			// 400 twentieths is 20 points. The masking keeps only the Bold bit of the style.
			Assert.Equal(new object[] { 400, TFlxFontStyles.Bold, TFlxUnderline.Single }, new object[] { big.Size20, big.Style & TFlxFontStyles.Bold, big.Underline });
			// The second run starts at character 3, where the bold font ends.
			Assert.Equal(3, rich.RTFRun(1).FirstChar);
		}

		[Fact]
		public void TurnedTextCentredInAShapeIsDrawnInItsMiddle()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 12));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			shape.SetText(new NPOI.XSSF.UserModel.XSSFRichTextString("Mid"));
			shape.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
			// vert turns the text 90 degrees clockwise inside the shape.
			shape.GetCTShape().txBody.bodyPr.vert = NPOI.OpenXmlFormats.Dml.ST_TextVerticalType.vert;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			// The even tokens of the first path's d are its x values.
			double[] x = ((XmlElement)doc.GetElementsByTagName("path")[0]).GetAttribute("d").Split(' ', 'M', 'C', 'Z').Where(t => t.Length > 0).Where((t, i) => i % 2 == 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			XmlElement text = doc.GetElementsByTagName("text").Cast<XmlElement>().First(e => e.InnerText == "Mid");
			// The text turned clockwise is centred across the shape (anchor ctr), not at its left side.
			Assert.InRange(At(text, "x"), x.Min() + (x.Max() - x.Min()) / 3, x.Max() - (x.Max() - x.Min()) / 3);
			// Its start (algn l) is the shape's top.
			Assert.True(At(text, "y") < 100);
		}

		[Fact]
		public void AnArcOfAPathStretchedOntoItsShapeTakesItsAngleInThePath()
		{
			// In the path's square space a quarter circle's 45 degree point; the shape is wider than high.
			TShapeType type;
			// In the 100 × 100 path, the 45-degree arc from (100,50) with radius 50 ends near
			// (85.36,85.36). Lines then go to (50,100) and back to the centre (50,50).
			string path = ShapePathsAsSvg(NPOI.SS.UserModel.ShapeTypes.Rectangle, "<a:custGeom><a:pathLst><a:path w=\"100\" h=\"100\"><a:moveTo><a:pt x=\"100\" y=\"50\"/></a:moveTo><a:arcTo wR=\"50\" hR=\"50\" stAng=\"0\" swAng=\"2700000\"/><a:lnTo><a:pt x=\"50\" y=\"100\"/></a:lnTo><a:lnTo><a:pt x=\"50\" y=\"50\"/></a:lnTo><a:close/></a:path></a:pathLst></a:custGeom>", out type)[0];
			double[] n = path.Split(' ', 'M', 'C', 'L', 'Z').Where(t => t.Length > 0).Select(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			double cx = n[n.Length - 2], cy = n[n.Length - 1];
			// Each axis scales on its own, so the ratio of cos 45° ≈ 0.707 holds in x and in y
			// even though the shape is wider than high.
			Assert.Equal(Math.Sqrt(0.5), (n[6] - cx) / (n[0] - cx), 2);
			Assert.Equal(Math.Sqrt(0.5), (n[7] - cy) / (n[11] - cy), 2);
		}

		[Fact]
		public void TheTextOfAFlippedExplosionShapeIsDrawnInsideIt()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 7, 12));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.IrregularSeal2;
			shape.SetText(new NPOI.XSSF.UserModel.XSSFRichTextString("Boom"));
			// flipH mirrors the explosion shape across.
			shape.GetCTShape().spPr.xfrm.flipH = true;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			// Saved as xls, the explosion is drawn from its own outline, not from a DrawingML path.
			ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xls);
			xls.Open(new MemoryStream(ms.ToArray()));
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			// The polygon's points are "x,y" pairs split by spaces, and the x values give the
			// outline's horizontal span.
			double[] x = ((XmlElement)doc.GetElementsByTagName("polygon")[0]).GetAttribute("points").Split(' ').Select(t => double.Parse(t.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			// The flipped text box keeps a positive width, so the text starts inside the outline.
			Assert.InRange(At(doc.GetElementsByTagName("text").Cast<XmlElement>().First(e => e.InnerText == "Boom"), "x"), x.Min(), x.Max());
		}

		[Fact]
		public void AFlippedXlsxShapeIsTurnedClockwiseByItsRot()
		{
			// DrawingML flips the shape, then turns it clockwise by rot (as LibreOffice draws it and saves it to xls: 330 degrees with flipH).
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4)).ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.RightTriangle;
			TShapeType type;
			// rot 1800000 is 30 degrees, added to the first xfrm together with flipH.
			string transform = ((XmlElement)DrawingAsSvg(wb, xml => xml.Replace("<a:xfrm>", "<a:xfrm rot=\"1800000\" flipH=\"1\">"), out type).GetElementsByTagName("path")[0].ParentNode).GetAttribute("transform");
			double angle = double.Parse(System.Text.RegularExpressions.Regex.Match(transform, @"rotate\((-?[0-9.]+)\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
			// Normalizing into 0 to 360 makes −330 read as 30.
			Assert.Equal(30, (angle % 360 + 360) % 360, 3);
		}

		[Fact]
		public void TheInsetOfAnXlsxShapesTextIsKeptThroughAnXlsxSave()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			shape.SetText(new NPOI.XSSF.UserModel.XSSFRichTextString("Ins"));
			// The left text inset is 36 points.
			shape.LeftInset = 36;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			ms = new MemoryStream();
			xls.Save(ms, TFileFormats.Xlsx);
			xls.Open(new MemoryStream(ms.ToArray()));
			XmlDocument doc = new XmlDocument();
			using (MemoryStream svg = new MemoryStream())
			using (FlexCelSVGExport export = new FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = svg);
				svg.Position = 0;
				doc.Load(svg);
			}
			// The path starts with "M" followed straight by x, so this takes the starting x as the
			// shape's left side.
			double left = double.Parse(((XmlElement)doc.GetElementsByTagName("path")[0]).GetAttribute("d").Split(' ')[0].Substring(1), System.Globalization.CultureInfo.InvariantCulture);
			// 36 points from the shape's left side (the default inset is 7.2).
			Assert.InRange(At(doc.GetElementsByTagName("text").Cast<XmlElement>().First(e => e.InnerText == "Ins"), "x") - left, 36, 38);
		}

		[Fact]
		public void TheOuterShadowOfAnXlsxShapeIsDrawnBelowIt()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4)).ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			TShapeType type;
			// 6 points down and to the right (45 degrees), black at half opacity.
			XmlElement[] paths = DrawingAsSvg(wb, xml => xml.Replace("</xdr:spPr>", "<a:effectLst><a:outerShdw dist=\"76200\" dir=\"2700000\"><a:srgbClr val=\"000000\"><a:alpha val=\"50000\"/></a:srgbClr></a:outerShdw></a:effectLst></xdr:spPr>"), out type).GetElementsByTagName("path").Cast<XmlElement>().ToArray();
			// An alpha of 50000 is 50%. As a byte it becomes 128, and 128 / 255 ≈ 0.50196, written
			// as "0.502".
			Assert.Equal("0.502", paths[0].GetAttribute("stroke-opacity"));
			Func<XmlElement, double> left = e => double.Parse(e.GetAttribute("d").Split(' ')[0].Substring(1), System.Globalization.CultureInfo.InvariantCulture);
			// The shadow, drawn first, is 76200 EMU = 6 points away at 45 degrees, so it moves 6 ×
			// cos 45° ≈ 4.243 across.
			Assert.Equal(6 * Math.Sqrt(0.5), left(paths[0]) - left(paths[1]), 2);
		}

		[Fact]
		public void TheAdjustValuesOfAnXlsxPresetAreSavedAgain()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			shape.ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Pie;
			// adj1 of the pie is set to 2700000, which must come back as the same guide after the
			// xlsx save.
			shape.GetCTShape().spPr.prstGeom.avLst.gd = new List<NPOI.OpenXmlFormats.Dml.CT_GeomGuide> { new NPOI.OpenXmlFormats.Dml.CT_GeomGuide { name = "adj1", fmla = "val 2700000" } };
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			using (MemoryStream saved = new MemoryStream())
			{
				xls.Save(saved, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(saved, System.IO.Compression.ZipArchiveMode.Read))
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/drawings/drawing1.xml").Open()))
					Assert.Contains("<a:gd name=\"adj1\" fmla=\"val 2700000\"", r.ReadToEnd());
			}
		}

		[Fact]
		public void ARotatedXlsxGroupIsDrawnTurned()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFShapeGroup group = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateGroup(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			group.CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFChildAnchor(0, 0, 100, 100)).ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			TShapeType type;
			System.Text.RegularExpressions.Regex first = new System.Text.RegularExpressions.Regex("<a:xfrm>");
			// count 1 replaces only the first xfrm in the drawing, the group's, so only the group
			// is turned by 30 degrees.
			XmlDocument doc = DrawingAsSvg(wb, xml => first.Replace(xml, "<a:xfrm rot=\"1800000\">", 1), out type);
			Assert.Contains("rotate(30)", ((XmlElement)doc.GetElementsByTagName("path")[0].ParentNode).GetAttribute("transform"));
		}

		[Fact]
		public void BothPicturesOfAnXlsxGroupAreDrawnInThePdf()
		{
			// A group of two pictures of one image: the renderer asked for the second by the group's index and the
			// path "\2" (top-level object 2), and threw ErrObjectNotFound.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFShapeGroup group = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateGroup(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 4, 12));
			// In the group's child coordinates, the first picture takes the top 600000 of the
			// height and the second the bottom 600000, with a gap between them.
			group.SetCoordinates(0, 0, 1000000, 1400000);
			using (Bitmap bmp = new Bitmap(8, 8))
			using (MemoryStream png = new MemoryStream())
			{
				bmp.Save(png, ImageFormat.Png);
				int image = wb.AddPicture(png.ToArray(), NPOI.SS.UserModel.PictureType.PNG);
				group.CreatePicture(new NPOI.XSSF.UserModel.XSSFChildAnchor(0, 0, 1000000, 600000), image);
				group.CreatePicture(new NPOI.XSSF.UserModel.XSSFChildAnchor(0, 800000, 1000000, 1400000), image);
			}
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			// Each drawn picture is one "Do" of an XObject, so two must appear.
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(PdfContent(xls), @"/\w+ Do\b").Count);
		}

		[Fact]
		public void TheRotationOfAnXlsxShapeIsSavedAgain()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			// A 30-degree rotation and a horizontal flip must be written back exactly as read.
			shape.GetCTShape().spPr.xfrm.rot = 1800000;
			shape.GetCTShape().spPr.xfrm.flipH = true;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			using (MemoryStream saved = new MemoryStream())
			{
				xls.Save(saved, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(saved, System.IO.Compression.ZipArchiveMode.Read))
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/drawings/drawing1.xml").Open()))
					Assert.Contains("<a:xfrm rot=\"1800000\" flipH=\"1\" />", r.ReadToEnd());
			}
		}

		[Fact]
		public void TheRotationAndFlipOfAnXlsxGroupAreSavedAgain()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFShapeGroup group = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateGroup(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			group.CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFChildAnchor(0, 0, 100, 100)).ShapeType = (int)NPOI.SS.UserModel.ShapeTypes.Rectangle;
			// The rotation and the flip go on the group's own transform, not on its child.
			group.GetCTGroupShape().grpSpPr.xfrm.rot = 1800000;
			group.GetCTGroupShape().grpSpPr.xfrm.flipH = true;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			using (MemoryStream saved = new MemoryStream())
			{
				xls.Save(saved, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(saved, System.IO.Compression.ZipArchiveMode.Read))
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/drawings/drawing1.xml").Open()))
					Assert.Contains("<xdr:grpSpPr><a:xfrm rot=\"1800000\" flipH=\"1\">", r.ReadToEnd());
			}
		}

		[Fact]
		public void TheSamePictureTwiceInAnXlsxGroupLinksOneImagePart()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFShapeGroup group = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateGroup(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 4, 12));
			using (Bitmap bmp = new Bitmap(8, 8))
			using (MemoryStream png = new MemoryStream())
			{
				bmp.Save(png, ImageFormat.Png);
				int picture = wb.AddPicture(png.ToArray(), NPOI.SS.UserModel.PictureType.PNG);
				group.CreatePicture(new NPOI.XSSF.UserModel.XSSFChildAnchor(0, 0, 100, 40), picture);
				group.CreatePicture(new NPOI.XSSF.UserModel.XSSFChildAnchor(0, 60, 100, 100), picture);
			}
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			using (MemoryStream saved = new MemoryStream())
			{
				xls.Save(saved, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(saved.ToArray()), System.IO.Compression.ZipArchiveMode.Read))
				{
					// Collects the target of every image relationship written with an absolute
					// path, from every rels part.
					string[] targets = zip.Entries.Where(e => e.FullName.EndsWith(".rels")).SelectMany(e => System.Text.RegularExpressions.Regex.Matches(new StreamReader(e.Open()).ReadToEnd(), "/image\" Target=\"/([^\"]+)\"").Cast<System.Text.RegularExpressions.Match>()).Select(m => m.Groups[1].Value).ToArray();
					Assert.NotEmpty(targets);
					// Each target must name an entry that really exists in the package.
					Assert.All(targets, t => Assert.NotNull(zip.GetEntry(t)));
				}
				saved.Position = 0;
				xls.Open(saved);
			}
			// Read back, both pictures of the group give the image.
			TShapeProperties back = xls.GetObjectProperties(1, true);
			for (int i = 2; i <= 3; i++)
			{
				TXlsImgType type = TXlsImgType.Unknown;
				using (MemoryStream image = new MemoryStream())
				{
					// The group's children 2 and 3 are asked for by their absolute object paths,
					// and both must give a PNG.
					xls.GetImage(1, back.Children(i).ObjectPathAbsolute, ref type, image, true);
					Assert.Equal(TXlsImgType.Png, type);
				}
			}
		}

		[Fact]
		public void ThePlaceOfAnXlsxShapesTextIsSavedAgain()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSimpleShape shape = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 1, 1, 5, 4));
			shape.SetText(new NPOI.XSSF.UserModel.XSSFRichTextString("Mid"));
			shape.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
			shape.TextParagraphs[0].TextAlign = NPOI.XSSF.UserModel.TextAlign.RIGHT;
			// vert270, a centred anchor and right alignment must all come back in bodyPr and pPr.
			shape.GetCTShape().txBody.bodyPr.vert = NPOI.OpenXmlFormats.Dml.ST_TextVerticalType.vert270;
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			using (MemoryStream saved = new MemoryStream())
			{
				xls.Save(saved, TFileFormats.Xlsx);
				using (var zip = new System.IO.Compression.ZipArchive(saved, System.IO.Compression.ZipArchiveMode.Read))
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/drawings/drawing1.xml").Open()))
					Assert.Contains("<a:bodyPr vert=\"vert270\" anchor=\"ctr\" /><a:lstStyle /><a:p><a:pPr algn=\"r\" />", r.ReadToEnd());
			}
		}

		[Fact]
		public void TheImageOfAShapeWithADoubleShadowHoldsBothShadows()
		{
			// The second shadow of a double shadow mirrors the first, up and to the left of the shape.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			// The comment creates object 1. Printing comments as displayed makes the comment box
			// something that can be drawn.
			xls.SetComment(3, 3, "note");
			xls.PrintComments = TPrintComments.AsDisplayed;
			xls.SetObjectProperty(1, "", TShapeOption.fshadowObscured, 1, true);
			TUISize single = ObjectImageSize(xls);
			// Setting shadowType to 1 turns the single shadow into a double shadow.
			xls.SetObjectProperty(1, "", TShapeOption.shadowType, 1L);
			TUISize twice = ObjectImageSize(xls);
			// The image must grow in both directions, because the second shadow lies on the other
			// side of the shape.
			Assert.True(twice.Width > single.Width && twice.Height > single.Height);
		}

		private static TUISize ObjectImageSize(XlsFile xls)
		{
			TPointF offset; TUIRectangle visible; TUISize size;
			// The object is drawn at 96 dpi, and only the resulting image size is returned.
			xls.RenderObject(1, 96, xls.GetObjectProperties(1, true), TUISmoothingMode.AntiAlias, TUIInterpolationMode.Default, true, false, Colors.White, 1, out offset, out visible, out size);
			return size;
		}
	}
}
