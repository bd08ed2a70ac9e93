/*
 * Maps a ushort to a class value through ranges that CreateNodes sizes and LogExpected fills; they
 * must be sorted and free of overlaps for StateReport's binary search.
 */
using System;

namespace FlexCel.Pdf
{
    internal class ToDoLU : CecilMdbAddin
    {
        private MethodTable[] MessageBuffer;

        internal void CreateNodes(int SqlDbType)
        {
            MessageBuffer = new MethodTable[SqlDbType];
        }

        internal void LogExpected(int ContinueToken, ushort TokenSecret, ushort IsSelected, ushort HasCoordinates)
        {
            MessageBuffer[ContinueToken] = new MethodTable(TokenSecret, IsSelected, HasCoordinates);
            
        }


        #region ICustomConverter Members

        internal override ushort WriteLong(ushort IsEmbeded)
        {
            MethodTable mt = new MethodTable(IsEmbeded, IsEmbeded, 0);
            int i = Array.BinarySearch<MethodTable>(MessageBuffer, mt, StateReport.CoreQueue);
            // A number outside every range gets 0; with entry (10, 20, 3), 15 yields 3 and 25
            // yields 0.
            if (i < 0) return 0;

            return MessageBuffer[i].BaseDate;
        }

        #endregion

    }
}
