using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Exports the active sheet of a workbook to HTML, as a page of its own, as an MHTML archive, or in parts
	/// (<see cref="PartialExportAdd"/>) that a page places where it wants, with the CSS of all of them in its head
	/// (<see cref="TPartialExportState.SaveRelevantHeaders"/>); or every visible sheet to one page with a sheet selector
	/// (<see cref="ExportAllVisibleSheets(TextWriter, string, string, TSheetSelector, THtmlExtraInfo)"/>).
	/// </summary>
	public class FlexCelHtmlExport : IHtmlFontEvent
	{
		#region Privates
		private ExcelFile FWorkbook;
		private bool FAllowOverwritingFiles;
		private bool FIgnoreSharingViolations = true;
		private string FBaseUrl;
		private string FClassPrefix = "flx";
		private THtmlVersion FHtmlVersion = THtmlVersion.Html_5;
		private THtmlFileFormat FHtmlFileFormat = THtmlFileFormat.Html;
		private THidePrintObjects FHidePrintObjects = THidePrintObjects.None;
		private THtmlFixes FHtmlFixes = new THtmlFixes();
		private bool FVerticalTextAsImages = true;
		private THtmlImageFormat FSavedImagesFormat = THtmlImageFormat.Png;
		private double FImageResolution = 96;
		private TImageNaming FImageNaming = TImageNaming.Default;
		private bool FUsePrintScale;
		private bool FExportNamedRanges = true;
		private bool FOpenLinksInNewWindow;
		private bool FEmbedImages;
		private bool FMHtmlImagesByContentId;
		private THtmlSpreadView FSheetView = new THtmlSpreadView();
		private volatile bool FCanceled;
		private readonly FlexCelHtmlExportProgress FProgress = new FlexCelHtmlExportProgress();
		private readonly TGeneratedFiles FGeneratedFiles = new TGeneratedFiles();
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an export with no workbook. Set <see cref="Workbook"/> before exporting.
		/// </summary>
		public FlexCelHtmlExport()
		{
		}

		/// <summary>
		/// Creates an export of a workbook.
		/// </summary>
		/// <param name="aWorkbook">Workbook to export. Its active sheet is the one exported.</param>
		public FlexCelHtmlExport(ExcelFile aWorkbook)
		{
			FWorkbook = aWorkbook;
		}

		/// <summary>
		/// Creates an export of a workbook.
		/// </summary>
		/// <param name="aWorkbook">Workbook to export. Its active sheet is the one exported.</param>
		/// <param name="aAllowOverwritingFiles">True to overwrite files that exist already.</param>
		public FlexCelHtmlExport(ExcelFile aWorkbook, bool aAllowOverwritingFiles)
			: this(aWorkbook)
		{
			FAllowOverwritingFiles = aAllowOverwritingFiles;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Workbook to export. Its active sheet is the one exported.
		/// </summary>
		public ExcelFile Workbook { get { return FWorkbook; } set { FWorkbook = value; } }

		/// <summary>
		/// True to overwrite the HTML and image files that exist already; false to fail on them.
		/// </summary>
		public bool AllowOverwritingFiles { get { return FAllowOverwritingFiles; } set { FAllowOverwritingFiles = value; } }

		/// <summary>
		/// When an image file that is overwritten is in use by another process, true keeps the file that is there and goes on, false fails.
		/// </summary>
		public bool IgnoreSharingViolations { get { return FIgnoreSharingViolations; } set { FIgnoreSharingViolations = value; } }

		/// <summary>
		/// Start of the address of the page. Links that begin with it are written relative to the page.
		/// </summary>
		public string BaseUrl { get { return FBaseUrl; } set { FBaseUrl = value; } }

		/// <summary>
		/// Prefix of the CSS classes the export writes. Give each export its own when several share one page.
		/// </summary>
		public string ClassPrefix { get { return FClassPrefix; } set { FClassPrefix = value; } }

		/// <summary>
		/// Version of HTML written.
		/// </summary>
		public THtmlVersion HtmlVersion { get { return FHtmlVersion; } set { FHtmlVersion = value; } }

		/// <summary>
		/// Whether the export writes an HTML page with separate images or an MHTML archive holding them.
		/// </summary>
		public THtmlFileFormat HtmlFileFormat { get { return FHtmlFileFormat; } set { FHtmlFileFormat = value; } }

		/// <summary>
		/// Parts of the sheet that are not exported.
		/// </summary>
		public THidePrintObjects HidePrintObjects { get { return FHidePrintObjects; } set { FHidePrintObjects = value; } }

		/// <summary>
		/// Workarounds for browsers and mail readers.
		/// </summary>
		public THtmlFixes HtmlFixes { get { return FHtmlFixes; } set { FHtmlFixes = value ?? new THtmlFixes(); } }

		/// <summary>
		/// Before HTML 5, text rotated to vertical can't be written as text: when this is true, such cells are exported as images.
		/// </summary>
		public bool VerticalTextAsImages { get { return FVerticalTextAsImages; } set { FVerticalTextAsImages = value; } }

		/// <summary>
		/// Format of the images saved.
		/// </summary>
		public THtmlImageFormat SavedImagesFormat { get { return FSavedImagesFormat; } set { FSavedImagesFormat = value; } }

		/// <summary>
		/// Resolution of the images saved, in pixels per inch.
		/// </summary>
		public double ImageResolution { get { return FImageResolution; } set { FImageResolution = value; } }

		/// <summary>
		/// How the image files saved are named.
		/// </summary>
		public TImageNaming ImageNaming { get { return FImageNaming; } set { FImageNaming = value; } }

		/// <summary>
		/// When true, and the sheet is not set to fit its pages, the export is zoomed by the print scale of the sheet.
		/// </summary>
		public bool UsePrintScale { get { return FUsePrintScale; } set { FUsePrintScale = value; } }

		/// <summary>
		/// When true, each named range that starts at an exported cell gets an anchor, so that links can point to it.
		/// </summary>
		public bool ExportNamedRanges { get { return FExportNamedRanges; } set { FExportNamedRanges = value; } }

		/// <summary>
		/// When true, hyperlinks of cells open in a new window.
		/// </summary>
		public bool OpenLinksInNewWindow { get { return FOpenLinksInNewWindow; } set { FOpenLinksInNewWindow = value; } }

		/// <summary>
		/// When true, images are written inside the page as data URIs, and no image file is saved.
		/// </summary>
		public bool EmbedImages { get { return FEmbedImages; } set { FEmbedImages = value; } }

		/// <summary>
		/// In MHTML files, true links each image by a content id ("cid:"), false by its location.
		/// </summary>
		public bool MHtmlImagesByContentId { get { return FMHtmlImagesByContentId; } set { FMHtmlImagesByContentId = value; } }

		/// <summary>
		/// What of the sheet's view the export follows (grid lines, headings, print areas) and how cells react to the mouse.
		/// </summary>
		public THtmlSpreadView SheetView { get { return FSheetView; } set { FSheetView = value ?? new THtmlSpreadView(); } }

		/// <summary>
		/// How far the running export has gone.
		/// </summary>
		public FlexCelHtmlExportProgress Progress { get { return FProgress; } }

		/// <summary>
		/// Set it to true, from another thread or an event, to stop the running export at the next row.
		/// </summary>
		public bool Canceled { get { return FCanceled; } set { FCanceled = value; } }

		/// <summary>
		/// Files the exports of this object have created.
		/// </summary>
		public string[] GetGeneratedFiles()
		{
			return FGeneratedFiles.ToArray();
		}

		internal TGeneratedFiles GeneratedFiles { get { return FGeneratedFiles; } }
		#endregion

		#region Events
		/// <summary>
		/// Raised before each image is saved. A handler that saves the image itself sets <see cref="SaveImageEventArgs.Processed"/>.
		/// </summary>
		public event SaveImageEventHandler SaveImage;

		/// <summary>
		/// Raised for each image, before it is saved, to change where it is saved, how it is linked and its text.
		/// </summary>
		public event EventHandler<ImageInformationEventArgs> GetImageInformation;

		/// <summary>
		/// Raised for each named range that starts at an exported cell, to change the id of its anchor.
		/// </summary>
		public event EventHandler<NamedRangeExportEventArgs> NamedRangeExport;

		/// <summary>
		/// Raised for each font written, to change the font family that the HTML names.
		/// </summary>
		public event EventHandler<HtmlFontEventArgs> HtmlFont;

		internal bool HasSaveImageEvent { get { return SaveImage != null; } }

		internal void OnSaveImage(SaveImageEventArgs e)
		{
			SaveImageEventHandler handler = SaveImage;
			if (handler != null) handler(this, e);
		}

		internal void OnGetImageInformation(ImageInformationEventArgs e)
		{
			EventHandler<ImageInformationEventArgs> handler = GetImageInformation;
			if (handler != null) handler(this, e);
		}

		internal void OnNamedRangeExport(NamedRangeExportEventArgs e)
		{
			EventHandler<NamedRangeExportEventArgs> handler = NamedRangeExport;
			if (handler != null) handler(this, e);
		}

		void IHtmlFontEvent.DoHtmlFont(HtmlFontEventArgs e)
		{
			EventHandler<HtmlFontEventArgs> handler = HtmlFont;
			if (handler != null) handler(this, e);
		}
		#endregion

		#region Export
		/// <summary>
		/// Exports the active sheet to a file. Images go to <paramref name="imagePath"/>, relative to the folder of the file.
		/// </summary>
		/// <param name="htmlFileName">File to write.</param>
		/// <param name="imagePath">Folder of the images, relative to the file (as the page links them). Null or empty to save them beside it.</param>
		/// <param name="extraInfo">Text to add to the page, or null.</param>
		public void Export(string htmlFileName, string imagePath, THtmlExtraInfo extraInfo)
		{
			FGeneratedFiles.AddSameSign(htmlFileName);
			TActionFileSaver fileWriter = new TActionFileSaver((Stream fs) =>
			{
				using (StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false)))
				{
					Export(sw, htmlFileName, imagePath, extraInfo);
				}
			});
			fileWriter.SaveToFile(false, FAllowOverwritingFiles, htmlFileName);
		}

		/// <summary>
		/// Exports the active sheet to a writer.
		/// </summary>
		/// <param name="html">Where the page (or the MHTML archive) is written. Its encoding is the one the page declares.</param>
		/// <param name="htmlFileName">File the writer goes to, after which the images are named and placed; null when there is none, and then images are only saved by the <see cref="SaveImage"/> event, inside an MHTML archive or inside the page (<see cref="EmbedImages"/>).</param>
		/// <param name="imagePath">Folder of the images, relative to the page.</param>
		/// <param name="extraInfo">Text to add to the page, or null.</param>
		public void Export(TextWriter html, string htmlFileName, string imagePath, THtmlExtraInfo extraInfo)
		{
			Export(html, htmlFileName, imagePath, null, null, extraInfo);
		}

		/// <summary>
		/// Exports the active sheet to a file, with its CSS in a file of its own that the page links.
		/// </summary>
		/// <param name="htmlFileName">File to write.</param>
		/// <param name="imagePath">Folder of the images, relative to the file (as the page links them). Null or empty to save them beside it.</param>
		/// <param name="cssFileName">File of the CSS, relative to the folder of the page (as the page links it).</param>
		/// <param name="extraInfo">Text to add to the page, or null.</param>
		public void Export(string htmlFileName, string imagePath, string cssFileName, THtmlExtraInfo extraInfo)
		{
			if (cssFileName == null) throw new ArgumentNullException(nameof(cssFileName));
			string cssPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(htmlFileName)), cssFileName);
			FGeneratedFiles.AddSameSign(cssPath);
			Directory.CreateDirectory(Path.GetDirectoryName(cssPath));
			new TActionFileSaver((Stream cs) =>
			{
				using (StreamWriter css = new StreamWriter(cs, new UTF8Encoding(false)))
				{
					FGeneratedFiles.AddSameSign(htmlFileName);
					new TActionFileSaver((Stream fs) =>
					{
						using (StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false)))
						{
							Export(sw, htmlFileName, imagePath, css, cssFileName.Replace('\\', '/'), extraInfo);
						}
					}).SaveToFile(false, FAllowOverwritingFiles, htmlFileName);
				}
			}).SaveToFile(false, FAllowOverwritingFiles, cssPath);
		}

		/// <summary>
		/// Exports the active sheet to a writer, with its CSS written to <paramref name="css"/>, which the page links as <paramref name="cssUrl"/>.
		/// </summary>
		/// <param name="html">Where the page (or the MHTML archive) is written.</param>
		/// <param name="htmlFileName">File the writer goes to, after which the images are named and placed; null when there is none.</param>
		/// <param name="imagePath">Folder of the images, relative to the page.</param>
		/// <param name="css">Where the CSS is written; null to write it inside the page.</param>
		/// <param name="cssUrl">Address of the CSS that the page links.</param>
		/// <param name="extraInfo">Text to add to the page, or null.</param>
		public void Export(TextWriter html, string htmlFileName, string imagePath, TextWriter css, string cssUrl, THtmlExtraInfo extraInfo)
		{
			ExcelFile xls = CheckWorkbook();
			FCanceled = false;

			TMimeWriter mime = StartMime(html, htmlFileName, extraInfo);
			THtmlEngine engine = CreateEngine(mime);
			TCssInformation cssInfo = css == null ? new TCssInformation((TextWriter)null, null) : new TCssInformation(css, cssUrl ?? string.Empty);
			THtmlExportState section = new THtmlExportState(cssInfo, null, this, TUIColor.Empty);
			THtmlOutput writer = new THtmlOutput(html, htmlFileName);
			bool exportImages = htmlFileName != null || mime != null || FEmbedImages;

			TXlsCellRange[] ranges = PrepareSheet(xls, engine, section, writer, imagePath, exportImages);

			engine.WriteHtmlHead(xls, writer, extraInfo, cssInfo, HasImages(xls), null);
			engine.WriteBodyStart(html, extraInfo);
			StartProgress(xls, ranges, 1, 1);
			engine.WriteSheet(xls, writer, ranges, section, FProgress, imagePath, exportImages, extraInfo);
			engine.WriteBodyEnd(html, extraInfo);
			engine.WriteHtmlEnd(html);

			if (mime != null)
			{
				mime.EndPart(html);
				engine.SetupMessaging(xls, html, section, mime);
				mime.EndMessage(html);
			}
			html.Flush();
			if (css != null) css.Flush();
		}

		/// <summary>
		/// Exports every visible sheet of the workbook to one file, each sheet with the tabs of <paramref name="sheetSelector"/>.
		/// Images go to <paramref name="imagePath"/>, relative to the folder of the file.
		/// </summary>
		/// <param name="htmlFileName">File to write.</param>
		/// <param name="imagePath">Folder of the images, relative to the file (as the page links them). Null or empty to save them beside it.</param>
		/// <param name="sheetSelector">Selector written beside each sheet; null for none.</param>
		/// <param name="extraInfo">Text to add to the page, or null.</param>
		public void ExportAllVisibleSheets(string htmlFileName, string imagePath, TSheetSelector sheetSelector, THtmlExtraInfo extraInfo)
		{
			FGeneratedFiles.AddSameSign(htmlFileName);
			new TActionFileSaver((Stream fs) =>
			{
				using (StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false)))
				{
					ExportAllVisibleSheets(sw, htmlFileName, imagePath, sheetSelector, extraInfo);
				}
			}).SaveToFile(false, FAllowOverwritingFiles, htmlFileName);
		}

		/// <summary>
		/// Exports every visible sheet of the workbook to one page (or MHTML archive), in the order of the sheets, their CSS shared in its head.
		/// Before each sheet the page has an anchor that the tabs of <paramref name="sheetSelector"/> link to, so a link of a cell
		/// to a cell of another sheet goes to that cell in the same page. The page's title is the active sheet's name unless
		/// <paramref name="extraInfo"/> gives one; the active sheet is the same afterwards.
		/// </summary>
		/// <param name="html">Where the page (or the MHTML archive) is written.</param>
		/// <param name="htmlFileName">File the writer goes to, after which the images are named and placed; null when there is none.</param>
		/// <param name="imagePath">Folder of the images, relative to the page.</param>
		/// <param name="sheetSelector">Selector written beside each sheet at its <see cref="TSheetSelector.Position"/>; null for none.</param>
		/// <param name="extraInfo">Text to add to the page, or null. Its print area separator goes between the print areas of each sheet.</param>
		public void ExportAllVisibleSheets(TextWriter html, string htmlFileName, string imagePath, TSheetSelector sheetSelector, THtmlExtraInfo extraInfo)
		{
			ExcelFile xls = CheckWorkbook();
			FCanceled = false;

			TMimeWriter mime = StartMime(html, htmlFileName, extraInfo);
			TCssInformation cssInfo = new TCssInformation((TextWriter)null, null);
			THtmlOutput writer = new THtmlOutput(html, htmlFileName);
			bool exportImages = htmlFileName != null || mime != null || FEmbedImages;
			List<UpdateHelper> sheets = new List<UpdateHelper>();
			List<THtmlEngine> engines = new List<THtmlEngine>();
			List<string> names = new List<string>();
			bool hasImages = false;
			int activeSheet = xls.ActiveSheet;
			try
			{
				for (int sheet = 1; sheet <= xls.SheetCount; sheet++)
				{
					if (xls.GetSheetVisible(sheet) != TXlsSheetVisible.Visible) continue;
					xls.ActiveSheet = sheet;
					THtmlEngine engine = CreateEngine(mime);
					// The names of the image files carry the sheet, so they don't collide.
					engine.NonSmoke = sheet;
					THtmlExportState section = new THtmlExportState(cssInfo, sheetSelector, this, TUIColor.Empty);
					sheets.Add(new UpdateHelper(xls, htmlFileName, sheet, PrepareSheet(xls, engine, section, writer, imagePath, exportImages), section, exportImages));
					engines.Add(engine);
					names.Add(xls.SheetName);
					hasImages |= HasImages(xls);
				}

				xls.ActiveSheet = activeSheet;
				engines[0].WriteHtmlHead(xls, writer, extraInfo, cssInfo, hasImages, sheetSelector);
				engines[0].WriteBodyStart(html, extraInfo);
				TSheetSelectorPosition position = sheetSelector == null ? TSheetSelectorPosition.None : sheetSelector.Position;
				bool sides = (position & (TSheetSelectorPosition.Left | TSheetSelectorPosition.Right)) != 0;
				string[] tabs = names.ToArray();
				for (int i = 0; i < sheets.Count; i++)
				{
					UpdateHelper job = sheets[i];
					THtmlEngine engine = engines[i];
					XrdsNode output = new XrdsNode(engine, html);
					xls.ActiveSheet = job.Varpop;
					StartProgress(xls, job.Nothing, i + 1, sheets.Count);
					engine.IsUsingLine(html, "<a id=\"" + TSheetSelector.SheetAnchor(FClassPrefix, tabs[i]) + "\"></a>");
					WriteSelector(output, sheetSelector, position, TSheetSelectorPosition.Top, tabs, i);
					if (sides) engine.IsUsingLine(html, "<table><tr>");
					WriteSelector(output, sheetSelector, position, TSheetSelectorPosition.Left, tabs, i);
					if (sides) engine.IsUsingLine(html, "<td>");
					engine.WriteSheet(xls, writer, job.Nothing, job.WindowBounds, FProgress, imagePath, exportImages, extraInfo);
					if (sides) engine.IsUsingLine(html, "</td>");
					WriteSelector(output, sheetSelector, position, TSheetSelectorPosition.Right, tabs, i);
					if (sides) engine.IsUsingLine(html, "</tr></table>");
					WriteSelector(output, sheetSelector, position, TSheetSelectorPosition.Bottom, tabs, i);
				}
				engines[0].WriteBodyEnd(html, extraInfo);
				engines[0].WriteHtmlEnd(html);

				if (mime != null)
				{
					mime.EndPart(html);
					for (int i = 0; i < sheets.Count; i++)
					{
						xls.ActiveSheet = sheets[i].Varpop;
						engines[i].SetupMessaging(xls, html, sheets[i].WindowBounds, mime);
					}
					mime.EndMessage(html);
				}
			}
			finally
			{
				xls.ActiveSheet = activeSheet;
			}
			html.Flush();
		}

		/// <summary>
		/// Writes the selector at one side of a sheet when its position has that side: at the top or bottom its tabs side by side,
		/// at the left or right one under another, in a cell of the table that holds the sheet.
		/// </summary>
		private static void WriteSelector(XrdsNode output, TSheetSelector sheetSelector, TSheetSelectorPosition position, TSheetSelectorPosition side, string[] names, int current)
		{
			if ((position & side) == 0) return;
			bool vertical = side == TSheetSelectorPosition.Left || side == TSheetSelectorPosition.Right;
			THtmlEngine engine = output.PlWithMeta;
			if (vertical) engine.IsUsingLine(output.Startsym, engine.Version == THtmlVersion.Html_32 ? "<td valign='top'>" : "<td class='" + engine.ClassPrefix + "sheetsel_side'>");
			sheetSelector.WriteSelector(output, names, current, vertical);
			if (vertical) engine.IsUsingLine(output.Startsym, "</td>");
		}

		/// <summary>
		/// With <see cref="HtmlFileFormat"/> MHTML, writes the headers of the archive and of its page, and returns the writer of the archive's parts; else null.
		/// </summary>
		private TMimeWriter StartMime(TextWriter html, string htmlFileName, THtmlExtraInfo extraInfo)
		{
			if (FHtmlFileFormat != THtmlFileFormat.MHtml) return null;
			TMimeWriter mime = new TMimeWriter();
			mime.WriteMessageHeaders(html, extraInfo == null ? null : extraInfo.Title, "text/html");
			string pageName = htmlFileName == null ? "page.htm" : Path.GetFileName(htmlFileName);
			mime.AddPartHeader(html, "text/html", TContentTransferEncoding.QuotedPrintable, THtmlEngine.Dereference(pageName), null, html.Encoding.WebName);
			return mime;
		}

		/// <summary>
		/// Adds the active sheet to a partial export: its formats join the CSS that <see cref="TPartialExportState.SaveRelevantHeaders"/> writes,
		/// its images are saved now, and its cells are written later by <see cref="TPartialExportState.SaveBody"/>.
		/// Partial exports are always plain HTML, whatever <see cref="HtmlFileFormat"/> says.
		/// </summary>
		/// <param name="state">State that collects the sheets of one page.</param>
		/// <param name="htmlFileName">File of the page, after which the images are named and placed; null to save images only by the <see cref="SaveImage"/> event.</param>
		/// <param name="imagePath">Folder of the images, relative to the page.</param>
		public void PartialExportAdd(TPartialExportState state, string htmlFileName, string imagePath)
		{
			if (state == null) throw new ArgumentNullException(nameof(state));
			ExcelFile xls = CheckWorkbook();
			FCanceled = false;

			THtmlEngine engine = CreateEngine(null);
			// Several sheets go to one page: the names of their image files carry the sheet, so they don't collide.
			engine.NonSmoke = xls.ActiveSheet;
			THtmlExportState section = new THtmlExportState(state.CssInfo, null, this, TUIColor.Empty);
			bool exportImages = htmlFileName != null || FEmbedImages;
			TXlsCellRange[] ranges = PrepareSheet(xls, engine, section, new THtmlOutput(null, htmlFileName), imagePath, exportImages);

			state.Add(engine, this, new UpdateHelper(xls, htmlFileName, xls.ActiveSheet, ranges, section, exportImages), imagePath, HasImages(xls));
		}

		/// <summary>
		/// Gathers the formats of the sheet into the CSS of the section and saves its images.
		/// </summary>
		private TXlsCellRange[] PrepareSheet(ExcelFile xls, THtmlEngine engine, THtmlExportState section, THtmlOutput writer, string imagePath, bool exportImages)
		{
			TXlsCellRange[] ranges = GetPrintRanges(xls);
			bool headings = FSheetView.UseViewGridLinesAndHeadings ? xls.ShowGridHeadings : xls.PrintHeadings;
			bool gridLines = FSheetView.UseViewGridLinesAndHeadings ? xls.ShowGridLines : xls.PrintGridLines;
			THtmlEngine.GetScans(xls, ranges, section, FUsePrintScale, headings, gridLines);
			engine.LoadCompleted(xls, section, writer, imagePath, exportImages);
			return ranges;
		}

		internal void StartProgress(ExcelFile xls, TXlsCellRange[] ranges, int sheet, int totalSheets)
		{
			int rows = 0;
			foreach (TXlsCellRange r in ranges) rows += r.RowCount;
			FProgress.SetSheet(sheet, totalSheets, rows);
		}

		private THtmlEngine CreateEngine(TMimeWriter mime)
		{
			EnumSerializer imageSettings = new EnumSerializer();
			imageSettings.IsHighlighting = FImageResolution;
			imageSettings.LogimelnoTrale = FImageNaming;
			ReplicaSetTag images = new ReplicaSetTag(imageSettings, FSavedImagesFormat);

			THtmlEngine engine = new THtmlEngine(FClassPrefix, FHtmlVersion, mime == null ? THtmlFileFormat.Html : THtmlFileFormat.MHtml, mime, FHidePrintObjects, FHtmlFixes,
				FVerticalTextAsImages, images, 1, null, false, false, FSavedImagesFormat == THtmlImageFormat.Png, TUIColor.Empty, false, FUsePrintScale, FSheetView, this);
			engine.ErrorResult = FExportNamedRanges;
			engine.NewParameter = FOpenLinksInNewWindow;
			engine.CreatedTables = FEmbedImages;
			engine.StartNode = FMHtmlImagesByContentId;
			return engine;
		}

		private ExcelFile CheckWorkbook()
		{
			if (FWorkbook == null) FlxMessages.ThrowException(FlxErr.ErrWorkbookNull);
			return FWorkbook;
		}

		private bool HasImages(ExcelFile xls)
		{
			if ((FHidePrintObjects & THidePrintObjects.Images) != 0) return false;
			return xls.SheetType == TSheetType.Chart || xls.ObjectCount > 0;
		}

		/// <summary>
		/// The print areas of the active sheet, or its used part (cells and merged ranges) when it has none or <see cref="THtmlSpreadView.IgnorePrintAreas"/> is set.
		/// </summary>
		private TXlsCellRange[] GetPrintRanges(ExcelFile xls)
		{
			if (xls.SheetType == TSheetType.Chart) return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };
			int rowCount = Math.Max(1, xls.RowCount);
			int colCount = Math.Max(1, xls.ColCount);
			// The used part reaches the bottom-right of every merged range, as the colspan of its cell counts those columns.
			TCellMergedState mergedState = TCellMergedState.Init();
			for (TXlsCellRange merged = xls.CellMergedNext(ref mergedState); merged != null; merged = xls.CellMergedNext(ref mergedState))
			{
				rowCount = Math.Max(rowCount, merged.Bottom);
				colCount = Math.Max(colCount, merged.Right);
			}
			// It reaches the objects written too (as the printed range does, TRenderEngine.FindLastPrintedRow): the image of
			// each goes in the cell where its anchor starts, and a cell outside the table writes none.
			if (HasImages(xls))
			{
				for (int i = 1; i <= xls.ObjectCount; i++)
				{
					TShapeProperties props = xls.GetObjectProperties(i, true);
					TClientAnchor anchor = props.NestedAnchor;
					if (anchor == null || !props.IsPrintable || !props.Visible) continue;
					if (props.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;
					rowCount = Math.Max(rowCount, anchor.Row2);
					colCount = Math.Max(colCount, anchor.Col2);
				}
			}

			if (!FSheetView.IgnorePrintAreas)
			{
				TXlsNamedRange printArea = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, xls.ActiveSheet);
				if (printArea != null)
				{
					TXlsCellRange[] ranges = printArea.GetRanges(xls);
					if (ranges != null && ranges.Length > 0)
					{
						foreach (TXlsCellRange r in ranges)
						{
							// Areas of whole columns or rows end at the used part of the sheet.
							if (r.Bottom > rowCount && r.Top <= rowCount) r.Bottom = rowCount;
							if (r.Right > colCount && r.Left <= colCount) r.Right = colCount;
						}
						return ranges;
					}
				}
			}
			return new TXlsCellRange[] { new TXlsCellRange(1, 1, rowCount, colCount) };
		}
		#endregion
	}
}
