/*
 * Takes decoded pieces of a workbook stream and stores each one in the object model. The inputs
 * are raw byte arrays or already-parsed record objects. Most methods either assign a property or
 * forward the record through RunCommandRaw. The destination is the current sheet object
 * (SchemaSet), the workbook-level object (RpAssociations), the record reader (LineVar) or
 * ResourceXslt. Per-context state sits in CorrelationId: while its EventStore is set by
 * GetFieldsImpl, many setters write into that object instead of the sheet, until GetCtorArgs
 * clears it. WrapException and ConvertEntity save and restore SchemaSet, Superposition and
 * CorrelationId on two stacks, so a nested sheet can be handled and the outer one resumed.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class EnumConstant
	{
		/// <summary>
		/// Holds the SchemaSet values that WrapException replaced; ConvertEntity pops them back, so
		/// the two calls must be balanced.
		/// </summary>
		private readonly Stack<MetadataSystem> ConfigNoSystem = new Stack<MetadataSystem>();
		/// <summary>
		/// Holds the CorrelationId state that was active before each WrapException, pushed and
		/// popped in step with ConfigNoSystem.
		/// </summary>
		private readonly Stack<NodeOutput> NeedsIndent = new Stack<NodeOutput>();

		/// <summary>
		/// The object that most records are written into; WrapException can replace it with another
		/// one, including null.
		/// </summary>
		[Borrower]
		private MetadataSystem SchemaSet;

		/// <summary>
		/// Receives bound objects in TypeSupported, InlineInto and Logout; after a context switch
		/// it is reset to the new SchemaSet's FrameworkPath, or null.
		/// </summary>
		[Borrower]
		private AuthorityFake Superposition;

		[Borrower]
		private readonly ServiceAdded RpAssociations;

		[Borrower]
		private readonly SharpenEffect LineVar;

		[Borrower]
		internal NodeSeq ResourceXslt;

		/// <summary>
		/// Context state shared across calls: EventStore redirects setters, Project and Rollovers
		/// track the current image, AllRequired is created lazily, and Declare, NoCheckpoints and
		/// DataCapture gate later calls.
		/// </summary>
		private NodeOutput CorrelationId;

		/// <summary>
		/// Stores the five collaborators and starts with an empty CorrelationId, so no EventStore
		/// redirection is active at first.
		/// </summary>
		public EnumConstant(MetadataSystem Placement, AuthorityFake HasArglist, ServiceAdded ImageName, SharpenEffect HttpOnly, NodeSeq OnSerialized)
		{
			SchemaSet = Placement;
			Superposition = HasArglist;
			RpAssociations = ImageName;
			LineVar = HttpOnly;
			ResourceXslt = OnSerialized;

			CorrelationId = default(NodeOutput);
		}

		public void GetAllGroups(LeafArray Detector)
		{
			// The last argument is true only when the current sheet's Geolocation is
			// TSheetType.Chart; ImContext receives the same kind of call in GetILOffset.
			SchemaSet.HexFloat.AddManager(LineVar, SchemaSet.MethodDecl, Detector, SchemaSet.Geolocation == TSheetType.Chart);
		}

		internal void SwitchMode4(Byte[] IsLarge)
		{
			// When an EventStore is active, the decoded header text goes to that object's
			// DelegateTypes; otherwise it goes to the sheet's BlockComment. Many setters below
			// follow this same two-way pattern.
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.OldGossip.SetAllHeaders(CharConstant.RegisterVar(IsLarge));
				return;
			}
			SchemaSet.BlockComment.OldGossip.SetAllHeaders(CharConstant.RegisterVar(IsLarge));
		}

		/// <summary>
		/// Same routing as SwitchMode4, but the decoded value is passed to SetAllFooters instead of
		/// SetAllHeaders.
		/// </summary>
		internal void CreateTopic(Byte[] InternalTcpIp)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.OldGossip.SetAllFooters(CharConstant.RegisterVar(InternalTcpIp));
				return;
			}
			SchemaSet.BlockComment.OldGossip.SetAllFooters(CharConstant.RegisterVar(InternalTcpIp));
		}

		internal void GetFullName(Byte[] BufferState)
		{
			// AreSame decodes the bytes into a header/footer value and picks the target sheet; a
			// null sheet means the record is dropped with nothing changed.
			BlobType.AreSame(BufferState, SchemaSet, out THeaderAndFooter Header, out MvxFileStore Sheet);

			if (Sheet == null) return;

			// The eight settings are copied one by one, so any field not listed here keeps its
			// previous value on the target sheet.
			Sheet.OldGossip.EvenHeader = Header.EvenHeader;
			Sheet.OldGossip.EvenFooter = Header.EvenFooter;
			Sheet.OldGossip.FirstHeader = Header.FirstHeader;
			Sheet.OldGossip.FirstFooter = Header.FirstFooter;
			Sheet.OldGossip.DiffEvenPages = Header.DiffEvenPages;
			Sheet.OldGossip.DiffFirstPage = Header.DiffFirstPage;
			Sheet.OldGossip.AlignMargins = Header.AlignMargins;
			Sheet.OldGossip.ScaleWithDoc = Header.ScaleWithDoc;
		}

		internal void ValidateMinute(AndChainFilter PropertyFunc)
		{
			// The workbook handed on is RpAssociations.PaddingTop; LayersChanged builds it the
			// same way for the CanSplit collection.
			ExcelFile Xls = RpAssociations == null ? null : RpAssociations.PaddingTop;
			RpAssociations.ChangeSets.MakeLevelsAuto(Xls, LineVar, PropertyFunc, false);
		}

		internal void ApplyInputType()
		{
			RpAssociations.ArrowToken = true;
		}

		internal void TypeSupported(ViewProcessor MarkerType, InsertsEntity TimeoutDefault)
		{
			Superposition.BindToHeaders(new FlexCel.Core.ModelValidator(MarkerType.DefTag, MarkerType.StartX, TimeoutDefault), MarkerType.ResolvedEvents, LineVar.Utf8NoPreamble);
		}

		internal void GetMessages(ViewProcessor SomeCoolValue, OpcodeCast MenuCategory)
		{
			Superposition.InitCompleted(MenuCategory, SomeCoolValue, LineVar.Utf8NoPreamble);
		}

		/// <summary>
		/// Makes HttpForbidden the current Project, which MockMethod, AssertAreEqual, TryReduce and
		/// TestFalse later require.
		/// </summary>
		internal void GetRight(ViewProcessor CanGet, MvxImage HttpForbidden)
		{
			CorrelationId.Project = HttpForbidden;
			CorrelationId.TheRequest = CanGet.ResolvedEvents;

			// If the image has an id and Rollovers already holds an entry for that id, the stored
			// Microseconds are applied to the image again.
			if (HttpForbidden.MaybeClrType(out ulong Id) && CorrelationId.Rollovers.GetCref(Id, out AjaxExtensions Existing))
			{
				HttpForbidden.LastIndexOf(Existing.Microseconds, HttpForbidden.ScopeList, LineVar.ScheduledAt);
			}

			// For these three record codes only, DetectOperator(false) is called on the reader
			// before the image is bound.
			switch (LineVar.SyncDown.LastExtent)
			{
				case 33:
				case 545:
				case 566:
					LineVar.DetectOperator(false);
					break;
			}

			// Binds the image last, after its id lookup and the reader adjustment above.
			TypeSupported(CanGet, HttpForbidden);
		}

		/// <summary>
		/// Needs a Project set earlier by GetRight; without one, or without an id for it,
		/// ErrExcelInvalid is reported.
		/// </summary>
		internal void MockMethod(ViewProcessor HasFields, Byte[] CatchType)
		{
			if (CorrelationId.Project == null) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			if (!CorrelationId.Project.MaybeClrType(out ulong RemovedResource)) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			// Builds an entry keyed by the Project's id from the raw bytes, with 10 and a value
			// read from the bytes at offset 8. Registering it in Rollovers lets a later GetRight
			// with the same id apply the entry's Microseconds again.
			AjaxExtensions DtdParser = new AjaxExtensions(LineVar.ResetUser, RemovedResource, CatchType, 10, BehaviorNode.RenameArea(CatchType, 8), SchemaSet.MethodDecl.IfNoneMatch);
			CorrelationId.Rollovers.DetectNetFx(DtdParser);
			CorrelationId.Project.LastIndexOf(DtdParser.Microseconds, HasFields.ResolvedEvents, LineVar.ScheduledAt);
		}

		internal void GetILOffset(ResponseStatus Issuer)
		{
			SchemaSet.ImContext.AddManager(LineVar, SchemaSet.MethodDecl, Issuer, SchemaSet.Geolocation == TSheetType.Chart);
		}

		internal void LayersChanged(TBarChartBase ShowTitleBar)
		{
			ExcelFile Xls = RpAssociations == null ? null : RpAssociations.PaddingTop;
			RpAssociations.CanSplit.MakeLevelsAuto(Xls, LineVar, ShowTitleBar, false);
		}

		internal void RawUrl(ViewProcessor Member3, MethodCore BodyHandler)
		{
			// Binds with a start column of 0, unlike TypeSupported, which passes StartX.
			SchemaSet.OnCommitted.AreCompatible(new FlexCel.Core.ModelValidator(Member3.DefTag, 0, BodyHandler), Member3.ResolvedEvents);
		}

		internal void LoadModules(MixFixture FormKey)
		{
			SchemaSet.InvocableOnly = FormKey;
		}

		internal void ObjectEvents(ByteCode NestedStruct)
		{
			LineVar.ScrollMode.HasIdentifier(NestedStruct);
		}

		/// <summary>
		/// This method and the plain setters that follow each hand their argument to one fixed
		/// member of RpAssociations or SchemaSet, with no checks of their own.
		/// </summary>
		internal void ToInts(RangeVariable NullObject)
		{
			RpAssociations.RequestID.WrapXml(NullObject);
		}

		internal void ScheduleExpire(WCount CityType)
		{
			RpAssociations.AlphaOnly = CityType;
		}

		internal void GetText(WCount ThreadStack)
		{
			SchemaSet.SignedExpiry = ThreadStack;
		}

		internal void EndAbortCopy(IdMap4 ToolBar)
		{
			RpAssociations.AllVersions = ToolBar;
		}

		internal void GetPixel(SpecificDomain IsValidCss)
		{
			SchemaSet.Inaccessible = IsValidCss;
		}

		internal void AssertAreEqual(SqliteDialect MapValue)
		{
			if (CorrelationId.Project == null) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			CorrelationId.Project.FindBy = MapValue;
		}

		internal void TryReduce(ViewProcessor AdjustLocation, IndexEventArgs NamespaceToken)
		{
			if (CorrelationId.Project == null) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			CorrelationId.Project.GetFileInfo(NamespaceToken.AddOnce());
		}

		/// <summary>
		/// Placed picks the destination: IsOverridable.ByValueDict while it is set, Transition
		/// otherwise.
		/// </summary>
		internal void AddToEnd(FlexCel.Core.SensorData FirstRun)
		{
			if (RpAssociations.Placed)
			{
				RpAssociations.IsOverridable.ByValueDict.RunCommandRaw(FirstRun);
			}
			else
			{
				RpAssociations.Transition.RunCommandRaw(FirstRun);
			}
		}

		/// <summary>
		/// Sets Placed before forwarding, so this record and every AddToEnd call up to the next
		/// SetCulture go to ByValueDict.
		/// </summary>
		internal void SaveTaskAsync(Ruleset Sub2ProperName)
		{
			RpAssociations.Placed = true;
			AddToEnd(Sub2ProperName);
		}

		/// <summary>
		/// Forwards first and clears Placed afterwards, so this record still follows the current
		/// Placed state.
		/// </summary>
		internal void SetCulture(LeafBArray FavoriteSiteId)
		{
			AddToEnd(FavoriteSiteId);
			RpAssociations.Placed = false;
		}

		internal void StaticCall(BsonDouble MarkerBrush)
		{
			RpAssociations.AsBsonDateTime.IsDefaultValue(MarkerBrush);
		}

		internal void GetFloat(IntersectNode VirtualMember)
		{
			ResourceXslt.DirectoryName.Add(VirtualMember);
		}

		internal void VerifyToken(NulloResponse AsToken)
		{
			ResourceXslt.Barrier = AsToken.EndCol;
			ResourceXslt.ArrayElements = AsToken.MdStatic;
		}

		internal void RequestPurge(MixFunction IsVerbatim)
		{
			RpAssociations.TypeReferences = IsVerbatim;
		}

		internal void AddDefine(HardEncoder TimeDelta)
		{
			RpAssociations.Bodytype.RunCommandRaw(TimeDelta);
		}

		internal void GetSqlName(TXlsxValueAxis FauxHomePath)
		{
			RpAssociations.PreviousPage.RunCommandRaw(FauxHomePath);
		}

		internal void SaveToDisk(SparkleDelay WhatsNearby)
		{
			RpAssociations.PreviousPage.RunCommandRaw(WhatsNearby);
		}

		internal void CommitAsync(AFnImpl CultureName)
		{
			RpAssociations.PreviousPage.RunCommandRaw(CultureName);
		}

		internal void GetPoints3(EpochManager ServerHi)
		{
			RpAssociations.TrackingCommit.RunCommandRaw(ServerHi);
		}

		internal void AddLeaseAction(ChangePassword IsWarning)
		{
			RpAssociations.InReceive.TestOkTrue(IsWarning);
		}

		internal void GetResolver(TChartRefCache ModuleType)
		{
			RpAssociations.SendQueue = ModuleType;
		}

		/// <summary>
		/// Three-way choice. A WhereQualifier sheet stores the value in LocalSettings. Otherwise,
		/// when the reader's TestToArray is true, the raw record goes to OfflineAccess through
		/// BuildSpec. In every other case it becomes MethodDecl.SendQueue.
		/// </summary>
		internal void AddEvents(TChartRefCache CopyFrom)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.LocalSettings = CopyFrom;
				return;
			}
			if (LineVar.TestToArray())
			{
				BuildSpec(CopyFrom);
				return;
			}
			SchemaSet.MethodDecl.SendQueue = CopyFrom;
		}

		/// <summary>
		/// Fallback store used by several methods when the sheet is not a WhereQualifier or the
		/// record has no dedicated target.
		/// </summary>
		internal void BuildSpec(FlexCel.Core.SensorData GreaterThan)
		{
			SchemaSet.OfflineAccess.RunCommandRaw(GreaterThan);
		}

		internal void DoBulkInsert(PortSetting RequestDate)
		{
			RpAssociations.Importer = RequestDate;
		}

		/// <summary>
		/// TestMerge, CountRead, TwoTags and CallFunction share one shape: a WhereQualifier sheet
		/// keeps the value in a dedicated member, and any other sheet sends it to BuildSpec.
		/// </summary>
		internal void TestMerge(PortSetting Durable)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.AdtTokenHeader = Durable;
				return;
			}
			BuildSpec(Durable);
		}

		internal void CountRead(TriggerType KindName)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.CallSetter = KindName;
				return;
			}
			BuildSpec(KindName);
		}

		internal void DeleteLayer(SearchSym RedirectTo)
		{
			RpAssociations.ThisVariable.RunCommandRaw(RedirectTo);
		}

		internal void BuildRoute(StagedTask SaveAs)
		{
			RpAssociations.ThisVariable.CreateExpando(SaveAs);
		}

		/// <summary>
		/// Runs only after GetEventRecord or AppendChange has created AllRequired; otherwise
		/// nothing happens.
		/// </summary>
		internal void StringCompare()
		{
			if (CorrelationId.AllRequired != null) CorrelationId.AllRequired.AnalyzeSymbol(RpAssociations.InReceive, RpAssociations.Bodytype);
		}

		internal void InlineInto(ViewProcessor DefaultRadius2, PersonList PressAnyKey)
		{
			// CommitDecision.ViewName is passed by ref, so the conversion may update that shared
			// static field for later calls.
			TableBehaviors ConstructionPaintedPart1 = LineVar.ScrollMode.RemoveConsole(FlexCel.Core.InPlaceControl.InsertAll(PressAnyKey.TestMapUInt64(SchemaSet.FrameworkPath, ref CommitDecision.ViewName)), null);
			Superposition.BindToHeaders(new FlexCel.Core.ModelValidator(DefaultRadius2.DefTag, DefaultRadius2.StartX, ConstructionPaintedPart1), DefaultRadius2.ResolvedEvents, LineVar.Utf8NoPreamble);
		}

		internal void Logout(ViewProcessor ResetPalette, OddballService Counter4)
		{
			// Same binding as InlineInto, but the table is built with EnsureCapacity and the
			// reader's ReminderText instead of RemoveConsole and null.
			TableBehaviors ConstructionPaintedPart1 = LineVar.ScrollMode.EnsureCapacity(Counter4.TestMapUInt64(SchemaSet.FrameworkPath, ref CommitDecision.ViewName), LineVar.ReminderText);
			Superposition.BindToHeaders(new FlexCel.Core.ModelValidator(ResetPalette.DefTag, ResetPalette.StartX, ConstructionPaintedPart1), ResetPalette.ResolvedEvents, LineVar.Utf8NoPreamble);
		}

		internal void ToLineRange(ViewProcessor LoadedScripts, PintaCanvas IsDisposed)
		{
			// Nothing is recorded while the reader's Utf8NoPreamble is non-null; the same value is
			// passed to the binding calls above.
			if (LineVar.Utf8NoPreamble != null) return;
			SchemaSet.FrameworkPath.GetNextLarger(LoadedScripts.ResolvedEvents, IsDisposed);
		}

		internal void OnAdded(InvalidFilter2 PrepareRecord)
		{
			RpAssociations.WarningsCount.RunCommandRaw(PrepareRecord);
		}

		internal void OnDeleted(DomRegion RunningSince)
		{
			RpAssociations.WarningsCount.GetMethods(RunningSince);
		}

		internal void OnDeleteLine(ByteArrayClass NativeType)
		{
			NativeType.SendChunk(NativeType, SchemaSet.AddReplica);
		}

		/// <summary>
		/// Creates AllRequired on first use, from SchemaSet.NewBsonInt32 and RpAssociations, and
		/// then feeds the record to it.
		/// </summary>
		internal void GetEventRecord(Magazine NetworkWrites)
		{
			if (CorrelationId.AllRequired == null)
			{
				CorrelationId.AllRequired = new WeeklyCalendar(SchemaSet.NewBsonInt32, RpAssociations);
			}
			CorrelationId.AllRequired.TestLinqWhere(NetworkWrites);
		}

		/// <summary>
		/// Unlike GetEventRecord, this does not create AllRequired; without it, ErrInvalidCF is
		/// reported.
		/// </summary>
		internal void ReplyNotFound(FocusHelper InsertColumns, OtherMap Base64Encoder, DockContainer PrivateSetter, CountDownLatch LocalVariables)
		{
			if (CorrelationId.AllRequired == null) ClientType.NewObjectId(XlsErr.ErrInvalidCF);
			CorrelationId.AllRequired.GetPayload(InsertColumns, Base64Encoder, PrivateSetter, LocalVariables);
		}

		internal void AddVariable(MatchData BoolPrimitiveN, OtherMap LastMessage, DockContainer InfoMessages, CountDownLatch FciEnergy)
		{
			if (CorrelationId.AllRequired == null) ClientType.NewObjectId(XlsErr.ErrInvalidCF);
			CorrelationId.AllRequired.RemoveBuffer2(BoolPrimitiveN, LastMessage, InfoMessages, FciEnergy);
		}

		/// <summary>
		/// Creates AllRequired lazily like GetEventRecord and always passes true as the middle
		/// argument.
		/// </summary>
		internal void AppendChange(TrieNode StrokeColor, CountDownLatch MapFunction)
		{
			if (CorrelationId.AllRequired == null)
			{
				CorrelationId.AllRequired = new WeeklyCalendar(SchemaSet.NewBsonInt32, RpAssociations);
			}
			CorrelationId.AllRequired.TestMinLocal(StrokeColor, true, MapFunction);
		}

		internal void KeyIsValid(CommandHelper IndexBounds)
		{
			SchemaSet.PageWrite.BuildPath(IndexBounds);
		}

		internal void ExtensionTest1(NanoContainer AnotherId)
		{
			// The PageWrite entry to update is the one found by NormalIf2 for a new, default
			// UpdateFlags.
			SchemaSet.PageWrite[SchemaSet.PageWrite.NormalIf2(new UpdateFlags())].TestNotSize(LineVar, AnotherId);
		}

		internal void StartImmortal(OAuthToken HandlesClause)
		{
			// Saving HandlesClause as Declare is what lets CaretOpacity1 attach its data later.
			CorrelationId.Declare = HandlesClause;
			SchemaSet.QueryPath.TestUtf8(HandlesClause);
		}

		internal void AddRows(Byte[] CurLength)
		{
			SchemaSet.HueDelta.CommandLog = ContextImpl.TestOut(CurLength);
		}

		internal void CreateSeats(Byte[] FAILED)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.IsCommitted = PluginFinder.DumpObject(FAILED);
				return;
			}
			SchemaSet.BlockComment.IsCommitted = PluginFinder.DumpObject(FAILED);
		}

		internal void AddConverter(Byte[] CommandNames)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.Transport = PluginFinder.DumpObject(CommandNames);
				return;
			}
			SchemaSet.BlockComment.Transport = PluginFinder.DumpObject(CommandNames);
		}

		internal void UnmapField(Byte[] NullTwo)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.ViewLocation = PluginFinder.DumpObject(NullTwo);
				return;
			}
			SchemaSet.BlockComment.ViewLocation = PluginFinder.DumpObject(NullTwo);
		}

		internal void TestFreeze(Byte[] ExplicitThis)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.Accuracy = PluginFinder.DumpObject(ExplicitThis);
				return;
			}
			SchemaSet.BlockComment.Accuracy = PluginFinder.DumpObject(ExplicitThis);
		}

		internal void EndExists(StartCore AddNewLines)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.RefOutMask = AddNewLines;
				return;
			}
			SchemaSet.BlockComment.RefOutMask = AddNewLines;
		}

		internal void ReplaceMode1(CapturedKind ColorOutHigh)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.InitException = ColorOutHigh;
				return;
			}
			SchemaSet.BlockComment.InitException = ColorOutHigh;
		}

		internal void ExecuteQuery(Byte[] KeepTemp)
		{
			SchemaSet.HueDelta.LetSym = ContextImpl.TestOut(KeepTemp);
		}

		internal void ProcessSend(Byte[] WordWrap)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.CopyId = ContextImpl.TestOut(WordWrap);
				return;
			}
			SchemaSet.BlockComment.CopyId = ContextImpl.TestOut(WordWrap);
		}

		internal void MinCapacity(Byte[] Difference)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.DarkGreen = ContextImpl.TestOut(Difference);
				return;
			}
			SchemaSet.BlockComment.DarkGreen = ContextImpl.TestOut(Difference);
		}

		/// <summary>
		/// When the decoded flags have HttpPath set, Linked and FinishButton on RequestBodyKey are
		/// both turned off; otherwise they are left unchanged.
		/// </summary>
		internal void ParseNew(Byte[] PublicBlobName)
		{
			ModelDto3 XlsExt3 = SimpleJob1.InitVars(PublicBlobName);
			SchemaSet.HueDelta.Ldelema = XlsExt3;
			if (XlsExt3.HttpPath)
			{
				SchemaSet.RequestBodyKey.Linked = false;
				SchemaSet.RequestBodyKey.FinishButton = false;
			}
		}

		/// <summary>
		/// An active EventStore takes the value in AtLineStart instead of the sheet's
		/// TryCast.TokenScope; Test1x0 uses the same pair.
		/// </summary>
		internal void PauseJob(Byte[] TokenAccessKey)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.AtLineStart.Button1 = ChildModel.AwaitResult(TokenAccessKey);
				return;
			}
			SchemaSet.TryCast.TokenScope.Button1 = ChildModel.AwaitResult(TokenAccessKey);
		}

		internal void Test1x0(PolyFillType IsFriend)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.AtLineStart.Labels.RunCommandRaw(IsFriend);
				return;
			}
			SchemaSet.TryCast.TokenScope.Labels.RunCommandRaw(IsFriend);
		}

		internal void OnCodeChanged(BsonTypeMapper TestDatabase)
		{
			// Records flagged BlobStorage go to the object that GetObjectType finds for their
			// AsString; if no object is found, the record is dropped. Every other record goes to
			// NsKey.
			if (TestDatabase.BlobStorage)
			{
				MemberRefTable FunctionIndex = SchemaSet.GetObjectType(TestDatabase.AsString);
				if (FunctionIndex == null) return;
				FunctionIndex.Labels.RunCommandRaw(TestDatabase);
				return;
			}
			SchemaSet.NsKey.RunCommandRaw(TestDatabase);
		}

		internal void CreateStub(Wrapper1 AsBoolean)
		{
			RpAssociations.NewStartDate.SayHello(AsBoolean);
		}

		internal void WriteToCache(QSimAssert ShowAsPopup)
		{
			RpAssociations.NewStartDate.TestSerializer(ShowAsPopup);
		}

		internal void GetTypeInfo(LeafList TextForeground)
		{
			RpAssociations.NewStartDate.XMLBody(TextForeground);
		}

		internal void ToUTCTime(GuidUtil IsLocked)
		{
			RpAssociations.AppsReadonly = IsLocked;
		}

		internal void StartService(OAuthPrincipal RouteType)
		{
			RpAssociations.InnerContext = RouteType;
		}

		internal void GetConnection(HostBuilder HasValues)
		{
			RpAssociations.Authenticated = HasValues;
		}

		internal void HexToBytes(CommentsSample TargetKeyword)
		{
			RpAssociations.LogPos = TargetKeyword;
		}

		internal void FindInContext(WriteHtml ParsedValue)
		{
			RpAssociations.IsFolded = ParsedValue;
		}

		/// <summary>
		/// GetHttpClient runs before the write, and the value overwrites the last slot of Write;
		/// with an empty Write the index would be -1.
		/// </summary>
		internal void GoToFile2(MvxSetupState TextAlignment)
		{
			RpAssociations.GetHttpClient();
			RpAssociations.Write[RpAssociations.Write.Length - 1] = TextAlignment;
		}

		/// <summary>
		/// Same as GoToFile2, but skipped entirely while the reader's TestToArray is true.
		/// </summary>
		internal void ShowToDoCard(MvxSetupState Asserted)
		{
			if (!LineVar.TestToArray())
			{
				RpAssociations.GetHttpClient();
				RpAssociations.Write[RpAssociations.Write.Length - 1] = Asserted;
			}
		}

		internal void FixParent(MemberMapBase PrimaryAddress)
		{
			SchemaSet.LogEnabled.EndEventNumber = PrimaryAddress;
			// PreDelivery is true only when the current sheet is a WhereQualifier.
			PrimaryAddress.PreDelivery = SchemaSet is WhereQualifier;
		}

		internal void EvenMinuteDate(SelectorButton Interceptor)
		{
			SchemaSet.LogEnabled.PercentSign = Interceptor;
		}

		internal void Route4(MefHelper SensorId)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.ColumnWidths.RemoveCalendar(SensorId);
				return;
			}
			SchemaSet.LogEnabled.TypeLevel.RemoveCalendar(SensorId);
		}

		internal void RestoreAsync(ResultPair Optimization)
		{
			SchemaSet.LogEnabled.PasswordKey = Optimization;
		}

		internal void TransformToCss(MdbReader StringA)
		{
			SchemaSet.HueDelta.IconRect = StringA;
		}

		internal void SetArguments(FlexCel.Core.MyTable CurrentKey)
		{
			SchemaSet.PublicKey.ResolveResults.RunCommandRaw(CurrentKey);
		}

		internal void UpdateBehavior(ToolBarImage Deployments)
		{
			RpAssociations.EventSourcing.RunCommandRaw(Deployments);
		}

		internal void ValidateOutput(ClientOptions DelayStatus)
		{
			RpAssociations.EventSourcing.RunCommandRaw(DelayStatus);
		}

		/// <summary>
		/// CreateBranch, CreateHtml and ApplyWrappers store the value on a WhereQualifier sheet and
		/// otherwise send it to SetArguments.
		/// </summary>
		internal void CreateBranch(FloorFixture AutoIndexId)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.Table1 = AutoIndexId;
				return;
			}
			SetArguments(AutoIndexId);
		}

		internal void CreateHtml(AlbumCase LastEvent)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.RegisterSingle = LastEvent;
				return;
			}
			SetArguments(LastEvent);
		}

		internal void ApplyWrappers(SavedOrigin AttendeeCount)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.InvalidUri = AttendeeCount;
				return;
			}
			SetArguments(AttendeeCount);
		}

		/// <summary>
		/// Only the arrival of this record matters: TiltFactor is set without reading the bytes.
		/// GetByte does the same for WhitespaceName.
		/// </summary>
		internal void TestDayOfMonth(Byte[] SomeInt)
		{
			SchemaSet.TiltFactor = true;
		}

		/// <summary>
		/// An active EventStore takes the value in AzureAccess; otherwise it goes to
		/// HueDelta.IsByteArray on the sheet.
		/// </summary>
		internal void GenerateSlug(DatabaseInfo ReadCallCount)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.AzureAccess.StoreTrigger(ReadCallCount);
				return;
			}
			SchemaSet.HueDelta.IsByteArray.StoreTrigger(ReadCallCount);
		}

		internal void SubClassesAre(RequireJs AllEndpoints)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.IoDispatcher.ElementAt(AllEndpoints);
				return;
			}
			SchemaSet.HueDelta.Components.ElementAt(AllEndpoints);
		}

		internal void ErrorMessage2(MyTarget CursorPosition)
		{
			SchemaSet.RequestBodyKey.TestPull(CursorPosition);
		}

		internal void XorOperator(Byte[] DateTimeUtc)
		{
			SchemaSet.RequestBodyKey.MinErrDist = ChildModel.AwaitResult(DateTimeUtc);
		}

		internal void TryFindParent(Byte[] QueueId)
		{
			SchemaSet.RequestBodyKey.ErrorUri = ChildModel.AwaitResult(QueueId);
		}

		internal void UIHasLoaded(InvalidFilter3 TextSnapshot)
		{
			SchemaSet.HueDelta.ShortInlineI = TextSnapshot;
		}

		internal void ValidateState(EnumerateInput IsSprite)
		{
			RpAssociations.IsUserDefined.RunCommandRaw(IsSprite);
		}

		internal void ReadAttribute(FunctionNode SecurePassword)
		{
			RpAssociations.IsUserDefined.RunCommandRaw(SecurePassword);
		}

		internal void CreateVDirApp(SeatAssignment Venues)
		{
			RpAssociations.ShowToDoList.RunCommandRaw(Venues);
		}

		/// <summary>
		/// From here on, every setter that checks EventStore writes into the ResolveOptions read
		/// here, until GetCtorArgs clears it.
		/// </summary>
		internal void GetFieldsImpl(FooRegistry IsWildcard)
		{
			ResolveOptions Options = SchemaSet.InvertedList.ReadFromStream(IsWildcard);
			CorrelationId.EventStore = Options;
		}

		/// <summary>
		/// Ends the redirection that GetFieldsImpl started; the argument is not needed for that.
		/// </summary>
		internal void GetCtorArgs(UserBlendOps NullableDate)
		{
			CorrelationId.EventStore = null;
		}

		/// <summary>
		/// Only a WhereQualifier sheet keeps this value; for any other sheet the record is dropped.
		/// </summary>
		internal void OnKeyUp(Byte[] TableMappings)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.ScopeDelimiter = ChildModel.AwaitResult(TableMappings);
				return;
			}
		}

		internal void TwoTags(ToolBarSlider LoginRequired)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.PInvokes.RunCommandRaw(LoginRequired);
				return;
			}
			BuildSpec(LoginRequired);
		}

		internal void AreNotEqual(FakeLogger IntValues)
		{
			BuildSpec(IntValues);
		}

		internal void MovePointLeft(FindByTask SignReturnTo)
		{
			SchemaSet.SnOmapFromSrc.SomeLocalTime = SignReturnTo;
		}

		internal void DropAllIndexes(FindByTask SystemFlags)
		{
			RpAssociations.IsBsonMaxKey.CompactKey = SystemFlags;
		}

		internal void Subsumes(RestResponse RankCode)
		{
			RpAssociations.IsBsonMaxKey.OptionPages = RankCode;
		}

		/// <summary>
		/// These null checks cover a SchemaSet that WrapException may have set to null.
		/// </summary>
		internal void CanInlineInto(HostName SchedulerType)
		{
			if (SchemaSet == null) return;
			SchemaSet.SnOmapFromSrc.PRIME3 = SchedulerType;
		}

		internal void DoParse(Attendee Combine)
		{
			if (SchemaSet == null) return;
			SchemaSet.SnOmapFromSrc.ServerInstance = Combine;
		}

		internal void RunTestIn(TemplateType MaxSideLength)
		{
			RpAssociations.IsBsonMaxKey.ShowFullPaths = MaxSideLength;
		}

		internal void SetupFixtures(TemplateType IsDebugging)
		{
			if (SchemaSet == null) return;
			SchemaSet.SnOmapFromSrc.ModelChildren = IsDebugging;
		}

		/// <summary>
		/// An ElementAuto is stored directly as HasWarned; any other record goes to Sentinel as raw
		/// data.
		/// </summary>
		internal void AsPost(FlexCel.Core.SensorData KILOMETERS)
		{
			if (KILOMETERS is ElementAuto Element)
			{
				SchemaSet.SnOmapFromSrc.HasWarned = Element;
				return;
			}
			SchemaSet.Sentinel.RunCommandRaw(KILOMETERS);
		}

		internal void CloseSocket(FlexCel.Core.SensorData RequiredList)
		{
			RpAssociations.ExtentCount.RunCommandRaw(RequiredList);
		}

		internal void AddUIElement(TriggerUtils TestMember)
		{
			RpAssociations.IsOverridable.InlineSig = TestMember;
		}

		internal void BytesToHex(CodeMappings RichStatus)
		{
			RpAssociations.IsOverridable.GitVersion = RichStatus;
		}

		internal void GetValue2(CodeMappings NullByteArray)
		{
			SchemaSet.MethodDecl.IsOverridable.GitVersion = NullByteArray;
		}

		internal void SendMsgMessage(JumpType IsInMemberBody)
		{
			RpAssociations.IsOverridable.ActionEnded = IsInMemberBody;
		}

		internal void GetFieldIndex(OptionInfo HasLayoutInfo)
		{
			RpAssociations.IsBsonMaxKey.ForcedBreak = HasLayoutInfo;
		}

		internal void CloseMethod(LeafEnumerate Collation)
		{
			RpAssociations.IsBsonMaxKey.InitIntegrity = Collation;
		}

		/// <summary>
		/// The decoded number is cast to the Parsers enum with no range check, so any decoded value
		/// is accepted.
		/// </summary>
		internal void BuildCtor(Byte[] Endtime)
		{
			RpAssociations.DisableCaches = (Parsers)ChildModel.AwaitResult(Endtime);
		}

		internal void SetOffsets(Byte[] HasOperators)
		{
			RpAssociations.StartWord = ContextImpl.TestOut(HasOperators);
		}

		internal void FromHex(Byte[] ImExplicit)
		{
			RpAssociations.ChunkEndNumber = ContextImpl.TestOut(ImExplicit);
		}

		internal void GetBytesLE(Byte[] LBracketToken)
		{
			RpAssociations.PaddingPattern = ContextImpl.TestOut(LBracketToken);
		}

		/// <summary>
		/// WitRefName holds the negation of the decoded flag.
		/// </summary>
		internal void WithOverrides(Byte[] Fulltrack)
		{
			RpAssociations.WitRefName = !ContextImpl.TestOut(Fulltrack);
		}

		internal void ParseOneGate(WithSym32 VerifyText)
		{
			RpAssociations.CleanList = VerifyText;
		}

		internal void IsEmail(SpaceAlert MaxReadSize)
		{
			RpAssociations.ErrorsField = MaxReadSize;
		}

		internal void SetLastCommand(OpenIdButton ShowError)
		{
			RpAssociations.StepIn = ShowError;
		}

		internal void ReadLineInfo(Byte[] Stateless)
		{
			SchemaSet.MethodDecl.ClientCallback.IsJson = (TSheetCalcMode)ChildModel.AwaitResult(Stateless);
		}

		internal void RemoveBehavior(Byte[] TextLines)
		{
			SchemaSet.MethodDecl.ClientCallback.MotionTimer = ChildModel.AwaitResult(TextLines);
		}

		internal void PassThruList(Byte[] NewMember)
		{
			RpAssociations.BlobMD5 = ContextImpl.TestOut(NewMember);
		}

		internal void TestNear(ReadCacheStats IsConditional)
		{
			RpAssociations.Stacktrace = IsConditional;
		}

		internal void TestEqual(OrderDtoString Beaker)
		{
			SchemaSet.CurLineEnd.RunCommandRaw(Beaker);
		}

		internal void IsAjaxRequest(OrderDtoString Changing)
		{
			RpAssociations.RealInput.RunCommandRaw(Changing);
		}

		internal void TryRemoveRule(Invoice DocType)
		{
			RpAssociations.HorzPadding = DocType;
		}

		internal void FileTouched(FilterItems Listeners)
		{
			RpAssociations.CurveG = Listeners;
		}

		internal void LoadPostData(PInvokeInfo LeftMost)
		{
			RpAssociations.Lifetime.RunCommandRaw(LeftMost);
		}

		internal void HasValidRule(Output3 BaseClassMap)
		{
			RpAssociations.ParsedOperator.RunCommandRaw(BaseClassMap);
		}

		internal void UpdateIndices(ConsoleDriver Workspace)
		{
			RpAssociations.WindowTitle.RunCommandRaw(Workspace);
		}

		internal void LoadDialogRoot(JobDetailImpl DoNewLine)
		{
			RpAssociations.ShowMinButton.RunCommandRaw(DoNewLine);
		}

		internal void ArrayULong(Model10 BlogDate)
		{
			RpAssociations.HasPInvokeInfo.RunCommandRaw(BlogDate);
		}

		internal void ResolveCore(GuyWithService DelaySign)
		{
			RpAssociations.RequestID.BaseSetup(DelaySign);
		}

		internal void ParseThousands(HostStartMode ArgumentTypes)
		{
			RpAssociations.Dispatcher = ArgumentTypes;
		}

		internal void GenerateKey(QiskitDriver SpaRoom2)
		{
			RpAssociations.LiveQueue = SpaRoom2;
		}

		internal void Test1x2x2(MedianData IsRuntime)
		{
			RpAssociations.LoggedInPanel = IsRuntime;
		}

		internal void X86Module(Byte[] AssistantLogo)
		{
			RpAssociations.ClientCallback.ReferencedType = ContextImpl.TestOut(AssistantLogo);
		}

		internal void ShowLocalFile(Byte[] FieldCount)
		{
			RpAssociations.ClientCallback.InvalidHubMode = ContextImpl.TestOut(FieldCount);
		}

		internal void ReadLongString(Byte[] Slider)
		{
			RpAssociations.ClientCallback.UsedBytes = PluginFinder.DumpObject(Slider);
		}

		internal void GetArea(Byte[] NamedProperty)
		{
			RpAssociations.ClientCallback.TableLocks = ContextImpl.TestOut(NamedProperty);
		}

		internal void IsDirty(Byte[] Bipart)
		{
			SchemaSet.HueDelta.Encrypted = ContextImpl.TestOut(Bipart);
		}

		internal void DoXmlEscape(Concrete SystemState)
		{
			SchemaSet.HueDelta.EchoInput = SystemState;
		}

		internal void RemoveRange(CSharpLanguage PropertyB)
		{
			SchemaSet.HueDelta.HttpForwarder = PropertyB;
		}

		internal void AlterRoute(ProgressRing Renderers)
		{
			SchemaSet.LogEnabled.CompiledRegex = Renderers;
		}

		internal void ReadJavaScript(AcceptElement OrderVersion)
		{
			SchemaSet.FileStreams.RunCommandRaw(OrderVersion);
		}

		internal void AddChain(NullIdentifier InMainThread)
		{
			SchemaSet.Openidnp.ConfirmCreate = InMainThread;
		}

		internal void IncludeModule(ObjectMaths LogDate)
		{
			SchemaSet.Openidnp.QueuesElement.RunCommandRaw(LogDate);
		}

		internal void WriteHelp(Widget1 OtherSub)
		{
			SchemaSet.TryCast.Textview = OtherSub;
		}

		/// <summary>
		/// Routes by the PushAll result. 0 is stored as TryCast.AttributeCount, 1 goes to NsKey, 2
		/// to TokenScope.SpacesPath, 3 to Tasklist.InString, and any other value to OfflineAccess.
		/// </summary>
		internal void EchoMessage(ReadAllEvents Paintcan)
		{
			switch (Paintcan.PushAll())
			{
				case 0:
					SchemaSet.TryCast.AttributeCount = Paintcan;
					break;
				case 1:
					SchemaSet.NsKey.RunCommandRaw(Paintcan);
					break;
				case 2:
					// Kind 2 is kept only while SpacesPath is still empty and no EventStore is
					// active; otherwise it is discarded.
					if (SchemaSet.TryCast.TokenScope.SpacesPath.StartingFrom == 0 && CorrelationId.EventStore == null)
					{
						SchemaSet.TryCast.TokenScope.SpacesPath.RunCommandRaw(Paintcan);
					}
					break;
				case 3:
					SchemaSet.Tasklist.InString.RunCommandRaw(Paintcan);
					break;
				default:
					SchemaSet.OfflineAccess.RunCommandRaw(Paintcan);
					break;
			}
		}

		internal void PrintBlankLine(Byte[] HttpBadRequest, TimeoutHandler Mirror)
		{
			// Any non-null Mirror ends the call, so ReadOptions below only ever receives null for
			// it.
			if (Mirror != null)
			{
				return;
			}
			SchemaSet.SnOmapFromSrc.TheBehavior.Uncache(TIndexedRange.ReadOptions(HttpBadRequest, Mirror));
		}

		internal void IsHtmlResponse(Reporting SelectionLayer)
		{
			SchemaSet.TryCast.AppSecret = SelectionLayer;
		}

		internal void ChangeType(EmailCardData PrivateRead)
		{
			SchemaSet.ReportErrors.RunCommandRaw(PrivateRead);
		}

		internal void MultiplyMethod(SystemMetadata NamespaceCount)
		{
			SchemaSet.BracketRegex = NamespaceCount;
		}

		internal void GetByte(Byte[] ObjectIdType)
		{
			SchemaSet.TryCast.WhitespaceName = true;
		}

		internal void AddAll(Byte[] ContextColumn)
		{
			if (CorrelationId.EventStore != null)
			{
				CorrelationId.EventStore.DelegateTypes.OrderOfLoading = (AttachedEvent)ChildModel.AwaitResult(ContextColumn);
				return;
			}
			SchemaSet.BlockComment.OrderOfLoading = (AttachedEvent)ChildModel.AwaitResult(ContextColumn);
		}

		internal void OperatorNV(GreenFixture PasswordFormat)
		{
			SchemaSet.Handled.IsSubClass = PasswordFormat;
		}

		internal void EnumAddition(MinifyAssets NullPointer)
		{
			SchemaSet.Handled.SWButton.RunCommandRaw(NullPointer);
		}

		internal void Piratize(MinifyAssets Subdomain)
		{
			RpAssociations.EventSourcing.RunCommandRaw(Subdomain);
		}

		internal void BindBlob(BazView IsAbsoluteUrl)
		{
			SchemaSet.Handled.SWButton.RunCommandRaw(IsAbsoluteUrl);
		}

		internal void ResetEnum(BazView HasTypes)
		{
			RpAssociations.EventSourcing.RunCommandRaw(HasTypes);
		}

		internal void IsBranch(QnAMakerDialog Libexec)
		{
			RpAssociations.EventSourcing.RunCommandRaw(Libexec);
		}

		internal void CurriedLambda(QnAMakerDialog HttpCache)
		{
			SchemaSet.Handled.SWButton.RunCommandRaw(HttpCache);
		}

		/// <summary>
		/// Setting DataCapture opens a run: FinishFetcher keeps sending records to the same
		/// InString target while it stays set.
		/// </summary>
		internal void CreateProvider(ErrorLogger OrderbyToken)
		{
			SchemaSet.Tasklist.InString.RunCommandRaw(OrderbyToken);
			CorrelationId.DataCapture = true;
		}

		internal void FinishFetcher(FlexCel.Core.SensorData NodeView)
		{
			// Both MakeByteBlob checks, on the record's TestMode and on
			// CorrelationId.NoCheckpoints, must pass and DataCapture must be set to continue the
			// run. Any failure ends the run and the record goes to SetArguments.
			if (ErrorLogger.MakeByteBlob(NodeView.TestMode) && ErrorLogger.MakeByteBlob(CorrelationId.NoCheckpoints) && CorrelationId.DataCapture)
			{
				SchemaSet.Tasklist.InString.RunCommandRaw(NodeView);
				return;
			}
			CorrelationId.DataCapture = false;
			// The cast requires NodeView to be a MyTable; any other type throws
			// InvalidCastException.
			SetArguments((FlexCel.Core.MyTable)NodeView);
		}

		internal void SetTypeface(FlexCel.Core.MyTable TestRegister)
		{
			SetArguments(TestRegister);
		}

		internal void AddFormatter(ErrorModel WorkersHandler)
		{
			SchemaSet.AlphaLower = WorkersHandler;
		}

		internal void DoesFileExist(SecondChrome NewStartTime)
		{
			SchemaSet.Sentinel.RunCommandRaw(NewStartTime);
		}

		internal void TestContrast(HtmlClipboard BTreeMatches)
		{
			SchemaSet.NsKey.RunCommandRaw(BTreeMatches);
		}

		internal void AssertRunning(HeapBuffer WasProcessed)
		{
			SchemaSet.NsKey.RunCommandRaw(WasProcessed);
		}

		internal void CreateObject(RoleTransfer PhysicalPaths)
		{
			SchemaSet.NsKey.RunCommandRaw(PhysicalPaths);
		}

		internal void CallFunction(ViewProcessor Flushes, XmlFoldStart Easting)
		{
			if (SchemaSet is WhereQualifier Expect3)
			{
				Expect3.NoAction.MessagePrompt(Easting);
				Easting.ToUrlPart(SchemaSet, Flushes, LineVar);
				return;
			}
			BuildSpec(Easting);
		}

		/// <summary>
		/// Each positive value is sent with its position offset by LineTrackers. For example,
		/// LineTrackers 5 and values [0, 12, 3] give SerializeCore(6, 12) and SerializeCore(7, 3).
		/// Zero and negative values are skipped.
		/// </summary>
		internal void TestBackground(Int32 LineTrackers, Int32[] ImageAlign)
		{
			for (int i = 0; i < ImageAlign.Length; i++)
			{
				int v = ImageAlign[i];
				if (v > 0) SchemaSet.SerializeCore(LineTrackers + i, v, false);
			}
		}

		internal void JRawValue(MockLambda LetKeyword)
		{
			// Only chart objects go on; every other object type returns at once without reading
			// anything.
			switch (LetKeyword.GenerateId())
			{
				case TObjectType.Chart:
					break;
				default:
					return;
			}
			// The current record must be code 2057 here; any other code reports ErrExcelInvalid.
			if (LineVar.SyncDown.LastExtent != 2057) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			LineVar.ImportInt();

			int Nesting = 1;
			// Reads records until the nesting depth drops to zero: each 2057 adds a level and each
			// 10 closes one. For example, the codes 2057, 10, 10 move the depth 1 to 2 to 1 to 0
			// and stop at the second 10.
			while (Nesting > 0)
			{
				LineVar.ReturnBuffer();
				LineVar.ImportInt();

				if (LineVar.SyncDown.LastExtent == 2057) Nesting++;
				if (LineVar.SyncDown.LastExtent == 10) Nesting--;

			}
			// One more ReturnBuffer after the loop covers the final closing record.
			LineVar.ReturnBuffer();
		}

		internal void ConventionsAre(WriterNode SecretKey)
		{
			// Nothing is added unless there is an Unknown anchor, the image type is Png or Wmf,
			// and image data is present.
			if (SecretKey.Unknown == null) return;

			if (SecretKey.VisitSequence() != TXlsImgType.Png && SecretKey.VisitSequence() != TXlsImgType.Wmf) return;

			byte[] ImageData = SecretKey.GetScriptSite();
			if (ImageData == null) return;

			SchemaSet.ImContext.AsFailed(SecretKey.Unknown.Attempt1, ImageData, SecretKey.VisitSequence(), SecretKey.MakeArray(), false, null, SchemaSet, -1, null, false, TJpegOrientation.Normal);
		}

		/// <summary>
		/// The bitmap is used only when it is exactly 34 bytes long, a size word and 32 bytes of
		/// bits. It is read from byte 2 on, with one bit per index. For example, index 10 is byte 2 + 10/8 = 3, bit 10 % 8 = 2.
		/// Indices outside 0..255 are skipped.
		/// </summary>
		internal void CreateForIL(Byte[] LongPrimitive)
		{
			if (LongPrimitive.Length != 34) return;

			// For each flagged entry only bit 1 of FirstOne is cleared and the other bits stay;
			// for example, 0b0111 becomes 0b0101.
			for (int f = 0; f < SchemaSet.RequestBodyKey.IsReturnValue; f++)
			{
				IntPoint EndRespectSpaces1 = SchemaSet.RequestBodyKey.NDCTest2(f);
				int index = EndRespectSpaces1.NotEnoughQuota;
				if (index >= 0 && index <= 255 && (LongPrimitive[2 + index / 8] & 1 << index % 8) != 0)
				{
					EndRespectSpaces1.FirstOne &= ~(1 << 1);
				}
			}
		}

		internal void IsSome(HolderClass DateTimeLocal)
		{
			SchemaSet.PrevLineStart = DateTimeLocal;
		}

		internal void CompleteNonRaw(ExecutionState Humidity)
		{
			RpAssociations.ExtentWidth = Humidity;
		}

		internal void BuildAnyQuery(ExecutionState PreRequestHook)
		{
			SchemaSet.ExtentWidth = PreRequestHook;
		}

		internal void TestFalse(DestObject Repositories)
		{
			if (CorrelationId.Project == null) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			CorrelationId.Project.LayoutName = Repositories;
		}

		/// <summary>
		/// Accepted only when AddTool has set NoCheckpoints to 440 and StartImmortal has stored a
		/// Declare; otherwise ErrExcelInvalid is reported.
		/// </summary>
		internal void CaretOpacity1(ReadAllResult ResizePalette)
		{
			if (CorrelationId.NoCheckpoints != 440) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			OAuthToken FactorValue1 = CorrelationId.Declare;
			if (FactorValue1 != null)
			{
				FactorValue1.Synchronized = ResizePalette;
				return;
			}
			ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
		}

		internal void AddTool(Int32 LastYYValue)
		{
			CorrelationId.NoCheckpoints = LastYYValue;
		}

		/// <summary>
		/// Saves the current sheet and context state, then starts the new sheet with a fresh
		/// CorrelationId. Every call must be matched by ConvertEntity, or the outer state is not
		/// restored.
		/// </summary>
		internal void WrapException(MetadataSystem ClientName)
		{
			ConfigNoSystem.Push(SchemaSet);
			SchemaSet = ClientName;
			Superposition = SchemaSet == null ? null : SchemaSet.FrameworkPath;
			NeedsIndent.Push(CorrelationId);
			CorrelationId = default(NodeOutput);
		}

		internal void ConvertEntity()
		{
			// Pops both stacks in step with WrapException; calling this with no matching push
			// makes Stack.Pop throw InvalidOperationException.
			SchemaSet = ConfigNoSystem.Pop();
			Superposition = SchemaSet == null ? null : SchemaSet.FrameworkPath;
			CorrelationId = NeedsIndent.Pop();
		}

		internal void Nominate(LeafMember IsOriginalFile)
		{
			// Needs a WhereQualifier sheet; any other sheet reports ErrExcelInvalid before
			// ExternKeyword is used.
			WhereQualifier Expect3 = SchemaSet as WhereQualifier;
			if (Expect3 == null) ClientType.NewObjectId(XlsErr.ErrExcelInvalid);
			Expect3.ExternKeyword.GetUnixTime(LineVar, IsOriginalFile);
		}
	}
}
