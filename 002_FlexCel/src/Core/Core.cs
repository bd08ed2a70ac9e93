/*
 * Keeps an ordered, editable list of parsed formula tokens and builds token objects for operators
 * and functions. LogReader wraps a List<TParsedToken>: callers append, insert, replace or remove
 * tokens in place, then call PeekByte to get a BsonTypeMapper built from a snapshot array of the
 * current contents. The static Output method maps an operator to a token. AddSetting first asks a
 * TTokenCache for an existing function token and only calls ModelDirective on a miss, where the
 * function's ThreeSection number selects which token class to build. NameSnippet and TextResponse
 * define a token that carries one fixed bool and reports itself as TParsedTokenKind.SubExprError.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

#pragma warning disable 1591, 436, 169, 219

namespace FlexCel.Core
{
    /// <summary>
    /// Mutable, index-addressable sequence of tokens. It is filled step by step through the editing
    /// members and handed on as a BsonTypeMapper only when PeekByte is called. The list order is
    /// the token order, and no member sorts or removes duplicates.
    /// </summary>
    internal class LogReader
    {
        /// <summary>
        /// The readonly modifier only fixes which list object is used, so its contents change
        /// freely through the members below. Every member of the class reads or edits this one
        /// list.
        /// </summary>
        private readonly List<TParsedToken> ChatWrite;

        /// <summary>
        /// Starts empty, so RequiredArity is 0 until tokens are added.
        /// </summary>
        internal LogReader()
        {
            ChatWrite = new List<TParsedToken>();
        }

        /// <summary>
        /// Reads or replaces the token at a position without shifting any other token.
        /// List&lt;T&gt; rules apply: an index below 0 or not below RequiredArity throws
        /// ArgumentOutOfRangeException for both get and set.
        /// </summary>
        internal TParsedToken this[int Ellipsis]
        {
            get { return ChatWrite[Ellipsis]; }
            set { ChatWrite[Ellipsis] = value; }
        }

        /// <summary>
        /// Number of tokens held right now. It changes after every add, insert, remove, bulk add or
        /// clear, so read it again after any edit instead of caching it.
        /// </summary>
        internal int RequiredArity { get { return ChatWrite.Count; } }

        /// <summary>
        /// Appends at the end, after the current last token. Duplicates and null references are
        /// accepted as they are, because List&lt;T&gt;.Add checks neither.
        /// </summary>
        internal void UploadFields(TParsedToken BindingMode)
        {
            ChatWrite.Add(BindingMode);
        }

        /// <summary>
        /// Inserts before the token now at Operand, shifting that token and every later one up by
        /// one. Valid positions run from 0 to RequiredArity inclusive, and RequiredArity works like
        /// UploadFields. For example, inserting at 1 into [A, B] gives [A, new, B].
        /// </summary>
        internal void DoMiter(int Operand, TParsedToken ShowRequestId)
        {
            ChatWrite.Insert(Operand, ShowRequestId);
        }

        /// <summary>
        /// Removes one token and shifts every later token down by one. Any index saved earlier for
        /// a later token is then off by one. The index must be from 0 to RequiredArity - 1, or
        /// List&lt;T&gt; throws.
        /// </summary>
        internal void GetPrevious(int LocationsBag)
        {
            ChatWrite.RemoveAt(LocationsBag);
        }

        /// <summary>
        /// Appends every token that CurrentMember yields, in the order it yields them, after the
        /// tokens already held. Nothing is cleared first, so calling this twice with the same
        /// source adds its tokens twice.
        /// </summary>
        internal void OtherMethod(BsonTypeMapper CurrentMember)
        {
            foreach (TParsedToken item in CurrentMember) ChatWrite.Add(item);
        }

        /// <summary>
        /// Empties the list so the reader can be reused. List&lt;T&gt;.Clear keeps the allocated
        /// capacity, so refilling to a similar size does not grow the list again.
        /// </summary>
        internal void SingleWrite()
        {
            ChatWrite.Clear();
        }

        /// <summary>
        /// ToArray copies the current tokens into a new array. Edits made to this reader after the
        /// call do not change that array. The token objects themselves are not cloned, so the
        /// reader and the result share them.
        /// </summary>
        internal BsonTypeMapper PeekByte()
        {
            return new BsonTypeMapper(ChatWrite.ToArray());
        }

        /// <summary>
        /// Maps each of the fifteen listed operators to the value of a static member of another
        /// type, for example TOperator.Add to NodeLocation.Right. Any other TOperator value falls
        /// through to a new SubItemDto built with 2 and the operator's numeric value. In the
        /// default unchecked context that value is cut down to its low byte before it is
        /// reinterpreted as a TParsedTokenKind, so an underlying value of 300 would become 44.
        /// </summary>
        public static TParsedToken Output(TOperator ErrorStream) =>
            ErrorStream switch
            {
                TOperator.Neg => IntRect.TheContent,
                TOperator.UPlus => Scenarios.ResponseBytes,
                TOperator.Percent => EntityDTO.NegativeOne,
                TOperator.Power => TableOperators.TheDisplayName,
                TOperator.Mul => TFormulaCellContext.HaveEmail,
                TOperator.Div => CInt64Id.QueryResult,
                TOperator.Add => NodeLocation.Right,
                TOperator.Sub => LocalTemporary.CommandMargin,
                TOperator.Concat => AddressOne.CaseSym,
                TOperator.GE => WithClause.CommitterID,
                TOperator.LE => OneController.IntoAttribute,
                TOperator.NE => StockResponses.Child,
                TOperator.EQ => ArrayShape.UnaryMinus,
                TOperator.LT => ChainsawTarget.LogPath,
                TOperator.GT => TypeAndMethods.PixAutoHide,
                _ => new SubItemDto(2, (TParsedTokenKind)(byte)((int)ErrorStream))
            };
        /// <summary>
        /// Returns the function token for a function, token kind and byte. The cache is tried
        /// first, and a new token is built only when the cache has no match. On a hit the cached
        /// token is returned and no constructor runs. On a miss the function and the cache are
        /// bundled and passed on, so the new token receives the same cache that was just searched.
        /// </summary>
        public static TFunctionToken AddSetting(TParsedTokenKind AttemptedValue, OPWrapper2 Func, byte Streamable, TTokenCache ControlWorkQ)
        {
            TFunctionToken result;

            // The lookup key is Func.ThreeSection together with AttemptedValue and Streamable. Two
            // calls that differ in only one of the three values can therefore get different
            // tokens.
            if (ControlWorkQ.GetBits(Func.ThreeSection, AttemptedValue, Streamable, out result)) return result;
            // Fields are assigned on this local without calling new, which C# allows only for a
            // struct. Both fields must therefore be set before it is passed, and ModelDirective
            // receives its own copy of the pair.
            TFunctionAndCache MsgSource;
            MsgSource.Assignment = Func;
            MsgSource.NamedArguments = ControlWorkQ;
            // Reached only when GetBits returned false. The freshly built token is returned as it
            // comes from ModelDirective.
            result = ModelDirective(AttemptedValue, MsgSource, Streamable);
            return result;
        }

        /// <summary>
        /// Picks the token class from the function number Func.Assignment.ThreeSection, and any
        /// number not listed gets a ParameterBase. Some constructors take the byte FindAppData and
        /// others drop it. Some numbers share a class and differ only in the flags passed: 46, 194,
        /// 367 and 365 all build QSimAssertProb, with (1, false), (0, false), (1, true) and (0,
        /// true). Others repeat a class with identical arguments, such as 273 and 520 for
        /// CV_integral. So, for example, 194 yields QSimAssertProb(FindAppData, ShouldBeMapped,
        /// Func, 0, false).
        /// </summary>
        private static TFunctionToken ModelDirective(TParsedTokenKind ShouldBeMapped, TFunctionAndCache Func, byte FindAppData) =>
            Func.Assignment.ThreeSection switch
            {
                0 => new Sorted(FindAppData, ShouldBeMapped, Func),
                169 => new FieldGatherer(FindAppData, ShouldBeMapped, Func),
                347 => new StubQueryPager(FindAppData, ShouldBeMapped, Func),
                1 => new VectorExpr(FindAppData, ShouldBeMapped, Func),
                31 => new Event1(ShouldBeMapped, Func),
                32 => new TPowerToken(ShouldBeMapped, Func),
                115 => new FileMatch(FindAppData, ShouldBeMapped, Func),
                116 => new ScrollBox(FindAppData, ShouldBeMapped, Func),
                112 => new DbTypeLookup(ShouldBeMapped, Func),
                113 => new TableQuery(ShouldBeMapped, Func),
                118 => new SystemMessage(ShouldBeMapped, Func),
                111 => new CsrfFixture(ShouldBeMapped, Func),
                214 => new MapEnumerator(ShouldBeMapped, Func),
                119 => new SpecificDomain(ShouldBeMapped, Func),
                124 => new HoistedField(FindAppData, ShouldBeMapped, Func),
                336 => new CsvColumn(FindAppData, ShouldBeMapped, Func),
                117 => new SyncAction(ShouldBeMapped, Func),
                114 => new CShellLink(ShouldBeMapped, Func),
                30 => new Subscription(ShouldBeMapped, Func),
                82 => new Mapper(FindAppData, ShouldBeMapped, Func),
                162 => new Convention(ShouldBeMapped, Func),
                120 => new EqualityUnit(FindAppData, ShouldBeMapped, Func),
                48 => new Substitute(ShouldBeMapped, Func),
                33 => new BufferPool(ShouldBeMapped, Func),
                121 => new ColorRule(ShouldBeMapped, Func),
                130 => new LeafLong(ShouldBeMapped, Func),
                131 => new StructInfo(ShouldBeMapped, Func),
                13 => new SecretCache(FindAppData, ShouldBeMapped, Func),
                14 => new HostFactory(FindAppData, ShouldBeMapped, Func),
                359 => new ConsoleDriver(FindAppData, ShouldBeMapped, Func),
                34 => new SpecBaseBase(ShouldBeMapped, Func),
                35 => new GetState(ShouldBeMapped, Func),
                36 => new SQLiteCommand(FindAppData, ShouldBeMapped, Func),
                37 => new PpidGeneration(FindAppData, ShouldBeMapped, Func),
                38 => new SettingFilter(ShouldBeMapped, Func),
                4 => new Helper(FindAppData, ShouldBeMapped, Func),
                5 => new MisfireExample(FindAppData, ShouldBeMapped, Func),
                361 => new MvxReference(FindAppData, ShouldBeMapped, Func),
                6 => new HttpBootstrap(FindAppData, ShouldBeMapped, Func),
                363 => new DeniedToHandle(FindAppData, ShouldBeMapped, Func),
                7 => new IsFunction(FindAppData, ShouldBeMapped, Func),
                362 => new AliasManager(FindAppData, ShouldBeMapped, Func),
                183 => new AliasedMember(FindAppData, ShouldBeMapped, Func),
                321 => new ExtensionBase(FindAppData, ShouldBeMapped, Func),
                8 => new POSTAttribute(FindAppData, ShouldBeMapped, Func),
                9 => new MyClass(FindAppData, ShouldBeMapped, Func),
                75 => new BlackVal(FindAppData, ShouldBeMapped, Func),
                76 => new QueueMonitor(ShouldBeMapped, Func),
                77 => new ElementRule(ShouldBeMapped, Func),
                83 => new LayoutParser(ShouldBeMapped, Func),
                39 => new Service1(ShouldBeMapped, Func),
                27 => new ClientStrings(ShouldBeMapped, Func),
                24 => new Sentinel(ShouldBeMapped, Func),
                288 => new Employee(ShouldBeMapped, Func),
                212 => new RepositoryStub(ShouldBeMapped, Func),
                213 => new SchemaHelper(ShouldBeMapped, Func),
                279 => new CalendarLU(ShouldBeMapped, Func),
                298 => new PropertyProps(ShouldBeMapped, Func),
                285 => new OrderLineItem(ShouldBeMapped, Func),
                21 => new HttpMethod(ShouldBeMapped, Func),
                25 => new Model5(ShouldBeMapped, Func),
                22 => new MethodSymbols(ShouldBeMapped, Func),
                109 => new Promise(FindAppData, ShouldBeMapped, Func),
                23 => new JsonSchemaNode(ShouldBeMapped, Func),
                337 => new PdbHelper(ShouldBeMapped, Func),
                63 => new UserBlendOps(ShouldBeMapped, Func),
                26 => new Account(ShouldBeMapped, Func),
                20 => new EndsWithSlash(ShouldBeMapped, Func),
                197 => new PdbException(FindAppData, ShouldBeMapped, Func),
                184 => new CloneStampTool(ShouldBeMapped, Func),
                276 => new ClusterManager(ShouldBeMapped, Func),
                299 => new NormalRequest(ShouldBeMapped, Func),
                344 => new Int32Enum(FindAppData, ShouldBeMapped, Func),
                148 => new BindResult(FindAppData, ShouldBeMapped, Func),
                342 => new ParentDto(ShouldBeMapped, Func),
                343 => new Composer(ShouldBeMapped, Func),
                15 => new WhenStep(ShouldBeMapped, Func),
                16 => new WriteHtml(ShouldBeMapped, Func),
                17 => new FirstClass(ShouldBeMapped, Func),
                18 => new PayBillDialog(ShouldBeMapped, Func),
                19 => new LinearClamped(ShouldBeMapped, Func),
                97 => new PersonError(ShouldBeMapped, Func),
                98 => new InstallOption(ShouldBeMapped, Func),
                99 => new EventType(ShouldBeMapped, Func),
                229 => new CapturedKind(ShouldBeMapped, Func),
                230 => new TNFunction(ShouldBeMapped, Func),
                231 => new FakeSkill(ShouldBeMapped, Func),
                232 => new Shorthand(ShouldBeMapped, Func),
                233 => new MockEndPoint(ShouldBeMapped, Func),
                234 => new RequestType(ShouldBeMapped, Func),
                345 => new BindingType(FindAppData, ShouldBeMapped, Func),
                346 => new SimpleLayout(ShouldBeMapped, Func),
                65 => new RandomClass(ShouldBeMapped, Func),
                140 => new Scopes(ShouldBeMapped, Func),
                67 => new PrintTime(ShouldBeMapped, Func),
                68 => new SliceQualifier(ShouldBeMapped, Func),
                69 => new LongOps(ShouldBeMapped, Func),
                220 => new LookupTable(FindAppData, ShouldBeMapped, Func),
                351 => new TFChunkManager(ShouldBeMapped, Func),
                66 => new ProcessEntry32(ShouldBeMapped, Func),
                141 => new EmailValidator(ShouldBeMapped, Func),
                71 => new CommandHandler(ShouldBeMapped, Func),
                72 => new DomainBase(ShouldBeMapped, Func),
                73 => new ZeroIdChecker(ShouldBeMapped, Func),
                70 => new FlushFn(FindAppData, ShouldBeMapped, Func),
                74 => new KeyMapping(ShouldBeMapped, Func),
                221 => new StubConnection(ShouldBeMapped, Func),
                261 => new Checkpoint(ShouldBeMapped, Func),
                2 => new FloatParser(ShouldBeMapped, Func),
                3 => new RgbColor(ShouldBeMapped, Func),
                126 => new IsString(ShouldBeMapped, Func),
                127 => new RAMJobStore(ShouldBeMapped, Func),
                128 => new Registrations(ShouldBeMapped, Func),
                129 => new UIModes(ShouldBeMapped, Func),
                190 => new PromptTextBox(ShouldBeMapped, Func),
                198 => new ResourcePath(ShouldBeMapped, Func),
                105 => new Instance1(ShouldBeMapped, Func),
                86 => new MakeRefExpr(ShouldBeMapped, Func),
                10 => new MyObject(ShouldBeMapped, Func),
                78 => new LeafUQuad(FindAppData, ShouldBeMapped, Func),
                100 => new UriUtil(FindAppData, ShouldBeMapped, Func),
                101 => new ReliefEffect(FindAppData, ShouldBeMapped, Func),
                102 => new AadGroupMember(FindAppData, ShouldBeMapped, Func),
                28 => new EditTextBox(FindAppData, ShouldBeMapped, Func),
                29 => new SubDestination(FindAppData, ShouldBeMapped, Func),
                64 => new SymbolWriter(FindAppData, ShouldBeMapped, Func),
                219 => new ClassLayout(FindAppData, ShouldBeMapped, Func),
                228 => new ResourceServer(FindAppData, ShouldBeMapped, Func),
                46 => new QSimAssertProb(FindAppData, ShouldBeMapped, Func, 1, false),
                194 => new QSimAssertProb(FindAppData, ShouldBeMapped, Func, 0, false),
                367 => new QSimAssertProb(FindAppData, ShouldBeMapped, Func, 1, true),
                365 => new QSimAssertProb(FindAppData, ShouldBeMapped, Func, 0, true),
                12 => new SystemInit(FindAppData, ShouldBeMapped, Func),
                193 => new EmittedLinkTo(FindAppData, ShouldBeMapped, Func),
                366 => new StringConcat(FindAppData, ShouldBeMapped, Func),
                364 => new JsonToken(FindAppData, ShouldBeMapped, Func),
                307 => new FooInputModel(ShouldBeMapped, Func),
                308 => new SimpleBehavior(ShouldBeMapped, Func),
                322 => new V2Loader(FindAppData, ShouldBeMapped, Func),
                323 => new Arglist(FindAppData, ShouldBeMapped, Func),
                125 => new DynamicSchema(FindAppData, ShouldBeMapped, Func),
                325 => new CV_ptrmode(ShouldBeMapped, Func),
                326 => new AutoMapper(ShouldBeMapped, Func),
                40 => new Model2(ShouldBeMapped, Func),
                41 => new Reflector(ShouldBeMapped, Func),
                42 => new Binding(ShouldBeMapped, Func),
                43 => new Article(ShouldBeMapped, Func),
                44 => new Model7(ShouldBeMapped, Func),
                189 => new Input1(ShouldBeMapped, Func),
                199 => new LogWriterUtils(ShouldBeMapped, Func),
                235 => new MotionBlurData(ShouldBeMapped, Func),
                47 => new SpecialType(ShouldBeMapped, Func, 1),
                196 => new SpecialType(ShouldBeMapped, Func, 0),
                45 => new StubAsset(ShouldBeMapped, Func, 1),
                195 => new StubAsset(ShouldBeMapped, Func, 0),
                354 => new GeoNearResult(FindAppData, ShouldBeMapped, Func),
                247 => new ControlMessage(FindAppData, ShouldBeMapped, Func),
                142 => new NullIdentifier(ShouldBeMapped, Func),
                143 => new ModelValidator(ShouldBeMapped, Func),
                144 => new Position(FindAppData, ShouldBeMapped, Func),
                11 => new LeafReal128(FindAppData, ShouldBeMapped, Func),
                56 => new MiniWeb(FindAppData, ShouldBeMapped, Func),
                57 => new UpdateOption(FindAppData, ShouldBeMapped, Func),
                58 => new RoundingMode(FindAppData, ShouldBeMapped, Func),
                59 => new OrderBy(FindAppData, ShouldBeMapped, Func),
                60 => new FubuRequest(FindAppData, ShouldBeMapped, Func),
                61 => new GlowData(FindAppData, ShouldBeMapped, Func),
                62 => new RequestResult(FindAppData, ShouldBeMapped, Func, 1),
                167 => new JsonLists(FindAppData, ShouldBeMapped, Func),
                168 => new ComLogger(FindAppData, ShouldBeMapped, Func),
                271 => new XmlModule(ShouldBeMapped, Func),
                273 => new CV_integral(ShouldBeMapped, Func),
                274 => new NullDispatcher(ShouldBeMapped, Func),
                275 => new ReplDelegate(ShouldBeMapped, Func),
                277 => new UnfocusEffect(ShouldBeMapped, Func),
                280 => new Statistics(ShouldBeMapped, Func),
                286 => new VDirTool(ShouldBeMapped, Func),
                287 => new MvxBinding(ShouldBeMapped, Func),
                289 => new OAuthWindow(4, ShouldBeMapped, Func),
                290 => new OrderUpdated(3, ShouldBeMapped, Func),
                291 => new SelectQuery(ShouldBeMapped, Func),
                292 => new FixedBufferPtr(3, ShouldBeMapped, Func),
                293 => new SortHelpers(ShouldBeMapped, Func),
                294 => new Service2(ShouldBeMapped, Func),
                295 => new FooResolver(ShouldBeMapped, Func),
                296 => new ResultSegment(ShouldBeMapped, Func),
                297 => new CV_Line(ShouldBeMapped, Func),
                300 => new DeleteMessage(ShouldBeMapped, Func),
                302 => new ProductType(ShouldBeMapped, Func),
                306 => new UpdateSettings(ShouldBeMapped, Func),
                324 => new JReMatcher(FindAppData, ShouldBeMapped, Func),
                319 => new SelectionMode(FindAppData, ShouldBeMapped, Func),
                320 => new Client3(FindAppData, ShouldBeMapped, Func),
                216 => new OrderStatusDto(FindAppData, ShouldBeMapped, Func, false),
                303 => new SendOverHttp(ShouldBeMapped, Func),
                304 => new Resizer(ShouldBeMapped, Func),
                305 => new ReadProcessor(ShouldBeMapped, Func),
                165 => new DataApiClient(ShouldBeMapped, Func),
                269 => new LeafULong(FindAppData, ShouldBeMapped, Func),
                318 => new TParsedTokenList(FindAppData, ShouldBeMapped, Func),
                311 => new PropertyKey(ShouldBeMapped, Func),
                312 => new Sdfsdf(ShouldBeMapped, Func),
                313 => new GreenFixture(ShouldBeMapped, Func),
                314 => new Script(ShouldBeMapped, Func),
                315 => new ConnectionEx(ShouldBeMapped, Func),
                283 => new Type1Point2(ShouldBeMapped, Func),
                284 => new Something(ShouldBeMapped, Func),
                252 => new SymbolProvider(ShouldBeMapped, Func),
                227 => new HotelType(FindAppData, ShouldBeMapped, Func),
                327 => new TokenHelpers(ShouldBeMapped, Func, true, false),
                328 => new TokenHelpers(ShouldBeMapped, Func, false, false),
                329 => new FileSystemFile(FindAppData, ShouldBeMapped, Func),
                330 => new ReaderChain(FindAppData, ShouldBeMapped, Func),
                368 => new FakeScheduler(ShouldBeMapped, Func),
                480 => new MvxCommand(ShouldBeMapped, Func),
                481 => new PartialInput(FindAppData, ShouldBeMapped, Func),
                482 => new ComposedCast(FindAppData, ShouldBeMapped, Func),
                483 => new VBTokenNode(FindAppData, ShouldBeMapped, Func),
                484 => new ColorBgra(FindAppData, ShouldBeMapped, Func),
                512 => new ChunkType(FindAppData, ShouldBeMapped, Func, false),
                514 => new ChunkType(FindAppData, ShouldBeMapped, Func, true),
                513 => new SpinLock2(FindAppData, ShouldBeMapped, Func),
                604 => new BinderNarc(FindAppData, ShouldBeMapped, Func),
                605 => new KeySeq(FindAppData, ShouldBeMapped, Func),
                515 => new SqlBuilder(FindAppData, ShouldBeMapped, Func),
                516 => new TokenHelpers(ShouldBeMapped, Func, false, true),
                517 => new TokenHelpers(ShouldBeMapped, Func, true, true),
                520 => new CV_integral(ShouldBeMapped, Func),
                522 => new NullDispatcher(ShouldBeMapped, Func),
                523 => new ReplDelegate(ShouldBeMapped, Func),
                524 => new UpdateSettings(ShouldBeMapped, Func),
                525 => new UnfocusEffect(ShouldBeMapped, Func),
                526 => new SimpleBehavior(ShouldBeMapped, Func),
                527 => new Statistics(ShouldBeMapped, Func),
                531 => new VDirTool(ShouldBeMapped, Func),
                532 => new MvxBinding(ShouldBeMapped, Func),
                535 => new SelectQuery(ShouldBeMapped, Func),
                536 => new ReaderChain(FindAppData, ShouldBeMapped, Func),
                538 => new SortHelpers(ShouldBeMapped, Func),
                539 => new FooResolver(ShouldBeMapped, Func),
                541 => new ResultSegment(ShouldBeMapped, Func),
                542 => new TokenHelpers(ShouldBeMapped, Func, false, false),
                543 => new TokenHelpers(ShouldBeMapped, Func, true, false),
                544 => new FileSystemFile(FindAppData, ShouldBeMapped, Func),
                545 => new DeleteMessage(ShouldBeMapped, Func),
                546 => new OrderStatusDto(FindAppData, ShouldBeMapped, Func, false),
                547 => new OrderStatusDto(FindAppData, ShouldBeMapped, Func, true),
                548 => new EmittedLinkTo(FindAppData, ShouldBeMapped, Func),
                549 => new SystemInit(FindAppData, ShouldBeMapped, Func),
                554 => new QSimAssertProb(FindAppData, ShouldBeMapped, Func, 0, false),
                555 => new QSimAssertProb(FindAppData, ShouldBeMapped, Func, 1, false),
                556 => new ProductType(ShouldBeMapped, Func),
                557 => new JReMatcher(FindAppData, ShouldBeMapped, Func),
                606 => new MathReference(ShouldBeMapped, Func),
                607 => new TFConsts(ShouldBeMapped, Func),
                558 => new ProgramBase(ShouldBeMapped, Func),
                559 => new EmptyList(ShouldBeMapped, Func),
                560 => new LeafOneMethod(ShouldBeMapped, Func),
                561 => new BsonInfo(ShouldBeMapped, Func),
                562 => new ScriptCsArgs(ShouldBeMapped, Func),
                564 => new WorkerRole(ShouldBeMapped, Func),
                563 => new HelpOption(ShouldBeMapped, Func),
                565 => new StagedTask(ShouldBeMapped, Func),
                566 => new AspNetRequest(ShouldBeMapped, Func),
                567 => new VNodeInfo(ShouldBeMapped, Func),
                568 => new TypeNameList(FindAppData, ShouldBeMapped, Func),
                569 => new ItemsSample(FindAppData, ShouldBeMapped, Func),
                570 => new ImplicitCast(ShouldBeMapped, Func),
                571 => new NullAstNode(FindAppData, ShouldBeMapped, Func),
                572 => new RealTimer(ShouldBeMapped, Func),
                579 => new MapObservable(ShouldBeMapped, Func),
                573 => new HelpActions(ShouldBeMapped, Func),
                580 => new TableAttribute(ShouldBeMapped, Func),
                574 => new GenericContext(ShouldBeMapped, Func),
                581 => new SessionMock(ShouldBeMapped, Func),
                582 => new MyBitVector(ShouldBeMapped, Func),
                585 => new IsPixel(ShouldBeMapped, Func),
                586 => new RatioOps(ShouldBeMapped, Func),
                575 => new EmitContext(ShouldBeMapped, Func),
                576 => new EventProps(FindAppData, ShouldBeMapped, Func),
                583 => new MetadataTable(ShouldBeMapped, Func),
                578 => new ImmutableStack(ShouldBeMapped, Func),
                590 => new ServiceRemoved(ShouldBeMapped, Func),
                597 => new HttpHelper(ShouldBeMapped, Func),
                593 => new EventLogTarget(FindAppData, ShouldBeMapped, Func),
                594 => new VNodeState(ShouldBeMapped, Func),
                595 => new Handlers(ShouldBeMapped, Func),
                598 => new PatternMatcher(FindAppData, ShouldBeMapped, Func, false),
                599 => new PatternMatcher(FindAppData, ShouldBeMapped, Func, true),
                600 => new TypeElement(FindAppData, ShouldBeMapped, Func),
                601 => new FunctionNode(FindAppData, ShouldBeMapped, Func),
                602 => new OidGenerator(FindAppData, ShouldBeMapped, Func),
                603 => new ConfigData(FindAppData, ShouldBeMapped, Func),
                608 => new DepObjFixture(FindAppData, ShouldBeMapped, Func),
                609 => new FacebookClient(FindAppData, ShouldBeMapped, Func),
                610 => new JsonConvert(FindAppData, ShouldBeMapped, Func),
                611 => new ParensFixture(FindAppData, ShouldBeMapped, Func),
                612 => new ToolControl(FindAppData, ShouldBeMapped, Func),
                613 => new SettingList(FindAppData, ShouldBeMapped, Func),
                614 => new UriExtensions(FindAppData, ShouldBeMapped, Func),
                615 => new RpcTypes(FindAppData, ShouldBeMapped, Func),
                616 => new Ruleset(FindAppData, ShouldBeMapped, Func),
                617 => new HashedSet(ShouldBeMapped, Func),
                618 => new PropertyTarget(FindAppData, ShouldBeMapped, Func),
                619 => new MockLambda(FindAppData, ShouldBeMapped, Func),
                620 => new EventStore(FindAppData, ShouldBeMapped, Func),
                621 => new TokenInfo(FindAppData, ShouldBeMapped, Func),
                622 => new MapObserver(FindAppData, ShouldBeMapped, Func),
                623 => new WordParser(FindAppData, ShouldBeMapped, Func),
                624 => new AXmlObject(FindAppData, ShouldBeMapped, Func),
                625 => new TEvaluationId(FindAppData, ShouldBeMapped, Func),
                626 => new TFunctionAndCache(FindAppData, ShouldBeMapped, Func),
                627 => new WarpEffect(FindAppData, ShouldBeMapped, Func),
                628 => new MainDialog(FindAppData, ShouldBeMapped, Func),
                629 => new JsonException(FindAppData, ShouldBeMapped, Func),
                630 => new Changed(FindAppData, ShouldBeMapped, Func),
                631 => new SubBar(FindAppData, ShouldBeMapped, Func),
                632 => new WhereChildC(FindAppData, ShouldBeMapped, Func),
                633 => new ProductSum(FindAppData, ShouldBeMapped, Func),
                634 => new FromString(FindAppData, ShouldBeMapped, Func),
                635 => new EMoveMethod(FindAppData, ShouldBeMapped, Func),
                636 => new Interceptor(FindAppData, ShouldBeMapped, Func),
                637 => new EnumType(FindAppData, ShouldBeMapped, Func),
                638 => new MSBuildHost(FindAppData, ShouldBeMapped, Func),
                639 => new FieldFill(FindAppData, ShouldBeMapped, Func),
                640 => new ManualMapper(FindAppData, ShouldBeMapped, Func),
                641 => new WhenAnyMixin(FindAppData, ShouldBeMapped, Func),
                255 => new LeaseAction(FindAppData, ShouldBeMapped, Func),
                _ => new ParameterBase(FindAppData, ShouldBeMapped, Func)
            };
    }

    /// <summary>
    /// Abstract base for tokens that pass the fixed value 0 to the TParsedToken constructor, so
    /// every subclass shares that base setting. Subclasses only add their own data and overrides.
    /// </summary>
    internal abstract class NameSnippet : TParsedToken
    {
        /// <summary>
        /// Internal, so only code in this assembly can derive from it. The 0 is the same for every
        /// subclass and cannot be chosen by them.
        /// </summary>
        internal NameSnippet()
            : base(0)
        {
        }
    }

    /// <summary>
    /// Token that holds one bool, set at construction and never changed. It evaluates to that bool,
    /// compares equal only to another TextResponse with the same bool, and clones by value.
    /// </summary>
    internal sealed class TextResponse : NameSnippet
    {
        /// <summary>
        /// The only data this class adds. Evaluate, GetCursorPos, BindNull and TestNoLock all read
        /// it, and nothing writes it after the constructor.
        /// </summary>
        private readonly bool NewState;

        /// <summary>
        /// Stores the flag. The 0 for the base constructor comes from NameSnippet.
        /// </summary>
        internal TextResponse(bool MojeIme)
        {
            NewState = MojeIme;
        }

        /// <summary>
        /// Always reports SubExprError, whatever the stored bool is. Code that branches on
        /// TokenKind cannot tell a true instance from a false one without reading the value.
        /// </summary>
        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.SubExprError;
            }
        }

        /// <summary>
        /// Ignores every argument and returns the stored bool boxed as object. Each call allocates
        /// a new box, so callers should compare the unboxed value rather than the object
        /// references.
        /// </summary>
        internal override object Evaluate(BsonTypeMapper UtcIssued, TFormulaCellContext IsRemoveOn, TRangeAggregator Platform, TEvalState BlargMinus2, TEvaluationId PositionTagger)
        {
            return NewState;
        }

        /// <summary>
        /// Runs the inherited check first and returns false as soon as it fails. Then it rejects
        /// any token that is not a TextResponse, because the as cast yields null. Only then does it
        /// compare the flags. For example, TextResponse(true) against TextResponse(false) gives
        /// false, and against another TextResponse(true) it gives the result of the base check.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken DateEntered)
        {
            if (!base.GetCursorPos(DateEntered)) return false;
            TextResponse other = DateEntered as TextResponse;
            if (other == null) return false;

            return other.NewState == NewState;
        }

        /// <summary>
        /// Returns the stored flag as a plain bool, which avoids the boxing that Evaluate does.
        /// </summary>
        internal bool BindNull()
        {
            return NewState;
        }

        /// <summary>
        /// Builds a new instance with the same flag. Because the only added field is a readonly
        /// bool, the copy shares no mutable state of its own with the original.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            return new TextResponse(NewState);
        }
    }
}
