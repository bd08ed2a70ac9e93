/*
 * Gives every name an explicit int number, with positives running from 1 to 61 with gaps and
 * negatives running from -1 to -5.
 */
namespace FlexCel.Core
{
    internal enum LoggerCacheKey : int
    {
        /// <summary>
        /// Numbering starts at 1, so 0, the default of an unassigned field of this type, has no
        /// name, and Enum.IsDefined reports false for it.
        /// </summary>
        HscalespinRed = 1,
        PftPositive = 2,
        DataProperty = 3,
        Setter = 4,
        S2dLookupY = 5,
        DefinesCmd = 6,
        CompileVar = 7,
        Transfer = 8,
        NotExtended = 9,
        LpCommand = 10,
        DieException = 11,
        Margin = 12,
        ProbingMode = 13,
        BrokerRaw = 14,
        TryCast = 15,
        Authenticate = 16,
        ChunkDirty = 17,
        GenericTypes = 18,
        Artists = 19,
        CaretOpacity = 20,
        ExpiresToken = 21,
        WorkStream = 22,
        UnknownOption = 23,
        /// <summary>
        /// The number 24 is skipped here, so casting 24 to this type yields an unnamed value.
        /// </summary>
        Declare = 25,
        InterfaceType = 26,
        CastPattern = 27,
        OffColumnStart = 28,
        DebugFlags = 29,
        LayoutText = 30,
        VerBuild = 31,
        NoStartDate = 32,
        Func = 33,
        ContinuePrompt = 34,
        VersionKey = 35,
        HttpContext = 36,
        FNoDataAlign = 37,
        DbPathDefault = 38,
        AbandonMessage = 39,
        Endfilter = 40,
        PIMapping = 41,
        RepoStatus = 42,
        KeyValueForm = 43,
        MultiStream = 44,
        AssignmentsId = 45,
        FieldParts = 46,
        CurLineEnd = 47,
        /// <summary>
        /// No member uses 48 through 56; numbering resumes at 57.
        /// </summary>
        AutoHideSize = 57,
        NotSpecified = 58,
        OpenIdProvider = 59,
        ErrorDebugging = 60,
        PropertyType = 61,
        /// <summary>
        /// The negative members follow the positive ones and count down from -1 to -5.
        /// </summary>
        RestartService = -1,
        PreJitGrant = -2,
        StdInReader = -3,
        BindName = -4,
        AgentVar = -5,
    }
}
