/*
 * Keeps an ordered, growable list of TParsedToken objects, and offers static factories that turn
 * operators and function records into token objects. The instance side is a thin layer over one
 * List. Callers append single tokens or whole TParsedTokenList sequences, read, replace or remove
 * tokens by position, clear the list, and finally take a fresh TParsedTokenList built from an
 * array snapshot. ReadStringInfo maps an operator to a token and reuses shared objects for fifteen
 * operators. GetTimeout first asks a TypeRankPair for a token and calls BuildCard only when that
 * lookup fails; BuildCard picks the token class from the record's ServiceCtor number.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class BaseTool
    {
        /// <summary>
        /// Holds the tokens in the order they were added. Every instance member reads or changes
        /// this one list, and it is never null after construction because the only constructor
        /// assigns it.
        /// </summary>
        List<TParsedToken>Optimize;
        internal BaseTool()
        {
            Optimize = new List<TParsedToken>();
        }

        /// <summary>
        /// Reads or replaces the token at a zero-based position. List&lt;T&gt; throws
        /// ArgumentOutOfRangeException for a negative index or one equal to or above
        /// CurrentRuleSet, so the setter cannot be used to append.
        /// </summary>
        internal TParsedToken this[int ViewLocator]
        {
            get
            {
                return Optimize[ViewLocator];
            }
            set
            {
                Optimize[ViewLocator] = value;
            }
        }

        /// <summary>
        /// Number of tokens held. After three CreateTagSpan calls and one IsPrivate call it is 2,
        /// and it is the exclusive upper bound for the indexer.
        /// </summary>
        internal int CurrentRuleSet
        {
            get { return Optimize.Count; }
        }

        /// <summary>
        /// Appends one token at position CurrentRuleSet as it was before the call. List&lt;T&gt;
        /// accepts null and duplicates, so neither is rejected here.
        /// </summary>
        internal void CreateTagSpan(TParsedToken HasStrongName)
        {
            Optimize.Add(HasStrongName);
        }

        /// <summary>
        /// Removes the token at the given position and shifts every later token down by one. With
        /// five tokens, removing index 1 moves the old index 4 to index 3. An index outside 0 to
        /// CurrentRuleSet - 1 throws.
        /// </summary>
        internal void IsPrivate(int TextBrush)
        {
            Optimize.RemoveAt(TextBrush);
        }

        /// <summary>
        /// Appends each token of the given list after the existing ones, in enumeration order, one
        /// Add at a time. A null list makes the foreach throw NullReferenceException before
        /// anything is added.
        /// </summary>
        internal void BuildArc(TParsedTokenList FlushCount)
        {
            foreach (TParsedToken Arg in FlushCount) Optimize.Add(Arg);
        }

        /// <summary>
        /// Empties the list so CurrentRuleSet becomes 0; the same instance can then be refilled.
        /// </summary>
        internal void DeferredQuery()
        {
            Optimize.Clear();
        }

        /// <summary>
        /// Copies the current tokens into a new array with ToArray and wraps that array in a
        /// TParsedTokenList. Later Add, remove, set or clear calls on this instance do not change
        /// the array, but the token objects themselves are shared by reference.
        /// </summary>
        internal TParsedTokenList InputWithGuid()
        {
            return new TParsedTokenList(Optimize.ToArray());
        }

        #region Static stuff
        /// <summary>
        /// Returns the token for an operator. For the fifteen operators listed it returns a static
        /// member of another type instead of a new object. Every TOperator.Mul caller therefore
        /// gets the single DockContainer.CurrentSection instance, which multiplies its two numbers,
        /// and TOperator.Add likewise yields the one EnumerableShim.PageSize, which adds them. Only
        /// the default branch allocates.
        /// </summary>
        public static TParsedToken ReadStringInfo(TOperator StateUrl)
        {
            switch (StateUrl)
            {
                case TOperator.Neg: return NodeWrapper.CommonShPaths;
                case TOperator.UPlus: return FromUnixTime.MaxConstraint;
                case TOperator.Percent: return TypePool.ToolbarLeft;
                case TOperator.Power: return CFLAGSYM_FLAGS.StateClient;
                case TOperator.Mul: return DockContainer.CurrentSection;
                case TOperator.Div: return PropertyKey.RecoveryMode;
                case TOperator.Add: return EnumerableShim.PageSize;
                case TOperator.Sub: return BlobBehaviors.NewProxy;
                case TOperator.Concat: return ArrayNode.Viewport3D;
                case TOperator.GE: return DialogIds.HttpClient;
                case TOperator.LE: return BsonValue.ImportNothing;
                case TOperator.NE: return IsAjaxRequest.CommonStates;
                case TOperator.EQ: return UnknownType.Identifier;
                case TOperator.LT: return EnumerableEx.NormalMode;
                case TOperator.GT: return ScopeVariable.FakeDnsIpsEnv;
                // Any other operator gets a new QiskitDriver built with 2 and the operator
                // converted to a TParsedTokenKind. The enum is cast to int and then narrowed to
                // byte, which in the default unchecked context keeps only the low eight bits, so
                // an underlying value of 260 would arrive as 4.
                default: return new QiskitDriver(2, (TParsedTokenKind)(byte)(int)StateUrl);
            }
        }

        /// <summary>
        /// Produces the function token for a function record, preferring one the TypeRankPair
        /// already supplies. It passes the record's ServiceCtor, the token kind and the byte to
        /// Hidden, and when Hidden returns true it returns that out value as is, so BuildCard is
        /// never reached. Otherwise it packs the record and the TypeRankPair into a
        /// TFunctionAndCache and lets BuildCard create a new token.
        /// </summary>
        public static TFunctionToken GetTimeout(TParsedTokenKind SkillEvents, NewExpr Func, byte IsCacheValid, TypeRankPair IsMapReduce)
        {
            TFunctionToken Result;
            // Result is an out argument, so Hidden must assign it on every path. Its value is used
            // only when Hidden returns true; otherwise BuildCard overwrites it.
            if (IsMapReduce.Hidden(Func.ServiceCtor, SkillEvents, IsCacheValid, out Result)) return Result;

            // The local is filled field by field, not through a constructor. C# allows passing it
            // to BuildCard only because these two assignments cover every instance field of
            // TFunctionAndCache, so a field added to that type must also be assigned here.
            TFunctionAndCache MultiLineData;
			MultiLineData.ContentControl = Func;
			MultiLineData.GetConnection = IsMapReduce;

            // The byte travels unchanged to BuildCard, which passes it only to the token classes
            // whose constructors take it.
            Result = BuildCard(SkillEvents, MultiLineData, IsCacheValid);
            return Result;
        }

        /// <summary>
        /// Chooses and constructs the token class from Func.ContentControl.ServiceCtor. Every
        /// branch passes the kind and the TFunctionAndCache, many also pass the byte first, and a
        /// few add fixed extra arguments that tell apart two ids sharing one class. A value with no
        /// case of its own falls to TryCatch, which still receives the byte. C# rejects repeated
        /// case labels, so each id maps to exactly one branch and the order of the cases has no
        /// effect.
        /// </summary>
        static TFunctionToken BuildCard(TParsedTokenKind Dimensions, TFunctionAndCache Func, byte AdjustContent)
        {
			// ServiceCtor is read from the NewExpr stored in the struct, the same one GetTimeout
			// received, so this number matches the one already given to Hidden.
			switch (Func.ContentControl.ServiceCtor)
			{
				case 0: return new ScrollBox(AdjustContent, Dimensions, Func);
				case 169: return new SkillException(AdjustContent, Dimensions, Func);
				case 347: return new ContentTypes(AdjustContent, Dimensions, Func);
				case 1: return new ResourceServer(AdjustContent, Dimensions, Func);
				case 31: return new StopCore(Dimensions, Func);
				case 32: return new NLogApiMerger(Dimensions, Func);
				case 115: return new QueryScript(AdjustContent, Dimensions, Func);
				case 116: return new ArrayDimension(AdjustContent, Dimensions, Func);
				case 112: return new MongoClient(Dimensions, Func);
				case 113: return new ProxyGenerator(Dimensions, Func);
				case 118: return new NativeType(Dimensions, Func);
				case 111: return new Slink32(Dimensions, Func);
				case 214: return new NewsClient(Dimensions, Func);
				case 119: return new EventC(Dimensions, Func);
				case 124: return new Settable(AdjustContent, Dimensions, Func);
				case 336: return new DerivedType(AdjustContent, Dimensions, Func);
				case 117: return new DtoBase(Dimensions, Func);
				case 114: return new FindAllByTask(Dimensions, Func);
				case 30: return new PrintTime(Dimensions, Func);
				case 82: return new UserEx(AdjustContent, Dimensions, Func);
				case 162: return new LeafArgList(Dimensions, Func);
				case 120: return new ExpectedMail(AdjustContent, Dimensions, Func);
				case 48: return new FunctionNode(Dimensions, Func);
				case 33: return new JobDataMap(Dimensions, Func);
				case 121: return new MongoDefaults(Dimensions, Func);
				case 130: return new ModifierEntity(Dimensions, Func);
				case 131: return new NoLRUCache(Dimensions, Func);
				case 13: return new NumberExpr(AdjustContent, Dimensions, Func);
				case 14: return new PdbHelper(AdjustContent, Dimensions, Func);
				case 359: return new NotNullAdapter(AdjustContent, Dimensions, Func);
				case 34: return new PortableServer(Dimensions, Func);
				case 35: return new ValueConverter(Dimensions, Func);
				case 36: return new CodedIndex(AdjustContent, Dimensions, Func);
				case 37: return new FlashTarget(AdjustContent, Dimensions, Func);
				case 38: return new TimeZoneUtil(Dimensions, Func);
				case 4: return new Target1(AdjustContent, Dimensions, Func);
				case 5: return new StringMapper(AdjustContent, Dimensions, Func);
				case 361: return new MvxThreadSleep(AdjustContent, Dimensions, Func);
				case 6: return new SpecialPolicy(AdjustContent, Dimensions, Func);
				case 363: return new WithSym32(AdjustContent, Dimensions, Func);
				case 7: return new FromDateTime(AdjustContent, Dimensions, Func);
				case 362: return new MyOwnUrlMaker(AdjustContent, Dimensions, Func);
				case 183: return new SearchMode(AdjustContent, Dimensions, Func);
				case 321: return new DumpingHandler(AdjustContent, Dimensions, Func);
				case 8: return new TNumberConstToken(AdjustContent, Dimensions, Func);
				case 9: return new FloatAuto(AdjustContent, Dimensions, Func);
				case 75: return new BsonUndefined(AdjustContent, Dimensions, Func);
				case 76: return new YammerConsumer(Dimensions, Func);
				case 77: return new DatasSym32(Dimensions, Func);
				case 83: return new MvxMessage(Dimensions, Func);
				case 39: return new PersonalInfo(Dimensions, Func);
				case 27: return new MisfireJob(Dimensions, Func);
				case 24: return new RequestMessage(Dimensions, Func);
				case 288: return new RavenCommit(Dimensions, Func);
				case 212: return new BSomethingDoer(Dimensions, Func);
				case 213: return new FeedPage(Dimensions, Func);
				case 279: return new MongoQueryable(Dimensions, Func);
				case 298: return new ContainsADest(Dimensions, Func);
				case 285: return new FakeModule(Dimensions, Func);
				case 21: return new AzureAdOptions(Dimensions, Func);
				case 25: return new OneExtension(Dimensions, Func);
				case 22: return new ParentModel(Dimensions, Func);
				case 109: return new Input1Checker(AdjustContent, Dimensions, Func);
				case 23: return new CaseInputModel(Dimensions, Func);
				case 337: return new DbProvider(Dimensions, Func);
				case 63: return new MockDataRecord(Dimensions, Func);
				case 26: return new SpecificReader(Dimensions, Func);
				case 20: return new SetValueReport(Dimensions, Func);
				case 197: return new ResourcePath(AdjustContent, Dimensions, Func);
				case 184: return new UriElement(Dimensions, Func);
				case 276: return new RotateZoomData(Dimensions, Func);
				case 299: return new TEvaluationId(Dimensions, Func);
				case 344: return new Animal(AdjustContent, Dimensions, Func);
				case 148: return new TypeRefTable(AdjustContent, Dimensions, Func);
				case 342: return new SetMethod(Dimensions, Func);
				case 343: return new FancyReader(Dimensions, Func);
				case 15: return new ArraySeq_float(Dimensions, Func);
				case 16: return new StackFieldExpr(Dimensions, Func);
				case 17: return new TypeOfMethod(Dimensions, Func);
				case 18: return new HealthDTO(Dimensions, Func);
				case 19: return new SettingsModel(Dimensions, Func);
				case 97: return new LeafDimArray(Dimensions, Func);
				case 98: return new CsvLayout(Dimensions, Func);
				case 99: return new LocationsBag(Dimensions, Func);
				case 229: return new TValueAndCount(Dimensions, Func);
				case 230: return new ChildSource(Dimensions, Func);
				case 231: return new ExistingArrays(Dimensions, Func);
				case 232: return new TfBased(Dimensions, Func);
				case 233: return new FakeSettings(Dimensions, Func);
				case 234: return new GetCommand(Dimensions, Func);
				case 345: return new StdAdoDelegate(AdjustContent, Dimensions, Func);
				case 346: return new SecurityBuffer(Dimensions, Func);
				case 65: return new FooConnection(Dimensions, Func);
				case 140: return new Conversion(Dimensions, Func);
				case 67: return new UpdateDocument(Dimensions, Func);
				case 68: return new AcmeResponse(Dimensions, Func);
				case 69: return new ActionCall(Dimensions, Func);
				case 220: return new IndexHelper(AdjustContent, Dimensions, Func);
				case 351: return new SudoOption(Dimensions, Func);
				case 66: return new ValidFilter(Dimensions, Func);
				case 141: return new SessionMock(Dimensions, Func);
				case 71: return new FieldDirection(Dimensions, Func);
				case 72: return new AmbrosiaInput(Dimensions, Func);
				case 73: return new ClassLayout(Dimensions, Func);
				case 70: return new LogRecord(AdjustContent, Dimensions, Func);
				case 74: return new ConnegMessage(Dimensions, Func);
				case 221: return new CreateDelegate(Dimensions, Func);
				case 261: return new LoggerImpl(Dimensions, Func);
				case 2: return new NewEvent(Dimensions, Func);
				case 3: return new JoinType(Dimensions, Func);
				case 126: return new WebPair(Dimensions, Func);
				case 127: return new OptionalOrder(Dimensions, Func);
				case 128: return new GrantType(Dimensions, Func);
				case 129: return new CapturedKind(Dimensions, Func);
				case 190: return new PortSetting(Dimensions, Func);
				case 198: return new StructInfo(Dimensions, Func);
				case 105: return new AssocFn(Dimensions, Func);
				case 86: return new POSTAttribute(Dimensions, Func);
				case 10: return new BitSet(Dimensions, Func);
				case 78: return new LogRecordType(AdjustContent, Dimensions, Func);
				case 100: return new Kernel(AdjustContent, Dimensions, Func);
				case 101: return new ChunkType(AdjustContent, Dimensions, Func);
				case 102: return new CoreTick(AdjustContent, Dimensions, Func);
				case 28: return new PowerProfiles(AdjustContent, Dimensions, Func);
				case 29: return new WarpData(AdjustContent, Dimensions, Func);
				case 64: return new RestfulService(AdjustContent, Dimensions, Func);
				case 219: return new HttpWorkItems(AdjustContent, Dimensions, Func);
				case 228: return new BsonMinKey(AdjustContent, Dimensions, Func);
				// MenuAuto serves six ids, separated by the int and bool arguments. 46 gives 1 and
				// false, 194 gives 0 and false, 367 gives 1 and true, 365 gives 0 and true, and
				// the later 554 and 555 repeat the pairs of 194 and 46.
				case 46: return new MenuAuto(AdjustContent, Dimensions, Func, 1, false);
				case 194: return new MenuAuto(AdjustContent, Dimensions, Func, 0, false);
				case 367: return new MenuAuto(AdjustContent, Dimensions, Func, 1, true);
				case 365: return new MenuAuto(AdjustContent, Dimensions, Func, 0, true);
				case 12: return new LocalMinima(AdjustContent, Dimensions, Func);
				case 193: return new InputModel1(AdjustContent, Dimensions, Func);
				case 366: return new StringAuto(AdjustContent, Dimensions, Func);
				case 364: return new LessServices(AdjustContent, Dimensions, Func);
				case 307: return new SetUpFixture(Dimensions, Func);
				case 308: return new GraphVizNode(Dimensions, Func);
				case 322: return new NewLineType(AdjustContent, Dimensions, Func);
				case 323: return new BotServices(AdjustContent, Dimensions, Func);
				case 125: return new UIRequest(AdjustContent, Dimensions, Func);
				case 325: return new Wireup(Dimensions, Func);
				case 326: return new SimpleThunk(Dimensions, Func);
				case 40: return new CompileLess(Dimensions, Func);
				case 41: return new ScriptState(Dimensions, Func);
				case 42: return new CompileResult(Dimensions, Func);
				case 43: return new OcticonPaths(Dimensions, Func);
				case 44: return new Authorize2(Dimensions, Func);
				case 189: return new UrlHelper(Dimensions, Func);
				case 199: return new LongPair(Dimensions, Func);
				case 235: return new Person(Dimensions, Func);
				// GrandChild and RoleIds each serve two ids, told apart by their last argument: 47
				// and 45 pass 1, while 196 and 195 pass 0.
				case 47: return new GrandChild(Dimensions, Func, 1);
				case 196: return new GrandChild(Dimensions, Func, 0);
				case 45: return new RoleIds(Dimensions, Func, 1);
				case 195: return new RoleIds(Dimensions, Func, 0);
				case 354: return new KeyboardMap(AdjustContent, Dimensions, Func);
				case 247: return new OptionAction(AdjustContent, Dimensions, Func);
				case 142: return new MemberMap(Dimensions, Func);
				case 143: return new ReadCacheStats(Dimensions, Func);
				case 144: return new ListBuilder(AdjustContent, Dimensions, Func);
				case 11: return new Utility(AdjustContent, Dimensions, Func);
				case 56: return new PolicyRequest(AdjustContent, Dimensions, Func);
				case 57: return new JsonTokenType(AdjustContent, Dimensions, Func);
				case 58: return new DateTimeEx(AdjustContent, Dimensions, Func);
				case 59: return new DestType(AdjustContent, Dimensions, Func);
				case 60: return new MapExpr(AdjustContent, Dimensions, Func);
				case 61: return new InvertIfAction(AdjustContent, Dimensions, Func);
				case 62: return new AstNode(AdjustContent, Dimensions, Func, 1);
				case 167: return new OAuthControl(AdjustContent, Dimensions, Func);
				case 168: return new ResponseStatus(AdjustContent, Dimensions, Func);
				case 271: return new SubDestination(Dimensions, Func);
				case 273: return new MethodPattern(Dimensions, Func);
				case 274: return new BlobProperties(Dimensions, Func);
				case 275: return new CommandBuilder(Dimensions, Func);
				case 277: return new Indirection(Dimensions, Func);
				case 280: return new XXHashUnsafe(Dimensions, Func);
				case 286: return new ArrayComparer(Dimensions, Func);
				case 287: return new MessageBase(Dimensions, Func);
				// These three take a fixed first argument instead of the byte: 4 for SearchPanel,
				// and 3 for AndChainFilter and SingletonCache. The byte given to BuildCard is
				// therefore not forwarded to them.
				case 289: return new SearchPanel(4, Dimensions, Func);
				case 290: return new AndChainFilter(3, Dimensions, Func);
				case 291: return new Subscriber(Dimensions, Func);
				case 292: return new SingletonCache(3, Dimensions, Func);
				case 293: return new CurvesData(Dimensions, Func);
				case 294: return new StubNode(Dimensions, Func);
				case 295: return new VenuePage(Dimensions, Func);
				case 296: return new NamedNode(Dimensions, Func);
				case 297: return new QueryOperator(Dimensions, Func);
				case 300: return new EmptyList(Dimensions, Func);
				case 302: return new IsPercentage(Dimensions, Func);
				case 306: return new ContentFolder(Dimensions, Func);
				case 324: return new ConstantCast(AdjustContent, Dimensions, Func);
				case 319: return new BlockContext(AdjustContent, Dimensions, Func);
				case 320: return new ColorFixture(AdjustContent, Dimensions, Func);
				// IconState takes a final flag: 216 and 546 pass false, and 547 passes true.
				case 216: return new IconState(AdjustContent, Dimensions, Func, false);
				case 303: return new Localization(Dimensions, Func);
				case 304: return new OneNoteService(Dimensions, Func);
				case 305: return new DebuggerTarget(Dimensions, Func);
				case 165: return new BinderHelper(Dimensions, Func);
				case 269: return new SettingChange(AdjustContent, Dimensions, Func);
				case 318: return new VolumeInfo(AdjustContent, Dimensions, Func);
				case 311: return new KeyMatcher(Dimensions, Func);
				case 312: return new MyArray(Dimensions, Func);
				case 313: return new FeedbackRecord(Dimensions, Func);
				case 314: return new EndsWithSlash(Dimensions, Func);
				case 315: return new BSONTypes(Dimensions, Func);
				case 283: return new Generics(Dimensions, Func);
				case 284: return new DbiHeader(Dimensions, Func);
				case 252: return new MinimalCorlib(Dimensions, Func);
				case 227: return new AnnotationSym(AdjustContent, Dimensions, Func);
				// EnableAll gets two flags across six ids: 327 true,false; 328 false,false; 516
				// false,true; 517 true,true; 542 false,false; 543 true,false. So 542 matches 328
				// and 543 matches 327.
				case 327: return new EnableAll(Dimensions, Func, true, false);
				case 328: return new EnableAll(Dimensions, Func, false, false);
				case 329: return new SByteEnum(AdjustContent, Dimensions, Func);
				case 330: return new FakeEvent(AdjustContent, Dimensions, Func);
				case 368: return new Entity2(Dimensions, Func);
				case 480: return new MailTarget(Dimensions, Func);
				case 481: return new EnumHelper(AdjustContent, Dimensions, Func);
				case 482: return new RadialBlurData(AdjustContent, Dimensions, Func);
				case 483: return new HardLinkCopy(AdjustContent, Dimensions, Func);
				case 484: return new FubuRequest(AdjustContent, Dimensions, Func);
				// Workspace is built with false for 512 and true for 514, while 513, between them,
				// goes to a different class.
				case 512: return new Workspace(AdjustContent, Dimensions, Func, false);
				case 514: return new Workspace(AdjustContent, Dimensions, Func, true);
				case 513: return new TRangeAggregator(AdjustContent, Dimensions, Func);
				case 604: return new RunOption(AdjustContent, Dimensions, Func);
				case 605: return new PersonOne(AdjustContent, Dimensions, Func);
				case 515: return new Class1(AdjustContent, Dimensions, Func);
				case 516: return new EnableAll(Dimensions, Func, false, true);
				case 517: return new EnableAll(Dimensions, Func, true, true);
				// From here, several ids in the 520s to 550s build the same classes as earlier ids
				// with the same argument list. For example, 520 and 273 both give MethodPattern,
				// and 524 and 306 both give ContentFolder. Any difference between such tokens
				// comes only from the record and kind passed in.
				case 520: return new MethodPattern(Dimensions, Func);
				case 522: return new BlobProperties(Dimensions, Func);
				case 523: return new CommandBuilder(Dimensions, Func);
				case 524: return new ContentFolder(Dimensions, Func);
				case 525: return new Indirection(Dimensions, Func);
				case 526: return new GraphVizNode(Dimensions, Func);
				case 527: return new XXHashUnsafe(Dimensions, Func);
				case 531: return new ArrayComparer(Dimensions, Func);
				case 532: return new MessageBase(Dimensions, Func);
				case 535: return new Subscriber(Dimensions, Func);
				case 536: return new FakeEvent(AdjustContent, Dimensions, Func);
				case 538: return new CurvesData(Dimensions, Func);
				case 539: return new VenuePage(Dimensions, Func);
				case 541: return new NamedNode(Dimensions, Func);
				case 542: return new EnableAll(Dimensions, Func, false, false);
				case 543: return new EnableAll(Dimensions, Func, true, false);
				case 544: return new SByteEnum(AdjustContent, Dimensions, Func);
				case 545: return new EmptyList(Dimensions, Func);
				case 546: return new IconState(AdjustContent, Dimensions, Func, false);
				case 547: return new IconState(AdjustContent, Dimensions, Func, true);
				case 548: return new InputModel1(AdjustContent, Dimensions, Func);
				case 549: return new LocalMinima(AdjustContent, Dimensions, Func);
				case 554: return new MenuAuto(AdjustContent, Dimensions, Func, 0, false);
				case 555: return new MenuAuto(AdjustContent, Dimensions, Func, 1, false);
				case 556: return new IsPercentage(Dimensions, Func);
				case 557: return new ConstantCast(AdjustContent, Dimensions, Func);
				case 606: return new DomainBase(Dimensions, Func);
				case 607: return new UntypedExpr(Dimensions, Func);
				case 558: return new DbiDbgHdr(Dimensions, Func);
				case 559: return new GetImage(Dimensions, Func);
				case 560: return new MvxFullBinding(Dimensions, Func);
				case 561: return new JoinClause(Dimensions, Func);
				case 562: return new HslFunction(Dimensions, Func);
				case 564: return new MultiFn(Dimensions, Func);
				case 563: return new AMB_ModeConsts(Dimensions, Func);
				case 565: return new _default(Dimensions, Func);
				case 566: return new OutlineData(Dimensions, Func);
				case 567: return new GetQuery(Dimensions, Func);
				case 568: return new ContinueKind(AdjustContent, Dimensions, Func);
				case 569: return new ReplayStorage(AdjustContent, Dimensions, Func);
				case 570: return new SourceWithList(Dimensions, Func);
				case 571: return new Installation(AdjustContent, Dimensions, Func);
				case 572: return new Router3(Dimensions, Func);
				case 579: return new DebugTarget(Dimensions, Func);
				case 573: return new VenueResponse(Dimensions, Func);
				case 580: return new XmlBamlElement(Dimensions, Func);
				case 574: return new TFChunkReader(Dimensions, Func);
				case 581: return new StdScheduler(Dimensions, Func);
				case 582: return new MachineKeyUtil(Dimensions, Func);
				case 585: return new StuffView(Dimensions, Func);
				case 586: return new BlueFixture(Dimensions, Func);
				case 575: return new EventFilter(Dimensions, Func);
				case 576: return new BecomeShutdown(AdjustContent, Dimensions, Func);
				case 583: return new Options(Dimensions, Func);
				case 578: return new UnknownOption(Dimensions, Func);
				case 590: return new Committer(Dimensions, Func);
				case 597: return new UnaryPixelOps(Dimensions, Func);
				case 594: return new EmbedLevel(Dimensions, Func);
				case 595: return new JsonController(Dimensions, Func);
				// CustomLock serves 598 with false and 599 with true.
				case 598: return new CustomLock(AdjustContent, Dimensions, Func, false);
				case 599: return new CustomLock(AdjustContent, Dimensions, Func, true);
				case 600: return new EnumMapper(AdjustContent, Dimensions, Func);
				case 601: return new ServiceSuspend(AdjustContent, Dimensions, Func);
				case 602: return new Migrator(AdjustContent, Dimensions, Func);
				case 603: return new OverrideIgnore(AdjustContent, Dimensions, Func);
				case 608: return new LinearBase(AdjustContent, Dimensions, Func);
				case 609: return new EnumExtensions(AdjustContent, Dimensions, Func);
				case 610: return new SkillRouter(AdjustContent, Dimensions, Func);
				case 611: return new DailyCalendar(AdjustContent, Dimensions, Func);
				case 255: return new GroupByWrapper(AdjustContent, Dimensions, Func);
				// Unlisted ids, including any new ServiceCtor value, produce a TryCatch, so an
				// unknown number still yields a token instead of an exception from this method.
				default: return new TryCatch(AdjustContent, Dimensions, Func);
			}
        }
        #endregion
    }
}
