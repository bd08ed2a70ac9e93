/*
 * Declares enums and two interfaces for the reporting layer. GuidConverter turns a string into a
 * FakeOutputNode, and Int32ToEnum exposes two read-only int properties. Most enums number their
 * members from 0 without gaps, while JsonCodec and PaletteManager use hand-picked values.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal enum BecomeMaster: int
	{
		TextBuffer = 0,
		OriginalFile = 1,
		Receiving = 2
	}

	internal enum Extract: int
	{
		WriteRoles = 0,
		CModReqD = 1,
		Scanned = 2,
		WebRequest = 3
	}

	internal interface GuidConverter
	{
		FakeOutputNode SetOffset(string MisfireTime);
	}
	
	internal interface Int32ToEnum
	{
		int LocationsBag{get;}
		int Friend{get;}
	}

	/// <summary>
	/// Members are listed out of numeric order; the values 0 to 5 plus 1000 and 1001 are all
	/// distinct, so each number maps to exactly one name.
	/// </summary>
	internal enum JsonCodec: int
	{
		LoopUntil = 1000,
		Stats = 2,
		HiddenForm = 4,
		DetailColumn = 3,
		InputBus = 5,
		Aggregates = 0,
		Mscorlib = 1,
		Baseline = 1001
	}

	internal enum LeafLabel: int
	{
		Ptrtype = 0,
		PageUp = 1,
		MemberRef = 2,
		Cancel = 3,
		AspectCheckbox = 4
	}

	internal enum MediaType: int
	{
		ReaderSettings = 0,
		OwnerTree = 1,
		Array0 = 2,
		ChunkSize = 3
	}
    /// <summary>
    /// Holds only negative values, so default(PaletteManager), which is 0, matches no named member.
    /// </summary>
    internal enum PaletteManager : int
    {
        SplitSeparator = -1,
        SignRequest = -2
    }

    /// <summary>
    /// Has sixty-nine members numbered 0 to 68 in declaration order, so a cast int in that range
    /// always has a name.
    /// </summary>
    internal enum TFChunkChaser: int
    {
        Segments = 0,
        PrefSize = 1,
        AXSchemaOrg = 2,
        CustomList = 3,
        WinExe = 4,
        Undispatched = 5,
        BoundRoutes = 6,
        ReturnType = 7,
        RecoverField = 8,
        SendQueue = 9,
        MockDbCommand = 10,
        DelegateEqual = 11,
        HasAny = 12,
        Cattrs = 13,
        Loadsize = 14,
        Active = 15,
        InsertionIndex = 16,
        VariableRefB = 17,
        TopHeight = 18,
        ConfigLoaded = 19,
        FNoDataAlign = 20,
        TfEofPosition = 21,
        CaseBlocks = 22,
        CorType = 23,
        FdPublic = 24,
        TailLength = 25,
        Written2 = 26,
        ViewProvider = 27,
        Uninitialized = 28,
        Ceiling = 29,
        MapDefined = 30,
        OrderByClause = 31,
        FlagAbstract = 32,
        ErrorResult = 33,
        SubProperName = 34,
        MaxDepthSet = 35,
        SignedMessages = 36,
        NullRoleId = 37,
        ReadEvalVar = 38,
        Pluralizer = 39,
        MinCharacters = 40,
        AllCommands = 41,
        HexFloat = 42,
        Expressions = 43,
        ShowBody = 44,
        OldBinary = 45,
        StreamIdIndex = 46,
        StringCache = 47,
        Boundary = 48,
        InnerFactory = 49,
        Rethrow = 50,
        BlockMD5 = 51,
        TagKey = 52,
        ETagSeparator = 53,
        SignedRequest = 54,
        RootClass = 55,
        Floatpkg = 56,
        Faults = 57,
        ElementTypes = 58,
        JsonpItem = 59,
        MouseData = 60,
        IsEditing = 61,
        ReplayMessages = 62,
        BooleanUpper = 63,
        DllImport = 64,
        OutputEncoding = 65,
        Nodes = 66,
        LinkRegex = 67,
        FlagNone = 68
    }

    /// <summary>
    /// Has four members, 0 through 3, in declaration order.
    /// </summary>
    internal enum Twitter: int
	{
		Algorithm = 0,
		ReadEvent = 1,
		NsSymbolPat = 2,
		Connector = 3
	}
}
