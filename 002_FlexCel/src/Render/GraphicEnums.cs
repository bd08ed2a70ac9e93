/*
 * Declares the render layer's enumerations, all int based, with members numbered from 0 upward and
 * no gaps. Some pairs have identical member lists: AppTracker and ListHelper, AutomationComment
 * and Locality, and BuildCommand and Palette, each of the last two having a single zero member.
 * Because each pair is two distinct types, a value of one needs an explicit cast to be used as the
 * other, and the cast keeps the number.
 */
namespace FlexCel.Render
{
    internal enum AppTracker: int
    {
        PeakWorkingSet = 0,
        NameConfigName = 1,
        InlineVar = 2,
        ViewRenderers = 3
    }

    internal enum AspectProc: int
    {
        EofAtHeader = 0,
        FileExists = 1,
        SetException = 2
    }

    internal enum AutomationComment: int
    {
        HiddenProperty = 0,
        Confirmed = 1,
        RBracket = 2
    }

    internal enum BuildCommand: int
    {
        FakeDnsIpsEnv = 0
    }

    internal enum DisplayModel: int
    {
        MultiPolygon = 0,
        Explicit = 1,
        Canvas = 2
    }

    internal enum ScreenBlendOp: int
    {
        Eclass = 0,
        Registrations = 1,
        ExternalHttp = 2
    }

    /// <summary>
    /// Has twenty-one members, 0 through 20, so any int outside that range cast to this type
    /// matches no named member.
    /// </summary>
    internal enum WriterWorkItem: int
    {
        Assocs = 0,
        EmptyObject = 1,
        Function = 2,
        RemoveLast = 3,
        Roles = 4,
        DeltaBackoff = 5,
        Localloc = 6,
        Value3 = 7,
        ByReference = 8,
        SupportedFlags = 9,
        Applicables = 10,
        NoResponse = 11,
        CallSetter = 12,
        FooBar = 13,
        DbPathEnv = 14,
        LPTStr = 15,
        SiteIndex = 16,
        WriteEncoding = 17,
        Distance = 18,
        HttpStatusCode = 19,
        ListenPrefixes = 20
    }

    internal enum TShadowMode: int
    {
        Invariant = 0,
        TheEncoders = 1,
        AfterInsertion = 2
    }

    internal enum GdkExtensions: int
    {
        PrintDupVar = 0,
        MinFlushDelay = 1,
        UnitTest = 2,
        Importable = 3,
        Binders = 4,
        Intensity = 5,
        LinePosition = 6
    }

    internal enum Palette: int
    {
        FakeDnsIpsEnv = 0
    }

    internal enum ListHelper: int
    {
        PeakWorkingSet = 0,
        NameConfigName = 1,
        InlineVar = 2,
        ViewRenderers = 3
    }

    /// <summary>
    /// Has twelve members, 0 through 11, in declaration order.
    /// </summary>
    internal enum PipelineItem: int
    {
        WholeLine = 0,
        Albatross = 1,
        MinColumn = 2,
        Catalog = 3,
        CacheControl = 4,
        UsersStream = 5,
        WrapperLogger = 6,
        NameElement = 7,
        CoreQueues = 8,
        StringSize = 9,
        ARGLIST = 10,
        SelectForLock = 11
    }

    internal enum ScanMode: int
    {
        Exists = 0,
        InvocableOnly = 1,
        ReadAsInt32 = 2
    }

    internal enum Locality: int
    {
        HiddenProperty = 0,
        Confirmed = 1,
        RBracket = 2
    }

    internal enum Character: int
    {
        AlwaysEmiting = 0,
        ForString = 1,
        CollectFields = 2,
        CoreBintrayApi = 3
    }

    internal enum StubNode: int
    {
        InSendBytes = 0,
        EntityId = 1,
        MethodDefOrRef = 2
    }
}
