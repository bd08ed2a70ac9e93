/*
 * Works out the format a renderer should use for a cell, accounting for hidden rows and columns
 * and for conditional formats, and caches the results at two levels. StageEntry always keeps a
 * dictionary from format id to format. After CreateFastCache it also holds a PrepareInfo grid over
 * one cell range, which remembers each cell's final format and conditional format and whether each
 * row and column is visible. Cells outside that grid are recomputed on every call, and
 * FreeFastCache and FreeFormatCache drop the two caches.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class PrepareInfo
    {
        private readonly TFlxFormat[,] Cache;
        /// <summary>
        /// Allocated only on the first AddCachedCF; until then GetCachedCF returns null for every
        /// cell.
        /// </summary>
        private TDrawingConditionalFormat[,] CFCache;

        private readonly int MinCol;
        private readonly int MinRow;

        private readonly int RowCount;
        private readonly int ColCount;

        /// <summary>
        /// Each byte is 0 until it has been computed, then holds StageEntry's VisibleByte or
        /// HiddenByte.
        /// </summary>
        private readonly byte[] RowHeightByte;
        private readonly byte[] ColWidthByte;

        /// <summary>
        /// Each dimension gets one extra slot, so with minRow 5 and rowCount 10 the grid has 11
        /// rows and covers rows 5 to 15.
        /// </summary>
        internal PrepareInfo(int minRow, int minCol, int rowCount, int colCount)
        {
            this.MinRow = minRow;
            this.MinCol = minCol;
            RowCount = rowCount + 1;
            ColCount = colCount + 1;

            Cache = new TFlxFormat[RowCount, ColCount];
            CFCache = null;
            RowHeightByte = new byte[RowCount];
            ColWidthByte = new byte[ColCount];
        }

        internal bool InRange(int r, int c)
        {
            return r >= MinRow && r < MinRow + RowCount &&
                c >= MinCol && c < MinCol + ColCount;
        }
        
        /// <summary>
        /// A null entry means no format has been stored yet for that cell.
        /// </summary>
        internal bool IncacheRange(int r, int c)
        {
            return InRange(r, c) && Cache[r - MinRow, c - MinCol] != null;
        }

        internal void AddCachedFormat(int r, int c, TFlxFormat f)
        {
            if (!InRange(r, c)) return;
            Cache[r - MinRow, c - MinCol] = f;
        }

        internal void AddCachedCF(int r, int c, TDrawingConditionalFormat cf)
        {
            if (!InRange(r, c)) return;
            if (CFCache == null) CFCache = new TDrawingConditionalFormat[RowCount, ColCount];
            CFCache[r - MinRow, c - MinCol] = cf;
        }

        /// <summary>
        /// The getters and setters below do no range check; StageEntry calls them only after
        /// InRange or IncacheRange, and an index outside the grid throws IndexOutOfRangeException.
        /// </summary>
        internal TFlxFormat GetCachedFormat(int r, int c)
        {
            return Cache[r - MinRow, c - MinCol];
        }

        internal TDrawingConditionalFormat GetCachedCF(int r, int c)
        {
            if (CFCache == null) return null;
            return CFCache[r - MinRow, c - MinCol];
        }

        internal byte GetRowHeightByte(int r)
        {
            return RowHeightByte[r - MinRow];
        }

        internal byte GetColWidthByte(int c)
        {
            return ColWidthByte[c - MinCol];
        }

        internal void SetRowHeightByte(int r, byte b)
        {
            RowHeightByte[r - MinRow] = b;
        }

        internal void SetColWidthByte(int c, byte b)
        {
            ColWidthByte[c - MinCol] = b;
        }
    }

    internal class StageEntry
    {
        private PrepareInfo Cache;
		/// <summary>
		/// Each format id is fetched from xls.GetFormat once and reused until FreeFormatCache is
		/// called.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<int,TFlxFormat> FormatCache;

		public StageEntry()
		{
			FormatCache = new System.Collections.Generic.Dictionary<int,TFlxFormat>();
		}

        /// <summary>
        /// Visibility states stored in PrepareInfo, where 0 means not yet computed.
        /// </summary>
        private const byte VisibleByte = 1;
        private const byte HiddenByte = 2;

        /// <summary>
        /// A cell counts as visible only when both its row height and its column width are
        /// positive; the result is written back to the grid only for cells inside it.
        /// </summary>
        private bool CalcHiddenCellCache(ExcelFile xls, int r, int c)
        {
            byte row = 0;
            byte col = 0;
			bool hasCache = false;

            if (Cache != null && Cache.InRange(r,c))
            {
                row = Cache.GetRowHeightByte(r);
                col = Cache.GetColWidthByte(c);
                hasCache = true;
            }

            if (row == 0)
            {
                if (xls.GetRowHeight(r, true) > 0) row = VisibleByte; else row = HiddenByte;
                if (hasCache) Cache.SetRowHeightByte(r, row);
            }

            if (col == 0)
            {
                if (xls.GetColWidth(c, true) > 0) col = VisibleByte; else col = HiddenByte;
                if (hasCache) Cache.SetColWidthByte(c, col);
            }

            return col == VisibleByte && row == VisibleByte;
        }

	    /// <summary>
	    /// Always checks conditional formats and discards the conditional format result.
	    /// </summary>
	    public TFlxFormat GetCellVisibleFormat(ExcelFile xls, int r, int c, bool ignoreHidden)
	    {
	        TDrawingConditionalFormat cf;
	        return GetCellVisibleFormat(xls, r, c, ignoreHidden, true, out cf);
	    }

        public bool IsRowHidden(ExcelFile xls, int r, int c)
        {
            bool rowHidden, colHidden;
            CalcHiddenRowCol(xls, r, c, out rowHidden, out colHidden);
            return rowHidden;
        }

        public bool IsColHidden(ExcelFile xls, int r, int c)
        {
            bool rowHidden, colHidden;
            CalcHiddenRowCol(xls, r, c, out rowHidden, out colHidden);
            return colHidden;
        }

        private void CalcHiddenRowCol(ExcelFile xls, int r, int c, out bool rowHidden, out bool colHidden)
        {
            // Row or column numbers below 1 count as hidden in both directions, without touching
            // xls or the cache.
            if (r < 1 || c < 1)
            {
                colHidden = true;
                rowHidden = true;
                return;
            }

            byte row = 0;
            byte col = 0;
            bool hasCache = false;

            if (Cache != null && Cache.InRange(r, c))
            {
                row = Cache.GetRowHeightByte(r);
                col = Cache.GetColWidthByte(c);
                hasCache = true;
            }

            if (row == 0)
            {
                if (xls.GetRowHeight(r, true) > 0) row = VisibleByte; else row = HiddenByte;
                if (hasCache) Cache.SetRowHeightByte(r, row);
            }

            if (col == 0)
            {
                if (xls.GetColWidth(c, true) > 0) col = VisibleByte; else col = HiddenByte;
                if (hasCache) Cache.SetColWidthByte(c, col);
            }

            colHidden = col != VisibleByte;
            rowHidden = row != VisibleByte;
        }

        /// <summary>
        /// When ignoreHidden is false and the cell is hidden, the default format id is used, and
        /// neither the grid lookup nor conditional formatting runs. For example, a cell in a
        /// zero-height row gets the format for xls.DefaultFormatId.
        /// </summary>
        public TFlxFormat GetCellVisibleFormat(ExcelFile xls, int r, int c, bool ignoreHidden, bool checkConditionalFormats, out TDrawingConditionalFormat cf)
		{
		    cf = null;
		    int iFmt = xls.DefaultFormatId;

		    bool isVisible = ignoreHidden || CalcHiddenCellCache(xls, r, c);

		    if (isVisible)
			{
                // A filled grid entry returns the stored final format and conditional format
                // directly.
                if (Cache != null && Cache.IncacheRange(r, c))
                {
                    cf = Cache.GetCachedCF(r, c);
                    return Cache.GetCachedFormat(r, c);
                }

                iFmt = xls.GetCellVisibleFormat(r, c);
			}

		    TFlxFormat fmt;
		    if (!FormatCache.TryGetValue(iFmt, out fmt))
            {
                fmt = xls.GetFormat(iFmt);
                FormatCache[iFmt] = fmt;
            }

		    // Conditional formats are also applied whenever a grid exists, so every format the
		    // grid stores has already passed through ConditionallyModifyFormat.
		    if (checkConditionalFormats || Cache != null)
			{
				if (isVisible)
				{
				    TFlxFormat ret = xls.ConditionallyModifyFormat(fmt, r, c, true, out cf);
				    // If only cf is non-null, it is cached and the code falls through, so the
				    // plain fmt is returned and cached as the cell's format.
				    if (ret != null || cf != null)
				    {
				        if (Cache != null)
				        {
				            if (ret != null) Cache.AddCachedFormat(r, c, ret);
				            if (cf != null) Cache.AddCachedCF(r, c, cf);
				        }

				        if (ret != null)
				        {
				            return ret;
				        }
				    }
				}
			}

		    // Results for hidden cells are not stored, so a later call with ignoreHidden true
		    // still computes the cell's real format.
		    if (Cache != null && isVisible) Cache.AddCachedFormat(r, c, fmt);
		    return fmt;
		}


		public void FreeFormatCache()
		{
			FormatCache.Clear();
		}

		public void CreateFastCache(TXlsCellRange rangeToCache)
		{
			// Replaces any earlier grid and discards all of its cached entries.
			Cache = new PrepareInfo(rangeToCache.Top, rangeToCache.Left, rangeToCache.RowCount, rangeToCache.ColCount);
		}

		public void FreeFastCache()
		{
			Cache = null;
		}
	}
}
