/*
 * Keeps items that cover inclusive ranges of positions from 0 to fromIndex, sorted by start, where
 * HashSize is an item's first position and WhitespaceName its last. Get finds the covering item by
 * binary search. Add, Explain, AsSource and HistoryBumpCounter keep ranges disjoint by trimming,
 * splitting, merging or shifting neighbors, and CreateHmac decides which touching items merge.
 * Items are changed in place.
 */
using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A sorted list of non-overlapping ranges, each one holding an item.
	/// An internal non-public helper class.
	/// </summary>
	internal class HtmlCellData<T> where T: ACCESS_MASK, new()
	{
		System.Collections.Generic.List<T> items;
		int fromIndex;

		public HtmlCellData(int fromIndex)
		{
			this.fromIndex = fromIndex;
			items = new System.Collections.Generic.List<T>();
		}

		/// <summary>
		/// Binary search on start positions. It returns the index of an exact match, or else the
		/// complement of the insertion point: starts 0, 10, 20 with pos 15 give ~2.
		/// </summary>
		private int IndexOfS(int pos)
		{
			int lowerBound = 0;
			int upperBound = items.Count - 1;
			while (lowerBound <= upperBound) //If not, it doesn't contain it
			{
				int index = (lowerBound + upperBound) / 2;
				int firstCell = items[index].HashSize;
				if (firstCell < pos) lowerBound = index + 1;
				else if (firstCell > pos) upperBound = index - 1;
				else return index;
			}

			//Not found
			return ~(lowerBound);
		}

		/// <summary>
		/// When nothing covers pos, searchPosition is the index of the last item starting before
		/// pos, or -1 if there is none, and callers insert after it. For pos 15 with starts 0, 10,
		/// 20 it is 1, and that item counts only if it ends at 15 or later.
		/// </summary>
		internal T Get(int pos, out int searchPosition)
		{
			searchPosition = 0;
			if (pos < 0 || pos > fromIndex) return default(T);

			searchPosition = IndexOfS(pos);
			if (searchPosition >= 0) return items[searchPosition];
			searchPosition = ~searchPosition - 1;

			if (searchPosition >= 0 && searchPosition < items.Count && items[searchPosition].HashSize <= pos && items[searchPosition].WhitespaceName >= pos) return items[searchPosition];

			//The caller will see if any things has to be changed.
			return default(T);
		}

		/// <summary>
		/// The new item is clamped to 0..fromIndex. It then joins a left neighbor that ends right
		/// before it, when CreateHmac allows, or is inserted after its span is cut out of any
		/// overlapped item. Items it fully covers are removed, and the next item is merged or
		/// starts after it. A mergeable [5-9] added to [0-4] gives [0-9].
		/// </summary>
		internal void Add(T newItem)
		{
			if (newItem.HashSize < 0) newItem.HashSize = 0;
			if (newItem.WhitespaceName > fromIndex) newItem.WhitespaceName = fromIndex;
			int startPos;

			T leftItem = Get(newItem.HashSize, out startPos);
			if (startPos >= 0 && items[startPos].WhitespaceName == newItem.HashSize - 1)
			{
				if (items[startPos].CreateHmac(newItem)) leftItem = items[startPos];
			}

			if (startPos >= 1 && items[startPos - 1].WhitespaceName == newItem.HashSize - 1)
			{
				if (items[startPos - 1].CreateHmac(newItem))
				{
					startPos--;
					leftItem = items[startPos];
				}
			}

			if (newItem.CreateHmac(leftItem)) //same type, merge with the existing item.
			{
				leftItem.WhitespaceName = Math.Max(leftItem.WhitespaceName, newItem.WhitespaceName);
				newItem = leftItem;
			}
			else
			{
				if (leftItem != null) //we are overwriting sth.
				{
					TrimGenId(leftItem, ref startPos, newItem.HashSize, newItem.WhitespaceName);
				}
				startPos++;
				items.Insert(startPos, newItem);
			}

			int i = startPos + 1;
			while (i < items.Count)
			{
				if (items[i].WhitespaceName <= newItem.WhitespaceName)
				{
					items.RemoveAt(i);
				}
				else
				{
					if (items[i].HashSize <= newItem.WhitespaceName + 1)
					{
						if (items[i].CreateHmac(newItem))
						{
							newItem.WhitespaceName = items[i].WhitespaceName;
							items.RemoveAt(i);
						}
						else
						{
							items[i].HashSize = newItem.WhitespaceName + 1;
							if (items[i].WhitespaceName < items[i].HashSize) items.RemoveAt(i);
						}
					}
					break;
				}
			}
		}

		internal T Iterate(int pos)
		{
			int startPos;
			return Get(pos, out startPos);
		}

		internal T PrependNode(int index)
		{
			return items[index];
		}

		internal void GetDataFields()
		{
			items.Clear();
		}

        /// <summary>
        /// Removes rowCount positions from initRow. The covering item loses that span, items ending
        /// inside the span are removed, and later items move back by rowCount. With [0-4] and
        /// [10-20], removing 5 from 2 gives [0-1] and [5-15].
        /// </summary>
        internal void AsSource(int initRow, int rowCount)
		{
			int endRow = initRow + rowCount - 1;

			int startPos;
			T leftItem = Get(initRow, out startPos);
			if (leftItem != null) //we are splitting something.
			{				
				TrimGenId(leftItem, ref startPos, initRow, endRow);
			}

			int deleteCount = 0;
			for (int i = startPos + 1; i < items.Count; i++)
			{
				if (items[i].WhitespaceName <= endRow) deleteCount++;
				else 
				{
					if (items[i].HashSize <= fromIndex) items[i].HashSize -= rowCount;
					if (items[i].HashSize < initRow) items[i].HashSize = initRow;
					if (items[i].WhitespaceName < fromIndex - 1) items[i].WhitespaceName -= rowCount;
				}
			}
			if (deleteCount > 0) items.RemoveRange(startPos + 1, deleteCount);

			//if we merged two rows, there is a chance this row can be merged with the previous.
			if (startPos >= 0 && startPos + 1 < items.Count && items[startPos].WhitespaceName + 1 == items[startPos + 1].HashSize)
			{
				if (items[startPos].CreateHmac(items[startPos + 1]))
				{
					items[startPos].WhitespaceName = items[startPos + 1].WhitespaceName;
					items.RemoveAt(startPos + 1);
				}
			}
		}

        /// <summary>
        /// Opens rows positions at row. An item covering row is split, its part from row on moves,
        /// and every later item shifts by rows: [0-9] with 3 inserted at 5 becomes [0-4] and
        /// [8-12].
        /// </summary>
        internal void HistoryBumpCounter(int row, int rows)
		{
			int startPos;
			T leftItem = Get(row, out startPos);
			if (leftItem != null) //we are splitting something.
			{
				if (leftItem.HashSize < row)
				{
					T newLeftItem = (T)leftItem.CheckDisposed();
					newLeftItem.HashSize = row;

					items.Insert(startPos + 1, newLeftItem);
					leftItem.WhitespaceName = row - 1;
				}
				else startPos--; //the item was split, so the previous split item will be there.
			}

			for (int i = items.Count - 1; i > startPos; i--)
			{
				items[i].HashSize += rows;
				items[i].WhitespaceName += rows;
			}
		}

		internal int Count
		{
			get { return items.Count; }
		}

		internal void CopyFrom(HtmlCellData<T> source)
		{
			for (int i = 0; i < source.Count; i++)
			{
				Add((T)source.PrependNode(i).CheckDisposed());
			}
		}

		/// <summary>
		/// Walks first..last piece by piece. Gaps get an item from createItem, and a null result
		/// leaves the gap empty. Covered parts get a copy clipped to the piece, and action edits
		/// each piece before Add stores it.
		/// </summary>
		internal void ApplyToRange(int first, int last, Action<T> action, Func<int, int, T> createItem)
		{
			int pos;
			T item = Get(first, out pos);
			int start = first;
			while (start <= last)
			{
				int end;
				T newItem;
				if (item == null)
				{
					if (pos + 1 < Count) end = Math.Min(items[pos + 1].HashSize - 1, last);
					else end = last;
					newItem = createItem(start, end);
				}
				else
				{
					end = Math.Min(item.WhitespaceName, last);
					newItem = (T)item.CheckDisposed();
					newItem.HashSize = start;
					newItem.WhitespaceName = end;
				}

				if (newItem != null)
				{
					action(newItem);
					Add(newItem);
					// Add can merge or remove items, so pos is brought back into range and moved
					// to the last range starting at or before start.
					if (pos >= items.Count) pos = items.Count - 1;
					while (pos > 0 && items[pos].HashSize > start) pos--;
					while (pos + 1 < items.Count && items[pos + 1].HashSize <= start) pos++;
				}

				start = end + 1;
				if (pos + 1 >= items.Count || start < items[pos + 1].HashSize)
				{
					item = null;
				}
				else
				{
					pos++;
					item = items[pos];
				}
			}
		}

		/// <summary>
		/// Copies the item covering startPos onto the single position count, or clears count when
		/// startPos is empty. A count outside 0..fromIndex leaves the list unchanged.
		/// </summary>
		internal void WithInterval(int startPos, int count)
		{
			T test;

			test = Iterate(startPos);
			if (count >= 0 && count <= fromIndex)
			{
				if (test != null)
				{
					T test2 = (T)test.CheckDisposed();
					test2.HashSize = count;
					test2.WhitespaceName = count;
					Add(test2);
				}
				else
					Explain(count, count);
			}
		}

		/// <summary>
		/// Copies start onto end as WithInterval does, then clears start, so the item moves.
		/// </summary>
		internal void Hashed(int start, int end)
		{
			T leftItem = Iterate(start);
			if (end >= 0 && end <= fromIndex)
			{
				if (leftItem == null)
				{
					Explain(end, end);
				}
				else
				{
					T newLeftItem = (T)leftItem.CheckDisposed();
					newLeftItem.HashSize = end;
					newLeftItem.WhitespaceName = end;
					Add(newLeftItem);
				}
			}
			Explain(start, start);
		}

        /// <summary>
        /// Clears start..end. The covering item is trimmed or split, items ending by end are
        /// removed, and the next item's start moves to end + 1.
        /// </summary>
        internal void Explain(int start, int end)
		{
			int startPos;
			T leftItem = Get(start, out startPos);
			if (leftItem != null) //we are splitting something.
			{
				TrimGenId(leftItem, ref startPos, start, end);
			}

			startPos++;
			int deleteCount = 0;
			for (int i = startPos; i < items.Count; i++)
			{
				if (items[i].WhitespaceName <= end) deleteCount++;
				else break;
			}
			if (deleteCount > 0) items.RemoveRange(startPos, deleteCount);

			if (startPos >= items.Count) return;
			leftItem = items[startPos];
			if (leftItem.HashSize < end + 1) //delete left part
			{
				leftItem.HashSize = end + 1;
			}
		}

		/// <summary>
		/// Cuts start..end out of border. A border starting before start keeps its left part and
		/// gets its right part inserted after it, so [0-9] cut 3..5 gives [0-2] and [6-9].
		/// Otherwise the border's left part is dropped or the whole item is removed, and
		/// leftItemPos steps back one.
		/// </summary>
		private void TrimGenId(T border, ref int leftItemPos, int start, int end)
		{
			if (border.HashSize < start)
			{
				if (border.WhitespaceName > end)
				{
					T newBorder = (T)border.CheckDisposed();
					newBorder.HashSize = end + 1;
					items.Insert(leftItemPos + 1, newBorder);
				}
				border.WhitespaceName = start - 1;
			}
			else
			{
				if (border.WhitespaceName > end)
				{
					border.HashSize = end + 1;
				}
				else
					items.RemoveAt(leftItemPos);
				leftItemPos = leftItemPos - 1;
			}
		}
	}
}
