/*
 * Pairs two boolean flags as a value type whose ==, !=, Equals(object) and GetHashCode all use
 * both flags, so values that compare equal also hash alike.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct MyEnum2
	{
		internal bool _chldR1;
		internal bool _chldR2;
        public static bool operator==(MyEnum2 a, MyEnum2 b)
        {
            return (a._chldR1 == b._chldR1 && 
                    a._chldR2 == b._chldR2);
        }

        public static bool operator !=(MyEnum2 a, MyEnum2 b)
        {
            return !(a==b);
        }

        public override bool Equals(object obj)
        {
            MyEnum2 tmp;
            // Anything that IsValType does not unpack into this struct counts as unequal.
            if (!FlxUtils.IsValType(obj, out tmp)) return false;
            return tmp == this;
        }

        public override int GetHashCode()
        {
            return FlxHash.HashCodes(_chldR1, _chldR2);
        }
    }
}
