/*
 * Reads a stream of records, each an id and a length followed by data, from LoopEnd and turns each
 * record into a typed object or hands it to the Chunk sink. In each read, the id and length
 * already held in BannerStyle are taken, that many bytes are read, and the bytes pass through the
 * StopOnEof.OwnerType transform when one is set. The next header is then loaded into BannerStyle
 * before the current record is dispatched. In WritePrepare, following records with ids 60, 1084,
 * 2066, 2165, 2175 or 2207 are collected by MyHandler into a linked MongoGridFS chain and attached
 * to the current record as its continuation. When IsNested reports true, no next header is read
 * and BannerStyle is set to id 10 with length 0 instead.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal sealed class ProgramBase : PackageObject
    {
        /// <summary>
        /// LoopEnd is the record source for every member here. AssertLess fills either a header in
        /// BannerStyle or a byte array. PipelineHooks is used as the current offset, and TestUtcNow
        /// is given new offsets to move to.
        /// </summary>
        [FlexCel.Core.Borrower]
        private readonly ResetPassword LoopEnd;
        /// <summary>
        /// Linked and HashCodeMethod are read only in AddImport's id 224 case, where both are
        /// passed unchanged into the new SpecialPath.
        /// </summary>
        [FlexCel.Core.Borrower]
        private readonly ExpandCssUrls Linked;
        [FlexCel.Core.Borrower]
        private readonly EventCommited HashCodeMethod;

        /// <summary>
        /// Most arguments are forwarded to PackageObject. The constructor keeps the three
        /// collaborators and performs no reads, so no header is loaded at this point.
        /// </summary>
        internal ProgramBase(ResetPassword DefaultOffset, TypePool ConfigLock, DockGroup IsBsonArray, FlexCel.Core.IFlexCelFontList Extends,
            ExpandCssUrls ButtonText,
            EventCommited ToPath, NotInQualifier IsInDesignTool, FlexCel.Core.TXlsBiffVersion MinLevel, ReflectBlendOp SpecialsBag, OuterSource CommandSuffix, FlexCel.Core.RouteParameter PortType, AsyncTagger SortDirection)
            : base(IsBsonArray, Extends, IsInDesignTool, MinLevel, ConfigLock, SpecialsBag, CommandSuffix, PortType, SortDirection)
        {
            LoopEnd = DefaultOffset;
            Linked = ButtonText;
            HashCodeMethod = ToPath;
        }

        /// <summary>
        /// Loads a header into BannerStyle's IsArbiter and Threshold through LoopEnd. The readers
        /// below start from whatever id and length BannerStyle already holds, so a header must be
        /// loaded before the first of them runs.
        /// </summary>
        internal override void LanguageBind()
        {
            LoopEnd.AssertLess(BannerStyle.IsArbiter, BannerStyle.Threshold);
        }

        /// <summary>
        /// Moves LoopEnd to the long that TryAddRule returns for entry EventSourcing of
        /// EndRegex.IsElevated.Member4. BannerStyle is not refreshed here, so it still describes
        /// the header loaded before the move.
        /// </summary>
        internal override void ReIndex(int EventSourcing, AsyncTagger EndRegex)
        {
			long num = EndRegex.IsElevated.Member4[EventSourcing].TryAddRule();
			LoopEnd.TestUtcNow(num);
		}

        /// <summary>
        /// Always returns AskForAttendee, whatever state the reader is in.
        /// </summary>
        public override BsonMinKey ProjectItems
        {
            get { return BsonMinKey.AskForAttendee; }
        }

        /// <summary>
        /// Asks LoopEnd.RegisterLocal with argument 3. After consuming a record, every read path
        /// checks this property. When it is true, the next header read is skipped and id 10 with
        /// length 0 is placed in BannerStyle instead.
        /// </summary>
        internal override bool IsNested
        {
            get
            {
				return LoopEnd.RegisterLocal(3);
            }
        }

		/// <summary>
		/// Builds the continuation chain from the header currently in BannerStyle, so the first
		/// node is always the record whose id was just found to be a continuation id. Each pass
		/// reads one record into a new MongoGridFS, links it after the tail, then loads the next
		/// header. The loop stops at the first id outside the continuation set. Example: with
		/// headers 60, 60, 516, two nodes are chained and 516 is left in BannerStyle for the
		/// caller. The method returns the head.
		/// </summary>
		internal MongoGridFS MyHandler()
		{
			MongoGridFS MongoGridFS = null;
			MongoGridFS MongoGridFS2 = null;
			for (;;)
			{
				// Each pass starts from the header that the previous step left in BannerStyle, not
				// from a stored value.
				int num = BannerStyle.DummyParameter;
				// MaxVersion is a long used as the array size; a length of 0 gives an empty array.
				byte[] array = new byte[BannerStyle.MaxVersion];
				LoopEnd.AssertLess(array, array.Length);
				// Ids 2057 and 225 are kept exactly as read; all others go through the
				// StopOnEof.OwnerType transform, which AddImport's id 47 case installs. The second
				// argument is PipelineHooks minus the data length, which is the record's start
				// provided the read advanced PipelineHooks past the data.
				if (StopOnEof.OwnerType != null && num != 2057 && num != 225)
				{
					array = StopOnEof.OwnerType.GetDestPath(array, LoopEnd.PipelineHooks - array.Length, 0, array.Length, array.Length);
				}
				MongoGridFS MongoGridFS3 = new MongoGridFS(num, array, null);
				// The first node serves as both head and tail. Each later node is linked from the
				// current tail through WriteToken, so the chain keeps read order while MongoGridFS
				// stays at the head.
				if (MongoGridFS == null)
				{
					MongoGridFS = MongoGridFS3;
					MongoGridFS2 = MongoGridFS3;
				}
				else
				{
					MongoGridFS2.WriteToken(MongoGridFS3);
					MongoGridFS2 = MongoGridFS3;
				}
				// When IsNested is false the next real header is loaded. When it is true, id 10
				// with length 0 is planted, and that ends the loop because 10 is not a
				// continuation id.
				if (!this.IsNested)
				{
					LoopEnd.AssertLess(BannerStyle.IsArbiter, BannerStyle.Threshold);
				}
				else
				{
					BannerStyle.DummyParameter = 10;
					BannerStyle.MaxVersion = 0L;
				}
				// The loop continues only while the header now in BannerStyle is a continuation
				// id. This set is the same one WritePrepare tests before calling MyHandler, so the
				// two lists must change together.
				if (BannerStyle.DummyParameter != 60 && BannerStyle.DummyParameter != 2066 && BannerStyle.DummyParameter != 2165 && BannerStyle.DummyParameter != 2175 && BannerStyle.DummyParameter != 1084 && BannerStyle.DummyParameter != 2207)
				{
					break;
				}
			}
			return MongoGridFS;
		}

        /// <summary>
        /// Skips the current record's data without reading it, by moving LoopEnd to PipelineHooks
        /// plus the length in BannerStyle. Example: at offset 100 with MaxVersion 20, LoopEnd moves
        /// to 120. Unlike the readers, this method does not load the following header.
        /// </summary>
        internal override void IsBetterMatch()
        {
            LoopEnd.TestUtcNow(LoopEnd.PipelineHooks + BannerStyle.MaxVersion);
        }

        /// <summary>
        /// Reads one record with no continuation handling and adds it to FindNextText, keeping
        /// Groups as a running count. Id 2057 becomes a ProxyDetector and adds one; id 10 becomes a
        /// TXlsxChartWall and subtracts one; any other id becomes a BsonException. Example: ids
        /// 2057, 516, 10 leave Groups where it started. The id 10 that IsNested plants is read by
        /// the next call and also lowers Groups.
        /// </summary>
        internal override void SaveToDisk(SharpenData FindNextText, ref int Groups)
        {
			int num = BannerStyle.DummyParameter;
			byte[] array = new byte[BannerStyle.MaxVersion];
			LoopEnd.AssertLess(array, array.Length);
			// The transform rule is the same as in MyHandler and WritePrepare, so ProxyDetector
			// always receives the 2057 bytes untransformed.
			if (StopOnEof.OwnerType != null && num != 2057 && num != 225)
			{
				array = StopOnEof.OwnerType.GetDestPath(array, LoopEnd.PipelineHooks - array.Length, 0, array.Length, array.Length);
			}
			if (num == 10)
			{
				FindNextText.Exclude(new TXlsxChartWall(num, array, (MongoGridFS)null));
				Groups--;
			}
			else if (num != 2057)
			{
				FindNextText.Exclude(new BsonException(num, array, null));
			}
			else
			{
				FindNextText.Exclude(new ProxyDetector(num, array, null));
				Groups++;
			}
			// As with every reader, BannerStyle is left describing the following record (or the
			// planted id 10), so calls can be chained directly.
			if (!this.IsNested)
			{
				LoopEnd.AssertLess(BannerStyle.IsArbiter, BannerStyle.Threshold);
				return;
			}
			BannerStyle.DummyParameter = 10;
			BannerStyle.MaxVersion = 0L;
		}

        /// <summary>
        /// Fills the target's two fields from the record data. FailedMessage comes from
        /// TableHeap.ResponseRead with argument 2, and StateHidden from ResponseRead with argument
        /// 4. When ScriptHost is set, StateHidden is mapped through it. A null target is skipped.
        /// WritePrepare has already reset both fields to 0, so a case that never calls this leaves
        /// them at 0.
        /// </summary>
        private void WarnException(NullLiteral ExitKindToken, byte[] IndexValue)
        {
            if (ExitKindToken == null) return;
            ExitKindToken.FailedMessage = FlexCel.Core.TableHeap.ResponseRead(IndexValue, 2);
            ExitKindToken.StateHidden = FlexCel.Core.TableHeap.ResponseRead(IndexValue, 4);

            if (ScriptHost != null)
            {
                ExitKindToken.StateHidden = ScriptHost.InterpretToken(ExitKindToken.StateHidden);
            }
        }

        /// <summary>
        /// Reads one record with its continuation b3 and routes it by id to a Chunk method, usually
        /// wrapping the data and b3 in a type chosen for that id. For ids with two Chunk methods,
        /// NotIgnored picks the first when true; for unlisted ids it picks RunObservable over
        /// OnProcessExit. Ids 60, 93 and 438 go to PartialInvoker.BinaryGcd with ErrExcelInvalid,
        /// and one listed group is read and dropped. After the switch, Chunk.VisitGetItem receives
        /// the id.
        /// </summary>
        internal override void AddImport(NullLiteral ItemChanging, bool NotIgnored)
        {
            int num;
            byte[] array;
            MongoGridFS b3;
            // After this call BannerStyle already holds the next header, so the switch must use
            // num, array and b3 rather than BannerStyle.
            WritePrepare(ItemChanging, out num, out array, out b3);
            switch (num)
            {
                // Id 10 is also the id that IsNested plants with length 0, so that stop arrives
                // here as a TXlsxChartWall over an empty array.
                case 10:
                    {
                        TXlsxChartWall TXlsxChartWall = new TXlsxChartWall(num, array, b3);
                        if (NotIgnored)
                        {
                            Chunk.GetSPPRounds(TXlsxChartWall);
                            break;
                        }
                        Chunk.FromUInt32(TXlsxChartWall);
                        break;
                    }
                // Id 96 takes no data; the bytes read for it are not passed on.
                case 96:
                    Chunk.OnLoaded();
                    break;
                // Ids 6 and 1030 are handled the same way. WarnException fills the target's
                // fields, then UnfocusData builds a value from InlineMethod, the data and
                // ReplayFromByte, through IndexerAccess for 6 and Cached for 1030.
                case 6:
                    WarnException(ItemChanging, array);
                    Chunk.TcpProxyTest(ItemChanging, UnfocusData.IndexerAccess(InlineMethod, array, ReplayFromByte));
                    break;
                case 1030:
                    WarnException(ItemChanging, array);
                    Chunk.TcpProxyTest(ItemChanging, UnfocusData.Cached(InlineMethod, array, ReplayFromByte));
                    break;
                case 1212:
                    Chunk.RegisterVar(ItemChanging, array);
                    break;
                case 236:
                    Chunk.AddPart(new HttpCache(num, array, b3));
                    break;
                case 235:
                    Chunk.IsDims(new CSharpAmbience(num, array, b3));
                    break;
                case 2150:
                    // For 2150 the record type changes with NotIgnored, AzureADClaims versus
                    // TFChunkChaser. Most other paired ids build the same type for both Chunk
                    // methods.
                    if (NotIgnored)
                    {
                        Chunk.GetBindings(new AzureADClaims(num, array, b3));
                        break;
                    }
                    Chunk.ReadUTF8String(new TFChunkChaser(num, array, b3));
                    break;
                // Ids 438 and 93 are rejected by AddImport. CachePassword is the reader that turns
                // them into CV_SourceFile and FileScanJob.
                case 438:
                    PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid, new object[0]);
                    break;
                case 93:
                    PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid, new object[0]);
                    break;
                // Only FailedMessage is set for id 28, and it is written directly without a null
                // check, so this id needs a non-null ItemChanging. StateHidden stays at the 0 that
                // WritePrepare set.
                case 28:
                    ItemChanging.FailedMessage = FlexCel.Core.TableHeap.ResponseRead(array, 2);
                    Chunk.TestTDelegate(ItemChanging, new TypeExpression(array));
                    break;
                case 512:
                    Chunk.CronSchedule(new AXmlParser(num, array, b3));
                    break;
                case 252:
                    Chunk.TestSeconds(new ResolveResult(num, array, b3));
                    break;
                case 133:
                    Chunk.CreateSet(new SomeResult(num, array, b3));
                    break;
                case 442:
                    if (NotIgnored)
                    {
                        Chunk.WithHeaders(new EmbossEffect(num, array, b3));
                        break;
                    }
                    Chunk.WriteCommit(new EmbossEffect(num, array, b3));
                    break;
                case 211:
                    Chunk.GetSignarture(new DeletesEntity(num, array, b3));
                    break;
                case 2146:
                    Chunk.AccessibleRule(new Analytics(num, array));
                    break;
                // Ids 33 and 545 share one factory call, LogFactory.TestMaxUtc. It is given the id
                // along with InlineMethod, the data and ReplayFromByte, but not b3.
                case 33:
                case 545:
                    Chunk.CloneAndSet(LogFactory.TestMaxUtc(InlineMethod, num, array, ReplayFromByte));
                    break;
                // Id 513 passes the shared ObjChain1.SpecOpts rather than building an object, so
                // its data only feeds WarnException. TestFeeze maps 513, 515, 516 and 517 to the
                // same results as these cases.
                case 513:
                    WarnException(ItemChanging, array);
                    Chunk.HttpUrl4(ItemChanging, ObjChain1.SpecOpts);
                    break;
                case 517:
                    WarnException(ItemChanging, array);
                    Chunk.HttpUrl4(ItemChanging, new OutputReport(array));
                    break;
                case 515:
                    WarnException(ItemChanging, array);
                    Chunk.HttpUrl4(ItemChanging, new CV_integral(array));
                    break;
                // Ids 190 and 189 pass ScriptHost into the record. This is the same host
                // WarnException uses to map StateHidden.
                case 190:
                    Chunk.TypeDefField(ItemChanging, new BulkUpdater(num, array, ScriptHost, b3));
                    break;
                case 189:
                    Chunk.TypeDefField(ItemChanging, new EFCollections(num, array, ScriptHost, b3));
                    break;
                case 638:
                    WarnException(ItemChanging, array);
                    Chunk.HttpUrl4(ItemChanging, new BasePaintBrush(array));
                    break;
                case 519:
                    Chunk.ToBytes(ItemChanging, new OAuthType(num, array, b3));
                    break;
                // Id 225 is one of the two ids WritePrepare never transforms, so FakeInput
                // receives the bytes as read.
                case 225:
                    Chunk.SetStatus(new FakeInput(num, array, b3));
                    break;
                case 226:
                    Chunk.AssertLog(new Manifest(num, array, b3));
                    break;
                // Besides handing Chunk a SpecialPath built from the two borrowed fields and
                // ScriptHost, id 224 updates PrevLineStart from the data through
                // SnippetElement.GetMsgTypeId. BindingParser grows by one for each 224 record.
                case 224:
                    Chunk.AddFormField(new SpecialPath(num, array, Linked, HashCodeMethod, ScriptHost));
                    SnippetElement.GetMsgTypeId(array, ref PrevLineStart);
                    BindingParser++;
                    break;
                case 2173:
                    Chunk.DeleteCalendar(new ScopeEncoder(array, b3));
                    break;
                case 2172:
                    Chunk.ErrorMsg(new SnippetElement(array));
                    break;
                case 2198:
                    Chunk.OnLogMessage(DocumentScript.MapMember(array, b3, BsonObjectId.CurrentTarget));
                    break;
                case 2189:
                    Chunk.TestSetFields(new DefaultModel(num, array));
                    break;
                case 2191:
                    Chunk.GetPushDelta(new PrincipalRoles(num, array, b3));
                    break;
                case 2190:
                    Chunk.CreateFileW(new MyEndpoints(num, array, b3));
                    break;
                case 2192:
                    Chunk.IsSubtypeOf(new CommonUtil(num, array, b3));
                    break;
                case 49:
                    Chunk.MakeOptions(new SubItem(num, array, (Encoding)null));
                    break;
                case 1054:
                    Chunk.RemoveElement(new MailTarget(num, array));
                    break;
                case 146:
                    if (NotIgnored)
                    {
                        Chunk.OpenConnection(new GeneralItemDto(num, array, b3));
                        break;
                    }
                    Chunk.GetBodyStream(new GeneralItemDto(num, array, b3));
                    break;
                case 4188:
                    if (NotIgnored)
                    {
                        Chunk.BaseDirTest(new SubDest2(num, array, b3));
                        break;
                    }
                    Chunk.CheckField(new SubDest2(num, array, b3));
                    break;
                case 2128:
                    Chunk.PercentEncode(new CodedIndex(num, array, b3));
                    break;
                case 659:
                    Chunk.ResolveAlias(new TXFExtensionInfo(num, array, ScriptHost, (Encoding)null));
                    break;
                case 2194:
                    Chunk.GetRegister(new ProviderHelper(num, array, b3));
                    break;
                case 253:
                    WarnException(ItemChanging, array);
                    // Id 253 takes the value that TableHeap.UpdateTestPlan reads from the data
                    // with argument 6 and passes it through Handler1Mock.InjectYield.
                    // WarnException has already filled the target.
                    Chunk.HttpUrl4(ItemChanging, Handler1Mock.InjectYield(FlexCel.Core.TableHeap.UpdateTestPlan(array, 6)));
                    break;
                case 516:
                    WarnException(ItemChanging, array);
                    Chunk.UseHostBuilder(ItemChanging, new ValidateResult(array));
                    break;
                case 214:
                    WarnException(ItemChanging, array);
                    Chunk.BaseTestMethod(ItemChanging, new AtomSpecs(array));
                    break;
                case 520:
                    Chunk.SaveSettings(ItemChanging, new CloudsData(array, ScriptHost));
                    break;
                case 24:
                    // ListAuto.GetValueText gets InlineMethod, the id, the data and
                    // ReplayFromByte; b3 is not passed for this id.
                    Chunk.UnexpectedEnd(ListAuto.GetValueText(InlineMethod, num, array, ReplayFromByte));
                    break;
                case 2196:
                    Chunk.HashSettings(new BsonMaxKey(num, array));
                    break;
                case 566:
                    Chunk.AttachTokens(GuidGenerator.FillProperty(num, array));
                    break;
                case 229:
                    Chunk.ReadProperty(new SimpleAssign(num, array, b3));
                    break;
                // Ids 432 and 2169 build the same type, CorSymVarFlag, and differ only in the
                // third argument, 0 versus 12. Both go to TestPopFirst.
                case 432:
                    Chunk.TestPopFirst(new CorSymVarFlag(num, array, 0, b3));
                    break;
                // Ids 433 and 2170 also pass InlineMethod, ReplayFromByte and Digest to Chunk, and
                // 2171 passes Digest alone.
                case 433:
                    Chunk.BuildAnyQuery(new IndentType(num, array, b3), InlineMethod, ReplayFromByte, Digest);
                    break;
                case 2169:
                    Chunk.TestPopFirst(new CorSymVarFlag(num, array, 12, b3));
                    break;
                case 2170:
                    Chunk.ConvertToList(new ComboBoxWidget(num, array, b3), InlineMethod, ReplayFromByte, Digest);
                    break;
                case 2171:
                    Chunk.ToPerson(new Schedule(num, array, b3), Digest);
                    break;
                case 434:
                    Chunk.FindTypeOrNull(new EnumParser(num, array, b3));
                    break;
                case 446:
                    Chunk.HandleWHidden(new PinnedType(num, array, b3));
                    break;
                case 440:
                    Chunk.DisabledMode1(CommandHelper.RunCodeGen(num, array));
                    break;
                case 2048:
                    Chunk.AddArgs(QSimMeasure.LastSearch2(num, array));
                    break;
                // Id 60 is a continuation id. A 60 that follows another record is read inside
                // WritePrepare, so only one arriving as the record itself reaches this case and
                // goes to ErrExcelInvalid.
                case 60:
                    PartialInvoker.BinaryGcd(XlsErr.ErrExcelInvalid, new object[0]);
                    break;
                // This id and several others below hand Chunk only the raw bytes. Any continuation
                // b3 read for them is not passed on.
                case 21:
                    Chunk.SetTimeout(array);
                    break;
                case 20:
                    Chunk.WriteToFile(array);
                    break;
                case 2204:
                    Chunk.GetQueryObject(array);
                    break;
                case 43:
                    Chunk.PutLCID(array);
                    break;
                case 38:
                    Chunk.DoubleFromYaml(array);
                    break;
                case 39:
                    Chunk.Test1x3(array);
                    break;
                case 40:
                    Chunk.Authenticate(array);
                    break;
                case 41:
                    Chunk.ClearExpired(array);
                    break;
                case 161:
                    Chunk.ApplyTo(new TChartSeriesLinkList(num, array, b3));
                    break;
                case 77:
                    Chunk.TypeMatches(new NullIdChecker(num, array, b3));
                    break;
                case 42:
                    Chunk.AssetRewrite(array);
                    break;
                case 132:
                    Chunk.ApplyMisfire(array);
                    break;
                case 131:
                    Chunk.LoadModule(array);
                    break;
                case 129:
                    Chunk.BuildInfo(array);
                    break;
                case 157:
                    Chunk.CreateTemplate(array);
                    break;
                case 158:
                    Chunk.OnValidate(new FileTable(num, array, b3));
                    break;
                case 2174:
                    Chunk.InputType(new ContainerDto(num, array, b3));
                    break;
                case 430:
                    Chunk.OptimizeMacros(new EventPrompt(num, array, b3));
                    break;
                case 23:
                    Chunk.FindSource(new SessionMock(num, array, b3));
                    break;
                case 35:
                case 547:
                    Chunk.ShowHelp(new ConnectionEx(num, array, b3));
                    break;
                case 140:
                    Chunk.ForJob(new SearchAddress(num, array, b3));
                    break;
                case 66:
                    Chunk.GetHypothesis(new LazyLogger(num, array, b3));
                    break;
                case 448:
                    Chunk.GetUsingScope(new BaseTool(num, array, b3));
                    break;
                case 445:
                    Chunk.GetReadPoint(new SetterBinder(num, array, b3));
                    break;
                case 222:
                    Chunk.TestIfContext(new FieldSig(num, array, b3));
                    break;
                case 61:
                    if (NotIgnored)
                    {
                        Chunk.LogOutResponse(new GenericArg(num, array, b3));
                        break;
                    }
                    Chunk.AcquireToken(new GenericArg(num, array, b3));
                    break;
                case 574:
                    Chunk.MakeMethod(new FailFastLogger(num, array));
                    break;
                case 65:
                    Chunk.QuoteWraps2(new MainDialog(num, array));
                    break;
                case 29:
                    Chunk.GetStoryboard(new FieldMapper(num, array, b3));
                    break;
                case 160:
                    Chunk.ReadPointers(new ThunkSym32(num, array, b3));
                    break;
                case 128:
                    Chunk.TestSparse(new JsonMessage(num, array, b3));
                    break;
                case 176:
                    Chunk.ErrorInImport2(new MvxException(num, array, b3));
                    break;
                // All of these ids build a MongoIndex and go to CodeFor when NotIgnored is true.
                // When it is false, this first group goes to WriteSchema and the next group (205,
                // 220, 2148, 2177) goes to BadCodec.
                case 208:
                case 209:
                case 210:
                case 213:
                case 227:
                    if (NotIgnored)
                    {
                        Chunk.CodeFor(new MongoIndex(num, array, b3));
                        break;
                    }
                    Chunk.WriteSchema(new MongoIndex(num, array, b3));
                    break;
                case 205:
                case 220:
                case 2148:
                case 2177:
                    if (NotIgnored)
                    {
                        Chunk.CodeFor(new MongoIndex(num, array, b3));
                        break;
                    }
                    Chunk.BadCodec(new MongoIndex(num, array, b3));
                    break;
                // The SimpleThunk ids split the same way: ParseGetAcl when NotIgnored is true, and
                // otherwise BadCodec for this group or WriteSchema for the group below it.
                case 2050:
                case 2051:
                case 2052:
                case 2053:
                case 2054:
                case 2055:
                case 2058:
                    if (NotIgnored)
                    {
                        Chunk.ParseGetAcl(new SimpleThunk(num, array, b3));
                        break;
                    }
                    Chunk.BadCodec(new SimpleThunk(num, array, b3));
                    break;
                case 177:
                case 178:
                case 180:
                case 181:
                case 182:
                case 197:
                case 240:
                case 241:
                case 242:
                case 244:
                case 245:
                case 247:
                case 251:
                case 256:
                case 2060:
                case 2061:
                case 2062:
                case 2063:
                case 2064:
                    if (NotIgnored)
                    {
                        Chunk.ParseGetAcl(new SimpleThunk(num, array, b3));
                        break;
                    }
                    Chunk.WriteSchema(new SimpleThunk(num, array, b3));
                    break;
                case 2136:
                    Chunk.EndPeekMessage(new RoleIds(num, array, b3));
                    break;
                case 2137:
                    Chunk.ContainsSingle(new TheBuildMethod(num, array, b3));
                    break;
                case 4168:
                    Chunk.SetMember(new MvxMessage(num, array, b3));
                    break;
                case 97:
                    Chunk.CacheIndex(array);
                    break;
                case 27:
                    Chunk.KeyDown1(new NodeSubsystems(num, array, b3));
                    break;
                case 26:
                    Chunk.DoMiter(new BinderKiller(num, array, b3));
                    break;
                case 125:
                    Chunk.PostParameter(new DocumentType(num, array, ScriptHost, b3));
                    break;
                case 85:
                    Chunk.SetTargetUri(array);
                    break;
                case 153:
                    Chunk.EncryptWith(array);
                    break;
                case 549:
                    Chunk.AddAndWait(new DisposeHandler(num, array, b3));
                    break;
                case 184:
                    Chunk.AddBeforeStart(new KeyProcessor(num, array, b3));
                    break;
                case 185:
                    Chunk.ElementSizeOf(new GuidParser(num, array, b3));
                    break;
                case 425:
                    Chunk.ValidateFloat(new WValue(num, array, b3));
                    break;
                case 426:
                    Chunk.IsMaxima(new ListEx(num, array, b3));
                    break;
                case 427:
                    Chunk.TestReturn(new SparkleUser(num, array));
                    break;
                case 4097:
                    Chunk.ReadInt16(array);
                    break;
                case 2206:
                    Chunk.WrapAccessor(new EventCall(num, array, b3));
                    break;
                case 2205:
                    Chunk.TogglePause(new WindowsLive(num, array, b3));
                    break;
                case 2215:
                    Chunk.OnProcessExit(new CompileSass(num, array, b3));
                    break;
                // Installs the transform that later reads in this class apply to the data. This 47
                // record was itself read before the new transform existed, so FlowBranching sees
                // it raw unless an earlier transform was already in place. The record is never
                // passed to Chunk.
                case 47:
                    {
                        FlowBranching FlowBranching = new FlowBranching(num, array, false, b3);
                        StopOnEof.OwnerType = FlowBranching.BeginProperty(StopOnEof.WrapperLogger);
                        // When BeforeSelf rejects the current WrapperLogger and TestDelete returns
                        // true, the handler gets one more chance. An OnPasswordEventArgs carrying
                        // TrackingNumber is passed to ScriptName, its Password replaces
                        // WrapperLogger, and the transform is rebuilt from it.
                        if (!StopOnEof.OwnerType.BeforeSelf(StopOnEof.WrapperLogger) && StopOnEof.TestDelete())
                        {
                            OnPasswordEventArgs OnPasswordEventArgs = new OnPasswordEventArgs(StopOnEof.TrackingNumber);
                            StopOnEof.ScriptName(OnPasswordEventArgs);
                            StopOnEof.WrapperLogger = OnPasswordEventArgs.Password;
                            StopOnEof.OwnerType = FlowBranching.BeginProperty(StopOnEof.WrapperLogger);
                        }
                        // A value rejected again after that one retry, or rejected when TestDelete
                        // returned false, goes to PartialInvoker.BinaryGcd with
                        // ErrInvalidPassword.
                        if (!StopOnEof.OwnerType.BeforeSelf(StopOnEof.WrapperLogger))
                        {
                            PartialInvoker.BinaryGcd(XlsErr.ErrInvalidPassword, new object[0]);
                        }
                        break;
                    }
                case 18:
                    if (NotIgnored)
                    {
                        Chunk.WhenCompleteDo(new VaryByAdded(num, array, b3));
                        break;
                    }
                    Chunk.GetFFuncType(new VaryByAdded(num, array, b3));
                    break;
                case 25:
                    Chunk.Process1(new StateFlags(num, array, b3));
                    break;
                case 99:
                    Chunk.TryGetMember(new TraceLog(num, array, b3));
                    break;
                case 221:
                    Chunk.DumpTree(new ByteConstant(num, array, b3));
                    break;
                case 19:
                    if (NotIgnored)
                    {
                        Chunk.IntParse(new TimerMessage(num, array, b3));
                        break;
                    }
                    Chunk.Constantify(new TimerMessage(num, array, b3));
                    break;
                case 2151:
                    if (NotIgnored)
                    {
                        Chunk.LoadNameStream(ToUnixTime.DrawShape(num, array, b3));
                        break;
                    }
                    Chunk.OnFrameLeave(ToUnixTime.DrawShape(num, array, b3));
                    break;
                case 134:
                    if (NotIgnored)
                    {
                        Chunk.AddedOverload(new JContainer(num, array, b3));
                        break;
                    }
                    Chunk.OnProcessExit(new JContainer(num, array, b3));
                    break;
                case 92:
                    if (NotIgnored)
                    {
                        Chunk.GetTags(new ResponseIds(num, array, b3));
                        break;
                    }
                    Chunk.ReplaceMode2(new ResponseIds(num, array, b3));
                    break;
                case 91:
                    Chunk.LoadAssemblies(new RgbFunction(num, array, b3));
                    break;
                case 431:
                    Chunk.OnDeleted(new ErrorCodeProc(num, array, b3));
                    break;
                case 444:
                    Chunk.WithinPolygon(new QueryConstants(num, array, b3));
                    break;
                case 141:
                    Chunk.BuildCommand(array);
                    break;
                case 34:
                    Chunk.GeoNearAs(array);
                    break;
                case 64:
                    Chunk.Receive(array);
                    break;
                case 439:
                    Chunk.IsCopyComplete(array);
                    break;
                case 14:
                    Chunk.FromUrl(array);
                    break;
                case 218:
                    Chunk.IsMono(new PosConverter(num, array, b3));
                    break;
                case 2202:
                    Chunk.LastError(new JobStoreCMT(num, array, b3));
                    break;
                case 2211:
                    Chunk.MultipleLet(new TXlsxBandFormat(num, array, b3));
                    break;
                case 13:
                    Chunk.GetSetPublic(array);
                    break;
                case 12:
                    Chunk.RegisterCore(array);
                    break;
                case 352:
                    Chunk.Sequence(array);
                    break;
                case 449:
                    Chunk.SetFields(new MockDatabase(num, array, b3));
                    break;
                case 2049:
                    if (NotIgnored)
                    {
                        Chunk.ToDecimal(new SparkleUI(num, array, b3));
                        break;
                    }
                    Chunk.PopScanbeam(new SparkleUI(num, array, b3));
                    break;
                case 2059:
                    Chunk.TestSelectMany(new ChildSource(num, array, b3));
                    break;
                case 2147:
                    Chunk.GetSetting3(new UdtSym(num, array, b3));
                    break;
                case 441:
                    Chunk.CreateDB(new ErrorLogger(num, array, b3));
                    break;
                case 154:
                case 156:
                case 2200:
                    Chunk.TestException(new GetImage(num, array, b3));
                    break;
                case 2180:
                case 2181:
                case 2182:
                case 2183:
                case 2184:
                case 2185:
                case 2186:
                    Chunk.SpinCpu(new BarCommand(num, array, b3));
                    break;
                case 2067:
                    Chunk.StartPeek(new ColorsFixture(num, array, b3));
                    break;
                case 2166:
                    Chunk.ResourceExists(new SampleWcf(num, array, b3));
                    break;
                case 317:
                    Chunk.KeyDown(new TExtraShapeOptionsRecord(num, array, b3));
                    break;
                case 2203:
                    Chunk.TestOneDouble(new CacheDecorator(num, array, b3));
                    break;
                case 2188:
                    Chunk.GetKeyMapping1(new Constraint(num, array, b3));
                    break;
                case 2199:
                    Chunk.CleanFiles(new ZoomType(num, array, b3));
                    break;
                case 15:
                    Chunk.AppendTo(array);
                    break;
                case 17:
                    Chunk.CreateBuilder(array);
                    break;
                case 16:
                    Chunk.ReleaseReader(array);
                    break;
                case 95:
                    Chunk.IsMacro(array);
                    break;
                case 130:
                    Chunk.AreEquivalent(array);
                    break;
                case 151:
                    Chunk.ToByte(new SecureData(num, array));
                    break;
                case 152:
                    Chunk.AppendArgument(new OutputVisitor(num, array, b3));
                    break;
                case 2187:
                    Chunk.GetForm(new AliasContext(num, array, b3));
                    break;
                case 233:
                    Chunk.RegisterMember(new MediumNode(num, array, b3));
                    break;
                case 1048:
                case 1084:
                    Chunk.Process32First(new PanTool(num, array, b3));
                    break;
                case 174:
                    Chunk.OnRender(new QuartzServer(num, array, b3));
                    break;
                case 175:
                    Chunk.MyCommand(new MatchUtil(num, array, b3));
                    break;
                case 144:
                    Chunk.DefineMethods(new JConstructor(num, array, b3));
                    break;
                case 2197:
                    Chunk.KeepCursor(new MvxCoordinates(num, array, b3));
                    break;
                case 2164:
                    Chunk.ReadTextFrom(new CachedMethods(num, array, b3));
                    break;
                case 319:
                    Chunk.AddValues(new BulkReadResult(num, array, b3));
                    break;
                case 351:
                    Chunk.ReadUInt32(new ModelValidator(num, array, b3));
                    break;
                case 155:
                    Chunk.DwordDiv(array);
                    break;
                case 51:
                    Chunk.AddConverter(array);
                    break;
                case 80:
                    Chunk.BuildDialog(new ViewInput(num, array, b3));
                    break;
                case 82:
                    if (NotIgnored)
                    {
                        Chunk.ScaleRectangle(new TypedArraySeq(num, array, b3));
                        break;
                    }
                    Chunk.AddGlobalValue(new TypedArraySeq(num, array, b3));
                    break;
                case 437:
                    if (NotIgnored)
                    {
                        Chunk.BuildTextMap(new SparkleGit(num, array, b3));
                        break;
                    }
                    Chunk.GetAliasOrName(new SparkleGit(num, array, b3));
                    break;
                case 81:
                    if (NotIgnored)
                    {
                        Chunk.Substitute1(new FlashTarget(num, array, b3));
                        break;
                    }
                    Chunk.SaveStreamHead(new FlashTarget(num, array, b3));
                    break;
                case 429:
                    Chunk.ShowEmailList(new HttpMultipart(num, array, b3));
                    break;
                // LabelStatement.OnClose examines the data. When it returns true, the raw bytes
                // and b3 go to MarkLine; otherwise they are wrapped in a BitVector16 for
                // BuildEvent.
                case 2152:
                    if (LabelStatement.OnClose(array))
                    {
                        Chunk.MarkLine(array, b3);
                        break;
                    }
                    Chunk.BuildEvent(new BitVector16(num, array, b3));
                    break;
                case 2162:
                case 2168:
                    Chunk.MatchNumber(new MainWindow(num, array, b3));
                    break;
                case 2161:
                    Chunk.AsExpando(new ViewController(num, array, b3));
                    break;
                case 2167:
                    Chunk.WriteCache(new DockDelegate(num, array, b3));
                    break;
                case 4098:
                    Chunk.ChooseNextTest(new HashSetHelper(num, array, b3));
                    break;
                case 4197:
                    Chunk.GenerateCode(ItemChanging, new Balancing(num, array));
                    break;
                // These ids are read, with any continuation, and then not passed to Chunk. They
                // still reach VisitGetItem after the switch.
                case 89:
                case 90:
                case 215:
                case 237:
                case 239:
                case 255:
                case 353:
                case 450:
                case 523:
                case 4192:
                case 4200:
                    break;
                // Any other id falls back to CreateAsync. The NotIgnored choice then sends the
                // record to RunObservable when true or OnProcessExit when false.
                default:
                    {
                        ContinueType record = CreateAsync(NotIgnored, num, array, b3);
                        if (NotIgnored)
                        {
                            Chunk.RunObservable(record);
                        }
                        else
                        {
                            Chunk.OnProcessExit(record);
                        }
                        break;
                    }
            }
            // Every case ends in a break, so this call follows each branch that returns normally,
            // the dropped ids included.
            Chunk.VisitGetItem(num);
        }

        /// <summary>
        /// Splits on 4096: ids above it become RegistryImport and all others become BsonException.
        /// Example: id 4099 gives a RegistryImport, id 4096 gives a BsonException. Data and
        /// Continuation are passed through unchanged.
        /// </summary>
        private ContinueType CreateAsync(bool NotIgnored, int RecordId, byte[] Data, MongoGridFS Continuation)
        {
            if (RecordId > 4096)
            {
                return new RegistryImport(RecordId, Data, Continuation);
            }
            return new BsonException(RecordId, Data, Continuation);
        }

        /// <summary>
        /// The shared first step of AddImport, SetElement, OpenRead, TestFeeze, IsValidToken and
        /// CachePassword. It takes the id and length from BannerStyle, reads and transforms the
        /// data, resets the target's fields, then advances BannerStyle and gathers continuations.
        /// Continuation stays null unless IsNested is false and the newly loaded header is a
        /// continuation id.
        /// </summary>
        private void WritePrepare(NullLiteral Record, out int RecordId, out byte[] Data, out MongoGridFS Continuation)
        {
            RecordId = BannerStyle.DummyParameter;
            Data = new byte[BannerStyle.MaxVersion];
            LoopEnd.AssertLess(Data, Data.Length);
            Continuation = null;
            if (StopOnEof.OwnerType != null && RecordId != 2057 && RecordId != 225)
            {
                // For id 133, the value at the start of the data is read by UpdateTestPlan before
                // the transform and written back by WriteFatHeader afterwards. SomeResult
                // therefore gets that leading value as read, while the rest is transformed.
                long savedHeader = 0L;
                if (RecordId == 133)
                {
                    savedHeader = FlexCel.Core.TableHeap.UpdateTestPlan(Data, 0);
                }
                Data = StopOnEof.OwnerType.GetDestPath(Data, LoopEnd.PipelineHooks - Data.Length, 0, Data.Length, Data.Length);
                if (RecordId == 133)
                {
                    FlexCel.Core.TableHeap.WriteFatHeader(Data, 0, savedHeader);
                }
            }
            // A null Record is allowed, and OpenRead, IsValidToken and CachePassword pass one.
            // SourcePaths comes from BitConverter.ToUInt16 at offset 0, which uses the machine's
            // byte order. Because the test is length greater than 2, data of exactly two bytes
            // also gives 0.
            if (Record != null)
            {
                if (Data.Length > 2)
                {
                    Record.SourcePaths = BitConverter.ToUInt16(Data, 0);
                }
                else
                {
                    Record.SourcePaths = 0;
                }
                // Both fields start at 0 for every record, so a NullLiteral reused across records
                // does not keep values from an earlier one. WarnException overwrites them only in
                // the cases that call it.
                Record.FailedMessage = 0;
                Record.StateHidden = 0;
            }
            // The continuation test runs on the header just loaded. MyHandler reads every
            // consecutive continuation record and leaves the first other header in BannerStyle for
            // the next call.
            if (!IsNested)
            {
                LoopEnd.AssertLess(BannerStyle.IsArbiter, BannerStyle.Threshold);
                switch (BannerStyle.DummyParameter)
                {
                    case 60:
                    case 1084:
                    case 2066:
                    case 2165:
                    case 2175:
                    case 2207:
                        Continuation = MyHandler();
                        break;
                }
                return;
            }
            // When nested, no header is read. The planted id 10 with length 0 becomes the next
            // record and is read as an empty array.
            BannerStyle.DummyParameter = 10;
            BannerStyle.MaxVersion = 0L;
        }

        /// <summary>
        /// Reads one record and returns it as a ContinueType instead of passing it to Chunk. Listed
        /// ids, mostly above 4096, map to specific types; any other id goes through CreateAsync
        /// with NotIgnored false. Ids 2205, 2206 and 2215, which AddImport hands to Chunk, are
        /// returned here as the same types. The id reaches VisitGetItem before the method returns.
        /// </summary>
        internal override ContinueType SetElement(NullLiteral SiteBase)
        {
            int num;
            byte[] array;
            MongoGridFS MongoGridFS;
            WritePrepare(SiteBase, out num, out array, out MongoGridFS);
            ContinueType result = null;
            switch (num)
            {
                case 4147:
                    result = new AdoConstants(num, array, MongoGridFS);
                    break;
                case 4148:
                    result = new Conical(num, array, MongoGridFS);
                    break;
                case 2130:
                    result = new ProviderTypes(num, array, MongoGridFS);
                    break;
                case 2131:
                    result = new GrantTypes(num, array, MongoGridFS);
                    break;
                // This is the only case here built by a factory. TimeSpanUnits.SkipIf receives
                // InlineMethod and ReplayFromByte instead of the continuation.
                case 4177:
                    result = TimeSpanUnits.SkipIf(InlineMethod, num, array, ReplayFromByte);
                    break;
                case 4146:
                    result = new TeamsSample(num, array, MongoGridFS);
                    break;
                case 4196:
                    result = new CV_EXPROCFLAGS(num, array, MongoGridFS);
                    break;
                case 4099:
                    result = new ProcessRunner(num, array, MongoGridFS);
                    break;
                case 4170:
                    result = new FakePolicy4(num, array, MongoGridFS);
                    break;
                case 4187:
                    result = new BecomeMaster(num, array, MongoGridFS);
                    break;
                case 4132:
                    result = new NullPointer(num, array, MongoGridFS);
                    break;
                case 4133:
                    result = new HomeView(num, array, MongoGridFS);
                    break;
                case 4109:
                    result = new Int32JsonToken(num, array, MongoGridFS);
                    break;
                case 4175:
                    result = new ObjChain2(num, array, MongoGridFS);
                    break;
                case 4125:
                    result = new NLogEvents(num, array, MongoGridFS);
                    break;
                case 4194:
                    result = new AllUsersReader(num, array, MongoGridFS);
                    break;
                case 4127:
                    result = new ManualMapper(num, array, MongoGridFS);
                    break;
                case 4161:
                    result = new CorMethodAttr(num, array, MongoGridFS);
                    break;
                case 4116:
                    result = new RuntimeContext(num, array, MongoGridFS);
                    break;
                case 4154:
                    result = new FullInput(num, array, MongoGridFS);
                    break;
                case 4117:
                    result = new MockNormalMode(num, array, MongoGridFS);
                    break;
                case 4163:
                    result = new ConfigA(num, array, MongoGridFS);
                    break;
                case 4102:
                    result = new TFChunkDb(num, array, MongoGridFS);
                    break;
                case 4164:
                    result = new LeafBitfield(num, array, MongoGridFS);
                    break;
                case 4135:
                    result = new BindingContext(num, array, MongoGridFS);
                    break;
                case 4176:
                    result = new RoleTransfer(num, array, MongoGridFS);
                    break;
                case 2155:
                    result = new FileSystemFile(num, array, MongoGridFS);
                    break;
                case 4149:
                    result = new Int128(num, array, MongoGridFS);
                    break;
                case 4106:
                    result = new SimpleJson(num, array, MongoGridFS);
                    break;
                case 4103:
                    result = new UnassignSeat(num, array, MongoGridFS);
                    break;
                case 4107:
                    result = new EventSpec(num, array, MongoGridFS);
                    break;
                case 4105:
                    result = new HelloJob(num, array, MongoGridFS);
                    break;
                case 4189:
                    result = new ColorJob(num, array, MongoGridFS);
                    break;
                case 4198:
                    result = new SeatsReserved(num, array, MongoGridFS);
                    break;
                case 4134:
                    result = new ZeroIdChecker(num, array, MongoGridFS);
                    break;
                case 4174:
                    result = new FileExtensions(num, array, MongoGridFS);
                    break;
                case 4126:
                    result = new IndexOptions(num, array, MongoGridFS);
                    break;
                case 4128:
                    result = new SelectionLayer(num, array, MongoGridFS);
                    break;
                case 4122:
                    result = new LogReader(num, array, MongoGridFS);
                    break;
                case 4119:
                    result = new ArraySeq_uint(num, array, MongoGridFS);
                    break;
                case 4120:
                    result = new ArrayIndexCast(num, array, MongoGridFS);
                    break;
                case 4121:
                    result = new ConnectionMode(num, array, MongoGridFS);
                    break;
                case 4158:
                    result = new Foreach(num, array, MongoGridFS);
                    break;
                case 4123:
                    result = new DockToolButton(num, array, MongoGridFS);
                    break;
                case 4159:
                    result = new CastType(num, array, MongoGridFS);
                    break;
                case 4157:
                    result = new AzureADGraph(num, array, MongoGridFS);
                    break;
                case 4124:
                    result = new ClassD(num, array, MongoGridFS);
                    break;
                case 4108:
                    result = new LogOnModel(num, array, MongoGridFS);
                    break;
                case 2212:
                    result = new HostBase(num, array, MongoGridFS);
                    break;
                case 4129:
                    result = new SkipClause(num, array, MongoGridFS);
                    break;
                case 2206:
                    result = new EventCall(num, array, MongoGridFS);
                    break;
                case 2205:
                    result = new WindowsLive(num, array, MongoGridFS);
                    break;
                case 2215:
                    result = new CompileSass(num, array, MongoGridFS);
                    break;
                default:
                    result = CreateAsync(false, num, array, MongoGridFS);
                    break;
            }
            Chunk.VisitGetItem(num);
            return result;
        }

        /// <summary>
        /// Reads the current record with no NullLiteral to fill and wraps it as a BsonException
        /// with its continuation, whatever its id. The id is still reported to VisitGetItem.
        /// </summary>
        internal override BsonException OpenRead()
        {
			int num;
			byte[] array;
			MongoGridFS mongoGridFS;
			this.WritePrepare(null, out num, out array, out mongoGridFS);
			Chunk.VisitGetItem(num);
			return new BsonException(num, array, mongoGridFS);
		}

        /// <summary>
        /// Returns a PayBillDialog only for ids 513, 515, 516 and 517, built as AddImport builds
        /// them. Any other id is consumed and gives null. VisitGetItem runs before the switch, so
        /// the id is reported in every case.
        /// </summary>
        internal override PayBillDialog TestFeeze(NullLiteral OAuthConsumers)
        {
            int num;
            byte[] array;
            MongoGridFS b3;
            WritePrepare(OAuthConsumers, out num, out array, out b3);
            Chunk.VisitGetItem(num);
            switch (num)
            {
                case 513:
                    WarnException(OAuthConsumers, array);
                    return ObjChain1.SpecOpts;
                case 517:
                    WarnException(OAuthConsumers, array);
                    return new OutputReport(array);
                case 515:
                    WarnException(OAuthConsumers, array);
                    return new CV_integral(array);
                case 516:
                    WarnException(OAuthConsumers, array);
                    return new ValidateResult(array);
            }
            return null;
        }

		/// <summary>
		/// Returns a ProxyDetector only for id 2057, the type SaveToDisk also builds for it, with
		/// data that WritePrepare never transforms. Any other id is consumed and gives null.
		/// </summary>
		internal override ProxyDetector IsValidToken()
		{
			int num;
			byte[] array;
			MongoGridFS mongoGridFS;
			this.WritePrepare(null, out num, out array, out mongoGridFS);
			Chunk.VisitGetItem(num);
			ProxyDetector result;
			if (num != 2057)
			{
				result = null;
			}
			else
			{
				result = new ProxyDetector(num, array, mongoGridFS);
			}
			return result;
		}

        /// <summary>
        /// Accepts only ids 93 and 438, which AddImport sends to ErrExcelInvalid. Id 93 becomes a
        /// FileScanJob that also gets InlineMethod and ReplayFromByte, 438 becomes a CV_SourceFile,
        /// and any other id gives null. In every case the record is consumed and its id reported to
        /// VisitGetItem.
        /// </summary>
        internal override ContinueType CachePassword()
        {
            int num;
            byte[] array;
            MongoGridFS b3;
            WritePrepare(null, out num, out array, out b3);
            ContinueType result = null;
            switch (num)
            {
                case 93:
                    result = new FileScanJob(num, array, InlineMethod, ReplayFromByte, b3);
                    break;
                case 438:
                    result = new CV_SourceFile(num, array, b3);
                    break;
            }
            Chunk.VisitGetItem(num);
            return result;
        }

    }
}
