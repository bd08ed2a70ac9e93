/*
 * Maps integer keys to Snippet objects. Its indexer returns null for a missing key instead of
 * throwing, and its Dispose disposes every stored value that implements IDisposable.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// A dictionary of integer/Snippet
    /// </summary>
    ///<exclude/>
    ///<internalClass/>
	[Serializable()]
	internal class ArraySeq_short
		: Dictionary<int, Snippet>, IDisposable
	{
        /// <summary>
        /// This hides the Dictionary indexer: reading an absent key such as 5 gives null rather
        /// than KeyNotFoundException, and setting adds or replaces the entry.
        /// </summary>
        public new Snippet this[int index]
        {
            get
            {
                Snippet ret;
                if (!TryGetValue(index, out ret)) return null;
                return ret;
            }
            set
            {
                base[index] = value;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only values are disposed, and the entries remain in the dictionary afterwards.
            foreach (System.Collections.Generic.KeyValuePair<int, Snippet> pair in this)
            {
                object item = pair.Value;
                IDisposable d = item as IDisposable;
                if (d != null) d.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
