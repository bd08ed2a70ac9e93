/*
 * Four consecutive codes, 0 to 3, so Animating, as zero, is the default.
 */
#pragma warning disable 109

namespace FlexCel.Render
{
	enum StubConnection
	{
		Animating = 0x00000000,
		FixedSysString = 0x00000001,
		EndDate = 0x00000002,
		ReferencedType = 0x00000003,
	} ; // StubConnection
} // namespace FlexCel.Render
