/*
 * Three consecutive codes from zero, so Verbatim is the default value.
 */
#pragma warning disable 109

namespace FlexCel.Render
{
	enum FakeTableIndex
	{
		Verbatim = 0x00000000,
		Assocs = 0x00000001,
		OauthVersion = 0x00000002,
	} ; // FakeTableIndex
} // namespace FlexCel.Render
