/*
 * Three consecutive codes from zero, so StreamAndCsv is the default value.
 */
#pragma warning disable 109

namespace FlexCel.Render
{
	enum FakePolicy5
	{
		StreamAndCsv = 0x00000000, // StreamAndCsv
		SaltSize = 0x00000001,
		TheContentType = 0x00000002,
	} ; // FakePolicy5
} // namespace FlexCel.Render
