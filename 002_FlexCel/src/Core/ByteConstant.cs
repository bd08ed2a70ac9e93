/*
 * Keeps an ordered, growable list of parsed formula tokens and provides static factories that turn
 * operators and built-in function definitions into token objects. Instance members edit the one
 * list in place: append, insert, remove by position, trim from the end, or clear. AcceptEvent
 * copies the current contents into a TParsedTokenList. TestMapUInt64 maps a TOperator to a token
 * and builds a new TraceLog for any operator it does not list. CredWrite asks a TTokenCache for a
 * function token first, and only on a miss calls CancelDragDrop, which picks a token type by the
 * function's numeric code.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// The only per-instance state is the token list, so two instances share a token only when the
    /// same token object is added to both. The static factory methods use no instance state at all.
    /// </summary>
    internal class ByteConstant
    {
        /// <summary>
        /// Created once in the constructor and never replaced, because the field is readonly; every
        /// instance member reads or edits this one list. Index 0 is whichever token was last
        /// inserted at the front, or else the first one appended.
        /// </summary>
        private readonly List<TParsedToken> MappedStrings;


        /// <summary>
        /// Starts with an empty list, so MoreOptions is 0 and any indexed read throws until tokens
        /// are added.
        /// </summary>
        internal ByteConstant()
        {
            MappedStrings = new List<TParsedToken>();
        }

        /// <summary>
        /// Reads or overwrites the token at index without changing the count. The index must lie in
        /// 0..MoreOptions - 1, or List&lt;T&gt; throws ArgumentOutOfRangeException. This also holds
        /// for set, which cannot append.
        /// </summary>
        internal TParsedToken this[int index]
        {
            get
            {
                return MappedStrings[index];
            }
            set
            {
                MappedStrings[index] = value;
            }
        }

        /// <summary>
        /// Number of tokens currently held. It is one more than the highest valid index and the
        /// largest count CacheMidpoints accepts.
        /// </summary>
        internal int MoreOptions
        {
            get
            {
                return MappedStrings.Count;
            }
        }

        /// <summary>
        /// Appends at the end, so the new token takes the index equal to MoreOptions before the
        /// call. The same token object may be added more than once and is kept each time.
        /// </summary>
        internal void BuildQuery(TParsedToken item)
        {
            MappedStrings.Add(item);
        }

        /// <summary>
        /// Inserts before the token now at position, shifting it and every later token up by one.
        /// Position may equal MoreOptions to append; anything outside 0..MoreOptions throws
        /// ArgumentOutOfRangeException. For example, with tokens A B C, inserting X at position 1
        /// gives A X B C.
        /// </summary>
        internal void MaybeBox(int position, TParsedToken item)
        {
            MappedStrings.Insert(position, item);
        }

        /// <summary>
        /// Removes the single token at position and shifts later tokens down by one. Any index a
        /// caller saved beyond that position now points at a different token. Position must lie in
        /// 0..MoreOptions - 1.
        /// </summary>
        internal void SetLength(int position)
        {
            MappedStrings.RemoveAt(position);
        }

        /// <summary>
        /// Appends every token from items, keeping their order. items must be enumerable as
        /// TParsedToken, because the foreach casts each element and throws InvalidCastException
        /// on any other element type.
        /// </summary>
        internal void GetSection(TParsedTokenList items)
        {
            // The cast to the non-generic IEnumerable makes foreach use an object-typed
            // enumerator, so each element goes through the explicit TParsedToken cast. A null
            // items throws NullReferenceException before anything is added. If a later element
            // fails the cast, the tokens already added stay in the list.
            foreach (TParsedToken b in (System.Collections.IEnumerable)items)
            {
                MappedStrings.Add(b);
            }
        }

        /// <summary>
        /// Empties the list in place; List&lt;T&gt;.Clear leaves the capacity unchanged. Lists
        /// returned earlier by AcceptEvent are unaffected because they hold their own arrays.
        /// </summary>
        internal void LogsFor()
        {
            MappedStrings.Clear();
        }

        /// <summary>
        /// Snapshots the current tokens into a new array. Later edits to this list do not change
        /// the returned TParsedTokenList's array.
        /// </summary>
        internal TParsedTokenList AcceptEvent()
        {
            // With no tokens this passes a zero-length array, not null.
            return new TParsedTokenList(MappedStrings.ToArray());
        }

        /// <summary>
        /// Same read as the indexer's getter, with the same 0..MoreOptions - 1 range.
        /// </summary>
        public TParsedToken IsNullableType(int index)
        {
            return MappedStrings[index];
        }

        /// <summary>
        /// Drops the last count tokens, which are the ones most recently appended by BuildQuery or
        /// GetSection.
        /// </summary>
        public void CacheMidpoints(int count)
        {
            // A zero or negative count does nothing, so callers can pass a computed count without
            // checking it first.
            if (count <= 0)
            {
                return;
            }
            // The start index is MoreOptions - count. With five tokens and count 2 it is 3, so
            // indices 3 and 4 are removed and 0 to 2 remain. If count exceeds MoreOptions the
            // start is negative, RemoveRange throws ArgumentOutOfRangeException, and the list is
            // left unchanged.
            MappedStrings.RemoveRange(MappedStrings.Count - count, count);
        }



        /// <summary>
        /// Returns the token for an operator. Fifteen operators are answered with a value read from
        /// a static member of another type, so this method creates no object for them; any other
        /// operator gets a new TraceLog.
        /// </summary>
        public static TParsedToken TestMapUInt64(TOperator op)
        {
            // Enum values not named in a case reach default, including values outside the declared
            // TOperator members.
            switch (op)
            {
                case TOperator.Neg:
                    return LogRecordType.RawMap;

                case TOperator.UPlus:
                    return LabelMarker.OfflineAccess;

                case TOperator.Percent:
                    return Installation.NewEnd;

                case TOperator.Power:
                    return TPowerToken.PositionInFile;

                case TOperator.Mul:
                    return TMultiplyToken.Stopping;

                case TOperator.Div:
                    return TDivideToken.ContextEntries;

                case TOperator.Add:
                    return TAddToken.INTERR;

                case TOperator.Sub:
                    return TSubtractToken.NamedValue;

                case TOperator.Concat:
                    return GETAttribute.OrderID;

                case TOperator.GE:
                    return TGreaterOrEqualToken.ImContext;

                case TOperator.LE:
                    return SimpleMessage.SetQuota;

                case TOperator.NE:
                    return ProductType.BaseCalendar;

                case TOperator.EQ:
                    return TEqualToken.PackManager;

                case TOperator.LT:
                    return CryptoKey.ConsumerKey;

                case TOperator.GT:
                    return TGreaterThanToken.CSByte;

                default:
                    // The operator's numeric value is narrowed to a byte inside checked and
                    // becomes the token kind passed to TraceLog, together with the constant 2.
                    // Values 0 to 255 convert; a value above 255 or below 0 throws
                    // OverflowException instead of wrapping. For example, an unlisted operator
                    // with value 300 throws rather than becoming kind 44.
                    return new TraceLog(2, (TParsedTokenKind)checked((byte)op));
            }
        }

        /// <summary>
        /// Builds the token for a call to a built-in function. The external lookup in AsBsonMinKey
        /// is asked first, with the function code, the token class and the byte argument; when
        /// TryGetToken returns true its result is used and the built-in table is skipped, so the
        /// lookup can override any code the table knows.
        /// </summary>
        public static TFunctionToken CredWrite(TParsedTokenKind TopFrames, TBuiltInFunctionDef Func, byte HttpWebRequest, TTokenCache AsBsonMinKey)
        {
            // Left unassigned here. TryGetToken must assign it through the out parameter on both
            // its true and false paths, and on a miss it is overwritten below.
            TFunctionToken result;
            if (AsBsonMinKey.TryGetToken(Func.LastTag, TopFrames, HttpWebRequest, out result)) return result;
            // Fields are assigned on an uninitialized local, which C# allows only for a struct.
            // Every field must be set before Func2 is passed on, so adding a field to
            // TFunctionAndCache requires assigning it here too.
            TFunctionAndCache Func2;
            Func2.Function = Func;
            // The cache travels with the definition into every token constructor in
            // CancelDragDrop, so the built token can reach the same TTokenCache that was just
            // asked.
            Func2.Cache = AsBsonMinKey;
            // This method does not store the newly built token in AsBsonMinKey, so a later call
            // with the same inputs asks TryGetToken again.
            result = CancelDragDrop(TopFrames, Func2, HttpWebRequest);
            return result;
        }
        /// <summary>
        /// Chooses the token type from the function code in Func.Function.LastTag. Codes not
        /// listed fall through to CV_int. HasReturnLabel is handed only to the token types whose
        /// constructors take it; the others are built from the token class and Func alone.
        /// </summary>
        private static TFunctionToken CancelDragDrop(TParsedTokenKind Sensitive, TFunctionAndCache Func, byte HasReturnLabel)
        {
            // Cases are matched by value, not by their order, so a case can be added anywhere in
            // the list. Each code may appear only once, or the file will not compile.
            switch (Func.Function.LastTag)
            {
                // Constructors in this switch take (byte, token class, Func) or (token class,
                // Func), some with extra trailing int or bool arguments. Three types instead take
                // a fixed int in front of the token class.
                case 0:
                    return new ImportsClause(HasReturnLabel, Sensitive, Func);
                case 169:
                    return new TokenReader(HasReturnLabel, Sensitive, Func);
                case 347:
                    return new Repeat(HasReturnLabel, Sensitive, Func);
                case 1:
                    return new CV_prop(HasReturnLabel, Sensitive, Func);
                case 31:
                    return new ResourceType(Sensitive, Func);
                case 32:
                    return new SchemaHelper(Sensitive, Func);
                case 115:
                    return new SampleService(HasReturnLabel, Sensitive, Func);
                case 116:
                    return new DynInitHelper(HasReturnLabel, Sensitive, Func);
                case 112:
                    return new Router1(Sensitive, Func);
                case 113:
                    return new JobRunShell(Sensitive, Func);
                case 118:
                    return new IdMap4(Sensitive, Func);
                case 111:
                    return new OAuthUtilities(Sensitive, Func);
                case 214:
                    return new SimpleName(Sensitive, Func);
                case 119:
                    return new ColumnMapper(Sensitive, Func);
                case 124:
                    return new MongoSymbol(HasReturnLabel, Sensitive, Func);
                case 336:
                    return new FooCommand(HasReturnLabel, Sensitive, Func);
                case 117:
                    return new PerfUtils(Sensitive, Func);
                case 114:
                    return new FileWrapper(Sensitive, Func);
                case 30:
                    return new OptionsDialog(Sensitive, Func);
                case 82:
                    return new Topics(HasReturnLabel, Sensitive, Func);
                case 162:
                    return new PersonTwo(Sensitive, Func);
                case 120:
                    return new TimerMessage(HasReturnLabel, Sensitive, Func);
                case 48:
                    return new BulkReadResult(Sensitive, Func);
                case 33:
                    return new DatabaseOpener(Sensitive, Func);
                case 121:
                    return new CSharpLanguage(Sensitive, Func);
                case 130:
                    return new MouseHandler(Sensitive, Func);
                case 131:
                    return new Launchpad(Sensitive, Func);
                case 13:
                    return new EmittedStream(HasReturnLabel, Sensitive, Func);
                case 14:
                    return new SeatTypeName(HasReturnLabel, Sensitive, Func);
                case 359:
                    return new SetHeaderValue(HasReturnLabel, Sensitive, Func);
                case 34:
                    return new PipelineItem(Sensitive, Func);
                case 35:
                    return new LocatedToken(Sensitive, Func);
                case 36:
                    return new SnippetType(HasReturnLabel, Sensitive, Func);
                case 37:
                    return new MedianData(HasReturnLabel, Sensitive, Func);
                case 38:
                    return new StringLower(Sensitive, Func);
                case 4:
                    return new StaticContent(HasReturnLabel, Sensitive, Func);
                case 5:
                    return new MemberMap(HasReturnLabel, Sensitive, Func);
                case 361:
                    return new PropertyHelper(HasReturnLabel, Sensitive, Func);
                case 6:
                    return new MemberRefTable(HasReturnLabel, Sensitive, Func);
                case 363:
                    return new FakeSkill(HasReturnLabel, Sensitive, Func);
                case 7:
                    return new ResolveVisitor(HasReturnLabel, Sensitive, Func);
                case 362:
                    return new WriteFn(HasReturnLabel, Sensitive, Func);
                case 183:
                    return new UnboxCast(HasReturnLabel, Sensitive, Func);
                case 321:
                    return new QiskitExecutor(HasReturnLabel, Sensitive, Func);
                case 8:
                    return new SetValueReport(HasReturnLabel, Sensitive, Func);
                case 9:
                    return new NotJson3(HasReturnLabel, Sensitive, Func);
                case 75:
                    return new BsonObject(HasReturnLabel, Sensitive, Func);
                case 76:
                    return new OpcodeCast(Sensitive, Func);
                case 77:
                    return new BinderFlags(Sensitive, Func);
                case 83:
                    return new MinimalCorlib(Sensitive, Func);
                case 39:
                    return new ArrayProvider(Sensitive, Func);
                case 27:
                    return new HtmlClipboard(Sensitive, Func);
                case 24:
                    return new FooScreenModel(Sensitive, Func);
                case 288:
                    return new TFChunkWriter(Sensitive, Func);
                case 212:
                    return new ConfigA(Sensitive, Func);
                case 213:
                    return new BindingAuto(Sensitive, Func);
                case 279:
                    return new TwoSettings(Sensitive, Func);
                case 298:
                    return new ReplayGui(Sensitive, Func);
                case 285:
                    return new StringCAPS(Sensitive, Func);
                case 21:
                    return new FakeProducer(Sensitive, Func);
                case 25:
                    return new MySubSource(Sensitive, Func);
                case 22:
                    return new ParentPrivate(Sensitive, Func);
                case 109:
                    return new OAuthType(HasReturnLabel, Sensitive, Func);
                case 23:
                    return new ResourceAsset(Sensitive, Func);
                case 337:
                    return new Output3(Sensitive, Func);
                case 63:
                    return new StreamAccess(Sensitive, Func);
                case 26:
                    return new ColorBgra(Sensitive, Func);
                case 20:
                    return new TcpFlags(Sensitive, Func);
                case 197:
                    return new BinderHelper(HasReturnLabel, Sensitive, Func);
                case 184:
                    return new UrlPolicy(Sensitive, Func);
                case 276:
                    return new SparkleUser(Sensitive, Func);
                case 299:
                    return new DialogTrace(Sensitive, Func);
                case 344:
                    return new NamespaceInfo(HasReturnLabel, Sensitive, Func);
                case 148:
                    return new Murmur2Unsafe(HasReturnLabel, Sensitive, Func);
                case 342:
                    return new StopCore(Sensitive, Func);
                case 343:
                    return new ConfigB(Sensitive, Func);
                case 15:
                    return new CryptoConvert(Sensitive, Func);
                case 16:
                    return new BotStrings(Sensitive, Func);
                case 17:
                    return new ReplayContent(Sensitive, Func);
                case 18:
                    return new HttpBootstrap(Sensitive, Func);
                case 19:
                    return new SourceValue(Sensitive, Func);
                case 97:
                    return new WhereClause(Sensitive, Func);
                case 98:
                    return new JsonWriter(Sensitive, Func);
                case 99:
                    return new VersionClass(Sensitive, Func);
                case 229:
                    return new FindsEntity(Sensitive, Func);
                case 230:
                    return new AssemblyTable(Sensitive, Func);
                case 231:
                    return new DBSemaphore(Sensitive, Func);
                case 232:
                    return new SimpleBehavior(Sensitive, Func);
                case 233:
                    return new SparkleAbout(Sensitive, Func);
                case 234:
                    return new Balancing(Sensitive, Func);
                case 345:
                    return new JsonReader(HasReturnLabel, Sensitive, Func);
                case 346:
                    return new TraceModule(Sensitive, Func);
                case 65:
                    return new NestedType(Sensitive, Func);
                case 140:
                    return new InsightWindow(Sensitive, Func);
                case 67:
                    return new OutliningData(Sensitive, Func);
                case 68:
                    return new SymbolicValue(Sensitive, Func);
                case 69:
                    return new HostBuilder(Sensitive, Func);
                case 220:
                    return new HtmlParser(HasReturnLabel, Sensitive, Func);
                case 351:
                    return new ResourceServer(Sensitive, Func);
                case 66:
                    return new ValueMapping(Sensitive, Func);
                case 141:
                    return new TaskStrings(Sensitive, Func);
                case 71:
                    return new Migrator(Sensitive, Func);
                case 72:
                    return new IntConstant(Sensitive, Func);
                case 73:
                    return new Constants(Sensitive, Func);
                case 70:
                    return new SsaForm(HasReturnLabel, Sensitive, Func);
                case 74:
                    return new RgbFixture(Sensitive, Func);
                case 221:
                    return new TableCommand(Sensitive, Func);
                case 261:
                    return new Functional(Sensitive, Func);
                case 2:
                    return new FubuOwinHost(Sensitive, Func);
                case 3:
                    return new DelayBehaviors(Sensitive, Func);
                case 126:
                    return new LeafMethod(Sensitive, Func);
                case 127:
                    return new IndexedNode(Sensitive, Func);
                case 128:
                    return new FakeInput(Sensitive, Func);
                case 129:
                    return new ParamTable(Sensitive, Func);
                case 190:
                    return new PosConverter(Sensitive, Func);
                case 198:
                    return new ChainSearch(Sensitive, Func);
                case 105:
                    return new FeedbackRecord(Sensitive, Func);
                case 86:
                    return new BsonDocument(Sensitive, Func);
                case 10:
                    return new BrushSorter(Sensitive, Func);
                case 78:
                    return new DisplayHelper(HasReturnLabel, Sensitive, Func);
                case 100:
                    return new FlowBranching(HasReturnLabel, Sensitive, Func);
                case 101:
                    return new NullProxy(HasReturnLabel, Sensitive, Func);
                case 102:
                    return new MouseLLHook(HasReturnLabel, Sensitive, Func);
                case 28:
                    return new EmittedLinkTo(HasReturnLabel, Sensitive, Func);
                case 29:
                    return new Projector(HasReturnLabel, Sensitive, Func);
                case 64:
                    return new InventoryItem(HasReturnLabel, Sensitive, Func);
                case 219:
                    return new OidExtensions(HasReturnLabel, Sensitive, Func);
                case 228:
                    return new FakePolicy4(HasReturnLabel, Sensitive, Func);
                // TVarianceFunction is built for six codes, told apart only by its last two
                // arguments. Codes 46 and 555 pass (1, false); 194 and 554 pass (0, false); 367
                // passes (1, true); 365 passes (0, true). Changing one pair affects every code
                // that uses it.
                case 46:
                    return new TVarianceFunction(HasReturnLabel, Sensitive, Func, 1, false);
                case 194:
                    return new TVarianceFunction(HasReturnLabel, Sensitive, Func, 0, false);
                case 367:
                    return new TVarianceFunction(HasReturnLabel, Sensitive, Func, 1, true);
                case 365:
                    return new TVarianceFunction(HasReturnLabel, Sensitive, Func, 0, true);
                case 12:
                    return new DtoObject(HasReturnLabel, Sensitive, Func);
                case 193:
                    return new BsonJavaScript(HasReturnLabel, Sensitive, Func);
                case 366:
                    return new CV_special2(HasReturnLabel, Sensitive, Func);
                case 364:
                    return new NullExpression(HasReturnLabel, Sensitive, Func);
                case 307:
                    return new TailWriter(Sensitive, Func);
                case 308:
                    return new UnknownOption(Sensitive, Func);
                case 322:
                    return new FakeModel(HasReturnLabel, Sensitive, Func);
                case 323:
                    return new EnumeratorSeq(HasReturnLabel, Sensitive, Func);
                case 125:
                    return new Authenticator(HasReturnLabel, Sensitive, Func);
                case 325:
                    return new ComplexItem(Sensitive, Func);
                case 326:
                    return new EntityResolver(Sensitive, Func);
                case 40:
                    return new ParameterUtils(Sensitive, Func);
                case 41:
                    return new FancyWriter(Sensitive, Func);
                case 42:
                    return new DerivedEvent(Sensitive, Func);
                case 43:
                    return new FnMethod(Sensitive, Func);
                case 44:
                    return new ParentDto(Sensitive, Func);
                case 189:
                    return new UnsafeCode(Sensitive, Func);
                case 199:
                    return new StartCore(Sensitive, Func);
                case 235:
                    return new LeafSkip(Sensitive, Func);
                // Codes 47 and 196 both build SByteEnum, and codes 45 and 195 both build
                // AliasContext. Within each pair only the trailing int differs: 1 for the lower
                // code, 0 for the higher.
                case 47:
                    return new SByteEnum(Sensitive, Func, 1);
                case 196:
                    return new SByteEnum(Sensitive, Func, 0);
                case 45:
                    return new AliasContext(Sensitive, Func, 1);
                case 195:
                    return new AliasContext(Sensitive, Func, 0);
                case 354:
                    return new AXmlContainer(HasReturnLabel, Sensitive, Func);
                case 247:
                    return new TimerData(HasReturnLabel, Sensitive, Func);
                case 142:
                    return new BinderKiller(Sensitive, Func);
                case 143:
                    return new GlobalData(Sensitive, Func);
                case 144:
                    return new MvxWpfSetup(HasReturnLabel, Sensitive, Func);
                case 11:
                    return new NancyViewData(HasReturnLabel, Sensitive, Func);
                case 56:
                    return new DocFileBuilder(HasReturnLabel, Sensitive, Func);
                case 57:
                    return new ArrayQuantity(HasReturnLabel, Sensitive, Func);
                case 58:
                    return new EntityDTO(HasReturnLabel, Sensitive, Func);
                case 59:
                    return new OverrideIgnore(HasReturnLabel, Sensitive, Func);
                case 60:
                    return new DifferentItem2(HasReturnLabel, Sensitive, Func);
                case 61:
                    return new RetryEx(HasReturnLabel, Sensitive, Func);
                // Code 62 is the only one that builds CFLAGSYM_FLAGS, and it always passes 1 as
                // the trailing int.
                case 62:
                    return new CFLAGSYM_FLAGS(HasReturnLabel, Sensitive, Func, 1);
                case 167:
                    return new AttrManyRegSym(HasReturnLabel, Sensitive, Func);
                case 168:
                    return new ZoomBlurEffect(HasReturnLabel, Sensitive, Func);
                case 271:
                    return new HoistedThis(Sensitive, Func);
                case 273:
                    return new RESTCommand(Sensitive, Func);
                case 274:
                    return new FindReferences(Sensitive, Func);
                case 275:
                    return new CommandBuilder(Sensitive, Func);
                case 277:
                    return new CorMethodAttr(Sensitive, Func);
                case 280:
                    return new ScaleFactor(Sensitive, Func);
                case 286:
                    return new Schedule(Sensitive, Func);
                case 287:
                    return new ArrayCreation(Sensitive, Func);
                // LocalBinding, KeyMatcher and ModelSubDto take a fixed int ahead of the token
                // class instead of HasReturnLabel. For codes 289, 290 and 292 the byte argument is
                // therefore not passed on.
                case 289:
                    return new LocalBinding(4, Sensitive, Func);
                case 290:
                    return new KeyMatcher(3, Sensitive, Func);
                case 291:
                    return new IssueMarker(Sensitive, Func);
                case 292:
                    return new ModelSubDto(3, Sensitive, Func);
                case 293:
                    return new IgeMacMenu(Sensitive, Func);
                case 294:
                    return new XshdSpan(Sensitive, Func);
                case 295:
                    return new InProcAdapter(Sensitive, Func);
                case 296:
                    return new ClientBase(Sensitive, Func);
                case 297:
                    return new MultiPointData(Sensitive, Func);
                case 300:
                    return new ErrorMsgProc(Sensitive, Func);
                case 302:
                    return new CFormatString(Sensitive, Func);
                case 306:
                    return new TimerType(Sensitive, Func);
                case 324:
                    return new ParensFixture(HasReturnLabel, Sensitive, Func);
                case 319:
                    return new OAuthElement(HasReturnLabel, Sensitive, Func);
                case 320:
                    return new Student(HasReturnLabel, Sensitive, Func);
                // CompileSym is also built for 546 with the same false flag and for 547 with true.
                case 216:
                    return new CompileSym(HasReturnLabel, Sensitive, Func,false);
                case 303:
                    return new VpathSym32(Sensitive, Func);
                case 304:
                    return new LatLng(Sensitive, Func);
                case 305:
                    return new SubBarr(Sensitive, Func);
                case 165:
                    return new WhereChildA(Sensitive, Func);
                case 269:
                    return new ElementAccess(HasReturnLabel, Sensitive, Func);
                case 318:
                    return new LeafShort(HasReturnLabel, Sensitive, Func);
                case 311:
                    return new MvxSetup(Sensitive, Func);
                case 312:
                    return new HttpEncoder(Sensitive, Func);
                case 313:
                    return new RequestFixture(Sensitive, Func);
                case 314:
                    return new SybevoEncoder(Sensitive, Func);
                case 315:
                    return new NodeRemoved(Sensitive, Func);
                case 283:
                    return new QValueList(Sensitive, Func);
                case 284:
                    return new ThrowExpr(Sensitive, Func);
                case 252:
                    return new OptionsBase(Sensitive, Func);
                case 227:
                    return new ObjChain2(HasReturnLabel, Sensitive, Func);
                // SendMailJob is built for six codes, told apart by two bools. Codes 327 and 543
                // pass (true, false); 328 and 542 pass (false, false); 516 passes (false, true);
                // 517 passes (true, true).
                case 327:
                    return new SendMailJob(Sensitive, Func, true, false);
                case 328:
                    return new SendMailJob(Sensitive, Func, false, false);
                case 329:
                    return new TheVarExpr(HasReturnLabel, Sensitive, Func);
                case 330:
                    return new Compiler(HasReturnLabel, Sensitive, Func);
                case 368:
                    return new BlackVal(Sensitive, Func);
                // No code from 369 to 479 or from 485 to 511 has a case, so every code in those
                // ranges falls through to CV_int.
                case 480:
                    return new StringEndpoint(Sensitive, Func);
                case 481:
                    return new SassCompiler(HasReturnLabel, Sensitive, Func);
                case 482:
                    return new CaseStatement(HasReturnLabel, Sensitive, Func);
                case 483:
                    return new LiftedOperator(HasReturnLabel, Sensitive, Func);
                case 484:
                    return new Assumes(HasReturnLabel, Sensitive, Func);
                // Codes 512 and 514 build OutlineEffect with false and true respectively. Code
                // 513, between them, builds a different type.
                case 512:
                    return new OutlineEffect(HasReturnLabel, Sensitive, Func,false);
                case 514:
                    return new OutlineEffect(HasReturnLabel, Sensitive, Func,true);
                case 513:
                    return new TabGlyphRun(HasReturnLabel, Sensitive, Func);
                case 604:
                    return new SomeInput(HasReturnLabel, Sensitive, Func);
                case 605:
                    return new CSharpAssembly(HasReturnLabel, Sensitive, Func);
                case 515:
                    return new MongoGridFS(HasReturnLabel, Sensitive, Func);
                case 516:
                    return new SendMailJob(Sensitive, Func,false,true);
                case 517:
                    return new SendMailJob(Sensitive, Func, true, true);
                // Twenty codes from 520 to 557 build the same type, with the same arguments, as an
                // earlier code. These are 520 as 273, 522 as 274, 523 as 275, 524 as 306, 525 as
                // 277, 526 as 308, 527 as 280, 531 as 286, 532 as 287, 535 as 291 and 536 as 330.
                // The rest are 538 as 293, 539 as 295, 541 as 296, 544 as 329, 545 as 300, 548 as
                // 193, 549 as 12, 556 as 302 and 557 as 324. A change to one of these types
                // affects both of its codes.
                case 520:
                    return new RESTCommand(Sensitive, Func);
                case 522:
                    return new FindReferences(Sensitive, Func);
                case 523:
                    return new CommandBuilder(Sensitive, Func);
                case 524:
                    return new TimerType(Sensitive, Func);
                case 525:
                    return new CorMethodAttr(Sensitive, Func);
                case 526:
                    return new UnknownOption(Sensitive, Func);
                case 527:
                    return new ScaleFactor(Sensitive, Func);
                case 531:
                    return new Schedule(Sensitive, Func);
                case 532:
                    return new ArrayCreation(Sensitive, Func);
                case 535:
                    return new IssueMarker(Sensitive, Func);
                case 536:
                    return new Compiler(HasReturnLabel, Sensitive, Func);
                case 538:
                    return new IgeMacMenu(Sensitive, Func);
                case 539:
                    return new InProcAdapter(Sensitive, Func);
                case 541:
                    return new ClientBase(Sensitive, Func);
                case 542:
                    return new SendMailJob(Sensitive, Func, false, false);
                case 543:
                    return new SendMailJob(Sensitive, Func, true, false);
                case 544:
                    return new TheVarExpr(HasReturnLabel, Sensitive, Func);
                case 545:
                    return new ErrorMsgProc(Sensitive, Func);
                case 546:
                    return new CompileSym(HasReturnLabel, Sensitive, Func, false);
                case 547:
                    return new CompileSym(HasReturnLabel, Sensitive, Func, true);
                case 548:
                    return new BsonJavaScript(HasReturnLabel, Sensitive, Func);
                case 549:
                    return new DtoObject(HasReturnLabel, Sensitive, Func);
                case 554:
                    return new TVarianceFunction(HasReturnLabel, Sensitive, Func, 0, false);
                case 555:
                    return new TVarianceFunction(HasReturnLabel, Sensitive, Func, 1, false);
                case 556:
                    return new CFormatString(Sensitive, Func);
                case 557:
                    return new ParensFixture(HasReturnLabel, Sensitive, Func);
                // Every code from 604 to 643 has a case of its own. Codes 604 to 607 are listed
                // here and above rather than with 608 onward, which makes no difference to
                // matching.
                case 606:
                    return new DarkenFunction(Sensitive, Func);
                case 607:
                    return new Invoice(Sensitive, Func);
                case 558:
                    return new TriggerState(Sensitive, Func);
                case 559:
                    return new TopicSettings(Sensitive, Func);
                case 560:
                    return new EchoModule(Sensitive, Func);
                case 561:
                    return new Yammer(Sensitive, Func);
                case 562:
                    return new IdMap1(Sensitive, Func);
                case 564:
                    return new TypeNameList(Sensitive, Func);
                case 563:
                    return new Outline(Sensitive, Func);
                case 565:
                    return new Associations(Sensitive, Func);
                case 566:
                    return new ConsoleDriver(Sensitive, Func);
                case 567:
                    return new JsonOutputMode(Sensitive, Func);
                case 568:
                    return new BigDecimalOps(HasReturnLabel, Sensitive, Func);
                case 569:
                    return new BusRun(HasReturnLabel, Sensitive, Func);
                case 570:
                    return new CloudsData(Sensitive, Func);
                case 571:
                    return new ArrayRangeNode(HasReturnLabel, Sensitive, Func);
                case 572:
                    return new OrderTotal(Sensitive, Func);
                // Codes 570 to 586 are listed out of numeric order. Codes 577, 584 and 587 to 589
                // have no case and build CV_int.
                case 579:
                    return new DebuggerObject(Sensitive, Func);
                case 573:
                    return new StatsStorage(Sensitive, Func);
                case 580:
                    return new FilterComparer(Sensitive, Func);
                case 574:
                    return new TileEffect(Sensitive, Func);
                case 581:
                    return new MapObservable(Sensitive, Func);
                case 582:
                    return new CsvColumn(Sensitive, Func);
                case 585:
                    return new SecondEnum(Sensitive, Func);
                case 586:
                    return new ListBlockItem(Sensitive, Func);
                case 575:
                    return new MenuButton(Sensitive, Func);
                case 576:
                    return new UpdateCommand(HasReturnLabel, Sensitive, Func);
                case 583:
                    return new LeafBClass(Sensitive, Func);
                case 578:
                    return new ThrowingAction(Sensitive, Func);
                case 590:
                    return new GetAll(Sensitive, Func);
                // Codes 591, 592 and 596 have no case in this range, so they also reach CV_int.
                case 597:
                    return new EdgeSide(Sensitive, Func);
                case 593:
                    return new StubHandler(HasReturnLabel, Sensitive, Func);
                case 594:
                    return new StreamConsumer(Sensitive, Func);
                case 595:
                    return new EllipseTool(Sensitive, Func);
                // Codes 598 and 599 build HostExpr and differ only in the final bool, false and
                // true.
                case 598:
                    return new HostExpr(HasReturnLabel, Sensitive, Func,false);
                case 599:
                    return new HostExpr(HasReturnLabel, Sensitive, Func,true);
                case 600:
                    return new SomeEndpoints(HasReturnLabel, Sensitive, Func);
                case 601:
                    return new InputTypeIs(HasReturnLabel, Sensitive, Func);
                case 602:
                    return new DisposableLazy(HasReturnLabel, Sensitive, Func);
                case 603:
                    return new NestedEnum(HasReturnLabel, Sensitive, Func);
                case 608:
                    return new CtorDelegate(HasReturnLabel, Sensitive, Func);
                case 609:
                    return new DateAuto(HasReturnLabel, Sensitive, Func);
                case 610:
                    return new MockLayout(HasReturnLabel, Sensitive, Func);
                case 611:
                    return new MyColumnMapper(HasReturnLabel, Sensitive, Func);
                case 612:
                    return new SsaBlock(HasReturnLabel, Sensitive, Func);
                case 613:
                    return new ChunkedCons(HasReturnLabel, Sensitive, Func);
                case 614:
                    return new LocalSym(HasReturnLabel, Sensitive, Func);
                case 615:
                    return new CSharp542(HasReturnLabel, Sensitive, Func);
                case 616:
                    return new AReference(HasReturnLabel, Sensitive, Func);
                case 617:
                    return new SharpTreeView(Sensitive, Func);
                case 618:
                    return new OAuthHybrid(HasReturnLabel, Sensitive, Func);
                case 619:
                    return new ClassWithEnum(HasReturnLabel, Sensitive, Func);
                case 620:
                    return new PostUserData(HasReturnLabel, Sensitive, Func);
                case 621:
                    return new BadJob1(HasReturnLabel, Sensitive, Func);
                case 622:
                    return new ImageTag(HasReturnLabel, Sensitive, Func);
                case 623:
                    return new MailSource(HasReturnLabel, Sensitive, Func);
                case 624:
                    return new TableInfo(HasReturnLabel, Sensitive, Func);
                case 625:
                    return new TFChunkDb(HasReturnLabel, Sensitive, Func);
                case 626:
                    return new SqlObservable(HasReturnLabel, Sensitive, Func);
                case 627:
                    return new JsonConverter(HasReturnLabel, Sensitive, Func);
                case 628:
                    return new DoubleClass(HasReturnLabel, Sensitive, Func);
                case 629:
                    return new LoadedAssembly(HasReturnLabel, Sensitive, Func);
                case 630:
                    return new NoneClass(HasReturnLabel, Sensitive, Func);
                case 631:
                    return new WidgetId(HasReturnLabel, Sensitive, Func);
                case 632:
                    return new BranchesSample(HasReturnLabel, Sensitive, Func);
                case 633:
                    return new AXmlParser(HasReturnLabel, Sensitive, Func);
                case 634:
                    return new SystemInit(HasReturnLabel, Sensitive, Func);
                case 635:
                    return new ModelType(HasReturnLabel, Sensitive, Func);
                case 636:
                    return new Authentication(HasReturnLabel, Sensitive, Func);
                case 637:
                    return new TableUtilities(HasReturnLabel, Sensitive, Func);
                case 638:
                    return new Source1(HasReturnLabel, Sensitive, Func);
                case 639:
                    return new Model7(HasReturnLabel, Sensitive, Func);
                case 640:
                    return new APersistentSet(HasReturnLabel, Sensitive, Func);
                case 641:
                    return new FuncBuilder(HasReturnLabel, Sensitive, Func);
                case 642:
                    return new Watcher(HasReturnLabel, Sensitive, Func);
                case 643:
                    return new CustomFrame(HasReturnLabel, Sensitive, Func);
                // Code 255 is the only case below 480 that is listed after the 600s; its position
                // does not affect matching.
                case 255:
                    return new MvxRestRequest(HasReturnLabel, Sensitive, Func);
                // Any code without a case, such as 370 or 500, reaches CV_int, which still
                // receives HasReturnLabel. A new function code therefore builds CV_int until a
                // case is added above.
                default:
                    return new CV_int(HasReturnLabel, Sensitive, Func);
            }
        }
    }
}
