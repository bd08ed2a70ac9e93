/*
 * Groups a workbook's named ranges by sheet index and top-left cell, so that ranges starting at
 * the same cell share one array.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ExpressionNode : Dictionary<XmlPIMapping, TXlsNamedRange[]>
	{
		internal void InstanceMethod(ExcelFile MojeIme)
		{
			// Walks from the last name to the first, so names sharing a key end up in descending
			// index order. Built-in names and those with a SheetIndex of zero or less are skipped.
			for (int i = MojeIme.NamedRangeCount; i > 0; i--)
			{
				TXlsNamedRange nr = MojeIme.GetNamedRange(i);

				if (nr.BuiltIn) { continue; }
				if (nr.SheetIndex <= 0) { continue; }
				
				XmlPIMapping n = new XmlPIMapping(nr.SheetIndex, nr.Top, nr.Left);
				if (TryGetValue(n, out TXlsNamedRange[] names))
				{
					Array.Resize(ref names, names.Length + 1);
					names[names.Length - 1] = nr;
					this[n] = names;
				}
				else
				{
					this[n] = new TXlsNamedRange[] { nr };
				}
			}
		}
	}
}
