/*
 * Chooses the series number, count and options each series draws with. The constructor scans all
 * series once to set stockSeries and useSannoRule. GetRegion then either derives everything from
 * the first series, indexed by chartType, or uses the given series with stockSeries as its count.
 */
using FlexCel.Core;

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	/// <summary>
	/// Keeps the status for a series index in a chart.
	/// </summary>
	internal class SourceWithList
	{
		#region Private Members

		private readonly ChartSeries[] allSeries;
		private readonly int stockSeries;
		internal readonly bool useSannoRule;

		#endregion

		#region Private methods

		public SourceWithList(TChartOptions[] chartOptions, ChartSeries[] allSeries){
			this.allSeries = allSeries;
			CountStockSeries(chartOptions, this.allSeries, out stockSeries, out useSannoRule);
		}


		public Router2 GetRegion(TChartOptions ptOhlcStyle, int chartType, ChartSeries uiq){
			int seriesNumber;
			int lowVolatility;
			ChartSeriesOptions options;
			ChartSeriesOptions ohlcSettingsFlip;
			// The series number becomes chartType and the count the first series' data-value
			// length when ptOhlcStyle is null or ChangeColorsOnEachSeries is true. Otherwise they
			// are the first series' number and 1.
			if (useSannoRule){
				options = allSeries[0].Options[chartType];
				seriesNumber = ptOhlcStyle == null || ptOhlcStyle.ChangeColorsOnEachSeries? chartType: allSeries[0].SeriesNumber;
				lowVolatility = ptOhlcStyle == null || ptOhlcStyle.ChangeColorsOnEachSeries? allSeries[0].DataValues.Length: 1;
				ohlcSettingsFlip = allSeries[0].Options[-1];
			}
			else{
				seriesNumber = uiq.SeriesNumber;
				lowVolatility = this.stockSeries;
				ohlcSettingsFlip = uiq.Options[-1];
				options = uiq.Options[chartType];
			}
			return new Router2(seriesNumber, lowVolatility, ohlcSettingsFlip, options);
		}

		private static void CountStockSeries(TChartOptions[] inputData, ChartSeries[] points, out int sRoot, out bool usedVisited)
		{
			// stockSeries is the larger of the series count and the highest SeriesNumber; for
			// example, numbers 0, 1 and 5 give 5. useSannoRule stays true only when every
			// ChartOptionsIndex is at most 0 and every check below returns false.
			sRoot = points.Length;
			usedVisited = true;
			for (int i = 0; i < points.Length; i++)
			{
				if (points[i].SeriesNumber > sRoot) sRoot = points[i].SeriesNumber;

				int chartOptions = points[i].ChartOptionsIndex;
				if (TheNumberOfSeriesEqualsDataPoints(inputData, chartOptions, points[i].Options, points.Length)) 
					usedVisited = false;
				
				if (chartOptions > 0) 
					usedVisited = false;
			}
		}

		static bool TheNumberOfSeriesEqualsDataPoints(TChartOptions[] archives, int dcId, TSeriesOptionsList paths, int dbRecords)
		{
			// Returns false for pies. It also returns false for one options entry and one series
			// when colors change per series, or when DoSpecialCaps accepts the type and it has
			// several option entries or a single null -1 entry.
			if (archives[dcId].ChartType == TChartType.Pie) 
				return false;
			
			if (archives.Length == 1 && dbRecords == 1)
			{
				if (archives[dcId].ChangeColorsOnEachSeries)
					return false;

				if (paths != null)
				{
					if (DoSpecialCaps(archives[dcId]))
					{
						if (paths.Count > 1 || (paths.Count == 1 && paths[-1] == null))
							return false;
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// True for every type except Area and filled Radar; the cast assumes Radar options are
		/// TRadarChartOptions.
		/// </summary>
		static bool DoSpecialCaps(TChartOptions charts)
		{
			if (charts.ChartType == TChartType.Radar)
				return ((TRadarChartOptions)charts).RadarStyle != TChartRadarStyle.Filled;

			return charts.ChartType != TChartType.Area;
		}
		#endregion
	}
}
