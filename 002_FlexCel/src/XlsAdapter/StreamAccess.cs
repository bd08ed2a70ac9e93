/*
 * Reads a record stream from PreJitGrant and hands each decoded record to EntryField. The stream
 * reads one record at a time. CallbackSwitch.IsFull holds the current record id and
 * CallbackSwitch.AnyElement its data length. A buffer of that length goes to
 * PreJitGrant.TestMethod1, and the next header is then fetched with TestMethod1(HasText,
 * SmtpServer). When IsPreserveSig is true, a synthetic record with id 10 and length 0 is set up
 * instead. Records with ids 60, 1084, 2066, 2165, 2175 or 2207 that follow a record are chained
 * onto it as its continuation. DefaultEncoding, BiffConverter and CurrentWidget are shared state
 * carried from record to record. Id-28 records are buffered per sheet and written in TransferTo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;


#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace FlexCel.XlsAdapter
{
	internal sealed class StreamAccess: PointData
	{
		/// <summary>
		/// Starts as the constructor's encoding, or code page 1252 when none is given. Record 66
		/// can replace it, and GetSpan can set it to null, but only while Postorder is false. A
		/// null value changes how record 1054 is built and is what GetVisible and OptionalAmount
		/// then return as their fallback.
		/// </summary>
		private Encoding DefaultEncoding;
		/// <summary>
		/// Caches the Encoding chosen for each byte id computed in OptionalAmount, so GetVisible
		/// runs at most once per id.
		/// </summary>
		private readonly PartialInvoker BiffConverter;
		/// <summary>
		/// Shared list passed to MsgMessage.AddCollection in IsVoid and to EntryField.ReadCss.
		/// DefineParam updates every entry in it.
		/// </summary>
		private readonly TokenHelpers Views;
		/// <summary>
		/// Holds the last id-93 record whose GetCompiler() is Picture. Record 127 consumes it and
		/// resets it, and WriteBody clears it after any other record id.
		/// </summary>
		private WidgetId1 CurrentWidget;

		[Borrower]
		internal TiltBehavior PreJitGrant;
		[Borrower]
		internal APersistentMap BestFitEnabled;
		[Borrower]
		internal BsonUtils Colorizer;
		/// <summary>
		/// Id-28 records grouped by the value of MyClass when each was read. They stay here until
		/// TransferTo writes them, using key + 1 as the sheet.
		/// </summary>
		private readonly Dictionary<int, List<SZARRAY>> PreferredPath = new Dictionary<int, List<SZARRAY>>();

		[Borrower]
		private readonly ExcelFile AddTarget;
		/// <summary>
		/// True only when the constructor received an explicit encoding. It then stops
		/// TestTwoInt32s and GetSpan from changing DefaultEncoding.
		/// </summary>
		private readonly bool Postorder;

		/// <summary>
		/// ListenState goes to the base constructor (with its MeetingLink as well) and is also kept
		/// as AddTarget, which comments, encodings and ActiveFileName are resolved against.
		/// </summary>
		internal StreamAccess(TiltBehavior WrappedStream, BsonReader Source, JsonArray Sublabel, ExcelFile ListenState, APersistentMap AdornerName, BsonUtils SubComponentsStr, AutoHideBox BytesStringFooter, TXlsBiffVersion FontSlot, ListingContext CurrentClosedList, ToolBarButton PanelAlign, Encoding LeftPadding, OwinHttpWriter EnglishContext): base (Sublabel, ListenState, BytesStringFooter, FontSlot, Source, 
			CurrentClosedList, PanelAlign, ListenState.MeetingLink, EnglishContext)
		{
			PreJitGrant = WrappedStream;
			BestFitEnabled = AdornerName;
			Colorizer = SubComponentsStr;
			if (LeftPadding != null)
			{
				DefaultEncoding = LeftPadding;
				Postorder = true;
			}
			else 
				DefaultEncoding = EncodingHelper.GetEncoding(1252);

			Views = new TokenHelpers();
			AddTarget = ListenState;
			// BiffConverter is created last, from the base member HandlerBMock.
			BiffConverter = new PartialInvoker(HandlerBMock);
		}

		/// <summary>
		/// Performs the same header fetch every reader uses to move to the next record.
		/// </summary>
		internal override void AddPostRoute()
		{
			PreJitGrant.TestMethod1(CallbackSwitch.HasText, CallbackSwitch.SmtpServer);
		}

		internal override void PrintHashCode(int PackageNames, OwinHttpWriter PageOffset)
		{
			PreJitGrant.FirstCall(PageOffset.LoginPrompt.ShowEventIndex[PackageNames].TrueAndFalse());
		}


		public override ReliefEffect AppDomainID { get { return ReliefEffect.PluginType; } }
		/// <summary>
		/// Computed by PreJitGrant.RunSingle(3). When true, readers stop fetching headers and
		/// fabricate an id-10, zero-length record.
		/// </summary>
		internal override bool IsPreserveSig { get { return PreJitGrant.RunSingle(3); } }

		/// <summary>
		/// Pushes the UseV1MD5 and OtherMethods values of LeaseTimeout.RealmUrl into each entry of
		/// Views.
		/// </summary>
		internal override void DefineParam(FactoryHelper LeaseTimeout)
		{
			for (int i = 0; i < Views.Count; i++)
			{
				Views[i].RunAnimateShow(LeaseTimeout.RealmUrl.UseV1MD5, LeaseTimeout.RealmUrl.OtherMethods);
			}
		}

		/// <summary>
		/// Reads the current record and every following record whose id is in the continuation set,
		/// linking them with GetFieldProps, and returns the first one. ip stays the head and ipOrg
		/// the tail. WriteBody calls this only after it has seen such an id. Example: with current
		/// id 60 followed by id 10, the chain holds one node and IsFull is left at 10 for the next
		/// reader.
		/// </summary>
		internal ReaderChoice GetMethodInfo()
		{
			ReaderChoice ip = null;
			ReaderChoice ipOrg = null;
			do
			{
				int RecordID = CallbackSwitch.IsFull;
				byte[] Data = new byte[CallbackSwitch.AnyElement];
					
				PreJitGrant.TestMethod1(Data, Data.Length);
				// Ids 2057 and 225 are passed through untouched. All other records go through
				// TraceSwitch.TestAsInt32, which is given CodeColumn minus the data length, taken
				// after the read.
				if (CartIdReprompt.TraceSwitch != null && RecordID != 2057 && RecordID != 225)
					Data = CartIdReprompt.TraceSwitch.TestAsInt32(Data, PreJitGrant.CodeColumn - Data.Length, 0, Data.Length, Data.Length);

				ReaderChoice newIp = new ReaderChoice(RecordID, Data, null);
				if (ip == null)
				{
					ip = newIp;
					ipOrg = newIp;
				}
				else
				{
					ipOrg.GetFieldProps(newIp);
					ipOrg = newIp;
				}
			
				// The header must be fetched before the loop test, because the test inspects the
				// id just read.
				if (!IsPreserveSig)
				{
					PreJitGrant.TestMethod1(CallbackSwitch.HasText, CallbackSwitch.SmtpServer);
				}
				else
				{
					// With no further header, a zero-length id-10 record is fabricated. Since 10
					// is not a continuation id, this ends the loop.
					CallbackSwitch.IsFull = 10;
					CallbackSwitch.AnyElement = 0;
				}
			}
			while (CallbackSwitch.IsFull == 60 || 
				CallbackSwitch.IsFull == 2066 || 
				CallbackSwitch.IsFull == 2165 || 
				CallbackSwitch.IsFull == 2175 ||
				CallbackSwitch.IsFull == 1084 ||
				CallbackSwitch.IsFull == 2207);

			return ip;
		}

		/// <summary>
		/// Hands PreJitGrant.FirstCall the sum of CodeColumn and the pending length AnyElement,
		/// without copying the record data into a buffer.
		/// </summary>
		internal override void TestSave()
		{
			PreJitGrant.FirstCall(PreJitGrant.CodeColumn + CallbackSwitch.AnyElement);
		}

		/// <summary>
		/// Reads one record and acts only on ids 10 and 2057. An id-10 record is added raw and
		/// decrements ExprClassName, while a 2057 is added as a parsed SimpleJob1 and increments
		/// it. Example: from 0, a 2057 followed by a 10 returns the count to 0. Unlike WriteBody,
		/// this does not gather continuation records.
		/// </summary>
		internal override void SetCreator(GroupsSample DumbName, ref int ExprClassName)
		{
			int rid = CallbackSwitch.IsFull;
			byte[] Data = new byte[CallbackSwitch.AnyElement];
				
			PreJitGrant.TestMethod1(Data, Data.Length);
			if (CartIdReprompt.TraceSwitch != null && rid != 2057 && rid != 225)
				Data = CartIdReprompt.TraceSwitch.TestAsInt32(Data, PreJitGrant.CodeColumn - Data.Length, 0, Data.Length, Data.Length);

			switch (rid)
			{
				case 10: 
					DumbName.DeleteEmail(new MvxReference(rid, Data, null));
					ExprClassName--;

					break;

				case 2057:
					DumbName.DeleteEmail(SimpleJob1.ReadAsInt32Int(Data));
					ExprClassName++;

					break;
			}

			if (!IsPreserveSig)
			{
				PreJitGrant.TestMethod1(CallbackSwitch.HasText, CallbackSwitch.SmtpServer);
			}
			else
			{
				CallbackSwitch.IsFull = 10;
				CallbackSwitch.AnyElement = 0;
			}
		}


		/// <summary>
		/// Not supported by this reader, so it reports XlsErr.ErrInternal.
		/// </summary>
		internal override Scanline FormsAuth()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// Reads one record through WriteBody. Only an id-2057 record produces a result, and any
		/// other id returns null. EntryField.AmbiguousType still sees the id either way.
		/// </summary>
		internal override SimpleJob1 GetSpan()
		{
			int RecordID;
			byte[] Data;
			ReaderChoice ip;

			WriteBody(null, out RecordID, out Data, out ip);

			SimpleJob1 wbs = null;
			if ( RecordID == 2057)
			{
				wbs = SimpleJob1.ReadAsInt32Int(Data);
				// When the 16-bit values at offsets 0 and 2 are 1536 and 5, and no encoding was
				// passed in, DefaultEncoding becomes null for the rest of the read.
				if (StringPair.FromGammaValue(Data, 0) == 1536 && StringPair.FromGammaValue(Data, 2) == 5)
				{
					if (!Postorder)
					{
						DefaultEncoding = null;
					}
				}
			}

			EntryField.AmbiguousType(RecordID);
			return wbs;
		}

		internal override MvxSetupState BinaryWrite()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// Main dispatch for the current record. WriteBody reads the data, fills the DisableCaches
		/// header when one is given and collects continuations into IsCompound, and then the record
		/// id picks the EntryField call. Ids not listed here are read and skipped. Every id is
		/// finally reported to AmbiguousType.
		/// </summary>
		internal override void AddUnwrapper(ColorEnum DisableCaches, bool NamespaceURI)
		{
			int Id;
			byte[] Data;
			ReaderChoice IsCompound;
			WriteBody(DisableCaches, out Id, out Data, out IsCompound);
		    switch (Id)
			{
				case 10:
					{
						MvxReference rawRecord = new MvxReference(Id, Data, null);
						// For ids 10, 18, 19, 61, 92 and 146, NamespaceURI selects which of two
						// EntryField methods receives the record.
						if (NamespaceURI) EntryField.OfEventType(rawRecord);
						else EntryField.WasObserved(rawRecord);

						break;
					}

				case 66:
						TestTwoInt32s(Data); 
					
						break;

				case 96:
						EntryField.SetToken(); break;
		
				// MakeCaption copies the 16-bit values at offsets 2 and 4 into DisableCaches. The
				// string at offset 20 is then re-encoded by IsRegistered, using the encoding that
				// OptionalAmount derives from that same value at offset 4.
				case 6: MakeCaption(DisableCaches, Data); EntryField.TestComparing(DisableCaches,  MockData.UseFormatter(Th32ProcessID, IsRegistered(Data, 20, OptionalAmount(Data, 4)), ClassName)); break;
				case 1030: MakeCaption(DisableCaches, Data); EntryField.TestComparing(DisableCaches, MockData.DownloadText(Th32ProcessID, IsRegistered(Data, 20, OptionalAmount(Data, 4)), ClassName)); break;
				case 1212: EntryField.EmitThis(DisableCaches, IsRegistered(Data, 8, OptionalAmount(Data, 4))); break;
				case 28:
					{
						// A negative MyClass drops the record.
						if (MyClass >= 0)
						{
							List<SZARRAY> comments;	
							int ix = MyClass;
							if (!PreferredPath.TryGetValue(ix, out comments))
							{
								comments = new List<SZARRAY>();
								PreferredPath.Add(ix, comments);
							}
							// Decoded with whatever DefaultEncoding is current at read time, not
							// when TransferTo writes it.
							comments.Add(new SZARRAY(Data, DefaultEncoding));
						}
						break;
					}

				case 133: EntryField.FromHex(new UpdateCommand(StringPair.StubFile(Data, 0), StringPair.FromGammaValue(Data, 4), UshortParser.ResolveType(false, Data, 6, DefaultEncoding))); break;
				case 33:
				case 545: EntryField.SetEntryPoint( Shorthand.GetBlobName(Th32ProcessID, Id, IsRegistered(Data, 12, DefaultEncoding), ClassName)); break;

				case 513: MakeCaption(DisableCaches, Data); EntryField.Transition(DisableCaches, StringLiteral.Tooltip); break;
				case 517: MakeCaption(DisableCaches, Data); EntryField.Transition(DisableCaches, new OAuthToken(Data)); break;
				case 515: MakeCaption(DisableCaches, Data); EntryField.Transition(DisableCaches, new QualifiedType(Data)); break;
				case 190: EntryField.TryEvaluateIf(DisableCaches, new SeatAssignment(Id, Data, HandlerBMock, IsCompound)); break;
				case 189: EntryField.TryEvaluateIf(DisableCaches, new AlbumCase(Id, Data, HandlerBMock, IsCompound)); break;
				case 638: MakeCaption(DisableCaches, Data); EntryField.Transition(DisableCaches, new CommandBuilder(Data)); break;
  
				case 519: EntryField.CompareScalar(DisableCaches, new ArraySeq_sbyte(TestJoinConfig(true, Data, 0, DefaultEncoding))); break;
				case 224:
					// Besides adding the record, this updates SharedKey from the data and counts
					// the record in DbConfig.
					EntryField.TestWriteByte(new ClientOptions(Id, Data, BestFitEnabled, Colorizer, HandlerBMock, DefaultEncoding));
					FakeViewModel.PointsEqual(Data, ref SharedKey);
					DbConfig++;
					break;
				case 2173: EntryField.TablesHeap(new StaticContent(Data, IsCompound)); break;
				case 2172: EntryField.JoinScopes(new FakeViewModel(Data)); break;

				case 49: EntryField.TestLogicalNot(new ReactiveObject(Id, Data, DefaultEncoding)); break;
				case 1054:
					// A null DefaultEncoding, set by GetSpan, makes the record be built from the
					// raw data. Otherwise the string from offset 2 is decoded with the current
					// encoding.
					if (DefaultEncoding == null)
					{
						EntryField.Lines1(new MySubSource(Id, Data));
					}
					else
					{
						EntryField.Lines1(new MySubSource(TestJoinConfig(false, Data, 2, DefaultEncoding), StringPair.FromGammaValue(Data, 0), AddTarget.RecoveryMode, AddTarget.ActiveFileName));
					}
					break;

				case 146: if (NamespaceURI) EntryField.MaskGamma(new Severity(Id, Data, IsCompound)); else EntryField.CountSnapshot(new Severity(Id, Data, IsCompound)); break;
				case 659: EntryField.AsSingleLine(new QiskitDriver(Id, Data, HandlerBMock, DefaultEncoding)); break;

				case 2194: EntryField.LogExpected(new SimpleMessage(Id, Data, IsCompound)); break;
				case 516: MakeCaption(DisableCaches, Data); EntryField.GetSummary(DisableCaches, new SortBy(UshortParser.CreateObject(true, Data, 6, OptionalAmount(Data, 4)))); break;
				case 214: MakeCaption(DisableCaches, Data); EntryField.IntValueBasic(DisableCaches, new PersonElement(FormatLong(Data))); break;

				case 520: EntryField.IanaToWindows(DisableCaches, new RestFnImpl(Data, HandlerBMock)); break;
				case 24: EntryField.FillProperties(ValidState(Id, Data)); break;

				case 566: EntryField.Important(MatcherHelpers.IsDeleteLeft(Id, Data)); break;


				// A continuation id that follows a record is absorbed by WriteBody, so a 60
				// reaches here only as a current record that was not absorbed, and it is reported
				// as ErrExcelInvalid.
				case 60: XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); break;
						
				case 21: EntryField.ReverseMap(UshortParser.CreateObject(false, Data, 0, DefaultEncoding)); break;
				case 20: EntryField.SameValue(UshortParser.CreateObject(false, Data, 0, DefaultEncoding)); break;

				case 43: EntryField.GetFilenames(Data); break;
				case 38: EntryField.ReplyEmail(Data); break;
				case 39: EntryField.RetrieveData(Data); break;
				case 40: EntryField.CreateTextNode(Data); break;
				case 41: EntryField.QueryStructure(Data); break;

				case 161:EntryField.EmitInstance(new IntIComparer(Id, Data, IsCompound)); break;
				
				case 42:EntryField.ReadAcl(Data); break;
				
				case 132:
					EntryField.FindOrder(Data); break;
				case 131:
					EntryField.GetBlendOps(Data); break;
				case 129:
					EntryField.OptionalComma(Data); break;
				case 229:
					EntryField.TestTarget(new CorMethodAttr(Id, Data, IsCompound)); break;
				case 23:
					GlobalIsAlias(Data); break;
				case 140:
					EntryField.CreateTagSpans(new FirstChrome(Id, Data, IsCompound)); break;
				case 61:
					if (NamespaceURI) EntryField.ComputeCtor(new StubConnection(Id, Data, IsCompound)); else EntryField.PrependIndexed(new StubConnection(Id, Data, IsCompound));
					break;
				case 574:
					EntryField.BaseTestMethod(DecodeRot13(Data)); break;
				case 65:
					EntryField.GetIntProperty(new WriterNode(Id, Data)); break;
				case 29:
					EntryField.TestCInt32Id(new ReadAllResult(Id, Data, IsCompound)); break;
				case 160:
					EntryField.UploadFields(new DateTimeHelper(Id, Data, IsCompound)); break;
				case 128:
					EntryField.EnumLiftUp(new ControllerBase(Id, Data, IsCompound)); break;
				case 97:
					EntryField.AppendResults(Data); break;
				case 27:
					// Ids 27 and 26 expand their 2-byte entries into 6-byte entries through
					// TestPopFirst before the record is built.
					EntryField.ToRequestValue(new GuidController(Id, TestPopFirst(Data), IsCompound)); break;
				case 26:
					EntryField.ListOfT(new Output(Id, TestPopFirst(Data), IsCompound)); break;
				case 125:
					// Sets the bit with value 2 in the 16-bit word at offset 8, in place, before
					// the record is built.
					FirstActions(ref Data);
					EntryField.OnSelectAll(new LRUCache(Id, Data, HandlerBMock, IsCompound)); break;
				case 85:
					EntryField.FindEventNode(Data); break;
				case 153:
					EntryField.GetMessages(Data); break;
				case 549:
					EntryField.IsOpen(new StringEmitter(Id, Data, IsCompound)); break;

				case 4097:
					EntryField.WriteRegex(Data); break;

				case 47:
					// Id 47 is reported as XlsErr.ErrNotSupportedEncryption.
					XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption); break;

				case 18:
				{
					if (NamespaceURI) EntryField.HexValue(new ThreadSym32(Id, Data, IsCompound)); else EntryField.PurgeDocuments(new ThreadSym32(Id, Data, IsCompound));
					break;
				}
				case 25:
					EntryField.GetGacPaths(new RegexConverter(Id, Data, IsCompound));
					break;

				case 99:
					EntryField.RightShift(new NullableValues(Id, Data, IsCompound));
					break;

				case 221:
					EntryField.TestCStringId(new CompileContext(Id, Data, IsCompound));
					break;

				case 19:
					{
						if (NamespaceURI) EntryField.AddToHashtable(new HoganServices(Id, Data, IsCompound)); else EntryField.RegisterArray(new HoganServices(Id, Data, IsCompound));
						break;
					}

				case 134:
					EntryField.ToggleOption(new MacNewLine(Id, Data, IsCompound));
					break;

				case 92:
					{
					    // Builds a fresh 112-byte zeroed record and carries over only the string
					    // decoded from offset 0.
					    InstanceProxy rawRecord = new InstanceProxy(Id, new byte[112], null)
					                              {
					                                  FindAppData =
					                                      TestJoinConfig(false, Data, 0, DefaultEncoding)
					                              };
					    if (NamespaceURI) EntryField.DecompileEvent(rawRecord); else EntryField.EnsureIndex(rawRecord);
						break;
					}

				case 91:
					EntryField.DecryptMessage(new EnumeratorSeq(Id, UshortParser.CreateObject(false, Data, 4, DefaultEncoding), IsCompound));
					break;

				case 431:
					EntryField.AtomHeadOfWord(new TriggerUtils(Id, Data, IsCompound));
					break;

				case 444:
					EntryField.CreateContract(new DockerOutline(Id, Data, IsCompound));
					break;

				case 141:
					EntryField.Restore(Data);
					break;

				case 34:
					EntryField.PeekLast(Data);
					break;

				case 64:
					EntryField.GetStackTrace(Data);
					break;

				case 439:
					EntryField.TestAnd(Data);
					break;

				case 14:
					EntryField.TestGetMore(Data);
					break;

				case 218:
					EntryField.InsertAll(new BindResult(Id, Data, IsCompound));
					break;

				case 13:
					EntryField.SingleModule(Data);
					break;
				case 12:
					EntryField.TestOfTypeD(Data);
					break;
				case 15:
					EntryField.GetSafeField(Data);
					break;
				case 17:
					EntryField.MarkLabel(Data);
					break;
				case 16:
					EntryField.MarkAsReserved(Data);
					break;

				case 95:
					EntryField.GetIntOptional(Data);
					break;
				case 130:
					EntryField.ValidateMonth(Data);
					break;

				case 93:
					{
						WidgetId1 fRec = new WidgetId1(Data, AddTarget, IsCompound, DefaultEncoding);
						// Only Picture objects are remembered for a following id-127 record.
						if (fRec.GetCompiler() == TObjectType.Picture) CurrentWidget = fRec;
						EntryField.GenLetFnInits(fRec);
						break;
					}

				case 127:
					// The id-127 record is paired with the remembered Picture, or with null when
					// the previous record was not one, and the pairing is then cleared.
					EntryField.ReadCss(new OpenIdButton(Data, CurrentWidget, IsCompound), DefaultEncoding, 5, Views, null);
					CurrentWidget = null;
					break;

				case 171:
					EntryField.DoFindOne(Data);
					break;
			}

			EntryField.AmbiguousType(Id);
		}

		/// <summary>
		/// Common reader used by AddUnwrapper, GetSpan and CalculateJDate. It copies the id and
		/// data out, and applies TraceSwitch except for ids 2057 and 225. When PointerAddress is
		/// given, it resets its fields. It then fetches the next header, and if that header's id is
		/// a continuation id, GetMethodInfo reads the whole chain into ExprParams. Otherwise
		/// ExprParams stays null.
		/// </summary>
		private void WriteBody(ColorEnum PointerAddress, out int TileWidth, out byte[] ResourceManager, out ReaderChoice ExprParams)
		{
			TileWidth = CallbackSwitch.IsFull;
			ResourceManager = new byte[CallbackSwitch.AnyElement];
				
			PreJitGrant.TestMethod1(ResourceManager, ResourceManager.Length);
			ExprParams = null;
			if (CartIdReprompt.TraceSwitch != null  && TileWidth != 2057 && TileWidth != 225)
				ResourceManager = CartIdReprompt.TraceSwitch.TestAsInt32(ResourceManager, PreJitGrant.CodeColumn-ResourceManager.Length, 0, ResourceManager.Length, ResourceManager.Length);

			if (PointerAddress != null)
			{
				// Records of 2 bytes or fewer set Responses to 0.
				if (ResourceManager.Length > 2)
					PointerAddress.Responses = BitConverter.ToUInt16(ResourceManager, 0);
				else
					PointerAddress.Responses = 0;

				PointerAddress.HTBOTTOMLEFT = 0;
				PointerAddress.IsHealthy = 0;
			}
			
			// This must come after the data is consumed, because GetMethodInfo starts reading at
			// the record that was just fetched.
			if (!IsPreserveSig)
			{
				PreJitGrant.TestMethod1(CallbackSwitch.HasText, CallbackSwitch.SmtpServer);
				switch (CallbackSwitch.IsFull)
				{
					case 60:
					case 1084:
					case 2066:
					case 2165:
					case 2175:
					case 2207:
						ExprParams = GetMethodInfo(); break;
				}
			}
			else
			{
				CallbackSwitch.IsFull = 10;
				CallbackSwitch.AnyElement = 0;
			}

			// The Picture kept in CurrentWidget stays alive across exactly one record, and only
			// when that record is id 127.
			if (TileWidth != 127)
				CurrentWidget = null;
        }

		/// <summary>
		/// Reads and discards one record, including its continuations, reports its id and always
		/// returns null.
		/// </summary>
		internal override MvxSetupState CalculateJDate(ColorEnum RootUrl)
		{
			int Id;
			byte[] Data;
			ReaderChoice IsCompound;

			WriteBody(RootUrl, out Id, out Data, out IsCompound);

			EntryField.AmbiguousType(Id);

			return null;
		}

		/// <summary>
		/// Writes the buffered id-28 records as comments after the base transfer. Each key k
		/// selects sheet k + 1, and each comment gets standard properties with an anchor from
		/// AutofitComment. The buffer is then cleared, and the sheet that was active on entry is
		/// restored.
		/// </summary>
		internal override void TransferTo()
		{
			base.TransferTo();
			
			int s = AddTarget.ActiveSheet;
			foreach (int col in PreferredPath.Keys)
			{
				List<SZARRAY> comments;
				if (!PreferredPath.TryGetValue(col, out comments)) continue;
				AddTarget.ActiveSheet = col + 1;
				foreach (SZARRAY rec in comments)
				{
					TCommentProperties props = TCommentProperties.CreateStandard(rec.Batch, rec.WindowInput, AddTarget);
					props.Anchor = AddTarget.AutofitComment((TRichString)rec.InString, 1.6, false, 1.2, 0, props.Anchor);
					AddTarget.SetComment(rec.Batch, rec.WindowInput, rec.InString, "", props);
				}
			}

			PreferredPath.Clear();
			if (AddTarget.ActiveSheet != s) AddTarget.ActiveSheet = s; //Restore the sheet
		}

		#region Functions
		/// <summary>
		/// Example: a word of 1 at offset 8 becomes 3, and a word already holding 2 is unchanged.
		/// </summary>
		private void FirstActions(ref byte[] VolumeInfo)
		{
			StringPair.AddLineItem(VolumeInfo, 8, StringPair.FromGammaValue(VolumeInfo, 8) | 2);
		}

		/// <summary>
		/// Does nothing when no header object is supplied. When HandlerBMock exists, it remaps the
		/// value read from offset 4.
		/// </summary>
		private void MakeCaption(ColorEnum PrimaryColor, byte[] SpaRoom14)
		{
			if (PrimaryColor == null) return;
			PrimaryColor.HTBOTTOMLEFT = StringPair.FromGammaValue(SpaRoom14, 2);
			PrimaryColor.IsHealthy = StringPair.FromGammaValue(SpaRoom14, 4);

			if (HandlerBMock != null) PrimaryColor.IsHealthy = HandlerBMock.GetScanner(PrimaryColor.IsHealthy);
		}

		private void GlobalIsAlias(byte[] Filepath)
		{
		}

		/// <summary>
		/// Parses a record with a 14-byte fixed part followed by variable fields. Byte 2 is an
		/// optional single character. Byte 3 is the length of a name at offset 14, and the 16-bit
		/// value at 4 is the length of an encoded part after the name. Bytes 10 to 13 give the
		/// lengths of four optional trailing strings. BinaryRepresentation is the running offset
		/// past 14. Example: a name length of 4 and a part length of 7 put the first trailing
		/// string at 14 + 11 = 25.
		/// </summary>
		private FakeFileSystem ValidState(int RotationX, byte[] Backend)
		{
			int PPaperSize = StringPair.FromGammaValue(Backend, 0);

			string HeaderString = null;
			if (Backend[2] != 0)
				HeaderString = Convert.ToString((char)Backend[2], CultureInfo.InvariantCulture);

			int BinaryRepresentation = 0;
			string MacroName = null;
			if (Backend[3] > 0)
				MacroName = UshortParser.OnHidden(false, Backend, 14, Backend[3], DefaultEncoding);
			
			BinaryRepresentation += Backend[3];

			CodeMappings CComponents;
			// When the data ends right after the name, an empty CodeMappings is used and the
			// offset does not move.
			if (14 + BinaryRepresentation >= Backend.Length)
				CComponents = new CodeMappings(null);
			else
			{
				bool MacroRecording;
				int SymbolRange;
				bool MacroRunning;
				byte[] EntryP = IsVoid(Backend, 14 + BinaryRepresentation, StringPair.FromGammaValue(Backend, 4), out SymbolRange, DefaultEncoding);

				CComponents = TypeSpecTable.ProcessChar(Th32ProcessID, -1, -1, EntryP, 14 + BinaryRepresentation, SymbolRange, true, ClassName, out MacroRecording, out MacroRunning);
				BinaryRepresentation += StringPair.FromGammaValue(Backend, 4);
			}

            // The 16-bit value at offset 8 is stored minus one, so a stored 1 yields 0.
            int SplitDebug = StringPair.FromGammaValue(Backend, 8) - 1;

			string FooterString = null;
            // Each trailing string is read only if bytes remain and its length byte is nonzero,
            // which keeps short records from reading past the end.
            if (14 + BinaryRepresentation < Backend.Length && Backend[10] > 0)
			{
				FooterString = UshortParser.OnHidden(false, Backend, 14 + BinaryRepresentation, Backend[10], DefaultEncoding);
				BinaryRepresentation += Backend[10];
			}

			string ExecuteSQL = null;
			if (14 + BinaryRepresentation < Backend.Length && Backend[11] > 0)
			{
				ExecuteSQL = UshortParser.OnHidden(false, Backend, 14 + BinaryRepresentation, Backend[11], DefaultEncoding);
				BinaryRepresentation += Backend[11];
			}

			string Teacher = null;
			if (14 + BinaryRepresentation < Backend.Length && Backend[12] > 0)
			{
				Teacher = UshortParser.OnHidden(false, Backend, 14 + BinaryRepresentation, Backend[12], DefaultEncoding);
				BinaryRepresentation += Backend[12];
			}


			string FieldName = null;
			if (14 + BinaryRepresentation < Backend.Length && Backend[13] > 0)
			{
				FieldName = UshortParser.OnHidden(false, Backend, 14 + BinaryRepresentation, Backend[13], DefaultEncoding);
				BinaryRepresentation += Backend[13];
			}


			return new FakeFileSystem(RotationX, CComponents, PPaperSize, MacroName, HeaderString, SplitDebug, FooterString, ExecuteSQL, Teacher, FieldName, (string)null);
		}

		/// <summary>
		/// Copies the 16-bit values at offsets 0, 2 and 4 into a new TypeSearchMode.
		/// </summary>
		private TypeSearchMode DecodeRot13(byte[] ForeignKeysSql)
		{
			return new TypeSearchMode(false)
			{ChildProperty = StringPair.FromGammaValue(ForeignKeysSql, 0), Factor = StringPair.FromGammaValue(ForeignKeysSql, 2), PolyOuts = StringPair.FromGammaValue(ForeignKeysSql, 4)};
		}

		/// <summary>
		/// Reads a 16-bit length at Abbreviated and re-encodes the bytes that follow it through
		/// IsVoid. It then overwrites that length field with the length IsVoid reports, so the
		/// returned array is self-consistent.
		/// </summary>
		private byte[] IsRegistered(byte[] SeatName, int Abbreviated, Encoding ServerVersion)
		{
			int sLen;
			byte[] OpNeg1 = IsVoid(SeatName, Abbreviated + 2, StringPair.FromGammaValue(SeatName, Abbreviated), out sLen, ServerVersion);

			StringPair.AddLineItem(OpNeg1, Abbreviated, sLen);
			return OpNeg1;
		}

		/// <summary>
		/// Parses Opener bytes starting at PendingRequest with MsgMessage, then allocates a new
		/// array of PendingRequest + SerializedType bytes. The untouched prefix is copied in and
		/// the serialized form written after it. Employer is that serialized size minus
		/// LastCallToGo. Example: a prefix of 22, a size of 30 and a LastCallToGo of 4 give
		/// Employer 26.
		/// </summary>
		private byte[] IsVoid(byte[] ClientState, int PendingRequest, int Opener, out int Employer, Encoding RelevantFormat)
		{
			MsgMessage Events = new MsgMessage();
			Events.AddCollection(ClientState, PendingRequest, PendingRequest + Opener, Views, null, CV_LVARFLAGS.Families, RelevantFormat, 5, false);

			int neededSize = Events.SerializedType;
			byte[] OpNeg1 = new byte[PendingRequest + neededSize];
			Array.Copy(ClientState, 0, OpNeg1, 0, PendingRequest);

			Events.IsInReplace2(OpNeg1, PendingRequest);

			Employer = OpNeg1.Length - PendingRequest - Events.LastCallToGo;

			return OpNeg1;
		}

		/// <summary>
		/// Data shorter than Political + 2 bytes falls back to DefaultEncoding. Otherwise the
		/// 16-bit value at Political is mapped to a byte id through BiffConverter, which is
		/// consulted first and filled from GetVisible on a miss.
		/// </summary>
		private Encoding OptionalAmount(byte[] SourceFiles, int Political)
		{
			if (SourceFiles == null || SourceFiles.Length < Political + 2) return DefaultEncoding;

			byte encId = BiffConverter.SetUri(AddTarget, StringPair.FromGammaValue(SourceFiles, Political));
			Encoding e;
			if (BiffConverter.OverrideMethod(encId, out e)) return e;

			e = GetVisible(encId);
			BiffConverter.AddDefaultItem(encId, e);
			return e;
		}

		/// <summary>
		/// Maps listed byte ids to fixed code pages. Id 0 and any unlisted id return
		/// DefaultEncoding, which may be null.
		/// </summary>
		private Encoding GetVisible(byte AnimalProperty)
		{
			switch (AnimalProperty)
			{
				case 0: return DefaultEncoding;
				case 128: return EncodingHelper.GetEncoding(932);
				case 129: return EncodingHelper.GetEncoding(949);
				case 134: return EncodingHelper.GetEncoding(936);
				case 136: return EncodingHelper.GetEncoding(950);
				case 161: return EncodingHelper.GetEncoding(1253);
				case 162: return EncodingHelper.GetEncoding(1254);
				case 177: return EncodingHelper.GetEncoding(1255);
  				case 178: return EncodingHelper.GetEncoding(1256);
 				case 186: return EncodingHelper.GetEncoding(1257);
 				case 204: return EncodingHelper.GetEncoding(1251);
 				case 238: return EncodingHelper.GetEncoding(1250);
 				default: return DefaultEncoding;
			}
		}

		/// <summary>
		/// Keeps the first 6 bytes, re-serializes the string at offset 6 through StopBuilder, and
		/// then writes the count byte found after it as a 16-bit value. Each following byte pair is
		/// widened into two 16-bit values. Example: displayLen 10 and display 2 give 6 + 10 + 2 + 8
		/// = 26 bytes.
		/// </summary>
		private byte[] FormatLong(byte[] Counter8)
		{
			string locationref = UshortParser.ResolveType(true, Counter8, 6, OptionalAmount(Counter8, 4));

			StopBuilder bd = new StopBuilder(JsonToken.TheContentType,	locationref, (TRTFRun[])null, false);

			int fLocLength = StringPair.FromGammaValue(Counter8, 6);
			int display = Counter8[8 + fLocLength];

			int displayLen = bd.ReadIdent();

			byte[] OpNeg1 = new byte[6 + displayLen + 2 + 4 * display];
			Array.Copy(Counter8, 0, OpNeg1, 0, 6);

			bd.MyMethod(OpNeg1, 6);
			StringPair.AddLineItem(OpNeg1, 6 + displayLen, display);

			for (int c = 0; c < display; c++)
			{
				StringPair.AddLineItem(OpNeg1, 6 + displayLen + 2 + c * 4, Counter8[8 + fLocLength + 1 + c * 2]); 
				StringPair.AddLineItem(OpNeg1, 6 + displayLen + 2 + c * 4 + 2, Counter8[8 + fLocLength + 1 + c * 2 + 1]); 
			}

			return OpNeg1;
		}

		/// <summary>
		/// Treats bytes after the first two as 16-bit entries, and a trailing odd byte is dropped.
		/// Each output entry is 6 bytes: the value, a zero word and then 255. Example: a 6-byte
		/// input yields 2 entries in 14 bytes.
		/// </summary>
		private byte[] TestPopFirst(byte[] ReturnToken)
		{
			int ChildrenAmount = (ReturnToken.Length - 2)/2;

			byte[] OpNeg1 = new byte[2 + 6 * ChildrenAmount];
			StringPair.AddLineItem(OpNeg1, 0, ChildrenAmount);

			for (int c = 0; c < ChildrenAmount; c++)
			{
				StringPair.AddLineItem(OpNeg1, 2 + c * 6, StringPair.FromGammaValue(ReturnToken, 2 + c * 2));
				StringPair.AddLineItem(OpNeg1, 6 + c * 6, 255);
			}

			return OpNeg1;
		}

		private string TestJoinConfig(bool SomeDate, byte[] AsBsonSymbol, int HasPublicKey, Encoding Advanced)
		{
			return UshortParser.ResolveType(SomeDate, AsBsonSymbol, HasPublicKey, Advanced);
		}

		/// <summary>
		/// Sets DefaultEncoding from the 16-bit value at offset 0 unless Postorder is set. Values
		/// 367, 1200, 32768 and 32769 are mapped specially, and any other value is used directly as
		/// a code page number.
		/// </summary>
		private void TestTwoInt32s(byte[] SegmentsCount)
		{
			if (Postorder) return;
			int newCp = StringPair.FromGammaValue(SegmentsCount, 0);

			switch (newCp)
			{
				case 367: DefaultEncoding = EncodingHelper.ASCII; break;
				case 1200: DefaultEncoding = Encoding.Unicode; break;
				case 1 + Int16.MaxValue: DefaultEncoding = EncodingHelper.GetEncoding(10000);; break;
				case 1 + Int16.MaxValue + 1:  DefaultEncoding = EncodingHelper.GetEncoding(1252); break;
			default: DefaultEncoding = EncodingHelper.GetEncoding(newCp); break;
			}
		}
		#endregion
	}
}
