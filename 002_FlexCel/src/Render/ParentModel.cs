using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render 
{
    /// <summary>
    /// An structure that allows to detect if an address is calculated
    /// </summary>
	internal class ParentModel
	{
		readonly List<FooViewModel> rangeList;
		#region Constructors
		internal ParentModel()
		{
            rangeList = new List<FooViewModel>();
        }
        #endregion
        #region Methods
        #region Internal

        /// <summary>
        /// Keeps rangeList sorted and free of row overlaps. newRange is widened in place to the
        /// union of every range it touches.
        /// </summary>
        internal void ClearTake(ref FooViewModel newRange)
        {
            if (rangeList.Count == 0)
            {
                rangeList.Add(newRange);
                return;
            }

            int i = -1;
            int where = rangeList.BinarySearch(newRange);
            if (where < 0)
            {
                // i is the insertion point; the search starts at the range before it, which may
                // still reach into newRange.
                i = ~where;
                where = i -1; //last range that is smaller than this one.
                if (where < 0) where = 0;
            }

            //Pos is -1 when we havent removed anything yet.
            int pos = -1;
            //Merge all overlapping ranges.
            for (int j = where; j < rangeList.Count;)
            {
                FooViewModel r = rangeList[j];
                // Rows overlap when neither range ends before the other begins. Each absorbed
                // range widens both the rows and the columns.
                if (r.HistogramInput <= newRange.TopMargin && r.TopMargin >= newRange.HistogramInput) //remember they are ordered by row, so you wont probably intersect in the rows. Also, if I dont intersect in rows, you neither do in columns.
                {
                    //The merged range grows to contain every range it overlaps.
                    newRange.HistogramInput = Math.Min(r.HistogramInput, newRange.HistogramInput);
                    newRange.TopMargin = Math.Max(r.TopMargin, newRange.TopMargin);

                    newRange.MethodName = Math.Min(r.MethodName, newRange.MethodName);
                    newRange.IsEnumerated = Math.Max(r.IsEnumerated, newRange.IsEnumerated);

                    if (pos < 0)
                    {
                        pos = j;
                    }

                    // The first match is replaced by the merged range, and later matches are
                    // removed, so j stays put after a removal.
                    rangeList[pos] = newRange;
                    if (j != pos) rangeList.RemoveAt(j);
                    else j++;
                }
                else
                {
                    // The starting range may not overlap, but the next one still can. The first
                    // range past a merge ends the scan.
                    if (j == where) j++; //this will make us scan more ranges, although they are apparently out of reach of current range, they might be merged later with our range.
                    else
                    {
                        if (pos < 0) rangeList.Insert(i, newRange);
                        return;
                    }
                }
            }
            if (pos < 0) rangeList.Insert(i, newRange);

        }

        /// <summary>
        /// Returns the merged range holding the row, or else a single cell at row and col.
        /// </summary>
        internal TXlsCellRange NoMagic(int row, int col)
        {
            FooViewModel toSearch = new FooViewModel(row, 1, row, 1);
            int where = rangeList.BinarySearch(toSearch);
            if (where < 0)
            {
                where = (~where) - 1;
                if (where < 0) where = 0;
            }
            // Since the search lands on the range before the row, the range after it is also
            // checked.
            for (int j = where; j <= where + 1; j++) //because we do a contains method, we will need to look in also in the next one.
            {
                TXlsCellRange r = GetImports(row, j);
                if (r != null) return r;
            }
            return new TXlsCellRange(row, col, row, col);
        }

        private TXlsCellRange GetImports(int row, int index)
        {
            if (index >= rangeList.Count) return null;
            FooViewModel res = rangeList[index];
            if (res.HistogramInput <= row && res.TopMargin >= row) return new TXlsCellRange(res.HistogramInput, res.MethodName, res.TopMargin, res.IsEnumerated);
            return null;
        }
        #endregion
        #endregion
	}
}
