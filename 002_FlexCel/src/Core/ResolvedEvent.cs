/*
 * Per-function memo of computed doubles and arrays. GetTypeSpec allocates the tables and ParseType
 * drops them; while they are null every lookup misses and every store is ignored. Keys whose
 * WhereWritten is set are never read or stored.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591 


namespace FlexCel.Core
{
    /// <summary>
    /// A cache for calculated values, with a limited number of entries for each function.
    /// </summary>
    internal class ResolvedEvent
    {
        private const int MaxCount = 2000;
        private Dictionary<MyFlagsEnum, double>[] FDoubleCache;

        private Dictionary<MyFlagsEnum, JsonArray>[] FArrayCache;

        internal void GetTypeSpec()
        {
            // One slot per function, so (int)Func must be below 6 for doubles and below 7 for
            // arrays; each dictionary is created on its first store.
            FDoubleCache = new Dictionary<MyFlagsEnum, double>[6];
            FArrayCache = new Dictionary<MyFlagsEnum, JsonArray>[7];
        }

        internal void ParseType()
        {
            FDoubleCache = null;
            FArrayCache = null;
        }

        internal bool GetBits(CloudsEffect Func, MyFlagsEnum Key, out double Value)
        {
            if (!Key.WhereWritten && FDoubleCache != null && FDoubleCache[(int)Func] != null)
                return FDoubleCache[(int)Func].TryGetValue(Key, out Value);

            // On any miss Value is 0 and the result is false.
            Value = 0;
            return false;
        }

        internal bool VoidTest(DarkenFunction Func, MyFlagsEnum Key, out JsonArray Value)
        {
            if (!Key.WhereWritten && FArrayCache != null && FArrayCache[(int)Func] != null)
                return FArrayCache[(int)Func].TryGetValue(Key, out Value);

            Value = null;
            return false;
        }

        internal void TryGet(CloudsEffect Func, MyFlagsEnum Key,double Value)
        {
            if (!Key.WhereWritten && FDoubleCache != null)
            {
                if (FDoubleCache[(int)Func] == null)
                    FDoubleCache[(int)Func] = new Dictionary<MyFlagsEnum, double>();
                

                // At 2000 entries the function's dictionary stops accepting writes, including
                // updates of keys already present.
                if (FDoubleCache[(int)Func].Count < MaxCount)
                    FDoubleCache[(int)Func][Key] = Value;
            }
        }

        internal void ZeroInZeroOut(DarkenFunction Func, MyFlagsEnum Key, JsonArray Value)
        {
            if (!Key.WhereWritten && FArrayCache != null)
            {
                if (FArrayCache[(int)Func] == null) FArrayCache[(int)Func] = new Dictionary<MyFlagsEnum, JsonArray>();

                if (FArrayCache[(int)Func].Count < MaxCount)//Just in case we put too many objects. 
                    FArrayCache[(int)Func][Key] = Value;
            }
        }
    }
}
#pragma warning restore 1591 
