/*
 * Holds two integers and orders instances by PlusMe alone, so HasWin32Caret never affects sorting
 * and any object that is not a ConfirmOrder sorts first.
 */
#nullable disable
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
    internal class ConfirmOrder: IComparable 
    {
        internal int PlusMe;
        internal int HasWin32Caret;

        internal ConfirmOrder(int bollardbox, int priorbox)
        {
			PlusMe = bollardbox;
            HasWin32Caret = priorbox;
        }

        #region IComparable Members
        public int CompareTo(object obj)
        {
            ConfirmOrder b = obj as ConfirmOrder;
            if (b == null) return -1;
            return PlusMe.CompareTo(b.PlusMe);
		}
        #endregion
    }
}
