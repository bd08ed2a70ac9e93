/*
 * A value key made of two ints. Equals and == both compare index and vectorIndex, and the hash is
 * built from the same two values, so equal keys can be used together in hashed collections.
 */
namespace FlexCel.Render
{
    internal struct NewTypeContext
    {
        private int index;
        private int vectorIndex;

        public NewTypeContext(int index, int vectorIndex)
        {
            this.index = index;
            this.vectorIndex = vectorIndex;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is NewTypeContext)) return false;
            NewTypeContext im = (NewTypeContext)obj;

            return index == im.index && vectorIndex == im.vectorIndex;
        }

        public override int GetHashCode()
        {
            // Hashes both fields together through Reflection.TestAsDouble, so keys that differ in
            // either int can spread apart.
            return FlexCel.Core.Reflection.TestAsDouble(new int[] { index, vectorIndex });
        }

        public static bool operator ==(NewTypeContext im1, NewTypeContext im2)
        {
            return im1.index == im2.index && im1.vectorIndex == im2.vectorIndex;
        }
        
        public static bool operator !=(NewTypeContext im1, NewTypeContext im2)
        {
            return !(im1 == im2);
        }
    }
}
