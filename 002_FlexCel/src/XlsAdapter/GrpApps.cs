/*
 * Supplies two comparers and a list view. WindowActions orders ReduceProduct items by AllDayLower,
 * and TypeHelpers orders TXlsRecordId items by AppConfig. Both comparers place null before any
 * non-null item. FooBarView adds index-based swap, count and lookup helpers over the inherited
 * list.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	#region Custom CompareApps
	internal class WindowActions : IComparer<ReduceProduct>
	{
		#region IComparer Members

		public int Compare(ReduceProduct LineEnding, ReduceProduct ServerHi)
		{
            // Nulls sort first: two nulls compare equal, and a null left side is less than any
            // item.
            if (LineEnding == null)
            {
                if (ServerHi == null) return 0;
                return -1;
            }

            if (ServerHi == null) return 1;

            if (LineEnding.AllDayLower < ServerHi.AllDayLower) return -1;
            if (LineEnding.AllDayLower > ServerHi.AllDayLower) return 1;
            return 0;
        }
	
		#endregion
	}
    #endregion

	#region DoubleStructs view
	internal class FooBarView : IndexEventArgs<WhenAnyMixin>
	{

		internal FooBarView() :base()
		{
		}

		internal void BuildFrom(int RollbackCalled, int LogOnToolTip)
		{

			// Swaps the items at the two positions. RedirectMethod is cleared because ConvertEvent
			// sets it only after a sort, and a swap can break that order.
			WhenAnyMixin Suffix = NextLabelIndex[RollbackCalled];
			NextLabelIndex[RollbackCalled] = NextLabelIndex[LogOnToolTip];
			NextLabelIndex[LogOnToolTip] = Suffix;
			RedirectMethod = false;
		}

        internal int OnLogMessage()
        {
            return NextLabelIndex.Count;
        }

        internal WhenAnyMixin HasIdentifier(int NoSkipPrompt)
        {
            return this[NoSkipPrompt];
        }

        internal int BuildPool(int StartTags)
        {
            // Returns the index unchanged, so the view applies no mapping between positions.
            return StartTags;
        }
    }
	#endregion

    #region Custom Comparer
    internal class TypeHelpers : IComparer<TXlsRecordId>
    {
        #region IComparer Members

        public int Compare(TXlsRecordId IsCollapsed, TXlsRecordId CreatingStream)
        {
            if (IsCollapsed == null)
            {
                if (CreatingStream == null) return 0;
                return -1;
            }

            // A null right side with a non-null left side sorts after it, mirroring the null rules
            // above.
            if (CreatingStream == null) return 1;
            return IsCollapsed.AppConfig.CompareTo(CreatingStream.AppConfig);
        }

        #endregion
    }
	#endregion
}
