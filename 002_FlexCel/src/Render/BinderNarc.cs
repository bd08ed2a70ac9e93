/*
 * Bundles what is needed to draw one chart series: the series, its bubble data, computed points
 * with a flag for each point, the chart options and two axes. The fields are stored as given, with
 * no logic. MemberProps keeps these bundles in an append-only list; callers fill it with
 * CreateOptional and read it back by position, with AllHidden as the count.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct BinderNarc
	{
		internal ChartSeries DebuggerHidden;
		internal ChartBubbleSeries PipeBusy;
		internal TPointF[] XMsVersion;
		internal bool[] NoTasksMessage;
		internal TChartOptions Division;
		internal FloatAuto AllStatistics;
		internal FloatAuto FilterTextBox;

        #region Tools
		
		internal BinderNarc(ChartSeries series, ChartBubbleSeries bubbleSeries, TPointF[] points, bool[] flags, TChartOptions chartOptions, FloatAuto firstAxis, FloatAuto secondAxis)
		{
			DebuggerHidden = series;
			PipeBusy = bubbleSeries;
			XMsVersion = points;
			NoTasksMessage = flags;
			Division = chartOptions;
			AllStatistics = firstAxis;
			FilterTextBox = secondAxis;
		}

        #endregion
    }

	internal class MemberProps
	{
		#region Variables
		readonly List<BinderNarc> Items;
		#endregion

		#region Constructors
		internal MemberProps()
			: base()
		{
			Items = new List<BinderNarc>();
		}
		#endregion

		#region Tools

		public void CreateOptional(BinderNarc item)
		{
			Items.Add(item);
		}

        /// <summary>
        /// Reads by zero-based position; an index outside 0 to AllHidden - 1 throws, because
        /// List&lt;T&gt; checks bounds.
        /// </summary>
        public BinderNarc this[int index]
        {
            get
            {
                return Items[index];
            }
        }

        public int AllHidden
        {
            get
            {
                return Items.Count;
            }
        }
		#endregion
	}
}
