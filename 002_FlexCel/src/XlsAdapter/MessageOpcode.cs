/*
 * Holds a cell range, a list of CSharpUtil items, an optional Action3 and a kept XML element list.
 * It also exposes these fields under extra names; the ref properties let callers assign the fields
 * directly. MakePinnedType builds a copy shifted by a row and column offset. The two helper
 * classes have no fields, so their copy methods just return new instances.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MessageOpcode
    {
        public readonly List<CSharpUtil> Items = new List<CSharpUtil>();
        public TXlsCellRange Range;
        public Action3 Extra;
        public TKeptXmlElementList Flags;

        #region Members
        public MessageOpcode MakePinnedType(int rowOffset, int colOffset)
        {
            MessageOpcode a = new MessageOpcode();
            if (Range != null)
            {
                // Offset receives the new top and left, not the deltas: with Top 3 and rowOffset
                // 2, the copy starts at row 5. The sums are checked, and a null Range stays null
                // in the copy.
                a.Range = checked(Range.Offset(Range.Top + rowOffset, Range.Left + colOffset));
            }
            for (int b = 0; b < Items.Count; b = checked(b + 1))
            {
                a.Items.Add(Items[b].IsUnbound());
            }
            // Extra is copied only when it is present, but Flags is passed to GetRootScope even
            // when it is null.
            if (Extra != null) a.Extra = Extra.OnRowChanged();
            a.Flags = TKeptXmlElementList.GetRootScope(Flags);
            return a;
        }
        #endregion Members

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref TXlsCellRange aeabe0d616c2e43a1b09e671b24dfc05a => ref Range;
        /// <summary>
        /// Returns the same list object, so adding items through this property changes Items.
        /// </summary>
        internal List<CSharpUtil> x0736f616bd96494e93009db4cdd9ce2d { get { return Items; } }
        internal ref Action3 debc12ccae9cd4294823572d83448094d => ref Extra;
        internal ref TKeptXmlElementList sd347e152542a409f974e35f6e524f1e9 => ref Flags;
        #endregion

        #region Members under the names the xlsx reader uses
        // The filterColumn entries, the sortState and the unknown children (extLst) of the autoFilter element.
        internal List<CSharpUtil> FilterColumns { get { return Items; } }
        internal ref Action3 SortState => ref Extra;
        internal ref TKeptXmlElementList ExtensionList => ref Flags;
        #endregion
    }

    internal class CSharpUtil
    {
        #region Members
        public CSharpUtil IsUnbound()
        {
            return new CSharpUtil();
        }
        #endregion Members
    }

    internal class Action3
    {
        #region Members
        public Action3 OnRowChanged()
        {
            return new Action3();
        }
        #endregion Members
    }
}
