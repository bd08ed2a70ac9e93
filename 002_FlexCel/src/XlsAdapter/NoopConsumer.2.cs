/*
 * Keeps a list of non-overlapping inclusive intervals sorted by start, each a T with start
 * DockBarRight and end Lighten within 0..MaxIndex, carrying its own value. GetRules
 * binary-searches the starts to find the interval covering a point. Insertion, clearing, deletion
 * with shifting, opening space, and copying or moving one index all combine that lookup with
 * CutRange to trim the covering interval. They merge touching neighbours when SetFocus accepts
 * them, and use FindNestedType whenever an interval is split or duplicated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// It has one or more contiguous integer intervals, and values on each.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class NoopConsumer<T> where T : SourceObject, new()
	{
		private List<T>Items;
		private int MaxIndex;

		public NoopConsumer(int aMaxIndex)
		{
			MaxIndex = aMaxIndex; 
			Items = new List<T>();			
		}
        /// <summary>
        /// Searches starts only; a miss returns -(insertion point + 1), which is the bitwise
        /// complement of the insertion point.
        /// </summary>
        private int BinarySearch(int key)
		{
			int first = 0;
			int last = Items.Count - 1;

			while (first <= last)
			{
				int mid = (first + last) / 2;
				int midvalue = Items[mid].DockBarRight;

				if (midvalue < key)
					first = mid + 1;
				else if (midvalue > key)
					last = mid - 1;
				else
					return mid; //return
			}

			return -(first + 1);  //return, no match found and not included
		}


		/// <summary>
		/// Returns the interval covering index, or null. position is its list index, or on a miss
		/// the last interval starting before index (-1 if none); it is 0 when index is out of
		/// range.
		/// </summary>
		internal T GetRules(int index, out int position)
		{
			position = 0;

			if (index < 0 || index > MaxIndex)
				return null;

			position = BinarySearch(index);

			if (position >= 0)
				return Items[position];

			// Example: with starts 0 and 10 and index 3, the miss returns -2, ~(-2) is 1, and
			// minus one gives 0, so interval 0 is checked for covering 3.
			position = ~position - 1;
			if (position >= 0 && position < Items.Count && Items[position].DockBarRight <= index && Items[position].Lighten >= index)
				return Items[position];

			return null;
		}

		/// <summary>
		/// Inserts or recreates an interval.
		/// </summary>
		/// <param name="newItem"></param>
		internal void IsEmptyString(T newItem)
		{
			// Inserts newItem over whatever it overlaps after clamping it to 0..MaxIndex, merging
			// with a touching neighbour when SetFocus accepts it.
			if (newItem.DockBarRight < 0) newItem.DockBarRight = 0;
			if (newItem.Lighten > MaxIndex) newItem.Lighten = MaxIndex;
			int position;
            T existing = GetRules(newItem.DockBarRight, out position);

			//Check if we can merge with a range ending just before us.
			if (position >= 0 && Items[position].Lighten == newItem.DockBarRight - 1)
			{
				if (Items[position].SetFocus(newItem)) existing = Items[position];
			}

			if (position >= 1 && Items[position - 1].Lighten == newItem.DockBarRight - 1)
			{
				if (Items[position - 1].SetFocus(newItem))
				{
					position--;
					existing = Items[position];
				}
			}
			
			// On merge, existing absorbs the new end; otherwise the covering interval is cut and
			// newItem is inserted after position.
			if (newItem.SetFocus(existing))
			{
				existing.Lighten = Math.Max(existing.Lighten, newItem.Lighten);
				newItem = existing;
			}
			else
			{
                if (existing != null)
                    CutRange(existing, ref position, newItem.DockBarRight, newItem.Lighten);  //position will change here.

                position++;
                Items.Insert(position, newItem);
			}
			
			// Later intervals ending within the new end are removed, the first reaching past it is
			// merged or starts just after it, and a gap stops the scan. Example: [0..4], [10..12]
			// plus [3..11] with no merges gives [0..2], [3..11], [12..12].
			int del = position + 1; //The index of the element we are deciding if we need to remove.
			while (del < Items.Count)
			{
				if (Items[del].Lighten <= newItem.Lighten)
				{
					Items.RemoveAt(del);
				}
				else if (Items[del].DockBarRight > newItem.Lighten + 1)
				{
					break;
				}
				else
				{
					if (Items[del].SetFocus(newItem))
					{
						newItem.Lighten = Items[del].Lighten;
						Items.RemoveAt(del);
						break;
					}
					Items[del].DockBarRight = newItem.Lighten + 1;
					if (Items[del].Lighten < Items[del].DockBarRight) Items.RemoveAt(del);
					break;
				}
			}
		}

		internal T FindModelType(int index)
		{
			int position;
			return GetRules(index, out position);
		}

		internal T GetBindings(int index)
		{
			return Items[index];
		}

		internal void TestWhereB()
		{
			Items.Clear();
		}

		/// <summary>
		/// Deletes count indexes from start: the covering interval is cut, intervals inside the
		/// deleted span are dropped, later ones shift down by count, and the two sides of the gap
		/// merge if SetFocus allows.
		/// </summary>
		internal void SetValue2(int start, int count)
		{
			int lastDeleted = start + count - 1;
			int position;
			T existing = GetRules(start, out position);

			if (existing != null)
				CutRange(existing, ref position, start, lastDeleted);
			

			int removeCount = 0;

			for (int n = position + 1; n < Items.Count; n++)
			{
				if (Items[n].Lighten <= lastDeleted)
				{
					removeCount++;
				}
				else
				{
					// Starts beyond MaxIndex and ends at MaxIndex-1 or above are not shifted, and
					// shifted starts are clamped to start.
					if (Items[n].DockBarRight <= MaxIndex) Items[n].DockBarRight -= count;
					if (Items[n].DockBarRight < start) Items[n].DockBarRight = start;
					if (Items[n].Lighten < MaxIndex - 1) Items[n].Lighten -= count;
				}
			}

			if (removeCount > 0)
				Items.RemoveRange(position + 1, removeCount);

			//Check if can merge.
			if (position >= 0 && position + 1 < Items.Count && Items[position].Lighten + 1 == Items[position + 1].DockBarRight)
			{
				if (Items[position].SetFocus(Items[position + 1]))
				{
					Items[position].Lighten = Items[position + 1].Lighten;
					Items.RemoveAt(position + 1);
				}
			}
		}

		/// <summary>
		/// Opens space at start: an interval covering start is split so that its part from start
		/// moves too, then every interval from there on shifts by offset, with no clamping to
		/// MaxIndex.
		/// </summary>
		internal void GetGacPaths(int start, int offset)
		{
			int position;
            T existing = GetRules(start, out position);

			if(existing != null)
			{
				if(existing.DockBarRight < start)
				{
                    T n = (T)existing.FindNestedType();
					n.DockBarRight = start;
					Items.Insert(position + 1, n);
					existing.Lighten = start - 1;
				}
				else position--;
			}			

			for (int l = Items.Count - 1; l > position; l--)
			{
				Items[l].DockBarRight += offset;
				Items[l].Lighten += offset;
			}
		}

		internal int LastIndexSize
		{ get { return Items.Count; } }

		/// <summary>
		/// Inserts FindNestedType of each source interval through IsEmptyString, so overlaps and
		/// merges are resolved.
		/// </summary>
		internal void TestBadUpdate(NoopConsumer<T> source)
		{
			for (int n = 0; n < source.LastIndexSize; n++)
                IsEmptyString((T)source.GetBindings(n).FindNestedType());
		}


		/// <summary>
		/// Visits first..last in pieces: each gap goes to createItem, which may return null to skip
		/// it, and each existing interval yields a FindNestedType item clipped to the range. action
		/// runs on each piece before IsEmptyString stores it.
		/// </summary>
		internal void EvaluateRules(int first, int last, Action<T> action, Func<int, int, T> createItem)
		{
			int n;
            T existing = GetRules(first, out n);
			int current = first;

			while (current <= last)
			{
				int currentEnd;
				T item;

				if (existing == null)
				{
					if (n + 1 < LastIndexSize)
						currentEnd = Math.Min(Items[n + 1].DockBarRight - 1, last);
					else
						currentEnd = last;

					item = createItem(current, currentEnd);
				}
				else
				{
					currentEnd = Math.Min(existing.Lighten, last);
                    item = (T)existing.FindNestedType();
					item.DockBarRight = current;
					item.Lighten = currentEnd;
				}

				if (item != null)
				{
					action(item);
					IsEmptyString(item);


					// The insert may have merged or removed entries, so n is moved back to the
					// last interval starting at or before current.
					if (n >= Items.Count) n = Items.Count - 1;
					while (n > 0 && Items[n].DockBarRight > current) n--;
					while (n + 1 < Items.Count && Items[n + 1].DockBarRight <= current) n++;
				}

				current = currentEnd + 1;
				if (n + 1 < Items.Count && current >= Items[n + 1].DockBarRight)
				{
					n++;
					existing = Items[n];
				}
				else existing = null;
			}
		}

		/// <summary>
		/// Empties first..last: the covering interval is cut, intervals ending by last are removed,
		/// and the next one is trimmed to start at last+1.
		/// </summary>
		internal void RenewLease(int first, int last)
		{
			int position;
			T existing = GetRules(first, out position);

			if (existing != null)
				CutRange(existing, ref position, first, last);

			position++;
			int del = 0;
			for (int n = position; n < Items.Count; n++)
			{
				if (Items[n].Lighten > last) break;
				del++;
			}
			if (del > 0) Items.RemoveRange(position, del);

			if (position >= Items.Count) return;
			existing = Items[position];

			if (existing.DockBarRight < last + 1) existing.DockBarRight = last + 1;

		}

		/// <summary>
		/// If range starts before first, it keeps its head up to first-1, and a FindNestedType
		/// piece starting at last+1 is added when it reaches past last. Otherwise it is trimmed to
		/// start after last or removed, and position is decremented so that position+1 stays the
		/// insertion point.
		/// </summary>
		private void CutRange(T range, ref int position, int first, int last)
		{
			if (range.DockBarRight < first)
			{
				if (range.Lighten > last)
				{//We need to add a new range after the end
                    T n = (T)range.FindNestedType();
						n.DockBarRight = last + 1;
						Items.Insert(position + 1, n);
				}

				range.Lighten = first - 1;
				return;
			}

			//The new range overlaps us

			if (range.Lighten > last)
				range.DockBarRight = last + 1;
			else
				Items.RemoveAt(position);

			position--;
		}

		/// <summary>
		/// Moves one index: dest gets a single-index interval with source's value, or is cleared
		/// when source has none, and then source is cleared. A dest outside 0..MaxIndex leaves only
		/// the clearing of source.
		/// </summary>
		internal void ResolveFile(int source, int dest)
		{
            T existing = FindModelType(source);
			if (dest >= 0 && dest <= MaxIndex)
			{
				if (existing == null) RenewLease(dest, dest);
				else
				{
	                T n = (T)existing.FindNestedType();
					n.DockBarRight = dest;
					n.Lighten = dest;
					IsEmptyString(n);
				}
			}
			RenewLease(source, source);
		}

		/// <summary>
		/// Same as ResolveFile except that source keeps its value.
		/// </summary>
		internal void ExcludeMethods(int source, int dest)
		{
			T existing = FindModelType(source);
			if (dest >= 0 && dest <= MaxIndex)
			{
				if (existing != null)
				{
                    T n = (T)existing.FindNestedType();
					n.DockBarRight = dest;
					n.Lighten = dest;
					IsEmptyString(n);
				}
				else
					RenewLease(dest, dest);
			}
		}
	}
}
