/*
 * Groups the workbook's user named ranges by sheet and top-left corner. Built-in names and names
 * that aren't tied to a sheet (SheetIndex below 1) are skipped.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Model4: Dictionary<ResultEmitter, TXlsNamedRange[]>
	{
	    internal void RunElevated(ExcelFile Protocol)
		{
			// Names are read from last to first, so each array lists them in descending index
			// order.
			for (int i = Protocol.NamedRangeCount; i > 0; i--)
			{
			    TXlsNamedRange nr = Protocol.GetNamedRange(i);
				if (nr.BuiltIn || nr.SheetIndex < 1)
					continue;
				var key = new ResultEmitter(nr.SheetIndex, nr.Top, nr.Left);
				TXlsNamedRange[] nrs;
				if (TryGetValue(key, out nrs))
				{
					System.Array.Resize(ref nrs, nrs.Length + 1);
					nrs[nrs.Length - 1] = nr;
					this[key] = nrs;
				}
				else
				{
					this[key] = new TXlsNamedRange[]{nr};
				}
			}
		}
	}
}
