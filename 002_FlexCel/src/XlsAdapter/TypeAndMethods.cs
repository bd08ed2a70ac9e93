/*
 * Wraps a List of T items with two flags: Dirty, which every edit raises, and SortedFonts, which
 * records whether the list is in StringComparer order. SetDefaultSheetRange and
 * LoadWorkbookActiveTab pass their arguments on to each item in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TypeAndMethods<T> where T: CodeWriter
    {
        protected List<T> fFonts;
        protected IComparer<T> StringComparer;

        /// <summary>
        /// SortStyles sets this and Add clears it, so it tells whether the list was last sorted and
        /// not appended to since then.
        /// </summary>
        protected bool SortedFonts;
        /// <summary>
        /// Each edit method here raises this flag, and nothing in this class lowers it again.
        /// </summary>
        protected bool Dirty;

        #region Constructors and Destructors
        internal TypeAndMethods()
        {
            SortedFonts = false;
            fFonts = new List<T>();
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Appending can break the sort order, so SortedFonts is reset.
        /// </summary>
        internal void Add(T NewFont)
        {
            fFonts.Add(NewFont);
            SortedFonts = false;
            Dirty = true;
        }

        internal void Insert(int index, T NewFont)
        {
            fFonts.Insert(index, NewFont);
            Dirty = true;
        }

        protected void SetItem(T value, int index)
        {
            fFonts[index] = value;
            Dirty = true;
        }

        #endregion

        #region Public Properties

        internal T this[int index]
        {
            get
            {
                return fFonts[index];
            }

            set
            {
                SetItem(value, index);
            }
        }

        internal int Count
        {
            get
            {
                return fFonts.Count;
            }
        }
        #endregion

        internal void SetDefaultSheetRange(TXlsCellRange absRange, int newRow, int newCol, FarmType RowBasedFormatting, bool moveWholeRow)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].SetDefaultSheetRange(absRange, newRow, newCol, RowBasedFormatting, moveWholeRow);
            }
        }

        internal void LoadWorkbookActiveTab(TXlsCellRange absRange, int rows, int cols, FarmType scUndo)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].LoadWorkbookActiveTab(absRange, rows, cols, scUndo);
            }
        }

        /// <summary>
        /// List.Sort uses the default comparer of T when StringComparer is null. The sort is not
        /// stable, so items that compare equal may change places.
        /// </summary>
        internal void SortStyles()
        {
            fFonts.Sort(StringComparer);
            SortedFonts = true;
            Dirty = true;
        }

        internal void RemoveAt(int index)
        {
            fFonts.RemoveAt(index);
            Dirty = true;
        }

        /// <summary>
        /// Dirty changes only when an item was found. List.Remove matches using T's equality and
        /// removes only the first match.
        /// </summary>
        internal void Remove(T item)
        {
            // Like the other edits, removing an item sets Dirty.
            if (fFonts.Remove(item)) Dirty = true;
        }
    }
}
