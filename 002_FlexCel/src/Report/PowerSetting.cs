/*
 * Builds and tracks the tree of report blocks: each PowerSetting node holds a cell range, its
 * parent links, a list of child nodes and an AccessToken that reads rows from a data table. The
 * constructor clones the range twice and may widen one copy to full rows or columns, and nodes
 * sort by these ranges. Row-offset helpers sum the extra rows that sibling or child blocks add
 * before a given column or row. AccessToken builds master-detail links by walking the node's
 * parent chain and gives positioned access to values. The remaining classes hold cached cell
 * values and dispose them, or return defaults for missing dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Report
{
#region PowerSetting
	/// <summary>
	/// Represents the calculated model of a report.
	/// </summary>
	internal class PowerSetting: IComparable, AbstractType
	{
		/// <summary>
		/// Data access for this node, exposed as Int32N; when null, Indentation reports 1 row and
		/// TestTwoInt32s reports true.
		/// </summary>
		private AccessToken CacheResolver;

		/// <summary>
		/// Number of GetFiles calls still to absorb; while positive, each GetFiles call only
		/// decrements it and releases nothing.
		/// </summary>
		internal int BlockElement;

		/// <summary>
		/// Parent node, exposed as BodyHandler; TestMapReduce, TestOutMerge, StateFormatter and the
		/// AccessToken constructor walk or use this link.
		/// </summary>
		[WeakRef]
		private PowerSetting LowerCase;
		/// <summary>
		/// Second link, exposed as EventTimestamp; the shorter constructor passes the same node for
		/// it and for the parent.
		/// </summary>
		[WeakRef]
		private PowerSetting EpochManager;
		/// <summary>
		/// Child nodes of this node; created empty here and never replaced.
		/// </summary>
		readonly private BasicBehavior FileSize;
		/// <summary>
		/// Range returned by DefaultObject; it may be widened in the constructor, while
		/// DrawingSurface keeps the unwidened copy returned by ReadAs.
		/// </summary>
		private readonly TXlsCellRange NoCodec;
		private readonly TXlsCellRange DrawingSurface;
		private PdbFunction ResourceName;
		private string Endpoints;
		private string MetaWriteRoles;
		private readonly bool OverThreshold;

	#region PersistentVariables
		internal EventA[] Level2;
		internal RequestResult Tolerance;
		internal SetterBinder CurrentName;

		internal bool UnitTests;
		internal int Delimiters;
		internal int Executes;
		internal int PerfServer;
		internal int ConfirmSend;

		internal int TxtPort;
		internal LinqExtensions ColorRange;
		internal LinqExtensions IsEndOfFile;
		internal bool ReadyHandler;
		internal int GoogleClient;


		internal bool CharSetTypeRef;
		[WeakRef]
		internal PowerSetting Uncommitted;
		internal bool StatsSelector;
		internal int InferredType;

	#endregion

		/// <summary>
		/// Registers the node in ActualUri when it is given. The range is cloned twice so that
		/// widening NoCodec changes neither the caller's range nor DrawingSurface. When
		/// NextStatement is null both ranges stay null, and the range readers further down then
		/// have nothing to read.
		/// </summary>
		internal PowerSetting(MvcApplication ActualUri, AccessToken OpenConnection, PowerSetting CharacterSet, PowerSetting AnotherId, TXlsCellRange NextStatement, string ArrayLength, PdbFunction InfoLink, bool RetryCount, string EnumProperty, bool Applies)
		{
			if (ActualUri != null) ActualUri.Add(this);
			CacheResolver = OpenConnection;
			LowerCase = CharacterSet;
			EpochManager = AnotherId;
			FileSize = new BasicBehavior();

			// Must be assigned before the widening checks below, because FailCounter reads this
			// field.
			ResourceName = InfoLink;
			Endpoints = ArrayLength;
			MetaWriteRoles = EnumProperty;
			OverThreshold = RetryCount;

			if (NextStatement != null)
			{
				NoCodec = (TXlsCellRange)NextStatement.Clone();
				DrawingSurface = (TXlsCellRange)NextStatement.Clone();

				if (Applies)
				{
					// TypeUsageCount or MockFactory stretches the range over every row (1 to
					// Max_Rows + 1); LicenseFile or zero stretches it over every column. Other
					// values leave the clone as given.
					if (FailCounter == PdbFunction.TypeUsageCount || FailCounter == PdbFunction.MockFactory)
					{
						NoCodec.Top = 1;
						NoCodec.Bottom = FlxConsts.Max_Rows + 1;
					}

					if (FailCounter == PdbFunction.LicenseFile || FailCounter == 0)
					{
						NoCodec.Left = 1;
						NoCodec.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				DrawingSurface = null;
				NoCodec = null;
			}
		}

		/// <summary>
		/// Uses the same node as both parent and EventTimestamp.
		/// </summary>
		internal PowerSetting(MvcApplication Validators, AccessToken SubProperty2, PowerSetting LookupIndex, TXlsCellRange TargetKeyword, string IsUserDefined, PdbFunction Numerator, bool TargetForm, string CurrentPath, bool NaughtyStuff):
			this(Validators, SubProperty2, LookupIndex, LookupIndex, TargetKeyword, IsUserDefined, Numerator, TargetForm, CurrentPath, NaughtyStuff)
		{
		}


		internal AccessToken Int32N
		{
			get {return CacheResolver;}
			set {CacheResolver = value;}
		}

		/// <summary>
		/// Row count of the node's data table, or 1 when the node has no data.
		/// </summary>
		internal int Indentation
		{
			get
			{
				if (Int32N == null) return 1;
				return Int32N.ApiVersion;
			}
		}

		/// <summary>
		/// Rows left after subtracting GoogleClient, never below 1; e.g. 5 rows with GoogleClient 7
		/// gives -2, returned as 1.
		/// </summary>
		internal int Hierarchical
		{
			get
			{
				int res = Indentation - GoogleClient;
				if (res < 1) return 1;
				return res;
			}
		}

		/// <summary>
		/// Only acts when this node's table is a CaseClause. Every node in IsDynamic whose
		/// DataForSpan equals the clause's StdErrStream updates Sticky from that node's filtered
		/// row count, so when several match, the last one wins.
		/// </summary>
		internal void MapVirtualKey(PowerSetting[] IsDynamic)
		{
			if (Int32N != null && Int32N.IsDelegate != null)
			{
				CaseClause p = Int32N.IsDelegate;
				for (int i = 0; i < IsDynamic.Length; i++)
				if (IsDynamic[i] != null && p.StdErrStream == IsDynamic[i].DataForSpan)
				{
					p.Sticky = FakeProjection.ResultUpdated(IsDynamic[i].Int32N.GetIteration(), p.Evaluator);
				}
			}
		}

		/// <summary>
		/// Creates ColorRange on first use, keyed by the range's left column plus ShowSelection, so
		/// DefaultObject must be set by then; later calls reuse it and ignore the new offset. The
		/// arguments are passed on in a different order than received.
		/// </summary>
		internal void ReadNode(int UriToNameData, int BusinessPhones, int NewScreenshot, int ShowSelection)
		{
			if (ColorRange == null) ColorRange = new LinqExtensions(DefaultObject.Left + ShowSelection);
			ColorRange.GetBodyStream(BusinessPhones, NewScreenshot, UriToNameData);
		}

		/// <summary>
		/// Adds Append to this node's Delimiters total and records the same values in the parent's
		/// ColorRange through its ReadNode, which goes only one level up.
		/// </summary>
		internal void StateFormatter(int Append, int LabelWidth, int MetaInfo, int NonceStrength)
		{
			Delimiters += Append;
			if (BodyHandler != null) BodyHandler.ReadNode(Append, LabelWidth, MetaInfo, NonceStrength);
		}

		/// <summary>
		/// Counterpart of ReadNode keyed by the range's top row; creates IsEndOfFile on first use.
		/// </summary>
		internal void LoadPublicKey(int HeaderView, int IsEndTag, int IsRunningDebug, int MapFunction)
		{
			if (IsEndOfFile == null) IsEndOfFile = new LinqExtensions(DefaultObject.Top + MapFunction);
			IsEndOfFile.GetBodyStream(IsEndTag, IsRunningDebug, HeaderView);
		}

		/// <summary>
		/// Adds Partitions to Executes and records the values in the parent's IsEndOfFile through
		/// LoadPublicKey.
		/// </summary>
		internal void AcquireReader(int Partitions, int RequestedBy, int MinifyOutput, int LoadPalette)
		{
			Executes += Partitions;
			if (BodyHandler != null) BodyHandler.LoadPublicKey(Partitions, RequestedBy, MinifyOutput, LoadPalette);
		}

		/// <summary>
		/// Notifies this node's data first. A zero TimeDelta stops there; otherwise each child's
		/// data is moved to its master record before recursing, and ShowModuleName is passed down
		/// as Openid.
		/// </summary>
		internal void MyTestCleanup(GeoJsonObject TimeDelta)
		{
			if (Int32N != null) Int32N.IsOverridden();
			if (TimeDelta == 0) return;
			GeoJsonObject Dir = TimeDelta;
			if (TimeDelta == GeoJsonObject.ShowModuleName) Dir = GeoJsonObject.Openid;

			for (int i = 0; i < Ethnicity.MinRange; i++)
			{
				AccessToken cm = Ethnicity[i].Int32N;
				if (cm != null) cm.ThrowFormat();

				Ethnicity[i].MyTestCleanup(Dir);
			}
		}

		/// <summary>
		/// Does nothing for a node without data. Otherwise it calls CreateTeam on this node's data,
		/// then runs the same child walk as MyTestCleanup, so descendants get MyTestCleanup and not
		/// this method.
		/// </summary>
		internal void OnSyntaxError(GeoJsonObject DeviceInfo)
		{
			if (Int32N == null) return;
			Int32N.CreateTeam();
			if (DeviceInfo == 0) return;
			GeoJsonObject Dir = DeviceInfo;
			if (DeviceInfo == GeoJsonObject.ShowModuleName) Dir = GeoJsonObject.Openid;

			for (int i = 0; i < Ethnicity.MinRange; i++)
			{
				AccessToken cm = Ethnicity[i].Int32N;
				if (cm != null) cm.ThrowFormat();

				Ethnicity[i].MyTestCleanup(Dir);
			}
		}

		/// <summary>
		/// A node without data counts as being at end of data.
		/// </summary>
		internal bool TestTwoInt32s()
		{
			if (Int32N == null) return true;
			return Int32N.WrapAccessor();
		}

		/// <summary>
		/// Sets UnitTests on this node and on every descendant.
		/// </summary>
		internal void IntersectWith(bool IntentName)
		{
			UnitTests = IntentName;

			if (Ethnicity != null)
				for (int i = Ethnicity.MinRange - 1; i >= 0; i--)
				{
					Ethnicity[i].IntersectWith(IntentName);			
				}
		}


		/// <summary>
		/// May be the widened range; the position properties and CompareTo read it.
		/// </summary>
		internal TXlsCellRange DefaultObject
		{
			get	{return NoCodec; }
		}

		internal TXlsCellRange ReadAs
		{
			get	{return DrawingSurface; }
		}

		internal PowerSetting BodyHandler
		{
			get {return LowerCase;}
			set {LowerCase = value;}
		}

		internal PowerSetting EventTimestamp
		{
			get {return EpochManager;}
			set {EpochManager = value;}
		}

		internal BasicBehavior Ethnicity
		{
			get {return FileSize;}
		}

		#region AbstractType Members

		internal PdbFunction FailCounter
		{
			get {return ResourceName;}
			set {ResourceName = value;}
		}

		internal bool NextPage
		{
			get {return OverThreshold;}
		}

		public string DataForSpan
		{
			get {return MetaWriteRoles;}
			set {MetaWriteRoles = value;}
		}

		public string DispatchIntent
		{
			get {return Endpoints;}
			set {Endpoints = value;}
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Anything that is not a PowerSetting sorts before this node. The widened ranges are
		/// compared first, and the original ranges only break ties.
		/// </summary>
		public int CompareTo(object ShortcutKey)
		{
			PowerSetting b = ShortcutKey as PowerSetting;
			if (b == null) return 1;

			TXlsCellRange tar1 = b.DefaultObject;
			int res =  EvalComplete(NoCodec, tar1);
			if (res != 0) return res;

			TXlsCellRange tar2 = b.ReadAs;
			return EvalComplete(DrawingSurface, tar2);
		}

		/// <summary>
		/// Equal references, including two nulls, give 0 and a null range sorts first. Then Left
		/// and Top ascend while Right and Bottom descend, so an outer range comes before an inner
		/// one with the same corner: A1:C3 vs A1:B2 has Right 3 &gt; 2, giving -1.
		/// </summary>
		private static int EvalComplete(TXlsCellRange OpenDocuments, TXlsCellRange TrimTo)
		{
			if (OpenDocuments == TrimTo) return 0;
			if (OpenDocuments == null) return -1;
			if (TrimTo == null) return 1;

			if (OpenDocuments.Left < TrimTo.Left) return -1;
			if (OpenDocuments.Left > TrimTo.Left) return 1;

			if (OpenDocuments.Top < TrimTo.Top) return -1;
			if (OpenDocuments.Top > TrimTo.Top) return 1;

			if (OpenDocuments.Right > TrimTo.Right) return -1;
			if (OpenDocuments.Right < TrimTo.Right) return 1;

			if (OpenDocuments.Bottom > TrimTo.Bottom) return -1;
			if (OpenDocuments.Bottom < TrimTo.Bottom) return 1;

			return 0;

		}

		#endregion

		#region IXlsRange Members

		/// <summary>
		/// These four read DefaultObject, so they need a node built with a range.
		/// </summary>
		public int LogUsername
		{
			get {return DefaultObject.Top;}
		}

		public int TypeOfToken
		{
			get {return DefaultObject.Left;}
		}

		public int UsingToken
		{
			get {return DefaultObject.Bottom;}
		}

		public int Postal
		{
			get {return DefaultObject.Right;}
		}

		#endregion

		/// <summary>
		/// Root must be the parent node of this node. We can't rely on LowerCase therefore Root can be of type TBlockNode.
		/// </summary>
		public void GetFiles(MvcApplication IsNestedFamily)
		{
			// Skips release while BlockElement is positive. Otherwise the node is removed from
			// IsNestedFamily and released, and its children go through GetFiles with the same
			// list, so their own counters apply.
			if (BlockElement > 0)
			{
				BlockElement--;
				return;
			}

			if (IsNestedFamily != null && IsNestedFamily.Contains(this)) IsNestedFamily.Remove(this);
			ReadFieldType(IsNestedFamily, true);
		}

		/// <summary>
		/// Releases only this node's own resources; children are left alone.
		/// </summary>
		public void ListContinuous()
		{
			ReadFieldType(null, false);
		}

		/// <summary>
		/// Disposes the data access, each non-null Level2 entry, Tolerance and CurrentName. When
		/// LBracketToken is set it also walks the children: with no list they are released
		/// directly, ignoring their BlockElement counters.
		/// </summary>
		private void ReadFieldType(MvcApplication TravelTime, bool LBracketToken)
		{
			if (CacheResolver != null) CacheResolver.Dispose();

			if (Level2 != null)
				foreach(EventA t in Level2)
					if (t != null) t.Dispose();

			if (Tolerance != null) Tolerance.Dispose();
			if (CurrentName != null) CurrentName.Dispose();

			if (LBracketToken)
				for (int i = 0; i < Ethnicity.MinRange; i++)
				{
					PowerSetting cell = Ethnicity[i];
					if (TravelTime == null)
						cell.ReadFieldType(null, true);
					else
						cell.GetFiles(TravelTime);
				}

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Indicates the number of rows we need to inherit from parent users.
		/// </summary>
		internal int GetWriter(int Easting)
		{
			if (BodyHandler == null) return 0;
			if (BodyHandler.Uncommitted == null) return 0;
	
			int Rows = 0;
			BasicBehavior Children = BodyHandler.Uncommitted.Ethnicity;
			for (int k = 0; k < Children.MinRange; k++)
			{
				PowerSetting c = Children[k];
				if (c.StatsSelector)
					if (c.TypeOfToken < Easting)
					{
						int f = c.InferredType;
						if (f > 0) f--;
						Rows += f * c.DefaultObject.ColCount;
					}
			}

			return Rows;
		}

		/// <summary>
		/// Indicates the number of rows we need to inherit from the inherited database.
		/// </summary>
		internal int AddPolicies(int TypeFormat)
		{
			int Rows = 0;
			for (int ff = 0; ff < Ethnicity.MinRange; ff++)
			{
				PowerSetting c = Ethnicity[ff];
				if (c.StatsSelector)
					if (c.TypeOfToken < TypeFormat)
					{
						int f = c.InferredType;
						if (f > 0) f--;
						Rows += f * c.DefaultObject.ColCount;
					}
			}
			return Rows;
		}

		/// <summary>
		/// Indicates the number of rows we need to skip in the inherited database.
		/// </summary>
		internal int BindSkip(int TimeFormatDays)
		{
			if (BodyHandler == null) return 0;
			if (BodyHandler.Uncommitted == null) return 0;
			int Skip = 0;
			BasicBehavior Children = BodyHandler.Uncommitted.Ethnicity;
			for (int k = 0; k < Children.MinRange; k++)
			{
				PowerSetting c = Children[k];
				if (c.StatsSelector)
					if (c.LogUsername < TimeFormatDays)
						Skip += c.InferredType;
			}

			return Skip;
		}


		/// <summary>
		/// Depth-first search that stops at the first node, this one or a descendant, with
		/// Uncommitted set.
		/// </summary>
		internal bool SetOwnerThread()
		{
			if (Uncommitted != null)
				return true;
			for (int i = 0; i < Ethnicity.MinRange; i++)
				if (Ethnicity[i].SetOwnerThread())
					return true;
			return false;
		}

		/// <summary>
		/// True when every node with data, from here up to the root, is on its first row (Position
		/// 0).
		/// </summary>
		internal bool TestMapReduce()
		{
			for (PowerSetting c = this; c != null; c = c.BodyHandler)
			{
				if (c.Int32N != null && c.Int32N.ResizePalette != 0) return false;
			}
			return true;
		}

		/// <summary>
		/// True when every node with data up the parent chain is on its last row, Position equal to
		/// RowCount - 1; nodes without data are skipped.
		/// </summary>
		internal bool TestOutMerge()
		{
			for (PowerSetting c = this; c != null; c = c.BodyHandler)
			{
				if (c.Int32N != null && c.Int32N.ResizePalette != c.Indentation - 1) return false;
			}
			return true;
		}
	}
	#endregion

	internal class WarningRegions : IComparer<AbstractType>
	{
		#region IComparer<AbstractType> Members

		/// <summary>
		/// Nulls sort first; otherwise orders by top row, then left column. Unlike
		/// PowerSetting.CompareTo, it ignores the range size.
		/// </summary>
		public int Compare(AbstractType Mapped1, AbstractType Param1)
		{
			if (Mapped1 == null)
			{
				if (Param1 == null) return 0;
				return -1;
			}

			if (Param1 == null) return 1;
			if (Mapped1.LogUsername != Param1.LogUsername) return Mapped1.LogUsername.CompareTo(Param1.LogUsername);
			return Mapped1.TypeOfToken.CompareTo(Param1.TypeOfToken);
		}

		#endregion
	}

	internal class BasicBehavior
	{
		/// <summary>
		/// Shared comparer instance; ToCamelCase does not use it.
		/// </summary>
		internal static readonly WarningRegions SearchTextBox = new WarningRegions();

		/// <summary>
		/// Backing list of child nodes; it keeps insertion order until ToCamelCase sorts it.
		/// </summary>
		protected List<PowerSetting> ProtectedField;

	#region Constructor
		internal BasicBehavior()
		{
			ProtectedField = new List<PowerSetting>();
		}
	#endregion

		#region Methods

		/// <summary>
		/// Add a node to the AfterEnd at the end.
		/// </summary>
		internal void SpecTestSub(PowerSetting WhileToken)
		{
			ProtectedField.Add(WhileToken);
		}

		/// <summary>
		/// Inserts a node at the specified position on the AfterEnd.
		/// </summary>
		/// <param name="TokenValue">Position to insert the node.</param>
		/// <param name="BoolNull">Node.</param>
		internal void CountOfOneItem(int TokenValue, PowerSetting BoolNull)
		{
			ProtectedField.Insert(TokenValue, BoolNull);
		}

		/// <summary>
		/// Gets or sets a node in the specified position in the AfterEnd.
		/// </summary>
		/// <param name="RoutePrefixUrl">Position to get or set using zero-based indexing.</param>
		/// <returns>A node in the given position.</returns>
		internal PowerSetting this [int RoutePrefixUrl] 
		{
			get {return ProtectedField [RoutePrefixUrl];}
			set	{ProtectedField [RoutePrefixUrl] = value;}
		}

		/// <summary>
		/// Gets the number of nodes in the AfterEnd.
		/// </summary>
		internal int MinRange
		{
			get {return ProtectedField.Count;}
		}

		/// <summary>
		/// Removes a node from the list.
		/// </summary>
		/// <param name="Filepath">Index of the node to remove</param>
		internal void CreateArray(int Filepath)
		{
			ProtectedField.RemoveAt(Filepath);
		}

		/// <summary>
		/// List.Sort without a comparer falls back to PowerSetting.CompareTo through IComparable.
		/// </summary>
		internal void ToCamelCase()
		{
			ProtectedField.Sort();
		}

	#endregion
	}


	/// <summary>
	/// Holds one cached entry: a hyperlink, a base range, three cell values and a number. Only the
	/// three values are disposed.
	/// </summary>
	internal class DbiSecCon: IDisposable
	{
		private readonly THyperLink AppNLogOutput;
		private readonly TXlsCellRange Typename;
		internal readonly TOneCellValue DefaultRadius2;
		internal readonly TOneCellValue UriHttps;
		internal readonly TOneCellValue DarkGoldenrod;
		internal readonly int Authors;

		bool GcRequested;

		internal DbiSecCon(THyperLink ItemsAdded, TXlsCellRange MockTaskItems,
			TOneCellValue LargeImage, TOneCellValue DocType, TOneCellValue Millisecond, int ArchiveEvery)
		{
			AppNLogOutput = ItemsAdded;
			Typename = MockTaskItems;
			DefaultRadius2 = LargeImage;
			UriHttps = DocType;
			DarkGoldenrod = Millisecond;
			Authors = ArchiveEvery;
		}

		/// <summary>
		/// Hands out a clone so that callers can change the link without altering the stored one.
		/// </summary>
		internal THyperLink IsTopHorz()
		{
            if (AppNLogOutput == null) return null;
			return (THyperLink)AppNLogOutput.Clone();
		}

		/// <summary>
		/// Returns the stored range offset to top-left (Top + MyCookie, Left + PaintBrushes).
		/// </summary>
		internal TXlsCellRange TestIdentifier(int MyCookie, int PaintBrushes)
		{
			return Typename.Offset(Typename.Top + MyCookie, Typename.Left + PaintBrushes);
		}

		/// <summary>
		/// GcRequested makes release happen once; a call with false only sets the flag, so a later
		/// true call disposes nothing.
		/// </summary>
		protected virtual void Dispose(bool PathInfo)
		{
			if (!GcRequested)
			{
				if (PathInfo)
				{
					if (DefaultRadius2 != null) DefaultRadius2.Dispose();
					if (UriHttps != null) UriHttps.Dispose();
					if (DarkGoldenrod != null) DarkGoldenrod.Dispose();
				}
				GcRequested = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	}

	/// <summary>
	/// Keeps DbiSecCon entries in the order NewPartition adds them, read back by index up to
	/// CurrentChar.
	/// </summary>
	internal class SetterBinder: IDisposable
	{
		private readonly List<DbiSecCon> AppendLink = new List<DbiSecCon>();
		bool SchedInst;


		#region IReportDesignerCachedValues Members


		internal void NewPartition(THyperLink LineTrackers, TXlsCellRange LogMessages,
			TOneCellValue MinLevel, TOneCellValue LastListType, TOneCellValue AllowDropOrder, int ListDatabases)
		{
			AppendLink.Add(new DbiSecCon(LineTrackers, LogMessages, MinLevel, LastListType, AllowDropOrder, ListDatabases));
		}


		internal int CurrentChar
		{
			get {return AppendLink.Count;}
		}


		internal DbiSecCon this[int AfterRequest]
		{
			get {return AppendLink[AfterRequest];}
		}


		#endregion //IReportDesignerCachedValues Members

		#region IDisposable Members

		/// <summary>
		/// Disposes each entry on the first call with true; the list itself is kept.
		/// </summary>
		protected virtual void Dispose(bool Updated)
		{
			if (!SchedInst)
			{
				if (Updated)
					for(int i = 0; i <AppendLink.Count; i++)
						if (AppendLink[i] != null) AppendLink[i].Dispose();

				SchedInst = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}

	/// <summary>
	/// Cell values keyed by rich string; Dispose disposes every non-null value but does not remove
	/// them.
	/// </summary>
	internal class RequestResult : Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		#region IDisposable Members

		public void Dispose()
		{
			foreach (TOneCellValue v in Values)
				if (v != null) v.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion
	}

	internal class AliasedMember : Dictionary<int, PowerSetting> , IDisposable
	{

		/// <summary>
		/// A missing key returns null instead of throwing; the setter adds a key or replaces its
		/// node.
		/// </summary>
		public new PowerSetting this[int CurrentProcess]
		{
			get 
			{
				PowerSetting rep;
				if (!TryGetValue(CurrentProcess, out rep)) return null;
				return rep;
			}
			set 
			{
				base[CurrentProcess] = value;
			}
		}


		#region IDisposable Members

		/// <summary>
		/// Does not dispose the stored nodes.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion

	}

	internal class RatioOps: Dictionary<int, bool>
	{

		/// <summary>
		/// A missing key reads as false.
		/// </summary>
		public new bool this[int OutStream]
		{
			get 
			{
				bool rep;
				if (!TryGetValue(OutStream, out rep)) return false;
				return rep;
			}
			set 
			{
				base[OutStream] = value;
			}
		}


	}

	internal class NullConstant: List<TMasterDetailLink>
	{
		/// <summary>
		/// With no columns on either side, one link to the whole master (column 0, no child name)
		/// is added. If only one side has columns or their counts differ, nothing is added.
		/// Otherwise one link is added per column pair, except for child columns already linked.
		/// </summary>
		public void Substitute7(VirtualDataTableState IssueDate,TRelation InheritsType)
		{
			int[] ang = InheritsType.ParentColumns;
			int[] ang2 = InheritsType.ChildColumns;

			if (ang == null && ang2 == null)
			{
				Add(new TMasterDetailLink(IssueDate, 0, null));
				return;
			}
			
			if (ang == null || ang2 == null || ang.Length != ang2.Length) return;

			for (int i = 0; i < ang.Length; i++)
			{
				string ChildName = InheritsType.ChildTable.GetColumnName(ang2[i]);

				//Check we don't have another link with the same child column.
				if (!GetDimensions(ChildName))
					Add(new TMasterDetailLink(IssueDate, ang[i], ChildName));
			}
		}

		/// <summary>
		/// Child column names are matched ignoring case, so the first link for a column wins.
		/// </summary>
		private bool GetDimensions(string DefaultToken)
		{
			for (int i = 0; i < Count; i++)
				if (String.Equals(this[i].ChildFieldName, DefaultToken, StringComparison.OrdinalIgnoreCase)) return true;

			return false;
		}


	}

	/// <summary>
	/// Gives access to a database table.
	/// </summary>
	internal class AccessToken:IDisposable
	{
		private readonly VirtualDataTable Releases;
		private VirtualDataTableState WebmasterTools;
		private readonly TMasterDetailLink[] TrimToByte;
		internal readonly TSplitLink PROTECTED;
		private readonly string Statements;

		/// <summary>
		/// Walks from the given node up through every ancestor that has data. Each one contributes
		/// the links of its relation to this table, a split link when its state names KeyNonceStore
		/// (a second match throws), and links from both manual relation lists. Only then is the
		/// state created from the collected links.
		/// </summary>
		public AccessToken(string KeyNonceStore, VirtualDataTable Messaging, RpcType IsVariadic, RpcType IsZero, PowerSetting HasGetHashCode, string AllVariables, TokenInfo EllipseOffset)
		{
			PROTECTED = null;
			PowerSetting c = HasGetHashCode;
			NullConstant l = new NullConstant();

			for(; c != null; c = c.BodyHandler)
			{
				if (c.Int32N != null)
				{
					TRelation rel = c.Int32N.Releases.GetRelationWith(Messaging);
					if (rel != null)
						l.Substitute7(c.Int32N.WebmasterTools, rel );

					FakeProjection cr = c.Int32N.WebmasterTools as FakeProjection;
					if (cr != null && String.Equals(cr.ArrayRank, KeyNonceStore, StringComparison.OrdinalIgnoreCase) )
					{
						if (PROTECTED != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, KeyNonceStore, cr.TableName, PROTECTED.ParentDataSource.TableName);
						PROTECTED = new TSplitLink(cr, cr.FalseBool);
					}

					SetToInvalid(EllipseOffset, Messaging, IsVariadic, c, l);
					SetToInvalid(EllipseOffset, Messaging, IsZero, c, l);
				}
			}

			TrimToByte = l.ToArray();
			Releases = Messaging;
			WebmasterTools = Messaging.CreateState(AllVariables, TrimToByte, PROTECTED);
			WebmasterTools.ChatWrite = KeyNonceStore;
			Statements = KeyNonceStore;
		}

		private static void SetToInvalid(TokenInfo ConnectFailure, VirtualDataTable QBitCount, RpcType Pathname, PowerSetting UserMapper, NullConstant ValuePlusOne)
		{
			// Each relation names two datasets; a missing name or empty dataset throws. Links are
			// added only when the child dataset is this table, or a table it derives from, and the
			// parent dataset is the ancestor's table. Columns must exist in the declared datasets,
			// which throws, while missing ones in the actual tables just skip the relation.
			foreach(BarResolver chain in Pathname)
			{
				ViewController tx = ConnectFailure.WriteJsonDates(chain.SigningHost);
				if (tx == null || tx.Alignment == null)FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, chain.SigningHost);

				ViewController t0 = ConnectFailure.WriteJsonDates(chain.ElseBlock);
				if (t0 == null || t0.Alignment == null)FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, chain.ElseBlock);

				if (FalseReturnsF(t0.Alignment, QBitCount))
					if (FalseReturnsF(tx.Alignment, UserMapper.Int32N.Releases))
					{
						//At this moment we have a valid relation.

						//Add parent and child correctly if necessary.
						GdkColorAlpha(tx.Alignment, chain.WholeWords, true);
						GdkColorAlpha(t0.Alignment, chain.AddDupTask, true);

						int[] childIx = GdkColorAlpha(QBitCount, chain.AddDupTask, false);
						int[] ParentIx = GdkColorAlpha(UserMapper.Int32N.Releases, chain.WholeWords, false);

						if (childIx != null && ParentIx != null)
							ValuePlusOne.Substitute7(UserMapper.Int32N.WebmasterTools, new TRelation(UserMapper.Int32N.Releases, QBitCount, ParentIx, childIx ));
					}
					
			}
		}


		/// <summary>
		/// Returns the column indices of the specified variable. If FullUrl is true it will raise an error if the column
		/// is not found, otherwise it will return null;
		/// </summary>
		private static int[] GdkColorAlpha(VirtualDataTable Inches, string[] CounterHelp, bool FullUrl)
		{
			// Stops at the first missing column.
			int[] res = new int[CounterHelp.Length];

			for (int i = 0; i < res.Length; i++)
			{
				int j = Inches.GetColumn(CounterHelp[i]);
				if (j  < 0)
				{
					if (FullUrl) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, CounterHelp[i], Inches.TableName);
					return null;
				}
				res[i] = j;
			}

			return res;
		}

		/// <summary>
		/// True when MD5Checksum has the same table name as OutputFile or as any table up
		/// OutputFile's CreatedBy chain; two nulls also match.
		/// </summary>
		private static bool FalseReturnsF(VirtualDataTable MD5Checksum, VirtualDataTable OutputFile)
		{
			if (OutputFile == null)
				return (MD5Checksum == null);

			if (MD5Checksum == null)
				return false;

			if (MD5Checksum.TableName == OutputFile.TableName) return true;

			return FalseReturnsF(MD5Checksum, OutputFile.CreatedBy);
		}

		/// <summary>
		/// Unlike Test2x1x0, a missing column throws, naming this object's table name.
		/// </summary>
		public int TestUsername(string LineEnd)
		{
			int nIx = Releases.GetColumn(LineEnd);

			if (nIx < 0) 
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, LineEnd, IsChecked);

			return nIx;
		}

		public int Test2x1x0(string HasChanged)
		{
			return Releases.GetColumn(HasChanged);
		}

		public VirtualDataTable InvokeCommand()
		{
			return Releases;
		}

		public CultureInfo ProxyType
		{
			get
			{
				return Releases.Locale;
			}
		}

		public CaseClause IsDelegate
		{
			get {return Releases as CaseClause;}
		}

		/// <summary>
		/// Returns the number of rows that pass the master-detail filter.
		/// </summary>
		internal int GetIteration()
		{
			return WebmasterTools.FilteredRowCount(TrimToByte);
		}

		public void ThrowFormat()
		{
			WebmasterTools.MoveMasterRecord(TrimToByte, PROTECTED );
		}

		/// <summary>
		/// Returns the number of rows in this table
		/// </summary>
		public int ApiVersion
		{
			get
			{
				return WebmasterTools.RowCount;
			}
		}

		public int ResizePalette
		{
			get
			{
				return WebmasterTools.Position;
			}
		}

		public void IsOverridden()
		{
            WebmasterTools.GetUsedFields();
		}

		public void CreateTeam()
		{
			WebmasterTools.BoolComplex();
		}

		public bool WrapAccessor()
		{
			return WebmasterTools.Eof();
		}


		/// <summary>
		/// -1 gives the row count even at end of data, -2 gives the current position, other
		/// negatives raise an internal error, and zero or above reads that column in the current
		/// row; at end of data every case but -1 throws.
		/// </summary>
		public object ReturnPort(int Member2)
		{
			if (Member2 == -1) return WebmasterTools.RowCount;

			if (WrapAccessor()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (Member2 < 0)
			{
				if (Member2 == -2) return WebmasterTools.Position;
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			return WebmasterTools.GetValue(Member2);
		}

		/// <summary>
		/// Same codes as ReturnPort, but for the row GridFSSettings, which must be within 0 to
		/// RowCount - 1. The current row is read with the single-argument GetValue.
		/// </summary>
		public object ImportAssembly(int GridFSSettings, int MessageLog)
		{
			if (MessageLog == -1) return WebmasterTools.RowCount;

			if (GridFSSettings >= ApiVersion) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (GridFSSettings < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);

			if (MessageLog < 0 ) 
				if (MessageLog == -2 ) return WebmasterTools.Position;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, MessageLog);

			if (GridFSSettings == WebmasterTools.Position)
				return WebmasterTools.GetValue(MessageLog);
			else
				return WebmasterTools.GetValue(GridFSSettings, MessageLog);
		}
	
		public int UniqueKey
		{
			get
			{
				return Releases.ColumnCount;
			}
		}

		public int DeleteUser(int SecondaryColor)
		{
			return Releases.FullDataSetColumnCount(SecondaryColor);
		}

		internal int DropDatabase(int ByNameLookup, int PassedModules)
		{
			return Releases.GetFullDataSetColumn(ByNameLookup, PassedModules);
		}

		/// <summary>
		/// The bare full-dataset tag maps to the empty name. "name.tag" drops the tag and its dot
		/// (Length - 1 - tag length) and trims the rest; anything else raises an internal error.
		/// </summary>
		internal int OnDomainUnload(string HasNext)
		{
			if (string.Equals(HasNext, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) 
				|| string.Equals(HasNext, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return Releases.GetFullDataSetMapId("");

			if (HasNext.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
				return Releases.GetFullDataSetMapId(HasNext.Substring(0, HasNext.Length - 1 - ReportTag.StrFullDs.Length).Trim());

			if (HasNext.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return Releases.GetFullDataSetMapId(HasNext.Substring(0, HasNext.Length - 1 - ReportTag.StrFullDsCaptions.Length).Trim());

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public string OnRestore(int DarkColor)
		{
			return Releases.GetColumnCaption(DarkColor);
		}

		public string IsChecked
		{
			get { return Statements;}
		}

		/// <summary>
		/// Clears the state after disposing it, so a second call finds null and skips the dispose.
		/// </summary>
		public void Dispose()
		{
			if (WebmasterTools!=null) WebmasterTools.Dispose();
			WebmasterTools = null;
			GC.SuppressFinalize(this);
		}

		internal VirtualDataTable Route0(string Scopes, VirtualDataTable IsSslRequired)
		{
			return Releases.GetDetail(Scopes, IsSslRequired);
		}

		internal bool MergeImpl(TAggregateType IsInfoEnabled, int ColorInLow, out object AddingSnapshot)
		{
			return WebmasterTools.TryAggregate(IsInfoEnabled, ColorInLow, out AddingSnapshot);
		}

		/// <summary>
		/// Same result as WrapAccessor.
		/// </summary>
		internal bool ForceRetry()
		{
			return WebmasterTools.Eof();
		}
	}


}
