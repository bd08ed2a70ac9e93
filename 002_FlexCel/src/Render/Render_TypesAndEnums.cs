/*
 * Declares an interface for objects that compute and adjust TUIRectangle bounds from cell ranges,
 * anchors and sizes, along with several internal enums. Most of the enums use implicit numbering
 * from zero, so their values follow declaration order. Service1 instead gives every member an
 * explicit number.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
	internal interface Attendee
	{
		/// <summary>
		/// Implementations map a cell range, a given rectangle and a client anchor to a new
		/// rectangle, which is returned by value.
		/// </summary>
		TUIRectangle LastError(TXlsCellRange NamespaceCount, TUIRectangle BuildingEngine, TClientAnchor AnIEnumerable);

        /// <summary>
        /// Both rectangles are passed by ref, so implementations report their results by
        /// overwriting the caller's variables rather than by returning them.
        /// </summary>
        void InactiveIf(int MaxBatchSize, int SessionMode, DebuggerTarget NavigateUri, DestinationFoo DefaultCursor, ref TUIRectangle LogEvent, ref TUIRectangle CreditText);
	}

	#region PivotTypes
	/// <summary>
	/// Figures is the only member, so it is 0, which is also default(IfExpr).
	/// </summary>
	internal enum IfExpr: int
	{
		Figures
	}
	#endregion
	internal enum DifferentItem2
	{
		NeedsRelayout,
		TypedByRef,
		SharedCache,
	}

	internal enum FragmentData
	{
		Always,
		Localizer,
		GenericMask,
		MockContext,
	}

	internal enum ParserState
	{
		DaysOfWeek,
		Unhandled,
		ProjectionId,
		MouseDown,
		Helper,
		Length,
	}

	internal enum RunningSearch
	{
		Fontsize,
		OriginalPath,
		Dropdown,
		SchedInst,
		LpszName,
	}

	internal enum Sdfsdf
	{
		CoreOutput,
		EsNeither,
		ReuseSlot,
		NullResult,
	}

	#region UIElement

	/// <summary>
	/// Numbers are explicit and not listed in numeric order: NotReady is 35 but comes before
	/// ViewEngine, which is 30. A member's position therefore says nothing about its value, and
	/// casts from int must use these numbers. No member is 0, so default(Service1) matches no named
	/// value.
	/// </summary>
	internal enum Service1
	{
		Implementation = 1,
		UselessOption1 = 2,
		SchemaChngd = 3,
		Override = 4,
		Contrast = 5,
		PerfCounter = 6,
		DarkGreen = 7,
		Mutator = 8,
		Sections = 9,
		Halted = 10,
		Automatic = 11,
		Polygon = 12,
		PublicField = 13,
		REFTYPE = 14,
		Probing = 15,
		PageUp = 16,
		SpecialOpCode = 17,
		Bracket = 18,
		SutProvider = 19,
		ObjectToID = 20,
		Authenticated = 21,
		Localhost = 22,
		VimBufferRaw = 23,
		EmptyRuleSet = 24,
		NotReady = 35,
		ViewEngine = 30,
		Coordinates = 106,
		Vector = 25,
		FailureMode = 83,
		ExpandPos = 26,
		BasicName = 116,
		ResultFoo = 27,
		DataSource = 28,
		Redirect302 = 29,
		IsSingleLine = 31,
		EventId = 32,
		LocalConstant = 74,
		FreeText = 33,
		FirstOrder = 34,
		WriteEvents = 96,
		HeightPattern = 36,
		TargetHost = 37,
		ParentModels = 102,
		Creator = 38,
		InMeasure = 39,
		Identifiers = 40,
		TheCookies = 41,
		InvalidCursor = 42,
		FJobDetail = 95,
		InitIntegrity = 43,
		Transform = 111,
		SegmentSize = 44,
		RxNull = 45,
		NextInAEL = 46,
		CActions = 47,
		ParamId = 48,
		DesiredSize = 49,
		ConditionFalse = 50,
		BarWaiter = 121,
		TestPass = 51,
		Property2 = 52,
		ViewBindings = 53,
		TimeoutOffset = 54,
		AsymmetricKey = 55,
		DirectorySize = 56,
		SYMBOLS = 57,
		Limit = 58,
		StreamRevision = 59,
		RecoverField = 60,
		FirstString = 61,
		StartPosition = 62,
		DelayInMs = 63,
		VnodeState = 64,
		Unauthorized = 65,
		DeclaredOnly = 66,
		EmptyDefaults = 67,
		IsThis = 68,
		OriginalSize = 70,
		HasPaddingLeft = 71,
		TheRouteValues = 72,
		WhereClause = 103,
		OpBytes = 104,
		EndOffset = 73,
		ReadBatchSize = 105,
		STRINGTABLE = 75,
		Resolvers = 108,
		Installers = 109,
		ResolveAll = 76,
		HintedFields = 77,
		PackagesFile = 78,
		ImageHelper = 79,
		FlagFrozen = 110,
		TicksPerMs = 80,
		ToTest = 81,
		TypeInference = 82,
		Oldest2 = 84,
		NodeType = 85,
		AnyOperand = 112,
		TypeUri = 86,
		DomainLength = 87,
		AttributeRole = 88,
		LeafFlag = 89,
		SizeOfData = 90,
		LockedValue = 91,
		LoginButton = 92,
		ByNavigation = 93,
		RowSize = 94,
		PlatformTags = 113,
		Annotation = 114,
		FInlSpec = 115,
		WritesQueue = 120,
		AliasManager = 97,
		OffsetComparer = 98,
		ClusterDnsJson = 99,
		SeqRange1 = 100,
		NewBody = 101,
		BodyResult = 118,
		PercentSign = 119,
		NoChange = 122,
	}
	#endregion
}
