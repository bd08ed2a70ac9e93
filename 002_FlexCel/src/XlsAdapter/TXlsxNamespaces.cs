/*
 * Holds the namespace, relationship-type, content-type and part-path strings of a SpreadsheetML
 * package, and translates names between the strict and transitional forms. SpawnMethod builds two
 * shared instances once by appending the same suffixes to two sets of prefixes: the purl.oclc.org
 * set and the schemas.openxmlformats.org set. Each DoOneTimeSetUp call tags a joined name with a
 * TXlsxUriKind. A name found in one instance's dictionary therefore gives a kind that indexes the
 * other instance's array. ThenOutputIs hands out the instance for a mode, and AddMany and
 * ParseKeywords perform the cross lookups in each direction.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class TXlsxNamespaces
    {
        /// <summary>
        /// True only for the instance built from the strict purl.oclc.org prefixes. The constructor
        /// sets it, and it changes nothing about how names are joined.
        /// </summary>
        internal readonly bool ReferenceRef;
		    private const string CachedText = "main";
            /// <summary>
            /// Main spreadsheet namespace of this instance, filled in by SpawnMethod. The same
            /// string is also stored in Tablename.
            /// </summary>
            public string TestModelJson;
		    /// <summary>
		    /// Strict prefixes. Each ends in a slash, so suffixes such as main or
		    /// relationships/styles can be appended with no separator.
		    /// </summary>
		    private const string OrderHelper = "http://purl.oclc.org/ooxml/spreadsheetml/";
		    private const string ListDict = "http://purl.oclc.org/ooxml/officeDocument/";
		    private const string MutexName = "http://purl.oclc.org/ooxml/drawingml/";
		    /// <summary>
		    /// Has the same text as ListDict. It is passed as the package prefix for the strict
		    /// instance, so the strict thumbnail relationship is built under the officeDocument
		    /// prefix.
		    /// </summary>
		    private const string MapSize = "http://purl.oclc.org/ooxml/officeDocument/";

		    /// <summary>
		    /// Transitional prefixes, passed to SpawnMethod for ReturnUrlKey in the same argument
		    /// positions as the strict ones.
		    /// </summary>
		    private const string OperatorRole = "http://schemas.openxmlformats.org/spreadsheetml/2006/";
		    private const string IdentitySym = "http://schemas.openxmlformats.org/officeDocument/2006/";
		    private const string ScrollInfo = "http://schemas.openxmlformats.org/drawingml/2006/";
		    private const string Digits = "http://schemas.openxmlformats.org/package/2006/";

		    /// <summary>
		    /// Each private suffix below is joined to a prefix in SpawnMethod, and the result goes
		    /// into the string field declared near it, for example FlushTimer into Watch.
		    /// </summary>
		    private const string ConsumerLabel = "relationships/officeDocument";
		    /// <summary>
		    /// Strict and transitional spellings of the same officeDocument relationship that
		    /// SpawnMethod stores in NextFireTime, usable without an instance.
		    /// </summary>
		    public const string WeekdayDate = "http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument";
		    public const string TryBlockRole = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
            public string NextFireTime;
		    private const string FlushTimer = "relationships/sharedStrings";
            public string Watch;
		    private const string Filler = "relationships/styles";
            public string Sequences;
		    private const string InnerBinder = "relationships/sheetMetadata";
            public string DarkYellow;
		    private const string Codec = "relationships/externalLinkPath";
            public string Spreadsheets;
            private const string ChatWrite = "relationships/image";
			public string RedirectUri;
			/// <summary>
			/// These are full URIs with a single form. They are never registered with a kind, so
			/// AddMany and ParseKeywords return an empty string for them.
			/// </summary>
			public const string BlockSize = "http://schemas.microsoft.com/office/2007/relationships/hdphoto";
			private const string Initialize = "relationships/theme";
			public string EnumScope;
            public const string LastTicks = "http://schemas.microsoft.com/office/2006/relationships/xlExternalLinkPath/xlPathMissing";
		    private const string HasHeight = "relationships";
			public string ObjectDef;

		    public const string TrueTypeFont = "http://schemas.microsoft.com/office/excel/2006/main";
		    /// <summary>
		    /// Same text as CachedText but joined to the drawingml prefix, giving the DrawingML
		    /// main namespace stored in PingByte. WriteOnly and OldPosition spell out the strict
		    /// and transitional results.
		    /// </summary>
		    private const string VersionKey = "main";
			public string PingByte;
            internal const string WriteOnly = "http://purl.oclc.org/ooxml/drawingml/main";
            internal const string OldPosition = "http://schemas.openxmlformats.org/drawingml/2006/main";

			private const string BlendOp = "spreadsheetDrawing";
			public string HeightTree;

            /// <summary>
            /// Namespaces with a single form, used as written in both modes and never registered.
            /// </summary>
            public const string SumName = "http://schemas.openxmlformats.org/markup-compatibility/2006";
            public const string BaseTextSource = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
            public const string Event7commit = "http://schemas.microsoft.com/office/2006/encryption";

		    /// <summary>
		    /// Chart namespace suffix. MfcIndex and CastConverters hold its strict and transitional
		    /// results as constants.
		    /// </summary>
		    private const string NewInfoCard = "chart";
			public string Reserved;

		    public const string MfcIndex = "http://purl.oclc.org/ooxml/drawingml/chart";
		    public const string CastConverters = "http://schemas.openxmlformats.org/drawingml/2006/chart";
      
		    /// <summary>
		    /// Also joined to the drawingml prefix, not the officeDocument prefix, and stored in
		    /// ExecutionCount.
		    /// </summary>
		    private const string PostTitleBox = "chartDrawing";
			public string ExecutionCount;

		    public const string ProtectThunk = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
		    /// <summary>
		    /// Although listed among the chart entries, this suffix is joined to the officeDocument
		    /// prefix.
		    /// </summary>
		    private const string Cloner = "relationships/chartUserShapes";
			public string TmpPath;
        
            /// <summary>
            /// Content types are plain constants with one form and are never registered. These four
            /// cover the workbook, macro-enabled workbook, template and macro-enabled template main
            /// parts.
            /// </summary>
            internal const string NodeTotalCount = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
            internal const string VisualChild = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
            internal const string OnDispose = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
            internal const string IsInString = "application/vnd.ms-excel.template.macroEnabled.main+xml";
            internal const string ReadDirection = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
            internal const string NewIdentity = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
		    private const string UNSAFE = "relationships/connections";
			internal string Calendars;
            /// <summary>
            /// application/xml is repeated under OmitDebugInfo, RestRootUrl, AuthSvc and Written1.
            /// Changing one of these constants does not change the others.
            /// </summary>
            internal const string OmitDebugInfo = "application/xml";
		    private const string Newline = "relationships/xmlMaps";
			internal string Cres2;
            internal const string ShowScheduled = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";
		    private const string PRIME4 = "relationships/queryTable";
			public string BlobsElement;
            
            internal const string TableNotFound = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
            internal const string BeginNodeDict = "application/vnd.openxmlformats-officedocument.theme+xml";
            internal const string ForceEnv = "http://schemas.microsoft.com/office/2006/relationships/vbaProject";
            internal const string DirectorySize = "application/vnd.ms-office.vbaProject";

            internal const string Placeholder = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
            internal const string Collapsed = "application/vnd.openxmlformats-package.core-properties+xml";
            internal const string EndArray = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
            internal const string Input = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp";
            /// <summary>
            /// Part path prefix with no number or extension.
            /// </summary>
            internal const string Assocs = "/xl/ctrlProps/ctrlProp";
            internal const string FdHasDefault = "application/vnd.ms-excel.controlproperties+xml";
            /// <summary>
            /// Dublin Core element and term namespaces and the XML Schema instance namespace,
            /// identical in both modes.
            /// </summary>
            internal const string OuterTryCount = "http://purl.org/dc/elements/1.1/";
            internal const string InvalidSecond = "http://purl.org/dc/terms/";
            internal const string AnyCPU = "http://www.w3.org/2001/XMLSchema-instance";

		    /// <summary>
		    /// Strict and transitional spellings of the extended-properties name. SpawnMethod
		    /// receives one of them as extendedPropertiesName and uses it both directly after the
		    /// prefix and after relationships/.
		    /// </summary>
		    private const string IMPLICIT = "extendedProperties";
		    private const string MergeChunks = "extended-properties";
		    internal string StdErr;
            internal const string FileSystemRaw = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
			internal string Written2;
            
		    /// <summary>
		    /// Joined to the officeDocument prefix and stored in VirtualSize. DoubleColon and
		    /// IteratorRole spell out the two results.
		    /// </summary>
		    private const string RealNameOffset = "docPropsVTypes";
			internal string VirtualSize;
		    public const string DoubleColon = "http://purl.oclc.org/ooxml/officeDocument/docPropsVTypes";
		    public const string IteratorRole = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
         
		    /// <summary>
		    /// Strict and transitional spellings of the custom-properties name, passed as
		    /// customPropertiesName and used in the same two ways as the extended-properties pair.
		    /// </summary>
		    private const string Label3 = "customProperties";
		    private const string GlobalLevel = "custom-properties";
			internal string SwitchProxy;
            internal const string PrimitiveList = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
			internal string UsersColumns;
            
            internal const string Command3 = "http://schemas.microsoft.com/office/2011/relationships/webextensiontaskpanes";
            internal const string PtrType = "application/vnd.ms-office.webextensiontaskpanes+xml";
            internal const string OtherCount = "http://schemas.microsoft.com/office/2011/relationships/webextension";
            internal const string LastRealChar = "application/vnd.ms-office.webextension+xml";

		    private const string Hseparator2 = "relationships/customXml";
			internal string NormalPosition;
            internal const string RestRootUrl = "application/xml";
		    private const string BuildContent = "relationships/customXmlProps";
			internal string OldAuthors;
            internal const string IsConverting = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
		    private const string NameTerminator = "customXmlDataProps";
			internal string EmailTypeUri;
            /// <summary>
            /// File name stems and path prefixes for custom XML items and their property parts.
            /// None of them carries a number or extension.
            /// </summary>
            internal const string HEADER = "item";
            internal const string TheInvoker = "itemProps";
            internal const string AwaitingReady = "/customXml/item";
            internal const string Filetype = "/customXml/itemProps";

		    private const string IsPost = "customXml";
			internal string Queryable;
		    /// <summary>
		    /// Results of joining IsPost to each officeDocument prefix, matching what SpawnMethod
		    /// stores in Queryable.
		    /// </summary>
		    public const string MasTable = "http://purl.oclc.org/ooxml/officeDocument/customXml";
		    public const string IsCachePublic = "http://schemas.openxmlformats.org/officeDocument/2006/customXml";
            
            internal const string STXBUFFER = "http://schemas.microsoft.com/office/2007/relationships/customData";
		    internal const string InTransit = "http://schemas.microsoft.com/office/2007/relationships/customDataProps";
            internal const string ConstantIdsVar = "application/vnd.ms-excel.customDataProperties+xml";
            internal const string LiveUntil = "application/binary";

            /// <summary>
            /// Path prefix for printer settings parts, with the relationship suffix and content
            /// type that go with it.
            /// </summary>
            internal const string CharPos = "/xl/printerSettings/printerSettings";		
		    private const string StandAlone = "relationships/printerSettings";
			internal string EdgeStatus;
            internal const string Launched = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";

		    /// <summary>
		    /// Pivot cache definition and pivot table path prefixes. Their relationship suffixes
		    /// are registered in SpawnMethod.
		    /// </summary>
		    internal const string StreamsStream = "/xl/pivotCache/pivotCacheDefinition";
		    private const string GrfMode = "relationships/pivotCacheDefinition";
			internal string LoopEntryPoint;
            internal const string CloseTypes = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";
		    internal const string Ellipsized = "/xl/pivotTables/pivotTable";
		    private const string Alternate = "relationships/pivotTable";
			internal string UriTemplate;
            internal const string ResultsBox = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";

            /// <summary>
            /// Slicer parts have a single form. Two drawing namespaces, 2010 and 2012, are kept for
            /// them.
            /// </summary>
            internal const string PInvokes = "/xl/slicers/slicer";	
            internal const string RunAs = "http://schemas.microsoft.com/office/2007/relationships/slicer";
            internal const string Invisible = "application/vnd.ms-excel.slicer+xml";
            internal const string EntryField = "http://schemas.microsoft.com/office/drawing/2010/slicer";
            internal const string RuntimeErrorId = "http://schemas.microsoft.com/office/drawing/2012/slicer";

            internal const string ToType = "/xl/slicerCaches/slicerCache";
            internal const string RString = "http://schemas.microsoft.com/office/2007/relationships/slicerCache";
            internal const string ScopeDelimiter = "application/vnd.ms-excel.slicerCache+xml";

		    internal const string DomainPassword = "/xl/timelines/timeline";
            internal const string MethodFilter = "http://schemas.microsoft.com/office/2011/relationships/timeline";
            internal const string AXSchemaOrg = "application/vnd.ms-excel.timeline+xml";

            internal const string Unhandled = "/xl/timelineCaches/timelineCache";
            internal const string EventLock = "http://schemas.microsoft.com/office/2011/relationships/timelineCache";
            internal const string Gen1ItemsCount = "application/vnd.ms-excel.timelineCache+xml";

		    /// <summary>
		    /// The relationship suffix here is internal rather than private. It is registered last
		    /// in SpawnMethod under ContextName.
		    /// </summary>
		    internal const string Emit2Data = "/xl/tables/tableSingleCells";
			internal string NewPageBlob;
		    internal const string PrintDupVar = "relationships/tableSingleCells";
            internal const string OneNote = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";

			/// <summary>
			/// Receives the spreadsheet main namespace, the same value as TestModelJson, through
			/// the MemberNames registration.
			/// </summary>
			internal string Tablename;
		    /// <summary>
		    /// Path prefix for table parts, with no number or extension.
		    /// </summary>
		    internal const string RpElement = "/xl/tables/table";
		    private const string Chars = "relationships/table";
			internal string ParsedFiles;
            internal const string Compatibles = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";

		    /// <summary>
		    /// Only a relationship suffix: no part path or content type is kept for hyperlinks.
		    /// </summary>
		    private const string DefaultVersion = "relationships/hyperlink";
			internal string LineMiddle;

		    internal const string BackButton = "/xl/comments";
		    private const string ClaimedIdLabel = "relationships/comments";
			internal string StartElement;
            internal const string FrozenBit = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";

		    /// <summary>
		    /// Folder prefix for drawing parts. ExternKeyword is the drawing content type and
		    /// PartialCopy is the theme manager content type.
		    /// </summary>
		    internal const string OneCryptoKey = "/xl/drawings/";
		    private const string SimpleHTML200 = "relationships/drawing";
			internal string PreviousPoint;
            internal const string ExternKeyword = "application/vnd.openxmlformats-officedocument.drawing+xml";
            internal const string PartialCopy = "application/vnd.openxmlformats-officedocument.themeManager+xml";
          
            internal const string MessageFormat = "/xl/worksheets/";
		    private const string Forwarded = "relationships/worksheet";
			internal string V10aVersion;
            internal const string MultiStream = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";

            /// <summary>
            /// Event9 and SecDecl are the same folder. Macro sheets and international macro sheets
            /// differ here only in relationship type and content type.
            /// </summary>
            internal const string Event9 = "/xl/macrosheets/";
		    internal const string VoidResult = "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";
            internal const string Skydrive = "application/vnd.ms-excel.macrosheet+xml";

            internal const string SecDecl = "/xl/macrosheets/";
            internal const string WhereWritten = "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";
            internal const string NewPosition = "application/vnd.ms-excel.intlmacrosheet+xml";

		    internal const string RemoveFirst = "/xl/dialogsheets/";
		    private const string StepComplete = "relationships/dialogsheet";
			internal string EventsXml;
            internal const string Deserializer = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";

            /// <summary>
            /// Chart sheet folder. Its relationship suffix is registered as StartValue, and charts
            /// themselves use DwHighDateTime.
            /// </summary>
            internal const string ChunksLocker = "/xl/chartsheets/";
            private const string TempDir = "relationships/chartsheet";
            internal string PQQPTermType;
            internal const string PopCount = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";

		    private const string DwHighDateTime = "relationships/chart";
			internal string LaunchCount;
            internal const string BufferIndex = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";

		    internal const string Albatross = "/xl/externalLinks/";
		    private const string NameOfDay = "relationships/externalLink";
			internal string Internal;
            internal const string LogsDescr = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";

		    /// <summary>
		    /// Only a relationship suffix, registered as Types.
		    /// </summary>
		    private const string DesaturateOp = "relationships/oleObject";
			internal string BytesToSkip;

            internal const string Mismatch = "http://schemas.microsoft.com/office/2006/relationships/shapeXml";
            internal const string GetterMethod = "http://schemas.microsoft.com/office/2006/relationships/pictureXml";
            /// <summary>
            /// Ambcode starts with a slash and ModifierKeys does not, while SetupRequired and
            /// EventKind hold the same URI.
            /// </summary>
            internal const string Ambcode = "/userCustomization/customUI.xml";
            internal const string SetupRequired = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
            internal const string AuthSvc = "application/xml";
            internal const string ModifierKeys = "customUI/customUI.xml";
            internal const string EventKind = "http://schemas.microsoft.com/office/2006/relationships/ui/userCustomization";
            internal const string Written1 = "application/xml";
            
            /// <summary>
            /// The only suffix joined to the package prefix.
            /// </summary>
            private const string IsOutOfBrowser = "relationships/metadata/thumbnail";
            public string ExistingUrls;

            /// <summary>
            /// VML namespaces in urn form with the VML drawing part prefix, relationship and
            /// content type, identical in both modes.
            /// </summary>
            internal const string IntField = "urn:schemas-microsoft-com:vml";
            internal const string VerFEMajor = "urn:schemas-microsoft-com:office:office";
            internal const string ReferenceStart = "urn:schemas-microsoft-com:office:excel";
            internal const string Preserve = "/xl/drawings/vmlDrawing";
            internal const string NotSet = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
            internal const string WindCnt2 = "application/vnd.openxmlformats-officedocument.vmlDrawing";
            internal const string StringEqual = "{63B3BB69-23CF-44E3-9099-C40C66FF867C}";
            internal const string SbWhere = "{BEBA8EAE-BF5A-486C-A8C5-ECC9F3942E4B}";
            internal const string NextStepId = "{96DAC541-7B7A-43D3-8B79-37D633B846F1}";

            /// <summary>
            /// Microsoft extension namespaces with a single form, used unchanged in both modes and
            /// never registered.
            /// </summary>
            internal const string InheritDemand = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
            internal const string UnaryPlus = "http://schemas.microsoft.com/office/drawing/2010/main";
            internal const string Styles = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
            internal const string NotIntercepted = "http://schemas.microsoft.com/office/drawing/2012/timeslicer";
            internal const string Poly2Idx = "http://schemas.microsoft.com/office/webextensions/webextension/2010/11";
            internal const string DefaultEnv = "http://schemas.microsoft.com/office/drawing/2007/8/2/chart";
            internal const string DataSlot = "http://schemas.microsoft.com/office/drawing/2012/chart";
            internal const string AnyString = "http://schemas.microsoft.com/office/drawing/2016/SVG/main";

        /// <summary>
        /// Builds one instance by joining each suffix constant to the prefix argument for its
        /// family and registering the result. Only the isStrict flag and the prefixes differ
        /// between the two calls, so both instances end up with the same set of kinds. Call order
        /// matters where a later call reads a field set earlier, as the MemberNames call reads
        /// TestModelJson.
        /// </summary>
        private static TXlsxNamespaces SpawnMethod(bool isStrict, string spreadsheetNs, string officeDocumentNs, string drawingNs, string packageNs, string customPropertiesName, string extendedPropertiesName)
        {
          TXlsxNamespaces result = new TXlsxNamespaces(isStrict);
            
            // Each call stores the full name in a field, maps name to kind in ExSubject and kind
            // to name in LocationPrompt; every TXlsxUriKind value used must be below 43, the array
            // size.
            DoOneTimeSetUp(spreadsheetNs + CachedText, ref result.TestModelJson, result.ExSubject, result.LocationPrompt, TXlsxUriKind.LineTrackers);
            DoOneTimeSetUp(officeDocumentNs + ConsumerLabel, ref result.NextFireTime, result.ExSubject, result.LocationPrompt, TXlsxUriKind.MaxBlockNumber);
            DoOneTimeSetUp(officeDocumentNs + FlushTimer, ref result.Watch, result.ExSubject, result.LocationPrompt, TXlsxUriKind.SignOutCalled);
            DoOneTimeSetUp(officeDocumentNs + Filler, ref result.Sequences, result.ExSubject, result.LocationPrompt, TXlsxUriKind.ConfigLoaded);
			DoOneTimeSetUp(officeDocumentNs + InnerBinder, ref result.DarkYellow, result.ExSubject, result.LocationPrompt, TXlsxUriKind.AbStreams);
            DoOneTimeSetUp(officeDocumentNs + Codec, ref result.Spreadsheets, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Postpend);
			DoOneTimeSetUp(officeDocumentNs + ChatWrite, ref result.RedirectUri, result.ExSubject, result.LocationPrompt, TXlsxUriKind.TryExpr);
			DoOneTimeSetUp(officeDocumentNs + Initialize, ref result.EnumScope, result.ExSubject, result.LocationPrompt, TXlsxUriKind.ParseError);
			DoOneTimeSetUp(officeDocumentNs + HasHeight, ref result.ObjectDef, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Outlook);
            
            // The drawing family: VersionKey, BlendOp, NewInfoCard and PostTitleBox are joined to
            // drawingNs rather than officeDocumentNs.
            DoOneTimeSetUp(drawingNs + VersionKey, ref result.PingByte, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Value3);
            DoOneTimeSetUp(drawingNs + BlendOp, ref result.HeightTree, result.ExSubject, result.LocationPrompt, TXlsxUriKind.DecoratedDao);
            
			DoOneTimeSetUp(drawingNs + NewInfoCard, ref result.Reserved, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Input);
			DoOneTimeSetUp(drawingNs + PostTitleBox, ref result.ExecutionCount, result.ExSubject, result.LocationPrompt, TXlsxUriKind.ContextKey);
			DoOneTimeSetUp(officeDocumentNs + Cloner, ref result.TmpPath, result.ExSubject, result.LocationPrompt, TXlsxUriKind.DirectoryName);

            DoOneTimeSetUp(officeDocumentNs + UNSAFE, ref result.Calendars, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Terminal);
            DoOneTimeSetUp(officeDocumentNs + Newline, ref result.Cres2, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Include);
			DoOneTimeSetUp(officeDocumentNs + PRIME4, ref result.BlobsElement, result.ExSubject, result.LocationPrompt, TXlsxUriKind.FirstStatement);

			DoOneTimeSetUp(officeDocumentNs + extendedPropertiesName, ref result.Written2, result.ExSubject, result.LocationPrompt, TXlsxUriKind.TextName);
            DoOneTimeSetUp(officeDocumentNs + "relationships/" + extendedPropertiesName, ref result.StdErr, result.ExSubject, result.LocationPrompt, TXlsxUriKind.FieldPtr);
			DoOneTimeSetUp(officeDocumentNs + RealNameOffset, ref result.VirtualSize, result.ExSubject, result.LocationPrompt, TXlsxUriKind.ChannelTypeTcp);
			DoOneTimeSetUp(officeDocumentNs + customPropertiesName, ref result.UsersColumns, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Messenger);
            DoOneTimeSetUp(officeDocumentNs + "relationships/" + customPropertiesName, ref result.SwitchProxy, result.ExSubject, result.LocationPrompt, TXlsxUriKind.LoopSym);
			DoOneTimeSetUp(officeDocumentNs + Hseparator2, ref result.NormalPosition, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Phrase);
			DoOneTimeSetUp(officeDocumentNs + BuildContent, ref result.OldAuthors, result.ExSubject, result.LocationPrompt, TXlsxUriKind.MultiPolygon);
			DoOneTimeSetUp(officeDocumentNs + NameTerminator, ref result.EmailTypeUri, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Aggregates);
            DoOneTimeSetUp(officeDocumentNs + IsPost, ref result.Queryable, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Liquid);
            DoOneTimeSetUp(officeDocumentNs + StandAlone, ref result.EdgeStatus, result.ExSubject, result.LocationPrompt, TXlsxUriKind.NameOfMonth);
			DoOneTimeSetUp(officeDocumentNs + GrfMode, ref result.LoopEntryPoint, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Exceptions);
            DoOneTimeSetUp(officeDocumentNs + Alternate, ref result.UriTemplate, result.ExSubject, result.LocationPrompt, TXlsxUriKind.DefAttribute);
            // Reuses the main namespace set at the start, so it must run after that call. The
            // dictionary entry for the main namespace is overwritten from LineTrackers to
            // MemberNames, while both kinds keep it in the array. A lookup of the main namespace
            // therefore yields MemberNames, whose slot in the other instance holds the other main
            // namespace, so the translation is unchanged.
            DoOneTimeSetUp(result.TestModelJson, ref result.Tablename, result.ExSubject, result.LocationPrompt, TXlsxUriKind.MemberNames);
            DoOneTimeSetUp(officeDocumentNs + Chars, ref result.ParsedFiles, result.ExSubject, result.LocationPrompt, TXlsxUriKind.MyInputHandler);
            DoOneTimeSetUp(officeDocumentNs + DefaultVersion, ref result.LineMiddle, result.ExSubject, result.LocationPrompt, TXlsxUriKind.VerFEMinor);
			DoOneTimeSetUp(officeDocumentNs + ClaimedIdLabel, ref result.StartElement, result.ExSubject, result.LocationPrompt, TXlsxUriKind.PackSize);
			DoOneTimeSetUp(officeDocumentNs + SimpleHTML200, ref result.PreviousPoint, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Watcher);
			DoOneTimeSetUp(officeDocumentNs + Forwarded, ref result.V10aVersion, result.ExSubject, result.LocationPrompt, TXlsxUriKind.SessionKey);
			DoOneTimeSetUp(officeDocumentNs + StepComplete, ref result.EventsXml, result.ExSubject, result.LocationPrompt, TXlsxUriKind.ElementName);
            DoOneTimeSetUp(officeDocumentNs + TempDir, ref result.PQQPTermType, result.ExSubject, result.LocationPrompt, TXlsxUriKind.StartValue);
			DoOneTimeSetUp(officeDocumentNs + DwHighDateTime, ref result.LaunchCount, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Scanners);
			DoOneTimeSetUp(officeDocumentNs + NameOfDay, ref result.Internal, result.ExSubject, result.LocationPrompt, TXlsxUriKind.CompleteLast);
			DoOneTimeSetUp(officeDocumentNs + DesaturateOp, ref result.BytesToSkip, result.ExSubject, result.LocationPrompt, TXlsxUriKind.Types);
            
            DoOneTimeSetUp(packageNs + IsOutOfBrowser, ref result.ExistingUrls, result.ExSubject, result.LocationPrompt, TXlsxUriKind.VimDataImpl);
            DoOneTimeSetUp(officeDocumentNs + PrintDupVar, ref result.NewPageBlob, result.ExSubject, result.LocationPrompt, TXlsxUriKind.ContextName);

           return result;
        }

        /// <summary>
        /// Uses indexer assignment, so a name registered twice keeps its last kind instead of
        /// throwing, and a kind registered twice keeps its last name. A kind value of 43 or more
        /// throws IndexOutOfRangeException only after the field and the dictionary have already
        /// been updated.
        /// </summary>
        private static void DoOneTimeSetUp(string value, ref string target, System.Collections.Generic.Dictionary<string, TXlsxUriKind> kindByName, string[] nameByKind, TXlsxUriKind kind)
        {
            target = value;
            kindByName[target] = kind;
            nameByKind[(int)kind] = target;
        }

        /// <summary>
        /// Maps a name to its kind. Keys use the default case-sensitive ordinal string comparison,
        /// so only exact spellings are found; a trailing slash or a change of case misses.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, TXlsxUriKind> ExSubject = new System.Collections.Generic.Dictionary<string, TXlsxUriKind>(); 
	    /// <summary>
	    /// Indexed by TXlsxUriKind value; kinds never registered stay null, so a lookup through them
	    /// yields null rather than an empty string.
	    /// </summary>
	    private readonly string[] LocationPrompt = new string[43];

        /// <summary>
        /// Leaves both lookup structures empty and every name field null. Only SpawnMethod fills
        /// them, so translation works through the two static instances.
        /// </summary>
        public TXlsxNamespaces(bool isStrict)
        {
          ReferenceRef = isStrict;
        }

        /// <summary>
        /// Returns one of the two shared instances, not a new object. Its string fields are
        /// writable, so any change made through it is seen by every caller.
        /// </summary>
        internal static TXlsxNamespaces ThenOutputIs(bool isStrict)
        {
            if (isStrict) return BasePriority;
            return ReturnUrlKey;
		}
		
        internal static string AddMany(string transitionalName)
        {
            TXlsxUriKind kind;
            if (!ReturnUrlKey.ExSubject.TryGetValue(transitionalName, out kind)) return "";
            return BasePriority.LocationPrompt[(int)kind];
        }

        internal static string ParseKeywords(string strictName)
        {
            TXlsxUriKind kind;
            if (!BasePriority.ExSubject.TryGetValue(strictName, out kind)) return "";
            return ReturnUrlKey.LocationPrompt[(int)kind];
        }

        /// <summary>
        /// Part URIs are relative with a leading slash and have one form for both modes.
        /// </summary>
        internal static readonly Uri Group = new Uri("/xl/workbook.xml", UriKind.Relative);
        internal static readonly Uri AllowMutiple = new Uri("/xl/sharedStrings.xml", UriKind.Relative);
        internal static readonly Uri CsDemo1 = new Uri("/xl/connections.xml", UriKind.Relative);
        internal static readonly Uri KeywordsVar = new Uri("/xl/xmlMaps.xml", UriKind.Relative);
		/// <summary>
		/// Ends without a number or extension, unlike the complete part names around it.
		/// </summary>
		internal static readonly Uri EndNodeDict = new Uri("/xl/queryTables/queryTable", UriKind.Relative);
        
		/// <summary>
		/// Unlike its neighbours, this is a string rather than a Uri, and it is static readonly
		/// rather than const.
		/// </summary>
		internal static readonly string AttrRe = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/powerPivotData";
        
        internal static readonly Uri TypeLevel = new Uri("/xl/styles.xml", UriKind.Relative);
        internal static readonly Uri Frequency = new Uri("/xl/theme/theme1.xml", UriKind.Relative);
        /// <summary>
        /// Theme part under the /theme/theme/ folder rather than /xl/theme/; ByValStr below sits in
        /// the same folder.
        /// </summary>
        internal static readonly Uri PointerRole = new Uri("/theme/theme/theme1.xml", UriKind.Relative);
        internal static readonly Uri AutoSend = new Uri("/xl/vbaProject.bin", UriKind.Relative);

        internal static readonly Uri GoogleTab = new Uri("/docProps/core.xml", UriKind.Relative);
        internal static readonly Uri PrefixAlias = new Uri("/docProps/app.xml", UriKind.Relative);
        internal static readonly Uri ParentModule = new Uri("/docProps/custom.xml", UriKind.Relative);

        internal static readonly Uri ByValStr = new Uri("/theme/theme/themeManager.xml", UriKind.Relative);

        /// <summary>
        /// Static initializers run in text order, so these two are built after the Uri fields
        /// above. SpawnMethod reads only constants, so that order does not change the results.
        /// Arguments follow SpawnMethod's parameter order, with the custom-properties name before
        /// the extended-properties name.
        /// </summary>
        private static readonly TXlsxNamespaces BasePriority = SpawnMethod(true, OrderHelper, ListDict, MutexName, MapSize, Label3, IMPLICIT);
        private static readonly TXlsxNamespaces ReturnUrlKey = SpawnMethod(false, OperatorRole, IdentitySym, ScrollInfo, Digits, GlobalLevel, MergeChunks);
    }
}
