/*
 * Orders values by CtorDef only and ignores RecoverField. A null argument compares as greater, and
 * a non-TraceLog argument makes the cast throw.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal struct TraceLog: IComparable
    {
        internal uint RecoverField;

        internal uint CtorDef;

        public int CompareTo(object TypeParsers)
        {
            if (TypeParsers == null) return -1;

            TraceLog Fmt2 = (TraceLog)TypeParsers;

            return CtorDef.CompareTo(Fmt2.CtorDef);
        }
    }
}
