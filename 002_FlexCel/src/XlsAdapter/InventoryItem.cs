/*
 * Holds a list of group objects and fans save, load and row/column shift calls out to each
 * non-null entry, passing the arguments through unchanged; InsertChild deep-copies the list into
 * another instance.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
using ExcelInternal;
using ExcelInternal.Constants;

    internal class InventoryItem <K, T>
        where K: CSDemo
        where T: Log4NetLogger<K>
    {
        /// <summary>
        /// May hold null entries; every loop here skips them, and InsertChild keeps them as null in
        /// the copy.
        /// </summary>
        List<T> VboxOutputSpin;

        internal InventoryItem()
		{
            VboxOutputSpin = new List<T>();
		}

        /// <summary>
        /// Returns the live list, not a copy, so callers add and remove groups directly.
        /// </summary>
        internal List<T> TimeReporter { get { return VboxOutputSpin; } }

        #region Save
        internal void Sibling(TXlsCellRange BuiltInClient, int TagCacheData, int MouseSelection, EmitContext Stateless)
        {
            for (int i = 0; i < TimeReporter.Count; i++)
            {
                T cg = TimeReporter[i];
                if (cg != null) cg.TestNames(BuiltInClient, TagCacheData, MouseSelection, Stateless);
            }
        }
        #endregion

        #region Load
        internal void GetMode(TXlsCellRange DummyParameter, int IsInUpdate, int UrlPrefix, EmitContext ListenPort)
        {
            for (int i = 0; i < TimeReporter.Count; i++)
            {
                T cg = TimeReporter[i];
                if (cg != null) cg.SetConstructor(DummyParameter, IsInUpdate, UrlPrefix, ListenPort);
            }
        }
        #endregion

        /// <summary>
        /// Appends clones to NewReference without clearing it first, so calling it on a non-empty
        /// target adds to what is there. Null entries are copied as null.
        /// </summary>
        internal virtual void InsertChild(InventoryItem<K, T> NewReference, EmitContext SendCalls)
        {
            // Each clone comes from the entry's own OnClosing and is cast back to T.
            for (int i = 0; i < VboxOutputSpin.Count; i++)
                NewReference.VboxOutputSpin.Add(VboxOutputSpin[i] == null ? default(T) : (T)VboxOutputSpin[i].OnClosing(SendCalls));
        }

		#region Save/Load Row and Cell shifting
        /// <summary>
        /// Forwards the shift to each group in list order.
        /// </summary>
        internal void Substitute3(int IsSpecialCss, int ExplicitWidth, ChunkedCons PreviousChar)
		{
            for (int i = 0; i < TimeReporter.Count; i++)
			{
                T cg = TimeReporter[i];
                if (cg != null) cg.BoolConst(IsSpecialCss, ExplicitWidth, PreviousChar);
			}

		}
		#endregion
    }
}
