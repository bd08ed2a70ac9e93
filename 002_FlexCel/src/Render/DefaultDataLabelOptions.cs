/*
 * Works out which series number, colour count and option entries decide a data point's colours.
 * DataPointOptionsResolver scans all series once, in its constructor, to decide whether colours
 * vary by point. GetOptions then reads either from the first series, indexed by data point, or
 * from the series passed in. The structs carry these results.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	struct LabelMetrics
	{
		public double First;
		public double Second;
		public double Third;
		public double Fourth;
		public double Fifth;

		public LabelMetrics(double first, double second, double third, double fourth, double fifth)
		{
			First = first;
			Second = second;
			Third = third;
			Fourth = fourth;
			Fifth = fifth;
		}
	}

	internal class DataPointOptionsResolver
	{
		private readonly ChartSeries[] AllSeries;
		private readonly int SeriesCount;
		internal readonly bool VaryColorsByPoint;

		public DataPointOptionsResolver(TChartOptions[] options, ChartSeries[] series)
		{
			AllSeries = series;
			Analyze(options, AllSeries, out SeriesCount, out VaryColorsByPoint);
		}

		/// <summary>
		/// When colours vary by point, the first series supplies both option entries. Each point
		/// then gets its own number, among as many colours as the first series has values. If
		/// chartOptions is non-null with ChangeColorsOnEachSeries false, the point gets the first
		/// series' number and a count of 1 instead. Otherwise the series' own number and entry -1
		/// are used against SeriesCount colours.
		/// </summary>
		public DataPointColorInfo GetOptions(TChartOptions chartOptions, int dataPointIndex, ChartSeries series)
		{
			int seriesNumber;
			int colorCount;
			ChartSeriesOptions defaultOptions;
			ChartSeriesOptions pointOptions;

			if (VaryColorsByPoint)
			{
				pointOptions = AllSeries[0].Options[dataPointIndex];
				seriesNumber = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? dataPointIndex : AllSeries[0].SeriesNumber;
				colorCount = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? AllSeries[0].DataValues.Length : 1;
				defaultOptions = AllSeries[0].Options[-1];
			}
			else
			{
				seriesNumber = series.SeriesNumber;
				colorCount = SeriesCount;
				defaultOptions = series.Options[-1];
				pointOptions = series.Options[dataPointIndex];
			}
			return new DataPointColorInfo(seriesNumber, colorCount, defaultOptions, pointOptions);
		}

		/// <summary>
		/// maxSeriesNumber is the larger of the series count and the highest SeriesNumber: numbers
		/// 0, 1, 5 give 5, and numbers 0, 1, 2 give 3. Varying by point holds only if every series
		/// uses options index 0 or less and none needs series colours.
		/// </summary>
		private static void Analyze(TChartOptions[] options, ChartSeries[] series, out int maxSeriesNumber, out bool varyColorsByPoint)
		{
			maxSeriesNumber = series.Length;
			varyColorsByPoint = true;

			for (int i = 0; i < series.Length; i++)
			{
				if (series[i].SeriesNumber > maxSeriesNumber) maxSeriesNumber = series[i].SeriesNumber;
				int sActual = series[i].ChartOptionsIndex;
				if (NeedsSeriesColors(options, sActual, series[i].Options, series.Length)) varyColorsByPoint = false;
				if (sActual > 0) varyColorsByPoint = false;
			}				
		}

		/// <summary>
		/// Pie charts never need series colours. Other charts need them unless there is one options
		/// entry and one series that changes colours on each series. A line format with more than
		/// one option entry, or with one entry whose -1 slot is null, also avoids them.
		/// </summary>
		private static bool NeedsSeriesColors(TChartOptions[] options, int optionsIndex, TSeriesOptionsList seriesOptions, int seriesCount)
		{
			if (options[optionsIndex].ChartType == TChartType.Pie) return false;
			if (options.Length == 1 && seriesCount == 1)
			{
				if (options[optionsIndex].ChangeColorsOnEachSeries) return false;
				if (seriesOptions != null && HasLineFormat(options[optionsIndex]))
				{
					if (seriesOptions.Count > 1 || seriesOptions.Count == 1 && seriesOptions[-1] == null) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Filled radar and area charts report no line format; every other type reports one.
		/// </summary>
		private static bool HasLineFormat(TChartOptions options)
		{
			if (options.ChartType == TChartType.Radar) return ((TRadarChartOptions)options).RadarStyle != TChartRadarStyle.Filled;
			return options.ChartType != TChartType.Area;
		}
	}
//end class

	struct DataPointColorInfo
	{
		public readonly int SeriesNumber;
		public readonly int ColorCount;
		public readonly ChartSeriesOptions DefaultOptions;
		public readonly ChartSeriesOptions PointOptions;

		public DataPointColorInfo(int seriesNumber, int colorCount, ChartSeriesOptions defaultOptions, ChartSeriesOptions pointOptions)
		{
			SeriesNumber = seriesNumber;
			ColorCount = colorCount;
			DefaultOptions = defaultOptions;
			PointOptions = pointOptions;
		}
	}

	struct IndexPair
	{
		internal readonly int First;
		internal readonly int Second;

		public IndexPair(int first, int second)
		{
			First = first;
			Second = second;
		}
	}
}
