/*
 * Declares enums, a struct and two interfaces for the reporting code, with no logic. Behaviour
 * depends entirely on how callers use the numeric values. Several enums break the zero-based
 * pattern: SQLiteDelegate uses only negative values, and SortHelpers mixes small codes with values
 * above 1000.
 */
namespace FlexCel.Report
{
    /// <summary>
    /// Seventy-two consecutive members, 0 through 71, so a value can be range-checked against that
    /// span.
    /// </summary>
    internal enum AMB_ModeConsts
    {
        Emit1StreamId = 0,
        OldGossip = 1,
        Steps = 2,
        Working = 3,
        Director = 4,
        TemplateFunc = 5,
        ConstantsVar = 6,
        CSByte = 7,
        FdReservedMask = 8,
        Detailed = 9,
        StateWaiting = 10,
        RouteInvoker = 11,
        ValueBacking = 12,
        WindCnt = 13,
        LoadString = 14,
        HttpImageShown = 15,
        InitMap = 16,
        MinCharacters = 17,
        OnTheFly = 18,
        ReparsePoint = 19,
        ResultIndexed = 20,
        Scanners = 21,
        Starting = 22,
        BrokerRaw = 23,
        IndexerName = 24,
        NotEnoughQuota = 25,
        VariableRefB = 26,
        Unrecognized = 27,
        RuntimeMode = 28,
        NWButton = 29,
        Elements = 30,
        OffProperty = 31,
        InProgress = 32,
        TOffset = 33,
        NestedFamily = 34,
        NewPageBlob = 35,
        StatsComputed = 36,
        ContentLength = 37,
        Uimanager = 38,
        InChar = 39,
        ColumnCalendar = 40,
        Anchors = 41,
        RandomGuid = 42,
        NestedPublic = 43,
        CurrentSearch = 44,
        FilterTextBox = 45,
        EndEventNumber = 46,
        DefaultRadius2 = 47,
        ThingDto = 48,
        JustADouble = 49,
        LastChain = 50,
        HeaderBytes = 51,
        AutoShowDelay = 52,
        TestNoChange = 53,
        MaxBufSize = 54,
        HashSize = 55,
        ViewedSegment = 56,
        ConferenceDao = 57,
        LastFrameSize = 58,
        Queues = 59,
        GuidString = 60,
        ValueField = 61,
        InnerCache = 62,
        ClearOne = 63,
        KeywordList = 64,
        Worker = 65,
        Endregion = 66,
        ManagedMask = 67,
        YieldReturn = 68,
        ReservationId = 69,
        REGION = 70,
        MD5NotPossible = 71,
    }

    internal enum AttrSlotSym
    {
        Pending = 0,
        ReadAsDateTime = 1,
        ClassSize = 2,
        Feature = 3,
    }

    /// <summary>
    /// A default instance has a null SetterMethod and the default value of each of the other two
    /// field types.
    /// </summary>
    internal struct BsonSerializer
    {
        public string SetterMethod;
        public OrderExpired VoiceName;
        public TOneCellValue TheBehavior;
    }

    internal enum DateTimeConv
    {
        ReadyForStage = 0,
        Friction = 1,
        PendingEvents = 2,
    }

    /// <summary>
    /// Looks up a ParameterData by string key. Nothing in the interface fixes what happens on a
    /// null or unknown key.
    /// </summary>
    internal interface Entity3
    {
        ParameterData WithOptional(string MacKey);
    }

    internal enum HistoryManager
    {
        WriteToStream = 0,
        IsDragging = 1,
        TokenComparer = 2,
        LastStatus = 3,
        ExecuteFunc = 4,
    }

    /// <summary>
    /// Both integers are exposed through getters only, so code holding this interface cannot change
    /// them.
    /// </summary>
    internal interface JobDataMap
    {
        int AsOfUtc
        {
            get;
        }

        int NoEncryption
        {
            get;
        }

    }

    internal enum NewLineNode
    {
        Blocked = 0,
        AutoMapper = 1,
        ShiftLeftRole = 2,
    }

    internal enum PdbWriter
    {
        IsImplicit = 0,
        CommandVersion = 1,
        SaltSize = 2,
        ChunksCount = 3,
    }

    /// <summary>
    /// Both members are negative and neither is 0, so default(SQLiteDelegate) matches no named
    /// member.
    /// </summary>
    internal enum SQLiteDelegate
    {
        RootNode = -1,
        AskForAttendee = -2,
    }

    /// <summary>
    /// Members are declared out of numeric order: the small codes cover 0 through 5, and two more
    /// sit at 1000 and 1001. For example, Alignment3 = 0 is declared after NoSpec = 5, and
    /// Enum.GetValues lists the members by value, not in declaration order.
    /// </summary>
    internal enum SortHelpers
    {
        SubDelimeters = 1000,
        PageToken = 2,
        QueryProcess = 4,
        GlobalMsgId = 3,
        NoSpec = 5,
        Alignment3 = 0,
        DecimalFloat = 1,
        IndexDir = 1001,
    }
}
