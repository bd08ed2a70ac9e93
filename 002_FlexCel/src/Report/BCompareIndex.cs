/*
 * Declares enums, two interfaces and one struct for the report code, with no method bodies.
 * ClientSample turns a string into a UriExtensions value, and LeafPad exposes two read-only
 * integers.
 */
using System;

#region Uses
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
#endregion

namespace FlexCel.Report
{
	/// <summary>
	/// Discovery has no explicit value, so it follows DeclSecurity as 2.
	/// </summary>
	internal enum HexFixture
	{
		FoldingManager = 0,
		DeclSecurity = 1,
		Discovery
	}

	internal interface ClientSample
	{
		UriExtensions TestOfTypeD(string StartColor);
	}

	internal enum UlongParser
	{
		PngContentType = 0,
		PercentSign = 1,
		Milliseconds = 2,
		UsedNonces = 3,
	}

	internal enum TwitterConfig
	{
		MaxLocal = 0,
		CurrentResult = 1,
		EmailSubject = 2,
	}

	internal interface LeafPad
	{
		int HasIntent { get; }
		int TypeCharacter { get; }
	}


	internal enum StubQueryPager
	{
		HashCode = 0,
		ParentGroup = 1,
		ExecPath = 2,
		ServiceName = 3,
		FirstStatement = 4,
	}

	internal enum Interceptor
	{
		HresizeCursor = 0,
		INDEXED = 1,
		Precision = 2,
		SetCache = 3,
	}

	internal enum TFConsts
	{
		JsonPath = 0,
		TheObject = 1,
		NormalCaret = 2,
	}

	/// <summary>
	/// Field-only struct; copying it copies each field value, and for the string field that is the
	/// reference.
	/// </summary>
	internal struct UnknownType
	{
		public string Normal;
		public FlowBranching ReferenceId;
		public TOneCellValue ParentContext;
	}

	/// <summary>
	/// Members are declared out of numeric order; the values are 0 to 5 plus 1000 and 1001, with no
	/// duplicates.
	/// </summary>
	internal enum InsertsEntity
	{
		ReqStream = 1000,
		WithEvents = 2,
		EndElement = 4,
		SomeList = 3,
		ClusterSizeCmd = 5,
		TrueOrFalse = 0,
		Deserializer = 1,
		UriBaseV2 = 1001
	}

	/// <summary>
	/// 70 members numbered 0 through 69 with no gaps.
	/// </summary>
	internal enum StatusList
	{
		VarCallsites = 0,
		NamedValue = 1,
		Parms = 2,
		BuilderCache = 3,
		CommandUtil = 4,
		IndexDir = 5,
		WebSocketFunc = 6,
		EndFinally = 7,
		InvalidToken = 8,
		RequestHeaders = 9,
		TrafficDelay = 10,
		DebugPort = 11,
		Releases = 12,
		ReadLong = 13,
		IteratorRole = 14,
		UniqueColumns = 15,
		Controller = 16,
		LoadStore = 17,
		LastPartition = 18,
		ComErrorMask = 19,
		Intrinsic = 20,
		FirstName = 21,
		SpinOrbitals = 22,
		DeleteToDo = 23,
		CachedText = 24,
		Velocity = 25,
		MonitorExit = 26,
		CommitCountCmd = 27,
		QuarterBlock = 28,
		ConfirmSend = 29,
		AssertVar = 30,
		UserBirthday = 31,
		IdName = 32,
		Runtime = 33,
		DeleteConfirm = 34,
		CommandReject = 35,
		Field1 = 36,
		RecoveryMode = 37,
		CalendarCache = 38,
		CaretBrush = 39,
		LeftMargin = 40,
		NextSibling = 41,
		Verbatim = 42,
		MaxBackoff = 43,
		IsThis = 44,
		TypeofObject = 45,
		PARAMS = 46,
		FieldPtr = 47,
		OpenCursorId = 48,
		FavoriteColor = 49,
		ShowSpaces = 50,
		NextBehavior = 51,
		ArgTypes = 52,
		AwaitData = 53,
		Stamps = 54,
		FnDo13 = 55,
		XamlCodeBehind = 56,
		FtrCtr = 57,
		CannotOpen = 58,
		Transfer = 59,
		OmitDebugInfo = 60,
		WidthPattern = 61,
		Watchers = 62,
		StandAloneSig = 63,
		IdlePool = 64,
		DeleteTrigger = 65,
		CurrentStream = 66,
		TestWrite = 67,
		Int64Null = 68,
		Thissym = 69,
	}

	internal enum TextAlignment
	{
		TheRelativeUrl = 0,
		HashEquivKey = 1,
		InvalidBlockId = 2
	}

	internal enum VectorExpr
	{
		Mutator = 0,
		CommandBus = 1,
		StartMode = 2,
		MagicHeader = 3
	}

	internal enum ConsoleRunner
	{
		ExpiryDate = 0,
		HasBeenSet = 1,
		MemberList = 2,
		RsaSha1 = 3
	}
}
