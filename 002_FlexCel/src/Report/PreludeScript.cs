/*
 * Forms a tree of report band nodes: each node has a parent (Capped), a list of children
 * (OnlyFor), an optional data source (CopiedFiles) and two cell ranges cloned from the same source
 * range. Children are ordered by CompareTo, which sorts by range position and puts enclosing
 * ranges first. Offsets a child reports are added to its own counters and passed to the parent,
 * which keeps them in lazily created LoadData objects. Disposal is reference counted through
 * MeetingRoom and walks down through the children.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class PreludeScript: IComparable, ParserContext
    {
        private VersionClass IpDefault;
        internal int MeetingRoom;
        [WeakRef] private PreludeScript Groups;
        [WeakRef] private PreludeScript LazyCollection;
        private readonly AssignExpr InterfaceImpl;
        private readonly TXlsCellRange ConfirmEmail;
        private readonly TXlsCellRange MaxSpin;
        private RealInput HttpEntity;
        private string Widgets;
        private string WordUtilRaw;
        private readonly bool Observable;
        internal JsPack[] ServiceEvents;
        internal OutputBehavior CommandLog;
        internal DialogIds UniqueColumns;
        internal bool MasterTable;
        internal int InputDocument;
        internal int LeftShiftRole;
        internal int ConfirmYes;
        internal int CustomerID;
        internal int Resolvers;
        internal LoadData Retval;
        internal LoadData PlatformTags;
        internal bool CurrentMember;
        internal int EXTERN;
        internal bool Fourth;
        /// <summary>
        /// Registers itself with TriggerFlags when one is given. Both ranges are separate clones of
        /// IsPointer, so a change to one never reaches the other or the caller's range.
        /// </summary>
        internal PreludeScript(FileParameter TriggerFlags, VersionClass ConverterType, PreludeScript IsWriteable, PreludeScript Libexec, TXlsCellRange IsPointer, string RegisterUrl, RealInput UploadScript, bool Frontbrakes, string PreRequest, bool GlobalLock)
        {
            if (TriggerFlags != null) TriggerFlags.Add(this);
            IpDefault = ConverterType;
            Groups = IsWriteable;
            LazyCollection = Libexec;
            InterfaceImpl = new AssignExpr();
            HttpEntity = UploadScript;
            Widgets = RegisterUrl;
            WordUtilRaw = PreRequest;
            Observable = Frontbrakes;

            if (IsPointer != null)
            {
                ConfirmEmail = (TXlsCellRange)IsPointer.Clone();
                MaxSpin = (TXlsCellRange)IsPointer.Clone();
                // GlobalLock widens only the first range. ErrorUri reads HttpEntity, so HttpEntity
                // must be assigned above. RefreshButton and NestedAssembly stretch the range over
                // every row, ReadTime and None over every column, up to the maximum plus one.
                if (GlobalLock)
                {
                    if (ErrorUri == RealInput.RefreshButton || ErrorUri == RealInput.NestedAssembly)
                    {
                        ConfirmEmail.Top = 1;
                        ConfirmEmail.Bottom = FlxConsts.Max_Rows + 1;
                    }
                    if (ErrorUri == RealInput.ReadTime || ErrorUri == RealInput.None)
                    {
                        ConfirmEmail.Left = 1;
                        ConfirmEmail.Right = FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                MaxSpin = null;
                ConfirmEmail = null;
            }
        }

        /// <summary>
        /// Uses FieldsToSend both as the parent and as the DownloadedPath node.
        /// </summary>
        internal PreludeScript(FileParameter Canvas, VersionClass NavPage2, PreludeScript FieldsToSend, TXlsCellRange HasAwait, string DummyDataTable, RealInput CreationTime, bool IsUnrealized, string NodeView, bool ConnectionMode):
         this(Canvas, NavPage2, FieldsToSend, FieldsToSend, HasAwait, DummyDataTable, CreationTime, IsUnrealized, NodeView, ConnectionMode)
        {
                
        }

        internal VersionClass CopiedFiles
        {
            get { return IpDefault; }
            set { IpDefault = value; }
        }

        internal int Relatives
        {
            get
            {
                return CopiedFiles == null ? 1 : CopiedFiles.RouteResolver;
            }
        }

        /// <summary>
        /// Relatives minus EXTERN, never below 1: with Relatives 5 and EXTERN 7 the result is 1.
        /// </summary>
        internal int InputHint
        {
            get
            {
                int Result = Relatives - EXTERN;
                if (Result < 1) Result = 1;
                return Result;
            }
        }

        /// <summary>
        /// For each node in the array whose DefaultClosed equals the filter's UpdateMD5,
        /// CompensateId is recomputed from that node's data; when several nodes match, the last one
        /// wins. Nothing happens when there is no data or no LogOnProvider.
        /// </summary>
        internal void Important(PreludeScript[] InMemorySize)
        {
            if (CopiedFiles != null && CopiedFiles.LogOnProvider != null)
            {
                FilterComparer requestVector = CopiedFiles.LogOnProvider;

                for (int i = 0; i < InMemorySize.Length; i++)
                {
                    if (InMemorySize[i] != null && requestVector.UpdateMD5 == InMemorySize[i].DefaultClosed)
                    {
                        requestVector.CompensateId = ConstructorMap.AssignSeats(InMemorySize[i].CopiedFiles.FailureSupport(), requestVector.CoreQueue);
                    }
                }
            }
        }

        /// <summary>
        /// The LoadData is created on the first call only, offset by that call's IsWildcard from
        /// the range's left column; later calls just add members to it.
        /// </summary>
        internal void TrickyCast6(int CurrentContent, int EmitCount, int SmartInterior, int IsWildcard)
        {
            if (Retval == null) Retval = new LoadData(EnumValue.Left + IsWildcard);
            Retval.SetMember(EmitCount, SmartInterior, CurrentContent);
        }

        /// <summary>
        /// Adds IsNoMangle to this node's own total and reports all four values, in the same order,
        /// to the parent's TrickyCast6, if there is a parent.
        /// </summary>
        internal void EmitCleanup(int IsNoMangle, int CacheEnabled, int TcpSecEndPoint, int FieldSelection)
        {
            InputDocument += IsNoMangle;
            if (Capped != null) Capped.TrickyCast6(IsNoMangle, CacheEnabled, TcpSecEndPoint, FieldSelection);
        }

        /// <summary>
        /// Row counterpart of TrickyCast6: the LoadData is offset from the range's top row instead
        /// of its left column.
        /// </summary>
        internal void GetFieldSetter(int Separator, int ReplayFrom, int Telescope, int DBPassword)
        {
            if (PlatformTags == null) PlatformTags = new LoadData(EnumValue.Top + DBPassword);
            PlatformTags.SetMember(ReplayFrom, Telescope, Separator);
        }

        /// <summary>
        /// Row counterpart of EmitCleanup: adds to LeftShiftRole and forwards the values to the
        /// parent's GetFieldSetter.
        /// </summary>
        internal void Example2(int FormattingMode, int SpaRoom6, int StorageSize, int MultiMedia)
        {
            LeftShiftRole += FormattingMode;
            if (Capped != null) Capped.GetFieldSetter(FormattingMode, SpaRoom6, StorageSize, MultiMedia);
        }

        /// <summary>
        /// Calls DeferPaging on this node's data; then, unless Component2 is None, it calls
        /// ReadNamedArg on each child's data before recursing into that child. Employees is handed
        /// down as Responding, so only this node sees Employees itself.
        /// </summary>
        internal void IsNullOrZero(CommandC Component2)
        {
            if (CopiedFiles != null) CopiedFiles.DeferPaging();
            if(Component2 == CommandC.None) return;

            CommandC nxt = Component2;
            if (Component2 == CommandC.Employees) nxt = CommandC.Responding;
            for (int i = 0; i < OnlyFor.ChunksCount; i++)
            {
                VersionClass cClaims = OnlyFor[i].CopiedFiles;
                if (cClaims != null) cClaims.ReadNamedArg();
                OnlyFor[i].IsNullOrZero(nxt);
            }
        }

        /// <summary>
        /// Same walk as IsNullOrZero, but it starts with WriteReport and does nothing at all for a
        /// node without data.
        /// </summary>
        internal void CreateTextView(CommandC StreamsToSend)
        {
            if (CopiedFiles == null) return;
            CopiedFiles.WriteReport();
            if (StreamsToSend == CommandC.None) return;
            CommandC nxt = StreamsToSend;
            if (StreamsToSend == CommandC.Employees) nxt = CommandC.Responding;

            for (int i = 0; i < OnlyFor.ChunksCount; i++)
            {
                VersionClass cClaims = OnlyFor[i].CopiedFiles;
                if (cClaims != null) cClaims.ReadNamedArg();
                OnlyFor[i].IsNullOrZero(nxt);
            }
        }

        /// <summary>
        /// A node without data counts as true.
        /// </summary>
        internal bool UpdateRegistry()
        {
            if (CopiedFiles == null) return true;
            return CopiedFiles.IsResumeNext();
        }

        /// <summary>
        /// Sets the flag on this node and on every descendant, visiting children from last to
        /// first.
        /// </summary>
        internal void TryGetResult(bool TheInt1)
        {
            MasterTable = TheInt1;
            if (OnlyFor != null)
            {
                for (int i = OnlyFor.ChunksCount - 1; i >= 0; i--)
                {
                    OnlyFor[i].TryGetResult(TheInt1);
                }
            }
        }

        internal TXlsCellRange EnumValue
        {
            get { return ConfirmEmail; }
        }

        internal TXlsCellRange Flatten
        {
            get { return MaxSpin; }
        }

        internal PreludeScript Capped
        {
            get { return Groups; }
            set { Groups = value; }
        }

        internal PreludeScript DownloadedPath
        {
            get { return LazyCollection; }
            set { LazyCollection = value; }
        }

        internal AssignExpr OnlyFor
        {
            get { return InterfaceImpl; }
        }

        internal RealInput ErrorUri
        {
            get{return HttpEntity;}
            set{HttpEntity = value;}
        }

        internal bool LabelText
        {
            get{return Observable;}
        }

        public string DefaultClosed
        {
            get { return WordUtilRaw; }
            set { WordUtilRaw = value; }
        }

        public string ExampleUrl
        {
            get { return Widgets; }
            set { Widgets = value; }
        }

        #region IComparable Members

        /// <summary>
        /// Anything that is not a PreludeScript, null included, sorts after this node. A tie on the
        /// first range falls back to the second range.
        /// </summary>
        public int CompareTo(object LastSendTime)
        {
            PreludeScript other = LastSendTime as PreludeScript;
            if (other == null) return 1;

            TXlsCellRange otherRange = other.EnumValue;
            int Result = InfoFormat(ConfirmEmail, otherRange);
            if (Result != 0) return Result;

            TXlsCellRange otherCallbackRange = other.Flatten;
            return InfoFormat(MaxSpin, otherCallbackRange);


        }

        /// <summary>
        /// Orders by left column, then by top row, both ascending, then by right column and bottom
        /// row, both descending. A range therefore sorts before a smaller range that shares its
        /// top-left corner: A1:C3 precedes A1:B2 because right 3 &gt; 2. The same reference, two
        /// nulls included, is equal, and a null range comes first.
        /// </summary>
        private static int InfoFormat(TXlsCellRange IsMainAssembly, TXlsCellRange CallbackPath)
        {
            if ((object)IsMainAssembly == (object)CallbackPath) return 0;
            if (IsMainAssembly == null) return -1;
            if (CallbackPath == null) return 1;

            if (IsMainAssembly.Left < CallbackPath.Left) return -1;
            if (IsMainAssembly.Left > CallbackPath.Left) return 1;

            if (IsMainAssembly.Top < CallbackPath.Top) return -1;
            if (IsMainAssembly.Top > CallbackPath.Top) return 1;

            if (IsMainAssembly.Right > CallbackPath.Right) return -1;
            if (IsMainAssembly.Right < CallbackPath.Right) return 1;

            if (IsMainAssembly.Bottom > CallbackPath.Bottom) return -1;
            if (IsMainAssembly.Bottom < CallbackPath.Bottom) return 1;

            return 0;
        }

        #endregion

        #region ParserContext Members

        /// <summary>
        /// These read the first range, so they throw a NullReferenceException on a node created
        /// without a range.
        /// </summary>
        public int PropertyChain
        {
            get { return EnumValue.Top; }
        }

        public int CurrentRuleSet
        {
            get { return EnumValue.Left; }
        }

        public int LockOwners
        {
            get { return EnumValue.Bottom; }
        }

        public int Quoting
        {
            get { return EnumValue.Right; }
        }

        #endregion

        /// <summary>
        /// MeetingRoom counts extra holders: while it is positive, each call only decrements it.
        /// The call made at zero removes the node from LastIntent and disposes it together with its
        /// children.
        /// </summary>
        public void EnterStopping(FileParameter LastIntent)
        {
            if (MeetingRoom > 0)
            {
                MeetingRoom--;
                return;
            }

            if (LastIntent != null)
            {
                if (LastIntent.Contains(this)) LastIntent.Remove(this);
            }

            Dispose(LastIntent, true);
        }

        /// <summary>
        /// Releases this node's own resources only and leaves its children untouched.
        /// </summary>
        public void UpdateState()
        {
            Dispose(null, false);
        }

        /// <summary>
        /// When a FileParameter is given, children are disposed through EnterStopping so that their
        /// own counts apply; without one they are disposed outright.
        /// </summary>
        private void Dispose(FileParameter RollbackCalled, bool Geometry)
        {
            if (IpDefault != null) IpDefault.Dispose();
            if (ServiceEvents != null)
            {
                foreach (JsPack csTable in ServiceEvents)
                {
                    if (csTable != null) csTable.Dispose();
                }
            }

            if (CommandLog != null) CommandLog.Dispose();
            if (UniqueColumns != null) UniqueColumns.Dispose();
            if (Geometry)
            {
                for (int i = 0; i < OnlyFor.ChunksCount; i++)
                {
                    PreludeScript s = OnlyFor[i];
                    if (RollbackCalled == null)
                        s.Dispose(null, true);
                    else
                        s.EnterStopping(RollbackCalled);
                }
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Over the children of the parent's DetailColumn that have MoreData and start left of
        /// WordWrap, sums Shards minus one (floored at 0) times the column count: Shards 3 with 4
        /// columns gives 8. Returns 0 when there is no parent or no DetailColumn.
        /// </summary>
        internal int LoadModuleFile(int WordWrap)
        {
            if (Capped == null) return 0;
            if (Capped.DetailColumn == null) return 0;

            int Result = 0;
            AssignExpr onlyFor = Capped.DetailColumn.OnlyFor;
            for (int i = 0; i < onlyFor.ChunksCount; i++)
            {
                if (onlyFor[i].MoreData && onlyFor[i].CurrentRuleSet < WordWrap)
                {
                    int SL = onlyFor[i].Shards;
                    if (SL > 0) SL--;
                    Result += SL * onlyFor[i].EnumValue.ColCount;
                }
            }

            return Result;
        }

        /// <summary>
        /// Same sum as LoadModuleFile, taken over this node's own children instead.
        /// </summary>
        internal int ReconnectTo(int Privacy)
        {
            int Result = 0;
            for (int i = 0; i < OnlyFor.ChunksCount; i++)
            {
                if (OnlyFor[i].MoreData && OnlyFor[i].CurrentRuleSet < Privacy)
                {
                    int SL = OnlyFor[i].Shards;
                    if (SL > 0) SL--;
                    Result += SL * OnlyFor[i].EnumValue.ColCount;
                }
            }

            return Result;
        }

        /// <summary>
        /// Adds up Shards of the parent DetailColumn's children that have MoreData and whose top
        /// row is above PurgingStorage, with no minus one and no scaling.
        /// </summary>
        internal int M1Async(int PurgingStorage)
        {
            if (Capped == null) return 0;
            if (Capped.DetailColumn == null) return 0;

            int Result = 0;
            AssignExpr onlyFor = Capped.DetailColumn.OnlyFor;
            for (int i = 0; i < onlyFor.ChunksCount; i++)
            {
                if (onlyFor[i].MoreData && onlyFor[i].PropertyChain < PurgingStorage)
                {
                    Result += onlyFor[i].Shards;
                }
            }
            return Result;
        }

        /// <summary>
        /// True when this node or any of its descendants has a DetailColumn.
        /// </summary>
        internal bool AddMap()
        {
            if (DetailColumn != null) return true;

            for (int i = 0; i < OnlyFor.ChunksCount; i++)
            {
                if (OnlyFor[i].AddMap()) return true;
            }
            return false;
        }

        /// <summary>
        /// Checks this node and every ancestor; nodes without data are skipped, and any non-zero
        /// Durable gives false.
        /// </summary>
        internal bool AddToBounds()
        {
            for (PreludeScript cs = this; cs != null; cs = cs.Capped)
            {
                if (cs.CopiedFiles != null && cs.CopiedFiles.Durable != 0) return false;
            }

            return true;
        }

        /// <summary>
        /// Each node in the chain that has data must have Durable equal to its RouteResolver minus
        /// one; with RouteResolver 4, Durable must be 3.
        /// </summary>
        internal bool RebuildTree()
        {
            for (PreludeScript pre = this; pre != null; pre = pre.Capped)
            {
                if (pre.CopiedFiles != null && pre.CopiedFiles.Durable != pre.Relatives - 1) return false;
            }

            return true;
        }


        /// <summary>
        /// DetailColumn, MoreData and Shards are read by the sums above on the nodes they visit.
        /// </summary>
        [WeakRef]
        internal PreludeScript DetailColumn;
        internal bool MoreData;
        internal int Shards;
    }

}
