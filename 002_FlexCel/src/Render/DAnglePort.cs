/*
 * Declares enums and one interface for the render code. XriIdentifier is the only type with
 * methods: OnConnection returns a rectangle for a cell range, a rectangle and a client anchor, and
 * AddInternal takes two rectangles by ref, so implementations can change both for the caller.
 */
using FlexCel.Core;
#region Uses
#endregion

namespace FlexCel.Render
{
	/// <summary>
	/// Members run from 0 to 11 with no gaps.
	/// </summary>
	internal enum Anchor
	{
		DirectCall = 0,
		UnexpectedEOF = 1,
		Destination = 2,
		ActualUser = 3,
		LogsEnabled = 4,
		LiteralSingle = 5,
		UserInitiated = 6,
		StatePlayback = 7,
		ExpectedHash = 8,
		FloorTypeName = 9,
		MappingOrder = 10,
		OptOut = 11
	}

	internal interface XriIdentifier
	{
		TUIRectangle OnConnection(TXlsCellRange MetadataType, TUIRectangle Int64Property, TClientAnchor GotDefault);
		void AddInternal(int ParameterTypes, int Numeric, SkipClause EncodedName, FlashTarget UpdateDelay, ref TUIRectangle DateEntered, ref TUIRectangle Nested);

	}

	/// <summary>
	/// Values are implicit: 0 to 3 in declaration order.
	/// </summary>
	internal enum BatchRequest
	{
		BackButton,
		DayMap,
		ImageSep,
		FnDo19

	}

	internal enum Wrapping
	{
		CompileVar = 0,
		ParseError = 1,
		NextPos = 2,
		WeekdayDate = 3,
	}

	internal enum WhenFooFilter
	{
		Deserialize = 0,
		MockModule3 = 1,
		FloatingWindow = 2,
		GraphClient = 3,
		AnchorTree = 4,
		ValidPassword = 5
	}

	internal enum DropTarget
	{
		Temperature = 0,
		TheFactory = 1,
		DebugSave = 2,
		Advapi32 = 3,
		Logger = 4
	}

	internal enum ElementAccess
	{
		Shards = 0,
		Launched = 1,
		BitsPerDigit = 2,
		CmapType = 3
	}

	internal enum MethodCore
	{
		MethodOpened = 0,
		Collapsed = 1,
		HttpProxy = 2,
	}

	internal enum JoinRec
	{
		FlowOffset = 0,
		Hypothesis = 1,
		Resolvers = 2,
		Compgenx = 3,
		Chain = 4,
		PasswordHash = 5,
		NtlmHeader = 6
	}

	internal enum RevisionInfo
	{
		NewLineChars = 0,
		StartedDialog = 1,
		RemoteName = 2,
	}

	internal enum Model8
	{
		FieldLayouts = 0,
		Unsafe = 1,
		Pack32Wow = 2
	}

	/// <summary>
	/// Its single member is the zero value.
	/// </summary>
	internal enum DbReference
	{
		Salt1 = 0,
	}
}
