/*
 * Holds a uint, a ushort and an array that SplitName stores by reference.
 */
namespace FlexCel.Pdf
{
internal class SomeEnum
    {
        public uint FnDo15;
        internal ushort CurrentVersion;
        private ushort[] Hseparator3;
                internal void SplitName(ushort[] PhysicalPaths) { Hseparator3 = PhysicalPaths; }
    }

}
