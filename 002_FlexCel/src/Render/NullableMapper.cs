/*
 * Groups a workbook's user-defined, sheet-bound named ranges by sheet index, top row and left
 * column, so every name starting at a given cell can be found. ResetValues appends to whatever is
 * already stored and does not clear it first.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
/// <summary>
/// Named ranges indexed by their sheet and top-left cell.
/// </summary>
internal class NullableMapper : Dictionary<ConnectionMode, TXlsNamedRange[]>
{
    #region Public Methods
    internal void ResetValues(ExcelFile xls)
    {
        // Built-in names and names with a SheetIndex of 0 or less are skipped. Because the loop
        // counts down, each array lists names from the highest index to the lowest.
        for (int i = xls.NamedRangeCount; i > 0; i--)
        {
            var nr = xls.GetNamedRange(i);
            if (nr.BuiltIn) continue;
            if (nr.SheetIndex <= 0) continue;
            ConnectionMode tc = new ConnectionMode(nr.SheetIndex, nr.Top, nr.Left);
            TXlsNamedRange[] nrs;
            if (TryGetValue(tc, out nrs))
            {
                // Array.Resize allocates a new array, so the result must be stored back into the
                // dictionary.
                Array.Resize(ref nrs, nrs.Length + 1);
                nrs[nrs.Length - 1] = nr;
                this[tc] = nrs;
            }
            else
            {
                this[tc] = new TXlsNamedRange[] { nr };
            }
        }
    }
    #endregion
}
}//end of namespace
