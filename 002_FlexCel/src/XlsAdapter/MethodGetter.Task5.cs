using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Limit starts at 30 when not set.
	/// </summary>
	internal class TwitterConfig
	{
        internal int IntValue1;
        internal double DoubleValue1;
        internal int IntValue2;
        internal double DoubleValue2;
        internal int Limit = 30;
        internal bool Flag;
        public BitVector16 Bits;

        /// <summary>
        /// All fields are value types, so this member-wise copy has nothing shared with the source;
        /// Bits goes through GetRootScope like the other holders.
        /// </summary>
        internal TwitterConfig RelativeUrls()
		{
            return new TwitterConfig() {
                IntValue1 = this.IntValue1, 
                DoubleValue1 = this.DoubleValue1, 
                IntValue2 = this.IntValue2, 
                DoubleValue2 = this.DoubleValue2, 
                Flag = this.Flag, 
                Limit = this.Limit, 
                Bits = BitVector16.GetRootScope(this.Bits)
            };
		}
		
        internal void MoveNext(SybevoEncoder encoder)
		{
			BitVector16.ForProperty(ref Bits, encoder);
		}		
	}
}
