/*
 * Reads the record stream of an Excel 5/95 (BIFF5/7) workbook and hands each record to the record
 * target ConstantField, after rewriting it into the layout the BIFF8 record classes take. The
 * loader always keeps the header of the next record in Digest. GetIdMember reads the current
 * record's data, decrypts it, fetches the next header, and folds any continuation records into a
 * chain. 8-bit strings are decoded with CreationDate, which a CODEPAGE record may change, or with
 * the code page of the font charset of the cell's format. Notes are collected per sheet and become
 * comments in ToStreamAsync, and the sheet references gathered while converting formulas are bound
 * in MsgtryRef once all records are read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	#region TAdvancedBiffReader
    /// <summary>
    /// Advanced biff reader with hooks for record objects: the loader of BIFF5/BIFF7 (Excel 5 to 95)
    /// "Book" streams. It converts each record it reads to the BIFF8 form that the record target
    /// takes, as TBiff8Loader hands over the records of BIFF8 files.
    /// </summary>
    internal sealed class MongoQuery: TRecordLoader
    {
        #region Private Members
        /// <summary>
        /// The compound-document stream the records come from; every header read, data read and
        /// seek goes through it, and its position is used as the decryption offset.
        /// </summary>
        [Borrower]
		internal TOle2File StartColumnKey;
        /// <summary>
        /// Handed to each TXFRecord built from a 0xE0 record, together with ConstantIdsVar.
        /// </summary>
        [Borrower]
		internal TBorderList BoundaryName;
        /// <summary>
        /// Encoding for 8-bit text. It starts as the caller's encoding or code page 1252,
        /// TypedCreate replaces it, and SendRaw sets it to null, which switches 0x41E records to
        /// raw storage.
        /// </summary>
        private Encoding CreationDate;
		[Borrower]
		internal ReturnStrings ConstantIdsVar;
		/// <summary>
		/// Caches the encoding found for each font charset byte, so that cells sharing a format
		/// don't repeat the lookup in CreationImpl.
		/// </summary>
		private readonly TCharsetCache NoRecurVar;
		/// <summary>
		/// The workbook being loaded; it supplies charset lookups, recovery options for number
		/// formats, and the target of the comments made from notes.
		/// </summary>
		[Borrower]
		private readonly ExcelFile TadaFace;
		private readonly bool Headers;

        /// <summary>
        /// The last 0x5D object whose type is Picture, held for the 0x7F record that follows it;
        /// GetIdMember clears it as soon as any other record id is read, and the 0x7F case clears
        /// it after use.
        /// </summary>
        private MongoUser AbnormalExit = null;

        /// <summary>
        /// Sheet range references that ScanChildren gathers while converting formulas; they can
        /// only be bound to sheet counts and external references after the whole workbook is read.
        /// </summary>
        private readonly TSheetRangeReferenceList ContainsAll;
        /// <summary>
        /// NOTE records keyed by Scales, which ToStreamAsync uses as a 0-based sheet index; each
        /// list keeps the notes of that sheet in file order.
        /// </summary>
        private readonly Dictionary<int, List<TBiff2To4NoteRecord>> WowBuffer = new Dictionary<int, List<TBiff2To4NoteRecord>>();

		#endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of MongoQuery
        /// </summary>
        internal MongoQuery(TOle2File fixRootPlatform,
			TXFIndexMap platformVectorAndQuaternionGeneration,
			TSharedStringTable fuzzProcesssResult,
			ExcelFile refreshHandlerListener,
			TBorderList optionsEnabledIsLegal,
			ReturnStrings enabledIsLegalDecoratorWithArgsArg,
			TEncryptionData expectValueGeneratedTypeString,
			TXlsBiffVersion origDependencies,
			TNameList contextHistoryEntryDependencies,
			TVirtualCellReader systemTimes,
			Encoding aesGetTimeDiff,
			TWorkbookGlobals sessionTime):base(fuzzProcesssResult, refreshHandlerListener, expectValueGeneratedTypeString, origDependencies, platformVectorAndQuaternionGeneration, contextHistoryEntryDependencies, systemTimes, refreshHandlerListener.AccessorSecond, sessionTime)
        {
            // The stream, border list and strings are kept for record parsing; the ExcelFile is
            // also passed to the base as its option source.
            StartColumnKey = fixRootPlatform;
            BoundaryName = optionsEnabledIsLegal;
            ConstantIdsVar = enabledIsLegalDecoratorWithArgsArg;
			
			// A caller-supplied encoding is fixed: Headers set here makes TypedCreate ignore the
			// file's code page and keeps SendRaw from clearing the encoding.
			if (aesGetTimeDiff != null)
			{
				this.CreationDate = aesGetTimeDiff;
                Headers = true;
			}
			else
				this.CreationDate = EncodingHelper.GetEncoding(1252);

			// Filled as formulas are converted, and read only in MsgtryRef.
			ContainsAll = new TSheetRangeReferenceList();
            TadaFace = refreshHandlerListener;
			// The cache is tied to the format map GroupDecrease of the base class, so it must be
			// built after the base constructor has run.
			NoRecurVar = new TCharsetCache(GroupDecrease);
		}
		#endregion

        #region Protected Members
		/// <summary>
		/// Reads the first record header into Digest; every other reader expects a header to be
		/// waiting there.
		/// </summary>
		internal override void SearchMulti()
		{
			StartColumnKey.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
		}
		/// <summary>
		/// Seeks the stream to the offset stored in the sheet entry at that position, where that
		/// sheet's records start.
		/// </summary>
		internal override void PrintString(int offset, TWorkbookGlobals messageBuf)
		{
			StartColumnKey.EchoMessage(messageBuf.SheetList.k568ce444e6bd4df49cc064dee3635576[offset].GetCartById());
		}

		public override FlexCel.Core.AtomController r47f49c028aa143c7af48e8f043495d88
		{
			get { return FlexCel.Core.AtomController.HiRange; }
		}

		/// <summary>
		/// The end-of-stream test used before each header read; when it is true, the readers put a
		/// zero-length 0x0A header in Digest instead of reading.
		/// </summary>
		internal override bool l41da45ef39a8412080c0579721412ca3
		{
			get { return StartColumnKey.ReadStartArray(3); }
		}

		/// <summary>
		/// Called once every record has been read: the external references that the formulas of
		/// the file named are resolved against the sheets and names of the workbook.
		/// </summary>
		internal override void MsgtryRef(TWorkbook visiblePlace)
		{
			// Each collected reference is bound against the final sheet count and external
			// reference list, so a formula read before its sheet or link was known still resolves.
			for (int i = 0; i < ContainsAll.Count; i++)
			{
				ContainsAll[i].BindNull(visiblePlace.Globals.SheetCount, visiblePlace.Globals.ExternalReferences);
			}
		}

		/// <summary>
		/// Reads the record whose header is in Digest plus each following continuation-type record,
		/// linking them into one chain. For example, headers 0x3C, 0x3C, 0x0A give two linked
		/// links, and the loop stops with the 0x0A header waiting in Digest.
		/// </summary>
		internal TContinueRecord FindAssemblies()
		{
			TContinueRecord oFirst = null;
			TContinueRecord oPrev = null;
			do
			{
				int myRecordId = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
				Byte[] myBufferRecord = new Byte[Digest.b7b1225bd2606487598b9e0a928813877];
				StartColumnKey.HtmlTemplateId(myBufferRecord, myBufferRecord.Length);

				// Records 0x0809 and 0xE1 are passed through unchanged, every other record goes
				// through the cipher when it is set. The second argument is the stream offset where
				// this record's data begins.
				if (Adorner.Cipher != null && myRecordId != 0x0809 && myRecordId != 0xE1)
					myBufferRecord = Adorner.Cipher.Unassign(myBufferRecord, StartColumnKey.yb6f990049d2e49088d77bc784cedeed5 - myBufferRecord.Length, 0, myBufferRecord.Length, myBufferRecord.Length);
				// Each piece becomes its own TContinueRecord, holding only its own bytes.
				TContinueRecord o = new TContinueRecord(myRecordId, myBufferRecord, null);

				if (oFirst == null)
				{
					oFirst = o;
					oPrev = o; 
				}
				else
				{
					// Links the new piece after the previous one; oFirst stays the head that is
					// returned.
					oPrev.MinusEq(o);
					oPrev = o;
				}

				// At the end of the stream the header is set to a synthetic 0x0A record with no
				// data so that callers stop cleanly instead of reading past the stream.
				if (l41da45ef39a8412080c0579721412ca3)
				{
					Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 0x0A;
					Digest.b7b1225bd2606487598b9e0a928813877 = 0;
				} else
					StartColumnKey.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
			} while
				(Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x3C ||
				Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x812 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x875 || 
				Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x87F || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x43C || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x89F 
				);
			// The head of the chain, which GetIdMember hands on as the continuation of the record
			// before it.
			return oFirst;
		}
		internal override void HandlePatch()
		{
			// Skips the current record by seeking past its data length, then reads nothing else;
			// the next header is not read here.
			StartColumnKey.EchoMessage(StartColumnKey.yb6f990049d2e49088d77bc784cedeed5 + Digest.b7b1225bd2606487598b9e0a928813877);
		}
		/// <summary>
		/// A light pass that looks only at BOF and EOF records to track how deeply substreams are
		/// nested. For example, BOF, BOF, EOF leaves indents one higher than at the start. All
		/// other records are read and dropped.
		/// </summary>
		internal override void LastOrDefault(TRecordList toFormula, ref int indents)
		{
			int myRecordId = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
			Byte[] myBufferRecord = new Byte[Digest.b7b1225bd2606487598b9e0a928813877];
			StartColumnKey.HtmlTemplateId(myBufferRecord, myBufferRecord.Length);

			if (Adorner.Cipher != null && myRecordId != 0x0809 && myRecordId != 0xE1)
				myBufferRecord = Adorner.Cipher.Unassign(myBufferRecord, StartColumnKey.yb6f990049d2e49088d77bc784cedeed5 - myBufferRecord.Length, 0, myBufferRecord.Length, myBufferRecord.Length);

			// BOF and EOF are added to the list for the caller, and every other id is ignored.
			switch(myRecordId)
			{
				case 0x0A:
					toFormula.Teardown(new TEofRecord(myRecordId, myBufferRecord, (TContinueRecord)null));
					indents--;
					break;
				case 0x0809:
					toFormula.Teardown(TBofRecord.ReadDate(myBufferRecord));
					indents++;
					break;
				default:
					break;
			}
			// As in GetIdMember, the next header must be in Digest before the caller looks at the
			// next record.
			if (l41da45ef39a8412080c0579721412ca3)
			{
				Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 0x0A;
				Digest.b7b1225bd2606487598b9e0a928813877 = 0;
			} else
				StartColumnKey.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
		}

		/// <summary>
		/// The BIFF5 loader does not read records through this path, so reaching it throws an
		/// internal error.
		/// </summary>
		internal override TXlsRecord SendNull()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;	//avoid warning.
		}
        /// <summary>
        /// Reads one record and returns it as a BOF when its id is 0x0809, otherwise null; the
        /// record target, when there is one, still sees the id.
        /// </summary>
        internal override TBofRecord SendRaw()
        {
            int rId;
            Byte[] buf;
            TContinueRecord oFirst;
            GetIdMember(null, out rId, out buf, out oFirst);
            TBofRecord ret = null;

			switch(rId)
			{
                case 0x0809:
                    ret = TBofRecord.ReadDate(buf);
                    // A BOF whose first word is 0x0600 and whose second word is 5 clears the
                    // encoding unless the caller fixed one; from then on 0x41E formats are stored
                    // without decoding.
                    if (FlexCel.Core.ByteArrayConverter.GetUInt16(buf, 0) == 0x0600 && FlexCel.Core.ByteArrayConverter.GetUInt16(buf, 2) == 5 && !Headers)
                        CreationDate = null;
                    break;
                default:
                    break;
			}
            ConstantField?.FindTypeNode(rId);
            return ret;
        }
		internal override TBaseRecord RunCRAWorker()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;	//avoid warning.
        }

		/// <summary>
		/// Reads one record and dispatches it by id to the record target, converting the BIFF5
		/// layout first where the target expects BIFF8 data. Ids not listed are read and dropped.
		/// FindTypeNode runs for every id at the end.
		/// </summary>
		internal override void EndRemoval(OptionsRoute formArguments, bool hostCallback)
		{
		
			int rId;
			Byte[] buf;
			TContinueRecord oFirst;

            GetIdMember(formArguments, out rId, out buf, out oFirst);

            switch(rId)
			{
				case 0x0A:
				    // hostCallback chooses which target method gets the record; the 0x0A, 0x92,
				    // 0x3D, 0x12, 0x13 and 0x5C records all follow this pattern.
				    TEofRecord rid = new TEofRecord(rId, buf, (TContinueRecord)null);
					if (hostCallback)
						ConstantField.BuildTrie(rid);
					else
						ConstantField.CanBeEqual(rid);
					break;
				case 0x42:
					// CODEPAGE: may replace the encoding used by every later 8-bit string.
					TypedCreate(buf);
					break;
				case 0x60:
					ConstantField.ReadTypes();
					break;
				case 0x06:
					Cleanup(formArguments, buf);
					// Formula: the expression length word sits at 20 and its tokens at 22, and
					// these are converted before parsing; strings use the charset of the cell's
					// format, whose index is at 4.
					ConstantField.ParsePrototype(formArguments, TFormulaRecord.AsXmlDocument(SetColor, RegisterRef(buf, 20, CreationImpl(buf, 4)), ObjectCache));
					break;
				case 0x406:
					Cleanup(formArguments, buf);
					ConstantField.ParsePrototype(formArguments, TFormulaRecord.ParseNull(SetColor, RegisterRef(buf, 20, CreationImpl(buf, 4)), ObjectCache));
					break;
				case 0x4BC:
					// The expression starts at 8 here, with its length word at 8.
					ConstantField.ToUInt(formArguments, RegisterRef(buf, 8, CreationImpl(buf, 4)));
					break;
				case 0x1C:
					// Notes are buffered by sheet and turned into comments in ToStreamAsync, after
					// the whole workbook has loaded. A negative sheet index drops the note.
					if (Scales >= 0)
					{
						// The key is Scales, not a row; notes with a negative Scales are not kept.
						int row = Scales;
						List<TBiff2To4NoteRecord> l;
						if (!WowBuffer.TryGetValue(row, out l))
						{
							l = new List<TBiff2To4NoteRecord>();
							WowBuffer.Add(row, l);
						}

						// A NOTE record on row 0xFFFF holds the rest of the text of the note before it.
						TBiff2To4NoteRecord note = new TBiff2To4NoteRecord(buf, CreationDate);
						if (note.Row == 0x10000 && l.Count > 0) l[l.Count - 1].Text += note.Text;
						else l.Add(note);
					}
					break;
				case 0x85:
					// BOUNDSHEET: stream offset at 0, option word at 4, and the sheet name as an
					// 8-bit string from 6.
					ConstantField.ReadAttributes(new TBoundSheetRecord(FlexCel.Core.ByteArrayConverter.GetUInt32(buf, 0), FlexCel.Core.ByteArrayConverter.GetUInt16(buf, 4), TRecordStrings.NullSafeEquals(false, buf, 6, CreationDate)));
					break;
				case 0x21:
				case 0x221:
					// Shared and array formulas keep their expression length at 12 and are decoded
					// with the global encoding, not a per-cell one.
					ConstantField.GenTestForInts(TArrayRecord.CompleteItem(SetColor, rId, RegisterRef(buf, 12, CreationDate), ObjectCache));
					break;
				case 0x201:
					Cleanup(formArguments, buf);
					// The cell records share this pattern: Cleanup first stores row, column and
					// the remapped format in formArguments, then the cell value is handed over.
					ConstantField.BatchImpl(formArguments, TEmptyCell.OldToNew);
					break;
				case 0x205:
					Cleanup(formArguments, buf);
					ConstantField.BatchImpl(formArguments, new MyBinaryWriter(buf));
					break;
				case 0x203:
					Cleanup(formArguments, buf);
					ConstantField.BatchImpl(formArguments, new MethodExpr(buf));
					break;
				case 0xBE:
					ConstantField.ContentsEqual(formArguments, new VDirTool(rId, buf, GroupDecrease, oFirst));
					break;
				case 0xBD:
					ConstantField.ContentsEqual(formArguments, new Octicon(rId, buf, GroupDecrease, oFirst));
					break;
				case 0x27E:
					Cleanup(formArguments, buf);
					ConstantField.BatchImpl(formArguments, new MapEnumerator(buf));
					break;
				case 0x207:  //string
					// STRING holds the cached text result of the formula before it.
					ConstantField.BeforeMethod(formArguments, new FieldBase(FindHomeChain(true, buf, 0, CreationDate)));
					break;
				case 0xE0:
					// XF: the border list and strings are passed so the format can link to them.
					ConstantField.GetFullText(new TXFRecord(rId, buf, BoundaryName, ConstantIdsVar, GroupDecrease, CreationDate));

					// Each 0xE0 record adds one to Count, which keeps it equal to the number
					// of records passed to GetFullText.
					NullableInfo.PEVerify(buf, ref VerifierBox);
					// Counts the XF records handed over so far.
					Count++;
					break;
				case 0x87D:
					ConstantField.TestReset(new TableOperation(buf, oFirst));
					break;
				case 0x87C:
					ConstantField.ConnectTo(new NullableInfo(buf));
					break;
				case 0x31:
					ConstantField.CheckGeneral(new TFontRecord(rId, buf, CreationDate));
					break;
				case 0x41E:
					// A null encoding means SendRaw saw a 0x0600/5 header, so the record is kept
					// raw instead of decoded.
					if (CreationDate == null)
						ConstantField.TestMapGuid(new TNumberFormatRecord(rId, buf));
					else
						ConstantField.TestMapGuid(new TNumberFormatRecord(FindHomeChain(false, buf, 2, CreationDate), FlexCel.Core.ByteArrayConverter.GetUInt16(buf, 0), TadaFace.RecoveryMode, TadaFace.ActiveFileName));
					break;
				case 0x92:
					if (hostCallback)
						ConstantField.StartDrag(new TPaletteRecord(rId, buf, oFirst));
					else
						ConstantField.VerifyBsonType(new TPaletteRecord(rId, buf, oFirst));
					break;
				case 0x293:
					ConstantField.EmitAddressOf(new TextType(rId, buf, GroupDecrease, CreationDate));
					break;
				case 0x892:
					ConstantField.GetConventions(new AccountDebited(rId, buf, oFirst));
					break;
				case 0x204:
					Cleanup(formArguments, buf);
					// LABEL: the text starts at 6 and is decoded with the charset of the format
					// whose index is at 4.
					ConstantField.SetRawValue(formArguments, new TInlineStringCell(TRecordStrings.IsLiteralMatch(true, buf, 6, CreationImpl(buf, 4))));
					break;
				case 0xD6:
					Cleanup(formArguments, buf);
					// RSTRING is rebuilt by IsNested into the BIFF8 rich string layout before the
					// cell is made.
					ConstantField.TruncateAfter(formArguments, new TRichInlineStringCell(IsNested(buf)));
					break;
				case 0x208:
					ConstantField.ReadOutPrompt(formArguments, new TRowRecord(buf, GroupDecrease));
					break;
				case 0x18:
					// NAME, converted field by field in AddAll.
					ConstantField.LanguageBind(AddAll(rId,buf));
					break;
				case 0x236:
					ConstantField.IListInsert(TDataTableRecord.ByteArrays(rId,buf));
					break;
				case 0x3C:
					// A continuation record reaching dispatch has no record before it, so the file
					// is rejected.
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case 0x15:
					ConstantField.ArrayToIList(TRecordStrings.IsLiteralMatch(false, buf, 0, CreationDate));
					break;
				case 0x14:
					ConstantField.EmitCleanup(TRecordStrings.IsLiteralMatch(false, buf, 0, CreationDate));
					break;
				case 0x2B:
					ConstantField.TestStructName(buf);
					break;
				case 0x26:
					ConstantField.TestGuidRefId(buf);
					break;
				case 0x27:
					ConstantField.ParseNumberNaN(buf);
					break;
				case 0x28:
					ConstantField.JobPaused(buf);
					break;
				case 0x29:
					ConstantField.TestRgb(buf);
					break;
				case 0xA1:
					ConstantField.CreateTypeList(new TSetupRecord(rId, buf, oFirst));
					break;
				case 0x2A:
					ConstantField.InitMembers(buf);
					break;
				case 0x84:
					ConstantField.ToCode(buf);
					break;
				case 0x83:
					ConstantField.DoInit(buf);
					break;
				case 0x81:
					ConstantField.DetectLoops(buf);
					break;
				case 0xE5:
					ConstantField.DrawChannel(new LogWriterUtils(rId, buf, oFirst));
					break;
				case 0x17:
					FileUpdated(buf);
					break;
				case 0x8C:
					ConstantField.InNamespace(new MessageBase(rId, buf, oFirst));
					break;
				case 0x3D:
					if (hostCallback)
						ConstantField.AddProperties(new TWindow1Record(rId, buf, oFirst));
					else
						ConstantField.EnterIdle(new TWindow1Record(rId, buf, oFirst));
					break;
				case 0x23E:
					ConstantField.GetTooltip(GetLastEpochs(buf));
					break;
				case 0x41:
					ConstantField.SpecAdd(new AdalConfig(rId, buf));
					break;
				case 0x1D:
					ConstantField.FindConference(new TSelectionRecord(rId, buf, oFirst));
					break;
				case 0xA0:
					ConstantField.GetIncrement(new TZoomFraction(rId, buf, oFirst)); 
					break;
				case 0x80:
					ConstantField.VerifyMatches(new ReplayAdal(rId, buf, oFirst));
					break;
				case 0x61:
					ConstantField.ExtractHeaders(buf);
					break;
				case 0x1B:
					// Both lists are widened from 2-byte entries to BIFF8 6-byte entries by
					// AsUInt64Test.
					ConstantField.OnProjections(new EngineFactory(rId, AsUInt64Test(buf), oFirst));
					break;
				case 0x1A:
					ConstantField.MixedUnits(new QuartzThread(rId, AsUInt64Test(buf), oFirst));
					break;
				case 0x7D:
					// COLINFO has bit 1 of the word at 8 forced on before it is parsed.
					UpdatePosition(ref buf);
					ConstantField.AddRenderer(new RealTimer(rId, buf, GroupDecrease, oFirst)); 
					break;
				case 0x55:
					ConstantField.ReadReference(buf);
					break;
				case 0x99:
					ConstantField.FromAssembly(buf);
					break;
				case 0x225:
					ConstantField.ShouldMatch(new TDefaultRowHeightRecord(rId, buf, oFirst));
					break;
				case 0x1001:
					ConstantField.AddJob(buf);
					break;
				case 0x2F: //throw exception if encrypted.
					// An encrypted BIFF5 stream is not supported and throws.
					XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
					break;
				case 0x12:
					if (hostCallback)
						ConstantField.RemoveTask(new EmbossEffect(rId, buf, oFirst));
					else
						ConstantField.FindModelType(new EmbossEffect(rId, buf, oFirst));
					break;
				case 0x19:  //WinProtect 
					ConstantField.TestPassives(new PropertySig(rId, buf, oFirst));
					break;
				case 0x63:
					ConstantField.ParseOnes(new DataBuilder(rId, buf, oFirst));
					break;
				case 0xDD:
					ConstantField.DateHeader(new CurvesData(rId, buf, oFirst));
					break;
				case 0x13:
					if (hostCallback)
						ConstantField.EvaluateTest(new LookupTable(rId, buf, oFirst));
					else
						ConstantField.VisitNew(new LookupTable(rId, buf, oFirst));
					break;
				case 0x86:
					ConstantField.LoWord(new TWriteProtRecord(rId, buf, oFirst));
					break;
                case 0x5C:
                    // The record gets a 112-byte data block of zeros, and only its text is taken
                    // from the file.
                    SeqReadResult nextO = new SeqReadResult(rId, new Byte[14 * 8], null);
                    nextO.Text = FindHomeChain(false, buf, 0, CreationDate);

                    if (hostCallback)
						ConstantField.SetupInsert(nextO);
					else
						ConstantField.GetBookmarks(nextO);
					break;
				case 0x5B:
					ConstantField.GetPermissions(new Interface(rId, TRecordStrings.IsLiteralMatch(false, buf, 4, CreationDate), oFirst));
					break;
				case 0x1AF:
					ConstantField.LoadTestModule(new MethodAction(rId, buf, oFirst));
					break;
				case 0x1BC:
					ConstantField.GetQueryOrForm(new LockQueueInfo(rId, buf, oFirst));
					break;
				case 0x8D:
					ConstantField.CreateTagCache(buf);
					break;
				case 0x22:
					ConstantField.Route1(buf);
					break;
				case 0x40: // Backup
					ConstantField.EndOfWord(buf);
					break;
				case 0x1B7: // RefreshAll
					ConstantField.GetStructField(buf);
					break;
				case 0x0E:
					ConstantField.GetPacks(buf);
					break;
				case 0xDA: //bookbool
					ConstantField.TestMapSByte(new _Instance(rId, buf, oFirst));
					break;
				case 0x0D:
					ConstantField.ProcessWrite(buf);
					break;
				case 0x0C:
					ConstantField.ParseJSONArray(buf);
					break;
				case 0x0F:
					ConstantField.ArrayShort(buf);
					break;
				case 0x11:
					ConstantField.TypesMatching(buf);
					break;
				case 0x10:
					ConstantField.FindIdProperty(buf);
					break;
				case 0x5F:
					ConstantField.DeleteCodeWiki(buf);
					break;
				case 0x82:
					ConstantField.OnInit(buf);
					break;
				case 0x5D:
					// Only a Picture object is kept for the 0x7F record; every object still goes
					// to the target.
					MongoUser cSheet = new MongoUser(buf, TadaFace, oFirst, CreationDate);
					if (cSheet.AddBefore() == TObjectType.Picture)
						AbnormalExit = cSheet;
					ConstantField.DisposeAll(cSheet);
					break;
				case 0x7f:
					// The 0x7F record is read with the picture kept from the previous 0x5D, or
					// with null when that was not the record just before it, and the picture is
					// then let go.
					ConstantField.ConvertInvoke(new ExecuteMethod(buf, AbnormalExit, oFirst), CreationDate, 5, ContainsAll, null);
					AbnormalExit = null;
					break;
				case 0xAB:
					ConstantField.ExpandCapacity(buf);
					break;
			}
            ConstantField.FindTypeNode(rId);
        }
		/// <summary>
		/// Reads and drops one record; the target only learns its id.
		/// </summary>
		internal override TBaseRecord FromResultType(OptionsRoute Opener)
		{
			int rId;
			Byte[] buf;
			TContinueRecord oFirst;

			GetIdMember(Opener, out rId, out buf, out oFirst);
            ConstantField?.FindTypeNode(rId);
            return null;
        }

        /// <summary>
        /// Reads the data of the record whose header is in Digest, decrypts it, and fills
        /// formArguments. It then reads the next header and, when that header is a continuation id,
        /// reads the continuation chain too. So Digest always holds the first header that is not
        /// part of this record.
        /// </summary>
        private void GetIdMember(
        #region auto
 OptionsRoute IsConnecting, out int ExamplePrefix, out byte[] IconForeground, out TContinueRecord HttpNotFound)
        {
            #region Body
            ExamplePrefix = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
            IconForeground = new Byte[Digest.b7b1225bd2606487598b9e0a928813877];
            StartColumnKey.HtmlTemplateId(IconForeground, IconForeground. Length);
            HttpNotFound = null;

            if (Adorner.Cipher != null && ExamplePrefix != 0x0809 && ExamplePrefix != 0xE1)
                IconForeground = Adorner.Cipher.Unassign(IconForeground, StartColumnKey.yb6f990049d2e49088d77bc784cedeed5 - IconForeground.Length, 0, IconForeground.Length, IconForeground.Length);
            // StatsPeriod takes the first data word only when the data has more than 2 bytes; row
            // and column fields are reset here, and Cleanup sets them later for cell records.
            if (IsConnecting != null)
            {
                if (IconForeground.Length > 2)
                {
                    IsConnecting.StatsPeriod = BitConverter.ToUInt16(IconForeground, 0);
                }
                else
                {
                    IsConnecting.StatsPeriod = 0;
                }
                IsConnecting.Orbital = 0;
                IsConnecting.Captures = 0;
            }

            // The end test is made after the data read, so the last record is still returned with
            // a 0x0A header waiting.
            if (l41da45ef39a8412080c0579721412ca3)
            {
                Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 0x0A;
                Digest.b7b1225bd2606487598b9e0a928813877 = 0;
            }
            else
            {
                // The next header is read before the record is dispatched, so continuation records
                // are detected here and never reach EndRemoval on their own.
                StartColumnKey.HtmlTemplateId(Digest.j05a187f95ee3429fa928d60e82ff5015, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);

                // These ids are the continuation records that FindAssemblies also loops over.
                switch (Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1)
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

        /// <summary>
        /// Runs after loading: each buffered note becomes a comment on sheet 1 + key, because
        /// ActiveSheet is 1-based while the key counts from 0. The comment anchor is resized to fit
        /// its text. The active sheet is then restored.
        /// </summary>
        internal override void ToStreamAsync()
		{
			base.ToStreamAsync();
			int active = TadaFace.ActiveSheet;
			foreach (int t in WowBuffer.Keys)
			{
				List<TBiff2To4NoteRecord> l;
				if(WowBuffer.TryGetValue(t, out l))
				{
					TadaFace.ActiveSheet = 1 + t;
					foreach (TBiff2To4NoteRecord ns in l)
					{
						TCommentProperties cp = TCommentProperties.CreateStandard(ns.Row, ns.Col, TadaFace);
						cp.Anchor = TadaFace.AutofitComment((TRichString)ns.Text, 1.6, false, 1.2, 0, cp.Anchor);
						TadaFace.SetComment(ns.Row, ns.Col, ns.Text, "", cp);
					}
				}
			}
		
			// Clearing keeps a second call from adding the comments again.
			WowBuffer.Clear();
			if (TadaFace.ActiveSheet != active)
				TadaFace.ActiveSheet = active;
		}

		/// <summary>
		/// Sets bit 1 of the word at offset 8 in place; for example 0x0001 becomes 0x0003, and a
		/// word already holding the bit stays the same.
		/// </summary>
		private void UpdatePosition(ref byte[] Whatever)
		{
			FlexCel.Core.ByteArrayConverter.SetUInt16(Whatever, 8, FlexCel.Core.ByteArrayConverter.GetUInt16(Whatever, 8) | 0x2);
		}

        /// <summary>
        /// Does nothing when there is no formArguments; otherwise the row comes from word 2 and the
        /// column from word 4, and the format index is remapped through GroupDecrease when a map is
        /// set.
        /// </summary>
        private void Cleanup(OptionsRoute SemicolonToken, byte[] IsShuttingDown)
        {
            if (SemicolonToken == null)
                return;
            
            // The row and column are read from offsets 2 and 4. When the format map is set, it
            // remaps the stored format index.
            SemicolonToken.Orbital = FlexCel.Core.ByteArrayConverter.GetUInt16(IsShuttingDown, 2);
            SemicolonToken.Captures = FlexCel.Core.ByteArrayConverter.GetUInt16(IsShuttingDown, 4);
            
            if (GroupDecrease != null)
                SemicolonToken.Captures = GroupDecrease.OnSourceEvent(SemicolonToken.Captures);
        }

		private void FileUpdated(byte[] PackageName)
		{
		}
		/// <summary>
		/// Builds a TNameRecord from a BIFF5 NAME. Word 0 holds the options, byte 2 a character (0
		/// for none), byte 3 the name length, word 4 the formula size, and bytes 10 to 13 the
		/// lengths of four further texts. The name starts at 14, and count tracks the bytes used
		/// after it. For example, a name of 5 and a formula of 7 put the formula at 19 and the
		/// first text at 26.
		/// </summary>
		private TNameRecord AddAll(int CallZone, byte[] Favicon)
		{
			int Left = FlexCel.Core.ByteArrayConverter.GetUInt16(Favicon, 0);
			string ChildText = null;
			if (Favicon[2] != 0)
				ChildText = Convert.ToString((char)Favicon[2], CultureInfo.InvariantCulture);
			int count = 0;

			string EntityName = null;
			if (Favicon[3] > 0)
				EntityName = TRecordStrings.IsSwitchMode(false, Favicon, 14,  (int)Favicon[3], CreationDate);

			count += Favicon[3];
			FlexCel.Core.TParsedTokenList f;
			// When the name already reaches the end of the data, the name gets an empty token
			// list.
			if (14 + count >= Favicon.Length)
				f = new FlexCel.Core.TParsedTokenList(null);
			else
			{
				bool isSeek;
				bool trunk;

				int c;
				// The formula bytes are converted to BIFF8 tokens, which may change their length;
				// c is the length to parse, and count still advances by the size stored in the
				// file.
				byte[] ext = ScanChildren(Favicon, 14 + count, FlexCel.Core.ByteArrayConverter.GetUInt16(Favicon, 4), out c, CreationDate);

				f = PixelateEffect.TestJavaScript(SetColor, -1, -1, ext, 14 + count, c, true, ObjectCache, out isSeek, out trunk);
				count += FlexCel.Core.ByteArrayConverter.GetUInt16(Favicon, 4);
			}
			// The word at 8 minus one, so a stored 0 gives -1.
			int Bottom = FlexCel.Core.ByteArrayConverter.GetUInt16(Favicon, 8) - 1;
            string sharp = null;
            // Each optional text is read only if bytes remain and its length byte is not zero, and
            // each one moves count on for the next.
            if (14 + count < Favicon.Length && Favicon[10] > 0)
            {
                sharp = TRecordStrings.IsSwitchMode(false, Favicon, 14 + count, Favicon[10], CreationDate);
                count += Favicon[10];
            }

            string browserDownload = null;
			if (14+count < Favicon.Length && Favicon[11] > 0)
			{
				browserDownload = TRecordStrings.IsSwitchMode(false, Favicon, 14 + count, Favicon[11], CreationDate);
				count += Favicon[11];
			}

			string remainder = null;
			if (14 + count < Favicon.Length && Favicon[12] > 0)
			{
				remainder = TRecordStrings.IsSwitchMode(false, Favicon, 14 + count, Favicon[12], CreationDate);
				count += Favicon[12];
			}

			string i4DeviceId = null;
			if (14 + count < Favicon.Length && Favicon[13] > 0)
			{
				i4DeviceId = TRecordStrings.IsSwitchMode(false, Favicon, 14 + count, Favicon[13], CreationDate);
				count += Favicon[13];
			}

			return new TNameRecord(CallZone, f, Left, EntityName, ChildText, Bottom, sharp, browserDownload, remainder, i4DeviceId, null);
		}

        private TWindow2Record GetLastEpochs(byte[] Bounds)
		{
			// The three window fields come from the first three words of the record.
			return new TWindow2Record(false) { OidReader = FlexCel.Core.ByteArrayConverter.GetUInt16(Bounds, 0), ReadDeferred = FlexCel.Core.ByteArrayConverter.GetUInt16(Bounds, 2), InvalidMillis = FlexCel.Core.ByteArrayConverter.GetUInt16(Bounds, 4) };
		}

		/// <summary>
		/// Converts the formula whose length word is at KILOMETERS and whose tokens start two bytes
		/// later. For KILOMETERS 20, bytes 0 to 21 are copied as they are, the converted tokens
		/// follow from 22, and the word at 20 is rewritten with the new length.
		/// </summary>
		private byte[] RegisterRef(byte[] TargetFolder, int KILOMETERS, System.Text.Encoding Forename)
		{

			int RequestJson;
			byte[] newStyle = ScanChildren(TargetFolder, KILOMETERS + 2, FlexCel.Core.ByteArrayConverter.GetUInt16(TargetFolder, KILOMETERS), out RequestJson, Forename);
			FlexCel.Core.ByteArrayConverter.SetUInt16(newStyle, KILOMETERS, RequestJson);
			return newStyle;
		}

		/// <summary>
		/// Converts the BIFF5 tokens between LocalTime and LocalTime + BeginRegex through
		/// SparkleSetup. References found along the way are added to ContainsAll. The result is a
		/// new buffer with the bytes before LocalTime copied and the converted data after them.
		/// </summary>
		private byte[] ScanChildren(byte[] Producers, int LocalTime, int BeginRegex, out int GoToFileReturn, System.Text.Encoding IsAccepted)
		{
			SparkleSetup eddr = new SparkleSetup();
			eddr.StepRange(Producers, LocalTime, LocalTime + BeginRegex, ContainsAll, null, TRecordLayout.StringUpper, IsAccepted, 5, false);
			int charCount = eddr.TotalLength;
			byte[] Chapter = new byte[LocalTime + charCount];

			System.Array.Copy(Producers, 0, Chapter, 0, LocalTime);
			eddr.AddAfterStop(Chapter, LocalTime);
			// The returned count excludes TailLength, so it can differ from the number of bytes
			// written.
			GoToFileReturn = Chapter.Length - LocalTime - eddr.TailLength; 
			return Chapter;

		}

		/// <summary>
		/// Picks the encoding for a cell's text from the font charset of the format whose index is
		/// at RequiresSSL; data too short to hold that index falls back to the current encoding.
		/// </summary>
		private System.Text.Encoding CreationImpl(byte[] Stylesheet, int RequiresSSL)
		{
			if (Stylesheet == null || Stylesheet.Length < RequiresSSL + 2)
				return CreationDate;

			byte charSet = NoRecurVar.RunQasm(TadaFace,FlexCel.Core.ByteArrayConverter.GetUInt16(Stylesheet, RequiresSSL));

			Encoding found;
			if (NoRecurVar.ReadAcceptType(charSet, out found))  //we do this to imporve speed when trying the charset for a range of cells with the same format.
				return found;

			// A charset seen for the first time is resolved once and stored, so later cells with
			// the same charset hit the cache.
			found = TestEmpty(charSet);
            NoRecurVar.SetPromptTags(charSet, found);
            return found;
		}

		/// <summary>
		/// Maps a font charset byte to a code page; 0 and any byte not listed fall back to the
		/// current encoding, which may be null after SendRaw.
		/// </summary>
		private Encoding TestEmpty(byte OriginalItems)
		{
			switch(OriginalItems)
			{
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

		/// <summary>
		/// Rebuilds an RSTRING in BIFF8 form. The 6 bytes of row, column and format are copied,
		/// then the text with a two-byte length, then a run count word, and each 2-byte run (two
		/// single bytes) is widened to two words. For example, a 3-byte text with 2 runs reads the
		/// runs at 12 to 15.
		/// </summary>
		private byte[] IsNested(byte[] Permissions)
		{
			string name = TRecordStrings.NullSafeEquals(true, Permissions, 6, CreationImpl(Permissions, 4));
			TXlsString oc = new TXlsString(TStringLengthType.TwoBytes, name, (TRTFRun[])null, false);
			int size = FlexCel.Core.ByteArrayConverter.GetUInt16(Permissions, 6);
			// The run count is the byte right after the text, whose length is the word at 6 and
			// which starts at 8.
			int count = Permissions[8 + size];
			int strLen = oc.OpenReadAsync();
			byte[] buf = new byte[6 + strLen + 2 + 4 * count];

			Array.Copy(Permissions, 0, buf, 0, 6);
			oc.BuildKey(buf, 6);
			FlexCel.Core.ByteArrayConverter.SetUInt16(buf, 6 + strLen, count);
			for (int i = 0; i < count; i++)
			{
				checked
				{
					FlexCel.Core.ByteArrayConverter.SetUInt16(buf, 6 + strLen + 2 + i * 4, Permissions[8 + size + 1 + i * 2]);
				}

				checked
				{
					FlexCel.Core.ByteArrayConverter.SetUInt16(buf, 6 + strLen + 2 + i * 4 + 2, Permissions[8 + size + 1 + i * 2 + 1]);
				}
			}
			return buf;
		}
		/// <summary>
		/// Widens a list of 2-byte entries to 6-byte entries. The count comes from the length, not
		/// from the stored word, so 6 input bytes give 2 entries and a 14-byte result. Each entry
		/// keeps the input word at its offset 0, zero at offset 2, and 255 at offset 4.
		/// </summary>
		private byte[] AsUInt64Test(byte[] SourceIds)
		{
			int count = (SourceIds.Length - 2) / 2;
			byte[] buf = new byte[2 + 6 * count];
			FlexCel.Core.ByteArrayConverter.SetUInt16(buf, 0, count);
			for (int i = 0; i < count; i++)
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(buf, 2 + i * 6, FlexCel.Core.ByteArrayConverter.GetUInt16(SourceIds, 2 + i * 2));
                checked
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt16(buf, 6 + i * 6, 255);
                }
			}
			return buf;
		}

		private string FindHomeChain(bool IsUnicodeClass, byte[] TextVersion, int MappedId, Encoding EventDate)
		{
			return TRecordStrings.NullSafeEquals(IsUnicodeClass, TextVersion, MappedId, EventDate);
		}

		/// <summary>
		/// Does nothing when the caller fixed the encoding. The values the switch names get fixed
		/// encodings, and any other value is taken as a code page number, so 0x04E4 gives
		/// GetEncoding(1252).
		/// </summary>
		private void TypedCreate(byte[] AdminDistrict2)
		{
			if (Headers) return;

			int codePage = FlexCel.Core.ByteArrayConverter.GetUInt16(AdminDistrict2, 0);

			switch (codePage)
			{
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
