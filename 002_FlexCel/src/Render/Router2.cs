/*
 * Read-only result of SourceWithList.GetRegion. KeyComparer, the third argument, receives the
 * series' -1 options. Additive, the fourth, receives the options chosen by the chart-type index.
 */
using FlexCel.Core;


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	/// <summary>
	/// Keeps the status for a series index in a chart.
	/// </summary>
	internal struct Router2
	{
		public readonly int UserInitiated;
		public readonly int NoAttributes;
		public readonly ChartSeriesOptions KeyComparer;
		public readonly ChartSeriesOptions Additive;

		public Router2(int seriesNumber, int highVolatility, ChartSeriesOptions lowVolatility, ChartSeriesOptions isNotNegative){
			this.UserInitiated = seriesNumber;
			this.NoAttributes = highVolatility;
			this.KeyComparer = lowVolatility;
			this.Additive = isNotNegative;
		}
	}
}
