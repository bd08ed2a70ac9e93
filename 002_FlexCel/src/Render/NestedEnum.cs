/*
 * Abstract base that passes every constructor argument unchanged to Response and leaves to derived
 * classes how pens for series, frames and lines are made, how series markers are styled and how a
 * value becomes a color and text.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal abstract class NestedEnum: Response
	{
		public NestedEnum(SC_ACTION_TYPE canvas, ExcelFile workbook, TShapeProperties shapeProps, OrderDTO chartData, TUIRectangle coords, double zoom, TClippingStyle clipping):
			base(canvas, workbook, shapeProps, chartData, coords, zoom, clipping)
		{
		}

		internal abstract TUIPen ColumnType(TChartOptions chartOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, ChartSeriesOptions defaultOptions, int index, bool isLegend);		
		internal abstract TUIPen HandleCreated(TChartFrameOptions frameOptions, TUIColor defaultColor);
		/// <summary>
		/// Everything about a series' marker comes back through out parameters, so an
		/// implementation must assign each one before returning.
		/// </summary>
		internal abstract void AppendFormat(ChartSeries series, ChartSeriesOptions seriesOptions, out TUIPen pen, out TUIBrush brush, out double markerSize, out TChartMarkerType markerType, out TUISize markerBox);
		internal abstract TUIPen ThenHasOne(ChartLineOptions lineOptions, TShapeOptionList shapeOptions);
		internal abstract void BookmarkAdded(AtomicLong value, int index, double size, out TUIColor color, out string text);
	}
}
