/*
 * Flags enum of five single bits, 1 to 16, combinable by bitwise or.
 */
using System;

namespace FlexCel.XlsAdapter
{
	[Flags]
	internal enum GrandChild
	{
		WindDelta = 0x00000001,
		LogicAnd = 0x00000002,
		HeapList = 0x00000004,
		BaseDate = 0x00000008,
		VimBufferData = 0x00000010
	}
}
