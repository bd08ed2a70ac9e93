/*
 * Builds and evaluates the parsed tokens for spreadsheet formula operators and functions.
 * MetadataType holds a growable list of TParsedToken and turns it into a TParsedTokenList
 * snapshot. Its static factories return a shared singleton token for each known operator, and a
 * function token picked by numeric function id, asking a cache first. RavenCommit evaluates one or
 * two operands as numbers. Scalars are combined directly, while arrays are combined cell by cell
 * with Excel-style size broadcasting. ByteBuffer (negation), Images (concatenation) and
 * CountStream are concrete operator tokens that NewBrowser hands out.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Mutable buffer of parsed tokens that can be filled one token at a time or from a whole list,
	/// then frozen with SerializeId. It also hosts the static factories that build operator and
	/// function tokens.
	/// </summary>
	internal class MetadataType
	{
        /// <summary>
        /// Backing store for the tokens, kept in insertion order; the readonly modifier only fixes
        /// the list instance, and its contents are still changed by the methods below.
        /// </summary>
        private readonly List<TParsedToken> FakeEnvelope;

        internal MetadataType()
		{
			FakeEnvelope = new List<TParsedToken>();
		}


		/// <summary>
		/// Direct positional access into the backing list; an index below 0 or at or past
		/// RouteResolver throws, as List&lt;T&gt; does.
		/// </summary>
		internal TParsedToken this[int UseConfigLocal] 
		{
			get {return FakeEnvelope[UseConfigLocal];}
			set {FakeEnvelope[UseConfigLocal] = value;}
		}

		/// <summary>
		/// Number of tokens currently held; valid indexes for the indexer and ResolveFile run from
		/// 0 to this value minus one.
		/// </summary>
		internal int RouteResolver
		{
			get 
			{ 
				return FakeEnvelope.Count;
			}
		}

		/// <summary>
		/// Appends the token at the end, so tokens keep the order in which they are added.
		/// </summary>
		internal void MergeTypes(TParsedToken TestClient)
		{
			FakeEnvelope.Add(TestClient);
		}

		/// <summary>
		/// Removes the token at the given position; every later token moves down by one, so indexes
		/// held by callers past that point become stale.
		/// </summary>
		internal void ResolveFile(int Folders)
		{
			FakeEnvelope.RemoveAt(Folders);
		}

		/// <summary>
		/// Appends every token of the given list after the current ones, in the order the list
		/// enumerates them.
		/// </summary>
		internal void CheckModifiers(TParsedTokenList DateTimeLocal)
		{
			foreach (TParsedToken p in DateTimeLocal)
				FakeEnvelope.Add(p);
		}

		/// <summary>
		/// Empties the buffer so it can be filled again; tokens already handed out through
		/// SerializeId stay as they were.
		/// </summary>
		internal void ApplyFilters()
		{
			FakeEnvelope.Clear();
		}

		/// <summary>
		/// ToArray copies the current tokens into a new array, so adding or removing tokens here
		/// later does not change the list returned now.
		/// </summary>
		internal TParsedTokenList SerializeId()
		{
			return new TParsedTokenList(FakeEnvelope.ToArray());
		}

        /// <summary>
        /// Maps a formula operator to its token. Each listed operator returns the same static
        /// instance on every call, so callers share these tokens and must not change them. Example:
        /// TOperator.Neg always returns ByteBuffer.EdgeBehavior, and TOperator.Concat returns
        /// Images.SetMemberCall.
        /// </summary>
        public static TParsedToken NewBrowser(TOperator DirectionToken)
		{
			switch (DirectionToken)
			{
				case TOperator.Neg: 
					return ByteBuffer.EdgeBehavior;
				case TOperator.UPlus: 
					return BlobProperties.HasValue;
				case TOperator.Percent: 
					return EqualityUtil.AssemblyTask;
				case TOperator.Power: 
					return MemberLookup.NonceLength;
				case TOperator.Mul: 
					return Purchase.MaxResults;
				case TOperator.Div: 
					return NewTypeContext.XmlData2;
				case TOperator.Add: 
					return BigModel.Signed;
				case TOperator.Sub: 
					return TShapeTextBody.SocketError;
				case TOperator.Concat: 
					return Images.SetMemberCall;
				case TOperator.GE: 
					return MockBuilder.CatchUpError;
				case TOperator.LE: 
					return XXHashUnsafe.FailFace;
				case TOperator.NE: 
					return CountStream.ResultExpr;
				case TOperator.EQ: 
					return AdalConfig.Minimize;
				case TOperator.LT: 
					return LineCurveTool.IsFalse;
				case TOperator.GT: 
					return JTokenReader.YuiLoaderHttps;
				// Operators not listed above get a fresh Clipper with 2 as its first argument on
				// each call. The operator value is cast through byte into TParsedTokenKind, so
				// only the low 8 bits of the enum value carry over.
				default: return new Clipper(2, (TParsedTokenKind)(byte)DirectionToken);
			}

		}


		/// <summary>
		/// Returns the function token for a function id, token kind and argument byte. A hit in the
		/// MinSize cache is returned at once. Otherwise a new token is built by NumberCast from the
		/// function data and the cache bundled together.
		/// </summary>
		public static TFunctionToken Mapping(TParsedTokenKind DelegateToken, TempDirectory Func, byte HasGet, RouteParameter MinSize)
		{
			TFunctionToken retType;
			// Lookup key is the function's Namespace value together with the token kind and the
			// byte argument; on success retType already holds the finished token.
			if (MinSize.RemoveConsole(Func.Namespace, DelegateToken, HasGet, out retType))
				return retType;

			// Declared without new and filled field by field, so TFunctionAndCache is a value
			// type; the new token receives both the function data and the cache through this one
			// value.
			TFunctionAndCache Region;
			Region.Cres1 = Func;
			Region.FHasLongJmp = MinSize;

			// Only reached on a cache miss; the freshly created token is returned as is, without
			// being stored in MinSize here.
			retType = NumberCast(DelegateToken, Region, HasGet);
			return retType;
		}

		/// <summary>
		/// Chooses the concrete function-token class from the numeric function id in
		/// Func.Cres1.Namespace. NewSaltLength is passed on only to the constructors that take it.
		/// Ids that share a class with other ids are told apart by extra constructor flags or
		/// numbers. Any id not listed falls back to NameValue.
		/// </summary>
		private static TFunctionToken NumberCast(TParsedTokenKind OAuthChannel, TFunctionAndCache Func, byte NewSaltLength)
		{

#region ListOfFunctions

			// Case order does not matter, because C# switch matches by value; ids appear grouped
			// rather than sorted, so search for a value before adding a case, since a duplicate
			// case label does not compile.
			switch (Func.Cres1.Namespace)
			{
				case 0: return new StartHost(NewSaltLength, OAuthChannel, Func);
				case 169: return new Entity2(NewSaltLength, OAuthChannel, Func);
				case 347: return new EmailValidator(NewSaltLength, OAuthChannel, Func);
				case 1: return new CV_prop(NewSaltLength, OAuthChannel, Func);
				// Constructors called without NewSaltLength ignore the byte passed by the caller,
				// so for those ids the argument value from Mapping has no effect on the token
				// built.
				case 31: return new BookingDialog(OAuthChannel, Func);
				case 32: return new NestedClass(OAuthChannel, Func);
				case 115: return new Country(NewSaltLength, OAuthChannel, Func);
				case 116: return new EmbedLevel(NewSaltLength, OAuthChannel, Func);
				case 112: return new ExpressionNode(OAuthChannel, Func);
				case 113: return new LockStatement(OAuthChannel, Func);
				case 118: return new NewLineFinder(OAuthChannel, Func);
				case 111: return new Associations(OAuthChannel, Func);
				case 214: return new DurationPrompt(OAuthChannel, Func);
				case 119: return new MetaWrapper(OAuthChannel, Func);
				case 124: return new CustomPolicy(NewSaltLength, OAuthChannel, Func);
				case 336: return new Severity(NewSaltLength, OAuthChannel, Func);
				case 117: return new UriUtil(OAuthChannel, Func);
				case 114: return new HeapBuffer(OAuthChannel, Func);
				case 30: return new SimpleServer(OAuthChannel, Func);
				case 82: return new TagReader(NewSaltLength, OAuthChannel, Func);
				case 162: return new DefaultImpl(OAuthChannel, Func);
				case 120: return new Snippet(NewSaltLength, OAuthChannel, Func);
				case 48: return new PropertySpec(OAuthChannel, Func);
				case 33: return new KeySeq(OAuthChannel, Func);
				case 121: return new MsgMessage(OAuthChannel, Func);
				case 130: return new DialogIds(OAuthChannel, Func);
				case 131: return new ProactiveState(OAuthChannel, Func);
				case 13: return new TokenScope(NewSaltLength, OAuthChannel, Func);
				case 14: return new FooWriter(NewSaltLength, OAuthChannel, Func);
				case 359: return new Lifted(NewSaltLength, OAuthChannel, Func);
				case 34: return new Operator(OAuthChannel, Func);
				case 35: return new SystemUsers(OAuthChannel, Func);
				case 36: return new InQualifier(NewSaltLength, OAuthChannel, Func);
				case 37: return new HomeViewModel(NewSaltLength, OAuthChannel, Func);
				case 38: return new Enable(OAuthChannel, Func);
				case 4: return new IsEvent(NewSaltLength, OAuthChannel, Func);
				case 5: return new EndArgSym(NewSaltLength, OAuthChannel, Func);
				case 361: return new OpenIdProvider(NewSaltLength, OAuthChannel, Func);
				case 6: return new Sentiment140(NewSaltLength, OAuthChannel, Func);
				case 363: return new PartitionKind(NewSaltLength, OAuthChannel, Func);
				case 7: return new MailService(NewSaltLength, OAuthChannel, Func);
				case 362: return new TypeHelpers(NewSaltLength, OAuthChannel, Func);
				case 183: return new GetState(NewSaltLength, OAuthChannel, Func);
				case 321: return new QueueEntry(NewSaltLength, OAuthChannel, Func);
				case 8: return new Model1(NewSaltLength, OAuthChannel, Func);
				case 9: return new PrivateSetter(NewSaltLength, OAuthChannel, Func);
				case 75: return new MvxGeoLocation(NewSaltLength, OAuthChannel, Func);
				case 76: return new RestFn(OAuthChannel, Func);
				case 77: return new HasBytes(OAuthChannel, Func);
				case 83: return new EquatableModel(OAuthChannel, Func);
				case 39: return new CaptureStorage(OAuthChannel, Func);
				case 27: return new MetaReader(OAuthChannel, Func);
				case 24: return new HoganCompiler(OAuthChannel, Func);
				case 288: return new WhenStep(OAuthChannel, Func);
				case 212: return new CShellLink(OAuthChannel, Func);
				case 213: return new ByLengthHasher(OAuthChannel, Func);
				case 279: return new MockDbFactory(OAuthChannel, Func);
				case 298: return new CodeIssue(OAuthChannel, Func);
				case 285: return new DiffieHellman(OAuthChannel, Func);
				case 21: return new CloudQueue(OAuthChannel, Func);
				case 25: return new TypeSearchMode(OAuthChannel, Func);
				case 22: return new Credentials(OAuthChannel, Func);
				case 109: return new Status(NewSaltLength, OAuthChannel, Func);
				case 23: return new EmailSkill(OAuthChannel, Func);
				case 337: return new SearchBox(OAuthChannel, Func);
				case 63: return new WebHost(OAuthChannel, Func);
				case 26: return new SimpleType(OAuthChannel, Func);
				case 20: return new MemberKind(OAuthChannel, Func);
				case 197: return new ReadWrite(NewSaltLength, OAuthChannel, Func);
				case 184: return new Projector(OAuthChannel, Func);
				case 276: return new SystemManager(OAuthChannel, Func);
				case 299: return new ZoomBlurEffect(OAuthChannel, Func);
				case 344: return new PersonForJson(NewSaltLength, OAuthChannel, Func);
				case 148: return new SparkleDelay(NewSaltLength, OAuthChannel, Func);
				case 342: return new NullCaseClause(OAuthChannel, Func);
				case 343: return new TakeClause(OAuthChannel, Func);
				case 15: return new Behavior1(OAuthChannel, Func);
				case 16: return new TwoFactorInput(OAuthChannel, Func);
				case 17: return new SortByBuilder(OAuthChannel, Func);
				case 18: return new EventsStream(OAuthChannel, Func);
				case 19: return new CustomAssert(OAuthChannel, Func);
				case 97: return new SharpenEffect(OAuthChannel, Func);
				case 98: return new MagicWandTool(OAuthChannel, Func);
				case 99: return new BlobType(OAuthChannel, Func);
				case 229: return new StaticVisitor(OAuthChannel, Func);
				case 230: return new Outline(OAuthChannel, Func);
				case 231: return new Unbound(OAuthChannel, Func);
				case 232: return new Model10(OAuthChannel, Func);
				case 233: return new IsPixel(OAuthChannel, Func);
				case 234: return new ResourceAsset(OAuthChannel, Func);
				case 345: return new TCellRef(NewSaltLength, OAuthChannel, Func);
				case 346: return new VectorParent(OAuthChannel, Func);
				case 65: return new SomeEnum(OAuthChannel, Func);
				case 140: return new TextResponse(OAuthChannel, Func);
				case 67: return new BitSet(OAuthChannel, Func);
				case 68: return new MockPipelines(OAuthChannel, Func);
				case 69: return new AttributeRoute(OAuthChannel, Func);
				case 220: return new AdHocHandler(NewSaltLength, OAuthChannel, Func);
				case 351: return new MD5Util(OAuthChannel, Func);
				case 66: return new MapReader(OAuthChannel, Func);
				case 141: return new ChunkedSeq(OAuthChannel, Func);
				case 71: return new BirthDate(OAuthChannel, Func);
				case 72: return new NameModel(OAuthChannel, Func);
				case 73: return new MetaExpr(OAuthChannel, Func);
				case 70: return new LeafIndex(NewSaltLength, OAuthChannel, Func);
				case 74: return new ThisVariable(OAuthChannel, Func);
				case 221: return new SettingMatch(OAuthChannel, Func);
				case 261: return new AccessToken(OAuthChannel, Func);
				case 2: return new BaseWrapper(OAuthChannel, Func);
				case 3: return new FooValidator(OAuthChannel, Func);
				case 126: return new OpenCommand(OAuthChannel, Func);
				case 127: return new CaseStatement(OAuthChannel, Func);
				case 128: return new MvxTypeCache(OAuthChannel, Func);
				case 129: return new XrdElement(OAuthChannel, Func);
				case 190: return new OAuthToken(OAuthChannel, Func);
				case 198: return new SetReader(OAuthChannel, Func);
				case 105: return new AttachCommand(OAuthChannel, Func);
				case 86: return new DbTypeLookup(OAuthChannel, Func);
				case 10: return new ObjectName(OAuthChannel, Func);
				case 78: return new Accent(NewSaltLength, OAuthChannel, Func);
				case 100: return new SortHelpers(NewSaltLength, OAuthChannel, Func);
				case 101: return new XmlProcessor(NewSaltLength, OAuthChannel, Func);
				case 102: return new MvxDebugTrace(NewSaltLength, OAuthChannel, Func);
				case 28: return new GeoJsonPolygon(NewSaltLength, OAuthChannel, Func);
				case 29: return new RevisionClass(NewSaltLength, OAuthChannel, Func);
				case 64: return new MessageBus(NewSaltLength, OAuthChannel, Func);
				case 219: return new ReactiveObject(NewSaltLength, OAuthChannel, Func);
				case 228: return new HslaFunction(NewSaltLength, OAuthChannel, Func);
				// Four ids share ReadingMode and differ only in the trailing number (0 or 1) and
				// flag; for example id 46 passes (1, false) and id 365 passes (0, true).
				case 46: return new ReadingMode(NewSaltLength, OAuthChannel, Func, 1, false);
				case 194: return new ReadingMode(NewSaltLength, OAuthChannel, Func, 0, false);
				case 367: return new ReadingMode(NewSaltLength, OAuthChannel, Func, 1, true);
				case 365: return new ReadingMode(NewSaltLength, OAuthChannel, Func, 0, true);
				case 12: return new NativeMD5(NewSaltLength, OAuthChannel, Func);
				case 193: return new LeafSkip(NewSaltLength, OAuthChannel, Func);
				case 366: return new UserBlendOps(NewSaltLength, OAuthChannel, Func);
				case 364: return new StagedTask(NewSaltLength, OAuthChannel, Func);
				case 307: return new MapEnumerator(OAuthChannel, Func);
				case 308: return new WriterChain(OAuthChannel, Func);
				case 322: return new EnableAll(NewSaltLength, OAuthChannel, Func);
				case 323: return new ListHelper(NewSaltLength, OAuthChannel, Func);
				case 125: return new ScopeDocument(NewSaltLength, OAuthChannel, Func);
				case 325: return new IsNumber(OAuthChannel, Func);
				case 326: return new MainPage(OAuthChannel, Func);
				case 40: return new MockData(OAuthChannel, Func);
				case 41: return new FakeFileSystem(OAuthChannel, Func);
				case 42: return new TwoSettings(OAuthChannel, Func);
				case 43: return new PopOperation(OAuthChannel, Func);
				case 44: return new RequestHeaders(OAuthChannel, Func);
				case 189: return new LeafMethodList(OAuthChannel, Func);
				case 199: return new CsvColumn(OAuthChannel, Func);
				case 235: return new XmlDocRenderer(OAuthChannel, Func);
				// OperatorMethod and ReferencedList each serve two ids, with the last argument set
				// to 1 for one id and 0 for the other: 47 and 45 pass 1, while 196 and 195 pass 0.
				case 47: return new OperatorMethod(OAuthChannel, Func, 1);
				case 196: return new OperatorMethod(OAuthChannel, Func, 0);
				case 45: return new ReferencedList(OAuthChannel, Func, 1);
				case 195: return new ReferencedList(OAuthChannel, Func, 0);
				case 354: return new RootDest(NewSaltLength, OAuthChannel, Func);
				case 247: return new TgaExporter(NewSaltLength, OAuthChannel, Func);
				case 142: return new MetroWindow(OAuthChannel, Func);
				case 143: return new FooConnection(OAuthChannel, Func);
				case 144: return new BsonUtils(NewSaltLength, OAuthChannel, Func);
				case 11: return new ConsoleTable(NewSaltLength, OAuthChannel, Func);
				case 56: return new RevertsSample(NewSaltLength, OAuthChannel, Func);
				case 57: return new BundlePipeline(NewSaltLength, OAuthChannel, Func);
				case 58: return new FloatAuto(NewSaltLength, OAuthChannel, Func);
				case 59: return new BehaviorNode(NewSaltLength, OAuthChannel, Func);
				case 60: return new LazyBsonArray(NewSaltLength, OAuthChannel, Func);
				case 61: return new ColorBgra(NewSaltLength, OAuthChannel, Func);
				case 62: return new Target(NewSaltLength, OAuthChannel, Func, 1);
				case 167: return new DynamicDrop(NewSaltLength, OAuthChannel, Func);
				case 168: return new SettingsEvents(NewSaltLength, OAuthChannel, Func);
				case 271: return new ToolSorter(OAuthChannel, Func);
				case 273: return new NancyHandler(OAuthChannel, Func);
				case 274: return new UacHelper(OAuthChannel, Func);
				case 275: return new EntityResolver(OAuthChannel, Func);
				case 277: return new TwitterStream(OAuthChannel, Func);
				case 280: return new AnyPattern(OAuthChannel, Func);
				case 286: return new CV_LineSection(OAuthChannel, Func);
				case 287: return new AuthDialog(OAuthChannel, Func);
				// These constructors get a literal number (4 or 3) in the position where others
				// receive NewSaltLength, so the caller's byte is replaced by that constant.
				case 289: return new NullLogger(4, OAuthChannel, Func);
				case 290: return new DtoSubObject(3, OAuthChannel, Func);
				case 291: return new Router1(OAuthChannel, Func);
				case 292: return new BpRelSym32(3, OAuthChannel, Func);
				case 293: return new ConvCast(OAuthChannel, Func);
				case 294: return new LocalBinding(OAuthChannel, Func);
				case 295: return new ExitCommand(OAuthChannel, Func);
				case 296: return new MvxParser(OAuthChannel, Func);
				case 297: return new UserBlendOp(OAuthChannel, Func);
				case 300: return new ChromeNode(OAuthChannel, Func);
				case 302: return new BotServices(OAuthChannel, Func);
				case 306: return new StreamHelpers(OAuthChannel, Func);
				case 324: return new FooDto(NewSaltLength, OAuthChannel, Func);
				case 319: return new NewFolding(NewSaltLength, OAuthChannel, Func);
				case 320: return new DotChildA(NewSaltLength, OAuthChannel, Func);
				case 216: return new ExtraMetaData(NewSaltLength, OAuthChannel, Func, false);
				case 303: return new CompileHogan(OAuthChannel, Func);
				case 304: return new MemberType(OAuthChannel, Func);
				case 305: return new OwinResponse(OAuthChannel, Func);
				case 165: return new FixedFieldSpec(OAuthChannel, Func);
				case 269: return new FakeChrome(NewSaltLength, OAuthChannel, Func);
				case 318: return new UpsertCommand(NewSaltLength, OAuthChannel, Func);
				case 311: return new FieldsSample(OAuthChannel, Func);
				case 312: return new BranchesSample(OAuthChannel, Func);
				case 313: return new ProcessHelper(OAuthChannel, Func);
				case 314: return new Protects(OAuthChannel, Func);
				case 315: return new DataFormat(OAuthChannel, Func);
				case 283: return new CompiledScript(OAuthChannel, Func);
				case 284: return new EvalCollection(OAuthChannel, Func);
				case 252: return new PdbConstant(OAuthChannel, Func);
				case 227: return new CheckIdWindow(NewSaltLength, OAuthChannel, Func);
				// SomeController is reached from six ids, each with its own pair of flags; ids 328
				// and 542 both pass (false, false), and ids 327 and 543 both pass (true, false).
				case 327: return new SomeController(OAuthChannel, Func, true, false);
				case 328: return new SomeController(OAuthChannel, Func, false, false);
				case 329: return new MisfireJob(NewSaltLength, OAuthChannel, Func);
				case 330: return new RunProjections(NewSaltLength, OAuthChannel, Func);
				case 368: return new GetEventPrompt(OAuthChannel, Func);
				case 480: return new TDerivedClass(OAuthChannel, Func);
				case 481: return new SpecificReader(NewSaltLength, OAuthChannel, Func);
				case 482: return new MiniLexer(NewSaltLength, OAuthChannel, Func);
				case 483: return new WhereClass(NewSaltLength, OAuthChannel, Func);
				case 484: return new DoubleParser(NewSaltLength, OAuthChannel, Func);
				case 512: return new PopupBehavior(NewSaltLength, OAuthChannel, Func, false);
				case 514: return new PopupBehavior(NewSaltLength, OAuthChannel, Func, true);
				case 513: return new RuleBuilder(NewSaltLength, OAuthChannel, Func);
				case 604: return new SelectQuery(NewSaltLength, OAuthChannel, Func);
				case 605: return new CancelDialog(NewSaltLength, OAuthChannel, Func);
				case 515: return new ReaderBase(NewSaltLength, OAuthChannel, Func);
				case 516: return new SomeController(OAuthChannel, Func, false, true);
				case 517: return new SomeController(OAuthChannel, Func, true, true);
				// Ids from this point on largely reuse classes already listed above. For example
				// 520 builds the same NancyHandler as 273, and 547 builds ExtraMetaData like 216
				// and 546, but with its flag set to true.
				case 520: return new NancyHandler(OAuthChannel, Func);
				case 522: return new UacHelper(OAuthChannel, Func);
				case 523: return new EntityResolver(OAuthChannel, Func);
				case 524: return new StreamHelpers(OAuthChannel, Func);
				case 525: return new TwitterStream(OAuthChannel, Func);
				case 526: return new WriterChain(OAuthChannel, Func);
				case 527: return new AnyPattern(OAuthChannel, Func);
				case 531: return new CV_LineSection(OAuthChannel, Func);
				case 532: return new AuthDialog(OAuthChannel, Func);
				case 535: return new Router1(OAuthChannel, Func);
				case 536: return new RunProjections(NewSaltLength, OAuthChannel, Func);
				case 538: return new ConvCast(OAuthChannel, Func);
				case 539: return new ExitCommand(OAuthChannel, Func);
				case 541: return new MvxParser(OAuthChannel, Func);
				case 542: return new SomeController(OAuthChannel, Func, false, false);
				case 543: return new SomeController(OAuthChannel, Func, true, false);
				case 544: return new MisfireJob(NewSaltLength, OAuthChannel, Func);
				case 545: return new ChromeNode(OAuthChannel, Func);
				case 546: return new ExtraMetaData(NewSaltLength, OAuthChannel, Func, false);
				case 547: return new ExtraMetaData(NewSaltLength, OAuthChannel, Func, true);
				case 548: return new LeafSkip(NewSaltLength, OAuthChannel, Func);
				case 549: return new NativeMD5(NewSaltLength, OAuthChannel, Func);
				case 554: return new ReadingMode(NewSaltLength, OAuthChannel, Func, 0, false);
				case 555: return new ReadingMode(NewSaltLength, OAuthChannel, Func, 1, false);
				case 556: return new BotServices(OAuthChannel, Func);
				case 557: return new FooDto(NewSaltLength, OAuthChannel, Func);
				case 606: return new Updated(OAuthChannel, Func);
				case 607: return new SimpleNode(OAuthChannel, Func);
				case 558: return new BooleanAuto(OAuthChannel, Func);
				case 559: return new MvxThreadSleep(OAuthChannel, Func);
				case 560: return new TheVarExpr(OAuthChannel, Func);
				case 561: return new CoreProjection(OAuthChannel, Func);
				case 562: return new ScopeFixture(OAuthChannel, Func);
				case 564: return new CV_CFL_DATA(OAuthChannel, Func);
				case 563: return new CookieInfo(OAuthChannel, Func);
				case 565: return new CaptureProxy(OAuthChannel, Func);
				case 566: return new IntervalUnit(OAuthChannel, Func);
				case 567: return new WackyPerson(OAuthChannel, Func);
				case 568: return new SybevoEncoder(NewSaltLength, OAuthChannel, Func);
				case 569: return new NodeReplaced(NewSaltLength, OAuthChannel, Func);
				case 570: return new DarkenBlendOp(OAuthChannel, Func);
				case 571: return new BazView(NewSaltLength, OAuthChannel, Func);
				case 572: return new BlobEntity(OAuthChannel, Func);
				case 579: return new EpochRecordDto(OAuthChannel, Func);
				case 573: return new ClassType(OAuthChannel, Func);
				case 580: return new UrlEndpoints(OAuthChannel, Func);
				case 574: return new Authorize2(OAuthChannel, Func);
				case 581: return new CopyInput(OAuthChannel, Func);
				case 582: return new ColumnMapper(OAuthChannel, Func);
				case 585: return new BooleanExpr(OAuthChannel, Func);
				case 586: return new Setting(OAuthChannel, Func);
				case 575: return new JobBuilder(OAuthChannel, Func);
				case 576: return new Function(NewSaltLength, OAuthChannel, Func);
				case 583: return new PanoramaDemo(OAuthChannel, Func);
				case 578: return new DomainImplA(OAuthChannel, Func);
				case 590: return new Procedure(OAuthChannel, Func);
				case 597: return new OrderConfirmed(OAuthChannel, Func);
				case 593: return new Settings(NewSaltLength, OAuthChannel, Func);
				case 594: return new CommentReader(OAuthChannel, Func);
				case 595: return new TargetWithISet(OAuthChannel, Func);
				case 598: return new PossibleMatch(NewSaltLength, OAuthChannel, Func, false);
				case 599: return new PossibleMatch(NewSaltLength, OAuthChannel, Func, true);
				case 600: return new EntityType(NewSaltLength, OAuthChannel, Func);
				case 601: return new OrderExpired(NewSaltLength, OAuthChannel, Func);
				case 602: return new ByteArrayOps(NewSaltLength, OAuthChannel, Func);
				case 603: return new MemberIcon(NewSaltLength, OAuthChannel, Func);
				case 608: return new StorageMessage(NewSaltLength, OAuthChannel, Func);
				case 609: return new RetryEx(NewSaltLength, OAuthChannel, Func);
				case 610: return new Credential(NewSaltLength, OAuthChannel, Func);
				case 611: return new WithContainer(NewSaltLength, OAuthChannel, Func);
				case 612: return new AddSeats(NewSaltLength, OAuthChannel, Func);
				case 613: return new TableOperators(NewSaltLength, OAuthChannel, Func);
				case 614: return new PdbFile(NewSaltLength, OAuthChannel, Func);
				case 615: return new EventStatus(NewSaltLength, OAuthChannel, Func);
				case 616: return new ReplayStorage(NewSaltLength, OAuthChannel, Func);
				case 617: return new MvxAppStart(OAuthChannel, Func);
				case 255: return new CatchClause(NewSaltLength, OAuthChannel, Func);
				// Fallback for every id without its own case, so an unknown id still yields a
				// token, a NameValue, instead of failing.
				default: return new NameValue(NewSaltLength, OAuthChannel, Func);
			}
#endregion ListOfFunctions
		}

	}


	/// <summary>
	/// Base for operators that take numeric operands. Evaluate turns each operand into a double, or
	/// an array of them, and delegates the actual arithmetic to VisitBinding. Errors and failed
	/// conversions become error values that are returned instead of being thrown.
	/// </summary>
	internal abstract class RavenCommit : VdirInput
	{
		/// <summary>
		/// The count goes to VdirInput and is read back as FArgCount in Evaluate, where 1 makes the
		/// single operand serve as both inputs.
		/// </summary>
		protected RavenCommit(int LuisActionType)
			:base(LuisActionType)
		{
		}

		/// <summary>
		/// Performs the operation on two already converted numbers; unary subclasses receive the
		/// same value twice and may ignore the second.
		/// </summary>
		protected abstract object VisitBinding(double TypeProperty, double BuildInfo);

		/// <summary>
		/// Applies VisitBinding across two arrays. Each dimension must either match or be 1 in one
		/// of the arrays; a size-1 dimension is repeated to fill the larger one. OptionSet is
		/// passed through to the number conversion.
		/// </summary>
		private object IListContains(object[,] Twitter, object[,] CookieName, bool OptionSet)
		{
			// Fast path when TParsedToken.OpenUndoGroup accepts the pair; the loops take their
			// bounds from Twitter and read CookieName at the same indexes.
			if (TParsedToken.OpenUndoGroup(Twitter, CookieName))
			{
				for (int Pol = 0; Pol < Twitter.GetLength(0); Pol++)
				{
					for (int Cts = 0; Cts < Twitter.GetLength(1); Cts++)
					{
						double n1;
						// In this path an element that cannot be turned into a number, including
						// an error value, stops the whole operation with ErrValue rather than
						// passing a per-cell error on.
						if (!TParsedToken.Whitespace(Twitter[Pol, Cts], out n1, OptionSet))
							return TFlxFormulaErrorValue.ErrValue;
						double n2;
						if (!TParsedToken.Whitespace(CookieName[Pol, Cts], out n2, OptionSet))
							return TFlxFormulaErrorValue.ErrValue;		

						// Results overwrite Twitter in place, so the caller's first array is
						// changed and returned instead of a new one being allocated.
						Twitter[Pol, Cts] = VisitBinding(n1, n2);
					}
				}
				return Twitter;
			}

			// A dimension only fails when the sizes differ and neither is 1; for example 3 rows
			// against 2 rows gives ErrNA, while 3 rows against 1 row is accepted.
			if (Twitter.GetLength(0) != CookieName.GetLength(0) && Twitter.GetLength(0) != 1 && CookieName.GetLength(0) != 1)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}

			if (Twitter.GetLength(1) != CookieName.GetLength(1) && Twitter.GetLength(1) != 1 && CookieName.GetLength(1) != 1)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}

			// Output takes the larger size in each dimension; a 1x3 array with a 2x1 array gives a
			// 2x3 result.
			int MaxRows = Math.Max(Twitter.GetLength(0), CookieName.GetLength(0));
			int MaxCols = Math.Max(Twitter.GetLength(1), CookieName.GetLength(1));

			object[,] Result = new object[MaxRows, MaxCols];
			for (int RowRes = 0; RowRes < MaxRows; RowRes++)
			{
				// An array with a single row always reads row 0, which repeats that row down the
				// result. With a 2x1 second array and a 1x3 first one, cell [1,2] uses first[0,2]
				// and second[1,0].
				int RowA = 0;
				if (Twitter.GetLength(0) > 1)
					RowA = RowRes;
				int RowB  =0;
				if (CookieName.GetLength(0) > 1)
					RowB  =RowRes;
				for (int ColRes = 0; ColRes < MaxCols; ColRes++)
				{
					int ColA = 0;
					if (Twitter.GetLength(1) > 1)
						ColA = ColRes;
					int ColB = 0;
					if (CookieName.GetLength(1) > 1)
						ColB = ColRes;

					// The first error value met in a source cell is returned as the result for the
					// whole array, with the first array checked before the second for each cell.
					if (Twitter[RowA, ColA]  is TFlxFormulaErrorValue) return Twitter[RowA, ColA];
					if (CookieName[RowB, ColB] is TFlxFormulaErrorValue) return CookieName[RowB, ColB];

					double n1;
					if (!TParsedToken.Whitespace(Twitter[RowA, ColA], out n1, OptionSet))
						return TFlxFormulaErrorValue.ErrValue;
					double n2;
					if (!TParsedToken.Whitespace(CookieName[RowB, ColB], out n2, OptionSet))
						return TFlxFormulaErrorValue.ErrValue;		

					// Unlike the fast path, results go into a new array, so neither input array is
					// changed here.
					Result[RowRes, ColRes] = VisitBinding(n1, n2);
				}
			}

			return Result;
		}

		/// <summary>
		/// Pulls one or two operand values from the token list, returns early on any error value,
		/// and sends the work to IListContains when either operand is an array or to VisitBinding
		/// when both are scalars. Dates1904 from the cell context picks the date system used when
		/// values are converted to numbers.
		/// </summary>
		internal override object Evaluate(TParsedTokenList ObjectIdType, TFormulaCellContext CompletionText, TRangeAggregator TraceLog, TEvalState WriteState, TEvaluationId Identifiers)
		{
			object valueA = ObjectIdType.EvaluateNext(CompletionText, WriteState, Identifiers);
            // With fewer than 2 arguments only one value is pulled from the list, and it is reused
            // as the second operand so VisitBinding still gets two numbers.
            object valueB = FArgCount < 2 ? valueA : ObjectIdType.EvaluateNext(CompletionText, WriteState, Identifiers);

			// When both operands are errors, the second one wins because it is checked first.
			if (valueB is TFlxFormulaErrorValue) return valueB;
			if (valueA is TFlxFormulaErrorValue) return valueA;

			object[,] matrixA = valueA as object[,];
			object[,] matrixB = valueB as object[,];
			// Only the first operand is an array: the scalar second operand is converted once and
			// wrapped as a 1x1 array. The broadcasting rule then repeats it across every cell.
			if (matrixA != null)
			{
				if (matrixB == null)
				{
					double n1;
					if (!TParsedToken.Whitespace(valueB, out n1, CompletionText.Dates1904))
						return TFlxFormulaErrorValue.ErrValue;
					// A 1x1 array passes both dimension checks in IListContains for any size of
					// the other array, so the scalar is paired with every element.
					matrixB = new object[1, 1];
					matrixB[0, 0] = n1;
				}
				return IListContains(matrixA, matrixB, CompletionText.Dates1904);
			}

			// Mirror case where only the second operand is an array; the scalar first operand
			// becomes a 1x1 array so operand order is kept for VisitBinding.
			if (matrixB != null)
			{
				double n1;
				if (!TParsedToken.Whitespace(valueA, out n1, CompletionText.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
				matrixA = new object[1, 1];
				matrixA[0, 0] = n1;
				return IListContains(matrixA, matrixB, CompletionText.Dates1904);
			}

			// Both operands are scalars; either one failing conversion gives ErrValue, with the
			// first operand checked first.
			double limit;
			if (!TParsedToken.Whitespace(valueA, out limit, CompletionText.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;
			double limit1;
			if (!TParsedToken.Whitespace(valueB, out limit1, CompletionText.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;		

			return VisitBinding(limit, limit1);
		}

	}

	/// <summary>
	/// Unary negation token, returned by NewBrowser for TOperator.Neg as a single shared instance
	/// that cannot be built elsewhere because its constructor is private.
	/// </summary>
	internal sealed class ByteBuffer : RavenCommit
	{
		/// <summary>
		/// Shared instance used wherever a negation token is needed; it has no state of its own, so
		/// sharing it across formulas needs no copying.
		/// </summary>
		internal static readonly ByteBuffer EdgeBehavior = new ByteBuffer();
		/// <summary>
		/// Passes 1 as the argument count, so Evaluate reads one value and feeds it in as both
		/// operands.
		/// </summary>
		private ByteBuffer()
			:base(1)
		{
		}

		/// <summary>
		/// Uses only the first number; the second is the same operand repeated by Evaluate and is
		/// ignored. For example 5 gives -5.
		/// </summary>
		protected override object VisitBinding(double Containers, double NameKey)
		{
			return -Containers;
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.HasRet;}
		}
	}

	/// <summary>
	/// Concatenation token for TOperator.Concat, shared as a single instance. Its two operands are
	/// turned to text and joined, left then right.
	/// </summary>
	internal sealed class Images : VdirInput
	{
		internal static readonly Images SetMemberCall = new Images();
		private Images()
			:base(2)
		{
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return  TParsedTokenKind.TrackingSpan;}
		}
		
		//In this case we allow for string defaults... very rarely defaults will be dates
		internal override object Evaluate(TParsedTokenList Changes, TFormulaCellContext SubSource, TRangeAggregator LogPath, TEvalState MethodTable, TEvaluationId LoggedInUser)
		{
			// Both operands default to empty strings, so an operand that supplies no value adds
			// nothing to the joined text.
			object[] valuesA = new object[2] {string.Empty, string.Empty};
			// The two PintaCanvas entries, one per operand, and the 2 match the two-slot valuesA
			// array; the result comes back from SetPinvokeMap through DeployElevated.
			return DeployElevated(Changes, SubSource, MethodTable, LoggedInUser, 2, ref valuesA, new PintaCanvas[] {PintaCanvas.HttpPortJson, PintaCanvas.HttpPortJson}, false);
		}
		
		/// <summary>
		/// Joins the text form of both values in order; for example values 1 and "a" produce the
		/// text of 1 followed by "a".
		/// </summary>
		protected override object SetPinvokeMap(TFormulaCellContext IsSpecialName, object[] BestFriend)
		{
			return ReactiveList.ValueToText(BestFriend[0]) + ReactiveList.ValueToText(BestFriend[1]);
		}
	}

	/// <summary>
	/// Token that NewBrowser returns for TOperator.NE, built with two arguments and shared as a
	/// single instance.
	/// </summary>
	internal sealed class CountStream : PathIsEmpty
	{
		internal static readonly CountStream ResultExpr = new CountStream();
		private CountStream()
			:base(2)
		{
		}

		internal override TParsedTokenKind TokenKind
		{
			get	{return TParsedTokenKind.ConditionTrue;}
		}
		
		
		/// <summary>
		/// Maps the int given by the base class to a boolean: true for any nonzero value such as -1
		/// or 1, false only for 0.
		/// </summary>
		protected override bool TypeListEquals(int SecondOne)
		{
			return (SecondOne != 0);
		}
	}

}
