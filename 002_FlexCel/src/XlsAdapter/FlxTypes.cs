/*
 * Declares integer-backed enumerations only; they carry no logic and give fixed names to int
 * codes. Most number their members from 0 upward, while Bundle and XmlCodec have no zero member
 * and leave gaps.
 */
namespace FlexCel.XlsAdapter
{
    internal enum AddressDetails: int
    {
        Tparams = 0,
        MaxLoc = 1,
        MarkToDo = 2,
    }
    internal enum AlwaysTrue: int
    {
        InvalidHubMode = 0,
        ExitEvent = 1,
        ForKeywordRole = 2,
    }
    /// <summary>
    /// Starts at 4 and skips 12, so both default(Bundle) and a cast of 12 give values with no name.
    /// </summary>
    internal enum Bundle: int
    {
        SetKeywordRole = 4,
        FinallyExpr = 5,
        SnTokenRidMap = 6,
        PositionInFile = 7,
        TextContent = 8,
        LeaseStatus = 9,
        StartMode = 10,
        OffParent = 11,
        ErrVar = 13,
        MissingValue = 14,
        AnswerProperty = 15,
    }
    internal enum CallStackItem: int
    {
        SignOutFunc = 0,
        Ascending = 1,
        OutOfMemory = 2,
        BlogUrlBox = 3,
        LoopSym = 4,
        Workspace = 5,
    }
    internal enum MongoQueryable: int
    {
        Position1 = 0,
        ArgType = 1,
        JoinSelector = 2,
    }
    internal enum NullHttp: int
    {
        IdPropertyName = 0,
        LowLink = 1,
        CallerFilePath = 2,
    }
    internal enum RavenSnapshot: int
    {
        TaskContent = 0,
        MaxYear = 1,
    }
    /// <summary>
    /// Values are distinct sparse codes from 1 to 224, listed out of numeric order. No member is 0,
    /// so an unset field of this type matches no name.
    /// </summary>
    internal enum XmlCodec: int
    {
        SelectedFont = 1,
        Briefcase = 9,
        SkillNotFound = 5,
        TriggerField = 133,
        FamORAssem = 125,
        StartTimeOfDay = 37,
        Lighting = 85,
        ABSTRACT = 10,
        CommitCountEnv = 47,
        Visual = 49,
        BlendComboBox = 30,
        String1 = 6,
        ReloadTimer = 4,
        RedLevels = 24,
        MinCharacters = 3,
        BasicTagger = 65,
        Analysis = 8,
        HelpInvoked = 29,
        NavPage2 = 7,
        HeightTree = 61,
        LineBottom = 62,
        Policies = 224,
        HasImage = 66,
        HitCount = 140,
    }
}
