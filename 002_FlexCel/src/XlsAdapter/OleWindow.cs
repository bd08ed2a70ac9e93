/*
 * Declares the adapter layer's enums and one struct, with no methods. The numeric values are all
 * that callers compare and store.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal enum AnyActionMatch
    {
        TimerHandle = 0,
        AllowDocking = 1,
        Disposing = 2,
    }

    /// <summary>
    /// Copying this struct copies the array and object references, not their contents, so the
    /// copies share one array. A default instance holds null in both fields.
    /// </summary>
    internal struct CustomLanguage
    {
        public string[] PQQPTermType;
        public object ClassProps;
    }

    internal enum GrantType
    {
        VERSIONS = 0,
        LiteralDouble = 1,
        GpmodiSize = 2,
        IEnumeratorOfT = 3,
    }

    /// <summary>
    /// Values start at 4 and skip 12, so neither 0 nor 12 is a named member.
    /// </summary>
    internal enum ServiceControl
    {
        IsInfoEnabled = 4,
        MockAdapter = 5,
        UnknownFailure = 6,
        LITERAL = 7,
        FeedbackRecord = 8,
        NextQueueNum = 9,
        YubicoBox = 10,
        NotADateTime = 11,
        RealmHost = 13,
        Linsiz = 14,
        QueryLastText = 15,
    }

    /// <summary>
    /// Values form a contiguous run from 61440 (0xF000) to 61463 and a sparse group from 61720 to
    /// 61730, which lacks 61723, 61724 and 61729. They are declared in no numeric order.
    /// </summary>
    internal enum ServiceHandle
    {
        CheckSum = 61440,
        BasePriority = 61446,
        ExeFileName = 61462,
        Vruler = 61451,
        OldAdapter = 61722,
        LastLogFile = 61726,
        FiltersGoHere = 61441,
        OrderDao = 61447,
        WordCharacter = 61442,
        EndLine = 61448,
        AllowedSchemes = 61720,
        RebootComputer = 61728,
        ShardRouter = 61443,
        ProxyTypes = 61444,
        FJobStore = 61449,
        Animating = 61450,
        BoundElement = 61452,
        Event9 = 61453,
        CloseSource = 61454,
        DocumentEnd = 61455,
        RightParen = 61456,
        AssemblyTable = 61457,
        FHasEH = 61727,
        IsBlocked = 61725,
        ColonAssign = 61445,
        GroupDecrease = 61458,
        SingleThread = 61459,
        BloggerTab = 61460,
        DEFAULT = 61461,
        OnSave = 61463,
        TheContainer = 61721,
        Field3 = 61730,
    }

    internal enum SyncStatus
    {
        MasterKey = 0,
        FirstPage = 1,
        OriginalPanel = 2,
        Subscribers = 3,
        First = 4,
    }
}
