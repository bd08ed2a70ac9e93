/*
 * Reads the workbook part of an Open XML spreadsheet into a TWorkbookGlobals, walking the XML with
 * one shared TOpenXmlReader. ParseBarrier is the entry point: it finds the workbook element, and
 * PagingStep sends each child element by name to a handler that reads attributes into globals
 * records, while unmatched elements go to XmlAndJson. Each container handler has the same shape:
 * an empty element is consumed and the handler returns early; otherwise PopToken gives the tag,
 * and the loop runs until UpdateTab reports that tag. Defined names are read in two passes:
 * BlogCodeSample stores each name without parsed tokens and appends its formula text to
 * nameFormulas, and AddPolygons later parses nameFormulas[i] into globals.Names[i], so both lists
 * must stay in the same order. The extension handlers set reader.YubicoButton to a namespace and
 * restore the old value in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads an Open XML workbook.xml file into an Excel model.
	/// </summary>
    internal partial class TXlsxReader : InstanceProxy
    {
        /// <summary>
        /// Workbook passed to the constructor; the formula parser in AddPolygons is built against
        /// it.
        /// </summary>
        [Borrower]
        private readonly ExcelFile xls;

        /// <summary>
        /// Reader shared by every handler here and by helper, so each handler must leave it
        /// positioned where the calling loop expects.
        /// </summary>
        [Borrower]
        private readonly TOpenXmlReader reader;

        /// <summary>
        /// DrawingML reader built in the constructor around the same reader, workbook, this object
        /// and context.
        /// </summary>
        internal TDrawingMLReader helper;

        [Borrower]
        internal TSharedStringTable VerBuild;

        [Borrower]
        internal TVirtualCellReader DoNotWrap;

        /// <summary>
        /// Client context handed to helper and to every formula parser that AddPolygons creates.
        /// </summary>
        private readonly FlexCel.Core.ClientType context;

        /// <summary>
        /// Copied from reader.QueryClause once, at construction.
        /// </summary>
        [Borrower]
        internal TXlsxNamespaces queryClause;

		/// <summary>
		/// Creates a reader that will read the workbook.
		/// </summary>
        internal TXlsxReader(TOpenXmlReader aReader, ExcelFile workbook, TSharedStringTable parts, TVirtualCellReader doNotWrap)
		{
            // A new ClientType is created only when doNotWrap is null; otherwise context keeps its
            // default null, and that null reaches helper and the formula parsers.
            if (doNotWrap == null)
            {
                this.context = new FlexCel.Core.ClientType();
            }
            this.reader = aReader;
            this.xls = workbook;
            // Must run after reader and xls are assigned, because their current values are passed
            // to the TDrawingMLReader along with this instance.
            this.helper = new TDrawingMLReader(reader, xls, this, context);

			VerBuild = parts;
			DoNotWrap = doNotWrap;
            queryClause = reader.QueryClause;
		}

        /// <summary>
        /// Encryption data of the underlying reader, or null when no reader is set.
        /// </summary>
        internal TEncryptionData NextLocalIndex
        {
            get
            {
                TOpenXmlReader sm = reader;

                // The field is copied to a local and checked, so a null reader gives null instead
                // of throwing.
                if (sm == null) return null;

                return sm.NextLocalIndex;
            }
        }

        /// <summary>
        /// The encryption of the package being read (<see cref="NextLocalIndex"/>), under the name the
        /// workbook reads the open password from once the workbook is loaded.
        /// </summary>
        internal TEncryptionData Encryption
        {
            get
            {
                // Returns the same object as NextLocalIndex; no copy is made.
                return NextLocalIndex;
            }
        }

		/// <summary>
		/// Entry point: result is set by reader.AskToCancel before any element is read, and the
		/// second value from that call is stored on globals.
		/// </summary>
		internal void ParseBarrier(TWorkbookGlobals globals, List<String> externalNames, List<String> nameFormulas,
            out bool result)
		{
            bool unused;
            reader.AskToCancel(out result, out unused);
            globals.wd9b533dfb6c1435190b5dfb0ec75e7a1 = unused;

            // Only an element named "workbook" is parsed; every other element reached while
            // CreateFrom returns true goes to XmlAndJson.
            while (reader.CreateFrom())
            {
                if (reader.OpenIdSelector() == "workbook")
                {
                    PagingStep(globals, externalNames, nameFormulas);
                }
                else reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Sends each direct child of the workbook element to its handler; unknown names go to
        /// XmlAndJson.
        /// </summary>
        private void PagingStep(TWorkbookGlobals globals, List<String> externalNames, List<String> nameFormulas)
        {
            // An empty workbook element has no children, so it is consumed and nothing else is
            // read.
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }
            // The tag taken here is what UpdateTab checks for, so the loop ends at this element's
            // own close and not at a nested one.
            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(endTag))
            {
                switch (reader.OpenIdSelector())
                {
                    case "bookViews":
                        GenBodyCode(globals);
                        break;
                    case "calcPr":
                        TestInclude(globals);
                        break;
                    case "customWorkbookViews":
                        CompareType(globals);
                        break;
                    case "definedNames":
                        GetThreeArgs(globals, nameFormulas);
                        break;
                    case "externalReferences":
                        SameValue(globals, externalNames);
                        break;
                    case "fileRecoveryPr":
                        GetTsiToken(globals);
                        break;
                    case "fileSharing":
                        NotACmd(globals);
                        break;
                    case "fileVersion":
                        ServerStatus(globals);
                        break;
                    case "functionGroups":
                        GetFilesIn(globals);
                        break;
                    case "oleSize":
                        Dirname(globals);
                        break;
                    case "pivotCaches":
                        // Same target list and handler as timelineCachePivotCaches in
                        // IsClsCompliant; the false flag tells the plain pivot caches apart from
                        // that case.
                        OnStatusLong(globals.t3e1d0843a56e484faed8273c45e68680, false);
                        break;
                    case "sheets":
                        GetLastLine1(globals);
                        break;
                    case "smartTagPr":
                        EnsureDateTime(globals);
                        break;
                    case "smartTagTypes":
                        BatchAsync(globals);
                        break;
                    case "webPublishing":
                        Detect(globals);
                        break;
                    case "webPublishObjects":
                        ParseExternal(globals);
                        break;
                    case "workbookPr":
                        CountDocs(globals);
                        break;
                    case "workbookProtection":
                        CloneIfShared(globals);
                        break;
                    case "extLst":
                        Array2(globals);
                        break;
                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads extLst: an empty one is kept whole through AddSpace, each ext child goes to
        /// InferredType2D, and any other child is wrapped in a BsonMaxKey and kept through
        /// GetTimestamp.
        /// </summary>
        private void Array2(TWorkbookGlobals globals)
        {
            if (reader.IsEmptyElement)
            {
                globals.AddSpace(new TKeptXmlElement(reader));
                return;
            }

            String uxmlSelector = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(uxmlSelector))
            {
                if (reader.OpenIdSelector() == "ext")
                {
                    InferredType2D(globals);
                }
                else
                    globals.GetTimestamp(new BsonMaxKey(reader, null, null, null, null, null));
            }
        }

        /// <summary>
        /// The ext element's uri attribute selects the handler; two uris share TestVersion and two
        /// share TestMapUInt32, and an unknown or missing uri is kept with its uri through
        /// GetTimestamp so the extension is not lost.
        /// </summary>
        private void InferredType2D(TWorkbookGlobals globals)
        {
            string uri = reader.GetAttribute("uri");
            switch (uri)
            {
                case "{876F7934-8845-4945-9796-88D515C7AA90}":
                    // Passed by ref, so AddSnapshot can assign the globals field itself, not only
                    // change the object it points to.
                    AddSnapshot(ref globals.qa91d6309c437406f9bf54413e501761b, false);
                    break;
                case "{BBE1A952-AA13-448e-AADC-164F8A28A991}":
                    TestVersion(globals);
                    break;
                case "{79F54976-1DA5-4618-B147-ACDE4B953A38}":
                case "{79F54976-1DA5-4618-B147-4CDE4B953A38}":
                    globals.TestMapUInt32(new BsonMaxKey(reader, null, null, null, null, uri));
                    break;

                case "{841E416B-1EF1-43b6-AB56-02D37102CBD5}":
                    AddSnapshot(ref globals.zbcb994c1ffa44f10ad74b08927c80d1b, false);
                    break;
                case "{983426D0-5260-488c-9760-48F4B6AC55F4}":
                    globals.ConvertNum(new BsonMaxKey(reader, null, null, null, null, uri)); break;

                case "{A2CB5862-8E78-49c6-8D9D-AF26E26ADB89}":
                    IsClsCompliant(globals); break;

                case "{D0CA8CA8-9F24-4464-BF8E-62219DCF47F9}":
                    GetFileSystem(globals); break;

                case "{46BE6895-7355-4a93-B00E-2C351335B9C9}":
                    TestVersion(globals);
                    break;
                default:
                    globals.GetTimestamp(new BsonMaxKey(reader, null, null, null, null, uri));
                    break;
            }
        }

        /// <summary>
        /// Reads slicer cache references, with the reader's YubicoButton set to the 2009/9
        /// namespace for the duration.
        /// </summary>
        private void TestVersion(TWorkbookGlobals globals)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }
            // The previous value is saved so the finally block can restore it even on an early
            // return or an exception.
            String tabOid = reader.YubicoButton;

            reader.YubicoButton = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";

            try
            {
                String endTag = reader.PopToken();
                if (!reader.CreateFrom()) return;

                while (!reader.UpdateTab(endTag))
                {
                    switch (reader.OpenIdSelector())
                    {
                        // A name qualified with the 2010/11 namespace is a different case from a
                        // plain "slicerCaches"; the flag sent to UseMockAdapter keeps the two
                        // apart.
                        case "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main:slicerCaches":
                            UseMockAdapter(globals, true);
                            break;
                        case "slicerCaches":
                            UseMockAdapter(globals, false);
                            break;
                        default:
                            reader.XmlAndJson();
                            break;
                    }
                }
            }
            finally
            {
                reader.YubicoButton = tabOid;
            }
        }

        /// <summary>
        /// Walks a slicerCaches list and sends each slicerCache child to StopTimer with the flag
        /// from TestVersion unchanged.
        /// </summary>
        private void UseMockAdapter(TWorkbookGlobals globals, bool extended)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(endTag))
            {
                if (reader.OpenIdSelector() == "slicerCache")
                {
                    StopTimer(globals, extended);
                }
                else reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Resolves the id attribute through ColorLiterals and adds the result to one of two
        /// globals lists: the extended list when extended is true, the other otherwise.
        /// </summary>
        private void StopTimer(TWorkbookGlobals globals, bool extended)
        {
            string id = reader.GetNextElement("id");
            String r = ColorLiterals(id);

            if (extended)
            {
                globals.u4b6e45ccf5064b86ba55177cece5749c.Add(r);
            }
            else globals.n329acf205cfc49afb4e44f654c795b53.Add(r);

            // Called only after ColorLiterals, which moves the reader between its calls and
            // returns.
            reader.AsJEnumerable();
        }

        /// <summary>
        /// Gets a string for id by calling OneWayBind with the 2009/9 namespace, then CreateFrom,
        /// then XmlAndJson, whose result is returned, then DoAsPostAsync; the calls must keep this
        /// order, and the 2009/9 namespace is the only difference from BytesToHex.
        /// </summary>
        internal String ColorLiterals(String id)
        {
            reader.OneWayBind(id, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main", false);
            reader.CreateFrom();
            String r = reader.XmlAndJson();
            reader.DoAsPostAsync();
            return r;
        }

        /// <summary>
        /// Within this extension only the 2010/11-qualified timelineCachePivotCaches is read, into
        /// the same list as pivotCaches but with the flag set to true.
        /// </summary>
        private void IsClsCompliant(TWorkbookGlobals globals)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }
            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(endTag))
            {
                switch (reader.OpenIdSelector())
                {
                    case "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main:timelineCachePivotCaches":
                        OnStatusLong(globals.t3e1d0843a56e484faed8273c45e68680, true);
                        break;
                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Like TestVersion, but sets YubicoButton to the 2010/11 namespace so the plain name
        /// "timelineCacheRefs" matches; the old value is restored in finally.
        /// </summary>
        private void GetFileSystem(TWorkbookGlobals globals)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }
            String tabOid = reader.YubicoButton;

            reader.YubicoButton = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";

            try
            {
                String endTag = reader.PopToken();
                if (!reader.CreateFrom()) return;

                while (!reader.UpdateTab(endTag))
                {
                    switch (reader.OpenIdSelector())
                    {
                        case "timelineCacheRefs":
                            MemberIsHidden(globals);
                            break;
                        default:
                            reader.XmlAndJson();
                            break;
                    }
                }
            }
            finally
            {
                reader.YubicoButton = tabOid;
            }
        }

        /// <summary>
        /// Sends each timelineCacheRef child to VisitAttribute; all other children go to
        /// XmlAndJson.
        /// </summary>
        private void MemberIsHidden(TWorkbookGlobals globals)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }
            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(endTag))
            {
                if (reader.OpenIdSelector() == "timelineCacheRef")
                {
                    VisitAttribute(globals);
                }
                else reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Resolves the id attribute through BytesToHex and appends the result to a globals list.
        /// </summary>
        private void VisitAttribute(TWorkbookGlobals globals)
        {
            string rIDToken = reader.GetNextElement("id");
            String r = BytesToHex(rIDToken);

            globals.y7e9469b80b8f4b0f80e939f29f7ef44a.Add(r);
            reader.AsJEnumerable();
        }

        /// <summary>
        /// Same call order as ColorLiterals, bound to the 2010/11 namespace instead.
        /// </summary>
        internal String BytesToHex(String id)
        {
            reader.OneWayBind(id, "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main", false);
            reader.CreateFrom();
            String path = reader.XmlAndJson();
            reader.DoAsPostAsync();
            return path;
        }

        /// <summary>
        /// Second pass over defined names: nameFormulas[i] belongs to globals.Names[i], so Names
        /// must hold at least as many entries as nameFormulas.
        /// </summary>
        internal void AddPolygons(TWorkbookGlobals globals, List<String> nameFormulas)
        {
            for (int i = 0; i < nameFormulas.Count; i++)
            {
                String fm = nameFormulas[i];

                int cellIndex = 0;
                // A negative value falls back to selection 0; for example -1 gives 0, and 2 gives
                // 2.
                int cellIdCount = globals.Names[i].MachineHash;
                if (cellIdCount >= 0) cellIndex = cellIdCount;
                String sel = globals.MakeSelection(cellIndex);
                // Raising applies only when the workbook is not in RecoveryMode and
                // ErrorOnXlsxInvalidName is set in ErrorActions; any other combination turns a bad
                // name into #REF! and loading goes on.
                bool wasErrOnXlsxInvalidName = !globals.Xls.RecoveryMode && (globals.Xls.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0;
                TParseErrorMode errType = wasErrOnXlsxInvalidName ? TParseErrorMode.AlwaysRaise : TParseErrorMode.NeverRaise;
                FlexCel.Core.TFormulaParser parser = new FlexCel.Core.TFormulaParser(this.xls, true, -1, true, fm, errType, true, true, sel, TFmReturnType.Ref, false);
                parser.CastValid(this.context);

                try
                {
                    parser.Parse();
                    // A formula that parses with errors still gets a value: a single #REF! error
                    // token instead of its tokens.
                    if (parser.HasErrors)
                    {
                        globals.Names[i].v7283bcc6acff4ac2be981eddd9ba8ba0 = new TParsedTokenList(new TParsedToken[] { new TErrorConstToken(TFlxFormulaErrorValue.ErrRef) });
                    }
                    else
                    {
                        TParsedTokenList ret = parser.GetParsedTokens();
                        globals.Names[i].v7283bcc6acff4ac2be981eddd9ba8ba0 = ret;
                    }
                }
                catch (FlexCelException)
                {
                    // The trace entry is written before the rethrow decision, so a bad name is
                    // recorded whether or not loading stops.
                    if (FlexCelTrace.Enabled)
                    {
                        FlexCelTrace.Write(new TXlsxInvalidNameError(
                            XlsMessages.GetString(XlsErr.ErrBadName, globals.Names[i].Name, 0),
                            globals.Xls.ActiveFileName,
                            globals.Names[i].Name,
                            nameFormulas[i]
                            ));
                    }

                    if (wasErrOnXlsxInvalidName) throw;

                    globals.Names[i].v7283bcc6acff4ac2be981eddd9ba8ba0 = new TParsedTokenList(new TParsedToken[] { new TErrorConstToken(TFlxFormulaErrorValue.ErrRef) });
                }
            }
        }


        /// <summary>
        /// Reads bookViews; each workbookView child becomes one TWindow1Record through
        /// EvalException.
        /// </summary>
        private void GenBodyCode(TWorkbookGlobals globals)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            globals.ClauseHandlers = new TWindow1Record[0]; // the file gives its own windows: the one a new workbook starts with is dropped

            while (!reader.UpdateTab(endTag))
            {
                if (reader.OpenIdSelector() == "workbookView")
                {
                    EvalException(globals);
                }
                else reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Builds a window record from a workbookView element's attributes and keeps its children
        /// as TKeptXmlElement.
        /// </summary>
        private void EvalException(TWorkbookGlobals globals)
        {
            globals.Define();
            TWindow1Record a = new TWindow1Record();
            // The record goes into the last index of ClauseHandlers right after Define, which
            // depends on Define leaving a slot there, as GenBodyCode sets the array to empty.
            globals.ClauseHandlers[globals.ClauseHandlers.Length - 1] = a;

            a.a1494f6665b6b41c6825ac35ac6974499 = reader.Remember("activeTab", 0);
            a.qbe590422677044569b0ad47d53eb2f34 = reader.Remember("firstSheet", 0);
            a.q32e8b716c2a8493a85f5cf66995b789f = reader.Remember("xWindow", 0);
            a.p62a8222aea66430ca043e16b2e18acf8 = reader.Remember("yWindow", 0);
            a.rf1a6d140a2b94a078a771f7e634342da = reader.Remember("windowWidth", 0);
            a.ucd95ad32ccb344829472f453e8ba5561 = reader.Remember("windowHeight", 0);
            // Missing attributes give 0, except tabRatio, which defaults to 600.
            a.v61525ecf25f4447e935756b933296979 = reader.Remember("tabRatio", 600);

            // The last flag is inverted: autoFilterDateGrouping defaults to true, so an absent
            // attribute stores false.
            a.gba9823efacfc4c84be9dc5bad3899828 = FlexCel.Core.ByteArrayConverter.PackFlags(new bool[]
            {
                false,
                reader.CanHandleType("minimized", false),
                false,
                reader.CanHandleType("showHorizontalScroll", true),
                reader.CanHandleType("showVerticalScroll", true),
                reader.CanHandleType("showSheetTabs", true),
                !reader.CanHandleType("autoFilterDateGrouping", true)
            });

            // Hidden ORs in 1 and veryHidden ORs in 4; "visible", any other value or a missing
            // attribute leaves the packed flags as they are.
            switch (reader.GetAttribute("visibility"))
            {
                case "hidden":
                    a.gba9823efacfc4c84be9dc5bad3899828 |= 1;
                    break;
                case "veryHidden":
                    a.gba9823efacfc4c84be9dc5bad3899828 |= 4;
                    break;
            }

            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }
            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(endTag))
            {
                a.TrimGenId(new TKeptXmlElement(reader));
            }
        }

        /// <summary>
        /// Reads calcPr attributes into calculation settings; the element has no children to walk,
        /// so it ends with AsJEnumerable.
        /// </summary>
        private void TestInclude(TWorkbookGlobals globals)
        {
            long calcId = reader.FindFiles("calcId", 0);
            // A calcId of 0, which is also the value when the attribute is missing, creates no
            // TRecalcIdRecord.
            if (calcId != 0)
                globals.ClearOne = new TRecalcIdRecord(calcId);

            // Only autoNoTable and manual change DevOpsScope; "auto" or a missing attribute leaves
            // it as it was.
            switch (reader.GetAttribute("calcMode"))
            {
                case "autoNoTable": globals.ForceJson.DevOpsScope = TSheetCalcMode.AutomaticExceptTables; break;
                case "manual": globals.ForceJson.DevOpsScope = TSheetCalcMode.Manual; break;
            }

            globals.n34e11d148c7f47459c307a43e778eaa7 = reader.CanHandleType("fullCalcOnLoad", false);
            // Any value other than "R1C1", including a missing attribute, gives true.
            globals.ForceJson.GuidField = reader.GetAttribute("refMode") != "R1C1";
            globals.ForceJson.HtmlFeedCodec = reader.CanHandleType("iterate", false);
            // Defaults are 100 for iterateCount and 0.001 for iterateDelta.
            globals.ForceJson.Aspect11 = reader.Remember("iterateCount", 100);
            globals.ForceJson.DataFormat = reader.ApplyCondition("iterateDelta", 1E-03);
            //this one is inverted
            globals.ColumnStrProp1 = !reader.CanHandleType("fullPrecision", true);

            globals.ForceJson.GetByOid = reader.CanHandleType("calcOnSave", true);
            if (reader.CanHandleType("concurrentCalc", true))
            {
                // With concurrent calculation on, the count is read and is -1 when the attribute
                // is missing.
                globals.f2e6316aa3435403199b52938e4757888 = reader.Remember("concurrentManualCount", -1);
            }
            else globals.f2e6316aa3435403199b52938e4757888 = 0; //don't allow multithreaded calc.

            globals.if695ad4b01334fc1afb839f8a3712975 = reader.CanHandleType("forceFullCalc", false);

            reader.AsJEnumerable();
        }

        /// <summary>
        /// customWorkbookViews is passed to XmlAndJson and nothing is stored from it.
        /// </summary>
        private void CompareType(TWorkbookGlobals globals)
        {
            reader.XmlAndJson();
        }

        /// <summary>
        /// Reads definedNames; each definedName child adds one name and one formula string, keeping
        /// the two lists in step for AddPolygons.
        /// </summary>
        private void GetThreeArgs(TWorkbookGlobals globals, List<String> nameFormulas)
        {
            if (reader.IsEmptyElement)
            {
                reader.CreateFrom();
                return;
            }

            String endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(endTag))
            {
                if (reader.OpenIdSelector() == "definedName")
                {
                    BlogCodeSample(globals, nameFormulas);
                }
                else
                    reader.XmlAndJson();
            }
        }

        /// <summary>
        /// Creates a name record with no parsed tokens; the formula text is parsed later by
        /// AddPolygons.
        /// </summary>
        private void BlogCodeSample(TWorkbookGlobals globals, List<String> nameFormulas)
        {
            bool isReference;
            // The name attribute goes through GetReplies, which also sets isReference; the stored
            // name is its return value.
            String refersTo = TXlsNamedRange.GetReplies(reader.GetAttribute("name"), out isReference);
            // Option bits: hidden 0x1, function 0x2, vbProcedure 0x4, xlm 0x8, 0x10 always clear,
            // reference 0x20, functionGroupId from bit 6, publishToServer 0x2000,
            // workbookParameter 0x4000; for example function with group 3 gives 0x2 | 0xC0 = 0xC2.
            UInt32 options =
                (reader.CanHandleType("hidden", false) ? 0x1U : 0) |
                (reader.CanHandleType("function", false) ? 0x2U : 0) |
                (reader.CanHandleType("vbProcedure", false) ? 0x4U : 0) |
                (reader.CanHandleType("xlm", false) ? 0x8U : 0) |
                0 |
                (isReference ? 0x20U : 0) |
                ((uint)reader.Remember("functionGroupId", 0) << 6 ) |
                (reader.CanHandleType("publishToServer", false) ? 0x2000U : 0) |
                (reader.CanHandleType("workbookParameter", false) ? 0x4000U : 0)
                ;

            String shortcutKey = reader.GetAttribute("shortcutKey");
            // A missing localSheetId gives -1; the optional text attributes are passed exactly as
            // GetAttribute returns them.
            TNameRecord x = new TNameRecord(0x18, (TParsedTokenList)null, (int)options, refersTo, shortcutKey, reader.Remember("localSheetId", -1),
                reader.GetAttribute("customMenu"), reader.GetAttribute("description"), reader.GetAttribute("help"), 
                reader.GetAttribute("statusBar"), reader.GetAttribute("comment"));
            globals.Names.Teardown(x);

            // Added right after the name record so that its index in nameFormulas lines up with
            // the record's index in globals.Names.
            nameFormulas.Add(reader.ListFiles());
        }
    }
}
