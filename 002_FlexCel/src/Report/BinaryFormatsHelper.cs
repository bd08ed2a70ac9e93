/*
 * Builds a tree of SeatUnassigned nodes. Each node has a parent (Arbiters), a chain link
 * (NextInChain), an ordered child list (QueriesSample) and two copies of its cell range, one of
 * which may be widened to whole rows or columns. CreateOutput and IsInRole add to a node's
 * NodeSize and DurableField and record the same amounts in its parent's PosConverter objects.
 * CommandFactory is a set of live nodes: each node joins it on construction, and TypesOf removes
 * it and tears down its subtree unless DebugPort is still positive. _COR_IL_MAP indexes nodes by
 * integer key, and JSONHelper holds cell values that it disposes itself.
 */
#pragma warning disable 1573

using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	#region CommandFactory
	internal class CommandFactory : HashSet<SeatUnassigned>
	{
        #region Utils
		/// <summary>
		/// Returns null for a null report, so callers can pass a report through without checking it
		/// first.
		/// </summary>
		internal static CommandFactory CastFromInt(FlexCelReport HasParameters)
		{
			if (HasParameters == null) return null;
			return HasParameters.GenericParam;
		}
        #endregion
    }
    #endregion
    #region SeatUnassigned
    /// <summary>
    /// CompareTo orders nodes by range position, so sorting a child list puts each enclosing range
    /// before the ranges it contains.
    /// </summary>
    internal class SeatUnassigned : IComparable, LeafClass
    {
        private ExprClass CallerFilePath;
        /// <summary>
        /// The number of further TypesOf calls that only decrement this counter before the node is
        /// actually torn down.
        /// </summary>
        internal int DebugPort;

        [FlexCel.Core.HoganPipeline]
        private SeatUnassigned FnDo14;
        [FlexCel.Core.HoganPipeline]
        private SeatUnassigned FreeText;
        private readonly QueriesSample Macro;
        private readonly FlexCel.Core.TXlsCellRange NoCode;
        private readonly FlexCel.Core.TXlsCellRange Match;
        private ProcSymIa64 XmlEndInlineVB;
        private string InlineString;
        private string TargetSize;
        private readonly bool Transform;
        internal HttpHelper[] Compressed;
        internal ArraySeq_ulong DoubleOBjNull;
        internal AtomController EnumeratorType;
        internal bool ItemsRemoved;
        internal int NodeSize;
        internal int DurableField;
        internal int StartOver;
        internal int Unaligned;
        internal int Running;
        internal PosConverter EndLineKey;
        internal PosConverter ZeroDate;
        internal bool ConsumerLabel;
        internal int SignedStart;
        internal bool Ldflda;
        [FlexCel.Core.HoganPipeline]
        internal SeatUnassigned Transport;
        internal bool Mobile;
        internal int Written;

        internal SeatUnassigned(CommandFactory LastCallToGo, ExprClass WriteRole, SeatUnassigned SystemFlags, SeatUnassigned TotalBytesSent, FlexCel.Core.TXlsCellRange IsDocumentType, string Frontbrakes, ProcSymIa64 TokenValue, bool AsBsonMinKey, string SessionHandle, bool NotRequired)
        {
            // Every node built with a set is tracked there, so TypesOf can later remove it.
            if (LastCallToGo != null) LastCallToGo.Add(this);

            CallerFilePath = WriteRole;
            FnDo14 = SystemFlags;
            FreeText = TotalBytesSent;
            Macro = new QueriesSample();

            // Must be assigned before the widening checks below, which read it back through
            // Emptyweight.
            XmlEndInlineVB = TokenValue;
            InlineString = Frontbrakes;
            TargetSize = SessionHandle;
            Transform = AsBsonMinKey;

            if (IsDocumentType != null)
            {
                // Both ranges are separate clones, so widening NoCode leaves Match and the
                // caller's range unchanged.
                NoCode = (FlexCel.Core.TXlsCellRange)IsDocumentType.Clone();
                Match = (FlexCel.Core.TXlsCellRange)IsDocumentType.Clone();
                if (NotRequired && (Emptyweight == ProcSymIa64.PQTermType || Emptyweight == ProcSymIa64.AvailWorkers))
                {
                    // Widens the range to every row, from 1 to one past Max_Rows.
                    NoCode.Top = 1;
                    NoCode.Bottom = FlexCel.Core.FlxConsts.Max_Rows + 1;
                }
                if (NotRequired && (Emptyweight == ProcSymIa64.DarkGreen || Emptyweight == ProcSymIa64.None))
                {
                    // Widens the range to every column in the same way.
                    NoCode.Left = 1;
                    NoCode.Right = FlexCel.Core.FlxConsts.Max_Columns + 1;
                }

            }
            else
            {
                Match = null;
                NoCode = null;
            }
        }

        internal SeatUnassigned(CommandFactory InPath, ExprClass RelyingParty, SeatUnassigned Jobtype, FlexCel.Core.TXlsCellRange CodeValue2, string PageEnumerator, ProcSymIa64 IsReadyForSend, bool MeetingInfo, string IsWarning, bool TextVersion)
            : this(InPath, RelyingParty, Jobtype, Jobtype, CodeValue2, PageEnumerator, IsReadyForSend, MeetingInfo, IsWarning, TextVersion)
        { }

        internal ExprClass ShouldBeMapped
        {
            get { return CallerFilePath; }
            set { CallerFilePath = value; }
        }

        internal int StartingFrom
        {
            get
            {
                return ShouldBeMapped == null ? 1 : ShouldBeMapped.PrimitiveValue;
            }
        }

        internal int Median
        {
            get
            {
                // Clamped to at least 1. Example: StartingFrom 5 with SignedStart 7 gives -2,
                // which is returned as 1.
                int result = StartingFrom - SignedStart;
                if (result < 1) result = 1;
                return result;
            }
        }

        internal void TrackTraceEx(SeatUnassigned[] BindableWidth)
        {
            if (ShouldBeMapped != null && ShouldBeMapped.AllowedMethods != null)
            {
                MvxViewModel d = ShouldBeMapped.AllowedMethods;
                for (int i = 0; i < BindableWidth.Length; i++)
                {
                    // For each non-null entry whose Unique matches this node's keyword, Inspector
                    // is overwritten, so when several entries match, the last one in the array
                    // wins.
                    if (BindableWidth[i] != null && d.Keyword == BindableWidth[i].Unique)
                    {
                        d.Inspector = QueryFlags.ReadLine(BindableWidth[i].ShouldBeMapped.TryPeekAnyOf(), d.DefaultUser);
                    }
                }
            }

        }

        internal void TestCInt64Id(int CompensateId, int ValueOne, int TextSnapshot, int OtherSub)
        {
            // Created lazily on the first call and anchored at the widened range's left column
            // plus OtherSub; later calls reuse it and ignore their offset.
            if (EndLineKey == null) EndLineKey = new PosConverter(MainMenu.Left + OtherSub);

            // The arguments are reordered here, with the count passed last.
            EndLineKey.HasHeader(ValueOne, TextSnapshot, CompensateId);
        }

        internal void CreateOutput(int NumberOne, int ObjectType, int OpeningBracket, int Decorator)
        {
            // The amount is kept on this node and also recorded in the parent's column tracker; a
            // node with no parent updates only NodeSize.
            NodeSize += NumberOne;
            if (Arbiters != null) Arbiters.TestCInt64Id(NumberOne, ObjectType, OpeningBracket, Decorator);
        }

        internal void CreateIfNeeded(int Rating, int RealInput, int PublicAccess, int ValidationData)
        {
            // Row counterpart of TestCInt64Id, anchored at the widened range's top row.
            if (ZeroDate == null) ZeroDate = new PosConverter(MainMenu.Top + ValidationData);

            ZeroDate.HasHeader(RealInput, PublicAccess, Rating);
        }

        internal void IsInRole(int InitialValue, int ReadAs, int SerializedType, int ByteCount)
        {
            // Row counterpart of CreateOutput, accumulating in DurableField.
            DurableField += InitialValue;
            if (Arbiters != null) Arbiters.CreateIfNeeded(InitialValue, ReadAs, SerializedType, ByteCount);
        }

        internal void ToCamelCase(SkillUserState ShowEmails)
        {
            // Runs on this node even when ShowEmails is None; only the walk into the children is
            // skipped.
            if (ShouldBeMapped != null) ShouldBeMapped.GetLastLine3();
            if (ShowEmails == SkillUserState.None) return;

            SkillUserState aplvl = ShowEmails;
            // Accuracy applies to this level only, and the children receive DockBarBottom instead.
            if (ShowEmails == SkillUserState.Accuracy) aplvl = SkillUserState.DockBarBottom;
            for (int i = 0; i < Mapped1.Protection; i++)
            {
                ExprClass d = Mapped1[i].ShouldBeMapped;
                // Each child's ExprClass gets MergeImpl before the recursive call runs
                // GetLastLine3 on it.
                if (d != null) d.MergeImpl();
                Mapped1[i].ToCamelCase(aplvl);
            }
        }

        internal void AddNullValue(SkillUserState Stepper)
        {
            // Unlike ToCamelCase, a node without an ExprClass stops here, and its children are not
            // visited.
            if (ShouldBeMapped == null) return;
            ShouldBeMapped.AddPropertyMap();
            if (Stepper == SkillUserState.None) return;

            SkillUserState aplvl = Stepper;
            if (Stepper == SkillUserState.Accuracy) aplvl = SkillUserState.DockBarBottom;

            // The children go through ToCamelCase rather than AddNullValue, so only this node gets
            // AddPropertyMap.
            for (int i = 0; i < Mapped1.Protection; i++)
            {
                ExprClass d = Mapped1[i].ShouldBeMapped;
                if (d != null) d.MergeImpl();
                Mapped1[i].ToCamelCase(aplvl);
            }
        }

        internal bool GetBottom()
        {
            if (ShouldBeMapped == null) return true;
            return ShouldBeMapped.FromPosition();
        }
        internal void SpecTestSub(bool InExpression)
        {
            ItemsRemoved = InExpression;
            if (Mapped1 == null) return;

            // The flag is set on this node first, and then its children are visited from last to
            // first.
            for (int i = Mapped1.Protection - 1; i >= 0; i--)
            {
                Mapped1[i].SpecTestSub(InExpression);
            }
        }

        /// <summary>
        /// Returns the possibly widened range, while OtherGuid returns the range as it was passed
        /// in.
        /// </summary>
        internal FlexCel.Core.TXlsCellRange MainMenu
        {
            get
            {
                return NoCode;
            }
        }

        internal FlexCel.Core.TXlsCellRange OtherGuid
        {
            get
            {
                return Match;
            }
        }

        internal SeatUnassigned Arbiters
        {
            get { return FnDo14; }
            set { FnDo14 = value; }
        }

        internal SeatUnassigned NextInChain
        {
            get { return FreeText; }
            set { FreeText = value; }
        }

        internal QueriesSample Mapped1
        {
            get { return Macro; }
        }

        internal ProcSymIa64 Emptyweight
        {
            get { return XmlEndInlineVB; }
            set { XmlEndInlineVB = value; }
        }

        internal bool IsRetryable
        {
            get { return Transform; }
        }

        public string Unique
        {
            get { return TargetSize; }
            set { TargetSize = value; }
        }

        public string StepRanges
        {
            get { return InlineString; }
            set { InlineString = value; }
        }

        public int CompareTo(object Reputation)
        {
            // Compares the widened ranges first and uses the original ranges only to break a tie.
            // The cast throws if Reputation is not a SeatUnassigned.
            FlexCel.Core.TXlsCellRange r1 = ((SeatUnassigned)Reputation).MainMenu;
            int res = MovePointLeft(NoCode, r1);
            if (res != 0) return res;
            FlexCel.Core.TXlsCellRange r2 = ((SeatUnassigned)Reputation).OtherGuid;
            return MovePointLeft(Match, r2);
        }

        /// <summary>
        /// Orders by left and then top ascending, then by right and bottom descending, so of two
        /// ranges sharing a top-left cell the larger comes first. Example: A1:C3 against A1:B2
        /// reaches Right 3 &gt; 2 and returns -1.
        /// </summary>
        private static int MovePointLeft(FlexCel.Core.TXlsCellRange Fullscreen, FlexCel.Core.TXlsCellRange SomeOtherValue)
        {
            if (Fullscreen.Left < SomeOtherValue.Left) return -1; if (Fullscreen.Left > SomeOtherValue.Left) return 1;
            if (Fullscreen.Top < SomeOtherValue.Top) return -1; if (Fullscreen.Top > SomeOtherValue.Top) return 1;
            if (Fullscreen.Right > SomeOtherValue.Right) return -1; if (Fullscreen.Right < SomeOtherValue.Right) return 1;
            if (Fullscreen.Bottom > SomeOtherValue.Bottom) return -1; if (Fullscreen.Bottom < SomeOtherValue.Bottom) return 1;

            return 0;
        }

        public int Booking
        {
            get
            {
                return MainMenu.Top;
            }
        }

        public int Hometown
        {
            get { return MainMenu.Left; }
        }

        public int BoolPrimitive
        {
            get { return MainMenu.Bottom; }
        }

        public int SimpleValue
        {
            get { return MainMenu.Right; }
        }

        public void TypesOf(CommandFactory NavigatePage)
        {
            // While DebugPort is positive, a call only decrements it and releases nothing.
            if (DebugPort > 0)
            {
                DebugPort--;
                return;
            }
            // The node leaves the set before teardown, and the same set is passed on so that
            // children are removed from it as they are disposed.
            if (NavigatePage != null && NavigatePage.Contains(this)) NavigatePage.Remove(this);
            TranslateSkip(NavigatePage, true);
        }

        /// <summary>
        /// Disposes without a set. Children are not disposed here: the band map disposes each
        /// band by itself.
        /// </summary>
        public void SaveToStream()
        {
            TranslateSkip(null, false);
        }

        /// <summary>
        /// Disposes the owned resources. With VisualElement set it also disposes every child,
        /// through TypesOf when a set is given, so each child's DebugPort is respected, or through
        /// SaveToStream otherwise.
        /// </summary>
        private void TranslateSkip(CommandFactory ContextColumn, bool VisualElement)
        {
            if (CallerFilePath != null) CallerFilePath.Dispose();

            if (Compressed != null)
            {
                foreach (HttpHelper d in Compressed)
                {
                    if (d != null) d.Dispose();
                }
            }
            if (DoubleOBjNull != null) DoubleOBjNull.Dispose();
            if (EnumeratorType != null) EnumeratorType.Dispose();
            if (VisualElement)
            {
                for (int i = 0; i < Mapped1.Protection; i++)
                {
                    SeatUnassigned s = Mapped1[i];
                    if (ContextColumn == null) s.SaveToStream(); else s.TypesOf(ContextColumn);
                }
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Looks at the children of the parent's Transport node that are Mobile and start left of
        /// IsStruct, and adds (Written - 1) times each one's column count, with a Written of 0
        /// staying 0. Example: Written 3 and ColCount 2 add 4.
        /// </summary>
        internal int GetRoomType(int IsStruct)
        {
            if (Arbiters == null) return 0;
            if (Arbiters.Transport == null) return 0;
            int count = 0;
            QueriesSample r = Arbiters.Transport.Mapped1;
            for (int i = 0; i < r.Protection; i++)
            {
                if (r[i].Mobile && r[i].Hometown < IsStruct)
                {
                    int c2 = r[i].Written; if (c2 > 0) c2--;
                    count += c2 * r[i].MainMenu.ColCount;
                }
            }
            return count;

        }

        /// <summary>
        /// The same total as GetRoomType, but taken over this node's own children.
        /// </summary>
        internal int MultipleDots(int Stylizer)
        {
            int count = 0;
            for (int i = 0; i < Mapped1.Protection; i++)
            {
                if (Mapped1[i].Mobile && Mapped1[i].Hometown < Stylizer)
                {
                    int c2 = Mapped1[i].Written; if (c2 > 0) c2--;
                    count += c2 * Mapped1[i].MainMenu.ColCount;
                }
            }
            return count;

        }

        /// <summary>
        /// Row-wise variant: each qualifying child that starts above ReplyEmails adds its full
        /// Written count, with no minus one and no column factor.
        /// </summary>
        internal int DelayNRequests(int ReplyEmails)
        {
            if (Arbiters == null) return 0;
            if (Arbiters.Transport == null) return 0;
            int count = 0;
            QueriesSample r = Arbiters.Transport.Mapped1;
            for (int i = 0; i < r.Protection; i++)
            {
                if (r[i].Mobile && r[i].Booking < ReplyEmails)
                {
                    count += r[i].Written;
                }
            }
            return count;

        }

        /// <summary>
        /// Depth-first search that is true if this node or any descendant has a Transport node.
        /// </summary>
        internal bool GetPositionFor()
        {
            if (Transport != null) return true;
            for (int i = 0; i < Mapped1.Protection; i++)
            {
                if (Mapped1[i].GetPositionFor()) return true;
            }
            return false;
        }

        internal bool TryAction()
        {
            // Walks from this node up through every ancestor; any ExprClass with a non-zero
            // CursorId makes the result false.
            for (SeatUnassigned p = this; p != null; p = p.Arbiters)
            {
                if (p.ShouldBeMapped != null && p.ShouldBeMapped.CursorId != 0)
                    return false;
            }
            return true;
        }

        internal bool IsElement()
        {
            for (SeatUnassigned p = this; p != null; p = p.Arbiters)
            {
                // Each ExprClass found must have a CursorId equal to its own node's StartingFrom -
                // 1, for example 3 when StartingFrom is 4.
                if (p.ShouldBeMapped != null && p.ShouldBeMapped.CursorId != p.StartingFrom - 1)
                    return false;
            }
            return true;

        }
    }
    #endregion
    #region QueriesSample
    /// <summary>
    /// Keeps children in insertion order until ResetOptions sorts them with
    /// SeatUnassigned.CompareTo.
    /// </summary>
    internal class QueriesSample
    {
        internal static readonly DynamicUtils Reader1 = new DynamicUtils();

        protected List<SeatUnassigned> LogPosition;

        internal QueriesSample()
        {
            LogPosition = new List<SeatUnassigned>();
        }

        internal void InitVars(SeatUnassigned Artists)
        {
            LogPosition.Add(Artists);
        }

        internal void SetKeyColumn(int Altitude, SeatUnassigned AnotherThing)
        {
            // List.Insert shifts the later entries and throws for a position outside 0..Count.
            LogPosition.Insert(Altitude, AnotherThing);
        }

        internal SeatUnassigned this[int EventEntryHTML]
        {
            get { return LogPosition[EventEntryHTML]; }
            set { LogPosition[EventEntryHTML] = value; }
        }

        internal int Protection
        {
            get { return LogPosition.Count; }
        }

        internal void HandleEvent(int ContextType)
        {
            LogPosition.RemoveAt(ContextType);
        }

        internal void ResetOptions()
        {
            LogPosition.Sort();
        }

    }
    #endregion
    #region JSONHelper
    /// <summary>
    /// Of the values it holds, only the three cell values are disposed by this class.
    /// </summary>
    internal class JSONHelper : IDisposable
    {
        private readonly FlexCel.Core.THyperLink Truncate;
        private readonly FlexCel.Core.TXlsCellRange IsNullable;
        internal readonly TOneCellValue ThrowOnStart;
        internal readonly TOneCellValue DefaultLocale;
        internal readonly TOneCellValue FHasSetJmp;
        internal readonly int CacheLock;

        private bool Locality;

        #region Constructors
        internal JSONHelper(FlexCel.Core.THyperLink ButtonToolTip, FlexCel.Core.TXlsCellRange IsBuffering, TOneCellValue LazyLoading, TOneCellValue PresetBorder, TOneCellValue EnumValue, int Geography)
        {
            Truncate = ButtonToolTip;
            IsNullable = IsBuffering;
            ThrowOnStart = LazyLoading;
            DefaultLocale = PresetBorder;
            FHasSetJmp = EnumValue;
            CacheLock = Geography;
        }
        #endregion

        #region Location
        internal FlexCel.Core.THyperLink NewJob()
        {
            if (Truncate == null) return null;
            // Returns a clone, so the caller can change the hyperlink without touching the stored
            // one.
            return (FlexCel.Core.THyperLink)Truncate.Clone();
        }

        internal FlexCel.Core.TXlsCellRange VolatileRead(int CryptoKeyStore, int Numerator)
        {
            return IsNullable.Offset(IsNullable.Top + CryptoKeyStore, IsNullable.Left + Numerator);
        }
        #endregion

        protected virtual void Dispose(bool AddressFamily)
        {
            // Locality makes disposal happen once; Dispose(false) only marks the object as
            // disposed.
            if (!Locality)
            {
                if (AddressFamily)
                {
                    if (ThrowOnStart != null) ThrowOnStart.Dispose();
                    if (DefaultLocale != null) DefaultLocale.Dispose();
                    if (FHasSetJmp != null) FHasSetJmp.Dispose();
                }
            }
            Locality = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

    }
    #endregion
    #region _COR_IL_MAP
    internal class _COR_IL_MAP : Dictionary<int, SeatUnassigned>, IDisposable
    {
        /// <summary>
        /// Hides the dictionary indexer so that a missing key gives null instead of
        /// KeyNotFoundException. This applies only through a _COR_IL_MAP reference, not through a
        /// Dictionary reference. Setting a key adds or replaces the entry.
        /// </summary>
        public new SeatUnassigned this[int DoNewLine]
        {
            get
            {
                SeatUnassigned u;
                if (!TryGetValue(DoNewLine, out u)) return null;
                return u;
            }
            set { base[DoNewLine] = value; }
        }

        public void Dispose()
        {
            foreach (SeatUnassigned b in Values)
            {
                // Null entries are skipped, and each stored node is released without touching the
                // live set.
                if (b != null) b.SaveToStream();
            }
            GC.SuppressFinalize(this);
        }
    }
        #endregion
}
