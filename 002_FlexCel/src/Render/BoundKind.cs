/*
 * Works out the format each cell should be drawn with, and can reuse results inside a rectangular
 * working range. BoundKind is the entry point. GetSpans8 checks whether the cell's row and column
 * are visible, reads the cell's format index, turns that index into a TFlxFormat through a
 * dictionary, and applies conditional formatting. While IsEvaluator has installed a FailFastLogger
 * grid, the visibility flags, final formats and conditional formats of cells inside that grid are
 * stored and reused; WriteDateTime drops the grid. The index dictionary lives on its own until
 * FromObjectRaw clears it.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Dense per-cell store over a fixed window anchored at firstRow/firstCol; every accessor turns
    /// sheet coordinates into array offsets by subtraction.
    /// </summary>
    internal class FailFastLogger
    {
        private readonly TFlxFormat[,] formats;
        /// <summary>
        /// Allocated on the first conditional format stored, so a window that never receives one
        /// never allocates this second grid.
        /// </summary>
        private TDrawingConditionalFormat[,] conditionalFormats;
        private readonly int firstRow;
        private readonly int firstCol;
        private readonly int rowCount;
        private readonly int colCount;

        /// <summary>
        /// Flags as BoundKind uses them: 0 means not looked up yet, 1 visible, 2 hidden; new arrays
        /// start all 0.
        /// </summary>
        private readonly byte[] rowVisibility;
        private readonly byte[] colVisibility;

        internal FailFastLogger(int top, int left, int rows, int cols)
        {
            firstRow = top;
            firstCol = left;
            // The window is one larger than the counts passed: with top 5 and rows 3, rows 5
            // through 8 are inside.
            rowCount = rows + 1;
            colCount = cols + 1;
            formats = new TFlxFormat[rowCount, colCount];
            conditionalFormats = null;

            rowVisibility = new byte[rowCount];
            colVisibility = new byte[colCount];
        }

        internal bool GetNextHi(int row, int col)
        {
            // Upper bounds are exclusive over the enlarged size; this is the gate callers use
            // before the unchecked accessors below.
            return row >= firstRow && row < firstRow + rowCount && col >= firstCol && col < firstCol + colCount;
        }

        internal bool SetDropDups(int row, int col)
        {
            // True only for a cell inside the window that already has a stored format; a null slot
            // means not computed yet.
            return GetNextHi(row, col) && formats[row - firstRow, col - firstCol] != null;
        }

        internal void AddResult(int row, int col, TFlxFormat format)
        {
            // Writes outside the window are ignored rather than thrown.
            if (!GetNextHi(row, col)) return;
            formats[row - firstRow, col - firstCol] = format;
        }

        internal void AssertAreEqual(int row, int col, TDrawingConditionalFormat conditionalFormat)
        {
            if (!GetNextHi(row, col)) return;
            if (conditionalFormats == null) conditionalFormats = new TDrawingConditionalFormat[rowCount, colCount];
            conditionalFormats[row - firstRow, col - firstCol] = conditionalFormat;
        }

        internal TFlxFormat TheLastRoute(int row, int col)
        {
            // No bounds check: callers must first confirm the cell with GetNextHi or SetDropDups,
            // or the array index throws.
            return formats[row - firstRow, col - firstCol];
        }

        internal TDrawingConditionalFormat ParseSnippet(int row, int col)
        {
            // Null when no conditional format was ever stored for this window.
            if (conditionalFormats == null) return null;
            return conditionalFormats[row - firstRow, col - firstCol];
        }

        internal byte PrintNode(int row)
        {
            return rowVisibility[row - firstRow];
        }

        internal byte ToDictionaries(int col)
        {
            return colVisibility[col - firstCol];
        }

        /// <summary>
        /// Like the getters, these setters index without checking; BoundKind calls them only after
        /// GetNextHi succeeded.
        /// </summary>
        internal void GetJMCStatus(int row, byte value)
        {
            rowVisibility[row - firstRow] = value;
        }

        internal void EvaluateTest2(int col, byte value)
        {
            colVisibility[col - firstCol] = value;
        }
    }

    /// <summary>
    /// Answers format and hidden-state queries, consulting the optional window cache before asking
    /// ExcelFile.
    /// </summary>
    internal class BoundKind
    {
        private FailFastLogger cache;
        /// <summary>
        /// Maps a format index to its TFlxFormat so GetFormat runs once per distinct index; unlike
        /// the window grid it is not tied to a range.
        /// </summary>
        private readonly Dictionary<int, TFlxFormat> formatCache;

        public BoundKind() //parameterless constructor is better for web.
        {
            formatCache = new Dictionary<int, TFlxFormat>();
        }


        #region the lookups go here
        private bool IsCellVisible(ExcelFile excelFile, int row, int col)
        {

            byte lookupRow = 0;
            byte lookupCol = 0;
            bool val = false;
            // val records that the cell is inside the window, so freshly computed flags can be
            // written back; outside the window every call asks ExcelFile again.
            if (cache != null && cache.GetNextHi(row, col))
            {
                lookupRow = cache.PrintNode(row);
                lookupCol = cache.ToDictionaries(col);
                val = true;
            }

            if (lookupRow == 0)
            {
                // A row counts as visible only with a positive height; the 0 flag is replaced by 1
                // or 2 so the next call skips this lookup.
                if (excelFile.GetRowHeight(row, true) > 0) lookupRow = 1; else lookupRow = 2;
                if (val) cache.GetJMCStatus(row, lookupRow);
            }

            if (lookupCol == 0)
            {
                if (excelFile.GetColWidth(col, true) > 0) lookupCol = 1; else lookupCol = 2;
                if (val) cache.EvaluateTest2(col, lookupCol);
            }

            // Visible only when both the row flag and the column flag are 1.
            return (lookupCol == 1 && lookupRow == 1);
        }

        public TFlxFormat FindOnPath(ExcelFile excelFile, int row, int col, bool forceVisible)
        {
            TDrawingConditionalFormat Dummy;
            return GetSpans8(excelFile, row, col, forceVisible, true, out Dummy);
        }

        public bool AssertPoint(ExcelFile excelFile, int row, int col)
        {
            bool rowHidden; bool colHidden;
            GetHiddenState(excelFile, row, col, out rowHidden, out colHidden);
            return rowHidden;
        }

        public bool EvaluateAll(ExcelFile excelFile, int row, int col)
        {
            bool rowHidden; bool colHidden;
            GetHiddenState(excelFile, row, col, out rowHidden, out colHidden);
            return colHidden;
        }

        private void GetHiddenState(ExcelFile excelFile, int row, int col, out bool rowHidden, out bool colHidden)
        {
            // Indices below 1 are reported as hidden in both directions without touching the
            // cache.
            if (row < 1 || col < 1)
            {
                colHidden = true; rowHidden = true; return;
            }

            byte lookupRow = 0;
            byte lookupCol = 0;
            bool val = false;
            if (cache != null && cache.GetNextHi(row, col))
            {
                lookupRow = cache.PrintNode(row);
                lookupCol = cache.ToDictionaries(col);
                val = true;
            }

            if (lookupRow == 0)
            {
                if (excelFile.GetRowHeight(row, true) > 0) lookupRow = 1; else lookupRow = 2;
                if (val) cache.GetJMCStatus(row, lookupRow);
            }

            if (lookupCol == 0)
            {
                if (excelFile.GetColWidth(col, true) > 0) lookupCol = 1; else lookupCol = 2;
                if (val) cache.EvaluateTest2(col, lookupCol);
            }

            // Same lookup as IsCellVisible, but each direction is reported separately; any flag
            // other than 1 counts as hidden.
            colHidden = lookupCol != 1;
            rowHidden = lookupRow != 1;
        }
        #endregion

        #region Get


        ///<summary>
        ///Returns the format for a cell, including conditional formats.
        ///</summary>
        ///<param name="excelFile">The <see cref="ExcelFile"/> with the cell.</param>
        ///<param name="row">Cell's row.</param>
        ///<param name="col">Cell's column.</param>
        ///<param name="forceVisible">If true, the cell format is read even when its row or column is hidden.</param>
        ///<param name="applyConditionalFormats">Whether to apply conditional formats when no cache is active.</param>
        ///<param name="conditionalFormat">The drawing conditional format that applies to the cell, or null.</param>
        public TFlxFormat GetSpans8(ExcelFile excelFile, int row, int col, bool forceVisible, bool applyConditionalFormats, out TDrawingConditionalFormat conditionalFormat)
        {
            conditionalFormat = null;
            // Hidden cells keep this default index, so they get the default format and no
            // conditional formatting.
            int formatIndex = excelFile.DefaultFormatId;
            // With forceVisible the visibility lookup is skipped entirely, so this call stores no
            // flags.
            bool visible = forceVisible || IsCellVisible(excelFile, row, col);
            if (visible)
            {
                // A hit returns the final format stored earlier, which already includes any
                // conditional change, together with its conditional format.
                if (cache != null && cache.SetDropDups(row, col))
                {
                    conditionalFormat = cache.ParseSnippet(row, col);
                    return cache.TheLastRoute(row, col);
                }

                formatIndex = excelFile.GetCellVisibleFormat(row, col);
            }


            TFlxFormat format;
            if (!formatCache.TryGetValue(formatIndex, out format))
            {
                format = excelFile.GetFormat(formatIndex); formatCache[formatIndex] = format;
            }

            // While a cache is active, conditional formats are evaluated whatever
            // applyConditionalFormats says, so cached entries are complete.
            if ((applyConditionalFormats || cache != null) && visible)
            {
                TFlxFormat ModifiedFormat = excelFile.ConditionallyModifyFormat(format, row,
                col, true, out conditionalFormat);
                // Example: a rule that changes the fill yields ModifiedFormat, which is cached and
                // returned; a rule giving only a drawing conditional format keeps the base format,
                // which is cached below.
                if (ModifiedFormat != null || conditionalFormat != null)
                {
                    if (cache != null)
                    {
                        if (ModifiedFormat != null)
                            cache.AddResult(row, col, ModifiedFormat);
                        if (conditionalFormat != null)
                            cache.AssertAreEqual(row, col, conditionalFormat);
                    }
                    if (ModifiedFormat != null) return ModifiedFormat;
                }
            }

            // Hidden cells are not stored, so a later forceVisible call for them still reads the
            // cell's real format.
            if (cache != null & visible) cache.AddResult(row, col, format);
            return format;
        }

        ///<summary>
        ///Clears the cached formats.
        ///</summary>
        public void FromObjectRaw()
        {
            // Only the index dictionary is cleared; the window grid stays until WriteDateTime or a
            // new IsEvaluator call.
            formatCache.Clear();
        }

        ///<summary>
        ///Enables the format cache for the cells inside <paramref name="workingRange"/>.
        ///</summary>
        public void IsEvaluator(TXlsCellRange workingRange)
        {
            // Replaces any previous grid, so formats and visibility flags cached for earlier cells
            // are discarded.
            cache = new FailFastLogger(workingRange.Top, workingRange.Left, workingRange.RowCount, workingRange.ColCount);
        }

        ///<summary>
        ///Disables the conditional formatting cache.
        ///</summary>
        public void WriteDateTime()
        {
            cache = null;

        }
        #endregion




    }
}
