/*
 * Declares rendering types: one interface with three methods that work on cell ranges, rectangles
 * and anchors, plus small enums and field-only structs. The interface is the only contract with
 * behavior to implement. Its third method returns results through two ref rectangles rather than a
 * return value, so callers must pass initialized variables and read them back after the call.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Interfaces
    internal interface BranchingType
    {
        TUIRectangle ContextFactory(TXlsCellRange IsBsonNull, TUIRectangle NeedDetail, TClientAnchor PropertyChain);
        /// <summary>
        /// The result is a nullable point, so an implementation may return null; callers must check
        /// HasValue before they read Value.
        /// </summary>
        TPointF? VariableName(TXlsCellRange Escaped, TUIRectangle ExtraData, int ClientUsername, int SendEmails);
        /// <summary>
        /// Both rectangles are passed by ref, so an implementation can read the caller's values and
        /// overwrite them, and C# requires both arguments to be definitely assigned before the
        /// call.
        /// </summary>
        void LongMinValue(int Flags32, int BinaryNull, FakeRegistry HttpMethods, EnumContainer SchedulerName, ref TUIRectangle NotFor, ref TUIRectangle ExportedTypes);
    }
    #endregion

    #region enums
    internal enum BsonChunk
    {
        JumpListRaw = 0,
        FlagVirtual = 1,
        Dict1 = 2,
        Latest = 3,
    }

    internal enum EnumContainer
    {
        NextLocalIndex = 0,
        AmOrPm = 1,
        PrivacyLink = 2,
    }

    internal enum FileInput
    {
        TableClient = 0,
        PPTermType = 1,
        Parrot = 2,
        TypeIconCache = 3,
        Reason = 4,
        Values = 5,
        TagNoWrap = 6,
    }

    internal enum FlowBranching
    {
        MaskType = 0,
        LogFilePath = 1,
        OffColumnStart = 2,
    }

    internal enum ItemToMapDto
    {
        NoStartDate = 0,
        MyType = 1,
        TypeTable = 2,
    }

    internal enum LeafOneMethod
    {
        TimeRemaining = 0,
        OriginalAsset = 1,
        NegativeOne = 2,
        Epochs = 3,
    }

    internal enum MemberExpr
    {
        PayBill = 0,
        KeyGenerator = 1,
        ActiveLocation = 2,
        Cattrs = 3,
        StepSize = 4,
        AllAccess = 5,
    }

    internal enum MongoQueryable
    {
        OriginalDest = 0,
        BaseTypes = 1,
        MonitoringBus = 2,
        ForwardTimeout = 3,
    }

    internal enum Parser
    {
        CompleteLast = 0,
        ZoomManually = 1,
        ConferenceInfo = 2,
        TpType = 3,
        T1CommitPos = 4,
    }

    internal enum PatternMatcher
    {
        Schema = 0,
        Restart = 1,
        AllowOverflow = 2,
    }

    /// <summary>
    /// The values run from 0 to 23 in declaration order with no gaps, so there are 24 members and
    /// any member can index a 24-element array.
    /// </summary>
    internal enum ProxyData
    {
        AwaitData = 0,
        RefValue = 1,
        SeatsInfo = 2,
        TableIndex = 3,
        MimeType = 4,
        Isrestrict = 5,
        InternalName = 6,
        IsInChar = 7,
        TargetUri = 8,
        ParseButton = 9,
        SpinInHigh = 10,
        ExcludeDays = 11,
        CommandOffset = 12,
        Addend = 13,
        TextProperty = 14,
        StaticMethods = 15,
        LinkRegex = 16,
        KeyRole = 17,
        PARTIAL = 18,
        LastFileName = 19,
        Inequality = 20,
        TrackedCommits = 21,
        Idxtype = 22,
        WriteEvents = 23,
    }

    internal enum SavedAdorner
    {
        IsRootClass = 0,
        BrushSize = 1,
        Subscribed = 2,
        BusyWatch = 3,
    }

    internal enum UrlModel
    {
        EnumKeyword = 0,
        Dispatcher = 1,
        IsDismissed = 2,
    }

    internal enum VenueSearch
    {
        Plugin = 0,
        Thisadjust = 1,
        MaxValue = 2,
    }

    internal enum VenuesResponse
    {
        BaseValue = 0,
        Phrase = 1,
        GacEntries = 2,
        OperationsRaw = 3,
        ESCAPE = 4,
    }
    #endregion

    #region Structs
    /// <summary>
    /// All four fields are nullable doubles. A default instance therefore has every field null
    /// rather than 0, and each field can be tested with HasValue on its own.
    /// </summary>
    internal struct MagicWandTool
    {
        internal double? NotAcceptable;
        internal double? SegmentChunks;
        internal double? ChunkHeader;
        internal double? UnknownBang;
    }

    /// <summary>
    /// A default instance has Baseline and both double arrays set to null, and copies of the struct
    /// share the same array contents, because arrays are references.
    /// </summary>
    internal struct ModelDto3
    {
        internal string Baseline;
        internal TUIRectangle Implicit;
        internal TUIRectangle Helper;
        internal TUIColor ModifierTable;
        internal double[] Tokenizer;
        internal double[] ProxyType;
        internal AXmlText NoAction;
        internal TUISize DeleteToDo;
        internal CallStackItem AllStream;
    }

    internal struct VersionClass
    {
        public TFlxBorderStyle Brtrue;
        public TFlxBorderStyle LineTrackers;
    }
    #endregion
}
