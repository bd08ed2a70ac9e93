/*
 * Declares PDF-side enums and small value structs that contain no logic. Several enums give
 * explicit numbers, so reordering their members leaves the values unchanged; ContentFormat,
 * HelpActions and ReaderStrategy are marked as bit flags.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal enum AadGroupMember
    {
        DropData = 0,
        SubKey = 1,
    }

    /// <summary>
    /// Pairs an array of int arrays with an array of ServiceFactory values; copying the struct
    /// copies only the references, so both copies share the same arrays.
    /// </summary>
    internal struct AddFunction
    {
        public int[][] HttpPortDescr;
        public ServiceFactory[] FirstName;
    }

    internal struct AtomSpecs
    {
        public ushort PackagesFolder;
        public TextAlignment NewElements;
        public TextAlignment Consumers;
    }

    /// <summary>
    /// Chains is the empty set, and each other member is a distinct power of two, so values combine
    /// with | and are tested with &amp;.
    /// </summary>
    [Flags]
    internal enum ContentFormat
    {
        Chains = 0,
        DefaultShown = 1,
        IdProperties = 2,
        KnownTypes = 4,
        SeatType = 8,
        DetailTable = 16,
        NFileIndexLow = 32,
        Violet = 64,
        HandleCount = 128,
    }

    internal enum DispatchReader
    {
        DataSorted = 0,
        NullResult = 1,
        SatFactor = 2,
        XmlContent = 3,
        Required32Bit = 4,
        TestModelJson = 5,
    }

    internal enum GotoOrigin
    {
        EmailPrompt = 6016,
        InterfaceImpl = 6111,
    }

    /// <summary>
    /// TypeLayout masks the low 16 bits. TileSize, 0x000F0000, is exactly StringHeap | InsertMode |
    /// COMMITTED | DelayTime, the four bits above that mask, and the remaining members are single
    /// higher bits.
    /// </summary>
    [Flags]
    internal enum HelpActions
    {
        TypeLayout = 0x0000FFFF,
        SuspendResume = 0x01000000,
        ClipType = 0x02000000,
        GlobalAlias = 0x04000000,
        PropertySender = 0x08000000,
        CacheResolver = 0x10000000,
        Password = 0x20000000,
        DelayTime = 0x00080000,
        COMMITTED = 0x00040000,
        InsertMode = 0x00020000,
        StringHeap = 0x00010000,
        TileSize = 0x000F0000,
    }

    internal enum ImageState
    {
        CannotOpen = 0,
        UsernameKey = 1,
        CachedString = 2,
    }

    /// <summary>
    /// Values are explicit and not in ascending order, so member order says nothing about value
    /// order.
    /// </summary>
    internal enum IndexKeys
    {
        Transformer = 8204,
        Aspect11 = 8205,
        Unfold = 6042,
        Handlers = 6070,
        ClientSecret = 6086,
        PftNegative = 6081,
        ClrNamespace = 6098,
    }

    internal enum Model2
    {
        FilterSettings = 0,
        ValidateServer = 1,
        MongoOID = 2,
        SystemClass = 3,
    }

    internal struct ModuleTable
    {
        internal int Readers;
        internal int OffCod;
    }

    /// <summary>
    /// Every member has a fixed explicit value; InProcAdapter is 0, which is also what an
    /// uninitialised field holds.
    /// </summary>
    internal enum PromptTextBox
    {
        InProcAdapter = 0,
        FirstCheckIn = 1819570785,
        FieldReadOnly = 1819570797,
        ClassType = 1718772067,
        StandAlone = 1853189490,
        ParameterType = 1684959085,
        SzExeFile = 1819239276,
        Nternal = 1667460464,
        SymReader = 1886545254,
        MethodDefOrRef = 1651275622,
        WrapNoEncrypt = 1633842790,
        PixClose = 1886614630,
        SizeOfRawData = 1667654002,
        MapCount = 1886545267,
        CompilePathVar = 1633842803,
        Derived = 1651275635,
        Transparency = 1886614643,
        DefaultVisible = 1684632436,
        ExcludeRules = 1633842797,
        PublicLink = 1651275629,
        Warning = 1835102827,
        KeyColumns = 1835756907,
        JobExecDates = 1919707495,
        SchedSignaler = 1667329140,
        ThreadCount = 1668049255,
        LogToConsole = 1668641395,
        MaxOrbital = 1801810542,
        RevisionNumber = 1818847073,
        EditorOptions = 1919118452,
    }

    /// <summary>
    /// Marked as flags, so PlaceInOutput, 3, equals INTERR | ReadDeferred.
    /// </summary>
    [Flags]
    internal enum ReaderStrategy
    {
        MessageText = 0,
        INTERR = 1,
        ReadDeferred = 2,
        PlaceInOutput = 3,
    }

    /// <summary>
    /// Two 16-bit unsigned values stored side by side.
    /// </summary>
    internal struct SharpenData
    {
        public ushort VisibleObjects;
        public ushort ShortInlineR;
    }
}
