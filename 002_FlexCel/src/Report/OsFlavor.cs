#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Both values are negative, -1 and -2, so default(OsFlavor), which is zero, names no member.
	/// </summary>
	enum OsFlavor
	{
		AllDone = unchecked((int) 0xFFFFFFFF), // AllDone
		SuccessMode = unchecked((int) 0xFFFFFFFE), // SuccessMode
	} ; // OsFlavor
} // namespace FlexCel.Report
