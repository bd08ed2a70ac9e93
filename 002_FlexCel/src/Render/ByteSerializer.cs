/*
 * Int enum with three consecutive values, 0 through 2.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	enum ByteSerializer : int
    {
		HwndParent = 0,
        ConferenceCode = 1,
        CorILFrame = 2
	}
}
