/*
 * Declares the value types for the PDF side: code enumerations, flag sets whose members act as bit
 * masks, and small structs that group fields of other types. None of them has behavior. Each enum
 * member is a fixed number, so changing a member's value changes the number produced wherever that
 * member is used.
 */
using System;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Each nonzero member packs the four ASCII characters in its comment into a uint, with the
    /// first character in the high byte. For example, 0x49484452 is 0x49 'I', 0x48 'H', 0x44 'D',
    /// 0x52 'R'. These are chunk type names of the PNG image format. Brfalse = 0 is the enum's
    /// default value and matches none of them.
    /// </summary>
    internal enum ArrayBuilder : uint
    {
        Brfalse = 0x0,
        ExpectedXml = 0x49484452,   //"IHDR"
        AvailableBytes = 0x49444154,//"IDAT"
        Warmth = 0x504C5445,        //"PLTE"
        MetaData = 0x74524E53,      //"tRNS"
        LookupMode = 0x70485973,    //"pHYs"
    }

    /// <summary>
    /// Mixes masks with single bits. GetModules (0xFFFF) covers the low 16 bits, so value &amp;
    /// GetModules isolates that field. TestTemplate (0xF0000) covers bits 16 to 19, which are
    /// exactly FIsAggregated, TimerMessages, FlushDelay and SlaveOk. Bits 20 to 23 have no member.
    /// The remaining flags use one bit each, from 0x1000000 up to 0x20000000.
    /// </summary>
    [Flags]
    internal enum Authenticator
    {
        GetModules = 0xFFFF,
        UiDispatcher = 0x10000000,
        FlushDelay = 0x40000,
        ScreenBlendOp = 0x1000000,
        TimerMessages = 0x20000,
        Newarr = 0x2000000,
        FManaged = 0x8000000,
        SlaveOk = 0x80000,
        LoopWhile = 0x4000000,
        FIsAggregated = 0x10000,
        TestTemplate = 0xF0000,
        GetByOID = 0x20000000,


    }

    internal enum BlobReader
    {
        StateChanges = 0x0,
        TheValue = 0x1,
        InnerRegister = 0x2

    }

    internal enum CastExpression
    {
        Chain2 = 0x0,
        Minutes = 0x1,
        Mention = 0x2,
        Log4jDateBase = 0x3,

    }

    internal enum DecimalLiteral
    {
        LineCount = 0x0,
        OriginalPath = 0x1

    }

    /// <summary>
    /// Backed by ushort, so a value of this enum takes two bytes; the members run from 0 to 4.
    /// </summary>
    internal enum HostLogger : ushort
    {
        ScopeOption = 0x0,
        BeforeResponse = 0x1,
        LayoutHeight = 0x2,
        Lexeme = 0x3,
        JsonpItem = 0x4
    }

    internal enum JsonWriter
    {
        ClassPattern = 0x0,
        String2 = 0x1,
        FOrdinal = 0x2,
        PasswordLength = 0x3,
        ExpectedTag = 0x4,
        InPattern = 0x5,
        MaxSize = 0x6,
        SawMinusI = 0x7,
        InRawPath = 0x8,
        Hometown = 0x9,
        OrderOfLoading = 0xA,
        Actions = 0xB,
        UserTimeZone = 0xC
    }

    /// <summary>
    /// A default instance holds null in both array fields, so each array must be assigned before it
    /// is indexed.
    /// </summary>
    internal struct LogWriter
    {
        public int[][] NoMutex;
        public ProcessRunner[] Win32IconFile;

    }

    /// <summary>
    /// Each nonzero member packs the four ASCII letters in its comment, first letter in the high
    /// byte; for example, 0x6B65726E is 'k','e','r','n'. The tags are OpenType layout feature
    /// names. Scheduled = 0 is the default and matches no tag.
    /// </summary>
    internal enum Magazine
    {
        Scheduled = 0x0,
        TaskName = 0x6C747261,// "ltra"
        DbConnection = 0x6C74726D,// "ltrm"
        PftNonZero = 0x66726163,// "frac"
        GatewayTimeout = 0x6E756D72,// "numr"
        Jabber = 0x646E6F6D,// "dnom"
        AuthInfo = 0x6C6F636C,// "locl"
        OneCryptoKey = 0x63636D70,// "ccmp"
        Statement = 0x70726566,// "pref"
        SubProperName = 0x626C7766,// "blwf"
        STRING = 0x61627666,// "abvf"
        TripleDot = 0x70737466,// "pstf"
        LongPrimitiveN = 0x63666172,// "cfar"
        ChunkEdge = 0x70726573,// "pres"
        TheOutput = 0x61627673,// "abvs"
        SystemCore = 0x626C7773,// "blws"
        RegisterType = 0x70737473,// "psts"
        Concat = 0x64697374,// "dist"
        GlowEffect = 0x6162766D,// "abvm"
        AddToDo = 0x626C776D,// "blwm"
        TheProperties = 0x6D61726B,// "mark"
        SetterCache = 0x6D6B6D6B,// "mkmk"
        CommandGet = 0x726C6967,// "rlig"
        GlobalMembers = 0x63616C74, // "calt"
        FlagShadowing = 0x636C6967, // "clig"
        Fullname = 0x63757273,// "curs"
        CurrentField = 0x6B65726E,// "kern"
        ConfigPrefix = 0x6C696761,// "liga"
        BitNot = 0x72636C74, //"rclt"
    }

    /// <summary>
    /// Pairs two FieldsDocument values; being a struct, assigning it copies both fields into the
    /// new location.
    /// </summary>
    internal struct MsgMessage
    {
        public FieldsDocument ProtectThunk;
        public FieldsDocument RuntimeMode;

    }

    internal enum QueuedHandler
    {
        TheRights = 0x0,
        Country = 0x1,
        SkillModeAuth = 0x2,
        WorkItems = 0x3,
        RequestTokens = 0x4,
        CurrentScope = 0x5
    }

    /// <summary>
    /// A ushort flag set. Probing through ColorInHigh take one low bit each (0x1 to 0x10), so
    /// Probing | Matches is 0x5. Bootstrapper (0xFF00) masks the whole high byte. DarkCyan = 0
    /// means no flag is set.
    /// </summary>
    [Flags]
    internal enum RegisterModel : ushort
    {
        DarkCyan = 0x0,
        Probing = 0x1,
        Additive = 0x2,
        Matches = 0x4,
        StartTimeout = 0x8,
        ColorInHigh = 0x10,
        Bootstrapper = 0xFF00,
    }

    /// <summary>
    /// Couples a 16-bit number with a FieldsDocument.
    /// </summary>
    internal struct RunningSearch
    {
        public ushort Today;
        public FieldsDocument SecretType;

    }

    internal enum ServiceSuspend
    {
        NewSegments = 0x0,
        LastCookie = 0x1,
        TimerThread = 0x2,
        HasWidth = 0x3
    }

    /// <summary>
    /// Marked as flags, but TOffset (3) equals SectionRegex | BoolObjNull (1 | 2). Because of that,
    /// the value 3 formats as TOffset, not as the two separate names.
    /// </summary>
    [Flags]
    internal enum SpecialMessage
    {
        BlockBlobValue = 0x0,
        SectionRegex = 0x1,
        BoolObjNull = 0x2,
        TOffset = 0x3
    }

    /// <summary>
    /// Both counters start at 0 in a default instance.
    /// </summary>
    internal struct SpecificWriter
    {
        internal int NotCachedReads;
        internal int TrafficDelay;

    }

    /// <summary>
    /// Only two members: 0x1780 (6016) and 0x17DF (6111), which are 95 apart. The default 0 has no
    /// name.
    /// </summary>
    internal enum SqlQuery
    {
        GroupField = 0x1780,
        Machine = 0x17DF

    }

    internal struct TimerMessage
    {
        public ushort MyThread;
        public ushort STRINGTABLE;

    }

    /// <summary>
    /// Eight single-bit flags from 0x1 to 0x80, so any combination fits in one byte (at most 0xFF);
    /// SecondPage = 0 is the empty set.
    /// </summary>
    [Flags]
    internal enum WordList
    {
        SecondPage = 0x0,
        InlineR = 0x1,
        TotalBytesRead = 0x2,
        HasXOffset = 0x4,
        BoundaryName = 0x8,
        RightButton = 0x10,
        Converters = 0x20,
        ADDRESS = 0x40,
        XmlCloseTag = 0x80
    }

}
