/*
 * Declares internal enums and one struct for FlexCel.Render, in two regions, with no executable
 * code or shared state. One enum gives every member an explicit number, listed out of numeric
 * order. The rest count up from zero in declaration order, so adding or moving a member there
 * renumbers those after it.
 */
using FlexCel.Core;

namespace FlexCel.Render
{    
    #region FlexCelImage

    /// <summary>
    /// Every member has an explicit value, and no two members share one. The list is out of numeric
    /// order; for example, DefaultResult = 30 sits among values above 1500. A new member needs a
    /// number not yet taken, or Enum.GetName and ToString would become ambiguous for that value.
    /// </summary>
    internal enum LocalSym
    {
        EnableRunAs = 0,
        FindContact = 53,
        ErrorOutput = 55,
        BrokerRaw = 258,
        EtagElement = 259,
        CommonShPaths = 260,
        SchedSignaler = 261,
        Closing = 262,
        CaretBrush = 263,
        SWButton = 264,
        Expiry = 295,
        AuthSvc = 313,
        Unmute = 322,
        BlockSize = 329,
        SspiHandle = 513,
        MajorVersion = 521,
        CorrId = 529,
        UserInitiated = 531,
        OpenExisting = 532,
        FastDecode = 544,
        UNSAFE = 552,
        ServerUserKey = 561,
		ReaderService = 564,
        SetupModeLabel = 804,
        BuildClient = 805,

        NameField = 522,
        IsHole = 523,
        Composer = 524,
        Security = 525,
        LastFlush = 526,
        LineNumberSize = 527,
        Conference = 1040,
        Unspecified = 1042,
        CodeWScope = 1045,
        RequestID = 1046,
        CopyIdMismatch = 1048,
        InnerIndent = 1049,
        DayOfMonth = 1065,
        Threads = 1078,
        Array0 = 1313,
        NullValue = 1336,
        Artists = 1352,
        LogToConsole = 1051,
        MaxLine = 1055,
        NoStartTime = 1564,
        LeftOverBytes = 1565,
        DefaultResult = 30,
        Defined = 2074,
        QuoteName = 2851,
        PixClose = 1574,
        ExecuteButton = 298,
        InnerBinder = 299,
        PathComparer = 300,
        LabelMap = 301,
        StructKeyword = 302,
        IconSupported = 2071,
        NavPage3 = 2096,
        SubSource = 2338,
        Consumers = 2610,
        Flickr = 3379,
        EqualityRole = 2368,
        ArgList = 2881,
        GridFile = 3907,
        LambdaStart = 496,
        LastQpcValue = 247,
        IsMapReduce = 505,
        NsKey = 762,
        EntitiesLock = 763,
        Unhandled = 764,
        OrderReference = 1791,
    }

    internal enum AXmlElement
    {
        Overridable,
        ModalPrompt,
        OneByteOpCode,
    }

    internal enum CtorReader
    {
        BuiltInOrdinal,
        Model,
        NoFocusMessage,
        JobsByKey,
    }

    /// <summary>
    /// HashLock = 0 only restates the default start; the 24 members run 0 to 23, ending at
    /// YubicoBox.
    /// </summary>
    internal enum BaseExtension
    {
        HashLock = 0,
        LoginPrompt,
        AssetFilenames,
        BaseUriList,
        ListenPrefixes,
        BlockSucc,
        FirstQpcValue,
        InnerDisp,
        UserGuid,
        ConsumerKeyBox,
        SkillNotFound,
        ShowFullPaths,
        Selection,
        Extensions,
        TestMethod,
        ResultExpr,
        PosixSemantics,
        Log4netLogger,
        DynamicType,
        Chain2, 
        BundlePath,
        InXmlMode,
        CommandTexts,
        YubicoBox,
    }

    internal enum Constant
    { 
        TokenProvider,
        BinFolder, 
        AlphaOnly 
    }

    internal enum JobRunShell
    {
        NullableOf,
        Expect,
        StateStack,
        DisplayOrder,
        TaskGeneric
    }

    internal enum FlashTarget
    {
        CompilePathVar,
        SpinInHigh,
        INFINITE
    }

    internal enum Controller1
    {
        RemoveOn, 
        CallVirt, 
        Development
    }

    internal enum EraserTool
    { 
        InvalidMd5, 
        LocalHost, 
        Delete1, 
        Darken 
    }

    internal enum GMailService
    {
        Section, 
        OneMillis, 
        HandlerBMock,
    }

    /// <summary>
    /// Four nullable doubles; in a default instance each is null (HasValue false), which stays
    /// distinct from a stored 0.0.
    /// </summary>
    internal struct Emitter
    {
        internal double? GenericInst;
        internal double? Refire;
        internal double? GenericList;
        internal double? ImagePath;
    }

    /// <summary>
    /// Twelve members numbered 0 to 11, with UrlSuffix as 11.
    /// </summary>
    internal enum FeedbackRecord
    {
        GetRequest, 
        SignedVersion, 
        FirstOne, 
        ReturnValue, 
        FirstPrepareId, 
        MockAdapter, 
        MaxRadix, 
        OverlayPrivate, 
        EmailTypeUri, 
        EnumScope, 
        IsEnumerable, 
        UrlSuffix,
    }
    #endregion

    #region FixForVb6

    /// <summary>
    /// Nineteen members numbered 0 to 18, from Extractor to DayOfYear.
    /// </summary>
    internal enum LeafCmplx32
    {
        Extractor,
        RelockedData,
        EndLineKey,
        Definitions,
        UsernameRegex,
        LogEnabled,
        FJobDetail,
        ToDoTask,
        KeyValueRegex,
        MethodCache,
        IpAddress,
        AccountType,
        MODIFIER,
        Inited,
        TimeMinutes,
        TypeForwarders,
        PreDelivery,
        CloseTypes,
        DayOfYear,
    }

    /// <summary>
    /// Six members, from Escalate = 0 through Forwarded = 5.
    /// </summary>
    internal enum LeafVTShape
    {
        Escalate,
        GetCache,
        CARRET,
        Verified,
        ThenBy,
        Forwarded,
    }

    #endregion
}
