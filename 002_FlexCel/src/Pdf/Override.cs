/*
 * Five explicit nonzero 32-bit codes, plus UsedTypes as the zero default.
 */
namespace FlexCel.Pdf
{
	internal enum Override
	{
		UsedTypes = 0,
		UnsafeScope = 1229472850,
		Children = 1229209940,
		CookieStore = 1347179589,
		WriteFloat = 1951551059,
		DatabasePath = 1883789683,
	}
}
