/*
 * Single-flag record; the bool constructor first builds a blank two-byte record through this() and
 * then sets the flag through IncludeFiles.
 */
namespace FlexCel.XlsAdapter
{
    internal class HeaderRequest : CustomProfile1
    {
        internal HeaderRequest(int CANCELLED, byte[] Booking, TFormulaChain SmallInteger)
            : base(CANCELLED, Booking, SmallInteger)
        {
        }

        internal HeaderRequest()
            : base(0x1AF, new byte[2], null)
        {
        }

        internal HeaderRequest(bool WasSuccessful)
            : this()
        {
            IncludeFiles = WasSuccessful;
        }



    }
}
