/*
 * Maps names to fixed integer codes that are set explicitly and leave large gaps between them.
 */
namespace FlexCel.Render
{
    internal enum CV_Column
    {
        /// <summary>
        /// IfRequired is 0, so default(CV_Column) and any uninitialized field of this type hold it.
        /// </summary>
        IfRequired = 0,
        NumberToSkip = 53,
        ZeroPosition = 55,
        ExtraMetadata = 258,
        Ldtoken = 259,
        Propery = 260,
        Floatprec = 261,
        ProtectionNone = 262,
        CenterOffset = 263,
        HasBeenSet = 264,
        GenerationId = 295,
        FirstPunct = 313,
        Candidates = 322,
        RequestScheme = 329,
        ResponseBody = 513,
        UpdateManager = 521,
        AutoHideSize = 529,
        EscapePressed = 531,
        ZoneNumeric = 532,
        KeyRole = 544,
        RuleType = 552,
        CompiledRegex = 561,
        Scheduled = 564,
        OriginName = 804,
        LiteralValue = 805,
        /// <summary>
        /// SWithMeta through MinLine (522 to 527) are declared after 805, so declaration order is
        /// not numeric order, and Enum.GetValues returns the members sorted by value.
        /// </summary>
        SWithMeta = 522,
        VariantBool = 523,
        UserAction = 524,
        Placemark = 525,
        PeakWorkingSet = 526,
        MinLine = 527,
        WindCnt = 1040,
        SwitchRootPart = 1042,
        OnStage = 1045,
        GroupDecrease = 1046,
        Caption = 1048,
        WrappedBusMock = 1049,
        SnOmapToSrc = 1065,
        LogicalAnd = 1078,
        ComparisonMask = 1313,
        TagExpr = 1336,
        SessionId = 1352,
        AllMappers = 1051,
        Tparams = 1055,
        OrdersRepo = 1564,
        FixedYear = 1565,
        /// <summary>
        /// CurComment = 30 sits below most codes; casting an unlisted integer such as 31 still
        /// gives a CV_Column, only without a name.
        /// </summary>
        CurComment = 30,
        WebmasterTools = 2074,
        MaxDaysInMonth = 2851,
        TheHttpContext = 1574,
        /// <summary>
        /// 298 to 302 form a consecutive run, yet they are listed after codes above 2000.
        /// </summary>
        GrowLimit = 298,
        StdLib = 299,
        Finished = 300,
        Sha1Secret2 = 301,
        CompileTasks = 302,
        LastdayOfWeek = 2071,
        Runner = 2096,
        Int32Null = 2338,
        Encrypted = 2610,
        VarianceMask = 3379,
        SpySettings = 2368,
        WebException = 2881,
        WindowsCE = 3907,
        TexCoords = 496,
        Nearest = 247,
        VimData = 505,
        SizeOf = 762,
        OriginalPath = 763,
        ColorDict = 764,
        ColumnPriority = 1791
    }
}
