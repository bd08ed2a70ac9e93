/*
 * Reads one chart part of a workbook package into an in-memory chart object model, walking the XML
 * with the shared pull reader xlr. UpsertMany opens the part and passes the chartSpace element to
 * FromMember, which descends through the chart, plot area, chart groups, series, axes, labels and
 * legend, using one private reader per element kind. Most element readers follow the same steps:
 * when xlr.ClientSample is set they call Dominates once and return; otherwise they save the
 * element name from InfoFormat, call Dominates, and then dispatch on ReadObjectId until KeyDown5
 * reports that name, passing unknown children to ByteAndUShort. Single-value elements read their
 * "val" attribute and then call FormatDocument. Shape and text properties go to the drawing reader
 * mbx, formulas go to the workbook's formula parser, and extension lists are kept as
 * CachedResource objects; every reader moves the one position held in xlr, so each either loops to
 * its own end or skips its element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.XlsAdapter
{
    internal class PersonList
    {
        /// <summary>
        /// The workbook that owns the chart. ReadArray reads its RecoveryMode and ErrorActions to
        /// decide whether a bad series formula stops the read, and passes it to the formula parser.
        /// </summary>
        [Borrower]
        private readonly ExcelFile xls;
        /// <summary>
        /// The shared pull reader. Every method here advances it, so the order of calls on it
        /// follows the order of elements in the chart XML.
        /// </summary>
        [Borrower]
        private readonly MemberCache xlr;
        /// <summary>
        /// Supplies the value passed to each formula parser through DumpOptions and the print
        /// settings result, and its SerializeNull call fills user shapes.
        /// </summary>
        [Borrower]
        private readonly Job1Listener ChunkPool;
        /// <summary>
        /// Drawing reader that parses spPr, txPr and rich content into shape and text property
        /// objects for CoalesceTest, ForOverArray, ProcessPost and AddSource.
        /// </summary>
        [Borrower]
        private readonly BindingAuto mbx;
        /// <summary>
        /// Copied from the reader once, at construction. Only its FinishedTokenQ is used: it is the
        /// second argument when UpsertMany opens the chart part.
        /// </summary>
        [Borrower]
        private readonly CapturedKind elementStart;
        /// <summary>
        /// Cache passed to SerializeNull, together with the sheet index, when user shapes are read.
        /// </summary>
        [Borrower]
        private readonly OutputCache mCache;
        /// <summary>
        /// Sheet index given to the constructor. It is passed to the formula parser and to
        /// SerializeNull, so both work against that sheet.
        /// </summary>
        private readonly int InComment;

        /// <summary>
        /// Only stores references; nothing is read until UpsertMany is called. elementStart is
        /// taken from the reader here, so reader must be non-null when the object is built.
        /// </summary>
        internal PersonList(MemberCache reader, ExcelFile workbook, Job1Listener chunkPool, BindingAuto drawingReader, OutputCache cache, int sheetIndex)
        {
            xlr = reader;
            elementStart = xlr.ElementStart;
            xls = workbook;
            ChunkPool = chunkPool;
            mbx = drawingReader;
            mCache = cache;
            InComment = sheetIndex;
        }

        internal void UpsertMany(string chartPath, HavingClause chart)
        {
            // Opens the part at chartPath. The loop that follows visits its top-level nodes, so
            // chartSpace is found even when other nodes come before it.
            xlr.InsertRecords(chartPath, elementStart.FinishedTokenQ, false);
            // Runs while Dominates returns true. chartSpace goes to FromMember; every other
            // top-level node is passed to ByteAndUShort.
            while (xlr.Dominates())
            {
                switch (xlr.ReadObjectId())
                {
                    case "chartSpace":
                        FromMember(chart);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
            // Called once, after the loop ends, to close the read of the part that InsertRecords
            // opened.
            xlr.CheckDateTime();
        }

        /// <summary>
        /// Reads the chartSpace element into chart. Each known child goes to a helper that fills
        /// one part of chart, and unknown children are skipped, so the order of children does not
        /// change the result. A repeated style, roundedCorners or chart child replaces the earlier
        /// value.
        /// </summary>
        public void FromMember(HavingClause chart)
        {
            // Set before anything is read, so a file without a style element ends with 2.
            // SetIsRootClass uses the same 2 when style has no val.
            chart.Configurator = 2;
            // On the ClientSample path one Dominates call consumes the element and no child is
            // read, so chart keeps only the Configurator value set above.
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            // n is the name that KeyDown5 later recognises as the end of this element. It must be
            // taken before Dominates moves the reader onto the first child.
            string n = xlr.InfoFormat();
            // When Dominates returns false the method stops here and chart is left partly filled.
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    // A date1904 element without a val attribute reads as true, because
                    // ConsiderMethod defaults to true.
                    case "date1904":
                        chart.CombinedFlags = ConsiderMethod();
                        break;

                    case "lang":
                        ProcessEndRead(chart);
                        break;

                    case "roundedCorners":
                        chart.TargetThread = ConsiderMethod();
                        break;

                    case "style":
                    // The style element can appear under either of two names, and the same helper
                    // reads both.
                    case "http://schemas.microsoft.com/office/drawing/2007/8/2/chart:style":
                        SetIsRootClass(chart);
                        break;

                    case "clrMapOvr":
                        FindConference(chart);
                        break;

                    case "pivotSource":
                        WordBoundary1(chart);
                        break;

                    case "protection":
                        IsCongruent(chart);
                        break;

                    // A new FieldProps replaces any earlier one, so only the last chart element in
                    // chartSpace is kept.
                    case "chart":
                        chart.FoldData = new FieldProps();
                        BaseAdd(chart.FoldData);
                        break;

                    case "spPr":
                        CoalesceTest(out chart.SharedPrefix);
                        break;

                    case "txPr":
                        ProcessPost(out chart.ASCENDING);
                        break;

                    case "externalData":
                        MatchesRequest(chart);
                        break;

                    case "printSettings":
                        OnToolAdded(chart);
                        break;

                    case "userShapes":
                        FromBgra(chart);
                        break;

                    case "extLst":
                        RaiseTick(chart);
                        break;

                    // Anything not listed is passed to ByteAndUShort, so the loop can go on with
                    // the next sibling.
                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a boolean from the val attribute, then calls FormatDocument to finish with the
        /// element. The default is true, so an element that has no val counts as set; only an
        /// explicit false value turns a flag off.
        /// </summary>
        private bool ConsiderMethod()
        {
            bool val = xlr.Decode("val", true);
            xlr.FormatDocument();
            return val;
        }

        /// <summary>
        /// Reads val as a double with a default of 0.0 and finishes the element. It is used for
        /// plain numbers such as layout positions, axis bounds and trendline offsets.
        /// </summary>
        private double DecrementTest()
        {
            double d = xlr.ArrayUInt("val", 0.0);
            xlr.FormatDocument();
            return d;
        }

        /// <summary>
        /// Reads val as a long with a default of 0 and finishes the element. Indexes and axis ids
        /// use it, so a missing idx becomes 0.
        /// </summary>
        private long GetSerializer()
        {
            long l = xlr.EnumMembers("val", 0);
            xlr.FormatDocument();
            return l;
        }

        /// <summary>
        /// Reads val as an int with a default of 0. Callers that need a range, such as the 3-D view
        /// readers, clamp the result themselves.
        /// </summary>
        private int ValidateString()
        {
            int i = xlr.OnRowDeleted("val", 0);
            xlr.FormatDocument();
            return i;
        }

        /// <summary>
        /// Reads val as a number and divides it by 100 before returning, so a stored 25 comes back
        /// as 0.25 and a missing val as 0. It is used where the file stores percentages, such as
        /// hPercent, depthPercent, overlap and lblOffset.
        /// </summary>
        private double ToThisAssembly()
        {
            double d = xlr.ArrayUInt("val", 0.0) / 100;
            xlr.FormatDocument();
            return d;
        }

        /// <summary>
        /// Works like ToThisAssembly, but with a default chosen by the caller. The default is
        /// applied before the division, so callers give it in the file's own percent units.
        /// </summary>
        private double ReadNode(int defaultValue)
        {
            double d = xlr.ArrayUInt("val", defaultValue) / 100;
            xlr.FormatDocument();
            return d;
        }

        /// <summary>
        /// Gives a default of 150 for gap widths and gap depths, divided by 100 in ReadNode in the
        /// same way as a value read from the file.
        /// </summary>
        private double LoadDefault()
        {
            return ReadNode(150);
        }

        /// <summary>
        /// Reads the lang element's val into DefinesCmd as a string, without parsing it.
        /// </summary>
        private void ProcessEndRead(HavingClause chart)
        {
            chart.DefinesCmd = xlr.GetAttribute("val");
            xlr.FormatDocument();
        }

        /// <summary>
        /// Replaces the 2 set by FromMember with the file's style number; a missing val keeps 2.
        /// </summary>
        private void SetIsRootClass(HavingClause chart)
        {
            chart.Configurator = xlr.OnRowDeleted("val", 2);
            xlr.FormatDocument();
        }

        /// <summary>
        /// Reads a color map override. The twelve slot attributes, bg1 through folHlink, are taken
        /// from the start element before the child loop moves the reader away, and each is
        /// converted by BindingAuto.AnalyzeSeq. A new CaseClause replaces any earlier one.
        /// </summary>
        private void FindConference(HavingClause chart)
        {
            chart.SpaceAdmin = new CaseClause();
            chart.SpaceAdmin.FirstPrimitive = BindingAuto.AnalyzeSeq(xlr.GetAttribute("bg1"));
            chart.SpaceAdmin.StreamMetadata = BindingAuto.AnalyzeSeq(xlr.GetAttribute("tx1"));
            chart.SpaceAdmin.DockBarRight = BindingAuto.AnalyzeSeq(xlr.GetAttribute("bg2"));
            chart.SpaceAdmin.SYSCOMMAND = BindingAuto.AnalyzeSeq(xlr.GetAttribute("tx2"));
            chart.SpaceAdmin.TargetProperty = BindingAuto.AnalyzeSeq(xlr.GetAttribute("accent1"));
            chart.SpaceAdmin.PathToken = BindingAuto.AnalyzeSeq(xlr.GetAttribute("accent2"));
            chart.SpaceAdmin.TheTarget = BindingAuto.AnalyzeSeq(xlr.GetAttribute("accent3"));
            chart.SpaceAdmin.UserFollow = BindingAuto.AnalyzeSeq(xlr.GetAttribute("accent4"));
            chart.SpaceAdmin.EventJson = BindingAuto.AnalyzeSeq(xlr.GetAttribute("accent5"));
            chart.SpaceAdmin.PPTermType = BindingAuto.AnalyzeSeq(xlr.GetAttribute("accent6"));
            chart.SpaceAdmin.DefaultDebug = BindingAuto.AnalyzeSeq(xlr.GetAttribute("hlink"));
            chart.SpaceAdmin.MdFamily = BindingAuto.AnalyzeSeq(xlr.GetAttribute("folHlink"));

            // Children are examined only from here on. The attributes above had to be read first
            // because they belong to the start element.
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "extLst":
                        // Only the extension list is kept. It is passed by ref to
                        // LeafChar.HandleInclude together with Cres1.
                        LeafChar.HandleInclude(ref chart.SpaceAdmin.Cres1, new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads pivotSource: its name, the fmtId number and an extension list. The new
        /// RawBsonArray is created after the ClientSample check, so on that path MapSize keeps
        /// whatever it held before.
        /// </summary>
        private void WordBoundary1(HavingClause chart)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            chart.MapSize = new RawBsonArray();
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "name":
                        // GetAdapter reads the name from the child element itself, and no
                        // FormatDocument call follows it.
                        chart.MapSize.AnalyzedField = xlr.GetAdapter();
                        break;

                    case "fmtId":
                        // Same steps as ValidateString, done inline: a missing val gives 0, and
                        // FormatDocument finishes the element.
                        chart.MapSize.DontCare = xlr.OnRowDeleted("val", 0);
                        xlr.FormatDocument();
                        break;

                    case "extLst":
                        LeafChar.HandleInclude(ref chart.MapSize.TextboxResult, new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads chart protection into a new NamespaceInfo with five boolean flags. Each flag goes
        /// through ConsiderMethod, so a flag element that has no val counts as true, while an
        /// absent flag element leaves its field as NamespaceInfo starts it.
        /// </summary>
        private void IsCongruent(HavingClause chart)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            chart.ClrEvent = new NamespaceInfo();
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "chartObject":
                        chart.ClrEvent.ReplayFromByte = ConsiderMethod();
                        break;

                    case "data":
                        chart.ClrEvent.Replace = ConsiderMethod();
                        break;

                    case "formatting":
                        chart.ClrEvent.TextBoxes = ConsiderMethod();
                        break;

                    case "selection":
                        chart.ClrEvent.JsPersistent = ConsiderMethod();
                        break;

                    case "userInterface":
                        chart.ClrEvent.UNSUPPORTED = ConsiderMethod();
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Parses an spPr element into a fresh TObjectProperties. BindingMap and ShapeOptions are
        /// created first so the drawing reader can write into them, and the out value is non-null
        /// on return. Any properties already held by the target are discarded; DisposeMe is the
        /// mode passed to PointInPolygon.
        /// </summary>
        private void CoalesceTest(out TObjectProperties spPr)
        {
            spPr = new TObjectProperties();
            spPr.BindingMap = new TShapeProperties();
            spPr.BindingMap.ShapeOptions = new TShapeOptionList();

            mbx.PointInPolygon(spPr, RejectOrder.DisposeMe);
        }

        /// <summary>
        /// Unlike CoalesceTest, keeps an existing TObjectProperties and only creates the parts that
        /// are missing. An spPr read again for the same label, for example from an extension, is
        /// merged into what was read before.
        /// </summary>
        private void ForOverArray(ref TObjectProperties spPr, bool isNonVariant)
        {
            if (spPr == null) spPr = new TObjectProperties();
            if (spPr.BindingMap == null) spPr.BindingMap = new TShapeProperties();
            if (spPr.BindingMap.ShapeOptions == null) spPr.BindingMap.ShapeOptions = new TShapeOptionList();

            // The flag picks the mode for the drawing reader: true gives NoMarker and false gives
            // KeepMarker.
            RejectOrder addressState = isNonVariant ? RejectOrder.NoMarker : RejectOrder.KeepMarker;

            mbx.PointInPolygon(spPr, addressState);
        }

        /// <summary>
        /// Starts the text properties at their default value and lets the drawing reader fill them
        /// by ref; the second argument is null.
        /// </summary>
        private void ProcessPost(out InNamespaceFn txPr)
        {
            txPr = default(InNamespaceFn);
            mbx.RegisterArea(ref txPr, null);
        }

        /// <summary>
        /// externalData is consumed with ByteAndUShort, and nothing is stored on chart.
        /// </summary>
        private void MatchesRequest(HavingClause chart)
        {
            xlr.ByteAndUShort();
        }

        /// <summary>
        /// printSettings is not read through xlr here. MinCharacters is set from
        /// ChunkPool.StartWebHost.
        /// </summary>
        private void OnToolAdded(HavingClause chart)
        {
            chart.MinCharacters = ChunkPool.StartWebHost();
        }

        /// <summary>
        /// Reads userShapes. The id attribute is taken from the element, and SerializeNull receives
        /// the cache, the sheet index, that id and a new ImmutableStack to fill; the stack becomes
        /// chart.Vbpoff. FormatDocument then finishes the element.
        /// </summary>
        private void FromBgra(HavingClause chart)
        {
            chart.Vbpoff = new ImmutableStack();
            ChunkPool.SerializeNull(mCache, InComment, xlr.GetOtherValue("id"), chart.Vbpoff);
            xlr.FormatDocument();
        }

        /// <summary>
        /// The chartSpace extension list is stored whole in LastCheckin through
        /// LeafChar.HandleInclude.
        /// </summary>
        private void RaiseTick(HavingClause chart)
        {
            LeafChar.HandleInclude(ref chart.LastCheckin, new CachedResource(xlr));
        }

        /// <summary>
        /// Reads the chart element: the title, 3-D view, walls and floor, plot area, legend and
        /// display options. floor, sideWall and backWall share NotifyHit and differ only in the
        /// field they fill.
        /// </summary>
        internal void BaseAdd(FieldProps chart)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "title":
                        PopulatePerson(out chart.INDENT);
                        break;

                    // autoTitleDeleted goes through ConsiderMethod, so an element without val sets
                    // FleurCursor to true.
                    case "autoTitleDeleted":
                        chart.FleurCursor = ConsiderMethod();
                        break;

                    case "pivotFmts":
                        MediaMixin1(out chart.Defaulto);
                        break;

                    case "view3D":
                        GetDictionary(out chart.CorrId);
                        break;

                    case "floor":
                        NotifyHit(out chart.RequestedUrl);
                        break;

                    case "sideWall":
                        NotifyHit(out chart.TestRunTime);
                        break;

                    case "backWall":
                        NotifyHit(out chart.FullText);
                        break;

                    case "plotArea":
                        ReadFixedArg(out chart.ExitEvent);
                        break;

                    case "legend":
                        CreateProperty(out chart.IsRaisingEvent);
                        break;

                    case "plotVisOnly":
                        chart.TriggerAfter = ConsiderMethod();
                        break;

                    // dispBlanksAs maps span, gap and zero. An unknown or missing val gives Zero.
                    case "dispBlanksAs":
                        chart.TheBinder = TestMapInt16();
                        break;

                    case "showDLblsOverMax":
                        chart.TestDataPath = ConsiderMethod();
                        break;

                    case "extLst":
                        // Unlike chartSpace, the chart element hands its extension list to a
                        // method on the FieldProps itself.
                        chart.TestNewDateYMD(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a title. title stays null on the ClientSample path and when Dominates returns
        /// false, so callers must accept a null title. Otherwise a new CircularBuffer is created
        /// before any child is read.
        /// </summary>
        private void PopulatePerson(out CircularBuffer title)
        {
            title = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            title = new CircularBuffer();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "tx":
                        // A title's text can be a cell reference or rich text. GeoNearAs keeps
                        // whichever of them appear in tx.
                        GeoNearAs(out title.OldBinary);
                        break;

                    case "layout":
                        TurnOffLogging(out title.InstanceOnly);
                        break;

                    case "overlay":
                        title.ESCAPE = ConsiderMethod();
                        break;

                    case "spPr":
                        CoalesceTest(out title.HostBrowser);
                        break;

                    case "txPr":
                        ProcessPost(out title.BaseClassMap);
                        break;

                    case "extLst":
                        title.ThrowInternal(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a tx element into an OffOnConverter: strRef fills BackwardReader and rich fills
        /// ThisParam. When both appear both are set, because neither clears the other.
        /// </summary>
        private void GeoNearAs(out OffOnConverter tx)
        {
            tx = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            tx = new OffOnConverter();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "strRef":
                        RemoveRule(out tx.BackwardReader);
                        break;

                    case "rich":
                        AddSource(out tx.ThisParam);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a string reference: the formula f goes through ReadArray and the cached strings
        /// through DerefWraps. strRef stays null unless the child loop runs.
        /// </summary>
        private void RemoveRule(out QSimAssertProb strRef)
        {
            strRef = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            strRef = new QSimAssertProb();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "f":
                        ReadArray(out strRef.GlobalMembers);
                        break;

                    case "strCache":
                        DerefWraps(out strRef.Postfixes);
                        break;

                    case "extLst":
                        strRef.SavePackages(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Parses a series or label formula. The text from GetAdapter gets the start-of-formula
        /// token text in front of it before parsing, with the workbook and sheet index as context.
        /// The parsed result is stored in DarkCyan.
        /// </summary>
        private void ReadArray(out Protects f)
        {
            string s = xlr.GetAdapter();
            f = new Protects();

            // Errors are raised only when the workbook is not in RecoveryMode and
            // ErrorOnXlsxInvalidFormula is set. RecoveryMode true gives false whatever the flag;
            // RecoveryMode false with the flag set gives true.
            bool errorOnBadFormula = !xls.RecoveryMode && (xls.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidFormula) != 0;
            FlexCel.Core.MetroWindow p = new FlexCel.Core.MetroWindow(xls, InComment, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + s, errorOnBadFormula, false);
            // The parser receives ChunkPool.TestMapInt64 before ToCommand runs.
            p.DumpOptions(ChunkPool.TestMapInt64());
            // Unless errors were asked for, a formula that fails to parse is replaced by an error
            // value instead of stopping the whole chart read. The chart keeps its cached data and
            // only the link is lost.
            try
            {
                p.ToCommand();
                f.DarkCyan = p.RemoveField();
            }
            catch (FlexCelException)
            {
                if (errorOnBadFormula) throw;
                f.DarkCyan = new FlexCel.Core.BaseClass(FlexCel.Core.RealTimer.TestUpload<FlexCel.Core.CheckIdWindow>());
            }
        }

        /// <summary>
        /// Reads a string cache. wraps is created before the ClientSample check, so callers get a
        /// non-null cache even when no children are read, but BaseComparer is set only when the
        /// child loop runs to its end.
        /// </summary>
        private void DerefWraps(out ParseMaster wraps)
        {
            wraps = new ParseMaster();
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<TwitterConfig> ptList = new List<TwitterConfig>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    // ptCount is skipped. The number of points comes from the pt elements actually
                    // present, so a file whose ptCount disagrees with them still loads every point
                    // it lists.
                    case "ptCount":
                        xlr.ByteAndUShort();
                        break;

                    case "pt":
                        // The point is added to the list before it is read, so a pt that
                        // MoveCaretRight leaves empty still takes a slot. The order follows the
                        // file, not idx.
                        ptList.Add(new TwitterConfig());
                        MoveCaretRight(ptList[ptList.Count - 1]);
                        break;

                    case "extLst":
                        wraps.AlterSettings(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }

            // A cache with no pt elements gets an empty array here, not null.
            wraps.BaseComparer = ptList.ToArray();
        }

        /// <summary>
        /// Reads one cached point. idx is taken from the start element first, with a default of 0,
        /// and the v child supplies the text. Points are not reordered by idx here.
        /// </summary>
        private void MoveCaretRight(TwitterConfig numPt)
        {
            numPt.TexCoords = xlr.EnumMembers("idx", 0);

            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "v":
                        // When several v children appear, the last one is kept.
                        numPt.ReplyAction = xlr.GetAdapter();
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Rich text is read by the drawing reader in the same way as txPr.
        /// </summary>
        private void AddSource(out InNamespaceFn rich)
        {
            rich = default(InNamespaceFn);
            mbx.RegisterArea(ref rich, null);
        }

        /// <summary>
        /// Reads a layout element. layout is null on the ClientSample path and when Dominates
        /// returns false; otherwise a new PersonModel is filled from manualLayout and extensions.
        /// </summary>
        private void TurnOffLogging(out PersonModel layout)
        {
            layout = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            layout = new PersonModel();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "manualLayout":
                        AssertField(out layout.UsingAliases);
                        break;

                    case "extLst":
                        layout.CreateCommands(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads manualLayout. The object is created before the ClientSample check, so the out
        /// value is non-null on every path. x, y, w and h default to 0, and the modes default to
        /// what AtomHexDigit returns for a missing val.
        /// </summary>
        private void AssertField(out ModulusRing manualLayout)
        {
            manualLayout = new ModulusRing();
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "layoutTarget":
                        manualLayout.ThunkFields = GetViewFolder();
                        break;

                    case "xMode":
                        manualLayout.Dbtype = AtomHexDigit();
                        break;

                    case "yMode":
                        manualLayout.MonitoringBus = AtomHexDigit();
                        break;

                    case "wMode":
                        manualLayout.GroupFocus = AtomHexDigit();
                        break;

                    case "hMode":
                        manualLayout.Extern = AtomHexDigit();
                        break;

                    // x and y are positions and w and h are sizes. FindBy later copies only the h,
                    // w, hMode and wMode values from an extension layout.
                    case "x":
                        manualLayout.Filedata = DecrementTest();
                        break;

                    case "y":
                        manualLayout.Separators = DecrementTest();
                        break;

                    case "w":
                        manualLayout.CalendarAPI = DecrementTest();
                        break;

                    case "h":
                        manualLayout.NextStepId = DecrementTest();
                        break;

                    case "extLst":
                        manualLayout.RequiresClaims(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// layoutTarget: inner gives Objmodel, and outer, a missing val or any other text gives
        /// ExplicitTarget.
        /// </summary>
        private VariantType GetViewFolder()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "inner":
                    return VariantType.Objmodel;

                case "outer":
                    return VariantType.ExplicitTarget;

                default:
                    return VariantType.ExplicitTarget;
            }
        }

        /// <summary>
        /// Mapping for xMode through hMode: edge gives MethodCount, and factor, a missing val or
        /// any other text gives NextId.
        /// </summary>
        private Sensor AtomHexDigit()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "edge":
                    return Sensor.MethodCount;

                case "factor":
                    return Sensor.NextId;

                default:
                    return Sensor.NextId;
            }
        }

        /// <summary>
        /// Reads pivotFmts. Each pivotFmt child is appended to the LogicalTime list of a new
        /// PartialFactory.
        /// </summary>
        private void MediaMixin1(out PartialFactory pivotFmts)
        {
            pivotFmts = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            pivotFmts = new PartialFactory();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "pivotFmt":
                        VolatileRead(pivotFmts.LogicalTime);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one pivotFmt and appends it to the list only after the ClientSample and Dominates
        /// checks pass, so on those paths nothing is added. The chart-group readers differ: they
        /// add their entry first.
        /// </summary>
        private void VolatileRead(List<MethodSymbols> pivotFmt)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            MethodSymbols pivotFmt2 = new MethodSymbols();
            pivotFmt.Add(pivotFmt2);

            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "idx":
                        pivotFmt2.SwitchProxy = GetSerializer();
                        break;

                    case "spPr":
                        CoalesceTest(out pivotFmt2.OriginalName);
                        break;

                    case "txPr":
                        ProcessPost(out pivotFmt2.NtlmSupport);
                        break;

                    case "marker":
                        SetForeignKeys(out pivotFmt2.MdAbstract);
                        break;

                    case "dLbl":
                        GetOutMidColor(out pivotFmt2.Hseparator4);
                        break;

                    case "extLst":
                        pivotFmt2.ReachBarrier(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a marker: its symbol, size, spPr and extensions. marker stays null unless the
        /// child loop runs.
        /// </summary>
        private void SetForeignKeys(out CommonUtil marker)
        {
            marker = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            marker = new CommonUtil();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "symbol":
                        // SetUri returns the symbol and sets JsonData in the same call, so the
                        // auto flag and the symbol come from one val.
                        marker.DevicesPath = SetUri(out marker.JsonData);
                        break;

                    case "size":
                        marker.StartUpTrace = FillRegion();
                        break;

                    case "spPr":
                        CoalesceTest(out marker.T2CommitPos);
                        break;

                    case "extLst":
                        marker.Relocate(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a marker symbol name. auto and none both return None and differ only in
        /// fAutoMarker: auto sets it to true, while none and unknown names leave it false. dash
        /// maps to StandardDeviation and dot to DowJones.
        /// </summary>
        private TChartMarkerType SetUri(out bool fAutoMarker)
        {
            fAutoMarker = false;
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "circle":
                    return TChartMarkerType.Circle;

                case "dash":
                    return TChartMarkerType.StandardDeviation;

                case "diamond":
                    return TChartMarkerType.Diamond;

                case "dot":
                    return TChartMarkerType.DowJones;

                case "none":
                    return TChartMarkerType.None;

                case "picture":
                    return TChartMarkerType.Image;

                case "plus":
                    return TChartMarkerType.Plus;

                case "square":
                    return TChartMarkerType.Square;

                case "star":
                    return TChartMarkerType.Star;

                case "triangle":
                    return TChartMarkerType.Triangle;

                case "x":
                    return TChartMarkerType.X;

                case "auto":
                    fAutoMarker = true;
                    return TChartMarkerType.None;

                default:
                    return TChartMarkerType.None;
            }
        }

        /// <summary>
        /// Reads a marker size with a default of 5 and keeps it in the range 2 to 72. Examples: a
        /// missing val gives 5, 0 gives 5, 1 gives 2, -3 gives 2, 100 gives 72, and 7 stays 7.
        /// </summary>
        private int FillRegion()
        {
            int size = xlr.OnRowDeleted("val", 5);
            xlr.FormatDocument();
            if (size == 0) size = 5;
            if (size < 2) size = 2;
            if (size > 72) size = 72;
            return size;
        }

        /// <summary>
        /// Reads one dLbl. idx, delete, layout, tx and the extension list are handled here, with
        /// layout and tx stored inside MaxBlockSize. Every other child goes to BackquotesWork with
        /// isErrBar false, which reads the settings a label shares with label collections.
        /// </summary>
        private void GetOutMidColor(out FakeSettings dLbl)
        {
            dLbl = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            dLbl = new FakeSettings();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "idx":
                        dLbl.OauthVersion = GetSerializer();
                        break;

                    case "delete":
                        dLbl.TestModel = ConsiderMethod();
                        break;

                    case "layout":
                        TurnOffLogging(out dLbl.MaxBlockSize.ChainIndex);
                        break;

                    case "tx":
                        GeoNearAs(out dLbl.MaxBlockSize.SelectAny);
                        break;

                    case "extLst":
                        MapIdMember(dLbl);
                        break;

                    default:
                        // Any child not named above reaches BackquotesWork, which skips what it
                        // does not know.
                        BackquotesWork(ref dLbl.MaxBlockSize.Barrier, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one label setting into text, chosen by TestClassName rather than ReadObjectId.
        /// Single labels, label collections and their extensions all use it, so a change here
        /// affects all of them. isErrBar is passed on to ForOverArray for spPr.
        /// </summary>
        private void BackquotesWork(ref MapEnumerator text, bool isErrBar)
        {
            switch (xlr.TestClassName())
            {
                case "numFmt":
                    SetFieldRVA(out text.DeltaBackoff);
                    break;

                case "spPr":
                    // spPr is merged into any existing properties instead of replacing them, so
                    // the extension pass can add to what the main pass read.
                    ForOverArray(ref text.Oldest, isErrBar);
                    break;

                case "txPr":
                    ProcessPost(out text.DefaultLogger);
                    break;

                case "dLblPos":
                    text.TheCookieValue = SetOffset();
                    break;

                case "showLegendKey":
                    text.Inited = ConsiderMethod();
                    break;

                case "showVal":
                    text.InitException = ConsiderMethod();
                    break;

                case "showCatName":
                    text.TheMedia = ConsiderMethod();
                    break;

                case "showSerName":
                    text.NeedsAction = ConsiderMethod();
                    break;

                case "showPercent":
                    text.CompiledRegex = ConsiderMethod();
                    break;

                case "showBubbleSize":
                    text.OrderByClause = ConsiderMethod();
                    break;

                case "separator":
                    // The separator is read as text from the child element, and no FormatDocument
                    // call follows it.
                    text.SpeakProperty = xlr.GetAdapter();
                    break;

                case "showDataLabelsRange":
                    text.FtrCtr = ConsiderMethod();
                    break;

                default:
                    xlr.ByteAndUShort();
                    break;
            }
        }

        /// <summary>
        /// Maps dLblPos. bestFit, b, ctr, inBase, inEnd, l, outEnd, r and t each have their own
        /// value; a missing or unknown val gives Upgrading.
        /// </summary>
        private ArraySeq_bool SetOffset()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "bestFit":
                    return ArraySeq_bool.NotEnoughQuota;

                case "b":
                    return ArraySeq_bool.RefOutMask;

                case "ctr":
                    return ArraySeq_bool.RootNamespaces;

                case "inBase":
                    return ArraySeq_bool.KeyNameHeader;

                case "inEnd":
                    return ArraySeq_bool.WithSuffix;

                case "l":
                    return ArraySeq_bool.Cstyle;

                case "outEnd":
                    return ArraySeq_bool.KeywordTable;

                case "r":
                    return ArraySeq_bool.HZZTerms;

                case "t":
                    return ArraySeq_bool.Strict;

                default:
                    return ArraySeq_bool.Upgrading;
            }
        }

        /// <summary>
        /// Reads numFmt from the start element: formatCode as text and sourceLinked as a boolean
        /// that defaults to false, then finishes the element. numFmt is a struct filled field by
        /// field, and the compiler accepts that only when both fields are set before return.
        /// </summary>
        private void SetFieldRVA(out InnerDest numFmt)
        {
            numFmt.Direct = xlr.GetAttribute("formatCode");
            numFmt.ScheduledTasks = xlr.Decode("sourceLinked", false);
            xlr.FormatDocument();
        }

        /// <summary>
        /// Reads view3D. rotX, rotY and perspective are clamped, hPercent and depthPercent are
        /// divided by 100, and rAngAx is a boolean. view3D stays null unless the child loop runs.
        /// </summary>
        private void GetDictionary(out TXlsxRichStringReader view3D)
        {
            view3D = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            view3D = new TXlsxRichStringReader();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "rotX":
                        view3D.NewlineStrings = OnInlineNone();
                        break;

                    case "hPercent":
                        view3D.Splorg = TestReadString();
                        break;

                    case "rotY":
                        view3D.FnDo13 = EmptyUrl();
                        break;

                    case "depthPercent":
                        view3D.MaximumEx = GetBooksByISBN();
                        break;

                    case "rAngAx":
                        view3D.EventType = ConsiderMethod();
                        break;

                    case "perspective":
                        view3D.Seekable = Route3();
                        break;

                    case "extLst":
                        view3D.OnMoveCaret(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps rotX in the range -90 to 90: -120 gives -90, 95 gives 90 and 30 stays 30. A
        /// missing val gives 0.
        /// </summary>
        private int OnInlineNone()
        {
            int z = ValidateString();
            if (z < -90) return -90;
            if (z > 90) return 90;
            return z;
        }

        /// <summary>
        /// hPercent is the stored percent divided by 100; for example, 100 becomes 1.
        /// </summary>
        private double TestReadString()
        {
            return ToThisAssembly();
        }

        /// <summary>
        /// Keeps rotY in the range 0 to 360: -10 gives 0 and 400 gives 360.
        /// </summary>
        private int EmptyUrl()
        {
            int z = ValidateString();
            if (z < 0) return 0;
            if (z > 360) return 360;
            return z;
        }

        /// <summary>
        /// depthPercent is divided by 100 in the same way as hPercent; for example, 200 becomes 2.
        /// </summary>
        private double GetBooksByISBN()
        {
            return ToThisAssembly();
        }

        /// <summary>
        /// Keeps perspective in the range 0 to 240: 300 gives 240, -5 gives 0, and a missing val
        /// gives 0.
        /// </summary>
        private int Route3()
        {
            int p = ValidateString();
            if (p < 0) return 0;
            if (p > 240) return 240;
            return p;
        }

        /// <summary>
        /// Reads a floor or wall element: thickness, spPr, picture options and extensions. The
        /// result is null unless the child loop runs.
        /// </summary>
        private void NotifyHit(out SkillUserState floor)
        {
            floor = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            floor = new SkillUserState();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "thickness":
                        floor.SassOption = DecrementTest();
                        break;

                    case "spPr":
                        CoalesceTest(out floor.DLeftToRight);
                        break;

                    case "pictureOptions":
                        NewCombGuid(out floor.BuildEngine);
                        break;

                    case "extLst":
                        floor.InvalidToken(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads pictureOptions. The three apply flags are true when their element has no val, and
        /// pictureStackUnit is a plain double with a default of 0.
        /// </summary>
        private void NewCombGuid(out JTokenType p)
        {
            p = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            p = new JTokenType();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "applyToFront":
                        p.HasIdIndex = ConsiderMethod();
                        break;

                    case "applyToSides":
                        p.PROTECTED = ConsiderMethod();
                        break;

                    case "applyToEnd":
                        p.ThrowOnStop = ConsiderMethod();
                        break;

                    case "pictureFormat":
                        p.DeviceImpl = TryGetPairFrom();
                        break;

                    case "pictureStackUnit":
                        p.MetaField = DecrementTest();
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// pictureFormat: stack gives NullableOf and stackScale gives ActionEnded; stretch, an
        /// unknown or a missing val gives IsBlocked.
        /// </summary>
        private UniqueInput TryGetPairFrom()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "stretch":
                    return UniqueInput.IsBlocked;

                case "stack":
                    return UniqueInput.NullableOf;

                case "stackScale":
                    return UniqueInput.ActionEnded;

                default:
                    return UniqueInput.IsBlocked;
            }
        }

        /// <summary>
        /// Reads plotArea. Each chart-type element appends one group to NoActiveDialog and each
        /// axis element appends one axis to Timezone, in file order, so several groups and axes can
        /// coexist. layout, dTable, spPr and extensions fill single fields.
        /// </summary>
        private void ReadFixedArg(out FlagsHandle plotArea)
        {
            plotArea = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            plotArea = new FlagsHandle();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "layout":
                        TurnOffLogging(out plotArea.AgeLabel);
                        break;

                    case "areaChart":
                        ReadAppendLock(plotArea.NoActiveDialog);
                        break;

                    case "area3DChart":
                        StartRPC(plotArea.NoActiveDialog);
                        break;

                    case "lineChart":
                        EmitLoad(plotArea.NoActiveDialog);
                        break;

                    case "line3DChart":
                        WhenStopped(plotArea.NoActiveDialog);
                        break;

                    case "stockChart":
                        Route1(plotArea.NoActiveDialog);
                        break;

                    case "radarChart":
                        RetrieveJob(plotArea.NoActiveDialog);
                        break;

                    case "scatterChart":
                        MapReduceMax(plotArea.NoActiveDialog);
                        break;

                    case "pieChart":
                        CompileResults(plotArea.NoActiveDialog);
                        break;

                    case "pie3DChart":
                        Addition(plotArea.NoActiveDialog);
                        break;

                    case "doughnutChart":
                        TheFirstRoute(plotArea.NoActiveDialog);
                        break;

                    case "barChart":
                        ReadSymbolFile(plotArea.NoActiveDialog);
                        break;

                    case "bar3DChart":
                        GetErrorNumber(plotArea.NoActiveDialog);
                        break;

                    case "ofPieChart":
                        GetSpanStack(plotArea.NoActiveDialog);
                        break;

                    case "surfaceChart":
                        AlsoListenTo(plotArea.NoActiveDialog);
                        break;

                    case "surface3DChart":
                        SetOnInsert(plotArea.NoActiveDialog);
                        break;

                    case "bubbleChart":
                        TestLinqWhere(plotArea.NoActiveDialog);
                        break;

                    case "valAx":
                        CombineFilters(plotArea.Timezone);
                        break;

                    case "catAx":
                        SanitizeName(plotArea.Timezone);
                        break;

                    case "dateAx":
                        OpenStreamCore(plotArea.Timezone);
                        break;

                    case "serAx":
                        TestOkFalse(plotArea.Timezone);
                        break;

                    case "dTable":
                        GetMethodName(out plotArea.IsIndented);
                        break;

                    case "spPr":
                        CoalesceTest(out plotArea.TrueTypeFont);
                        break;

                    case "extLst":
                        plotArea.SendIntroCard(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads an areaChart. The group is added to the list before the ClientSample check, so an
        /// element with no children still adds an empty group.
        /// </summary>
        private void ReadAppendLock(List<StagedTask> areaChartSeries)
        {
            ListWrapper areaChartSeries2 = new ListWrapper();
            areaChartSeries.Add(areaChartSeries2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                // This result is discarded; HasField calls ReadObjectId again to choose its case.
                xlr.ReadObjectId();
                HasField(areaChartSeries2);
            }
        }

        /// <summary>
        /// Reads the area-group fields, which the 3-D variant shares: axId, grouping, varyColors,
        /// ser and dropLines. Other names go on to GetLineNumber for labels and extensions.
        /// </summary>
        private void HasField(Associative areaChart)
        {
            switch (xlr.ReadObjectId())
            {
                case "axId":
                    TestDistinctS(ref areaChart.Th32ProcessID);
                    break;

                case "grouping":
                    areaChart.ExecutionDelay = Logical3();
                    break;

                case "varyColors":
                    areaChart.V10aVersion = ConsiderMethod();
                    break;

                case "ser":
                    CountAggregate(ref areaChart.LoadingState);
                    break;

                case "dropLines":
                    DoneAsync(out areaChart.ShowPins);
                    break;

                default:
                    GetLineNumber(areaChart);
                    break;
            }
        }

        /// <summary>
        /// Appends one axis id read from val. An area chart with two axId children ends with an
        /// array of two.
        /// </summary>
        private void TestDistinctS(ref long[] axId)
        {
            DynamicType(ref axId);
        }

        /// <summary>
        /// Grows l by one and puts the new value at the end: null becomes a one-element array, and
        /// an array of 2 is copied into a new array of 3. The value comes from GetSerializer, which
        /// also finishes the element.
        /// </summary>
        private void DynamicType(ref long[] l)
        {
            if (l == null)
            {
                l = new long[1];
            }
            else
            {
                long[] ll = new long[l.Length + 1];
                Array.Copy(l, 0, ll, 0, l.Length);
                l = ll;
            }
            l[l.Length - 1] = GetSerializer();
        }

        /// <summary>
        /// grouping: percentStacked gives Stacked100, stacked gives Stacked and standard gives
        /// Standard; clustered, an unknown or a missing value gives Clustered.
        /// </summary>
        private TStackedMode Logical3()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "percentStacked":
                    return TStackedMode.Stacked100;

                case "stacked":
                    return TStackedMode.Stacked;

                case "standard":
                    return TStackedMode.Standard;

                case "clustered":
                default:
                    return TStackedMode.Clustered;
            }
        }

        /// <summary>
        /// Creates the series collection on first use. The object returned by PreOrder is the one
        /// JsonAndHtml fills.
        /// </summary>
        private void CountAggregate(ref TableAttribute<CaptureStream> ser)
        {
            if (ser == null) ser = new TableAttribute<CaptureStream>();
            CaptureStream ser1 = ser.PreOrder(new CaptureStream());

            JsonAndHtml(ser1);
        }

        /// <summary>
        /// Reads an area series: pictureOptions and dPt here, everything else through AddOrdered.
        /// Data points are gathered in a local list and stored as one array at the end, only when
        /// at least one was read; otherwise Tentative is left as it was.
        /// </summary>
        private void JsonAndHtml(CaptureStream ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "pictureOptions":
                        NewCombGuid(out ser.ToAdd);
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    default:
                        AddOrdered(ser);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                ser.Tentative = new DotChildA();
                ser.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// Reads one dPt. It is appended to pt only after the ClientSample and Dominates checks
        /// pass, then filled in place. idx and explosion default to 0, and the boolean flags are
        /// true when present without val.
        /// </summary>
        private void LaunchFlood(List<IconState> pt)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            pt.Add(new IconState());
            IconState pt1 = pt[pt.Count - 1];

            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "idx":
                        pt1.GenericWrite = GetSerializer();
                        break;

                    case "invertIfNegative":
                        pt1.BusEvents = ConsiderMethod();
                        break;

                    case "marker":
                        SetForeignKeys(out pt1.OrderReference);
                        break;

                    case "bubble3D":
                        pt1.FnDo6 = ConsiderMethod();
                        break;

                    case "explosion":
                        pt1.RepoDelete = GetSerializer();
                        break;

                    case "spPr":
                        CoalesceTest(out pt1.CurrentValue);
                        break;

                    case "pictureOptions":
                        NewCombGuid(out pt1.EmptyObject);
                        break;

                    case "extLst":
                        pt1.ToGraph(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the series children shared by series kinds that allow trend lines and error
        /// bars. Each errBars child adds one more slot, and any other name goes to OldIndex.
        /// </summary>
        private void AddOrdered(ParentClass ser)
        {
            switch (xlr.ReadObjectId())
            {
                case "trendline":
                    ReturnWorkItem(out ser.Refire);
                    break;

                case "errBars":
                    // Example: with no error bars yet the array gets length 1, and with two
                    // already it grows to 3. ResizeAsync fills the new last slot.
                    int newLength = ser.OldToNew == null ? 1 : ser.OldToNew.Length + 1;
                    Array.Resize(ref ser.OldToNew, newLength);
                    ResizeAsync(out ser.OldToNew[ser.OldToNew.Length - 1]);
                    break;

                default:
                    OldIndex(ser);
                    break;
            }
        }

        /// <summary>
        /// Reads a trendline. A series holds one trendline, so a second trendline element replaces
        /// the first.
        /// </summary>
        private void ReturnWorkItem(out OneNoteService trendline)
        {
            trendline = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            trendline = new OneNoteService();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "name":
                        trendline.FixedText = xlr.GetAdapter();
                        break;

                    case "spPr":
                        CoalesceTest(out trendline.ThirdEvent);
                        break;

                    case "trendlineType":
                        trendline.ThePattern = TrimEnd();
                        break;

                    case "order":
                        trendline.PositionEvent = ValidateString();
                        // An order outside 2 to 6 is reset to 2 rather than clamped: 1 gives 2, 7
                        // gives 2, 4 stays 4, and a missing val, read as 0, gives 2.
                        if (trendline.PositionEvent < 2 || trendline.PositionEvent > 6) trendline.PositionEvent = 2;
                        break;

                    case "period":
                        trendline.SortedEdges = GetSerializer();
                        // A period below 2 becomes 2, so a missing val (0) also gives 2. There is
                        // no upper bound.
                        if (trendline.SortedEdges < 2) trendline.SortedEdges = 2;
                        break;

                    case "forward":
                        trendline.AppSettings = DecrementTest();
                        break;

                    case "backward":
                        trendline.InternalField = DecrementTest();
                        break;

                    case "intercept":
                        trendline.SpacesPath = DecrementTest();
                        break;

                    case "dispRSqr":
                        trendline.Tablename = ConsiderMethod();
                        break;

                    case "dispEq":
                        trendline.CShort = ConsiderMethod();
                        break;

                    case "trendlineLbl":
                        CreateMetaData(out trendline.FirstToSecond);
                        break;

                    case "extLst":
                        trendline.PrependToUrl(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// trendlineType: exp, linear, log, movingAvg, poly and power each map to their own value;
        /// an unknown or missing value gives the same result as linear.
        /// </summary>
        private StaticVisitor TrimEnd()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "exp":
                    return StaticVisitor.Writable;

                case "linear":
                    return StaticVisitor.PendingWaits;

                case "log":
                    return StaticVisitor.ReadForStage;

                case "movingAvg":
                    return StaticVisitor.Soap12;

                case "poly":
                    return StaticVisitor.NotEqualValues;

                case "power":
                    return StaticVisitor.UNQUOTE;

                default:
                    return StaticVisitor.PendingWaits;
            }
        }

        /// <summary>
        /// Reads a trendline label: layout, text, number format, shape and text properties, and
        /// extensions.
        /// </summary>
        private void CreateMetaData(out QueryOperation trendlineLbl)
        {
            trendlineLbl = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            trendlineLbl = new QueryOperation();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "layout":
                        TurnOffLogging(out trendlineLbl.NameOfMonth);
                        break;

                    case "tx":
                        GeoNearAs(out trendlineLbl.FirstLineStart);
                        break;

                    case "numFmt":
                        SetFieldRVA(out trendlineLbl.CommandBus);
                        break;

                    case "spPr":
                        CoalesceTest(out trendlineLbl.IncrementRole);
                        break;

                    case "txPr":
                        ProcessPost(out trendlineLbl.Setupv1);
                        break;

                    case "extLst":
                        trendlineLbl.GenAssign(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one errBars element: direction, type, value type, end cap, custom plus and minus
        /// values, fixed value and shape properties.
        /// </summary>
        private void ResizeAsync(out FileParameter xerrBars)
        {
            xerrBars = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            xerrBars = new FileParameter();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "errDir":
                        xerrBars.FaultBlock = HtmlEncode();
                        break;

                    case "errBarType":
                        xerrBars.FIsAggregated = WriteValue();
                        break;

                    case "errValType":
                        xerrBars.AuthDigest401 = WriteTypeID();
                        break;

                    case "noEndCap":
                        xerrBars.CurrentBundle = ConsiderMethod();
                        break;

                    case "plus":
                        TryLoad(out xerrBars.EdgeBehavior);
                        break;

                    case "minus":
                        TryLoad(out xerrBars.Opcast);
                        break;

                    case "val":
                        xerrBars.ModuleRef = DecrementTest();
                        break;

                    case "spPr":
                        CoalesceTest(out xerrBars.BuildInEvents);
                        break;

                    case "extLst":
                        xerrBars.FixIndentation(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// errDir: y gives HourOfDay0; x, an unknown or a missing value gives IsAtEnd.
        /// </summary>
        private ChainUrlParams HtmlEncode()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "x":
                    return ChainUrlParams.IsAtEnd;

                case "y":
                    return ChainUrlParams.HourOfDay0;

                default:
                    return ChainUrlParams.IsAtEnd;
            }
        }

        /// <summary>
        /// errBarType: both, minus and plus each map; an unknown or missing value gives the same
        /// result as both.
        /// </summary>
        private MetroBinder WriteValue()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "both":
                    return MetroBinder.Resolving;

                case "minus":
                    return MetroBinder.Shipped;

                case "plus":
                    return MetroBinder.StateNumber;

                default:
                    return MetroBinder.Resolving;
            }
        }

        /// <summary>
        /// errValType: cust, fixedVal, percentage, stdDev and stdErr each map; an unknown or
        /// missing value gives the same result as fixedVal.
        /// </summary>
        private TXlsxColorElement WriteTypeID()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "cust":
                    return TXlsxColorElement.ThenExpr;

                case "fixedVal":
                    return TXlsxColorElement.RxArrayMember;

                case "percentage":
                    return TXlsxColorElement.PlaceHolder1;

                case "stdDev":
                    return TXlsxColorElement.LocalIndex;

                case "stdErr":
                    return TXlsxColorElement.Setupv2;

                default:
                    return TXlsxColorElement.RxArrayMember;
            }
        }

        /// <summary>
        /// Reads the data children common to series. Categories (cat or xVal) and values (val or
        /// yVal) share readers because their elements have the same shape, and labels go to
        /// SetValidator. Other names go on to LogHandler.
        /// </summary>
        private void OldIndex(ImportExpr ser)
        {
            switch (xlr.ReadObjectId())
            {
                case "cat":
                case "xVal":
                    SendNull(out ser.Indexers);
                    break;

                case "val":
                case "yVal":
                    TryLoad(out ser.MiddleName);
                    break;

                case "dLbls":
                    SetValidator(out ser.AllGraphs);
                    break;

                default:
                    LogHandler(ser);
                    break;
            }
        }

        /// <summary>
        /// Reads category data. Each recognized child creates a new FullInput tagged with its kind
        /// and stores the parsed reference or literal in TimeZoneLabel, so when two appear the
        /// later replaces the earlier. xVal stays null when none is found.
        /// </summary>
        private void SendNull(out FullInput xVal)
        {
            xVal = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "multiLvlStrRef":
                        xVal = new FullInput(CustomProfile2.PftNonZero);
                        ToplevelBlock multiLvlStrRef1;
                        EnumAddition(out multiLvlStrRef1);
                        xVal.TimeZoneLabel = multiLvlStrRef1;
                        break;

                    case "numRef":
                        xVal = new FullInput(CustomProfile2.ClusterSizeCmd);
                        ToolBoxPad numRef1;
                        GetXmlContents(out numRef1);
                        xVal.TimeZoneLabel = numRef1;
                        break;

                    case "numLit":
                        xVal = new FullInput(CustomProfile2.IsMap12Bytes);
                        ToolBoxPad numLit1;
                        DoReplace(out numLit1);
                        xVal.TimeZoneLabel = numLit1;
                        break;

                    case "strRef":
                        xVal = new FullInput(CustomProfile2.Border);
                        QSimAssertProb strRef1;
                        RemoveRule(out strRef1);
                        xVal.TimeZoneLabel = strRef1;
                        break;

                    // A string literal has the same children as a string cache, so TestEmpty reads
                    // it with DerefWraps.
                    case "strLit":
                        xVal = new FullInput(CustomProfile2.Inflight);
                        QSimAssertProb strRef2;
                        TestEmpty(out strRef2);
                        xVal.TimeZoneLabel = strRef2;
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a multi-level string reference: the formula and a cache holding one entry per
        /// level.
        /// </summary>
        private void EnumAddition(out ToplevelBlock multiLvlStrRef)
        {
            multiLvlStrRef = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            multiLvlStrRef = new ToplevelBlock();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "f":
                        ReadArray(out multiLvlStrRef.GlobalMembers);
                        break;

                    case "multiLvlStrCache":
                        NeedsDummy(out multiLvlStrRef.CbOldLines);
                        break;

                    case "extLst":
                        multiLvlStrRef.SavePackages(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads multiLvlStrCache. Each lvl becomes one GsaslSession, in file order; ptCount is
        /// skipped and the level count comes from the lvl elements.
        /// </summary>
        private void NeedsDummy(out CustomMap multiLvlStrCache)
        {
            multiLvlStrCache = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            multiLvlStrCache = new CustomMap();
            List<GsaslSession> lvlList = new List<GsaslSession>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "ptCount":
                        xlr.ByteAndUShort();
                        break;

                    case "lvl":
                        lvlList.Add(new GsaslSession());
                        InitDocument(lvlList[lvlList.Count - 1]);
                        break;

                    case "extLst":
                        multiLvlStrCache.GetBehaviors(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
            multiLvlStrCache.InitialType = lvlList.ToArray();
        }

        /// <summary>
        /// Reads the points of one level, ignoring everything but pt, and stores them as an array.
        /// A level with no pt children gets an empty array once the loop has run.
        /// </summary>
        private void InitDocument(GsaslSession lvl)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<TwitterConfig> ptList = new List<TwitterConfig>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "pt":
                        ptList.Add(new TwitterConfig());
                        MoveCaretRight(ptList[ptList.Count - 1]);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }

            lvl.ServiceType = ptList.ToArray();
        }

        /// <summary>
        /// strLit has no formula. Only the cache part of the new QSimAssertProb is filled, directly
        /// from the children of the strLit element.
        /// </summary>
        private void TestEmpty(out QSimAssertProb strLit)
        {
            strLit = new QSimAssertProb();
            DerefWraps(out strLit.Postfixes);
        }

        /// <summary>
        /// Reads numeric values. DbgStart records true for numRef and false for numLit, and both
        /// write SnSectionHdr, so the last of them in the element decides both fields.
        /// </summary>
        private void TryLoad(out NormalRequest SourceBarValue)
        {
            SourceBarValue = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            SourceBarValue = new NormalRequest();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "numRef":
                        SourceBarValue.DbgStart = true;
                        GetXmlContents(out SourceBarValue.SnSectionHdr);
                        break;

                    case "numLit":
                        SourceBarValue.DbgStart = false;
                        DoReplace(out SourceBarValue.SnSectionHdr);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads numRef: the formula f, the numCache and extensions.
        /// </summary>
        private void GetXmlContents(out ToolBoxPad numRef)
        {
            numRef = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            numRef = new ToolBoxPad();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "f":
                        ReadArray(out numRef.GlobalMembers);
                        break;

                    case "numCache":
                        AllWord(out numRef.TestFileInput);
                        break;

                    case "extLst":
                        numRef.SavePackages(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// numLit has the same children as numCache, so AllWord reads the numLit element itself.
        /// </summary>
        private void DoReplace(out ToolBoxPad numLit)
        {
            numLit = new ToolBoxPad();
            AllWord(out numLit.TestFileInput);
        }

        /// <summary>
        /// Reads a number cache. Points are gathered, sorted with TriggerWrapper, and stored only
        /// when there is at least one, so an empty cache leaves TrampType as the constructor set
        /// it. formatCode here is a child element, read with GetAdapter.
        /// </summary>
        private void AllWord(out AmbrosiaInput numCache)
        {
            numCache = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            numCache = new AmbrosiaInput();
            List<SortTypeFlag> dataPoints = new List<SortTypeFlag>();

            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "formatCode":
                        numCache.Allocations = xlr.GetAdapter();
                        break;

                    case "ptCount":
                        xlr.ByteAndUShort();
                        break;

                    case "pt":
                        ReverseMap(dataPoints);
                        break;

                    case "extLst":
                        numCache.WriteFlyweight(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }

            // Sorting happens after all points are read, so points can appear in any order in the
            // file.
            dataPoints.Sort(new TriggerWrapper());
            if (dataPoints.Count > 0) numCache.TrampType = dataPoints.ToArray();
        }

        /// <summary>
        /// Reads one numeric pt. idx (default 0) and formatCode are attributes of the start element
        /// and are taken before the ClientSample check; the point is added to pt even when no
        /// children are read.
        /// </summary>
        private void ReverseMap(List<SortTypeFlag> pt)
        {
            SortTypeFlag v;
            v = new SortTypeFlag();
            pt.Add(v);
            v.TitleProperty = xlr.EnumMembers("idx", 0);
            v.DefaultHost = xlr.GetAttribute("formatCode");

            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "v":
                        // The value text is read with ComRelease, while string points use
                        // GetAdapter.
                        v.LeaseLost = xlr.ComRelease();
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the remaining series children: idx, order, tx, spPr and extensions. This is the
        /// last stop for series children, and unknown names are skipped here.
        /// </summary>
        private void LogHandler(ImportExpr ser)
        {
            switch (xlr.ReadObjectId())
            {
                case "idx":
                    ser.CreateIndexes = GetSerializer();
                    break;

                case "order":
                    ser.Continuous = GetSerializer();
                    break;

                case "tx":
                    SimulateData(out ser.VerticalOffset);
                    break;

                case "spPr":
                    CoalesceTest(out ser.CatchingUp);
                    break;

                case "extLst":
                    ParseU1Gate(ser);
                    break;

                default:
                    xlr.ByteAndUShort();
                    break;
            }
        }

        /// <summary>
        /// Walks the series extension list and sends each ext to FormatJson, which picks a reader
        /// by its uri attribute.
        /// </summary>
        private void ParseU1Gate(ImportExpr ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "ext":
                        FormatJson(ser);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Two uri values have their own readers. Any other ext is kept whole on the series as a
        /// CachedResource.
        /// </summary>
        private void FormatJson(ImportExpr ser)
        {
            switch (xlr.GetAttribute("uri"))
            {
                case "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}":
                    GetAssembly(ser);
                    break;

                case "{02D57815-91ED-43cb-92C2-25804820EDAC}":
                    FillRectangle(ser);
                    break;

                default:
                    ser.IsClsCompliant(new CachedResource(xlr));
                    break;
            }
        }

        /// <summary>
        /// Reads the ext that carries the series label range. Only datalabelsRange is looked at,
        /// chosen by TestClassName.
        /// </summary>
        private void FillRectangle(ImportExpr ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.TestClassName())
                {
                    case "datalabelsRange":
                        JobDeleted(ser);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads datalabelsRange into a new QSimAssertProb: f as a formula and dlblRangeCache as a
        /// string cache.
        /// </summary>
        private void JobDeleted(ImportExpr ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            ser.HiRange = new QSimAssertProb();

            while (!xlr.KeyDown5(n))
            {
                switch (xlr.TestClassName())
                {
                    case "f":
                        ReadArray(out ser.HiRange.GlobalMembers);
                        break;

                    case "dlblRangeCache":
                        DerefWraps(out ser.HiRange.Postfixes);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the ext that carries invertSolidFillFmt; other children are skipped.
        /// </summary>
        private void GetAssembly(HealthDTO ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.TestClassName())
                {
                    case "invertSolidFillFmt":
                        Initialize2(ser);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads invertSolidFillFmt and copies the fill of its nested spPr onto the series
        /// properties.
        /// </summary>
        private void Initialize2(HealthDTO ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.TestClassName())
                {
                    case "spPr":
                        TObjectProperties spPr21;
                        CoalesceTest(out spPr21);
                        // Only the fill of the nested spPr is kept. It becomes the inverted fill
                        // on the series' existing shape properties; when the series has no spPr
                        // read before it, the inverted fill is not kept.
                        if (spPr21 != null && ser.CatchingUp != null) ser.CatchingUp.InvertedFill = spPr21.ShapeFill;
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a series name, either a strRef or a literal v. The two fields exclude each other:
        /// reading one clears the other, so whichever comes last in the file is kept.
        /// </summary>
        private void SimulateData(out DeniedToHandle tx)
        {
            tx = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            tx = new DeniedToHandle();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "strRef":
                        RemoveRule(out tx.LoggingName);
                        tx.MaxDisplaySize = null;
                        break;

                    case "v":
                        tx.LoggingName = null;
                        tx.MaxDisplaySize = xlr.GetAdapter();
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Fallback for chart-group children: dLbls and extLst are stored on the group, and
        /// everything else is skipped.
        /// </summary>
        private void GetLineNumber(StagedTask areaChart)
        {
            switch (xlr.ReadObjectId())
            {
                case "dLbls":
                    SetValidator(out areaChart.IsChecked);
                    break;

                case "extLst":
                    areaChart.TestCompareTo(new CachedResource(xlr));
                    break;

                default:
                    xlr.ByteAndUShort();
                    break;
            }
        }

        /// <summary>
        /// Reads dLbls. The object is created first, so it is non-null even when no child is read.
        /// Each dLbl child is appended exactly as GetOutMidColor returned it, which can be null;
        /// other settings go to AddToArchive with isErrBar false.
        /// </summary>
        private void SetValidator(out SetUpFixture dLbls)
        {
            dLbls = new SetUpFixture();
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "dLbl":
                        FakeSettings dLbl1;
                        GetOutMidColor(out dLbl1);
                        dLbls.RuntimeMode.Add(dLbl1);
                        break;

                    case "delete":
                        dLbls.Comparisons = ConsiderMethod();
                        break;

                    case "extLst":
                        OnPostScavenge(dLbls);
                        break;

                    default:
                        AddToArchive(ref dLbls.PreviewWidth, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the extension list of a single label and sends each ext to AddConstant.
        /// </summary>
        private void MapIdMember(FakeSettings dLbl)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "ext":
                        AddConstant(dLbl);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// One uri has its own reader. Any other ext is kept on the label through MiDarkGreen.
        /// </summary>
        private void AddConstant(FakeSettings dLbl)
        {
            switch (xlr.GetAttribute("uri"))
            {
                case "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}":
                    InDevelopment(dLbl);
                    break;

                default:
                    dLbl.MiDarkGreen(new CachedResource(xlr));
                    break;
            }
        }

        /// <summary>
        /// Reads the children of the label extension straight into the label settings through
        /// FindBy, with isErrBar true.
        /// </summary>
        private void InDevelopment(FakeSettings dLbl)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                FindBy(ref dLbl.MaxBlockSize, true);
            }
        }

        /// <summary>
        /// Reads one setting from a label extension. xForSave and layout are handled here, and
        /// everything else goes to BackquotesWork, the reader used for the main label.
        /// </summary>
        private void FindBy(ref BadJob1 text, bool isErrBar)
        {
            switch (xlr.TestClassName())
            {
                case "xForSave":
                    text.GrowAsNeeded = ConsiderMethod();
                    break;

                case "layout":
                    PersonModel layout1;
                    TurnOffLogging(out layout1);
                    // Only the size part of the extension layout is copied: h, w, hMode and wMode.
                    // Example: an extension layout with x 0.1 and w 0.3 sets the stored w to 0.3
                    // and copies its h as well, while the x from the main layout stays.
                    if (layout1 != null && layout1.UsingAliases != null)
                    {
                        // The target layout is created when it is missing, so the copy works even
                        // when the main label had no manual layout.
                        if (text.ChainIndex == null) text.ChainIndex = new PersonModel();
                        if (text.ChainIndex.UsingAliases == null) text.ChainIndex.UsingAliases = new ModulusRing();
                        text.ChainIndex.UsingAliases.NextStepId = layout1.UsingAliases.NextStepId;
                        text.ChainIndex.UsingAliases.CalendarAPI = layout1.UsingAliases.CalendarAPI;
                        text.ChainIndex.UsingAliases.Extern = layout1.UsingAliases.Extern;
                        text.ChainIndex.UsingAliases.GroupFocus = layout1.UsingAliases.GroupFocus;
                    }
                    break;

                default:
                    BackquotesWork(ref text.Barrier, isErrBar);
                    break;
            }
        }

        /// <summary>
        /// Walks the dLbls extension list and sends each ext to FromAssemblies.
        /// </summary>
        private void OnPostScavenge(SetUpFixture dLbls)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "ext":
                        FromAssemblies(dLbls);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the same uri test as AddConstant to a label collection. Other ext entries are
        /// kept through ForOutput.
        /// </summary>
        private void FromAssemblies(SetUpFixture dLbls)
        {
            switch (xlr.GetAttribute("uri"))
            {
                case "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}":
                    Forward2(dLbls);
                    break;

                default:
                    dLbls.ForOutput(new CachedResource(xlr));
                    break;
            }
        }

        /// <summary>
        /// Passes each child of the dLbls extension to AddToArchive with isErrBar true.
        /// </summary>
        private void Forward2(SetUpFixture dLbls)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                AddToArchive(ref dLbls.PreviewWidth, true);
            }
        }

        /// <summary>
        /// Reads label-collection settings: leader lines here, and the settings shared with single
        /// labels through BackquotesWork.
        /// </summary>
        private void AddToArchive(ref TimeOutState dLbls, bool isErrBar)
        {
            switch (xlr.TestClassName())
            {
                case "showLeaderLines":
                    dLbls.DataCrc = ConsiderMethod();
                    break;

                case "leaderLines":
                    DoneAsync(out dLbls.NotOverridable);
                    break;

                default:
                    BackquotesWork(ref dLbls.RandomPart, isErrBar);
                    break;
            }
        }

        /// <summary>
        /// Reads area3DChart. gapDepth (default 150 before the division by 100) is handled here and
        /// the rest through HasField. The group is added before the ClientSample check.
        /// </summary>
        private void StartRPC(List<StagedTask> area3DChartSeries)
        {
            SystemAccount area3DChartSeries23 = new SystemAccount();
            area3DChartSeries.Add(area3DChartSeries23);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                // ReadObjectId is called here and again inside HasField, which picks its case from
                // that second call.
                if (xlr.ReadObjectId() == "gapDepth")
                {
                    area3DChartSeries23.ProcessEvent = LoadDefault();
                }
                else
                {
                    HasField(area3DChartSeries23);
                }
            }
        }

        /// <summary>
        /// Reads lineChart: hiLowLines, upDownBars, marker and smooth here, the rest through
        /// StoreDurably. The group is added before the ClientSample check.
        /// </summary>
        private void EmitLoad(List<StagedTask> lineChartSeries)
        {
            TextEditor lineChartSeries23 = new TextEditor();
            lineChartSeries.Add(lineChartSeries23);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "hiLowLines":
                        DoneAsync(out lineChartSeries23.NoTasksMessage);
                        break;

                    case "upDownBars":
                        ReadCustomMods(out lineChartSeries23.ModelParent);
                        break;

                    case "marker":
                        lineChartSeries23.ExitTime = ConsiderMethod();
                        break;

                    case "smooth":
                        lineChartSeries23.ObjectLock = ConsiderMethod();
                        break;

                    default:
                        StoreDurably(lineChartSeries23);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads upDownBars: gap width (default 150 before the division), up and down bar
        /// properties, and extensions.
        /// </summary>
        private void ReadCustomMods(out IndexEntry upDownBars)
        {
            upDownBars = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            upDownBars = new IndexEntry();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "gapWidth":
                        upDownBars.BsonType = LoadDefault();
                        break;

                    case "upBars":
                        ToEnumerable(out upDownBars.MissingType);
                        break;

                    case "downBars":
                        ToEnumerable(out upDownBars.Luminosity);
                        break;

                    case "extLst":
                        upDownBars.MarkAsInvalid(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// upBars and downBars each hold only an spPr, so they are read as gridlines are.
        /// </summary>
        private void ToEnumerable(out FlexCel.Core.TObjectProperties upBars)
        {
            DoneAsync(out upBars);
        }

        /// <summary>
        /// Reads the line-group fields shared with line3DChart: axes, grouping, varyColors, series
        /// and drop lines. Other names go to GetLineNumber.
        /// </summary>
        private void StoreDurably(RogueUser lineChartSeries)
        {
            switch (xlr.ReadObjectId())
            {
                case "axId":
                    TestDistinctS(ref lineChartSeries.Th32ProcessID);
                    break;

                case "grouping":
                    lineChartSeries.IsJson = Logical3();
                    break;

                case "varyColors":
                    lineChartSeries.KeepAlive = ConsiderMethod();
                    break;

                case "ser":
                    ArrayBoolean(ref lineChartSeries.Hseparator1);
                    break;

                case "dropLines":
                    DoneAsync(out lineChartSeries.SendingBytes);
                    break;

                default:
                    GetLineNumber(lineChartSeries);
                    break;
            }
        }

        /// <summary>
        /// Creates the line-series collection on first use and fills the object returned by
        /// PreOrder. stockChart also uses this reader for its series.
        /// </summary>
        private void ArrayBoolean(ref TableAttribute<PasteAction> lineChartSer)
        {
            if (lineChartSer == null) lineChartSer = new TableAttribute<PasteAction>();
            PasteAction lineChartSer2 = lineChartSer.PreOrder(new PasteAction());

            DetermineTopc(lineChartSer2);
        }

        /// <summary>
        /// Reads a line series: marker, dPt and smooth here, the rest through AddOrdered. Collected
        /// data points are stored only when there are any.
        /// </summary>
        private void DetermineTopc(PasteAction lineChartSer)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "marker":
                        SetForeignKeys(out lineChartSer.TotalFileSize);
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    case "smooth":
                        lineChartSer.MdFinal = ConsiderMethod();
                        break;

                    default:
                        AddOrdered(lineChartSer);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                lineChartSer.Tentative = new DotChildA();
                lineChartSer.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// Reads line3DChart: gapDepth here, the rest through StoreDurably.
        /// </summary>
        private void WhenStopped(List<StagedTask> line3DChartSeries)
        {
            WikisSample line3DChartSeries23 = new WikisSample();
            line3DChartSeries.Add(line3DChartSeries23);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                if (xlr.ReadObjectId() == "gapDepth")
                {
                    line3DChartSeries23.NoNewTime = LoadDefault();
                }
                else
                {
                    StoreDurably(line3DChartSeries23);
                }
            }
        }

        /// <summary>
        /// Reads stockChart. It has no grouping or varyColors case of its own, so those names go to
        /// GetLineNumber and are skipped.
        /// </summary>
        private void Route1(List<StagedTask> seriesGroups)
        {
            LeafNestType seriesGroups2 = new LeafNestType();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "ser":
                        ArrayBoolean(ref seriesGroups2.SkillNotFound);
                        break;

                    case "dropLines":
                        DoneAsync(out seriesGroups2.TypeGen);
                        break;

                    case "hiLowLines":
                        DoneAsync(out seriesGroups2.SchedInst);
                        break;

                    case "upDownBars":
                        ReadCustomMods(out seriesGroups2.Attempts);
                        break;

                    case "axId":
                        TestDistinctS(ref seriesGroups2.Th32ProcessID);
                        break;

                    default:
                        GetLineNumber(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads radarChart: style, varyColors, series and axis ids, with labels and extensions
        /// through GetLineNumber.
        /// </summary>
        private void RetrieveJob(List<StagedTask> seriesGroups)
        {
            BlobReader seriesGroups23 = new BlobReader();
            seriesGroups.Add(seriesGroups23);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "radarStyle":
                        seriesGroups23.FNoDataAlign = RemoveFor();
                        break;

                    case "varyColors":
                        seriesGroups23.Floatprec = ConsiderMethod();
                        break;

                    case "ser":
                        OnFrameEnter(ref seriesGroups23.UsernameKey);
                        break;

                    case "axId":
                        TestDistinctS(ref seriesGroups23.Th32ProcessID);
                        break;

                    default:
                        GetLineNumber(seriesGroups23);
                        break;
                }
            }
        }

        /// <summary>
        /// radarStyle: standard, marker and filled each map; an unknown or missing value gives the
        /// same result as standard.
        /// </summary>
        private LinqDeepGraph RemoveFor()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "standard":
                    return LinqDeepGraph.NewIn2;

                case "marker":
                    return LinqDeepGraph.OrigSeq;

                case "filled":
                    return LinqDeepGraph.Succeeded;

                default:
                    return LinqDeepGraph.NewIn2;
            }
        }

        /// <summary>
        /// Creates the radar-series collection on first use and fills the object returned by
        /// PreOrder.
        /// </summary>
        private void OnFrameEnter(ref TableAttribute<CV_PMFR32_NVSA> ser)
        {
            if (ser == null) ser = new TableAttribute<CV_PMFR32_NVSA>();
            CV_PMFR32_NVSA ser1 = ser.PreOrder(new CV_PMFR32_NVSA());

            ReplyNotFound(ser1);
        }

        /// <summary>
        /// Radar series send anything other than marker and dPt straight to OldIndex, so trendline
        /// and errBars elements are not read for them; LogHandler skips them.
        /// </summary>
        private void ReplyNotFound(CV_PMFR32_NVSA ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "marker":
                        SetForeignKeys(out ser.DestroyEvent);
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    default:
                        OldIndex(ser);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                ser.Tentative = new DotChildA();
                ser.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// Reads scatterChart: style, varyColors, series and axis ids.
        /// </summary>
        private void MapReduceMax(List<StagedTask> seriesGroups)
        {
            ValSeq seriesGroups2 = new ValSeq();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "scatterStyle":
                        seriesGroups2.MinPosition = AsActionResult();
                        break;

                    case "varyColors":
                        seriesGroups2.ReadBufferSize = ConsiderMethod();
                        break;

                    case "ser":
                        ExtractIconEx(ref seriesGroups2.BtnClose);
                        break;

                    case "axId":
                        TestDistinctS(ref seriesGroups2.Th32ProcessID);
                        break;

                    default:
                        GetLineNumber(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// scatterStyle: six names map; an unknown or missing value gives the same result as
        /// marker.
        /// </summary>
        private InfoNode AsActionResult()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "none":
                    return InfoNode.SessionState;

                case "line":
                    return InfoNode.TagList;

                case "lineMarker":
                    return InfoNode.OverrunData;

                case "marker":
                    return InfoNode.AttrRe;

                case "smooth":
                    return InfoNode.IsSingleProc;

                case "smoothMarker":
                    return InfoNode.InlineSig;

                default:
                    return InfoNode.AttrRe;
            }
        }

        /// <summary>
        /// Creates the scatter-series collection on first use and fills the object returned by
        /// PreOrder.
        /// </summary>
        private void ExtractIconEx(ref TableAttribute<MethodFactory> ser)
        {
            if (ser == null) ser = new TableAttribute<MethodFactory>();
            MethodFactory ser1 = ser.PreOrder(new MethodFactory());

            ReadLeb128(ser1);
        }

        /// <summary>
        /// Reads a scatter series: marker, dPt and smooth here, then AddOrdered, so scatter series
        /// can carry trend lines and error bars.
        /// </summary>
        private void ReadLeb128(MethodFactory ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "marker":
                        SetForeignKeys(out ser.CallNum);
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    case "smooth":
                        ser.TheJson = ConsiderMethod();
                        break;

                    default:
                        AddOrdered(ser);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                ser.Tentative = new DotChildA();
                ser.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// Reads pieChart. firstSliceAng is read here with no range check, and the rest goes
        /// through DeepClone.
        /// </summary>
        private void CompileResults(List<StagedTask> seriesGroups)
        {
            TFChunkWriter seriesGroups2 = new TFChunkWriter();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                // ReadObjectId is called here and again inside DeepClone, which picks its case
                // from that second call.
                if (xlr.ReadObjectId() == "firstSliceAng")
                {
                    seriesGroups2.ReplyIndex = ValidateString();
                }
                else
                {
                    DeepClone(seriesGroups2);
                }
            }
        }

        /// <summary>
        /// Reads the fields shared by pie, pie3D, doughnut and ofPie groups: varyColors and series.
        /// Other names go to GetLineNumber.
        /// </summary>
        private void DeepClone(LengthAdapter seriesGroups)
        {
            switch (xlr.ReadObjectId())
            {
                case "varyColors":
                    seriesGroups.WriteEncoding = ConsiderMethod();
                    break;

                case "ser":
                    AddResource(ref seriesGroups.StorageKey);
                    break;

                default:
                    GetLineNumber(seriesGroups);
                    break;
            }
        }

        /// <summary>
        /// Creates the pie-series collection on first use and fills the object returned by
        /// PreOrder.
        /// </summary>
        private void AddResource(ref TableAttribute<NodeReplaced> ser)
        {
            if (ser == null) ser = new TableAttribute<NodeReplaced>();
            NodeReplaced ser1 = ser.PreOrder(new NodeReplaced());

            ToSByte(ser1);
        }

        /// <summary>
        /// Reads a pie series: explosion as an int and dPt here, the rest through OldIndex, so
        /// there are no trend lines or error bars.
        /// </summary>
        private void ToSByte(NodeReplaced ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "explosion":
                        ser.DisposeCalled = ValidateString();
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    default:
                        OldIndex(ser);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                ser.Tentative = new DotChildA();
                ser.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// Reads pie3DChart, which has no fields of its own: every child goes through DeepClone.
        /// </summary>
        private void Addition(List<StagedTask> seriesGroups)
        {
            ProductTypeDto seriesGroups2 = new ProductTypeDto();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                xlr.ReadObjectId();
                DeepClone(seriesGroups2);
            }
        }

        /// <summary>
        /// Reads doughnutChart: firstSliceAng and holeSize here, with holeSize defaulting to 10
        /// before the division by 100, and the rest through DeepClone.
        /// </summary>
        private void TheFirstRoute(List<StagedTask> seriesGroups)
        {
            BsonDateTime seriesGroups2 = new BsonDateTime();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "firstSliceAng":
                        seriesGroups2.NewVisualLines = ValidateString();
                        break;

                    case "holeSize":
                        seriesGroups2.BuffLength = ReadNode(10);
                        break;

                    default:
                        DeepClone(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads barChart: gapWidth (default 150), overlap (default 0, both divided by 100) and
        /// serLines, each of which is appended to FavoriteColor. The rest goes through TestFirst.
        /// </summary>
        private void ReadSymbolFile(List<StagedTask> seriesGroups)
        {
            NullCaseClause seriesGroups2 = new NullCaseClause();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "gapWidth":
                        seriesGroups2.ApiKey = LoadDefault();
                        break;

                    case "overlap":
                        seriesGroups2.Stats = ToThisAssembly();
                        break;

                    case "serLines":
                        ParseUnicode(seriesGroups2.FavoriteColor);
                        break;

                    default:
                        TestFirst(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the bar-group fields shared by barChart and bar3DChart: direction, axes, grouping,
        /// varyColors and series.
        /// </summary>
        private void TestFirst(TileData seriesGroups)
        {
            switch (xlr.ReadObjectId())
            {
                case "barDir":
                    seriesGroups.TypeLoadHelper = GetUnchecked();
                    break;

                case "axId":
                    TestDistinctS(ref seriesGroups.Th32ProcessID);
                    break;

                case "grouping":
                    seriesGroups.CurrentOffset = Logical3();
                    break;

                case "varyColors":
                    seriesGroups.ShowVersionEnv = ConsiderMethod();
                    break;

                case "ser":
                    UpdateStates(ref seriesGroups.PocoChild);
                    break;

                default:
                    GetLineNumber(seriesGroups);
                    break;
            }
        }

        /// <summary>
        /// barDir: bar gives SerializeJson; col, an unknown or a missing value gives NoDuration.
        /// </summary>
        private MvxGeoLocation GetUnchecked()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "bar":
                    return MvxGeoLocation.SerializeJson;

                case "col":
                    return MvxGeoLocation.NoDuration;

                default:
                    return MvxGeoLocation.NoDuration;
            }
        }

        /// <summary>
        /// Creates the bar-series collection on first use and fills the object returned by
        /// PreOrder.
        /// </summary>
        private void UpdateStates(ref TableAttribute<TraceTarget> ser)
        {
            if (ser == null) ser = new TableAttribute<TraceTarget>();
            TraceTarget ser1 = ser.PreOrder(new TraceTarget());

            OnScrollEvent(ser1);
        }

        /// <summary>
        /// Reads a bar series: invertIfNegative, pictureOptions, dPt and shape here, then
        /// AddOrdered for trend lines and error bars.
        /// </summary>
        private void OnScrollEvent(TraceTarget ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "invertIfNegative":
                        ser.UnescapeIndex = ConsiderMethod();
                        break;

                    case "pictureOptions":
                        NewCombGuid(out ser.BondLengths);
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    case "shape":
                        ser.VolatileInt = OutlineParams();
                        break;

                    default:
                        AddOrdered(ser);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                ser.Tentative = new DotChildA();
                ser.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// shape: cone, coneToMax, box, cylinder, pyramid and pyramidToMax each map; an unknown or
        /// missing value gives the same result as box.
        /// </summary>
        private HostExpr OutlineParams()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "cone":
                    return HostExpr.StateAccessor;

                case "coneToMax":
                    return HostExpr.Thisadjust;

                case "box":
                    return HostExpr.PriClassBase;

                case "cylinder":
                    return HostExpr.Critical;

                case "pyramid":
                    return HostExpr.COMMITTED;

                case "pyramidToMax":
                    return HostExpr.StartColumn;

                default:
                    return HostExpr.PriClassBase;
            }
        }

        /// <summary>
        /// Appends whatever DoneAsync returns, which is null when the element has children but no
        /// spPr.
        /// </summary>
        private void ParseUnicode(List<FlexCel.Core.TObjectProperties> unicode)
        {
            FlexCel.Core.TObjectProperties spPr;
            DoneAsync(out spPr);
            unicode.Add(spPr);
        }

        /// <summary>
        /// Reads bar3DChart: gapWidth and gapDepth (each default 150 before the division) and
        /// shape, with the rest through TestFirst.
        /// </summary>
        private void GetErrorNumber(List<StagedTask> seriesGroups)
        {
            MimeTypeList seriesGroups2 = new MimeTypeList();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "gapWidth":
                        seriesGroups2.Terminating = LoadDefault();
                        break;

                    case "gapDepth":
                        seriesGroups2.YyDefRed = LoadDefault();
                        break;

                    case "shape":
                        seriesGroups2.Mappers = OutlineParams();
                        break;

                    default:
                        TestFirst(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads ofPieChart: type, gap width, split type and position, custom split points, second
        /// pie size (default 75 before the division) and series lines. The rest goes through
        /// DeepClone.
        /// </summary>
        private void GetSpanStack(List<StagedTask> seriesGroups)
        {
            ExpandoAddress seriesGroups2 = new ExpandoAddress();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "ofPieType":
                        seriesGroups2.SelectNone = SaveChunk();
                        break;

                    case "gapWidth":
                        seriesGroups2.WorkProfile = LoadDefault();
                        break;

                    case "splitType":
                        seriesGroups2.NoSystem = RemoveAllLinks();
                        break;

                    case "splitPos":
                        seriesGroups2.BaseValue = DecrementTest();
                        break;

                    case "custSplit":
                        ListTables(ref seriesGroups2.Level4);
                        break;

                    case "secondPieSize":
                        seriesGroups2.Graph2 = ReadNode(75);
                        break;

                    case "serLines":
                        ParseUnicode(seriesGroups2.DebugTypeCache);
                        break;

                    default:
                        DeepClone(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// ofPieType: bar gives FnDo0; pie, an unknown or a missing value gives SvgContentType.
        /// </summary>
        private SelectQuery SaveChunk()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "pie":
                    return SelectQuery.SvgContentType;

                case "bar":
                    return SelectQuery.FnDo0;

                default:
                    return SelectQuery.SvgContentType;
            }
        }

        /// <summary>
        /// splitType: auto, cust, percent, pos and val each map; an unknown or missing value gives
        /// the same result as auto.
        /// </summary>
        private ClipperBase RemoveAllLinks()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "auto":
                    return ClipperBase.LocalityName;

                case "cust":
                    return ClipperBase.MeasureTime;

                case "percent":
                    return ClipperBase.FixedBoolArray;

                case "pos":
                    return ClipperBase.EventB;

                case "val":
                    return ClipperBase.Reordering;

                default:
                    return ClipperBase.LocalityName;
            }
        }

        /// <summary>
        /// Reads custSplit. Each secondPiePt appends its val through DynamicType, so three points
        /// give an array of three.
        /// </summary>
        private void ListTables(ref long[] custSplit)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "secondPiePt":
                        DynamicType(ref custSplit);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads surfaceChart. Band formats are gathered in a local list and stored only when there
        /// is at least one.
        /// </summary>
        private void AlsoListenTo(List<StagedTask> seriesGroups)
        {
            VersionClass seriesGroups2 = new VersionClass();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<OneEndpoint> bandFmts = new List<OneEndpoint>();
            while (!xlr.KeyDown5(n))
            {
                // The result is discarded; ModeKindTest reads the name again itself.
                xlr.ReadObjectId();
                ModeKindTest(seriesGroups2, bandFmts);
            }

            if (bandFmts.Count > 0)
            {
                seriesGroups2.Matcher = bandFmts.ToArray();
            }
        }

        /// <summary>
        /// Reads the surface-group fields shared by surfaceChart and surface3DChart: axes,
        /// wireframe, series and band formats.
        /// </summary>
        private void ModeKindTest(BecomeMaster seriesGroups, List<OneEndpoint> bandFmts)
        {
            switch (xlr.ReadObjectId())
            {
                case "axId":
                    TestDistinctS(ref seriesGroups.Th32ProcessID);
                    break;

                case "wireframe":
                    seriesGroups.StandardValues = ConsiderMethod();
                    break;

                case "ser":
                    SetOwnerThread(ref seriesGroups.FRAMEDATA);
                    break;

                case "bandFmts":
                    RunAsync(bandFmts);
                    break;

                default:
                    GetLineNumber(seriesGroups);
                    break;
            }
        }

        /// <summary>
        /// Creates the surface-series collection on first use and fills the object returned by
        /// PreOrder.
        /// </summary>
        private void SetOwnerThread(ref TableAttribute<SimpleRecord> ser)
        {
            if (ser == null) ser = new TableAttribute<SimpleRecord>();
            SimpleRecord ser1 = ser.PreOrder(new SimpleRecord());

            ToCode(ser1);
        }

        /// <summary>
        /// Surface series have no fields of their own, so every child goes through OldIndex.
        /// </summary>
        private void ToCode(SimpleRecord ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                xlr.ReadObjectId();
                OldIndex(ser);
            }
        }

        /// <summary>
        /// Collects bandFmt entries. A bandFmt that TryGetOneValue returns as null is left out,
        /// unlike dLbl entries in SetValidator.
        /// </summary>
        private void RunAsync(List<OneEndpoint> bandFmts)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                if (xlr.ReadObjectId() == "bandFmt")
                {
                    OneEndpoint bandFmts2 = null;
                    TryGetOneValue(out bandFmts2);
                    if (bandFmts2 != null) bandFmts.Add(bandFmts2);
                }
                else
                {
                    xlr.ByteAndUShort();
                }
            }
        }

        /// <summary>
        /// Reads one bandFmt: idx (default 0) and spPr.
        /// </summary>
        private void TryGetOneValue(out OneEndpoint bandFmts)
        {
            bandFmts = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            bandFmts = new OneEndpoint();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "idx":
                        bandFmts.ReplicaNumber = GetSerializer();
                        break;

                    case "spPr":
                        CoalesceTest(out bandFmts.TaskFolderIds);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads surface3DChart with the same field reader as surfaceChart, and stores its band
        /// formats the same way.
        /// </summary>
        private void SetOnInsert(List<StagedTask> seriesGroups)
        {
            ReplayGui seriesGroups2 = new ReplayGui();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<OneEndpoint> bandFmts = new List<OneEndpoint>();
            while (!xlr.KeyDown5(n))
            {
                xlr.ReadObjectId();
                ModeKindTest(seriesGroups2, bandFmts);
            }

            if (bandFmts.Count > 0)
            {
                seriesGroups2.Matcher = bandFmts.ToArray();
            }
        }

        /// <summary>
        /// Reads bubbleChart: varyColors, series, bubble3D, bubbleScale (default 100 before the
        /// division by 100), showNegBubbles, sizeRepresents and axis ids.
        /// </summary>
        private void TestLinqWhere(List<StagedTask> seriesGroups)
        {
            StringAuto seriesGroups2 = new StringAuto();
            seriesGroups.Add(seriesGroups2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "varyColors":
                        seriesGroups2.ReuseSlot = ConsiderMethod();
                        break;

                    case "ser":
                        ZipItem1(ref seriesGroups2.Accepted);
                        break;

                    case "bubble3D":
                        seriesGroups2.Development = ConsiderMethod();
                        break;

                    case "bubbleScale":
                        seriesGroups2.PersonsName = ReadNode(100);
                        break;

                    case "showNegBubbles":
                        seriesGroups2.CurrentLayout = ConsiderMethod();
                        break;

                    case "sizeRepresents":
                        seriesGroups2.FakeDnsDefault = DoTest();
                        break;

                    case "axId":
                        TestDistinctS(ref seriesGroups2.Th32ProcessID);
                        break;

                    default:
                        GetLineNumber(seriesGroups2);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the bubble-series collection on first use and fills the object returned by
        /// PreOrder.
        /// </summary>
        private void ZipItem1(ref TableAttribute<PdbSource> ser)
        {
            if (ser == null) ser = new TableAttribute<PdbSource>();
            PdbSource ser1 = ser.PreOrder(new PdbSource());

            FindLabel(ser1);
        }

        /// <summary>
        /// Reads a bubble series. bubbleSize is read as numeric values, like val, through TryLoad,
        /// and trend lines and error bars come through AddOrdered.
        /// </summary>
        private void FindLabel(PdbSource ser)
        {
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            List<IconState> perSeries = new List<IconState>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "invertIfNegative":
                        ser.HeadOfTf = ConsiderMethod();
                        break;

                    case "dPt":
                        LaunchFlood(perSeries);
                        break;

                    case "bubbleSize":
                        TryLoad(out ser.LayoutDvorak);
                        break;

                    case "bubble3D":
                        ser.Login1 = ConsiderMethod();
                        break;

                    default:
                        AddOrdered(ser);
                        break;
                }
            }

            if (perSeries.Count > 0)
            {
                ser.Tentative = new DotChildA();
                ser.Tentative.PackagingWrite = perSeries.ToArray();
            }
        }

        /// <summary>
        /// sizeRepresents: w gives OutKeywordRole; area, an unknown or a missing value gives
        /// BlockBlobValue.
        /// </summary>
        private AbsFixture DoTest()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "area":
                    return AbsFixture.BlockBlobValue;

                case "w":
                    return AbsFixture.OutKeywordRole;

                default:
                    return AbsFixture.BlockBlobValue;
            }
        }

        /// <summary>
        /// Reads valAx: crossBetween, major and minor units and display units here, the common axis
        /// fields through TryReadAt. The axis is added before the ClientSample check.
        /// </summary>
        private void CombineFilters(List<TypeNameList> axes)
        {
            PromptTextBox axes2 = new PromptTextBox();
            axes.Add(axes2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "crossBetween":
                        axes2.NoBuffering = Chained();
                        break;

                    case "majorUnit":
                        axes2.SubLoaders = EmitMain();
                        break;

                    case "minorUnit":
                        axes2.StreamVersion = EmitMain();
                        break;

                    case "dispUnits":
                        TotalCycle(out axes2.Resource4);
                        break;

                    default:
                        TryReadAt(axes2);
                        break;
                }
            }
        }

        /// <summary>
        /// crossBetween: midCat gives TokenMissing; between, an unknown or a missing value gives
        /// CancelPrompt.
        /// </summary>
        private MinifyAssets Chained()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "between":
                    return MinifyAssets.CancelPrompt;

                case "midCat":
                    return MinifyAssets.TokenMissing;

                default:
                    return MinifyAssets.CancelPrompt;
            }
        }

        /// <summary>
        /// Reads dispUnits. custUnit and builtInUnit each set both the unit kind and the value, so
        /// the later of the two wins.
        /// </summary>
        private void TotalCycle(out FocusHelper dispUnits)
        {
            dispUnits = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            dispUnits = new FocusHelper();

            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "custUnit":
                        // A custom unit takes UsingString as its kind and carries the number
                        // itself.
                        dispUnits.STATIC = StorageChaser.UsingString;
                        dispUnits.OffTarget = DecrementTest();
                        break;

                    case "builtInUnit":
                        dispUnits.STATIC = WriteSByte();
                        // A built-in unit has a value of 0; its kind alone identifies the unit.
                        dispUnits.OffTarget = 0;
                        break;

                    case "dispUnitsLbl":
                        ForBlobTraffic(out dispUnits.FunctionName);
                        break;

                    case "extLst":
                        dispUnits.ExecuteHook(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// builtInUnit: hundreds through trillions each map. An unknown or missing name gives
        /// UsingString, the kind also used for custom units, with a value of 0.
        /// </summary>
        private StorageChaser WriteSByte()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "hundreds":
                    return StorageChaser.CurveB;

                case "thousands":
                    return StorageChaser.ReqArity;

                case "tenThousands":
                    return StorageChaser.LogPath;

                case "hundredThousands":
                    return StorageChaser.DispatchType;

                case "millions":
                    return StorageChaser.ReaderService;

                case "tenMillions":
                    return StorageChaser.FakePosition;

                case "hundredMillions":
                    return StorageChaser.CapturedName;

                case "billions":
                    return StorageChaser.StringArray;

                case "trillions":
                    return StorageChaser.CharacterData;

                default:
                    return StorageChaser.UsingString;
            }
        }

        /// <summary>
        /// Reads dispUnitsLbl: layout, text, and shape and text properties.
        /// </summary>
        private void ForBlobTraffic(out TwilioCallList dispUnitsLbl)
        {
            dispUnitsLbl = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            dispUnitsLbl = new TwilioCallList();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "layout":
                        TurnOffLogging(out dispUnitsLbl.Receiving);
                        break;

                    case "tx":
                        GeoNearAs(out dispUnitsLbl.BInheritHandle);
                        break;

                    case "spPr":
                        CoalesceTest(out dispUnitsLbl.CallbackSwitch);
                        break;

                    case "txPr":
                        ProcessPost(out dispUnitsLbl.SigBlob);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads catAx: auto, label alignment, label offset (divided by 100), tick skips and
        /// noMultiLvlLbl, with the common fields through TryReadAt.
        /// </summary>
        private void SanitizeName(List<TypeNameList> axes)
        {
            GroupByBuilder axes2 = new GroupByBuilder();
            axes.Add(axes2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "auto":
                        axes2.DelAndC1Table = ConsiderMethod();
                        break;

                    case "lblAlgn":
                        axes2.Transparency = GetBaseMethod();
                        break;

                    case "lblOffset":
                        axes2.TfPos1 = ToThisAssembly();
                        break;

                    case "tickLblSkip":
                        axes2.Platform = Test1747();
                        break;

                    case "tickMarkSkip":
                        axes2.Graph = Test1747();
                        break;

                    case "noMultiLvlLbl":
                        axes2.RightShiftRole = ConsiderMethod();
                        break;

                    default:
                        TryReadAt(axes2);
                        break;
                }
            }
        }

        /// <summary>
        /// lblAlgn: l and r each map; ctr, an unknown or a missing value gives Subsystems.
        /// </summary>
        private OpenIdElement GetBaseMethod()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "ctr":
                    return OpenIdElement.Subsystems;

                case "l":
                    return OpenIdElement.TotalBytesRead;

                case "r":
                    return OpenIdElement.ComErrorMask;

                default:
                    return OpenIdElement.Subsystems;
            }
        }

        /// <summary>
        /// Reads dateAx. A missing or unknown baseTimeUnit is kept as no value, while majorTimeUnit
        /// and minorTimeUnit fall back to Days.
        /// </summary>
        private void OpenStreamCore(List<TypeNameList> axes)
        {
            RouteParameter axes2 = new RouteParameter();
            axes.Add(axes2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "auto":
                        axes2.DataSorted = ConsiderMethod();
                        break;

                    case "lblOffset":
                        axes2.LineFeed = ToThisAssembly();
                        break;

                    case "baseTimeUnit":
                        axes2.Signal = Close1();
                        break;

                    case "majorUnit":
                        axes2.FaultedReason = EmitMain();
                        break;

                    case "majorTimeUnit":
                        axes2.Identification = AppendMethod();
                        break;

                    case "minorUnit":
                        axes2.EmittedEvents = EmitMain();
                        break;

                    case "minorTimeUnit":
                        axes2.TwitterReaders = AppendMethod();
                        break;

                    default:
                        TryReadAt(axes2);
                        break;
                }
            }
        }

        /// <summary>
        /// Turns the nullable result of Close1 into a unit, using Days when Close1 returns no
        /// value.
        /// </summary>
        private FlexCel.Core.TDateUnits AppendMethod()
        {
            FlexCel.Core.TDateUnits? units = Close1();
            if (units != null) return units.Value;
            return FlexCel.Core.TDateUnits.Days;
        }

        /// <summary>
        /// days, months and years each map; any other val gives a null result, and the caller
        /// decides how to treat it.
        /// </summary>
        private FlexCel.Core.TDateUnits? Close1()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "days":
                    return FlexCel.Core.TDateUnits.Days;

                case "months":
                    return FlexCel.Core.TDateUnits.Months;

                case "years":
                    return FlexCel.Core.TDateUnits.Years;

                default:
                    return default(FlexCel.Core.TDateUnits?);
            }
        }

        /// <summary>
        /// Axis units are plain numbers with a default of 0.
        /// </summary>
        private double EmitMain()
        {
            return DecrementTest();
        }

        /// <summary>
        /// Reads serAx: tick label and tick mark skips here, the rest through TryReadAt.
        /// </summary>
        private void TestOkFalse(List<TypeNameList> axes)
        {
            ConsoleTable axes2 = new ConsoleTable();
            axes.Add(axes2);
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "tickLblSkip":
                        axes2.MonthMap = Test1747();
                        break;

                    case "tickMarkSkip":
                        axes2.NoGrip = Test1747();
                        break;

                    default:
                        TryReadAt(axes2);
                        break;
                }
            }
        }

        /// <summary>
        /// Tick skips are longs with a default of 0.
        /// </summary>
        private long Test1747()
        {
            return GetSerializer();
        }

        /// <summary>
        /// Reads the fields shared by every axis kind: id, scaling, delete, position, gridlines,
        /// title, number format, tick marks and labels, properties, crossing axis and crossing
        /// point.
        /// </summary>
        private void TryReadAt(TypeNameList axes)
        {
            switch (xlr.ReadObjectId())
            {
                case "axId":
                    axes.XapUri = GetSerializer();
                    break;

                case "scaling":
                    IsEqualTo(out axes.MethodMeta);
                    break;

                case "delete":
                    axes.TestModelJson = ConsiderMethod();
                    break;

                case "axPos":
                    axes.MethodVar = UpdateEvent();
                    break;

                case "majorGridlines":
                    DoneAsync(out axes.DarkGreen);
                    break;

                case "minorGridlines":
                    DoneAsync(out axes.ReceiveQueue);
                    break;

                case "title":
                    PopulatePerson(out axes.Predecessors);
                    break;

                case "numFmt":
                    SetFieldRVA(out axes.DecodeOnceOnly);
                    break;

                case "majorTickMark":
                    axes.UpgradedProxy = AcceptsHtml();
                    break;

                case "minorTickMark":
                    axes.MethodHasThis = AcceptsHtml();
                    break;

                case "tickLblPos":
                    axes.NdProperty = GenerateHmac();
                    break;

                case "spPr":
                    CoalesceTest(out axes.AllModifiers);
                    break;

                case "txPr":
                    ProcessPost(out axes.CodeWScopeCode);
                    break;

                case "crossAx":
                    axes.Transient = GetSerializer();
                    break;

                // crosses and crossesAt both set the crossing mode and value: crosses sets the
                // value to 0, and crossesAt sets the MaxFlushDelay mode with the number it reads.
                // When both appear, the later wins.
                case "crosses":
                    axes.RetryPolicies = OnSyntaxError();
                    axes.BiPowersOfTen = 0;
                    break;

                case "crossesAt":
                    axes.RetryPolicies = LabelLatLng.MaxFlushDelay;
                    axes.BiPowersOfTen = DecrementTest();
                    break;

                case "extLst":
                    axes.ParentChain(new CachedResource(xlr));
                    break;

                default:
                    xlr.ByteAndUShort();
                    break;
            }
        }

        /// <summary>
        /// Reads scaling: log base, orientation, max and min (each defaulting to 0) and extensions.
        /// </summary>
        private void IsEqualTo(out ErrorModel scaling)
        {
            scaling = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            scaling = new ErrorModel();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "logBase":
                        scaling.Assets = DecrementTest();
                        break;

                    case "orientation":
                        scaling.MemberRole = RegisterFrame();
                        break;

                    case "max":
                        scaling.Log4netLogger = DecrementTest();
                        break;

                    case "min":
                        scaling.SourceSpan = DecrementTest();
                        break;

                    case "extLst":
                        scaling.OnInlineMethod(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// orientation: maxMin gives PARTIAL; minMax, an unknown or a missing value gives FileKey.
        /// </summary>
        private ViewModel3 RegisterFrame()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "maxMin":
                    return ViewModel3.PARTIAL;

                case "minMax":
                    return ViewModel3.FileKey;

                default:
                    return ViewModel3.FileKey;
            }
        }

        /// <summary>
        /// axPos: b, l, r and t each map; an unknown or missing value gives the same result as l.
        /// </summary>
        private ClassWithTitle UpdateEvent()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "b":
                    return ClassWithTitle.Startpoint;

                case "l":
                    return ClassWithTitle.ActualSmtpHost;

                case "r":
                    return ClassWithTitle.IsPrimary;

                case "t":
                    return ClassWithTitle.InsertUtil;

                default:
                    return ClassWithTitle.ActualSmtpHost;
            }
        }

        /// <summary>
        /// Reads an element whose only kept child is spPr, such as gridlines, drop lines, hi-low
        /// lines, series lines or up and down bars. On the ClientSample path it returns an empty
        /// non-null TObjectProperties, so callers see a value for that element. When the element
        /// has children but no spPr, the result is null.
        /// </summary>
        private void DoneAsync(out FlexCel.Core.TObjectProperties majorGridlines)
        {
            majorGridlines = null;
            if (xlr.ClientSample)
            {
                majorGridlines = new FlexCel.Core.TObjectProperties();
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "spPr":
                        majorGridlines = null;
                        CoalesceTest(out majorGridlines);
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// majorTickMark and minorTickMark: cross, in, none and out each map; an unknown or missing
        /// value gives Cross.
        /// </summary>
        private FlexCel.Core.TTickType AcceptsHtml()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "cross":
                    return FlexCel.Core.TTickType.Cross;

                case "in":
                    return FlexCel.Core.TTickType.Inside;

                case "none":
                    return FlexCel.Core.TTickType.None;

                case "out":
                    return FlexCel.Core.TTickType.Outside;

                default:
                    return FlexCel.Core.TTickType.Cross;
            }
        }

        /// <summary>
        /// tickLblPos: high, low, nextTo and none each map; an unknown or missing value gives
        /// NextToAxis.
        /// </summary>
        private FlexCel.Core.TAxisLabelPosition GenerateHmac()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "high":
                    return FlexCel.Core.TAxisLabelPosition.HighEnd;

                case "low":
                    return FlexCel.Core.TAxisLabelPosition.LowEnd;

                case "nextTo":
                    return FlexCel.Core.TAxisLabelPosition.NextToAxis;

                case "none":
                    return FlexCel.Core.TAxisLabelPosition.None;

                default:
                    return FlexCel.Core.TAxisLabelPosition.NextToAxis;
            }
        }

        /// <summary>
        /// crosses: autoZero, max and min each map; any other value gives XmlEndInlineVB.
        /// </summary>
        private LabelLatLng OnSyntaxError()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "autoZero":
                    return LabelLatLng.Asset2;

                case "max":
                    return LabelLatLng.BannerStyle;

                case "min":
                    return LabelLatLng.NullRoleId;

                default:
                    return LabelLatLng.XmlEndInlineVB;
            }
        }

        /// <summary>
        /// Reads dTable: four border and key flags (true when present without val), shape and text
        /// properties, and extensions.
        /// </summary>
        private void GetMethodName(out NLogEvent DTable)
        {
            DTable = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            DTable = new NLogEvent();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "showHorzBorder":
                        DTable.LeftNullLifted = ConsiderMethod();
                        break;

                    case "showVertBorder":
                        DTable.ConversionDict = ConsiderMethod();
                        break;

                    case "showOutline":
                        DTable.BundlePath = ConsiderMethod();
                        break;

                    case "showKeys":
                        DTable.LastBottom = ConsiderMethod();
                        break;

                    case "spPr":
                        CoalesceTest(out DTable.SyntaxErrors);
                        break;

                    case "txPr":
                        ProcessPost(out DTable.LocalEndPoint);
                        break;

                    case "extLst":
                        DTable.HandleJoins(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Reads legend: position, entries, layout, overlay, properties and extensions. Entries are
        /// gathered and stored only when there is at least one.
        /// </summary>
        private void CreateProperty(out AllCommand legend)
        {
            legend = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            legend = new AllCommand();
            List<TaggerUtil> legendEntry = new List<TaggerUtil>();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "legendPos":
                        legend.IsFatalEnabled = MeasureCore();
                        break;

                    case "legendEntry":
                        TestWriteByte(legendEntry);
                        break;

                    case "layout":
                        TurnOffLogging(out legend.PlaceInOutput);
                        break;

                    case "overlay":
                        legend.StateHidden = ConsiderMethod();
                        break;

                    case "spPr":
                        CoalesceTest(out legend.OriginalDest);
                        break;

                    case "txPr":
                        ProcessPost(out legend.Hseparator2);
                        break;

                    case "extLst":
                        legend.GetVisible(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }

            if (legendEntry.Count > 0)
            {
                legend.StructKeyword = legendEntry.ToArray();
            }
        }

        /// <summary>
        /// Appends the entry as read, including a null one when InPlaceMulAdd did not run its child
        /// loop.
        /// </summary>
        private void TestWriteByte(List<TaggerUtil> legendEntry)
        {
            TaggerUtil legendEntry2;
            InPlaceMulAdd(out legendEntry2);
            legendEntry.Add(legendEntry2);
        }

        /// <summary>
        /// legendPos: b, tr, l, r and t each map, with tr giving Corner; an unknown or missing
        /// value gives Right.
        /// </summary>
        private FlexCel.Core.TChartLegendPos MeasureCore()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "b":
                    return FlexCel.Core.TChartLegendPos.Bottom;

                case "tr":
                    return FlexCel.Core.TChartLegendPos.Corner;

                case "l":
                    return FlexCel.Core.TChartLegendPos.Left;

                case "r":
                    return FlexCel.Core.TChartLegendPos.Right;

                case "t":
                    return FlexCel.Core.TChartLegendPos.Top;

                default:
                    return FlexCel.Core.TChartLegendPos.Right;
            }
        }

        /// <summary>
        /// Reads one legendEntry: idx (default 0), delete, text properties and extensions.
        /// </summary>
        private void InPlaceMulAdd(out TaggerUtil legendEntry)
        {
            legendEntry = null;
            if (xlr.ClientSample)
            {
                xlr.Dominates();
                return;
            }
            string n = xlr.InfoFormat();
            if (!xlr.Dominates()) return;
            legendEntry = new TaggerUtil();
            while (!xlr.KeyDown5(n))
            {
                switch (xlr.ReadObjectId())
                {
                    case "idx":
                        legendEntry.ReaderSettings = GetSerializer();
                        break;

                    case "delete":
                        legendEntry.InvalidMarker = ConsiderMethod();
                        break;

                    case "txPr":
                        // The entry's text properties are stored in the OneLineBlock of its
                        // LeftMargin.
                        ProcessPost(out legendEntry.LeftMargin.OneLineBlock);
                        break;

                    case "extLst":
                        legendEntry.GetConsumerKey(new CachedResource(xlr));
                        break;

                    default:
                        xlr.ByteAndUShort();
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the dispBlanksAs value read by BaseAdd.
        /// </summary>
        private FlexCel.Core.TPlotEmptyCells TestMapInt16()
        {
            string s = xlr.GetAttribute("val");
            xlr.FormatDocument();
            switch (s)
            {
                case "span":
                    return FlexCel.Core.TPlotEmptyCells.Interpolated;

                case "gap":
                    return FlexCel.Core.TPlotEmptyCells.NotPlotted;

                case "zero":
                    return FlexCel.Core.TPlotEmptyCells.Zero;

                default:
                    return FlexCel.Core.TPlotEmptyCells.Zero;
            }
        }
    }
}
