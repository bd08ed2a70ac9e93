/*
 * Immutable pair of an int and a long, both fixed by the constructor.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal struct MvxTrace
	{
		public readonly int OriginalColor;

		public readonly long InvLogMax;

		public MvxTrace(int Height, long LongValue)
		{
			OriginalColor = Height;
            InvLogMax = LongValue;
        }
	}
}
