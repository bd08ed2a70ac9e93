/*
 * Keeps a list of BpRelSym32 items and applies AddTypeMembers only to items added since the
 * previous FillFrom call, tracked by fProcessedCount. Each stored item is the result of GetBundles
 * on the item passed in, and enumeration walks that stored list.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    ///<exclude/>
    ///<internalClass/>
	[Serializable()]
    internal class HslaFunction: IEnumerable<BpRelSym32>
    {
        private List<BpRelSym32> fItems;
        /// <summary>
        /// Index of the first item not yet passed to FillFrom; every item below it has already been
        /// processed.
        /// </summary>
        private int fProcessedCount;

        internal HslaFunction()
	    {
            fItems = new List<BpRelSym32>();
            fProcessedCount = 0;
	    }

        /// <summary>
        /// Optimized for add.
        /// </summary>
        internal void TotalCycle(BpRelSym32 item)
        {
            // Stores the GetBundles result, not the instance passed in.
            fItems.Add(item.GetBundles());
        }

        internal void FillFrom(int aNum, int aOp)
        {
            int Count = fItems.Count;
            // For example, with 5 items and fProcessedCount 3, only items 3 and 4 get
            // AddTypeMembers, and fProcessedCount becomes 5. A later call with no new items does
            // nothing.
            for (int i = fProcessedCount; i < Count; i++)
            {
                fItems[i].AddTypeMembers(aNum, aOp);
            }
            fProcessedCount = Count;
        }


        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return fItems.GetEnumerator();
        }

        #endregion

        #region IEnumerable<BpRelSym32> Members

        IEnumerator<BpRelSym32> IEnumerable<BpRelSym32>.GetEnumerator()
        {
            return fItems.GetEnumerator();
        }

        #endregion
    }
}
