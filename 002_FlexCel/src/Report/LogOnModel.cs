/*
 * Models one band of a report template. A band has parent and group links, a current and an
 * original cell range, an optional data source, child bands and counters of inserted rows and
 * columns. The constructor registers the band in a shared list, copies the range and may stretch
 * it across all rows or columns. Cursor methods reset or advance this band's data and then
 * position every child on its matching master record, recursing down the tree. Insert counters are
 * added on the band and recorded on its parent. Disposal is reference-counted through Order and
 * cascades to children. DebugType holds child bands, sorted by CompareTo; ValueGetter orders
 * entities by top, then left.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.Report
{
    internal class LogOnModel : IComparable, ModifierEntity
    {
        #region Variables
        #region Heirarchy
        [ProgramBase]
        private LogOnModel parentBand;
        [ProgramBase]
        private LogOnModel groupBand;
        #endregion
        #region Range
        /// <summary>
        /// Current range, which full-range bands stretch; originalRange keeps the unstretched copy
        /// and breaks ties in CompareTo.
        /// </summary>
        private FlexCel.Core.TXlsCellRange bandRange;        

        private FlexCel.Core.TXlsCellRange originalRange;

        #endregion

        private KeyType dataSourceLink;

        private DebugType childBands = new DebugType();

        /// <summary>
        /// Number of extra holders of this band; IsClass only disposes once it has counted down to
        /// zero.
        /// </summary>
        internal int Order;

        private PopType bandKind;

        private string queryName;
        private string bandName;
        private bool crossTabFlag;

        internal FakeTimer[] OpenId20;

        internal DynamicLoader MaskErrors;

        internal SymWriter SnSectionHdr;
        internal bool HasPaddingTop;

        #region Flags
        internal int UrlTemplate;
        internal int FMSILModule;
        internal int LazyGrid;
        internal int Writer;
        internal int ShowVersionCmd;
        #endregion

        internal UpdateWrapper OutIdx;
        internal UpdateWrapper COMMITTING;

        internal bool HalfUp;
        internal int GroupCommon;
        internal bool RevisionNumber;
        [ProgramBase]
        internal LogOnModel CreatorMap;
        internal bool ComErrorMask;
        internal int FilterSettings;

        #endregion

        #region Constructor
        /// <summary>
        /// Both ranges are clones, so changes to the caller's range do not reach the band.
        /// </summary>
        internal LogOnModel(GuidMapping bands, KeyType dataSource, LogOnModel parent, LogOnModel groupParent, FlexCel.Core.TXlsCellRange cellRange, string sourceName, PopType bandType, bool isCrossTab, string name, bool fullRange)
        {

            if (bands != null)
                bands.Add(this);
            dataSourceLink = dataSource;
            parentBand = parent;
            groupBand = groupParent;
            bandKind = bandType;
            queryName = sourceName;
            bandName = name;
            crossTabFlag = isCrossTab;

            if (cellRange != null)
            {
                bandRange = (FlexCel.Core.TXlsCellRange)cellRange.Clone();
                originalRange = (FlexCel.Core.TXlsCellRange)cellRange.Clone();

                if (fullRange)
                {
                    // HasBeenStopped reads bandKind, which is assigned above, so the kind must be
                    // set before this switch. The first two kinds span rows 1 to Max_Rows+1 and
                    // keep their columns; the other two span columns 1 to Max_Columns+1 and keep
                    // their rows.
                    switch (HasBeenStopped)
                    {
                        case PopType.Consumers:
                        case PopType.InitIntegrity:
                            bandRange.Top = 1;
                            bandRange.Bottom = FlxConsts.Max_Rows + 1;
                            break;

                        case PopType.OwnershipLost:
                        case PopType.SourceSpanKey:
                            bandRange.Left = 1;
                            bandRange.Right = FlxConsts.Max_Columns + 1;
                            break;
                    }
                }
            }
            else
            {
                originalRange = null;
                bandRange = null;
            }
        }

        /// <summary>
        /// The parent also serves as the group parent.
        /// </summary>
        internal LogOnModel(GuidMapping bands, KeyType dataSource, LogOnModel parent, FlexCel.Core.TXlsCellRange cellRange, string sourceName, PopType bandType, bool isCrossTab, string name, bool fullRange) :
            this(bands, dataSource, parent, parent,  cellRange, sourceName, bandType, isCrossTab, name,   fullRange)
        {
        }
        #endregion

        #region ModifierEntity Members

        internal KeyType IsTypeBuilder
        {
            get { return dataSourceLink; }
            set { dataSourceLink = value; }
        }
        /// <summary>
        /// A band without data counts as one row, so it is produced once.
        /// </summary>
        internal int ForumId
        {
            get
            {
                if (IsTypeBuilder == null) return 1;
                return IsTypeBuilder.AccessorRemove;
            }
        }

        /// <summary>
        /// The row count less GroupCommon, clamped to at least 1; with 10 rows and GroupCommon 3 it
        /// gives 7, and with GroupCommon 12 it gives 1.
        /// </summary>
        internal int BindingContext
        {
            get
            {
                int rc = ForumId - GroupCommon;
                if (rc < 1) rc = 1;
                return rc;
            }
        }

        /// <summary>
        /// Bands are matched by name against the entity's DoubleOBj, and null entries are skipped.
        /// Every match reassigns AllUpper from that band's filtered row count, so the last matching
        /// band wins.
        /// </summary>
        internal void EnforceMerge(LogOnModel[] bands)
        {
            if (IsTypeBuilder != null && IsTypeBuilder.RequestCount != null)
            {
                BaseEntity m = IsTypeBuilder.RequestCount;

                for (int i = 0; i < bands.Length; i++)
                    if (bands[i] != null && m.DoubleOBj == bands[i].HasCreatorMaps)
                    {
                        m.AllUpper = IndexBased.ReplaceRule(bands[i].IsTypeBuilder.GetStackRange(), m.GetByOid);
                    }
            }
        }

        internal void ReadStartArray(int count, int first, int last, int offset)
        {
            // The tracker is created on first use, anchored at the band's left edge plus that
            // call's offset; later offsets do not move the anchor.
            if (OutIdx == null) OutIdx = new UpdateWrapper(this.IsAmbiguous.Left + offset);
            OutIdx.AddExtension(first, last, count);
        }

        /// <summary>
        /// Adds to this band's column counter and records the span on the parent's tracker, not on
        /// this band's.
        /// </summary>
        internal void CreateMargin(int count, int first, int last, int offset)
        {
            UrlTemplate += count;
            if (Predecessor != null) Predecessor.ReadStartArray(count, first, last, offset);
        }

        internal void ProcessOrder(int count, int first, int last, int offset)
        {
            // Row counterpart of ReadStartArray, anchored at the band's top edge plus offset.
            if (COMMITTING == null) COMMITTING = new UpdateWrapper(this.IsAmbiguous.Top + offset);
            COMMITTING.AddExtension(first, last, count);
        }

        internal void OnActivated(int count, int first, int last, int offset)
        {
            FMSILModule += count;
            if (Predecessor != null) Predecessor.ProcessOrder(count, first, last, offset);
        }

        /// <summary>
        /// Calls SetCredentials on this band's own data before the mode check, so mode None still
        /// does that and skips the children. CoreOutput is passed to children as CallConvWinapi.
        /// Each child with data is moved to its master record before its own subtree is handled.
        /// </summary>
        internal void WriteTraceLog(GoodDest mode)
        {
            if (IsTypeBuilder != null) IsTypeBuilder.SetCredentials();
            
            if (mode == GoodDest.None) return;

            GoodDest tf = mode;
            if (mode == GoodDest.CoreOutput) tf = GoodDest.CallConvWinapi;

            for (int i = 0; i < this.IsArbiter.LastSendTime; i++)
            {
                KeyType KL1 = IsArbiter[i].IsTypeBuilder;
                if (KL1 != null) KL1.WithIndex();
                IsArbiter[i].WriteTraceLog(tf);
            }
        }

        internal void BadCodec(GoodDest mode)
        {
            // Unlike WriteTraceLog, a band without data stops here and its children are not
            // touched. The children are then processed with WriteTraceLog, not with this method.
            if (IsTypeBuilder == null) return;
            IsTypeBuilder.IsSelectedPage();

            if (mode == GoodDest.None) return;
            
            GoodDest tf = mode;
            if (mode == GoodDest.CoreOutput) tf = GoodDest.CallConvWinapi;

            for (int i = 0; i < this.IsArbiter.LastSendTime; i++)
            {
                KeyType KL1 = IsArbiter[i].IsTypeBuilder;
                if (KL1 != null) KL1.WithIndex();
                IsArbiter[i].WriteTraceLog(tf);
            }
        }

        internal bool GetProvider()
        {
            // A band without data is reported as at end of data.
            if (IsTypeBuilder == null) return true;
            return IsTypeBuilder.GenUnboxArg();
        }

        /// <summary>
        /// Sets the flag on this band and its whole subtree, walking children from last to first.
        /// </summary>
        internal void BuildLambda(bool value)
        {
            HasPaddingTop = value;
            if (IsArbiter != null)
            {
                for (int i = IsArbiter.LastSendTime - 1; i >= 0; i--)
                    IsArbiter[i].BuildLambda(value);
            }
        }

        internal FlexCel.Core.TXlsCellRange IsAmbiguous
        {
            get { return bandRange; }
        }

        internal FlexCel.Core.TXlsCellRange IsGranted
        {
            get { return originalRange; }
        }

        internal LogOnModel Predecessor
        {
            get { return parentBand; }
            set { parentBand = value; }
        }

        internal LogOnModel Groups
        {
            get { return groupBand; }
            set { groupBand = value; }
        }

        internal DebugType IsArbiter
        {
            get { return childBands; }
        }

        internal PopType HasBeenStopped
        {
            get { return bandKind; }
            set { bandKind = value; }
        }

        internal bool AsBsonMinKey
        {
            get { return crossTabFlag; }
        }

        public string HasCreatorMaps
        {
            get { return bandName; }
            set { bandName = value; }
        }

        public string SourceVersion
        {
            get { return queryName; }
            set { queryName = value; }
        }


        #endregion
        #region Comparers

        /// <summary>
        /// Orders first by current range, then by original range; the argument must be a
        /// LogOnModel.
        /// </summary>
        public int CompareTo(object obj)
        {
            FlexCel.Core.TXlsCellRange nr1 = ((LogOnModel)obj).IsAmbiguous;
            int res = Compare(bandRange, nr1);
            if (res != 0) return res;

            FlexCel.Core.TXlsCellRange nr2 = ((LogOnModel)obj).IsGranted;
            return Compare(originalRange, nr2);
        }

        /// <summary>
        /// Orders by left and then top ascending, then by right and bottom descending. For A1:C5
        /// against A1:B2, the right edges 3 and 2 give -1, so the enclosing range sorts first.
        /// </summary>
        static private int Compare(FlexCel.Core.TXlsCellRange r1, FlexCel.Core.TXlsCellRange r2)
        {
            if (r1.Left < r2.Left)       return -1;
            if (r1.Left > r2.Left)       return 1;
            if (r1.Top < r2.Top)           return -1;
            if (r1.Top > r2.Top)           return 1;
            if (r1.Right > r2.Right)      return -1; //Inverted because bigger sizes should go first.
            if (r1.Right < r2.Right)       return 1;  //Inverted because bigger sizes should go first.
            if (r1.Bottom > r2.Bottom)      return -1;
            if (r1.Bottom < r2.Bottom)       return 1;

            return 0;
        }
        #endregion

        #region ModifierEntity Members

        /// <summary>
        /// These four edges of the current range feed ValueGetter's top-then-left ordering.
        /// </summary>
        public int RangeValidator
        {
            get { return this.IsAmbiguous.Top;  }
        }

        public int TcpPort
        {
            get { return this.IsAmbiguous.Left; }
        }
        public int TimeToLive
        {
            get { return this.IsAmbiguous.Bottom; }
        }
        public int InnerSelector
        {
            get { return this.IsAmbiguous.Right; }
        }

        #endregion
        #region Dispose

        /// <summary>
        /// With Order 2, the first two calls only decrement; the third removes the band from the
        /// list and disposes it with its children.
        /// </summary>
        public void IsClass(GuidMapping bands)
        {
            if (Order > 0)
            {
                Order--;
                return;
            }

            if (bands != null && bands.Contains(this))
            {
                bands.Remove(this);
            }

            DisposeBand(bands, true);
        }

        /// <summary>
        /// Releases only this band's own resources, leaving children and any band list untouched.
        /// </summary>
        public void CreateText()
        {
            DisposeBand(null, false);
        }

        /// <summary>
        /// The data source and attached values are released on every path. Children are released
        /// only when recursive is true: through IsClass when a band list is given, so their counts
        /// apply, and otherwise with their whole subtree.
        /// </summary>
        private void DisposeBand(GuidMapping bands, bool recursive)
        {
            if (dataSourceLink != null)
                dataSourceLink.Dispose();

            if (OpenId20 != null)
            {
                foreach (FakeTimer o in OpenId20)
                    if (o != null) o.Dispose();
            }

            if (MaskErrors != null)
                MaskErrors.Dispose();

            if (SnSectionHdr != null)
                SnSectionHdr.Dispose();

            if (recursive)
            {
                for (int i = 0; i < this.IsArbiter.LastSendTime; i++)
                {
                    LogOnModel o = IsArbiter[i];
                    if (bands == null)
                        o.DisposeBand(null, true);
                    else
                        o.IsClass(bands);
                }
            }
            GC.SuppressFinalize(this);
        }


        #endregion Dispose

        #region IsMaster
        /// <summary>
        /// Looks at the children of the parent's CreatorMap. For each flagged sibling starting left
        /// of col, it adds (FilterSettings-1, floored at 0) times that sibling's width. A sibling
        /// with FilterSettings 3 and width 2 adds 4.
        /// </summary>
        internal int TestGreenInfo(int col)
        {
            if (Predecessor == null) return 0;
            if (Predecessor.CreatorMap == null) return 0;

            int rc = 0;
            DebugType siblings = Predecessor.CreatorMap.IsArbiter;
            for (int k = 0; k < siblings.LastSendTime; k++)
            {
                if (siblings[k].ComErrorMask && siblings[k].TcpPort < col)
                {
                    int kidc = siblings[k].FilterSettings;
                    if (kidc > 0) kidc--;

                    rc += kidc * siblings[k].IsAmbiguous.ColCount;
                }
            }
            return rc;
        }

        /// <summary>
        /// Same sum as TestGreenInfo but over this band's own children.
        /// </summary>
        internal int Generate(int col)
        {
            int rc = 0;
            for (int i = 0; i < this.IsArbiter.LastSendTime; i++)
            {
                if (IsArbiter[i].ComErrorMask && IsArbiter[i].TcpPort < col)
                {
                    int kidc = IsArbiter[i].FilterSettings;
                    if (kidc > 0) kidc--;

                    rc += kidc * IsArbiter[i].IsAmbiguous.ColCount;
                }
            }
            return rc;
        }

        /// <summary>
        /// Row counterpart of TestGreenInfo, but siblings above row add their full FilterSettings
        /// without the decrement.
        /// </summary>
        internal int NotOutputJson1(int row)
        {
            if (Predecessor == null) return 0;
            if (Predecessor.CreatorMap == null) return 0;


            int rc = 0;
            DebugType siblings = Predecessor.CreatorMap.IsArbiter;
            for (int k = 0; k < siblings.LastSendTime; k++)
            {
                if (siblings[k].ComErrorMask && siblings[k].RangeValidator < row)
                {
                    rc += siblings[k].FilterSettings;
                }
            }
            return rc;
        }

        /// <summary>
        /// Depth-first check for a CreatorMap on this band or any descendant, stopping at the first
        /// one found.
        /// </summary>
        internal bool ClearTake()
        {
            if (CreatorMap != null) return true;
            for (int i = 0; i < IsArbiter.LastSendTime; i++)
                if (IsArbiter[i].ClearTake()) return true;

            return false;
        }
        #endregion

        #region IMemoryObject Members

        /// <summary>
        /// True only when every band with data on the path to the root is at position 0.
        /// </summary>
        internal bool TestGenerate()
        {
            for (LogOnModel om = this; om != null; om = om.Predecessor)
            {
                if (om.IsTypeBuilder != null && om.IsTypeBuilder.Cancelled != 0) return false;
            }
            return true;
        }

        /// <summary>
        /// A source with 5 rows must be at position 4; one with 0 rows would need position -1.
        /// </summary>
        internal bool NameToCode()
        {
            for (LogOnModel om = this; om != null; om = om.Predecessor)
            {
                if (om.IsTypeBuilder != null && om.IsTypeBuilder.Cancelled != om.ForumId - 1) return false; //Only the last entry in each detail tells that we are at eof.
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Compares only top, then left; the right and bottom edges are ignored.
    /// </summary>
    internal class ValueGetter : IComparer<ModifierEntity>
    {

        #region IComparer<ModifierEntity> Members

        public int Compare(ModifierEntity x, ModifierEntity y)
        {
            if (x.RangeValidator != y.RangeValidator) return (x.RangeValidator).CompareTo(y.RangeValidator);
            return (x.TcpPort).CompareTo(y.TcpPort);
        }

        #endregion
    }

    #region DebugType
    internal class DebugType
    {
        /// <summary>
        /// A shared instance of the top-then-left comparer; SetTextLength does not use it.
        /// </summary>
        static internal readonly ValueGetter NameOfDay = new ValueGetter();

        protected List<LogOnModel> RESERVERD;

        internal DebugType()
        {
            RESERVERD = new List<LogOnModel>();
        }
        
        internal void FindPort(LogOnModel band)
        {            
            RESERVERD.Add(band);
        }

        /// <summary>
        /// Inserts at index, shifting later bands; index may equal LastSendTime to append.
        /// </summary>
        internal void TestAsBsonNull(int index, LogOnModel band)
        {
            RESERVERD.Insert(index, band);
        }

        internal LogOnModel this[int index]
        {
            get
            {
                return (LogOnModel)RESERVERD[index];
            }
            set
            {
                RESERVERD[index] = value;
            }
        }

        internal int LastSendTime
        {
            get
            {
                return RESERVERD.Count;
            }
        }

        internal void AsyncStepInto(int index)
        {
            RESERVERD.RemoveAt(index);
        }

        /// <summary>
        /// Sorts with the default comparer, i.e. LogOnModel.CompareTo, so enclosing ranges come
        /// before the ranges they contain. List.Sort does not keep the order of equal elements.
        /// </summary>
        internal void SetTextLength()
        {
            RESERVERD.Sort();
        }
        
    }

    #endregion DebugType

}
