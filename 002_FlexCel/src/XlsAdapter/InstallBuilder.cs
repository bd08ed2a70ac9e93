/*
 * Takes decoded values one call at a time and stores each one into the ExcelFile model.
 * Sheet-level values go into the KeyUtil held in TheRequestData, book-level ones into
 * IdleWaitTime, and a few into OAKLEY768. FnDo9 holds scratch state that links calls together.
 * OutKeywordRole, once set by AppendCookies, sends many setters to it instead of TheRequestData's
 * own targets until UIntPrecision clears it, and RcMonitor, Chain, SetKW, HashCodeMethod and
 * Invariant must be set by earlier calls before later ones can use them. IsCLSCompliant and
 * GetXPos push and pop TheRequestData together with FnDo9, so a nested target starts with fresh
 * scratch state and the outer one resumes as it was. Many methods check whether the target is an
 * ExitKind and otherwise fall back to a list through BuildModules or ShowView, while Trace's
 * Relations, WriteRecord and FoldingSection pick branches elsewhere.
 */
using System.Collections.Generic;
using FlexCel.Core;




namespace FlexCel.XlsAdapter
{
    #nullable disable
    /// <summary>
    /// One instance carries mutable state across calls, so calls must arrive in reading order;
    /// methods that depend on earlier calls throw ErrExcelInvalid or ErrInvalidCF when that state
    /// is missing.
    /// </summary>
    internal class InstallBuilder
    {
        /// <summary>
        /// Current sheet-level target, replaced by IsCLSCompliant and restored by GetXPos; most
        /// methods dereference it without a null check.
        /// </summary>
        [FlexCel.Core.Borrower] private KeyUtil TheRequestData;
        /// <summary>
        /// Kept in step with TheRequestData after each push or pop by reading
        /// TheRequestData?.ValueDocument, so it becomes null when the new target is null.
        /// </summary>
        [FlexCel.Core.Borrower] private ChildPrivate Extractor;
        /// <summary>
        /// Outer targets saved while a nested one is active; each IsCLSCompliant pushes one and
        /// each GetXPos pops one, so the calls must pair up or Pop throws InvalidOperationException
        /// on an empty stack.
        /// </summary>
        private readonly Stack<KeyUtil> SectTarget = new Stack<KeyUtil>(); 

        /// <summary>
        /// Book-level target, fixed for the builder's life; LastError and SaveToMemory reach the
        /// ExcelFile itself through its ParentSpaceId.
        /// </summary>
        [FlexCel.Core.Borrower] private readonly TCustomTableStyleData IdleWaitTime;
        /// <summary>
        /// Passed into many model calls; its Relations, WriteRecord and FoldingSection values also
        /// choose branches in this class.
        /// </summary>
        [FlexCel.Core.Borrower] private readonly DestValue Trace;
        /// <summary>
        /// Written only by CastFromString and WrappedLines.
        /// </summary>
        [FlexCel.Core.Borrower] internal TXlsxBandFormat OAKLEY768;
        
        /// <summary>
        /// Holds the FnDo9 of each outer target, pushed and popped in step with SectTarget.
        /// </summary>
        private readonly Stack<CrazyEncoder> AutoSelect = new Stack<CrazyEncoder>(); 
        /// <summary>
        /// Scratch state for the current target only; IsCLSCompliant swaps in a new instance, so
        /// values set here never carry into a nested target.
        /// </summary>
        private CrazyEncoder FnDo9;

        /// <summary>
        /// Extractor is taken as given here, whereas IsCLSCompliant and GetXPos derive it from the
        /// target's ValueDocument.
        /// </summary>
        public InstallBuilder(KeyUtil OriginalString, ChildPrivate RestCMD, TCustomTableStyleData InfoLink, DestValue CopyState, TXlsxBandFormat RootUsingScope)
        {
            TheRequestData = OriginalString;
            Extractor = RestCMD;
            IdleWaitTime = InfoLink;
            Trace = CopyState;
            OAKLEY768 = RootUsingScope;
            FnDo9 = new CrazyEncoder();
        }
        public void TranslateFlag(ATransientMap TodayLower)
        {
            // The last flag is true only when the target's ModuleCompiled is TSheetType.Chart;
            // CreateGet passes the same arguments but goes through LoadFileSymbol instead of
            // OutputEncoding.
            TheRequestData.OutputEncoding.LogOnAsync(Trace, TheRequestData.Lookup95, TodayLower, TheRequestData.ModuleCompiled == TSheetType.Chart);
        }

        internal void PathFor(byte[] MenuBar)
        {
            // While AppendCookies has set OutKeywordRole, the value goes to its FirstEventId;
            // otherwise it goes to TheRequestData.UndoGroup. RegisterFile and the byte-array
            // setters further down use the same switch.
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.Critical.SetAllHeaders(ModuleReader.CreateForm(MenuBar));
            else
                TheRequestData.UndoGroup.Critical.SetAllHeaders(ModuleReader.CreateForm(MenuBar));
        }

        internal void RegisterFile(byte[] FilePattern)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.Critical.SetAllFooters(ModuleReader.CreateForm(FilePattern));
            else
                TheRequestData.UndoGroup.Critical.SetAllFooters(ModuleReader.CreateForm(FilePattern));
        }

        internal void WrapResult(byte[] ExitFlag)
        {
            // GroupEndsWith both decodes the bytes and picks the destination ps; when it yields no
            // destination, the decoded values are not stored.
            AMB_ModeConsts.GroupEndsWith(ExitFlag, TheRequestData, out THeaderAndFooter hf, out LoggerImpl ps);
            if (ps == null) return;
            // Eight members are copied one by one onto the existing Critical object, so any member
            // not listed here keeps its value.
            ps.Critical.EvenHeader = hf.EvenHeader;
            ps.Critical.EvenFooter = hf.EvenFooter;
            ps.Critical.FirstHeader = hf.FirstHeader;
            ps.Critical.FirstFooter = hf.FirstFooter;
            ps.Critical.DiffEvenPages = hf.DiffEvenPages;
            ps.Critical.DiffFirstPage = hf.DiffFirstPage;
            ps.Critical.AlignMargins = hf.AlignMargins;
            ps.Critical.ScaleWithDoc = hf.ScaleWithDoc;
        }

        internal void LastError(GsaslContext TokenValidator)
        {
            // LastError and SaveToMemory both pass false as the last argument to PopAllColors;
            // they differ only in using FloatRect or FauxResultPath.
            ExcelFile xls = IdleWaitTime.ParentSpaceId;
            IdleWaitTime.FloatRect.PopAllColors(xls, Trace, TokenValidator, false);
        }

        internal void TestSerialize2()
        {
            IdleWaitTime.RootUrl = true;
        }

        internal void Uncache(TypeRefProps DayData, DatabaseSchema NormalizedUri)
        {
            // The value is wrapped with the record's CneHasValue and AssyGen and stored at
            // OrderedKeys through Extractor. Array2 and RenderString build their value differently
            // but store it the same way.
            Extractor.MapIdMember(new ComLogManager(DayData.CneHasValue, DayData.AssyGen, NormalizedUri), DayData.OrderedKeys, Trace.FoldingSection);
        }

        internal void GetIsEnabled(TypeRefProps FirstExtent, MessagePart Association)
        {
            Extractor.PrimitiveInt(Association, FirstExtent, Trace.FoldingSection);
        }

        internal void WriteOutput(TypeRefProps Conferences, ScopeVariable TypeFormat)
        {
            // The RcMonitor set here is what ToStatement, BuildMetadata, CanAccess and
            // HighlightUpTo require; without an earlier WriteOutput for this target they throw
            // ErrExcelInvalid.
            FnDo9.RcMonitor = TypeFormat;
            FnDo9.RemovedText = Conferences.OrderedKeys;
            // Looks up blockId in TheString2, where ToStatement stores its entries; when an entry
            // is found, its EventId1 is applied to TypeFormat before the value is stored.
            if (TypeFormat.Close2(out ulong blockId))
            {
                if (FnDo9.TheString2.DecompileType(blockId, out SubSubSubDest b))
                {
                    TypeFormat.TryGetUser(b.EventId1, TypeFormat.Virtual, Trace.Formats);
                }
            }

            // For a Relations value of 33, 545 or 566, Trace.DoCommute(false) runs before the
            // value is stored; any other value skips it.
            switch (Trace.EmptyRopeNode.Relations)
            {
                case 33:
                case 545:
                case 566:
                    Trace.DoCommute(false);
                    break;
            }

            // Storing goes through Uncache, so the value lands in Extractor at
            // Conferences.OrderedKeys with Trace.FoldingSection.
            Uncache(Conferences, TypeFormat);
        }

        internal void ToStatement(TypeRefProps CursorPosition, byte[] Inches)
        {
            if (FnDo9.RcMonitor == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //Shoudn't happen
            if (!FnDo9.RcMonitor.Close2(out ulong blockId)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //Panic button.

            SubSubSubDest a = new SubSubSubDest(Trace.Emit3Data, blockId, Inches, 10, ChildDto.GetAndSet(Inches, 8), TheRequestData.Lookup95.Pack1);
            FnDo9.TheString2.AfterMap(a);

            FnDo9.RcMonitor.TryGetUser(a.EventId1, CursorPosition.OrderedKeys, Trace.Formats);
        }

        internal void CreateGet(HmacSha WindowCommands)
        {
            TheRequestData.LoadFileSymbol.LogOnAsync(Trace, TheRequestData.Lookup95, WindowCommands, TheRequestData.ModuleCompiled == TSheetType.Chart);
        }

        internal void SaveToMemory(EnumerableShim LastLineNumber)
        {
            ExcelFile xls = IdleWaitTime.ParentSpaceId;
            IdleWaitTime.FauxResultPath.PopAllColors(xls, Trace, LastLineNumber, false);
        }

        internal void TestOut(TypeRefProps AllTasks, RunProjections Sprites)
        {
            // Unlike Uncache, the second ComLogManager argument is fixed at 0 and the value goes
            // to the target's CchBuffer rather than to Extractor.
            TheRequestData.CchBuffer.TestOfTypeD(new ComLogManager(AllTasks.CneHasValue, 0, Sprites), AllTasks.OrderedKeys);
        }

        internal void RepeatMagic(RoundFixture CompletedTask)
        {
            TheRequestData.Prepare3 = CompletedTask;
        }
        internal void VerifyMatches(MvxAppStart FalseStatement)
        {
            Trace.IsAvailable.InfoFormat(FalseStatement);
        }

        internal void WriteMemory(CV_special2 FieldHandle)
        {
            IdleWaitTime.TrimTo.EndingWith(FieldHandle);
        }

        internal void PutBlock(Shortcut HRefType)
        {
            IdleWaitTime.LineTrackers = HRefType;
        }

        internal void WriteRowCount(Shortcut Invoker)
        {
            TheRequestData.InternalSet = Invoker;
        }

        internal void TestAccess(FakeViewEngine Usings)
        {
            IdleWaitTime.InstanceSeed = Usings;
        }

        internal void NodeAt(ErrorPipeline PreviousLevel)
        {
            TheRequestData.GreaterEqual = PreviousLevel;
        }

        internal void BuildMetadata(DelayedEvents TotalAmount)
        {
            if (FnDo9.RcMonitor == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //Shoudn't happen.
            FnDo9.RcMonitor.PolicyUrl = TotalAmount;
        }

        internal void CanAccess(TypeRefProps ChunkHeader, BaseTableQuery OptionOne)
        {
            if (FnDo9.RcMonitor == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //Shoudn't happen.
            FnDo9.RcMonitor.MD5BigDataTest(OptionOne.RecordedLog());
        }

        internal void SetVisualLines(TheBuildMethod AppliesTo)
        {
            // GoodXri picks the list: HandlerStart.NotFound while it is true, ModelValidator
            // otherwise.
            if (IdleWaitTime.GoodXri) IdleWaitTime.HandlerStart.NotFound.PushMode(AppliesTo);
            else IdleWaitTime.ModelValidator.PushMode(AppliesTo);
        }

        internal void GetReport(ListLayoutAuto XamlSource)
        {
            // GoodXri is turned on before storing, so this value and every SetVisualLines value
            // after it go to HandlerStart.NotFound until PlusTest.
            IdleWaitTime.GoodXri = true;
            SetVisualLines(XamlSource);
        }

        internal void PlusTest(FileInput Stylesheet)
        {
            // PlusTest stores first and clears afterwards, so its own value still goes to
            // HandlerStart.NotFound. For example, GetReport(a), SetVisualLines(b), PlusTest(c)
            // sends a, b and c all there, and the next SetVisualLines goes to ModelValidator.
            SetVisualLines(Stylesheet);
            IdleWaitTime.GoodXri = false;
        }

        internal void Repeat(GeoNearHit FileID)
        {
            IdleWaitTime.EmptyMember.CreateIsFalse(FileID);
        }

        internal void CastFromString(AboutEndpoint WithHeader)
        {
            // GroupSelection keeps every value passed in, whereas WrappedLines overwrites two
            // single fields on the same object.
            OAKLEY768.GroupSelection.Add(WithHeader);
        }

        internal void WrappedLines(BarDto IsPointer)
        {
            OAKLEY768.UuidLegacy = IsPointer.OutputValues;
            OAKLEY768.MovableRange = IsPointer.IncludeLinks;
        }

        internal void IsPartialOnly(ContainerDto NextRowKey)
        {
            IdleWaitTime.TypesEmitted = NextRowKey;
        }

        internal void Publish(HtmlHelpers SubTenantName)
        {
            IdleWaitTime.Value4.PushMode(SubTenantName);
        }

        internal void AddSupportedIn(MyControl DotLocation)
        {
            // AddSupportedIn, AlterRoute and LanguageParse all append to the same GrocerySynonym
            // list, so their entries appear in call order.
            IdleWaitTime.GrocerySynonym.PushMode(DotLocation);
        }

        internal void AlterRoute(RoleAssignment Chosen)
        {
            IdleWaitTime.GrocerySynonym.PushMode(Chosen);
        }

        internal void LanguageParse(IconBarManager LogOnType)
        {
            IdleWaitTime.GrocerySynonym.PushMode(LogOnType);
        }

        internal void AppDomainTypes(DockGroup MainWindowBusy)
        {
            IdleWaitTime.Counter7.PushMode(MainWindowBusy);
        }

        internal void GetComment(FieldGatherer InferenceScore)
        {
            IdleWaitTime.ObjectIdValue.WriteTask(InferenceScore);
        }

        internal void AlterUrl(TextEventArgs NullableDate)
        {
            IdleWaitTime.NormMultipler = NullableDate;
        }

        internal void AllWord(TextEventArgs RequiresAmount)
        {
            // AlterUrl keeps the same kind of value on IdleWaitTime, while this method keeps it
            // per target. For a target that is not an ExitKind, Trace.WriteRecord() decides
            // between the JobTitle list and the single NormMultipler slot on Lookup95.
            if (TheRequestData is ExitKind sheet) sheet.SignalReset = RequiresAmount;
            else if (Trace.WriteRecord()) BuildModules(RequiresAmount);
            else TheRequestData.Lookup95.NormMultipler = RequiresAmount;
        }

        /// <summary>
        /// Shared fallback for many values that have a dedicated field only on ExitKind targets:
        /// when the target is not an ExitKind, they are appended to JobTitle.
        /// </summary>
        internal void BuildModules(TheBuildMethod CountChanging)
        {
            TheRequestData.JobTitle.PushMode(CountChanging);
        }

        internal void SmartParse(TextEngine MisfireTime)
        {
            IdleWaitTime.MainAssembly = MisfireTime;
        }

        internal void CreateElement(TextEngine TimeAcquiring)
        {
            if (TheRequestData is ExitKind sheet) sheet.OutputMode = TimeAcquiring;
            else BuildModules(TimeAcquiring);
        }

        internal void CaptureCookies(FakeContext HttpPort)
        {
            if (TheRequestData is ExitKind sheet) sheet.MasterKey = HttpPort;
            else BuildModules(HttpPort);
        }

        internal void DidTagsChange(AzureADClaims UsingToken)
        {
            IdleWaitTime.MarginSize.PushMode(UsingToken);
        }
        internal void CreateTestPlan(GuidList SubtypeId)
        {
            IdleWaitTime.MarginSize.TranslatedAdd(SubtypeId);
        }

        internal void BubbleClicked()
        {
            // Does nothing until VisitParameter or CreateJObject has created Chain for this
            // target.
            if (FnDo9.Chain != null) FnDo9.Chain.TestLength7(IdleWaitTime.ObjectIdValue, IdleWaitTime.Value4);
        }

        internal void Array2(TypeRefProps LBraceToken, PushOperation RequestCodec)
        {
            // Histogram.CachedValue is passed by ref, so the resolving call can update that shared
            // field between calls; RenderString uses the same field.
            TemplateFile l = Trace.IsAvailable.WriteMeta(Logger.SetSparse(RequestCodec.MoveOffsetTo(TheRequestData.ValueDocument, ref Histogram.CachedValue)), null);
            Extractor.MapIdMember(new ComLogManager(LBraceToken.CneHasValue, LBraceToken.AssyGen, l), LBraceToken.OrderedKeys, Trace.FoldingSection);
        }

        internal void RenderString(TypeRefProps DaysExcluded, MemberInfoDto AddAnnotations)
        {
            // The resolved value must be a TRichString, or the cast throws InvalidCastException.
            TemplateFile l = Trace.IsAvailable.LayerPop((TRichString)AddAnnotations.MoveOffsetTo(TheRequestData.ValueDocument, ref Histogram.CachedValue), Trace.YubicoButton);
            Extractor.MapIdMember(new ComLogManager(DaysExcluded.CneHasValue, DaysExcluded.AssyGen, l), DaysExcluded.OrderedKeys, Trace.FoldingSection);
        }

        internal void DoRotate(TypeRefProps MapPath, HeightTreeNode NodeView)
        {
            // Runs only when Trace.FoldingSection is null, while Uncache, GetIsEnabled, Array2 and
            // RenderString pass FoldingSection on instead.
            if (Trace.FoldingSection == null)
                TheRequestData.ValueDocument.ComputeSum(MapPath.OrderedKeys, NodeView);
        }

        internal void GetFormToken(ResolvedEvent StateReason)
        {
            IdleWaitTime.NewLineType.PushMode(StateReason);
        }

        internal void ToStartup(SystemMessage OhlohUser)
        {
            IdleWaitTime.NewLineType.RenderRect(OhlohUser);
        }

        internal void ToSlaveOk(AssocFn FormsService)
        {
            FormsService.LeftShift(FormsService, TheRequestData.Pdbver2); 
        }

        internal void VisitParameter(ProfilingLevel SpaRoom8)
        {
            // Chain is created on first use and then reused for the rest of this target; a nested
            // target gets its own through its fresh FnDo9.
            if (FnDo9.Chain == null)
                FnDo9.Chain = new ScriptState(TheRequestData.SButton, IdleWaitTime);
            FnDo9.Chain.NotReachable(SpaRoom8);
        }

        internal void GetLanguage(MethodData EventMinute, OutlineEffect SubProp, MvxBinding Afternoon, StatusForDto LengthInMeters)
        {
            // GetLanguage and Log4JXmlTest never create Chain; they need an earlier VisitParameter
            // or CreateJObject in this target and throw ErrInvalidCF otherwise.
            if (FnDo9.Chain == null)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
            FnDo9.Chain.BindInvoke(EventMinute, SubProp, Afternoon, LengthInMeters);
        }

        internal void Log4JXmlTest(ActionJackson RemoveDevices, OutlineEffect Sensitive, MvxBinding SampleSize, StatusForDto VimHost)
        {
            if (FnDo9.Chain == null)
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
            FnDo9.Chain.WriteStringTo(RemoveDevices, Sensitive, SampleSize, VimHost);
        }

        internal void CreateJObject(AssetBase CtorParams, StatusForDto AddedItems)
        {
            if (FnDo9.Chain == null)
                FnDo9.Chain = new ScriptState(TheRequestData.SButton, IdleWaitTime);
            FnDo9.Chain.TestQuartz558(CtorParams, true, AddedItems);
        }

        internal void ComputeWidth(TcpMessage Invoked)
        {
            TheRequestData.ChunkIndex.AddArrayToSelf(Invoked);
        }

        internal void CreateCodeWiki(MyAsyncTarget DbAccessor)
        {
            TheRequestData.ChunkIndex[TheRequestData.ChunkIndex.Test3655(new WithClause())].EnqueueMessage(Trace, DbAccessor);
        }

        internal void EndOfWord4(EventField IdHack)
        {
            // SetKW keeps this object so that DoEvents can later attach an OPTIONS value to it.
            FnDo9.SetKW = IdHack;
            TheRequestData.EndElement.OnEnter2(IdHack);
        }

        internal void TransformName(byte[] WorkerThreads)
        {
            TheRequestData.MiniWeb.Polygons = VBDemo.GetFdgRules(WorkerThreads);
        }

        internal void AreaUrl(byte[] QBitCount)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.FromParameter = Service1.RenderOneToOne(QBitCount);
            else
                TheRequestData.UndoGroup.FromParameter = Service1.RenderOneToOne(QBitCount);
        }

        internal void ConvertToType(byte[] Issuer)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.Modifications = Service1.RenderOneToOne(Issuer);
            else
                TheRequestData.UndoGroup.Modifications = Service1.RenderOneToOne(Issuer);
        }

        internal void TestDouble(byte[] Birthday)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.OrderViewModel = Service1.RenderOneToOne(Birthday);
            else
                TheRequestData.UndoGroup.OrderViewModel = Service1.RenderOneToOne(Birthday);
        }


        internal void GetLastLine2(byte[] TestStreamName)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.BsonValue = Service1.RenderOneToOne(TestStreamName);
            else
                TheRequestData.UndoGroup.BsonValue = Service1.RenderOneToOne(TestStreamName);
        }
        /// <summary>
        /// Here the value is stored as given rather than decoded from bytes, but the OutKeywordRole
        /// switch still applies.
        /// </summary>
        internal void InitKeyAsync(ManualQueue DefaultWidth)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.TimeoutOffset = DefaultWidth;
            else
                TheRequestData.UndoGroup.TimeoutOffset = DefaultWidth;
        }

        internal void AddSpace(BsonSymbol TestUtterances)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.Stopping = TestUtterances;
            else
                TheRequestData.UndoGroup.Stopping = TestUtterances;
        }

        internal void TestCode(byte[] WaitingForLock)
        {
            TheRequestData.MiniWeb.InnerPal = VBDemo.GetFdgRules(WaitingForLock);
        }

        internal void SetCurrent(byte[] Splorg)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.AcceptRanges = VBDemo.GetFdgRules(Splorg);
            else
                TheRequestData.UndoGroup.AcceptRanges = VBDemo.GetFdgRules(Splorg);
        }

        internal void GetStaticName(byte[] TextViewState)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.LoRange = VBDemo.GetFdgRules(TextViewState);
            else
                TheRequestData.UndoGroup.LoRange = VBDemo.GetFdgRules(TextViewState);
        }

        internal void RouteInputFor(byte[] HalfAnHour)
        {
            StdAdoDelegate checkbox = GenericArg.Escape1(HalfAnHour);
            TheRequestData.MiniWeb.AllowDocking = checkbox;
            if (checkbox.KeyboardId)
            {
                // When the decoded value's KeyboardId is set, PolyType and FileSize on
                // EntityTooLarge are both turned off; otherwise they keep their values.
                TheRequestData.EntityTooLarge.PolyType = false;
                TheRequestData.EntityTooLarge.FileSize = false;
            }
        }

        internal void GetImagePath(byte[] ModelResult)
        {
            // Goes to OutKeywordRole.LineRange while the redirect is active, else to
            // MonthMap.Minimize; AssignNoValue uses the same switch.
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.LineRange.TraceLevel = AbstractMargin.AsLinked(ModelResult);
            else
                TheRequestData.MonthMap.Minimize.TraceLevel = AbstractMargin.AsLinked(ModelResult);
        }

        internal void AssignNoValue(StringEmitter ExceptionCode)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.LineRange.LowerCase.PushMode(ExceptionCode);
            else
                TheRequestData.MonthMap.Minimize.LowerCase.PushMode(ExceptionCode);
        }

        internal void TestIsEmpty(TcpConnection StrokeShape)
        {
            // With Duration set, the value goes to the object that ProcessNext finds for
            // MatchCaseText, but only if that object is a DebugModeFlag; any other result stores
            // nothing. Without Duration, the value goes to TypeDict.
            if (StrokeShape.Duration)
            {
                if (TheRequestData.ProcessNext(StrokeShape.MatchCaseText) is DebugModeFlag d) d.LowerCase.PushMode(StrokeShape);
            }
            else TheRequestData.TypeDict.PushMode(StrokeShape);
        }

        internal void AppendHeader(ControllerBase MyCookie)
        {
            IdleWaitTime.MessageCount.GetCorlib(MyCookie);
        }

        internal void GetAllMessages(AbstractType Processes)
        {
            IdleWaitTime.MessageCount.FindName(Processes);
        }

        internal void ModeKindTest(GeoNearOptions ExplainEndKey)
        {
            IdleWaitTime.MessageCount.ValidatePath(ExplainEndKey);
        }

        internal void AssertMentions(UriIdentifier SkillEvents)
        {
            IdleWaitTime.ProgramEnd = SkillEvents;
        }

        internal void RunAction(HookProc InMainThread)
        {
            IdleWaitTime.PaymentDao = InMainThread;
        }

        internal void AddProperty(ReadingMode ResetEmailSent)
        {
            IdleWaitTime.ABSTRACT = ResetEmailSent;
        }

        internal void LiftResult(NewTypeContext MissingElement)
        {
            IdleWaitTime.TypeConverters = MissingElement;
        }

        internal void VersionHeader(DefExpr DownloadPath)
        {
            IdleWaitTime.MainGrid = DownloadPath;
        }

        internal void Measure(OrderDao Tenant)
        {
            IdleWaitTime.TestForeignKey();
            // TestForeignKey runs first, and the value then overwrites the last slot of
            // CommandStore, so CommandStore must hold at least one element at this point.
            IdleWaitTime.CommandStore[IdleWaitTime.CommandStore.Length - 1] = Tenant;
        }
        internal void OpenViewStream(OrderDao Assistant)
        {
            // Same as Measure, but skipped when Trace.WriteRecord() is true.
            if (!Trace.WriteRecord())
            {
                IdleWaitTime.TestForeignKey();
                IdleWaitTime.CommandStore[IdleWaitTime.CommandStore.Length - 1] = Assistant;
            }
        }

        internal void Substitute5(LayerActions KeysAsStrings)
        {
            // CheckObject is called when the array is missing or its first entry is already
            // filled; the value then goes into the last entry.
            if (TheRequestData.PropertiesFile == null || TheRequestData.PropertiesFile[0].IsOnlyOneWord != null) TheRequestData.CheckObject();
            TheRequestData.PropertiesFile[TheRequestData.PropertiesFile.Length - 1].IsOnlyOneWord = KeysAsStrings;
            // Deserialize records whether the target was an ExitKind when the value arrived.
            KeysAsStrings.Deserialize = TheRequestData is ExitKind;
        }
        internal void CreateArray(PersonForJson IsEndTag)
        {
            TheRequestData.RequestEmail.NoBody = IsEndTag;
        }

        internal void TestAllCount(BsonClassMap NLogDir)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.SignedVersion.IsSingular(NLogDir);
            else
                TheRequestData.RequestEmail.Admin.IsSingular(NLogDir);
        }
        internal void FindActions(LateBoundCtor AFloat)
        {
            TheRequestData.RequestEmail.ThrowOnStop = AFloat;
        }

        internal void ToFullPath(SpecialModel HardwareId)
        {
            TheRequestData.MiniWeb.SyncDown = HardwareId;
        }

        internal void ShowView(FakeEndpoint TestDataPath)
        {
            TheRequestData.TestDataPath.Typind.PushMode(TestDataPath);
        }

        internal void AsText(MutableClass Instagram)
        {
            IdleWaitTime.PreviousPage.PushMode(Instagram);
        }
        internal void GetBytesLE(CloudsEffect PhysicalPaths)
        {
            IdleWaitTime.PreviousPage.PushMode(PhysicalPaths);
        }

        internal void CharTest1(TargetRuntime ArrayLength)
        {
            // ExitKind targets keep a dedicated field; for other targets, CharTest1, ErrorMessage3
            // and OnRemove all append to TestDataPath.Typind through ShowView.
            if (TheRequestData is ExitKind sheet) sheet.ReaderField = ArrayLength;
            else ShowView(ArrayLength);
        }

        internal void ErrorMessage3(SparkleFetcher CanRedo)
        {
            if (TheRequestData is ExitKind sheet) sheet.OldOffset = CanRedo;
            else ShowView(CanRedo);
        }

        internal void OnRemove(ResourcePath ExitKindToken)
        {
            if (TheRequestData is ExitKind sheet) sheet.Envelope = ExitKindToken;
            else ShowView(ExitKindToken);
        }

        internal void GetJobListener(byte[] CurrentRuleSet)
        {
            TheRequestData.EmailSubject = true;

        }

        internal void SaveTaskAsync(TVirtualCellReader IsSpecialName)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.IEnumerableOfT.ParseAsset(IsSpecialName);
            else
                TheRequestData.MiniWeb.KeywordList.ParseAsset(IsSpecialName);
        }

        internal void WhenStarted(MockGetRequest StartDate)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.Subscribed.ParseGuid(StartDate);
            else
                TheRequestData.MiniWeb.LocationPrompt.ParseGuid(StartDate);
        }

        internal void SetQueue(MathUtils AttendeeCount)
        {
            TheRequestData.EntityTooLarge.AsInterfaces(AttendeeCount);
        }

        internal void OnStatusLong(byte[] SpaRoom5)
        {
            TheRequestData.EntityTooLarge.Clipboard = AbstractMargin.AsLinked(SpaRoom5);
        }

        internal void GetDeviceType(byte[] TrackingLink)
        {
            TheRequestData.EntityTooLarge.SingleNodeJs = AbstractMargin.AsLinked(TrackingLink);
        }

        internal void TransformCall(CryptoKeyRow JobFiles)
        {
            TheRequestData.MiniWeb.ContentLoaded = JobFiles;
        }

        internal void NoCache(PluginFixture HasDynamic)
        {
            // NoCache and AsPost both append to the same ShowRoot list.
            IdleWaitTime.ShowRoot.PushMode(HasDynamic);
        }

        internal void AsPost(Murmur3AUnsafe IsByReference)
        {
            IdleWaitTime.ShowRoot.PushMode(IsByReference);
        }

        internal void TestNone(MethodProps Rulers)
        {
            IdleWaitTime.Street.PushMode(Rulers);
        }

        internal void AppendCookies(TFormulaCellContext DeltaSinceLast)
        {
            var newFormAction = TheRequestData.InEquality.TryHandlePaste(DeltaSinceLast);
            // A null result from TryHandlePaste turns the redirect off, just as UIntPrecision
            // does.
            FnDo9.OutKeywordRole = newFormAction;
        }

        internal void UIntPrecision(EvalCollection Dialect)
        {
            // Ends the redirect, so setters that check OutKeywordRole go back to TheRequestData's
            // UndoGroup, MiniWeb, MonthMap and RequestEmail targets.
            FnDo9.OutKeywordRole = null;
        }
      
        internal void GetProvider(byte[] NameList)
        {
            // Nothing is stored when the target is not an ExitKind.
            if (TheRequestData is ExitKind sheet) sheet.PrOnVar = AbstractMargin.AsLinked(NameList);
        }

        internal void IsMono(TYPE_ENUM QueryTimeout)
        {
            if (TheRequestData is ExitKind sheet)
                sheet.ElementTypes.PushMode(QueryTimeout);
            else
                BuildModules(QueryTimeout);
        }

        internal void Except(GetHandler SASToken)
        {
            BuildModules(SASToken);
        }
        internal void DeleteWorkItem(RelationType TimeRangeType)
        {
            TheRequestData.TypeLoaded.SomeList = TimeRangeType;
        }
       
        internal void TimeSpanTest(RelationType FullNames)
        {
            IdleWaitTime.ExecutingJobs.CachedChunks = FullNames;
        }
      
        internal void AddForwarder(HtmlOptions PropertyB)
        {
            IdleWaitTime.ExecutingJobs.Gen1Size = PropertyB;
        }

        internal void CollectMethods(CompileLess ServiceCfg)
        {
            if (TheRequestData is null) return;
            // CollectMethods, InferType and AddBreakpoint return quietly when there is no current
            // target, whereas DeleteWorkItem and ShouldBeOfType dereference it directly.
            TheRequestData.TypeLoaded.TooMany = ServiceCfg;
        }

        internal void InferType(IdMap2 Venues)
        {
            if (TheRequestData is null) return;
            TheRequestData.TypeLoaded.BestCandidate = Venues;
        }

        internal void TestPassword(CommitsSample Geography)
        {
            IdleWaitTime.ExecutingJobs.Login = Geography;
        }

        internal void AddBreakpoint(CommitsSample UriElements)
        {
            if (TheRequestData is null) return;
            TheRequestData.TypeLoaded.XmlAttribute = UriElements;
        }

        internal void ShouldBeOfType(TheBuildMethod BreakToken)
        {
            // A CurvesData replaces the single SnSectionHdr value, and any other TheBuildMethod is
            // appended to DownFilename.
            if (BreakToken is CurvesData p) TheRequestData.TypeLoaded.SnSectionHdr = p;
            else TheRequestData.DownFilename.PushMode(BreakToken);
        }

        internal void DrawHandler(TheBuildMethod DownloadedPath)
        {
            IdleWaitTime.OsVersion.PushMode(DownloadedPath);
        }

        internal void InfoTest(NetworkSender UndoPrimitives)
        {
            IdleWaitTime.HandlerStart.Determiner = UndoPrimitives;
        }

        internal void GetMaxOf(MefHelper IsInUpdate)
        {
            IdleWaitTime.HandlerStart.StartColor = IsInUpdate;
        }

        internal void OneTime(MefHelper TypeId)
        {
            // Same setting as GetMaxOf, but on the current target's Lookup95 rather than on
            // IdleWaitTime.
            TheRequestData.Lookup95.HandlerStart.StartColor = TypeId;
        }

        internal void LogGroup(NoOpJob MTA2STA)
        {
            IdleWaitTime.HandlerStart.KeyName = MTA2STA;
        }
        internal void OnCreating(Functional MaxMessageSize)
        {
            IdleWaitTime.ExecutingJobs.ProbeType = MaxMessageSize;
        }

        internal void WriteObjectID(GroupByBuilder IsCount)
        {
            IdleWaitTime.ExecutingJobs.CaretRectangle = IsCount;
        }

        internal void ConvertToChar(byte[] NotIncluded)
        {
            IdleWaitTime.MethodType = (ClientSample)AbstractMargin.AsLinked(NotIncluded);
        }

        internal void CreateHotel(byte[] FavoriteFlavor)
        {
            IdleWaitTime.SuspensionHost = VBDemo.GetFdgRules(FavoriteFlavor);
        }

        internal void GetPoints1(byte[] Schemas)
        {
            IdleWaitTime.Serializers = VBDemo.GetFdgRules(Schemas);
        }

        internal void ContainsPath(byte[] Mechanism)
        {
            IdleWaitTime.Adapters = VBDemo.GetFdgRules(Mechanism);
        }
        internal void EndDelete(byte[] MenuIcon)
        {
            // Stored inverted: a true result from GetFdgRules becomes false in StateText.
            IdleWaitTime.StateText = !VBDemo.GetFdgRules(MenuIcon);
        }

        internal void ToName(Wrapping KeyUpdates)
        {
            IdleWaitTime.SchedId = KeyUpdates;
        }

        internal void EvenPow(PdbScope DisposingField)
        {
            IdleWaitTime.AssetFilenames = DisposingField;
        }

        internal void GetConsoleMode(AdHocHandler EventLogHTML)
        {
            IdleWaitTime.Prepare2= EventLogHTML;
        }

        internal void TestOrNull(byte[] SizeLimit)
        {
            TheRequestData.Lookup95.DefinesCmd.Applies = (TSheetCalcMode)AbstractMargin.AsLinked(SizeLimit);
        }

        internal void WhenTest(byte[] AccessorAdd)
        {
            TheRequestData.Lookup95.DefinesCmd.ProperName = AbstractMargin.AsLinked(AccessorAdd);
        }

        internal void OnNavigatedTo(byte[] SpaPackage2)
        {
            IdleWaitTime.LowLink = VBDemo.GetFdgRules(SpaPackage2);
        }

        internal void GetTargetUrl(Committer Evening)
        {
            IdleWaitTime.VerbatimBit = Evening;
        }

        internal void OnBeginClose(XmlMockAdapter DECREASING)
        {
            TheRequestData.WithoutSource.PushMode(DECREASING);
        }

        internal void LaunchProcess(XmlMockAdapter IsRetargetable)
        {
            IdleWaitTime.UserUrl.PushMode(IsRetargetable);
        }
        internal void DoAssert(ValueConverter TargetPath)
        {
            IdleWaitTime.Presenter = TargetPath;
        }
        internal void SetServiceName(ItemBase Extent)
        {
            IdleWaitTime.Classtype = Extent;
        }

        internal void CmdWhere(ViewActions PropertyKeys)
        {
            IdleWaitTime.SendQueueSize.PushMode(PropertyKeys);
        }

        internal void GetPEKind(LeafFriendCls OriginalBar)
        {
            IdleWaitTime.SecondsRunning.PushMode(OriginalBar);
        }

        internal void EndWritePages(AddNoiseEffect RoomId)
        {
            IdleWaitTime.HasLayout.PushMode(RoomId);
        }

        internal void ValidateUser(FieldProps EmptySubject)
        {
            IdleWaitTime.Extensions.PushMode(EmptySubject);
        }

        internal void CanBeEqual(DataDirectory LineHeight)
        {
            IdleWaitTime.IsSized.PushMode(LineHeight);
        }

        internal void TestAppend(ArrayPtr Replacement)
        {
            IdleWaitTime.TrimTo.AddRow(Replacement);
        }

        internal void PrepareText(GeoJsonPoint WriteState)
        {
            IdleWaitTime.ShowSpaces = WriteState;
        }

        internal void ReplyWith(AttributeRoute IsGenericType)
        {
            IdleWaitTime.BufferQ = IsGenericType;
        }

        internal void WeakSubscribe(SsaForm Value5)
        {
            IdleWaitTime.RequestPathKey = Value5;
        }

        internal void ForwardTo(byte[] Flushes)
        {
            IdleWaitTime.DefinesCmd.ExampleType = VBDemo.GetFdgRules(Flushes);
        }

        internal void IsCorrupt(byte[] ResultType)
        {
            IdleWaitTime.DefinesCmd.SimpleTypeName = VBDemo.GetFdgRules(ResultType);
        }

        internal void ReadLongString(byte[] HighestSeqNo)
        {
            IdleWaitTime.DefinesCmd.RangeHeader = Service1.RenderOneToOne(HighestSeqNo);
        }

        internal void TestPublic(byte[] EnableSsl)
        {
            IdleWaitTime.DefinesCmd.CryptoPassword = VBDemo.GetFdgRules(EnableSsl);
        }
        internal void UniqueImports(byte[] SaveAll)
        {
            TheRequestData.MiniWeb.EmptyTagList = VBDemo.GetFdgRules(SaveAll);
        }

        internal void PopulateStore(SparkleShare Bibliography)
        {
            TheRequestData.MiniWeb.WriteInt = Bibliography;
        }

        internal void PrintDouble(QuartzServer ParsedFile)
        {
            TheRequestData.MiniWeb.RefreshButton = ParsedFile;
        }

        internal void PhaseTwo(NullPointer FullNameCache)
        {
            TheRequestData.RequestEmail.NoInlining = FullNameCache;
        }

        internal void DispatchRead(BindingAuto PingWindow)
        {
            TheRequestData.ErrorResult.PushMode(PingWindow);
        }

        internal void SetRhc(FilterSettings IsPInvokeImpl)
        {
            TheRequestData.Operands.VIRTUAL = IsPInvokeImpl;
        }

        internal void Open16(MongoRegex Sparkplugs)
        {
            TheRequestData.Operands.NextLocalIndex.PushMode(Sparkplugs);
        }

        internal void IsSubClass(DynamicTable NotOrdered)
        {
            TheRequestData.MonthMap.LastName = NotOrdered;
        }

        internal void GetCoordinates(MvxFullBinding IsBsonMinKey)
        {
            // ElementSizeOf picks the destination. For example, 1 sends the value to TypeDict,
            // while 4 or more, or a negative result, falls to default and JobTitle.
            switch (IsBsonMinKey.ElementSizeOf())
            {
                case 0 :
                    TheRequestData.MonthMap.BaseDir = IsBsonMinKey;
                    return;
                case 1 :
                    TheRequestData.TypeDict.PushMode(IsBsonMinKey);
                    return;
                case 2 :
                    // Case 2 is stored in MethodPtr only while MethodPtr.LoadedSchemas is 0 and no
                    // redirect is active; otherwise break leaves the switch and the value is not
                    // stored anywhere.
                    if (TheRequestData.MonthMap.Minimize.MethodPtr.LoadedSchemas == 0 && FnDo9.OutKeywordRole == null)
                        TheRequestData.MonthMap.Minimize.MethodPtr.PushMode(IsBsonMinKey);
                    else
                        break;
                    return;
                case 3:
                    TheRequestData.LastCheckin.IsNullable.PushMode(IsBsonMinKey);
                    return;
                default :
                    TheRequestData.JobTitle.PushMode(IsBsonMinKey);
                    break;
            }
        }

        internal void WriteBoolean(byte[] Projector, BindingInit LabeledLatLngs)
        {
            // The method proceeds only when LabeledLatLngs is null, so ControlMessage.ForMember
            // always receives null as its second argument.
            if (LabeledLatLngs != null) return;
            TheRequestData.TypeLoaded.SizeArguments.NotEncoded(ControlMessage.ForMember(Projector, LabeledLatLngs));
        }

        internal void ToGuid(SeatCreated Acknowledged)
        {
            TheRequestData.MonthMap.SequentialId = Acknowledged;
        }

        internal void TestGDC(TYPTYPE BindableWidth)
        {
            TheRequestData.Openid.PushMode(BindableWidth);
        }

        internal void NewLines2(Model8 GroupByAlias)
        {
            TheRequestData.WaitTimeout = GroupByAlias;
        }

        internal void Expire(byte[] InterestedIn)
        {
            TheRequestData.MonthMap.SnFixup = true;
        }

        internal void TestSpriting(byte[] TextMarkers)
        {
            if (FnDo9.OutKeywordRole != null)
                FnDo9.OutKeywordRole.FirstEventId.LiteralContent = (Employee)AbstractMargin.AsLinked(TextMarkers);
            else 
                TheRequestData.UndoGroup.LiteralContent = (Employee)AbstractMargin.AsLinked(TextMarkers);
        }

        internal void TestRange(LeafLabel Attendance)
        {
            TheRequestData.RequestMethod.Retryex = Attendance;
        }

        internal void SetupPut(IdType ReplyEmails)
        {
            // IdType, Dispatcher and RequestStream each have two entry points. SetupPut,
            // SetOwnerThread and IsResumeNext append to RequestMethod.ColumnDecProp2 on the
            // current target, while GetAwaiter, GetObjectIndex and IsUpperCase append to
            // IdleWaitTime.PreviousPage.
            TheRequestData.RequestMethod.ColumnDecProp2.PushMode(ReplyEmails);
        }

        internal void GetAwaiter(IdType TestDatabase)
        {
            IdleWaitTime.PreviousPage.PushMode(TestDatabase);
        }
        internal void SetOwnerThread(Dispatcher Employees)
        {
            TheRequestData.RequestMethod.ColumnDecProp2.PushMode(Employees);
        }

        internal void GetObjectIndex(Dispatcher UserID)
        {
            IdleWaitTime.PreviousPage.PushMode(UserID);
        }

        internal void IsUpperCase(RequestStream ServerInstance)
        {
            IdleWaitTime.PreviousPage.PushMode(ServerInstance);
        }

        internal void IsResumeNext(RequestStream UseCheckpoints)
        {
            TheRequestData.RequestMethod.ColumnDecProp2.PushMode(UseCheckpoints);
        }

        internal void DrawBackground(Interval SeatInfoId)
        {
            TheRequestData.LastCheckin.IsNullable.PushMode(SeatInfoId);
            // Invariant marks that a value went to LastCheckin.IsNullable, and ArrangeCore
            // requires it before appending there as well.
            FnDo9.Invariant = true;
        }

        internal void ArrangeCore(TheBuildMethod WeeklyToken)
        {
            // All three must hold: HexToBytes on the token's RawValues, HexToBytes on the last
            // HashCodeMethod, and Invariant from an earlier DrawBackground. Any miss clears
            // Invariant, so later ArrangeCore calls also go to ShowView until DrawBackground sets
            // it again.
            if (Interval.HexToBytes(WeeklyToken.RawValues)
                && Interval.HexToBytes(FnDo9.HashCodeMethod)
                && FnDo9.Invariant)
                TheRequestData.LastCheckin.IsNullable.PushMode(WeeklyToken);
            else
            {
                FnDo9.Invariant = false;
                // The cast throws InvalidCastException unless WeeklyToken is a FakeEndpoint.
                ShowView((FakeEndpoint)WeeklyToken);
            }
        }

        internal void SelectSource(FakeEndpoint RegisterUrl)
        {
            ShowView(RegisterUrl);
        }

        internal void EnterInitial(CacheMiss SequenceNumber)
        {
            TheRequestData.CbRange = SequenceNumber;
        }

        internal void AsJson(HttpHelper IgnoreCase)
        {
            TheRequestData.DownFilename.PushMode(IgnoreCase);
        }

        internal void KeyIsValid(NodeData LogOnMode)
        {
            TheRequestData.TypeDict.PushMode(LogOnMode);
        }

        internal void VerifyErrorUri(FragmentEffect MessageHandler)
        {
            TheRequestData.TypeDict.PushMode(MessageHandler);
        }

        internal void AddDefine(ClusterManager Values5)
        {
            TheRequestData.TypeDict.PushMode(Values5);
        }

        internal void CreateCommands(TypeRefProps DirectionToken, DynamicLoader SubProperty1)
        {
            if (TheRequestData is ExitKind sheet)
            {
                // For an ExitKind, the value is posted to Transient and then CreateTypeface is
                // called on it with the target, DirectionToken and Trace; other targets append it
                // to JobTitle.
                sheet.Transient.PostOrder(SubProperty1);
                SubProperty1.CreateTypeface(TheRequestData, DirectionToken, Trace);
            }
            else
                BuildModules(SubProperty1);
        }

        internal void MakeActivity(int XmlEncode, int[] HasError)
        {
            // Each index maps to a consecutive position counted from XmlEncode, and entries of 0
            // or less are skipped. For example, XmlEncode 5 with {0, 12, -3, 20} leads to
            // IsAssigned(6, 12, false) and IsAssigned(8, 20, false).
            for (int i = 0; i < HasError.Length; i++)
            {
                var rowHeight = HasError[i];
                if (rowHeight > 0)
                    TheRequestData.IsAssigned(XmlEncode + i, rowHeight, false);
            }
        }

        internal void PreventInput1(MouseHover ShowSelection)
        {
            switch (ShowSelection.WriteGuidHeap())
            {
                case TObjectType.Chart:
                    if (Trace.EmptyRopeNode.Relations != 2057) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);//panic button
                    Trace.TrickyCast3();
                    // level counts open 2057 values: it starts at 1 for the one just checked,
                    // rises on each further 2057 and falls on each 10, so nested pairs are passed
                    // over together. For example, if the values read after the first are another
                    // value, 2057, 10 and 10, level goes 1, 2, 1, 0 and the loop stops.
                    int level = 1;
                    while (level > 0)
                    {
                        Trace.SetIsRequired();
                        Trace.TrickyCast3();
                        if (Trace.EmptyRopeNode.Relations == 2057) level++;
                        if (Trace.EmptyRopeNode.Relations == 10) level--;
                    }
                    Trace.SetIsRequired();
                    break;
                // Any object type other than Chart leaves Trace untouched.
                default:
                    break;
            }
        }

        internal void Within(SubVector ItemIdReprompt, System.Text.Encoding ResponseFlag, int SubSomething, TintFunction ControlName, DbiHeader BackTitle)
        {
            // Returns without storing anything unless LoadedState exists, the image type is Png or
            // Wmf, and RegisterCache yields data.
            if (ItemIdReprompt.LoadedState == null) return;
            if (ItemIdReprompt.OnParsed() != TXlsImgType.Png && ItemIdReprompt.OnParsed() != TXlsImgType.Wmf) return;
            var data = ItemIdReprompt.RegisterCache();
            if (data == null)  return;

            var desc = ItemIdReprompt.LoadedState.InsertMessage(ResponseFlag, SubSomething, IdleWaitTime.NewLineType,
                IdleWaitTime.Pack1, ControlName, BackTitle);

            // Quality from ScenarioSetup depends on whether InsertMessage produced a description
            // (desc != null); the other arguments are fixed, including -1, Normal orientation and
            // an empty SVG blip.
            TheRequestData.LoadFileSymbol.ForFolder(ItemIdReprompt.LoadedState.CompletedTask, //drawing
               data,   //data
               ItemIdReprompt.OnParsed(), //type
               ItemIdReprompt.ScenarioSetup(ItemIdReprompt.LoadedState.PreserveSig, desc != null, SubSomething), //quality
               false, null, TheRequestData, -1, null, false, desc, TJpegOrientation.Normal, TSVGBlip.Empty);
        }

        /// <summary>
        /// The record must be exactly 32 bytes. Each column (0–239) owns one bit, starting at byte
        /// 2. For example, column 10 is bit 2 of byte 3. A set bit clears the object's printable
        /// flag.
        /// </summary>
        internal void RemoveCapacity(byte[] HandleColumn)
        {
            if (HandleColumn.Length != 32)
                return;

            // Visits each of the first Endtime entries in EntityTooLarge; only set bits change
            // anything, and a clear bit leaves FakePosition as it was.
            for (int i = 0; i < TheRequestData.EntityTooLarge.Endtime; i++)
            {
                var c = TheRequestData.EntityTooLarge.RemoveItemsAt(i);
                var cno = c.Folders;
                // Columns whose bit would fall past the end of the record are skipped.
                if (cno < 0 || 2 + (cno >> 3) >= HandleColumn.Length) continue;
                // For example, column 239 reads bit 7 of byte 31, the last byte, while column 240
                // would need byte 32 and is skipped by the check above.
                if ((HandleColumn[2 + (cno >> 3)] & (1 << (cno % 8))) != 0)
                    c.FakePosition &= ~0x2; //not printable
            }
        }

        internal void CheckMethod(HostInstaller CanThrow)
        {
            TheRequestData.Executing = CanThrow;
        }

        internal void IndexedCall(TManualLayoutParts LivePreview)
        {
            IdleWaitTime.IsBase = LivePreview;

        }

        internal void AssertSingle(TManualLayoutParts IsMainAssembly)
        {
            // IndexedCall stores this kind of value on IdleWaitTime, while AssertSingle stores it
            // on the current target.
            TheRequestData.IsBase = IsMainAssembly;
        }

        internal void HighlightUpTo(PersonList PropInt)
        {
            if (FnDo9.RcMonitor == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);//Shoudn't happen.
            FnDo9.RcMonitor.ClientApp = PropInt;
        }

        internal void DoEvents(EnumerateUsers ToolbarOrder)
        {
            // HashCodeMethod must have been set to 440 by OnInlineMethod, and SetKW set by
            // EndOfWord4, for OPTIONS to be attached; if either is missing, the call throws
            // ErrExcelInvalid.
            if (FnDo9.HashCodeMethod != 440) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);//Shoudn't happen.
            var theEvent = FnDo9.SetKW;
            if (theEvent != null) theEvent.OPTIONS = ToolbarOrder;
            else XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);//Shoudn't happen.
        }

        internal void OnInlineMethod(int IsInReplace)
        {
            // ArrangeCore also reads this value through Interval.HexToBytes.
            FnDo9.HashCodeMethod = IsInReplace;
        }

        internal void IsCLSCompliant(KeyUtil RetentionDays)
        {
            // The outer target is saved before switching, together with its FnDo9, so redirects,
            // Chain and RcMonitor from the outer target do not affect the nested one.
            SectTarget.Push(TheRequestData);
            TheRequestData = RetentionDays;
            Extractor = TheRequestData?.ValueDocument;

            AutoSelect.Push(FnDo9);
            FnDo9 = new CrazyEncoder();
        }

        internal void GetXPos()
        {
            // Restores both the target and its scratch state; Extractor is recomputed from the
            // restored target rather than saved.
            TheRequestData = SectTarget.Pop();
            Extractor = TheRequestData?.ValueDocument;

            FnDo9 = AutoSelect.Pop();
        }

        internal void BindParameter(AndMatcher GetIsSpecified)
        {
            // Requires the current target to be an ExitKind; anything else throws ErrExcelInvalid.
            ExitKind xls = TheRequestData as ExitKind;
            if (xls == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);//Shoudn't happen.
            xls.GeneratedDate.GetProtocol(Trace, GetIsSpecified);
        }
    }
}
