/*
 * Routes each value handed to it by a record reader into the object model: the current target
 * (WriteRoles), the owning Model4 (Super), or per-target state held in a ConfigB (Doers). Many
 * setters write to Doers.Deserialize when ReadDateTime has set it, and to WriteRoles.FnDo1 or
 * WriteRoles.BaseDictionary.StateBlocked otherwise, until OpenReadAsync clears it. CompleteItem
 * and ConvertTypeIs push and pop the target and its ConfigB on two stacks, so they must be called
 * in matched pairs. Some methods depend on earlier calls: GetReplies stores OutputFile, GetGamma
 * stores Envelope, Equality4 stores RequestMethod, and FromStringTest or IsEndToken creates
 * PRIME1. Methods that need one of these and find it missing throw through XlsMessages.
 */
#nullable disable
#pragma warning disable 108

using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The class keeps no data of its own beyond the references below and the two save stacks.
	/// Every method acts on whatever target is current when it is called.
	/// </summary>
	internal class BazView 
	{
		#region Private Members

		/// <summary>
		/// Holds the enclosing targets that CompleteItem saved. ConvertTypeIs pops them back in
		/// reverse order.
		/// </summary>
		private readonly Stack<OutputCache> TcpType = new Stack<OutputCache>();
		/// <summary>
		/// Runs in step with TcpType. Each pushed target has its ConfigB pushed here at the same
		/// moment, so both stacks always have the same depth.
		/// </summary>
		private readonly Stack<ConfigB> ResultMessage = new Stack<ConfigB>();

		[Borrower]
		private OutputCache WriteRoles;
		[Borrower]
		private XrdsPublisher Release;
		[Borrower]
		private readonly Model4 Super;
		[Borrower]
		private readonly ParseException EmptyView;

		/// <summary>
		/// State for the current target only. It is replaced with a fresh instance on each
		/// CompleteItem, so Deserialize, OutputFile, PRIME1, Envelope, RequestMethod and
		/// ExecuteButton never carry into a nested target.
		/// </summary>
		ConfigB Doers;

		[Borrower]
		internal ExPolygon LastCallNum;
		#endregion
		/// <summary>
		/// Stores the borrowed collaborators and starts with an empty ConfigB and empty save
		/// stacks.
		/// </summary>
		public BazView(OutputCache Transient, XrdsPublisher LastContact, Model4 IsAttached, ParseException IsSentinel, ExPolygon IsBinary)	
		{
			WriteRoles = Transient;
			Release = LastContact;
			Super = IsAttached;
			EmptyView = IsSentinel;		
			LastCallNum = IsBinary;

			Doers = new ConfigB();
		}

		public void CloneSlice(LoginFixture FireTimestamp)
		{
			// The last argument tells InsertScanbeam whether the current target's sheet type is
			// Chart.
			WriteRoles.Preferred.InsertScanbeam(EmptyView, WriteRoles.CurLineEnd, FireTimestamp, WriteRoles.CorAppDomain2 == TSheetType.Chart);
		}

		internal void CreateShape(byte[] SupportedTypes)
		{
			// Routing pattern used by many setters below: while ReadDateTime has set
			// Doers.Deserialize, values go to its LowerCase object, and otherwise to the target's
			// FnDo1.
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.IsMono.SetAllHeaders(Unwrap.DoMouseMove(SupportedTypes));
			}
			else
			{
				WriteRoles.FnDo1.IsMono.SetAllHeaders(Unwrap.DoMouseMove(SupportedTypes));
			}
		}

		internal void IsLocalPngUrl(byte[] HasIntent)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.IsMono.SetAllFooters(Unwrap.DoMouseMove(HasIntent));
			}
			else
			{
				WriteRoles.FnDo1.IsMono.SetAllFooters(Unwrap.DoMouseMove(HasIntent));
			}
		}

		internal void IsValidName(byte[] AllPlans)
		{
			THeaderAndFooter PreferredData;
			LongParser ExeName;

			// SetWriteRoles fills both out values. A null ExeName means there is no destination,
			// so the method returns before reading PreferredData.
			ControlColor.SetWriteRoles(AllPlans, WriteRoles, out PreferredData, out ExeName);
			if (ExeName == null) return;

			// Copies eight header and footer settings one by one onto ExeName.IsMono instead of
			// replacing the IsMono object.
			ExeName.IsMono.EvenHeader = PreferredData.EvenHeader;
			ExeName.IsMono.EvenFooter = PreferredData.EvenFooter;
			ExeName.IsMono.FirstHeader = PreferredData.FirstHeader;
			ExeName.IsMono.FirstFooter = PreferredData.FirstFooter;
			ExeName.IsMono.DiffEvenPages = PreferredData.DiffEvenPages;
			ExeName.IsMono.DiffFirstPage = PreferredData.DiffFirstPage;
			ExeName.IsMono.AlignMargins = PreferredData.AlignMargins;
			ExeName.IsMono.ScaleWithDoc = PreferredData.ScaleWithDoc;
		}
		
		internal void TestEditHue2(InvalidLogger ViewportHeight)
		{
			// Passes the Model4's CreatingStream along with EmptyView, and false as the last
			// argument, to OverflowAction.StoreKey.
			ExcelFile xls = Super.CreatingStream;
			Super.OverflowAction.StoreKey(xls, EmptyView, ViewportHeight, false);
		}

		internal void GetRwDataRVA()
		{
			Super.ParseUseMaster = true;
		}

		internal void ReadImage(PUTAttribute CurrentHeader, OPWrapper1 SQLite)
		{
			// Wraps the header's ClusterDnsJson and Undefined values with the payload in a
			// LongPair. BeginChange and MaybeBox register values through this same AssociateDH
			// call.
			Release.AssociateDH(
				new LongPair(CurrentHeader.ClusterDnsJson, CurrentHeader.Undefined, SQLite),
				CurrentHeader.Prepare2,
				EmptyView.LogEnabled
				);
		}

		
		internal void StubPipeline(PUTAttribute InputBuilders, ImageService OrderBy)
		{
			Release.ForwardChar2(OrderBy, InputBuilders, EmptyView.LogEnabled);
		}

		internal void GetReplies(PUTAttribute Privacy, ModuleReader AdjustDuration)
		{
			// Records OutputFile and DeclaredOnly first. PerformDown, RunAction, AsLine and
			// FilterMaxStack all throw later if OutputFile was never set here.
			Doers.OutputFile = AdjustDuration;
			Doers.DeclaredOnly = Privacy.Prepare2;

			// When OnStatus yields a key and PersistNull already holds a request for it, that
			// request's UserInitiated value is applied at once with BitwiseAndNot. PersistNull is
			// filled by PerformDown.
			if (AdjustDuration.OnStatus(out ulong utf16))
			{
				if (Doers.PersistNull.MakeNewVersion(utf16, out PolicyRequest PR)) AdjustDuration.BitwiseAndNot(PR.UserInitiated, AdjustDuration.PriorityClass, EmptyView.Attendees);
			}

			// Only these three record types make TestAddition(false) run. Every other current
			// record type skips it.
			switch (EmptyView.LogToConsole.ResourceLoader)
			{
				
				case XlsbRecordType.Format:
				case XlsbRecordType.FRTHeader:
				case XlsbRecordType.FutureDecl:
					EmptyView.TestAddition(false);
					break;
			}
			// Finishes through ReadImage, so the same value also goes to AssociateDH.
			ReadImage(Privacy, AdjustDuration);
		}

		internal void PerformDown(PUTAttribute Widget, byte[] Counter7)
		{
			// Precondition: GetReplies must have run for this target. Otherwise the method throws
			// ErrExcelInvalid.
			if (Doers.OutputFile == null)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			// The key comes from the stored OutputFile. If OnStatus yields none, the data counts
			// as invalid.
			if(!Doers.OutputFile.OnStatus(out ulong portableThreadPool))
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			// Builds the request from the raw bytes plus the constants 10 and 8, exactly as they
			// are given, and from the current line end's EnabledDefault.
			PolicyRequest FinalEditor = new PolicyRequest(EmptyView.WindowsCE, portableThreadPool, Counter7, 10, FakeSkillLU.DestroyCore(Counter7, 8), WriteRoles.CurLineEnd.EnabledDefault);
			
			// Hands the request to PersistNull. GetReplies queries the same PersistNull with
			// MakeNewVersion.
			Doers.PersistNull.GetStepper(FinalEditor);
			// Unlike GetReplies, this applies UserInitiated with the Prepare2 of this record's
			// header rather than with OutputFile.PriorityClass.
			Doers.OutputFile.BitwiseAndNot(FinalEditor.UserInitiated, Widget.Prepare2, EmptyView.Attendees);
		}

		
		internal void ValidateError(Heartbeat MaxRecursions)
		{
			// Same shape as CloneSlice, but inserts into SendSignal instead of Preferred.
			WriteRoles.SendSignal.InsertScanbeam(EmptyView, WriteRoles.CurLineEnd, MaxRecursions, WriteRoles.CorAppDomain2 == TSheetType.Chart);
		}

		
		internal void IsMappedByChar(ProductType ExtentHeight)
		{
			ExcelFile xls = Super.CreatingStream;
			Super.ChildObject.StoreKey(xls, EmptyView, ExtentHeight, false);
		}

		
		internal void TestLength7(PUTAttribute SpaPackage1, JsonResponse GoToFileReturn)
		{
			// The LongPair gets 0 as its middle value here, where ReadImage passes the header's
			// Undefined field.
			WriteRoles.TabPage2.TestClose(new LongPair(SpaPackage1.ClusterDnsJson, 0, GoToFileReturn), SpaPackage1.Prepare2);
		}

		
		internal void Compatible(TOle2Header SubjectFormat)
		{
			WriteRoles.CurrentAwaiter = SubjectFormat;
		}

		
		internal void GoToNextTab(ProfileFields IsAccepted)
		{
			EmptyView.UnaryPlus.PopFirst(IsAccepted);
		}

		
		internal void ReadMaxKey(ViewController CanonicalName)
		{
			Super.LayoutName.ErrorTest(CanonicalName);
		}

		
		internal void TestMinValue(MiniNode Timezone)
		{
			Super.RegisterSingle = Timezone;
		}

		
		internal void PrintMethod(MiniNode TestStreamName)
		{
			WriteRoles.IteratorBody = TestStreamName;
		}

		
		internal void ElementAt(UnionEnitity Whatever)
		{
			Super.InField = Whatever;
		}

		
		internal void Written(Sequential ContextColumn)
		{
			WriteRoles.Associations = ContextColumn;
		}

		
		internal void RunAction(WhenFooFilter AssertUser)
		{
			// Requires a prior GetReplies, like PerformDown.
			if (Doers.OutputFile == null)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			Doers.OutputFile.TextMarkers = AssertUser;
		}

		
		internal void AsLine(PUTAttribute NickNames, FieldFill ViewType)
		{
			if (Doers.OutputFile == null)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			// Passes the result of CloseAsync on the argument, not the argument itself.
			Doers.OutputFile.OnSuspending(ViewType.CloseAsync());
		}

		
		internal void DefineTypeDef(ItemsSample HasChildNodes)
		{
			// Super.Deserializers decides the destination. Between OnPreviewKeyUp and Insert,
			// items go to TestValue.FreeText, and at other times they go to Methodk.
			if (Super.Deserializers)
				Super.TestValue.FreeText.UpdateRules(HasChildNodes);
			else Super.Methodk.UpdateRules(HasChildNodes);
		}

		
		internal void OnPreviewKeyUp(ScriptCsArgs LastStatus)
		{
			// The flag is set before DefineTypeDef, so this opening item already goes to
			// TestValue.FreeText.
			Super.Deserializers = true;
			DefineTypeDef(LastStatus);
		}

		
		internal void Insert(FuncLogManager IsNonUserCode)
		{
			// The flag is cleared only after DefineTypeDef, so this closing item still lands in
			// the same list as the items before it.
			DefineTypeDef(IsNonUserCode);
			Super.Deserializers = false;
		}

		
		internal void IsValidLength(TwoSettings DeleteRole)
		{
			Super.ViewDispatcher.ArrayListTest(DeleteRole);
		}

		
		internal void ConvertToAst(BulkReadResult IsConfigurable)
		{
			// Appends. Repeated calls add duplicates rather than replacing an entry.
			LastCallNum.InEqualityRole.Add(IsConfigurable);
		}

		
		internal void ShrinkCapacity(IdMap3 IsReusable)
		{
			// Copies two fields from the argument. The argument itself is not kept.
			LastCallNum.ABSTRACT = IsReusable.Verbatim;
			LastCallNum.RequestPathKey = IsReusable.AlphaLower;
		}

		
		internal void OnTimerElapsed(EffectData MinVersion)
		{
			Super.ColumnExpires = MinVersion;
		}

		
		internal void Substitute10(DirtyFlagMap TokenId)
		{
			Super.UnderlyingList.UpdateRules(TokenId);
		}

		
		internal void GetSqlName(CustomNonce OAuthTokens)
		{
			Super.BinaryValue.UpdateRules(OAuthTokens);
		}


		
		internal void TwoTags(StartCore CountryType)
		{
			// GetSqlName, TwoTags and BeginProperty all feed the same BinaryValue collection.
			Super.BinaryValue.UpdateRules(CountryType);

		}

		
		internal void BeginProperty(Categories IsOperator)
		{
			Super.BinaryValue.UpdateRules(IsOperator);
		}

		
		internal void AtomHat2(UintParser OptionValue)
		{
			Super.IsUnique.UpdateRules(OptionValue);

		}

		
		internal void DownloadText(SelectionLayer QuotedValue)
		{
			Super.TopExpression.PerformLeft(QuotedValue);
		}

		
		internal void CloneAndSet(ProcSymMips DarkColor)
		{
			Super.RowSize = DarkColor;
		}

		
		internal void GzipEchoValue(ProcSymMips AInteger)
		{
			// Three-way choice: a SimpleJob2 target stores the value directly. Otherwise, when
			// SetReplayData is true, the value goes to InlineTok through ContainsTime, and if not,
			// it goes to the line end's RowSize.
			if (WriteRoles is SimpleJob2)
				((SimpleJob2)WriteRoles).FoldingManager = AInteger;
			else if (EmptyView.SetReplayData()) 
				ContainsTime(AInteger);
			else WriteRoles.CurLineEnd.RowSize = AInteger;
		}

		
		internal void ContainsTime(ItemsSample Workspaces)
		{
			// Common fallback for non-SimpleJob2 targets. CreateEvent, ReadTimestamp,
			// ImportString, NewDocument and EnumValueName all end up here.
			WriteRoles.InlineTok.UpdateRules(Workspaces);
		}

		
		internal void Accessors(JObject ConferenceDao)
		{
			 Super.BoolPrimitiveN = ConferenceDao;
		}

		
		internal void CreateEvent(JObject SecondaryMail)
		{
			// A SimpleJob2 target keeps the value in its own field. Any other target gets it
			// appended to InlineTok.
			if (WriteRoles is SimpleJob2)
				((SimpleJob2)WriteRoles).CacheName = SecondaryMail;
			else
			ContainsTime(SecondaryMail);
		}

		
		internal void ReadTimestamp(AQueryClause SslSettings)
		{
			if (WriteRoles is SimpleJob2)
				((SimpleJob2)WriteRoles).RepoStatus = SslSettings;
			else
			ContainsTime(SslSettings);
		}

		
		internal void HasPrimDecls(TConditionalFormatList JobStore)
		{
			Super.String3.UpdateRules(JobStore);
		}

		
		internal void GetEnvVarName(ManyRegSym2 SelectedText)
		{
			Super.String3.CreateUser(SelectedText);
		}

		internal void AcceptsAny()
		{
			// Does nothing until FromStringTest or IsEndToken has created PRIME1 for this target.
			if (Doers.PRIME1 != null) Doers.PRIME1.AsDirectInsert(Super.TopExpression, Super.UnderlyingList);
		}

		internal void BeginChange(PUTAttribute LParToken, CryptoConvert Reviews)
		{
			// The argument is evaluated against the target's ClusterDnsEnv.
			// BotServices.OverlayStatic is a static field passed by ref, so this call can change
			// state shared beyond this instance.
			EndpointModel ret = EmptyView.UnaryPlus.GetUsing(Anchor.ScavengeChunks(Reviews.VisitRuleSet(WriteRoles.ClusterDnsEnv, ref BotServices.OverlayStatic)), null);
			Release.AssociateDH(
				new LongPair(LParToken.ClusterDnsJson, LParToken.Undefined, ret),
				LParToken.Prepare2,
				EmptyView.LogEnabled
				);
		}

		internal void MaybeBox(PUTAttribute CairoColor, UIntConstant TrackingNumber)
		{
			// The cast to TRichString throws InvalidCastException if VisitRuleSet returns another
			// type.
			EndpointModel ret = EmptyView.UnaryPlus.GetNextNode((TRichString)TrackingNumber.VisitRuleSet(WriteRoles.ClusterDnsEnv, ref BotServices.OverlayStatic), EmptyView.ManagedMask);
			Release.AssociateDH(
				new LongPair(CairoColor.ClusterDnsJson, CairoColor.Undefined, ret),
				CairoColor.Prepare2,
				EmptyView.LogEnabled
				);
		}

		internal void NoEvents2(PUTAttribute Millis, IsEvent Checkout)
		{
			// Only acts when EmptyView.LogEnabled is null, the reverse of the condition the
			// AssociateDH callers pass it along for.
			if (EmptyView.LogEnabled != null) return;
			WriteRoles.ClusterDnsEnv.BothWays(Millis.Prepare2, Checkout);
		}

		
		internal void CreateMember(FakePolicy OnceProperties)
		{
			Super.Bounds.UpdateRules(OnceProperties);
		}

		
		internal void TestInt32RefId(AspHelper DataDirectory)
		{
			Super.Bounds.WhenStarted(DataDirectory);
		}

		
		internal void UpdateHash(DebugTarget WatermarkText)
		{
			// The argument is passed both as the receiver and as the first parameter.
			WatermarkText.TestLengthNine(WatermarkText, WriteRoles.ThisSym);
		}


		
		internal void FromStringTest(PutUserData TypExpression)
		{
			// Lazy creation. The first call for a target builds PRIME1 from the target's
			// CastConverters and Super, and later calls reuse it.
			if (Doers.PRIME1 == null)
				Doers.PRIME1 = new ThreeExtension(WriteRoles.CastConverters, Super);

			Doers.PRIME1.DrawChannel(TypExpression);
		}


		
		internal void HttpsRequest(DropModel FullNames, IndexMap NewEndTime, EmailAdapter TypeArgument, AddressTwo Jobgroup)
		{
			// These methods do not create PRIME1. Reaching them before FromStringTest or
			// IsEndToken throws ErrInvalidCF.
			if (Doers.PRIME1 == null)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
			
			Doers.PRIME1.Errmsg(FullNames, NewEndTime, TypeArgument, Jobgroup);
		}

		
		internal void ResolveGetter(LeafPad LastExtentSize, IndexMap AdjustTime, EmailAdapter LocalVarToken, AddressTwo OperatorName)
		{
			if (Doers.PRIME1 == null)
				XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
			
			Doers.PRIME1.TestIdentifier(LastExtentSize, AdjustTime, LocalVarToken, OperatorName);

		}

		
		internal void IsEndToken(ProviderHelper Multiply, AddressTwo AsLocalTime)
		{
			if (Doers.PRIME1 == null)
				Doers.PRIME1 = new ThreeExtension(WriteRoles.CastConverters, Super);
			
			// Passes true as the middle argument of CreateIfNeeded.
			Doers.PRIME1.CreateIfNeeded(Multiply, true, AsLocalTime);
		}

		
		internal void BreakLease(NullDispatcher Studio)
		{
			WriteRoles.OldLineCount.InputWithGuid(Studio);
		}

		
		internal void OrderBy(CommonTypes LoggerOrdinal)
		{
			// The index comes from ToInt32 on a newly constructed BsonObjectId. The entry found
			// there then runs ExecuteHooks with EmptyView.
			WriteRoles.OldLineCount[WriteRoles.OldLineCount.ToInt32(new BsonObjectId())].ExecuteHooks(EmptyView, LoggerOrdinal);
		}

		
		internal void GetGamma(Selectors Spaces)
		{
			// Kept in Doers because PutPage later needs the same object and throws when it is
			// missing.
			Doers.Envelope = Spaces;
			WriteRoles.TrueExpr.ETagHeader(Spaces);
		}

		
		internal void GetMvid(byte[] Verifier)
		{
			WriteRoles.AbStreams.HandleCount = TextSegment.EmitDispose(Verifier);
		}

		
		internal void WriteUtf8Bytes(byte[] LuisResult)
		{
			if (Doers.Deserialize != null)
			{
				// Same Deserialize or FnDo1 routing as CreateShape, applied to single fields
				// decoded from the raw bytes by PopType.CharNoCast or TextSegment.EmitDispose.
				Doers.Deserialize.LowerCase.CbRange = PopType.CharNoCast(LuisResult);
			}
			else
			{
				WriteRoles.FnDo1.CbRange = PopType.CharNoCast(LuisResult);
			}
		}

		
		internal void GetMSUserAsync(byte[] RequiresSSL)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.IsAttached = PopType.CharNoCast(RequiresSSL);
			}
			else
			{
				WriteRoles.FnDo1.IsAttached = PopType.CharNoCast(RequiresSSL);
			}
		}

		
		internal void NumberComplex(byte[] LuisActionType)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.SingleInstance = PopType.CharNoCast(LuisActionType);
			}
			else
			{
				WriteRoles.FnDo1.SingleInstance = PopType.CharNoCast(LuisActionType);
			}
		}

		
		internal void EnableReadAll(byte[] ActiveElements)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.HttpPost = PopType.CharNoCast(ActiveElements);
			}
			else
			{
				WriteRoles.FnDo1.HttpPost = PopType.CharNoCast(ActiveElements);
			}
		}

		
		internal void FindMethod(AnEvent Opener)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.PackageIds = Opener;
			}
			else
			{
				WriteRoles.FnDo1.PackageIds = Opener;
			}
		}

		
		internal void SetAutoIncPK(RgbaFixture ImportAction)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.QuoteSym = ImportAction;
			}
			else
			{
				WriteRoles.FnDo1.QuoteSym = ImportAction;
			}
		}

		
		internal void CompileQuery(byte[] PocoProperty)
		{
			WriteRoles.AbStreams.UncachedChunk = TextSegment.EmitDispose(PocoProperty);
		}

		
		internal void ShowOutput(byte[] SmtpPassword)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.Adorner = TextSegment.EmitDispose(SmtpPassword);
			}
			else
			{
				WriteRoles.FnDo1.Adorner = TextSegment.EmitDispose(SmtpPassword);
			}
		}

		
		internal void NewDictionary(byte[] SourceIds)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.QueryKeywords = TextSegment.EmitDispose(SourceIds);
			}
			else
			{
				WriteRoles.FnDo1.QueryKeywords = TextSegment.EmitDispose(SourceIds);
			}
		}

		internal void GetBytesLength(byte[] OutputValues)
		{
			// The decoded object is stored whatever it holds. Its LocalMarkA flag only decides
			// whether two LoginButton flags are cleared as well.
			AssemblyToken Owner1 = OrderStrings.Setting(OutputValues);
			WriteRoles.AbStreams.TextName = Owner1;

			if (Owner1.LocalMarkA)
			{
				// Both flags are set to false only. When LocalMarkA is false they keep their
				// earlier values.
				WriteRoles.LoginButton.Libexec = false;
				WriteRoles.LoginButton.RetryCount = false;
			}
		}

		
		internal void UnclosedString(byte[] CorEval2)
		{
			if (Doers.Deserialize != null)
			{
				// Unlike the LowerCase setters, this routing targets Transactional on the
				// Deserialize object, or StateBlocked on the target's BaseDictionary.
				Doers.Deserialize.Transactional.OpenIdLogin1 = TypeTuple.GetPrefix(CorEval2);
			}
			else
			{
				WriteRoles.BaseDictionary.StateBlocked.OpenIdLogin1 = TypeTuple.GetPrefix(CorEval2);
			}
		}

		
		internal void CheckBadFlags(WhenStep WatermarkColor)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.Transactional.LoggerType.UpdateRules(WatermarkColor);
			}
			else
			{
				WriteRoles.BaseDictionary.StateBlocked.LoggerType.UpdateRules(WatermarkColor);
			}
		}

		
		internal void AsClose(DebuggerTarget SelectNone)
		{
			// MeetingLink selects where the item is stored: the sub-object found by DebugModule,
			// or the target's Female collection.
			if (SelectNone.MeetingLink)
			{
				ModelSubObject singleArgument = WriteRoles.NoArgMethod(SelectNone.DebugModule);
				// When no sub-object matches DebugModule, the item is dropped without an error.
				if (singleArgument == null) return;
				singleArgument.LoggerType.UpdateRules(SelectNone);
			}
			else
			{
				WriteRoles.Female.UpdateRules(SelectNone);
			}
		}

	
		internal void RenderView(SimpleQuantity CallLocation)
		{
			Super.IncludeFiles.StartSearch(CallLocation);
		}
		
		internal void TestOneAddress(LeafUQuad CurrentLayer)
		{
			Super.IncludeFiles.RunCodeGen(CurrentLayer);
		}
		
		internal void IsNullOrZero(HostBase RequestGender)
		{
			Super.IncludeFiles.HasModifier(RequestGender);
		} 

		internal void ResolveType(BundlesHelper CurrentLocale)
		{
			Super.MinWorkingSet = CurrentLocale;
		}

		internal void RShiftSByte(SetChannel CompiledType)
		{
			Super.ConstantValue = CompiledType;
		}

		internal void AsCharacter(ScriptPack SpaDuration)
		{
			Super.ServerError = SpaDuration;
		}

		internal void VisitTypeIs(DeviceRequest Coffeescript)
		{
			Super.RequestData = Coffeescript;
		}
		internal void EnumProperties(ReactiveObject Called)
		{
			Super.Undispatched = Called;
        }

		internal void TablesHeap(ModelProcessor Sparkplugs)
		{
			// Writes to the last slot of ValuesSet as it stands after WithOptional returns.
			Super.WithOptional();
			Super.ValuesSet[Super.ValuesSet.Length - 1] = Sparkplugs;
		}

		internal void MissingColon(ModelProcessor TokenScope)
		{
			// Same as TablesHeap, except nothing is stored when SetReplayData is true.
			if (EmptyView.SetReplayData()) return;
			Super.WithOptional();
			Super.ValuesSet[Super.ValuesSet.Length - 1] = TokenScope;
		}
		
		internal void CompleteChunk(MyColumnMapper AuthorizeLabel)
		{
            // A new GenderRow is prepared through TestDefaults when none exists or when its first
            // entry is already filled. The value is then written to the last entry.
            if (WriteRoles.GenderRow == null || WriteRoles.GenderRow[0].Inside != null)
            {
                WriteRoles.TestDefaults();
            }
            WriteRoles.GenderRow[WriteRoles.GenderRow.Length - 1].Inside = AuthorizeLabel;

			// Records on the value whether the current target is a SimpleJob2.
			AuthorizeLabel.Discovery = WriteRoles is SimpleJob2;
        }

		internal void InPlaceDivRem(ConstantFold PageCount)
		{
            WriteRoles.ToolItem.TwoFactor = PageCount;
		}

		internal void IsEquals(SqlMessageLog WebsiteUrl)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.AvailWorkers.IndexedCall(WebsiteUrl);
			}
			else
			{
				WriteRoles.ToolItem.ColumnExtract.IndexedCall(WebsiteUrl);
			}
		}

		internal void AddSensor(HslFixture CustomerId)
		{
			WriteRoles.ToolItem.BeginColumn = CustomerId;
		}

		internal void PutUser(PdbFunction BusinessPhones)
		{
			WriteRoles.AbStreams.STACKALLOC = BusinessPhones;
		}

		internal void DefineCtor(TXlsxStringCachePoint ContentToShow)
		{
			WriteRoles.LogicalNot.LastRealChar.UpdateRules(ContentToShow);	
		}

		

		internal void GetIListCount(FormPrompt ServerVariable)
		{
			Super.LinkMetaData.UpdateRules(ServerVariable);
		}

		internal void GetBitArray(FakeInputNode Collection)
		{
			Super.LinkMetaData.UpdateRules(Collection);
		}

		internal void GenResult(TDrawingObjectData NonSerialized)
		{
			if (WriteRoles is SimpleJob2)
				((SimpleJob2)WriteRoles).Commiting = NonSerialized;
			else
			DefineCtor(NonSerialized);
		}

		internal void Test3Keys(FakeConsumer RootDirectory)
		{
			if (WriteRoles is SimpleJob2)
				((SimpleJob2)WriteRoles).Credentials = RootDirectory;
			else
			DefineCtor(RootDirectory);
		}

		internal void LowestSetBit(PluginLoader SomeField1)
		{
			if (WriteRoles is SimpleJob2)
				((SimpleJob2)WriteRoles).HandlerBMock = SomeField1;
			else
			DefineCtor(SomeField1);
		}

		internal void LoadModule(byte[] AddressTaken)
		{
            // The bytes are ignored. Only the BodyEnd flag is set.
            WriteRoles.BodyEnd = true;
		}

		

		internal void GetQueryString(StartOption LetKeyword)
		{
			if (Doers.Deserialize != null)
			{
				// While Deserialize is set, its Stringifier and Responding members stand in for
				// AbStreams.ArrayTarget and AbStreams.ZoomManually.
				Doers.Deserialize.Stringifier.CreateDbConfig(LetKeyword);
			}
			else
			{
				WriteRoles.AbStreams.ArrayTarget.CreateDbConfig(LetKeyword);
			}
		}

		
		internal void ExportGraph(Target1 AsBsonArray)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.Responding.IsEntryPoint(AsBsonArray);
			}
			else
			{
				WriteRoles.AbStreams.ZoomManually.IsEntryPoint(AsBsonArray);
			}
		}

		internal void DoJsonEscape(ParseContext LineId)
		{
			WriteRoles.LoginButton.Confirm(LineId);
		}

		internal void GetMetadata(byte[] ReleaseDate)
		{
			WriteRoles.LoginButton.PrintArgs = TypeTuple.GetPrefix(ReleaseDate);
		}

		internal void Decrypt(byte[] ReadWindow)
		{
			WriteRoles.LoginButton.ApplicationXml = TypeTuple.GetPrefix(ReadWindow);
		}

		internal void ErrorInImport(Configure StartTags)
		{
			WriteRoles.AbStreams.CommitId = StartTags;
		}

		

		internal void FindOne(ReadPage Validators)
		{
			Super.IndentCaseBody.UpdateRules(Validators);

		}

		internal void GetMapping(TypeOfField StartColumn)
		{
			Super.IndentCaseBody.UpdateRules(StartColumn);
		}

		internal void TestHours(CV_Line LogWriter)
		{
			Super.TypeAttr.UpdateRules(LogWriter);
		}

		internal void ReadDateTime(LogHost KnownTypeCode)
		{
			// From here until OpenReadAsync, every routed setter writes to this object instead of
			// the target's own members.
			_Child Ego = WriteRoles.Optimize.ModulusTest(KnownTypeCode);
			Doers.Deserialize = Ego;
		}

		internal void OpenReadAsync(WriteMode DataType)
		{
			// The argument is ignored. The only effect is to turn routing back to the target's own
			// members.
			Doers.Deserialize = null;
		}

		internal void BindProperties(byte[] InfoLink)
		{
			// Values reach only SimpleJob2 targets. For any other target they are dropped.
			if (WriteRoles is SimpleJob2)
			{
				((SimpleJob2)WriteRoles).ToAs2Pattern = TypeTuple.GetPrefix(InfoLink);
			}
		}

		internal void ImportString(SampleSignaler ContainerName)
		{
			if (WriteRoles is SimpleJob2) ((SimpleJob2)WriteRoles).NamedValue.UpdateRules(ContainerName);
			else ContainsTime(ContainerName);
		}

		internal void NewDocument(_Default MyCollection)
		{
			ContainsTime(MyCollection);
		}

		internal void EndOfLine1(NewDelegate CheckpointData)
		{
			WriteRoles.Execute.AdalCachePaths = CheckpointData;
		}

		internal void TestListOfT(NewDelegate IsZeroInteger)
		{
			Super.IsPositive.Adapters = IsZeroInteger;
		}

		internal void OnCollapsing(OperationBase DeclaredKeys)
		{
			Super.IsPositive.ViewCode = DeclaredKeys;
		}

		internal void MessagePrompt(MvxContentType CurrentSchemas)
		{
			// Guards against the null target CompleteItem can install. Tokenise, by contrast,
			// writes to Super and needs no target.
			if (WriteRoles == null) return;
			WriteRoles.Execute.TrafficDelay = CurrentSchemas;
		}

		internal void ValidateLogOn(GenericWriter CommandTimeout)
		{
			if (WriteRoles == null) return;
			WriteRoles.Execute.ReferenceRef = CommandTimeout;
		}

		internal void Tokenise(TimerScheduler Drawable)
		{
			Super.IsPositive.LoginName1 = Drawable;
        }

		internal void PushAllWrapped(TimerScheduler OptionIndex)
		{
			if (WriteRoles == null) return;
			WriteRoles.Execute.NewPos = OptionIndex;
		}

		internal void ExecuteReader(ItemsSample JustAInt32)
		{
			// A BazViewModel item becomes Execute.Friction. Every other item is appended to
			// TfPos2.
			if (JustAInt32 is BazViewModel)
				WriteRoles.Execute.Friction = (BazViewModel)JustAInt32;
			else
			WriteRoles.TfPos2.UpdateRules(JustAInt32);
		}

		internal void ReadSByte(ItemsSample StartPosition)
		{
			Super.ThreadStack.UpdateRules(StartPosition);
		}

		internal void TestSum(SeatAssignment NameCache)
		{
			Super.TestValue.SettingFilter = NameCache;
		}

		internal void PartialScope(ElementMatch MD5Checksum)
		{
			Super.TestValue.DtdNames = MD5Checksum;
		}

		internal void Substitute1(ElementMatch XrdsAutoAnswer)
		{
			WriteRoles.CurLineEnd.TestValue.DtdNames = XrdsAutoAnswer;
		}

		internal void TestMySql51(SpecificDomain CatchType)
		{
			Super.TestValue.GacEntries = CatchType;
		}

		internal void CheckVersion(DiskIo Minimize)
		{
			Super.IsPositive.SlaveOK = Minimize;
		}

		internal void AddLabel(HeadResponse LOGOUT)
		{
			Super.IsPositive.NoAttributes = LOGOUT;
		}

		internal void ShowOrFocus(byte[] LogOutput)
		{
			// The decoded value is cast to MongoServer and throws if it has another runtime type.
			Super.RecurSym = (MongoServer)TypeTuple.GetPrefix(LogOutput);
		}

		internal void ValidateHour(byte[] BuildingEngine)
		{
			Super.BeforeRequest = TextSegment.EmitDispose(BuildingEngine);
		}

		internal void ProcessRecord(byte[] SingleEntry)
		{
			Super.Analysis = TextSegment.EmitDispose(SingleEntry);
		}

		internal void MsgtryRef(byte[] NamedProperty)
		{
			Super.MaxBlockNumber = TextSegment.EmitDispose(NamedProperty);
		}

		internal void MakeSnippet(byte[] HasWidget)
		{
			// Stores the negation of the decoded flag, so a decoded true is stored as false.
			Super.DeviceSubtype = !TextSegment.EmitDispose(HasWidget);

		}

		internal void MonitorService(StaticContent PageRanges)
		{
			Super.IdConvention = PageRanges;
		}

		internal void Equality5(RepeatStyle BehaviorType)
		{
			Super.Rsclean = BehaviorType;
		}

		internal void MemberIsHidden(BindingInit IsLarge)
		{
			Super.FtCreationTime = IsLarge;
		}

		internal void DetectOperator(byte[] IsPInvokeImpl)
		{
			// Cast to TSheetCalcMode, with no range check on the decoded value.
			WriteRoles.CurLineEnd.HideBySig.ResolveButton = (TSheetCalcMode)TypeTuple.GetPrefix(IsPInvokeImpl);
		}

		internal void GetInterceptor(byte[] RotateCCW)
		{
			WriteRoles.CurLineEnd.HideBySig.IsSubscribed = TypeTuple.GetPrefix(RotateCCW);
		}

		internal void ReadSignature(byte[] EndDateTime)
		{
			Super.MultiLine = TextSegment.EmitDispose(EndDateTime);
		}

		internal void SetCultureInfo(CShellLink EndRegexType)
		{
			Super.PreDecrement = EndRegexType;
		}

		internal void LoadBaml(Router1 MaximumLength)
		{
			WriteRoles.CustomList.UpdateRules(MaximumLength);
		}

		internal void CalcLevels(Router1 MarkerColor)
		{
			Super.ExternalUrl.UpdateRules(MarkerColor);
		}

		internal void IsValidEmail(CreateDelegate DerivedPerson)
		{
			Super.OptOut = DerivedPerson;
		}

		internal void ToScalar(NancyContext ScrolledWindow)
		{
			Super.FolderClosed = ScrolledWindow;
		}

		internal void CreateArea(AppRoutes VisualLines)
		{
			Super.IndentEnumBody.UpdateRules(VisualLines);
		}

		internal void GetCommit(FakeSkill CursorPosition)
		{
			Super.ContinueLabel.UpdateRules(CursorPosition);
		}

		internal void GetNextSegment(OAuthElement WrittenEvents)
		{
			Super.SpaRoom11.UpdateRules(WrittenEvents);
		}

		internal void GetClassID(DockPosition Street2)
		{
			Super.SymbolStream.UpdateRules(Street2);
		}

		internal void SimpleCast(ColorsFixture AuthorSummary)
		{
			Super.InDocument.UpdateRules(AuthorSummary);
		}

		internal void SetupName(ProfileLevel ConsumerId)
		{
			Super.LayoutName.PushNS(ConsumerId);
		}

		internal void OnEndRead(JoinConfig AspectRatio)
		{
			Super.Mapped2 = AspectRatio;
		}

		internal void BindTo(GenProxy DateFormat)
		{
			Super.QuitRequested = DateFormat;
		}

		internal void WhenContinued(SetupFixture IsEmail)
		{
			Super.ConferenceId = IsEmail;
		}

		internal void GetDefault(byte[] UtcInstance)
		{
			Super.HideBySig.Static = TextSegment.EmitDispose(UtcInstance);
		}

		internal void MDCTest1(byte[] NameChanged)
		{
			Super.HideBySig.ToDoTask = TextSegment.EmitDispose(NameChanged);
		}

		internal void ReadEnum(byte[] TestStream)
		{
			Super.HideBySig.MustOverride = PopType.CharNoCast(TestStream);
		}

		internal void DocumentQuery(byte[] Decorator)
		{
			Super.HideBySig.VS2010Project = TextSegment.EmitDispose(Decorator);
		}

		internal void Unassign(byte[] SortFly)
		{
			WriteRoles.AbStreams.Prototype = TextSegment.EmitDispose(SortFly);
		}

		internal void AddMetadata(ErrorMsgProc JoinKeyword)
		{
			WriteRoles.AbStreams.StdErrWriter = JoinKeyword;
		}


		internal void AddContent(TrieNode Website)
		{
			WriteRoles.AbStreams.Chunk3 = Website;
		}

		internal void IsAddEvent(BinarySubtype ResizePalette)
		{
			WriteRoles.ToolItem.SessionId = ResizePalette;
		}

		internal void WithTimeout(OpenIdStrings LoginLinkText)
		{
            WriteRoles.FoldManager.UpdateRules(LoginLinkText);
		}

		internal void WriteKeyword(FnMethod ClientMode)
		{
			WriteRoles.GmailEventData.Public = ClientMode;
		}

		internal void SetSpherical(EmptyStatement PathExample)
		{
			WriteRoles.GmailEventData.OnStage.UpdateRules(PathExample);
		}

		internal void NotFinalComma(Filenative TotalBytesSent)
		{
			WriteRoles.BaseDictionary.ScreenBlendOp = TotalBytesSent;
		}

		internal void GetParentPanel(Int32ToEnum TrackingCommit)
		{
			// The type code chooses one destination. Only CallLept1 has a condition, and unmatched
			// codes go to InlineTok.
			switch (TrackingCommit.AddTypeMembers())
			{
				case XlsKf2.TypeMembers: WriteRoles.BaseDictionary.StartsWith = TrackingCommit; break;				
				case XlsKf2.Proc: WriteRoles.Female.UpdateRules(TrackingCommit); break;
				case XlsKf2.CallLept1:
					// The item is stored only while ReceivePort is empty (RestCMD is 0) and
					// Deserialize is unset. Otherwise it is discarded.
					if (WriteRoles.BaseDictionary.StateBlocked.ReceivePort.RestCMD == 0 && Doers.Deserialize == null)
					{
						WriteRoles.BaseDictionary.StateBlocked.ReceivePort.UpdateRules(TrackingCommit); 
					}
					break;
				case XlsKf2.StandardEval: WriteRoles.ProxyUri.BaseReader.UpdateRules(TrackingCommit); break;
				default: WriteRoles.InlineTok.UpdateRules(TrackingCommit); break;
			}
		}

		internal void DispatchTo(byte[] CallZone, DebuggerObject VisualLine)
		{
			// Continues only when VisualLine is null, so MaybeInit always receives null as its
			// second argument.
			if (VisualLine != null) return;
            WriteRoles.Execute.ColumnIntProp1.SetHeight(HttpHelpers.MaybeInit(CallZone, VisualLine));
        }

		internal void FormatTypeName(PathIsNull TagCacheData)
		{
			WriteRoles.BaseDictionary.InnerContext = TagCacheData;
		}

		internal void TestOfTypeB(ConfirmOrder DateWithAllDay)
		{
			WriteRoles.GossipTimeout.UpdateRules(DateWithAllDay);
		}

		internal void TestFlow(ConsoleTarget LastModified)
		{
			WriteRoles.IsEndOfStream = LastModified;
        }

		internal void IsSkip(byte[] IsRemoveOn)
		{				
            // The bytes are ignored. The only effect is setting CloseSource.
            WriteRoles.BaseDictionary.CloseSource = true;
        }

		internal void ApplyWrappers(byte[] CloseAll)
		{
			if (Doers.Deserialize != null)
			{
				Doers.Deserialize.LowerCase.IsPersistent = (QSimMeasure)TypeTuple.GetPrefix(CloseAll);
			}
			else
			{
				WriteRoles.FnDo1.IsPersistent = (QSimMeasure)TypeTuple.GetPrefix(CloseAll);
			}
		}

		internal void PrepareForEmit(SaveCommand IsRecording)
		{
			WriteRoles.Telescope.ZeroPosition = IsRecording;
		}

		internal void GetCommands(MockObj SpaRoom2)
		{ 
			WriteRoles.Telescope.KeySelector.UpdateRules(SpaRoom2);
		}
		#region Methods

		internal void JsonInput1(MockObj CausesDirty)
		{
			Super.LinkMetaData.UpdateRules(CausesDirty);
		}

		internal void NoSemiColon2(UserError ResetPeriod)
		{
			WriteRoles.Telescope.KeySelector.UpdateRules(ResetPeriod);
        }

		internal void LookupLabel(UserError MessageCounter)
		{
			Super.LinkMetaData.UpdateRules(MessageCounter);
		}

		internal void IsRLine(LastfmBase CustomType)
		{
			Super.LinkMetaData.UpdateRules(CustomType);
		}

		internal void ShortAndInt(LastfmBase SwitchToken)
		{
			WriteRoles.Telescope.KeySelector.UpdateRules(SwitchToken);
		}

		internal void ResetImports(MySQLDelegate Rocket)
		{
			WriteRoles.ProxyUri.BaseReader.UpdateRules(Rocket);
			// Marks that a ResetImports item was stored. CanProcess3 reads this flag to decide
			// where the next items go.
			Doers.ExecuteButton = true;
		}

		internal void CanProcess3(ItemsSample AppDomainID)
		{
			// An item follows ResetImports only when both TryModify checks pass and the flag is
			// still set. Otherwise the flag is cleared and the item is cast to TXlsxStringCachePoint,
			// which throws if it has a different runtime type.
			if (MySQLDelegate.TryModify(AppDomainID.InterfaceName) && MySQLDelegate.TryModify(Doers.RequestMethod) && Doers.ExecuteButton)
			{
				WriteRoles.ProxyUri.BaseReader.UpdateRules(AppDomainID);
			}
			else
			{
				// After one failed check, the flag stays cleared until ResetImports runs again.
				Doers.ExecuteButton = false;
				DefineCtor((TXlsxStringCachePoint)AppDomainID);
			}
		}

		internal void OnMouseHover(TXlsxStringCachePoint IsUnsafe)
		{
			DefineCtor(IsUnsafe);
        }

		internal void ShouldHave(ReduceProduct CorDebug)
		{
			WriteRoles.ReferenceId = CorDebug;
        }

		internal void PutBlobImpl(AfterMapAction RequestedBy)
		{
			WriteRoles.TfPos2.UpdateRules(RequestedBy);
		}

		internal void ActiveBuffer2(CV_SIGNATURE IsDefType)
		{
			WriteRoles.Female.UpdateRules(IsDefType);
		}

		internal void Test3x1(SparkleLink IsFromFile)
		{
			WriteRoles.Female.UpdateRules(IsFromFile);
		}

		internal void IsFalse(MyThing ErrorReporting)
		{
			WriteRoles.Female.UpdateRules(ErrorReporting);
		}

		
		internal void EnumValueName(PUTAttribute NoWildcardUri, SendOverHttp AXFormats)
		{
			// A SimpleJob2 target hands the value to Placed and then lets it transform against the
			// target. Other targets append it to InlineTok.
			if (WriteRoles is SimpleJob2)
			{
				((SimpleJob2)WriteRoles).Placed.TryHandlePaste(AXFormats);
				AXFormats.TransformLock(WriteRoles, NoWildcardUri, EmptyView);
			}
			else ContainsTime(AXFormats);
			
		}

		
		internal void OnOrderPlaced(int Counter3, int[] LeftExpression)
		{
			// Each positive entry is applied at position Counter3 + index, and zero or negative
			// entries are skipped. Example: Counter3 = 5 with entries [0, 3, 2] gives
			// ResetOptions(6, 3, false) and ResetOptions(7, 2, false).
			for (int it = 0; it < LeftExpression.Length; it++)
			{
				int tpType = LeftExpression[it];
				if (tpType <= 0) continue;
				WriteRoles.ResetOptions(Counter3 + it, tpType, false);
			}
		}

		internal void WriteUndefined(ProjectsSample Assets)
		{
			// Only the Chart type does anything. Every other listed type is left alone, and so are
			// unlisted values.
			switch (Assets.Test3655Case4())
			{
				case TObjectType.Undefined:
				case TObjectType.Group:
				case TObjectType.Line:
				case TObjectType.Rectangle:
				case TObjectType.Oval:
				case TObjectType.Arc:
				case TObjectType.Polygon:
				case TObjectType.Text:
				case TObjectType.Button:
				case TObjectType.Picture:
				case TObjectType.CheckBox:
				case TObjectType.OptionButton:
				case TObjectType.EditBox:
				case TObjectType.Label:
				case TObjectType.DialogBox:
				case TObjectType.Spinner:
				case TObjectType.ScrollBar:
				case TObjectType.ListBox:
				case TObjectType.GroupBox:
				case TObjectType.ComboBox:
				case TObjectType.Comment:
				case TObjectType.MicrosoftOfficeDrawing:
					break; //no action.

				case TObjectType.Chart:
					// Requires the reader to be positioned on a Chart record. Otherwise it throws
					// ErrExcelInvalid.
					if (EmptyView.LogToConsole.ResourceLoader != XlsbRecordType.Chart) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					EmptyView.LoggerTest();
					// Skips the whole embedded chart by counting nesting. Each Chart record adds
					// one and each EOF subtracts one. Example: Chart, Chart (2), EOF (1), EOF (0)
					// ends the loop after the outer EOF.
					int level = 1;
					
					while (level > 0)
					{
						EmptyView.ReplyUpdated();
						EmptyView.LoggerTest();

						if (EmptyView.LogToConsole.ResourceLoader == XlsbRecordType.Chart) level++;
						if (EmptyView.LogToConsole.ResourceLoader == XlsbRecordType.EOF) level--;
					}
					// Advances once more past the EOF that closed the outermost chart.
					EmptyView.ReplyUpdated();
					break;
			}
		}

		#endregion

		#region Helper functions
	
		internal void SecondReadMore(HookProc OrderItem, Encoding FavoriteNumber, int RotatorParent, TimeConverter EditMode, SomeClass MarginSize)
		{
			// Returns silently when there is no bookmark, when the image is not PNG or WMF, or
			// when no bytes can be read.
			if (OrderItem.Bookmark == null) return;

			if (OrderItem.ClassFinish() != TXlsImgType.Png && OrderItem.ClassFinish() != TXlsImgType.Wmf) return;
			byte[] imgBytes = OrderItem.ReadBackward();
			if (imgBytes == null) return;
			
			// A null transform is allowed. It is passed through as is, and GetTemplate receives
			// whether it exists as a flag.
			WValue objTransform = OrderItem.Bookmark.RunUpgrade(FavoriteNumber, RotatorParent, Super.Bounds, Super.EnabledDefault, EditMode, MarginSize);

			// The image is added to the target's SendSignal collection with -1, null and false
			// arguments and the Normal and Empty defaults used for a plain picture.
			WriteRoles.SendSignal.MakeJsonPut(OrderItem.Bookmark.LastMessages, imgBytes, OrderItem.ClassFinish(), OrderItem.GetTemplate(OrderItem.Bookmark.Modulo, objTransform != null, RotatorParent), false, null, WriteRoles, -1, null, false, objTransform, TJpegOrientation.Normal, TSVGBlip.Empty);

		}
	
		internal void RemoveTask(byte[] PrefSize)
		{
			// The record holds a 2-byte size and the 32-byte mask, 34 bytes in all. Bits are read
			// from offset 2, so value 255 uses byte 2 + 31 = 33.
			if (PrefSize.Length != 34) return;

			// Example: a HorizJoins value of 10 is tested in byte 2 + 10 / 8 = 3 at bit 10 % 8 =
			// 2. When that bit is set, bit 1 (value 2) of ChannelTypeTcp is cleared.
			for (int i = 0; i < WriteRoles.LoginButton.ResponseUri; i++)
			{
				ModuleKind fmt = WriteRoles.LoginButton.StartStopwatch(i);
				int val = fmt.HorizJoins;
				// Values outside 0 to 255 are never checked, so their flag is left unchanged.
				if (val >= 0 && val <= 255 && (PrefSize[2 + val / 8] & (1 << val % 8)) != 0)
					fmt.ChannelTypeTcp &= ~2;
			}
		}

		internal void HandleSee(KVPair AliasToken)
		{
			WriteRoles.StringObj = AliasToken;
		}

		internal void PreProcess(JoinInfo Checkin)
		{
			Super.Frames = Checkin;
		}

		internal void ForceAbort(JoinInfo IsWildcard)
		{
			WriteRoles.Frames = IsWildcard;
		}

		internal void FilterMaxStack(MutableClass IsArbiter)
		{
			if (Doers.OutputFile == null)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			// Requires a prior GetReplies for this target, like PerformDown.
			Doers.OutputFile.Workspace = IsArbiter;
		}

		internal void PutPage(QnAMakerDialog Dockerfile)
		{
			// RequestMethod must hold the value 440 set through Equality4, and GetGamma must have
			// stored Envelope. Either missing precondition throws ErrExcelInvalid.
			if (Doers.RequestMethod != 440)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			Selectors bl = Doers.Envelope;
			if (bl == null)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
			else
			{
                bl.ServerRegex = Dockerfile;
			}
		}

		internal void Equality4(int PersonType)
		{
			// Stored per target, so a value set for an outer target is gone inside a nested one
			// and comes back after ConvertTypeIs.
			Doers.RequestMethod = PersonType;
		}

		internal void CompleteItem(OutputCache Participant)
		{
			// Saves the outer target before switching. A null Participant is accepted, and the
			// null-guarded setters then do nothing.
			TcpType.Push(WriteRoles);
			WriteRoles = Participant;
			Release = WriteRoles == null? null : WriteRoles.ClusterDnsEnv;

			ResultMessage.Push(Doers);
			// A fresh ConfigB means the nested target starts with no Deserialize, OutputFile,
			// PRIME1 or Envelope.
			Doers = new ConfigB();
		}

		internal void ConvertTypeIs()
		{
			// Must match an earlier CompleteItem. Stack.Pop throws InvalidOperationException when
			// nothing was saved.
			WriteRoles = TcpType.Pop();
			Release = WriteRoles == null? null : WriteRoles.ClusterDnsEnv;
			Doers = ResultMessage.Pop();
		}

		internal void IntDefault(ConnectionData IsMain)
		{
			// Only a SimpleJob2 target can take this value. Any other target makes it throw
			// ErrExcelInvalid.
			if (!(WriteRoles is SimpleJob2))
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((SimpleJob2)WriteRoles).Minimized.ShowWebPage(EmptyView, IsMain);
		}
		#endregion
	}

}
