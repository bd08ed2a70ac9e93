/*
 * Declares the rendering layer's shared types: many int-backed enums, a few structs that only hold
 * fields, and the GotoOrigin interface, whose members map a cell range and rectangles to layout
 * results. None of these types has logic of its own; the rendering code that uses them creates and
 * reads the values. Each enum here names a member with value 0, so a zeroed field or default(...)
 * always maps to a named value.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Values run from 0 through 18 with no gaps, 19 members in all, so an int cast to this type
    /// has a name only within that range.
    /// </summary>
    internal enum AcceptElement : int
    {
        Unwrappers = 0,
        ScrollOffset = 1,
        OldGossip = 2,
        KeywordsVar = 3,
        Chunks = 4,
        FilterType = 5,
        ExternalUrl = 6,
        ProjectionId = 7,
        Command = 8,
        ElseIf = 9,
        HeapList = 10,
        ArgTypes = 11,
        Arity = 12,
        ChunkUpper = 13,
        Length = 14,
        SwitchListType = 15,
        Continuous = 16,
        DoubleOBjN = 17,
        NewLineChars = 18,
    }

    internal enum BindingAuto : int
    {
        Filters = 0,
        CorBreakpoints = 1,
        Breaking = 2,
    }

    internal enum BlackBranchVal : int
    {
        ArithmeticMask = 0,
        NotEqualValues = 1,
        StdErr = 2,
        AspectCheckbox = 3,
        Reserved2 = 4,
        Framesize = 5,
        Bipart = 6,
    }

    internal enum ChildModel : int
    {
        CatchUpError = 0,
        Triggers = 1,
        Builders = 2,
        Services = 3,
        PoolSize = 4,
    }

    internal enum ControllerBase : int
    {
        IdGenerator = 0,
        NeverFloating = 1,
        Calls = 2,
        CommonShPaths = 3,
        CodeOnly = 4,
    }

    /// <summary>
    /// Implementations turn a cell range plus rectangles into layout geometry; the interface itself
    /// sets no order in which its three members must be called.
    /// </summary>
    internal interface GotoOrigin
    {
        TUIRectangle TestFormatJ(TXlsCellRange GroupByAlias, TUIRectangle SqlFilter, TClientAnchor PaddingFactor);
        /// <summary>
        /// Returns a nullable point, so callers must treat null as a possible result distinct from
        /// a zero point.
        /// </summary>
        TPointF? PathForView(TXlsCellRange FriendlyName, TUIRectangle IsInUpdate, int Indexed, int NewImageHeight);
        /// <summary>
        /// Both rectangles are passed by ref, so an implementation can overwrite the caller's
        /// values; C# requires the caller to pass definitely assigned variables for them.
        /// </summary>
        void Base64Member(int LongPrimitiveN, int TwitterSearch, FakeModule ByKeyword, GrandChild Substitution, ref TUIRectangle Producers, ref TUIRectangle GeneratedCss);
    }

    internal enum GrandChild : int
    {
        ErrorMessage = 0,
        Declined = 1,
        NsSymbolPat = 2,
    }

    internal enum HmacSha : int
    {
        RunCommand = 0,
        IncludeRoot = 1,
        FOrdinal = 2,
    }

    internal enum HostInstaller : int
    {
        PageSize = 0,
        Mismatch = 1,
        WholeWord = 2,
    }

    /// <summary>
    /// Values are sparse and not declared in numeric order (FolderErrors = 522 comes after IsFolder
    /// = 805), so Enum.GetValues returns them sorted by value rather than in source order, and gaps
    /// such as 54 are valid casts with no name.
    /// </summary>
    internal enum JsonType : int
    {
        YyFinal = 0,
        InComment = 53,
        EventMessage = 55,
        MetaReadRoles = 258,
        UpdateAddress = 259,
        FoodOfGrocery = 260,
        SentAsyncs = 261,
        BuildExecute = 262,
        BadOtp = 263,
        NormMultipler = 264,
        LastTicks = 295,
        TypeIconCache = 313,
        Super = 322,
        Element = 329,
        SearchForNode = 513,
        MiniWeb = 521,
        TestContainer = 529,
        Jabber = 531,
        TheRouteValues = 532,
        LocalMarkD = 544,
        BeginNodeDict = 552,
        MaxRevision = 561,
        CommandConfig = 564,
        MissingLog = 804,
        IsFolder = 805,
        FolderErrors = 522,
        SaltSize = 523,
        Deactivated = 524,
        ContractType = 525,
        ColumnStrProp3 = 526,
        ModifierKeys = 527,
        ShowEndOfLine = 1040,
        MainClass = 1042,
        OffTarget = 1045,
        DefaultCharSet = 1046,
        ColumnName = 1048,
        TestChunk = 1049,
        LuisGeneral = 1065,
        FnDo15 = 1078,
        CbAssemblyInfo = 1313,
        LpCreateParams = 1336,
        OneToOne = 1352,
        IsInChar = 1051,
        MessageTypes = 1055,
        StartupStub = 1564,
        BlobIndex = 1565,
        OpenCurlyBrace = 30,
        Tolerence = 2074,
        InvalidHandle = 2851,
        REGION = 1574,
        YubicoPanel = 298,
        CmdLineList = 299,
        BaseTp = 300,
        AskForTitle = 301,
        SealedBits = 302,
        LineStart = 2071,
        Resource3 = 2096,
        MoveAllForward = 2338,
        InvalidCursor = 2610,
        IsInfoEnabled = 3379,
        ClassLayouts = 2368,
        Wheres = 2881,
        AzureFederated = 3907,
        StandAloneSig = 496,
        SnNewFPO = 247,
        RequestResults = 505,
        RaiseException = 762,
        Store = 763,
        ImageUrl = 764,
        PoolDisposed = 1791,
    }

    internal enum MailService : int
    {
        ShowHelpCmd = 0,
        NodeFactory = 1,
        LatestElement = 2,
        AccountName = 3,
        MarkerColor = 4,
        Brightness = 5,
    }

    /// <summary>
    /// All four fields are nullable, so a default instance reports each one as absent (HasValue
    /// false) rather than as 0.0.
    /// </summary>
    internal struct MdbReader
    {
        internal double? Evaluator;
        internal double? IdMaxLengh;
        internal double? QueueHash;
        internal double? OverThreshold;
    }

    internal enum MethodGetter : int
    {
        LineTree = 0,
        STRUCT = 1,
        IconRect = 2,
    }

    internal struct ParserContext
    {
        public TFlxBorderStyle CancelDelegate;
        public TFlxBorderStyle LastStatus;
    }

    internal enum RefSym : int
    {
        GlobalIgnore = 0,
        HttpMethod = 1,
        PtrType = 2,
    }

    internal enum RegularTimeout : int
    {
        RowSize = 0,
        QueueElement = 1,
        ChannelName = 2,
        BarDocPosition = 3,
    }

    internal enum RepositoryStub : int
    {
        Fiber = 0,
        DbLock = 1,
        Configurators = 2,
    }

    /// <summary>
    /// In a default instance the string and both double arrays are null, so readers have to check
    /// them before indexing.
    /// </summary>
    internal struct RequestFixture
    {
        internal string XWPFNamespace;
        internal TUIRectangle WasContentSet;
        internal TUIRectangle Serializers;
        internal TUIColor Nextpage;
        internal double[] Nobody;
        internal double[] HandlerMock;
        internal TimeOfDay BuildInEvents;
        internal TUISize DocumentEnd;
        internal VersionCommand CharSetAuto;
    }

    /// <summary>
    /// Has a single member equal to 0, so every zeroed value of this type is Canonicalizer.
    /// </summary>
    internal enum SearchCommands : int
    {
        Canonicalizer = 0,
    }

    internal enum SomeEnum : int
    {
        Coarseness = 0,
        ConsumerId = 1,
        OpenCursorId = 2,
        FourthEventId = 3,
    }

    /// <summary>
    /// Values run from 0 through 23 without gaps, 24 members in all.
    /// </summary>
    internal enum TFChunkReader : int
    {
        CommandResult = 0,
        JobName = 1,
        NestedScope = 2,
        EnvVarKey = 3,
        LastFrameSize = 4,
        PreIncrement = 5,
        NoMatches = 6,
        MinPosition = 7,
        ClassPattern = 8,
        MockContext = 9,
        RuntimeMode = 10,
        VerFEBuild = 11,
        YySindex = 12,
        Minfos = 13,
        Insert = 14,
        OverloadViewer = 15,
        OBJECT = 16,
        IsInType = 17,
        ButtonOk = 18,
        CsDemo1 = 19,
        Reader = 20,
        SignedExpiry = 21,
        Variables = 22,
        FixedYear = 23,
    }

    /// <summary>
    /// Values run from 0 through 11 without gaps.
    /// </summary>
    internal enum TextSourceView : int
    {
        IOError = 0,
        MongoDefault = 1,
        SetResult = 2,
        DateTimePrompt = 3,
        FindArticles = 4,
        CommitPosition = 5,
        PopupSupported = 6,
        ClientCallback = 7,
        Envelope = 8,
        LinqKeywords = 9,
        MemorySet = 10,
        ResponseCodec = 11,
    }

    internal enum _FILETIME : int
    {
        MinSpin = 0,
        PollRate = 1,
        ThreadRand = 2,
        RepoDelete = 3,
    }
}
