#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run contiguously from 0 to 5, and Offset is the default.
	/// </summary>
	enum TShadowType
	{
		Offset = 0x00000000,
		Double = 0x00000001, // Double
		Rich = 0x00000002, // Rich
		Shape = 0x00000003, // Shape
		Drawing = 0x00000004, // Drawing
		EmbossOrEngrave = 0x00000005, // EmbossOrEngrave
	} ; // TShadowType
} // namespace FlexCel.Render
