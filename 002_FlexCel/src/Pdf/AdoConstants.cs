/*
 * Groups one ushort value with two Tokens values in a plain struct.
 */
namespace FlexCel.Pdf
{
	internal struct AdoConstants
	{
		public ushort ReturnValues;
		public Tokens FormatterType;
        public Tokens StateComplete;
	}
}
