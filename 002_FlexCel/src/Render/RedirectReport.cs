/*
 * Tracks which integer keys have been seen, through one call that checks a run of keys.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class RedirectReport
    {
        private Dictionary<int, bool> ProtectThunk = new Dictionary<int, bool>();

        /// <summary>
        /// Returns true only if every key from RatingsCount to RatingsCount + ReplicaSetName - 1 is
        /// present, and a count of 0 gives true. A single key that is missing is recorded, so the
        /// first call returns false and the next returns true.
        /// </summary>
        internal bool MixinCallError(int RatingsCount, int ReplicaSetName)
        {
            for (int i = 0; i < ReplicaSetName; i++)
            {
                if (!ProtectThunk.ContainsKey(RatingsCount + i))
                {
                    if (ReplicaSetName == 1) ProtectThunk.Add(RatingsCount, true);
                    return false;
                }
            }
            return true;
        }
    }
}
