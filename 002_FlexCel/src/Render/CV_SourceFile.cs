#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// Values run contiguously from 0 to 3, and CamelCase is the default.
	/// </summary>
	enum CV_SourceFile
	{
		CamelCase = 0x00000000,
		FlushLocker = 0x00000001, // FlushLocker
		MoveAllForward = 0x00000002, // MoveAllForward
		WButton = 0x00000003, // WButton
	} ; // CV_SourceFile
} // namespace FlexCel.Render
