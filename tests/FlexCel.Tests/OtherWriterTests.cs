using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// XlsFile opens xls files written by another program (NPOI) and keeps what they hold.
	/// </summary>
	public class OtherWriterTests
	{
		private static XlsFile OpenNpoiXls(System.Action<ISheet> fill)
		{
			HSSFWorkbook wb = new HSSFWorkbook();
			ISheet sheet = wb.CreateSheet("Data");
			for (int r = 0; r < 4; r++) sheet.CreateRow(r).CreateCell(0).SetCellValue(r);
			fill(sheet);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms);
				ms.Position = 0;
				XlsFile xls = new XlsFile(true);
				xls.Open(ms);
				return xls;
			}
		}

		[Fact]
		public void AChartOfAnotherWriterOpensWithItsTitleAndSeries()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("Data");
			for (int c = 0; c < 4; c++) sheet.CreateRow(c).CreateCell(0).SetCellValue(c);
			IDrawing drawing = sheet.CreateDrawingPatriarch();
			NPOI.XSSF.UserModel.XSSFChart chart = (NPOI.XSSF.UserModel.XSSFChart)drawing.CreateChart(drawing.CreateAnchor(0, 0, 0, 0, 2, 1, 8, 15));
			chart.SetTitle("Sales");
			ILineChartData<double, double> data = chart.ChartDataFactory.CreateLineChartData<double, double>();
			data.AddSeries(DataSources.FromNumericCellRange(sheet, CellRangeAddress.ValueOf("A1:A4")), DataSources.FromNumericCellRange(sheet, CellRangeAddress.ValueOf("A1:A4")));
			chart.Plot(data, chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom), chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms, true);
				ms.Position = 0;
				xls.Open(ms);
			}

			ExcelChart read = xls.GetChart(1, null);
			Assert.Equal(TChartType.Line, read.ChartOptions[0].ChartType);
			Assert.Equal("=Data!$A$1:$A$4", read.GetSeries(1, true, false, false).DataDefinition);
			Assert.Equal("Sales", read.GetTitle().LabelValues[0].ToString());
		}

		[Fact]
		public void AnAutofilterOfAnotherWriterOpens()
		{
			// The drop-down objects of an autofilter hold list data (ftLbsData) whose header size word is not its length.
			XlsFile xls = OpenNpoiXls(s => s.SetAutoFilter(new CellRangeAddress(0, 3, 0, 1)));
			TXlsCellRange range = xls.GetAutoFilterRange();
			Assert.Equal(1, range.Top);
			Assert.Equal(2, range.Right);
		}

		[Fact]
		public void TheAutofilterArrowsOfAnotherWriterAreNotSavedAsDropDownsInXlsx()
		{
			// NPOI's arrows lack the UI-object flag; their list data says AutoFilter.
			XlsFile xls = OpenNpoiXls(s => s.SetAutoFilter(new CellRangeAddress(0, 3, 0, 1)));
			Assert.Equal(2, SaveAndOpen(xls, TFileFormats.Xlsx).ObjectCount);
		}

		private static XlsFile OpenNpoiXlsWithConditionalFormat()
		{
			return OpenNpoiXls(s =>
			{
				IConditionalFormattingRule rule = s.SheetConditionalFormatting.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "1");
				rule.CreateFontFormatting().SetFontStyle(false, true);
				s.SheetConditionalFormatting.AddConditionalFormatting(new[] { CellRangeAddress.ValueOf("A1:A4") }, rule);
			});
		}

		private static XlsFile SaveAndOpen(XlsFile xls, TFileFormats format)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, format);
				ms.Position = 0;
				XlsFile back = new XlsFile(true);
				back.Open(ms);
				return back;
			}
		}

		[Fact]
		public void ConditionalFormatsOfAnXlsFileAreReadAndSaveAsXlsx()
		{
			XlsFile xls = OpenNpoiXlsWithConditionalFormat();
			Assert.Equal(1, xls.ConditionalFormatCount);
			Assert.Equal(1, SaveAndOpen(xls, TFileFormats.Xlsx).ConditionalFormatCount);
		}

		[Fact]
		public void ConditionalFormatsAreSavedAsXls()
		{
			Assert.Equal(1, SaveAndOpen(OpenNpoiXlsWithConditionalFormat(), TFileFormats.Xls).ConditionalFormatCount);
		}

		[Fact]
		public void ObjectAnchorsAre1BasedFromXlsAndXlsx()
		{
			// The drawing keeps anchors 0-based, as xls stores them; TShapeProperties gives them 1-based.
			XlsFile xls = OpenNpoiXls(s =>
			{
				HSSFSimpleShape shape = ((HSSFPatriarch)s.CreateDrawingPatriarch()).CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 8, 2, 10, 6));
				shape.ShapeType = HSSFSimpleShape.OBJECT_TYPE_RECTANGLE;
			});
			Assert.Equal(3, xls.GetObjectProperties(1, null, false).Anchor.Row1);
			TClientAnchor anchor = SaveAndOpen(xls, TFileFormats.Xlsx).GetObjectProperties(1, null, false).Anchor;
			Assert.Equal(3, anchor.Row1);
			Assert.Equal(9, anchor.Col1);
		}

		[Fact]
		public void AnOvalOfAnXlsFileIsSavedAsXlsxAsAnEllipse()
		{
			// A shape with no geometry of its own is written with the preset of its shape type.
			XlsFile xls = OpenNpoiXls(s => ((HSSFPatriarch)s.CreateDrawingPatriarch()).CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 6, 8)).ShapeType = HSSFSimpleShape.OBJECT_TYPE_OVAL);
			Assert.Equal(TShapeType.Ellipse, SaveAndOpen(xls, TFileFormats.Xlsx).GetObjectProperties(1, true).ShapeType);
		}

		[Fact]
		public void TheOutlineLevelsOfAnXlsxFileAreSavedInXlsx()
		{
			// Excel sizes the outline bar from sheetFormatPr's outlineLevelRow/Col, which the writer left out.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("Data");
			sheet.GroupRow(1, 2);
			sheet.GroupColumn(2, 3);
			MemoryStream file = new MemoryStream();
			wb.Write(file, true);
			file.Position = 0;
			XlsFile xls = new XlsFile(true);
			xls.Open(file);
			file = new MemoryStream();
			xls.Save(file, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(file))
			using (StreamReader part = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
				Assert.Matches("<sheetFormatPr[^>]* outlineLevelRow=\"1\" outlineLevelCol=\"1\"", part.ReadToEnd());
		}

		[Fact]
		public void TheOutlineLevelsAreWorkedOutAgainAtTheNextSave()
		{
			// The xlsx save used up the one working-out: after deleting the grouped rows the next save kept level 1.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			wb.CreateSheet("Data").GroupRow(1, 2);
			MemoryStream file = new MemoryStream();
			wb.Write(file, true);
			file.Position = 0;
			XlsFile xls = new XlsFile(true);
			xls.Open(file);
			xls.Save(new MemoryStream(), TFileFormats.Xlsx);
			xls.DeleteRange(new TXlsCellRange(2, 1, 3, 16384), TFlxInsertMode.ShiftRowDown);
			file = new MemoryStream();
			xls.Save(file, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(file))
			using (StreamReader part = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
				Assert.DoesNotContain("outlineLevelRow", part.ReadToEnd());
		}

		[Fact]
		public void AProtectedXlsSheetWithNoOptionsStaysLockedInXlsx()
		{
			// With no FEATHEADR record Excel allows none of the options; the xlsx got formatCells="0" (allowed) and the rest.
			XlsFile xls = OpenNpoiXls(s => s.ProtectSheet("pw"));
			MemoryStream file = new MemoryStream();
			xls.Save(file, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(file))
			using (StreamReader part = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
			{
				string protection = System.Text.RegularExpressions.Regex.Match(part.ReadToEnd(), "<sheetProtection [^>]*>").Value;
				Assert.Contains("sheet=\"1\"", protection);
				Assert.DoesNotContain("\"0\"", protection);
			}
		}

		[Fact]
		public void AnXlsTextBoxIsSavedAsXlsxAsATextBox()
		{
			// The xlsx reader knows a text box by cNvSpPr txBox, which the writer left out (a plain shape came back).
			XlsFile xls = OpenNpoiXls(s => ((HSSFPatriarch)s.CreateDrawingPatriarch()).CreateTextbox(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 6, 8)).String = new HSSFRichTextString("Note"));
			Assert.Equal(TObjectType.Text, SaveAndOpen(xls, TFileFormats.Xlsx).GetObjectProperties(1, true).ObjectType);
		}

		[Fact]
		public void TheTextOfAnXlsTextBoxIsSavedAsXlsxWithNoHangingIndent()
		{
			// Its paragraph has the model's empty properties, which the writer leaves out.
			XlsFile xls = OpenNpoiXls(s => ((HSSFPatriarch)s.CreateDrawingPatriarch()).CreateTextbox(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 6, 8)).String = new HSSFRichTextString("Note"));
			MemoryStream file = new MemoryStream();
			xls.Save(file, TFileFormats.Xlsx);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(file))
			using (StreamReader drawing = new StreamReader(zip.GetEntry("xl/drawings/drawing1.xml").Open()))
				Assert.DoesNotMatch("marL|indent|latinLnBrk", drawing.ReadToEnd());
		}

		[Fact]
		public void APictureOfAnXlsFileSavesAsXlsx()
		{
			// The shapes name their picture by its number in the picture store (pib), given when the store is read.
			byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			XlsFile xls = OpenNpoiXls(s => s.CreateDrawingPatriarch().CreatePicture(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), s.Workbook.AddPicture(png, PictureType.PNG)));
			TXlsImgType type = TXlsImgType.Unknown;
			using (MemoryStream image = new MemoryStream())
			{
				SaveAndOpen(xls, TFileFormats.Xlsx).GetImage(1, null, ref type, image, true);
				Assert.Equal(TXlsImgType.Png, type);
				Assert.Equal(png.Length, image.Length);
			}
		}

		[Fact]
		public void APictureLinkSavedAsXlsIsReadBack()
		{
			byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			XlsFile xls = OpenNpoiXls(s => s.CreateDrawingPatriarch().CreatePicture(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), s.Workbook.AddPicture(png, PictureType.PNG)));
			xls.SetObjectProperty(1, "", TShapeOption.pihlShape, new THyperLink(THyperLinkType.URL, "http://example.org/p", "", "", ""));
			THyperLink link = SaveAndOpen(xls, TFileFormats.Xls).GetObjectProperties(1, true).ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
			Assert.Equal("http://example.org/p", link?.Text);
		}

		[Fact]
		public void APictureLargerThanARecordOpens()
		{
			// The drawing group runs on into CONTINUE records; reading it looped at the end of the first record.
			byte[] png = new byte[20000];
			System.Convert.FromBase64String("iVBORw0KGgo=").CopyTo(png, 0);
			XlsFile xls = null;
			Assert.True(System.Threading.Tasks.Task.Run(() => xls = OpenNpoiXls(s => s.CreateDrawingPatriarch().CreatePicture(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), s.Workbook.AddPicture(png, PictureType.PNG)))).Wait(60000));
			TXlsImgType type = TXlsImgType.Unknown;
			using (MemoryStream image = new MemoryStream())
			{
				xls.GetImage(1, null, ref type, image, true);
				Assert.Equal(png, image.ToArray());
			}
		}

		[Theory]
		[InlineData(TFileFormats.Xls)]
		[InlineData(TFileFormats.Xlsx)]
		public void PicturesKeepTheirImagesWhenSavedAfterDeleteObjectAndSetImage(TFileFormats format)
		{
			// The picture store was numbered on load only: a picture put in or taken out later left the pib numbers stale.
			byte[][] png = new byte[4][];
			for (int i = 0; i < 4; i++) { png[i] = new byte[64]; System.Convert.FromBase64String("iVBORw0KGgo=").CopyTo(png[i], 0); png[i][63] = (byte)i; }
			XlsFile xls = OpenNpoiXls(s => { IDrawing d = s.CreateDrawingPatriarch(); for (int i = 0; i < 3; i++) d.CreatePicture(new HSSFClientAnchor(0, 0, 0, 0, 1, 4 * i, 2, 4 * i + 2), s.Workbook.AddPicture(png[i], PictureType.PNG)); });
			xls.DeleteObject(1, null);
			xls.SetImage(1, png[3], true, null);
			XlsFile back = SaveAndOpen(xls, format);
			for (int i = 1; i <= 2; i++)
			{
				TXlsImgType type = TXlsImgType.Unknown;
				MemoryStream image = new MemoryStream();
				back.GetImage(i, null, ref type, image, true);
				Assert.Equal(png[i == 1 ? 3 : 2], image.ToArray());
			}
		}

		[Fact]
		public void AnUnlockedPictureOfAnXlsxFileStaysUnlockedInXlsx()
		{
			byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFDrawing drawing = (NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("Data").CreateDrawingPatriarch();
			drawing.CreatePicture(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), wb.AddPicture(png, PictureType.PNG));
			drawing.GetCTDrawing().CellAnchors[0].clientData.fLocksWithSheet = false;
			Assert.False(SaveAndOpen(OpenNpoi(wb), TFileFormats.Xlsx).GetObjectProperties(1, false).IsLocked);
		}

		[Fact]
		public void AGifPictureOfAnXlsxFileIsSavedAsXlsAsPng()
		{
			// xls holds no GIF: the picture is written as PNG, and its blocks are laid out for the PNG.
			byte[] gif = System.Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("Data");
			sheet.CreateDrawingPatriarch().CreatePicture(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), wb.AddPicture(gif, PictureType.GIF));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms, true);
				ms.Position = 0;
				xls.Open(ms);
			}
			TXlsImgType type = TXlsImgType.Unknown;
			SaveAndOpen(xls, TFileFormats.Xls).GetImage(1, null, ref type, new MemoryStream(), true);
			Assert.Equal(TXlsImgType.Png, type);
		}

		[Fact]
		public void AWmfSavedAsXlsGivesTheSizeOfTheMetafileItStores()
		{
			// A placeable WMF (22-byte header, 100x50 units, a rectangle): the picture store keeps it without
			// that header, and the metafile header's uncompressed size (after the blip's id) must say so.
			byte[] wmf = System.Convert.FromBase64String("183GmgAAAAAAAGQAMgBgAAAAAAAnVwEACQAAAxMAAAAAAAcAAAAAAAcAAAAbBDEAYwAAAAAAAwAAAAAA");
			byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			XlsFile xls = OpenNpoiXls(s => s.CreateDrawingPatriarch().CreatePicture(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), s.Workbook.AddPicture(png, PictureType.PNG)));
			xls.SetImage(1, wmf, true, null);
			MemoryStream saved = new MemoryStream(), book = new MemoryStream();
			xls.Save(saved, TFileFormats.Xls);
			saved.Position = 0;
			new NPOI.POIFS.FileSystem.POIFSFileSystem(saved).CreateDocumentInputStream("Workbook").CopyTo(book);
			string biff = System.BitConverter.ToString(book.ToArray());
			int blip = biff.IndexOf("60-21-1B-F0") / 3; // a WMF blip record (instance 0x216, id 0xF01B)
			Assert.Equal(wmf.Length - 22, System.BitConverter.ToInt32(book.ToArray(), blip + 24));
		}

		[Fact]
		public void APictureOfAnXlsFileIsDrawnByThePdfExport()
		{
			// The export asks for the picture's SVG alternate first; a picture with none hands back its own image.
			byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			XlsFile xls = OpenNpoiXls(s => s.CreateDrawingPatriarch().CreatePicture(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 4, 6), s.Workbook.AddPicture(png, PictureType.PNG)));
			using (MemoryStream ms = new MemoryStream())
			using (FlexCel.Render.FlexCelPdfExport export = new FlexCel.Render.FlexCelPdfExport(xls, true))
			{
				export.Export(ms);
				Assert.Matches(@"/Img\d+ Do", PdfWriterTests.InflateStreams(System.Text.Encoding.GetEncoding(28591).GetString(ms.ToArray())));
			}
		}

		private static XlsFile OpenNpoiXlsGroup()
		{
			return OpenNpoiXls(s =>
			{
				HSSFShapeGroup g = ((HSSFPatriarch)s.CreateDrawingPatriarch()).CreateGroup(new HSSFClientAnchor(0, 0, 0, 0, 2, 2, 6, 8));
				g.SetCoordinates(0, 0, 1000, 200);
				HSSFSimpleShape r = g.CreateShape(new HSSFChildAnchor(0, 0, 500, 100));
				r.ShapeType = HSSFSimpleShape.OBJECT_TYPE_RECTANGLE;
				r.SetFillColor(255, 0, 0);
			});
		}

		[Fact]
		public void AGroupOfShapesIsDrawnByTheSvgExportAtItsPlace()
		{
			// The page finds the group by its anchor, which the group takes from its frame (its first child).
			XlsFile xls = OpenNpoiXlsGroup();
			using (MemoryStream ms = new MemoryStream())
			using (FlexCel.Render.FlexCelSVGExport export = new FlexCel.Render.FlexCelSVGExport(xls, true))
			{
				export.SaveAsImage(p => p.FileStream = ms);
				string svg = System.Text.Encoding.UTF8.GetString(ms.ToArray());
				// Half the group's width (four columns of 54.84 pt) and height (six rows of 12.75 pt), at its top left corner.
				Assert.Matches("fill=\"#FF0000\" fill-opacity=\"1\" x=\"16[0-9.]+\" y=\"[0-9.]+\" width=\"109.6875\" height=\"38.25\"", svg);
			}
		}

		[Fact]
		public void AGroupOfShapesIsSavedAsXlsxWithItsShapeAtItsPlace()
		{
			// The writer takes the group's anchor from its frame, and writes the frame as no shape of its own.
			TShapeProperties group = SaveAndOpen(OpenNpoiXlsGroup(), TFileFormats.Xlsx).GetObjectProperties(1, true);
			Assert.Equal(2, group.ChildrenCount);
			Assert.Equal(0.5, group.Children(2).Anchor.ChildAnchor.Dx2, 3);
		}

		[Fact]
		public void AnXlsShapeWhoseGuidesSizeLeavesOutTheirArrayHeaderOpens()
		{
			// LibreOffice writes the size of a custom shape's guides (pGuides) without their 6-byte array header, as of its vertices.
			HSSFWorkbook wb = new HSSFWorkbook();
			HSSFSimpleShape shape = ((HSSFPatriarch)wb.CreateSheet("S").CreateDrawingPatriarch()).CreateSimpleShape(new HSSFClientAnchor(0, 0, 0, 0, 1, 1, 4, 4));
			shape.ShapeType = HSSFSimpleShape.OBJECT_TYPE_RECTANGLE;
			NPOI.DDF.EscherArrayProperty guides = new NPOI.DDF.EscherArrayProperty(unchecked((short)0x8156), new byte[] { 1, 0, 1, 0, 8, 0, 0, 0, 0xFF, 0x7F, 0, 0, 0xFF, 0x7F });
			typeof(NPOI.DDF.EscherArrayProperty).GetField("sizeIncludesHeaderSize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(guides, false);
			NPOI.DDF.EscherOptRecord opt = (NPOI.DDF.EscherOptRecord)typeof(HSSFShape).GetMethod("GetOptRecord", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(shape, null);
			opt.AddEscherProperty(guides);
			opt.AddEscherProperty(new NPOI.DDF.EscherArrayProperty(unchecked((short)0x8157), new byte[22]));
			MemoryStream ms = new MemoryStream();
			wb.Write(ms);
			XlsFile xls = new XlsFile(true);
			xls.Open(new MemoryStream(ms.ToArray()));
			Assert.Equal(TShapeType.Rectangle, xls.GetObjectProperties(1, true).ShapeType);
		}

		[Fact]
		public void TheShapesOfAnXlsxGroupAreAtTheirPlaceInTheGroupsSpace()
		{
			// A child's offset and extent are in the units of the group's chOff/chExt (EMU here), not in pixels.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFShapeGroup g = ((NPOI.XSSF.UserModel.XSSFDrawing)wb.CreateSheet("Data").CreateDrawingPatriarch()).CreateGroup(new NPOI.XSSF.UserModel.XSSFClientAnchor(0, 0, 0, 0, 2, 2, 6, 8));
			g.SetCoordinates(0, 0, 900000, 700000);
			g.CreateSimpleShape(new NPOI.XSSF.UserModel.XSSFChildAnchor(400000, 300000, 900000, 700000));
			XlsFile xls = new XlsFile(true);
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms, true);
				ms.Position = 0;
				xls.Open(ms);
			}
			TChildAnchor at = xls.GetObjectProperties(1, true).Children(2).Anchor.ChildAnchor;
			Assert.Equal(new[] { 4 / 9.0, 3 / 7.0, 1, 1 }, new[] { at.Dx1, at.Dy1, at.Dx2, at.Dy2 });
		}

		[Fact]
		public void AnAutofilterIsSavedAsXlsWithItsArrows()
		{
			// An xls file keeps an AutoFilter as an AUTOFILTERINFO record and one drop-down arrow per column; a new filter replaces the arrows.
			XlsFile xls = new XlsFile(1, TExcelFileFormat.v2019, true);
			xls.SetAutoFilter(1, 1, 3);
			xls.SetAutoFilter(2, 1, 2);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				HSSFSheet sheet = (HSSFSheet)new HSSFWorkbook(ms).GetSheetAt(0);
				Assert.Contains(sheet.Sheet.Records, r => r is NPOI.HSSF.Record.Record rec && rec.Sid == 0x9D);
				Assert.Equal(2, ((HSSFPatriarch)sheet.DrawingPatriarch).Children.Count);
			}
		}
	

		private static XlsFile OpenNpoi(IWorkbook wb)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				wb.Write(ms, true);
				XlsFile xls = new XlsFile(true);
				xls.Open(new MemoryStream(ms.ToArray()));
				return xls;
			}
		}

		private static ISheet SavedAsXlsx(XlsFile xls)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xlsx);
				return new NPOI.XSSF.UserModel.XSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0);
			}
		}

		[Fact]
		public void AFormulaOfAnXlsxFileWithAnEmptyCachedValueSavesAsXlsx()
		{
			// An uncalculated formula has an empty <v/>: its result is the number 0, which the xlsx writer types as a double.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			wb.CreateSheet("S").CreateRow(0).CreateCell(0).SetCellFormula("1+1");
			XlsFile xls = OpenNpoi(wb);
			Assert.Equal(0.0, ((TFormula)xls.GetCellValue(1, 1)).Result);
			Assert.Equal("1+1", SavedAsXlsx(xls).GetRow(0).GetCell(0).CellFormula);
		}

		[Fact]
		public void MarginsOfAnXlsFileWithSomeMarginRecordsAreSavedAsXlsx()
		{
			// Margins without their record are written with the defaults GetPrintMargins gives, not all left out.
			XlsFile xls = OpenNpoiXls(s => { s.SetMargin(MarginType.LeftMargin, 0.3); s.SetMargin(MarginType.HeaderMargin, 0.2); });
			ISheet back = SavedAsXlsx(xls);
			Assert.Equal(0.3, back.GetMargin(MarginType.LeftMargin));
			Assert.Equal(0.2, back.GetMargin(MarginType.HeaderMargin));
			Assert.Equal(xls.GetPrintMargins().Bottom, back.GetMargin(MarginType.BottomMargin), 12);
		}

		[Fact]
		public void ADefaultOrientationOfAnXlsxFileStaysDefaultAfterTwoSaves()
		{
			// orientation="default" (no orientation) is left out when saved, and a pageSetup without it reads as default again.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("S");
			sheet.FitToPage = true;
			sheet.PrintSetup.FitHeight = 0;
			XlsFile xls = OpenNpoi(wb);
			Assert.Equal(TPrintOptions.NoOrient, xls.PrintOptions & TPrintOptions.NoOrient);
			Assert.False(SavedAsXlsx(SaveAndOpen(xls, TFileFormats.Xlsx)).PrintSetup.Landscape);
		}
	

		[Fact]
		public void SharedFormulasOfAnXlsxFileOpenAndSaveAsXls()
		{
			// A shared formula is parsed in its relative form and resolved at each cell of the group; its absolute
			// references stay as they are (they threw an internal error), its relative ones move, with or without a
			// sheet (xls got the offsets).
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("S");
			wb.CreateSheet("T");
			for (int r = 0; r < 3; r++) sheet.CreateRow(r).CreateCell(1).SetCellFormula("1");
			MemoryStream file = new MemoryStream();
			wb.Write(file, true);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(file, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				System.IO.Compression.ZipArchiveEntry entry = zip.GetEntry("xl/worksheets/sheet1.xml");
				string xml;
				using (StreamReader reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
				int n = 0;
				xml = System.Text.RegularExpressions.Regex.Replace(xml, "<f>1</f>", m => n++ == 0 ? "<f t=\"shared\" ref=\"B1:B3\" si=\"0\">$A$1+SUM(A$1:A1)+T!A1+SUM(T!A1:B$1)</f>" : "<f t=\"shared\" si=\"0\"/>");
				entry.Delete();
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open())) writer.Write(xml);
			}
			file.Position = 0;
			XlsFile xls = new XlsFile(true);
			xls.Open(file);
			Assert.Equal("=$A$1+SUM(A$1:A3)+T!A3+SUM(T!A3:B$1)", ((TFormula)xls.GetCellValue(3, 2)).Text);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				ms.Position = 0;
				Assert.Equal("$A$1+SUM(A$1:A3)+T!A3+SUM(T!A3:B$1)", new HSSFWorkbook(ms).GetSheetAt(0).GetRow(2).GetCell(1).CellFormula);
			}
		}
	

		[Fact]
		public void AConditionalBorderOfAnXlsxFileIsSavedAsXlsxAgain()
		{
			// A dxf border has no inner (vertical, horizontal) lines unless it names them.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheetConditionalFormatting cf = wb.CreateSheet("S").SheetConditionalFormatting;
			IConditionalFormattingRule rule = cf.CreateConditionalFormattingRule("A1>1");
			rule.CreateBorderFormatting().BorderBottom = BorderStyle.Thick;
			cf.AddConditionalFormatting(new[] { CellRangeAddress.ValueOf("A1:A3") }, rule);
			TConditionalExpressionRule read = (TConditionalExpressionRule)SaveAndOpen(OpenNpoi(wb), TFileFormats.Xlsx).GetConditionalFormat(1).Rules[0];
			Assert.Equal(TFlxBorderStyle.Thick, read.FormatDef.Borders.Bottom.Style);
		}

		[Fact]
		public void ADataBarWithADxfIdIsSavedAsXlsxAgain()
		{
			// NPOI gives a data bar dxfId="0"; the bar is written again in the x14 extension, which has no dxf of its own.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSheetConditionalFormatting cf = (NPOI.XSSF.UserModel.XSSFSheetConditionalFormatting)wb.CreateSheet("S").SheetConditionalFormatting;
			cf.AddConditionalFormatting(new[] { CellRangeAddress.ValueOf("A1:A3") }, cf.CreateConditionalFormattingRule(new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 0x63, 0x8E, 0xC6 })));
			Assert.IsType<TConditionalDataBarRule>(SaveAndOpen(OpenNpoi(wb), TFileFormats.Xlsx).GetConditionalFormat(1).Rules[0]);
		}

		[Theory]
		[InlineData("<extLst/>")]
		[InlineData("<extLst><ext uri=\"{B025F937-C7B1-47D3-B67F-A62EFF666E3E}\"/></extLst>")]
		public void ADataBarWithAnEmptyExtensionIsRead(string extLst)
		{
			// An empty extLst or ext element of the rule was not stepped past: the open never ended.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			NPOI.XSSF.UserModel.XSSFSheetConditionalFormatting cf = (NPOI.XSSF.UserModel.XSSFSheetConditionalFormatting)wb.CreateSheet("S").SheetConditionalFormatting;
			cf.AddConditionalFormatting(new[] { CellRangeAddress.ValueOf("A1:A3") }, cf.CreateConditionalFormattingRule(new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 0x63, 0x8E, 0xC6 })));
			MemoryStream ms = new MemoryStream();
			wb.Write(ms, true);
			using (System.IO.Compression.ZipArchive zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Update, true))
			{
				string xml;
				using (StreamReader r = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open())) xml = r.ReadToEnd();
				zip.GetEntry("xl/worksheets/sheet1.xml").Delete();
				using (StreamWriter w = new StreamWriter(zip.CreateEntry("xl/worksheets/sheet1.xml").Open())) w.Write(xml.Replace("</dataBar></cfRule>", "</dataBar>" + extLst + "</cfRule>"));
			}
			XlsFile xls = new XlsFile(true);
			Assert.True(System.Threading.Tasks.Task.Run(() => xls.Open(new MemoryStream(ms.ToArray()))).Wait(20000));
			Assert.IsType<TConditionalDataBarRule>(xls.GetConditionalFormat(1).Rules[0]);
		}

		[Fact]
		public void ARunWithoutPropertiesAfterAFormattedRunOfAnXlsxStringHasTheDefaultFont()
		{
			// NPOI writes the unformatted middle of "Bold, plain" as a run without rPr: it is not bold.
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			IFont bold = wb.CreateFont();
			bold.IsBold = true;
			IRichTextString text = new NPOI.XSSF.UserModel.XSSFRichTextString("Bold, plain");
			text.ApplyFont(0, 4, bold);
			wb.CreateSheet("S").CreateRow(0).CreateCell(0).SetCellValue(text);
			TRichString read = (TRichString)OpenNpoi(wb).GetCellValue(1, 1);
			Assert.Equal(TFlxFontStyles.Bold, read.GetFont(read.GetFontForChar(0)).Style & TFlxFontStyles.Bold);
			Assert.Equal(0, read.GetFontForChar(6));
		}

		[Fact]
		public void ACommentBoxIsGivenAndTakenOneBasedAndSavedWhereItWas()
		{
			// NPOI anchors are 0-based: the box of C2's note starts at D2 (row 1, column 3).
			XlsFile xls = OpenNpoiXls(s =>
			{
				IClientAnchor anchor = new HSSFClientAnchor { Col1 = 3, Row1 = 1, Col2 = 6, Row2 = 5 };
				IComment note = s.CreateDrawingPatriarch().CreateCellComment(anchor);
				note.String = new HSSFRichTextString("note");
				s.GetRow(1).CreateCell(2).CellComment = note;
			});
			TCommentProperties props = xls.GetCommentPropertiesRow(2, 1);
			Assert.Equal(new[] { 2, 4 }, new[] { props.Anchor.Row1, props.Anchor.Col1 });
			xls.SetComment(4, 1, new TRichString("moved"), "me", props);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				IClientAnchor saved = new HSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0).GetRow(3).GetCell(0).CellComment.ClientAnchor;
				Assert.Equal(new[] { 1, 3 }, new[] { saved.Row1, saved.Col1 });
			}
		}

		[Fact]
		public void AShownCommentOfAnXlsxFileStaysShownInXlsAndXlsx()
		{
			NPOI.XSSF.UserModel.XSSFWorkbook wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
			ISheet sheet = wb.CreateSheet("S");
			IComment note = sheet.CreateDrawingPatriarch().CreateCellComment(wb.GetCreationHelper().CreateClientAnchor());
			note.String = wb.GetCreationHelper().CreateRichTextString("shown");
			note.Visible = true;
			sheet.CreateRow(0).CreateCell(0).CellComment = note;
			XlsFile xls = OpenNpoi(wb);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				Assert.True(new HSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0).GetRow(0).GetCell(0).CellComment.Visible);
			}
			Assert.True(SavedAsXlsx(xls).GetRow(0).GetCell(0).CellComment.Visible);
		}

		[Fact]
		public void ACommentShownThroughItsHiddenFlagIsSavedShownInXls()
		{
			XlsFile xls = new XlsFile();
			xls.NewFile(1, TExcelFileFormat.v2019);
			xls.SetComment(1, 1, "note");
			xls.SetObjectProperty(1, "", TShapeOption.fPrint, 1, false);
			using (MemoryStream ms = new MemoryStream())
			{
				xls.Save(ms, TFileFormats.Xls);
				Assert.True(new HSSFWorkbook(new MemoryStream(ms.ToArray())).GetSheetAt(0).GetCellComment(new CellAddress(0, 0)).Visible);
			}
		}
	}
}
