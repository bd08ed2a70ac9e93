/*
 * Declares FlexCel.Render enumerations, field-only structs and the Conference interface, with no
 * implementations. Conference covers operations over a TXlsCellRange and TUIRectangle. One method
 * builds a rectangle from a range, a rectangle and a TClientAnchor, and another returns an
 * optional TPointF. MinLength hands its results back through two ref rectangles. The structs
 * bundle nullable doubles, border styles, and drawing values such as TUIRectangle, TUIColor and
 * TUISize.
 */
using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum AirportInfo : int
    {
        Infinite = 0,
        SbWhere = 1,
        UselessOption1 = 2,
        FreeDelivery = 3,
    }
    internal enum AttachedEvent : int
    {
        Prefix = 0,
        UriRegex = 1,
        DefaultX = 2,
    }
    internal enum AzureADClaims : int
    {
        IsStruct = 0,
        Gen2Size = 1,
        ReturnPressed = 2,
        Flickr = 3,
        OrderedStage = 4,
        ExtraLow = 5,
        ReplyUrl = 6,
        DefaultValues = 7,
        Integer = 8,
        FireAndForget = 9,
        Serializers = 10,
        PageBlobSize = 11,
        ValueFactory = 12,
        DefaultPooled = 13,
        MaxAuthAge = 14,
        CloseInput = 15,
        TableCryptoKey = 16,
        MethodDefOrRef = 17,
        StdOutStream = 18,
    }
    internal enum CacheHelpers : int
    {
        BeginObject = 0,
        ModulusRole = 1,
        Pdbver = 2,
        ParameterValue = 3,
        NewBsonInt32 = 4,
    }
    internal enum CacheResolver : int
    {
        PreMaster = 0,
        WrappedBusMock = 1,
        SigningElement = 2,
    }
    internal interface Conference
    {
        /// <summary>
        /// Takes a range, a rectangle and a client anchor, and returns a TUIRectangle by value; the
        /// interface places no constraint on how the three inputs combine.
        /// </summary>
        TUIRectangle FileDelete(TXlsCellRange IsLeaf, TUIRectangle TotalBytesSent, TClientAnchor QueueEndpoint);
        /// <summary>
        /// Returns TPointF? so an implementation can report that there is no point by returning
        /// null. Callers must check HasValue before reading Value.
        /// </summary>
        TPointF? ValidateUrl(TXlsCellRange ImplClassName, TUIRectangle FireCount, int CurrentSize, int RouteIndex);
        /// <summary>
        /// ConnectFailure and ControllerName are passed by ref, so the caller's rectangles are read
        /// and may be replaced in place. As C# requires, both must be definitely assigned before
        /// the call. The MatchResult parameter ExampleText takes one of three values, 0 to 2.
        /// </summary>
        void MinLength(int ItemsInflight, int TokenStoreData, WithClause ZOrder, MatchResult ExampleText, ref TUIRectangle ConnectFailure, ref TUIRectangle ControllerName);
    }
    internal enum ConnectionMode : int
    {
        ShowHelpJson = 0,
        HueDelta = 1,
        EofReached = 2,
    }
    /// <summary>
    /// All four fields are double?, so default(CronExpression) leaves each one null. This keeps an
    /// unset field distinct from 0.0.
    /// </summary>
    internal struct CronExpression
    {
        internal double? FnDo17;
        internal double? Sha256Factory;
        internal double? Base64Encoder;
        internal double? ShowTabs;
    }
    internal enum DtoType : int
    {
        RxNumber = 0,
        Creators = 1,
        Thoroughfare = 2,
    }
    internal enum FixedBufferPtr : int
    {
        /// <summary>
        /// The only member, and it is 0, so it equals default(FixedBufferPtr).
        /// </summary>
        Idxtype = 0,
    }
    /// <summary>
    /// Numbering starts at 1, so default(HexFixture) is 0 and matches no member. The values 69, 107
    /// and 117 also have no member. Casting any of these gives an unnamed value whose ToString is
    /// just the number.
    /// </summary>
    internal enum HexFixture : int
    {
        IteratorRole = 1,
        RoleId = 2,
        TimeHours = 3,
        Immediatev1 = 4,
        UsedNamespaces = 5,
        ShortInlineI = 6,
        Hashcode = 7,
        Channels = 8,
        ParentBlock = 9,
        RestorePending = 10,
        ShortName = 11,
        LineStart = 12,
        AdditionalInfo = 13,
        Int32N = 14,
        TypeInfos = 15,
        PrevInSEL = 16,
        MarkerBrush = 17,
        BeforeStop = 18,
        ForceJson = 19,
        IsClosed = 20,
        EagerMapTypes = 21,
        NoChange = 22,
        FastDecode = 23,
        Bindings = 24,
        UserCallback = 25,
        LPWStr = 26,
        TAKING = 27,
        WindCnt = 28,
        UpdateBuilder = 29,
        SemErr = 30,
        NoData = 31,
        NameDefault = 32,
        InvalidMinute = 33,
        HttpClient = 34,
        Postfix = 35,
        SequentialScan = 36,
        GenericMask = 37,
        CachedLength = 38,
        Transformers = 39,
        Unloaded = 40,
        ChunkFile = 41,
        SingleLine = 42,
        FindContact = 43,
        GenerationId = 44,
        DriverDelegate = 45,
        PricingService = 46,
        LockObj = 47,
        Replies = 48,
        TheHttpWriter = 49,
        ZeroTag = 50,
        OldProxy = 51,
        TheResult = 52,
        Schedulers = 53,
        Identity = 54,
        Nodes = 55,
        Rotate90CW = 56,
        Biography = 57,
        EventStreamId = 58,
        DetermineMode = 59,
        Packed = 60,
        VimBufferImpl = 61,
        MultiUpdate = 62,
        CheckLinked = 63,
        NoMessageBody = 64,
        ExternKeyword = 65,
        TreeFlattener = 66,
        CarriageReturn = 67,
        MachineHash = 68,
        DeletedStream = 70,
        FakeDnsEntries = 71,
        IsInType = 72,
        ActualName = 73,
        ChunkDirty = 74,
        Bundles = 75,
        NoEvent = 76,
        AzureMaps = 77,
        ToAppend = 78,
        CheckedScope = 79,
        TypedByRef = 80,
        TrackingList = 81,
        LoadFileSymbol = 82,
        Misuse = 83,
        AbnormalExit = 84,
        ColumnStrProp2 = 85,
        InRawPath = 86,
        LowerBound = 87,
        UnaryAddress = 88,
        NewText = 89,
        UriBaseV2 = 90,
        NotExtended = 91,
        ExtraMetadata = 92,
        Ptable = 93,
        ItemsKey = 94,
        FromDate = 95,
        DynamicErasure = 96,
        TripleDot = 97,
        ReadInsights = 98,
        SawMinusI = 99,
        InitIntegrity = 100,
        TopHeight = 101,
        MaxLocal = 102,
        FakeDnsIpsEnv = 103,
        InsertLock = 104,
        StressTest = 105,
        Streaming = 106,
        Transfer = 108,
        FooWaiter = 109,
        NextMsgId = 110,
        FatalCounter = 111,
        MouseDevice = 112,
        OrderDao = 113,
        StreamDelete = 114,
        MaxChars = 115,
        LogimelnoTrale = 116,
        DebugMode = 118,
        SeatType = 119,
        CaseClauseRole = 120,
        AlreadExists = 121,
        Boundary = 122,
    }
    /// <summary>
    /// Members are declared out of numeric order. For example, ClientFactory (522) follows
    /// ContentControl (805), and IsExpression (30) follows TypeTable (1565). Enum.GetValues sorts
    /// by value and so lists them differently from the source. ActiveEvals = 0 is the default.
    /// </summary>
    internal enum IdType : int
    {
        ActiveEvals = 0,
        InChar = 53,
        UsernameLength = 55,
        GROUPS = 258,
        PopAll = 259,
        SassCompiler = 260,
        StubFullUrl = 261,
        Timeoutable = 262,
        CurrentSchema = 263,
        TrueRole = 264,
        Rewriter = 295,
        IfRequired = 313,
        IdLength = 322,
        Automatic = 329,
        AssetElement = 513,
        Pause = 521,
        ErrorList = 529,
        IsRolledBack = 531,
        LastFrameSize = 532,
        UsersColumns = 544,
        SystemFilename = 552,
        EsBoth = 561,
        KeywordsVar = 564,
        RsaSha1 = 804,
        ContentControl = 805,
        ClientFactory = 522,
        NsSymbol = 523,
        DueTime = 524,
        TypeIconCache = 525,
        AskForFoodType = 526,
        ModelChildren = 527,
        INTERNAL = 1040,
        Authenticators = 1042,
        Logger = 1045,
        DefaultGroup = 1046,
        BadPipe = 1048,
        ConsumerLabel = 1049,
        Picture = 1065,
        StringSize = 1078,
        PublicKeyAdmin = 1313,
        PaymentId = 1336,
        Processors = 1352,
        NewBodyPos = 1051,
        LeftBound = 1055,
        DbProvider = 1564,
        TypeTable = 1565,
        IsExpression = 30,
        ResolvedEvent = 2074,
        FlagFrozen = 2851,
        MinimumAge = 1574,
        StateData = 298,
        AlphaNumeric = 299,
        NonCasDemand = 300,
        NEButton = 301,
        LeftJustify = 302,
        ColEnd = 2071,
        UpdateAccount = 2096,
        IsDragging = 2338,
        Alterations = 2610,
        Casesensitive = 3379,
        Serialize = 2368,
        ILOnly = 2881,
        Printer = 3907,
        Attempt = 496,
        CenterOffset = 247,
        Reserved = 505,
        AccessType = 762,
        Animating = 763,
        NullableRoleId = 764,
        ScopeOption = 1791,
    }
    internal enum MatchResult : int
    {
        SharedCache = 0,
        HZTerms = 1,
        InlineMethod = 2,
    }
    /// <summary>
    /// LastStage, QueryObject and Authorizor are reference types. Copying a NotAuthorized therefore
    /// shares the same string and arrays with the copy, and writing into QueryObject[i] through one
    /// copy is visible through the other. default(NotAuthorized) leaves all three null.
    /// </summary>
    internal struct NotAuthorized
    {
        internal string LastStage;
        internal TUIRectangle DragStarted;
        internal TUIRectangle GroupActive;
        internal TUIColor PendingWrites;
        internal double[] QueryObject;
        internal double[] Authorizor;
        internal FirstChrome TaggerFactory;
        internal TUISize Energy;
        internal MiscExtensions AdditionMask;
    }
    internal enum Reporting : int
    {
        ProcessingLag = 0,
        Event7prepare = 1,
        Instructions = 2,
        PtrType = 3,
        DoRTBootstrap = 4,
        MaxQueueSize = 5,
        ImplAttributes = 6,
        HttpUserAgent = 7,
        DELEGATE = 8,
        CurBufPages = 9,
        InstanceExpr = 10,
        ViewResolver = 11,
        BitsPerDigit = 12,
        GcRequested = 13,
        CreatedTime = 14,
        Culture = 15,
        ResolveLinkTos = 16,
        Installers = 17,
        CellRenderer = 18,
        DocumentPane = 19,
        StateInEquals = 20,
        MODIFIER = 21,
        WindowInput = 22,
        Required32Bit = 23,
    }
    internal enum RgbFunction : int
    {
        JsonPath = 0,
        TcpEndpoint = 1,
        AllWarnings = 2,
        ByValueDict = 3,
    }
    internal enum ServiceControl : int
    {
        Visitor = 0,
        IsReference = 1,
        NonScheduled = 2,
        QuestionMark = 3,
        LogWriteError = 4,
    }
    /// <summary>
    /// Holds two TFlxBorderStyle values side by side; the names give no order, so the field names
    /// themselves must be used to tell them apart.
    /// </summary>
    internal struct SimpleSource
    {
        public TFlxBorderStyle Time24Hour;
        public TFlxBorderStyle EndCol;
    }
    internal enum SqliteDialect : int
    {
        UnknownType = 0,
        OpenIdCategory = 1,
        LoopUntil = 2,
        Deflate = 3,
        PipeLocal = 4,
        LeasedValue = 5,
        ViewLocator = 6,
        Filename = 7,
        KeyColumns = 8,
        UserEmail = 9,
        UndoStack = 10,
        InvertedList = 11,
    }
    internal enum SsaFormBuilder : int
    {
        Query = 0,
        ImageProperty = 1,
        Aggregates = 2,
        SessionField = 3,
        IsFrozen = 4,
        Stdout = 5,
        MovableWidth = 6,
    }
    internal enum TabTextElement : int
    {
        Percent = 0,
        AzureSettings = 1,
        Epochs = 2,
        Parsers = 3,
    }
    internal enum Viewport : int
    {
        GlobalIgnore = 0,
        OpenType = 1,
        SelectedFont = 2,
        PartitionKeys = 3,
    }
}
