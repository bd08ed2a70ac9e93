/*
 * Holds the record collections of one sheet as fields and coordinates them. The constructor
 * allocates the collections according to the isCopy and isClone flags, and DefaultProfile copies
 * them into an instance made by the abstract IsAsynchronous. Refresh and SearchWraps visit the
 * collections in one fixed order, skipping some by sheet type (Geolocation) and by whether a cell
 * range is given. Most other members forward style, autofilter, pane, view and cell-range requests
 * to the collections that store those settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.Pdf;

using System.Diagnostics.CodeAnalysis;


namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem: MergeEntity
	{
		#region Private Fields

        /// <summary>
        /// Workbook-level object this instance belongs to, and the source of several lists the
        /// collections are built from. Penalize gives a clone Manifest.LocationEvent instead when
        /// that is set.
        /// </summary>
        [TimerScheduler]
        internal ServiceAdded MethodDecl;
        /// <summary>
        /// Identifier fixed at construction. AssertSingle hands it on to the rebuilt instance,
        /// whereas Penalize and ReadEvent give clones a fresh Guid.NewGuid().
        /// </summary>
        internal readonly System.Guid HttpEntity;

        internal AttachCommand HueDelta;
        /// <summary>
        /// Page-setup holder. Margins (DbConnection), print options, paper size and printer
        /// settings live in it and its RefOutMask record, and EnterBusy returns it for Guid.Empty.
        /// </summary>
        internal MvxFileStore BlockComment;
        internal ErrorModel AlphaLower;
        internal EffectsManager FileStreams;
        /// <summary>
        /// Protection records read by RaiseError and written by RaiseClosed.
        /// </summary>
        internal QueryClause SnOmapFromSrc;
        /// <summary>
        /// Indexed entries queried through AdjustBy. The IntPoint results carry IncludeLength,
        /// File3 and ConfigPath, and ChunkNumber stands in for a missing entry in SetTags and
        /// StartReceiving.
        /// </summary>
        internal PutUserData RequestBodyKey;
        internal CloudsEffect Openidnp;
        /// <summary>
        /// TryCast.TokenScope.Button1 stores the autofilter column count, with -1 meaning no
        /// filter. MakeUop sets -1 and TryReadLast tests for it.
        /// </summary>
        internal Shoppers TryCast;
        internal MixFixture InvocableOnly;

		internal AuthorityFake FrameworkPath;
		/// <summary>
		/// ImContext and HexFloat are built from different workbook lists with different PanTool
		/// values and numbers; DefaultProfile repeats exactly these arguments when it rebuilds
		/// them.
		/// </summary>
		internal BindingAuto ImContext;
		internal BindingAuto HexFloat;
        internal Publicize OnCommitted;
        internal OptionAction PublicKey;
        internal NameModel Handled;
        /// <summary>
        /// View state. EndEventNumber holds zooms, pane positions and option flags; CompiledRegex
        /// is the page-layout record; PasswordKey holds the active zoom; and PercentSign is the
        /// pane record created and dropped by MultipleTags.
        /// </summary>
        internal FlushFn LogEnabled;
        internal BaseWrapper InvertedList;
        internal EffectsManager ReportErrors;
        internal CielFixture AddReplica;
        internal SystemMetadata BracketRegex;
        internal DatabaseSchema Tasklist;
        internal VisualLineText UnitTest;
        internal HolderClass PrevLineStart;
        internal QSimCNOT NewBsonInt32;
        internal VisitorPlugin QueryPath;
        internal SpritePackage PageWrite;
        /// <summary>
        /// Holds the string exposed by BirthDay and set by GetToken; DefaultProfile sets the
        /// clone's copy to null.
        /// </summary>
        internal WCount SignedExpiry;
        internal EffectsManager CurLineEnd;
        internal EffectsManager VerifyMD5;
        internal SpecificDomain Inaccessible;
        internal EffectsManager Sentinel;
        internal EffectsManager NsKey;
        internal EffectsManager OfflineAccess;
        internal ColumnMapper ExternKeyword;
        internal MemberSpec Tparam;
        /// <summary>
        /// Two string lists that a clone receives empty from DefaultProfile rather than copied.
        /// </summary>
        internal List<string> NameEscaped;
        internal List<string> KeyRole;

        internal XmlCodec Leased;

        internal BreakOrigin FieldLayouts;
        internal XshdImport MarkerBrush;
        /// <summary>
        /// Optional field. BindProperty hands it to BaseEffect.CreateAndMap by reference, and
        /// DefaultProfile copies it with ImportString only when it is not null.
        /// </summary>
        internal BaseEffect CarriageReturn;

        #endregion

        #region Constructors
        /// <summary>
        /// Each field created only when isCopy is false is one that DefaultProfile assigns whatever
        /// its PossiblyEmpty flag, so a copy receives it from its source. The remaining fields are
        /// created here for every instance except one built with both flags true.
        /// </summary>
        internal MetadataSystem(ServiceAdded externalWorkbook, bool isCopy, bool isClone, Guid sheetId, bool isBinary)
        {
            this.HttpEntity = sheetId;
            this.MethodDecl = externalWorkbook;
            // With both flags true only the id and the workbook are set, and every other field
            // stays null until DefaultProfile fills it.
            if (isCopy && isClone) return;

			if (!isCopy)
			{
                HueDelta = new AttachCommand();
                BlockComment = new MvxFileStore();
                FileStreams = new EffectsManager();
                SnOmapFromSrc = new QueryClause(); 
			}
            // Created for copies too, because ReadEvent's DefaultProfile call with PossiblyEmpty
            // false does not replace it.
            RequestBodyKey = new PutUserData(externalWorkbook, false);

            if (!isCopy)
            {
                Openidnp = new CloudsEffect();
                TryCast = new Shoppers();
            }

			// Built after RequestBodyKey and HueDelta because it receives both. isBinary becomes
			// its last argument, whereas DefaultProfile passes Geolocation == TSheetType.Macro
			// there.
			FrameworkPath = new AuthorityFake(externalWorkbook, RequestBodyKey, HueDelta, isBinary);
            ImContext = new BindingAuto(externalWorkbook.CanSplit, PanTool.Connections, 0);
            HexFloat = new BindingAuto(externalWorkbook.ChangeSets, PanTool.ReturnUrlKey, 14);

            OnCommitted = new Publicize();
            PublicKey = new OptionAction();

            if (!isCopy)
			{
                Handled = new NameModel();
                LogEnabled = new FlushFn();
			}
			InvertedList = new BaseWrapper();
            ReportErrors = new EffectsManager();
            AddReplica = new CielFixture();

			if (!isCopy)
			{
                Tasklist = new DatabaseSchema();
                UnitTest = new VisualLineText();
            }

			NewBsonInt32 = new QSimCNOT();
            QueryPath = new VisitorPlugin();
			PageWrite = new SpritePackage();
            
            if (!isCopy) CurLineEnd = new EffectsManager();
            VerifyMD5 = new EffectsManager();

            if (!isCopy)
            {
                Sentinel = new EffectsManager();
                NsKey = new EffectsManager();
                OfflineAccess = new EffectsManager();
                ExternKeyword = new ColumnMapper(this.MethodDecl);
            }

			Tparam = new MemberSpec();
			NameEscaped = new List<string>();
			KeyRole = new List<string>();

            Leased = new XmlCodec();

            FieldLayouts = new BreakOrigin();
            MarkerBrush = new XshdImport();

        }
        #endregion

        #region Abstracts
        /// <summary>
        /// Factory for a new instance of the concrete type. Penalize calls it with (true, true, new
        /// Guid), ReadEvent with (true, false, new Guid) and AssertSingle with (false, false,
        /// HttpEntity).
        /// </summary>
        protected abstract MetadataSystem IsAsynchronous(ServiceAdded NextRowKey, bool HttpPort, bool ShowMinimized, Guid CanTransform);
        /// <summary>
        /// Sheet type that decides which collections Refresh and SearchWraps include, and which
        /// argument the print-option properties pass to RefOutMask.
        /// </summary>
        internal abstract TSheetType Geolocation
        {
            get;
        }
        #endregion

        #region Protected
        /// <summary>
        /// Makes a separate EffectsManager by filling a new one through CompareTo1. DefaultProfile
        /// uses it for every EffectsManager field.
        /// </summary>
        protected EffectsManager WithName(EffectsManager OriginalItems, YamlParseUtil RestartMessage)
        {
            EffectsManager ret = new EffectsManager();
            ret.CompareTo1(OriginalItems, RestartMessage);
            return ret;
        }
		/// <summary>
		/// Common clone function.
		/// </summary>
		private void DefaultProfile(MetadataSystem ImagePathName, YamlParseUtil ConversationId, bool PossiblyEmpty)
		{

            // PossiblyEmpty is true from Penalize and false from ReadEvent. Fields assigned
            // without the flag are always replaced by copies. Fields assigned under it are rebuilt
            // only for Penalize, while ReadEvent keeps the ones its instance got at construction.
            // Single records go through SensorData.GetModuleKind and are cast back to their field
            // type.
            ImagePathName.IsUnmanaged = (ObjectPool)SensorData.GetModuleKind(this.IsUnmanaged, ConversationId);
            ImagePathName.ExtentWidth = (ExecutionState)SensorData.GetModuleKind(this.ExtentWidth, ConversationId);
            ImagePathName.HueDelta = this.HueDelta.SetSingle(ConversationId);

			ImagePathName.BlockComment = this.BlockComment.TrickyCast4(ConversationId);

            ImagePathName.AlphaLower = (ErrorModel)SensorData.GetModuleKind(this.AlphaLower, ConversationId);
            ImagePathName.FileStreams = WithName(this.FileStreams, ConversationId);
            ImagePathName.SnOmapFromSrc = QueryClause.PartialAction(SnOmapFromSrc, ConversationId);

			// RequestBodyKey is rebuilt on the clone's own workbook with the source's Linked flag,
			// then filled from the source by GetFormValue; FrameworkPath below needs this new
			// instance.
			if (PossiblyEmpty) ImagePathName.RequestBodyKey = new PutUserData(ImagePathName.MethodDecl, this.RequestBodyKey.Linked);
            if (PossiblyEmpty) ImagePathName.RequestBodyKey.GetFormValue(this.RequestBodyKey);

            ImagePathName.Openidnp = this.Openidnp.GatherComments(ConversationId);
            ImagePathName.TryCast = this.TryCast.LinkedAccounts(ConversationId);

			if (PossiblyEmpty) ImagePathName.InvocableOnly = (MixFixture)SensorData.GetModuleKind(this.InvocableOnly, ConversationId);

			// Order matters here: FrameworkPath takes the clone's RequestBodyKey and HueDelta, so
			// both must already be the copies assigned above.
			if (PossiblyEmpty) ImagePathName.FrameworkPath = new AuthorityFake(ImagePathName.MethodDecl, ImagePathName.RequestBodyKey, ImagePathName.HueDelta, ImagePathName.Geolocation == TSheetType.Macro);
            if (PossiblyEmpty) ImagePathName.FrameworkPath.PutBlockList(this.FrameworkPath, ConversationId);

			// ImContext is rebuilt before PageWrite and ExternKeyword, which both receive
			// ImagePathName.ImContext further down.
			if (PossiblyEmpty) ImagePathName.ImContext = new BindingAuto(ImagePathName.MethodDecl.CanSplit, PanTool.Connections, 0);
            if (PossiblyEmpty) ImagePathName.ImContext.LoadCodeFor(0, 0, this.ImContext, ConversationId);

			if (PossiblyEmpty) ImagePathName.HexFloat = new BindingAuto(ImagePathName.MethodDecl.ChangeSets, PanTool.ReturnUrlKey, 14);
			if (PossiblyEmpty) ImagePathName.HexFloat.LoadCodeFor(0, 0, this.HexFloat, ConversationId);

			if (PossiblyEmpty) ImagePathName.OnCommitted = new Publicize();
            if (PossiblyEmpty) ImagePathName.OnCommitted.PutBlockList(this.OnCommitted, ConversationId);

            if (PossiblyEmpty) ImagePathName.PublicKey = PublicKey.FollowWorkItem(ConversationId);

            // These collections are copied by creating an empty target and letting the source fill
            // it with the clone context.
            if (PossiblyEmpty) { ImagePathName.Tparam = new MemberSpec(); this.Tparam.MarkType(ImagePathName.Tparam, ConversationId); }
            if (PossiblyEmpty) ImagePathName.NameEscaped = new List<string>();
            if (PossiblyEmpty) ImagePathName.KeyRole = new List<string>();
            if (PossiblyEmpty) ImagePathName.Leased = new XmlCodec();
            if (PossiblyEmpty) { ImagePathName.FieldLayouts = new BreakOrigin(); this.FieldLayouts.Remember(ImagePathName.FieldLayouts, ConversationId); }
            if (PossiblyEmpty) { ImagePathName.MarkerBrush = new XshdImport(); this.MarkerBrush.HasRules(ImagePathName.MarkerBrush, ConversationId); }

            ImagePathName.Handled = Handled.FindRulesets(ConversationId);

            ImagePathName.LogEnabled = LogEnabled.CreateTableOk(ConversationId);

            if (PossiblyEmpty) ImagePathName.InvertedList = InvertedList.TestNotEqual(ConversationId);

            if (PossiblyEmpty) ImagePathName.ReportErrors = WithName(this.ReportErrors, ConversationId);

            if (PossiblyEmpty) { ImagePathName.AddReplica = new CielFixture(); ImagePathName.AddReplica.TestRawValues(this.AddReplica, ConversationId); }
            ImagePathName.BracketRegex = (SystemMetadata)SensorData.GetModuleKind(this.BracketRegex, ConversationId);
            ImagePathName.Tasklist = this.Tasklist.SetDropDups(ConversationId);
            ImagePathName.UnitTest = this.UnitTest.WriteModuleTo();
            ImagePathName.PrevLineStart = (HolderClass)SensorData.GetModuleKind(this.PrevLineStart, ConversationId);

			if (PossiblyEmpty) { ImagePathName.NewBsonInt32 = new QSimCNOT(); ImagePathName.NewBsonInt32.JsonAndHtml(this.NewBsonInt32, ConversationId); }
            if (PossiblyEmpty) { ImagePathName.QueryPath = new VisitorPlugin(); ImagePathName.QueryPath.ReadHeader(this.QueryPath, ConversationId); }
            if (PossiblyEmpty) { ImagePathName.PageWrite = new SpritePackage(); ImagePathName.PageWrite.Rollback(this.PageWrite, ImagePathName.ImContext, ConversationId); }

			// The BirthDay string is not carried into a clone.
			ImagePathName.SignedExpiry = null;
            ImagePathName.CurLineEnd = WithName(this.CurLineEnd, ConversationId);
			if (PossiblyEmpty) ImagePathName.VerifyMD5 = WithName(this.VerifyMD5, ConversationId);

			ImagePathName.Inaccessible = (SpecificDomain)SensorData.GetModuleKind(this.Inaccessible, ConversationId);
            ImagePathName.Sentinel = WithName(this.Sentinel, ConversationId);
            ImagePathName.NsKey = WithName(this.NsKey, ConversationId);
            ImagePathName.OfflineAccess = WithName(this.OfflineAccess, ConversationId);
            // When the source has no UpdateAccount or CarriageReturn, the clone keeps whatever
            // value it already had.
            if (this.UpdateAccount != null) ImagePathName.UpdateAccount = this.UpdateAccount.ImportString();
            ImagePathName.ExternKeyword = this.ExternKeyword.DoInvoke(ConversationId, ImagePathName.ImContext.UpdateMillis);
            if (this.CarriageReturn != null) ImagePathName.CarriageReturn = this.CarriageReturn.ImportString();

            // Called last so that a derived type's hook sees a fully populated clone.
            FindNextTool(ImagePathName, ConversationId, PossiblyEmpty);
		}
		/// <summary>
		/// Hook for derived types to copy their own fields; it does nothing here.
		/// </summary>
		protected virtual void FindNextTool(MetadataSystem SUCCEEDED, YamlParseUtil Hierarchical, bool IsLiteral) { }
        #endregion

		/// <summary>
		/// Clears the printer settings via CallCount, which nulls InitException, then resets
		/// RefOutMask with RenewLeaseImpl. Nothing happens when BlockComment or its RefOutMask is
		/// missing.
		/// </summary>
		public void RecordHandled()
		{
			if (this.BlockComment != null && this.BlockComment.RefOutMask != null)
			{
				this.CallCount = null;
				BlockComment.RefOutMask.RenewLeaseImpl();
			}
		}

		/// <summary>
		/// Creates a clone on Manifest.LocationEvent, or on this instance's workbook when that is
		/// null. Only the first clone made with a given Manifest is stored in ResolveCache; later
		/// clones are returned but leave it unchanged. After DefaultProfile copies the fields,
		/// OnCommitted is linked with this source and TotalTime is cleared on the clone.
		/// </summary>
		protected virtual MetadataSystem Penalize(YamlParseUtil Manifest)
		{
            ServiceAdded workbookToUse = Manifest.LocationEvent == null ? this.MethodDecl : Manifest.LocationEvent;
			MetadataSystem ret = this.IsAsynchronous(workbookToUse, true, true, Guid.NewGuid());
			if (Manifest.ResolveCache == null)
			{
				Manifest.ResolveCache = ret;
			}

            DefaultProfile(ret, Manifest, true);

			ret.OnCommitted.ToUInt64(ret.ImContext, this, false, Manifest.Discriminator);

			ret.TotalTime = false;
			return ret;
		}
        /// <summary>
        /// isSingle is taken before ProcessRecord runs. The do-while calls TernaryOp at least once
        /// and repeats until ExtentWidth is set or, when Utf8NoPreamble existed at entry, until its
        /// Fragment flag is true. IsUnmanaged is replaced by IsShiftMasked only after every other
        /// step.
        /// </summary>
        internal override void SignOutAll(SharpenEffect BusinessPhones, ObjectPool IsShiftMasked)
        {
            bool isSingle = BusinessPhones.Utf8NoPreamble != null;

            BusinessPhones.ProcessRecord(this);

            ViewProcessor options = new ViewProcessor();
            do
            {
                BusinessPhones.TernaryOp(options, false);

				if (isSingle && BusinessPhones.Utf8NoPreamble.Fragment) break;

            } while (ExtentWidth == null);

            BusinessPhones.NoEndComment();

			//Needed to rebuild formulas (names, conditional formats) otherwise settings will be lost.
            AddProfile();
            OnCommitted.ToUInt64(ImContext, this, true, new ProcSymIa64(0));
            ImContext.WriteTestData(this);

            BusinessPhones.UpdateFiles();
            this.IsUnmanaged = IsShiftMasked;
        }

        /// <summary>
        /// Unlike Penalize, this always overwrites ResolveCache with the new instance.
        /// DefaultProfile runs with PossiblyEmpty false, so RequestBodyKey keeps its
        /// constructor-made instance and only MinErrDist and ErrorUri are taken from the source.
        /// </summary>
        internal MetadataSystem ReadEvent(YamlParseUtil AcceptCharset)
        {
            AcceptCharset.ResolveCache = IsAsynchronous(AcceptCharset.LocationEvent, true, false, Guid.NewGuid());
            DefaultProfile(AcceptCharset.ResolveCache, AcceptCharset, false);
            AcceptCharset.ResolveCache.RequestBodyKey.MinErrDist = this.RequestBodyKey.MinErrDist;
            AcceptCharset.ResolveCache.RequestBodyKey.ErrorUri = this.RequestBodyKey.ErrorUri;
            return AcceptCharset.ResolveCache;
        }
		/// <summary>
		/// A null source gives null; otherwise the source type's override of Penalize runs.
		/// </summary>
		internal static MetadataSystem NotEncoded(MetadataSystem SkipLockedRows, YamlParseUtil InnerSteps)
        {
			if (SkipLockedRows == null) return null;
            return SkipLockedRows.Penalize(InnerSteps);
        }
        /// <summary>
        /// AssertSingle calls this before it creates its replacement instance.
        /// </summary>
        internal void DetermineRole()
        {
			//Need to be independent from anything else so we can clone.
            this.FrameworkPath.GetRawStats();
            this.OnCommitted.GetRawStats();
            ImContext.PostUser();
            HexFloat.PostUser();
            FieldLayouts.GetChar(MethodDecl.PackageLength);
        }

        /// <summary>
        /// Creates a new instance with the same HttpEntity on MethodDecl. BirthDay is read before
        /// the new object exists and is given back through GetToken with COMPLETED false, which
        /// skips WCount.GetUriString. An empty string leaves SignedExpiry null on the result.
        /// </summary>
        internal MetadataSystem AssertSingle()
        {
            DetermineRole();
            string timeOut = BirthDay;

            MetadataSystem ret = IsAsynchronous(MethodDecl, false, false, HttpEntity);
            ret.AddProfile();
            ret.GetToken(timeOut, false);

            return ret;
        }
        /// <summary>
        /// Derived types may extend this; the default only applies Quoted.
        /// </summary>
        internal virtual void AddProfile()
        {
            Quoted();
        }
        /// <summary>
        /// Fills defaults: IsUnmanaged comes from ObjectPool.AllDynamic for the sheet type and
        /// ExtentWidth from a new ExecutionState, each only when null. HueDelta, BlockComment,
        /// TryCast and LogEnabled must already exist, so an instance built with both copy flags
        /// needs DefaultProfile first.
        /// </summary>
        internal void Quoted()
        {
            if (IsUnmanaged == null) IsUnmanaged = ObjectPool.AllDynamic(Geolocation);
            if (ExtentWidth == null) ExtentWidth = new ExecutionState();
            HueDelta.ToInt32LE();
            BlockComment.ReadFromXml(false);
            TryCast.HasMoreData();
            LogEnabled.AppendRow(this.Geolocation);
        }

        /// <summary>
        /// Visits the collections in a fixed order, starting with IsUnmanaged and ending with
        /// ExtentWidth. If either of those is missing, ErrSectionNotLoaded is reported before
        /// anything else. Dialog sheets skip several collections and use InitEntities and ReIndex
        /// instead, worksheets add the worksheet-only ones, and a non-null CloseAll range leaves
        /// out ImContext, HexFloat and OnCommitted. SearchWraps mirrors these conditions.
        /// </summary>
        internal void Refresh(SparkleRepo UserInfo, Consts ReferenceList, TXlsCellRange CloseAll)
        {
            if ((IsUnmanaged == null) || (ExtentWidth == null))
                ClientType.NewObjectId(XlsErr.ErrSectionNotLoaded);

            IsUnmanaged.ToIterator(UserInfo, ReferenceList, 0);
            if (TiltFactor) SaveAssembly.SetIndexSize(UserInfo);
            MethodDecl.ClientCallback.JobScheduled(UserInfo);
            HueDelta.DispatchWrite(this.FrameworkPath, RequestBodyKey, UserInfo, ReferenceList, CloseAll);

            BlockComment.FindMethodInfo(UserInfo, ReferenceList, Guid.Empty);
            if (Geolocation != TSheetType.Dialog && AlphaLower != null) AlphaLower.ToIterator(UserInfo, ReferenceList, 0);
            FileStreams.CommandRan2(UserInfo, ReferenceList, 0);
            if (Geolocation != TSheetType.Dialog)
            {
                SnOmapFromSrc.SetRulersUnit(UserInfo, ReferenceList);
                RequestBodyKey.AtomDollar3(UserInfo, ReferenceList, CloseAll);
            }
            else
            {
                SnOmapFromSrc.InitEntities(UserInfo, ReferenceList);
                RequestBodyKey.ReIndex(UserInfo, ReferenceList);
            }

            if (Geolocation == TSheetType.Worksheet) Openidnp.RemapMany(UserInfo, ReferenceList);
            if (Geolocation != TSheetType.Dialog) TryCast.ParseScopeSet(UserInfo, ReferenceList, Geolocation == TSheetType.Macro);

            this.FrameworkPath.HasImported(UserInfo, ReferenceList, CloseAll);
            // ImContext, HexFloat and OnCommitted are visited only when no range restricts the
            // call.
            if (CloseAll == null)
            {
                ImContext.ExpandCapacity(UserInfo, ReferenceList);
                HexFloat.ExpandCapacity(UserInfo, ReferenceList);
                OnCommitted.HasImported(UserInfo, ReferenceList, CloseAll);
            }
            if (Geolocation == TSheetType.Worksheet) PublicKey.SingleProperty(UserInfo, ReferenceList);
            if (Geolocation != TSheetType.Dialog) Handled.TestIsKeyword(UserInfo, ReferenceList);

            LogEnabled.CreateEval(UserInfo, ReferenceList, Geolocation == TSheetType.Dialog);

            InvertedList.GetWindowText(UserInfo, ReferenceList, CloseAll);
            if (Geolocation != TSheetType.Dialog)
            {
                ReportErrors.CommandRan2(UserInfo, ReferenceList, 0);
                RequestBodyKey.TestOrNull(UserInfo);
                // Worksheet-only collections; the other non-Dialog sheet types skip them but still
                // get the surrounding ones.
                if (Geolocation == TSheetType.Worksheet)
                {
                    AddReplica.ApplyWithAlpha(UserInfo, ReferenceList, CloseAll);
                    if (BracketRegex != null) BracketRegex.ToIterator(UserInfo, ReferenceList, 0);
                    Tasklist.GetErrorNumber(UserInfo, ReferenceList);
                }
                if (PrevLineStart != null) PrevLineStart.ToIterator(UserInfo, ReferenceList, 0);
                if (Geolocation == TSheetType.Worksheet)
                {
                    WeatherInfo.ProcessMessage(NewBsonInt32, UserInfo, ReferenceList, CloseAll);
                    QueryPath.OnOrderUpdated(UserInfo, ReferenceList, CloseAll);
                    PageWrite.GetMessageImpl(UserInfo, ReferenceList, CloseAll);
                }
            }

            if (SignedExpiry != null) SignedExpiry.ToIterator(UserInfo, ReferenceList, 0);

            if (Geolocation == TSheetType.Worksheet) CurLineEnd.CommandRan2(UserInfo, ReferenceList, 0);
            if (Geolocation != TSheetType.Dialog) VerifyMD5.CommandRan2(UserInfo, ReferenceList, 0);
            if (Inaccessible != null) Inaccessible.ToIterator(UserInfo, ReferenceList, 0);
            SnOmapFromSrc.VisualMode1(UserInfo, ReferenceList);
            Sentinel.CommandRan2(UserInfo, ReferenceList, 0);
            NsKey.CommandRan2(UserInfo, ReferenceList, 0);
            OfflineAccess.CommandRan2(UserInfo, ReferenceList, 0);
            ExtentWidth.ToIterator(UserInfo, ReferenceList, 0);
        }

		/// <summary>
		/// Adds up one long per collection, following the sheet-type and range conditions Refresh
		/// uses. On Dialog sheets the else branch adds ChildModel.ObjectToString() even when
		/// TiltFactor is false, so with TiltFactor true that term counts twice.
		/// </summary>
		protected virtual long SearchWraps(TXlsCellRange GitRepoRoot)
		{
			long l = 0;

			if (TiltFactor) l += ChildModel.ObjectToString();
			l += this.BaseExtension.InTimeZone();

			l += HueDelta.ToEnumerables(GitRepoRoot);

			l += BlockComment.AsHandled();
			if (Geolocation != TSheetType.Dialog && AlphaLower != null) l += AlphaLower.CreateFileW();
			l += FileStreams.HasOutModifier;
            if (Geolocation != TSheetType.Dialog)
			{
				l += SnOmapFromSrc.SetBufferBlock();
				l += RequestBodyKey.EnsureActivity(GitRepoRoot);
			}
			else
			{
				l += SnOmapFromSrc.UnsafeError();
				l += ChildModel.ObjectToString();
			}
			if (Geolocation == TSheetType.Worksheet) l += Openidnp.IsOSSuspended();
			if (Geolocation != TSheetType.Dialog) l += TryCast.AddMember(Geolocation == TSheetType.Macro);

			l += FrameworkPath.EvaluateTest2(GitRepoRoot);

			// A null range, as EnsureStopped passes, includes these three terms; a given range
			// excludes them, as in Refresh.
			if (GitRepoRoot == null)
			{
				l += ImContext.AppendIndexer(MethodDecl.PaddingTop);
				l += HexFloat.AppendIndexer(MethodDecl.PaddingTop);
				l += OnCommitted.EvaluateTest2(GitRepoRoot);
			}

			if (Geolocation == TSheetType.Worksheet) l += PublicKey.GetStringToken();
			if (Geolocation != TSheetType.Dialog) l += Handled.WriteModifiers();

			l += LogEnabled.VisitOtherType(Geolocation == TSheetType.Dialog);
			l += InvertedList.GetExactType(GitRepoRoot);

            if (Geolocation != TSheetType.Dialog)
            {
                l += ReportErrors.HasOutModifier;
                l += RequestBodyKey.Negative();
                if (Geolocation == TSheetType.Worksheet)
                {
                    l += AddReplica.AlterUrl(GitRepoRoot);
                    if (BracketRegex != null) 
                        l += BracketRegex.CreateFileW();
                    l += Tasklist.AcceptVisitor();
                }
                if (PrevLineStart != null) 
                    l += PrevLineStart.CreateFileW();
                if (Geolocation == TSheetType.Worksheet)
                {
                    l += WeatherInfo.LoadFromYAML(NewBsonInt32, GitRepoRoot, MethodDecl);
                    l += QueryPath.LongMinValue(GitRepoRoot);
                    l += PageWrite.AssertUnmap(GitRepoRoot);
                }
            }

            if (SignedExpiry != null) l += SignedExpiry.CreateFileW();

			if (Geolocation == TSheetType.Worksheet)
			{
				l += CurLineEnd.HasOutModifier;
			}
			if (Geolocation != TSheetType.Dialog)
			{
				l += VerifyMD5.HasOutModifier;
			}
			if (Inaccessible != null) l += Inaccessible.CreateFileW();
            l += SnOmapFromSrc.TestHours();
            l += Sentinel.HasOutModifier;
            l += NsKey.HasOutModifier;
            l += OfflineAccess.HasOutModifier;

			return l;
		}

		/// <summary>
		/// Adds this class's collection total for the given range to the base value.
		/// </summary>
		internal override long ArrayInt(int HttpBadGateway, TXlsCellRange MappedType, ServiceBuilder DummyParameter, bool IsPassive)
		{
			return base.ArrayInt(HttpBadGateway, MappedType, DummyParameter, IsPassive) + SearchWraps(MappedType);
		}
		/// <summary>
		/// Passes a null range, so SearchWraps includes the ImContext, HexFloat and OnCommitted
		/// terms.
		/// </summary>
		internal override long EnsureStopped(ServiceBuilder SpecialChars, bool Maximumspeed)
		{
			return base.EnsureStopped(SpecialChars, Maximumspeed) + SearchWraps(null);
		}
		#region RD Access
        /// <summary>
        /// Always false here, and the setter discards the value; the extra TiltFactor branches in
        /// Refresh and SearchWraps run only where a derived type overrides it.
        /// </summary>
        internal virtual bool TiltFactor
        {
            get { return false; }
            set { }
        }

        internal string BirthDay
        {
            get
            {
                // Returns empty rather than null when no SignedExpiry exists; GetToken turns an
                // empty string back into no SignedExpiry.
                if (SignedExpiry == null) return string.Empty;
                return SignedExpiry.MainMenu;
            }
        }
        internal void GetToken(string FlushTimeout, bool COMPLETED)
        {
            // Null or empty clears SignedExpiry. With COMPLETED true, the string first goes to
            // WCount.GetUriString with true.
            if (FlushTimeout == null || FlushTimeout.Length == 0) SignedExpiry = null;
            else
            {
                if (COMPLETED) WCount.GetUriString(FlushTimeout, true);
                SignedExpiry = new WCount(FlushTimeout);
            }
        }
		/// <summary>
		/// Backed by EndEventNumber.SpaManiPedi; Penalize sets it false on every clone.
		/// </summary>
		internal bool TotalTime 
		{ 
			get { return this.LogEnabled.EndEventNumber.SpaManiPedi; }
			set { this.LogEnabled.EndEventNumber.SpaManiPedi = value; }
		}
		/// <summary>
		/// Reads 255 when HueDelta.ShortInlineI is absent; the setter requires ShortInlineI to
		/// exist.
		/// </summary>
		internal int VersionMajor
		{ 
			get { if (HueDelta.ShortInlineI == null) return 255; return HueDelta.ShortInlineI.HasGetHashCode; } 
			set{ HueDelta.ShortInlineI.HasGetHashCode = value; }
		}
		/// <summary>
		/// Reads 0 when ShortInlineI is absent. SetSkip passes this value and VersionMajor to
		/// FrameworkPath.Compile1, fallbacks included.
		/// </summary>
		internal int StreamRevision
		{ 
			get { if (HueDelta.ShortInlineI == null) return 0; return HueDelta.ShortInlineI.MoveLayerDown; } 
			set{ HueDelta.ShortInlineI.MoveLayerDown = value; }
		}
        internal int LoadEditText(bool IsFaulted)
        {
            return HueDelta.HasType(this.MethodDecl, IsFaulted);
        }
        /// <summary>
        /// Each stored margin below zero counts as unset and reads as a default double built with
        /// BitConverter from a fixed byte table; left and right share one table, top and bottom the
        /// other. Header and footer come from RefOutMask unchanged. The setter stores all six
        /// values as given, so a negative margin later reads back as the default.
        /// </summary>
        internal TXlsMargins DbConnection
        {
			get 
            {
                byte[] defaultLeftRightMargin = new byte[] { 0xFC, 0xFD, 0x7E, 0xBF, 0xDF, 0xEF, 0xE7, 0x3F };
                byte[] defaultTopBottomMargin = new byte[] { 0xE0, 0xEF, 0xF7, 0xFB, 0xFD, 0x7E, 0xEF, 0x3F };
                TXlsMargins m = new TXlsMargins();

				if (BlockComment.IsCommitted >= 0) m.Left = BlockComment.IsCommitted; else m.Left = BitConverter.ToDouble(defaultLeftRightMargin, 0);
				if (BlockComment.Transport >= 0) m.Right = BlockComment.Transport; else m.Right = BitConverter.ToDouble(defaultLeftRightMargin, 0);
				if (BlockComment.ViewLocation >= 0) m.Top = BlockComment.ViewLocation; else m.Top = BitConverter.ToDouble(defaultTopBottomMargin, 0);
				if (BlockComment.Accuracy >= 0) m.Bottom = BlockComment.Accuracy; else m.Bottom = BitConverter.ToDouble(defaultTopBottomMargin, 0);

				m.Header = BlockComment.RefOutMask.SomeStrings;
				m.Footer = BlockComment.RefOutMask.DebugModule;

                return m;
			}
            set
            {
				BlockComment.IsCommitted = value.Left;
				BlockComment.Transport = value.Right;
				BlockComment.ViewLocation = value.Top;
				BlockComment.Accuracy = value.Bottom;

				BlockComment.RefOutMask.SomeStrings = value.Header;
				BlockComment.RefOutMask.DebugModule = value.Footer;
            }
        }
        internal int IsEmptyTag
        {
            get 
            {
                if (LogEnabled.PasswordKey != null)
                {
                    return LogEnabled.PasswordKey.CustomType;
                }
                return 100;
            }
            set
            {
                if (LogEnabled.PasswordKey == null) LogEnabled.PasswordKey = new ResultPair(100);
                LogEnabled.PasswordKey.CustomType = value;

                switch (DecompileNodes())
                {
                    case TSheetViewType.Normal:
                        LogEnabled.EndEventNumber.FirstSegment = value;
                        break;

                    case TSheetViewType.PageBreakPreview:
                        LogEnabled.EndEventNumber.TheString2 = value;
                        break;

                    case TSheetViewType.PageLayout:
                        if (LogEnabled.CompiledRegex != null) LogEnabled.CompiledRegex.RemoteTrim = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Automatic when no Inaccessible record exists; SendNull keeps that convention.
        /// </summary>
        internal TExcelColor CastTest()
        {
            if (Inaccessible != null)
                return Inaccessible.TrySettingId();

            return TExcelColor.Automatic;
        }

        /// <summary>
        /// An automatic colour removes the record, so CastTest reports Automatic again. Any other
        /// colour creates the record, or updates the existing one in place with DefWindowProc.
        /// </summary>
        internal void SendNull(TExcelColor TenantType)
        {
            if (TenantType.IsAutomatic)
                Inaccessible = null;
            else
            {
                if (Inaccessible == null)
                    Inaccessible = new SpecificDomain(TenantType);
                else
                    Inaccessible.DefWindowProc(TenantType);
            }
        }

		/// <summary>
		/// Builds a TCommentProperties for the OnCommitted entry at [MacKey][ZipCode]. Position
		/// values come from the AsyncContext stored in CreateChunk.WasIdle. Alignment and rotation
		/// come from NoEvents1, and fill, line and option flags come from the drawing and its
		/// option list.
		/// </summary>
		internal TCommentProperties ReadTextWithId(ExcelFile RelSeqPos, int MacKey, int ZipCode)
		{
			var pair = this.OnCommitted[MacKey][ZipCode];
			MethodCore xlsObject = pair.IgnoreProxy;
			int arrayIndexOffset = pair.StateValue;

			if (xlsObject.CreateChunk == null) //Inserted dynamically
				return null;

			AsyncContext AsyncContext = (AsyncContext)xlsObject.CreateChunk.WasIdle;
			SeatsReserved dataSeries = xlsObject.NoEvents1();
			TimeExtensions drawing = xlsObject.GetHTML();
			TShapeOptionList list = drawing.Unnamed();

			// autoTextSize needs both bits 0x0002 and 0x20000 of this value: 0x20002 gives true,
			// while 0x00002 alone gives false.
			long fFitTextToShape = list.AsLong(TShapeOption.fFitTextToShape, 0);

			//Apparently, auto-size can not be disabled for comments.
			bool autoTextSize = (fFitTextToShape & 0x0002) != 0 && (fFitTextToShape & 0x20000) != 0;

			long fLockAgainstGrouping = list.AsLong(TShapeOption.fLockAgainstGrouping, 0);
			// The same two-bit test applies to fLockAgainstGrouping, with 0x0080 and 0x800000.
			bool lockAgainstSelect = (fLockAgainstGrouping & 0x0080) != 0 && (fLockAgainstGrouping & 0x800000) != 0;

			TShapeFill fillProperties = drawing.EmitMethods(RelSeqPos, true, true);
			TShapeLine lineProperties = drawing.ClearWith(RelSeqPos);

			// Without a text record, rotation, alignment and autoFill fall back to Normal,
			// general, top and false.
			TTextRotation text = dataSeries == null ? TTextRotation.Normal : dataSeries.IsMono;

			bool printable = !drawing.MaxHistory;
			// The returned properties always have locked set to false.
			bool locked = false;
			bool autoFill = dataSeries != null && dataSeries.IsPInvokeImpl;

			THFlxAlignment hAlign = dataSeries == null ? THFlxAlignment.general : dataSeries.HotelTypes;
			TVFlxAlignment vAlign = dataSeries == null ? TVFlxAlignment.top : dataSeries.SpaRoom15;

			TObjectTextProperties textProperties = new TObjectTextProperties(autoFill, hAlign, vAlign, text);
			return new TCommentProperties(xlsObject.HttpUrl3(MacKey, arrayIndexOffset, this), string.Empty, null, new TCropArea(),
				-1, 0, 65536, 0, AsyncContext.IsOnce, AsyncContext.HasWarnings, AsyncContext.DateTimeUtc, AsyncContext.DateTime1, AsyncContext.TaskIndexes, AsyncContext.MetaWriteRole, AsyncContext.Cursor, AsyncContext.ReadOnlyProxy, drawing.ParseOption(RelSeqPos), drawing.QueueEndpoint, 
				null, lockAgainstSelect, textProperties, autoTextSize, fillProperties, lineProperties, printable, locked, true);

		}
		#endregion

		#region Virtuals
		/// <summary>
		/// Derived types may return a non-zero value; this class contributes 0.
		/// </summary>
		internal virtual int ExtraParam { get { return 0; } }
		#endregion
        internal bool TestTicks()
        {
            // Short-circuits: MyTestCleanup runs only when ExternKeyword.GetImports() is false.
            return ExternKeyword.GetImports() || ImContext.MyTestCleanup();
        }
        internal bool LoadResource(int IsMain)
        {
            return RequestBodyKey.TestForEach(IsMain);
        }
        /// <summary>
        /// Indices that LoadCljScript rejects give 0 without calling DoTiming.
        /// </summary>
        internal int GetForeground(int TomorrowLower)
        {
            if (!FrameworkPath.LoadCljScript(TomorrowLower)) return 0;
            return FrameworkPath.DoTiming(TomorrowLower);
        }
        internal int TestPopFirst(int LabelIndent)
        {
            return RequestBodyKey.GetTotal(LabelIndent);
        }
        internal void InvokeCallsNth(int OnceProp, int PaddingBottom)
        {
            FrameworkPath.GetBlobName(OnceProp, PaddingBottom);
        }
        internal void FindUsesLimit(int CustomProperty, int CurrentContext, TCollapseChildrenMode IsWriteable, bool Bodychassis)
        {
            FrameworkPath.PageLeft(CustomProperty, CurrentContext, IsWriteable, Bodychassis);
        }
        /// <summary>
        /// Adjusts flag bits of entry FormatProvider. Casting extracts bits 8 to 10 of its value as
        /// fontIndex, and 0 is left alone. Indices at or above WindowCommands always get bit 0x1
        /// set; with VisualLength true they also get bit 0x1000 set for Collapsed or cleared for
        /// Expanded. Lower indices get 0x1 cleared, and they get 0x1000 set only when VisualLength
        /// is true and the index is WindowCommands - 1; otherwise both bits are cleared.
        /// </summary>
        internal void SetAuthor(int FormatProvider, int WindowCommands, TCollapseChildrenMode IconSize, bool VisualLength)
        {
            int fontIndex = Casting(FormatProvider);

            if (fontIndex == 0) //WE can't delete style 0.
                return;

            bool isBuiltIn = fontIndex >= WindowCommands;


            int ptemp;
            int pRes;

            ptemp = TestPopFirst(FormatProvider);

            pRes = ptemp;

            if (isBuiltIn)
            {
                if (VisualLength)
                {
                    if (IconSize == TCollapseChildrenMode.Collapsed)
                        ptemp = ptemp | 0x1000;
                    if (IconSize == TCollapseChildrenMode.Expanded)
                        ptemp = ptemp & ~0x1000;
                }

                ptemp = ptemp | 0x1; //We can't make styles with this bit clear for cells.
            }
            else
            {
                // Example: WindowCommands 3, value 0x0201 (fontIndex 2) and VisualLength true give
                // 0x1200 after clearing 0x1 and setting 0x1000.
                if (VisualLength && fontIndex == WindowCommands - 1)
                    ptemp = (ptemp & ~0x1) | 0x1000;
                else
                    ptemp = ptemp & (~0x1) & (~0x1000);
            }

            // The entry is written back only when a bit actually changed.
            if (ptemp != pRes) 
                BlockAndBail(FormatProvider, ptemp);
        }
        internal void BlockAndBail(int InStream, int DefaultLabel)
        {
            RequestBodyKey.ClearExpired(InStream, DefaultLabel);
        }
        /// <summary>
        /// A negative TestSort result is replaced by LoadEditText(false), the value HueDelta
        /// derives from the workbook.
        /// </summary>
        internal int ArrayUShort(int DBProvider, bool NonSerialized)
        {
            int i = FrameworkPath.TestSort(DBProvider, NonSerialized);
            if (i < 0) return LoadEditText(false); //We are duplicating a cell.
            return i;
        }
        /// <summary>
        /// Sums ArrayUShort(i, true) * 255 for i from LengthLength up to NumberOfFiles - 1, or
        /// subtracts those terms when LengthLength is larger, so swapping the arguments negates the
        /// result. Example: 2 and 4 give 255 * (v2 + v3), 4 and 2 give -255 * (v3 + v2), and equal
        /// arguments give 0.
        /// </summary>
        public long CreateBuilder(int LengthLength, int NumberOfFiles)
        {
            long oldMem = 0;
            for (int i = LengthLength; i < NumberOfFiles; i++)
            {
                oldMem += ArrayUShort(i, true) * 255;
            }
            for (int i = LengthLength; i > NumberOfFiles; i--)
            {
                oldMem -= ArrayUShort(i - 1, true) * 255;
            }
            return oldMem;
        }
        /// <summary>
        /// Falls back to RequestBodyKey.ChunkNumber when no entry exists, when CreateWikiPage is
        /// true, or when IncludeLength is 0 with bit 0 of ConfigPath set. With KbQuestion true, a
        /// set bit 0 returns 0 before those checks.
        /// </summary>
        internal int SetTags(int IgnoredIfNull, bool KbQuestion)
        {
            IntPoint i = RequestBodyKey.AdjustBy(IgnoredIfNull);
            if (i == null) return RequestBodyKey.ChunkNumber;
            if (KbQuestion && ((i.ConfigPath & 1) == 1)) return 0;

            if (i.CreateWikiPage()) return RequestBodyKey.ChunkNumber;
            if (i.IncludeLength == 0 && ((i.ConfigPath & 1) == 1)) return RequestBodyKey.ChunkNumber;
            return i.IncludeLength;
        }
        internal void BuildBehavior(int County, int TypeIsArray)
        {
            FrameworkPath.CanTemplate(County, TypeIsArray);
        }
        /// <summary>
        /// A missing entry is created with File3 0 and ConfigPath 0; an existing one is replaced
        /// while keeping its File3 and ConfigPath.
        /// </summary>
        internal void GetAutoView(int ServiceCfg, int TestValue)
        {
            IntPoint i = RequestBodyKey.AdjustBy(ServiceCfg);
            if (i != null)
            {
                if (i.IncludeLength == TestValue) return; //We don't need to change the height.
                RequestBodyKey.Quantize(new IntPoint(ServiceCfg, ServiceCfg, TestValue, i.File3, i.ConfigPath, false));
            }
            else
            {
                RequestBodyKey.Quantize(new IntPoint(ServiceCfg, ServiceCfg, TestValue, 0, 0, false));
            }
        }
        internal void IsInteger(int IsProcessed, int AccessorSecond, int IndentCaseBody)
        {
            RequestBodyKey.FindError(IsProcessed, AccessorSecond, IndentCaseBody);
        }
        /// <summary>
        /// False when LoadCljScript rejects the index; otherwise the MergeEnd result of its
        /// ChunkRecs.
        /// </summary>
        internal bool OnConnection(int ShowIcon)
        {
            if (!FrameworkPath.LoadCljScript(ShowIcon)) return false;
            return FrameworkPath.IsDigit1(ShowIcon).ChunkRecs.MergeEnd();
        }
        /// <summary>
        /// True only for an existing entry with bit 0 of ConfigPath set.
        /// </summary>
        internal bool AppendToStream(int Headliner)
        {
            IntPoint i = RequestBodyKey.AdjustBy(Headliner);
            if (i == null) return false;
            return ((i.ConfigPath & 1) == 1);
        }
        internal void HandleError(int IsBase, bool MainBundlePath)
        {
            FrameworkPath.EqualsTest(IsBase);
            FrameworkPath.IsDigit1(IsBase).ChunkRecs.CompareBinding(MainBundlePath);
        }
        /// <summary>
        /// An entry whose ResourceFiles already equals the request is left alone. Otherwise
        /// ColumnString (for true) or LogException (for false) supplies page, the new third
        /// IntPoint argument, and a mask rowsPerPage that is OR-ed into or removed from ConfigPath.
        /// A missing entry is created only for true, with ChunkNumber and ConfigPath 3.
        /// </summary>
        internal void StartReceiving(int DECREASING, bool ReadOutEvents)
        {
            IntPoint i = RequestBodyKey.AdjustBy(DECREASING);
            if (i != null)
            {
                if (i.ResourceFiles == ReadOutEvents) return; //We don't need to change the autohide.
                int page,
                    rowsPerPage;

                if (ReadOutEvents)
                {
                    RequestBodyKey.ColumnString(i, out page, out rowsPerPage);
                    RequestBodyKey.Quantize(new IntPoint(DECREASING, DECREASING, page, i.File3, i.ConfigPath | rowsPerPage, true));
                }
                else
                {
                    RequestBodyKey.LogException(i, out page, out rowsPerPage);
                    RequestBodyKey.Quantize(new IntPoint(DECREASING, DECREASING, page, i.File3, i.ConfigPath & (~rowsPerPage), true));
                }
            }
            else
            {
                if (ReadOutEvents) RequestBodyKey.Quantize(new IntPoint(DECREASING, DECREASING, RequestBodyKey.ChunkNumber, 0, 3, true));
            }
        }
        internal void ExecuteCommand(int CustomerÆøå, int MessageList, bool ReplaceBanner)
        {
            RequestBodyKey.ResetVisited(CustomerÆøå, MessageList, ReplaceBanner);
        }
        /// <summary>
        /// Gives -1 when the index is rejected or ChunkRecs.AddArguments() is false; otherwise
        /// gives SelectItem.
        /// </summary>
        internal int WrongUsingTest(int IntoIdentifier)
        {
            if (!FrameworkPath.LoadCljScript(IntoIdentifier) || !FrameworkPath.IsDigit1(IntoIdentifier).ChunkRecs.AddArguments()) return -1;
            return FrameworkPath.IsDigit1(IntoIdentifier).ChunkRecs.SelectItem;
        }
        /// <summary>
        /// Gives -1 for a missing entry, otherwise its File3.
        /// </summary>
        internal int ForEvent(int AddedItems)
        {
            IntPoint i = RequestBodyKey.AdjustBy(AddedItems);
            if (i == null) return -1;
            return i.File3;
        }
        /// <summary>
        /// Walks the list at index Denominator from last to first; indices outside 0 to BackContent
        /// - 1 do nothing. Entries with NumberScanned whose
        /// RequestBodyKey.CreateIterator(StateValue) already equals IsUndecided go to MapWithRemap4
        /// and skip AddCheckpoint. Every other entry gets AddCheckpoint(i, IsUndecided).
        /// </summary>
        private void ReadObjectId(int Denominator, int IsUndecided)
        {
            if (Denominator >= 0 && Denominator < FrameworkPath.BackContent)
                for (int i = FrameworkPath[Denominator].Count - 1; i >= 0; i--)
                {
                    if (FrameworkPath[Denominator][i].NumberScanned)
                    {
                        if (RequestBodyKey.CreateIterator(FrameworkPath[Denominator][i].StateValue) == IsUndecided)
                        {
                            FrameworkPath[Denominator].MapWithRemap4(i);
                            continue;
                        }
                    }
                    FrameworkPath[Denominator].AddCheckpoint(i, IsUndecided);
                }
        }
        /// <summary>
        /// A negative AllVariables returns early when ChunkRecs is null and is otherwise treated as
        /// 0. EqualsTest runs before SelectItem is set, and with IsSane the value is also passed to
        /// ReadObjectId.
        /// </summary>
        internal void RemoveConneg(int DecimalValue, int AllVariables, bool IsSane)
        {
            if (AllVariables < 0)
            {
                if (FrameworkPath.IsDigit1(DecimalValue).ChunkRecs == null) return;
                AllVariables = 0;
            }
            FrameworkPath.EqualsTest(DecimalValue);
            FrameworkPath.IsDigit1(DecimalValue).ChunkRecs.SelectItem = AllVariables;
            if (IsSane) ReadObjectId(DecimalValue, AllVariables);
        }
        /// <summary>
        /// A negative BaseDeleteTask is stored as 0. An existing entry is replaced only when its
        /// File3 differs, and a missing one is created only for a non-negative BaseDeleteTask.
        /// Example: -3 on a missing entry creates nothing, but with DeviceId true CreateArray still
        /// runs with 0.
        /// </summary>
        internal void SerializeCore(int DisposingField, int BaseDeleteTask, bool DeviceId)
        {
            int pageNumber = (BaseDeleteTask < 0 ? 0 : BaseDeleteTask);
            IntPoint i = RequestBodyKey.AdjustBy(DisposingField);
            if (i != null)
            {
                if (pageNumber != i.File3)
                {
                    RequestBodyKey.Quantize(new IntPoint(DisposingField, DisposingField, i.IncludeLength, pageNumber, i.ConfigPath, true));
                }
            }
            else
            { if (BaseDeleteTask >= 0) RequestBodyKey.Quantize(new IntPoint(DisposingField, DisposingField, RequestBodyKey.ChunkNumber, pageNumber, 0, true)); }

            if (DeviceId) CreateArray(DisposingField, DisposingField, pageNumber);
        }
        /// <summary>
        /// WriteHeap receives the raw Hotels value; only the CreateArray call clamps it to 0.
        /// </summary>
        internal void ArrayByte(int IDontWork, int SentimentScore, int Hotels, bool LocalFileName)
        {
            RequestBodyKey.WriteHeap(IDontWork, SentimentScore, Hotels);
            if (LocalFileName)
            {
                int pageNumber = (Hotels < 0 ? 0 : Hotels);
                CreateArray(IDontWork, SentimentScore, pageNumber);
            }
        }
        /// <summary>
        /// For each list in FrameworkPath, ColumnText gives a start position k; a match gets
        /// AddCheckpoint and k moves past it. When the two bounds differ, later entries also get
        /// AddCheckpoint up to the first one whose StateValue exceeds HadErrors.
        /// </summary>
        private void CreateArray(int OAuthConsumers, int HadErrors, int IsReuseSlot)
        {
            int sheetsToCheck = FrameworkPath.BackContent;
            for (int j = 0; j < sheetsToCheck; j++)
            {
                int k;
                if (FrameworkPath[j].ColumnText(OAuthConsumers, out k))
                {
                    FrameworkPath[j].AddCheckpoint(k, IsReuseSlot);
                    k++;
                }

                if (OAuthConsumers != HadErrors)
                {
                    int listCount = FrameworkPath[j].Count;
                    while (k < listCount)
                    {
                        if (FrameworkPath[j][k].StateValue > HadErrors) break;
                        FrameworkPath[j].AddCheckpoint(k, IsReuseSlot);
                        k++;
                    }
                }
            }
        }

        /// <summary>
        /// With FlowDirection 0 or less the index must pass LoadCljScript; a positive FlowDirection
        /// skips that check. HueDelta.IconRect is created if needed and marked Initial before the
        /// entry changes.
        /// </summary>
        internal void MixinCall(int PurgingStorage, int FlowDirection)
        {
            if (FlowDirection <= 0 && !FrameworkPath.LoadCljScript(PurgingStorage)) return; //The style doesn't exists.


			if (HueDelta.IconRect == null) HueDelta.IconRect = new MdbReader();
			HueDelta.IconRect.Initial = true;


            FrameworkPath.EqualsTest(PurgingStorage);
            FrameworkPath.IsDigit1(PurgingStorage).ChunkRecs.CreateAnswer(FlowDirection);
        }
        /// <summary>
        /// Keeps the low three bits; for example 13 (binary 1101) gives 5.
        /// </summary>
        internal int ReadFixedArg(int Claims)
        {
            return GetForeground(Claims) & 7; //Doesn't include named styles.
        }
        internal void FindRoot(int UriToNameData, int MinimumLength, int Phones)
        {
			if (HueDelta.IconRect == null) HueDelta.IconRect = new MdbReader();
			HueDelta.IconRect.Initial = true;

            RequestBodyKey.IntOptional(UriToNameData, MinimumLength, Phones);
        }
        /// <summary>
        /// Bits 8 to 10 of TestPopFirst; for example 0x0305 gives 3. SetAuthor leaves entries with
        /// 0 here untouched.
        /// </summary>
        internal int Casting(int ExplainEndKey)
        {
            return (TestPopFirst(ExplainEndKey) >> 8) & 0x7;
        }

        /// <summary>
        /// Forwards one range operation with the same counts to each collection. HueDelta lists are
        /// adjusted only for ranges spanning every column (SiteBase &gt; 0) or every row (IsAllDay
        /// &gt; 0). Example: a full-width range with RowCount 5 and SiteBase 2 calls
        /// IsByteArray.Substitute5 with Maximize and 10.
        /// </summary>
        internal void NextLong(TXlsCellRange ZoomCollection, int Maximize, int SecondId, int SiteBase, int IsAllDay, TRangeCopyMode TraceOutput, TFlxInsertMode Lowercase, YamlParseUtil NSDiag)
        {
			FieldLayouts.OnItemAdded(ZoomCollection, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, Lowercase, NSDiag);

            FrameworkPath.GetPromoCodes(ZoomCollection, Lowercase, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, NSDiag);
            AddReplica.TestLightness(ZoomCollection, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, Lowercase, NSDiag);
            NewBsonInt32.SaveSession(ZoomCollection, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, Lowercase, NSDiag);
            MarkerBrush.AnyVerb(ZoomCollection, SiteBase, IsAllDay, NSDiag);
            PageWrite.GrabChunk(ZoomCollection, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, Lowercase, NSDiag);

            OnCommitted.GetPromoCodes(ZoomCollection, Lowercase, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, NSDiag);
            ImContext.HasOwner(TraceOutput == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ZoomCollection, Lowercase, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, NSDiag);
            QueryPath.ParseLineRange(ZoomCollection, Lowercase, Maximize, SecondId, SiteBase, IsAllDay, TraceOutput, NSDiag);

            // The pane record is shifted only when it exists, and it receives the HasFixedSize
            // flag.
            if (LogEnabled.PercentSign != null)
            {
                LogEnabled.PercentSign.TestDouble(ZoomCollection.ConcatLines(Maximize, SecondId, Lowercase), SiteBase, IsAllDay, LogEnabled.EndEventNumber.HasFixedSize);
            }

            if ((SiteBase > 0) && (ZoomCollection.Left <= 0) && (ZoomCollection.Right >= FlxConsts.Max_Columns))
            {
                HueDelta.IsByteArray.Substitute5(Maximize, ZoomCollection.RowCount * SiteBase);
            }

            if ((IsAllDay > 0) && (ZoomCollection.Top <= 0) && (ZoomCollection.Bottom >= FlxConsts.Max_Rows))
            {
                HueDelta.Components.OpenAppend(SecondId, ZoomCollection.ColCount * IsAllDay);
            }
        }
        internal void MembersMatch(TXlsCellRange HasNext)
        {
            FrameworkPath.TestOfTypeB(HasNext);
            ImContext.TestUsername(HasNext);
            OnCommitted.TestOfTypeB(HasNext);
            QueryPath.GetPopReceipt(HasNext);
        }
        internal void SameSign(TXlsCellRange InStandbyMode)
        {
            FrameworkPath.VerifyInternal(InStandbyMode);
        }

        internal void AppendVDir(TXlsCellRange DataForSpan)
        {
            FrameworkPath.SetInModule(DataForSpan);
        }
        /// <summary>
        /// Same fan-out pattern as NextLong with different methods. Tparam, MarkerBrush and the
        /// pane record receive the counts negated, while the other collections receive them as
        /// passed. Full-width and full-height ranges also update HueDelta.IsByteArray and
        /// Components from the range's Top or Left.
        /// </summary>
        internal void TestCreation(TXlsCellRange IsStaticCall, int IsUnsafe, int AString, YamlParseUtil IsStartTag)
        {
            FrameworkPath.TestDateUTC(IsStaticCall, IsUnsafe, AString, IsStartTag);
            ImContext.SetReadRoles(IsStaticCall, IsUnsafe, AString, IsStartTag);
            Tparam.Geographic(IsStaticCall, -IsUnsafe, -AString, IsStartTag);
            FieldLayouts.GetLines3(IsStaticCall, IsUnsafe, AString, IsStartTag);
            MarkerBrush.AnyVerb(IsStaticCall, -IsUnsafe, -AString, IsStartTag);

            AddReplica.ByName(IsStaticCall, IsUnsafe, AString, IsStartTag);
            NewBsonInt32.ToFloat64(IsStaticCall, IsUnsafe, AString, IsStartTag);
            PageWrite.OnSeatAssigned(IsStaticCall, IsUnsafe, AString, IsStartTag);
            OnCommitted.TestDateUTC(IsStaticCall, IsUnsafe, AString, IsStartTag);
            QueryPath.ReadFloat(IsStaticCall, IsUnsafe, AString, IsStartTag);
            if (LogEnabled.PercentSign != null)
            {
                LogEnabled.PercentSign.TestDouble(IsStaticCall, -IsUnsafe, -AString, LogEnabled.EndEventNumber.HasFixedSize);
            }

            if ((IsUnsafe > 0) && (IsStaticCall.Left <= 0) && (IsStaticCall.Right >= FlxConsts.Max_Columns))
            {
                HueDelta.IsByteArray.OnInit(IsStaticCall.Top, IsStaticCall.RowCount * IsUnsafe);
            }

            if ((AString > 0) && (IsStaticCall.Top <= 0) && (IsStaticCall.Bottom >= FlxConsts.Max_Rows))
            {
                HueDelta.Components.Singularize(IsStaticCall.Left, IsStaticCall.ColCount * AString);
            }
        }

        /// <summary>
        /// OnCommitted always gets true as its last argument, whereas FrameworkPath gets
        /// Descrption.
        /// </summary>
        internal void ProcessExtends(TXlsCellRange JobStore, int DateTime2, int UniqueId, YamlParseUtil OpenRecent, bool Descrption)
        {
            FrameworkPath.LogExpected(JobStore, DateTime2, UniqueId, OpenRecent, Descrption);
            ImContext.VisitElementAt(JobStore, DateTime2, UniqueId, OpenRecent);
            AddReplica.TestGroupJoin(JobStore, DateTime2, UniqueId, OpenRecent);
            NewBsonInt32.ReadUndefined(JobStore, DateTime2, UniqueId, OpenRecent);
            PageWrite.GetCurFile(JobStore, DateTime2, UniqueId, OpenRecent);
            OnCommitted.LogExpected(JobStore, DateTime2, UniqueId, OpenRecent, true);
            QueryPath.SetIsRequired(JobStore, DateTime2, UniqueId, OpenRecent);
            MarkerBrush.GetRegister(JobStore, DateTime2, UniqueId, OpenRecent);
        }
        internal void Equals2(TXlsCellRange FoundRoutes, int DateTimeValue, int ValueString, YamlParseUtil AllHidden)
        {
            FrameworkPath.UnDeleteFolder(FoundRoutes, DateTimeValue, ValueString, AllHidden);
            ImContext.OnInlineField(FoundRoutes, DateTimeValue, ValueString, AllHidden);
            Tparam.Geographic(FoundRoutes, DateTimeValue, ValueString, AllHidden);

            ExternKeyword.RunAnimateShow(FoundRoutes, DateTimeValue, ValueString, AllHidden);
        }
        internal void PrePost(TXlsCellRange MyList, int IsSuccess, int LearnMoreLink, YamlParseUtil MsGraphToken)
        {
            FrameworkPath.CtorNullStore(MyList, IsSuccess, LearnMoreLink, MsGraphToken);
            ImContext.SingleQuotes(MyList, IsSuccess, LearnMoreLink, MsGraphToken);
            ExternKeyword.IsAccessor(MyList, IsSuccess, LearnMoreLink, MsGraphToken);
            Tparam.CheckVersion(MyList, IsSuccess, LearnMoreLink, MsGraphToken);
        }
        internal void Colorize(string InstanceCache, string IsNestedFamily)
        {
            FrameworkPath.IntSize(InstanceCache, IsNestedFamily);
            ImContext.CreateType(InstanceCache, IsNestedFamily);

            ExternKeyword.SetLifetime(InstanceCache, IsNestedFamily);
            Tparam.MergeApiFile(InstanceCache, IsNestedFamily);
        }
        internal void SetFlyValue(YamlParseUtil IsAutoClass)
        {
            FrameworkPath.GoToNextTab(IsAutoClass);
            ImContext.PushEach(IsAutoClass);
            ExternKeyword.GetOuterLeft(IsAutoClass);
        }
        internal void ContainsSingle(BsonElement SuperProp)
        {
            FrameworkPath.TrySetValue2(SuperProp);
            PageWrite.SetForeignKeys(SuperProp);
            NewBsonInt32.OpenWriteAsync(SuperProp);
            FieldLayouts.MakeDataJoin(SuperProp);
            ImContext.WriteRsrc(SuperProp);
            ExternKeyword.ForwardToSkill(SuperProp);
        }
        internal void GetString()
        {
            HueDelta.GetReadLock(FrameworkPath, RequestBodyKey);
        }
        /// <summary>
        /// Compile1 receives VersionMajor and StreamRevision, including their 255 and 0 fallbacks
        /// when ShortInlineI is absent.
        /// </summary>
        internal void SetSkip()
        {
            this.FrameworkPath.Compile1(this.VersionMajor, this.StreamRevision, OnCommitted);
        }
        internal void CollapseLines()
        {
            OnCommitted.SiteResource(this);
        }

        internal void ParseRoot(ExcelFile CharacterClass, int IsObsolete)
        {
            ImContext.WriteOutput(CharacterClass, IsObsolete);
        }
        /// <summary>
        /// RuleFor runs on this RequestBodyKey before GetFormValue takes the other instance's
        /// values, and LogEnabled.TypeLevel is assigned rather than merged.
        /// </summary>
        internal void FindTypeRef(MetadataSystem SubtypeId)
        {
            HueDelta.BeginReply(SubtypeId.HueDelta);
            RequestBodyKey.RuleFor();
            RequestBodyKey.GetFormValue(SubtypeId.RequestBodyKey);


            FrameworkPath.GetStreamEvent(SubtypeId.FrameworkPath);
            LogEnabled.OnCollapsing(SubtypeId.LogEnabled);
            LogEnabled.TypeLevel = SubtypeId.LogEnabled.TypeLevel;
        }
        internal void InsertAddEnd()
        {
            ImContext.ConvertToULong(this);
        }
        internal TXlsCellRange TestMySql50(int JobGroup, int IncrementValue)
        {
            return AddReplica.GuidTest(JobGroup, IncrementValue);
        }
        internal TXlsCellRange DumpApiDocs(int LastEventId)
        {
            return AddReplica.EndOfLine3(LastEventId);
        }
        internal int PreCompute()
        {
            return AddReplica.Unindent();
        }
        internal TXlsCellRange RecognizeAsync(ref TCellMergedState RememberMeText)
        {
            return AddReplica.ToStream(ref RememberMeText);
        }
        /// <summary>
        /// Orders both coordinate pairs so AddReplica.GetInt16 gets the smaller values first; for
        /// example (10, 3, 2, 7) becomes 2, 3, 10, 7.
        /// </summary>
        internal void GetFieldValue(int MenuBar, int IsCompound, int VisualTop, int LogOnProvider, bool MailSourceType)
        {
            int aMin, aMax;
            if (MenuBar > VisualTop)
            {
                aMin = VisualTop;
                aMax = MenuBar;
            }
            else
            {
                aMin = MenuBar;
                aMax = VisualTop;
            }

            int bMin, bMax;
            if (IsCompound > LogOnProvider)
            {
                bMin = LogOnProvider;
                bMax = IsCompound;
            }
            else
            {
                bMin = IsCompound;
                bMax = LogOnProvider;
            }
            AddReplica.GetInt16(aMin, bMin, aMax, bMax, MailSourceType);
        }
        /// <summary>
        /// Same ordering of the coordinate pairs as GetFieldValue, passed to ProcessError.
        /// </summary>
        internal void DecodeCookie(int SelectKeyword, int ReadPreference, int LastUsedAt, int UserHeaders)
        {
            int aMin, aMax;
            if (SelectKeyword > LastUsedAt)
            {
                aMin = LastUsedAt;
                aMax = SelectKeyword;
            }
            else
            {
                aMin = SelectKeyword;
                aMax = LastUsedAt;
            }

            int bMin, bMax;
            if (ReadPreference > UserHeaders)
            {
                bMin = UserHeaders;
                bMax = ReadPreference;
            }
            else
            {
                bMin = ReadPreference;
                bMax = UserHeaders;
            }
            AddReplica.ProcessError(aMin, bMin, aMax, bMax);
        }
        /// <summary>
        /// Same ordering of the coordinate pairs as GetFieldValue, passed to BuildMap with the
        /// flag.
        /// </summary>
        internal void TryCreateJoin(int HRefType, int Evening, int ParentControls, int TestStream, bool LogUsername)
        {
            int aMin, aMax;
            if (HRefType > ParentControls)
            {
                aMin = ParentControls;
                aMax = HRefType;
            }
            else
            {
                aMin = HRefType;
                aMax = ParentControls;
            }
            int bMin, bMax;
            if (Evening > TestStream)
            {
                bMin = TestStream;
                bMax = Evening;
            }
            else
            {
                bMin = Evening;
                bMax = TestStream;
            }
            AddReplica.BuildMap(aMin, bMin, aMax, bMax, LogUsername);
        }

        /// <summary>
        /// Missing, inverted or negative-top ranges are ignored. Otherwise the column count becomes
        /// the range width; Left 2 and Right 5 give 4.
        /// </summary>
        internal void AsDeleteLeft(ExcelFile ToolToolBar, int OnLabel)
        {
            TXlsCellRange aa = ClearAsync(ToolToolBar, OnLabel);
            if (aa == null || aa.Top > aa.Bottom || aa.Left > aa.Right || aa.Top < 0) return;
            if (this.TryCast.TokenScope.Button1 < 0) return; //We need to create filter tables before we can assign them.
            TryCast.TokenScope.Button1 = aa.Right - aa.Left + 1;
        }

        /// <summary>
        /// Needs Button1 &gt;= 0 and a Filter_DataBase name for Counter3 in
        /// MethodDecl.WarningsCount. GetMagnitude then supplies the bounds, and any negative
        /// coordinate gives null.
        /// </summary>
        internal TXlsCellRange ClearAsync(ExcelFile Street1, int Counter3)
        {
            if (this.TryCast.TokenScope.Button1 < 0) return null;
            InvalidFilter2 ss = MethodDecl.WarningsCount.GetHomeFolder(Counter3, TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase));
            if (ss == null) return null;

            int dummy;
            int aTop, aLeft, aBottom, aRight;
            ss.GetMagnitude(Street1, out dummy, out aTop, out aLeft, out aBottom, out aRight);
            if (aTop < 0 || aLeft < 0 || aBottom < 0 || aRight < 0) return null;
            return new TXlsCellRange(aTop, aLeft, aBottom, aRight);
        }
        /// <summary>
        /// Collects [Left, Right] pairs of the ranges TestMySql50 returns while stepping from
        /// IntoVariable to ThreadLocks. A pair is added only when its range starts at j, and j then
        /// jumps to Right + 1. Example: ranges [1,1], [2,4] and [5,7] with ThreadLocks 6 give three
        /// pairs. The loop advances only because each returned Right is at least j.
        /// </summary>
        private int[][] ToBigDecimal(int ParentId, int IntoVariable, int ThreadLocks)
        {
            List<int[]> blocks = new List<int[]>();

            int j = IntoVariable;
            while (j <= ThreadLocks)
            {
                TXlsCellRange b = TestMySql50(ParentId, j);
                if (b.Left == j)
                    blocks.Add(new int[] { b.Left, b.Right });

                j = b.Right + 1;
            }

            return blocks.ToArray();
        }


        /// <summary>
        /// With no blocks the filter is cleared through MakeUop. Otherwise the column count becomes
        /// |ParentNode - AsNullableGuid + 1|, so 2 to 6 gives 5. ImContext is reset with FromInt32
        /// and given the blocks, and a Filter_DataBase name covering row TotalIndexSize from
        /// AsNullableGuid to ParentNode is stored in the workbook.
        /// </summary>
        internal void GetContentType(ExcelFile NoElement, int ObjectCount, int TotalIndexSize, int AsNullableGuid, int ParentNode)
        {
            int[][] xraps = ToBigDecimal(TotalIndexSize, AsNullableGuid, ParentNode);

            if (xraps.Length == 0) { MakeUop(); return; }

            this.TryCast.TokenScope.Button1 = Math.Abs((ParentNode - AsNullableGuid) + 1);
            ImContext.FromInt32();
            ImContext.SetTextEffects(TotalIndexSize, xraps, this);
            MethodDecl.WarningsCount.GetGamma(new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase), ObjectCount, ObjectCount, TotalIndexSize, AsNullableGuid, TotalIndexSize, ParentNode, 33, null), NoElement, MethodDecl);
        }

        /// <summary>
        /// A missing filter range clears the filter. A range outside the given rows or columns is
        /// left alone, and nothing is rebuilt unless BuilderStack is true; in that case
        /// GetContentType recreates the filter on the range's own top row and columns.
        /// </summary>
        internal void ConvertTypeIs(ExcelFile FollowUpDays, int BaseURI, int SmallThumbnail, int CorObjectValue, int MoreOptions, int GlobalReadLock, bool BuilderStack)
        {
            TXlsCellRange Itests = ClearAsync(FollowUpDays, BaseURI);
            if (Itests == null || Itests.Top < 0) { MakeUop(); return; }
            if (Itests.Left > GlobalReadLock || Itests.Right < MoreOptions || Itests.Top > CorObjectValue || Itests.Top < SmallThumbnail) return; //Not in the row that we are autofiltering.
            if (!BuilderStack) return;
            GetContentType(FollowUpDays, BaseURI, Itests.Top, Itests.Left, Itests.Right);

        }

        /// <summary>
        /// Button1 becomes -1, so afterwards TryReadLast is false and ClearAsync returns null.
        /// </summary>
        internal void MakeUop()
        {
            this.TryCast.TokenScope.Button1 = -1;
            this.TryCast.TokenScope.Labels.LoadPublicKey();
            this.TryCast.TokenScope.HaveLocation = null;
            this.TryCast.TokenScope.SpacesPath.LoadPublicKey();
            this.TryCast.WhitespaceName = false;
            ImContext.FromInt32();
        }
        internal bool TryReadLast()
        {
            return this.TryCast.TokenScope.Button1 >= 0;
        }

        /// <summary>
        /// True when (DefaultTitle, IsGeneral) lies inside the filter range, borders included;
        /// false when no filter exists.
        /// </summary>
        internal bool BrokenMethod(ExcelFile IncludeNdc, int ShowExpander, int DefaultTitle, int IsGeneral)
        {
            if (!TryReadLast()) return false;
            TXlsCellRange Itests = ClearAsync(IncludeNdc, ShowExpander);
            if (Itests == null) return false;
            return (DefaultTitle >= Itests.Top && DefaultTitle <= Itests.Bottom && IsGeneral >= Itests.Left && !(IsGeneral > Itests.Right));
        }
        /// <summary>
        /// Upper panes store the row in EndEventNumber.Ranges, and left panes store the column in
        /// ContextMock. Lower and right panes use PercentSign fields, and only when that record
        /// exists.
        /// </summary>
        internal void ChangeData(TPanePosition SelectedItem, int CustomState, int ListStore)
        {
            if (SelectedItem == TPanePosition.UpperLeft || SelectedItem == TPanePosition.UpperRight) LogEnabled.EndEventNumber.Ranges = CustomState;
            if (SelectedItem == TPanePosition.UpperLeft || SelectedItem == TPanePosition.LowerLeft) LogEnabled.EndEventNumber.ContextMock = ListStore;

            if (LogEnabled.PercentSign != null)
            {
                if (SelectedItem == TPanePosition.LowerLeft || SelectedItem == TPanePosition.LowerRight) LogEnabled.PercentSign.CastConverters = CustomState;
                if (SelectedItem == TPanePosition.UpperRight || SelectedItem == TPanePosition.LowerRight) LogEnabled.PercentSign.BufferIndex = ListStore;
            }
        }

        /// <summary>
        /// Mirrors ChangeData, so LowerLeft takes its row from PercentSign and its column from
        /// EndEventNumber. A field that is unavailable reads as 0.
        /// </summary>
        internal TCellAddress ResolveFile(TPanePosition AddToDo)
        {
            int row = 0;
            int col = 0;
            if (AddToDo == TPanePosition.UpperLeft || AddToDo == TPanePosition.UpperRight) row = LogEnabled.EndEventNumber.Ranges;
            if (AddToDo == TPanePosition.UpperLeft || AddToDo == TPanePosition.LowerLeft) col = LogEnabled.EndEventNumber.ContextMock;
            if (LogEnabled.PercentSign != null)
            {
                if (AddToDo == TPanePosition.LowerLeft || AddToDo == TPanePosition.LowerRight) row = LogEnabled.PercentSign.CastConverters;
                if (AddToDo == TPanePosition.UpperRight || AddToDo == TPanePosition.LowerRight) col = LogEnabled.PercentSign.BufferIndex;
            }
            return new TCellAddress(row, col);
        }

        /// <summary>
        /// Sets HasFixedSize and ShowSpinner when either count is positive. TypeLevel.AddUser(true)
        /// runs only when the pane record is about to be created, and AddUser(false) only when it
        /// is about to be dropped. The raw counts are stored, while CastConverters and BufferIndex
        /// are only raised. Example: (0, 3) stores Chain 0 and TriggerAfter 3 and raises
        /// CastConverters to at least 1 and BufferIndex to at least 3.
        /// </summary>
        internal void ToGdkRectangle(int WebsiteUrl, int IsVariadic)
        {
            bool hasInfo = WebsiteUrl > 0 || IsVariadic > 0;

            LogEnabled.EndEventNumber.HasFixedSize = hasInfo;
            LogEnabled.EndEventNumber.ShowSpinner = hasInfo;

            if (LogEnabled.PercentSign == null & hasInfo) LogEnabled.TypeLevel.AddUser(true);
            if (LogEnabled.PercentSign != null && !hasInfo) LogEnabled.TypeLevel.AddUser(false);

            MultipleTags(hasInfo);

            if (LogEnabled.PercentSign != null)
            {
                int row = WebsiteUrl < 1 ? 1 : WebsiteUrl;
                int col = IsVariadic < 1 ? 1 : IsVariadic;

                LogEnabled.PercentSign.Chain = WebsiteUrl;
                if (LogEnabled.PercentSign.CastConverters < row)
                    LogEnabled.PercentSign.CastConverters = row;

                LogEnabled.PercentSign.TriggerAfter = IsVariadic;
                if (LogEnabled.PercentSign.BufferIndex < col)
                    LogEnabled.PercentSign.BufferIndex = col;

                LogEnabled.PercentSign.CopyWholeLine();
            }
        }

        /// <summary>
        /// Clears both flags yet keeps the pane record when either value is positive. The arguments
        /// are stored swapped relative to ToGdkRectangle: Chain gets WriteCount3 and TriggerAfter
        /// gets BookingPlace, so AutoFromLoMdHi then returns (BookingPlace, WriteCount3).
        /// </summary>
        internal void CreateHost(int BookingPlace, int WriteCount3)
        {
            bool hasInfo = BookingPlace > 0 || WriteCount3 > 0;

            LogEnabled.EndEventNumber.HasFixedSize = false;
            LogEnabled.EndEventNumber.ShowSpinner = false;

            MultipleTags(hasInfo);

            if (LogEnabled.PercentSign != null)
            {
                LogEnabled.PercentSign.Chain = WriteCount3;

                LogEnabled.PercentSign.TriggerAfter = BookingPlace;

                if (LogEnabled.PercentSign.CastConverters < 1)
                    LogEnabled.PercentSign.CastConverters = 1;

                if (LogEnabled.PercentSign.BufferIndex < 1)
                    LogEnabled.PercentSign.BufferIndex = 1;

                LogEnabled.PercentSign.CopyWholeLine();
            }
        }

        /// <summary>
        /// Gives real values only while HasFixedSize is set, in the order (Chain, TriggerAfter);
        /// otherwise it gives (0, 0).
        /// </summary>
        internal TCellAddress CreateSlider()
        {
            if (LogEnabled.PercentSign == null || !LogEnabled.EndEventNumber.HasFixedSize) return new TCellAddress(0, 0);
            return new TCellAddress(LogEnabled.PercentSign.Chain, LogEnabled.PercentSign.TriggerAfter);
        }

        internal TPanePosition GetPrecedence()
        {
            if (LogEnabled.PercentSign == null || !LogEnabled.EndEventNumber.HasFixedSize) return TPanePosition.UpperLeft;
            return LogEnabled.PercentSign.AppendCSS();
        }

        /// <summary>
        /// Opposite condition to CreateSlider: gives values only while HasFixedSize is false.
        /// </summary>
        internal TPoint AutoFromLoMdHi()
        {
            if (LogEnabled.PercentSign == null || LogEnabled.EndEventNumber.HasFixedSize) return new TPoint(0, 0);
            return new TPoint(LogEnabled.PercentSign.TriggerAfter, LogEnabled.PercentSign.Chain);
        }

        /// <summary>
        /// The pane record is created only when missing, so existing values survive repeated calls;
        /// false discards it.
        /// </summary>
        protected void MultipleTags(bool EndRegex)
        {
            if (EndRegex)
            {
                if (LogEnabled.PercentSign == null) LogEnabled.PercentSign = new SelectorButton(65, new byte[10]); // We don't need to preserve these values after we unfreeze, but we need them if we don't unfreeze.
            }
            else
            {
                LogEnabled.PercentSign = null;
            }
        }

        /// <summary>
        /// With RequestOptions true and FieldLayouts.IsListening above 0, ExpectAllNodes may
        /// produce a format that replaces DesiredHeight as the input of NewBsonInt32.LoadXshd.
        /// LoadXshd's result wins unless it is null; in that case the ExpectAllNodes format is
        /// returned, which may itself be null. Otherwise LoadXshd runs alone.
        /// </summary>
        internal TFlxFormat FillCollection(ExcelFile ForwardEmails, ServiceAdded Flags64, int Existing, TFlxFormat DesiredHeight, int ExampleText, int IsArbiterOnly, 
            bool RequestOptions, out TDrawingConditionalFormat NewListName)
        {
            if (RequestOptions && FieldLayouts.IsListening > 0)
            {
                TFlxFormat newFormat = FieldLayouts.ExpectAllNodes(ForwardEmails, DesiredHeight, ExampleText, IsArbiterOnly, Flags64);
                TFlxFormat fromFormat = newFormat == null ? DesiredHeight : newFormat;
                TFlxFormat defaultFormat = NewBsonInt32.LoadXshd(ForwardEmails, Flags64, Existing, fromFormat, ExampleText, IsArbiterOnly, out NewListName);
                if (defaultFormat == null) return newFormat;
                return defaultFormat;
            }

            return NewBsonInt32.LoadXshd(ForwardEmails, Flags64, Existing, DesiredHeight, ExampleText, IsArbiterOnly, out NewListName);
        }
    }
}
