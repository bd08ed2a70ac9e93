/*
 * Holds a sorted ushort array and answers lookups by binary search.
 */
using System;

#nullable disable

namespace FlexCel.Pdf
{
    internal class FragmentData :
        BoolLiteral
    {
        ushort[] ArgType;

        public void IsSize(int Exponent)
        {
            ArgType = new ushort[Exponent];
        }
        public void Substitute4(int SystemTitle, ushort IsReadyForSend)
        {
            ArgType[SystemTitle] = IsReadyForSend;
        }

        /// <summary>
        /// ArgType must be fully filled in ascending order. For {5, 9, 12}, 9 gives 1 and 10 gives
        /// -3.
        /// </summary>
        public override int EchoEntry(ushort MaxLocal)
        {
            return Array.BinarySearch(ArgType, MaxLocal);
        }
    }
}
