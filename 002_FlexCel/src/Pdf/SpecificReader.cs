/*
 * Encodes text for a PDF Type0 font with Identity-H encoding, writing each glyph as a two-byte
 * big-endian code and emitting the font's objects. Text enters through PopContext or GetLogger.
 * Every code passes through GetSql, which records it in SetKeywordRole for the ToUnicode data and
 * in RunWith for the width entries. When Cookietype is non-empty and KnownTypes.ReadFile() is
 * true, characters first become AssetLink pairs and go through a SymbolWriter, whose output is
 * split into positioned runs. BitwiseXor must run before CheckLiteral, because it reserves the
 * object numbers that CheckLiteral and UnregisterAll write.
 */
using System;
using System.Globalization;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal  class SpecificReader: OrderExpired
    {
        #region Variables
        /// <summary>
        /// Gets every emitted code with its source through InternalCreate. Its IsSassOrScss output
        /// becomes the ToUnicode mapping when PaddingPattern.Reader3 is null.
        /// </summary>
        private  readonly IsEvent SetKeywordRole;
        /// <summary>
        /// Gets every emitted code with its OpenConnection value through DoMouseMove. Its
        /// GenerateClass and NoCallback results become the DW and W entries.
        /// </summary>
        private  readonly UnassignSeat RunWith;
        /// <summary>
        /// True only for TFontSubset.Subset. It decides whether BitwiseXor reserves two extra
        /// object numbers, and it is passed to EmitOperation and GenerateItems.
        /// </summary>
        private  readonly bool Simple;
        #region Cache for reuse
        /// <summary>
        /// Object numbers reserved once by BitwiseXor. FWasInlined also acts as the "already
        /// reserved" flag while it is still 0. Startsym and LoggedInName stay 0 unless Simple is
        /// true.
        /// </summary>
        private int FWasInlined;
        private int StatePressed;
        private int Inspector;
        private int Md5Mismatch;
        private int Startsym;
        private int LoggedInName;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Parameters other than Diabetes go straight to the base class. Diabetes only sets Simple.
        /// </summary>
        public SpecificReader(TUIFont Experience, int SubscriptionID, TFontSubset Diabetes, bool Fire, bool NSMString, PointData CalendarReader, TUIFontStyle IsUsed, TransformData Frame):
            base(Experience, SubscriptionID, Fire, NSMString, CalendarReader, IsUsed, Frame)
        {
            RunWith = new  UnassignSeat();
            SetKeywordRole = new  IsEvent();
            Simple = Diabetes == TFontSubset.Subset;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Written as the /Encoding of the Type0 font.
        /// </summary>
        private  static string DerivedFrom
        {
            get
            {
                return TPdfTokens.GetString(TPdfToken.IdentityHName);
            }
        }
        /// <summary>
        /// Stores the low 16 bits of UseLock big-endian at FactoryFunc. For example, 0x1234 gives
        /// bytes 0x12, 0x34, and 70000 (0x11170) gives 0x11, 0x70 because the higher bits are
        /// dropped.
        /// </summary>
        internal  static void OraclePaging(byte[] ActualRow, int  FactoryFunc, int  UseLock) 
        {
            ActualRow[FactoryFunc + 1] = unchecked((byte)UseLock);
            ActualRow[FactoryFunc] = unchecked((byte)(UseLock >> 8));
        }

        /// <summary>
        /// Uses the shaping path when a non-empty Cookietype exists and KnownTypes.ReadFile() is
        /// true. Otherwise it falls back to the base GetPrimaryKey, which is the only place
        /// ExistingWindow is used.
        /// </summary>
        internal override  LoadStopped PopContext(ConfirmOrder FamilyList, int  DeviceReturn, int  SymbolStart, bool  ExistingWindow)
        {
            if (FamilyList.Cookietype != null && FamilyList.Cookietype.Length > 0 && KnownTypes.ReadFile())
            {
                AssetLink[] Lots = WeekPlatform(FamilyList.Secondary, DeviceReturn, SymbolStart);
                return NewRow(Lots, FamilyList.Cookietype, FamilyList.Delete3);
            }

            return GetPrimaryKey(FamilyList, DeviceReturn, SymbolStart, ExistingWindow);
        }

        /// <summary>
        /// Shapes the pairs, writes two bytes per output entry into one buffer, then cuts that
        /// buffer into runs. Each run becomes an InsertFlags holding the run's bytes, the starting
        /// entry's two offsets, the summed OpenConnection values, and the summed WhiteSpace and
        /// LoopLocalsVar values. All except the OpenConnection sums are scaled by 1000 /
        /// KnownTypes.UpdateUrl, so 512 with UpdateUrl 2048 becomes 250.
        /// </summary>
        private  LoadStopped NewRow(AssetLink[] Username, Magazine[] WindowStart, Magazine[] WhiteSpaceCount)
        {
            SymbolWriter GroupName = SaveCheckOutOrder(Username, WindowStart, WhiteSpaceCount);
            GroupName.ResolveDbPath();

            HasValue(GroupName);
            GroupName.TestSetWrapped();
            // Sized from TestRegister as read after ResolveDbPath, HasValue and TestSetWrapped
            // have run, at two bytes per entry.
            byte[] ResultMust = new  byte[2 * GroupName.TestRegister];

            int  Pallet = 0;
            double  CrossTraffic = 0;
            double  PatternsTrigger = 0;
            double  FirstProductName = 0;
            double  FirstByType = 0;
            double  EnterScrollTime = 0;
            LoadStopped HasSpeaker = new  LoadStopped();
            for (int  UnionParams = 0; UnionParams < GroupName.TestRegister; UnionParams++)
            {
                ushort  SpanStr = GroupName.AsOperator(UnionParams);
                GetSql(ResultMust, 2 * UnionParams, GroupName.CloneStream(UnionParams), SpanStr);

                // A run starts at an entry whose offsets differ from the previous one, or right
                // after an entry whose AInteger is set. The entry at index 0 only starts a run
                // when its DBDatabase is true.
                if (IsEndToken(GroupName, UnionParams) || (UnionParams > 0 && GroupName.VolatileRead(UnionParams - 1).AInteger))
                {
                    // Skips emitting an empty run when the break falls at index 0.
                    if (Pallet < UnionParams)
                    {
                        HasSpeaker.Binary.Add(new  InsertFlags(FastSerializer.EmitEvents(ResultMust, false, 2 * Pallet, (UnionParams - Pallet) * 2), CrossTraffic, PatternsTrigger, FirstProductName, FirstByType, 0, EnterScrollTime));
                    }
                    // The new run takes its offsets from the entry that started it. The
                    // accumulators are reset before that entry's own values are added below.
                    CrossTraffic = GroupName.VolatileRead(UnionParams).DetermineMode * 1000.0 / KnownTypes.UpdateUrl;
                    PatternsTrigger = GroupName.VolatileRead(UnionParams).HmacSha256 * 1000.0 / KnownTypes.UpdateUrl;
                    FirstProductName = 0;
                    FirstByType = 0;
                    EnterScrollTime = 0;

                    Pallet = UnionParams;
                }
                FirstProductName += KnownTypes.OpenConnection(SpanStr);
                FirstByType += GroupName.VolatileRead(UnionParams).WhiteSpace * 1000.0 / KnownTypes.UpdateUrl;
                EnterScrollTime += GroupName.VolatileRead(UnionParams).LoopLocalsVar * 1000.0 / KnownTypes.UpdateUrl;
            }
            // Flushes the last run. With 5 entries and a break at 3, the loop emits entries 0–2
            // (bytes 0–5) and this emits entries 3–4 (bytes 6–9). With no entries Pallet equals
            // TestRegister, so nothing is added.
            if (Pallet < GroupName.TestRegister)
            {
                int  IsMultiwordExpression = GroupName.TestRegister;
                HasSpeaker.Binary.Add(new  InsertFlags(FastSerializer.EmitEvents(ResultMust, false, 2 * Pallet, (IsMultiwordExpression - Pallet) * 2), CrossTraffic, PatternsTrigger, FirstProductName, FirstByType, 0, EnterScrollTime));
            }

            return HasSpeaker;
        }

        /// <summary>
        /// Index 0 answers with its own DBDatabase. Any later index is an end when DetermineMode or
        /// HmacSha256 differs from the entry before it.
        /// </summary>
        public static bool IsEndToken(SymbolWriter NodeSubset, int  GroupRankFilter)
        {
            CloudsData OpenWord = NodeSubset.VolatileRead(GroupRankFilter);
            if (GroupRankFilter == 0) return OpenWord.DBDatabase;
            CloudsData FinalStat = NodeSubset.VolatileRead(GroupRankFilter - 1);
            return (OpenWord.DetermineMode != FinalStat.DetermineMode || OpenWord.HmacSha256 != FinalStat.HmacSha256);
        }

        /// <summary>
        /// KnownTypes.GetKeyNames runs before the writer is built, and GetNextElement receives the
        /// new writer before it is returned.
        /// </summary>
        private  SymbolWriter SaveCheckOutOrder(AssetLink[] SetUserAvatar, Magazine[] IsRemote, Magazine[] DateIsFuture)
        {
            KnownTypes.GetKeyNames();
            SymbolWriter MimeStatus = new  SymbolWriter(SetUserAvatar, IsRemote, DateIsFuture);
            KnownTypes.GetNextElement(MimeStatus);

            return MimeStatus;
        }

        /// <summary>
        /// Non-shaping encoding of Overrides characters from OutOfRow. Where FakeProcessor.HttpUrl
        /// is true, two characters give one value and the index advances by 2. The buffer assumes
        /// one code per character and is trimmed afterwards: 3 characters with one pair give 2
        /// codes, and 6 bytes shrink to 4.
        /// </summary>
        protected override  byte[] GetLogger(string  Stereo, int  OutOfRow, int  Overrides)
        {
            byte[] Monitor = new  byte[2 * Overrides];
            int  TrackingActivatedMoves = OutOfRow;
            int  BlogSite = 0;
            while (TrackingActivatedMoves < OutOfRow + Overrides)
            {
                if (FakeProcessor.HttpUrl(Stereo, TrackingActivatedMoves))
                {
                    int  IsFirstRun = FakeProcessor.BitwiseAndTest(Stereo, TrackingActivatedMoves);
                    int  Styles = KnownTypes.TestExists(IsFirstRun, true  , PTableFile, IsDateTime);
                    GetSql(Monitor, BlogSite, new  FakeLogger(IsFirstRun), Styles);
                    BlogSite += 2;
                    TrackingActivatedMoves += 2;
                }
                else
                {
                    int  AcceptsPrompts = KnownTypes.TestExists(Stereo[TrackingActivatedMoves], true  , PTableFile, IsDateTime);
                    GetSql(Monitor, BlogSite, new  FakeLogger((int)Stereo[TrackingActivatedMoves]), AcceptsPrompts);
                    BlogSite += 2;
                    TrackingActivatedMoves = TrackingActivatedMoves + 1;
                }
            }
            if (BlogSite < Monitor.Length) Array.Resize(ref Monitor, BlogSite);
            return Monitor;
        }

        /// <summary>
        /// Maps the value through PaddingPattern.GetAllValues, writes the result at PayloadInfo,
        /// and records it in both collectors. Convert.ToUInt16 throws OverflowException for results
        /// outside 0–65535.
        /// </summary>
        private  void GetSql(byte[] VersionOne, int  PayloadInfo, FakeLogger WideToSpanSide, int  Posted)
        {
            int  OrderDeliveryId = PaddingPattern.GetAllValues(Posted, WideToSpanSide);
            OraclePaging(VersionOne, PayloadInfo, OrderDeliveryId);
            SetKeywordRole.InternalCreate(OrderDeliveryId, WideToSpanSide);

            RunWith.DoMouseMove(Convert.ToUInt16(OrderDeliveryId), KnownTypes.OpenConnection(Posted));
        }

        /// <summary>
        /// Builds the (glyph, character value) pairs the shaper consumes, using the same
        /// two-character rule as GetLogger. The array is trimmed to the number of pairs made.
        /// </summary>
        private  AssetLink[] WeekPlatform(string  AnotherError, int  NoReceipt, int  ColumnJobClass)
        {
            AssetLink[] ResultMust = new  AssetLink[2 * ColumnJobClass];

            int  HasSummary = NoReceipt;
            int  EnableBreak = 0;
            while (HasSummary < NoReceipt + ColumnJobClass)
            {
                if (FakeProcessor.HttpUrl(AnotherError, HasSummary))
                {
                    int  EndDate = FakeProcessor.BitwiseAndTest(AnotherError, HasSummary);
                    int  RepliesPrompt = KnownTypes.TestExists(EndDate, true  , PTableFile, IsDateTime);
                    ResultMust[EnableBreak] = new  AssetLink(Convert.ToUInt16(RepliesPrompt), EndDate);
                    EnableBreak++;
                    HasSummary += 2;
                }
                else
                {
                    int  RetentionTime = KnownTypes.TestExists(AnotherError[HasSummary], true  , PTableFile, IsDateTime);
                    ResultMust[EnableBreak] = new  AssetLink(Convert.ToUInt16(RetentionTime), (int)AnotherError[HasSummary]);
                    EnableBreak++;
                    HasSummary = HasSummary + 1;
                }
            }
            if (EnableBreak < ResultMust.Length) Array.Resize(ref ResultMust, EnableBreak);
            return ResultMust;
        }

        private  void HasValue(SymbolWriter AllFoldings)
        {
           KnownTypes.GetCountBasic(AllFoldings);
        }
        #endregion

        /// <summary>
        /// Returns the width of TipList characters starting at HasBorder, summing the shaped
        /// advances and whatever KnownTypes.TestException returns for the glyph list.
        /// </summary>
        public override  double ReadBlob(ConfirmOrder NewPageFormat, bool  UseVbscriptCloseTag, int  HasBorder, int  TipList)
        {
            // Width is measured in 1000-unit em space. When shaping is used, the advances of every
            // glyph are added here.
            bool[] IsNotNsbLocked = new  bool[TipList];
            int[] ReadLines;

            double  WriteXlsFile = 0;

            if (NewPageFormat.Cookietype != null && NewPageFormat.Cookietype.Length > 0 && KnownTypes.ReadFile())
            {
                int  TotalRates = 0;
                AssetLink[] IsWithinMarginOfError = new  AssetLink[TipList];
                // Characters for which GetPageHtml is true are left out of the shaper input.
                for(int  FlashResMatch = 0; FlashResMatch < TipList; FlashResMatch++)
                {
                    if (!FakeProcessor.GetPageHtml(NewPageFormat.Secondary, FlashResMatch, HasBorder))
                    {
                        int  UploadLink = FakeProcessor.BitwiseAndTest(NewPageFormat.Secondary, HasBorder + FlashResMatch);
                        IsWithinMarginOfError[TotalRates] = new AssetLink(Convert.ToUInt16(KnownTypes.TestExists(UploadLink, true  , PTableFile, IsDateTime)), UploadLink);
                        TotalRates = TotalRates + 1;
                    }
                }
                // Trims the array so the SymbolWriter sees only the pairs actually filled.
                if (TotalRates < IsWithinMarginOfError.Length) Array.Resize(ref IsWithinMarginOfError, TotalRates);
                SymbolWriter MemberOf = SaveCheckOutOrder(IsWithinMarginOfError, NewPageFormat.Cookietype, NewPageFormat.Delete3);
                MemberOf.ResolveDbPath();

                HasValue(MemberOf);
                int  LastUPN;
                MemberOf.TestSetWrapped();
                for (int  CommaPos = 0; CommaPos < MemberOf.TestRegister; CommaPos++)
                {
                    WriteXlsFile += MemberOf.VolatileRead(CommaPos).WhiteSpace * 1000.0 / KnownTypes.UpdateUrl;
                }
                LastUPN = MemberOf.TestRegister;

                // Both arrays are resized to the shaped entry count. The flag array is left all
                // false here, so TestException receives no marked entries on this path.
                ReadLines = new  int[LastUPN];
                IsNotNsbLocked = new  bool[LastUPN];

                for (int  FLAGSINRTF = 0; FLAGSINRTF < ReadLines.Length; FLAGSINRTF++)
                {
                    ReadLines[FLAGSINRTF] = MemberOf.AsOperator(FLAGSINRTF);
                }
            }
            else
            {
                // Without shaping, there is one glyph per character. Entries for which GetPageHtml
                // is true get glyph 0 and a true flag.
                ReadLines = new  int[TipList];
                IsNotNsbLocked = new  bool[TipList];

                for (int  CustomerTotals = 0; CustomerTotals < TipList; CustomerTotals++)
                {
                    if (FakeProcessor.GetPageHtml(NewPageFormat.Secondary, HasBorder + CustomerTotals, 0))
                    {
                        IsNotNsbLocked[CustomerTotals] = true;
                        ReadLines[CustomerTotals] = 0;
                    }
                    else
                    {
                        int  FolderIcon = FakeProcessor.BitwiseAndTest(NewPageFormat.Secondary, HasBorder + CustomerTotals);
                        ReadLines[CustomerTotals] = KnownTypes.TestExists(FolderIcon, true  , PTableFile, IsDateTime);
                    }
                }
            }

            return WriteXlsFile + KnownTypes.TestException(ReadLines, UseVbscriptCloseTag, IsNotNsbLocked);

        }

        /// <summary>
        /// The base class runs first. The guard makes repeat calls keep the numbers already
        /// reserved, and the reservation order fixes which number each object gets.
        /// </summary>
        public override  void BitwiseXor(Int32JsonToken TypeSource, ReadOnlySet ChangeStartTime)
        {
            base.BitwiseXor(TypeSource, ChangeStartTime);
            if (FWasInlined <= 0)
            {
                FWasInlined = ChangeStartTime.BeforeStart();
                StatePressed = ChangeStartTime.BeforeStart();
                Inspector = ChangeStartTime.BeforeStart();
                Md5Mismatch = ChangeStartTime.BeforeStart();
                if (Simple)
                {
                    Startsym = ChangeStartTime.BeforeStart();
                    LoggedInName = ChangeStartTime.BeforeStart();
                }
            }
        }

        /// <summary>
        /// Writes the DW entry from RunWith.GenerateClass and the W entry from RunWith.NoCallback,
        /// so every GetSql call must happen before this.
        /// </summary>
        private  void AddGasDaemon(Int32JsonToken DocsMode)
        {
            TypePair.ParseIndexer(DocsMode, TPdfToken.DWName, RunWith.GenerateClass());
            TypePair.GetModuleList(DocsMode, TPdfToken.WName, RunWith.NoCallback());
        }

        /// <summary>
        /// Writes three parts in order. First the Type0 font object under RecursionLimit, pointing
        /// to the descendant font (StatePressed) and the ToUnicode stream (Inspector). Then the
        /// descendant font object under StatePressed, pointing to the descriptor (FWasInlined).
        /// Then the ToUnicode data and the descriptor objects.
        /// </summary>
        public override  void CheckLiteral(Int32JsonToken ShowResult, ReadOnlySet ModifiedName)
        {
            #region Front
            CaptureProxy.IanaToWindows(ModifiedName, ShowResult, RecursionLimit);
            TypePair.GetMethodProps(ShowResult);

            TypePair.DoFind(ShowResult, TPdfToken.TypeName, TPdfToken.FontName);
            TypePair.DoFind(ShowResult, TPdfToken.SubtypeName, TPdfToken.Type0Name);

            TypePair.GetModuleList(ShowResult, TPdfToken.BaseFontName, EmitOperation(true, Simple));
            TypePair.GetModuleList(ShowResult, TPdfToken.EncodingName, DerivedFrom);
            TypePair.GetModuleList(ShowResult, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + CaptureProxy.OnDeleteLine(StatePressed) + TPdfTokens.GetString(TPdfToken.CloseArray));
            TypePair.GetModuleList(ShowResult, TPdfToken.ToUnicodeName, CaptureProxy.OnDeleteLine(Inspector));

            TypePair.SetMaxScan(ShowResult);
            CaptureProxy.TestSave(ShowResult);

            CaptureProxy.IanaToWindows(ModifiedName, ShowResult, StatePressed);
            TypePair.GetMethodProps(ShowResult);

            TypePair.DoFind(ShowResult, TPdfToken.TypeName, TPdfToken.FontName);
            // OldPlan selects the CIDFontType0Name subtype. Otherwise the Type0SubtypeName token
            // is written.
            TPdfToken SubtypeNameSub = OldPlan ? TPdfToken.CIDFontType0Name : TPdfToken.Type0SubtypeName;
            TypePair.DoFind(ShowResult, TPdfToken.SubtypeName, SubtypeNameSub);

            TypePair.GetModuleList(ShowResult, TPdfToken.BaseFontName, EmitOperation(true, Simple));

            CurrentChain.TestSelectMany(ShowResult, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
            CurrentChain.TestSelectMany(ShowResult, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));

            AddGasDaemon(ShowResult);

            TypePair.GetModuleList(ShowResult, TPdfToken.FontDescriptorName, CaptureProxy.OnDeleteLine(this.FWasInlined));
            TypePair.SetMaxScan(ShowResult);
            CaptureProxy.TestSave(ShowResult);
            #endregion

            // The Data part follows after these calls. GenerateItems gets the descriptor number
            // and the two numbers that are reserved only when Simple is true.
            ShowResult.GetJsonText(ModifiedName);
            UnregisterAll(ShowResult, ModifiedName);
            GenerateItems(ShowResult, this.FWasInlined, this.Startsym, this.LoggedInName, ModifiedName, true  , Simple);
        }

        /// <summary>
        /// Writes the ToUnicode stream as object Inspector, with its length in a separate object
        /// Md5Mismatch. The length is the change in IsAccessor across the content: 1000 before and
        /// 1480 after writes "480" in invariant culture.
        /// </summary>
        private  void UnregisterAll(Int32JsonToken DotNewPark, ReadOnlySet GetHttpParam)
        {
            #region Data

            CaptureProxy.IanaToWindows(GetHttpParam, DotNewPark, this.Inspector);
            RemoveAssembly.GetFields(DotNewPark, this.Md5Mismatch, LineMiddle);

            long  CurrentDest = DotNewPark.IsAccessor;
            bool  ServerHasBeenSet = DotNewPark.BeginColumn;
            try
            {
                // BeginColumn is set to LineMiddle only while the content is written. The finally
                // block restores it even if writing throws.
                DotNewPark.BeginColumn = LineMiddle;
                GetUseHtml5(DotNewPark);
            }
            finally
            {
                DotNewPark.BeginColumn = ServerHasBeenSet;
            }

            long  BlogInPage = DotNewPark.IsAccessor;
            RemoveAssembly.IsHtmlResponse(DotNewPark);
            CaptureProxy.TestSave(DotNewPark);
            #endregion

            CaptureProxy.IanaToWindows(GetHttpParam, DotNewPark, this.Md5Mismatch);
            CurrentChain.TestSelectMany(DotNewPark, (BlogInPage - CurrentDest).ToString(CultureInfo.InvariantCulture));
            CaptureProxy.TestSave(DotNewPark);
        }

        /// <summary>
        /// Writes the fixed header text, then the code mappings, then the fixed trailer. Carriage
        /// returns are removed from the fixed text so only line feeds remain. The mappings come
        /// from Reader3.XOffsetBasis when Reader3 is set, otherwise from SetKeywordRole.
        /// </summary>
        private  void GetUseHtml5(Int32JsonToken TheTags)
        {
            string  CronTrigger = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
            CurrentChain.TestSelectMany(TheTags, CronTrigger);

            if (PaddingPattern.Reader3 != null)
            {
                CurrentChain.TestSelectMany(TheTags, PaddingPattern.Reader3.XOffsetBasis.IsSassOrScss());
            }
            else
            {
                CurrentChain.TestSelectMany(TheTags, SetKeywordRole.IsSassOrScss());
            }

            CronTrigger = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
            CurrentChain.TestSelectMany(TheTags, CronTrigger);
        }

        /// <summary>
        /// Returns a bit mask with the first Reader3.Handle bits set, filled from the high bit of
        /// each byte. Reader3 must be set. For Handle 10 there are 2 bytes: 255, then 255 &lt;&lt;
        /// 6 cut to 0xC0. For Handle 8 there is one byte, 255. For Handle 0 there is one byte, 0,
        /// since (-1)/8 is 0 and (-1)%8+1 is 0.
        /// </summary>
        public override  byte[] NormalIf3()
        {
            byte[] NSMString = new  byte[(PaddingPattern.Reader3.Handle - 1) / 8 + 1];
            for (int  HasFields = 0; HasFields < NSMString.Length - 1; HasFields++)
            {
                NSMString[HasFields] = 255;
            }
            int  BackInHistory = (PaddingPattern.Reader3.Handle - 1) % 8 + 1;
            NSMString[NSMString.Length - 1] = unchecked((byte)(255 << (8 - BackInHistory)));

            return NSMString;

        }
    }

}
