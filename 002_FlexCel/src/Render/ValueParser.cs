#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// The 21 values run contiguously from 0 to 0x14, that is 20, so a value v names a member
	/// exactly when 0 &lt;= v &lt;= 20.
	/// </summary>
	enum ValueParser
	{
		Tokens = 0x00000000, // Tokens
		GenderLabel = 0x00000001, // GenderLabel
		DefaultSchema = 0x00000002,
		ConfigMember = 0x00000003, // ConfigMember
		TagNoWrap = 0x00000004, // TagNoWrap
		OrderHelper = 0x00000005,
		TypeIdentity = 0x00000006,
		CompilePathVar = 0x00000007, // CompilePathVar
		GroupLocked = 0x00000008, // GroupLocked
		Label4 = 0x00000009,
		TimeDefault = 0x0000000A,
		CastPattern = 0x0000000B, // CastPattern
		VisualBuffer = 0x0000000C, // VisualBuffer
		ErrorException = 0x0000000D, // ErrorException
		MapSize = 0x0000000E, // MapSize
		Prepare3 = 0x0000000F, // Prepare3
		SparseFile = 0x00000010, // SparseFile
		PInvokeMethod = 0x00000011, // PInvokeMethod
		ReadBytes = 0x00000012, // ReadBytes
		RetryPolicies = 0x00000013, // RetryPolicies
		HTBOTTOM = 0x00000014, // HTBOTTOM
	} ; // ValueParser
} // namespace FlexCel.Render
