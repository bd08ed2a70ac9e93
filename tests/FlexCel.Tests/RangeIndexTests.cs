using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FlexCel.XlsAdapter;
using Xunit;

namespace FlexCel.Tests
{
	/// <summary>
	/// The range index of a sheet (StartReader over TIndexedRange ranges, the tree that merged cells and conditional
	/// formats are found with): a query gives every range that overlaps an area, or with "inside" every range wholly in
	/// it, also after the index has split into parts. The classes are internal, so they are reached by name.
	/// </summary>
	public class RangeIndexTests
	{
		private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		private static readonly Assembly FlexCelAssembly = typeof(XlsMessages).Assembly;
		private static readonly Type RangeType = FlexCelAssembly.GetType("FlexCel.XlsAdapter.TIndexedRange", true);
		private static readonly Type IndexType = FlexCelAssembly.GetType("FlexCel.XlsAdapter.StartReader`1", true).MakeGenericType(RangeType);

		private static object NewRange(int r1, int c1, int r2, int c2)
		{
			return Activator.CreateInstance(RangeType, Any, null, new object[] { r1, c1, r2, c2 }, null);
		}

		private static int Field(object range, string name)
		{
			return (int)RangeType.GetField(name, Any).GetValue(range);
		}

		private static List<object> Query(object index, int r1, int c1, int r2, int c2, bool inside)
		{
			var found = new List<object>();
			Type actionType = typeof(Action<>).MakeGenericType(RangeType);
			Action<object> collect = found.Add;
			Delegate action = Delegate.CreateDelegate(actionType, collect.Target, collect.Method);
			IndexType.GetMethod("UnmapMember", Any).Invoke(index, new object[] { r1, c1, r2, c2, inside, action });
			return found;
		}

		[Fact]
		public void QueriesFindTheOverlappingOrContainedRangesAfterTheIndexSplits()
		{
			object index = Activator.CreateInstance(IndexType);
			var ranges = new List<object>();
			// More ranges than one node holds, spread over the sheet, so the index splits into parts.
			for (int i = 0; i < 40; i++)
			{
				int r = (i * 37) % 300, c = (i * 11) % 60;
				object range = NewRange(r, c, r + i % 5, c + i % 3);
				ranges.Add(range);
				IndexType.GetMethod("AssertSet", Any).Invoke(index, new[] { range });
			}

			int qr1 = 50, qc1 = 5, qr2 = 200, qc2 = 40;
			var overlapping = ranges.Where(x => Field(x, "SegmentMatch") <= qr2 && Field(x, "Track") >= qr1 && Field(x, "Locked") <= qc2 && Field(x, "LeasedValue") >= qc1).ToList();
			var contained = ranges.Where(x => Field(x, "SegmentMatch") >= qr1 && Field(x, "Track") <= qr2 && Field(x, "Locked") >= qc1 && Field(x, "LeasedValue") <= qc2).ToList();

			List<object> gotOverlapping = Query(index, qr1, qc1, qr2, qc2, false);
			List<object> gotContained = Query(index, qr1, qc1, qr2, qc2, true);

			Assert.NotEmpty(overlapping);
			Assert.True(contained.Count < overlapping.Count);
			Assert.Equal(overlapping.Count, gotOverlapping.Distinct().Count());
			Assert.Equal(contained.Count, gotContained.Distinct().Count());
			Assert.All(overlapping, x => Assert.Contains(x, gotOverlapping));
			Assert.All(contained, x => Assert.Contains(x, gotContained));

			// A single cell finds the range it is in, and nothing when no range holds it.
			object first = ranges[3];
			Assert.Contains(first, Query(index, Field(first, "SegmentMatch"), Field(first, "Locked"), Field(first, "SegmentMatch"), Field(first, "Locked"), false));
			Assert.Empty(Query(index, 5000, 200, 5000, 200, false));
		}
	}
}
