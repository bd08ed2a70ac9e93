/*
 * Holds two numeric fields and an array of 16-bit values, which ShouldHave stores by reference
 * rather than copying.
 */
namespace FlexCel.Pdf
{
    using FlexCel.Core;

    internal class AppRoutes
    {
        internal ushort EnabledDefault;
        public uint AllTypes;
        ushort[] TargetType;

        internal void ShouldHave(ushort[] ConfigPath)
        {
            TargetType = ConfigPath;
        }

    }

}
