/*
 * Declares the renderer's internal enums and one interface. Most enums number their members from
 * zero in declaration order. A few assign explicit byte or integer codes with gaps, so a numeric
 * cast can give a value with no named member. SendOverHttp maps cell ranges, anchors and
 * rectangles either to a returned rectangle or to two rectangles updated by reference.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;
namespace FlexCel.Render
{
	internal enum ActionQueue {SearchTextBox, RemovePrefix, CancelOrder, Executes, RouteFactory}
	internal enum ArityException {ConstantPtr, Division, UpdateAddress, ChildBody, TargetRole}
	/// <summary>
	/// Not marked [Flags], though the nonzero members are distinct bits; Inherited is the zero
	/// value.
	/// </summary>
	internal enum CV_PROCFLAGS {Inherited = 0x0, DumpStatistics = 0x01, FeedReader = 0x02}
	/// <summary>
	/// The eighteen members take 0 to 17 in declaration order, so GoodbyeMessage is 17 and
	/// inserting a member shifts the number of every later one.
	/// </summary>
	internal enum EditTextBox {BlockBlob, VerifierBox, Pack2, BaseReader, WriteRoles, PftNegative, Intensity, RetryLimit, ObjectName, CreateHandler, Defaulto, Separators, WriteObjectID, Notice, InstanceId, MethodData, MatchDocument, GoodbyeMessage}
	internal enum LessWeb {Heads, Exceptions, SavedProcesses}
	/// <summary>
	/// Codes run from 0x01 to 0x7A with no member for 0, 0x45, 0x6B or 0x75; default(LogEventInfo)
	/// is 0, and Enum.IsDefined returns false for it.
	/// </summary>
	internal enum LogEventInfo {WuQuantizer = 0x01,RequestResults = 0x02,Cookie = 0x03,Foldings = 0x04,Predicate = 0x05,PostValue = 0x06,MultiplyRole = 0x07,QsRsrcs = 0x08,Executing = 0x09,StartTime = 0x0A,Observations = 0x0B,Jabber = 0x0C,InnerDisp = 0x0D,InputDatabase = 0x0E,AllWarnings = 0x0F,Resolvers = 0x10,Delimiters = 0x11,Responses = 0x12,FreeShipping = 0x13,SubFactories = 0x14,Webhook = 0x15,ReplicaNumber = 0x16,RequestType = 0x17,LineTerminator = 0x18,Unexpected = 0x19,Authorizor = 0x1A,TooBusy = 0x1B,StateReadOnly = 0x1C,LoginButton = 0x1D,Pipeline = 0x1E,UuidStandard = 0x1F,Modification = 0x20,LogsDirectory = 0x21,DeletedStream = 0x22,Latest = 0x23,SeeOther = 0x24,AfterMapCount = 0x25,EndpointOrder = 0x26,MagicHeader = 0x27,CurrentMember = 0x28,FnDo11 = 0x29,QueryLastText = 0x2A,LerpColors = 0x2B,INDEXED = 0x2C,ThreadRand = 0x2D,ReplayFromByte = 0x2E,ExcludeDays = 0x2F,XrdsNamespace = 0x30,Padlock = 0x31,WhereKeyword = 0x32,CurrentFrame = 0x33,SourcePathVar = 0x34,PngContentType = 0x35,LastAccessed = 0x36,Class = 0x37,Categories = 0x38,ExtensionsOnly = 0x39,DateFormats = 0x3A,ReplyIndex = 0x3B,XsrfCookieName = 0x3C,Storey = 0x3D,OptionsRequest = 0x3E,WordCharacter = 0x3F,Cloner = 0x40,Eclass = 0x41,Tvals = 0x42,InvalidSecond = 0x43,RefType = 0x44,Log4jDateBase = 0x46,FnDo17 = 0x47,Declined = 0x48,AsOfDateTime = 0x49,ConfirmNumber = 0x4A,DueTime = 0x4B,CurrentName = 0x4C,ConsumerLabel = 0x4D,Implementation = 0x4E,IsTopLevel = 0x4F,OnTheFly = 0x50,WordUtilRaw = 0x51,ByteBuffer = 0x52,StaticClass = 0x53,FakeDnsEntries = 0x54,MinDateTime = 0x55,EndValue = 0x56,AwaitingStx = 0x57,EnergyOffset = 0x58,PQQPTermType = 0x59,BlobsElement = 0x5A,InlineString = 0x5B,ReifySym = 0x5C,Digested = 0x5D,InputLength = 0x5E,TimerThread = 0x5F,XmlOpenEndTag = 0x60,SpinInLow = 0x61,FlashKey = 0x62,StatementMode = 0x63,Verisign = 0x64,LinkDemand = 0x65,TokenManager = 0x66,LeftShiftRole = 0x67,DebuggerError = 0x68,MonthMap = 0x69,ThreadExecutor = 0x6A,JobRunTime = 0x6C,BottomPadding = 0x6D,UrlOverride = 0x6E,DocumentEnd = 0x6F,CopyFailed = 0x70,HistogramInput = 0x71,LineOffset = 0x72,Macro = 0x73,PtrType = 0x74,Value1 = 0x76,Evaluating = 0x77,CenterOffset = 0x78,IsSelected = 0x79,Viewport3D = 0x7A}
	internal enum MvxDebugTrace {ArgType, Event7prepare, RecordedText, NewElements, DtdNames, DarkCyan, ValueIsNull}
	/// <summary>
	/// Members without a value count up from the member before them, not from the largest so far:
	/// MaxIterCnt is 258, so NancyAssembly is 259 and so on through ButtonCancel at 264. Likewise
	/// GetCount = 522 after CatchExprs at 805 gives StandAlone 523 up to PayBill 527. Declaration
	/// order therefore does not match numeric order.
	/// </summary>
	internal enum Qtz205Job {Datetime, AddedReturns = 53, RightShift = 55, MaxIterCnt = 258, NancyAssembly, CmapLength, OriginName, NotSerialized, Populate, ButtonCancel, ShowVersionCmd = 295, Policies = 313, Isinst = 322, RChevron = 329, SpacesRegex = 513, HexInteger = 521, HeightTree = 529, BadOtp = 531, ScheduledTasks, ExpectedTag = 544, IteratorScopes = 552, NewState = 561, DevStore = 564, Sha256Factory = 804, CatchExprs, GetCount = 522, StandAlone, TheFilter, WorkStream, CharSetUnicode, PayBill, CacheMRUList = 1040, DisposeMethod = 1042, CustomPath = 1045, FullProperty, VirtualAddress = 1048, VerMajor, Authorization = 1065, SZARRAY = 1078, Encodings = 1313, LastTop = 1336, ProjectionId = 1352, Binders = 1051, ConsumerId = 1055, CreateInstance = 1564, MockTypeUri, Recurse = 30, TargetError = 2074, BsonArray = 2851, IsSending = 1574, TheAction = 298, CurrentSchema, ReorderEvents, Unvalidated, BufferFactory, Height = 2071, CantClose = 2096, ParentItem = 2338, FCVTCIL = 2610, Tests = 3379, NotPublic = 2368, ExecuteButton = 2881, ImportedTypes = 3907, IsIncrement = 496, ExcludeNancy = 247, OneToOne = 505, ParentModels = 762, PowerAssign, CurrentLayout, NamedEnum = 1791}
	internal enum SeatUnassigned {TimedOut, UsernameTarget, TryAgain}
	internal interface SendOverHttp
	{
 		/// <summary>
 		/// Maps a cell range, a rectangle and a client anchor to a result rectangle; the interface
 		/// fixes only these types, and each implementation decides how they combine.
 		/// </summary>
 		TUIRectangle FatalFormat(TXlsCellRange Upsert, TUIRectangle TableEndpoint, TClientAnchor ForeignKeysSql);
 		/// <summary>
 		/// Both rectangles are passed by ref, so callers must assign them before the call and see
 		/// any change the implementation makes; the two Int32 values and the other arguments are
 		/// passed by value.
 		/// </summary>
 		void GetFilledData(Int32 TranslationKey, Int32 AuthorCountry, OpenInput Durable, UnionEnitity Capabilities, ref TUIRectangle TriggerFlags, ref TUIRectangle RequestLimit);
	}
	internal enum ShopperMap {CopyIdMismatch, EndXPos, InvalidInput, ProviderPrompt, TestData, CachedReads, ListParent, NoLocation, Media, LBracket, Improved, HiddenFrame}
	internal enum SpritedCss {FdFamily, Qubitization, TypeGen, DocA1}
	internal enum StringAuto {LeftRole, LabelWidth, DefaultGroup}
	internal enum TableJoin {MdReservedMask, ExpiryDate, Nanosecond, ModeKindImpl}
	internal enum Win32Point {IsAssigned, StateUnfocused, RPRealmUri, FileExists}
	internal enum XshdRule {PoolSize, Right, AddFlag, DateOfBirthRow, ProcessedOuput, Mkrefany}
}
