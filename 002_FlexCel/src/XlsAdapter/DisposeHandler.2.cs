/*
 * Stores rectangular items, each with a first and last column and row, in a quadtree and returns
 * the candidate items for a single cell. DisposeHandler holds the root ChainForwarder node. It
 * creates that node from the first item and replaces it whenever an insert returns a new enclosing
 * parent. Each node starts as a leaf that buffers items under an exact bounding box. On the tenth
 * item the leaf snaps its bounds to an aligned power-of-two square and pushes each item into the
 * quadrant that holds it whole, keeping items that straddle a midpoint at the node. Lookups walk
 * down the quadrants containing the cell and gather every item held along that path.
 */
using System;
using System.Collections.Generic;

#region Uses

#endregion

namespace FlexCel.XlsAdapter
{
    #region Interfaces

    internal class DisposeHandler<T> where T : PasteAction
    {
        /// <summary>
        /// Root node; null means the tree is empty. Inserts after the first can return a different
        /// node, so the root is reassigned each time.
        /// </summary>
        private ChainForwarder<T> RequestPathKey;

        public DisposeHandler()
        {
        }
        #endregion 

        #region Public Methods
        /// <summary>
        /// Adds one item. The first item becomes a one-item leaf whose bounds are exactly that
        /// item's rectangle.
        /// </summary>
        public void KeyDown5(T JoinConditions)
        {
            if (RequestPathKey == null)
            {
                RequestPathKey = new ChainForwarder<T>(JoinConditions);
                return;
            }
            // WithMany returns this same node, or a new parent when a subdivided root does not
            // contain the item; either way the result becomes the root.
            RequestPathKey = RequestPathKey.WithMany(JoinConditions);
        }

        /// <summary>
        /// The first argument is checked against the column bounds and the second against the row
        /// bounds. The method returns null, with Inventory null, when the tree is empty or the cell
        /// lies outside the root.
        /// </summary>
        public List<T> ReadSymbol(int InnerRoot, int IsMapReduce, out PasteAction Inventory)
        {
            if (RequestPathKey == null)
            {
                Inventory = null;
                return null;
            }

            return RequestPathKey.AddAssignment(InnerRoot, IsMapReduce, out Inventory);
        }
        
        #endregion

        #region Private Methods
        /// <summary>
        /// Drops the whole tree, so the next KeyDown5 starts a fresh root leaf.
        /// </summary>
        internal void ToGraph()
        {
            RequestPathKey = null;
        }

        #endregion

    }

    internal class ChainForwarder<T> where T: PasteAction
    {

        /// <summary>
        /// Leaf capacity: when a leaf's buffer reaches this many items (ten), the leaf is converted
        /// into a subdivided node.
        /// </summary>
        private const int Event7X = 0x0A;
        /// <summary>
        /// Inclusive node bounds. NullableOf and SharedKey are the first and last column, and Child
        /// and SubKey are the first and last row, as the pcol/prow midpoints use them.
        /// </summary>
        private int NullableOf;
        private int Child;
        private int SharedKey;
        private int SubKey;

        /// <summary>
        /// Items held at this node itself rather than in a child. These are items that straddle a
        /// midpoint, items in a 1x1 node, and the item that created a parent node.
        /// </summary>
        private List<T> CurrentScope = null;

        /// <summary>
        /// Fixed-length leaf buffer with ClaimedXri slots used. It becomes null once the node is
        /// subdivided, which is how leaves are told apart from inner nodes.
        /// </summary>
        private T[] Sealed;
        private int ClaimedXri;

        /// <summary>
        /// Quadrant children, as the constructor and InsertFirst use them: Timeoutable upper left,
        /// BlobMD5 upper right, EmptyRuleSet lower left, AssignSym lower right. Any of them may be
        /// null.
        /// </summary>
        private ChainForwarder<T> Timeoutable;
        private ChainForwarder<T> EmptyRuleSet;
        private ChainForwarder<T> BlobMD5;
        private ChainForwarder<T> AssignSym;

        #region Constructors
        public ChainForwarder(T CountChanging)
        {
            Sealed = new T[Event7X];
            Sealed[0] = CountChanging;
            ClaimedXri = 1;

            // CmapEntrySize, EndpointOrder, DllName and PInvokeMethod are read as the item's first
            // column, first row, last column and last row.
            NullableOf = CountChanging.CmapEntrySize;
            Child = CountChanging.EndpointOrder;
            SharedKey = CountChanging.DllName;
            SubKey = CountChanging.PInvokeMethod;
        }

        /// <summary>
        /// Starts a one-item leaf with the given bounds. Stringify passes the quadrant rectangle
        /// here, so the leaf covers its whole quadrant rather than just the item.
        /// </summary>
        public ChainForwarder(T VisualLine, int ShowSpaces, int ClientMode, int TheTextBox, int TimeExecution)
        {
            Sealed = new T[Event7X];
            Sealed[0] = VisualLine;
            ClaimedXri = 1;

            NullableOf = ShowSpaces;
            Child = ClientMode;
            SharedKey = TheTextBox;
            SubKey = TimeExecution;
        }

        /// <summary>
        /// Builds a parent above an existing node Variable and a new item that Variable does not
        /// contain. The bounds become the union of both, snapped to an aligned square, and Variable
        /// is placed under the quadrant that holds it whole.
        /// </summary>
        public ChainForwarder(T Unlucky, ChainForwarder<T> Variable)
        {
            //init from spatialNode
            NullableOf = Unlucky.CmapEntrySize;
            Child = Unlucky.EndpointOrder;
            SharedKey = Unlucky.DllName;
            SubKey = Unlucky.PInvokeMethod;

            //init from existing node in tree
            TestElement(Variable);

            // Snapping has to come before IsEndStmtAhead, because the midpoints are taken from the
            // snapped bounds.
            AppendItem();

            // Sealed is never set here, so this node is an inner node from the start, and the new
            // item stays at this level without trying the quadrants.
            CurrentScope = new List<T>();
            CurrentScope.Add(Unlucky);

            int pcol;
            int prow;
            IsEndStmtAhead(out pcol, out prow);

            if (Variable.SubKey <= prow)
            {
                if (Variable.SharedKey <= pcol)
                {
                    Timeoutable = Variable; // Object goes into upper left quadrant, parent becomes our new child.
                }
                else if (Variable.NullableOf > pcol)
                {
                    BlobMD5 = Variable; // Object goes into upper right quadrant, as a sibling of our parent.
                }
                else
                {
                    FragmentData.StartListening(XlsErr.ErrInternal);
                    //this != want to childern, this != want to right, this.row <= want.col, this.col <= want.row
                    //that means that we are inside want. That should not happen.
                }
            }
            else if (Variable.Child > prow)
            {
                if (Variable.SharedKey <= pcol)
                {
                    EmptyRuleSet = Variable; // Object goes into lower left quadrant, as a child of our sibling.
                }
                else if (Variable.NullableOf > pcol)
                {
                    AssignSym = Variable; // Object goes into lower right quadrant, as sibling of our sibling
                }
                else
                {
                    FragmentData.StartListening(XlsErr.ErrInternal);
                    //this != want to childern, this != want to right, this.row <= want.col, this.col <= want.row
                    //that means that we are inside want. That should not happen.
                }
            }
            else
            {
                // Reached when Variable spans the row midpoint, so it fits in no quadrant.
                FragmentData.StartListening(XlsErr.ErrInternal);
            }
        }
        #endregion

        #region publics
        /// <summary>
        /// Inserts one item and returns the node that should take this node's place as root or in
        /// its parent's slot: either this node, or a new parent when a subdivided node does not
        /// contain the item.
        /// </summary>
        internal ChainForwarder<T> WithMany(T TotalBytesSent)
        {

            // Leaf path: there is no containment test, and the bounds grow to cover every item.
            // For example, columns 2–4 and rows 1–1 plus an item at columns 0–3 and rows 5–6 gives
            // columns 0–4 and rows 1–6.
            if (Sealed != null)
            {
                Sealed[ClaimedXri] = TotalBytesSent;
                ClaimedXri++;

                //Grow to be exact.
                if (TotalBytesSent.CmapEntrySize < NullableOf)
                {
                    NullableOf = TotalBytesSent.CmapEntrySize;
                }

                if (TotalBytesSent.EndpointOrder < Child)
                {
                    Child = TotalBytesSent.EndpointOrder;
                }

                if (TotalBytesSent.DllName > SharedKey)
                {
                    SharedKey = TotalBytesSent.DllName;
                }

                if (TotalBytesSent.PInvokeMethod > SubKey)
                {
                    SubKey = TotalBytesSent.PInvokeMethod;
                }

                // The tenth item triggers conversion before another write, so ClaimedXri never
                // indexes past the buffer.
                if (ClaimedXri < Event7X)
                {
                    return this;
                }

                //Convert
                AppendItem();
                // Order matters here. AppendItem has already snapped the bounds that FromEvent's
                // midpoints use, and FromEvent reads Sealed, so the buffer is cleared only
                // afterwards.
                FromEvent();
                ClaimedXri = 0;
                Sealed = null;
                return this;
            }

            // The subdivided node contains the item, so the item is routed toward a quadrant or
            // kept here, and the node returns itself.
            if (TotalBytesSent.CmapEntrySize >= NullableOf
                && TotalBytesSent.DllName <= SharedKey
                && TotalBytesSent.EndpointOrder >= Child
                && TotalBytesSent.PInvokeMethod <= SubKey)
            {
                int pcol2;
                int prow2;
                IsEndStmtAhead(out pcol2, out prow2);

                IsDayExcluded(pcol2, prow2, TotalBytesSent);
                return this;
                // we are in a parent node of the new object, let it subdivide it until we get to a node that 
                // does not contain the object we want to add.

            }

            // The item reaches outside this subdivided node, so the caller must store the returned
            // parent.
            return new ChainForwarder<T>(TotalBytesSent, this);
            //No containment relationship, make a parent for both
        }
        #endregion

        #region Private

        /// <summary>
        /// Distributes every buffered item using one midpoint pair computed from the freshly
        /// snapped bounds.
        /// </summary>
        private void FromEvent()
        {
            int pcol;
            int prow;
            IsEndStmtAhead(out pcol, out prow);

            for (int i = 0; i < ClaimedXri; i++)
            {
                T cel = Sealed[i];
                IsDayExcluded(pcol, prow, cel);
            }
        }

        /// <summary>
        /// Places one item, already inside this node, into the child for the quadrant that wholly
        /// contains it, or else into CurrentScope. IsArbiterOnly and Allocation are the last column
        /// and the last row of the left and upper halves.
        /// </summary>
        private void IsDayExcluded(int IsArbiterOnly, int Allocation, T Extends)
        {
            // only subdivide if we haven't made the sectors unitary (1 col x 1 row)
            if (SharedKey > NullableOf && SubKey > Child)
            {
                // Each flag tests whole containment in one quadrant. For example, with midpoints
                // (3, 3) in a block spanning 0–7, an item at columns 2–5 crosses the column split,
                // fails every flag, and stays here.
                var bw = Extends.PInvokeMethod <= Allocation && Extends.DllName <= IsArbiterOnly;
                var ce = Extends.PInvokeMethod <= Allocation && Extends.CmapEntrySize > IsArbiterOnly;
                var e0 = Extends.EndpointOrder > Allocation && Extends.CmapEntrySize > IsArbiterOnly;
                var h0 = Extends.EndpointOrder > Allocation && Extends.DllName <= IsArbiterOnly;

                if (bw || ce || h0 || e0)
                {
                    if (bw)
                    {
                        // The quadrant rectangles passed on start at IsArbiterOnly + 1 or
                        // Allocation + 1 on their far sides, so the four halves split the node
                        // without overlap.
                        Stringify(ref Timeoutable, Extends, NullableOf, Child, IsArbiterOnly, Allocation);
                        return;
                    }

                    if (ce)
                    {
                        Stringify(ref BlobMD5, Extends, IsArbiterOnly + 1, Child, SharedKey, Allocation);
                        return;
                    }

                    if (h0)
                    {
                        Stringify(ref EmptyRuleSet, Extends, NullableOf, Allocation + 1, IsArbiterOnly, SubKey);
                        return;
                    }

                    if (e0)
                    {
                        Stringify(ref AssignSym, Extends, IsArbiterOnly + 1, Allocation + 1, SharedKey, SubKey);
                        return;
                    }
                }
            }

            // Created on first use, for items that fit no quadrant or that arrive while the node
            // is 1x1.
            if (CurrentScope == null)
            {
                CurrentScope = new List<T>();
            }

            CurrentScope.Add(Extends);
        }

        /// <summary>
        /// Inserts into one quadrant slot through ref, so a new child or a new parent replaces that
        /// slot in place. Bundle through Descrption are the quadrant's first column, first row,
        /// last column and last row.
        /// </summary>
        private void Stringify(ref ChainForwarder<T> UserName, T BaseAddress, int Bundle, int DbTransaction, int FirstInWins, int Descrption)
        {
            if (UserName == null)
            {
                
                UserName = new ChainForwarder<T>(BaseAddress, Bundle, DbTransaction, FirstInWins, Descrption);
            }
            else if (ComputeHashKey(UserName, BaseAddress.CmapEntrySize, BaseAddress.EndpointOrder, BaseAddress.DllName, BaseAddress.PInvokeMethod))
            {
                // ComputeHashKey has just confirmed containment, so WithMany returns this same
                // child and its result can be ignored.
                UserName.WithMany(BaseAddress); //object contains us, so it gets to do the insert.
            }
            else
            {
                // The existing child does not contain the item, so a new parent covering both
                // takes the slot.
                UserName = new ChainForwarder<T>(BaseAddress, UserName);
            }
        }

        /// <summary>
        /// True when the rectangle (first column HasText, first row AllowOverflow, last column
        /// ConferenceId, last row OtherGuid) lies wholly inside LastContact's bounds, edges
        /// included.
        /// </summary>
        private bool ComputeHashKey(ChainForwarder<T> LastContact, int HasText, int AllowOverflow, int ConferenceId, int OtherGuid)
        {
            return HasText >= LastContact.NullableOf && ConferenceId <= LastContact.SharedKey
                && AllowOverflow >= LastContact.Child && OtherGuid <= LastContact.SubKey;
        }

        /// <summary>
        /// Widens this node's bounds to the union with SyncingFolder's bounds.
        /// </summary>
        private void TestElement(ChainForwarder<T> SyncingFolder)
        {
            if (NullableOf > SyncingFolder.NullableOf)
            {
                NullableOf = SyncingFolder.NullableOf;
            }

            if (Child > SyncingFolder.Child)
            {
                Child = SyncingFolder.Child;
            }

            if (SharedKey < SyncingFolder.SharedKey)
            {
                SharedKey = SyncingFolder.SharedKey;
            }

            if (SubKey < SyncingFolder.SubKey)
            {
                SubKey = SyncingFolder.SubKey;
            }
        }

        /// <summary>
        /// Snaps the bounds to a square whose side dim is a power of two and whose corner is a
        /// multiple of dim, doubling dim until the square covers them. Example: columns 3–5 and
        /// rows 6–6 give dim 4, where columns 0–3 fall short of column 5, so dim becomes 8 and the
        /// bounds become columns 0–7 and rows 0–7.
        /// </summary>
        public void AppendItem()
        {
            int dim = Math.Max(SubKey - Child, SharedKey - NullableOf) + 1;
            dim = HasElementType(dim);

            int bottom = (Child / dim) * dim + (dim - 1);
            int right = (NullableOf / dim) * dim + (dim - 1);

            while (right < SharedKey || bottom < SubKey)
            {
                dim *= 2;
                bottom = (Child / dim) * dim + (dim - 1);
                right = (NullableOf / dim) * dim + (dim - 1);
            }

            SubKey = bottom;
            SharedKey = right;
            Child = SubKey + 1 - dim;
            NullableOf = SharedKey + 1 - dim;
        }

        /// <summary>
        /// Rounds up to a power of two by smearing the highest set bit of n - 1 rightward and then
        /// adding one. For example, 3 becomes 2, then 3, then 4; 4 becomes 3, then 4; and 1 stays
        /// 1.
        /// </summary>
        private static int HasElementType(int HistorySize)
        {
            HistorySize--;
            HistorySize |= HistorySize >> 1;
            HistorySize |= HistorySize >> 2;
            HistorySize |= HistorySize >> 4;
            HistorySize |= HistorySize >> 8;
            HistorySize |= HistorySize >> 16;
            HistorySize++;

            return HistorySize;
        }
        
        #endregion

        #region Find
        /// <summary>
        /// Returns null, with ArrowVisible null, when the cell (CastType column, IDoWork row) lies
        /// outside this node. Otherwise it gathers the items along the path toward that cell.
        /// </summary>
        internal List<T> AddAssignment(int CastType, int IDoWork, out PasteAction ArrowVisible)
        {
            if (CastType < NullableOf || CastType > SharedKey || IDoWork < Child || IDoWork > SubKey)
            {
                ArrowVisible = null;
                return null;
            }

            // ArrowVisible starts as this node's bounds, and InsertFirst narrows two of its sides
            // at each level descended.
            ArrowVisible = new PasteAction(NullableOf, Child, SharedKey, SubKey);

            var ret = new List<T>();
            GetFirst(CastType, IDoWork, ArrowVisible, ret);

            return ret;
        }

        /// <summary>
        /// Adds this node's CurrentScope and, in a leaf, every buffered item. Nothing is tested
        /// against the cell, so the list holds candidates only. An inner node continues into the
        /// child for the cell's quadrant and stops when that slot is null.
        /// </summary>
        private void GetFirst(int EllipseOffset, int ExtraData, PasteAction LocalFileName, List<T> ADateTime)
        {
            if (CurrentScope != null)
            {
                ADateTime.AddRange(CurrentScope);
            }

            if (Sealed != null)
            {
                for (int i = 0; i < ClaimedXri; i++)
                {
                    ADateTime.Add(Sealed[i]);
                }
            }
            else
            {
                var sub = InsertFirst(EllipseOffset, ExtraData, LocalFileName);
                if (sub != null)
                {
                    sub.GetFirst(EllipseOffset, ExtraData, LocalFileName, ADateTime);
                }
            }
        }

        /// <summary>
        /// Picks the point's quadrant and narrows Strict to it even when that child is null. For
        /// example, in a block spanning 0–7, a point at column 5 and row 2 takes the upper right,
        /// setting Strict's first column to 4 and its last row to 3.
        /// </summary>
        private ChainForwarder<T> InsertFirst(int MenuIcon, int IsCheckable, PasteAction Strict)
        {
            int pcol;
            int prow;
            IsEndStmtAhead(out pcol, out prow);

            if (MenuIcon <= pcol) //Left quadrants
            {
                Strict.DllName = pcol;
                if (IsCheckable <= prow) //Upper left
                {
                    Strict.PInvokeMethod = prow;
                    return Timeoutable;
                }
                else //Lower left
                {
                    Strict.EndpointOrder = prow + 1;
                    return EmptyRuleSet;
                }
            }
            else //Right quadrants
            {
                Strict.CmapEntrySize = pcol + 1;
                if (IsCheckable <= prow) //Upper right
                {
                    Strict.PInvokeMethod = prow;
                    return BlobMD5;
                }
                else //Lower right
                {
                    Strict.EndpointOrder = prow + 1;
                    return AssignSym;
                }
            }
        }


        /// <summary>
        /// Gives the last column and last row of the left and upper halves. For bounds 0–7 this is
        /// ((7 + 0 + 1) / 2) - 1 = 3, so the halves are 0–3 and 4–7.
        /// </summary>
        private void IsEndStmtAhead(out int ModifierTokens, out int NewScreenshot)
        {
            ModifierTokens = ((SharedKey + NullableOf + 1) / 2) - 1;
            NewScreenshot = ((SubKey + Child + 1) / 2) - 1;
        }
        #endregion
    }

}
