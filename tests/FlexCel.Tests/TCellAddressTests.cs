using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TCellAddressTests
	{
		[Fact]
		public void ReadsR1C1RelativeToTheBaseCell()
		{
			var a = new TCellAddress();
			Assert.True(a.TrySetCellRef("Sheet1!R[1]C[-1]", TReferenceStyle.R1C1, 4, 2));
			Assert.Equal("Sheet1", a.Sheet);
			Assert.Equal(6, a.Row);
			Assert.Equal(2, a.Col);
			Assert.False(a.RowAbsolute);
			Assert.Equal("Sheet1!R[1]C[-1]", a.CellRefR1C1(4, 2));

			Assert.True(a.TrySetCellRef("R3C", TReferenceStyle.R1C1, 4, 2));
			Assert.True(a.RowAbsolute);
			Assert.Equal(3, a.Row);
			Assert.Equal(3, a.Col);

			Assert.False(a.TrySetCellRef("R[-9]C1", TReferenceStyle.R1C1, 4, 2));
			Assert.False(a.TrySetCellRef("R1C1x", TReferenceStyle.R1C1, 0, 0));
			Assert.Equal(3, a.Row);

			Assert.True(a.TrySetCellRef("$B$2", TReferenceStyle.A1, 9, 9));
			Assert.Equal(2, a.Row);
		}
	}
}
