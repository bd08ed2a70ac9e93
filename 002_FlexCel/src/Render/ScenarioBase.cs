/*
 * Resolves the format a cell is rendered with, using two caches. FormatCache maps format ids to
 * formats across calls. An optional range cache, set by DoResolve and dropped by AtomDollar2,
 * stores per-cell results and row and column visibility for one window. Hidden cells get the
 * default format unless IgnoreHidden is set.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ScenarioBase
	{
        AttrManyRegSym RangeCache;
        readonly Dictionary<int, TFlxFormat> FormatCache;

        public ScenarioBase()
		{
			FormatCache = new Dictionary<int, TFlxFormat>();
        } 

		private bool IsCellVisible(ExcelFile XlsFile, int Row, int Col)
		{
			// Visibility bytes use 0 for unknown, 1 for visible and 2 for hidden, so a zero read
			// from the cache triggers a lookup in the workbook.
			byte rAutoHide = 0;
			byte cAutoHide = 0;
			bool InCache = false;

			if(RangeCache != null && RangeCache.GetFreeMemory(Row, Col))
			{
				rAutoHide = RangeCache.UpdateOpacity(Row);
				cAutoHide = RangeCache.GetAtIndex(Col);
				InCache = true;
			}

			if (rAutoHide == 0)
			{
				if (XlsFile.GetRowHeight(Row, true) > 0)
					rAutoHide = 1;	//No AutoHide
				else
					rAutoHide = 2;	//AutoHide
				if (InCache) 
				{
					RangeCache.TestSave(Row, rAutoHide);
				}
			}

			if (cAutoHide == 0)
			{
				if (XlsFile.GetColWidth(Col, true) > 0)
					cAutoHide = 1;	//No AutoHide
				else
					cAutoHide = 2;	//AutoHide
				if (InCache)
				{
					RangeCache.SetIsAssigned(Col, cAutoHide);
				}
			}

			// A cell counts as visible only when both its row height and its column width are
			// positive.
			return cAutoHide == 1  && rAutoHide == 1;
		}

		public TFlxFormat AddMoreTask(ExcelFile XlsFile, int Row, int Col, bool IgnoreHidden)
		{
			TDrawingConditionalFormat hh;
			return AsSingleton(XlsFile, Row, Col, IgnoreHidden, true, out hh);
        }

		public TFlxFormat AsSingleton(ExcelFile XlsFile, int Row, int Col, bool IgnoreHidden, bool ApplyConditionalFormats, out TDrawingConditionalFormat DrawingFormat)
		{
			DrawingFormat = null;
			int xf = XlsFile.DefaultFormatId;
			// AutoHide is true when the cell's own format is used, either because hidden cells are
			// ignored or because the cell is visible.
			bool AutoHide = IgnoreHidden || IsCellVisible(XlsFile, Row, Col);
			if (AutoHide)
			{
				if (RangeCache != null && RangeCache.NDCTest(Row, Col))
				{
					DrawingFormat = RangeCache.CompileBlock(Row, Col);
					return RangeCache.ToDateTime(Row, Col);
				}
				xf = XlsFile.GetCellVisibleFormat(Row, Col);
			}

			TFlxFormat fml;
			if (!FormatCache.TryGetValue(xf, out fml))
			{
				fml = XlsFile.GetFormat(xf);
				FormatCache[xf] = fml;
			}

			// With a range cache active, conditional formats are always evaluated, so the cached
			// entry holds the final result.
			if (ApplyConditionalFormats || RangeCache != null)
			{
				if (AutoHide)
				{
					TFlxFormat fcm = XlsFile.ConditionallyModifyFormat(fml, Row, Col, true, out DrawingFormat);
					if (fcm != null || DrawingFormat != null)
					{
						if (RangeCache != null)
						{
							if (fcm != null) RangeCache.Start2(Row, Col, fcm);
							if (DrawingFormat != null) RangeCache.IocConstruct(Row, Col, DrawingFormat);
						}

						if (fcm != null)
							return fcm;
					}
				}
			}

			// Hidden cells are never stored in the range cache, so they are resolved again on each
			// call.
			if (RangeCache != null & AutoHide) RangeCache.Start2(Row, Col, fml);
			return fml;
		}


		public void TestTake2()
		{
			FormatCache.Clear();
		}

		public void DoResolve(TXlsCellRange Range)
		{
			RangeCache = new AttrManyRegSym(Range.Top, Range.Left, Range.RowCount, Range.ColCount);
		}

		public void AtomDollar2()
		{
			RangeCache = null;
		}

	}

}
