/*
 * A four-case enum numbered 0 to 3, and a struct of two ushort fields; UInt16 and ushort are the
 * same type.
 */
using System;

namespace FlexCel.Pdf
{
	internal enum ExistingArrays
	{
		IncludeLinks,

		TableHeap,

		RootFrame,

		ObjectArray,
	}

	internal struct XrdsPublisher
	{
		public UInt16 EndColumnKey;

		public ushort VnodeState;
	}
}
