/*
 * A value type holding two unsigned 16-bit fields, copied whole on assignment.
 */
namespace FlexCel.Pdf
{
	internal struct VBDemo
	{
		public ushort UncheckedFunc;
		public ushort TagKey;
	}
}
