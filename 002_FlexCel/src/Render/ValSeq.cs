/*
 * Orders cell ranges by top row then left column, or by left column first when the constructor
 * flag is true.
 */
using System.Collections.Generic;

using FlexCel.Core;



namespace FlexCel.Render
{
    internal class ValSeq : IComparer<TXlsCellRange>
    {
        private readonly bool Placemark;


        public ValSeq(bool SubClassMaps)

        {
            Placemark = SubClassMaps;
        }


        public int Compare(TXlsCellRange EnumBraceStyle, TXlsCellRange ObjectId)

        {
            int SubException;

            // When the flag is true, ranges are grouped by column before rows. The final Left
            // comparison then only breaks ties within the same row.
            if (Placemark)
            {
                SubException = EnumBraceStyle.Left.CompareTo(ObjectId.Left);
                if (SubException != 0) return SubException;
            }

            SubException = EnumBraceStyle.Top.CompareTo(ObjectId.Top);
            if (SubException != 0) return SubException;
            return EnumBraceStyle.Left.CompareTo(ObjectId.Left);
        }
    }
}
