/*
 * Declares integer-backed enumerations of small named codes. None of them holds state or runs
 * logic; each only gives names to int values that other code stores, compares or switches on.
 * Every enum here except MongoRegex numbers its members from 0 upward without gaps.
 */
namespace FlexCel.Core
{
    internal enum ActionSource: int
    {
        TargetHost = 0,
        ReleaseManage = 1,
        LastCheckin = 2,
    }
    internal enum BsonMinKey: int
    {
        Overridable = 0,
        AskForAttendee = 1,
        HttpPath = 2,
    }
    internal enum BuilderBase: int
    {
        Resizing = 0,
        IsGroupingKey = 1,
        Singulars = 2,
        ShiftLeftRole = 3,
        Handler2Mock = 4,
        AdoUtil = 5,
        Observations = 6,
    }
    internal enum ExitCode: int
    {
        LoopUntil = 0,
        IteratorClass = 1,
        DynamicType = 2,
        FnDo3 = 3,
        Setters = 4,
        Unchecked = 5,
        Records = 6,
    }
    /// <summary>
    /// Transfer is -1, so declaration order is not numeric order, and default(MongoRegex) is
    /// VariantBool (0), not Transfer.
    /// </summary>
    internal enum MongoRegex: int
    {
        VariantBool = 0,
        Transfer = -1,
        FileReader = 1,
        NormalizePath = 2,
    }
    internal enum PUTAttribute: int
    {
        Visuals = 0,
        IsDropped = 1,
        CryptoPassword = 2,
        Oldest3 = 3,
        TableNotFound = 4,
        SplitSeparator = 5,
        ReleaseAccess = 6,
        ProtectThunk = 7,
    }
    internal enum PackageService: int
    {
        TextView = 0,
        SupportedFlags = 1,
    }
    internal enum QSimReset: int
    {
        EventId0 = 0,
        ArrayStart = 1,
        Time24Hour = 2,
        Event7commit = 3,
        VerbatimBit = 4,
        AuthKey = 5,
        HasThis = 6,
    }
}
