using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The index of a set of ranges (<see cref="GacEntry{T}"/>) that answers which of them hold a cell
	/// or lie in an area. It keeps the ranges in the order they were added and looks through all of
	/// them for each question.
	/// </summary>
	internal class RealOutput<T> where T : TCellRangeRecord
	{
		private readonly List<T> Items = new List<T>();

		internal RealOutput(T item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// Adds item to the index and returns the index that holds it (this one).
		/// </summary>
		internal RealOutput<T> ForbiddenIfNot(T item)
		{
			Items.Add(item);
			return this;
		}

		/// <summary>
		/// The ranges that hold the cell (row, col) (0 based), in the order they were added; found is the
		/// last of them (the one added last wins where ranges overlap), or null when none holds it.
		/// </summary>
		internal List<T> GoHome(int row, int col, out TCellRangeRecord found)
		{
			found = null;
			List<T> result = new List<T>();
			for (int i = 0; i < Items.Count; i++)
			{
				T item = Items[i];
				if (item.FirstRow <= row && item.LastRow >= row && item.FirstCol <= col && item.LastCol >= col)
				{
					result.Add(item);
					found = item;
				}
			}
			return result;
		}

		/// <summary>
		/// Calls action for each range in the area from (top, left) to (bottom, right) (0 based): with
		/// whollyInside the ranges that lie wholly inside it, else those that touch it. The ranges are
		/// taken before the first call, so action may add ranges to the set the index was made from.
		/// </summary>
		internal void UpdateContent(int top, int left, int bottom, int right, bool whollyInside, Action<T> action)
		{
			T[] items = Items.ToArray();
			for (int i = 0; i < items.Length; i++)
			{
				T item = items[i];
				bool take = whollyInside
					? item.FirstRow >= top && item.LastRow <= bottom && item.FirstCol >= left && item.LastCol <= right
					: item.FirstRow <= bottom && item.LastRow >= top && item.FirstCol <= right && item.LastCol >= left;
				if (take) action(item);
			}
		}
	}
}
