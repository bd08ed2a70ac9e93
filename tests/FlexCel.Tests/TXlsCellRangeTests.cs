/*
 * Checks cell ranges addressed by 1-based row and column. It covers parsing and writing A1 text,
 * normalizing, value equality, containment and intersection, and the top-left cell of a set of
 * ranges. A separate collection runs tests that change the library-wide Excel version one at a
 * time, and each such test restores the old value afterwards.
 */
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TXlsCellRangeTests
	{
		[Fact]
		public void ParsesAndWritesBack()
		{
			// Dollar signs are accepted when parsing, but CellRef writes the reference back
			// without them. B2:D5 spans rows 2 to 5 and columns 2 to 4, which is 4 rows by 3
			// columns.
			var r = new TXlsCellRange("$B$2:D5");
			Assert.Equal(2, r.Top);
			Assert.Equal(2, r.Left);
			Assert.Equal(5, r.Bottom);
			Assert.Equal(4, r.Right);
			Assert.Equal(4, r.RowCount);
			Assert.Equal(3, r.ColCount);
			Assert.Equal("B2:D5", r.CellRef);
			Assert.Equal("C3", new TXlsCellRange("C3").CellRef);
		}

		[Fact]
		public void NormalizesAndComparesByValue()
		{
			// Arguments are top, left, bottom, right; Normalize swaps the reversed corners so that
			// top and left are the smaller values.
			var r = new TXlsCellRange(5, 4, 2, 2);
			r.Normalize();
			Assert.Equal(new TXlsCellRange(2, 2, 5, 4), r);
			Assert.Equal(new TXlsCellRange(2, 2, 5, 4).GetHashCode(), r.GetHashCode());
			Assert.NotEqual(new TXlsCellRange(2, 2, 5, 5), r);
			// Dec lowers every bound by one, and Transpose swaps the row bounds with the column
			// bounds.
			Assert.Equal(new TXlsCellRange(1, 1, 4, 3), r.Dec());
			Assert.Equal(new TXlsCellRange(2, 2, 4, 5), r.Transpose());
		}

		[Fact]
		public void ContainsAndIntersects()
		{
			var r = new TXlsCellRange(2, 2, 5, 4);
			Assert.True(r.Contains(5, 4));
			Assert.False(r.Contains(6, 4));
			Assert.False(r.HasCol(1));
			// Sharing only the corner cell at row 5, column 4 already counts as intersecting.
			Assert.True(r.IntersectsWith(new TXlsCellRange(5, 4, 9, 9)));
			Assert.False(r.IntersectsWith(new TXlsCellRange(6, 1, 9, 9)));
		}

		[Fact]
		public void TopCellOfSeveralRanges()
		{
			// The top cell takes the smallest row and the smallest column across all ranges, even
			// when they come from different ranges: row 3 from the second, column 2 from the
			// first. False gives a reference with dollar signs, true one without.
			var top = TXlsCellRange.CalcTopCell(new[] { new TXlsCellRange(4, 2, 6, 3), new TXlsCellRange(3, 5, 3, 8) }, false);
			Assert.Equal(3, top.Row);
			Assert.Equal(2, top.Col);
			Assert.Equal("$B$3", top.CellRef);
			Assert.Equal("B3", TXlsCellRange.CalcTopCell(new[] { new TXlsCellRange(3, 2, 3, 2) }, true).CellRef);
		}
	}

	/// <summary>
	/// Tests that change settings of the whole library (Excel version, trace) run alone.
	/// </summary>
	[CollectionDefinition("GlobalSettings", DisableParallelization = true)]
	public class GlobalSettingsCollection
	{
	}

	[Collection("GlobalSettings")]
	public class ExcelVersionTests
	{
		[Fact]
		public void FullRangeFollowsTheExcelVersion()
		{
			// The default grid is 1048576 rows by 16384 columns. Switching to the 97-2003 format
			// shrinks it, and the finally block puts the shared setting back for other tests.
			Assert.Equal(new TXlsCellRange(1, 1, 1048576, 16384), TXlsCellRange.FullRange());
			TExcelVersion old = FlxConsts.ExcelVersion;
			try
			{
				FlxConsts.ExcelVersion = TExcelVersion.v97_2003;
				Assert.Equal(new TXlsCellRange(1, 1, 65536, 256), TXlsCellRange.FullRange());
			}
			finally
			{
				FlxConsts.ExcelVersion = old;
			}
		}
	}
}
