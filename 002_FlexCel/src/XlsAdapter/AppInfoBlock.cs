/*
 * Lets each object here produce a new instance of its own type carrying its members: value members
 * are assigned, TObjectProperties members go through Clone, arrays are rebuilt slot by slot, and
 * other nested members go through their own duplicating helpers. Abstract bases fill a target
 * handed to them, and each concrete class creates that target with its own constructor and then
 * adds its own members, so a duplicate is built from the base outward. AstNode exposes child
 * AbsFixture elements through Containing and ReadIA64Image and forwards several calls to every
 * non-null element and then to DecimalType. AbsFixture forwards its own calls to
 * FormBoundary.DwReserved0 when both are set. Most classes also keep a ThreadScope member that
 * duplication passes through ThreadScope.EditHsl and that a Customer can update through
 * ThreadScope.CtorNullType.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class KeywordEntry
	{
		internal FlexCel.Core.TChartLegendPos RecOEM = FlexCel.Core.TChartLegendPos.Right;
		internal InventoryItem[] RequestUri;
		internal ActionCommand Tracks;
		internal bool? FCompGenx;
		internal FlexCel.Core.TObjectProperties TheVarSym;
		internal FlexCel.Core.DynamicLoader FlushDelay;
		public ThreadScope Fiber;
		/// <summary>
		/// Builds a new KeywordEntry member by member. RequestUri becomes a new array of the same
		/// length, and each slot holds that element's TestTwoInt64s result. Tracks and TheVarSym
		/// are duplicated only when set. A null RequestUri stays null rather than becoming an empty
		/// array.
		/// </summary>
		internal KeywordEntry GetArrayRank()
		{

			var ReturnType = new KeywordEntry();
			ReturnType.RecOEM = this.RecOEM;
			if (RequestUri != null)
			{
				ReturnType.RequestUri = new InventoryItem[RequestUri.Length];
				for (int i = 0; i < RequestUri.Length; i++)
				{
					ReturnType.RequestUri[i] = RequestUri[i].TestTwoInt64s();
				}
			}
			if (Tracks != null)
			{
				ReturnType.Tracks = Tracks.LoadSession();
			}
			ReturnType.FCompGenx = FCompGenx;
			if (TheVarSym != null)
			{
				ReturnType.TheVarSym = (FlexCel.Core.TObjectProperties)TheVarSym.Clone();
			}
			ReturnType.FlushDelay = FlushDelay.WriteNull();
			ReturnType.Fiber = ThreadScope.EditHsl(Fiber);
			return ReturnType;
		}

		/// <summary>
		/// Fiber is passed by reference so ThreadScope.CtorNullType can replace the field itself,
		/// not only a local copy of it; the same pattern recurs in the other classes here.
		/// </summary>
		internal void OnMoveCaret(Customer PurgingStorage)
		{
			ThreadScope.CtorNullType(ref Fiber, PurgingStorage);
		}
	}

	/// <summary>
	/// Being a struct, a DockDelegate is copied on assignment; GetJobNames additionally replaces
	/// ReturnUrlKey with what WriteNull returns for it.
	/// </summary>
	internal struct DockDelegate
	{
		internal FlexCel.Core.DynamicLoader ReturnUrlKey;
		internal DockDelegate GetJobNames()
		{
			return new DockDelegate { ReturnUrlKey = ReturnUrlKey.WriteNull() };
		}
	}

	internal class InventoryItem
	{
		internal long NoRepeat;
		internal bool PackageFolder;
		internal DockDelegate SEMICOLON;
		public ThreadScope MethodFilters;
		/// <summary>
		/// Called by KeywordEntry.GetArrayRank for every RequestUri slot. NoRepeat and
		/// PackageFolder are assigned by value, SEMICOLON is rebuilt through GetJobNames, and
		/// MethodFilters goes through ThreadScope.EditHsl.
		/// </summary>
		internal InventoryItem TestTwoInt64s()
		{
			return new InventoryItem
				{
					NoRepeat = NoRepeat,
					PackageFolder = PackageFolder,
					SEMICOLON = SEMICOLON.GetJobNames(),
					MethodFilters = ThreadScope.EditHsl(MethodFilters)
				};
		}
		internal void CompileSource(Customer OmitRootObject)
		{
			ThreadScope.CtorNullType(ref MethodFilters, OmitRootObject);
		}
	}

	/// <summary>
	/// Base for objects whose NullCheck returns a duplicate; each subclass creates the new instance
	/// and calls GetAvatar to fill the members declared here.
	/// </summary>
	internal abstract class FormatterBase
	{
		internal FlexCel.Core.TTickType InChar = FlexCel.Core.TTickType.Outside;
		internal FlexCel.Core.TAxisLabelPosition Chars = FlexCel.Core.TAxisLabelPosition.NextToAxis;
		internal long LineStartPos;
		internal ServiceSuspend LineTrackers;
		internal bool NotModified304;
		internal ContentFolder TableNameRegex;
		internal FlexCel.Core.TObjectProperties SingletonOnly;
		internal FlexCel.Core.TObjectProperties FromIdProperty;
		internal BsonSerializer Prepares2;
		internal NewsClient OAKLEY768;
		internal FlexCel.Core.TTickType PftNonZero;
		internal FlexCel.Core.TObjectProperties PopupDefault;
		internal FlexCel.Core.DynamicLoader Ldvirtftn;
		internal long Assocs;
		internal GuidParser ScrollTarget;
		internal double CmdPrototype;
		public ThreadScope Compact;

		/// <summary>
		/// Readonly and set only by the constructor, whose argument each subclass fixes; GetAvatar
		/// therefore cannot copy it, and a duplicate gets it from its own constructor.
		/// </summary>
		internal readonly CacheDecorator HttpPortJson;

		protected FormatterBase(CacheDecorator TheInt2)
		{
			HttpPortJson = TheInt2;
		}

		/// <summary>
		/// Fills the target with every member of this class except HttpPortJson. When a source
		/// member is null, the guarded branches leave the target's value as it was, which is null
		/// only for a freshly constructed target. TableNameRegex, OAKLEY768 and ScrollTarget are
		/// assigned directly, without a duplicating call.
		/// </summary>
		internal void GetAvatar(FormatterBase LocalVarToken)
		{
			LocalVarToken.LineStartPos = LineStartPos;
			if (LineTrackers != null)
			{
				LocalVarToken.LineTrackers = LineTrackers.AppendCookies();
			}
			LocalVarToken.NotModified304 = NotModified304;
			LocalVarToken.TableNameRegex = TableNameRegex;
			if (SingletonOnly != null)
			{
				LocalVarToken.SingletonOnly = (FlexCel.Core.TObjectProperties)SingletonOnly.Clone();
			}
			if (FromIdProperty != null)
			{
				LocalVarToken.FromIdProperty = (FlexCel.Core.TObjectProperties)FromIdProperty.Clone();
			}
			if (Prepares2 != null)
			{
				LocalVarToken.Prepares2 = Prepares2.TestFloor();
			}
			LocalVarToken.OAKLEY768 = OAKLEY768;
			LocalVarToken.InChar = InChar;
			LocalVarToken.PftNonZero = PftNonZero;
			LocalVarToken.Chars = Chars;
			if (PopupDefault != null)
			{
				LocalVarToken.PopupDefault = (FlexCel.Core.TObjectProperties)PopupDefault.Clone();
			}
			LocalVarToken.Ldvirtftn = Ldvirtftn.WriteNull();
			LocalVarToken.Assocs = Assocs;
			LocalVarToken.ScrollTarget = ScrollTarget;
			LocalVarToken.CmdPrototype = CmdPrototype;
			LocalVarToken.Compact = ThreadScope.EditHsl(Compact);
		}

		internal void SelectNode(Customer CardText)
		{
			ThreadScope.CtorNullType(ref Compact, CardText);
		}

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		internal virtual TcpAuthRequest IsGlobal()
		{
			return null;
		}

		/// <summary>
		/// Each concrete subclass returns a duplicate of itself here, typed as the base.
		/// </summary>
		internal abstract FormatterBase NullCheck();
	}

	internal class VectorParent : FormatterBase
	{
		internal bool OutlookTaskUrl;
		internal OPWrapper3 Unmanaged;
		internal double DockBarItem;
		internal long? Warnings;
		internal long? NoPeriod;
		internal bool MainTryCatch;

		/// <summary>
		/// Fixes HttpPortJson to CacheDecorator.UseCredentials for every VectorParent, including
		/// duplicates.
		/// </summary>
		public VectorParent() : base(CacheDecorator.UseCredentials)
		{
		}
		/// <summary>
		/// The constructor runs first and sets HttpPortJson, then GetAvatar fills the shared
		/// members, and only then are this class's own members assigned; Unmanaged is shared by
		/// assignment rather than duplicated.
		/// </summary>
		internal VectorParent RequestWrote()
		{
			var ReturnType = new VectorParent();
			this.GetAvatar(ReturnType);
			ReturnType.OutlookTaskUrl = OutlookTaskUrl;
			ReturnType.Unmanaged = Unmanaged;
			ReturnType.DockBarItem = DockBarItem;
			ReturnType.Warnings = Warnings;
			ReturnType.NoPeriod = NoPeriod;
			ReturnType.MainTryCatch = MainTryCatch;

			return ReturnType;
		}
		internal override FormatterBase NullCheck()
		{
			return this.RequestWrote();
		}
	}

	internal class CommitInfo : FormatterBase
	{
		internal long? Iscarded;
		internal long? Event9;

		/// <summary>
		/// Fixes HttpPortJson to CacheDecorator.CurrentStream for every CommitInfo, so duplicates
		/// keep that value.
		/// </summary>
		public CommitInfo() : base(CacheDecorator.CurrentStream)
		{
		}
		internal CommitInfo SiteResource()
		{
			var ReturnType = new CommitInfo();
			this.GetAvatar(ReturnType);
			ReturnType.Iscarded = Iscarded;
			ReturnType.Event9 = Event9;
			return ReturnType;
		}
		internal override FormatterBase NullCheck()
		{
			return this.SiteResource();
		}
	}
	/// <summary>
	/// Base for nodes that own an indexed list of AbsFixture elements plus an optional DecimalType.
	/// Every broadcast method walks the indexes 0 to Containing() minus 1, skips null elements, and
	/// then calls DecimalType last.
	/// </summary>
	internal abstract class AstNode
	{
		/// <summary>
		/// Readonly and supplied by each subclass constructor (Line, Pie, Bar, Surface or Bubble),
		/// so TestIfContext never copies it.
		/// </summary>
		internal readonly FlexCel.Core.TChartType FolderOpen;
		internal SchemaHelper DecimalType;
		public ThreadScope ExternalIpEnv;

		protected AstNode(FlexCel.Core.TChartType GuidId)
		{
			this.FolderOpen = GuidId;
		}
		/// <summary>
		/// Fills only DecimalType and ExternalIpEnv on the target. A null DecimalType leaves the
		/// target's own value untouched.
		/// </summary>
		public void TestIfContext(AstNode Encyclopedia)
		{
			if (DecimalType != null)
			{
				Encyclopedia.DecimalType = DecimalType.AddCookie();
			}
			Encyclopedia.ExternalIpEnv = ThreadScope.EditHsl(ExternalIpEnv);
		}

		/// <summary>
		/// Returns a new array with the same values, so changing one array never affects the other.
		/// For example, [3, 7] yields a separate [3, 7]. Null input gives null, and an empty array
		/// gives a new empty array.
		/// </summary>
		public long[] EnumEventProps(long[] HomePath)
		{
			if (HomePath == null) return null;

			long[] Tmp = new long[HomePath.Length];
			HomePath.CopyTo(Tmp, 0);
			return Tmp;
		}
		internal void FindWord4(Customer BadExtension)
		{
			ThreadScope.CtorNullType(ref ExternalIpEnv, BadExtension);
		}

		/// <summary>
		/// Subclasses return a duplicate of the concrete node here.
		/// </summary>
		public abstract AstNode TypeForward2();
		/// <summary>
		/// Element count used as the loop bound by every broadcast method below; it is re-evaluated
		/// on each pass.
		/// </summary>
		public abstract int Containing();
		/// <summary>
		/// Element at an index from 0 to Containing() minus 1; it may be null, which the broadcast
		/// loops check for.
		/// </summary>
		public abstract AbsFixture ReadIA64Image(int ToolWindow);
		public abstract void SimpleFieldSet();
		/// <summary>
		/// Subclasses act only when they hold more elements than the argument.
		/// </summary>
		public abstract void TestRename(int CONFUSED);

		/// <summary>
		/// Calls DeleteProject on each non-null element in index order, then IsMacro on DecimalType
		/// if it is set. ReadIA64Image is evaluated twice per index, once for the null check and
		/// once for the call.
		/// </summary>
		internal void DefaultFor(FlexCel.Core.TXlsCellRange Recoverable, int NamedProperty, int EmailLink, MvxImageCache CurrentDomain)
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null)
				{
					ReadIA64Image(i).DeleteProject(Recoverable, NamedProperty, EmailLink, CurrentDomain);
				}
			}
			if (DecimalType != null)
			{
				DecimalType.IsMacro(Recoverable, NamedProperty, EmailLink, CurrentDomain);
			}
		}
		/// <summary>
		/// Same order as DefaultFor, forwarding to ReadMaxKey on elements and Feature on
		/// DecimalType.
		/// </summary>
		internal void AssertAreEqual(FlexCel.Core.TXlsCellRange SendEmails, int HostScreen, int SafePaths, MvxImageCache VarianceToken)
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null)
				{
					ReadIA64Image(i).ReadMaxKey(SendEmails, HostScreen, SafePaths, VarianceToken);
				}
			}
			if (DecimalType != null)
			{
				DecimalType.Feature(SendEmails, HostScreen, SafePaths, VarianceToken);
			}
		}
		/// <summary>
		/// Same order, with FlushAsync on elements and AddPluralRule on DecimalType.
		/// </summary>
		internal void BeginInvoke(string TildeToken, string TriggerFlags)
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null)
				{
					ReadIA64Image(i).FlushAsync(TildeToken, TriggerFlags);
				}
			}
			if (DecimalType != null)
			{
				DecimalType.AddPluralRule(TildeToken, TriggerFlags);
			}
		}
		/// <summary>
		/// Same order, with ResetNotebook on elements and GetTaskType on DecimalType.
		/// </summary>
		internal void GetMock(MvxImageCache CompletionTime)
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null)
				{
					ReadIA64Image(i).ResetNotebook(CompletionTime);
				}
			}
			if (DecimalType != null)
			{
				DecimalType.GetTaskType(CompletionTime);
			}
		}
		/// <summary>
		/// Same order, with Intersects on elements and SetContext on DecimalType.
		/// </summary>
		internal void AddAzureAd()
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null)
				{
					ReadIA64Image(i).Intersects();
				}
			}
			if (DecimalType != null)
			{
				DecimalType.SetContext();
			}
		}
		/// <summary>
		/// Same order, with ListTables on elements and SetPassword on DecimalType.
		/// </summary>
		internal void Forward4(int IsArbiterOnly, int DateEntered, MvxImageCache Truncated)
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null)
				{
					ReadIA64Image(i).ListTables(IsArbiterOnly, DateEntered, Truncated);
				}
			}
			if (DecimalType != null)
			{
				DecimalType.SetPassword(IsArbiterOnly, DateEntered, Truncated);
			}
		}
		/// <summary>
		/// Stops at the first element whose AddData is true. For example, with elements [null, A
		/// false, B true, C], A and B are asked, true is returned, and neither C nor DecimalType is
		/// consulted. False is returned only when every element and DecimalType decline or are
		/// absent.
		/// </summary>
		internal bool GetFormatters()
		{
			for (int i = 0; i < Containing(); i++)
			{
				if (ReadIA64Image(i) != null && ReadIA64Image(i).AddData())
				{
					return true;
				}
			}
			if (DecimalType != null && DecimalType.FindAllValues())
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Adds the NewPosition array to the node base.
	/// </summary>
	internal abstract class Css3Fixture : AstNode
	{
		internal long[] NewPosition;

		internal Css3Fixture(FlexCel.Core.TChartType Dependency)
			: base(Dependency)
		{ }
		/// <summary>
		/// Fills the AstNode part first, then gives the target its own NewPosition array, so the
		/// two nodes never share it.
		/// </summary>
		public void PerformPaste(Css3Fixture ClientApp)
		{
			this.TestIfContext(ClientApp);
			ClientApp.NewPosition = this.EnumEventProps(this.NewPosition);
		}
	}

	internal class AttachedEvent : SnToolTask
	{
		/// <summary>
		/// Creates a new AttachedEvent and lets InvocableRule2 fill it from this instance.
		/// </summary>
		public AttachedEvent StatusMessage1()
		{
			AttachedEvent ReturnType = new AttachedEvent();
			this.InvocableRule2(ReturnType);
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return this.StatusMessage1();
		}
	}

	/// <summary>
	/// Node fixed to TChartType.Line whose elements live in NormalPosition.
	/// </summary>
	internal abstract class RopeCacheEntry : Css3Fixture
	{
		internal FlexCel.Core.TStackedMode BuildContent;
		internal bool DesiredXPos;
		internal ViewRenderer<AFunction> NormalPosition;
		internal FlexCel.Core.TObjectProperties TAKING;

		protected RopeCacheEntry()
			: base(FlexCel.Core.TChartType.Line)
		{
		}
		/// <summary>
		/// After the shared members, NormalPosition is duplicated through OnFrameLeave and TAKING
		/// through Clone, each only when set.
		/// </summary>
		public void StringCompare(RopeCacheEntry TypeFullName)
		{
			PerformPaste(TypeFullName);
			TypeFullName.BuildContent = BuildContent;
			TypeFullName.DesiredXPos = DesiredXPos;
			if (NormalPosition != null)
			{
				TypeFullName.NormalPosition = NormalPosition.OnFrameLeave();
			}
			if (TAKING != null)
			{
				TypeFullName.TAKING = (FlexCel.Core.TObjectProperties)TAKING.Clone();
			}
		}
		/// <summary>
		/// Zero while the list has never been created, so the broadcast loops do nothing.
		/// </summary>
		public override int Containing()
		{
			if (NormalPosition == null) return 0;
			return NormalPosition.MappedType;
		}
		/// <summary>
		/// Creates the list on first use, then hands it a new AFunction through HasExtension.
		/// </summary>
		public override void SimpleFieldSet()
		{
			if (NormalPosition == null) NormalPosition = new ViewRenderer<AFunction>();
			NormalPosition.HasExtension(new AFunction());
		}
		/// <summary>
		/// With 5 elements, TestRename(3) calls TestRange(3), while TestRename(5) or TestRename(7)
		/// does nothing. With no list it also does nothing.
		/// </summary>
		public override void TestRename(int IsNative)
		{
			if (NormalPosition != null && NormalPosition.MappedType > IsNative)
			{
				NormalPosition.TestRange(IsNative);
			}
		}
		/// <summary>
		/// Indexes without a null check; AstNode's loops call this only after Containing() reported
		/// a nonzero count, which requires NormalPosition to exist.
		/// </summary>
		public override AbsFixture ReadIA64Image(int Humidity)
		{
			return NormalPosition[Humidity];
		}
	}

	/// <summary>
	/// Stand-alone member set whose VnodeProcess starts at 1.5 until RequestStart copies another
	/// value over it.
	/// </summary>
	internal class IndexerExpr
	{
		internal double VnodeProcess = 1.5;
		internal FlexCel.Core.TObjectProperties QueueNotFound;
		internal FlexCel.Core.TObjectProperties SpeechRegion;
		public ThreadScope IsInUse;
		public IndexerExpr RequestStart()
		{
			var ReturnType = new IndexerExpr();
			ReturnType.VnodeProcess = this.VnodeProcess;
			if (QueueNotFound != null)
			{
				ReturnType.QueueNotFound = (FlexCel.Core.TObjectProperties)QueueNotFound.Clone();
			}
			if (SpeechRegion != null)
			{
				ReturnType.SpeechRegion = (FlexCel.Core.TObjectProperties)SpeechRegion.Clone();
			}
			ReturnType.IsInUse = ThreadScope.EditHsl(IsInUse);
			return ReturnType;
		}

		internal void CreateChannel(Customer SitePrecedence)
		{
			ThreadScope.CtorNullType(ref IsInUse, SitePrecedence);
		}
	}

	internal class ThreadSafeList : RopeCacheEntry
	{
		internal double DarkYellow = 1.5;
		/// <summary>
		/// Builds on StringCompare, then copies DarkYellow, which otherwise starts at 1.5.
		/// </summary>
		public ThreadSafeList CheckField()
		{
			var ReturnType = new ThreadSafeList();
			this.StringCompare(ReturnType);
			ReturnType.DarkYellow = this.DarkYellow;
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return CheckField();
		}
	}

	/// <summary>
	/// Node fixed to TChartType.Pie whose elements live in IsDBNullMethod; it derives from AstNode
	/// directly, so it has no NewPosition array.
	/// </summary>
	internal abstract class CtorDelegate : AstNode
	{
		internal bool NoNewTime;
		internal ViewRenderer<Source2> IsDBNullMethod;
		protected CtorDelegate()
			: base(FlexCel.Core.TChartType.Pie)
		{

		}
		/// <summary>
		/// IsDBNullMethod is duplicated only when set; otherwise the target keeps whatever it had.
		/// </summary>
		public void BindGetMember(CtorDelegate IsPinned)
		{
			TestIfContext(IsPinned);
			IsPinned.NoNewTime = NoNewTime;
			if (IsDBNullMethod != null)
			{
				IsPinned.IsDBNullMethod = IsDBNullMethod.OnFrameLeave();
			}
		}
		/// <summary>
		/// The list members below follow the same rules as in RopeCacheEntry, applied to
		/// IsDBNullMethod.
		/// </summary>
		public override int Containing()
		{
			if (IsDBNullMethod == null) return 0;
			return IsDBNullMethod.MappedType;
		}
		public override void SimpleFieldSet()
		{
			if (IsDBNullMethod == null) IsDBNullMethod = new ViewRenderer<Source2>();
			IsDBNullMethod.HasExtension(new Source2());
		}
		public override void TestRename(int EncryptedKey)
		{
			if (IsDBNullMethod != null && IsDBNullMethod.MappedType > EncryptedKey)
			{
				IsDBNullMethod.TestRange(EncryptedKey);
			}
		}
		public override AbsFixture ReadIA64Image(int AreChanged)
		{
			return IsDBNullMethod[AreChanged];
		}
	}

	internal class PanoramaTile : CtorDelegate
	{
		internal int Iso8601;
		internal double OneToOne = 0.1;

		/// <summary>
		/// Copies Iso8601 and OneToOne after the shared CtorDelegate members; OneToOne starts at
		/// 0.1 on a new instance.
		/// </summary>
		public PanoramaTile EqualsAny()
		{
			var ReturnType = new PanoramaTile();
			this.BindGetMember(ReturnType);
			ReturnType.Iso8601 = Iso8601;
			ReturnType.OneToOne = OneToOne;
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return EqualsAny();
		}
	}

	internal class ObjChain2 : CtorDelegate
	{
		internal Heartbeat StartRowKey;
		internal double OutKeywordRole = 1.5;
		internal ModelWithGuid FnDo20;
		internal double StatementMode;
		internal long[] TheAddress;
		internal double Rocket = 0.75;

		/// <summary>
		/// Created with each instance and readonly, so a duplicate fills its own list instead of
		/// sharing this one.
		/// </summary>
		internal readonly System.Collections.Generic.List<FlexCel.Core.TObjectProperties> Level3 = new System.Collections.Generic.List<FlexCel.Core.TObjectProperties>();

		/// <summary>
		/// TheAddress gets its own array through EnumEventProps, and every Level3 entry is cloned
		/// into the new list in the same order. StartRowKey and FnDo20 are assigned directly.
		/// </summary>
		public ObjChain2 BindSingle()
		{
			var ReturnType = new ObjChain2();
			this.BindGetMember(ReturnType);
			ReturnType.StartRowKey = StartRowKey;
			ReturnType.OutKeywordRole = OutKeywordRole;
			ReturnType.FnDo20 = FnDo20;
			ReturnType.StatementMode = StatementMode;
			ReturnType.TheAddress = this.EnumEventProps(TheAddress);
			ReturnType.Rocket = Rocket;
			if (Level3 != null)
			{
				for (int i = 0; i < Level3.Count; i++)
				{
					ReturnType.Level3.Add((FlexCel.Core.TObjectProperties)Level3[i].Clone());
				}
			}
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return BindSingle();
		}
	}

	/// <summary>
	/// Node fixed to TChartType.Bar whose elements live in AlreadExists. AfterInsertion starts as
	/// SimpleFunction.Gen0ItemsCount.
	/// </summary>
	internal abstract class SourceItem : Css3Fixture
	{
		internal FlexCel.Core.TStackedMode MyAmbrosia;
		internal SimpleFunction AfterInsertion = SimpleFunction.Gen0ItemsCount;
		internal bool Postfix;
		internal ViewRenderer<JsonReader> AlreadExists;

		protected SourceItem()
			: base(FlexCel.Core.TChartType.Bar)
		{ }
		/// <summary>
		/// Copies the value members and duplicates AlreadExists only when set, after PerformPaste
		/// has handled the shared members.
		/// </summary>
		public void TryMasterJoin(SourceItem IsEmptyTag)
		{
			PerformPaste(IsEmptyTag);
			IsEmptyTag.AfterInsertion = AfterInsertion;
			IsEmptyTag.MyAmbrosia = MyAmbrosia;
			IsEmptyTag.Postfix = Postfix;
			if (AlreadExists != null)
			{
				IsEmptyTag.AlreadExists = AlreadExists.OnFrameLeave();
			}
		}
		public override int Containing()
		{
			if (AlreadExists == null) return 0;
			return AlreadExists.MappedType;
		}
		public override void SimpleFieldSet()
		{
			if (AlreadExists == null) AlreadExists = new ViewRenderer<JsonReader>();
			AlreadExists.HasExtension(new JsonReader());
		}
		public override void TestRename(int ShowIcon)
		{
			if (AlreadExists != null && AlreadExists.MappedType > ShowIcon)
			{
				AlreadExists.TestRange(ShowIcon);
			}
		}
		public override AbsFixture ReadIA64Image(int MapBsonArrayTo)
		{
			return AlreadExists[MapBsonArrayTo];
		}
	}

	internal class ComposedType : SourceItem
	{
		internal double TrialsCount = 1.5;
		internal double StructFields = 1.5;
		internal AsyncEndpoint NestedMask;
		/// <summary>
		/// TrialsCount and StructFields start at 1.5 unless copied here. NestedMask is assigned
		/// directly.
		/// </summary>
		public ComposedType AsString()
		{
			var ReturnType = new ComposedType();
			TryMasterJoin(ReturnType);
			ReturnType.TrialsCount = TrialsCount;
			ReturnType.StructFields = StructFields;
			ReturnType.NestedMask = NestedMask;
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return AsString();
		}
	}

	/// <summary>
	/// Node fixed to TChartType.Surface whose elements live in SourceBundle; it also holds an
	/// IntentProperty array.
	/// </summary>
	internal abstract class SubDest2 : Css3Fixture
	{
		internal bool NameConfigName;
		internal ViewRenderer<SystemSettings> SourceBundle;
		internal BlockContext[] IntentProperty;

		protected SubDest2()
			: base(FlexCel.Core.TChartType.Surface)
		{
		}
		/// <summary>
		/// Returns a new array of the same length whose slots hold each element's TestArgb result,
		/// so a 3-element input gives 3 calls. Null input gives null.
		/// </summary>
		public BlockContext[] GetSpans8(BlockContext[] OpenFileImpl)
		{
			if (OpenFileImpl == null) return null;

			BlockContext[] Tmp = new BlockContext[OpenFileImpl.Length];
			for (int i = 0; i < OpenFileImpl.Length; i++)
			{
				Tmp[i] = OpenFileImpl[i].TestArgb();
			}
			return Tmp;
		}
		/// <summary>
		/// IntentProperty is rebuilt through GetSpans8, and SourceBundle is duplicated only when
		/// set.
		/// </summary>
		public void CreateIfNeeded(SubDest2 LogsDir)
		{
			this.PerformPaste(LogsDir);
			LogsDir.NameConfigName = NameConfigName;
			if (SourceBundle != null)
			{
				LogsDir.SourceBundle = SourceBundle.OnFrameLeave();
			}
			LogsDir.IntentProperty = this.GetSpans8(IntentProperty);
		}
		public override int Containing()
		{
			if (SourceBundle == null) return 0;
			return SourceBundle.MappedType;
		}
		public override void SimpleFieldSet()
		{
			if (SourceBundle == null) SourceBundle = new ViewRenderer<SystemSettings>();
			SourceBundle.HasExtension(new SystemSettings());
		}
		public override void TestRename(int Frontbrakes)
		{
			if (SourceBundle != null && SourceBundle.MappedType > Frontbrakes)
			{
				SourceBundle.TestRange(Frontbrakes);
			}
		}
		public override AbsFixture ReadIA64Image(int WaitingForLock)
		{
			return SourceBundle[WaitingForLock];
		}
	}

	internal class CommandLine : SubDest2
	{
		/// <summary>
		/// Adds no members, so the duplicate holds exactly what CreateIfNeeded carries over;
		/// MinimalCorlib below works the same way.
		/// </summary>
		public CommandLine CommentsInUrl()
		{
			CommandLine ReturnType = new CommandLine();
			CreateIfNeeded(ReturnType);
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return CommentsInUrl();
		}
	}

	internal class MinimalCorlib : SubDest2
	{
		public MinimalCorlib ConvertMode()
		{
			MinimalCorlib ReturnType = new MinimalCorlib();
			CreateIfNeeded(ReturnType);
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return ConvertMode();
		}
	}

	/// <summary>
	/// Node fixed to TChartType.Bubble that implements the list members itself over ThumbMaxSize.
	/// BackGc starts at 1.0.
	/// </summary>
	internal class EvalCollection : Css3Fixture
	{
		internal double BackGc = 1.0;
		internal bool ExecuteImpl;
		internal ViewRenderer<BaseDto> ThumbMaxSize;
		internal bool MyNullableInt;
		internal bool CharsUsed;
		internal ProfilingLevel BoundRemotely;

		public EvalCollection()
			: base(FlexCel.Core.TChartType.Bubble)
		{
		}
		/// <summary>
		/// PerformPaste runs first, then ThumbMaxSize is duplicated when set and the flags, BackGc
		/// and BoundRemotely are assigned.
		/// </summary>
		public EvalCollection AnchorPoint1()
		{
			EvalCollection ReturnType = new EvalCollection();
			this.PerformPaste(ReturnType);
			ReturnType.ExecuteImpl = ExecuteImpl;
			if (ThumbMaxSize != null)
			{
				ReturnType.ThumbMaxSize = ThumbMaxSize.OnFrameLeave();
			}
			ReturnType.MyNullableInt = MyNullableInt;
			ReturnType.BackGc = BackGc;
			ReturnType.CharsUsed = CharsUsed;
			ReturnType.BoundRemotely = BoundRemotely;
			return ReturnType;
		}
		public override AstNode TypeForward2()
		{
			return AnchorPoint1();
		}
		public override int Containing()
		{
			if (ThumbMaxSize == null) return 0;
			return ThumbMaxSize.MappedType;
		}
		public override void SimpleFieldSet()
		{
			if (ThumbMaxSize == null) ThumbMaxSize = new ViewRenderer<BaseDto>();
			ThumbMaxSize.HasExtension(new BaseDto());
		}
		public override void TestRename(int ForwardMessage)
		{
			if (ThumbMaxSize != null && ThumbMaxSize.MappedType > ForwardMessage)
			{
				ThumbMaxSize.TestRange(ForwardMessage);
			}
		}
		public override AbsFixture ReadIA64Image(int CaretBlinkTime)
		{
			return ThumbMaxSize[CaretBlinkTime];
		}
	}

	/// <summary>
	/// Element type held in the node lists. Its forwarding methods act only when FormBoundary and
	/// its DwReserved0 are both set.
	/// </summary>
	internal abstract class AbsFixture
	{
		internal long TimeoutOffset;
		internal long IsPrimary;
		internal LeafVFuncTab FormBoundary;
		internal FlexCel.Core.TObjectProperties AbandonMessage;
		public ThreadScope SchemeField;

		/// <summary>
		/// Subclasses return a new, empty instance of their own type; BasicQuerying fills it.
		/// </summary>
		public abstract AbsFixture CreateAnchor();

		/// <summary>
		/// Fills the target with the members declared here; FormBoundary is duplicated through
		/// Forward2 and AbandonMessage through Clone only when set. Being virtual, an override can
		/// add the members of a subclass.
		/// </summary>
		public virtual void BeginMethod(AbsFixture IntroSent)
		{
			IntroSent.TimeoutOffset = TimeoutOffset;
			IntroSent.IsPrimary = IsPrimary;
			if (FormBoundary != null)
			{
				IntroSent.FormBoundary = FormBoundary.Forward2();
			}
			if (AbandonMessage != null)
			{
				IntroSent.AbandonMessage = (FlexCel.Core.TObjectProperties)AbandonMessage.Clone();
			}
			IntroSent.SchemeField = ThreadScope.EditHsl(SchemeField);
		}

		/// <summary>
		/// CreateAnchor runs first so the result has the caller's concrete type; BeginMethod then
		/// fills it.
		/// </summary>
		public AbsFixture BasicQuerying()
		{
			AbsFixture ReturnType = CreateAnchor();
			BeginMethod(ReturnType);
			return ReturnType;
		}
		internal void TestFile(Customer ItemsInflight)
		{
			ThreadScope.CtorNullType(ref SchemeField, ItemsInflight);
		}

		/// <summary>
		/// Does nothing unless FormBoundary and its DwReserved0 are both set; the forwarding
		/// methods below share this rule.
		/// </summary>
		internal virtual void DeleteProject(FlexCel.Core.TXlsCellRange WindowIsOpen, int ParentElement, int Checklist, MvxImageCache Valufffff)
		{
			if (FormBoundary != null && FormBoundary.DwReserved0 != null)
			{
				FormBoundary.DwReserved0.DivisionByZero(WindowIsOpen, ParentElement, Checklist, Valufffff);
			}
		}

		internal virtual void ReadMaxKey(FlexCel.Core.TXlsCellRange Declaration, int OAuthConsumers, int InMemory, MvxImageCache ToolbarOrder)
		{
			if (FormBoundary != null && FormBoundary.DwReserved0 != null)
			{
				FormBoundary.DwReserved0.EnumMembers(Declaration, OAuthConsumers, InMemory, ToolbarOrder);
			}
		}


		internal virtual void FlushAsync(string Jobtype, string IsExplicit)
		{
			if (FormBoundary != null && FormBoundary.DwReserved0 != null)
			{
				FormBoundary.DwReserved0.GetMethodsImpl(Jobtype, IsExplicit);
			}
		}


		internal virtual void ResetNotebook(MvxImageCache IsWrapper)
		{
			if (FormBoundary != null && FormBoundary.DwReserved0 != null)
			{
				FormBoundary.DwReserved0.NotOutputJson3(IsWrapper);
			}
		}

		internal virtual void Intersects()
		{
			if (FormBoundary != null && FormBoundary.DwReserved0 != null)
			{
				FormBoundary.DwReserved0.FreeLibrary();
			}
		}


		internal virtual void ListTables(int IsSecure, int JobHasFired, MvxImageCache TheImage)
		{
			if (FormBoundary != null && FormBoundary.DwReserved0 != null)
			{
				FormBoundary.DwReserved0.Reset1(IsSecure, JobHasFired, TheImage);
			}
		}

		/// <summary>
		/// False whenever either link is missing; otherwise the answer comes from
		/// DwReserved0.RunTests. AstNode.GetFormatters relies on this.
		/// </summary>
		internal virtual bool AddData()
		{
			return FormBoundary != null && FormBoundary.DwReserved0 != null && FormBoundary.DwReserved0.RunTests();
		}

		public abstract FlexCel.Core.ChartSeries CreateGet(FlexCel.Core.ExcelFile NumberOfFiles, MasterWithList AsBsonMaxKey, int AdditionalKeys, bool LocalFileName, bool TypeUnderTest, bool ExecutablePath, double ProxyFormat, FlexCel.Core.ProductsModule AuthorName, bool IsFriend, int LastKey);

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		public virtual FlexCel.Core.ChartBubbleSeries PageLeft(FlexCel.Core.ExcelFile PrevTokenKind, MasterWithList CheckedToken, int WrittenEvents, bool HasLayoutInfo, bool InStandbyMode, FlexCel.Core.ProductsModule AvatarUrl, bool Lastname)
		{
			return null;
		}

		/// <summary>
		/// Passes HadErrors to the ScenarioBase constructor both directly and through
		/// CryptoKey.GetSheetName, runs GetContentNode, and then wraps what CutToSecond returns in
		/// a new TypeDefProps.
		/// </summary>
		public static TypeDefProps SaveList(FlexCel.Core.ExcelFile CryptoKey, int HadErrors, string HasError)
		{
			FlexCel.Core.ScenarioBase RD = new FlexCel.Core.ScenarioBase(CryptoKey, HadErrors, true, HasError, true, false, true, CryptoKey.GetSheetName(HadErrors), FlexCel.Core.TFmReturnType.Ref, true);
			RD.GetContentNode();
			return new TypeDefProps(RD.CutToSecond());
		}

		public abstract void Benefits(FlexCel.Core.ExcelFile IsBsonMaxKey, int NamespaceUri, FlexCel.Core.ChartSeries NumberUpdated, int CompleteCalled);
	}
}
