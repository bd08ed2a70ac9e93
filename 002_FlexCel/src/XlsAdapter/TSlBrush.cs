/*
 * A two-flag value type whose ==, !=, Equals and GetHashCode all use FlagA and FlagB, so two
 * instances compare and hash by value.
 */
namespace FlexCel.XlsAdapter
{
    internal struct TSlBrush
    {
        internal bool FlagA;
        internal bool FlagB;

        public static bool operator ==(TSlBrush a, TSlBrush b)
        {
            return a.FlagA == b.FlagA && a.FlagB == b.FlagB;
        }

        public static bool operator !=(TSlBrush a, TSlBrush b)
        {
            // Defined as the negation of ==, so the two operators never disagree.
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            TSlBrush Other;
            if (!FlexCel.Core.FlxUtils.IsValType(obj, out Other)) return false;
            return Other == this;
        }

        public override int GetHashCode()
        {
            return FlexCel.Core.HashCombiner.ValidateFloat(FlagA, FlagB);
        }
    }
}
