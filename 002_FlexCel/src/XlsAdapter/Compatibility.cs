/*
 * Declares adapter enums with no logic; some start above zero, skip values or list explicit
 * numbers out of order.
 */
#region Using directives


#endregion

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Ten consecutive members, 0 through 9.
    /// </summary>
    internal enum ArgReader
    {
        DefaultTarget = 0,
        Adaptor = 1,
        Referer = 2,
        Primes = 3,
        Extern = 4,
        FdStatic = 5,
        ObjectDef = 6,
        PairSplitter = 7,
        EventStore = 8,
        MinValue = 9
    }

    /// <summary>
    /// Values start at 4 and skip 12, so 0 to 3 and 12 cast to this type have no name.
    /// </summary>
    internal enum AtomicBoolean
    {
        Compgenx = 4,
        AbStreams = 5,
        BaseMockUri = 6,
        FolderOpen = 7,
        Decision = 8,
        TestKey = 9,
        StateBusy = 10,
        IsExplicitImpl = 11,
        WcfAccessToken = 13,
        Postpend = 14,
        BlobClient = 15
    }

    internal enum CV_int
    {
        OnProperty = 0,
        Hashcode = 1
    }

    internal enum ColorRule
    {
        ErrorList = 0,
        HTRIGHT = 1,
        NoAttendees = 2
    }

    /// <summary>
    /// Members are listed out of numeric order with explicit values from 1 to 224; none is 0, so a
    /// default GenderEncoder has no name.
    /// </summary>
    internal enum GenderEncoder
    {
        AttributeInfo = 1,
        Gen2ItemsCount = 9,
        FrontModel = 5,
        Nanosecond = 133,
        DestWithList = 125,
        ToDeleteFiles = 37,
        SavedCulture = 85,
        MasterName = 10,
        Parmcount = 47,
        DelegateEqual = 49,
        LastRealChar = 30,
        RetryNoSubject = 6,
        NonceElement = 4,
        CurrentType = 24,
        LiteralInteger = 3,
        Finished = 65,
        Centered = 8,
        TestEvents = 29,
        FixedYear = 7,
        UseSsl = 61,
        CorrId = 62,
        FalseBlock = 224,
        QuotedString = 66,
        CredUi32 = 140
    };
}
