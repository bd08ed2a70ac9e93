/*
 * Keeps TShapeOptionsRecord entries in the inherited DefaultLines list and finds them by integer
 * key with a binary search ordered by InstanceOption. Before searching, OpenBlock runs when
 * Aggregates is false.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class CryptoService : 
        ConstantExpr<TShapeOptionsRecord>
    {
        #region real implementation
        private static readonly InstanceOption FilinfSize = new InstanceOption();

        internal CryptoService()
        {
            MediaElement = FilinfSize;
        }

        internal bool GetSymbolName(int key, ref int index)
        {
            if (!Aggregates) OpenBlock();
            index = DefaultLines.BinarySearch(0, DefaultLines.Count, new TShapeOptionsRecord(key), MediaElement);
            bool found = index >= 0;
            // A miss returns the complement of the insertion point, so a result of -3 becomes
            // index 2.
            if (index < 0) index = ~index;
            return found;
        }

        internal void HttpHeadAsync()
        {
            // Renumbering runs only while TheWriterDef is set and then clears it, so repeat calls
            // do nothing; records get 1-based positions, for example 1, 2, 3 for three records.
            if (!TheWriterDef) return;

            for (int index = 0; index < ya0c1b7a44c604f8cba45d13a10f6b763; index++)
            {
                DefaultLines[index].HiddenForm = index + 1;
            }

            TheWriterDef = false;
        }
        #endregion
    }
}
