/*
 * Declares enumerations and small field-only structs for the FlexCel.Pdf namespace, with no
 * executable members. Several enums are marked [Flags] so their values combine with bitwise
 * operators, and some of them reserve wide masks next to single-bit members. Other enums use
 * explicit large constants that must be kept digit for digit. Backing types include ushort, uint
 * and ulong as well as int. The structs pair ushort or int fields with ETagDto and UpdateCommand
 * members.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Backed by ushort, so each value is 16-bit. The five members run from 0 to 4.
    /// </summary>
    internal enum BecomeUnknown : ushort
    {
        DatabaseName = 0,
        Goodbye = 1,
        ForkedReader = 2,
        FilinfSize = 3,
        PInvokes = 4,
    }
    internal enum BlendConstant : int
    {
        Lexeme = 0,
        Optype = 1,
        IdMaxLengh = 2,
        Launched = 3,
    }
    /// <summary>
    /// AsOfDateTime is 0, so it is what default(BsonHelper) and an unset field hold. Each other
    /// member has its own nonzero uint constant.
    /// </summary>
    internal enum BsonHelper : uint
    {
        AsOfDateTime = 0u,
        BlobElement = 1229472850u,
        CompensateId = 1229209940u,
        BuildinUsers = 1347179589u,
        MockLog = 1951551059u,
        Trials = 1883789683u,
    }
    internal enum ConverterBase : int
    {
        StateHandler = 0,
        NFileSizeHigh = 1,
        ActualUri = 2,
        EmptyVersion = 3,
        Cookies = 4,
        Override = 5,
        TypeFilters = 6,
        GridFSSettings = 7,
        SubstituteGuid = 8,
        File3 = 9,
        SearchFor = 10,
        Filters = 11,
        LoggerFactory = 12,
    }
    /// <summary>
    /// A plain field container with no constructor. default(DefRangeSym) has NonDBFile at 0 and
    /// both ETagDto fields at their own defaults.
    /// </summary>
    internal struct DefRangeSym
    {
        public ushort NonDBFile;
        public ETagDto Isvolatile;
        public ETagDto FixedString;
    }
    /// <summary>
    /// Members are not in ascending order; NullString (6081) is declared after BlobStorage (6086).
    /// Enum.GetValues returns them sorted by value, so its order differs from the source. No member
    /// is 0, so the default value is unnamed.
    /// </summary>
    internal enum ErrorViewModel : int
    {
        Briefcase = 8204,
        ErrorSource = 8205,
        GotIndexes = 6042,
        Value3 = 6070,
        BlobStorage = 6086,
        NullString = 6081,
        StateDisabled = 6098,
    }
    /// <summary>
    /// The values 0 to 3 overlap as bits. TextSource (3) equals InlineField | NoSpec (1 | 2), so
    /// HasFlag(InlineField) is true for TextSource. HasFlag(Window) is true for every value because
    /// Window is 0.
    /// </summary>
    [Flags]
    internal enum EventBuffer : int
    {
        Window = 0,
        InlineField = 1,
        NoSpec = 2,
        TextSource = 3,
    }
    internal enum FileScanJob : int
    {
        TestSender = 0,
        SignedExpiry = 1,
        ServerInfo = 2,
    }
    internal enum GridFile : int
    {
        CHECKED = 0,
        StatusIcon = 1,
        MockLogger = 2,
        NumLineNumbers = 3,
    }
    /// <summary>
    /// Two ushort fields, each ranging from 0 to 65535; default(LeafPreComp) leaves both at 0.
    /// </summary>
    internal struct LeafPreComp
    {
        public ushort StatsPeriod;
        public ushort DecimalCtor;
    }
    /// <summary>
    /// IsEditing = 0 is the value of default(LeafVBClass). Every other member is a distinct large
    /// positive int constant, and the enum is not marked [Flags].
    /// </summary>
    internal enum LeafVBClass : int
    {
        IsEditing = 0,
        Prepares1 = 1819570785,
        UpdateManager = 1819570797,
        Trashcan = 1718772067,
        WebBrowser1 = 1853189490,
        Nesting = 1684959085,
        Dario = 1819239276,
        EqualityRole = 1667460464,
        ResetSubCount = 1886545254,
        Groups = 1651275622,
        GetterCache = 1633842790,
        IpDefault = 1886614630,
        Ordered = 1667654002,
        FnMode = 1886545267,
        ReceivingLock = 1633842803,
        OnCompleted = 1651275635,
        DeltaLineEnd = 1886614643,
        EventName = 1684632436,
        Visited = 1633842797,
        Faults = 1651275629,
        Category = 1835102827,
        PointerRole = 1835756907,
        Indirect = 1919707495,
        VarsVar = 1667329140,
        AttributeInfo = 1668049255,
        NonAjax = 1668641395,
        HttpPath = 1801810542,
        NoCode = 1818847073,
        MergeFile = 1919118452,
    }
    internal enum LispReader : int
    {
        AtomCodecs = 0,
        IsKeywordRole = 1,
        FileName = 2,
        UserOnly = 3,
        ModeSwitch = 4,
        NamingBuilder = 5,
    }
    internal enum ManyTypRef : int
    {
        Worker = 0,
        CachedText = 1,
    }
    /// <summary>
    /// ExampleType (65535 = 0xFFFF) masks the low 16 bits. QueryClause (983040) is exactly EventLog
    /// | GetEventsInit | Unfold | SystemVersion, that is, 65536 + 131072 + 262144 + 524288. The
    /// single-bit members from StateComplete (1 &lt;&lt; 24) to MetaWrite (1 &lt;&lt; 29) sit above
    /// both masks, so value &amp; ExampleType extracts the low part without touching any flag.
    /// </summary>
    [Flags]
    internal enum MetadataReader : int
    {
        ExampleType = 65535,
        StateComplete = 16777216,
        Antialias = 33554432,
        Invisible = 67108864,
        Products = 134217728,
        Marker = 268435456,
        MetaWrite = 536870912,
        SystemVersion = 524288,
        Unfold = 262144,
        GetEventsInit = 131072,
        EventLog = 65536,
        QueryClause = 983040,
    }
    /// <summary>
    /// BufferType (65280 = 0xFF00) covers bits 8 to 15 and does not overlap the single-bit members
    /// 1 through 16. This means value &amp; BufferType isolates the high byte. Button1 is 0, the
    /// empty set.
    /// </summary>
    [Flags]
    internal enum MethodRefSig : ushort
    {
        Button1 = 0,
        PwdChar = 1,
        OpenNoRecall = 2,
        AttributeType = 4,
        ExternalTcp = 8,
        Adapter = 16,
        BufferType = 65280,
    }
    /// <summary>
    /// MyDelegate is an alias of Responses, and both are 0. ToString of 0 may print either name,
    /// and a switch cannot list both as case labels. The remaining members are single bits from 1
    /// to 128, so any combination of them fits in the low byte.
    /// </summary>
    [Flags]
    internal enum MockSocket : int
    {
        Responses = 0,
        MyDelegate = Responses,
        ValidUsername = 1,
        SetMemberCall = 2,
        SetQuota = 4,
        PublicKeyWrite = 8,
        BsonArray = 16,
        Updateable = 32,
        Field2 = 64,
        MakeRef = 128,
    }
    /// <summary>
    /// Backed by ulong, yet every listed constant is below 2^31, so each one also fits in an int.
    /// CommentRegex = 0 is the default.
    /// </summary>
    internal enum ParserContext : ulong
    {
        CommentRegex = 0ul,
        MasterColumns = 67239945ul,
        SizeArguments = 67174410ul,
        GpmodiSize = 16777217ul,
        Framer = 16777218ul,
        TooFarForward = 16777219ul,
        NegativeOne = 67239942ul,
        Repositories = 335544325ul,
        LongPrimitiveN = 67633160ul,
        YuiLoaderHttp = 67371016ul,
        PipelineHooks = 604110856ul,
        DisabledState = 67174408ul,
        StringField = 201326599ul,
        EXPLICIT = 637665288ul,
        ShowHelpCmd = 100728840ul,
    }
    /// <summary>
    /// Pairs a ushort with an UpdateCommand. default(QuartzThread) has Descendents at 0 and
    /// NamedArguments at that type's default.
    /// </summary>
    internal struct QuartzThread
    {
        public ushort Descendents;
        public UpdateCommand NamedArguments;
    }
    internal struct SpritedCss
    {
        public UpdateCommand IdCounter;
        public UpdateCommand EscapeChar;
    }
    /// <summary>
    /// Unlike the other structs here, these two int fields are internal, so only this assembly can
    /// read Ptrmode and MetaInfo.
    /// </summary>
    internal struct UrlEndpoints
    {
        internal int Ptrmode;
        internal int MetaInfo;
    }
}
