/*
 * Declares rendering enumerations with sequential codes starting at 0, plus ConsoleRunner, a
 * struct of four optional numbers. Analytics is the type of the MinLength parameter of
 * ErrorModel.TestMapGuid.
 */
namespace FlexCel.Render
{
    internal enum AdoOptions
    {
        ContinuePrompt = 0x0,
        SomeUtcTime = 0x1,
        StateArray = 0x2,
        GroupActive = 0x3,
        Verify = 0x4

    }

    internal enum Analytics
    {
        TypeForwarders = 0x0,
        Register = 0x1,
        CurveR = 0x2
    }

    internal enum CSharp542
    {
        UserIdProperty = 0x0,
        Application = 0x1,
        SEALED = 0x2
    }

    internal enum CleanCommand
    {
        SwitchSection = 0x0,
        FAsyncEH = 0x1,
        ResultExpr = 0x2,
        ClusterDnsJson = 0x3,
        DesaturateOp = 0x4,
        IndexSize = 0x5,
        File1 = 0x6
    }

    /// <summary>
    /// Each field is a nullable double, so null (the default) is distinct from 0. Check HasValue
    /// before reading a field.
    /// </summary>
    internal struct ConsoleRunner
    {
        internal double? OriginalDest;
        internal double? StreamDeleted;
        internal double? StrictMode;
        internal double? DefinesDescr;

    }

    internal enum DataReportBase
    {
        LaunchCount = 0x0,
        IsHighlighting = 0x1,
        Corlib = 0x2,
        StartingTime = 0x3,
        InSendBytes = 0x4
    }

}
