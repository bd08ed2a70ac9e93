/*
 * A list of RESTCommand items with value equality. Two lists are equal when their counts match and
 * each position holds items that are equal under object.Equals, so the order of items matters.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class MockDatabase : List<RESTCommand>
    {
        public override bool Equals(object IsCharSetAuto)
        {
            MockDatabase d2 = IsCharSetAuto as MockDatabase;
            if (d2 == null) return false;

            if (d2.Count != Count) return false;

            for (int i = 0; i < Count; i++)
            {
                if (!object.Equals(this[i], d2[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// The hash is built from the items, so two equal lists hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Seeding with Count and folding each item in as Result * 31 + hash makes order
                // count, and null items add 0. For two items hashing 1 and 2 this gives (2 * 31 +
                // 1) * 31 + 2 = 1955. unchecked lets a large product wrap around instead of
                // throwing.
                int Result = Count;
                for (int i = 0; i < Count; i++)
                {
                    Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
                }
                return Result;
            }
        }
    }
}
