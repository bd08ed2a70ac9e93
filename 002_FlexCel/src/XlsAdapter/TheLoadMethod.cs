/*
 * Implements one node of a region quad tree over integer rectangles: each node keeps inclusive
 * bounds and holds up to ten items in a leaf buffer. Once that buffer fills, the node becomes an
 * inner node with four quadrant children and keeps items that straddle a midline in its own list.
 * SetEnd inserts an item and returns the node that must become the new root, because an item
 * outside the bounds wraps the tree in a larger parent. ByteAndUShort follows one path toward a
 * point, and IsGeneral visits every node overlapping a rectangle and reports matching items
 * through a callback. OnExecuteAsync aligns the bounds to a power-of-two square before items are
 * split into quadrants.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Node in <see cref="AmbrosiaOutput{T}"/>
    /// </summary>
    internal class TheLoadMethod<T> where T: SignInStrings
    {
        /// <summary>
        /// Capacity of the leaf buffer; a leaf that reaches this many items is split into
        /// quadrants.
        /// </summary>
        private const int MethodPtr = 10;
        /// <summary>
        /// Inclusive node bounds: this field and ResolveLinkTo are the low edges (from items'
        /// Pushr8 and CcRecipient), and Corlib and ExtraData are the high edges (from DecrementRole
        /// and Updates).
        /// </summary>
        private int InternalName;
        private int ResolveLinkTo;
        private int Corlib;
        private int ExtraData;

        //Only create those arrays if really needed (they are usually empty, to save memory).
        private List<T> Attempt1;
        /// <summary>
        /// Leaf buffer; while it is non-null the node is a leaf with TheSecondChain filled slots,
        /// and once the node splits it is set to null for good.
        /// </summary>
        private T[] UNSUCCESSFUL;
        private int TheSecondChain;

        //child nodes
        private TheLoadMethod<T> PINNED;
        private TheLoadMethod<T> IdPropertyName;
        private TheLoadMethod<T> InputBus;
        private TheLoadMethod<T> Improved;

        /// <summary>
        /// Starts a leaf whose bounds are exactly the first item's rectangle.
        /// </summary>
        public TheLoadMethod(T RightMost)
        {
            UNSUCCESSFUL = new T[MethodPtr];
            UNSUCCESSFUL[0] = RightMost;
            TheSecondChain = 1;

            InternalName = RightMost.Pushr8;
            ResolveLinkTo = RightMost.CcRecipient;
            Corlib = RightMost.DecrementRole;
            ExtraData = RightMost.Updates;
        }

        /// <summary>
        /// Starts a leaf for a quadrant, so its bounds come from the parent's split and cover the
        /// whole quadrant, not just the item.
        /// </summary>
        public TheLoadMethod(T OtherId, int Strict, int Street, int GroupKeyword, int QueueId)
        {
            UNSUCCESSFUL = new T[MethodPtr];
            UNSUCCESSFUL[0] = OtherId;
            TheSecondChain = 1;

            InternalName = Strict;
            ResolveLinkTo = Street;
            Corlib = GroupKeyword;
            ExtraData = QueueId;
        }

        /// <summary>
        /// Builds a new parent when an item falls outside an existing node: the bounds become the
        /// union of both and are aligned, the new item is kept in this node's own list, and the old
        /// node is attached as the quadrant it lies wholly within.
        /// </summary>
        public TheLoadMethod(T TestDatabase, TheLoadMethod<T> MergeLayerDown)
        {
            InternalName = TestDatabase.Pushr8;
            ResolveLinkTo = TestDatabase.CcRecipient;
            Corlib = TestDatabase.DecrementRole;
            ExtraData = TestDatabase.Updates;
            AggregatePaths(MergeLayerDown);

            //We need to split here, if not it will break later when moving
            //the existing element down one level
            OnExecuteAsync();

            Attempt1 = new List<T>();
            Attempt1.Add(TestDatabase);

            int Bx, By;
            SpriteImages(out Bx, out By);

            // The old node goes to a low-y quadrant only if its bottom edge is at or above the
            // midline By, and to a high-y one only if its top edge is below it; if it crosses
            // either midline an internal error is thrown.
            if (MergeLayerDown.ExtraData <= By)
            {
                if (MergeLayerDown.Corlib <= Bx) PINNED = MergeLayerDown;
                else if (MergeLayerDown.InternalName > Bx) InputBus = MergeLayerDown;
                else XlsMessages.ThrowException(XlsErr.ErrInternal);
            }
            else if (MergeLayerDown.ResolveLinkTo > By)
            {
                if (MergeLayerDown.Corlib <= Bx) IdPropertyName = MergeLayerDown;
                else if (MergeLayerDown.InternalName > Bx) Improved = MergeLayerDown;
                else XlsMessages.ThrowException(XlsErr.ErrInternal);
            }
            else XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        /// <summary>
        /// Inserts one item and returns the node that should replace the caller's reference: this
        /// node, or a new parent when the item lies outside the bounds of an inner node.
        /// </summary>
        internal TheLoadMethod<T> SetEnd(T Dimensions)
        {
            if (UNSUCCESSFUL != null)
            {
                // Slots fill in order, and the split below happens as soon as the count reaches
                // MethodPtr, so the index never passes the last slot. Example: with 9 items the
                // tenth goes to slot 9, the count becomes 10 and the node splits.
                UNSUCCESSFUL[TheSecondChain] = Dimensions;
                TheSecondChain++;

                // A leaf widens its bounds to cover each added item.
                if (Dimensions.Pushr8 < InternalName) InternalName = Dimensions.Pushr8;
                if (Dimensions.CcRecipient < ResolveLinkTo) ResolveLinkTo = Dimensions.CcRecipient;
                if (Dimensions.DecrementRole > Corlib) Corlib = Dimensions.DecrementRole;
                if (Dimensions.Updates > ExtraData) ExtraData = Dimensions.Updates;

                if (TheSecondChain < MethodPtr) return this;

                // If now we run out of space, distribute each element to the children (at this point we have an
                // array so we know the exact width of all the elements and we will put all objects not intersecting on the subtrees.

                OnExecuteAsync();
                // The midpoints are fixed only after alignment, so every buffered item is
                // re-placed against the final quadrants.
                TestTwoNulls();

                TheSecondChain = 0;
                // Dropping the buffer marks the node as inner, so later inserts take the branches
                // below.
                UNSUCCESSFUL = null;
                return this;
            }

            if (Dimensions.Pushr8 >= InternalName && Dimensions.DecrementRole <= Corlib && Dimensions.CcRecipient >= ResolveLinkTo &&
                Dimensions.Updates <= ExtraData)
            {
                int Bx, By;
                SpriteImages(out Bx, out By);

                ContainsSingle(Bx, By, Dimensions);
                return this;
            }

            return new TheLoadMethod<T>(Dimensions, this);
        }

        private void TestTwoNulls()
        {
            int Bx, By;
            SpriteImages(out Bx, out By);

            for (int i = 0; i < TheSecondChain; i++)
            {
                T Dimensions = UNSUCCESSFUL[i];
                ContainsSingle(Bx, By, Dimensions);
            }
        }

        private void ContainsSingle(int AssemblyList, int FontWeight, T RegexValidator)
        {
            // Quadrants exist only when the node is wider and taller than one cell. Otherwise, or
            // when the item crosses a midline, it stays in this node's list. Example: for bounds
            // 0..7 on both axes, Bx and By are 3, so an item spanning x 2..5 crosses between 3 and
            // 4 and stays here.
            if (Corlib > InternalName && ExtraData > ResolveLinkTo)
            {
                if (RegexValidator.Updates <= FontWeight)
                {
                    // The bounds passed are the quadrant's: low x runs InternalName..Bx and high x
                    // runs Bx+1..Corlib, and the same holds on y.
                    if (RegexValidator.DecrementRole <= AssemblyList) { SetMainQueue(ref PINNED, RegexValidator, InternalName, ResolveLinkTo, AssemblyList, FontWeight); return; }
                    if (RegexValidator.Pushr8 > AssemblyList) { SetMainQueue(ref InputBus, RegexValidator, AssemblyList + 1, ResolveLinkTo, Corlib, FontWeight); return; }
                }
                else
                {
                    if (RegexValidator.CcRecipient > FontWeight) //it is not necessary to check the case y1==otherSprite.y2, as it already intersects on y1==y2 and went to another branch
                    {
                        if (RegexValidator.DecrementRole <= AssemblyList) { SetMainQueue(ref IdPropertyName, RegexValidator, InternalName, FontWeight + 1, AssemblyList, ExtraData); return; }
                        if (RegexValidator.Pushr8 > AssemblyList) { SetMainQueue(ref Improved, RegexValidator, AssemblyList + 1, FontWeight + 1, Corlib, ExtraData); return; }
                    }
                }
            }

            if (Attempt1 == null) Attempt1 = new List<T>();
            Attempt1.Add(RegexValidator);
        }

        /// <summary>
        /// Creates the child as a leaf with the quadrant bounds, inserts into it when the item fits
        /// inside its current bounds, or else replaces it with a new parent that covers both.
        /// </summary>
        private void SetMainQueue(ref TheLoadMethod<T> CompleteCalled, T ReadWindow, int ConnectTimeout, int HasNestedTypes, int Param1, int BigNumber)
        {
            if (CompleteCalled == null)
            {
                CompleteCalled = new TheLoadMethod<T>(ReadWindow, ConnectTimeout, HasNestedTypes, Param1, BigNumber);
            }
            else
            {
                if (IoCConstruct(CompleteCalled, ReadWindow.Pushr8, ReadWindow.CcRecipient, ReadWindow.DecrementRole, ReadWindow.Updates))
                {
                    // The return value can be ignored here: after the containment test above,
                    // SetEnd returns the same child.
                    CompleteCalled.SetEnd(ReadWindow);
                }
                else
                {
                    CompleteCalled = new TheLoadMethod<T>(ReadWindow, CompleteCalled);
                }
            }
        }

        /// <summary>
        /// Returns true if the value is contained in the rectangle of the node.
        /// Test values are inclusive.
        /// </summary>
        private bool IoCConstruct(TheLoadMethod<T> AsBsonMaxKey, int Language, int IsCool, int StartTag, int UpdateMillis)
        {
            // Arguments are the item's left, top, right and bottom edges, in that order.
            return Language >= AsBsonMaxKey.InternalName && StartTag <= AsBsonMaxKey.Corlib && IsCool >= AsBsonMaxKey.ResolveLinkTo && UpdateMillis <= AsBsonMaxKey.ExtraData;
        }

        /// <summary>
        /// Widens these bounds to the union with another node's bounds.
        /// </summary>
        private void AggregatePaths(TheLoadMethod<T> StringA)
        {
            if (InternalName > StringA.InternalName) InternalName = StringA.InternalName;
            if (ResolveLinkTo > StringA.ResolveLinkTo) ResolveLinkTo = StringA.ResolveLinkTo;
            if (Corlib < StringA.Corlib) Corlib = StringA.Corlib;
            if (ExtraData < StringA.ExtraData) ExtraData = StringA.ExtraData;
        }

        /// <summary>
        /// Aligns the node bounds to a square with sides of a power of 2, so it can be split in four children.
        /// </summary>
        public void OnExecuteAsync()
        {
            //First we round to a power of 2 the length of the rectangles
            int RoundWidth = checked(Math.Max(ExtraData - ResolveLinkTo, Corlib - InternalName) + 1);
            // Rounds the larger side length up to a power of two. Example: bounds x 3..6 and y
            // 5..6 give a width of max(1, 3)+1 = 4, which stays 4.
            RoundWidth = FreeResult(RoundWidth);

            // Bx and By are the last cell of the aligned block holding the low edges: with width
            // 4, x 3 gives 0+3 = 3 and y 5 gives 4+3 = 7.
            int Bx = checked(InternalName / RoundWidth * RoundWidth + RoundWidth - 1);
            int By = checked(ResolveLinkTo / RoundWidth * RoundWidth + RoundWidth - 1);

            //But all the child must have the same width... so we extend the range to make it a square.
            while (By < ExtraData || Bx < Corlib)
            {
                // If the aligned block does not reach the high edges, the width doubles. In the
                // example Bx is 3 but Corlib is 6, so the width becomes 8 and Bx and By both
                // become 7.
                RoundWidth = checked(RoundWidth * 2);
                Bx = checked(InternalName / RoundWidth * RoundWidth + RoundWidth - 1);
                By = checked(ResolveLinkTo / RoundWidth * RoundWidth + RoundWidth - 1);
            }
            // The square ends at Bx and By and starts one width before, so the example becomes
            // 0..7 on both axes, which halves evenly into four children.
            ExtraData = By;
            Corlib = Bx;
            ResolveLinkTo = checked(ExtraData + 1 - RoundWidth);
            InternalName = checked(Corlib + 1 - RoundWidth);
        }

        /// <summary>
        /// Rounds a positive value up to the next power of two by spreading the highest set bit of
        /// the value minus one into all lower bits. Example: 5 becomes 4, then 7, then 8; 4 stays 4
        /// and 1 stays 1. Values above 2^30 throw because the arithmetic is checked.
        /// </summary>
        private static int FreeResult(int IsBackground)
        {
            IsBackground = checked(IsBackground - 1);
            IsBackground |= IsBackground >> 1;
            IsBackground |= IsBackground >> 2;
            IsBackground |= IsBackground >> 4;
            IsBackground |= IsBackground >> 8;
            IsBackground |= IsBackground >> 16;
            IsBackground = checked(IsBackground + 1);
            return IsBackground;
        }

        /// <summary>
        /// Returns the values stored in the nodes that contain the passed point.
        /// </summary>
        internal List<T> ByteAndUShort(int LastKey, int OriginalObject, out SignInStrings PreviousLevel)
        {
            // A point outside the root bounds returns null and no region.
            if (LastKey < InternalName || LastKey > Corlib || OriginalObject < ResolveLinkTo || OriginalObject > ExtraData)
            {
                PreviousLevel = null;
                return null;
            }

            // The region starts as this node's bounds and is narrowed to the quadrant taken at
            // each level of the descent.
            PreviousLevel = new SignInStrings(InternalName, ResolveLinkTo, Corlib, ExtraData);

            List<T> Valid = new List<T>();
            EmitMoveNext(LastKey, OriginalObject, PreviousLevel, Valid);

            return Valid;
        }

        /// <summary>
        /// Items in the node's own list are added without testing the point because they cross a
        /// midline; the descent then follows the single quadrant that holds the point.
        /// </summary>
        private void EmitMoveNext(int SentimentScore, int TiltFactor, SignInStrings Invoked, List<T> IsSuccess)
        {
            if (Attempt1 != null) IsSuccess.AddRange(Attempt1);
            if (UNSUCCESSFUL != null)
            {
                // A leaf returns all of its buffered items without testing the point; callers must
                // filter the results themselves. Only the filled slots are added.
                for (int i = 0; i < TheSecondChain; i++) IsSuccess.Add(UNSUCCESSFUL[i]);
                return;
            }
            // The region is narrowed even when that quadrant has no child, so it ends as the
            // smallest quadrant reached.
            TheLoadMethod<T> ToAppendByClientId = AddSource(SentimentScore, TiltFactor, Invoked);
            if (ToAppendByClientId != null) ToAppendByClientId.EmitMoveNext(SentimentScore, TiltFactor, Invoked, IsSuccess);
        }

        /// <summary>
        /// Return node to go as new, and changes invoked parameter to be the new Search Region.
        /// </summary>
        private TheLoadMethod<T> AddSource(int IsOnProvider, int Highlight, SignInStrings ShowSpinner)
        {
            // Example: for bounds 0..7 the midpoint is 3, so the point (5, 2) sets the region's
            // left edge to 4 and its bottom edge to 3 and goes to InputBus.
            int Bx, By;
            SpriteImages(out Bx, out By);

            if (IsOnProvider <= Bx)
            {
                ShowSpinner.DecrementRole = Bx;
                if (Highlight <= By)
                {
                    ShowSpinner.Updates = By;
                    return PINNED;
                }
                ShowSpinner.CcRecipient = By + 1;
                return IdPropertyName;
            }

            ShowSpinner.Pushr8 = Bx + 1;
            if (Highlight <= By)
            {
                ShowSpinner.Updates = By;
                return InputBus;
            }
            ShowSpinner.CcRecipient = By + 1;
            return Improved;
        }

        private void SpriteImages(out int AInteger, out int SpaSwedish)
        {
            // Midpoints are the last cell of the low half. Example: x 0..7 gives (7+0+1)/2-1 = 3,
            // and x 8..15 gives 11, so the halves are 8..11 and 12..15.
            AInteger = checked((Corlib + InternalName + 1) / 2 - 1);
            SpaSwedish = checked((ExtraData + ResolveLinkTo + 1) / 2 - 1);
        }

        internal void IsGeneral(int LivePreview, int MessageOrdinal, int DataTypeValue, int ElementName, bool MINUTES, Action<T> StartsWithAny)
        {
            // The query rectangle runs LivePreview..DataTypeValue across and
            // MessageOrdinal..ElementName down; a node whose inclusive bounds do not overlap it is
            // skipped together with its whole subtree.
            if (DataTypeValue < InternalName || LivePreview > Corlib || ElementName < ResolveLinkTo || MessageOrdinal > ExtraData) return;

            ParseAndRun(LivePreview, MessageOrdinal, DataTypeValue, ElementName, MINUTES, StartsWithAny);
        }

        private void ParseAndRun(int OnFailure, int PostProperty, int IsSecondary, int HashBitLength, bool DoFlowAnalysis, Action<T> DefaultCursor)
        {
            // Each candidate is reported only if ToExpression returns true for the query values;
            // straddling items in a node's list are checked at every overlapping node.
            if (Attempt1 != null)
                for (int i = 0; i < Attempt1.Count; i++)
                    if (Attempt1[i].ToExpression(OnFailure, PostProperty, IsSecondary, HashBitLength, DoFlowAnalysis))
                        DefaultCursor(Attempt1[i]);

            if (UNSUCCESSFUL != null)
            {
                for (int i = 0; i < UNSUCCESSFUL.Length; i++)
                {
                    // Slots fill from index 0 and are never cleared, so the first null marks the
                    // end of the filled part.
                    if ((object)UNSUCCESSFUL[i] == null) return;
                    if (UNSUCCESSFUL[i].ToExpression(OnFailure, PostProperty, IsSecondary, HashBitLength, DoFlowAnalysis))
                        DefaultCursor(UNSUCCESSFUL[i]);
                }
                return;
            }

            // Children are visited in turn and each repeats the overlap test, so only quadrants
            // touching the rectangle are searched.
            if (PINNED != null) PINNED.IsGeneral(OnFailure, PostProperty, IsSecondary, HashBitLength, DoFlowAnalysis, DefaultCursor);
            if (IdPropertyName != null) IdPropertyName.IsGeneral(OnFailure, PostProperty, IsSecondary, HashBitLength, DoFlowAnalysis, DefaultCursor);
            if (InputBus != null) InputBus.IsGeneral(OnFailure, PostProperty, IsSecondary, HashBitLength, DoFlowAnalysis, DefaultCursor);
            if (Improved != null) Improved.IsGeneral(OnFailure, PostProperty, IsSecondary, HashBitLength, DoFlowAnalysis, DefaultCursor);
        }
    }
}
