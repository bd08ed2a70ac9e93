/*
 * Declares rendering enums and two plain data structs with no logic. Every enum here numbers its
 * members from zero, so an uninitialised field of any of them equals its first member.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Groups text, two rectangles, a color, two double arrays, a size and two further values. It
    /// copies by value, but its array fields still refer to shared arrays.
    /// </summary>
    internal struct BsonBoolean
    {
        internal string Volatiles;
        internal TUIRectangle IsShadowing;
        internal TUIRectangle SutProvider;
        internal TUIColor SetState;
        internal double[] LPTStr;
        internal double[] CryptoKeyStore;
        internal ToolBarLabel MdFamANDAssem;
        internal TUISize ExternAliases;
        internal AARole GetText;
    }

    internal enum CV_CFL_CODE
    {
        Redostack = 0,
        Impersonation = 1,
        Parrot = 2,
        Critical = 3,
    }

    internal enum ChunkType
    {
        ScrollMode = 0,
        IsAspxSource = 1,
        Mottos = 2,
    };

    /// <summary>
    /// Members run without gaps from 0 to 23, 24 in all.
    /// </summary>
    internal enum ContainsADest
    {
        SubFactories = 0,
        IsPersistent = 1,
        YieldBlock = 2,
        Initiated = 3,
        MaxQueueSize = 4,
        Operation = 5,
        UsedVariables = 6,
        ModeKindImpl = 7,
        Platform = 8,
        TypesGoHere = 9,
        IndentString = 10,
        IsNonUserCode = 11,
        PARAMS = 12,
        Scopes = 13,
        HtmlMeta = 14,
        InlineTok = 15,
        IsSynthetic = 16,
        NoMessageBody = 17,
        CurrentTarget = 18,
        LogFinal = 19,
        IsInString = 20,
        LineNode = 21,
        AutoContinue = 22,
        UrlRegex = 23,
    }

    internal enum Input1CheckerA
    {
        UserInitiated = 0,
        Pascal = 1,
        ChunkEdge = 2,
        ClosesExprs = 3,
    }

    internal enum JumpType
    {
        BodyBlock = 0,
        Authentication = 1,
        RpElement = 2,
        Entries = 3,
    }

    /// <summary>
    /// Has a single member, so any nonzero value cast to this type has no name.
    /// </summary>
    internal enum KeyedAuto
    {
        DefaultUser = 0,
    }

    internal enum MimeTypeList
    {
        NodeStatus = 0,
        ScheduledTasks = 1,
        InNSVar = 2,
        DragSize = 3,
        OAuthTokens = 4,
        AllAccess = 5,
    }

    /// <summary>
    /// Holds two border styles side by side.
    /// </summary>
    internal struct MutableClass
    {
        public TFlxBorderStyle GroupIncrease;
        public TFlxBorderStyle AllocSize;
    }

    internal enum ObjectName
    {
        BottomMargin = 0,
        Sticky = 1,
        CurrentKey = 2,
        BoundRoutes = 3,
        Barrier = 4,
    };

    internal enum Octicon
    {
        PeekToken = 0,
        OptionsRequest = 1,
        ThreadBound = 2,
        OpenIdCategory = 3,
        IdStrategy = 4,
        Selected = 5,
        CachedResults = 6
    }

    /// <summary>
    /// Eighteen consecutive members, 0 through 17.
    /// </summary>
    internal enum StringExpr
    {
        SectThunk = 0,
        StackBefore = 1,
        AssyGen = 2,
        DomainExtended = 3,
        Maximum = 4,
        TypeUsageCount = 5,
        Retval = 6,
        SWITCH = 7,
        Briefcase = 8,
        Database = 9,
        VisibilityMask = 10,
        Tracker = 11,
        VsixNamespace = 12,
        SkillModeAuth = 13,
        ProjectImports = 14,
        Reader1 = 15,
        Denominator = 16,
        SubStructInfo = 17
    }

    /// <summary>
    /// Twelve consecutive members, 0 through 11.
    /// </summary>
    internal enum TabStrip
    {
        Executor = 0,
        PtMaxTrackSize = 1,
        SaveProperty = 2,
        Dropdown = 3,
        UserState = 4,
        ReleaseExecute = 5,
        JobFactory = 6,
        ImATeapot = 7,
        NamespaceID = 8,
        InternalId = 9,
        MaxResults = 10,
        OpacitySpinner = 11
    };

    internal enum TraceConfig
    {
        INDEXED = 0,
        AskArguments = 1,
        BaseReader = 2
    }
}
