/*
 * Declares internal enums and field-only structs for FlexCel.Pdf, with no executable code. Several
 * enums are bit sets that are combined with |, and some of them place single bits and wider masks
 * side by side. Others fix explicit numeric codes, so each member's value, not its position, is
 * what counts.
 */
using System;
using System.Security.Cryptography;
using FlexCel.Core;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Pdf
{
    /// <summary>
    /// These are bit flags, so members can be combined with |. None is the empty set.
    /// </summary>
    [Flags]
    internal enum TValueFormat
    {
        None = 0,
        /// <summary>
        /// Each member is one bit from 1 to 128, so any mix fits in one byte: XPlacement | XAdvance
        /// is 1 + 4 = 5, and all eight set give 255.
        /// </summary>
        XPlacement = 1,
        YPlacement = 2,
        XAdvance = 4,
        YAdvance = 8,
        XPlacementDevice = 16,
        YPlacementDevice = 32,
        XAdvanceDevice = 64,
        YAdvanceDevice = 128,
    }

    internal enum CommandBinder
    {
        ContentControl = 0x1780,
        ReadImmediate = 0x17DF,
    }

    internal struct RouteResponses
    {
        public ushort RealNameOffset;
        public TAnchor HasImage;
    }

    /// <summary>
    /// Every value is set explicitly, so reordering members leaves them unchanged; AuthOffset is
    /// the only zero member and so is the default value.
    /// </summary>
    internal enum TFeatureTag
    {
        AuthOffset = 0,
        ConfirmMore = 1819570785,
        SourceCount = 1819570797,
        XmlData = 1718772067,
        NtlmHeader = 1853189490,
        SourceCopy = 1684959085,
        LineMiddle = 1819239276,
        Aspect43 = 1667460464,
        TheHttpContext = 1886545254,
        IsEnumeration = 1651275622,
        NonScheduled = 1633842790,
        HasCancelled = 1886614630,
        DefaultFlags = 1667654002,
        InheritsFrom = 1886545267,
        Preprompting = 1633842803,
        UtcNow = 1651275635,
        ChunkIsDirty = 1886614643,
        Codec = 1684632436,
        FindId = 1633842797,
        NumBuffers = 1651275629,
        AskArguments = 1835102827,
        NextMarker = 1835756907,
        TheDescription = 1919707495,
        FSharp = 1667329140,
        BadSignature = 1668049255,
        ViewPath = 1668641395,
        CommitId = 1801810542,
        NLogTestUser = 1818847073,
        Padlock = 1919118452,
    }

    [Flags]
    internal enum BufferPool
    {
        ExSubject,
        Indented,
        IsTrue,
        MethodDef,
    }

    /// <summary>
    /// Backed by ushort; the members take 0 (None) to 4 (Component).
    /// </summary>
    internal enum TGlyphClass : ushort
    {
        None,
        Base,
        Ligature,
        Mark,
        Component,
    }

    internal struct TPairValueRecord
    {
        public ushort SecondGlyph;
        public TValueRecord Value1;
        public TValueRecord Value2;
    }

    internal struct TLookupRecord
    {
        public ushort CloseText;
        public ushort Recieved;
    }

    internal struct Interval
    {
        internal int EntityFactory;
        internal int ClassName;
    }

    /// <summary>
    /// IOError masks the low 16 bits, and AssemblyRef (0x000F0000) equals Applied | StateUnfocused
    /// | MustOverride | AmOrPm, that is 0x10000 + 0x20000 + 0x40000 + 0x80000. The six members from
    /// 0x01000000 to 0x20000000 are single bits above both masks.
    /// </summary>
    [Flags]
    internal enum ReplayAdal
    {
        IOError = 0xFFFF,
        WriteInt = 0x01000000,
        LuisGeneral = 0x02000000,
        DockObjects = 0x04000000,
        ViewBindings = 0x08000000,
        CompiledRegex = 0x10000000,
        MaxReadSize = 0x20000000,
        AmOrPm = 0x00080000,
        MustOverride = 0x00040000,
        StateUnfocused = 0x00020000,
        Applied = 0x00010000,
        AssemblyRef = 0x000F0000,
    }

    internal struct RotateZoomData
    {
        public string Formatters;
        public string Ldnull;
        public string Cursor;
        public string KvpType;
    }

    internal enum IndexOptions
    {
        MethCallConv, 
        ForceLogLevel, 
        OnCompleted, 
        Flattener
    }

    internal struct OneExtension
    {
        public TAnchor Person;
        public TAnchor BitNot;
    }

    internal enum SimpleAssign
    {
        Prepares1 = 0x200C, 
        Update = 0x200D, 
        FromTime = 0x179A, 
        TooBig = 0x17B6, 
        Transparent = 0x17C6, 
        TokenCache = 0x17C1, 
        SortedEdges = 0x17D2,
    }

    internal enum UpdateWrapper
    {
        CenterThumb,
        StdInReader
    }

    internal enum ListExtensions
    {
        IsOutOfBrowser, 
        ShiftMask, 
        CbLines
    }

    /// <summary>
    /// Backed by uint, so codes compare as unsigned 32-bit numbers, and Local (0) is what a
    /// default-initialised field holds.
    /// </summary>
    internal enum TableResult : uint
    {
        Local         = 0x00000000,
        Chunks        = 0x49484452, //IHDR
        RecordRead    = 0x49444154, //IDAT
        Plugin        = 0x504C5445, //PLTE
        MonitorExitSym     = 0x74524E53, //tRNS
        TargetBinding = 0x70485973, //pHYs
    }

    internal enum VBParser
    {
        /// <summary>
        /// These explicit values 0 to 3 match what declaration order would give, but they stay
        /// fixed even if members move.
        /// </summary>
        HashCodeMethod = 0, 
        OwinVersion = 1, 
        Corlib = 2, 
        NButton = 3,
    }

    internal enum LoadStopped
    {
        RestParm, 
        Graph1, 
        FnDo12, 
        DecimalCtor, 
        UserEmail, 
        HaveLocation, 
        ParseButton, 
        UpdateInterval,
        Operations, 
        InSingleQuote, 
        Pencil, 
        KeyComparer, 
        ImageFileName
    }

    /// <summary>
    /// Linked = 0 is the empty set. GripSize through Openidnp are single bits 1 to 16 in the low
    /// byte, while MimeTypes (0xFF00) masks the whole high byte, so value &amp; MimeTypes keeps
    /// only the upper eight bits.
    /// </summary>
    [Flags]
    internal enum VBTokenNode : ushort
    {
        Linked = 0,
        GripSize = 1,
        FnDo6 = 2,
        AttachButton = 4,
        PocoChild = 8,
        Openidnp = 16,
        MimeTypes = 0xFF00,
    }

    internal struct VNodeInfo
    {
        /// <summary>
        /// Jagged array: each inner int[] is a separate array that may differ in length or be null,
        /// and in a default instance both fields are null.
        /// </summary>
        public int[][] XmlOpenTag;
        public MySQLDelegate[] RootUsingScope;
    }
}
