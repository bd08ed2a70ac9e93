using System;
using System.NSDiag.Generic;
using System.NSDiag;
#if (FRAMEWORK30)
using System.Linq;
#endif

#if FRAMEWORK30
using System.Data.Linq.Mapping;
#endif
using System.Security;


namespace FlexCel.Core
{
	internal class ListAuto
	{
		private readonly List<TParsedToken> Tokens;

		internal ListAuto()
		{
			Tokens = new List<TParsedToken>();
		}

		internal TParsedToken this[int index]
		{
			get
			{
				return Tokens[index];
			}
			set
			{
				Tokens[index] = value;
			}
		}

		internal int CornerRadius
		{
			get
			{
				return Tokens.Count;
			}
		}

		internal void RunAsPrompt(TParsedToken Token)
		{
			Tokens.Add(Token);
		}

		internal void TryGetProvider(int Index, TParsedToken Token)
		{
			Tokens.Insert(Index, Token);
		}

		internal void UpdateContent(int Index)
		{
			Tokens.RemoveAt(Index);
		}

		internal void CreateRequest(TParsedTokenList Source)
		{
			foreach (TParsedToken cd in (IEnumerable)Source)
			{
				Tokens.Add(cd);
			}
		}

		internal void Unprotect()
		{
			Tokens.Clear();
		}

		internal TParsedTokenList SafeToString()
		{
			return new TParsedTokenList(Tokens.ToArray());
		}

		public static TParsedToken AsRedirect(TOperator Op)
		{
			switch (Op)
			{
				case TOperator.Neg:
					return UpdateHelper.MainQueue;

				case TOperator.UPlus:
					return FakeController.PipelineItems;

				case TOperator.Percent:
					return GrandChild.Summary;

				case TOperator.Power:
					return CaretData.NewPageBlob;

				case TOperator.Mul:
					return CompileHogan.Chunk;

				case TOperator.Div:
					return TEvalState.AddMore;

				case TOperator.Add:
					return PixelOp.FormPost;

				case TOperator.Sub:
					return NewsSkillState.Feature;

				case TOperator.Concat:
					return AtomicBoolean.ColorDodge;

				case TOperator.GE:
					return AjaxController.LayoutTurkishF;

				case TOperator.LE:
					return BpRelSym32.EditorOptions;

				case TOperator.NE:
					return Client2.Lighten;

				case TOperator.EQ:
					return TypeInference.ClassLayout;

				case TOperator.LT:
					return Reader.Writer;

				case TOperator.GT:
					return StructInfo.VersionString;
			}
			return new ListComparer(2, (TParsedTokenKind)checked((byte)Op));
		}

		public static TFunctionToken OnGotFocus(TParsedTokenKind TokenKind, TWorksheetFunctionInfo Handler, byte ArgCount, TTokenCache Evaluators)
		{
			TFunctionToken Result;
			if (Evaluators.GetToDoIntent(Handler.Counter6, TokenKind, ArgCount, out Result))
				return Result;
			TFunctionAndCache Args;
			Args.IgnoreFinal = Handler;
			Args.Unknown = Evaluators;
			Result = CreateEvaluator(TokenKind, Args, ArgCount);
			return Result;
		}

		private static TFunctionToken CreateEvaluator(TParsedTokenKind localValue, TFunctionAndCache field, byte storeInDb)
		{
			switch (field.IgnoreFinal.Counter6)
			{
				case 0:
					return new Caching(storeInDb, localValue, field);

				case 169:
					return new AzureAdOptions(storeInDb, localValue, field);

				case 347:
					return new KnownLayer(storeInDb, localValue, field);

				case 1:
					return new TimedLock(storeInDb, localValue, field);

				case 31:
					return new HttpSendPart(localValue, field);

				case 32:
					return new EraserTool(localValue, field);

				case 115:
					return new CommitsSample(storeInDb, localValue, field);

				case 116:
					return new Scopes(storeInDb, localValue, field);

				case 112:
					return new SingleVNode(localValue, field);

				case 113:
					return new SimpleObject(localValue, field);

				case 118:
					return new ThisIsNoJoke(localValue, field);

				case 111:
					return new XmlModeInfo(localValue, field);

				case 214:
					return new OAuthProvider(localValue, field);

				case 119:
					return new SomeResource(localValue, field);

				case 124:
					return new IdMap2(storeInDb, localValue, field);

				case 336:
					return new EmptyCast(storeInDb, localValue, field);

				case 117:
					return new ArrayShape(localValue, field);

				case 114:
					return new LinqToMongo(localValue, field);

				case 30:
					return new TransformToSsa(localValue, field);

				case 82:
					return new StateReport(storeInDb, localValue, field);

				case 162:
					return new StartBuilder(localValue, field);

				case 120:
					return new HostInstaller(storeInDb, localValue, field);

				case 48:
					return new MockLambda(localValue, field);

				case 33:
					return new OrderResponses(localValue, field);

				case 121:
					return new PauseSession(localValue, field);

				case 130:
					return new HttpService(localValue, field);

				case 131:
					return new ModuleMetadata(localValue, field);

				case 13:
					return new IndexStreams(storeInDb, localValue, field);

				case 14:
					return new JsonScanner(storeInDb, localValue, field);

				case 359:
					return new FakeRouteCache(storeInDb, localValue, field);

				case 34:
					return new ObjectParser(localValue, field);

				case 35:
					return new MapReduce(localValue, field);

				case 36:
					return new FooCommand(storeInDb, localValue, field);

				case 37:
					return new ListBlockItem(storeInDb, localValue, field);

				case 38:
					return new JumpType(localValue, field);

				case 4:
					return new BsonMemberMap(storeInDb, localValue, field);

				case 5:
					return new TagReader(storeInDb, localValue, field);

				case 361:
					return new SpecialsBag(storeInDb, localValue, field);

				case 6:
					return new CorDebugClass(storeInDb, localValue, field);

				case 363:
					return new RpcType(storeInDb, localValue, field);

				case 7:
					return new EpochRecordDto(storeInDb, localValue, field);

				case 362:
					return new Animal(storeInDb, localValue, field);

				case 183:
					return new CurrentChain(storeInDb, localValue, field);

				case 321:
					return new FieldRVATable(storeInDb, localValue, field);

				case 8:
					return new SourceMethod(storeInDb, localValue, field);

				case 9:
					return new XXHashUnsafe(storeInDb, localValue, field);

				case 75:
					return new ScriptResult(storeInDb, localValue, field);

				case 76:
					return new GetEventPrompt(localValue, field);

				case 77:
					return new AssocFn(localValue, field);

				case 83:
					return new HttpBeginSend(localValue, field);

				case 39:
					return new BsonInt32(localValue, field);

				case 27:
					return new CustomFrame(localValue, field);

				case 24:
					return new JsonController(localValue, field);

				case 288:
					return new MINMAXINFO(localValue, field);

				case 212:
					return new IteratorStorey(localValue, field);

				case 213:
					return new AttrRegRel(localValue, field);

				case 279:
					return new GuyWithService(localValue, field);

				case 298:
					return new TenantType(localValue, field);

				case 285:
					return new OrderUpdated(localValue, field);

				case 21:
					return new TwoExtension(localValue, field);

				case 25:
					return new InternalType(localValue, field);

				case 22:
					return new UpdateSettings(localValue, field);

				case 109:
					return new HttpMessage(storeInDb, localValue, field);

				case 23:
					return new ReaderBase(localValue, field);

				case 337:
					return new BaseCalendar(localValue, field);

				case 63:
					return new UriElement(localValue, field);

				case 26:
					return new PersonRaw(localValue, field);

				case 20:
					return new DetailDto(localValue, field);

				case 197:
					return new HashSetList(storeInDb, localValue, field);

				case 184:
					return new ManualEncoding(localValue, field);

				case 276:
					return new Endpoint(localValue, field);

				case 299:
					return new CV_prmode(localValue, field);

				case 344:
					return new BsonDouble(storeInDb, localValue, field);

				case 148:
					return new MvxException(storeInDb, localValue, field);

				case 342:
					return new MongoDBRef(localValue, field);

				case 343:
					return new ChromedEnpoint(localValue, field);

				case 15:
					return new GetResult(localValue, field);

				case 16:
					return new Type1Point2(localValue, field);

				case 17:
					return new TrieUriRouter(localValue, field);

				case 18:
					return new CV_prop(localValue, field);

				case 19:
					return new MessageChunk(localValue, field);

				case 97:
					return new Importer(localValue, field);

				case 98:
					return new XObjectWrapper(localValue, field);

				case 99:
					return new ConsoleSpinner(localValue, field);

				case 229:
					return new RtlPlugin(localValue, field);

				case 230:
					return new RevertsSample(localValue, field);

				case 231:
					return new ByteConstant(localValue, field);

				case 232:
					return new RootContext(localValue, field);

				case 233:
					return new AbstractType(localValue, field);

				case 234:
					return new NullableEnums(localValue, field);

				case 345:
					return new CommandHelper(storeInDb, localValue, field);

				case 346:
					return new PortSetting(localValue, field);

				case 65:
					return new HumanGender(localValue, field);

				case 140:
					return new TempDirectory(localValue, field);

				case 67:
					return new CSDemo(localValue, field);

				case 68:
					return new OperatorMethod(localValue, field);

				case 69:
					return new NullableType(localValue, field);

				case 220:
					return new ListOfIds(storeInDb, localValue, field);

				case 351:
					return new Launchpad2(localValue, field);

				case 66:
					return new XrdsDocument(localValue, field);

				case 141:
					return new LogOnModel(localValue, field);

				case 71:
					return new XshdReference(localValue, field);

				case 72:
					return new Desaturate(localValue, field);

				case 73:
					return new UShortConstant(localValue, field);

				case 70:
					return new MvxCommand(storeInDb, localValue, field);

				case 74:
					return new Charge(localValue, field);

				case 221:
					return new MySubSource(localValue, field);

				case 261:
					return new MvxTypeCache(localValue, field);

				case 2:
					return new LeaseDuration(localValue, field);

				case 3:
					return new StringCoda(localValue, field);

				case 126:
					return new ArgbFixture(localValue, field);

				case 127:
					return new CommandC(localValue, field);

				case 128:
					return new BlackVal(localValue, field);

				case 129:
					return new FieldMapper(localValue, field);

				case 190:
					return new SubClassMap(localValue, field);

				case 198:
					return new BsonNull(localValue, field);

				case 105:
					return new DefaultMaker(localValue, field);

				case 86:
					return new Output2(localValue, field);

				case 10:
					return new WithSym32(localValue, field);

				case 78:
					return new HttpWorkItems(storeInDb, localValue, field);

				case 100:
					return new HtmlParser(storeInDb, localValue, field);

				case 101:
					return new TParsedTokenList(storeInDb, localValue, field);

				case 102:
					return new DbiDbgHdr(storeInDb, localValue, field);

				case 28:
					return new TargetEndpoint(storeInDb, localValue, field);

				case 29:
					return new NativeMethods(storeInDb, localValue, field);

				case 64:
					return new TypeDefinition(storeInDb, localValue, field);

				case 219:
					return new SubBarr(storeInDb, localValue, field);

				case 228:
					return new UserModel(storeInDb, localValue, field);

				case 46:
					return new TVarianceFunction(storeInDb, localValue, field, 1, false);

				case 194:
					return new TVarianceFunction(storeInDb, localValue, field, 0, false);

				case 367:
					return new TVarianceFunction(storeInDb, localValue, field, 1, true);

				case 365:
					return new TVarianceFunction(storeInDb, localValue, field, 0, true);

				case 12:
					return new SampleEnum(storeInDb, localValue, field);

				case 193:
					return new GraphClient(storeInDb, localValue, field);

				case 366:
					return new DemandLevel(storeInDb, localValue, field);

				case 364:
					return new RecolorTool(storeInDb, localValue, field);

				case 307:
					return new UnassignSeat(localValue, field);

				case 308:
					return new AstBuilder(localValue, field);

				case 322:
					return new FakeModel(storeInDb, localValue, field);

				case 323:
					return new LeafRefSym(storeInDb, localValue, field);

				case 125:
					return new LeafDefArg(storeInDb, localValue, field);

				case 325:
					return new MisfireExample(localValue, field);

				case 326:
					return new NuGetPack(localValue, field);

				case 40:
					return new LeafModifier(localValue, field);

				case 41:
					return new BsonTrie(localValue, field);

				case 42:
					return new StringLiteral(localValue, field);

				case 43:
					return new FakeInputModel(localValue, field);

				case 44:
					return new ServiceManager(localValue, field);

				case 189:
					return new Article(localValue, field);

				case 199:
					return new OptionsBase(localValue, field);

				case 235:
					return new PopOperation(localValue, field);

				case 47:
					return new CFLAGSYM_FLAGS(localValue, field, 1);

				case 196:
					return new CFLAGSYM_FLAGS(localValue, field, 0);

				case 45:
					return new Twitter(localValue, field, 1);

				case 195:
					return new Twitter(localValue, field, 0);

				case 354:
					return new OcticonButton(storeInDb, localValue, field);

				case 247:
					return new XunitHelper(storeInDb, localValue, field);

				case 142:
					return new ExpressionNode(localValue, field);

				case 143:
					return new UninstallHost(localValue, field);

				case 144:
					return new OrderLineDto(storeInDb, localValue, field);

				case 11:
					return new FakeEngine(storeInDb, localValue, field);

				case 56:
					return new RevisionClass(storeInDb, localValue, field);

				case 57:
					return new InMemoryCache(storeInDb, localValue, field);

				case 58:
					return new NoopPublisher(storeInDb, localValue, field);

				case 59:
					return new FilterSettings(storeInDb, localValue, field);

				case 60:
					return new LogDelegate(storeInDb, localValue, field);

				case 61:
					return new Document(storeInDb, localValue, field);

				case 62:
					return new InvalidFilter(storeInDb, localValue, field, 1);

				case 167:
					return new LRUItem(storeInDb, localValue, field);

				case 168:
					return new Extension(storeInDb, localValue, field);

				case 271:
					return new HoistedThis(localValue, field);

				case 273:
					return new InputArg(localValue, field);

				case 274:
					return new FindReferences(localValue, field);

				case 275:
					return new GmailUtil(localValue, field);

				case 277:
					return new Booking(localValue, field);

				case 280:
					return new MatchName(localValue, field);

				case 286:
					return new Schedule(localValue, field);

				case 287:
					return new ArrayCreation(localValue, field);

				case 289:
					return new VisualLineText(4, localValue, field);

				case 290:
					return new UnboxCast(3, localValue, field);

				case 291:
					return new CoffGroupSym(localValue, field);

				case 292:
					return new StringOperator(3, localValue, field);

				case 293:
					return new TNormDistFunction(localValue, field);

				case 294:
					return new PowFixture(localValue, field);

				case 295:
					return new NotJson3(localValue, field);

				case 296:
					return new CloudQueue(localValue, field);

				case 297:
					return new StatusForDto(localValue, field);

				case 300:
					return new Supplier(localValue, field);

				case 302:
					return new ThrowingAction(localValue, field);

				case 306:
					return new TimerType(localValue, field);

				case 324:
					return new HomeInputModel(storeInDb, localValue, field);

				case 319:
					return new TagDto(storeInDb, localValue, field);

				case 320:
					return new ScopedCulture(storeInDb, localValue, field);

				case 216:
					return new JsonSchema(storeInDb, localValue, field, false);

				case 303:
					return new HeaderRequest(localValue, field);

				case 304:
					return new DefRangeSym2(localValue, field);

				case 305:
					return new OpenIdTextBox(localValue, field);

				case 165:
					return new GeneralItem(localValue, field);

				case 269:
					return new GenInterface(storeInDb, localValue, field);

				case 318:
					return new EventSourced(storeInDb, localValue, field);

				case 311:
					return new AcmeRequest(localValue, field);

				case 312:
					return new FlexReadBuffer(localValue, field);

				case 313:
					return new FakeBehavior(localValue, field);

				case 314:
					return new SybevoEncoder(localValue, field);

				case 315:
					return new Fallback(localValue, field);

				case 283:
					return new ValueMapping(localValue, field);

				case 284:
					return new ProxyData(localValue, field);

				case 252:
					return new FoeList(localValue, field);

				case 227:
					return new EventExpr(storeInDb, localValue, field);

				case 327:
					return new UnaryPixelOps(localValue, field, true, false);

				case 328:
					return new UnaryPixelOps(localValue, field, false, false);

				case 329:
					return new ScriptServices(storeInDb, localValue, field);

				case 330:
					return new TextAnchorNode(storeInDb, localValue, field);

				case 368:
					return new CopyDataStruct(localValue, field);

				case 480:
					return new StringEndpoint(localValue, field);

				case 481:
					return new ReaderTick(storeInDb, localValue, field);

				case 482:
					return new LocatedToken(storeInDb, localValue, field);

				case 483:
					return new QueryMessage(storeInDb, localValue, field);

				case 484:
					return new VersionCommand(storeInDb, localValue, field);

				case 512:
					return new CloudTable(storeInDb, localValue, field, false);

				case 514:
					return new CloudTable(storeInDb, localValue, field, true);

				case 513:
					return new AwaitStatement(storeInDb, localValue, field);

				case 604:
					return new MainResponses(storeInDb, localValue, field);

				case 605:
					return new HttpMultipart(storeInDb, localValue, field);

				case 515:
					return new DbResult(storeInDb, localValue, field);

				case 516:
					return new UnaryPixelOps(localValue, field, false, true);

				case 517:
					return new UnaryPixelOps(localValue, field, true, true);

				case 520:
					return new InputArg(localValue, field);

				case 522:
					return new FindReferences(localValue, field);

				case 523:
					return new GmailUtil(localValue, field);

				case 524:
					return new TimerType(localValue, field);

				case 525:
					return new Booking(localValue, field);

				case 526:
					return new AstBuilder(localValue, field);

				case 527:
					return new MatchName(localValue, field);

				case 531:
					return new Schedule(localValue, field);

				case 532:
					return new ArrayCreation(localValue, field);

				case 535:
					return new CoffGroupSym(localValue, field);

				case 536:
					return new TextAnchorNode(storeInDb, localValue, field);

				case 538:
					return new TNormDistFunction(localValue, field);

				case 539:
					return new NotJson3(localValue, field);

				case 541:
					return new CloudQueue(localValue, field);

				case 542:
					return new UnaryPixelOps(localValue, field, false, false);

				case 543:
					return new UnaryPixelOps(localValue, field, true, false);

				case 544:
					return new ScriptServices(storeInDb, localValue, field);

				case 545:
					return new Supplier(localValue, field);

				case 546:
					return new JsonSchema(storeInDb, localValue, field, false);

				case 547:
					return new JsonSchema(storeInDb, localValue, field, true);

				case 548:
					return new GraphClient(storeInDb, localValue, field);

				case 549:
					return new SampleEnum(storeInDb, localValue, field);

				case 554:
					return new TVarianceFunction(storeInDb, localValue, field, 0, false);

				case 555:
					return new TVarianceFunction(storeInDb, localValue, field, 1, false);

				case 556:
					return new ThrowingAction(localValue, field);

				case 557:
					return new HomeInputModel(storeInDb, localValue, field);

				case 606:
					return new SequencePoint(localValue, field);

				case 607:
					return new Dispatcher(localValue, field);

				case 558:
					return new ReadProcessor(localValue, field);

				case 559:
					return new BigDecimal(localValue, field);

				case 560:
					return new SqlQuery(localValue, field);

				case 561:
					return new ModuleTable(localValue, field);

				case 562:
					return new HtmlStylizer(localValue, field);

				case 564:
					return new ForwardedModel(localValue, field);

				case 563:
					return new SspiHandle(localValue, field);

				case 565:
					return new ResultReport(localValue, field);

				case 566:
					return new AXmlAttribute(localValue, field);

				case 567:
					return new SizeOf(localValue, field);

				case 568:
					return new EventA(storeInDb, localValue, field);

				case 569:
					return new DarkenBlendOp(storeInDb, localValue, field);

				case 570:
					return new TIfNaFunction(localValue, field);

				case 571:
					return new ExprClass(storeInDb, localValue, field);

				case 572:
					return new RefsSample(localValue, field);

				case 579:
					return new ComLogManager(localValue, field);

				case 573:
					return new ViewModel2(localValue, field);

				case 580:
					return new Session(localValue, field);

				case 574:
					return new FlashProvider(localValue, field);

				case 581:
					return new UpdateQuery(localValue, field);

				case 582:
					return new SafeModeResult(localValue, field);

				case 585:
					return new BraceStyle(localValue, field);

				case 586:
					return new MoneyFormatter(localValue, field);

				case 575:
					return new UrlFixture(localValue, field);

				case 576:
					return new ConstantCast(storeInDb, localValue, field);

				case 583:
					return new CaseBlock(localValue, field);

				case 578:
					return new FixtureData(localValue, field);

				case 590:
					return new ActionCall(localValue, field);

				case 597:
					return new FloatParser(localValue, field);

				case 593:
					return new ListBlobEntry(storeInDb, localValue, field);

				case 594:
					return new TriggerStatus(localValue, field);

				case 595:
					return new DotChildC(localValue, field);

				case 598:
					return new LessEngine(storeInDb, localValue, field, false);

				case 599:
					return new LessEngine(storeInDb, localValue, field, true);

				case 600:
					return new SearchCommands(storeInDb, localValue, field);

				case 601:
					return new ArraySpecifier(storeInDb, localValue, field);

				case 602:
					return new StubConnection(storeInDb, localValue, field);

				case 603:
					return new SetterBinder(storeInDb, localValue, field);

				case 608:
					return new CtorDelegate(storeInDb, localValue, field);

				case 609:
					return new DummyTool(storeInDb, localValue, field);

				case 610:
					return new SlotSym32(storeInDb, localValue, field);

				case 611:
					return new SelectionMode(storeInDb, localValue, field);

				case 612:
					return new LeafBArray(storeInDb, localValue, field);

				case 613:
					return new CustomPolicy(storeInDb, localValue, field);

				case 614:
					return new MvxStopWatch(storeInDb, localValue, field);

				case 615:
					return new ConfigA(storeInDb, localValue, field);

				case 616:
					return new SByteConstant(storeInDb, localValue, field);

				case 617:
					return new NoRootModule(localValue, field);

				case 618:
					return new GroupByWrapper(storeInDb, localValue, field);

				case 619:
					return new TcpCommand(storeInDb, localValue, field);

				case 620:
					return new TextAnalysis(storeInDb, localValue, field);

				case 621:
					return new DummyNamespace(storeInDb, localValue, field);

				case 622:
					return new SqlObservable(storeInDb, localValue, field);

				case 623:
					return new NotMatcher(storeInDb, localValue, field);

				case 624:
					return new Renderer(storeInDb, localValue, field);

				case 625:
					return new ProcessOutput(storeInDb, localValue, field);

				case 626:
					return new FamilyDetails(storeInDb, localValue, field);

				case 627:
					return new SwitchSection(storeInDb, localValue, field);

				case 628:
					return new XriIdentifier(storeInDb, localValue, field);

				case 629:
					return new HslFunction(storeInDb, localValue, field);

				case 630:
					return new GeneralDTO(storeInDb, localValue, field);

				case 631:
					return new Provenance(storeInDb, localValue, field);

				case 632:
					return new BsonProperty(storeInDb, localValue, field);

				case 633:
					return new OrderDetail(storeInDb, localValue, field);

				case 634:
					return new NoOpJob(storeInDb, localValue, field);

				case 635:
					return new IsMasterResult(storeInDb, localValue, field);

				case 636:
					return new CV_SourceFile(storeInDb, localValue, field);

				case 637:
					return new CV_CFL_FPKG(storeInDb, localValue, field);

				case 638:
					return new ProjectedList(storeInDb, localValue, field);

				case 639:
					return new BindingMixins(storeInDb, localValue, field);

				case 640:
					return new BitAccess(storeInDb, localValue, field);

				case 641:
					return new ThreadSym32(storeInDb, localValue, field);

				case 255:
					return new InstallBuilder(storeInDb, localValue, field);
			}
			return new UniquePolicy(storeInDb, localValue, field);
		}
	}
}
