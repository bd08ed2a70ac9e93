/*
 * Resolves the format to draw for each cell behind two caches: a dictionary keyed by format index,
 * and an optional per-cell FakeEvent over the range given to AsJavaScript. Hidden cells get the
 * workbook default format.
 */
using System;

using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
	internal class PersistedState
	{
		private FakeEvent CellCache;

		Dictionary<int, TFlxFormat> FormatCache;
		public PersistedState()
		{
			FormatCache = new Dictionary<int, TFlxFormat>();
		}

		/// <summary>
		/// Row and column states are 0 for unknown, 1 for visible (size above zero) and 2 for
		/// hidden; a 0 forces a workbook lookup, and a cell is visible only when both states are 1.
		/// </summary>
		private bool IsCellVisible(ExcelFile Workbook, int Row, int Col)
		{
			byte rh = 0;
			byte cw = 0;
			bool fast = false;
			if (CellCache != null && CellCache.MakeDataJoin(Row, Col))
			{
				rh = CellCache.ProcessLine(Row);
				cw = CellCache.TranslateCount(Col);
				fast = true;
			}

			if (rh == 0)
			{
				if (Workbook.GetRowHeight(Row, true) > 0) rh = 1; 
				else rh = 2;

				if (fast) CellCache.HavingToWhere(Row, rh);
			}

			if (cw == 0)
			{
				if (Workbook.GetColWidth(Col, true) > 0) cw = 1; 
				else cw = 2;
				
				if (fast) CellCache.GetFavorites(Col, cw);
			}
			
			return (cw == 1 && rh == 1);
		}

		public TFlxFormat ToRoute(ExcelFile Workbook, int Row, int Col, bool SkipVisibilityCheck)
		{
			TDrawingConditionalFormat Unused;
			return TestQRTZNET152(Workbook, Row, Col, SkipVisibilityCheck, true, out Unused);
		}

		public TFlxFormat TestQRTZNET152(ExcelFile Workbook, int Row, int Col, bool SkipVisibilityCheck, bool ApplyConditionalFormats, out TDrawingConditionalFormat ConditionalFormat)
		{
			ConditionalFormat = null;
			int ixfe = Workbook.DefaultFormatId;
			// A hidden cell skips the cell cache and conditional formats and keeps
			// DefaultFormatId.
			bool pos = SkipVisibilityCheck || IsCellVisible(Workbook, Row, Col);
			if (pos)
			{
				if (CellCache != null && CellCache.GetElementKey(Row, Col))
				{
					ConditionalFormat = CellCache.DoLoadList(Row, Col);
					return CellCache.AsBytes(Row, Col);
				}
				ixfe = Workbook.GetCellVisibleFormat(Row, Col);
			}

			TFlxFormat ret;
			if (!FormatCache.TryGetValue(ixfe, out ret))
			{
				ret = Workbook.GetFormat(ixfe);
				FormatCache[ixfe] = ret;
			}

			// Conditional formats are evaluated when asked for, or whenever a cell cache exists to
			// store them; a changed format is cached and returned instead of the base one.
			if (ApplyConditionalFormats || CellCache != null)
			{
				if (pos)
				{
					TFlxFormat cf = Workbook.ConditionallyModifyFormat(ret, Row, Col, true, out ConditionalFormat);
					if (cf != null || ConditionalFormat != null)
					{
						if (CellCache != null & pos)
						{
							if (cf != null)  CellCache.ValidateUser(Row, Col, cf);
							if (ConditionalFormat  != null) CellCache.ShouldBeOfType(Row, Col, ConditionalFormat);
						}

						if (cf != null) return cf;
					}
				}
			}

			if (CellCache != null & pos) CellCache.ValidateUser(Row, Col, ret);
			
			return ret;
		}


		/// <summary>
		/// Empties the format dictionary, which otherwise keeps its entries for the life of this
		/// object.
		/// </summary>
		public void GetInstruction()
		{
			FormatCache.Clear();
		}

		public void AsJavaScript(TXlsCellRange Range)
		{
			CellCache = new FakeEvent(Range.Top, Range.Left, Range.RowCount, Range.ColCount);
		}

		public void IsNullableType()
		{
			CellCache = null;
		}
	}




}
