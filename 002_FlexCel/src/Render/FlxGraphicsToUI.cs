/*
 * Helpers for turning a sheet's cells into drawing input. SensorInfo gives the size factor and
 * baseline offset for subscript and superscript text. FetchRequest finds the format used to draw a
 * cell: it memoizes formats by id, checks whether the cell is visible, and can apply conditional
 * formats. While a range is set by GetCallee, it also stores results in a CacheDecorator window.
 * UpdatesSample keeps a list of cell ranges that can be searched and pruned row by row. TFChunk
 * owns a text type and its builder, and Dispose releases them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Core.Properties;




#pragma warning disable 1591

namespace FlexCel.Render
{
    internal struct SensorInfo
    {
        internal double Prelude;
        internal double Modifier;

        internal SensorInfo(TFlxFontStyles fontStyles)
        {
            // Subscript is checked first, so it wins when both bits are set; both shrink text to
            // two thirds of its size.
            if ((fontStyles & TFlxFontStyles.Subscript) != 0) { Prelude = 2.0 / 3.0; Modifier = 8; }
            else if ((fontStyles & TFlxFontStyles.Superscript) != 0) { Prelude = 2.0 / 3.0; Modifier = -3.0 * 0.5; }
            else { Prelude = 1.0; Modifier = 0.0; }
        }

        internal double RewindStream(MvxConsoleView bsonWriter, TUIFont font)
        {
            // The offset is the measured height divided by Modifier: a height of 12 gives 1.5 for
            // subscript (12 / 8) and -8 for superscript (12 / -1.5); plain text returns 0 without
            // dividing.
            if (Modifier != 0) return bsonWriter.ProcessAllFor(CecilLoader.CanSetText, font, null).Height / Modifier;
            return 0;
        }
    }

    internal class LeafBitfield: IComparer<TShapeProperties>
    {
        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            // Orders shapes only by MarkerColor, so shapes with equal colors compare as 0.
            return x.MarkerColor.CompareTo(y.MarkerColor);
        }
    }

    internal class CacheDecorator
    {
        readonly TFlxFormat[,] Filtered;
        private TDrawingConditionalFormat[,] m_ConditionalFormat;
        private readonly int RowStart;
        private readonly int ColStart;
        private readonly int Rows;
        private readonly int Cols;
        private readonly byte[] RowsVisible;
        private readonly byte[] ColsVisible;
        internal CacheDecorator(int rowStart, int colStart, int rowCount, int colCount)
        {
            RowStart = rowStart;
            ColStart = colStart;
            // One extra row and column are allocated, so rowStart 5 with rowCount 3 covers rows 5
            // to 8.
            Rows = rowCount + 1;
            Cols = colCount + 1;
            Filtered = new TFlxFormat[Rows, Cols];
            m_ConditionalFormat = null;
            RowsVisible = new byte[Rows];
            ColsVisible = new byte[Cols];
        }

        internal bool InRange(int row, int col)
        {
            return row >= RowStart && row < RowStart + Rows && col >= ColStart && col < ColStart + Cols;
        }

        internal bool Is(int row, int col)
        {
            return InRange(row, col) && Filtered[row - RowStart, col - ColStart] != null;
        }

        internal void SetCachedStyle(int row, int col, TFlxFormat cellFormat)
        {
            if (!InRange(row, col)) return;
            Filtered[row - RowStart, col - ColStart] = cellFormat;
        }

        internal void SetConditionalFormat(int row, int col, TDrawingConditionalFormat conditionalFormat)
        {
            if (!InRange(row, col)) return;
            // The conditional array is created on the first write, so windows without conditional
            // formats never allocate it.
            if (m_ConditionalFormat == null) m_ConditionalFormat = new TDrawingConditionalFormat[Rows, Cols];
            m_ConditionalFormat[row - RowStart, col - ColStart] = conditionalFormat;
        }

        internal TFlxFormat GetCachedStyle(int row, int col)
        {
            // The getters and setters below do not check the range; callers must test InRange
            // first, or the array index throws IndexOutOfRangeException.
            return Filtered[row - RowStart, col - ColStart];
        }

        internal TDrawingConditionalFormat GetConditionalFormat(int row, int col)
        {
            if (m_ConditionalFormat == null) return null;
            return m_ConditionalFormat[row - RowStart, col - ColStart];
        }

        internal byte GetRowVisibility(int row)
        {
            // Visibility bytes: 0 means not yet known, 1 visible, 2 hidden, as written by
            // FetchRequest.IsVisible.
            return RowsVisible[row - RowStart];
        }

        internal byte GetColVisibility(int col)
        {
            return ColsVisible[col - ColStart];
        
        }
        internal void SetRowVisibility(int row, byte visibility)
        {
            RowsVisible[row - RowStart] = visibility;
        }

        internal void SetColVisibility(int col, byte visibility)
        {
            ColsVisible[col - ColStart] = visibility;
        }
    }

    internal class FetchRequest
    {
        private CacheDecorator Cache;
        private readonly Dictionary<int, TFlxFormat> FRows;

        public FetchRequest()
        {
            FRows = new Dictionary<int, TFlxFormat>();
        }

        private bool IsVisible(ExcelFile xls, int row, int col)
        {
            byte rowVis = 0;
            byte colVis = 0;
            bool cacheExists = false;
            if (Cache != null && Cache.InRange(row, col))
            {
                rowVis = Cache.GetRowVisibility(row);
                colVis = Cache.GetColVisibility(col);
                cacheExists = true;
            }
            // A row counts as visible when its height is above 0; the result is cached only inside
            // the window, so cells outside it are checked again on every call.
            if (rowVis == 0)
            {
                if (xls.GetRowHeight(row, true) > 0) rowVis = 1; else rowVis = 2;
                if (cacheExists) Cache.SetRowVisibility(row, rowVis);
            }
            if (colVis == 0)
            {
                if (xls.GetColWidth(col, true) > 0) colVis = 1; else colVis = 2;
                if (cacheExists) Cache.SetColVisibility(col, colVis);
            }
            return rowVis == 1 && colVis == 1;

        }

        public TFlxFormat GetLambda(ExcelFile xls, int row, int col, bool forceVisible)
        {
            TDrawingConditionalFormat cf;
            return AddDefinition(xls, row, col, forceVisible, true, out cf);
        }

        public TFlxFormat AddDefinition(ExcelFile xls, int row, int col, bool forceVisible, bool applyConditionalFormat, out TDrawingConditionalFormat conditionalFormat)
        {
            conditionalFormat = null;
            int formatid = xls.DefaultFormatId;

            // forceVisible skips both size checks, so hidden cells still get their own format.
            bool isVisible = forceVisible || IsVisible(xls, row, col);
            if (isVisible)
            {
                // A cached style is returned together with its cached conditional format, and no
                // further lookups are done.
                if (Cache != null && Cache.Is(row, col))
                {
                    conditionalFormat = Cache.GetConditionalFormat(row, col);
                    return Cache.GetCachedStyle(row, col);
                }
                // Only visible cells read their own format id; hidden cells keep DefaultFormatId.
                formatid = xls.GetCellVisibleFormat(row, col);
            }

            TFlxFormat cellFormat;
            // Formats are memoized by id, so many cells that share an id call GetFormat once until
            // GetMock clears the dictionary.
            if (!FRows.TryGetValue(formatid, out cellFormat))
            {
                cellFormat = xls.GetFormat(formatid);
                FRows[formatid] = cellFormat;
            }

            // When a cache exists, conditional formats are applied even if applyConditionalFormat
            // is false, but only for visible cells.
            if (applyConditionalFormat || Cache != null)
            {
                if (isVisible)
                {
                    TFlxFormat fmt = xls.ConditionallyModifyFormat(cellFormat, row, col, true, out conditionalFormat);
                    if (fmt != null || conditionalFormat != null)
                    {
                        if (Cache != null)
                        {
                            if (fmt != null) Cache.SetCachedStyle(row, col, fmt);
                            if (conditionalFormat != null) Cache.SetConditionalFormat(row, col, conditionalFormat);
                        }
                        // If only a conditional format is returned and no new style, the code goes
                        // on and caches the base format below.
                        if (fmt != null) return fmt;
                    }
                }
            }

            if (Cache != null && isVisible) Cache.SetCachedStyle(row, col, cellFormat);
            return cellFormat;
        }

        public void GetMock()
        {
            FRows.Clear();
        }

        public void GetCallee(TXlsCellRange range)
        {
            // The window matches the given range; from now on AddDefinition and IsVisible read and
            // fill it.
            Cache = new CacheDecorator(range.Top, range.Left, range.RowCount, range.ColCount);
        }

        public void CachedVarName()
        {
            // Drops the window, so later lookups skip all cell caching, while the format-id
            // dictionary stays.
            Cache = null;
        }
    }

    internal class UpdatesSample
    {
        readonly List<TXlsCellRange> FList;

        internal UpdatesSample()
        {
            FList = new List<TXlsCellRange>();
        }

        internal bool IsApplicable(int row, int col, out int pos)
        {
            // Searches from the newest range back, so pos is the index of the most recently added
            // range that holds the cell.
            for (int i = FList.Count - 1; i >= 0; i--)
            {
                TXlsCellRange r = FList[i];
                if (r.HasRow(row) && r.HasCol(col))
                {
                    pos=i;
                    return true;
                }
            }
            pos = -1;
            return false;
        }

        internal bool ProcessOne(int row, int col)
        {
            int pos;
            return IsApplicable(row, col, out pos);
        }

        internal void TestAndWithAll(int top, int left, int bottom, int right)
        {
            // bottom and right are exclusive and are stored inclusive: (1, 1, 3, 4) covers rows
            // 1–2 and columns 1–3.
            FList.Add(new TXlsCellRange(top,left, bottom - 1, right - 1));
        }

        internal void TestExec(int row)
        {
            for(int i = FList.Count - 1; i >= 0; i--)
            {
                // Removes ranges that end above row; looping backward keeps RemoveAt from skipping
                // the next item.
                if (FList[i].Bottom < row) FList.RemoveAt(i);
            }
        }

        internal TXlsCellRange this[int index]
        {
            get
            {
                return FList[index];
            }
        }
    }

    internal class TFChunk: IDisposable 
    {
        public readonly SetOperation CoFact;
        readonly TextType FFont;
        public readonly MvxConsoleView Fmt;

        internal TFChunk()
        {
            CoFact = new SetOperation();
            FFont = TextType.TestMapDouble(FlxConsts.BodyBlock, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
            Fmt = FFont.CreateBuilder();
            // TestDays is called once when the builder is made, and Dispose pairs it with
            // LengthShouldBe.
            Fmt.TestDays();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Fmt is finished first, before FFont, which created it, is disposed.
            Fmt.LengthShouldBe();
            FFont.Dispose();
            CoFact.Dispose();

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
