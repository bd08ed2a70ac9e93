#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run from 0 to 2, and EventB is the default.
	/// </summary>
	enum TwoExtension
	{
		EventB = 0x00000000, // EventB
		IsRaisingEvent = 0x00000001,
		GetMore = 0x00000002, // GetMore
	} ; // TwoExtension
} // namespace FlexCel.Render
