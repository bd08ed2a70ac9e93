/*
 * Reads BIFF8 records one at a time from an OLE2 stream and turns each into a typed record object
 * or routes it into the workbook being built. Each read method expects Digest to already hold the
 * id and length of a pending record header, which SearchMulti primes. It reads that many body
 * bytes and decrypts them when Adorner.Cipher is set. It then reads the next header or, when
 * l41da45ef39a8412080c0579721412ca3 is true, stores id 10 with length 0. Records that follow with
 * one of six continuation ids are gathered by GetSoundEx into a chain passed with the body.
 * EndRemoval dispatches most ids to ConstantField, FromResultType builds and returns records, and
 * HandleInput, SendRaw, RunCRAWorker and SendNull return only what they expect.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Per-read state lives in Digest (pending header id, pending length, header buffer) and
	/// Adorner (cipher, password); this class itself keeps only the stream and the two lists needed
	/// by TXFRecord.
	/// </summary>
	internal sealed class TBiff8Loader : TRecordLoader
	{
		/// <summary>
		/// Source of every byte read here: bodies and headers come through HtmlTemplateId, and
		/// repositioning goes through EchoMessage.
		/// </summary>
		[Borrower]private readonly TOle2File context;
		/// <summary>
		/// Used only when building the TXFRecord for id 224, together with CreditCard.
		/// </summary>
		[Borrower]private readonly TBorderList ProtectedMemory;
		[Borrower]private readonly ReturnStrings CreditCard;

		/// <summary>
		/// All arguments except the stream and the two lists used by TXFRecord are passed on to
		/// TRecordLoader.
		/// </summary>
		internal TBiff8Loader(TOle2File context, TXFIndexMap workbookInfo,
			TSharedStringTable flags, 
			FlexCel.Core.IFlexCelFontList fonts, TBorderList protectedMemory, ReturnStrings creditCard, TEncryptionData maximumDataTable,
			FlexCel.Core.TXlsBiffVersion biffVersion, TNameList logicalOp, TVirtualCellReader globalMask, FlexCel.Core.TTokenCache customNonce,
			TWorkbookGlobals streamReader):base(flags, fonts, maximumDataTable, biffVersion, workbookInfo, logicalOp, globalMask, customNonce, streamReader)
		{
			this.context = context;
			this.ProtectedMemory = protectedMemory;
			this.CreditCard = creditCard;
		}

		/// <summary>
		/// Reads a record header into Digest's header buffer. It must run once before the first
		/// read method so that Digest describes a pending record, and again whenever the stream has
		/// been moved by PrintString or HandlePatch.
		/// </summary>
		internal override void SearchMulti()
		{
			context.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
		}

		/// <summary>
		/// Moves the stream to the offset stored for sheet entry replacement in sid's sheet list,
		/// so that a following SearchMulti starts reading at that sheet's records.
		/// </summary>
		internal override void PrintString(int replacement, TWorkbookGlobals sid)
		{
			long cartID = sid.SheetList.k568ce444e6bd4df49cc064dee3635576[replacement].GetCartById();
			context.EchoMessage(cartID);
		}

        public override FlexCel.Core.AtomController r47f49c028aa143c7af48e8f043495d88 => FlexCel.Core.AtomController.Inherited;

        /// <summary>
        /// Checked after each body is read. When it is true, no header is read and Digest is set to
        /// id 10 with length 0, so the next read yields an id-10 record instead of reading further.
        /// </summary>
        internal override bool l41da45ef39a8412080c0579721412ca3 => context.ReadStartArray(3);

		/// <summary>
		/// Reads the pending record and every directly following record whose id is 60, 1084, 2066,
		/// 2165, 2175 or 2207, returning them as one linked chain headed by the first. For example,
		/// a pending id 60 followed by another 60 and then id 253 yields two linked TContinueRecord
		/// objects and leaves 253 pending.
		/// </summary>
		internal TContinueRecord GetSoundEx()
		{
			// ret keeps the head to return to the caller, and curr is the tail that the next piece
			// is attached to.
			TContinueRecord ret = null;
			TContinueRecord curr = null;
			 do
			 {
			 	int kind = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
			 	byte[] hexBin = new byte[Digest.b7b1225bd2606487598b9e0a928813877];
			 	context.HtmlTemplateId(hexBin, hexBin.Length);
				// Bodies are decrypted except for ids 2057 and 225, which are used as read. The
				// offset argument is yb6f990049d2e49088d77bc784cedeed5 minus the body length,
				// which points back to where the body began.
				if (Adorner.Cipher != null && kind != 2057 && kind != 225)
					hexBin = Adorner.Cipher.Unassign(hexBin, context.yb6f990049d2e49088d77bc784cedeed5 - hexBin.Length, 0, hexBin.Length, hexBin.Length);
			 
				TContinueRecord next = new TContinueRecord(kind, hexBin, null);
			 	if (ret == null)
			 	{
			 		ret = next;
			 		curr = next;
			 	}
			 	else
			 	{
			 		// MinusEq attaches next after curr, and curr then advances, so the pieces stay
			 		// in stream order.
			 		curr.MinusEq(next);
					curr = next;
			 	}

				// This either reads the following header, whose id the loop condition then tests,
				// or fakes id 10 with length 0. Id 10 is not a continuation id, so the loop ends.
				if (!l41da45ef39a8412080c0579721412ca3)
				{
					context.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
				}
				else
				{
					Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 10;
					Digest.b7b1225bd2606487598b9e0a928813877 = 0;
				}

			} while (Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 60 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2066 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2165 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2175 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 1084 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2207);

			return ret;
		}

		/// <summary>
		/// Skips the pending body without reading or decrypting it, by passing EchoMessage the
		/// value yb6f990049d2e49088d77bc784cedeed5 plus the pending length. Digest still describes
		/// the skipped record, so a new header must be read before the next read call.
		/// </summary>
		internal override void HandlePatch()
		{
			context.EchoMessage(context.yb6f990049d2e49088d77bc784cedeed5 + Digest.b7b1225bd2606487598b9e0a928813877);
		}

		/// <summary>
		/// Copies one record as-is into a, with no continuation handling and no dispatch, and
		/// tracks nesting in l. Starting from 0, the sequence 2057, 2057, 10, 10 moves l to 1, 2, 1
		/// and then 0, so the caller can stop when the block that opened it closes.
		/// </summary>
		internal override void LastOrDefault(TRecordList a, ref int l)
		{
		 	int kind = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
		 	byte[] hexBin = new byte[Digest.b7b1225bd2606487598b9e0a928813877];
		 	context.HtmlTemplateId(hexBin, hexBin.Length);
			if (Adorner.Cipher != null && kind != 2057 && kind != 225)
				hexBin = Adorner.Cipher.Unassign(hexBin, context.yb6f990049d2e49088d77bc784cedeed5 - hexBin.Length, 0, hexBin.Length, hexBin.Length);

			// Only ids 10 and 2057 move the nesting counter; every other id becomes a plain
			// TXlsRecord and leaves l unchanged.
			switch(kind)
			{
				case 10:
					a.Teardown(new TEofRecord(kind, hexBin, (TContinueRecord)null));
					l += -1;
					break;
				case 2057:
					a.Teardown(new TBofRecord(kind, hexBin, null));
					l += 1;
					break;
				default:
					a.Teardown(new TXlsRecord(kind, hexBin, null));
					break;
			}
			
		 	// Continuation ids are not collected here, so a continuation record that follows is
		 	// copied as its own TXlsRecord on the next call.
		 	if (!l41da45ef39a8412080c0579721412ca3)
		 	{
		 		context.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
		 	}
		 	else
		 	{
		 		Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 10;
		 		Digest.b7b1225bd2606487598b9e0a928813877 = 0;
		 	}
		}

		/// <summary>
		/// Reads the pending record and its continuation chain, then hands them to the matching
		/// ConstantField method. For ids that have two targets, caller chooses between them; for
		/// example id 10 goes to BuildTrie when true and CanBeEqual when false. ConstantField is
		/// not null-checked here, unlike in the other readers, and paths that don't throw end with
		/// FindTypeNode(t).
		/// </summary>
		internal override void EndRemoval(OptionsRoute instances, bool caller)
		{
			// t is the record id, hexBin is the decrypted body, and tnRowFlags is the continuation
			// chain, or null when none followed.
			AsQueryable(instances, out int t, out byte[] hexBin, out TContinueRecord tnRowFlags);

			switch (t)
			{
				case 10:
					{
						TEofRecord next = new TEofRecord(t, hexBin, tnRowFlags);
						if (caller)
							ConstantField.BuildTrie(next);
						else
							ConstantField.CanBeEqual(next);
						break;
					}
				case 96:
					ConstantField.ReadTypes();
					break;
				case 6:
					// CompareBinary fills Orbital and Captures from bytes 2 to 5 before the
					// formula is parsed and stored against instances.
					CompareBinary(instances, hexBin);
					ConstantField.ParsePrototype(instances, TFormulaRecord.AsXmlDocument(SetColor, hexBin, ObjectCache));
					break;
				case 1030:
					CompareBinary(instances, hexBin);
					ConstantField.ParsePrototype(instances, TFormulaRecord.ParseNull(SetColor, hexBin, ObjectCache));
					break;
				case 1212:
					ConstantField.ToUInt(instances, hexBin);
					break;
				case 236:
					ConstantField.QueryStructure(new FakeObject(t, hexBin, tnRowFlags));
					break;
				case 235:
					ConstantField.CreatableTypes(new Model3(t, hexBin, tnRowFlags));
					break;
				case 2150:
					if (caller)
						ConstantField.RemoveLeft(new ExitProcessor(t, hexBin, tnRowFlags));
					else
						ConstantField.ReplaceChar2(new AddFilesTo7Zip(t, hexBin, tnRowFlags));
					break;
				case 438:
					// Ids 438 and 93 are read through RunCRAWorker; when one reaches this switch
					// it raises ErrExcelInvalid.
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case 93:
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case 28:
					// Only the 16-bit value at offset 2 is taken, and Captures keeps the 0 that
					// AsQueryable set.
					instances.Orbital = FlexCel.Core.ByteArrayConverter.GetUInt16(hexBin, 2);
					ConstantField.AddExpression(instances, new PopOperation(hexBin));
					break;
				case 512:
					ConstantField.WithConversion(new CorSymVarFlag(t, hexBin, tnRowFlags));
					break;
				case 252:
					ConstantField.OnEventAsync(new DateRequest(t, hexBin, tnRowFlags));
					break;
				case 133:
					ConstantField.ReadAttributes(new TBoundSheetRecord(t, hexBin, tnRowFlags));
					break;
				case 442:
					if (caller)
						ConstantField.GetMaxPosition(new TCodeNameRecord(t, hexBin, tnRowFlags));
					else
						ConstantField.GetBlobRequest(new TCodeNameRecord(t, hexBin, tnRowFlags));
					break;
				case 211:
					ConstantField.WithState(new ThreadScope(t, hexBin, tnRowFlags));
					break;
				case 2146:
					ConstantField.Test3x3(new ParseMaster(t, hexBin));
					break;
				case 33:
				case 545:
					// Ids 33 and 545 share the same parser and the same target.
					ConstantField.GenTestForInts(TArrayRecord.CompleteItem(SetColor, t, hexBin, ObjectCache));
					break;
				case 513:
					CompareBinary(instances, hexBin);
					// Id 513 stores the shared TEmptyCell.OldToNew instance instead of building a
					// cell from the body, after CompareBinary has taken bytes 2 to 5.
					ConstantField.BatchImpl(instances, TEmptyCell.OldToNew);
					break;
				case 517:
					CompareBinary(instances, hexBin);
					ConstantField.BatchImpl(instances, new MyBinaryWriter(hexBin));
					break;
				case 515:
					CompareBinary(instances, hexBin);
					ConstantField.BatchImpl(instances, new MethodExpr(hexBin));
					break;
				case 190:
					ConstantField.ContentsEqual(instances, new VDirTool(t, hexBin, GroupDecrease, tnRowFlags));
					break;
				case 189:
					ConstantField.ContentsEqual(instances, new Octicon(t, hexBin, GroupDecrease, tnRowFlags));
					break;
				case 638:
					CompareBinary(instances, hexBin);
					ConstantField.BatchImpl(instances, new MapEnumerator(hexBin));
					break;
				case 519:
					ConstantField.BeforeMethod(instances, new FieldBase(t, hexBin, tnRowFlags));
					break;
				case 225:
					ConstantField.SetTextEffects(new HslColor(t, hexBin, tnRowFlags));
					break;
				case 226:
					ConstantField.EnumModuleRefs(new AnonymousType(t, hexBin, tnRowFlags));
					break;
				case 224:
					// PEVerify then updates VerifierBox from the same body, and Count grows by one
					// per id-224 record, so n of them raise it by n.
					ConstantField.GetFullText(new TXFRecord(t, hexBin, ProtectedMemory, CreditCard, GroupDecrease));
					NullableInfo.PEVerify(hexBin, ref VerifierBox);
					Count += 1;
					break;
				case 2173:
					ConstantField.TestReset(new TableOperation(hexBin, tnRowFlags));
					break;
				case 2172:
					ConstantField.ConnectTo(new NullableInfo(hexBin));
					break;
				case 2198:
					ConstantField.SetIsRequired(TThemeRecord.ModifyStack(hexBin, tnRowFlags, StackFrameNode.SchemeField));
					break;
				case 2189:
					ConstantField.DecodeBlob(new TDxfRecord(t, hexBin));
					break;
				case 2191:
					ConstantField.CurrentSearch3(new UnfocusEffect(t, hexBin, tnRowFlags));
					break;
				case 2190:
					ConstantField.BeginObject(new EmailSkill(t, hexBin, tnRowFlags));
					break;
				case 2192:
					ConstantField.AppendPrintTo(new BigInt(t, hexBin, tnRowFlags));
					break;
				case 49:
					ConstantField.CheckGeneral(new TFontRecord(t, hexBin));
					break;
				case 1054:
					ConstantField.TestMapGuid(new TNumberFormatRecord(t, hexBin));
					break;
				case 146:
					if (caller)
						ConstantField.StartDrag(new TPaletteRecord(t, hexBin, tnRowFlags));
					else
						ConstantField.VerifyBsonType(new TPaletteRecord(t, hexBin, tnRowFlags));
					break;
				case 4188:
					if (caller)
						ConstantField.CreateSeats(new BecomeShutdown(t, hexBin, tnRowFlags));
					else
						ConstantField.GetTagsFull(new BecomeShutdown(t, hexBin, tnRowFlags));
					break;
				case 2128:
					ConstantField.NtlmEmailTest(new InnerDest(t, hexBin, tnRowFlags));
					break;
				case 659:
					ConstantField.EmitAddressOf(new TextType(t, hexBin, GroupDecrease, null));
					break;
				case 2194:
					ConstantField.GetConventions(new AccountDebited(t, hexBin, tnRowFlags));
					break;
				case 253:
					CompareBinary(instances, hexBin);
					// The 32-bit value at offset 6 is passed through RootKey.OnNameChanged, and
					// the result is stored as the cell value.
					ConstantField.BatchImpl(instances, RootKey.OnNameChanged(FlexCel.Core.ByteArrayConverter.GetUInt32(hexBin, 6)));
					break;
				case 516:
					CompareBinary(instances, hexBin);
					ConstantField.SetRawValue(instances, new TInlineStringCell(hexBin));
					break;
				case 214:
					CompareBinary(instances, hexBin);
					ConstantField.TruncateAfter(instances, new TRichInlineStringCell(hexBin));
					break;
				case 520:
					ConstantField.ReadOutPrompt(instances, new TRowRecord(hexBin, GroupDecrease));
					break;
				case 24:
					ConstantField.LanguageBind(TNameRecord.TestBlobSAS(SetColor, t, hexBin, ObjectCache));
					break;
				case 2196:
					ConstantField.CreateStub(new StoreResponse(t, hexBin));
					break;
				case 566:
					ConstantField.IListInsert(TDataTableRecord.ByteArrays(t, hexBin));
					break;
				case 229:
					ConstantField.DrawChannel(new LogWriterUtils(t, hexBin, tnRowFlags));
					break;
				case 432:
					ConstantField.FindToken(new BlowUpModule(t, hexBin, 0, tnRowFlags));
					break;
				case 433:
					ConstantField.SetPoolSize(new Startup(t, hexBin, tnRowFlags), SetColor, ObjectCache, GcRequested);
					break;
				case 2169:
					ConstantField.FindToken(new BlowUpModule(t, hexBin, 12, tnRowFlags));
					break;
				case 2170:
					ConstantField.ActiveFormTest(new TCf12Record(t, hexBin, tnRowFlags), SetColor, ObjectCache, GcRequested);
					break;
				case 2171:
					ConstantField.IgnoreOutput(new GenInterface(t, hexBin, tnRowFlags), GcRequested);
					break;
				case 434:
					ConstantField.GetTheType(new HostArg(t, hexBin, tnRowFlags));
					break;
				case 446:
					ConstantField.ListOfNSSystem(new MiscExtensions(t, hexBin, tnRowFlags));
					break;
				case 440:
					ConstantField.SiteNameStatic(THyperlinkRecord.EmptyUrl(t, hexBin));
					break;
				case 2048:
					ConstantField.IsSize(THLinkTooltipRecord.RemovePaging(t, hexBin));
					break;
				case 60:
					// A run of id-60 records that follows a record is absorbed into that record's
					// chain by AsQueryable, so an id 60 that arrives here on its own is rejected.
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case 21:
					ConstantField.ArrayToIList(hexBin);
					break;
				case 20:
					ConstantField.EmitCleanup(hexBin);
					break;
				case 2204:
					ConstantField.ResetSelection(hexBin);
					break;
				case 43:
					ConstantField.TestStructName(hexBin);
					break;
				case 38:
					ConstantField.TestGuidRefId(hexBin);
					break;
				case 39:
					ConstantField.ParseNumberNaN(hexBin);
					break;
				case 40:
					ConstantField.JobPaused(hexBin);
					break;
				case 41:
					ConstantField.TestRgb(hexBin);
					break;
				case 161:
					ConstantField.CreateTypeList(new TSetupRecord(t, hexBin, tnRowFlags));
					break;
				case 77:
					ConstantField.GetUnmanaged(new WriteOperation(t, hexBin, tnRowFlags));
					break;
				case 42:
					ConstantField.InitMembers(hexBin);
					break;
				case 132:
					ConstantField.ToCode(hexBin);
					break;
				case 131:
					ConstantField.DoInit(hexBin);
					break;
				case 129:
					ConstantField.DetectLoops(hexBin);
					break;
				case 157:
					ConstantField.ConfigureHttp(hexBin);
					break;
				case 158:
					ConstantField.DrawText(new SubModule(t, hexBin, tnRowFlags));
					break;
				case 2174:
					ConstantField.ArrayFloat(new GeocodePoint(t, hexBin, tnRowFlags));
					break;
				case 430:
					ConstantField.SetRawPosition(new TSupBookRecord(t, hexBin, tnRowFlags));
					break;
				case 23:
					ConstantField.ArrangeCore(new CheckIdWindow(t, hexBin, tnRowFlags));
					break;
				case 35:
				case 547:
					ConstantField.PointToPalette(new ObjectData(t, hexBin, tnRowFlags));
					break;
				case 140:
					ConstantField.InNamespace(new MessageBase(t, hexBin, tnRowFlags));
					break;
				case 66:
					ConstantField.GetXmlRoot(new TCodePageRecord(t, hexBin, tnRowFlags));
					break;
				case 448:
					ConstantField.UpdateEvent(new MongoIndex(t, hexBin, tnRowFlags));
					break;
				case 445:
					ConstantField.PutAll(new OptionInfo(t, hexBin, tnRowFlags));
					break;
				case 222:
					ConstantField.HoldItem(new ThreeExtension(t, hexBin, tnRowFlags));
					break;
				case 61:
					if (caller)
						ConstantField.AddProperties(new TWindow1Record(t, hexBin, tnRowFlags));
					else
						ConstantField.EnterIdle(new TWindow1Record(t, hexBin, tnRowFlags));
					break;
				case 574:
					ConstantField.GetTooltip(new TWindow2Record(t, hexBin));
					break;
				case 65:
					ConstantField.SpecAdd(new AdalConfig(t, hexBin));
					break;
				case 29:
					ConstantField.FindConference(new TSelectionRecord(t, hexBin, tnRowFlags));
					break;
				case 160:
					ConstantField.GetIncrement(new TZoomFraction(t, hexBin, tnRowFlags));
					break;
				case 128:
					ConstantField.VerifyMatches(new ReplayAdal(t, hexBin, tnRowFlags));
					break;
				case 176:
					ConstantField.WaitForResult(new ExitStatement(t, hexBin, tnRowFlags));
					break;
				case 208:
				case 209:
				case 210:
				case 213:
				case 227:
					if (caller)
						ConstantField.TestInt64RefId(new MvxException(t, hexBin, tnRowFlags));
					else
						ConstantField.ReadBinaryData(new MvxException(t, hexBin, tnRowFlags));
					break;
				case 205:
				case 220:
				case 2148:
				case 2177:
					if (caller)
						ConstantField.TestInt64RefId(new MvxException(t, hexBin, tnRowFlags));
					else
						ConstantField.AutoFormatter(new MvxException(t, hexBin, tnRowFlags));
					break;
				case 2050:
				case 2051:
				case 2052:
				case 2053:
				case 2054:
				case 2055:
				case 2058:
					if (caller)
						ConstantField.LocateView(new VaryByResource(t, hexBin, tnRowFlags));
					else
						ConstantField.AutoFormatter(new VaryByResource(t, hexBin, tnRowFlags));
					break;
				case 177:
				case 178:
				case 180:
				case 181:
				case 182:
				case 197:
				case 240:
				case 241:
				case 242:
				case 244:
				case 245:
				case 247:
				case 251:
				case 256:
				case 2060:
				case 2061:
				case 2062:
				case 2063:
				case 2064:
					if (caller)
						ConstantField.LocateView(new VaryByResource(t, hexBin, tnRowFlags));
					else
						ConstantField.ReadBinaryData(new VaryByResource(t, hexBin, tnRowFlags));
					break;
				case 2136:
					ConstantField.PrintNode(new HostMetaProxy(t, hexBin, tnRowFlags));
					break;
				case 2137:
					ConstantField.ObjectEquals(new JoinClause(t, hexBin, tnRowFlags));
					break;
				case 4168:
					ConstantField.TestAppendText(new MyObject(t, hexBin, tnRowFlags));
					break;
				case 97:
					ConstantField.ExtractHeaders(hexBin);
					break;
				case 27:
					ConstantField.OnProjections(new EngineFactory(t, hexBin, tnRowFlags));
					break;
				case 26:
					ConstantField.MixedUnits(new QuartzThread(t, hexBin, tnRowFlags));
					break;
				case 125:
					ConstantField.AddRenderer(new RealTimer(t, hexBin, GroupDecrease, tnRowFlags));
					break;
				case 85:
					ConstantField.ReadReference(hexBin);
					break;
				case 153:
					ConstantField.FromAssembly(hexBin);
					break;
				case 549:
					ConstantField.ShouldMatch(new TDefaultRowHeightRecord(t, hexBin, tnRowFlags));
					break;
				case 184:
					ConstantField.AllSentence(new LeafFriendCls(t, hexBin, tnRowFlags));
					break;
				case 185:
					ConstantField.TestSlaveOk(new NoRootModule(t, hexBin, tnRowFlags));
					break;
				case 425:
					ConstantField.RequestStartup(new MethodPattern(t, hexBin, tnRowFlags));
					break;
				case 426:
					ConstantField.IndexedCall(new LambdaBase(t, hexBin, tnRowFlags));
					break;
				case 427:
					ConstantField.NotifyWatches(new ModelObject3(t, hexBin));
					break;
				case 4097:
					ConstantField.AddJob(hexBin);
					break;
				case 2206:
					ConstantField.GenerateCall(new GeoJsonPoint(t, hexBin, tnRowFlags));
					break;
				case 2205:
					ConstantField.HandleMore(new MockQnAMaker(t, hexBin, tnRowFlags));
					break;
				case 2215:
					ConstantField.GetStateAsync(new MapperRegistry(t, hexBin, tnRowFlags));
					break;
				case 47:
				{
					// The cipher is built from the current password. If CharTest1 rejects it and
					// GenUnboxArg allows asking, OnPasswordEventArgs is raised through ToFullUrl,
					// the returned password replaces Adorner.Password, and the cipher is rebuilt
					// once.
					TFilePassRecord tDb = new TFilePassRecord(t, hexBin, false, tnRowFlags);
					// Once Cipher is set, AsQueryable decrypts every record body read after this
					// one, except ids 2057 and 225.
					Adorner.Cipher = tDb.GetDiagnostics(Adorner.Password);
					if (!Adorner.Cipher.CharTest1(Adorner.Password) && Adorner.GenUnboxArg())
					{
						OnPasswordEventArgs e = new OnPasswordEventArgs(Adorner.w2216d51b9eb64fde951d02426a295755);
						Adorner.ToFullUrl(e);
						Adorner.Password = e.Password;
						Adorner.Cipher = tDb.GetDiagnostics(Adorner.Password);
					}
					// This runs whether or not the event was raised, so a rejected password with
					// no prompt also ends in ErrInvalidPassword.
					if (!Adorner.Cipher.CharTest1(Adorner.Password))
						XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);
					break;
				}
				case 18:
					if (caller)
						ConstantField.RemoveTask(new EmbossEffect(t, hexBin, tnRowFlags));
					else
						ConstantField.FindModelType(new EmbossEffect(t, hexBin, tnRowFlags));
					break;
				case 25:
					ConstantField.TestPassives(new PropertySig(t, hexBin, tnRowFlags));
					break;
				case 99:
					ConstantField.ParseOnes(new DataBuilder(t, hexBin, tnRowFlags));
					break;
				case 221:
					ConstantField.DateHeader(new CurvesData(t, hexBin, tnRowFlags));
					break;
				case 19:
					if (caller)
						ConstantField.EvaluateTest(new LookupTable(t, hexBin, tnRowFlags));
					else
						ConstantField.VisitNew(new LookupTable(t, hexBin, tnRowFlags));
					break;
				case 2151:
					if (caller)
						ConstantField.CreateManifest(TYPTYPE.CreateResult(t, hexBin, tnRowFlags));
					else
						ConstantField.HasChanges(TYPTYPE.CreateResult(t, hexBin, tnRowFlags));
					break;
				case 134:
					if (caller)
						ConstantField.LoWord(new TWriteProtRecord(t, hexBin, tnRowFlags));
					else
						ConstantField.GetStateAsync(new TWriteProtRecord(t, hexBin, tnRowFlags));
					break;
				case 92:
					if (caller)
						ConstantField.SetupInsert(new SeqReadResult(t, hexBin, tnRowFlags));
					else
						ConstantField.GetBookmarks(new SeqReadResult(t, hexBin, tnRowFlags));
					break;
				case 91:
					ConstantField.GetPermissions(new Interface(t, hexBin, tnRowFlags));
					break;
				case 431:
					ConstantField.LoadTestModule(new MethodAction(t, hexBin, tnRowFlags));
					break;
				case 444:
					ConstantField.GetQueryOrForm(new LockQueueInfo(t, hexBin, tnRowFlags));
					break;
				case 141:
					ConstantField.CreateTagCache(hexBin);
					break;
				case 34:
					ConstantField.Route1(hexBin);
					break;
				case 64:
					ConstantField.EndOfWord(hexBin);
					break;
				case 439:
					ConstantField.GetStructField(hexBin);
					break;
				case 14:
					ConstantField.GetPacks(hexBin);
					break;
				case 218:
					ConstantField.TestMapSByte(new _Instance(t, hexBin, tnRowFlags));
					break;
				case 2202:
					ConstantField.IntMinValue(new TMtrSettingsRecord(t, hexBin, tnRowFlags));
					break;
				case 2211:
					ConstantField.TestTarget(new TForceFullCalcRecord(t, hexBin, tnRowFlags));
					break;
				case 13:
					ConstantField.ProcessWrite(hexBin);
					break;
				case 12:
					ConstantField.ParseJSONArray(hexBin);
					break;
				case 352:
					ConstantField.TestBackground(hexBin);
					break;
				case 449:
					ConstantField.LogOutResponse(new TRecalcIdRecord(t, hexBin, tnRowFlags));
					break;
				case 2049:
					if (caller)
						ConstantField.ExtraMetaData(new NotAService(t, hexBin, tnRowFlags));
					else
						ConstantField.OnResumed(new NotAService(t, hexBin, tnRowFlags));
					break;
				case 2059:
					ConstantField.ToCommit(new ColorsFixture(t, hexBin, tnRowFlags));
					break;
				case 2147:
					ConstantField.GetRope(new TBookExtRecord(t, hexBin, tnRowFlags));
					break;
				case 441:
					ConstantField.LoadIcon(new CoffGroupSym(t, hexBin, tnRowFlags));
					break;
				case 154:
				case 156:
				case 2200:
					ConstantField.WriteNull(new MapEntry(t, hexBin, tnRowFlags));
					break;
				case 2180:
				case 2181:
				case 2182:
				case 2183:
				case 2184:
				case 2185:
				case 2186:
					ConstantField.TypeForwarder(new ModelDto3(t, hexBin, tnRowFlags));
					break;
				case 2067:
					ConstantField.ResolveAsType(new ParserState(t, hexBin, tnRowFlags));
					break;
				case 2166:
					ConstantField.GetLastEpochs(new Model4(t, hexBin, tnRowFlags));
					break;
				case 317:
					ConstantField.OnOrderUpdated(new MainDialog(t, hexBin, tnRowFlags));
					break;
				case 2203:
					ConstantField.AddRepository(new NaiveUriRouter(t, hexBin, tnRowFlags));
					break;
				case 2188:
					ConstantField.ReadVariables(new PersonOne(t, hexBin, tnRowFlags));
					break;
				case 2199:
					ConstantField.GetRandomBit(new TGuidTypeLibRecord(t, hexBin, tnRowFlags));
					break;
				case 15:
					ConstantField.ArrayShort(hexBin);
					break;
				case 17:
					ConstantField.TypesMatching(hexBin);
					break;
				case 16:
					ConstantField.FindIdProperty(hexBin);
					break;
				case 95:
					ConstantField.DeleteCodeWiki(hexBin);
					break;
				case 130:
					ConstantField.OnInit(hexBin);
					break;
				case 151:
					ConstantField.GetCellBox(new TimerType(t, hexBin));
					break;
				case 152:
					ConstantField.SetHoleState(new CookieValue(t, hexBin, tnRowFlags));
					break;
				case 2187:
					ConstantField.GetDoubleSign(new FadeInFunction(t, hexBin, tnRowFlags));
					break;
				case 233:
					ConstantField.TryHandleRedo(new TaskCheckpoint(t, hexBin, tnRowFlags));
					break;
				case 1048:
				case 1084:
					ConstantField.Substitute8(new AddressOp(t, hexBin, tnRowFlags));
					break;
				case 174:
					ConstantField.IListSetItem(new FakeEndpoint(t, hexBin, tnRowFlags));
					break;
				case 175:
					ConstantField.CreateField(new CacheMiss(t, hexBin, tnRowFlags));
					break;
				case 144:
					ConstantField.UpdateName(new ReplayNetwork(t, hexBin, tnRowFlags));
					break;
				case 2197:
					ConstantField.PathCulture(new SkillException(t, hexBin, tnRowFlags));
					break;
				case 2164:
					ConstantField.ReadAsXml(new StopReader(t, hexBin, tnRowFlags));
					break;
				case 319:
					ConstantField.Asymmetric(new TfBased(t, hexBin, tnRowFlags));
					break;
				case 351:
					ConstantField.GetCORVersion(new InvalidLogger(t, hexBin, tnRowFlags));
					break;
				case 155:
					ConstantField.PutValue(hexBin);
					break;
				case 51:
					ConstantField.DoReads(hexBin);
					break;
				case 80:
					ConstantField.StartReaders(new KeywordExpr(t, hexBin, tnRowFlags));
					break;
				case 82:
					if (caller)
						ConstantField.AddCommand(new DictionaryKey(t, hexBin, tnRowFlags));
					else
						ConstantField.VerifyHost(new DictionaryKey(t, hexBin, tnRowFlags));
					break;
				case 437:
					if (caller)
						ConstantField.GetShared(new FluentAdapter(t, hexBin, tnRowFlags));
					else
						ConstantField.KillOperation(new FluentAdapter(t, hexBin, tnRowFlags));
					break;
				case 81:
					if (caller)
						ConstantField.NoData(new ViewModel1(t, hexBin, tnRowFlags));
					else
						ConstantField.IsMember(new ViewModel1(t, hexBin, tnRowFlags));
					break;
				case 429:
					ConstantField.ConvertTo(new JsonOutput(t, hexBin, tnRowFlags));
					break;
				case 2152:
					// SendToAsync inspects the body to choose the path: true sends the raw bytes
					// and chain to TestTwoInts, and false builds a ReaderChoice.
					if (TProtectedRangeRecord.SendToAsync(hexBin))
						ConstantField.TestTwoInts(hexBin, tnRowFlags);
					else
						ConstantField.GetServer(new ReaderChoice(t, hexBin, tnRowFlags));
					break;
				case 2162:
				case 2168:
					ConstantField.ParseThenBy(new Foreach(t, hexBin, tnRowFlags));
					break;
				case 2161:
					ConstantField.RollbackTo(new ThrowStatement(t, hexBin, tnRowFlags));
					break;
				case 2167:
					ConstantField.ArrayFields(new FileInput(t, hexBin, tnRowFlags));
					break;
				case 4098:
					ConstantField.IsLoadAddress(new EnumValues(t, hexBin, tnRowFlags));
					break;
				case 4197:
					ConstantField.ForAllSettings(instances, new TSeriesIndexRecord(t, hexBin));
					break;
				//Nothing to do here.
				case 89:
				case 90:
				case 215:
				case 237:
				case 239:
				case 255:
				case 353:
				case 450:
				case 523:
				case 4192:
				case 4200:
					break;
				default:
					// Ids without a case are still kept rather than dropped: they are built by
					// SetRequest and routed by caller.
					TBaseRecord retVal = SetRequest(caller, t, hexBin, tnRowFlags);
					if (caller)
						ConstantField.CopyMetaData(retVal);
					else
						ConstantField.GetStateAsync(retVal);
					break;
			}
			// Runs for every id that reaches here, including the ids in the do-nothing group
			// above.
			ConstantField.FindTypeNode(t);
		}


		/// <summary>
		/// Ids above 4096 become TChartDataRecord and all others become TXlsRecord. For example,
		/// 4100 gives a chart record and 4096 gives a plain one.
		/// </summary>
		private TBaseRecord SetRequest(bool caller, int t, byte[] hexBin, TContinueRecord tnRowFlags)
        {
            if (t > 4096) return new TChartDataRecord(t, hexBin, tnRowFlags);

            return new TXlsRecord(t, hexBin, tnRowFlags);
        }

		/// <summary>
		/// The core read that the other read methods build on. It consumes the pending body,
		/// decrypts it, resets the three instances fields, and reads the next header. If that
		/// header starts a continuation, it absorbs the whole run through GetSoundEx, so the
		/// following read begins at the next record that is not a continuation.
		/// </summary>
		private void AsQueryable(OptionsRoute instances, out int t,
			out byte[] hexBin, out TContinueRecord tnRowFlags)
		{
			t = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
			hexBin = new byte[Digest.b7b1225bd2606487598b9e0a928813877];
			context.HtmlTemplateId(hexBin, hexBin.Length);
			tnRowFlags = null;
			if (Adorner.Cipher != null && t != 2057 && t != 225)
			{
				// For id 133, the first four bytes are saved before decryption and written back
				// after it, so TBoundSheetRecord receives that 32-bit value as stored rather than
				// decrypted.
				long streamPos = 0;
				if (t == 133)
					streamPos = FlexCel.Core.ByteArrayConverter.GetUInt32(hexBin, 0);

				hexBin = Adorner.Cipher.Unassign(hexBin, context.yb6f990049d2e49088d77bc784cedeed5 - hexBin.Length, 0, hexBin.Length, hexBin.Length);
				if (t == 133)
					FlexCel.Core.ByteArrayConverter.SetUInt32(hexBin, 0, streamPos);
			}

			// instances is null when called from SendNull, SendRaw and RunCRAWorker. Clearing
			// Orbital and Captures keeps values from the previous record from carrying over to one
			// that doesn't set them.
			if (instances != null)
			{
				// A body of two bytes or fewer gives 0. For example, the body 05 00 03 00 0F 00
				// sets StatsPeriod to 5.
				if (hexBin.Length > 2)
					instances.StatsPeriod = System.BitConverter.ToUInt16(hexBin, 0);
				else
					instances.StatsPeriod = 0;

				instances.Orbital = 0;
				instances.Captures = 0;
			}

			// The continuation check runs only on a header that was actually read, never on the
			// faked id 10.
			if (!l41da45ef39a8412080c0579721412ca3)
			{
				context.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
				// These are the same six ids that GetSoundEx loops on, so a whole run of them is
				// consumed here and tnRowFlags holds its head.
				switch (Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1)
				{
					case 60:
					case 1084:
					case 2066:
					case 2165:
					case 2175:
					case 2207:
						tnRowFlags = GetSoundEx();
						break;
				}
			}
			else
			{
				Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 10;
				Digest.b7b1225bd2606487598b9e0a928813877 = 0;
			}
		}
		
		/// <summary>
		/// Reads one record and returns the object built for it instead of dispatching it. The
		/// listed ids are mostly above 4096, and unlisted ids go through SetRequest. ConstantField
		/// may be null here.
		/// </summary>
		internal override TBaseRecord FromResultType(OptionsRoute instances)
		{
		 	AsQueryable(instances, out int t, out byte[] hexBin, out TContinueRecord tnRowFlags);
			TBaseRecord retVal = null;
			switch(t)
			{
				case 4147:
					retVal = new FormHelper(t, hexBin, tnRowFlags);
					break;
				case 4148:
					retVal = new AllowRole(t, hexBin, tnRowFlags);
					break;
				case 2130:
					retVal = new Scanline(t, hexBin, tnRowFlags);
					break;
				case 2131:
					retVal = new MemberAccessor(t, hexBin, tnRowFlags);
					break;
				case 4177:
					retVal = TChartLinkRecord.BeginChange(SetColor, t, hexBin, ObjectCache);
					break;
				case 4146:
					retVal = new AllQualifier(t, hexBin, tnRowFlags);
					break;
				case 4196:
					retVal = new HelpOption(t, hexBin, tnRowFlags);
					break;
				case 4098:
					retVal = new EnumValues(t, hexBin, tnRowFlags);
					break;
				case 4099:
					retVal = new TChartSeriesRecord(t, hexBin, tnRowFlags);
					break;
				case 4170:
					retVal = new TypeConvertKey(t, hexBin, tnRowFlags);
					break;
				case 4187:
					retVal = new TErrorBarRecord(t, hexBin, tnRowFlags);
					break;
				case 4132:
					retVal = new JsonArray(t, hexBin, tnRowFlags);
					break;
				case 4133:
					retVal = new RootDialog(t, hexBin, tnRowFlags);
					break;
				case 4109:
					retVal = new FileFormat(t, hexBin, tnRowFlags);
					break;
				case 4175:
					retVal = new MyArray(t, hexBin, tnRowFlags);
					break;
				case 4125:
					retVal = new SpaceAlert(t, hexBin, tnRowFlags);
					break;
				case 4194:
					retVal = new FieldGatherer(t, hexBin, tnRowFlags);
					break;
				case 4127:
					retVal = new OuterSource(t, hexBin, tnRowFlags);
					break;
				case 4161:
					retVal = new Model9(t, hexBin, tnRowFlags);
					break;
				case 4116:
					retVal = new MyBehavior(t, hexBin, tnRowFlags);
					break;
				case 4154:
					retVal = new CompileSass(t, hexBin, tnRowFlags);
					break;
				case 4117:
					retVal = new MyControl(t, hexBin, tnRowFlags);
					break;
				case 4163:
					retVal = new TagReader(t, hexBin, tnRowFlags);
					break;
				case 4102:
					retVal = new UrlContext(t, hexBin, tnRowFlags);
					break;
				case 4164:
					retVal = new ListBlobEntry(t, hexBin, tnRowFlags);
					break;
				case 4135:
					retVal = new CompileLess(t, hexBin, tnRowFlags);
					break;
				case 4176:
					retVal = new SomeEndpoint(t, hexBin, tnRowFlags);
					break;
				case 2155:
					retVal = new BulkInserter(t, hexBin, tnRowFlags);
					break;
				case 4149:
					retVal = new SubBar(t, hexBin, tnRowFlags);
					break;
				case 4106:
					retVal = new AbstractParser(t, hexBin, tnRowFlags);
					break;
				case 4103:
					retVal = new TLineFormatRecord(t, hexBin, tnRowFlags);
					break;
				case 4107:
					retVal = new SearchSym(t, hexBin, tnRowFlags);
					break;
				case 4105:
					retVal = new TraceHelper(t, hexBin, tnRowFlags);
					break;
				case 4189:
					retVal = new TSeriesFormatRecord(t, hexBin, tnRowFlags);
					break;
				case 4198:
					retVal = new PersonForJson(t, hexBin, tnRowFlags);
					break;
				case 4134:
					retVal = new TChartFontIndexRecord(t, hexBin, tnRowFlags);
					break;
				case 4174:
					retVal = new TabTextElement(t, hexBin, tnRowFlags);
					break;
				case 4126:
					retVal = new MapExpr(t, hexBin, tnRowFlags);
					break;
				case 4128:
					retVal = new InfoModule(t, hexBin, tnRowFlags);
					break;
				case 4122:
					retVal = new UserController(t, hexBin, tnRowFlags);
					break;
				case 4119:
					retVal = new FailFastLogger(t, hexBin, tnRowFlags);
					break;
				case 4120:
					retVal = new DockLayout(t, hexBin, tnRowFlags);
					break;
				case 4121:
					retVal = new RenderStatus(t, hexBin, tnRowFlags);
					break;
				case 4158:
					retVal = new TableItem(t, hexBin, tnRowFlags);
					break;
				case 4123:
					retVal = new JsonTextReader(t, hexBin, tnRowFlags);
					break;
				case 4159:
					retVal = new SparkleRepo(t, hexBin, tnRowFlags);
					break;
				case 4157:
					retVal = new FrameProcSym(t, hexBin, tnRowFlags);
					break;
				case 4124:
					retVal = new CommonUtils(t, hexBin, tnRowFlags);
					break;
				case 4108:
					retVal = new NotFoundRoute(t, hexBin, tnRowFlags);
					break;
				case 2212:
					retVal = new TShapePropsStreamRecord(t, hexBin, tnRowFlags);
					break;
				case 4129:
					retVal = new AttributesBag(t, hexBin, tnRowFlags);
					break;
				case 2206:
					retVal = new GeoJsonPoint(t, hexBin, tnRowFlags);
					break;
				case 2205:
					retVal = new MockQnAMaker(t, hexBin, tnRowFlags);
					break;
				case 2215:
					retVal = new MapperRegistry(t, hexBin, tnRowFlags);
					break;
				default:
					retVal = SetRequest(false, t, hexBin, tnRowFlags);
					break;
			}
			// FindTypeNode runs after the switch, once the record has been built.
			ConstantField?.FindTypeNode(t);
			return retVal;
		}

		/// <summary>
		/// Reads the pending record without instances and without dispatch, and wraps it as a plain
		/// TXlsRecord whatever its id, including an id-10 record.
		/// </summary>
		internal override TXlsRecord SendNull()
		{
			AsQueryable(null, out int t, out byte[] hexBin, out TContinueRecord tnRowFlags);
			ConstantField?.FindTypeNode(t);
			return new TXlsRecord(t, hexBin, tnRowFlags);
		}

		/// <summary>
		/// Returns a cell value for ids 513, 517, 515 and 516, after CompareBinary updates
		/// instances. Any other id returns null, but that record has been consumed either way.
		/// </summary>
		internal override TCellValueRecord HandleInput(OptionsRoute instances)
		{
		 	AsQueryable(instances, out int t, out byte[] hexBin, out TContinueRecord tnRowFlags);
			// FindTypeNode runs before the switch because every case returns directly.
			ConstantField?.FindTypeNode(t);
			switch (t)
			{
				case 513:
					CompareBinary(instances, hexBin);
					return TEmptyCell.OldToNew;
				case 517:
					CompareBinary(instances, hexBin);
					return new MyBinaryWriter(hexBin);
				case 515:
					CompareBinary(instances, hexBin);
					return new MethodExpr(hexBin);
				case 516:
					CompareBinary(instances, hexBin);
					return new TInlineStringCell(hexBin);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns a TBofRecord only when the record read has id 2057; any other id returns null,
		/// with the record already consumed and FindTypeNode already called.
		/// </summary>
		internal override TBofRecord SendRaw()
		{
			AsQueryable(null, out int t, out byte[] hexBin, out TContinueRecord tnRowFlags);
			ConstantField?.FindTypeNode(t);
			if (t == 2057)
				return new TBofRecord(t, hexBin, tnRowFlags);

			return null;
		}

		/// <summary>
		/// Accepts only ids 93 and 438, the two that EndRemoval rejects. Any other id yields null
		/// after being consumed.
		/// </summary>
		internal override TBaseRecord RunCRAWorker()
		{
			AsQueryable(null, out int t, out byte[] hexBin, out TContinueRecord tnRowFlags);
			TBaseRecord retVal = null;
			switch (t)
			{
				case 93:
					retVal = new TObjRecord(t, hexBin, SetColor, ObjectCache, tnRowFlags);
					break;
				case 438:
					retVal = new NullAstNode(t, hexBin, tnRowFlags);
					break;
				default:
					break;
			}
			ConstantField?.FindTypeNode(t);
			return retVal;
		}

		/// <summary>
		/// Takes the 16-bit values at offsets 2 and 4 into Orbital and Captures. For example, the
		/// body 05 00 03 00 0F 00 gives Orbital 3 and Captures 15 before mapping. Nothing happens
		/// when instances is null.
		/// </summary>
		private void CompareBinary(OptionsRoute instances, byte[] hexBin)
		{
			if (instances == null) return;

			instances.Orbital = FlexCel.Core.ByteArrayConverter.GetUInt16(hexBin, 2);
			instances.Captures = FlexCel.Core.ByteArrayConverter.GetUInt16(hexBin, 4);
			// Only Captures is mapped through GroupDecrease; Orbital keeps the value read from the
			// body.
			if (GroupDecrease != null)
				instances.Captures = GroupDecrease.OnSourceEvent(instances.Captures);
		}
	}
}
