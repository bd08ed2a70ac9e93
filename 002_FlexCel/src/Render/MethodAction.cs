/*
 * Resolves the format to draw for a worksheet cell and whether the cell's row or column is hidden,
 * reading row heights, column widths and formats from an ExcelFile. Formats are cached by id in a
 * dictionary that lasts until ShareLink clears it. Between GetSection and CheckIn, an InsertedNode
 * built for a cell range also keeps per-row and per-column visibility codes and per-cell results,
 * so repeated calls inside that range skip the workbook lookups.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class MethodAction
	{
		/// <summary>
		/// Null unless GetSection was called; CheckIn sets it back to null.
		/// </summary>
		private InsertedNode needCellVisibility;
		/// <summary>
		/// Maps a format id to its format. Entries are never evicted, only emptied by ShareLink, so
		/// it must be cleared when the workbook's formats may have changed.
		/// </summary>
		private readonly Dictionary<int, TFlxFormat> InactiveCode;

		public MethodAction()
		{
			InactiveCode = new Dictionary<int, TFlxFormat>();
		}

		#region Private Methods
		/// <summary>
		/// Visibility codes are 0 for not yet known, 1 for visible and 2 for hidden. A row of
		/// height 0 gets code 2, so the cell counts as hidden even when its column is visible.
		/// </summary>
		private bool IsCellVisible(ExcelFile xls, int row, int col)
		{
			byte cellVisibility = 0;
			byte colVisibility = 0;
			bool isExpanding = false;

			// Only cells the node accepts read or store codes in it; any other cell is measured
			// again on every call.
			if (needCellVisibility != null && needCellVisibility.TheLastRoute(row, col))
			{
				cellVisibility = needCellVisibility.SetTypeface(row);
				colVisibility = needCellVisibility.HomogenizeEol(col);
				isExpanding = true;
			}

			if (cellVisibility == 0) 
			{
				if (xls.GetRowHeight(row, true) > 0) cellVisibility = 1;
				else cellVisibility = 2;
				if (isExpanding) needCellVisibility.OnFirstStart(row, cellVisibility);
			}

			if (colVisibility == 0) 
			{
				if (xls.GetColWidth(col, true) > 0) colVisibility = 1;
				else colVisibility = 2;
				if (isExpanding) needCellVisibility.CurriedLambda(col, colVisibility);
			}

			return colVisibility == 1 && cellVisibility == 1;
		}

		#endregion

		public TFlxFormat Start4(ExcelFile xls, int row, int col, bool forConditionalFmt)
		{
			TDrawingConditionalFormat c;
			return GetTextLine(xls, row, col, forConditionalFmt, true, out c);
		}

		/// <summary>
		/// Rows or columns numbered below 1 always report as hidden.
		/// </summary>
		public bool WaitForPause(ExcelFile xls, int row, int col)
		{
			bool isColHidden;
			bool isRowHidden;
			GetHiddenState(xls, row, col, out isRowHidden, out isColHidden);
			return isRowHidden;
		}

		public bool TimeSpanTest(ExcelFile xls, int row, int col)
		{
			bool isColHidden;
			bool isRowHidden;
			GetHiddenState(xls, row, col, out isRowHidden, out isColHidden);
			return isColHidden;
		}

		/// <summary>
		/// Runs the same visibility check as IsCellVisible but reports row and column separately.
		/// The early return for row or col below 1 stores nothing in the node.
		/// </summary>
		private void GetHiddenState(ExcelFile xls, int row, int col, out bool isRowHidden, out bool isColHidden)
		{
			if (row < 1 || col < 1)
			{
				isColHidden = true;
				isRowHidden = true;
				return;
			}
			byte cellVisibility = 0;
			byte colVisibility = 0;
			bool isExpanding = false;

			if (needCellVisibility != null && needCellVisibility.TheLastRoute(row, col))
			{
				cellVisibility = needCellVisibility.SetTypeface(row);
				colVisibility = needCellVisibility.HomogenizeEol(col);
				isExpanding = true;
			}

			if (cellVisibility == 0) 
			{
				if (xls.GetRowHeight(row, true) > 0) cellVisibility = 1;
				else cellVisibility = 2;
				if (isExpanding) needCellVisibility.OnFirstStart(row, cellVisibility);
			}

			if (colVisibility == 0) 
			{
				if (xls.GetColWidth(col, true) > 0) colVisibility = 1;
				else colVisibility = 2;
				if (isExpanding) needCellVisibility.CurriedLambda(col, colVisibility);
			}

			isColHidden = colVisibility != 1;
			isRowHidden = cellVisibility != 1;

		}

		/// <summary>
		/// With forConditionalFmt false, a hidden cell gets the workbook's default format rather
		/// than its own. A result already stored in the node is returned as is, with its stored
		/// conditional format in resultingEvalFmt.
		/// </summary>
		public TFlxFormat GetTextLine(ExcelFile xls, int row, int col, bool forConditionalFmt, bool forDisplay,  out TDrawingConditionalFormat resultingEvalFmt)
		{
			resultingEvalFmt = null;
			int formatId = xls.DefaultFormatId;

			bool hasConditionalFormatting = forConditionalFmt || IsCellVisible(xls, row, col);
			if (hasConditionalFormatting)
			{
				if (needCellVisibility != null && needCellVisibility.TryJoin(row, col))
				{
					resultingEvalFmt = needCellVisibility.AsMapKeys(row, col);
					return needCellVisibility.CreateWith(row, col);
				}
				formatId = xls.GetCellVisibleFormat(row, col);
			}

			TFlxFormat result;
			// On a miss, the format is read from the workbook once and kept for later calls.
			if (!InactiveCode.TryGetValue(formatId, out result))
			{
				result = xls.GetFormat(formatId);
				InactiveCode[formatId] = result;
			}

			// Conditional formats are evaluated when displaying, or when a node exists to store
			// the results.
			if (forDisplay || needCellVisibility != null)
			{
				if (hasConditionalFormatting)
				{
					TFlxFormat resultEvalutated = xls.ConditionallyModifyFormat(result, row, col, true, out resultingEvalFmt);
					// An evaluated format is stored and returned. Otherwise the base format is
					// stored by the block below.
					if (resultEvalutated != null || resultingEvalFmt != null)
					{
						if (needCellVisibility != null)
						{
							if (resultEvalutated != null) { needCellVisibility.IndexerAccess(row, col, resultEvalutated); }
							if (resultingEvalFmt != null) { needCellVisibility.ReadFlood(row, col, resultingEvalFmt); }
						}
						if (resultEvalutated != null)
						{
							return resultEvalutated;
						}
					}
				}
			}
			if (needCellVisibility != null & hasConditionalFormatting)
			{
				needCellVisibility.IndexerAccess(row, col, result);
			}
			return result;
		}

		#region Cache
		public void ShareLink()
		{
			InactiveCode.Clear();
		}

		/// <summary>
		/// Replaces any earlier node, discarding its stored codes and results.
		/// </summary>
		public void GetSection(TXlsCellRange visibleRange)
		{
			needCellVisibility = new InsertedNode(visibleRange.Top, visibleRange.Left, visibleRange.RowCount, visibleRange.ColCount);
		}

		public void CheckIn()
		{
			needCellVisibility = null;
		}
		#endregion

	}

}
