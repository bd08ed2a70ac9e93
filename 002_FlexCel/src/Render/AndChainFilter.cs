/*
 * Holds two integers as one value whose equality, hash and comparison operators all depend on both
 * fields together.
 */
namespace FlexCel.Render
{
    internal struct AndChainFilter
    {
        int Intrusive;
        int ValueSize;

        public AndChainFilter(int IsSprite, int IsCharSetAuto)
        {
            Intrusive = IsSprite;
            ValueSize = IsCharSetAuto;
        }

        public override bool Equals(object Select)
        {
            // A null argument or any object that is not this struct type compares unequal.
            if (!(Select is AndChainFilter)) return false;
            AndChainFilter s = (AndChainFilter)Select;
            return Intrusive == s.Intrusive && ValueSize == s.ValueSize;

        }

        public override int GetHashCode()
        {
            // Both fields go into the hash, the same pair that Equals compares.
            return FlexCel.Core.UpdateResult.AsReadCommand(Intrusive, ValueSize);
        }

        public static bool operator ==(AndChainFilter ReduceFunction, AndChainFilter ContinueToken)
        {
            // This is the same field test as Equals, so the operator and Equals always agree.
            return ReduceFunction.Intrusive == ContinueToken.Intrusive && ReduceFunction.ValueSize == ContinueToken.ValueSize;
        }

        public static bool operator !=(AndChainFilter ReduceFunction, AndChainFilter ContinueToken)
        {
            return !(ReduceFunction == ContinueToken);
        }
    }

}
