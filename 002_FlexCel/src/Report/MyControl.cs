#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Values run from 0 to 2, and IntoAttribute is the default.
	/// </summary>
	enum MyControl
	{
		IntoAttribute = 0x00000000, // IntoAttribute
		ScrollPause = 0x00000001, // ScrollPause
		CchBuffer = 0x00000002, // CchBuffer
	} ; // MyControl
} // namespace FlexCel.Report
