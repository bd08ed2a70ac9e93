/*
 * Integer-keyed flags whose indexer returns false for a missing key instead of throwing; assigning
 * adds or overwrites an entry.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class OutRec: Dictionary<int, bool>
    {
        public bool this[int key]
        {
            get
            {
                bool Res;
                if (!this.TryGetValue(key, out Res)) return false;
                return Res;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
