namespace FlexCel.Core
{
    /// <summary>
    /// Represents all the options that define how a filled area in a chart should look.
    /// </summary>
	public class TAreaChartOptions: TAreaLineChartOptions
	{
        /// <summary>
        /// Creates a new TAreaChartOptions with the specified parameters.
        /// You can use <see cref="ChartSeriesOptions"/> to set additional point, interpolation and color for individual series.
        /// </summary>
        /// <param name="aAxisNumber">The number of axis to use. Axis are counted from 1 to 4 for each direction in a clockwise orientation, with the primary axis being the axis at the left and the bottom of the chart.
        ///.</param>
        /// <param name="aChangeColorsOnEachSeries">If true, each area will have a different color. If false, the color for each line will be taken from <see cref="FlexCel.Core.TAreaLineChartOptions.Colors"/> collection (this can apply, ie, for a toggle between alternating colors). Note that if TStackedMode is percent, the same color options apply.</param>
        /// <param name="aZOrder">The z-order for this group of areas. Higher numbers over chart lines with the same z-order, lower numbers hide chart lines. -1 defaults to creating a new own group of lines.</param>
        /// <param name="aStackedMode">How to stack the series for the chart.</param>
        /// <param name="aHasShadow">True if the series should have a shadow.</param>
        /// <param name="aSeriesOptions">Specific options to override individual series. Use null for no overrides.</param>
        /// <param name="aDropBars">The options for drop bars.</param>
        /// <param name="aDefaultLabel">The options for data labels. Use null for no data labels.</param>
        public TAreaChartOptions(int aAxisNumber, bool aChangeColorsOnEachSeries, int aZOrder, TStackedMode aStackedMode,
            bool aHasShadow, ChartSeriesOptions aSeriesOptions, TChartDropBars aDropBars, TDataLabel aDefaultLabel)
            : base(TChartType.Area, aAxisNumber, aChangeColorsOnEachSeries, aZOrder, aStackedMode, aHasShadow, aSeriesOptions, aDropBars, aDefaultLabel)
		{
		}

        /// <summary>
        /// Creates a new instance of TAreaChartOptions with the specified parameters.
        /// </summary>
        /// <param name="aChangeColorsOnEachSeries">If true, each area will have a different color. If false, the color for each line will be taken from <see cref="FlexCel.Core.TAreaLineChartOptions.Colors"/> collection (this can apply, ie, for a toggle between alternating colors). Note that if TStackedMode is percent, the same color options apply.</param>
        /// <param name="aStackedMode">How to stack the series for the chart.</param>
        /// <param name="aDropBars">The options for drop bars.</param>
        public TAreaChartOptions(bool aChangeColorsOnEachSeries, TStackedMode aStackedMode, TChartDropBars aDropBars) :
            base(TChartType.Area, -1, aChangeColorsOnEachSeries, -1, aStackedMode, false, null, aDropBars, null)
        {
        }
    }
}
