/*
 * Resolves the format a renderer should use for one cell, checking whether the cell's row and
 * column are visible and applying conditional formatting. Formats read from the workbook are kept
 * by format id in FormatCache until UpdateCache clears it. ImportsClause creates an optional
 * CellCache for a range, which stores row and column visibility and the final format of each
 * visible cell. HasBookmark removes that cache, after which each call asks the workbook again.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Render
{
    class AbortException
    {
        public AbortException()
        {
FormatCache = new System.Collections.Generic.Dictionary<int, FlexCel.Core.TFlxFormat>();
        }
        private bool IsCellVisible(FlexCel.Core.ExcelFile xls, int row, int col)
        {
// States use 0 for not yet known, 1 for visible (size above zero) and 2 for hidden. Only the cache
// can supply a nonzero value before the size checks below.
byte rowState = 0;
			byte colState = 0;
			bool useCache = false;

			if (CellCache != null && CellCache.GetLabel(row, col))
			{
				rowState = CellCache.TakeShouldTake(row);
				colState = CellCache.GetTaskType(col);
				useCache = true;
			}

			if (rowState == 0)
			{
				int rowHeight = xls.GetRowHeight(row, true);
				if (rowHeight > 0){rowState = 1;}
				else
				{rowState = 2;}

				// The computed state is written back only for cells that CellCache accepts, so
				// later cells in the same row or column skip the size lookup.
				if (useCache)
				{
					CellCache.OnEndWrite(row, rowState);
				}
			}

			if (colState == 0)
			{
				int colWidth = xls.GetColWidth(col, true);
				if (colWidth > 0)
				{
					colState = 1;
				}
				else
				{
					colState = 2;
				}

				if (useCache)
				{
					CellCache.SetTextEffects(col, colState);
				}
			}

			return (colState == (byte)1 && rowState == (byte)1);
        }
        public FlexCel.Core.TFlxFormat ApplyAttribute(FlexCel.Core.ExcelFile xls, int row, int col, bool ignoreVisibility)
        {
// Hidden cells get the workbook default format unless ignoreVisibility is set.
int formatId = xls.DefaultFormatId;
			bool visible = ignoreVisibility || IsCellVisible(xls, row, col);
			if (visible)
			{
				if (CellCache != null && CellCache.RequestErrored(row, col))
				{
					return CellCache.TryCombine(row, col);
				}
				formatId = xls.GetCellVisibleFormat(row, col);
			}
			TFlxFormat format;
			if (!FormatCache.TryGetValue(formatId, out format))
			{
				format = xls.GetFormat(formatId);
				FormatCache[formatId] = format;
			}

			if (visible)
			{
				FlexCel.Core.TFlxFormat conditionalFormat = xls.ConditionallyModifyFormat(format, row, col);
				if (conditionalFormat != null)
				{
					if (CellCache != null) {if (visible){CellCache.AsStream(row, col, conditionalFormat);}}
					return conditionalFormat;
				}
			}

			// Only visible cells are stored in CellCache, and the format stored is the one
			// returned.
			if (CellCache != null) {if (visible){CellCache.AsStream(row, col, format);}}

			return format;
        }
        public void UpdateCache()
        {
FormatCache.Clear();
        }
        public void ImportsClause(FlexCel.Core.TXlsCellRange range)
        {
CellCache = new NamespaceEntry(range.Top, range.Left, range.RowCount, range.ColCount);
        }
        public void HasBookmark()
        {
CellCache = null;
        }
        private NamespaceEntry CellCache;
		
		private System.Collections.Generic.Dictionary<int, FlexCel.Core.TFlxFormat> FormatCache;
    }
}
