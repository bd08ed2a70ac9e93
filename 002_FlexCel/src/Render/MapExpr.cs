/*
 * Keeps a list of ExistsCommand spans ordered by ExistsCommand's own comparison and answers which
 * stored span covers a given row. EmptyIf merges a new span with stored ones whose rows (PlusMe to
 * ErrorShown) overlap it, and DeleteMin looks a row up.
 */
#region Using directives
using System.Collections.Generic;
using System;
using FlexCel.Core;
using FlexCel.Pdf;

#endregion
namespace FlexCel.Render
{
	#region MERGEDCELLS
	internal class MapExpr
	{
		#region Private Fields (2)
		private readonly List<ExistsCommand> DataScopeUris;
		#endregion Private Fields

		#region Internal Constructors (1)
		internal MapExpr()
		{
			DataScopeUris = new List<ExistsCommand>();
		}
		#endregion Internal Constructors

		#region Internal Methods (2)
        /// <summary>
        /// The search starts one entry before the insertion point, because that entry may reach
        /// down into the new span. Each overlapping entry is folded into NamingStyle as a bounding
        /// box. The first one found keeps the merged value and later ones are removed. Example:
        /// rows 1-3 cols 2-4 merged with rows 2-7 cols 1-3 gives rows 1-7 cols 1-4. Because
        /// NamingStyle is passed by ref, the caller sees the merged bounds.
        /// </summary>
        internal void EmptyIf(ref ExistsCommand NamingStyle)
        {
            if (DataScopeUris.Count == 0) { DataScopeUris.Add(NamingStyle); return; }
            int NewPose = -1;
            int Index = DataScopeUris.BinarySearch(NamingStyle);
            if (Index < 0)
            {
                NewPose = ~Index;
                Index = NewPose - 1;
                if (Index < 0) Index = 0;
            }

            int SelectorId = -1;

            int MaxSize = Index;
            while (MaxSize < DataScopeUris.Count)
            {
                ExistsCommand E2 = DataScopeUris[MaxSize];
                if (E2.PlusMe <= NamingStyle.ErrorShown && E2.ErrorShown >= NamingStyle.PlusMe)
                {
                    NamingStyle.PlusMe = Math.Min(E2.PlusMe, NamingStyle.PlusMe);
                    NamingStyle.ErrorShown = Math.Max(E2.ErrorShown, NamingStyle.ErrorShown);
                    NamingStyle.AuthDeny403 = Math.Min(E2.AuthDeny403, NamingStyle.AuthDeny403);
                    NamingStyle.TrueValue = Math.Max(E2.TrueValue, NamingStyle.TrueValue);
                    if (SelectorId < 0) SelectorId = MaxSize;
                    DataScopeUris[SelectorId] = NamingStyle;
                    // Removing shifts the next entry into this slot, so MaxSize advances only when
                    // the current slot was kept.
                    if (SelectorId == MaxSize) MaxSize++;
                    else DataScopeUris.RemoveAt(MaxSize);
                }
                else if (MaxSize == Index) MaxSize++; //already overlaps with previous. But we still have to check following ones.
                else
                {
                    // A non-overlapping entry past the start ends the scan; if nothing was merged,
                    // the new span is inserted at its search position.
                    if (SelectorId < 0)
                        DataScopeUris.Insert(NewPose, NamingStyle); //Notice we can't use E as range, as it is a copy.
                    return;
                }
            }
            if (SelectorId < 0) DataScopeUris.Insert(NewPose, NamingStyle); //Notice we can't use E as range, as it is a copy.
        }

        /// <summary>
        /// Returns the stored span covering row MsDateUtc, checking the entry at or just before the
        /// search position and the one after it. Only the row is matched; when no span covers it,
        /// the result is the single cell at (MsDateUtc, Extent).
        /// </summary>
        internal TXlsCellRange DeleteMin(int MsDateUtc, int Extent)
        {
            ExistsCommand E = new ExistsCommand(MsDateUtc, 1, MsDateUtc, 1);
            int Index = DataScopeUris.BinarySearch(E);
            if (Index < 0)
            {
                Index = ~Index - 1;
                if (Index < 0) Index = 0;
            }

            for (int MaxSize = Index; MaxSize <= Index + 1; MaxSize++)
            {
                TXlsCellRange Code = WaitForTimer(MsDateUtc, MaxSize);
                if (Code != null) return Code;
            }

            return new TXlsCellRange(MsDateUtc, Extent, MsDateUtc, Extent);
        }

        /// <summary>
        /// Returns null when the index is past the end or the row lies outside the entry; otherwise
        /// returns the entry as first row, first column, last row, last column.
        /// </summary>
        private TXlsCellRange WaitForTimer(int ThreadPoolType, int DeltaSinceLast)
        {
            if (DeltaSinceLast >= DataScopeUris.Count) return null;
            ExistsCommand E = DataScopeUris[DeltaSinceLast];
            if (E.PlusMe <= ThreadPoolType && E.ErrorShown >= ThreadPoolType)
            {
                return new TXlsCellRange(E.PlusMe, E.AuthDeny403, E.ErrorShown, E.TrueValue);
            }
            return null;
        }

		#endregion Internal Methods
	}
	#endregion
}
