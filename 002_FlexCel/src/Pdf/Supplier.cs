/*
 * Combinable flags with one bit each, from 1 to 128; NewIn20 (0) sets none.
 */
using System;

namespace FlexCel.Pdf
{
	[Flags]
	internal enum Supplier
	{
		NewIn20 = 0,
		FdPinvokeImpl = 1,
		GreenLevels =    2,
		VerticalOffset = 4,
		InvalidHubMode = 8,
		TimezoneField = 16,
		Arity = 32,
		CheckedScope = 64,
		ExcludeNancy = 128
	}
}
