#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Values run contiguously from 0 to 3, and FirstCheckIn is the default.
	/// </summary>
	enum OperatorInfo
	{
		FirstCheckIn = 0x00000000, // FirstCheckIn
		FakeDnsEntries = 0x00000001, // FakeDnsEntries
		AbandonMessage = 0x00000002, // AbandonMessage
		ReturnLabel = 0x00000003, // ReturnLabel
	} ; // OperatorInfo
} // namespace FlexCel.Report
