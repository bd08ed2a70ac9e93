/*
 * Keeps a list of items with OnAdded and OnRemoved hooks, which subclasses override and which get
 * the item and its index as Add, Insert, the setter, CopyFrom and SkipLast change the list.
 * Sorting is lazy: Add, SetItem and CopyFrom clear the flag, and Find sorts first when needed
 * before a binary search. The size totals and the two output passes walk the list and skip null
 * entries.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class Kernel32<T> : IgeMacMenu where T : FetchRequest
	{
		protected bool sorted;
		protected List<T> items;

		internal Kernel32()
		{
			// An empty list counts as sorted.
			sorted = true;
			items = new List<T>();
		}

		internal void Add(T item)
		{
			items.Add(item);
			OnAdded(item, Count - 1);
			sorted = false;
		}

		internal void Insert(int index, T item)
		{
			items.Insert(index, item);
			OnAdded(item, index);
		}

		protected void SetItem(T item, int index)
		{
			// Old and new items each get their hook only when non-null, so a slot can be cleared
			// to null, or filled from null, without a matching notification.
			if (items[index] != null)
			{
				OnRemoved(items[index], index);
			}
			items[index] = item;
			sorted = false;
			if (item != null)
			{
				OnAdded(item, index);
			}
		}

		internal T this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				SetItem(value, index);
			}
		}

		internal virtual void OnAdded(T item, int index)
		{
		}

		internal virtual void OnRemoved(T item, int index)
		{
		}

		internal int Count
		{
			get
			{
				return items.Count;
			}
		}

		public virtual void SkipLast()
		{
			// Hooks run from the last index down, before the list is emptied, so each one gets the
			// index its item still holds.
			for (int i = Count - 1; i >= 0; i--)
			{
				OnRemoved(items[i], i);
			}
			items.Clear();
		}

		internal virtual void Sort()
		{
			items.Sort();
			sorted = true;
		}

		internal void EnsureSorted()
		{
			if (!sorted) Sort();
		}

		internal bool Find(T item, ref int index)
		{
			if (!sorted) Sort();
			// Uses T's default comparison. When the item is absent, the complement gives the
			// insertion point: searching 6 in [2, 5, 9] yields ~2, so index becomes 2 and false is
			// returned.
			index = items.BinarySearch(0, items.Count, item, null);
			bool found = index >= 0;
			if (index < 0) index = ~index;
			return found;
		}

		protected virtual T CloneItem(T item, ErrorContext errors)
		{
			return (T)FetchRequest.MatchReference(item, errors);
		}

		internal virtual void CopyFrom(Kernel32<T> source, ErrorContext errors)
		{
			if (source != null && source.items == items)
			{
				StopOption.ColumnDouble(XlsErr.ErrInternal, new object[0]);
			}

			if (source != null)
			{
				// Grows capacity once for all the copies instead of on each Add.
				items.Capacity += source.Count;
				for (int i = 0; i < source.Count; i++)
				{
					T item = CloneItem(source[i], errors);
					items.Add(item);
					sorted = false;
					// OnAdded gets the new position of the item in this list.
					OnAdded(item, Count - 1);
				}
			}
		}

		internal virtual long TotalSize
		{
			get
			{
				int total = 0;
				for (int i = Count - 1; i >= 0; i--)
				{
					T item = items[i];
					if (item != null) total += item.CreateThread();
				}
				return total;
			}
		}

		internal virtual long TotalSecondarySize
		{
			get
			{
				int total = 0;
				for (int i = Count - 1; i >= 0; i--)
				{
					T item = items[i];
					if (item != null) total += item.CreateAssetUrl();
				}
				return total;
			}
		}

		public virtual void ReadFileLines(PatternHelper writer, RequestBase options, int value)
		{
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[i];
				if (item != null) item.IsCacheFile(writer, options, value);
			}
		}

		public virtual void AdditionalDots(AcmeRequest request, int value, ReturnSym data)
		{
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[i];
				if (item != null) item.GetTextArea(request, value, data);
			}
		}
	}
}
