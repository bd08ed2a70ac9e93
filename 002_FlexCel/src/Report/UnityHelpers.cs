/*
 * Maintains the band tree a report is built from. SourceFile is a node with a parent, a HasNext
 * link, children, a data reader and two cell ranges. It records row and column changes in its
 * parent, pushes reader state and flags down to its children, orders nodes by range and disposes a
 * subtree unless a clone count holds it. GridFileInfo prepares a filtered or distinct data table
 * and creates readers, HsvColor turns a relation into master-detail links, and BaseDto indexes
 * nodes by number. CallsiteInfo preprocesses an included template once and builds a new workbook
 * from it on each Run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Report
{
	#region Helper classes

	internal class SourceFile : IComparable, DisposeHandler, IDisposable
	{
	
		WrappingReader InDoubleQuote; //this is internally initialized to null

		internal int Uncommitted=0; //since it is possible to clone. We just increment this flag before clonning, so we won't actually destroy the SubReport in the new clone.

		[RequestResult]
		SourceFile SourceBundle = null;

		[RequestResult]
		SourceFile Rethrow = null;

		ListOfIds VisibleObjects;

		/// <summary>
		/// RunningSince. The constructor widens it to whole rows or columns for some band kinds,
		/// while MongoDefault keeps the range as given.
		/// </summary>
		TXlsCellRange InheritDemand;
		TXlsCellRange MongoDefault;
		BenchEngine MethodCount=0;

		String Inflight = null;
		string Director = null;

		bool Undispatched = false;

		internal UInt32Enum[] CaretDisplay;

		internal StackFieldExpr IsFolder;

		/// <summary>
		/// True if the band or subReport has been updated at least once.
		/// </summary>
		internal bool WasIdle; //this is internally initialized to false;

		/// <summary>
		/// Always increses
		/// </summary>
		internal int MaxFileAge=0;

		/// <summary>
		/// Increases and decreases as we go up and down in the report
		/// </summary>
		internal int Unused=0;
		internal int LoopSym=0;
		internal int Scanners = 0;

		/// <summary>
		/// This is the maximum range reached when overflowing a block.
		/// </summary>
		internal ComplexEntity TypeRole = null;
		/// <summary>
		/// This is the maximum range reached when overflowing after a block.
		/// </summary>
		internal ComplexEntity RequiredIn20 = null;


		internal bool Selected = false; 

		internal int MonoPowered;

		/// <summary>
		/// Both ranges are clones, so later edits to KeyNonceStore don't move this node. With
		/// UpdateUrl set, InnerIndent and Master bands span rows 1 to Max_Rows+1, and Getter and
		/// Markup bands span columns 1 to Max_Columns+1, in RunningSince only. A null range leaves
		/// both ranges null.
		/// </summary>
		internal SourceFile(WrappingReader OpenId, SourceFile FeatureArgs, 
			SourceFile Journal, TXlsCellRange KeyNonceStore, String CommitStamp, BenchEngine CodeValue2,  bool Library,  String IsAddOn, bool UpdateUrl)
		{
			InDoubleQuote = OpenId;
			SourceBundle = FeatureArgs;
			Rethrow = Journal;
			VisibleObjects = new ListOfIds();
			MethodCount = CodeValue2;
			Inflight = CommitStamp;
			Director = IsAddOn;
			Undispatched = Library;
          
            if (KeyNonceStore != null)
            {
                InheritDemand = (TXlsCellRange)KeyNonceStore.Clone();
                MongoDefault = (TXlsCellRange)KeyNonceStore.Clone();
                if (UpdateUrl)
                {
                    // LinkedId already returns CodeValue2 here, because MethodCount was assigned
                    // above.
                    if (LinkedId == BenchEngine.InnerIndent || LinkedId == BenchEngine.Master)
                    {
                        InheritDemand.Top = 1;
                        InheritDemand.Bottom = FlxConsts.Max_Rows + 1;
                    }

                    if (LinkedId == BenchEngine.Getter || LinkedId == BenchEngine.Markup)
                    {
                        InheritDemand.Left = 1;
                        InheritDemand.Right = FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                MongoDefault = null;
                InheritDemand = null;
            }
        }

		/// <summary>
		/// AppGuid serves as both the parent and the HasNext node.
		/// </summary>
		internal SourceFile(WrappingReader IsTableEntity, SourceFile AppGuid, TXlsCellRange HasParams, String SyncingFolder, BenchEngine VerifyMD5, bool AnimalProperty, String EffectiveName, bool InputFile): this(IsTableEntity, AppGuid, AppGuid, HasParams, SyncingFolder, VerifyMD5, AnimalProperty, EffectiveName, InputFile)
		{}

		internal WrappingReader MarkerType
		{
			get{return InDoubleQuote;}
			set{InDoubleQuote = value;}
		}

		internal int AutoCreate
		{
			get 
			{
                // With no reader attached the count is 1.
                if (MarkerType == null) return 1;
                return MarkerType.PaintBrushes;
			}
		}

        /// <summary>
        /// Subtracts MonoPowered and clamps the result to at least 1: 5 - 2 gives 3, and 2 - 4
        /// gives 1.
        /// </summary>
        internal int ReadOnlyProxy
        {
            get
            {
                int dblen = AutoCreate - MonoPowered;
                if (dblen < 1) dblen = 1;
                return dblen;
            }
        }

		/// <summary>
		/// Adds OutputCache to MaxFileAge. If there is a parent, its TypeRole is created on first
		/// use, seeded at the parent's left column plus RequiredArity, and then given the column
		/// span and amount through BuildAssembly.
		/// </summary>
		internal void HandleInclude(int OutputCache, int IsOver9000, int LoadedTriggers, int RequiredArity) 
		{
			MaxFileAge += OutputCache;
			if (LoggingRules != null)
			{
				if (LoggingRules.TypeRole == null)
					LoggingRules.TypeRole = new ComplexEntity(LoggingRules.RunningSince.Left + RequiredArity);
				LoggingRules.TypeRole.BuildAssembly(IsOver9000, LoadedTriggers, OutputCache);
			}
		}

        /// <summary>
        /// Row counterpart of HandleInclude. It adds to Unused and feeds the parent's RequiredIn20,
        /// seeded at the parent's top row plus Statement.
        /// </summary>
        internal void ReadForward(int WorkersHandler, int InDocument, int LastDocument, int Statement)
        {
            Unused += WorkersHandler;
            if (LoggingRules != null)
            {
                if (LoggingRules.RequiredIn20 == null)
                    LoggingRules.RequiredIn20 = new ComplexEntity(LoggingRules.RunningSince.Top + Statement);
                LoggingRules.RequiredIn20.BuildAssembly(InDocument, LastDocument, WorkersHandler);
            }
        }

		/// <summary>
		/// Calls AllChars2 on this node's reader. Unless the mode is Context, it then recurses into
		/// every child after calling EnsureEditable on that child's reader. Consecutive is passed
		/// down as LoRange, so only the starting node sees Consecutive.
		/// </summary>
		internal void SwapSides(BinderNarc LookupIndex)
		{
			if (MarkerType != null)
				MarkerType.AllChars2();

			if (LookupIndex == BinderNarc.Context)
				return;
			BinderNarc NewSource = LookupIndex;
			if (LookupIndex == BinderNarc.Consecutive)
				NewSource = BinderNarc.LoRange;

			for (int i = 0; i < ProjectContent.XrdsUrl; i++) 
			{
				WrappingReader IsCatchClause = ProjectContent[i].MarkerType;
				if (IsCatchClause != null)
					IsCatchClause.EnsureEditable();

				ProjectContent[i].SwapSides(NewSource);
			}
		}

		/// <summary>
		/// Differs from SwapSides in two ways: a node without a reader does nothing at all, and
		/// only this node gets ShowNode, while its children still go through SwapSides.
		/// </summary>
		internal void FlushAsync(BinderNarc TotalSize)
		{
            if (MarkerType == null) return;
			MarkerType.ShowNode();

            if (TotalSize == BinderNarc.Context) return;
			BinderNarc NewSource = TotalSize;
			if (TotalSize == BinderNarc.Consecutive)
				NewSource = BinderNarc.LoRange;

			for (int i = 0; i < ProjectContent.XrdsUrl; i++) 
			{
				WrappingReader IsCatchClause = ProjectContent[i].MarkerType;
				if (IsCatchClause != null)
					IsCatchClause.EnsureEditable();

				ProjectContent[i].SwapSides(NewSource);
			}
		}

		/// <summary>
		/// True when there is no reader; otherwise the reader's QuitClicked result.
		/// </summary>
		internal bool LeaseIdHeader()
		{
            if (MarkerType == null) return true;
			return MarkerType.QuitClicked();
		}

		/// <summary>
		/// Sets the flag on this node and every descendant, visiting children from last to first.
		/// </summary>
		internal void GetEndOfDay(bool IntValue)
		{
			WasIdle = IntValue;

			if (ProjectContent != null)
				for (int i = ProjectContent.XrdsUrl - 1; i >= 0 ; i--) 
					ProjectContent[i].GetEndOfDay(IntValue);
		}

		#region Accessors

		internal TXlsCellRange RunningSince
		{
			get{return InheritDemand;}
		}

		internal TXlsCellRange OtherValue
		{
			get{return MongoDefault;}
		}

		/// <summary>
		/// The bundle containing this band or subreport.
		/// </summary>
		internal SourceFile LoggingRules
		{
			get
			{
				return SourceBundle;
			}
			set
			{
				SourceBundle = value;
			}
		}

		internal SourceFile HasNext
		{
			get
			{
				return Rethrow;
			}
			set
			{
				Rethrow = value;
			}
		}

		internal ListOfIds ProjectContent
		{
			get
			{
				return VisibleObjects;
			}
		}

		internal BenchEngine LinkedId 
		{
			get
			{
				return MethodCount;
			}
			set
			{
				MethodCount = value;
			}
		}

		internal bool FlipVertical
		{
			get
			{
				return Undispatched;
			}
		}
		#endregion

        #region Source Files
        public string KeyContainer
        {
            get { return Director; }
            set { Director = value; }
        }

        public string Column1
        {
            get { return Inflight; }
            set { Inflight = value; }
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by RunningSince, and only on a tie by OtherValue. Permissions must be a
        /// SourceFile, or the cast fails.
        /// </summary>
        public int CompareTo(object Permissions)
		{
			SourceFile DataLoader = (SourceFile)Permissions;
			TXlsCellRange A2 = DataLoader.RunningSince;
			int Result = TryLoad(InheritDemand, A2);
			if (Result != 0)
				return Result;

			TXlsCellRange B2 = DataLoader.OtherValue;
			return TryLoad(MongoDefault, B2);
		}

		/// <summary>
		/// Left and Top sort ascending but Right and Bottom descending, so of two ranges starting
		/// at the same cell the larger comes first. A1:C5 against A1:B2 ties on Left and Top, then
		/// Right 3 &gt; 2 returns -1.
		/// </summary>
		private static int TryLoad(TXlsCellRange HostName, TXlsCellRange AsBsonMaxKey)
		{
			if (HostName.Left < AsBsonMaxKey.Left) return -1;
			if (HostName.Left > AsBsonMaxKey.Left) return 1;

			if (HostName.Top < AsBsonMaxKey.Top) return -1;
			if (HostName.Top > AsBsonMaxKey.Top) return 1;

			if (HostName.Right > AsBsonMaxKey.Right) return -1;
			if (HostName.Right < AsBsonMaxKey.Right) return 1;

			if (HostName.Bottom > AsBsonMaxKey.Bottom) return -1;
			if (HostName.Bottom < AsBsonMaxKey.Bottom) return 1;

			return 0;
		}
		#endregion

		#region IMergeableRow Members

		/// <summary>
		/// Read from RunningSince, so for a band widened to full rows this is 1, not the range's
		/// original top.
		/// </summary>
		public int MarshalInfo
		{
            get { return RunningSince.Top; }
		}

		public int Finallyblock
		{
            get { return RunningSince.Left; }
        }
        #endregion

		#region IDisposable Members

		/// <summary>
		/// While Uncommitted is above zero, a call only decrements it and shared resources stay
		/// alive. The call that finds it at zero disposes the reader, the CaretDisplay entries,
		/// IsFolder and then each child recursively.
		/// </summary>
		public void Dispose()
		{
			if (Uncommitted > 0)
			{
				Uncommitted --;
				return;
			}

			if (InDoubleQuote != null)
				InDoubleQuote.Dispose();

			if (CaretDisplay != null)
				foreach (UInt32Enum de in CaretDisplay)
					if (de != null)
						de.Dispose();

			if (IsFolder != null)
				IsFolder.Dispose();

			{
				for (int i = 0; i < ProjectContent.XrdsUrl; i++)
				{
					SourceFile Frame = ProjectContent[i];
					Frame.Dispose();
				}
				GC.SuppressFinalize(this);
			}
		}

		#endregion
	}

	internal class BaseDto : Dictionary<int, SourceFile>, IDisposable
	{
        /// <summary>
        /// Returns null for a missing key instead of throwing; the setter adds or replaces.
        /// </summary>
        public SourceFile this[int EventEntryHTML]
        {
            get
            {
                SourceFile Pr;
                if (!TryGetValue(EventEntryHTML, out Pr))
                    return null;

                return Pr;
            }
            set
            {
                base[EventEntryHTML] = value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes every non-null value in the map.
        /// </summary>
        public void Dispose()
		{
			foreach (object o in this.Values)
			{
				IDisposable Po = o as IDisposable;
				if (Po != null) Po.Dispose();
			}       
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	internal class HsvColor : List<TMasterDetailLink>
	{
		/// <summary>
		/// If both column arrays are null, a single link on column 0 with no field name is added.
		/// Otherwise each parent/child column pair becomes a link named after the child column,
		/// unless that name is already present.
		/// </summary>
		public void MvxWrap( VirtualDataTableState ParameterCount, TRelation SelectionPath)
		{
			int [] ParentColumns = SelectionPath.ParentColumns;
			int [] ChildColumns = SelectionPath.ChildColumns;

			if (ParentColumns == null && ChildColumns == null) 
				Add(new TMasterDetailLink(ParameterCount, 0, null));
			else
			{
				if (ParentColumns.Length != ChildColumns.Length)
					return; //should have been checked on TRelation constructor.
				
				for (int i = 0; i < ParentColumns.Length; i++)
				{
					String CheckForEquality = SelectionPath.ChildTable.GetColumnName(ChildColumns[i]);
					if (!AddSemantic(CheckForEquality))
						Add(new TMasterDetailLink(ParameterCount, ParentColumns[i], CheckForEquality));
				}
			}
		}

		/// <summary>
		/// Compares names ignoring case in the current culture, so repeated child columns produce
		/// only one link.
		/// </summary>
		private bool AddSemantic(String Values6)
		{
			for (int i = 0; i < Count; i++)
			{
				TMasterDetailLink TV = this[i];
				if (String.Equals(TV.ChildFieldName, Values6, StringComparison.CurrentCultureIgnoreCase)) 
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Holds a band's data table and whether this object owns it (ChainStack). Only an owned table
	/// is disposed.
	/// </summary>
	internal class GridFileInfo
	{
		private VirtualDataTable Wrapper = null;
		private String PrevInAEL;

		private bool ChainStack;
		private bool IoDispatcher = false;
		private CsvLayout ExactMatch;

		/// <summary>
		/// EvaluateAll may replace SortFly with a filtered or distinct copy and set IsNull.
		/// CaretOffset is kept instead of Subscriptions only when a distinct clause was applied.
		/// </summary>
		internal GridFileInfo(String MaxLines, VirtualDataTable SortFly, String AddressType, String Subscriptions, 
			String CaretOffset, bool IsNull, bool ThreadName, CsvLayout MouseSelection)
		{		    
			bool SortChanged;
			EvaluateAll(ref SortFly, AddressType, ref IsNull, MaxLines, out SortChanged);		
			Wrapper = SortFly;

			PrevInAEL = SortChanged? CaretOffset : Subscriptions;
			ChainStack = IsNull;

			IoDispatcher = ThreadName;
			ExactMatch = MouseSelection;
		}

		/// <summary>
		/// Resolves the table name through the node's ancestors first, so an ancestor's reader can
		/// supply a replacement table.
		/// </summary>
		internal WrappingReader GetJobDetail(SourceFile StrokeShape, MemberAccessor TenantType, MemberAccessor IncludeLength)
		{
			VirtualDataTable VersionFile = ListAllAsync(StrokeShape, BlobName, Wrapper);

			return new WrappingReader(VersionFile.TableName, VersionFile, TenantType, IncludeLength, StrokeShape, PrevInAEL, ExactMatch);
		}

		/// <summary>
		/// Walks from ValueIndex up through LoggingRules. The first reader whose RemoveBehavior
		/// returns a table wins; if none does, VersionFile is returned.
		/// </summary>
		internal static VirtualDataTable ListAllAsync(SourceFile ValueIndex, String ResponseNonce, VirtualDataTable VersionFile)
		{
			for (SourceFile Pr = ValueIndex; Pr != null; Pr = Pr.LoggingRules)
				if (Pr.MarkerType != null)
				{
					VirtualDataTable res = Pr.MarkerType.RemoveBehavior(ResponseNonce, VersionFile);
					if (res != null)
						return res;
				}

			return VersionFile;
		}

		internal String IsAtSafePoint
		{
			get
			{
				return PrevInAEL;
			}
		}

		public String BlobName
		{
			get
			{                
                return Wrapper.TableName;                
			}
		}

		public VirtualDataTable OnlyInC
		{
			get
			{
				return Wrapper;
			}
			set
			{
				Wrapper = value;
			}
		}

		/// <summary>
		/// Trims the filter. An empty filter replaces the table with FilterData(SubValue, null)
		/// only when the names differ; otherwise the table and its ownership stay as they are. A
		/// distinct clause calls GetDistinct, and any other text goes to FilterData. Each
		/// replacement disposes the old table only if CopyState marked it owned, then marks the new
		/// table owned.
		/// </summary>
		private static void EvaluateAll(ref VirtualDataTable IsImplicit, String FamilyName, ref bool CopyState, String SubValue, out bool CreationTime)
		{
			CreationTime = false;
			if (FamilyName != null) FamilyName = FamilyName.Trim();

			if (string.IsNullOrEmpty(FamilyName))
			{
				if (IsImplicit.TableName != SubValue)
				{
					VirtualDataTable Res = IsImplicit.FilterData(SubValue, null);

					if (IsImplicit != null)
						if (CopyState)
							IsImplicit.Dispose();
					IsImplicit = Res;
					CopyState = true;
				}
				return;
			}

			int i = FamilyName.IndexOf(ReportTag.StrOpenParen);

			// The paren must come after index 2, and the text before it must match the Distinct
			// tag ignoring case. Otherwise the whole text is used as a filter expression.
			if (i > 2 && String.Equals(FamilyName.Substring(0, i).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase))
			{
				if (FamilyName[FamilyName.Length - 1] != ReportTag.StrCloseParen)
					FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, FamilyName);
				
				VirtualDataTable Res = IsImplicit.GetDistinct(
					SubValue, GetJson(IsImplicit, FamilyName.Substring(i + 1, FamilyName.Length - i - 2)));

				if (IsImplicit != null)
					if (CopyState)
						IsImplicit.Dispose();
				IsImplicit = Res;
				CopyState = true;

				CreationTime = true;
				return;
			}

            VirtualDataTable NewValue = IsImplicit.FilterData(SubValue, FamilyName);

			if (IsImplicit != null)
				if (CopyState)
					IsImplicit.Dispose();
			IsImplicit = NewValue;

			CopyState = true;
			return;

		}

		/// <summary>
		/// A first pass counts delimiters to size the array, and a second resolves each trimmed
		/// name to a column index. For example, names a, b and c with two delimiters give c = 2 and
		/// three indexes. Blank text or an unknown name is reported through FlxMessages.
		/// </summary>
		private static int[] GetJson(VirtualDataTable IsTryCast, String DebuggerCore)
		{
		    if (DebuggerCore.Trim().Length==0)
				FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams);

		    int p = 0;
			int c = 0;
			do
			{
				p = DebuggerCore.IndexOf(ReportTag.ParamDelim, p);
				if (p > 0)
				{						
					c++;								
					p++;
				}						
			}
			while (p > 0);

		    p = 0;
			int lp = 0;
			int[] Parameters = new int[c + 1];

			for (int i = 0; i < c; i++)
			{
				p = DebuggerCore.IndexOf(ReportTag.ParamDelim, lp);
				Parameters[i] = IsTryCast.GetColumn(DebuggerCore.Substring(lp, p - lp).Trim());				
				if (Parameters[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, DebuggerCore.Substring(lp, p - lp).Trim(), IsTryCast.TableName);

				if (i < c)
					lp = p + 1;
			}

			Parameters[c] = IsTryCast.GetColumn(DebuggerCore.Substring(lp).Trim());	
			if (Parameters[c] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, DebuggerCore.Substring(lp).Trim(), IsTryCast.TableName);

			return Parameters;
		}

		/// <summary>
		/// Disposes the table only when owned; the reference is cleared either way.
		/// </summary>
		public void EmbedResources()
		{
			if (Wrapper != null && ChainStack) Wrapper.Dispose();
			Wrapper = null;
		}

		public bool ContainerName
		{
			get
			{
				return IoDispatcher;
			}
		}

		public bool IsArbiterOnly
        {
            get
            {
                return ChainStack;
            }
        }
    }

	/// <summary>
	/// One included report. A private copy of the template bytes is preprocessed in the
	/// constructor, and each Run opens a new workbook from those bytes.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class CallsiteInfo: IDisposable
	{
		byte[] ConfigsEnv;
		string Truncator = null;
		BenchEngine QueryFlags = 0;
		SourceFile HeartbeatInfo = null;
		String Minimum = null;
		bool BlueLevels = false;

		List<ZoomBlurData> Centered = null;
		List<ZoomBlurData> EndColumn = null;

		FlexCelReport CModOpt = null;
		/// <summary>
		/// Copies HasScopes so later changes by the caller don't reach the template. On any
		/// failure, Dispose releases the partly built node and report before the exception is
		/// rethrown.
		/// </summary>
		internal CallsiteInfo(byte[] HasScopes, String PublicAccess, BenchEngine Touched, 
			SourceFile SysInfo, String IsBound, int ModulePath, MergeEntity HasProperties, string ClientState, bool MemberNames, FlexCelReport CommandNames)
		{			
			try
			{
				ConfigsEnv = new byte[HasScopes.Length];
				Array.Copy(HasScopes, 0, ConfigsEnv, 0, ConfigsEnv.Length);
				QueryFlags = Touched;
				Truncator = IsBound;
				BlueLevels = MemberNames;

				EnableTracing(SysInfo, PublicAccess, ClientState, HasProperties, ModulePath, CommandNames);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Root node with no reader and the named range as its area. Its parent also serves as
		/// HasNext, and the range is not widened.
		/// </summary>
		private static SourceFile UnbindRoot(TXlsCellRange DefaultFlags, SourceFile ArrayIndex, string LChevronToken)
        {
            return new SourceFile(null, ArrayIndex, DefaultFlags, LChevronToken, BenchEngine.Markers, false, string.Empty, false);
        }

        /// <summary>
        /// Opens the template, requires the named range, and builds the root node and the
        /// FlexCelReport. Unless BlueLevels is set, SpawnMethod runs and may replace HeartbeatInfo
        /// and the ConfigsEnv bytes that Run later reopens.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void ConvertBlock(SourceFile NullByteArray, String UnderlyingName, String MsDateLocal, MergeEntity CanThrow, int StateMachine, ExcelFile DbProvider, MemoryStream MemberMapping, FlexCelReport AsBsonValue)
        {
            DbProvider.Open(MemberMapping);
            DbProvider.ActiveFileName = MsDateLocal;

            TXlsNamedRange MainNamedRange = DbProvider.GetNamedRange(UnderlyingName, -1);
            if (MainNamedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, UnderlyingName);

            Minimum = UnderlyingName;
            HeartbeatInfo = UnbindRoot(MainNamedRange, NullByteArray, UnderlyingName);
            CModOpt = new FlexCelReport(StateMachine, Truncator, CanThrow, AsBsonValue);

            if (!BlueLevels)
                CModOpt.SpawnMethod(DbProvider, ref HeartbeatInfo, MainNamedRange.SheetIndex, ref ConfigsEnv, out Centered, out EndColumn);
            DbProvider.ActiveSheet = MainNamedRange.SheetIndex;
        }

		/// <summary>
		/// The workbook opened here is used only for preprocessing. With ExitToken above 1,
		/// exceptions propagate as thrown; otherwise they are reported as ErrOnIncludeReport with
		/// the include name and the original message.
		/// </summary>
		private void EnableTracing(SourceFile Existing, String Between, String IsDebuggable, MergeEntity TcpEndPoint, int ExitToken, FlexCelReport CorEval2)
		{     
			ExcelFile Template = new FlexCel.XlsAdapter.XlsFile();

			using (MemoryStream Ms = new MemoryStream(ConfigsEnv))
			{
				Ms.Position = 0;

                if (ExitToken > 1)
                {
                    ConvertBlock(Existing, Between, IsDebuggable, TcpEndPoint, ExitToken, Template, Ms, CorEval2);
                }
                else
                {
                    try
                    {
                        ConvertBlock(Existing, Between, IsDebuggable, TcpEndPoint, ExitToken, Template, Ms, CorEval2);
                    }
                    catch (Exception ex)
                    {
                        FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, Truncator, ex.Message);
                    }
                }
            }
		}

		/// <summary>
		/// Opens a new workbook from ConfigsEnv on every call, so runs don't share workbook state.
		/// Unless BlueLevels is set, FindToken fills it using the node and lists from
		/// preprocessing.
		/// </summary>
		internal ExcelFile Run()
		{
			ExcelFile Template = new FlexCel.XlsAdapter.XlsFile();
			using (MemoryStream Ms = new MemoryStream(ConfigsEnv))
			{
				Ms.Position = 0;
				try
				{
					Template.Open(Ms);
					Template.ActiveSheet = Template.ActiveSheet; //check that the template still has sheets.
					if (!BlueLevels)
						CModOpt.FindToken(Template, HeartbeatInfo, Centered, EndColumn);
				}
				catch (Exception ex)
				{
					FlxMessages.ThrowException(ex, FlxErr.ErrOnIncludeReport, Truncator, ex.Message);
				}
			}
			
			return Template;
		}

		#region Public Members
		public String SystemFlags
		{
			get{return Minimum;}
			set{Minimum = value;}
		}

		public BenchEngine SubType
		{
			get{return QueryFlags;}
			set{QueryFlags = value;}
		}


		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public override string ToString()
		{
			return string.Empty;
		}
	#endregion

		#region Public Static Members
		/// <summary>
		/// Resolves an include name against the folder of ActiveFileName and writes the result back
		/// into EncodedValue.FileName; for example, reports/main.xlsx and sub.xlsx give
		/// reports/sub.xlsx. A rooted name, an empty active name or an illegal one keeps the name
		/// as given.
		/// </summary>
		internal static byte[] ExplicitType(GetIncludeEventArgs EncodedValue, ExcelFile ValueIndexes)
		{
		    String S = ValueIndexes.ActiveFileName;
			try//if filename is an illegal name, this will throw an exception.
			{
				if (S.Length > 0)
					S = Path.GetDirectoryName(S);
			}
			catch (ArgumentException)
			{
				S = String.Empty;
			}
			if (Path.IsPathRooted(EncodedValue.FileName)) S = String.Empty;

			EncodedValue.FileName = Path.Combine(S, EncodedValue.FileName);
			// The bytes returned come from BooleanPattern.ListUsers for the resolved path.
			return BooleanPattern.ListUsers(EncodedValue.FileName);            
            
        }		
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Clears both references after releasing them, so a second call does nothing. Disposing
		/// the root node disposes its whole subtree.
		/// </summary>
		public void Dispose()
		{
			if (HeartbeatInfo != null)
				HeartbeatInfo.Dispose();
			if (CModOpt != null)
            {
                CModOpt.ReleaseContext();
                ((IDisposable)CModOpt).Dispose();
            }
			CModOpt = null;
			HeartbeatInfo = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}


	#endregion
}
