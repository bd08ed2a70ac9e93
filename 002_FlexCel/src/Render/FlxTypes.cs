/*
 * Defines value types for this namespace: a nullable-double struct, a layout struct, many
 * integer-backed enumerations of named codes, and the ServiceRemoved interface. ServiceRemoved is
 * the only type with members to implement. Its methods take cell range, rectangle and anchor
 * values from FlexCel.Core, and either return a rectangle or write two rectangles back through ref
 * parameters. One of them also takes a TypeArguments value declared here. The enumerations carry
 * no logic and let callers store and compare fixed int codes by name.
 */
namespace FlexCel.Render
{
    /// <summary>
    /// Every field is double?, so a default instance has all four null, which lets code tell a
    /// value that was never set from an explicit 0.0. Reading .Value on an unset field throws
    /// InvalidOperationException.
    /// </summary>
    internal struct AReference
    {
        internal double? Creating;
        internal double? Unescaped;
        internal double? Common;
        internal double? Receiver;
    }
    /// <summary>
    /// Members are sparse codes between 0 and 3907, declared out of numeric order; for example,
    /// FnDo8 = 30 sits among values above 1000. No two members share a value. Because the gaps are
    /// wide, the values cannot index an array, and an int outside the list casts silently while
    /// Enum.IsDefined returns false for it.
    /// </summary>
    internal enum CapturedKind: int
    {
        HalfUp = 0,
        AttributeName = 53,
        Intersection = 55,
        CUShort = 258,
        Hseparator = 259,
        Animating = 260,
        MHWND = 261,
        Shield = 262,
        CbOldLines = 263,
        Salary = 264,
        OrderedKeys = 295,
        MdHideBySig = 313,
        VimBufferImpl = 322,
        LessCompiler = 329,
        Canceled = 513,
        CatchExprs = 521,
        Mapper = 529,
        FastSerializer = 531,
        NotifyChange = 532,
        DbghdrSize = 544,
        FieldNames = 552,
        SpinInHigh = 561,
        RegisterType = 564,
        CurrentChain = 804,
        MinusAssign = 805,
        DoubleColon = 522,
        EmailLabel = 523,
        LocaleProperty = 524,
        FdInitOnly = 525,
        ClearAll = 526,
        AllKeys = 527,
        TaggerSource = 1040,
        HandlerSource = 1042,
        ResultFoo = 1045,
        MdFamily = 1046,
        TextViewImpl = 1048,
        RvaTarget = 1049,
        Conventional = 1065,
        InlineVar = 1078,
        MoveNextMethod = 1313,
        PendingEvents = 1336,
        BlendMode = 1352,
        PackageFolder = 1051,
        Lifetime = 1055,
        Intents = 1564,
        Wheres = 1565,
        FnDo8 = 30,
        AbnormalExit = 2074,
        KeepCommit = 2851,
        QasmLog = 1574,
        WhereCriteria = 298,
        FlagFrozen = 299,
        AllExpressions = 300,
        ChunkIsDirty = 301,
        HtmlMeta = 302,
        Utf8Encoder = 2071,
        Pdbver = 2096,
        NewBodyPos = 2338,
        NonceElement = 2610,
        TestModelXml = 3379,
        StopTime = 2368,
        DisplayOrder = 2881,
        LastReadCount = 3907,
        Label1 = 496,
        WasDragged = 247,
        TheLogger = 505,
        ModelDto = 762,
        PropertyCustom = 763,
        LuisAction = 764,
        AvailableBytes = 1791,
    }
    internal enum CommitAck: int
    {
        UsedBytes = 0,
        InsertMode = 1,
        ErrorOutput = 2,
    }
    internal enum DatasSym32: int
    {
        KeyByte = 0,
        EsRight = 1,
        FOrdinal = 2,
    }
    /// <summary>
    /// Its only member equals 0, so every default instance and every zero-initialized field of this
    /// type reads as Match.
    /// </summary>
    internal enum DynamicTable: int
    {
        Match = 0,
    }
    internal enum EventProps: int
    {
        NewKeywordRole = 0,
        MyPoints = 1,
        SetterRole = 2,
        FakeDnsDefault = 3,
        DefaultLocale = 4,
    }
    internal enum ExceptionJob: int
    {
        Splorg = 0,
        VnodeState = 1,
        GridFSSettings = 2,
    }
    /// <summary>
    /// Values run 0 to 17 with no gaps, so a value can index an 18-element array directly; for
    /// example, Writes (16) selects the seventeenth slot.
    /// </summary>
    internal enum FakeTimer: int
    {
        CacheMRUList = 0,
        IsLoop = 1,
        TypesEmitted = 2,
        STACKALLOC = 3,
        InvoicePayment = 4,
        RecurSym = 5,
        CommandBus = 6,
        BreakTargets = 7,
        MinConstraint = 8,
        ClsCompliant = 9,
        ResetSubCount = 10,
        TableClient = 11,
        CurrentValue = 12,
        Three = 13,
        BlankBuffer = 14,
        IntOff = 15,
        Writes = 16,
        Methods = 17,
    }
    /// <summary>
    /// Assigning this struct copies every field, but ViewModel and WasDoubleClick are arrays. Both
    /// copies refer to the same double[], so element writes through one copy show up in the other.
    /// In a default instance, DelegateInvoke and both arrays are null.
    /// </summary>
    internal struct JsonFormatter
    {
        internal string DelegateInvoke;
        internal FlexCel.Core.TUIRectangle Violet;
        internal FlexCel.Core.TUIRectangle FileNames;
        internal FlexCel.Core.TUIColor InstanceSeed;
        internal double[] ViewModel;
        internal double[] WasDoubleClick;
        internal MyCoolResolver ValidData;
        internal FlexCel.Core.TUISize TransactionId;
        internal SimpleFunction ChildValidator;
    }
    /// <summary>
    /// Starts at 1, so default(MethodFactory) is 0 with no name. Values climb to 122 with gaps at
    /// 69, 107 and 117, so there are 119 members rather than top value plus one.
    /// </summary>
    internal enum MethodFactory: int
    {
        Continuous = 1,
        Dimension = 2,
        Synchronized = 3,
        OPUriSsl = 4,
        FiltersGoHere = 5,
        HttpMethods = 6,
        NullTask = 7,
        Upgrade = 8,
        TheEncoders = 9,
        Floatpkg = 10,
        ServiceType = 11,
        CorrId = 12,
        TypeNamePrefix = 13,
        EndLocation = 14,
        WuQuantizer = 15,
        CenterButton = 16,
        InOptions = 17,
        Kernel32 = 18,
        ZoomManually = 19,
        BirthDateRaw = 20,
        Hometown = 21,
        Webhook = 22,
        Postfix = 23,
        ConfirmAccept = 24,
        RpElement = 25,
        Destructor = 26,
        PartialContent = 27,
        CacheFilePath = 28,
        GroupFocus = 29,
        DockablePane = 30,
        UselessOption2 = 31,
        Tinfo = 32,
        Interrupted = 33,
        ActiveTypes = 34,
        Ellipsized = 35,
        Statements = 36,
        Thumbsup = 37,
        DoUntil = 38,
        StateError = 39,
        TypeReferences = 40,
        PackagesFile = 41,
        UpperBounds = 42,
        FrameReg = 43,
        JavaLegacy = 44,
        DefaultEnv = 45,
        TrsutedAuth = 46,
        ShortInlineArg = 47,
        Worker = 48,
        ScheduleField = 49,
        CurrentTabPage = 50,
        DeclSecurity = 51,
        IsReference = 52,
        ThreadName = 53,
        Globals = 54,
        Ambiguous = 55,
        TAKING = 56,
        PrevInSEL = 57,
        RecursionLimit = 58,
        DataSet = 59,
        AlphaOnly = 60,
        ActiveApiKeys = 61,
        IsLocalTarget = 62,
        ClickPoint = 63,
        DelAndC1Table = 64,
        User32 = 65,
        MyNullableInt = 66,
        DomainExtended = 67,
        CommandOffset = 68,
        FoldingSection = 70,
        PNumbers = 71,
        CompletedEvent = 72,
        EventB = 73,
        IsImplicit = 74,
        GeneratedCode = 75,
        FlowOffset = 76,
        DelayInMs = 77,
        DayOfMonth0 = 78,
        StackTraces = 79,
        Conditional = 80,
        ApiVersion = 81,
        TcpPortDefault = 82,
        SourceBinding = 83,
        IsHole = 84,
        SchedId = 85,
        AddressTaken = 86,
        AllCommands = 87,
        ReplicaNumber = 88,
        EmptyVersion = 89,
        Columns = 90,
        MaxCopyTime = 91,
        HandleSize = 92,
        Th32ModuleID = 93,
        AsOfDateTime = 94,
        AutoMappers = 95,
        CodeReplacer = 96,
        FirstEventId = 97,
        DeclaringClass = 98,
        OnError = 99,
        KeyRole = 100,
        StartOver = 101,
        VerticalOffset = 102,
        FindAlongRoute = 103,
        ExclusiveOr = 104,
        STATIC = 105,
        FalseStatement = 106,
        DebitedAmount = 108,
        Entities = 109,
        Quantity = 110,
        AwaitCapable = 111,
        AlphaChannel = 112,
        MaxLine = 113,
        EventName = 114,
        Oauth2Version = 115,
        RangeHeader = 116,
        NoRecurVar = 118,
        DateTimeNull = 119,
        FreeDelivery = 120,
        Assignment = 121,
        PrivateMeta = 122,
    }
    internal enum MongoCursor: int
    {
        StatsComputed = 0,
        StandardScheme = 1,
        ViewedSegment = 2,
        ChunkRecs = 3,
        GENERICINST = 4,
    }
    internal enum OutputNode: int
    {
        GetDirectory = 0,
        DwSize = 1,
        LineNumberSize = 2,
    }
    internal enum PortsHelper: int
    {
        CharRight = 0,
        Results = 1,
        ReaderType = 2,
        PollRate = 3,
    }
    /// <summary>
    /// Values run 0 to 23 without gaps, 24 members in all, so Preferred (0) is what an unset field
    /// reads as.
    /// </summary>
    internal enum RequestOnly: int
    {
        Preferred = 0,
        TheTuple = 1,
        StringInequal = 2,
        SourceUrl = 3,
        RuleSets = 4,
        SEALED = 5,
        ImageUrl = 6,
        SuspendResume = 7,
        SelectNone = 8,
        DecimalFloat = 9,
        FilterSettings = 10,
        IsMemory = 11,
        VerMajor = 12,
        LessEqual = 13,
        Nternal = 14,
        Whitespace = 15,
        OnlyChild = 16,
        StartsLine = 17,
        ReadEvalVar = 18,
        SignIn = 19,
        JsPath = 20,
        StatePaused = 21,
        EmSize = 22,
        BlockBlob = 23,
    }
    internal interface ServiceRemoved
    {
        /// <summary>
        /// Builds a rectangle from a cell range, an input rectangle and an anchor. Unlike
        /// WeakSeparator, it hands its result back only through the return value.
        /// </summary>
        FlexCel.Core.TUIRectangle RandomShuffle(FlexCel.Core.TXlsCellRange AstNodes, FlexCel.Core.TUIRectangle FontWeight, FlexCel.Core.TClientAnchor ExitFlag);
        /// <summary>
        /// Both rectangles are ref parameters, so callers must pass assignable variables, and the
        /// implementation may read and overwrite them. Matchers takes a TypeArguments value
        /// (Captures, Evaluating or CoreService).
        /// </summary>
        void WeakSeparator(int Identifiers, int TypeResolver, NotMatcher Contacts, TypeArguments Matchers, ref FlexCel.Core.TUIRectangle RegexValidator, ref FlexCel.Core.TUIRectangle LifetimeEvent);
    }
    internal enum TextChanged: int
    {
        MethodData = 0,
        CreateChunk = 1,
        IsExpression = 2,
    }
    /// <summary>
    /// Used as the Matchers parameter of ServiceRemoved.WeakSeparator, where Captures (0) is what
    /// an unset value reads as.
    /// </summary>
    internal enum TypeArguments: int
    {
        Captures = 0,
        Evaluating = 1,
        CoreService = 2,
    }
    internal enum VisualLineText: int
    {
        ReplaceWith = 0,
        ColumnStrProp1 = 1,
        Phrase = 2,
    }
    /// <summary>
    /// CachePath (0) is the value of any uninitialized field of this type.
    /// </summary>
    internal enum _Child: int
    {
        CachePath = 0,
        ReadType = 1,
        Servers = 2,
        NoAction = 3,
    }
}
