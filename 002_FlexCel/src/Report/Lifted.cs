#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Values run contiguously from 0 to 4, and LogFactory is the default.
	/// </summary>
	enum Lifted
	{
		LogFactory = 0x00000000, // LogFactory
		CheckRed = 0x00000001, // CheckRed
		RootRole = 0x00000002, // RootRole
		HexInteger = 0x00000003, // HexInteger
		Ambdata = 0x00000004, // Ambdata
	} ; // Lifted
} // namespace FlexCel.Report
