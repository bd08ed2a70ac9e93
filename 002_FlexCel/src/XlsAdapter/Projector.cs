/*
 * Turns the records of a legacy spreadsheet stream into the record objects that KeyFilter
 * collects, rewriting old byte layouts (XF, FONT, ROW, WINDOW1, SETUP, page breaks, column widths,
 * formula tokens) into newer ones on the way. FindFnFor reads and checks the leading BOF record
 * and keeps it in cLastHeader. WriteLog then primes the shared header buffer in IMUsed, ConnectTo
 * consumes that first record, and each later CreateOne call reads and dispatches one record.
 * ReadRecord always reads the next record's header ahead, so it can chain trailing continuation
 * records through AddOptional and hand back a synthetic 0x0A record with no data once the stream
 * is exhausted. Several fields carry state from one record to the next: cLastFont for FONTCOLOR,
 * LastPictureObj for IMDATA, cLastIxfe for BIFF2 cell XFs, cAccumulatedRecords for the split first
 * XF, and CommentList, which CsvNonAgnostic drains into xlsFile.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Reads BIFF2, BIFF3 and BIFF4 streams and converts their records to the format used by the rest of the reader.
    /// </summary>
    internal class Projector: ExceptionData
    {
		#region Private variables
		/// <summary>
		/// Source stream. Every byte is read through ReadBytes so that FilePos stays in step with
		/// what has been consumed.
		/// </summary>
		Stream XlsStream;
		/// <summary>
		/// Walked by SkipName and passed with BIFF8Indexes to Model10.DispatchCommit each time
		/// formula tokens are converted.
		/// </summary>
		ChannelCurve BIFF5Indexes;
		/// <summary>
		/// Gets one entry per EXTERNSHEET record, in the order those records appear, through
		/// AddExternSheet; ConvertTokens hands it to the token converter.
		/// </summary>
		ZoomTool BIFF8Indexes;
		/// <summary>
		/// OBJ record whose object type is Picture. It is kept only until the next record:
		/// ReadRecord clears it for any record other than IMDATA (0x7F).
		/// </summary>
		BindableBase LastPictureObj;
		/// <summary>
		/// Code page used for every string and token conversion. It is set in the constructor, can
		/// be replaced by a CODEPAGE record, and is set to null by ConnectTo in one case.
		/// </summary>
		System.Text.Encoding encoding;
		/// <summary>
		/// Count of bytes consumed, starting at the stream position seen in the constructor.
		/// ReservedSeats and MakeReference test it against XlsStreamLength instead of asking the
		/// stream.
		/// </summary>
		long FilePos;
        private readonly long XlsStreamLength;
        /// <summary>
        /// True when the caller passed an encoding. SetCodePage and ConnectTo then leave encoding
        /// as it is.
        /// </summary>
        private readonly bool doNotSwitchIfEncodingIsSet;
        /// <summary>
        /// NOTE records in read order. They become comments only when CsvNonAgnostic runs.
        /// </summary>
        private readonly List<AllUsersReader> CommentList = new List<AllUsersReader>();
        /// <summary>
        /// Font built from the most recent BIFF2 FONT record, so that a FONTCOLOR record right
        /// after it can set its colour. ReadRecord clears it for any record except 0x45 and 0x32.
        /// </summary>
        private LeafReal64 cLastFont;
        /// <summary>
        /// Running index given to each FORMAT or FORMAT2 record. The first one gets 0.
        /// </summary>
        private int cNumFmt;
        /// <summary>
        /// XF index from the latest IXFE record. SetCellXfBiff2 uses it when a cell's 6-bit XF
        /// field is 63.
        /// </summary>
        private int cLastIxfe;
        /// <summary>
        /// Version found by FindFnFor: 2, 3 or 4 from the BOF id, or the BOF version field when the
        /// id's high byte is 0x08. A value of 0 means FindFnFor has not set it.
        /// </summary>
        private int cBiffVersion;
        /// <summary>
        /// XF records built from the first BIFF2 XF and held back. The next CreateOne call emits
        /// them before it reads another record.
        /// </summary>
        private FlexCel.Core.CorSymAddrKind[] cAccumulatedRecords;
        private ExcelFile xlsFile;
        /// <summary>
        /// BOF record read by FindFnFor, header included. It is replayed by WriteLog and ReadRecord
        /// so the stream does not have to be read again, and ReadRecord sets it to null once it has
        /// used it.
        /// </summary>
        private byte[] cLastHeader;
        private LocatedToken xfLocator;
        private CharacterClass xfCharClass;
        #endregion

        /// <summary>
        /// Creates a new parser.
        /// </summary>
		internal Projector(Stream aXlsStream, MasterInfo aAfterEffects, LeafLong aChunk, ExcelFile aXlsFile, LocatedToken aXfLocator, 
            CharacterClass aXfCharClass, FakeChrome aSubRequest, XshdReference aSignInfo, FoeList aRunData, 
            System.Text.Encoding aEncoding, PartitionKind aOffsetTable): base(aChunk, aXlsFile, aSubRequest, aXlsFile.XlsBiffVersion, aAfterEffects, aSignInfo, aRunData, aXlsFile.HasVariables, aOffsetTable)
		{
			XlsStream = aXlsStream;
			xlsFile=aXlsFile;
            xfLocator = aXfLocator;
            xfCharClass = aXfCharClass;
            // Length is read once here. Every end-of-data check compares FilePos with this cached
            // value.
            XlsStreamLength = XlsStream.Length;
            FilePos = XlsStream.Position;

            // An explicit encoding takes priority: setting doNotSwitchIfEncodingIsSet makes
            // CODEPAGE records and the 1536 check in ConnectTo leave it untouched.
            if (aEncoding != null)
            {
                doNotSwitchIfEncodingIsSet = true;
                encoding = aEncoding;
            }
            else
            {
                // With no encoding given, strings are decoded with code page 1252 until a CODEPAGE
                // record changes it.
                encoding = BsonConstants.IndentLines(1252);
            }

            BIFF8Indexes = new ZoomTool();
            BIFF5Indexes = new ChannelCurve();
            // Stays 0 until FindFnFor runs, so the BIFF3 array conversion gets 0 if FindFnFor was
            // never called.
            cBiffVersion = 0;
		}

        /// <summary>
        /// Prepares the name properties through AcceptsAny and TextBoxLoaded, then calls TestNor on
        /// each BIFF5Indexes entry, in index order, with the properties' ToolbarIcon and AsBsonNull
        /// values.
        /// </summary>
        internal override void SkipName(PartitionKind aNameProps)
		{
            aNameProps.AcceptsAny();
            aNameProps.TextBoxLoaded();

            for (int i = 0; i < BIFF5Indexes.Count; i++) 
			{
                FlexCel.Core.SaveCommand rec = BIFF5Indexes[i];
                rec.TestNor(aNameProps.ToolbarIcon, aNameProps.AsBsonNull);
			}      
		}

        /// <summary>
        /// This reader has no path for this call, so it reports XlsErr.ErrInternal through
        /// TiltBehavior.RemapMany.
        /// </summary>
        internal override void EscapesQuotes(int aTokenPos, PartitionKind FailOnIntputAsJson)
		{
            TiltBehavior.RemapMany(XlsErr.ErrInternal);
		}

        internal override bool ReservedSeats
		{
			get
			{
				// Compares the consumed-byte count with the cached length, so it is true once
				// every byte has passed through ReadBytes.
				return FilePos >= XlsStreamLength;
			}
		}

		#region Read Data
        /// <summary>
        /// True when reading WriteCount more bytes would go beyond the end. Example: FilePos 100,
        /// length 103 and WriteCount 4 give 104 &gt; 103, so the result is true.
        /// </summary>
        internal bool MakeReference(int WriteCount)
		{
			return FilePos + WriteCount > XlsStreamLength;
		}

        public override TXlsxPieChartBase GotDefault
        {
            get { return TXlsxPieChartBase.RetReg; }
        }

        /// <summary>
        /// Delegates the read to TextArea.CompareAge and then advances FilePos by the requested
        /// count, whatever the stream reports.
        /// </summary>
        private void ReadBytes(Stream aStream, byte[] aArray, int aOffset, int aCount)
		{
            TextArea.CompareAge(aStream, aArray, aOffset, aCount);
			FilePos += aCount;
		}

        /// <summary>
        /// Checks whether the stream starts with a BOF record this reader accepts. It needs at
        /// least 8 bytes left, a payload length of 4 or 6, a low id byte of 0x09, a known high id
        /// byte and 0x10 in the field at offset 6. Bytes read before a false return stay consumed.
        /// </summary>
        internal bool FindFnFor()
        {
            // Sized for the 4-byte header plus a 4-byte payload. It is enlarged below when the
            // payload is 6 bytes.
            cLastHeader = new byte[8];
            if (XlsStream.Length - XlsStream.Position < 8) return false;
            ReadBytes(XlsStream, cLastHeader, 0, 4);
            // Payload length from the record header that follows the 2-byte id.
            int size = FooViewModel.GetTranslation(cLastHeader, 2);
            if (size != 4 && size != 6) return false;

            // A 6-byte payload needs 10 bytes in total. Example: header 09 04 06 00 gives size 6,
            // so the array grows to 10 and the payload goes to offsets 4 to 9.
            if (size > 4) Array.Resize(ref cLastHeader, size + 4);
            ReadBytes(XlsStream, cLastHeader, 4, size);
            if (cLastHeader[0] != 0x09) return false;
            // High id byte 0x00, 0x02 or 0x04 selects version 2, 3 or 4. With 0x08 cBiffVersion
            // stays 0 and is taken from the version field read next.
            switch (cLastHeader[1])
            {
                case 0x00:
                    cBiffVersion = 2;
                    break;
                case 0x02:
                    cBiffVersion = 3;
                    break;
                case 0x04:
                    cBiffVersion = 4;
                    break;
                case 0x08:
                    break;
                default:
                    return false;
            }
            // Read for every accepted id, but used only when the high byte was 0x08.
            int dt = FooViewModel.GetTranslation(cLastHeader, 4);
            if (cBiffVersion < 2) cBiffVersion = dt;
            int bof = FooViewModel.GetTranslation(cLastHeader, 6);
            if (bof != 0x10) return false;
            return true;
        }

        /// <summary>
        /// Fills the shared header buffer IMUsed.SimpleVersion before the first ReadRecord call. A
        /// BOF kept by FindFnFor is replayed with id 0x0809 and its own length field, so ConnectTo
        /// sees 0x0809 whatever the original id was. Without one, the first 4 header bytes come
        /// from the stream.
        /// </summary>
        internal override void WriteLog()
        {
            if (cLastHeader != null)
            {
                FooViewModel.ReadJavaScript(IMUsed.SimpleVersion, 0, 0x0809);
                // Copies from offset 2 of cLastHeader, after the id, so only the bytes following
                // the id are taken from the kept BOF.
                Array.Copy(cLastHeader, 2, IMUsed.SimpleVersion, 2, IMUsed.IsCacheValid - 2);
            }
            else
            {
                ReadBytes(XlsStream, IMUsed.SimpleVersion, 0, 4);
            }
        }

        /// <summary>
        /// Runs the base processing first, then turns each queued NOTE into a cell comment on
        /// xlsFile, in the order the NOTE records were read.
        /// </summary>
        internal override void CsvNonAgnostic()
        {
            base.CsvNonAgnostic();
            foreach (AllUsersReader nc in CommentList)
            {
                TCommentProperties cp = TCommentProperties.CreateStandard(nc.RgbTable, nc.NicknameRow, xlsFile);
                // The comment box is sized from the note text with AutofitComment, starting from
                // the default anchor that CreateStandard produced.
                cp.Anchor = xlsFile.AutofitComment(nc.Fullname, 1.6, false, 1.2, 0, cp.Anchor);
                xlsFile.SetComment(nc.RgbTable, nc.NicknameRow, nc.Fullname, string.Empty, cp);
            }
            // Cleared so that a second call does not add the same comments again.
            CommentList.Clear();
        }

        internal override void GetPayload(LeafDimVar SmtpUserName, ref int FullNameCache)
        {
        }

        internal override bool SetStackTrace()
        {
            return false;
        }

        /// <summary>
        /// Also reports XlsErr.ErrInternal. The null is returned only if RemapMany returns.
        /// </summary>
        internal override JProperty InsertItemsAt()
        {
            TiltBehavior.RemapMany(XlsErr.ErrInternal);
            return null;
        }

        internal override EffectData Grouping4()
        {
            TiltBehavior.RemapMany(XlsErr.ErrInternal);
            return null;
        }

        /// <summary>
        /// Reads the first record, the BOF that WriteLog put in place, without cell metadata. It
        /// returns a GoogleConsumer only when the record id is 0x809, and null for any other id.
        /// </summary>
        internal override GoogleConsumer ConnectTo()
        {
            int biffRec;
            byte[] data;
            SQLiteCommand fullLen;
            ReadRecord(null, out biffRec, out data, out fullLen);

            GoogleConsumer ret = null;
            switch (biffRec)
            {
                case 0x809:
                    ret = GoogleConsumer.NameMatches();
                    // A version field of 1536 at offset 0 sets encoding to null, unless the caller
                    // fixed the encoding.
                    if (FooViewModel.GetTranslation(data, 0)==1536 && !doNotSwitchIfEncodingIsSet) encoding = null;
                    break;
            }

            // Every record read here is reported to KeyFilter by id, whether or not it was
            // recognised.
            KeyFilter.ReadParameters(biffRec);
            return ret;
        }

        /// <summary>
        /// Reads one record and routes it to KeyFilter by id, converting older layouts first.
        /// IsText picks between two KeyFilter targets for EOF, PALETTE, WINDOW1, PROTECT, PASSWORD
        /// and WRITEACCESS. Ids not listed are only reported through ReadParameters at the end.
        /// </summary>
        internal override void CreateOne(AutoHideBox aMetadata, bool IsText)
        {
            // Emits the two XF records held back from the first BIFF2 XF, in order, before the
            // next record is read. Each slot is cleared as it is used.
            if (cAccumulatedRecords != null)
            {
                for (int i = 0; i < cAccumulatedRecords.Length; i++)
                {
                    if (cAccumulatedRecords[i] != null)
                    {
                        FlexCel.Core.CorSymAddrKind rec = cAccumulatedRecords[i];
                        cAccumulatedRecords[i] = null;
                        KeyFilter.PrepareText(rec);
                    }
                }
            }            
            cAccumulatedRecords = null;
            int biffRec;
            byte[] data;
            SQLiteCommand fullLen;
            // aMetadata gets its first two data bytes and zeroed XF and row fields here. The cell
            // cases then fill those fields from the record.
            ReadRecord(aMetadata, out biffRec, out data, out fullLen);

            switch (biffRec)
            {
                // EOF. This id also arrives when ReadRecord finds no room for another header and
                // substitutes an empty 0x0A record.
                case 0x0A:
                {
                    CV_PUBSYMFLAGS eof = new CV_PUBSYMFLAGS(biffRec, data, fullLen);
                    if (IsText) KeyFilter.Important(eof);
                    else KeyFilter.PostParameter(eof);
                    break;
                }
                // Ignored when the caller fixed the encoding. Otherwise every string read
                // afterwards uses the new code page.
                case 0x42:      //CODEPAGE
                    SetCodePage(data);
                    break;

                case 0x60:      //TEMPLATE
                    KeyFilter.SetWindowPos();
                    break;
                    
                // For each formula record, the XF is set first, then the body is rebuilt by the
                // matching ConvertFormula method and passed to KeyFilter with ToolbarTop and
                // RowComparer.
                case 0x06:      //FORMULA
                    SetCellXfBiff2(aMetadata, data);
                    KeyFilter.AddLocalName(aMetadata, RuntimeOS.StarRegister2(ToolbarTop, ConvertFormulaBiff2(data, 16, encoding), RowComparer));
                    break;
                case 0x0206:      //FORMULA v2
                    SetCellXfBiff3(aMetadata,data);
                    KeyFilter.AddLocalName(aMetadata, RuntimeOS.StarRegister2(ToolbarTop, ConvertFormulaBiff3(data, 16, encoding, 3), RowComparer));
                    break;
                case 0x0406:        //FORMULA v4
                    SetCellXfBiff3(aMetadata, data);
                    KeyFilter.AddLocalName(aMetadata, RuntimeOS.StarRegister2(ToolbarTop, ConvertFormulaBiff3(data, 16, encoding, 4), RowComparer));
                    break;
                // Only queued here. CsvNonAgnostic creates the comments later.
                case 0x1C:      //NOTE
                    CommentList.Add(new AllUsersReader(data, encoding));
                    break;
                case 0x21:      //ARRAY
                    // Both ARRAY variants become 0x0221 records. The BIFF3 path takes its token
                    // version from cBiffVersion.
                    KeyFilter.ShowStats(ReturnSym.SetRawValue(ToolbarTop, 0x0221, ConvertArrayBiff2(data, 7, encoding), RowComparer));
                    break;
                case 0x221:     //ARRAY v2
                    KeyFilter.ShowStats(ReturnSym.SetRawValue(ToolbarTop, 0x0221, ConvertArrayBiff3(data, 8, encoding, cBiffVersion), RowComparer));
                    break;
                // Blank cells carry no value, so the shared DualConverter.HorzPadding instance is
                // passed.
                case 0x01:      //BLANK
                    SetCellXfBiff2(aMetadata, data);
                    KeyFilter.XmlAndJson(aMetadata, DualConverter.HorzPadding);
                    break;
                case 0x201:      //BLANK v2
                    SetCellXfBiff3(aMetadata, data);
                    KeyFilter.XmlAndJson(aMetadata, DualConverter.HorzPadding);
                    break;
                case 0x05:      //BOOLERR
                    SetCellXfBiff2(aMetadata,data);
                    // BIFF2 cell records go through StripBiff2Attr, which removes offset 6, so the
                    // value starts where it does in the newer layout. The v2 records are passed
                    // unchanged.
                    KeyFilter.XmlAndJson(aMetadata, new FlexCel.Core.ColType(StripBiff2Attr(data)));
                    break;
                case 0x205:     //BOOLERR v2
                    SetCellXfBiff3(aMetadata, data);
                    KeyFilter.XmlAndJson(aMetadata, new FlexCel.Core.ColType(data));
                    break;
                case 0x027E:     //RK v2 
                    SetCellXfBiff3(aMetadata, data);
                    KeyFilter.XmlAndJson(aMetadata, new TableJoin(data));
                    break;
                case 0x03:      //NUMBER
                    SetCellXfBiff2(aMetadata,data);
                    KeyFilter.XmlAndJson(aMetadata, new MefHelper(StripBiff2Attr(data)));
                    break;
                case 0x203:     //NUMBER v2
                    SetCellXfBiff3(aMetadata, data);
                    KeyFilter.XmlAndJson(aMetadata, new MefHelper(data));
                    break;
                case 0x02:      //INTEGER
                    SetCellXfBiff2(aMetadata, data);
                    // The integer at offset 7 is passed to TableJoin.CreateShape. If that returns
                    // true the value is wrapped in a TableJoin, otherwise in a MefHelper.
                    double val=FooViewModel.GetTranslation(data, 7);
                    if (TableJoin.CreateShape(val))
                        KeyFilter.XmlAndJson(aMetadata, new TableJoin(val));
                    else
                        KeyFilter.XmlAndJson(aMetadata, new MefHelper(val));
                    break;
                case 0x04:      //LABEL
                    SetCellXfBiff2(aMetadata, data);
                    // BIFF2 text is read by GetClientRule with the arguments 6 and 7. The v2
                    // record goes through Substitute14 at offset 6 with its first argument set to
                    // true.
                    KeyFilter.GetBlobRequest(aMetadata, new NetworkUser(SubBarr.GetClientRule(false, data, 6, 7, encoding)));
                    break;
                case 0x204:     //LABEL v2
                    SetCellXfBiff3(aMetadata, data);
                    KeyFilter.GetBlobRequest(aMetadata, new NetworkUser(SubBarr.Substitute14(true, data, 6, encoding)));
                    break;
                case 0x07:      //STRING
                    // The two STRING variants differ only in the cchLen flag given to Stringify.
                    KeyFilter.PutBlockAsync(aMetadata, new FilteringRule(Stringify(false, data, 0, encoding)));
                    break;
                case 0x207:     //STRING v2
                    KeyFilter.PutBlockAsync(aMetadata, new FilteringRule(Stringify(true, data, 0, encoding)));
                    break;
                case 0x44:      //IXFE
                    cLastIxfe = FooViewModel.GetTranslation(data, 0);
                    break;
                // The first BIFF2 XF (Layout == 0) becomes three XF records: a default style XF
                // emitted at once, then a default cell XF and the converted original, which are
                // held back for the next call. Layout moves on by three. Every later BIFF2 XF
                // becomes one record. This is why cell XF indices are shifted by 2 in
                // SetCellXfBiff2 and ReadColumnDefaults.
                case 0x43:      //XF
                    byte[] pos = Biff2XfToBiff8(data, false, false);
                    if (Layout == 0)
                    {
                        // Style and default flags both set: the parent field gets 0xFFF0, and the
                        // format and border bits are left clear.
                        byte[] ppos = Biff2XfToBiff8(data, true, true);
                        KeyFilter.PrepareText(new FlexCel.Core.CorSymAddrKind(0x0e0, ppos, xfLocator, xfCharClass, CustomId, encoding));
                        Layout++;

                        byte[] nswpos = Biff2XfToBiff8(data, false, true);
                        cAccumulatedRecords = new FlexCel.Core.CorSymAddrKind[2];
                        cAccumulatedRecords[0] = new FlexCel.Core.CorSymAddrKind(0xe0, nswpos, xfLocator, xfCharClass, CustomId, encoding);
                        Layout++;

                        cAccumulatedRecords[1] = new FlexCel.Core.CorSymAddrKind(0xe0, pos, xfLocator, xfCharClass, CustomId, encoding);

                        Layout++;
                    }
                    else 
                    {
                        // Every later XF is emitted at once and also passed to
                        // AccountDebited.DelayBind with LastValue.
                        KeyFilter.PrepareText(new FlexCel.Core.CorSymAddrKind(0x00e0, pos, xfLocator, xfCharClass, CustomId, encoding));
                        AccountDebited.DelayBind(pos, ref LastValue);
                        Layout++;
                    }
                    break;
                case 0x243:     //XF v3
                {
                    // BIFF3 and BIFF4 XFs are rebuilt into 16-byte records by their own converters
                    // and then handled like the 0xE0 case.
                    byte[] pp = Biff3XfToBiff8(data);
                    KeyFilter.PrepareText(new FlexCel.Core.CorSymAddrKind(0x00e0, pp, xfLocator, xfCharClass, CustomId, encoding));
                    AccountDebited.DelayBind(pp, ref LastValue);

                    Layout++;
                    break;
                }
                case 0x443:     //XF v4
                {
                    byte[] pp4 = Biff4XfToBiff8(data);
                    KeyFilter.PrepareText(new FlexCel.Core.CorSymAddrKind(0x00e0, pp4, xfLocator, xfCharClass, CustomId, encoding));
                    AccountDebited.DelayBind(pp4, ref LastValue);

                    Layout++;
                    break;
                }
                case 0x0e0:      //XF
                    KeyFilter.PrepareText(new FlexCel.Core.CorSymAddrKind(biffRec, data, xfLocator, xfCharClass, CustomId, encoding));
                    AccountDebited.DelayBind(data, ref LastValue);
                    Layout++;
                    break;
                case 0x31:      //FONT
                    // Only BIFF2 fonts are kept in cLastFont, so a FONTCOLOR record can only
                    // colour a FONT record of this version.
                    cLastFont = new LeafReal64(0x31, ConvertFont(data, true), encoding);
                    KeyFilter.SyncDown(cLastFont);
                    break;
                case 0x231:     //FONT v2
                    KeyFilter.SyncDown(new LeafReal64(0x31, ConvertFont(data, false), encoding));
                    break;
                case 0x45:      //FONTCOLOR
                    // The colour index is remapped by ConvertColorIndex (24 and 25 become 64 and
                    // 65), and the font is then released, so a second FONTCOLOR has no effect.
                    if (cLastFont != null) cLastFont.FunctionToken = TExcelColor.FindEvents(ConvertColorIndex(FooViewModel.GetTranslation(data, 0)));
                    cLastFont = null;
                    break;
                case 0x1e:      //FORMAT
                    // FORMAT2 has the same string after 2 leading bytes. Both advance cNumFmt, so
                    // format indices follow the order of the records.
                    KeyFilter.AddHeaders(new SkipAttribute(Stringify(false, data, 0, encoding), cNumFmt, xlsFile.RecoveryMode, xlsFile.ActiveFileName));
                    cNumFmt++;
                    break;
                case 0x41e:      //FORMAT2
                    KeyFilter.AddHeaders(new SkipAttribute(Stringify(false, data, 2, encoding), cNumFmt, xlsFile.RecoveryMode, xlsFile.ActiveFileName));
                    cNumFmt++;
                    break;
                case 0x92:      //PALETTE
                    if (IsText) KeyFilter.ListEvents(new FlexCel.Core.Emitter(biffRec, data, fullLen));
                    else KeyFilter.NameConflict2(new FlexCel.Core.Emitter(biffRec, data, fullLen));
                    break;
                case 659:      //STYLE
                    KeyFilter.AddHeader(new FieldsDocument(biffRec, data, CustomId, encoding));
                    break;
                case 0x08:      //ROW
                    // BIFF2 rows are widened to 16 bytes by ConvertRow. v2 rows are already in
                    // that layout.
                    KeyFilter.UnmapField(aMetadata, new FakeConsumer(ConvertRow(data), CustomId));
                    break;
                case 0x208:     //ROW v2
                    KeyFilter.UnmapField(aMetadata, new FakeConsumer(data, CustomId));
                    break;
                case 0x018:     //NAME
                    KeyFilter.TestMinKey(ReadNameBiff2(0x18, data));
                    break;
                case 0x218:     //NAME v2
                    KeyFilter.TestMinKey(ReadNameBiff3(0x18, data));
                    break;
                case 0x36:     //TABLEOP
                    // Both old TABLEOP forms are rebuilt into the 16-byte 0x0236 layout, with the
                    // flag bit set by their converters.
                    KeyFilter.AppendToStream(VaryByResource.StopWatching(0x0236, ConvertTableOp1(data)));
                    break;
                case 0x37:      //TABLEOP2
                    KeyFilter.AppendToStream(VaryByResource.StopWatching(0x0236, ConvertTableOp2(data)));
                    break;
                case 0x236:      //TABLEOP v2
                    KeyFilter.AppendToStream(VaryByResource.StopWatching(biffRec, data));
                    break;
                case 0x3c:      //Continue
                    //Continue records should be skipped by TBiffReader.
                    TiltBehavior.RemapMany(XlsErr.ErrExcelInvalid);
                    break;
                case 0x15:      //FOOTER
                    KeyFilter.TestWhereBNot(SubBarr.Substitute14(false, data, 0, encoding));
                    break;
                case 0x14:      //HEADER
                    KeyFilter.TestFetchDBRef(SubBarr.Substitute14(false, data, 0, encoding));
                    break;
                case 0x2b:      //PRINTGRIDLINES
                    KeyFilter.IoCConstruct(data);
                    break;
                case 0x26:      //LEFT MARGIN
                	KeyFilter.SetMemberValue(data);
                    break;
                case 0x27:      //RIGHT MARGIN
					KeyFilter.ParseMetadata(data);
                    break;
                case 0x28:      //TOP MARGIN
					KeyFilter.AutoRegister(data);
                    break;
                case 0x29:      //BOTTOM MARGIN
					KeyFilter.SafelyDispose(data);
                    break;
                case 0xA1:      //SETUP
                    KeyFilter.PutBuffer(new FluentAdapter(biffRec, ConvertSetup(data), fullLen));
                    break;
                case 0x2A:      //PRINTHEADERS
                    KeyFilter.GetUriString(data);
                    break;
                case 0x84:      //VCENTER
                    KeyFilter.GetQueryAsync(data);
                    break;
                case 0x83:      //HCENTER
                    KeyFilter.IntBasic(data);
                    break;
                case 0x81:      //WSBOOL
                    KeyFilter.InfoException(data);
                    break;

                case 0x59:
                case 0x5A:      //XCT, CRN - Just data, skip.
                    break;

                case 0x17:      //EXTERNSHEET
                    // Each EXTERNSHEET adds an entry to BIFF8Indexes, in order. That list is used
                    // by token conversions that run later.
                    AddExternSheet(data);
                    break;

                case 0x223:     //Extern Name says 0x23 but it is actually 0x223
                    //Biff8 doesn't have a room for extended names at the moment, so we have to skip..
                    break;

                case 0x8C:      //COUNTRY
                    KeyFilter.AtomHat2(new FlexCel.Core.SqlQueryPager(biffRec, data, fullLen));
                    break;
                case 0x3d:      //WINDOW1
                    // WINDOW1 is widened to 18 bytes before either KeyFilter target receives it.
                    if (IsText) KeyFilter.CoerceValue(new Document(biffRec, ConvertWindow1(data), fullLen));
                    else KeyFilter.BatchTaskAsync(new Document(biffRec, ConvertWindow1(data), fullLen));
                    break;
                case 0x3e:      //WINDOW2
                    // BIFF2 and v2 WINDOW2 records are parsed into a MiniLexer with their fields
                    // at different offsets.
                    KeyFilter.FormatLabel(ReadWindow2Biff2(data));
                    break;
                case 0x23E:     //WINDOW2 v2
                    KeyFilter.FormatLabel(ReadWindow2Biff3(data));
                    break;
                case 0x41:      //PANE
                    KeyFilter.ReadBString(new Logging(biffRec, data));
                    break;
                case 0x1D:		//SELECTION
                    KeyFilter.TestMapInt16(new FlexCel.Core.LightenBlendOp(biffRec, data, fullLen));
                    break;
                case 0x0A0:     //SCL
                    KeyFilter.GetCaption(new FlexCel.Core.IndexEntry(biffRec, data, fullLen));
                    break;
                case 0x80:      //GUTS
                    KeyFilter.SetPinvokeMap(new MixFunction(biffRec, data, fullLen));
                    break;
                case 0x1B:      //HPAGEBREAKS
                    KeyFilter.WriteAndRead(new Compiler(biffRec, ConvertPageBreaks(data), fullLen));
                    break;
                case 0x1A:      //VPAGEBREAKS
                    KeyFilter.PutPageImpl(new OutlineData(biffRec, ConvertPageBreaks(data), fullLen));
                    break;
                case 0x24:      //COLUMNWIDTH
                    // The old column-width record is rebuilt as a 12-byte COLINFO. It is flagged
                    // by MarkColInfo and sent under id 0x7D, like a native COLINFO.
                    byte[] colWidth=ColWidthToColInfo(data);
                    MarkColInfo(ref colWidth);
                    KeyFilter.ColumnInt(new AutoMapper(0x7D, colWidth, CustomId, fullLen));
                    break;
                case 0x20:      //COLUMNDEFAULT
                    // The first column number and the per-column XF array both come from the same
                    // record.
                    KeyFilter.GetActualType(FooViewModel.GetTranslation(data, 0), ReadColumnDefaults(data));
                    break;
                case 0x7D:     //COLINFO
                    // Native COLINFO data gets the same flag bit, changed in place.
                    MarkColInfo(ref data);
                    KeyFilter.ColumnInt(new AutoMapper(biffRec, data, CustomId, fullLen));
                    break;
                case 0x55:      //DEFCOLWIDTH
                    KeyFilter.AsRedirect(data);
                    break;
                case 0x99:      //STANDARDWIDTH
                    KeyFilter.ReallyFindType(data);
                    break;
                case 0x25:      //DEFAULTROWHEIGHT
                    // The BIFF2 default row height is converted and sent under the v2 id 0x0225.
                    KeyFilter.IncrementTest(new FlexCel.Core.ModelObject(0x0225, ConvertDefRowHeight(data), fullLen));
                    break;
                case 0x0225:    //DEFAULTROWHEIGHT v2
                    KeyFilter.IncrementTest(new FlexCel.Core.ModelObject(biffRec, data, fullLen));
                    break;
                case 0x2F:      //FILEPASS
                	// Streams with this record are rejected with ErrNotSupportedEncryption.
                	TiltBehavior.RemapMany(XlsErr.ErrNotSupportedEncryption);
                    break;
                case 0x12:      //PROTECT
                    if (IsText) KeyFilter.TestGreenInfo(new Provenance(biffRec, data, fullLen));
					else KeyFilter.SetCapacity(new Provenance(biffRec, data, fullLen));
                    break;
                case 0x19:      //WINDOWPROTECT
                    KeyFilter.CheckChecksum(new FlexCel.Core.NullableType(biffRec, data, fullLen));
                    break;
                case 0x63:      //OBJECTPROTECT
                    KeyFilter.LoadModule(new ItemDto(biffRec, data, fullLen));
                    break;
                case 0xDD:      //SCENPROTECT
                    KeyFilter.Test3438(new EventSourced(biffRec, data, fullLen));
                    break;
                case 0x13:      //PASSWORD
                    if (IsText) KeyFilter.GetNewInstance(new SudoOption(biffRec, data, fullLen));
					else KeyFilter.Protect(new SudoOption(biffRec, data, fullLen));
                    break;
                case 0x86:      //WRITEPROT
                    KeyFilter.GetPopDelta(new FlexCel.Core.WindowsNewLine(biffRec, data, fullLen));
                    break;
                case 0x5C:      //WRITEACCESS
                    {
                        // The record gets a fresh zero-filled 112-byte buffer, and only the
                        // decoded text from this record is stored on it.
                        AdoUtil wacc = new AdoUtil(biffRec, new byte[112], null);
                        wacc.IsCharSetAnsi = Stringify(false, data, 0, encoding);
                        if (IsText) KeyFilter.ArrayString(wacc);
                        else KeyFilter.ReadElements(wacc);
                        break;
                    }
                case 0x5B:      //FILESHARING
                    KeyFilter.EnumFieldProps(new FlexCel.Core.MatchData(biffRec, SubBarr.Substitute14(false, data, 4, encoding), fullLen));
                    break;
                case 0x1AF:      //PROT4REV
                    KeyFilter.WriteBody(new NestedSource(biffRec, data, fullLen));
                    break;
                case 0x1BC:      //PROT4REVPASS
                    KeyFilter.GetStreamCount(new FlexCel.Core.MakeRefExpr(biffRec, data, fullLen));
                    break;
                case 0x8D:      //HIDEOBJ
                    KeyFilter.ForProperty(data);
                    break;
                case 0x22:      //1904
                    KeyFilter.EchoValue(data);
                    break;
                case 0x40:      //BACKUP
                    KeyFilter.RelationalEnum(data);
                    break;
                case 0x1b7:      //REFRESHALL
                    KeyFilter.IsClose(data);
                    break;
                case 0x0e:      //PRECISION
                    KeyFilter.IsMacro(data);
                    break;
                case 0x0d:      //CALCMODE
                    KeyFilter.GetOSThreadId(data);
                    break;
                case 0x0c:      //CALCCOUNT
                    KeyFilter.OnSyntaxError(data);
                    break;
                case 0x0f:      //REFMODE
                    KeyFilter.AddScope(data);
                    break;
                case 0x11:      //ITERATION
                    KeyFilter.Inflate(data);
                    break;
                case 0x10:      //DELTA
                    KeyFilter.GetTagsFull(data);
                    break;
                case 0x5f:      //SAVERECALC
                    KeyFilter.HasNullCheck(data);
                    break;
                case 0x82:      //GRIDSET
                    KeyFilter.CheckSwitch(data);
                    break;
                case 0x5D:      //OBJ
                    // A Picture object is remembered so that the IMDATA record right after it can
                    // be paired with it.
                    BindableBase obj = new BindableBase(data, xlsFile, fullLen);
                    TObjectType bObj = obj.BeforeRollback();

                    if (bObj == TObjectType.Picture) LastPictureObj = obj;
                    KeyFilter.UpdateState(obj);
                    break;
                case 0x7f:      //IMDATA
                    // Pairs the image data with the remembered picture object, which may be null,
                    // and then releases the object so it is used once.
                    KeyFilter.GetCheckSum(new FlexCel.Core.MetaDataImport(data, LastPictureObj, fullLen));
                    LastPictureObj = null;
                    break;
                case 0xAB:     //GCW
					KeyFilter.NoReturnValue(data);
                    break;
            }
            // Runs for every record, including ids the switch ignores.
            KeyFilter.ReadParameters(biffRec);
        }

        /// <summary>
        /// Reads one record and reports its id without keeping its data. It always returns null.
        /// </summary>
        internal override EffectData SetupFixtures(AutoHideBox aMetadata)
        {
            int biffRec;
            byte[] data;
            SQLiteCommand fullLen;
            ReadRecord(aMetadata, out biffRec, out data, out fullLen);

            KeyFilter.ReadParameters(biffRec);
            return null;
        }

        /// <summary>
        /// Returns the record whose header is already in IMUsed (id FinallyBlock, length Conneg),
        /// then reads the next header ahead. Continuation records that follow are chained into
        /// fullLen. When no complete header is left, the next header is replaced by an empty 0x0A
        /// record.
        /// </summary>
        private void ReadRecord(AutoHideBox aCondition, out int biffRec, out byte[] data, out SQLiteCommand fullLen)
        {
            biffRec = IMUsed.FinallyBlock;
            data = new byte[IMUsed.Conneg];
            // The first record after FindFnFor is replayed from the payload stored at offset 4 of
            // cLastHeader, and the stream is not read for it.
            if (cLastHeader != null)
            {
                Array.Copy(cLastHeader, 4, data, 0, data.Length);
                cLastHeader = null;
            }
            else ReadBytes(XlsStream, data, 0, data.Length);

            fullLen = null;
            // With IgnoredObject.OwinVersion set, the data goes through its TestWhereB at the
            // record's stream offset. Records 0x0809 and 0x00E1 are left as read.
            if (IgnoredObject.OwinVersion != null && biffRec != 0x0809 && biffRec != 0x00E1)
                data = IgnoredObject.OwinVersion.TestWhereB(data, XlsStream.Position - data.Length, 0, data.Length, data.Length);

            if (aCondition!=null)
            {
                // Records of 2 bytes or fewer leave TypeIconCache at 0. The XF and row fields are
                // cleared so that non-cell records do not carry values from an earlier cell.
                if (data.Length>2)
                    aCondition.TypeIconCache = BitConverter.ToUInt16(data, 0);
                else
                    aCondition.TypeIconCache = 0;
                aCondition.FuntionalTest = 0;
                aCondition.RemovedIn3 = 0;
            }

            // Reads the next header only if it fits in the remaining bytes. Example: with 3 bytes
            // left and a 4-byte header, FinallyBlock becomes 0x0a with length 0.
            if (!MakeReference(IMUsed.IsCacheValid))
            {
                ReadBytes(XlsStream, IMUsed.SimpleVersion, 0, IMUsed.IsCacheValid);
                // A following 0x3C record starts a chain. AddOptional reads it and every directly
                // following record whose id is in its list.
                if (IMUsed.FinallyBlock == 0x3C)
                {
                    fullLen = AddOptional();
                }
            }
            else 
            {
                IMUsed.FinallyBlock = 0x0a;
                IMUsed.Conneg = 0;
            }

            // Done after the header is read and before the switch, so only a record read directly
            // after an OBJ can see LastPictureObj.
            if (biffRec != 0x7F)
                LastPictureObj = null;


            // Same rule for fonts: only 0x45 and 0x32 keep cLastFont from the record before.
            if (biffRec != 0x45 && biffRec != 0x32)
                cLastFont = null;
        }

        /// <summary>
        /// Decodes the whole record as one string and adds it to BIFF8Indexes, so its index is the
        /// number of EXTERNSHEET records read before it.
        /// </summary>
        private void AddExternSheet(byte[] aXlsFilter)
        {
            string sFilter = SubBarr.UnwrapPackage(false, aXlsFilter, 0, encoding);

            BIFF8Indexes.Add(new OwinHttpWriter(sFilter));
        }

        /// <summary>
        /// Builds one XF index per column from the range at offsets 0 and 2. Each column's XF sits
        /// in the low 6 bits of a 3-byte entry starting at offset 4. Zero stays zero; a nonzero
        /// value is shifted by 2 and remapped through CustomId when CustomId is set. Example: entry
        /// byte 0x45 gives 5, which becomes 7.
        /// </summary>
        private int[] ReadColumnDefaults(byte[] aData)
        {

            int FirstCol = FooViewModel.GetTranslation(aData, 0);
            int LastCol = FooViewModel.GetTranslation(aData, 2);

            int[] fmt = new int[LastCol - FirstCol + 1];
            for (int col = FirstCol; col < LastCol; col++)
            {
                int xf = aData[4 + (col - FirstCol) * 3] & 0x3f;
                if (xf > 0)
                {
                    xf += 2; 	//First two xf cells are always default
                    if (CustomId != null) xf = CustomId.AddNextItems(xf);
                    fmt[col - FirstCol] = xf;
                }
            }
            return fmt;
        }

        /// <summary>
        /// Remaps 24 to 64 and 25 to 65 and returns every other index unchanged. It is used for
        /// font, fill and border colours.
        /// </summary>
        private int ConvertColorIndex(int InputPos)
        {
            switch (InputPos)
            {
                case 24:
                    return 64;
                case 25:
                    return 65;
                default:
                    return InputPos;
            }
        }

        /// <summary>
        /// Rebuilds a list of 2-byte break positions into 6-byte entries: the position, a zero
        /// field, then 0xff. The count is worked out from the record length, not read from it.
        /// Example: an 8-byte record gives count 3 and a 20-byte result.
        /// </summary>
        private byte[] ConvertPageBreaks(byte[] Prec)
        {
            int count = (Prec.Length - 2) / 2;
            byte[] ret=new byte[2 + 6 * count];

            FooViewModel.ReadJavaScript(ret, 0, count);
            for (int i = 0; i < count; i++)
            {
                FooViewModel.ReadJavaScript(ret, 2 + i * 6, FooViewModel.GetTranslation(Prec, 2 + i * 2));
                FooViewModel.ReadJavaScript(ret, 6 + i * 6, 0xff);
            }
            return ret;
        }

        /// <summary>
        /// Writes the height from offset 0, with its top bit masked off, to offset 2 of a 4-byte
        /// record, leaving the first two bytes zero. Example: 0x80FF becomes 0x00FF.
        /// </summary>
        private byte[] ConvertDefRowHeight(byte[] p)
        {
            byte[] ret = new byte[4];

            FooViewModel.ReadJavaScript(ret, 2, FooViewModel.GetTranslation(p, 0) & 0x7FFF);
            return ret;
        }

        /// <summary>
        /// Places the one-byte first and last columns at offsets 0 and 2 and the width at offset 4
        /// of a zeroed 12-byte COLINFO. Options are added afterwards by MarkColInfo.
        /// </summary>
        private byte[] ColWidthToColInfo(byte[] p)
        {
            byte[] ret = new byte[12];

            ret[0] = p[0];
            ret[2] = p[1];
            FooViewModel.ReadJavaScript(ret, 4, FooViewModel.GetTranslation(p, 2));

            return ret;
        }

        /// <summary>
        /// Builds a 16-byte XF from a BIFF2 XF: font at 0, format from the low 6 bits of byte 2,
        /// locked and hidden from bits 0x40 and 0x80 of byte 2, alignment and borders from byte 3.
        /// Several bytes get fixed constants. With isDefault set, format, fill and border bits stay
        /// clear.
        /// </summary>
        private byte[] Biff2XfToBiff8(byte[] Prec, bool isStyle, bool isDefault)
        {
            byte[] ret = new byte[16];
            
            ret[0] = Prec[0];
            if (!isDefault) ret[2] = (byte)(Prec[2] & 0x3f);

            // Style XFs get 0xFFF0 as parent, on top of the flag bits combined through
            // FooViewModel.TryGetType at bit positions 0, 1 and 2.
            int parent = isStyle ? 0xFFF0 : 0;
            bool locked = (Prec[2] & 0x40) != 0;
            bool hidden = (Prec[2] & 0x80) != 0;
            FooViewModel.ReadJavaScript(ret, 4, FooViewModel.TryGetType(locked, 0) + FooViewModel.TryGetType(hidden, 1) + FooViewModel.TryGetType(isStyle, 2) + parent);
            // Keeps the low 3 bits of byte 3 and ORs in 0x20. Example: byte 3 = 0x4A gives 0x22.
            ret[6] = (byte)((Prec[3] & 0x07) | 0x20);
            ret[7] = 0xB4;
            ret[8] = 0xC0;
            ret[9] = 0x20;
            
            // Bit 0x80 of byte 3 sets offset 10 to 0x11. The border block below can then OR more
            // bits into it.
            if (!isDefault && (Prec[3] & 0x80) != 0) ret[10] = 0x11;
            else ret[10] = 0x00;

            // Border bits in byte 3: 0x08 left, 0x10 right, 0x20 top, 0x40 bottom. Example: 0x4A
            // sets left and bottom, so offset 10 gets 0x40, byte 11 becomes 0x80, byte 12 gets
            // 0x08 and byte 14 gets 0x40.
            bool borderLeft = !isDefault && (Prec[3] & 0x08) != 0;
            bool borderRight = !isDefault && (Prec[3] & 0x10) != 0;
            bool borderTop = !isDefault && (Prec[3] & 0x20) != 0;
            bool borderBottom = !isDefault && (Prec[3] & 0x40) != 0;

            if (borderBottom)
            {
                FooViewModel.ReadJavaScript(ret, 10, FooViewModel.GetTranslation(ret,10) | 0x40);
                ret[11] = 0x80;
            }

            if (borderTop)
            {
                ret[12] |= 0x01;
                ret[13] |= 0x80;
            }
            if (borderLeft)
            {
                ret[12] |= 0x08;
                ret[14] |= 0x40;
            }
            if (borderRight)
            {
                ret[12] |= 0x40;
                ret[14] |= 0x20;
            }

            return ret;
        }

        /// <summary>
        /// Builds a 16-byte XF from a BIFF3 XF. It keeps font and format bytes, merges the low 3
        /// bits of byte 2 with the top 12 bits of the value at offset 4, and rebuilds alignment
        /// from bytes 3 and 4. The area part is converted from offset 6 and the borders from offset
        /// 8.
        /// </summary>
        private byte[] Biff3XfToBiff8(byte[] p)
        {
            byte[] ret = new byte[16];

            ret[0] = p[0];
            ret[2] = p[1];
            FooViewModel.ReadJavaScript(ret, 4, p[2] & 0x07 | FooViewModel.GetTranslation(p, 4) & 0xfff0);
            ret[6] = (byte)((p[4] & 0x0f) | 0x20);
            ret[7] = (byte)(p[3] & 0xfc);
            ConvertXfArea(p, 6, ret);
            ConvertXfBorders(p, 8, ret);
            return ret;
        }

        /// <summary>
        /// Splits the 2 bytes at pos: the low 6 bits go to borderstyle, bits 6 to 10 to borders,
        /// and the top 5 bits of the second byte to patternStyle. The two indices are remapped by
        /// ConvertColorIndex, written as one value at offset 8, and borderstyle is ORed into byte
        /// 10.
        /// </summary>
        private void ConvertXfArea(byte[] p, int pos, byte[] ret)
        {
            int borderstyle = p[pos] & 0x3f;
            int borders = ConvertColorIndex((FooViewModel.GetTranslation(p, pos) >> 6) & 0x1f);
            int patternStyle = ConvertColorIndex(p[pos + 1] >> 3);

            FooViewModel.ReadJavaScript(ret, 8, borders | (patternStyle << 7));
            ret[10] |= (byte)borderstyle;
        }

        /// <summary>
        /// Each of the 4 bytes at pos has a 3-bit style in its low bits and a colour index in the
        /// top 5 bits, remapped by ConvertColorIndex. Top and bottom are ORed into offset 10 so
        /// that the area bits already there are kept. The other values fill offsets 12 and 14
        /// completely.
        /// </summary>
        private void ConvertXfBorders(byte[] p, int pos, byte[] ret)
        {
            int borderUp = p[pos] & 0x07;
            int borderDown = ConvertColorIndex(p[pos] >> 3);
            int borderLeft = p[pos + 1] & 0x07;
            int borderRight = ConvertColorIndex(p[pos + 1] >> 3);
            int borderTop = p[pos + 2] & 0x07;
            int borderBottom = ConvertColorIndex(p[pos + 2] >> 3);
            int borderFlags = p[pos + 3] & 0x07;
            int borderDiag = ConvertColorIndex(p[pos + 3] >> 3);

            FooViewModel.ReadJavaScript(ret, 10, FooViewModel.GetTranslation(ret, 10) | (borderTop << 6) | (borderBottom << 9));
            FooViewModel.ReadJavaScript(ret, 12, borderUp | (borderLeft << 3) | (borderFlags << 6) | (borderDown << 9));
            FooViewModel.ReadJavaScript(ret, 14, borderRight | (borderDiag << 7));
        }

        /// <summary>
        /// The BIFF4 variant copies the value at offset 2 straight to offset 4. It takes byte 6
        /// from the low 6 bits of byte 4, and byte 7 from byte 5's top 6 bits plus byte 4's top 2
        /// bits. Area and borders are converted as for BIFF3.
        /// </summary>
        private byte[] Biff4XfToBiff8(byte[] p)
        {
            byte[] ret = new byte[16];

            ret[0] = p[0];
            ret[2] = p[1];
            FooViewModel.ReadJavaScript(ret, 4, FooViewModel.GetTranslation(p, 2));

            ret[6] = (byte)(p[4] & 0x3F);
            ret[7] = (byte)((p[5] & 0xfc) | (p[4] >> 6));

            ConvertXfArea(p, 6, ret);
            ConvertXfBorders(p, 8, ret);
            return ret;
        }

        /// <summary>
        /// Inserts the fields the older layout lacks, so the font name starts at offset 14. BIFF2
        /// input grows by 10 bytes and gets 8 at offset 4. BIFF3/4 input keeps its 2 extra leading
        /// bytes and grows by 8. Option bit 0x01 gives weight 700, otherwise 400, and bit 0x04 sets
        /// byte 10 to 1. Example: a 10-byte BIFF2 record becomes 20 bytes.
        /// </summary>
        private byte[] ConvertFont(byte[] Prec, bool isBiff2)
        {
            int extra = isBiff2 ? 0 : 2;
            byte[] ret = new byte[Prec.Length + 10 - extra];

            Array.Copy(Prec, 0, ret, 0, 4 + extra);
            if (isBiff2) FooViewModel.ReadJavaScript(ret, 4, 8);
            Array.Copy(Prec, 4 + extra, ret, 14, Prec.Length - (4 + extra));

            int options = FooViewModel.GetTranslation(Prec, 2);
            if ((options & 0x01) != 0) FooViewModel.ReadJavaScript(ret, 6, 700);
            else FooViewModel.ReadJavaScript(ret, 6, 400);

            if ((options & 0x04) != 0) ret[10] = 1;
            return ret;
        }

        /// <summary>
        /// Keeps the first 8 bytes, takes bit 0 of byte 8 and ORs it with 0x38, then sets byte 14
        /// to 1 and writes 600 at offset 16 of an 18-byte record.
        /// </summary>
        private byte[] ConvertWindow1(byte[] p)
        {
            byte[] ret = new byte[18];

            Array.Copy(p, ret, 8);
            ret[8] = (byte)((p[8] & 0x01) | 0x38);
            ret[14] = 0x01;
            FooViewModel.ReadJavaScript(ret, 16, 600);
            return ret;
        }

        /// <summary>
        /// Copies the first 10 bytes, keeps only the low 4 bits of the option field at offset 10,
        /// and leaves the rest of the 34-byte record zero.
        /// </summary>
        private byte[] ConvertSetup(byte[] p)
        {
            byte[] ret = new byte[34];
            Array.Copy(p, ret, 10);
            FooViewModel.ReadJavaScript(ret, 10, FooViewModel.GetTranslation(p, 10) & 0x0f);
            return ret;
        }

        /// <summary>
        /// Keeps the first 8 bytes. The 12-bit value at offset 16 is copied to offset 14 only when
        /// byte 10 is 1 and the record has at least 18 bytes; otherwise that field stays zero.
        /// </summary>
        private byte[] ConvertRow(byte[] p)
        {
            byte[] ret = new byte[16];
            Array.Copy(p, 0, ret, 0, 8); 

            if (p[10] == 1 && p.Length >= 18)
                FooViewModel.ReadJavaScript(ret, 14, FooViewModel.GetTranslation(p, 16) & 0xFFF);
            return ret;
        }

        /// <summary>
        /// ORs 0x02 into the option field at offset 8 in place. Callers must pass at least 10
        /// bytes.
        /// </summary>
        private void MarkColInfo(ref byte[] FullName)
        {
            FooViewModel.ReadJavaScript(FullName, 8, FooViewModel.GetTranslation(FullName, 8) | 0x02);
        }


        /// <summary>
        /// Reads the record whose header is in IMUsed and every directly following record whose id
        /// is in the loop's list, and links them in read order with FormatDocument. Each header is
        /// read ahead the same way as in ReadRecord. It returns the head of the chain, or null if
        /// nothing was read.
        /// </summary>
        internal SQLiteCommand AddOptional()
        {
            SQLiteCommand first = null;
            SQLiteCommand last = null;
            do
            {
                int biffRec = IMUsed.FinallyBlock;
                byte[] data = new byte[IMUsed.Conneg];
                ReadBytes(XlsStream, data, 0, data.Length);

                // Continuation data goes through the same OwinVersion transform as main records,
                // with the same two ids excluded.
                if (IgnoredObject.OwinVersion != null && biffRec != 0x0809 && biffRec != 0x00E1)
                    data = IgnoredObject.OwinVersion.TestWhereB(data, XlsStream.Position - data.Length, 0, data.Length, data.Length);


                SQLiteCommand newRec = new SQLiteCommand(biffRec, data, null);
                if (first == null)
                {
                    first = newRec;
                    last = newRec;
                }
                else
                {
                    last.FormatDocument(newRec);
                    last = newRec;
                }

                // At the end of the stream the lookahead becomes an empty 0x0a record. That id is
                // not in the list, so the loop stops.
                if (!MakeReference(IMUsed.IsCacheValid))
                {
                    ReadBytes(XlsStream, IMUsed.SimpleVersion, 0, IMUsed.IsCacheValid);
                }
                else
                {
                    IMUsed.FinallyBlock = 0x0a;
                    IMUsed.Conneg = 0;
                }

            } while (IMUsed.FinallyBlock == 0x003C || IMUsed.FinallyBlock == 0x0812 || IMUsed.FinallyBlock == 0x0875 || IMUsed.FinallyBlock == 0x087F || IMUsed.FinallyBlock == 0x043C || IMUsed.FinallyBlock == 0x089F);

            return first;
        }

        /// <summary>
        /// Forwards to SubBarr.UnwrapPackage; cchLen is passed as the first flag and end as the
        /// start offset.
        /// </summary>
        private string Stringify(bool cchLen, byte[] Pre, int end, System.Text.Encoding OutLat)
        {
            return SubBarr.UnwrapPackage(cchLen, Pre, end, OutLat);
        }

        /// <summary>
        /// The v2 WINDOW2 fields are three values at offsets 0, 2 and 4.
        /// </summary>
        private MiniLexer ReadWindow2Biff3(byte[] Prec)
        {
            return new MiniLexer(false)
            {
                NotMapped2 = FooViewModel.GetTranslation(Prec, 0),
                InkOutline = FooViewModel.GetTranslation(Prec, 2),
                InEqualityRole = FooViewModel.GetTranslation(Prec, 4)
            };
        }

        /// <summary>
        /// BIFF2 keeps its first five options as separate bytes. They are packed by
        /// FooViewModel.IsValidName, and the other two values follow at offsets 5 and 7.
        /// </summary>
        private MiniLexer ReadWindow2Biff2(byte[] Prec)
        {
            return new MiniLexer(false)
            {
                NotMapped2 = FooViewModel.IsValidName(new bool[] { Prec[0] != 0, Prec[1] != 0, Prec[2] != 0, Prec[3] != 0, Prec[4] != 0 }),
                InkOutline = FooViewModel.GetTranslation(Prec, 5),
                InEqualityRole = FooViewModel.GetTranslation(Prec, 7)
            };
        }

        /// <summary>
        /// Copies 7 bytes, sets flag 0x08 in byte 6, and copies the 8 bytes at offset 8 into a
        /// 16-byte 0x0236 layout.
        /// </summary>
        private byte[] ConvertTableOp2(byte[] Prec)
        {
            byte[] ret = new byte[16];
            Array.Copy(Prec, ret, 7);
            ret[6] |= (byte)0x08;                    //Flags sameas 2
            Array.Copy(Prec, 8, ret, 8, 8);          //Sz Coords
            return ret;
        }

        /// <summary>
        /// Sets flag 0x04 only when byte 7 is nonzero, and copies just 4 bytes from offset 8,
        /// leaving the end of the 16-byte record zero.
        /// </summary>
        private byte[] ConvertTableOp1(byte[] Prec)
        {
            byte[] ret = new byte[16];
            Array.Copy(Prec, ret, 7);
            if (Prec[7] != 0)
                ret[6] |= (byte)0x04;                   //Flags sameas 1
            Array.Copy(Prec, 8, ret, 8, 4);              //Coords only.
            return ret;
        }

        
        /// <summary>
        /// Reads a BIFF2 NAME: flags in bytes 0 and 1, built-in char in byte 2, name length in byte
        /// 3, formula length in byte 4, then the name from offset 5 and its formula right after it.
        /// Known built-in names written as text become one-character codes with flag 0x20. Custom
        /// menu, help, status and comment are always null.
        /// </summary>
        private FlexCel.Core.SystemSettings ReadNameBiff2(int biffRec, byte[] Prec)
        {
            int nType = 0;

            // Macro names get 0x08, and macro functions (byte 1 == 1) also get 0x02. Bit 0x04 of
            // byte 0 adds 0x10.
            bool fMacro = (Prec[0] & 0x02) != 0;
			bool fFunction = Prec[1] == 0x01;
            if (fMacro)
            {
                nType |= 0x08;
                if (fFunction) nType |= 0x02;
            }

            if ((Prec[0] & 0x04) != 0) nType |= 0x10;

            // Byte 2 is used as a one-character built-in name only for macro names that are not
            // functions.
            string strBuiltin = null;
            if (Prec[2] != 0 && fMacro && !fFunction)
                strBuiltin = Convert.ToString((char)Prec[2], System.Globalization.CultureInfo.InvariantCulture);

            int pos = 0;
            string name = null;

            if (Prec[3] > 0)
            {
                name = SubBarr.CanPaste(false, Prec, 5, Prec[3], encoding);
            }
            pos += Prec[3];
            
            // Example: "Print_Area" becomes the single character 6, and flag 0x20 is added.
            if (ConvertBuiltInName(ref name))
                nType |= 0x0020;

            QueryMessage Xti;
            // When no bytes are left after the name, the name gets an empty QueryMessage instead
            // of a parsed formula.
            if (5 + pos >= Prec.Length)
            {
                Xti = new QueryMessage(null);
            }
            else
            {
                bool relRow; bool relCol;
                byte[] fmla = ConvertTokens(Prec, 5 + pos, Prec[4], 2, 0, encoding, 2, true);
                Xti = ImplMapTable.EnumTypeRefs(ToolbarTop, -1, -1, fmla, 2, FooViewModel.GetTranslation(fmla, 0), true, RowComparer, out relRow, out relCol);
            }

            // Names with flag 0x20 get sheetRef 0, all others -1.
            int sheetRef = IsBuiltInName(nType) ? 0 : -1;

            string customMenu =null; string helpTopic = null; string statusBar = null; string comment = null;

            return new FlexCel.Core.SystemSettings(biffRec, Xti, nType, name, strBuiltin, sheetRef, customMenu, helpTopic, statusBar, comment, null);  
        }

        /// <summary>
        /// Replaces one of ten fixed English names with its one-character code 0 to 9 and returns
        /// true. Unknown or null names are left unchanged, and the method returns false.
        /// </summary>
        private bool ConvertBuiltInName(ref string aName)
        {		
            if (aName!= null)
            {
                switch (aName)
                {
                    case "Consolidate_Area":
                        aName = '\x0'.ToString();
                        return true;
                    case "Auto_Open":
                        aName = '\x1'.ToString();
                        return true;
                    case "Auto_Close":
                        aName = '\x2'.ToString();
                        return true;
                    case "Extract":
                        aName = '\x3'.ToString();
                        return true;
                    case "Database":
                        aName = '\x4'.ToString();
                        return true;
                    case "Criteria":
                        aName = '\x5'.ToString();
                        return true;
                    case "Print_Area":
                        aName = '\x06'.ToString();
                        return true;
                    case "Print_Titles":
                        aName = '\x07'.ToString();
                        return true;
                    case "Recorder":
                        aName = '\x08'.ToString();
                        return true;
                    case "Data_Form":
                        aName = '\x09'.ToString();
                        return true;
                }
            }
            return false;
        }

		/// <summary>
		/// BIFF3/4 variant: byte 0 is used directly as the flags, the name starts at offset 6, and
		/// the formula length is the two-byte value at offset 4. Names are not matched against
		/// ConvertBuiltInName here.
		/// </summary>
		private FlexCel.Core.SystemSettings ReadNameBiff3(int biffRec, byte[] Prec)
		{
            int nType = Prec[0];

            string strBuiltin = null;
            if (Prec[2] != 0)
                strBuiltin = Convert.ToString((char)Prec[2], System.Globalization.CultureInfo.InvariantCulture);

            int pos = 0;
            string name = null;
            if (Prec[3] > 0)
            {
                name = SubBarr.CanPaste(false, Prec, 6, Prec[3], encoding);
            }
            pos += Prec[3];
            
            QueryMessage Xti;
            // Same empty-formula rule as BIFF2, with the formula starting at offset 6 plus the
            // name length.
            if (6 + pos >= Prec.Length)
            {
                Xti = new QueryMessage(null);
            }
            else
            {
                bool relRow; bool relCol;
                byte[] fmla = ConvertTokens(Prec, 6 + pos, FooViewModel.GetTranslation(Prec, 4), 2, 0, encoding, cBiffVersion, true);
                Xti = ImplMapTable.EnumTypeRefs(ToolbarTop, -1, -1, fmla, 2, FooViewModel.GetTranslation(fmla, 0), true, RowComparer, out relRow, out relCol);
            }

            int sheetRef = IsBuiltInName(nType) ? 0 : -1;         //a name defined at workbook level always has 0xFFFF sheetRef in BIFF8.


            string customMenu =null; string helpTopic =null; string statusBar = null; string comment = null;

			return new FlexCel.Core.SystemSettings(biffRec, Xti, nType, name, strBuiltin, sheetRef, customMenu, helpTopic, statusBar, comment, null);	
		}

        /// <summary>
        /// Bit 0x20 of the name flags marks a built-in name.
        /// </summary>
        private bool IsBuiltInName(int nameOptions)
        {
            return (nameOptions & 0x20) != 0;
        }

        /// <summary>
        /// BIFF2 formula: the token length is the single byte at Fld and tokens follow it. The
        /// result has a 22-byte header with the size field at offset 20. Input bytes 0 to 5 and 7
        /// to 15 fill header bytes 0 to 14; byte 6 is dropped, as StripBiff2Attr does for cells.
        /// </summary>
        private byte[] ConvertFormulaBiff2(byte[] Prec, int Fld, System.Text.Encoding CodePage3)
        {
            byte[] ret = ConvertTokens(Prec, Fld + 1, Prec[Fld], 22, 20, CodePage3, 2, false);
            Array.Copy(Prec, ret, 6);
            Array.Copy(Prec, 7, ret, 6, 9);
            return ret;
        }

        /// <summary>
        /// BIFF3/4 formula: a two-byte token length at Fld, tokens from Fld + 2, and the first 16
        /// input bytes copied as the header.
        /// </summary>
        private byte[] ConvertFormulaBiff3(byte[] Prec, int Fld, System.Text.Encoding CodePage3, int biffVersion)
        {
            byte[] ret = ConvertTokens(Prec, Fld + 2, FooViewModel.GetTranslation(Prec, Fld), 22, 20, CodePage3, biffVersion, false);
            Array.Copy(Prec, ret, 16);
            return ret;
        }


        /// <summary>
        /// Array formulas use a 14-byte header with the size field at offset 12. BIFF2 has a
        /// one-byte length at offset 7 and keeps 7 header bytes.
        /// </summary>
        private byte[] ConvertArrayBiff2(byte[] Prec, int Fld, System.Text.Encoding CodePage3)
        {
            byte[] ret = ConvertTokens(Prec, Fld + 1, Prec[Fld], 14, 12, CodePage3, 2, false);
            Array.Copy(Prec, ret, 7);
            return ret;

        }
        /// <summary>
        /// BIFF3/4 arrays have a two-byte length at Fld and keep the first 8 input bytes.
        /// </summary>
        private byte[] ConvertArrayBiff3(byte[] Prec, int Fld, System.Text.Encoding CodePage3, int biffVersion)
        {
            byte[] ret = ConvertTokens(Prec, Fld + 2, FooViewModel.GetTranslation(Prec, Fld), 14, 12, CodePage3, biffVersion, false);
            Array.Copy(Prec, ret, 8);
            return ret;
        }

        /// <summary>
        /// Parses len token bytes starting at ifmla for the given version, using both extern-sheet
        /// lists. It writes the converted tokens after headerSize zero bytes. Callers copy their
        /// own header over the start of the result.
        /// </summary>
        private byte[] ConvertTokens(byte[] p, int ifmla, int len, int headerSize, int lenOffset, System.Text.Encoding cp, int biffVersion, bool isName)
        {
            Model10 tokens = new Model10();
            tokens.DispatchCommit(p, ifmla, ifmla + len, BIFF5Indexes, BIFF8Indexes, NumberExpr.FirstChance, cp, biffVersion, isName);
            int popBytes = tokens.OrderType;
            byte[] new_p = new byte[headerSize + popBytes];
            tokens.SortChildren(new_p, headerSize);

            // The value stored at lenOffset is OrderType minus ClrType. Example: OrderType 30 and
            // ClrType 24 store 6.
            int additionalBytesInTokens = popBytes - tokens.ClrType;
            FooViewModel.ReadJavaScript(new_p, lenOffset, additionalBytesInTokens);

            return new_p;
        }

        /// <summary>
        /// Drops the byte at offset 6, keeping bytes 0 to 5 and moving the rest down by one.
        /// Example: a 15-byte record becomes 14 bytes.
        /// </summary>
        private byte[] StripBiff2Attr(byte[] p)
        {
            byte[] ret = new byte[p.Length - 1];
            Array.Copy(p, 0, ret, 0, 6);
            Array.Copy(p, 7, ret, 6, p.Length - 7);
            return ret;
        }

        /// <summary>
        /// Copies the value at offset 2 and the XF index at offset 4 into the metadata. The XF is
        /// remapped through CustomId when set. Null metadata is ignored.
        /// </summary>
        private void SetCellXfBiff3(AutoHideBox TheRow, byte[] row4)
        {
            if (TheRow == null) return;

            TheRow.FuntionalTest = FooViewModel.GetTranslation(row4, 2);
            TheRow.RemovedIn3 = FooViewModel.GetTranslation(row4, 4);
            if (CustomId != null) TheRow.RemovedIn3 = CustomId.AddNextItems(TheRow.RemovedIn3);
        }

        /// <summary>
        /// The BIFF2 XF is the low 6 bits of byte 4. It is shifted by 2 because the first BIFF2 XF
        /// was split into three. The value 63 means the last IXFE index when one above 0 was seen.
        /// Example: byte 0x3F with cLastIxfe 70 gives 72; byte 0x05 gives 7.
        /// </summary>
        private void SetCellXfBiff2(AutoHideBox TheRow, byte[] row4)
        {
            if (TheRow == null) return;

            TheRow.FuntionalTest = FooViewModel.GetTranslation(row4, 2);

            int ixfe = row4[4] & 0x3f;
            if (cLastIxfe > 0 && ixfe == 63)
                TheRow.RemovedIn3 = cLastIxfe + 2;
            else
                TheRow.RemovedIn3 = ixfe + 2;
            
            if (CustomId != null) TheRow.RemovedIn3 = CustomId.AddNextItems(TheRow.RemovedIn3);
        }

        /// <summary>
        /// Maps the code page number at offset 0 to an encoding. Ignored when the caller fixed the
        /// encoding.
        /// </summary>
        private void SetCodePage(byte[] row)
        {
             if (doNotSwitchIfEncodingIsSet) return;

            int cp = FooViewModel.GetTranslation(row, 0);
            switch (cp)
            {
                // 1200 selects UTF-16 little-endian. 367 maps to BsonConstants.AddressType, and
                // 32768 and 32769 map to 10000 and 1252. Any other number is passed to
                // BsonConstants.IndentLines unchanged.
                case 1200:
                    encoding = System.Text.Encoding.Unicode;
                    break;
                case 367:
                    encoding = BsonConstants.AddressType;
                    break;
                case 32768:
                    encoding = BsonConstants.IndentLines(10000);
                    break;
                case 32769:
                    encoding = BsonConstants.IndentLines(1252);
                    break;
                default:
                    encoding = BsonConstants.IndentLines(cp);
                    break;
            }
        }
		#endregion
    }
}
