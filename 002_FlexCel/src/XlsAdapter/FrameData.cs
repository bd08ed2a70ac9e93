/*
 * Routes decoded record content into the object currently being filled. Byte payloads are
 * converted through helpers such as Scenarios.ReadDocument, LetExpr.InsertComments and
 * DbReference.FromHex, and typed records are stored on, or forwarded to, IsIncrement,
 * AllowMutiple, IncludeLinks or ColonRole. Per-target state lives in UnaryAddress. While its
 * FullPathName is set by AddHandler, until CountEnum clears it, many methods write to that object
 * instead of IsIncrement.LastMouseClick and similar defaults. GivenAssetPath and DrawEllipse push
 * and pop the target together with its UnaryAddress, so nested content can be filled and the outer
 * target restored. Some methods depend on earlier calls, such as IfHead before SendIdle, and
 * GetSafeModel plus CollectEvents before SetAlignment.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Each method handles one item and takes its destination from the fields below, so the order
    /// in which the caller invokes the methods decides where each item lands.
    /// </summary>
    internal class FrameData
    {
        /// <summary>
        /// The object being filled. GivenAssetPath replaces it and DrawEllipse restores it, so
        /// every method that reads it acts on the innermost open target.
        /// </summary>
        private TXFRecordFields IsIncrement;
        /// <summary>
        /// Kept equal to IsIncrement.FactoryLock, or null for a null target, whenever the target
        /// changes through GivenAssetPath or DrawEllipse; the constructor instead takes it as a
        /// separate argument.
        /// </summary>
        private LoadExample Triggers;
        /// <summary>
        /// GivenAssetPath and DrawEllipse never replace this, so values stored on it accumulate
        /// across nested targets rather than being saved and restored with them.
        /// </summary>
        private NullSimpleType AllowMutiple;
        /// <summary>
        /// Passed into most forwarding calls as context (VarName, KeyboardId, Valufffff,
        /// ScrollViewer and others), and also left untouched when targets are pushed or popped.
        /// </summary>
        private CommandHelper IncludeLinks;
        internal FakePolicy4 ColonRole;
        /// <summary>
        /// TmpPath and Command3 are parallel stacks: GivenAssetPath pushes one entry on each and
        /// DrawEllipse pops one from each, so their depths stay equal only while those calls are
        /// paired.
        /// </summary>
        private Stack<TXFRecordFields> TmpPath = new Stack<TXFRecordFields>();
        private Stack<Outline> Command3 = new Stack<Outline>();
        /// <summary>
        /// Per-target scratch state. A fresh Outline is created at construction and on each
        /// GivenAssetPath, so EnqueuedKeys, Binders, FullPathName, InvalidToken, Committed2 and
        /// GoodUri from an outer target are not seen by a nested one.
        /// </summary>
        private Outline UnaryAddress;

        public FrameData(TXFRecordFields CloseInput, LoadExample AllFoldings, NullSimpleType Committed, CommandHelper Accessibility, FakePolicy4 OutlineWidth)
        {
            IsIncrement = CloseInput;
            Triggers = AllFoldings;
            AllowMutiple = Committed;
            IncludeLinks = Accessibility;
            ColonRole = OutlineWidth;
            UnaryAddress = new Outline();
        }

        /// <summary>
        /// The chart flag is passed as true only when the current target's WithException is
        /// TSheetType.Chart. CreateCommand uses the same pattern on ShouldRecover instead of
        /// OriginalSize.
        /// </summary>
        public void AddPartial(CachedResponse ParameterName)
        {
            IsIncrement.OriginalSize.DatabaseExists(IncludeLinks,
                IsIncrement.Scrollable,
                ParameterName,
                (IsIncrement.WithException == TSheetType.Chart)
                );
        }

        /// <summary>
        /// Converts the bytes with ReflectBlendOp.TestIPv6. They are applied as headers to
        /// FullPathName.Newobj when an object opened by AddHandler exists, and otherwise to the
        /// target's LastMouseClick; AddSuffix mirrors this for footers.
        /// </summary>
        internal void IsOperator(byte[] TestValue)
        {
            if (UnaryAddress.FullPathName != null)
            {
                UnaryAddress.FullPathName.Newobj.Behavior.SetAllHeaders(ReflectBlendOp.TestIPv6(TestValue));

            }
            else
            {
                IsIncrement.LastMouseClick.Behavior.SetAllHeaders(ReflectBlendOp.TestIPv6(TestValue));
            }

        }

        internal void AddSuffix(byte[] Notifications)
        {
            if (UnaryAddress.FullPathName != null)
            {
                UnaryAddress.FullPathName.Newobj.Behavior.SetAllFooters(ReflectBlendOp.TestIPv6(Notifications));

            }
            else
            {
                IsIncrement.LastMouseClick.Behavior.SetAllFooters(ReflectBlendOp.TestIPv6(Notifications));
            }

        }

        /// <summary>
        /// GetModuleList decodes the bytes, given the current target, into a settings object and
        /// the worksheet it applies to.
        /// </summary>
        internal void LoadXshd(byte[] IsImported)
        {
            THeaderAndFooter headerFooter;
            TcpStats worksheet;

            NotJson2.GetModuleList(IsImported, this.IsIncrement, out headerFooter, out worksheet);

            // Without a worksheet there is nowhere to apply the settings, so the decoded values
            // are discarded and nothing changes.
            if (worksheet == null)
            {
                return;
            }


            // Copies only the even-page and first-page texts and the four layout flags that
            // follow; other header and footer properties are not touched by this method.
            worksheet.Behavior.EvenHeader = headerFooter.EvenHeader;
            worksheet.Behavior.EvenFooter = headerFooter.EvenFooter;
            worksheet.Behavior.FirstHeader = headerFooter.FirstHeader;
            worksheet.Behavior.FirstFooter = headerFooter.FirstFooter;

            worksheet.Behavior.DiffEvenPages = headerFooter.DiffEvenPages;
            worksheet.Behavior.DiffFirstPage = headerFooter.DiffFirstPage;
            worksheet.Behavior.AlignMargins = headerFooter.AlignMargins;
            worksheet.Behavior.ScaleWithDoc = headerFooter.ScaleWithDoc;
        }

        /// <summary>
        /// Passes false as the last argument; CreateLayout makes the same RemapMany call on
        /// GitCommitId with a different record type.
        /// </summary>
        internal void SessionStarted(JsonProperty Combine)
        {
            AllowMutiple.CounterHelp.RemapMany(IncludeLinks, Combine, false);
        }

        /// <summary>
        /// Takes no input and only raises AllowMutiple.NewItems; no method in this class resets it.
        /// </summary>
        internal void TestRgbPercent()
        {
            AllowMutiple.NewItems = true;
        }

        /// <summary>
        /// Wraps the record's NotResolved and CursorIds, together with the handler, in a
        /// DailyCalendar. It is handed to Triggers.ThrowFrozen with TokenExpired and
        /// IncludeLinks.VarName; because Triggers follows the current target's FactoryLock, the
        /// result lands in the innermost target.
        /// </summary>
        internal void ReadFile(BlueFixture TypeToValidate, CV_special OnErrorHook)
        {
            Triggers.ThrowFrozen(new DailyCalendar(TypeToValidate.NotResolved,
                TypeToValidate.CursorIds,
                OnErrorHook),
                TypeToValidate.TokenExpired,
                IncludeLinks.VarName
                );
        }

        /// <summary>
        /// Unlike ReadFile, the handler and the record go to Triggers.DeleteIfExists as they are,
        /// without being wrapped in a DailyCalendar.
        /// </summary>
        internal void OnFileActivity(BlueFixture HandlePadding, Action1 RChevronToken)
        {
            Triggers.DeleteIfExists(RChevronToken,
                HandlePadding,
                IncludeLinks.VarName
                );
        }

        /// <summary>
        /// Opens a keyed item. The handler is remembered as EnqueuedKeys so that later InsertItem,
        /// FindDetail, ToTuplePairs and SendIdle calls can reach it, and TypesEmitted keeps the
        /// record's TokenExpired.
        /// </summary>
        internal void IfHead(BlueFixture FormName, LeafChar CurrentRuleSet)
        {
            this.UnaryAddress.EnqueuedKeys = CurrentRuleSet;
            this.UnaryAddress.TypesEmitted = FormName.TokenExpired;
            ulong type;
            // If the item carries a key and a LeafUQuad with that key was already registered
            // through SendIdle, the item is linked to that entry's ParentItem right away.
            if (CurrentRuleSet.AsLinked(out type))
            {
                LeafUQuad binding;
                if (this.UnaryAddress.Acknowledged.GeneratedSqlIs(type, out binding))
                {
                    CurrentRuleSet.HandleSee(binding.ParentItem, CurrentRuleSet.PopupSupported, IncludeLinks.Valufffff);
                }
            }
            // For the Counter9 values 33, 545 and 566, FindMemberRef(false) is called before the
            // item is handed on; any other value skips that call.
            switch (IncludeLinks.Dragging.Counter9)
            {
                case 33:
                case 545:
                case 566:
                    IncludeLinks.FindMemberRef(false);
                    break;
            }
            // Hands the item on through ReadFile last, after EnqueuedKeys and TypesEmitted are set
            // and any link has been made.
            this.ReadFile(FormName, CurrentRuleSet);
        }
        /// <summary>
        /// Registers a LeafUQuad built from the payload and links it to the item that IfHead
        /// opened.
        /// </summary>
        internal void SendIdle(BlueFixture SwitchSections, byte[] Metrics)
        {
            // EnqueuedKeys is set only by IfHead, so ErrExcelInvalid is reported here when no item
            // was opened in the current target.
            if (this.UnaryAddress.EnqueuedKeys == null)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            ulong num;
            LeafUQuad leafUQuad;
            // The opened item must yield a key through AsLinked. num receives that key, and a
            // later IfHead lookup through GeneratedSqlIs matches on it.
            if (!this.UnaryAddress.EnqueuedKeys.AsLinked(out num))
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            // Metrics is passed both as it is and through LabelMarker.PopulateStream, together
            // with the key and the current target's Scrollable.ViewPath.
            leafUQuad = new LeafUQuad(this.IncludeLinks.KeyboardId, num, Metrics, 10, LabelMarker.PopulateStream(Metrics, 8), this.IsIncrement.Scrollable.ViewPath);
            // Registering before HandleSee puts the entry into Acknowledged before the item links
            // to it, and a later IfHead with the same key finds it as well.
            this.UnaryAddress.Acknowledged.HandleRenamed(leafUQuad);
            this.UnaryAddress.EnqueuedKeys.HandleSee(leafUQuad.ParentItem, SwitchSections.TokenExpired, this.IncludeLinks.Valufffff);
        }

        internal void CreateCommand(XmlBamlNode InnerSteps)
        {
            IsIncrement.ShouldRecover.DatabaseExists(IncludeLinks,
                IsIncrement.Scrollable,
                InnerSteps,
                (IsIncrement.WithException == TSheetType.Chart)
                );
        }

        internal void CreateLayout(AlbumCase Rollovers)
        {
            AllowMutiple.GitCommitId.RemapMany(IncludeLinks, Rollovers, false);
        }

        /// <summary>
        /// Unlike ReadFile, the DailyCalendar gets 0 in place of CursorIds and goes to
        /// LBracket.InvokeCompiler instead of through Triggers.
        /// </summary>
        internal void InputWithGuid(BlueFixture TypeExpression, HardLinkCopy MessageBuilder)
        {
            IsIncrement.LBracket.InvokeCompiler(new DailyCalendar(TypeExpression.NotResolved, 0, MessageBuilder), TypeExpression.TokenExpired);
        }

        internal void VariableCurly(PersonForXml OutputProp)
        {
            IsIncrement.SYSCOMMAND = OutputProp;
        }

        internal void RotateLeft(MongoFixture InnerRoot)
        {
            IncludeLinks.OrderViewModel.BuildResults(InnerRoot);
        }

        internal void HandleError(ErrorCodeProc EscChar)
        {
            AllowMutiple.RemovalLength.ReplaceChar4(EscChar);
        }

        internal void StatusMessage2(HslaFunction RequestID)
        {
            AllowMutiple.MyOpenId = RequestID;
        }

        /// <summary>
        /// Takes the same record type as StatusMessage2, but stores it on the current target
        /// instead of on the shared AllowMutiple object.
        /// </summary>
        internal void GetFlags(HslaFunction ArchiveEvery)
        {
            IsIncrement.Reclen = ArchiveEvery;
        }

        internal void RelationalEnum(ZoomBlurData HasChildNodes)
        {
            AllowMutiple.SignedVersion = HasChildNodes;
        }

        internal void GetCaption(CloneContext DebuggerCore)
        {
            IsIncrement.ApproveOnSetup = DebuggerCore;
        }

        /// <summary>
        /// Like SendIdle, this needs EnqueuedKeys from IfHead and reports ErrExcelInvalid
        /// otherwise.
        /// </summary>
        internal void InsertItem(HttpCache ViewData)
        {
            if (this.UnaryAddress.EnqueuedKeys == null)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            this.UnaryAddress.EnqueuedKeys.EventNumber = ViewData;
        }
        /// <summary>
        /// IntersectPoint computes the value that is handed to the opened item's FindByCode; the
        /// item must have been opened by IfHead.
        /// </summary>
        internal void FindDetail(BlueFixture OnceProp, NulloBehavior ArrayOfArrays)
        {
            if (this.UnaryAddress.EnqueuedKeys == null)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            this.UnaryAddress.EnqueuedKeys.FindByCode(ArrayOfArrays.IntersectPoint());
        }

        /// <summary>
        /// While LeafFlag is false, records go to LineId. While it is true, between TestInclude and
        /// GetArgArray, they go to OnSerializing.NonMethod.
        /// </summary>
        internal void ProcessAlpha(FloatAuto HasEquals)
        {
            if (!AllowMutiple.LeafFlag)
            {
                AllowMutiple.LineId.OtherMethod(HasEquals);
            }
            else
            {
                AllowMutiple.OnSerializing.NonMethod.OtherMethod(HasEquals);
            }
        }

        /// <summary>
        /// Sets LeafFlag before forwarding, so this record and every ProcessAlpha call up to
        /// GetArgArray go to OnSerializing.NonMethod.
        /// </summary>
        internal void TestInclude(VenueSearch ShowExpander)
        {
            AllowMutiple.LeafFlag = true;
            ProcessAlpha(ShowExpander);
        }

        /// <summary>
        /// Forwards first and clears LeafFlag afterwards, so this closing record still reaches the
        /// same destination as the records after TestInclude.
        /// </summary>
        internal void GetArgArray(ActionCall CreatedOnUtc)
        {
            ProcessAlpha(CreatedOnUtc);
            AllowMutiple.LeafFlag = false;
        }

        internal void Test2x0(ImportAction BehaviorTypes)
        {
            AllowMutiple.Dbtype.GetEnvVarName(BehaviorTypes);
        }

        /// <summary>
        /// ColonRole is the one internal field, so code outside this class can read what
        /// TestBadUpdate and ReadString gather on it.
        /// </summary>
        internal void TestBadUpdate(SearchPanel EqualsSign)
        {
            ColonRole.Common.Add(EqualsSign);
        }

        /// <summary>
        /// Copies two values out of the record instead of storing the record itself.
        /// </summary>
        internal void ReadString(GetImage SpanColor)
        {
            ColonRole.ConstantIdsVar = SpanColor.SuperRadix;
            ColonRole.ImplicitRole = SpanColor.Ampersand;
        }

        internal void VisitAggregate(JsonFormatter AsOfUtc)
        {
            AllowMutiple.FieldNames = AsOfUtc;
        }

        internal void TestGroup(JsonToken DateTime3)
        {
            AllowMutiple.DocumentLine.OtherMethod(DateTime3);
        }

        /// <summary>
        /// EndSetMetadata, ColumnInt64 and TestNotEquals all feed SourceContext, each with a
        /// different record type.
        /// </summary>
        internal void EndSetMetadata(ExprClass IsBackground)
        {
            AllowMutiple.SourceContext.OtherMethod(IsBackground);
        }

        internal void ColumnInt64(ReadType Declaration)
        {
            AllowMutiple.SourceContext.OtherMethod(Declaration);
        }

        internal void TestNotEquals(FooRegistry PreProperty)
        {
            AllowMutiple.SourceContext.OtherMethod(PreProperty);
        }

        internal void TestBuildInfo(SystemSettings JobType)
        {
            AllowMutiple.OnLabel.OtherMethod(JobType);
        }

        internal void TestVersion(SpecBase MessageLog)
        {
            AllowMutiple.IsOneInteger.AliasesAre(MessageLog);
        }

        internal void TestBlobSAS(OAuthWorkflow UriFormatText)
        {
            AllowMutiple.IsReadOnly = UriFormatText;
        }

        /// <summary>
        /// Chooses one of three destinations. An APersistentMap target stores the record as
        /// BasePriority. Otherwise, if IncludeLinks.ExtractDate() holds, it goes through
        /// ValidateHour to FMSILModule. In the remaining case it becomes the target's
        /// Scrollable.IsReadOnly.
        /// </summary>
        internal void AddAfterStop(OAuthWorkflow Property1)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.BasePriority = Property1;
            }
            else if (this.IncludeLinks.ExtractDate())
            {
                this.ValidateHour(Property1);
            }
            else
            {
                this.IsIncrement.Scrollable.IsReadOnly = Property1;
            }
        }
        /// <summary>
        /// Fallback for records that only an APersistentMap target keeps in a field: they are
        /// handed to FMSILModule. AddAfterStop, LoadOptions, AddBehavior, GetLocalName and
        /// OnBufferClosed use it this way.
        /// </summary>
        internal void ValidateHour(FloatAuto IsReachable)
        {
            this.IsIncrement.FMSILModule.OtherMethod(IsReachable);
        }

        internal void CreateBinding(SlotSym32 WaitQueueSize)
        {
            AllowMutiple.QuotedString = WaitQueueSize;
        }

        /// <summary>
        /// On an APersistentMap target the record is stored as ChunkPool. CreateBinding stores the
        /// same record type on AllowMutiple whatever the target is.
        /// </summary>
        internal void LoadOptions(SlotSym32 FilePath)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.ChunkPool = FilePath;
            }
            else
            {
                this.ValidateHour(FilePath);
            }
        }
        internal void AddBehavior(TargetEndpoint HasAutoIncPK)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.ExternAlias = HasAutoIncPK;
            }
            else
            {
                this.ValidateHour(HasAutoIncPK);
            }
        }

        internal void IListSetItem(TypeNameObject Filters)
        {
            AllowMutiple.TypeLoadHelper.OtherMethod(Filters);
        }

        internal void ProcessChar(DetachCommand HttpSession)
        {
            AllowMutiple.TypeLoadHelper.Piratize(HttpSession);
        }

        /// <summary>
        /// Builds a RestRequest from WebRootUrl through FileDelete and SetRVA, obtains it through
        /// OrderViewModel.DeleteMin, and hands it to Triggers the same way ReadFile does.
        /// </summary>
        internal void RemoveJobs(BlueFixture VimTextBuffer, CommonUtils WebRootUrl)
        {
            // CryptoConvert.SpinOutHigh is passed by ref, so FileDelete can update that static
            // field, and PostConvention's next FileDelete call sees the updated value.
            RestRequest callerNameLookup = this.IncludeLinks.OrderViewModel.DeleteMin(
                TypeOf.SetRVA(WebRootUrl.FileDelete(
                    this.IsIncrement.FactoryLock,
                    ref CryptoConvert.SpinOutHigh)),
                null);

            this.Triggers.ThrowFrozen(
                new DailyCalendar(VimTextBuffer.NotResolved,
                VimTextBuffer.CursorIds,
                callerNameLookup),
                VimTextBuffer.TokenExpired,
                this.IncludeLinks.VarName);
        }

        /// <summary>
        /// Follows the same flow as RemoveJobs, but SimpleNames takes the FileDelete result
        /// directly, with IncludeLinks.ScrollViewer in place of null.
        /// </summary>
        internal void PostConvention(BlueFixture IsSetter, FlushFn AgeSpecified)
        {
            RestRequest InsertComments = this.IncludeLinks.OrderViewModel.SimpleNames(
                AgeSpecified.FileDelete(this.IsIncrement.FactoryLock, ref CryptoConvert.SpinOutHigh),
                this.IncludeLinks.ScrollViewer);

            this.Triggers.ThrowFrozen(
                new DailyCalendar(IsSetter.NotResolved, IsSetter.CursorIds, InsertComments),
                IsSetter.TokenExpired,
                this.IncludeLinks.VarName);
        }

        /// <summary>
        /// Acts only when IncludeLinks.VarName is null; when it is set, the record is ignored.
        /// </summary>
        internal void UnexpectedEnd(BlueFixture Strict, CSharpResolver Accepts)
        {
            if (this.IncludeLinks.VarName == null)
            {
                this.IsIncrement.FactoryLock.PerformHome(Strict.TokenExpired, Accepts);
            }
        }

        internal void Unescape(GridBrush AlsoInPath)
        {
            AllowMutiple.RoutePattern.OtherMethod(AlsoInPath);
        }

        /// <summary>
        /// Unescape and CollectStats both reach RoutePattern, through OtherMethod and GetCurrentOp
        /// respectively.
        /// </summary>
        internal void CollectStats(GetStatistics NonceContext)
        {
            AllowMutiple.RoutePattern.GetCurrentOp(NonceContext);
        }

        /// <summary>
        /// The new OwinRequest is added to CaretData before BitXor fills it, so the collection
        /// already holds the object while it is being filled.
        /// </summary>
        internal void ConvertToArray(SimpleAssign Rights)
        {
            var groupSet = new OwinRequest();
            this.IsIncrement.CaretData.NewLine(groupSet);
            groupSet.BitXor(this.IncludeLinks, Rights);
        }

        /// <summary>
        /// Uses the same add-then-fill order as ConvertToArray. The object is also kept in Binders
        /// so that TestDownload can add entries to it later.
        /// </summary>
        internal void IsRLine(InstanceOption OptionName)
        {
            var trackingSavings = new RangeSlider();
            this.UnaryAddress.Binders = trackingSavings;

            this.IsIncrement.Poly2Idx.NewLine(trackingSavings);
            trackingSavings.BitXor(this.IncludeLinks, OptionName);

        }

        /// <summary>
        /// Binders is set only by IsRLine within the current target; without it, ErrInvalidCF is
        /// reported.
        /// </summary>
        internal void TestDownload(NameValue Variadic)
        {
            if (this.UnaryAddress.Binders == null)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrInvalidCF, new object[0]);
            }
            this.UnaryAddress.Binders.HandleDrop(Variadic);
        }

        internal void MakeRef(TableOperators AsGuid)
        {
            IsIncrement.Indexes.DestroyCore(AsGuid);
        }

        /// <summary>
        /// AppendVDir adds a new EvalStarter, and its return value is used as the index to fetch
        /// that entry back, which BitXor then fills.
        /// </summary>
        internal void TestInt64RefId(Localization Quality)
        {
            IsIncrement.Indexes[IsIncrement.Indexes.AppendVDir(new EvalStarter())].BitXor(IncludeLinks, Quality);
        }

        /// <summary>
        /// InvalidToken keeps this record so that SetAlignment can attach a later item to it.
        /// </summary>
        internal void CollectEvents(Statistics PropInt)
        {
            UnaryAddress.InvalidToken = PropInt;
            IsIncrement.TableTriggers.MakeDelete(PropInt);
        }

        internal void StartPeek(byte[] IsInt64)
        {
            IsIncrement.WebRequest.VarArg = Scenarios.ReadDocument(IsInt64);
        }

        /// <summary>
        /// Uses the same FullPathName switch as IsOperator, with the hex-decoded bytes going to
        /// LetSym. SetCapped, InternalLog and IsOverridden differ only in the property they set.
        /// </summary>
        internal void TestOneMinute(byte[] IsApproved)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.LetSym = DbReference.FromHex(IsApproved);
            }
            else
            {
                this.IsIncrement.LastMouseClick.LetSym = DbReference.FromHex(IsApproved);
            }
        }

        internal void SetCapped(byte[] Uptime)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.SecondPage = DbReference.FromHex(Uptime);
            }
            else
            {
                this.IsIncrement.LastMouseClick.SecondPage = DbReference.FromHex(Uptime);
            }
        }

        internal void InternalLog(byte[] ObjectName)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.CloudOwnerSync = DbReference.FromHex(ObjectName);
            }
            else
            {
                this.IsIncrement.LastMouseClick.CloudOwnerSync = DbReference.FromHex(ObjectName);
            }
        }

        internal void IsOverridden(byte[] ModifierToken)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.FubuFacility = DbReference.FromHex(ModifierToken);
            }
            else
            {
                this.IsIncrement.LastMouseClick.FubuFacility = DbReference.FromHex(ModifierToken);
            }
        }

        /// <summary>
        /// ChangeValue and HasChild use the same switch, but store the typed record itself instead
        /// of decoding bytes.
        /// </summary>
        internal void ChangeValue(HeaderRequest RecordCount)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.Ranges = RecordCount;
            }
            else
            {
                this.IsIncrement.LastMouseClick.Ranges = RecordCount;
            }
        }

        internal void HasChild(ReaderChain LastSendTime)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.Awaiters = LastSendTime;
            }
            else
            {
                this.IsIncrement.LastMouseClick.Awaiters = LastSendTime;
            }
        }

        /// <summary>
        /// Writes to the target's WebRequest whether or not FullPathName is set, unlike
        /// RunCommandRaw and SaveChanges below.
        /// </summary>
        internal void EnumMethods(byte[] IsLast)
        {
            IsIncrement.WebRequest.SpokenName = Scenarios.ReadDocument(IsLast);
        }

        internal void RunCommandRaw(byte[] TimesTriggered)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.SmallPrimes = Scenarios.ReadDocument(TimesTriggered);
            }
            else
            {
                this.IsIncrement.LastMouseClick.SmallPrimes = Scenarios.ReadDocument(TimesTriggered);
            }
        }

        internal void SaveChanges(byte[] HasProperties)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.PathButton = Scenarios.ReadDocument(HasProperties);
            }
            else
            {
                this.IsIncrement.LastMouseClick.PathButton = Scenarios.ReadDocument(HasProperties);
            }

        }

        /// <summary>
        /// HasDocs decodes the bytes and the result is stored first. When its TryHarder is set, the
        /// target's ModifierKeys TargetElement and Detailed flags are then cleared; a false
        /// TryHarder leaves those flags as they were.
        /// </summary>
        internal void AddDefine(byte[] SmtpUserName)
        {
            GeoJsonPolygon _rotation;
            _rotation = FixedField.HasDocs(SmtpUserName);
            this.IsIncrement.WebRequest.BadSignature = _rotation;
            if (_rotation.TryHarder)
            {
                this.IsIncrement.ModifierKeys.TargetElement = false;
                this.IsIncrement.ModifierKeys.Detailed = false;
            }
        }

        /// <summary>
        /// Here the FullPathName branch goes to KeyComparer and the default goes to
        /// OnlyNancy.SyncDown, instead of Newobj and LastMouseClick; Supports follows the same
        /// split.
        /// </summary>
        internal void AddDeleteRoute(byte[] OriginalString)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.KeyComparer.StateUnlocked = LetExpr.InsertComments(OriginalString);
            }
            else
            {
                this.IsIncrement.OnlyNancy.SyncDown.StateUnlocked = LetExpr.InsertComments(OriginalString);
            }
        }

        internal void Supports(WorkerRole OperatorToken)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.KeyComparer.StateAcquired.OtherMethod(OperatorToken);
            }
            else
            {
                this.IsIncrement.OnlyNancy.SyncDown.StateAcquired.OtherMethod(OperatorToken);
            }
        }

        /// <summary>
        /// When IsUnpausing is set, the destination is looked up from WordNavigator through
        /// ParameterNames, and a null result drops the record without error. Otherwise the record
        /// goes to Isconst.
        /// </summary>
        internal void VariablesNames(AttachCommand IsAbsolute)
        {

            if (IsAbsolute.IsUnpausing)
            {
                SCM_ACCESS parentLeaf = this.IsIncrement.ParameterNames(IsAbsolute.WordNavigator);
                if (parentLeaf == null)
                {
                    return;
                }
                parentLeaf.StateAcquired.OtherMethod(IsAbsolute);
            }
            else
            {
                this.IsIncrement.Isconst.OtherMethod(IsAbsolute);
            }
        }

        internal void IsClose(SparkleAbout PopReceipt)
        {
            AllowMutiple.Street.PrimInterface(PopReceipt);
        }

        internal void TestDistinctDZ(ReaderChoice IsCollapsed)
        {
            AllowMutiple.Street.CollapseLines(IsCollapsed);
        }

        internal void RepeatSimple(XObjectWrapper NextInChain)
        {
            AllowMutiple.Street.LoadDialogRoot(NextInChain);
        }

        internal void GetNextBatch(ThreeExtension VisitorPlugins)
        {
            AllowMutiple.InterfaceImpl = VisitorPlugins;
        }

        internal void ReaderRead(CV_methodprop WhileToken)
        {
            AllowMutiple.CreatedBundle = WhileToken;
        }

        internal void GetNamespaces(Importer Valuefff)
        {
            AllowMutiple.ReplicaSet = Valuefff;
        }

        internal void WriteJson(WriterWorkItem SomeOtherParam)
        {
            AllowMutiple.BaseCommit = SomeOtherParam;
        }

        internal void PassThruList(RavenCommit EditMode)
        {
            AllowMutiple.Formatters = EditMode;
        }

        /// <summary>
        /// RedrawAll runs first, and the record then overwrites the last element of Caption. This
        /// relies on Caption having at least one element afterwards, since index -1 would throw
        /// IndexOutOfRangeException.
        /// </summary>
        internal void BaseCtorCall(Comparison Option)
        {
            AllowMutiple.RedrawAll();
            AllowMutiple.Caption[AllowMutiple.Caption.Length - 1] = Option;
        }

        /// <summary>
        /// Behaves like BaseCtorCall, but only when IncludeLinks.ExtractDate() is false; otherwise
        /// the record is ignored.
        /// </summary>
        internal void AsTask(Comparison KeyString)
        {
            if (!IncludeLinks.ExtractDate())
            {
                AllowMutiple.RedrawAll();
                AllowMutiple.Caption[AllowMutiple.Caption.Length - 1] = KeyString;
            }
        }

        /// <summary>
        /// Alteration records whether the current target is an APersistentMap at the moment of the
        /// call, so it reflects the innermost target.
        /// </summary>
        internal void GetSignature(StubHandler Difference)
        {

            IsIncrement.TypeOperand.SiteIndex = Difference;
            Difference.Alteration = this.IsIncrement is APersistentMap;
        }

        internal void EmitLong(IntLiteral HasSetter)
        {
            IsIncrement.TypeOperand.EmptyObjects = HasSetter;
        }

        /// <summary>
        /// The FullPathName branch uses Accepted, and the default branch uses TypeOperand.NonSmoke.
        /// </summary>
        internal void EnableTracing(FakeBehavior OwnerEmail)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Accepted.TestMapReduce(OwnerEmail);
            }
            else
            {
                IsIncrement.TypeOperand.NonSmoke.TestMapReduce(OwnerEmail);
            }
        }

        internal void EnterWriteLock(RopeCacheEntry ExternToken)
        {
            IsIncrement.TypeOperand.ContactsPhotos = ExternToken;
        }

        internal void SetArguments(Widget1 PushedToken)
        {
            IsIncrement.WebRequest.GroupHasItems = PushedToken;
        }

        /// <summary>
        /// Fallback used by ProcessEnum, IsCongruent, InferInPhases, GetLocalized and CheckSwitch
        /// for records that the target does not keep in a field.
        /// </summary>
        internal void CompareAndSet(ULongConstant MaxLevel)
        {
            IsIncrement.ViewData.ArrowRole.OtherMethod(MaxLevel);
        }

        internal void MovePointRight(MessageOpcode BooleanValue)
        {
            AllowMutiple.Locale.OtherMethod(BooleanValue);
        }

        internal void NestedLambda(BuilderKey UncheckedToken)
        {
            AllowMutiple.Locale.OtherMethod(UncheckedToken);
        }

        /// <summary>
        /// On an APersistentMap target the record becomes Positions; otherwise it goes through
        /// CompareAndSet to ViewData.ArrowRole. IsCongruent and InferInPhases repeat this with
        /// other fields.
        /// </summary>
        internal void ProcessEnum(BSomethingDoer WindowIsOpen)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.Positions = WindowIsOpen;
            }
            else
            {
                CompareAndSet(WindowIsOpen);
            }
        }

        internal void IsCongruent(LongLiteral PasswordFormat)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.Tagger = PasswordFormat;
            }
            else
            {
                CompareAndSet(PasswordFormat);
            }
        }

        internal void InferInPhases(MvxViewModel CloseAll)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.LineStrings = CloseAll;
            }
            else
            {
                CompareAndSet(CloseAll);
            }

        }

        /// <summary>
        /// The bytes are not read; receiving the record is enough to set LocalInstance.
        /// </summary>
        internal void ChainResolver(byte[] StaticProperty)
        {
            this.IsIncrement.LocalInstance = true;

        }

        /// <summary>
        /// Uses the FullPathName switch with AfterStart versus WebRequest.OPERATOR; IsPrimType does
        /// the same with ShowPins versus DetermineMode.
        /// </summary>
        internal void SplitAndTrim(ThemeManager PoolSize)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.AfterStart.EmitCleanup(PoolSize);
            }
            else
            {
                this.IsIncrement.WebRequest.OPERATOR.EmitCleanup(PoolSize);
            }
        }

        internal void IsPrimType(ColorFixture NumberOfYields)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.ShowPins.UpdateNonce(NumberOfYields);
            }
            else
            {
                this.IsIncrement.WebRequest.DetermineMode.UpdateNonce(NumberOfYields);
            }
        }

        internal void GetNames(NewFolding UniqueKey)
        {
            this.IsIncrement.ModifierKeys.TestOutReduce(UniqueKey);
        }

        /// <summary>
        /// TypeForward3 and TestSetFields both decode with LetExpr.InsertComments, into two
        /// different ModifierKeys properties.
        /// </summary>
        internal void TypeForward3(byte[] Longitude)
        {
            this.IsIncrement.ModifierKeys.UsedNonces = LetExpr.InsertComments(Longitude);
        }

        internal void TestSetFields(byte[] CurrentTab)
        {
            this.IsIncrement.ModifierKeys.Terminating = LetExpr.InsertComments(CurrentTab);
        }

        internal void IsKeyword(PdbException WebsiteUrl)
        {
            IsIncrement.WebRequest.MacroKey = WebsiteUrl;
        }

        internal void BoundaryIsNull(PatternHelper TestMember)
        {
            AllowMutiple.MemberMaps.OtherMethod(TestMember);
        }

        internal void GetTest(RequireJs Partitions)
        {
            AllowMutiple.MemberMaps.OtherMethod(Partitions);
        }

        internal void FindFieldNode(ManyRegSym2 Editing)
        {
            AllowMutiple.Confidence.OtherMethod(Editing);
        }

        /// <summary>
        /// Opens an object through Outbound.DownloadData. From here until CountEnum, methods that
        /// check FullPathName write to this object instead of the target's defaults, and a second
        /// call replaces it.
        /// </summary>
        internal void AddHandler(ProductsModule ServerCount)
        {
            FirstEnum outlineInfo = this.IsIncrement.Outbound.DownloadData(ServerCount);
            UnaryAddress.FullPathName = outlineInfo;


        }

        /// <summary>
        /// Only clears FullPathName, which sends later writes back to the target's default members.
        /// </summary>
        internal void CountEnum(LessWeb AsBsonDateTime)
        {
            UnaryAddress.FullPathName = null;
        }

        /// <summary>
        /// Targets that are not an APersistentMap leave this record without effect.
        /// </summary>
        internal void ToUint(byte[] ExampleUrl)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.MapFunc = LetExpr.InsertComments(ExampleUrl);
            }

        }

        internal void GetLocalName(ShapeTool MaxMessageSize)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;

            if (outlineData != null)
            {
                outlineData.FileFlags.OtherMethod(MaxMessageSize);
            }
            else
            {
                this.ValidateHour(MaxMessageSize);
            }
        }

        internal void AtomDollar2(ArgReader GoToFileReturn)
        {
            IsIncrement.DesiredLength.HueDelta = GoToFileReturn;
        }

        /// <summary>
        /// ArgReader and MyCustomDate records go to the target's DesiredLength in AtomDollar2 and
        /// ScanForFavIcon, and to AllowMutiple.UtcInstance in ParameterDesc and StringAccessor.
        /// </summary>
        internal void ParameterDesc(ArgReader Phones)
        {
            AllowMutiple.UtcInstance.Listeners = Phones;
        }

        internal void GetProcessID(MvxTrace FavoriteTeams)
        {
            AllowMutiple.UtcInstance.ToDeleteFiles = FavoriteTeams;
        }

        internal void DataTypesTest(LinqTypeHelper HasFiles)
        {
            IsIncrement.DesiredLength.LpszName = HasFiles;
        }

        internal void OnSetup(PdbWriter IsExpando)
        {
            IsIncrement.DesiredLength.AdminDb = IsExpando;
        }

        internal void StringAccessor(MyCustomDate RouteInvoker)
        {
            AllowMutiple.UtcInstance.TextSearch = RouteInvoker;
        }

        internal void ScanForFavIcon(MyCustomDate DoubleN)
        {
            IsIncrement.DesiredLength.PropertiesFile = DoubleN;
        }

        /// <summary>
        /// A NodeEvent record is stored as DesiredLength.IntResult, and any other FloatAuto is
        /// forwarded to SegmentSize. A null record fails the as-cast and is forwarded too.
        /// </summary>
        internal void CreateGeneric(FloatAuto HasGetHashCode)
        {
            NodeEvent locationFormula = HasGetHashCode as NodeEvent;

            if (locationFormula != null)
            {
                IsIncrement.DesiredLength.IntResult = locationFormula;
            }
            else
            {
                IsIncrement.SegmentSize.OtherMethod(HasGetHashCode);
            }
        }

        internal void AddButton(FloatAuto PauseRequested)
        {
            AllowMutiple.ClientPassword.OtherMethod(PauseRequested);
        }

        internal void TabEscape(WriteProcessor ReorderEvents)
        {
            AllowMutiple.OnSerializing.Option = ReorderEvents;
        }

        internal void EchoTableEntry(NodeData SizeOfToken)
        {
            AllowMutiple.OnSerializing.NotStarted = SizeOfToken;
        }

        /// <summary>
        /// Writes the same record type as EchoTableEntry, but to the target's
        /// Scrollable.OnSerializing instead of AllowMutiple.OnSerializing.
        /// </summary>
        internal void CreateEvents(NodeData MaxBatchSize)
        {
            IsIncrement.Scrollable.OnSerializing.NotStarted = MaxBatchSize;
        }

        internal void GetUrlHelper(UsageVector MultipleEntry)
        {
            AllowMutiple.OnSerializing.Reordering = MultipleEntry;
        }

        internal void EmitArrayStore(WebPair IsPublished)
        {
            AllowMutiple.UtcInstance.NamespaceID = IsPublished;
        }

        internal void DefineDocument(IssueMarker Hidden)
        {
            AllowMutiple.UtcInstance.SpecificName = Hidden;
        }

        /// <summary>
        /// The decoded value is cast to HostMetaProxy; TestIndexer and ReadLineInfo follow the same
        /// decode-then-cast pattern.
        /// </summary>
        internal void LessOrEqual(byte[] IsDestructor)
        {
            AllowMutiple.MemberIdString = (HostMetaProxy)LetExpr.InsertComments(IsDestructor);
        }

        internal void TwoPartial(byte[] SyncingFolder)
        {
            AllowMutiple.ProcedureName = Scenarios.ReadDocument(SyncingFolder);
        }

        internal void IsSpacing(byte[] CurrentPC)
        {
            AllowMutiple.ErrorSource = Scenarios.ReadDocument(CurrentPC);
        }

        internal void ParseHexString(byte[] CaseToken)
        {
            AllowMutiple.DeftypeSym = Scenarios.ReadDocument(CaseToken);
        }

        /// <summary>
        /// Stores the negation of the decoded value, so a payload that decodes as true leaves Agent
        /// false.
        /// </summary>
        internal void InContext(byte[] HashBitLength)
        {
            AllowMutiple.Agent = !Scenarios.ReadDocument(HashBitLength);
        }

        internal void SetFlyValue(DocProto FastMod)
        {
            AllowMutiple.Establised = FastMod;
        }

        internal void IncludeEvent(TypeNameKey FrameworkName)
        {
            AllowMutiple.Checked = FrameworkName;
        }

        internal void GenerateInc(CastExpression Pathname)
        {
            AllowMutiple.AllocSize = Pathname;
        }

        internal void TestIndexer(byte[] CurrentVal)
        {
            IsIncrement.Scrollable.CharBuffer.IsSealed = (TSheetCalcMode)LetExpr.InsertComments(CurrentVal);
        }

        internal void GetCalendar(byte[] InitLocals)
        {
            IsIncrement.Scrollable.CharBuffer.JoinSelector = LetExpr.InsertComments(InitLocals);
        }

        internal void NoLayoutsTest(byte[] IsDynamic)
        {
            AllowMutiple.ReloadTimer = Scenarios.ReadDocument(IsDynamic);
        }

        internal void AddToCache(XmlAxisType AcceptEncoding)
        {
            AllowMutiple.SwitchType = AcceptEncoding;
        }

        /// <summary>
        /// GetListeners and CreateArgNames take the same record type: the first forwards it to the
        /// target's Field3, the second to AllowMutiple.AssemblyList.
        /// </summary>
        internal void GetListeners(AudienceScope MaxHistory)
        {
            IsIncrement.Field3.OtherMethod(MaxHistory);
        }

        internal void CreateArgNames(AudienceScope PrivateData)
        {
            AllowMutiple.AssemblyList.OtherMethod(PrivateData);
        }

        internal void SpecAdd(RefCmp CurrentLayout)
        {
            AllowMutiple.TopLevel = CurrentLayout;
        }

        internal void GetClass(LogManager ConnectionType)
        {
            AllowMutiple.ProcessId = ConnectionType;
        }

        internal void ToGraph(LookupMode RootNamespace)
        {
            AllowMutiple.InStandbyMode.OtherMethod(RootNamespace);
        }

        internal void AbortCopyImpl(XapRunner QueryTimeout)
        {
            AllowMutiple.ClientMode.OtherMethod(QueryTimeout);
        }

        internal void OnMouseMove(CodeReader AllTypes)
        {
            AllowMutiple.SourceIds.OtherMethod(AllTypes);
        }

        internal void TestDayOfMonth(PaintBrushTool CheckpointData)
        {
            AllowMutiple.InsertSQL.OtherMethod(CheckpointData);
        }

        internal void BindGetMember(BraceStyle CatchClauses)
        {
            AllowMutiple.RegisterValue.OtherMethod(CatchClauses);
        }

        /// <summary>
        /// BeforeTest and HandleError both act on RemovalLength, through TryMoveTo and ReplaceChar4
        /// respectively.
        /// </summary>
        internal void BeforeTest(ReadProcessor CurrentExtents)
        {
            AllowMutiple.RemovalLength.TryMoveTo(CurrentExtents);
        }

        internal void LayersChanged(MethodAction EmployerIds)
        {
            AllowMutiple.RegSave = EmployerIds;
        }

        internal void TestIgnored(MailTarget Buttons)
        {
            AllowMutiple.Regions = Buttons;
        }

        internal void AddBefore(TXlsxChartRefFormula AString)
        {
            AllowMutiple.Reflect = AString;
        }

        internal void DependencyFor(byte[] Values2)
        {
            AllowMutiple.CharBuffer.InnerRule = Scenarios.ReadDocument(Values2);
        }

        internal void AddResult(byte[] CanAdd)
        {
            AllowMutiple.CharBuffer.LoadFactorPerc = Scenarios.ReadDocument(CanAdd);
        }

        internal void ExcludeTypes(byte[] AttributeCount)
        {
            AllowMutiple.CharBuffer.Bearer = DbReference.FromHex(AttributeCount);
        }

        internal void HashElements(byte[] OptAttributes)
        {
            AllowMutiple.CharBuffer.FlushTimer = Scenarios.ReadDocument(OptAttributes);
        }

        internal void SetNoNamespace(byte[] IsWriteable)
        {
            IsIncrement.WebRequest.NoNamespace = Scenarios.ReadDocument(IsWriteable);
        }

        internal void ReleaseHandle(ProductSum TypeId)
        {
            IsIncrement.WebRequest.CurrentLayout = TypeId;
        }

        internal void CreateDbConfig(MySqlDialect OperatorName)
        {
            IsIncrement.WebRequest.LineNode = OperatorName;
        }

        internal void TimeEncode(SparkleConfig HasChildren)
        {
            IsIncrement.TypeOperand.LocalType = HasChildren;
        }

        internal void WriteMemory(GrantTypes Bookmarks)
        {
            IsIncrement.NameEscaped.OtherMethod(Bookmarks);
        }

        internal void ListAll(SeatAssigned SymDocuments)
        {
            IsIncrement.Synchronized.NodeFactory = SymDocuments;
        }

        internal void SetSave(Input1CheckerA Palette)
        {
            IsIncrement.Synchronized.DtoParent.OtherMethod(Palette);
        }

        internal void SetLifetime(DockingManager InstructFile)
        {
            IsIncrement.OnlyNancy.Allowed = InstructFile;
        }

        /// <summary>
        /// FullLine() picks the destination. 0 stores the record as Version1MD5, 1 forwards it to
        /// Isconst, 3 to ClientJoin.UriNoScheme, and any other value to FMSILModule.
        /// </summary>
        internal void SaveToStream(PngSerializer XrdsAutoAnswer)
        {
            switch (XrdsAutoAnswer.FullLine())
            {
                case 0:
                    this.IsIncrement.OnlyNancy.Version1MD5 = XrdsAutoAnswer;
                    return;
                case 1:
                    this.IsIncrement.Isconst.OtherMethod(XrdsAutoAnswer);
                    return;
                // Case 2 forwards to BottomHeight only when its ThreadPoolType is 0 and no
                // AddHandler object is open. Otherwise it breaks out and the record is not stored
                // anywhere; it does not fall to the default branch.
                case 2:
                    if (this.IsIncrement.OnlyNancy.SyncDown.BottomHeight.ThreadPoolType == 0 && this.UnaryAddress.FullPathName == null)
                    {
                        this.IsIncrement.OnlyNancy.SyncDown.BottomHeight.OtherMethod(XrdsAutoAnswer);
                        return;
                    }
                    break;
                case 3:
                    this.IsIncrement.ClientJoin.UriNoScheme.OtherMethod(XrdsAutoAnswer);
                    return;
                default:
                    this.IsIncrement.FMSILModule.OtherMethod(XrdsAutoAnswer);
                    break;
            }
        }

        internal void GetHostAddress(LeafVFuncTab QueueCount)
        {
            this.IsIncrement.OnlyNancy.TheTracedNode = QueueCount;
        }

        internal void WindowClosed(SecurityHooks IsStruct)
        {
            this.IsIncrement.MdNewSlot.OtherMethod(IsStruct);
        }

        internal void InformToken(MongoQuery SomeInt)
        {
            this.IsIncrement.NumFails = SomeInt;
        }
        /// <summary>
        /// The bytes are not read; the record only sets OnlyNancy.Convention.
        /// </summary>
        internal void GetMatches(byte[] LeaseId)
        {
            this.IsIncrement.OnlyNancy.Convention = true;
        }

        internal void ReadLineInfo(byte[] RequiresSSL)
        {
            if (this.UnaryAddress.FullPathName != null)
            {
                this.UnaryAddress.FullPathName.Newobj.NextInAEL = (FilterResult)LetExpr.InsertComments(RequiresSSL);
            }
            else
            {
                this.IsIncrement.LastMouseClick.NextInAEL = (FilterResult)LetExpr.InsertComments(RequiresSSL);
            }
        }

        internal void DoFind(HomeEndpoint OnSerialized)
        {
            this.IsIncrement.ReadyHandler.HeaderName = OnSerialized;
        }

        /// <summary>
        /// BinderHelper, PixelateData and MapEntry each have two handlers: one sends the record to
        /// the target's ReadyHandler.MaxAuthAge, the other to AllowMutiple.Locale.
        /// </summary>
        internal void TestMinValue(BinderHelper Library)
        {
            this.IsIncrement.ReadyHandler.MaxAuthAge.OtherMethod(Library);
        }

        internal void TestMoveRight(BinderHelper SomeBool)
        {
            this.AllowMutiple.Locale.OtherMethod(SomeBool);
        }

        internal void OnLoggingIn(PixelateData NoElement)
        {
            this.IsIncrement.ReadyHandler.MaxAuthAge.OtherMethod(NoElement);
        }

        internal void TraceWriteTest(PixelateData CurrentContent)
        {
            this.AllowMutiple.Locale.OtherMethod(CurrentContent);
        }

        internal void TestNew(MapEntry CacheDecorator)
        {
            this.AllowMutiple.Locale.OtherMethod(CacheDecorator);
        }

        internal void ConfigureHttp(MapEntry CompensationId)
        {
            this.IsIncrement.ReadyHandler.MaxAuthAge.OtherMethod(CompensationId);
        }

        /// <summary>
        /// Sets GoodUri after forwarding, which lets the following GetLocalized calls take the same
        /// UriNoScheme path.
        /// </summary>
        internal void DeleteById(TChartSeriesLinkList CorFunction)
        {
            this.IsIncrement.ClientJoin.UriNoScheme.OtherMethod(CorFunction);
            this.UnaryAddress.GoodUri = true;
        }
        /// <summary>
        /// Forwards to UriNoScheme only when BuildCommit accepts both the record's DomainWildcard
        /// and Committed2, and GoodUri is still set. Otherwise GoodUri is cleared, so later calls
        /// also take the fallback until DeleteById sets it again.
        /// </summary>
        internal void GetLocalized(FloatAuto IsBsonMinKey)
        {
            if (TChartSeriesLinkList.BuildCommit(IsBsonMinKey.DomainWildcard) && TChartSeriesLinkList.BuildCommit(UnaryAddress.Committed2) && UnaryAddress.GoodUri)
            {
                this.IsIncrement.ClientJoin.UriNoScheme.OtherMethod(IsBsonMinKey);
            }
            else
            {
                this.UnaryAddress.GoodUri = false;
                // The cast through object is checked at run time: the record must actually be a
                // ULongConstant, or an InvalidCastException is thrown.
                CompareAndSet((ULongConstant)(object)IsBsonMinKey);
            }
        }

        internal void CheckSwitch(ULongConstant FubuRequest)
        {
            CompareAndSet(FubuRequest);
        }

        internal void PushPosition(AllocStatus KeyFile)
        {
            this.IsIncrement.Poly1Idx = KeyFile;
        }

        internal void GetMessage(AuthModule FlipVertical)
        {
            this.IsIncrement.SegmentSize.OtherMethod(FlipVertical);
        }

        internal void TypeAttribute(XrdsPublisher DefaultObject)
        {
            this.IsIncrement.Isconst.OtherMethod(DefaultObject);
        }

        internal void GetConnection(BlobBehaviors RankCode)
        {
            this.IsIncrement.Isconst.OtherMethod(RankCode);
        }

        internal void CharArray(ViewInput DefaultCreator)
        {
            this.IsIncrement.Isconst.OtherMethod(DefaultCreator);
        }

        /// <summary>
        /// On an APersistentMap target, the record is first passed to Stencil.DecryptMessage and
        /// then analyzes itself against the target, GotoToken and IncludeLinks. Other targets fall
        /// back to ValidateHour.
        /// </summary>
        internal void OnBufferClosed(BlueFixture GotoToken, FakeChrome Website)
        {
            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData != null)
            {
                outlineData.Stencil.DecryptMessage(Website);
                Website.Analyze(this.IsIncrement, GotoToken, this.IncludeLinks);
            }
            else
            {
                ValidateHour(Website);
            }
        }

        /// <summary>
        /// Calls WhenOther for each positive entry, at index PrivateGetter plus its position. For
        /// PrivateGetter 5 and VisualLines {0, 3, 2}, index 0 is skipped, then WhenOther(6, 3,
        /// false) and WhenOther(7, 2, false) run. Zero or negative entries and an empty array cause
        /// no calls.
        /// </summary>
        internal void BreakWords(int PrivateGetter, int[] VisualLines)
        {
            for (int LogDirectory = 0; LogDirectory < VisualLines.Length; LogDirectory++)
            {
                int TMax = VisualLines[LogDirectory];

                if (TMax > 0)
                {
                    IsIncrement.WhenOther(PrivateGetter + LogDirectory, TMax, false);
                }
            }
        }

        internal void ItemQuestion3(FooObject TokenLength)
        {
            switch (TokenLength.VerifyToken())
            {
                case TObjectType.Undefined:
                    break;
                case TObjectType.Group:
                    break;
                case TObjectType.Line:
                    break;
                case TObjectType.Rectangle:
                    break;
                case TObjectType.Oval:
                    break;
                case TObjectType.Arc:
                    break;
                case TObjectType.Chart:
                    break;
                case TObjectType.Text:
                    break;
                case TObjectType.Button:
                    break;
                case TObjectType.Picture:
                    break;
                case TObjectType.Polygon:
                    break;
                case TObjectType.CheckBox:
                    break;
                case TObjectType.OptionButton:
                    break;
                case TObjectType.EditBox:
                    break;
                case TObjectType.Label:
                    break;
                case TObjectType.DialogBox:
                    break;
                case TObjectType.Spinner:
                    break;
                case TObjectType.ScrollBar:
                    break;
                case TObjectType.ListBox:
                    break;
                case TObjectType.GroupBox:
                    break;
                case TObjectType.ComboBox:
                    break;
                case TObjectType.Comment:
                    break;
                case TObjectType.MicrosoftOfficeDrawing:
                    break;
            }


        }

        /// <summary>
        /// Only Png and Wmf images reach SyncDownBase. A null DecoratedDao, any other image type or
        /// a null picture returns without effect.
        /// </summary>
        internal void GetOptionParts(RepeatStyle Mapped3)
        {
            if (Mapped3.DecoratedDao == null)
            {
                return;
            }
            if (Mapped3.FetchDBRef() != TXlsImgType.Png)
            {
                if (Mapped3.FetchDBRef() != TXlsImgType.Wmf)
                {
                    return;
                }
            }
            byte[] picture = Mapped3.RewindStream();
            if (picture == null)
            {
                return;
            }
            IsIncrement.ShouldRecover.SyncDownBase(Mapped3.DecoratedDao.Geometries,
                picture,
                Mapped3.FetchDBRef(),
                Mapped3.DeleteText(),
                false,
                null,
                IsIncrement,
                -1,
                null,
                false);
        }

        internal void CtorNullType(byte[] InnerText)
        {
            // Only a 34-byte payload (a 2-byte size and the 32-byte bitmap) is applied; any other
            // length is ignored without error, leaving every item's flags as they were.
            if (InnerText.Length != 34)
            {
                return;
            }
            // Walks every ModifierKeys item, using EmptyTemplate as the count and ExpandCapacity
            // to fetch each item.
            for (int UseWorkbookParentNodeEmptyNamespace = 0; UseWorkbookParentNodeEmptyNamespace < this.IsIncrement.ModifierKeys.EmptyTemplate; UseWorkbookParentNodeEmptyNamespace++)
            {
                CrudReport OpenFileAndSearch = this.IsIncrement.ModifierKeys.ExpandCapacity(UseWorkbookParentNodeEmptyNamespace);
                int AbstractConverter = OpenFileAndSearch.ActiveApiKeys;
                // Indices outside 0..255 are skipped, because the bitmap covers 256 bits after a
                // two-byte prefix.
                if (AbstractConverter >= 0 && AbstractConverter <= 255)
                {
                    // The byte and the bit come from the index. For 10, the byte is 2 + 10/8 = 3
                    // and the mask is 1 << (10 % 8) = 4, so bit 2 of byte 3 is tested.
                    byte LoadLibrary = InnerText[2 + AbstractConverter / 8];
                    LoadLibrary &= (byte)(1 << (AbstractConverter % 8));

                    // The sbyte cast does not change the zero test, so any set bit counts,
                    // including 0x80.
                    if (((SByte)LoadLibrary) != 0)
                    {
                        // A set bit clears only flag 0x02 of Authenticate; other flags, and items
                        // whose bit is clear, stay unchanged.
                        OpenFileAndSearch.Authenticate &= ~(Int32)0x02;
                    }
                }
            }
        }

        internal void GetFoldingsAt(Nested ImportsClauses)
        {
            this.IsIncrement.IOError = ImportsClauses;
        }

        internal void ReplaceTrigger(Person SelectedIndex)
        {
            this.AllowMutiple.CausedByTag = SelectedIndex;
        }

        internal void OnFrameEnter(Person VisualLineMode)
        {
            this.IsIncrement.CausedByTag = VisualLineMode;
        }

        /// <summary>
        /// Needs the item opened by IfHead, as InsertItem does.
        /// </summary>
        internal void ToTuplePairs(CSDemo SubJoinQuery)
        {
            if (this.UnaryAddress.EnqueuedKeys == null)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            this.UnaryAddress.EnqueuedKeys.SchedulerName = SubJoinQuery;
        }

        /// <summary>
        /// Requires Committed2 to be 440, as set through GetSafeModel, and a record kept in
        /// InvalidToken by CollectEvents. The record is attached to that one as ProjectImports, and
        /// either check failing reports ErrExcelInvalid.
        /// </summary>
        internal void SetAlignment(IconCache FastModInsert)
        {
            if (this.UnaryAddress.Committed2 != 440)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            Statistics group = this.UnaryAddress.InvalidToken;
            if (group != null)
            {
                group.ProjectImports = FastModInsert;
                return;
            }
            SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
        }

        /// <summary>
        /// GetLocalized also reads Committed2, through BuildCommit.
        /// </summary>
        internal void GetSafeModel(int SomeField2)
        {
            this.UnaryAddress.Committed2 = SomeField2;
        }
        /// <summary>
        /// Enters a nested target. The current target and its Outline are saved, Triggers follows
        /// the new target's FactoryLock (null for a null target), and a fresh Outline starts; each
        /// call must be matched by DrawEllipse.
        /// </summary>
        internal void GivenAssetPath(TXFRecordFields TextBrush)
        {
            TmpPath.Push(this.IsIncrement);
            IsIncrement = TextBrush;
            Triggers = IsIncrement == null ? null : IsIncrement.FactoryLock;

            Command3.Push(UnaryAddress);
            UnaryAddress = new Outline();
        }
        /// <summary>
        /// Restores the previous target and Outline in reverse order. Calling it without a matching
        /// GivenAssetPath makes Stack.Pop throw InvalidOperationException.
        /// </summary>
        internal void DrawEllipse()
        {
            IsIncrement = TmpPath.Pop();
            Triggers = IsIncrement == null ? null : IsIncrement.FactoryLock;
            UnaryAddress = Command3.Pop();
        }

        /// <summary>
        /// Accepts only an APersistentMap target; any other target reports ErrExcelInvalid before
        /// SbWhere.IsValidName is reached.
        /// </summary>
        internal void ThisParameter(GetMoreMessage JobStoreClass)
        {

            APersistentMap outlineData = this.IsIncrement as APersistentMap;
            if (outlineData == null)
            {
                SimpleJob1.FromUnixTime(XlsErr.ErrExcelInvalid, new object[0]);
            }
            outlineData.SbWhere.IsValidName(this.IncludeLinks, JobStoreClass);
        }
    }



}
