/*
 * Declares internal integer enumerations only, with no methods or state. Each member has an
 * explicit value, so reordering the lines changes no number.
 */
namespace FlexCel.Core
{
#region Private Classes
    /// <summary>
    /// The 100 members run from 512 through 611 without gaps, so subtracting 512 gives a zero-based
    /// position. There is no zero member, so default(AjaxInput) names none of them.
    /// </summary>
    internal enum AjaxInput : int
    {
        BlockList = 512,
        FileNotFound = 513,
        SkillConfig = 514,
        ParentHost = 515,
        HttpVerbMask = 516,
        DelegateType = 517,
        CreatedBundle = 518,
        NameComparer = 519,
        TestBody = 520,
        CodeTypeMask = 521,
        TheFormatter = 522,
        InternalTcp = 523,
        Terminal = 524,
        QueryPath = 525,
        CurrentOffset = 526,
        DeviceName = 527,
        SortedEdges = 528,
        ClusterDnsJson = 529,
        FirstName = 530,
        OpenListType = 531,
        T1CommitPos = 532,
        IpRight = 533,
        Selector = 534,
        OpenFile = 535,
        RequestHandler = 536,
        Columns = 537,
        EndValue = 538,
        UncheckedState = 539,
        Certificate = 540,
        Signaler = 541,
        ThePackage = 542,
        IfRange = 543,
        ModeSwitch = 544,
        Module32 = 545,
        DirectCast = 546,
        YyErrorCode = 547,
        Delimiter = 548,
        YyFinal = 549,
        SourceSpanKey = 550,
        CommitId = 551,
        CurSize = 552,
        InXmlMode = 553,
        ConfirmDelete = 554,
        OpBytes = 555,
        ShowWrites = 556,
        FnDo12 = 557,
        Diagnostic = 558,
        TheDescription = 559,
        EnvVar1Key = 560,
        SasKeySetting = 561,
        DetailsString = 562,
        XrdNamespace = 563,
        IsLoop = 564,
        FnDo18 = 565,
        DeviceImpl = 566,
        AlphaChannel = 567,
        MinDateTime = 568,
        ExecuteId = 569,
        Milliseconds = 570,
        SortByBuilder = 571,
        Uncountables = 572,
        Field1 = 573,
        Values = 574,
        AadInstance = 575,
        StateUnlocked = 576,
        OctalInteger = 577,
        IsInType = 578,
        BrokerRaw = 579,
        Discriminator = 580,
        ValueIsNull = 581,
        DoRTBootstrap = 582,
        MissingValue = 583,
        IsNonUserCode = 584,
        Effects = 585,
        EventMap = 586,
        Declare = 587,
        NewState = 588,
        AddValue = 589,
        IsAccessor = 590,
        StartMessage = 591,
        ClearLogButton = 592,
        CreatorMap = 593,
        CheckRed = 594,
        MaxLine = 595,
        LoggerFactory = 596,
        SecondNameEnum = 597,
        InitMap = 598,
        Ensures = 599,
        MachineHash = 600,
        TheTracedNode = 601,
        UseInlinePath = 602,
        ConnProto = 603,
        Serializers = 604,
        Parse32 = 605,
        Version1MD5 = 606,
        SelectionStart = 607,
        AnsiClass = 608,
        RefFinder = 609,
        CreateOnly = 610,
        DebuggerError = 611,
    }

    /// <summary>
    /// ProcessedInput is -1, so the values span -1 to 2 and do not follow declaration order.
    /// default(DMDSLBase) is CurrentAwaiter.
    /// </summary>
    internal enum DMDSLBase : int
    {
        CurrentAwaiter = 0,
        ProcessedInput = -1,
        CharRight = 1,
        Offset = 2,
    }

    /// <summary>
    /// This and the two enums after it are zero-based and consecutive, so a default field of any of
    /// these types holds its first member.
    /// </summary>
    internal enum ModelSubObject : int
    {
        CaptureRaw = 0,
        SecExHdlr = 1,
        FnRest = 2,
    }

    internal enum SparkleGitBin : int
    {
        MessageText = 0,
        PartialContent = 1,
        Emit2Data = 2,
        TableClient = 3,
        BodyBlock = 4,
        Prefix = 5,
    }

    internal enum _Child : int
    {
        HtmlFeedCodec = 0,
        IsFrozen = 1,
        ExceptionRef = 2,
        NonceStore = 3,
        StatusCode = 4,
        ObjectCache = 5,
        Percentile = 6,
        DestroyEvent = 7,
    }
#endregion Private Classes
}
