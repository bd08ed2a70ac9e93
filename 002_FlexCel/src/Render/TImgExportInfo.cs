using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Where an export of pages (<see cref="FlexCelImgExport.ExportNext"/>) is: the pages of the sheet as they were counted
	/// on the first call, and the page that the next call draws. Pass null on the first call; the export fills it.
	/// </summary>
	public class TImgExportInfo
	{
		internal readonly TRenderEngine Engine;
		internal readonly TXlsCellRange[] Ranges;
		internal readonly TUIRectangle[] PaintRects;
		internal readonly TUIRectangle PaperBounds;
		internal readonly TXlsCellRange PagePrintRange;
		internal int RangeIndex;

		internal TImgExportInfo(TRenderEngine engine, TXlsCellRange[] ranges, TUIRectangle[] paintRects, TUIRectangle paperBounds, TXlsCellRange pagePrintRange, int totalPages)
		{
			Engine = engine;
			Ranges = ranges;
			PaintRects = paintRects;
			PaperBounds = paperBounds;
			PagePrintRange = pagePrintRange;
			TotalPages = totalPages;
			CurrentPage = 1;
		}

		/// <summary>
		/// Number of pages of the sheet.
		/// </summary>
		public int TotalPages { get; }

		/// <summary>
		/// The page that the next call draws, from 1. Past <see cref="TotalPages"/> every page is drawn.
		/// </summary>
		public int CurrentPage { get; internal set; }
	}
}
