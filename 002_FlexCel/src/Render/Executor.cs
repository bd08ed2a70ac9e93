/*
 * Keeps a list of cell ranges whose row spans are merged on insert, and finds the range that
 * covers a given row. StreamCopyTo folds the new range into every stored range its rows overlap.
 * It keeps the widest rows and columns and writes the result back through the ref parameter.
 * BytesToHex returns the covering range, or a one-cell range when none covers the row.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;





namespace FlexCel.Render
{
	internal class Executor
	{
		private List<PingController> ranges;

		internal Executor()
		{
			ranges = new List<PingController>();
		}

		internal void StreamCopyTo(ref PingController range)
		{
			if (ranges.Count == 0)
			{
				ranges.Add(range);
				return;
			}

			int insertAt = -1; int started = ranges.BinarySearch(range);
			if (started < 0)
			{
				// Scanning starts one element before the insertion point, since that element may
				// reach into the new rows. For example, with stored rows 1-3 and 10-12, a new
				// range 2-5 merges into 1-5 at index 0.
				insertAt = ~started;
				started = insertAt - 1;
				if (started < 0) started = 0;
			}

			int firstMerged = -1;
			for (int i = started; i < ranges.Count;)
			{
				PingController existing = ranges[i];
				if (existing.TextSearch <= range.IsMapReduce && existing.IsMapReduce >= range.TextSearch)
				{
					range.TextSearch = Math.Min(existing.TextSearch, range.TextSearch);
					range.IsMapReduce = Math.Max(existing.IsMapReduce, range.IsMapReduce);
					range.Keyvals = Math.Min(existing.Keyvals, range.Keyvals);
					range.LineStart = Math.Max(existing.LineStart, range.LineStart);
					if (firstMerged < 0) firstMerged = i;
					ranges[firstMerged] = range;
					// Later overlaps are removed rather than skipped, so the same index is read
					// again.
					if (firstMerged == i) i++;
					else ranges.RemoveAt(i);
				}
				else if (i == started)
				{
					i++;
				}
				else
				{
					if (firstMerged < 0) ranges.Insert(insertAt, range);
					return;
				}
			}
			if (firstMerged < 0) ranges.Insert(insertAt, range);
		}

		internal TXlsCellRange BytesToHex(int row, int col)
		{
			PingController temp = new PingController(row, 1, row, 1);
			int i = ranges.BinarySearch(temp);

			if (i < 0)
			{
				i = ~i - 1;
				if (i < 0) i = 0;
			}

			// Only the found index and the one after it are checked.
			for (int index = i; index <= i + 1; index++)
			{
				TXlsCellRange result = FindRangeAt(row, index);
				if (result != null) return result;
			}

			return new TXlsCellRange(row, col, row, col);
		}

		private TXlsCellRange FindRangeAt(int row, int index)
		{
			if (index >= ranges.Count) return null;
			PingController area = ranges[index];
			if (area.TextSearch <= row && area.IsMapReduce >= row)
				return new TXlsCellRange(area.TextSearch, area.Keyvals, area.IsMapReduce, area.LineStart);
			return null;
		}
	}
}
