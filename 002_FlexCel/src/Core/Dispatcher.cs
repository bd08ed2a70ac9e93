/*
 * Caches range results per function. RectangleTool is the value key: sheet, row and column bounds,
 * an extra number and three option flags. LineRange keeps one dictionary per function index, one
 * set of arrays for double results and one for CryptoKeyRow results. Nothing is looked up or
 * stored until CreateBuilder runs, and NormalIf2 turns caching off again. A key whose options set
 * Broker never reaches a dictionary.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Represents a range and its options, used as key in the cache of range results.
    /// </summary>
    internal struct RectangleTool
    {
        private readonly int Sheet1;
        private readonly int Sheet2;
        private readonly int Row1;
        private readonly int Col1;
        private readonly int Row2;
        private readonly int Col2;
        private readonly int Flags;

        private readonly double ExtraValue;

        internal readonly bool Broker;

        public RectangleTool(int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options)
            : this(Sheet1, Sheet2, Row1, Col1, Row2, Col2, 0, Options)
        {
        }

        public RectangleTool(int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, double ExtraValue, TEvalState Options)
        {
            this.Sheet1 = Sheet1;
            this.Sheet2 = Sheet2;
            this.Row1 = Row1;
            this.Col1 = Col1;
            this.Row2 = Row2;
            this.Col2 = Col2;

            // Only these three options become part of the key, so the same range evaluated with
            // different settings for them gets separate cache entries.
            Flags = 0;
            if (Options.ExecuteSubject) Flags |= 0x1;
            if (Options.VisibleFlag) Flags |= 0x2;
            if (Options.Limit) Flags |= 0x4;

            Broker = false;
            // If any of these other options is set, Broker becomes true. Lookups and stores then
            // skip the cache, which is why these options never need to be part of equality.
            if (Options.CachedElements != 0 || Options.TheName != 0 || Options.ModFlags != 0 || Options.RemovedText || Options.Complete.FindArticles != 0 || Options.Complete.Login1 != 0 || Options.NoTitle.FindArticles != 0 || Options.NoTitle.Login1 != 0)
            {
                Broker = true;
            }

            this.ExtraValue = ExtraValue;
        }

        public static bool operator ==(RectangleTool Key1, RectangleTool Key2)
        {
            // Broker is not compared here, because keys with Broker set are never put into a
            // dictionary.
            return Key1.Sheet1 == Key2.Sheet1 && Key1.Sheet2 == Key2.Sheet2 && Key1.Row1 == Key2.Row1 &&
                Key1.Col1 == Key2.Col1 && Key1.Row2 == Key2.Row2 && Key1.Col2 == Key2.Col2 &&
                Key1.ExtraValue == Key2.ExtraValue && Key1.Flags == Key2.Flags;
        }

        public static bool operator !=(RectangleTool Key1, RectangleTool Key2)
        {
            return !(Key1 == Key2);
        }

        public override int GetHashCode()
        {
            // Hashes the same fields that equality compares, so equal keys give equal hash codes.
            return AudienceScope.AddEventsRange
                (
                Sheet1, Sheet2, Row1, Col1, Row2, Col2,
                ExtraValue.GetHashCode(),
                Flags
                );
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RectangleTool))
            {
                return false;
            }

            return (RectangleTool)obj == this;
        }
    }

    internal class LineRange
    {
        /// <summary>
        /// A per-function cap. Once a dictionary holds 2000 entries, stores do nothing, but lookups
        /// still find the entries already there.
        /// </summary>
        private const int MaxCacheSize = 2000;

        private Dictionary<RectangleTool, double>[] DoubleCache;
        private Dictionary<RectangleTool, CryptoKeyRow>[] AverageCache;

        /// <summary>
        /// The arrays are indexed by the function enum cast to int, so those values must stay below
        /// 6 and 7. Each dictionary is created on its first store.
        /// </summary>
        internal void CreateBuilder()
        {
            DoubleCache = new Dictionary<RectangleTool, double>[6];
            AverageCache = new Dictionary<RectangleTool, CryptoKeyRow>[7];
        }

        /// <summary>
        /// Drops every cached result. Afterwards lookups return false and stores do nothing until
        /// CreateBuilder is called again.
        /// </summary>
        internal void NormalIf2()
        {
            DoubleCache = null;
            AverageCache = null;
        }

        /// <summary>
        /// Returns true and the cached value on a hit. It returns false with 0 when the key is
        /// Broker, caching is off, or nothing has been stored for this function yet.
        /// </summary>
        internal bool NotifyWatches(PdbSlot Func, RectangleTool Key, out double Result)
        {
            if (!Key.Broker && DoubleCache != null && DoubleCache[(int)Func] != null)
            {
                return DoubleCache[(int)Func].TryGetValue(Key, out Result);
            }

            Result = 0;
            return false;
		}

        /// <summary>
        /// Works like the double lookup, but gives null on a miss.
        /// </summary>
        internal bool ParseFalse(MvxColor Func, RectangleTool Key, out CryptoKeyRow Result)
		{
            if (!Key.Broker && AverageCache != null && AverageCache[(int)Func] != null)
            {
                return AverageCache[(int)Func].TryGetValue(Key, out Result);
            }

            Result = null;
            return false;
        }

        /// <summary>
        /// At the cap even an existing key is not overwritten. For example, with 2000 entries,
        /// storing a new result for a cached key leaves the old value in place.
        /// </summary>
        internal void ParseJson(PdbSlot Func, RectangleTool Key, double Result)
        {
            if (!Key.Broker && DoubleCache != null)
            {
                if (DoubleCache[(int)Func] == null) DoubleCache[(int)Func] = new Dictionary<RectangleTool, double>();

                if (DoubleCache[(int)Func].Count < MaxCacheSize)
                    DoubleCache[(int)Func][Key] = Result;
            }
        }

        /// <summary>
        /// Follows the same cap and Broker rules as the double store.
        /// </summary>
        internal void GetSearchUrl(MvxColor Func, RectangleTool Key, CryptoKeyRow Result)
        {
            if (!Key.Broker && AverageCache != null)
            {
                if (AverageCache[(int)Func] == null) AverageCache[(int)Func] = new Dictionary<RectangleTool, CryptoKeyRow>();

                if (AverageCache[(int)Func].Count < MaxCacheSize)
                    AverageCache[(int)Func][Key] = Result;
            }
        }
    }
}
