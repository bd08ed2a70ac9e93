/*
 * Holds two values and a ushort array that GetIsComplete stores by reference, without copying.
 */
using System;








namespace FlexCel.Pdf

{
    internal class PropertySig

    {

        public uint GoBack;
        internal ushort Casesensitive;
        private UInt16[] KeySelector;
        internal void GetIsComplete(ushort[] HookFormSubmit)
        {
            KeySelector = HookFormSubmit;
        }


    }

}
