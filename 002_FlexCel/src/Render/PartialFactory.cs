/*
 * Maps integer keys to FloorFunction entries, returning null for a missing key instead of
 * throwing. Mixins records the largest key added in CacheOrder, so callers can loop from 0 to
 * CacheOrder inclusive.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    class PartialFactory: Dictionary<int, FloorFunction>
    {
        internal FloorFunction this[int ChunkFooter]
        {
            get
            {
                FloorFunction CallRoute;
                if (!TryGetValue(ChunkFooter, out CallRoute)) return null;
                return CallRoute;
            }
        }

        internal int CacheOrder;

        internal void Mixins(int ReadTimeout, FloorFunction SecondaryColor)
        {
            if (ReadTimeout > CacheOrder) CacheOrder = ReadTimeout;
            Add(ReadTimeout, SecondaryColor);
           
        }


    }
}
