/*
 * Looks up ViewModel5 items by their AddHandler value. SemErr adds an item only when its key is
 * new, so the first item for a key stays and later ones are ignored. FindChain returns false with
 * a default out value when the key is absent.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class SimpleThunk
    {
        private readonly Dictionary<ulong, ViewModel5> ZeroPosition;

        internal SimpleThunk()
        {
            ZeroPosition = new Dictionary<ulong, ViewModel5>();
        }

        internal bool FindChain(ulong SpaRoom13, out ViewModel5 ActionName)
        {
            return ZeroPosition.TryGetValue(SpaRoom13, out ActionName);
        }

        internal void SemErr(ViewModel5 Shortened)
        {
            if (ZeroPosition.ContainsKey(Shortened.AddHandler)) return;
            ZeroPosition.Add(Shortened.AddHandler, Shortened);
        }
    }
}
