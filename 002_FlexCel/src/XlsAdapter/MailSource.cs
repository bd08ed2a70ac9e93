/*
 * Detects and reads a worksheet stream stored as an older BIFF record layout, and hands each
 * record to the shared receiver (JobFired) rebuilt in the byte layout that receiver's other
 * callers use. Callers construct it, call SameContents to set up the text encoding and shared
 * lists, then Directives to check and cache the opening BOF. ReplyUpdated fills the header buffer,
 * and BindText, LoadVimRc1 or BeforeAfter each consume one record through RemoveNode. RemoveNode
 * reads the body, reads the next header ahead and collects any chained continuation records.
 * Several records leave state behind (encoding, pending picture, pending UintParser, deferred
 * TwoSettings, queued Joiners) that later records or SetPrinter use.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
    #region Biff8
	/// <summary>
    /// Reads and stores data from a file in an old BIFF (Excel 2 to 4) format.
	/// </summary>
    internal class MailSource: Tracer
    {
        /// <summary>
        /// Source stream; all record bytes are read from it, and EolMarker counts what has been
        /// taken.
        /// </summary>
        [Borrower]
        private readonly Stream AsyncBody;
        /// <summary>
        /// Encoding used to decode every string in a record; SameContents sets it, AfterStop may
        /// replace it, and BindText may set it to null.
        /// </summary>
        private Encoding XMsVersion;
        /// <summary>
        /// Shared collection passed to every formula conversion in TestPublic and to
        /// SecondReadMore, and walked by ShowSteps.
        /// </summary>
        private TimeConverter IntProperty2;
        /// <summary>
        /// List that gains one HttpEncoder per 0x17 record (BoundaryIsNull); it goes with
        /// IntProperty2 into formula conversion and SecondReadMore.
        /// </summary>
        private SomeClass TestExpr;
        /// <summary>
        /// True when the caller supplied an encoding in SameContents, which stops AfterStop and
        /// BindText from changing XMsVersion.
        /// </summary>
        private bool WhiteSpace;
        /// <summary>
        /// Picture object from a 0x5D record, kept only until the very next record; a 0x7F record
        /// right after it consumes it, and RemoveNode clears it on any other id.
        /// </summary>
        private ProjectsSample SecParent;
        /// <summary>
        /// Parser built from a 0x31 record, held so that a following 0x45 record can set its
        /// MaximumItems; RemoveNode drops it on any id except 0x45 or 0x32.
        /// </summary>
        [Borrower]
        private UintParser XWPFNamespace;
        /// <summary>
        /// Running counter for 0x1E and 0x41E records, so the first gets 0, the next 1, and so on.
        /// </summary>
        private int DecimalType;
        /// <summary>
        /// 16-bit value from the last 0x44 record; when above zero, TextInput uses it in place of
        /// an index of 0x3F.
        /// </summary>
        private int ContainsKey;
        /// <summary>
        /// Format version found by Directives (2, 3, 4, or the raw word read from the BOF body);
        /// passed to formula conversion for 0x218 and 0x221 and to SecondReadMore.
        /// </summary>
        private int ConfigsEnv;
        /// <summary>
        /// Two TwoSettings from the first 0x43 record, handed over at the start of the next
        /// LoadVimRc1 call so they reach the receiver after the lines entry.
        /// </summary>
        private TwoSettings[] LpszClass;
        /// <summary>
        /// Workbook the reader fills; also the source of comment properties, RecoveryMode and
        /// ActiveFileName.
        /// </summary>
        [Borrower]
        private readonly FlexCel.Core.ExcelFile NoActivate;
        /// <summary>
        /// Opening BOF record (4-byte header plus body) cached by Directives, so the first record
        /// can be served again without seeking back; RemoveNode uses it once and then sets it to
        /// null.
        /// </summary>
        private byte[] DisposedValue;
        /// <summary>
        /// Stream length at construction; the end limit for SecretColumn and AssertName.
        /// </summary>
        private readonly long MaxDepthSet;
        /// <summary>
        /// Absolute offset of the next unread byte; it starts at the stream position and every read
        /// or skip moves it forward.
        /// </summary>
        private long EolMarker;
        /// <summary>
        /// Passed unchanged into every TwoSettings this reader builds.
        /// </summary>
        [Borrower]
        private readonly TSharedBorderList BoxedTrue;
        /// <summary>
        /// Passed unchanged into every TwoSettings this reader builds, alongside BoxedTrue.
        /// </summary>
        [Borrower]
        private readonly ForeignKey Chains;
        /// <summary>
        /// Joiners queued by 0x1C records; SetPrinter turns them into cell comments once the sheet
        /// is read, then clears the list.
        /// </summary>
        private List<Joiner> EventKind;
 
        /// <summary>
        /// Passes xls.XlsBiffVersion and xls.IsCapped to the base along with the other shared
        /// services; the encoding and lists stay unset until SameContents runs.
        /// </summary>
        internal MailSource(Stream ws, CanvasRenderer rcfm, DeletesEntity tbmf, FlexCel.Core.ExcelFile xls, TSharedBorderList bb, ForeignKey wms, FakeLogger txm, IndexMap exo, Richstatus sst, Model4 fauxResultPath)
            : base(tbmf, xls, txm, xls.XlsBiffVersion, rcfm, exo, sst, xls.IsCapped, fauxResultPath)
        {
            AsyncBody = ws;
            NoActivate = xls;
            BoxedTrue = bb;
            Chains = wms;

            // Length and position are both taken now, so EolMarker is an absolute offset. A stream
            // of 1000 bytes read from position 0 reports SecretColumn once EolMarker reaches 1000.
            MaxDepthSet = AsyncBody.Length;
            EolMarker = AsyncBody.Position;
            // Version stays 0 until Directives reads the BOF.
            ConfigsEnv = 0;
        }

        /// <summary>
        /// Must run before any record is read: TestPublic needs IntProperty2 and TestExpr, 0x1C
        /// records add to EventKind, and SetPrinter walks EventKind.
        /// </summary>
        public void SameContents(Encoding JoinIdentifier)
        {
            // A supplied encoding is fixed for the whole read; with none, code page 1252 is used
            // until a 0x42 record picks another.
            if (JoinIdentifier != null)
            {
                XMsVersion = JoinIdentifier;
                WhiteSpace = true;
            }
            else
                XMsVersion = EncodingHelper.GetEncoding(1252);

            IntProperty2 = new TimeConverter();
            TestExpr = new();

            EventKind = new List<Joiner>();
        }

        /// <summary>
        /// Order matters here: the receiver's IsNullableType object is switched on and ListOneTime
        /// is called, then each IntProperty2 entry gets the two settings, and only then does
        /// ToRatio run with the whole NamingRule.
        /// </summary>
        internal override void ShowSteps(NamingRule IsStaticCache)
        {
            IsStaticCache.IsNullableType.IsInstalled(true);
            IsStaticCache.IsNullableType.ListOneTime();

            for (int i = 0; i < IntProperty2.Count; i++)
                IntProperty2[i].CheckNext(IsStaticCache.IsNullableType.TrimWhiteSpace, IsStaticCache.IsNullableType.IncludeFiles);

            IsStaticCache.IsNullableType.ToRatio(IsStaticCache);
        }

        /// <summary>
        /// This source accepts no call here and always raises an internal error.
        /// </summary>
        internal override void StatusMessage6(int RangeStop, Model4 IsImported)
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        #region Reader
        /// <summary>
        /// True once the counted offset has reached the length captured at construction.
        /// </summary>
        internal override bool SecretColumn { get { return EolMarker >= MaxDepthSet; } }

        /// <summary>
        /// True when reading ConversationId more bytes would pass the end. With EolMarker 996 and a
        /// length of 1000, asking for 8 gives 1004 &gt; 1000, so true.
        /// </summary>
        internal bool AssertName(int ConversationId) { return EolMarker + ConversationId > MaxDepthSet; }
        public override ReaderChain Attendees => ReaderChain.MiniToolStrip;
        /// <summary>
        /// Every read from AsyncBody goes through here, so EolMarker moves by the requested count;
        /// offsets passed to SetReadRoles must stay within the buffer.
        /// </summary>
        private void SetReadRoles(Stream NextStatement, byte[] ShippingCode, int IndexCount, int Bookmarks)
        {
            Core.Sh.Read(NextStatement, ShippingCode, IndexCount, Bookmarks);
            EolMarker += Bookmarks;
        }

        /// <summary>
        /// Checks that the stream opens with an old-style worksheet BOF and caches that record in
        /// DisposedValue; it returns false on any mismatch. Data is consumed even when it returns
        /// false.
        /// </summary>
        internal bool Directives()
        {
            // Eight bytes hold the 4-byte header and the shortest accepted body; larger bodies
            // grow the buffer below.
            DisposedValue = new byte[8];
            if (checked(AsyncBody.Length - AsyncBody.Position) < 8) return false; //Not enough data to read.
            SetReadRoles(AsyncBody, DisposedValue, 0, 4); //Read the BOF record header.
            // The body length is the 16-bit word after the 2-byte record id.
            int dataSize = FlexCel.Core.ByteArrayOps.GetUInt16(DisposedValue, 2);

            // Only lengths 4 and 6 to 15 pass; 0 to 3, 5 and 16 or more are rejected before any
            // body is read.
            if (dataSize < 4 || dataSize == 5 || dataSize >= 16) return false;

            // The buffer is header plus body: a body of 6 gives 10 bytes, with the body starting
            // at offset 4.
            if (dataSize > 4) Array.Resize(ref DisposedValue, dataSize + 4);
            SetReadRoles(AsyncBody, DisposedValue, 4, dataSize);
            // Byte 0 is the low byte of the record id and byte 1 the high byte, which picks the
            // version below.
            if (DisposedValue[0] != 9) return false; //Not a BOF record.

            // For example, header bytes 09 04 06 00 give version 4 and a 6-byte body; a high byte
            // of 8 leaves the version to the body.
            switch (DisposedValue[1])
            {
                case 0: ConfigsEnv = 2; break;
                case 2: ConfigsEnv = 3; break;
                case 4: ConfigsEnv = 4; break;
                case 8: break;
                default: return false;
            }

            // Body offset 0 (buffer offset 4); used as the version only in the high-byte-8 case,
            // where ConfigsEnv is still 0.
            int ClientIdOk = FlexCel.Core.ByteArrayOps.GetUInt16(DisposedValue, 4);
            if (ConfigsEnv < 2) ConfigsEnv = ClientIdOk;

            // Body offset 2 must hold 0x10, the worksheet kind.
            int Utf832 = FlexCel.Core.ByteArrayOps.GetUInt16(DisposedValue, 6);
            if (Utf832 != 0x10) return false; //Needs to be a worksheet BOF.

            return true;
        }

        /// <summary>
        /// Fills the base header buffer for the next record. While the BOF from Directives is still
        /// cached, it serves that header with id 0x0809 and the cached length instead of reading
        /// the stream.
        /// </summary>
        internal override void ReplyUpdated()
        {
            if (DisposedValue != null)
            {
                FlexCel.Core.ByteArrayOps.SetUInt16(LogToConsole.SelectedText, 0, 0x0809); //Normal BOF
                // Bytes 2 onward of the header, the length word among them, come from the cached
                // record.
                Array.Copy(DisposedValue, 2, LogToConsole.SelectedText, 2, LogToConsole.ShowVersion - 2);
            }
            else
                SetReadRoles(AsyncBody, LogToConsole.SelectedText, 0, 4);
        }

        /// <summary>
        /// Base work runs first, then each queued Joiner becomes a comment placed by AutofitComment
        /// with fixed sizing arguments and an empty author string.
        /// </summary>
        internal override void SetPrinter()
        {
            base.SetPrinter();
            foreach (Joiner ch in EventKind)
            {
                TCommentProperties cp1 = TCommentProperties.CreateStandard(ch.FieldNotMapped, ch.NextQueueNum, NoActivate);
                cp1.Anchor = NoActivate.AutofitComment(ch.ActualPos, 1.6, false, 1.2, 0, cp1.Anchor);
                NoActivate.SetComment(ch.FieldNotMapped, ch.NextQueueNum, ch.ActualPos, "", cp1);
            }
            // Clearing keeps a second call from adding the same comments again.
            EventKind.Clear();
        }

        /// <summary>
        /// Nothing to do for this format.
        /// </summary>
        internal override void Invalidate(LeafCmplx128 SkillIds, ref int IsAutoClass) {}

        internal override void LoggerTest()
        {
            // Skips the current record body without parsing it. EolMarker is advanced by the
            // same number of bytes so it stays equal to the bytes consumed.
            AsyncBody.Seek(LogToConsole.HasSetter, SeekOrigin.Current);
            EolMarker += LogToConsole.HasSetter;
        }

        /// <summary>
        /// Always false for this source.
        /// </summary>
        internal override bool SetReplayData() {return false;}

        /// <summary>
        /// Not supported by this source; raises an internal error.
        /// </summary>
        internal override OAuthToken SumOfQueries() { XlsMessages.ThrowException(XlsErr.ErrInternal); return null; }

        internal override ItemsSample ReturnsJson() { XlsMessages.ThrowException(XlsErr.ErrInternal); return null; }

        /// <summary>
        /// Reads one record; only id 0x0809 (as served by ReplyUpdated for the cached BOF) yields a
        /// result, and every other id gives null. The id is still reported through Equality4.
        /// </summary>
        internal override SanityCheck2 BindText()
        {
            int IncrF;
            byte[] GenNanT;
            DebuggerObject ExpeSwitch;
            RemoveNode(null, out IncrF, out GenNanT, out ExpeSwitch);
            SanityCheck2 toReturn = null;

            switch (IncrF)
            {
                case 0x0809:
                    toReturn = SanityCheck2.FindMember();
                    int bofType = FlexCel.Core.ByteArrayOps.GetUInt16(GenNanT, 0);
                    // A BOF whose version word is 0x600 drops the encoding unless the caller fixed
                    // it in SameContents.
                    if (bofType == 0x600 && !WhiteSpace) XMsVersion = null;
                    break;
            }

            JobFired.Equality4(IncrF);

            return toReturn;
        }

        /// <summary>
        /// Reads one record and dispatches it by id, turning old layouts into the ones the receiver
        /// takes; ValueOne picks between two receiver methods for some ids. Ids with no case are
        /// only reported through Equality4.
        /// </summary>
        internal override void LoadVimRc1(PUTAttribute MsGraphToken, bool ValueOne)
        {
            int SubQuery;
            byte[] IsDeui;
            DebuggerObject RawDefine;
            // Deferred entries from an earlier 0x43 record are handed over first; each slot is
            // nulled before its hand-over so none can be passed twice.
            if (LpszClass != null)
            {
                for (int i = 0; i < LpszClass.Length; i ++)
                {
                    if (LpszClass[i] != null)
                    {
                        TwoSettings pending = LpszClass[i];
                        LpszClass[i] = null;
                        JobFired.IsValidLength(pending);
                    }
                }
            }
            LpszClass = null;

            // RemoveNode also clears SecParent and XWPFNamespace unless this id continues them, so
            // that check happens before the switch.
            RemoveNode(MsGraphToken, out SubQuery, out IsDeui, out RawDefine);
            switch (SubQuery)
            {
                // The low ids 0x01 to 0x06 take the cell position through TextInput (6-bit index),
                // while 0x201 to 0x206 and 0x406 use OnAdded (16-bit index).
                case 0x01:
                    TextInput(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, OtherSource.UrlSegment);
                    break;
                case 0x02:
                    TextInput(MsGraphToken, IsDeui);
                    // The number is a 16-bit unsigned value at offset 7, widened to double;
                    // GetPoints3 chooses which value type carries it.
                    double dupa = FlexCel.Core.ByteArrayOps.GetUInt16(IsDeui, 7);
                    if (InputKind.GetPoints3(dupa))
                        JobFired.ReadImage(MsGraphToken, new InputKind(dupa));
                    else
                        JobFired.ReadImage(MsGraphToken, new Updated(dupa));
                    break;
                // HasTable removes byte 6 before the bytes become the value.
                case 0x03:
                    TextInput(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, new Updated(HasTable(IsDeui)));
                    break;
                case 0x04:
                    TextInput(MsGraphToken, IsDeui);
                    JobFired.BeginChange(MsGraphToken, new CryptoConvert(HomeModule.AppendAction(false, IsDeui, 6, 7, XMsVersion)));
                    break;
                case 0x05:
                    TextInput(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, new MessageSender(HasTable(IsDeui)));
                    break;
                case 0x06:
                    TextInput(MsGraphToken, IsDeui);
                    JobFired.GetReplies(MsGraphToken, ModuleReader.IntersectPoint(WindowsCE, TypedInvoke(IsDeui, 16, XMsVersion), AssemblyInfo));
                    break;
                // Text from offset 0 of the body.
                case 0x07:
                    JobFired.AsLine(MsGraphToken, new FieldFill(GetDockTarget(false, IsDeui, 0, XMsVersion)));
                    break;
                case 0x08:
                    JobFired.NoEvents2(MsGraphToken, new IsEvent(AddMatcher(IsDeui), SparseKey));
                    break;
                // For ids 0x0A, 0x12, 0x13, 0x3D, 0x5C and 0x92, ValueOne picks the first receiver
                // method, otherwise the second.
                case 0x0A:
                    JoinInfo ri01 = new JoinInfo(SubQuery, IsDeui, RawDefine);
                    if (ValueOne)
                        JobFired.PreProcess(ri01);
                    else
                        JobFired.ForceAbort(ri01);
                    break;
                case 0x0C:
                    JobFired.GetInterceptor(IsDeui);
                    break;
                case 0x0D:
                    JobFired.DetectOperator(IsDeui);
                    break;
                case 0x0E:
                    JobFired.MakeSnippet(IsDeui);
                    break;
                case 0x0F:
                    JobFired.GetDefault(IsDeui);
                    break;
                case 0x10:
                    JobFired.ReadEnum(IsDeui);
                    break;
                case 0x11:
                    JobFired.MDCTest1(IsDeui);
                    break;
                case 0x12:
                    if (ValueOne)
                        JobFired.TestListOfT(new NewDelegate(SubQuery, IsDeui, RawDefine));
                    else
                        JobFired.EndOfLine1(new NewDelegate(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x13:
                    if (ValueOne)
                        JobFired.Tokenise(new TimerScheduler(SubQuery, IsDeui, RawDefine));
                    else
                        JobFired.PushAllWrapped(new TimerScheduler(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x14:
                    JobFired.CreateShape(HomeModule.RepeatSimple(false, IsDeui, 0, XMsVersion));
                    break;
                case 0x15:
                    JobFired.IsLocalPngUrl(HomeModule.RepeatSimple(false, IsDeui, 0, XMsVersion));
                    break;
                // Each 0x17 record adds one entry to TestExpr, which later formula conversions
                // read.
                case 0x17:
                    BoundaryIsNull(IsDeui);
                    break;
                // 0x18 and 0x218 both reach CreateMember; EnterMode and RelativeUrls read their
                // differing layouts.
                case 0x18:
                    JobFired.CreateMember(EnterMode(0x18, IsDeui));
                    break;
                case 0x19:
                    JobFired.OnCollapsing(new OperationBase(SubQuery, IsDeui, RawDefine));
                    break;
                // AppDomainTypes widens each 2-byte entry to 6 bytes before 0x1A and 0x1B records
                // are built.
                case 0x1A:
                    JobFired.ExportGraph(new Target1(SubQuery, AppDomainTypes(IsDeui), RawDefine));
                    break;
                case 0x1B:
                    JobFired.GetQueryString(new StartOption(SubQuery, AppDomainTypes(IsDeui), RawDefine));
                    break;
                // Held until SetPrinter, after the sheet is read.
                case 0x1C:
                    EventKind.Add(new Joiner(IsDeui, XMsVersion));
                    break;
                case 0x1D:
                    JobFired.IsEquals(new SqlMessageLog(SubQuery, IsDeui, RawDefine));
                    break;
                // Each text gets the current DecimalType value as its index, then the counter
                // moves on; 0x41E does the same with text starting at offset 2.
                case 0x1E:
                    string thePlatform1E = GetDockTarget(false, IsDeui, 0, XMsVersion);
                    JobFired.DownloadText(new SelectionLayer(thePlatform1E, DecimalType, NoActivate.RecoveryMode, NoActivate.ActiveFileName));
                    DecimalType++;
                    break;
                // The first word and the list built by GenNonProto go to the receiver separately.
                case 0x20:
                    JobFired.OnOrderPlaced(FlexCel.Core.ByteArrayOps.GetUInt16(IsDeui, 0), GenNonProto(IsDeui));
                    break;
                // Handed over under id 0x221, the same id as the 0x221 case.
                case 0x21:
                    JobFired.RunAction(WhenFooFilter.GetPoint(WindowsCE, 0x221, IsComAttribute(IsDeui, 7, XMsVersion), AssemblyInfo));
                    break;
                case 0x22:
                    JobFired.ValidateHour(IsDeui);
                    break;
                // OperatorNV rebuilds the body in the 12-byte 0x7D layout; ClearWith then sets the
                // same flag the 0x7D case sets.
                case 0x24:
                    byte[] def0 = OperatorNV(IsDeui);
                    ClearWith(ref def0);
                    JobFired.DoJsonEscape(new ParseContext(0x7D, def0, SparseKey, RawDefine));
                    break;
                // Passed as id 0x225 with the 4-byte body EmitExposers builds.
                case 0x25:
                    JobFired.ErrorInImport(new Configure(0x225, EmitExposers(IsDeui), RawDefine));
                    break;
                case 0x26:
                    JobFired.WriteUtf8Bytes(IsDeui);
                    break;
                case 0x27:
                    JobFired.GetMSUserAsync(IsDeui);
                    break;
                case 0x28:
                    JobFired.NumberComplex(IsDeui);
                    break;
                case 0x29:
                    JobFired.EnableReadAll(IsDeui);
                    break;
                case 0x2A:
                    JobFired.CompileQuery(IsDeui);
                    break;
                case 0x2B:
                    JobFired.GetMvid(IsDeui);
                    break;
                // Encrypted content is rejected.
                case 0x2F:
                    XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                    break;
                // The parser is kept in XWPFNamespace for a following 0x45; 0x231 builds the same
                // kind but does not keep it.
                case 0x31:
                    XWPFNamespace = new UintParser(0x31, AddRelease(IsDeui, true), XMsVersion);
                    JobFired.AtomHat2(XWPFNamespace);
                    break;
                // Both 0x36 and 0x37 are handed over as 0x236, each rebuilt to 16 bytes by its own
                // helper.
                case 0x36:
                    JobFired.FilterMaxStack(MutableClass.ShowStores(0x236, AddImpl(IsDeui)));
                    break;
                case 0x37:
                    JobFired.FilterMaxStack(MutableClass.ShowStores(0x236, MetaWraps(IsDeui)));
                    break;
                // A 0x3C record that follows another record has already been read into the chain
                // by RemoveNode, so one that reaches the switch stands alone and counts as
                // invalid.
                case 0x3C:
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    break;
                // GetRawResponse widens the body to 18 bytes before either receiver method is
                // used.
                case 0x3D:
                    if (ValueOne)
                        JobFired.TablesHeap(new ModelProcessor(SubQuery, GetRawResponse(IsDeui), RawDefine));
                    else
                        JobFired.MissingColon(new ModelProcessor(SubQuery, GetRawResponse(IsDeui), RawDefine));
                    break;
                case 0x3E:
                    JobFired.CompleteChunk(TestGrayscale(IsDeui));
                    break;
                case 0x40:
                    JobFired.ProcessRecord(IsDeui);
                    break;
                case 0x41:
                    JobFired.InPlaceDivRem(new ConstantFold(SubQuery, IsDeui));
                    break;
                case 0x42:
                    AfterStop(IsDeui);
                    break;
                // The values layout is always built; the lines and no-labels layouts are built
                // only while DumpStatistics is 0.
                case 0x43:
                    byte[] valuesBuf = OnLayerRemoved(IsDeui, false, false);
                    // First 0x43 record: three entries are counted. Lines go over now and the
                    // no-labels and values entries wait in LpszClass until the next LoadVimRc1
                    // call.
                    if (DumpStatistics == 0)
                    {
                        byte[] linesBuf = OnLayerRemoved(IsDeui, true, true);
                        JobFired.IsValidLength(new TwoSettings(0x0e0, linesBuf, BoxedTrue, Chains, SparseKey, XMsVersion));
                        DumpStatistics++;

                        LpszClass = new TwoSettings[2];
                        byte[] noLabelsBuf = OnLayerRemoved(IsDeui, false, true);
                        LpszClass[0] = new TwoSettings(0x0e0, noLabelsBuf, BoxedTrue, Chains, SparseKey, XMsVersion);
                        DumpStatistics ++;

                        LpszClass[1] = new TwoSettings(0x0e0, valuesBuf, BoxedTrue, Chains, SparseKey, XMsVersion);
                        DumpStatistics ++;

                        break;
                    }
                    // Any later 0x43 hands over only the values entry.
                    JobFired.IsValidLength(new TwoSettings(0x0e0, valuesBuf, BoxedTrue, Chains, SparseKey, XMsVersion));
                    IdMap3.IsInternalCall(valuesBuf, ref NormMultipler);
                    DumpStatistics++;
                    break;
                // Stored for TextInput, which adds 2 to it when a record's 6-bit index is 0x3F.
                case 0x44:
                    ContainsKey = FlexCel.Core.ByteArrayOps.GetUInt16(IsDeui, 0);
                    break;
                // Only applies to a parser from a 0x31 record that came just before, with at most
                // 0x32 records between; the index goes through SetNewTime before being turned into
                // a color.
                case 0x45:
                    if (XWPFNamespace != null)
                        XWPFNamespace.MaximumItems = TExcelColor.CollectionName(SetNewTime(FlexCel.Core.ByteArrayOps.GetUInt16(IsDeui, 0)));
                    XWPFNamespace = null;
                    break;
                // The text starts at offset 4 of the body.
                case 0x55:
                    JobFired.GetMetadata(IsDeui);
                    break;
                case 0x5B:
                    JobFired.TestMySql51(new SpecificDomain(SubQuery, HomeModule.RepeatSimple(false, IsDeui, 4, XMsVersion), RawDefine));
                    break;
                // The element starts from a zeroed 112-byte body and takes only the text from this
                // record.
                case 0x5C:
                    ElementMatch Mad = new ElementMatch(SubQuery, new byte[112], null);
                    Mad.WrappedNode = GetDockTarget(false, IsDeui, 0, XMsVersion);
                    if (ValueOne)
                        JobFired.PartialScope(Mad);
                    else
                        JobFired.Substitute1(Mad);
                    break;
                // Only a picture is kept for the next record; any other object type is passed on
                // without that link.
                case 0x5D:
                    ProjectsSample tempPie = new ProjectsSample(IsDeui, NoActivate, RawDefine, XMsVersion);
                    if (tempPie.Test3655Case4() == TObjectType.Picture) SecParent = tempPie;
                    JobFired.WriteUndefined(tempPie);
                    break;
                case 0x5F:
                    JobFired.DocumentQuery(IsDeui);
                    break;
                case 0x60:
                    JobFired.GetRwDataRVA();
                    break;
                case 0x63:
                    JobFired.MessagePrompt(new MvxContentType(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x7D:
                    ClearWith(ref IsDeui);
                    JobFired.DoJsonEscape(new ParseContext(SubQuery, IsDeui, SparseKey, RawDefine));
                    break;
                // Uses the picture from a 0x5D record only when it was the record directly before;
                // the link is then dropped.
                case 0x7F:
                    JobFired.SecondReadMore(new HookProc(IsDeui, SecParent, RawDefine), XMsVersion, ConfigsEnv, IntProperty2, TestExpr);
                    SecParent = null;
                    break;
                case 0x80:
                    JobFired.PutUser(new PdbFunction(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x81:
                    JobFired.GetBytesLength(IsDeui);
                    break;
                case 0x82:
                    JobFired.Unassign(IsDeui);
                    break;
                case 0x83:
                    JobFired.NewDictionary(IsDeui);
                    break;
                case 0x84:
                    JobFired.ShowOutput(IsDeui);
                    break;
                case 0x86:
                    JobFired.TestSum(new SeatAssignment(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x8C:
                    JobFired.ResolveType(new BundlesHelper(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x8D:
                    JobFired.ShowOrFocus(IsDeui);
                    break;
                case 0x92:
                    if (ValueOne)
                        JobFired.CloneAndSet(new ProcSymMips(SubQuery, IsDeui, RawDefine));
                    else
                        JobFired.GzipEchoValue(new ProcSymMips(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x99:
                    JobFired.Decrypt(IsDeui);
                    break;
                case 0xA0:
                    JobFired.AddSensor(new FlexCel.Core.HslFixture(SubQuery, IsDeui, RawDefine));
                    break;
                case 0xA1:
                    JobFired.FindMethod(new AnEvent(SubQuery, Int64From(IsDeui), RawDefine));
                    break;
                case 0xAB:
                    JobFired.RemoveTask(IsDeui);
                    break;
                case 0xDD:
                    JobFired.ValidateLogOn(new GenericWriter(SubQuery, IsDeui, RawDefine));
                    break;
                // 0xE0, 0x243 and 0x443 all end in the same three steps: hand over a TwoSettings,
                // pass the bytes to IdMap3, and count it in DumpStatistics.
                case 0xE0:
                    JobFired.IsValidLength(new TwoSettings(SubQuery, IsDeui, BoxedTrue, Chains, SparseKey, XMsVersion));
                    IdMap3.IsInternalCall(IsDeui, ref NormMultipler);
                    DumpStatistics++;
                    break;
                case 0x1AF:
                    JobFired.CheckVersion(new DiskIo(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x1B7:
                    JobFired.MsgtryRef(IsDeui);
                    break;
                case 0x1BC:
                    JobFired.AddLabel(new HeadResponse(SubQuery, IsDeui, RawDefine));
                    break;
                // The 0x2xx cell cases read row and a 16-bit index through OnAdded; their bodies
                // go to the receiver without the byte removal that HasTable does for 0x03 and
                // 0x05.
                case 0x201:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, OtherSource.UrlSegment);
                    break;
                case 0x203:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, new Updated(IsDeui));
                    break;
                // Text starts at offset 6, with the first argument true, unlike the 0x04 case.
                case 0x204:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.BeginChange(MsGraphToken, new CryptoConvert(HomeModule.RepeatSimple(true, IsDeui, 6, XMsVersion)));
                    break;
                case 0x205:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, new MessageSender(IsDeui));
                    break;
                // The version passed to formula conversion is 3 here and 4 for 0x406.
                case 0x206:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.GetReplies(MsGraphToken, ModuleReader.IntersectPoint(WindowsCE, WriteUInt32(IsDeui, 16, XMsVersion, 3), AssemblyInfo));
                    break;
                case 0x207:
                    JobFired.AsLine(MsGraphToken, new FieldFill(GetDockTarget(true, IsDeui, 0, XMsVersion)));
                    break;
                case 0x208:
                    JobFired.NoEvents2(MsGraphToken, new IsEvent(IsDeui, SparseKey));
                    break;
                // RelativeUrls reads this layout, and the result goes to CreateMember like a 0x18
                // record.
                case 0x218:
                    JobFired.CreateMember(RelativeUrls(0x18, IsDeui));
                    break;
                // Formula conversion here uses the version found by Directives.
                case 0x221:
                    JobFired.RunAction(WhenFooFilter.GetPoint(WindowsCE, 0x221, CanInsert(IsDeui, 8, XMsVersion, ConfigsEnv), AssemblyInfo));
                    break;
                case 0x225:
                    JobFired.ErrorInImport(new Configure(SubQuery, IsDeui, RawDefine));
                    break;
                case 0x231:
                    JobFired.AtomHat2(new UintParser(0x31, AddRelease(IsDeui, false), XMsVersion));
                    break;
                case 0x236:
                    JobFired.FilterMaxStack(MutableClass.ShowStores(SubQuery, IsDeui));
                    break;
                case 0x23E:
                    JobFired.CompleteChunk(ConvertFrom(IsDeui));
                    break;
                // NotJson rebuilds the body in the 16-byte 0xE0 layout.
                case 0x243:
                    byte[] IsExposed = NotJson(IsDeui);
                    JobFired.IsValidLength(new TwoSettings(0x0e0, IsExposed, BoxedTrue, Chains, SparseKey, XMsVersion));
                    IdMap3.IsInternalCall(IsExposed, ref NormMultipler);
                    DumpStatistics++;
                    break;
                case 0x27E:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.ReadImage(MsGraphToken, new InputKind(IsDeui));
                    break;
                case 0x293:
                    JobFired.HasPrimDecls(new FlexCel.Core.SliceQualifier(SubQuery, IsDeui, SparseKey, XMsVersion));
                    break;
                // Same as 0x206 except that conversion runs with version 4.
                case 0x406:
                    OnAdded(MsGraphToken, IsDeui);
                    JobFired.GetReplies(MsGraphToken, ModuleReader.IntersectPoint(WindowsCE, WriteUInt32(IsDeui, 16, XMsVersion, 4), AssemblyInfo));
                    break;
                // Same as 0x1E, but the text starts at offset 2.
                case 0x41E:
                    string thePlatform = GetDockTarget(false, IsDeui, 2, XMsVersion);
                    JobFired.DownloadText(new SelectionLayer(thePlatform, DecimalType, NoActivate.RecoveryMode, NoActivate.ActiveFileName));
                    DecimalType++;
                    break;
                // OnLogout rebuilds the body in the 16-byte 0xE0 layout.
                case 0x443:
                    byte[] RollingPeriod = OnLogout(IsDeui);
                    JobFired.IsValidLength(new TwoSettings(0x0e0, RollingPeriod, BoxedTrue, Chains, SparseKey, XMsVersion));
                    IdMap3.IsInternalCall(RollingPeriod, ref NormMultipler);
                    DumpStatistics++;
                    break;
            }

            // Every record id is reported here, whether or not a case above handled it.
            JobFired.Equality4(SubQuery);
		}

        /// <summary>
        /// Consumes one record without using it and always returns null; the id is still reported.
        /// </summary>
        internal override ItemsSample BeforeAfter(PUTAttribute IsAtLineBegin)
        {
            int IsOnce;
            byte[] NumSkipCols;
            DebuggerObject SqlEXt;
            RemoveNode(IsAtLineBegin, out IsOnce, out NumSkipCols, out SqlEXt);

            JobFired.Equality4(IsOnce);
            return null;
        }

        /// <summary>
        /// Reads the body of the record whose header is already in LogToConsole, reads the next
        /// header ahead, and gathers any continuation chain after it. Surname gets the id,
        /// RunningVersion the body and HasAutoIncPK the chain, or null.
        /// </summary>
        private void RemoveNode(PUTAttribute SecondaryColor, out int Surname, out byte[] RunningVersion, out DebuggerObject HasAutoIncPK)
        {
            // Id and body length come from the header read by ReplyUpdated, an earlier call here,
            // or TestNestedNor.
            Surname = LogToConsole.ResourceLoader;
            RunningVersion = new byte[LogToConsole.HasSetter];

            // The cached BOF body from Directives is used once and then released, so later calls
            // read the stream.
            if (DisposedValue != null)
            {
                Array.Copy(DisposedValue, 4, RunningVersion, 0, RunningVersion.Length);
                DisposedValue = null;
            }
            else
                SetReadRoles(AsyncBody, RunningVersion, 0, RunningVersion.Length);

            HasAutoIncPK = null;
            // When First.CommentParser is set, every body except ids 0x0809 and 0x00E1 passes
            // through IdentitySingle together with its stream offset.
            if (First.CommentParser != null && Surname != 0x0809 && Surname != 0x00E1)
            {
                RunningVersion = First.CommentParser.IdentitySingle(RunningVersion, AsyncBody.Position - RunningVersion.Length, 0, RunningVersion.Length, RunningVersion.Length);
            }

            if (SecondaryColor != null)
            {
                // A body of 0, 1 or exactly 2 bytes gives 0; longer bodies give their first
                // little-endian word.
                if (RunningVersion.Length > 2)  //Objects can have 0 data if it is the first in stream. That is usually the case in Area charts.)
                    SecondaryColor.Prepare2 = BitConverter.ToUInt16(RunningVersion, 0);
                else
                    SecondaryColor.Prepare2 = 0;

                SecondaryColor.ClusterDnsJson = 0;
                SecondaryColor.Undefined = 0;
            }

            // If a full header no longer fits before the end, a header with id 0x000a and length 0
            // is faked in place of reading one.
            if (AssertName(LogToConsole.ShowVersion))
                { LogToConsole.ResourceLoader = 0x000a; LogToConsole.HasSetter = 0; } //Ignore continue
            else
            {
                SetReadRoles(AsyncBody, LogToConsole.SelectedText, 0, LogToConsole.ShowVersion);
                // When the next header is 0x3C, TestNestedNor reads the chain at once so the
                // dispatch never sees those records.
                if (LogToConsole.ResourceLoader == 0x003C)
                    HasAutoIncPK = TestNestedNor();
            }

            // These two resets are what limit SecParent and XWPFNamespace to the records that
            // directly follow.
            if (Surname != 0x7f)
                SecParent = null;

            if (Surname != 0x45 && Surname != 0x32)
                XWPFNamespace = null;
        }

        /// <summary>
        /// Text from offset 0 is wrapped and added to TestExpr, which formula conversions read
        /// later.
        /// </summary>
        private void BoundaryIsNull(byte[] FidOrder)
        {
            string tmpUser = HomeModule.GetFakeUser(false, FidOrder, 0, XMsVersion);
            TestExpr.Add(new HttpEncoder(tmpUser));
        }

        /// <summary>
        /// Reads first and last from words 0 and 2 and fills an array of last - first + 1 entries
        /// from 3-byte items starting at offset 4.
        /// </summary>
        private int[] GenNonProto(byte[] Deselect)
        {
            int first = FlexCel.Core.ByteArrayOps.GetUInt16(Deselect, 0);
            int last = FlexCel.Core.ByteArrayOps.GetUInt16(Deselect, 2);

            int[] tmpEntity = new int[last - first + 1];
            for (int i = first; i < last; i++)
            {
                // Only the low 6 bits of each item's first byte are used. A zero stays 0.
                int dc = Deselect[4 + (i - first) * 3] & 0x3f;
                if (dc > 0)
                {
                    // A nonzero value gets 2 added, then goes through SparseKey when one is set:
                    // 0x05 becomes 7 before that mapping.
                    dc += 2;
                    if (SparseKey != null)
                        dc = SparseKey.ConstructUri(dc);
                    tmpEntity[i - first] = dc;
                }
            }
            return tmpEntity;
        }

        /// <summary>
        /// Maps 0x18 to 0x40 and 0x19 to 0x41, and returns any other value as given; so 0x18
        /// becomes 0x40 while 0x17 stays 0x17.
        /// </summary>
        private int SetNewTime(int Int64Value)
        {
            switch (Int64Value)
            {
                case 0x18: return 0x40;
                case 0x19: return 0x41;

                default: return Int64Value;
            }
        }

        /// <summary>
        /// Builds an 18-byte body from at least 9 input bytes: the first 8 are copied and the rest
        /// are set to fixed values.
        /// </summary>
        private byte[] GetRawResponse(byte[] CopyFrom)
        {
            byte[] rec = new byte[18];
            Array.Copy(CopyFrom, rec, 8);
            // Only bit 0 of input byte 8 is kept, and 0x38 is always set with it.
            rec[8] = (byte)((CopyFrom[8] & 1) | 0x38);
            rec[14] = 1;
            FlexCel.Core.ByteArrayOps.SetUInt16(rec, 16, 0x258);

            return rec;
        }

        /// <summary>
        /// Builds a 34-byte body: the first 10 bytes are copied, the word at 10 keeps only its low
        /// 4 bits, and the rest are zero. The input needs at least 12 bytes.
        /// </summary>
        private byte[] Int64From(byte[] RawValues)
        {
            byte[] toReturn = new byte[34];
            Array.Copy(RawValues, toReturn, 10);
            FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 10, FlexCel.Core.ByteArrayOps.GetUInt16(RawValues, 10) & 0x0f);

            return toReturn;
        }

        /// <summary>
        /// Builds a 16-byte body from the first 8 input bytes. The input needs at least 11 bytes,
        /// since byte 10 is read.
        /// </summary>
        private byte[] AddMatcher(byte[] Charset)
        {
            byte[] toReturn = new byte[16];
            Array.Copy(Charset, 0, toReturn, 0, 8);

            // When byte 10 is 1 and the body is at least 18 bytes, the low 12 bits of the word at
            // 16 go to offset 14. For example, 0xF123 gives 0x0123.
            if (Charset[10] == 1 && Charset.Length >= 18)
                FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 14, FlexCel.Core.ByteArrayOps.GetUInt16(Charset, 16) & 0x0FFF);

            return toReturn;
        }

        /// <summary>
        /// Spreads the first two bytes to offsets 0 and 2 and moves the word at 2 to offset 4. For
        /// example, 03 05 10 00 becomes 03 00 05 00 10 00 followed by six zeros.
        /// </summary>
        private byte[] OperatorNV(byte[] StrokeText)
        {
            byte[] toReturn = new byte[] { StrokeText[0], 0, StrokeText[1], 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 4, FlexCel.Core.ByteArrayOps.GetUInt16(StrokeText, 2));

            return toReturn;
        }

        /// <summary>
        /// Builds one 16-byte 0xE0-style body from a 4-byte-or-longer 0x43 body. SimpleValue and
        /// Phones give the three variants used there: values (false, false), lines (true, true) and
        /// no labels (false, true).
        /// </summary>
        private byte[] OnLayerRemoved(byte[] CallbackHash, bool SimpleValue, bool Phones)
        {
            byte[] ato = new byte[16];
            ato[0] = CallbackHash[0];
            // With Phones set, the index in byte 2 is left 0, and so are all the flags taken from
            // byte 3 below.
            if (!Phones) ato[2] = (byte)(CallbackHash[2] & 0x3F);

            // When SimpleValue is set, 0xFFF0 is added to the flags word at offset 4.
            int dataOnly = SimpleValue ? 0x0FFF0 : 0;

            bool usePct = (CallbackHash[2] & 0x40) != 0;
            bool bubbleSize = (CallbackHash[2] & 0x80) != 0;

            // Bits 0x40 and 0x80 of input byte 2 and the SimpleValue choice are combined with
            // FlagBit into the word at offset 4.
            FlexCel.Core.ByteArrayOps.SetUInt16(ato, 4, FlexCel.Core.ByteArrayOps.FlagBit(usePct, 0) +
                FlexCel.Core.ByteArrayOps.FlagBit(bubbleSize, 1) +
                FlexCel.Core.ByteArrayOps.FlagBit(SimpleValue, 2) + dataOnly);

            // Only the low 3 bits of byte 3 are kept here, and 0x20 is always set; bytes 7 to 9
            // are fixed.
            ato[6] = (byte)((CallbackHash[3] & 7) | 0x20);
            ato[7] = 180;
            ato[8] = 0xC0;
            ato[9] = 0x20;
            // Bit 0x80 of byte 3 sets byte 10 to 0x11; otherwise byte 10 is 0.
            if (!Phones && (CallbackHash[3] & 0x80) != 0) ato[10] = 0x11; else ato[10] = 0;

            // Bits 0x08, 0x10 and 0x20 of byte 3 each set a pair of bits in bytes 12 to 14.
            bool showBubbleErrors = !Phones && (CallbackHash[3] & 8) != 0;
            bool showCategoryErrors = !Phones && (CallbackHash[3] & 0x10) != 0;
            bool showValueErrors = !Phones && (CallbackHash[3] & 0x20) != 0;

            // ORing 0x40 into the word at 10 touches byte 10 only, and byte 11 is then set to 0x80
            // outright.
            if (!Phones && (CallbackHash[3] & 0x40) != 0) //custom error ranges
            {
                FlexCel.Core.ByteArrayOps.SetUInt16(ato, 10, FlexCel.Core.ByteArrayOps.GetUInt16(ato, 10) | 0x40);
                ato[11] = 0x80;
            }

            if (showValueErrors)
            {
                ato[12] |= 1;
                ato[13] |= 0x80;
            }

            if (showBubbleErrors)
            {
                ato[12] |= 0x08;
                ato[14] |= 0x40;
            }

            if (showCategoryErrors)
            {
                ato[12] |= 0x40;
                ato[14] |= 0x20;
            }

            return ato;
        }

        /// <summary>
        /// Rebuilds a 0x243 body (at least 12 bytes) in the 16-byte 0xE0 layout. The first bytes
        /// are set here; EmitScanField and PageLeft then fill offsets 8 to 15.
        /// </summary>
        private byte[] NotJson(byte[] IncludeNdc)
        {
            byte[] Channel = new byte[16];
            Channel[0] = IncludeNdc[0];
            Channel[2] = IncludeNdc[1];
            // The low 3 bits of byte 2 combine with the high 12 bits of the word at 4.
            FlexCel.Core.ByteArrayOps.SetUInt16(Channel, 4, (IncludeNdc[2] & 0x07) | (FlexCel.Core.ByteArrayOps.GetUInt16(IncludeNdc, 4) & 0xFFF0));

            // Byte 6 keeps the low 4 bits of input byte 4 and always gets 0x20; byte 7 keeps the
            // upper 6 bits of input byte 3.
            Channel[6] = (byte)((IncludeNdc[4] & 0x0F) | 0x20);
            Channel[7] = (byte)(IncludeNdc[3] & 0xFC);

            // Both helpers OR into the word at 10: EmitScanField uses bits 0 to 5 and PageLeft
            // bits 6 to 15, so neither overwrites the other.
            EmitScanField(IncludeNdc, 6, Channel);

            PageLeft(IncludeNdc, 8, Channel);

            return Channel;
        }

        /// <summary>
        /// Reads two bytes at NumberOfYields and writes the output word at 8 and the low bits of
        /// byte 10.
        /// </summary>
        private void EmitScanField(byte[] FromFormat, int NumberOfYields, byte[] IsUnicodeClass)
        {
            // For example, bytes C5 0B give a low part of 0x05.
            int conversionType = FromFormat[NumberOfYields] & 0x3F;
            // Bits 6 to 10 of the same word: 0x0BC5 >> 6 is 0x2F, masked to 0x0F, then passed
            // through SetNewTime.
            int MaxNewColumn = SetNewTime((FlexCel.Core.ByteArrayOps.GetUInt16(FromFormat, NumberOfYields) >> 6) & 0x1F);
            int customEncoding = SetNewTime(FromFormat[NumberOfYields + 1] >> 3);
            // The second value, 0x0B >> 3 = 1, goes above bit 7, so the example word is 0x0F +
            // 0x80 = 0x8F.
            FlexCel.Core.ByteArrayOps.SetUInt16(IsUnicodeClass, 8, MaxNewColumn + (customEncoding << 7));
            IsUnicodeClass[10] |= (byte)conversionType;
        }

        /// <summary>
        /// Splits each of four bytes at IntRange into a low 3-bit part and a high 5-bit part
        /// (mapped by SetNewTime), and packs them into output words 10, 12 and 14.
        /// </summary>
        private void PageLeft(byte[] LockHandler, int IntRange, byte[] HasClrType)
        {
            // For example, 0x2B gives a low part of 3 and a high part of 5.
            int unknown = LockHandler[IntRange] & 7;
            int setHeight = SetNewTime((LockHandler[IntRange] >> 3));

            int unknown2 = (LockHandler[IntRange + 1]) & 7;
            int MinSkippedRows = SetNewTime(LockHandler[IntRange + 1] >> 3);

            int unknown3 = (LockHandler[IntRange + 2]) & 7;
            int LastRow = SetNewTime(LockHandler[IntRange + 2] >> 3);

            int unknown4 = (LockHandler[IntRange + 3]) & 7;
            int MaxNewRow = SetNewTime(LockHandler[IntRange + 3] >> 3);

            // OR keeps bits 0 to 5 of word 10 that EmitScanField wrote; here only bits 6 and up
            // are added.
            FlexCel.Core.ByteArrayOps.SetUInt16(HasClrType, 10, FlexCel.Core.ByteArrayOps.GetUInt16(HasClrType, 10) | (unknown3 << 6) | (LastRow << 9));
            FlexCel.Core.ByteArrayOps.SetUInt16(HasClrType, 12, unknown | (unknown2 << 3) | (unknown4 << 6) | (setHeight << 9));
            FlexCel.Core.ByteArrayOps.SetUInt16(HasClrType, 14, (MinSkippedRows) | (MaxNewRow << 7));
        }

        /// <summary>
        /// Rebuilds a 0x443 body in the 16-byte 0xE0 layout. It differs from NotJson only in how
        /// offsets 4 to 7 are filled.
        /// </summary>
        private byte[] OnLogout(byte[] GetIsSpecified)
        {
            byte[] Channel = new byte[16];
            Channel[0] = GetIsSpecified[0];
            Channel[2] = GetIsSpecified[1];
            // The word at 2 moves to offset 4 whole, without the masking NotJson does.
            FlexCel.Core.ByteArrayOps.SetUInt16(Channel, 4, FlexCel.Core.ByteArrayOps.GetUInt16(GetIsSpecified, 2));

            Channel[6] = (byte)(GetIsSpecified[4] & 0x3F);
            // The top two bits of input byte 4 land in the low two bits of byte 7.
            Channel[7] = (byte)((GetIsSpecified[5] & 0xFC) | (GetIsSpecified[4] >> 6));

            EmitScanField(GetIsSpecified, 6, Channel);
            PageLeft(GetIsSpecified, 8, Channel);

            return Channel;
        }

        /// <summary>
        /// Widens a 0x31 (Object1 true) or 0x231 (false) body by 10 or 8 bytes. Everything after
        /// the first 4 or 6 bytes moves to offset 14.
        /// </summary>
        private byte[] AddRelease(byte[] OrderDetails, bool Object1)
        {
            // For 0x231 the word at 4 is kept from the input; for 0x31 it is set to 8 instead.
            int skip = Object1 ? 0 : 2;
            byte[] Child = new byte[checked(OrderDetails.Length + 10 - skip)];
            // For example, a 10-byte 0x31 body gives 20 bytes, with input bytes 4 to 9 landing at
            // 14 to 19.
            Array.Copy(OrderDetails, 0, Child, 0, 4 + skip);
            if (Object1)
                FlexCel.Core.ByteArrayOps.SetUInt16(Child, 4, 0x8);

            checked
            {
                Array.Copy(OrderDetails, 4 + skip, Child, 14, OrderDetails.Length - (4 + skip));
            }

            int flags = FlexCel.Core.ByteArrayOps.GetUInt16(OrderDetails, 2);

            // Bit 0 of the flags word at input offset 2 chooses which of the two fixed values goes
            // to offset 6.
            if ((flags & 0x01) != 0)
                FlexCel.Core.ByteArrayOps.SetUInt16(Child, 6, 0x2BC);
            else
                FlexCel.Core.ByteArrayOps.SetUInt16(Child, 6, 0x190);

            // Bit 2 of the same flags sets byte 10.
            if ((flags & 0x04) != 0)
                Child[10] = 1;

            return Child;
        }

        /// <summary>
        /// Puts the first word with its top bit cleared into offset 2 of a zeroed 4-byte body; for
        /// example, 0x8005 becomes 0x0005.
        /// </summary>
        private byte[] EmitExposers(byte[] HttpBadRequest)
        {
            byte[] toReturn = new byte[4];
            FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 2, FlexCel.Core.ByteArrayOps.GetUInt16(HttpBadRequest, 0) & 0x7FFF);
            return toReturn;
        }

        /// <summary>
        /// Widens a list of 2-byte entries that follows a 2-byte prefix. Each entry becomes 6 bytes
        /// (value, then 0, then 255), with the count written first.
        /// </summary>
        private byte[] AppDomainTypes(byte[] Nester)
        {
            // An odd trailing byte is dropped by the division: a 7-byte body gives 2 entries and a
            // 14-byte result.
            int cnt = checked(Nester.Length - 2) / 2;
            byte[] toReturn = new byte[2 + 6 * cnt];
            FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 0, cnt);
            for (int i = 0; i < cnt; i++)
            {
                checked
                {
                    FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 2 + i * 6, FlexCel.Core.ByteArrayOps.GetUInt16(Nester, 2 + i * 2));
                }
                FlexCel.Core.ByteArrayOps.SetUInt16(toReturn, 6 + i * 6, 255);
            }

            return toReturn;
        }
 
        /// <summary>
        /// The body must be at least 10 bytes, since the word at offset 8 is changed in place.
        /// </summary>
        private void ClearWith(ref byte[] IsExpando)
        {
            FlexCel.Core.ByteArrayOps.SetUInt16(IsExpando, 8, FlexCel.Core.ByteArrayOps.GetUInt16(IsExpando, 8) | 0x02); //ignore colfield.			
        }

        /// <summary>
        /// Reads the record whose header was just read and every record after it while the next id
        /// is one of the six listed. It returns the first as the head of a list linked with
        /// IntSize.
        /// </summary>
        internal DebuggerObject TestNestedNor() //non recursive because we run out of stack space with very small stacks.
        {
            DebuggerObject toReturn = null;
            DebuggerObject lastOne = null;

            do      //continue loop
            {
                int tmpRecordNumber = LogToConsole.ResourceLoader;

                // Body length comes from the header already in LogToConsole, as in RemoveNode.
                byte[] data = new byte[LogToConsole.HasSetter];
                SetReadRoles(AsyncBody, data, 0, data.Length);
                // Same IdentitySingle step and same two excluded ids as in RemoveNode, so chained
                // bodies go through the same transform as the first one.
                if (First.CommentParser != null && tmpRecordNumber != 0x0809 && tmpRecordNumber != 0x00E1)
                {
                    data = First.CommentParser.IdentitySingle(data, AsyncBody.Position - data.Length, 0, data.Length, data.Length);
                }

                DebuggerObject newEntity = new DebuggerObject(tmpRecordNumber, data, null); //Continue is a linked list.

                if (toReturn == null)			//First iteration
                {
                    toReturn = newEntity;
                    lastOne = newEntity;
                }
                else
                {
                    lastOne.IntSize(newEntity);
                    lastOne = newEntity;
                }
                // Near the end a 0x000a header with length 0 is faked, which also ends the loop,
                // since that id is not in the list.
                if (AssertName(LogToConsole.ShowVersion))
                {
                    LogToConsole.ResourceLoader = 0x000a; LogToConsole.HasSetter = 0; //Ignore continue
                }
                else
                {
                    SetReadRoles(AsyncBody, LogToConsole.SelectedText, 0, LogToConsole.ShowVersion);
                }
            }
            while (LogToConsole.ResourceLoader == 0x3C || LogToConsole.ResourceLoader == 0x0812 || LogToConsole.ResourceLoader == 0x0875 || LogToConsole.ResourceLoader == 0x087F || LogToConsole.ResourceLoader == 0x043C || LogToConsole.ResourceLoader == 0x089F);


            return toReturn;
        }

        /// <summary>
        /// Passes straight through to HomeModule.GetFakeUser.
        /// </summary>
        private string GetDockTarget(bool ValidationData, byte[] KeyToken, int ParentControls, Encoding BTreeMatches)
        {
            return HomeModule.GetFakeUser(ValidationData, KeyToken, ParentControls, BTreeMatches);
        }

        /// <summary>
        /// Reads a 0x23E body: three words at offsets 0, 2 and 4.
        /// </summary>
        private MyColumnMapper ConvertFrom(byte[] ReorderEvents)
        {
            return new MyColumnMapper(false)
            {
                HttpWebRequest = FlexCel.Core.ByteArrayOps.GetUInt16(ReorderEvents, 0),
                ClassPattern = FlexCel.Core.ByteArrayOps.GetUInt16(ReorderEvents, 2),
                Decimal32 = FlexCel.Core.ByteArrayOps.GetUInt16(ReorderEvents, 4)
            };
        }

        /// <summary>
        /// Reads a 0x3E body: the first five bytes, each as a zero or nonzero flag, are packed by
        /// PackFlags; the words at 5 and 7 follow. The body needs at least 9 bytes.
        /// </summary>
        private MyColumnMapper TestGrayscale(byte[] CanvasSize)
        {
            return new MyColumnMapper(false)
            {
                HttpWebRequest = FlexCel.Core.ByteArrayOps.PackFlags(CanvasSize[0] != 0, CanvasSize[1] != 0, CanvasSize[2] != 0, CanvasSize[3] != 0, CanvasSize[4] != 0),
                ClassPattern = FlexCel.Core.ByteArrayOps.GetUInt16(CanvasSize, 5),
                Decimal32 = FlexCel.Core.ByteArrayOps.GetUInt16(CanvasSize, 7)
            };
        }

        /// <summary>
        /// Builds the 0x236 layout from a 0x37 body of at least 16 bytes. Bytes 0 to 6 are copied
        /// with bit 0x08 set in byte 6, byte 7 stays 0, and bytes 8 to 15 are copied.
        /// </summary>
        private byte[] MetaWraps(byte[] AllMemberMaps)
        {
            byte[] toReturn = new byte[16];
            Array.Copy(AllMemberMaps, toReturn, 7);
            toReturn[6] |= 8;
            Array.Copy(AllMemberMaps, 8, toReturn, 8, 8);
            return toReturn;
        }

        /// <summary>
        /// Builds the 0x236 layout from a 0x36 body: a nonzero byte 7 sets bit 0x04 in byte 6. Only
        /// bytes 8 to 11 follow, and 12 to 15 stay 0.
        /// </summary>
        private byte[] AddImpl(byte[] AfterRequest)
        {
            byte[] toReturn = new byte[16];
            Array.Copy(AfterRequest, toReturn, 7);

            if (AfterRequest[7] != 0)
                toReturn[6] |= 4;
            Array.Copy(AfterRequest, 8, toReturn, 8, 4);
            return toReturn;
        }

        /// <summary>
        /// Reads the 0x18 layout: flag bits, an optional single character, a name whose length is
        /// byte 3 and which starts at offset 5, and a formula whose length is byte 4 and which
        /// follows the name.
        /// </summary>
        private FakePolicy EnterMode(int MainWindowBusy, byte[] BackContent)
        {
            // Byte 0 bit 0x02 gives 8, plus 2 when byte 1 is 1; byte 0 bit 0x04 gives 0x10. For
            // example, 0x02 with byte 1 = 1 gives 0x0A.
            int RecordMask = 0;
            bool dlgtab2 = (BackContent[0] & 2) != 0;
            bool iscustom = BackContent[1] == 1;
            if (dlgtab2)
            {
                RecordMask |= 8;
                if (iscustom) RecordMask |= 2;
            }
            if ((BackContent[0] & 4) != 0)
                RecordMask |= 0x10;

            // A character from byte 2 is kept only when bit 0x02 is set and byte 1 is not 1.
            string rtfreprsn = null;
            if (BackContent[2] != 0 & dlgtab2 && !iscustom)
                rtfreprsn = Convert.ToString((char)BackContent[2], CultureInfo.InvariantCulture);

            int defpos = 0;

            string propVal = null;
            // With a name length of 0, propVal stays null and TestIsColor leaves it unchanged.
            if (BackContent[3] > 0)
                propVal = HomeModule.BucketSort(false, BackContent, 5, BackContent[3], XMsVersion);
            defpos += BackContent[3];

            // A known name is swapped for its one-character code, and the mask gains 0x20.
            if (TestIsColor(ref propVal)) RecordMask |= 0x20;

            BaseClass chPlacement;
            // When no bytes remain after the name, the formula is empty.
            if (5 + defpos >= BackContent.Length)
                chPlacement = new BaseClass(null);
            else
            {
                // The formula bytes get a 2-byte prefix holding their converted length and are
                // converted with version 2. Upload parses them starting after that prefix.
                byte[] formulaData = TestPublic(BackContent, 5 + defpos, BackContent[4], 2, 0, XMsVersion, 2, true);
                chPlacement = Channel.Upload(WindowsCE, -1, -1, formulaData, 2, FlexCel.Core.ByteArrayOps.GetUInt16(formulaData, 0), true, AssemblyInfo, out _, out _);
            }

            // LineModeNum is 0 when bit 0x20 is set and -1 otherwise.
            int LineModeNum = VerifyInternal(RecordMask) ? 0 : -1;

            return new FakePolicy(MainWindowBusy, chPlacement, RecordMask, propVal, rtfreprsn, LineModeNum, null, null, null, null, null);
        }

        /// <summary>
        /// Replaces ten fixed names with single characters, \x01 to \x09 and \x00 for
        /// Consolidate_Area, and returns true. Any other text, or null, is left as is and gives
        /// false.
        /// </summary>
        private bool TestIsColor(ref string TypeOfParsing)
        {
            switch (TypeOfParsing)
            {
                case "Auto_Open": TypeOfParsing = '\x01'.ToString(); return true;
                case "Auto_Close": TypeOfParsing = '\x02'.ToString(); return true;
                case "Extract": TypeOfParsing = '\x03'.ToString(); return true;
                case "Database": TypeOfParsing = '\x04'.ToString(); return true;
                case "Criteria": TypeOfParsing = '\x05'.ToString(); return true;
                case "Print_Area": TypeOfParsing = '\x06'.ToString(); return true;
                case "Print_Titles": TypeOfParsing = '\x07'.ToString(); return true;
                case "Recorder": TypeOfParsing = '\x08'.ToString(); return true;
                case "Data_Form": TypeOfParsing = '\x09'.ToString(); return true;
                case "Consolidate_Area": TypeOfParsing = '\x00'.ToString(); return true;
                default: return false;
            }
        }

        /// <summary>
        /// Reads the 0x218 layout: the mask is byte 0 as stored, the name starts at offset 6, and
        /// the formula length is the word at 4. Conversion uses the version found by Directives.
        /// </summary>
        private FakePolicy RelativeUrls(int VisualTop, byte[] IDontWork)
        {
            int RecordMask = IDontWork[0];

            string rtfreprsn = null;
            if (IDontWork[2] != 0)
                rtfreprsn = Convert.ToString((char)IDontWork[2], CultureInfo.InvariantCulture);

            int defpos = 0;

            string propVal = null;
            if (IDontWork[3] > 0)
                propVal = HomeModule.BucketSort(false, IDontWork, 6, IDontWork[3], XMsVersion);
            defpos += IDontWork[3];

            // When no bytes remain after the name, the formula is empty, as in EnterMode.
            BaseClass chPlacement;
            if (6 + defpos >= IDontWork.Length)
                chPlacement = new BaseClass(null);
            else
            {
                byte[] formulaData = TestPublic(IDontWork, 6 + defpos, FlexCel.Core.ByteArrayOps.GetUInt16(IDontWork, 4), 2, 0, XMsVersion, ConfigsEnv, true);
                chPlacement = Channel.Upload(WindowsCE, -1, -1, formulaData, 2, FlexCel.Core.ByteArrayOps.GetUInt16(formulaData, 0), true, AssemblyInfo, out _, out _);
            }

            int LineModeNum = VerifyInternal(RecordMask) ? 0 : -1;

            return new FakePolicy(VisualTop, chPlacement, RecordMask, propVal, rtfreprsn, LineModeNum, null, null, null, null, null);
        }

        /// <summary>
        /// Tests bit 0x20 of the mask, which EnterMode and RelativeUrls use to choose LineModeNum.
        /// </summary>
        private bool VerifyInternal(int AsBytes)
        {
            return (AsBytes & 32) != 0;
        }

        /// <summary>
        /// Builds a 0x06 body: a formula whose length is the byte at TheProperty, converted behind
        /// a 22-byte prefix with its length at 20.
        /// </summary>
        private byte[] TypedInvoke(byte[] Deployments, int TheProperty, Encoding PassedModules)
        {
            byte[] Fires = TestPublic(Deployments, TheProperty + 1, Deployments[TheProperty], 22, 20, PassedModules, 2, false);
            // Byte 6 of the input is dropped: bytes 0 to 5 stay in place and bytes 7 to 15 move to
            // 6 to 14.
            Array.Copy(Deployments, Fires, 6);
            Array.Copy(Deployments, 7, Fires, 6, 9);
            return Fires;
        }

        /// <summary>
        /// Like TypedInvoke but with a 16-bit formula length and a caller-chosen version (3 or 4),
        /// and the first 16 bytes are copied unchanged.
        /// </summary>
        private byte[] WriteUInt32(byte[] SubCategory, int FieldSelection, Encoding PropertyB, int LookupIndex)
        {
            byte[] WithValuesFrom = TestPublic(SubCategory, FieldSelection + 2, FlexCel.Core.ByteArrayOps.GetUInt16(SubCategory, FieldSelection), 22, 20, PropertyB, LookupIndex, false);
            Array.Copy(SubCategory, WithValuesFrom, 16); //Only object
            return WithValuesFrom;
        }

        /// <summary>
        /// Builds a 0x21 body: a byte-length formula behind a 14-byte prefix with its length at 12;
        /// the first 7 bytes are copied.
        /// </summary>
        private byte[] IsComAttribute(byte[] UtcIssued, int OpeningBracket, Encoding ServerTimeout)
        {
            byte[] isCachable = TestPublic(UtcIssued, OpeningBracket + 1, UtcIssued[OpeningBracket], 14, 12, ServerTimeout, 2, false);
            Array.Copy(UtcIssued, isCachable, 7); //Only object
            return isCachable;
        }

        /// <summary>
        /// Builds a 0x221 body: a word-length formula behind a 14-byte prefix; the first 8 bytes
        /// are copied.
        /// </summary>
        private byte[] CanInsert(byte[] IsLiteral, int TokenValidator, Encoding IsFatalEnabled, int ClientPassword)
        {
            byte[] CurrentUser = TestPublic(IsLiteral, TokenValidator + 2, FlexCel.Core.ByteArrayOps.GetUInt16(IsLiteral, TokenValidator), 14, 12, IsFatalEnabled, ClientPassword, false);
            Array.Copy(IsLiteral, CurrentUser, 8); //Only object.
            return CurrentUser;
        }

        /// <summary>
        /// Converts the formula bytes from DefaultTag to DefaultTag + CurrentEntries into a new
        /// array that has OtherId prefix bytes, and writes a length word at IsAddOn.
        /// </summary>
        private byte[] TestPublic(byte[] InferenceScore, int DefaultTag, int CurrentEntries, int OtherId, int IsAddOn, Encoding IsOnce, int ScheduledItems, bool SourceCodeLine)
        {
            EventCall toUse = new EventCall();
            // Conversion shares IntProperty2 and TestExpr with the rest of the read, so
            // SameContents must already have run.
            toUse.AccessDenied(InferenceScore, DefaultTag, DefaultTag + CurrentEntries, IntProperty2, TestExpr, ExpandCssUrls.SavedIdx, IsOnce, ScheduledItems, SourceCodeLine);
            int ToAdd = toUse.UpVotes;

            // For example, a prefix of 22 and 30 converted bytes give a 52-byte array with the
            // data starting at offset 22.
            byte[] NumOfRows = new byte[OtherId + ToAdd];
            toUse.WithAnnotation(NumOfRows, OtherId);

            // The stored length is UpVotes less Deletions: 30 - 4 writes 26 at IsAddOn.
            int Capacity = ToAdd - toUse.Deletions;
            FlexCel.Core.ByteArrayOps.SetUInt16(NumOfRows, IsAddOn, Capacity);

            return NumOfRows;
        }

        /// <summary>
        /// Drops byte 6 of the body. A 15-byte input gives 14 bytes, with 0 to 5 kept and 7 to 14
        /// moved to 6 to 13, so at least 7 bytes are needed.
        /// </summary>
        private byte[] HasTable(byte[] TextSnapshot)
        {
            byte[] toReturn = new byte[TextSnapshot.Length - 1];
            Array.Copy(TextSnapshot, 0, toReturn, 0, 6);
            Array.Copy(TextSnapshot, 7, toReturn, 6, TextSnapshot.Length - 7);
            return toReturn;
        }

        /// <summary>
        /// Sets the row and 16-bit index on the target from words 2 and 4; a null target leaves
        /// everything untouched.
        /// </summary>
        private void OnAdded(PUTAttribute SetIsSpecified, byte[] AllDay)
        {
            if (SetIsSpecified == null) return;

            SetIsSpecified.ClusterDnsJson = FlexCel.Core.ByteArrayOps.GetUInt16(AllDay, 2);
            SetIsSpecified.Undefined = FlexCel.Core.ByteArrayOps.GetUInt16(AllDay, 4);
            if (SparseKey != null)
                SetIsSpecified.Undefined = SparseKey.ConstructUri(SetIsSpecified.Undefined);
        }

        /// <summary>
        /// Sets the row from word 2 and the index from the low 6 bits of byte 4, plus 2; a null
        /// target is skipped.
        /// </summary>
        private void TextInput(PUTAttribute HostScreen, byte[] StoreColor)
        {
            if (HostScreen == null) return;

            HostScreen.ClusterDnsJson = FlexCel.Core.ByteArrayOps.GetUInt16(StoreColor, 2);
            // For example, 0x45 gives 5 and an index of 7; 0x3F with ContainsKey 70 gives 72.
            int si = StoreColor[4] & 0x3f;

            if (ContainsKey > 0 && si == 0x3f) //Extension for bigger strings
                HostScreen.Undefined = 2 + ContainsKey;
            else
                HostScreen.Undefined = si + 2;

            // SparseKey, when set, maps the index last, after the 2 has been added.
            if (SparseKey != null)
                HostScreen.Undefined = SparseKey.ConstructUri(HostScreen.Undefined);
        }

        /// <summary>
        /// Picks the encoding from a 0x42 record; it does nothing when the caller fixed the
        /// encoding in SameContents.
        /// </summary>
        private void AfterStop(byte[] IsWarnEnabled)
        {
            if (WhiteSpace) return;

            int encId = FlexCel.Core.ByteArrayOps.GetUInt16(IsWarnEnabled, 0);
            // 1200 selects UTF-16 through Encoding.Unicode and 367 selects ASCII; any other value
            // not listed is taken as a code page number.
            switch (encId)
            {
                case 1200: XMsVersion = Encoding.Unicode; break;
                case 367: XMsVersion = EncodingHelper.ASCII; break;
                case 0x8000: XMsVersion = EncodingHelper.GetEncoding(10000); break;
                case 0x8001: XMsVersion = EncodingHelper.GetEncoding(1252); break; //Macexcel 2008 writes 8001 when it means 1252.
                default: XMsVersion = EncodingHelper.GetEncoding(encId); break;
            }
        }
       #endregion
    }
    #endregion
}
