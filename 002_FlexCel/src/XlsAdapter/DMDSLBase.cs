/*
 * Holds the Open XML vocabulary that spreadsheet package code needs: part paths, content types,
 * relationship types and XML namespaces, kept as constants and static URIs. Names that come in two
 * spellings are built twice when the type initializes, once over purl.oclc.org bases and once over
 * schemas.openxmlformats.org bases, into two shared instances. SwitchChunk joins a base with a
 * suffix for each name, stores the result in an instance field, and records it both in a
 * string-to-CustomCodec dictionary and in an array indexed by that CustomCodec value.
 * SetCredentials picks one instance by a flag. SetMaxDistance and DoCommute translate a name from
 * one family to the other by looking it up in one instance's dictionary and reading the other
 * instance's array at the same CustomCodec slot.
 */
using System.Collections.Generic;


using System;

namespace FlexCel.XlsAdapter
{
    internal class DMDSLBase 
	{
		#region Blocks
        /// <summary>
        /// Set once by the constructor. It is true only on the instance built over the
        /// purl.oclc.org bases, so code holding an instance can tell which family its strings
        /// belong to.
        /// </summary>
        internal readonly bool AddToDo;
        /// <summary>
        /// Maps each full name string built by SwitchChunk to its CustomCodec tag. Keys use the
        /// default ordinal, case-sensitive string comparer, so a name that differs only in case or
        /// by a trailing slash is not found.
        /// </summary>
        private  readonly Dictionary<string,CustomCodec> CalendarAPI = new Dictionary<string,CustomCodec>(); 
        /// <summary>
        /// Reverse of CalendarAPI, indexed by the integer value of a CustomCodec. It has 43 slots,
        /// so a tag of 43 or more passed to AddDevice throws IndexOutOfRangeException. Slots that
        /// no AddDevice call fills stay null.
        /// </summary>
        private  readonly string[] ArgType = new string[43];

        /// <summary>
        /// Builds one instance of the name table from six family-specific pieces. FinalValue is the
        /// spreadsheetml base, Quoting the officeDocument base, EndRegex the drawingml base and
        /// ReaderId the base for the thumbnail relationship. JsonResponses and MojeIme are the
        /// custom and extended properties suffixes, which each family spells differently. Every
        /// other suffix is a constant shared by both calls, so the two instances differ only where
        /// these arguments differ.
        /// </summary>
        private static DMDSLBase SwitchChunk(bool TriggerFlags, string FinalValue, string Quoting, string EndRegex, 
            string ReaderId, string JsonResponses, string MojeIme)
        {
            var result = new DMDSLBase(TriggerFlags);

            AddDevice(FinalValue + PInvokeMethod, out result.MasTable, result.CalendarAPI, result.ArgType, CustomCodec.IdMaxLengh);
            AddDevice(Quoting + SharedPrefix, out result.GotoRemoval2, result.CalendarAPI, result.ArgType, CustomCodec.ExternalIpCmd);
            AddDevice(Quoting + LatestElement, out result.TestCase, result.CalendarAPI, result.ArgType, CustomCodec.UserEventType);
            AddDevice(Quoting + WindCnt, out result.PendingEvents, result.CalendarAPI, result.ArgType, CustomCodec.MemberContext);
            AddDevice(Quoting + TxtUsername, out result.Offline, result.CalendarAPI, result.ArgType, CustomCodec.HscalespinBlue);
            AddDevice(Quoting + PrefixText, out result.LBracket, result.CalendarAPI, result.ArgType, CustomCodec.PlusAssign);
            AddDevice(Quoting + UnitTest, out result.GetActiveRoute, result.CalendarAPI, result.ArgType, CustomCodec.Waiters);
            AddDevice(Quoting + Startsym, out result.BloggerTab, result.CalendarAPI, result.ArgType, CustomCodec.VerMinor);
            AddDevice(Quoting + ClearAll, out result.GraphBaseUrl, result.CalendarAPI, result.ArgType, CustomCodec.Coefficient);
            AddDevice(EndRegex + PInvokeMethod, out result.Sub2ProperName, result.CalendarAPI, result.ArgType, CustomCodec.SumFlushDelay);
            AddDevice(EndRegex + AnyCPU, out result.Permission, result.CalendarAPI, result.ArgType, CustomCodec.CharSetAnsi);
            AddDevice(EndRegex + NameLabel, out result.Newtable, result.CalendarAPI, result.ArgType, CustomCodec.LeafFlag);
            AddDevice(EndRegex + DefaultHeight, out result.Blogger, result.CalendarAPI, result.ArgType, CustomCodec.DummyThis);
            AddDevice(Quoting + TagList, out result.TheLogs, result.CalendarAPI, result.ArgType, CustomCodec.Users);
            AddDevice(Quoting + ForceDescr, out result.UserToken, result.CalendarAPI, result.ArgType, CustomCodec.QasmLog);
            AddDevice(Quoting + UnaryMinus, out result.ArgListAccess, result.CalendarAPI, result.ArgType, CustomCodec.IsCaretInside);
            AddDevice(Quoting + SymReader, out result.AllStatistics, result.CalendarAPI, result.ArgType, CustomCodec.CurrentResult);
            AddDevice(Quoting + MojeIme, out result.StatIndex, result.CalendarAPI, result.ArgType, CustomCodec.HashProv);
            AddDevice(Quoting + "relationships/" + MojeIme, out result.FdSpecialName, result.CalendarAPI, result.ArgType, CustomCodec.RevisionNumber);
            AddDevice(Quoting + DivideRole, out result.OnStopped, result.CalendarAPI, result.ArgType, CustomCodec.OldPosition);
            // Custom properties follow the same pattern: this call gives the namespace and the
            // next gives the relationship type, with the suffix "customProperties" or
            // "custom-properties" depending on the family.
            AddDevice(Quoting + JsonResponses, out result.ExpandedSQL, result.CalendarAPI, result.ArgType, CustomCodec.ConfirmCreate);
            AddDevice(Quoting + "relationships/" + JsonResponses, out result.FakeDnsIpsCmd, result.CalendarAPI, result.ArgType, CustomCodec.FloatRect);
            AddDevice(Quoting + SeqRange1, out result.UseMetadata, result.CalendarAPI, result.ArgType, CustomCodec.CurPos);
            AddDevice(Quoting + Restrictions, out result.PreReplica, result.CalendarAPI, result.ArgType, CustomCodec.OPUriSsl);
            AddDevice(Quoting + GenericParam, out result.SecondPage, result.CalendarAPI, result.ArgType, CustomCodec.TrialsCount);
            AddDevice(Quoting + AsKeywordRole, out result.IsShadowing, result.CalendarAPI, result.ArgType, CustomCodec.BitwiseMask);
            AddDevice(Quoting + IncludeLinks, out result.MarkerType, result.CalendarAPI, result.ArgType, CustomCodec.BehaviorIds);
            AddDevice(Quoting + AstNamespaces, out result.MockModule3, result.CalendarAPI, result.ArgType, CustomCodec.StatePressed);
            AddDevice(Quoting + BlacklistHosts, out result.MockDatabase, result.CalendarAPI, result.ArgType, CustomCodec.INDEXED);
            // Reuses the spreadsheetml main string set above as its key. IsOptional therefore
            // holds the same text as MasTable, and the dictionary entry for that string is
            // overwritten to map to ServerName, while both the IdMaxLengh and ServerName array
            // slots keep the string. Translation stays consistent because in both instances those
            // two slots hold that family's main namespace.
            AddDevice(result.MasTable, out result.IsOptional, result.CalendarAPI, result.ArgType, CustomCodec.ServerName);
            AddDevice(Quoting + BuiltInEmail, out result.GenericRead, result.CalendarAPI, result.ArgType, CustomCodec.Layers);
            AddDevice(Quoting + TopicClient, out result.Vbaseoff, result.CalendarAPI, result.ArgType, CustomCodec.Libexec);
            AddDevice(Quoting + VarArg, out result.BlinkTimer, result.CalendarAPI, result.ArgType, CustomCodec.IsChecked);
            AddDevice(Quoting + ColumnJobGroup, out result.ResultFoo, result.CalendarAPI, result.ArgType, CustomCodec.IsDelete);
            AddDevice(Quoting + BarWaiter, out result.HtmlFeedCodec, result.CalendarAPI, result.ArgType, CustomCodec.RootScope);
            AddDevice(Quoting + Tparams, out result.NullObject, result.CalendarAPI, result.ArgType, CustomCodec.StateAcquired);
            AddDevice(Quoting + UrlTemplate, out result.PostIncrement, result.CalendarAPI, result.ArgType, CustomCodec.FlagOff);
            AddDevice(Quoting + PostButton, out result.WithoutSource, result.CalendarAPI, result.ArgType, CustomCodec.Outgoing);
            AddDevice(Quoting + FILECHKSMS, out result.OpenType, result.CalendarAPI, result.ArgType, CustomCodec.XmlModeStack);
            AddDevice(Quoting + Eventbox, out result.Optimize, result.CalendarAPI, result.ArgType, CustomCodec.EQUALS);
            AddDevice(ReaderId + TestSubject, out result.ErrorShown, result.CalendarAPI, result.ArgType, CustomCodec.UserLocale);
            AddDevice(Quoting + InitCollection, out result.UnknownBang, result.CalendarAPI, result.ArgType, CustomCodec.HscalespinRed);

            return result;
        }

        /// <summary>
        /// Registers one name. It assigns the name to the caller's field through the out parameter
        /// and records it both ways: string to tag in the dictionary, tag to string in the array. A
        /// repeated string replaces the earlier tag in the dictionary, and a repeated tag replaces
        /// the earlier string in the array.
        /// </summary>
        private static void AddDevice(string RecurringId, out string InitialCatalog, Dictionary<string, CustomCodec> MeetingInfo,
            string[] Oridinal, CustomCodec LineTerminator)
        {
            InitialCatalog = RecurringId;

            // Uses the indexer rather than Add, so a duplicate key overwrites the earlier entry
            // instead of throwing ArgumentException.
            MeetingInfo[InitialCatalog] = LineTerminator;
            Oridinal[(int) LineTerminator] = InitialCatalog;
        }

        /// <summary>
        /// Relative Uri objects for fixed part names inside the package. As static readonly fields
        /// they are created once for the type and shared by every caller.
        /// </summary>
        internal static  readonly Uri DefSym = new Uri("/xl/workbook.xml", UriKind.Relative);
		internal static  readonly Uri IDENTIFIER = new Uri("/xl/sharedStrings.xml", UriKind.Relative);
		internal static  readonly Uri ElementMap = new Uri("/xl/connections.xml", UriKind.Relative);
		internal static  readonly Uri SpeechRegion = new Uri("/xl/xmlMaps.xml", UriKind.Relative);
		/// <summary>
		/// Has no ".xml" extension, so it is a part name prefix rather than a full part name.
		/// </summary>
		internal static  readonly Uri AdalCachePaths = new Uri("/xl/queryTables/queryTable", UriKind.Relative);
		/// <summary>
		/// Only the schemas.openxmlformats.org spelling of this relationship type exists here. It
		/// is not entered into either instance's tables, so SetMaxDistance and DoCommute return ""
		/// for it.
		/// </summary>
		internal static  readonly string CurBufPages = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/powerPivotData";
        /// <summary>
        /// Static initializers run in textual order, but SwitchChunk reads only const strings,
        /// which are compile-time values. This call therefore does not depend on the fields
        /// declared below it. The arguments are the purl.oclc.org spreadsheetml, officeDocument and
        /// drawingml bases, the officeDocument base again for the thumbnail, and the camel-cased
        /// property suffixes.
        /// </summary>
        private static readonly DMDSLBase OctalInteger = SwitchChunk(true, SomeList, BlobIndex, SetQuota, InternalId, LoopContinue, ChunkEdge);
        /// <summary>
        /// Same layout over schemas.openxmlformats.org bases, with the package base for the
        /// thumbnail relationship and the hyphenated property suffixes.
        /// </summary>
        private static readonly DMDSLBase HTBOTTOMRIGHT = SwitchChunk(false, SpacesRegex, ReturnVariable, TwoFactorSms, JobgroupField, ContentControl, AwaitData);
        internal static  readonly Uri XmlMetadata2 = new Uri("/xl/styles.xml", UriKind.Relative);
        internal static  readonly Uri TimeDateStamp = new Uri("/xl/theme/theme1.xml",  UriKind.Relative);
        internal static  readonly Uri Local = new Uri("/theme/theme/theme1.xml", UriKind.Relative);
        internal static  readonly Uri OPERATOR = new Uri("/xl/vbaProject.bin", UriKind.Relative);
        
        //DocProps
        internal static  readonly Uri Collapsed = new Uri("/docProps/core.xml", UriKind.Relative);
        internal static  readonly Uri Consumers = new Uri("/docProps/app.xml", UriKind.Relative);
        internal static  readonly Uri ConfigItems = new Uri("/docProps/custom.xml", UriKind.Relative);

        internal static  readonly Uri Shards = new Uri("/theme/theme/themeManager.xml", UriKind.Relative);
		#endregion 

        #region Table
        /// <summary>
        /// Same text as BlobIndex. The purl.oclc.org instance passes it as ReaderId, so its
        /// thumbnail relationship lives under officeDocument.
        /// </summary>
        private const string InternalId = "http://purl.oclc.org/ooxml/officeDocument/";
        /// <summary>
        /// Suffix appended to both the spreadsheetml and the drawingml bases to form their main
        /// namespaces.
        /// </summary>
        private const string PInvokeMethod = "main";

        /// <summary>
        /// Public name fields like this one are assigned only through the out parameter of
        /// AddDevice during SwitchChunk, and each holds the full string for its instance's family.
        /// </summary>
        public string MasTable;

        /// <summary>
        /// The purl.oclc.org bases end in a slash and carry no year, while the
        /// schemas.openxmlformats.org bases carry a "2006/" segment. Every suffix relies on the
        /// base already ending in a slash.
        /// </summary>
        private const string SomeList = "http://purl.oclc.org/ooxml/spreadsheetml/";
        private const string BlobIndex = "http://purl.oclc.org/ooxml/officeDocument/";
        private const string SetQuota = "http://purl.oclc.org/ooxml/drawingml/";
        private const string LatestElement = "relationships/sharedStrings";
        private const string SpacesRegex = "http://schemas.openxmlformats.org/spreadsheetml/2006/";

        private const string ReturnVariable = "http://schemas.openxmlformats.org/officeDocument/2006/";
        private const string TwoFactorSms = "http://schemas.openxmlformats.org/drawingml/2006/";
        private const string WindCnt = "relationships/styles";
        private const string JobgroupField = "http://schemas.openxmlformats.org/package/2006/";

        private const string SharedPrefix = "relationships/officeDocument";
        /// <summary>
        /// Literal forms of the two strings SwitchChunk stores in GotoRemoval2, usable without
        /// choosing an instance. A change to BlobIndex, ReturnVariable or SharedPrefix must be
        /// mirrored here to keep them equal.
        /// </summary>
        public const string Breakpoints = "http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument";
        public const string ErrorMode = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        public string GotoRemoval2;
        public string TestCase;
        public string PendingEvents;
        private const string TxtUsername = "relationships/sheetMetadata";
        public string Offline;
        private const string PrefixText = "relationships/externalLinkPath";
        public string LBracket;
        private const string UnitTest = "relationships/image";

        public string GetActiveRoute;
        /// <summary>
        /// Not built per family, so this string is the same whichever instance is in use.
        /// </summary>
        public const string CastPattern = "http://schemas.microsoft.com/office/2007/relationships/hdphoto";
        private const string Startsym = "relationships/theme";
        public string BloggerTab;

        public const string ModalPrompt =
            "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing";
        
        private const string ClearAll = "relationships";
        public string GraphBaseUrl;
        public const string ClsCompliant = "http://schemas.microsoft.com/office/excel/2006/main";
        private const string HalfAutomatic = "main";
        public string Sub2ProperName;

        /// <summary>
        /// Equal to Sub2ProperName in the purl.oclc.org instance; FdAssembly below equals it in the
        /// schemas.openxmlformats.org instance.
        /// </summary>
        internal const string TagsReadOnly = "http://purl.oclc.org/ooxml/drawingml/main";
        internal const string FdAssembly = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string AnyCPU = "spreadsheetDrawing";
        public string Permission;

        public const string FnDo7 = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        public const string ParentModels = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
        public const string AddFlag = "http://schemas.microsoft.com/office/2006/encryption";
        private const string NameLabel = "chart";
        public string Newtable;

        /// <summary>
        /// Equal to Newtable in the purl.oclc.org instance (drawingml base plus "chart");
        /// ScrollStart below is the other family's value.
        /// </summary>
        public const string JsonData = "http://purl.oclc.org/ooxml/drawingml/chart";
        public const string ScrollStart = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private const string DefaultHeight = "chartDrawing";
        public string Blogger;

        /// <summary>
        /// The pieces joined with + are constants, so they form one string at compile time:
        /// "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml".
        /// </summary>
        public const string RetryContent = "application/vnd.openxmlformats-officedocument."
                                           + "drawingml.chartshapes+xml";
        private const string TagList = "relationships/chartUserShapes";
        public string TheLogs;

        /// <summary>
        /// Content types do not differ between the two families, so they are plain constants rather
        /// than per-instance fields.
        /// </summary>
        internal const string TreeNodes = "application/vnd.openxmlformats-officedocument.sp"
                                           + "readsheetml.sheet.main+xml";
        internal const string UploadDate = "application/vnd.ms-excel.sheet.macroEnabled.main"
                                            + "+xml";
        internal const string ShowWrites = "application/vnd.openxmlformats-officedocument."
                                            + "spreadsheetml.template.main+xml";
        internal const string HalfEven = "application/vnd.ms-excel.template.macroEnabled."
                                          + "main+xml";
        internal const string LetSym = "application/vnd.openxmlformats-officedocument.spread"
                                        + "sheetml.sharedStrings+xml";

        internal const string BorderFrame = "application/vnd.openxmlformats-officedocument"
                                            + ".spreadsheetml.connections+xml";
        private const string ForceDescr = "relationships/connections";
        internal string UserToken;
        
        internal const string PINNED = "application/xml";
        private const string UnaryMinus = "relationships/xmlMaps";

        internal string ArgListAccess;

        internal const string RaiseException = "application/vnd.openxmlformats-officedocument.s"
                                                + "preadsheetml.queryTable+xml";
        private const string SymReader = "relationships/queryTable";
        public string AllStatistics;

        internal const string Cuisine = "application/vnd.openxmlformats-officedocument"
                                         + ".spreadsheetml.styles+xml";

        internal const string PageBlobSize = "application/vnd.openxmlformats-office"
                                              + "document.theme+xml";
        internal const string LastTag =
            "http://schemas.microsoft.com/office/2006/relationships/vbaProject";

        internal const string RedChannel = "application/vnd.ms-office.vbaProject";
        /// <summary>
        /// Full relationship type for core properties. It sits under the package base and is not
        /// built by SwitchChunk, so it is the same for both instances.
        /// </summary>
        internal const string CatchBlocks = "http://schemas.openxmlformats.org/package/2006/"
                                             + "relationships/metadata/core-properties";
        internal const string Linear = "application/vnd.open"
                                        + "xmlformats-package.core-properties+xml";
        internal const string Ptrtype = "http://schemas.openxmlformats.org/package/2006/"
                                         + "metadata/core-properties";
        internal const string ViewPath = "http://schemas.openxmlformats.org/officeDocument"
                                          + "/2006/relationships/ctrlProp";
        /// <summary>
        /// A part name prefix with no index or extension.
        /// </summary>
        internal const string RequireSuccess = "/xl/ctrlProps/ctrlProp";
        internal const string DeletejobField = "application/vnd.ms-excel.controlproperties+xml";

        internal const string OrderReference = "http://purl.org/dc/elements/1.1/";
        internal const string BlobElement = "http://purl.org/dc/terms/";
        internal const string Child2 = "http://www.w3.org/2001/XMLSchema-instance";

        //XSTYLE_EXT_PROPERTIES
        private const string ChunkEdge = "extendedProperties";
        /// <summary>
        /// The hyphenated extended properties suffix, passed as MojeIme to the
        /// schemas.openxmlformats.org instance; ChunkEdge above is passed to the other.
        /// </summary>
        private const string AwaitData = "extended-properties";
        internal string FdSpecialName;

        internal const string PosixSemantics = "applicat"
                                               + "ion/vnd.openxmlformats-officedocument.extended-properties+xml";
        internal string StatIndex;
        
        private const string DivideRole = "docPropsVTypes";
        internal string OnStopped;

        /// <summary>
        /// Equal to OnStopped in the purl.oclc.org instance; HoverLogic is the value in the other
        /// instance.
        /// </summary>
        public const string TextConvert = "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes";
        public const string HoverLogic = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";

        //XSTYLE_CUSTOM_PROPERTIES
        private const string LoopContinue = "customProperties";
        /// <summary>
        /// The hyphenated custom properties suffix, passed as JsonResponses to the
        /// schemas.openxmlformats.org instance; LoopContinue goes to the other.
        /// </summary>
        private const string ContentControl = "custom-properties";
        internal string FakeDnsIpsCmd;
        internal const string CntThreads = "application/vnd.openxmlformats-officedocument.cust"
                                            + "om-properties+xml";

        internal string ExpandedSQL;

        internal const string AsymmetricKey =
            "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes";

        internal const string RootPath = "application/vnd.ms-office.webextensiontaskpanes+xml";

        internal const string GoChain =
            "http://schemas.microsoft.com/office/2011/relationships/webextension";

        internal const string MouseData = "application/vnd.ms-office.webextension+xml";
        private const string SeqRange1 = "relationships/customXml";

        internal string UseMetadata;

        internal const string ValidPassword = "application/xml";
        private const string Restrictions = "relationships/customXmlProps";

        internal string PreReplica;

        internal const string Minutes = "application/vnd.openxmlformats-officedocument.custom"
                                         + "XmlProperties+xml";
        private const string GenericParam = "customXmlDataProps";

        internal string SecondPage;

        internal const string DocA2 = "item";
        internal const string Unlocked = "itemProps";
        /// <summary>
        /// Part name prefixes with no index or extension, matching the short forms DocA2 and
        /// Unlocked above.
        /// </summary>
        internal const string Analysis = "/customXml/item";
        internal const string LastWord = "/customXml/itemProps";
        private const string AsKeywordRole = "customXml";

        internal string IsShadowing;

        /// <summary>
        /// Equal to IsShadowing in the purl.oclc.org instance; StandAloneSig is the value in the
        /// other instance.
        /// </summary>
        public const string TypeCache = "http://purl.oclc.org/ooxml/officeDocument/customXml";
        public const string StandAloneSig =
            "http://schemas.openxmlformats.org/officeDocument/2006/customXml";

        internal const string OutlookTaskUrl =
            "http://schemas.microsoft.com/office/2007/relationships/customData";

        internal const string Captures = "http://schemas.microsoft.com/office/2007/relationships/customDataProps";
        
        internal const string Behavior = "application/vnd.ms-excel.customDataProperties+xml";
        internal const string DataSet = "application/binary";

        internal const string Readers = "/xl/printerSettings/printerSettings";
        private const string IncludeLinks = "relationships/printerSettings";

        internal string MarkerType;

        internal const string Progress = "application/vnd.openxmlformats-officedocument.spread"
                                          + "sheetml.printerSettings";

        internal const string Semantics = "/xl/pivotCache/pivotCacheDefinition";
        private const string AstNamespaces = "relationships/pivotCacheDefinition";

        internal string MockModule3;

        internal const string BlendColor = "application/vnd.openxmlformats-officedocument.spread"
                                            + "sheetml.pivotCacheDefinition+xml";

        internal const string TextWithId = "/xl/pivotTables/pivotTable";
        private const string BlacklistHosts = "relationships/pivotTable";
        internal string MockDatabase;
        internal const string ProxyModule = "application/vnd.openxmlformats-officedocument.sp"
                                              + "readsheetml.pivotTable+xml";


        internal const string CalendarCache = "/xl/slicers/slicer";
        internal const string MediaElement = "http://schemas.microsoft.com/office/2007/re"
                                             + "lationships/slicer";
        internal const string HaveLocation = "application/vnd.ms-excel.slicer+xml";
        internal const string AlphaOnly =
            "http://schemas.microsoft.com/office/drawing/2010/slicer";
        internal const string StatePlayback =
            "http://schemas.microsoft.com/office/drawing/2012/slicer";

        internal const string GitPath = "/xl/slicerCaches/slicerCache";
        internal const string BindingMap =
            "http://schemas.microsoft.com/office/2007/relationships/slicerCache";
        internal const string ChunkFile =
            "application/vnd.ms-excel.slicerCache+xml";

        internal const string Catalog = "/xl/timelines/timeline";

        internal const string MdFamORAssem =
            "http://schemas.microsoft.com/office/2011/relationships/timeline";

        internal const string TheObjectDef =
            "application/vnd.ms-excel.timeline+xml";

        internal const string QueueStats = "/xl/timelineCaches/timelineCache";

        internal const string IsDisposed =
            "http://schemas.microsoft.com/office/2011/relationships/timelineCache";

        internal const string ReceiveBuffer =
            "application/vnd.ms-excel.timelineCache+xml";
        
        /// <summary>
        /// Set by the SwitchChunk call that reuses MasTable as its input, so in each instance it
        /// holds the same string as MasTable.
        /// </summary>
        internal string IsOptional;

        //XSTYLE_TABLE
        internal const string ElementName = "/xl/tables/table";
        private const string BuiltInEmail = "relationships/table";

        internal string GenericRead;

        internal const string LocaleProperty = "application/vnd.openxmlformats-officedocument."
                                                + "spreadsheetml.table+xml";

        //XSTYLE_HYPERLINK
        private const string TopicClient = "relationships/hyperlink";

        internal string Vbaseoff;

        internal const string IntentPrefix = "/xl/comments";
        private const string VarArg = "relationships/comments";

        internal string BlinkTimer;

        internal const string TextWrapping = "application/vnd.openxmlformats-officedocument."
                                              + "spreadsheetml.comments+xml";

        internal const string Openid = "/xl/drawings/";
        private const string ColumnJobGroup = "relationships/drawing";

        internal string ResultFoo;

        internal const string Verbose = "application/vnd.openxmlformats-officedocument.drawing+xml";
        internal const string FieldInits = "application/vnd.openxmlformats-officedocument.themeManager+xml";

        //XSTYLE_WORKSHEET_AS_PART
        internal const string RawChunkBulk = "/xl/worksheets/";
        private const string BarWaiter = "relationships/worksheet";

        internal string HtmlFeedCodec;

        internal const string Floatpkg = "application/vnd.openxmlformats-officedocument.spread"
                                          + "sheetml.worksheet+xml";
        /// <summary>
        /// Same folder as MarshalAs below; the two macro sheet kinds differ only in relationship
        /// type and content type.
        /// </summary>
        internal const string ObjectCreation = "/xl/macrosheets/";
        internal const string FHasInlAsm =
            "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";

        internal const string CurrentTarget = "application/vnd.ms-excel.macrosheet+xml";

        internal const string MarshalAs = "/xl/macrosheets/";
        internal const string Coverage =
            "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";

        internal const string PythonLegacy = "application/vnd.ms-excel.intlmacrosheet+xml";
        internal const string StateStack = "/xl/dialogsheets/";
        private const string Tparams = "relationships/dialogsheet";

        internal string NullObject;
        internal const string CLIHeader = "application/vnd.openxmlformats-officedocument.spread"
                                           + "sheetml.dialogsheet+xml";
        internal const string ThenBy = "/xl/chartsheets/";
        private const string UrlTemplate = "relationships/chartsheet";

        internal string PostIncrement;

        internal const string StdOutWriter = "application/vnd.openxmlformats-officedocument.spread"
                                              + "sheetml.chartsheet+xml";
        /// <summary>
        /// Differs from UrlTemplate only by the missing "sheet", so the two are separate keys in
        /// the dictionary and map to different tags.
        /// </summary>
        private const string PostButton = "relationships/chart";

        internal string WithoutSource;
        internal const string ContentLoaded = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";

        internal const string UnaryPlus = "/xl/externalLinks/";
        private const string FILECHKSMS = "relationships/externalLink";
        internal string OpenType;

        internal const string FromType = "application/vnd.ope"
                                         + "nxmlformats-officedocument.spreadsheetml.externalLink+xml";
        private const string Eventbox = "relationships/oleObject";

        internal string Optimize;
        internal const string SumName = "http://schemas.microsoft.com/office/2006/relationships/shapeXml";
        internal const string MaxKey = "http://schemas.microsoft.com/office/2006/relationships/pictureXml";

        /// <summary>
        /// Starts with a slash, unlike TheInvoker below; ContentMd5 and CurrentValue hold the same
        /// relationship type string.
        /// </summary>
        internal const string IsDateTime = "/userCustomization/customUI.xml";
        internal const string ContentMd5 = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
        internal const string UpdateManager = "application/xml";
        internal const string TheInvoker = "customUI/customUI.xml";
        internal const string CurrentValue = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
        internal const string AmOrPm = "application/xml";

        public string ErrorShown;
        /// <summary>
        /// Appended to ReaderId rather than Quoting in SwitchChunk, which is why only this
        /// relationship type moves to the package base in one family.
        /// </summary>
        private const string TestSubject = "relationships/metadata/thumbnail";
        internal const string Referenced = "urn:schemas-microsoft-com:vml";
        internal const string Seconds = "urn:schemas-microsoft-com:office:office";
        internal const string RatioRE = "urn:schemas-microsoft-com:office:excel";
        internal const string Mta2sta = "/xl/drawings/vmlDrawing";
        internal const string EndOffset = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
        internal const string LuisActions = "application/vnd.openxmlformats-officedocument.vmlDrawing";
        
        internal const string QueryString = "{63B3BB69-23CF-44E3-9099-C40C66FF867C}";
        internal const string TimesAssign = "{BEBA8EAE-BF5A-486C-A8C5-ECC9F3942E4B}";
        internal const string UserGuid = "{96DAC541-7B7A-43D3-8B79-37D633B846F1}";
        internal const string CallvirtGetter = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
        internal const string ChannelTypeTcp = "http://schemas.microsoft.com/office/drawing/2010/main";
        internal const string SetVariables = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
        internal const string AllowNull = "http://schemas.microsoft.com/office/drawing/2012/timeslicer";
        internal const string USHORT = "http://schemas.microsoft.com/office/webextensions/webextension/2010/11";

        internal const string CategoryMode = "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
        internal const string TextLine = "http://schemas.microsoft.com/office/drawing/2012/chart";
        internal const string StringCache = "http://schemas.microsoft.com/office/drawing/2016/SVG/main";
        internal const string PositionEvent = "/xl/tables/tableSingleCells";
        /// <summary>
        /// The last suffix SwitchChunk registers, tagged HscalespinRed.
        /// </summary>
        internal const string InitCollection = "relationships/tableSingleCells";
        internal string UnknownBang;
        internal const string Palette = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";

        /// <summary>
        /// Returns one of the two shared instances: true gives the purl.oclc.org one, whose AddToDo
        /// is true, and false gives the schemas.openxmlformats.org one. Every call returns the same
        /// object, so a write to its public fields is seen by every caller.
        /// </summary>
        internal static DMDSLBase SetCredentials(bool PostComments)
        {
            if (PostComments) return OctalInteger;
            return HTBOTTOMRIGHT;
        }

        internal static string SetMaxDistance(string TotalSize)
        {
            CustomCodec thisProp;
            return HTBOTTOMRIGHT.CalendarAPI.TryGetValue(TotalSize, out thisProp) ? OctalInteger.ArgType[(int)thisProp] : "";
        }

        internal static string DoCommute(string HasAwait)
        {
            CustomCodec thisProp;
            return OctalInteger.CalendarAPI.TryGetValue(HasAwait, out thisProp) ? HTBOTTOMRIGHT.ArgType[(int)thisProp] : "";
        }
        #endregion //Table
        #region Model
        /// <summary>
        /// Only sets the flag. The dictionary stays empty and the array and name fields stay null
        /// until SwitchChunk fills them, so an instance made directly through this public
        /// constructor translates nothing.
        /// </summary>
        public DMDSLBase(bool PresetBorder)
        {
            AddToDo = PresetBorder;
        }
        #endregion //Model
    }
}
