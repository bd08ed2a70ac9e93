/*
 * Declares an int-backed enum whose members all carry explicit values. The positive values run
 * from 1 to 61 with gaps, and the negative values run from -1 to -5. No member is 0, so a
 * default-initialized Hresult holds a value with no name, and Enum.IsDefined returns false for it.
 */
namespace FlexCel.Core
{
    internal enum Hresult
    {
        CtorInfo = 1,
        ContentMd5 = 2,
        ModifierTable = 3,
        DoWhilePattern = 4,
        ZoomFactor = 5,
        Category = 6,
        Locals = 7,
        Arglist = 8,
        TextResource = 9,
        Allocations = 10,
        DwReserved1 = 11,
        LogPosition = 12,
        StreamId = 13,
        NAMESPACE = 14,
        NullableRoleId = 15,
        ScrollTarget = 16,
        Undefined = 17,
        TheTuple = 18,
        Exprs = 19,
        LicenseFile = 20,
        LayoutEnglish = 21,
        GetByOid = 22,
        FileIsDirty = 23,
        /// <summary>
        /// Value 24 has no member, so casting 24 to Hresult yields an unnamed value.
        /// </summary>
        RootType = 25,
        TakeWhile = 26,
        IdLength = 27,
        NodeSize = 28,
        IsCompleted = 29,
        LineKey = 30,
        CompleteOnEOF = 31,
        Simple = 32,
        Func = 33,
        ResourceName = 34,
        TextPos = 35,
        RequestFormat = 36,
        First32Mask = 37,
        ReplyEnvelope = 38,
        AcceptPoolSize = 39,
        Sentinel = 40,
        Opportunities = 41,
        DllImport = 42,
        PortStart = 43,
        CommandBusMock = 44,
        FirstChild = 45,
        SecondEventId = 46,
        IsRaisingEvent = 47,
        /// <summary>
        /// Values 48 through 56 are unassigned, and numbering resumes here at 57.
        /// </summary>
        TypeToLog = 57,
        OrdersRepo = 58,
        AppSettings = 59,
        Boundary = 60,
        ElementStart = 61,
        /// <summary>
        /// These negative members sort below every positive one in comparisons.
        /// </summary>
        FixedSysString = -1,
        Referenced = -2,
        Aborted = -3,
        Constrained = -4,
        BlockIdPrefix = -5
    }
}
