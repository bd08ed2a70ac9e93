/*
 * A node in the tree of template queries. Each node holds its dataset, parent, linked query,
 * children, cell range and direction. The constructor registers the node in the shared query list
 * and may stretch its range across the whole sheet. Navigation resets a node's own dataset, then
 * moves each child's data to its master record before recursing. Insertion counters on a node are
 * forwarded to its parent's row or column trackers. Release disposes datasets and caches and,
 * through DeleteClient, walks the subtree while honouring each node's skip counter.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Data;
using FlexCel.Report;
using FlexCel.XlsAdapter;


namespace FlexCel.Report
{
    /// <summary>
    /// Represents a query inside a template. 
    /// </summary>
    internal class UnaryPixelOp : System.IComparable, PatternHelper
    {
        private BsonObjectId dataSet;
        /// <summary>
        /// While positive, each DeleteClient call only decrements this value, and the query stays
        /// registered and alive.
        /// </summary>
        internal int InitialState;

        [FlexCel.Core.OneEndpoint]
        private UnaryPixelOp parent;

        [FlexCel.Core.OneEndpoint]
        private UnaryPixelOp linkedQuery;

        private AssignableExpr children;

        private FlexCel.Core.TXlsCellRange range;
        private FlexCel.Core.TXlsCellRange originalRange;
        private Model9 direction;
        private string displayName;
        private string name;
        private bool fakeBand;
        internal TriggerBuilder[] ShowHelpJson;
        internal ScrollUtils Customizations;

        #region Query control properties

        #region Backing Fields
        internal bool UnreadChar;
        internal int IndentString;
        internal int BufferPtr;
        internal int VERSION;
        internal int SzArray;
        internal int WhiteSpace;
        internal _default Plurals;
        internal _default OutputValues;
        internal bool ResultExpr;
        internal int NumberOrders;
        internal bool Endfilter;

        [FlexCel.Core.OneEndpoint]
        internal UnaryPixelOp MD5NotPossible;
        internal bool OAKLEY1536;
        internal int MarkMapRaw;

        #endregion

        #endregion

        #region Constructors
        internal UnaryPixelOp(QueryLetClause queries, BsonObjectId aDataSet, UnaryPixelOp aParent, UnaryPixelOp aLinkedQuery,
            FlexCel.Core.TXlsCellRange aRange, string aDisplayName, Model9 aDirection, bool aFakeBand, string aName, bool expandRange)
        {
            // The query is added to the list before any field is set.
            if (queries != null) queries.Add(this);

            dataSet = aDataSet;
            parent = aParent;
            linkedQuery = aLinkedQuery;
            children = new AssignableExpr();
            direction = aDirection;
            displayName = aDisplayName;
            name = aName;
            fakeBand = aFakeBand;

            if (aRange != null)
            {
                // Clones keep the caller's range untouched. Keeping a separate original also
                // preserves the unexpanded bounds for CompareTo.
                range = (FlexCel.Core.TXlsCellRange)aRange.Clone();
                originalRange = (FlexCel.Core.TXlsCellRange)aRange.Clone();
                if (expandRange)
                {
                    // ConstructorMap reads direction, which was assigned above, so the assignment
                    // must come first. ClassSize and First stretch the range over every row;
                    // ShiftLeft and Left stretch it over every column.
                    if (ConstructorMap == Model9.ClassSize || ConstructorMap == Model9.First)
                    {
                        range.Top = 1;
                        range.Bottom = FlexCel.Core.FlxConsts.Max_Rows + 1;
                    }

                    if (ConstructorMap == Model9.ShiftLeft || ConstructorMap == Model9.Left)
                    {
                        range.Left = 1;
                        range.Right = FlexCel.Core.FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                originalRange = null;
                range = null;
            }
        }

        /// <summary>
        /// The parent also serves as the linked query.
        /// </summary>
        internal UnaryPixelOp(QueryLetClause queries, BsonObjectId aDataSet, UnaryPixelOp aParent, FlexCel.Core.TXlsCellRange aRange, string aDisplayName, Model9 aDirection, bool aFakeBand, string aName, bool expandRange)
            : this(queries, aDataSet, aParent, aParent, aRange, aDisplayName, aDirection, aFakeBand, aName, expandRange)
        {
        }

        #endregion

        #region Management
        internal BsonObjectId ExpectedType
        {
            get {return dataSet;}
            set {dataSet = value;}
        }

        internal int PositionMode
        {
            get
            {
                // A query without a dataset counts as one record.
                if (ExpectedType == null) return 1;
                return ExpectedType.FlushTimeout;
            }
        }

        internal int PublicProperty
        {
            get
            {
                // Example: 10 records with NumberOrders 3 gives 7; 5 records with NumberOrders 7
                // is clamped to 1.
                int i = PositionMode - NumberOrders;
                if (i < 1) i = 1;
                return i;
            }
        }

        /// <summary>
        /// When the dataset is a CacheAttribute, it finds the child whose name equals AclWrite and
        /// sizes it from that child's filtered row count. If several children match, the last one
        /// wins.
        /// </summary>
        internal void ParseStub(UnaryPixelOp[] childQueries)
        {
            if (ExpectedType != null && ExpectedType.Groups != null)
            {
                CacheAttribute summaCounter = ExpectedType.Groups;
                for (int i = 0; i < childQueries.Length; i++)
                {
                    if (childQueries[i] != null && summaCounter.AclWrite == childQueries[i].ClrNamespace)
                    {
                        summaCounter.MandatorySize = BsonDouble.GetNewInstance(childQueries[i].ExpectedType.IsWhitespace(), summaCounter.Truncator);
                    }
                }
            }
        }

        internal void PeekMode(int count, int start, int end, int offset)
        {
            // Created on first use, anchored at the range's left column plus offset, so the range
            // must not be null at that point.
            if (Plurals == null)
                Plurals = new _default(PathAndQuery.Left + offset);

            Plurals.Homogenize(start, end, count);
        }

        /// <summary>
        /// Counts the inserted columns here and reports them to the parent's column tracker;
        /// VisitPredicate is the row counterpart.
        /// </summary>
        internal void TryModify(int count, int start, int end, int offset)
        {
            IndentString += count;
            if (Aggregator != null)
                Aggregator.PeekMode(count, start, end, offset);
        }

        internal void MultipleLet(int count, int start, int end, int offset)
        {
            if (OutputValues == null)
                OutputValues = new _default(PathAndQuery.Top + offset);

            OutputValues.Homogenize(start, end, count);
        }

        internal void VisitPredicate(int count, int start, int end, int offset)
        {
            BufferPtr += count;
            if (Aggregator != null)
                Aggregator.MultipleLet(count, start, end, offset);
        }
        #endregion

        #region Dependencies

        #region Navigation
        /// <summary>
        /// Resets this dataset; with mode None, children are left alone. VerBuild is passed to
        /// children as MatchDocument. Each child's dataset is moved to its master record before
        /// that child recurses, so positions settle from the top down.
        /// </summary>
        internal void HueSaturation(EFunction mode)
        {
            if (ExpectedType != null)
               ExpectedType.CreateLayout();
            if (mode == EFunction.None) {return;}

            EFunction childMode = mode;
            if (mode == EFunction.VerBuild) childMode = EFunction.MatchDocument;

            for (int i = 0; i < children.PInvokeInfo; i++)
            {
                BsonObjectId current = children[i].ExpectedType;
                if (current != null) { current.PrettyPrint(); }

                children[i].HueSaturation(childMode);
            }
        }

        internal void CreateManifest(EFunction mode)
        {

            // Unlike HueSaturation, a query without a dataset stops here and its children are not
            // visited.
            if (ExpectedType == null)
               return;

            ExpectedType.JoinTest();
            if (mode == EFunction.None)
               return;

            EFunction childMode = mode;
            if (mode == EFunction.VerBuild) childMode = EFunction.MatchDocument;

            for (int i = 0; i < children.PInvokeInfo; i++)
            {
                BsonObjectId current = children[i].ExpectedType;
                if (current != null) { current.PrettyPrint(); }
                children[i].HueSaturation(childMode);
            }
        }
		
        #endregion

        #region State
        internal bool NormalIf2()
        {
            // No dataset counts as end of data.
            if (ExpectedType == null)
               return true;

            return ExpectedType.ExitReadLock();
        }

        /// <summary>
        /// Sets the flag for this query and all its children.
        /// </summary>
        internal void GetCurrentChar(bool value)
        {
            // The flag is set on this query and on every descendant, recursively.
            UnreadChar = value;
            if (children != null)
            {
                for (int i=children.PInvokeInfo-1; i >= 0; i--)
                {
                    children[i].GetCurrentChar(value);
                }
            }
        }
        #endregion

        #endregion


        #region PatternHelper Implementation

        internal FlexCel.Core.TXlsCellRange PathAndQuery
        {
            get {return range;}
        }

        internal FlexCel.Core.TXlsCellRange ArchiveEvery
        {
            get {return originalRange;}
        }

        internal UnaryPixelOp Aggregator
        {
            get {return parent;}
            set {parent = value;}
        }

        internal UnaryPixelOp Member5
        {
            get {return linkedQuery;}
            set {linkedQuery = value;}
        }

        internal AssignableExpr PreviousLine
        {
            get {return children;}
        }

        internal Model9 ConstructorMap
        {
            get {return direction;}
            set {direction = value;}
        }

        internal bool SlidingTimeout
        {
            get {return fakeBand;}
        }

        public string ClrNamespace
        {
            get {return name;}
            set {name = value;}
        }

        public string ShowArguments
        {
            get {return displayName;}
            set {displayName = value;}
        }

        public int CompareTo(object obj)
        {
            FlexCel.Core.TXlsCellRange orobj = ((UnaryPixelOp)obj).PathAndQuery;
            // Orders by current range first and falls back to the original range only on a tie.
            int i = CompareRange(range, orobj);
            if (i != 0) return i;

            FlexCel.Core.TXlsCellRange mobj = ((UnaryPixelOp)obj).ArchiveEvery;
            return CompareRange(originalRange, mobj);
        }

        /// <summary>
        /// Left then top ascending; then the wider range, then the taller one, comes first.
        /// Example: A1:C5 sorts before A1:B5 because its Right of 3 beats 2, so an enclosing range
        /// precedes the ranges it contains at the same corner.
        /// </summary>
        private static int CompareRange(FlexCel.Core.TXlsCellRange r1, FlexCel.Core.TXlsCellRange r2)
        {
            if (r1.Left < r2.Left) return -1;
            if (r1.Left > r2.Left) return 1;

            if (r1.Top < r2.Top) return -1;
            if (r1.Top > r2.Top) return 1;

            if (r1.Right > r2.Right) return -1;
            if (r1.Right < r2.Right) return 1;

            if (r1.Bottom > r2.Bottom) return -1;
            if (r1.Bottom < r2.Bottom) return 1;

            return 0;
        }


        /// <summary>
        /// These coordinates read the current range, which may have been expanded in the
        /// constructor.
        /// </summary>
        public int Following {get {return PathAndQuery.Top;}}
        public int ViewBag {get {return PathAndQuery.Left;}}
        public int HasMethods {get {return PathAndQuery.Bottom;}}
        public int Branch {get {return PathAndQuery.Right;}}

        #endregion


        #region Destroy

        /// <summary>
        /// Unregisters and releases this query and its subtree. Each child goes through
        /// DeleteClient, so a child with a positive InitialState survives and stays registered.
        /// </summary>
        public void DeleteClient(QueryLetClause queries)
        {
            if(InitialState > 0)
            {
                InitialState--;
                return;
            }

            if(queries != null && queries.Contains(this)) queries.Remove(this);

            Release(queries, true);

        }

        /// <summary>
        /// Releases only this query's own resources. It stays in any list, and its children are not
        /// touched.
        /// </summary>
        public void ToUint()
        {
            Release(null, false);
        }

        private void Release(QueryLetClause queries, bool releaseChildren)
        {
            if (dataSet != null) dataSet.Dispose();
            if (ShowHelpJson != null)
            {
                foreach (TriggerBuilder p in ShowHelpJson)
                {
                    if (p != null) p.Dispose();
                }
            }
            if (Customizations != null) Customizations.Dispose();

            if (releaseChildren)
            {
			
                for (int i = 0; i < PreviousLine.PInvokeInfo; i++)
                {
                    UnaryPixelOp current = PreviousLine[i];

                    // Without a list, each child is released with its whole subtree.
                    if (queries == null) current.Release(null, true);
                    else current.DeleteClient(queries);
                }
            }

            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Extra columns produced by the children of the parent's MD5NotPossible query that are
        /// flagged and start left of column. Each adds one less than its MarkMapRaw (when positive)
        /// times its width. Example: MarkMapRaw 3 and width 2 add 4 columns.
        /// </summary>
        internal int ArrayFloat(int column)
        {
            if (this.Aggregator == null) return 0;
            if (this.Aggregator.MD5NotPossible == null) return 0;

            int Result = 0;
            AssignableExpr siblings = Aggregator.MD5NotPossible.PreviousLine;

            for (int i = 0; i < siblings.PInvokeInfo; i++)
            {
                if (siblings[i].OAKLEY1536 && siblings[i].ViewBag < column)
                {
                    int level = siblings[i].MarkMapRaw;
                    if (level > 0) level--;
                    Result += level * siblings[i].PathAndQuery.ColCount;
                }
            }
            return Result;
        }

        /// <summary>
        /// Same column sum as ArrayFloat, taken over this query's own children.
        /// </summary>
        internal int OnEndClose(int column)
        {
            int Result = 0;

            for (int i = 0; i < PreviousLine.PInvokeInfo; i++)
            {
                if (PreviousLine[i].OAKLEY1536 && PreviousLine[i].ViewBag < column)
                {
                    int level = PreviousLine[i].MarkMapRaw;
                    if (level > 0) level--;
                    Result += level * PreviousLine[i].PathAndQuery.ColCount;
                }
            }
            return Result;
        }



        /// <summary>
        /// Row counterpart of ArrayFloat for siblings that start above row. Here the full
        /// MarkMapRaw is added with no decrement and no scaling by height.
        /// </summary>
        internal int CompleteTypes(int row)
        {
            if (Aggregator == null) return 0;
            if (Aggregator.MD5NotPossible == null) return 0;

            int Result = 0;
            AssignableExpr siblings = Aggregator.MD5NotPossible.PreviousLine;

            for (int i = 0; i < siblings.PInvokeInfo; i++)
            {
                if (siblings[i].OAKLEY1536 && siblings[i].Following < row)
                {
                    Result += siblings[i].MarkMapRaw;
                }
            }
            return Result;
        }

        /// <summary>
        /// Depth-first: true if this query or any descendant has MD5NotPossible set.
        /// </summary>
        internal bool ReadFields()
        {
            if (this.MD5NotPossible != null) return true;

            for (int i = 0; i < PreviousLine.PInvokeInfo; i++)
            {
                if (PreviousLine[i].ReadFields()) return true;
            }
            return false;
        }

       /// <summary>
       /// True when every dataset from this query up to the root is on its first record; queries
       /// without a dataset are ignored.
       /// </summary>
       internal bool TriggersFired()
        {
            for (UnaryPixelOp p = this; p != null; p = p.Aggregator)
            {
                if (p.ExpectedType != null && p.ExpectedType.ConnectionMode != 0) return false;
            }
            return true;
        }


        /// <summary>
        /// True when every dataset up the chain is on its last record, that is, Position equals
        /// RowCount - 1.
        /// </summary>
        internal bool GetTheType()
        {
            for (UnaryPixelOp p = this; p != null; p = p.Aggregator)
            {
                if (p.ExpectedType != null && p.ExpectedType.ConnectionMode != p.PositionMode - 1) return false;
            }
            return true;
        }

			
    }


    /// <summary>
    /// Sorts row by row: by top row, then by left column.
    /// </summary>
    internal class PixelateData : System.Collections.Generic.IComparer<PatternHelper>
    {
        #region IComparer<PatternHelper> Members

        public int Compare(PatternHelper x, PatternHelper y)
        {
            if (x.Following != y.Following) return x.Following.CompareTo(y.Following);
            return x.ViewBag.CompareTo(y.ViewBag);
        }

        #endregion
    }

}
