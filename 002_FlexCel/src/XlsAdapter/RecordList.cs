/*
 * A generic list of records that records whether it is sorted. It calls the virtual OnAdd and
 * OnDelete hooks on every change, so subclasses can keep side structures in step, as
 * NameRecordList does with its cache. Add, SetItem and CopyFrom mark the list unsorted, and Find
 * sorts lazily before its binary search. Null slots are allowed; the size totals and both save
 * loops skip them.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class RecordList<T> : StagedTask where T : StartReader
    {
        protected bool Sorted;
        private readonly List<T> Items;

        internal RecordList()
        {
            Sorted = true;
            Items = new List<T>();
        }

        internal void Add(T item)
        {
            Items.Add(item);
            OnAdd(item, Count - 1);
            Sorted = false;
        }

        internal void Insert(int index, T item)
        {
            Items.Insert(index, item);
            OnAdd(item, index);
        }

        /// <summary>
        /// The old entry gets OnDelete before it is overwritten, and the new one gets OnAdd at the
        /// same index. Assigning null leaves an empty slot with no OnAdd call.
        /// </summary>
        protected void SetItem(T item, int index)
        {
            if (Items[index] != null)
            {
                OnDelete(Items[index], index);
            }
            Items[index] = item;
            Sorted = false;
            if (item != null)
            {
                OnAdd(item, index);
            }
        }

        internal T this[int index]
        {
            get
            {
                return Items[index];
            }
            set
            {
                SetItem(value, index);
            }
        }

        /// <summary>
        /// OnDelete runs before RemoveAt, so the hook still sees the item at that index and the
        /// unchanged Count.
        /// </summary>
        internal virtual void Delete(int index)
        {
            OnDelete(Items[index], index);
            Items.RemoveAt(index);
        }

        internal virtual void OnAdd(T item, int index)
        {
        }

        internal virtual void OnDelete(T item, int index)
        {
        }

        internal int Count
        {
            get
            {
                return Items.Count;
            }
        }

        /// <summary>
        /// Calls OnDelete for every slot from last to first, then empties the list.
        /// </summary>
        public virtual void CustomMarshal2()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                OnDelete(Items[i], i);
            }
            Items.Clear();
        }

        internal virtual void Sort()
        {
            Items.Sort();
            Sorted = true;
        }

        internal void EnsureSorted()
        {
            if (!Sorted)
            {
                Sort();
            }
        }

        /// <summary>
        /// Uses the default comparer, the same one Sort uses, so the order matches. When the item
        /// is not found, BinarySearch returns the complement of the insertion point. For example,
        /// -3 becomes index 2, where the item would go.
        /// </summary>
        internal bool Find(T item, out int index)
        {
            if (!Sorted)
            {
                Sort();
            }
            index = Items.BinarySearch(0, Items.Count, item, null);
            bool found = index >= 0;
            if (index < 0)
            {
                index = ~index;
            }
            return found;
        }

        protected virtual T CloneItem(T item, ClientMap copyData)
        {
            return (T)StartReader.OnConnected(item, copyData);
        }

        internal virtual void CopyFrom(RecordList<T> source, ClientMap copyData)
        {
            if (source != null)
            {
                // Copying a list into itself is refused. The loop reads source.Count on every
                // pass, and each Add would grow that same count.
                if (source.Items == Items)
                {
                    MongoUrl.BuildResult(XlsErr.ErrInternal, Array.Empty<object>());
                }
                Items.Capacity += source.Count;
                Sorted = false;
                for (int i = 0; i < source.Count; i++)
                {
                    // Items are copied through CloneItem, so subclasses can change how a copy is
                    // made.
                    T copy = CloneItem(source[i], copyData);
                    Items.Add(copy);
                    // The index passed is the new position in this list.
                    OnAdd(copy, Count - 1);
                }
            }
        }

        internal virtual long TotalSize
        {
            get
            {
                // Sums the sizes of non-null items.
                int result = 0;
                for (int i = Count - 1; i >= 0; i--)
                {
                    T item = Items[i];
                    if (item != null)
                    {
                        result += item.GetAction();
                    }
                }
                return result;
            }
        }

        internal virtual long TotalRangeSize
        {
            get
            {
                int result = 0;
                for (int i = Count - 1; i >= 0; i--)
                {
                    T item = Items[i];
                    if (item != null)
                    {
                        result += item.PullWrapped();
                    }
                }
                return result;
            }
        }

        public virtual void SendPhone(FileActions writer, InstanceProxy saveData, int sheetIndex)
        {
            // The count is taken once, and items are written in list order, skipping null slots.
            for (int count = Items.Count, i = 0; i < count; i++)
            {
                T item = Items[i];
                if (item != null)
                {
                    item.GetImports(writer, saveData, sheetIndex);
                }
            }
        }

        public virtual void ParseAliasList(OtherSource writer, int sheetIndex, RgbaFunction saveData)
        {
            for (int count = Items.Count, i = 0; i < count; i++)
            {
                T item = Items[i];
                if (item != null)
                {
                    item.RegisterFile(writer, sheetIndex, saveData);
                }
            }
        }
    }
}
