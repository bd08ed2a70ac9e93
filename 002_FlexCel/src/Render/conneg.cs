/*
 * Holds small rendering helpers: per-line text layout records, a factory that turns a cell pattern
 * fill into a brush, sub/superscript sizing, and a block index that finds drawing objects in a
 * cell area. ConnegMessage.DocumentBody picks the brush from the pattern style and sends gradients
 * to CreateGradientBrush, which builds a linear or rectangular gradient and then a multi-stop
 * colour blend. TObjectIndex is used in two steps: the constructor sizes a grid of blocks over a
 * cell range, AddObjects files each printable object into every block its anchor spans, and
 * GetObjects gathers the objects that overlap a query area. GetObjects returns them in ObjectIndex
 * order with no duplicates.
 */
using System;
using System.Collections.Generic;







using System.Collections;



using FlexCel.Core;




namespace FlexCel.Render

{
	#region TTextLine

	/// <summary>
	/// One measured line of text, with its width, height, format runs and the soft-break flag.
	/// </summary>
	internal class TTextLine
	{
		internal TTextAndUnicodeInfo Text;
		internal bool SoftBreak;
		internal double Width;
		internal double Height;
		internal readonly TAdaptativeFormats Formats;

		internal TTextLine(TTextAndUnicodeInfo topdh, bool quotaclasses, double umasknames, double lwhinfo, TAdaptativeFormats everrors)
		{
			Text = topdh;
			SoftBreak = quotaclasses;
			Width = umasknames;
			Height = lwhinfo;
			Formats = everrors;
		}
	}

	/// <summary>
	/// A list of laid-out lines; SplitsWord is a flag that callers set and read.
	/// </summary>
	internal class TTextLines: List<TTextLine>
	{
		public bool SplitsWord;
	}
	#endregion

	#region TLineDescents

	internal class TLineDescents: List<double>
	{}
	#endregion

	#region TMergedCellMap

	internal class TMergedCellMap: Dictionary<long, TXlsCellRange>
	{
		internal TMergedCellMap()
		{}
	}

	#endregion

	#region ConnegMessage

	/// <summary>
	/// Creates <see cref="TUIBrush"/> objects.
	/// </summary>
	internal static class ConnegMessage
	{
		#region Public Methods
		/// <summary>
		/// None returns null, so callers must treat a null brush as no fill. Any style not listed
		/// falls back to a solid brush in backColor. Hatch brushes take foreColor and backColor in
		/// that order.
		/// </summary>
		internal static TUIBrush DocumentBody(TFlxPatternStyle value, TUIColor foreColor, TUIColor backColor, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette, bool grayBlackAndWhite)
		{
			switch (value)
			{
				case TFlxPatternStyle.None:
					return null;
				case TFlxPatternStyle.Solid:
					return TUISolidBrush.Create(foreColor);
				case TFlxPatternStyle.Gray50:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, foreColor, backColor);
				case TFlxPatternStyle.Gray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent70, foreColor, backColor);
				case TFlxPatternStyle.Gray25:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent25, foreColor, backColor);
				case TFlxPatternStyle.Horizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, foreColor, backColor);
				case TFlxPatternStyle.Vertical:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, foreColor, backColor);
				case TFlxPatternStyle.Down:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, foreColor, backColor);
				case TFlxPatternStyle.Up:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, foreColor, backColor);
				case TFlxPatternStyle.Checker:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, foreColor, backColor);
				case TFlxPatternStyle.SemiGray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Trellis, foreColor, backColor);
				case TFlxPatternStyle.LightHorizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, foreColor, backColor);
				case TFlxPatternStyle.LightVertical:
					return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, foreColor, backColor);
				case TFlxPatternStyle.LightDown:
					return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, foreColor, backColor);
				case TFlxPatternStyle.LightUp:
					return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, foreColor, backColor);
				case TFlxPatternStyle.Grid:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, foreColor, backColor);
				case TFlxPatternStyle.CrissCross:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent30, foreColor, backColor);
				case TFlxPatternStyle.Gray16:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent20, foreColor, backColor);
				case TFlxPatternStyle.Gray8:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent10, foreColor, backColor);
				case TFlxPatternStyle.Gradient:
					return CreateGradientBrush(foreColor, backColor, gradient, bounds, palette, grayBlackAndWhite);
				default:
					return TUISolidBrush.Create(backColor);
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Black-and-white output always paints solid white, and a missing gradient paints solid
		/// c1. When stops exist, the first and last stop colours replace c1 and c2 as the two end
		/// colours.
		/// </summary>
		private static TUIBrush CreateGradientBrush(TUIColor c1, TUIColor c2, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette, bool blackAndWhite)
		{
			if (blackAndWhite)
				return TUISolidBrush.Create(Colors.White);
			if (gradient == null)
				return TUISolidBrush.Create(c1);

			TUIColor cl1 = c1;
			TUIColor cl2 = c2;
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				cl1 = gradient.Stops[0].Color.ToColor(palette);
				cl2 = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}

			switch (gradient.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient lg = (TExcelLinearGradient)gradient;
					TUILinearGradientBrush ret = TUILinearGradientBrush.Create(bounds, cl1, cl2, lg.RotationAngle, true);
					TUIColorBlend colorBlend = CreateColorBlend(cl1, cl2, palette, lg, false);
					if (colorBlend != null)
						ret.InterpolationColors = colorBlend;					
					return ret;
                case TGradientType.Rectangular:
					TExcelRectangularGradient rg = (TExcelRectangularGradient)gradient;
					// rg.Left and rg.Top are fractions of the bounds, e.g. bounds.Left 10, Width
					// 100 and rg.Left 0.5 give a centre x of 60.
					TPointF center = new TPointF(bounds.Left + rg.Left * bounds.Width, bounds.Top + rg.Top * bounds.Height);
					TUIPathGradientBrush ret2 = TUIPathGradientBrush.Create(true, bounds, center);
                    ret2.CenterColor = cl1;
					ret2.SurroundColor = cl2;
					// swapPoints is true only for the path brush, so the stop order is inverted to
					// match its centre and surround colours.
					TUIColorBlend colorBlend2 = CreateColorBlend(cl1, cl2, palette, rg, true);
					if (colorBlend2 != null)
						ret2.InterpolationColors = colorBlend2;					
					return ret2;
				default: return TUISolidBrush.Create(c1);
			}
		}

		/// <summary>
		/// Returns null when there are no stops, so the caller keeps its plain two-colour brush.
		/// Otherwise it builds one blend entry per stop, converting each stop's colour through the
		/// palette.
		/// </summary>
		private static TUIColorBlend CreateColorBlend(TUIColor startColor, TUIColor endColor, IFlexCelPalette palette, TExcelGradient gradient, bool swapPoints)
		{
			if (gradient.Stops == null || gradient.Stops.Length <= 0)
				return null;

			TUIColorBlend colorBlend = new TUIColorBlend(gradient.Stops.Length);
			for (int i = 0; i < gradient.Stops.Length; i++)
			{
				colorBlend[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
			}			
			colorBlend.EnsureMinimumAndMaximum(startColor, endColor);
			if (swapPoints)
				colorBlend.InvertColorBlend();

			return colorBlend;
		}
		#endregion
	}

	#endregion

	#region TSubSuperscript

	/// <summary>
	/// Subscript is tested first, so it wins if both flags are set. Either style scales the font to
	/// two thirds, e.g. 12 pt becomes 8 pt.
	/// </summary>
	internal struct TSubSuperscript
	{
		#region Private Members

		internal readonly double SizeFactor;
		private readonly double OffsetDivisor;
		#endregion

		#region Constructors

		internal TSubSuperscript(TFlxFontStyles fontStyle)
		{
			if ((fontStyle & TFlxFontStyles.Subscript) != 0)
			{
				SizeFactor = 2.0 / 3;
				OffsetDivisor = 8;
			}
			else if ((fontStyle & TFlxFontStyles.Superscript) != 0)
			{
				SizeFactor = 2.0 / 3;
				OffsetDivisor = -1.5;
			}
			else
			{
				SizeFactor = 1;
				OffsetDivisor = 0;
			}
		}
		#endregion

		/// <summary>
		/// Divides the measured text height by OffsetDivisor. With a height of 12, subscript gives
		/// 12 / 8 = 1.5 and superscript gives 12 / -1.5 = -8, so the two shift in opposite
		/// directions. Plain text returns 0 without measuring.
		/// </summary>
		internal double BaselineShift (IFlxGraphics graphics, TUIFont font)
		{
			if (OffsetDivisor != 0)
				return graphics.MeasureString(TTextAndUnicodeInfo.Mg, font, null).Height / OffsetDivisor;
			return 0;
		}
	}

	#endregion

	#region TShapeOrderComparer

	internal class TShapeOrderComparer: IComparer<TShapeProperties>
	{
		#region IComparer<TShapeProperties> Members

		/// <summary>
		/// Null sorts after every non-null shape; otherwise shapes order by ObjectIndex ascending.
		/// </summary>
		public int Compare(TShapeProperties x, TShapeProperties y)
		{
			if (x == null)
				return y == null? 0: 1;
			if (y == null)
				return -1;
			return x.ObjectIndex.CompareTo(y.ObjectIndex);
		}
		#endregion
	}

	#endregion

	#region TObjectIndex

	internal class TObjectIndex
	{
		/// <summary>
		/// Shared by every GetObjects call to keep each result list sorted by ObjectIndex.
		/// </summary>
		private static readonly TShapeOrderComparer ShapeComparer = new TShapeOrderComparer();

		private readonly int RowsPerBlock;
		private readonly int ColsPerBlock;
		private readonly int FirstRow;
		private readonly int FirstCol;

		/// <summary>
		/// A block is null until an object lands in it.
		/// </summary>
		private readonly TShapeList[,] Blocks;

		internal TObjectIndex(int numRows, int numCols, TXlsCellRange range)
		{
			// Clamping to 1 avoids dividing by zero when a block size of 0 or less is passed.
			RowsPerBlock = Math.Max(numRows, 1);
			ColsPerBlock = Math.Max(numCols, 1);

			// Ceiling division: 25 rows with 10 per block gives (25 - 1) / 10 + 1 = 3 block rows.
			Blocks = new TShapeList[(range.RowCount - 1) / RowsPerBlock + 1, (range.ColCount - 1) / ColsPerBlock + 1];

			FirstRow = range.Top;
			FirstCol = range.Left;
		}

		internal void AddObjects(ExcelFile xls)
		{
			// Indices are 1-based and are walked from last to first; skipped objects never get an
			// ObjectIndex here.
			for (int i = xls.ObjectCount; i >= 1; i--)
			{
				TShapeProperties sp = xls.GetObjectProperties(i, true);
				if (!sp.IsPrintable || !sp.Visible)
					continue;

				if (sp.ObjectType == TObjectType.Comment)
				{
					// Comments are indexed only when they print as displayed.
					if (xls.PrintComments != TPrintComments.AsDisplayed)
						continue;
				}

				TClientAnchor ch = sp.NestedAnchor;
				if (ch == null) continue;

				// Integer division truncates toward zero, so an anchor a few rows before FirstRow
				// can still fall into block 0. GetObjects rechecks exact overlap, so such extra
				// entries never reach its results. An object that lies wholly outside the range
				// gets r2 below r1, and the loop then does nothing.
				int r1 = (ch.Row1 - FirstRow) / RowsPerBlock;
				if (r1 < 0) r1 = 0;

				int r2 = (ch.Row2 - FirstRow) / RowsPerBlock;
				if (r2 >= Blocks.GetLength(0)) r2 = Blocks.GetLength(0) - 1;

				int c1 = (ch.Col1 - FirstCol) / ColsPerBlock;
				if (c1 < 0) c1 = 0;

				int c2 = (ch.Col2 - FirstCol) / ColsPerBlock;
				if (c2 >= Blocks.GetLength(1)) c2 = Blocks.GetLength(1) - 1;

				for (int row = r1; row <= r2; row++)
				{
					for (int col = c1; col <= c2; col++)
					{
						// The same shape object is shared by every block it spans, so a shape can
						// be found more than once.
						sp.ObjectIndex = i;
						if (Blocks[row, col] == null)
							Blocks[row, col] = new TShapeList();
						Blocks[row, col].AddShape(sp);
					}
				}
			}
		}

		/// <summary>
		/// Bounds are inclusive cell coordinates, and they are clamped to the grid exactly as in
		/// AddObjects.
		/// </summary>
		internal TShapeList GetObjects(int fromRow, int fromCol, int untilRow, int untilCol)
		{
			int r1 = (fromRow - FirstRow) / RowsPerBlock;
			if (r1 < 0) r1 = 0;

			int r2 = (untilRow - FirstRow) / RowsPerBlock;
			if (r2 >= Blocks.GetLength(0)) r2 = Blocks.GetLength(0) - 1;

			int c1 = (fromCol - FirstCol) / ColsPerBlock;
			if (c1 < 0) c1 = 0;

			int c2 = (untilCol - FirstCol) / ColsPerBlock;
			if (c2 >= Blocks.GetLength(1)) c2 = Blocks.GetLength(1) - 1;

			TShapeList ret = new TShapeList();

			for (int row = r1; row <= r2; row++)
			{
				for (int col = c1; col <= c2; col++)
				{
					if (Blocks[row, col] == null) continue;
					for (int j = Blocks[row, col].ShapeCount - 1; j >= 0; j--)
					{
						TClientAnchor ch = Blocks[row, col][j].NestedAnchor;
						// Blocks are coarse, so each candidate's anchor is tested for a real
						// overlap with the query rectangle.
						if (ch.Row1 <= untilRow && ch.Row2 >= fromRow && ch.Col1 <= untilCol && ch.Col2 >= fromCol)
						{
							// A shape spanning several blocks is met once per block. FindShape
							// gives a negative complement when the shape is missing, and that
							// value is turned into the insert position that keeps the list sorted
							// with no duplicates.
							int indx = ret.FindShape(Blocks[row, col][j], ShapeComparer);
							if (indx < 0)
							{
								indx = ~indx;
								ret.InsertShape(indx, Blocks[row, col][j]);
							}
						}
					}
				}
			}
			return ret;
		}
	}

	#endregion

}
