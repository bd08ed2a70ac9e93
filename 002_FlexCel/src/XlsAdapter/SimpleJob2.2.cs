/*
 * Keeps a list of T records with hooks for subclasses: GetAllRoutes runs after an item is stored
 * at an index, and AddMethodLists runs before an item is replaced, removed or cleared. FromType
 * records whether the list is known to be sorted. Appending, replacing and copying clear it, and
 * CalcMD5 and UnquoteToken sort with FatalTest first when it is clear. IsNotPartial appends
 * converted copies of another collection's records, and the size and write members visit each
 * non-null record.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Contains a collection of objects sorted alphabetically.
    /// This class is thread safe for multiple threads only reading. It is not thread safe if we are writing.
    /// </summary>
    internal class SimpleJob2<T>: XshdSpan where T: UserModel
    {
		#region Properties

		/// <summary>
		/// True while the list is known to be sorted; a new, empty list starts as sorted.
		/// </summary>
		protected bool FromType;
        protected List<T> HashCodeMethod;

        internal SimpleJob2()
        {
            FromType = true;
            HashCodeMethod = new List<T>();
        }

        internal void AddProfileArgs(T item)
        {
            HashCodeMethod.Add(item);
            // The new item sits at the last position, IsCancel - 1.
            GetAllRoutes(item, IsCancel - 1);
            if (FromType) FromType = false;
        }

        internal void SerializeStack(int index, T item)
        {
            // Unlike AddProfileArgs, this leaves FromType as it is.
            HashCodeMethod.Insert(index, item);
            GetAllRoutes(item, index);
        }

        protected void NaturalPaging(T item, int index)
        {
            // The old record is reported to AddMethodLists before it is overwritten; a null slot
            // is not reported, and a null item is stored without calling GetAllRoutes.
            if (HashCodeMethod[index] != null)
            {
                AddMethodLists(HashCodeMethod[index], index);
            }

            HashCodeMethod[index] = item;

            FromType = false;
            if (item != null)
            {
                GetAllRoutes(item, index);
            }
        }

        internal T this[int index]
        {

            get
            {
                return HashCodeMethod[index];
            }

            set
            {
                NaturalPaging(value, index);

            }
        }

        internal virtual void TryFindColumn(int index)
        {
            // AddMethodLists sees the item while it is still in the list.
            AddMethodLists(HashCodeMethod[index], index);
            HashCodeMethod.RemoveAt(index);
        }

        internal virtual void GetAllRoutes(T item, int index)
        {
            //empty on purpose
        }

        internal virtual void AddMethodLists(T item, int index)
        {
            //empty on purpose.
        }
        internal int IsCancel
        {
            get { return HashCodeMethod.Count; }
        }

        public virtual void ToBigInt()
        {
            // Goes from the last index down, reporting each record before the list is emptied.
            for (int i = IsCancel - 1; i >= 0; i--)
            {
                AddMethodLists(HashCodeMethod[i], i);
            }
            HashCodeMethod.Clear();
        }

        #endregion

        #region Sort Methods
        /// <summary>
        /// Makes a full sort of all objects contained in this colelction.
        /// </summary>
        internal virtual void FatalTest()
        {
            // Uses the default comparer of T.
            HashCodeMethod.Sort();
            FromType = true;
        }

        internal void CalcMD5()
        {
            if (!FromType) FatalTest();
        }

        internal bool UnquoteToken(T item, ref int index)
        {
            if (!FromType) FatalTest();
            // Searches with the default comparer after sorting. On a miss, index becomes the
            // insertion point: with [a, c] and item b, BinarySearch gives ~1 and index becomes 1.
            index = HashCodeMethod.BinarySearch(0, HashCodeMethod.Count, item, null);
            bool Result = index >= 0;
            if (index < 0) index =~ index;
            return Result;
        }

        #endregion

        #region Protected methods

        protected virtual T UpsertMany(T item, ControlColor info)
        {
            return (T)UserModel.DockTarget(item, info);
        }

        internal virtual void IsNotPartial(SimpleJob2<T> source, ControlColor info)
        {
            // Copying a collection into its own list is refused with ErrInternal.
            if (source != null && source.HashCodeMethod == HashCodeMethod) SparkleGit.ImplicitGrant(XlsErr.ErrInternal);

            if (source != null)
            {
                // Capacity grows once for all the copies; each copy comes from UpsertMany and is
                // announced to GetAllRoutes at its new index.
                HashCodeMethod.Capacity += source.IsCancel;
                FromType = false;

                for (int i = 0; i < source.IsCancel; i++)
                {
                    T tmpRec = UpsertMany(source[i], info);
                    HashCodeMethod.Add(tmpRec);
                    GetAllRoutes(tmpRec, IsCancel - 1);
                }
            }
        }

        internal virtual long IsOnProvider
        {
            get
            {
                // Null slots add nothing; the total is kept in an int and widened to long on
                // return.
                int sum = 0;
                for (int i = IsCancel - 1; i >= 0; i--)
                {
                    T rec = HashCodeMethod[i];
                    if (rec != null) sum += rec.ReadTypeID();
                }
                return sum;
            }
        }

        internal virtual long Information
        {
            get
            {
                int sum = 0;
                for (int i = IsCancel - 1; i >= 0; i--)
                {
                    T rec = HashCodeMethod[i];
                    if (rec != null) sum += rec.Unnamed();
                }
                return sum;
            }
        }


        public virtual void InitializeAll(WithType target, ComplexItem items, int index)
        {
            int count = HashCodeMethod.Count;
            for (int i = 0; i < count; i++)
            {
                T r = HashCodeMethod[i];

                if (r != null)
                {
                    r.Serialize(target, items, index);
                }
            }
        }

        public virtual void MiDarkGreen(SomethingB data, int index, TWriteProtRecord info)
        {
            int count = HashCodeMethod.Count;
            for (int i = 0; i < count; i++)
            {
                T r = HashCodeMethod[i];

                if (r != null)
                {
                    r.Test1x1x2(data, index, info);
                }
            }
        }
        #endregion
    }
}
