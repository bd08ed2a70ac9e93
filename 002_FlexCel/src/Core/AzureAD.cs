/*
 * Builds the token list for a formula while the base parser walks its text. Each handler wraps a
 * parsed item in a token and passes it to Feature, which calls GetLocations and then appends
 * through RenderScripts. RenderScripts also records in LiteralDate the position of the last token
 * whose operand class may later be changed. CtorFull uses that position to set the token's class
 * bits (reference, value or array) to what the caller needs. OnPostHalt creates History, runs the
 * parse, keeps the result from AddHint, and drops History again.
 */
using System;

namespace FlexCel.Core
{
    internal class AzureAD : MiniNode
    {
        #region Fields

        /// <summary>
        /// The original formula text
        /// </summary>
        private string VALUETYPE;


		/// <summary>
		/// When true, ReplaceSelect throws instead of emitting an error token.
		/// </summary>
		private bool MessageNumber;

        /// <summary>
        /// Exists only while OnPostHalt runs; it is null before and after.
        /// </summary>
        protected MvxSingleton History;
        protected NancyModule DockBarBottom;
		/// <summary>
		/// Index of the last class-adjustable token in History; -1 means none yet, and CtorFull
		/// then throws ErrUnexpectedChar.
		/// </summary>
		private int LiteralDate;

        /// <summary>
        /// When true, cell and area references go through the FindEntity and GetAllLayouts paths,
        /// using Narrowing as the name passed to CreateBrowser.
        /// </summary>
        private bool LocalVariables;
        /// <summary>
        /// When true, non-absolute reference parts are stored minus the RegisterCache offsets.
        /// </summary>
        private bool ShowArguments;
        private string Narrowing;


		/// <summary>
		/// Set by ReplaceSelect; ReadOnlyProxy reports it.
		/// </summary>
		private bool Factory;

        private Creator Transform;

        /// <summary>
        /// Optional sink set by InitOngoing; GetCompiler records an entry in it when present.
        /// </summary>
        private PosConverter DetailColumn;

        #endregion

        #region Constructors

        public AzureAD(ExcelFile workbook, 	int currentRecord, 	bool isConstrained, string originalFormulaText, bool ignoreErrors)
            : base(workbook, isConstrained, originalFormulaText, TFmReturnType.Value, false, currentRecord)
		{
			this.VALUETYPE = originalFormulaText;
            this.MessageNumber = ignoreErrors;
            if (workbook != null) Transform = workbook.AnIEnumerable;
		}

        public AzureAD(
            ExcelFile workbook,
            int currentRecord,
            bool isConstrained,
            string originalFormulaText,
            bool ignoreErrors,
            bool ignoreDefinedNames)
            : this(workbook, currentRecord, isConstrained, originalFormulaText, ignoreErrors)
        {
            this.ShowArguments = ignoreDefinedNames;
        }

        /// <summary>
        /// Here ShowArguments comes from the preserveCase argument, and BulkIndex takes
        /// convertMacros.
        /// </summary>
        public AzureAD(
            ExcelFile workbook,
            int currentRecord,
            bool isConstrained,
            string originalFormulaText,
            bool ignoreErrors,
            bool preserveCase,
            bool ignoreExternalRefs,
            string removedText,
            TFmReturnType returnType,
            bool convertMacros)
            : base(workbook, isConstrained, originalFormulaText, returnType, false, currentRecord)
        {
            this.VALUETYPE = originalFormulaText;
            this.MessageNumber = ignoreErrors;
            this.LocalVariables = ignoreExternalRefs;
            this.Narrowing = removedText;
            this.BulkIndex = convertMacros;
            this.ShowArguments = preserveCase;

            if (workbook != null) Transform = workbook.AnIEnumerable;
        }
        #endregion

        #region Public Methods
		/// <summary>
		/// Sets the row and column bases that GetMembers and ClearWith subtract from relative
		/// coordinates.
		/// </summary>
		public void RegisterCache(int ExpectedCursor, int EventWhat)
		{
			ErrorShown = ExpectedCursor;
			DwHighDateTime = EventWhat;
		}
		#endregion

		#region Virtual Methods
		private void ReplaceSelect(FlxErr Message, int StorageProperty)
		{
			Factory = true; //no need to parse the rest.
			if (MessageNumber)
			{
				FlxMessages.ThrowException(Message, VALUETYPE);
				return;
			}
			Feature(new NoWritersMatch(StorageProperty, XshdElement.MinimumValue));
		}

        /// <summary>
        /// An absolute part gets no offset; e.g. with base 5, a relative 12 is stored as 7.
        /// </summary>
        private int GetMembers(bool EmitLoadDynamic)
        {
            return EmitLoadDynamic ? 0 : ErrorShown;
        }

        private int ClearWith(bool IncludeAssociates)
        {
            return IncludeAssociates ? 0 : DwHighDateTime;
        }

        /// <summary>
        /// Turns on PtMaxTrackSize, which Remember, CreateBrowser and TryGetViewData receive, and
        /// attaches the collector.
        /// </summary>
        internal void InitOngoing(PosConverter Deletions)
		{
			PtMaxTrackSize = true;
			Locals = false;
            DetailColumn = Deletions;
		}

		/// <summary>
		/// Sets PointerType, so EscapesSpaces takes its first branch.
		/// </summary>
		internal void RemoveTarget()
		{
			PointerType = true;
		}

	    internal void ModifyWith()
	    {
	        DwBuild = true;
	    }

	    internal void IsUTF8()
	    {
            EndFinally = true;
	    }

	    private XshdElement TestIncInt()
		{
			return (XshdElement)History[LiteralDate].InKeyword;
		}

    	/// <summary>
    	/// Bits 0x60 hold the operand class. Tokens with neither bit set are stored back unchanged.
    	/// Otherwise both bits are cleared and the class for the mode is set; e.g. 0x41 forced to
    	/// Ref becomes (0x41 &amp; 0x9F) | 0x20 = 0x21.
    	/// </summary>
    	private void GetTextArea(XshdElement Eng, TFmReturnType NewReturnMode)
    	{
    		if (Eng == XshdElement.JsPersistent) return;

    		byte bEng = (byte)Eng;

    		if ((bEng & 0x60) != 0) //Any value?
    		{
    			switch (NewReturnMode)
    			{
    				case TFmReturnType.Ref:
    					bEng = (byte) ((bEng & 0x9F) | 0x20);
    					break;
    				case TFmReturnType.Value:
    					bEng = (byte) ((bEng & 0x9F) | 0x40);
    					break;
    				case TFmReturnType.Array:
    					bEng = (byte) (bEng | 0x60);
    					break;
    			}
    		}

    		History[LiteralDate] = History[LiteralDate].CloseTarget((XshdElement)bEng, Transform);
    	}

    	/// <summary>
    	/// JsPersistent and three listed tokens count as Ref. Then class bits 0x20 give Ref and
    	/// 0x60 give Array, overriding that; anything else stays as set.
    	/// </summary>
    	private static TFmReturnType ErrorInImport(XshdElement Tk)
    	{
    		if (Tk == XshdElement.JsPersistent) return TFmReturnType.Ref;

    		TFmReturnType Rk = TFmReturnType.Value;
    		if (Tk == XshdElement.GetHttpContext || Tk == XshdElement.SharedCache || Tk == XshdElement.Condition) Rk = TFmReturnType.Ref;
			byte bTk = (byte) ((byte) Tk & 0x60);
            if (bTk == 0x20) Rk = TFmReturnType.Ref;
            else if (bTk == 0x60) Rk = TFmReturnType.Array;

    		return Rk;
    	}

    	/// <summary>
    	/// With Think.TimerHandle set and AllowContinue above zero, a wanted Ref turns only a value
    	/// token into array, while a wanted value forces array. A wanted value otherwise leaves
    	/// array tokens alone when KnowsSharedStrings, and forces value in every other case. A
    	/// wanted array always forces array.
    	/// </summary>
    	protected override void CtorFull(TFmReturnType Desired, TableExecutor Think, bool KnowsSharedStrings)
    	{
			if (LiteralDate < 0) 
			{ 
				char c = ' ';
				if (this.Update - 1 >=0 && this.Update - 1 < this.VALUETYPE.Length) c = this.VALUETYPE[this.Update - 1];
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, this.Update, this.VALUETYPE);
			}
			XshdElement tk = TestIncInt();
    		TFmReturnType tkRet = ErrorInImport(tk);

    		switch(Desired)
    		{
				case TFmReturnType.Ref:
    				if (Think.TimerHandle && Think.AllowContinue > 0 && tkRet == TFmReturnType.Value) GetTextArea(tk, TFmReturnType.Array);
    				break;

				case TFmReturnType.Value:
    				if (Think.TimerHandle && Think.AllowContinue > 0)
    				{
    					GetTextArea(tk, TFmReturnType.Array);
    					return;
    				}
					else if (KnowsSharedStrings && tkRet == TFmReturnType.Array) break;
    				GetTextArea(tk, TFmReturnType.Value);
    					
					break;

				case TFmReturnType.Array:
    				GetTextArea(tk, TFmReturnType.Array);
    				break;
			}
    	}

    	/// <summary>
    	/// True only when a last adjustable token exists and reads as reference-class.
    	/// </summary>
    	protected override bool BehaviorFor()
    	{
			if (LiteralDate < 0) return false;
    		return (ErrorInImport(TestIncInt()) == TFmReturnType.Ref);
    	}

        protected override void TestNotEquals(int CreateKeybindings)
        {
            Feature(new ListDependency(CreateKeybindings));
        }

        /// <summary>
        /// Whole numbers from 0 to 65535 take the integer token; e.g. 3 does, while 3.5 or 70000
        /// become a SomethingC token.
        /// </summary>
        protected override void DoAutoArchive(double DueIn)
        {
            if (DueIn >= ushort.MinValue && DueIn <= ushort.MaxValue
                && (ushort)DueIn == DueIn)
            {
                TestNotEquals((ushort)DueIn);
                return;
            }
            Feature(new SomethingC(DueIn));
        }

        protected override void GetExtent1(string StickyJoins)
        {
            // The length check flag is on only outside recovery mode and when
            // ErrorOnFormulaConstantTooLong is set in ErrorActions.
            Feature(new PatternHelper(StickyJoins, VALUETYPE, !SendingBytes.RecoveryMode && (SendingBytes.ErrorActions & TExcelFileErrorActions.ErrorOnFormulaConstantTooLong) != 0));
        }

        protected override void GetMeanColor(bool Id)
        {
            Feature(new StartCore(Id));
        }

        protected override void ParseFloat(TFlxFormulaErrorValue ErrorValue)
        {
            Feature(new CodeAction(ErrorValue));
        }

        /// <summary>
        /// Both branches pass the index plus one, as WriteMeta does.
        /// </summary>
        protected override void EscapesSpaces(int NameInDocument)
		{
			if (PointerType)
			{
				int RazSI = SendingBytes.UnsetPrimary(65535);
				WriteMeta(RazSI, NameInDocument);
				return;
			}
			Feature(new SimpleMessage(SaveFileAs(XshdElement.MessageView, TFmReturnType.Ref), NameInDocument + 1));
		}
    	
    	protected override void WriteMeta(int SI, int WorkBook)
		{
			Feature(new OAuthPrincipal(SaveFileAs(XshdElement.DetailKey, TFmReturnType.Ref), SI, WorkBook + 1));
		}

		/// <summary>
		/// A book that Remember cannot resolve throws ErrInvalidRef2 quoting book and sheet. When
		/// ByFirstRecord is set, the sheet is looked up at StrToBreak + 1 by AddRectangle, with
		/// TryGetViewData as a second try when PtMaxTrackSize is set. Otherwise ParseInt32 looks it
		/// up in the book.
		/// </summary>
		protected override void IsEndToken(string MeasKey, string Sheet)
		{
			bool ByFirstRecord; 
			int StrToBreak;
			int WF2 = SendingBytes.Remember(MeasKey,false, PtMaxTrackSize, DwBuild, EndFinally, true, out ByFirstRecord, out StrToBreak);

			if (WF2 < 0) {FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, MeasKey + AddHorzJoin(TFormulaToken.fmExternalRef) + Sheet); return;}

			int WS = -1;
			if (ByFirstRecord) {WS = AddRectangle(Sheet, StrToBreak + 1, true); if (PtMaxTrackSize && WS <0) WS = SendingBytes.TryGetViewData(Sheet, StrToBreak + 1, 12);}
			else WS = SendingBytes.ParseInt32(WF2, Sheet);

			if (WS <0) {FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, MeasKey + AddHorzJoin(TFormulaToken.fmExternalRef) + Sheet);}

			WriteMeta(WF2, WS);
		}

        /// <summary>
        /// The relative form is used only when ShowArguments is set and not both row and column are
        /// absolute; e.g. base row 5 turns a relative 12 into 7.
        /// </summary>
        protected override void EmitAddressOf(int BlockOffset, int AddressTaken, bool StillRunning, bool IsCasting)
        {
            if (LocalVariables)
            {
                FindEntity(Narrowing, BlockOffset, AddressTaken, StillRunning, IsCasting);
            }
            else if (ShowArguments && !DropsDatabase(StillRunning, IsCasting))
            {
                Feature(new ScreenBlendOp(SaveFileAs(XshdElement.Alignment2, TFmReturnType.Ref), BlockOffset - GetMembers(StillRunning), AddressTaken - ClearWith(IsCasting), StillRunning, IsCasting, NamedEnum.CaretPosition));
            }
            else
            {
                Feature(new FieldMapper(SaveFileAs(XshdElement.OfType, TFmReturnType.Ref), BlockOffset, AddressTaken, StillRunning, IsCasting));
            }

        }

        private bool DropsDatabase(bool Stream, bool Contents)
        {
            return (Stream && Contents);
        }

        private bool NullableCasts(bool BySlider, bool InSvm, bool TrackData, bool IndentIdentity)
        {
            return (BySlider && InSvm && TrackData && IndentIdentity);
        }

		/// <summary>
		/// The relative form needs ShowArguments and at least one of the four absolute flags clear.
		/// Each coordinate is offset by the function paired with its own flag.
		/// </summary>
		protected override void CSharpName(int BorderColor1, int BorderColor9, int BorderColor4, int BorderColor7, bool BorderColor2, bool BorderColor5, bool BorderColor8, bool BorderColor3)
		{
			if (LocalVariables)
			{
				GetAllLayouts(Narrowing, BorderColor1, BorderColor9, BorderColor4, BorderColor7, BorderColor2, BorderColor5, BorderColor8, BorderColor3);
			}
            else if (ShowArguments && !NullableCasts(BorderColor2, BorderColor8, BorderColor5, BorderColor3))
            {
                Feature(new MvxStorePage(SaveFileAs(XshdElement.Sources, TFmReturnType.Ref), BorderColor1 - GetMembers(BorderColor2), BorderColor4 - ClearWith(BorderColor8),
                    BorderColor2, BorderColor8, BorderColor9 - GetMembers(BorderColor5), BorderColor7 - ClearWith(BorderColor3), BorderColor5, BorderColor3, NamedEnum.CaretPosition));
            }
			else
			{
                Feature(new Symbol(SaveFileAs(XshdElement.OrderUpdated, TFmReturnType.Ref), BorderColor1,
                    BorderColor4, BorderColor2, BorderColor8, BorderColor9, BorderColor7, BorderColor5, BorderColor3));
			}
		}

		/// <summary>
		/// Both branches resolve the name through CreateBrowser with the three flags; only
		/// ShowArguments decides between relative offsets and raw coordinates.
		/// </summary>
		protected override void FindEntity(string LinkedDocument, int EmitNewKeyWord, int LeakedWaves, bool PropertyTypes, bool MustSearch)
		{
            if (ShowArguments)
            {
                Feature(new InputKind(SaveFileAs(XshdElement.VimBuffer, TFmReturnType.Ref), SendingBytes.CreateBrowser(LinkedDocument, PtMaxTrackSize, DwBuild, EndFinally), EmitNewKeyWord - GetMembers(PropertyTypes), LeakedWaves - ClearWith(MustSearch), PropertyTypes, MustSearch, NamedEnum.CaretPosition));
            }
            else
            {
                Feature(new CV_CFL_FPKG(SaveFileAs(XshdElement.VimBuffer, TFmReturnType.Ref), SendingBytes.CreateBrowser(LinkedDocument, PtMaxTrackSize, DwBuild, EndFinally), EmitNewKeyWord, LeakedWaves, PropertyTypes, MustSearch));
            }
		}		

		protected override void StartListener(string CheckAuthorEx)
		{
			Feature(new CV_CFL_FPKG(SaveFileAs(XshdElement.IsDistinct, TFmReturnType.Ref), SendingBytes.CreateBrowser(CheckAuthorEx, PtMaxTrackSize, DwBuild, EndFinally), 0, 0, false, false));
		}

		/// <summary>
		/// With LocalVariables set, this becomes a named reference with an empty name and zero
		/// coordinates.
		/// </summary>
		protected override void Dominates()
		{
			if (LocalVariables) StartListener("");
			else Feature(new FieldMapper(SaveFileAs(XshdElement.JobtypeField, TFmReturnType.Ref), 0, 0, false, false));
		}

		protected override void GetAllLayouts(string LineHint, int LineAt, int LineCount, int Complex, int Specialized, bool FieldWidth, bool ContentRanges, bool NeedsToFail, bool CheckCancel)
		{
            if (ShowArguments)
            {
                Feature(new CreatePrepared(SaveFileAs(XshdElement.ImplAttributes, TFmReturnType.Ref), SendingBytes.CreateBrowser(LineHint, PtMaxTrackSize, DwBuild, EndFinally), LineAt - GetMembers(FieldWidth), Complex - ClearWith(NeedsToFail), FieldWidth, NeedsToFail, LineCount - GetMembers(ContentRanges), Specialized - ClearWith(CheckCancel), ContentRanges, CheckCancel, NamedEnum.CaretPosition));
            }

            else
            {
                Feature(new HeightTreeNode(SaveFileAs(XshdElement.ImplAttributes, TFmReturnType.Ref), SendingBytes.CreateBrowser(LineHint, PtMaxTrackSize, DwBuild, EndFinally), LineAt, Complex, FieldWidth, NeedsToFail, LineCount, Specialized, ContentRanges, CheckCancel));
            }
		}

		/// <summary>
		/// Only when InitOngoing has attached a collector is the new token recorded with the
		/// current positions.
		/// </summary>
		protected override void GetCompiler(int Error, string OrderMessages, string SqlUrl)
		{
			FakeViewModel a = new FakeViewModel(SendingBytes, Error, OrderMessages, SqlUrl, Modules, Update, PtMaxTrackSize);
			Feature(a);	
			if (DetailColumn != null) DetailColumn.Add(new Languages(a, Underline, ErrorShown, DwHighDateTime, SqlUrl));
		}

		/// <summary>
		/// Appends without going through Feature, so GetLocations is not called for this token.
		/// </summary>
		protected override void HasKeys(byte AtKeywordEx, CustomPolicy ForActualType)
		{
			RenderScripts(Transform.CreateApp(ForActualType, AtKeywordEx, false));
		}

		protected override void AddNewLayer()
		{
			Feature(GetHelper.Upgrade);
		}

    	/// <summary>
    	/// Only three subcodes are accepted; any other goes to the error path.
    	/// </summary>
    	protected override void TestMapField(byte atSubeng)
    	{
    		switch ((XshdElement) atSubeng)
    		{
				case XshdElement.SharedCache: 
					Feature(TagReader.FakeDnsIpsEnv);
					break;
				case XshdElement.Condition:
					Feature(NodeEvent.NextInSEL);
					break;
				case XshdElement.GetHttpContext:
					Feature(FunctionNode.InChar);
					break;
     			default:
    				ReplaceSelect(FlxErr.ErrFormulaInvalid, 2);
    				break;
    		}
    	}

    protected override void ParameterDesc(TOperator Op)
		{
			// BatchAsync returning NoWritersMatch marks an unsupported operator.
			AccessDialect ta = MvxSingleton.BatchAsync(Op);
			if (ta is NoWritersMatch) {ReplaceSelect(FlxErr.ErrFormulaInvalid, 2); return;}
            Feature(ta);
        }

    protected override void Start1()
		{
			Feature(EventCall.Confirmed);
		}

		protected override void MarkErrorLines(object[,] FirstOutputDir)
		{
			Feature(new MethodProps(SaveFileAs(XshdElement.WordStart, TFmReturnType.Array), FirstOutputDir));
		}

		/// <summary>
		/// The NodeFactory form is used when InExpression differs from HttpStatusCode or EndsWith
		/// is set; otherwise Func.
		/// </summary>
		protected override void OnTokenChanged(RedVal CV, byte FunctionIndex)
		{
			XshdElement Tk;
			if (CV.InExpression != CV.HttpStatusCode || CV.EndsWith)
				Tk = SaveFileAs(XshdElement.NodeFactory, CV.ServerInstance);
			else 
				Tk = SaveFileAs(XshdElement.Func, CV.ServerInstance);

			AccessDialect me = MvxSingleton.GetProperty(Tk, CV, FunctionIndex, Transform);
			Feature(me);
		}

    	protected void Feature(AccessDialect NewToken)
    	{
    		GetLocations();
    		RenderScripts(NewToken);
    	}

        /// <summary>
        /// Argument and LessOrEqual tokens do not move LiteralDate, so a later class fix-up still
        /// targets the operand before them.
        /// </summary>
        private void RenderScripts(AccessDialect newToken)
    	{
			if (newToken.OnceProp != XshdElement.Argument && newToken.OnceProp != XshdElement.LessOrEqual)
                LiteralDate = History.SubProp;
            History.NotifyHit(newToken);
    	}
    	
		protected override RedVal TestFinalize(string ForPage)
        {
			return LeafVarString.ContentsEqual(ForPage);
		}
        #endregion
		/// <summary>
		/// Ref leaves the code unchanged, Array adds 0x40, and any other mode adds 0x20; e.g. base
		/// 0x05 with Array gives 0x45.
		/// </summary>
		public static XshdElement SaveFileAs(XshdElement Tk, TFmReturnType Rk)
		{
    		if (Rk == TFmReturnType.Ref) return Tk;
    		if (Rk == TFmReturnType.Array) return (XshdElement) ((int) Tk + 0x40);
    		return (XshdElement) ((int) Tk + 0x20);
		}

		/// <summary>
		/// Resets the error flag and the token position before parsing. History is set to null in
		/// finally, even when the parse throws, so only the AddHint result survives.
		/// </summary>
		public virtual void OnPostHalt()
		{
			LiteralDate = -1;
			Factory = false;
			History = new MvxSingleton();
			try
			{
				TestBsonSymbol();
                DockBarBottom = History.AddHint();
			    DockBarBottom.Filenames = this.VALUETYPE.Length;
			}
			finally
			{
				History = null;
			}
		}

        /// <summary>
        /// Returns the AddHint result of the last OnPostHalt that finished; null before the first
        /// one.
        /// </summary>
        public NancyModule RouteCache()
        {
            return DockBarBottom;
        }
        #region Properties
        public bool ReadOnlyProxy
        {
            get
            {
                return Factory;
            }
        }
        #endregion
    }
}
