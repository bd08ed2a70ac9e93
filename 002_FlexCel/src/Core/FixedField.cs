/*
 * Holds three boolean flags, and ConcatLines returns the preset with the first two true and the
 * third false.
 */
namespace FlexCel.Core
{
    internal struct FixedField
    {
        internal static FixedField ConcatLines()
        {
            return new FixedField { UserTimeZone = true, GridFile = true, ThreadKey = false };
        }

        public bool UserTimeZone;
        public bool GridFile;
        public bool ThreadKey;
    }
}
