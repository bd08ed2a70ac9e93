/*
 * Holds a public uint and a ushort array that AddBefore replaces by reference, without copying it.
 */
namespace FlexCel.Pdf
{
    internal class BindingAuto
    {
        public uint UserCallback;
        private ushort[] Commutes;

        internal void AddBefore(ushort[] IsDocumentType)
        {
            Commutes = IsDocumentType;
        }
    }
}
