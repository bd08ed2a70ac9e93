using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	/// <summary>
	/// Writes sheets of a workbook, as they print, to a PDF file: one PDF page for each printed page. The file may hold
	/// one sheet or several, with document properties, PDF/A type, bookmarks, attached files and a signature.
	/// </summary>
	public class FlexCelPdfExport : IDisposable
	{
		/// <summary>
		/// Creates an export of <paramref name="workbook"/>.
		/// </summary>
		/// <param name="workbook">Workbook whose active sheet is written.</param>
		/// <param name="allowOverwritingFiles">Whether <see cref="Export(string)"/> may replace an existing file.</param>
		public FlexCelPdfExport(ExcelFile workbook, bool allowOverwritingFiles)
		{
			Workbook = workbook;
			AllowOverwritingFiles = allowOverwritingFiles;
			FontEmbed = TFontEmbed.DontEmbed;
			FontSubset = TFontSubset.Subset;
			Properties = new TPdfProperties();
		}

		/// <summary>
		/// Workbook whose active sheet is written.
		/// </summary>
		public ExcelFile Workbook { get; set; }

		/// <summary>
		/// Whether <see cref="Export(string)"/> may replace an existing file.
		/// </summary>
		public bool AllowOverwritingFiles { get; set; }

		/// <summary>
		/// The parts of the sheet (headers, footers, hyperlinks, comments, images...) that are not written.
		/// </summary>
		public THidePrintObjects HidePrintObjects { get; set; }

		/// <summary>
		/// Which fonts are embedded in the file (see <see cref="PdfWriter.FontEmbed"/>).
		/// </summary>
		public TFontEmbed FontEmbed { get; set; }

		/// <summary>
		/// Whether an embedded font holds only the glyphs the file can show (see <see cref="PdfWriter.FontSubset"/>).
		/// </summary>
		public TFontSubset FontSubset { get; set; }

		/// <summary>
		/// Title, author, subject, keywords, creator and language of the file (see <see cref="PdfWriter.Properties"/>).
		/// </summary>
		public TPdfProperties Properties { get; set; }

		/// <summary>
		/// Whether the file is a plain PDF or a PDF/A file (see <see cref="PdfWriter.PdfType"/>).
		/// </summary>
		public TPdfType PdfType { get; set; }

		/// <summary>
		/// The version of the file (see <see cref="PdfWriter.PdfVersion"/>).
		/// </summary>
		public TPdfVersion PdfVersion { get; set; }

		/// <summary>
		/// What the viewer shows beside the pages (see <see cref="PdfWriter.PageLayout"/>).
		/// </summary>
		public TPageLayout PageLayout { get; set; }

		/// <summary>
		/// The signature of the files this export writes, or null for unsigned files (see <see cref="PdfWriter.Sign"/>).
		/// </summary>
		public TPdfSignature Signature { get; set; }

		private PdfWriter Pdf;
		private readonly TAttachments Attachments = new TAttachments();

		/// <summary>
		/// Writes the active sheet to the file <paramref name="fileName"/>.
		/// </summary>
		public void Export(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, AllowOverwritingFiles ? FileMode.Create : FileMode.CreateNew))
			{
				Export(stream);
			}
		}

		/// <summary>
		/// Writes the active sheet to <paramref name="stream"/>.
		/// </summary>
		public void Export(Stream stream)
		{
			BeginExport(stream);
			ExportSheet(null);
			EndExport();
		}

		/// <summary>
		/// Writes every visible sheet of the workbook, one after the other, to <paramref name="stream"/>; with
		/// <paramref name="addBookmarks"/> each sheet gets a bookmark, named as the sheet, to its first page.
		/// The active sheet is the same after the export as before it.
		/// </summary>
		public void ExportAllVisibleSheets(Stream stream, bool addBookmarks)
		{
			int activeSheet = Workbook.ActiveSheet;
			try
			{
				BeginExport(stream);
				for (int sheet = 1; sheet <= Workbook.SheetCount; sheet++)
				{
					Workbook.ActiveSheet = sheet;
					if (Workbook.SheetVisible != TXlsSheetVisible.Visible) continue;
					ExportSheet(addBookmarks ? Workbook.SheetName : null);
				}
				EndExport();
			}
			finally
			{
				Workbook.ActiveSheet = activeSheet;
			}
		}

		/// <summary>
		/// Starts a PDF file on <paramref name="stream"/>, with the document settings of this export; add sheets with
		/// <see cref="ExportSheet"/> and end it with <see cref="EndExport"/>.
		/// </summary>
		public void BeginExport(Stream stream)
		{
			Pdf = new PdfWriter();
			Pdf.FontEmbed = FontEmbed;
			Pdf.FontSubset = FontSubset;
			Pdf.Properties = Properties;
			Pdf.PdfType = PdfType;
			Pdf.PdfVersion = PdfVersion;
			Pdf.PageLayout = PageLayout;
			Pdf.Sign(Signature);
			Pdf.Attachments = Attachments;
			Pdf.BeginDoc(stream);
		}

		/// <summary>
		/// Writes the active sheet, as it prints, to the file started by <see cref="BeginExport"/>; when
		/// <paramref name="bookmarkTitle"/> isn't null, a bookmark with that title goes to the sheet's first page.
		/// </summary>
		public void ExportSheet(string bookmarkTitle)
		{
			if (Pdf == null) FlxMessages.ThrowException(FlxErr.ErrBeginExportNotCalled);
			TPaperDimensions paper = Workbook.PrintPaperDimensions;
			// The paper is in hundredths of an inch, as the PDF page size is.
			TUIRectangle paperBounds = Workbook.PrintLandscape ? new TUIRectangle(0, 0, paper.Height, paper.Width) : new TUIRectangle(0, 0, paper.Width, paper.Height);

			PdfWriter pdf = Pdf;
			pdf.PageSize = new TPaperDimensions(paper.PaperName, paperBounds.Width, paperBounds.Height);
			ForceParse canvas = new ForceParse(pdf);

			TRenderEngine engine = new TRenderEngine(Workbook, HidePrintObjects, false, false);
			engine.SetCanvas(canvas);
			engine.HasTable();
			try
			{
				TXlsCellRange[] ranges = engine.GetPrintRanges(new TXlsCellRange(-1, -1, -1, -1));
				TUIRectangle[] paintRects;
				int totalPages;
				TXlsCellRange pagePrintRange;
				engine.AppendIndexer(canvas, paperBounds, paperBounds, ranges, out paintRects, out totalPages, out pagePrintRange);

				if (bookmarkTitle != null) pdf.Bookmarks.Add(new TBookmark(bookmarkTitle, new TPdfDestination(pdf.PagesWritten + 1, TZoomOptions.None)));
				int rangeIndex = 0;
				for (int page = 1; page <= totalPages; page++)
				{
					pdf.NewPage();
					// The clips of the page replace one another inside this state (see ForceParse.SetClipReplace).
					canvas.SaveState();
					engine.ReadTimePrompt(canvas, paperBounds, ranges, page, paintRects, totalPages, true, pagePrintRange, ref rangeIndex);
					canvas.ResetClip();
					canvas.RestoreState();
				}
			}
			finally
			{
				engine.TryGetKey();
			}
		}

		/// <summary>
		/// Ends the file started by <see cref="BeginExport"/>: writes the document parts and, when it is signed, the signature.
		/// </summary>
		public void EndExport()
		{
			if (Pdf == null) FlxMessages.ThrowException(FlxErr.ErrBeginExportNotCalled);
			try
			{
				Pdf.EndDoc();
			}
			finally
			{
				Pdf = null;
			}
		}

		/// <summary>
		/// Embeds a file in the PDF files this export writes (see <see cref="PdfWriter.AttachFile"/>).
		/// </summary>
		public void AttachFile(string fileName, string description, string mimeType, DateTime creationDate, TPdfAttachmentKind kind, TPdfAttachmentDataProviderDelegate provider)
		{
			Attachments.Add(fileName, description, mimeType, creationDate, kind, provider);
		}

		/// <summary>
		/// Nothing is kept between calls to <see cref="Export(Stream)"/>; this is here so that the export can stand in a using block.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
