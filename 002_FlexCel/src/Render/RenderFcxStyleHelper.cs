/*
 * Looks up the format a renderer should use for each cell, and keeps caches that support the
 * lookup. ClientMessage reads a cell's format from the ExcelFile and applies conditional formats.
 * It memoizes base formats by index. While a range is set with OnReset, it also stores resolved
 * formats and row/column visibility in a UserEx grid until CompareTo1 drops that grid. PosMap
 * keeps cell ranges in insertion order and tells which range covers a cell. TMeasuringCanvas owns
 * a small off-screen canvas and a font cache for measuring, and Dispose releases them together.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using System.IO;
using System.Linq;

namespace FlexCel.Render
{
    /// <summary>
    /// Grid of resolved formats and row/column visibility for one rectangular block of cells,
    /// addressed by 1-based sheet coordinates offset by Top and Left.
    /// </summary>
    internal class UserEx
    {
        private readonly TFlxFormat[,] formats;
        /// <summary>
        /// Allocated only when the first conditional format is stored, so blocks without
        /// conditional formats keep it null.
        /// </summary>
        private TDrawingConditionalFormat[,] conditionalFormats;

        private readonly int Top;
        private readonly int Left;
        private readonly int Width;
        private readonly int Height;
        /// <summary>
        /// Each byte is 0 when not yet computed, 1 when the row or column has a size above zero,
        /// and 2 otherwise.
        /// </summary>
        private readonly byte[] rowStates;
        private readonly byte[] colStates;

        internal UserEx(int row, int col, int height, int width)
        {
            // Width counts rows and Height counts columns, each one more than the passed count;
            // row=5 and height=3 give Width=4, covering rows 5 to 8.
            Top = row; Left = col; Width = height + 1; Height = width + 1;
            formats = new TFlxFormat[Width, Height]; conditionalFormats = null;
            rowStates = new byte[Width];
            colStates = new byte[Height];
        }


        /// <summary>
        /// Half-open check: with Top=5 and Width=4, rows 5 through 8 pass and row 9 does not.
        /// </summary>
        internal bool PassesSource(int row, int col) //From 1
        {
            return row >= Top && row < Top + Width && col >= Left && col < Left + Height;
        }

        /// <summary>
        /// True only when the cell lies inside the block and a format has been stored for it.
        /// </summary>
        internal bool InitMocks(int row, int col) //from 1 checks if value is in addded list.
        {
            return (PassesSource(row, col) && formats[row - Top, col - Left] != null);
        }

        /// <summary>
        /// Cells outside the block are ignored, so callers need not check the range first.
        /// </summary>
        internal void GetNextWidth(int row, int col, TFlxFormat f) //From 1.
        {
            if (!PassesSource(row, col)) return;
            formats[row - Top, col - Left] = f;
        }

        internal void GetXML(int row, int col, TDrawingConditionalFormat i) //From 1.
        {
            if (!PassesSource(row, col)) return;
            if (conditionalFormats == null) conditionalFormats = new TDrawingConditionalFormat[Width, Height];
            conditionalFormats[row - Top, col - Left] = i;
        }


        /// <summary>
        /// No range check here; callers must confirm the cell with InitMocks first, or a cell
        /// outside the block throws an index exception.
        /// </summary>
        internal TFlxFormat ResetBuffer(int row, int col) //From 1.
        {
            return formats[row - Top, col - Left];
        }

        /// <summary>
        /// Returns null both when the block has no conditional formats at all and when this cell
        /// has none.
        /// </summary>
        internal TDrawingConditionalFormat RotateImageCCW(int row, int col) //From 1.
        {
            if (conditionalFormats == null) return null;
            return conditionalFormats[row - Top, col - Left];
        }

        /// <summary>
        /// Returns 0 when the row state has not been computed yet; the row must lie inside the
        /// block.
        /// </summary>
        internal byte CreateChildEnv(int row) //From 1
        {
            return rowStates[row - Top];
        }

        internal byte SetChildByRole(int col) //From 1
        {
            return colStates[col - Left];
        }

        internal void OneWay(int row, byte v) //from 1
        {
            rowStates[row - Top] = v;
        }

        internal void InStates(int col, byte v) //from 1
        {
            colStates[col - Left] = v;
        }
    }

    internal class ClientMessage
    {
        private UserEx cache;

        #region Private Members

        //key is the format index from the excel sheet, value the format to use.
        private readonly Dictionary<int, TFlxFormat> formatCache;

        public ClientMessage()
        {
            formatCache = new Dictionary<int, TFlxFormat>();
        }

        #endregion

        #region RenderMethods


        /// <summary>
        /// True only when both the row and the column have a size above zero. A cached state is
        /// reused. A 0 state is computed with GetRowHeight or GetColWidth and written back when the
        /// cell is inside the block, so each row and column is measured once per block.
        /// </summary>
        private bool TrueAndFalse(ExcelFile xls, int row, int col) //From 1.
        {
            byte rowState = 0;
            byte colState = 0;
            bool inCache = false;
            if (cache != null && cache.PassesSource(row, col))
            {
                rowState = cache.CreateChildEnv(row);
                colState = cache.SetChildByRole(col);
                inCache = true;
            }

            if (rowState == 0)
            {
                int hidden = xls.GetRowHeight(row, true);
                if (hidden > 0) rowState = 1;
                else rowState = 2;
                if (inCache) cache.OneWay(row, rowState);
            }
            if (colState == 0)
            {
                int hidden = xls.GetColWidth(col, true);
                if (hidden > 0) colState = 1;
                else colState = 2;
                if (inCache) cache.InStates(col, colState);
            }
            return colState == 1 && rowState == 1;
        }


        public TFlxFormat IsUnicode(ExcelFile xls, int row, int col, bool includeHidden)
        {
            TDrawingConditionalFormat lo;
            return Grouping3(xls, row, col, includeHidden, true, out lo);
        }
        public bool LoadAssemblies(ExcelFile xls, int row, int col)
        {
            bool emptyRows; bool emptyCols;
            GetEmptyString(xls, row, col, out emptyRows, out emptyCols);
            return emptyRows;
        }

        public bool DumpSummary(ExcelFile test, int row, int col)
        {
            bool emptyRows, emptyCols;
            GetEmptyString(test, row, col, out emptyRows, out emptyCols);
            return emptyCols;
        }


        /// <summary>
        /// Uses the same visibility logic as TrueAndFalse but reports rows and columns separately;
        /// coordinates below 1 count as empty on both axes without reading the file.
        /// </summary>
        private void GetEmptyString(ExcelFile xls, int row, int col, out bool emptyRows, out bool emptyCols)
        {
            if (row < 1 || col < 1) { emptyCols = true; emptyRows = true; return; }
            byte rowState = 0;
            byte colState = 0;
            bool inCache = false;
            if (cache != null && cache.PassesSource(row, col))
            {
                rowState = cache.CreateChildEnv(row);
                colState = cache.SetChildByRole(col);
                inCache = true;
            }

            if (rowState == 0)
            {
                int hidden = xls.GetRowHeight(row, true);
                if (hidden > 0) rowState = 1;
                else rowState = 2;
                if (inCache) cache.OneWay(row, rowState);
            }
            if (colState == 0)
            {
                int hidden = xls.GetColWidth(col, true);
                if (hidden > 0) colState = 1;
                else colState = 2;
                if (inCache) cache.InStates(col, colState);
            }
            emptyCols = colState != 1;
            emptyRows = rowState != 1;
        }


        /// <summary>
        /// A hidden cell not forced by includeHidden gets the default format, skips conditional
        /// formatting and is not cached. For other cells, a block-cache hit returns the stored
        /// results. A miss reads the visible format index, memoizes the base format, then lets
        /// ConditionallyModifyFormat replace it. With a block cache present, conditional formatting
        /// runs even when applyConditional is false.
        /// </summary>
        public TFlxFormat Grouping3(ExcelFile xls, int row, int col, bool includeHidden, bool
            applyConditional, out TDrawingConditionalFormat format) //From 1
        {
            format = null;
            int e = xls.DefaultFormatId;
            bool hv = includeHidden || TrueAndFalse(xls, row, col);
            if (hv)
            {

                if (cache != null && cache.InitMocks(row, col))
                {
                    format = cache.RotateImageCCW(row, col);
                    return cache.ResetBuffer(row, col);
                }

                e = xls.GetCellVisibleFormat(row, col);
            }
            TFlxFormat fm;
            // Base formats stay memoized by index until LastIndexOf clears them.
            if (!formatCache.TryGetValue(e, out fm))
            {
                fm = xls.GetFormat(e);
                formatCache[e] = fm;
            }

            if (applyConditional || cache != null)
            {
                if (hv)
                {
                    TFlxFormat newFormat = xls.ConditionallyModifyFormat(fm, row, col, true, out format);

                    // When only a conditional drawing format results, it is still cached, and
                    // control falls through so the base format is stored and returned below.
                    if (newFormat != null || format != null)
                    {
                        if (cache != null)
                        {
                            if (newFormat != null) cache.GetNextWidth(row, col, newFormat);
                            if (format != null) cache.GetXML(row, col, format);
                        }

                        if (newFormat != null) return newFormat;
                    }
                }
            }

            // Stores the base format so the next call for this cell hits InitMocks; hidden cells
            // are left out.
            if (cache != null & hv) cache.GetNextWidth(row, col, fm);
            return fm;
        }


        public void LastIndexOf()
        {
            formatCache.Clear();
        }


        /// <summary>
        /// Starts a fresh block cache, discarding the previous range's formats and visibility;
        /// memoized base formats are kept.
        /// </summary>
        public void OnReset(TXlsCellRange myRange)
        {
            cache = new UserEx(myRange.Top, myRange.Left, myRange.RowCount, myRange.ColCount);
        }
        public void CompareTo1()
        {
            cache = null;
        }

        #endregion
    }


    /// <summary>
    /// Ordered list of cell ranges; later additions take precedence where ranges overlap.
    /// </summary>
    internal class PosMap
    {
        private readonly List<TXlsCellRange> ranges;

        internal PosMap()
        {
            ranges = new List<TXlsCellRange>();
        }

        /// <summary>
        /// Scans from the newest range back, so a gets the index of the most recently added range
        /// holding the cell, or -1.
        /// </summary>
        internal bool PushInstance(int row, int col, out int a) //from 1
        {
            for (int i = ranges.Count - 1; i >= 0; i--) //really last one.
            {
                TXlsCellRange r = ranges[i];
                if (r.HasRow(row) && r.HasCol(col))
                {
                    a = i;
                    return true;
                }
            }
            a = -1;
            return false;
        }

        /// <summary>
        /// Can this cell span other cells?
        /// </summary>
        internal bool PrintTokenList(int row, int col)
        {
            int i;
            return PushInstance(row, col, out i);
        }

        /// <summary>
        /// row2 and col2 are exclusive ends; row=3 and row2=6 add a range covering rows 3 to 5.
        /// </summary>
        internal void ReadAppendLock(int row, int col, int row2, int col2)
        {
            ranges.Add(new TXlsCellRange(row, col, row2 - 1, col2 - 1));
        }

        /// <summary>
        /// Drops each range that ends above the given row; iterating backwards keeps RemoveAt from
        /// shifting entries not yet checked.
        /// </summary>
        internal void OnPreVisiting(int row)
        {
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                if (ranges[i].Bottom < row)
                {
                    ranges.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Indexes match those from PushInstance only until OnPreVisiting removes a range.
        /// </summary>
        internal TXlsCellRange this[int index] => ranges[index];
    }

    /// <summary>
    /// Owns a 1 by 1 canvas at the image DPI, with its string format created, plus a font cache,
    /// both exposed for measuring.
    /// </summary>
    internal class TMeasuringCanvas : IDisposable
    {
        #region Private variables
        public readonly InputModel FontCache;
        private readonly TUIGraphicsCreator graphicsCreator;
        public readonly IFlxGraphics Canvas;
        #endregion

        #region Constructors

        internal TMeasuringCanvas()
        {
            FontCache = new InputModel();
            graphicsCreator = TUIGraphicsCreator.Create(FlxConsts.DpiForImages, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
            Canvas = graphicsCreator.GetCanvas();
            Canvas.CreateSFormat();
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// The string format is destroyed before the graphics creator that supplied the canvas is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            Canvas.DestroySFormat();
            graphicsCreator.Dispose();
            FontCache.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
