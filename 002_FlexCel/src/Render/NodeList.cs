#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run contiguously from 0 to 4, and PrefixElement is the default.
	/// </summary>
	enum NodeList
	{
		PrefixElement = 0x00000000, // PrefixElement
		CurComment = 0x00000001,
		Adapter = 0x00000002, // Adapter
		FnDo11 = 0x00000003,
		TypeToLog = 0x00000004, // TypeToLog
	} ; // NodeList
} // namespace FlexCel.Render
