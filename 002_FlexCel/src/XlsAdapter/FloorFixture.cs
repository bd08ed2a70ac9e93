/*
 * Reads a chart part into chart objects. GroupEquals positions the shared reader OnProperty and
 * sends each chartSpace element to NextResult, which passes every known child to its own method;
 * those methods descend through chart, plotArea, chart groups, series, axes, data labels and
 * legend. Every element method follows one pattern: when Values3 is set, one BindSingle call
 * consumes the element; otherwise it keeps the marker from JoinKeywordFor, advances, and switches
 * on WriteObjectId until TestTwoClauses matches that marker, skipping unknown children with
 * KeyToKeyInput. Small helpers read a val attribute and then call PassThruArray, while shape and
 * text properties go to CommandApprove and formulas to a parser built on LazyTables. Because all
 * methods move one reader, a new switch case has to consume its element, as the existing ones do.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter

{
    /// <summary>
    /// All fields are readonly and set once in the constructor, so the only state that changes
    /// while parsing is the position of OnProperty, which every method shares and advances.
    /// </summary>
    internal class FloorFixture
    {
        /// <summary>
        /// Workbook consulted only by ExtractDockBar: its RecoveryMode and ErrorActions decide
        /// whether a formula that fails to parse throws, and it is handed to the formula parser as
        /// well.
        /// </summary>
        [Borrower]
        private readonly ExcelFile LazyTables;

        #region Borrows
        /// <summary>
        /// Shared reader behind every method of this class; no method keeps its own position, so
        /// the order in which the methods call it is the order in which the chart part is consumed.
        /// </summary>
        [Borrower]
        private readonly DotClass OnProperty;
        /// <summary>
        /// Taken from OnProperty.MetaRead in the constructor and used only for its CurrentOS value
        /// when GroupEquals starts reading.
        /// </summary>
        [Borrower]
        private readonly ControllerBase FnDo18;
        /// <summary>
        /// Source of printSettings data (CancelStart), userShapes data (GetEndOfRun) and of the
        /// object passed to the formula parser through GetCecilObject before each parse.
        /// </summary>
        [Borrower]
        private readonly NullProxy Ptrmode;

        /// <summary>
        /// Its ZipFill reads every spPr element into shape properties and its WordBoundary2 reads
        /// every txPr and rich element into text properties; this class never reads those elements
        /// itself.
        /// </summary>
        [Borrower]
        private readonly UpdateCommand CommandApprove;

        /// <summary>
        /// Passed unchanged to Ptrmode.GetEndOfRun when a userShapes element is read; nothing else
        /// here uses it.
        /// </summary>
        [Borrower]
        private readonly MainResponses CalgMD5;
        #endregion

        /// <summary>
        /// Integer given to the constructor and forwarded to the formula parser and to GetEndOfRun;
        /// this class never changes or compares it.
        /// </summary>
        private readonly int DirectoryRoot;
        /// <summary>
        /// OnProperty must be assigned before FnDo18, because FnDo18 is read from
        /// OnProperty.MetaRead; swapping those two lines would read from a field that is still
        /// null.
        /// </summary>
        internal FloorFixture(DotClass IsDead, ExcelFile EndRegexType, NullProxy AsNullableGuid, UpdateCommand VerifyText, MainResponses AllDayLower, int FilePattern)
        {
            OnProperty = IsDead;
            FnDo18 = OnProperty.MetaRead;
            LazyTables = EndRegexType;
            Ptrmode = AsNullableGuid;
            CommandApprove = VerifyText;
            CalgMD5 = AllDayLower;
            DirectoryRoot = FilePattern;
        }

        #region Get the Chart Part

        /// <summary>
        /// Entry point: positions the reader on what RunTicks names, then scans the nodes
        /// BindSingle returns and parses each chartSpace element into FileSuffix, skipping
        /// everything else whole. When no chartSpace is met, FileSuffix is left exactly as the
        /// caller passed it; when several are met, each one writes into the same FileSuffix and
        /// later values replace earlier ones.
        /// </summary>
        internal void GroupEquals(string RunTicks, PdbSource FileSuffix)
        {
            // Has to come before any other reader call, since every method below assumes the
            // reader was positioned here; FnDo18.CurrentOS and the false flag are passed as given.
            OnProperty.OnPostScavenge(RunTicks, FnDo18.CurrentOS, false);

            // The scan ends when BindSingle returns false; each pass either consumes a whole
            // chartSpace through NextResult or skips one node, so the loop always moves forward.
            while (OnProperty.BindSingle())
            {
                if (OnProperty.WriteObjectId() == "chartSpace")
                {
                    NextResult(FileSuffix);
                }
                else
                {
                    OnProperty.KeyToKeyInput();
                }
            }

            // Called once after the scan, whether or not any chartSpace element was found.
            OnProperty.AsNumber();
        }

        /// <summary>
        /// Reads the children of chartSpace into Twitter. The string match on each child name is
        /// exact and case sensitive, so a name that matches no case reaches the default branch and
        /// is skipped with KeyToKeyInput instead of causing an error. A child that appears twice is
        /// read twice, and for the single-valued ones the second read replaces the first.
        /// </summary>
        public void NextResult(PdbSource Twitter)
        {
            // The fallback style number is set before any child is read, so it survives only when
            // no style element follows; MovePosition overwrites it and itself falls back to 2 when
            // the style element has no val.
            Twitter.ConsoleOutName = 2;

            // With Values3 set, the single BindSingle in the else branch consumes chartSpace and
            // Twitter keeps only the value set just above.
            if (!OnProperty.Values3)
            {
                // The marker is taken before BindSingle moves into the children; TestTwoClauses
                // compares against it so the loop stops at the end of this element rather than at
                // the end of some nested one.
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                // When BindSingle returns false here, no child is read and Twitter keeps its
                // fallback style number.
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "date1904":
                                Twitter.ResolveLinkTos = Throws();
                                break;
                            case "lang":
                                TestSort(Twitter);
                                break;
                            case "roundedCorners":
                                Twitter.Time12Hour = Throws();
                                break;
                            case "style":
                            // The plain style element and its namespaced variant both carry the
                            // style number, so both are sent to MovePosition and whichever comes
                            // last wins.
                            case "http://schemas.microsoft.com/office/drawing/2007/8/2/chart:style":
                                MovePosition(Twitter);
                                break;
                            case "clrMapOvr":
                                MoveThumb(Twitter);
                                break;
                            case "pivotSource":
                                CompareScalar(Twitter);
                                break;
                            case "protection":
                                AcquireToken(Twitter);
                                break;
                            case "chart":
                                // The chart container is created before ComputeStart runs, so
                                // OrigSize is non-null after any chart element, even one that
                                // turns out to have no content.
                                Twitter.OrigSize = new MvxThreadSleep();
                                ComputeStart(Twitter.OrigSize);
                                break;
                            case "spPr":
                                // spPr and txPr results are written through out parameters, so a
                                // repeated element replaces the earlier object instead of merging
                                // into it.
                                HeaderNameFor(out Twitter.Verified);
                                break;
                            case "txPr":
                                Test3x1(out Twitter.CorDebug);
                                break;
                            case "externalData":
                                // externalData is recognised only so it can be consumed;
                                // HasAnyClaim skips it and stores nothing on Twitter.
                                HasAnyClaim(Twitter);
                                break;
                            case "printSettings":
                                ProcessBundles(Twitter);
                                break;
                            case "userShapes":
                                GetFileInfo(Twitter);
                                break;
                            case "extLst":
                                AtomHexDigit(Twitter);
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads val as a boolean whose value is true when the attribute is missing, then calls
        /// PassThruArray. Every on/off flag in this class goes through here, so an element such as
        /// autoTitleDeleted written with no val is stored as true, not false.
        /// </summary>
        private bool Throws()
        {
            // The attribute is read before PassThruArray, the same order every attribute read in
            // this class keeps.
            bool CanCallDuringTransaction = OnProperty.ToHashSet("val", true);
            OnProperty.PassThruArray();
            return CanCallDuringTransaction;
        }

        /// <summary>
        /// Reads val as a double with 0 when missing, then PassThruArray; the number is returned as
        /// written, with none of the division done by MixinCallError.
        /// </summary>
        private double ParseUndefined()
        {
            double Debug = OnProperty.GetLoggerTest("val", 0);
            OnProperty.PassThruArray();
            return Debug;
        }

        /// <summary>
        /// Reads val as a long with 0 when missing; used for indices, axis ids and skip counts,
        /// where a missing value therefore becomes index 0.
        /// </summary>
        private long SimpleEdit1()
        {
            long NoInputFields = OnProperty.ComputeIndex("val", 0);
            OnProperty.PassThruArray();
            return NoInputFields;
        }

        /// <summary>
        /// Reads val as an int with 0 when missing; callers such as ExcludeMethods and
        /// VisitNamedNode clamp the result themselves.
        /// </summary>
        private int EventPublished()
        {
            int Tests = OnProperty.AllSettings1("val", 0);
            OnProperty.PassThruArray();
            return Tests;
        }
        #endregion

        /// <summary>
        /// Reads val as a double, 0 when missing, and divides it by 100: val 150 gives 1.5, val 25
        /// gives 0.25, no val gives 0.
        /// </summary>
        private double MixinCallError()
        {
            double IsFixedName = OnProperty.GetLoggerTest("val", 0);
            OnProperty.PassThruArray();
            return IsFixedName / 100;
        }

        /// <summary>
        /// Same division as MixinCallError but with a caller-chosen default; the default is divided
        /// too, so ExplicitUnsafe(75) returns 0.75 when val is missing and 0.4 when val is 40.
        /// </summary>
        private double ExplicitUnsafe(int AllPlans)
        {
            double IsFixedName = OnProperty.GetLoggerTest("val", AllPlans);
            OnProperty.PassThruArray();
            return IsFixedName / 100;
        }

        /// <summary>
        /// Shared reader for gapWidth and gapDepth: a missing val gives 150 / 100 = 1.5, val 300
        /// gives 3.
        /// </summary>
        private double GetVisualChild()
        {
            return ExplicitUnsafe(150);
        }

        /// <summary>
        /// Stores the lang val string unchanged; no check of its form is made here.
        /// </summary>
        private void TestSort(PdbSource Bibliography)
        {
            Bibliography.TOffset = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
        }

        /// <summary>
        /// The style number is an int whose fallback 2 matches the value NextResult sets before
        /// reading children, so style with no val changes nothing.
        /// </summary>
        private void MovePosition(PdbSource IndentBlocks)
        {
            IndentBlocks.ConsoleOutName = OnProperty.AllSettings1("val", 2);
            OnProperty.PassThruArray();
        }

        /// <summary>
        /// Reads the color map override: each of the twelve attributes, bg1 through folHlink, is
        /// converted by the static UpdateCommand.ComputeSHA256 and stored on a new ChildModel,
        /// which replaces any earlier one. All attributes are read while the reader is still on
        /// clrMapOvr, before Values3 is tested or any child is visited; among the children only
        /// extLst is kept.
        /// </summary>
        private void MoveThumb(PdbSource CanShutdown)
        {
            CanShutdown.TryBlockRole = new ChildModel();
            CanShutdown.TryBlockRole.WcfAge = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("bg1"));
            CanShutdown.TryBlockRole.CurrentOffset = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("tx1"));
            CanShutdown.TryBlockRole.DesiredLength = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("bg2"));
            CanShutdown.TryBlockRole.LastName = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("tx2"));
            CanShutdown.TryBlockRole.DebitedAmount = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("accent1"));
            CanShutdown.TryBlockRole.EndOfDocument = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("accent2"));
            CanShutdown.TryBlockRole.OrderID = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("accent3"));
            CanShutdown.TryBlockRole.NtlmHeader = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("accent4"));
            CanShutdown.TryBlockRole.ElementMap = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("accent5"));
            CanShutdown.TryBlockRole.RunUpgrade = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("accent6"));
            CanShutdown.TryBlockRole.WindowState = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("hlink"));
            CanShutdown.TryBlockRole.InternalField = UpdateCommand.ComputeSHA256(OnProperty.GetAttribute("folHlink"));

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "extLst")
                        {
                            // CodeReplacer is passed by ref so AddStatement can set the field
                            // itself; every extLst child met here goes through the same call.
                            InputMessage.AddStatement(ref CanShutdown.TryBlockRole.CodeReplacer, new WhereChildA(OnProperty));
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads pivotSource; FdPublic is created only for an element with content, so an empty
        /// pivotSource leaves any earlier FdPublic untouched.
        /// </summary>
        private void CompareScalar(PdbSource ScriptPack)
        {
            if (!OnProperty.Values3)
            {
                ScriptPack.FdPublic = new LeafAlias();

                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "name":
                                // The name is read with VerifyState, the call this class uses for
                                // every text-valued element, such as v and separator.
                                ScriptPack.FdPublic.PftNegative = OnProperty.VerifyState();
                                break;
                            case "fmtId":
                                // fmtId is a plain int attribute read inline, so it needs its own
                                // PassThruArray call right after.
                                ScriptPack.FdPublic.TypeArgs = OnProperty.AllSettings1("val", 0);
                                OnProperty.PassThruArray();
                                break;
                            case "extLst":
                                InputMessage.AddStatement(ref ScriptPack.FdPublic.CurrentEncoder, new WhereChildA(OnProperty));
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads protection into five flags, each true when its element has no val; WrittenBytes is
        /// created only for an element with content, so an empty protection element leaves any
        /// earlier value as it was.
        /// </summary>
        private void AcquireToken(PdbSource PathInfo)
        {
            if (!OnProperty.Values3)
            {
                PathInfo.WrittenBytes = new StartReader();

                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "chartObject":
                                PathInfo.WrittenBytes.BundlePipeline = Throws();
                                break;
                            case "data":
                                PathInfo.WrittenBytes.SortedEdges = Throws();
                                break;
                            case "formatting":
                                PathInfo.WrittenBytes.NestedPrivate = Throws();
                                break;
                            case "selection":
                                PathInfo.WrittenBytes.Verisign = Throws();
                                break;
                            case "userInterface":
                                PathInfo.WrittenBytes.OriginalStream = Throws();
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        #region spPr
        /// <summary>
        /// Builds a new properties object with empty shape properties and an empty option list,
        /// then has CommandApprove.ZipFill read the spPr element into it in FlushCount mode. The
        /// out value is always new and non-null, so each spPr replaces earlier shape data for the
        /// same owner rather than merging with it.
        /// </summary>
        private void HeaderNameFor(out TObjectProperties FollowUpDays)
        {
            FollowUpDays = new TObjectProperties();
            FollowUpDays.SetterMethod = new TShapeProperties();
            FollowUpDays.SetterMethod.ShapeOptions = new TShapeOptionList();
            CommandApprove.ZipFill(FollowUpDays, RouteInput.FlushCount);
        }

        /// <summary>
        /// Merging form used for data labels: an existing object is kept and only the missing
        /// levels are created, so shape data from the main element and from a label extension end
        /// up on one object. The flag selects ResolvedSegment mode when true and ValueFiles when
        /// false; CreateTypeface receives true only from the extension paths RenderSection and
        /// SetIsRootClass.
        /// </summary>
        private void TerminatePacks(ref TObjectProperties LoginCommand, bool SecondaryColor)
        {
            if (LoginCommand == null) LoginCommand = new TObjectProperties();
            if (LoginCommand.SetterMethod == null) LoginCommand.SetterMethod = new TShapeProperties();
            if (LoginCommand.SetterMethod.ShapeOptions == null) LoginCommand.SetterMethod.ShapeOptions = new TShapeOptionList();

            RouteInput LeaveMode = SecondaryColor ? RouteInput.ResolvedSegment : RouteInput.ValueFiles;

            CommandApprove.ZipFill(LoginCommand, LeaveMode);
        }
        #endregion
        #region txPr
        /// <summary>
        /// Always returns a new text properties object filled by WordBoundary2 with a null second
        /// argument; ParseNull does exactly the same for rich text.
        /// </summary>
        private void Test3x1(out SimpleJob2 ImageLinks)
        {
            ImageLinks = new SimpleJob2();
            CommandApprove.WordBoundary2(ref ImageLinks, null);
        }
        #endregion

        /// <summary>
        /// The argument is unused; the element is skipped whole.
        /// </summary>
        private void HasAnyClaim(PdbSource ParentProperty)
        {
            OnProperty.KeyToKeyInput();
        }

        /// <summary>
        /// printSettings is read entirely by Ptrmode.CancelStart; this method makes no call on
        /// OnProperty.
        /// </summary>
        private void ProcessBundles(PdbSource HeaderTemplate)
        {
            HeaderTemplate.NewPageBlob = Ptrmode.CancelStart();
        }

        /// <summary>
        /// The id attribute of userShapes is read here and given, with CalgMD5 and DirectoryRoot,
        /// to GetEndOfRun, which fills the new TakeClause; PassThruArray runs only after that call
        /// returns.
        /// </summary>
        private void GetFileInfo(PdbSource ToolbarIcon)
        {
            ToolbarIcon.WhereWritten = new TakeClause();
            Ptrmode.GetEndOfRun(CalgMD5, DirectoryRoot, OnProperty.TestMapSingle("id"), ToolbarIcon.WhereWritten);

            OnProperty.PassThruArray();
        }

        /// <summary>
        /// SelectAny is passed by ref so AddStatement can set the field on SharedSet directly.
        /// </summary>
        private void AtomHexDigit(PdbSource SharedSet)
        {
            InputMessage.AddStatement(ref SharedSet.SelectAny, new WhereChildA(OnProperty));
        }
        #region chart
        /// <summary>
        /// Reads the chart element into SuperProp. floor, sideWall and backWall share OnCodeChanged
        /// and differ only in the field they fill; title, view3D, plotArea and legend each produce
        /// a new object, so a repeated child replaces the earlier one.
        /// </summary>
        internal void ComputeStart(MvxThreadSleep SuperProp)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            // An out result of null from AddRoute means the title element had no
                            // content.
                            case "title": AddRoute(out SuperProp.DataCrc); break;
                            case "autoTitleDeleted": SuperProp.StringSize = Throws(); break;
                            case "pivotFmts": ForwardChar2(out SuperProp.PRIME5); break;
                            case "view3D": ContainsAny(out SuperProp.Pluralizer); break;
                            case "floor": OnCodeChanged(out SuperProp.Broadcast); break;
                            case "sideWall": OnCodeChanged(out SuperProp.Grammar); break;
                            case "backWall": OnCodeChanged(out SuperProp.ShiftRight); break;
                            case "plotArea": LogsFor(out SuperProp.LocalEndPoint); break;
                            case "legend": TestRawValues(out SuperProp.ImATeapot); break;
                            case "plotVisOnly": SuperProp.USHORT = Throws(); break;
                            // Blank-cell handling is read by WithDialect, which falls back to Zero
                            // for an unknown value.
                            case "dispBlanksAs": SuperProp.WriterSource = WithDialect(); break;
                            case "showDLblsOverMax": SuperProp.XmlFileName = Throws(); break;
                            // extLst under chart is handed whole to SuperProp.Inflate instead of
                            // being read child by child.
                            case "extLst": SuperProp.Inflate(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads a title: Tenant stays null for a title with no content and is a new object
        /// otherwise, even if none of its children are recognised. The same method reads axis
        /// titles through GetFileStream.
        /// </summary>
        private void AddRoute(out MixinsFixture Tenant)
        {
            Tenant = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    Tenant = new MixinsFixture();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            // Title text comes from BuildArc, which accepts either a formula
                            // reference or rich text.
                            case "tx": BuildArc(out Tenant.CryptoSetup); break;
                            case "layout": Upload(out Tenant.FileStreams); break;
                            case "overlay": Tenant.OptionalMap = Throws(); break;
                            case "spPr": HeaderNameFor(out Tenant.Version1MD5); break;
                            case "txPr": Test3x1(out Tenant.MethodCount); break;
                            case "extLst": Tenant.LoadGeometry(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads a tx element: strRef and rich fill different fields, so both can be present at
        /// once; SpaDuration is null only when the element has no content.
        /// </summary>
        private void BuildArc(out OEM_ID SpaDuration)
        {
            SpaDuration = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    SpaDuration = new OEM_ID();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "strRef": GetValue(out SpaDuration.IsKeywordRole); break;
                            case "rich": ParseNull(out SpaDuration.TokenMissing); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads a string reference made of a formula (f) and a string cache; it also serves series
        /// text, category strRef and, through MixinWithArgs and GetComment, literal strings and
        /// label ranges.
        /// </summary>
        private void GetValue(out ParseException ValidationData)
        {
            ValidationData = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    ValidationData = new ParseException();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "f": ExtractDockBar(out ValidationData.LabelWidth); break;
                            case "strCache": SetDisplayName(out ValidationData.DefaultHeapId); break;
                            case "extLst": ValidationData.GetInputQueue(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Parses the text of an f element as a formula and stores the result in Frequency. When
        /// parsing throws a FlexCelException the outcome depends on CloseMask: the exception is
        /// rethrown, or a fallback value is stored and reading goes on. Exceptions of other types
        /// are not caught here.
        /// </summary>
        private void ExtractDockBar(out ModuleWriter NaughtyStuff)
        {
            // The text is read before the parser is built; the parser receives it prefixed with
            // the start-of-formula token text, so a reference written without that token is parsed
            // as a full formula.
            string SubchapterRow = OnProperty.VerifyState();

            NaughtyStuff = new ModuleWriter();

            // True only when recovery mode is off and ErrorActions includes
            // ErrorOnXlsxInvalidFormula; with recovery mode on it is false whatever the flags say,
            // so a bad formula is replaced instead of thrown.
            bool CloseMask = !LazyTables.RecoveryMode && (LazyTables.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidFormula) != 0;
            AdoConstants ShowAddDB = new AdoConstants(LazyTables, DirectoryRoot, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + SubchapterRow, CloseMask, false);
            // ParseRuleSet has to run before OnInvertCase so the object from GetCecilObject is in
            // place when parsing starts.
            ShowAddDB.ParseRuleSet(Ptrmode.GetCecilObject());

            try
            {
                // Both the parse and the collection of its result sit inside the try, so a
                // FlexCelException from either one is handled below.
                ShowAddDB.OnInvertCase();
                NaughtyStuff.Frequency = ShowAddDB.ParseBuffer();
            }
            catch (FlexCelException)
            {
                // Rethrowing keeps the exception for the strict case; otherwise Frequency receives
                // the fallback built from BusyLock.ExecuteQuery<StatusCode>(), so it is set on
                // both paths.
                if (CloseMask) throw;
                NaughtyStuff.Frequency = new BsonTypeMapper(BusyLock.ExecuteQuery<StatusCode>());
            }
        }

        /// <summary>
        /// Reads a string cache: FinallyToken is always non-null, and LoginName is set only when
        /// the element has content, then to the points in document order, possibly an empty array.
        /// ptCount is skipped, so the entry count comes from the pt elements present: ptCount 3
        /// with two pt children gives two entries.
        /// </summary>
        private void SetDisplayName(out ActionOption FinallyToken)
        {
            FinallyToken = new ActionOption();

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    List<FakePolicy4> LastKey = new List<FakePolicy4>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "ptCount":
                                OnProperty.KeyToKeyInput();
                                break;
                            case "pt":
                                // The entry is added before OnLoggedIn fills it, so a pt with no
                                // content still leaves an entry carrying only its idx.
                                LastKey.Add(new FakePolicy4());
                                OnLoggedIn(LastKey[LastKey.Count - 1]);
                                break;
                            case "extLst":
                                FinallyToken.GetSignature(new WhereChildA(OnProperty));
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                    FinallyToken.LoginName = LastKey.ToArray();

                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }
        /// <summary>
        /// Reads one pt: idx is taken first, then the text of each v child goes into SegmentLength,
        /// a later v replacing an earlier one.
        /// </summary>
        private void OnLoggedIn(FakePolicy4 ArrayRank)
        {
            // idx is read before the Values3 test and before BindSingle, while the reader is still
            // on pt; a missing idx gives 0.
            ArrayRank.TheFiles = OnProperty.ComputeIndex("idx", 0);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "v")
                        {
                            ArrayRank.SegmentLength = OnProperty.VerifyState();
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Rich text is read exactly like txPr, into a new object filled by WordBoundary2.
        /// </summary>
        private void ParseNull(out SimpleJob2 BuiltInClient)
        {
            BuiltInClient = new SimpleJob2();
            CommandApprove.WordBoundary2(ref BuiltInClient, null);
        }

        /// <summary>
        /// Reads a layout: CallZone stays null when the element has no content, so callers get null
        /// for an empty layout rather than an empty object.
        /// </summary>
        private void Upload(out GoToStatement CallZone)
        {
            CallZone = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    CallZone = new GoToStatement();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "manualLayout": ChangePassword(out CallZone.Heads); break;
                            case "extLst": CallZone.GetTaskID(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads manualLayout into a new object that is returned even for an empty element. Each
        /// mode goes through ReplaceChar4 and each of x, y, w and h through ParseUndefined, so
        /// positions are stored as written, with no division by 100.
        /// </summary>
        private void ChangePassword(out ToolBarSlider FriendlyDate)
        {
            FriendlyDate = new ToolBarSlider();

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "layoutTarget":
                                FriendlyDate.Vectors = IsSymbolFont();
                                break;
                            case "xMode":
                                FriendlyDate.CannotOpen = ReplaceChar4();
                                break;
                            case "yMode":
                                FriendlyDate.PropertyCustom = ReplaceChar4();
                                break;
                            case "wMode":
                                FriendlyDate.XmlContent = ReplaceChar4();
                                break;
                            case "hMode":
                                FriendlyDate.Anchor = ReplaceChar4();
                                break;
                            case "x":
                                FriendlyDate.GripSize = ParseUndefined();
                                break;
                            case "y":
                                FriendlyDate.ImplMap = ParseUndefined();
                                break;
                            case "w":
                                FriendlyDate.SEButton = ParseUndefined();
                                break;
                            case "h":
                                FriendlyDate.Overlay = ParseUndefined();
                                break;
                            case "extLst":
                                FriendlyDate.Blacken(new WhereChildA(OnProperty));
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        private DelayBehaviors IsSymbolFont()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "inner": return DelayBehaviors.VisualLine;
                case "outer": return DelayBehaviors.ToDoTask;
                default: return DelayBehaviors.ToDoTask;
            }
        }

        /// <summary>
        /// edge maps to CbSize; factor and any other value map to FlagSealed.
        /// </summary>
        private DesiredAccess ReplaceChar4()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "edge": return DesiredAccess.CbSize;
                case "factor": return DesiredAccess.FlagSealed;
                default: return DesiredAccess.FlagSealed;
            }
        }

        /// <summary>
        /// Same element pattern written with an early return: empty pivotFmts gives null, and
        /// otherwise every pivotFmt child is added to the list of a new IndexerSpec.
        /// </summary>
        private void ForwardChar2(out IndexerSpec SavePalette)
        {
            SavePalette = null;
            if (OnProperty.Values3)
            {
                OnProperty.BindSingle();
                return;
            }

            string AddDbDelegate = OnProperty.JoinKeywordFor();
            if (OnProperty.BindSingle())
            {
                SavePalette = new IndexerSpec();
                while (!OnProperty.TestTwoClauses(AddDbDelegate))
                {
                    if (OnProperty.WriteObjectId() == "pivotFmt")
                    {
                        GetExtent(SavePalette.SeatTypes);
                    }
                    else
                    {
                        OnProperty.KeyToKeyInput();
                    }
                }
            }
        }

        /// <summary>
        /// Each pivotFmt with content adds one entry before its children are read, so the list
        /// keeps document order and an entry exists even when no child is recognised; an empty
        /// pivotFmt adds nothing.
        /// </summary>
        private void GetExtent(List<FileInfoHelper> CacheKey)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    FileInfoHelper AppOptions = new FileInfoHelper();
                    CacheKey.Add(AppOptions);
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "idx": AppOptions.SecondEvent = SimpleEdit1(); break;
                            case "spPr": HeaderNameFor(out AppOptions.TypeDef); break;
                            case "txPr": Test3x1(out AppOptions.EventChoice); break;
                            case "marker": Clear2(out AppOptions.PropertiesFile); break;
                            case "dLbl": AddCoeff(out AppOptions.ProgramStart); break;
                            case "extLst": AppOptions.SetJMCStatus(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        #region Chart marker
        /// <summary>
        /// Reads a marker: null for an empty element, otherwise a new object with symbol, size and
        /// shape properties as present.
        /// </summary>
        private void Clear2(out LeafBClass HasOutModifier)
        {
            HasOutModifier = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    HasOutModifier = new LeafBClass();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            // One call sets two fields: SetPadding returns the symbol and writes
                            // the auto flag into Param through its out parameter.
                            case "symbol": HasOutModifier.NoDuration = SetPadding(out HasOutModifier.Param); break;
                            case "size": HasOutModifier.OriginalColor = TestProperty(); break;
                            case "spPr": HeaderNameFor(out HasOutModifier.CurrentScope); break;
                            case "extLst": HasOutModifier.SimpleIntTest(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Maps the symbol name to TChartMarkerType. auto returns None with the out flag true, and
        /// an unknown name returns None with the flag false, so callers tell the two apart only
        /// through the flag.
        /// </summary>
        private TChartMarkerType SetPadding(out bool SessionHandle)
        {
            SessionHandle = false;
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "circle": return TChartMarkerType.Circle;
                case "dash": return TChartMarkerType.StandardDeviation;
                case "diamond": return TChartMarkerType.Diamond;
                case "dot": return TChartMarkerType.DowJones;
                case "none": return TChartMarkerType.None;
                case "picture": return TChartMarkerType.Image;
                case "plus": return TChartMarkerType.Plus;
                case "square": return TChartMarkerType.Square;
                case "star": return TChartMarkerType.Star;
                case "triangle": return TChartMarkerType.Triangle;
                case "x": return TChartMarkerType.X;
                case "auto":
                    SessionHandle = true;
                    return TChartMarkerType.None;
                default: return TChartMarkerType.None;
            }
        }

        /// <summary>
        /// Reads the marker size with fallback 5, then clamps it: 0 becomes 5, values below 2
        /// become 2 and values above 72 become 72. For example val 1 gives 2, val 100 gives 72, val
        /// 0 gives 5 and val 10 stays 10.
        /// </summary>
        private int TestProperty()
        {
            int FvReturn = OnProperty.AllSettings1("val", 5);
            OnProperty.PassThruArray();
            // The zero check runs before the lower bound, so an explicit 0 becomes 5, not 2.
            if (FvReturn == 0) FvReturn = 5;
            if (FvReturn < 2) FvReturn = 2;
            if (FvReturn > 72) FvReturn = 72;
            return FvReturn;
        }
        #endregion

        /// <summary>
        /// Reads a single data label: null when the element has no content. idx and delete are
        /// stored on TiltFactor itself; layout, tx and every other display setting go into
        /// AutoMappers.
        /// </summary>
        private void AddCoeff(out SimpleAnchor TiltFactor)
        {
            TiltFactor = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    TiltFactor = new SimpleAnchor();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {

                            case "idx": TiltFactor.IdNumber = SimpleEdit1(); break;
                            case "delete": TiltFactor.IsHighlighting = Throws(); break;
                            case "layout": Upload(out TiltFactor.AutoMappers.ParsedFiles); break;
                            case "tx": BuildArc(out TiltFactor.AutoMappers.ScrollTarget); break;
                            case "extLst": SetScopeRange(TiltFactor); break;
                            // Any other child is offered to CreateTypeface with the flag false,
                            // which reads the display options and skips names it does not know.
                            default: CreateTypeface(ref TiltFactor.AutoMappers.ShowHelpCmd, false); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads the display options shared by data labels and leader lines; the name comes from
        /// CloseInput rather than WriteObjectId. The flag only changes the mode TerminatePacks
        /// passes to ZipFill for spPr, and an unknown name is skipped.
        /// </summary>
        private void CreateTypeface(ref DefExpr WatermarkText, bool SkillIds)
        {
            switch (OnProperty.CloseInput())
            {
                case "numFmt": GetTypeId(out WatermarkText.MethodData); break;
                // spPr is merged by ref instead of replaced, so label shape data from an extension
                // and from the main element can meet on one object.
                case "spPr": TerminatePacks(ref WatermarkText.TrueOrFalse, SkillIds); break;
                case "txPr": Test3x1(out WatermarkText.TpType); break;
                case "dLblPos": WatermarkText.MajorVersion = WriteCharBytes(); break;
                case "showLegendKey": WatermarkText.Tparam = Throws(); break;
                case "showVal": WatermarkText.InitFixture = Throws(); break;
                case "showCatName": WatermarkText.Synchronize = Throws(); break;
                case "showSerName": WatermarkText.Antelope = Throws(); break;
                case "showPercent": WatermarkText.AltCtorDrops = Throws(); break;
                case "showBubbleSize": WatermarkText.ProperName = Throws(); break;
                case "separator":
                    // The separator is taken as element text through VerifyState, not from a val
                    // attribute.
                    WatermarkText.SudoRequired = OnProperty.VerifyState();
                    break;
                case "showDataLabelsRange": WatermarkText.HTBOTTOMLEFT = Throws();
                    break;
                default:
                    OnProperty.KeyToKeyInput();
                    break;
            }
        }

        /// <summary>
        /// Maps dLblPos values to DockBar; a missing or unknown value maps to DeclSecurity, which
        /// none of the named values use.
        /// </summary>
        private DockBar WriteCharBytes()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "bestFit": return DockBar.AnalyzedField;
                case "b": return DockBar.OneLineBlock;
                case "ctr": return DockBar.Phrase;
                case "inBase": return DockBar.EntityNotFound;
                case "inEnd": return DockBar.FdFamANDAssem;
                case "l": return DockBar.NullRoleId;
                case "outEnd": return DockBar.VariantBool;
                case "r": return DockBar.NotInheritable;
                case "t": return DockBar.ParentVisitor;
                default: return DockBar.DeclSecurity;
            }
        }

        /// <summary>
        /// StreamInfo is a value type, so its fields are filled in place through the out parameter:
        /// formatCode as text, and sourceLinked as a flag that is false when missing, unlike the
        /// true fallback in Throws.
        /// </summary>
        private void GetTypeId(out StreamInfo IDoWork)
        {
            IDoWork.IndexDir = OnProperty.GetAttribute("formatCode");
            IDoWork.InlineVar = OnProperty.ToHashSet("sourceLinked", false);
            OnProperty.PassThruArray();
        }

        /// <summary>
        /// Reads view3D: null when empty, otherwise a new object whose angles are clamped by the
        /// helpers below.
        /// </summary>
        private void ContainsAny(out HslColor BuildingEngine)
        {
            BuildingEngine = null;
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    BuildingEngine = new HslColor();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "rotX": BuildingEngine.CtUnion = ExcludeMethods(); break;
                            case "hPercent": BuildingEngine.CachedFiles = LineNumbers(); break;
                            case "rotY": BuildingEngine.ContentCanvas = VisitNamedNode(); break;
                            case "depthPercent": BuildingEngine.GreenChannel = TrimLeft(); break;
                            case "rAngAx": BuildingEngine.SenderFactory = Throws(); break;
                            case "perspective": BuildingEngine.MessageFormat = GenProtoLight(); break;
                            case "extLst": BuildingEngine.ObjectToString(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Clamps rotX to the range -90 to 90: 120 gives 90, -100 gives -90 and 30 stays 30.
        /// </summary>
        private int ExcludeMethods()
        {
            int CsPropNonBrowsable = EventPublished();
            if (CsPropNonBrowsable < -90) return -90;
            if (CsPropNonBrowsable > 90) return 90;
            return CsPropNonBrowsable;
        }

        /// <summary>
        /// hPercent is divided by 100: val 100 gives 1.0, val 250 gives 2.5, no val gives 0.
        /// </summary>
        private double LineNumbers()
        {
            return MixinCallError();
        }

        /// <summary>
        /// Clamps rotY to the range 0 to 360: -5 gives 0, 400 gives 360.
        /// </summary>
        private int VisitNamedNode()
        {
            int Tests = EventPublished();
            if (Tests < 0) return 0;
            if (Tests > 360) return 360;
            return Tests;
        }

        /// <summary>
        /// depthPercent is divided by 100 just like hPercent.
        /// </summary>
        private double TrimLeft()
        {
            return MixinCallError();
        }

        /// <summary>
        /// Clamps perspective to the range 0 to 240: 300 gives 240, -1 gives 0.
        /// </summary>
        private int GenProtoLight()
        {
            int Tests = EventPublished();
            if (Tests < 0) return 0;
            if (Tests > 240) return 240;
            return Tests;

        }

        /// <summary>
        /// Reads floor, sideWall and backWall: null for an empty element, otherwise thickness as
        /// written, shape properties and picture options.
        /// </summary>
        private void OnCodeChanged(out TargetEndpoint ToolName)
        {
            ToolName = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    ToolName = new TargetEndpoint();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "thickness": ToolName.Fexpr = ParseUndefined(); break;
                            case "spPr": HeaderNameFor(out ToolName.HasFieldRVA); break;
                            case "pictureOptions": Parens(out ToolName.TheJson); break;
                            case "extLst": ToolName.Freeze(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads pictureOptions: the three apply flags default to true when their val is missing,
        /// and pictureStackUnit is stored as written.
        /// </summary>
        private void Parens(out XmlBamlReader CommentTags)
        {
            CommentTags = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    CommentTags = new XmlBamlReader();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "applyToFront": CommentTags.SameAccess = Throws(); break;
                            case "applyToSides": CommentTags.DateOnly = Throws(); break;
                            case "applyToEnd": CommentTags.Overloads = Throws(); break;
                            case "pictureFormat": CommentTags.RetryButton = IsXmlType(); break;
                            case "pictureStackUnit": CommentTags.SystemClass = ParseUndefined(); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }

                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// stretch and any unknown or missing value map to ModeSwitch, stack to ProjectionRole and
        /// stackScale to InvalidValue.
        /// </summary>
        private ForeignKey IsXmlType()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "stretch": return ForeignKey.ModeSwitch;
                case "stack": return ForeignKey.ProjectionRole;
                case "stackScale": return ForeignKey.InvalidValue;
                default: return ForeignKey.ModeSwitch;
            }
        }

        /// <summary>
        /// Reads plotArea: every chart group element appends a new object to the single list
        /// FieldMapped in document order, whatever its type, and every axis appends to VanityUri.
        /// Each group handler adds its object before reading children, so even an empty chart group
        /// leaves an entry.
        /// </summary>
        private void LogsFor(out ButtonEvents IsCData)
        {
            IsCData = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    IsCData = new ButtonEvents();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "layout": Upload(out IsCData.Mismatch); break;
                            case "areaChart": GetAuthToken(IsCData.FieldMapped); break;
                            case "area3DChart": AddAttributes(IsCData.FieldMapped); break;
                            case "lineChart": IsMultiContent(IsCData.FieldMapped); break;
                            case "line3DChart": GetFileSearch(IsCData.FieldMapped); break;
                            case "stockChart": AddFieldLayout(IsCData.FieldMapped); break;
                            case "radarChart": TryGetValue(IsCData.FieldMapped); break;
                            case "scatterChart": GenericEnum(IsCData.FieldMapped); break;
                            case "pieChart": TypesMatching(IsCData.FieldMapped); break;
                            case "pie3DChart": GetUriString(IsCData.FieldMapped); break;
                            case "doughnutChart": IsSatisfied(IsCData.FieldMapped); break;
                            case "barChart": TryFindParent(IsCData.FieldMapped); break;
                            case "bar3DChart": FindRoot(IsCData.FieldMapped); break;
                            case "ofPieChart": ComputeOffsets(IsCData.FieldMapped); break;
                            case "surfaceChart": MoreSpecific(IsCData.FieldMapped); break;
                            case "surface3DChart": GetRequestNull(IsCData.FieldMapped); break;
                            case "bubbleChart": GetCookieData(IsCData.FieldMapped); break;
                            case "valAx": ReadCallback(IsCData.VanityUri); break;
                            case "catAx": CheckObject(IsCData.VanityUri); break;
                            case "dateAx": GetImagePath(IsCData.VanityUri); break;
                            case "serAx": Receive(IsCData.VanityUri); break;
                            case "dTable": AddService(out IsCData.ExternalIpJson); break;
                            case "spPr": HeaderNameFor(out IsCData.UsersStream); break;
                            case "extLst": IsCData.SetupTextBox(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        #region Areas
        /// <summary>
        /// Reads areaChart: the group object is added to the list first, then every child goes
        /// through CreateTag, which handles the children area charts share.
        /// </summary>
        private void GetAuthToken(List<ClientOptions> CorEval2)
        {
            Asserts InfoMessages = new Asserts();
            CorEval2.Add(InfoMessages);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        OnProperty.WriteObjectId();
                        CreateTag(InfoMessages);
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads the children shared by area-style groups: axId values accumulate, grouping and
        /// varyColors are single values, each ser adds a series, and dropLines is read by
        /// BeginReply. Anything else goes to CreateMenu.
        /// </summary>
        private void CreateTag(ArraySeq_uint InfoMessages)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "axId": SetAclImpl(ref InfoMessages.SmallInt);break;
                case "grouping": InfoMessages.BestFitMask = UpdateKey();break;
                case "varyColors": InfoMessages.ArrayElements = Throws();break;
                case "ser": DeleteMin(ref InfoMessages.ExternKeyword); break;
                case "dropLines": BeginReply(out InfoMessages.NoAccessors); break;
                default: CreateMenu(InfoMessages);break;
            }
        }

        /// <summary>
        /// Each axId element appends its value, so two axId children give an array of length 2 in
        /// document order.
        /// </summary>
        private void SetAclImpl(ref long[] PeopleList)
        {
            CastNegation(ref PeopleList);
        }

        /// <summary>
        /// Grows the array by one and writes the next val into the new last slot: null becomes a
        /// one-element array, and [7, 9] becomes [7, 9, x] once x is read. The val is read only
        /// after the array has grown.
        /// </summary>
        private void CastNegation(ref long[] FloatGlobalId)
        {
            if (FloatGlobalId == null) FloatGlobalId = new long[1];
            else
            {
                long[] NewIDs = new long[FloatGlobalId.Length + 1];
                Array.Copy(FloatGlobalId, NewIDs, FloatGlobalId.Length);
                FloatGlobalId = NewIDs;
            }
            FloatGlobalId[FloatGlobalId.Length - 1] = SimpleEdit1();
        }

        /// <summary>
        /// clustered maps to Clustered, percentStacked to Stacked100, stacked to Stacked and
        /// standard to Standard; any other or missing value maps to Clustered.
        /// </summary>
        private TStackedMode UpdateKey()
        {
            string SpaMessage = OnProperty.GetAttribute("val");

            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "clustered": return TStackedMode.Clustered;
                case "percentStacked": return TStackedMode.Stacked100;
                case "stacked": return TStackedMode.Stacked;
                case "standard": return TStackedMode.Standard;
                default: return TStackedMode.Clustered;
            }
        }

        /// <summary>
        /// The builder is created on first use; Equality1 receives a new series object and the one
        /// it returns is filled by StringifyHtml.
        /// </summary>
        private void DeleteMin(ref SsaFormBuilder<FieldTreeNode> DisposingField)
        {
            if (DisposingField == null) DisposingField = new SsaFormBuilder<FieldTreeNode>();
            FieldTreeNode SomeStrings = DisposingField.Equality1(new FieldTreeNode());
            StringifyHtml(SomeStrings);
        }

        /// <summary>
        /// Reads an area series: pictureOptions and dPt are handled here, and every other child
        /// passes to LeftJoin, then to ParsePageRange and finally to InvokeCallback, which skips
        /// what none of them know.
        /// </summary>
        private void StringifyHtml(FieldTreeNode SomeStrings)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "pictureOptions": Parens(out SomeStrings.Patterns); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            default: LeftJoin(SomeStrings); break;
                        }
                    }
                    // Data points are stored only when at least one dPt was read, so FForwarder
                    // stays unset for a series without any.
                    if (CurrentPosts.Count > 0)
                    {
                        SomeStrings.FForwarder = new GsaslProperty();
                        SomeStrings.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads one dPt: an entry is added before its children are read, so each dPt with content
        /// yields exactly one entry; an empty dPt adds nothing.
        /// </summary>
        private void IsSome(List<MergeEntity> LastCallToGo)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    LastCallToGo.Add(new MergeEntity());
                    MergeEntity OriginalMeth = LastCallToGo[LastCallToGo.Count - 1];
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "idx": OriginalMeth.SavedHomePath = SimpleEdit1(); break;
                            case "invertIfNegative": OriginalMeth.CharacterData = Throws(); break;
                            case "marker": Clear2(out OriginalMeth.RadiusInt); break;
                            case "bubble3D": OriginalMeth.ImportRole = Throws(); break;
                            case "explosion": OriginalMeth.Idempotent = SimpleEdit1(); break;
                            case "spPr": HeaderNameFor(out OriginalMeth.NicknameRow); break;
                            case "pictureOptions": Parens(out OriginalMeth.StateInEquals); break;
                            case "extLst": OriginalMeth.WriteOutput(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Handles trendline and errBars for series types that accept them: a new trendline
        /// replaces any earlier one, while each errBars grows PostDecrement by one.
        /// </summary>
        private void LeftJoin(OemSymbol MainToolBar)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "trendline":
                    VisitAnyNode(out MainToolBar.LogsDefault);
                    break;
                case "errBars":
                    // Example: with no error bars yet the size is 1; with two already stored it is
                    // 3, and the new last slot is then filled by AsWithEndCount.
                    int ReflectionTypes = (MainToolBar.PostDecrement != null) ? MainToolBar.PostDecrement.Length + 1 : 1;
                    Array.Resize(ref MainToolBar.PostDecrement, ReflectionTypes);
                    AsWithEndCount(out MainToolBar.PostDecrement[MainToolBar.PostDecrement.Length - 1]);
                    break;
                default:
                    ParsePageRange(MainToolBar);
                    break;
            }
        }
        #endregion

        #region trendline
        /// <summary>
        /// Reads a trendline: null when empty. order and period are forced into range, and forward,
        /// backward and intercept are stored as written.
        /// </summary>
        private void VisitAnyNode(out TypeExpression WriteSymbols)
        {
            WriteSymbols = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    WriteSymbols = new TypeExpression();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "name": WriteSymbols.FormatterType = OnProperty.VerifyState(); break;
                            case "spPr": HeaderNameFor(out WriteSymbols.BottomPt); break;
                            case "trendlineType": WriteSymbols.NoTasksInList = VisitUnary(); break;
                            case "order":
                                WriteSymbols.NodeLength = EventPublished();
                                // Any order outside 2 to 6 becomes 2: 7 gives 2, 1 gives 2, 4
                                // stays 4.
                                if (WriteSymbols.NodeLength < 2 || WriteSymbols.NodeLength > 6) WriteSymbols.NodeLength = 2;
                                break;
                            case "period":
                                WriteSymbols.UserNotFound = SimpleEdit1();
                                // A period below 2 becomes 2, so a missing val, read as 0, also
                                // gives 2.
                                if (WriteSymbols.UserNotFound < 2) WriteSymbols.UserNotFound = 2;
                                break;
                            case "forward": WriteSymbols.Loaders = ParseUndefined(); break;
                            case "backward": WriteSymbols.XrdsPublisher1 = ParseUndefined(); break;
                            case "intercept": WriteSymbols.Validate = ParseUndefined(); break;
                            case "dispRSqr": WriteSymbols.GoodXri = Throws(); break;
                            case "dispEq": WriteSymbols.NonceElement = Throws(); break;
                            case "trendlineLbl": SetSourceValue(out WriteSymbols.WordCharacter); break;
                            case "extLst": WriteSymbols.ParseIndexer(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Maps trendlineType; linear and any unknown or missing value share TotalBytesRead.
        /// </summary>
        private PersonForXml VisitUnary()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "exp": return PersonForXml.SCHEME;
                case "linear": return PersonForXml.TotalBytesRead;
                case "log": return PersonForXml.TargetPos;
                case "movingAvg": return PersonForXml.Declined;
                case "poly": return PersonForXml.MapCount;
                case "power": return PersonForXml.RequireSuccess;
                default: return PersonForXml.TotalBytesRead;
            }
        }

        /// <summary>
        /// Reads trendlineLbl: null when empty, otherwise layout, text, number format, shape and
        /// text properties as present.
        /// </summary>
        private void SetSourceValue(out FooBarView Counter3)
        {
            Counter3 = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    Counter3 = new FooBarView();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "layout": Upload(out Counter3.ProductVersion); break;
                            case "tx": BuildArc(out Counter3.ClassSym); break;
                            case "numFmt": GetTypeId(out Counter3.Allocations); break;
                            case "spPr": HeaderNameFor(out Counter3.BuffPosition); break;
                            case "txPr": Test3x1(out Counter3.BacAdjustment); break;
                            case "extLst": Counter3.IsBranch(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }
        #endregion

        #region errBars
        /// <summary>
        /// Reads one errBars element: null when empty. plus and minus share TestAddressOf and
        /// differ only in the target field; val is stored as written.
        /// </summary>
        private void AsWithEndCount(out ModuleTable FileSummaries)
        {
            FileSummaries = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    FileSummaries = new ModuleTable();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "errDir": FileSummaries.ParseButton = OpenStreamCore(); break;
                            case "errBarType": FileSummaries.NewIn2 = AllSentence(); break;
                            case "errValType": FileSummaries.ReaderService = ZeroInZeroOut(); break;
                            case "noEndCap": FileSummaries.XRepeat = Throws(); break;
                            case "plus": TestAddressOf(out FileSummaries.TheBehavior); break;
                            case "minus": TestAddressOf(out FileSummaries.MdNewSlot); break;
                            case "val": FileSummaries.NullLiteral = ParseUndefined(); break;
                            case "spPr": HeaderNameFor(out FileSummaries.PluginType); break;
                            case "extLst": FileSummaries.IsWordBorder(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// x and any unknown value map to StateArray; y maps to GotoRemoval2.
        /// </summary>
        private ArraySpecifier OpenStreamCore()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "x": return ArraySpecifier.StateArray;
                case "y": return ArraySpecifier.GotoRemoval2;
                default: return ArraySpecifier.StateArray;
            }
        }

        /// <summary>
        /// both and any unknown value map to FrameFunc; minus maps to PercentSign and plus to
        /// CommonWeb.
        /// </summary>
        private FakeActions AllSentence()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "both": return FakeActions.FrameFunc;
                case "minus": return FakeActions.PercentSign;
                case "plus": return FakeActions.CommonWeb;
                default: return FakeActions.FrameFunc;
            }
        }

        /// <summary>
        /// A missing or unknown errValType maps to Chaser, the same as fixedVal.
        /// </summary>
        private InsertsEntity ZeroInZeroOut()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "cust": return InsertsEntity.MinCharacters;
                case "fixedVal": return InsertsEntity.Chaser;
                case "percentage": return InsertsEntity.Defaulto;
                case "stdDev": return InsertsEntity.IsArgb;
                case "stdErr": return InsertsEntity.DateTimePrompt;
                default: return InsertsEntity.Chaser;
            }
        }
        #endregion
        /// <summary>
        /// Reads the data-source children every series shares: cat and xVal go to the same reader,
        /// as do val and yVal, and dLbls fills Wrappers. Any other name continues to
        /// InvokeCallback.
        /// </summary>
        private void ParsePageRange(ProxyGenerator DeleteEmails)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "cat": case "xVal":
                    IsSeperator(out DeleteEmails.SignedStart);
                    break;
                case "val": case "yVal": TestAddressOf(out DeleteEmails.NextPosition); break;
                case "dLbls": TestPoint3D(out DeleteEmails.Wrappers); break;
                default: InvokeCallback(DeleteEmails); break;
            }
        }

        /// <summary>
        /// Reads category data in one of five forms. Each form creates a new TimeOfDay tagged with
        /// its SimpleRecord kind and stores the parsed content in LogicalMask, so when several
        /// forms appear the last one wins; BeginRegex stays null when no form is recognised.
        /// </summary>
        private void IsSeperator(out TimeOfDay BeginRegex)
        {
            BeginRegex = null;
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            // A multi-level string reference is the only form that goes through
                            // CheckBuffer instead of the single-level readers.
                            case "multiLvlStrRef": BeginRegex = new TimeOfDay(SimpleRecord.SerializedTask); AccountDebited TotalStock; CheckBuffer(out TotalStock); BeginRegex.LogicalMask = TotalStock; break;
                            case "numRef": BeginRegex = new TimeOfDay(SimpleRecord.NewInfoPrompt); TcpAuthRequest KindleGen; BuildEvent(out KindleGen); BeginRegex.LogicalMask = KindleGen; break;
                            case "numLit": BeginRegex = new TimeOfDay(SimpleRecord.HostServer); TcpAuthRequest LexemeName; AutoShow(out LexemeName); BeginRegex.LogicalMask = LexemeName; break;
                            case "strRef": BeginRegex = new TimeOfDay(SimpleRecord.TestDupEmail); ParseException LoginActivities; GetValue(out LoginActivities); BeginRegex.LogicalMask = LoginActivities; break;
                            // A string literal is read by MixinWithArgs, which fills only the
                            // cache part of the ParseException.
                            case "strLit": BeginRegex = new TimeOfDay(SimpleRecord.IdleWaitTime); ParseException MinArgs; MixinWithArgs(out MinArgs); BeginRegex.LogicalMask = MinArgs; break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads multiLvlStrRef: a formula through ExtractDockBar, the level cache through
        /// HandleTake, and extLst through GetInputQueue.
        /// </summary>
        private void CheckBuffer(out AccountDebited SubTenantName)
        {
            SubTenantName = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    SubTenantName = new AccountDebited();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "f": ExtractDockBar(out SubTenantName.LabelWidth); break;
                            case "multiLvlStrCache": HandleTake(out SubTenantName.CurveB); break;
                            case "extLst": SubTenantName.GetInputQueue(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads multiLvlStrCache: ptCount is skipped and each lvl adds a level in document order.
        /// TagsReadOnly is set whenever the element has content, possibly to an empty array.
        /// </summary>
        private void HandleTake(out CaretLayer OnExpression)
        {
            OnExpression = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    OnExpression = new CaretLayer();
                    List<CorMethodAttr> SockAddr = new List<CorMethodAttr>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "ptCount":
                                OnProperty.KeyToKeyInput();
                                break;
                            case "lvl":
                                SockAddr.Add(new CorMethodAttr());
                                CreateHmac(SockAddr[SockAddr.Count - 1]);
                                break;
                            case "extLst":
                                OnExpression.PreventInput1(new WhereChildA(OnProperty));
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                    OnExpression.TagsReadOnly = SockAddr.ToArray();

                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads one lvl: each pt adds an entry filled by OnLoggedIn, the same point reader string
        /// caches use, and CommandOffset always receives the array, empty when no pt was found.
        /// </summary>
        private void CreateHmac(CorMethodAttr CorModule2)
        {

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    List<FakePolicy4> LastKey = new List<FakePolicy4>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "pt")
                        {
                            LastKey.Add(new FakePolicy4());
                            OnLoggedIn(LastKey[LastKey.Count - 1]);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                    CorModule2.CommandOffset = LastKey.ToArray();
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// A literal has no formula, so only the cache part DefaultHeapId is filled; SetDisplayName
        /// reads the strLit element itself as if it were a strCache.
        /// </summary>
        private void MixinWithArgs(out ParseException DeleteAllTasks)
        {
            DeleteAllTasks = new ParseException();
            SetDisplayName(out DeleteAllTasks.DefaultHeapId);
        }

        /// <summary>
        /// Reads val, yVal, plus, minus or bubbleSize values: DefaultExpr is true for numRef and
        /// false for numLit. Both fill EntryField, so the later of the two wins.
        /// </summary>
        private void TestAddressOf(out AttributeBlock RequestCountry)
        {
            RequestCountry = null;
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    RequestCountry = new AttributeBlock();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "numRef":
                                RequestCountry.DefaultExpr = true;
                                BuildEvent(out RequestCountry.EntryField);
                                break;
                            case "numLit":
                                RequestCountry.DefaultExpr = false;
                                AutoShow(out RequestCountry.EntryField);
                                break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        #region numRef
        /// <summary>
        /// Reads numRef: the formula through ExtractDockBar, the cache through TestAndNull; null
        /// when the element has no content.
        /// </summary>
        private void BuildEvent(out TcpAuthRequest SensorType)
        {
            SensorType = null;
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    SensorType = new TcpAuthRequest();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "f": ExtractDockBar(out SensorType.LabelWidth); break;
                            case "numCache": TestAndNull(out SensorType.ExpanderLabel); break;
                            case "extLst": SensorType.GetInputQueue(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// A numeric literal has the same shape as numRef minus the formula: the numLit element
        /// itself is read as the cache by TestAndNull, and Relation is never null.
        /// </summary>
        private void AutoShow(out TcpAuthRequest Relation)
        {
            Relation = new TcpAuthRequest();
            TestAndNull(out Relation.ExpanderLabel);
        }

        /// <summary>
        /// Reads a numeric cache: formatCode is taken as text, ptCount is skipped and each pt is
        /// added through OnExpanding. The points are then sorted and stored only when at least one
        /// exists, so SubClassMaps stays unset for an empty cache.
        /// </summary>
        private void TestAndNull(out AdalTokenCache Counter8)
        {
            Counter8 = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    Counter8 = new AdalTokenCache();
                    List<XmlAxisType> NPut12 = new List<XmlAxisType>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "formatCode":
                                Counter8.BufferWriter = OnProperty.VerifyState();
                                break;
                            case "ptCount":
                                OnProperty.KeyToKeyInput();
                                break;
                            case "pt":
                                OnExpanding(NPut12);
                                break;
                            case "extLst":
                                Counter8.AddAllTypesOf(new WhereChildA(OnProperty));
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }

                    // Sorting uses the TraceLogWriter comparer, so the stored order can differ
                    // from document order.
                    NPut12.Sort(new TraceLogWriter());
                    if (NPut12.Count > 0) Counter8.SubClassMaps = NPut12.ToArray();
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads one numeric pt: idx (0 when missing) and formatCode are read before the reader
        /// moves, and the v text is read through Confirm instead of the VerifyState used for string
        /// points.
        /// </summary>
        private void OnExpanding(List<XmlAxisType> NullableDate)
        {
            XmlAxisType OriginalHandler = new XmlAxisType();
            NullableDate.Add(OriginalHandler);
            OriginalHandler.LastPrimitive = OnProperty.ComputeIndex("idx", 0);
            OriginalHandler.ResolveLinkTo = OnProperty.GetAttribute("formatCode");

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "v")
                        {
                            OriginalHandler.ImportedTypes = OnProperty.Confirm();
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }
        #endregion
        /// <summary>
        /// Last step of the series chain: idx, order, tx, spPr and extLst. Names not handled by any
        /// earlier step are skipped here.
        /// </summary>
        private void InvokeCallback(ProxyGenerator RotationX)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "idx":
                    RotationX.OrigSeq = SimpleEdit1();
                    break;
                case "order":
                    RotationX.CntUsage = SimpleEdit1();
                    break;
                case "tx":
                    GetAssemblies(out RotationX.Input);
                    break;
                case "spPr":
                    HeaderNameFor(out RotationX.Caption);
                    break;
                case "extLst":
                    SerializeNode(RotationX);
                    break;
                default:
                    OnProperty.KeyToKeyInput();
                    break;
            }
        }

        /// <summary>
        /// Unlike the other extLst readers, a series extLst is opened and each ext child is
        /// examined by RemoveCapacity; any other child is skipped.
        /// </summary>
        private void SerializeNode(ProxyGenerator RunTrotterStep)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "ext")
                        {
                            RemoveCapacity(RunTrotterStep);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Two uri values get their own readers and every other ext is handed whole to
        /// InstallService.
        /// </summary>
        private void RemoveCapacity(ProxyGenerator SelectedFont)
        {
            switch (OnProperty.GetAttribute("uri"))
            {
                case "{6F2FDCE9-48DA-4B69-8628-5D25D57E5C99}": MarkFoldEnd(SelectedFont); break;
                case "{02D57815-91ED-43cb-92C2-25804820EDAC}": PrimitiveInt(SelectedFont); break;
                default: SelectedFont.InstallService(new WhereChildA(OnProperty)); break;
            }
        }

        /// <summary>
        /// Inside the extension only datalabelsRange is read; the name is taken with CloseInput.
        /// </summary>
        private void PrimitiveInt(ProxyGenerator ValueTwo)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.CloseInput() == "datalabelsRange")
                        {
                            GetComment(ValueTwo);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads the label range into a new ParseException that has the same parts as strRef: a
        /// formula and a cache, the cache read by SetDisplayName.
        /// </summary>
        private void GetComment(ProxyGenerator OnceProperties)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    OnceProperties.Webhook = new ParseException();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.CloseInput())
                        {
                            case "f": ExtractDockBar(out OnceProperties.Webhook.LabelWidth); break;
                            case "dlblRangeCache": SetDisplayName(out OnceProperties.Webhook.DefaultHeapId); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Inside the extension only invertSolidFillFmt is read, by BreakWords.
        /// </summary>
        private void MarkFoldEnd(Configurations MoreBlarg)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.CloseInput() == "invertSolidFillFmt")
                        {
                            BreakWords(MoreBlarg);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// The fill of an spPr inside the extension is copied to Caption.InvertedFill only when the
        /// series spPr was read earlier and set Caption; when no spPr came before, nothing is
        /// stored. A series spPr read after this point creates a new Caption and drops the copied
        /// fill.
        /// </summary>
        private void BreakWords(Configurations SpaRoom5)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.CloseInput() == "spPr")
                        {
                            TObjectProperties OGFill; HeaderNameFor(out OGFill);
                            if (OGFill != null && SpaRoom5.Caption != null) SpaRoom5.Caption.InvertedFill = OGFill.ShapeFill;
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads series text: strRef and v exclude each other, since setting one clears the other,
        /// so the last one in the element decides.
        /// </summary>
        private void GetAssemblies(out Authenticator ThreadPoolType)
        {
            ThreadPoolType = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    ThreadPoolType = new Authenticator();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "strRef":
                                GetValue(out ThreadPoolType.SEMICOLON);
                                ThreadPoolType.AlphaBlending = null;
                                break;
                            case "v":
                                ThreadPoolType.SEMICOLON = null;
                                ThreadPoolType.AlphaBlending = OnProperty.VerifyState();
                                break;
                            default:
                                OnProperty.KeyToKeyInput();
                                break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Last step for every chart group: dLbls and extLst are read here and any other name is
        /// skipped.
        /// </summary>
        private void CreateMenu(ClientOptions ILStart)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "dLbls": TestPoint3D(out ILStart.ResolvedEvents); break;
                case "extLst": ILStart.SetIndexerTest(new WhereChildA(OnProperty)); break;
                default: OnProperty.KeyToKeyInput(); break;
            }
        }

        /// <summary>
        /// Reads dLbls into an object that exists even for an empty element. Each dLbl adds one
        /// label, delete is a flag, extLst is examined per ext, and other children are read as
        /// display options with the flag false.
        /// </summary>
        private void TestPoint3D(out FakePolicy IsCancelled)
        {
            IsCancelled = new FakePolicy();
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "dLbl": SimpleAnchor ObjAnchor; AddCoeff(out ObjAnchor); IsCancelled.BusConfig.Add(ObjAnchor); break;
                            case "delete": IsCancelled.LoadStore = Throws(); break;
                            case "extLst": CheckIndex(IsCancelled); break;
                            default: SmokeTest(ref IsCancelled.IsCached, false); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }


        /// <summary>
        /// Reads a label's extLst one ext at a time through SetBuiltinType.
        /// </summary>
        private void SetScopeRange(SimpleAnchor StatusId)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "ext")
                        {
                            SetBuiltinType(StatusId);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// One uri value is read as extra label settings; any other ext is handed whole to
        /// TriggersPaused.
        /// </summary>
        private void SetBuiltinType(SimpleAnchor Jobname)
        {
            if (OnProperty.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}")
            {
                RenderSection(Jobname);
            }
            else
            {
                Jobname.TriggersPaused(new WhereChildA(OnProperty));
            }
        }

        /// <summary>
        /// Every child goes to SaveFileAs with the flag true; the loop makes no name test of its
        /// own.
        /// </summary>
        private void RenderSection(SimpleAnchor RouteParam)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        // SaveFileAs chooses by CloseInput and sends unknown names to
                        // CreateTypeface, whose default skips them, so each pass consumes a child.
                        SaveFileAs(ref RouteParam.AutoMappers, true);
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads extension label settings into the same AutoMappers object the main label uses, so
        /// values from both sources combine.
        /// </summary>
        private void SaveFileAs(ref FileCheckpoint NestedStruct, bool PropertyFunc)
        {
            switch (OnProperty.CloseInput())
            {
                case "xForSave": NestedStruct.NFileSizeHigh = Throws(); break;
                case "layout":
                    GoToStatement GTL; Upload(out GTL);
                    if (GTL != null && GTL.Heads != null)
                    {
                        // Missing containers are created so the copy never lands on a null object.
                        if (NestedStruct.ParsedFiles == null) NestedStruct.ParsedFiles = new GoToStatement();
                        if (NestedStruct.ParsedFiles.Heads == null) NestedStruct.ParsedFiles.Heads = new ToolBarSlider();
                        // Only the h, w, hMode and wMode values are copied; x, y and the other
                        // layout values read by the main element stay as they were.
                        NestedStruct.ParsedFiles.Heads.Overlay = GTL.Heads.Overlay;
                        NestedStruct.ParsedFiles.Heads.SEButton = GTL.Heads.SEButton;
                        NestedStruct.ParsedFiles.Heads.Anchor = GTL.Heads.Anchor;
                        NestedStruct.ParsedFiles.Heads.XmlContent = GTL.Heads.XmlContent;
                    }
                    break;
                default: CreateTypeface(ref NestedStruct.ShowHelpCmd, PropertyFunc); break;
            }
        }

        /// <summary>
        /// Reads a dLbls extLst one ext at a time through TwoWay.
        /// </summary>
        private void CheckIndex(FakePolicy IsBsonDateTime)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "ext")
                        {
                            TwoWay(IsBsonDateTime);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// The same uri test as SetBuiltinType, applied to a whole dLbls; any other ext is handed
        /// whole to JobDeleted.
        /// </summary>
        private void TwoWay(FakePolicy NumberOfYields)
        {
            if (OnProperty.GetAttribute("uri") == "{CE6537A1-D6FC-4f65-9D91-7224C49458BB}")
            {
                SetIsRootClass(NumberOfYields);
            }
            else
            {
                NumberOfYields.JobDeleted(new WhereChildA(OnProperty));
            }
        }

        /// <summary>
        /// Every child goes to SmokeTest with the flag true, which consumes it whatever its name.
        /// </summary>
        private void SetIsRootClass(FakePolicy ScopeOption)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        SmokeTest(ref ScopeOption.IsCached, true);
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Adds the leader-line settings to the shared display options: showLeaderLines is a flag
        /// and leaderLines is read by BeginReply; anything else goes to CreateTypeface.
        /// </summary>
        private void SmokeTest(ref RoleTransfer Param1, bool IncludeDeleted)
        {
            switch (OnProperty.CloseInput())
            {
                case "showLeaderLines": Param1.XmlData2 = Throws(); break;
                case "leaderLines": BeginReply(out Param1.TcpPortDescr); break;
                default: CreateTypeface(ref Param1.SearchFor, IncludeDeleted); break;
            }
        }

        /// <summary>
        /// Reads area3DChart: gapDepth defaults to 1.5 through GetVisualChild, and every other
        /// child is read as for a flat area chart by CreateTag.
        /// </summary>
        private void AddAttributes(List<ClientOptions> AlsoInPath)
        {
            BlobHeapBuffer BenchMarks = new BlobHeapBuffer();
            AlsoInPath.Add(BenchMarks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "gapDepth")
                        {
                            BenchMarks.OpacitySlider = GetVisualChild();
                        }
                        else
                        {
                            CreateTag(BenchMarks);
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads lineChart: hiLowLines, upDownBars, marker and smooth are handled here and the rest
        /// passes to RightsFor.
        /// </summary>
        private void IsMultiContent(List<ClientOptions> StatusUrl)
        {
            AboutDialog BenchMarks = new AboutDialog();
            StatusUrl.Add(BenchMarks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "hiLowLines": BeginReply(out BenchMarks.RequestPathKey); break;
                            case "upDownBars": ListTest(out BenchMarks.BaseUrl); break;
                            case "marker": BenchMarks.Screen = Throws(); break;
                            case "smooth": BenchMarks.AdditionalArgs = Throws(); break;
                            default: RightsFor(BenchMarks); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads upDownBars: null when empty. gapWidth defaults to 1.5, and upBars and downBars
        /// each yield shape properties.
        /// </summary>
        private void ListTest(out ASomethingDoer InPath)
        {
            InPath = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    InPath = new ASomethingDoer();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "gapWidth": InPath.ProcID = GetVisualChild(); break;
                            case "upBars": OnViewDestroy(out InPath.OBJECT); break;
                            case "downBars": OnViewDestroy(out InPath.FnDo10); break;
                            case "extLst": InPath.WriteMaxKey(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// BeginReply returns a non-null object for an empty upBars or downBars, so an empty
        /// element still counts as present.
        /// </summary>
        private void OnViewDestroy(out TObjectProperties DefaultPoint)
        {
            BeginReply(out DefaultPoint);
        }

        /// <summary>
        /// Reads the children shared by line-family groups; it mirrors CreateTag but fills line
        /// series through GetCoordinates.
        /// </summary>
        private void RightsFor(TypeDefProps DaysExcluded)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "axId": SetAclImpl(ref DaysExcluded.SmallInt); break;
                case "grouping": DaysExcluded.IsGeneric = UpdateKey(); break;
                case "varyColors": DaysExcluded.TabFocus = Throws(); break;
                case "ser": GetCoordinates(ref DaysExcluded.ListParent); break;
                case "dropLines": BeginReply(out DaysExcluded.UserEventType); break;
                default: CreateMenu(DaysExcluded); break;
            }
        }

        /// <summary>
        /// The builder is created on first use and the returned line series is filled by
        /// AnchorDeleted.
        /// </summary>
        private void GetCoordinates(ref SsaFormBuilder<MvxApplication> WebsiteUrl)
        {
            if (WebsiteUrl == null) WebsiteUrl = new SsaFormBuilder<MvxApplication>();
            MvxApplication MultipleEntities = WebsiteUrl.Equality1(new MvxApplication());
            AnchorDeleted(MultipleEntities);
        }

        /// <summary>
        /// Reads a line series: marker, dPt and smooth are handled here, everything else goes to
        /// LeftJoin, so trendlines and error bars are accepted.
        /// </summary>
        private void AnchorDeleted(MvxApplication SpaMassage)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "marker": Clear2(out SpaMassage.Enterprise); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            case "smooth": SpaMassage.Runnable = Throws(); break;
                            default:
                                LeftJoin(SpaMassage);
                                break;
                        }
                    }
                    if (CurrentPosts.Count > 0)
                    {
                        SpaMassage.FForwarder = new GsaslProperty();
                        SpaMassage.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads line3DChart: gapDepth defaults to 1.5 and everything else is read as for a flat
        /// line chart.
        /// </summary>
        private void GetFileSearch(List<ClientOptions> StartTags)
        {
            HomeInput BenchMarks = new HomeInput();
            StartTags.Add(BenchMarks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "gapDepth")
                        {
                            BenchMarks.HeadersIndex = GetVisualChild();
                        }
                        else
                        {
                            RightsFor(BenchMarks);
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads stockChart with its own set of cases: series are read as line series, and grouping
        /// or varyColors fall to CreateMenu, which skips them.
        /// </summary>
        private void AddFieldLayout(List<ClientOptions> ReferenceCount)
        {
            WarningRegions BenchMarks = new WarningRegions();
            ReferenceCount.Add(BenchMarks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "ser": GetCoordinates(ref BenchMarks.FnDo4); break;
                            case "dropLines": BeginReply(out BenchMarks.HttpPortDescr); break;
                            case "hiLowLines": BeginReply(out BenchMarks.NsSymbol); break;
                            case "upDownBars": ListTest(out BenchMarks.RemoveFirst); break;
                            case "axId": SetAclImpl(ref BenchMarks.SmallInt); break;
                            default: CreateMenu(BenchMarks); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads radarChart: radarStyle, varyColors, ser and axId are handled, and anything else
        /// goes to CreateMenu.
        /// </summary>
        private void TryGetValue(List<ClientOptions> PersistIfNull)
        {
            ChainUrlParams Counter12 = new ChainUrlParams();
            PersistIfNull.Add(Counter12);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "radarStyle": Counter12.AllVersions = IsSpacing(); break;
                            case "varyColors": Counter12.Nothing = Throws(); break;
                            case "ser": AppendCookie(ref Counter12.IsRootClass); break;
                            case "axId": SetAclImpl(ref Counter12.SmallInt); break;
                            default: CreateMenu(Counter12); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// standard and any unknown value map to RightPadding; marker maps to Modulus and filled to
        /// PrepareAck.
        /// </summary>
        private MenuButton IsSpacing()
        {
            string SpaMessage = OnProperty.GetAttribute("val");

            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "standard": return MenuButton.RightPadding;
                case "marker": return MenuButton.Modulus;
                case "filled": return MenuButton.PrepareAck;
                default: return MenuButton.RightPadding;
            }
        }

        private void AppendCookie(ref SsaFormBuilder<CStringId> AreSame)
        {
            if (AreSame == null) AreSame = new SsaFormBuilder<CStringId>();
            CStringId Events = AreSame.Equality1(new CStringId());
            TestTimestamp(Events);
        }

        /// <summary>
        /// Reads a radar series. Unknown children go straight to ParsePageRange without LeftJoin,
        /// so trendline and errBars names reach InvokeCallback and are skipped there.
        /// </summary>
        private void TestTimestamp(CStringId AutoCrop)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "marker": Clear2(out AutoCrop.IsFirst); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            default: ParsePageRange(AutoCrop); break;
                        }
                    }
                    if (CurrentPosts.Count > 0)
                    {
                        AutoCrop.FForwarder = new GsaslProperty();
                        AutoCrop.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads scatterChart: scatterStyle, varyColors, ser and axId are handled, and anything
        /// else goes to CreateMenu.
        /// </summary>
        private void GenericEnum(List<ClientOptions> BindingCreator)
        {
            ExceptionJob LogViews = new ExceptionJob();
            BindingCreator.Add(LogViews);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "scatterStyle": LogViews.ResultIndexed = FindTypeMap(); break;
                            case "varyColors": LogViews.HTTOPRIGHT = Throws(); break;
                            case "ser": ReplaceNode(ref LogViews.ArgLocals); break;
                            case "axId": SetAclImpl(ref LogViews.SmallInt); break;
                            default: CreateMenu(LogViews); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// A missing or unknown scatterStyle maps to RootNamespace, the same value as marker.
        /// </summary>
        private MockSmtpClient FindTypeMap()
        {
            string SpaMessage = OnProperty.GetAttribute("val");

            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "none": return MockSmtpClient.NumRefires;
                case "line": return MockSmtpClient.MdPublic;
                case "lineMarker": return MockSmtpClient.Native;
                case "marker": return MockSmtpClient.RootNamespace;
                case "smooth": return MockSmtpClient.ShardRouter;
                case "smoothMarker": return MockSmtpClient.Latch;
                default: return MockSmtpClient.RootNamespace;
            }
        }

        private void ReplaceNode(ref SsaFormBuilder<SharpenEffect> DailyToken)
        {
            if (DailyToken == null) DailyToken = new SsaFormBuilder<SharpenEffect>();
            SharpenEffect NNew = DailyToken.Equality1(new SharpenEffect());
            CheckArguments(NNew);
        }

        /// <summary>
        /// Reads a scatter series: marker, dPt and smooth are handled, and the rest goes through
        /// LeftJoin, so trendlines and error bars are accepted.
        /// </summary>
        private void CheckArguments(SharpenEffect AddressLine)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "marker": Clear2(out AddressLine.PInvokes); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            case "smooth": AddressLine.Starving = Throws(); break;
                            default: LeftJoin(AddressLine); break;
                        }
                    }
                    if (CurrentPosts.Count > 0)
                    {
                        AddressLine.FForwarder = new GsaslProperty();
                        AddressLine.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads pieChart: firstSliceAng is stored as an unclamped int, and everything else goes to
        /// PrepareCache.
        /// </summary>
        private void TypesMatching(List<ClientOptions> TypeOfToken)
        {
            _Entities Mocks = new _Entities();
            TypeOfToken.Add(Mocks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "firstSliceAng")
                        {
                            Mocks.MultipleStatus = EventPublished();
                        }
                        else
                        {
                            PrepareCache(Mocks);
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads the children shared by pie-family groups: varyColors, ser, and anything else
        /// through CreateMenu.
        /// </summary>
        private void PrepareCache(CachedMethods IsBoundary)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "varyColors": IsBoundary.Softness = Throws(); break;
                case "ser": InheritTypes(ref IsBoundary.ResponseFlags); break;
                default: CreateMenu(IsBoundary); break;
            }
        }

        private void InheritTypes(ref SsaFormBuilder<CacheHelpers> CallLocation)
        {
            if (CallLocation == null) CallLocation = new SsaFormBuilder<CacheHelpers>();
            CacheHelpers CType = CallLocation.Equality1(new CacheHelpers());
            GenerateKey(CType);
        }

        /// <summary>
        /// Reads a pie series: explosion is an int, and the rest goes to ParsePageRange without
        /// LeftJoin, so trendline and errBars are skipped.
        /// </summary>
        private void GenerateKey(CacheHelpers RunningSince)
        {

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "explosion": RunningSince.DeclaringClass = EventPublished(); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            default: ParsePageRange(RunningSince); break;
                        }
                    }
                    if (CurrentPosts.Count > 0)
                    {
                        RunningSince.FForwarder = new GsaslProperty();
                        RunningSince.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Pie
        /// </summary>
        private void GetUriString(List<ClientOptions> SourceContext)
        {
            // Every child of a 3D pie group goes to PrepareCache, so firstSliceAng has no special
            // handling here, unlike pieChart and doughnutChart.
            StringLiteral Mocks = new StringLiteral();
            SourceContext.Add(Mocks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        OnProperty.WriteObjectId();
                        PrepareCache(Mocks);
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads doughnutChart: holeSize defaults to 10 / 100 = 0.1 and val 50 gives 0.5;
        /// firstSliceAng is stored unclamped.
        /// </summary>
        private void IsSatisfied(List<ClientOptions> FooValue)
        {
            MockObj Mocks = new MockObj();
            FooValue.Add(Mocks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "firstSliceAng": Mocks.Establised = EventPublished(); break;
                            case "holeSize": Mocks.FlipHorizontal = ExplicitUnsafe(10); break;
                            default: PrepareCache(Mocks); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads barChart: gapWidth defaults to 1.5, overlap is divided by 100 (val -100 gives -1,
        /// no val gives 0), each serLines adds an entry, and the rest goes to AdjustUrlPath.
        /// </summary>
        private void TryFindParent(List<ClientOptions> LockTime)
        {
            UpdateResult TestExpression = new UpdateResult();
            LockTime.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "gapWidth": TestExpression.ThisSym = GetVisualChild(); break;
                            case "overlap": TestExpression.Instantiator = MixinCallError(); break;
                            case "serLines": GetModuleName(TestExpression.OnKey); break;
                            default: AdjustUrlPath(TestExpression); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads the children shared by barChart and bar3DChart: barDir, axId, grouping, varyColors
        /// and ser, then CreateMenu for the rest.
        /// </summary>
        private void AdjustUrlPath(CacheHit BaseAdress)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "barDir": BaseAdress.ThreadKey = DivRem(); break;
                case "axId": SetAclImpl(ref BaseAdress.SmallInt); break;
                case "grouping": BaseAdress.SingleInstance = UpdateKey(); break;
                case "varyColors": BaseAdress.PrevSibling = Throws(); break;
                case "ser": CanInsert(ref BaseAdress.Streaming); break;
                default: CreateMenu(BaseAdress); break;
            }
        }

        /// <summary>
        /// bar maps to Checkpointer; col and any unknown value map to TheRequestData.
        /// </summary>
        private NamedNode DivRem()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "bar": return NamedNode.Checkpointer;
                case "col": return NamedNode.TheRequestData;
                default: return NamedNode.TheRequestData;
            }
        }

        private void CanInsert(ref SsaFormBuilder<MySmtpClient> HasCookies)
        {
            if (HasCookies == null) HasCookies = new SsaFormBuilder<MySmtpClient>();
            MySmtpClient ErrorId = HasCookies.Equality1(new MySmtpClient());
            RemoveTest1(ErrorId);
        }

        /// <summary>
        /// Reads a bar series: invertIfNegative, pictureOptions, dPt and shape are handled, and the
        /// rest goes through LeftJoin.
        /// </summary>
        private void RemoveTest1(MySmtpClient ErrorPrinter)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "invertIfNegative": ErrorPrinter.Emails = Throws(); break;
                            case "pictureOptions": Parens(out ErrorPrinter.DispatchType); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            case "shape": ErrorPrinter.InnerDisp = PrepareCommand(); break;
                            default: LeftJoin(ErrorPrinter); break;
                        }
                    }
                    if (CurrentPosts.Count > 0)
                    {
                        ErrorPrinter.FForwarder = new GsaslProperty();
                        ErrorPrinter.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// A missing or unknown shape maps to Final, the same value as box.
        /// </summary>
        private SpritePackage PrepareCommand()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "cone": return SpritePackage.StateLocked;
                case "coneToMax": return SpritePackage.Consumers;
                case "box": return SpritePackage.Final;
                case "cylinder": return SpritePackage.ExcludeAll;
                case "pyramid": return SpritePackage.ResetUser;
                case "pyramidToMax": return SpritePackage.Tabbed;
                default: return SpritePackage.Final;
            }
        }

        /// <summary>
        /// Each serLines adds what BeginReply returns, keeping document order.
        /// </summary>
        private void GetModuleName(List<TObjectProperties> DotToken)
        {
            TObjectProperties ObjectProps;
            BeginReply(out ObjectProps);
            DotToken.Add(ObjectProps);
        }

        /// <summary>
        /// Reads bar3DChart: gapWidth and gapDepth both default to 1.5, shape is read at group
        /// level, and the rest goes to AdjustUrlPath.
        /// </summary>
        private void FindRoot(List<ClientOptions> CommentUri)
        {
            RefSym TestExpression = new RefSym();
            CommentUri.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "gapWidth": TestExpression.EButton = GetVisualChild(); break;
                            case "gapDepth": TestExpression.Event4 = GetVisualChild(); break;
                            case "shape": TestExpression.MaxHistory = PrepareCommand(); break;
                            default: AdjustUrlPath(TestExpression); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads ofPieChart: gapWidth defaults to 1.5, secondPieSize to 75 / 100 = 0.75, splitPos
        /// is stored as written, and custSplit collects point indices.
        /// </summary>
        private void ComputeOffsets(List<ClientOptions> ReverseOrder)
        {
            XmlBamlElement Counter6 = new XmlBamlElement();
            ReverseOrder.Add(Counter6);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "ofPieType": Counter6.Factories = Pluralize(); break;
                            case "gapWidth": Counter6.IteratorClass = GetVisualChild(); break;
                            case "splitType": Counter6.SspiHandle = LoadLayouts(); break;
                            case "splitPos": Counter6.Initializing = ParseUndefined(); break;
                            case "custSplit": SimpleTest(ref Counter6.Hash2); break;
                            case "secondPieSize": Counter6.OPTIONS = ExplicitUnsafe(75); break;
                            case "serLines": GetModuleName(Counter6.DrawFrame); break;
                            default: PrepareCache(Counter6); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// pie and any unknown value map to KeyFilter; bar maps to LayoutEnglish.
        /// </summary>
        private AtomicInteger Pluralize()
        {
            string SpaMessage = OnProperty.GetAttribute("val");

            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "pie": return AtomicInteger.KeyFilter;
                case "bar": return AtomicInteger.LayoutEnglish;
                default: return AtomicInteger.KeyFilter;
            }
        }

        /// <summary>
        /// auto and any unknown value map to ProjectWrite; the other four names each have their own
        /// value.
        /// </summary>
        private AXmlDocument LoadLayouts()
        {
            string SpaMessage = OnProperty.GetAttribute("val");

            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "auto": return AXmlDocument.ProjectWrite;
                case "cust": return AXmlDocument.ParamId;
                case "percent": return AXmlDocument.Pdbver;
                case "pos": return AXmlDocument.TestMode;
                case "val": return AXmlDocument.Th32ModuleID;
                default: return AXmlDocument.ProjectWrite;
            }
        }

        /// <summary>
        /// Each secondPiePt appends its val through CastNegation, so three of them give an array of
        /// length 3 in document order.
        /// </summary>
        private void SimpleTest(ref long[] DefaultTag)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "secondPiePt")
                        {
                            CastNegation(ref DefaultTag);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads surfaceChart: children go to AddSensor, and band formats gathered there are stored
        /// only when at least one was read.
        /// </summary>
        private void MoreSpecific(List<ClientOptions> DbAccessor)
        {
            PrincipalRoles TestExpression = new PrincipalRoles();
            DbAccessor.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    List<ConsoleLogger> Blocks = new List<ConsoleLogger>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        OnProperty.WriteObjectId();
                        AddSensor(TestExpression, Blocks);
                    }
                    if (Blocks.Count > 0) TestExpression.SendQueue = Blocks.ToArray();
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads the children shared by surface groups: axId, wireframe, ser and bandFmts, then
        /// CreateMenu.
        /// </summary>
        private void AddSensor(SkipAttribute AnimalProperty, List<ConsoleLogger> BaseText)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "axId": SetAclImpl(ref AnimalProperty.SmallInt); break;
                case "wireframe": AnimalProperty.RaiseEventRole = Throws(); break;
                case "ser": TestField(ref AnimalProperty.DefaultGen); break;
                case "bandFmts": MergeTo(BaseText); break;
                default: CreateMenu(AnimalProperty); break;
            }
        }

        private void TestField(ref SsaFormBuilder<InputTarget> VisitorPlugins)
        {
            if (VisitorPlugins == null) VisitorPlugins = new SsaFormBuilder<InputTarget>();
            InputTarget BailItems = VisitorPlugins.Equality1(new InputTarget());
            WriteMembers(BailItems);
        }

        /// <summary>
        /// Every child of a surface series goes to ParsePageRange, so surface series read only the
        /// shared data-source and identity children.
        /// </summary>
        private void WriteMembers(InputTarget ExternalTcpIp)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        OnProperty.WriteObjectId();
                        ParsePageRange(ExternalTcpIp);
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Each bandFmt with content adds one entry; ProjectFields returns null for an empty one,
        /// and that null is not added.
        /// </summary>
        private void MergeTo(List<ConsoleLogger> CorAppDomain2)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "bandFmt")
                        {
                            ConsoleLogger MainModule = null;
                            ProjectFields(out MainModule);
                            if (MainModule != null) CorAppDomain2.Add(MainModule);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        private void ProjectFields(out ConsoleLogger MainModule)
        {
            MainModule = null;
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    MainModule = new ConsoleLogger();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "idx": MainModule.CorBreakpoints = SimpleEdit1(); break;
                            case "spPr": HeaderNameFor(out MainModule.MyRole); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads surface3DChart exactly as MoreSpecific reads surfaceChart, only into a TypeCast.
        /// </summary>
        private void GetRequestNull(List<ClientOptions> AnotherId)
        {
            TypeCast TestExpression = new TypeCast();
            AnotherId.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    List<ConsoleLogger> Blocks = new List<ConsoleLogger>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        OnProperty.WriteObjectId();
                        AddSensor(TestExpression, Blocks);
                    }
                    if (Blocks.Count > 0) TestExpression.SendQueue = Blocks.ToArray();
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads bubbleChart: bubbleScale defaults to 100 / 100 = 1.0 (val 50 gives 0.5), and
        /// sizeRepresents is mapped by SetMode.
        /// </summary>
        private void GetCookieData(List<ClientOptions> FieldOfView)
        {
            BundleConfig Mocks = new BundleConfig();
            FieldOfView.Add(Mocks);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "varyColors": Mocks.TextLine = Throws(); break;
                            case "ser": GetPrefixes(ref Mocks.SetterRole); break;
                            case "bubble3D": Mocks.Attempt2 = Throws(); break;
                            case "bubbleScale": Mocks.Thoroughfare = ExplicitUnsafe(100); break;
                            case "showNegBubbles": Mocks.QuartzSchema = Throws(); break;
                            case "sizeRepresents": Mocks.ExternalHttp = SetMode(); break;
                            case "axId": SetAclImpl(ref Mocks.SmallInt); break;
                            default: CreateMenu(Mocks); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        private void GetPrefixes(ref SsaFormBuilder<ObservedChange> ThreadStack)
        {
            if (ThreadStack == null) ThreadStack = new SsaFormBuilder<ObservedChange>();
            ObservedChange Events = ThreadStack.Equality1(new ObservedChange());
            GetFrameType(Events);
        }

        /// <summary>
        /// Reads a bubble series: bubbleSize is a number source like val, and the rest goes through
        /// LeftJoin.
        /// </summary>
        private void GetFrameType(ObservedChange Millis)
        {
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    List<MergeEntity> CurrentPosts = new List<MergeEntity>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "invertIfNegative": Millis.SuspensionHost = Throws(); break;
                            case "dPt": IsSome(CurrentPosts); break;
                            case "bubbleSize": TestAddressOf(out Millis.ModifierTable); break;
                            case "bubble3D": Millis.Dario = Throws(); break;
                            default: LeftJoin(Millis); break;
                        }
                    }
                    if (CurrentPosts.Count > 0)
                    {
                        Millis.FForwarder = new GsaslProperty();
                        Millis.FForwarder.IsSingleProc = CurrentPosts.ToArray();
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// area and any unknown value map to BoolPrimitive; w maps to ProcessingLag.
        /// </summary>
        private AsExpression SetMode()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "area": return AsExpression.BoolPrimitive;
                case "w": return AsExpression.ProcessingLag;
                default: return AsExpression.BoolPrimitive;
            }
        }

        /// <summary>
        /// Reads valAx: crossBetween, majorUnit, minorUnit and dispUnits are handled here, and the
        /// children all axes share go to GetFileStream.
        /// </summary>
        private void ReadCallback(List<GotoDefault> IsWindows)
        {
            SystemUsers TestExpression = new SystemUsers();
            IsWindows.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "crossBetween": TestExpression.BrokerRaw = GetContentPath(); break;
                            case "majorUnit": TestExpression.RootRole = InsertItemAt(); break;
                            case "minorUnit": TestExpression.CategoryMode = InsertItemAt(); break;
                            case "dispUnits": PointInPolygon(out TestExpression.TakeWhile); break;
                            default: GetFileStream(TestExpression); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// between and any unknown value map to SecExHdlr; midCat maps to ClrEvent.
        /// </summary>
        private OptionContext GetContentPath()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "between": return OptionContext.SecExHdlr;
                case "midCat": return OptionContext.ClrEvent;
                default: return OptionContext.SecExHdlr;
            }
        }

        /// <summary>
        /// Reads dispUnits: custUnit and builtInUnit overwrite each other, so the last one decides.
        /// custUnit pairs UnicodeClass with its value, while builtInUnit stores the mapped unit and
        /// a value of 0.
        /// </summary>
        private void PointInPolygon(out TLookupMatchMode IsDesktopWin32)
        {
            IsDesktopWin32 = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    IsDesktopWin32 = new TLookupMatchMode();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "custUnit":
                                IsDesktopWin32.TaskId = ManyRegSym.UnicodeClass;
                                IsDesktopWin32.RuleBuilder = ParseUndefined();
                                break;
                            case "builtInUnit":
                                IsDesktopWin32.TaskId = OnFileActivity();
                                IsDesktopWin32.RuleBuilder = 0;
                                break;
                            case "dispUnitsLbl": TestSpriting(out IsDesktopWin32.Noconstruct); break;
                            case "extLst": IsDesktopWin32.ArrayUShort(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Maps the nine built-in unit names; anything else maps to UnicodeClass, the same value
        /// custUnit uses.
        /// </summary>
        private ManyRegSym OnFileActivity()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "hundreds": return ManyRegSym.CaptureRaw;
                case "thousands": return ManyRegSym.SizeFactor;
                case "tenThousands": return ManyRegSym.RealTrace;
                case "hundredThousands": return ManyRegSym.InsertionIndex;
                case "millions": return ManyRegSym.MethodFilter;
                case "tenMillions": return ManyRegSym.BuildExecute;
                case "hundredMillions": return ManyRegSym.Workers;
                case "billions": return ManyRegSym.CommandVersion;
                case "trillions": return ManyRegSym.IsHole;
                default: return ManyRegSym.UnicodeClass;
            }
        }

        /// <summary>
        /// Reads dispUnitsLbl: null when empty, otherwise layout, text, shape and text properties
        /// as present.
        /// </summary>
        private void TestSpriting(out CompileContext IsMetaData)
        {
            IsMetaData = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    IsMetaData = new CompileContext();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "layout": Upload(out IsMetaData.IncrementRole); break;
                            case "tx": BuildArc(out IsMetaData.NamespaceStack); break;
                            case "spPr": HeaderNameFor(out IsMetaData.NotFoundValue); break;
                            case "txPr": Test3x1(out IsMetaData.ColumnHandle); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Reads catAx: lblOffset is divided by 100 (val 100 gives 1.0), tick skips are read as
        /// longs, and the rest goes to GetFileStream.
        /// </summary>
        private void CheckObject(List<GotoDefault> AllTasks)
        {
            NewsSkillState TestExpression = new NewsSkillState();
            AllTasks.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "auto": TestExpression.CaretOpacity = Throws(); break;
                            case "lblAlgn": TestExpression.PERCENT = AllTaskGroups(); break;
                            case "lblOffset": TestExpression.NoMessageBody = MixinCallError(); break;
                            case "tickLblSkip": TestExpression.IsReadMode = HeaderMotion(); break;
                            case "tickMarkSkip": TestExpression.SumName = HeaderMotion(); break;
                            case "noMultiLvlLbl": TestExpression.Macros = Throws(); break;
                            default: GetFileStream(TestExpression); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// ctr and any unknown value map to GraphClient; l maps to ReExecuteJob and r to
        /// SetterCache.
        /// </summary>
        private UInt64Enum AllTaskGroups()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "ctr": return UInt64Enum.GraphClient;
                case "l": return UInt64Enum.ReExecuteJob;
                case "r": return UInt64Enum.SetterCache;
                default: return UInt64Enum.GraphClient;
            }
        }

        /// <summary>
        /// Reads dateAx: baseTimeUnit keeps null for an unknown value, while majorTimeUnit and
        /// minorTimeUnit fall back to Days through ConstantAnswer.
        /// </summary>
        private void GetImagePath(List<GotoDefault> InstructFile)
        {
            TimerType TestExpression = new TimerType();
            InstructFile.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "auto": TestExpression.FallbackBinder = Throws(); break;
                            case "lblOffset": TestExpression.RefValue = MixinCallError(); break;
                            case "baseTimeUnit": TestExpression.SumFlushDelay = TestNames(); break;
                            case "majorUnit": TestExpression.AstNamespaces = InsertItemAt(); break;
                            case "majorTimeUnit": TestExpression.ErrorCodeQuery = ConstantAnswer(); break;
                            case "minorUnit": TestExpression.MultiThread = InsertItemAt(); break;
                            case "minorTimeUnit": TestExpression.CheckSum = ConstantAnswer(); break;
                            default: GetFileStream(TestExpression); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        /// <summary>
        /// Unwraps TestNames, so an unknown or missing unit becomes Days, not null.
        /// </summary>
        private TDateUnits ConstantAnswer()
        {
            TDateUnits? TemporalKeywordsList = TestNames();
            return TemporalKeywordsList.HasValue ? TemporalKeywordsList.Value : TDateUnits.Days;
        }

        /// <summary>
        /// days, months and years map to their TDateUnits values, and anything else returns null.
        /// </summary>
        private TDateUnits? TestNames()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "days": return TDateUnits.Days;
                case "months": return TDateUnits.Months;
                case "years": return TDateUnits.Years;
                default: return null;
            }
        }

        /// <summary>
        /// Major and minor units are stored as written, without division.
        /// </summary>
        private double InsertItemAt()
        {
            return ParseUndefined();
        }

        /// <summary>
        /// Reads serAx: only the two tick skip values are specific, and the rest goes to
        /// GetFileStream.
        /// </summary>
        private void Receive(List<GotoDefault> WebSiteName)
        {
            MessageHeader TestExpression = new MessageHeader();
            WebSiteName.Add(TestExpression);

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();

                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "tickLblSkip": TestExpression.MoveChain = HeaderMotion(); break;
                            case "tickMarkSkip": TestExpression.Jabber = HeaderMotion(); break;
                            default: GetFileStream(TestExpression); break;
                        }
                    }
                }
            }
            else OnProperty.BindSingle();
        }

        private long HeaderMotion()
        {
            return SimpleEdit1();
        }

        /// <summary>
        /// Reads the children every axis type shares. Gridlines go through BeginReply, so an empty
        /// majorGridlines still gives a non-null object. crosses and crossesAt write the same two
        /// fields, and whichever comes last decides.
        /// </summary>
        private void GetFileStream(GotoDefault FciEnergy)
        {
            switch (OnProperty.WriteObjectId())
            {
                case "axId": FciEnergy.MdFamily = SimpleEdit1(); break;
                case "scaling": GetPrecision(out FciEnergy.IsSending); break;
                case "delete": FciEnergy.TimeoutTimer = Throws(); break;
                case "axPos": FciEnergy.UShort = TestIsPixel(); break;
                case "majorGridlines": BeginReply(out FciEnergy.Isconst); break;
                case "minorGridlines": BeginReply(out FciEnergy.Attempt); break;
                case "title": AddRoute(out FciEnergy.TextProperty); break;
                case "numFmt": GetTypeId(out FciEnergy.FakeDnsEnv); break;
                case "majorTickMark": FciEnergy.Device = IsTableChain(); break;
                case "minorTickMark": FciEnergy.Adaptor = IsTableChain(); break;
                case "tickLblPos": FciEnergy.GenDelimeters = PushEach(); break;
                case "spPr": HeaderNameFor(out FciEnergy.TxtUsername); break;
                case "txPr": Test3x1(out FciEnergy.ErrorSource); break;
                case "crossAx": FciEnergy.DataGrid = SimpleEdit1(); break;
                case "crosses":
                    // crosses stores the mapped mode and resets the crossing value to 0.
                    FciEnergy.InvalidSecond = BlobEquals();
                    FciEnergy.FieldRVAs = 0;
                    break;
                case "crossesAt":
                    // crossesAt stores FloatingWindow as the mode and the crossing value as
                    // written.
                    FciEnergy.InvalidSecond = MemberMapBase.FloatingWindow;
                    FciEnergy.FieldRVAs = ParseUndefined();
                    break;
                case "extLst": FciEnergy.TrickyCast1(new WhereChildA(OnProperty)); break;
                default: OnProperty.KeyToKeyInput(); break;
            }
        }

        /// <summary>
        /// Reads scaling: null when empty. logBase, max and min are stored as written, and
        /// orientation is mapped by SetTabLabel.
        /// </summary>
        private void GetPrecision(out XXHashUnsafe MethodInfos)
        {
            MethodInfos = null;
            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    MethodInfos = new XXHashUnsafe();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "logBase": MethodInfos.Callvirt = ParseUndefined(); break;
                            case "orientation": MethodInfos.UriPriority = SetTabLabel(); break;
                            case "max": MethodInfos.EventKind = ParseUndefined(); break;
                            case "min": MethodInfos.CompilerType = ParseUndefined(); break;
                            case "extLst": MethodInfos.ClearOptions(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }

                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// maxMin maps to FirstLeft; minMax and any unknown value map to SourceSpec.
        /// </summary>
        private RedEyeRemove SetTabLabel()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "maxMin": return RedEyeRemove.FirstLeft;
                case "minMax": return RedEyeRemove.SourceSpec;
                default: return RedEyeRemove.SourceSpec;
            }
        }

        /// <summary>
        /// l and any unknown value map to WriteRes; b, r and t have their own values.
        /// </summary>
        private TimeAuto TestIsPixel()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "b": return TimeAuto.AssignSym;
                case "l": return TimeAuto.WriteRes;
                case "r": return TimeAuto.StringTable;
                case "t": return TimeAuto.VisualColors;
                default: return TimeAuto.WriteRes;
            }
        }

        /// <summary>
        /// Reads elements whose only content is spPr, such as gridlines, drop lines and up/down
        /// bars. An empty element yields a new empty object, so its presence is recorded. An
        /// element with content yields null unless it holds an spPr, and when several spPr appear
        /// the last wins.
        /// </summary>
        private void BeginReply(out TObjectProperties MoreOptions)
        {
            MoreOptions = null;
            if (OnProperty.Values3)
            {
                MoreOptions = new TObjectProperties();
                OnProperty.BindSingle();
            }
            else
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        if (OnProperty.WriteObjectId() == "spPr")
                        {
                            MoreOptions = null;
                            HeaderNameFor(out MoreOptions);
                        }
                        else
                        {
                            OnProperty.KeyToKeyInput();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// cross and any unknown value map to Cross; in, none and out have their own values.
        /// </summary>
        private TTickType IsTableChain()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "cross": return TTickType.Cross;
                case "in": return TTickType.Inside;
                case "none": return TTickType.None;
                case "out": return TTickType.Outside;
                default: return TTickType.Cross;
            }
        }

        /// <summary>
        /// nextTo and any unknown value map to NextToAxis; high, low and none have their own
        /// values.
        /// </summary>
        private TAxisLabelPosition PushEach()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "high": return TAxisLabelPosition.HighEnd;
                case "low": return TAxisLabelPosition.LowEnd;
                case "nextTo": return TAxisLabelPosition.NextToAxis;
                case "none": return TAxisLabelPosition.None;
                default: return TAxisLabelPosition.NextToAxis;
            }
        }

        /// <summary>
        /// autoZero, max and min have their own values; any other or missing value maps to
        /// MaxBlobSize, which none of the three names use.
        /// </summary>
        private MemberMapBase BlobEquals()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "autoZero": return MemberMapBase.Mottos;
                case "max": return MemberMapBase.QueueLock;
                case "min": return MemberMapBase.CurrentHi;
                default: return MemberMapBase.MaxBlobSize;
            }
        }

        /// <summary>
        /// Reads dTable: null when empty. The four border and key flags are true when their val is
        /// missing.
        /// </summary>
        private void AddService(out ValidateResult BlogDate)
        {
            BlogDate = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    BlogDate = new ValidateResult();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "showHorzBorder": BlogDate.DataFromFake2 = Throws(); break;
                            case "showVertBorder": BlogDate.Framer = Throws(); break;
                            case "showOutline": BlogDate.TextWithId = Throws(); break;
                            case "showKeys": BlogDate.Colorizer = Throws(); break;
                            case "spPr": HeaderNameFor(out BlogDate.LastToken); break;
                            case "txPr": Test3x1(out BlogDate.STXBUFFER); break;
                            case "extLst": BlogDate.UpdateRecord(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Reads legend: null when empty. Entries are collected in document order and stored only
        /// when at least one was read.
        /// </summary>
        private void TestRawValues(out DatabaseRunner IsCollapsed)
        {
            IsCollapsed = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    IsCollapsed = new DatabaseRunner();
                    List<OpCodeNames> NNew = new List<OpCodeNames>();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "legendPos": IsCollapsed.IsDBNullMethod = WithConversion(); break;
                            case "legendEntry": ThenContains(NNew); break;
                            case "layout": Upload(out IsCollapsed.Signed); break;
                            case "overlay": IsCollapsed.DrainSessions = Throws(); break;
                            case "spPr": HeaderNameFor(out IsCollapsed.FeedUrl); break;
                            case "txPr": Test3x1(out IsCollapsed.CodeEditor); break;
                            case "extLst": IsCollapsed.MakeReference(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                    if (NNew.Count > 0) IsCollapsed.Unescaped = NNew.ToArray();
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// Whatever LocalTimeTest returns is added, in document order.
        /// </summary>
        private void ThenContains(List<OpCodeNames> HasBeenSeeked)
        {
            OpCodeNames NPut11;
            LocalTimeTest(out NPut11);
            HasBeenSeeked.Add(NPut11);
        }

        /// <summary>
        /// b, tr, l, r and t map to their positions; any other or missing value maps to Right.
        /// </summary>
        private TChartLegendPos WithConversion()
        {
            string SpaMessage = OnProperty.GetAttribute("val");
            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "b": return TChartLegendPos.Bottom;
                case "tr": return TChartLegendPos.Corner;
                case "l": return TChartLegendPos.Left;
                case "r": return TChartLegendPos.Right;
                case "t": return TChartLegendPos.Top;
                default: return TChartLegendPos.Right;
            }
        }

        /// <summary>
        /// Reads legendEntry: null when empty. idx is a long, delete a flag, and txPr is written
        /// into the nested FakeDnsDescr.LastStage.
        /// </summary>
        private void LocalTimeTest(out OpCodeNames ProvenancePath)
        {
            ProvenancePath = null;

            if (!OnProperty.Values3)
            {
                string AddDbDelegate = OnProperty.JoinKeywordFor();
                if (OnProperty.BindSingle())
                {
                    ProvenancePath = new OpCodeNames();
                    while (!OnProperty.TestTwoClauses(AddDbDelegate))
                    {
                        switch (OnProperty.WriteObjectId())
                        {
                            case "idx": ProvenancePath.WhiteSpace = SimpleEdit1(); break;
                            case "delete": ProvenancePath.IsParameter = Throws(); break;
                            case "txPr":
                                Test3x1(out ProvenancePath.FakeDnsDescr.LastStage);
                                break;
                            case "extLst": ProvenancePath.AllChars1(new WhereChildA(OnProperty)); break;
                            default: OnProperty.KeyToKeyInput(); break;
                        }
                    }
                }
            }
            else
            {
                OnProperty.BindSingle();
            }
        }

        /// <summary>
        /// span maps to Interpolated and gap to NotPlotted; zero and any unknown or missing value
        /// map to Zero.
        /// </summary>
        private TPlotEmptyCells WithDialect()
        {
            string SpaMessage = OnProperty.GetAttribute("val");

            OnProperty.PassThruArray();
            switch (SpaMessage)
            {
                case "span": return TPlotEmptyCells.Interpolated;
                case "gap": return TPlotEmptyCells.NotPlotted;
                case "zero": return TPlotEmptyCells.Zero;
                default: return TPlotEmptyCells.Zero;
            }
        }
        #endregion
    }
}
