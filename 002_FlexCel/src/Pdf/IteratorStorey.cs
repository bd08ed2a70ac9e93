/*
 * Value struct that pairs one ushort with two Handlers fields.
 */
namespace FlexCel.Pdf
{
	internal struct IteratorStorey
	{
		public ushort InstanceVar;
		public Handlers GlobalIgnore;
		public Handlers InjectNodes;
	}
}
