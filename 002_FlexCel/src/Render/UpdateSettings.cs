#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run from 0 to 2, and ResponseBytes is the default.
	/// </summary>
	enum UpdateSettings
	{
		ResponseBytes = 0x00000000, // ResponseBytes
		IpNone = 0x00000001, // IpNone
		Intersection = 0x00000002, // Intersection
	} ; // UpdateSettings
} // namespace FlexCel.Render
