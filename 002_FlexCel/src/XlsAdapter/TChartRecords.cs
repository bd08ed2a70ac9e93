/*
 * Holds one chart as a tree of records, together with an optional xlsx chart part and optional
 * drawing-object properties. TestFalseTrue reads records from a loader into nested lists, and the
 * xlsx part is attached by the constructor. EnumExpr caches the chart's main record and is
 * refreshed by ListTest after a copy. The section insert and remove methods, the byte patcher, and
 * the axis and wall queries all start from EnumExpr and do nothing or return null when it is null.
 * Most maintenance calls go first to the record list, then to the xlsx part when one is present.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.Render;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
    internal class TChartRecords
    {
        /// <summary>
        /// Workbook-wide data given by the owner. Its font list is updated while operator records
        /// are read, it is handed to each operator record, and its Formats table turns format
        /// indexes into format strings for axes.
        /// </summary>
        [Borrower]
        private readonly TWorkbookGlobals Expressions;
        /// <summary>
        /// Top-level record list. Records read from the stream land here or in the SubExpr lists of
        /// nested records, and writing, copying and the reference updates below all go through it.
        /// </summary>
        internal NewFolding SetupExpression;
        /// <summary>
        /// Cached chart record that the section, axis and wall methods start from. It is null until
        /// a read or a ListTest call sets it.
        /// </summary>
        [Borrower]
        private EnumValues? EnumExpr;
        /// <summary>
        /// Chart part taken from an xlsx file. OnSizeMotion reports whether one is present, and
        /// GetAllRoutes drops it.
        /// </summary>
        private TXlsxChartSpace? ImportFile;
        /// <summary>
        /// Drawing-object properties. The constructor builds this only when it gets a
        /// TObjectProperties, and TestInc copies it only when it is present.
        /// </summary>
        internal ReportPrinter? ReportPrinter;

        internal TChartRecords(TWorkbookGlobals expressions)
        {
            // The shared workbook data is kept by reference, so every TChartRecords built on the
            // same globals updates the same font list.
            Expressions = expressions;

            SetupExpression = new NewFolding();
        }

        /// <summary>
        /// Chains to the basic constructor, so the record list exists before the xlsx part and the
        /// properties are set.
        /// </summary>
        internal TChartRecords(TWorkbookGlobals expressions, TXlsxChartSpace? importFile, TObjectProperties? comDef) : this(expressions)
        {
            ImportFile = importFile;

            if (comDef != null)
            {
                ReportPrinter = new ReportPrinter();

                ReportPrinter.AltText = comDef.AltText;
                // ShapeThemeFont is copied only when LpszClass is present. Otherwise it keeps the
                // default from new ReportPrinter().
                if (comDef.LpszClass != null) ReportPrinter.ShapeThemeFont = comDef.LpszClass.ShapeThemeFont;
                ReportPrinter.Anchor = comDef.Anchor;
                ReportPrinter.SourceStep = comDef.SourceStep;
                ReportPrinter.NullResult = comDef.NullResult;
                ReportPrinter.FHidden = comDef.FHidden;
                ReportPrinter.Lock = comDef.Lock;
                ReportPrinter.Print = comDef.Print;
                ReportPrinter.Published = comDef.Published;
                ReportPrinter.LockAspectRatio = comDef.LockAspectRatio;
                ReportPrinter.Macro = comDef.Macro;
                ReportPrinter.StaticFields = comDef.StaticFields;
                ReportPrinter.ShapeName = comDef.ShapeName;
                // An empty or null shape name is replaced with one built from StaticFields. For
                // example, StaticFields 3 gives "Chart 3", and the invariant culture keeps the
                // digits free of local formatting.
                if (string.IsNullOrEmpty(ReportPrinter.ShapeName)) ReportPrinter.ShapeName = "Chart " + ReportPrinter.StaticFields.ToString(CultureInfo.InvariantCulture);
                ReportPrinter.Title = comDef.Title;
                ReportPrinter.Invariant = comDef.Invariant;
            }
        }

        /// <summary>
        /// True exactly when an xlsx chart part is attached. The other methods use the same null
        /// test, through ?. and ??, to decide whether to forward to it.
        /// </summary>
        internal bool OnSizeMotion()
        {
            return ImportFile != null;
        }

        /// <summary>
        /// Builds a copy for a new context. The new object is made on inputValues.ScssOption rather
        /// than this object's Expressions. The records are copied into a fresh list, and the cached
        /// chart record is looked up again in that copy. The xlsx part and the properties are
        /// copied only when present, through their own copy calls.
        /// </summary>
        internal TChartRecords TestInc(TCopyContext inputValues, TDrawingContext xmlRecord)
        {
            TChartRecords ret = new(inputValues.ScssOption);

            ret.SetupExpression = new NewFolding();
            ret.SetupExpression.TestWithin(SetupExpression, inputValues);
            // The copy's cache comes from searching its own record list, not from this object's
            // EnumExpr. That way it refers to an entry of ret.SetupExpression.
            ret.ListTest();

            ret.CurrentExpressions.TestMapUInt16();

            if (ImportFile != null)
            {
                // The xlsx part copy also gets xmlRecord, which no other part of the copy uses.
                ret.ImportFile = ImportFile.Command5(inputValues, xmlRecord);
            }
            if (ReportPrinter != null)
            {
                ret.ReportPrinter = ReportPrinter.OnNormalize();
            }
            return ret;
        }
        /// <summary>
        /// Scans only the top-level list and stops at the first EnumValues. Nested SubExpr lists
        /// are not searched.
        /// </summary>
        private void ListTest()
        {
            // Cleared first, so when the list holds no EnumValues the cache ends up null instead
            // of keeping an older value.
            EnumExpr = null;
            for (int i = 0; i < SetupExpression.Count; i++)
            {
                TBaseRecord? xshdColor = SetupExpression[i];
                {
                    if (xshdColor is EnumValues chart)
                    {
                        EnumExpr = chart;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// The chart of a chart sheet read from an xls file, starting at its CHART record, under the
        /// name the record target calls it by (<see cref="TestFalseTrue"/>).
        /// </summary>
        internal void SetHoleState(TRecordLoader loader, EnumValues chart)
        {
            TestFalseTrue(loader, chart);
        }

        /// <summary>
        /// Reads records until the loop-ending record id appears at nesting depth 0. Each
        /// Foursquare record opens a child list under the record before it, and each Exclamation
        /// record closes the current child list.
        /// </summary>
        internal void TestFalseTrue(TRecordLoader earlyReturnTests, EnumValues? siblingBranch)
        {
            // Current nesting depth. Foursquare raises it and Exclamation lowers it, and the loop
            // can end only when it is back at 0.
            int chartLayer = 0;
            // The cache is set from siblingBranch directly, without a search. A chart sheet is read
            // with no record before it (TChartSheet passes null), and then its CHART record comes
            // from the stream and is looked up once the tree is read.
            if (siblingBranch != null) SetupExpression.Teardown(siblingBranch);
            EnumExpr = siblingBranch;

            // currentPanel is the list that receives the next record. layerList holds the parent
            // lists to return to, one entry for each open level.
            FooLayout currentPanel = SetupExpression;
            Stack<FooLayout> layerList = new Stack<FooLayout>();

            // One object obtained from the top-level list. Each new child list is built from it,
            // and it gets its TestMapUInt16 call once the whole tree has been read.
            EventReaderEof peek = SetupExpression.ModeEncoding();

            int k = 0;
            // A single instance is passed to every FromResultType call of this read.
            OptionsRoute aaset_replace = new OptionsRoute();

            do
            {
                // The id is taken before the record is loaded, so the switch and the loop
                // condition both test the record that FromResultType returns next.
                k = earlyReturnTests.Digest.RecordId;
                TBaseRecord state = earlyReturnTests.FromResultType(aaset_replace);
                switch ((TBiffRecordId)k)
                {
                    // Opens a nested level. The last record added at the current level becomes the
                    // parent; if that record is not a TChartDataRecord, the data is rejected as an
                    // invalid chart.
                    case TBiffRecordId.Foursquare:
                        {
                            TChartDataRecord? ugh_interior = currentPanel[currentPanel.Count - 1] as TChartDataRecord;
                            if (ugh_interior == null) XlsMessages.ThrowException(XlsErr.ErrInvalidChart);
                            ugh_interior.ValidateCache(new NewFolding(peek));
                            // The opening record itself becomes the first entry of the child list,
                            // and records after it go into that list until the matching close.
                            ugh_interior.SubExpr.Teardown(state);

                            // The parent list is saved before switching, so the matching
                            // Exclamation can return to it.
                            layerList.Push(currentPanel);
                            currentPanel = ugh_interior.SubExpr;
                            chartLayer++;
                            break;
                        }
                    case TBiffRecordId.Exclamation:
                        chartLayer--;
                        // The closing record is added to the child list before leaving it, so each
                        // child list runs from its opening record to its closing record.
                        currentPanel.Teardown(state);
                        // A negative depth means a close with no open level. The check comes
                        // before Pop, so the error is an Excel format error instead of an
                        // empty-stack exception.
                        if (chartLayer < 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                        currentPanel = layerList.Pop();
                        break;
                    case TBiffRecordId.OperatorRecord:
                        OpType? aargh = state as OpType;
                        // Operator indexes above 4 are lowered by one before the font lookup. For
                        // example, 6 looks up font 5, while 4 and 3 are used as they are.
                        int opIdx = aargh.OperatorIndex;
                        if (opIdx > 4)
                        {
                            opIdx--;
                        }
                        // Font 0 and indexes at or past the end of the font list are left alone.
                        // Only an index from 1 to Count - 1 marks that font.
                        if (opIdx > 0 && opIdx < Expressions.FontList.Count)
                        {
                            Expressions.FontList[opIdx].CommandVersion = false;
                        }
                        // Each operator record is given the workbook globals and then stored like
                        // any other record at the current level.
                        aargh.FermionTerms = Expressions;

                        currentPanel.Teardown(state);
                        break;
                    default:
                        currentPanel.Teardown(state);
                        break;
                }
            } while (k != 4148 || chartLayer > 0);

            // When no record was passed in, the cache is looked up in the finished top-level list.
            if (EnumExpr == null) ListTest();
            peek.TestMapUInt16();
        }
        /// <summary>
        /// Calls CookieCulture on the record list and drops the xlsx part, so OnSizeMotion then
        /// returns false and the forwarding methods skip the part.
        /// </summary>
        internal void GetAllRoutes()
        {
            SetupExpression.CookieCulture();
            ImportFile = null;
        }

        /// <summary>
        /// Writing goes through the record list alone and passes 0 as its last argument. The xlsx
        /// part is not written by this method.
        /// </summary>
        internal void TestProjection(IXlsStreamWriter leafAlias, TSaveData applicable)
        {
            SetupExpression.SimpleType(leafAlias, applicable, 0);
        }
        internal long BehaviorToEnd()
        {
            return SetupExpression.Weight;
        }
        /// <summary>
        /// Like the forwarding methods after it, this updates the record list first and then the
        /// xlsx part. When ImportFile is null, the ?. call skips the part and only the record list
        /// changes.
        /// </summary>
        internal void NameParameter(int mapOffset, int startScope, TCopyContext pathItems)
        {
            SetupExpression.GetChildByRole(mapOffset, startScope, pathItems);
            ImportFile?.RecordHandled(mapOffset, startScope, pathItems);
        }
        internal void GetCorlib()
        {
            SetupExpression.ProcessConnect();
            ImportFile?.GetMappers();
        }
        /// <summary>
        /// Same pattern: the record list gets the copy context, then the xlsx part gets it when
        /// present.
        /// </summary>
        internal void GoToState(TCopyContext uri7)
        {
            SetupExpression.OnPreviewKeyUp(uri7);
            ImportFile?.TestAndGtLt(uri7);
        }

        /// <summary>
        /// The same range and row numbers go to the record list and to the xlsx part, in that
        /// order.
        /// </summary>
        internal void ClearPageImpl(TXlsCellRange range, int toFirstRow, int toLastRow, TCopyContext pu)
        {
            SetupExpression.TestDouble(range, toFirstRow, toLastRow, pu);
            ImportFile?.ExitReadLock(range, toFirstRow, toLastRow, pu);
        }
        internal void GetRouteValues(TXlsCellRange cellRange, int logicIndex, int searchSize, TCopyContext scr)
        {
            SetupExpression.TestRoundtrip(cellRange, logicIndex, searchSize, scr);
            ImportFile?.GetImports(cellRange, logicIndex, searchSize, scr);
        }
        /// <summary>
        /// Both the record list and the xlsx part get the same old and new names.
        /// </summary>
        internal void GetHeaderBytes(string oldBase, string newBase)
        {
            SetupExpression.ChangeDatabase(oldBase, newBase);
            ImportFile?.IsReady(oldBase, newBase);
        }

        internal bool IndentLines()
        {
            // When an xlsx part is attached, its DocumentQuery answer is returned and the record
            // list is not asked. ?? falls back to GetStackRange only when ImportFile is null.
            return ImportFile?.DocumentQuery() ?? SetupExpression.GetStackRange();
        }

        internal EventReaderEof CurrentExpressions
        {
            // Calls ModeEncoding again on every read, so it returns the same kind of object that
            // TestFalseTrue gets as peek.
            get { return SetupExpression.ModeEncoding(); }
        }

        internal EnumValues? FullExpressions
        {
            // The cached chart record. It is null before a read, after a copy whose list holds no
            // EnumValues, or when the tree had none.
            get { return EnumExpr; }
        }

        internal void CreateSubList(TChartDataRecord fieldRef)
        {
            // Appends to the top-level list only. The cached chart record is not looked up again
            // here.
            SetupExpression.Teardown(fieldRef);
        }
        /// <summary>
        /// Removes the section at sectionIndex, counted among TChartSeriesRecord records only, from the
        /// chart's children. Later sections have their stored index lowered by one. Any RootDialog
        /// whose fragment equals sectionIndex is also removed.
        /// </summary>
        internal void StartStopwatch(int sectionIndex)
        {
            // With no cached chart there are no sections, so nothing is removed.
            if (EnumExpr == null) return;

            // Counts only TChartSeriesRecord children. Other records do not move the section
            // numbering. For example, with children [S0, S1, R(1), S2] and sectionIndex 1, S1 is
            // removed, R is removed, and S2's stored index is lowered.
            int seenSections = 0;

            int i = 0;
            while (i < EnumExpr.SubExpr.Count)
            {
                TChartSeriesRecord? section = EnumExpr.SubExpr[i] as TChartSeriesRecord;
                if (section != null)
                {
                    if (seenSections == sectionIndex)
                    {
                        // After the removal the next child shifts into index i, so i stays put and
                        // the loop looks at that child next.
                        EnumExpr.SubExpr.DrawEllipse(i);
                        seenSections++;
                        continue;
                    }
                    // Series that stay are passed to GetMatch, which fixes their stored index.
                    GetMatch(section, sectionIndex);
                    seenSections++;
                }
                // The child at index i is tested again here. For a series that stayed, this cast
                // fails and i moves on.
                RootDialog? str = EnumExpr.SubExpr[i] as RootDialog;
                if (str != null && str.GetFragment() == sectionIndex)
                {
                    // A matching RootDialog is removed without advancing i, for the same reason as
                    // the series removal above.
                    EnumExpr.SubExpr.DrawEllipse(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Lowers the series' stored index when it is at or above the removed position. For
        /// example, with sectionIndex 1, a stored 3 becomes 2 and a stored 1 becomes 0. A stored 0
        /// is never lowered, so it cannot go negative.
        /// </summary>
        private void GetMatch(TChartSeriesRecord fxSected, int sectionIndex)
        {
            // A series without a UrlContext is left unchanged.
            UrlContext? str = fxSected.NamedRegister1<UrlContext>();
            if (str != null && str.SectionIndex >= sectionIndex && str.SectionIndex > 0)
            {
                str.SectionIndex--;
            }
        }

        /// <summary>
        /// Inserts the new section right after the last existing TChartSeriesRecord child. When there is
        /// none, last stays 0, so the section goes in at index 1, not 0.
        /// </summary>
        internal void AddConstraints(TChartSeriesRecord ellipse)
        {
            if (EnumExpr == null) return;
            int last = 0;
            // Scans from the end and stops at the first series it meets, so last holds the index
            // of the final series.
            for (int i = EnumExpr.SubExpr.Count - 1; i >= 0; i--)
            {
                if (EnumExpr.SubExpr[i] is TChartSeriesRecord)
                {
                    last = i;
                    break;
                }
            }
            EnumExpr.SubExpr.HighlightLine(last + 1, ellipse);
        }

        /// <summary>
        /// Starts the recursive byte patching from the cached chart record. Nothing happens when
        /// there is none.
        /// </summary>
        internal void GetParentName()
        {
            TestOutInline(EnumExpr);
        }
        /// <summary>
        /// Patches raw record data in place by record id, then recurses into every child that is a
        /// TChartRecord. Children of other types turn into a null argument and return at once.
        /// </summary>
        private void TestOutInline(TChartRecord? possibleParent)
        {
            if (possibleParent == null) return;

            switch ((TBiffRecordId)possibleParent.OriginalAsset)
            {
                case TBiffRecordId.StartReturn:
                    // Data longer than 24 bytes is cut to its first 24 bytes, with the 32-bit
                    // value at offset 20 set to 0. For example, 30 bytes become 24 bytes. Records
                    // of 24 bytes or less are left as they are.
                    if (possibleParent.RecordData.Length > 24)
                    {
                        byte[] result = new byte[24];
                        Array.Copy(possibleParent.RecordData, result, result.Length);

                        FlexCel.Core.ByteArrayConverter.SetUInt32(result, 20, 0);

                        possibleParent.RecordData = result;
                    }
                    break;
                case TBiffRecordId.ReceiverMock:
                    FlexCel.Core.ByteArrayConverter.SetUInt16(possibleParent.RecordData, 8, 1);
                    // Only the bit with value 2 at offset 10 is kept. For example, a byte of 0x07
                    // leaves autoRefresh as 2, and the 16-bit value written at offset 10 becomes
                    // 3.
                    byte autoRefresh = (byte)(possibleParent.RecordData[10] & 2);
                    FlexCel.Core.ByteArrayConverter.SetUInt16(possibleParent.RecordData, 10, 1 | autoRefresh);
                    break;
                case TBiffRecordId.IsFolder:
                    // ORs 1 into the 16-bit value at offset 8 and keeps its other bits. For
                    // example, 0x0010 becomes 0x0011.
                    FlexCel.Core.ByteArrayConverter.SetUInt16(possibleParent.RecordData, 8, 1 | FlexCel.Core.ByteArrayConverter.GetUInt16(possibleParent.RecordData, 8));
                    break;
                case TBiffRecordId.Jabber:
                    // Same as the case above, but for the 16-bit value at offset 10.
                    FlexCel.Core.ByteArrayConverter.SetUInt16(possibleParent.RecordData, 10, 1 | FlexCel.Core.ByteArrayConverter.GetUInt16(possibleParent.RecordData, 10));
                    break;
            }

            // Records without a child list end the recursion.
            if (possibleParent.SubExpr == null) return;

            for (int i = 0; i < possibleParent.SubExpr.Count; i++)
            {
                TestOutInline(possibleParent.SubExpr[i] as TChartRecord);
            }
        }

        internal T? AddFirst<T>() where T : TChartRecord
        {
            // Returns the typed record that ReadMethodBody finds in the record list, or null when
            // it reports none.
            if (SetupExpression.ReadMethodBody(out T? ret)) return ret;

            return null;
        }

        /// <summary>
        /// Builds one TChartAxis for each Model9 child of the cached chart, in the order
        /// SortDescending returns them. RootDialog children supply the axis titles. SpaceAlert
        /// children supply a category-side axis or a value axis, built from the option records
        /// nested under them. Returns null when there is no cached chart or no Model9 child.
        /// </summary>
        internal TChartAxis[]? ForwardChar2(ExcelFile xls, Guid aChart, TCellList norm, double zoomFactor, bool fullFontSize)
        {
            if (EnumExpr == null) return null;

            List<Model9> arrMarkers = EnumExpr.SortDescending<Model9>();
            if (arrMarkers.Count < 1) return null;

            TChartAxis[] ret = new TChartAxis[arrMarkers.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                Model9 axisCategories = arrMarkers[i];

                // Declared inside the Model9 loop, so each TChartAxis gets only the axes from its
                // own group. A later SpaceAlert of the same type replaces an earlier one.
                TBaseAxis? ca = null;
                TValueAxis? va = null;

                TDataLabel? xTitle = null;
                TDataLabel? yTitle = null;

                for (int k = 0; k < axisCategories.SubExpr.Count; k++)
                {
                    RootDialog? nextMarker = axisCategories.SubExpr[k] as RootDialog;
                    if (nextMarker != null)
                    {
                        // GetSheetIndexFromID is reduced by one before use. A result below 0 skips
                        // title reading, and the RootDialog is then passed over.
                        int fontSheet = xls.GetSheetIndexFromID(aChart) - 1;
                        if (fontSheet >= 0)
                        {
                            TDataLabel? strX = nextMarker.Test1744(xls, norm, fontSheet, true, true, zoomFactor, xls.OneGig, fullFontSize);
                            // A title linked to neither axis title is read but not kept.
                            if (strX.LinkedTo == TLinkOption.XAxisTitle) xTitle = strX;
                            if (strX.LinkedTo == TLinkOption.YAxisTitle) yTitle = strX;
                        }
                        continue;
                    }

                    SpaceAlert? currentMarkerGroup = axisCategories.SubExpr[k] as SpaceAlert;
                    if (currentMarkerGroup != null)
                    {
                        TFlxChartFont? font = null;
                        string? format = null;
                        FieldGatherer? axis = null;
                        OuterSource? valueAxis = null;
                        // Stays true unless a number-format record appears under this axis.
                        bool directFormat = true;

                        TAxisLineOptions lineOptions = new TAxisLineOptions();
                        // Defaults for an axis with no tick record: outside major ticks, no minor
                        // ticks, labels next to the axis, transparent background, black labels and
                        // no rotation.
                        TAxisTickOptions tickOptions = new TAxisTickOptions(TTickType.Outside, TTickType.None, TAxisLabelPosition.NextToAxis, TBackgroundMode.Transparent, null, Colors.Black, 0);
                        TAxisRangeOptions rangeOptions = new TAxisRangeOptions(1, 1, false, false, false);
                        int labelFrequency = 1;

                        int j = -1;
                        // j starts at -1 and is raised at the top of the loop, so each continue
                        // still moves on to the next child and cannot loop forever.
                        while (j + 1 < currentMarkerGroup.SubExpr.Count)
                        {
                            j++;
                            TXlsRecord? onCode = currentMarkerGroup.SubExpr[j] as TXlsRecord;
                            if (onCode == null) continue;
                            switch ((TBiffRecordId)onCode.OriginalAsset)
                            {
                                case TBiffRecordId.MotionDataType:
                                    font = ((TChartFontIndexRecord)onCode).Support(xls, zoomFactor);
                                    break;
                                case TBiffRecordId.NumberFormatRecord:
                                    directFormat = false;
                                    int styleIndex = ((TabTextElement)onCode).FormatIndex;
                                    format = Expressions.Formats.CreateComment(styleIndex);
                                    // A format index whose string is empty is shown as "General".
                                    if (format == "") format = "General";
                                    break;
                                case TBiffRecordId.CategoryScaleRecord:
                                    axis = (FieldGatherer)onCode;
                                    break;
                                case TBiffRecordId.ValueScaleRecord:
                                    valueAxis = (OuterSource)onCode;
                                    break;
                                case TBiffRecordId.TickRecord:
                                    MapExpr aaLabel = (MapExpr)onCode;
                                    tickOptions.BackgroundMode = (TBackgroundMode)aaLabel.BackgroundMode;
                                    long color = aaLabel.LabelColor;
                                    // The low byte of the stored color becomes red, the next byte
                                    // green and the third byte blue. For example, 0x00FF00 gives
                                    // green 255, and 0x0000FF gives red 255.
                                    tickOptions.LabelColor = FlexCel.Core.TUIColor.FromArgb((int)(color & 0xFF), (int)((color & 0xFF00) >> 8), (int)((color & 0xFF0000) >> 16));
                                    tickOptions.LabelPosition = (TAxisLabelPosition)aaLabel.LabelPosition;
                                    tickOptions.MajorTickType = (TTickType)aaLabel.MajorTickType;
                                    tickOptions.MinorTickType = (TTickType)aaLabel.MinorTickType;
                                    tickOptions.Rotation = aaLabel.Rotation;
                                    break;
                                case TBiffRecordId.CategoryRangeRecord:
                                    InfoModule catSerRange = (InfoModule)onCode;
                                    labelFrequency = catSerRange.CrossCategory;
                                    rangeOptions.LabelFrequency = catSerRange.LabelFrequency;
                                    rangeOptions.TickFrequency = catSerRange.TickFrequency;
                                    // Flags bit values 1, 2 and 4 map to between-categories,
                                    // at-max-category and reversed. For example, Flags 5 sets the
                                    // first and third and clears the second.
                                    rangeOptions.ValueAxisBetweenCategories = (catSerRange.Flags & 1) != 0;
                                    rangeOptions.ValueAxisAtMaxCategory = (catSerRange.Flags & 2) != 0;
                                    rangeOptions.ReverseCategories = (catSerRange.Flags & 4) != 0;
                                    break;
                                case TBiffRecordId.AxisLineRecord:
                                    // A line-type record describes the line record that directly
                                    // follows it. When no TLineFormatRecord follows, the line is skipped.
                                    // Types 0 to 2 are axis, major grid and minor grid; any other
                                    // type is ignored here.
                                    if (j + 1 >= currentMarkerGroup.SubExpr.Count) continue;
                                    TLineFormatRecord? lineTick = currentMarkerGroup.SubExpr[j + 1] as TLineFormatRecord;
                                    if (lineTick == null) continue;
                                    switch (((AttributesBag)onCode).AxisLineType)
                                    {
                                        case 0:
                                            lineOptions.MainAxis = lineTick.EmitOperator();
                                            lineOptions.DoNotDrawLabelsIfNotDrawingAxis = (lineTick.Flags & 4) == 0;
                                            break;
                                        case 1:
                                            lineOptions.MajorGridLines = lineTick.EmitOperator();
                                            break;
                                        case 2:
                                            lineOptions.MinorGridLines = lineTick.EmitOperator();
                                            break;
                                    }
                                    break;
                                case TBiffRecordId.StartReturn:
                                    TShapePropsStreamRecord? axisType = onCode as TShapePropsStreamRecord;

                                    // A record with this id that is not a TShapePropsStreamRecord
                                    // is passed over.
                                    if (axisType == null) continue;

                                    TLineStyle? line = axisType.EndExecute(xls);
                                    // The context reported for the shape properties decides which
                                    // line is set. Other contexts, such as walls or floor, are
                                    // ignored for axes.
                                    switch (axisType.TestQueryNotIn(xls))
                                    {
                                        case TAxisPropsContext.AxisLine:
                                            lineOptions.MainAxis = ReadLocals(line);
                                            break;
                                        case TAxisPropsContext.MajorGridlines:
                                            lineOptions.MajorGridLines = ReadLocals(line);
                                            break;
                                        case TAxisPropsContext.MinorGridlines:
                                            lineOptions.MinorGridLines = ReadLocals(line);
                                            break;
                                    }
                                    break;
                                case TBiffRecordId.EnvVar2Key:
                                    GeoJsonPoint? tick = onCode as GeoJsonPoint;
                                    if (tick != null)
                                    {
                                        bool? reverse = tick.ToFullPath();
                                        if (reverse != null && rangeOptions != null)
                                        {
                                            // MultiLevelLabels is the opposite of the record's
                                            // value. A null value leaves the default from the
                                            // constructor.
                                            rangeOptions.MultiLevelLabels = !reverse.Value;
                                        }
                                    }

                                    break;
                            }
                        }

                        switch ((TAxisType)currentMarkerGroup.AxisType)
                        {
                            // A category-type axis with no category scale but with a value scale
                            // becomes a value axis placed at the bottom, as the X axis of a scatter
                            // chart is.
                            case TAxisType.Category:
                                if (axis != null)
                                {
                                    ca = new TCategoryAxis(axis.Min, axis.Max, axis.MajorValue,
                                        (TDateUnits)axis.MajorUnit, axis.MinorValue,
                                        (TDateUnits)axis.MinorUnit, (TDateUnits)axis.BaseUnit, labelFrequency,
                                        (TCategoryAxisOptions)axis.Options, font, format, directFormat, lineOptions, tickOptions, rangeOptions,
                                        null, TChartAxisPos.Bottom, 100, 10.0);
                                }
                                else if (valueAxis != null)
                                {
                                    ca = new TValueAxis(valueAxis.Min, valueAxis.Max, valueAxis.MajorValue,
                                        valueAxis.MinorValue, valueAxis.CrossValue,
                                        (TValueAxisOptions)valueAxis.Options, font, format, directFormat, lineOptions, tickOptions,
                                        null, TChartAxisPos.Bottom, 10);
                                }
                                break;
                            // A value-type axis is always placed on the left. A value-type
                            // SpaceAlert with no value scale record produces no axis.
                            case TAxisType.Value:
                                if (valueAxis != null)
                                {
                                    va = new TValueAxis(valueAxis.Min, valueAxis.Max, valueAxis.MajorValue,
                                        valueAxis.MinorValue, valueAxis.CrossValue,
                                        (TValueAxisOptions)valueAxis.Options, font, format, directFormat, lineOptions, tickOptions,
                                        null, TChartAxisPos.Left, 10);
                                }
                                break;
                        }
                    }
                    if (ca != null) ca.Caption = xTitle;
                    if (va != null) va.Caption = yTitle;
                }
                if (ca != null) ca.Caption = xTitle;
                if (va != null) va.Caption = yTitle;
                // Either axis may be null when its group had no matching SpaceAlert or no scale
                // record.
                ret[i] = new TChartAxis(axisCategories.AxisGroup, ca, va);
            }
            return ret;
        }

        /// <summary>
        /// A null style gives a visible line with no style data. Otherwise the line is visible
        /// unless its fill is a TNoFill.
        /// </summary>
        private static ChartLineOptions ReadLocals(TLineStyle? lineStyle)
        {
            return lineStyle == null ?
                new ChartLineOptions(new TShapeLine(true, null)) :
                new ChartLineOptions(new TShapeLine(!(lineStyle.Fill is TNoFill), lineStyle));
        }

        /// <summary>
        /// Collects line and fill options for one 3D part, such as a wall or the floor, from the
        /// SpaceAlert children of every Model9. Records are applied in order, so a later record
        /// replaces the line or fill set by an earlier one. Returns null when nothing matching is
        /// found, including when there is no cached chart.
        /// </summary>
        internal ChartWallOptions? IntRangeTest(ExcelFile xls, TChart3DPart wallType)
        {
            if (EnumExpr == null) return null;

            List<Model9> arrMarkers = EnumExpr.SortDescending<Model9>();
            if (arrMarkers.Count < 1) return null;

            ChartWallOptions? ret = null;

            for (int i = 0; i < arrMarkers.Count; i++)
            {
                Model9 gal = arrMarkers[i];

                for (int j = 0; j < gal.SubExpr.Count; j++)
                {
                    SpaceAlert? line = gal.SubExpr[j] as SpaceAlert;
                    if (line != null)
                    {
                        int k = -1;
                        while (k + 1 < line.SubExpr.Count)
                        {
                            k++;
                            TChartDataRecord? str = line.SubExpr[k] as TChartDataRecord;
                            if (str == null) continue;

                            switch ((TBiffRecordId)str.OriginalAsset)
                            {
                                case TBiffRecordId.AxisLineRecord:
                                    if (k + 1 >= line.SubExpr.Count) continue;
                                    TLineFormatRecord? tick = line.SubExpr[k + 1] as TLineFormatRecord;
                                    // Only line type 3 counts here, the one the axis reader
                                    // ignores. The line format must directly follow the line-type
                                    // record.
                                    if (tick == null || ((AttributesBag)str).AxisLineType != 3) continue;
                                    GetReadLock(ref ret, wallType, (TAxisType)line.AxisType, tick.EmitOperator());
                                    break;
                                case TBiffRecordId.ReceiverMock:
                                    AbstractParser? displayFill = line.SubExpr[k] as AbstractParser;
                                    if (displayFill == null) continue;
                                    // Builds a fill from the record's pattern color and its
                                    // auto-color flag.
                                    var fillOptions = new ChartFillOptions(TChartRecord.PushEach(displayFill.FillPattern), displayFill.AutoColor);
                                    MembersMatch(ref ret, wallType, (TAxisType)line.AxisType, fillOptions);
                                    break;
                                case TBiffRecordId.SasTableName:
                                    PersonForJson? displayFormat = line.SubExpr[k] as PersonForJson;
                                    if (displayFormat == null) continue;
                                    // ExecuteLine gets k by reference and may move it past the
                                    // records it reads, so the while loop resumes after them.
                                    var s = displayFormat.ExecuteLine(line.SubExpr, ref k, null);
                                    TShapeFill backFill = s.RemoveFolder(xls, true, true);

                                    MembersMatch(ref ret, wallType, (TAxisType)line.AxisType, new ChartFillOptions(backFill));
                                    break;
                                case TBiffRecordId.StartReturn:
                                    TShapePropsStreamRecord? axisType = str as TShapePropsStreamRecord;
                                    if (axisType != null)
                                    {
                                        TLineStyle? line3 = axisType.EndExecute(xls);

                                        // Only properties for walls or floor apply. They set both
                                        // the line and the fill, and the fill is visible only when
                                        // a fill style was found.
                                        if (axisType.TestQueryNotIn(xls) == TAxisPropsContext.WallsOrFloor)
                                        {
                                            GetReadLock(ref ret, wallType, (TAxisType)line.AxisType, ReadLocals(line3));
                                            TFillStyle? fillStyle = axisType.FindDetail(xls);

                                            MembersMatch(ref ret, wallType, (TAxisType)line.AxisType, new ChartFillOptions(new TShapeFill(fillStyle != null, fillStyle)));
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns false only for a value axis with one of the three listed parts. Every other axis
        /// type, and every other part with any axis type, is accepted.
        /// </summary>
        private bool NewNonce(TAxisType axisType, TChart3DPart wallType)
        {
            switch (wallType)
            {
                case TChart3DPart.DeleteRequest:
                    if (axisType == TAxisType.Value) return false;
                    break;

                case TChart3DPart.HeartbeatInfo:
                    if (axisType == TAxisType.Value) return false;
                    break;

                case TChart3DPart.XWPFNamespace:
                    if (axisType == TAxisType.Value) return false;
                    break;
            }
            return true;
        }
        /// <summary>
        /// Creates the result on first use with no fill, or replaces only its line options, leaving
        /// any fill already set.
        /// </summary>
        private void GetReadLock(ref ChartWallOptions? ret, TChart3DPart wallType, TAxisType axisType, ChartLineOptions? lineOptions)
        {
            if (!NewNonce(axisType, wallType)) return;

            if (ret == null)
            {
                ret = new ChartWallOptions(null, lineOptions);
            }
            else
            {
                ret.LineOptions = lineOptions;
            }
        }

        /// <summary>
        /// Counterpart of GetReadLock for fill: creates the result with no line on first use, or
        /// replaces only its fill.
        /// </summary>
        private void MembersMatch(ref ChartWallOptions? ret, TChart3DPart wallType, TAxisType axisType, ChartFillOptions fillOptions)
        {
            if (!NewNonce(axisType, wallType)) return;

            if (ret == null)
            {
                ret = new ChartWallOptions(fillOptions, null);
            }
            else
            {
                ret.FillOptions = fillOptions;
            }
        }

        internal void GetPixelSize(TNameUsageMap tm)
        {
            // Forwarded to the record list only. The xlsx part is not passed the usage map.
            SetupExpression.ReadPointers(tm);
        }

        internal TXlsxChartSpace? EndAbortCopy()
        {
            // Returns the attached xlsx chart part, or null when none was given or GetAllRoutes
            // removed it.
            return ImportFile;
        }

        internal void RewindStream(ExcelFile xls, int rotations, EnumValues? chartIfExists, TDataLabel[] dataFonts)
        {
            // chartIfExists is read without a null check, so a null argument makes this throw.
            FooLayout currentPanel = chartIfExists.SubExpr;

            for (int i = 0; i < currentPanel.Count; i++)
            {
                TChartDataRecord? str = currentPanel[i] as TChartDataRecord;
                if (str != null && str.OriginalAsset == 4133)
                {
                    if (i - 1 >= 0 && currentPanel[i - 1] is JsonArray)
                    {
                        continue;
                    }
                }
            }
        }
    }
}
