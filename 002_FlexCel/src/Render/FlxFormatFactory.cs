/*
 * Declares the renderer's internal enums, small structs and one interface, with no logic of their
 * own. Most enums number their members from zero, so a default-initialized variable takes the
 * first member. DbiSecCon, and the nullable fields of EmailCardData, do not follow that pattern
 * and need care before a caller relies on defaults.
 */
using System;

namespace FlexCel.Render
{
    internal enum BookSearchItem
    {
        OldTextLength = 0,
        TwoFactorSms = 1,
        SomeUtcTime = 2,
        Value2 = 3,
        DeleteQuery = 4,
    }

    /// <summary>
    /// Twelve consecutive members, 0 through 11, so a value can be range-checked against that span.
    /// </summary>
    internal enum BsonObject
    {
        Ptrmode = 0,
        UnlockedValue = 1,
        LogsEnabled = 2,
        GotoRemoval2 = 3,
        ProgramStart = 4,
        Equality = 5,
        Modulus = 6,
        PackageLength = 7,
        GenericRead = 8,
        AssemblyScope = 9,
        ToDoTask = 10,
        Persisted = 11,
    }

    /// <summary>
    /// Both fields are held by value. A default instance carries the default TFlxBorderStyle value
    /// in each.
    /// </summary>
    internal struct CacheMiss
    {
        public FlexCel.Core.TFlxBorderStyle FauxUsername;
        public FlexCel.Core.TFlxBorderStyle UniqueColumns;
    }

    internal enum Customer
    {
        LastLineStart = 0,
        ResponseTo = 1,
        AttributeUsage = 2,
        Persist = 3,
    }

    /// <summary>
    /// Numbering starts at 1, so a zero value, which is also default(DbiSecCon), matches no named
    /// member. Values 69, 107 and 117 are skipped as well, so the members from 1 to 122 do not form
    /// a dense range. Code that indexes an array by this value, or loops over 1..122, must allow
    /// for those holes.
    /// </summary>
    internal enum DbiSecCon
    {
        Unmanaged = 1,
        Packed = 2,
        LiteralSingle = 3,
        NodesToDelete = 4,
        SpinOutLow = 5,
        Captured = 6,
        ComparisonMask = 7,
        KeyElementEnd = 8,
        Streaming = 9,
        VboxOutputSpin = 10,
        SelectionEnd = 11,
        Inequality = 12,
        InMeasure = 13,
        FinalState = 14,
        QueryProtocol = 15,
        HasPredicate = 16,
        IsCached = 17,
        Separators = 18,
        UsingCounts = 19,
        Sources = 20,
        OutputBus = 21,
        Seekable = 22,
        Casesensitive = 23,
        StartOffset = 24,
        Nesting = 25,
        HasDefault = 26,
        MidpointsDepth = 27,
        QuarterBlock = 28,
        ChatWrite = 29,
        CheckPeriodMs = 30,
        NullableRoleId = 31,
        CurLineEnd = 32,
        Rethrow = 33,
        QueueDisabled = 34,
        PushedToken = 35,
        EmptyIndexMap = 36,
        XOffsetBasis = 37,
        StdOut = 38,
        InvokeMethod = 39,
        PluginCreator = 40,
        StoredAclKey = 41,
        NotOverridable = 42,
        LeftRole = 43,
        NLogLogger = 44,
        UrlSegment = 45,
        ReplayFromByte = 46,
        Ordered = 47,
        EndColor = 48,
        TestSubject = 49,
        CallQueue = 50,
        HTRIGHT = 51,
        AcceptValue = 52,
        MethodMeta = 53,
        HighAscii = 54,
        MockContext = 55,
        HasRet = 56,
        LazyGrid = 57,
        HeightTree = 58,
        Scheduled = 59,
        GetByOid = 60,
        ResponseMock = 61,
        IsDestroyed = 62,
        IsByteArray = 63,
        SspiHandle = 64,
        Packaging = 65,
        PageIds = 66,
        Transient = 67,
        ListDict = 68,
        DelAndC1Table = 70,
        ShellVersion = 71,
        ParseTotal = 72,
        DataFromFake2 = 73,
        Hypothesis = 74,
        People = 75,
        QueryTimeout = 76,
        LocalCount = 77,
        CredentialBlob = 78,
        Underlying = 79,
        TreeFlattener = 80,
        OptionWidth = 81,
        CUShort = 82,
        BlinkTimer = 83,
        FieldOffset = 84,
        Snippet = 85,
        DoNoPersist = 86,
        ConfirmCreate = 87,
        TargetBinding = 88,
        ActualSmtpHost = 89,
        BlockSucc = 90,
        CachePath = 91,
        Buttons = 92,
        ReplyMessage = 93,
        NotReady = 94,
        UTF8NoBom = 95,
        NNumberOfLinks = 96,
        TypeInference = 97,
        BoundaryName = 98,
        DefaultLines = 99,
        IsNull = 100,
        MinPageSize = 101,
        HmacSha256 = 102,
        Hash1 = 103,
        MapCount = 104,
        InvalidHubMode = 105,
        Volatiles = 106,
        DarkenOp = 108,
        ForwardTimeout = 109,
        VisualBuffer = 110,
        Fexpr = 111,
        ThrowSym = 112,
        Optype = 113,
        CurrentKey = 114,
        Utf8NoPreamble = 115,
        LazyLoading = 116,
        ExitCode = 118,
        Unlocked = 119,
        NameLabel = 120,
        ScopeList = 121,
        OrderByClause = 122,
    }

    /// <summary>
    /// A single member equal to 0, which is also the value of any uninitialized Direction.
    /// </summary>
    internal enum Direction
    {
        BoundRoutes = 0,
    }

    /// <summary>
    /// Each of the four numbers is optional: null means the value was not set, which is distinct
    /// from 0. A default instance has all four fields null.
    /// </summary>
    internal struct EmailCardData
    {
        internal double? SchemaChngd;
        internal double? ChainLinks;
        internal double? LocalHost;
        internal double? DateTimeRange;
    }

    internal enum GuidSerializer
    {
        Setter = 0,
        IgnoredObject = 1,
        CheckRed = 2,
    }

    internal enum InMemoryCache
    {
        ListenPrefixes = 0,
        PopAll = 1,
        CompareWith = 2,
        Preserve = 3,
    }

    internal enum JsonModule
    {
        Before = 0,
        AlwaysDeny = 1,
        ReadQuery = 2,
    }

    internal enum LazyBsonArray
    {
        LoginView = 0,
        CorValue = 1,
        NoRepeat = 2,
        AltCtorDrops = 3,
        ComparisonFunc = 4,
    }

    internal enum LongConstant
    {
        LastLeft = 0,
        Agent = 1,
        UpdateAccount = 2,
    }

    internal enum MessageHeader
    {
        Poly1Idx = 0,
        Splorg = 1,
        SetProperty = 2,
    }

    internal enum NodeReplaced
    {
        OriginalAsset = 0,
        CurrentPos = 1,
        StringField = 2,
        Misuse = 3,
        ResultsBox = 4,
        FalseExpr = 5,
        IntProperty2 = 6,
    }

    /// <summary>
    /// Twenty-four consecutive members, 0 through 23.
    /// </summary>
    internal enum OneEndpoint
    {
        NoNamespace = 0,
        Sessions = 1,
        AllFlags = 2,
        DetermineMode = 3,
        LowerCase = 4,
        IdName = 5,
        OctalInteger = 6,
        Last32Mask = 7,
        Frequency = 8,
        SigLock = 9,
        AttemptResolve = 10,
        StateStack = 11,
        ActiveObjects = 12,
        ArgumentNames = 13,
        InitObj = 14,
        RecordsCount = 15,
        PtClip = 16,
        StateNormal = 17,
        IsSet = 18,
        Implicit = 19,
        OutputFile = 20,
        DefaultGen = 21,
        ReturnType = 22,
        HiddenFrame = 23,
    }

    /// <summary>
    /// Implementations provide two rectangle operations over cell ranges and anchors.
    /// </summary>
    internal interface OperatorInfo
    {
        /// <summary>
        /// Works from a cell range, a starting rectangle and a client anchor. The result comes back
        /// only through the return value, not through any ref parameter.
        /// </summary>
        FlexCel.Core.TUIRectangle OnToolAdded(FlexCel.Core.TXlsCellRange IsLocked, FlexCel.Core.TUIRectangle LocalSettings, FlexCel.Core.TClientAnchor ShowLogo);

        /// <summary>
        /// Both rectangles are passed by ref, so an implementation can overwrite either of the
        /// caller's variables. Callers must pass definitely assigned variables such as locals or
        /// fields, not properties.
        /// </summary>
        void KeyDown1(int SegmentsCount, int Diagnostics, SettingChange HasText, MessageHeader WhenEmpty, ref FlexCel.Core.TUIRectangle FieldDirection, ref FlexCel.Core.TUIRectangle CodeMappings);
    }

    internal enum SeatsReserved
    {
        InstanceFields = 0,
        ThreadKey = 1,
        HeightSpinner = 2,
        HaveName = 3,
        OnesComplement = 4,
        DevFabric = 5,
    }
}
