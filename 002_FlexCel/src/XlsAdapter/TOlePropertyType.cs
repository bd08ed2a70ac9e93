namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The type of a value in a property set stream (SummaryInformation, DocumentSummaryInformation):
	/// the low byte of the type word written before each value. 0x1000 added to it marks a vector of
	/// such values.
	/// </summary>
	internal enum TOlePropertyType
	{
		/// <summary>No value.</summary>
		BuiltInOrdinal = 0,
		/// <summary>Null; not read.</summary>
		SymKeyMap = 1,
		/// <summary>16-bit signed integer.</summary>
		SparseFile = 2,
		/// <summary>32-bit signed integer.</summary>
		LoggerType = 3,
		/// <summary>4-byte real.</summary>
		CtorAttributes = 4,
		/// <summary>8-byte real.</summary>
		RBrace = 5,
		/// <summary>Currency: a 64-bit integer in ten-thousandths.</summary>
		InnerList = 6,
		/// <summary>A date as an OLE automation date.</summary>
		FamORAssem = 7,
		/// <summary>A string with its length (terminator included) in front, in the code page of the set.</summary>
		NextInAEL = 8,
		/// <summary>An error code; not read.</summary>
		Level = 10,
		/// <summary>A 16-bit boolean, any value but 0 is true.</summary>
		OutlookTaskUrl = 11,
		/// <summary>A value that carries its own type word.</summary>
		GenderLabel = 12,
		/// <summary>8-bit signed integer; not read.</summary>
		INDEXED = 16,
		/// <summary>8-bit unsigned integer; not read.</summary>
		PathNotFound = 17,
		/// <summary>16-bit unsigned integer.</summary>
		Archive = 18,
		/// <summary>32-bit unsigned integer; not read.</summary>
		ReleaseManage = 19,
		/// <summary>64-bit signed integer.</summary>
		Awaiter = 20,
		/// <summary>64-bit unsigned integer; not read.</summary>
		RootType = 21,
		/// <summary>Signed machine integer; not read.</summary>
		RawChunkBulk = 22,
		/// <summary>Unsigned machine integer; not read.</summary>
		FreeShipping = 23,
		/// <summary>An 8-bit string in the code page of the set, length (terminator included) in front.</summary>
		StatsPeriodEnv = 30,
		/// <summary>A UTF-16 string, length in characters (terminator included) in front.</summary>
		TAKING = 31,
		/// <summary>A FILETIME (100-nanosecond intervals since 1601, UTC).</summary>
		SendQueue = 64,
		/// <summary>Bytes with their count in front.</summary>
		HttpProxy = 65
	}
}
