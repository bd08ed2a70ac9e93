using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	/// <summary>
	/// Writes the active sheet of a workbook, as the sheet prints it, to a PDF file: one PDF page for each printed page.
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
			TPaperDimensions paper = Workbook.PrintPaperDimensions;
			// The paper is in hundredths of an inch, as the PDF page size is.
			TUIRectangle paperBounds = Workbook.PrintLandscape ? new TUIRectangle(0, 0, paper.Height, paper.Width) : new TUIRectangle(0, 0, paper.Width, paper.Height);

			PdfWriter pdf = new PdfWriter();
			pdf.PageSize = new TPaperDimensions(paper.PaperName, paperBounds.Width, paperBounds.Height);
			pdf.FontEmbed = FontEmbed;
			pdf.FontSubset = FontSubset;
			ForceParse canvas = new ForceParse(pdf);

			Model2 engine = new Model2(Workbook, HidePrintObjects, false, false);
			engine.SetCanvas(canvas);
			engine.HasTable();
			try
			{
				TXlsCellRange[] ranges = engine.NewNonceRow(new TXlsCellRange(-1, -1, -1, -1));
				TUIRectangle[] paintRects;
				int totalPages;
				TXlsCellRange pagePrintRange;
				engine.AppendIndexer(canvas, paperBounds, paperBounds, ranges, out paintRects, out totalPages, out pagePrintRange);

				pdf.BeginDoc(stream);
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
				pdf.EndDoc();
			}
			finally
			{
				engine.TryGetKey();
			}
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
