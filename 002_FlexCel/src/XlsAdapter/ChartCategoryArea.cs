/*
 * Holds chart data classes, most with a method that builds a new instance field by field, and all
 * of them chart series data. SafeRaise keeps two lists: UpdateAddress holds series groups, and
 * Loading holds value series, each with a numeric key in DefaultCodecs. FromStrings adds a group
 * for a chart type and, for most types, TestMapDouble links that group by key to a pair of series
 * in Loading, creating the pair if needed. GetEventInfo turns a flat entry index into a group and
 * an entry within it. Several classes also pass their UsingNamespace field by ref to
 * UsingNamespace.MatchMethod, and copy it through UsingNamespace.TryReadLast.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class DepObjFixture
	{
		internal TypeOfField ForceDefault;
		internal FakeEvent CallFilters;
		internal bool? DivisionRole;
		internal FlexCel.Core.TObjectProperties VECTOR;
		internal FlexCel.Core.Derived AccountNumber;
		public UsingNamespace NodeProvider;
		/// <summary>
		/// Each reference field is passed through its own copy method only when it is set, so a
		/// null field stays null in the result instead of throwing.
		/// </summary>
		internal DepObjFixture TestHsl()
		{
			var Result = new DepObjFixture();

			Result.ForceDefault = ForceDefault == null? null: ForceDefault.ScaleScalar();
			Result.CallFilters = CallFilters == null? null: CallFilters.TryParseEnum();
			Result.VECTOR = VECTOR == null? null: (FlexCel.Core.TObjectProperties)VECTOR.Clone();
			Result.AccountNumber = AccountNumber.TestBadUpdate();
			Result.NodeProvider = UsingNamespace.TryReadLast(NodeProvider);
			return Result;
		}
		internal void CreateInsert(CaseExpr ItemBox)
		{
			// The field is passed by ref, so MatchMethod can replace the field itself and not only
			// change the object it points to.
			UsingNamespace.MatchMethod(ref this.NodeProvider, ItemBox);
		}
	}
	internal class FakeEvent
	{
		internal ListComparer GitTokenRoot;
		public UsingNamespace SenderName;
		internal FakeEvent TryParseEnum()
		{
			var Result = new FakeEvent();

			Result.GitTokenRoot = GitTokenRoot == null? null: GitTokenRoot.TrimLeft();
			Result.SenderName = UsingNamespace.TryReadLast(SenderName);
			return Result;
		}
		internal void GetConstructor(CaseExpr Questions)
		{
			UsingNamespace.MatchMethod(ref this.SenderName, Questions);
		}
		/// <summary>
		/// Returns false when GitTokenRoot is null, and also when both LogBox and AccessResult are
		/// null; one value present is enough for true.
		/// </summary>
		public bool IListRemoveAt()
		{
			return GitTokenRoot != null && (GitTokenRoot.LogBox != null || GitTokenRoot.AccessResult != null);
		}
	}
	internal class ListComparer
	{
		internal AnyNode? NodePool;
		internal FubuOwinHost? Finance;
		internal FubuOwinHost? AMOUNT;
		internal FubuOwinHost? ItemsAdded;
		internal FubuOwinHost? OldAuthors;
		internal double? ServerUserKey;
		internal double? GoodUri;
		internal double? LogBox;
		internal double? AccessResult;
		public UsingNamespace TestScopes;
		internal ListComparer()
		{}
		/// <summary>
		/// Every field is assigned as it stands except TestScopes, which goes through TryReadLast
		/// like the other classes' UsingNamespace fields.
		/// </summary>
		internal ListComparer TrimLeft()
		{
			return new ListComparer
			{ 
				NodePool = this.NodePool,
				Finance = this.Finance,
				AMOUNT = this.AMOUNT,
				ItemsAdded = this.ItemsAdded,
				OldAuthors = this.OldAuthors,
				ServerUserKey = this.ServerUserKey,
				GoodUri = this.GoodUri,
				LogBox = this.LogBox,
				AccessResult = this.AccessResult,
				TestScopes = UsingNamespace.TryReadLast(TestScopes),
			};
		}
		internal void InsertChild(CaseExpr WatermarkText)
		{
			UsingNamespace.MatchMethod(ref this.TestScopes, WatermarkText);
		}
	}
	internal class PackageService
	{
		internal long TypeMode;
		internal FlexCel.Core.TObjectProperties PreviewPlace;
		internal FlexCel.Core.Derived ExplicitRole;
		internal CopyDataStruct MemberIdString;
		internal NoRootModule DirtyBaseText;
		public UsingNamespace MustOverride;
		/// <summary>
		/// TypeMode is a plain long and is assigned directly; the reference fields keep the
		/// null-preserving pattern.
		/// </summary>
		internal PackageService CreateExpando()
		{
			var Result = new PackageService();

			Result.TypeMode = this.TypeMode;
			Result.PreviewPlace = PreviewPlace == null? null: (FlexCel.Core.TObjectProperties)PreviewPlace.Clone();
			Result.ExplicitRole = ExplicitRole.TestBadUpdate();

			Result.MemberIdString = MemberIdString == null? null: MemberIdString.NestedParens();
			Result.DirtyBaseText = DirtyBaseText == null? null: DirtyBaseText.TestNor();
			Result.MustOverride = UsingNamespace.TryReadLast(MustOverride);
			return Result;
		}
		internal void AcceptElements(CaseExpr IsMultiline)
		{
			UsingNamespace.MatchMethod(ref this.MustOverride, IsMultiline);
		}
	}
	internal class SafeRaise
	{
		internal FakeEvent GetConnection;

		internal FnMethod Packed;
		internal FlexCel.Core.TObjectProperties MvvmCross;
		public UsingNamespace ColumnJobName;
		/// <summary>
		/// Both lists are rebuilt element by element through each element's own virtual copy
		/// method: Whitespace2 for groups and SetFieldRVA for series. The copy therefore keeps each
		/// element's runtime subclass.
		/// </summary>
		internal SafeRaise ProcessScript()
		{
			var Result = new SafeRaise();
			Result.GetConnection = GetConnection == null? null: GetConnection.TryParseEnum();

			// Setting Capacity first lets the following Adds fill the list without regrowing it.
			Result.UpdateAddress.Capacity = this.UpdateAddress.Capacity;
			for (int i = 0; i < this.UpdateAddress.Count; i++)
			{
				Result.UpdateAddress.Add(this.UpdateAddress[i].Whitespace2());
			}
			Result.Loading.Capacity = this.Loading.Capacity;
			for (int i = 0; i < this.Loading.Count; i++)
			{
				Result.Loading.Add(this.Loading[i].SetFieldRVA());
			}

			Result.Packed = Packed == null? null: Packed.AddCandidates();
			Result.MvvmCross = MvvmCross == null? null: (FlexCel.Core.TObjectProperties)MvvmCross.Clone();
			Result.ColumnJobName = UsingNamespace.TryReadLast(ColumnJobName);
			return Result;
		}
		internal void SendIntroCard(CaseExpr IsOrganizer)
		{
			UsingNamespace.MatchMethod(ref this.ColumnJobName, IsOrganizer);
		}
		/// <summary>
		/// Groups are kept in the order FromStrings added them. TestMapDouble always links the last
		/// one.
		/// </summary>
		internal List<DebugType> UpdateAddress = new List<DebugType>();

		/// <summary>
		/// Walks the groups and subtracts each group's LoadInputFile count until the index falls
		/// inside one; RestCMD receives that group's position. Example: with counts 3 and 2, NSDiag
		/// 4 gives 4 ≥ 3, so Position becomes 1; then 1 &lt; 2, so RestCMD is 1 and entry 1 of the
		/// second group is returned. Groups with a count of 0 are passed over.
		/// </summary>
		public AjaxError GetEventInfo(int NSDiag, out int RestCMD)
		{
			if (UpdateAddress == null)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidIndex);

			var Position = NSDiag;
			for (int i = 0; i < UpdateAddress.Count; i++)
			{
				int SeriesCount = UpdateAddress[i].LoadInputFile();
				if (Position < SeriesCount)
				{
					RestCMD = i;
					return UpdateAddress[i].EnqueueCall(Position);
				}
				else
					Position -= SeriesCount;
			}

			// Reached when the index is at or past the total count of all groups.
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidIndex);
			// The out parameter must be assigned on every path that can complete, so these lines
			// follow the throw call.
			RestCMD = 0;
			return null;
		}

		/// <summary>
		/// Series are found by their DefaultCodecs key, not by position. Groups refer to them
		/// through the keys stored in Globals.
		/// </summary>
		internal List<FooRegistry> Loading = new List<FooRegistry>();

		/// <summary>
		/// Area, Bar and Line pass false to TestMapDouble, so the pair's first series is a
		/// HelperResult. Radar, Scatter, Stock and Bubble pass true, so both series are
		/// AXmlDocument. Pie adds a group with no link. CopyState picks which existing pair to
		/// reuse. Surface throws, and Unknown or any other value raises ErrInvalidChart.
		/// </summary>
		public void FromStrings(FlexCel.Core.TChartType InfoLink, int CopyState)
		{
			switch (InfoLink)
			{
				case FlexCel.Core.TChartType.Area:
					UpdateAddress.Add(new IndexOption());
					TestMapDouble(false, CopyState);
					break;

				case FlexCel.Core.TChartType.Bar:
					UpdateAddress.Add(new ArraySeq_float());
					TestMapDouble(false, CopyState);
					break;

				case FlexCel.Core.TChartType.Line:
					UpdateAddress.Add(new LoggingRule());
					TestMapDouble(false, CopyState);
					break;

				case FlexCel.Core.TChartType.Pie:
					UpdateAddress.Add(new UrlModel());
					break;

				case FlexCel.Core.TChartType.Radar:
					UpdateAddress.Add(new Performer());
					TestMapDouble(true, CopyState);
					break;

				case FlexCel.Core.TChartType.Scatter:
					UpdateAddress.Add(new EqualValidator());
					TestMapDouble(true, CopyState);
					break;

				case FlexCel.Core.TChartType.Stock:
					UpdateAddress.Add(new VenuesResponse ());
					TestMapDouble(true, CopyState);
					break;

				case FlexCel.Core.TChartType.Bubble:
					UpdateAddress.Add(new StdScheduler());
					TestMapDouble(true, CopyState);
					break;

				case FlexCel.Core.TChartType.Surface:
					throw new Exception("Surface charts are not currently supported.");
				case FlexCel.Core.TChartType.Unknown:
				default: 
					XlsAdapter.XlsMessages.ThrowException(XlsAdapter.XlsErr.ErrInvalidChart);
					break;
			}

		}

		/// <summary>
		/// Linear search that returns the position in Loading of the first series with key
		/// TodayLower, or -1 when there is none.
		/// </summary>
		public int GetFieldSetter(long TodayLower)
		{
			for (int i = 0; i < Loading.Count; i++)
			{
				if (TodayLower == Loading[i].DefaultCodecs)

					return i;
			}

			return -1;
		}

		/// <summary>
		/// Links the last added series with a pair of value series, creating the pair when it doesn't exist yet.
		/// </summary>
		/// <param name="MenuBar">True if both series of the pair are of the same kind.</param>
		/// <param name="FilePattern">Order of the pair to use.</param>
		private void TestMapDouble(bool MenuBar, int FilePattern)
		{
			// The set's count is the number of distinct pairs already used by groups. The group
			// just added has no Globals yet, so it is not counted. Example: one pair in use and
			// FilePattern 1 gives 1 ≥ 1, so a new pair is created; FilePattern 0 reuses the
			// existing pair.
			var StringToToken = TryReadFirst();
			long OpsLoader;
			long DebugScope;
			if (FilePattern >= StringToToken.Count)
			{
				FooRegistry MaybeType;

				if (MenuBar)
				{
					var NewSer1 = new AXmlDocument();
					NewSer1.DefaultCodecs = SetGamma();
					NewSer1.ActiveTypes = new MemberMapBase();
					NewSer1.ActiveTypes.CmapIndex = SomeEndpoint.IteratorScopes;
					Loading.Add(NewSer1);
					OpsLoader = NewSer1.DefaultCodecs;
					MaybeType = NewSer1;
				}
				else
				{
					var NewSer2 = new HelperResult();
					NewSer2.DefaultCodecs = SetGamma();
					NewSer2.ActiveTypes = new MemberMapBase();
					NewSer2.ActiveTypes.CmapIndex = SomeEndpoint.IteratorScopes;
					Loading.Add(NewSer2);
					OpsLoader = NewSer2.DefaultCodecs;
					MaybeType = NewSer2;
				}
				var NewSerS = new AXmlDocument();
				NewSerS.DefaultCodecs = SetGamma();
				NewSerS.ActiveTypes = new MemberMapBase();
				NewSerS.ActiveTypes.CmapIndex = SomeEndpoint.IteratorScopes;
				Loading.Add(NewSerS);
				// The two new series store each other's key in MD5NotPossible, which is how the
				// reuse branch later finds the second key of a pair.
				MaybeType.MD5NotPossible = NewSerS.DefaultCodecs;
				NewSerS.MD5NotPossible = OpsLoader;
				DebugScope = NewSerS.DefaultCodecs;
			}
			else
			{
				// The reuse branch reads the first key from the series found and the second key
				// from its MD5NotPossible partner link.
				int SeriesIndex = DependsOnIis(StringToToken, FilePattern);
				OpsLoader = Loading[SeriesIndex].DefaultCodecs;
				DebugScope = Loading[SeriesIndex].MD5NotPossible;
			}
			// Only a group deriving from DynUtils gets the link. Globals holds the first key and
			// then the second key, and TryReadFirst reads the first key back at index 0.
			if (UpdateAddress[UpdateAddress.Count - 1] is DynUtils ser)
				ser.Globals = new long []{OpsLoader, DebugScope};
		}

		/// <summary>
		/// Returns the real index of the n-th S or X series.
		/// </summary>
		/// <param name="ExitFlag">Set with the keys of the X series.</param>
		/// <param name="TokenValidator">Order of the serie.</param>
		private int DependsOnIis(System.Collections.Generic.HashSet<long> ExitFlag, int TokenValidator)
		{
			// Counts matches in Loading order. Example: keys 10, 11, 20, 21 with set {10, 20} and
			// TokenValidator 1: i=0 matches with Result 0, which is not 1, so Result becomes 1;
			// i=2 matches with Result 1, so 2 is returned. If there are too few matches,
			// ErrInternal is raised.
			int Result = 0;
			for (int i = 0; i < Loading.Count; i++)
			{
				if (ExitFlag.Contains(Loading[i].DefaultCodecs))
				{
					if (Result == TokenValidator) return i;
					Result++;
				}
			}

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return -1;
		}

		/// <summary>
		/// Returns a set with the keys of all the x series used by the chart.
		/// </summary>
		public System.Collections.Generic.HashSet<long> TryReadFirst()
		{
			var Result = new System.Collections.Generic.HashSet<long>();

			foreach (var Ser in this.UpdateAddress)
			{
				// Groups that are not DynUtils, or have no Globals yet, are skipped. The set
				// removes duplicates, so groups sharing one pair add a single key.
				if (Ser is not DynUtils SAx || SAx.Globals is null || SAx.Globals.Length == 0) continue;
				Result.Add(SAx.Globals[0]);
			}

			return Result;
		}


		/// <summary>
		/// One Random per instance, created with the default System.Random constructor.
		/// </summary>
		private readonly Random DevOpsScope = MembersMatch();

		/// <summary>
		/// Draws a key in [0, int.MaxValue) and replaces 0 with 41, so the result is never 0. On a
		/// collision it uses the largest existing key plus 1, which cannot collide. Example: keys 5
		/// and 9 exist and 9 is drawn, so 10 is returned.
		/// </summary>
		private long SetGamma()
		{
			long NewKey = DevOpsScope.Next(int.MaxValue);
			if (NewKey == 0) NewKey = 41;

			long MaxKeyValue = 0;
			bool AlreadyExists = false;
			for (int i = 0; i < Loading.Count; i++)
			{
				if (Loading[i].DefaultCodecs > MaxKeyValue)
					MaxKeyValue = Loading[i].DefaultCodecs;

				if (Loading[i].DefaultCodecs == NewKey)
					AlreadyExists = true;
			}

			if (AlreadyExists)
				NewKey = MaxKeyValue + 1;

			return NewKey;
		}

		private static System.Random MembersMatch()
		{
			return new System.Random();
		}
	}

	internal class CorSymAddrKind
	{
		internal long RawImports;
		internal bool PlWithMeta;
		internal ModelDto3 TypeInference2;
		public UsingNamespace Postfixes;
		internal CorSymAddrKind UriToName()
		{
			return new CorSymAddrKind
			{
				RawImports = this.RawImports,
				PlWithMeta = this.PlWithMeta,
				TypeInference2 = this.TypeInference2.FreezeList(),
				Postfixes = UsingNamespace.TryReadLast(Postfixes),
			};
		}
		internal void AssetRewrite(CaseExpr FirstExtent)
		{
			UsingNamespace.MatchMethod(ref this.Postfixes, FirstExtent);
		}
	}
	internal class MemberMapBase
	{
		internal double Queryable;
		internal SomeEndpoint CmapIndex;
		internal double? TypeLevel;
		internal double? GroupIncrease;
		public UsingNamespace TheEtagRequest;
		/// <summary>
		/// Every field is assigned directly except TheEtagRequest, which goes through TryReadLast.
		/// </summary>
		internal MemberMapBase AddPaintBrush()
		{
			return new MemberMapBase
			{
				Queryable = this.Queryable,
				CmapIndex = this.CmapIndex,
				GroupIncrease = this.GroupIncrease,
				TypeLevel = this.TypeLevel,
				TheEtagRequest = UsingNamespace.TryReadLast(TheEtagRequest),
			};
		}
		internal void PlusRegister1(CaseExpr WindowCommands)
		{
			UsingNamespace.MatchMethod(ref this.TheEtagRequest, WindowCommands);
		}
	}
	internal class TabGlyphRun
	{
		internal FakeEvent GotIndexes;
		internal TypeOfField FlagSynthetic;
		internal FlexCel.Core.TObjectProperties XmlSerializer;
		internal FlexCel.Core.Derived DisabledState;
		internal TabGlyphRun TestLength0()
		{
			var Result = new TabGlyphRun();

			Result.GotIndexes = GotIndexes == null? null: GotIndexes.TryParseEnum();
			Result.FlagSynthetic = FlagSynthetic == null? null: FlagSynthetic.ScaleScalar();
			Result.XmlSerializer = XmlSerializer == null? null: (FlexCel.Core.TObjectProperties)XmlSerializer.Clone();
			Result.DisabledState = DisabledState.TestBadUpdate();
			return Result;
		}
	}

	internal class HelperResult : FooRegistry
	{
		internal bool Nobody;
		internal ViewModel2 TheContainer;
		internal double TheThirdChain;
		internal long? ExecutionCount;
		internal long? TreeFlattener;
		internal bool ViewRenderers;
		public HelperResult() : base(CookieModel.InstallState)
		{
		}
		/// <summary>
		/// Result is handed to InsertRange before the fields declared in this class are assigned.
		/// </summary>
		internal HelperResult GetLeaseStatus()
		{

			var Result = new HelperResult();
			this.InsertRange(Result);
			Result.Nobody = this.Nobody;
			Result.TheContainer = this.TheContainer;
			Result.TheThirdChain = this.TheThirdChain;
			Result.ExecutionCount = this.ExecutionCount;
			Result.TreeFlattener = this.TreeFlattener;
			Result.ViewRenderers = this.ViewRenderers;
			return Result;
		}
		/// <summary>
		/// ProcessScript calls this on each Loading entry, so a HelperResult is copied as a
		/// HelperResult.
		/// </summary>
		internal override FooRegistry SetFieldRVA()
		{
			return GetLeaseStatus();
		}
	}

	internal class TryStatement : FooRegistry
	{
		internal bool LayoutTurkishF;
		internal FlexCel.Core.TDateUnits? OriginalAsset;
		internal double JumpListRaw;
		internal FlexCel.Core.TDateUnits? DeadThread;
		internal double NextPos;
		internal FlexCel.Core.TDateUnits? MapCount;
		/// <summary>
		/// Starts at 1, not 0, and the copy carries the current value over.
		/// </summary>
		internal double AttemptResolve = 1;
		public TryStatement() : base(CookieModel.TaggerSource)
		{
		}
		internal TryStatement IsWhitespace()
		{
			var Result = new TryStatement();
			this.InsertRange(Result);
			Result.LayoutTurkishF = this.LayoutTurkishF;
			Result.AttemptResolve = this.AttemptResolve;
			Result.OriginalAsset = this.OriginalAsset;
			Result.JumpListRaw = this.JumpListRaw;
			Result.DeadThread = this.DeadThread;
			Result.NextPos = this.NextPos;
			Result.MapCount = this.MapCount;
			return Result;
		}
		internal override FooRegistry SetFieldRVA()
		{
			return IsWhitespace();
		}
	}

	internal abstract class CollectionInfo:DynUtils
	{
		internal FlexCel.Core.TStackedMode CommonShPaths;
		internal bool ProjectWrite;
		internal OtherDest<V1Loader> ReloadCounter;
		internal FlexCel.Core.TObjectProperties LanguageRow;
		protected CollectionInfo()
			: base(FlexCel.Core.TChartType.Area)
		{
		}
		/// <summary>
		/// ExceptionTest4 handles the target first. Then this class's fields are assigned, and the
		/// entry list and properties are copied only when set.
		/// </summary>
		public void TestVerbose(CollectionInfo AddAnnotations)
		{
			ExceptionTest4(AddAnnotations);
			AddAnnotations.CommonShPaths = CommonShPaths;
			AddAnnotations.ProjectWrite = ProjectWrite;
			AddAnnotations.ReloadCounter = this.ReloadCounter == null? null: this.ReloadCounter.PutAsync();
			AddAnnotations.LanguageRow = LanguageRow == null? null: (FlexCel.Core.TObjectProperties)LanguageRow.Clone();
		}
		/// <summary>
		/// No list yet means 0 entries, so GetEventInfo moves past this group.
		/// </summary>
		public override int LoadInputFile()
		{
			if (ReloadCounter == null) return 0;
			return ReloadCounter.IsComment;
		}
		/// <summary>
		/// The list is created on first use, and each call appends one new V1Loader entry.
		/// </summary>
		public override void JoinScopes()
		{
			if (ReloadCounter == null)
				ReloadCounter = new OtherDest<V1Loader>();

			ReloadCounter.RenderCell(new V1Loader());
		}
		/// <summary>
		/// An index at or past the count is ignored, and so is a call when there is no list.
		/// </summary>
		public override void UpdateOffsets(int MapPath)
		{
			if (ReloadCounter != null && ReloadCounter.IsComment > MapPath) 
				ReloadCounter.EmptyIsNull(MapPath);
		}
		/// <summary>
		/// The list is indexed directly. GetEventInfo only calls this with an index below
		/// LoadInputFile's count, and that count is 0 when the list is null.
		/// </summary>
		public override AjaxError EnqueueCall(int NodeView)
		{
			return ReloadCounter[NodeView];
		}
	}

	internal class IndexOption:CollectionInfo
	{
		public IndexOption FormatLines()
		{
			var Result = new IndexOption();
			TestVerbose(Result);
			return Result;
		}
		public override DebugType Whitespace2()
		{
			return FormatLines();
		}
	}

	internal abstract class ServiceBuilder:DynUtils
	{
		internal FlexCel.Core.TStackedMode DefaultConfig;
		internal bool OverrunData;
		internal OtherDest<FooCommand> LogDelegate;
		internal FlexCel.Core.TObjectProperties PapePolicies;
		protected ServiceBuilder()
			: base(FlexCel.Core.TChartType.Line)
		{
		}
		/// <summary>
		/// Same scheme as CollectionInfo.TestVerbose, for Line groups whose entries are FooCommand.
		/// </summary>
		public void TestGenerate(ServiceBuilder StateReason)
		{
			ExceptionTest4(StateReason);
			StateReason.DefaultConfig = DefaultConfig;
			StateReason.OverrunData = OverrunData;
			StateReason.LogDelegate = this.LogDelegate == null? null: this.LogDelegate.PutAsync();
			StateReason.PapePolicies = PapePolicies == null? null: (FlexCel.Core.TObjectProperties)PapePolicies.Clone();
		}
		public override int LoadInputFile()
		{
			if (LogDelegate == null) return 0;
			return LogDelegate.IsComment;
		}
		/// <summary>
		/// The list is created on first use, and each call appends one new FooCommand entry.
		/// </summary>
		public override void JoinScopes()
		{
			if (LogDelegate == null)
				LogDelegate = new OtherDest<FooCommand>();

			LogDelegate.RenderCell(new FooCommand());
		}
		public override void UpdateOffsets(int OhlohUser)
		{
			if (LogDelegate != null && LogDelegate.IsComment > OhlohUser)
				LogDelegate.EmptyIsNull(OhlohUser);
		}
		public override AjaxError EnqueueCall(int FormsService)
		{
			return LogDelegate[FormsService];
		}
	}

	internal class LoggingRule:ServiceBuilder
	{
		internal FlexCel.Core.TObjectProperties HasElements;
		internal ItemToMapDto FForwarder;
		internal bool TryCast;
		internal bool StreamsStream;
		/// <summary>
		/// TestGenerate fills the ServiceBuilder fields first. The fields declared here are then
		/// copied, with the two reference fields copied only when set.
		/// </summary>
		public LoggingRule WrapQuery()
		{
			var Result = new LoggingRule();
			TestGenerate(Result);
			Result.HasElements = HasElements == null ? null : (FlexCel.Core.TObjectProperties)HasElements.Clone();
			Result.FForwarder = FForwarder == null ? null : FForwarder.InstallPackage();
			Result.TryCast = this.TryCast;
			Result.StreamsStream = this.StreamsStream;
			return Result;
		}
		public override DebugType Whitespace2()
		{
			return WrapQuery();
		}
	}
}
