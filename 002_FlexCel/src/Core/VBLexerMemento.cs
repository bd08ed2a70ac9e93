#pragma warning disable 109

namespace FlexCel.Core
{
	/// <summary>
	/// Members carry explicit values, so reordering them keeps each value, but renumbering changes
	/// what existing integer casts map to.
	/// </summary>
	enum VBLexerMemento
	{
		RequestData = 0x00000000, // RequestData
		DivAssign = 0x00000001, // DivAssign
		SetCookie = 0x00000002, // SetCookie
		PrefixText = 0x00000003, // PrefixText
		ImportNothing = 0x00000004,
		TypeRef = 0x00000005, // TypeRef
		Socket = 0x00000006, // Socket
		Queues = 0x00000007, // Queues
	} ; // VBLexerMemento
} // namespace FlexCel.Core
