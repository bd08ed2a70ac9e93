/*
 * Records a one-way mapping from old integer values to new ones in EndOfArray, and every query
 * here reads that dictionary.
 */
using System.Collections.Generic;

using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Maps old indexes to new ones. For internal use only.
    /// </summary>
    internal class DomainBase
    {
        internal Dictionary<int, int> EndOfArray = new Dictionary<int, int>();
        internal ConvertUtils IsLocalTarget = new ConvertUtils();

        /// <summary>
        /// Builds the inverse map as an array indexed by new value, so the new values must be
        /// exactly 0 to Count - 1 with no repeats. A value out of that range throws, and a repeated
        /// one overwrites an earlier entry. Example: {7→1, 3→0} gives [3, 7].
        /// </summary>
        internal int[] GetRVA()
        {
            int[] ret = new int[EndOfArray.Count];
            foreach (int rva in EndOfArray.Keys)
                ret[EndOfArray[rva]] = rva;
            return ret;
        }

        internal bool PrepareRequest(int rva)
        {
            return EndOfArray.ContainsKey(rva);
        }

        public int BoolPrimitiveN 
        {
            get
            {
                return EndOfArray.Count;
            }
        }

        internal bool AbortCopy(int oldRva, out int newRva)
        {
            return EndOfArray.TryGetValue(oldRva, out newRva);
        }

        /// <summary>
        /// Dictionary.Add throws when oldRva is already mapped, so each old value can be recorded
        /// only once.
        /// </summary>
        internal void ExecuteCount(int oldRva, int newRva)
        {
            EndOfArray.Add(oldRva, newRva); 
        }

        internal void Project(int oldRva, int newRva, Sprite res)
        {
            ExecuteCount(oldRva, newRva);
            IsLocalTarget.ConvertUsing(newRva, res);
        }

        /// <summary>
        /// Returns the largest old value, or 0 when the map is empty or every key is negative.
        /// </summary>
        internal int IsEqual()
        {
            int max = 0;
            foreach (int k in EndOfArray.Keys)
            {
                if (k > max) max = k;
            }
            return max;
        }

        internal void SafeConvert(ResourceServer target)
        {
            foreach (int u in EndOfArray.Keys)
            {
                target.Add((uint)u);
            }
        }
    }
}
