/*
 * Keeps a sorted list of cell ranges whose row spans do not overlap, and answers which range
 * covers a given row. LoWord adds a range and merges it with each stored range whose rows overlap,
 * leaving one bounding range. StoreNonce binary-searches the same list to find the range that
 * covers a row. Both rely on the list staying in ActionEndpoint order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Creates the list of rows to print based on the passed information.
    /// </summary>
    internal class Interceptor
    {
        /// <summary>
        /// Sorted ranges; InsideGrip and VariableA are the first and last row, AutoClass and
        /// JobStore the first and last column.
        /// </summary>
        List<ActionEndpoint> NewThreadState;

        internal Interceptor()
        {
            NewThreadState = new List<ActionEndpoint>();
        }

        /// <summary>
        /// Inserts IsUnknownBang and merges it with overlapping ranges; through ref, the caller's
        /// value is widened to the merged bounds.
        /// </summary>
        internal void LoWord(ref ActionEndpoint IsUnknownBang)
        {

            if (NewThreadState.Count == 0)
            {
                NewThreadState.Add(IsUnknownBang);
                return;
            }

            int oldInsert = -1;

            // When there is no exact match, the scan starts at the element before the insertion
            // point, since that range may still overlap.
            int i = NewThreadState.BinarySearch(IsUnknownBang);
            if (i < 0)
            {
                oldInsert = ~i;
                i = oldInsert - 1;
                if (i < 0) i = 0;
            }

            int firstInsert = -1;
            for (int j = i; j < NewThreadState.Count; )
            {
                ActionEndpoint existing = NewThreadState[j];
                // Inclusive row overlap: rows 1-3 and 3-5 merge, but rows 1-3 and 4-5 do not.
                if (existing.InsideGrip  <= IsUnknownBang.VariableA  && existing.VariableA >= IsUnknownBang.InsideGrip )
                {
                    IsUnknownBang.InsideGrip = Math.Min(existing.InsideGrip , IsUnknownBang.InsideGrip );
                    IsUnknownBang.VariableA = Math.Max(existing.VariableA, IsUnknownBang.VariableA);
                    IsUnknownBang.AutoClass = Math.Min(existing.AutoClass, IsUnknownBang.AutoClass);
                    IsUnknownBang.JobStore = Math.Max(existing.JobStore, IsUnknownBang.JobStore);

                    if (firstInsert < 0)
                        firstInsert = j;

                    // The first overlapping slot holds the growing merged range and later
                    // overlapping entries are removed, so j does not advance after a removal.
                    NewThreadState[firstInsert] = IsUnknownBang;
                    if (firstInsert == j)
                    {
                        j++;
                    }
                    else
                    {
                        NewThreadState.RemoveAt(j);
                    }
                }
                else if (j == i)
                    j++;
                else
                {
                    // The first non-overlapping range after the start ends the scan; if nothing
                    // was merged, the range goes in at the insertion point.
                    if (firstInsert < 0)
                    {
                        NewThreadState.Insert(oldInsert, IsUnknownBang);
                    }

                    return;
                }
            }

            if (firstInsert < 0)
            {
                NewThreadState.Insert(oldInsert, IsUnknownBang);
            }
        }

        /// <summary>
        /// Returns the stored range that contains baseRow, or a range with only the cell at baseRow and baseCol if there is none.
        /// </summary>
        internal TXlsCellRange StoreNonce(int baseRow, int baseCol)
        {
            // Single-row probe used only for the binary search.
            ActionEndpoint NoInlineType = new ActionEndpoint(baseRow, 1, baseRow, 1);

            int i = NewThreadState.BinarySearch(NoInlineType);
            if (i < 0)
            {
                i = ~i - 1;
                if (i < 0) i = 0;
            }

            // Checks the element found by the search and the one after it, since these are the
            // ranges whose rows can contain baseRow.
            for (int j = i; j <= i + 1; j++)
            {
                TXlsCellRange Sellers = CreateDeco(baseRow, j);
                if (Sellers != null)
                    return Sellers;
            }

            return new TXlsCellRange(baseRow, baseCol, baseRow, baseCol);
        }

        private TXlsCellRange CreateDeco(int CanToggle, int SliceOffset)
        {
            if (SliceOffset >= NewThreadState.Count)
                return null;

            ActionEndpoint Keyword = NewThreadState[SliceOffset];

            // Only rows are tested; the returned range keeps its stored columns.
            if (Keyword.InsideGrip <= CanToggle && Keyword.VariableA >= CanToggle)
                return new TXlsCellRange(Keyword.InsideGrip, Keyword.AutoClass, Keyword.VariableA, Keyword.JobStore);
            return null;
        }

    }
}
