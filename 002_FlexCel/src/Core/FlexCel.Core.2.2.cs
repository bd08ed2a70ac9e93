/*
 * Declares value types for the FlexCel.Core namespace: three int-backed enumerations and one
 * struct, with no methods. The numbering schemes differ. StringEmitter runs upward from 512,
 * UpdateResult starts at -1, and Weather counts from 0. TableJoin holds a two-dimensional object
 * array alongside two EventQuery fields.
 */
namespace FlexCel.Core
{
    /// <summary>
    /// Members run without gaps from 512 to 641, one per value, so subtracting 512 gives a
    /// zero-based position. For example, Launch is 543, which is position 31. A cast from 0, or
    /// from any int outside 512 to 641, gives a value that matches no member.
    /// </summary>
    internal enum StringEmitter : int
    {
        UnsafeScope = 512,
        HasExited = 513,
        MapDefined = 514,
        TokenDuration = 515,
        DoMarkTask = 516,
        CommandCaches = 517,
        Fwdref = 518,
        SnapshotData = 519,
        IsDebugEnabled = 520,
        ToolbarLeft = 521,
        ParentContext = 522,
        EmSize = 523,
        Initialize = 524,
        SyncRoot = 525,
        Metadata = 526,
        ProcId = 527,
        ExpiresToken = 528,
        LazyStorage = 529,
        PtMaxSize = 530,
        Localizer = 531,
        Variable = 532,
        FdPrivate = 533,
        Provider = 534,
        GrowLimit = 535,
        Html4Colors = 536,
        FlagOn = 537,
        MarshalAs = 538,
        Whitespace = 539,
        Elemtype = 540,
        Launching = 541,
        GitBranchName = 542,
        Launch = 543,
        FieldMarshals = 544,
        FAccurate = 545,
        JobDetail = 546,
        PreJitDeny = 547,
        InterfaceImpl = 548,
        InvalidMillis = 549,
        LoBounds = 550,
        AskForTitle = 551,
        DoNewLine = 552,
        OverlayOp = 553,
        BlockSize = 554,
        IsSelected = 555,
        InputStream = 556,
        Company = 557,
        PathPredicates = 558,
        InvalidGrant = 559,
        InputQueue = 560,
        PQTermType = 561,
        StringInequal = 562,
        LeaseStatus = 563,
        QueryProcess = 564,
        Cloner = 565,
        FormatterType = 566,
        PartitionAt = 567,
        NameProperty = 568,
        ColorDict = 569,
        AccountWrite = 570,
        InsertedText = 571,
        LastPublished = 572,
        Constrained = 573,
        Setters = 574,
        InternalError = 575,
        StatePrep = 576,
        Hseparator = 577,
        ResultIndexed = 578,
        Exterior = 579,
        JobsToDelete = 580,
        AllowableChars = 581,
        ShuttingDown = 582,
        ThrowOnStart = 583,
        PlWithMeta = 584,
        Watchers = 585,
        LastQpcValue = 586,
        CommandLog = 587,
        Idictionary = 588,
        ExceptionType = 589,
        Unescape = 590,
        NoopEnvelope = 591,
        DbPathCmd = 592,
        ListBox = 593,
        ParentAssembly = 594,
        Intersection = 595,
        IsGeneric = 596,
        ShowAllMembers = 597,
        ReadPoint = 598,
        LastUsedQueue = 599,
        /// <summary>
        /// RESERVERD holds 600 inside the unbroken run. Every member has an explicit value, so
        /// renaming it changes no other number, but deleting it leaves 600 without a member.
        /// </summary>
        RESERVERD = 600,
        LpCommand = 601,
        FullSize = 602,
        Components = 603,
        OrgHookAdmin = 604,
        Initializers = 605,
        Log4jDateBase = 606,
        VirtualAddress = 607,
        RemoteName = 608,
        Vshape = 609,
        Hidden = 610,
        GetSources = 611,
        Converted = 612,
        SlowOperations = 613,
        FalseExpr = 614,
        Brightness = 615,
        FilterType = 616,
        Event0 = 617,
        Hostname = 618,
        CommonStates = 619,
        Replay = 620,
        LoopEnd = 621,
        NumRounds = 622,
        EntityId = 623,
        Param = 624,
        CleanList = 625,
        LoopContinue = 626,
        NextTasks = 627,
        NeedsIndent = 628,
        PairRegex = 629,
        TakeCount = 630,
        RequestTraces = 631,
        LoadQueue = 632,
        Redirect = 633,
        GetState = 634,
        ReturnCode = 635,
        FirstName = 636,
        HasWarned = 637,
        InkOutline = 638,
        CheckIdRequest = 639,
        SentAsyncs = 640,
        XmlnsProperty = 641,
    }
    /// <summary>
    /// Prefixes is a rectangular array. It is indexed as [row, column], and its sizes come from
    /// GetLength(0) and GetLength(1). Because this is a struct with no constructor,
    /// default(TableJoin) leaves Prefixes null.
    /// </summary>
    internal struct TableJoin
    {
        public object[,] Prefixes;
        public EventQuery Calls;
        public EventQuery Typind;
    }
    /// <summary>
    /// BaseUriList sits at -1, below the zero member RemovedIn3. As a result, default(UpdateResult)
    /// and an uninitialized field equal RemovedIn3, not BaseUriList.
    /// </summary>
    internal enum UpdateResult : int
    {
        BaseUriList = -1,
        RemovedIn3 = 0,
        WeekdayDate = 1,
        CaretOpacity = 2,
        Threading = 3,
        FIsAggregate = 4,
    }
    /// <summary>
    /// Count is just a member whose value is 1; it is not the number of members. There are eleven
    /// members, valued 0 through 10.
    /// </summary>
    internal enum Weather : int
    {
        TextBuffer = 0,
        Count = 1,
        SlashChar = 2,
        DefaultMember = 3,
        DigitNumber = 4,
        GetProperty = 5,
        ViewProvider = 6,
        Unreserved = 7,
        AllVersion = 8,
        ImportRole = 9,
        RuleSetDict = 10,
    }
}
