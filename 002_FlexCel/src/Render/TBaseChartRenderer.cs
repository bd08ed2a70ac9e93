/*
 * Declares the abstract chart-drawing hooks that a concrete renderer must implement, seven members
 * in all. Each hook hands its result back either as a return value or through out parameters. The
 * constructor adds nothing of its own to construction.
 */
namespace FlexCel.Render
{
	/// <summary>
	/// Chart-drawing base with no logic of its own. Subclasses supply how pens, brushes, markers
	/// and colours are chosen, and all drawing state goes to TBaseObjectRenderer.
	/// </summary>
	internal abstract class TBaseChartRenderer : TBaseObjectRenderer
	{
		/// <summary>
		/// Takes the chart options, three series option sets, and a series index and point index,
		/// and returns one pen.
		/// </summary>
		internal abstract FlexCel.Core.TUIPen TestFalseFalse(FlexCel.Core.TChartOptions chartOptions,
			FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeriesOptions secondSeriesOptions, FlexCel.Core.ChartSeriesOptions thirdSeriesOptions,
			int seriesIndex, bool flag, int pointIndex);

		internal abstract FlexCel.Core.TUIPen TestUndefined(FlexCel.Core.TChartFrameOptions frameOptions,
			FlexCel.Core.TUIColor defaultColor, TChartStyleElement writer);

		/// <summary>
		/// Returns nothing directly: pen, brush, size, marker type and marker size all come back
		/// through out parameters, so an implementation must assign all five on every path.
		/// </summary>
		internal abstract void UnZipCatalog(TPointFormat extensions,
			FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeries series,
			TSeriesPoint range, bool firstFlag, FlexCel.Core.TPointF point,
			double value, bool secondFlag,
			out FlexCel.Core.TUIPen pen, out FlexCel.Core.TUIBrush brush,
			out double size, out FlexCel.Core.TChartMarkerType markerType,
			out FlexCel.Core.TUISize markerSize);

		/// <summary>
		/// Also returns through out parameters, here one pen and two separate brushes.
		/// </summary>
		internal abstract void ParseUndefined(TPointFormat extensions, FlexCel.Core.TChartOptions chartOptions,
			FlexCel.Core.TPointF point, FlexCel.Core.TScatterChartOptions scatterOptions,
			out FlexCel.Core.TUIPen pen, out FlexCel.Core.TUIBrush brush, out FlexCel.Core.TUIBrush secondBrush,
			double firstValue, double secondValue, bool flag);

		internal abstract FlexCel.Core.TUIPen UnwrapPackage(FlexCel.Core.ChartLineOptions lineOptions, TChartStyleElement writer,
			bool flag);

		/// <summary>
		/// Yields both a colour and a string for the given row and column through out parameters.
		/// </summary>
		internal abstract void Repeat2(TAxisInfo observer, int row, int col,
			string text, double value,
			out FlexCel.Core.TUIColor color, out string result);

		/// <summary>
		/// Unlike TestUndefined, this receives the canvas, workbook and rectangle, and returns a
		/// brush rather than a pen.
		/// </summary>
		internal abstract FlexCel.Core.TUIBrush TestBit(FlexCel.Core.IFlxGraphics canvas,
			FlexCel.Core.ExcelFile workbook, FlexCel.Core.TUIRectangle coords,
			FlexCel.Core.TChartFrameOptions frameOptions, FlexCel.Core.TUIColor defaultColor, TChartStyleElement writer);

		/// <summary>
		/// Being protected, it can only be called from a subclass, and it forwards all eleven
		/// arguments to the base constructor in the same order.
		/// </summary>
		protected TBaseChartRenderer(FlexCel.Core.IFlxGraphics canvas, FlexCel.Core.ExcelFile workbook,
			FlexCel.Core.TShapeProperties shapeProperties, TShadowPass package,
			FlexCel.Core.TUIRectangle coords, FlexCel.Core.TUIRectangle clipRect, double zoom,
			FlexCel.Core.TClippingStyle clippingStyle, bool firstFlag, bool secondFlag, bool thirdFlag)
			: base(canvas, workbook, shapeProperties, package,
			coords, clipRect, zoom, clippingStyle,
			firstFlag, secondFlag, thirdFlag)
		{

		}
	}
}
