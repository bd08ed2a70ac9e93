/*
 * Declares internal enumerations and plain structs that carry fields without any behavior. Several
 * enums use large, non-sequential fixed values, while the others count up from zero.
 */
namespace FlexCel.Pdf
{
#region Private Classes
    internal enum AnonymousType : int
    {
        SubStructInfo = 0,
        RandomGuid = 1,
        StartColor = 2,
        FireTimeUtc = 3,
    }

    /// <summary>
    /// A copy of this struct copies the array references, so both copies share the same arrays. In
    /// a default instance both fields are null.
    /// </summary>
    internal struct AssemblyEx
    {
        public int[][]? InferredType;
        public QiskitDriver[]? CheckpointBuf;
    }

    internal enum Assumes : int
    {
        NormalCaret = 0,
        TagsReadOnly = 1,
        LiteralString = 2,
        TxtUsername = 3,
        NodeType = 4,
        TfEofPosition = 5,
    }

    internal enum DummySource : int
    {
        NextFireTime = 6016,
        GetRequest = 6111,
    }

    internal struct EqualValidator
    {
        internal int Populate;
        internal int Yellow;
    }

    internal enum FnMode : int
    {
        FindArticles = 0,
        NetType = 1,
        FConstant = 2,
    }

    /// <summary>
    /// Stored as ushort, so every value must fit in 0 to 65535. The five members use 0 to 4.
    /// </summary>
    internal enum LeafDefArg : ushort
    {
        SampleData = 0,
        TypeDef = 1,
        NButton = 2,
        STACKALLOC = 3,
        WithEvents = 4,
    }

    /// <summary>
    /// Only SourceFile is zero, so default(NamedSecret) is SourceFile. The others are unrelated
    /// fixed constants, so none can be derived from another.
    /// </summary>
    internal enum NamedSecret : int
    {
        SourceFile = 0,
        SampleDataPath = 1229472850,
        CallerFilePath = 1229209940,
        DefinesJson = 1347179589,
        Nternal = 1951551059,
        Calls = 1883789683,
    }

    /// <summary>
    /// A default instance holds zero and two nulls.
    /// </summary>
    internal struct PosConverter
    {
        public ushort Rotate90CW;
        public FooModel? MiddleName;
        public FooModel? Socket;
    }

    internal enum Preferences : int
    {
        ResolveLinkTos = 0,
        EnumeratorCtor = 1,
    }

    internal struct SavedAdorner
    {
        public ColorsFixture? MovableRange;
        public ColorsFixture? Selected;
    }

    /// <summary>
    /// Sealed is the only zero member and thus the default. The remaining values are scattered, so
    /// a range check cannot stand in for the named members.
    /// </summary>
    internal enum SimpleJob1 : int
    {
        Sealed = 0,
        Mulliken = 1819570785,
        MasterColumns = 1819570797,
        ISeqSym = 1718772067,
        WithoutSuffix = 1853189490,
        Sending = 1684959085,
        CommandConfig = 1819239276,
        ImageFileName = 1667460464,
        FoldManager = 1886545254,
        ToTest = 1651275622,
        Default = 1633842790,
        OPERATOR = 1886614630,
        InlineElement = 1667654002,
        ReloadTimer = 1886545267,
        AutoHideSize = 1633842803,
        Parmcount = 1651275635,
        CancelDelegate = 1886614643,
        StateChanges = 1684632436,
        Accents = 1633842797,
        Vertical = 1651275629,
        DebugTypeCache = 1835102827,
        TokenManager = 1835756907,
        TextBlock = 1919707495,
        FillProperty = 1667329140,
        Pipelines = 1668049255,
        MockDbCommand = 1668641395,
        TargetExt = 1801810542,
        Midpoints = 1818847073,
        OnlyNancy = 1919118452,
    }

    /// <summary>
    /// Thirteen consecutive values, 0 through 12.
    /// </summary>
    internal enum TaskCheckpoint : int
    {
        TrimmedLength = 0,
        SlashChar = 1,
        TypeForwarders = 2,
        LoadingState = 3,
        PayloadIndex = 4,
        MaxSpin = 5,
        Forwarder = 6,
        Install = 7,
        FireCount = 8,
        MockModule1 = 9,
        Unique = 10,
        ReplyAction = 11,
        Checklist = 12,
    }

    /// <summary>
    /// All four strings are nullable and start as null in a default instance.
    /// </summary>
    internal struct TrackedSegment
    {
        public string? DeleteName;
        public string? Units;
        public string? TypeRef;
        public string? Alignment3;
    }
#endregion Private Classes
}
