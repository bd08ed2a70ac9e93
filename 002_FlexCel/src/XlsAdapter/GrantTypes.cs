/*
 * Reads a workbook stream whose first record VariablesTest1 accepts as version 2, 3 or 4, and
 * turns each record into the form the shared loading code takes, handing the results to
 * HourOfDay0. SetSparse has to run before any record is read, because it creates the shared lists
 * and picks the encoding. VariablesTest1 keeps the opening record in bofData, and FindDraftOrder
 * and ReadRecordData reuse it so that record is read like any other. ClearCache handles one record
 * per call and rewrites older layouts through the Convert helpers; ReadRecordData reads each
 * payload, then the next header, and folds continuation records into one chain. Encoding,
 * lastFont, lastPicture, pendingXfs, extendedXfIndex and formatCount carry state from one record
 * to the next, and notes wait in pendingNotes until FixRootDest turns them into comments.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Reader driven through the VenueResponse base. SetMargins, InactiveIf and ParseOn always
    /// throw, and SetupContent does nothing.
    /// </summary>
    internal class GrantTypes: VenueResponse
    {
        /// <summary>
        /// Source stream. Each byte consumed through ReadBytes or SetPadding also advances
        /// streamPosition, which is what AfterRequest and OnReconnecting compare against.
        /// </summary>
        [FlexCel.Core.Borrower]
        private readonly Stream dataStream;
        /// <summary>
        /// Text encoding for strings and formula text. It starts as the one given to SetSparse or
        /// as code page 1252, and record 66 or the opening-record check in NodeAt may replace it
        /// unless encodingFixed is set.
        /// </summary>
        private Encoding encoding;
        /// <summary>
        /// Shared with ConvertFormulaTokens and with case 127, and written into the destination's
        /// ReferenceList by InvokeGcm.
        /// </summary>
        private TagController references;
        /// <summary>
        /// Sheet names appended in record order by record 23 through AddExternSheet, then passed to
        /// the formula converter and to case 127 along with references.
        /// </summary>
        private Wrapping externSheets;
        /// <summary>
        /// True when the caller gave SetSparse an encoding. ReadCodePage then returns at once, and
        /// NodeAt leaves encoding alone.
        /// </summary>
        private bool encodingFixed;
        /// <summary>
        /// Last picture-type drawing object from record 93. ReadRecordData clears it for any record
        /// id other than 127, so only a 127 that comes immediately after the object sees it.
        /// </summary>
        private MvxApplicable lastPicture;
        /// <summary>
        /// Font from the latest record 49, kept so that a following record 69 can set its color.
        /// ReadRecordData clears it for any id other than 69 and 50.
        /// </summary>
        [FlexCel.Core.Borrower]
        private CommandBuilder lastFont;
        /// <summary>
        /// Running index given to each format string from records 30 and 1054, in the order the
        /// records appear.
        /// </summary>
        private int formatCount;
        /// <summary>
        /// Value of record 68. When it is positive, ReadCellXf2 uses it for cells whose 6-bit style
        /// field is 0x3F.
        /// </summary>
        private int extendedXfIndex;
        /// <summary>
        /// Set to 2, 3 or 4 by VariablesTest1 from the high byte of the opening record id, and 0
        /// until then. It is passed to ConvertArray, ReadName and case 127.
        /// </summary>
        private int biffVersion;
        /// <summary>
        /// Holds the two entries built by the first record 67, which are pushed at the start of the
        /// next ClearCache call; null otherwise.
        /// </summary>
        private EnumSpec[] pendingXfs;

        [FlexCel.Core.Borrower]
        private readonly FlexCel.Core.ExcelFile excelFile;
        /// <summary>
        /// Opening record read by VariablesTest1, holding the 4-byte header and then the payload.
        /// FindDraftOrder reuses its length and ReadRecordData its payload, and ReadRecordData then
        /// sets it to null so it is used only once.
        /// </summary>
        private byte[] bofData;
        /// <summary>
        /// Captured once at construction, so AfterRequest and OnReconnecting measure against the
        /// length the stream had then.
        /// </summary>
        private readonly long streamLength;
        /// <summary>
        /// Tracked apart from dataStream.Position, starting at the position the stream had at
        /// construction, so the stream is expected to be placed at the first record already.
        /// </summary>
        private long streamPosition;
        [FlexCel.Core.Borrower]
        private readonly QuitValue styleContext;
        [FlexCel.Core.Borrower]
        private readonly NotInQualifier styleOptions;
        /// <summary>
        /// Records of id 28 are held here and become comments only in FixRootDest.
        /// </summary>
        private List<BehaviorSearch> pendingNotes;

        /// <summary>
        /// Hands excelFile's XlsBiffVersion and IsInValidState to the base and takes a snapshot of
        /// the stream's length and position. biffVersion stays 0 until VariablesTest1 succeeds.
        /// </summary>
        internal GrantTypes(Stream stream, CSharp718 loadOptions, CookieState globals, FlexCel.Core.ExcelFile excelFile, QuitValue styleContext, NotInQualifier styleOptions, GROUP_AFFINITY readSettings, DateAuto dateSettings, ForeignKey linkSettings, IsNotPartial sheetInfo)
			: base(globals, excelFile, readSettings, excelFile.XlsBiffVersion, loadOptions, dateSettings, linkSettings, excelFile.IsInValidState, sheetInfo)
		{
            this.dataStream = stream;
			this.excelFile = excelFile;
            this.styleContext = styleContext;
            this.styleOptions = styleOptions;
			this.streamLength = dataStream.Length;
			this.streamPosition = dataStream.Position;
            this.biffVersion = 0;
		}

		/// <summary>
		/// Has to run before any record is read: it creates references, externSheets and
		/// pendingNotes, which ClearCache, InvokeGcm and FixRootDest use without null checks. A
		/// null argument selects code page 1252 and leaves the encoding open to change by record 66
		/// or NodeAt.
		/// </summary>
		public void SetSparse(Encoding BindingContext) 
		{
						
			if (BindingContext != null)
            {
                encoding = BindingContext;
				encodingFixed = true;
			}
			else
			{
                encoding = FlexCel.Core.EncodingHelper.GetEncoding(1252);
			}

			references = new TagController();
			externSheets = new Wrapping();
			pendingNotes = new List<BehaviorSearch>();
		}

        /// <summary>
        /// Prepares destination.ReferenceList with the first two calls, writes each collected
        /// reference into its FillColor and LoadedSchemas, and only then calls Report2 with the
        /// destination.
        /// </summary>
        internal override void InvokeGcm(VenuePage destination)
        {
            destination.ReferenceList.Test2142Case2(true);
            destination.ReferenceList.GetPrimaryKeys();

            for (int i = 0; i < references.Count; i++)
            {
                references[i].InfoFormat(destination.ReferenceList.FillColor, destination.ReferenceList.LoadedSchemas);
            }

            destination.ReferenceList.Report2(destination);
        }

        /// <summary>
        /// Always throws XlsErr.ErrInternal; this reader gives no version of this step.
        /// </summary>
        internal override void SetMargins(int index, IsNotPartial sheetInfo)
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        /// <summary>
        /// True once streamPosition reaches the length captured at construction. Bytes skipped by
        /// SetPadding count too.
        /// </summary>
        internal override bool AfterRequest
        {
            get
            {
                return streamPosition >= streamLength;
            }
        }

        /// <summary>
        /// True when count more bytes would run past the end. For example, at position 96 of a
        /// 100-byte stream, count 4 gives false and count 5 gives true. ReadRecordData and
        /// GetWindowTitle use it to decide whether another header fits.
        /// </summary>
        internal bool OnReconnecting(int count)
        {
            return streamPosition + count > streamLength;
        }

        public override FlexCel.Core.ExitDelegate IsOptional
        {
            get
            {
                return FlexCel.Core.ExitDelegate.GitHub;
            }
        }

        /// <summary>
        /// Single path for reads, so streamPosition grows by the requested count each time the read
        /// call returns.
        /// </summary>
        private void ReadBytes(Stream stream, byte[] buffer, int offset, int count)
		{
            FlexCel.Core.Sh.Read(stream, buffer, offset, count);
			this.streamPosition += count;
		}

		/// <summary>
		/// Checks that the stream opens with a record this reader handles, sets biffVersion, and
		/// keeps the record in bofData. At least 8 bytes must remain. The id's low byte must be 9
		/// and its high byte 0, 2 or 4, giving version 2, 3 or 4, and the uint16 at offset 6 must
		/// be 16. Bytes read before a false return stay consumed.
		/// </summary>
		internal bool VariablesTest1()
		{
			bofData = new byte[8];

			if (dataStream.Length - dataStream.Position < 8) return false;

			ReadBytes(dataStream, bofData, 0, 4);
			// Bytes 2-3 of the header hold the payload length.
			int bofLength = FlexCel.Core.LittleEndian.GetUInt16(bofData, 2);

			// Lengths below 4, the value 5, and lengths of 16 or more are refused, so only 4 and 6
			// through 15 pass.
			if (bofLength < 4 || bofLength == 5 || bofLength >= 16) return false;

			// Example: header 09 02 06 00 gives length 6, so the buffer grows to 10 bytes and six
			// payload bytes land at offsets 4-9; the 0x02 high byte then selects version 3.
			if (bofLength > 4)
			{
				Array.Resize(ref bofData, bofLength + 4);				
			}
			ReadBytes(dataStream, bofData, 4, bofLength);

			if (bofData[0] != (byte)9) return false;
			switch (bofData[1])
			{
				case 0:
					biffVersion = 2;
					break;
				case 2:
					biffVersion = 3;
					break;
				case 4:
					biffVersion = 4;
					break;
				default:
					return false;
			}

			int biffInBof = FlexCel.Core.LittleEndian.GetUInt16(bofData, 4);
			if (biffVersion < 2) biffVersion = biffInBof;

			// This is payload bytes 2-3; any value other than 16 rejects the stream.
			int biffInBiffVersion = FlexCel.Core.LittleEndian.GetUInt16(bofData, 6);
			
			if (biffInBiffVersion != 16) return false;
			
			return true;
		}

		/// <summary>
		/// Fills the header buffer for the next ReadRecordData. After VariablesTest1, nothing is
		/// read from the stream: the id slot gets 2057 and the length comes from bofData, so the
		/// opening record goes through ReadRecordData like any other. Otherwise a 4-byte header is
		/// read.
		/// </summary>
		internal override void FindDraftOrder()
		{
            if (bofData != null) 
			{
                FlexCel.Core.LittleEndian.SetUInt16(EmptySelection.ProgressSpeed, 0, 2057);
                // Copies from bofData offset 2 onward, filling the header buffer after the 2-byte
                // id with the stored length.
                Array.Copy(bofData, 2, EmptySelection.ProgressSpeed, 2, EmptySelection.OperationType - 2);
				return;
			}
			ReadBytes(dataStream, EmptySelection.ProgressSpeed, 0, 4);
		}

		/// <summary>
		/// After the base work, each note from record 28 becomes a comment at its
		/// Bearer/ChildSections cell, with standard properties and an anchor from AutofitComment.
		/// The list is then cleared, so a repeated call adds nothing twice.
		/// </summary>
		internal override void FixRootDest()
		{
			base.FixRootDest();

			foreach (BehaviorSearch note in pendingNotes)
			{
				FlexCel.Core.TCommentProperties properties = FlexCel.Core.TCommentProperties.CreateStandard(note.Bearer, note.ChildSections, excelFile);
				properties.Anchor = excelFile.AutofitComment(note.Outlining, 1.6, false, 1.2, 0, properties.Anchor);
				excelFile.SetComment(note.Bearer, note.ChildSections, note.Outlining, "", properties);
			}
			pendingNotes.Clear();
		}

		/// <summary>
		/// Does nothing here; record and offset are left as they came in.
		/// </summary>
		internal override void SetupContent(LeafBitfield record, ref int offset)
		{
		}

		/// <summary>
		/// Skips the current record's OnFirstWrite payload bytes by seeking rather than reading,
		/// and advances streamPosition by the same amount. No next header is read.
		/// </summary>
		internal override void SetPadding()
		{
			this.dataStream.Seek(this.EmptySelection.OnFirstWrite, SeekOrigin.Current);
			this.streamPosition += this.EmptySelection.OnFirstWrite;
		}

		internal override bool WriteAsXml()
		{
			return false;
		}

        /// <summary>
        /// Always throws ErrInternal. The return is there only because the compiler does not know
        /// that ThrowException never returns.
        /// </summary>
        internal override ComboBoxWidget InactiveIf()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
		}

        /// <summary>
        /// Always throws ErrInternal, like InactiveIf.
        /// </summary>
        internal override Shortie ParseOn()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
		}

        /// <summary>
        /// Reads one record and returns a HostLogger only when its id is 2057, the id
        /// FindDraftOrder writes for the opening record kept by VariablesTest1. If that record's
        /// first uint16 is 1536 and no encoding was fixed, encoding is set to null. Every other id
        /// returns null, and GetUserString gets the id in all cases.
        /// </summary>
        internal override HostLogger NodeAt()
		{
            ReadRecordData(null, out int recordId, out byte[] data, out _);

            HostLogger result = null;
			if (recordId == 2057)
			{
				result = HostLogger.TestTrueFalse();
                if (FlexCel.Core.LittleEndian.GetUInt16(data, 0) == 1536 && !encodingFixed) encoding = null;
			}
			
			HourOfDay0.GetUserString(recordId);
			return result;
		}

        /// <summary>
        /// Reads one record and dispatches it by id. Cell records fill cellInfo through ReadCellXf2
        /// or ReadCellXf before the value is handed on. Many records are rewritten by the Convert
        /// helpers and handed on under another id: 36 as 125, 37 as 549, 54 and 55 as 566, 561 as
        /// 49, and XF records as 224. Ids with no case are read and dropped. inGlobals chooses
        /// between two handlers where a record can occur in both scopes.
        /// </summary>
        internal override void ClearCache(ConditionType cellInfo, bool inGlobals)
        {
            // Entries left by the first record 67 are flushed before the next record is read. Each
            // slot is set to null before its call, and the array is dropped afterwards, so this
            // runs only once.
            if (pendingXfs != null)
            {
                for (int i = 0; i < pendingXfs.Length; i++)
                {
                    if (pendingXfs[i] != null)
                    {
                        EnumSpec pendingXf = pendingXfs[i];
                        pendingXfs[i] = null;
                        HourOfDay0.PutPageImpl(pendingXf);
                    }
                }
            }
            pendingXfs = null;

            // Reads this record's payload and, before it is dispatched, the next record's header.
            ReadRecordData(cellInfo, out int recordId, out byte[] data, out OptionValue continueRecords);

            switch (recordId)
            {
                case 1:
                    ReadCellXf2(cellInfo, data);
                    HourOfDay0.WriteImage(cellInfo, RouteAttribute.ModuleName);
                    break;

                case 2:
                    {
                        ReadCellXf2(cellInfo, data);
                        // Bytes 7-8 of the payload are read as a uint16, and MatchDelegate chooses
                        // between the two value types.
                        double value = FlexCel.Core.LittleEndian.GetUInt16(data, 7);
                        if (ObjectCreator.MatchDelegate(value))
                        {
                            HourOfDay0.WriteImage(cellInfo, new ObjectCreator(value));
                        }
                        else
                        {
                            HourOfDay0.WriteImage(cellInfo, new MongoCursor(value));
                        }
                    }
                    break;

                case 3:
                    ReadCellXf2(cellInfo, data);
                    // ConvertCellHeader removes payload byte 6 before the value is wrapped; case 5
                    // does the same.
                    HourOfDay0.WriteImage(cellInfo, new MongoCursor(ConvertCellHeader(data)));
                    break;

                case 4:
                    ReadCellXf2(cellInfo, data);
                    // The text starts at payload offset 6.
                    HourOfDay0.ToCairoColor(cellInfo, new LogOnModel(SeatDifference.AsByteArray(false, data, 6, 7, encoding)));
                    break;

                case 5:
                    ReadCellXf2(cellInfo, data);
                    HourOfDay0.WriteImage(cellInfo, new SparkleKeys(ConvertCellHeader(data)));
                    break;

                case 6:
                    ReadCellXf2(cellInfo, data);
                    // ConvertFormula2 converts the tokens with version 2 and drops payload byte 6
                    // from the header.
                    HourOfDay0.HasReaders(cellInfo, TextEngine.GetFolderValue(NumWritesBits, ConvertFormula2(data, 16, encoding), ReceivedTotal));
                    break;

                case 7:
                    HourOfDay0.ToGuid(cellInfo, new GeneralItemDto(ReadString(false, data, 0, encoding)));
                    break;

                case 8:
                    // ConvertRow2 widens the record to 16 bytes before it is handed on.
                    HourOfDay0.TryCommitAsync(cellInfo, new StreamHelpers(ConvertRow2(data), CurIndent));
                    break;

                case 10:
                    {
                        // Also reached for the id-10 record that ReadRecordData fakes at end of
                        // stream, whose data is empty.
                        AzureAdOptions eof = new AzureAdOptions(recordId, data, continueRecords);
                        if (inGlobals)
                        {
                            HourOfDay0.WordBoundary3(eof);
                        }
                        else
                        {
                            HourOfDay0.Comeback(eof);
                        }
                    }
                    break;

                case 12:
                    HourOfDay0.TestRedInfo(data);
                    break;

                case 13:
                    HourOfDay0.DockTarget(data);
                    break;

                case 14:
                    HourOfDay0.MediaFeature(data);
                    break;

                case 15:
                    HourOfDay0.ListContainers(data);
                    break;

                case 16:
                    HourOfDay0.TestInsert(data);
                    break;

                case 17:
                    HourOfDay0.EndRemoval(data);
                    break;

                case 18:
                    if (inGlobals)
                    {
                        HourOfDay0.ArrayByte(new ExplicitBlock(recordId, data, continueRecords));
                    }
                    else
                    {
                        HourOfDay0.IsChangeIntent(new ExplicitBlock(recordId, data, continueRecords));
                    }
                    break;

                case 19:
                    if (inGlobals)
                    {
                        HourOfDay0.SetRequest(new ObjectScanner(recordId, data, continueRecords));
                    }
                    else
                    {
                        HourOfDay0.ByteArrays(new ObjectScanner(recordId, data, continueRecords));
                    }
                    break;

                case 20:
                    HourOfDay0.EndGetMessage(SeatDifference.GetStreamEvent(false, data, 0, encoding));
                    break;

                case 21:
                    HourOfDay0.ShowErrorImage(SeatDifference.GetStreamEvent(false, data, 0, encoding));
                    break;

                case 23:
                    // externSheets only grows, in the order these records appear.
                    AddExternSheet(data);
                    break;

                case 24:
                    // Id 24 is also what ReadName receives for record 536.
                    HourOfDay0.WriteGuidHeap(ReadNameBiff2(24, data));
                    break;

                case 25:
                    HourOfDay0.IsClsCompliant(new UpdateResult(recordId, data, continueRecords));
                    break;

                case 26:
                    // Records 26 and 27 are widened by ConvertPageBreaks before they are handed
                    // on.
                    HourOfDay0.RemoveLink(new CharacterInput(recordId, ConvertPageBreaks(data), continueRecords));
                    break;

                case 27:
                    HourOfDay0.ReadTypeName(new ConfigB(recordId, ConvertPageBreaks(data), continueRecords));
                    break;

                case 28:
                    // Deferred: the note becomes a comment only in FixRootDest.
                    pendingNotes.Add(new BehaviorSearch(data, encoding));
                    break;

                case 29:
                    HourOfDay0.GetSpans6(new MvxSourceStep(recordId, data, continueRecords));
                    break;

                case 30:
                    // formatCount numbers formats in arrival order. Record 1054 shares the counter
                    // and reads its string from offset 2.
                    HourOfDay0.TestTwoSymbols(new DataBuffer(ReadString(false, data, 0, encoding), formatCount, excelFile.RecoveryMode, excelFile.ActiveFileName));
                    formatCount++;
                    break;

                case 32:
                    // The first uint16 is the first column; ReadColumnDefaults returns one style
                    // per column.
                    HourOfDay0.FakeMyMessages(FlexCel.Core.LittleEndian.GetUInt16(data, 0), ReadColumnDefaults(data));
                    break;

                case 33:
                    // Handed on as id 545, like record 545, but the tokens always use version 2.
                    HourOfDay0.Expire(RequestStream.HandleKey(NumWritesBits, 545, ConvertArray2(data, 7, encoding), ReceivedTotal));
                    break;

                case 34:
                    HourOfDay0.Disassemble(data);
                    break;

                case 36:
                    {
                        // The 12-byte ConvertColWidth result gets the same flag as record 125 and
                        // is passed as id 125.
                        byte[] colInfo = ConvertColWidth(data);
                        SetColInfoFlag(ref colInfo);
                        HourOfDay0.IdentityTest1(new InMemoryBus2(125, colInfo, CurIndent, continueRecords));
                    }
                    break;

                case 37:
                    // Handed on as id 549, the id native records of this kind use below.
                    HourOfDay0.NextInternal(new WriterNode(549, ConvertDefaultRowHeight(data), continueRecords));
                    break;

                case 38:
                    HourOfDay0.MapToBsonValue(data);
                    break;

                case 39:
                    HourOfDay0.EnsurePositive(data);
                    break;

                case 40:
                    HourOfDay0.ParsePaths(data);
                    break;

                case 41:
                    HourOfDay0.LastSearch1(data);
                    break;

                case 42:
                    HourOfDay0.GetGraphAsync(data);
                    break;

                case 43:
                    HourOfDay0.Asymmetric(data);
                    break;

                case 47:
                    // Encrypted streams stop the load here.
                    XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                    break;

                case 49:
                    // Kept in lastFont so that a following record 69 can set its color. The true
                    // argument selects the BIFF2 handling in ConvertFont.
                    lastFont = new CommandBuilder(49, ConvertFont(data, true), encoding);
                    HourOfDay0.CtorFull(lastFont);
                    break;

                case 54:
                    HourOfDay0.DetachEvents(OuterDest.SetFullName(566, ConvertTableOp(data)));
                    break;

                case 55:
                    HourOfDay0.DetachEvents(OuterDest.SetFullName(566, ConvertTableOp2(data)));
                    break;

                case 60:
                    // ReadRecordData folds id-60 records that follow another record into
                    // continueRecords, so an id 60 that arrives here is unattached and rejected.
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    break;

                case 61:
                    if (inGlobals)
                    {
                        HourOfDay0.TestIndexOf(new RuntimeOS(recordId, ConvertWindow1(data), continueRecords));
                    }
                    else
                    {
                        HourOfDay0.ReleaseMessage(new RuntimeOS(recordId, ConvertWindow1(data), continueRecords));
                    }
                    break;

                case 62:
                    HourOfDay0.GetFileStream(ReadWindow2Biff2(data));
                    break;

                case 64:
                    HourOfDay0.TestDouble(data);
                    break;

                case 65:
                    HourOfDay0.GetSymReader(new AFnImpl(recordId, data));
                    break;

                case 66:
                    ReadCodePage(data);
                    break;

                case 67:
                    {
                        // The record's own XF, with its attributes.
                        byte[] xf = ConvertXf2(data, false, false);
                        // First XF only: a style XF is pushed now, and a default XF and this XF
                        // are staged in pendingXfs. StatusUtil goes from 0 to 3, and this record's
                        // XF is the third entry, which matches the +2 that ReadCellXf2 and
                        // ReadColumnDefaults add. This branch makes no ShortAndInt call.
                        if (StatusUtil == 0)
                        {
                            byte[] styleXf = ConvertXf2(data, true, true);
                            HourOfDay0.PutPageImpl(new EnumSpec(224, styleXf, styleContext, styleOptions, CurIndent, encoding));
                            StatusUtil++;
                            pendingXfs = new EnumSpec[2];
                            byte[] defaultXf = ConvertXf2(data, false, true);
                            pendingXfs[0] = new EnumSpec(224, defaultXf, styleContext, styleOptions, CurIndent, encoding);
                            StatusUtil++;
                            pendingXfs[1] = new EnumSpec(224, xf, styleContext, styleOptions, CurIndent, encoding);
                            StatusUtil++;
                        }
                        else
                        {
                            // Later XFs go straight through and update RemovedRe through
                            // ShortAndInt, like records 224, 579 and 1091.
                            HourOfDay0.PutPageImpl(new EnumSpec(224, xf, styleContext, styleOptions, CurIndent, encoding));
                            ETagRequest.ShortAndInt(xf, ref RemovedRe);
                            StatusUtil++;
                        }
                    }
                    break;

                case 68:
                    // Stored for ReadCellXf2, which uses it for cells whose style field is 0x3F.
                    extendedXfIndex = FlexCel.Core.LittleEndian.GetUInt16(data, 0);
                    break;

                case 69:
                    // lastFont is set only when the previous record was 49, or a chain of 50
                    // records followed it. The color index goes through ConvertColorIndex first,
                    // and lastFont is then cleared so a second 69 has no effect.
                    if (lastFont != null)
                    {
                        lastFont.IsCompiling = FlexCel.Core.TExcelColor.RenderOneToOne(ConvertColorIndex(FlexCel.Core.LittleEndian.GetUInt16(data, 0)));
                    }
                    lastFont = null;
                    break;

                case 85:
                    HourOfDay0.TestDate(data);
                    break;

                case 91:
                    HourOfDay0.ExpandCapacity(new SomeEndpoint(recordId, SeatDifference.GetStreamEvent(false, data, 4, encoding), continueRecords));
                    break;

                case 92:
                    {
                        // Built on a 112-byte zero buffer; EmptySubject is then set from the
                        // string at offset 0, read with wideLength false.
                        TDefaultRowHeightRecord writeAccess = new TDefaultRowHeightRecord(recordId, new byte[112], null);
                        writeAccess.EmptySubject = ReadString(false, data, 0, encoding);
                        if (inGlobals)
                        {
                            HourOfDay0.ToScalarList(writeAccess);
                        }
                        else
                        {
                            HourOfDay0.CastNegation(writeAccess);
                        }
                    }
                    break;

                case 93:
                    {
                        // Picture objects are remembered for a record 127 that comes immediately
                        // after.
                        MvxApplicable drawingObject = new MvxApplicable(data, excelFile, continueRecords, encoding);
                        if (drawingObject.WrapResult() == FlexCel.Core.TObjectType.Picture)
                        {
                            lastPicture = drawingObject;
                        }
                        HourOfDay0.UserSetupUrl(drawingObject);
                    }
                    break;

                case 95:
                    HourOfDay0.GetSafeModel(data);
                    break;

                case 96:
                    HourOfDay0.EmitWriteField();
                    break;

                case 99:
                    HourOfDay0.StopTotal(new CommandC(recordId, data, continueRecords));
                    break;

                case 125:
                    // SetColInfoFlag ORs 2 into the uint16 at offset 8 before the record is handed
                    // on.
                    SetColInfoFlag(ref data);
                    HourOfDay0.IdentityTest1(new InMemoryBus2(recordId, data, CurIndent, continueRecords));
                    break;

                case 127:
                    // Uses lastPicture, which is null unless record 93 came just before, together
                    // with the shared references, externSheets, encoding and biffVersion, then
                    // clears it.
                    HourOfDay0.RShiftInteger(new CFLAGSYM_FLAGS(data, lastPicture, continueRecords), encoding, biffVersion, references, externSheets);
                    lastPicture = null;
                    break;

                case 128:
                    HourOfDay0.WriteRegex(new BooleanAuto(recordId, data, continueRecords));
                    break;

                case 129:
                    HourOfDay0.ForChild(data);
                    break;

                case 130:
                    HourOfDay0.FontLoader(data);
                    break;

                case 131:
                    HourOfDay0.BlobSizeHeader(data);
                    break;

                case 132:
                    HourOfDay0.DefaultProfile(data);
                    break;

                case 134:
                    HourOfDay0.EndBreakLease(new RestClient(recordId, data, continueRecords));
                    break;

                case 140:
                    HourOfDay0.TestTDelegate(new HttpBootstrap(recordId, data, continueRecords));
                    break;

                case 141:
                    HourOfDay0.MultipleItems(data);
                    break;

                case 146:
                    if (inGlobals)
                    {
                        HourOfDay0.DivMod(new JobKey(recordId, data, continueRecords));
                    }
                    else
                    {
                        HourOfDay0.UpdateState(new JobKey(recordId, data, continueRecords));
                    }
                    break;

                case 153:
                    HourOfDay0.Explain(data);
                    break;

                case 160:
                    HourOfDay0.Compile1(new DispatchReader(recordId, data, continueRecords));
                    break;

                case 161:
                    HourOfDay0.LookupIndexers(new GenericContext(recordId, ConvertSetup(data), continueRecords));
                    break;

                case 171:
                    HourOfDay0.SetGroups(data);
                    break;

                case 221:
                    HourOfDay0.GetBySubject(new BufferPage(recordId, data, continueRecords));
                    break;

                case 224:
                    // Native XF: passed on as it is, updates RemovedRe, and increments StatusUtil.
                    HourOfDay0.PutPageImpl(new EnumSpec(recordId, data, styleContext, styleOptions, CurIndent, encoding));
                    ETagRequest.ShortAndInt(data, ref RemovedRe);
                    StatusUtil++;
                    break;

                case 431:
                    HourOfDay0.ParseAliasList(new TXlsxRadarSeries(recordId, data, continueRecords));
                    break;

                case 439:
                    HourOfDay0.GetBoolValue(data);
                    break;

                case 444:
                    HourOfDay0.FormatLong(new BaseTool(recordId, data, continueRecords));
                    break;

                case 513:
                    // Records from here use ReadCellXf, which takes the XF index as the full
                    // uint16 at offset 4 rather than a 6-bit field.
                    ReadCellXf(cellInfo, data);
                    HourOfDay0.WriteImage(cellInfo, RouteAttribute.ModuleName);
                    break;

                case 515:
                    ReadCellXf(cellInfo, data);
                    HourOfDay0.WriteImage(cellInfo, new MongoCursor(data));
                    break;

                case 516:
                    ReadCellXf(cellInfo, data);
                    HourOfDay0.ToCairoColor(cellInfo, new LogOnModel(SeatDifference.GetStreamEvent(true, data, 6, encoding)));
                    break;

                case 517:
                    ReadCellXf(cellInfo, data);
                    HourOfDay0.WriteImage(cellInfo, new SparkleKeys(data));
                    break;

                case 518:
                    ReadCellXf(cellInfo, data);
                    // Records 518 and 1030 differ only in the token version they pass, 3 and 4.
                    HourOfDay0.HasReaders(cellInfo, TextEngine.GetFolderValue(NumWritesBits, ConvertFormula(data, 16, encoding, 3), ReceivedTotal));
                    break;

                case 519:
                    HourOfDay0.ToGuid(cellInfo, new GeneralItemDto(ReadString(true, data, 0, encoding)));
                    break;

                case 520:
                    HourOfDay0.TryCommitAsync(cellInfo, new StreamHelpers(data, CurIndent));
                    break;

                case 536:
                    HourOfDay0.WriteGuidHeap(ReadName(24, data));
                    break;

                case 545:
                    // Unlike ConvertArray2 above, the token version here is the detected
                    // biffVersion.
                    HourOfDay0.Expire(RequestStream.HandleKey(NumWritesBits, 545, ConvertArray(data, 8, encoding, biffVersion), ReceivedTotal));
                    break;

                case 549:
                    HourOfDay0.NextInternal(new WriterNode(recordId, data, continueRecords));
                    break;

                case 561:
                    // Converted without the BIFF2 handling and handed on as id 49. It is not
                    // stored in lastFont, so a following 69 does not recolor it.
                    HourOfDay0.CtorFull(new CommandBuilder(49, ConvertFont(data, false), encoding));
                    break;

                case 566:
                    HourOfDay0.DetachEvents(OuterDest.SetFullName(recordId, data));
                    break;

                case 574:
                    HourOfDay0.GetFileStream(ReadWindow2(data));
                    break;

                case 579:
                    {
                        // ConvertXf3 rebuilds the XF in the 16-byte form that is handed on as id
                        // 224.
                        byte[] xf3 = ConvertXf3(data);
                        HourOfDay0.PutPageImpl(new EnumSpec(224, xf3, styleContext, styleOptions, CurIndent, encoding));
                        ETagRequest.ShortAndInt(xf3, ref RemovedRe);
                        StatusUtil++;
                    }
                    break;

                case 638:
                    ReadCellXf(cellInfo, data);
                    HourOfDay0.WriteImage(cellInfo, new ObjectCreator(data));
                    break;

                case 659:
                    HourOfDay0.HistCount(new UsingNamespace(recordId, data, CurIndent, encoding));
                    break;

                case 1030:
                    ReadCellXf(cellInfo, data);
                    HourOfDay0.HasReaders(cellInfo, TextEngine.GetFolderValue(NumWritesBits, ConvertFormula(data, 16, encoding, 4), ReceivedTotal));
                    break;

                case 1054:
                    HourOfDay0.TestTwoSymbols(new DataBuffer(ReadString(false, data, 2, encoding), formatCount, excelFile.RecoveryMode, excelFile.ActiveFileName));
                    formatCount++;
                    break;

                case 1091:
                    {
                        byte[] xf4 = ConvertXf4(data);
                        HourOfDay0.PutPageImpl(new EnumSpec(224, xf4, styleContext, styleOptions, CurIndent, encoding));
                        ETagRequest.ShortAndInt(xf4, ref RemovedRe);
                        StatusUtil++;
                    }
                    break;
            }

            // Runs for every record, including ids that have no case.
            HourOfDay0.GetUserString(recordId);
        }

        /// <summary>
        /// Reads one record, discarding its payload and continuations, reports the id, and returns
        /// null. cellInfo still gets the first uint16 and zeroed XF fields from ReadRecordData.
        /// </summary>
        internal override Shortie TriggerInvoke(ConditionType cellInfo)
        {
            ReadRecordData(cellInfo, out int recordId, out _, out _);
            HourOfDay0.GetUserString(recordId);
            return null;
        }

        /// <summary>
        /// Reads the payload of the record whose header is already loaded (Combine id, OnFirstWrite
        /// length), then reads the next header so the following call finds it in place. If the next
        /// header has id 60, it collects the continuation records into continueRecords; at end of
        /// stream it fakes a header with id 10 and length 0. Last, it clears lastPicture and
        /// lastFont unless this record may use them.
        /// </summary>
        private void ReadRecordData(ConditionType cellInfo, out int recordId, out byte[] data, out OptionValue continueRecords)
        {
            recordId = EmptySelection.Combine;
            data = new byte[EmptySelection.OnFirstWrite];
            // VariablesTest1 already consumed the opening record's payload, so it is copied from
            // bofData once.
            if (bofData != null)
            {
                System.Array.Copy(bofData, 4, data, 0, data.Length);
                bofData = null;
            }
            else
            {
                ReadBytes(dataStream, data, 0, data.Length);
            }

            continueRecords = null;
            // The payload goes through PrintModifiers when UnknownOption.Minimized is set, except
            // for ids 0x809 and 0xE1. The offset argument is computed from the current stream
            // position.
            if (UnknownOption.Minimized != null && recordId != 0x809 && recordId != 0xE1) 
            {
                data = UnknownOption.Minimized.PrintModifiers(data, dataStream.Position - data.Length, 0, data.Length, data.Length);
            }

            if (cellInfo != null)
            {
                // AbStreams gets the first uint16 only when the payload has more than 2 bytes.
                // AllUpper and InitObj are zeroed, so handlers that never call ReadCellXf or
                // ReadCellXf2 leave them at 0.
                cellInfo.AbStreams = data.Length > 2 ? System.BitConverter.ToUInt16(data, 0) : (ushort)0;
                cellInfo.AllUpper = 0;
                cellInfo.InitObj = 0;
            }

            // The next header is read only if it fits. Reading it here lets GetWindowTitle gather
            // continuation records before this record is dispatched.
            if (!OnReconnecting(EmptySelection.OperationType))
            {
                ReadBytes(dataStream, EmptySelection.ProgressSpeed, 0, EmptySelection.OperationType);
                
                if (EmptySelection.Combine == 60)
                {
                    continueRecords = GetWindowTitle();
                }
            }
            else
            {
                //Escape and End of Stream
                EmptySelection.Combine = 10;
                EmptySelection.OnFirstWrite = 0;
            }            

            // These tests use the id of the record just read, so lastPicture survives only into a
            // 127 and lastFont only into a 69 or 50.
            if (recordId != 127) lastPicture = null;
            if (recordId != 69 && recordId != 50) lastFont = null;
        }

        /// <summary>
        /// Reads the string at offset 0 through IsSameDate with wideLength false and appends it;
        /// the list only grows.
        /// </summary>
        private void AddExternSheet(byte[] data)
		{
			string sb = SeatDifference.IsSameDate(false, data, 0, encoding);
			externSheets.Add(new SecondChrome(sb));
		}

        /// <summary>
        /// Builds one style per column from firstColumn to lastColumn, taking 3-byte entries from
        /// offset 4 whose low 6 bits give the style. Style 0 leaves the slot at 0; otherwise 2 is
        /// added and CurIndent may remap it. Example: columns 2 to 4 give 3 slots, i = 2 reads byte
        /// 4 and i = 3 reads byte 7, and byte 0x45 yields style 5, stored as 7.
        /// </summary>
        private int[] ReadColumnDefaults(byte[] data)
		{
			int firstColumn = FlexCel.Core.LittleEndian.GetUInt16(data, 0);
			int lastColumn = FlexCel.Core.LittleEndian.GetUInt16(data, 2);

			// Math.Max keeps the size at 0 when lastColumn is below firstColumn.
			int[] colFmt = new int[Math.Max(lastColumn - firstColumn + 1, 0)];
			for (int i = firstColumn; i < lastColumn && 4 + (i - firstColumn) * 3 < data.Length; i++)
			{
				int style = data[4 + (i - firstColumn) * 3] & 0x3F;
				if (style > 0) 
				{
					style += 2;
					if (CurIndent != null) style = CurIndent.TestReturn(style);
					colFmt[i - firstColumn] = style;
				}
			}
			return colFmt;
		}

        /// <summary>
        /// Moves 0x18 to 0x40 and 0x19 to 0x41 and returns every other index unchanged. It is used
        /// for font, fill and border colors.
        /// </summary>
        private int ConvertColorIndex(int colorIndex)
        {
            switch (colorIndex)
            {
                case 0x18:
                    return 0x40;

                case 0x19:
                    return 0x41;
            }
            return colorIndex;
        }

        /// <summary>
        /// Builds an 18-byte record. The first 8 bytes are copied, byte 8 keeps only bit 0 of the
        /// source and gains 0x38, byte 14 is 1, and the uint16 at 16 is 0x258; the rest are zero.
        /// The source needs at least 9 bytes.
        /// </summary>
        private byte[] ConvertWindow1(byte[] data)
        {
            byte[] result = new byte[18];
            System.Array.Copy(data, result, 8);
            result[8] = (byte)((data[8] & 0x01) | 0x38);
            result[0xE] = (byte)0x01;
            FlexCel.Core.LittleEndian.SetUInt16(result, 16, 0x258);
            return result;
        }

        /// <summary>
        /// Expands the record to 34 bytes: the first 10 are copied and the uint16 at 10 keeps only
        /// its low 4 bits; all later bytes are zero.
        /// </summary>
        private byte[] ConvertSetup(byte[] data)
		{
			byte[] result = new byte[34];
			Array.Copy(data, result, 10);
			FlexCel.Core.LittleEndian.SetUInt16(result, 10, FlexCel.Core.LittleEndian.GetUInt16(data, 10) & 0xF);
			return result;
		}

        /// <summary>
        /// Keeps the first 8 bytes in a 16-byte buffer. Only when byte 10 is 1 and there are at
        /// least 18 bytes is the uint16 at 16, masked to 12 bits, written at offset 14; for example
        /// 0x3005 becomes 0x0005.
        /// </summary>
        private byte[] ConvertRow2(byte[] data)
		{
			byte[] result = new byte[16];
			System.Array.Copy(data, 0, result, 0, 8);
			if (data[10] == 0x01) 
			{
				if (data.Length >= 18)
				{
					FlexCel.Core.LittleEndian.SetUInt16(result, 14, FlexCel.Core.LittleEndian.GetUInt16(data, 16) & 0xFFF);
				}
			}
			return result;
		}

        /// <summary>
        /// Widens the record to 12 bytes: data[0] and data[1] become the uint16s at 0 and 2, and
        /// the uint16 at data offset 2 moves to offset 4. Offset 8 has to exist for SetColInfoFlag.
        /// </summary>
        private byte[] ConvertColWidth(byte[] data)
		{
			byte[] result = new byte[]{data[0], 0x00, data[1], 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

			FlexCel.Core.LittleEndian.SetUInt16(result, 4, FlexCel.Core.LittleEndian.GetUInt16(data, 2));

			return result;
		}

        /// <summary>
        /// Rebuilds a 16-byte XF from the compact form. isStyleXf adds the style flag and 0xFFF0 to
        /// the uint16 at 4. ignoreAttributes drops the 6-bit value at offset 2 and every attribute
        /// bit of data[3] above bit 2. Case 67 calls it as (true, true), (false, true) and (false,
        /// false).
        /// </summary>
        private byte[] ConvertXf2(byte[] data, bool isStyleXf, bool ignoreAttributes)
		{
			byte[] xf = new byte[16];
			xf[0] = data[0];
			if (!ignoreAttributes) xf[2] = (byte)(data[2] & 0x3F);
			int flags = isStyleXf ? 0xFFF0: 0;
			// Bits 0x40 and 0x80 of data[2] become flags in the uint16 at offset 4.
			bool fl = (data[2] & 0x40) != 0;
			bool fr = (data[2] & 0x80) != 0;

			FlexCel.Core.LittleEndian.SetUInt16(xf,4, FlexCel.Core.LittleEndian.FlagBit(fl, 0x0) + FlexCel.Core.LittleEndian.FlagBit(fr,0x1) + FlexCel.Core.LittleEndian.FlagBit(isStyleXf, 0x2) + flags);
			// The low 3 bits of data[3] go to byte 6 with 0x20 set; bytes 7 to 9 are fixed.
			xf[6] = (byte)((data[3] & 0x7) | 0x20);
			xf[7] = 0xB4;
			xf[8] = 0xC0;
			xf[9] = 0x20;
			// Bit 0x80 of data[3] sets byte 10 to 0x11; otherwise byte 10 is 0.
			if (!ignoreAttributes && (data[3] & 0x80) != 0) xf[10] = 0x11; else xf[10] = 0;
			
			// Bits 0x08, 0x10 and 0x20 of data[3] each turn on a fixed bit pair in bytes 12-14.
			// Bit 0x40 adds 0x40 to the uint16 at 10 and sets byte 11 to 0x80.
			bool fa = !ignoreAttributes && (data[3] & 0x8) != 0;
			bool fb = !ignoreAttributes && (data[3] & 0x10) != 0;
			bool ba = !ignoreAttributes && (data[3] & 0x20) != 0;

			if (!ignoreAttributes && (data[3] & 0x40) != 0)
			{
				FlexCel.Core.LittleEndian.SetUInt16(xf, 10, FlexCel.Core.LittleEndian.GetUInt16(xf, 10) | 0x40);
				xf[11] = 0x80;
			}

			if (ba)
			{
				xf[12] |= 0x01;
				xf[13] |= 0x80;
			}

			if (fa)
			{
				xf[12] |= 0x8;
				xf[14] |= 0x40;
			}

			if (fb)
			{
				xf[12] |= 0x40;
				xf[14] |= 0x20;
			}

			return xf;
		}

        /// <summary>
        /// Copies the font byte and byte 1, builds offset 4 from data[2] and the uint16 at 4, fills
        /// byte 6 from the low nibble of data[4] and byte 7 from data[3] without its low 2 bits,
        /// then unpacks the fill at offset 6 and the borders at offset 8.
        /// </summary>
        private byte[] ConvertXf3(byte[] data)
		{
			byte[] xf = new byte[16];
			xf[0] = data[0];
			xf[2] = data[1];
			
			// & binds tighter than |, so this is (data[2] & 7) | (uint16 & 0xFFF0).
			FlexCel.Core.LittleEndian.SetUInt16(xf, 4, data[2] & 0x7 | FlexCel.Core.LittleEndian.GetUInt16(data, 4) & 0xFFF0);
			xf[6] = (byte)((data[4] & 0xF) | 0x20);
			xf[7] = (byte)(data[3] & 0xFC);

			ConvertFillColors(data, 6, xf);
			ConvertBorders(data, 8, xf);

			return xf;
		}

        /// <summary>
        /// Splits the two bytes at offset. The low 6 bits are ORed into xf[10]; bits 6-10 of the
        /// uint16 and the top 5 bits of the second byte are color indexes, packed as first | second
        /// &lt;&lt; 7 at offset 8. Example: bytes 0x41 0x08 give pattern 1 and both colors 1, so
        /// offset 8 holds 0x0081.
        /// </summary>
        private void ConvertFillColors(byte[] data, int offset, byte[] xf)
		{
			int bold = data[offset] & 0x3F;
            int italic = ConvertColorIndex((FlexCel.Core.LittleEndian.GetUInt16(data, offset) >> 6) & 0x1F);
            int strky = ConvertColorIndex(data[offset + 1] >> 3);
			FlexCel.Core.LittleEndian.SetUInt16(xf, 8, italic | (strky << 7));
			xf[10] |= (byte)bold;
		}

        /// <summary>
        /// Each of the four bytes from offset holds a 3-bit style and a 5-bit color index, repacked
        /// into offsets 10, 12 and 14. Offset 10 is ORed, so the bits ConvertFillColors put there
        /// stay, while 12 and 14 are overwritten. Example: byte 0x0A gives style 2 and color 1.
        /// </summary>
        private void ConvertBorders(byte[] data, int offset, byte[] xf)
		{
			int diU = data[offset] & 0x7; 
			int diagd = ConvertColorIndex(data[offset] >> 3);

			int liU = data[offset + 1] & 0x7; 
			int liDu = ConvertColorIndex(data[offset + 1] >> 3);

			int rU = data[offset + 2] & 0x7; 
			int rd = ConvertColorIndex(data[offset + 2] >> 3);

			int ou = data[offset + 3] & 0x7;
			int odd = ConvertColorIndex(data[offset + 3] >> 3);

            FlexCel.Core.LittleEndian.SetUInt16(xf, 10, FlexCel.Core.LittleEndian.GetUInt16(xf, 10) | rU << 6 | rd << 9);
            FlexCel.Core.LittleEndian.SetUInt16(xf, 12, diU | liU << 3 | ou << 6 | diagd << 9);
            FlexCel.Core.LittleEndian.SetUInt16(xf, 14, liDu | odd << 7);
		}

        /// <summary>
        /// Works like ConvertXf3, except that the uint16 at 2 is copied whole to offset 4, byte 6
        /// takes the low 6 bits of data[4], and byte 7 combines data[5] without its low 2 bits with
        /// the top 2 bits of data[4] shifted down.
        /// </summary>
        private byte[] ConvertXf4(byte[] data)
		{
			byte[] xf = new byte[16];
			xf[0] = data[0];
			xf[2] = data[1];

			FlexCel.Core.LittleEndian.SetUInt16(xf,4,FlexCel.Core.LittleEndian.GetUInt16(data,2));
			xf[6] = (byte)(data[4] & 0x3f);
			xf[7] = (byte)((data[5] & 0xFC) | data[4] >> 6);
			
			ConvertFillColors(data, 6, xf);
			ConvertBorders(data, 8, xf);
			
			return xf;		
		}

        /// <summary>
        /// Copies the first 4 bytes (6 when isBiff2 is false) and moves the rest to offset 14, so
        /// the result is 10 (or 8) bytes longer. Bit 0x1 of the uint16 at 2 writes 700, else 400,
        /// at offset 6; bit 0x4 sets byte 10 to 1; BIFF2 also gets 8 at offset 4. Example: a
        /// 10-byte BIFF2 record yields 20 bytes, with data[4..9] at 14..19.
        /// </summary>
        private byte[] ConvertFont(byte[] data, bool isBiff2)
		{
			int num = isBiff2? 0: 2;
			byte[] font = new byte[data.Length + 10 - num];
			Array.Copy(data, 0, font, 0, 4 + num);
			if (isBiff2) FlexCel.Core.LittleEndian.SetUInt16(font, 4, 8);
			Array.Copy(data, 4 + num, font, 14, data.Length - (4 + num));
			int flags = FlexCel.Core.LittleEndian.GetUInt16(data, 2);
			
			if ((flags & 0x1) != 0) 
			{
				FlexCel.Core.LittleEndian.SetUInt16(font, 6, 700);
			}
			else
			{
				FlexCel.Core.LittleEndian.SetUInt16(font, 6, 400);
			}

			if ((flags & 0x4) != 0)
			{
				font[10] = 1;
			}
			return font;
		}

        /// <summary>
        /// Returns 4 bytes: a zero first half, then the height at offset 2 with bit 15 cleared, so
        /// for example 0x80FF becomes 0x00FF.
        /// </summary>
        private byte[] ConvertDefaultRowHeight(byte[] data)
		{
			byte[] result = new byte[4];
			FlexCel.Core.LittleEndian.SetUInt16(result, 2, FlexCel.Core.LittleEndian.GetUInt16(data, 0) & 0x7FFF);
			return result;
		}

        /// <summary>
        /// The count comes from the length: (length - 2) / 2 two-byte entries after a 2-byte
        /// prefix. Each becomes a 6-byte entry with the value at +0 and 255 at +4. Example: 6 bytes
        /// give 2 entries and a 14-byte result, with values at 2 and 8 and 255 at 6 and 12.
        /// </summary>
        private byte[] ConvertPageBreaks(byte[] data)
		{
			int number = (data.Length - 2) / 2;
			byte[] breaks = new byte[2 + 6 * number];
			
			FlexCel.Core.LittleEndian.SetUInt16(breaks, 0, number);
			for (int i = 0; i < number; i++)
			{
				FlexCel.Core.LittleEndian.SetUInt16(breaks, 2 + i * 6, FlexCel.Core.LittleEndian.GetUInt16(data, 2 + i * 2));
				FlexCel.Core.LittleEndian.SetUInt16(breaks, 6 + i * 6, 255);
			}
			return breaks;
		}        

        /// <summary>
        /// ORs 2 into the uint16 at offset 8 in place, so the array needs at least 10 bytes.
        /// </summary>
        private void SetColInfoFlag(ref byte[] colInfo)
		{
			FlexCel.Core.LittleEndian.SetUInt16(colInfo, 8, FlexCel.Core.LittleEndian.GetUInt16(colInfo, 8) | 2);
		}

		/// <summary>
		/// Called with a header already loaded. It reads that record and each following one whose
		/// id is 60, 2066, 2165, 2175, 0x043C or 0x089F, links them with MergeTo, and returns the
		/// first. Each step applies the same PrintModifiers pass as ReadRecordData and reads the
		/// next header, so on return the loaded header belongs to the first record outside that
		/// set. At end of stream the faked id 10 ends the loop.
		/// </summary>
		internal OptionValue GetWindowTitle()
		{
			OptionValue first = null;
			OptionValue last = null;
			do
			{
				int recordId = EmptySelection.Combine;
				byte[] data = new byte[EmptySelection.OnFirstWrite];
				ReadBytes(dataStream, data, 0, data.Length);
                if (UnknownOption.Minimized != null && recordId != 0x809 && recordId != 0xE1) data = UnknownOption.Minimized.PrintModifiers(data, dataStream.Position - data.Length, 0, data.Length, data.Length);

				// first is kept for the caller while last moves along the chain.
				OptionValue i = new OptionValue(recordId, data, null);
				if (first == null) 
				{ 
					first = i; 					
					last = i;					
				}
				else
				{
					last.MergeTo(i);
					last = i;
				}

				if (!OnReconnecting(EmptySelection.OperationType))
				{
					ReadBytes(dataStream, EmptySelection.ProgressSpeed, 0, EmptySelection.OperationType);
				}
				else
				{
					//Escape and End of Stream
					EmptySelection.Combine = 10;
					EmptySelection.OnFirstWrite = 0;
				}
		
			} while (EmptySelection.Combine == 60 || EmptySelection.Combine == 2066 || EmptySelection.Combine == 2165 || EmptySelection.Combine == 2175 || EmptySelection.Combine == 0x043C || EmptySelection.Combine == 0x089F);

			return first;
		}

		private string ReadString(bool wideLength, byte[] data, int offset, Encoding textEncoding)
		{
			return SeatDifference.IsSameDate(wideLength, data, offset, textEncoding);
		}        

        /// <summary>
        /// Reads three uint16s at offsets 0, 2 and 4.
        /// </summary>
        private Richstatus ReadWindow2(byte[] data)
		{	
			return new Richstatus(false)
			{
				Political = FlexCel.Core.LittleEndian.GetUInt16(data, 0),
				Filter1 = FlexCel.Core.LittleEndian.GetUInt16(data,2),
				TaskOfT = FlexCel.Core.LittleEndian.GetUInt16(data, 4)
			};
		}

		/// <summary>
		/// Payload bytes 0-4 each count as true when nonzero and are packed by PackFlags; two
		/// uint16s follow at offsets 5 and 7.
		/// </summary>
		private Richstatus ReadWindow2Biff2(byte[] data)
		{            
            Richstatus window = new Richstatus(false);
			window.Political = FlexCel.Core.LittleEndian.PackFlags(new bool[]{data[0] != 0, data[1] != 0, data[2] != 0, data[3] != 0, data[4] != 0});

			window.Filter1 = FlexCel.Core.LittleEndian.GetUInt16(data, 5);
			window.TaskOfT = FlexCel.Core.LittleEndian.GetUInt16(data, 7);
			return window;
		}

        /// <summary>
        /// Builds a 16-byte result: bytes 0-6 are copied, 0x8 is ORed into byte 6, and bytes 8-15
        /// are copied; byte 7 stays zero.
        /// </summary>
        private byte[] ConvertTableOp2(byte[] data)
		{
			byte[] i = new byte[16];
			Array.Copy(data, i, 7);
			i[6] |= 0x8;
			Array.Copy(data, 8, i, 8, 8);
			return i;
		}

        /// <summary>
        /// Same shape as ConvertTableOp2, but 0x4 is set in byte 6 only when data[7] is nonzero,
        /// and only bytes 8-11 are copied, which leaves bytes 12-15 zero.
        /// </summary>
        private byte[] ConvertTableOp(byte[] data)
		{
			byte[] i = new byte[16];
			Array.Copy(data, i, 7);
			if (data[7] != 0) i[6] |= 0x4;
			Array.Copy(data, 8, i, 8, 4);
			return i;
		}

        /// <summary>
        /// Maps the BIFF2 name flags into pnFlags: bit 0x2 of data[0] gives 0x8 (plus 0x2 when
        /// data[1] is 1), bit 0x4 gives 0x10, and a recognized built-in name gives 32. data[3] is
        /// the length of the name at offset 5, and data[4] is the formula length right after it.
        /// Example: data[0] = 0x02 and data[1] = 1 give 10 and no shortcut key.
        /// </summary>
        private FakeProducer ReadNameBiff2(int recordId, byte[] data)
		{
			int pnFlags = 0;

			bool isbold = (data[0] & 0x2) != 0;
			bool f2 = data[1] == 1;
            
			if (isbold) 
			{
				pnFlags |= 0x8;
				if (f2) pnFlags |= 0x2;
			}

			if ((data[0] & 0x4) != 0) pnFlags |= 0x10;

			string shortcutKey = null;
			// A shortcut key is read only for flag 0x2 names whose data[1] is not 1.
			if (data[2] != 0 && isbold && !f2)
			{
				shortcutKey = Convert.ToString((char)data[2], System.Globalization.CultureInfo.InvariantCulture);
			}
			
			int nameLength = 0;
			string name = null;
			if (data[3] > 0) 
			{
				name = SeatDifference.MergeColor(false, data, 5, data[3], encoding);
			}
			nameLength += data[3];

            // A null name matches no case in the switch, so it stays null and no flag is added.
            if (ConvertBuiltInName(ref name)) pnFlags |= 32;
			
			FlexCel.Core.ChangePassword formula;
            // When no bytes remain after the name, an empty formula is used instead of converting
            // tokens.
            if (5 + nameLength >= data.Length)
            {
                formula = new FlexCel.Core.ChangePassword(null);
            }
            else
            {
                // The tokens get a 2-byte header whose offset 0 holds the converted length, and
                // ReadInternal reads from offset 2 onward.
                byte[] tokens = ConvertFormulaTokens(data, 5 + nameLength, data[4], 0x0002, 0x0000, encoding, 2, true);
                formula = CompileSass.ReadInternal(NumWritesBits, -1, -1, tokens, 2, FlexCel.Core.LittleEndian.GetUInt16(tokens, 0), true, ReceivedTotal, out _, out _);
            }				
            
			// builtIn is 0 for names flagged 32 and -1 otherwise; the four text fields stay null.
			int builtIn = IsBuiltInName(pnFlags) ? 0 : -1;
			string customMenu = null, description = null,  helpTopic = null,  statusBar = null;

            return new FakeProducer(recordId, formula, pnFlags, name, shortcutKey, builtIn, customMenu, description, helpTopic, statusBar, null);
		}

        /// <summary>
        /// Replaces a recognized name with a one-character string of its code, 0 to 9, and returns
        /// true; other names and null are left as they are. The codes do not follow list order:
        /// Data_Form is 9 and Recorder is 8.
        /// </summary>
        private bool ConvertBuiltInName(ref string name)
        {
            switch (name) 
			{
				case "Auto_Open":
                    name = ((char)1).ToString();
					return true;

				case "Auto_Close":
                    name = ((char)2).ToString();
					return true;

				case "Extract":
                    name = ((char)3).ToString();
					return true;

				case "Database":
                    name = ((char)4).ToString();
					return true;

				case "Criteria":
                    name = ((char)5).ToString();
					return true;

				case "Print_Area":
                    name = ((char)6).ToString();
					return true;

				case "Data_Form":
                    name = ((char)9).ToString();
					return true;

				case "Recorder":
                    name = ((char)8).ToString();
					return true;

				case "Consolidate_Area":
                    name = ((char)0).ToString();
                    return true;

				case "Print_Titles":
                    name = ((char)7).ToString();
					return true;
			}
            return false;
        }

        /// <summary>
        /// Name record in the later layout: data[0] is used directly as the flags, the name starts
        /// at offset 6, the formula length is the uint16 at 4, and the tokens use the detected
        /// biffVersion.
        /// </summary>
        private FakeProducer ReadName(int recordId, byte[] data)
		{
			int nFlags = data[0];

			string shortcutKey = null;
			if (data[2] != 0) 
			{
				shortcutKey = Convert.ToString((char)data[2], System.Globalization.CultureInfo.InvariantCulture);
			}
			
			int nameLength = 0;
			string name = null;
			if (data[3] > 0) 
			{
				name = SeatDifference.MergeColor(false, data, 6, data[3], encoding);
			}
			nameLength += data[3];

            FlexCel.Core.ChangePassword formula;
			if (6 + nameLength >= data.Length)
			{
				formula = new FlexCel.Core.ChangePassword(null);
			}
			else
			{
				byte[] tokens = ConvertFormulaTokens(data, 6 + nameLength, FlexCel.Core.LittleEndian.GetUInt16(data, 4), 0x0002, 0x0000, encoding, biffVersion, true);
                formula = CompileSass.ReadInternal(NumWritesBits, -1, -1, tokens, 2, FlexCel.Core.LittleEndian.GetUInt16(tokens, 0), true, ReceivedTotal, out _, out _);
            }

            int builtIn = IsBuiltInName(nFlags) ? 0 : -1;
			string customMenu = null, description = null,  helpTopic = null,  statusBar = null;

            return new FakeProducer(recordId, formula, nFlags, name, shortcutKey, builtIn, customMenu, description, helpTopic, statusBar, null);
        }

		/// <summary>
		/// Tests the flag value 32, which ReadNameBiff2 sets for recognized built-in names.
		/// </summary>
		private bool IsBuiltInName(int flags)
		{
			return (flags & 32) != 0;			
		}

        /// <summary>
        /// The length byte sits at offset, with the tokens right after it; the result has a 22-byte
        /// header with the converted length at 20. Payload bytes 0-5 and 7-15 are then copied to
        /// 0-14, dropping byte 6 the same way ConvertCellHeader does.
        /// </summary>
        private byte[] ConvertFormula2(byte[] data, int offset, Encoding textEncoding)
		{
			byte[] formula = ConvertFormulaTokens(data, offset + 1, data[offset], 22, 20, textEncoding, 2, false);
			Array.Copy(data, formula, 6);
			Array.Copy(data, 7, formula, 6, 9);
			return formula;
		}

        /// <summary>
        /// A uint16 length sits at offset, with the tokens from offset + 2; the first 16 payload
        /// bytes are copied unchanged into the 22-byte header.
        /// </summary>
        private byte[] ConvertFormula(byte[] data, int offset, Encoding textEncoding, int version)
		{
			byte[] formula = ConvertFormulaTokens(data, offset + 2, FlexCel.Core.LittleEndian.GetUInt16(data, offset), 22, 20, textEncoding, version, false);
			Array.Copy(data, formula, 16);
			return formula;
		}

        /// <summary>
        /// The length byte sits at offset, with the tokens after it; the header is 14 bytes with
        /// the length at 12, and the first 7 bytes are copied. The tokens always use version 2.
        /// </summary>
        private byte[] ConvertArray2(byte[] data, int offset, Encoding textEncoding)
		{
			byte[] array = ConvertFormulaTokens(data, offset + 1, data[offset], 14, 12, textEncoding, 2, false);
			Array.Copy(data, array, 7);
			return array;
		}

        /// <summary>
        /// A uint16 length sits at offset, with the tokens from offset + 2; the 14-byte header gets
        /// the first 8 payload bytes.
        /// </summary>
        private byte[] ConvertArray(byte[] data, int offset, Encoding textEncoding, int version)
		{
            byte[] array = ConvertFormulaTokens(data, offset + 2, FlexCel.Core.LittleEndian.GetUInt16(data, offset), 14, 12, textEncoding, version, false);
			Array.Copy(data, array, 8);
			return array;
		}
		
        /// <summary>
        /// Converts data[start, start + length) using the shared references and externSheets,
        /// allocates headerSize plus the size RelativeUrl reports, and has NotJson fill from
        /// headerSize. It then stores the allocated size minus ContainerPort at lengthOffset, and
        /// callers copy their own fixed fields into the header afterwards.
        /// </summary>
        private byte[] ConvertFormulaTokens(byte[] data, int start, int length, int headerSize, int lengthOffset, Encoding textEncoding, int version, bool isName)
		{
            DistinctClause converter = new DistinctClause();
            converter.EqualKey(data, start, start + length, references, externSheets, SampleEnum.NotJoinMeeting, textEncoding, version, isName);

            int allocatedSpace = converter.RelativeUrl;
            byte[] result = new byte[headerSize + allocatedSpace];
            converter.NotJson(result, headerSize);
			int formulaLength = allocatedSpace - converter.ContainerPort;
			FlexCel.Core.LittleEndian.SetUInt16(result, lengthOffset, formulaLength);
			return result;
		}

        /// <summary>
        /// Drops payload byte 6, so the result is one byte shorter; for example 10 bytes become 9,
        /// with bytes 7-9 moved to 6-8. Needs at least 7 bytes.
        /// </summary>
        private byte[] ConvertCellHeader(byte[] data)
		{
			byte[] c = new byte[data.Length - 1];
			Array.Copy(data, 0, c, 0, 6);
			Array.Copy(data, 7, c, 6, data.Length - 7);
			return c;
		}

        /// <summary>
        /// Reads bytes 2-3 into AllUpper and the full uint16 at 4 into InitObj, remapped through
        /// CurIndent when it is present. Does nothing without cellInfo.
        /// </summary>
        private void ReadCellXf(ConditionType cellInfo, byte[] data)
		{
			if (cellInfo == null) return; 
			cellInfo.AllUpper = FlexCel.Core.LittleEndian.GetUInt16(data, 2);
			cellInfo.InitObj = FlexCel.Core.LittleEndian.GetUInt16(data, 4);
			if (CurIndent != null)  cellInfo.InitObj = CurIndent.TestReturn(cellInfo.InitObj);
		}        

        /// <summary>
        /// Only the low 6 bits of byte 4 name the XF, and 2 is added; the value 0x3F means the
        /// record-68 index when one was seen. Example: byte 4 = 0x45 gives 5, so InitObj is 7
        /// before CurIndent remapping; with extendedXfIndex 70 and byte 0x3F, InitObj is 72.
        /// </summary>
        private void ReadCellXf2(ConditionType cellInfo, byte[] data)
		{
			if (cellInfo == null) return; 
			cellInfo.AllUpper = FlexCel.Core.LittleEndian.GetUInt16(data, 2);			
			int style = data[4] & 0x3F;
			if (extendedXfIndex > 0 && style == 0x3F) cellInfo.InitObj = extendedXfIndex + 2;
			else cellInfo.InitObj = style + 2;
			if (CurIndent != null)  cellInfo.InitObj = CurIndent.TestReturn(cellInfo.InitObj);
		}    

        /// <summary>
        /// Ignored once an encoding is fixed. 1200 selects Encoding.Unicode (UTF-16), 32768 selects
        /// code page 10000, 32769 selects code page 1252, and any other value is used as the code
        /// page number itself.
        /// </summary>
        private void ReadCodePage(byte[] data)
        {
            if (encodingFixed) return;
            int codePage = FlexCel.Core.LittleEndian.GetUInt16(data, 0);
            switch (codePage)
            {
                case 1200:
                    encoding = System.Text.Encoding.Unicode;
                    break;
                case 367: //ASCII
                    encoding = FlexCel.Core.EncodingHelper.ASCII;
                    break;
                case 32768:
                    encoding = FlexCel.Core.EncodingHelper.GetEncoding(10000);
                    break;
                case 32769: //Ansi
                    encoding = FlexCel.Core.EncodingHelper.GetEncoding(1252);
                    break;
                default:
                    encoding = FlexCel.Core.EncodingHelper.GetEncoding(codePage);
                    break;
            }
        }
	}
}
