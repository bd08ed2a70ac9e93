/*
 * Provides the lookup tables and small helpers the report engine shares while filling cells.
 * CV_CFL_DATA stands for a format held either as an index in the file or as a format object, and
 * it converts lazily between the two. ETagRequest resolves a format name against a fixed table
 * (ColorsFixture) first and against user formats (ExplainPlan) second. HeaderRequest and
 * BoolLiteral are case-insensitive registries of adapter/command entries and of SQL parameters.
 * LoadData keeps a step function of levels over integer positions. NancyModule parses a formula
 * once with ConfirmOrder and evaluates it repeatedly by rewriting the fields of one reused
 * SimpleList context.
 */
using System;
using System.Data;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region CV_CFL_DATA

	/// <summary>
	/// A format is usable when it has an index (MacroRecorder &gt;= 0) or a format object
	/// (IsEditing); each constructor sets one of the two and leaves the other unset.
	/// </summary>
	internal class CV_CFL_DATA
	{
		internal int MacroRecorder;
		internal TFlxFormat IsEditing;
		internal TFlxApplyFormat DwMajor;
		internal bool CommandDelete;
		internal bool PythonLegacy;

		/// <summary>
		/// Index form: the format object stays null until PerformUp fetches it.
		/// </summary>
		internal CV_CFL_DATA(int TabCount, TFlxApplyFormat MapFunction, bool QnAServices)
		{
			MacroRecorder = TabCount;
			IsEditing = null;
			DwMajor = MapFunction;
			CommandDelete = QnAServices;
			PythonLegacy = false;
		}

		/// <summary>
		/// Object form: the index is -1 until Optionals adds the format to a file.
		/// </summary>
		internal CV_CFL_DATA(TFlxFormat HasOutput, TFlxApplyFormat DialogState, bool EndpointOrder, bool ByKeyword)
		{
			MacroRecorder = -1;
			IsEditing = HasOutput;
			DwMajor = DialogState;
			CommandDelete = EndpointOrder;
			PythonLegacy = ByKeyword;
		}

		/// <summary>
		/// Adds IsEditing to the file only on the first call and caches the index; later calls
		/// return that first index, even when given another ExcelFile.
		/// </summary>
		internal int Optionals(ExcelFile ConnectionPool)
		{
			if (MacroRecorder < 0)
			{
				MacroRecorder = ConnectionPool.AddFormat(IsEditing);
			}
			return MacroRecorder;
		}

		/// <summary>
		/// Fetches the format at MacroRecorder on first use and caches it; later calls return the
		/// cached object whatever file is passed.
		/// </summary>
		internal TFlxFormat PerformUp(ExcelFile Layers)
		{
			if (IsEditing == null)
			{
				IsEditing = Layers.GetFormat(MacroRecorder);
			}
			return IsEditing;
		}

		/// <summary>
		/// False only when neither form is held, as when the index constructor is given a negative
		/// value.
		/// </summary>
		internal bool FindInContext()
		{
			return IsEditing != null || MacroRecorder >= 0;
		}
	}

	#endregion

	#region ColorsFixture


	/// <summary>
	/// Named formats keyed case-insensitively, so "Header" and "HEADER" find the same entry.
	/// </summary>
	internal sealed class ColorsFixture: System.Collections.Generic.Dictionary<string, CV_CFL_DATA>
	{
		#region Creating / Destroying
		public ColorsFixture(): base(StringComparer.OrdinalIgnoreCase)
		{
        }
		#endregion

		#region Methods
		/// <summary>
		/// Unlike TryGetValue, an unknown name raises ErrInvalidFormat; if ThrowException were to
		/// return, the result would be null.
		/// </summary>
		public CV_CFL_DATA CallMethod(string PathAndQuery)
		{
			CV_CFL_DATA Result;
			if (!TryGetValue(PathAndQuery, out Result))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, PathAndQuery);
			}
			return Result;
		}
		#endregion
	}

	#endregion

	#region ExplainPlan
	/// <summary>
	/// User formats by name, case-insensitive; a null value makes ETagRequest.FindImpl raise
	/// ErrUndefinedUserFormat.
	/// </summary>
	internal sealed class ExplainPlan: System.Collections.Generic.Dictionary<string, TFlexCelUserFormat>
	{
		#region Creating / Destroying
		public ExplainPlan(): base(StringComparer.OrdinalIgnoreCase)
		{
        }
		#endregion
	}
	#endregion

	#region ETagRequest

	/// <summary>
	/// Pairs the fixed and user format tables; either may be null and is then skipped.
	/// </summary>
	internal struct ETagRequest
	{
		#region Fields
		public ColorsFixture InheritsFrom;
		public ExplainPlan Chosen;
		#endregion

		#region Creating / Destroying
		public ETagRequest(ColorsFixture TextConvert, ExplainPlan PingWindow)
		{
			InheritsFrom = TextConvert;
			Chosen = PingWindow;
		}
		#endregion

		#region Methods
		/// <summary>
		/// True when the name is in either table, even if its user format value is null.
		/// </summary>
		internal bool SoftWait(string ProgressDialog)
		{
			if (InheritsFrom != null && InheritsFrom.ContainsKey(ProgressDialog)) return true;
			if (Chosen != null && Chosen.ContainsKey(ProgressDialog)) return true;
			return false;
		}

		/// <summary>
		/// The fixed table wins over a user format of the same name. A user format is evaluated
		/// against the file, range and arguments on every call, giving a new object-form
		/// CV_CFL_DATA with ExternalBorders taken from the evaluation. An unknown name raises
		/// ErrInvalidFormat only when the fixed table exists; with no fixed table the method
		/// returns null.
		/// </summary>
		internal CV_CFL_DATA FindImpl(string Member1, ExcelFile DocComment, TXlsCellRange IsLarge, object[] InputCount)
		{
			CV_CFL_DATA Result;
			if (InheritsFrom!=null && InheritsFrom.TryGetValue(Member1, out Result)) return Result;
			TFlexCelUserFormat UF;
			if (Chosen!=null && Chosen.TryGetValue(Member1, out UF))
			{
				if (UF == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, Member1);
				
                TFlxPartialFormat pf = UF.Evaluate(DocComment, IsLarge, InputCount);
				return new CV_CFL_DATA(pf.Format, pf.Apply, pf.ExternalBorders, false);
			}
			if (InheritsFrom != null)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Member1);
			}
			return null;
		}

		/// <summary>
		/// Evaluates each argument expression in order, each into its own fresh Emitter bound to
		/// KeyMaker, so element i of the result is the value of TypeHandle[i]. A null array returns
		/// BusyLock.ExecuteQuery&lt;object&gt;() instead.
		/// </summary>
		internal static object[] IsDuplicate(ExcelFile KeyMaker, int IsUnicodeClass, int RuntimeValue, int CopyFrom, int MyName, TOneCellValue[] TypeHandle)
		{
			if (TypeHandle == null) return BusyLock.ExecuteQuery<object>();
			object[] Result = new object[TypeHandle.Length];
			for (int i = 0; i < TypeHandle.Length; i++)
			{
				Emitter Vs = new Emitter();
				Vs.FileReader = KeyMaker;
				TypeHandle[i].TestBitmap(IsUnicodeClass, RuntimeValue, CopyFrom, MyName, Vs);
				Result[i] = Vs.CopyAborted;
			}

			return Result;
		}

		#endregion
	}
	#endregion

	#region ModuleLoader
	/// <summary>
	/// Values by name, case-insensitive.
	/// </summary>
	internal sealed class ModuleLoader: System.Collections.Generic.Dictionary<string, object>
	{
		#region Creating / Destroying
		public ModuleLoader(): base(StringComparer.OrdinalIgnoreCase)
		{
        }
		#endregion
	}
	#endregion

	#region ViewModel3

	/// <summary>
	/// User functions by name, case-insensitive.
	/// </summary>
	internal sealed class ViewModel3: System.Collections.Generic.Dictionary<string, TFlexCelUserFunction>
	{
		#region Creating / Destroying
		public ViewModel3(): base(StringComparer.OrdinalIgnoreCase)
		{
        }
		#endregion
	}
    #endregion

    #region DotChildA

    /// <summary>
    /// FloatConstant entries by name, case-insensitive.
    /// </summary>
    internal sealed class DotChildA: System.Collections.Generic.Dictionary<string, FloatConstant>
    {
        #region Creating / Destroying
        public DotChildA(): base(StringComparer.OrdinalIgnoreCase)
        {
        }
        #endregion
    }
    #endregion

    #region PersonList
    /// <summary>
    /// Passed unchanged through parsing calls such as ThrowUtil.BinaryRead.
    /// </summary>
    internal class PersonList
    {
        internal int MutableS;
        internal TcpCommand Oldval;

        internal PersonList(int UsingStatement, TcpCommand Virtual)
        {
            MutableS = UsingStatement;
            Oldval = Virtual;
        }
    }

    #endregion

    #region RepeatStyle
    /// <summary>
    /// Each constructor sets one of ResponseCodec or NewCredentials and leaves the other null,
    /// along with the culture and the flag.
    /// </summary>
    internal class RepeatStyle
    {
        internal IDbDataAdapter ResponseCodec;
        internal IDbCommand NewCredentials;
        internal CultureInfo ServerLock;
        internal bool SourceProperty;

        internal RepeatStyle(IDbDataAdapter ScfEnergy, CultureInfo NamingStyle, bool Permissions)
        {
            ResponseCodec = ScfEnergy;
            ServerLock = NamingStyle;
            SourceProperty = Permissions;
        }

        internal RepeatStyle(IDbCommand AutoScroll, CultureInfo FullNameCache, bool LuisAction)
        {
            NewCredentials = AutoScroll;
            ServerLock = FullNameCache;
            SourceProperty = LuisAction;
        }

    }
    #endregion

    #region HeaderRequest
    /// <summary>
    /// Case-insensitive registry of RepeatStyle entries; enumerating it yields only the names.
    /// </summary>
    internal class HeaderRequest: System.Collections.Generic.IEnumerable<string>
    {
        #region Variables

        private readonly System.Collections.Generic.Dictionary<string, RepeatStyle> Minifier;

        #endregion

        #region Public Properties
        /// <summary>
        /// A missing name gives null rather than an exception, unlike the indexer of BoolLiteral.
        /// </summary>
        internal RepeatStyle this[string TraceLog]
        {
            get
            {
                RepeatStyle Result = null;
                if (Minifier.TryGetValue(TraceLog, out Result))
                    return Result;

                return null;
            }
        }


        internal int IsDisabled
        {
            get
            {
                return Minifier.Count;
            }
        }
        #endregion

        #region Creators and Destructors
        internal HeaderRequest()
        {
            Minifier = new System.Collections.Generic.Dictionary<string, RepeatStyle>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        #region Public Methods
        internal void WeakSubscribe()
        {
            Minifier.Clear();
        }

        /// <summary>
        /// Adding a name that already exists, in any letter case, replaces its entry instead of
        /// throwing.
        /// </summary>
        internal void DumpObject(string NonceContext, RepeatStyle DateOfBirth)
        {
            Minifier[NonceContext] = DateOfBirth;
        }
        #endregion

        #region IEnumerable<string> Members

        /// <summary>
        /// Implemented explicitly, so the names are reached through foreach or through a cast to
        /// IEnumerable&lt;string&gt;.
        /// </summary>
        System.Collections.Generic.IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator()
        {
            return Minifier.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Minifier.Keys.GetEnumerator();
        }
        #endregion
    }
    #endregion

    #region BoolLiteral
    /// <summary>
    /// Case-insensitive registry of SQL parameters by name.
    /// </summary>
    internal class BoolLiteral: System.Collections.Generic.IEnumerable<string>
    {

        #region Variables

        private readonly System.Collections.Generic.Dictionary<string, IDbDataParameter> CodeWScopeCode;

        #endregion

        #region Public Properties
        /// <summary>
        /// An unknown name raises ErrSqlParameterNotFound.
        /// </summary>
        internal IDbDataParameter this[string CanInvoke]
        {
            get
            {
                IDbDataParameter Result;
                if (!CodeWScopeCode.TryGetValue(CanInvoke, out Result))
                {
                    FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, CanInvoke);
                }
                return Result;
            }
        }


        internal int MaximumItems
        {
            get
            {
                return CodeWScopeCode.Count;
            }
        }
        #endregion

        #region Creators and Destructors
        internal BoolLiteral()
        {
            CodeWScopeCode = new System.Collections.Generic.Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        #region Public Methods
        internal void AddArgs()
        {
            CodeWScopeCode.Clear();
        }

        /// <summary>
        /// A parameter of the same name, in any letter case, is replaced.
        /// </summary>
        internal void UnaryOperator(string SearchTerm, IDbDataParameter SmtpPassword)
        {
            CodeWScopeCode[SearchTerm] = SmtpPassword;
        }
        #endregion

        #region IEnumerable<string> Members

        public System.Collections.Generic.IEnumerator<string> GetEnumerator()
        {
            return CodeWScopeCode.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return CodeWScopeCode.Keys.GetEnumerator();
        }
        #endregion
    }

    #endregion

    #region LoadData

    /// <summary>
    /// Step function over integer positions: each key starts a run at the level given by its value,
    /// lasting until the next key, and positions before the first key count as 0. The constructor
    /// places a level-0 breakpoint at TotalSize.
    /// </summary>
    internal class LoadData
    {
        #region Variblaes
        private readonly System.Collections.Generic.SortedList<int, int> AtomCodecs;
        #endregion

        #region Creators and Destructors
        public LoadData(int TotalSize)
        {
            AtomCodecs = new System.Collections.Generic.SortedList<int, int>();
            AtomCodecs.Add(TotalSize, 0);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds NSDiag to every position from RankCodeKey to IsRetargetable inclusive. Tracing from
        /// new LoadData(10), which holds {10:0}, SetMember(2, 5, 3) gives {2:3, 6:0, 10:0}.
        /// SetMember(4, 7, 1) then adds key 8 at the level of the run it splits (0) and key 4 at
        /// the level before it (3), and raises keys 4 and 6, giving {2:3, 4:4, 6:1, 8:0, 10:0}.
        /// </summary>
        public void SetMember(int RankCodeKey, int IsRetargetable, int NSDiag)
        {
            // A zero change adds no breakpoints.
            if (NSDiag == 0)
                return;

            int Size;

            //First we make sure the range is accounted properly.

            if (!AtomCodecs.ContainsKey(IsRetargetable + 1))
            {
                AtomCodecs.Add(IsRetargetable + 1, 0);

                int i = AtomCodecs.IndexOfKey(IsRetargetable + 1);
                if (i > 0)
                {
                    AtomCodecs[IsRetargetable + 1] = AtomCodecs.Values[i - 1];
                }
            }

            Size = 0;
            // Likewise, a new breakpoint at the start copies the level just before it, or stays 0
            // when it becomes the first key.
            if (!AtomCodecs.TryGetValue(RankCodeKey, out Size))
            {
                AtomCodecs[RankCodeKey] = 0;

                int Idx = AtomCodecs.IndexOfKey(RankCodeKey);
                if (Idx > 0)
                {
                    AtomCodecs[RankCodeKey] = AtomCodecs.Values[Idx - 1];
                }
            }

            AtomCodecs[RankCodeKey] += NSDiag;
            // Keys are sorted, so the walk stops at the first key past the range end; the end + 1
            // breakpoint ensures that key exists.
            for (int J = AtomCodecs.IndexOfKey(RankCodeKey) + 1; J < AtomCodecs.Count; J++)
            {
                if (AtomCodecs.Keys[J] > IsRetargetable)
                    break;

                AtomCodecs[AtomCodecs.Keys[J]] += NSDiag;
            }
        }

        /// <summary>
        /// Returns the highest level among runs starting at or before IsLeaf, not just the level at
        /// IsLeaf. With the traced list, DoFindOne(7) is 4 and DoFindOne(1) is 0.
        /// </summary>
        public int DoFindOne(int IsLeaf)
        {
            if (AtomCodecs.Count == 0) return 0;
            if (AtomCodecs.Keys[0] > IsLeaf) return 0;
            int MaxLevel = AtomCodecs.Values[0];
            for (int i = 1; i < AtomCodecs.Count; i++)
            {
                if (AtomCodecs.Values[i] > MaxLevel && AtomCodecs.Keys[i] <= IsLeaf)
                    MaxLevel = AtomCodecs.Values[i];
            }
            return MaxLevel;
        }

        /// <summary>
        /// Key and value by sorted index, from 0 to DoubleValue - 1; other indexes throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetObject(int PrevSibling)
        {
            return AtomCodecs.Keys[PrevSibling];
        }

        public int GetAclImpl(int WriterList)
        {
            return AtomCodecs.Values[WriterList];
        }

        public int DoubleValue
        {
            get
            {
                return AtomCodecs.Count;
            }
        }
        #endregion
    }
    #endregion

    #region NancyModule
    
    /// <summary>
    /// A formula parsed once and evaluated many times against one reused SimpleList context whose
    /// position fields are overwritten before each evaluation, so all calls on an instance share
    /// that context.
    /// </summary>
    internal class NancyModule
    {
        #region Variables
        private readonly BsonTypeMapper TwoFactor;
        private readonly SimpleList CurrentTarget;
        #endregion

        #region Creators and Destructors
        internal NancyModule(string AddDupTask, ExcelFile BirthMonth, PreludeScript AreaName, FlexCelReport CurrentStepIn, PersonList RootUsingScope)
        {
            // Text lacking the start-formula token gets it prepended; a null text is passed on as
            // null.
            if (AddDupTask != null && !AddDupTask.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
            {
                AddDupTask = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + AddDupTask;
            }

            // The parser works on the file's active sheet, and the evaluation context starts there
            // with all positions at zero.
            ConfirmOrder sFp = new ConfirmOrder(BirthMonth, AddDupTask, AreaName, CurrentStepIn, RootUsingScope);
            CurrentTarget = new SimpleList(BirthMonth, BirthMonth.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			CurrentTarget.SwitchRootPart = true;

            sFp.OnInvertCase();
            TwoFactor = sFp.ParseBuffer();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Evaluates the formula as a condition. A bool result is returned as is, while error
        /// values, any double (even a nonzero one such as 1) and null give false. Anything else
        /// goes through Convert.ToBoolean with the current culture, so the string "True" gives true
        /// and a non-boolean string throws FormatException.
        /// </summary>
        internal bool GetModuleKind(int ByStream, int IsInDesignTool, int HasOverloads, int AppInfo, OAuthReporting LastWarning, int CountChanged)
        {

            CurrentTarget.DocumentLine = ByStream;
            CurrentTarget.AlreadyUsed = IsInDesignTool;
            CurrentTarget.FlagStatic = HasOverloads;
            CurrentTarget.Location = AppInfo;
            CurrentTarget.MaxLength = LastWarning;
            CurrentTarget.Static = CountChanged;

            bool Result;
			object value = TwoFactor.WithTypeName(CurrentTarget, new ModelDto3(), new Migration());
            if (FlxUtils.IsValType<bool>(value, out Result)) return Result;
            if (value is TFlxFormulaErrorValue || value is double || value == null) return false;
            return Convert.ToBoolean(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Same context setup as GetModuleKind, but returns the raw formula value without
        /// converting it.
        /// </summary>
        [return: Alias("TFormulaValue")]
        internal object IsTask(int PaddingBottom, int FindNews, int BinaryValue, int LockStatement, OAuthReporting NumberScanned, int DesiredValue)
        {
            CurrentTarget.DocumentLine = PaddingBottom;
            CurrentTarget.AlreadyUsed = FindNews;
            CurrentTarget.FlagStatic = BinaryValue;
            CurrentTarget.Location = LockStatement;
            CurrentTarget.Static = DesiredValue;
            CurrentTarget.MaxLength = NumberScanned;

            return (TwoFactor.WithTypeName(CurrentTarget, new ModelDto3(), new Migration()));
        }


		/// <summary>
		/// Walks the parsed tokens for tags that ConfirmOrder wrapped in TFormatDictionaries and
		/// returns the first whose TOneCellValue has a DataSet item at any index, or null if there
		/// is none. The walk position is saved first and restored in the finally block, so an early
		/// return or an exception still leaves the formula's position as it was.
		/// </summary>
		internal TOneCellValue AccessibleRule()
		{
			int MaxArrayActive = TwoFactor.ParseOptions();

			try
			{
				TwoFactor.Macroexpand();
				// The loop takes one token per SetArguments call until SplitAfter reports true.
				while (!TwoFactor.SplitAfter())
				{
					object rc = TwoFactor.SetArguments();

					TFormatDictionaries e = rc as TFormatDictionaries;
					if (e != null)
					{
						TOneCellValue v = e.OnLoaded();
						for (int j = 0; j < v.Network; j++)
						{
							if (v[j].DoAddTask == TValueType.DataSet) return v;
						}
					}
				}
			}
			finally 
			{
				TwoFactor.WithOptions(MaxArrayActive);
			}

			return null;
		} 
		#endregion
	}
	#endregion
}
