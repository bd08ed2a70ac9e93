#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run contiguously from 0 to 5, and Canvas is the default.
	/// </summary>
	enum TShadowType
	{
		Canvas = 0x00000000,
		Vbpoff = 0x00000001, // Vbpoff
		KeywordTable = 0x00000002, // KeywordTable
		SwitchProxy = 0x00000003, // SwitchProxy
		CanRead = 0x00000004, // CanRead
		DoUntil = 0x00000005, // DoUntil
	} ; // TShadowType
} // namespace FlexCel.Render
