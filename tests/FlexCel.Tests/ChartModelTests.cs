using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class ChartModelTests
	{
		[Fact]
		public void PlotAreaUsesItsManualLayoutOnlyWhenNotAutomatic()
		{
			// Edge mode reads the coordinates as fractions of the chart area, measured from its edges.
			TChartRelativeRectangle manual = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Edge, 0.25, 0.5, 0.75, 1);
			TChartPlotArea plot = new TChartPlotArea(null, new TChartPlotAreaPosition(false, manual, TChartLayoutTarget.Inner, false), false);
			TUIRectangle chartArea = new TUIRectangle(0, 0, 200, 100);
			Assert.Equal(new TUIRectangle(50, 50, 100, 50), plot.CalculatedPosition.CalcRect(new TPointF(0, 0), chartArea));

			// An automatic plot area ignores the rectangle it still holds.
			plot.Position.IsAutomatic = true;
			Assert.Equal(TChartLayoutMode.Auto, plot.CalculatedPosition.XMode);
			Assert.Equal(TChartLayoutMode.Auto, new TChartPlotArea(null).CalculatedPosition.WidthMode);
		}

		[Fact]
		public void BarsAreStackedUnlessTheirModeIsNone()
		{
			// The renderer starts stacked bars at zero and draws series lines only between stacked bars.
			TBarChartOptions bars = new TBarChartOptions(0, false, 0, 0, 150, false, TStackedMode.None, false, null, null, null);
			Assert.False(bars.IsStacked());
			bars.StackedMode = TStackedMode.Stacked;
			Assert.True(bars.IsStacked());
		}
	}
}
