/*
 * An abstract per-sheet container whose fields hold the sheet's component collections and whose
 * methods route work to them. The constructor creates those collections according to its two
 * flags, and RSeqCountWorks lets each subclass supply the concrete instance that Gather, OnFailed
 * and ValidateMonth fill: Gather and OnFailed copy fields through AppendHeaders, fully or partly,
 * while ValidateMonth keeps only the PurgingStorage text. AddTypeLib hands its two arguments to
 * the components in a fixed order chosen by the sheet type from IsCData, and AddUrlAcl totals a
 * size over nearly the same fields and conditions, so the two change together. The other regions
 * are thin wrappers over rows, columns, merged cells, the autofilter, panes, printing, protection
 * and the sheet view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class StringHeap: ReifyParser
	{
		#region Creation and Destruction
		/// <summary>
		/// Shared source set by the constructor; its ValuePlusTwo, CodeSize, ReaderField, IsActive,
		/// JobExecDates and KeepDragging feed the components, Gather falls back to it when the
		/// fixture has no CurrentVersion, and ValidateMonth passes it to the replacement instance.
		/// </summary>
		[ChunkType]
		internal OrderSeat Script;

		/// <summary>
		/// Identity Guid fixed at construction; ValidateMonth carries it into the replacement
		/// instance, whereas Gather and OnFailed give their copies Guid.NewGuid().
		/// </summary>
		internal readonly Guid SettingsStream;

		/// <summary>
		/// When the constructor's BuildLogger flag is true, SubKey, ColonRole, Hasher,
		/// ColumnBucket, PostLiteral, PtClip, CorProcess, OutAccess, JustADouble, ImportLess,
		/// TheChain, SendQueue, CachedElements, ImplicitRole and RootScope are not created and stay
		/// null until assigned later, for example by AppendHeaders.
		/// </summary>
		internal TypeOf SubKey;
		internal OneRowTable ColonRole;
		/// <summary>
		/// PostActions, Undolist, FaultBlock, AllModifiers, IDENTIFIER, Scanned and HttpPipe are
		/// not created by the constructor at all, which is why AddTypeLib and AddUrlAcl test
		/// PostActions, FaultBlock, AllModifiers, IDENTIFIER and Scanned for null.
		/// </summary>
		internal ColorPair PostActions;
		internal ExecutorBase Hasher;

		internal CanvasPad ColumnBucket;
		internal EmptyStatement CompilePathVar; 
		internal OtherMap PostLiteral;
		internal ScopeWrapper PtClip;
		internal PragmaCmd Undolist;
		internal RedFixture JobFiles;
		internal UriExtensions RawImports;
		internal UriExtensions CurrentLine;
		internal ModelObject Bindings;
		internal CaseBlock EmptyVersion;
		internal CloudQueue CorProcess;
		internal _COR_IL_MAP OutAccess;
		internal PackageObject FdFamORAssem;
		internal ExecutorBase QuoteSym;
		internal ManyRegSym2 ColorDict;
		internal MixinsFixture FaultBlock;
		internal Murmur3AUnsafe JustADouble;
		internal AspNetResponse ImportLess;
		internal CaretLayer AllModifiers;
		internal Assigner SourceMember;
		internal TcpAuthRequest TargetExt;
		internal CV_DISCARDED TheRoute;
		internal StringOperator IDENTIFIER;
		internal ExecutorBase TheChain;
		internal ExecutorBase TypedByRef;
		internal ModelObject2 Scanned;
		
		internal ExecutorBase SendQueue;
		internal ExecutorBase CachedElements;
		internal ExecutorBase ImplicitRole;
		internal RestfulService RootScope;
		internal ContentFormat CreateChunk;

		/// <summary>
		/// Created empty by the constructor and replaced with new empty lists by a full
		/// AppendHeaders copy; their contents are not carried into copies.
		/// </summary>
		internal List<string> CorBreakpoints;
		internal List<string> PasswordLength;
		internal TypeRankPair OnReadSuccess;

		internal HtmlParser FnRest;

		internal GenericArg HttpPipe;


		/// <summary>
		/// Factory each subclass implements to build its concrete instance; Gather calls it with
		/// (true, true), OnFailed with (true, false) and ValidateMonth with (false, false), each
		/// then filling the new object its own way.
		/// </summary>
		protected abstract StringHeap RSeqCountWorks(OrderSeat Extent, bool MasterStatus, bool Finallyblock, Guid ExportedTypes);

		/// <summary>
		/// Sheet kind that AddTypeLib and AddUrlAcl branch on (Dialog, WorkSheet, Macro) and that
		/// AllowEmpty and LineEnding compare with Chart.
		/// </summary>
		internal abstract TSheetType IsCData {get;}

		/// <summary>
		/// Stores the Guid and Script before anything else, so even the bare instance from the
		/// early return has them; with BuildLogger alone true the !BuildLogger blocks are skipped,
		/// and IsWildcard is only passed on to JobFiles.
		/// </summary>
		internal StringHeap(OrderSeat ConfigManager, bool BuildLogger, bool ModifierType, Guid IsPInvokeImpl, bool IsWildcard)
		{
			SettingsStream = IsPInvokeImpl;
			Script = ConfigManager;
			// With both flags true nothing else is created, so every collection field remains null
			// until assigned from outside the constructor.
			if (BuildLogger && ModifierType) return;

			if (!BuildLogger)
			{
				SubKey = new TypeOf();
				ColonRole = new OneRowTable();
				Hasher = new ExecutorBase();

				ColumnBucket = new CanvasPad();
			}
			// CompilePathVar must exist before JobFiles, because RedFixture receives it together
			// with SubKey; when BuildLogger is true that SubKey argument is still null.
			CompilePathVar = new EmptyStatement(ConfigManager, false);
			if (!BuildLogger)
			{
				PostLiteral = new OtherMap();
				PtClip = new ScopeWrapper();
			}
			JobFiles = new RedFixture(ConfigManager, CompilePathVar, SubKey, IsWildcard);
			// RawImports and CurrentLine are built from different Script values and CV_SourceFile
			// constants; AppendHeaders rebuilds them with the same arguments, so the two call
			// sites must stay in step.
			RawImports = new UriExtensions(Script.ValuePlusTwo, CV_SourceFile.MaxLine, 0);
			CurrentLine = new UriExtensions(Script.CodeSize, CV_SourceFile.ClaimedId, 14);
			Bindings = new ModelObject();
			EmptyVersion = new CaseBlock();
			if (!BuildLogger)
			{
				CorProcess = new CloudQueue();
				OutAccess = new _COR_IL_MAP();
			}

			FdFamORAssem = new PackageObject();
			QuoteSym = new ExecutorBase();
			ColorDict = new ManyRegSym2();
            if (!BuildLogger)
            {
				JustADouble = new Murmur3AUnsafe();
				ImportLess = new AspNetResponse();
            }

			SourceMember = new Assigner();
			TargetExt = new TcpAuthRequest();
			TheRoute = new CV_DISCARDED();
			if (!BuildLogger)
			{
                TheChain = new ExecutorBase();
			}

			TypedByRef = new ExecutorBase();
            if (!BuildLogger)
            {
                SendQueue = new ExecutorBase();
				CachedElements = new ExecutorBase();
				ImplicitRole = new ExecutorBase();
				RootScope = new RestfulService(Script);
            }
			CreateChunk = new ContentFormat();

			CorBreakpoints = new List<string>();
			PasswordLength = new List<string>();

			OnReadSuccess = new TypeRankPair();
			FnRest = new HtmlParser();
		}

		/// <summary>
		/// Builds a new ExecutorBase and fills it from ResponseFlag through ColumnBytes, so
		/// AppendHeaders gives each copied ExecutorBase field its own object instead of the
		/// source's reference.
		/// </summary>
		protected ExecutorBase TryGetElement(ExecutorBase ResponseFlag, FloorFixture ByKeyword)
		{
			ExecutorBase Result = new ExecutorBase();
			Result.ColumnBytes(ResponseFlag, ByKeyword);
			return Result;
		}

		/// <summary>
		/// Copies this instance's fields into Coolness, in Gather and OnFailed a fresh object from
		/// RSeqCountWorks, with CollectionName as the context for every per-field copy call. With
		/// PathResolver false the guarded blocks are skipped, so CompilePathVar, Undolist,
		/// JobFiles, RawImports, CurrentLine, Bindings, EmptyVersion, CreateChunk, both lists,
		/// OnReadSuccess, FnRest, FdFamORAssem, QuoteSym, ColorDict, SourceMember, TargetExt,
		/// TheRoute and TypedByRef keep what Coolness already held. The virtual XmlInputIs runs
		/// last for subclass fields.
		/// </summary>
		private void AppendHeaders(StringHeap Coolness, FloorFixture CollectionName, bool PathResolver)
		{
			// Several fields are copied through the generic CSharpLanguage.AsByteArray call and
			// cast back to their declared type; the same pattern recurs for PostActions, Undolist,
			// FaultBlock, AllModifiers and Scanned.
			Coolness.RawValues = (NanoContainer)CSharpLanguage.AsByteArray(RawValues, CollectionName);
			Coolness.IsPublic = (GivenCodeThen)CSharpLanguage.AsByteArray(IsPublic, CollectionName);

			Coolness.SubKey = SubKey.SendError(CollectionName);

			Coolness.ColonRole = ColonRole.ComputeCtor(CollectionName);
			Coolness.PostActions = (ColorPair)CSharpLanguage.AsByteArray(PostActions, CollectionName);
			Coolness.Hasher = TryGetElement(Hasher, CollectionName);

			Coolness.ColumnBucket = CanvasPad.GetMember(ColumnBucket, CollectionName);
			if (PathResolver)
			{
				// The copy's CompilePathVar is built against the target's Script while keeping the
				// source's Negative flag, then filled from the source; it has to be in place
				// before JobFiles is rebuilt below.
				Coolness.CompilePathVar = new EmptyStatement(Coolness.Script, CompilePathVar.Negative);
				Coolness.CompilePathVar.WriteUtf8Bytes(CompilePathVar);
			}

			Coolness.PostLiteral = PostLiteral.LogProc(CollectionName);
			Coolness.PtClip = PtClip.MoveCaretRight(CollectionName);

			if (PathResolver)
			{
				Coolness.Undolist = (PragmaCmd)CSharpLanguage.AsByteArray(Undolist, CollectionName);
				// JobFiles is rebuilt from the copy's own CompilePathVar and SubKey, which is why
				// both are assigned earlier, and its last flag comes from the target's IsCData
				// being Macro rather than from the source; AsJsonString then fills it from the
				// source.
				Coolness.JobFiles = new RedFixture(Coolness.Script, Coolness.CompilePathVar, Coolness.SubKey, Coolness.IsCData == TSheetType.Macro);
				Coolness.JobFiles.AsJsonString(JobFiles, CollectionName);
				// Same constructor arguments as in the StringHeap constructor, read from the
				// target's Script; FileExists then copies the source into it, with 0, 0 as its
				// first arguments.
				Coolness.RawImports = new UriExtensions(Coolness.Script.ValuePlusTwo, CV_SourceFile.MaxLine, 0);
				Coolness.RawImports.FileExists(0,0, RawImports, CollectionName);
				Coolness.CurrentLine = new UriExtensions(Coolness.Script.CodeSize, CV_SourceFile.ClaimedId, 14);
				Coolness.CurrentLine.FileExists(0,0, CurrentLine, CollectionName);
				Coolness.Bindings = new ModelObject();
				Coolness.Bindings.AsJsonString(Bindings, CollectionName);
				Coolness.EmptyVersion = EmptyVersion.MergeTypes(CollectionName);

				Coolness.CreateChunk = new ContentFormat();
				// Direction flips here: the source's CreateChunk.TestPassword and
				// FnRest.GivenCommands receive the new target object, while elsewhere the target's
				// method receives the source.
				CreateChunk.TestPassword(Coolness.CreateChunk, CollectionName);
				// The string lists and OnReadSuccess get fresh empty objects; nothing from the
				// source is carried over.
				Coolness.CorBreakpoints = new List<string>();
				Coolness.PasswordLength = new List<string>();
				Coolness.OnReadSuccess = new TypeRankPair();
				Coolness.FnRest = new HtmlParser();
				FnRest.GivenCommands(Coolness.FnRest, CollectionName);
			}

			Coolness.CorProcess = CorProcess.CacheInMemory(CollectionName);
			Coolness.OutAccess = OutAccess.TestAddGet(CollectionName);

			if (PathResolver)
			{
				Coolness.FdFamORAssem = FdFamORAssem.GivenForm(CollectionName);
				Coolness.QuoteSym = TryGetElement(QuoteSym, CollectionName);
				Coolness.ColorDict = new ManyRegSym2();
				Coolness.ColorDict.ResolveLValue(ColorDict, CollectionName);
			}
			
			Coolness.FaultBlock = (MixinsFixture)CSharpLanguage.AsByteArray(FaultBlock, CollectionName);
			Coolness.JustADouble = JustADouble.ComputeAlign(CollectionName);
			Coolness.ImportLess = ImportLess.IsOptimized();
			Coolness.AllModifiers = (CaretLayer)CSharpLanguage.AsByteArray(AllModifiers, CollectionName);

			if (PathResolver)
			{
				Coolness.SourceMember = new Assigner();
				Coolness.SourceMember.AddSubscriber(SourceMember, CollectionName);
				Coolness.TargetExt = new TcpAuthRequest();
				Coolness.TargetExt.Filtered(TargetExt, CollectionName);
				Coolness.TheRoute = new CV_DISCARDED();
				// TheRoute's copy is handed the target's RawImports, which is rebuilt earlier in a
				// PathResolver block, so this call must stay after that rebuild.
				Coolness.TheRoute.TestOutReduce(TheRoute, Coolness.RawImports, CollectionName);
			}
			// Because IDENTIFIER is cleared, PurgingStorage reads string.Empty on the copy until
			// it is set again.
			Coolness.IDENTIFIER = null; //Post load fixup.
			Coolness.TheChain = TryGetElement(TheChain, CollectionName);
			if(PathResolver) Coolness.TypedByRef = TryGetElement(TypedByRef, CollectionName);
			Coolness.Scanned = (ModelObject2)CSharpLanguage.AsByteArray(Scanned, CollectionName);

			Coolness.SendQueue = TryGetElement(SendQueue, CollectionName);
			Coolness.CachedElements = TryGetElement(CachedElements, CollectionName);
			Coolness.ImplicitRole = TryGetElement(ImplicitRole, CollectionName);
			// OAuthPanel and HttpPipe are copied only when the source has them; otherwise the
			// target keeps its own value, which for HttpPipe is null after construction.
			if (OAuthPanel != null) Coolness.OAuthPanel = OAuthPanel.FindFile();
			Coolness.RootScope = RootScope.HasBounds(CollectionName);
			if (HttpPipe != null) Coolness.HttpPipe = HttpPipe.FindFile();

			XmlInputIs(Coolness, CollectionName, PathResolver);
		}

		/// <summary>
		/// Empty hook that AppendHeaders calls last with the same target, context and flag;
		/// subclasses override it to copy the fields they add.
		/// </summary>
		protected virtual void XmlInputIs(StringHeap MacKey, FloorFixture ModulesFolder, bool IsPreserveSig)
		{
		}


		/// <summary>
		/// When ColonRole and its LogFinal exist, drops the printer driver data through the
		/// Remaining setter (a null value sets ColonRole.MultipleStatus to null) and then calls
		/// BuildCookie on LogFinal.
		/// </summary>
		public void DoubleValue()
		{
            if (ColonRole != null && ColonRole.LogFinal != null)
            {
                Remaining = null;
                ColonRole.LogFinal.BuildCookie();
            }
		}


		/// <summary>
		/// Full copy: uses the fixture's CurrentVersion, or Script when that is null, gives the
		/// copy a new Guid, registers it as the fixture's Painting only if none is set yet, copies
		/// with PathResolver true, runs Bindings.GetDbProvider against the copy's RawImports with
		/// this as source, and sets HasBody false on the result.
		/// </summary>
		protected virtual StringHeap Gather(FloorFixture ByteProperty)
		{
			OrderSeat newVersion = ByteProperty.CurrentVersion == null ? Script : ByteProperty.CurrentVersion;
			StringHeap Result = RSeqCountWorks(newVersion, true, true, Guid.NewGuid());
			if (ByteProperty.Painting == null) ByteProperty.Painting = Result;
			AppendHeaders(Result, ByteProperty, true);
			Result.Bindings.GetDbProvider(Result.RawImports, this, false, ByteProperty.StatusBarText);
			Result.HasBody = false;
			return Result;
		}

		/// <summary>
		/// Partial copy: replaces the fixture's Painting unconditionally, passes CurrentVersion
		/// with no fallback to Script, and copies with PathResolver false, so the target keeps the
		/// CompilePathVar its constructor made; only JobType and EsBoth are then transferred onto
		/// it.
		/// </summary>
		internal StringHeap OnFailed(FloorFixture UpdatedTime)
		{
			UpdatedTime.Painting = RSeqCountWorks(UpdatedTime.CurrentVersion, true, false, Guid.NewGuid());
			AppendHeaders(UpdatedTime.Painting, UpdatedTime, false);

			UpdatedTime.Painting.CompilePathVar.JobType = CompilePathVar.JobType;
			UpdatedTime.Painting.CompilePathVar.EsBoth = CompilePathVar.EsBoth;

			return UpdatedTime.Painting;
		}

		/// <summary>
		/// Returns null for a null source; otherwise calls the virtual Gather, so a subclass
		/// override of Gather is used.
		/// </summary>
		internal static StringHeap UpdateTitle(StringHeap JumpList, FloorFixture HasStrongName)
		{
			if (JumpList == null) return null;
			return JumpList.Gather(HasStrongName);
		}

		/// <summary>
		/// Runs one call on each of JobFiles, Bindings, RawImports, CurrentLine and FnRest, the
		/// last with Script.JobExecDates; ValidateMonth runs it before building its replacement.
		/// </summary>
		internal void DefineField()
		{
			JobFiles.SetArguments();
			Bindings.SetArguments();
			RawImports.StructBasic();
			CurrentLine.StructBasic();
			FnRest.CreateMainMenu(Script.JobExecDates);
		}

		#endregion

		/// <summary>
		/// Builds a replacement with both factory flags false and the same SettingsStream, so it
		/// keeps this instance's identity Guid; only the PurgingStorage text is carried over, read
		/// before the new object exists and written after TestImageNull has filled its defaults.
		/// </summary>
		internal StringHeap ValidateMonth()
		{
			DefineField();
			string pPropertyVal = PurgingStorage;
            StringHeap Result = RSeqCountWorks(Script, false, false, SettingsStream);
			Result.TestImageNull();
            Result.PurgingStorage = pPropertyVal;
			return Result;
		}

		#region Save

		/// <summary>
		/// Calls VersionFile.PutBlobRequest at least once, as a do-while, and repeats while
		/// IsPublic is null; CollectCloudStatus is captured before the loop, so the BlobEndpoint
		/// early exit is tested only if HtmlAttributes was non-null on entry. Afterwards
		/// TestImageNull fills missing defaults, Bindings.GetDbProvider and RawImports.Lines1 run
		/// with this instance, and RawValues is replaced by InferenceScore as the final step,
		/// discarding any value it held earlier in the method.
		/// </summary>
		internal override void MediaBubbling3(InstallBuilder VersionFile, NanoContainer InferenceScore)
		{
			bool CollectCloudStatus = VersionFile.HtmlAttributes != null;
			VersionFile.ParseScript(this);
			OpCodeNames Reason = new OpCodeNames();
			do
			{
				VersionFile.PutBlobRequest(Reason, false);
				if (CollectCloudStatus && VersionFile.HtmlAttributes.BlobEndpoint) break;

			} while (IsPublic == null);

			VersionFile.ApplyModifiers();

			TestImageNull();
			Bindings.GetDbProvider(RawImports, this, true, new ObjectUtils(0));
			RawImports.Lines1(this);
			VersionFile.InTimeZone();

			RawValues = InferenceScore;
		}
		#endregion

        #region Default Values

        /// <summary>
        /// Virtual entry for defaults; the base version only calls DeleteFolder, and ValidateMonth
        /// and MediaBubbling3 call this rather than DeleteFolder directly.
        /// </summary>
        internal virtual void TestImageNull()
        {
			DeleteFolder();
        }

        /// <summary>
        /// Creates RawValues from the sheet type and IsPublic only when they are null, so existing
        /// values are kept, then calls one default step each on SubKey, ColonRole, PtClip and
        /// OutAccess; those four must be non-null, which the constructor does not provide when
        /// BuildLogger is true.
        /// </summary>
        internal void DeleteFolder()
        {
            if (RawValues == null) RawValues = NanoContainer.BlobTraffic(IsCData);
            if (IsPublic == null) IsPublic = new GivenCodeThen();
            SubKey.VerifyISeqCons();
            ColonRole.TestReconnect(false);
			PtClip.SendBundle();
			OutAccess.UpdateClient(IsCData);
        }
		#endregion

		#region Ranges
		/// <summary>
		/// Hands TopExpression and IsWin32 to the sheet components in a fixed order that AddUrlAcl
		/// mirrors. Dialog sheets skip PostActions, PtClip, CorProcess, QuoteSym, TypedByRef and
		/// CompilePathVar.IsNotHidden, and use FullLine and SetRulersUnit in place of TestAlias and
		/// ResolveIn; PostLiteral, EmptyVersion, ColorDict, FaultBlock, JustADouble, SourceMember,
		/// TargetExt, TheRoute and TheChain run only for WorkSheet.
		/// </summary>
		internal void AddTypeLib(LeafCmplx64 TopExpression, MarkerBookmark IsWin32, TXlsCellRange TypeUnderTest)
		{
            // RawValues and IsPublic must both be loaded or defaulted, as DeleteFolder does;
            // otherwise ErrSectionNotLoaded is reported before anything is passed on.
            if (RawValues == null || IsPublic == null) CurvesData.EnsureValue(XlsErr.ErrSectionNotLoaded);

            RawValues.UpdateJobData(TopExpression, IsWin32, 0);
            // DefaultPoint is false in this class, so the NoLRUCache step runs only for subclasses
            // that override it.
            if (DefaultPoint) NoLRUCache.CreateWithTag(TopExpression);

			Script.ReaderField.CreateStepper(TopExpression);
			SubKey.Exception2(JobFiles, CompilePathVar, TopExpression, IsWin32, TypeUnderTest);
			ColonRole.CloseMethod(TopExpression, IsWin32, Guid.Empty);
			// PostActions may be null because the constructor never creates it.
			if (IsCData != TSheetType.Dialog && PostActions != null) PostActions.UpdateJobData(TopExpression, IsWin32, 0);
			Hasher.AddRules(TopExpression, IsWin32, 0);

			if (IsCData != TSheetType.Dialog)
			{
				ColumnBucket.TestAlias(TopExpression, IsWin32);
                CompilePathVar.ResolveIn(TopExpression, IsWin32, TypeUnderTest);
			}
			else
			{
				ColumnBucket.FullLine(TopExpression, IsWin32);
				CompilePathVar.SetRulersUnit(TopExpression, IsWin32);
			}
			if (IsCData == TSheetType.WorkSheet) PostLiteral.GetPopDelta(TopExpression, IsWin32);
			if (IsCData != TSheetType.Dialog)PtClip.Upload(TopExpression, IsWin32, IsCData == TSheetType.Macro);

			JobFiles.EscapeTypeName(TopExpression, IsWin32, TypeUnderTest);
			// A null range means the whole sheet, and only then are RawImports, CurrentLine and
			// Bindings written.
			if (TypeUnderTest == null)
			{
				RawImports.GetAllValues(TopExpression, IsWin32);
				CurrentLine.GetAllValues(TopExpression, IsWin32);
				Bindings.EscapeTypeName(TopExpression, IsWin32, TypeUnderTest);
			}
			if (IsCData == TSheetType.WorkSheet)EmptyVersion.CommuteRoot(TopExpression, IsWin32);
			if (IsCData != TSheetType.Dialog) CorProcess.HasNullCheck(TopExpression, IsWin32);
			OutAccess.SetupCookies(TopExpression, IsWin32, IsCData == TSheetType.Dialog);
			FdFamORAssem.FindKey(TopExpression, IsWin32, TypeUnderTest);

			if (IsCData != TSheetType.Dialog)
			{
				QuoteSym.AddRules(TopExpression, IsWin32, 0);
				CompilePathVar.IsNotHidden(TopExpression);
				if (IsCData == TSheetType.WorkSheet)
				{
					ColorDict.PrependIndexed(TopExpression, IsWin32, TypeUnderTest);
					if (FaultBlock != null) FaultBlock.UpdateJobData(TopExpression, IsWin32, 0);
					JustADouble.CheckNext(TopExpression, IsWin32);
				}
				if (AllModifiers != null) AllModifiers.UpdateJobData(TopExpression, IsWin32, 0);
				if (IsCData == TSheetType.WorkSheet)
				{
					QueueItem.SetIsChecked(SourceMember, TopExpression, IsWin32, TypeUnderTest);
					TargetExt.EndChange(TopExpression, IsWin32, TypeUnderTest);
					TheRoute.GetStructField(TopExpression, IsWin32, TypeUnderTest);
				}
			}
			// IDENTIFIER is null whenever PurgingStorage is empty, and Scanned after GetConfigFile
			// receives an automatic color, so both are skipped then.
			if (IDENTIFIER != null) IDENTIFIER.UpdateJobData(TopExpression, IsWin32, 0);

			if (IsCData == TSheetType.WorkSheet) TheChain.AddRules(TopExpression, IsWin32, 0);
			if (IsCData != TSheetType.Dialog) TypedByRef.AddRules(TopExpression, IsWin32, 0);
			if (Scanned != null) Scanned.UpdateJobData(TopExpression, IsWin32, 0);

			// These four components and IsPublic run for every sheet type and close the sequence.
			ColumnBucket.TestLength0(TopExpression, IsWin32);
			SendQueue.AddRules(TopExpression, IsWin32, 0);
			CachedElements.AddRules(TopExpression, IsWin32, 0);
			ImplicitRole.AddRules(TopExpression, IsWin32, 0);
            IsPublic.UpdateJobData(TopExpression, IsWin32, 0);
		}
		#endregion

		#region Size

		/// <summary>
		/// Sums a size contribution from the components using the same order and sheet-type tests
		/// as AddTypeLib, so a component added to one must be added to the other. ExecutorBase
		/// fields add their MaxHistory value directly. RawValues, IsPublic and Script.ReaderField
		/// have no term here, while Entity3 and, for dialogs, a second HomeEndpoint term do.
		/// </summary>
		protected virtual long AddUrlAcl(TXlsCellRange IncludeFiles)
		{
			long Result = 0;
			if(DefaultPoint) Result += HomeEndpoint.FindDetail();
			Result += Entity3.LoadDefault();
			Result += SubKey.WriteLog(IncludeFiles);
			Result += ColonRole.TryDestruct();
			if (IsCData != TSheetType.Dialog && PostActions != null) Result += PostActions.TestNotEmpty();
			Result += Hasher.MaxHistory;

			if (IsCData != TSheetType.Dialog)
			{
				Result += ColumnBucket.ProcessSend();
				Result += CompilePathVar.FieldTypeOf(IncludeFiles);
			}
			else
			{
				Result += ColumnBucket.LocalTimeTest();
				Result += HomeEndpoint.FindDetail();
			}

			if (IsCData == TSheetType.WorkSheet) Result += PostLiteral.AddTerminal();
			if (IsCData != TSheetType.Dialog) Result += PtClip.FindBlob(IsCData == TSheetType.Macro);
			Result += JobFiles.ScavengeChunks(IncludeFiles);
			// RawImports, CurrentLine and Bindings are counted only for the whole sheet, which
			// matches AddTypeLib.
			if (IncludeFiles == null)
			{
				Result += RawImports.IsNullableInt(Script.KeepDragging);
				Result += CurrentLine.IsNullableInt(Script.KeepDragging);
				Result += Bindings.ScavengeChunks(IncludeFiles);
			}
			if (IsCData == TSheetType.WorkSheet) Result += EmptyVersion.HandleSubCount();
			if (IsCData != TSheetType.Dialog) Result += CorProcess.TestPolygon3D();
			Result += OutAccess.StoreCalendar(IsCData == TSheetType.Dialog);
			Result += FdFamORAssem.WriteAclRoles(IncludeFiles);
			
			if (IsCData != TSheetType.Dialog)
			{
				Result += QuoteSym.MaxHistory;
				Result += CompilePathVar.TestHelp();
				if (IsCData == TSheetType.WorkSheet)
				{
					Result += ColorDict.GuidTest(IncludeFiles);
					if (FaultBlock != null) Result += FaultBlock.TestNotEmpty();
					Result += JustADouble.LogicalAndTest();
				}
				if (AllModifiers != null) Result += AllModifiers.TestNotEmpty();
				if (IsCData == TSheetType.WorkSheet)
				{
					Result += QueueItem.EndResize(SourceMember, IncludeFiles, Script);
					Result += TargetExt.CreateBindings(IncludeFiles);
					Result += TheRoute.GetMemberProps(IncludeFiles);
				}
			}

			if (IDENTIFIER != null) Result += IDENTIFIER.TestNotEmpty();
			if (IsCData == TSheetType.WorkSheet) Result += TheChain.MaxHistory;
			if (IsCData != TSheetType.Dialog) Result += TypedByRef.MaxHistory;
			if (Scanned != null) Result += Scanned.TestNotEmpty();

			Result += ColumnBucket.EndOpenWrite();
			Result += SendQueue.MaxHistory;
			Result += CachedElements.MaxHistory;
			Result += ImplicitRole.MaxHistory;
			
			return Result;
		}

		/// <summary>
		/// Range-limited size: the base class total plus this sheet's components for OnMono.
		/// </summary>
		internal override long GetSlug(int OriginalPath, TXlsCellRange OnMono, Collection RealmUrl, bool CustomType)
		{
			return base.GetSlug(OriginalPath, OnMono, RealmUrl, CustomType) + AddUrlAcl(OnMono);
		}

		/// <summary>
		/// Whole-sheet size: passing null to AddUrlAcl includes RawImports, CurrentLine and
		/// Bindings.
		/// </summary>
		internal override long StartScript(Collection Collections, bool CountChanged)
		{
			return base.StartScript(Collections, CountChanged) +  AddUrlAcl(null);
		}
		#endregion

		#region Properties
		/// <summary>
		/// False here with a setter that discards the value; only an override can make it true and
		/// turn on the extra steps in AddTypeLib and AddUrlAcl.
		/// </summary>
		internal virtual bool DefaultPoint
		{
			get { return false;}
			set {}
		}

		/// <summary>
		/// Text held in IDENTIFIER: reads string.Empty when IDENTIFIER is null; setting null or an
		/// empty string removes IDENTIFIER, and any other value replaces it with a new
		/// StringOperator.
		/// </summary>
		internal string PurgingStorage
		{
			get
			{
				if (IDENTIFIER == null) return string.Empty;
				return IDENTIFIER.ForeachToken;
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					IDENTIFIER = null;
					return;
				}

				IDENTIFIER = new StringOperator(value);
			}
		}

		/// <summary>
		/// Stored as OutAccess.ModifierMask.WriteWindow, so OutAccess must exist; Gather sets it
		/// false on each copy.
		/// </summary>
		internal bool HasBody
		{
			get { return OutAccess.ModifierMask.WriteWindow; }
			set { OutAccess.ModifierMask.WriteWindow = value; }
		}

        /// <summary>
        /// Defaults to 255 when SubKey.HasExited is null, but the setter writes straight to
        /// HasExited and needs it to exist; MarkAsChanged reads this and MySyntaxErrors together.
        /// </summary>
        internal int TranslationKey
        {
            get 
            {
                if (SubKey.HasExited == null) return 255;
                return (int)SubKey.HasExited.ErrorUri;
            }
            set 
            { 
                SubKey.HasExited.ErrorUri = value; 
            }
        }


        /// <summary>
        /// Same pattern as TranslationKey, with a default of 0.
        /// </summary>
        internal int MySyntaxErrors
        {
			get
			{
				if (SubKey.HasExited == null) return 0;
				return SubKey.HasExited.TriggerFlags;
			}
			set
			{
				SubKey.HasExited.TriggerFlags = value;
			}
        }

		/// <summary>
		/// Delegates to SubKey.Authorize with Script; FromObject falls back to BeginCreate(false)
		/// when JobFiles.GetAge returns a negative number.
		/// </summary>
		internal int BeginCreate(bool Attendee)
		{
			return SubKey.Authorize(Script, Attendee);
		}
        #endregion

        #region Expose Internals

        internal TXlsMargins RowKey
        {
            get
            {
				byte[] aMax = new byte[]{0xFC, 0xFD, 0x7E, 0xBF, 0xDF, 0xEF, 0xE7, 0x3F};
				byte[] aMin = new byte[]{0xE0, 0xEF, 0xF7, 0xFB, 0xFD, 0x7E, 0xEF, 0x3F};
                
				TXlsMargins toReturn = new TXlsMargins();

				if (ColonRole.Class >= 0) toReturn.Left = ColonRole.Class;
				else toReturn.Left = BitConverter.ToDouble(aMax, 0);

				if (ColonRole.ModelChildren >= 0) toReturn.Right = ColonRole.ModelChildren;
				else toReturn.Right = BitConverter.ToDouble(aMax, 0);

				if (ColonRole.Arrays >= 0) toReturn.Top = ColonRole.Arrays;
				else toReturn.Top = BitConverter.ToDouble(aMin, 0);

				if (ColonRole.SpinButton >= 0) toReturn.Bottom = ColonRole.SpinButton;
				else toReturn.Bottom = BitConverter.ToDouble(aMin, 0);

				toReturn.Header = ColonRole.LogFinal.Lastname;
				toReturn.Footer = ColonRole.LogFinal.HttpGone;

				return toReturn;
            }
            // The setter stores the six values as given with no negative check, so reading a
            // replaced side and writing it back stores the built double rather than the original
            // negative value.
            set
            {
				ColonRole.Class = value.Left;
				ColonRole.ModelChildren = value.Right;
				ColonRole.Arrays = value.Top;
				ColonRole.SpinButton = value.Bottom;
                ColonRole.LogFinal.Lastname = value.Header;
                ColonRole.LogFinal.HttpGone = value.Footer;
            }
        }


		/// <summary>
		/// Current zoom held in OutAccess.ExcludeDays.SeatTypeId, reading 100 when that object is
		/// missing.
		/// </summary>
		internal int RegularExit
		{
			get 
			{
                if (OutAccess.ExcludeDays != null) return OutAccess.ExcludeDays.SeatTypeId;
				return 100;
				
			}
			set 
			{
                if (OutAccess.ExcludeDays == null) OutAccess.ExcludeDays = new ReactiveObject(100);
                OutAccess.ExcludeDays.SeatTypeId = value;

				// The value is also copied to the zoom of the view type SetPrinter reports: Normal
				// to BagType, PageBreakPreview to RecoveryResult, PageLayout to
				// OrdinaryUser.HasError when OrdinaryUser exists. Setting 75 in page break preview
				// sets SeatTypeId and RecoveryResult to 75 and leaves BagType unchanged.
				switch(WriteLeb128())
				{
					case TSheetViewType.Normal:
						OutAccess.ModifierMask.BagType = value;
						break;
					case TSheetViewType.PageBreakPreview:
						OutAccess.ModifierMask.RecoveryResult = value;
						break;
					case TSheetViewType.PageLayout:
						if (OutAccess.OrdinaryUser != null) OutAccess.OrdinaryUser.HasError = value;
						break;
				}
			}
		}

        /// <summary>
        /// Without Scanned the result is TExcelColor.Automatic.
        /// </summary>
        internal TExcelColor DynamicMap()
        {
			return Scanned != null ? Scanned.TestWhereBIsD() : TExcelColor.Automatic;
        }

        /// <summary>
        /// An automatic color removes Scanned, which makes AddTypeLib and AddUrlAcl skip it;
        /// otherwise Scanned is created or updated in place.
        /// </summary>
        internal void GetConfigFile(TExcelColor ViewType)
        {
            if (ViewType.IsAutomatic) Scanned = null;
            else
            {
				if (Scanned == null) Scanned = new ModelObject2(ViewType);
				else Scanned.InitToolbar(ViewType);
            }
        }

		/// <summary>
		/// Builds comment properties from the Bindings entry at [EscChar][PackingJsFile], returning
		/// null when its RequiresSSL.SomeUtcTime is null. Text settings fall back to Normal
		/// rotation, general and top alignment and a false ParseRelative when Deactivate is null;
		/// the remaining constructor arguments are fixed values or come from Attr8 and Sdk30.
		/// </summary>
		internal TCommentProperties IsOddWorks(ExcelFile ReplaceMode, int EscChar, int PackingJsFile)
		{
			BecomeShutdown Shutdown = Bindings[EscChar][PackingJsFile].RequiresSSL;
			int ServerHi = Bindings[EscChar][PackingJsFile].ServerHi;
			if (Shutdown.SomeUtcTime == null) return null;
			NamingRule Attr8 = (NamingRule)Shutdown.SomeUtcTime.NthdayOfWeek;
			TManualLayoutParts Deactivate = Shutdown.SetParameters(); //Can be null.
			FakeView Sdk30 = Shutdown.BaseTestMethod();
			TShapeOptionList AllowInvalidCN = Sdk30.AsLine();

			// Each flag needs both of its bits set: an option value of 0x00020002 makes
			// HeuristicProbing true, while 0x00000002 alone leaves it false; FlagA works the same
			// way with 0x80 and 0x800000, and a value of 0 leaves both flags false.
			long orFFlags = AllowInvalidCN.AsLong(TShapeOption.fFitTextToShape, 0);
			bool HeuristicProbing = ((orFFlags & 0x00000002) != 0 && (orFFlags & 0x00020000) != 0);

			long FlagA = AllowInvalidCN.AsLong(TShapeOption.fLockAgainstGrouping, 0);
			bool StateFlags = ((FlagA & 0x00000080) != 0 && (FlagA & 0x00800000) != 0);

			TShapeFill ButtonText = Sdk30.RequestErrored(ReplaceMode, true);

			TShapeLine HashKey = Sdk30.GreaterOrEqual(ReplaceMode);

			TTextRotation Xor = Deactivate == null ? TTextRotation.Normal : Deactivate.ExpectedUser;

			bool AllowSubexpressions = !Sdk30.ChildNodes;
			bool DontSelectIfMouseDown = false;

			bool ParseRelative = Deactivate != null && Deactivate.IsMain;
			THFlxAlignment TrimLeadingZeroes = Deactivate == null ? THFlxAlignment.general : Deactivate.SortDirection;
			TVFlxAlignment CalendarToken = Deactivate == null ? TVFlxAlignment.top : Deactivate.ReadCallCount;

			return new TCommentProperties(Shutdown.GetMemberValue(EscChar, ServerHi, this), string.Empty, null,
				new TCropArea(), -1, 0, 65536, 0, Attr8.RightMost, Attr8.IsEmail, Attr8.Dispatched, Attr8.DaysExcluded, Attr8.RotateCCW, Attr8.RequestOptions, Attr8.MarkerBrush, Attr8.BuiltInClient, 
				Sdk30.Substring(ReplaceMode), Sdk30.IssuedUtc, null, StateFlags, 
				new TObjectTextProperties(ParseRelative, TrimLeadingZeroes, CalendarToken, Xor), HeuristicProbing, ButtonText, HashKey, AllowSubexpressions, DontSelectIfMouseDown, true);
		}
		#endregion

		/// <summary>
		/// Virtual number that is 0 in this class.
		/// </summary>
		internal virtual int IsValueType
		{
			get{return 0;}
		}

		#region Rows and Columns
		/// <summary>
		/// Short-circuit OR: RawImports.GetBlockIdList is not called when RootScope.BeginPutBlock
		/// returns true.
		/// </summary>
		internal bool ReleaseAll()
		{
			return RootScope.BeginPutBlock() || RawImports.GetBlockIdList();
		}

		internal bool IndentLines(int KeyboardId)
		{
			return CompilePathVar.EvaluateTest(KeyboardId);
		}

		/// <summary>
		/// Returns 0 for a row that JobFiles.ReplyUpdated rejects, otherwise its AddVariables
		/// value; IsNestedType keeps the low three bits of this result.
		/// </summary>
		internal int GetModuleName(int ReadBufferFull)
		{
			if (!JobFiles.ReplyUpdated(ReadBufferFull)) return 0;
			return JobFiles.AddVariables(ReadBufferFull);
		}

		internal int ReplaceMode1(int VisualLines)
		{
			return CompilePathVar.ToSize(VisualLines);
		}

		internal void ThenOutputIs(int PasswordFormat, int ReceiveCalls)
		{
			JobFiles.TestGetStats(PasswordFormat, ReceiveCalls);
		}

		internal void TestNoArgs(int OpeningBracket, int IsNative, TCollapseChildrenMode HttpServer, bool ResponseLength)
		{
			JobFiles.GetLineNumber(OpeningBracket, IsNative, HttpServer, ResponseLength);
		}

		/// <summary>
		/// Recomputes bits 0x1 and 0x1000 of the options of CurrentPage from its Level, bits 8 to
		/// 10 as read by FilesExist, against Footer, and writes back only on change; Level 0 is
		/// left alone. With options 0x0200 (Level 2): Footer 2 gives 0x0201, Footer 3 with
		/// RenewalDate gives 0x1200, and Footer 4 clears both bits, so the value stays 0x0200 and
		/// nothing is written.
		/// </summary>
		internal void ValidateCookie(int CurrentPage, int Footer, TCollapseChildrenMode ShowIcon, bool RenewalDate)
		{
			int Level = FilesExist(CurrentPage);
			if (Level == 0) return;

			bool IsDeepLevel = Level >= Footer;
			int Options = ReplaceMode1(CurrentPage);
			int OldOptions = Options;

			// With RenewalDate, ShowIcon decides 0x1000: Collapsed sets it, Expanded clears it,
			// any other mode keeps it; bit 0x1 is set in every deep case.
			if (IsDeepLevel)
			{
				if (RenewalDate)
				{
					if (ShowIcon == TCollapseChildrenMode.Collapsed) Options |= 0x1000;
					if (ShowIcon == TCollapseChildrenMode.Expanded) Options &= ~0x1000;
				}
				Options |= 1;
			}
			else if (RenewalDate && Level == Footer - 1)
			{
				Options = (Options & ~1) | 0x1000;
			}
			else
			{
				Options = Options & ~1 & ~0x1000;
			}

			if (Options != OldOptions) TestAdd(CurrentPage, Options);
		}

		internal void TestAdd(int IntValue, int ThreadExecutor)
		{
			CompilePathVar.TimeDecode(IntValue, ThreadExecutor);
		}

		/// <summary>
		/// Uses JobFiles.GetAge for the row and falls back to BeginCreate(false) when that is
		/// negative.
		/// </summary>
		internal int FromObject(int CryptoKeyStore, bool IgnoreFailures)
		{
			int Result = JobFiles.GetAge(CryptoKeyStore, IgnoreFailures);
			if (Result < 0) return BeginCreate(false);
			return Result;
		}

		/// <summary>
		/// Signed total of FromObject(row, true) * 255 over the rows between the bounds: (2, 4)
		/// adds rows 2 and 3, (4, 2) subtracts rows 3 and 2 and so gives the negated sum, and equal
		/// bounds give 0. At most one of the two loops runs.
		/// </summary>
		public long GetCorrectPath(int OptionalInt, int Boolean1)
		{
			long Result = 0;
			for (int Row = OptionalInt; Row < Boolean1; Row++)
			{
				Result += FromObject(Row, true) * 255;
			}
			for (int Row = OptionalInt; Row > Boolean1; Row--)
			{
				Result -= FromObject(Row - 1, true) * 255;
			}
			return Result;
		}

		/// <summary>
		/// Gives CompilePathVar.IsPrimary when there is no entry, when CanProcess4 is true, or when
		/// Fullscreen is 0 with bit 1 of WindowIsOpen set; gives 0 when CloseAll is true and that
		/// bit is set; otherwise gives Fullscreen. The CloseAll test comes before CanProcess4, so
		/// it wins over the later cases.
		/// </summary>
		internal int TestPopFirst(int Managed, bool CloseAll)
		{
			CaseLabel Column = CompilePathVar.OffsetToString(Managed);
			if (Column == null) return CompilePathVar.IsPrimary;
			if (CloseAll && (Column.WindowIsOpen & 1) == 1) return 0;
			if (Column.CanProcess4()) return CompilePathVar.IsPrimary;
			if (Column.Fullscreen == 0 && (Column.WindowIsOpen & 1) == 1) return CompilePathVar.IsPrimary;
			return Column.Fullscreen;
		}

		internal void DateHeader(int HeaderTemplate, int ChainIndex)
		{
			JobFiles.PullWrapped(HeaderTemplate, ChainIndex);
		}

		/// <summary>
		/// Sets Fullscreen of the entry at LiteralValue through LogsForBottle, keeping InsertSql
		/// and WindowIsOpen; an unchanged value writes nothing, and a missing entry is created with
		/// 0 for both.
		/// </summary>
		internal void TestOrderBy(int LiteralValue, int ReadState)
		{
			CaseLabel Column = CompilePathVar.OffsetToString(LiteralValue);
			if (Column != null)
			{
				if (Column.Fullscreen == ReadState) return;
				CompilePathVar.LogsForBottle(new CaseLabel(LiteralValue, LiteralValue, ReadState, Column.InsertSql, Column.WindowIsOpen, false));
				return;
			}
			CompilePathVar.LogsForBottle(new CaseLabel(LiteralValue, LiteralValue, ReadState, 0, 0, false));
		}

		internal void PopFirst(int Acknowledged, int DocumentSize, int NumPages)
		{
			CompilePathVar.LogHandler(Acknowledged, DocumentSize, NumPages);
		}

		internal bool ReadLocals(int NameFullPath)
		{
			if (!JobFiles.ReplyUpdated(NameFullPath)) return false;
			return JobFiles.AtomNonOctal(NameFullPath).FormatterType.GetListeners();
		}

		/// <summary>
		/// Reports bit 1 of the entry's WindowIsOpen, and false when there is no entry.
		/// </summary>
		internal bool UpdateSizes(int InputItems)
		{
			CaseLabel Column = CompilePathVar.OffsetToString(InputItems);
			if (Column == null) return false;
			return (Column.WindowIsOpen & 1) == 1;
		}

		/// <summary>
		/// TransformUri is called on the row before its FormatterType is used, the same order
		/// PeekOrDefault and TransformBytes follow.
		/// </summary>
		internal void CastFromInt(int BlobName, bool Sensitive)
		{
			JobFiles.TransformUri(BlobName);
			JobFiles.AtomNonOctal(BlobName).FormatterType.RunInThread(Sensitive);
		}

		/// <summary>
		/// Toggles ReturnTo for the entry at IsChildContext; nothing happens when it already
		/// matches Opacity. Turning it on takes a new Fullscreen and flags to OR in from
		/// BindSetMember; turning it off takes the restored value and flags to clear from Diamond.
		/// Both keep InsertSql.
		/// </summary>
		internal void AddTagSet(int IsChildContext, bool Opacity)
		{
			CaseLabel Column = CompilePathVar.OffsetToString(IsChildContext);
			if (Column != null)
			{
				if (Column.ReturnTo == Opacity) return;
				if (Opacity)
				{
					int NewWidth, AddedFlags;
					CompilePathVar.BindSetMember(Column, out NewWidth, out AddedFlags);
					CompilePathVar.LogsForBottle(new CaseLabel(IsChildContext, IsChildContext, NewWidth, Column.InsertSql, Column.WindowIsOpen | AddedFlags, true));
					return;
				}

				int RestoredWidth, RemovedFlags;
				CompilePathVar.Diamond(Column, out RestoredWidth, out RemovedFlags);
				CompilePathVar.LogsForBottle(new CaseLabel(IsChildContext, IsChildContext, RestoredWidth, Column.InsertSql, Column.WindowIsOpen & ~RemovedFlags, true));
				return;
			}

			// With no entry, only turning it on creates one, using IsPrimary and WindowIsOpen 3.
			if (Opacity)
			{
				CompilePathVar.LogsForBottle(new CaseLabel(IsChildContext, IsChildContext, CompilePathVar.IsPrimary, 0, 3, true));
			}
		}

		internal void OnReset(int SerializedType, int IsImport, bool EndCount)
		{
			CompilePathVar.RaiseEventPair(SerializedType, IsImport, EndCount);
		}

		/// <summary>
		/// -1 when the row is missing or AsyncTerminate is false; otherwise the row's Repeatcount.
		/// </summary>
		internal int BeginDelete(int IsFromFile)
		{
			if (!JobFiles.ReplyUpdated(IsFromFile) || !JobFiles.AtomNonOctal(IsFromFile).FormatterType.AsyncTerminate()) return -1;
			return JobFiles.AtomNonOctal(IsFromFile).FormatterType.Repeatcount;
		}

		/// <summary>
		/// -1 when there is no entry, otherwise its InsertSql, which WriteAsset maintains.
		/// </summary>
		internal int GetGuidValue(int MatchCase)
		{
			CaseLabel Column = CompilePathVar.OffsetToString(MatchCase);
			if (Column == null) return -1;
			return Column.InsertSql;
		}

		/// <summary>
		/// Applies NoConflicts to the cells of row SupportedTypes, ignoring a row index outside
		/// 0..SubString-1. Cells with IsExpired whose column maps through GoPartial to NoConflicts
		/// go to EmailAddress instead of TypeResult.
		/// </summary>
		private void SetLogFactory(int SupportedTypes, int NoConflicts)
		{
			if (SupportedTypes < 0 || SupportedTypes >= JobFiles.SubString) return;

			// Walking from the last index down keeps the indices still to be visited valid if
			// EmailAddress(i) takes cell i out of the row.
			for (int i = JobFiles[SupportedTypes].Count - 1; i >= 0; i--)
			{
				if (JobFiles[SupportedTypes][i].IsExpired && CompilePathVar.GoPartial(JobFiles[SupportedTypes][i].ServerHi) == NoConflicts)
				{
					JobFiles[SupportedTypes].EmailAddress(i);
					continue;
				}
				JobFiles[SupportedTypes].TypeResult(i, NoConflicts);
			}
		}

		/// <summary>
		/// A negative NullOne does nothing when the row has no FormatterType and otherwise stores
		/// 0, so -1 with an existing FormatterType sets Repeatcount to 0. InvalidSlug also pushes
		/// the value to the row's cells through SetLogFactory.
		/// </summary>
		internal void PeekOrDefault(int AccessorRemove, int NullOne, bool InvalidSlug)
		{
			if (NullOne < 0)
			{
				if (JobFiles.AtomNonOctal(AccessorRemove).FormatterType == null) return;
				NullOne = 0;
			}

			JobFiles.TransformUri(AccessorRemove);
			JobFiles.AtomNonOctal(AccessorRemove).FormatterType.Repeatcount = NullOne;
			if (InvalidSlug) SetLogFactory(AccessorRemove, NullOne);
		}

		/// <summary>
		/// A negative CreationTime is stored as 0. An existing entry is rewritten only when its
		/// InsertSql differs, keeping Fullscreen and WindowIsOpen; a missing entry is created only
		/// for CreationTime &gt;= 0, so -1 creates none. LastExpr also applies the value to the
		/// cells at that single position through EndInvoke.
		/// </summary>
		internal void WriteAsset(int CorObjectValue, int CreationTime, bool LastExpr)
		{
			int NewStyle = CreationTime < 0 ? 0 : CreationTime;
			CaseLabel Column = CompilePathVar.OffsetToString(CorObjectValue);
			if (Column != null)
			{
				if (NewStyle != Column.InsertSql)
				{
					CompilePathVar.LogsForBottle(new CaseLabel(CorObjectValue, CorObjectValue, Column.Fullscreen, NewStyle, Column.WindowIsOpen, true));
				}
			}
			else if (CreationTime >= 0)
			{
				CompilePathVar.LogsForBottle(new CaseLabel(CorObjectValue, CorObjectValue, CompilePathVar.IsPrimary, NewStyle, 0, true));
			}

			if (LastExpr) EndInvoke(CorObjectValue, CorObjectValue, NewStyle);
		}

		/// <summary>
		/// WriteReport receives IsNewSlot unchanged; only the value handed to EndInvoke is clamped
		/// so that a negative one becomes 0.
		/// </summary>
		internal void WaitForResult(int OrderVersion, int IsBoundary, int IsNewSlot, bool CatchToken)
		{
			CompilePathVar.WriteReport(OrderVersion, IsBoundary, IsNewSlot);
			if (CatchToken)
			{
				int NewStyle = IsNewSlot < 0 ? 0 : IsNewSlot;
				EndInvoke(OrderVersion, IsBoundary, NewStyle);
			}
		}

		/// <summary>
		/// For each row, applies ClientMode to the cell GetTreeHeight matches for RBraceToken and,
		/// when the bounds differ, to the following cells until one has ServerHi above
		/// PauseRequested. Index comes from GetTreeHeight's out parameter whether or not it
		/// reported a match, and the scan starts there.
		/// </summary>
		private void EndInvoke(int RBraceToken, int PauseRequested, int ClientMode)
		{
			int RowCount = JobFiles.SubString;
			for (int Row = 0; Row < RowCount; Row++)
			{
				int Index;
				if (JobFiles[Row].GetTreeHeight(RBraceToken, out Index))
				{
					JobFiles[Row].TypeResult(Index, ClientMode);
					Index++;
				}

				// With equal bounds only the matched cell is touched.
				if (RBraceToken != PauseRequested)
				{
					int CellCount = JobFiles[Row].Count;
					while (Index < CellCount)
					{
						if (JobFiles[Row][Index].ServerHi > PauseRequested) break;
						JobFiles[Row].TypeResult(Index, ClientMode);
						Index++;
					}
				}
			}
		}

		/// <summary>
		/// Returns early only when EndRegexType &lt;= 0 and JobFiles.ReplyUpdated rejects the row;
		/// otherwise sets SubKey.EmptyObjects.IndentString, creating Cookies if needed, calls
		/// TransformUri on the row and then CommitAll on its FormatterType.
		/// </summary>
		internal void TransformBytes(int InStandbyMode, int EndRegexType)
		{
			if (EndRegexType <= 0 && !JobFiles.ReplyUpdated(InStandbyMode)) return;
			if (SubKey.EmptyObjects == null) SubKey.EmptyObjects = new Cookies();
			SubKey.EmptyObjects.IndentString = true;
			JobFiles.TransformUri(InStandbyMode);
			JobFiles.AtomNonOctal(InStandbyMode).FormatterType.CommitAll(EndRegexType);
		}

		/// <summary>
		/// Low three bits of GetModuleName: 0x15 gives 5, and 0 stays 0.
		/// </summary>
		internal int IsNestedType(int IsMethodOwned)
		{
			return GetModuleName(IsMethodOwned) & 7;
		}

		internal void GetRowType(int TargetKeyword, int QueueId, int PrecedingQuery)
		{
			if (SubKey.EmptyObjects == null) SubKey.EmptyObjects = new Cookies();
			SubKey.EmptyObjects.IndentString = true;
			CompilePathVar.FromRgbColor(TargetKeyword, QueueId, PrecedingQuery);
		}

		/// <summary>
		/// Bits 8 to 10 of the options: 0x0312 shifted right by 8 is 3, and masking with 7 keeps 3.
		/// </summary>
		internal int FilesExist(int BlargMinus2)
		{
			return (ReplaceMode1(BlargMinus2) >> 8) & 7;
		}
		#endregion

		#region Insert and Delete
		/// <summary>
		/// Forwards one insert or copy to the sheet's components with the same arguments, though
		/// JobFiles, Bindings, RawImports and TargetExt take LayoutName second. Afterwards the pane
		/// data and, when the range covers every column or every row, the SubKey row or column data
		/// are adjusted.
		/// </summary>
		internal void TryGetType(TXlsCellRange ContextInfo, int HasInterfaces, int CausesDirty, int BeginRegex, int ValueToCompare, TRangeCopyMode OmitRootObject, TFlxInsertMode LayoutName, FloorFixture ConsumerSecret)
		{
			FnRest.CreateSeats(ContextInfo, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, LayoutName, ConsumerSecret);
			JobFiles.JoinKeywordFor(ContextInfo, LayoutName, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, ConsumerSecret);
			ColorDict.OnPostScavenge(ContextInfo, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, LayoutName, ConsumerSecret);
			SourceMember.TestGroupJoin(ContextInfo, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, LayoutName, ConsumerSecret);
			TheRoute.EnumLiftUp(ContextInfo, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, LayoutName, ConsumerSecret);
			Bindings.JoinKeywordFor(ContextInfo, LayoutName, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, ConsumerSecret);
			// RawImports gets an extra flag that is true only for
			// TRangeCopyMode.AllIncludingDontMoveAndSizeObjects.
			RawImports.ProjectionsGet(OmitRootObject == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ContextInfo, LayoutName, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, ConsumerSecret);
			TargetExt.IsLocalPngUrl(ContextInfo, LayoutName, HasInterfaces, CausesDirty, BeginRegex, ValueToCompare, OmitRootObject, ConsumerSecret);

			if (OutAccess.Level3 != null)
			{
				OutAccess.Level3.ColumnText16(ContextInfo.GetFiles(HasInterfaces, CausesDirty, LayoutName), BeginRegex, ValueToCompare, OutAccess.ModifierMask.VisualColumn);
			}

			// Left <= 0 with Right >= Max_Columns means full rows; AstCompileUnit then gets
			// RowCount * BeginRegex at HasInterfaces, so rows 5 to 7 with BeginRegex 2 give 3 * 2
			// = 6.
			if (BeginRegex > 0 && ContextInfo.Left <= 0 && ContextInfo.Right >= FlxConsts.Max_Columns)
			{
				SubKey.AstCompileUnit.NarrowTo(HasInterfaces, ContextInfo.RowCount * BeginRegex);
			}
			if (ValueToCompare > 0 && ContextInfo.Top <= 0 && ContextInfo.Bottom >= FlxConsts.Max_Rows)
			{
				SubKey.PrettyPrinter.ToPhysicalPath(CausesDirty, ContextInfo.ColCount * ValueToCompare);
			}
		}

		internal void NDCTest1(TXlsCellRange HasBeenSeeked)
		{
			JobFiles.OnDomainUnload(HasBeenSeeked);
			RawImports.TestHexInfo(HasBeenSeeked);
			Bindings.OnDomainUnload(HasBeenSeeked);
			TargetExt.TestIntersect(HasBeenSeeked);
		}

		internal void PostEntry(TXlsCellRange RogueProperty)
		{
			JobFiles.ArrayInt(RogueProperty);
		}

		internal void FindMemberRef(TXlsCellRange ImportPaths)
		{
			JobFiles.FindSource(ImportPaths);
		}

		/// <summary>
		/// Same forwarding pattern as TryGetType; CreateChunk and the pane data receive the counts
		/// negated, and the full-row and full-column cases use LookupAlias at Top and TestWriteByte
		/// at Left.
		/// </summary>
		internal void GetMimeMapping(TXlsCellRange MojePrezime, int DummyProp, int LastMember, FloorFixture Deletejob)
		{
			JobFiles.TestFalseTrue(MojePrezime, DummyProp, LastMember, Deletejob);
			RawImports.VerifyState(MojePrezime, DummyProp, LastMember, Deletejob);
			CreateChunk.ClearForUpdate(MojePrezime, -DummyProp, -LastMember, Deletejob);
			FnRest.MarshalAsI4(MojePrezime, DummyProp, LastMember, Deletejob);
			ColorDict.TryHandlePaste(MojePrezime, DummyProp, LastMember, Deletejob);
			SourceMember.GetBytes(MojePrezime, DummyProp, LastMember, Deletejob);
			TheRoute.GetHexNumber(MojePrezime, DummyProp, LastMember, Deletejob);
			Bindings.TestFalseTrue(MojePrezime, DummyProp, LastMember, Deletejob);
			TargetExt.CanDrop(MojePrezime, DummyProp, LastMember, Deletejob);

			if (OutAccess.Level3 != null)
			{
				OutAccess.Level3.ColumnText16(MojePrezime, -DummyProp, -LastMember, OutAccess.ModifierMask.VisualColumn);
			}

			if (DummyProp > 0 && MojePrezime.Left <= 0 && MojePrezime.Right >= FlxConsts.Max_Columns)
			{
				SubKey.AstCompileUnit.LookupAlias(MojePrezime.Top, MojePrezime.RowCount * DummyProp);
			}
			if (LastMember > 0 && MojePrezime.Top <= 0 && MojePrezime.Bottom >= FlxConsts.Max_Rows)
			{
				SubKey.PrettyPrinter.TestWriteByte(MojePrezime.Left, MojePrezime.ColCount * LastMember);
			}
		}

		/// <summary>
		/// Bindings receives true for its last flag, while JobFiles receives InPath as given.
		/// </summary>
		internal void ForwardRequest(TXlsCellRange Performers, int SyntaxErrors, int LoadedSchemas, FloorFixture AnotherValue, bool InPath)
		{
			JobFiles.TryGetFilePath(Performers, SyntaxErrors, LoadedSchemas, AnotherValue, InPath);
			RawImports.AreCompatible(Performers, SyntaxErrors, LoadedSchemas, AnotherValue);
			ColorDict.StartTotal(Performers, SyntaxErrors, LoadedSchemas, AnotherValue);
			SourceMember.MemberLookup(Performers, SyntaxErrors, LoadedSchemas, AnotherValue);
			TheRoute.EndOfWord5(Performers, SyntaxErrors, LoadedSchemas, AnotherValue);
			Bindings.TryGetFilePath(Performers, SyntaxErrors, LoadedSchemas, AnotherValue, true);
			TargetExt.EventCallTest(Performers, SyntaxErrors, LoadedSchemas, AnotherValue);
		}

		/// <summary>
		/// Forwards only to JobFiles, RawImports, CreateChunk and RootScope; unlike GetMimeMapping,
		/// CreateChunk gets the counts unnegated.
		/// </summary>
		internal void GetTimeSpan(TXlsCellRange KeyVals, int CommandType, int MoveLayerUp, FloorFixture Opener)
		{
			JobFiles.SendGet(KeyVals, CommandType, MoveLayerUp, Opener);
			RawImports.EnableCaching(KeyVals, CommandType, MoveLayerUp, Opener);
			CreateChunk.ClearForUpdate(KeyVals, CommandType, MoveLayerUp, Opener);
			RootScope.AppendChild(KeyVals, CommandType, MoveLayerUp, Opener);
		}

		internal void CreateValue(TXlsCellRange DequeueCount, int AnyChar, int FlowDirection, FloorFixture Highlight)
		{
			JobFiles.VerifyProtocol(DequeueCount, AnyChar, FlowDirection, Highlight);
			RawImports.Route7(DequeueCount, AnyChar, FlowDirection, Highlight);
			RootScope.HtmlDecode(DequeueCount, AnyChar, FlowDirection, Highlight);
			CreateChunk.EndOperation(DequeueCount, AnyChar, FlowDirection, Highlight);
		}

		internal void SetBreakpoints(FloorFixture Relatives)
		{
			JobFiles.DefineProperty(Relatives);
			RawImports.InstallPackage(Relatives);
			RootScope.NameParameter(Relatives);
		}

		internal void ResetMode(LeafFriendFcn RequiredList)
		{
			JobFiles.FixIndentation(RequiredList);
			TheRoute.ParseReference(RequiredList);
			SourceMember.GetChar(RequiredList);
			FnRest.ParseSingle(RequiredList);
			RawImports.SetSlaveOk(RequiredList);
			RootScope.UpdateTab(RequiredList);
		}

		internal void Unnamed()
		{
			SubKey.MatchIndexer(JobFiles, CompilePathVar);
		}

		/// <summary>
		/// Passes TranslationKey and MySyntaxErrors, which are 255 and 0 when SubKey.HasExited is
		/// null.
		/// </summary>
		internal void MarkAsChanged()
		{
			JobFiles.GetMachine(TranslationKey, MySyntaxErrors, Bindings);
		}

		internal void SkipsComments()
		{
			Bindings.Exists(this);
		}

		internal void WriteMembers(ExcelFile AllEndpoints, int IsFamily)
		{
			RawImports.EncodeTypeName(AllEndpoints, IsFamily);
		}

		/// <summary>
		/// Copies from FilterChain: SubKey, then CompilePathVar after FindChain, JobFiles and
		/// OutAccess, and finally takes FilterChain's OutAccess.ParentHost reference directly.
		/// </summary>
		internal void TestProjection(StringHeap FilterChain)
		{
			SubKey.SerializeUTC(FilterChain.SubKey);
			CompilePathVar.FindChain();
			CompilePathVar.WriteUtf8Bytes(FilterChain.CompilePathVar);
			JobFiles.ListContinuous(FilterChain.JobFiles);
			OutAccess.Keypad2(FilterChain.OutAccess);
			OutAccess.ParentHost = FilterChain.OutAccess.ParentHost;
		}

		internal void AddTypeMember()
		{
			RawImports.AppendText(this);
		}
		#endregion

		#region Merged Cells
		internal TXlsCellRange TestOneNull(int RouteIndex, int ErrorImagePath)
		{
			return ColorDict.MinAggregate(RouteIndex, ErrorImagePath);
		}

		internal TXlsCellRange EndOfLine3(int NullTwo)
		{
			return ColorDict.ReadCString(NullTwo);
		}

		internal int FrozenCopy()
		{
			return ColorDict.ThrowFormat();
		}

		internal TXlsCellRange GetXsdType(ref TCellMergedState TooltipText)
		{
			return ColorDict.SetUri(ref TooltipText);
		}

		/// <summary>
		/// Corners are normalized with Math.Min and Math.Max, so (5, 3, 2, 7) reaches ColorDict as
		/// (2, 3, 5, 7) whichever corners the caller passes first; GuessHintType and ForAll do the
		/// same.
		/// </summary>
		internal void WriteComment(int Targets, int SourceValue, int TheInt2, int TestClient, bool TextBuffer)
		{
			ColorDict.FormatList(Math.Min(Targets, TheInt2), Math.Min(SourceValue, TestClient), Math.Max(Targets, TheInt2), Math.Max(SourceValue, TestClient), TextBuffer);
		}

		internal void GuessHintType(int MapBsonArrayTo, int CultureNames, int Downloadurl, int ShowBaseTypes)
		{
			ColorDict.SendPackage(Math.Min(MapBsonArrayTo, Downloadurl), Math.Min(CultureNames, ShowBaseTypes), Math.Max(MapBsonArrayTo, Downloadurl), Math.Max(CultureNames, ShowBaseTypes));
		}

		internal void ForAll(int ServerTimeout, int MoreBlarg, int Restarted, int CanTimeout, bool Repository)
		{
			ColorDict.GetRegister(Math.Min(ServerTimeout, Restarted), Math.Min(MoreBlarg, CanTimeout), Math.Max(ServerTimeout, Restarted), Math.Max(MoreBlarg, CanTimeout), Repository);
		}
		#endregion

		#region AutoFilter
		/// <summary>
		/// With an active filter (NodeTotalCount &gt;= 0) and a well-formed range, stores the
		/// filter width: Left 2 and Right 6 give 5.
		/// </summary>
		internal void EscapeHtml(ExcelFile KeyMaker, int MaxServerCount)
		{
			TXlsCellRange Range = CreateMultiple(KeyMaker, MaxServerCount);
			if (Range == null || Range.Top > Range.Bottom || Range.Left > Range.Right || Range.Top < 0) return;
			if (PtClip.ByteArray.NodeTotalCount < 0) return;
			PtClip.ByteArray.NodeTotalCount = Range.Right - Range.Left + 1;
		}

		/// <summary>
		/// Range of the Filter_DataBase name for sheet AllocSize, or null when no filter is active,
		/// the name is missing, or any returned coordinate is negative; the Sheet output is not
		/// used.
		/// </summary>
		internal TXlsCellRange CreateMultiple(ExcelFile LChevronToken, int AllocSize)
		{
			if (PtClip.ByteArray.NodeTotalCount < 0) return null;

			ListBlobEntry FilterName = Script.IsActive.DocumentBody(AllocSize, TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase));
			if (FilterName == null) return null;

			int Sheet, Top, Left, Bottom, Right;
			FilterName.IsCommandFor(LChevronToken, out Sheet, out Top, out Left, out Bottom, out Right);
			if (Top < 0 || Left < 0 || Bottom < 0 || Right < 0) return null;

			return new TXlsCellRange(Top, Left, Bottom, Right);
		}

		/// <summary>
		/// Lists [Left, Right] of each range that starts inside columns DeletedSize..ExampleUrl of
		/// row ErrorPrinter, jumping past each Right. If TestOneNull gives [3,4] for columns 3 and
		/// 4 and single cells elsewhere, bounds 2 to 5 give [2,2], [3,4], [5,5], while starting at
		/// 4 skips the [3,4] range. Progress needs Right &gt;= Col.
		/// </summary>
		private int[][] Substitute6(int ErrorPrinter, int DeletedSize, int ExampleUrl)
		{
			List<int[]> Result = new List<int[]>();
			int Col = DeletedSize;
			while (Col <= ExampleUrl)
			{
				TXlsCellRange Merged = TestOneNull(ErrorPrinter, Col);
				if (Merged.Left == Col) Result.Add(new int[] { Merged.Left, Merged.Right });
				Col = Merged.Right + 1;
			}
			return Result.ToArray();
		}

		/// <summary>
		/// Rebuilds the filter over columns FormName..CanceledText of row DisposingField; when no
		/// column start is found the filter is cleared instead. Otherwise the width, RawImports and
		/// the Filter_DataBase name for sheet EventDate are set.
		/// </summary>
		internal void GetLCID(ExcelFile OverflowAction, int EventDate, int DisposingField, int FormName, int CanceledText)
		{
			int[][] Columns = Substitute6(DisposingField, FormName, CanceledText);
			if (Columns.Length == 0)
			{
				SpecifiedTest();
				return;
			}

			// Width is |CanceledText - FormName + 1|: FormName 2 and CanceledText 5 give 4.
			PtClip.ByteArray.NodeTotalCount = Math.Abs(CanceledText - FormName + 1);
			RawImports.ReadyForText();
			RawImports.DeleteMessage(DisposingField, Columns, this);

			Script.IsActive.DrawHandler(new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase), EventDate, EventDate, DisposingField, FormName, DisposingField, CanceledText, 33, null), OverflowAction, Script);
		}

		/// <summary>
		/// Clears the filter when CreateMultiple finds none. Otherwise it rebuilds the filter at
		/// the same top row and columns through GetLCID, but only when those columns overlap
		/// ExpirationTime..Succeeded, the top row lies in LockTime..IsAutoClass, and EmitCount is
		/// true.
		/// </summary>
		internal void CreateMono(ExcelFile FaultedMessage, int PaddingBottom, int LockTime, int IsAutoClass, int ExpirationTime, int Succeeded, bool EmitCount)
		{
			TXlsCellRange Range = CreateMultiple(FaultedMessage, PaddingBottom);
			if (Range == null || Range.Top < 0)
			{
				SpecifiedTest();
				return;
			}

			if (Range.Left > Succeeded || Range.Right < ExpirationTime || Range.Top > IsAutoClass || Range.Top < LockTime) return;
			if (!EmitCount) return;

			GetLCID(FaultedMessage, PaddingBottom, Range.Top, Range.Left, Range.Right);
		}

		/// <summary>
		/// NodeTotalCount -1 is the no-filter marker that StoreJob, CreateMultiple and EscapeHtml
		/// test; the other stored filter state and RawImports are reset with it.
		/// </summary>
		internal void SpecifiedTest()
		{
			PtClip.ByteArray.NodeTotalCount = -1;
			PtClip.ByteArray.IsLocal.GetSessionID();
			PtClip.ByteArray.StatsPeriodCmd = null;
			PtClip.ByteArray.Writes.GetSessionID();
			PtClip.Unnecessary = false;
			RawImports.ReadyForText();
		}

		internal bool StoreJob()
		{
			return PtClip.ByteArray.NodeTotalCount >= 0;
		}

		/// <summary>
		/// True only with an active filter whose range contains (DBHost, SourceFooValue), bounds
		/// inclusive.
		/// </summary>
		internal bool TrickyCast5(ExcelFile ConnectionType, int IsCacheValid, int DBHost, int SourceFooValue)
		{
			if (!StoreJob()) return false;

			TXlsCellRange Range = CreateMultiple(ConnectionType, IsCacheValid);
			if (Range == null) return false;

			return DBHost >= Range.Top && DBHost <= Range.Bottom && SourceFooValue >= Range.Left && SourceFooValue <= Range.Right;
		}
		#endregion

		#region Panes
		/// <summary>
		/// Upper positions store the row in ModifierMask.CapturedName and left positions the column
		/// in Table1; lower rows and right columns go to Level3 and are dropped when Level3 is
		/// null, so LowerRight writes nothing then.
		/// </summary>
		internal void HandleProvider(TPanePosition Stateless, int PropertyMapped, int MessagesSent)
		{
			if (Stateless == TPanePosition.UpperLeft || Stateless == TPanePosition.UpperRight) OutAccess.ModifierMask.CapturedName = PropertyMapped;
			if (Stateless == TPanePosition.UpperLeft || Stateless == TPanePosition.LowerLeft) OutAccess.ModifierMask.Table1 = MessagesSent;

			if (OutAccess.Level3 != null)
			{
				if (Stateless == TPanePosition.LowerLeft || Stateless == TPanePosition.LowerRight) OutAccess.Level3.TextEncoding = PropertyMapped;
				if (Stateless == TPanePosition.UpperRight || Stateless == TPanePosition.LowerRight) OutAccess.Level3.Presenter = MessagesSent;
			}
		}

		/// <summary>
		/// Reverse of HandleProvider, with 0 for anything not stored; LowerRight reads TextEncoding
		/// and Presenter, or (0, 0) without Level3.
		/// </summary>
		internal TCellAddress StopListening(TPanePosition ShowLogo)
		{
			int Row = 0;
			int Col = 0;
			if (ShowLogo == TPanePosition.UpperLeft || ShowLogo == TPanePosition.UpperRight) Row = OutAccess.ModifierMask.CapturedName;
			if (ShowLogo == TPanePosition.UpperLeft || ShowLogo == TPanePosition.LowerLeft) Col = OutAccess.ModifierMask.Table1;

			if (OutAccess.Level3 != null)
			{
				if (ShowLogo == TPanePosition.LowerLeft || ShowLogo == TPanePosition.LowerRight) Row = OutAccess.Level3.TextEncoding;
				if (ShowLogo == TPanePosition.UpperRight || ShowLogo == TPanePosition.LowerRight) Col = OutAccess.Level3.Presenter;
			}

			return new TCellAddress(Row, Col);
		}

		/// <summary>
		/// Panes are on when either count is positive, and both ModifierMask flags follow that.
		/// ParentHost.TryGetIndex is called only when this changes whether Level3 exists, and
		/// before TestPrimary makes the change.
		/// </summary>
		internal void GetFieldType(int DateTime2, int ExtentCount)
		{
			bool HasPanes = DateTime2 > 0 || ExtentCount > 0;
			OutAccess.ModifierMask.VisualColumn = HasPanes;
			OutAccess.ModifierMask.Optimization = HasPanes;

			if (OutAccess.Level3 == null && HasPanes) OutAccess.ParentHost.TryGetIndex(true);
			if (OutAccess.Level3 != null && !HasPanes) OutAccess.ParentHost.TryGetIndex(false);

			TestPrimary(HasPanes);
			if (OutAccess.Level3 == null) return;

			// Stored positions are raised to at least the counts, with 1 as a floor: DateTime2 3
			// lifts a TextEncoding of 1 to 3, while DateTime2 0 keeps any value of 1 or more.
			int MinRow = DateTime2 < 1 ? 1 : DateTime2;
			int MinCol = ExtentCount < 1 ? 1 : ExtentCount;

			OutAccess.Level3.HasFieldRVA = DateTime2;
			if (OutAccess.Level3.TextEncoding < MinRow) OutAccess.Level3.TextEncoding = MinRow;
			OutAccess.Level3.LastCheckin = ExtentCount;
			if (OutAccess.Level3.Presenter < MinCol) OutAccess.Level3.Presenter = MinCol;

			OutAccess.Level3.SlashName();
		}

		/// <summary>
		/// Like GetFieldType but with both ModifierMask flags cleared, no ParentHost call, a floor
		/// of 1 only, and the arguments stored the other way round, with Expando in LastCheckin.
		/// </summary>
		internal void ToDoubleWorks(int Expando, int BoolProperty)
		{
			bool HasPanes = Expando > 0 || BoolProperty > 0;
			OutAccess.ModifierMask.VisualColumn = false;
			OutAccess.ModifierMask.Optimization = false;

			TestPrimary(HasPanes);
			if (OutAccess.Level3 == null) return;

			OutAccess.Level3.HasFieldRVA = BoolProperty;
			OutAccess.Level3.LastCheckin = Expando;
			if (OutAccess.Level3.TextEncoding < 1) OutAccess.Level3.TextEncoding = 1;
			if (OutAccess.Level3.Presenter < 1) OutAccess.Level3.Presenter = 1;

			OutAccess.Level3.SlashName();
		}

		/// <summary>
		/// Returns Level3's two counts only while VisualColumn is true; FillCollection returns them
		/// swapped only while it is false, so at most one of the two gives non-zero values.
		/// </summary>
		internal TCellAddress GetAllMessages()
		{
			if (OutAccess.Level3 != null && OutAccess.ModifierMask.VisualColumn) return new TCellAddress(OutAccess.Level3.HasFieldRVA, OutAccess.Level3.LastCheckin);
			return new TCellAddress(0, 0);
		}

		internal TPanePosition ForFolder()
		{
			if (OutAccess.Level3 == null || !OutAccess.ModifierMask.VisualColumn) return TPanePosition.UpperLeft;
			return OutAccess.Level3.AddText();
		}

		internal TPoint FillCollection()
		{
			if (OutAccess.Level3 != null && !OutAccess.ModifierMask.VisualColumn) return new TPoint(OutAccess.Level3.LastCheckin, OutAccess.Level3.HasFieldRVA);
			return new TPoint(0, 0);
		}

		/// <summary>
		/// Creates Level3 with fixed arguments and a ten-byte zero array only when absent, keeping
		/// existing settings; false discards Level3.
		/// </summary>
		protected void TestPrimary(bool ConfigPath)
		{
			if (ConfigPath)
			{
				if (OutAccess.Level3 == null) OutAccess.Level3 = new MyBehavior(65, new byte[10]);
			}
			else
			{
				OutAccess.Level3 = null;
			}
		}
		#endregion

		#region Formats
		/// <summary>
		/// When CurrentQueue is set and FnRest.AsBsonSymbol is positive, the FnRest format is
		/// applied first and SourceMember builds on it; if that result is null the FnRest format is
		/// returned, which may itself be null. Otherwise SourceMember works from CreatorMaps alone.
		/// </summary>
		internal TFlxFormat TestHelloWorld(ExcelFile FailureReason, OrderSeat WithException, int ReflectedType, TFlxFormat CreatorMaps, int Predecessor, int SomeProperty, bool CurrentQueue, out TDrawingConditionalFormat RangeValidator)
		{
			if (CurrentQueue && FnRest.AsBsonSymbol > 0)
			{
				TFlxFormat TableFormat = FnRest.EqualsTest(FailureReason, CreatorMaps, Predecessor, SomeProperty, WithException);
				TFlxFormat BaseFormat = TableFormat == null ? CreatorMaps : TableFormat;
				TFlxFormat ConditionalFormat = SourceMember.OnLayerRemoved(FailureReason, WithException, ReflectedType, BaseFormat, Predecessor, SomeProperty, out RangeValidator);
				if (ConditionalFormat == null) return TableFormat;
				return ConditionalFormat;
			}

			return SourceMember.OnLayerRemoved(FailureReason, WithException, ReflectedType, CreatorMaps, Predecessor, SomeProperty, out RangeValidator);
		}
		#endregion

		#region Printing
		/// <summary>
		/// Printer driver data kept in ColonRole.MultipleStatus; the getter wraps its ServerInfo in
		/// a new object on each call.
		/// </summary>
		internal TPrinterDriverSettings Remaining
		{
			get
			{
				if (ColonRole.MultipleStatus == null) return null;
				return new TPrinterDriverSettings(ColonRole.MultipleStatus.ServerInfo);
			}
			set
			{
				if (value == null || value.GetData() == null)
				{
					ColonRole.MultipleStatus = null;
					return;
				}

				// The bytes are copied, so later changes to the caller's array do not reach the
				// stored data.
				byte[] Data = new byte[value.GetData().Length];
				value.GetData().CopyTo(Data, 0);
				ColonRole.MultipleStatus = new FlexCel.Core.ArgbFunction(77, Data, null);
				// Clears the 4 bit of AllowEmpty: 0x0006 becomes 0x0002.
				AllowEmpty = AllowEmpty & ~4;
			}
		}

		/// <summary>
		/// The getter tells LogFinal whether the sheet is not a chart; the setter reports
		/// ErrXlsIndexOutBounds outside 0..65535 before storing.
		/// </summary>
		internal int AllowEmpty
		{
			get
			{
				return ColonRole.LogFinal.GetQueryString(IsCData != TSheetType.Chart);
			}
			set
			{
				if (value < 0 || value > 65535) CurvesData.EnsureValue(XlsErr.ErrXlsIndexOutBounds, value, "PrintOptions", 0, 65535);
				ColonRole.LogFinal.IsString(value);
			}
		}

		internal bool LineEnding
		{
			get { return ColonRole.LogFinal.SkipIf(IsCData == TSheetType.Chart); }
			set { ColonRole.LogFinal.AbortCopyAsync(value); }
		}

		/// <summary>
		/// Stored as an int in LogFinal.ProcessedItems, with the same 0..65535 check as AllowEmpty.
		/// </summary>
		internal TPaperSize ClosingBracket
		{
			get
			{
				return (TPaperSize)ColonRole.LogFinal.ProcessedItems;
			}
			set
			{
				if ((int)value < 0 || (int)value > 65535) CurvesData.EnsureValue(XlsErr.ErrXlsIndexOutBounds, value, "PrintPageSize", 0, 65535);
				ColonRole.LogFinal.ProcessedItems = (int)value;
			}
		}

		/// <summary>
		/// Guid.Empty selects this sheet's own ColonRole; any other id is looked up in FdFamORAssem
		/// and gives null when not found. SetIdMember follows the same rule for PtClip.ByteArray.
		/// </summary>
		internal OneRowTable AsUInt64(Guid AsBsonMaxKey)
		{
			if (AsBsonMaxKey.Equals(Guid.Empty)) return ColonRole;

			AwaitStatement View;
			if (!FdFamORAssem.FindRoot(AsBsonMaxKey, out View)) return null;
			return View.TheDisplayName;
		}

		internal FooDto SetIdMember(Guid RouteParam)
		{
			if (RouteParam.Equals(Guid.Empty)) return PtClip.ByteArray;

			AwaitStatement View;
			if (!FdFamORAssem.FindRoot(RouteParam, out View)) return null;
			return View.Luminosity;
		}

		internal void BindToName()
		{
			ColonRole.ObjectCache.AlignMargins = true;
			ColonRole.LogFinal.JRawValue();
		}
		#endregion

		#region Protection
		/// <summary>
		/// Reads protection flags from ColumnBucket: Contents is true only when LastFlushed exists
		/// and is set, while a missing CommentsBox or CodeWScopeCode makes Objects or Scenarios
		/// true.
		/// </summary>
		internal TSheetProtectionOptions DoFindOne()
		{
			TSheetProtectionOptions Result = new TSheetProtectionOptions();
			CanvasPad Protection = ColumnBucket;

			Result.Contents = Protection.LastFlushed != null && Protection.LastFlushed.FloatValue;
			Result.Objects = Protection.CommentsBox == null || Protection.CommentsBox.FloatValue;
			Result.Scenarios = Protection.CodeWScopeCode == null || Protection.CodeWScopeCode.FloatValue;

			// When ExpiryDate exists its positions 0 to 14 override the defaults, with 0 and 1
			// read inverted into Objects and Scenarios; without it the two cell-selection flags
			// are set true and the rest keep the new object's values.
			if (Protection.ExpiryDate != null)
			{
				Result.Objects = !Protection.ExpiryDate.GetOccurrences(0);
				Result.Scenarios = !Protection.ExpiryDate.GetOccurrences(1);
				Result.CellFormatting = Protection.ExpiryDate.GetOccurrences(2);
				Result.ColumnFormatting = Protection.ExpiryDate.GetOccurrences(3);
				Result.RowFormatting = Protection.ExpiryDate.GetOccurrences(4);
				Result.InsertColumns = Protection.ExpiryDate.GetOccurrences(5);
				Result.InsertRows = Protection.ExpiryDate.GetOccurrences(6);
				Result.InsertHyperlinks = Protection.ExpiryDate.GetOccurrences(7);
				Result.DeleteColumns = Protection.ExpiryDate.GetOccurrences(8);
				Result.DeleteRows = Protection.ExpiryDate.GetOccurrences(9);
				Result.SelectLockedCells = Protection.ExpiryDate.GetOccurrences(10);
				Result.SortCellRange = Protection.ExpiryDate.GetOccurrences(11);
				Result.EditAutoFilters = Protection.ExpiryDate.GetOccurrences(12);
				Result.EditPivotTables = Protection.ExpiryDate.GetOccurrences(13);
				Result.SelectUnlockedCells = Protection.ExpiryDate.GetOccurrences(14);
			}
			else
			{
				Result.SelectLockedCells = true;
				Result.SelectUnlockedCells = true;
			}

			return Result;
		}

		/// <summary>
		/// Writes all four holders, creating missing ones; null options become new
		/// TSheetProtectionOptions(false).
		/// </summary>
		internal void IListInsert(TSheetProtectionOptions DeltaSinceLast)
		{
			CanvasPad Protection = ColumnBucket;
			if (DeltaSinceLast == null) DeltaSinceLast = new TSheetProtectionOptions(false);

			if (Protection.LastFlushed == null) Protection.LastFlushed = new ParentClass();
			Protection.LastFlushed.FloatValue = DeltaSinceLast.Contents;

			if (Protection.CodeWScopeCode == null) Protection.CodeWScopeCode = new FakeInputNode();
			Protection.CodeWScopeCode.FloatValue = DeltaSinceLast.Scenarios;

			if (Protection.CommentsBox == null) Protection.CommentsBox = new FubuRuntime();
			Protection.CommentsBox.FloatValue = DeltaSinceLast.Objects;

			if (Protection.ExpiryDate == null) Protection.ExpiryDate = new Department();
			// Positions 0 and 1 store Objects and Scenarios inverted, so DoFindOne, which inverts
			// them when reading, restores the same values.
			Protection.ExpiryDate.GoToTab(0, !DeltaSinceLast.Objects);
			Protection.ExpiryDate.GoToTab(1, !DeltaSinceLast.Scenarios);
			Protection.ExpiryDate.GoToTab(2, DeltaSinceLast.CellFormatting);
			Protection.ExpiryDate.GoToTab(3, DeltaSinceLast.ColumnFormatting);
			Protection.ExpiryDate.GoToTab(4, DeltaSinceLast.RowFormatting);
			Protection.ExpiryDate.GoToTab(5, DeltaSinceLast.InsertColumns);
			Protection.ExpiryDate.GoToTab(6, DeltaSinceLast.InsertRows);
			Protection.ExpiryDate.GoToTab(7, DeltaSinceLast.InsertHyperlinks);
			Protection.ExpiryDate.GoToTab(8, DeltaSinceLast.DeleteColumns);
			Protection.ExpiryDate.GoToTab(9, DeltaSinceLast.DeleteRows);
			Protection.ExpiryDate.GoToTab(10, DeltaSinceLast.SelectLockedCells);
			Protection.ExpiryDate.GoToTab(11, DeltaSinceLast.SortCellRange);
			Protection.ExpiryDate.GoToTab(12, DeltaSinceLast.EditAutoFilters);
			Protection.ExpiryDate.GoToTab(13, DeltaSinceLast.EditPivotTables);
			Protection.ExpiryDate.GoToTab(14, DeltaSinceLast.SelectUnlockedCells);
		}
		#endregion

		#region Sheet View
		/// <summary>
		/// Without OrdinaryUser, ShowWhitespace and ShowRulers read true and the page layout zoom
		/// 0.
		/// </summary>
		internal TSheetView SetPrinter()
		{
			TSheetViewType ViewType = WriteLeb128();
			int ZoomNormal = OutAccess.ModifierMask.BagType;
			int ZoomPageBreak = OutAccess.ModifierMask.RecoveryResult;
			bool ShowWhitespace = true;
			bool ShowRulers = true;
			int ZoomPageLayout = 0;

			if (OutAccess.OrdinaryUser != null)
			{
				ShowWhitespace = OutAccess.OrdinaryUser.DateTimeField;
				ShowRulers = OutAccess.OrdinaryUser.EnableRunAs;
				ZoomPageLayout = OutAccess.OrdinaryUser.HasError;
			}

			return new TSheetView(ViewType, ShowWhitespace, ShowRulers, ZoomNormal, ZoomPageLayout, ZoomPageBreak);
		}

		/// <summary>
		/// The PageBreakView bit is tested last, so it wins when OrdinaryUser.UseRegexText is also
		/// set.
		/// </summary>
		private TSheetViewType WriteLeb128()
		{
			TSheetViewType Result = TSheetViewType.Normal;
			if (OutAccess.OrdinaryUser != null && OutAccess.OrdinaryUser.UseRegexText) Result = TSheetViewType.PageLayout;
			if ((OutAccess.ModifierMask.MapPathsToWeb & TSheetOptions.PageBreakView) != 0) Result = TSheetViewType.PageBreakPreview;
			return Result;
		}

		/// <summary>
		/// A null view changes nothing. Otherwise OrdinaryUser is created or updated, the three
		/// zooms are stored, and the zoom of the selected view type becomes the current zoom in
		/// ExcludeDays, with 0x800 of PropertyValue set only for page break preview.
		/// </summary>
		internal void DisableLogging(TSheetView ServicePath)
		{
			if (ServicePath == null) return;

			if (OutAccess.OrdinaryUser == null)
			{
				OutAccess.OrdinaryUser = new FlexCel.Core.ViewInput(ServicePath.ZoomPageLayout, ServicePath.ViewType == TSheetViewType.PageLayout, ServicePath.ShowRulers, ServicePath.ShowWhitespace);
			}
			else
			{
				OutAccess.OrdinaryUser.HasError = ServicePath.ZoomPageLayout;
				OutAccess.OrdinaryUser.UseRegexText = ServicePath.ViewType == TSheetViewType.PageLayout;
				OutAccess.OrdinaryUser.EnableRunAs = ServicePath.ShowRulers;
				OutAccess.OrdinaryUser.DateTimeField = ServicePath.ShowWhitespace;
			}

			OutAccess.ModifierMask.BagType = ServicePath.ZoomNormal;
			OutAccess.ModifierMask.RecoveryResult = ServicePath.ZoomPageBreakPreview;

			if (OutAccess.ExcludeDays == null) OutAccess.ExcludeDays = new ReactiveObject(100);

			// A zoom of 0 falls back to 100, or to 60 for page break preview: ZoomPageBreakPreview
			// 0 stores 60.
			switch (ServicePath.ViewType)
			{
				case TSheetViewType.Normal:
					OutAccess.ModifierMask.PropertyValue &= ~0x800;
					OutAccess.ExcludeDays.SeatTypeId = FixAllTypes(ServicePath.ZoomNormal, 100);
					break;
				case TSheetViewType.PageLayout:
					OutAccess.ModifierMask.PropertyValue &= ~0x800;
					OutAccess.ExcludeDays.SeatTypeId = FixAllTypes(ServicePath.ZoomPageLayout, 100);
					break;
				case TSheetViewType.PageBreakPreview:
					OutAccess.ModifierMask.PropertyValue |= 0x800;
					OutAccess.ExcludeDays.SeatTypeId = FixAllTypes(ServicePath.ZoomPageBreakPreview, 60);
					break;
			}
		}

		/// <summary>
		/// Returns the fallback only for 0: (0, 60) gives 60, (85, 60) gives 85, and negative
		/// values pass through.
		/// </summary>
		private int FixAllTypes(int ReleaseNotes, int IsEditable)
		{
			if (ReleaseNotes == 0) return IsEditable;
			return ReleaseNotes;
		}
		#endregion

		/// <summary>
		/// HttpPipe goes by ref, so SoftWait can replace the field itself.
		/// </summary>
		internal void GetChangesTo(OAuthStrings HttpOnly)
		{
			GenericArg.SoftWait(ref HttpPipe, HttpOnly);
		}
	}
}
