using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Draws the pages of the active sheet of a workbook, as the sheet prints them, one by one on a canvas, or saves them as image files.
	/// </summary>
	public class FlexCelImgExport : IDisposable
	{
		private TRenderEngine FEngine;

		/// <summary>
		/// Creates an export of the pages of <paramref name="workbook"/>.
		/// </summary>
		/// <param name="workbook">Workbook whose active sheet is drawn.</param>
		/// <param name="allowOverwritingFiles">Whether files that the export writes may replace existing ones.</param>
		public FlexCelImgExport(ExcelFile workbook, bool allowOverwritingFiles)
		{
			Workbook = workbook;
			AllowOverwritingFiles = allowOverwritingFiles;
			Resolution = FlxConsts.DpiForImages;
		}

		/// <summary>
		/// Workbook whose active sheet is drawn.
		/// </summary>
		public ExcelFile Workbook { get; set; }

		/// <summary>
		/// Whether files that the export writes may replace existing ones.
		/// </summary>
		public bool AllowOverwritingFiles { get; set; }

		/// <summary>
		/// The parts of the sheet (headers, footers, hyperlinks, comments, images...) that are not drawn.
		/// </summary>
		public THidePrintObjects HidePrintObjects { get; set; }

		/// <summary>
		/// Pixels per inch of the images made from the pages. A canvas given to <see cref="ExportNext"/> draws in points
		/// and has the resolution it was created with.
		/// </summary>
		public double Resolution { get; set; }

		/// <summary>
		/// Size of the paper of the active sheet as it prints (width and height swapped in landscape), in hundredths of an inch.
		/// </summary>
		public TPaperDimensions GetRealPageSize()
		{
			TPaperDimensions paper = Workbook.PrintPaperDimensions;
			if (Workbook.PrintLandscape) return new TPaperDimensions(paper.PaperName, paper.Height, paper.Width);
			return new TPaperDimensions(paper.PaperName, paper.Width, paper.Height);
		}

		/// <summary>
		/// Draws the next page of the active sheet on <paramref name="graphics"/>, in points from the top left corner of the paper.
		/// With a null <paramref name="exportInfo"/>, the pages are counted first and the first page is drawn; the export
		/// keeps its place in <paramref name="exportInfo"/>. Once every page is drawn, the call draws nothing.
		/// </summary>
		public void ExportNext(TUIGraphics graphics, ref TImgExportInfo exportInfo)
		{
			IFlxGraphics canvas = graphics.CreateCanvas();
			if (exportInfo == null)
			{
				canvas.CreateSFormat();
				try
				{
					exportInfo = Paginate(canvas);
				}
				finally
				{
					canvas.DestroySFormat();
				}
			}
			if (exportInfo.CurrentPage > exportInfo.TotalPages) return;

			exportInfo.Engine.SetCanvas(canvas);
			exportInfo.Engine.ReadTimePrompt(canvas, exportInfo.PaperBounds, exportInfo.Ranges, exportInfo.CurrentPage, exportInfo.PaintRects,
				exportInfo.TotalPages, true, exportInfo.PagePrintRange, ref exportInfo.RangeIndex);
			exportInfo.CurrentPage++;
		}

		/// <summary>
		/// Draws the next page of the active sheet on a GDI+ <paramref name="graphics"/> (such as one over a bitmap of
		/// <see cref="GetRealPageSize"/> at <see cref="Resolution"/>), whose page unit it sets to points, as <see cref="ExportNext(TUIGraphics, ref TImgExportInfo)"/> does.
		/// </summary>
		public void ExportNext(System.Drawing.Graphics graphics, ref TImgExportInfo exportInfo)
		{
			graphics.PageUnit = System.Drawing.GraphicsUnit.Point;
			using (TUIGraphics canvas = new FlexCel.Draw.TGdipUIGraphics(graphics, false))
			{
				ExportNext(canvas, ref exportInfo);
			}
		}

		/// <summary>
		/// Saves every page of the active sheet as an image of <paramref name="imgType"/> at <see cref="Resolution"/>, one file a page:
		/// page n goes to <paramref name="fileName"/> with "_n" before its extension (book.png: book_1.png, book_2.png...).
		/// A format the graphics can't write is saved as png (in a file of the name given).
		/// </summary>
		/// <param name="fileName">Name of the files, before the page number is added.</param>
		/// <param name="imgType">Format of the images.</param>
		/// <returns>The files written, in the order of the pages.</returns>
		public string[] SaveAsImage(string fileName, TXlsImgType imgType)
		{
			List<string> files = new List<string>();
			string name = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFileNameWithoutExtension(fileName)) + "_";
			TImgExportInfo info = null;
			do
			{
				using (TUIImage page = ExportNextImage(ref info))
				{
					string pageFile = name + (info.CurrentPage - 1).ToString(CultureInfo.InvariantCulture) + Path.GetExtension(fileName);
					new TActionFileSaver((Stream fs) => page.Save(fs, imgType)).SaveToFile(false, AllowOverwritingFiles, pageFile);
					files.Add(pageFile);
				}
			}
			while (info.CurrentPage <= info.TotalPages);
			return files.ToArray();
		}

		/// <summary>
		/// Saves every page of the active sheet at <see cref="Resolution"/> into one multi-page TIFF file of <paramref name="exportType"/>.
		/// </summary>
		/// <param name="fileName">File to write.</param>
		/// <param name="exportType">Kind of TIFF: colour, or black and white for fax.</param>
		public void SaveAsImage(string fileName, ImageExportType exportType)
		{
			new TActionFileSaver((Stream fs) => SaveAsImage(fs, exportType)).SaveToFile(false, AllowOverwritingFiles, fileName);
		}

		/// <summary>
		/// Saves every page of the active sheet at <see cref="Resolution"/> into one multi-page TIFF image of <paramref name="exportType"/>
		/// (the fax kinds with every pixel black or white), through the graphics' multi-page saver (<see cref="TUIImage.SaveStart"/>).
		/// libgdiplus (Mono) writes the first page only and then fails with NotImplementedException.
		/// </summary>
		/// <param name="stream">Stream the image is written to.</param>
		/// <param name="exportType">Kind of TIFF: colour, or black and white for fax.</param>
		public void SaveAsImage(Stream stream, ImageExportType exportType)
		{
			TImgExportInfo info = null;
			TUIImage first = null;
			TUIMultiPageSaver saver = null;
			try
			{
				do
				{
					TUIImage page = ExportNextImage(ref info);
					if (exportType != ImageExportType.Tiff)
					{
						using (TUIImage color = page) page = color.ConvertToBiLevel();
					}
					if (saver == null)
					{
						first = page;
						saver = page.SaveStart(stream, exportType, info.TotalPages);
						continue;
					}
					using (page) saver.SaveAdd(page);
				}
				while (info.CurrentPage <= info.TotalPages);
				saver.SaveEnd();
			}
			finally
			{
				if (saver != null) saver.Dispose();
				if (first != null) first.Dispose();
			}
		}

		/// <summary>
		/// Draws the next page, as <see cref="ExportNext(TUIGraphics, ref TImgExportInfo)"/> does, on a new white image of the
		/// paper at <see cref="Resolution"/>.
		/// </summary>
		private TUIImage ExportNextImage(ref TImgExportInfo exportInfo)
		{
			TPaperDimensions paper = GetRealPageSize();
			int width = (int)Math.Ceiling(paper.Width * Resolution / 100.0);
			int height = (int)Math.Ceiling(paper.Height * Resolution / 100.0);
			using (TUIGraphicsCreator creator = TUIGraphicsCreator.Create(Resolution, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, Colors.White, width, height))
			{
				using (TUIGraphics graphics = creator.GetGraphics())
				{
					ExportNext(graphics, ref exportInfo);
				}
				return creator.UnlockImage();
			}
		}

		/// <summary>
		/// Counts the pages of the print ranges of the active sheet (its print area, or its used range), measuring with
		/// <paramref name="canvas"/>.
		/// </summary>
		private TImgExportInfo Paginate(IFlxGraphics canvas)
		{
			ReleaseEngine();
			FEngine = new TRenderEngine(Workbook, HidePrintObjects, false, false);
			FEngine.SetCanvas(canvas);
			FEngine.HasTable();

			TPaperDimensions paper = GetRealPageSize();
			TUIRectangle paperBounds = new TUIRectangle(0, 0, paper.Width, paper.Height);
			TXlsCellRange[] ranges = FEngine.GetPrintRanges(new TXlsCellRange(-1, -1, -1, -1));
			TUIRectangle[] paintRects;
			int totalPages;
			TXlsCellRange pagePrintRange;
			FEngine.AppendIndexer(canvas, paperBounds, paperBounds, ranges, out paintRects, out totalPages, out pagePrintRange);
			return new TImgExportInfo(FEngine, ranges, paintRects, paperBounds, pagePrintRange, totalPages);
		}

		private void ReleaseEngine()
		{
			if (FEngine == null) return;
			FEngine.TryGetKey();
			FEngine = null;
		}

		/// <summary>
		/// Releases the fonts that the drawing of the pages keeps.
		/// </summary>
		public void Dispose()
		{
			ReleaseEngine();
			GC.SuppressFinalize(this);
		}
	}
}
