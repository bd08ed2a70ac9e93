/*
 * Holds the fixed stream and storage names and the numeric limits used when reading and writing
 * binary workbook files; two limits are properties rather than constants, so they follow
 * FlxConsts.Payment at each access.
 */
namespace FlexCel.XlsAdapter;

internal static class TracedNode
{
    internal const string InRemoval = "Workbook";
    internal const string FubuRequest = "Book";
    internal const string SnOmapToSrc = "\u0005DocumentSummaryInformation";
    internal const string ByNavigation = "\u0005SummaryInformation";
    internal const string JobStore = "PROJECT";

    /// <summary>
    /// Order is ByNavigation then SnOmapToSrc, so code iterating this array sees SummaryInformation
    /// before DocumentSummaryInformation.
    /// </summary>
    internal static readonly string[] StateInactive = { ByNavigation, SnOmapToSrc };

    public const int PackageNumber = 4;
    public const int PluginCreator = 2147483647;
    /// <summary>
    /// Read on each access: 4 when FlxConsts.Payment is v97_2003, otherwise PluginCreator
    /// (int.MaxValue).
    /// </summary>
    public static int SourceFooValue => FlexCel.Core.FlxConsts.Payment == FlexCel.Core.TExcelVersion.v97_2003 ? 4 : PluginCreator;
    public static int Decorator => FlexCel.Core.FlxConsts.MaxRowHeight;
    public const int StateCounter = 4;
    internal const int Screen = 8220;

    /// <summary>
    /// Read on each access: TriggerField (4050) for v97_2003, otherwise Channels (65535).
    /// </summary>
    public static int SuperClassMap => FlexCel.Core.FlxConsts.Payment == FlexCel.Core.TExcelVersion.v97_2003 ? TriggerField : Channels;
    public const int Channels = 65535;
    public const int TriggerField = 4050;
    public const int FactDiscoverer = 4112;
    public const int ShowModuleName = 65534;
    public const int WriteByte = 8223;

    /// <summary>
    /// Each storage name is preceded by a '\0', so this reads as the path Root Entry then
    /// _VBA_PROJECT_CUR.
    /// </summary>
    internal static readonly string SetupModeLabel = "\0Root Entry\0_VBA_PROJECT_CUR";
    internal static readonly string[] FdPrivateScope = { "_VBA_PROJECT_CUR", "_VBA_PROJECT" };
    internal const int FtrCtr = 1;
    internal const int JobGroup = 0x38;
    internal const int NamedValue = 0x3FF;
    internal const int Aspect11 = 0x3FF;
    internal const int CexTryCount = 164;
    internal const int ReferenceRef = 382;

    internal const string NAMESPACE = "VelvetSweatshop";
    internal static readonly string[] OnKey = { "User Names", "Revision Log" };
    internal const int Subscriptions = 14;
}
