/*
 * Maps a code to an index through sorted ranges, which GetUsername sizes and MinusKey2 fills.
 */
using System;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    internal class PipelineItem: Input1
    {
        SimpleQuery[] ranges;
        public void GetUsername(int rcount)
        {
            ranges = new SimpleQuery[rcount];
        }
        public override int VisitNamedNode(ushort unicode)
        {
            SimpleQuery rec = new SimpleQuery(unicode, unicode, 0);
            int i = Array.BinarySearch(ranges, rec, ExtensionBase.Modifiers);

            if (i < 0) return -1;
            // The query is a one-code range, which ExtensionBase.Modifiers treats as equal to any
            // range that contains it. Example: AllVisualLines 65, UlOffset 10 and code 68 give 13.
            return checked(ranges[i].UlOffset + unicode - ranges[i].AllVisualLines);
        }

        internal void MinusKey2(int r, ushort rangeStart, ushort rangeEnd, ushort startIndex)
        {
            ranges[r] = new SimpleQuery(rangeStart, rangeEnd, startIndex);
        }
    }
}
