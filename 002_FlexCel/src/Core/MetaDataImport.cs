/*
 * Pair of ints whose PreviousUrl and Saturation getters read zero as unset and return 10 and 11
 * instead; for example, (0, 5) reads as 10 and 5.
 */
namespace FlexCel.Core
{
    internal struct MetaDataImport
    {
        public int BitwiseOrRole;
        public int Blocks; //actually a byte

        public MetaDataImport(int side1, int side2)
        {
            BitwiseOrRole = side1;
            Blocks = side2;
        }

        public int PreviousUrl
        {
            get 
			{
				if (BitwiseOrRole == 0) return 10;
				return BitwiseOrRole;
			}
        }

        public int Saturation
        {
            get 
			{
				if (Blocks == 0) return 11;
				return Blocks;
			}
        }
    }
}
