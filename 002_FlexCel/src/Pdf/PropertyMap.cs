/*
 * Assigns fixed hexadecimal codes to seven names, listed out of numeric order.
 */
#pragma warning disable 109

namespace FlexCel.Pdf
{
	enum PropertyMap
	{
		Minfos = 0x0000200C,
		FlagNone = 0x0000200D,
		IsAnonymous = 0x0000179A,
		Label5 = 0x000017B6,
		AssetPath = 0x000017C6,
		Verbose = 0x000017C1,
		SZARRAY = 0x000017D2,
	} ; // PropertyMap
} // namespace FlexCel.Pdf
