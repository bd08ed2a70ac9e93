using System;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Writes the pages of the active sheet of a workbook, as the sheet prints them, as SVG images.
	/// </summary>
	public class FlexCelSVGExport : IDisposable
	{
		/// <summary>
		/// Creates an export of the pages of <paramref name="workbook"/>.
		/// </summary>
		/// <param name="workbook">Workbook whose active sheet is written.</param>
		/// <param name="allowOverwritingFiles">Whether files that the export writes may replace existing ones.</param>
		public FlexCelSVGExport(ExcelFile workbook, bool allowOverwritingFiles)
		{
			Workbook = workbook;
			AllowOverwritingFiles = allowOverwritingFiles;
			ExportSheetBackgroundImages = true;
		}

		/// <summary>
		/// Workbook whose active sheet is written.
		/// </summary>
		public ExcelFile Workbook { get; set; }

		/// <summary>
		/// Whether files that the export writes may replace existing ones.
		/// </summary>
		public bool AllowOverwritingFiles { get; set; }

		/// <summary>
		/// The parts of the sheet (headers, footers, hyperlinks, comments, images...) that are not written.
		/// </summary>
		public THidePrintObjects HidePrintObjects { get; set; }

		/// <summary>
		/// Whether the background image of the sheet is drawn under the cells.
		/// </summary>
		public bool ExportSheetBackgroundImages { get; set; }

		/// <summary>
		/// Whether each page is a whole xml document or only its svg element.
		/// </summary>
		public TSVGExportType ExportType { get; set; }

		/// <summary>
		/// Prefix of the ids inside the SVG (clip paths, gradients), so that several SVGs can go in one page; null for none.
		/// </summary>
		public string IdPrefix { get; set; }

		/// <summary>
		/// Writes every page of the active sheet. For each page, <paramref name="getParameters"/> is called to set the stream
		/// the page goes to.
		/// </summary>
		public void SaveAsImage(Action<TSVGExportParameters> getParameters)
		{
			TPaperDimensions paper = Workbook.PrintPaperDimensions;
			TUIRectangle paperBounds = Workbook.PrintLandscape ? new TUIRectangle(0, 0, paper.Height, paper.Width) : new TUIRectangle(0, 0, paper.Width, paper.Height);
			// The paper is in hundredths of an inch, the SVG in points.
			TUISize pageSize = new TUISize(paperBounds.Width / 100.0 * TRenderEngine.PrintDpi, paperBounds.Height / 100.0 * TRenderEngine.PrintDpi);

			TRenderEngine engine = new TRenderEngine(Workbook, HidePrintObjects, ExportSheetBackgroundImages, false);
			using (TMeasuringCanvas measure = new TMeasuringCanvas())
			{
				engine.SetCanvas(measure.Canvas);
				engine.HasTable();
				try
				{
					TXlsCellRange[] ranges = engine.GetPrintRanges(new TXlsCellRange(-1, -1, -1, -1));
					TUIRectangle[] paintRects;
					int totalPages;
					TXlsCellRange pagePrintRange;
					engine.AppendIndexer(measure.Canvas, paperBounds, paperBounds, ranges, out paintRects, out totalPages, out pagePrintRange);

					int rangeIndex = 0;
					for (int page = 1; page <= totalPages; page++)
					{
						TSVGExportParameters parameters = new TSVGExportParameters(page, totalPages);
						getParameters(parameters);
						if (parameters.FileStream == null)
						{
							// The page is still laid out, so that the next pages start where they should.
							engine.ReadTimePrompt(measure.Canvas, paperBounds, ranges, page, paintRects, totalPages, false, pagePrintRange, ref rangeIndex);
							continue;
						}

						WritePage(engine, parameters.FileStream, pageSize, paperBounds, ranges, page, paintRects, totalPages, pagePrintRange, ref rangeIndex);
					}
				}
				finally
				{
					engine.TryGetKey();
				}
			}
		}

		private void WritePage(TRenderEngine engine, Stream stream, TUISize pageSize, TUIRectangle paperBounds, TXlsCellRange[] ranges, int page,
			TUIRectangle[] paintRects, int totalPages, TXlsCellRange pagePrintRange, ref int rangeIndex)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			settings.CloseOutput = false;
			// A whole document gets its declaration written below, with standalone="no"; an svg element alone gets none.
			settings.OmitXmlDeclaration = ExportType != TSVGExportType.All;

			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				if (ExportType == TSVGExportType.All) writer.WriteProcessingInstruction("xml", @"version=""1.0"" encoding=""utf-8"" standalone=""no""");

				TSVGGraphics svg = new TSVGGraphics(writer, IdPrefix, false);
				svg.CreateIfNeeded(null, null, pageSize, null);
				engine.SetCanvas(svg);
				engine.ReadTimePrompt(svg, paperBounds, ranges, page, paintRects, totalPages, true, pagePrintRange, ref rangeIndex);
				svg.FindOneByIdAs();
				writer.WriteEndDocument();
			}
		}

		/// <summary>
		/// Nothing is kept between calls to <see cref="SaveAsImage"/>; this is here so that the export can stand in a using block.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
