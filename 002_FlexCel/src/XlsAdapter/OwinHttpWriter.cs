/*
 * Holds the state of one ExcelFile as component objects, most created once with the instance and
 * exposed through getter-only properties, plus plain fields that stay null or false until other
 * code assigns them. The accessors convert between simple values and these components. Indexed
 * getters and setters read or write entries of the Resource4 array or of
 * LoginPrompt.ShowEventIndex. Several boolean or integer properties create their backing object on
 * first write and drop it again when set to the value the null case already reports. StartVC is
 * created by ParseQRegTest before any write, so every StartVC getter has to handle null. Color
 * lookups read SWButton, falling back to the shared Severity.Methodk while SWButton is null.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	partial class OwinHttpWriter
	{
		/// <summary>
		/// The ExcelFile this state belongs to. It is set once in the constructor, read through
		/// ModifierType, and consulted by ReadInput and by the recalculation-dependent parts of
		/// saving.
		/// </summary>
		[FlexCel.Core.Borrower, FlexCel.Core.WeakRef]
		readonly FlexCel.Core.ExcelFile xls;

		internal FlexCel.Core.ExcelFile ModifierType
		{get{return xls;}}

		readonly HttpSend _FindNews=new HttpSend();
		internal HttpSend FindNews
		{
			get {return _FindNews;}
		}

        readonly GroupsSample _ItemConverter = new GroupsSample();
		internal GroupsSample ItemConverter
		{
			get {return _ItemConverter;}
		}

		/// <summary>
		/// Not readonly because TestPushAll swaps in another instance's LoginPrompt, so a reference
		/// taken from this property earlier can stop being the current one.
		/// </summary>
		StopCore _LoginPrompt =  new StopCore();
		internal StopCore LoginPrompt
		{
			get {return _LoginPrompt;}
		}

        readonly GroupsSample _ImageId = new GroupsSample();
		internal GroupsSample ImageId
		{
			get {return _ImageId;}
		}

		readonly MvxStoreColor _ToExpression=new MvxStoreColor();
		internal MvxStoreColor ToExpression
		{
			get {return _ToExpression;}
		}

		readonly WeeklyCalendar _WrappedTarget=new WeeklyCalendar();
		internal WeeklyCalendar WrappedTarget
		{
			get {return _WrappedTarget;}
		}

		readonly PoiInfo _ConsumerSecret = PoiInfo.TestSetAll();
		internal PoiInfo ConsumerSecret
		{
			get {return _ConsumerSecret;}
		}

		/// <summary>
		/// StringA and ArrivalTime are kept as a pair. FindWord1 builds ItemBox from both,
		/// ArrayIndex remaps both, and ParseValue and SetClassLayout read one each.
		/// </summary>
		readonly NoiseData _StringA=new NoiseData();
		internal NoiseData StringA
		{
			get {return _StringA;}
		}

		readonly NoiseData _ArrivalTime=new NoiseData();
		internal NoiseData ArrivalTime
		{
			get {return _ArrivalTime;}
		}

		readonly FubuMode _SubName = new FubuMode();
		internal FubuMode SubName
		{
			get {return _SubName;}
		}

		readonly SomeEnum _Authenticator=new SomeEnum();
		internal SomeEnum Authenticator
		{
			get {return _Authenticator;}
		}

        readonly ActionCommand _MethodHandle = new ActionCommand();
		internal ActionCommand MethodHandle
		{
			get {return _MethodHandle;}
		}

		readonly CatchClause _TileHeight = new CatchClause();
		internal CatchClause TileHeight
		{
			get {return _TileHeight;}
		}

        /// <summary>
        /// A public mutable field rather than a getter-only property, so callers can replace the
        /// list itself.
        /// </summary>
        internal FlexCel.Core.CircularList ColumnsDefault = new FlexCel.Core.CircularList();

        readonly GroupsSample _NewMember = new GroupsSample();
		internal GroupsSample NewMember
		{
			get {return _NewMember;}
		}

        /// <summary>
        /// Always present, unlike Finance and CurrentLo of the same type, which stay null until
        /// assigned. WordBoundary4 and the range-update methods therefore use this one
        /// unconditionally and the other two only when non-null.
        /// </summary>
        readonly RestResponse _ToolToolBar=new RestResponse();
		internal RestResponse ToolToolBar
		{
			get {return _ToolToolBar;}
		}

		List<string> _IsSentinel = new List<string>();
		internal List<string> IsSentinel
		{
			get {return _IsSentinel;}
		}

		List<string> _AuthorizeLabel= new List<string>();
		internal List<string> AuthorizeLabel
		{
			get {return _AuthorizeLabel;}
		}

		List<string> _BusinessPhones = new List<string>();
		internal List<string> BusinessPhones
		{
			get {return _BusinessPhones;}
		}

		string _StaticName = null;
		internal string StaticName
		{
			get {return _StaticName;}
			set {_StaticName = value;}
		}

		readonly FlexCel.Core.TXmlMap _ValidatorType = new FlexCel.Core.TXmlMap();
		internal FlexCel.Core.TXmlMap ValidatorType
		{
			get {return _ValidatorType;}
		}

		readonly GroupsSample _LastName = new GroupsSample();
		internal GroupsSample LastName
		{
			get {return _LastName;}
		}

		readonly GroupsSample _CairoColor = new GroupsSample();
		internal GroupsSample CairoColor
		{
			get {return _CairoColor;}
		}

		readonly GroupsSample _IsEndTag = new GroupsSample();
		internal GroupsSample IsEndTag
		{
			get {return _IsEndTag;}
		}

        /// <summary>
        /// Not readonly because TestPushAll replaces it with the source instance's object.
        /// </summary>
        UnixNewLine _OtherMethods = new UnixNewLine();
		internal UnixNewLine OtherMethods
		{
			get {return _OtherMethods;}
		}

		/// <summary>
		/// Assigned in the constructor rather than inline because ListingContext is built with a
		/// reference back to this instance. TestPushAll may later replace it.
		/// </summary>
		ListingContext _RealObject;
		internal ListingContext RealObject
		{
			get {return _RealObject;}
		}

        readonly GroupsSample _TriggerKey = new GroupsSample();
		internal GroupsSample TriggerKey
		{
			get {return _TriggerKey;}
		}

        readonly UpdateOption _BufferSize = new UpdateOption(InternalLogger.FnDo13, 14);
		internal UpdateOption BufferSize
		{
			get {return _BufferSize;}
		}

        readonly UpdateOption _WindowCommands = new UpdateOption(InternalLogger.AcceptValue, 0);
		internal UpdateOption WindowCommands
		{
			get {return _WindowCommands;}
		}

        /// <summary>
        /// Not readonly because TestPushAll shares the source instance's object through this field.
        /// </summary>
        JsonArray _CANCELLED = new JsonArray();
		internal JsonArray CANCELLED
		{
			get {return _CANCELLED;}
		}
	
		readonly GroupsSample _FoldersPath = new GroupsSample();
		internal GroupsSample FoldersPath
		{
			get {return _FoldersPath;}
		}

		readonly GroupsSample _IsObsolete = new GroupsSample();
		internal GroupsSample IsObsolete
		{
			get {return _IsObsolete;}
		}

		readonly GroupsSample _ImportFromFile = new GroupsSample();
		internal GroupsSample ImportFromFile
		{
			get {return _ImportFromFile;}
		}

		readonly APersistentMap _Posted = new APersistentMap();
		internal APersistentMap Posted
		{
			get {return _Posted;}
		}

        readonly BsonUtils _IsShuttingDown = new BsonUtils();
		internal BsonUtils IsShuttingDown
		{
			get {return _IsShuttingDown;}
		}

		readonly GroupsSample _AllEndpoints = new GroupsSample();
		internal GroupsSample AllEndpoints
		{
			get {return _AllEndpoints;}
		}

        /// <summary>
        /// Stays null until GetStore fills it through AudienceScope.IsElement by reference.
        /// InternalIpJson, ItemField and BuiltInNumber are filled the same way by ForFolder,
        /// CreateTable and TestInt64Shell.
        /// </summary>
        internal AudienceScope LogimelnoTrale = null;
        internal StringConstant UuidStandard = new StringConstant();

        internal PolicyRequest BrushSize;
        internal PluginLoader QuoteSym;
        /// <summary>
        /// Invite and CommitByte are managed together through SubSomething. Clearing it nulls both,
        /// but enabling it creates only Invite.
        /// </summary>
        internal ModelSubObject Invite;
        internal ToggleSwitch CommitByte;
        internal StubComposer CSharp4;
        internal string HotelTypeName;
        internal FlexCel.Core.TCachedFontWidth HeightSpinner;
        internal RoundFunction RootRole;
        /// <summary>
        /// Null until Create2, StartPayment or SendPlotPoints allocates it. The index accessors
        /// below use it directly, so the array must exist and hold a non-null entry at the index
        /// they are given.
        /// </summary>
        internal StubConnection[] Resource4;
        internal bool SendAsync;
        internal FloodTool Failure;
        internal bool ColorOutHigh;
        internal bool TwoBytesOpCode;
        internal bool Boundary;
        internal BindResult StartVC;
        internal Severity SWButton;
        internal MongoRegex Finally;
        internal bool BytesRead;
        internal OrderDto ReadWrite;
        internal JProperty Weight;
        internal FirstChrome TargetAlias;
        internal DatePrompt Pipelines;
        internal SubClass Execute;
        internal AjaxExtensions AllNodes;
        internal IndexOrder MediaTypeKey;
        internal HardEncoder EventC;
        internal Birthdate LastUsedQueue;
        internal AcmeResponse MaxReadSize;
        internal AudienceScope VS2010Solution;
        internal byte[] ReloadCounter;
        internal FlexCel.Core.HtmlParser[] SendSignal;
        internal FlexCel.Core.HtmlParser[] Reject;
        internal FlexCel.Core.HtmlParser[] TheFolder;
        internal bool Alignment2;
        internal CloseFn LayoutHeight = new CloseFn();
        internal TimeZoneUtil MouseInput;
        internal AudienceScope InternalIpJson;
        internal RestResponse Finance;
        internal AudienceScope ItemField;
        internal RestResponse CurrentLo;
        internal AudienceScope BuiltInNumber;
        internal bool LocalCaptures;

		/// <summary>
		/// MediaTypeKey is always assigned by the constructor, so this getter only fails if other
		/// code later sets MediaTypeKey to null.
		/// </summary>
		internal FlexCel.Core.TTheme Capabilities
		{
			get {return MediaTypeKey.IdStrategy;}
		}

        /// <summary>
        /// Mask of the five window options kept in each entry's MemoSaveFail. CreateOne and
        /// DoesNotInherit touch only these bits and leave the rest of the integer alone.
        /// </summary>
        const FlexCel.Core.TSheetWindowOptions _ArgExpr =
            FlexCel.Core.TSheetWindowOptions.HideWindow |
            FlexCel.Core.TSheetWindowOptions.MinimizeWindow |
            FlexCel.Core.TSheetWindowOptions.ShowHorizontalScrollBar |
            FlexCel.Core.TSheetWindowOptions.ShowVerticalScrollBar |
            FlexCel.Core.TSheetWindowOptions.ShowSheetTabBar;

        BsonReader _Synchronizer;

        /// <summary>
        /// Set by FindWord1 and cleared by DeclareLocal. PeekMessage calls it when a matching load
        /// state has entries, so FindWord1 must have run before such a load.
        /// </summary>
        public BsonReader ItemBox
        {
            get { return _Synchronizer; }
            set { _Synchronizer = value; }
        }

        /// <summary>
        /// Saving reads this field directly: when true, UrlEscape calls
        /// DisposeHandler.DeliverEvent, and ServicesFor passes it to DisposeHandler.SetFlyValue.
        /// </summary>
        bool _CalgMD5 = false;
        internal bool DefaultTimeout
        {
            get { return _CalgMD5; }
            set { _CalgMD5 = value; }
        }

        /// <summary>
        /// The xls reference has to be stored before ListingContext is built, because that
        /// constructor receives this instance.
        /// </summary>
        internal OwinHttpWriter(FlexCel.Core.ExcelFile xls)
		{
			this.xls = xls;
            _RealObject = new ListingContext(this);
            // IndexOrder.TestBAsA may supply MediaTypeKey through its out parameter. When it
            // returns false, a default IndexOrder is used instead, so MediaTypeKey is never left
            // unassigned after construction.
            if (!IndexOrder.TestBAsA(124226, out MediaTypeKey)) MediaTypeKey = new IndexOrder();
		}

		readonly internal LabelStatement RetryOperation = new LabelStatement();
		readonly internal LabelStatement XmlCData = new LabelStatement();

        internal int ShowWebPage(int index)
		{
			return Resource4[index].SkipFinally;
		}
		
        internal void GetCodeBase(int index, int value)
		{
			Resource4[index].SkipFinally = value;			
		}

        internal string DeleteCodeWiki(int i)
		{
			return LoginPrompt.ShowEventIndex.GitXdgConfig(i);
		}
		
        /// <summary>
        /// The text is converted through BaseObject.OnActivated before anything is stored.
        /// TokenScope.TestDate receives the old value, read by GitXdgConfig, together with the new
        /// value, so it has to run before Substitute6 overwrites entry i.
        /// </summary>
        internal void ToGuid(int i, string temp)
		{
			string temp2 = BaseObject.OnActivated(temp);

			LoginPrompt.TokenScope.TestDate(LoginPrompt.ShowEventIndex.GitXdgConfig(i), temp2);
			LoginPrompt.ShowEventIndex.Substitute6(i, temp2);
		}

        internal void ToSpeakString(int index, int value)
		{
			Resource4[index].CanToggle = value;
		}

        internal int EndDocument(int index)
		{
			return Resource4[index].CanToggle;
		}

        internal FlexCel.Core.TXlsSheetVisible WithinPolygon(int sheet)
		{
			return LoginPrompt.ShowEventIndex.GetBindings(sheet);
		}

        internal void NotReachable(int sheet, FlexCel.Core.TXlsSheetVisible visible)
		{
			LoginPrompt.ShowEventIndex.GetEndToken(sheet, visible);
		}

        /// <summary>
        /// Exposes ShowEventIndex.Numerator unchanged, and performs no null check on LoginPrompt or
        /// ShowEventIndex.
        /// </summary>
        internal int UseV1MD5
		{
			get
			{
				return LoginPrompt.ShowEventIndex.Numerator;
			}
		}

        internal int AllSentence(int index)
		{
			return LoginPrompt.ShowEventIndex[index].SearchService;
		}

        internal void AssertJArray(int i, long value)
		{
			LoginPrompt.ShowEventIndex[i].MoveCaret(value);
		}

        internal string AddLink(int i)
		{
			return LoginPrompt.ShowEventIndex[i].IgnoreFinal;
		}

        /// <summary>
        /// Returns only the masked bits. For example, if MemoSaveFail holds ShowSheetTabBar plus a
        /// bit outside _ArgExpr, only ShowSheetTabBar comes back.
        /// </summary>
        internal FlexCel.Core.TSheetWindowOptions CreateOne(int index)
		{
			return (FlexCel.Core.TSheetWindowOptions)(Resource4[index].MemoSaveFail & (int)_ArgExpr);
		}

        /// <summary>
        /// Bits of value outside _ArgExpr are discarded, and bits of the stored integer outside the
        /// mask are kept. Setting only HideWindow therefore clears the other four masked options
        /// but leaves any unrelated stored bit unchanged.
        /// </summary>
        internal void DoesNotInherit(int index, FlexCel.Core.TSheetWindowOptions value)
        {
            FlexCel.Core.TSheetWindowOptions temp = value & _ArgExpr;
            FlexCel.Core.TSheetWindowOptions temp2 = (FlexCel.Core.TSheetWindowOptions)(Resource4[index].MemoSaveFail & ~(int)_ArgExpr);

            Resource4[index].MemoSaveFail = (int)temp2 | (int)temp;
        }

        /// <summary>
        /// True exactly when Invite is non-null. Setting the value it already has does nothing.
        /// Setting false clears Invite and CommitByte together. Setting true creates Invite but
        /// leaves CommitByte as it is.
        /// </summary>
        internal bool SubSomething
        {
            get { return Invite != null; }
            set
            {
                if (!value && SubSomething)
                {
                    Invite = null;
                    CommitByte = null;
                }
                else if (value && !SubSomething)
                {
                    Invite = new ModelSubObject(211, FlexCel.Core.ArraySeq.AddDeclarator<byte>(), null);
                }
            }
        }

        /// <summary>
        /// Returns an empty string rather than null while CSharp4 is unset, so callers can compare
        /// without a null check.
        /// </summary>
        internal string TextForeground
        {
            get
            {
                if (CSharp4 == null) return string.Empty;
                return CSharp4.CorModule2;
            }
        }

        /// <summary>
        /// A null or empty string clears CSharp4 instead of building an object. When link is true,
        /// StubComposer.ReadInt16 runs first, and its return value is not used. If it throws,
        /// CSharp4 keeps its previous value.
        /// </summary>
        internal void AddMemberMaps(string temp, bool link)
        {
            if (temp == null || temp.Length == 0) { CSharp4 = null; return; }
            if (link) StubComposer.ReadInt16(temp, true);

            CSharp4 = new StubComposer(temp);
        }

        /// <summary>
        /// Reads as true while StartVC is null. Any write, even of true, creates StartVC through
        /// ParseQRegTest.
        /// </summary>
        internal bool Localization
        {
            get { return StartVC == null || StartVC.PauseRequested; }
            set
            {
                ParseQRegTest();
                StartVC.PauseRequested = value;
            }
        }

        /// <summary>
        /// This and the other StartVC flag getters read false while StartVC is null, but writing
        /// any value creates StartVC and sets the flag in it.
        /// </summary>
        internal bool NumParams
        {
            get { return StartVC != null && StartVC.BeforeSelf(TBiff2To4NoteRecord.TheRawUrl); }
            set
            {
                ParseQRegTest();
                StartVC.TestSkipWhile(TBiff2To4NoteRecord.TheRawUrl, value);
            }
        }

        internal bool Passives
        {
            get { return StartVC != null && StartVC.BeforeSelf(TBiff2To4NoteRecord.DebugInstance); }
            set
            {
                ParseQRegTest();
                StartVC.TestSkipWhile(TBiff2To4NoteRecord.DebugInstance, value);
            }
        }

        /// <summary>
        /// True when at least one of the five optional objects exists and reports a positive count.
        /// A null object counts as empty.
        /// </summary>
        internal bool AsyncTerminate()
        {
            return (InternalIpJson != null && InternalIpJson.Bodychassis > 0) ||
                    (Finance != null && Finance.PassedModules > 0) ||
                    (ItemField != null && ItemField.Bodychassis > 0) ||
                    (CurrentLo != null && CurrentLo.PassedModules > 0) ||
                    (BuiltInNumber != null && BuiltInNumber.Bodychassis > 0);
        }

        internal bool Charset
        {
            get { return StartVC != null && StartVC.BeforeSelf(TBiff2To4NoteRecord.TextBrush); }
            set
            {
                ParseQRegTest();
                StartVC.TestSkipWhile(TBiff2To4NoteRecord.TextBrush, value);
            }
        }

        internal bool LChevronToken
        {
            get { return StartVC != null && StartVC.BeforeSelf(TBiff2To4NoteRecord.ContextType); }
            set
            {
                ParseQRegTest();
                StartVC.TestSkipWhile(TBiff2To4NoteRecord.ContextType, value);
            }
        }

        /// <summary>
        /// Falls back to FieldTable.IsAtLineBegin while StartVC is null. Setting it creates
        /// StartVC.
        /// </summary>
        internal FieldTable Quotes
        {
            get
            {
                if (StartVC != null) return StartVC.PreviewLink;
                return FieldTable.IsAtLineBegin;
            }
            set
            {
                ParseQRegTest();
                StartVC.PreviewLink = value;
            }
        }

        /// <summary>
        /// Creates StartVC only if it is missing, so repeated calls keep existing settings.
        /// </summary>
        void ParseQRegTest()
        {
            if (StartVC == null)
                StartVC = new BindResult();
        }

        /// <summary>
        /// ToBufferPool runs before the checked cast, so a negative sheet throws OverflowException
        /// after the timeline has already been passed on.
        /// </summary>
        internal void WithPriority(int sheet, UpdateCommand timeline)
        {
            LoginPrompt.ToBufferPool(timeline);
            LoginPrompt.WidenFrom(checked((uint)sheet));
        }

        internal void OnValidate()
        {
            TargetAlias = null;
        }

        /// <summary>
        /// -1 stands for "no ReadWrite object". Any negative value clears ReadWrite, so setting -5
        /// and reading back gives -1, while setting 0 creates an OrderDto holding 0.
        /// </summary>
        internal int TagCacheData
        {
            get
            {
                if (ReadWrite == null) return -1;
                return ReadWrite.IsRetargetable;
            }
            set
            {
                if (value < 0)
                {
                    ReadWrite = null;
                    return;
                }

                if (ReadWrite == null) ReadWrite = new OrderDto();
                ReadWrite.IsRetargetable = value;
            }
        }

        /// <summary>
        /// false is stored as a null Weight rather than as an object holding false. Only true
        /// allocates a JProperty.
        /// </summary>
        internal bool ResourceLoader
        {
            get
            {
                if (Weight == null) return false;
                return Weight.UserUrl;
            }
            set
            {
                if (!value) { Weight = null; return; }

                if (Weight == null) Weight = new JProperty();
                Weight.UserUrl = value;
            }
        }

        bool _ReqParms;
        internal bool ControlWorkQ
        {
            get { return _ReqParms; }
            set { _ReqParms = value; }
        }

        FlexCel.Core.TFullRecalcOnLoadMode _Indigo;
        internal FlexCel.Core.TFullRecalcOnLoadMode AllPlans
        {
            get
            {
                return _Indigo;
            }
            set { _Indigo = value; }
        }

        /// <summary>
        /// Same pattern as ResourceLoader: false clears EventC, and only true creates a
        /// HardEncoder.
        /// </summary>
        internal bool IsAccepted
        {
            get
            {
                if (EventC == null) return false;
                return EventC.FlowDirection;
            }
            set
            {
                if (!value) { EventC = null; return; }

                if (EventC == null) EventC = new HardEncoder();
                EventC.FlowDirection = value;
            }
        }

        /// <summary>
        /// Reverse of the pattern above: the default is true. Setting true drops LastUsedQueue, and
        /// only false creates a Birthdate to hold it.
        /// </summary>
        internal bool NumericValue
        {
            get
            {
                if (LastUsedQueue == null) return true;
                return LastUsedQueue.Member2;
            }
            set
            {
                if (value) { LastUsedQueue = null; return; }

                if (LastUsedQueue == null) LastUsedQueue = new Birthdate();
                LastUsedQueue.Member2 = value;
            }
        }

        /// <summary>
        /// Passes the index straight through, with no range check, to SWButton or to the shared
        /// Severity.Methodk fallback.
        /// </summary>
        internal FlexCel.Core.TUIColor Permute(int index)
        {
            return (SWButton ?? Severity.Methodk).Evaluate(index);
        }

        /// <summary>
        /// Checks the range here: any index outside 0..55 returns defaultValue before a lookup is
        /// attempted.
        /// </summary>
        internal long SendFile(int index, long defaultValue)
        {
            Severity t = SWButton ?? Severity.Methodk;
            if (index < 0 || index >= 56) { return defaultValue; }

            return t.PrintMagnitude(index);
        }

        /// <summary>
        /// Adds the counts of _ToolToolBar and of whichever of Finance and CurrentLo exist. For
        /// example, counts 3, 2 and null give 5.
        /// </summary>
        internal int WordBoundary4()
        {
            int ret = _ToolToolBar.PassedModules;
            if (Finance != null) ret += Finance.PassedModules;
            if (CurrentLo != null) ret += CurrentLo.PassedModules;
            return ret;
        }

        internal FlexCel.Core.TLabColor TestUpload(int index)
        {
            return (SWButton ?? Severity.Methodk).HandleGrouping(index);
        }

        /// <summary>
        /// Assigns Severity.SerializeInner() first when SWButton is null, so the value is written
        /// into SWButton. After that, the readers above use SWButton instead of the Methodk
        /// fallback.
        /// </summary>
        internal void WriteValues(int index, FlexCel.Core.TUIColor color)
        {
            if (SWButton == null)
                SWButton = Severity.SerializeInner();
            SWButton.NumberCast(index, color);
        }

        internal bool TestMySql10(FlexCel.Core.TUIColor color)
        {
            return (SWButton ?? Severity.Methodk).BeginSession(color);
        }

        /// <summary>
        /// Builds a new EventProps around this instance on every call.
        /// </summary>
        internal FlexCel.Core.EventProps FindPreferred()
        {
            return new FlexCel.Core.EventProps(this);
        }

        /// <summary>
        /// Must run before any PeekMessage whose load state has entries, since that path calls
        /// ItemBox without a null check.
        /// </summary>
        internal void FindWord1()
        {
            _Synchronizer = new BsonReader(_StringA, _ArrivalTime);
        }

        internal void DeclareLocal()
        {
            _Synchronizer = null;
        }
    }
}
