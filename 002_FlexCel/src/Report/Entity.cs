/*
 * Declares report-side data shapes: field-only structs, small int-backed enums, and two
 * interfaces, one that returns a ServiceSuspend for a string and one that exposes two read-only
 * integers.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
    internal struct ComplexEntity
    {
        public string MyAmbrosia;
        public TypeExpr FirstPrepareId;
        public TOneCellValue Attached;
    }

    /// <summary>
    /// Its single method takes a string and returns a ServiceSuspend; each implementation decides
    /// what an unknown or null string yields.
    /// </summary>
    internal interface FloorFixture
    {
        ServiceSuspend AddPlugin(string IsAbsoluteUrl);
    }

    internal enum JoinInfo : int
    {
        ResizePos = 0,
        ToolbarTop = 1,
        LabelTip = 2,
    }

    internal enum ListDependency : int
    {
        LineComment = 0,
        EnvVar1Key = 1,
        CopyId = 2,
        StartOnLoad = 3,
        DesiredLength = 4,
    }

    internal enum LocalTemporary : int
    {
        RecurSym = 0,
        Retrieve = 1,
        ScopeOption = 2,
        AllocStatus = 3,
    }

    /// <summary>
    /// Members are declared out of numeric order, with values 0 to 5 plus 1000 and 1001; no two
    /// share a value, so each number maps back to exactly one name.
    /// </summary>
    internal enum NativeJob : int
    {
        ChatWrite = 1000,
        AclWrite = 2,
        Rankdir = 4,
        Initial = 3,
        EventId1 = 5,
        QueriedType = 0,
        IndexDelegate = 1,
        FJobStore = 1001,
    }

    internal interface OutputWriter
    {
        int BaseDeleteTask { get; }
        int NewEventStatus { get; }
    }

    /// <summary>
    /// Both values are negative, so default(PLCreator), which is 0, has no name and ToString prints
    /// it as "0".
    /// </summary>
    internal enum PLCreator : int
    {
        VerboseLogging = -1,
        ScoreThreshold = -2,
    }

    internal enum Service1 : int
    {
        ImageFileName = 0,
        CancelDenied = 1,
        OneCryptoKey = 2,
        AskForDuration = 3,
    }

    internal enum TheConstructor : int
    {
        BiPowersOfTen = 0,
        TCount = 1,
        Century = 2,
    }

    internal enum ToolSorter : int
    {
        Listeners = 0,
        Registered = 1,
        InCredOnly = 2,
    }

    internal enum VectorParent : int
    {
        Rebuilder = 0,
        DisposeMe = 1,
        SpySettings = 2,
        EventChoice = 3,
    }

    internal enum WCount : int
    {
        HasWin32Caret = 0,
        Permission = 1,
        ChunkLower = 2,
    }
}
