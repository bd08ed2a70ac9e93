/*
 * Integer-keyed dictionary of XriIdentifier values that records the highest key added and reads
 * missing keys as null.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class AuthModule: Dictionary<int, XriIdentifier>
    {
        internal int Resolving;

        internal new XriIdentifier this[int key]
        {
            get
            {
                if (!TryGetValue(key, out XriIdentifier value)) return null;
                return value;
            }
        }

        internal void ChangeValue(int key, XriIdentifier element)
        {
            // Resolving only grows, so it holds the largest key passed here.
            if (key > Resolving) Resolving = key;
            Add(key, element);
        }
    }
}
