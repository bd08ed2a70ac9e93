/*
 * Holds a chart series, its points, its series options and two EvalStarter values together in one
 * struct, each stored exactly as passed to the constructor.
 */
namespace FlexCel.Render
{
	struct ResolveOptions
	{
		internal FlexCel.Core.ChartSeries Subscribed;
		internal FlexCel.Core.TPointF[] Cres3;
		internal FlexCel.Core.ChartSeriesOptions QueryKeywords;
		internal EvalStarter YouTube;
		internal EvalStarter XMsVersion;
		internal ResolveOptions(FlexCel.Core.ChartSeries series, FlexCel.Core.TPointF[] points, FlexCel.Core.ChartSeriesOptions seriesOptions, EvalStarter firstStarter, EvalStarter secondStarter)
		{
			this.Subscribed = series;
			this.Cres3 = points;
			this.QueryKeywords = seriesOptions;
			this.YouTube = firstStarter;
			this.XMsVersion = secondStarter;
		}
	}
}
