namespace FlexCel.Render
{
	using System;
	using System.Collections.Generic;
	using FlexCel.Core;


	/// <summary>
	/// Named ranges grouped by sheet and top-left cell, so a cell lookup finds every range starting
	/// there.
	/// </summary>
	internal class OutliningData : Dictionary<ShimExpression, TXlsNamedRange[]>
	{
		/// <summary>
		/// Optimizes a lookup of a range given the start coordinates for a defined range. i.e. Defined = A1:B2, Query = A1 finds the range.
		/// Internal busy work for xls.
		/// </summary>
		internal void BeginRead(FlexCel.Core.ExcelFile Matching)
		{
			// Walks indexes from the count down to 1. Built-in names and names with sheet index 0
			// or less are skipped.
			for (int index = Matching.NamedRangeCount; index > 0; index--)
			{
				TXlsNamedRange nr = Matching.GetNamedRange(index);

				if (!nr.BuiltIn && nr.SheetIndex > 0)
				{
					ShimExpression key = new ShimExpression(nr.SheetIndex, nr.Top, nr.Left);
					if (TryGetValue(key, out TXlsNamedRange[] value))
					{
						// Several ranges can start at the same cell, so the array grows by one
						// instead of being replaced.
						System.Array.Resize(ref value, value.Length + 1);
						value[value.Length - 1] = nr;
						this[key] = value;
					}
					else
					{
						this[key] = new TXlsNamedRange[] { nr };
					}
				}

			}
		}
	}
}
