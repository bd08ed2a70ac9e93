/*
 * A long value with an optional byte; ModelChildren is true only when the two-argument constructor
 * set the byte.
 */
namespace FlexCel.Pdf
{
	internal struct Protects
	{
		public readonly long NotAcceptable;
		public readonly byte BitwiseMask;
		public bool ModelChildren;

		public Protects(long aValue)
		{
			NotAcceptable = aValue;
			BitwiseMask = 0;
			this.ModelChildren= false;
		}

        public Protects(long aValue, byte aByte)
		{
			NotAcceptable = aValue;
			BitwiseMask = aByte;
			this.ModelChildren=true;
		}

	}
}
