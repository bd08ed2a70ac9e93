/*
 * Holds the settings that one renderer instance draws with: the workbook, the Action2 canvas that
 * receives every drawing call, the font cache, the zoom, the object kinds to hide, a flag, the
 * cell-coordinate mapper and the image rectangle. The constructor sets them once, and the drawing
 * methods in the other part of this partial class only read them.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
	#region Fields
	#pragma warning disable 1591 
	#pragma warning disable 1572 //comment on param that does not exist.
	#pragma warning disable 1573 //param not commented
	#pragma warning disable 649 //field not assigned
	#pragma warning disable 162 //unreachable code.
	internal partial class StorageChaser
	{
		[Borrower]
		private readonly ExcelFile Workbook;
		private readonly Action2 Canvas;
		[Borrower]
		private readonly MainPage FontCache;
		private readonly double Zoom;
		private readonly THidePrintObjects HidePrintObjects;
		private readonly bool DrawFlag;
		private readonly XriIdentifier CellCoords;
		private readonly TUIRectangle ImageRect;

		internal StorageChaser(ExcelFile workbook, Action2 canvas, MainPage fontCache, double zoom, THidePrintObjects hidePrintObjects, bool drawFlag, XriIdentifier cellCoords, TUIRectangle imageRect)
		{
			Workbook = workbook;
			Canvas = canvas;
			FontCache = fontCache;
			Zoom = zoom;
			HidePrintObjects = hidePrintObjects;
			DrawFlag = drawFlag;
			CellCoords = cellCoords;
			ImageRect = imageRect;
		}
	}
	#pragma warning restore 1591 
	#pragma warning restore 1572
	#pragma warning restore 1573
	#pragma warning restore 649
	#pragma warning restore 162
	#endregion
}
