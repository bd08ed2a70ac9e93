/*
 * Defines the handlers that the table walkers call, together with the lookup helpers they share.
 * Every HostExpr override shown starts by mapping the value at position 0 of the RegistryImport
 * through Wrapped, and gives up on a negative index. They then either rewrite positions, or apply
 * stored values through SearchAddress.EndScope and VpathSym32.ParseServers. OAuthUtilities,
 * through BsonToken, passes control back into ArrayForeach entries with a nesting count, so
 * handlers can call other handlers up to ActivityBase.Shipped levels deep. Each jagged table must
 * be allocated by its sizing method before the methods that fill its slots, because those methods
 * index into it directly.
 */
using System;
using System.Collections;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Wrapped turns a value into an index into the subclass's own tables. A negative result means
    /// the value is not listed, and every override then returns false without touching the
    /// registry.
    /// </summary>
    internal abstract class HostExpr : ActivityBase
    {
        internal MockDbFactory Wrapped;
        
    }
    internal class BsonChunk : HostExpr
    {
        public int ColumnCalendar;
        public override bool PrepareAsync(RegistryImport AddinManager, ArrayForeach CustomerName, int ReadRole, NotNullAdapter NSDiag, ushort FormatMessage)
        {
            if (Wrapped.GetException(AddinManager.RunQasm(0)) < 0) return false;
            // Replaces position 0 with the value plus ColumnCalendar, cast to ushort so the sum
            // wraps: value 10 with 5 gives 15, and value 1 with -3 gives (ushort)(-2) = 65534.
            AddinManager.FindNestedType(0, (ushort)(AddinManager.RunQasm(0) + this.ColumnCalendar));
            return true;
        }
    }
    internal class OutlookService : HostExpr
    {
        /// <summary>
        /// Replacement sequences indexed by the Wrapped index. InsertMany must size the array
        /// before DoBothEdges fills a slot, and a slot left unset stays null.
        /// </summary>
        private ushort[][] NSpinOrbitals;

        internal void InsertMany(int CurrentPolicy)
        {
            NSpinOrbitals = new ushort[CurrentPolicy][];
        }

        internal void DoBothEdges(int TimeStamp, ushort[] ItemsMoved)
        {
            NSpinOrbitals[TimeStamp] = ItemsMoved;
        }

        public override bool PrepareAsync(RegistryImport RChevron, ArrayForeach Javascript, int RetentionDays, NotNullAdapter BeepCount, ushort CountyName)
        {
            int Ec = Wrapped.GetException(RChevron.RunQasm(0));
            // Wrapped may list more values than there are sequences, so the index is checked
            // against the table as well as for a negative result.
            if (Ec < 0 || Ec >= NSpinOrbitals.Length) return false;
            RChevron.ExpandCapacity(0, NSpinOrbitals[Ec]);
            return true;
        }
    }
    internal class BackingField : HostExpr
    {

        /// <summary>
        /// Event7[i] holds the DtoSubObject entries tried for Wrapped index i. ReadUnicode sizes
        /// the outer array, ToProper sizes each row, and ClearAllState fills one cell.
        /// </summary>
        private DtoSubObject[][] Event7;
        internal void ReadUnicode(int HasBody)
        {
            Event7 = new DtoSubObject[HasBody][];
        }

        internal void ToProper(int FaultedReason, int HasConstraints)
        {
            Event7[FaultedReason] = new DtoSubObject[HasConstraints];
        }

        internal void ClearAllState(int ModeKind, int RBracketToken, ushort[] CopiedFiles, ushort UserMapper)
        {
            Event7[ModeKind][RBracketToken] = new DtoSubObject(CopiedFiles, UserMapper);
        }

        public override bool PrepareAsync(RegistryImport BodyOnly, ArrayForeach Threshold, int MinVersion, NotNullAdapter CategoryName, ushort TempDirectory)
        {
            int Ec = Wrapped.GetException(BodyOnly.RunQasm(0));
            if (Ec < 0 || Ec >= Event7.Length) return false;
            DtoSubObject[] Clauses = Event7[Ec];
            // Entries are tried in row order and the first whose AfterRollback succeeds wins, so
            // earlier entries take priority over later ones that would also match.
            for (int i = 0; i < Clauses.Length; i++)
            {
                int PrivateValue;
                if (Clauses[i].AfterRollback(BodyOnly, 1, CategoryName, TempDirectory, out PrivateValue))
                {
                    // The span passed is one more than FHasSEH.Length, for example 3 when FHasSEH
                    // has 2 entries, and the PrivateValue reported by AfterRollback goes with it.
                    BodyOnly.GetSystemStats(0, PrivateValue, Clauses[i].FHasSEH.Length + 1, Clauses[i].OpenAlways, CategoryName, TempDirectory);
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Maps one ushort to another; each subclass decides what an unmapped value gives.
    /// </summary>
    internal abstract class MainDialog
    {
        internal abstract ushort GetPrecision(ushort IsFooBarred);
    }
    internal class BuildsSample : MainDialog
    {
        internal ushort CbSyms;
        internal ushort[] StatusIcon;

        internal void GetLength(int NumberOfYields)
        {
            StatusIcon = new ushort[NumberOfYields];
        }

        internal void GetPoints2(int MemberFinder, ushort EventTimestamp)
        {
            StatusIcon[MemberFinder] = EventTimestamp;
        }

        internal override ushort GetPrecision(ushort Weight)
        {
            // Both operands are promoted to int, so a Weight below CbSyms is caught by the first
            // test instead of wrapping. With CbSyms 10 and three entries, 12 gives StatusIcon[2],
            // while 9 and 13 give 0, the same as a stored 0.
            if (Weight < CbSyms || (Weight - CbSyms) >= StatusIcon.Length) return 0;
            return StatusIcon[Weight - CbSyms];
        }
        
    }
    internal struct UIRequest
    {
        public ushort EndColumnKey;
        public ushort SpinInLow;
        public ushort Qubitization;

        public UIRequest(ushort NameStyle, ushort LowerCase, ushort NLogDir)
        {
            EndColumnKey = NameStyle;
            SpinInLow = LowerCase;
            Qubitization = NLogDir;
        }
    }
    /// <summary>
    /// Orders UIRequest values as ranges from EndColumnKey to SpinInLow, and reports 0 when two
    /// ranges overlap. This lets a binary search with a one-value probe find the range that holds
    /// it: (7,7) against (5,9) gives 0, and against (10,20) gives -1.
    /// </summary>
    internal class BulkReadResult : IComparer<UIRequest>
    {
        public int Compare(UIRequest IntegralSets, UIRequest TraceLog)
        {
            if (IntegralSets.SpinInLow < TraceLog.EndColumnKey) return -1;
            if (TraceLog.SpinInLow < IntegralSets.EndColumnKey) return 1;
            return 0;
        }
        /// <summary>
        /// The comparer has no fields, so this one shared instance serves every search.
        /// </summary>
        public static BulkReadResult ShowNextEvent = new BulkReadResult();
    }
    internal class BsonToken : HostExpr
    {
        /// <summary>
        /// Runs the handlers of each record's ArrayForeach entry one nesting level deeper. A record
        /// whose SEMICOLON is not below CodeValue2 is skipped without error, and for each record
        /// only the first handler returning true takes effect.
        /// </summary>
        protected void CreateTableOk(FixedBufferPtr[] WriteState, RegistryImport IntProperty2, ArrayForeach NeedDetail, int Dialogs, int IsUnknownBang, NotNullAdapter Topics)
        {
            // Depth is 0 at the table walkers and grows by one per nested call, so a handler
            // deeper than 100 levels that tries to nest further throws here instead of recursing
            // on.
            if (Dialogs > ActivityBase.Shipped) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

            for (int i = 0; i < WriteState.Length; i++)
            {
                FixedBufferPtr Record = WriteState[i];
                if (Record.SEMICOLON < NeedDetail.CodeValue2)
                {
                    PowerSetting tmp = NeedDetail[Record.SEMICOLON];
                    for (int j = 0; j < tmp.DarkGoldenrod.Length; j++)
                    {
                        ActivityBase Item = tmp.DarkGoldenrod[j];
                        if (Item != null && Item.PrepareAsync(IntProperty2, NeedDetail, Dialogs + 1, Topics, tmp.IsSending))
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same walk as CreateTableOk, but through DequeueAsync, carrying RequestEmail and
        /// OrderVersion down to the nested handlers; BirthdayDT is only used after the loop.
        /// </summary>
        protected void TestMaxLocal(FixedBufferPtr[] ToggleButton, RegistryImport IsDefType, ArrayForeach IsTableEntity, int CommandName, int BirthdayDT, int[] RequestEmail, int OrderVersion, NotNullAdapter TestStreamName)
        {
            if (CommandName > ActivityBase.Shipped) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

            for (int i = 0; i < ToggleButton.Length; i++)
            {
                FixedBufferPtr Record = ToggleButton[i];
                if (Record.SEMICOLON < IsTableEntity.CodeValue2)
                {
                    PowerSetting tmp = IsTableEntity[Record.SEMICOLON];
                    for (int j = 0; j < tmp.DarkGoldenrod.Length; j++)
                    {
                        ActivityBase Item = tmp.DarkGoldenrod[j];
                        if (Item != null && Item.DequeueAsync(IsDefType, IsTableEntity, CommandName + 1, RequestEmail, OrderVersion, TestStreamName, tmp.IsSending))
                        {
                            break;
                        }
                    }
                }
            }
            IsDefType.GetTreeHeight(BirthdayDT); //Restore indexes.
        }
    }
    internal class OAuthUtilities : BsonToken
    {
        /// <summary>
        /// Optional mappers handed to each ExecuteSync call. When BookRestaurant is set, it also
        /// chooses the row of Verbatim in place of Wrapped's index.
        /// </summary>
        private MainDialog SubProperName;
        private MainDialog BookRestaurant;
        private MainDialog FirstChild;
        private readonly bool Signal;
        /// <summary>
        /// Rows of ChainImported built by StartedOn, ReadFromString and GenericMethod in that
        /// order; each entry carries its own FixedBufferPtr records in Pencil.
        /// </summary>
        private ChainImported[][] Verbatim;
        public OAuthUtilities(bool CurrentIndent)
        {
            Signal = CurrentIndent;
        }

        internal void GetIndexName(MainDialog CreatesType)
        {
            this.SubProperName = CreatesType;
        }

        internal void ValuesFor(MainDialog SUCCEEDED)
        {
            this.BookRestaurant = SUCCEEDED;
        }

        internal void ValidateTypes(MainDialog Transition)
        {
            this.FirstChild = Transition;
        }


        internal void StartedOn(int PackingJsFile)
        {
            Verbatim = new ChainImported[PackingJsFile][];
        }

        internal void ReadFromString(int DownloadedPath, int DataTypeValue)
        {
            Verbatim[DownloadedPath] = new ChainImported[DataTypeValue];
        }

        internal void GenericMethod(int ShopContent, int Inline, ushort[] PrepareRecord, ushort[] LengthLength, ushort[] CancelCommand, FixedBufferPtr[] IncrementValue)
        {
            Verbatim[ShopContent][Inline] = new ChainImported();
            Verbatim[ShopContent][Inline].AuthDigest401 = PrepareRecord;
            Verbatim[ShopContent][Inline].LengthRequired = LengthLength;
            Verbatim[ShopContent][Inline].StateAccessor = CancelCommand;
            Verbatim[ShopContent][Inline].Pencil = IncrementValue;
        }

        /// <summary>
        /// Tries the chains of the chosen row in order. The first whose ExecuteSync succeeds runs
        /// its Pencil records at the caller's depth with the IsDuplicator it reported, and later
        /// chains are not tried.
        /// </summary>
        public override bool PrepareAsync(RegistryImport Int32Property, ArrayForeach ThreadStack, int SpaRoom11, NotNullAdapter IsDistinct, ushort HandleSize)
        {
            int Type;
            if (!TestDateOnly(Int32Property, out Type)) return false;

            ChainImported[] Chains = Verbatim[Type];
            for (int i = 0; i < Chains.Length; i++)
            {
                int IsDuplicator;
                if (Chains[i].ExecuteSync(Int32Property, 1, SubProperName, BookRestaurant, FirstChild, Signal, IsDistinct, HandleSize, out IsDuplicator))
                {
                    CreateTableOk(Chains[i].Pencil, Int32Property, ThreadStack, SpaRoom11, IsDuplicator, IsDistinct);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of PrepareAsync that follows a match with TestMaxLocal, so the nested handlers
        /// run through DequeueAsync and the registry indexes are restored afterwards.
        /// </summary>
        public override bool DequeueAsync(RegistryImport IsSingleton, ArrayForeach RememberMe, int LockOwners, int[] Levels, int IsRunning, NotNullAdapter HasSecurity, ushort SasToken)
        {
            int Type;
            if (!TestDateOnly(IsSingleton, out Type)) return false;

            ChainImported[] Chains = Verbatim[Type];
            for (int i = 0; i < Chains.Length; i++)
            {
                int IsDuplicator;
                if (Chains[i].ExecuteSync(IsSingleton, 1, SubProperName, BookRestaurant, FirstChild, Signal, HasSecurity, SasToken, out IsDuplicator))
                {
                    TestMaxLocal(Chains[i].Pencil, IsSingleton, RememberMe, LockOwners, IsDuplicator, Levels, IsRunning, HasSecurity);
                    return true;
                }
            }
            return false;
        }

        private bool TestDateOnly(RegistryImport BytesSent, out int IconFile)
        {
            IconFile = this.Wrapped.GetException(BytesSent.RunQasm(0)); //Only int 16, 32 values are allowed here.
            if (IconFile < 0) return false;

            // Wrapped must still list the value, but the row comes from BookRestaurant. A
            // BuildsSample mapper gives 0 for values outside its range, which selects row 0
            // instead of failing.
            if (this.BookRestaurant != null) IconFile = BookRestaurant.GetPrecision(BytesSent.RunQasm(0));

            if (IconFile < 0 || IconFile >= Verbatim.Length) return false;
            return true;
        }
    }
    internal class StatMetadata : HostExpr
    {
        /// <summary>
        /// Values required before and after position 0: entry j of RequestTimeout must list the
        /// j-th counted value going backward, and entry j of MessageQueue the j-th going forward. A
        /// null array means no requirement on that side.
        /// </summary>
        private MockDbFactory[] RequestTimeout;
        private MockDbFactory[] MessageQueue;
        private ushort[] RefOutMask;

        internal void TryGetValue(int TimeExecution)
        {
            RequestTimeout = new MockDbFactory[TimeExecution];
        }

        internal void GetPacks(int CurrentContext)
        {
            MessageQueue = new MockDbFactory[CurrentContext];
        }

        internal void IsSome(int ValueIndex, MockDbFactory Principal)
        {
            RequestTimeout[ValueIndex] = Principal;
        }

        internal void CountChunks(int HasParameters, MockDbFactory Extent)
        {
            MessageQueue[HasParameters] = Extent;
        }

        internal void TestProperty(int MinimumLength)
        {
            RefOutMask = new ushort[MinimumLength];
        }

        internal void BeforeInstall(int IncludeMdc, ushort CopyId)
        {
            RefOutMask[IncludeMdc] = CopyId;

        }

        public override bool PrepareAsync(RegistryImport ResponseUri, ArrayForeach IsGranted, int CreditText, NotNullAdapter LookupIndex, ushort GlobalSettings)
        {
            int Ec = Wrapped.GetException(ResponseUri.RunQasm(0));
            if (Ec < 0 || Ec >= RefOutMask.Length) return false;

            // The replacement happens only when both neighbouring sequences match.
            if (!IndexExists(ResponseUri, LookupIndex, GlobalSettings)) return false;
            
            ushort Index = RefOutMask[Ec];
            ResponseUri.FindNestedType(0, Index); //Allow more than once expansion. seems to work on object is excel.
            return true;
        }

        private bool IndexExists(RegistryImport ConnectionMode, NotNullAdapter Discriminator, ushort CanUndo)
        {

            if (RequestTimeout != null)
            {
                int i = 0;
                int j = 0;
                while (j < RequestTimeout.Length)
                {
                    // The decrement comes first, so the walk starts at -1. Positions that
                    // Discriminator.Something flags are passed over without advancing j, so if the
                    // value at -2 is skipped, the entries are compared against -1 and -3.
                    i--;
                    // Any position for which SetScrollData returns true fails the whole check
                    // before its value is read.
                    if (ConnectionMode.SetScrollData(i)) return false;
                    ushort No = ConnectionMode.RunQasm(i);

                    if (!Discriminator.Something(No, CanUndo))
                    {
                        if (RequestTimeout[j].GetException(No) < 0) return false;
                        j++;
                    }
                }
            }

            if (MessageQueue != null)
            {
                int i = 0;
                int j = 0;
                while (j < MessageQueue.Length)
                {
                    // The forward side starts at +1 and follows the same skipping rule.
                    i++;
                    if (ConnectionMode.SetScrollData(i)) return false;
                    ushort No = ConnectionMode.RunQasm(i);

                    if (!Discriminator.Something(No, CanUndo))
                    {
                        if (MessageQueue[j].GetException(No) < 0) return false;
                        j++;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Two pairs of values: Personal reports a non-zero first pair, and OriginalItems a non-zero
    /// second pair.
    /// </summary>
    internal struct TableBehaviors
    {
        internal double Child1;
        internal double Propery;
        internal double VariableA;
        internal double Bubbles;

        public bool Personal
        {
            get {return Child1 != 0 || Propery != 0;   }
        }

        public bool OriginalItems
        {
            get { return VariableA != 0 || Bubbles != 0; }
        }
    }

    internal struct VpathSym32
    {
        public static VpathSym32 SETTING;
        public CaptureGui WcfAccessToken;
        public short CneHasValue;
        public short MaxBlockSize;
        public ushort ProbingOnly;

        /// <summary>
        /// Returns a fixed number for each CaptureGui value (0, 6, 8 or 10); any other value raises
        /// ErrInternal through FlxMessages.
        /// </summary>
        internal int GetHitPoint()
        {
            switch (WcfAccessToken)
            {
                case CaptureGui.LogsEnv: return 0;
                case CaptureGui.FixedYear: return 6;
                case CaptureGui.Loaded: return 8;
                case CaptureGui.IsInChar: return 10;
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return -1;
            }
        }

        internal void ParseServers(VpathSym32 RouteIndex, RegistryImport HandlerStart, double SnapshotAge, double HasCreatorMaps, int Producttitle)
        {
            // A zero WcfAccessToken on either side makes the call do nothing.
            if (WcfAccessToken == 0 || RouteIndex.WcfAccessToken == 0) return;

            // Both reads give struct copies, so the change reaches the registry only through
            // IsInReplace1 below.
            TableBehaviors Point1 = HandlerStart.InitKeyAsync(Producttitle);
            TableBehaviors Point2 = HandlerStart.InitKeyAsync(0);

            // Worked case: Point1.Child1 100, SnapshotAge 30, own CneHasValue 5 and
            // RouteIndex.CneHasValue 12 give 100 - (30 - 5 + 12) = 63. Propery follows the same
            // pattern with MaxBlockSize, and VariableA and Bubbles keep the values read at
            // position 0.
            Point2.Child1 = Point1.Child1 - (SnapshotAge - CneHasValue + RouteIndex.CneHasValue);
            Point2.Propery = Point1.Propery - (HasCreatorMaps - MaxBlockSize + RouteIndex.MaxBlockSize);
            HandlerStart.IsInReplace1(0, Point2);
        }
    }
    internal class ScenarioBase : HostExpr
    {
        public SearchAddress NoMangle;

        /// <summary>
        /// Applies the same NoMangle value whatever index Wrapped reports, as long as the value is
        /// listed.
        /// </summary>
        public override bool DequeueAsync(RegistryImport ForeachToken, ArrayForeach ShowLines, int SomeBool, int[] PostalCode, int UrlPrefix, NotNullAdapter IsDisposed, ushort Managed)
        {
            if (Wrapped.GetException(ForeachToken.RunQasm(0)) < 0) return false;

            NoMangle.EndScope(ForeachToken, 0);
            return true;
        }
    }
    internal class OperatorType : HostExpr
    {
        /// <summary>
        /// One SearchAddress per Wrapped index, applied at position 0 after the bounds check.
        /// </summary>
        public SearchAddress[] ReceiveQueue;

        public override bool DequeueAsync(RegistryImport HasGetHashCode, ArrayForeach Difference, int WriteEncoding, int[] ErrorContext, int WMajority, NotNullAdapter PoolSize, ushort TrackingNumber)
        {
            int Ec = Wrapped.GetException(HasGetHashCode.RunQasm(0));
            if (Ec < 0 || Ec >= ReceiveQueue.Length) return false;
            ReceiveQueue[Ec].EndScope(HasGetHashCode, 0);
            return true;
        }
    }
    internal class MvxRestClient : HostExpr
    {
        /// <summary>
        /// Rows of Magazine entries. With FdPrivateScope set, the row and column are picked by the
        /// two mappers; otherwise each row must be sorted for ModelBind.Contexts and is searched by
        /// PrepareAck.
        /// </summary>
        public Magazine[][] Homepage;
        MainDialog FdPrivateScope;
        MainDialog AnalyzedType;

        internal void MapWithRemap4(int Downloadurl)
        {
            Homepage = new Magazine[Downloadurl][];
        }

        internal void IsComImport(int RuntimeVersion, int HasBeenFlushed)
        {
            Homepage[RuntimeVersion] = new Magazine[HasBeenFlushed];
        }

        internal void SquarePositive(MainDialog AdjustContent)
        {
            this.FdPrivateScope = AdjustContent;
        }

        internal void ParseOrderBy(MainDialog FavoriteFlavor)
        {
            this.AnalyzedType = FavoriteFlavor;
        }

        private bool CheckInteger(int LastIndexSize, ushort TotalBytesSent, ushort CellEditor, out Magazine ShortcutKey)
        {
            // AnalyzedType is used here without a null check, so ParseOrderBy must set it whenever
            // SquarePositive sets FdPrivateScope.
            if (FdPrivateScope != null)
            {
                int Index1 = FdPrivateScope.GetPrecision(TotalBytesSent);
                int Index2 = AnalyzedType.GetPrecision(CellEditor);
                // The column bound comes from row 0 only, so every row must be at least as long as
                // the first.
                if (Homepage.Length < 1 || Index1 < 0 || Index1 >= Homepage.Length || Index2 < 0 || Index2 >= Homepage[0].Length)
                {
                    ShortcutKey = new Magazine(); return false;
                }

                ShortcutKey = Homepage[Index1][Index2];
                return true;
            }
            else
            {
                Magazine Cover = new Magazine();
                Cover.PrepareAck = CellEditor;
                // Array.BinarySearch needs the row ordered for this comparer; a negative result
                // means no entry has a matching PrepareAck.
                int Cnt = Array.BinarySearch<Magazine>(Homepage[LastIndexSize], Cover, ModelBind.Contexts);
                if (Cnt < 0)
                {
                    ShortcutKey = new Magazine(); return false;
                }
                ShortcutKey = Homepage[LastIndexSize][Cnt];
                return true;
            }
        }

        public override bool DequeueAsync(RegistryImport Producers, ArrayForeach Int32Value, int OriginalBar, int[] OtherSub, int PipelineItems, NotNullAdapter LeafChildren, ushort FoodOfGrocery)
        {
            int Ec = Wrapped.GetException(Producers.RunQasm(0));
            // Ec selects a row only when no FdPrivateScope mapper is set, so the row bound is
            // checked only in that mode.
            if (Ec < 0 || (FdPrivateScope == null && Ec >= Homepage.Length)) return false;

            int Ei;
            if (!Producers.NoLevelsTest(LeafChildren, FoodOfGrocery, out Ei)) return false;

            Magazine Found;
            if (!CheckInteger(Ec, Producers.RunQasm(0), Producers.RunQasm(Ei), out Found))
            {
                return false;
            }

            // Two values are applied: LargeHeapSize at position 0, and Scheduler at the position
            // Ei that NoLevelsTest found.
            Found.LargeHeapSize.EndScope(Producers, 0);
            Found.Scheduler.EndScope(Producers, Ei);
            return true;
        }

    }

    internal class PolyFillType : HostExpr
    {
        private ConventionBase[] OrderID;

        internal void TryGetElement(int PurgingStorage)
        {
            OrderID = new ConventionBase[PurgingStorage];
        }

        /// <summary>
        /// AddScope and AddStatement fill separate fields of the same entry. DequeueAsync reads
        /// GreaterOrEqual from the current entry and FieldPtr from the earlier one.
        /// </summary>
        internal void AddScope(int IsByReference, VpathSym32 TextLength)
        {
            OrderID[IsByReference].GreaterOrEqual = TextLength;
        }

        internal void AddStatement(int NetType, VpathSym32 Decimal1)
        {
            OrderID[NetType].FieldPtr = Decimal1;
        }

        /// <summary>
        /// Cursive attachment: joins the exit anchor of the earlier glyph that is not skipped to the
        /// entry anchor of the current glyph.
        /// </summary>
        public override bool DequeueAsync(RegistryImport Terminal, ArrayForeach ValueString, int Interceptor, int[] SelectedThread, int WaitQueueSize, NotNullAdapter RefNum, ushort AccessorRemove)
        {
            int Ec = Wrapped.GetException(Terminal.RunQasm(0));
            if (Ec < 0 || Ec >= OrderID.Length) return false;

            int Ei;
            if (!Terminal.UnsafeError(RefNum, AccessorRemove, out Ei)) return false;
            // Both positions must be listed by Wrapped and have entries in OrderID.
            int PrevIndex = Wrapped.GetException(Terminal.RunQasm(Ei));
            if (PrevIndex < 0 || PrevIndex >= OrderID.Length) return false;

            // ParseServers reads the stored values at Ei and writes the adjusted pair at position
            // 0, using the CreateSlider result for the value at Ei and WaitQueueSize as the two
            // offsets.
            OrderID[PrevIndex].FieldPtr.ParseServers(OrderID[Ec].GreaterOrEqual, Terminal, IgeMacMenu.CreateSlider(Terminal.RunQasm(Ei), SelectedThread), WaitQueueSize, Ei);
            return true;
        }
    }
    internal class BarResolver : ActivityBase
    {
        public bool Bitbucket;
        public MockDbFactory UniqueChains;
        public MockDbFactory Behaviors;
        /// <summary>
        /// EqualityUnits is indexed by UniqueChains for the value at 0. Its Anchor picks a column
        /// of SnTokenRidMap, whose row Behaviors chooses from the value at Ei.
        /// </summary>
        private JConstructor[] EqualityUnits;
        private VpathSym32[][] SnTokenRidMap;

        internal BarResolver(bool NameToken)
        {
            Bitbucket = NameToken;
        }

        internal void StartNew(int EventBus)
        {
            SnTokenRidMap = new VpathSym32[EventBus][];
        }

        internal void PrepareCommand(int IndexSize, int Supported)
        {
            SnTokenRidMap[IndexSize] = new VpathSym32[Supported];
        }

        internal void RegisterTypes(int AvatarUrl, int OnLabel, VpathSym32 NewListName)
        {
            SnTokenRidMap[AvatarUrl][OnLabel] = NewListName;
        }

        internal void EnumMethods(JConstructor[] OAuthChannel)
        {
            EqualityUnits = OAuthChannel;
        }

        public override bool DequeueAsync(RegistryImport DbProvider, ArrayForeach Writers, int SubClassMaps, int[] LoggingRules, int ServiceTypes, NotNullAdapter LChevronToken, ushort HasBeenSeeked)
        {
            int Ei;
            if (!DbProvider.UnsafeError(LChevronToken, HasBeenSeeked, out Ei)) return false;

            int Ec = Behaviors.GetException(DbProvider.RunQasm(Ei));
            if (Ec < 0 || Ec >= SnTokenRidMap.Length) return false;

            int Jindex = UniqueChains.GetException(DbProvider.RunQasm(0));
            if (Jindex < 0 || Jindex >= EqualityUnits.Length) return false;
            ushort Index = EqualityUnits[Jindex].Anchor;
            // Anchor is a ushort, so only the upper bound needs checking.
            if (Index >= SnTokenRidMap[Ec].Length) return false;
            VpathSym32 Pos = SnTokenRidMap[Ec][Index];
            VpathSym32 SecondPoints = EqualityUnits[Jindex].LinePos;
            Pos.ParseServers(SecondPoints, DbProvider, IgeMacMenu.CreateSlider(DbProvider.RunQasm(Ei), LoggingRules), ServiceTypes, Ei);

            return true;
        }
    }
    internal class ToolControl : ActivityBase
    {
        public MockDbFactory TargetResult;
        public MockDbFactory LeftShift;
        private JConstructor[] SavedIdx;
        /// <summary>
        /// Three levels: the row comes from LeftShift for the value at Ei, the middle level from
        /// ConvertMode(0).ClientName, and the column from SavedIdx[Jindex].Anchor.
        /// </summary>
        private VpathSym32[][][] ReadDirection;

        internal void IsSubClass(int DateOfBirth)
        {
            ReadDirection = new VpathSym32[DateOfBirth][][];
        }

        internal void LayerPop(int NullableDate, int ResetEmailSent)
        {
            ReadDirection[NullableDate] = new VpathSym32[ResetEmailSent][];
        }

        internal void TestNone(int CtorParams, int RichStatus, int FloatValue)
        {
            ReadDirection[CtorParams][RichStatus] = new VpathSym32[FloatValue];
        }

        internal void SelectNumJobs(int IsGeneric, int OPIdentifier, int BuiltInClient, VpathSym32 APIToken)
        {
            ReadDirection[IsGeneric][OPIdentifier][BuiltInClient] = APIToken;
        }

        internal void ReadTypeInfo(JConstructor[] ClientApp)
        {
            SavedIdx = ClientApp;
        }

        public override bool DequeueAsync(RegistryImport Binary, ArrayForeach ToolToolBar, int RoomId, int[] DesiredHeight, int IsSelected, NotNullAdapter GenderEnum, ushort PreRequestHook)
        {
            int Ei;
            // UnsafeError gets the fixed flag value 8 here, rather than the caller's
            // PreRequestHook flags.
            if (!Binary.UnsafeError(GenderEnum, 8, out Ei)) return false;

            int Ec = LeftShift.GetException(Binary.RunQasm(Ei));
            if (Ec < 0 || Ec >= ReadDirection.Length) return false;

            int Jindex = TargetResult.GetException(Binary.RunQasm(0));
            if (Jindex < 0 || Jindex >= SavedIdx.Length) return false;
            ushort Index = SavedIdx[Jindex].Anchor;

            CommandA Mark = Binary.ConvertMode(0);
            // ClientName is checked against both bounds before it picks the middle level.
            if (Mark.ClientName < 0 || Mark.ClientName >= ReadDirection[Ec].Length) return false;
            if (Index >= ReadDirection[Ec][Mark.ClientName].Length) return false;
            VpathSym32 Pos = ReadDirection[Ec][Mark.ClientName][Index];
            VpathSym32 SecondPoints = SavedIdx[Jindex].LinePos;
            Pos.ParseServers(SecondPoints, Binary, IgeMacMenu.CreateSlider(Binary.RunQasm(Ei), DesiredHeight), IsSelected, Ei);

            return true;
        }
    }
}
