/*
 * Checks that TrySetCellRef reads A1 and relative R1C1 references, and that it refuses whole rows,
 * whole columns and other text, leaving the address as it was.
 */
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TCellAddressTests
	{
		[Fact]
		public void ReadsA1AndRelativeR1C1()
		{
			var a = new TCellAddress();
			Assert.True(a.TrySetCellRef("Sheet1!$B$3", TReferenceStyle.A1, 1, 1));
			Assert.Equal("Sheet1", a.Sheet);
			Assert.Equal(3, a.Row);
			Assert.Equal(2, a.Col);
			Assert.True(a.RowAbsolute);

			var r = new TCellAddress();
			// Relative to row 5, column 5, R[1] gives row 6 and C[-1] gives column 4.
			Assert.True(r.TrySetCellRef("R[1]C[-1]", TReferenceStyle.R1C1, 5, 5));
			Assert.Equal(6, r.Row);
			Assert.Equal(4, r.Col);
			Assert.False(r.RowAbsolute);
			Assert.False(r.ColAbsolute);
		}

		[Fact]
		public void RejectsWholeRowsAndInvalidTextLeavingTheAddress()
		{
			var c = new TCellAddress("C3");
			// In R1C1, "R2" is a whole row and "C7" a whole column, so neither is a cell.
			Assert.False(c.TrySetCellRef("R2", TReferenceStyle.R1C1, 1, 1));
			Assert.False(c.TrySetCellRef("C7", TReferenceStyle.R1C1, 1, 1));
			Assert.False(c.TrySetCellRef("not a cell", TReferenceStyle.A1, 1, 1));
			Assert.Equal(3, c.Row);
			Assert.Equal(3, c.Col);
		}
	}
}
