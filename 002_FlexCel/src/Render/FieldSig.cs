#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run contiguously from 0 to 6, so any int outside that range names no member even
	/// though a cast accepts it.
	/// </summary>
	enum FieldSig
	{
		PixelDepth = 0x00000000, // PixelDepth
		SubStructInfo = 0x00000001, // SubStructInfo
		CallFilters = 0x00000002, // CallFilters
		FileSystemRaw = 0x00000003, // FileSystemRaw
		DirectCall = 0x00000004, // DirectCall
		DecimalType = 0x00000005, // DecimalType
		FallbackBinder = 0x00000006, // FallbackBinder
	} ; // FieldSig
} // namespace FlexCel.Render
