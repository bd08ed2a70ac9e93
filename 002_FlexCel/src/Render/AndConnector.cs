/*
 * Three consecutive codes from zero, so EQUALS is the default value.
 */
#pragma warning disable 109

namespace FlexCel.Render
{
	enum AndConnector
	{
		EQUALS = 0x00000000,
		ResolveLinkTo = 0x00000001,
		ARGLIST = 0x00000002,
	} ; // AndConnector
} // namespace FlexCel.Render
