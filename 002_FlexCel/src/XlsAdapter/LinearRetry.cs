/*
 * Keeps rectangles, typed by PosMap with Fontsize and BargeWaitTicks as their X range and
 * BinFolder and Durability as their Y range, in a quadtree so they can be found by a point or by a
 * range. A node starts as a leaf holding up to ten values in Bucket. When it fills, its bounds are
 * snapped to a power-of-two square and the values move into four quadrant children. Any value that
 * crosses a midline stays in the node's Overflow list. Adding a value outside a split node's
 * bounds builds a larger parent, so callers must keep the node TestEditHue returns.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class holds a space partitioning quadtree.
    /// </summary>
    internal class LinearRetry<T> where T : PosMap
    {
        /// <summary>
        /// Number of values a leaf holds before it splits; the split happens as soon as Count
        /// reaches it, so Bucket never overflows.
        /// </summary>
        const int BucketSize = 10;

        /// <summary>
        /// Inclusive bounds of the area this node covers; a leaf stretches them to fit each value,
        /// while a split node keeps them as an aligned power-of-two square.
        /// </summary>
        int MinX, MinY, MaxX, MaxY;
        /// <summary>
        /// Values that cannot go to a single child because they cross the node's midline, or
        /// because the node is a single row or column; null until first needed.
        /// </summary>
        List<T> Overflow;
        /// <summary>
        /// Leaf storage filled in order from index 0; it is null once the node has split, which is
        /// how the other methods tell a leaf from a split node.
        /// </summary>
        T[] Bucket;

        /// <summary>
        /// Number of filled Bucket slots; it is reset to 0 when the node splits.
        /// </summary>
        int Count;
        LinearRetry<T> TopLeft, TopRight, BottomLeft, BottomRight;

        /// <summary>
        /// Makes a root leaf whose bounds are exactly the first value's rectangle.
        /// </summary>
        public LinearRetry(T Value)
        {
            Bucket = new T[BucketSize];
            Bucket[0] = Value;
            Count = 1;
            MinX = Value.Fontsize;
            MinY = Value.BinFolder;
            MaxX = Value.BargeWaitTicks;
            MaxY = Value.Durability;
        }

        /// <summary>
        /// Makes a child leaf whose bounds are a given quadrant of its parent, in which the value
        /// is expected to lie.
        /// </summary>
        public LinearRetry(T Value, int aMinX, int aMinY, int aMaxX, int aMaxY)
        {
            Bucket = new T[BucketSize];
            Bucket[0] = Value;
            Count = 1;
            MinX = aMinX;
            MinY = aMinY;
            MaxX = aMaxX;
            MaxY = aMaxY;
        }

        /// <summary>
        /// Builds a split parent over Value and the existing node Other. Its bounds grow to cover
        /// both and are then aligned, Value goes to Overflow, and Other hangs under the quadrant it
        /// falls in. Bucket stays null, so the node acts as split from the start.
        /// </summary>
        public LinearRetry(T Value, LinearRetry<T> Other)
        {
            MinX = Value.Fontsize;
            MinY = Value.BinFolder;
            MaxX = Value.BargeWaitTicks;
            MaxY = Value.Durability;
            ExtendBounds(Other);
            IsPointerImpl();

            Overflow = new List<T>();
            Overflow.Add(Value);

            int MidX, MidY;
            GetMid(out MidX, out MidY);

            // Other must lie wholly inside one quadrant of the new square; if it crosses a
            // midline, ReduceProduct.DoClose is called with XlsErr.ErrInternal.
            if (Other.MaxY <= MidY)
            {
                if (Other.MaxX <= MidX) TopLeft = Other;
                else if (Other.MinX > MidX) TopRight = Other;
                else ReduceProduct.DoClose(XlsErr.ErrInternal);
            }
            else if (Other.MinY > MidY)
            {
                if (Other.MaxX <= MidX) BottomLeft = Other;
                else if (Other.MinX > MidX) BottomRight = Other;
                else ReduceProduct.DoClose(XlsErr.ErrInternal);
            }
            else ReduceProduct.DoClose(XlsErr.ErrInternal);
        }

        /// <summary>
        /// Adds Value and returns the node that now roots this subtree: either this node, or a new
        /// parent when Value lies outside a split node's bounds.
        /// </summary>
        internal LinearRetry<T> TestEditHue(T Value)
        {
            //While the node has not been split, values are kept in the bucket. When the bucket is full, the node is split
            //and the bucket is set to null.
            if (Bucket != null)
            {
                Bucket[Count] = Value;

                Count++;
                if (Value.Fontsize < MinX) MinX = Value.Fontsize;
                if (Value.BinFolder < MinY) MinY = Value.BinFolder;
                if (Value.BargeWaitTicks > MaxX) MaxX = Value.BargeWaitTicks;
                if (Value.Durability > MaxY) MaxY = Value.Durability;

                if (Count < BucketSize) return this;
                else
                {
                    // The order matters here: the bounds are aligned before SplitBucket reads the
                    // midpoint, and Bucket is nulled only after its values have been moved out.
                    IsPointerImpl();
                    SplitBucket();
                    Count = 0;
                    Bucket = null;
                    return this;
                }
            }

            // Only a value wholly inside this split node's bounds can go below it; otherwise a new
            // parent from the two-argument constructor takes this node's place.
            if (Value.Fontsize >= MinX && Value.BargeWaitTicks <= MaxX && Value.BinFolder >= MinY && Value.Durability <= MaxY)
            {
                int MidX, MidY;
                GetMid(out MidX, out MidY);

                AddEntity(MidX, MidY, Value);
                return this;
            }
            return new LinearRetry<T>(Value, this);
        }

        /// <summary>
        /// Moves every bucket value to a child or to Overflow, using the midpoint of the bounds
        /// that IsPointerImpl has just aligned.
        /// </summary>
        private void SplitBucket()
        {
            int MidX, MidY;
            GetMid(out MidX, out MidY);

            for (int i = 0; i < Count; i++)
            {
                T v = Bucket[i];
                AddEntity(MidX, MidY, v);
            }
        }

        /// <summary>
        /// Chooses the quadrant by the midpoint. For X bounds 0..7 the midpoint is 3, so a value
        /// spanning 1..3 goes left, one spanning 4..6 goes right, and one spanning 2..5 stays in
        /// Overflow.
        /// </summary>
        private void AddEntity(int MidX, int MidY, T v)
        {
            if (MaxX > MinX && MaxY > MinY) //A node that is a single row or column can't be split.
            {
                if (v.Durability <= MidY)
                {
                    if (v.BargeWaitTicks <= MidX) { AddToChild(ref TopLeft, v, MinX, MinY, MidX, MidY); return; }
                    else if (v.Fontsize > MidX) { AddToChild(ref TopRight, v, MidX + 1, MinY, MaxX, MidY); return; }
                }
                else if (v.BinFolder > MidY)
                {
                    if (v.BargeWaitTicks <= MidX) { AddToChild(ref BottomLeft, v, MinX, MidY + 1, MidX, MaxY); return; }
                    else if (v.Fontsize > MidX) { AddToChild(ref BottomRight, v, MidX + 1, MidY + 1, MaxX, MaxY); return; }
                }
            }

            if (Overflow == null) Overflow = new List<T>();
            Overflow.Add(v);
        }

        /// <summary>
        /// Creates the child leaf on first use. If the value fits the child's bounds, it is added
        /// there, and TestEditHue then returns that same child. Otherwise the child is replaced by
        /// a wider parent built over it.
        /// </summary>
        private void AddToChild(ref LinearRetry<T> Cur, T v, int minX, int minY, int maxX, int maxY)
        {
            if (Cur == null) Cur = new LinearRetry<T>(v, minX, minY, maxX, maxY);
            else if (FitsIn(Cur, v.Fontsize, v.BinFolder, v.BargeWaitTicks, v.Durability)) Cur.TestEditHue(v);
            else Cur = new LinearRetry<T>(v, Cur);
        }

        /// <summary>
        /// True when the rectangle lies wholly inside the node's inclusive bounds.
        /// </summary>
        private bool FitsIn(LinearRetry<T> Node, int MinColId, int MinRowId, int MaxColId, int MaxRowId)
        {
            return MinColId >= Node.MinX && MaxColId <= Node.MaxX && MinRowId >= Node.MinY && MaxRowId <= Node.MaxY;
        }

        /// <summary>
        /// Extends the bounds of this node so they also include the bounds of the other node.
        /// </summary>
        /// <param name="Other"></param>
        private void ExtendBounds(LinearRetry<T> Other)
        {
            if (MinX > Other.MinX) MinX = Other.MinX;

            if (MinY > Other.MinY) MinY = Other.MinY;

            if (MaxX < Other.MaxX) MaxX = Other.MaxX;

            if (MaxY < Other.MaxY) MaxY = Other.MaxY;
        }

        /// <summary>
        /// Aligns the bounds of the node to a square with a power of two size that contains them.
        /// </summary>
        public void IsPointerImpl()
        {
            // Example: X 3..5 and Y 0..2 give size 3, rounded up to 4. The 4-wide cell holding
            // MinX 3 ends at 3, short of MaxX 5, so the size doubles to 8 and both axes become
            // 0..7.
            int MaxSize = Math.Max(MaxY - MinY, MaxX - MinX) + 1;
            MaxSize = CalculateNextMaxValue(MaxSize);

            // A and B are the last row and last column of the MaxSize-aligned cell that holds MinY
            // and MinX; the loop doubles the size until that cell also reaches MaxY and MaxX.
            int A = ((MinY / MaxSize) * MaxSize) + MaxSize - 1;
            int B = ((MinX / MaxSize) * MaxSize) + MaxSize - 1;

            while (B < MaxX || A < MaxY)
            {
                MaxSize *= 2;
                A = ((MinY / MaxSize) * MaxSize) + MaxSize - 1;
                B = ((MinX / MaxSize) * MaxSize) + MaxSize - 1;
            }

            MaxY = A;
            MaxX = B;
            MinY = MaxY + 1 - MaxSize;
            MinX = MaxX + 1 - MaxSize;
        }

        /// <summary>
        /// Rounds a positive x up to a power of two by copying its highest set bit into every lower
        /// bit, then adding one. For example, 3 becomes 2, then 3, then 4, and 4 becomes 3, then 4.
        /// </summary>
        private static int CalculateNextMaxValue(int x)
        {
            x--;
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            x++;
            return x;
        }

        /// <summary>
        /// Returns the entities stored in the nodes that contain the given point, or null if the point is outside this node.
        /// Bounds returns the area of the deepest node searched.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Bounds"></param>
        /// <returns></returns>
        internal List<T> ToGdkColor(int X, int Y, out PosMap Bounds)
        {
            if (X < MinX || X > MaxX || Y < MinY || Y > MaxY)
            {
                Bounds = null;
                return null;
            }

            // Bounds starts as this node's area and is cut down to a quadrant by GetChild at each
            // level descended, even when that quadrant has no child.
            Bounds = new PosMap(MinX, MinY, MaxX, MaxY);
            List<T> Res = new List<T>();
            CollectEntities(X, Y, Bounds, Res);

            return Res;
        }

        /// <summary>
        /// Gathers the Overflow of each node on the path to X, Y, plus the filled part of the final
        /// leaf's bucket. These are candidates sharing that path, and not all of them need to
        /// contain the point.
        /// </summary>
        private void CollectEntities(int X, int Y, PosMap Bounds, List<T> Result)
        {
            if (Overflow != null)
            {
                Result.AddRange(Overflow);
            }

            if (Bucket != null)
            {
                // In a node that has not split, the filled part of the bucket is added.
                for (int i = 0; i < Count; i++) Result.Add(Bucket[i]);
                return;
            }

            LinearRetry<T> Child = GetChild(X, Y, Bounds);
            if (Child != null) Child.CollectEntities(X, Y, Bounds, Result);
        }

        private LinearRetry<T> GetChild(int X, int Y, PosMap Bounds)
        {
            int MidX, MidY;
            GetMid(out MidX, out MidY);
            if (X <= MidX)
            {
                Bounds.BargeWaitTicks = MidX;
                if (Y <= MidY)
                {
                    Bounds.Durability = MidY;
                    return TopLeft;
                }
                Bounds.BinFolder = MidY + 1;
                return BottomLeft;
            }
            Bounds.Fontsize = MidX + 1;
            if (Y <= MidY)
            {
                Bounds.Durability = MidY;
                return TopRight;
            }
            Bounds.BinFolder = MidY + 1;
            return BottomRight;
        }

        /// <summary>
        /// Gives the last column and row of the lower halves: for 0..7 it yields 3, so the square
        /// splits into 0..3 and 4..7.
        /// </summary>
        private void GetMid(out int MidX, out int MidY)
        {
            MidX = (MaxX + MinX + 1) / 2 - 1;
            MidY = (MaxY + MinY + 1) / 2 - 1;
        }

        /// <summary>
        /// Calls the action for the entities in the nodes that intersect the given range, when LoadAssemblies returns true for them.
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        internal void ApplyToHelper(int X1, int Y1, int X2, int Y2, bool Flag, Action<T> Action)
        {
            // Skips this whole subtree when the range X1..X2, Y1..Y2 does not overlap its bounds.
            if (X2 < MinX || X1 > MaxX || Y2 < MinY || Y1 > MaxY) return;
            ApplyToEntities(X1, Y1, X2, Y2, Flag, Action);
        }

        /// <summary>
        /// Passes Overflow and bucket values through LoadAssemblies with the range and Flag,
        /// invokes Action on those it accepts, then recurses into every existing child.
        /// </summary>
        private void ApplyToEntities(int X1, int Y1, int X2, int Y2, bool Flag, Action<T> Action)
        {
            if (Overflow != null)
            {
                for (int m = 0; m < Overflow.Count; m++)
                {
                    T d = Overflow[m];
                    if (d.LoadAssemblies(X1, Y1, X2, Y2, Flag))
                    {
                        Action.Invoke(d);
                    }
                }
            }

            if (Bucket != null)
            {
                for (int m = 0; m < Bucket.Length; m++)
                {
                    T d = Bucket[m];
                    // Slots after Count are never filled and stay null, so the first null marks
                    // the end of the filled part.
                    if (d == null) break;

                    if (d.LoadAssemblies(X1, Y1, X2, Y2, Flag))
                    {
                        Action.Invoke(d);
                    }
                }
                return;
            }

            if (TopLeft != null) TopLeft.ApplyToHelper(X1, Y1, X2, Y2, Flag, Action);
            if (BottomLeft != null) BottomLeft.ApplyToHelper(X1, Y1, X2, Y2, Flag, Action);
            if (TopRight != null) TopRight.ApplyToHelper(X1, Y1, X2, Y2, Flag, Action);
            if (BottomRight != null) BottomRight.ApplyToHelper(X1, Y1, X2, Y2, Flag, Action);
        }
    }
}
