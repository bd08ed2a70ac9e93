/*
 * Defines value types for this namespace, and none of them has behavior. Plain structs bundle two
 * or more fields. Flag enumerations are meant to be combined with bitwise OR and tested with AND.
 * Ordinary enumerations hold either small sequential codes or large fixed int constants. Nothing
 * here keeps shared state or needs calls in any order.
 */
namespace FlexCel.Pdf
{
    internal struct AssignSeat
    {
        public TcpMessage Epsilon;
        public TcpMessage Disposing;
    }
    /// <summary>
    /// Stored as ushort. The low byte holds single-bit flags from 0x01 to 0x10, LeaveTry (0) means
    /// none, and FInlSpec covers the whole high byte. For example, ExpandedSQL | AttributeType
    /// gives 0x0005, and masking any mix of the low flags with FInlSpec gives 0.
    /// </summary>
    [System.Flags]
    internal enum CV_type : ushort
    {
        LeaveTry = 0x0000,
        ExpandedSQL = 0x0001,
        FireAndForget = 0x0002,
        AttributeType = 0x0004,
        DwMajor = 0x0008,
        ConfirmNumber = 0x0010,
        FInlSpec = 0xff00,
    }
    internal struct Channel
    {
        internal int MaxRetries;
        internal int MoveChain;

    }
    internal enum CompareFiles: int
    {
        ErrorDebugging = 0,
        AssemblyScope = 1,
        StartTimeout = 2,
        CbLocals = 3,
    }
    /// <summary>
    /// Apart from FnDo1, which is 0 and the default, the members are large fixed int constants with
    /// no order or spacing, so they only work as exact values to compare against. An int that
    /// matches none of them still casts to this type without error.
    /// </summary>
    internal enum DisableAll: int
    {
        FnDo1 = 0,
        NewVisualLines = 1229472850,
        RecordedText = 1229209940,
        Unique = 1347179589,
        MinValue = 1951551059,
        FINALLY = 1883789683,
    }
    /// <summary>
    /// Each nonzero member is one bit within the low byte, so any combination fits in 0x00 to 0xFF.
    /// For example, LineTerminator | Content is 0x09, and BuildExecute (0) means no flag is set.
    /// </summary>
    [System.Flags]
    internal enum ExceptionInfo : int
    {
        BuildExecute = 0x00000000,
        LineTerminator = 0x00000001,
        LazyTables = 0x00000002,
        NameComparer = 0x00000004,
        Content = 0x00000008,
        StdCall = 0x00000010,
        TcpEndPoint = 0x00000020,
        Sha1Secret = 0x00000040,
        InferredTypes = 0x00000080,
    }
    internal enum FnMethod: int
    {
        CustomMods = 0,
        AudioGreeting = 1,
        ServiceHandle = 2,
    }
    /// <summary>
    /// All four fields are strings, so a default instance has all of them null, not empty.
    /// </summary>
    internal struct GroupsSample
    {
        public string BytesReceived;
        public string MvvmCross;
        public string NotSpecified;
        public string TpSize;
    }
    internal struct IsKeyword
    {
        public ushort FileExtension;
        public ushort IsIndexer;
    }
    internal struct IsTypeFunction
    {
        public ushort EndOperation;
        public ContainsADest BlendColor;
        public ContainsADest Files;
    }
    /// <summary>
    /// OuterJoined (3) has the same bits as DwSubBuild | SigLock. Combining those two yields
    /// OuterJoined, and HasFlag(OuterJoined) is true only when both bits are set.
    /// </summary>
    [System.Flags]
    internal enum LiHSimulation: int
    {
        KnownTypeTable = 0,
        DwSubBuild = 1,
        SigLock = 2,
        OuterJoined = 3,
    }
    internal enum MethodTreeNode: int
    {
        ShortInlineVar = 0,
        ListenPrefixes = 1,
        Candidates = 2,
        Doers = 3,
    }
    internal enum RatioOps: int
    {
        CommentRegex = 0,
        After = 1,
        FieldProps = 2,
        NoBody = 3,
        AfterStart = 4,
        ReadSide = 5,
    }
    internal enum ReaderTick: int
    {
        KeyboardMap = 6016,
        ProxyDefault = 6111,
    }
    /// <summary>
    /// As in DisableAll, only CallGetter is 0 and the rest are large unordered constants. No two
    /// members share a value, so ToString and a switch map each value back to exactly one name.
    /// </summary>
    internal enum SortTypeFlag: int
    {
        CallGetter = 0,
        TokenMissing = 1819570785,
        Nobody = 1819570797,
        EnqueuedKeys = 1718772067,
        FailedCount = 1853189490,
        ExtraData = 1684959085,
        Adjustments = 1819239276,
        AlphaNumeric = 1667460464,
        WholeDocument = 1886545254,
        AwaitingStx = 1651275622,
        InsertionIndex = 1633842790,
        Visibility = 1886614630,
        ChunkUpper = 1667654002,
        FirstOrder = 1886545267,
        GenericRead = 1633842803,
        SymbolReader = 1651275635,
        SpokenName = 1886614643,
        Command1 = 1684632436,
        Log4jDateBase = 1633842797,
        VimImpl = 1651275629,
        LoadedPlugins = 1835102827,
        SecondEvent = 1835756907,
        LocalMarkD = 1919707495,
        Slice = 1667329140,
        MaxKey = 1668049255,
        ByAddress = 1668641395,
        FpSave = 1801810542,
        TheGraph = 1818847073,
        IsHidden = 1919118452,
    }
    /// <summary>
    /// No member is 0, so default(TheLoadMethod) has no name. Values are listed out of numeric
    /// order; for example, HasElements (6081) follows IsJson (6086).
    /// </summary>
    internal enum TheLoadMethod: int
    {
        Brightness = 8204,
        HaveName = 8205,
        LoadFactorPerc = 6042,
        Infinite = 6070,
        IsJson = 6086,
        HasElements = 6081,
        ArgNamesCache = 6098,
    }
    /// <summary>
    /// Splits an int into fields. SendAsync masks the low 16 bits, CommandUtil through
    /// LastLineStart occupy bits 16 to 19, and DivInteger through BlobData are independent bits 24
    /// to 29. For example, 0x05040003 &amp; SecondPage gives 0x00040000 (AttributeRole), and
    /// 0x05040003 &amp; SendAsync gives 3.
    /// </summary>
    [System.Flags]
    internal enum UpdateDocument : int
    {
        SendAsync = 0x0000FFFF,
        DivInteger = 0x01000000,
        Prepare3 = 0x02000000,
        TernaryOp = 0x04000000,
        EndNode = 0x08000000,
        Minfos = 0x10000000,
        BlobData = 0x20000000,
        LastLineStart = 0x00080000,
        AttributeRole = 0x00040000,
        Discriminator = 0x00020000,
        CommandUtil = 0x00010000,
        SecondPage = 0x000F0000,    //L - MASK.
    }
}
