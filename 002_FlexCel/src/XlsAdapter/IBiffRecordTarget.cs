using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Receives the records that a loader (<see cref="FakeTableIndex"/>) reads from a record stream,
	/// one method for each kind of record. The loaders of the BIFF8, BIFF2-4 and Pocket Excel formats
	/// call it from EndRemoval; record ids in the comments are those of the BIFF8 loader (BarCommand).
	/// Where two methods take the same record (BuildTrie and CanBeEqual, for example), the flag that
	/// EndRemoval gets picks the first of the pair when true and the second when false.
	/// </summary>
	internal interface IBiffRecordTarget
	{
		/// <summary>Takes record 2170.</summary>
		void ActiveFormTest(AnyNode record, PropertyCase globals, FlexCel.Core.CustomNonce loadContext, Router3 sheetRefs);

		/// <summary>Takes record 82.</summary>
		void AddCommand(DictionaryKey record);

		/// <summary>Takes record 28.</summary>
		void AddExpression(OptionsRoute route, PopOperation record);

		/// <summary>Takes record 4097.</summary>
		void AddJob(byte[] data);

		/// <summary>Takes record 61.</summary>
		void AddProperties(MemberGetter record);

		/// <summary>Takes record 125.</summary>
		void AddRenderer(RealTimer record);

		/// <summary>Takes record 2203.</summary>
		void AddRepository(NaiveUriRouter record);

		/// <summary>Takes record 184.</summary>
		void AllSentence(LeafFriendCls record);

		/// <summary>Takes record 2192.</summary>
		void AppendPrintTo(BigInt record);

		/// <summary>Takes record 23.</summary>
		void ArrangeCore(CheckIdWindow record);

		/// <summary>Takes record 2167.</summary>
		void ArrayFields(FileInput record);

		/// <summary>Takes record 2174.</summary>
		void ArrayFloat(GeocodePoint record);

		/// <summary>Takes record 15.</summary>
		void ArrayShort(byte[] data);

		/// <summary>Takes record 21.</summary>
		void ArrayToIList(byte[] data);

		/// <summary>Takes record 319.</summary>
		void Asymmetric(TfBased record);

		/// <summary>Takes record 205, 220, 2050, 2051, 2052, 2053, 2054, 2055, 2058, 2148, 2177.</summary>
		void AutoFormatter(Performer record);

		/// <summary>Takes record 253, 513, 515, 517, 638.</summary>
		void BatchImpl(OptionsRoute route, LayerActions record);

		/// <summary>Takes record 519.</summary>
		void BeforeMethod(OptionsRoute route, FieldBase record);

		/// <summary>Takes record 2190.</summary>
		void BeginObject(EmailSkill record);

		/// <summary>Takes record 10.</summary>
		void BuildTrie(CookieParser record);

		/// <summary>Takes record 10.</summary>
		void CanBeEqual(CookieParser record);

		/// <summary>Takes record 49.</summary>
		void CheckGeneral(UniquePolicy record);

		/// <summary>Takes record 157.</summary>
		void ConfigureHttp(byte[] data);

		/// <summary>Takes record 2172.</summary>
		void ConnectTo(NullableInfo record);

		/// <summary>Takes record 189, 190.</summary>
		void ContentsEqual(OptionsRoute route, Octicon record);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void ConvertInvoke(ExecuteMethod record, System.Text.Encoding encoding, int biffVersion, CInt64Id fonts, GraphVizEdge palette);

		/// <summary>Takes record 429.</summary>
		void ConvertTo(JsonOutput record);

		/// <summary>Takes record 89, 90, 215, 237, 239, 255, 353, 450, 523, 4192, 4197, 4200.</summary>
		void CopyMetaData(XshdColor record);

		/// <summary>Takes record 235.</summary>
		void CreatableTypes(Model3 record);

		/// <summary>Takes record 175.</summary>
		void CreateField(CacheMiss record);

		/// <summary>Takes record 2151.</summary>
		void CreateManifest(XshdColor record);

		/// <summary>Takes record 4188.</summary>
		void CreateSeats(BecomeShutdown record);

		/// <summary>Takes record 2196.</summary>
		void CreateStub(StoreResponse record);

		/// <summary>Takes record 141.</summary>
		void CreateTagCache(byte[] data);

		/// <summary>Takes record 161.</summary>
		void CreateTypeList(ResolveOptions record);

		/// <summary>Takes record 2191.</summary>
		void CurrentSearch3(UnfocusEffect record);

		/// <summary>Takes record 221.</summary>
		void DateHeader(CurvesData record);

		/// <summary>Takes record 2189.</summary>
		void DecodeBlob(StringUtils record);

		/// <summary>Takes record 95.</summary>
		void DeleteCodeWiki(byte[] data);

		/// <summary>Takes record 129.</summary>
		void DetectLoops(byte[] data);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void DisposeAll(MongoUser record);

		/// <summary>Takes record 131.</summary>
		void DoInit(byte[] data);

		/// <summary>Takes record 51.</summary>
		void DoReads(byte[] data);

		/// <summary>Takes record 229.</summary>
		void DrawChannel(LogWriterUtils record);

		/// <summary>Takes record 158.</summary>
		void DrawText(SubModule record);

		/// <summary>Takes record 659.</summary>
		void EmitAddressOf(TextType record);

		/// <summary>Takes record 20.</summary>
		void EmitCleanup(byte[] data);

		/// <summary>Takes record 64.</summary>
		void EndOfWord(byte[] data);

		/// <summary>Takes record 61.</summary>
		void EnterIdle(MemberGetter record);

		/// <summary>Takes record 226.</summary>
		void EnumModuleRefs(AnonymousType record);

		/// <summary>Takes record 19.</summary>
		void EvaluateTest(LookupTable record);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void ExpandCapacity(byte[] data);

		/// <summary>Takes record 2049.</summary>
		void ExtraMetaData(NotAService record);

		/// <summary>Takes record 97.</summary>
		void ExtractHeaders(byte[] data);

		/// <summary>Takes record 29.</summary>
		void FindConference(SavedTreeNode record);

		/// <summary>Takes record 16.</summary>
		void FindIdProperty(byte[] data);

		/// <summary>Takes record 18.</summary>
		void FindModelType(EmbossEffect record);

		/// <summary>Takes record 432, 2169.</summary>
		void FindToken(BlowUpModule record);

		/// <summary>Told the id of each record as it is read, whether or not the record is passed on.</summary>
		void FindTypeNode(int recordId);

		/// <summary>Takes record 4197.</summary>
		void ForAllSettings(OptionsRoute route, ClassWithArray record);

		/// <summary>Takes record 153.</summary>
		void FromAssembly(byte[] data);

		/// <summary>Takes record 33, 545.</summary>
		void GenTestForInts(DecimalLiteral record);

		/// <summary>Takes record 2206.</summary>
		void GenerateCall(GeoJsonPoint record);

		/// <summary>Takes record 442.</summary>
		void GetBlobRequest(FieldsSample record);

		/// <summary>Takes record 92.</summary>
		void GetBookmarks(SeqReadResult record);

		/// <summary>Takes record 351.</summary>
		void GetCORVersion(InvalidLogger record);

		/// <summary>Takes record 151.</summary>
		void GetCellBox(TimerType record);

		/// <summary>Takes record 2194.</summary>
		void GetConventions(AccountDebited record);

		/// <summary>Takes record 2187.</summary>
		void GetDoubleSign(FadeInFunction record);

		/// <summary>Takes record 224.</summary>
		void GetFullText(SimpleJson record);

		/// <summary>Takes record 160.</summary>
		void GetIncrement(ActivityEx record);

		/// <summary>Takes record 2166.</summary>
		void GetLastEpochs(Model4 record);

		/// <summary>Takes record 442.</summary>
		void GetMaxPosition(FieldsSample record);

		/// <summary>Takes record 14.</summary>
		void GetPacks(byte[] data);

		/// <summary>Takes record 91.</summary>
		void GetPermissions(Interface record);

		/// <summary>Takes record 444.</summary>
		void GetQueryOrForm(LockQueueInfo record);

		/// <summary>Takes record 2199.</summary>
		void GetRandomBit(SqlDataContext record);

		/// <summary>Takes record 2147.</summary>
		void GetRope(LiteralNode record);

		/// <summary>Takes record 2152.</summary>
		void GetServer(ReaderChoice record);

		/// <summary>Takes record 437.</summary>
		void GetShared(FluentAdapter record);

		/// <summary>Takes record 89, 90, 134, 215, 237, 239, 255, 353, 450, 523, 2215, 4192, 4197, 4200.</summary>
		void GetStateAsync(XshdColor record);

		/// <summary>Takes record 439.</summary>
		void GetStructField(byte[] data);

		/// <summary>Takes record 4188.</summary>
		void GetTagsFull(BecomeShutdown record);

		/// <summary>Takes record 434.</summary>
		void GetTheType(HostArg record);

		/// <summary>Takes record 574.</summary>
		void GetTooltip(ServerUpgraded record);

		/// <summary>Takes record 77.</summary>
		void GetUnmanaged(WriteOperation record);

		/// <summary>Takes record 66.</summary>
		void GetXmlRoot(Entity3 record);

		/// <summary>Takes record 2205.</summary>
		void HandleMore(MockQnAMaker record);

		/// <summary>Takes record 2151.</summary>
		void HasChanges(XshdColor record);

		/// <summary>Takes record 222.</summary>
		void HoldItem(ThreeExtension record);

		/// <summary>Takes record 566.</summary>
		void IListInsert(NLogger record);

		/// <summary>Takes record 174.</summary>
		void IListSetItem(FakeEndpoint record);

		/// <summary>Takes record 2171.</summary>
		void IgnoreOutput(GenInterface record, Router3 sheetRefs);

		/// <summary>Takes record 140.</summary>
		void InNamespace(MessageBase record);

		/// <summary>Takes record 426.</summary>
		void IndexedCall(LambdaBase record);

		/// <summary>Takes record 42.</summary>
		void InitMembers(byte[] data);

		/// <summary>Takes record 2202.</summary>
		void IntMinValue(JsonBuffer record);

		/// <summary>Takes record 4098.</summary>
		void IsLoadAddress(EnumValues record);

		/// <summary>Takes record 81.</summary>
		void IsMember(ViewModel1 record);

		/// <summary>Takes record 2048.</summary>
		void IsSize(LinearClamped record);

		/// <summary>Takes record 40.</summary>
		void JobPaused(byte[] data);

		/// <summary>Takes record 437.</summary>
		void KillOperation(FluentAdapter record);

		/// <summary>Takes record 24.</summary>
		void LanguageBind(ProcessState record);

		/// <summary>Takes record 446.</summary>
		void ListOfNSSystem(MiscExtensions record);

		/// <summary>Takes record 134.</summary>
		void LoWord(NonRequest record);

		/// <summary>Takes record 441.</summary>
		void LoadIcon(CoffGroupSym record);

		/// <summary>Takes record 431.</summary>
		void LoadTestModule(MethodAction record);

		/// <summary>Takes record 177, 178, 180, 181, 182, 197, 240, 241, 242, 244, 245, 247, 251, 256, 2050, 2051, 2052, 2053, 2054, 2055, 2058, 2060, 2061, 2062, 2063, 2064.</summary>
		void LocateView(VaryByResource record);

		/// <summary>Takes record 449.</summary>
		void LogOutResponse(AboutPage record);

		/// <summary>Takes record 26.</summary>
		void MixedUnits(QuartzThread record);

		/// <summary>Takes record 81.</summary>
		void NoData(ViewModel1 record);

		/// <summary>Takes record 427.</summary>
		void NotifyWatches(ModelObject3 record);

		/// <summary>Takes record 2128.</summary>
		void NtlmEmailTest(InnerDest record);

		/// <summary>Takes record 2137.</summary>
		void ObjectEquals(JoinClause record);

		/// <summary>Takes record 252.</summary>
		void OnEventAsync(DateRequest record);

		/// <summary>Takes record 130.</summary>
		void OnInit(byte[] data);

		/// <summary>Takes record 317.</summary>
		void OnOrderUpdated(MainDialog record);

		/// <summary>Takes record 27.</summary>
		void OnProjections(EngineFactory record);

		/// <summary>Takes record 2049.</summary>
		void OnResumed(NotAService record);

		/// <summary>Takes record 12.</summary>
		void ParseJSONArray(byte[] data);

		/// <summary>Takes record 39.</summary>
		void ParseNumberNaN(byte[] data);

		/// <summary>Takes record 99.</summary>
		void ParseOnes(DataBuilder record);

		/// <summary>Takes record 6, 96, 1030.</summary>
		void ParsePrototype(OptionsRoute route, CheckedExpr record);

		/// <summary>Takes record 2162, 2168.</summary>
		void ParseThenBy(Foreach record);

		/// <summary>Takes record 2197.</summary>
		void PathCulture(SkillException record);

		/// <summary>Takes record 35, 547.</summary>
		void PointToPalette(ObjectData record);

		/// <summary>Takes record 2136.</summary>
		void PrintNode(HostMetaProxy record);

		/// <summary>Takes record 13.</summary>
		void ProcessWrite(byte[] data);

		/// <summary>Takes record 445.</summary>
		void PutAll(OptionInfo record);

		/// <summary>Takes record 155.</summary>
		void PutValue(byte[] data);

		/// <summary>Takes record 236.</summary>
		void QueryStructure(FakeObject record);

		/// <summary>Takes record 2164.</summary>
		void ReadAsXml(StopReader record);

		/// <summary>Takes record 133.</summary>
		void ReadAttributes(Midpoint record);

		/// <summary>Takes record 177, 178, 180, 181, 182, 197, 208, 209, 210, 213, 227, 240, 241, 242, 244, 245, 247, 251, 256, 2060, 2061, 2062, 2063, 2064.</summary>
		void ReadBinaryData(Performer record);

		/// <summary>Takes record 520.</summary>
		void ReadOutPrompt(OptionsRoute route, NoopConsumer record);

		/// <summary>Takes record 85.</summary>
		void ReadReference(byte[] data);

		/// <summary>Takes record 96.</summary>
		void ReadTypes();

		/// <summary>Takes record 2188.</summary>
		void ReadVariables(PersonOne record);

		/// <summary>Takes record 2150.</summary>
		void RemoveLeft(ExitProcessor record);

		/// <summary>Takes record 18.</summary>
		void RemoveTask(EmbossEffect record);

		/// <summary>Takes record 2150.</summary>
		void ReplaceChar2(AddFilesTo7Zip record);

		/// <summary>Takes record 425.</summary>
		void RequestStartup(MethodPattern record);

		/// <summary>Takes record 2204.</summary>
		void ResetSelection(byte[] data);

		/// <summary>Takes record 2067.</summary>
		void ResolveAsType(ParserState record);

		/// <summary>Takes record 2161.</summary>
		void RollbackTo(ThrowStatement record);

		/// <summary>Takes record 34.</summary>
		void Route1(byte[] data);

		/// <summary>Takes record 152.</summary>
		void SetHoleState(CookieValue record);

		/// <summary>Takes record 2198.</summary>
		void SetIsRequired(LeafFieldList record);

		/// <summary>Takes record 433.</summary>
		void SetPoolSize(Startup record, PropertyCase globals, FlexCel.Core.CustomNonce loadContext, Router3 sheetRefs);

		/// <summary>Takes record 430.</summary>
		void SetRawPosition(PrepareInfo record);

		/// <summary>Takes record 516.</summary>
		void SetRawValue(OptionsRoute route, BinarySubtype record);

		/// <summary>Takes record 225.</summary>
		void SetTextEffects(HslColor record);

		/// <summary>Takes record 92.</summary>
		void SetupInsert(SeqReadResult record);

		/// <summary>Takes record 549.</summary>
		void ShouldMatch(HasBytes record);

		/// <summary>Takes record 440.</summary>
		void SiteNameStatic(RelationType record);

		/// <summary>Takes record 65.</summary>
		void SpecAdd(AdalConfig record);

		/// <summary>Takes record 146.</summary>
		void StartDrag(SparkleGit record);

		/// <summary>Takes record 80.</summary>
		void StartReaders(KeywordExpr record);

		/// <summary>Takes record 1048, 1084.</summary>
		void Substitute8(AddressOp record);

		/// <summary>Takes record 2146.</summary>
		void Test3x3(ParseMaster record);

		/// <summary>Takes record 4168.</summary>
		void TestAppendText(MyObject record);

		/// <summary>Takes record 352.</summary>
		void TestBackground(byte[] data);

		/// <summary>Takes record 38.</summary>
		void TestGuidRefId(byte[] data);

		/// <summary>Takes record 205, 208, 209, 210, 213, 220, 227, 2148, 2177.</summary>
		void TestInt64RefId(MvxException record);

		/// <summary>Takes record 1054.</summary>
		void TestMapGuid(MyBitVector record);

		/// <summary>Takes record 218.</summary>
		void TestMapSByte(_Instance record);

		/// <summary>Takes record 25.</summary>
		void TestPassives(PropertySig record);

		/// <summary>Takes record 2173.</summary>
		void TestReset(TableOperation record);

		/// <summary>Takes record 41.</summary>
		void TestRgb(byte[] data);

		/// <summary>Takes record 185.</summary>
		void TestSlaveOk(NoRootModule record);

		/// <summary>Takes record 43.</summary>
		void TestStructName(byte[] data);

		/// <summary>Takes record 2211.</summary>
		void TestTarget(GetGateCount record);

		/// <summary>Takes record 2152.</summary>
		void TestTwoInts(byte[] data, EnumClass continuation);

		/// <summary>Takes record 132.</summary>
		void ToCode(byte[] data);

		/// <summary>Takes record 2059.</summary>
		void ToCommit(ColorsFixture record);

		/// <summary>Takes record 1212.</summary>
		void ToUInt(OptionsRoute route, byte[] data);

		/// <summary>Takes record 214.</summary>
		void TruncateAfter(OptionsRoute route, EmbedLevel record);

		/// <summary>Takes record 233.</summary>
		void TryHandleRedo(TaskCheckpoint record);

		/// <summary>Takes the record (BIFF2-4 loader).</summary>
		void TryHandleUndo(int first, int[] values);

		/// <summary>Takes record 2180, 2181, 2182, 2183, 2184, 2185, 2186.</summary>
		void TypeForwarder(ModelDto3 record);

		/// <summary>Takes record 17.</summary>
		void TypesMatching(byte[] data);

		/// <summary>Takes record 448.</summary>
		void UpdateEvent(MongoIndex record);

		/// <summary>Takes record 144.</summary>
		void UpdateName(ReplayNetwork record);

		/// <summary>Takes record 146.</summary>
		void VerifyBsonType(SparkleGit record);

		/// <summary>Takes record 82.</summary>
		void VerifyHost(DictionaryKey record);

		/// <summary>Takes record 128.</summary>
		void VerifyMatches(ReplayAdal record);

		/// <summary>Takes record 19.</summary>
		void VisitNew(LookupTable record);

		/// <summary>Takes record 176.</summary>
		void WaitForResult(ExitStatement record);

		/// <summary>Takes record 512.</summary>
		void WithConversion(CorSymVarFlag record);

		/// <summary>Takes record 211.</summary>
		void WithState(ThreadScope record);

		/// <summary>Takes record 154, 156, 2200.</summary>
		void WriteNull(MapEntry record);
	}
}
