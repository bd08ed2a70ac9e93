/*
 * Single-flag record; the bool constructor builds a blank two-byte record via this() and then sets
 * the flag through IncludeFiles.
 */
namespace FlexCel.XlsAdapter
{
    internal class IdType : CustomProfile1
    {
        internal IdType(int FileSize, byte[] Keyslots, TFormulaChain GoBackToStart)
            : base(FileSize, Keyslots, GoBackToStart)
        {
        }

        internal IdType()
            : base(0x19, new byte[2], null)
        {
        }

        internal IdType(bool PreField)
            : this()
        {
            IncludeFiles = PreField;
        }
}
}
