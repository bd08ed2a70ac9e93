/*
 * Loads one worksheet-type part of an xlsx package into a sheet object and adds it to the
 * workbook. GetBottomPt picks the sheet class from the root element name, and OnDetaching walks
 * that root's children, sending each known element name to its own reader method. Unknown elements
 * are kept as TKeptXmlElement entries on the sheet. While reading, OnDetaching fills an IndexInfo
 * with collections (Info.DefaultTarget, CachedFiles, ReadOnlyField, Observer) that GetBottomPt
 * uses afterwards to load drawings, legacy shapes and objects. Every method shares the reader
 * cursor and a common loop: take a token with PopToken, advance with CreateFrom, and read children
 * until UpdateTab (LoadEditText in OnDetaching) reports the element closed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader : InstanceProxy
    {
        /// <summary>
        /// Loads the related part only when TestAddressOf returns exactly one address. With zero or
        /// with two or more addresses, nothing is read.
        /// </summary>
        internal void TestDayOfMonth(TWorkbookGlobals Order, TSheet List)
        {
            var adrs = reader.TestAddressOf(queryClause.NewPageBlob);
            if (adrs != null && adrs.Count == 1)
            {
                SetAutoIndexId(Order, List, adrs[0]);
            }
        }


        /// <summary>
        /// CountIs2 comes before ReadInto and DoAsPostAsync after the loop, so together they
        /// bracket the read of the related part. Only singleXmlCells root elements are parsed, and
        /// any other element is skipped whole with XmlAndJson.
        /// </summary>
        private void SetAutoIndexId(TWorkbookGlobals Order, TSheet List, string key)
        {
            reader.CountIs2();
            reader.ReadInto(key, queryClause.TestModelJson);
            while (reader.CreateFrom())
            {
                switch (reader.OpenIdSelector())
                {
                    case "singleXmlCells":
                        SetCausedBy(Order, List.Model);
                        break;
                    default:
                        reader.XmlAndJson();
                        break;
                }
            }

            reader.DoAsPostAsync();
        }

        private void SetCausedBy(TWorkbookGlobals Order, Model1 Model1)
        {
            // The root's attributes are stored before any child is read, because the reader moves
            // on once CreateFrom is called.
            Model1.Node = reader.GetResults();
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();
            if (!reader.CreateFrom()) return;

            // The child's name is never checked. Each child element creates a new TSingleXmlCell
            // through ContainsPoint and is parsed as one.
            while (!reader.UpdateTab(loopTab))
            {
                TSingleXmlCell singleXmlCell = Model1.ContainsPoint();
                CompileLayout(Order, singleXmlCell);
            }
        }

        private void CompileLayout(TWorkbookGlobals Order, TSingleXmlCell SingleXmlCells)
        {
            // The element name comes from DeleteMin. All attributes are kept in Results, and only
            // r and id are also decoded below.
            SingleXmlCells.NoticeError = reader.DeleteMin();
            SingleXmlCells.Results = reader.GetResults();

            foreach (TXlsxAttribute t in SingleXmlCells.Results!)
            {
                if (t.Child1 == "r")
                {
                    SingleXmlCells.LocalCanWrite = new TCellAddress(t.Declined);
                    continue;
                }
                if (t.Child1 == "id")
                {
                    // The id is parsed with the invariant culture, so id="12" gives FirstKey 12 on
                    // any machine. A non-numeric value makes Convert.ToInt32 throw. The parsed id
                    // is also passed to Order.XmlnsNamespace.NameConflict.
                    SingleXmlCells.FirstKey = Convert.ToInt32(t.Declined, CultureInfo.InvariantCulture);
                    Order.XmlnsNamespace.NameConflict(SingleXmlCells.FirstKey);
                    continue;
                }

            }

            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();

            if (!reader.CreateFrom()) return;
            // Each child is consumed by XmlAndJson, and its return value is handed to
            // GetAllGroups, so children are kept rather than decoded.
            while (!reader.UpdateTab(loopTab))
            {
                SingleXmlCells.GetAllGroups(reader.XmlAndJson());
            }
        }

        internal void GetBottomPt(string address, TSheetList Workbook, TWorkbookGlobals Order)
        {
            // A null address is passed to XlsMessages.ThrowException with ErrExcelInvalid.
            if (address == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

            TSheet List = null!;
            FlexCel.Core.IndexInfo Info = new FlexCel.Core.IndexInfo();

            // An empty or whitespace-only address adds a blank TWorksheet and reads nothing. The
            // post-processing below then runs on an empty IndexInfo.
            if (address.Trim().Length == 0)
            {
                List = Workbook[Workbook.MultiQualifier(new TWorksheet(Order, false, false, Guid.NewGuid()))];
            }
            else
            {
                reader.MarshalParamTo(address);
                while (reader.CreateFrom())
                {
                    switch (reader.OpenIdSelector())
                    {
                        case "chartsheet":
                            List = Workbook[Workbook.MultiQualifier(new TChartSheet(Order, false, false, false, Guid.NewGuid()))];
                            List.MatchFor();
                            OnDetaching(List, Workbook.Version, Info);
                            break;
                        case "worksheet":
                            List = Workbook[Workbook.MultiQualifier(new TWorksheet(Order, false, false, Guid.NewGuid()))];
                            OnDetaching(List, Workbook.Version, Info);
                            // When DoNotWrap reports Done, the whole method returns at once, so
                            // LoadLayout, EndInvoke, TestDayOfMonth and all the drawing and object
                            // loading after it are skipped.
                            if (DoNotWrap != null && DoNotWrap.Done) return;
                            break;
                        case "dialogsheet":
                            List = Workbook[Workbook.MultiQualifier(new TWorksheet(Order, false, false, Guid.NewGuid()))];

                            // A dialogsheet is read as an ordinary TWorksheet. These three flags
                            // are the only thing that sets it apart.
                            List.DefaultUser.MachineKeyImpl.IncludesFilter = true;
                            List.LocalId.VisitedFile = false;
                            List.LocalId.ButtonOk = true;

                            OnDetaching(List, Workbook.Version, Info);
                            break;

                        default:
                            // An element that is not one of the three names above becomes a
                            // CustomStore when it is named macrosheet or when FixObjectType equals
                            // the Excel 2006 main namespace string. Anything else becomes a
                            // ModuleReader that keeps the whole element.
                            if (reader.DeleteMin() == "macrosheet" || reader.FixObjectType() == "http://schemas.microsoft.com/office/excel/2006/main")
                            {
                                List = Workbook[Workbook.MultiQualifier(new CustomStore(Order, false, false, Guid.NewGuid()))];
                                OnDetaching(List, Workbook.Version, Info);
                            }
                            else
                            {
                                List = Workbook[Workbook.MultiQualifier(new ModuleReader(Order, false, false, Guid.NewGuid()))];
                                MinPowers(((ModuleReader)List));
                            }

                            break;
                    }
                }

                // These three calls run only for a non-empty address, after the main part has been
                // read.
                LoadLayout(Order, List);
                EndInvoke(List);
                TestDayOfMonth(Order, List);
            }

            // Info was filled while OnDetaching read the sheet; for example, the legacyDrawingHF
            // case fills ReadOnlyField and legacyDrawing fills CachedFiles. So every step from
            // here on depends on that read having run first.
            UpgradeModes(List.EventUpdated, Info.ReadOnlyField);

            // StylesFound collects what ForEach, FixIndentation and their helpers report, and
            // HomeIs consumes it.
            var StylesFound = new ChainsawTarget();

            ForEach(Info.CachedFiles, Workbook.Version, List, Info, StylesFound);

            // With ReferenceRef set, HomeIs runs once here before the shapes and objects are
            // loaded, whatever StylesFound holds. Without it, HomeIs runs at the end, and only if
            // StylesFound.Count is above 0. When the flag is false and the count is 0, HomeIs is
            // never called.
            if (queryClause.ReferenceRef)
            {
                HomeIs(List, StylesFound);
            }

            FixIndentation(Info, List, Workbook.Version, StylesFound);
            ParseThousands(Info, List, Workbook.Version);

            if (StylesFound.Count > 0 && !queryClause.ReferenceRef)
            {
                HomeIs(List, StylesFound);
            }
        }


        private void FixIndentation(FlexCel.Core.IndexInfo Info, TSheet List, int Version, ChainsawTarget StylesFound)
        {
            // One CellsSet is shared by every DefaultTarget entry, so InOrder at the end sees the
            // entries from all drawings together.
            TXlsxShapesById CellsSet = new TXlsxShapesById();
            for (int m = 0; m < Info.DefaultTarget.Count; m++)
            {
                helper.IndexerGetter(Info.DefaultTarget[m], List, Version, Info, StylesFound, CellsSet);
            }

            if (List.NonceLock.ObjectCache.IsHole != null)
            {
                List.NonceLock.ObjectCache.IsHole.OpenBlock();
            }

            // InOrder has to come after the loop, or it would see CellsSet with only part of the
            // entries filled in.
            if (List.NonceLock.ObjectCache.FirstQpcValue != null)
            {
                List.NonceLock.ObjectCache.FirstQpcValue.InOrder(CellsSet);
            }
        }
        private void ParseThousands(FlexCel.Core.IndexInfo Info, TSheet List, int Version)
        {
            // The whole ReportErrors list is ignored when GetSymReader returns false. Entries for
            // which SetTags returns true are skipped one by one.
            if (!Info.ReportErrors.GetSymReader()) return;
            for (int m = 0; m < Info.ReportErrors.Count; m++)
            {
                if (Info.ReportErrors.SetTags(m)) continue;
                TObjectProperties props = Info.ReportErrors.ValidateOutput(m);
                // An ActiveX or OLE object drawn in VML only (as Excel 2007 and this writer save it) takes its
                // <controls> or <oleObjects> entry here, as a DrawingML shape does in LoadNameStream.
                FlexCel.Core.HttpCompleted extra = null!;
                // Only Picture objects whose converted JsClustered key is found in Info.Observer
                // take data from the matching chunk. Every other object is passed on with extra
                // left null.
                if (props.LpszClass.ObjectType == TObjectType.Picture && Info.Observer.TryGetValue(TDrawing.SetIDList(props.JsClustered), out FlexCel.Core.BsonChunk chunk))
                {
                    chunk.ExpectWeak(props);
                    props.LpszClass.Mscorlib = chunk.OpenSetType;
                    // Mscorlib and DefaultResult are both set from chunk.OpenSetType, so one is
                    // always the opposite of the other.
                    props.LpszClass.DefaultResult = !chunk.OpenSetType;
                    extra = chunk.AnsiClass;
                }
                List.NonceLock.HexToBinary(xls, null!, Version, List, props, extra);
            }
        }
        private void MinPowers(ModuleReader Sheet)
        {
            // Everything inside the root element is kept whole as a single TKeptXmlElement. No
            // child is decoded.
            Sheet.AddSpace(new TKeptXmlElement(reader));
        }

        private void OnDetaching(TSheet List, int Version, FlexCel.Core.IndexInfo Info)
        {
            // GetBundles runs on the new sheet before any element is read. The reader is then set
            // with LogException(TExcelFileFormat.v2013).
            List.GetBundles();
            reader.LogException(TExcelFileFormat.v2013);

            // If IsInputMode is set, or CreateFrom finds nothing to read, CreatePlugin is still
            // called before returning. So a sheet with no children gets the same finishing step as
            // a full one.
            if (reader.IsInputMode)
            {
                reader.CreatePlugin();
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();

            if (!reader.CreateFrom())
            {
                reader.CreatePlugin();
                return;
            }

            // Each case reads its element itself and must leave the reader past it. The default
            // case keeps the element whole, so names not listed here are stored instead of lost.
            while (!reader.LoadEditText(loopTab))
            {
                switch (reader.OpenIdSelector())
                {
                    case "autoFilter":
                        TearDown(List, Version);
                        break;
                    case "cellWatches":
                        TestWhereBNot(List);
                        break;
                    case "colBreaks":
                        ApplyTransform(List);
                        break;
                    case "cols":
                        CheckIt(List);
                        break;
                    case "conditionalFormatting":
                        ValidateDate(List, false);
                        break;
                    case "controls":
                        TestNotRegex(List, Info.Observer);
                        break;
                    case "customProperties":
                        Command4(List);
                        break;
                    case "customSheetViews":
                        GetTableInfo(List);
                        break;
                    case "dataConsolidate":
                        WriteJsonDates(List);
                        break;
                    case "dataValidations":
                        CenterViewOn(List, false);
                        break;
                    case "dimension":
                        GetVisualColor(List);
                        break;
                    case "drawing":
                        Test2x2(List, Version, Info.DefaultTarget);
                        break;
                    case "headerFooter":
                        SerializeStack(List.RouteTries);
                        break;
                    case "hyperlinks":
                        Decompress(List);
                        break;
                    case "ignoredErrors":
                        FixupElement(List);
                        break;
                    case "legacyDrawing":
                        AttachTokens(List, Info.CachedFiles);
                        break;
                    case "legacyDrawingHF":
                        TheFirstRoute(List, Info.ReadOnlyField);
                        break;
                    case "mergeCells":
                        MediaBubbling3(List);
                        break;
                    case "oleObjects":
                        AsUnmapKeys(List, Info.Observer);
                        break;
                    case "pageMargins":
                        // Page margins are read from these four attribute names, passed in this
                        // order into List.RouteTries.
                        StubPipeline(List.RouteTries, "left", "top",
                            "right", "bottom");
                        break;
                    case "pageSetup":
                        GetMagnitude(List.RouteTries);
                        break;
                    case "phoneticPr":
                        GetFreeMem(List);
                        break;
                    case "picture":
                        GenericMethod(List);
                        break;
                    case "printOptions":
                        Locate(List);
                        break;
                    case "protectedRanges":
                        ResultUpdated(List);
                        break;
                    case "rowBreaks":
                        GetNavigator(List);
                        break;
                    case "scenarios":
                        TryJoin(List);
                        break;
                    case "sheetCalcPr":
                        Example2(List);
                        break;
                    case "sheetData":
                        LoadSchemaSet(List, Version);
                        // Same early exit as in GetBottomPt: once Done is set after sheetData, the
                        // elements that follow are not read.
                        if (DoNotWrap != null && DoNotWrap.Done) return;
                        break;
                    case "sheetFormatPr":
                        IsVoid(List);
                        break;
                    case "sheetPr":
                        FormatSpeed(List);
                        break;
                    case "sheetProtection":
                        TestMod(List);
                        break;
                    case "sheetViews":
                        StarRegister2(List);
                        break;
                    case "smartTags":
                        OnMouseUp(List);
                        break;
                    case "sortState":
                        AssignValue(List);
                        break;
                    case "tableParts":
                        GetLeaseId(List, Version);
                        break;
                    case "webPublishItems":
                        AtomHat5(List);
                        break;
                    case "extLst":
                        ReadElements(List);
                        break;
                    default:
                        List.AddSpace(new TKeptXmlElement(reader));
                        break;
                }
            }
        }


        private void ReadElements(TSheet Sheet)
        {
            // Unlike most readers here, an extLst in IsInputMode is not dropped. It is stored
            // whole on the sheet.
            if (reader.IsInputMode)
            {
                Sheet.AddSpace(new TKeptXmlElement(reader));
                return;
            }

            var loopTab = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(loopTab))
            {
                if (reader.OpenIdSelector() == "ext")
                {
                    ToAbsoluteUrl(Sheet);
                }
                else
                {
                    // A non-ext child is kept as a BsonMaxKey with no uri.
                    Sheet.GetScanner(new BsonMaxKey(reader, null, null, null, null, null));
                }
            }
        }

        private void ToAbsoluteUrl(TSheet Sheet)
        {
            var uri = reader.GetAttribute("uri");

            // The uri attribute is compared with five fixed values, ignoring case. Two of them
            // share AsDynamic and differ only in the list they fill: WindowTitle or
            // SimpleCharacters.
            if (string.Equals(uri, "{78C0D931-6437-407d-A8EE-F0AAD7539E65}", StringComparison.OrdinalIgnoreCase))
            {
                ToBingAddress(Sheet);
            }
            else if (string.Equals(uri, "{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}", StringComparison.OrdinalIgnoreCase))
            {
                ThisIsHome(Sheet);
            }
            else if (string.Equals(uri, "{A8765BA9-456A-4dab-B4F3-ACF838C121DE}", StringComparison.OrdinalIgnoreCase))
            {
                AsDynamic(Sheet.WindowTitle);
            }
            else if (string.Equals(uri, "{3A4CF648-6AED-40f4-86FF-DC5316D8AED3}", StringComparison.OrdinalIgnoreCase))
            {
                AsDynamic(Sheet.SimpleCharacters);
            }
            else if (string.Equals(uri, "{7E03D99C-DC04-49d9-9315-930204A7B6E9}", StringComparison.OrdinalIgnoreCase))
            {
                SetValue2(Sheet);
            }
            else
            {
                // An extension with an unrecognised uri is kept with that uri as its last
                // argument.
                Sheet.GetScanner(new BsonMaxKey(reader, null, null, null, null, uri));
            }
        }
        private void AsDynamic(List<string> SlicerList)
        {
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            // The YubicoButton string is swapped only after the IsInputMode check. It is restored
            // in the finally block, so the early return at CreateFrom, or an exception, still puts
            // the old value back.
            string savedNmSpace = reader.YubicoButton;
            reader.YubicoButton = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";

            try
            {
                var loopTab = reader.PopToken();
                if (!reader.CreateFrom()) return;

                while (!reader.UpdateTab(loopTab))
                {
                    // Only slicerList children are read. Everything else is skipped, so SlicerList
                    // only grows when a slicer appears under a slicerList.
                    if (reader.OpenIdSelector() == "slicerList")
                    {
                        CheckReply(SlicerList);
                    }
                    else
                    {
                        reader.XmlAndJson();
                    }
                }
            }
            finally
            {
                reader.YubicoButton = savedNmSpace;
            }
        }
        private void CheckReply(List<string> SlicerList)
        {
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(loopTab))
            {
                if (reader.OpenIdSelector() == "slicer")
                {
                    ProcessError(SlicerList);
                }
                else
                {
                    reader.XmlAndJson();
                }
            }
        }
        private void ProcessError(List<string> LstIds)
        {
            // The id value is converted by ColorLiterals and added without checking for
            // duplicates, so the same id appearing twice adds two entries. AsJEnumerable then
            // moves the reader past the element.
            var valApid = reader.GetNextElement("id");

            var listUniqueId = ColorLiterals(valApid);
            LstIds.Add(listUniqueId);
            reader.AsJEnumerable();
        }

        private void SetValue2(TSheet Sheet)
        {
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            // Same save-and-restore of YubicoButton as in AsDynamic, here with a different string
            // for the timeline extension.
            string savedNmSpace = reader.YubicoButton;
            reader.YubicoButton = "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main";
            try
            {
                var loopTab = reader.PopToken();
                if (!reader.CreateFrom()) return;

                while (!reader.UpdateTab(loopTab))
                {
                    if (reader.OpenIdSelector() == "timelineRefs")
                    {
                        PrintToConsole(Sheet);
                    }
                    else
                    {
                        reader.XmlAndJson();
                    }
                }
            }
            finally
            {
                reader.YubicoButton = savedNmSpace;
            }
        }
        private void PrintToConsole(TSheet Sheet)
        {
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(loopTab))
            {
                if (reader.OpenIdSelector() == "timelineRef")
                {
                    ClearWith(Sheet);
                }
                else
                {
                    reader.XmlAndJson();
                }
            }
        }
        private void ClearWith(TSheet Sheet)
        {
            var valApid = reader.GetNextElement("id");
            var uniqueId = ColorLiterals(valApid);
            // Each timelineRef id is converted by ColorLiterals, wrapped in a RouteResponses and
            // appended to Sheet.TryingToNotify.
            Sheet.TryingToNotify.Add(new RouteResponses(uniqueId));
            reader.AsJEnumerable();
        }

        private void TearDown(TSheet AutoFilter, int Version)
        {
            // The ref range is read before the IsInputMode check, so an autoFilter element with no
            // children still registers its range. When ref is missing, no range is set but the
            // children are still kept.
            var r = reader.VerifyErrorUri("ref", false);
            if (r != null)
            {
                // TryCacheChunk is called with Version - 1 rather than Version, together with the
                // four range bounds.
                AutoFilter.TryCacheChunk(xls, Version - 1, r.Top, r.Left, r.Bottom, r.Right);
            }

            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();

            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(loopTab))
            {
                var ced = new TKeptXmlElement(reader);
                // Each child of the autoFilter is kept as a raw element, added by ref into
                // Cres3.StaticEvents.Children, in document order.
                TKeptXmlElementList.ForProperty(ref AutoFilter.Cres3.StaticEvents.Children, ced);
            }
        }
        private void TestWhereBNot(TSheet Sheet)
        {
            // The whole cellWatches element is skipped, so nothing from it reaches the sheet.
            reader.XmlAndJson();
        }
        private void ApplyTransform(TSheet Sheet)
        {
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(loopTab))
            {
                if (reader.OpenIdSelector() == "brk")
                {
                    // Column breaks are added to Sheet.DefaultUser.UserGuid. AsJEnumerable is
                    // called after PopColor, so it runs whether or not the break is kept.
                    PopColor(Sheet.DefaultUser.UserGuid);
                    reader.AsJEnumerable();
                }
                else
                {
                    reader.XmlAndJson();
                }
            }
        }
        private void PopColor(IPageBreakList Breaks)
        {
            // CanHandleType reads the man attribute with false as its second argument. A break
            // without it, such as one with only id, min and max, is dropped.
            if(reader.CanHandleType("man", false))
            {
                // Any of id, min or max that is missing is read as 0. The last argument to
                // TestEnumValues is always false here.
                Breaks.TestEnumValues(reader.Remember("id", 0), reader.Remember("min", 0), reader.Remember("max", 0), false);
            }
        }
        private void CheckIt(TSheet Cols)
        {
            if (reader.IsInputMode)
            {
                reader.CreateFrom();
                return;
            }

            var loopTab = reader.PopToken();
            if (!reader.CreateFrom()) return;

            while (!reader.UpdateTab(loopTab))
            {
                // Each col element is read by Extend and then moved past with AsJEnumerable. Other
                // children of cols are skipped.
                if (reader.OpenIdSelector() == "col")
                {
                    Extend(Cols);
                    reader.AsJEnumerable();
                }
                else
                {
                    reader.XmlAndJson();
                }
            }
        }
    }
}
