/*
 * Keeps a sorted list of rectangular ranges whose row spans never overlap, merging each new range
 * into any it touches, and then finds the merged range covering a given row. CreateThread must add
 * the ranges before SetModel looks them up. Both use BinarySearch on the same list, so both rely
 * on the order MiscExtensions compares by.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{

    internal class OptionType
    {
        private readonly List<MiscExtensions> Ranges;

        internal OptionType()
        {
            Ranges = new List<MiscExtensions>();
        }

        /// <summary>
        /// Overlap is tested on rows only (Custom to RestartService, inclusive). A merged entry
        /// takes the widest rows and columns of everything it absorbed, so rows 3-5 and a new 5-8
        /// become 3-8. The merged bounds are also written back into range through ref.
        /// </summary>
        internal void CreateThread(ref MiscExtensions range)
        {
            if (Ranges.Count == 0)
            {
                Ranges.Add(range);
                return;
            }

            int InsertPoint = -1;
            int i = Ranges.BinarySearch(range);
            if (i < 0)
            {
                // ~i is where range would be inserted; stepping back one lets a preceding entry
                // that reaches into range be merged too.
                InsertPoint = ~i;
                i = InsertPoint - 1;
                if (i < 0) i = 0;
            }



            int FirstFound = -1;

            for (int index = i; index < Ranges.Count;)
            {
                MiscExtensions R = Ranges[index];
                if (R.Custom <= range.RestartService && R.RestartService >= range.Custom)
                {
                    range.Custom = Math.Min(R.Custom, range.Custom);
                    range.RestartService = Math.Max(R.RestartService, range.RestartService);
                    range.ChunkIndex = Math.Min(R.ChunkIndex, range.ChunkIndex);
                    range.Array0 = Math.Max(R.Array0, range.Array0);

                    if (FirstFound < 0) FirstFound = index;

                    // The first overlapping slot holds the growing merged range and each later
                    // overlapping entry is removed, so index stays put after RemoveAt.
                    Ranges[FirstFound] = range;
                    if (FirstFound == index) index++;
                    else Ranges.RemoveAt(index);
                }
                else if (index == i)
                {
                    index++;
                }
                else
                {
                    // A non-overlapping entry past the starting one ends the scan, because the
                    // list is sorted.
                    if (FirstFound < 0) Ranges.Insert(InsertPoint, range);
                    return;
                }
            }

            if (FirstFound < 0) Ranges.Insert(InsertPoint, range);
        }

        internal TXlsCellRange SetModel(int _Row, int _Col)
        {
            MiscExtensions M = new MiscExtensions(_Row, 1, _Row, 1);
            int i = Ranges.BinarySearch(M);
            if (i < 0)
            {
                i = ~i - 1;
                if (i < 0) i = 0;
            }

            // Only the entry at the search position and the next one are tried, which suffices
            // because stored row spans are disjoint.
            for (int index = i; index <= i + 1; index++)
            {
                TXlsCellRange Result2 = GetRangeAt(_Row, index);
                if (Result2 != null) return Result2;
            }

            // With no covering range, the result is just the single cell at _Row, _Col; the stored
            // range's own columns are used otherwise.
            return new TXlsCellRange(_Row, _Col, _Row, _Col);
        }

        TXlsCellRange GetRangeAt(int _Row, int index)
        {
            if (index >= Ranges.Count) return null;

            MiscExtensions R = Ranges[index];
            if (R.Custom <= _Row && R.RestartService >= _Row)
            {
                return new TXlsCellRange(R.Custom, R.ChunkIndex, R.RestartService, R.Array0);
            }

            return null;
        }
    }
}
