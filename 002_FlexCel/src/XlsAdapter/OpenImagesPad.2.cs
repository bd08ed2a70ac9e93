/*
 * Stores rectangle items in a quadtree for point lookups. OpenImagesPad owns the root: AddDefine
 * inserts through RegisterRoutes and keeps the node it returns, RemoveByName walks down from the
 * root to the point, and OnCaretEvent drops everything. An SsaInstruction buffers up to ten items
 * as a leaf. On the tenth it snaps its bounds to an aligned power-of-two square and pushes items
 * into four quadrant children, keeping items that cross a midline in its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	internal class OpenImagesPad<T> where T:FlexCel.XlsAdapter.TypeDefProps
	{
	    private SsaInstruction<T> SpecificIp;

	    public OpenImagesPad()
		{
	         
		}


		/// <summary>
		/// RegisterRoutes can return a new parent when the item lies outside the current bounds, so
		/// its result must replace the root.
		/// </summary>
		public void AddDefine(T ActiveFile)
		{
            if (SpecificIp == null)
                SpecificIp = new SsaInstruction<T>(ActiveFile);
            else
                SpecificIp = SpecificIp.RegisterRoutes(ActiveFile);
		}

		/// <summary>
		/// The first int is x and the second is y; with no root, or with a point outside the root's
		/// bounds, the list and CursorPos are both null.
		/// </summary>
		public List<T> RemoveByName(int IsAutoRedirect, int IsControl, out TypeDefProps CursorPos)
		{
            if (SpecificIp == null)
            {
                CursorPos = null;
                return null;
            }
            else
                return SpecificIp.InsertObject(IsAutoRedirect, IsControl, out CursorPos);
		}

        internal void OnCaretEvent()
        {
            SpecificIp = null;
        }
	}

    internal class SsaInstruction<T> where T : FlexCel.XlsAdapter.TypeDefProps
    {
        /// <summary>
        /// Inclusive node bounds: x runs First..Retype and y runs Local..IsForward. Items span x
        /// DoNothing..BaseMethod and y IgnoredType..VresizeCursor.
        /// </summary>
        private int First;
        private int Local;
        private int Retype;
        private int IsForward;

        private const int Capacity = 10;

        /// <summary>
        /// Leaf buffer with IsCallPair entries in use; it becomes null once the leaf splits, and
        /// that null is what marks the node as internal.
        /// </summary>
        private T[] RemoveMember;

        /// <summary>
        /// Quadrants: Instance1 is low x/low y, SaveValue high x/low y, Instance2 low x/high y and
        /// Internal2 high x/high y, where low means at or below the Fill midpoint.
        /// </summary>
        private SsaInstruction<T> Instance1;
        private SsaInstruction<T> Instance2;
        private SsaInstruction<T> SaveValue;
        private SsaInstruction<T> Internal2;
        private int IsCallPair;

        /// <summary>
        /// Items kept at this node because they cross a midline, or because the node is only one
        /// unit wide or tall and cannot split.
        /// </summary>
        private List<T> Detail2;

        public SsaInstruction(T Item)
        {
            RemoveMember = new T[Capacity];
            RemoveMember[0] = Item;
            IsCallPair = 1;

            First = Item.DoNothing;
            Local = Item.IgnoredType;
            Retype = Item.BaseMethod;
            IsForward = Item.VresizeCursor;
        }

        public SsaInstruction(T EncodingFlags, int Colors, int index, int Preserve, int IsAllowed)
        {
            RemoveMember = new T[Capacity];
            RemoveMember[0] = EncodingFlags;
            IsCallPair = 1;

            First = Colors;
            Local = index;
            Retype = Preserve;
            IsForward = IsAllowed;
        }

        /// <summary>
        /// New parent for an item that lies outside Handlers: its bounds are the union of both,
        /// snapped by PassThruList, and the item itself is kept here in Detail2.
        /// </summary>
        public SsaInstruction(T Item, SsaInstruction<T> Handlers)
        {
            First = Item.DoNothing;
            Local = Item.IgnoredType;
            Retype = Item.BaseMethod;
            IsForward = Item.VresizeCursor;

            Sum(Handlers);

            PassThruList();

            Detail2 = new List<T>();
            Detail2.Add(Item);
            int rm, fo;
            Fill(out rm, out fo);

            if (Handlers.IsForward <= fo)
            {
                if (Handlers.Retype <= rm)
                    Instance1 = Handlers;

                else if (Handlers.First > rm)
                    SaveValue = Handlers;

            }
            else if (Handlers.Local > fo)
            {
                if (Handlers.Retype <= rm)
                    Instance2 = Handlers;

                else if (Handlers.First > rm)
                    Internal2 = Handlers;
            }
        }

        internal SsaInstruction<T> RegisterRoutes(T Item)
        {
            if (RemoveMember != null)
            {
                RemoveMember[IsCallPair] = Item;
                IsCallPair++;

                //Update limits
                if (Item.DoNothing < First) First = Item.DoNothing;
                if (Item.IgnoredType < Local) Local = Item.IgnoredType;
                if (Item.BaseMethod > Retype) Retype = Item.BaseMethod;
                if (Item.VresizeCursor > IsForward) IsForward = Item.VresizeCursor;

                // Split on the tenth item. Snapping first makes Fill's midpoints line up, and
                // IsCallPair is cleared only after EvaluateValidator has used it to push all ten
                // items down.
                if (IsCallPair < Capacity) return this;

                PassThruList();
                EvaluateValidator();
                IsCallPair = 0;
                RemoveMember = null;
                return this;
            }
            else
            {
                // An internal node takes only items wholly inside its bounds; any other item falls
                // through and gets a new parent above this node.
                if (Item.DoNothing >= First &&
                    Item.VresizeCursor <= IsForward &&
                    Item.IgnoredType >= Local &&
                    Item.BaseMethod <= Retype)
                {
                    int rm, fo;
                    Fill(out rm, out fo);
                    AddInPlace(rm, fo, Item);
                    return this;
                }
            }
            return new SsaInstruction<T>(Item, this);
        }

        private void EvaluateValidator()
        {
            int rm, fo;
            Fill(out rm, out fo);

            for (int i = 0; i < IsCallPair; i++)
            {
                T ip = RemoveMember[i];
                AddInPlace(rm, fo, ip);
            }
        }


        /// <summary>
        /// lastLine and defLine are the x and y midpoints. With both midpoints at 7, an item at x
        /// 0..7, y 8..9 goes to Instance2, while an item spanning x 3..9 stays in Detail2.
        /// </summary>
        private void AddInPlace(int lastLine, int defLine, T Stamp)
        {
            if (Retype > First && IsForward > Local)
            {
                if (Stamp.VresizeCursor <= defLine)
                {
                    if (Stamp.BaseMethod <= lastLine)
                    {
                        AddInPlace(ref Instance1, Stamp, First, Local, lastLine, defLine);
                        return;
                    }
                    if (Stamp.DoNothing > lastLine)
                    {
                        AddInPlace(ref SaveValue, Stamp, lastLine + 1, Local, Retype, defLine);
                        return;
                    }
                }
                else if (Stamp.IgnoredType > defLine)
                {
                    if (Stamp.BaseMethod <= lastLine)
                    {
                        AddInPlace(ref Instance2, Stamp, First, defLine + 1, lastLine, IsForward);
                        return;
                    }
                    if (Stamp.DoNothing > lastLine)
                    {
                        AddInPlace(ref Internal2, Stamp, lastLine + 1, defLine + 1, Retype, IsForward);
                        return;
                    }
                }
            }

            if (Detail2 == null) Detail2 = new List<T>();
            Detail2.Add(Stamp);
        }

        private void AddInPlace(ref SsaInstruction<T> Variants, T Pie, int xi, int yi, int xa, int ya)
        {
            if (Variants == null)
            {
                Variants = new SsaInstruction<T>(Pie, xi, yi, xa, ya);
                return;
            }

            // The returned node can be ignored here: Pie lies inside Variants' bounds, so
            // RegisterRoutes gives back Variants itself.
            if (AddInPlace(Variants, xi, yi, xa, ya))
                Variants.RegisterRoutes(Pie);
            else
                Variants = new SsaInstruction<T>(Pie, Variants);
        }

        private bool AddInPlace(SsaInstruction<T> AddPos, int QuotedSymbols, int Second, int Cmdpage, int Bar)
        {
            return
                QuotedSymbols >= AddPos.First &&
                Cmdpage <= AddPos.Retype &&
                Second >= AddPos.Local &&
                Bar <= AddPos.IsForward;
        }

        private void Sum(SsaInstruction<T> Slicer)
        {
            if (First > Slicer.First) First = Slicer.First;
            if (Local > Slicer.Local) Local = Slicer.Local;
            if (Retype < Slicer.Retype) Retype = Slicer.Retype;
            if (IsForward < Slicer.IsForward) IsForward = Slicer.IsForward;


        }

        /// <summary>
        /// Each midpoint is the last coordinate of the low half: x 0..15 gives (15 + 0 + 1) / 2 - 1
        /// = 7, so the halves are 0..7 and 8..15.
        /// </summary>
        private void Fill(out int MidX, out int MidY)
        {
            MidX = (Retype + First + 1) / 2 - 1;
            MidY = (IsForward + Local + 1) / 2 - 1;
        }

        /// <summary>
        /// Snaps the bounds to a square whose side p is a power of two, placed at a multiple of p
        /// on each axis. Example: x 5..12 and y 3..6 give p = 8 with block ends at 7; since 7 &lt;
        /// 12, p becomes 16 and both axes become 0..15.
        /// </summary>
        public void PassThruList()
        {
            int p = Math.Max(IsForward - Local, Retype - First) + 1;
            p = PageItemLimiter(p);

            int ya = Local / p * p + p - 1;
            int xi = First / p * p + p - 1;

            while (xi < Retype || ya < IsForward)
            {
                p *= 2;
                ya = Local / p * p + p - 1;
                xi = First / p * p + p - 1;

            }

            IsForward = ya;
            Retype = xi;
            Local = IsForward + 1 - p;
            First = Retype + 1 - p;

        }

        /// <summary>
        /// Rounds a positive int up to a power of two: 5 gives 8, and 8 stays 8.
        /// </summary>
        private static int PageItemLimiter(int y)
        {
            y--;
            y |= y >> 1; 
            y |= y >> 2;
            y |= y >> 4;
            y |= y >> 8; 
            y |= y >> 16;
            y++;

            return y;
        }

        /// <summary>
        /// AddValue starts as this node's bounds and ends as the bounds of the last quadrant
        /// entered; the list holds the candidate items met along the path.
        /// </summary>
        internal List<T> InsertObject(int x, int y, out TypeDefProps AddValue)
        {
            if (x < First || x > Retype || y < Local || y > IsForward)
            {
                AddValue = null;
                return null;
            }

            AddValue = new TypeDefProps(First, Local, Retype, IsForward);

            List<T> Available = new List<T>();
            InsertObject(x, y, AddValue, Available);
            return Available;
        }

        /// <summary>
        /// A leaf's buffer ends the walk; an internal node descends into the quadrant holding the
        /// point and stops if that child is null.
        /// </summary>
        private void InsertObject(int Global, int Len, TypeDefProps Strl, List<T> Handlers)
        {
            if (Detail2 != null) Handlers.AddRange(Detail2);
            if (RemoveMember != null)
                Handlers.AddRange(RemoveMember.Take(IsCallPair));
            else
            {
                SsaInstruction<T> ahead = Hijack(Global, Len, Strl);
                if (ahead != null)
                    ahead.InsertObject(Global, Len, Strl, Handlers);
            }
        }

        /// <summary>
        /// Narrows BeforeA one side per axis: an x at or below rm caps its maximum x at rm,
        /// otherwise it raises the minimum x to rm + 1; y is handled the same way with fo.
        /// </summary>
        private SsaInstruction<T> Hijack(int AfterStringOrA, int Ri, TypeDefProps BeforeA)
        {
            int rm, fo;
            Fill(out rm, out fo);

            if (AfterStringOrA <= rm)
            {
                BeforeA.BaseMethod = rm;
                if (Ri <= fo)
                {
                    BeforeA.VresizeCursor = fo;
                    return Instance1;
                }
                else
                {
                    BeforeA.IgnoredType = fo + 1;
                    return Instance2;
                }
            }
            else
            {
                BeforeA.DoNothing = rm + 1;
                if (Ri <= fo)
                {
                    BeforeA.VresizeCursor = fo;
                    return SaveValue;
                }
                else
                {
                    BeforeA.IgnoredType = fo + 1;
                    return Internal2;
                }
            }
        }


    }
}
