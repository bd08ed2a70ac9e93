/*
 * Declares shared internal types for the core namespace: one typed constant, ten enums, three
 * field-only structs and a one-method interface. Nothing here runs code. What matters is the fixed
 * numbers, because renumbering a member changes the value stored or compared wherever that member
 * is used.
 */
namespace FlexCel.Core
{
    #region Constants
    internal struct CommandMargin
    {
        /// <summary>
        /// Casting 255 to the error enum lets this constant be used wherever that enum is expected.
        /// C# allows an enum cast of any value that fits the underlying type, even if no member has
        /// that value.
        /// </summary>
        public const TFlxFormulaErrorValue ReplyUrl = (TFlxFormulaErrorValue)255;
    }
    #endregion

    #region Enums
    internal enum DebuggeeState
    {
        StateNormal = 0,
        SparseFile = 1,
        ErrorHandlers = 2,
        ILOnly = 3,
        FlagOff = 4,
        Native = 5,
        NoEmailContent = 6,
    }

    /// <summary>
    /// Members are listed out of numeric order: HeadersIndex is -1, below Projector at 0, so a test
    /// such as value &gt;= 0 excludes only HeadersIndex.
    /// </summary>
    internal enum GuessFileType
    {
        Projector = 0,
        HeadersIndex = -1,
        Implementing = 1,
        NeverFloating = 2,
    }

    /// <summary>
    /// ParentAssembly is -1 and the other members run from 0 to 7 with no gaps, so a range check of
    /// 0 to 7 accepts every member except ParentAssembly.
    /// </summary>
    internal enum JsonSchemaType
    {
        ParentAssembly = -1,
        DataReader = 0,
        StatusUtil = 1,
        IsShadowing = 2,
        CcRecipient = 3,
        Tasklist = 4,
        Sequence = 5,
        DarkMagenta = 6,
        FnDo6 = 7,
    }

    internal enum MemberLookup
    {
        Transport = 0,
        Operands = 1,
        InTransit = 2,
    }

    internal enum OrderValidator
    {
        CheckStates = 0,
        ChunkSize = 1,
        NodeTotalCount = 2,
        Distinct = 3,
        MinimaList = 4,
        QueryLastText = 5,
    }

    internal enum ParameterBase
    {
        DomainLength = 0,
        AnsiClass = 1,
        CurrentSearch = 2,
        Populate = 3,
    }

    internal enum PricedOrder
    {
        LastPrepareId = 0,
        TryHarder = 1,
        Packer = 2,
        NamingBuilder = 3,
        TheObject = 4,
        DelayTime = 5,
    }

    internal enum RevealImage
    {
        LeasedValue = 0,
        UnknownFailure = 1,
        PTableFile = 2,
        OriginalFile = 3,
        MergeFile = 4,
        MethodDecl = 5,
        Cancelled = 6,
        PrevLineStart = 7,
        MyVidoop = 8,
        Rsclean = 9,
        DocKey = 10,
        GroupIncrease = 11,
        MouseData = 12,
        HasIdIndex = 13,
        PostLiteral = 14,
        Fexpr = 15,
        IsSubscribed = 16,
    }

    internal enum ShortParser
    {
        UlRvaStart = 0,
        CausedByTag = 1,
        PINNED = 2,
        Reader2 = 3,
        HoverLogic = 4,
        InComment = 5,
    }

    internal enum StackSlot
    {
        ExpandedSQL = 0,
        TargetThread = 1,
        ResizeCursorW = 2,
    }
    #endregion

    #region Structs
    internal struct TableBehaviors
    {
        public long PerTrial;
        public long MaxGeneration;
        public long OldPosition;
    }

    internal struct TypeContainer
    {
        internal string FnDo16;
        internal int Window;
    }

    /// <summary>
    /// The 2-D array field is a reference, so copies of this struct share one array.
    /// </summary>
    internal struct XTextWrapper
    {
        public Scopes[,] AudioGreeting;
        public MethodSig UnknownError;
    }
    #endregion

    #region Interfaces
    internal interface XshdElement
    {
        void SetShouldRaise(string JobStoreClass, TFlxFont ShouldShow);
    }
    #endregion
}
