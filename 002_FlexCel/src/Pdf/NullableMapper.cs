/*
 * Pairs a long with an optional byte; EmptyBuffer is false from the one-argument constructor and
 * true when the byte is given.
 */
namespace FlexCel.Pdf
{
	internal struct NullableMapper
	{
		public readonly long Useragent;
		public readonly byte Macro;
		public bool EmptyBuffer;

		public NullableMapper(long AccessorAdd)
		{
			Useragent = AccessorAdd;
			Macro = default;
			EmptyBuffer = false;
		}

		public NullableMapper(long Bounds, byte EmptyMember)
		{
			Useragent = Bounds;
			Macro = EmptyMember;
			EmptyBuffer = true;
		}
	}
}
