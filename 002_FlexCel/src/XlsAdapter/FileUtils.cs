/*
 * Reads a byte stream of token-tagged records and turns each one into the record object handed to
 * TargetResult, rewriting the fixed-size bodies into new byte layouts. GetResult checks a 5-byte
 * header and keeps it. CancelStart reads each next one-byte token and sets its body size and
 * translated id in DecimalCtor. PostCommit then reads that body, and the per-token converters may
 * read further string bytes from the same stream. After each record GetInterfaces prepares the
 * next token, or a 0x0a token with an empty body once the stream is used up, while the mode in
 * JScript, chosen from the first 0x809 record, decides string widths and several offsets.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FileUtils : OpType
    {
        /// <summary>
        /// Source stream; reads go through ParseFalse so that IsConvertable stays in step with the
        /// stream position.
        /// </summary>
        private Stream NextLocalIndex;
        /// <summary>
        /// Set on the first 0x809 record in AppDotNLogTest. AssemblyList selects one byte per
        /// character in GetLastLine4 and CreateMultiple, while SpeedOrders changes body sizes in
        /// RunAnimateHide and offsets in TextNode and PhaseOne.
        /// </summary>
        private StubQueryPager JScript;
        private DatabaseRunner SWithMeta;

        /// <summary>
        /// Running number for 0x41E records: it starts at 233 and goes up by one after each
        /// PageWrite is built.
        /// </summary>
        private int ImContext;

        private ExcelFile ScriptHost;
        /// <summary>
        /// Holds the 5 bytes read by GetResult until CancelStart and PostCommit reuse them as the
        /// first token and body; PostCommit then sets it to null.
        /// </summary>
        private byte[] TimeSpanField;
                        
        /// <summary>
        /// Stream length captured once at construction; Pooled compares against it, so bytes added
        /// to the stream later are not seen.
        /// </summary>
        private long RecordLength;
        /// <summary>
        /// Position tracked by hand: set at construction and by CompileExpr, and advanced by
        /// ParseFalse. Pooled relies on it rather than on the stream itself.
        /// </summary>
        long IsConvertable;
        
        private SparkleInvite Stsfld;
        private OptionsDialog ExtraData;
        /// <summary>
        /// Passed as the second argument to InsertedNode.EnumFieldProps in WeakSubscribe.
        /// </summary>
        private int KeepConnection;

        internal FileUtils(Stream HasBeenSeeked, DatabaseRunner InheritsType, ProductsModule FireTimeUtc, KeywordExpr UtcIssued, IFlexCelFontList SerializerType, SparkleInvite Referrer, OptionsDialog ReflectionEx, ExcelFile MessageFactory, InsertedNode ProxyFormat, int Firstname, DataBuffer MainModule, TXlsxBandFormat ResponseText, UpdateHelper CreatesType)
            : base(UtcIssued, SerializerType, FireTimeUtc, MessageFactory.XlsBiffVersion, ProxyFormat, MainModule, ResponseText, MessageFactory.Candidates, CreatesType)
        {
            NextLocalIndex = HasBeenSeeked;
      SWithMeta = InheritsType;

            ImContext = 233;
            ScriptHost = MessageFactory;
      Stsfld = Referrer;
            ExtraData = ReflectionEx;
            RecordLength = NextLocalIndex.Length;
            IsConvertable = NextLocalIndex.Position;
            KeepConnection = Firstname;
        }

        /// <summary>
        /// Seeks to the offset given by the GetILLabel entry at Ethnicity and resets the tracked
        /// position to match, so Pooled stays correct after the jump.
        /// </summary>
        internal override void CompileExpr(int Ethnicity, UpdateHelper MapBsonArrayTo)
        {
            long Temp = MapBsonArrayTo.InLock.IsUnicodeClass[Ethnicity].GetILLabel();
            NextLocalIndex.Seek(Temp, SeekOrigin.Begin);
            IsConvertable = Temp;
        }

    #region IVpGen Members

    internal override bool Pooled
    {
      // True once the tracked position reaches the length captured at construction.
      get { return IsConvertable >= RecordLength; }
    }

    public override JobBuilder RequiredArity
    {
      get
      {
        return JobBuilder.NoContent204;
      }
    }

    /// <summary>
    /// Common read helper: reads StartsWithAny bytes into the buffer at UserErrorIcon and adds that
    /// count to the tracked position.
    /// </summary>
    private void ParseFalse(Stream CanDragDrop, byte[] SqlDbType, int UserErrorIcon, int StartsWithAny)
    {
      FileSystem.ReadEvents(CanDragDrop, SqlDbType, UserErrorIcon, StartsWithAny);
      IsConvertable += StartsWithAny;
    }

    /// <summary>
    /// Accepts the stream only if at least 5 bytes remain, the first byte is 0x09, the value at
    /// offset 1 is 0x0009, 0x010F or 0x010E, and the value at offset 3 is 5. Once read, the 5 bytes
    /// stay in TimeSpanField, so the next CancelStart takes its token from them instead of the
    /// stream.
    /// </summary>
    internal bool GetResult()
    {
      TimeSpanField = new byte[5];
      if (NextLocalIndex.Length - NextLocalIndex.Position < TimeSpanField.Length) return false;
      ParseFalse(NextLocalIndex, TimeSpanField, 0, TimeSpanField.Length);
      if (TimeSpanField[0] != 0x09) return false;
      switch (QueryBinder.ChainMatches(TimeSpanField, 1))
      {
        case 0x0009:
        case 0x010F:
          break;
        default:
          // 0x010E is accepted through this second test; any other value fails the check.
          if (QueryBinder.ChainMatches(TimeSpanField, 1) != 0x010E) return false;
          break;
      }
      
      if (QueryBinder.ChainMatches(TimeSpanField, 3) != 5) return false;

      return true;
    }

        /// <summary>
        /// Fills DecimalCtor.IsMacro with the next token, either from the pending header or as one
        /// byte read from the stream. It then maps DecimalCtor.IsSilhouette through RunAnimateHide
        /// to get the body size FavoriteTeams, and through EnterFaulted to get the id that replaces
        /// it. The size must be computed first, because after the replacement IsSilhouette holds
        /// the translated id.
        /// </summary>
        internal override void CancelStart()
        {
            if (TimeSpanField != null)
            {
                // The token is a single byte, so the second slot is zeroed in both branches.
                DecimalCtor.IsMacro[0] = TimeSpanField[0]; DecimalCtor.IsMacro[1] = 0;
            }
            else
            {
                ParseFalse(NextLocalIndex, DecimalCtor.IsMacro, 0, 1); DecimalCtor.IsMacro[1] = 0;
            }
            DecimalCtor.FavoriteTeams = RunAnimateHide((DraftOrderItem)DecimalCtor.IsSilhouette, JScript);
            DecimalCtor.IsSilhouette = (int)EnterFaulted((DraftOrderItem)DecimalCtor.IsSilhouette);
        }

        /// <summary>
        /// The DatabaseRunner given at construction; ChildQuery and PhaseOne pass it to
        /// BeginExecute.
        /// </summary>
        internal DatabaseRunner OrderVersion
        {
            get 
            {                 
              return SWithMeta;
            }
        }

        /// <summary>
        /// Not supported for this input; only reports XlsErr.ErrExcelInvalid, as SafeConvert does.
        /// </summary>
        internal override void ClearLog(NulloResponse ItemBox, ref int MaxSideLength)
        {
            MonoSymbolFile.TryDequeue(XlsErr.ErrExcelInvalid);
        }

        internal override void SafeConvert()
        {         
            MonoSymbolFile.TryDequeue(XlsErr.ErrExcelInvalid);
        }

        /// <summary>
        /// Only reports XlsErr.ErrInternal and returns null; ExitReadLock does the same.
        /// </summary>
        internal override CleanupExpired ExceptionTest2()
        {
          MonoSymbolFile.TryDequeue(XlsErr.ErrInternal);
            return null;
        }

        /// <summary>
        /// Reads the current record. For token 0x809 it builds a SystemManager from the fixed body
        /// made by Constantify, and on the first such record sets JScript from the value at offset
        /// 0. Any other token yields null but is still consumed, and the next token is prepared
        /// before CollectionName receives this one.
        /// </summary>
        internal override SystemManager AppDotNLogTest()
        {
            int Token;
            byte[] bytes;
      PostCommit(null, out Token, out bytes);

            SystemManager SubformulaRecord = null;
            if (Token == 0x809)
            {
              SubformulaRecord = new SystemManager(0x809, Constantify(bytes), null);
              // JScript is set only once; later 0x809 records keep the mode already chosen.
              if (JScript == default(StubQueryPager))
              {
                switch (QueryBinder.ChainMatches(bytes, 0))
                {
                case 0x0009:
                  JScript = StubQueryPager.AssemblyList;
                  break;
                case 0x010F:
                  JScript = StubQueryPager.SpeedOrders;
                  break;
                // 0x010E gets the same mode as 0x010F.
                case 0x010E:
                  JScript = StubQueryPager.SpeedOrders;
                  break;
                default:
                  MonoSymbolFile.TryDequeue(XlsErr.ErrPxlIsInvalid);
                  break;
                }
              }
            }
            // Must come after the body read, because it reads the next token from the current
            // stream position.
            GetInterfaces();
            TargetResult.CollectionName(Token);
            return SubformulaRecord;
        }

        internal override ThreadIDHelper ExitReadLock()
        {
            MonoSymbolFile.TryDequeue(XlsErr.ErrInternal);
            return null;
        }

        /// <summary>
        /// Reads one record body and converts it, by translated token id, into the record object
        /// passed to TargetResult. Several converters read extra string bytes, so the stream must
        /// sit past the whole record before GetInterfaces reads the next token. ExtentHeight picks
        /// the TargetResult method for tokens 0x0a and 0x3d in opposite directions. Any other token
        /// is reported as ErrPxlIsInvalid.
        /// </summary>
        internal override void SimpleComment(PanoramaGroup HasUsers, bool ExtentHeight)
        {
            int Token;
            byte[] bytes;
            PostCommit(HasUsers, out Token, out bytes);
            switch (Token)
            {
                // Also reached with an empty body once the stream ends, because GetInterfaces
                // supplies this token then; ResolveForIL passes the body array through unchanged.
                case 0x0a:
                    {
              OpenCommand ImageRecord = new OpenCommand(0x000a, ResolveForIL(bytes), (EmbedLevel)null);
                        if (!ExtentHeight) TargetResult.AddOptions(ImageRecord);
                        else TargetResult.WriteToken(ImageRecord);
                        break;
                    }

                // GetEpochRecord reads the original body before ChildQuery rewrites it and pulls
                // extra bytes from the stream.
                case 0x06:
                    GetEpochRecord(HasUsers, bytes);
                    TargetResult.SimpleField(HasUsers, CustomFrame.Duplicate(PcPriClassBase, ChildQuery(bytes), SubType));
                    break;

                // Body byte 1 is the length of the string that follows in the stream.
                case 0x85:
                    TargetResult.GetIndexName(new AddWriter(0, 0, ClearBundles(bytes)));
                    break;

                case 0x201:
                    GetEpochRecord(HasUsers, bytes);
                    TargetResult.GetAlias(HasUsers, BaseExtension.PipelineCount);
                    break;

                case 0x205:
                    GetEpochRecord(HasUsers, bytes);
                    // The value is built from the two body bytes at offsets 5 and 6.
                    TargetResult.GetAlias(HasUsers, new NancyHost(bytes[5], bytes[6]));
                    break;

                case 0x203:
                    GetEpochRecord(HasUsers, bytes);
                    TargetResult.GetAlias(HasUsers, new ULongLiteral(System.BitConverter.ToDouble(bytes, 5)));
                    break;

                case 0x207:
                    {
                        // The string length is byte 0 alone in AssemblyList mode, and the value at
                        // offset 0 otherwise.
                        if (JScript == StubQueryPager.AssemblyList) TargetResult.OnRender(HasUsers, new OperationItem(GetLastLine4(bytes[0])));
                        else TargetResult.OnRender(HasUsers, new OperationItem(GetLastLine4((int)QueryBinder.ChainMatches(bytes, 0))));
                    }
                    break;

                case 0xE0:
                    TargetResult.ConvertTime(new OutputWriter(0xE0, TextNode(bytes), Stsfld, ExtraData, (InsertedNode)null));
                    // CalendarName counts these records.
                    CalendarName++;
                    break;

                case 0x31:
                    TargetResult.GetUsage(new DatabaseInfo(0x31, VerifyRange(bytes), (Encoding)null));
                    break;

                case 0x41E:
                    TargetResult.CheckExponent(new PageWrite(GetLastLine4(bytes[0]), ImContext, ScriptHost.RecoveryMode, ScriptHost.ActiveFileName));
                    // Each record takes the current ImContext, so ids rise from 233 in stream
                    // order.
                    ImContext++;
                    break;

                case 0x204:
                    {
            GetEpochRecord(HasUsers, bytes);
            // The string length comes from the value at offset 5; the string itself is read after
            // the body.
            var Rk = ClassToken.GetCairoColor(GetLastLine4(QueryBinder.ChainMatches(bytes, 5)), null);
                        TargetResult.GetAlias(HasUsers, Rk);
                        break;
                    }

                case 0x208:
                    TargetResult.GetSecondaries(HasUsers, new CV_ptrmode(ChildRulesTest(bytes), (InsertedNode)null));
                    break;

                case 0x18:
                    TargetResult.StartAccepting(Logging.IsNullOrBlank(PcPriClassBase, 0x0018, PhaseOne(bytes), SubType));
                    break;

                case 0x3d:
                    {
                        AnnotationList Record2 = new AnnotationList(0x3d, GetFilesIn(bytes), (EmbedLevel)null);
            if (ExtentHeight) TargetResult.GetTokenString(Record2);
                        else TargetResult.SplitFullName(Record2);
                        break;
                    }

                case 0x23e:
                    TargetResult.ReadTypeName(new CaseClause(0x23e, InitSocket(bytes)));
                    break;

                case 0x41:
                    CrazyEncoder Record3 = new CrazyEncoder(0x41, AddVariables(bytes));
                    TargetResult.MakePrimitive(Record3);
                    break;

                case 0x1d:
                    OddballService PbRecord = new OddballService(0x1d, VerifyFormat(bytes), null);
                    TargetResult.AddIndexer(PbRecord);
                    break;

                case 0x7d:
                    FooScreenModel FrRecord = new FooScreenModel(0x7d, BeginExists(bytes), null, null);
                    TargetResult.InsertMessage(FrRecord);
                    break;

                case 0x225:
                    Changing HrRecord = new Changing(0x225, GetScheduler(bytes), (EmbedLevel)null);
                    TargetResult.GetParents(HrRecord);
                    break;

                case 0x55:
                    TargetResult.GetFloat(TestPointQuery(bytes));
                    break;

                case 0x2f:
                    // Builds no record for this token; it only reports
                    // XlsErr.ErrFileIsPasswordProtected.
                    MonoSymbolFile.TryDequeue(XlsErr.ErrFileIsPasswordProtected);
                    break;

                case 0x42:
                    // Tokens 0x42 and 0x8c keep the raw body together with the translated token.
                    TargetResult.FindInContext(new BlockingQueue(Token, bytes, null));
                    break;

                case 0x8c:
                    TargetResult.BindInt(new AzureADGraph(Token, bytes, null));
                    break;

                default:
                    MonoSymbolFile.TryDequeue(XlsErr.ErrPxlIsInvalid);
                    break;
            }
            // The next token is prepared before CollectionName sees the current one, as in
            // AppDotNLogTest.
            GetInterfaces();
            TargetResult.CollectionName(Token);
        }

        internal override ThreadIDHelper AddTypeMembers(PanoramaGroup LastWarning)
        {
            // Only reports XlsErr.ErrPxlIsInvalid and returns null.
            MonoSymbolFile.TryDequeue(XlsErr.ErrPxlIsInvalid);
            return null;
        }


    #endregion
    
        /// <summary>
        /// Produces the current token and body. The token is DecimalCtor.IsSilhouette, and the body
        /// is FavoriteTeams bytes, taken from the pending header after its first byte or read from
        /// the stream. When Value.HasPaddingTop is set, the body of any token other than 0x09 is
        /// replaced by the CreateBuilder result. Deselect, when given, gets the first body value in
        /// XmlData (0 for bodies of 2 bytes or less) and zero AccessDenied and Coverage.
        /// </summary>
        private void PostCommit(PanoramaGroup Deselect, out int DefaultPoint, out byte[] NamespaceToken)
        {
      DefaultPoint = DecimalCtor.IsSilhouette;
      NamespaceToken = new byte[DecimalCtor.FavoriteTeams];
            if (TimeSpanField != null)
            {
                // The header has only 4 bytes after the token, so this path needs FavoriteTeams to
                // be 4 or less. Clearing the field makes every later body come from the stream.
                Array.Copy(TimeSpanField, 1, NamespaceToken, 0, NamespaceToken.Length); TimeSpanField = null;
            }
            else
            {
              ParseFalse(NextLocalIndex, NamespaceToken, 0, NamespaceToken.Length);
            }
            if (Value.HasPaddingTop != null && DefaultPoint != 0x09)
            {
                // Position minus length is where the body began: a 6-byte body ending at offset
                // 100 started at 94.
                NamespaceToken = Value.HasPaddingTop.CreateBuilder(NamespaceToken, NextLocalIndex.Position - NamespaceToken.Length, 0, NamespaceToken.Length, NamespaceToken.Length);
            }
            if (Deselect != null)
            {
                if (NamespaceToken.Length > 2)
                    Deselect.XmlData = System.BitConverter.ToUInt16(NamespaceToken, 0);
                else
                    Deselect.XmlData = 0;
                Deselect.AccessDenied = 0;
                Deselect.Coverage = 0;
            }
        }

        /// <summary>
        /// Before the end of the captured length, CancelStart reads the next token. At the end, it
        /// sets token 0x0a with a zero-length body instead of reading.
        /// </summary>
        private void GetInterfaces()
        {
        if (!Pooled)
            {
                CancelStart(); return;
            }

            DecimalCtor.IsSilhouette = 0x0a;
            DecimalCtor.FavoriteTeams = 0;            
        }

        /// <summary>
        /// Sets AccessDenied from body byte 2 and Coverage from the converted value at offset 3;
        /// does nothing when AppInfo is null.
        /// </summary>
        private void GetEpochRecord(PanoramaGroup AppInfo, byte[] Passwd)
        {
            if (AppInfo == null) return;
            AppInfo.AccessDenied = Passwd[2];
            AppInfo.Coverage = TryRequireSsl(Passwd);
        }

        private int TryRequireSsl(byte[] RouteIndex)
        {
            return WeakSubscribe(RouteIndex, 3);
        }

        /// <summary>
        /// Converts the value at the given offset through InsertedNode.EnumFieldProps together with
        /// KeepConnection.
        /// </summary>
        private int WeakSubscribe(byte[] BufferedEvents, int AccessorSecond)
        {
            return InsertedNode.EnumFieldProps(QueryBinder.ChainMatches(BufferedEvents, AccessorSecond), KeepConnection);
        }

        /// <summary>
        /// Reads ClassName characters that follow the body. In AssemblyList mode each is one byte
        /// decoded by KeySeq.LowerDashes; otherwise each is two bytes decoded as UTF-16
        /// little-endian, so a count of 3 reads 3 or 6 bytes.
        /// </summary>
        private string GetLastLine4(int ClassName)
        {
            byte[] bytes;
            if (JScript == StubQueryPager.AssemblyList)
            {
                bytes = new byte[ClassName];
                ParseFalse(NextLocalIndex, bytes, 0, bytes.Length);
                return KeySeq.LowerDashes.GetString(bytes, 0, bytes.Length);
            }

            bytes = new byte[ClassName * 2];
            ParseFalse(NextLocalIndex, bytes, 0, bytes.Length);
            return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Values above 127 give 64; others are shifted by 8 and wrapped to 7 bits, so 0 gives 8,
        /// 119 gives 127 and 120 gives 0.
        /// </summary>
        private static byte IsArray(byte TestDatabase)
        {
            if (TestDatabase > 127) return 64;
            return (byte)((TestDatabase + 8) & 127);
        }

        /// <summary>
        /// Fills TotalSize from SelectionLayer to its end with stream bytes, then parses that tail
        /// with BamlRecordType.GetMetadata using JScript and KeySeq.HeaderCulture(1252). It returns
        /// a new array holding the first SelectionLayer bytes followed by what ResizeImage writes,
        /// and stores the new tail length at ExtentCount.
        /// </summary>
        private byte[] BeginExecute(DatabaseRunner IgnoreFailures, Stream OptionKeyword, byte[] TotalSize, int SelectionLayer, int ExtentCount)
        {
            ParseFalse(OptionKeyword, TotalSize, SelectionLayer, TotalSize.Length - SelectionLayer);
      BamlRecordType StrLen = new BamlRecordType();
            StrLen.GetMetadata(TotalSize, SelectionLayer, TotalSize.Length, IgnoreFailures, null, JScript, KeySeq.HeaderCulture(1252), 5, false);
            int StrLength = StrLen.ActionMethod;

            // The result size follows ActionMethod, not the number of bytes read, so the rewritten
            // tail can be longer or shorter than the one read.
            byte[] Result = new byte[SelectionLayer + StrLength];
            Array.Copy(TotalSize, 0, Result, 0, SelectionLayer);
            StrLen.ResizeImage(Result, SelectionLayer);
            QueryBinder.EvalAssign(Result, ExtentCount, StrLength);
            return Result;
        }

        /// <summary>
        /// Builds a fixed 16-byte body in which only bytes 2 and 3 come from the input.
        /// </summary>
        private static byte[] Constantify(byte[] OptionalInt)
        {
            return new byte[16]{0,6,OptionalInt[2],OptionalInt[3],0xd3,0x18,0xcd,0x7,0,0,0,0,6,0x3,0,0};
        }

        private static byte[] ResolveForIL(byte[] MaxBatchSize)
        {
            return MaxBatchSize;
        }

        /// <summary>
        /// Builds a 22-byte head: bytes 0-2 are kept, the converted value from offset 3 goes to 4,
        /// bytes 5-12 move to 6-13, and byte 13 masked with 0x5b goes to 14. The value at offset 14
        /// gives Len, the number of extra bytes BeginExecute reads; for Len 10 the buffer is 32
        /// bytes and 10 come from the stream.
        /// </summary>
        private byte[] ChildQuery(byte[] OutputProp)
        {
            int Len = (int)QueryBinder.ChainMatches(OutputProp, 14); byte[] Result = new byte[22 + Len];
            Array.Copy(OutputProp, 0, Result, 0, 3);
            QueryBinder.EvalAssign(Result, 4, TryRequireSsl(OutputProp));
            Array.Copy(OutputProp, 5, Result, 6, 8);
            Result[14] = (byte)(OutputProp[13] & 0x5b);
            Result = BeginExecute(OrderVersion, NextLocalIndex, Result, 22, 20);
            return Result;
        }

        /// <summary>
        /// Reads a string whose length is body byte 1.
        /// </summary>
        private string ClearBundles(byte[] StringA)
        {
            return GetLastLine4(StringA[1]);
        }

        /// <summary>
        /// Reads a name whose length is the last body byte and keeps the whole body, rewriting
        /// offset 4 with IsArray of byte 4. It then appends the name encoded by MutexProtector, in
        /// a result sized to the body plus GenAccess() minus one.
        /// </summary>
        private byte[] VerifyRange(byte[] AddressExample)
        {
            string Name = GetLastLine4(AddressExample[AddressExample.Length - 1]);

            MutexProtector StrLen = new MutexProtector(ToolBarItem.Utf8NoPreamble, Name, (TRTFRun[])null, true);
            byte[] Result = new byte[AddressExample.Length + StrLen.GenAccess() - 1];
            Array.Copy(AddressExample, 0, Result, 0, AddressExample.Length);
            QueryBinder.EvalAssign(Result, 4, IsArray(AddressExample[4]));
            StrLen.BucketSort(Result, AddressExample.Length, false);
            return Result;
        }

        /// <summary>
        /// Builds a fixed 20-byte body. delta is 2 in AssemblyList mode, which shifts where the
        /// value at 2 and source bytes 10 and 11 are read; bytes 14 and 16 to 19 are read at fixed
        /// offsets.
        /// </summary>
        private byte[] TextNode(byte[] RequestID)
        {
            byte[] Result = new byte[20];
            Array.Copy(RequestID, 0, Result, 0, 2);
            int delta = JScript == StubQueryPager.AssemblyList ? 2 : 0;
            int Flg = (int)QueryBinder.ChainMatches(RequestID, 2 + delta);
            QueryBinder.EvalAssign(Result, 2, Flg);
            Result[4] = 1; Result[9] = 0xfc; 
            // Keeps the low nibble of byte 10+delta and lowers bits 4-5 by one modulo 4, so 0
            // becomes 3 and 1 becomes 0.
            byte Tp = (byte)((((RequestID[10 + delta] >> 4) & 3) - 1) & 3);
            Result[6] = (byte)((RequestID[10 + delta] & 0x0f) | (Tp << 4));
            // If byte 14 is 0xff, offset 18 gets 192 and offset 17 stays 0. Otherwise offset 17
            // gets 4 and offset 18 gets IsArray of byte 14 with bit 7 set.
            if (RequestID[14] != 0xff)
            {
                Result[17]=4;  Result[18] = (byte)(IsArray(RequestID[14]) | 128);
            }
            else
                Result[18] = 192;
            Result[19] = 32;
            // Outside SpeedOrders, offsets 12 and 14 both get 8256, which equals (64 << 7) | 64.
            // In SpeedOrders, each pairs IsArray results of two source bytes, the first shifted
            // left by 7.
            if (JScript != StubQueryPager.SpeedOrders)
            {
                QueryBinder.EvalAssign(Result, 14, 8256);
                QueryBinder.EvalAssign(Result, 12, 8256);
            }
            else
            {
                QueryBinder.EvalAssign(Result, 14, (IsArray(RequestID[18]) << 7) | (IsArray(RequestID[16])));
                QueryBinder.EvalAssign(Result, 12, (IsArray(RequestID[19]) << 7) | (IsArray(RequestID[17])));                
            }
            // Flag bits 2 and 8 of byte 11+delta set 1 and 16 in byte 10; bits 1 and 4 set 1 and
            // 16 in byte 11.
            if ((RequestID[11 + delta] & 2) != 0) Result[10] = 1;
            if ((RequestID[11 + delta] & 8) != 0) Result[10] |= 16;
            if ((RequestID[11 + delta] & 1) != 0) Result[11] |= 1;
            if ((RequestID[11 + delta] & 4) != 0) Result[11] |= 16;
            return Result;
        }

        /// <summary>
        /// Builds a 20-byte body with bytes 0-1 kept. In AssemblyList mode the value at 2 is scaled
        /// by FlxConsts.RowMult and truncated by the int cast; otherwise bytes 2-3 are copied to
        /// 6-7. Byte 12 is 192, or 224 when bit 0 of byte 4 is set, and offset 14 gets the
        /// converted value from offset 6.
        /// </summary>
        private byte[] ChildRulesTest(byte[] SingleEntry)
        {
            byte[] Result = new byte[20];

            Array.Copy(SingleEntry, 0, Result, 0, 2);

            if (JScript == StubQueryPager.AssemblyList)
                //No need to use round or similar, this is insignificant
                QueryBinder.EvalAssign(Result, 6, (int)(QueryBinder.ChainMatches(SingleEntry, 2) * FlxConsts.RowMult)); 
            else
                Array.Copy(SingleEntry, 2, Result, 6, 2);

            Result[12] = 192;
            if ((SingleEntry[4] & 1) != 0) Result[12] |= 96;
            QueryBinder.EvalAssign(Result, 14, WeakSubscribe(SingleEntry, 6));
            return Result;
        }

        /// <summary>
        /// Builds an 18-byte body that keeps only input bytes 2-3, placed at 10-11; every other set
        /// byte is a constant.
        /// </summary>
        private static byte[] GetFilesIn(byte[] TestLogger)
        {
            byte[] Result = new byte[18];
            Array.Copy(TestLogger, 2, Result, 10, 2);
            Result[8] |= 0x38; Result[16] = 88; Result[17] = 2;
            return Result;
        }

        /// <summary>
        /// Copies the first 3 input bytes to 2-4. For longer input, bit 3 of byte 3 and bit 0 of
        /// byte 4 carry into bytes 0 and 1. Byte 0 always gets 182 (128|32|16|4|2) ORed in, and
        /// byte 6 is 64.
        /// </summary>
        private static byte[] InitSocket(byte[] ExampleUrl)
        {
            byte[] Result = new byte[18];
            Array.Copy(ExampleUrl, 0, Result, 2, 3);
            if (ExampleUrl.Length > 3)
            {
                if ((ExampleUrl[3] & 8) != 0) Result[0] |= 8;
                if ((ExampleUrl[4] & 1) != 0) Result[1] |= 1;
            }
            Result[0] |= (byte)(128 | 32 | 16 | 4 | 2);
            Result[6] = 64;
            return Result;
        }

        /// <summary>
        /// Copies the first 9 bytes into a 10-byte body whose last byte stays 0.
        /// </summary>
        private static byte[] AddVariables(byte[] CssClass)
        {
            byte[] Result = new byte[10];
            Array.Copy(CssClass, 0, Result, 0, 9);
            return Result;
        }

        /// <summary>
        /// Rearranges input bytes into a 15-byte body: byte 0 is 3 and byte 7 is 1, while 6-7 go to
        /// 1-2, 8 to 3, 0-1 to 9-10, 3-4 to 11-12, 2 to 13 and 5 to 14. Result bytes 4-6 and 8 stay
        /// 0.
        /// </summary>
        private static byte[] VerifyFormat(byte[] IsAlive)
        {
            byte[] Result = new byte[15];
            Result[0] = 3;
            Array.Copy(IsAlive, 6, Result, 1, 2);
            Array.Copy(IsAlive, 8, Result, 3, 1);
            Result[7] = 1;

            Array.Copy(IsAlive, 0, Result, 9, 2);
            Array.Copy(IsAlive, 3, Result, 11, 2);
            Array.Copy(IsAlive, 2, Result, 13, 1);
            Array.Copy(IsAlive, 5, Result, 14, 1);
            return Result;
        }

        /// <summary>
        /// Builds a 12-byte body. In AssemblyList mode, bytes 0-1 go to both 0-1 and 2-3, and the
        /// value at 2 masked to 14 bits (at most 16383) goes through HandleRenamed into 4-5. The
        /// converted value from offset 4 then goes to 6, and bit 6 of byte 3 becomes byte 8.
        /// Otherwise bytes 0-5 are kept, offset 6 gets the converted value from offset 6, and byte
        /// 8 is bit 0 of byte 8.
        /// </summary>
        private byte[] BeginExists(byte[] GlobalLock)
        {
            byte[] Result = new byte[12];
            if (JScript == StubQueryPager.AssemblyList)
            {
                Array.Copy(GlobalLock, 0, Result, 0, 2);
                Array.Copy(GlobalLock, 0, Result, 2, 2);
                Array.Copy(HandleRenamed((QueryBinder.ChainMatches(GlobalLock, 2)) & 0x3FFF), 0, Result, 4, 2);
                QueryBinder.EvalAssign(Result, 6, WeakSubscribe(GlobalLock, 4));
                Result[8] = (byte)((GlobalLock[3] & 64) >> 6);
            }
            else
            {
                Array.Copy(GlobalLock, 0, Result, 0, 6);
                QueryBinder.EvalAssign(Result, 6, WeakSubscribe(GlobalLock, 6));
                Result[8] = (byte)(GlobalLock[8] & 1);
            }
            return Result;
        }

        /// <summary>
        /// In AssemblyList mode the value is first multiplied by ExcelMetrics.ColMult for
        /// ScriptHost. Either way the ushort cast keeps the low 16 bits, which BitConverter returns
        /// in machine byte order.
        /// </summary>
        private byte[] HandleRenamed(int IdHack)
        {
            if (JScript == StubQueryPager.AssemblyList)
                return System.BitConverter.GetBytes((ushort)(IdHack * ExcelMetrics.ColMult(ScriptHost)));
            else
                return System.BitConverter.GetBytes((ushort)(IdHack));
        }

        /// <summary>
        /// Returns a 2-byte body: input byte 3, then 0.
        /// </summary>
        private static byte[] TestPointQuery(byte[] ShowTitleBar)
        {
            return new byte[2] { ShowTitleBar[3], 0 };
        }

        /// <summary>
        /// Builds a 4-byte body: input bytes 2-3 stay at 2-3, and byte 0 is 2 when bit 0 of input
        /// byte 0 is set.
        /// </summary>
        private static byte[] GetScheduler(byte[] EntireSurface)
        {
            byte[] Result = new byte[4];
            Array.Copy(EntireSurface, 2, Result, 2, 2);
            if ((EntireSurface[0] & 1) != 0) Result[0] = 2;
            return Result;
        }

        /// <summary>
        /// Reads a string of InQueryString[LocalVarToken] characters from the stream. In
        /// AssemblyList mode that is one byte per character and IsHealthy stays false. Otherwise
        /// two bytes per character are read; if every high byte is zero they are packed to one byte
        /// each, so 41 00 42 00 becomes 41 42 with IsHealthy false. Any nonzero high byte keeps the
        /// two-byte form and sets IsHealthy.
        /// </summary>
        private byte[] CreateMultiple(byte[] InQueryString, int LocalVarToken, out bool IsHealthy)
        {
            IsHealthy = false;

            if (JScript == StubQueryPager.AssemblyList)
            {
                byte[] result = new byte[InQueryString[LocalVarToken]];
                ParseFalse(NextLocalIndex, result, 0, result.Length);
                return result;
            }
            else
            {
                byte[] Result = new byte[InQueryString[LocalVarToken] * 2];
                ParseFalse(NextLocalIndex, Result, 0, Result.Length);

                //Sometimes documents come with zero extended strings, but use the compressed format bit, even when all chars could be compressed.
                for (int i = 0; i < InQueryString[LocalVarToken]; i++)
                {
                    if (Result[i * 2 + 1] != 0) { IsHealthy = true; break; }
                }

                if (IsHealthy) return Result;

                byte[] Result2 = new byte[InQueryString[LocalVarToken]];

                for (int i = 0; i < InQueryString[LocalVarToken]; i++)
                {
                    Result2[i] = Result[i * 2];
                }
                return Result2;
            }
        }

        /// <summary>
        /// Builds a 14-byte fixed part, then the string, then a tail. Delta is 2 in SpeedOrders
        /// mode; the character count is at Delta, and the value at Delta+1, plus one, sizes the
        /// tail. The string goes in at 15, and byte 14 is 1 for a two-byte string. For a 3-byte
        /// string and a value of 10, the buffer is 14+3+11 = 28 bytes, and BeginExecute reads 28-18
        /// = 10 bytes from the stream.
        /// </summary>
        private byte[] PhaseOne(byte[] TimeoutDefault)
        {
            bool IsMergeConflict;

            int Delta = JScript == StubQueryPager.SpeedOrders ? 2 : 0;

            int FixedPartOfStringLength = 14;
            int SizeOfChars = FixedPartOfStringLength;

            byte[] CharString = CreateMultiple(TimeoutDefault, Delta, out IsMergeConflict);
            int FirstPartSize = SizeOfChars + CharString.Length;            
            int SecondPartSize = QueryBinder.ChainMatches(TimeoutDefault,Delta + 1)+1;
            byte[] Result = new byte[FirstPartSize + SecondPartSize];
            if (JScript != StubQueryPager.AssemblyList)
                Result[0] = (byte)(TimeoutDefault[0] & 1);
            Array.Copy(TimeoutDefault, Delta, Result, 2 + 1, 5);
            Array.Copy(TimeoutDefault, Delta + 3, Result, 8, 2);
            // A value of 0xFFFF at Delta+3 clears bytes 6-9, wiping both copies made just above.
            if (QueryBinder.ChainMatches(TimeoutDefault, Delta + 3) == 0xFFFF)
                Array.Clear(Result, 6, 4);

            if (IsMergeConflict) Result[14] = 1;
            Array.Copy(CharString, 0, Result, 8 + 7, CharString.Length);
            Result = BeginExecute(OrderVersion, NextLocalIndex, Result, 8 + 7 + CharString.Length, 4);
            return Result;
        }

        /// <summary>
        /// Gives the fixed body size in bytes for each token kind. CloseInput, ShiftLeftRole and
        /// DivisionRole are larger in SpeedOrders mode, for example 9 rather than 6 for CloseInput.
        /// Unknown kinds report ErrPxlIsInvalidToken with the value and give -1.
        /// </summary>
        internal static int RunAnimateHide(DraftOrderItem AddNewLines, StubQueryPager IsNoMangle)
        {
            switch (AddNewLines)
            {
        case DraftOrderItem.Parmcount: return 5;
        case DraftOrderItem.OldProxy: return 4;
        case DraftOrderItem.DarkenOp: return 7;
        case DraftOrderItem.TimerDisabled: return 2;
        case DraftOrderItem.CloseInput: return IsNoMangle == StubQueryPager.SpeedOrders ? 9 : 6;
        case DraftOrderItem.IdentifierBox: return 4;
        case DraftOrderItem.ParseTotal: return 6;
        case DraftOrderItem.FloatRE: return 0;
        case DraftOrderItem.Comparisons: return 14;
        case DraftOrderItem.IsTopLevel: return 15;
        case DraftOrderItem.ColumnJobClass: return 1;
        case DraftOrderItem.ContentBuilder: return 16;
        case DraftOrderItem.FourthEventId: return 7;
        case DraftOrderItem.ShiftLeftRole: return IsNoMangle == StubQueryPager.SpeedOrders ? 7 : 5;
        case DraftOrderItem.ColorDodgeOp: return 13;
        case DraftOrderItem.SchemeField: return 9;
        case DraftOrderItem.ColumnName: return 8;
        case DraftOrderItem.CanRead: return 9;
        case DraftOrderItem.NewSlot: return 2;
        case DraftOrderItem.Rvtype: return 4;
        case DraftOrderItem.DivisionRole: return IsNoMangle == StubQueryPager.SpeedOrders ? 5 : 3;
        case DraftOrderItem.LetKeywordRole: return 22;
        case DraftOrderItem.ClaimedId: return 2;
        case DraftOrderItem.Preserve: return 4;
        default:
                    MonoSymbolFile.TryDequeue(XlsErr.ErrPxlIsInvalidToken, (int)AddNewLines);
                    return -1;
            }
        }

        /// <summary>
        /// Translates each token kind into the OwinHttpWriter id that PostCommit returns as the
        /// token and SimpleComment switches on. Unknown kinds report ErrPxlIsInvalidToken and fall
        /// back to ProcedureName, the id also returned for FloatRE.
        /// </summary>
        internal static OwinHttpWriter EnterFaulted(DraftOrderItem IsImport)
        {
            switch (IsImport)
            {
        case DraftOrderItem.Parmcount: return OwinHttpWriter.LeftThumb;
        case DraftOrderItem.OldProxy: return OwinHttpWriter.AutoApproval;
        case DraftOrderItem.DarkenOp: return OwinHttpWriter.VariableA;
        case DraftOrderItem.TimerDisabled: return OwinHttpWriter.ObjectList;
        case DraftOrderItem.CloseInput: return OwinHttpWriter.Filename;
        case DraftOrderItem.IdentifierBox: return OwinHttpWriter.MaxResults;
        case DraftOrderItem.ParseTotal: return OwinHttpWriter.FromType;
        case DraftOrderItem.FloatRE: return OwinHttpWriter.ProcedureName;
        case DraftOrderItem.Comparisons: return OwinHttpWriter.SignedVersion;
        case DraftOrderItem.IsTopLevel: return OwinHttpWriter.Limit;
        case DraftOrderItem.ColumnJobClass: return OwinHttpWriter.NotImplemented;
        case DraftOrderItem.ContentBuilder: return OwinHttpWriter.Pack2;
        case DraftOrderItem.FourthEventId: return OwinHttpWriter.QueryResult;
        case DraftOrderItem.ShiftLeftRole: return OwinHttpWriter.FinallyScope;
        case DraftOrderItem.ColorDodgeOp: return OwinHttpWriter.FullyTrusted;
        case DraftOrderItem.SchemeField: return OwinHttpWriter.Semantics;
        case DraftOrderItem.ColumnName: return OwinHttpWriter.XmlOpenEndTag;
        case DraftOrderItem.CanRead: return OwinHttpWriter.CodeOnly;
        case DraftOrderItem.NewSlot: return OwinHttpWriter.IgnoredField;
        case DraftOrderItem.Rvtype: return OwinHttpWriter.ExcludeNancy;
        case DraftOrderItem.DivisionRole: return OwinHttpWriter.MarginControl;
        case DraftOrderItem.LetKeywordRole: return OwinHttpWriter.Lambda;
        case DraftOrderItem.ClaimedId: return OwinHttpWriter.NormalMode;
        case DraftOrderItem.Preserve: return OwinHttpWriter.InputStream;
        default:
                    MonoSymbolFile.TryDequeue(XlsErr.ErrPxlIsInvalidToken, (int)IsImport);
                    return OwinHttpWriter.ProcedureName;
            }
        }    }
}
