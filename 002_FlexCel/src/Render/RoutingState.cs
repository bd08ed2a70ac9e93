#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run contiguously from 0 to 4, and OnlyChild is the default.
	/// </summary>
	enum RoutingState
	{
		OnlyChild = 0x00000000, // OnlyChild
		FloatRE = 0x00000001,
		TheTarget = 0x00000002, // TheTarget
		Projector = 0x00000003,
		ReparsePoint = 0x00000004, // ReparsePoint
	} ; // RoutingState
} // namespace FlexCel.Render
