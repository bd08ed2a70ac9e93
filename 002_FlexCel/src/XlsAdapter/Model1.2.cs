/*
 * CanvasRenderer keeps a list of ScaleFactor entries, one per ArrayListTest call. Each entry
 * records whether the normal or the pivot handler took the entry, and that handler's RestCMD at
 * the time. OnEnterPressed sends each work-list record to the handler stored at the record's
 * FailureReason index. The lookup methods return the stored size filtered by kind, and any
 * out-of-range index gives 0.
 */
#region Using directives

using System;
using FlexCel.Core;
using System.Collections.Generic;
#endregion

namespace FlexCel.XlsAdapter
{
    #region Record List

    internal struct ScaleFactor
    {
        internal int defSize;
        internal CV_PMFR32_NVMA handler;
        internal bool isPivot;

        internal ScaleFactor(int size, CV_PMFR32_NVMA handler, bool isPivot)
        {
            this.defSize = size;
            this.handler = handler;
            this.isPivot = isPivot;
        }
    }

    internal class CanvasRenderer
    {
        [Borrower] private readonly CV_PMFR32_NVMA normalHandler;
        [Borrower] private readonly CV_PMFR32_NVMA pivotHandler;

        private readonly DynamicSchema sizes;

        internal CanvasRenderer(CV_PMFR32_NVMA normalHandler, CV_PMFR32_NVMA pivotHandler)
        {
            this.normalHandler = normalHandler;
            this.pivotHandler = pivotHandler;
            sizes = new DynamicSchema();
        }

        internal int BoxDefs
        {
            get
            {
                // checked makes an overflowing sum throw OverflowException instead of wrapping.
                return checked(normalHandler.RestCMD + pivotHandler.RestCMD);
            }
        }

        internal void OnEnterPressed(MvxSourceStep workList, Model4 hashcodeWriter)
        {
            foreach (BulkReadResult r in workList)
            {
                int id = r.FailureReason;
                // Records whose index falls outside sizes are skipped silently.
                if (id >= 0 && id < sizes.Count) sizes[id].handler.PrintToken(r, sizes[id].defSize, hashcodeWriter);
            }
        }

        internal void ArrayListTest(TwoSettings allHandlers)
        {
            // When RelSeqPos is set the entry uses the normal handler and is not marked as pivot;
            // otherwise it uses the pivot handler and is marked.
            if (allHandlers.RelSeqPos)
            {
                // RestCMD is read before UpdateRules is called, so the entry stores the value as
                // it was before this call.
                sizes.Add(new ScaleFactor(normalHandler.RestCMD, normalHandler, false));
                normalHandler.UpdateRules(allHandlers);
                return;
            }

            sizes.Add(new ScaleFactor(pivotHandler.RestCMD, pivotHandler, true));
            pivotHandler.UpdateRules(allHandlers);

        }

        /// <summary>
        /// Returns 0 for index 0, for an index out of range, or for a pivot entry; otherwise it
        /// returns defSize. Example: a normal entry at index 2 with defSize 5 gives 5, and a pivot
        /// entry there gives 0.
        /// </summary>
        internal int ConstructUri(int indexMap)
        {
            if (indexMap == 0) return 0;
            if (indexMap < 0 || indexMap >= sizes.Count) return 0;
            return sizes[indexMap].isPivot ? 0 : sizes[indexMap].defSize;
        }

        /// <summary>
        /// Mirror of ConstructUri: only pivot entries give their size, and index 0 gets no special
        /// case.
        /// </summary>
        internal int Process2(int selectedItem)
        {
            if (selectedItem < 0 || selectedItem >= sizes.Count) return 0;
            return sizes[selectedItem].isPivot ? sizes[selectedItem].defSize : 0;
        }

        internal static int GetLondonAndList(int offset, int extraOffset)
        {
            return checked(offset + extraOffset);
        }

        /// <summary>
        /// isPivot stays false whenever the index is out of range.
        /// </summary>
        internal int GetMenuStart(int item, out bool isPivot)
        {
            isPivot = false;
            if (item < 0 || item >= sizes.Count) return 0;
            isPivot = sizes[item].isPivot;
            return sizes[item].defSize;
        }
    }
    #endregion
}
