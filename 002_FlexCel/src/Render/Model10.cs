/*
 * Groups the workbook's named ranges that are sheet-local and not built-in by a StartBuilder key
 * of sheet index, top row and left column, so names sharing a top-left cell share one array.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Model10 : Dictionary<StartBuilder, TXlsNamedRange[]>
	{
		internal void CreateMe(ExcelFile xls)
		{
			// Indexes run from NamedRangeCount down to 1, so each array lists its names in
			// descending index order.
			for (int i = xls.NamedRangeCount; i > 0; i--)
			{
				TXlsNamedRange nr = xls.GetNamedRange(i);
				if (nr.BuiltIn || nr.SheetIndex <= 0) continue;

				StartBuilder key = new StartBuilder(nr.SheetIndex, nr.Top, nr.Left);
				TXlsNamedRange[] names;
				if (TryGetValue(key, out names))
				{
					Array.Resize(ref names, names.Length + 1);
					names[names.Length - 1] = nr;
					this[key] = names;
				}
				else
				{
					this[key] = new TXlsNamedRange[]{nr};
				}
			}
		}
	}
}
