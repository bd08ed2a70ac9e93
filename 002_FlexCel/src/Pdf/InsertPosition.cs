/*
 * Plain struct pairing a jagged integer array with a DropPlace array.
 */
#region Using directives

using FlexCel.Pdf;

#endregion

namespace FlexCel.Pdf
{
    internal struct InsertPosition
    {
        public int[][] LogsDescr;
        public DropPlace[] GetStoreAction;
    }
}
