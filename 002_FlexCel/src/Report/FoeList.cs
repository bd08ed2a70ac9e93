/*
 * Holds the row and column shift applied to stored range coordinates; a shifted coordinate past
 * MaxRow or MaxCol moves further by Length or ColLength.
 */
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.Report
{
    //Used to store information about offsets and other necessary stuff.
    internal class FoeList
    {
        internal int Row;
        internal int Column;
        internal int Length;
        internal int ColLength;
        internal int MaxRow;
        internal int MaxCol;

        internal FoeList(int aRow, int aColumn, int aLength, int aColLength, int aMaxRow, int aMaxCol)
        {
            Row = aRow;
            Column = aColumn;
            Length = aLength;
            ColLength = aColLength;
            MaxRow = aMaxRow;
            MaxCol = aMaxCol;
        }
    }
}
