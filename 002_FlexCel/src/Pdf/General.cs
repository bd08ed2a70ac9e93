/*
 * Holds two unsigned 32-bit values, DrawFrame and TimedOut, set together by the constructor.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct General
	{
		internal UInt32 DrawFrame;
		internal UInt32 TimedOut;

		internal General(UInt32 aFirst, UInt32 aSecond)
		{
			DrawFrame = aFirst;
			TimedOut = aSecond;
		}
	}
}
