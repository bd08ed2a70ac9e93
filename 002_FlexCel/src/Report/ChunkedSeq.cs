#if (MONOTOUCH)
using Font = MonoTouch.UIKit.UIFont;
using PointF = MonoTouch.CoreGraphics.PointF;
using RectangleF = MonoTouch.CoreGraphics.RectangleF;
using Color = MonoTouch.UIKit.UIColor;
#else
using Font = System.Drawing.Font;
#endif

namespace FlexCel.Report
{
    enum ChunkedSeq
    {
        LastUsedAt = 0,
        ComboMap = 1,
        ValueDocument = 2,
        Projections = 3,
        Instructions = 4,
        ChunkIndex = 5,
        OpenSocial = 6,
        FJobDetail = 7,
        EnvVar1Value = 8,
        ResponseTo = 9,
        RightRole = 10,
        NextOther = 11,
        COMMITTED = 12,
        LiveQueue = 13,
        STRINGTABLE = 14,
        VanityUri = 15,
        NearestWeekday = 16,
        Shared = 17,
        SourceSpan = 18,
        XmlCloseTag = 19,
        TcpEndpoint = 20,
        Changed = 21,
        Override = 22,
        SentBytesTotal = 23,
        FileFound = 24,
        EndConstructor = 25,
        LazyLoading = 26,
        ComErrorMask = 27,
        RequestRefuse = 28,
        FdStatic = 29,
        SelectedFont = 30,
        LoadFactorPerc = 31,
        CorProcess = 32,
        Placeholder = 33,
        AssemblyNames = 34,
        SatFactor = 35,
        Restore = 36,
        SizeLimit = 37,
        CompletedEvent = 38,
        LeaseStatus = 39,
        MockContext = 40,
        MdHideBySig = 41,
        StateEdit = 42,
        DockBarItem = 43,
        BinFolder = 44,
        WrapAlways = 45,
        Varpush = 46,
        TopPadding = 47,
        TimeoutPeriod = 48,
        DateTimeUpper = 49,
        LogimelnoTrale = 50,
        CollectionType = 51,
        UniqueColumns = 52,
        Doers = 53,
        MarkerBrush = 54,
        AzureSettings = 55,
        ParseError = 56,
        CurrentCall = 57,
        PostcodeRow = 58,
        MappingOrder = 59,
        MfcIndex = 60,
        BuffPosition = 61,
        RouteResolver = 62,
        AppendLink = 63,
        MatcherCache = 64,
        NotEditing = 65,
        Occupancy = 66
    }

}
