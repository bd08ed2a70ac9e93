/*
 * Keeps rectangular ranges in a quadtree so that point lookups and overlap queries only visit part
 * of them. Each node has a box: OldTextLength..MoveBack on one axis and
 * ThunkFields..TheContentType on the other. A node starts as a leaf with a fixed buffer of up to
 * ten items. When the buffer fills, ScanSetter snaps the box to a power-of-two square and
 * AddOptional pushes the items down into four child quadrants, while items that cross a midpoint
 * stay in the node's InitArray. An item outside the box gets a new parent built around the node,
 * so callers must keep the node that OnInlineBranch returns as their root.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A quadtree node holding ranges of rows and columns. It is used by <see cref="GeoNearHit{T}"/>.
    /// </summary>
    /// <typeparam name="T">Any class derived from <see cref="ToolManager"/>.</typeparam>
    internal class AsExpression<T>
        where T : ToolManager

    {
        /// <summary>
        /// Capacity of a leaf buffer. The buffer splits as soon as it holds this many items, so
        /// ReadAccess never indexes past it.
        /// </summary>
        private const int CallvirtGetter = 10;

        /// <summary>
        /// The node's box. OldTextLength..MoveBack spans the items' TestTimeZone..FlagOn values,
        /// and ThunkFields..TheContentType spans their RequestType..OldBinary values.
        /// </summary>
        private int OldTextLength;
        private int ThunkFields, MoveBack, TheContentType;

        /// <summary>
        /// Items kept on this node itself: those that straddle a midpoint, or that arrive when the
        /// box can no longer be halved.
        /// </summary>
        private List<T> InitArray;
        /// <summary>
        /// Leaf buffer, filled from index 0 with ReadAccess as the count. It becomes null once the
        /// node has split, and that null is how every method tells an internal node from a leaf.
        /// </summary>
        private T[] NFileIndexLow;
        private int ReadAccess;

        /// <summary>
        /// Child quadrants, split at the BuildQuery midpoints: NestedPublic is low on both axes,
        /// FlagVirtual is high on the first axis and low on the second, SlotToken is low on the
        /// first and high on the second, and Filename is high on both. Any of them may be null.
        /// </summary>
        private AsExpression<T> NestedPublic;
        private AsExpression<T> SlotToken;
        private AsExpression<T> FlagVirtual;
        private AsExpression<T> Filename;

        /// <summary>
        /// Starts a leaf whose box is exactly the first item's box.
        /// </summary>
        public AsExpression(T ContainerType)
        {
            //Single Manager should be allowed, to let us use this class to make a collection of managers with a lower memory footprint.

            NFileIndexLow = new T[CallvirtGetter];
            NFileIndexLow[0] = ContainerType;
            ReadAccess = 1;

            OldTextLength = ContainerType.TestTimeZone;
            ThunkFields = ContainerType.RequestType;
            MoveBack = ContainerType.FlagOn;
            TheContentType = ContainerType.OldBinary;
        }

        /// <summary>
        /// Starts a leaf for one item, but with a box given by the caller. Inverse uses it so a new
        /// child spans its whole quadrant rather than only the item.
        /// </summary>
        public AsExpression(T CustomProperty, int TypeToValidate, int OmitRootObject, int Object1, int IsTryCast)
        {
            NFileIndexLow = new T[CallvirtGetter];
            NFileIndexLow[0] = CustomProperty;
            ReadAccess = 1;

            OldTextLength = TypeToValidate;
            ThunkFields = OmitRootObject;
            MoveBack = Object1;
            TheContentType = IsTryCast;
        }

        /// <summary>
        /// Builds a new parent over an existing node when an item falls outside it. The box grows
        /// to cover both, is snapped, and keeps the item in InitArray, and the old node becomes the
        /// quadrant child that contains it.
        /// </summary>
        public AsExpression(T IsByReference, AsExpression<T> LoginLinkText)
        {
            OldTextLength = IsByReference.TestTimeZone;
            ThunkFields = IsByReference.RequestType;
            MoveBack = IsByReference.FlagOn;
            TheContentType = IsByReference.OldBinary;

            // Growing before snapping makes the snapped square cover the old node, and the
            // midpoints taken afterwards are the ones the old node is tested against.
            GetObjectsSize(LoginLinkText);
            ScanSetter();

            InitArray = new List<T>();
            InitArray.Add(IsByReference);

            int JoinBottom;
            int RightJoin;
            BuildQuery(out JoinBottom, out RightJoin);

            // The old node goes into a quadrant only if it lies wholly on one side of both
            // midpoints. For example, a parent box of 0..15 has midpoints at 7, so a child box of
            // 8..15 by 0..7 goes to FlagVirtual.
            if (LoginLinkText.TheContentType <= RightJoin)
            {
                if (LoginLinkText.MoveBack <= JoinBottom)
                {
                    NestedPublic = LoginLinkText;
                    return;
                }
                else if (LoginLinkText.OldTextLength > JoinBottom)
                {
                    FlagVirtual = LoginLinkText;
                    return;
                }
            }
            else if (LoginLinkText.ThunkFields > RightJoin)
            {
                if (LoginLinkText.MoveBack <= JoinBottom)
                {
                    SlotToken = LoginLinkText;
                    return;
                }
                else if (LoginLinkText.OldTextLength > JoinBottom)
                {
                    Filename = LoginLinkText;
                    return;
                }
            }

            // Reached only when the old node straddles a midpoint of the new box.
            ArraySeq_sbyte.CompleteChunk(XlsErr.ErrInternal);
        }

        /// <summary>
        /// Adds one item and returns the node that is now the root of this subtree. That is this
        /// node unless the item lies outside the box.
        /// </summary>
        internal AsExpression<T> OnInlineBranch(T UnknownSender)
        {
            // Leaf case: append the item and widen the box to include it.
            if (NFileIndexLow != null)
            {
                NFileIndexLow[ReadAccess] = UnknownSender;
                ReadAccess++;

                if (UnknownSender.TestTimeZone < OldTextLength) OldTextLength = UnknownSender.TestTimeZone;
                if (UnknownSender.RequestType < ThunkFields) ThunkFields = UnknownSender.RequestType;
                if (UnknownSender.FlagOn > MoveBack) MoveBack = UnknownSender.FlagOn;
                if (UnknownSender.OldBinary > TheContentType) TheContentType = UnknownSender.OldBinary;

                // Below capacity, the item just stays in the buffer.
                if (ReadAccess < CallvirtGetter) return this;

                // Snapping comes first so that AddOptional splits by the midpoints of the final
                // square. The buffer is cleared only afterwards, because AddOptional reads it.
                ScanSetter();
                AddOptional();

                ReadAccess = 0;
                NFileIndexLow = null;

                return this;
            }

            // Internal node: an item wholly inside the box is routed down, otherwise a new parent
            // is made and returned.
            if (UnknownSender.TestTimeZone >= OldTextLength &&
                UnknownSender.FlagOn <= MoveBack &&
                UnknownSender.RequestType >= ThunkFields &&
                UnknownSender.OldBinary <= TheContentType)
            {
                int JoinBottom, RightJoin;
                BuildQuery(out JoinBottom, out RightJoin);
                AsDecimalTest(JoinBottom, RightJoin, UnknownSender);
                return this;
            }
            return new AsExpression<T>(UnknownSender, this);
        }


        /// <summary>
        /// Sends every buffered item through AsDecimalTest, using this node's midpoints.
        /// </summary>
        private void AddOptional()
        {
            int CacheDiscovery, IsProtected;
            BuildQuery(out CacheDiscovery, out IsProtected);

            for (int i = 0; i < ReadAccess; i++)
            {
                T UnknownSender = NFileIndexLow[i];
                AsDecimalTest(CacheDiscovery, IsProtected, UnknownSender);


            }
        }

        /// <summary>
        /// Routes one item to the child quadrant that wholly contains it, given the midpoint
        /// Website on the first axis and IsReplicaSet on the second. Each child is given its
        /// quadrant's bounds, for example Website+1..MoveBack for the high half of the first axis.
        /// </summary>
        private void AsDecimalTest(int Website, int IsReplicaSet, T RunningVersion)
        {
            // A box only one unit wide on either axis cannot be halved, so its items stay here.
            if (MoveBack > OldTextLength && TheContentType > ThunkFields) //This is an internal node, we have to go down.
            {
                if (RunningVersion.OldBinary <= IsReplicaSet)  //left
                {
                    if (RunningVersion.FlagOn <= Website)  //bottom left
                    {
                        Inverse(ref NestedPublic, RunningVersion, OldTextLength, ThunkFields, Website, IsReplicaSet);
                        return;
                    }
                    else if (RunningVersion.TestTimeZone > Website)  //top left
                    {
                        Inverse(ref FlagVirtual, RunningVersion, Website + 1, ThunkFields, MoveBack, IsReplicaSet);
                        return;
                    }
                }
                else if (RunningVersion.RequestType > IsReplicaSet)
                {
                    if (RunningVersion.FlagOn <= Website) //right botton
                    {
                        Inverse(ref SlotToken, RunningVersion, OldTextLength, IsReplicaSet + 1, Website, TheContentType);
                        return;
                    }
                    else if (RunningVersion.TestTimeZone > Website)
                    {
                        Inverse(ref Filename, RunningVersion, Website + 1, IsReplicaSet + 1, MoveBack, TheContentType);
                        return;
                    }
                }
            }

            // Items crossing a midpoint, or in a box that cannot be halved, are kept on this node.
            if (InitArray == null) InitArray = new List<T>();
            InitArray.Add(RunningVersion);
        }

        /// <summary>
        /// Puts an item into a child slot. An empty slot gets a new leaf spanning the quadrant
        /// bounds passed in. A slot whose box contains the item takes it directly. Otherwise the
        /// slot is replaced by a new parent over the old child.
        /// </summary>
        private void Inverse(ref AsExpression<T> ConnectTimeout, T MobilePhone, int ReadState, int Jobdatamap, int IndentXml,int HasAutoIncPK)
        {
            if (ConnectTimeout == null)
            {
                ConnectTimeout = new AsExpression<T>(MobilePhone, ReadState, Jobdatamap, IndentXml, HasAutoIncPK);
                return;
            }

            if (GetIndentLevel(ConnectTimeout, MobilePhone.TestTimeZone, MobilePhone.RequestType, MobilePhone.FlagOn, MobilePhone.OldBinary))
            {
                // The return value can be ignored, because a node that contains the item always
                // returns itself.
                ConnectTimeout.OnInlineBranch(MobilePhone);
                return;
            }

            ConnectTimeout = new AsExpression<T>(MobilePhone, ConnectTimeout);
        }

        /// <summary>
        /// Containment test: true when the item box HasFile..Capped by Descrption..DECREASING lies
        /// inside the node box, borders included.
        /// </summary>
        private bool GetIndentLevel(AsExpression<T> IsInCallback, int HasFile, int Descrption, int Capped, int DECREASING)
        {
            return (HasFile >= IsInCallback.OldTextLength &&
                    Capped <= IsInCallback.MoveBack &&
                    Descrption >= IsInCallback.ThunkFields &&
                    DECREASING <= IsInCallback.TheContentType);
        }

        /// <summary>
        /// Widens this box to include another node's box.
        /// </summary>
        private void GetObjectsSize(AsExpression<T> RuntimeValue)
        {
            if (OldTextLength > RuntimeValue.OldTextLength) OldTextLength = RuntimeValue.OldTextLength;
            if (ThunkFields > RuntimeValue.ThunkFields) ThunkFields = RuntimeValue.ThunkFields;
            if (MoveBack < RuntimeValue.MoveBack) MoveBack = RuntimeValue.MoveBack;
            if (TheContentType < RuntimeValue.TheContentType) TheContentType = RuntimeValue.TheContentType;
        }

        /// <summary>
        /// Snaps the box to the smallest aligned square with a power-of-two side S that contains
        /// it. S starts at the larger span rounded up, then doubles until the aligned block holding
        /// the lower corner also reaches the upper corner. For a box of 5..12 by 3..6, S starts at
        /// 8; block 0..7 misses 12, so S becomes 16 and the box becomes 0..15 by 0..15.
        /// </summary>
        public void ScanSetter()
        {
            int Updatestructure = Math.Max(TheContentType - ThunkFields, MoveBack - OldTextLength) + 1;

            //Updatestructure is equal or bigger than the biggest dimension.
            Updatestructure = ThrowFrozen(Updatestructure);

            int NewContent = ThunkFields / Updatestructure * Updatestructure + Updatestructure - 1;
            int BestInterfaces = OldTextLength / Updatestructure * Updatestructure + Updatestructure - 1;

            while (BestInterfaces < MoveBack || NewContent < TheContentType)
            {
                Updatestructure *= 2;
                NewContent = ThunkFields / Updatestructure * Updatestructure + Updatestructure - 1;
                BestInterfaces = OldTextLength / Updatestructure * Updatestructure + Updatestructure - 1;
            }

            TheContentType = NewContent;
            MoveBack = BestInterfaces;

            ThunkFields = TheContentType + 1 - Updatestructure;
            OldTextLength = MoveBack + 1 - Updatestructure;
        }

        /// <summary>
        /// Rounds a positive value up to the next power of two by spreading its top bit into every
        /// lower bit. For 5: subtracting 1 gives 4, the shifts make it 7, and adding 1 gives 8. A
        /// value of 8 stays 8.
        /// </summary>
        private static int ThrowFrozen(int StoreColor)
        {
            StoreColor--;
            StoreColor |= StoreColor >> 1;
            StoreColor |= StoreColor >> 2;
            StoreColor |= StoreColor >> 4;
            StoreColor |= StoreColor >> 8;
            StoreColor |= StoreColor >> 16;
            StoreColor++;

            return StoreColor;
        }

        /// <summary>
        /// Point lookup. When the point is outside the root, it returns null and sets the box to
        /// null. Otherwise it returns the items along the single path down to the point and sets
        /// BaseString to the region in which every point takes that same path. The items are only
        /// candidates and are not tested against the point here.
        /// </summary>
        internal List<T> CanProcess2(int NewLine, int ActivityType, out ToolManager BaseString)
        {
            if (NewLine < OldTextLength || NewLine > MoveBack || ActivityType < ThunkFields || ActivityType > TheContentType)
            {
                BaseString = null;
                return null;
            }
            BaseString = new ToolManager(OldTextLength, ThunkFields, MoveBack, TheContentType);
            List<T> ConflictQuotes = new List<T>();

            CollectMethods(NewLine, ActivityType, BaseString, ConflictQuotes);
            return ConflictQuotes;
        }




        /// <summary>
        /// Adds this node's own items first. A leaf's buffer then ends the walk, while an internal
        /// node descends into the one quadrant holding the point, if that child exists.
        /// </summary>
        private void CollectMethods(int NullableInt, int AllowNullItems, ToolManager DeleteRole, List<T> Details)
        {
            if (InitArray != null)
            {
                Details.AddRange(InitArray);
            }

            if (NFileIndexLow != null)
            {
                for (int i = 0; i < ReadAccess; i++) Details.Add(NFileIndexLow[i]);
                return;
            }

            AsExpression<T> NewBase = IsNamespace(NullableInt, AllowNullItems, DeleteRole);
            if (NewBase != null) NewBase.CollectMethods(NullableInt, AllowNullItems, DeleteRole, Details);
        }

        /// <summary>
        /// Picks the quadrant holding the point and narrows the box to it. The box shrinks even
        /// when the chosen child is null.
        /// </summary>
        private AsExpression<T> IsNamespace(int NaughtyStuff, int Unfold, ToolManager CustomState)
        {
            int JoinBottom, RightJoin;
            BuildQuery(out JoinBottom, out RightJoin);

            if (NaughtyStuff <= JoinBottom)
            {
                CustomState.FlagOn = JoinBottom;
                if (Unfold <= RightJoin) //Bottom Left
                {
                    CustomState.OldBinary = RightJoin;
                    return NestedPublic;
                }
                else
                {
                    CustomState.RequestType = RightJoin + 1;
                    return SlotToken;
                }
            }
            else
            {
                CustomState.TestTimeZone = JoinBottom + 1;
                if (Unfold <= RightJoin)
                {
                    CustomState.OldBinary = RightJoin;
                    return FlagVirtual;
                }
                else
                {
                    CustomState.RequestType = RightJoin + 1;
                    return Filename;
                }
            }
        }

        /// <summary>
        /// Midpoints used to split the box; each is the last value of the low half on its axis. For
        /// 0..15 this is (15+0+1)/2-1 = 7, giving halves 0..7 and 8..15.
        /// </summary>
        private void BuildQuery(out int CacheDiscovery, out int IsProtected)
        {
            CacheDiscovery = (MoveBack + OldTextLength + 1) / 2 - 1;
            IsProtected = (TheContentType + ThunkFields + 1) / 2 - 1;
        }

        /// <summary>
        /// Calls the action for every item that GetPosition accepts for the query rectangle
        /// ListenPort..OpenDocuments by MinimumValue..OutputProp. Subtrees whose box does not
        /// overlap the rectangle are skipped.
        /// </summary>
        internal void Keyword(int ListenPort, int MinimumValue, int OpenDocuments, int OutputProp, bool CalculatedSize, Action<T> QueryProtocol)
        {
            if (OpenDocuments < OldTextLength || ListenPort > MoveBack || OutputProp < ThunkFields || MinimumValue > TheContentType)
            {
                return;
            }

            LogWithEventID(ListenPort, MinimumValue, OpenDocuments, OutputProp, CalculatedSize, QueryProtocol);
        }

        /// <summary>
        /// Checks this node's items, then a leaf's buffer. An internal node hands the query to all
        /// four children, and each repeats the overlap test in Keyword.
        /// </summary>
        private void LogWithEventID(int Products, int IsInternal, int Extrainfo, int TimeMinutes, bool Expressions, Action<T> NotRequired)
        {
            if (InitArray != null)
            {
                for (int i = 0; i < InitArray.Count; i++)
                {
                    if (InitArray[i].GetPosition(Products, IsInternal, Extrainfo, TimeMinutes, Expressions))
                    {
                        NotRequired(InitArray[i]);
                    }
                }
            }

            if (NFileIndexLow != null)
            {
                for (int i = 0; i < NFileIndexLow.Length; i++)
                {
                    // Slots past ReadAccess are still null, so the first null ends the scan.
                    if (NFileIndexLow[i] == null) break;

                    if (NFileIndexLow[i].GetPosition(Products, IsInternal, Extrainfo, TimeMinutes, Expressions))
                    {
                        NotRequired(NFileIndexLow[i]);
                    }
                }
                return;
            }
            if (NestedPublic != null) NestedPublic.Keyword(Products, IsInternal, Extrainfo, TimeMinutes, Expressions, NotRequired);
            if (SlotToken != null) SlotToken.Keyword(Products, IsInternal, Extrainfo, TimeMinutes, Expressions, NotRequired);
            if (FlagVirtual != null) FlagVirtual.Keyword(Products, IsInternal, Extrainfo, TimeMinutes, Expressions, NotRequired);
            if (Filename != null) Filename.Keyword(Products, IsInternal, Extrainfo, TimeMinutes, Expressions, NotRequired);
        }
    }
}
