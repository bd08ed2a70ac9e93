using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Receives the records that a loader (<see cref="TRecordLoader"/>) reads from a record stream,
	/// one method for each kind of record. The loaders of the BIFF8, BIFF2-4 and Pocket Excel formats
	/// call it from EndRemoval; record ids in the comments are those of the BIFF8 loader (TBiff8Loader).
	/// Where two methods take the same record (BuildTrie and CanBeEqual, for example), the flag that
	/// EndRemoval gets picks the first of the pair when true and the second when false.
	/// TargetRuntime implements it: it routes each record to the sheet, its drawing or the globals.
	/// Its methods took these names from the loaders; each comment names the method as it was called
	/// by ResponseStatus (a copy of TBiff8Loader whose record switch matches TBiff8Loader's case for case).
	/// </summary>
	internal interface IBiffRecordTarget
	{
		/// <summary>Takes record 2170; TargetRuntime.FormatLocation in the copy fed by ResponseStatus.</summary>
		void ActiveFormTest(TCf12Record record, TNameList globals, FlexCel.Core.TTokenCache loadContext, TExternalReferences sheetRefs);

		/// <summary>Takes record 82; TargetRuntime.ReadCache in the copy fed by ResponseStatus.</summary>
		void AddCommand(DictionaryKey record);

		/// <summary>Takes record 28; TargetRuntime.Extract in the copy fed by ResponseStatus.</summary>
		void AddExpression(OptionsRoute route, PopOperation record);

		/// <summary>Takes record 4097; TargetRuntime.MakeByteBlob in the copy fed by ResponseStatus.</summary>
		void AddJob(byte[] data);

		/// <summary>Takes record 61; TargetRuntime.TestIndexOf in the copy fed by ResponseStatus.</summary>
		void AddProperties(TWindow1Record record);

		/// <summary>Takes record 125; TargetRuntime.IdentityTest1 in the copy fed by ResponseStatus.</summary>
		void AddRenderer(RealTimer record);

		/// <summary>Takes record 2203; TargetRuntime.BeginLoad in the copy fed by ResponseStatus.</summary>
		void AddRepository(NaiveUriRouter record);

		/// <summary>Takes record 184; TargetRuntime.InputTypes in the copy fed by ResponseStatus.</summary>
		void AllSentence(LeafFriendCls record);

		/// <summary>Takes record 2192; TargetRuntime.TrueAndFalse in the copy fed by ResponseStatus.</summary>
		void AppendPrintTo(BigInt record);

		/// <summary>Takes record 23; TargetRuntime.HomogenizeEol in the copy fed by ResponseStatus.</summary>
		void ArrangeCore(CheckIdWindow record);

		/// <summary>Takes record 2167; TargetRuntime.Askpass in the copy fed by ResponseStatus.</summary>
		void ArrayFields(FileInput record);

		/// <summary>Takes record 2174; TargetRuntime.GetFFuncType in the copy fed by ResponseStatus.</summary>
		void ArrayFloat(GeocodePoint record);

		/// <summary>Takes record 15; TargetRuntime.ListContainers in the copy fed by ResponseStatus.</summary>
		void ArrayShort(byte[] data);

		/// <summary>Takes record 21; TargetRuntime.ShowErrorImage in the copy fed by ResponseStatus.</summary>
		void ArrayToIList(byte[] data);

		/// <summary>Takes record 319; TargetRuntime.ReadTableHeap in the copy fed by ResponseStatus.</summary>
		void Asymmetric(TfBased record);

		/// <summary>Takes record 205, 220, 2050, 2051, 2052, 2053, 2054, 2055, 2058, 2148, 2177; TargetRuntime.TriggersPaused in the copy fed by ResponseStatus.</summary>
		void AutoFormatter(Performer record);

		/// <summary>Takes record 253, 513, 515, 517, 638; TargetRuntime.WriteImage in the copy fed by ResponseStatus.</summary>
		void BatchImpl(OptionsRoute route, TCellValueRecord record);

		/// <summary>Takes record 519; TargetRuntime.ToGuid in the copy fed by ResponseStatus.</summary>
		void BeforeMethod(OptionsRoute route, FieldBase record);

		/// <summary>Takes record 2190; TargetRuntime.FindElement in the copy fed by ResponseStatus.</summary>
		void BeginObject(EmailSkill record);

		/// <summary>Takes record 10; TargetRuntime.WordBoundary3 in the copy fed by ResponseStatus.</summary>
		void BuildTrie(TEofRecord record);

		/// <summary>Takes record 10; TargetRuntime.Comeback in the copy fed by ResponseStatus.</summary>
		void CanBeEqual(TEofRecord record);

		/// <summary>Takes record 49; TargetRuntime.CtorFull in the copy fed by ResponseStatus.</summary>
		void CheckGeneral(TFontRecord record);

		/// <summary>Takes record 157; TargetRuntime.NormalizeUri in the copy fed by ResponseStatus.</summary>
		void ConfigureHttp(byte[] data);

		/// <summary>Takes record 2172; TargetRuntime.WriteRaw in the copy fed by ResponseStatus.</summary>
		void ConnectTo(NullableInfo record);

		/// <summary>Takes record 189, 190; TargetRuntime.TryHandleCut in the copy fed by ResponseStatus.</summary>
		void ContentsEqual(OptionsRoute route, OutputVisitor record);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void ConvertInvoke(ExecuteMethod record, System.Text.Encoding encoding, int biffVersion, TSheetRangeReferenceList fonts, GraphVizEdge palette);

		/// <summary>Takes record 429; TargetRuntime.GetOptions in the copy fed by ResponseStatus.</summary>
		void ConvertTo(JsonOutput record);

		/// <summary>Takes record 89, 90, 215, 237, 239, 255, 353, 450, 523, 4192, 4197, 4200; TargetRuntime.TryGetByFirst in the copy fed by ResponseStatus.</summary>
		void CopyMetaData(TBaseRecord record);

		/// <summary>Takes record 235; TargetRuntime.RedrawAll in the copy fed by ResponseStatus.</summary>
		void CreatableTypes(Model3 record);

		/// <summary>Takes record 175; TargetRuntime.AreAssignable in the copy fed by ResponseStatus.</summary>
		void CreateField(CacheMiss record);

		/// <summary>Takes record 2151; TargetRuntime.QnATests in the copy fed by ResponseStatus.</summary>
		void CreateManifest(TBaseRecord record);

		/// <summary>Takes record 4188; TargetRuntime.PutTimeout in the copy fed by ResponseStatus.</summary>
		void CreateSeats(BecomeShutdown record);

		/// <summary>Takes record 2196; TargetRuntime.ToClrType in the copy fed by ResponseStatus.</summary>
		void CreateStub(StoreResponse record);

		/// <summary>Takes record 141; TargetRuntime.MultipleItems in the copy fed by ResponseStatus.</summary>
		void CreateTagCache(byte[] data);

		/// <summary>Takes record 161; TargetRuntime.LookupIndexers in the copy fed by ResponseStatus.</summary>
		void CreateTypeList(TSetupRecord record);

		/// <summary>Takes record 2191; TargetRuntime.WriteReference in the copy fed by ResponseStatus.</summary>
		void CurrentSearch3(UnfocusEffect record);

		/// <summary>Takes record 221; TargetRuntime.GetBySubject in the copy fed by ResponseStatus.</summary>
		void DateHeader(CurvesData record);

		/// <summary>Takes record 2189; TargetRuntime.OpenMethod in the copy fed by ResponseStatus.</summary>
		void DecodeBlob(TDxfRecord record);

		/// <summary>Takes record 95; TargetRuntime.GetSafeModel in the copy fed by ResponseStatus.</summary>
		void DeleteCodeWiki(byte[] data);

		/// <summary>Takes record 129; TargetRuntime.ForChild in the copy fed by ResponseStatus.</summary>
		void DetectLoops(byte[] data);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void DisposeAll(MongoUser record);

		/// <summary>Takes record 131; TargetRuntime.BlobSizeHeader in the copy fed by ResponseStatus.</summary>
		void DoInit(byte[] data);

		/// <summary>Takes record 51; TargetRuntime.OnTabPress in the copy fed by ResponseStatus.</summary>
		void DoReads(byte[] data);

		/// <summary>Takes record 229; TargetRuntime.ReadNDigits in the copy fed by ResponseStatus.</summary>
		void DrawChannel(LogWriterUtils record);

		/// <summary>Takes record 158; TargetRuntime.DoReads in the copy fed by ResponseStatus.</summary>
		void DrawText(SubModule record);

		/// <summary>Takes record 659; TargetRuntime.HistCount in the copy fed by ResponseStatus.</summary>
		void EmitAddressOf(TextType record);

		/// <summary>Takes record 20; TargetRuntime.EndGetMessage in the copy fed by ResponseStatus.</summary>
		void EmitCleanup(byte[] data);

		/// <summary>Takes record 64; TargetRuntime.TestDouble in the copy fed by ResponseStatus.</summary>
		void EndOfWord(byte[] data);

		/// <summary>Takes record 61; TargetRuntime.ReleaseMessage in the copy fed by ResponseStatus.</summary>
		void EnterIdle(TWindow1Record record);

		/// <summary>Takes record 226; TargetRuntime.BuildMap in the copy fed by ResponseStatus.</summary>
		void EnumModuleRefs(AnonymousType record);

		/// <summary>Takes record 19; TargetRuntime.SetRequest in the copy fed by ResponseStatus.</summary>
		void EvaluateTest(LookupTable record);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void ExpandCapacity(byte[] data);

		/// <summary>Takes record 2049; TargetRuntime.CheckAll in the copy fed by ResponseStatus.</summary>
		void ExtraMetaData(NotAService record);

		/// <summary>Takes record 97; TargetRuntime.AddTagSet in the copy fed by ResponseStatus.</summary>
		void ExtractHeaders(byte[] data);

		/// <summary>Takes record 29; TargetRuntime.GetSpans6 in the copy fed by ResponseStatus.</summary>
		void FindConference(TSelectionRecord record);

		/// <summary>Takes record 16; TargetRuntime.TestInsert in the copy fed by ResponseStatus.</summary>
		void FindIdProperty(byte[] data);

		/// <summary>Takes record 18; TargetRuntime.IsChangeIntent in the copy fed by ResponseStatus.</summary>
		void FindModelType(EmbossEffect record);

		/// <summary>Takes record 432, 2169; TargetRuntime.InflateTypes in the copy fed by ResponseStatus.</summary>
		void FindToken(BlowUpModule record);

		/// <summary>Told the id of each record as it is read, whether or not the record is passed on; TargetRuntime.GetUserString in the copy fed by ResponseStatus.</summary>
		void FindTypeNode(int recordId);

		/// <summary>Takes record 4197; TargetRuntime.ShowMember in the copy fed by ResponseStatus.</summary>
		void ForAllSettings(OptionsRoute route, TSeriesIndexRecord record);

		/// <summary>Takes record 153; TargetRuntime.Explain in the copy fed by ResponseStatus.</summary>
		void FromAssembly(byte[] data);

		/// <summary>Takes record 33, 545; TargetRuntime.Expire in the copy fed by ResponseStatus.</summary>
		void GenTestForInts(TArrayRecord record);

		/// <summary>Takes record 2206; TargetRuntime.ProcessMessage in the copy fed by ResponseStatus.</summary>
		void GenerateCall(GeoJsonPoint record);

		/// <summary>Takes record 442; TargetRuntime.LogFormat in the copy fed by ResponseStatus.</summary>
		void GetBlobRequest(TCodeNameRecord record);

		/// <summary>Takes record 92; TargetRuntime.CastNegation in the copy fed by ResponseStatus.</summary>
		void GetBookmarks(SeqReadResult record);

		/// <summary>Takes record 351; TargetRuntime.LogicalOrTest in the copy fed by ResponseStatus.</summary>
		void GetCORVersion(InvalidLogger record);

		/// <summary>Takes record 151; TargetRuntime.QueueTask in the copy fed by ResponseStatus.</summary>
		void GetCellBox(TimerType record);

		/// <summary>Takes record 2194; TargetRuntime.EvalOrExpr in the copy fed by ResponseStatus.</summary>
		void GetConventions(AccountDebited record);

		/// <summary>Takes record 2187; TargetRuntime.DeleteFold1 in the copy fed by ResponseStatus.</summary>
		void GetDoubleSign(FadeInFunction record);

		/// <summary>Takes record 224; TargetRuntime.PutPageImpl in the copy fed by ResponseStatus.</summary>
		void GetFullText(TXFRecord record);

		/// <summary>Takes record 160; TargetRuntime.Compile1 in the copy fed by ResponseStatus.</summary>
		void GetIncrement(TZoomFraction record);

		/// <summary>Takes record 2166; TargetRuntime.ForwardEmail in the copy fed by ResponseStatus.</summary>
		void GetLastEpochs(Model4 record);

		/// <summary>Takes record 442; TargetRuntime.SetChecksum in the copy fed by ResponseStatus.</summary>
		void GetMaxPosition(TCodeNameRecord record);

		/// <summary>Takes record 14; TargetRuntime.MediaFeature in the copy fed by ResponseStatus.</summary>
		void GetPacks(byte[] data);

		/// <summary>Takes record 91; TargetRuntime.ExpandCapacity in the copy fed by ResponseStatus.</summary>
		void GetPermissions(Interface record);

		/// <summary>Takes record 444; TargetRuntime.FormatLong in the copy fed by ResponseStatus.</summary>
		void GetQueryOrForm(LockQueueInfo record);

		/// <summary>Takes record 2199; TargetRuntime.GetElementKey in the copy fed by ResponseStatus.</summary>
		void GetRandomBit(TGuidTypeLibRecord record);

		/// <summary>Takes record 2147; TargetRuntime.SkipWhitespace in the copy fed by ResponseStatus.</summary>
		void GetRope(TBookExtRecord record);

		/// <summary>Takes record 2152; TargetRuntime.ReadModules in the copy fed by ResponseStatus.</summary>
		void GetServer(ReaderChoice record);

		/// <summary>Takes record 437; TargetRuntime.IsNextToMargin in the copy fed by ResponseStatus.</summary>
		void GetShared(FluentAdapter record);

		/// <summary>Takes record 89, 90, 134, 215, 237, 239, 255, 353, 450, 523, 2215, 4192, 4197, 4200; TargetRuntime.ParseFontStyle in the copy fed by ResponseStatus.</summary>
		void GetStateAsync(TBaseRecord record);

		/// <summary>Takes record 439; TargetRuntime.GetBoolValue in the copy fed by ResponseStatus.</summary>
		void GetStructField(byte[] data);

		/// <summary>Takes record 4188; TargetRuntime.DoCreate in the copy fed by ResponseStatus.</summary>
		void GetTagsFull(BecomeShutdown record);

		/// <summary>Takes record 434; TargetRuntime.FromRgba in the copy fed by ResponseStatus.</summary>
		void GetTheType(HostArg record);

		/// <summary>Takes record 574; TargetRuntime.GetFileStream in the copy fed by ResponseStatus.</summary>
		void GetTooltip(TWindow2Record record);

		/// <summary>Takes record 77; TargetRuntime.ETagHeader in the copy fed by ResponseStatus.</summary>
		void GetUnmanaged(WriteOperation record);

		/// <summary>Takes record 66; TargetRuntime.GetTimeBefore in the copy fed by ResponseStatus.</summary>
		void GetXmlRoot(TCodePageRecord record);

		/// <summary>Takes record 2205; TargetRuntime.TestVersion in the copy fed by ResponseStatus.</summary>
		void HandleMore(MockQnAMaker record);

		/// <summary>Takes record 2151; TargetRuntime.TestQtz259 in the copy fed by ResponseStatus.</summary>
		void HasChanges(TBaseRecord record);

		/// <summary>Takes record 222; TargetRuntime.CommandMode1 in the copy fed by ResponseStatus.</summary>
		void HoldItem(ThreeExtension record);

		/// <summary>Takes record 566; TargetRuntime.DetachEvents in the copy fed by ResponseStatus.</summary>
		void IListInsert(TDataTableRecord record);

		/// <summary>Takes record 174; TargetRuntime.VisitTag in the copy fed by ResponseStatus.</summary>
		void IListSetItem(FakeEndpoint record);

		/// <summary>Takes record 2171; TargetRuntime.TruncateDb in the copy fed by ResponseStatus.</summary>
		void IgnoreOutput(GenInterface record, TExternalReferences sheetRefs);

		/// <summary>Takes record 140; TargetRuntime.TestTDelegate in the copy fed by ResponseStatus.</summary>
		void InNamespace(MessageBase record);

		/// <summary>Takes record 426; TargetRuntime.Relocate in the copy fed by ResponseStatus.</summary>
		void IndexedCall(LambdaBase record);

		/// <summary>Takes record 42; TargetRuntime.GetGraphAsync in the copy fed by ResponseStatus.</summary>
		void InitMembers(byte[] data);

		/// <summary>Takes record 2202; TargetRuntime.NoOtherStreams in the copy fed by ResponseStatus.</summary>
		void IntMinValue(TMtrSettingsRecord record);

		/// <summary>Takes record 4098; TargetRuntime.TryGetBySecond in the copy fed by ResponseStatus.</summary>
		void IsLoadAddress(EnumValues record);

		/// <summary>Takes record 81; TargetRuntime.EventProcessed in the copy fed by ResponseStatus.</summary>
		void IsMember(ViewModel1 record);

		/// <summary>Takes record 2048; TargetRuntime.SetElementName in the copy fed by ResponseStatus.</summary>
		void IsSize(THLinkTooltipRecord record);

		/// <summary>Takes record 40; TargetRuntime.ParsePaths in the copy fed by ResponseStatus.</summary>
		void JobPaused(byte[] data);

		/// <summary>Takes record 437; TargetRuntime.TestAllNulls in the copy fed by ResponseStatus.</summary>
		void KillOperation(FluentAdapter record);

		/// <summary>Takes record 24; TargetRuntime.WriteGuidHeap in the copy fed by ResponseStatus.</summary>
		void LanguageBind(TNameRecord record);

		/// <summary>Takes record 446; TargetRuntime.OnLoggingIn in the copy fed by ResponseStatus.</summary>
		void ListOfNSSystem(MiscExtensions record);

		/// <summary>Takes record 134; TargetRuntime.EndBreakLease in the copy fed by ResponseStatus.</summary>
		void LoWord(TWriteProtRecord record);

		/// <summary>Takes record 441; TargetRuntime.PerformTest in the copy fed by ResponseStatus.</summary>
		void LoadIcon(CoffGroupSym record);

		/// <summary>Takes record 431; TargetRuntime.ParseAliasList in the copy fed by ResponseStatus.</summary>
		void LoadTestModule(MethodAction record);

		/// <summary>Takes record 177, 178, 180, 181, 182, 197, 240, 241, 242, 244, 245, 247, 251, 256, 2050, 2051, 2052, 2053, 2054, 2055, 2058, 2060, 2061, 2062, 2063, 2064; TargetRuntime.GetSystemMenu in the copy fed by ResponseStatus.</summary>
		void LocateView(VaryByResource record);

		/// <summary>Takes record 449; TargetRuntime.GetIdGenerator in the copy fed by ResponseStatus.</summary>
		void LogOutResponse(TRecalcIdRecord record);

		/// <summary>Takes record 26; TargetRuntime.RemoveLink in the copy fed by ResponseStatus.</summary>
		void MixedUnits(QuartzThread record);

		/// <summary>Takes record 81; TargetRuntime.TestTwoCs in the copy fed by ResponseStatus.</summary>
		void NoData(ViewModel1 record);

		/// <summary>Takes record 427; TargetRuntime.SelectCalendar in the copy fed by ResponseStatus.</summary>
		void NotifyWatches(ModelObject3 record);

		/// <summary>Takes record 2128; TargetRuntime.OnSave in the copy fed by ResponseStatus.</summary>
		void NtlmEmailTest(InnerDest record);

		/// <summary>Takes record 2137; TargetRuntime.CreateFrom in the copy fed by ResponseStatus.</summary>
		void ObjectEquals(JoinClause record);

		/// <summary>Takes record 252; TargetRuntime.MiLightPurple in the copy fed by ResponseStatus.</summary>
		void OnEventAsync(DateRequest record);

		/// <summary>Takes record 130; TargetRuntime.FontLoader in the copy fed by ResponseStatus.</summary>
		void OnInit(byte[] data);

		/// <summary>Takes record 317; TargetRuntime.DeleteMin in the copy fed by ResponseStatus.</summary>
		void OnOrderUpdated(MainDialog record);

		/// <summary>Takes record 27; TargetRuntime.ReadTypeName in the copy fed by ResponseStatus.</summary>
		void OnProjections(EngineFactory record);

		/// <summary>Takes record 2049; TargetRuntime.TestNameUnique in the copy fed by ResponseStatus.</summary>
		void OnResumed(NotAService record);

		/// <summary>Takes record 12; TargetRuntime.TestRedInfo in the copy fed by ResponseStatus.</summary>
		void ParseJSONArray(byte[] data);

		/// <summary>Takes record 39; TargetRuntime.EnsurePositive in the copy fed by ResponseStatus.</summary>
		void ParseNumberNaN(byte[] data);

		/// <summary>Takes record 99; TargetRuntime.StopTotal in the copy fed by ResponseStatus.</summary>
		void ParseOnes(DataBuilder record);

		/// <summary>Takes record 6, 96, 1030; TargetRuntime.HasReaders in the copy fed by ResponseStatus.</summary>
		void ParsePrototype(OptionsRoute route, TFormulaRecord record);

		/// <summary>Takes record 2162, 2168; TargetRuntime.ReadSignature in the copy fed by ResponseStatus.</summary>
		void ParseThenBy(Foreach record);

		/// <summary>Takes record 2197; TargetRuntime.HasType in the copy fed by ResponseStatus.</summary>
		void PathCulture(SkillException record);

		/// <summary>Takes record 35, 547; TargetRuntime.PrettyPrint in the copy fed by ResponseStatus.</summary>
		void PointToPalette(ObjectData record);

		/// <summary>Takes record 2136; TargetRuntime.ConvertText in the copy fed by ResponseStatus.</summary>
		void PrintNode(HostMetaProxy record);

		/// <summary>Takes record 13; TargetRuntime.DockTarget in the copy fed by ResponseStatus.</summary>
		void ProcessWrite(byte[] data);

		/// <summary>Takes record 445; TargetRuntime.PauseTrigger in the copy fed by ResponseStatus.</summary>
		void PutAll(OptionInfo record);

		/// <summary>Takes record 155; TargetRuntime.TestTake in the copy fed by ResponseStatus.</summary>
		void PutValue(byte[] data);

		/// <summary>Takes record 236; TargetRuntime.GetScheduler in the copy fed by ResponseStatus.</summary>
		void QueryStructure(FakeObject record);

		/// <summary>Takes record 2164; TargetRuntime.CanSetOptions in the copy fed by ResponseStatus.</summary>
		void ReadAsXml(StopReader record);

		/// <summary>Takes record 133; TargetRuntime.LoadVimRc2 in the copy fed by ResponseStatus.</summary>
		void ReadAttributes(TBoundSheetRecord record);

		/// <summary>Takes record 177, 178, 180, 181, 182, 197, 208, 209, 210, 213, 227, 240, 241, 242, 244, 245, 247, 251, 256, 2060, 2061, 2062, 2063, 2064; TargetRuntime.ToSByte in the copy fed by ResponseStatus.</summary>
		void ReadBinaryData(Performer record);

		/// <summary>Takes record 520; TargetRuntime.TryCommitAsync in the copy fed by ResponseStatus.</summary>
		void ReadOutPrompt(OptionsRoute route, TRowRecord record);

		/// <summary>Takes record 85; TargetRuntime.TestDate in the copy fed by ResponseStatus.</summary>
		void ReadReference(byte[] data);

		/// <summary>Takes record 96; TargetRuntime.EmitWriteField in the copy fed by ResponseStatus.</summary>
		void ReadTypes();

		/// <summary>Takes record 2188; TargetRuntime.GenBoxReturn in the copy fed by ResponseStatus.</summary>
		void ReadVariables(PersonOne record);

		/// <summary>Takes record 2150; TargetRuntime.ReadFlyweight in the copy fed by ResponseStatus.</summary>
		void RemoveLeft(ExitProcessor record);

		/// <summary>Takes record 18; TargetRuntime.ArrayByte in the copy fed by ResponseStatus.</summary>
		void RemoveTask(EmbossEffect record);

		/// <summary>Takes record 2150; TargetRuntime.FileHandler in the copy fed by ResponseStatus.</summary>
		void ReplaceChar2(AddFilesTo7Zip record);

		/// <summary>Takes record 425; TargetRuntime.Initialise in the copy fed by ResponseStatus.</summary>
		void RequestStartup(MethodPattern record);

		/// <summary>Takes record 2204; TargetRuntime.XmlAndJson in the copy fed by ResponseStatus.</summary>
		void ResetSelection(byte[] data);

		/// <summary>Takes record 2067; TargetRuntime.StartDrag in the copy fed by ResponseStatus.</summary>
		void ResolveAsType(ParserState record);

		/// <summary>Takes record 2161; TargetRuntime.RemoveFolding in the copy fed by ResponseStatus.</summary>
		void RollbackTo(ThrowStatement record);

		/// <summary>Takes record 34; TargetRuntime.Disassemble in the copy fed by ResponseStatus.</summary>
		void Route1(byte[] data);

		/// <summary>Takes record 152; TargetRuntime.SetDayExcluded in the copy fed by ResponseStatus.</summary>
		void SetHoleState(CookieValue record);

		/// <summary>Takes record 2198; TargetRuntime.GetReference in the copy fed by ResponseStatus.</summary>
		void SetIsRequired(TThemeRecord record);

		/// <summary>Takes record 433; TargetRuntime.Install in the copy fed by ResponseStatus.</summary>
		void SetPoolSize(Startup record, TNameList globals, FlexCel.Core.TTokenCache loadContext, TExternalReferences sheetRefs);

		/// <summary>Takes record 430; TargetRuntime.SetKeyColumns in the copy fed by ResponseStatus.</summary>
		void SetRawPosition(TSupBookRecord record);

		/// <summary>Takes record 516; TargetRuntime.ToCairoColor in the copy fed by ResponseStatus.</summary>
		void SetRawValue(OptionsRoute route, TInlineStringCell record);

		/// <summary>Takes record 225; TargetRuntime.ToValue in the copy fed by ResponseStatus.</summary>
		void SetTextEffects(HslColor record);

		/// <summary>Takes record 92; TargetRuntime.ToScalarList in the copy fed by ResponseStatus.</summary>
		void SetupInsert(SeqReadResult record);

		/// <summary>Takes record 549; TargetRuntime.NextInternal in the copy fed by ResponseStatus.</summary>
		void ShouldMatch(TDefaultRowHeightRecord record);

		/// <summary>Takes record 440; TargetRuntime.ExpandGitAcl in the copy fed by ResponseStatus.</summary>
		void SiteNameStatic(THyperlinkRecord record);

		/// <summary>Takes record 65; TargetRuntime.GetSymReader in the copy fed by ResponseStatus.</summary>
		void SpecAdd(AdalConfig record);

		/// <summary>Takes record 146; TargetRuntime.DivMod in the copy fed by ResponseStatus.</summary>
		void StartDrag(TPaletteRecord record);

		/// <summary>Takes record 80; TargetRuntime.SendMail in the copy fed by ResponseStatus.</summary>
		void StartReaders(KeywordExpr record);

		/// <summary>Takes record 1048, 1084; TargetRuntime.TestMapBoolean in the copy fed by ResponseStatus.</summary>
		void Substitute8(AddressOp record);

		/// <summary>Takes record 2146; TargetRuntime.DerefWraps in the copy fed by ResponseStatus.</summary>
		void Test3x3(ParseMaster record);

		/// <summary>Takes record 4168; TargetRuntime.AddBinding in the copy fed by ResponseStatus.</summary>
		void TestAppendText(MyObject record);

		/// <summary>Takes record 352; TargetRuntime.FindNestedType in the copy fed by ResponseStatus.</summary>
		void TestBackground(byte[] data);

		/// <summary>Takes record 38; TargetRuntime.MapToBsonValue in the copy fed by ResponseStatus.</summary>
		void TestGuidRefId(byte[] data);

		/// <summary>Takes record 205, 208, 209, 210, 213, 220, 227, 2148, 2177; TargetRuntime.Example2 in the copy fed by ResponseStatus.</summary>
		void TestInt64RefId(MvxException record);

		/// <summary>Takes record 1054; TargetRuntime.TestTwoSymbols in the copy fed by ResponseStatus.</summary>
		void TestMapGuid(TNumberFormatRecord record);

		/// <summary>Takes record 218; TargetRuntime.ElementSizeOf in the copy fed by ResponseStatus.</summary>
		void TestMapSByte(_Instance record);

		/// <summary>Takes record 25; TargetRuntime.IsClsCompliant in the copy fed by ResponseStatus.</summary>
		void TestPassives(PropertySig record);

		/// <summary>Takes record 2173; TargetRuntime.StylesheetData in the copy fed by ResponseStatus.</summary>
		void TestReset(TableOperation record);

		/// <summary>Takes record 41; TargetRuntime.LastSearch1 in the copy fed by ResponseStatus.</summary>
		void TestRgb(byte[] data);

		/// <summary>Takes record 185; TargetRuntime.AddPart in the copy fed by ResponseStatus.</summary>
		void TestSlaveOk(NoRootModule record);

		/// <summary>Takes record 43; TargetRuntime.Asymmetric in the copy fed by ResponseStatus.</summary>
		void TestStructName(byte[] data);

		/// <summary>Takes record 2211; TargetRuntime.GetJsonPadding in the copy fed by ResponseStatus.</summary>
		void TestTarget(TForceFullCalcRecord record);

		/// <summary>Takes record 2152; TargetRuntime.CheckNotNull in the copy fed by ResponseStatus.</summary>
		void TestTwoInts(byte[] data, TContinueRecord continuation);

		/// <summary>Takes record 132; TargetRuntime.DefaultProfile in the copy fed by ResponseStatus.</summary>
		void ToCode(byte[] data);

		/// <summary>Takes record 2059; TargetRuntime.NestedType in the copy fed by ResponseStatus.</summary>
		void ToCommit(ColorsFixture record);

		/// <summary>Takes record 1212; TargetRuntime.TestAddSet in the copy fed by ResponseStatus.</summary>
		void ToUInt(OptionsRoute route, byte[] data);

		/// <summary>Takes record 214; TargetRuntime.TriggerPaused in the copy fed by ResponseStatus.</summary>
		void TruncateAfter(OptionsRoute route, TRichInlineStringCell record);

		/// <summary>Takes record 233; TargetRuntime.PushWrapped in the copy fed by ResponseStatus.</summary>
		void TryHandleRedo(TaskCheckpoint record);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void TryHandleUndo(int first, int[] values);

		/// <summary>Takes record 2180, 2181, 2182, 2183, 2184, 2185, 2186; TargetRuntime.OnDragEnter in the copy fed by ResponseStatus.</summary>
		void TypeForwarder(ModelDto3 record);

		/// <summary>Takes record 17; TargetRuntime.EndRemoval in the copy fed by ResponseStatus.</summary>
		void TypesMatching(byte[] data);

		/// <summary>Takes record 448; TargetRuntime.AddText in the copy fed by ResponseStatus.</summary>
		void UpdateEvent(MongoIndex record);

		/// <summary>Takes record 144; TargetRuntime.UrlPolicy in the copy fed by ResponseStatus.</summary>
		void UpdateName(ReplayNetwork record);

		/// <summary>Takes record 146; TargetRuntime.UpdateState in the copy fed by ResponseStatus.</summary>
		void VerifyBsonType(TPaletteRecord record);

		/// <summary>Takes record 82; TargetRuntime.ApplyWith in the copy fed by ResponseStatus.</summary>
		void VerifyHost(DictionaryKey record);

		/// <summary>Takes record 128; TargetRuntime.WriteRegex in the copy fed by ResponseStatus.</summary>
		void VerifyMatches(ReplayAdal record);

		/// <summary>Takes record 19; TargetRuntime.ByteArrays in the copy fed by ResponseStatus.</summary>
		void VisitNew(LookupTable record);

		/// <summary>Takes record 176; TargetRuntime.DoFind in the copy fed by ResponseStatus.</summary>
		void WaitForResult(Performer record);

		/// <summary>Takes record 512; TargetRuntime.DeclareLocal in the copy fed by ResponseStatus.</summary>
		void WithConversion(CorSymVarFlag record);

		/// <summary>Takes record 211; TargetRuntime.AssociateDH in the copy fed by ResponseStatus.</summary>
		void WithState(ThreadScope record);

		/// <summary>Takes record 154, 156, 2200; TargetRuntime.ToBigInt in the copy fed by ResponseStatus.</summary>
		void WriteNull(MapEntry record);
	}
}
