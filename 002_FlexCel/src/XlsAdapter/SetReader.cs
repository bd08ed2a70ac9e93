/*
 * Keeps two tables of package addresses for spreadsheet files, one for the strict dialect under
 * purl.oclc.org and one for the transitional dialect under schemas.openxmlformats.org, and
 * converts an address from one dialect to the other. TryReadNull builds each table once during
 * static initialization. It joins the dialect's base addresses to shared suffix constants and
 * stores every result three ways: in a public field, in a dictionary from address to TXlsxUriKind
 * key, and in an array indexed by that key. RenderBody returns one of the two tables. InfoMessage
 * and BatchInsert look up an address's key in one table and read the other table's array at that
 * key.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Imaging;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One instance is one dialect's table. The instance string fields hold addresses derived by
	/// TryReadNull. The constants are either fragments that TryReadNull joins to a base, or fixed
	/// full addresses and content types that are the same whatever dialect is chosen.
	/// </summary>
	internal class SetReader
	{
		/// <summary>
		/// Holds the same text as BindingMap. TryReadNull uses BindingMap, not this constant, when
		/// it forms the main namespaces.
		/// </summary>
		private const string NamespaceID = "main";
		public string MacroKey;
		/// <summary>
		/// Strict spreadsheet base. The strict table passes it to TryReadNull as SmallInteger.
		/// </summary>
		private const string FileName = "http://purl.oclc.org/ooxml/spreadsheetml/";
		/// <summary>
		/// Suffix that TheValues adds to the office document base.
		/// </summary>
		private const string WriteAs = "relationships/officeDocument";
        /// <summary>
        /// Written out in full, this equals the strict table's TheValues, which is NotModified plus
        /// WriteAs.
        /// </summary>
        public const string ReportErrors = "http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument";
		/// <summary>
		/// Written out in full, this equals the transitional table's TheValues, which is Dialog
		/// plus WriteAs.
		/// </summary>
		public const string PropertiesImpl = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";

		/// <summary>
		/// Office document base plus "relationships/officeDocument", the relationship type that
		/// points at the workbook part.
		/// </summary>
		public string TheValues;
		/// <summary>
		/// NotModified and InlineKeyword hold the same text. The strict table passes the first as
		/// its office document base and the second as its package base, so the strict thumbnail
		/// address is also built under officeDocument/.
		/// </summary>
		private const string NotModified = "http://purl.oclc.org/ooxml/officeDocument/";
		/// <summary>
		/// Strict drawing base, passed as FontFamily.
		/// </summary>
		private const string AssetLinks = "http://purl.oclc.org/ooxml/drawingml/";
		private const string InlineKeyword = "http://purl.oclc.org/ooxml/officeDocument/";

		/// <summary>
		/// Maps a full address to its TXlsxUriKind key so an address read from a file can be
		/// identified. A later entry with the same address string overwrites the earlier key, so
		/// each address must be unique within one dialect.
		/// </summary>
		private readonly Dictionary<String, TXlsxUriKind> IndexOfPath = new Dictionary<string, TXlsxUriKind>();
        /// <summary>
        /// Reverse of IndexOfPath, indexed by the integer value of TXlsxUriKind. Every TXlsxUriKind
        /// value passed to NewNonce must be between 0 and 42, or the store throws
        /// IndexOutOfRangeException while the static instances are built.
        /// </summary>
        private readonly string[] ValueFirstSheet = new string[43];

		/// <summary>
		/// Office document base plus "relationships/sharedStrings".
		/// </summary>
		public string AllCommands;
		private const string TrsutedAuth = "relationships/sharedStrings";
		/// <summary>
		/// Transitional spreadsheet base, office document base and package base. The transitional
		/// table passes them to TryReadNull in the same positions that the strict bases take.
		/// </summary>
		private const string StartMode = "http://schemas.openxmlformats.org/spreadsheetml/2006/";
		private const string Dialog = "http://schemas.openxmlformats.org/officeDocument/2006/";
		private const string TcpPortDescr = "http://schemas.openxmlformats.org/package/2006/";
        
		/// <summary>
		/// Drawing base plus "chart". For the strict table this comes out equal to IsSingleLine,
		/// and for the transitional table equal to DarkMagenta.
		/// </summary>
		public string AllNodes;
		private const string Compgenx = "relationships/styles";
		/// <summary>
		/// Transitional drawing base.
		/// </summary>
		private const string Normalize = "http://schemas.openxmlformats.org/drawingml/2006/";

		/// <summary>
		/// Office document base plus "relationships/styles".
		/// </summary>
		public string TYPEDBYREF;
		private const string XmlOpenTag = "relationships/sheetMetadata";
		
		public string Pragma;
		private const string ContextType = "relationships/externalLinkPath";

		public string AtLineStart;
		private const string SimpleTypeName = "relationships/image";

		public string Detailed;
		/// <summary>
		/// TryReadNull never registers the fixed full addresses such as this one, Scavenged and
		/// MinRevision. InfoMessage and BatchInsert therefore return an empty string for them.
		/// </summary>
		public const string AMOUNT = "http://schemas.microsoft.com/office/2007/relationships/hdphoto";
		private const string Parmcount = "relationships/theme";

		public string Emit2StreamId;

		public const string Scavenged = "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing";
		private const string InsertQuery = "relationships";

		public string Useragent;

		public const string MinRevision = "http://schemas.microsoft.com/office/excel/2006/main";
		/// <summary>
		/// Suffix joined to both the spreadsheet base and the drawing base to form the two main
		/// namespaces, MacroKey and DataStore.
		/// </summary>
		private const string BindingMap = "main";

		public string DataStore;
		/// <summary>
		/// Drawing main namespace written out in full, strict first and transitional second. Each
		/// equals the DataStore field of the matching table.
		/// </summary>
		internal const string ClientType = "http://purl.oclc.org/ooxml/drawingml/main";
		internal const string FromPosition = "http://schemas.openxmlformats.org/drawingml/2006/main";
		private const string NElectrons = "spreadsheetDrawing";

        public string PipelineKey;
		/// <summary>
		/// Fixed markup-compatibility namespace, shared by both dialects.
		/// </summary>
		public const string FieldInits = "http://schemas.openxmlformats.org/markup-compatibility/2006";
		public const string LinePosition = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
		public const string RegularLog = "http://schemas.microsoft.com/office/2006/encryption";
		private const string PftNonZero = "chart";

		public string GroupByMap;
		/// <summary>
		/// Chart namespace written out in full for each dialect. Each equals that table's AllNodes.
		/// </summary>
		public const string IsSingleLine = "http://purl.oclc.org/ooxml/drawingml/chart";
		public const string DarkMagenta = "http://schemas.openxmlformats.org/drawingml/2006/chart";
		private const string MimeMapping = "chartDrawing";
		public const string FCVTCIL = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
		private const string Signers = "relationships/chartUserShapes";

		public string InsertOrMerge;
		/// <summary>
		/// Content types for the workbook part: normal workbook, macro-enabled workbook, template,
		/// and macro-enabled template.
		/// </summary>
		internal const string ServerInfo = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
		internal const string VSTSResourceId = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
		internal const string PositionEvent = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
		internal const string SEButton = "application/vnd.ms-excel.template.macroEnabled.main+xml";
		internal const string JtSquare = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
		internal const string Memento = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
		private const string ValidHmac="relationships/connections";

		internal string JobtypeField;
		internal const string ProviderName = "application/xml";
		private const string Deserializer = "relationships/xmlMaps";

		internal string TemplateFiles;
		internal const string XmlMetadata2 = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";
		private const string LeasedValue = "relationships/queryTable";

		public string BoundaryName;
		internal const string SpinButton = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
		internal const string Exists ="application/vnd.openxmlformats-officedocument.theme+xml";
		internal const string YyErrorCode = "http://schemas.microsoft.com/office/2006/relationships/vbaProject";
		internal const string XmlData = "application/vnd.ms-office.vbaProject";
		internal const string Bytes = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
		internal const string ContentMode = "application/vnd.openxmlformats-package.core-properties+xml";
		internal const string BodyRole = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
		internal const string LogLevels = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp";
		internal const string EventCategory = "/xl/ctrlProps/ctrlProp";

		internal const string Indented ="application/vnd.ms-excel.controlproperties+xml";
		internal const string TabPage1 = "http://purl.org/dc/elements/1.1/";
		internal const string FullProperty = "http://purl.org/dc/terms/";
		internal const string DispatchFn = "http://www.w3.org/2001/XMLSchema-instance";
		/// <summary>
		/// Name of the extended properties part in the strict dialect. It reaches TryReadNull as
		/// TargetFolder. The transitional table uses HeadOfTf, "extended-properties", instead.
		/// </summary>
		private const string TopPadding = "extendedProperties";
        private const string HeadOfTf = "extended-properties";

		internal string LoopEnd;
		internal const string BlockElement = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
		internal string MaxPoolSize;

		internal string AlphaUpper;
		private const string ElementStart = "docPropsVTypes";

        /// <summary>
        /// Written out in full, these equal AlphaUpper of the strict table and of the transitional
        /// table respectively.
        /// </summary>
        public const string InputStates = "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes";
		public const string Ceiling = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
		/// <summary>
		/// Custom properties name in each dialect. It reaches TryReadNull as Converted and builds
		/// RootNamespaces and ArrayTarget the same way that TargetFolder builds MaxPoolSize and
		/// LoopEnd.
		/// </summary>
		private const string ItemIdPrompt = "customProperties";
		private const string ToolbarRight = "custom-properties";

		internal string RootNamespaces;

		internal string ArrayTarget;
		internal const string InputPolicy = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
		internal const string IsAtEnd = "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes";
		internal const string ResultIndexed = "application/vnd.ms-office.webextensiontaskpanes+xml";
		internal const string MaxConstraint = "http://schemas.microsoft.com/office/2011/relationships/webextension";
        internal const string TfPos2 = "application/vnd.ms-office.webextension+xml";
		private const string DbghdrSize = "relationships/customXml";

		internal string Salt1;
		internal const string Marker = "application/xml";
		private const string Handler = "relationships/customXmlProps";

		internal string SessionId;
		internal const string TraceLevel = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
		private const string YOffset = "customXmlDataProps";
		internal string RTSpecialName;

		/// <summary>
		/// Part-name prefixes for custom XML items and their property parts. They are fixed, and
		/// they are not part of either dialect table.
		/// </summary>
		internal const string Extractor = "item";
		internal const string CatchBlocks = "itemProps";
		internal const string NextStatement = "/customXml/item";
		internal const string Mappings = "/customXml/itemProps";
		private const string LineString = "customXml";

		internal string Lookup95;
		/// <summary>
		/// Written out in full, these equal Lookup95 of the strict table and of the transitional
		/// table respectively.
		/// </summary>
		public const string AliasKeyword = "http://purl.oclc.org/ooxml/officeDocument/customXml";
		public const string Th32ProcessID = "http://schemas.openxmlformats.org/officeDocument/2006/customXml";
		internal const string SyncUp = "http://schemas.microsoft.com/office/2007/relationships/customData";
		internal const string ConstKey = "http://schemas.microsoft.com/office/2007/relationships/customDataProps";
		internal const string Division = "application/vnd.ms-excel.customDataProperties+xml";
		internal const string LocationEvent = "application/binary";
		internal const string ResolveCache = "/xl/printerSettings/printerSettings";
		private const string Responder = "relationships/printerSettings";

		internal string TailLength;
		internal const string CurrentField = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";
		internal const string Placed = "/xl/pivotCache/pivotCacheDefinition";
		private const string IsolationLevel = "relationships/pivotCacheDefinition";

		internal string Foursquare;
		internal const string Minutes = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";
		internal const string RxArrayMember = "/xl/pivotTables/pivotTable";
		private const string Script = "relationships/pivotTable";

		internal string Openidnp;
		internal const string PropertyPtr = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";
		internal const string VariableRefB = "/xl/slicers/slicer";
		internal const string CellSize = "http://schemas.microsoft.com/office/2007/relationships/slicer";
		internal const string SubClassMaps = "application/vnd.ms-excel.slicer+xml";
		internal const string RootType = "http://schemas.microsoft.com/office/drawing/2010/slicer";
		internal const string ReadName = "http://schemas.microsoft.com/office/drawing/2012/slicer";
		internal const string Megaphone = "/xl/slicerCaches/slicerCache";
		internal const string Singletons = "http://schemas.microsoft.com/office/2007/relationships/slicerCache";
		internal const string TheModel = "application/vnd.ms-excel.slicerCache+xml";
		internal const string Time24Hour = "/xl/timelines/timeline";
		internal const string TextEncoding = "http://schemas.microsoft.com/office/2011/relationships/timeline";
		internal const string CtIntersection = "application/vnd.ms-excel.timeline+xml";
		internal const string TileSize = "/xl/timelineCaches/timelineCache";
		internal const string MotionTimer = "http://schemas.microsoft.com/office/2011/relationships/timelineCache";
		internal const string StateSelected = "application/vnd.ms-excel.timelineCache+xml";

		internal string LeadingSpace;
		internal const string LazyColumns = "/xl/tables/table";
		private const string Refanyval="relationships/table";

		internal string BracketRegex;
		internal const string CompileUnit = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";
		private const string ShortInlineArg = "relationships/hyperlink";

		internal string WriteThrough;
		internal const string ImportLess = "/xl/comments";
		private const string UpdateUrl = "relationships/comments";

		internal string FailOnLoad;
		internal const string Local = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";
		internal const string TokenProvider = "/xl/drawings/";
		private const string AndHasValue = "relationships/drawing";

		internal string ResourceXml;
		internal const string Filler = "application/vnd.openxmlformats-officedocument.drawing+xml";
		internal const string NoStartTime = "application/vnd.openxmlformats-officedocument.themeManager+xml";
		internal const string CloseInput = "/xl/worksheets/";
		private const string Reconnecting = "relationships/worksheet";

		internal string OrderID;
		internal const string AutoMaps = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
		internal const string NumLineNumbers = "/xl/macrosheets/";
		internal const string Centered = "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";
		internal const string BlockCaretRaw = "application/vnd.ms-excel.macrosheet+xml";
		internal const string HashMethod = "/xl/macrosheets/";
		internal const string BufferStream = "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";
		internal const string VstsScope = "application/vnd.ms-excel.intlmacrosheet+xml";
		internal const string DwReserved0 = "/xl/dialogsheets/";
		private const string PlWithMeta="relationships/dialogsheet";

		internal string DateTimeUpper;
		internal const string BaseMockUri="application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";
		internal const string SecExHdlr="/xl/chartsheets/";
		private const string MethodData="relationships/chartsheet";

		internal string TokenCookieKey;
		internal const string Assocs = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";
		private const string NewPageBlob = "relationships/chart";

		internal string PftNegative;
		internal const string FileType = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
		internal const string Updateable = "/xl/externalLinks/";
		private const string FnDo8 = "relationships/externalLink";

		internal string NoRequest;
		internal const string Applies = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";
		private const string OriginalMargin="relationships/oleObject";

		internal string Locality;
		internal const string MarkerElement = "http://schemas.microsoft.com/office/2006/relationships/shapeXml";
		internal const string Delegates = "http://schemas.microsoft.com/office/2006/relationships/pictureXml";
		internal const string LessCompiler = "/userCustomization/customUI.xml";
		internal const string RealTrace = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
		internal const string CreateAlways = "application/xml";
		internal const string InvalidMinute = "customUI/customUI.xml";
		internal const string NoBuffering = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
		internal const string ExeFileName = "application/xml";
		private const string ClipType="relationships/metadata/thumbnail";

		public string GlobalLogger;
		internal const string EmailPrompt ="urn:schemas-microsoft-com:vml";
		internal const string LocalEndPoint = "urn:schemas-microsoft-com:office:office";
		internal const string ProgramEnd = "urn:schemas-microsoft-com:office:excel";
		internal const string WindCnt = "/xl/drawings/vmlDrawing";
		internal const string ShowTabs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
		internal const string Energy = "application/vnd.openxmlformats-officedocument.vmlDrawing";
		internal const string LastCallNum = "{63B3BB69-23CF-44E3-9099-C40C66FF867C}";
		internal const string ActiveObjects = "{BEBA8EAE-BF5A-486C-A8C5-ECC9F3942E4B}";
		internal const string NumLdloc = "{96DAC541-7B7A-43D3-8B79-37D633B846F1}";
		internal const string SharedPrefix = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";

		internal const string TypeHash = "http://schemas.microsoft.com/office/drawing/2010/main";
		internal const string ProxyModule = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
		internal const string GroupHasItems = "http://schemas.microsoft.com/office/drawing/2012/timeslicer";

		internal const string TimezoneRow = "http://schemas.microsoft.com/office/webextensions/webextension/2010/11";
		internal const string TargetHost = "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
		internal const string HashCodeMethod = "http://schemas.microsoft.com/office/drawing/2012/chart";
		internal const string OwnerTree = "http://schemas.microsoft.com/office/drawing/2016/SVG/main";

		/// <summary>
		/// Path prefix and relationship suffix for single-cell tables. The suffix is joined to the
		/// office document base to form LessEqual.
		/// </summary>
		internal const string MvvmCross= "/xl/tables/tableSingleCells";
		internal const string CancelMessage= "relationships/tableSingleCells";

		internal string LessEqual;
		internal const string TestExpr = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";
		/// <summary>
		/// Holds the flag passed to the constructor. TryReadNull passes true only when it builds
		/// the strict table, so this is true in MustOverride and false in SpinOutLow.
		/// </summary>
		internal readonly bool CheckContent;

        /// <summary>
        /// Fixed relative part names. They are the same for both dialects and are not stored in
        /// either table's lookup.
        /// </summary>
        internal static readonly Uri Today = new Uri("/xl/workbook.xml", UriKind.Relative);
        internal static readonly Uri Sub2ProperName = new Uri("/xl/sharedStrings.xml", UriKind.Relative);
        internal static readonly Uri LayoutEnglish = new Uri("/xl/connections.xml", UriKind.Relative);
        internal static readonly Uri SubtractRole = new Uri("/xl/xmlMaps.xml", UriKind.Relative);
        internal static readonly Uri JobMgr = new Uri("/xl/queryTables/queryTable", UriKind.Relative);

        internal static readonly string LocaleENUS = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/powerPivotData";
        internal static readonly Uri ExternalIpJson = new Uri("/xl/styles.xml", UriKind.Relative);
        internal static readonly Uri StateFocused = new Uri("/xl/theme/theme1.xml", UriKind.Relative);
        internal static readonly Uri EqualityUnits = new Uri("/theme/theme/theme1.xml", UriKind.Relative);
        internal static readonly Uri DeclSecurity = new Uri("/xl/vbaProject.bin", UriKind.Relative);
        internal static readonly Uri Critical = new Uri("/docProps/core.xml", UriKind.Relative);
        internal static readonly Uri PerfCounter = new Uri("/docProps/app.xml", UriKind.Relative);
        internal static readonly Uri GenderEncoder = new Uri("/docProps/custom.xml", UriKind.Relative);
        internal static readonly Uri SearchInfo = new Uri("/theme/theme/themeManager.xml", UriKind.Relative);


        /// <summary>
        /// Strict dialect table. It is built with the purl.oclc.org bases, and its CheckContent is
        /// true.
        /// </summary>
        private static readonly SetReader MustOverride = TryReadNull(true,
            FileName, NotModified, AssetLinks, InlineKeyword, 
            ItemIdPrompt, TopPadding);

        /// <summary>
        /// Transitional dialect set. It must pass its bases in the same positions as the strict set
        /// so that both sets hold the same TXlsxUriKind keys, which InfoMessage and BatchInsert rely
        /// on.
        /// </summary>
        private static readonly SetReader SpinOutLow = TryReadNull(false,
            StartMode, Dialog, Normalize, TcpPortDescr, 
            ToolbarRight, HeadOfTf);

        /// <summary>
        /// Builds one dialect's lookup set from its base addresses. SmallInteger is the spreadsheet
        /// main base, WasSuccessful the office document base, FontFamily the drawing base and
        /// IsPublic the package base. Converted and TargetFolder are the custom and extended
        /// property names that differ between dialects. Each NewNonce call fills one public field
        /// and both lookup directions under a single TXlsxUriKind key.
        /// </summary>
        private static SetReader TryReadNull(bool Booking, string SmallInteger, string WasSuccessful, string FontFamily, string IsPublic,
            string Converted, string TargetFolder)
        {
            // The constructor only records the dialect flag. Every address field stays null until
            // the matching NewNonce call below fills it.
            SetReader Result = new SetReader(Booking);
			// Registers the spreadsheet main namespace under LineTrackers. The later LeadingSpace
			// call uses the same address, which changes the dictionary key for this address
			// afterwards.
			NewNonce(SmallInteger + BindingMap, ref Result.MacroKey, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.LineTrackers);
			NewNonce(WasSuccessful + WriteAs, ref Result.TheValues, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.MaxBlockNumber);
			NewNonce(WasSuccessful + TrsutedAuth, ref Result.AllCommands, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.SignOutCalled);
			NewNonce(WasSuccessful + Compgenx, ref Result.TYPEDBYREF, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.ConfigLoaded);
			NewNonce(WasSuccessful + XmlOpenTag, ref Result.Pragma, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.AbStreams);
			NewNonce(WasSuccessful + ContextType, ref Result.AtLineStart, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Postpend);
			NewNonce(WasSuccessful + SimpleTypeName, ref Result.Detailed, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.TryExpr);
			NewNonce(WasSuccessful + Parmcount, ref Result.Emit2StreamId, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.ParseError);
			NewNonce(WasSuccessful + InsertQuery, ref Result.Useragent, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Outlook);
			NewNonce(FontFamily + BindingMap, ref Result.DataStore, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Value3);
			NewNonce(FontFamily + NElectrons, ref Result.PipelineKey, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.DecoratedDao);
			NewNonce(FontFamily + PftNonZero, ref Result.AllNodes, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Input);
			NewNonce(FontFamily + MimeMapping, ref Result.GroupByMap, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.ContextKey);
			NewNonce(WasSuccessful + Signers, ref Result.InsertOrMerge, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.DirectoryName);
			NewNonce(WasSuccessful + ValidHmac, ref Result.JobtypeField, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Terminal);
			NewNonce(WasSuccessful + Deserializer, ref Result.TemplateFiles, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Include);
			NewNonce(WasSuccessful + LeasedValue, ref Result.BoundaryName, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.FirstStatement);
			NewNonce(WasSuccessful + TargetFolder, ref Result.MaxPoolSize, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.TextName);
			NewNonce(WasSuccessful + "relationships/" + TargetFolder, ref Result.LoopEnd, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.FieldPtr);
			NewNonce(WasSuccessful + ElementStart, ref Result.AlphaUpper, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.ChannelTypeTcp);
			NewNonce(WasSuccessful + Converted, ref Result.RootNamespaces, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Messenger);
			NewNonce(WasSuccessful + "relationships/" + Converted, ref Result.ArrayTarget, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.LoopSym);
			NewNonce(WasSuccessful + DbghdrSize, ref Result.Salt1, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Phrase);

			NewNonce(WasSuccessful + Handler, ref Result.SessionId, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.MultiPolygon);
			NewNonce(WasSuccessful + YOffset, ref Result.RTSpecialName, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Aggregates);
			NewNonce(WasSuccessful + LineString, ref Result.Lookup95, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Liquid);
			NewNonce(WasSuccessful + Responder, ref Result.TailLength, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.NameOfMonth);
			NewNonce(WasSuccessful + IsolationLevel, ref Result.Foursquare, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Exceptions);
			NewNonce(WasSuccessful + Script, ref Result.Openidnp, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.DefAttribute);
			NewNonce(Result.MacroKey, ref Result.LeadingSpace, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.MemberNames);
			NewNonce(WasSuccessful + Refanyval, ref Result.BracketRegex, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.MyInputHandler);
			NewNonce(WasSuccessful + ShortInlineArg, ref Result.WriteThrough, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.VerFEMinor);
			NewNonce(WasSuccessful + UpdateUrl, ref Result.FailOnLoad, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.PackSize);
			NewNonce(WasSuccessful + AndHasValue, ref Result.ResourceXml, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Watcher);
			NewNonce(WasSuccessful + Reconnecting, ref Result.OrderID, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.SessionKey);
			NewNonce(WasSuccessful + PlWithMeta, ref Result.DateTimeUpper, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.ElementName);
			NewNonce(WasSuccessful + MethodData, ref Result.TokenCookieKey, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.StartValue);
			NewNonce(WasSuccessful + NewPageBlob, ref Result.PftNegative, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Scanners);
			NewNonce(WasSuccessful + FnDo8, ref Result.NoRequest, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.CompleteLast);
			NewNonce(WasSuccessful + OriginalMargin, ref Result.Locality, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.Types);
			NewNonce(IsPublic + ClipType, ref Result.GlobalLogger, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.VimDataImpl);
			NewNonce(WasSuccessful + CancelMessage, ref Result.LessEqual, Result.IndexOfPath, Result.ValueFirstSheet, TXlsxUriKind.ContextName);
			// Both tables go through this same sequence of calls. Every key found in one table's
			// dictionary therefore has a filled, non-null slot in the other table's array.
			return Result;
        }

		/// <summary>
		/// Writes the address three ways under one key. First, through the ref parameter, it writes
		/// the caller's field on the new instance. Second, it writes the dictionary, whose indexer
		/// overwrites an existing address instead of throwing as Add would. Third, it writes the
		/// array slot at the key's integer value.
		/// </summary>
		private static void NewNonce(string AuthorName, ref string GlobalReadLock, Dictionary<String, TXlsxUriKind> Indexes, string[] ModelBinders, TXlsxUriKind LabeledLatLngs)
		{
            // The field must be assigned first, because the two lines after it read the address
            // back from this same ref variable.
            GlobalReadLock = AuthorName;
            Indexes[GlobalReadLock] = LabeledLatLngs;
            // A key whose integer value is below 0 or above 42 makes this write throw. That
            // happens during static initialization, so the type fails to initialize.
            ModelBinders[(int)LabeledLatLngs] = GlobalReadLock;
		}


        /// <summary>
        /// The instance starts with empty lookups and null address fields. Only TryReadNull fills
        /// them, so an instance built directly and used without TryReadNull holds no addresses.
        /// </summary>
        public SetReader(bool LayoutNames)
        {
			CheckContent = LayoutNames;
        }

		/// <summary>
		/// True returns the strict table and false returns the transitional one. Both are shared
		/// static instances, so every caller receives the same object for a given dialect.
		/// </summary>
		internal static SetReader RenderBody(bool InitString)
        {
            return InitString ? MustOverride : SpinOutLow;


        }

		/// <summary>
		/// Translates a transitional address into its strict match. It finds the TXlsxUriKind key in
		/// the transitional map and reads the strict address under the same key. An unknown
		/// address, or one differing only in case, returns an empty string, because the dictionary
		/// uses the default ordinal comparer. A null argument makes TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		internal static string InfoMessage(string SuggestedState)
		{
			TXlsxUriKind Type;
        	if (!SpinOutLow.IndexOfPath.TryGetValue(SuggestedState, out Type)) return "";
	        return MustOverride.ValueFirstSheet[(int)Type];
		}

		internal static string BatchInsert(string Dependency)
		{
			TXlsxUriKind Type;
        	// A transitional address passed here is not in the strict dictionary, so it returns an
        	// empty string rather than passing through unchanged.
        	if (!MustOverride.IndexOfPath.TryGetValue(Dependency, out Type)) return "";
	        return SpinOutLow.ValueFirstSheet[(int)Type];
		}

    }

}
