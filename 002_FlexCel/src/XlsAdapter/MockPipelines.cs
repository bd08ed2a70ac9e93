/*
 * Maps namespace and relationship URIs between the two SpreadsheetML schema variants: strict, with
 * purl.oclc.org prefixes, and transitional, with schemas.openxmlformats.org prefixes. A static
 * initializer builds one instance per variant through ResolveDbPath. ResolveDbPath joins a prefix
 * to each suffix constant and passes the result to ParseBlockItem, which puts the URI into a named
 * field, a URI-to-slot dictionary and a slot-to-URI array. AbstractMethod returns one of the two
 * instances by flag. AddSameSign and EnterWriteLock look a URI's slot up in one instance's
 * dictionary and read that slot from the other instance's array. The remaining constants and Uri
 * fields hold content types, part paths and fixed URIs outside that pairing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds one schema variant's namespace and relationship URIs. Each string field has a slot
	/// keyed by a TXlsxUriSlot value, so the same slot in the strict and transitional instances
	/// holds the matching URI of each variant. That pairing is what lets AddSameSign and
	/// EnterWriteLock translate a URI between the two variants.
	/// </summary>
	internal class MockPipelines
	{
		/// <summary>
		/// Set from the constructor argument. It is true for the strict instance (ProbingOnly) and
		/// false for the transitional one (NoLock).
		/// </summary>
		internal readonly bool InlineI;
		private const string VisualBuffer = "main";
		/// <summary>
		/// Filled by ResolveDbPath with the spreadsheetml prefix plus "main". It is registered
		/// twice, under slot ResultEmitter and again through Photos.
		/// </summary>
		public string TypeMode;
		/// <summary>
		/// Prefix constants for each variant. ResolveDbPath receives its prefixes as arguments from
		/// the static initializers below, so these constants are not what feeds it.
		/// </summary>
		private const string GroupByMap = "http://purl.oclc.org/ooxml/spreadsheetml/";
		private const string VanityUriSsl = "http://purl.oclc.org/ooxml/officeDocument/";
		private const string MvvmCross = "http://purl.oclc.org/ooxml/drawingml/";
		private const string JobnameField = "http://purl.oclc.org/ooxml/officeDocument/";
		private const string FieldRefName = "http://schemas.openxmlformats.org/spreadsheetml/2006/";
		private const string DatabaseStatus = "http://schemas.openxmlformats.org/officeDocument/2006/";
		private const string NotMaster = "http://schemas.openxmlformats.org/drawingml/2006/";
		private const string Mutator = "http://schemas.openxmlformats.org/package/2006/";
		/// <summary>
		/// Each private "relationships/..." suffix is joined to the officeDocument prefix in
		/// ResolveDbPath. The public string field that follows it receives the combined URI.
		/// </summary>
		private const string Broken = "relationships/officeDocument";
		public const string ProgramEnd = "http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument";
		public const string ChildValidator = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
		public string EndConstructor;
		private const string Hseparator4 = "relationships/sharedStrings";
		public string WindowState;
		private const string PipelineKey = "relationships/styles";
		public string FileNames;
		private const string Addition = "relationships/sheetMetadata";
		public string WriteCount;
		private const string PQRSTermType = "relationships/externalLinkPath";
		public string InheritedMaps;
		private const string CmapIndex = "relationships/image";
		public string IdMemberMap;
		public const string Millisecond = "http://schemas.microsoft.com/office/2007/relationships/hdphoto";
		private const string AllStreams = "relationships/theme";
		public string CausedBy;
		public const string DefaultStatus = "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing";
		/// <summary>
		/// Just "relationships", with no trailing part. Joined to the officeDocument prefix it
		/// gives the relationships namespace itself, not a relationship type.
		/// </summary>
		private const string DocA2 = "relationships";
		public string DefaultFilter;
		public const string Synchronized = "http://schemas.microsoft.com/office/excel/2006/main";
		private const string Unescaped = "main";
		public string TestExpr;
		/// <summary>
		/// These two equal the TestExpr values built for the strict and transitional instances: the
		/// drawingml prefix plus "main".
		/// </summary>
		internal const string IsRolledBack = "http://purl.oclc.org/ooxml/drawingml/main";
		internal const string EndValue = "http://schemas.openxmlformats.org/drawingml/2006/main";
		private const string TheContainer = "spreadsheetDrawing";
		public string LeaveImport;
		public const string LpszName = "http://schemas.openxmlformats.org/markup-compatibility/2006";
		public const string UnsafeScope = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
		public const string NicknameRow = "http://schemas.microsoft.com/office/2006/encryption";
		private const string BadGateway = "chart";
		public string SourcePathVar;
		/// <summary>
		/// These two equal the SourcePathVar values of the strict and transitional instances: the
		/// drawingml prefix plus "chart".
		/// </summary>
		public const string NodeSize = "http://purl.oclc.org/ooxml/drawingml/chart";
		public const string SessionAware = "http://schemas.openxmlformats.org/drawingml/2006/chart";
		private const string Prepares3 = "chartDrawing";
		public string StartTagExpr;
		public const string DeadThread = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
		private const string RequestPathKey = "relationships/chartUserShapes";
		public string GraphBaseUrl;
		internal const string FamORAssem = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
		internal const string StatsComputed = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
		internal const string MultiplyRole = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
		internal const string Primitive = "application/vnd.ms-excel.template.macroEnabled.main+xml";
		internal const string Gen1ItemsCount = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
		internal const string ProxyTypes = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
		private const string PrivateCache = "relationships/connections";
		internal string NameEscaped;
		/// <summary>
		/// Several differently named constants in this class share the value "application/xml", so
		/// code comparing against one of them also matches the others.
		/// </summary>
		internal const string HmacSha384 = "application/xml";
		private const string Sorted = "relationships/xmlMaps";
		internal string StartOffsets;
		internal const string Initobj = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";
		private const string ValueComparer = "relationships/queryTable";
		public string Binary;
		internal const string Waiter = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
		internal const string Working = "application/vnd.openxmlformats-officedocument.theme+xml";
		internal const string DataStream = "http://schemas.microsoft.com/office/2006/relationships/vbaProject";
		internal const string ColumnStrProp2 = "application/vnd.ms-office.vbaProject";
		internal const string DirectCast = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
		internal const string InputHint = "application/vnd.openxmlformats-package.core-properties+xml";
		internal const string Shield = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
		internal const string CollectionType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp";
		internal const string ClusterDnsCmd = "/xl/ctrlProps/ctrlProp";
		internal const string KeyNameHeader = "application/vnd.ms-excel.controlproperties+xml";
		internal const string SpeechKey = "http://purl.org/dc/elements/1.1/";
		internal const string OAKLEY1536 = "http://purl.org/dc/terms/";
		internal const string ManagedMask = "http://www.w3.org/2001/XMLSchema-instance";
		/// <summary>
		/// The two spellings of the extended properties name. ResolveDbPath takes them as its last
		/// argument, not from these constants.
		/// </summary>
		private const string Loading = "extendedProperties";
		private const string ResolverType = "extended-properties";
		internal string Upgrade;
		internal const string ActualUri = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
		internal string IdDictionary;
		private const string AppSettings = "docPropsVTypes";
		internal string SendingSpeed;
		/// <summary>
		/// These two equal the SendingSpeed values of the strict and transitional instances: the
		/// officeDocument prefix plus "docPropsVTypes".
		/// </summary>
		public const string UseCookies = "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes";
		public const string RequestTokens = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
		private const string CurrentHandler = "customProperties";
		private const string Thisadjust = "custom-properties";
		internal string WitRefName;
		internal const string DecimalInteger = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
		internal string TheCookies;
		internal const string Hashing = "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes";
		internal const string SecretUri = "application/vnd.ms-office.webextensiontaskpanes+xml";
		internal const string DOUBLE = "http://schemas.microsoft.com/office/2011/relationships/webextension";
		internal const string HeaderName = "application/vnd.ms-office.webextension+xml";
		private const string NSpins = "relationships/customXml";
		internal string PTableFile;
		internal const string SwitchProxy = "application/xml";
		private const string YieldBlock = "relationships/customXmlProps";
		internal string EventC;
		internal const string TextSearch = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
		private const string ActiveLocation = "customXmlDataProps";
		internal string Overrides;
		internal const string InsertedText = "item";
		internal const string UNSUCCESSFUL = "itemProps";
		internal const string EnumeratorCtor = "/customXml/item";
		internal const string Regex = "/customXml/itemProps";
		private const string EqualValues = "customXml";
		internal string TheUrl;
		/// <summary>
		/// These two equal the TheUrl values of the strict and transitional instances: the
		/// officeDocument prefix plus "customXml".
		/// </summary>
		public const string Amazon = "http://purl.oclc.org/ooxml/officeDocument/customXml";
		public const string ForKeywordRole = "http://schemas.openxmlformats.org/officeDocument/2006/customXml";
		internal const string Resouces = "http://schemas.microsoft.com/office/2007/relationships/customData";
		internal const string IsAuthorized = "http://schemas.microsoft.com/office/2007/relationships/customDataProps";
		internal const string ReaderId = "application/vnd.ms-excel.customDataProperties+xml";
		internal const string HexFloatUpper = "application/binary";
		internal const string Packer = "/xl/printerSettings/printerSettings";
		private const string Tparam = "relationships/printerSettings";
		internal string LocationResult;
		internal const string StdOutStream = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";
		internal const string SocketArgsPool = "/xl/pivotCache/pivotCacheDefinition";
		private const string FixedVariable = "relationships/pivotCacheDefinition";
		internal string FHotPatch;
		internal const string ElementNames = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";
		internal const string NiCompiler = "/xl/pivotTables/pivotTable";
		private const string NextStepId = "relationships/pivotTable";
		internal string ReadBufferSize;
		internal const string Employees = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";
		internal const string Progress = "/xl/slicers/slicer";
		internal const string LoRange = "http://schemas.microsoft.com/office/2007/relationships/slicer";
		internal const string UpperBounds = "application/vnd.ms-excel.slicer+xml";
		internal const string OriginalAssets = "http://schemas.microsoft.com/office/drawing/2010/slicer";
		internal const string ProjectImports = "http://schemas.microsoft.com/office/drawing/2012/slicer";
		internal const string CmdLineArgsVar = "/xl/slicerCaches/slicerCache";
		internal const string ConferenceCode = "http://schemas.microsoft.com/office/2007/relationships/slicerCache";
		internal const string HttpsProxy = "application/vnd.ms-excel.slicerCache+xml";
		internal const string SlashChar = "/xl/timelines/timeline";
		internal const string InvalidSecond = "http://schemas.microsoft.com/office/2011/relationships/timeline";
		internal const string HasYOffset = "application/vnd.ms-excel.timeline+xml";
		internal const string RowSize = "/xl/timelineCaches/timelineCache";
		internal const string WriteFloat = "http://schemas.microsoft.com/office/2011/relationships/timelineCache";
		internal const string VisitedFile = "application/vnd.ms-excel.timelineCache+xml";
		internal string Photos;
		internal const string SymrecStream = "/xl/tables/table";
		private const string OrderPlaced = "relationships/table";
		internal string TripleDot;
		internal const string TweetConduit = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";
		private const string ToDeleteFiles = "relationships/hyperlink";
		internal string Undolist;
		internal const string GlobalFactory = "/xl/comments";
		private const string ForcedBreak = "relationships/comments";
		internal string MinValue;
		internal const string DeleteQuery = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";
		internal const string HeaderSize = "/xl/drawings/";
		private const string Sealed = "relationships/drawing";
		internal string BaseCommit;
		internal const string SlotAttribute = "application/vnd.openxmlformats-officedocument.drawing+xml";
		internal const string ValueDocument = "application/vnd.openxmlformats-officedocument.themeManager+xml";
		internal const string LastPartition = "/xl/worksheets/";
		private const string LastUsedAt = "relationships/worksheet";
		internal string TcpEndpoint;
		internal const string ParamForceKey = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
		internal const string Organization = "/xl/macrosheets/";
		internal const string ExpiresToken = "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";
		internal const string DebugInstance = "application/vnd.ms-excel.macrosheet+xml";
		/// <summary>
		/// Shares the value "/xl/macrosheets/" with Organization. IncludeLinks likewise shares its
		/// URI with UserBirthday.
		/// </summary>
		internal const string MaxForwards = "/xl/macrosheets/";
		internal const string CachedChunks = "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";
		internal const string Calendars = "application/vnd.ms-excel.intlmacrosheet+xml";
		internal const string TotalRecived = "/xl/dialogsheets/";
		private const string IsAtLineBegin = "relationships/dialogsheet";
		internal string ReceiveQueue;
		internal const string Pack32Wow = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";
		internal const string NoAuth = "/xl/chartsheets/";
		private const string UpdateUrl = "relationships/chartsheet";
		internal string MethodSymbols;
		internal const string TokenSource = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";
		private const string QuadPart = "relationships/chart";
		internal string StartObject;
		internal const string WrapperLogger = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
		internal const string FnDo3 = "/xl/externalLinks/";
		private const string TcpPortCmd = "relationships/externalLink";
		internal string ScrollPause;
		internal const string Magenta = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";
		private const string HZTerms = "relationships/oleObject";
		internal string AllVersion;
		internal const string SecmapSize = "http://schemas.microsoft.com/office/2006/relationships/shapeXml";
		internal const string CategoryName = "http://schemas.microsoft.com/office/2006/relationships/pictureXml";
		internal const string GitCommitHash = "/userCustomization/customUI.xml";
		internal const string UserBirthday = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
		internal const string ZipCodePrompt = "application/xml";
		internal const string Rectyp = "customUI/customUI.xml";
		internal const string IncludeLinks = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
		internal const string PathTextBox = "application/xml";
		private const string Authority = "relationships/metadata/thumbnail";
		public string Locker;
		internal const string Fixtures = "urn:schemas-microsoft-com:vml";
		internal const string Digest = "urn:schemas-microsoft-com:office:office";
		internal const string Forbidden = "urn:schemas-microsoft-com:office:excel";
		internal const string BoundElement = "/xl/drawings/vmlDrawing";
		internal const string IsConvertable = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
		internal const string AutoLayout = "application/vnd.openxmlformats-officedocument.vmlDrawing";
		internal const string DbBinaryType = "{63B3BB69-23CF-44E3-9099-C40C66FF867C}";
		internal const string Strategy = "{BEBA8EAE-BF5A-486C-A8C5-ECC9F3942E4B}";
		internal const string BaseComparer = "{96DAC541-7B7A-43D3-8B79-37D633B846F1}";
		internal const string SourceProperty = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
		internal const string Rejected = "http://schemas.microsoft.com/office/drawing/2010/main";
		internal const string OrderingRole = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
		internal const string CursorNotFound = "http://schemas.microsoft.com/office/drawing/2012/timeslicer";
		internal const string MdFamily = "http://schemas.microsoft.com/office/webextensions/webextension/2010/11";
		internal const string ThreadAgnostic = "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
		internal const string TcpPortDefault = "http://schemas.microsoft.com/office/drawing/2012/chart";
		internal const string ConstKey = "http://schemas.microsoft.com/office/drawing/2016/SVG/main";
		internal const string Reserved1 = "/xl/tables/tableSingleCells";
		internal const string Typind = "relationships/tableSingleCells";
		internal string YyGindex;
		internal const string SelectAny = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";

		/// <summary>
		/// Only stores the variant flag. The dictionary and slot array are created by their field
		/// initializers, which run before this body, so every instance starts with its own empty
		/// lookups.
		/// </summary>
		public MockPipelines(bool LoginRequired)
		{
            InlineI = LoginRequired;
		}

        /// <summary>
        /// Builds one variant. The parameters are: the variant flag, then the spreadsheetml,
        /// officeDocument, drawingml and package prefixes, then the custom and extended properties
        /// names. For the strict variant the package prefix argument is the same officeDocument
        /// prefix.
        /// </summary>
        private static MockPipelines ResolveDbPath(bool TheItems, string BtmRightPoint,
            string MasterName, string HttpsRequired, string MinVersion, string SpaceId, string Restaurants)
        {
            // The new instance's dictionary and array are still empty here. They are filled only
            // by the ParseBlockItem calls below.
            MockPipelines Result = new MockPipelines(TheItems);

            // Each call stores the full URI in the ref field and registers it in both lookups.
            // Every call must use a distinct TXlsxUriSlot value. Reusing a value would leave one
            // array slot holding the later URI while the dictionary still maps both URIs to it.
            ParseBlockItem(BtmRightPoint + VisualBuffer, ref Result.TypeMode, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.ResultEmitter);
            ParseBlockItem(MasterName + Broken, ref Result.EndConstructor, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.MaxPosition);
            ParseBlockItem(MasterName + Hseparator4, ref Result.WindowState, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.AgeLabel);
            ParseBlockItem(MasterName + PipelineKey, ref Result.FileNames, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.BuildinUsers);
            ParseBlockItem(MasterName + Addition, ref Result.WriteCount, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.IsSingleton);
            ParseBlockItem(MasterName + PQRSTermType, ref Result.InheritedMaps, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.MethodHasThis);
            ParseBlockItem(MasterName + CmapIndex, ref Result.IdMemberMap, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.OneWay);
            ParseBlockItem(MasterName + AllStreams, ref Result.CausedBy, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.ParamDef);
            ParseBlockItem(MasterName + DocA2, ref Result.DefaultFilter, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.AllBundles);
            ParseBlockItem(HttpsRequired + VisualBuffer, ref Result.TestExpr, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.BindingParser);
            ParseBlockItem(HttpsRequired + TheContainer, ref Result.LeaveImport, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.RemovalLength);
            ParseBlockItem(HttpsRequired + BadGateway, ref Result.SourcePathVar, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.JsonMetadata2);
            ParseBlockItem(HttpsRequired + Prepares3, ref Result.StartTagExpr, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.InlinePhi);
            ParseBlockItem(MasterName + RequestPathKey, ref Result.GraphBaseUrl, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.SubType);
            ParseBlockItem(MasterName + PrivateCache, ref Result.NameEscaped, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.Streaming);
            ParseBlockItem(MasterName + Sorted, ref Result.StartOffsets, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.WidthSpinner);
            ParseBlockItem(MasterName + ValueComparer, ref Result.Binary, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.FormatterType);
            ParseBlockItem(MasterName + Restaurants, ref Result.IdDictionary, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.StubFullUrl);
            // Registers two URIs from the same name, one with "relationships/" and one without
            // (the previous line). Each goes to its own slot, so both spellings can be translated.
            ParseBlockItem(MasterName + "relationships/" + Restaurants, ref Result.Upgrade, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.MethodImpl);
            ParseBlockItem(MasterName + AppSettings, ref Result.SendingSpeed, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.NullableRole);
            ParseBlockItem(MasterName + SpaceId, ref Result.TheCookies, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.Ellipsized);
            // Same pairing for the custom properties name. SpaceId receives "customProperties" or
            // "custom-properties" from the static initializers.
            ParseBlockItem(MasterName + "relationships/" + SpaceId, ref Result.WitRefName, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.Units);
            ParseBlockItem(MasterName + NSpins, ref Result.PTableFile, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.NoCheckpoints);
            ParseBlockItem(MasterName + YieldBlock, ref Result.EventC, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.DetermineMode);
            ParseBlockItem(MasterName + ActiveLocation, ref Result.Overrides, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.CLSCompliant);
            ParseBlockItem(MasterName + EqualValues, ref Result.TheUrl, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.WatchSlowMsg);
            ParseBlockItem(MasterName + Tparam, ref Result.LocationResult, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.Event7);
            ParseBlockItem(MasterName + FixedVariable, ref Result.FHotPatch, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.YuiLoaderHttp);
            ParseBlockItem(MasterName + NextStepId, ref Result.ReadBufferSize, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.MoveAllForward);
            // Registers the same URI as TypeMode under a second slot. The dictionary indexer
            // overwrites, so that URI now maps to FixedBoolArray. Translation still returns the
            // other variant's main namespace, because both instances store it in both slots. This
            // call must stay after the TypeMode call.
            ParseBlockItem(Result.TypeMode, ref Result.Photos, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.FixedBoolArray);
            ParseBlockItem(MasterName + OrderPlaced, ref Result.TripleDot, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.ControlCTrap);
            ParseBlockItem(MasterName + ToDeleteFiles, ref Result.Undolist, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.NameProperty);
            ParseBlockItem(MasterName + ForcedBreak, ref Result.MinValue, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.Catalog);
            ParseBlockItem(MasterName + Sealed, ref Result.BaseCommit, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.SecondToFirst);
            ParseBlockItem(MasterName + LastUsedAt, ref Result.TcpEndpoint, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.NoNamespace);
            ParseBlockItem(MasterName + IsAtLineBegin, ref Result.ReceiveQueue, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.StateNormal);
            ParseBlockItem(MasterName + UpdateUrl, ref Result.MethodSymbols, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.HashSize);
            ParseBlockItem(MasterName + QuadPart, ref Result.StartObject, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.ProcedureName);
            ParseBlockItem(MasterName + TcpPortCmd, ref Result.ScrollPause, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.LineBreak);
            ParseBlockItem(MasterName + HZTerms, ref Result.AllVersion, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.EventAccepted);
            // Uses MinVersion, so the strict thumbnail URI gets the officeDocument prefix and the
            // transitional one gets the package prefix.
            ParseBlockItem(MinVersion + Authority, ref Result.Locker, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.MaxSpin);
            ParseBlockItem(MasterName + Typind, ref Result.YyGindex, Result.ContainsKey, Result.ExtraLow, TXlsxUriSlot.Responding);
            
            // The instance is fully built when returned. Callers reach it only through the static
            // fields below.
            return Result;
        }

        /// <summary>
        /// Stores one URI three ways: into the ref field, into the dictionary keyed by URI (a later
        /// call with the same URI overwrites the slot), and into the array at the slot's integer
        /// value. A slot at or beyond the array length throws IndexOutOfRangeException. Since this
        /// runs inside static initialization, that error appears as TypeInitializationException on
        /// first use of the class.
        /// </summary>
        private static void ParseBlockItem(string IsSentinel, ref string RotationZ, Dictionary<string, TXlsxUriSlot> IsMandatory, string[] SomeProp, TXlsxUriSlot Flags64)
        {
            RotationZ = IsSentinel;
            IsMandatory[RotationZ] = Flags64;
            SomeProp[(int)Flags64] = RotationZ;
        }

        internal static MockPipelines AbstractMethod(bool NavigatePage)
        {
            // True selects the strict instance and false the transitional one, matching the flag
            // each was built with.
            return NavigatePage ? ProbingOnly : NoLock;
        }

        internal static string AddSameSign(string Optimization)
        {
            TXlsxUriSlot Val;
            if (!NoLock.ContainsKey.TryGetValue(Optimization, out Val)) return "";
            return ProbingOnly.ExtraLow[(int)Val];
        }

        /// <summary>
        /// The reverse of AddSameSign: looks the slot up in the strict dictionary and returns the
        /// transitional URI held in that slot. It returns "" when the strict URI was never
        /// registered.
        /// </summary>
        internal static string EnterWriteLock(string SelectedNodes)
        {
            TXlsxUriSlot Val;
            if (!ProbingOnly.ContainsKey.TryGetValue(SelectedNodes, out Val)) return "";
            return NoLock.ExtraLow[(int)Val];
        }

		/// <summary>
		/// URI-to-slot lookup for this instance. It is filled by ParseBlockItem and read only by
		/// the translation methods of this class.
		/// </summary>
		private readonly Dictionary<string, TXlsxUriSlot>  ContainsKey = new Dictionary<string, TXlsxUriSlot>  ();
		/// <summary>
		/// The size must be greater than the largest TXlsxUriSlot value passed to ParseBlockItem.
		/// ResolveDbPath makes 42 registrations, so 43 fits keys 0..42.
		/// </summary>
		private readonly string[] ExtraLow = new string[43];

		/// <summary>
		/// Relative part names inside the package. The ones without an extension, such as
		/// SystemFilename, end where a numbered name would follow.
		/// </summary>
		internal static readonly Uri Param = new Uri("/xl/workbook.xml", UriKind.Relative);
		internal static readonly Uri IsAggregate = new Uri("/xl/sharedStrings.xml", UriKind.Relative);
		internal static readonly Uri LuisAction = new Uri("/xl/connections.xml", UriKind.Relative);
		internal static readonly Uri CachedText = new Uri("/xl/xmlMaps.xml", UriKind.Relative);
		internal static readonly Uri SystemFilename = new Uri("/xl/queryTables/queryTable", UriKind.Relative);
		/// <summary>
		/// Unlike its neighbours, this is a plain relationship type string, not a Uri.
		/// </summary>
		internal static readonly string Query = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/powerPivotData";
		internal static readonly Uri NoOptimization = new Uri("/xl/styles.xml", UriKind.Relative);
		internal static readonly Uri AuthPrompt = new Uri("/xl/theme/theme1.xml", UriKind.Relative);
		/// <summary>
		/// The theme paths under "/theme/theme/" differ from the "/xl/theme/" path in AuthPrompt.
		/// </summary>
		internal static readonly Uri AskForContent = new Uri("/theme/theme/theme1.xml", UriKind.Relative);
		internal static readonly Uri PrimaryContext = new Uri("/xl/vbaProject.bin", UriKind.Relative);
		internal static readonly Uri SignedRequest = new Uri("/docProps/core.xml", UriKind.Relative);
		internal static readonly Uri TypeRole = new Uri("/docProps/app.xml", UriKind.Relative);
		internal static readonly Uri MongoOID = new Uri("/docProps/custom.xml", UriKind.Relative);
		internal static readonly Uri WordBorder = new Uri("/theme/theme/themeManager.xml", UriKind.Relative);

		/// <summary>
		/// Static initializers run in textual order, so both instances exist before any static
		/// method of the class can run. ResolveDbPath reads only constants and its arguments, so
		/// building the strict instance first does not depend on NoLock.
		/// </summary>
		private static readonly MockPipelines ProbingOnly = ResolveDbPath(true,
            "http://purl.oclc.org/ooxml/spreadsheetml/", "http://purl.oclc.org/ooxml/officeDocument/", "http://purl.oclc.org/ooxml/drawingml/",
            "http://purl.oclc.org/ooxml/officeDocument/", "customProperties", "extendedProperties");

        /// <summary>
        /// The transitional instance. Its slot values line up with ProbingOnly's because both are
        /// built by the same sequence of ParseBlockItem calls.
        /// </summary>
        private static readonly MockPipelines NoLock = ResolveDbPath(false,
            "http://schemas.openxmlformats.org/spreadsheetml/2006/", "http://schemas.openxmlformats.org/officeDocument/2006/", "http://schemas.openxmlformats.org/drawingml/2006/",
            "http://schemas.openxmlformats.org/package/2006/", "custom-properties", "extended-properties");
    }
}
