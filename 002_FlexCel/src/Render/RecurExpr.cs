#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run from 0 to 2, and CheckedContext is the default.
	/// </summary>
	enum RecurExpr
	{
		CheckedContext = 0x00000000, // CheckedContext
		ImageUrl = 0x00000001, // ImageUrl
		ElementMap = 0x00000002, // ElementMap
	} ; // RecurExpr
} // namespace FlexCel.Render
