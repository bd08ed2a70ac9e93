/*
 * Orders EventLogTarget by its long key field, placing null before any non-null value and treating
 * two nulls as equal.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class MatchMode: IComparer<EventLogTarget>
    {
        public int Compare(EventLogTarget x, EventLogTarget y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;

            // Explicit comparisons give the sign of the result without subtracting two long
            // values.
            if (x.r3430c23f75754f02838a576e3661927a < y.r3430c23f75754f02838a576e3661927a) return -1;
            if (x.r3430c23f75754f02838a576e3661927a > y.r3430c23f75754f02838a576e3661927a) return 1;
            return 0;
        }
    }
}
