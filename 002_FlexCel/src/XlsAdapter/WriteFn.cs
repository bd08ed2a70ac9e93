using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	#region TAdvancedBiffReader
    /// <summary>
    /// Advanced biff reader with hooks for record objects.
    /// </summary>
    internal sealed class WriteFn: VenueResponse
    {
        #region Private Members
        [Borrower]
		internal CircleBrush StartColumnKey;
        [Borrower]
		internal QuitValue BoundaryName;
        private Encoding CreationDate;
		[Borrower]
		internal NotInQualifier ConstantIdsVar;
		private readonly FilteringRule NoRecurVar;
		[Borrower]
		private readonly ExcelFile TadaFace;
		private readonly bool Headers;

        private MvxApplicable AbnormalExit = null;

        private readonly TagController ContainsAll;
        private readonly Dictionary<int, List<BehaviorSearch>> WowBuffer = new Dictionary<int, List<BehaviorSearch>>();

		#endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of WriteFn
        /// </summary>
        internal WriteFn(CircleBrush fixRootPlatform,
			CSharp718 platformVectorAndQuaternionGeneration,
			CookieState fuzzProcesssResult,
			ExcelFile refreshHandlerListener,
			QuitValue optionsEnabledIsLegal,
			NotInQualifier enabledIsLegalDecoratorWithArgsArg,
			GROUP_AFFINITY expectValueGeneratedTypeString,
			TXlsBiffVersion origDependencies,
			DateAuto contextHistoryEntryDependencies,
			ForeignKey systemTimes,
			Encoding aesGetTimeDiff,
			IsNotPartial sessionTime):base(fuzzProcesssResult, refreshHandlerListener, expectValueGeneratedTypeString, origDependencies, platformVectorAndQuaternionGeneration, contextHistoryEntryDependencies, systemTimes, refreshHandlerListener.IsInValidState, sessionTime)
        {
            StartColumnKey = fixRootPlatform;
            BoundaryName = optionsEnabledIsLegal;
            ConstantIdsVar = enabledIsLegalDecoratorWithArgsArg;
			
			// A caller-supplied encoding is fixed: Headers set here makes TypedCreate ignore the
			// file's code page and keeps NodeAt from clearing the encoding.
			if (aesGetTimeDiff != null)
			{
				this.CreationDate = aesGetTimeDiff;
                Headers = true;
			}
			else
				this.CreationDate = EncodingHelper.GetEncoding(1252);

			ContainsAll = new TagController();
            TadaFace = refreshHandlerListener;
			NoRecurVar = new FilteringRule(CurIndent);
		}
		#endregion

        #region Protected Members
		internal override void FindDraftOrder()
		{
			StartColumnKey.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
		}
		internal override void SetMargins(int offset, IsNotPartial messageBuf)
		{
			StartColumnKey.FindKey(messageBuf.MethodGroup.IsSprite[offset].TryGetHeader());
		}

		public override ExitDelegate IsOptional
		{
			get { return ExitDelegate.GitHub; }
		}

		internal override bool AfterRequest
		{
			get { return StartColumnKey.AlterRoute(3); }
		}

		internal override void InvokeGcm(VenuePage visiblePlace)
		{
			for (int i = 0; i < ContainsAll.Count; i++)
			{
				ContainsAll[i].InfoFormat(visiblePlace.ReferenceList.FillColor, visiblePlace.ReferenceList.LoadedSchemas);
			}
		}

		internal OptionValue FindAssemblies()
		{
			OptionValue oFirst = null;
			OptionValue oPrev = null;
			do
			{
				int myRecordId = EmptySelection.Combine;
				Byte[] myBufferRecord = new Byte[EmptySelection.OnFirstWrite];
				StartColumnKey.ToAction(myBufferRecord, myBufferRecord.Length);

				// Records 0x0809 and 0xE1 are passed through unchanged, every other record goes
				// through Minimized when it is set. The second argument is the stream offset where
				// this record's data begins.
				if (UnknownOption.Minimized != null && myRecordId != 0x0809 && myRecordId != 0xE1)
					myBufferRecord = UnknownOption.Minimized.PrintModifiers(myBufferRecord, StartColumnKey.SampleSize - myBufferRecord.Length, 0, myBufferRecord.Length, myBufferRecord.Length);
				OptionValue o = new OptionValue(myRecordId, myBufferRecord);

				if (oFirst == null)
				{
					oFirst = o;
					oPrev = o; 
				}
				else
				{
					oPrev.MergeTo(o);
					oPrev = o;
				}

				// When AfterRequest holds, the header is set to a synthetic 0x0A record with no
				// data so that callers stop cleanly instead of reading past the stream.
				if (AfterRequest)
				{
					EmptySelection.Combine = 0x0A;
					EmptySelection.OnFirstWrite = 0;
				} else
					StartColumnKey.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
			} while
				(EmptySelection.Combine == 0x3C ||
				EmptySelection.Combine == 0x812 || EmptySelection.Combine == 0x875 || 
				EmptySelection.Combine == 0x87F || EmptySelection.Combine == 0x43C || EmptySelection.Combine == 0x89F 
				);
			// Never null: the loop body runs at least once and sets oFirst on its first pass.
			return oFirst;
		}
		internal override void SetPadding()
		{
			StartColumnKey.FindKey(StartColumnKey.SampleSize + EmptySelection.OnFirstWrite);
		}
		internal override void SetupContent(LeafBitfield toFormula, ref int indents)
		{
			int myRecordId = EmptySelection.Combine;
			Byte[] myBufferRecord = new Byte[EmptySelection.OnFirstWrite];
			StartColumnKey.ToAction(myBufferRecord, myBufferRecord.Length);

			if (UnknownOption.Minimized != null && myRecordId != 0x0809 && myRecordId != 0xE1)
				myBufferRecord = UnknownOption.Minimized.PrintModifiers(myBufferRecord, StartColumnKey.SampleSize - myBufferRecord.Length, 0, myBufferRecord.Length, myBufferRecord.Length);

			switch(myRecordId)
			{
				case 0x0A:
					toFormula.TestMapByte(new AzureAdOptions(myRecordId, myBufferRecord));
					// The nesting depth changes by one for each 0x0809 and each 0x0A, so a matched
					// pair leaves indents where it started.
					indents--;
					break;
				case 0x0809:
					toFormula.TestMapByte(HostLogger.MarkFoldStart(myBufferRecord));
					indents++;
					break;
				default:
					break;
			}
			if (AfterRequest)
			{
				EmptySelection.Combine = 0x0A;
				EmptySelection.OnFirstWrite = 0;
			} else
				StartColumnKey.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);
		}

		internal override ComboBoxWidget InactiveIf()
		{
			// This reader never yields this kind of object, so reaching this method is an internal
			// error.
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;	//avoid warning.
		}
        internal override HostLogger NodeAt()
        {
            int rId;
            Byte[] buf;
            OptionValue oFirst;
            GetIdMember(null, out rId, out buf, out oFirst);
            HostLogger ret = null;

			switch(rId)
			{
                case 0x0809:
                    ret = HostLogger.MarkFoldStart(buf);
                    // For a 0x0600/5 header with no caller encoding, the encoding is cleared so
                    // that later records (0x41E) can tell this case apart by a null CreationDate.
                    if (FlexCel.Core.FakeInputNode.InfoTest(buf, 0) == 0x0600 && FlexCel.Core.FakeInputNode.InfoTest(buf, 2) == 5 && !Headers)
                        CreationDate = null;
                    break;
                default:
                    break;
			}
            HourOfDay0.GetUserString(rId);
            return ret;
        }
		internal override Shortie ParseOn()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;	//avoid warning.
        }

		internal override void ClearCache(ConditionType formArguments, bool hostCallback)
		{
		
			int rId;
			Byte[] buf;
			OptionValue oFirst;

            GetIdMember(formArguments, out rId, out buf, out oFirst);

            switch(rId)
			{
				case 0x0A:
				    // hostCallback chooses which loader hook gets the record; the 0x0A, 0x92,
				    // 0x3D, 0x12, 0x13 and 0x5C records all follow this pattern.
				    AzureAdOptions rid = new AzureAdOptions(rId, buf);
					if (hostCallback)
						HourOfDay0.WordBoundary3(rid);
					else
						HourOfDay0.Comeback(rid);
					break;
				case 0x42:
					TypedCreate(buf);
					break;
				case 0x60:
					HourOfDay0.EmitWriteField();
					break;
				case 0x06:
					Cleanup(formArguments, buf);
					// The text is re-encoded from offset 20 using the charset of the cell's
					// format, which is the 16-bit index at offset 4.
					HourOfDay0.HasReaders(formArguments, TextEngine.GetFolderValue(NumWritesBits, RegisterRef(buf, 20, CreationImpl(buf, 4)), ReceivedTotal));
					break;
				case 0x406:
					Cleanup(formArguments, buf);
					HourOfDay0.HasReaders(formArguments, TextEngine.CompareType(NumWritesBits, RegisterRef(buf, 20, CreationImpl(buf, 4)), ReceivedTotal));
					break;
				case 0x4BC:
					HourOfDay0.TestAddSet(formArguments, RegisterRef(buf, 8, CreationImpl(buf, 4)));
					break;
				case 0x1C:
					// Notes are buffered by row and turned into comments in FixRootDest, after the
					// whole workbook has loaded. A negative T2CommitPos drops the note.
					if (T2CommitPos >= 0)
					{
						int row = T2CommitPos;
						List<BehaviorSearch> l;
						if (!WowBuffer.TryGetValue(row, out l))
						{
							l = new List<BehaviorSearch>();
							WowBuffer.Add(row, l);
						}

						l.Add(new BehaviorSearch(buf, CreationDate));
					}
					break;
				case 0x85:
					HourOfDay0.LoadVimRc2(new TypeIcon(FlexCel.Core.FakeInputNode.TestCAsA(buf, 0), FlexCel.Core.FakeInputNode.InfoTest(buf, 4), SeatDifference.IsSameDate(false, buf, 6, CreationDate)));
					break;
				case 0x21:
				case 0x221:
					HourOfDay0.Expire(RequestStream.HandleKey(NumWritesBits, rId, RegisterRef(buf, 12, CreationDate), ReceivedTotal));
					break;
				case 0x201:
					Cleanup(formArguments, buf);
					HourOfDay0.WriteImage(formArguments, RouteAttribute.ModuleName);
					break;
				case 0x205:
					Cleanup(formArguments, buf);
					HourOfDay0.WriteImage(formArguments, new SparkleKeys(buf));
					break;
				case 0x203:
					Cleanup(formArguments, buf);
					HourOfDay0.WriteImage(formArguments, new MongoCursor(buf));
					break;
				case 0xBE:
					HourOfDay0.TryHandleCut(formArguments, new ReadOperation(rId, buf, CurIndent, oFirst));
					break;
				case 0xBD:
					HourOfDay0.TryHandleCut(formArguments, new MvxVisibility(rId, buf, CurIndent, oFirst));
					break;
				case 0x27E:
					Cleanup(formArguments, buf);
					HourOfDay0.WriteImage(formArguments, new ObjectCreator(buf));
					break;
				case 0x207:  //string
					HourOfDay0.ToGuid(formArguments, new GeneralItemDto(FindHomeChain(true, buf, 0, CreationDate)));
					break;
				case 0xE0:
					HourOfDay0.PutPageImpl(new EnumSpec(rId, buf, BoundaryName, ConstantIdsVar, CurIndent, CreationDate));

					// Each 0xE0 record adds one to StatusUtil, which keeps it equal to the number
					// of records passed to PutPageImpl.
					ETagRequest.ShortAndInt(buf, ref RemovedRe);
					StatusUtil++;
					break;
				case 0x87D:
					HourOfDay0.StylesheetData(new OptionInfo(buf, oFirst));
					break;
				case 0x87C:
					HourOfDay0.WriteRaw(new ETagRequest(buf));
					break;
				case 0x31:
					HourOfDay0.CtorFull(new CommandBuilder(rId, buf, CreationDate));
					break;
				case 0x41E:
					// A null encoding means NodeAt saw a 0x0600/5 header, so the record is kept
					// raw instead of decoded.
					if (CreationDate == null)
						HourOfDay0.TestTwoSymbols(new DataBuffer(rId, buf));
					else
						HourOfDay0.TestTwoSymbols(new DataBuffer(FindHomeChain(false, buf, 2, CreationDate), FlexCel.Core.FakeInputNode.InfoTest(buf, 0), TadaFace.RecoveryMode, TadaFace.ActiveFileName));
					break;
				case 0x92:
					if (hostCallback)
						HourOfDay0.DivMod(new JobKey(rId, buf, oFirst));
					else
						HourOfDay0.UpdateState(new JobKey(rId, buf, oFirst));
					break;
				case 0x293:
					HourOfDay0.HistCount(new UsingNamespace(rId, buf, CurIndent, CreationDate));
					break;
				case 0x892:
					HourOfDay0.EvalOrExpr(new AddressType(rId, buf, oFirst));
					break;
				case 0x204:
					Cleanup(formArguments, buf);
					HourOfDay0.ToCairoColor(formArguments, new LogOnModel(SeatDifference.GetStreamEvent(true, buf, 6, CreationImpl(buf, 4))));
					break;
				case 0xD6:
					Cleanup(formArguments, buf);
					HourOfDay0.TriggerPaused(formArguments, new FileParameter(IsNested(buf)));
					break;
				case 0x208:
					HourOfDay0.TryCommitAsync(formArguments, new StreamHelpers(buf, CurIndent));
					break;
				case 0x18:
					HourOfDay0.WriteGuidHeap(AddAll(rId,buf));
					break;
				case 0x236:
					HourOfDay0.DetachEvents(OuterDest.SetFullName(rId,buf));
					break;
				case 0x3C:
					// A continuation record is only valid straight after the record it extends; if
					// one shows up here, the file is invalid.
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case 0x15:
					HourOfDay0.ShowErrorImage(SeatDifference.GetStreamEvent(false, buf, 0, CreationDate));
					break;
				case 0x14:
					HourOfDay0.EndGetMessage(SeatDifference.GetStreamEvent(false, buf, 0, CreationDate));
					break;
				case 0x2B:
					HourOfDay0.Asymmetric(buf);
					break;
				case 0x26:
					HourOfDay0.MapToBsonValue(buf);
					break;
				case 0x27:
					HourOfDay0.EnsurePositive(buf);
					break;
				case 0x28:
					HourOfDay0.ParsePaths(buf);
					break;
				case 0x29:
					HourOfDay0.LastSearch1(buf);
					break;
				case 0xA1:
					HourOfDay0.LookupIndexers(new GenericContext(rId, buf, oFirst));
					break;
				case 0x2A:
					HourOfDay0.GetGraphAsync(buf);
					break;
				case 0x84:
					HourOfDay0.DefaultProfile(buf);
					break;
				case 0x83:
					HourOfDay0.BlobSizeHeader(buf);
					break;
				case 0x81:
					HourOfDay0.ForChild(buf);
					break;
				case 0xE5:
					HourOfDay0.ReadNDigits(new NativeJob(rId, buf, oFirst));
					break;
				case 0x17:
					FileUpdated(buf);
					break;
				case 0x8C:
					HourOfDay0.TestTDelegate(new HttpBootstrap(rId, buf, oFirst));
					break;
				case 0x3D:
					if (hostCallback)
						HourOfDay0.TestIndexOf(new RuntimeOS(rId, buf, oFirst));
					else
						HourOfDay0.ReleaseMessage(new RuntimeOS(rId, buf, oFirst));
					break;
				case 0x23E:
					HourOfDay0.GetFileStream(GetLastEpochs(buf));
					break;
				case 0x41:
					HourOfDay0.GetSymReader(new AFnImpl(rId, buf));
					break;
				case 0x1D:
					HourOfDay0.GetSpans6(new MvxSourceStep(rId, buf, oFirst));
					break;
				case 0xA0:
					HourOfDay0.Compile1(new DispatchReader(rId, buf, oFirst)); 
					break;
				case 0x80:
					HourOfDay0.WriteRegex(new BooleanAuto(rId, buf, oFirst));
					break;
				case 0x61:
					HourOfDay0.AddTagSet(buf);
					break;
				case 0x1B:
					HourOfDay0.ReadTypeName(new ConfigB(rId, AsUInt64Test(buf), oFirst));
					break;
				case 0x1A:
					HourOfDay0.RemoveLink(new CharacterInput(rId, AsUInt64Test(buf), oFirst));
					break;
				case 0x7D:
					UpdatePosition(ref buf);
					HourOfDay0.IdentityTest1(new InMemoryBus2(rId, buf, CurIndent, oFirst)); 
					break;
				case 0x55:
					HourOfDay0.TestDate(buf);
					break;
				case 0x99:
					HourOfDay0.Explain(buf);
					break;
				case 0x225:
					HourOfDay0.NextInternal(new WriterNode(rId, buf, oFirst));
					break;
				case 0x1001:
					HourOfDay0.MakeByteBlob(buf);
					break;
				case 0x2F: //throw exception if encrypted.
					XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
					break;
				case 0x12:
					if (hostCallback)
						HourOfDay0.ArrayByte(new ExplicitBlock(rId, buf, oFirst));
					else
						HourOfDay0.IsChangeIntent(new ExplicitBlock(rId, buf, oFirst));
					break;
				case 0x19:  //WinProtect 
					HourOfDay0.IsClsCompliant(new UpdateResult(rId, buf, oFirst));
					break;
				case 0x63:
					HourOfDay0.StopTotal(new CommandC(rId, buf, oFirst));
					break;
				case 0xDD:
					HourOfDay0.GetBySubject(new BufferPage(rId, buf, oFirst));
					break;
				case 0x13:
					if (hostCallback)
						HourOfDay0.SetRequest(new ObjectScanner(rId, buf, oFirst));
					else
						HourOfDay0.ByteArrays(new ObjectScanner(rId, buf, oFirst));
					break;
				case 0x86:
					HourOfDay0.EndBreakLease(new RestClient(rId, buf, oFirst));
					break;
                case 0x5C:
                    // A blank 14 * 8 byte record carries only the decoded name.
                    HasBytes nextO = new HasBytes(rId, new Byte[14 * 8], null);
                    nextO.EmptySubject = FindHomeChain(false, buf, 0, CreationDate);

                    if (hostCallback)
						HourOfDay0.ToScalarList(nextO);
					else
						HourOfDay0.CastNegation(nextO);
					break;
				case 0x5B:
					HourOfDay0.ExpandCapacity(new SomeEndpoint(rId, SeatDifference.GetStreamEvent(false, buf, 4, CreationDate), oFirst));
					break;
				case 0x1AF:
					HourOfDay0.ParseAliasList(new RawConnection(rId, buf, oFirst));
					break;
				case 0x1BC:
					HourOfDay0.FormatLong(new BaseTool(rId, buf, oFirst));
					break;
				case 0x8D:
					HourOfDay0.MultipleItems(buf);
					break;
				case 0x22:
					HourOfDay0.Disassemble(buf);
					break;
				case 0x40: // Backup
					HourOfDay0.TestDouble(buf);
					break;
				case 0x1B7: // RefreshAll
					HourOfDay0.GetBoolValue(buf);
					break;
				case 0x0E:
					HourOfDay0.MediaFeature(buf);
					break;
				case 0xDA: //bookbool
					HourOfDay0.ElementSizeOf(new DerivedNew(rId, buf, oFirst));
					break;
				case 0x0D:
					HourOfDay0.DockTarget(buf);
					break;
				case 0x0C:
					HourOfDay0.TestRedInfo(buf);
					break;
				case 0x0F:
					HourOfDay0.ListContainers(buf);
					break;
				case 0x11:
					HourOfDay0.EndRemoval(buf);
					break;
				case 0x10:
					HourOfDay0.TestInsert(buf);
					break;
				case 0x5F:
					HourOfDay0.GetSafeModel(buf);
					break;
				case 0x82:
					HourOfDay0.FontLoader(buf);
					break;
				case 0x5D:
					// A picture object is remembered so that the next 0x7F record can be attached
					// to it. GetIdMember clears it for any other record.
					MvxApplicable cSheet = new MvxApplicable(buf, TadaFace, oFirst, CreationDate);
					if (cSheet.WrapResult() == TObjectType.Picture)
						AbnormalExit = cSheet;
					HourOfDay0.UserSetupUrl(cSheet);
					break;
				case 0x7f:
					HourOfDay0.RShiftInteger(new CFLAGSYM_FLAGS(buf, AbnormalExit, oFirst), CreationDate, 5, ContainsAll);
					// Cleared after use so that the picture cannot be attached to a second 0x7F.
					AbnormalExit = null;
					break;
				case 0xAB:
					HourOfDay0.SetGroups(buf);
					break;
			}
            HourOfDay0.GetUserString(rId);
        }
		internal override Shortie TriggerInvoke(ConditionType Opener)
		{
			int rId;
			Byte[] buf;
			OptionValue oFirst;

			GetIdMember(Opener, out rId, out buf, out oFirst);
            HourOfDay0.GetUserString(rId);
            return null;
        }

        /// <summary>
        /// Reads the current record and moves on to the next header. When the next record is a
        /// continuation, the continuation blocks are read into HttpNotFound, so the caller sees the
        /// full record.
        /// </summary>
        private void GetIdMember(
        #region auto
 ConditionType IsConnecting, out int ExamplePrefix, out byte[] IconForeground, out OptionValue HttpNotFound)
        {
            #region Body
            ExamplePrefix = EmptySelection.Combine;
            IconForeground = new Byte[EmptySelection.OnFirstWrite];
            StartColumnKey.ToAction(IconForeground, IconForeground. Length);
            HttpNotFound = null;

            if (UnknownOption.Minimized != null && ExamplePrefix != 0x0809 && ExamplePrefix != 0xE1)
                IconForeground = UnknownOption.Minimized.PrintModifiers(IconForeground, StartColumnKey.SampleSize - IconForeground.Length, 0, IconForeground.Length, IconForeground.Length);
            if (IsConnecting != null)
            {
                // Records of two bytes or fewer give no 16-bit value, so 0 is used.
                if (IconForeground.Length > 2)
                {
                    IsConnecting.AbStreams = BitConverter.ToUInt16(IconForeground, 0);
                }
                else
                {
                    IsConnecting.AbStreams = 0;
                }
                IsConnecting.AllUpper = 0;
                IsConnecting.InitObj = 0;
            }

            if (AfterRequest)
            {
                EmptySelection.Combine = 0x0A;
                EmptySelection.OnFirstWrite = 0;
            }
            else
            {
                // The next header is read before the record is dispatched, so continuation records
                // are detected here and never reach ClearCache on their own.
                StartColumnKey.ToAction(EmptySelection.ProgressSpeed, EmptySelection.OperationType);

                switch (EmptySelection.Combine)
                {
                    case 0x3C:
                    case 0x43C:
                    case 0x812:
                    case 0x875:
                    case 0x87F:
                    case 0x89F:
                        HttpNotFound = FindAssemblies();
                        break;
                }

            }

            //Some records are only valid under some other. if they are indentified by themseves only, we will get false indentations in the unknown record. 
            if (ExamplePrefix != 0x7F)
                AbnormalExit = null; 
            #endregion
        }
        #endregion

        internal override void FixRootDest()
		{
			// Comments are added only after base loading finishes, because they need the sheets
			// and formats in place.
			base.FixRootDest();
			int active = TadaFace.ActiveSheet;
			foreach (int t in WowBuffer.Keys)
			{
				List<BehaviorSearch> l;
				if(WowBuffer.TryGetValue(t, out l))
				{
					// Keys are 0-based, while ActiveSheet is 1-based. The sheet is switched here
					// because SetComment works on the active sheet, and the original selection is
					// restored afterwards.
					TadaFace.ActiveSheet = 1 + t;
					foreach (BehaviorSearch ns in l)
					{
						TCommentProperties cp = TCommentProperties.CreateStandard(ns.Bearer, ns.ChildSections, TadaFace);
						// The comment box is autofitted to its text before it is stored, using
						// ratio arguments of 1.6 and 1.2.
						cp.Anchor = TadaFace.AutofitComment(ns.Outlining, 1.6, false, 1.2, 0, cp.Anchor);
						TadaFace.SetComment(ns.Bearer, ns.ChildSections, ns.Outlining, "", cp);
					}
				}
			}
		
			WowBuffer.Clear();
			if (TadaFace.ActiveSheet != active)
				TadaFace.ActiveSheet = active;
		}

		private void UpdatePosition(ref byte[] Whatever)
		{
			// Sets bit 0x2 in the 16-bit flags at offset 8 while keeping the other bits.
			FlexCel.Core.FakeInputNode.ForApplication(Whatever, 8, FlexCel.Core.FakeInputNode.InfoTest(Whatever, 8) | 0x2);
		}

        private void Cleanup(ConditionType SemicolonToken, byte[] IsShuttingDown)
        {
            if (SemicolonToken == null)
                return;
            
            // The row and column are read from offsets 2 and 4. When CurIndent is set, it remaps
            // the stored format index.
            SemicolonToken.AllUpper = FlexCel.Core.FakeInputNode.InfoTest(IsShuttingDown, 2);
            SemicolonToken.InitObj = FlexCel.Core.FakeInputNode.InfoTest(IsShuttingDown, 4);
            
            if (CurIndent != null)
                SemicolonToken.InitObj = CurIndent.TestReturn(SemicolonToken.InitObj);
        }

		private void FileUpdated(byte[] PackageName)
		{
		}
		private FakeProducer AddAll(int CallZone, byte[] Favicon)
		{
			int Left = FlexCel.Core.FakeInputNode.InfoTest(Favicon, 0);
			string ChildText = null;
			// A zero byte at offset 2 means the record has no single-character key, so ChildText
			// stays null.
			if (Favicon[2] != 0)
				ChildText = Convert.ToString((char)Favicon[2], CultureInfo.InvariantCulture);
			int count = 0;

			string EntityName = null;
			if (Favicon[3] > 0)
				EntityName = SeatDifference.MergeColor(false, Favicon, 14,  (int)Favicon[3], CreationDate);

			count += Favicon[3];
			FlexCel.Core.ChangePassword f;
			// The optional strings follow in order after the 14-byte header and the name, so count
			// advances by each length in turn. Each read first checks that the data has not run
			// out, because short records leave the later fields null.
			if (14 + count >= Favicon.Length)
				f = new FlexCel.Core.ChangePassword(null);
			else
			{
				bool isSeek;
				bool trunk;

				int c;
				byte[] ext = ScanChildren(Favicon, 14 + count, FlexCel.Core.FakeInputNode.InfoTest(Favicon, 4), out c, CreationDate);

				f = CompileSass.ReadInternal(NumWritesBits, -1, -1, ext, 14 + count, c, true, ReceivedTotal, out isSeek, out trunk);
			}
			// The stored value is 1-based, so one is taken away.
			int Bottom = FlexCel.Core.FakeInputNode.InfoTest(Favicon, 8) - 1;
            string sharp = null;
            if (14 + count < Favicon.Length && Favicon[10] > 0)
            {
                sharp = SeatDifference.MergeColor(false, Favicon, 14 + count, Favicon[10], CreationDate);
                count += Favicon[10];
            }

            string browserDownload = null;
			if (14+count < Favicon.Length && Favicon[11] > 0)
			{
				browserDownload = SeatDifference.MergeColor(false, Favicon, 14 + count, Favicon[11], CreationDate);
				count += Favicon[11];
			}

			string remainder = null;
			if (14 + count < Favicon.Length && Favicon[12] > 0)
			{
				remainder = SeatDifference.MergeColor(false, Favicon, 14 + count, Favicon[12], CreationDate);
				count += Favicon[12];
			}

			string i4DeviceId = null;
			if (14 + count < Favicon.Length && Favicon[13] > 0)
			{
				i4DeviceId = SeatDifference.MergeColor(false, Favicon, 14 + count, Favicon[13], CreationDate);
				count += Favicon[13];
			}

			return new FakeProducer(CallZone, f, Left, EntityName, ChildText, Bottom, sharp, browserDownload, remainder, i4DeviceId);
		}

        private Richstatus GetLastEpochs(byte[] Bounds)
		{
			return new Richstatus(false) { Political = FlexCel.Core.FakeInputNode.InfoTest(Bounds, 0), Filter1 = FlexCel.Core.FakeInputNode.InfoTest(Bounds, 2), TaskOfT = FlexCel.Core.FakeInputNode.InfoTest(Bounds, 4) };
		}

		private byte[] RegisterRef(byte[] TargetFolder, int KILOMETERS, System.Text.Encoding Forename)
		{

			int RequestJson;
			// The text that starts at offset+2 is re-encoded, and the 16-bit length at offset is
			// rewritten with the new character count. Bytes before the offset are copied
			// unchanged.
			byte[] newStyle = ScanChildren(TargetFolder, KILOMETERS + 2, FlexCel.Core.FakeInputNode.InfoTest(TargetFolder, KILOMETERS), out RequestJson, Forename);
			FlexCel.Core.FakeInputNode.ForApplication(newStyle, KILOMETERS, RequestJson);
			return newStyle;
		}

		private byte[] ScanChildren(byte[] Producers, int LocalTime, int BeginRegex, out int GoToFileReturn, System.Text.Encoding IsAccepted)
		{
			DistinctClause eddr = new DistinctClause();
			eddr.EqualKey(Producers, LocalTime, LocalTime + BeginRegex, ContainsAll, null, SampleEnum.NotJoinMeeting, IsAccepted, 5, false);
			int charCount = eddr.RelativeUrl;
			byte[] Chapter = new byte[LocalTime + charCount];

			System.Array.Copy(Producers, 0, Chapter, 0, LocalTime);
			eddr.NotJson(Chapter, LocalTime);
			// The returned count excludes ContainerPort, so it can differ from the number of bytes
			// written.
			GoToFileReturn = Chapter.Length - LocalTime - eddr.ContainerPort; 
			return Chapter;

		}

		private System.Text.Encoding CreationImpl(byte[] Stylesheet, int RequiresSSL)
		{
			// When the data is too short to hold a 16-bit format index at the offset, the
			// file-wide encoding is used.
			if (Stylesheet == null || Stylesheet.Length < RequiresSSL + 2)
				return CreationDate;

			byte charSet = NoRecurVar.RunQasm(TadaFace,FlexCel.Core.FakeInputNode.InfoTest(Stylesheet, RequiresSSL));

			Encoding found;
			// Cells in a row usually share one format, so the last charset and its encoding are
			// cached.
			if (NoRecurVar.ReadAcceptType(charSet, out found))  //we do this to imporve speed when trying the charset for a range of cells with the same format.
				return found;

			found = TestEmpty(charSet);
            NoRecurVar.SetPromptTags(charSet, found);
            return found;
		}

		private Encoding TestEmpty(byte OriginalItems)
		{
			switch(OriginalItems)
			{
				// Charset 0 and any unlisted charset fall back to the file's encoding. Each listed
				// font charset maps to its Windows or DBCS code page, for example 128 maps to 932.
				case 0:
					return CreationDate;
				case 128:
					return EncodingHelper.GetEncoding(932);
				case 129:
					return EncodingHelper.GetEncoding(949);
				case 134:
					return EncodingHelper.GetEncoding(936);
				case 136:
					return EncodingHelper.GetEncoding(950);
				case 161:
					return EncodingHelper.GetEncoding(1253);
				case 162:
					return EncodingHelper.GetEncoding(1254);
				case 177:
					return EncodingHelper.GetEncoding(1255);
				case 178:
					return EncodingHelper.GetEncoding(1256);
				case 186:
					return EncodingHelper.GetEncoding(1257);
				case 204:
					return EncodingHelper.GetEncoding(1251);
				case 238:
					return EncodingHelper.GetEncoding(1250);
				default:
					return CreationDate; 
			}
		}

		private byte[] IsNested(byte[] Permissions)
		{
			string name = SeatDifference.IsSameDate(true, Permissions, 6, CreationImpl(Permissions, 4));
			ESConsts oc = new ESConsts(EmailLU.TexCoords, name, (TRTFRun[])null, false);
			int size = FlexCel.Core.FakeInputNode.InfoTest(Permissions, 6);
			int count = Permissions[8 + size];
			int strLen = oc.SpreadSregToAX();
			// The layout is 6 header bytes, then the re-encoded name, then a 16-bit count, then 4
			// bytes for each entry. Each single byte from the source is widened into a 16-bit
			// slot. For example, a count of 3 with a 10-byte name gives 6 + 10 + 2 + 12 = 30
			// bytes.
			byte[] buf = new byte[6 + strLen + 2 + 4 * count];

			Array.Copy(Permissions, 0, buf, 0, 6);
			oc.EnqueueMessage(buf, 6);
			FlexCel.Core.FakeInputNode.ForApplication(buf, 6 + strLen, count);
			for (int i = 0; i < count; i++)
			{
				checked
				{
					FlexCel.Core.FakeInputNode.ForApplication(buf, 6 + strLen + 2 + i * 4, Permissions[8 + size + 1 + i * 2]);
				}

				checked
				{
					FlexCel.Core.FakeInputNode.ForApplication(buf, 6 + strLen + 2 + i * 4 + 2, Permissions[8 + size + 1 + i * 2 + 1]);
				}
			}
			return buf;
		}
		private byte[] AsUInt64Test(byte[] SourceIds)
		{
			// Each 2-byte entry after the 2-byte count becomes a 6-byte entry with 255 stored at
			// its second half. For example, a 6-byte source gives 2 entries and a 14-byte buffer.
			int count = (SourceIds.Length - 2) / 2;
			byte[] buf = new byte[2 + 6 * count];
			FlexCel.Core.FakeInputNode.ForApplication(buf, 0, count);
			for (int i = 0; i < count; i++)
			{
				FlexCel.Core.FakeInputNode.ForApplication(buf, 2 + i * 6, FlexCel.Core.FakeInputNode.InfoTest(SourceIds, 2 + i * 2));
                checked
                {
                    FlexCel.Core.FakeInputNode.ForApplication(buf, 6 + i * 6, 255);
                }
			}
			return buf;
		}

		private string FindHomeChain(bool IsUnicodeClass, byte[] TextVersion, int MappedId, Encoding EventDate)
		{
			return SeatDifference.IsSameDate(IsUnicodeClass, TextVersion, MappedId, EventDate);
		}

		private void TypedCreate(byte[] AdminDistrict2)
		{
			// A caller-supplied encoding always wins over the file's code page record.
			if (Headers) return;

			int codePage = FlexCel.Core.FakeInputNode.InfoTest(AdminDistrict2, 0);

			switch (codePage)
			{
				// These special code page values do not map directly to an encoding number. 0x8000
				// selects Mac Roman (10000), and 0x8001 is read as 1252. Every other value is
				// passed through as a code page.
				case 0x16F:
					CreationDate = EncodingHelper.ASCII;
					return;
				case 0x4B0:
					CreationDate = Encoding.Unicode;
					return;
                case 0x8000: //mac
                    CreationDate = EncodingHelper.GetEncoding(10000);
                    return;
                case 0x8001:
                    CreationDate = EncodingHelper.GetEncoding(1252);
                    return;
                default:
					CreationDate = EncodingHelper.GetEncoding(codePage);
					return;
			}
		}
        #endregion
	}
    #endregion
}
