/*
 * Turns cell fill settings into drawing brushes, and holds small helpers used while rendering
 * cells. FillBrushes maps a pattern style to a solid, hatch or gradient brush. For gradients it
 * reads the stop list to pick the end colors and build a color blend. SubSuperscriptOffset gives
 * the font scale and baseline shift for sub- and superscript text, and ShapePropertiesComparer
 * orders shapes by MainGrid. CellFormatCache keeps per-cell formats and per-row and per-column
 * bytes for a rectangular area, and HighCompatibilityMergedCells keeps merged ranges that are
 * searched newest first.
 */
namespace FlexCel.Render
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using FlexCel.Core;
    using System.Runtime.CompilerServices;

    internal static class FillBrushes
    {
        /// <summary>
        /// Returns null for None, so unfilled cells get no brush. Hatch patterns draw fgColor lines
        /// over bgColor, and any style not listed falls to the default, a solid bgColor brush.
        /// </summary>
        internal static TUIBrush CreateBrush(TFlxPatternStyle pat, TUIColor fgColor, TUIColor bgColor, TExcelGradient gr, TUIRectangle clip, IFlexCelPalette pal)
        {
            switch (pat)
            {
                case TFlxPatternStyle.None:
                    return null;

                case TFlxPatternStyle.Solid:
                    return TUISolidBrush.Create(fgColor);

                case TFlxPatternStyle.Gray50:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, fgColor, bgColor);

                case TFlxPatternStyle.Gray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent75, fgColor, bgColor);

                case TFlxPatternStyle.Gray25:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent25, fgColor, bgColor);

                case TFlxPatternStyle.Horizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, fgColor, bgColor);

                case TFlxPatternStyle.Vertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, fgColor, bgColor);

                case TFlxPatternStyle.Down:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, fgColor, bgColor);

                case TFlxPatternStyle.Up:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, fgColor, bgColor);

                case TFlxPatternStyle.Checker:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, fgColor, bgColor);

                case TFlxPatternStyle.SemiGray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent70, fgColor, bgColor);

                case TFlxPatternStyle.LightHorizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, fgColor, bgColor);

                case TFlxPatternStyle.LightVertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, fgColor, bgColor);

                case TFlxPatternStyle.LightDown:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, fgColor, bgColor);

                case TFlxPatternStyle.LightUp:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, fgColor, bgColor);

                case TFlxPatternStyle.Grid:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, fgColor, bgColor);

                case TFlxPatternStyle.CrissCross:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent60, fgColor, bgColor);

                case TFlxPatternStyle.Gray16:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent10, fgColor, bgColor);

                case TFlxPatternStyle.Gray8:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent05, fgColor, bgColor);

                case TFlxPatternStyle.Gradient:
                    // fgColor goes to the first color parameter of CreateGradientBrush, and that
                    // is the color it uses for a solid brush when gr is null or of an unhandled
                    // type.
                    return CreateGradientBrush(fgColor, bgColor, gr, clip, pal);

                default:
                    return TUISolidBrush.Create(bgColor);
            }
        }


        /// <summary>
        /// The end colors start as the two color arguments but are replaced by the first and last
        /// stop whenever stops exist. With stops, the arguments matter only for the null or
        /// unhandled-type fallback.
        /// </summary>
        private static TUIBrush CreateGradientBrush(TUIColor bgColor, TUIColor fgColor, TExcelGradient gr, TUIRectangle clip, IFlexCelPalette pal)
        {
            if (gr == null) return TUISolidBrush.Create(bgColor);
            TUIColor first = bgColor;
            TUIColor second = fgColor;

            if ((gr.Stops != null) && (gr.Stops.Length > 0))
            {
                first = gr.Stops[0].Color.ToColor(pal);
                second = gr.Stops[gr.Stops.Length - 1].Color.ToColor(pal);
            }

            switch (gr.GradientType)
            {
                case TGradientType.Linear:
                    TExcelLinearGradient lgr = gr as TExcelLinearGradient;
                    // The linear brush spans clip and is rotated by RotationAngle. When there are
                    // stops, a blend built from all of them replaces the simple two-color ramp.
                    TUILinearGradientBrush br = TUILinearGradientBrush.Create(clip, first, second, lgr.RotationAngle, true);
                    TUIColorBlend cb = CreateColorBlend(first, second, pal, lgr, false);
                    if (cb != null) br.InterpolationColors = cb;
                    return br;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient rgr = gr as TExcelRectangularGradient;
                    TUIPathGradientBrush bp = TUIPathGradientBrush.WriteAclRoles(clip);
                    // Left and Top are fractions of the clip rectangle: with clip.Left 10,
                    // clip.Width 200 and rgr.Left 0.5, the center x is 10 + 0.5 * 200 = 110.
                    bp.CenterPoint = new TPointF(clip.Left + rgr.Left * clip.Width, clip.Top + rgr.Top * clip.Height);
                    bp.CenterColor = first;
                    bp.SurroundColor = second;
                    // Passes true so the blend is inverted for the path brush, whose center color
                    // is the first stop and whose surround color is the last.
                    TUIColorBlend cb2 = CreateColorBlend(first, second, pal, rgr, true);

                    if (cb2 != null) bp.InterpolationColors = cb2;
                    return bp;

                default:
                    return TUISolidBrush.Create(bgColor);
            }
        }

        /// <summary>
        /// Returns null when there are no stops, which leaves the brush with its two-color ramp.
        /// Otherwise each stop becomes one blend entry holding its position and palette-resolved
        /// color. EnsureMinimumAndMaximum then gets the two end colors, and the blend is inverted
        /// only when nativeRectangularGradient is true.
        /// </summary>
        private static TUIColorBlend CreateColorBlend(TUIColor color1, TUIColor color2, IFlexCelPalette pal, TExcelGradient gr, bool nativeRectangularGradient)
        {
            TUIColorBlend cb = null;
            if ((gr.Stops != null) && (gr.Stops.Length > 0))
            {
                cb = new TUIColorBlend(gr.Stops.Length);
                for (int i = 0; i < gr.Stops.Length; i++)
                {
                    cb[i] = new TUIGradientStop(gr.Stops[i].Position, gr.Stops[i].Color.ToColor(pal));
                }
                cb.EnsureMinimumAndMaximum(color1, color2);
                if (nativeRectangularGradient) cb.InvertColorBlend();
            }

            return cb;
        }
    }

    #region DependencyClasses


    /// <summary>
    /// Scale is the font size factor, and OffsetDivisor divides the font height to give the
    /// baseline shift; zero means no shift.
    /// </summary>
    internal struct SubSuperscriptOffset
    {
        internal double Scale;
        internal double OffsetDivisor;
        internal SubSuperscriptOffset(TFlxFontStyles st)
        {
            // Subscript is tested first, so a style with both flags set is treated as subscript.
            if ((st & TFlxFontStyles.Subscript) != 0)
            {
                Scale = 2d / 3d;
                OffsetDivisor = 8;
            }
            else if ((st & TFlxFontStyles.Superscript) != 0)
            {
                Scale = 2d / 3d;
                OffsetDivisor = -1.5;
            }
            else
            {
                Scale = 1;
                OffsetDivisor = 0;
            }
        }

        /// <summary>
        /// The height comes from re.InitObj1. With a height of 12, the offset is 12 / 8 = 1.5 for
        /// subscript and 12 / -1.5 = -8 for superscript. The zero check returns 0 for normal text
        /// instead of dividing by zero.
        /// </summary>
        internal double GetOffset(StopHost re, TUIFont ft)
        {
            if (OffsetDivisor != 0)
                return re.InitObj1(FieldFill.MdVirtual, ft, null).Height / OffsetDivisor;
            return 0;
        }
    }



    internal class ShapePropertiesComparer : IComparer<TShapeProperties>
    {
        public ShapePropertiesComparer()
        {
        }

        /// <summary>
        /// Orders shapes by MainGrid alone, so shapes with equal MainGrid compare as equal and
        /// their order after a sort is not fixed by this comparer.
        /// </summary>
        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            return x.MainGrid.CompareTo(y.MainGrid);
        }
    }

	/// <summary>
	/// Stores data in arrays indexed by offset from firstRow and firstCol. The setters for formats
	/// ignore cells outside InRange, but GetFormat, GetConditionalFormat and the row and column
	/// byte accessors do no check, so an index outside the arrays throws.
	/// </summary>
	internal class CellFormatCache
    {
        private TFlxFormat[,] _formats;
        private TDrawingConditionalFormat[,] _cfs;

		private int _firstRow, _firstCol;
		private int rows;
		private int cols;

		private byte[] _rowData;
        private byte[] _colData;

		internal CellFormatCache(int firstRow, int firstCol, int lastRow, int lastCol)
		{
            _firstRow = firstRow;
            _firstCol = firstCol;
            // The arrays hold lastRow + 1 rows and lastCol + 1 columns counted from firstRow and
            // firstCol: with firstRow 5 and lastRow 10, InRange accepts rows 5 to 15.
            rows = lastRow + 1;
            cols = lastCol + 1;

            _formats = new TFlxFormat[rows, cols];
			// The conditional format array is created only on the first SetConditionalFormat, and
			// GetConditionalFormat returns null until then.
			_cfs = null;

            _rowData = new byte[rows];
			_colData = new byte[cols];
		}

        internal bool InRange(int row, int col)
        {
            return row >= _firstRow && row < _firstRow + rows && col >= _firstCol && col < _firstCol + cols;
        }

        /// <summary>
        /// The range check makes this the way to test a cell before calling the unchecked
        /// GetFormat.
        /// </summary>
        internal bool HasFormat(int row, int col)
        {
            return InRange(row, col) && _formats[row - _firstRow, col - _firstCol] != null;
        }

        internal void SetFormat(int row, int col, TFlxFormat fmt)
        {
            if (!InRange(row, col)) return;
            _formats[row - _firstRow, col - _firstCol] = fmt;
        }

        internal void SetConditionalFormat(int row, int col, TDrawingConditionalFormat condFmt)
        {
            if (!InRange(row, col)) return;
			if (_cfs == null)
			{
				_cfs = new TDrawingConditionalFormat[rows,cols];
			}
            _cfs[row - _firstRow, col - _firstCol] = condFmt;
        }

        internal TFlxFormat GetFormat(int row, int col)
        {
            return _formats[row - _firstRow, col - _firstCol];
        }

        internal TDrawingConditionalFormat GetConditionalFormat(int row, int col)
        {
			if (_cfs==null) return null;
            return _cfs[row - _firstRow, col - _firstCol];
        }

        internal byte GetRowData(int row)
        {
            return _rowData[row - _firstRow];
        }

        internal byte GetColData(int col)
        {
            return _colData[col - _firstCol];
        }

        internal void SetRowData(int row, byte value)
        {
            _rowData[row - _firstRow] = value;
        }
        internal void SetColData(int col, byte value)
        {
            _colData[col - _firstCol] = value;
        }

	}

	/// <summary>
	/// Ranges are kept in insertion order, and lookups scan them from the newest.
	/// </summary>
	internal class HighCompatibilityMergedCells
	{
        private List<TXlsCellRange> _mr;

        internal HighCompatibilityMergedCells()
		{
            _mr = new List<TXlsCellRange>();
		}

        /// <summary>
        /// Scans backward, so when ranges overlap the most recently added range containing the cell
        /// wins; cellIndex is -1 when no range contains it.
        /// </summary>
        internal bool FindColRange(int row, int col, out int cellIndex)
		{
            for (int i = _mr.Count - 1; i >= 0; i--)
			{
                TXlsCellRange r = _mr[i];
				if (r.HasRow(row) && r.HasCol(col))
				{
                    cellIndex = i;
					return true;
				}
			}
			cellIndex = -1;
			return false;
		}

        internal bool Contains(int row, int col)
        {
            int dummy;
            return FindColRange(row, col, out dummy);
        }

        /// <summary>
        /// lastRow and lastCol are exclusive: Add(1, 1, 3, 4) stores rows 1 to 2 and columns 1 to
        /// 3.
        /// </summary>
        internal void Add(int firstRow, int firstCol, int lastRow, int lastCol)
        {
            _mr.Add(new TXlsCellRange(firstRow, firstCol, lastRow - 1, lastCol - 1));
        }

        /// <summary>
        /// Removes every range whose Bottom is above lastRow. It walks backward so RemoveAt does
        /// not shift entries not yet visited. Removal changes the indexes FindColRange returned
        /// earlier.
        /// </summary>
        internal void DeleteRows(int lastRow)
        {
            for (int i = _mr.Count - 1; i >= 0; i--)
            {
                TXlsCellRange r = _mr[i];
                if (r.Bottom < lastRow)
                {
                    _mr.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The index is one returned by FindColRange, valid only until DeleteRows removes ranges.
        /// </summary>
        internal TXlsCellRange this[int index]
        {
            get
            {
                return _mr[index];
            }
        }


	}
	#endregion
}
