/*
 * Keeps a list of MvxSetupState-derived records and sends every insertion, replacement and removal
 * through the OnAdd and OnRemove hooks, so subclasses can keep side data in step. Sorting is lazy:
 * fToBeOrdered records whether the list is known to be sorted. Changes clear it, and Find sorts
 * again before its binary search. Copying clones element by element through DoCloneObject. The
 * size and save members walk the items, skip null slots and hand each record its own work.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal class ArrayQuantity<T> : FlexCel.Core.StreamHelpers where T : MvxSetupState
    {
        /// <summary>
        /// True while FData is known to be sorted. It starts true because an empty list is sorted,
        /// Add, SetObject and CopyObjectList clear it, and Sort sets it again.
        /// </summary>
        protected bool fToBeOrdered;
        private readonly List<T> FData;

        internal ArrayQuantity()
        {
            fToBeOrdered = true;
            FData = new List<T>();
        }

        internal void Add(T AObject)
        {
            FData.Add(AObject);
            // The new element is the last one, so its index is Count - 1 after the append.
            OnAdd(AObject, Count - 1);
            fToBeOrdered = false;
        }

        /// <summary>
        /// Warning: If objects are not ordered this method will make wrong insertions.
        /// </summary>
        internal void Insert(int index, T AObject)
        {
            // Insert leaves fToBeOrdered unchanged, so a later Find trusts that the given index
            // kept the order.
            FData.Insert(index, AObject);
            OnAdd(AObject, index);
        }

        /// <summary>
        /// Null slots are allowed: OnRemove runs only for a non-null previous occupant and OnAdd
        /// only for a non-null new one.
        /// </summary>
        protected void SetObject(T AObject, int Index)
        {
            if (FData[Index] != null)
            {
                OnRemove(FData[Index], Index);
            }
            FData[Index] = AObject;
            fToBeOrdered = false;
            if (AObject != null) OnAdd(AObject, Index);
        }

        internal T this[int Index]
        {
            get
            {
                return FData[Index];
            }
            set
            {
                SetObject(value, Index);
            }
        }

        internal virtual void DeleteAt(int index)
        {
            // The hook runs before removal, while the object still sits at index.
            OnRemove(FData[index], index);
            FData.RemoveAt(index);
        }

        internal virtual void OnRemove(T Ob, int index)
        {
        }

        internal virtual void OnAdd(T AObject, int Index)
        {
        }

        internal int Count { get { return FData.Count; } }

        public virtual void Clear()
        {
            // Walking backwards gives the hook each item at the index it still holds.
            for (int i = FData.Count - 1; i >= 0 ; i--)
            {
                OnRemove(FData[i], i);
            }
 
            FData.Clear();
        }

        internal virtual void Sort()
        {
            // List.Sort uses the default comparer of T, so the records must be comparable, or the
            // sort throws InvalidOperationException.
            FData.Sort();
            fToBeOrdered = true;
        }

        internal void CheckSorted()
        {
            if (!fToBeOrdered) Sort();
        }

        internal bool Find(T Value, out int Index)
        {
            if (!fToBeOrdered) Sort();

            // On a miss, BinarySearch returns the bitwise complement of the insertion point. If
            // Value sorts between the items at 1 and 2, it returns ~2 (-3), and Index becomes 2
            // with Found false.
            Index = FData.BinarySearch(0, FData.Count, Value, null);
            bool Found = Index >= 0;
            if (Index < 0) Index = ~Index;

            return Found;
        }

		protected virtual T DoCloneObject(T AObject, FooLayout ACloneAdapter)
		{
			return (T)MvxSetupState.TestIndexOf(AObject, ACloneAdapter);
		}

		internal virtual void CopyObjectList(ArrayQuantity<T> ASource, FooLayout ACloneAdapter)
		{
		    if (ASource == null) return;
		    // Copying a list into itself is refused. Each Add would raise ASource.Count, so the
		    // loop would never end.
		    if (ASource.FData == FData) XlsMessages.ThrowException(XlsErr.ErrInternal);

		    FData.Capacity = FData.Capacity + ASource.Count;
		    fToBeOrdered = false;

		    for (int i = 0; i < ASource.Count; i++)
		    {
                // Each source item goes through DoCloneObject, which by default calls
                // MvxSetupState.TestIndexOf with the adapter.
                T AObject = DoCloneObject(ASource[i], ACloneAdapter);
                FData.Add(AObject);
                // The hook gets the slot of the object in this list.
                OnAdd(AObject, Count - 1);
		    }
		}

        /// <summary>
        /// Sums SimplePInvoke of the non-null items, while TotalSize sums EmitContainer. For a
        /// TypeSearchMode with an 18-byte layout, that adds 22 here and 18 there.
        /// </summary>
        internal virtual long Size
        {
            get
            {
                int SizeCount = 0;
                for (int i = FData.Count - 1; i >= 0; i--)
                {
                    T o = FData[i];
                    if (o != null)
                        SizeCount += o.SimplePInvoke();
                }

                return SizeCount;
            }
        }
        internal virtual long TotalSize
        {
            get
            {
                int SizeCount = 0;
                for (int i = FData.Count - 1; i >= 0; i--)
                {
                    T o = FData[i];
                    if (o != null)
                        SizeCount += o.EmitContainer();
                }

                return SizeCount;
            }
        }

        public virtual void Save(ExistsCommand AStream, FubuRuntime Args, int ASheetIndex)
		{
		    // Writes the non-null items in list order. Null slots produce no output.
		    for(int i=0, Count=FData.Count;i<Count;i++)
            {
                T o = FData[i];
                if (o != null)
                    o.Download(AStream, Args, ASheetIndex);
            }
		}

        public virtual void SaveOnlyForBiff8(OAuthWorkflow AWorkbookStream, int ASheetIndex, AddressType mf)
        {
            for (int i = 0, Count = FData.Count; i < Count; i++)
            {
                T o = FData[i];
                if (o != null)
                    o.ActiveFormTest(AWorkbookStream, ASheetIndex, mf);
            }
        }
    }
}
