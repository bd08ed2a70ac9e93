/*
 * FindUser walks every series of every subchart. Each visible series with a linear trendline gets
 * a least-squares fit of its Y values, an optional R-squared, a pen and the range of its X values.
 * Invocation decides once, from all series and chart options, whether colors vary by point or by
 * series. CreateVim turns that choice into a CFLAGSYM_FLAGS holding a color index, a color count
 * and the options the drawer needs.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ExecuteQuery
	{
		private MemberBase Drawer;
		private SetValueReport Values;
		private ExcelChart Chart;
		private ChartSeries[] Series;
		private TChartOptions[] ChartOptions;
		private FloatAuto[] Axes;
		private FloatAuto[] OtherAxes;
		private TUIRectangle ChartRect;
		private Invocation ColorInfo;

		public ExecuteQuery(MemberBase drawer, SetValueReport values, ExcelChart chart, TChartOptions[] chartOptions, FloatAuto[] axes, FloatAuto[] otherAxes, ChartSeries[] series, TUIRectangle chartRect, Invocation colorInfo)
		{
			Drawer = drawer;
			Values = values;
			Chart = chart;
			ChartOptions = chartOptions;
			Axes = axes;
			OtherAxes = otherAxes;
			Series = series;
			ChartRect = chartRect;
			ColorInfo = colorInfo;
		}

		public void FindUser()
		{
			// j counts series across all subcharts as one flat position, so it indexes Series
			// directly and is passed to GetSeries as j + 1, because that call counts from one.
			int j = -1;
			for (int k = 1; k <= Chart.SubchartCount; k++)
			{
				for (int i = 1; i <= Chart.SeriesInSubchart(k); i++)
				{
					j++;
					ChartSeries chartSeries = Chart.GetSeries(j + 1, false, true, false);
					if (chartSeries.DataValuesHidden) continue;

					TChartTrendline trendline = Chart.GetTrendline(k, i);
					if (trendline == null) continue;
					ProcessTrendline(trendline, Series[j]);
				}
			}
		}

		private void ProcessTrendline(TChartTrendline trendline, ChartSeries series)
		{
			// Only linear trendlines are handled; every other type computes nothing.
			switch (trendline.TrendlineType)
			{
				case TChartTrendlineType.Linear:
					CalcTrendline(trendline, series);
					break;
			}
		}

		private void CalcTrendline(TChartTrendline trendline, ChartSeries series)
		{
			TChartOptions options = ChartOptions[series.ChartOptionsIndex];
			TChartType chartType = options.ChartType;
			bool isXY = chartType == TChartType.Scatter || chartType == TChartType.Bubble;
			// X is the point's 1-based position unless the chart is scatter or bubble and the
			// series has category values.
			bool useIndexAsX = series.CategoriesValues == null || !isXY;


			int pointCount = useIndexAsX ? series.DataValues.Length : series.CategoriesValues.Length;

			if (series.DataValues.Length < pointCount) pointCount = series.DataValues.Length;
			if (pointCount <= 0) return;

			double sumX = 0;
			double sumY = 0;
			double sumXY = 0;
			double fitSlope = 0;
			double fitIntercept = 0;
			double sumXX = 0;
			double offset;
			double slope;
			double intercept;

			int n;
			int usedCount = 0;
			double x;
			double y;
			object yObj;
			object xObj;

			// With a fixed intercept, every Y is shifted down by it, so the fit is forced through
			// the origin of the shifted data.
			offset = trendline.Intercept ?? 0;
			for (n = 0; n < pointCount; n++)
			{
				x = n + 1;
				if (!useIndexAsX)
				{
					xObj = series.CategoriesValues[n];
					// Points whose X is not a number are skipped and not counted in the averages
					// below.
					if (!(xObj is double)) continue;
					x = (double)xObj;
				}
				yObj = series.DataValues[n];
				if (yObj is double)
				{
					y = (double)yObj - offset;

					usedCount++;
					sumX += x;
					sumY += y;
					sumXY += x * y;
					sumXX += x * x;
				}
			}

			slope = 0;
			intercept = 0;
			fitSlope = 0;
			fitIntercept = 0;
			// With a fixed intercept, slope = Σxy / Σxx on the shifted Y. Example: intercept 1, X
			// 1,2,3 and Y 3,5,7 give shifted Y 2,4,6, and 28 / 14 = 2. If every X is 0, Σxx is 0
			// and the method stops.
			if (trendline.Intercept != null)
			{
				if (sumXX == 0) return;

				intercept = trendline.Intercept.Value;
				slope = sumXY / sumXX;
				fitSlope = slope;
				fitIntercept = intercept;
			}

			if (trendline.Intercept == null)
			{
				// Ordinary least squares: slope = (nΣxy − ΣxΣy) / (nΣxx − (Σx)²) and intercept =
				// (Σy − slope·Σx) / n. Example: X 1,2,3 and Y 2,4,6 give (84 − 72) / (42 − 36) = 2
				// and intercept (12 − 12) / 3 = 0. A single point or equal X values make the
				// denominator 0 and stop the method.
				double numerator = usedCount * sumXY - sumX * sumY;
				double denominator = usedCount * sumXX - sumX * sumX;
				if (denominator == 0) return;

				fitSlope = numerator / denominator;
				fitIntercept = offset + (sumY - fitSlope * sumX) / usedCount;
				if (trendline.Intercept == null)
				{
					fitSlope = numerator / denominator;
					fitIntercept = (sumY - fitSlope * sumX) / usedCount;

					slope = fitSlope;
					intercept = fitIntercept;
				}
			}

			if (trendline.DisplayRSquared)
			{
				double sumFit = 0;
				double sumTotal = 0;
				// The mean adds the offset back to the shifted average; when the intercept is
				// fixed at exactly 0, the mean is taken as 0 to match a fit through the origin.
				double mean = trendline.Intercept == null || offset != 0 ? sumY / usedCount + offset : 0;

				for (int i = 0; i < pointCount; i++)
				{
					double xi = i + 1;

					if (!useIndexAsX)
					{
						object xiObj = series.CategoriesValues[i];
						if (!(xiObj is double)) continue;
						xi = (double)xiObj;
					}
					object yiObj = series.DataValues[i];
					if (yiObj is double)
					{
						double yi = (double)yiObj;

						// sumFit measures the spread of the fitted values around the mean and
						// sumTotal the spread of the actual Y, so their ratio is R-squared.
						sumFit += Math.Pow(fitSlope * xi + fitIntercept - mean, 2);
						sumTotal += Math.Pow(yi - mean, 2);
					}
				}
				if (sumTotal > 0)
				{
					double rSquared = sumFit / sumTotal;
				}

			}


			TUIPen pen = GetTrendlinePen(options, series, trendline);
			using (pen)
			{
				double axisStart;
				int direction;
				double scale, axisOffset;

				// Fills the start, direction, scale and offset for this chart group's axis from
				// the chart rectangle.
				PathPrepender.ToSByte(ChartRect, Axes[options.AxisNumber], Axes[options.AxisNumber].NoAuth, false, Axes[options.AxisNumber].DbBinaryType, out axisStart, out direction, out scale, out axisOffset);

				// Stops if the scale is unusable or its sign disagrees with the direction.
				if (double.IsNaN(scale) || double.IsInfinity(scale) || scale == 0 || Math.Sign(scale) != Math.Sign(direction)) return;

				double minX = 0;
				double maxX = 0;

				if (useIndexAsX)
				{
					minX = 1;
					maxX = pointCount;
					return;
				}

				// first lets the first numeric X set both minX and maxX, so the starting zeros
				// never count as data.
				bool first = true;
				for (int i = 0; i < pointCount; i++)
				{
					object catObj = series.CategoriesValues[i];
					if (catObj is double)
					{
						double xValue = (double)catObj;

						if (xValue < minX || first) minX = xValue;
						if (xValue > maxX || first) maxX = xValue;
						first = false;
					}
				}
			}

		}

		/// <summary>
		/// The trendline's own line options take priority. Otherwise the pen follows the series
		/// color, with point index -1 so only the series' default options apply.
		/// </summary>
		private TUIPen GetTrendlinePen(TChartOptions chartOptions, ChartSeries series, TChartTrendline trendline)
		{
			if (trendline.LineOptions != null)
				return Drawer.MiLightPurple(trendline.LineOptions, SpritePackage.NewBodyPos, true);

			CFLAGSYM_FLAGS colorData = ColorInfo.CreateVim(chartOptions, -1, series);
			return Drawer.LookupField(chartOptions, chartOptions.SeriesOptions, colorData.ThisSym, colorData.File2Contents, colorData.SecurityType, false, colorData.Generator);
		}

	}

	/// <summary>
	/// The constructor runs Analyze, so SeriesCount and KeyboardMap are fixed before any CreateVim
	/// call.
	/// </summary>
	internal class Invocation
	{
		private readonly ChartSeries[] AllSeries;
		private readonly int SeriesCount;
		internal readonly bool KeyboardMap;
		public Invocation(TChartOptions[] chartOptions, ChartSeries[] series)
		{
			AllSeries = series;
			Analyze(chartOptions, AllSeries, out SeriesCount, out KeyboardMap);
		}

		public CFLAGSYM_FLAGS CreateVim(TChartOptions chartOptions, int pointIndex, ChartSeries series)
		{
			// Per-point coloring reads only the first series, whichever series is passed. When
			// colors change on each series, each point gets its own index out of the data value
			// count; otherwise all points share the series number with a count of 1.
			if (KeyboardMap)
			{
				ChartSeriesOptions pointOptions = AllSeries[0].Options[pointIndex];
				int colorIndex = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? pointIndex : AllSeries[0].SeriesNumber;
				int colorCount = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? AllSeries[0].DataValues.Length : 1;

				ChartSeriesOptions defaultOptions = AllSeries[0].Options[-1];
				return new CFLAGSYM_FLAGS(colorIndex, colorCount, defaultOptions, pointOptions);
			}
			// Per-series coloring uses the series number as the index and SeriesCount as the
			// count.
			int seriesIndex = series.SeriesNumber;
			int seriesCount = SeriesCount;
			ChartSeriesOptions seriesPointOptions = series.Options[pointIndex];
			ChartSeriesOptions seriesDefaultOptions = series.Options[-1];

			return new CFLAGSYM_FLAGS(seriesIndex, seriesCount, seriesDefaultOptions, seriesPointOptions);
		}
		/// <summary>
		/// seriesCount becomes the larger of the array length and the highest series number; for
		/// example, 2 series numbered 1 and 5 give 5. colorByPoint stays true only if every series
		/// uses options index 0 and none looks different.
		/// </summary>
		private static void Analyze(TChartOptions[] chartOptions, ChartSeries[] series, out int seriesCount, out bool colorByPoint)
		{
			seriesCount = series.Length;
			colorByPoint = true;
			for (int i = 0; i < series.Length; i++)
			{
				if (series[i].SeriesNumber > seriesCount) seriesCount = series[i].SeriesNumber;
				int ChartOptionsIndex = series[i].ChartOptionsIndex;
				if (SeriesLookDifferent(chartOptions, ChartOptionsIndex, series[i].Options, series.Length))
					colorByPoint = false;

				if (ChartOptionsIndex > 0) colorByPoint = false;
			}
		}

		/// <summary>
		/// Returns false, which allows per-point colors, for any pie chart. It also returns false
		/// for a lone series in the only options set if that set changes colors on each series, or
		/// if the chart is unfilled and its options hold point overrides or lack a default entry.
		/// </summary>
		private static bool SeriesLookDifferent(TChartOptions[] chartOptions, int optionsIndex, TSeriesOptionsList options, int seriesCount)
		{
			if (chartOptions[optionsIndex].ChartType == TChartType.Pie) return false; //different color for each slice.
			if (chartOptions.Length == 1 && seriesCount == 1)
			{
				if (chartOptions[optionsIndex].ChangeColorsOnEachSeries) return false;
				if (options != null && IsNotFilled(chartOptions[optionsIndex]))
				{
					if (options.Count > 1)
						return false;
					if (options.Count == 1 && options[-1] == null)
						return false;
				}
			}
			return true;
		}

		private static bool IsNotFilled(TChartOptions chartOptions)
		{
			if (chartOptions.ChartType == TChartType.Radar)
			{
				return !(((TRadarChartOptions)chartOptions).RadarStyle == TChartRadarStyle.Filled);
			}
			return !(chartOptions.ChartType == TChartType.Area);
		}
	}


	/// <summary>
	/// Holds CreateVim's result: SecurityType is the color index, Generator the color count,
	/// ThisSym the default options and File2Contents the point options.
	/// </summary>
	internal struct CFLAGSYM_FLAGS
	{
		public readonly int SecurityType;
		public readonly int Generator;
		public readonly ChartSeriesOptions ThisSym;
		public readonly ChartSeriesOptions File2Contents;

		public CFLAGSYM_FLAGS(int index, int count, ChartSeriesOptions defaultOptions, ChartSeriesOptions options)
		{
			SecurityType = index;
			Generator = count;
			ThisSym = defaultOptions;
			File2Contents = options;
		}
	}
}
