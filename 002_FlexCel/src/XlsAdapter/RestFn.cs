/*
 * Holds records of type T, capped at maxCount for saving, and writes them in sorted order as one
 * record with id recordId: a ushort count followed by each item's CreateDefault output of
 * StatementList.BuildInfo bytes. Save writes all items, or a subset for a cell range chosen
 * through GetRange, and the TotalSize methods compute the matching byte sizes under the same cap.
 * Past the cap, the Navigate option reports ErrTooManyPageBreaks; otherwise the saved count is
 * clipped to maxCount.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal abstract class RestFn<T> : BlobProperties where T : StatementList
	{
		protected int maxCount;
		protected int recordId;
		protected bool sorted;
		protected T searchItem;
		protected List<T> items;

		public abstract void TestMapRegex(int value1, int value2, int value3, bool flag);

		internal RestFn(int maxCount)
		{
			this.maxCount = maxCount;
			sorted = false;
			items = new List<T>();
		}

		internal T this[int index]
		{
			get
			{
				return items[index];
			}
		}

		public StatementList GetFileStream(int index)
		{
			return items[index];
		}

		public int BreakLeaseImpl()
		{
			return items.Count;
		}

		internal int SavedCount
		{
			get
			{
				// For example, 5 items with maxCount 3 gives 3.
				return items.Count >= maxCount ? maxCount : items.Count;
			}
		}

		internal void Sort()
		{
			items.Sort();
			sorted = true;
		}

		internal bool Find(int value, ref int index)
		{
			if (!sorted) Sort();
			// searchItem is reused as the search key, so a subclass must assign it before Find
			// runs.
			searchItem.IsEverAssigned = value;
			index = items.BinarySearch(0, items.Count, searchItem, null);
			bool found = index >= 0;
			if (index < 0) index = ~index;
			return found;
		}

		private void SaveRecords(PatternHelper writer, RequestBase options, int first, int count)
		{
			if (count > 0)
			{
				Sort();
				int recordCount = count;
				// The record length is the 2-byte count plus BuildInfo bytes per item, so count =
				// 3 gives 2 + 3·BuildInfo.
				writer.GeoNear((ushort)recordId, (ushort)(2 + count * StatementList.BuildInfo));
				writer.CheckModifiers((ushort)recordCount);
				for (int i = first; i < first + count; i++)
				{
					writer.CreateIsTrue(items[i].CreateDefault(), StatementList.BuildInfo);
				}
			}
		}

		protected virtual void GetRange(TXlsCellRange range, ref int first, ref int count)
		{
			Sort();
			// Marks no range and leaves count as passed in, which is 0 from both callers, so
			// SaveRange and RangeRecordsSize write or measure nothing unless a subclass overrides
			// this.
			first = -1;
		}

		internal static long RecordSize(int count)
		{
			if (count == 0) return 0;
			// This is four more than the length passed to GeoNear: for count 3, it is 6 +
			// 3·BuildInfo against 2 + 3·BuildInfo.
			return 6 + count * StatementList.BuildInfo;
		}

		internal void Save(PatternHelper writer, RequestBase options, TXlsCellRange range)
		{
			if (range == null) SaveAll(writer, options);
			else SaveRange(writer, options, range);
		}

		internal void SaveAll(PatternHelper writer, RequestBase options)
		{
			if (BreakLeaseImpl() > maxCount)
			{
				if (options.Navigate)
				{
					StopOption.ColumnDouble(XlsErr.ErrTooManyPageBreaks, new object[0]);
				}
				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.Substitute9(new TXlsTooManyPageBreaksError(StopOption.MergeLiterals(XlsErr.ErrTooManyPageBreaks, new object[0]), writer.StartYear));
				}
			}
			SaveRecords(writer, options, 0, SavedCount);
		}

		internal void SaveRange(PatternHelper writer, RequestBase options, TXlsCellRange range)
		{
			int first = 0;
			int count = 0;
			GetRange(range, ref first, ref count);
			// Unlike SaveAll, which relies on SavedCount for the cap, this path clips count itself
			// when Navigate is off.
			if (count > maxCount)
			{
				if (options.Navigate)
				{
					StopOption.ColumnDouble(XlsErr.ErrTooManyPageBreaks, new object[0]);
				}
				else
				{
					count = maxCount;
				}
				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.Substitute9(new TXlsTooManyPageBreaksError(StopOption.MergeLiterals(XlsErr.ErrTooManyPageBreaks, new object[0]), writer.StartYear));
				}
			}
			SaveRecords(writer, options, first, count);
		}

		internal long TotalSize(TXlsCellRange range)
		{
			if (range == null) return AllRecordsSize();
			return RangeRecordsSize(range);
		}

		internal long AllRecordsSize()
		{
			return RestFn<T>.RecordSize(SavedCount);
		}

		internal long RangeRecordsSize(TXlsCellRange range)
		{
			int first = 0;
			int count = 0;
			GetRange(range, ref first, ref count);
			if (count > maxCount) count = maxCount;
			return RestFn<T>.RecordSize(count);
		}
	}
}
