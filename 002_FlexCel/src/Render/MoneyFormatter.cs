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
namespace FlexCel.Render
{
    /// <summary>
    /// Dictionary to store anything that needs to be output at a given row/col of the original sheet.
    /// </summary>
    internal class MoneyFormatter : Dictionary<long, PdbHelper[]>
    {
        /// <summary>
        /// Appends an item to the cell's list, so several items can share one cell and keep their
        /// insertion order.
        /// </summary>
        public void FromHexString(int targetRow, int targetColumn, PdbHelper markup)
        {
            long val = EqualityUtil.FormatInteger(targetRow, targetColumn);
            PdbHelper[] items;
            if (TryGetValue(val, out items))
            {
                // Arrays are grown by one copy per add, so adding n items to one cell costs O(n²)
                // copies; fine for the few items a cell holds.
                PdbHelper[] tmp = new PdbHelper[items.Length + 1];
                Array.Copy(items, 0, tmp, 0, items.Length);
                tmp[items.Length] = markup;
                items = tmp;
            }
            else
            {
                items = new PdbHelper[] { markup };
            }

            this[val] = items;
        }

        /// <summary>
        /// Gets the items stored in the given range of cells.
        /// </summary>
        /// <returns>Returns true if any item was found.</returns>
        public bool GetRgssOffsets(int targetRow, int targetColumn, int rows, int cols, out PdbHelper[,][] itemScheme)
        {
            // Stays null until the first hit, so an empty range allocates nothing and returns
            // false.
            itemScheme = null;
            for (int j = 0; j < rows; j++)
                for (int k = 0; k < cols; k++)
                {
                    PdbHelper[] items;
                    if (TryGetValue(EqualityUtil.FormatInteger(targetRow + j, targetColumn + k), out items))
                    {
                        // The grid is indexed relative to the range, so [0,0] is
                        // targetRow,targetColumn.
                        if (itemScheme == null) itemScheme = new PdbHelper[rows, cols][];
                        itemScheme[j, k] = items;
                    }
                }

            return itemScheme != null;
        }
    }
}//end of namespace
