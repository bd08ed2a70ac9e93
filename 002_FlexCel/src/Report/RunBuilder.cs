#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Values run from 0 to 2, and WriteRes is the default.
	/// </summary>
	enum RunBuilder
	{
		WriteRes = 0x00000000, // WriteRes
		Steppers = 0x00000001, // Steppers
		DotNet35List = 0x00000002, // DotNet35List
	} ; // RunBuilder
} // namespace FlexCel.Report
