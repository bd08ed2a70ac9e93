/*
 * Declares an abstract rendering base on top of HomeController whose five abstract hooks turn
 * chart, frame, series, line and shape options into pens, brushes, marker data and colors.
 * Subclasses must implement every hook.
 */
namespace FlexCel.Render
{
	internal abstract class Property : HomeController
	{
		internal abstract FlexCel.Core.TUIPen TestHex(FlexCel.Core.TChartOptions chartOptions, FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeriesOptions defaultSeriesOptions, FlexCel.Core.ChartSeriesOptions parentSeriesOptions, int seriesIndex, bool flag);
		internal abstract FlexCel.Core.TUIPen TimeDecode(FlexCel.Core.TChartFrameOptions frameOptions, FlexCel.Core.TUIColor defaultColor);
		/// <summary>
		/// Returns its results only through out parameters: a pen, brush, number, marker type and
		/// size for one series.
		/// </summary>
		internal abstract void GetAllNames(FlexCel.Core.ChartSeries series, FlexCel.Core.ChartSeriesOptions seriesOptions, out FlexCel.Core.TUIPen pen, out FlexCel.Core.TUIBrush brush, out double value, out FlexCel.Core.TChartMarkerType markerType, out FlexCel.Core.TUISize size);
		internal abstract FlexCel.Core.TUIPen Test2Async(FlexCel.Core.ChartLineOptions lineOptions, FlexCel.Core.TShapeOptionList shapeOptions);
		internal abstract void CastFromInt(CInt64Id id, int index, double value, out FlexCel.Core.TUIColor color, out string text);

		/// <summary>
		/// Holds no state of its own and passes every argument unchanged to the HomeController
		/// constructor.
		/// </summary>
		public Property(FlexCel.Core.FileScanJob job, FlexCel.Core.ExcelFile workbook, FlexCel.Core.TShapeProperties shapeProperties, Topics topics, FlexCel.Core.TUIRectangle bounds, double zoom, FlexCel.Core.TClippingStyle clippingStyle) : base(job, workbook, shapeProperties, topics, bounds, zoom, clippingStyle)
		{
		}
	}
}
