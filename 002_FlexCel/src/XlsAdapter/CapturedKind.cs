/*
 * Keeps two parallel tables of OOXML namespace and relationship-type URIs, and translates a URI
 * between them. One table uses the strict purl.oclc.org prefixes and the other uses the
 * transitional schemas.openxmlformats.org prefixes. GetContentPath fills one instance by joining a
 * prefix and a suffix per entry and passing each result to ShouldRetry, which stores it in a named
 * field, a text-to-key dictionary and a key-indexed array. Both static instances are built during
 * type initialization with the same keys in the same order, so a key found in one table indexes a
 * filled slot in the other. LookupMethod picks a table, and ReadXmlIdent and NoEndComment
 * translate.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;
internal class CapturedKind
{
    /// <summary>
    /// True for the strict instance and false for the transitional one, taken from GetContentPath's
    /// first argument through the constructor.
    /// </summary>
    internal readonly bool IsPersistLogs;
    public string Locals;


    #region Spreadsheet namespaces

    /// <summary>
    /// Suffix joined to the spreadsheet and drawing prefixes in GetContentPath to form each
    /// dialect's main namespace.
    /// </summary>
    private const string TcpPortEnv = "main";
    /// <summary>
    /// The purl.oclc.org prefixes that follow are the strict texts passed as literals to the
    /// InvalidPointer initializer. The schemas.openxmlformats.org prefixes after them are the
    /// transitional texts passed to PrepareCount.
    /// </summary>
    private const string ShortTypeName = "http://purl.oclc.org/ooxml/spreadsheetml/";
    private const string MAKEREF = "http://purl.oclc.org/ooxml/officeDocument/";
    private const string Ab12Tag = "http://purl.oclc.org/ooxml/drawingml/";
    private const string MonitorEnter = "http://purl.oclc.org/ooxml/officeDocument/";
    private const string LightResource = "http://schemas.openxmlformats.org/spreadsheetml/2006/";
    private const string SkillConfig = "http://schemas.openxmlformats.org/officeDocument/2006/";
    private const string AttributeName = "http://schemas.openxmlformats.org/drawingml/2006/";
    private const string NumRefires = "http://schemas.openxmlformats.org/package/2006/";
    private const string TheLogger = "relationships/officeDocument";
    /// <summary>
    /// Full strict and transitional forms of the officeDocument relationship type; they equal what
    /// GetContentPath stores in StringEqual for the strict and transitional instance respectively.
    /// </summary>
    public const string Replayed = "http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument";
    public const string SessionAware = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
    /// <summary>
    /// Receives this instance's officeDocument relationship type. The other non-constant string
    /// fields in this region are filled the same way, each from the prefix and suffix paired with
    /// it in GetContentPath.
    /// </summary>
    public string StringEqual;
    private const string NotSet = "relationships/sharedStrings";
    public string SetKW;
    private const string Actual = "relationships/styles";
    public string MasTable;
    private const string EachCommitHas = "relationships/sheetMetadata";
    public string RenderContext;
    private const string GetterBuilder = "relationships/externalLinkPath";
    public string StepRanges;
    private const string JsPath = "relationships/image";
    public string FooBar;
    /// <summary>
    /// Hdphoto
    /// </summary>
    public const string NextRoleIndex = "http://schemas.microsoft.com/office/2007/relationships/hdphoto";
    private const string UsersStream = "relationships/theme";

    public string BitwiseOrRole;
    /// <summary>
    /// http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing
    /// </summary>
    public const string PackagingRead = "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing";
    private const string HiddenFrame = "relationships";

    public string ShardRouter;
    /// <summary>
    /// http://schemas.microsoft.com/office/excel/2006/main
    /// </summary>
    public const string Coarseness = "http://schemas.microsoft.com/office/excel/2006/main";
    private const string NormalizePath = "main";

    public string FileFound;
    /// <summary>
    /// Strict and transitional drawing main namespaces, the same texts GetContentPath builds for
    /// FileFound from the drawing prefix plus "main".
    /// </summary>
    internal const string ReadyHandler = "http://purl.oclc.org/ooxml/drawingml/main";
    internal const string WebException = "http://schemas.openxmlformats.org/drawingml/2006/main";
    private const string LineItems = "spreadsheetDrawing";
    public string Warmth;
    public const string REMOVE = "http://schemas.openxmlformats.org/markup-compatibility/2006";
    public const string Classtype = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
    public const string Image884 = "http://schemas.microsoft.com/office/2006/encryption";
    private const string TheParent = "chart";
    public string FinishedTokenQ;
    /// <summary>
    /// Strict and transitional chart namespaces, equal to the two FinishedTokenQ values built from
    /// the drawing prefix plus "chart".
    /// </summary>
    public const string IsInDesignMode = "http://purl.oclc.org/ooxml/drawingml/chart";
    public const string TcpEnvelope = "http://schemas.openxmlformats.org/drawingml/2006/chart";
    private const string StartColumnKey = "chartDrawing";
    public string AskForContent;
    public const string BitwiseAnd = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
    private const string JobStore = "relationships/chartUserShapes";
    public string TotalCommits;
    /// <summary>
    /// Content types of the workbook main part in four forms: plain workbook, macro-enabled
    /// workbook, template and macro-enabled template.
    /// </summary>
    internal const string UsingCounts = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
    internal const string FreePageMap = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
    internal const string OneMillis = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
    internal const string PropertyTable = "application/vnd.ms-excel.template.macroEnabled.main+xml";
    internal const string LineOffset = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
    internal const string OutputMode = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
    private const string GradientOutput = "relationships/connections";
    internal string GlobalAlias;

    internal const string DwReserved1 = "application/xml";
    private const string SetterRole = "relationships/xmlMaps";
    internal string CallGetter;
    internal const string EnvVarKey = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";
    private const string FileSearches = "relationships/queryTable";
    public string SendingLock;
    internal const string InternalCall = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
    internal const string CustomPath = "application/vnd.openxmlformats-officedocument.theme+xml";
    internal const string CommitSettings = "http://schemas.microsoft.com/office/2006/relationships/vbaProject";
    internal const string Strong = "application/vnd.ms-office.vbaProject";
    internal const string Holes = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
    internal const string ChunkEndNumber = "application/vnd.openxmlformats-package.core-properties+xml";
    internal const string CorAppDomain = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
    internal const string Sentinel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp";
    internal const string MaxOrbital = "/xl/ctrlProps/ctrlProp";
    internal const string CoreService = "application/vnd.ms-excel.controlproperties+xml";
    internal const string PreserveSig = "http://purl.org/dc/elements/1.1/";
    internal const string DomainExtended = "http://purl.org/dc/terms/";
    internal const string AcceptName = "http://www.w3.org/2001/XMLSchema-instance";
    /// <summary>
    /// Strict and transitional spellings of the extended-properties suffix; the static initializers
    /// pass the same texts as GetContentPath's last argument.
    /// </summary>
    private const string NoRepeat = "extendedProperties";
    private const string Verisign = "extended-properties";
    internal string ConditionTrue;
    internal const string SessionCount = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
    internal string ResponseID;
    /// <summary>
    /// Suffix of the document-property variant types namespace; unlike most suffixes it is read
    /// from this constant in GetContentPath, giving OrgAdmin.
    /// </summary>
    private const string ViewName = "docPropsVTypes";
    internal string OrgAdmin;
    /// <summary>
    /// Strict and transitional docPropsVTypes namespaces, equal to the two OrgAdmin values.
    /// </summary>
    public const string Insertion = "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes";
    public const string Semantics = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
    /// <summary>
    /// Strict and transitional spellings of the custom-properties suffix, passed as
    /// GetContentPath's CounterHelp argument.
    /// </summary>
    private const string ResolvedEvents = "customProperties";
    private const string WholeDocument = "custom-properties";
    internal string IsHealthy;
    internal const string GraphBaseUrl = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
    internal string HTBOTTOM;
    internal const string Signed = "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes";
    internal const string EmailNotFound = "application/vnd.ms-office.webextensiontaskpanes+xml";
    internal const string BuildRequest = "http://schemas.microsoft.com/office/2011/relationships/webextension";
    internal const string UpdateInterval = "application/vnd.ms-office.webextension+xml";
    private const string TypeMode = "relationships/customXml";
    internal string HasNothing;
    internal const string Basename = "application/xml";
    private const string McNamespace = "relationships/customXmlProps";
    internal string LineCount;
    internal const string AcceptEncoding = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
    private const string CodeRVA = "customXmlDataProps";
    internal string Radius;
    internal const string BtnDown = "item";
    internal const string StopReading = "itemProps";
    internal const string InsertionPoint = "/customXml/item";
    internal const string UniqueColumns = "/customXml/itemProps";
    private const string AdminUser = "customXml";
    internal string BsonValueList;
    /// <summary>
    /// Strict and transitional customXml namespaces, equal to the two BsonValueList values.
    /// </summary>
    public const string LocalMachine = "http://purl.oclc.org/ooxml/officeDocument/customXml";
    public const string SharedKeyLite = "http://schemas.openxmlformats.org/officeDocument/2006/customXml";
    internal const string ObjectType = "http://schemas.microsoft.com/office/2007/relationships/customData";
    internal const string Nearest = "http://schemas.microsoft.com/office/2007/relationships/customDataProps";
    internal const string StreamingData = "application/vnd.ms-excel.customDataProperties+xml";
    internal const string MinColumn = "application/binary";
    internal const string InputVariables = "/xl/printerSettings/printerSettings";
    private const string FnDo10 = "relationships/printerSettings";
    internal string GetOrPost;
    internal const string TypeMemberRole = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";
    internal const string IsScavenged = "/xl/pivotCache/pivotCacheDefinition";
    private const string MotionUtil = "relationships/pivotCacheDefinition";
    internal string Child;
    internal const string TimeRange = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";
    internal const string ModifierMask = "/xl/pivotTables/pivotTable";
    private const string Buckets = "relationships/pivotTable";
    internal string IsOnlyOneWord;
    internal const string ColorConverter = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";
    internal const string Failure = "/xl/slicers/slicer";
    internal const string FnDo5 = "http://schemas.microsoft.com/office/2007/relationships/slicer";
    internal const string DefaultStatus = "application/vnd.ms-excel.slicer+xml";
    internal const string DivideInteger = "http://schemas.microsoft.com/office/drawing/2010/slicer";
    internal const string ErrorCode = "http://schemas.microsoft.com/office/drawing/2012/slicer";
    internal const string Committing = "/xl/slicerCaches/slicerCache";
    internal const string Constructors = "http://schemas.microsoft.com/office/2007/relationships/slicerCache";
    internal const string AccountNumber = "application/vnd.ms-excel.slicerCache+xml";
    internal const string GettingContent = "/xl/timelines/timeline";
    internal const string ResourceUrlBox = "http://schemas.microsoft.com/office/2011/relationships/timeline";
    internal const string TokenLength = "application/vnd.ms-excel.timeline+xml";
    internal const string RaiseEvent = "/xl/timelineCaches/timelineCache";
    internal const string MinDateTime = "http://schemas.microsoft.com/office/2011/relationships/timelineCache";
    internal const string CountLocals = "application/vnd.ms-excel.timelineCache+xml";
    internal string ServerProxy;
    internal const string EnvVar1Key = "/xl/tables/table";
    private const string IsMapReduce = "relationships/table";
    internal string Probing;
    internal const string DarkGoldenrod = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";
    private const string EqualityMask = "relationships/hyperlink";
    internal string RidOfField;
    internal const string UpperCase = "/xl/comments";
    private const string OrderHelper = "relationships/comments";
    internal string FlagSealed;
    internal const string SourceSpec = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";
    internal const string Hruler = "/xl/drawings/";
    private const string DarkColor = "relationships/drawing";
    internal string NativeMD5Hash;
    internal const string Hashing = "application/vnd.openxmlformats-officedocument.drawing+xml";
    internal const string ConfirmYes = "application/vnd.openxmlformats-officedocument.themeManager+xml";
    internal const string Offsets = "/xl/worksheets/";
    private const string SearchPattern = "relationships/worksheet";
    internal string GroupExpansion;
    internal const string ShopContent = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
    internal const string OutputValues = "/xl/macrosheets/";
    internal const string PushCount = "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";
    internal const string NormalizedPath = "application/vnd.ms-excel.macrosheet+xml";
    internal const string ElseExpr = "/xl/macrosheets/";
    internal const string ForceOneLine = "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";
    internal const string LogLevels = "application/vnd.ms-excel.intlmacrosheet+xml";
    internal const string IsHidden = "/xl/dialogsheets/";
    private const string AllowOneLine = "relationships/dialogsheet";
    internal string DefaultConfig;
    internal const string TheInvoker = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";
    internal const string TcpPortDescr = "/xl/chartsheets/";
    private const string Elements = "relationships/chartsheet";
    internal string Deactivated;
    internal const string ILanguage = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";
    private const string Loaded = "relationships/chart";
    internal string FdPrivateScope;
    internal const string Foursquare = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
    internal const string SiteUrl = "/xl/externalLinks/";
    private const string WasSelected = "relationships/externalLink";
    internal string Aspect34;
    internal const string DayMap = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";
    private const string SetColor = "relationships/oleObject";
    internal string BadOtp;
    internal const string ReadOnlyField = "http://schemas.microsoft.com/office/2006/relationships/shapeXml";
    internal const string DebuggerHidden = "http://schemas.microsoft.com/office/2006/relationships/pictureXml";
    internal const string APIKEY = "/userCustomization/customUI.xml";
    internal const string IfKeywordRole = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
    internal const string FubuFacility = "application/xml";
    internal const string Emit1StreamId = "customUI/customUI.xml";
    internal const string Referenced = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
    internal const string Domain = "application/xml";
    private const string Bipart = "relationships/metadata/thumbnail";
    public string UserActivities;
    internal const string StateEquals = "urn:schemas-microsoft-com:vml";
    internal const string Variance = "urn:schemas-microsoft-com:office:office";
    internal const string Inspector = "urn:schemas-microsoft-com:office:excel";
    internal const string SubtractRole = "/xl/drawings/vmlDrawing";
    internal const string RequestedType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
    internal const string ResourceXsd = "application/vnd.openxmlformats-officedocument.vmlDrawing";
    internal const string LogsCmd = "{63B3BB69-23CF-44E3-9099-C40C66FF867C}";
    internal const string PostDecrement = "{BEBA8EAE-BF5A-486C-A8C5-ECC9F3942E4B}";
    internal const string GetOnly = "{96DAC541-7B7A-43D3-8B79-37D633B846F1}";
    internal const string Wrappers = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
    internal const string FnDo11 = "http://schemas.microsoft.com/office/drawing/2010/main";
    internal const string CreatorMaps = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
    internal const string BindingType = "http://schemas.microsoft.com/office/drawing/2012/timeslicer";
    internal const string FeedUrl = "http://schemas.microsoft.com/office/webextensions/webextension/2010/11";
    internal const string OtherCount = "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
    internal const string NiSource = "http://schemas.microsoft.com/office/drawing/2012/chart";
    internal const string Negation = "http://schemas.microsoft.com/office/drawing/2016/SVG/main";
    internal const string FireInstanceId = "/xl/tables/tableSingleCells";
    internal const string Factories = "relationships/tableSingleCells";
    internal string Minimize;
    internal const string MovableRange = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";


    #endregion

    /// <summary>
    /// Builds one dialect's table. BTreeLocations becomes IsPersistLogs. Scheme is the spreadsheet
    /// prefix, BaseCodec the officeDocument prefix, Postal the drawing prefix and SourcePath the
    /// prefix for the thumbnail relationship. CounterHelp and HttpWebRequest are the custom- and
    /// extended-properties suffixes. Each call pairs one built URI with a fixed MyWrapper key, and
    /// both static instances use identical keys in identical order, which is what makes the
    /// cross-table lookups line up.
    /// </summary>
    private static CapturedKind GetContentPath(bool BTreeLocations, string Scheme, string BaseCodec, string Postal, string SourcePath, string CounterHelp, string HttpWebRequest)
    {
        CapturedKind ret = new(BTreeLocations);
        // Locals must be set here, before the later call that reuses it as its input text.
        ShouldRetry(Scheme + TcpPortEnv, ref ret.Locals, ret.DarkRed, ret.NoMatch, MyWrapper.ScrollExtent);
        ShouldRetry(BaseCodec + "relationships/officeDocument", ref ret.StringEqual, ret.DarkRed, ret.NoMatch, MyWrapper.VerbatimBit);
        ShouldRetry(BaseCodec + "relationships/sharedStrings", ref ret.SetKW, ret.DarkRed, ret.NoMatch, MyWrapper.TableJoins);
        ShouldRetry(BaseCodec + "relationships/styles", ref ret.MasTable, ret.DarkRed, ret.NoMatch, MyWrapper.LayoutWidth);
        ShouldRetry(BaseCodec + "relationships/sheetMetadata", ref ret.RenderContext, ret.DarkRed, ret.NoMatch, MyWrapper.MainBox);
        ShouldRetry(BaseCodec + "relationships/externalLinkPath", ref ret.StepRanges, ret.DarkRed, ret.NoMatch, MyWrapper.Oldest2);
        ShouldRetry(BaseCodec + "relationships/image", ref ret.FooBar, ret.DarkRed, ret.NoMatch, MyWrapper.WordCharacter);
        ShouldRetry(BaseCodec + "relationships/theme", ref ret.BitwiseOrRole, ret.DarkRed, ret.NoMatch, MyWrapper.Sha1Secret);
        ShouldRetry(BaseCodec + "relationships", ref ret.ShardRouter, ret.DarkRed, ret.NoMatch, MyWrapper.Thrown);
        // Entries built on the drawing prefix: the main, spreadsheetDrawing, chart and
        // chartDrawing namespaces.
        ShouldRetry(Postal + TcpPortEnv, ref ret.FileFound, ret.DarkRed, ret.NoMatch, MyWrapper.ParseError);
        ShouldRetry(Postal + "spreadsheetDrawing", ref ret.Warmth, ret.DarkRed, ret.NoMatch, MyWrapper.ErrorException);
        ShouldRetry(Postal + "chart", ref ret.FinishedTokenQ, ret.DarkRed, ret.NoMatch, MyWrapper.ReadOnlyS);
        ShouldRetry(Postal + "chartDrawing", ref ret.AskForContent, ret.DarkRed, ret.NoMatch, MyWrapper.RpElement);
        ShouldRetry(BaseCodec + "relationships/chartUserShapes", ref ret.TotalCommits, ret.DarkRed, ret.NoMatch, MyWrapper.CommandApprove);
        ShouldRetry(BaseCodec + "relationships/connections", ref ret.GlobalAlias, ret.DarkRed, ret.NoMatch, MyWrapper.ListenPrefixes);
        ShouldRetry(BaseCodec + "relationships/xmlMaps", ref ret.CallGetter, ret.DarkRed, ret.NoMatch, MyWrapper.TheHash);
        ShouldRetry(BaseCodec + "relationships/queryTable", ref ret.SendingLock, ret.DarkRed, ret.NoMatch, MyWrapper.SpySettings);
        // Extended properties take two entries: the namespace and the relationship type. Strict
        // gives .../officeDocument/extendedProperties and
        // .../officeDocument/relationships/extendedProperties. Transitional gives
        // .../officeDocument/2006/extended-properties and
        // .../officeDocument/2006/relationships/extended-properties.
        ShouldRetry(BaseCodec + HttpWebRequest, ref ret.ResponseID, ret.DarkRed, ret.NoMatch, MyWrapper.ErrorsField);
        ShouldRetry(BaseCodec + "relationships/" + HttpWebRequest, ref ret.ConditionTrue, ret.DarkRed, ret.NoMatch, MyWrapper.IntField4);
        ShouldRetry(BaseCodec + ViewName, ref ret.OrgAdmin, ret.DarkRed, ret.NoMatch, MyWrapper.BlockWriter);
        ShouldRetry(BaseCodec + CounterHelp, ref ret.HTBOTTOM, ret.DarkRed, ret.NoMatch, MyWrapper.IsSending);
        ShouldRetry(BaseCodec + "relationships/" + CounterHelp, ref ret.IsHealthy, ret.DarkRed, ret.NoMatch, MyWrapper.Schemas);
        ShouldRetry(BaseCodec + "relationships/customXml", ref ret.HasNothing, ret.DarkRed, ret.NoMatch, MyWrapper.FloorTypeName);
        ShouldRetry(BaseCodec + "relationships/customXmlProps", ref ret.LineCount, ret.DarkRed, ret.NoMatch, MyWrapper.Typearg);
        ShouldRetry(BaseCodec + "customXmlDataProps", ref ret.Radius, ret.DarkRed, ret.NoMatch, MyWrapper.RequestTimeout);
        ShouldRetry(BaseCodec + "customXml", ref ret.BsonValueList, ret.DarkRed, ret.NoMatch, MyWrapper.SizeOfRawData);
        ShouldRetry(BaseCodec + "relationships/printerSettings", ref ret.GetOrPost, ret.DarkRed, ret.NoMatch, MyWrapper.ItemsAdded);
        ShouldRetry(BaseCodec + "relationships/pivotCacheDefinition", ref ret.Child, ret.DarkRed, ret.NoMatch, MyWrapper.EncodingLookup);
        ShouldRetry(BaseCodec + "relationships/pivotTable", ref ret.IsOnlyOneWord, ret.DarkRed, ret.NoMatch, MyWrapper.TimerDisabled);
        // Registers the spreadsheet main namespace a second time under another key. The dictionary
        // indexer replaces the earlier entry, so looking up that text now yields this key. Both
        // array slots hold the same string, so translation still returns the other dialect's main
        // namespace.
        ShouldRetry(ret.Locals, ref ret.ServerProxy, ret.DarkRed, ret.NoMatch, MyWrapper.NewPosition);
        ShouldRetry(BaseCodec + "relationships/table", ref ret.Probing, ret.DarkRed, ret.NoMatch, MyWrapper.Canonicalizer);
        ShouldRetry(BaseCodec + "relationships/hyperlink", ref ret.RidOfField, ret.DarkRed, ret.NoMatch, MyWrapper.Granted);
        ShouldRetry(BaseCodec + "relationships/comments", ref ret.FlagSealed, ret.DarkRed, ret.NoMatch, MyWrapper.BindingInits);
        ShouldRetry(BaseCodec + "relationships/drawing", ref ret.NativeMD5Hash, ret.DarkRed, ret.NoMatch, MyWrapper.HeightPattern);
        ShouldRetry(BaseCodec + "relationships/worksheet", ref ret.GroupExpansion, ret.DarkRed, ret.NoMatch, MyWrapper.EmptyObjects);
        ShouldRetry(BaseCodec + "relationships/dialogsheet", ref ret.DefaultConfig, ret.DarkRed, ret.NoMatch, MyWrapper.NotCachedReads);
        ShouldRetry(BaseCodec + "relationships/chartsheet", ref ret.Deactivated, ret.DarkRed, ret.NoMatch, MyWrapper.ResponseBody);
        ShouldRetry(BaseCodec + "relationships/chart", ref ret.FdPrivateScope, ret.DarkRed, ret.NoMatch, MyWrapper.BuildinEvents);
        ShouldRetry(BaseCodec + "relationships/externalLink", ref ret.Aspect34, ret.DarkRed, ret.NoMatch, MyWrapper.CurrentLM);
        ShouldRetry(BaseCodec + "relationships/oleObject", ref ret.BadOtp, ret.DarkRed, ret.NoMatch, MyWrapper.DeleteName);
        ShouldRetry(SourcePath + "relationships/metadata/thumbnail", ref ret.UserActivities, ret.DarkRed, ret.NoMatch, MyWrapper.Checkpoints);
        ShouldRetry(BaseCodec + "relationships/tableSingleCells", ref ret.Minimize, ret.DarkRed, ret.NoMatch, MyWrapper.ReadDirection);
        return ret;
    }

    /// <summary>
    /// Records one entry three ways: into the caller's field through the ref parameter, into the
    /// dictionary from text to key, and into the array slot numbered by the key. A repeated text
    /// replaces the earlier key in the dictionary instead of throwing. A key whose integer value is
    /// 43 or more makes the array store throw IndexOutOfRangeException.
    /// </summary>
    private static void ShouldRetry(string InsertSQL, ref string VersionMajor, Dictionary<string, MyWrapper> WithException, string[] SelectionBrush, MyWrapper IconForeground)
    {
        VersionMajor = InsertSQL;
        WithException[VersionMajor] = IconForeground;
        SelectionBrush[(int)IconForeground] = VersionMajor;
    }

    /// <summary>
    /// Fixed relative part names in the package, each starting with "/"; unlike the tables they do
    /// not vary by dialect.
    /// </summary>
    internal static readonly Uri Frozen = new("/xl/workbook.xml", UriKind.Relative);

    internal static readonly Uri LetKeywordRole = new("/xl/sharedStrings.xml", UriKind.Relative);
    internal static readonly Uri BindingParser = new("/xl/connections.xml", UriKind.Relative);
    internal static readonly Uri Translations = new("/xl/xmlMaps.xml", UriKind.Relative);
    internal static readonly Uri CommandTexts = new("/xl/queryTables/queryTable", UriKind.Relative);
    /// <summary>
    /// Held as a plain string rather than a Uri, and only in its transitional form.
    /// </summary>
    internal static readonly string BadXri = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/powerPivotData";
    internal static readonly Uri LoadedTriggers = new("/xl/styles.xml", UriKind.Relative);
    internal static readonly Uri VariantBool = new("/xl/theme/theme1.xml", UriKind.Relative);
    /// <summary>
    /// Same file name as the previous field, but under /theme instead of /xl.
    /// </summary>
    internal static readonly Uri TenantTypeName = new("/theme/theme/theme1.xml", UriKind.Relative);
    internal static readonly Uri TheEncoders = new("/xl/vbaProject.bin", UriKind.Relative);
    internal static readonly Uri HashHandle = new("/docProps/core.xml", UriKind.Relative);
    internal static readonly Uri LogStream = new("/docProps/app.xml", UriKind.Relative);
    internal static readonly Uri Ldsfld = new("/docProps/custom.xml", UriKind.Relative);
    internal static readonly Uri Magenta = new("/theme/theme/themeManager.xml", UriKind.Relative);

    /// <summary>
    /// Strict table. Static initializers run in text order, so it is built after the Uri fields and
    /// before PrepareCount, and both lookup methods below need both tables.
    /// </summary>
    private static readonly CapturedKind InvalidPointer = GetContentPath(true, "http://purl.oclc.org/ooxml/spreadsheetml/", "http://purl.oclc.org/ooxml/officeDocument/", "http://purl.oclc.org/ooxml/drawingml/", "http://purl.oclc.org/ooxml/officeDocument/", "customProperties", "extendedProperties");

    /// <summary>
    /// Transitional table, built with the same key sequence as the strict one.
    /// </summary>
    private static readonly CapturedKind PrepareCount = GetContentPath(false, "http://schemas.openxmlformats.org/spreadsheetml/2006/", "http://schemas.openxmlformats.org/officeDocument/2006/", "http://schemas.openxmlformats.org/drawingml/2006/", "http://schemas.openxmlformats.org/package/2006/", "custom-properties", "extended-properties");

    /// <summary>
    /// Maps each URI text of this instance to its key; written only through ShouldRetry while
    /// GetContentPath builds the instance.
    /// </summary>
    private readonly Dictionary<string, MyWrapper> DarkRed = [];
    /// <summary>
    /// One slot per key value, 43 in all. GetContentPath makes 42 calls, so at least one slot stays
    /// null, yet every key present in either dictionary has its slot filled in both arrays.
    /// </summary>
    private readonly string[] NoMatch = new string[43];

    /// <summary>
    /// Sets only the dialect flag; the URI fields, dictionary and array are filled afterwards by
    /// GetContentPath.
    /// </summary>
    public CapturedKind(bool OutputProp)
    {
        IsPersistLogs = OutputProp;
    }

    /// <summary>
    /// Returns the strict table for true and the transitional table for false; both are shared
    /// static instances, so every call with the same flag gets the same object.
    /// </summary>
    internal static CapturedKind LookupMethod(bool OAuthAuthText)
    {
        return OAuthAuthText ? InvalidPointer : PrepareCount;
    }

    internal static string ReadXmlIdent(string IsReadonly)
    {
        // Unknown texts, including strict ones, give an empty string rather than an exception; a
        // null argument makes TryGetValue throw ArgumentNullException.
        if (!PrepareCount.DarkRed.TryGetValue(IsReadonly, out MyWrapper MathOperation)) return "";
        return InvalidPointer.NoMatch[(int)MathOperation];
    }

    internal static string NoEndComment(string TopLeftPoint)
    {
        // Texts missing from the strict table, including transitional ones, return an empty
        // string.
        if (!InvalidPointer.DarkRed.TryGetValue(TopLeftPoint, out MyWrapper MathOperation)) return "";
        return PrepareCount.NoMatch[(int)MathOperation];
    }
}
