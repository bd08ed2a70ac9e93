/*
 * Declares report enums whose members all take implicit values starting at zero.
 */
namespace FlexCel.Report
{
    /// <summary>
    /// Values follow declaration order: DevStore is 0, TooBusy 1, InitialState 2 and Commits 3.
    /// </summary>
    internal enum ConnegEndpoint
    {
        DevStore,
        TooBusy,
        InitialState,
        Commits
    }

    #region Content negotiate
    /// <summary>
    /// Numbering runs on from CursorId = 0, NextRoleIndex = 1, DaysOfWeek = 2. Inserting a member
    /// anywhere but at the end shifts the value of every later member, so any stored or compared
    /// numbers would change meaning.
    /// </summary>
    internal enum CsvQuotingMode
    {
        CursorId,
        NextRoleIndex,
        DaysOfWeek,
        Bubbles,
        Generated,
        Where,
        GitCommitHash,
        Convertor,
        GoodUri,
        FdPrivate,
        LastPunct,
        NotEqualValues,
        IsFound,
        PutRequest,
        FalseExpr,
        VimBufferRaw,
        DesiredLength,
        ModeKindImpl,
        ReadAsBytes,
        OpenFile,
        Base64Encoded,
        ServerProxy,
        RouteValues,
        VerMinor,
        MinFlushDelay,
        MemorySet,
        TypeToLog,
        SectTarget,
        MinWorkingSet,
        Tracking,
        FdStatic,
        Undolist,
        ReadOnlyField,
        TransactionId,
        Semantics,
        DefaultResult,
        LazyLoading,
        PollDelay,
        Importable,
        AssignHash,
        LogBox,
        Loaded,
        ExpanderLabel,
        CodeView,
        AttemptResolve,
        Executing,
        PARAMS,
        EnumField,
        MissCount,
        Graph,
        DevFabric,
        InlineI8,
        MissingValue,
        CachedValue,
        Typeface,
        FixedString,
        ParsedFiles,
        ResultSet,
        ReadSide,
        MemberRole,
        AuthDeny403,
        HTLEFT,
        StatsLock,
        ListParent,
        ActualUser,
        MovableWidth,
        /// <summary>
        /// C# allows this trailing comma, so a member can be appended without touching this line.
        /// </summary>
        MyOpenId,
    }
    #endregion

    internal enum Balancing
    {
        Normalize,
        TheEncoding,
        HeaderAlign,
        SpeedOrders
    }
}
