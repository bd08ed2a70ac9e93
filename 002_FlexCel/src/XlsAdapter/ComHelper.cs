/*
 * Reads a stream of binary records, each an id plus a payload, and turns each one into a typed
 * object for JobFired or for a collector the caller passes in. EmitPredefined is the shared read
 * step. It takes the id and length from LogToConsole, reads the payload and may transform it
 * through First.CommentParser, then reads the next header and folds any directly following
 * continuation records into a DebuggerObject chain. LoadVimRc1 dispatches the record on its id,
 * while BindText, BeforeAfter and Invalidate handle narrower cases. PolyType holds the byte-string
 * encoding, and records 66 and 2057 can change it unless the constructor fixed one. Items from
 * record 28 are queued per sheet in FirstCheckIn and become sheet comments only when SetPrinter
 * runs.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using FlexCel.XlsAdapter;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Tracer subclass whose overrides read records from Intents, using LogToConsole as the
	/// current-header state and JobFired as the receiver of parsed records.
	/// </summary>
	internal sealed class ComHelper: Tracer
	{
		/// <summary>
		/// Encoding used to decode byte strings in payloads. It starts as the constructor's
		/// encoding or code page 1252. Collation replaces it for record 66, and BindText sets it to
		/// null for one 2057 payload form; neither change applies once the constructor has supplied
		/// an encoding.
		/// </summary>
		private Encoding PolyType;
		/// <summary>
		/// Cache from a charset byte to its Encoding, filled by TestIsKeyword so that a charset
		/// seen again is taken from here instead of going through VerifyArgument.
		/// </summary>
		private readonly CountStream LeftOverBytes;
		/// <summary>
		/// Collection walked by ShowSteps and passed into the string conversion in SessionStarted
		/// and to the handler for record 127.
		/// </summary>
		private readonly TimeConverter DoubleColon;
		/// <summary>
		/// ProjectsSample from the last record 93 whose Test3655Case4 gave Picture. Record 127 uses
		/// it and clears it, and EmitPredefined clears it after any other id, so it only reaches a
		/// 127 read directly after the 93.
		/// </summary>
		private ProjectsSample InstanceVar;

		/// <summary>
		/// Intents is the byte source: ReverseRule reads into a buffer, OpenDefault seeks, and
		/// PropertyA reports the current position.
		/// </summary>
		[FlexCel.Core.Borrower]
		internal ImageState Intents;
		[FlexCel.Core.Borrower]
		internal TSharedBorderList VisitedNodes;
		[FlexCel.Core.Borrower]
		internal ForeignKey Annotations;
		[FlexCel.Core.Borrower]
		private readonly ExcelFile ServiceUri;

		/// <summary>
		/// True when the constructor was given an encoding; it then stops Collation and BindText
		/// from changing PolyType.
		/// </summary>
		private readonly bool ConstantField;
	
		internal ComHelper( ImageState stlStream, 
			CanvasRenderer currentCtrl, 
			DeletesEntity msiOpDb, ExcelFile xls, 
			TSharedBorderList wDose,
			ForeignKey userDDDDD, 
			FakeLogger sourceEnd, TXlsBiffVersion fileHShareMode, 
			IndexMap eapSha1, Richstatus xfa, Encoding anStgMode, Model4 ostRIID):
			base(msiOpDb, xls, sourceEnd, fileHShareMode, currentCtrl, eapSha1, xfa, xls.IsCapped, ostRIID)
		{
			Intents = stlStream; 
			VisitedNodes = wDose; 
			Annotations = userDDDDD;
			
			// A caller-supplied encoding wins and is locked through ConstantField; without one the
			// default is code page 1252, which later records may replace.
			if (anStgMode != null)
			{
				PolyType = anStgMode;
				ConstantField = true;
			}
			else
				PolyType = EncodingHelper.GetEncoding(1252);
			
			DoubleColon = new TimeConverter();
			ServiceUri = xls;
			LeftOverBytes = new CountStream(SparseKey);
		}

		/// <summary>
		/// Reads ShowVersion bytes of header into LogToConsole.SelectedText. The record loops test
		/// ResourceLoader and HasSetter right after such a read, so they rely on it loading the
		/// next record's id and payload length.
		/// </summary>
		internal override void ReplyUpdated()
		{
			Intents.ReverseRule(LogToConsole.SelectedText, LogToConsole.ShowVersion);
		}

		/// <summary>
		/// Moves the reader to the stream offset stored for entry disableCustomName of
		/// UnitProject.LayoutName.SecondaryMail.
		/// </summary>
		internal override void StatusMessage6(int disableCustomName, Model4 UnitProject)
		{
			long startPosition = UnitProject.LayoutName.SecondaryMail[disableCustomName].ReadBlobIndex();
			Intents.OpenDefault(startPosition);
		}

		public override ReaderChain Attendees { get { return ReaderChain.MiniToolStrip; } }

		/// <summary>
		/// When GetParameter(3) is true, the read methods stop reading headers and make up a record
		/// with id 10 and length 0 instead.
		/// </summary>
		internal override bool SecretColumn
		{get {return Intents.GetParameter(3);}}
		
		
		/// <summary>
		/// Passes the two IsNullableType settings to each item in DoubleColon.
		/// </summary>
		internal override void ShowSteps(NamingRule LineHasEntity)
		{
			for (int i = 0; i < DoubleColon.Count; i++)
                DoubleColon[i].CheckNext(LineHasEntity.IsNullableType.TrimWhiteSpace, LineHasEntity.IsNullableType.IncludeFiles);
		}


		/// <summary>
		/// Collects the current record and any directly following records with ids 60, 1084, 2066,
		/// 2165, 2175 or 2207 into a singly linked DebuggerObject chain joined by IntSize, and
		/// returns its head. The do-while body runs at least once on whatever header is current, so
		/// its one caller here invokes it only after peeking one of those ids. On return the header
		/// holds the first record outside that set.
		/// </summary>
		internal DebuggerObject GetOnUnix()
		{
			DebuggerObject first = null;
			DebuggerObject cur = null;
			
			do
			{
				int RecID = LogToConsole.ResourceLoader;
				byte[] payload = new byte[LogToConsole.HasSetter];
				Intents.ReverseRule(payload, payload.Length);

				// Payloads of ids other than 2057 and 225 go through First.CommentParser when it
				// is set. The second argument is the stream offset where the payload began,
				// because PropertyA has already moved past it: position 120 after a 20-byte
				// payload gives 100.
				if (RecID != 2057 &&
					RecID != 225 &&
					First.CommentParser != null)
					payload = First.CommentParser.IdentitySingle(payload, (int) Intents.PropertyA-payload.Length, 0, payload.Length, payload.Length);
				DebuggerObject newRec = new DebuggerObject(RecID, payload, null);
				
				if (first == null)
				{
					first = newRec;
					cur = first;
				}
				else
				{
					cur.IntSize(newRec);
					cur = newRec;
				}

				// With SecretColumn set, a zero-length id-10 record takes the place of the next
				// header, which ends the loop because 10 is not in the continuation set.
				if (SecretColumn)
				{
					LogToConsole.ResourceLoader = 0xA;
					LogToConsole.HasSetter = 0;
				}
				else
					Intents.ReverseRule(LogToConsole.SelectedText, LogToConsole.ShowVersion);
			}
			while (LogToConsole.ResourceLoader == 60 || 
				   LogToConsole.ResourceLoader == 2066 ||
				   LogToConsole.ResourceLoader == 2165 ||
				   LogToConsole.ResourceLoader == 2175 ||
				   LogToConsole.ResourceLoader == 1084 ||
				   LogToConsole.ResourceLoader == 2207);


			return first;
		}


		/// <summary>
		/// Skips the current payload by seeking past it: at position 100 with a 20-byte payload,
		/// the reader moves to 120.
		/// </summary>
		internal override void LoggerTest()
		{
			Intents.OpenDefault(Intents.PropertyA + LogToConsole.HasSetter);
		}

		/// <summary>
		/// Reads one record without the continuation handling of EmitPredefined. Only ids 10 and
		/// 2057 reach emailNum. recEnabled goes up for 2057 and down for 10, so a 2057 followed by
		/// its 10 leaves it where it started (0 to 1 to 0).
		/// </summary>
		internal override void Invalidate(LeafCmplx128 emailNum, ref int recEnabled)
		{
			int RecID = LogToConsole.ResourceLoader;
			byte[] payload = new byte[LogToConsole.HasSetter];
			Intents.ReverseRule(payload, payload.Length);

			if (RecID != 2057 &&
				RecID != 225 &&
				First.CommentParser != null)
				payload = First.CommentParser.IdentitySingle(payload, (int) Intents.PropertyA-payload.Length, 0, payload.Length, payload.Length);

			switch (RecID)
			{
				case 10:
					emailNum.UpdateRules(new JoinInfo(RecID, payload, null));
					recEnabled--;
					break;
				case 2057:
                    emailNum.UpdateRules(SanityCheck2.OraclePaging(payload));
					recEnabled++;
					break;
			}
		
			if (SecretColumn)
			{
				LogToConsole.ResourceLoader = 0xA;
				LogToConsole.HasSetter = 0;
			}
			else
				Intents.ReverseRule(LogToConsole.SelectedText, LogToConsole.ShowVersion);
		}

		/// <summary>
		/// Raises ErrInternal through XlsMessages.ThrowException; the null return only meets the
		/// signature.
		/// </summary>
		internal override OAuthToken SumOfQueries()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// Reads one record through EmitPredefined and parses it into SanityCheck2 only when its id
		/// is 2057; other ids give null. JobFired.Equality4 sees the id in both cases.
		/// </summary>
		internal override SanityCheck2 BindText()
		{
			int RecID;
			byte[] payload;
			DebuggerObject patches;
			EmitPredefined(null, out RecID, out payload, out patches);

			SanityCheck2 ct = null;
			if (RecID == 2057) 
			{
				ct = SanityCheck2.OraclePaging(payload);
				// When the 2057 payload starts with the 16-bit values 1536 and 5 and no encoding
				// was fixed in the constructor, PolyType becomes null. Record 1054 later checks
				// for that null to choose its raw SelectionLayer constructor, and calls that pass
				// PolyType then pass null.
				if (FlexCel.Core.ByteArrayOps.GetUInt16(payload, 0) == 1536 && 
					FlexCel.Core.ByteArrayOps.GetUInt16(payload, 2) == 5 && !ConstantField)
					PolyType = null;
			}

			
			JobFired.Equality4(RecID);
			return ct;
		}

		internal override ItemsSample ReturnsJson()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}



		/// <summary>
		/// Reads one record and dispatches it on its id to the matching JobFired handler, first
		/// building the payload type that id needs. When startValue is given, it receives the first
		/// 16-bit payload value from EmitPredefined and, for ids that call PopulateObject, two more
		/// values. expanding chooses between paired handlers for ids 10, 18, 19, 61, 92 and 146.
		/// Ids without a case are read and otherwise ignored.
		/// </summary>
		internal override void LoadVimRc1(PUTAttribute startValue, bool expanding)
		{
			int RecID;
			byte[] payload;
			DebuggerObject patches;
			EmitPredefined(startValue, out RecID, out payload, out patches);

			switch (RecID)
			{
				case 10:
                    JoinInfo newRec = new JoinInfo(RecID, payload, null);
					if (expanding) JobFired.PreProcess(newRec);
					else JobFired.ForceAbort(newRec);
					break;
				// Sets PolyType from the code page in this record; later string decoding in this
				// reader uses the new encoding.
				case 66: 
					Collation(payload);
					break;
				case 96:
					JobFired.GetRwDataRVA();
					break;
				
				// For ids 6 and 1030, HighlightUpTo re-encodes the string at offset 20 with the
				// encoding for the charset at offset 4, and ModuleReader then parses the rebuilt
				// buffer.
				case 6: 
					PopulateObject(startValue, payload);
					JobFired.GetReplies(startValue, ModuleReader.IntersectPoint(WindowsCE, HighlightUpTo(payload, 20, TestIsKeyword(payload, 4)), AssemblyInfo));
					break;
				case 1030: 
					PopulateObject(startValue, payload);
					JobFired.GetReplies(startValue, ModuleReader.StartDragDrop(WindowsCE, HighlightUpTo(payload, 20, TestIsKeyword(payload, 4)), AssemblyInfo));
					break;
				// Same re-encoding, but the string length sits at offset 8.
				case 1212:
					JobFired.PerformDown(startValue, HighlightUpTo(payload, 8, TestIsKeyword(payload, 4)));			
					break;
				
				// Items are kept only while RunAs is non-negative. They are grouped by RunAs and
				// applied as comments in SetPrinter, and each Joiner is built with PolyType as it
				// stands when the record is read.
				case 28:
					if (RunAs >= 0)
					{
						List<Joiner> fonts;
						int sheet = RunAs;
						if (!FirstCheckIn.TryGetValue(sheet, out fonts))
						{
							fonts = new List<Joiner>();
							FirstCheckIn.Add(sheet, fonts);
						}

						fonts.Add(new Joiner(payload, PolyType));
					}
					break;
				
				// Payload layout: a 32-bit value at 0, a 16-bit value at 4, and a string from
				// offset 6.
				case 133: 
					JobFired.ReadMaxKey(new ViewController(FlexCel.Core.ByteArrayOps.GetUInt32(payload, 0), FlexCel.Core.ByteArrayOps.GetUInt16(payload, 4), HomeModule.GetFakeUser(false, payload, 6, PolyType)));
					break;
				// Ids 33 and 545 share one handler. Their string at offset 12 is re-encoded with
				// PolyType rather than through a charset lookup.
				case 33:
				case 545:
					JobFired.RunAction(WhenFooFilter.GetPoint(WindowsCE, RecID, HighlightUpTo(payload, 12, PolyType), AssemblyInfo));
					break;
				// Id 513 passes the fixed OtherSource.UrlSegment value, while 517, 515 and 638
				// build their value from the payload; all four first fill startValue through
				// PopulateObject.
				case 513:
					PopulateObject(startValue, payload);
					JobFired.ReadImage(startValue, OtherSource.UrlSegment);
					break;
				case 517:
					PopulateObject(startValue, payload);
					JobFired.ReadImage(startValue, new MessageSender(payload));
					break;
				case 515:
					PopulateObject(startValue, payload);
					JobFired.ReadImage(startValue, new Updated(payload));
					break;
				

				case 190:
					JobFired.StubPipeline(startValue, new StackPopper(RecID, payload, SparseKey, patches));
					break;
				case 189:
					JobFired.StubPipeline(startValue, new BlowUpModule(RecID, payload, SparseKey, patches));
					break;
				case 638:
					PopulateObject(startValue, payload);
					JobFired.ReadImage(startValue, new InputKind(payload));
					break;
				
				case 519:
					JobFired.AsLine(startValue, new FieldFill(IsFatRange(true, payload, 0, PolyType)));
					break;
				// Besides building TwoSettings, this record updates NormMultipler through
				// IdMap3.IsInternalCall and adds one to DumpStatistics.
				case 224:
					JobFired.IsValidLength(new TwoSettings(RecID, payload, VisitedNodes, Annotations, SparseKey, PolyType));
					IdMap3.IsInternalCall(payload, ref NormMultipler);
					DumpStatistics++;
				    break;
				case 2173:
					JobFired.ConvertToAst(new BulkReadResult(payload, patches));
					break;
				case 2172: 
					JobFired.ShrinkCapacity(new IdMap3(payload));
					break;
				
				case 49:
                     JobFired.AtomHat2(new UintParser(RecID, payload, PolyType));
					break;
				// PolyType is null only after BindText has seen that particular 2057 form, and
				// then the payload stays raw. Otherwise the string at offset 2 is decoded and
				// passed with the 16-bit value at 0 and the workbook's RecoveryMode and
				// ActiveFileName.
				case 1054:
					if (PolyType == null)
					{
						JobFired.DownloadText(new SelectionLayer(RecID, payload));
					}
					else
					{
						JobFired.DownloadText(new SelectionLayer(IsFatRange(false, payload, 2, PolyType), FlexCel.Core.ByteArrayOps.GetUInt16(payload, 0), ServiceUri.RecoveryMode, ServiceUri.ActiveFileName));
					}
					break;
				case 146:
					if (expanding) JobFired.CloneAndSet(new ProcSymMips(RecID, payload, patches));
					else JobFired.GzipEchoValue(new ProcSymMips(RecID, payload, patches));
					break;
				case 659: 
					JobFired.HasPrimDecls(new FlexCel.Core.SliceQualifier(RecID, payload, SparseKey, PolyType));
					break;
				case 2194:
					JobFired.GetEnvVarName(new ManyRegSym2(RecID, payload, patches));
					break;
				case 516:
					PopulateObject(startValue, payload);
					JobFired.BeginChange(startValue, new CryptoConvert(HomeModule.RepeatSimple(true, payload, 6, TestIsKeyword(payload, 4))));
					break;
				// Rulesets rewrites the payload into the layout UIntConstant is given.
				case 214:
					PopulateObject(startValue, payload);
					JobFired.MaybeBox(startValue, new UIntConstant(Rulesets(payload)));
					break;
				case 520:
					JobFired.NoEvents2(startValue, new IsEvent(payload, SparseKey));
					break;
				// CallFunction parses this payload field by field.
				case 24: 
					JobFired.CreateMember(CallFunction(RecID, payload));
					break;
				
				case 566:
					JobFired.FilterMaxStack(MutableClass.ShowStores(RecID, payload));
					break;

					
				// Id 60 is one of the ids EmitPredefined folds into the previous record's chain,
				// so a 60 that arrives here as a record of its own is reported as invalid.
				case 60:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case 21: 
					JobFired.IsLocalPngUrl(HomeModule.RepeatSimple(false, payload, 0, PolyType));
					break;
				case 20:  
                    JobFired.CreateShape(HomeModule.RepeatSimple(false, payload, 0, PolyType));
    				break;
				case 43: 
					JobFired.GetMvid(payload);
					break;
				case 38: 
					JobFired.WriteUtf8Bytes(payload);
					break;
				case 39: 
					JobFired.GetMSUserAsync(payload);
					break;
				case 40: 
					JobFired.NumberComplex(payload);
					break;
				case 41: 
					JobFired.EnableReadAll(payload);
					break;
				case 161:
					JobFired.FindMethod(new AnEvent(RecID, payload, patches));
					break;
				case 42: 
					JobFired.CompileQuery(payload);
					break;
				case 132: 
					JobFired.ShowOutput(payload);
					break;
				case 131:
					JobFired.NewDictionary(payload);
					break;
				case 129: 
					JobFired.GetBytesLength(payload);
					break;
				case 229: 
					JobFired.UpdateHash(new DebugTarget(RecID, payload, patches));
					break;
				case 23: 
					IsSatisfiedBy(payload);
					break;
				case 140: 
					JobFired.ResolveType(new BundlesHelper(RecID, payload, patches));
					break;
				case 61: 
					if (expanding)  JobFired.TablesHeap(new ModelProcessor(RecID, payload, patches));
					else JobFired.MissingColon(new ModelProcessor(RecID, payload, patches));
					break;
				case 574: 
					JobFired.CompleteChunk(EscapingQuotes(payload));
					break;
				case 65: 
					JobFired.InPlaceDivRem(new ConstantFold(RecID, payload));			
					break;
				case 29: 
					JobFired.IsEquals(new SqlMessageLog(RecID, payload, patches));			
					break;
				case 160: 
					JobFired.AddSensor(new FlexCel.Core.HslFixture(RecID, payload, patches));					
					break;
				case 128: 
					JobFired.PutUser(new PdbFunction(RecID, payload, patches));					
					break;
				case 97: 
					JobFired.LoadModule(payload);
					break;
				// Ids 27 and 26 list 16-bit values after a 2-byte head, and BuildFactory first
				// widens them into 6-byte entries.
				case 27: 
					JobFired.GetQueryString(new StartOption(RecID, BuildFactory(payload), patches));					
					break;
				case 26: 
					JobFired.ExportGraph(new Target1(RecID, BuildFactory(payload), patches));			
					break;

				// EncryptWith sets bit 0x2 of the 16-bit value at offset 8 before ParseContext
				// reads the payload.
				case 125: 
					EncryptWith(ref payload);
					JobFired.DoJsonEscape(new ParseContext(RecID, payload, SparseKey, patches));
					break;
				case 85:
                     JobFired.GetMetadata(payload);
					break;
				case 153: 
					JobFired.Decrypt(payload);
					break;
				case 549: 
					JobFired.ErrorInImport(new Configure(RecID, payload, patches));
					break;
				case 4097:
					JobFired.BindProperties(payload);
					break;
				// Id 47 gets no handling beyond raising ErrNotSupportedEncryption.
				case 47: 
					XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
					break;
				case 18: 
					if (expanding) JobFired.TestListOfT(new NewDelegate(RecID, payload, patches));
					else JobFired.EndOfLine1(new NewDelegate(RecID, payload, patches));
					break;
				case 25: 
					JobFired.OnCollapsing(new OperationBase(RecID, payload, patches));					
					break;
				case 99: 
					JobFired.MessagePrompt(new MvxContentType(RecID, payload, patches));					
					break;
				case 221: 
					JobFired.ValidateLogOn(new GenericWriter(RecID, payload, patches));					
					break;
				case 19: 
					if (expanding) JobFired.Tokenise(new TimerScheduler(RecID, payload, patches));
					else JobFired.PushAllWrapped(new TimerScheduler(RecID, payload, patches));
					break;
				case 134: 
					JobFired.TestSum(new SeatAssignment(RecID, payload, patches));					
					break;
				// Only the string at offset 0 comes from this payload; the ElementMatch gets a
				// fresh zero-filled 112-byte buffer for everything else.
				case 92: 
				  {ElementMatch scsc = new ElementMatch(RecID, new byte[112], null);
						scsc.WrappedNode = IsFatRange(false, payload, 0, PolyType);
					if (expanding) JobFired.PartialScope(scsc);
					else JobFired.Substitute1(scsc);

					} break;

				case 91: 
					JobFired.TestMySql51(new SpecificDomain(RecID, HomeModule.RepeatSimple(false, payload, 4, PolyType), patches));					
					break;
				case 431: 
					JobFired.CheckVersion(new DiskIo(RecID, payload, patches));					
					break;
				case 444: 
					JobFired.AddLabel(new HeadResponse(RecID, payload, patches));					
					break;
					
				case 141: 
					JobFired.ShowOrFocus(payload);
					break;
				case 34: 
					JobFired.ValidateHour(payload);
					break;
				case 64: 
					JobFired.ProcessRecord(payload);
					break;
				case 439: 
					JobFired.MsgtryRef(payload);
					break;
				case 14: 
					JobFired.MakeSnippet(payload);
					break;
				case 218: 
					JobFired.MonitorService(new StaticContent(RecID, payload, patches));					
					break;
				case 13: 
					JobFired.DetectOperator(payload);
					break;
				case 12: 
					JobFired.GetInterceptor(payload);
					break;
				case 15: 
					JobFired.GetDefault(payload);
					break;
				case 17: 
					JobFired.MDCTest1(payload);
					break;
				case 16: 
					JobFired.ReadEnum(payload);
					break;
				case 95: 
					JobFired.DocumentQuery(payload);
					break;
				case 130: 
					JobFired.Unassign(payload);
					break;
					
				// A ProjectsSample of Picture type is kept in InstanceVar for an id-127 record
				// that follows.
				case 93: 
				{
					ProjectsSample winInfo = new ProjectsSample(payload, ServiceUri, patches, PolyType);
					if (winInfo.Test3655Case4() == TObjectType.Picture)
						InstanceVar = winInfo;
					JobFired.WriteUndefined(winInfo);
				} break;			

				// Uses the ProjectsSample kept by the preceding 93, or null if there was none,
				// then clears it so that it is not reused.
				case 127: 
					JobFired.SecondReadMore(new HookProc(payload, InstanceVar, patches), PolyType, 5, DoubleColon, null);
					InstanceVar = null;
					break;
				case 171: 
					JobFired.RemoveTask(payload);	
					break;
			}

			// Ids that reach this point, handled or not, are reported to Equality4.
			JobFired.Equality4(RecID);
		}

		/// <summary>
		/// Reads one record through EmitPredefined only to consume it and its continuation chain
		/// and to fill businessProfile; the payload is dropped and null is returned.
		/// </summary>
		internal override ItemsSample BeforeAfter(PUTAttribute businessProfile) 
		{
			int RecID;
			byte[] payload;
			DebuggerObject patches;
			EmitPredefined(businessProfile, out RecID, out payload, out patches);
			
			JobFired.Equality4(RecID);
			return null;
		}

		/// <summary>
		/// Shared read step. It returns the current record's id and payload. CIDHandler holds the
		/// chain of continuation records that directly follow, or null when there are none or
		/// SecretColumn is set. When emailEventsCtrl is given, Prepare2 gets the first 16-bit
		/// payload value and the other two fields are reset to 0 for PopulateObject to fill later.
		/// </summary>
		void EmitPredefined(PUTAttribute emailEventsCtrl, out int forAnyOfThese, out byte[] IndexesNeeded, out DebuggerObject CIDHandler)
		{
			forAnyOfThese = LogToConsole.ResourceLoader;
			IndexesNeeded = new byte[LogToConsole.HasSetter];
			Intents.ReverseRule(IndexesNeeded, IndexesNeeded.Length);
			CIDHandler = null;
			
			if (forAnyOfThese != 2057 &&
				forAnyOfThese != 225 &&
				First.CommentParser != null)
				IndexesNeeded = First.CommentParser.IdentitySingle(IndexesNeeded, (int) Intents.PropertyA-IndexesNeeded.Length, 0, IndexesNeeded.Length, IndexesNeeded.Length);

			if (emailEventsCtrl != null)
			{
				// Only payloads longer than 2 bytes give Prepare2 a value, so a payload of exactly
				// 2 bytes also yields 0.
				if (IndexesNeeded.Length > 2)
					emailEventsCtrl.Prepare2 = BitConverter.ToUInt16(IndexesNeeded, 0);
				else
					emailEventsCtrl.Prepare2 = 0;
				emailEventsCtrl.ClusterDnsJson = 0;
				emailEventsCtrl.Undefined = 0;
			}

			if (SecretColumn)
			{
				LogToConsole.ResourceLoader = 0xA;
				LogToConsole.HasSetter = 0;
			}
			else
			{
				Intents.ReverseRule(LogToConsole.SelectedText, LogToConsole.ShowVersion);
				// Peeks the header just read. If it carries one of these ids, GetOnUnix consumes
				// those records now so they travel with this record as patches, leaving the header
				// at the next unrelated record.
				switch (LogToConsole.ResourceLoader)
				{
					case 60:
					case 1084:
					case 2066:
					case 2165:
					case 2175:
					case 2207:
						CIDHandler = GetOnUnix();
						break;
				}
			}
			

			// InstanceVar survives only into a record 127; any other id clears it.
			if (forAnyOfThese != 127)
				InstanceVar = null;
		}

		/// <summary>
		/// Runs the base step first, then turns every queued record-28 item into a comment on its
		/// sheet. ActiveSheet is set to each sheet before its comments are written and is restored
		/// at the end. The queue is emptied, so a second call adds nothing.
		/// </summary>
		internal override void SetPrinter()
        {
			base.SetPrinter();

			int initialActiveSheet = ServiceUri.ActiveSheet;

			foreach (int sheetNumber in FirstCheckIn.Keys)
			{
				List<Joiner> fonts;
				if (FirstCheckIn.TryGetValue(sheetNumber, out fonts))
				{
					// Keys come from non-negative RunAs values and ActiveSheet is given key + 1,
					// so key 0 selects sheet 1.
					ServiceUri.ActiveSheet = sheetNumber + 1;

					foreach (Joiner font in fonts)
					{
						// Standard comment properties are made for the cell, then AutofitComment
						// recomputes the anchor from the rich text with a horizontal scale of 1.6.
						TCommentProperties cp = TCommentProperties.CreateStandard(font.FieldNotMapped, font.NextQueueNum, ServiceUri);
						
						const double horizontalScale = 1.6;
						cp.Anchor = ServiceUri.AutofitComment((TRichString)font.ActualPos, horizontalScale, false, 1.2, 0, cp.Anchor);

						ServiceUri.SetComment(font.FieldNotMapped, font.NextQueueNum, font.ActualPos, "", cp);
					}
				}
			}

			FirstCheckIn.Clear();

			// ActiveSheet is written back only if it changed.
			if (ServiceUri.ActiveSheet != initialActiveSheet) ServiceUri.ActiveSheet = initialActiveSheet;
        }

		/// <summary>
		/// Record-28 items waiting for SetPrinter, keyed by the RunAs value current when each was
		/// read.
		/// </summary>
		private readonly Dictionary<int, List<Joiner>> FirstCheckIn = new Dictionary<int, List<Joiner>>();



		/// <summary>
		/// Sets bit 0x2 in the 16-bit value at offset 8 and keeps the other bits: 0x0005 becomes
		/// 0x0007. The payload needs at least 10 bytes.
		/// </summary>
		private void EncryptWith(ref byte[] TheTextBox)
		{
			FlexCel.Core.ByteArrayOps.SetUInt16(TheTextBox, 8, FlexCel.Core.ByteArrayOps.GetUInt16(TheTextBox, 8) | 0x2);
		}


		/// <summary>
		/// Fills posn from the 16-bit values at offsets 2 and 4, and maps the second through
		/// SparseKey.ConstructUri when SparseKey is set. A null posn is left alone.
		/// </summary>
		private void PopulateObject(PUTAttribute posn, byte[] currencies)
		{
			if (posn == null) return;
			posn.ClusterDnsJson = FlexCel.Core.ByteArrayOps.GetUInt16(currencies, 2);
			posn.Undefined = FlexCel.Core.ByteArrayOps.GetUInt16(currencies, 4);
			
			if (SparseKey != null)
				posn.Undefined = SparseKey.ConstructUri(posn.Undefined);
		}

		private void IsSatisfiedBy(byte[] recData)
		{
			
		}


		/// <summary>
		/// Parses a record with a 14-byte fixed head. The head holds cellNumber at 0, an optional
		/// one-character name in byte 2, and the length of the menu string at 14 in byte 3. The
		/// 16-bit value at 4 is the length of a block parsed by Channel.Upload, the one at 8 minus
		/// 1 gives conditional, and bytes 10 to 13 are the lengths of four strings that follow in
		/// that order. pos counts the bytes used past the head.
		/// </summary>
		private FakePolicy CallFunction(int address, byte[] data)
		{
			if (data == null || data.Length < 14) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			int cellNumber = FlexCel.Core.ByteArrayOps.GetUInt16(data, 0);
			string name = null;
			if (data[2] != 0)
				name = Convert.ToString((char)data[2], CultureInfo.InvariantCulture);

			// With data[3] = 5, the menu occupies bytes 14 to 18 and pos becomes 5, so the block
			// starts at 19.
			int pos = 0;
			string menu = null;
			if (data[3] > 0)
			{
				menu = HomeModule.BucketSort(false, data, 14, data[3], PolyType);
			}

			pos += data[3];
			BaseClass size;
			// The block is skipped when it would start at or beyond the last byte. For a 20-byte
			// record with pos 5 it starts at 19 and is parsed; for 19 bytes it is skipped and size
			// wraps null.
			if (14+pos > data.Length-1)
				size = new BaseClass(null);
			else
			{
				int sz;
				byte[] rowsData=SessionStarted(data, 14+pos, FlexCel.Core.ByteArrayOps.GetUInt16(data, 4), out sz, PolyType);
				bool failure;
				bool assigned;
				size = Channel.Upload(WindowsCE, -1, -1, rowsData, 14+pos, sz, true, AssemblyInfo, out failure, out assigned);
				// pos advances by the value FakeSkillLU.DestroyCore derives from offset 4, not by
				// sz, which is the length after re-encoding.
				pos += FakeSkillLU.DestroyCore(data, 4);
			}

			// A stored 0 gives -1.
			int conditional = FlexCel.Core.ByteArrayOps.GetUInt16(data, 8) - 1;

			string value = null;
			// Each trailing string is read only if it starts inside the data and its length byte
			// is non-zero; a missing string stays null and leaves pos unchanged.
			if (14+pos < data.Length && data[10] > 0)
			{
				value = HomeModule.BucketSort(false, data, 14 + pos, data[10], PolyType);
				pos += data[10];
			}
			string comment = null;
			if (14+pos < data.Length && data[11] > 0)
			{
				comment = HomeModule.BucketSort(false, data, 14 + pos, data[11], PolyType);
				pos += data[11];
			}
			string additionalParams = null;
			if (14+pos < data.Length && data[12] > 0)
			{
				additionalParams = HomeModule.BucketSort(false, data, 14 + pos, data[12], PolyType);
				pos += data[12];
			}
			string onFocus = null;
			if (14 + pos < data.Length && data[13] > 0)
			{
				onFocus = HomeModule.BucketSort(false, data, 14 + pos, data[13], PolyType);
				pos += data[13];
			}
			return new FakePolicy(address,size,cellNumber,menu,name,conditional,value,comment,additionalParams,onFocus,null);
		}

		/// <summary>
		/// Copies the three 16-bit values at offsets 0, 2 and 4 into a MyColumnMapper.
		/// </summary>
		private MyColumnMapper EscapingQuotes(byte[] hdrs)
        {
            return new MyColumnMapper(false)
            {

                HttpWebRequest = FlexCel.Core.ByteArrayOps.GetUInt16(hdrs, 0),
                ClassPattern = FlexCel.Core.ByteArrayOps.GetUInt16(hdrs, 2),
                Decimal32 = FlexCel.Core.ByteArrayOps.GetUInt16(hdrs, 4)
            };
		}

		/// <summary>
		/// Re-encodes the string whose 16-bit length sits at refBase and whose bytes follow it,
		/// then writes the new length back at refBase. Bytes before refBase + 2 are kept and
		/// anything after the string is not. With refBase 20, bytes 0 to 21 are copied and the
		/// converted string starts at 22.
		/// </summary>
		private byte[] HighlightUpTo(byte[] r, int refBase, Encoding anStgMode)
		{
			int cElements;
			byte[] strvalue = SessionStarted(r, refBase  + 2, FlexCel.Core.ByteArrayOps.GetUInt16(r, refBase), out cElements, anStgMode);

			FlexCel.Core.ByteArrayOps.SetUInt16(strvalue, refBase, cElements);
			return strvalue;
		}

		/// <summary>
		/// Copies toExtractFrom[0, start) into a new array, then appends the result of running the
		/// oldLength bytes at start through EventCall with anStgMode and DoubleColon. newLength is
		/// the converted size minus chars.Deletions. Source bytes past start + oldLength are not
		/// carried over.
		/// </summary>
		private byte [] SessionStarted(byte [] toExtractFrom, int start, int oldLength, out int newLength, Encoding anStgMode)
		{
			EventCall chars = new EventCall();
			chars.AccessDenied(toExtractFrom, start, start + oldLength, DoubleColon, null, ExpandCssUrls.SavedIdx, anStgMode, 5, false);
			int lenRecord = chars.UpVotes;

			byte[] ret = new byte[start + lenRecord];
			Array.Copy(toExtractFrom, 0, ret, 0, start);

			chars.WithAnnotation(ret, start);
			newLength = ret.Length - start - chars.Deletions;

			return ret;
		}

		/// <summary>
		/// Resolves the Encoding for the 16-bit charset field at refBase, and a null or too-short
		/// array gives PolyType. The value is mapped through LeftOverBytes.CheckRethrow with the
		/// workbook and looked up in the cache; on a miss it is computed by VerifyArgument and
		/// stored.
		/// </summary>
		private Encoding TestIsKeyword(byte [] r, int refBase)
		{
			if (r == null || r.Length < refBase + 2) return PolyType;
			byte cfBase = LeftOverBytes.CheckRethrow(ServiceUri, FlexCel.Core.ByteArrayOps.GetUInt16(r, refBase));
			Encoding value;
			if (LeftOverBytes.OnRowChanged(cfBase, out value)) return value;

			value = VerifyArgument(cfBase);
			LeftOverBytes.SubscribeCore(cfBase, value);
			return value;
		}

		/// <summary>
		/// Maps a font charset to its code page; cs_ANSI and any charset not listed give PolyType.
		/// </summary>
		private Encoding VerifyArgument(byte charset)
		{
			switch(charset)
			{
				case FontsCharSet.cs_ANSI: return PolyType;
				case FontsCharSet.Cp932: return EncodingHelper.GetEncoding(932); //ShiftJis
				case FontsCharSet.Cp949: return  EncodingHelper.GetEncoding(949); //Hangul
				case FontsCharSet.Cp936: return  EncodingHelper.GetEncoding(936);//GB2312
				case FontsCharSet.Cp950: return  EncodingHelper.GetEncoding(950);//BIG5
				case FontsCharSet.Greek: return  EncodingHelper.GetEncoding(1253); //CP-1253
				case FontsCharSet.Turkish: return EncodingHelper.GetEncoding(1254); //CP-1254 
				case FontsCharSet.Hebrew: return EncodingHelper.GetEncoding(1255); //CP-1255
				case FontsCharSet.Arabic: return EncodingHelper.GetEncoding(1256); //CP-1256
				case FontsCharSet.Baltic: return EncodingHelper.GetEncoding(1257); //CP-1257
				case FontsCharSet.Russian: return EncodingHelper.GetEncoding(1251); //CP-1251
				case FontsCharSet.Eastern_European: return EncodingHelper.GetEncoding(1250); //CP-1250
			}

			return PolyType;
		}



		/// <summary>
		/// Rebuilds the payload for UIntConstant. The input has a 6-byte head with the charset at
		/// 4, a 16-bit text length tlen at 6, tlen bytes of text, a count byte at 8 + tlen, and
		/// that many byte pairs. The output has the 6-byte head, the text serialized by
		/// BatchSample, a 16-bit count, and each pair widened into two 16-bit values (4 bytes
		/// each).
		/// </summary>
		private byte [] Rulesets(byte [] ct)
		{
			string err = HomeModule.GetFakeUser(true, ct, 6, TestIsKeyword(ct, 4));
			
			BatchSample rs = new BatchSample(PdbScope.VboxInputSpin, err, null, false);

			int tlen = FlexCel.Core.ByteArrayOps.GetUInt16(ct, 6);

			// With tlen 3, the count is at ct[11] and the pairs start at ct[12], so 2 pairs need
			// ct to hold at least 16 bytes.
			if (tlen < 0 || ct.Length < tlen + 9) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			int numTabs = ct[tlen+8];
			if (ct.Length < tlen + 9 + numTabs * 2) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			int reclSize = rs.GetHandleType();
			byte[] newData = new byte[6 + reclSize + 2 + numTabs*4];
			Array.Copy(ct, 0, newData, 0, 6);
			rs.IsSwitchMode(newData, 6);
			FlexCel.Core.ByteArrayOps.SetUInt16(newData, 6 + reclSize, numTabs);

			for (int i = 0; i < numTabs; i++)
			{
				FlexCel.Core.ByteArrayOps.SetUInt16(newData, 6 + reclSize + 2 + i* 4, ct[8 + tlen+1 + i*2]);
				FlexCel.Core.ByteArrayOps.SetUInt16(newData, 6 + reclSize+2 + i*4 + 2, ct[8 + tlen+1 + i*2 + 1]);
			}

			return newData;
		}

		/// <summary>
		/// Turns the 16-bit values at offsets 2, 4 and so on into a 16-bit count followed by 6-byte
		/// entries. Each entry holds the value in its first two bytes, zero in the next two and
		/// 0xff in the last two, and the first two input bytes are not read. For example, 6 input
		/// bytes give count 2 and 14 output bytes, with the values at 2 and 8 and 0xff at 6 and 12.
		/// An odd trailing byte is dropped.
		/// </summary>
		private byte[] BuildFactory(byte[] aa)
		{
			int titleId = (aa.Length-2)/2;

			byte [] bb = new byte[2 + titleId * 6];
			FlexCel.Core.ByteArrayOps.SetUInt16(bb, 0, titleId);
			for (int i = 0; i < titleId; i++)
			{
				FlexCel.Core.ByteArrayOps.SetUInt16(bb, 2+i*6, FlexCel.Core.ByteArrayOps.GetUInt16(aa, 2+i*2));
				FlexCel.Core.ByteArrayOps.SetUInt16(bb, 6 + i*6, 0xff);
			}
			return bb;
		}

		/// <summary>
		/// Passes straight through to HomeModule.GetFakeUser.
		/// </summary>
		private string IsFatRange(bool thereCanBeOnlyOneFrom, byte[] data, int pos, Encoding anStgMode)
		{
			return HomeModule.GetFakeUser(thereCanBeOnlyOneFrom, data, pos, anStgMode);
		}


		/// <summary>
		/// Sets PolyType from the 16-bit code page at offset 0 unless ConstantField locks it. Four
		/// values are special-cased, and any other number goes straight to
		/// EncodingHelper.GetEncoding.
		/// </summary>
		private void Collation(byte [] Mappings)
		{
			if (ConstantField) return;
			int codePage = FlexCel.Core.ByteArrayOps.GetUInt16(Mappings, 0);

			switch (codePage)
			{
				case 367:
					PolyType =  EncodingHelper.ASCII;
					return;
				case 1200:
					// Encoding.Unicode is UTF-16 little-endian.
					PolyType =  System.Text.Encoding.Unicode;
					return;
				case 32768:
					PolyType =  EncodingHelper.GetEncoding(10000); //MacRoman;
					return;
				case 32769: //also ansi
					PolyType =  EncodingHelper.GetEncoding(1252);
					return;
				default:
				{
					PolyType = EncodingHelper.GetEncoding(codePage);
					return;
				}
			}
		}
	}
}
