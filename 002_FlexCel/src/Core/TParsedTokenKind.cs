namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of the tokens of a parsed formula, as the formula reader and writer of this namespace
	/// name them. Positive values are the codes the tokens have in a stored formula, with the class
	/// bits of reference, value or array cleared (see TParsedToken.HasAggregates). Negative values
	/// are tokens that only exist in memory.
	/// </summary>
	internal enum TParsedTokenKind
	{
		/// <summary>No stored token: a token that only the report's formulas hold, as the report tag a formula calls.</summary>
		None = 0,
		/// <summary>Part of a shared or array formula: points to the cell that holds it.</summary>
		ContextMock = 0x01,
		/// <summary>A cell of a what-if table.</summary>
		DotNet4List = 0x02,
		/// <summary>Addition.</summary>
		Truncate = 0x03,
		/// <summary>Subtraction.</summary>
		HasMeta = 0x04,
		/// <summary>Multiplication.</summary>
		SignedMessages = 0x05,
		/// <summary>Division.</summary>
		NgProperty = 0x06,
		/// <summary>Exponentiation.</summary>
		CommandBus = 0x07,
		/// <summary>Concatenation.</summary>
		ThingDto = 0x08,
		/// <summary>Less than.</summary>
		DataWriter = 0x09,
		/// <summary>Less than or equal.</summary>
		Delete = 0x0A,
		/// <summary>Equal.</summary>
		HighAscii = 0x0B,
		/// <summary>Greater than or equal.</summary>
		IlKeywords = 0x0C,
		/// <summary>Greater than.</summary>
		MapRaw = 0x0D,
		/// <summary>Not equal.</summary>
		ClusterDns = 0x0E,
		/// <summary>Intersection of references.</summary>
		ClipType = 0x0F,
		/// <summary>Union of references.</summary>
		Horizontal = 0x10,
		/// <summary>Range of references.</summary>
		CaretOpacity = 0x11,
		/// <summary>Unary plus.</summary>
		EventReaderId = 0x12,
		/// <summary>Unary minus.</summary>
		CalendarCache = 0x13,
		/// <summary>Percent.</summary>
		OnRemove = 0x14,
		/// <summary>Parentheses.</summary>
		CharacterSet = 0x15,
		/// <summary>Missing argument.</summary>
		XmlComment = 0x16,
		/// <summary>String constant.</summary>
		Mapper = 0x17,
		/// <summary>Attribute: whitespace, and the jumps of IF and CHOOSE.</summary>
		CModReqD = 0x19,
		/// <summary>Start of a sheet (not used by current files).</summary>
		TimeRange = 0x1A,
		/// <summary>End of a sheet (not used by current files).</summary>
		CommentsBox = 0x1B,
		/// <summary>Error constant.</summary>
		MockClient = 0x1C,
		/// <summary>Boolean constant.</summary>
		LongPrimitive = 0x1D,
		/// <summary>Integer constant.</summary>
		ParamId = 0x1E,
		/// <summary>Number constant.</summary>
		AssetReference = 0x1F,
		/// <summary>Array constant.</summary>
		FileFlags = 0x20,
		/// <summary>Function with a fixed number of arguments.</summary>
		Func = 0x21,
		/// <summary>Function with a variable number of arguments.</summary>
		ReadAsString = 0x22,
		/// <summary>Defined name.</summary>
		ColonRole = 0x23,
		/// <summary>Cell reference.</summary>
		HashCodeMethod = 0x24,
		/// <summary>Range reference.</summary>
		Newest = 0x25,
		/// <summary>Start of a sub-expression whose area list follows the formula (6 bytes: 4 unused, the size of the sub-expression).</summary>
		Start = 0x26,
		/// <summary>Sub-expression that gives an error (6 bytes: the error, 3 unused, the size of the sub-expression).</summary>
		Subject = 0x27,
		/// <summary>Sub-expression whose area could not be worked out (6 bytes: 4 unused, the size of the sub-expression).</summary>
		EntityTooLarge = 0x28,
		/// <summary>Sub-expression that gives a reference (2 bytes: its size).</summary>
		CurrentChunk = 0x29,
		/// <summary>Sub-expression of a name or shared formula that gives an area (2 bytes: its size).</summary>
		Doctype = 0x2E,
		/// <summary>Sub-expression of a name or shared formula whose area could not be worked out (2 bytes: its size).</summary>
		NoLocal = 0x2F,
		/// <summary>Invalid cell reference.</summary>
		Epochs = 0x2A,
		/// <summary>Invalid range reference.</summary>
		ColorConverter = 0x2B,
		/// <summary>Cell reference relative to the formula cell.</summary>
		CharSetAuto = 0x2C,
		/// <summary>Range reference relative to the formula cell.</summary>
		Language = 0x2D,
		/// <summary>Name of another workbook, or of an add-in function.</summary>
		JobsToDelete = 0x39,
		/// <summary>Cell reference with a sheet.</summary>
		SkillRouter = 0x3A,
		/// <summary>Range reference with sheets.</summary>
		FailedAttempt = 0x3B,
		/// <summary>Invalid cell reference with a sheet.</summary>
		VisualColumn = 0x3C,
		/// <summary>Invalid range reference with sheets.</summary>
		AzureDirectory = 0x3D,

		/// <summary>Structured reference to a table.</summary>
		ProtocolOn = -1,
		/// <summary>A reference token that exists only in memory.</summary>
		IsMap12Bytes = -2,
		/// <summary>Use of a lambda parameter.</summary>
		ResultEmitter = -3,
		/// <summary>Definition of a lambda parameter.</summary>
		ViewEngine = -4,
		/// <summary>Use of a lambda parameter, second form.</summary>
		Cached = -5,
		/// <summary>A reference the parser could not read, kept when errors are not thrown.</summary>
		OpenBracket = -6,

		// The reference tokens under the names the formula walks of PixelateEffect test them by: those walks
		// move or resolve the relative form of a shared formula, whose 2-D tokens (Model11, CacheItem) are
		// the relative cell and range references.
		/// <summary>Relative cell reference (<see cref="CharSetAuto"/>).</summary>
		CellRef = CharSetAuto,
		/// <summary>Relative range reference (<see cref="Language"/>).</summary>
		Area = Language,
		/// <summary>Cell reference with a sheet (<see cref="SkillRouter"/>).</summary>
		CellRef3d = SkillRouter,
		/// <summary>Range reference with sheets (<see cref="FailedAttempt"/>).</summary>
		Area3d = FailedAttempt
	}
}
