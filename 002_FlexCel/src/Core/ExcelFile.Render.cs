using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Render;

namespace FlexCel.Core
{
	// Members of ExcelFile that the render engine (Render/TRenderEngine*.cs) and the HTML export (Render/THtmlEngine*.cs) call:
	// cells and objects drawn to an image or written as SVG, and the alignment test of text overflow.
	public abstract partial class ExcelFile
	{
		/// <summary>
		/// True when the text of cell (row, col) of the active sheet cannot spill toward the side that <paramref name="alignment"/> blocks:
		/// the cell is aligned that way (a general alignment counts as left for text, right for numbers and centered for the rest),
		/// or it is filled, justified or distributed, which never spill.
		/// </summary>
		internal bool VisitBinary(int row, int col, THFlxAlignment alignment)
		{
			THFlxAlignment cellAlignment = GetCellVisibleFormatDef(row, col).HAlignment;
			if (cellAlignment == THFlxAlignment.general)
			{
				object value = GetCellValue(row, col);
				TFormula fmla = value as TFormula;
				if (fmla != null) value = fmla.Result;
				switch (TExcelTypes.ObjectToCellType(value))
				{
					case TCellType.String:
					case TCellType.Unknown:
						cellAlignment = THFlxAlignment.left;
						break;
					case TCellType.Number:
						cellAlignment = THFlxAlignment.right;
						break;
					default:
						cellAlignment = THFlxAlignment.center;
						break;
				}
			}

			if (cellAlignment == THFlxAlignment.fill || cellAlignment == THFlxAlignment.justify || cellAlignment == THFlxAlignment.distributed) return true;
			return cellAlignment == alignment;
		}

		/// <summary>
		/// Draws the cells from (row1, col1) to (row2, col2) of the active sheet, with their objects, to a new image.
		/// </summary>
		/// <param name="drawBackground">When true the image gets a white background; else it is transparent.</param>
		/// <param name="resolution">Pixels per inch of the image.</param>
		/// <param name="zoom">Scale of the drawing, 1 for 100%.</param>
		public TUIImage RenderCells(int row1, int col1, int row2, int col2, bool drawBackground, double resolution, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliased, double zoom)
		{
			return TRenderEngine.RenderCells(this, row1, col1, row2, col2, drawBackground, resolution, smoothingMode, interpolationMode, antiAliased, zoom, !drawBackground, true);
		}

		/// <summary>
		/// The image of a picture that shows a range of cells, as the xlsx writer saves a stored picture: false when
		/// <paramref name="range"/> is no valid range (the picture keeps its own bytes); else true, and when
		/// <paramref name="output"/> is not null the cells of the range (on its sheet, or the active one when it names
		/// none) are drawn as they are now and written there as PNG, <paramref name="imageType"/> getting the type written.
		/// </summary>
		internal bool RemoveHandlers(ref TXlsImgType imageType, Stream output, TCellAddressRange range)
		{
			if (range == null || !range.HasValidAddress()) return false;
			if (output == null) return true;

			int oldSheet = ActiveSheet;
			try
			{
				if (!string.IsNullOrEmpty(range.TopLeft.Sheet)) ActiveSheetByName = range.TopLeft.Sheet;
				using (TUIImage image = RenderCells(range.TopLeft.Row, range.TopLeft.Col, range.BottomRight.Row, range.BottomRight.Col,
					true, 96, TUISmoothingMode.FlexCelDefault, TUIInterpolationMode.FlexCelDefault, true, 1))
				{
					imageType = image.Save(output, TXlsImgType.Png);
				}
			}
			finally
			{
				ActiveSheet = oldSheet;
			}
			return true;
		}

		/// <summary>
		/// Draws the object at <paramref name="objectIndex"/> of the active sheet (with the properties <paramref name="shapeProperties"/>) to a new image,
		/// or only measures it when <paramref name="render"/> is false (the result is then null).
		/// </summary>
		/// <param name="offset">Where the image goes, relative to the object's anchor.</param>
		/// <param name="visibleArea">The part of the object that the image shows.</param>
		/// <param name="imageSize">Size of the image in pixels.</param>
		public TUIImage RenderObject(int objectIndex, double resolution, TShapeProperties shapeProperties, TUISmoothingMode smoothingMode, TUIInterpolationMode interpolationMode, bool antiAliased, bool render, TUIColor backgroundColor, double zoom, out TPointF offset, out TUIRectangle visibleArea, out TUISize imageSize)
		{
			return TSheetObjectRenderer.RenderObjectToImage(this, resolution, smoothingMode, antiAliased, interpolationMode, objectIndex, shapeProperties, render, backgroundColor, zoom, out offset, out visibleArea, out imageSize);
		}

		/// <summary>
		/// Writes the object at <paramref name="objectIndex"/> of the active sheet as SVG and returns the text.
		/// </summary>
		/// <param name="idPrefix">Prefix of the ids inside the SVG, so that several SVGs can share a page; null for none.</param>
		/// <param name="additionalAttributes">Attributes added to the svg element, or null.</param>
		/// <param name="encoding">Encoding written in the declaration, or null for UTF-8.</param>
		/// <param name="excelPrinting">True to draw the object as Excel prints it.</param>
		public string RenderObjectAsSVG(int objectIndex, double zoom, TShapeProperties shapeProperties, TUIColor backgroundColor, TSVGExportType exportType, string idPrefix, string title, string description, IEnumerable<TSVGAttribute> additionalAttributes, Encoding encoding, bool excelPrinting, out TPointF offset, out TUIRectangle visibleArea)
		{
			return TSheetObjectRenderer.RenderObjectToSvg(null, this, objectIndex, shapeProperties, backgroundColor, zoom, exportType, idPrefix, title, description, additionalAttributes, encoding, excelPrinting, out offset, out visibleArea);
		}

		/// <summary>
		/// Writes the object at <paramref name="objectIndex"/> of the active sheet as SVG to <paramref name="stream"/>.
		/// </summary>
		public void RenderObjectAsSVG(Stream stream, int objectIndex, double zoom, TShapeProperties shapeProperties, TUIColor backgroundColor, TSVGExportType exportType, string idPrefix, string title, string description, IEnumerable<TSVGAttribute> additionalAttributes, Encoding encoding, bool excelPrinting, out TPointF offset, out TUIRectangle visibleArea)
		{
			TSheetObjectRenderer.RenderObjectToSvg(stream, this, objectIndex, shapeProperties, backgroundColor, zoom, exportType, idPrefix, title, description, additionalAttributes, encoding, excelPrinting, out offset, out visibleArea);
		}
	}
}
