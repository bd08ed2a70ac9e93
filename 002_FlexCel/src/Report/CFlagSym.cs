#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// The 67 values run contiguously from 0 to 0x42, that is 66, with no gaps. Inserting a member
	/// anywhere but the end requires renumbering every later one by hand.
	/// </summary>
	enum CFlagSym
	{
		/// <summary>
		/// FNoName is zero, so default(CFlagSym) and an uninitialized field read as FNoName.
		/// </summary>
		FNoName = 0x00000000, // FNoName
		ThrowError = 0x00000001, // ThrowError
		SecureConfig = 0x00000002, // SecureConfig
		InsideGrip = 0x00000003, // InsideGrip
		LoBounds = 0x00000004, // LoBounds
		Wildcard = 0x00000005, // Wildcard
		WordBorder = 0x00000006, // WordBorder
		JobName = 0x00000007, // JobName
		FieldInits = 0x00000008, // FieldInits
		XmlCData = 0x00000009, // XmlCData
		TransStart = 0x0000000A, // TransStart
		AcceptPoolSize = 0x0000000B,
		DbPathCmd = 0x0000000C, // DbPathCmd
		EnvVar1Key = 0x0000000D, // EnvVar1Key
		FnDo10 = 0x0000000E, // FnDo10
		ModelChildren = 0x0000000F, // ModelChildren
		Indices = 0x00000010,
		Finders = 0x00000011, // Finders
		BoolPrimitive = 0x00000012, // BoolPrimitive
		AccessPolicy = 0x00000013, // AccessPolicy
		Padding = 0x00000014, // Padding
		ExternAlias = 0x00000015,
		TfPos3 = 0x00000016, // TfPos3
		CodeSettings = 0x00000017, // CodeSettings
		Faulted = 0x00000018,
		TestPass = 0x00000019, // TestPass
		CountProperty = 0x0000001A,
		AutoLayout = 0x0000001B, // AutoLayout
		InitObject = 0x0000001C, // InitObject
		EventCalls = 0x0000001D, // EventCalls
		Enabled = 0x0000001E,
		IsWarnEnabled = 0x0000001F,
		CursorZoomOut = 0x00000020, // CursorZoomOut
		MetadataHeader = 0x00000021, // MetadataHeader
		MissingValue = 0x00000022, // MissingValue
		SizeOfRawData = 0x00000023, // SizeOfRawData
		FlagOff = 0x00000024, // FlagOff
		ColorRange = 0x00000025, // ColorRange
		Sessionless = 0x00000026, // Sessionless
		IsStruct = 0x00000027, // IsStruct
		CurrentTotal = 0x00000028, // CurrentTotal
		Ptrmode = 0x00000029, // Ptrmode
		PreviousPoint = 0x0000002A, // PreviousPoint
		Picture = 0x0000002B, // Picture
		Reconnect = 0x0000002C, // Reconnect
		SampleCount = 0x0000002D, // SampleCount
		SpecialOpCode = 0x0000002E, // SpecialOpCode
		WcfAccessToken = 0x0000002F, // WcfAccessToken
		Overloads = 0x00000030,
		WriteCount = 0x00000031, // WriteCount
		HasCurrent = 0x00000032, // HasCurrent
		RemoteEndPoint = 0x00000033, // RemoteEndPoint
		KeyRole = 0x00000034, // KeyRole
		LockOnInsert = 0x00000035, // LockOnInsert
		Refanytype = 0x00000036, // Refanytype
		InlineSwitch = 0x00000037, // InlineSwitch
		EndObject = 0x00000038, // EndObject
		Rmeove = 0x00000039, // Rmeove
		GitPath = 0x0000003A, // GitPath
		RowSize = 0x0000003B, // RowSize
		StandardValues = 0x0000003C, // StandardValues
		RemoveBraces = 0x0000003D, // RemoveBraces
		LastFrameSize = 0x0000003E, // LastFrameSize
		Survivors = 0x0000003F, // Survivors
		DefaultMember = 0x00000040, // DefaultMember
		MinimaList = 0x00000041, // MinimaList
		/// <summary>
		/// This is the highest value, 0x42 or 66, so a loop over every member must stop here
		/// inclusively.
		/// </summary>
		SourceSpanVar = 0x00000042, // SourceSpanVar
	} ; // CFlagSym
} // namespace FlexCel.Report
