#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Values run from 0 to 2, and BorderFrame is the default.
	/// </summary>
	enum Changing
	{
		BorderFrame = 0x00000000,
		MdReservedMask = 0x00000001,  // MdReservedMask
		LastStatement = 0x00000002, // LastStatement
	} ; // Changing
} // namespace FlexCel.Report
