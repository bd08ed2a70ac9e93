/*
 * An int-backed enum in the Pdf namespace holding four fixed 32-bit hexadecimal constants.
 */
namespace FlexCel.Pdf
{
	internal enum Country : int
	{
		ClearLogButton = 0x49484452,
		StateInactive = 0x49444154,
		GroupHasItems = 0x504C5445,
		CurrentNSVar = 0x74524E53
	}
}
