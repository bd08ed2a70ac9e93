/*
 * A value record tying a ChartSeries to its bubble series, a TPointF array, a bool array, chart
 * options and two TypeNameObject instances. Schedule keeps these in order.
 */
using FlexCel.Core;
#pragma warning disable 1591 //warnings of missing documentation


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	#region SSO_CHART_DATA

	/// <summary>
	/// Stores chart data for a serie.
	/// </summary>
	internal struct TraceHelper
	{
		internal ChartSeries bestFriend;
		internal ChartBubbleSeries mutator;
		internal TPointF[] poData;
		internal bool[] property;
		internal TChartOptions poChartOptions;
		internal TypeNameObject userkey;
		internal TypeNameObject privateObject;

		/// <summary>
		/// Because this is a struct, copies share the same arrays and objects, so editing poData
		/// through one copy shows in every copy.
		/// </summary>
		internal TraceHelper(ChartSeries bestFriend, ChartBubbleSeries mutator, TPointF[] poData, bool[] property, TChartOptions poChartOptions, TypeNameObject chartNumber1, TypeNameObject chartNumber2)
		{
			this.bestFriend = bestFriend;
			this.mutator = mutator;
			this.poData = poData;
			this.property = property;
			this.poChartOptions = poChartOptions;
			this.userkey = chartNumber1;
			this.privateObject = chartNumber2;
		}
	}
	#endregion
}
#pragma warning restore 1591 //warnings of missing documentation
