/*
 * Holds two int and double pairs, a Limit, a flag and kept XML elements. RelativeUrls returns a
 * copy that carries every one of these values, with Bits taken through GetRootScope, and MoveNext
 * passes Bits by ref to ForProperty.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TwitterConfig
	{
        internal int IntValue1;
        internal double DoubleValue1;
        internal int IntValue2;
        internal double DoubleValue2;
        /// <summary>
        /// A new TwitterConfig has Limit 30, and RelativeUrls copies the current value, so a
        /// changed Limit survives copying.
        /// </summary>
        internal int Limit = 30;
        internal bool Flag;
        public TKeptXmlElementList Bits;

        internal TwitterConfig RelativeUrls()
		{
            return new TwitterConfig() {
                IntValue1 = this.IntValue1, 
                DoubleValue1 = this.DoubleValue1, 
                IntValue2 = this.IntValue2, 
                DoubleValue2 = this.DoubleValue2, 
                Flag = this.Flag, 
                Limit = this.Limit, 
                Bits = TKeptXmlElementList.GetRootScope(this.Bits)
            };
		}
		
        internal void MoveNext(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref Bits, encoder);
		}		

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref int o34cd9687836a4c9ea7c45ad0dfb65c0a => ref IntValue1;
		internal ref double i4125eabbd2e24495a707893ce9ad3c62 => ref DoubleValue1;
		internal ref int e3613dde9e3034895856897defe951f82 => ref IntValue2;
		internal ref double s787fa4bd09764fb2a74e5676815b49fe => ref DoubleValue2;
		internal ref bool kc091fe6868614bdf916266cefeb56222 => ref Flag;
		internal ref int ub407bdf19867466a969583237fadc364 => ref Limit;
		internal ref TKeptXmlElementList t006a0b7745fe4b63ba849abe4b3a81b1 => ref Bits;
		#endregion
	}
}
