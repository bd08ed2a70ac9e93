/*
 * Declares internal enums, field-only structs and two interfaces for FlexCel.Core, with no
 * executable code, so there is no call order or shared state to keep. Most enums count up from
 * zero in declaration order, so inserting or moving a member renumbers every member after it. A
 * few enums start at another number, leave gaps, mix in negatives or give one number two names.
 * Any code that stores or compares these numbers depends on exactly those explicit values.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;

namespace FlexCel.Core
{
    internal enum ChainForwarder
    {
        Username, 
        ParameterTypes,
        DoNoPersist,
    }

    /// <summary>
    /// Values run 0 to 6 in declaration order. The aliases below reuse 2 to 5, which leaves
    /// Available (0), Alignment3 (1) and Defaults (6) with one name each.
    /// </summary>
    internal enum PdbSlot
    {
        Available,
        Alignment3,
        SlaveOk,
        Decimal128,
        JobRunTime,
        OriginalPanel,
        Defaults,

        // The cached aggregates of the functions under NotFound name four of the slots above; each name takes one
        // slot that no other name uses, so the caches stay apart.
        Max = SlaveOk,
        MaxA = Decimal128,
        Min = JobRunTime,
        MinA = OriginalPanel,
    }

    internal enum StubComposer
    {
        LastLogFile,
        Disconnecting,
        PeekToken,
    }

    /// <summary>
    /// Eleven members numbered 0 to 10, so WriteRoles is 10; a value cast from outside that range
    /// is still a legal Tokenizer but has no name.
    /// </summary>
    internal enum Tokenizer
    { 
        CurrentRequest, 
        IGNORE, 
        Minutes, 
        Instances, 
        ElementStart, 
        WhereWritten, 
        CreateInstance, 
        TheBehavior, 
        MinErrDist, 
        First32Mask, 
        WriteRoles,
    }

    internal enum TimeSpanUnits
    {
        FdLiteral, 
        Impersonation, 
        LoggerFactory, 
        GetAllUrl, 
        Prefix, 
        FirstCheckIn,
    }

    internal enum ConversionAux
    {
        Pause, 
        GetterRole
    }

    /// <summary>
    /// No member is 0, so default(OAuthProvider) and a zeroed field hold a value with no name.
    /// Positives count up from AssemblyOS = 1 to STATIC = 23, skip 24, and run from 25 to
    /// BuildinEvents = 47; Func = 33 only restates where the count already stands. They then skip
    /// 48 to 56 and resume at LabelToCfNode = 57 through Committed = 61. The negatives -1 to -5 are
    /// each set by hand.
    /// </summary>
    internal enum OAuthProvider
    {
        AssemblyOS = 1,
        IgnoredObject,
        Exists,
        PendingEvents,
        StackDepth,
        ResourceXsd,
        LineUp,
        Credentials,
        NeedsIndent,
        NoRecipients,
        InputType,
        LastChain,
        MetadataSystem,
        StateExpanded,
        GetterCache,
        NullableOfT,
        Hometown,
        AliasManager,
        OpenListType,
        KeyValueForm,
        Reserved2,
        TextViewImpl,
        STATIC,
        FakeDnsIpsEnv = 25,
        TryReadString,
        WhereKeyword, 
        DefinesEnv,
        CaretDisplay,
        ReadAsString,
        Platform,
        Nternal,
        Func = 33,
        NotADateTime,
        Divide,
        RootNode,
        Target,
        MaxHistory,
        StringArray,
        TypeId,
        TypeLayout,
        JobtypeField,
        DefaultSource,
        HandledEof,
        TcpEnvelope,
        Snapshot,
        BuildinEvents,
        LabelToCfNode = 57, 
        ScriptPacks, 
        Paused, 
        SegmentLength, 
        Committed, 
        Fragments = -1, 
        MultiThread = -2, 
        PaymentId = -3, 
        StaticMethods = -4,
        MemberRole = -5,
    };

    /// <summary>
    /// Holds only a constant: 255 cast to TFlxFormulaErrorValue, which C# accepts for an enum
    /// whether or not that enum declares a member with that value.
    /// </summary>
    internal struct LeafUOct
    {
        public const TFlxFormulaErrorValue NewSizeRequest = (TFlxFormulaErrorValue)255;
    }

    internal enum OperatorMethod
    {
        RTSpecialName,
        Button2,
        JobsByGroup,
        WindCnt2,
        EmptyRecords,
        Indexes,
        CredentialBlob,
    }

    internal enum PaymentItem 
    {
        StringObj,
        NewSym,
        TaskId,
        HeightTree,
        FubuRequest,
        Negation,
        Infinite,
    }

    /// <summary>
    /// Counts up by one from 512 across 130 members, so TailLength is 641; with no member at 0, a
    /// default-initialised Reader has no name.
    /// </summary>
    internal enum Reader
    {
        LastName = 512,
        OwningRuntime,
        Buckets, 
        OrderIds,
        InsertQuery,
        OrderByClause, 
        LessOrEqual,
        HasPredicate,
        AllSpecInt, 
        AllowOneLine, 
        Containers, 
        TheContentType, 
        CurrentSearch, 
        GenericMask, 
        MinLine, 
        OPTIONS, 
        NameColumn, 
        GetModules, 
        MaxPossibleAge, 
        Diagnostic, 
        InsideGrip, 
        ExpiresUtc, 
        GoChain, 
        Instructions, 
        ContentCanvas, 
        Command, 
        TernaryOp,
        ColumnDecProp2, 
        VariableB, 
        FoundMethods, 
        NAMESPACE, 
        ProfilePhoto, 
        ResultCount, 
        StackBefore, 
        Rotate90CW, 
        NoopEnvelope, 
        GetOrPost,
        Chain1, 
        Aspect11, 
        SymKeyMap, 
        CurrentNode, 
        ExternalUrl, 
        ReorderEvents, 
        GlobalMarkC, 
        AwaitingEtx, 
        Called, 
        TheRoute, 
        ResetUser, 
        FireMethod, 
        ParseOnly,
        Underline, 
        NoBody, 
        Wheres, 
        InlineBrTarget, 
        IdLength, 
        MyVidoop, 
        Written2, 
        ShowArguments, 
        TrackedCommits, 
        OriginalPath,
        CbProlog, 
        AssyGen, 
        NumFails, 
        PortCount, 
        SourceCode, 
        SwitchListType, 
        Evidence, 
        Palette, 
        DataContext, 
        BoundRoutes, 
        Partial, 
        WriteOnly, 
        LeafFlag, 
        Callbacks,
        Visible, 
        Chunk0, 
        ReminderText, 
        StackTraces, 
        SkillRouter, 
        MarshalAs, 
        MD5NotPossible, 
        PwcsName, 
        Namespace, 
        Castclass, 
        S2dLookupY, 
        Middle, 
        TOffset, 
        Operands, 
        Bitmap, 
        MappingStore, 
        UseFullRange, 
        FallbackBinder, 
        FeedUrl, 
        TargetProperty, 
        EncLog, 
        RetryLimit, 
        Field2, 
        TypedByRef, 
        Controller, 
        SpecialChars, 
        InNsSym, 
        ViewResolver, 
        MotionDataType, 
        Ambience, 
        ProcId, 
        ToAppend, 
        Unreachable502, 
        Starving, 
        EventRow, 
        Logout, 
        Exprs, 
        OnError, 
        AlphaLower, 
        Package, 
        StringFormat, 
        RelyingParty, 
        Foursquare, 
        SignOutFunc, 
        OauthVersion, 
        SpinButton, 
        ByteArray,
        RawChunkBulk, 
        TheTag, 
        Sections, 
        RepoDeployment, 
        EventsRate, 
        VoidResult, 
        CompletionList, 
        Handlers, 
        TailLength,
    }

    /// <summary>
    /// Field-only value type: assigning or passing it by value copies every field, so a change to a
    /// copy does not reach the original. By default both ints are 0, both strings null and both
    /// bools false.
    /// </summary>
    internal struct ModulusRing
    {
        internal int ShouldEmbedUrl;
        internal int HTBOTTOMLEFT;
        internal TStructRefSection StringEqual;
        internal string ComImport;
        internal string KeyMap;
        internal bool AssetLinks;
        internal bool FalseBlock;

    }

    /// <summary>
    /// RequestTimeout is -1 and the rest count on from 0, so ShouldRecover is the default 0 and
    /// Geolocator is 7.
    /// </summary>
    internal enum CancelDialog
    {
        RequestTimeout = -1,
        ShouldRecover,
        TfEofPosition,
        Entities,
        DocumentStart,
        Birthday,
        BlobNotFound,
        Disconnected,
        Geolocator,
    }

    internal enum ExitDelegate
    {
        GitHub,
        DeftypeSym,
        RelationalMask,
    }

    internal enum ErrorUtilities
    {
        CreatedMocks,
        NonDBFile,
        ParseError,
    }

    internal enum MasterInfo
    {
        AlreadyUsed,
        AlphaNumeric,
        JumpListRaw,
        ReceivePort,
        SelectionEnd,
        NotStarted,
    }

    internal enum GeoClass 
    {
        Client,
        CleanList,
        MdFinal,
        CurrentKey,
        Provable,
        IntProperty2,
    }

    internal enum MvxColor
    { 
        KEYWORD, 
        Builder, 
        NonMethod,
        NNumberOfLinks,
        MonthMap,
        InMeasure,
        EndpointOrder,
        ClusterDnsEnv
    }

    internal enum AnnualCalendar
    {
        RestRootUrl,
        JobExCount, 
        Thumbnail, 
        GitTokenRoot,
    }

    /// <summary>
    /// EncryptionKey is -1, which makes Partials the default 0 and LBracket 4.
    /// </summary>
    internal enum InputTarget 
    {
        EncryptionKey = -1,
        Partials,
        InSendBytes,
        SchedId,
        EnumKeyword,
        LBracket ,
    }

    /// <summary>
    /// Synchronize gets 0 as the first member, TrackingList is set to -1, and TextContent is set to
    /// 1, so IsInitialized follows as 2. A new member placed right after TrackingList without a
    /// value would get 0 and collide with Synchronize.
    /// </summary>
    internal enum ChannelID
    {
        Synchronize,
        TrackingList = -1,
        TextContent = 1, 
        IsInitialized,
    }

    internal enum FirstClass
    {
        InputModelOnly,
        MaxAuthAge,
        SearchRaw,

        // The same modes under the names the parser's function tokens (NPV, MIRR) pass them by.
        Dense = InputModelOnly,
        /// <summary>
        /// InputModelOnly, Dense and HasYOffset all equal 0, so Enum.ToString or Enum.GetName on 0
        /// may return any of them; compare these by value, not by name text.
        /// </summary>
        HasYOffset = InputModelOnly,
        Adaptor = MaxAuthAge,
        LargeHeapSize = SearchRaw,
    }

    /// <summary>
    /// Default instance has a null string and a zero int.
    /// </summary>
    internal struct ResolveFlags
    {
        internal string ColumnEntryId;
        internal int NetFxNotFound;
    }

    /// <summary>
    /// Declares one void method; being internal, it can only be named by types in the same
    /// assembly.
    /// </summary>
    internal interface CustomProfile2
    {
        void WriteToken(string ExpirationDate, TFlxFont DigitsValue);
    }

    internal interface NancyFxSection
    {
        int ArglistCall(string ScanAndOrder, int IsIterator, bool DateOfBirth);
 
        void MediaDirective();
    }
}
