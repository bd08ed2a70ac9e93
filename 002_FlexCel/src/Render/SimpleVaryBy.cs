using System.Collections.Generic;
using FlexCel.Core;
#if (WPF)
using System.Windows;
#endif

namespace FlexCel.Render
{
	internal class SimpleVaryBy
	{
		TChartStyleTables skipCompare; //used to skip cell comparison.

		Dictionary<int, TFlxFormat> cache;

		public SimpleVaryBy()
		{
			this.cache = new Dictionary<int, TFlxFormat>();
		}

		/// <summary>
		/// Check if the cell contents are visible.
		/// </summary>
		/// <remarks>This works on 1 based indexes.</remarks>
		private bool MinimumMaximum(ExcelFile xls, int row, int col)
		{
			byte rowState = 0;
			byte colState = 0;
			bool hasSkip = false;
			if (skipCompare != null && skipCompare.CopyFrom(row, col))
			{
				rowState = skipCompare.InitObj2(row);
				colState = skipCompare.DeleteFromSEL(col);
				hasSkip = true;
			}

			if (rowState == 0)
			{
				int rowHeight = xls.GetRowHeight(row, true);
				if (rowHeight > 0) rowState = 1;
				else rowState = 2;
				if (hasSkip) skipCompare.SetVisualLines(row, rowState);
			}

			if (colState == 0)
			{
				int colWidth = xls.GetColWidth(col, true);
				if (colWidth > 0) colState = 1;
				else colState = 2;
				if (hasSkip) skipCompare.TestCode(col, colState);
			}


			return colState == 1 && rowState == 1;

		}

		/// <summary>
		/// Gets a cell format to print the cell contents. identifying for visible/invisible cells.
		/// </summary>
		/// <remarks>Row and col are in 1 based indexes</remarks>
		public TFlxFormat BlogCodeSample(ExcelFile xls, int row, int col, bool forceVisible)
		{
			int formatId = xls.DefaultFormatId;
			bool visible = forceVisible || MinimumMaximum(xls, row, col);
			if (visible)
			{
				if (skipCompare != null && skipCompare.RemapMany(row, col))
					return skipCompare.OnProgramExit(row, col);

				formatId = xls.GetCellVisibleFormat(row, col);
			}

			TFlxFormat result;
			if (!cache.TryGetValue(formatId, out result))
			{
				result = xls.GetFormat(formatId);
				cache[formatId] = result;
			}

			if (visible)
			{
				var cf = xls.ConditionallyModifyFormat(result, row, col);
				if (cf != null)
				{
					if (skipCompare != null && visible) skipCompare.RepeatSimple(row, col, cf);
					return cf;
				}
			}


			if (skipCompare != null && visible) skipCompare.RepeatSimple(row, col, result);
			return result;
		}

		public void DoPurge()
		{
			cache.Clear();
		}

		public void TestNow(TXlsCellRange visibleCells)
		{
			this.skipCompare = new TChartStyleTables(visibleCells.Top, visibleCells.Left, visibleCells.RowCount, visibleCells.ColCount);
		}

		public void ClusterRecover()
		{
			skipCompare = null;
		}
	}
}
