/*
 * Maps a ushort to an int through a range table that ResizeImage sizes and GetEndToken fills; the
 * entries must be in search order.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    internal class OverlayBlendOp : PluginFixture
    {
        private MvxContentType[] EventReaderId;

        public void ResizeImage(int OpenMethods)
        {
            this.EventReaderId = new MvxContentType[OpenMethods];
        }
        #region ISymbolTable Members
        public override int AddNamespaces(ushort Policies)
        {
            MvxContentType mt = new MvxContentType(Policies, Policies, 0);
            // The probe is a one-point range. A hit returns the base plus the offset into the
            // range, so entry (100, 110, 5) maps 103 to 5 + 103 - 100 = 8. A miss returns -1.
            int i = Array.BinarySearch<MvxContentType>(this.EventReaderId, mt, ListComparer.IsFound);
            if (i < 0) return -1;

            return this.EventReaderId[i].UsedTypes + Policies - this.EventReaderId[i].StaticClass;
        }

        #endregion

        internal void GetEndToken(int DifferentProp, ushort ResultString, ushort LocationEvent, ushort AsBsonArray)
        {
            this.EventReaderId[DifferentProp] = new MvxContentType(ResultString, LocationEvent, AsBsonArray);
        }
    }
}
