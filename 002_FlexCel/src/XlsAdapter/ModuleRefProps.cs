/*
 * Assigns hexadecimal codes in runs: 0x0 to 0xe, 0x10 to 0x1f, and 0x40 to 0x48, then four single
 * bits from 0x1000 to 0x8000, then 0xffff and 0xfff. IsOpen and InputPolicy share 0xfff, so
 * converting that value back to a name may give either.
 */
namespace FlexCel.XlsAdapter
{
	internal enum ModuleRefProps
	{
		FieldMarshals = 0x0,
		TypeParameter = 0x1,
		RvaTarget = 0x2,
		ResolveAll = 0x3,
		Deactivated = 0x4,
		Atypes = 0x5,
		Establised = 0x6,
		Importable = 0x7,
		MinorVersion = 0x8,
		NewPos = 0x9,
		Numeric = 0xa,
		VisualColumn = 0xb,
		LatestElement = 0xc,
		REFTYPE = 0xd,
		InitOnly = 0xe,
		MergeFile = 0x10,
		Flyweight = 0x11,
		ConfigMember = 0x12,
		DefinesCmd = 0x13,
		WebLink = 0x14,
		MemberNames = 0x15,
		StaticEvents = 0x16,
		Ldflda = 0x17,
		EmailTextBox = 0x18,
		FailedCount = 0x19,
		Encrypted = 0x1a,
		FindLoops = 0x1b,
		ShardID = 0x1c,
		ReaderField = 0x1d,
		ReadRoles = 0x1e,
		ErrorMode = 0x1f,
		DtdNames = 0x40,
		RedChannel = 0x41,
		EpochNumber = 0x42,
		IsAtEnd = 0x43,
		DarkGray = 0x44,
		ModifierKeys = 0x45,
		BitwiseAndRole = 0x46,
		YOrigin = 0x47,
		SignalReset = 0x48,
		/// <summary>
		/// These four values each set one bit above the low twelve, so none overlaps 0xfff.
		/// </summary>
		XapUri = 0x1000,
		YyCheck = 0x2000,
		Rmeove = 0x4000,
		ResultType = 0x8000,
		MetadataName = 0xffff,
		IsOpen = 0xfff,
		InputPolicy = 0xFFF
	}
}
