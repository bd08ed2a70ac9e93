/*
 * Declares internal integer codes and one small value type for the XlsAdapter namespace. There is
 * one large enum whose members carry explicit, non-contiguous values, three small enums numbered
 * from zero in declaration order, and a struct that pairs two TXlsCellRange values. None of the
 * types has behaviour, shared state or a required call order. The numeric values matter wherever a
 * member is cast to or from an integer, so renumbering a member changes what any stored or
 * compared integer means.
 */
using System;
using System.Security;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
  /// <summary>
  /// Every member has an explicit int value, and the members are declared out of numeric order. The
  /// values run from 1 up to 4200 with wide gaps, for example nothing between 450 and 512 or
  /// between 2215 and 4097. No member equals zero. So default(FakeWriterNode), an uninitialized
  /// field of this type, or a cast from 0 gives a value that matches no name, and Enum.IsDefined
  /// returns false for it.
  /// </summary>
  internal enum FakeWriterNode
  {
    /// <summary>
    /// Some names share a value: PtReserved and TailableCursor are both 2051, Fontsize and
    /// EmptyBuffer are both 2052, and LabelWidget and FrontModel are both 4188. Each such pair
    /// compares equal, and a switch cannot list both as separate case labels. ToString or
    /// Enum.GetName on that value yields just one of the two names, so the names cannot tell those
    /// members apart at run time.
    /// </summary>
    StateLock = 1536
    , AfterStart = 2
    , LabelError = 6
    , TopkTopics = 1030
    , DelegateTypes = 518
    , NoBaseMembers = 10
    , Positions = 12
    , ReDisplay = 13
    , REFTYPE = 14
    , TraceSwitch = 15
    , Constrained = 16
    , StaticMethods = 17
    , BuildinPeoples = 18
    , CurIndent = 19
    , FooWaiter = 20
    , InstanceFields = 21
    , Service = 2204
    , RootVisualImpl = 22
    , JobsByKey = 23
    , MissingLog = 24
    , ImportRole = 536
    , EnumField = 25
    , DateOnly = 26
    , AutoPk = 27
    , Faults = 28
    , CreationDate = 29
    , OffProperty = 31
    , LogPos = 32
    , RecordType = 33
    , NotMapped1 = 34
    , YyNames = 36
    , SeqRange2 = 38
    , ParentWindow = 39
    , Replayed = 40
    , SubstituteUser = 41
    , SendingLock = 42
    , CtIntersection = 43
    , LastTop = 47
    , MinConstraint = 51
    , AddedReturns = 60
    , DataFromFake = 2066
    , StringType = 2165
    , ValueComparer = 2175
    , Preprompting = 2207
    , BindName = 61
    , SessionState = 64
    , ReturnLabel = 65
    , Mappers = 66
    , OnReadSuccess = 68
    , StateReadOnly = 77
    , S2dLookupX = 80
    , PssymStream = 81
    , InstanceField = 82
    , AvailableBytes = 85
    , Fixtures = 86
    , RareFields = 89
    , Ambience = 90
    , Accelerometer = 91
    , Dialog = 92
    , IdMaxLengh = 93
    , Reader2 = 94
    , MatchDocument = 95
    , Chars = 96
    , LogicalNot = 99
    , NoAction = 125
    , DerivedClass = 2186
    , SignOutFunc = 2180
    , TwitterReaders = 2185
    , FireNow = 2184
    , CloseTypes = 2183
    , FieldLayouts = 2181
    , GotoRemoval = 2182
    , Iscarded = 2067
    , RemoveBraces = 2166
    , BeginColumn = 127
    , StateNumber = 128
    , ForceLogLevel = 129
    , FoundIssues = 130
    , Stderr = 131
    , IpDescr = 132
    , DELEGATE = 133
    , EmptyParams = 134
    , LeftThumb = 135
    , TrackingList = 136
    , OldTextLength = 137
    , GroupFocus = 140
    , SourceSpec = 141
    , ItemProperty = 142
    , TheFilePath = 143
    , ColEnd = 144
    , Predecessors = 2197
    , ColorDict = 2164
    , NewlineStrings = 145
    , SummaryTypes = 146
    , AppendLink = 148
    , LessEqual = 149
    , HmacLength = 150
    , GetOrPost = 152
    , Attached = 2187
    , DefaultLogger = 153
    , File3 = 154
    , StatusIcon = 2200
    , IsOriginalFile = 151
    , DwExStyle = 155
    , TheServices = 156
    , ProfilingOff = 157
    , BaseTp = 158
    , DetailColumn = 2174
    , InitObj = 160
    , DataFromFake2 = 161
    , FdSpecialName = 169
    , IsStruct = 171
    , RetryWith = 174
    , EqualityUnits = 175
    , SWITCH = 176
    , SpinOrbitals = 177
    , OptionalMap = 178
    , CodeOnly = 180
    , Hash1 = 181
    , LastWriteDate = 182
    , ErrorType = 184
    , StoredAclKey = 185
    , RoleIndexMask = 189
    , VerticalOffset = 190
    , ModeKindImpl = 193
    , CmapType = 194
    , IncludeRoot = 195
    , LocalMarkC = 197
    , BigInt = 198
    , BindingType = 199
    , Event9 = 200
    , LoggerCache = 201
    , DeletejobField = 205
    , Tparam = 206
    , ObjectArray = 208
    , Pinned = 209
    , BlobsElement = 210
    , LeftBound = 2148
    , PipelineHooks = 2177
    , NoActivate = 211
    , Visuals = 213
    , PathComparer = 214
    , FormPost = 215
    , UserLocale = 218
    , DRightToLeft = 220
    , EventLog = 221
    , NewPos = 222
    , Lexical = 223
    , FnRest = 351
    , FnDo1 = 319
    , PendingError = 225
    , SameBundle = 226
    , TheContainer = 227
    , WitRefName = 229
    , Lighten = 233
    , StateText = 235
    , TheHttpContext = 236
    , CheckpointBuf = 237
    , ReferenceRegex = 450
    , TargetObject = 239
    , EmptyNode = 240
    , MarginControl = 241
    , Customization = 242
    , ServerLock = 246
    , IssueWrite = 247
    , Unexpected = 248
    , HasQuery = 249
    , DoubleColon = 251
    , InternalTcp = 252
    , ContextMock2 = 253
    , ConfigsJson = 255
    , SearchRaw = 256
    , XmlMetadata = 259
    , ForceOneLine = 290
    , EnableRunAs = 311
    , WriteCount = 312
    , TotalSnapshots = 315
    , TildeRole = 317
    , SubHeaps = 320
    , StartX = 333
    , HiddenFrame = 352
    , OriginalPanel = 354
    , NodesPool = 406
    , NewKeywordRole = 425
    , Alignment2 = 426
    , AssetFilenames = 427
    , DevOpsScope = 429
    , Disabled = 2054
    , Verified = 2055
    , AlwaysShowUi = 430
    , EndOfFile = 431
    , WriteEncoding = 353
    , ByNameLookup = 432
    , LightColor = 433
    , Enterprise = 2169
    , OrgHookAdmin = 2171
    , ParseButton = 2170
    , MinPageSize = 434
    , EolMarker = 437
    , HttpEndpoint = 438
    , AllTypeMaps = 439
    , ProcessId = 440
    , FindNext = 442
    , CacheEntries = 443
    , NeverFloating = 444
    , CountryRow = 446
    , MyPoints = 448
    , MyAmbrosia = 449
    , LpszClass = 512
    , Groups = 513
    , ReadSide = 1
    , SnSectionHdr = 515
    , DummyThis = 3
    , InstanceEvents = 516
    , ExpiresUtc = 4
    , Tentative = 517
    , CommandMargin = 5
    , CorrelationId = 244
    , OptOut = 245
    , ClassProps = 2060
    , Families = 2061
    , ChunkUpper = 2062
    , DeleteRoles = 2063
    , VimBuffer = 2064
    , QuickEdit = 2130
    , NullableRoleId = 2131
    , UserTimeZone = 2152
    , Exclude = 2161
    , Ovlops = 2162
    , BooleanUpper = 2168
    , ReadAloud = 2167
    , Nanoseconds = 2050
    , TailableCursor = 2051
    , EmptyBuffer = 2052
    , SymbolFile = 2053
    , PQQRTermType = 2058
    , DontCare = 7
    , UsingStatement = 519
    , NumLdloc = 520
    , Asset1 = 8
    , LinkHtml = 1048
    , GenderRow = 1084
    , NewElements = 523
    , BondLengths = 545
    , EnvVar2Key = 547
    , HoverLogic = 35
    , Ptrtype = 549
    , MyInputHandler = 37
    , DelayExecution = 49
    , CanWrite = 50
    , ColBegin = 561
    , Lpart = 69
    , DeviceName = 566
    , IOError = 54
    , NoMatches = 55
    , SwitchProxy = 574
    , Occupancy = 62
    , ChannelType = 97
    , ColumnIntProp1 = 638
    , ErrorDebugging = 659
    , ShiftMask = 2194
    , Violet = 1054
    , MonitoringBus = 30
    , CacheFolder = 224
    , SenderFactory = 67
    , TopLevels = 579
    , JsonMetadata2 = 1091
    , TimezoneField = 2172
    , Modulus = 2173
    , IconProperty = 2198
    , InEmacs = 1212
    , StartDate = 2048
    , PtReserved = 2051
    , Fontsize = 2052
    , NonDBFile = 2057
    , RaiseEvent = 2146
    , NotEditing = 2147
    , PathToken = 2150
    , AssigmentsId = 2151
    , CapturedName = 441
    , UtcNow = 2189
    , FalseBlock = 2191
    , FieldList = 2190
    , DisposeCalled = 2192
    , DeleteName = 2196
    , LogBox = 445
    , LabelWidget = 4188
    , FieldMarshals = 2128
    , OpenCursorId = 2202
    , PowerAssign = 2211
    , AnimationTimer = 2049
    , ResolvedEvents = 2059
    , DraggingState = 2149
    , WordSpan = 2188
    , SchemaSet = 2199
    , Rmeove = 2203
    , IsForced = 2205
    , Broadcast = 2206
    , Parse32 = 2212
    , TheLogger = 2215
    , SvgContentType = 4097
    , HasWin32Caret = 4098
    , Items = 4099
    , AllRequired = 4102
    , EmptyArguments = 4103
    , Mode32 = 4105
    , LogicOr = 4106
    , AttributeName = 4107
    , JobField = 4108
    , ClrNamespace = 4109
    , Uninitialized = 4116
    , AllowedSchemes = 4117
    , TrimToByte = 4118
    , Secondary = 4119
    , HttpForwarder = 4120
    , TheHttpRequest = 4121
    , Refanyval = 4122
    , Framer = 4123
    , InsertSql = 4124
    , NextPosition = 4125
    , QueuesElement = 4126
    , DefaultLines = 4127
    , CommandResult = 4128
    , MaskExprClass = 4129
    , Ordered = 4130
    , Deserialized = 4132
    , AddBundles = 4133
    , GenericList = 4134
    , IntProperty2 = 4135
    , NameEscaped = 2155
    , ClassType = 4146
    , StateVisible = 4147
    , OldState = 4148
    , TheSimpleChain = 4149
    , CellSize = 4154
    , Automatic = 4156
    , MessageText = 4157
    , LinkedIn = 4158
    , LightDataType = 4159
    , OutKeywordRole = 4160
    , StateError = 4161
    , Unlocked = 4163
    , TaskFolderIds = 4164
    , Terminal = 4165
    , ArrayStart = 4166
    , FlagVirtual = 4168
    , NEButton = 4170
    , Accepted = 4171
    , Launched = 4174
    , WhiteSpace = 4175
    , Scrollable = 4176
    , Plugin = 4177
    , ProjectFiles = 4187
    , FrontModel = 4188
    , Writable = 4189
    , SnPdata = 4191
    , StartColor = 4192
    , Renderer = 4193
    , SizeOfData = 4194
    , GetModules = 4195
    , TypeLevel = 4196
    , CommandDeploy = 4197
    , IndexSizes = 4198
    , SelectClause = 4199
    , ReadRequestId = 4200
    , CurSizeSize = 2136
    , ActiveApiKeys = 2137
  }
  /// <summary>
  /// Eight members numbered 0 through 7 without gaps, in declaration order. ShowSpaces, at 0, is
  /// what default(XmlBamlText) and any uninitialized field of this type hold.
  /// </summary>
  internal enum XmlBamlText
  {
    ShowSpaces = 0,
    RepoHookWrite = 1,
    AcquireResult = 2,
    MapCount = 3,
    IconMargin = 4,
    TextWithId = 5,
    Native = 6,
    /// <summary>
    /// XmlSerializer is the highest value, 7. An integer above 7 cast to this enum gives a value
    /// that matches no name.
    /// </summary>
    XmlSerializer = 7,
  }
  /// <summary>
  /// Five members with values 0 to 4, written with leading commas. AbsoluteRadio, at 0, is the
  /// default value of the type.
  /// </summary>
  internal enum HomeEndpoint
  {
    AbsoluteRadio = 0
    , RestParm = 1
    , BuildClient = 2
    , Tparams = 3
    , Labeled = 4
  }
  /// <summary>
  /// Three members with values 0 to 2. AsyncTagger, at 0, is the default value, and the trailing
  /// comma after XOffsetBasis is allowed by C#.
  /// </summary>
  internal enum WorkerThread
  {
    AsyncTagger = 0,
    Defaulto = 1,
    XOffsetBasis = 2,
  }
  /// <summary>
  /// Holds two TXlsCellRange values side by side, with no constructor, checks or methods; code sets
  /// TargetProperty and CaseLabelRole directly. As a struct it is copied on assignment and when
  /// passed by value. Assigning a field on a copy therefore leaves the instance it came from
  /// unchanged. default(FrameCookie) leaves both fields at the default of their type.
  /// </summary>
  internal struct FrameCookie
  {
    /// <summary>
    /// The two fields are independent: nothing in the struct ties TargetProperty to CaseLabelRole
    /// or requires either one to be set before the other.
    /// </summary>
    internal TXlsCellRange TargetProperty;
    internal TXlsCellRange CaseLabelRole;
  }
}
