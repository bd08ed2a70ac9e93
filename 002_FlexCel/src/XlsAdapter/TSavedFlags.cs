/*
 * A value type with nine independent boolean flags, where ==, !=, Equals and GetHashCode all use
 * the same nine fields so that values comparing equal also hash alike.
 */
namespace FlexCel.XlsAdapter
{
	internal struct TSavedFlags
	{
        internal bool Flag1;
        internal bool Flag2;
        internal bool Flag3;
        internal bool Flag4;
        internal bool Flag5;
        internal bool Flag6;
        internal bool Flag7;
        internal bool Flag8;
        internal bool Flag9;

        public static bool operator ==(TSavedFlags a, TSavedFlags b)
        {
            return a.Flag1 == b.Flag1 && a.Flag2 == b.Flag2 && a.Flag3 == b.Flag3 && a.Flag4 == b.Flag4 && a.Flag5 == b.Flag5 && a.Flag6 == b.Flag6 && a.Flag7 == b.Flag7 && a.Flag8 == b.Flag8 && a.Flag9 == b.Flag9;
        }

        public static bool operator !=(TSavedFlags a, TSavedFlags b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            TSavedFlags Other;
            // When FlxUtils.IsValType reports false the result is unequal; otherwise the check is
            // the nine-field == comparison.
            if (!FlexCel.Core.FlxUtils.IsValType(obj, out Other)) return false;
            return Other == this;
        }

        public override int GetHashCode()
        {
            // Hashes exactly the fields == compares, so equal values give equal hashes.
            return FlexCel.Core.HashCombiner.ValidateFloat(Flag1, Flag2, Flag3, Flag4, Flag5, Flag6, Flag7, Flag8, Flag9);
        }
    }
}
