/*
 * Flags enum that mixes single-bit members with masks over bit groups.
 */
using System;

namespace FlexCel.Pdf
{
	[FlagsAttribute]
	internal enum OwinConstants
	{
		/// <summary>
		/// Masks the low sixteen bits, 0x0000ffff.
		/// </summary>
		PocoChild = 0xffff,
		SerializedTask = 0x1000000,
		LetKeywordRole = 0x2000000,
		LayoutCache = 0x4000000,
		AuthBasic401 = 0x8000000,
		Negative = 0x10000000,
		Modifications = 0x20000000,
		StoppingTime = 0x80000,
		YyRindex = 0x40000,
		Html4Colors = 0x20000,
		FakeDnsDescr = 0x10000,
		/// <summary>
		/// Equals 0x80000 | 0x40000 | 0x20000 | 0x10000, the four single bits above.
		/// </summary>
		PersonName = 0xf0000,
	}
}
