/*
 * Keeps an ordered, editable sequence of parsed formula tokens and can turn it into a
 * TParsedTokenList. It also supplies two static factories that produce tokens for operators and
 * for functions. An instance wraps one private List<TParsedToken>: tokens are appended, inserted,
 * replaced, removed or cleared in place, and GoNext copies the current contents out as a new
 * TParsedTokenList. ReadFileLines goes the other way and appends every token of an existing
 * TParsedTokenList to the end. IntroCard maps a TOperator to a shared or newly built token.
 * PerformDelete first asks a TTokenCache for a matching function token, and only on a miss calls
 * CreateJToken, which picks the concrete token class from the function's VerticalOffset.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Instance members only work on WaitTime. The static members at the bottom use none of it, so
	/// they can be called without creating an instance.
	/// </summary>
	internal class OverloadViewer
	{
		/// <summary>
		/// Backing store for every instance member. A token's position in this list is its position
		/// in what GoNext hands out, so Add, Insert and RemoveAt all change what later indexes
		/// refer to. readonly fixes the list object but not its contents: the list is never
		/// replaced, only edited, and it lives as long as the instance.
		/// </summary>
		private readonly List<TParsedToken> WaitTime;

		/// <summary>
		/// Main constructor.
		/// </summary>
		internal OverloadViewer()
		{
			// Starts empty, so FailureReason is 0 and any index passed to the indexer throws until
			// a token is added.
			WaitTime = new List<TParsedToken>();
		}

		/// <summary>
		/// Accessor to the FormulaTokens.
		/// </summary>
		internal TParsedToken this[int IncludeLinks] 
		{
			// Both accessors forward to List<T>, so an index below 0, or at or above
			// FailureReason, throws ArgumentOutOfRangeException. The setter replaces the token in
			// that slot and leaves the count unchanged.
			get{return WaitTime[IncludeLinks];}
			set{WaitTime[IncludeLinks] = value;}
		}

		/// <summary>
		/// Number of tokens in the array.
		/// </summary>
		internal int FailureReason
		{get{return WaitTime.Count;}}
		/// <summary>
		/// Ads a FormulaToken to this array.
		/// </summary>
		/// <param name="ThrowToken">Token to add to array.</param>
		internal void AskToCancel(TParsedToken ThrowToken)
		{
			// Appends after the current last token, so the new token's index is the old
			// FailureReason. For example, on a list of three tokens it lands at index 3.
			WaitTime.Add(ThrowToken);
		}

		/// <summary>
		/// Inserts a token in the middle of the expression.
		/// </summary>
		/// <param name="DuplicateLayer">Location where the token should be inserted.</param>
		/// <param name="Unacknowledged">Token to insert.</param>
		internal void CalcChunkNum(int DuplicateLayer, TParsedToken Unacknowledged)
		{	
			// List<T>.Insert accepts positions 0 through FailureReason inclusive, and
			// FailureReason itself behaves like AskToCancel. Tokens at and after the position
			// shift right by one: with [a, b, c], inserting x at 1 gives [a, x, b, c], and b moves
			// from index 1 to 2. Any position outside that range throws
			// ArgumentOutOfRangeException.
			WaitTime.Insert(DuplicateLayer, Unacknowledged);
		}

		/// <summary>
		/// Removes one token from the expression.
		/// The token must exist or an exception will be thrown..
		/// </summary>
		/// <param name="IsLeaf">Location of the Formula Token.</param>
		internal void ShouldNotEqual(int IsLeaf)
		{
			// Later tokens shift left by one, so an index saved before the call points one slot
			// past its token afterwards; removing index 0 from [a, b, c] leaves b at 0. When
			// removing several tokens by saved index, going from the highest index down keeps the
			// remaining saved indexes valid.
			WaitTime.RemoveAt(IsLeaf);
		}


		/// <summary>
		/// Puts another FormulaTokenArray inside this one.
		/// </summary>
		internal void ReadFileLines(TParsedTokenList IsInDesignTime)
		{
			// Tokens are appended in the order the source list enumerates them, after everything
			// already held, and the source list itself is only read. Passing null makes the
			// foreach throw NullReferenceException.
			foreach (TParsedToken FormulaToken in IsInDesignTime)
			{WaitTime.Add(FormulaToken);}
		}

		/// <summary>
		/// Removes all tokens from the array.
		/// </summary>
		internal void GetNeutralKey()
		{
			// Only this instance's list is emptied. A TParsedTokenList returned earlier by GoNext
			// was built from a separate array and still holds its tokens.
			WaitTime.Clear();
		}

		/// <summary>
		/// Snapshots the current tokens. List&lt;T&gt;.ToArray copies the element references into a
		/// new array, so later edits through this instance do not change the array passed to the
		/// TParsedTokenList constructor, while the token objects themselves are the same ones held
		/// here. On an empty instance a zero-length array is passed.
		/// </summary>
		internal TParsedTokenList GoNext()
		{
			return new TParsedTokenList(WaitTime.ToArray());
		}

		/// <summary>
		/// Maps an operator to its token. The fifteen listed operators return a shared static
		/// instance, so callers receive the same object on every call for those operators. Other
		/// operators get a new TRangeAggregator on each call.
		/// </summary>
		public static TParsedToken IntroCard(TOperator Bodies)
		{
            // For the listed operators the returned object is the same instance on every call and
            // for every caller. Anything that changes a token received from one of these cases
            // therefore changes it for every formula that uses that operator. Each case returns at
            // once, so the order of the cases has no effect.
            switch (Bodies)
            {
                case TOperator.Neg:
                    return Examples.IfNoneMatch;
                case TOperator.UPlus:
                    return FixtureData.InNsSym;
                case TOperator.Percent:
                    return DbUtil.ClientId;
                case TOperator.Power:
                    return OwinRequest.LocalConstant;
                case TOperator.Mul:
                    return ResultValue.TagExpr;
                case TOperator.Div:
                    return TagsSample.OAuthPanel;
                case TOperator.Add:
                    return GetMoreMessage.NumRoundsLeft;
                case TOperator.Sub:
                    return EnableAll.EventType;
                case TOperator.Concat:
                    return DbConnectionEx.TheHttpMethod;
                case TOperator.GE:
                    return LeafOct.UserBinPath;
                case TOperator.LE:
                    return ProdTypeB.NodesToDelete;
                case TOperator.NE:
                    return GoogleConsumer.ModifierKeys;
                case TOperator.EQ:
				    return SparkleUser.TimeoutPeriod;
			    case TOperator.LT:
                    return EmptySelection.YyFinal;
			    case TOperator.GT:
                    return IfExpr.Specials;
			    default: 
                    // Operators without a shared token get a fresh TRangeAggregator whose second argument
                    // is the operator's own numeric value. The checked cast throws
                    // OverflowException for any TOperator value outside 0 to 255, so an operator
                    // added to the enum above 255 fails here instead of silently wrapping to a
                    // smaller code.
                    return new TRangeAggregator(2, (TParsedTokenKind)checked((byte)Bodies));
            }
        }

		/// <summary>
		/// Returns a function token for the given kind, function and byte, reusing a cached one
		/// when the cache supplies it. Only the function's VerticalOffset is passed to the cache
		/// lookup, together with FileFound and OpenConnection; the FloatLiteral object itself is
		/// handed on only when a new token is built.
		/// </summary>
		public static TFunctionToken PerformDelete(TParsedTokenKind FileFound, FloatLiteral Func, byte OpenConnection, TTokenCache WrittenEvents)
		{
			TFunctionToken Token;
			// When CollapseText returns true, its out value is returned as is and no token is
			// built. On false, Token is overwritten below, so whatever the call left in it is
			// ignored.
			if (WrittenEvents.CollapseText(Func.VerticalOffset, FileFound, OpenConnection, out Token)) return Token;

			// TFunctionAndCache is a struct, since its fields are assigned one by one on an
			// unassigned local. C# allows passing such a local on only once every field is
			// assigned, so both assignments below must stay before the call.
			TFunctionAndCache Get;
			Get.FtrCtr = Func;
			Get.Identification = WrittenEvents;		
			// On a miss the byte goes on as MainMenu and FileFound as the token kind. Every branch
			// of CreateJToken, including its default, uses new, so a miss always yields a freshly
			// built object.
			Token = CreateJToken(FileFound, Get, OpenConnection);
			return Token;
		}

		/// <summary>
		/// Builds the concrete function token for Func.FtrCtr.VerticalOffset. Constructors come in
		/// two main shapes, (MainMenu, kind, Func) and (kind, Func), and the second shape does not
		/// use MainMenu at all. A few cases add a trailing flag or number, or put a fixed number
		/// first, so that one class can serve several offsets with different settings.
		/// </summary>
		private static TFunctionToken CreateJToken(TParsedTokenKind LoggedInUser, TFunctionAndCache Func, byte MainMenu)
		{
            // C# rejects duplicate case labels, so each offset value can appear only once,
            // although several labels build the same class. The labels are not in numeric order,
            // and their order has no effect on which branch runs. Any offset not listed, including
            // negative ones, reaches the default at the end, so this method never returns null.
            switch (Func.FtrCtr.VerticalOffset) {

            // Offset 0 is an ordinary label with its own class; the fallback for unlisted offsets
            // is the default branch.
            case 0:
				return new SimpleService(MainMenu, LoggedInUser, Func);

            case 169:
				return new TypeManager(MainMenu, LoggedInUser, Func);

            case 347:
				return new CommentsSample(MainMenu, LoggedInUser, Func);

            case 1:
				return new CV_prop(MainMenu, LoggedInUser, Func);

            case 31:
				return new WhitespaceNode(LoggedInUser, Func);

            case 32:
				return new RealOutput(LoggedInUser, Func);

            case 115:
				return new MetaExpr(MainMenu, LoggedInUser, Func);

            case 116:
				return new SparkleBackend(MainMenu, LoggedInUser, Func);

            case 112:
				return new BookmarkBase(LoggedInUser, Func);

            case 113:
				return new TEvalState(LoggedInUser, Func);

            case 118:
				return new YieldStatement(LoggedInUser, Func);

            case 111:
				return new CountComparer(LoggedInUser, Func);

            case 214:
				return new BitAccess(LoggedInUser, Func);

            case 119:
				return new LogRecordType(LoggedInUser, Func);

            case 124:
				return new CopyStatus(MainMenu, LoggedInUser, Func);

            case 336:
				return new MongoOp(MainMenu, LoggedInUser, Func);

            case 117:
				return new LineEndingMode(LoggedInUser, Func);

            case 114:
				return new TaggerUtil(LoggedInUser, Func);

            case 30:
				return new BsonConstants(LoggedInUser, Func);

            case 82:
				return new TypeOfMethod(MainMenu, LoggedInUser, Func);

            case 162:
				return new QiskitDriver(LoggedInUser, Func);

            case 120:
				return new Selectors(MainMenu, LoggedInUser, Func);

            case 48:
				return new JsonSettings(LoggedInUser, Func);

            case 33:
				return new HashSet(LoggedInUser, Func);

            case 121:
				return new EqualityUtil(LoggedInUser, Func);

            case 130:
				return new ContentFormat(LoggedInUser, Func);

            case 131:
				return new GotoCase(LoggedInUser, Func);

            case 13:
				return new SubDictionary(MainMenu, LoggedInUser, Func);

            case 14:
				return new BigModel(MainMenu, LoggedInUser, Func);

            case 359:
				return new PersistedState(MainMenu, LoggedInUser, Func);

            case 34:
				return new SimpleMessage(LoggedInUser, Func);

            case 35:
				return new FooValidator(LoggedInUser, Func);

            case 36:
				return new HttpCookie(MainMenu, LoggedInUser, Func);

            case 37:
				return new UserData(MainMenu, LoggedInUser, Func);

            case 38:
				return new MemberRefProps(LoggedInUser, Func);

            case 4:
				return new ActionHandlers(MainMenu, LoggedInUser, Func);

            case 5:
				return new LogReaderUtils(MainMenu, LoggedInUser, Func);

            case 361:
				return new PdbFunction(MainMenu, LoggedInUser, Func);

            case 6:
				return new UnixUtils(MainMenu, LoggedInUser, Func);

            case 363:
				return new DisposeHandler(MainMenu, LoggedInUser, Func);

            case 7:
				return new EditTextBox(MainMenu, LoggedInUser, Func);

            case 362:
				return new QualifiedType(MainMenu, LoggedInUser, Func);

            case 183:
				return new Indirection(MainMenu, LoggedInUser, Func);

            case 321:
				return new OAuthViewModel(MainMenu, LoggedInUser, Func);

            case 8:
				return new MongoMinKey(MainMenu, LoggedInUser, Func);

            case 9:
				return new StringOperator(MainMenu, LoggedInUser, Func);

            case 75:
				return new LiftedNull(MainMenu, LoggedInUser, Func);

            case 76:
				return new NodeEvent(LoggedInUser, Func);

            case 77:
				return new Sorted(LoggedInUser, Func);

            case 83:
				return new ReplaySettings(LoggedInUser, Func);

            case 39:
				return new LessThanTest(LoggedInUser, Func);

            case 27:
				return new CaretData(LoggedInUser, Func);

            case 24:
				return new WebPair(LoggedInUser, Func);

            case 288:
				return new TBaseClass(LoggedInUser, Func);

            case 212:
				return new JumpType(LoggedInUser, Func);

            case 213:
				return new NullSimpleType(LoggedInUser, Func);

            case 279:
				return new HslFunction(LoggedInUser, Func);

            case 298:
				return new AnyPattern(LoggedInUser, Func);

            case 285:
				return new BsonUndefined(LoggedInUser, Func);

            case 21:
				return new ConfigData(LoggedInUser, Func);

            case 25:
				return new StartHost(LoggedInUser, Func);

            case 22:
				return new CheckpointTag(LoggedInUser, Func);

            case 109:
				return new CircularList(MainMenu, LoggedInUser, Func);

            case 23:
				return new Tokens(LoggedInUser, Func);

            case 337:
				return new MockDbFactory(LoggedInUser, Func);

            case 63:
				return new TcpType(LoggedInUser, Func);

            case 26:
				return new ProviderTypes(LoggedInUser, Func);

            case 20:
				return new PowFunction(LoggedInUser, Func);

            case 197:
				return new ObjectScanner(MainMenu, LoggedInUser, Func);

            case 184:
				return new OpenInput(LoggedInUser, Func);

            case 276:
				return new UintParser(LoggedInUser, Func);

            case 299:
				return new SearchCommands(LoggedInUser, Func);

            case 344:
				return new DotClass(MainMenu, LoggedInUser, Func);

            case 148:
				return new FeedPage(MainMenu, LoggedInUser, Func);

            case 342:
				return new AXmlAttribute(LoggedInUser, Func);

            case 343:
				return new RunStrategy(LoggedInUser, Func);

            case 15:
				return new HttpFile(LoggedInUser, Func);

            case 16:
				return new CheckIdWindow(LoggedInUser, Func);

            case 17:
				return new DifferentItem2(LoggedInUser, Func);

            case 18:
				return new HttpSendPart(LoggedInUser, Func);

            case 19:
				return new TokenInfo(LoggedInUser, Func);

            case 97:
				return new CSharpParser(LoggedInUser, Func);

            case 98:
				return new ConstantTable(LoggedInUser, Func);

            case 99:
				return new AzureADClient(LoggedInUser, Func);

            case 229:
				return new FacebookIdName(LoggedInUser, Func);

            case 230:
				return new NullableValues(LoggedInUser, Func);

            case 231:
				return new SplatterBrush(LoggedInUser, Func);

            case 232:
				return new AssignSeat(LoggedInUser, Func);

            case 233:
				return new BundlesHelper(LoggedInUser, Func);

            case 234:
				return new GROUP_AFFINITY(LoggedInUser, Func);

            case 345:
				return new MemberBookmark(MainMenu, LoggedInUser, Func);

            case 346:
				// Offset 346 builds a TParsedToken directly with the two-argument shape, and 286
				// and 531 below build a TTokenCache the same way.
				return new TParsedToken(LoggedInUser, Func);

            case 65:
				return new RunOption(LoggedInUser, Func);

            case 140:
				return new PropertyType(LoggedInUser, Func);

            case 67:
				return new Razor2(LoggedInUser, Func);

            case 68:
				return new XorBlendOp(LoggedInUser, Func);

            case 69:
				return new Variable(LoggedInUser, Func);

            case 220:
				return new UsingScope(MainMenu, LoggedInUser, Func);

            case 351:
				return new QueryMessage(LoggedInUser, Func);

            case 66:
				return new LeafReal128(LoggedInUser, Func);

            case 141:
				return new NullCaseClause(LoggedInUser, Func);

            case 71:
				return new LocalTemporary(LoggedInUser, Func);

            case 72:
				return new PersistentList(LoggedInUser, Func);

            case 73:
				return new UpsertCommand(LoggedInUser, Func);

            case 70:
				return new RootDest(MainMenu, LoggedInUser, Func);

            case 74:
				return new WhereClass(LoggedInUser, Func);

            case 221:
				return new DbiSecCon(LoggedInUser, Func);

            case 261:
				return new RequireJs(LoggedInUser, Func);

            case 2:
				return new MixFixture(LoggedInUser, Func);

            case 3:
				return new AssignExpr(LoggedInUser, Func);

            case 126:
				return new NLogEvents(LoggedInUser, Func);

            case 127:
				return new EndpointDriver(LoggedInUser, Func);

            case 128:
				return new CharLiteral(LoggedInUser, Func);

            case 129:
				return new Entity1(LoggedInUser, Func);

            case 190:
				return new ElementRule(LoggedInUser, Func);

            case 198:
				return new HomeView(LoggedInUser, Func);

            case 105:
				return new FormPrompt(LoggedInUser, Func);

            case 86:
				return new LeafEndPreComp(LoggedInUser, Func);

            case 10:
				return new TaskItem(LoggedInUser, Func);

            case 78:
				return new SearchResult(MainMenu, LoggedInUser, Func);

            case 100:
				return new PrepareInfo(MainMenu, LoggedInUser, Func);

            case 101:
				return new MetaReader(MainMenu, LoggedInUser, Func);

            case 102:
				return new TracePage(MainMenu, LoggedInUser, Func);

            case 28:
				return new InputHandler(MainMenu, LoggedInUser, Func);

            case 29:
				return new Sentiment140(MainMenu, LoggedInUser, Func);

            case 64:
				return new EventTreeNode(MainMenu, LoggedInUser, Func);

            case 219:
				return new UInt16Enum(MainMenu, LoggedInUser, Func);

            case 228:
				return new OrMatcher(MainMenu, LoggedInUser, Func);

            // Four labels build CaseStatement with different trailing arguments: 46 gives (1,
            // false), 194 gives (0, false), 367 gives (1, true) and 365 gives (0, true). Offsets
            // 554 and 555 further down repeat the false pair, 554 with 0 and 555 with 1.
            case 46:
				return new CaseStatement(MainMenu, LoggedInUser, Func, 1, false);

            case 194:
				return new CaseStatement(MainMenu, LoggedInUser, Func, 0, false);

            case 367:
				return new CaseStatement(MainMenu, LoggedInUser, Func, 1, true);

            case 365:
				return new CaseStatement(MainMenu, LoggedInUser, Func, 0, true);

            case 12:
				return new AnnotationList(MainMenu, LoggedInUser, Func);

            case 193:
				return new ErrorNode(MainMenu, LoggedInUser, Func);

            case 366:
				return new MergeResult(MainMenu, LoggedInUser, Func);

            case 364:
				return new GenClass(MainMenu, LoggedInUser, Func);

            case 307:
				return new ModelBind(LoggedInUser, Func);

            case 308:
				return new WriteResult(LoggedInUser, Func);

            case 322:
				return new IndexedColumn(MainMenu, LoggedInUser, Func);

            case 323:
				return new JsonOutputMode(MainMenu, LoggedInUser, Func);

            case 125:
				return new CompileResult(MainMenu, LoggedInUser, Func);

            case 325:
				return new HttpBeginSend(LoggedInUser, Func);

            case 326:
				return new Driver(LoggedInUser, Func);

            case 40:
				return new BundlePipeline(LoggedInUser, Func);

            case 41:
				return new PrepareResult(LoggedInUser, Func);

            case 42:
				return new DotChildA(LoggedInUser, Func);

            case 43:
				return new FixedField(LoggedInUser, Func);

            case 44:
				return new QueryLetClause(LoggedInUser, Func);

            case 189:
				return new GdkExtensions(LoggedInUser, Func);

            case 199:
				return new XmlIdentifier(LoggedInUser, Func);

            case 235:
				return new FindReferences(LoggedInUser, Func);

            // Weather and PanoramaGroup take no MainMenu, and each builds the same class for two
            // labels that differ only in the last number: 47 and 45 pass 1, while 196 and 195 pass
            // 0.
            case 47:
				return new Weather(LoggedInUser, Func, 1);

            case 196:
				return new Weather(LoggedInUser, Func, 0);

            case 45:
				return new PanoramaGroup(LoggedInUser, Func, 1);

            case 195:
				return new PanoramaGroup(LoggedInUser, Func, 0);

            case 354:
				return new SimpleJson(MainMenu, LoggedInUser, Func);

            case 247:
				return new FieldFill(MainMenu, LoggedInUser, Func);

            case 142:
				return new Printf(LoggedInUser, Func);

            case 143:
				return new DiscardReader(LoggedInUser, Func);

            case 144:
				return new TriggerKey(MainMenu, LoggedInUser, Func);

            case 11:
				return new BinderHelper(MainMenu, LoggedInUser, Func);

            case 56:
				return new VersionClass(MainMenu, LoggedInUser, Func);

            case 57:
				return new SomeEnum(MainMenu, LoggedInUser, Func);

            case 58:
				return new Commands(MainMenu, LoggedInUser, Func);

            case 59:
				return new FooInputModel(MainMenu, LoggedInUser, Func);

            case 60:
				return new MethodCore(MainMenu, LoggedInUser, Func);

            case 61:
				return new MethodSpec(MainMenu, LoggedInUser, Func);

            // UnaryPixelOp is the only class in this switch built with MainMenu, the kind, Func
            // and a trailing 1.
            case 62:
				return new UnaryPixelOp(MainMenu, LoggedInUser, Func, 1);

            case 167:
				return new ReifyParser(MainMenu, LoggedInUser, Func);

            case 168:
				return new UnicodeString(MainMenu, LoggedInUser, Func);

            case 271:
				return new AbsFunction(LoggedInUser, Func);

            case 273:
				return new TcpSendService(LoggedInUser, Func);

            case 274:
				return new Nested(LoggedInUser, Func);

            case 275:
				return new FieldRVATable(LoggedInUser, Func);

            case 277:
				return new AnalysisMode(LoggedInUser, Func);

            case 280:
				return new TypeRankPair(LoggedInUser, Func);

            case 286:
				return new TTokenCache(LoggedInUser, Func);

            case 287:
				return new LinkedResource(LoggedInUser, Func);

            // ScenarioBase, SimpleFactory and BsonDouble take a fixed first number (4, 3 and 3)
            // where other constructors take MainMenu, so the byte passed in is not used for these
            // offsets.
            case 289:
				return new ScenarioBase(4, LoggedInUser, Func);

            case 290:
				return new SimpleFactory(3, LoggedInUser, Func);

            case 291:
				return new ScanMode(LoggedInUser, Func);

            case 292:
				return new BsonDouble(3, LoggedInUser, Func);

            case 293:
				return new MongoUser(LoggedInUser, Func);

            case 294:
				return new TcpCommand(LoggedInUser, Func);

            case 295:
				return new NestedEnum(LoggedInUser, Func);

            case 296:
				return new Namespace(LoggedInUser, Func);

            case 297:
				return new MiniObject(LoggedInUser, Func);

            case 300:
				return new EventProperty(LoggedInUser, Func);

            case 302:
				return new PersonError(LoggedInUser, Func);

            case 306:
				return new Workspace(LoggedInUser, Func);

            case 324:
				return new PathSegment(MainMenu, LoggedInUser, Func);

            case 319:
				return new FrameCookie(MainMenu, LoggedInUser, Func);

            case 320:
				return new ItemToMap(MainMenu, LoggedInUser, Func);

            // ThingService receives false here and for 546; only 547 passes true.
            case 216:
				return new ThingService(MainMenu, LoggedInUser, Func, false);

            case 303:
				return new HoistedField(LoggedInUser, Func);

            case 304:
				return new BuildsSample(LoggedInUser, Func);

            case 305:
				return new RouteCache(LoggedInUser, Func);

            case 165:
				return new DelayBehaviors(LoggedInUser, Func);

            case 269:
				return new Win32Point(MainMenu, LoggedInUser, Func);

            case 318:
				return new SybevoEncoder(MainMenu, LoggedInUser, Func);

            case 311:
				return new PixelateEffect(LoggedInUser, Func);

            case 312:
				return new BookSearchItem(LoggedInUser, Func);

            case 313:
				return new EmailLU(LoggedInUser, Func);

            case 314:
				return new XrdsPublisher(LoggedInUser, Func);

            case 315:
				return new TComparisonToken(LoggedInUser, Func);

            case 283:
				return new RgbaFunction(LoggedInUser, Func);

            case 284:
				return new WordParser(LoggedInUser, Func);

            case 252:
				return new WithMode(LoggedInUser, Func);

            case 227:
				return new MethodAction(MainMenu, LoggedInUser, Func);

            // JsonContract appears under six labels with two flags: 327 and 543 pass (true,
            // false), 328 and 542 pass (false, false), 516 passes (false, true) and 517 passes
            // (true, true).
            case 327:
				return new JsonContract(LoggedInUser, Func, true, false);

            case 328:
				return new JsonContract(LoggedInUser, Func, false, false);

            case 329:
				return new SourceWithList(MainMenu, LoggedInUser, Func);

            case 330:
				return new SystemMetadata(MainMenu, LoggedInUser, Func);

            case 368:
				return new PersonForXml(LoggedInUser, Func);

            case 480:
				return new FatalException(LoggedInUser, Func);

            case 481:
				return new ExecutorBase(MainMenu, LoggedInUser, Func);

            case 482:
				return new OpenCommand(MainMenu, LoggedInUser, Func);

            case 483:
				return new ExitStatement(MainMenu, LoggedInUser, Func);

            case 484:
				return new WagePerson(MainMenu, LoggedInUser, Func);

            // GeoJsonObject differs between 512 and 514 only in the last flag, false for 512 and
            // true for 514, while 513 between them builds SpritedImage.
            case 512:
				return new GeoJsonObject(MainMenu, LoggedInUser, Func, false);

            case 514:
				return new GeoJsonObject(MainMenu, LoggedInUser, Func, true);

            case 513:
				return new SpritedImage(MainMenu, LoggedInUser, Func);

            case 604:
				return new MailSource(MainMenu, LoggedInUser, Func);

            case 605:
				return new GeoJsonFeature(MainMenu, LoggedInUser, Func);

            case 515:
				return new EnumTypeExpr(MainMenu, LoggedInUser, Func);

            case 516:
				return new JsonContract(LoggedInUser, Func, false, true);

            case 517:
				return new JsonContract(LoggedInUser, Func, true, true);

            // From here to 557, many labels build the same class as an earlier label: 520 matches
            // 273, 522 matches 274, 523 matches 275, 524 matches 306, 525 matches 277, 526 matches
            // 308, 527 matches 280, 531 matches 286 and 532 matches 287. Each label is its own
            // branch, so changing the constructor call for one offset leaves its partner
            // unchanged.
            case 520:
				return new TcpSendService(LoggedInUser, Func);

            case 522:
				return new Nested(LoggedInUser, Func);

            case 523:
				return new FieldRVATable(LoggedInUser, Func);

            case 524:
				return new Workspace(LoggedInUser, Func);

            case 525:
				return new AnalysisMode(LoggedInUser, Func);

            case 526:
				return new WriteResult(LoggedInUser, Func);

            case 527:
				return new TypeRankPair(LoggedInUser, Func);

            case 531:
				return new TTokenCache(LoggedInUser, Func);

            case 532:
				return new LinkedResource(LoggedInUser, Func);

            // The same pairing continues: 535 with 291, 536 with 330, 538 with 293, 539 with 295,
            // 541 with 296, 544 with 329, 545 with 300, 548 with 193, 549 with 12, 556 with 302
            // and 557 with 324.
            case 535:
				return new ScanMode(LoggedInUser, Func);

            case 536:
				return new SystemMetadata(MainMenu, LoggedInUser, Func);

            case 538:
				return new MongoUser(LoggedInUser, Func);

            case 539:
				return new NestedEnum(LoggedInUser, Func);

            case 541:
				return new Namespace(LoggedInUser, Func);

            case 542:
				return new JsonContract(LoggedInUser, Func, false, false);

            case 543:
				return new JsonContract(LoggedInUser, Func, true, false);

            case 544:
				return new SourceWithList(MainMenu, LoggedInUser, Func);

            case 545:
				return new EventProperty(LoggedInUser, Func);

            case 546:
				return new ThingService(MainMenu, LoggedInUser, Func, false);

            case 547:
				return new ThingService(MainMenu, LoggedInUser, Func, true);

            case 548:
				return new ErrorNode(MainMenu, LoggedInUser, Func);

            case 549:
				return new AnnotationList(MainMenu, LoggedInUser, Func);

            case 554:
				return new CaseStatement(MainMenu, LoggedInUser, Func, 0, false);

            case 555:
				return new CaseStatement(MainMenu, LoggedInUser, Func, 1, false);

            case 556:
				return new PersonError(LoggedInUser, Func);

            case 557:
				return new PathSegment(MainMenu, LoggedInUser, Func);

            case 606:
				return new XunitHelper(LoggedInUser, Func);

            case 607:
				return new ParentClass(LoggedInUser, Func);

            case 558:
				return new ProactiveState(LoggedInUser, Func);

            case 559:
				return new SecureData(LoggedInUser, Func);

            case 560:
				return new ByteEnum(LoggedInUser, Func);

            case 561:
				return new Kernel(LoggedInUser, Func);

            case 562:
				return new HeapNode(LoggedInUser, Func);

            // Labels here are out of numeric order, with 564 before 563 and 579 before 573. Case
            // labels are matched by value, so moving them does not change behaviour.
            case 564:
				return new InputKind(LoggedInUser, Func);

            case 563:
				return new JsonProperty(LoggedInUser, Func);

            case 565:
				return new RefCmp(LoggedInUser, Func);

            case 566:
				return new DbImage(LoggedInUser, Func);

            case 567:
				return new RefValueExpr(LoggedInUser, Func);

            case 568:
				return new MacNewLine(MainMenu, LoggedInUser, Func);

            case 569:
				return new ParseMode(MainMenu, LoggedInUser, Func);

            case 570:
				return new AwaitStatement(LoggedInUser, Func);

            case 571:
				return new NewInitialize(MainMenu, LoggedInUser, Func);

            case 572:
				return new CacheItem(LoggedInUser, Func);

            case 579:
				return new WriterChoice(LoggedInUser, Func);

            case 573:
				return new RawFileCopier(LoggedInUser, Func);

            case 580:
				return new BsonToken(LoggedInUser, Func);

            case 574:
				return new SiblingType(LoggedInUser, Func);

            case 581:
				return new NLogXmlElement(LoggedInUser, Func);

            case 582:
				return new CryptoService(LoggedInUser, Func);

            case 585:
				return new UserNullable(LoggedInUser, Func);

            case 586:
				return new HttpResponse(LoggedInUser, Func);

            case 575:
				return new ZoomTool(LoggedInUser, Func);

            case 576:
				return new MockHelper(MainMenu, LoggedInUser, Func);

            case 583:
				return new StringMatcher(LoggedInUser, Func);

            case 578:
				return new OuterSource(LoggedInUser, Func);

            case 590:
				return new MockVimBuffer(LoggedInUser, Func);

            case 597:
				return new Credentials(LoggedInUser, Func);

            case 593:
				return new JobStoreCMT(MainMenu, LoggedInUser, Func);

            case 594:
				return new CustomCodec(LoggedInUser, Func);

            case 595:
				return new StructInfo(LoggedInUser, Func);

            // OrderDto differs between 598 and 599 only in the trailing flag, false for 598 and
            // true for 599.
            case 598:
				return new OrderDto(MainMenu, LoggedInUser, Func, false);

            case 599:
				return new OrderDto(MainMenu, LoggedInUser, Func, true);

            // From 600 to 641 every label uses the (MainMenu, kind, Func) shape, except 617, which
            // builds PendingEvent without MainMenu.
            case 600:
				return new SimpleAssign(MainMenu, LoggedInUser, Func);

            case 601:
				return new UsageProcessor(MainMenu, LoggedInUser, Func);

            case 602:
				return new RequestResult(MainMenu, LoggedInUser, Func);

            case 603:
				return new FindsEntity(MainMenu, LoggedInUser, Func);

            case 608:
				return new TopologyClient(MainMenu, LoggedInUser, Func);

            case 609:
				return new BsonHelper(MainMenu, LoggedInUser, Func);

            case 610:
				return new TimeReporter(MainMenu, LoggedInUser, Func);

            case 611:
				return new EventCall(MainMenu, LoggedInUser, Func);

            case 612:
				return new ItemDto(MainMenu, LoggedInUser, Func);

            case 613:
				return new LogHost(MainMenu, LoggedInUser, Func);

            case 614:
				return new SCM_ACCESS(MainMenu, LoggedInUser, Func);

            case 615:
				return new SimpleType(MainMenu, LoggedInUser, Func);

            case 616:
				return new GivenCodeThen(MainMenu, LoggedInUser, Func);

            case 617:
				return new PendingEvent(LoggedInUser, Func);

            case 618:
				return new FieldReference(MainMenu, LoggedInUser, Func);

            case 619:
				return new MyEndpoints(MainMenu, LoggedInUser, Func);

            case 620:
				return new SparkleBubbles(MainMenu, LoggedInUser, Func);

            case 621:
				return new InstanceOption(MainMenu, LoggedInUser, Func);

            case 622:
				return new CoffGroupSym(MainMenu, LoggedInUser, Func);

            case 623:
				return new ArgReader(MainMenu, LoggedInUser, Func);

            case 624:
				return new Keystore(MainMenu, LoggedInUser, Func);

            case 625:
				return new MagicProperty(MainMenu, LoggedInUser, Func);

            case 626:
				return new Watcher(MainMenu, LoggedInUser, Func);

            case 627:
				return new StringHeap(MainMenu, LoggedInUser, Func);

            case 628:
				return new SectionSym(MainMenu, LoggedInUser, Func);

            case 629:
				return new TreeSet(MainMenu, LoggedInUser, Func);

            case 630:
				return new TEvaluationId(MainMenu, LoggedInUser, Func);

            case 631:
				return new ManyTypRef(MainMenu, LoggedInUser, Func);

            case 632:
				return new TFChunk(MainMenu, LoggedInUser, Func);

            case 633:
				return new DropPlace(MainMenu, LoggedInUser, Func);

            case 634:
				return new LeafDimArray(MainMenu, LoggedInUser, Func);

            case 635:
				return new OptionsBase(MainMenu, LoggedInUser, Func);

            case 636:
				return new SurfaceDiff(MainMenu, LoggedInUser, Func);

            case 637:
				return new PowerProfiles(MainMenu, LoggedInUser, Func);

            case 638:
				return new BaseModel(MainMenu, LoggedInUser, Func);

            case 639:
				return new BaseCalendar(MainMenu, LoggedInUser, Func);

            case 640:
				return new PropertyExpr(MainMenu, LoggedInUser, Func);

            case 641:
				return new SnippetType(MainMenu, LoggedInUser, Func);

            // 255 is an ordinary label placed last before the default; its position has no effect.
            case 255:
				return new LoggedEndpoint(MainMenu, LoggedInUser, Func);

            // Every offset without a label above, for example 4000 or -1, gets a DestinationFoo
            // built with MainMenu. An offset with no case of its own therefore still yields a
            // token here rather than an exception.
            default:
				return new DestinationFoo(MainMenu, LoggedInUser, Func);
            }	

		}
	}
}
