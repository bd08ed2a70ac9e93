/*
 * Two unsigned 16-bit fields in one struct, both zero by default.
 */
namespace FlexCel.Pdf
{
	internal struct FixedBufferPtr
	{
		public ushort DefaultValues;
		public ushort SEMICOLON;
	}
}
