using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A class that works in "Add at the end, retireve sorted", like IntqueryResult, but unlike that, it
    /// can acept duplicate elements.
    /// </summary>
    ///<remarks>
    ///Compared to IComparer.BinarySearch, it will return the index of the first element found
    ///equals to getLeftIndex.
    ///</remarks>
    internal class AbortException<T> : AddressOp
        where T : BigInteger
    {

        /// <summary>
        /// True only while minText is known to be sorted; any out-of-order write clears it so the
        /// next search sorts first.
        /// </summary>
        protected bool MethodDef;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        internal AbortException()
        {
            MethodDef = true;
            minText = new List<T>();
        }

        private List<T> minText;

        /// <summary>
        /// Adds a new element at the end.
        /// </summary>
        /// <param name="limitStart"></param>
        internal void LineString(T limitStart)    //Assumes that the new element is set to the End of the list.
        {
            // The element always lands at the end, so the hook gets the last index, RequestLimit -
            // 1, after the Add.
            minText.Add(limitStart);
            LocateCommand(limitStart, RequestLimit - 1);

            // Appending can break the order, so the list is marked unsorted; the next search or
            // CenterViewOn will sort it again.
            if (MethodDef) MethodDef = false;

        }

        /// <summary>
        /// Inserts at a given position and calls the hook with that position; the sorted flag is
        /// left unchanged, so the caller must pick a position that keeps the order.
        /// </summary>
        internal void PopToken(int text3, T discussionId)    //Assumes that the new element is set to the End of the list.
        {
            minText.Insert(text3, discussionId);
            LocateCommand(discussionId, text3);
        }

        /// <summary>
        /// Returns the element at a giver position.
        /// </summary>
        /// <returns></returns>
        internal T this[int pos]
        {
            get
            {

                return minText[pos];
            }
            set
            {
                TestQueryNotIn(value, pos);
            }
        }

        protected void TestQueryNotIn(T p, int i)
        {
            // The old element gets its release hook before it is replaced; null slots are skipped
            // on both sides.
            if (minText[i] != null) ResetOptions(minText[i], i);

            minText[i] = p;


            // A write at an arbitrary index may break the order, so the list is always treated as
            // unsorted afterwards.
            MethodDef = false;

            if (p != null) LocateCommand(p, i);
        }

        /// <summary>
        /// Deletes an element at a given position.
        /// </summary>
        /// <param name="pos"></param>
        internal virtual void DecompileQuery(int pos)
        {

            // The hook runs before RemoveAt, while pos still points at the element being removed.
            ResetOptions(minText[pos], pos);

            minText.RemoveAt(pos);

        }

        /// <summary>
        /// Call this method after setting an element.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="i"></param>
        internal virtual void LocateCommand(T o, int i)
        {
        }


        /// <summary>
        /// Call this method before setting an element.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="i"></param>
        internal virtual void ResetOptions(T o, int i)
        {
        }

        internal int RequestLimit
        {
            get { return minText.Count; }
        }

        /// <summary>
        /// Clears the comparer.
        /// </summary>
        public virtual void TestCGuidEmpty()
        {
            // Hooks run from the last index down to zero before the whole list is emptied.
            for (int i = minText.Count - 1; i >= 0; i--)
                ResetOptions(minText[i], i);

            minText.Clear();
        }

        internal virtual void IsNextToMargin()
        {

            // Uses the default comparer of T, so T must be comparable or List.Sort throws.
            minText.Sort();
            MethodDef = true;
        }

        /// <summary>
        /// This method will call Sort ,if the list is not Sorted.
        /// </summary>
        internal void CenterViewOn()
        {
            if (!MethodDef) IsNextToMargin();
        }

        /// <summary>
        /// This method will call Sort ,if the list is not Sorted.
        /// </summary>
        /// <param name="lowerLimit"></param>
        /// <param name="index"></param>
        /// <returns>True if the element was found. index holds the place of the element found, or the place where
        /// the element should be inserted.</returns>
        internal bool CacheMidpoints(T lowerLimit, ref int index)
        {
            if (!MethodDef) IsNextToMargin();

            // List.BinarySearch returns any matching index when there are duplicates, not
            // necessarily the first one.
            index = minText.BinarySearch(0, minText.Count, lowerLimit, null);

            bool result = index >= 0;
            // A negative result is the bitwise complement of the insertion point; for example, -3
            // becomes 2.
            if (index < 0) index = ~index;

            return result;
        }

        /// <summary>
        /// Clones val assuming that T is a BigInteger. Override if T is a different type.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="w"></param>
        /// <returns></returns>
        protected virtual T SetRangeIL(T val, AdHocHandler w)
        {
            return (T)BigInteger.Refresh(val, w);
        }



        /// <summary>
        ///  Clones a comparer, making a duplicate of it.
        /// </summary>
        /// <param name="aCompresedIntqueryResult"></param>
        /// <param name="w"></param>
        internal virtual void IsStaticClass(AbortException<T> aCompresedIntqueryResult, AdHocHandler w)
        {
            // Copying a list into itself would grow it while it is being read, so this case is
            // reported as an internal error.
            if (aCompresedIntqueryResult != null && aCompresedIntqueryResult.minText == minText)
                ReduceProduct.DoClose(XlsErr.ErrInternal);

            if (aCompresedIntqueryResult == null) return;
            // Room for all copied elements is reserved before the loop, so the list grows only
            // once.
            minText.Capacity += aCompresedIntqueryResult.RequestLimit;
            MethodDef = false;
            for (int i = 0; i < aCompresedIntqueryResult.RequestLimit; i++)
            {
                T val = SetRangeIL(aCompresedIntqueryResult[i], w);
                minText.Add(val);
                // The hook gets the new position of the item in this list.
                LocateCommand(val, RequestLimit - 1);
            }

        }

        internal virtual long HandleColumn
        {
            get
            {
                int n = 0;
                // Adds up TestBsonMinKey for every non-null element; the running total is an int
                // even though the property is a long.
                for (int i = minText.Count - 1; i >= 0; i--)
                {
                    T o = minText[i];
                    if (o != null) n += o.TestBsonMinKey();
                }

                return n;
            }
        }

        internal virtual long ClrType
        {
            get
            {
                int n = 0;
                for (int i = minText.Count - 1; i >= 0; i--)
                {
                    T o = minText[i];
                    if (o != null) n += o.TestDayOfWeek();
                }
                return n;
            }
        }

        public virtual void CtorNullType(SortByWrapper stream, RedirectReport est, int parentBiffVersion)
        {
            int count = minText.Count;

            for (int i = 0; i < count; i++)
            {
                T o = minText[i];
                if (o != null) o.OnFrameLeave(stream, est, parentBiffVersion);
            }

        }

        /// <summary>
        /// Calls CreateGet on all objects in this sort list.
        /// </summary>
        /// <param name="polArray"></param>
        /// <param name="est"></param>
        /// <param name="maxBiffVersion"></param>
        public virtual void OnRender(MvxGeoLocation polArray, int est, UntypedExpr maxBiffVersion)
        {
            int count = minText.Count;

            for (int i = 0; i < count; i++)
            {
                T o = minText[i];
                if (o != null) o.CreateGet(polArray, est, maxBiffVersion);
            }

        }


    }
}
