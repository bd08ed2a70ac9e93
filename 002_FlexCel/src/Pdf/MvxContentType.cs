/*
 * Three ushorts; OverlayBlendOp reads StaticClass as the start of a range and UsedTypes as the
 * value that start maps to.
 */
namespace FlexCel.Pdf
{
    internal struct MvxContentType
    {
        public ushort StaticClass;
        public ushort LastLeft;
        public ushort UsedTypes;

        public MvxContentType(ushort StartTimeOfDay, ushort Arbiters, ushort IsFaulted)
        {
            StaticClass = StartTimeOfDay;
            LastLeft = Arbiters;
            UsedTypes = IsFaulted;
        }
    }
}
