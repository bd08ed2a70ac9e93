/*
 * Joins cell values, range values and array items into one text, taking delimiters in turn from a
 * list, and maps operators or numeric ids to the objects that handle them. InputModel1 keeps one
 * cursor into its delimiter list. Every join method advances that cursor, so delimiters rotate
 * across all calls made on the same instance. All three join paths stop on an error value and turn
 * any result longer than TypeArgs characters into an error. Int16Enum wraps an ordered list of
 * NotFound entries. Its static members map an operator to a fixed value, and map an id to a new
 * handler object after first checking a cache.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace FlexCel.Core
{
    #region TriggerKey
    /// <summary>
    /// Holds an int and a double, but ordering looks only at ContentMode. Two keys with equal
    /// ContentMode compare as 0 even when LiteralValue differs, so a sort orders by the double
    /// alone.
    /// </summary>
    internal struct TriggerKey: IComparable, IComparable<TriggerKey>
    {
        public int LiteralValue;
        public double ContentMode;

        public TriggerKey(int vis, double date_descending)
        {
            LiteralValue = vis;
            ContentMode = date_descending;
        }

        /// <summary>
        /// Any argument that is not a TriggerKey, null included, gets -1 without further checks,
        /// which places this key before it.
        /// </summary>
        public int CompareTo(object value)
        {
            if (!(value is TriggerKey)) return -1;
            // The cast unboxes the argument, and the typed overload below does the actual
            // comparison.
            return CompareTo((TriggerKey)value);
        }

        public int CompareTo(TriggerKey other)
        {
            // Double.CompareTo orders NaN before every other value and treats two NaNs as equal,
            // so keys holding NaN sort first instead of breaking the ordering.
            return ContentMode.CompareTo(other.ContentMode);
        }
    }
    #endregion
    /// <summary>
    /// Joins texts with a rotating list of delimiters. It can keep every position, with empty ones
    /// still taking their delimiter, or keep only non-empty texts, depending on the flags set in
    /// the constructor.
    /// </summary>
    internal class InputModel1: MisfireHandler
    {
        /// <summary>
        /// Cursor into Results for the next delimiter. It starts at -1 so that the first
        /// CacheLongTime call returns Results[0].
        /// </summary>
        private int ContentType;
        /// <summary>
        /// Delimiters used in turn. The array reference is kept as given, so later changes to the
        /// caller's array show up here.
        /// </summary>
        private readonly string[] Results;
        /// <summary>
        /// When set, HandleSubAny and GetEmptyString drop empty texts, and a dropped text costs no
        /// delimiter.
        /// </summary>
        private readonly bool JsonpItem;
        /// <summary>
        /// Compact mode for PeekUpperChar. It is true when empties are dropped, or when every
        /// delimiter is null or empty. In the second case padding empty positions would add
        /// nothing, so compact and full mode give the same text.
        /// </summary>
        private readonly bool Finder;

        /// <summary>
        /// The limit is inclusive: a result of exactly 32767 characters passes, while 32768
        /// characters gives ErrValue.
        /// </summary>
        public const int TypeArgs = Int16.MaxValue; //excel 2007 restricts lenght to 32767. in 97-2003 is the same but can only store 255 chars when editing.

        /// <summary>
        /// dsv sets JsonpItem directly and, through the OR, also forces Finder on. With dsv false,
        /// Finder depends only on whether every delimiter in cat is empty.
        /// </summary>
        internal InputModel1(string[] cat, bool dsv)
        {
            ContentType = -1;
            Results = cat;
            JsonpItem = dsv;
            Finder = dsv || QueryableGroup(cat);
        }

        /// <summary>
        /// Returns true when every entry is null or empty, which includes an empty array. The first
        /// non-empty entry ends the scan with false. A null array throws from the foreach.
        /// </summary>
        private bool QueryableGroup(string[] dlp)
        {
            foreach (var s in dlp)
            {
                if (!String.IsNullOrEmpty(s)) return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one joined text from rows from_row..to_row and columns from_col..to_col of
        /// h.SocketTimeout, where each cell can hold several records numbered start_rec..count. In
        /// compact mode (Finder) only non-empty texts are kept, with one delimiter between
        /// neighbours. In full mode every position keeps its place, so an empty position still gets
        /// its delimiter. Delimiters rotate in visiting order: row by row, then column by column,
        /// then record by record.
        /// </summary>
        internal override object PeekUpperChar(DoubleOps h, string none, int from_row, int to_row, int from_col, int to_col, int start_rec, int count, TEvalState opCodes, CodeTimer result)
        {
            var sb = new StringBuilder();

            // The bounds are passed by ref so OnSizeChanged can adjust them before the loops
            // start. Every loop below uses the adjusted values.
            OnSizeChanged(ref from_row, ref to_row, ref from_col, ref to_col, ref start_rec, ref count);
            for (int row = from_row; row <= to_row; row++)
            {
                // Used only as a bound on col. In compact mode the rest of the row is skipped once
                // col passes it. Full mode keeps walking so those positions still get their
                // padding delimiters.
                int maxRow = h.SocketTimeout.GetRowCount(row);
                
                for (int col = from_col; col <= to_col; col++)
                {
                    if (col > maxRow && Finder) break;
                    // Hidden cells are skipped only when opCodes.VisibleFlag is set. In full mode
                    // a skipped cell adds no delimiters at all, not even the trailing padding
                    // below.
                    if (opCodes.VisibleFlag && h.SocketTimeout.GetRowHidden(row, col)) continue;
                    
                    // rec holds the last record number accounted for in this cell, starting at
                    // start_rec. The gap from rec to the next record decides how many padding
                    // delimiters go in.
                    int rec = start_rec;

                    // jMax is computed once per cell from ColToIndex with count. ColFromIndex maps
                    // each 1-based j to a record number, which is then compared with start_rec and
                    // count.
                    for (int j = 1, jMax = h.SocketTimeout.ColToIndex(row, col, count); j <= jMax; j++)
                    {
                        int newRec = h.SocketTimeout.ColFromIndex(row, col, j);
                        if (Finder)
                        {
                            // Compact mode: a record past count ends this cell. Records before
                            // start_rec or numbered 0 are only skipped, and the loop goes on.
                            if (newRec > count) break;
                            if (newRec < start_rec) continue;
                            if (newRec == 0) continue;
                        }
                        else
                        {
                            // Full mode: records before start_rec are skipped, but a record past
                            // count or numbered 0 ends the cell. The trailing padding then covers
                            // what is left.
                            if (newRec < start_rec) continue;
                            if (newRec > count || newRec == 0) break;
                            // Pads the gap with one delimiter per step from rec to newRec.
                            // Example: rec 1 and newRec 3 add two delimiters, one ending position
                            // 1 and one ending the empty position 2.
                            for (int k = rec; k < newRec; k++) GetItemInfo(sb);
                        }
                        // rec moves before the value is read. A position whose value turns out to
                        // be an error, or is dropped, still counts as visited for padding.
                        rec = newRec;
                        // The value comes from Adjust, given the row, column, record, index and
                        // state objects, and is then passed through GetByte with h.TableName. The
                        // result is either an error value or something LogWriter.RemoveHandlers
                        // turns into text.
                        object formula = GetByte(h.SocketTimeout.Adjust(row, col, newRec, j, opCodes, result), h.TableName);
                        if (formula is TFlxFormulaErrorValue)
                        {
                            // An error ends the whole join and is returned, unless
                            // opCodes.ExecuteSubject is set. In that case the error is dropped and
                            // the walk goes on, and in full mode its position stays empty.
                            if (!opCodes.ExecuteSubject) return formula;
                        }
                        else
                        {
                            string text = LogWriter.RemoveHandlers(formula);
                            // Compact mode drops empty texts before spending any delimiter. It
                            // puts a delimiter only in front of a text that follows earlier
                            // output, so no delimiter appears at either end.
                            if (Finder && String.IsNullOrEmpty(text)) continue;
                            if (Finder && sb.Length > 0) GetItemInfo(sb);
                            sb.Append(text);
                            // The check runs after every append, so the walk stops as soon as the
                            // limit is crossed instead of after the whole range.
                            if (sb.Length > TypeArgs) return TFlxFormulaErrorValue.ErrValue;
                        }
                    }
                    if (!Finder)
                    {
                        // Trailing padding for positions after the last record. A column before
                        // to_col pads through count, so its last delimiter separates it from the
                        // next column. The last column stops at count-1 because a row separator or
                        // the end of the text follows. Example: count 3, start_rec 1, one record
                        // at 2 in the last column: rec is 2, so k runs 2..2 and one delimiter sits
                        // before empty position 3.
                        int cMax = (col < to_col)? count:count-1;
                        for (int k = rec; k <= cMax; k++) GetItemInfo(sb);
                    }
                }
                // Full mode puts one delimiter between rows and none after the last row.
                if (!Finder) if (row < to_row) GetItemInfo(sb);
            }

            // An empty range, or one where every position is skipped, returns an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Appends the next delimiter in the rotation to ShowRoot. PeekUpperChar and GetEmptyString
        /// write their delimiters through this method; HandleSubAny calls CacheLongTime directly.
        /// </summary>
        internal void GetItemInfo(StringBuilder ShowRoot)
        {
            ShowRoot.Append(CacheLongTime());
        }

        /// <summary>
        /// Advances the shared cursor and returns the delimiter it lands on, wrapping with the
        /// modulo. With Results {a, b}, calls return a, b, a, b. No join method resets the cursor,
        /// so a second join on the same object continues where the first stopped. An empty array
        /// returns an empty string and leaves the cursor alone, which also avoids a modulo by zero.
        /// </summary>
        public string CacheLongTime()
        {
            if (Results.Length == 0) return "";
            ContentType = (ContentType + 1) % Results.Length;
            return Results[ContentType];
        }

        /// <summary>
        /// Joins two values with one delimiter, and an error in arg wins over one in arg2. When
        /// empties are dropped and one side is empty, the other side's text is returned with no
        /// delimiter taken, so the cursor does not move; if both sides are empty the result is
        /// empty. Otherwise the result is a, then the next delimiter, then b, checked against
        /// TypeArgs.
        /// </summary>
        internal override object HandleSubAny(object arg, object arg2, bool swap)
        {
            if (arg is TFlxFormulaErrorValue) return arg;
            if (arg2 is TFlxFormulaErrorValue) return arg2;
            string a = LogWriter.RemoveHandlers(arg);
            string b = LogWriter.RemoveHandlers(arg2);
            if (JsonpItem && String.IsNullOrEmpty(a)) return b;
            if (JsonpItem && String.IsNullOrEmpty(b)) return a;
            string s = a + CacheLongTime() + b;
            if (s.Length > TypeArgs) return TFlxFormulaErrorValue.ErrValue;
            return s;
        }

        /// <summary>
        /// Joins every item of a 2D array in row-major order: all of row 0, then row 1, and so on.
        /// The first error item found is returned at once, even after text has been built. Without
        /// JsonpItem every item after [0,0] gets a delimiter in front, so a 2x2 array a, b, c, d
        /// with delimiter ; gives a;b;c;d and empty items keep their place. With JsonpItem, empty
        /// items are skipped. An array with no rows or columns gives an empty string.
        /// </summary>
        internal override object GetEmptyString(object[,] flo)
        {
            StringBuilder sb = new StringBuilder();
            for (int row = 0; row < flo.GetLength(0); row++)
            {
                for (int col = 0; col < flo.GetLength(1); col++)
                {
                    object low = flo[row, col];
                    if (low is TFlxFormulaErrorValue) return low;
                    string text = LogWriter.RemoveHandlers(low);
                    if (JsonpItem && String.IsNullOrEmpty(text)) continue;
                    if (JsonpItem ? sb.Length > 0 : (row > 0 || col > 0)) GetItemInfo(sb);
                    sb.Append(text);
                    if (sb.Length > TypeArgs) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            return sb.ToString();
        }
    }


    #region Others
    /// <summary>
    /// Ordered list of NotFound entries that supports indexing, append, insert, remove, clear and
    /// snapshot. It also carries static factories that turn operators and ids into handler objects.
    /// </summary>
    internal class Int16Enum
    {
        /// <summary>
        /// Each instance starts with its own empty list.
        /// </summary>
        internal Int16Enum()
        {
            LazyTables = new List<NotFound>();
        }

        /// <summary>
        /// The index goes straight to List&lt;T&gt;, so any index outside 0..ResponseUri-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal NotFound this[int index]
        {
            get { return LazyTables[index]; }
            set { LazyTables[index] = value; }
        }


        /// <summary>
        /// Current number of entries.
        /// </summary>
        internal int ResponseUri{get{return LazyTables.Count;}}

   
        /// <summary>
        /// Appends at the end, after any existing entries.
        /// </summary>
        internal void LoadDefault(NotFound mapping)
        {
            LazyTables.Add(mapping);
        }

        /// <summary>
        /// Inserts at position TabSize and shifts later entries up by one. TabSize may equal
        /// ResponseUri, which appends at the end.
        /// </summary>
        internal void UpdateIndices(int TabSize, NotFound mapping)
        {
            LazyTables.Insert(TabSize, mapping);
        }

        /// <summary>
        /// Removes the entry at TabSize and shifts later entries down by one.
        /// </summary>
        internal void TrimGenId(int TabSize)
        {
            LazyTables.RemoveAt(TabSize);
        }


        /// <summary>
        /// Appends each entry of mappings after the current ones, in the order the enumeration
        /// yields them.
        /// </summary>
        internal void TrueReturnsT(ChangePassword mappings)
        {
            foreach (NotFound m in mappings)
            {
                LazyTables.Add(m);                
            }
        }

        /// <summary>
        /// Removes all entries; ResponseUri becomes 0.
        /// </summary>
        internal void ODataStyleUrl()
        {
            LazyTables.Clear();
        }

        /// <summary>
        /// ToArray copies the list into a new array. Later Add, Insert or Clear calls here do not
        /// change the array handed to ChangePassword.
        /// </summary>
        internal ChangePassword ReadStringAt()
        {
            return new ChangePassword(LazyTables.ToArray());
        }

        /// <summary>
        /// Backing list, created in the constructor and, being readonly, never replaced.
        /// </summary>
        private readonly List<NotFound> LazyTables;

        /// <summary>
        /// Maps an operator to a NotFound value. Each of the fifteen listed operators returns a
        /// value read from a static member of another type. Any other operator builds a new
        /// SudoOption on every call, passing the operator cast to byte and then to OAuthProvider.
        /// In an unchecked context the byte cast keeps only the low eight bits of the operator
        /// value.
        /// </summary>
        public static NotFound GetLineNumber(TOperator AllowEdits)
        {
            switch (AllowEdits)
            {
                case TOperator.Neg:
                    return RESTCommand.DropData;
                case TOperator.UPlus:
                    return OpenIdElement.StdLib;
                case TOperator.Percent:
                    return DumpingHandler.AllToDoItems;
                case TOperator.Power:
                    return ConditionAdded.Contacts;
                case TOperator.Mul:
                    return LessCompiler.LessThan;
                case TOperator.Div:
                    return OrderLineDto.MinPosition;
                case TOperator.Add:
                    return ArraySeq_long.RequestResults;
                case TOperator.Sub:
                    return TraceHelper.DefaultVerSize;
                case TOperator.Concat:
                    return MainProgram.OpenType;
                case TOperator.GE:
                    return StreamHead.Service;
                case TOperator.LE:
                    return ObjectWriter.StartingFrom;
                case TOperator.NE:
                    return GroupByWrapper.CompletedTask;
                case TOperator.EQ:
                    return ProgramBase.Nickname;
                case TOperator.LT:
                    return DerivedEvent.Hseparator3;
                case TOperator.GT:
                    return BasicTagger.Somethings;
                default:
                    return new SudoOption(2, (OAuthProvider)(byte)AllowEdits);
            }
        }

        /// <summary>
        /// First asks methodName for a ready CSDemo, keyed by the id in profiles.TokenStoreData
        /// together with nes and overrides, and returns it on a hit. On a miss, profiles and
        /// methodName are packed into a TrampolineSym, and ZipItem1 builds a new object from the
        /// same id.
        /// </summary>
        public static CSDemo GetMode(OAuthProvider nes, TFunctionSpec profiles, byte overrides, TextMap methodName)
        {
            CSDemo Analysis;

            if (methodName.EchoEntry(profiles.TokenStoreData, nes, overrides, out Analysis)) return Analysis;

            // The struct local is filled field by field instead of through a constructor. The
            // compiler accepts passing it only once every field has been assigned.
            TrampolineSym BinaryConstraints;
            BinaryConstraints.AsyncMethod = profiles;
            BinaryConstraints.StartVC = methodName;
            Analysis = ZipItem1(nes, BinaryConstraints, overrides);
            return Analysis;
        }
        /// <summary>
        /// Chooses the class to build from the id in checkSize.AsyncMethod.TokenStoreData. Most
        /// cases pass fkz, validations and checkSize. Some constructors take no fkz, and a few take
        /// an extra int or bool so one class can serve several ids. Case order has no effect; each
        /// id reaches only its own label.
        /// </summary>
        private static CSDemo ZipItem1(OAuthProvider validations, TrampolineSym checkSize, byte fkz)
        {
            switch (checkSize.AsyncMethod.TokenStoreData)
            {
            case 0:
                return new StartBuilder(fkz, validations, checkSize);
            case 169:
                return new InMemoryCache(fkz, validations, checkSize);
            case 347:
                return new HeightTreeNode(fkz, validations, checkSize);
            case 1:
                return new SharedSteps(fkz, validations, checkSize);
            case 31:
                return new PausedReason(validations, checkSize);
            case 32:
                return new CV_PROCFLAGS(validations, checkSize);
            case 115:
                return new UnfocusData(fkz, validations, checkSize);
            case 116:
                return new LeafULong(fkz, validations, checkSize);
            case 112:
                return new KeyType(validations, checkSize);
            case 113:
                return new IgnoredRoute(validations, checkSize);
            case 118:
                return new LessWeb(validations, checkSize);
            case 111:
                return new ReadPreference(validations, checkSize);
            case 214:
                return new KeyedAuto(validations, checkSize);
            case 119:
                return new SigType(validations, checkSize);
            case 124:
                return new MixinMatch(fkz, validations, checkSize);
            case 336:
                return new JsonController(fkz, validations, checkSize);
            case 117:
                return new BsonTrieNode(validations, checkSize);
            case 114:
                return new StreamInfo(validations, checkSize);
            case 30:
                return new ServiceControl(validations, checkSize);
            case 82:
                return new WeeklyCalendar(fkz, validations, checkSize);
            case 162:
                return new SimpleConstant(validations, checkSize);
            case 120:
                return new FromString(fkz, validations, checkSize);
            case 48:
                return new ClassOverrides(validations, checkSize);
            case 33:
                return new Google(validations, checkSize);
            case 121:
                return new BsonInt64(validations, checkSize);
            case 130:
                return new FubuMode(validations, checkSize);
            case 131:
                return new TNFunction(validations, checkSize);
            case 13:
                return new ExitCommand(fkz, validations, checkSize);
            case 14:
                return new ScriptPipeline(fkz, validations, checkSize);
            case 359:
                return new XrdElement(fkz, validations, checkSize);
            case 34:
                return new Charge(validations, checkSize);
            case 35:
                return new XshdKeywords(validations, checkSize);
            case 36:
                return new FirstChrome(fkz, validations, checkSize);
            case 37:
                return new Driver(fkz, validations, checkSize);
            case 38:
                return new MenuButton(validations, checkSize);
            case 4:
                return new PositionTagger(fkz, validations, checkSize);
            case 5:
                return new ArraySeq_float(fkz, validations, checkSize);
            case 361:
                return new TimerScheduler(fkz, validations, checkSize);
            case 6:
                return new ProductShort(fkz, validations, checkSize);
            case 363:
                return new MultiIndexBase(fkz, validations, checkSize);
            case 7:
                return new PortableServer(fkz, validations, checkSize);
            case 362:
                return new NancyCookie(fkz, validations, checkSize);
            case 183:
                return new OrderDto(fkz, validations, checkSize);
            case 321:
                return new AzureADGraph(fkz, validations, checkSize);
            case 8:
                return new RemoveAssembly(fkz, validations, checkSize);
            case 9:
                return new CallStackPanel(fkz, validations, checkSize);
            case 75:
                return new MetaWrapper(fkz, validations, checkSize);
            case 76:
                return new NoWritersMatch(validations, checkSize);
            case 77:
                return new DynInitHelper(validations, checkSize);
            case 83:
                return new RegistryImport(validations, checkSize);
            case 39:
                return new GenericReader(validations, checkSize);
            case 27:
                return new SkipAttribute(validations, checkSize);
            case 24:
                return new XmlPIMapping(validations, checkSize);
            case 288:
                return new ColorEnum(validations, checkSize);
            case 212:
                return new Service2(validations, checkSize);
            case 213:
                return new SimpleType(validations, checkSize);
            case 279:
                return new HttpUtility(validations, checkSize);
            case 298:
                return new PrincipalRoles(validations, checkSize);
            case 285:
                return new Mapping(validations, checkSize);
            case 21:
                return new MethodProps(validations, checkSize);
            case 25:
                return new CSharpLanguage(validations, checkSize);
            case 22:
                return new TouchedRange(validations, checkSize);
            case 109:
                return new InvertIfAction(fkz, validations, checkSize);
            case 23:
                return new MethodAction(validations, checkSize);
            case 337:
                return new InvalidFilter(validations, checkSize);
            case 63:
                return new Payload(validations, checkSize);
            case 26:
                return new MyResources(validations, checkSize);
            case 20:
                return new KeywordExpr(validations, checkSize);
            case 197:
                return new OrderDTO(fkz, validations, checkSize);
            case 184:
                return new ClientStrings(validations, checkSize);
            case 276:
                return new SC_ACTION_TYPE(validations, checkSize);
            case 299:
                return new Model11(validations, checkSize);
            case 344:
                return new Client2(fkz, validations, checkSize);
            case 148:
                return new ModelProcessor(fkz, validations, checkSize);
            case 342:
                return new HorzJoinRec(validations, checkSize);
            case 343:
                return new CookieParser(validations, checkSize);
            case 15:
                return new PersonElement(validations, checkSize);
            case 16:
                return new AboutDialog(validations, checkSize);
            case 17:
                return new CaptureAdal(validations, checkSize);
            case 18:
                return new Router1(validations, checkSize);
            case 19:
                return new IsPartial(validations, checkSize);
            case 97:
                return new Command1(validations, checkSize);
            case 98:
                return new Service1(validations, checkSize);
            case 99:
                return new TransformData(validations, checkSize);
            case 229:
                return new PaintBrush(validations, checkSize);
            case 230:
                return new ThingOne(validations, checkSize);
            case 231:
                return new BaseThis(validations, checkSize);
            case 232:
                return new OptionOrigin(validations, checkSize);
            case 233:
                return new XshdImport(validations, checkSize);
            case 234:
                return new PersonList(validations, checkSize);
            case 345:
                return new CV_EXPROCFLAGS(fkz, validations, checkSize);
            case 346:
                return new SC_ACTION(validations, checkSize);
            case 65:
                return new JObject(validations, checkSize);
            case 140:
                return new SomeEnum(validations, checkSize);
            case 67:
                return new Input1Checker(validations, checkSize);
            case 68:
                return new UserStringHeap(validations, checkSize);
            case 69:
                return new Sprite(validations, checkSize);
            case 220:
                return new MetroWindow(fkz, validations, checkSize);
            case 351:
                return new MINMAXINFO(validations, checkSize);
            case 66:
                return new LogEvent(validations, checkSize);
            case 141:
                return new QueueItem(validations, checkSize);
            case 71:
                return new Geometry(validations, checkSize);
            case 72:
                return new TFChunkReader(validations, checkSize);
            case 73:
                return new ReplayGui(validations, checkSize);
            case 70:
                return new TypeToken(fkz, validations, checkSize);
            case 74:
                return new ToDoSkillState(validations, checkSize);
            case 221:
                return new DeviceRequest(validations, checkSize);
            case 261:
                return new FadeInFunction(validations, checkSize);
            case 2:
                return new CacheAttribute(validations, checkSize);
            case 3:
                return new RequireJs(validations, checkSize);
            case 126:
                return new EqualAdapter(validations, checkSize);
            case 127:
                return new JsonBuffer(validations, checkSize);
            case 128:
                return new PairingHeap(validations, checkSize);
            case 129:
                return new EntityDTO(validations, checkSize);
            case 190:
                return new HeadersCache(validations, checkSize);
            case 198:
                return new MailTarget(validations, checkSize);
            case 105:
                return new ViewLocator(validations, checkSize);
            case 86:
                return new NumberExpr(validations, checkSize);
            case 10:
                return new StackFrameNode(validations, checkSize);
            case 78:
                return new BsonConstants(fkz, validations, checkSize);
            case 100:
                return new ObjectEx(fkz, validations, checkSize);
            case 101:
                return new Function(fkz, validations, checkSize);
            case 102:
                return new Accent(fkz, validations, checkSize);
            case 28:
                return new NullSource(fkz, validations, checkSize);
            case 29:
                return new CloseFn(fkz, validations, checkSize);
            case 64:
                return new BecomeShutdown(fkz, validations, checkSize);
            case 219:
                return new Assignment(fkz, validations, checkSize);
            case 228:
                return new GuidGenerator(fkz, validations, checkSize);
            // The Contributor cases differ only in the trailing int and bool: 46 gives 1,false;
            // 194 gives 0,false; 367 gives 1,true; 365 gives 0,true. Ids 554 and 555 below reuse
            // 0,false and 1,false.
            case 46:
                return new Contributor(fkz, validations, checkSize, 1, false);
            case 194:
                return new Contributor(fkz, validations, checkSize, 0, false);
            case 367:
                return new Contributor(fkz, validations, checkSize, 1, true);
            case 365:
                return new Contributor(fkz, validations, checkSize, 0, true);
            case 12:
                return new BookingDialog(fkz, validations, checkSize);
            case 193:
                return new HtmlResponse(fkz, validations, checkSize);
            case 366:
                return new AspHelper(fkz, validations, checkSize);
            case 364:
                return new FormReader(fkz, validations, checkSize);
            case 307:
                return new _Default(validations, checkSize);
            case 308:
                return new BaseToken(validations, checkSize);
            case 322:
                return new Instance1(fkz, validations, checkSize);
            case 323:
                return new SetMethod(fkz, validations, checkSize);
            case 125:
                return new CommitDecision(fkz, validations, checkSize);
            case 325:
                return new FixedField(validations, checkSize);
            case 326:
                return new ImmutableStack(validations, checkSize);
            case 40:
                return new ManualQueue(validations, checkSize);
            case 41:
                return new LoggingLevel(validations, checkSize);
            case 42:
                return new OrderSeats(validations, checkSize);
            case 43:
                return new PlainScript(validations, checkSize);
            case 44:
                return new RouteInput(validations, checkSize);
            case 189:
                return new ClientMap(validations, checkSize);
            case 199:
                return new CV_PMFR32_NVSA(validations, checkSize);
            case 235:
                return new TcpSend(validations, checkSize);
            // MvxContentType (47, 196) and UnwrapCall (45, 195) each serve two ids. Each class
            // gets 1 for the lower id and 0 for the higher one.
            case 47:
                return new MvxContentType(validations, checkSize, 1);
            case 196:
                return new MvxContentType(validations, checkSize, 0);
            case 45:
                return new UnwrapCall(validations, checkSize, 1);
            case 195:
                return new UnwrapCall(validations, checkSize, 0);
            case 354:
                return new JsonProcessor(fkz, validations, checkSize);
            case 247:
                return new SaveAssembly(fkz, validations, checkSize);
            case 142:
                return new ChannelCurve(validations, checkSize);
            case 143:
                return new PageWrite(validations, checkSize);
            case 144:
                return new V2Loader(fkz, validations, checkSize);
            case 11:
                return new RefsSample(fkz, validations, checkSize);
            case 56:
                return new SparkleLink(fkz, validations, checkSize);
            case 57:
                return new PencilTool(fkz, validations, checkSize);
            case 58:
                return new FooEvent(fkz, validations, checkSize);
            case 59:
                return new OAuthConsumer(fkz, validations, checkSize);
            case 60:
                return new LinearBase(fkz, validations, checkSize);
            case 61:
                return new SetContentType(fkz, validations, checkSize);
            // ResourceLoader always gets a fixed 1 as its last argument.
            case 62:
                return new ResourceLoader(fkz, validations, checkSize, 1);
            case 167:
                return new PdbFile(fkz, validations, checkSize);
            case 168:
                return new ReportPrinter(fkz, validations, checkSize);
            case 271:
                return new FrameData(validations, checkSize);
            case 273:
                return new Variance(validations, checkSize);
            case 274:
                return new MyBinaryReader(validations, checkSize);
            case 275:
                return new OopsAdapter(validations, checkSize);
            case 277:
                return new Candidate(validations, checkSize);
            case 280:
                return new SingleVNode(validations, checkSize);
            case 286:
                return new HomeInput(validations, checkSize);
            case 287:
                return new XshdRegexType(validations, checkSize);
            // OperationBase, AppBarButton and SeqEnumerator take a fixed leading int where other
            // cases pass fkz.
            case 289:
                return new OperationBase(4, validations, checkSize);
            case 290:
                return new AppBarButton(3, validations, checkSize);
            case 291:
                return new TBaseFormulaParser(validations, checkSize);
            case 292:
                return new SeqEnumerator(3, validations, checkSize);
            case 293:
                return new BitAccess(validations, checkSize);
            case 294:
                return new SaveCommand(validations, checkSize);
            case 295:
                return new LiftedOperator(validations, checkSize);
            case 296:
                return new ViewActions(validations, checkSize);
            case 297:
                return new AdHocHandler(validations, checkSize);
            case 300:
                return new ModelDto3(validations, checkSize);
            case 302:
                return new OrderItem(validations, checkSize);
            case 306:
                return new BinderKiller(validations, checkSize);
            case 324:
                return new RefreshCommand(fkz, validations, checkSize);
            case 319:
                return new UsageVector(fkz, validations, checkSize);
            case 320:
                return new ResourceType(fkz, validations, checkSize);
            // BsonReader gets false here. Id 546 below also gives false, while 547 gives true.
            case 216:
                return new BsonReader(fkz, validations, checkSize, false);
            case 303:
                return new SetReader(validations, checkSize);
            case 304:
                return new KnownInfo(validations, checkSize);
            case 305:
                return new Cookies(validations, checkSize);
            case 165:
                return new IbmQx4(validations, checkSize);
            case 269:
                return new SearchResult(fkz, validations, checkSize);
            case 318:
                return new ReaderWorkItem(fkz, validations, checkSize);
            case 311:
                return new StreamConsumer(validations, checkSize);
            case 312:
                return new Employee(validations, checkSize);
            case 313:
                return new BsonCreatorMap(validations, checkSize);
            case 314:
                return new ConsoleTable(validations, checkSize);
            case 315:
                return new CoreTick(validations, checkSize);
            case 283:
                return new MainClass(validations, checkSize);
            case 284:
                return new Association(validations, checkSize);
            case 252:
                return new Shoppers(validations, checkSize);
            case 227:
                return new IndexEntry(fkz, validations, checkSize);
            // Sample takes two bools: 327 gives true,false; 328 gives false,false; 516 gives
            // false,true; 517 gives true,true. Ids 542 and 543 repeat the 328 and 327 pairs.
            case 327:
                return new Sample(validations, checkSize, true, false);
            case 328:
                return new Sample(validations, checkSize, false, false);
            case 329:
                return new BsonBinaryType(fkz, validations, checkSize);
            case 330:
                return new ExistsCommand(fkz, validations, checkSize);
            case 368:
                return new LiHSimulation(validations, checkSize);
            case 480:
                return new Enable(validations, checkSize);
            case 481:
                return new DynamicProxy(fkz, validations, checkSize);
            case 482:
                return new Events(fkz, validations, checkSize);
            case 483:
                return new CheckboxAuto(fkz, validations, checkSize);
            case 484:
                return new Consts(fkz, validations, checkSize);
            // ModuleMetadata serves two ids: 512 passes false and 514 passes true.
            case 512:
                return new ModuleMetadata(fkz, validations, checkSize, false);
            case 514:
                return new ModuleMetadata(fkz, validations, checkSize, true);
            case 513:
                return new ConsumerInfo(fkz, validations, checkSize);
            case 604:
                return new EventPrompt(fkz, validations, checkSize);
            case 605:
                return new SecureModule(fkz, validations, checkSize);
            case 515:
                return new SymbolProvider(fkz, validations, checkSize);
            case 516:
                return new Sample(validations, checkSize, false, true);
            case 517:
                return new Sample(validations, checkSize, true, true);
            // From here several ids repeat a class and argument list from an earlier case, so each
            // pair builds alike. For example, 520 and 273 both give Variance, and 536 and 330 both
            // give ExistsCommand.
            case 520:
                return new Variance(validations, checkSize);
            case 522:
                return new MyBinaryReader(validations, checkSize);
            case 523:
                return new OopsAdapter(validations, checkSize);
            case 524:
                return new BinderKiller(validations, checkSize);
            case 525:
                return new Candidate(validations, checkSize);
            case 526:
                return new BaseToken(validations, checkSize);
            case 527:
                return new SingleVNode(validations, checkSize);
            case 531:
                return new HomeInput(validations, checkSize);
            case 532:
                return new XshdRegexType(validations, checkSize);
            case 535:
                return new TBaseFormulaParser(validations, checkSize);
            case 536:
                return new ExistsCommand(fkz, validations, checkSize);
            case 538:
                return new BitAccess(validations, checkSize);
            case 539:
                return new LiftedOperator(validations, checkSize);
            case 541:
                return new ViewActions(validations, checkSize);
            case 542:
                return new Sample(validations, checkSize, false, false);
            case 543:
                return new Sample(validations, checkSize, true, false);
            case 544:
                return new BsonBinaryType(fkz, validations, checkSize);
            case 545:
                return new ModelDto3(validations, checkSize);
            case 546:
                return new BsonReader(fkz, validations, checkSize, false);
            case 547:
                return new BsonReader(fkz, validations, checkSize, true);
            case 548:
                return new HtmlResponse(fkz, validations, checkSize);
            case 549:
                return new BookingDialog(fkz, validations, checkSize);
            case 554:
                return new Contributor(fkz, validations, checkSize, 0, false);
            case 555:
                return new Contributor(fkz, validations, checkSize, 1, false);
            case 556:
                return new OrderItem(validations, checkSize);
            case 557:
                return new RefreshCommand(fkz, validations, checkSize);
            case 606:
                return new UInt32Enum(validations, checkSize);
            case 607:
                return new QueryByCommand(validations, checkSize);
            case 558:
                return new ArrayContainer(validations, checkSize);
            case 559:
                return new MemberCore(validations, checkSize);
            case 560:
                return new StatusCode(validations, checkSize);
            case 561:
                return new UniqueInput(validations, checkSize);
            case 562:
                return new AdapterBase(validations, checkSize);
            // 564 is listed before 563; with distinct labels this does not change which object
            // either id gets.
            case 564:
                return new GuidHeap(validations, checkSize);
            case 563:
                return new TextAnchorTree(validations, checkSize);
            case 565:
                return new FakePolicy(validations, checkSize);
            case 566:
                return new IndexedNode(validations, checkSize);
            case 567:
                return new StackPopper(validations, checkSize);
            case 568:
                return new MyCustomDate(fkz, validations, checkSize);
            case 569:
                return new MvxDebugTrace(fkz, validations, checkSize);
            case 570:
                return new MvxBinding(validations, checkSize);
            case 571:
                return new Profile(fkz, validations, checkSize);
            case 572:
                return new ClassOrStruct(validations, checkSize);
            case 579:
                return new CsvQuotingMode(validations, checkSize);
            case 573:
                return new AEventAccessor(validations, checkSize);
            case 580:
                return new ListOfIds(validations, checkSize);
            case 574:
                return new ListHelper(validations, checkSize);
            case 581:
                return new ResultSegment(validations, checkSize);
            case 582:
                return new ListLayoutAuto(validations, checkSize);
            case 585:
                return new EnumMapper(validations, checkSize);
            case 586:
                return new NotFoundRoute(validations, checkSize);
            case 575:
                return new GraphClient(validations, checkSize);
            case 576:
                return new DisposeHandler(fkz, validations, checkSize);
            case 583:
                return new LambdaBase(validations, checkSize);
            case 578:
                return new JsonType(validations, checkSize);
            case 590:
                return new ProactiveState(validations, checkSize);
            case 597:
                return new IsMatch(validations, checkSize);
            case 593:
                return new GlowBlendOp(fkz, validations, checkSize);
            case 594:
                return new PutUserData(validations, checkSize);
            case 595:
                return new CodeValueDto(validations, checkSize);
            // DefaultModel serves two ids: 598 passes false and 599 passes true.
            case 598:
                return new DefaultModel(fkz, validations, checkSize, false);
            case 599:
                return new DefaultModel(fkz, validations, checkSize, true);
            case 600:
                return new ScriptHost(fkz, validations, checkSize);
            case 601:
                return new SampleDialog(fkz, validations, checkSize);
            case 602:
                return new ReliefData(fkz, validations, checkSize);
            case 603:
                return new Outline(fkz, validations, checkSize);
            case 608:
                return new SliceQualifier(fkz, validations, checkSize);
            case 609:
                return new DisposableLazy(fkz, validations, checkSize);
            case 610:
                return new ExtendedJob(fkz, validations, checkSize);
            case 611:
                return new LispReader(fkz, validations, checkSize);
            case 612:
                return new JsonSettings(fkz, validations, checkSize);
            case 613:
                return new XmlProcessor(fkz, validations, checkSize);
            case 614:
                return new UnixNewLine(fkz, validations, checkSize);
            case 615:
                return new TagDto(fkz, validations, checkSize);
            case 616:
                return new Desaturate(fkz, validations, checkSize);
            case 617:
                return new AdalConfig(validations, checkSize);
            case 618:
                return new Converter(fkz, validations, checkSize);
            case 619:
                return new QueryMessage(fkz, validations, checkSize);
            case 620:
                return new Razor2(fkz, validations, checkSize);
            case 621:
                return new POSTAttribute(fkz, validations, checkSize);
            case 622:
                return new FlexReadBuffer(fkz, validations, checkSize);
            case 623:
                return new NewFolding(fkz, validations, checkSize);
            case 624:
                return new Model2(fkz, validations, checkSize);
            case 625:
                return new CookieInfo(fkz, validations, checkSize);
            case 626:
                return new HttpSend(fkz, validations, checkSize);
            case 627:
                return new IdMap2(fkz, validations, checkSize);
            case 628:
                return new ChainUrlParams(fkz, validations, checkSize);
            case 629:
                return new HomeEndpoint(fkz, validations, checkSize);
            case 630:
                return new LayerActions(fkz, validations, checkSize);
            case 631:
                return new UInt16Enum(fkz, validations, checkSize);
            case 632:
                return new DbTypeLookup(fkz, validations, checkSize);
            case 633:
                return new OtherSource(fkz, validations, checkSize);
            case 634:
                return new ScopeVariable(fkz, validations, checkSize);
            case 635:
                return new DerivedDto(fkz, validations, checkSize);
            case 636:
                return new RequestFixture(fkz, validations, checkSize);
            case 637:
                return new DtoObject(fkz, validations, checkSize);
            case 638:
                return new TargetUri(fkz, validations, checkSize);
            case 639:
                return new MONITORINFO(fkz, validations, checkSize);
            case 640:
                return new NLogXmlElement(fkz, validations, checkSize);
            case 641:
                return new ProfileLevel(fkz, validations, checkSize);
            case 255:
                return new UIntLiteral(fkz, validations, checkSize);
            // Every id without its own label builds BindingAuto, so an unknown id still yields an
            // object instead of failing.
            default:
                return new BindingAuto(fkz, validations, checkSize);
            }
        }
    }
    #endregion




}
