/*
 * Groups one series with its midpoints, its series options and two TypedValue values. The
 * constructor arguments LocalObj and ReadMessages are stored in TryPosition and TokenTypes.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct Target1
	{
		internal  ChartSeries Series;
		internal  TPointF[] MidPoints;
        internal ChartSeriesOptions SeriesOptions;
        internal TypedValue TryPosition;
        internal TypedValue TokenTypes;

        internal Target1(ChartSeries plSeries, TPointF[] midPoints, ChartSeriesOptions plop, TypedValue LocalObj, TypedValue ReadMessages)
        {
            this.Series = plSeries;
            this.MidPoints = midPoints;
            this.SeriesOptions = plop;
            this.TryPosition = LocalObj;
            this.TokenTypes = ReadMessages;
        }
	}
}
