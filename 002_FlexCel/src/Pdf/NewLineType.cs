#pragma warning disable 109

namespace FlexCel.Pdf
{
	/// <summary>
	/// Values run contiguously from 0 to 3, and 0 is the default.
	/// </summary>
	enum NewLineType
	{
		InstanceName = 0x00000000, // InstanceName
		FunctionName = 0x00000001, // FunctionName
		Interactive = 0x00000002, // Interactive
		LocalType = 0x00000003, // LocalType
	} ; // NewLineType
} // namespace FlexCel.Pdf
