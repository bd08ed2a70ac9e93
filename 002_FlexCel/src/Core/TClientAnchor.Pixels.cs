using System;

namespace FlexCel.Core
{
	public partial class TClientAnchor : ICloneable
	{
		#region Constructors
		/// <summary>
		/// Creates an anchor from its top-left corner (a cell and an offset in pixels) and its size in pixels.
		/// </summary>
		public TClientAnchor(TFlxAnchorType anchorType, int row1, int dy1Pix, int col1, int dx1Pix, int height, int width, IRowColSize rowColSize)
		{
			AnchorType = anchorType;
			// A negative offset (an image centred in a cell smaller than itself) starts in the cells above or left,
			// one past the cell (a shape inside a group, placed from the group's corner) in the cells below or right.
			double dy = dy1Pix, dx = dx1Pix;
			while (dy < 0 && row1 > 1) dy += RowPix(rowColSize, --row1);
			while (dx < 0 && col1 > 1) dx += ColPix(rowColSize, --col1);
			while (row1 < FlxConsts.Max_Rows + 1 && RowPix(rowColSize, row1) > 0 && dy >= RowPix(rowColSize, row1)) dy -= RowPix(rowColSize, row1++);
			while (col1 < FlxConsts.Max_Columns + 1 && ColPix(rowColSize, col1) > 0 && dx >= ColPix(rowColSize, col1)) dx -= ColPix(rowColSize, col1++);
			Row1 = row1;
			Col1 = col1;

			double rh = RowPix(rowColSize, row1);
			Dy1 = rh <= 0 ? 0 : Math.Min(255, (int)Math.Round(Math.Max(0, dy) * 256.0 / rh));
			double cw = ColPix(rowColSize, col1);
			Dx1 = cw <= 0 ? 0 : Math.Min(1023, (int)Math.Round(Math.Max(0, dx) * 1024.0 / cw));

			double rest = height + Dy1Pix(rowColSize);
			int r = row1;
			while (r < FlxConsts.Max_Rows + 1 && rest > RowPix(rowColSize, r) && RowPix(rowColSize, r) >= 0)
			{
				rest -= RowPix(rowColSize, r);
				r++;
			}
			Row2 = r;
			rh = RowPix(rowColSize, r);
			Dy2 = rh <= 0 ? 0 : Math.Min(255, (int)Math.Round(rest * 256.0 / rh));

			rest = width + Dx1Pix(rowColSize);
			int c = col1;
			while (c < FlxConsts.Max_Columns + 1 && rest > ColPix(rowColSize, c) && ColPix(rowColSize, c) >= 0)
			{
				rest -= ColPix(rowColSize, c);
				c++;
			}
			Col2 = c;
			cw = ColPix(rowColSize, c);
			Dx2 = cw <= 0 ? 0 : Math.Min(1023, (int)Math.Round(rest * 1024.0 / cw));
		}

		/// <summary>
		/// Creates an anchor from its corners, each a cell and an offset in pixels inside it, as a VML anchor
		/// gives them; with chartCoords the corners are in 1/4000 of the area of a chart.
		/// </summary>
		public TClientAnchor(TFlxAnchorType anchorType, int row1, int dy1Pix, int col1, int dx1Pix, int row2, int dy2Pix, int col2, int dx2Pix, IRowColSize rowColSize, bool chartCoords)
			: this(chartCoords, anchorType, row1, 0, col1, 0, row2, 0, col2, 0)
		{
			Dy1 = PixToDy(rowColSize, row1, dy1Pix);
			Dx1 = PixToDx(rowColSize, col1, dx1Pix);
			Dy2 = PixToDy(rowColSize, row2, dy2Pix);
			Dx2 = PixToDx(rowColSize, col2, dx2Pix);
		}

		private static int PixToDy(IRowColSize rc, int row, int pix)
		{
			double rh = RowPix(rc, row);
			return rh <= 0 ? 0 : Math.Min(255, (int)Math.Round(pix * 256.0 / rh));
		}

		private static int PixToDx(IRowColSize rc, int col, int pix)
		{
			double cw = ColPix(rc, col);
			return cw <= 0 ? 0 : Math.Min(1023, (int)Math.Round(pix * 1024.0 / cw));
		}
		#endregion

		#region Sizes
		/// <summary>
		/// Pixels are those of a screen at 100% (96 dpi); the callers scale them by ScreenScaling / 100 where a
		/// scaled screen matters.
		/// </summary>
		private static double Dpi(IRowColSize rc)
		{
			return 96;
		}

		/// <summary>
		/// Height of a row in pixels.
		/// </summary>
		internal static double RowPix(IRowColSize rc, int row)
		{
			double correction = rc.HeightCorrection > 0 ? rc.HeightCorrection : 1;
			return rc.GetRowHeight(row, true) / 20.0 * Dpi(rc) / 72.0 * correction;
		}

		/// <summary>
		/// Width of a column in pixels: the width in characters times the width of a digit of the default font,
		/// as measured by <see cref="ExcelMetrics.GetFont0Width"/>.
		/// </summary>
		internal static double ColPix(IRowColSize rc, int col)
		{
			double correction = rc.WidthCorrection > 0 ? rc.WidthCorrection : 1;
			return rc.GetColWidth(col, true) / 256.0 * ExcelMetrics.GetFont0Width(rc, true) * correction;
		}

		/// <summary>Offset of the left side inside its column, in pixels.</summary>
		public int Dx1Pix(IRowColSize rc) { return (int)Math.Round(Dx1 / 1024.0 * ColPix(rc, Col1)); }

		/// <summary>Offset of the top side inside its row, in pixels.</summary>
		public int Dy1Pix(IRowColSize rc) { return (int)Math.Round(Dy1 / 256.0 * RowPix(rc, Row1)); }

		/// <summary>Offset of the right side inside its column, in pixels.</summary>
		public int Dx2Pix(IRowColSize rc) { return (int)Math.Round(Dx2 / 1024.0 * ColPix(rc, Col2)); }

		/// <summary>Offset of the bottom side inside its row, in pixels.</summary>
		public int Dy2Pix(IRowColSize rc) { return (int)Math.Round(Dy2 / 256.0 * RowPix(rc, Row2)); }

		/// <summary>Offset of the left side inside its column, in points.</summary>
		public double Dx1Points(IRowColSize rc) { return Dx1 / 1024.0 * ColPix(rc, Col1) * 72.0 / Dpi(rc); }

		/// <summary>Offset of the top side inside its row, in points.</summary>
		public double Dy1Points(IRowColSize rc) { return Dy1 / 256.0 * RowPix(rc, Row1) * 72.0 / Dpi(rc); }

		/// <summary>
		/// Height and width of the object, in pixels.
		/// </summary>
		public void CalcImageCoords(ref double height, ref double width, IRowColSize rc)
		{
			double h = 0;
			for (int r = Row1; r < Row2; r++) h += RowPix(rc, r);
			height = h - Dy1 / 256.0 * RowPix(rc, Row1) + Dy2 / 256.0 * RowPix(rc, Row2);

			double w = 0;
			for (int c = Col1; c < Col2; c++) w += ColPix(rc, c);
			width = w - Dx1 / 1024.0 * ColPix(rc, Col1) + Dx2 / 1024.0 * ColPix(rc, Col2);
		}

		/// <summary>
		/// Height of the object in pixels (as <see cref="CalcImageCoords(ref double, ref double, IRowColSize)"/> gives it);
		/// the xlsx writer passes it as the value of a spinner or scroll bar that has no value of its own.
		/// </summary>
		internal double WriteTo(IRowColSize rc)
		{
			double height = 0;
			double width = 0;
			CalcImageCoords(ref height, ref width, rc);
			return height;
		}

		/// <summary>
		/// Position of the top-left corner of the object from the top-left corner of the sheet, and its height and
		/// width, in pixels.
		/// </summary>
		public void CalcImageCoords(out double top, out double left, out double height, out double width, IRowColSize rc)
		{
			double t = 0;
			for (int r = 1; r < Row1; r++) t += RowPix(rc, r);
			top = t + Dy1 / 256.0 * RowPix(rc, Row1);

			double l = 0;
			for (int c = 1; c < Col1; c++) l += ColPix(rc, c);
			left = l + Dx1 / 1024.0 * ColPix(rc, Col1);

			height = 0;
			width = 0;
			CalcImageCoords(ref height, ref width, rc);
		}

		/// <summary>
		/// Height and width of the object, in points.
		/// </summary>
		public void CalcImageCoordsInPoints(ref double height, ref double width, IRowColSize rc)
		{
			CalcImageCoords(ref height, ref width, rc);
			height = height * 72.0 / Dpi(rc);
			width = width * 72.0 / Dpi(rc);
		}

		/// <summary>
		/// The part of parentRect that <see cref="ChildAnchor"/> covers; parentRect itself when there is no child anchor.
		/// </summary>
		public TUIRectangle CalcChildRect(TUIRectangle parentRect)
		{
			if (ChildAnchor == null) return parentRect;
			return TUIRectangle.FromLTRB(
				parentRect.Left + parentRect.Width * ChildAnchor.Dx1,
				parentRect.Top + parentRect.Height * ChildAnchor.Dy1,
				parentRect.Left + parentRect.Width * ChildAnchor.Dx2,
				parentRect.Top + parentRect.Height * ChildAnchor.Dy2);
		}

		/// <summary>
		/// True if other lies inside this anchor.
		/// </summary>
		public bool Contains(TClientAnchor other)
		{
			if (other == null) return false;
			if (other.Row1 < Row1 || (other.Row1 == Row1 && other.Dy1 < Dy1)) return false;
			if (other.Col1 < Col1 || (other.Col1 == Col1 && other.Dx1 < Dx1)) return false;
			if (other.Row2 > Row2 || (other.Row2 == Row2 && other.Dy2 > Dy2)) return false;
			if (other.Col2 > Col2 || (other.Col2 == Col2 && other.Dx2 > Dx2)) return false;
			return true;
		}
		#endregion

		/// <summary>
		/// Size in bytes of an anchor as a drawing record stores it in an xls file: the flags (2 bytes),
		/// then the column, offset, row and offset of each corner (2 bytes each). The sheet's drawing
		/// gives a new anchor record this size.
		/// </summary>
		internal const int CommonCoords = 18;
	}
}
