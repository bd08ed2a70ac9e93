/*
 * Declares PDF-side enums and field-only structs; the System import supplies the Flags attribute
 * used on four of the enums. Several enums hold large fixed numbers rather than a zero-based
 * sequence, so those values must be kept exactly as written. The flag enums are combined with
 * bitwise OR and tested with AND, and some of their members are multi-bit masks rather than single
 * bits.
 */
using System;

namespace FlexCel.Pdf
{
    #region Enums
    /// <summary>
    /// BarDocPosition (3) equals Boundary (1) | LazyTables (2). HasFlag(BarDocPosition) is
    /// therefore true only when both bits are set, and ToString on the value 3 prints
    /// BarDocPosition instead of the two separate names.
    /// </summary>
    [Flags]
    internal enum ActivityDay
    {
        NoFocusMessage = 0,
        Boundary = 1,
        LazyTables = 2,
        BarDocPosition = 3,
    }

    /// <summary>
    /// RxBool is 65280 (0xFF00) and covers the whole high byte, while the other bits lie in the low
    /// byte from 1 to 16; for example, 0x0104 &amp; RxBool gives 0x0100.
    /// </summary>
    [Flags]
    internal enum AddressTwo : ushort
    {
        CurrentNode = 0,
        Request = 1,
        LineComment = 2,
        ColumnStrProp1 = 4,
        MappingSource = 8,
        ColumnCalendar = 16,
        RxBool = 65280,
    }

    /// <summary>
    /// Each nonzero member is a distinct power of two from 1 to 128. FileName is 0, so
    /// HasFlag(FileName) returns true for every value.
    /// </summary>
    [Flags]
    internal enum Arguments
    {
        FileName = 0,
        Controls = 1,
        CachedInterest = 2,
        Event1 = 4,
        ModFlags = 8,
        ErrorMessage = 16,
        Stepper = 32,
        NthdayOfWeek = 64,
        GetStoreAction = 128,
    }

    internal enum BrushSorter
    {
        Scheduled = 0,
        ArithmeticMask = 1,
        MinRadix = 2,
    }

    internal enum Changing
    {
        LuisToDo = 0,
        BlankBuffer = 1,
    }

    /// <summary>
    /// The values are neither in order nor contiguous, so they cannot serve as array indexes or be
    /// enumerated by counting.
    /// </summary>
    internal enum ConsoleTable
    {
        ClipType = 8204,
        Pending = 8205,
        CloseSource = 6042,
        CommandText = 6070,
        ViewResolver = 6086,
        AddMethod = 6081,
        ArrayTarget = 6098,
    }

    /// <summary>
    /// Apart from RenderContext at 0, the members are unrelated fixed 32-bit numbers that must be
    /// kept exactly.
    /// </summary>
    internal enum FakeRouteCache : uint
    {
        RenderContext = 0u,
        WordCollection = 1229472850u,
        ReadPoint = 1229209940u,
        StartLocations = 1347179589u,
        LpszName = 1951551059u,
        InSend = 1883789683u,
    }

    /// <summary>
    /// The masks overlap. CantAutoHide (65535) covers the low 16 bits. ExpandPos (983040) is
    /// Runtime + CanWrite + NoInputHint + Outbound (65536 + 131072 + 262144 + 524288), so value
    /// &amp; ExpandPos keeps bits 16 to 19. The remaining members are single bits from 1 &lt;&lt;
    /// 24 to 1 &lt;&lt; 29.
    /// </summary>
    [Flags]
    internal enum GeoClass
    {
        CantAutoHide = 65535,
        OpenDefault = 16777216,
        SizeOf = 33554432,
        LetfnSym = 67108864,
        Documents = 134217728,
        Lifted = 268435456,
        IsDecrement = 536870912,
        Outbound = 524288,
        NoInputHint = 262144,
        CanWrite = 131072,
        Runtime = 65536,
        ExpandPos = 983040,
    }

    internal enum IssueMarker
    {
        TryKeywordRole = 6016,
        MemberNames = 6111,
    }

    internal enum NameStyle
    {
        PasswordOnlyOk = 0,
        NullableOfT = 1819570785,
        Silent = 1819570797,
        TopicPrompt = 1718772067,
        NoEdit = 1853189490,
        GroupCommon = 1684959085,
        MachineName = 1819239276,
        Int32Null = 1667460464,
        MapCount = 1886545254,
        Offline = 1651275622,
        LastValueSent = 1633842790,
        DefaultEndTime = 1886614630,
        Unwrap = 1667654002,
        SubMissing = 1886545267,
        Callbacks = 1633842803,
        Consumers = 1651275635,
        FAccurate = 1886614643,
        Ldtoken = 1684632436,
        AwaitingEtx = 1633842797,
        SharedDict = 1651275629,
        ViewPath = 1835102827,
        NoSpecInt = 1835756907,
        ExecuteFunc = 1919707495,
        Common = 1667329140,
        TransPixel200 = 1668049255,
        RootDirectory = 1668641395,
        SocketError = 1801810542,
        PathButton = 1818847073,
        TagSets = 1919118452,
    }

    internal enum ReportPrinter : ushort
    {
        RareFields = 0,
        Confused = 1,
        Checkpoints = 2,
        EndAttributes = 3,
        DecrementRole = 4,
    }

    internal enum ServerThread
    {
        InheritedMaps = 0,
        Alignment1 = 1,
        Positions = 2,
        GroupField = 3,
    }

    internal enum UriIdentifier : ulong
    {
        TableCount = 0ul,
        DeleteTask = 67239945ul,
        InstanceEvents = 67174410ul,
        Redirect = 16777217ul,
        OffsetComparer = 16777218ul,
        PrevPos = 16777219ul,
        LeaveTry = 67239942ul,
        Manager = 335544325ul,
        Indented = 67633160ul,
        Target = 67371016ul,
        SnException = 604110856ul,
        ParseTotal = 67174408ul,
        TooBusy = 201326599ul,
        ApiKey = 637665288ul,
        LeftNullLifted = 100728840ul,
    }
    #endregion

    #region Structs
    internal struct AboutDialog
    {
        public ushort ElementName;
        public ushort TextProvider;
    }

    /// <summary>
    /// Both fields are arrays, so copying the struct copies only the references and both copies see
    /// the same elements.
    /// </summary>
    internal struct FileParameter
    {
        public int[][] RoleIndexBits;
        public TKerningPairs[] TailLength;
    }

    internal struct HtmlElement
    {
        public ReturnSym FnDo19;
        public ReturnSym Temperature;
    }

    internal struct ListLayoutAuto
    {
        internal int Opened;
        internal int Coloring;
    }

    internal struct RgbaFixture
    {
        public ushort PipelineCount;
        public ReturnSym DownloadUrl;
    }

    internal struct SpinOrbital
    {
        public string Stderr;
        public string TextMiddle;
        public string StateBusy;
        public string MockLog;
    }

    internal struct TheVarExpr
    {
        public ushort ParentModels;
        public CecilMdbAddin UInteger;
        public CecilMdbAddin Briefcase;
    }
    #endregion
}
